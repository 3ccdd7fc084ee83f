using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Xml2PDF.Workstation2009
{
	partial class MainForm : Form
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.msMain = new System.Windows.Forms.MenuStrip();
			this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenDocument = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenStylesheet = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenBackground = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiFileOpenFromURL = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemFilePreview = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileFormat = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemFileRecentDocuments = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileRecentStylesheets = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileRecentBackgrounds = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemFileExit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEditConfiguration = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEditPreferences = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEditEncryptionSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEditDigitalSignatures = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEditPDFOutputSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemTools = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemToolsMergeDocuments = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemToolsFormatMultipleDocuments = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemXSLTTransform = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelpHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemHelpDalroniaOnline = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelpDalroniaSupport = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelpMoreDalroniaProducts = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemHelpRegister = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.Tt = new System.Windows.Forms.ToolTip(this.components);
			this.buttonPreview = new System.Windows.Forms.Button();
			this.buttonFormat = new System.Windows.Forms.Button();
			this.checkBoxOpenInAssociatedApplication = new System.Windows.Forms.CheckBox();
			this.comboBoxDocumentType = new System.Windows.Forms.ComboBox();
			this.buttonBrowseBackground = new App.Ui.Controls.ImageButton();
			this.buttonBrowseStylesheet = new App.Ui.Controls.ImageButton();
			this.buttonBrowseDocument = new App.Ui.Controls.ImageButton();
			this.buttonShowPDFOutputSettings = new App.Ui.Controls.ImageButton();
			this.buttonShowLog = new App.Ui.Controls.ImageButton();
			this.buttonShowConfiguration = new App.Ui.Controls.ImageButton();
			this.buttonShowEncryptionSettings = new App.Ui.Controls.ImageButton();
			this.buttonShowDigitalSignatures = new App.Ui.Controls.ImageButton();
			this.buttonShowPreferences = new App.Ui.Controls.ImageButton();
			this.splitContainerMainSplit = new System.Windows.Forms.SplitContainer();
			this.pControl = new System.Windows.Forms.Panel();
			this.panelNotifierContainer = new System.Windows.Forms.Panel();
			this.buttonExpandCollapse = new App.Ui.Controls.ImageButton();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.comboBoxBackground = new Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox();
			this.groupBoxDocument = new System.Windows.Forms.GroupBox();
			this.comboBoxStylesheet = new Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox();
			this.comboBoxDocument = new Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox();
			this.panelContainer = new System.Windows.Forms.Panel();
			this.groupBoxToolBox = new System.Windows.Forms.GroupBox();
			this.panelStatus = new System.Windows.Forms.Panel();
			this.labelStatus = new System.Windows.Forms.Label();
			this.panelDecoration1 = new System.Windows.Forms.Panel();
			this.msMain.SuspendLayout();
			this.splitContainerMainSplit.Panel1.SuspendLayout();
			this.splitContainerMainSplit.Panel2.SuspendLayout();
			this.splitContainerMainSplit.SuspendLayout();
			this.pControl.SuspendLayout();
			this.groupBoxOptions.SuspendLayout();
			this.groupBoxDocument.SuspendLayout();
			this.groupBoxToolBox.SuspendLayout();
			this.panelStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// msMain
			// 
			this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile,
            this.menuItemEdit,
            this.menuItemTools,
            this.menuItemHelp});
			this.msMain.Location = new System.Drawing.Point(0, 0);
			this.msMain.Name = "msMain";
			this.msMain.Size = new System.Drawing.Size(597, 24);
			this.msMain.TabIndex = 0;
			this.msMain.Text = "menuStrip1";
			// 
			// menuItemFile
			// 
			this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFileOpenDocument,
            this.menuItemFileOpenStylesheet,
            this.menuItemFileOpenBackground,
            this.tsmiFileOpenFromURL,
            this.toolStripSeparator1,
            this.menuItemFilePreview,
            this.menuItemFileFormat,
            this.toolStripSeparator2,
            this.menuItemFileRecentDocuments,
            this.menuItemFileRecentStylesheets,
            this.menuItemFileRecentBackgrounds,
            this.toolStripSeparator6,
            this.menuItemFileExit});
			this.menuItemFile.Name = "menuItemFile";
			this.menuItemFile.Size = new System.Drawing.Size(37, 20);
			this.menuItemFile.Text = "File";
			// 
			// menuItemFileOpenDocument
			// 
			this.menuItemFileOpenDocument.Name = "menuItemFileOpenDocument";
			this.menuItemFileOpenDocument.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileOpenDocument.Text = "Open Document...";
			this.menuItemFileOpenDocument.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// menuItemFileOpenStylesheet
			// 
			this.menuItemFileOpenStylesheet.Name = "menuItemFileOpenStylesheet";
			this.menuItemFileOpenStylesheet.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileOpenStylesheet.Text = "Open Stylesheet...";
			this.menuItemFileOpenStylesheet.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// menuItemFileOpenBackground
			// 
			this.menuItemFileOpenBackground.Name = "menuItemFileOpenBackground";
			this.menuItemFileOpenBackground.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileOpenBackground.Text = "Open Background...";
			this.menuItemFileOpenBackground.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// tsmiFileOpenFromURL
			// 
			this.tsmiFileOpenFromURL.Enabled = false;
			this.tsmiFileOpenFromURL.Name = "tsmiFileOpenFromURL";
			this.tsmiFileOpenFromURL.Size = new System.Drawing.Size(182, 22);
			this.tsmiFileOpenFromURL.Text = "Open From URL...";
			this.tsmiFileOpenFromURL.Visible = false;
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(179, 6);
			// 
			// menuItemFilePreview
			// 
			this.menuItemFilePreview.Name = "menuItemFilePreview";
			this.menuItemFilePreview.Size = new System.Drawing.Size(182, 22);
			this.menuItemFilePreview.Text = "Preview...";
			this.menuItemFilePreview.Click += new System.EventHandler(this.buttonPreview_OnClick);
			// 
			// menuItemFileFormat
			// 
			this.menuItemFileFormat.Name = "menuItemFileFormat";
			this.menuItemFileFormat.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileFormat.Text = "Format...";
			this.menuItemFileFormat.Click += new System.EventHandler(this.buttonFormat_OnClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(179, 6);
			// 
			// menuItemFileRecentDocuments
			// 
			this.menuItemFileRecentDocuments.Name = "menuItemFileRecentDocuments";
			this.menuItemFileRecentDocuments.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileRecentDocuments.Text = "Recent Documents";
			// 
			// menuItemFileRecentStylesheets
			// 
			this.menuItemFileRecentStylesheets.Name = "menuItemFileRecentStylesheets";
			this.menuItemFileRecentStylesheets.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileRecentStylesheets.Text = "Recent Stylesheets";
			// 
			// menuItemFileRecentBackgrounds
			// 
			this.menuItemFileRecentBackgrounds.Name = "menuItemFileRecentBackgrounds";
			this.menuItemFileRecentBackgrounds.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileRecentBackgrounds.Text = "Recent Backgrounds";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(179, 6);
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Name = "menuItemFileExit";
			this.menuItemFileExit.Size = new System.Drawing.Size(182, 22);
			this.menuItemFileExit.Text = "Exit";
			this.menuItemFileExit.Click += new System.EventHandler(this.HandleMenuItemFileExitClick);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemEditConfiguration,
            this.menuItemEditPreferences,
            this.menuItemEditEncryptionSettings,
            this.menuItemEditDigitalSignatures,
            this.menuItemEditPDFOutputSettings});
			this.menuItemEdit.Name = "menuItemEdit";
			this.menuItemEdit.Size = new System.Drawing.Size(39, 20);
			this.menuItemEdit.Text = "Edit";
			// 
			// menuItemEditConfiguration
			// 
			this.menuItemEditConfiguration.Name = "menuItemEditConfiguration";
			this.menuItemEditConfiguration.Size = new System.Drawing.Size(181, 22);
			this.menuItemEditConfiguration.Text = "Configuration";
			this.menuItemEditConfiguration.ToolTipText = "Edit formatter configuration";
			this.menuItemEditConfiguration.Click += new System.EventHandler(this.HandleMenuItemEditConfigurationPageClick);
			// 
			// menuItemEditPreferences
			// 
			this.menuItemEditPreferences.Name = "menuItemEditPreferences";
			this.menuItemEditPreferences.Size = new System.Drawing.Size(181, 22);
			this.menuItemEditPreferences.Text = "Preferences";
			this.menuItemEditPreferences.ToolTipText = "Edit application preferences";
			this.menuItemEditPreferences.Click += new System.EventHandler(this.HandleMenuItemEditConfigurationPageClick);
			// 
			// menuItemEditEncryptionSettings
			// 
			this.menuItemEditEncryptionSettings.Name = "menuItemEditEncryptionSettings";
			this.menuItemEditEncryptionSettings.Size = new System.Drawing.Size(181, 22);
			this.menuItemEditEncryptionSettings.Text = "Encryption Settings";
			this.menuItemEditEncryptionSettings.ToolTipText = "Edit encryption settings of the formatter";
			this.menuItemEditEncryptionSettings.Click += new System.EventHandler(this.HandleMenuItemEditConfigurationPageClick);
			// 
			// menuItemEditDigitalSignatures
			// 
			this.menuItemEditDigitalSignatures.Name = "menuItemEditDigitalSignatures";
			this.menuItemEditDigitalSignatures.Size = new System.Drawing.Size(181, 22);
			this.menuItemEditDigitalSignatures.Text = "Digital Signatures";
			this.menuItemEditDigitalSignatures.ToolTipText = "Edit digital signatures that would be applied to output document";
			this.menuItemEditDigitalSignatures.Click += new System.EventHandler(this.HandleMenuItemEditConfigurationPageClick);
			// 
			// menuItemEditPDFOutputSettings
			// 
			this.menuItemEditPDFOutputSettings.Name = "menuItemEditPDFOutputSettings";
			this.menuItemEditPDFOutputSettings.Size = new System.Drawing.Size(181, 22);
			this.menuItemEditPDFOutputSettings.Text = "PDF Output Settings";
			this.menuItemEditPDFOutputSettings.Click += new System.EventHandler(this.HandleMenuItemEditConfigurationPageClick);
			// 
			// menuItemTools
			// 
			this.menuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemToolsMergeDocuments,
            this.menuItemToolsFormatMultipleDocuments,
            this.toolStripSeparator3,
            this.menuItemXSLTTransform});
			this.menuItemTools.Name = "menuItemTools";
			this.menuItemTools.Size = new System.Drawing.Size(48, 20);
			this.menuItemTools.Text = "Tools";
			// 
			// menuItemToolsMergeDocuments
			// 
			this.menuItemToolsMergeDocuments.Name = "menuItemToolsMergeDocuments";
			this.menuItemToolsMergeDocuments.Size = new System.Drawing.Size(232, 22);
			this.menuItemToolsMergeDocuments.Text = "Merge Documents...";
			this.menuItemToolsMergeDocuments.Click += new System.EventHandler(this.HandleMenuItemToolsClick);
			// 
			// menuItemToolsFormatMultipleDocuments
			// 
			this.menuItemToolsFormatMultipleDocuments.Name = "menuItemToolsFormatMultipleDocuments";
			this.menuItemToolsFormatMultipleDocuments.Size = new System.Drawing.Size(232, 22);
			this.menuItemToolsFormatMultipleDocuments.Text = "Format Multiple Documents...";
			this.menuItemToolsFormatMultipleDocuments.ToolTipText = "Tool for formatting multiple files in a chosen folder";
			this.menuItemToolsFormatMultipleDocuments.Click += new System.EventHandler(this.HandleMenuItemToolsClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(229, 6);
			// 
			// menuItemXSLTTransform
			// 
			this.menuItemXSLTTransform.Name = "menuItemXSLTTransform";
			this.menuItemXSLTTransform.Size = new System.Drawing.Size(232, 22);
			this.menuItemXSLTTransform.Text = "XSLT Transform...";
			this.menuItemXSLTTransform.Click += new System.EventHandler(this.HandleMenuItemXsltTransformClick);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemHelpHelp,
            this.toolStripSeparator8,
            this.menuItemHelpDalroniaOnline,
            this.menuItemHelpDalroniaSupport,
            this.menuItemHelpMoreDalroniaProducts,
            this.toolStripSeparator9,
            this.menuItemHelpRegister,
            this.toolStripSeparator4,
            this.menuItemHelpAbout});
			this.menuItemHelp.Name = "menuItemHelp";
			this.menuItemHelp.Size = new System.Drawing.Size(44, 20);
			this.menuItemHelp.Text = "Help";
			// 
			// menuItemHelpHelp
			// 
			this.menuItemHelpHelp.Name = "menuItemHelpHelp";
			this.menuItemHelpHelp.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpHelp.Text = "Help...";
			this.menuItemHelpHelp.Click += new System.EventHandler(this.HandleMenuItemHelpHelpClick);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(187, 6);
			// 
			// menuItemHelpDalroniaOnline
			// 
			this.menuItemHelpDalroniaOnline.Name = "menuItemHelpDalroniaOnline";
			this.menuItemHelpDalroniaOnline.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpDalroniaOnline.Text = "Dalronia Online";
			this.menuItemHelpDalroniaOnline.Click += new System.EventHandler(this.HandleMenuItemHelpClick);
			// 
			// menuItemHelpDalroniaSupport
			// 
			this.menuItemHelpDalroniaSupport.Name = "menuItemHelpDalroniaSupport";
			this.menuItemHelpDalroniaSupport.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpDalroniaSupport.Text = "Dalronia Support";
			this.menuItemHelpDalroniaSupport.Click += new System.EventHandler(this.HandleMenuItemHelpClick);
			// 
			// menuItemHelpMoreDalroniaProducts
			// 
			this.menuItemHelpMoreDalroniaProducts.Name = "menuItemHelpMoreDalroniaProducts";
			this.menuItemHelpMoreDalroniaProducts.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpMoreDalroniaProducts.Text = "More Dalronia Products";
			this.menuItemHelpMoreDalroniaProducts.Click += new System.EventHandler(this.HandleMenuItemHelpClick);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(187, 6);
			// 
			// menuItemHelpRegister
			// 
			this.menuItemHelpRegister.Name = "menuItemHelpRegister";
			this.menuItemHelpRegister.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpRegister.Text = "Register...";
			this.menuItemHelpRegister.Click += new System.EventHandler(this.HandleMenuItemHelpRegisterClick);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(187, 6);
			// 
			// menuItemHelpAbout
			// 
			this.menuItemHelpAbout.Name = "menuItemHelpAbout";
			this.menuItemHelpAbout.Size = new System.Drawing.Size(190, 22);
			this.menuItemHelpAbout.Text = "About...";
			this.menuItemHelpAbout.Click += new System.EventHandler(this.HandleMenuItemHelpAboutClick);
			// 
			// buttonPreview
			// 
			this.buttonPreview.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonPreview.Enabled = false;
			this.buttonPreview.Location = new System.Drawing.Point(422, 90);
			this.buttonPreview.Name = "buttonPreview";
			this.buttonPreview.Size = new System.Drawing.Size(78, 23);
			this.buttonPreview.TabIndex = 4;
			this.buttonPreview.Text = "Preview...";
			this.Tt.SetToolTip(this.buttonPreview, "Preview formatted document using internal viewer");
			this.buttonPreview.UseVisualStyleBackColor = true;
			this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_OnClick);
			// 
			// buttonFormat
			// 
			this.buttonFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonFormat.Enabled = false;
			this.buttonFormat.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonFormat.Location = new System.Drawing.Point(506, 90);
			this.buttonFormat.Name = "buttonFormat";
			this.buttonFormat.Size = new System.Drawing.Size(79, 23);
			this.buttonFormat.TabIndex = 2;
			this.buttonFormat.Text = "Format...";
			this.buttonFormat.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.Tt.SetToolTip(this.buttonFormat, "Format selected Document (with selected Stylesheet and/or selected Background)");
			this.buttonFormat.UseVisualStyleBackColor = true;
			this.buttonFormat.Click += new System.EventHandler(this.buttonFormat_OnClick);
			// 
			// checkBoxOpenInAssociatedApplication
			// 
			this.checkBoxOpenInAssociatedApplication.AutoSize = true;
			this.checkBoxOpenInAssociatedApplication.Location = new System.Drawing.Point(15, 90);
			this.checkBoxOpenInAssociatedApplication.Name = "checkBoxOpenInAssociatedApplication";
			this.checkBoxOpenInAssociatedApplication.Size = new System.Drawing.Size(171, 17);
			this.checkBoxOpenInAssociatedApplication.TabIndex = 6;
			this.checkBoxOpenInAssociatedApplication.Text = "Open in associated application";
			this.Tt.SetToolTip(this.checkBoxOpenInAssociatedApplication, "Open result document in associated application after formatting");
			this.checkBoxOpenInAssociatedApplication.UseVisualStyleBackColor = true;
			// 
			// comboBoxDocumentType
			// 
			this.comboBoxDocumentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDocumentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDocumentType.FormattingEnabled = true;
			this.comboBoxDocumentType.Location = new System.Drawing.Point(6, 19);
			this.comboBoxDocumentType.Name = "comboBoxDocumentType";
			this.comboBoxDocumentType.Size = new System.Drawing.Size(186, 21);
			this.comboBoxDocumentType.TabIndex = 0;
			this.Tt.SetToolTip(this.comboBoxDocumentType, "Select document format if it has been recognized incorrectly");
			this.comboBoxDocumentType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDocumentType_OnSelectedIndexChanged);
			// 
			// buttonBrowseBackground
			// 
			this.buttonBrowseBackground.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseBackground.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseBackground.Image")));
			this.buttonBrowseBackground.Location = new System.Drawing.Point(169, 49);
			this.buttonBrowseBackground.Name = "buttonBrowseBackground";
			this.buttonBrowseBackground.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseBackground.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonBrowseBackground.TabIndex = 5;
			this.Tt.SetToolTip(this.buttonBrowseBackground, "Choose a background document...");
			this.buttonBrowseBackground.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// buttonBrowseStylesheet
			// 
			this.buttonBrowseStylesheet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseStylesheet.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseStylesheet.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseStylesheet.Image")));
			this.buttonBrowseStylesheet.Location = new System.Drawing.Point(346, 49);
			this.buttonBrowseStylesheet.Name = "buttonBrowseStylesheet";
			this.buttonBrowseStylesheet.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseStylesheet.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonBrowseStylesheet.TabIndex = 5;
			this.Tt.SetToolTip(this.buttonBrowseStylesheet, "Choose a stylesheet for document...");
			this.buttonBrowseStylesheet.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// buttonBrowseDocument
			// 
			this.buttonBrowseDocument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseDocument.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseDocument.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseDocument.Image")));
			this.buttonBrowseDocument.Location = new System.Drawing.Point(346, 20);
			this.buttonBrowseDocument.Name = "buttonBrowseDocument";
			this.buttonBrowseDocument.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseDocument.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonBrowseDocument.TabIndex = 5;
			this.Tt.SetToolTip(this.buttonBrowseDocument, "Choose a document...");
			this.buttonBrowseDocument.Click += new System.EventHandler(this.HandleMenuItemFileOpenClick);
			// 
			// buttonShowPDFOutputSettings
			// 
			this.buttonShowPDFOutputSettings.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowPDFOutputSettings.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowPDFOutputSettings.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPDFOutputSettings.Image")));
			this.buttonShowPDFOutputSettings.Location = new System.Drawing.Point(6, 144);
			this.buttonShowPDFOutputSettings.Name = "buttonShowPDFOutputSettings";
			this.buttonShowPDFOutputSettings.Size = new System.Drawing.Size(25, 27);
			this.buttonShowPDFOutputSettings.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowPDFOutputSettings.TabIndex = 6;
			this.Tt.SetToolTip(this.buttonShowPDFOutputSettings, "Show PDF output settings");
			this.buttonShowPDFOutputSettings.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// buttonShowLog
			// 
			this.buttonShowLog.BackColor = System.Drawing.SystemColors.Control;
            this.buttonShowLog.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowLog.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowLog.Image")));
			this.buttonShowLog.Location = new System.Drawing.Point(6, 177);
			this.buttonShowLog.Name = "buttonShowLog";
			this.buttonShowLog.Size = new System.Drawing.Size(25, 27);
			this.buttonShowLog.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowLog.TabIndex = 6;
			this.Tt.SetToolTip(this.buttonShowLog, "Show format log");
			this.buttonShowLog.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// buttonShowConfiguration
			// 
			this.buttonShowConfiguration.BackColor = System.Drawing.SystemColors.Control;
            this.buttonShowConfiguration.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowConfiguration.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowConfiguration.Image")));
			this.buttonShowConfiguration.Location = new System.Drawing.Point(6, 16);
			this.buttonShowConfiguration.Name = "buttonShowConfiguration";
			this.buttonShowConfiguration.Size = new System.Drawing.Size(25, 25);
			this.buttonShowConfiguration.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowConfiguration.TabIndex = 6;
			this.Tt.SetToolTip(this.buttonShowConfiguration, "Show formatter configuration");
			this.buttonShowConfiguration.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// buttonShowEncryptionSettings
			// 
			this.buttonShowEncryptionSettings.BackColor = System.Drawing.SystemColors.Control;
            this.buttonShowEncryptionSettings.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowEncryptionSettings.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowEncryptionSettings.Image")));
			this.buttonShowEncryptionSettings.Location = new System.Drawing.Point(6, 78);
			this.buttonShowEncryptionSettings.Name = "buttonShowEncryptionSettings";
			this.buttonShowEncryptionSettings.Size = new System.Drawing.Size(25, 27);
			this.buttonShowEncryptionSettings.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowEncryptionSettings.TabIndex = 8;
			this.Tt.SetToolTip(this.buttonShowEncryptionSettings, "Show encryption settings");
			this.buttonShowEncryptionSettings.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// buttonShowDigitalSignatures
			// 
			this.buttonShowDigitalSignatures.BackColor = System.Drawing.SystemColors.Control;
            this.buttonShowDigitalSignatures.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowDigitalSignatures.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowDigitalSignatures.Image")));
			this.buttonShowDigitalSignatures.Location = new System.Drawing.Point(6, 111);
			this.buttonShowDigitalSignatures.Name = "buttonShowDigitalSignatures";
			this.buttonShowDigitalSignatures.Size = new System.Drawing.Size(25, 27);
			this.buttonShowDigitalSignatures.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowDigitalSignatures.TabIndex = 9;
			this.Tt.SetToolTip(this.buttonShowDigitalSignatures, "Show digital signature settings");
			this.buttonShowDigitalSignatures.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// buttonShowPreferences
			// 
			this.buttonShowPreferences.BackColor = System.Drawing.SystemColors.Control;
            this.buttonShowPreferences.Mode = App.Ui.Styling.ButtonMode.Toggle;
			this.buttonShowPreferences.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPreferences.Image")));
			this.buttonShowPreferences.Location = new System.Drawing.Point(6, 47);
			this.buttonShowPreferences.Name = "buttonShowPreferences";
			this.buttonShowPreferences.Size = new System.Drawing.Size(25, 25);
			this.buttonShowPreferences.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonShowPreferences.TabIndex = 7;
			this.Tt.SetToolTip(this.buttonShowPreferences, "Show application preferences");
			this.buttonShowPreferences.Click += new System.EventHandler(this.HandleToolboxButtonClick);
			// 
			// splitContainerMainSplit
			// 
			this.splitContainerMainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMainSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerMainSplit.IsSplitterFixed = true;
			this.splitContainerMainSplit.Location = new System.Drawing.Point(0, 24);
			this.splitContainerMainSplit.Name = "splitContainerMainSplit";
			this.splitContainerMainSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainerMainSplit.Panel1
			// 
			this.splitContainerMainSplit.Panel1.Controls.Add(this.pControl);
			this.splitContainerMainSplit.Panel1MinSize = 0;
			// 
			// splitContainerMainSplit.Panel2
			// 
			this.splitContainerMainSplit.Panel2.Controls.Add(this.panelContainer);
			this.splitContainerMainSplit.Panel2.Controls.Add(this.groupBoxToolBox);
			this.splitContainerMainSplit.Panel2.Padding = new System.Windows.Forms.Padding(10, 0, 10, 4);
			this.splitContainerMainSplit.Panel2MinSize = 0;
			this.splitContainerMainSplit.Size = new System.Drawing.Size(597, 335);
			this.splitContainerMainSplit.SplitterDistance = 118;
			this.splitContainerMainSplit.SplitterWidth = 1;
			this.splitContainerMainSplit.TabIndex = 11;
			// 
			// pControl
			// 
			this.pControl.Controls.Add(this.panelNotifierContainer);
			this.pControl.Controls.Add(this.checkBoxOpenInAssociatedApplication);
			this.pControl.Controls.Add(this.buttonExpandCollapse);
			this.pControl.Controls.Add(this.buttonPreview);
			this.pControl.Controls.Add(this.buttonFormat);
			this.pControl.Controls.Add(this.groupBoxOptions);
			this.pControl.Controls.Add(this.groupBoxDocument);
			this.pControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.pControl.Location = new System.Drawing.Point(0, 0);
			this.pControl.Name = "pControl";
			this.pControl.Size = new System.Drawing.Size(597, 118);
			this.pControl.TabIndex = 6;
			// 
			// panelNotifierContainer
			// 
			this.panelNotifierContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelNotifierContainer.Location = new System.Drawing.Point(192, 91);
			this.panelNotifierContainer.Name = "panelNotifierContainer";
			this.panelNotifierContainer.Size = new System.Drawing.Size(191, 24);
			this.panelNotifierContainer.TabIndex = 7;
			// 
			// buttonExpandCollapse
			// 
			this.buttonExpandCollapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonExpandCollapse.BackColor = System.Drawing.SystemColors.Control;
			this.buttonExpandCollapse.Image = ((System.Drawing.Image)(resources.GetObject("buttonExpandCollapse.Image")));
			this.buttonExpandCollapse.Location = new System.Drawing.Point(395, 90);
			this.buttonExpandCollapse.Name = "buttonExpandCollapse";
			this.buttonExpandCollapse.Size = new System.Drawing.Size(21, 23);
			this.buttonExpandCollapse.Style = App.Ui.Styling.VisualStyle.Office2007Black;
			this.buttonExpandCollapse.TabIndex = 5;
			this.buttonExpandCollapse.Click += new System.EventHandler(this.buttonExpandCollapse_OnClick);
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxOptions.Controls.Add(this.buttonBrowseBackground);
			this.groupBoxOptions.Controls.Add(this.comboBoxBackground);
			this.groupBoxOptions.Controls.Add(this.comboBoxDocumentType);
			this.groupBoxOptions.Location = new System.Drawing.Point(389, 0);
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.Size = new System.Drawing.Size(198, 84);
			this.groupBoxOptions.TabIndex = 1;
			this.groupBoxOptions.TabStop = false;
			this.groupBoxOptions.Text = "Options";
			// 
			// comboBoxBackground
			// 
			this.comboBoxBackground.AllowDrop = true;
			this.comboBoxBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxBackground.BackColor = System.Drawing.Color.LightGray;
			this.comboBoxBackground.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxBackground.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.comboBoxBackground.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxBackground.FormattingEnabled = true;
			this.comboBoxBackground.Location = new System.Drawing.Point(6, 49);
			this.comboBoxBackground.Name = "comboBoxBackground";
			this.comboBoxBackground.Size = new System.Drawing.Size(159, 21);
			this.comboBoxBackground.TabIndex = 3;
			this.comboBoxBackground.Text = "Background";
			this.Tt.SetToolTip(this.comboBoxBackground, "Type an URI path to background document");
			this.comboBoxBackground.SelectionChangeCommitted += new System.EventHandler(this.ItemSelectionChangeCommitted);
			this.comboBoxBackground.DropDown += new System.EventHandler(this.HandleComboBoxDropDown);
			this.comboBoxBackground.TextChanged += new System.EventHandler(this.comboBoxAny_OnTextChanged);
			// 
			// groupBoxDocument
			// 
			this.groupBoxDocument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxDocument.Controls.Add(this.buttonBrowseStylesheet);
			this.groupBoxDocument.Controls.Add(this.buttonBrowseDocument);
			this.groupBoxDocument.Controls.Add(this.comboBoxStylesheet);
			this.groupBoxDocument.Controls.Add(this.comboBoxDocument);
			this.groupBoxDocument.Location = new System.Drawing.Point(10, 0);
			this.groupBoxDocument.Name = "groupBoxDocument";
			this.groupBoxDocument.Size = new System.Drawing.Size(373, 84);
			this.groupBoxDocument.TabIndex = 0;
			this.groupBoxDocument.TabStop = false;
			this.groupBoxDocument.Text = "Document";
			// 
			// comboBoxStylesheet
			// 
			this.comboBoxStylesheet.AllowDrop = true;
			this.comboBoxStylesheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxStylesheet.BackColor = System.Drawing.Color.LightGray;
			this.comboBoxStylesheet.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxStylesheet.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxStylesheet.FormattingEnabled = true;
			this.comboBoxStylesheet.Location = new System.Drawing.Point(5, 49);
			this.comboBoxStylesheet.Name = "comboBoxStylesheet";
			this.comboBoxStylesheet.Size = new System.Drawing.Size(335, 21);
			this.comboBoxStylesheet.TabIndex = 4;
			this.comboBoxStylesheet.Text = "Stylesheet";
			this.Tt.SetToolTip(this.comboBoxStylesheet, "Type an URI path to stylesheet");
			this.comboBoxStylesheet.SelectionChangeCommitted += new System.EventHandler(this.ItemSelectionChangeCommitted);
			this.comboBoxStylesheet.DropDown += new System.EventHandler(this.HandleComboBoxDropDown);
			this.comboBoxStylesheet.TextChanged += new System.EventHandler(this.comboBoxAny_OnTextChanged);
			// 
			// comboBoxDocument
			// 
			this.comboBoxDocument.AllowDrop = true;
			this.comboBoxDocument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDocument.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxDocument.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxDocument.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboBoxDocument.FormattingEnabled = true;
			this.comboBoxDocument.Location = new System.Drawing.Point(5, 19);
			this.comboBoxDocument.Name = "comboBoxDocument";
			this.comboBoxDocument.Size = new System.Drawing.Size(335, 21);
			this.comboBoxDocument.TabIndex = 3;
			this.Tt.SetToolTip(this.comboBoxDocument, "Type an URI path to document");
			this.comboBoxDocument.SelectionChangeCommitted += new System.EventHandler(this.ItemSelectionChangeCommitted);
			this.comboBoxDocument.KeyUp += new System.Windows.Forms.KeyEventHandler(this.StartFormatHandler);
			this.comboBoxDocument.DropDown += new System.EventHandler(this.HandleComboBoxDropDown);
			this.comboBoxDocument.TextChanged += new System.EventHandler(this.comboBoxAny_OnTextChanged);
			// 
			// panelContainer
			// 
			this.panelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelContainer.AutoScroll = true;
			this.panelContainer.Location = new System.Drawing.Point(52, 6);
			this.panelContainer.Margin = new System.Windows.Forms.Padding(3, 4, 0, 0);
			this.panelContainer.Name = "panelContainer";
			this.panelContainer.Size = new System.Drawing.Size(535, 206);
			this.panelContainer.TabIndex = 3;
			// 
			// groupBoxToolBox
			// 
			this.groupBoxToolBox.Controls.Add(this.buttonShowPDFOutputSettings);
			this.groupBoxToolBox.Controls.Add(this.buttonShowLog);
			this.groupBoxToolBox.Controls.Add(this.buttonShowConfiguration);
			this.groupBoxToolBox.Controls.Add(this.buttonShowEncryptionSettings);
			this.groupBoxToolBox.Controls.Add(this.buttonShowDigitalSignatures);
			this.groupBoxToolBox.Controls.Add(this.buttonShowPreferences);
			this.groupBoxToolBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBoxToolBox.Location = new System.Drawing.Point(10, 0);
			this.groupBoxToolBox.Margin = new System.Windows.Forms.Padding(0);
			this.groupBoxToolBox.Name = "groupBoxToolBox";
			this.groupBoxToolBox.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.groupBoxToolBox.Size = new System.Drawing.Size(39, 212);
			this.groupBoxToolBox.TabIndex = 0;
			this.groupBoxToolBox.TabStop = false;
			this.groupBoxToolBox.Resize += new System.EventHandler(this.groupBoxToolBox_OnResize);
			// 
			// panelStatus
			// 
			this.panelStatus.BackColor = System.Drawing.SystemColors.Control;
			this.panelStatus.Controls.Add(this.labelStatus);
			this.panelStatus.Controls.Add(this.panelDecoration1);
			this.panelStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelStatus.Location = new System.Drawing.Point(0, 359);
			this.panelStatus.Name = "panelStatus";
			this.panelStatus.Padding = new System.Windows.Forms.Padding(10, 0, 10, 4);
			this.panelStatus.Size = new System.Drawing.Size(597, 22);
			this.panelStatus.TabIndex = 2;
			// 
			// labelStatus
			// 
			this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelStatus.Location = new System.Drawing.Point(10, 1);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(577, 17);
			this.labelStatus.TabIndex = 3;
			this.labelStatus.Text = "Ready";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelStatus.MouseLeave += new System.EventHandler(this.labelStatus_MouseLeave);
			this.labelStatus.Click += new System.EventHandler(this.labelStatus_Click);
			this.labelStatus.MouseEnter += new System.EventHandler(this.labelStatus_MouseEnter);
			// 
			// panelDecoration1
			// 
			this.panelDecoration1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panelDecoration1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelDecoration1.Location = new System.Drawing.Point(10, 0);
			this.panelDecoration1.Name = "panelDecoration1";
			this.panelDecoration1.Size = new System.Drawing.Size(577, 1);
			this.panelDecoration1.TabIndex = 1;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(597, 381);
			this.Controls.Add(this.splitContainerMainSplit);
			this.Controls.Add(this.msMain);
			this.Controls.Add(this.panelStatus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.msMain;
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 38);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Xml2PDF Workstation 2009";
			this.Activated += new System.EventHandler(this.HandleFormActivated);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.StartFormatHandler);
			this.msMain.ResumeLayout(false);
			this.msMain.PerformLayout();
			this.splitContainerMainSplit.Panel1.ResumeLayout(false);
			this.splitContainerMainSplit.Panel2.ResumeLayout(false);
			this.splitContainerMainSplit.ResumeLayout(false);
			this.pControl.ResumeLayout(false);
			this.pControl.PerformLayout();
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBoxDocument.ResumeLayout(false);
			this.groupBoxToolBox.ResumeLayout(false);
			this.panelStatus.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private MenuStrip msMain;
		private ToolStripMenuItem menuItemFile;
		private ToolTip Tt;
		private ToolStripMenuItem menuItemFileOpenDocument;
		private ToolStripMenuItem menuItemFileOpenStylesheet;
		private ToolStripMenuItem menuItemFileOpenBackground;
		private ToolStripMenuItem menuItemFileRecentDocuments;
		private ToolStripMenuItem menuItemFileRecentStylesheets;
		private ToolStripMenuItem menuItemFileRecentBackgrounds;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem menuItemFileExit;
		private ToolStripMenuItem menuItemEdit;
		private ToolStripMenuItem menuItemEditEncryptionSettings;
		private ToolStripMenuItem menuItemTools;
		private ToolStripMenuItem menuItemToolsMergeDocuments;
		private ToolStripMenuItem menuItemHelp;
		private ToolStripMenuItem menuItemHelpAbout;		
		private Button buttonPreview;
		private SplitContainer splitContainerMainSplit;
		private Panel pControl;
		private Panel panelContainer;
		private ToolStripMenuItem menuItemEditDigitalSignatures;
		private Panel panelStatus;
		private Button buttonFormat;
		private CheckBox checkBoxOpenInAssociatedApplication;
		private GroupBox groupBoxOptions;
		private Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox comboBoxBackground;
		private ComboBox comboBoxDocumentType;
		private GroupBox groupBoxDocument;
		private Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox comboBoxStylesheet;
		private Dalronia.Xml2PDF.Workstation2009.Controls.PathComboBox comboBoxDocument;
		private App.Ui.Controls.ImageButton buttonBrowseDocument;
		private App.Ui.Controls.ImageButton buttonBrowseStylesheet;
		private App.Ui.Controls.ImageButton buttonBrowseBackground;
		private App.Ui.Controls.ImageButton buttonExpandCollapse;
		private ToolStripMenuItem menuItemEditConfiguration;
		private App.Ui.Controls.ImageButton buttonShowLog;
		private Label labelStatus;
		private App.Ui.Controls.ImageButton buttonShowConfiguration;
		private ToolStripMenuItem menuItemEditPreferences;
		private ToolStripMenuItem menuItemEditPDFOutputSettings;
		private App.Ui.Controls.ImageButton buttonShowPDFOutputSettings;
		private App.Ui.Controls.ImageButton buttonShowEncryptionSettings;
		private App.Ui.Controls.ImageButton buttonShowDigitalSignatures;
		private ToolStripMenuItem menuItemFilePreview;
		private App.Ui.Controls.ImageButton buttonShowPreferences;
		private GroupBox groupBoxToolBox;
		private ToolStripMenuItem menuItemFileFormat;
		private Panel panelDecoration1;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator4;
		private Panel panelNotifierContainer;
		private ToolStripMenuItem tsmiFileOpenFromURL;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem menuItemXSLTTransform;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem menuItemHelpHelp;
		private ToolStripMenuItem menuItemHelpDalroniaOnline;
		private ToolStripMenuItem menuItemHelpDalroniaSupport;
		private ToolStripMenuItem menuItemHelpMoreDalroniaProducts;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem menuItemHelpRegister;
		private ToolStripMenuItem menuItemToolsFormatMultipleDocuments;
    }
}
