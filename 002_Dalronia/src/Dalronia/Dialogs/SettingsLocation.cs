namespace Dalronia.Config.Formatting
{
    /// <summary>
    /// Where the preferences file lives: the default one in the configuration folder, and the one
    /// in use (kept in the user's settings).
    /// </summary>
    public static class SettingsLocation
    {
        public static string APPLICATION_DEFAULT_DIR
        {
            get { return Dalronia.Dialogs.Resources2.ConfigDirectory; }
        }

        public static string CONFIG_FILE_XML_DEFAULT
        {
            get { return Dalronia.Dialogs.Resources2.PreferencesPath; }
        }

        public static string LOCATION
        {
            get { return Dalronia.Dialogs.Resources2.CurrentApplicationConfigPath; }
            set { Dalronia.Dialogs.Resources2.CurrentApplicationConfigPath = value; }
        }
    }
}
