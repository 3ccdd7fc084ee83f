/*
 * Edits the PDF output section of a publisher configuration: conformance level, ICC profile
 * registry name and profile file, and check boxes for encoding, bookmarks, PDF mode and Type1
 * fonts. The constructor fills the lists and wires the handlers, then LoadSettings copies
 * Configuration.PdfOutput into the controls. Most handlers write one control's value back into
 * Configuration.PdfOutput and call OnValueChanged, but skip both while switchLock is true, which
 * LoadSettings sets around its own updates. The PDF mode box is the exception: it stores into
 * SettingsHelper.PDFMode and gates the two Type1 font boxes.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalronia.PDF;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Xml2PDF.Workstation.Utils;

namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
    partial class PdfOutputConfigurationControl : ConfigurationControlBase
    {
        #region Constructor

        /// <summary>
        /// Order matters: handlers are attached before InitializePDFMode, so restoring a checked
        /// PDF mode fires its handler and enables the font boxes. Both combo lists are filled
        /// before LoadSettings selects items in them by their text.
        /// </summary>
        public PdfOutputConfigurationControl(PublisherConfigurationSection configuration)
            : base(configuration)
        {
            InitializeComponents();

            InitializeHandlers();

            InitializePDFMode();

            InitializeColorPalette();

            InitializeConformaceLevels();

            InitializeICCProfileRegistryNames();

            LoadSettings();
        }

        #endregion Constructor

        #region Handlers Routine

        private void InitializeHandlers()
        {
            // On OK the chosen path goes into the text box and onto the recent ICC profile list; a
            // cancelled dialog changes nothing.
            buttonBrowseICCProfile.Click +=
                (sndr, args) =>
                {
                    FileDialogs.OpenResult dlg = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.IccProfileFile);

                    if (dlg.DialogResult != DialogResult.OK)
                        return;

                    comboBoxICCProfileFile.TextBox.Text = dlg.FileName;
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.CustomIccProfile, dlg.FileName);
                };

            checkBoxUseBookmarks.CheckedChanged +=
                (sender, args) =>
                {
                    if (switchLock) return;

                    Configuration.PdfOutput.UseBookmarks = checkBoxUseBookmarks.Checked;

                    OnValueChanged();
                };

            // This handler has no switchLock check, so it also runs when InitializePDFMode sets
            // the box. Unchecking first clears both Type1 font boxes, whose own handlers then
            // store false in Configuration, and only after that disables them.
            checkBoxPDFMode.CheckedChanged +=
                (sndr, args) =>
                {
                    SettingsHelper.PDFMode = checkBoxPDFMode.Checked;

                    if (!checkBoxPDFMode.Checked)
                    {
                        checkBoxUseOnlyStandardType1Fonts.Checked = false;
                        checkBoxUseStandardType1Fonts.Checked = false;
                    }

                    checkBoxUseOnlyStandardType1Fonts.Enabled = checkBoxPDFMode.Checked;
                    checkBoxUseStandardType1Fonts.Enabled = checkBoxPDFMode.Checked;

                    OnValueChanged();
                };

            checkBoxUseStandardType1Fonts.CheckedChanged +=
                (sndr, args) =>
                {
                    if (switchLock) return;

                    Configuration.PdfOutput.UseStandardType1Fonts = checkBoxUseStandardType1Fonts.Checked;

                    OnValueChanged();
                };

            // The enable state and the forced check run even under switchLock. Checking this box
            // checks and locks the standard Type1 box, so 'only standard' implies 'standard';
            // unchecking re-enables that box but leaves its checked state as it is.
            checkBoxUseOnlyStandardType1Fonts.CheckedChanged +=
                (sndr, args) =>
                {
                    if (!switchLock)
                    {
                        Configuration.PdfOutput.UseOnlyStandardType1Fonts = checkBoxUseOnlyStandardType1Fonts.Checked;

                        OnValueChanged();
                    }

                    checkBoxUseStandardType1Fonts.Enabled = !checkBoxUseOnlyStandardType1Fonts.Checked;

                    if (checkBoxUseOnlyStandardType1Fonts.Checked)
                        checkBoxUseStandardType1Fonts.Checked = true;
                };

            checkBoxUseEncoding.CheckedChanged +=
                (sender, args) =>
                {
                    if (switchLock) return;

                    Configuration.PdfOutput.UseEncoding = checkBoxUseEncoding.Checked;

                    OnValueChanged();
                };

            comboBoxICCProfileFile.TextChanged +=
                (sender, args) =>
                {
                    if (switchLock) return;

                    Configuration.PdfOutput.IccProfile = comboBoxICCProfileFile.TextBox.Text;

                    OnValueChanged();
                };

            // The drop-down is refilled from the recent ICC profile list each time it opens, so a
            // path added by the browse button shows up the next time it opens.
            comboBoxICCProfileFile.DropDown +=
                (sender, args) => SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.CustomIccProfile, comboBoxICCProfileFile);

            // SelectionChangeCommitted is raised by a user's selection, not by LoadSettings
            // setting SelectedItem. ConformanceFromString turns the item's text back into a
            // preset, the reverse of the ConformanceToString used to fill the list.
            comboBoxConformanceLevel.SelectionChangeCommitted +=
                (sender, args) =>
                {
                    if (switchLock) return; 

                    Configuration.PdfOutput.ConformanceLevel =
                        Dalronia.Publisher.Configuration.PdfOutputOptions.ConformanceFromString(comboBoxConformanceLevel.SelectedItem.ToString());

                    OnValueChanged();
                };

            comboBoxICCProfileRegistryName.SelectionChangeCommitted +=
                (sender, args) =>
                {
                    if (switchLock || switchLock) return;

                    Configuration.PdfOutput.RegistryName = comboBoxICCProfileRegistryName.SelectedItem.ToString();

                    OnValueChanged();
                };
        }

        #endregion Handlers Routine

        #region Init Routine

        /// <summary>
        /// The Validator accepts a path only when a file exists there; the Formatter turns the
        /// stored text into a display name through SettingsHelper.ToDisplayName.
        /// </summary>
        private void InitializeColorPalette()
        {
            comboBoxICCProfileFile.TextBox.ColorCDisabled = Color.FromKnownColor(KnownColor.Window);
            comboBoxICCProfileFile.TextBox.DefaultText = string.Empty;
            comboBoxICCProfileFile.TextBox.Formatter = new ThemeColors.TextFormatter(SettingsHelper.ToDisplayName);
            comboBoxICCProfileFile.TextBox.Validator =
                path =>
                    {
                        return (File.Exists(path));
                    };
        }

        private void InitializePDFMode()
        {
            checkBoxPDFMode.Checked = SettingsHelper.PDFMode;
        }

        /// <summary>
        /// Eight preset display strings, in this order. LoadSettings and the selection handler both
        /// depend on these strings matching ConformanceToString output exactly.
        /// </summary>
        private void InitializeConformaceLevels()
        {
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.Default));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.BaseFonts));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.BaseFontsLight));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.PDFX_1_A));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.PDFX_2_A));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.PDFX_1));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.PDFX_3));
            comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigPreset.PDFX_4));
        }

        /// <summary>
        /// 'custom' is added and selected first, so the list always has an item. Registry names
        /// follow only when the first output intent group of a newly initialised PdfDocument is a
        /// ProfileCatalog; otherwise 'custom' stays the only item.
        /// </summary>
        private void InitializeICCProfileRegistryNames()
        {
            comboBoxICCProfileRegistryName.Items.Add("custom");
            comboBoxICCProfileRegistryName.SelectedIndex = 0;

            PdfDocument fmtParams = new PdfDocument();
            fmtParams.InitICCProfileRegistryState();

            PdfDocument.ProfileCatalog grp = fmtParams.OutputIntentGroups[0] as PdfDocument.ProfileCatalog;

            if (grp == null)
                return;

            foreach (PdfDocument.ColorProfile name in grp.RegistryNames)
            {
                comboBoxICCProfileRegistryName.Items.Add(name.Name);
            }
        }

        #endregion Init Routine

        #region IOutputConfiguration Members

        /// <summary>
        /// Two locked phases surround an unlocked one. Encoding, bookmarks, the combo boxes and the
        /// ICC path are set under switchLock. The Type1 font boxes are set with it off, so their
        /// handlers run in full and write the values back into Configuration.
        /// </summary>
        public override void LoadSettings()
        {
            switchLock = true;
            checkBoxUseEncoding.Checked = Configuration.PdfOutput.UseEncoding;
            checkBoxUseBookmarks.Checked = Configuration.PdfOutput.UseBookmarks;
            switchLock = false;

            if (checkBoxPDFMode.Checked)
            {
                // If 'only standard' is set, that box's handler has already checked the standard
                // box, so the stored standard flag is read only otherwise. Example: only = true
                // and standard = false gives both boxes checked, and the standard box handler then
                // stores true.
                checkBoxUseOnlyStandardType1Fonts.Checked = Configuration.PdfOutput.UseOnlyStandardType1Fonts;

                if (!Configuration.PdfOutput.UseOnlyStandardType1Fonts)
                    checkBoxUseStandardType1Fonts.Checked = Configuration.PdfOutput.UseStandardType1Fonts;
            }
            else
            {
                // Without PDF mode, both font boxes are cleared and disabled here as well. The PDF
                // mode handler runs only when that box changes, and a box that starts unchecked
                // never raises it.
                checkBoxUseOnlyStandardType1Fonts.Checked = false;
                checkBoxUseStandardType1Fonts.Checked = false;
                checkBoxUseOnlyStandardType1Fonts.Enabled = false;
                checkBoxUseStandardType1Fonts.Enabled = false;
            }

            switchLock = true;
            comboBoxConformanceLevel.SelectedItem = PdfOutputOptions.ConformanceToString(Configuration.PdfOutput.ConformanceLevel);
            comboBoxICCProfileFile.TextBox.Text = Configuration.PdfOutput.IccProfile;
            comboBoxICCProfileRegistryName.SelectedItem = Configuration.PdfOutput.RegistryName;
            switchLock = false;
        }

        #endregion IOutputConfiguration Members
    }
}
