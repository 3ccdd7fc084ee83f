/*
 * Code-behind for the main formatting window. It keeps three path boxes (document, stylesheet,
 * background) in step with the shared DocumentMerger state, lets a notifier decide whether Format
 * and Preview are enabled, runs formatting, and records each result in FormattingHistory for the
 * status bar and log. Lookup dictionaries let one handler serve both a button and a menu item. The
 * toolbox shows one settings or log panel at a time in panelContainer. The lower panel can be
 * expanded or collapsed, which changes the form's height and size limits and saves the state to
 * Settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalronia.Xml2PDF.Workstation2009.Controls;
using Dalronia.Xml2PDF.Workstation2009.Forms;
using Dalronia.Xml2PDF.Workstation2009.Utils;
using Dalronia.Xml2PDF.Workstation2009.Properties;
using Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement;
using System.Collections.Generic;
using Dalronia.Publisher;
using System.Reflection;
using Assembly = System.Reflection.Assembly;
using Dalronia.Xml2PDF.Workstation2009.Controls.ConfigManagement;
using Dalronia.AboutDialog;
using System.IO;
using System.Diagnostics;
using App.Ui.Controls;

namespace Dalronia.Xml2PDF.Workstation2009
{
	using UIPColor = Color;

	internal partial class MainForm : Form
	{
		/// <summary>
		/// Maps each browse button and File &gt; Open item to the dialog purpose.
		/// HandleMenuItemFileOpenClick checks this map first, so a sender that is not listed does
		/// nothing.
		/// </summary>
		private Dictionary<object, FileDialogs.FileChooserPurpose> ButtonPathPairs = new Dictionary<object, FileDialogs.FileChooserPurpose>();
		/// <summary>
		/// Maps the same senders to the path box that receives the chosen path in OpenFile. A
		/// sender missing here would throw KeyNotFoundException there.
		/// </summary>
		private Dictionary<object, PathComboBox> ButtonComboBoxPairs = new Dictionary<object, PathComboBox>();
		/// <summary>
		/// Keyed by the three Recent parent menus. RecentComboBoxItemHandler finds a clicked
		/// entry's box through the entry's OwnerItem.
		/// </summary>
		private Dictionary<ToolStripItem, PathComboBox> ToolStripButtonComboBoxPairs = new Dictionary<ToolStripItem, PathComboBox>();
		/// <summary>
		/// HandleComboBoxDropDown indexes this directly to choose which recent list to reload, so
		/// only the three path boxes may raise DropDown into it.
		/// </summary>
		private Dictionary<ComboBox, AppSettings.PdfTargetKind> ComboBoxSettingPairs = new Dictionary<ComboBox, AppSettings.PdfTargetKind>();
		/// <summary>
		/// Toolbox button to the panel it shows. Configuration and Preferences both map to the same
		/// ConfigManagementControl, and its SelectedKind tells them apart.
		/// </summary>
		private Dictionary<ImageButton, Control> ToolboxButtonControlPairs = new Dictionary<ImageButton, Control>();
		private Dictionary<ToolStripItem, string> MenuItemUrlPairs = new Dictionary<ToolStripItem, string>();
		/// <summary>
		/// Lets Edit menu items reuse HandleToolboxButtonClick by passing the paired toolbox button
		/// as the sender.
		/// </summary>
		private Dictionary<ToolStripItem, ImageButton> MenuItemButtonPairs = new Dictionary<ToolStripItem, ImageButton>();
		/// <summary>
		/// Created when the field is initialised, before the constructor body runs. Each Format
		/// call writes its outcome here.
		/// </summary>
		private LogPanel LogControl = new LogPanel();
		private ToolStripMenuItem[] RecentItems;
		private ImageButton[] ToolboxButtons;
		private ReportPreviewForm PreviewForm;
		/// <summary>
		/// Height added to or removed from the form when the lower panel is toggled.
		/// groupBoxToolBox_OnResize refreshes it, except while a toggle is in progress.
		/// </summary>
		private int PanelHeight = 0;
		/// <summary>
		/// True only around the collapse flip, so the resize that the flip triggers cannot
		/// overwrite PanelHeight with the collapsed height.
		/// </summary>
		private bool isSplitterChanged = false;
		/// <summary>
		/// Keeps the initial focus change to the first activation only.
		/// </summary>
		private bool IsFormLoaded = false;
        private ConfigManagementControl ConfigurationButtonControl;
        private EncryptionSettingsPanel EncryptionSettingsButtonControl;
		private DigitalSignatureConfigurationControl DigitalSignaturesButtonControl;
		private PdfOutputConfigurationControl PDFOutputSettingsButtonControl;
		private MessagesPanel NotifierControl;
		/// <summary>
		/// ErrorDetected and WarningsDetected mean an unseen problem. UpdateDetectionFlags sets
		/// them only while the log is hidden, and they drive the status colour and the log button
		/// icon.
		/// </summary>
		private bool ErrorDetected = false;
		private bool WarningsDetected = false;
		private bool IsDocTypeChanged = true;
		/// <summary>
		/// Stylesheet path of the last Format run, whether it succeeded or not.
		/// UpdateFormattingButtons compares it with the current stylesheet.
		/// </summary>
		private string LastStylesheetPath = string.Empty;
		private Color StatusNormalBackColor;
		private Color StatusWarningsBackColor;
		private Color StatusWarningsBackColorHove;
		private Color StatusErrorBackColor;
		private Color StatusErrorBackColorHove;

		public MainForm()
		{
			// Must come first, because every later step uses controls that the designer code
			// creates.
			InitializeComponent();
			SetColors();
			// Must precede InitializeEvents and InitializePairs, which subscribe to and store the
			// panels created here. Run any earlier, those fields would still be null.
			InitializeControls();
			InitializeEvents();
			// ToggleExpanderPanel reads ConfigurationButtonControl.MinimumSize and calls
			// UpdateStatus, so the panels must exist first.
			InitializePanel();
			InitializeProps();
			// Runs before the call below, because HandleToolboxButtonClick indexes
			// ToolboxButtonControlPairs.
			InitializePairs();
			// Selecting the first format raises SelectedIndexChanged, which uses NotifierControl,
			// so this has to follow InitializeControls.
			FillDocTypeComboBox();
			UpdateRecentFileLists();
			// Opens on the formatter configuration page.
			HandleToolboxButtonClick(buttonShowConfiguration, EventArgs.Empty);
			// Last, because it replaces the window title that the designer set.
			ApplyLicenseState();
		}

		/// <summary>
		/// Order matters. PanelHeight is captured before the first toggle, which collapses the
		/// designer-expanded panel. Min and max height are then pinned to the collapsed height.
		/// Only after that is the panel re-expanded with size adjustment if the saved setting says
		/// it was open. That setting is read before the first toggle, which saves over it.
		/// </summary>
		private void InitializePanel()
		{
			PanelHeight = groupBoxToolBox.Height;
			bool panelCollapsed = Settings.Default.PanelCollapsed;
			ToggleExpanderPanel(false);
			// With the designer toolbox height of 212, the collapsed form is 212 pixels shorter,
			// and both limits pin to that height.
			MinimumSize = new Size(MinimumSize.Width, Height);
			// With max height equal to min height, a collapsed form can be resized in width only.
			MaximumSize = new Size(int.MaxValue, MinimumSize.Height);

			// Passing true here raises the minimum height by the config control's minimum height
			// and removes the upper limit.
			if (!panelCollapsed)
				ToggleExpanderPanel(true);			
		}

		/// <summary>
		/// Adds display names in the order GetSupportedFormats returns them. Selecting index 0
		/// pushes the parsed format into DocumentMerger.DocumentType through the change handler. An
		/// empty list leaves nothing selected.
		/// </summary>
		private void FillDocTypeComboBox()
		{
			List<DocumentFormat> f_Formats = APEngine.GetSupportedFormats();

			for (int i = 0; i < f_Formats.Count; i++) {
				comboBoxDocumentType.Items.Add(APEngine.GetFormatName(f_Formats[i]));
			}

			if (comboBoxDocumentType.Items.Count > 0)
				comboBoxDocumentType.SelectedIndex = 0;
		}

		private void SetColors()
		{
			StatusNormalBackColor = UIPColor.FromKnownColor(KnownColor.Control);
			// The normal warning and error tints use alpha 150. The Hove variants are the same RGB
			// at full opacity and are shown while the mouse is over the status label.
			StatusWarningsBackColor = UIPColor.FromArgb(150, 254, 255, 130);
			StatusWarningsBackColorHove = UIPColor.FromArgb(254, 255, 130);
			StatusErrorBackColor = UIPColor.FromArgb(150, 255, 139, 139);
			StatusErrorBackColorHove = UIPColor.FromArgb(255, 139, 139);
		}

		private void InitializePairs()
		{
			// A browse button and the menu item of the same kind share one target box and one
			// dialog purpose, so one handler serves both.
			ButtonComboBoxPairs[buttonBrowseDocument] = comboBoxDocument;
			ButtonComboBoxPairs[menuItemFileOpenDocument] = comboBoxDocument;
			ButtonComboBoxPairs[buttonBrowseStylesheet] = comboBoxStylesheet;
			ButtonComboBoxPairs[menuItemFileOpenStylesheet] = comboBoxStylesheet;
			ButtonComboBoxPairs[buttonBrowseBackground] = comboBoxBackground;
			ButtonComboBoxPairs[menuItemFileOpenBackground] = comboBoxBackground;

			ToolStripButtonComboBoxPairs[menuItemFileRecentBackgrounds] = comboBoxBackground;
			ToolStripButtonComboBoxPairs[menuItemFileRecentDocuments] = comboBoxDocument;
			ToolStripButtonComboBoxPairs[menuItemFileRecentStylesheets] = comboBoxStylesheet;

			ComboBoxSettingPairs[comboBoxBackground] = AppSettings.PdfTargetKind.Background;
			ComboBoxSettingPairs[comboBoxDocument] = AppSettings.PdfTargetKind.Document;
			ComboBoxSettingPairs[comboBoxStylesheet] = AppSettings.PdfTargetKind.Stylesheet;

			// These values were created in InitializeControls, so this method must run after it.
			ToolboxButtonControlPairs[buttonShowLog] = LogControl;
			ToolboxButtonControlPairs[buttonShowConfiguration] = ConfigurationButtonControl;
			ToolboxButtonControlPairs[buttonShowPreferences] = ConfigurationButtonControl;
			ToolboxButtonControlPairs[buttonShowEncryptionSettings] = EncryptionSettingsButtonControl;
			ToolboxButtonControlPairs[buttonShowDigitalSignatures] = DigitalSignaturesButtonControl;
			ToolboxButtonControlPairs[buttonShowPDFOutputSettings] = PDFOutputSettingsButtonControl;

			// Opened through the shell by HandleMenuItemHelpClick.
			MenuItemUrlPairs[menuItemHelpDalroniaOnline] = "http://vendor.example";
			MenuItemUrlPairs[menuItemHelpMoreDalroniaProducts] = "http://vendor.example/products.aspx";
			MenuItemUrlPairs[menuItemHelpDalroniaSupport] = "http://vendor.example/Support.aspx";

			// Lets each Edit menu entry show the same page as its toolbox button.
			MenuItemButtonPairs[menuItemEditConfiguration] = buttonShowConfiguration;
			MenuItemButtonPairs[menuItemEditPreferences] = buttonShowPreferences;
			MenuItemButtonPairs[menuItemEditEncryptionSettings] = buttonShowEncryptionSettings;
			MenuItemButtonPairs[menuItemEditDigitalSignatures] = buttonShowDigitalSignatures;
			MenuItemButtonPairs[menuItemEditPDFOutputSettings] = buttonShowPDFOutputSettings;

			ButtonPathPairs[buttonBrowseDocument] = FileDialogs.FileChooserPurpose.Document;
			ButtonPathPairs[buttonBrowseStylesheet] = FileDialogs.FileChooserPurpose.Stylesheet;
			ButtonPathPairs[buttonBrowseBackground] = FileDialogs.FileChooserPurpose.Background;
			ButtonPathPairs[menuItemFileOpenDocument] = FileDialogs.FileChooserPurpose.Document;
			ButtonPathPairs[menuItemFileOpenBackground] = FileDialogs.FileChooserPurpose.Background;
			ButtonPathPairs[menuItemFileOpenStylesheet] = FileDialogs.FileChooserPurpose.Stylesheet;
		}

		private void InitializeControls()
		{
			// Created once here. Preview recreates it if the user has closed and disposed it.
			PreviewForm = new ReportPreviewForm(this.ProductName);

			// Created first, because each panel below is built from the formatter settings it
			// returns.
			ConfigurationButtonControl = new ConfigManagementControl();
			ConfigurationButtonControl.Dock = DockStyle.Fill;

			EncryptionSettingsButtonControl = new EncryptionSettingsPanel((FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig));
			EncryptionSettingsButtonControl.Dock = DockStyle.Fill;

			DigitalSignaturesButtonControl = new DigitalSignatureConfigurationControl((FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig));
			DigitalSignaturesButtonControl.Dock = DockStyle.Fill;

			PDFOutputSettingsButtonControl = new PdfOutputConfigurationControl((FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig));
			PDFOutputSettingsButtonControl.Dock = DockStyle.Fill;

			NotifierControl = new MessagesPanel((FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig));
			NotifierControl.Dock = DockStyle.Fill;
			// The notifier sits beside the action buttons in the top area, not in the toolbox
			// container, so it stays visible while the lower panel is collapsed.
			panelNotifierContainer.Controls.Add(NotifierControl);

			LogControl.Dock = DockStyle.Fill;

			RecentItems = new ToolStripMenuItem[] { menuItemFileRecentBackgrounds, menuItemFileRecentDocuments, menuItemFileRecentStylesheets };
			// UpdateToolboxButtons walks this array to sync each button's checked state with the
			// shown panel.
			ToolboxButtons = new ImageButton[] { buttonShowConfiguration, buttonShowLog, buttonShowPreferences, buttonShowEncryptionSettings, buttonShowDigitalSignatures, buttonShowPDFOutputSettings };

			checkBoxOpenInAssociatedApplication.Checked = AppSettings.OpenInAssociatedApplication;
			// Hidden, though HandleMenuItemToolsClick still handles it by passing false as the
			// merge flag.
			menuItemToolsFormatMultipleDocuments.Visible = false;
		}

		private void InitializeEvents()
		{
			// Any change in the notifier's validity recomputes Format and Preview enablement.
			NotifierControl.Notifier.Changed += (s, e) =>
			{
				UpdateFormattingButtons();
			};

			// On a configuration switch or edit, the three panels reload from the new settings.
			// Recheck runs before UpdateFormattingButtons so that enablement reflects the fresh
			// state.
			ConfigurationButtonControl.ConfigChanged += (s, e) =>
			{
				IsDocTypeChanged = true;
				EncryptionSettingsButtonControl.LoadSettings();
				DigitalSignaturesButtonControl.LoadSettings();
				PDFOutputSettingsButtonControl.LoadFromSettings();
				NotifierControl.Notifier.Recheck();
				UpdateFormattingButtons();
			};

			// Edits in a settings panel are saved through the config control and then revalidated.
			// The two handlers below follow the same pattern.
			EncryptionSettingsButtonControl.SettingsChanged += (s, e) =>
			{
				ConfigurationButtonControl.SaveCurrent();
				NotifierControl.Notifier.Recheck();
			};

			PDFOutputSettingsButtonControl.SettingsChanged += (s, e) =>
			{
				ConfigurationButtonControl.SaveCurrent();
				NotifierControl.Notifier.Recheck();
			};

			DigitalSignaturesButtonControl.SettingsChanged += (s, e) =>
			{
				ConfigurationButtonControl.SaveCurrent();
				NotifierControl.Notifier.Recheck();
			};

			checkBoxOpenInAssociatedApplication.CheckedChanged += (s, e) =>
			{
				// Stored immediately, with no separate save step.
				AppSettings.OpenInAssociatedApplication = checkBoxOpenInAssociatedApplication.Checked;
			};
		}

		private void InitializeProps()
		{
			// Each box's Profile holds the path the form reads (Profile.Text), a default label, a
			// validity check and a display transform. The background box reuses the document
			// check.
			comboBoxDocument.Profile.DefaultText = "Document";
			comboBoxDocument.Profile.BackHighlightColor = UIPColor.FromKnownColor(KnownColor.Control);
			comboBoxDocument.Profile.EnablementCheck = IsDocumentRecognizable;
			comboBoxDocument.Profile.TextTransform = AppSettings.FormatPath;
			
			comboBoxBackground.Profile.DefaultText = "Background";
			comboBoxBackground.Profile.EnablementCheck = IsDocumentRecognizable;
			comboBoxBackground.Profile.TextTransform = AppSettings.FormatPath;

			comboBoxStylesheet.Profile.DefaultText = "Stylesheet";
			comboBoxStylesheet.Profile.EnablementCheck = IsStylesheetRecognizable;
			comboBoxStylesheet.Profile.TextTransform = AppSettings.FormatPath;
		}

		private void buttonExpandCollapse_OnClick(object sender, EventArgs e)
		{
			// Does nothing while the window is maximized.
			if (WindowState != FormWindowState.Maximized)
				ToggleExpanderPanel(true);
		}

		private void HandleMenuItemEditConfigurationPageClick(object sender, EventArgs e)
		{
			// Routes through the paired toolbox button, then expands the panel if needed so the
			// chosen page can be seen.
			HandleToolboxButtonClick(MenuItemButtonPairs[sender as ToolStripItem], EventArgs.Empty);

            if (splitContainerMainSplit.Panel2Collapsed)
                ToggleExpanderPanel(true);
		}

		private void HandleMenuItemToolsClick(object sender, EventArgs e)
		{
			(new MergeFilesDialog((FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig), (ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig), (sender == menuItemToolsMergeDocuments))).ShowDialog(this);
		}

		private void labelStatus_Click(object sender, EventArgs e)
		{
			// Before the first formatting there is no status to act on.
			if (FormattingHistory.Current == null)
				return;

			// The condition reduces to "log not visible": the panel is collapsed, or it is open on
			// another page.
			if (splitContainerMainSplit.Panel2Collapsed || (!splitContainerMainSplit.Panel2Collapsed && !panelContainer.Contains(LogControl)))
			{
                if (splitContainerMainSplit.Panel2Collapsed)
                    ToggleExpanderPanel(true);

				HandleToolboxButtonClick(buttonShowLog, null);
				// The log is now visible, so the hand cursor no longer applies.
				labelStatus.Cursor = Cursors.Arrow;
			}
		}

		private void labelStatus_MouseEnter(object sender, EventArgs e)
		{
			if (FormattingHistory.Current == null)
				return;

			// With the log already visible, clicking adds nothing, so the label keeps an arrow
			// cursor and its colour.
			if (panelContainer.Contains(LogControl) && !splitContainerMainSplit.Panel2Collapsed)
			{
				labelStatus.Cursor = Cursors.Arrow;
				return;
			}

			labelStatus.Cursor = Cursors.Hand;

			// Warnings are checked before errors. UpdateDetectionFlags never sets both, so the
			// order only matters if that changes.
			if (WarningsDetected)
				labelStatus.BackColor = StatusWarningsBackColorHove;
			else if (ErrorDetected)
				labelStatus.BackColor = StatusErrorBackColorHove;
			else
				labelStatus.BackColor = StatusNormalBackColor;
		}

		private void labelStatus_MouseLeave(object sender, EventArgs e)
		{
			if (FormattingHistory.Current == null)
				return;

			// Restores the translucent tint that UpdateStatusColor would set.
			if (WarningsDetected)
				labelStatus.BackColor = StatusWarningsBackColor;
			else if (ErrorDetected)
				labelStatus.BackColor = StatusErrorBackColor;
			else
				labelStatus.BackColor = StatusNormalBackColor;
		}

		private void comboBoxAny_OnTextChanged(object sender, EventArgs e)
		{
			PathComboBox f_ComboBox = sender as PathComboBox;
			if (f_ComboBox == null)
				return;

			// DocumentMerger is updated first so that the type lookup below sees the new document.
			UpdateComboBoxByUIPATH(f_ComboBox);
			UpdateFormattingButtons();

			// Setting SelectedItem raises SelectedIndexChanged, which writes the parsed type back
			// into DocumentMerger.
			if (f_ComboBox == comboBoxDocument)
				comboBoxDocumentType.SelectedItem = APEngine.GetFormatName(DocumentMerger.DocumentType);

			// Document validity depends on the stylesheet through IsDocumentRecognizable, so a
			// stylesheet change rechecks the document box.
			if (f_ComboBox == comboBoxStylesheet)
				comboBoxDocument.Revalidate();

			try
			{
                // An XML document with a valid stylesheet switches to the XmlXslt type. Exceptions
                // from the validity checks are ignored, which leaves the selection unchanged.
                if (DocumentMerger.IsStylesheetValid && DocumentMerger.IsDocumentValid && DocumentMerger.DocumentType == DocumentFormat.Xml)
					comboBoxDocumentType.SelectedItem = APEngine.GetFormatName(DocumentFormat.XmlXslt);
			}
			catch
			{ }

			NotifierControl.Notifier.Recheck();
		}

		private void ItemSelectionChangeCommitted(object sender, EventArgs e)
		{
			PathComboBox f_ComboBox = sender as PathComboBox;
			if (f_ComboBox == null)
				return;

			// Unlike a text change, a committed selection only updates DocumentMerger and does not
			// touch the document type.
			UpdateComboBoxByUIPATH(f_ComboBox);
			NotifierControl.Notifier.Recheck();
		}

		private void HandleComboBoxDropDown(object sender, EventArgs e)
		{
			ComboBox f_ComboBox = sender as ComboBox;
			if (f_ComboBox == null)
				return;

			// Reloads on each open so the list includes files added since the last fill.
			FillComboBoxItems(ComboBoxSettingPairs[f_ComboBox]);
		}

		private void HandleMenuItemFileOpenClick(object sender, EventArgs e)
		{
			// Cancelling the dialog leaves the current path unchanged.
			if (!ButtonPathPairs.ContainsKey(sender))
				return;

			FileDialogs.FileChooserDialog f_OpenDocument = FileDialogs.ChooseFile(ButtonPathPairs[sender]);
			if (f_OpenDocument.DialogResult != DialogResult.OK)
				return;

			OpenFile(f_OpenDocument.FileName, sender);
		}

		private void RecentComboBoxItemHandler(object sender, EventArgs e)
		{
			ToolStripMenuItem file_ComboBox = sender as ToolStripMenuItem;
			// The clicked entry's full path sits in ToolTipText. Its parent Recent menu selects
			// the box.
			PathComboBox f_ComboBox = ToolStripButtonComboBoxPairs[file_ComboBox.OwnerItem];

			f_ComboBox.Profile.Text = file_ComboBox.ToolTipText;
			// The visible text comes from the profile for the current focus state, while
			// Profile.Text keeps the raw path.
			f_ComboBox.Text = f_ComboBox.Profile.GetText(f_ComboBox.Focused ? ThemeProfile.Emphasis.Focused : ThemeProfile.Emphasis.Unfocused);

			UpdateComboBoxByUIPATH(f_ComboBox);
		}

		private void comboBoxDocumentType_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// Lets the user override the detected type. The name shown in the list is parsed back
			// into a format.
			DocumentMerger.DocumentType = APEngine.ParseFormat(comboBoxDocumentType.Text);
			UpdateFormattingButtons();
		}

		private void HandleMenuItemXsltTransformClick(object sender, EventArgs e)
		{
			// Three dialogs in a row, and cancelling any one of them aborts.
			FileDialogs.FileChooserDialog f_Source = FileDialogs.ChooseFile(FileDialogs.FileChooserPurpose.TransformSource);
			if (f_Source.DialogResult != DialogResult.OK)
				return;

			FileDialogs.FileChooserDialog f_Stylesheet = FileDialogs.ChooseFile(FileDialogs.FileChooserPurpose.TransformStylesheet);
			if (f_Stylesheet.DialogResult != DialogResult.OK)
				return;

			// Source C:\in\report.xml suggests the target name "report". The input format is
			// detected from the source path.
			string f_Name = Path.GetFileNameWithoutExtension(f_Source.FileName);
			FileDialogs.SaveDialog f_Target = FileDialogs.ChooseSaveFile(FileDialogs.SaveDialogKind.Transform, f_Name, ((ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig)).SavingPolicy);
			if (f_Target.DialogResult != DialogResult.OK)
				return;

			DocumentMerger.Transform(f_Source.FileName, f_Stylesheet.FileName, f_Target.FileName, APEngine.DetectFormat(f_Source.FileName));
		}

		private void HandleMenuItemHelpClick(Object sender, EventArgs ev)
		{
			ToolStripItem f_MenuItem = sender as ToolStripItem;

			if (f_MenuItem == null || !MenuItemUrlPairs.ContainsKey(f_MenuItem))
				return;

			try
			{
				// Launches the mapped address through the shell. Any failure ends in the same
				// message.
				Process.Start(MenuItemUrlPairs[f_MenuItem]);
			}
			catch
			{
				MessageBox.Show("Error opening web page with default web browser. Either it is not present or not configured properly", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void HandleMenuItemHelpHelpClick(Object sender, EventArgs ev)
		{
            try
            {
                Process.Start(AppSettings.HelpFilePath);
            }
            catch
            {
                MessageBox.Show("Could not open help file at " + AppSettings.HelpFilePath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		private void HandleMenuItemHelpRegisterClick(Object sender, EventArgs ev)
		{
			RegistrationForm f_LicensingForm = new RegistrationForm();

			if (f_LicensingForm.ShowDialog(this) == DialogResult.OK)
			{
				// The license is stored, but ApplyLicenseState is not called again, so the title
				// and the Register item stay as they are until the next start.
				LicenseState.StoreLicense(f_LicensingForm.SerialNumber);

				MessageBox.Show(this, Application.ProductName + " successfully licensed. Please restart the application for licensing changes to take effect.", "Successfully licensed", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void HandleMenuItemHelpAboutClick(Object sender, EventArgs ev)
		{
			object[] f_AttributesVersion = Assembly.GetAssembly(typeof(APEngine)).GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
			AssemblyFileVersionAttribute f_AttributeVersion = (f_AttributesVersion == null || f_AttributesVersion.Length == 0 ? null : (f_AttributesVersion[0] as AssemblyFileVersionAttribute));
			string version = f_AttributeVersion == null ? string.Empty : f_AttributeVersion.Version;

			object[] f_AttributesCopyright = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			AssemblyCopyrightAttribute f_AttributeCopyright = (f_AttributesCopyright == null || f_AttributesCopyright.Length == 0 ? null : f_AttributesCopyright[0] as AssemblyCopyrightAttribute);
			
			AboutDialog.AboutForm f_AboutForm = new AboutDialog.AboutForm(this.ProductName + " " + version, f_AttributeCopyright == null ? string.Empty : f_AttributeCopyright.Copyright, (LicenseState.IsLicensed ? "Registered" : "UNREGISTERED"), "http://www.vendor.example", "This application is protected by US and international laws")
			{
				StartPosition = FormStartPosition.CenterParent
			};

			f_AboutForm.ShowDialog(this);
		}

		private void HandleMenuItemFileExitClick(object sender, EventArgs e)
		{
			Close();
		}

		private void HandleFormActivated(object sender, System.EventArgs e)
		{
			if (IsFormLoaded) 
				return;

			// Only the first activation moves focus. Later activations keep whatever the user
			// focused.
			buttonBrowseDocument.Focus();
			IsFormLoaded = true;
		}

		private void groupBoxToolBox_OnResize(object sender, EventArgs e)
		{
			if (isSplitterChanged) 
				return;

            // Tracks the expanded panel height as the user resizes the form.
            PanelHeight = groupBoxToolBox.Height;
		}

		private void StartFormatHandler(object sender, KeyEventArgs e)
		{
			// Enter in the document box or on the form starts Format, but only when Format is
			// enabled.
			if (e.KeyCode == Keys.Return && buttonFormat.Enabled)
			{
				buttonFormat_OnClick(null, EventArgs.Empty);
			}
		}

		private void HandleToolboxButtonClick(object sender, EventArgs e)
		{
			// Senders other than ImageButton are ignored.
			ImageButton f_Button = sender as ImageButton;
			if (f_Button == null)
				return;

			if (f_Button == buttonShowLog)
			{
				// Clicking the page already shown returns early, so the panel does not flicker.
				if (panelContainer.Contains(LogControl))
					return;

				// Opening the log acknowledges the problems. UpdateStatus below would recompute
				// the flags as false anyway, because the log is now visible.
				WarningsDetected = ErrorDetected = false;
			}

			else if (f_Button == buttonShowConfiguration)
            {
				if (panelContainer.Contains(ConfigurationButtonControl) && ConfigurationButtonControl.SelectedKind == ConfigKey.FormatterConfig)
					return;

				// Configuration and Preferences share one control and differ only in SelectedKind.
				// Switching between them still rebuilds the container.
				ConfigurationButtonControl.SelectedKind = ConfigKey.FormatterConfig;
			}

			else if (f_Button == buttonShowPreferences)
            {
				if (panelContainer.Contains(ConfigurationButtonControl) && ConfigurationButtonControl.SelectedKind == ConfigKey.ApplicationConfig)
					return;

				ConfigurationButtonControl.SelectedKind = ConfigKey.ApplicationConfig;
			}

			// The container holds one panel at a time.
			panelContainer.Controls.Clear();
			panelContainer.Controls.Add(ToolboxButtonControlPairs[f_Button]);

			UpdateStatus();
			UpdateToolboxButtons();
		}

		private void buttonPreview_OnClick(object sender, EventArgs e)
		{
			DocumentMerger.Document = comboBoxDocument.Profile.Text;
			DocumentMerger.DocumentType = APEngine.ParseFormat(comboBoxDocumentType.Text);
			DocumentMerger.FormatterSettings = (FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig);

			// The current result is reused only if it succeeded for the same document, stylesheet
			// and background, and the document file has not been written since. Otherwise a PDF is
			// formatted again with no target file, so the new entry's output path is empty.
			if (FormattingHistory.Current == null || !FormattingHistory.Current.Succeeded || FormattingHistory.Current.DocumentPath != DocumentMerger.Document
				|| FormattingHistory.Current.StylesheetPath != DocumentMerger.Stylesheet
				|| FormattingHistory.Current.BackgroundPath != DocumentMerger.Background
				|| (File.Exists(FormattingHistory.Current.DocumentPath) && FormattingHistory.Current.DocumentTimestamp != File.GetLastWriteTime(DocumentMerger.Document)))
			{
				PublishJob f_Result = Format(OutputFormat.PDF, (ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig));
				if (f_Result == null)
					return;
				FormattingHistory.Entry f_State = new FormattingHistory.Entry(string.Empty, f_Result.Output, OutputFormat.PDF, f_Result.Log, DocumentMerger.Document, DocumentMerger.Stylesheet, DocumentMerger.Background, f_Result.Elapsed);
				FormattingHistory.SetCurrent(f_State);
				// Counts this view against the new entry.
				f_State.ViewCount++;
			}

			if (FormattingHistory.Current != null && FormattingHistory.Current.Succeeded)
			{
				// Closing the preview window disposes it, so a new one is made.
				if (PreviewForm.IsDisposed)
                    PreviewForm = new ReportPreviewForm(this.ProductName);

				// For report.xml this gives "report" + "." + the PDF format's name.
				string f_DocFileName = Path.GetFileNameWithoutExtension(FormattingHistory.Current.DocumentPath) + "." + APEngine.GetFormatName(OutputFormat.PDF);
				
				try
				{
					PreviewForm.ShowResult(FormattingHistory.Current, f_DocFileName);
				}

				catch
				{
					MessageBox.Show("Sorry, but there was an error while trying to preview recent formatted document", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				// Shown even when ShowResult failed and the warning was displayed.
				PreviewForm.Show();
				PreviewForm.Focus();

				// Recent lists grow only after success. Empty background and stylesheet paths are
				// skipped.
				if (DocumentMerger.IsBackgroundValid && DocumentMerger.Background != string.Empty)
					AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Background, DocumentMerger.Background);

				if (DocumentMerger.IsDocumentValid)
					AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Document, DocumentMerger.Document);

				if (DocumentMerger.IsStylesheetValid && DocumentMerger.Stylesheet != string.Empty)
					AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Stylesheet, DocumentMerger.Stylesheet);
			}

			IsDocTypeChanged = false;

			UpdateRecentFileLists();
			UpdateStatus();
			UpdateToolboxButtons();
			UpdateFormattingButtons();
		}

		private void buttonFormat_OnClick(object sender, EventArgs e)
		{
			DocumentMerger.Document = comboBoxDocument.Profile.Text;
			DocumentMerger.DocumentType = APEngine.ParseFormat(comboBoxDocumentType.Text);
			DocumentMerger.FormatterSettings = (FormatterSettings)ConfigurationButtonControl.GetConfigObject(ConfigKey.FormatterConfig);

            // A plain file path gives its name without extension. Other URIs get a name from
            // DocumentFormats.GetFileName.
            Uri f_URI = new Uri(DocumentMerger.Document);

			FileDialogs.SaveDialog f_SaveFile = FileDialogs.ChooseSaveFile(AppSettings.PDFMode ? FileDialogs.SaveDialogKind.Pdf : FileDialogs.SaveDialogKind.Output,
				f_URI.IsFile ? Path.GetFileNameWithoutExtension(DocumentMerger.Document) : DocumentFormats.GetFileName(f_URI),
				((ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig)).SavingPolicy);

			if (f_SaveFile.DialogResult != DialogResult.OK)
				return;

			// In PDF mode the output is PDF whatever file type the dialog returned.
			PublishJob f_Result = Format(f_SaveFile.FileName, AppSettings.PDFMode ? OutputFormat.PDF : f_SaveFile.FileType, (ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig));
			if (f_Result == null)
				return;

			FormattingHistory.Entry f_State = new FormattingHistory.Entry(f_SaveFile.FileName, f_Result.Output, f_SaveFile.FileType, f_Result.Log, DocumentMerger.Document, DocumentMerger.Stylesheet, DocumentMerger.Background, f_Result.Elapsed);

			FormattingHistory.SetCurrent(f_State);
			f_State.ViewCount++;

            // Recent files and opening in the associated application happen only after success.
            if (f_State.Succeeded)
            {
                if (DocumentMerger.IsBackgroundValid && DocumentMerger.Background != string.Empty)
                    AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Background, DocumentMerger.Background);

                if (DocumentMerger.IsDocumentValid)
                    AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Document, DocumentMerger.Document);

                if (DocumentMerger.IsStylesheetValid && DocumentMerger.Stylesheet != string.Empty)
                    AppSettings.AddRecentFile(AppSettings.PdfTargetKind.Stylesheet, DocumentMerger.Stylesheet);

                OpenDocumentInAssociatedApplication();
            }

			IsDocTypeChanged = false;
			// Recorded after every run, including failures, and compared in
			// UpdateFormattingButtons.
			LastStylesheetPath = DocumentMerger.Stylesheet;

			UpdateRecentFileLists();
			UpdateStatus();
			UpdateToolboxButtons();
			UpdateFormattingButtons();
		}

		private void OpenDocumentInAssociatedApplication()
		{
			// Runs only when the checkbox is on and the current result succeeded.
			if (!checkBoxOpenInAssociatedApplication.Checked)
				return;

			if (FormattingHistory.Current == null || !FormattingHistory.Current.Succeeded)
				return;

			try
			{
				Process.Start(FormattingHistory.Current.OutputPath);
			}
			catch
			{
				MessageBox.Show("No application is associated with " + FormattingHistory.Current.OutputPath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ApplyLicenseState()
		{
			// The Register item and its separator are hidden when a license exists.
			menuItemHelpRegister.Visible = !LicenseState.IsLicensed;
			menuItemHelpRegister.Enabled = !LicenseState.IsLicensed;
			toolStripSeparator4.Visible = !LicenseState.IsLicensed;
			toolStripSeparator4.Enabled = !LicenseState.IsLicensed;

			Text = Application.ProductName;

			if (!LicenseState.IsLicensed)
				Text += " - UNREGISTERED";
		}

		private void UpdateFormattingButtons()
		{
            // The File menu entries mirror the button states.
            menuItemFileFormat.Enabled = buttonFormat.Enabled = NotifierControl.Notifier.CanFormat;
            menuItemFilePreview.Enabled = buttonPreview.Enabled = NotifierControl.Notifier.CanPreview;

			Utils.Messages.FontMessage f_FontMessage;
			foreach (Utils.Messages.Message f_Message in NotifierControl.Notifier.Messages)
			{
				f_FontMessage = f_Message as Utils.Messages.FontMessage;
				// Font messages show only if the stylesheet is the one used in the last Format and
				// RememberStylesheet is off. For example, format with a.xsl and then pick b.xsl,
				// and they hide.
				if (f_FontMessage != null)
					f_FontMessage.IsVisible = !string.IsNullOrEmpty(LastStylesheetPath) && LastStylesheetPath == DocumentMerger.Stylesheet
						&& !((ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig)).RememberStylesheet;
			}
		}

		private void UpdateToolboxButtons()
		{
			foreach (ImageButton f_Button in ToolboxButtons)
			{
				// Configuration and Preferences map to the same control, so both would be checked.
				// The branches below uncheck the one whose kind is not shown.
				f_Button.IsChecked = panelContainer.Controls.Contains(ToolboxButtonControlPairs[f_Button]);
			}

            if (panelContainer.Controls.Contains(ConfigurationButtonControl) && ConfigurationButtonControl.SelectedKind == ConfigKey.FormatterConfig)
				buttonShowPreferences.IsChecked = false;

            else if (panelContainer.Controls.Contains(ConfigurationButtonControl) && ConfigurationButtonControl.SelectedKind == ConfigKey.ApplicationConfig)
				buttonShowConfiguration.IsChecked = false;

			// The error icon takes precedence over the warning icon, and the plain icon shows
			// whenever the log is open.
			if (ErrorDetected && !panelContainer.Controls.Contains(LogControl))
				buttonShowLog.Image = ResourceLoader.LoadImage("Dalronia.Xml2PDF.Workstation2009.Resources.log_error_19.png");
			else if (WarningsDetected && !panelContainer.Controls.Contains(LogControl))
				buttonShowLog.Image = ResourceLoader.LoadImage("Dalronia.Xml2PDF.Workstation2009.Resources.log_warning_19.png");
			else buttonShowLog.Image = ResourceLoader.LoadImage("Dalronia.Xml2PDF.Workstation2009.Resources.logs_16.png");
		}

		private void UpdateStatus()
		{
			// Before the first formatting the status bar keeps its initial text.
			if (FormattingHistory.Current == null)
				return;

			// Flags come first, because both the text and the colour depend on them.
			UpdateDetectionFlags();
			UpdateStatusText();
			UpdateStatusColor();
		}

		private void UpdateStatusColor()
		{
			if (WarningsDetected)
				labelStatus.BackColor = StatusWarningsBackColor;
			else if (ErrorDetected)
				labelStatus.BackColor = StatusErrorBackColor;
			else
				labelStatus.BackColor = StatusNormalBackColor;
		}

		private void UpdateDetectionFlags()
		{
			// Example: a failed run while the log is hidden gives ErrorDetected true. The same run
			// with the log visible gives false and the normal colour.
			bool f_LogHidden = splitContainerMainSplit.Panel2Collapsed || !panelContainer.Contains(LogControl);

			if (FormattingHistory.Current == null || !FormattingHistory.Current.Succeeded)
			{
				ErrorDetected = f_LogHidden;
				WarningsDetected = false;
			}
			else if (FormattingHistory.Current.HasWarnings)
			{
				WarningsDetected = f_LogHidden;
				ErrorDetected = false;
			}
			else
			{
				ErrorDetected = WarningsDetected = false;
			}
		}

		private void UpdateStatusText()
		{
			if (FormattingHistory.Current == null)
			{
				labelStatus.Text = "Formatting failed because of file error.";
				labelStatus.BackColor = StatusErrorBackColor;
				return;
			}

			// An elapsed time of 1.234 s is shown as "1.23 s".
			string f_Time = string.Format("{0:F2} s", FormattingHistory.Current.Elapsed.TotalSeconds);
			// The click hint appears only while the log is not visible.
			string f_Tail = panelContainer.Contains(LogControl) && !splitContainerMainSplit.Panel2Collapsed ? "." : ". Click here for details.";

			// HasWarnings is checked before failure, so a failed run that also has warnings
			// reports the warnings text.
			if (FormattingHistory.Current.Succeeded && !FormattingHistory.Current.HasWarnings)
				labelStatus.Text = "Formatting completed successfully. Time taken: " + f_Time + f_Tail;
			else if (FormattingHistory.Current.HasWarnings)
				labelStatus.Text = "Formatting completed with some warnings. Time taken: " + f_Time + f_Tail;
			else
				labelStatus.Text = "Formatting failed. Time taken: " + f_Time + f_Tail;
		}

		private void OpenFile(string path, object sender)
		{
			PathComboBox f_ComboBox = ButtonComboBoxPairs[sender];
			// Profile.Text carries the raw path. UpdateComboBoxByUIPATH then copies it into
			// DocumentMerger.
			f_ComboBox.Profile.Text = path;

			UpdateComboBoxByUIPATH(f_ComboBox);
		}

		private void UpdateComboBoxByUIPATH(PathComboBox f_ComboBox)
		{
            // Each branch acts only when the value differs, and returns after it, so one call
            // updates at most one path.
            if (f_ComboBox == comboBoxDocument && DocumentMerger.Document != comboBoxDocument.Profile.Text)
			{
                DocumentMerger.Document = comboBoxDocument.Profile.Text;

                // A new document clears the stylesheet unless RememberStylesheet is on.
                if (!((ApplicationConfig)ConfigurationButtonControl.GetConfigObject(ConfigKey.ApplicationConfig)).RememberStylesheet)
                    comboBoxStylesheet.Profile.Text = string.Empty;

                UpdateFormattingButtons();
				return;
			}

            if (f_ComboBox == comboBoxStylesheet && DocumentMerger.Stylesheet != comboBoxStylesheet.Profile.Text)
			{
                DocumentMerger.Stylesheet = comboBoxStylesheet.Profile.Text;
                UpdateFormattingButtons();
				return;
			}

            if (f_ComboBox == comboBoxBackground && DocumentMerger.Background != comboBoxBackground.Profile.Text)
			{
                DocumentMerger.Background = comboBoxBackground.Profile.Text;
                UpdateFormattingButtons();
				return;
			}
		}

		private void FillComboBoxItems(AppSettings.PdfTargetKind f_RecentType)
		{
			switch (f_RecentType)
			{
				case AppSettings.PdfTargetKind.Background:

					AppSettings.FillRecentComboBox(AppSettings.PdfTargetKind.Background, comboBoxBackground);
					// Background and stylesheet get an empty first entry so that "none" can be
					// chosen. The document list gets none.
					comboBoxBackground.Items.Insert(0, string.Empty);
					AppSettings.FillRecentMenu(AppSettings.PdfTargetKind.Background, menuItemFileRecentBackgrounds);

					break;

				case AppSettings.PdfTargetKind.Document:

					AppSettings.FillRecentComboBox(AppSettings.PdfTargetKind.Document, comboBoxDocument);
					AppSettings.FillRecentMenu(AppSettings.PdfTargetKind.Document, menuItemFileRecentDocuments);

					break;

				case AppSettings.PdfTargetKind.Stylesheet:

					AppSettings.FillRecentComboBox(AppSettings.PdfTargetKind.Stylesheet, comboBoxStylesheet);
					comboBoxStylesheet.Items.Insert(0, string.Empty);
					AppSettings.FillRecentMenu(AppSettings.PdfTargetKind.Stylesheet, menuItemFileRecentStylesheets);

					break;
			}

			// Every entry of all three Recent menus gets the click handler, not only the kind just
			// refilled.
			foreach (ToolStripMenuItem f_RecentItems in RecentItems)
			{
				foreach (ToolStripDropDownItem f_RecentItem in f_RecentItems.DropDownItems)
				{
					f_RecentItem.Click += RecentComboBoxItemHandler;
				}
			}
		}

		private void UpdateRecentFileLists()
		{
			// Refreshes both the drop-down lists and the Recent menus for all three kinds.
			FillComboBoxItems(AppSettings.PdfTargetKind.Background);
			FillComboBoxItems(AppSettings.PdfTargetKind.Document);
			FillComboBoxItems(AppSettings.PdfTargetKind.Stylesheet);
		}

		private void ToggleExpanderPanel(bool needChangeSize)
		{
			// Guards PanelHeight against the resize raised by the flip.
			isSplitterChanged = true;
			splitContainerMainSplit.Panel2Collapsed = !splitContainerMainSplit.Panel2Collapsed;
			isSplitterChanged = false;

			if (splitContainerMainSplit.Panel2Collapsed)
			{
				if (needChangeSize)
				{
					// Collapsing with size change lowers the minimum height by the config
					// control's minimum height and pins the maximum to it. Only width stays
					// resizable.
					MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - ConfigurationButtonControl.MinimumSize.Height);
					MaximumSize = new Size(int.MaxValue, MinimumSize.Height);
				}

				buttonExpandCollapse.Image = ResourceLoader.LoadImage("Dalronia.Xml2PDF.Workstation2009.Resources.arrow_down.png");
				// The form loses the panel height. Maximize is disabled while collapsed.
				Height -= PanelHeight;
				MaximizeBox = false;
			}
			else
			{
				buttonExpandCollapse.Image = ResourceLoader.LoadImage("Dalronia.Xml2PDF.Workstation2009.Resources.arrow_up.png");
				MaximizeBox = true;
				Height += PanelHeight;

				if (needChangeSize)
				{
					// Expanding restores the higher minimum and lifts the maximum.
					MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + ConfigurationButtonControl.MinimumSize.Height);
					MaximumSize = new Size(int.MaxValue, int.MaxValue);
				}
			}

			// Log visibility may have changed, which affects the status flags, text and hint.
			UpdateStatus();

			// Saved on every toggle, including the ones InitializePanel makes at startup.
			Settings.Default.PanelCollapsed = splitContainerMainSplit.Panel2Collapsed;
			Settings.Default.Save();
		}

		/// <summary>
		/// Only IOException is caught and handed to the log, with a null result. Callers stop on
		/// that null result. Other exceptions propagate.
		/// </summary>
		private PublishJob Format(string FilePath, OutputFormat FileType, ApplicationConfig f_Configuration)
		{
			Exception err = null;
			PublishJob f_Result = null;

			try
			{
				f_Result = DocumentMerger.Format(FilePath, FileType, f_Configuration);
			}
			catch (IOException exc)
			{
				err = exc;
			}

			LogControl.DisplayResult(f_Result, false, err);

			return f_Result;
		}

		/// <summary>
		/// Overload without a target path, used by Preview. It handles exceptions the same way as
		/// the overload above.
		/// </summary>
		private PublishJob Format(OutputFormat FileType, ApplicationConfig f_Configuration)
		{
			Exception err = null;
			PublishJob f_Result = null;

			try
			{
				f_Result = DocumentMerger.Format(FileType, f_Configuration);
			}
			catch (IOException exc)
			{
				err = exc;
			}

			LogControl.DisplayResult(f_Result, false, err);

			return f_Result;
		}

		private bool IsDocumentRecognizable(string path)
		{
			bool f_Documents = false;
			try
			{
				// A path passes as a document either by CheckPath, or as an existing XML file
				// while a valid, non-empty stylesheet is set. Because && binds tighter than ||,
				// that second group is one alternative. Any exception counts as not recognizable.
				f_Documents = DocumentFormats.CheckPath(path, DocumentFormats.PathCheckMode.Document)
					|| APEngine.DetectFormat(path) == DocumentFormat.Xml && File.Exists(path) && DocumentMerger.IsStylesheetValid && !string.IsNullOrEmpty(DocumentMerger.Stylesheet);
			}
			catch { }
			return f_Documents;
		}

		private bool IsStylesheetRecognizable(string path)
		{
			// Validity of the stylesheet path rests entirely on DocumentFormats.CheckPath in
			// stylesheet mode.
			return DocumentFormats.CheckPath(path, DocumentFormats.PathCheckMode.Stylesheet);
		}
    }
}
