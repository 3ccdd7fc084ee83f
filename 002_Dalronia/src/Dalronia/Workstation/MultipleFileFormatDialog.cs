/*
 * Builds a dialog where the user fills a merge list with files and picks a background document,
 * then hands the list to DocumentState.FormatWith. The constructor builds the controls, sets up
 * the background text box's scheme, wires the handlers, and then applies the caller's settings.
 * UpdateControls is the single place that recomputes which buttons are enabled and whether the
 * output combo is shown. It runs when the list changes, when the background text changes and when
 * the merge checkbox toggles. The checkbox is hidden, so its state comes only from the constructor
 * argument.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Dalronia.Core.Ui.Controls;
using Dalronia.Dialogs;
using Dalronia.Config.Formatting;
using Dalronia.Publisher;
using Ui.Controls;
using Ui.Rendering;

namespace Dalronia.Workstation
{
    public class MultipleFileFormatDialog : Form
    {
        /// <summary>
        /// Comes from the constructor; supplies the save options to the save dialog and goes to
        /// FormatWith unchanged.
        /// </summary>
        private FormatOptions formatOptions;

        /// <summary>
        /// Releases the container holding the context menu and tooltip, only on an explicit
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing &&
                components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer initialization.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleFileFormatDialog));
            this.pTopPanel1 = new System.Windows.Forms.Panel();
            this.pTopPanel2 = new System.Windows.Forms.Panel();
            this.buttonClearList = new global::Ui.Controls.ThemedButton();
            this.buttonScanFolders = new global::Ui.Controls.ThemedButton();
            this.buttonAddFolders = new global::Ui.Controls.ThemedButton();
            this.buttonAddFiles = new global::Ui.Controls.ThemedButton();
            this.lTopLabel = new System.Windows.Forms.Label();
            this.pBottomPanel2 = new System.Windows.Forms.Panel();
            this.checkBoxMergeFiles = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonMerge = new System.Windows.Forms.Button();
            this.comboBoxOutputType = new System.Windows.Forms.ComboBox();
            this.pCenterPanel1 = new System.Windows.Forms.Panel();
            this.pCenterPanel2 = new System.Windows.Forms.Panel();
            this.lCenterLabel = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemAddFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddFolders = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemScanFolders = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemClearList = new System.Windows.Forms.ToolStripMenuItem();
            this.pBottomPanel3 = new System.Windows.Forms.Panel();
            this.pBottomPanel1 = new System.Windows.Forms.Panel();
            this.buttonOpenBackground = new global::Ui.Controls.ThemedButton();
            this.lBottomLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mergeList = new Dalronia.Core.Ui.Controls.MergeListControl();
            this.textBoxBackground = new Dalronia.Core.Ui.Controls.HighlightTextBox();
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
            this.pTopPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pTopPanel1.Location = new System.Drawing.Point(10, 10);
            this.pTopPanel1.Name = "pTopPanel1";
            this.pTopPanel1.Size = new System.Drawing.Size(763, 111);
            this.pTopPanel1.TabIndex = 3;
            // 
            // pTopPanel2
            // 
            this.pTopPanel2.BackColor = System.Drawing.SystemColors.Info;
            this.pTopPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pTopPanel2.Controls.Add(this.buttonClearList);
            this.pTopPanel2.Controls.Add(this.buttonScanFolders);
            this.pTopPanel2.Controls.Add(this.buttonAddFolders);
            this.pTopPanel2.Controls.Add(this.buttonAddFiles);
            this.pTopPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pTopPanel2.Location = new System.Drawing.Point(0, 23);
            this.pTopPanel2.Name = "pTopPanel2";
            this.pTopPanel2.Size = new System.Drawing.Size(763, 88);
            this.pTopPanel2.TabIndex = 1;
            // 
            // buttonClearList
            // 
            this.buttonClearList.BackColor = System.Drawing.SystemColors.Info;
            this.buttonClearList.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.recycle_48.png");
            this.buttonClearList.Location = new System.Drawing.Point(270, -1);
            this.buttonClearList.Name = "buttonClearList";
            this.buttonClearList.Size = new System.Drawing.Size(89, 87);
            this.buttonClearList.Style = global::Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonClearList.TabIndex = 1;
            this.buttonClearList.Text = "Clear list...";
            this.buttonClearList.TextImageLayout = global::Ui.Rendering.Edge.Bottom;
            this.toolTip.SetToolTip(this.buttonClearList, "Delete all files from the list");
            // 
            // buttonScanFolders
            // 
            this.buttonScanFolders.BackColor = System.Drawing.SystemColors.Info;
            this.buttonScanFolders.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.scanfolder_48.png");
            this.buttonScanFolders.Location = new System.Drawing.Point(182, -1);
            this.buttonScanFolders.Name = "buttonScanFolders";
            this.buttonScanFolders.Size = new System.Drawing.Size(89, 87);
            this.buttonScanFolders.Style = global::Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonScanFolders.TabIndex = 1;
            this.buttonScanFolders.Text = "Scan folders...";
            this.buttonScanFolders.TextImageLayout = global::Ui.Rendering.Edge.Bottom;
            this.toolTip.SetToolTip(this.buttonScanFolders, "Add files contained in a specific folder and all of it\'s subfolders to the list");
            // 
            // buttonAddFolders
            // 
            this.buttonAddFolders.BackColor = System.Drawing.SystemColors.Info;
            this.buttonAddFolders.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.addfolder_48.png");
            this.buttonAddFolders.Location = new System.Drawing.Point(88, -1);
            this.buttonAddFolders.Name = "buttonAddFolders";
            this.buttonAddFolders.Size = new System.Drawing.Size(89, 87);
            this.buttonAddFolders.Style = global::Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonAddFolders.TabIndex = 1;
            this.buttonAddFolders.Text = "Add folders...";
            this.buttonAddFolders.TextImageLayout = global::Ui.Rendering.Edge.Bottom;
            this.toolTip.SetToolTip(this.buttonAddFolders, "Add all files contained in a specific folder to the list");
            // 
            // buttonAddFiles
            // 
            this.buttonAddFiles.BackColor = System.Drawing.SystemColors.Info;
            this.buttonAddFiles.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.adddocument_48.png");
            this.buttonAddFiles.Location = new System.Drawing.Point(-1, -1);
            this.buttonAddFiles.Name = "buttonAddFiles";
            this.buttonAddFiles.Size = new System.Drawing.Size(89, 87);
            this.buttonAddFiles.Style = global::Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonAddFiles.TabIndex = 1;
            this.buttonAddFiles.Text = "Add files...";
            this.buttonAddFiles.TextImageLayout = global::Ui.Rendering.Edge.Bottom;
            this.toolTip.SetToolTip(this.buttonAddFiles, "Add mulitple files to the list");
            // 
            // lTopLabel
            // 
            this.lTopLabel.AutoSize = true;
            this.lTopLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lTopLabel.Location = new System.Drawing.Point(-4, 0);
            this.lTopLabel.Name = "lTopLabel";
            this.lTopLabel.Size = new System.Drawing.Size(255, 20);
            this.lTopLabel.TabIndex = 0;
            this.lTopLabel.Text = "Choose the files to be merged:";
            // 
            // pBottomPanel2
            // 
            this.pBottomPanel2.Controls.Add(this.checkBoxMergeFiles);
            this.pBottomPanel2.Controls.Add(this.buttonCancel);
            this.pBottomPanel2.Controls.Add(this.buttonMerge);
            this.pBottomPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBottomPanel2.Location = new System.Drawing.Point(10, 480);
            this.pBottomPanel2.Name = "pBottomPanel2";
            this.pBottomPanel2.Size = new System.Drawing.Size(763, 30);
            this.pBottomPanel2.TabIndex = 5;
            // 
            // checkBoxMergeFiles
            // 
            this.checkBoxMergeFiles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.checkBoxMergeFiles.AutoSize = true;
            this.checkBoxMergeFiles.Location = new System.Drawing.Point(524, 7);
            this.checkBoxMergeFiles.Name = "checkBoxMergeFiles";
            this.checkBoxMergeFiles.Size = new System.Drawing.Size(77, 17);
            this.checkBoxMergeFiles.TabIndex = 2;
            this.checkBoxMergeFiles.Text = "Merge files";
            this.toolTip.SetToolTip(this.checkBoxMergeFiles, "Merge all output files in a single one");
            this.checkBoxMergeFiles.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(688, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.toolTip.SetToolTip(this.buttonCancel, "Close this dialog");
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonMerge
            // 
            this.buttonMerge.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonMerge.Location = new System.Drawing.Point(607, 3);
            this.buttonMerge.Name = "buttonMerge";
            this.buttonMerge.Size = new System.Drawing.Size(75, 23);
            this.buttonMerge.TabIndex = 0;
            this.buttonMerge.Text = "Merge...";
            this.buttonMerge.UseVisualStyleBackColor = true;
            this.buttonMerge.Click += new System.EventHandler(this.buttonMerge_Click);
            // 
            // comboBoxOutputType
            // 
            this.comboBoxOutputType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.comboBoxOutputType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOutputType.FormattingEnabled = true;
            this.comboBoxOutputType.Location = new System.Drawing.Point(4, 34);
            this.comboBoxOutputType.Name = "comboBoxOutputType";
            this.comboBoxOutputType.Size = new System.Drawing.Size(725, 21);
            this.comboBoxOutputType.TabIndex = 4;
            this.toolTip.SetToolTip(this.comboBoxOutputType, "Choose output type of documents");
            // 
            // pCenterPanel1
            // 
            this.pCenterPanel1.Controls.Add(this.mergeList);
            this.pCenterPanel1.Controls.Add(this.pCenterPanel2);
            this.pCenterPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pCenterPanel1.Location = new System.Drawing.Point(10, 121);
            this.pCenterPanel1.Name = "pCenterPanel1";
            this.pCenterPanel1.Size = new System.Drawing.Size(763, 260);
            this.pCenterPanel1.TabIndex = 6;
            // 
            // pCenterPanel2
            // 
            this.pCenterPanel2.Controls.Add(this.lCenterLabel);
            this.pCenterPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.pCenterPanel2.Location = new System.Drawing.Point(0, 0);
            this.pCenterPanel2.Name = "pCenterPanel2";
            this.pCenterPanel2.Size = new System.Drawing.Size(763, 37);
            this.pCenterPanel2.TabIndex = 3;
            // 
            // lCenterLabel
            // 
            this.lCenterLabel.AutoSize = true;
            this.lCenterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lCenterLabel.Location = new System.Drawing.Point(-4, 14);
            this.lCenterLabel.Name = "lCenterLabel";
            this.lCenterLabel.Size = new System.Drawing.Size(364, 20);
            this.lCenterLabel.TabIndex = 1;
            this.lCenterLabel.Text = "Rearrange your files and assign stylesheets:";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemAddFiles,
            this.menuItemAddFolders,
            this.menuItemScanFolders,
            this.toolStripSeparator4,
            this.menuItemClearList});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(159, 98);
            // 
            // menuItemAddFiles
            // 
            this.menuItemAddFiles.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.adddocument_32.png");
            this.menuItemAddFiles.Name = "menuItemAddFiles";
            this.menuItemAddFiles.Size = new System.Drawing.Size(158, 22);
            this.menuItemAddFiles.Text = "Add Files...";
            // 
            // menuItemAddFolders
            // 
            this.menuItemAddFolders.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.addfolder_32.png");
            this.menuItemAddFolders.Name = "menuItemAddFolders";
            this.menuItemAddFolders.Size = new System.Drawing.Size(158, 22);
            this.menuItemAddFolders.Text = "Add Folders...";
            // 
            // menuItemScanFolders
            // 
            this.menuItemScanFolders.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.scanfolder_32.png");
            this.menuItemScanFolders.Name = "menuItemScanFolders";
            this.menuItemScanFolders.Size = new System.Drawing.Size(158, 22);
            this.menuItemScanFolders.Text = "Scan Folders...";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(155, 6);
            // 
            // menuItemClearList
            // 
            this.menuItemClearList.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.recycle_16.png");
            this.menuItemClearList.Name = "menuItemClearList";
            this.menuItemClearList.Size = new System.Drawing.Size(158, 22);
            this.menuItemClearList.Text = "Clear List";
            // 
            // pBottomPanel3
            // 
            this.pBottomPanel3.Controls.Add(this.pBottomPanel1);
            this.pBottomPanel3.Controls.Add(this.lBottomLabel);
            this.pBottomPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBottomPanel3.Location = new System.Drawing.Point(10, 381);
            this.pBottomPanel3.Name = "pBottomPanel3";
            this.pBottomPanel3.Size = new System.Drawing.Size(763, 99);
            this.pBottomPanel3.TabIndex = 7;
            // 
            // pBottomPanel1
            // 
            this.pBottomPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pBottomPanel1.BackColor = System.Drawing.SystemColors.Info;
            this.pBottomPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pBottomPanel1.Controls.Add(this.comboBoxOutputType);
            this.pBottomPanel1.Controls.Add(this.buttonOpenBackground);
            this.pBottomPanel1.Controls.Add(this.textBoxBackground);
            this.pBottomPanel1.Location = new System.Drawing.Point(0, 32);
            this.pBottomPanel1.Name = "pBottomPanel1";
            this.pBottomPanel1.Size = new System.Drawing.Size(763, 64);
            this.pBottomPanel1.TabIndex = 3;
            // 
            // buttonOpenBackground
            // 
            this.buttonOpenBackground.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonOpenBackground.BackColor = System.Drawing.SystemColors.Info;
            this.buttonOpenBackground.Image = global::ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.browse_16.png");
            this.buttonOpenBackground.Location = new System.Drawing.Point(738, 8);
            this.buttonOpenBackground.Name = "buttonOpenBackground";
            this.buttonOpenBackground.Size = new System.Drawing.Size(19, 20);
            this.buttonOpenBackground.Style = global::Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonOpenBackground.TabIndex = 4;
            this.toolTip.SetToolTip(this.buttonOpenBackground, "Select a background document...");
            this.buttonOpenBackground.Click += new System.EventHandler(this.buttonOpenBackground_Click);
            // 
            // lBottomLabel
            // 
            this.lBottomLabel.AutoSize = true;
            this.lBottomLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lBottomLabel.Location = new System.Drawing.Point(4, 9);
            this.lBottomLabel.Name = "lBottomLabel";
            this.lBottomLabel.Size = new System.Drawing.Size(374, 20);
            this.lBottomLabel.TabIndex = 1;
            this.lBottomLabel.Text = "Choose a document to appear in background:";
            // 
            // mergeList
            // 
            this.mergeList.BackColor = System.Drawing.SystemColors.Info;
            this.mergeList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mergeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mergeList.Location = new System.Drawing.Point(0, 37);
            this.mergeList.Name = "mergeList";
            this.mergeList.Size = new System.Drawing.Size(763, 223);
            this.mergeList.TabIndex = 4;
            // 
            // textBoxBackground
            // 
            this.textBoxBackground.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxBackground.BackColor = System.Drawing.Color.LightGray;
            this.textBoxBackground.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxBackground.Location = new System.Drawing.Point(4, 8);
            this.textBoxBackground.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.textBoxBackground.Name = "textBoxBackground";
            this.textBoxBackground.Size = new System.Drawing.Size(728, 20);
            this.textBoxBackground.TabIndex = 3;
            this.textBoxBackground.Text = "Background";
            this.toolTip.SetToolTip(this.textBoxBackground, "Type an URI path to background document...");
            // 
            // MultipleFileFormatDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(783, 520);
            this.Controls.Add(this.pCenterPanel1);
            this.Controls.Add(this.pBottomPanel3);
            this.Controls.Add(this.pBottomPanel2);
            this.Controls.Add(this.pTopPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(390, 230);
            this.Name = "MultipleFileFormatDialog";
            this.Padding = new System.Windows.Forms.Padding(10);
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
        private Panel pBottomPanel1;
        private ComboBox comboBoxOutputType;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuItemAddFiles;
        private ToolStripMenuItem menuItemAddFolders;
        private ToolStripMenuItem menuItemScanFolders;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem menuItemClearList;
        private HighlightTextBox textBoxBackground;
        private ThemedButton buttonClearList;
        private ThemedButton buttonScanFolders;
        private ThemedButton buttonAddFolders;
        private ThemedButton buttonAddFiles;
        private ThemedButton buttonOpenBackground;
        private MergeListControl mergeList;
        private CheckBox checkBoxMergeFiles;
        private System.Windows.Forms.ToolTip toolTip;

        public MultipleFileFormatDialog(PublisherSection publisher, FormatOptions formatOptions, bool mergeFiles)
        {
            InitializeComponent();

            // Configure
            Configure();

            // Add event handlers
            WireEvents();

            // Stores the publisher section on DocumentState, the same class whose FormatWith runs
            // the merge.
            DocumentState.FormatOptions = publisher;

            // Init
            checkBoxMergeFiles.Checked = mergeFiles;
            this.formatOptions = formatOptions;
            // Needed when mergeFiles is false: Checked then does not change, so CheckedChanged
            // never fires to call UpdateControls.
            UpdateControls();
        }

        private void WireEvents()
        {
            // Button clicks
            buttonAddFiles.Click += new EventHandler(buttonAddFiles_Click);
            // Both folder buttons call AddDirectory; only its flag differs, so see the handlers
            // below.
            buttonAddFolders.Click += new EventHandler(buttonAddFolders_Click);
            buttonClearList.Click += new EventHandler(buttonClearList_Click);
            buttonScanFolders.Click += new EventHandler(buttonScanFolders_Click);

            // Events
            textBoxBackground.TextChanged += new EventHandler(textBoxBackground_TextChanged);

            // FileManager List
            mergeList.FilesChanged += new MergeListControl.ListChangedHandler(()=>{UpdateControls();});
            
            // Merge files checkbox
            checkBoxMergeFiles.CheckedChanged += new EventHandler((object sender, EventArgs e) =>
            {
                UpdateControls();

                // Checking shrinks both panels by the combo's height plus vertical margin, and
                // unchecking adds it back. With a height of 21 and a margin of 6, each toggle
                // moves them by 27. This only balances because each change flips the state, and
                // because WireEvents runs before the constructor sets Checked.
                pBottomPanel3.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
                pBottomPanel1.Height += (comboBoxOutputType.Height + comboBoxOutputType.Margin.Vertical) * (checkBoxMergeFiles.Checked ? -1 : 1);
            });
        }

        private void Configure()
        {
            // Path formatting, the validity rule and the default text all live on the scheme;
            // UpdateControls reads its IsEnabled and the merge reads its Text.
            textBoxBackground.Scheme.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);
            textBoxBackground.Scheme.EnabledRule = new ThemeStyle.TextFilter(IsValidBackground);
            textBoxBackground.Scheme.DefaultText = "Background";

            // Hidden, so the user cannot toggle it; only the constructor sets it.
            checkBoxMergeFiles.Visible = false;
        }

        private bool IsValidBackground(string fileName)
        {
            // Registered as the scheme's EnabledRule, so a name that fails this check keeps Merge
            // disabled.
            return FileTypeHelper.IsFileOfType(fileName, FileTypeHelper.FileTypeKind.Document);
        }

        private void UpdateControls()
        {
            // Clear is offered only while the list holds items, on both the button and the context
            // menu.
            menuItemClearList.Enabled = buttonClearList.Enabled = mergeList.HasItems;

            // Merging needs at least one item and a background that passes the scheme's rule.
            buttonMerge.Enabled = mergeList.HasItems && textBoxBackground.Scheme.IsEnabled;

            comboBoxOutputType.Visible = !checkBoxMergeFiles.Checked;
        }

        private void buttonScanFolders_Click(object sender, EventArgs e)
        {
            // true scans subfolders as well, matching the button's tooltip.
            mergeList.AddDirectory(true);
        }

        private void buttonClearList_Click(object sender, EventArgs e)
        {
            mergeList.ClearList();
        }

        private void buttonAddFolders_Click(object sender, EventArgs e)
        {
            // false adds only the chosen folder's files, without subfolders.
            mergeList.AddDirectory(false);
        }

        private void buttonAddFiles_Click(object sender, EventArgs e)
        {
            mergeList.AddFiles();
        }

        private void buttonMerge_Click(object sender, EventArgs e)
        {
            // Proposes a name of "Merged_" plus the current local time as yyyyMMdd-HHmmss.
            DialogHelper.SaveDialogResult result = DialogHelper.ShowSaveDialog(DialogHelper.SaveFileKind.MergeResults, "Merged_" + String.Format("{0:yyyy}{0:MM}{0:dd}-{0:HH}{0:mm}{0:ss}", DateTime.Now), formatOptions.SaveOptions);
            // A cancelled dialog or an empty file name ends here without merging.
            if (result.DialogResult != DialogResult.OK ||
                String.IsNullOrEmpty(result.FileName))
            {
                return;
            }
            
            // Merge them
            DocumentState.FormatWith(mergeList.MergeItems, textBoxBackground.Scheme.Text, result.Format2, result.FileName, formatOptions);
        }

        private void textBoxBackground_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void buttonOpenBackground_Click(object sender, EventArgs e)
        {
            DialogHelper.OpenDialogResult result = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.AllDocumentsBackground);
            if (result.DialogResult != DialogResult.OK)
            {
                return;
            }
            
            // Get the value
            textBoxBackground.Scheme.Text = result.FileName;
            // Scheme.Text holds the raw path, and the box shows the scheme's rendering for its
            // current focus state. Setting Text raises TextChanged, which calls UpdateControls.
            textBoxBackground.Text = textBoxBackground.Scheme.GetText(textBoxBackground.Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused);
        }
    }
}
