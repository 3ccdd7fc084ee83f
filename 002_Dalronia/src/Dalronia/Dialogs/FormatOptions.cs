using System;
using System.ComponentModel;
using OverwriteMode = Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement.OverwriteMode;

namespace Dalronia.Config.Formatting
{
    /// <summary>
    /// The workstation's own preferences, shown in the property grid and stored as XML by
    /// XmlSettingsStore (so every stored value is a public read-write property).
    /// </summary>
    [Serializable]
    public class FormatOptions
    {
        private OverwriteMode saveOptions = OverwriteMode.OverwriteWithPrompt;
        private bool reformatAlways = false;

        [Category("Common"),
        Description("Saving policy of the output files. Applicable when file with the same name exists already."),
        DisplayName("Output file saving policy"),
        DefaultValue(OverwriteMode.OverwriteWithPrompt)]
        public OverwriteMode SaveOptions
        {
            get { return saveOptions; }
            set { saveOptions = value; }
        }

        [Category("Common"),
        Description("Forces reformatting of documents instead of Save-As behaviour when applicable"),
        DisplayName("Reformat always"),
        DefaultValue(false)]
        public bool ReformatAlways
        {
            get { return reformatAlways; }
            set { reformatAlways = value; }
        }
    }
}
