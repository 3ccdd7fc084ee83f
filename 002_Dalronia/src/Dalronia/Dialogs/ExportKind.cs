namespace Dalronia.Config.Formatting
{
    /// <summary>
    /// Which settings a provider holds, or where it keeps them: Application and Preferences are the
    /// workstation's own options, Formatter and Configuration the formatting engine's,
    /// LOCAL_XML_FILE a provider stored as an XML file on this machine (the workstation's options,
    /// XmlSettingsStore). Names of one kind share its value, so a provider registered under one
    /// name is found under the others.
    /// </summary>
    public enum ExportKind
    {
        Application,
        Preferences = Application,
        Formatter,
        Configuration = Formatter,
        LOCAL_XML_FILE = Application,
    }
}
