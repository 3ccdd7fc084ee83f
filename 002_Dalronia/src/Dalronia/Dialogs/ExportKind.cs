namespace Dalronia.Config.Formatting
{
    /// <summary>
    /// Which settings a provider holds, or where it keeps them: Application and Preferences are the
    /// workstation's own options, Formatter and Configuration the formatting engine's,
    /// LOCAL_XML_FILE a provider stored as an XML file on this machine.
    /// </summary>
    public enum ExportKind
    {
        Application,
        Preferences,
        Formatter,
        Configuration,
        LOCAL_XML_FILE,
    }
}
