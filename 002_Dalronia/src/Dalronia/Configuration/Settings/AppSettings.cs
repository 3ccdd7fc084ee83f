namespace Dalronia.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class AppSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static AppSettings defaultInstance =
            ((AppSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings())));

        public static AppSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
