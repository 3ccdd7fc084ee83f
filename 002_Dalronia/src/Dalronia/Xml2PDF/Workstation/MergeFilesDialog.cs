/*
 * Collects source files, an optional background document and a save target, then passes them to
 * ReportService.FormatWithSources to produce the merged output. The constructor builds the layout,
 * sets up the background box and wires events before it applies the initial merge-files choice.
 * That choice therefore runs through the same handler that hides the output-type combo and resizes
 * the bottom panels. UpdateButtons derives the enabled and visible states, and every list, text or
 * checkbox change calls it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalronia.Xml2PDF.Workstation.Controls;
using Dalronia.Xml2PDF.Workstation.Utils;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;
using Crownwood.DotNetMagic.Painting;
using Ui.Controls;

namespace Dalronia.Xml2PDF.Workstation
{
    class MergeFilesDialog : Form
    {
        /// <summary>
        /// Supplies SavingPolicy for the save dialog and is passed on to the merge call.
        /// </summary>
        private readonly ApplicationConfig config;
        private System.ComponentModel.IContainer components = null;
        private Panel pTopPanel1;
        private Panel pTopPanel2;
        private Label lTopLabel;
        private Panel pBottomPanel2;
        private Button buttonCancel;
        private Button buttonMerge;
        private Panel pCenterPanel1;
        private Panel pCenterPanel2;
        private Label lCenterLabel;
        private Panel pBottomPanel3;
        private Label lBottomLabel;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuItemAddFiles;
        private ToolStripMenuItem menuItemAddFolders;
        private ToolStripMenuItem menuItemScanFolders;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem menuItemClearList;
        private Panel pBottomPanel1;
        private FocusAwareTextBox textBoxBackground;
        private BrowseButton buttonAddFiles;
        private BrowseButton buttonClearList;
        private BrowseButton buttonScanFolders;
        private BrowseButton buttonAddFolders;
        private BrowseButton buttonOpenBackground;
        private MergeListControl mergeList;
        private CheckBox checkBoxMergeFiles;
        private ToolTip toolTip;
        private ComboBox comboBoxOutputType;

        public MergeFilesDialog(Dalronia.Publisher.PublisherConfigurationSection settings, ApplicationConfig config, bool mergeFiles)
        {
            InitializeComponent();
            InitializeBackground();
            Events();
            ReportService.Settings = settings;
            // This runs after Events, so passing true raises CheckedChanged and shrinks the bottom
            // panels. Passing false raises nothing, which is why UpdateButtons is called
            // explicitly below.
            checkBoxMergeFiles.Checked = mergeFiles;
            this.config = config;
            UpdateButtons();
        }

        private void Events()
        {
            this.buttonAddFiles.Click += new EventHandler(buttonAddFiles_Click);
            this.buttonAddFolders.Click += new EventHandler(addFolders_Click);
            this.buttonClearList.Click += new EventHandler(clearList_Click);
            this.buttonScanFolders.Click += new EventHandler(scanFolders_Click);
            this.textBoxBackground.TextChanged += new EventHandler(textBoxBackground_TextChanged);
            this.mergeList.ListChanged += delegate { UpdateButtons(); };
            this.checkBoxMergeFiles.CheckedChanged += (sender, e) => {
                UpdateButtons();
                // Each toggle moves both bottom panels by the combo's height plus its vertical
                // margin, down when checked and back up when cleared, so the two lines must stay
                // paired. For example, a 21-pixel combo with 3-pixel margins moves them 27 pixels.
                pBottomPanel3.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
                pBottomPanel1.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
            };
        }

        private void InitializeBackground()
        {
            // The formatter turns the stored path into the shown text, and the validator accepts
            // only inputs that FileFilters allows for all documents.
            textBoxBackground.ColorScheme.Formatter = SettingsHelper.ToDisplayName;
            textBoxBackground.ColorScheme.Validator = IsValidBackground;
            textBoxBackground.ColorScheme.DefaultText = "Background";
            // Not supported in multi-file merger
            checkBoxMergeFiles.Visible = false;
        }

        private Boolean IsValidBackground(String text)
        {
            return FileFilters.IsValidInput(text, FileFilters.FilterKind.AllDocuments);
        }

        private void UpdateButtons()
        {
            menuItemClearList.Enabled = buttonClearList.Enabled = mergeList.HasItems;
            // Merge needs at least one list entry and a background box whose ColorScheme reports
            // IsEnabled.
            buttonMerge.Enabled = mergeList.HasItems && textBoxBackground.ColorScheme.IsEnabled;
            comboBoxOutputType.Visible = !checkBoxMergeFiles.Checked;
        }

        private void scanFolders_Click(object sender, EventArgs e)
        {
            // Open the folder browser for scanning the files to be added
            mergeList.AddFolder(true);
        }

        private void clearList_Click(object sender, EventArgs e)
        {
            mergeList.ClearAll();
        }

        private void addFolders_Click(object sender, EventArgs e)
        {
            // Open the folder browser for selecting the files to be added
            mergeList.AddFolder(false);
        }

        private void buttonAddFiles_Click(object sender, EventArgs e)
        {
            // Open the file for selecting the file to be added
            mergeList.AddFiles();
        }

        private void buttonMerge_Click(object sender, EventArgs e)
        {
            // The default name follows "Merged_yyyyMMdd-HHmmss" from the local clock.
            FileDialogs.SaveResult saveResult = FileDialogs.ShowSaveDialog(FileDialogs.SavePurpose.MergeResults, "Merged_" + String.Format("{0:yyyy}{0:MM}{0:dd}-{0:HH}{0:mm}{0:ss}", DateTime.Now), config.SavingPolicy);

            // Cancelling or an empty file name ends here, before ReportService is called.
            if (saveResult.DialogResult != DialogResult.OK || String.IsNullOrEmpty(saveResult.FileName))
                return;

            // The background passed is the ColorScheme's stored text, not the text shown in the
            // box.
            ReportService.FormatWithSources(mergeList.Entries, textBoxBackground.ColorScheme.Text, saveResult.FileFormat, saveResult.FileName, config);
            return;
        }

        private void textBoxBackground_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void buttonOpenBackground_Click(object sender, EventArgs e)
        {
            FileDialogs.OpenResult openResult = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.BackgroundForAll);
            if (openResult.DialogResult != DialogResult.OK)
                return;

            textBoxBackground.ColorScheme.Text = openResult.FileName;
            // The box shows the raw path while it has focus and the formatted name otherwise.
            textBoxBackground.Text = textBoxBackground.ColorScheme.GetText(textBoxBackground.Focused ? ThemeColors.Variant.Raw : ThemeColors.Variant.Formatted);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: list buttons at the top, the merge list filling the centre, the
        /// background box and output combo below it, and the Merge and Cancel row at the bottom.
        /// Only the Merge and background-browse clicks are wired here; Events wires the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeFilesDialog));
            this.pTopPanel1 = new Panel();
            this.pTopPanel2 = new Panel();
            this.buttonClearList = new BrowseButton();
            this.buttonScanFolders = new BrowseButton();
            this.buttonAddFolders = new BrowseButton();
            this.buttonAddFiles = new BrowseButton();
            this.lTopLabel = new Label();
            this.pBottomPanel2 = new Panel();
            this.checkBoxMergeFiles = new CheckBox();
            this.buttonCancel = new Button();
            this.buttonMerge = new Button();
            this.comboBoxOutputType = new ComboBox();
            this.pCenterPanel1 = new Panel();
            this.pCenterPanel2 = new Panel();
            this.lCenterLabel = new Label();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.menuItemAddFiles = new ToolStripMenuItem();
            this.menuItemAddFolders = new ToolStripMenuItem();
            this.menuItemScanFolders = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.menuItemClearList = new ToolStripMenuItem();
            this.pBottomPanel3 = new Panel();
            this.pBottomPanel1 = new Panel();
            this.buttonOpenBackground = new BrowseButton();
            this.lBottomLabel = new Label();
            this.toolTip = new ToolTip(this.components);
            this.mergeList = new MergeListControl();
            this.textBoxBackground = new FocusAwareTextBox();
            this.pTopPanel1.SuspendLayout();
            this.pTopPanel2.SuspendLayout();
            this.pBottomPanel2.SuspendLayout();
            this.pCenterPanel1.SuspendLayout();
            this.pCenterPanel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.pBottomPanel3.SuspendLayout();
            this.pBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pTopPanel1
            // 
            this.pTopPanel1.Controls.Add(this.pTopPanel2);
            this.pTopPanel1.Controls.Add(this.lTopLabel);
            this.pTopPanel1.Dock = DockStyle.Top;
            this.pTopPanel1.Location = new Point(10, 10);
            this.pTopPanel1.Name = "pTopPanel1";
            this.pTopPanel1.Size = new Size(763, 111);
            this.pTopPanel1.TabIndex = 3;
            // 
            // pTopPanel2
            // 
            this.pTopPanel2.BackColor = SystemColors.Info;
            this.pTopPanel2.BorderStyle = BorderStyle.FixedSingle;
            this.pTopPanel2.Controls.Add(this.buttonClearList);
            this.pTopPanel2.Controls.Add(this.buttonScanFolders);
            this.pTopPanel2.Controls.Add(this.buttonAddFolders);
            this.pTopPanel2.Controls.Add(this.buttonAddFiles);
            this.pTopPanel2.Dock = DockStyle.Bottom;
            this.pTopPanel2.Location = new Point(0, 23);
            this.pTopPanel2.Name = "pTopPanel2";
            this.pTopPanel2.Size = new Size(763, 88);
            this.pTopPanel2.TabIndex = 1;
            // 
            // buttonClearList
            // 
            this.buttonClearList.BackColor = SystemColors.Info;
            this.buttonClearList.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.recycle_48.png");
            this.buttonClearList.Location = new Point(270, -1);
            this.buttonClearList.Name = "buttonClearList";
            this.buttonClearList.Size = new Size(89, 87);
            this.buttonClearList.Style = VisualStyle.Standard;
            this.buttonClearList.TabIndex = 1;
            this.buttonClearList.Text = "Clear list...";
            this.buttonClearList.TextEdge = TextEdge.Bottom;
            this.toolTip.SetToolTip(this.buttonClearList, "Delete all files from the list");
            // 
            // buttonScanFolders
            // 
            this.buttonScanFolders.BackColor = SystemColors.Info;
            this.buttonScanFolders.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.scanfolder_48.png");
            this.buttonScanFolders.Location = new Point(182, -1);
            this.buttonScanFolders.Name = "buttonScanFolders";
            this.buttonScanFolders.Size = new Size(89, 87);
            this.buttonScanFolders.Style = VisualStyle.Standard;
            this.buttonScanFolders.TabIndex = 1;
            this.buttonScanFolders.Text = "Scan folders...";
            this.buttonScanFolders.TextEdge = TextEdge.Bottom;
            this.toolTip.SetToolTip(this.buttonScanFolders, "Add files contained in a specific folder and all of it's subfolders to the list");
            // 
            // buttonAddFolders
            // 
            this.buttonAddFolders.BackColor = SystemColors.Info;
            this.buttonAddFolders.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.addfolder_48.png");
            this.buttonAddFolders.Location = new Point(88, -1);
            this.buttonAddFolders.Name = "buttonAddFolders";
            this.buttonAddFolders.Size = new Size(89, 87);
            this.buttonAddFolders.Style = VisualStyle.Standard;
            this.buttonAddFolders.TabIndex = 1;
            this.buttonAddFolders.Text = "Add folders...";
            this.buttonAddFolders.TextEdge = TextEdge.Bottom;
            this.toolTip.SetToolTip(this.buttonAddFolders, "Add all files contained in a specific folder to the list");
            // 
            // buttonAddFiles
            // 
            this.buttonAddFiles.BackColor = SystemColors.Info;
            this.buttonAddFiles.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.adddocument_48.png");
            this.buttonAddFiles.Location = new Point(-1, -1);
            this.buttonAddFiles.Name = "buttonAddFiles";
            this.buttonAddFiles.Size = new Size(89, 87);
            this.buttonAddFiles.Style = VisualStyle.Standard;
            this.buttonAddFiles.TabIndex = 1;
            this.buttonAddFiles.Text = "Add files...";
            this.buttonAddFiles.TextEdge = TextEdge.Bottom;
            this.toolTip.SetToolTip(this.buttonAddFiles, "Add mulitple files to the list");
            // 
            // lTopLabel
            // 
            this.lTopLabel.AutoSize = true;
            this.lTopLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lTopLabel.Location = new Point(-4, 0);
            this.lTopLabel.Name = "lTopLabel";
            this.lTopLabel.Size = new Size(255, 20);
            this.lTopLabel.TabIndex = 0;
            this.lTopLabel.Text = "Choose the files to be merged:";
            // 
            // pBottomPanel2
            // 
            this.pBottomPanel2.Controls.Add(this.checkBoxMergeFiles);
            this.pBottomPanel2.Controls.Add(this.buttonCancel);
            this.pBottomPanel2.Controls.Add(this.buttonMerge);
            this.pBottomPanel2.Dock = DockStyle.Bottom;
            this.pBottomPanel2.Location = new Point(10, 480);
            this.pBottomPanel2.Name = "pBottomPanel2";
            this.pBottomPanel2.Size = new Size(763, 30);
            this.pBottomPanel2.TabIndex = 5;
            // 
            // checkBoxMergeFiles
            // 
            this.checkBoxMergeFiles.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.checkBoxMergeFiles.AutoSize = true;
            this.checkBoxMergeFiles.Location = new Point(524, 7);
            this.checkBoxMergeFiles.Name = "checkBoxMergeFiles";
            this.checkBoxMergeFiles.Size = new Size(77, 17);
            this.checkBoxMergeFiles.TabIndex = 2;
            this.checkBoxMergeFiles.Text = "Merge files";
            this.toolTip.SetToolTip(this.checkBoxMergeFiles, "Merge all output files in a single one");
            this.checkBoxMergeFiles.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(688, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.toolTip.SetToolTip(this.buttonCancel, "Close this dialog");
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonMerge
            // 
            this.buttonMerge.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonMerge.Location = new Point(607, 3);
            this.buttonMerge.Name = "buttonMerge";
            this.buttonMerge.Size = new Size(75, 23);
            this.buttonMerge.TabIndex = 0;
            this.buttonMerge.Text = "Merge...";
            this.buttonMerge.UseVisualStyleBackColor = true;
            this.buttonMerge.Click += new EventHandler(this.buttonMerge_Click);
            // 
            // comboBoxOutputType
            // 
            this.comboBoxOutputType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxOutputType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxOutputType.FormattingEnabled = true;
            this.comboBoxOutputType.Location = new Point(4, 34);
            this.comboBoxOutputType.Name = "comboBoxOutputType";
            this.comboBoxOutputType.Size = new Size(725, 21);
            this.comboBoxOutputType.TabIndex = 4;
            this.toolTip.SetToolTip(this.comboBoxOutputType, "Choose output type of documents");
            // 
            // pCenterPanel1
            // 
            this.pCenterPanel1.Controls.Add(this.mergeList);
            this.pCenterPanel1.Controls.Add(this.pCenterPanel2);
            this.pCenterPanel1.Dock = DockStyle.Fill;
            this.pCenterPanel1.Location = new Point(10, 121);
            this.pCenterPanel1.Name = "pCenterPanel1";
            this.pCenterPanel1.Size = new Size(763, 260);
            this.pCenterPanel1.TabIndex = 6;
            // 
            // pCenterPanel2
            // 
            this.pCenterPanel2.Controls.Add(this.lCenterLabel);
            this.pCenterPanel2.Dock = DockStyle.Top;
            this.pCenterPanel2.Location = new Point(0, 0);
            this.pCenterPanel2.Name = "pCenterPanel2";
            this.pCenterPanel2.Size = new Size(763, 37);
            this.pCenterPanel2.TabIndex = 3;
            // 
            // lCenterLabel
            // 
            this.lCenterLabel.AutoSize = true;
            this.lCenterLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lCenterLabel.Location = new Point(-4, 14);
            this.lCenterLabel.Name = "lCenterLabel";
            this.lCenterLabel.Size = new Size(364, 20);
            this.lCenterLabel.TabIndex = 1;
            this.lCenterLabel.Text = "Rearrange your files and assign stylesheets:";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.menuItemAddFiles,
                this.menuItemAddFolders,
                this.menuItemScanFolders,
                this.toolStripSeparator4,
                this.menuItemClearList});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(159, 98);
            // 
            // menuItemAddFiles
            // 
            this.menuItemAddFiles.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.adddocument_32.png");
            this.menuItemAddFiles.Name = "menuItemAddFiles";
            this.menuItemAddFiles.Size = new Size(158, 22);
            this.menuItemAddFiles.Text = "Add Files...";
            // 
            // menuItemAddFolders
            // 
            this.menuItemAddFolders.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.addfolder_32.png");
            this.menuItemAddFolders.Name = "menuItemAddFolders";
            this.menuItemAddFolders.Size = new Size(158, 22);
            this.menuItemAddFolders.Text = "Add Folders...";
            // 
            // menuItemScanFolders
            // 
            this.menuItemScanFolders.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.scanfolder_32.png");
            this.menuItemScanFolders.Name = "menuItemScanFolders";
            this.menuItemScanFolders.Size = new Size(158, 22);
            this.menuItemScanFolders.Text = "Scan Folders...";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(155, 6);
            // 
            // menuItemClearList
            // 
            this.menuItemClearList.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.recycle_16.png");
            this.menuItemClearList.Name = "menuItemClearList";
            this.menuItemClearList.Size = new Size(158, 22);
            this.menuItemClearList.Text = "Clear List";
            // 
            // pBottomPanel3
            // 
            this.pBottomPanel3.Controls.Add(this.pBottomPanel1);
            this.pBottomPanel3.Controls.Add(this.lBottomLabel);
            this.pBottomPanel3.Dock = DockStyle.Bottom;
            this.pBottomPanel3.Location = new Point(10, 381);
            this.pBottomPanel3.Name = "pBottomPanel3";
            this.pBottomPanel3.Size = new Size(763, 99);
            this.pBottomPanel3.TabIndex = 7;
            // 
            // pBottomPanel1
            // 
            this.pBottomPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pBottomPanel1.BackColor = SystemColors.Info;
            this.pBottomPanel1.BorderStyle = BorderStyle.FixedSingle;
            this.pBottomPanel1.Controls.Add(this.comboBoxOutputType);
            this.pBottomPanel1.Controls.Add(this.buttonOpenBackground);
            this.pBottomPanel1.Controls.Add(this.textBoxBackground);
            this.pBottomPanel1.Location = new Point(0, 32);
            this.pBottomPanel1.Name = "pBottomPanel1";
            this.pBottomPanel1.Size = new Size(763, 64);
            this.pBottomPanel1.TabIndex = 3;
            // 
            // buttonOpenBackground
            // 
            this.buttonOpenBackground.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonOpenBackground.BackColor = SystemColors.Info;
            this.buttonOpenBackground.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.browse_16.png");
            this.buttonOpenBackground.Location = new Point(738, 8);
            this.buttonOpenBackground.Name = "buttonOpenBackground";
            this.buttonOpenBackground.Size = new Size(19, 20);
            this.buttonOpenBackground.Style = VisualStyle.Standard;
            this.buttonOpenBackground.TabIndex = 4;
            this.toolTip.SetToolTip(this.buttonOpenBackground, "Select a background document...");
            this.buttonOpenBackground.Click += new EventHandler(this.buttonOpenBackground_Click);
            // 
            // lBottomLabel
            // 
            this.lBottomLabel.AutoSize = true;
            this.lBottomLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lBottomLabel.Location = new Point(4, 9);
            this.lBottomLabel.Name = "lBottomLabel";
            this.lBottomLabel.Size = new Size(374, 20);
            this.lBottomLabel.TabIndex = 1;
            this.lBottomLabel.Text = "Choose a document to appear in background:";
            // 
            // mergeList
            // 
            this.mergeList.BackColor = SystemColors.Info;
            this.mergeList.BorderStyle = BorderStyle.FixedSingle;
            this.mergeList.Dock = DockStyle.Fill;
            this.mergeList.Location = new Point(0, 37);
            this.mergeList.Name = "mergeList";
            this.mergeList.Size = new Size(763, 223);
            this.mergeList.TabIndex = 4;
            // 
            // textBoxBackground
            // 
            this.textBoxBackground.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxBackground.BackColor = Color.LightGray;
            this.textBoxBackground.ForeColor = SystemColors.ControlText;
            this.textBoxBackground.Location = new Point(4, 8);
            this.textBoxBackground.Margin = new Padding(3, 12, 3, 3);
            this.textBoxBackground.Name = "textBoxBackground";
            this.textBoxBackground.Size = new Size(728, 20);
            this.textBoxBackground.TabIndex = 3;
            this.textBoxBackground.Text = "Background";
            this.toolTip.SetToolTip(this.textBoxBackground, "Type an URI path to background document...");
            // 
            // MergeFilesDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(783, 520);
            this.Controls.Add(this.pCenterPanel1);
            this.Controls.Add(this.pBottomPanel3);
            this.Controls.Add(this.pBottomPanel2);
            this.Controls.Add(this.pTopPanel1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(390, 230);
            this.Name = "MultipleFileFormatDialog";
            this.Padding = new Padding(10);
            this.ShowInTaskbar = false;
            this.Text = "Merge Files...";
            this.pTopPanel1.ResumeLayout(false);
            this.pTopPanel1.PerformLayout();
            this.pTopPanel2.ResumeLayout(false);
            this.pBottomPanel2.ResumeLayout(false);
            this.pBottomPanel2.PerformLayout();
            this.pCenterPanel1.ResumeLayout(false);
            this.pCenterPanel2.ResumeLayout(false);
            this.pCenterPanel2.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.pBottomPanel3.ResumeLayout(false);
            this.pBottomPanel3.PerformLayout();
            this.pBottomPanel1.ResumeLayout(false);
            this.pBottomPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
