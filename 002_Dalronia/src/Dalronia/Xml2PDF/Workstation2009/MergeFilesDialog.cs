/*
 * Runs the dialog where the user builds a list of files to merge, picks an optional background
 * document and starts the merge. The constructor builds the designer controls, configures the
 * background box, wires the events, then hands the formatter settings to DocumentMerger. List
 * changes, background text edits and the merge checkbox all route through UpdateControls, which
 * gates the merge and clear actions. Merging asks for a target file and passes the list entries,
 * background text, chosen format and config to DocumentMerger.
 */
using System;
using System.Windows.Forms;
using Dalronia.Publisher;
using Dalronia.Xml2PDF.Workstation2009.Controls;
using Dalronia.Xml2PDF.Workstation2009.Utils;
using Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement;

namespace Dalronia.Xml2PDF.Workstation2009
{
    internal partial class MergeFilesDialog : Form
    {
        private ApplicationConfig config;

        public MergeFilesDialog(FormatterSettings settings, ApplicationConfig config, bool mergeFiles)
        {
            InitializeComponent();
            SetupControls();
            WireEvents();
            DocumentMerger.Settings = settings;
            // Set after WireEvents, so passing true raises CheckedChanged and shrinks the bottom
            // panels once.
            checkBoxMergeFiles.Checked = mergeFiles;
            this.config = config;
            UpdateControls();
        }

        private void WireEvents()
        {
            buttonAddFiles.Click += new EventHandler(buttonAddFiles_Click);
            buttonAddFolders.Click += new EventHandler(buttonAddFolders_Click);
            buttonClearList.Click += new EventHandler(buttonClearList_Click);
            buttonScanFolders.Click += new EventHandler(buttonScanFolders_Click);
            textBoxBackground.TextChanged += new EventHandler(textBoxBackground_TextChanged);
            mergeList.ListChanged += new MergeListControl.MergeListChangedHandler(() =>
            {
                UpdateControls();
            });
            checkBoxMergeFiles.CheckedChanged += new EventHandler((sender, e) =>
            {
                UpdateControls();
                // Checking hides the output-type combo, so both panels shrink by its height plus
                // vertical margin; unchecking grows them back. For example, a 21-pixel combo with
                // 6 pixels of margin moves each panel by 27 pixels per toggle.
                pBottomPanel3.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
                pBottomPanel1.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
            });
        }

        private void SetupControls()
        {
            textBoxBackground.Scheme.TextTransform = new ThemeProfile.TextMapper(AppSettings.MapPath);
            textBoxBackground.Scheme.EnablementCheck = new ThemeProfile.EnablementTest(IsBackgroundValid);
            textBoxBackground.Scheme.DefaultText = "Background";
            // Hidden, so the merge option comes only from the constructor argument.
            checkBoxMergeFiles.Visible = false;
        }

        private bool IsBackgroundValid(string path)
        {
            return DocumentFormats.IsSupportedPath(path, DocumentFormats.PathCheckMode.Background);
        }

        private void UpdateControls()
        {
            menuItemClearList.Enabled = buttonClearList.Enabled = mergeList.HasItems;
            // Merge needs at least one entry and a background text that the box's scheme reports
            // as enabled.
            buttonMerge.Enabled = mergeList.HasItems && textBoxBackground.Scheme.IsEnabled;
            comboBoxOutputType.Visible = !checkBoxMergeFiles.Checked;
        }

        private void buttonScanFolders_Click(object sender, EventArgs e)
        {
            mergeList.AddFolder(true);
        }

        private void buttonClearList_Click(object sender, EventArgs e)
        {
            mergeList.ClearAll();
        }

        private void buttonAddFolders_Click(object sender, EventArgs e)
        {
            mergeList.AddFolder(false);
        }

        private void buttonAddFiles_Click(object sender, EventArgs e)
        {
            mergeList.AddFilesFromDialog();
        }

        private void buttonMerge_Click(object sender, EventArgs e)
        {
            // The suggested name is "Merged_" plus the current time as yyyyMMdd-HHmmss.
            FileDialogs.SaveDialog dialog = FileDialogs.ShowSaveDialog(FileDialogs.SaveDialogKind.Merge, "Merged_" + string.Format("{0:yyyy}{0:MM}{0:dd}-{0:HH}{0:mm}{0:ss}", DateTime.Now), config.SavingPolicy);
            // A cancelled dialog or an empty file name ends without merging.
            if (dialog.DialogResult != DialogResult.OK || string.IsNullOrEmpty(dialog.FileName))
                return;
            DocumentMerger.Merge(mergeList.Entries, textBoxBackground.Scheme.Text, dialog.Format, dialog.FileName, config);
        }

        private void textBoxBackground_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void buttonOpenBackground_Click(object sender, EventArgs e)
        {
            FileDialogs.FileChooserDialog dialog = FileDialogs.ShowOpenDialog(FileDialogs.FileChooserPurpose.Background);
            if (dialog.DialogResult != DialogResult.OK)
                return;
            textBoxBackground.Scheme.Text = dialog.FileName;
            // Assigning Text raises TextChanged, which reruns UpdateControls with the new path.
            textBoxBackground.Text = textBoxBackground.Scheme.GetText(textBoxBackground.Focused ? ThemeProfile.Emphasis.Active : ThemeProfile.Emphasis.Inactive);
        }
    }
}
