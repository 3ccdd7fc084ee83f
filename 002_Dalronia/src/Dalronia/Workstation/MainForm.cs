/*
 * Hosts the main window of a desktop formatter. The user picks a document, a stylesheet and a
 * background in path combo boxes, and those paths go into the static DocumentState. A notification
 * panel revalidates that state and decides whether Format and Preview are enabled. Formatting
 * results are tracked through OpenDocuments.Current, which drives the status label colours, the
 * log button icon and the preview window. A side tool area can be collapsed; it swaps one settings
 * panel or the log view into panelContainer at a time and remembers its collapsed state in
 * AppSettings.
 */
namespace Dalronia.Workstation
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Dalronia.AboutBox;
	using Dalronia.Config.Formatting;
	using Dalronia.Configuration2;
	using Dalronia.Controls.Configuration;
	using Dalronia.Core.Ui.Controls;
	using Dalronia.Dialogs;
	using Dalronia.Publisher;
	using Dalronia.Workstation.Forms;
	using Ui.Controls;
	using Ui.Rendering;
	using ImageLoader = Dalronia.Publisher.Controls.ImageLoader;
	using BatchFormatDialog = Dalronia.Workstation.MultipleFileFormatDialog;

	/// <summary>
	/// The main window. Its constructor must keep its call order: the panels created in
	/// InitControls are needed by the event hooks, by the window sizing (which reads
	/// configurationControl.MinimumSize) and by the lookup tables built in InitMappings.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// The three File menu parents whose drop-down items are rebuilt from the recent-path lists
		/// and re-hooked to RecentItem_Click.
		/// </summary>
		private ToolStripMenuItem[] recentMenuItems;
		/// <summary>
		/// Every tool button whose Pushed state UpdateToolButtons recomputes from the panel
		/// currently shown in panelContainer.
		/// </summary>
		private ThemedButton[] toolButtons;
		/// <summary>
		/// Replaced with a new instance in Preview_Click once the previous one has been disposed,
		/// so closing the preview window doesn't stop later previews.
		/// </summary>
		private PreviewForm previewForm;
		/// <summary>
		/// Height in pixels of the tool area that ToggleExpanded takes off or adds back to the form
		/// height when it collapses or expands.
		/// </summary>
		private int height;
		/// <summary>
		/// True only while ToggleExpanded flips the split panel, so the Resize event raised by that
		/// flip doesn't overwrite the stored height.
		/// </summary>
		private bool inResize;
		private ConfigurationControl configurationControl;
		private PreferencesPanel preferencesPanel;
		private EncryptionPanel encryptionPanel;
		private PdfOutputConfigurationControl pdfOutputPanel;
		private NotificationPanel notificationPanel;
		/// <summary>
		/// Set only while the log is hidden (collapsed or another panel shown), so they flag a
		/// result the user hasn't seen yet; showing the log clears both.
		/// </summary>
		private bool hasWarnings;
		private bool hasErrors;
		/// <summary>
		/// Makes the first-activation focus in MainForm_Activated happen once per form.
		/// </summary>
		private bool activated;
		/// <summary>
		/// The warning and error colours carry alpha 150 for the resting status label; the
		/// Highlight variants use the same RGB fully opaque for mouse hover.
		/// </summary>
		private Color colorNormal;
		private Color colorWarning;
		private Color colorWarningHighlight;
		private Color colorError;
		private Color colorErrorHighlight;
		private IContainer components;
		private MenuStrip menuStrip;
		private ToolTip toolTip;
		private ToolStripMenuItem menuItemFile;
		private ToolStripMenuItem menuItemFileExit;
		private ToolStripMenuItem menuItemFileRecentDocuments;
		private ToolStripMenuItem menuItemFileRecentStylesheets;
		private ToolStripMenuItem menuItemFileRecentBackgrounds;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem menuItemTools;
		private ToolStripMenuItem menuItemToolsMergeDocuments;
		private ToolStripMenuItem menuItemXSLTTransform;
		private ToolStripMenuItem menuItemFileOpenDocument;
		private ToolStripMenuItem menuItemFileOpenStylesheet;
		private ToolStripMenuItem menuItemFileOpenBackground;
		private ToolStripMenuItem menuItemFileOpenFromURL;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem menuItemFileFormat;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem menuItemEdit;
		private ToolStripMenuItem menuItemEditConfiguration;
		private ToolStripMenuItem menuItemEditPreferences;
		private ToolStripMenuItem menuItemHelp;
		private ToolStripMenuItem menuItemHelpHelp;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem menuItemHelpDalroniaOnline;
		private ToolStripMenuItem menuItemHelpDalroniaSupport;
		private ToolStripMenuItem menuItemHelpMoreDalroniaProducts;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem menuItemHelpAbout;
		private SplitContainer splitContainerMainSplit;
		private Panel panelControl;
		private Button buttonFormat;
		private GroupBox groupBoxOptions;
		private PathComboBox comboBoxBackground;
		private ComboBox comboBoxDocumentType;
		private GroupBox groupBoxDocument;
		private PathComboBox comboBoxStylesheet;
		private PathComboBox comboBoxDocument;
		private Button buttonPreview;
		private Panel panelStatus;
		private Panel panelContainer;
		private Panel panelDecoration1;
		private Label labelStatus;
		private ThemedButton buttonShowConfiguration;
		private ThemedButton buttonShowLog;
		private ThemedButton buttonBrowseDocument;
		private ThemedButton buttonBrowseBackground;
		private ThemedButton buttonBrowseStylesheet;
		private ThemedButton buttonExpandCollapse;
		private ToolStripMenuItem menuItemFilePreview;
		private CheckBox checkBoxOpenInAssociatedApplication;
		private ToolStripMenuItem menuItemToolsFormatMultipleDocuments;
		private ToolStripSeparator toolStripSeparator3;
		private ThemedButton buttonShowPreferences;
		private ThemedButton buttonShowEncryptionSettings;
		private ToolStripMenuItem menuItemEditEncryptionSettings;
		private ThemedButton buttonShowDigitalSignatures;
		private ToolStripMenuItem menuItemEditDigitalSignatures;
		private ThemedButton buttonShowPDFOutputSettings;
		private ToolStripMenuItem menuItemEditPDFOutputSettings;
		private GroupBox groupBoxToolBox;
		private Panel panelNotifierContainer;
		/// <summary>
		/// Lookup tables filled in InitMappings so that one handler can serve several buttons and
		/// menu items. The handler uses the sender as the key to find the dialog kind, the target
		/// combo box, the URL or the tool panel.
		/// </summary>
		private Dictionary<object, DialogHelper.OpenFileKind> openFileKinds = new Dictionary<object, DialogHelper.OpenFileKind>();
		private Dictionary<object, PathComboBox> browseTargets = new Dictionary<object, PathComboBox>();
		private Dictionary<ToolStripItem, PathComboBox> recentMenuTargets = new Dictionary<ToolStripItem, PathComboBox>();
		private Dictionary<ComboBox, Resources2.PathKind> comboBoxPathKinds = new Dictionary<ComboBox, Resources2.PathKind>();
		/// <summary>
		/// Configuration and Preferences both map to configurationControl; they are told apart by
		/// its Mode, which ToolButton_Click sets.
		/// </summary>
		private Dictionary<ThemedButton, Control> toolPanels = new Dictionary<ThemedButton, Control>();
		private Dictionary<ToolStripItem, string> menuUrls = new Dictionary<ToolStripItem, string>();
		private Dictionary<ToolStripItem, ThemedButton> menuToolButtons = new Dictionary<ToolStripItem, ThemedButton>();
		/// <summary>
		/// The format log shown in the tool area. Both Format overloads hand every formatting
		/// result to it, including a caught IOException.
		/// </summary>
		private FormatLogTreeView logView = new FormatLogTreeView();
		private bool needsReformat = true;

		/// <summary>
		/// The order is fixed: panels exist before handlers are attached and mappings built, and
		/// the recent lists are loaded before the configuration panel is shown as the default tool
		/// view.
		/// </summary>
		public MainForm()
		{
			this.InitializeComponent();
			this.InitializeColors();
			this.InitControls();
			this.InitEventHandlers();
			this.InitializeWindow();
			this.InitPathComboBoxes();
			this.InitMappings();
			this.InitDocumentType();
			this.ReloadRecentLists();
			this.ToolButton_Click(this.buttonShowConfiguration, EventArgs.Empty);
		}

		private void InitializeWindow()
		{
			// The tool area height is captured before any collapse, because collapsing shrinks the
			// group box and the stored value must be the expanded one.
			this.height = this.groupBoxToolBox.Height;
			// Read before ToggleExpanded runs, because every toggle writes the current collapsed
			// state back to AppSettings and would overwrite the saved choice.
			bool collapsed = AppSettings.Default.PanelCollapsed;
			// The split panel starts expanded, so this first toggle collapses it without touching
			// the size limits; the form height at that point becomes the locked collapsed height.
			this.ToggleExpanded(false);
			this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.Height);
			this.MaximumSize = new System.Drawing.Size(int.MaxValue, this.MinimumSize.Height);
			// Re-expanding with adjustLimits true adds the tool area height back, raises the
			// minimum height by configurationControl's minimum height and lifts the maximum size.
			if (!collapsed)
			{
				this.ToggleExpanded(true);
			}
		}

		private void InitDocumentType()
		{
			// Fills the type list in engine order and selects the first entry. That raises
			// SelectedIndexChanged, which copies the format into DocumentState.DocumentSource.
			// With no formats, nothing is selected.
			List<TransformSourceKind> documentTypes = APEngine.GetInputFormats();

			for (int i = 0; i < documentTypes.Count; i++)
			{
				this.comboBoxDocumentType.Items.Add(APEngine.GetInputName(documentTypes[i]));
			}

			if (this.comboBoxDocumentType.Items.Count > 0)
				this.comboBoxDocumentType.SelectedIndex = 0;
		}

		private void InitializeColors()
		{
			this.colorNormal = Color.FromKnownColor(KnownColor.Control);
			this.colorWarning = Color.FromArgb(150, 254, 255, 130);
			this.colorWarningHighlight = Color.FromArgb(254, 255, 130);
			this.colorError = Color.FromArgb(150, 255, 139, 139);
			this.colorErrorHighlight = Color.FromArgb(255, 139, 139);
		}

		/// <summary>
		/// Browse buttons and their File &gt; Open items share one target combo box and one dialog
		/// kind, so Browse_Click and SetPath behave the same whichever was used.
		/// </summary>
		private void InitMappings()
		{
			this.browseTargets[this.buttonBrowseDocument] = this.comboBoxDocument;
			this.browseTargets[this.menuItemFileOpenDocument] = this.comboBoxDocument;
			this.browseTargets[this.buttonBrowseStylesheet] = this.comboBoxStylesheet;
			this.browseTargets[this.menuItemFileOpenStylesheet] = this.comboBoxStylesheet;
			this.browseTargets[this.buttonBrowseBackground] = this.comboBoxBackground;
			this.browseTargets[this.menuItemFileOpenBackground] = this.comboBoxBackground;

			this.recentMenuTargets[this.menuItemFileRecentBackgrounds] = this.comboBoxBackground;
			this.recentMenuTargets[this.menuItemFileRecentDocuments] = this.comboBoxDocument;
			this.recentMenuTargets[this.menuItemFileRecentStylesheets] = this.comboBoxStylesheet;

			this.comboBoxPathKinds[this.comboBoxBackground] = Resources2.PathKind.Background;
			this.comboBoxPathKinds[this.comboBoxDocument] = Resources2.PathKind.Document;
			this.comboBoxPathKinds[this.comboBoxStylesheet] = Resources2.PathKind.Stylesheet;

			this.toolPanels[this.buttonShowLog] = this.logView;
			this.toolPanels[this.buttonShowConfiguration] = this.configurationControl;
			this.toolPanels[this.buttonShowPreferences] = this.configurationControl;
			this.toolPanels[this.buttonShowEncryptionSettings] = this.preferencesPanel;
			this.toolPanels[this.buttonShowDigitalSignatures] = this.encryptionPanel;
			this.toolPanels[this.buttonShowPDFOutputSettings] = this.pdfOutputPanel;

			this.menuUrls[this.menuItemHelpDalroniaOnline] = "http://www.vendor.example";
			this.menuUrls[this.menuItemHelpMoreDalroniaProducts] = "http://www.vendor.example/products.aspx";
			this.menuUrls[this.menuItemHelpDalroniaSupport] = "http://www.vendor.example/Support.aspx";

			this.menuToolButtons[this.menuItemEditConfiguration] = this.buttonShowConfiguration;
			this.menuToolButtons[this.menuItemEditPreferences] = this.buttonShowPreferences;
			this.menuToolButtons[this.menuItemEditEncryptionSettings] = this.buttonShowEncryptionSettings;
			this.menuToolButtons[this.menuItemEditDigitalSignatures] = this.buttonShowDigitalSignatures;
			this.menuToolButtons[this.menuItemEditPDFOutputSettings] = this.buttonShowPDFOutputSettings;

			this.openFileKinds[this.buttonBrowseDocument] = DialogHelper.OpenFileKind.SourceDocument;
			this.openFileKinds[this.buttonBrowseStylesheet] = DialogHelper.OpenFileKind.StylesheetDocument;
			this.openFileKinds[this.buttonBrowseBackground] = DialogHelper.OpenFileKind.BackgroundDocument;
			this.openFileKinds[this.menuItemFileOpenDocument] = DialogHelper.OpenFileKind.SourceDocument;
			this.openFileKinds[this.menuItemFileOpenBackground] = DialogHelper.OpenFileKind.BackgroundDocument;
			this.openFileKinds[this.menuItemFileOpenStylesheet] = DialogHelper.OpenFileKind.StylesheetDocument;
		}

		private void InitControls()
		{
			// The preview form, all settings panels and the log view are created here and not in
			// the designer, and they are docked to fill, so ToolButton_Click can swap them into
			// panelContainer as needed.
			this.previewForm = new PreviewForm(this.ProductName);

			this.configurationControl = new ConfigurationControl();
			this.configurationControl.Dock = DockStyle.Fill;

			// Each settings panel is built from the Configuration settings object returned by
			// configurationControl, and they are all refreshed through the Changed and Clicked
			// hooks below.
			this.preferencesPanel = new PreferencesPanel((PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration));
			this.preferencesPanel.Dock = DockStyle.Fill;

			this.encryptionPanel = new EncryptionPanel((PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration));
			this.encryptionPanel.Dock = DockStyle.Fill;

			this.pdfOutputPanel = new PdfOutputConfigurationControl((PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration));
			this.pdfOutputPanel.Dock = DockStyle.Fill;

			// The notification panel is the only one placed permanently; its Source is what
			// UpdateCommandStates asks about CanFormat and CanPreview.
			this.notificationPanel = new NotificationPanel((PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration));
			this.notificationPanel.Dock = DockStyle.Fill;
			this.panelNotifierContainer.Controls.Add(this.notificationPanel);

			this.logView.Dock = DockStyle.Fill;

			this.recentMenuItems = new ToolStripMenuItem[] { this.menuItemFileRecentBackgrounds, this.menuItemFileRecentDocuments, this.menuItemFileRecentStylesheets };
			this.toolButtons = new ThemedButton[] { this.buttonShowConfiguration, this.buttonShowLog, this.buttonShowPreferences, this.buttonShowEncryptionSettings, this.buttonShowDigitalSignatures, this.buttonShowPDFOutputSettings };

			// The checkbox starts from the persisted Resources2 value, and a CheckedChanged hook
			// below writes every change back.
			this.checkBoxOpenInAssociatedApplication.Checked = Resources2.OpenInAssociatedApplication;
			// Hiding this menu item leaves ToolsMenuItem_Click reachable only from Merge
			// Documents.
			this.menuItemToolsFormatMultipleDocuments.Visible = false;
		}

		private void InitEventHandlers()
		{
			// A change in validation state is the only trigger here that re-evaluates the Format
			// and Preview enabled states.
			this.notificationPanel.Source.StateChanged += new EventHandler((sender, e) =>
			{
				this.UpdateCommandStates();
			});

			// A configuration edit re-lays out the dependent panels and revalidates, so the
			// enabled commands follow the new settings.
			this.configurationControl.Changed += new EventHandler((sender, e) =>
			{
				this.needsReformat = true;
				this.preferencesPanel.ApplyLayout();
				this.encryptionPanel.ApplyLayout();
				this.pdfOutputPanel.ApplyLayout();
				this.notificationPanel.Source.Revalidate();
				this.UpdateCommandStates();
			});

			// A click in a dependent panel reloads configurationControl from the shared settings,
			// so both views show the same values, and then revalidates.
			this.preferencesPanel.Clicked += new EventHandler((sender, e) =>
			{
				this.configurationControl.ReloadSettings();
				this.notificationPanel.Source.Revalidate();
			});

			this.pdfOutputPanel.Clicked += new EventHandler((sender, e) =>
			{
				this.configurationControl.ReloadSettings();
				this.notificationPanel.Source.Revalidate();
			});

			this.encryptionPanel.Clicked += new EventHandler((sender, e) =>
			{
				this.configurationControl.ReloadSettings();
				this.notificationPanel.Source.Revalidate();
			});

			this.checkBoxOpenInAssociatedApplication.CheckedChanged += new EventHandler((sender, e) =>
			{
				Resources2.OpenInAssociatedApplication = this.checkBoxOpenInAssociatedApplication.Checked;
			});
		}

		/// <summary>
		/// Each path box gets a placeholder text, a rule that decides whether the typed path counts
		/// as enabled (IsDocumentEnabled or IsStylesheetEnabled), and Resources2.FormatPath as the
		/// converter for what is displayed.
		/// </summary>
		private void InitPathComboBoxes()
		{
			this.comboBoxDocument.ThemeStyle.DefaultText = "Document";
			this.comboBoxDocument.ThemeStyle.DisabledAltColor = Color.FromKnownColor(KnownColor.Control);
			this.comboBoxDocument.ThemeStyle.EnabledRule = new ThemeStyle.TextFilter(this.IsDocumentEnabled);
			this.comboBoxDocument.ThemeStyle.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);

			this.comboBoxBackground.ThemeStyle.DefaultText = "Background";
			// The background box uses the document rule and not a background-specific one.
			this.comboBoxBackground.ThemeStyle.EnabledRule = new ThemeStyle.TextFilter(this.IsDocumentEnabled);
			this.comboBoxBackground.ThemeStyle.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);

			this.comboBoxStylesheet.ThemeStyle.DefaultText = "Stylesheet";
			this.comboBoxStylesheet.ThemeStyle.EnabledRule = new ThemeStyle.TextFilter(this.IsStylesheetEnabled);
			this.comboBoxStylesheet.ThemeStyle.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);
		}

		/// <summary>
		/// Does nothing while maximized. When the panel is collapsed MaximizeBox is false, so this
		/// mostly blocks collapsing a maximized window whose height change would not apply.
		/// </summary>
		private void buttonExpandCollapse_Click(object sender, EventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized)
			{
				this.ToggleExpanded(true);
			}
		}

		private void menuItemFileExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Puts focus on the document browse button on the first activation only; later activations
		/// leave focus where the user left it.
		/// </summary>
		private void MainForm_Activated(object sender, EventArgs e)
		{
			if (this.activated)
				return;

			this.buttonBrowseDocument.Focus();
			this.activated = true;
		}

		private void menuItemHelpAbout_Click(object sender, EventArgs e)
		{
			string copyright = (Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0] as AssemblyCopyrightAttribute).Copyright;
			AboutBoxForm aboutBox = new AboutBoxForm(this.ProductName, copyright, "Registered", "http://www.vendor.example", "This application is protected by US and international laws");
			aboutBox.StartPosition = FormStartPosition.CenterParent;
			aboutBox.ShowDialog(this);
		}

		/// <summary>
		/// Enter starts the same flow as the Format button. It is hooked to the form and to the
		/// document combo box, and passes a null sender, which Format_Click never reads.
		/// </summary>
		private void MainForm_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				this.Format_Click(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Keeps the stored expanded height up to date when layout resizes the tool area, except
		/// during the collapse or expand done by ToggleExpanded.
		/// </summary>
		private void groupBoxToolBox_Resize(object sender, EventArgs e)
		{
			if (this.inResize)
				return;

			this.height = this.groupBoxToolBox.Height;
		}

		/// <summary>
		/// Swaps the panel mapped to the clicked button into panelContainer. A sender that isn't a
		/// ThemedButton is ignored.
		/// </summary>
		private void ToolButton_Click(object sender, EventArgs e)
		{
			ThemedButton button = sender as ThemedButton;
			if (button == null)
				return;

			// For the log, configuration and preferences buttons, the method returns early when
			// that view is already shown, so the container isn't cleared and rebuilt for nothing.
			if (button == this.buttonShowLog)
			{
				if (this.panelContainer.Contains(this.logView))
					return;
				// Opening the log counts as seeing the result, so both flags are cleared before
				// UpdateStatus and UpdateToolButtons repaint the label and icon.
				this.hasWarnings = this.hasErrors = false;
			}
			else if (button == this.buttonShowConfiguration)
			{
				// Configuration and Preferences share one control, so being shown is not enough;
				// the Mode must match too, and a switch only changes Mode.
				if (this.panelContainer.Contains(this.configurationControl) && this.configurationControl.Mode == ExportKind.Configuration)
					return;
				this.configurationControl.Mode = ExportKind.Configuration;
			}
			else if (button == this.buttonShowPreferences)
			{
				if (this.panelContainer.Contains(this.configurationControl) && this.configurationControl.Mode == ExportKind.Preferences)
					return;
				this.configurationControl.Mode = ExportKind.Preferences;
			}

			// Only one tool panel is ever in the container. Clearing first keeps Contains checks
			// elsewhere meaningful for the visible panel.
			this.panelContainer.Controls.Clear();
			this.panelContainer.Controls.Add(this.toolPanels[button]);
			this.UpdateStatus();
			this.UpdateToolButtons();
		}

		private void EditMenuItem_Click(object sender, EventArgs e)
		{
			// Every Edit menu item goes through the matching tool button, and then the tool area
			// is expanded so the chosen panel is actually visible.
			this.ToolButton_Click(this.menuToolButtons[sender as ToolStripItem], EventArgs.Empty);
			if (this.splitContainerMainSplit.Panel2Collapsed)
			{
				this.ToggleExpanded(true);
			}
		}

		private void ToolsMenuItem_Click(object sender, EventArgs e)
		{
			// One dialog serves both tools: the last argument is true only for Merge Documents,
			// and it gets both the configuration and preferences settings objects.
			BatchFormatDialog dialog = new BatchFormatDialog((PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration), (FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences), sender == this.menuItemToolsMergeDocuments);
			dialog.ShowDialog(this);
		}

		private void labelStatus_Click(object sender, EventArgs e)
		{
			// The status label is clickable only after a formatting result exists.
			if (OpenDocuments.Current == null)
				return;

			// The test amounts to "collapsed, or log not shown": expand if needed and then show
			// the log. The cursor goes back to an arrow because the label is no longer a link to
			// anything.
			if (this.splitContainerMainSplit.Panel2Collapsed || !this.splitContainerMainSplit.Panel2Collapsed && !this.panelContainer.Contains(this.logView))
			{
				if (this.splitContainerMainSplit.Panel2Collapsed)
				{
					this.ToggleExpanded(true);
				}
				this.ToolButton_Click(this.buttonShowLog, null);
				this.labelStatus.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Hover shows a hand cursor and a stronger colour only when clicking would reveal the log;
		/// warnings win over errors here.
		/// </summary>
		private void labelStatus_MouseEnter(object sender, EventArgs e)
		{
			if (OpenDocuments.Current == null)
				return;

			if (this.panelContainer.Contains(this.logView) && !this.splitContainerMainSplit.Panel2Collapsed)
			{
				this.labelStatus.Cursor = Cursors.Arrow;
				return;
			}

			this.labelStatus.Cursor = Cursors.Hand;
			if (this.hasWarnings)
			{
				this.labelStatus.BackColor = this.colorWarningHighlight;
				return;
			}
			if (this.hasErrors)
			{
				this.labelStatus.BackColor = this.colorErrorHighlight;
				return;
			}
			this.labelStatus.BackColor = this.colorNormal;
		}

		/// <summary>
		/// Restores the translucent resting colour that matches the current flags, again with
		/// warnings checked first.
		/// </summary>
		private void labelStatus_MouseLeave(object sender, EventArgs e)
		{
			if (OpenDocuments.Current == null)
				return;

			if (this.hasWarnings)
			{
				this.labelStatus.BackColor = this.colorWarning;
				return;
			}
			if (this.hasErrors)
			{
				this.labelStatus.BackColor = this.colorError;
				return;
			}
			this.labelStatus.BackColor = this.colorNormal;
		}

		/// <summary>
		/// Runs on every text change: it pushes the path into DocumentState, refreshes command
		/// states and revalidates notifications.
		/// </summary>
		private void PathComboBox_TextChanged(object sender, EventArgs e)
		{
			PathComboBox comboBox = sender as PathComboBox;
			if (comboBox == null)
				return;

			this.ApplyPath(comboBox);
			this.UpdateCommandStates();

			// Setting DocumentState.Document lets the engine set DocumentSource, which is mirrored
			// into the type box; that raises SelectedIndexChanged, which writes the same value
			// back.
			if (comboBox == this.comboBoxDocument)
			{
				this.comboBoxDocumentType.SelectedItem = APEngine.GetInputName(DocumentState.DocumentSource);
			}
			// The document box's enabled rule depends on stylesheet validity, so a stylesheet
			// change must re-evaluate the document box too.
			if (comboBox == this.comboBoxStylesheet)
			{
				this.comboBoxDocument.RefreshState();
			}

			try
			{
				// A loaded XML document with a valid stylesheet is switched to the XML+XSLT input
				// type. Any exception from these state checks is swallowed and leaves the type as
				// it is.
				if (DocumentState.StylesAreValid && DocumentState.IsLoaded && DocumentState.DocumentSource == TransformSourceKind.Xml)
				{
					this.comboBoxDocumentType.SelectedItem = APEngine.GetInputName(TransformSourceKind.XmlXslt);
				}
			}
			catch
			{
			}

			this.notificationPanel.Source.Revalidate();
		}

		/// <summary>
		/// Choosing an entry from the list applies the path and revalidates, but doesn't resync the
		/// document type the way typing does.
		/// </summary>
		private void PathComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			PathComboBox comboBox = sender as PathComboBox;
			if (comboBox == null)
				return;

			this.ApplyPath(comboBox);
			this.notificationPanel.Source.Revalidate();
		}

		private void PathComboBox_DropDown(object sender, EventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null)
				return;

			// The recent list is reloaded just before the drop-down opens, so it shows paths added
			// since startup; every combo box that raises this has an entry in comboBoxPathKinds.
			this.ReloadRecentList(this.comboBoxPathKinds[comboBox]);
		}

		private void Browse_Click(object sender, EventArgs e)
		{
			// Only senders registered in InitMappings open a dialog; a cancelled dialog leaves the
			// current path as it is.
			if (!this.openFileKinds.ContainsKey(sender))
				return;

			DialogHelper.OpenDialogResult result = DialogHelper.ShowOpenDialog(this.openFileKinds[sender]);
			if (result.DialogResult != DialogResult.OK)
				return;

			this.SetPath(result.FileName, sender);
		}

		private void RecentItem_Click(object sender, EventArgs e)
		{
			// OwnerItem is the parent Recent menu, which maps to its combo box; the full path
			// comes from the item's ToolTipText.
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			PathComboBox comboBox = this.recentMenuTargets[item.OwnerItem];
			comboBox.ThemeStyle.Text = item.ToolTipText;
			// The visible text is taken back from ThemeStyle for the current focus state, so the
			// box shows the same form as when the user types a path.
			comboBox.Text = comboBox.ThemeStyle.GetText(comboBox.Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused);
			this.ApplyPath(comboBox);
		}

		private void comboBoxDocumentType_SelectedIndexChanged(object sender, EventArgs e)
		{
			DocumentState.DocumentSource = APEngine.GetInputFormatByName(this.comboBoxDocumentType.Text);
			this.UpdateCommandStates();
		}

		/// <summary>
		/// Copies the UI state into DocumentState before deciding whether the cached result can be
		/// reused.
		/// </summary>
		private void Preview_Click(object sender, EventArgs e)
		{
			DocumentState.Document = this.comboBoxDocument.ThemeStyle.Text;
			DocumentState.DocumentSource = APEngine.GetInputFormatByName(this.comboBoxDocumentType.Text);
			DocumentState.FormatOptions = (PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration);
			bool reformatAlways = ((FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences)).ReformatAlways;

			// Reformats when the preference says always, when there is no readable result, when
			// the result came from another path, or when the source file's write time differs from
			// the one recorded, e.g. a document saved again after the last run.
			if (reformatAlways || OpenDocuments.Current == null || !OpenDocuments.Current.IsReadable || OpenDocuments.Current.Path != DocumentState.Document || File.Exists(OpenDocuments.Current.Path) && OpenDocuments.Current.LastWriteTime != File.GetLastWriteTime(DocumentState.Document))
			{
				// Previews are formatted to PDF with no output path, and the tracked document gets
				// an empty name to match; its reference count is raised after tracking.
				MergeJob job = this.Format(OutputFormatFlag.Pdf, (FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences));
				if (job != null)
				{
					OpenDocuments.OpenDocument document = new OpenDocuments.OpenDocument(string.Empty, job.Builder, OutputFormatFlag.Pdf, job.Log, DocumentState.Document, job.Duration);
					OpenDocuments.Track(document);
					document.ReferenceCount += 1;
				}
			}

			// Even when formatting fails or is skipped, an earlier readable result still gets
			// previewed.
			if (OpenDocuments.Current != null && OpenDocuments.Current.IsReadable)
			{
				if (this.previewForm.Disposed)
				{
					this.previewForm = new PreviewForm(this.ProductName);
				}

				// The window title is the source name with the PDF output extension, e.g.
				// "report.xml" becomes "report." followed by the engine's PDF output name.
				string name = Path.GetFileNameWithoutExtension(OpenDocuments.Current.Path) + "." + APEngine.GetOutputName(OutputFormatFlag.Pdf);
				this.previewForm.ShowDocument(OpenDocuments.Current, name);
				this.previewForm.Show();
				this.previewForm.Focus();

				// Only paths that proved valid are added to the recent lists; empty stylesheet and
				// background paths are skipped.
				if (DocumentState.TemplateIsValid && DocumentState.TemplatePath != string.Empty)
				{
					Resources2.AddRecent(Resources2.PathKind.Background, DocumentState.TemplatePath);
				}
				if (DocumentState.IsLoaded)
				{
					Resources2.AddRecent(Resources2.PathKind.Document, DocumentState.Document);
				}
				if (DocumentState.StylesAreValid && DocumentState.StylesPath != string.Empty)
				{
					Resources2.AddRecent(Resources2.PathKind.Stylesheet, DocumentState.StylesPath);
				}
			}

			// Whatever happened, the recent lists, status label, tool buttons and command states
			// are all refreshed from the new OpenDocuments.Current.
			this.needsReformat = false;
			this.ReloadRecentLists();
			this.UpdateStatus();
			this.UpdateToolButtons();
			this.UpdateCommandStates();
		}

		/// <summary>
		/// Like Preview_Click, but always reformats and asks for an output file first; cancelling
		/// returns before any state or status is touched.
		/// </summary>
		private void Format_Click(object sender, EventArgs e)
		{
			DocumentState.Document = this.comboBoxDocument.ThemeStyle.Text;
			DocumentState.DocumentSource = APEngine.GetInputFormatByName(this.comboBoxDocumentType.Text);
			DocumentState.FormatOptions = (PublisherSection)this.configurationControl.GetSettings(ExportKind.Configuration);

			// In PDF mode the save dialog and the output are fixed to PDF; otherwise the format
			// picked in the dialog (Format2) is used.
			DialogHelper.SaveDialogResult saveResult = DialogHelper.ShowSaveDialog(Resources2.PDFMode ? DialogHelper.SaveFileKind.FormattedOutput : DialogHelper.SaveFileKind.Format, Path.GetFileNameWithoutExtension(DocumentState.Document), ((FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences)).SaveOptions);
			if (saveResult.DialogResult != DialogResult.OK)
				return;

			MergeJob job = this.Format(saveResult.FileName, Resources2.PDFMode ? OutputFormatFlag.Pdf : saveResult.Format2, (FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences));
			if (job != null)
			{
				OpenDocuments.OpenDocument document = new OpenDocuments.OpenDocument(saveResult.FileName, job.Builder, saveResult.Format2, job.Log, DocumentState.Document, job.Duration);
				OpenDocuments.Track(document);
				document.ReferenceCount += 1;

				// Recent paths are recorded and the file opened only when the result is readable;
				// a failed run is still tracked so the status shows it.
				if (document.IsReadable)
				{
					if (DocumentState.TemplateIsValid && DocumentState.TemplatePath != string.Empty)
					{
						Resources2.AddRecent(Resources2.PathKind.Background, DocumentState.TemplatePath);
					}
					if (DocumentState.IsLoaded)
					{
						Resources2.AddRecent(Resources2.PathKind.Document, DocumentState.Document);
					}
					if (DocumentState.StylesAreValid && DocumentState.StylesPath != string.Empty)
					{
						Resources2.AddRecent(Resources2.PathKind.Stylesheet, DocumentState.StylesPath);
					}
					this.OpenResult();
				}
			}

			this.needsReformat = false;
			this.ReloadRecentLists();
			this.UpdateStatus();
			this.UpdateToolButtons();
			this.UpdateCommandStates();
		}

		/// <summary>
		/// Opens the output file named in OpenDocuments.Current with its associated program, only
		/// when the checkbox is ticked; a launch failure shows a message and doesn't throw.
		/// </summary>
		private void OpenResult()
		{
			if (this.checkBoxOpenInAssociatedApplication.Checked && OpenDocuments.Current != null && OpenDocuments.Current.IsReadable)
			{
				try
				{
					Process.Start(OpenDocuments.Current.Name);
				}
				catch
				{
					MessageBox.Show("No application is associated with " + OpenDocuments.Current.Name, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Three dialogs in a row (source, stylesheet, output); cancelling any one stops the
		/// transform. The input format comes from the source file name.
		/// </summary>
		private void menuItemXSLTTransform_Click(object sender, EventArgs e)
		{
			DialogHelper.OpenDialogResult sourceResult = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.TransformableDocument);
			if (sourceResult.DialogResult != DialogResult.OK)
				return;

			DialogHelper.OpenDialogResult stylesheetResult = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.TransformStylesheet);
			if (stylesheetResult.DialogResult != DialogResult.OK)
				return;

			string name = Path.GetFileNameWithoutExtension(sourceResult.FileName);
			DialogHelper.SaveDialogResult outputResult = DialogHelper.ShowSaveDialog(DialogHelper.SaveFileKind.Transform, name, ((FormatOptions)this.configurationControl.GetSettings(ExportKind.Preferences)).SaveOptions);
			if (outputResult.DialogResult != DialogResult.OK)
				return;

			DocumentState.Transform(sourceResult.FileName, stylesheetResult.FileName, outputResult.FileName, APEngine.DetectInputFormat(sourceResult.FileName));
		}

		/// <summary>
		/// Opens the URL mapped to the clicked item in the default browser; unmapped items are
		/// ignored and launch failures shown as an error box.
		/// </summary>
		private void WebMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item == null || !this.menuUrls.ContainsKey(item))
				return;

			try
			{
				Process.Start(this.menuUrls[item]);
			}
			catch
			{
				MessageBox.Show("Error opening web page with default web browser. Either it is not present or not configured properly", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void menuItemHelpHelp_Click(object sender, EventArgs e)
		{
			try
			{
				Process.Start(Resources2.HelpFilePath);
			}
			catch
			{
				MessageBox.Show("Could not open help file at " + Resources2.HelpFilePath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Format and Preview, as menu items and as buttons, follow the notification source only;
		/// both buttons start disabled in the designer until this runs.
		/// </summary>
		private void UpdateCommandStates()
		{
			this.menuItemFileFormat.Enabled = this.buttonFormat.Enabled = this.notificationPanel.Source.CanFormat;
			this.menuItemFilePreview.Enabled = this.buttonPreview.Enabled = this.notificationPanel.Source.CanPreview;
		}

		/// <summary>
		/// Each button is pushed when its panel is in the container. Configuration and Preferences
		/// share one control, so both would read as pushed, and Mode picks which one to unpush.
		/// </summary>
		private void UpdateToolButtons()
		{
			foreach (ThemedButton button in this.toolButtons)
			{
				button.Pushed = this.panelContainer.Controls.Contains(this.toolPanels[button]);
			}

			if (this.panelContainer.Controls.Contains(this.configurationControl) && this.configurationControl.Mode == ExportKind.Configuration)
			{
				this.buttonShowPreferences.Pushed = false;
			}
			else if (this.panelContainer.Controls.Contains(this.configurationControl) && this.configurationControl.Mode == ExportKind.Preferences)
			{
				this.buttonShowConfiguration.Pushed = false;
			}

			// The log icon shows an unseen result, checking errors before warnings, and falls back
			// to the plain icon once the log is visible or nothing is flagged.
			if (this.hasErrors && !this.panelContainer.Controls.Contains(this.logView))
			{
				this.buttonShowLog.Image = ImageLoader.Load("Dalronia.Xml2PDF.Workstation2009.Resources.log_error_19.png");
				return;
			}
			if (this.hasWarnings && !this.panelContainer.Controls.Contains(this.logView))
			{
				this.buttonShowLog.Image = ImageLoader.Load("Dalronia.Xml2PDF.Workstation2009.Resources.log_warning_19.png");
				return;
			}
			this.buttonShowLog.Image = ImageLoader.Load("Dalronia.Xml2PDF.Workstation2009.Resources.logs_16.png");
		}

		/// <summary>
		/// Does nothing until a result exists. The flags must be computed before the colour,
		/// because the colour is chosen from them.
		/// </summary>
		private void UpdateStatus()
		{
			if (OpenDocuments.Current == null)
				return;

			this.UpdateResultFlags();
			this.UpdateStatusText();
			this.UpdateStatusColor();
		}

		private void UpdateStatusColor()
		{
			if (this.hasWarnings)
			{
				this.labelStatus.BackColor = this.colorWarning;
				return;
			}
			if (this.hasErrors)
			{
				this.labelStatus.BackColor = this.colorError;
				return;
			}
			this.labelStatus.BackColor = this.colorNormal;
		}

		/// <summary>
		/// No readable result counts as an error, and a result with a locked item as a warning.
		/// Either flag is set only while the log isn't on screen, e.g. a failed run with the log
		/// visible leaves both false.
		/// </summary>
		private void UpdateResultFlags()
		{
			if (OpenDocuments.Current == null || !OpenDocuments.Current.IsReadable)
			{
				this.hasErrors = this.splitContainerMainSplit.Panel2Collapsed || !this.panelContainer.Contains(this.logView);
				this.hasWarnings = false;
				return;
			}
			if (OpenDocuments.Current.HasLockedItem)
			{
				this.hasWarnings = this.splitContainerMainSplit.Panel2Collapsed || !this.panelContainer.Contains(this.logView);
				this.hasErrors = false;
				return;
			}
			this.hasErrors = this.hasWarnings = false;
		}

		private void UpdateStatusText()
		{
			if (OpenDocuments.Current == null)
			{
				this.labelStatus.Text = "Formatting failed because of file error.";
				this.labelStatus.BackColor = this.colorError;
				return;
			}

			// Says "Click here for details" only when the log is hidden, which matches when
			// labelStatus_Click would open it.
			string details = this.panelContainer.Contains(this.logView) && !this.splitContainerMainSplit.Panel2Collapsed ? "." : ". Click here for details.";

			if (OpenDocuments.Current.IsReadable && !OpenDocuments.Current.HasLockedItem)
			{
				// Duration is shown in whole and fractional seconds, e.g. 2.5 seconds gives "Time
				// taken: 2.5. Click here for details."
				this.labelStatus.Text = "Formatting completed successfully. Time taken: " + OpenDocuments.Current.Duration.TotalSeconds.ToString() + details;
				return;
			}
			if (OpenDocuments.Current.HasLockedItem)
			{
				this.labelStatus.Text = "Formatting completed with some warnings. Time taken: " + OpenDocuments.Current.Duration.TotalSeconds.ToString() + details;
				return;
			}
			if (!OpenDocuments.Current.IsReadable)
			{
				this.labelStatus.Text = "Formatting failed. Time taken: " + OpenDocuments.Current.Duration.TotalSeconds.ToString() + details;
			}
		}

		/// <summary>
		/// Routes a chosen file to the combo box mapped to the button or menu item that asked for
		/// it; callers must pass a sender registered in browseTargets.
		/// </summary>
		private void SetPath(string path, object source)
		{
			PathComboBox comboBox = this.browseTargets[source];
			comboBox.ThemeStyle.Text = path;
			this.ApplyPath(comboBox);
		}

		/// <summary>
		/// Writes only the DocumentState property that belongs to the given box, and only when the
		/// text differs, e.g. re-applying an unchanged stylesheet path changes nothing.
		/// </summary>
		private void ApplyPath(PathComboBox comboBox)
		{
			if (comboBox == this.comboBoxDocument && DocumentState.Document != this.comboBoxDocument.ThemeStyle.Text)
			{
				DocumentState.Document = this.comboBoxDocument.ThemeStyle.Text;
				this.UpdateCommandStates();
				return;
			}
			if (comboBox == this.comboBoxStylesheet && DocumentState.StylesPath != this.comboBoxStylesheet.ThemeStyle.Text)
			{
				DocumentState.StylesPath = this.comboBoxStylesheet.ThemeStyle.Text;
				this.UpdateCommandStates();
				return;
			}
			if (comboBox == this.comboBoxBackground && DocumentState.TemplatePath != this.comboBoxBackground.ThemeStyle.Text)
			{
				DocumentState.TemplatePath = this.comboBoxBackground.ThemeStyle.Text;
				this.UpdateCommandStates();
			}
		}

		private void ReloadRecentList(Resources2.PathKind kind)
		{
			switch (kind)
			{
				case Resources2.PathKind.Background:
					Resources2.FillComboBox(Resources2.PathKind.Background, this.comboBoxBackground);
					// Background and stylesheet are optional, so an empty entry at index 0 lets
					// the user clear them; the document list gets none.
					this.comboBoxBackground.Items.Insert(0, string.Empty);
					Resources2.FillMenu(Resources2.PathKind.Background, this.menuItemFileRecentBackgrounds);
					break;
				case Resources2.PathKind.Document:
					Resources2.FillComboBox(Resources2.PathKind.Document, this.comboBoxDocument);
					Resources2.FillMenu(Resources2.PathKind.Document, this.menuItemFileRecentDocuments);
					break;
				case Resources2.PathKind.Stylesheet:
					Resources2.FillComboBox(Resources2.PathKind.Stylesheet, this.comboBoxStylesheet);
					this.comboBoxStylesheet.Items.Insert(0, string.Empty);
					Resources2.FillMenu(Resources2.PathKind.Stylesheet, this.menuItemFileRecentStylesheets);
					break;
			}

			// Re-hooks RecentItem_Click on the items of all three recent menus, not only the one
			// just refilled.
			foreach (ToolStripMenuItem menuItem in this.recentMenuItems)
			{
				foreach (ToolStripDropDownItem item in menuItem.DropDownItems)
				{
					item.Click += new EventHandler(this.RecentItem_Click);
				}
			}
		}

		private void ReloadRecentLists()
		{
			this.ReloadRecentList(Resources2.PathKind.Background);
			this.ReloadRecentList(Resources2.PathKind.Document);
			this.ReloadRecentList(Resources2.PathKind.Stylesheet);
		}

		/// <summary>
		/// Flips the tool area and adjusts the form height by the stored height. With adjustLimits,
		/// the minimum height shrinks or grows by configurationControl's minimum height, and the
		/// maximum height is locked when collapsed and unlimited when expanded.
		/// </summary>
		private void ToggleExpanded(bool adjustLimits)
		{
			this.inResize = true;
			this.splitContainerMainSplit.Panel2Collapsed = !this.splitContainerMainSplit.Panel2Collapsed;
			this.inResize = false;

			if (this.splitContainerMainSplit.Panel2Collapsed)
			{
				if (adjustLimits)
				{
					this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.MinimumSize.Height - this.configurationControl.MinimumSize.Height);
					this.MaximumSize = new System.Drawing.Size(int.MaxValue, this.MinimumSize.Height);
				}
				this.buttonExpandCollapse.Image = ImageLoader.Load("Dalronia.Xml2PDF.Workstation2009.Resources.arrow_down.png");
				// Maximize is turned off while collapsed, so a collapsed window can't be maximized
				// to a height that has no content.
				this.Height -= this.height;
				this.MaximizeBox = false;
			}
			else
			{
				this.buttonExpandCollapse.Image = ImageLoader.Load("Dalronia.Xml2PDF.Workstation2009.Resources.arrow_up.png");
				this.MaximizeBox = true;
				this.Height += this.height;
				if (adjustLimits)
				{
					this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.MinimumSize.Height + this.configurationControl.MinimumSize.Height);
					this.MaximumSize = new System.Drawing.Size(int.MaxValue, int.MaxValue);
				}
			}

			// The status and the saved collapsed setting are updated after every toggle, including
			// the two made during startup.
			this.UpdateStatus();
			AppSettings.Default.PanelCollapsed = this.splitContainerMainSplit.Panel2Collapsed;
			AppSettings.Default.Save();
		}

		/// <summary>
		/// Only an IOException is caught; it is handed to the log view with a null job, and the
		/// null is returned. Any other exception reaches the caller.
		/// </summary>
		private MergeJob Format(string outputPath, OutputFormatFlag format, FormatOptions options)
		{
			Exception error = null;
			MergeJob job = null;
			try
			{
				job = DocumentState.Format(outputPath, format, options);
			}
			catch (IOException ex)
			{
				error = ex;
			}
			this.logView.ShowResult(job, false, error);
			return job;
		}

		/// <summary>
		/// Same as the overload above, but without an output path, as used for in-memory previews.
		/// </summary>
		private MergeJob Format(OutputFormatFlag format, FormatOptions options)
		{
			Exception error = null;
			MergeJob job = null;
			try
			{
				job = DocumentState.Format(format, options);
			}
			catch (IOException ex)
			{
				error = ex;
			}
			this.logView.ShowResult(job, false, error);
			return job;
		}

		/// <summary>
		/// A path counts as a document if it is of a document file type, or if it is an existing
		/// XML file while a valid, non-empty stylesheet is set. Any exception makes it false.
		/// </summary>
		private bool IsDocumentEnabled(string path)
		{
			bool enabled = false;
			try
			{
				enabled = FileTypeHelper.IsFileOfType(path, FileTypeHelper.FileTypeKind.Document) || APEngine.DetectInputFormat(path) == TransformSourceKind.Xml && File.Exists(path) && DocumentState.StylesAreValid && !string.IsNullOrEmpty(DocumentState.StylesPath);
			}
			catch
			{
			}
			return enabled;
		}

		private bool IsStylesheetEnabled(string path)
		{
			return FileTypeHelper.IsFileOfType(path, FileTypeHelper.FileTypeKind.Stylesheet);
		}

		/// <summary>
		/// Disposes the designer's component container, which owns the tooltip, before the base
		/// form cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout and event wiring: browse controls go to Browse_Click, tool buttons
		/// to ToolButton_Click, Edit items to EditMenuItem_Click and path boxes to the shared
		/// PathComboBox handlers. The form's minimum height set here is replaced by
		/// InitializeWindow.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenDocument = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenStylesheet = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenBackground = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileOpenFromURL = new System.Windows.Forms.ToolStripMenuItem();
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
			this.menuItemHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonPreview = new System.Windows.Forms.Button();
			this.buttonFormat = new System.Windows.Forms.Button();
			this.checkBoxOpenInAssociatedApplication = new System.Windows.Forms.CheckBox();
			this.comboBoxDocumentType = new System.Windows.Forms.ComboBox();
			this.buttonBrowseBackground = new Ui.Controls.ThemedButton();
			this.buttonBrowseStylesheet = new Ui.Controls.ThemedButton();
			this.buttonBrowseDocument = new Ui.Controls.ThemedButton();
			this.buttonShowPreferences = new Ui.Controls.ThemedButton();
			this.buttonShowLog = new Ui.Controls.ThemedButton();
			this.buttonShowConfiguration = new Ui.Controls.ThemedButton();
			this.buttonShowEncryptionSettings = new Ui.Controls.ThemedButton();
			this.buttonShowDigitalSignatures = new Ui.Controls.ThemedButton();
			this.buttonShowPDFOutputSettings = new Ui.Controls.ThemedButton();
			this.splitContainerMainSplit = new System.Windows.Forms.SplitContainer();
			this.panelControl = new System.Windows.Forms.Panel();
			this.buttonExpandCollapse = new Ui.Controls.ThemedButton();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.groupBoxDocument = new System.Windows.Forms.GroupBox();
			this.panelContainer = new System.Windows.Forms.Panel();
			this.groupBoxToolBox = new System.Windows.Forms.GroupBox();
			this.panelStatus = new System.Windows.Forms.Panel();
			this.labelStatus = new System.Windows.Forms.Label();
			this.panelDecoration1 = new System.Windows.Forms.Panel();
			this.panelNotifierContainer = new System.Windows.Forms.Panel();
			this.comboBoxBackground = new Dalronia.Core.Ui.Controls.PathComboBox();
			this.comboBoxStylesheet = new Dalronia.Core.Ui.Controls.PathComboBox();
			this.comboBoxDocument = new Dalronia.Core.Ui.Controls.PathComboBox();
			this.menuStrip.SuspendLayout();
			this.splitContainerMainSplit.Panel1.SuspendLayout();
			this.splitContainerMainSplit.Panel2.SuspendLayout();
			this.splitContainerMainSplit.SuspendLayout();
			this.panelControl.SuspendLayout();
			this.groupBoxOptions.SuspendLayout();
			this.groupBoxDocument.SuspendLayout();
			this.groupBoxToolBox.SuspendLayout();
			this.panelStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuItemFile,
			this.menuItemEdit,
			this.menuItemTools,
			this.menuItemHelp});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "msMain";
			this.menuStrip.Size = new System.Drawing.Size(597, 24);
			this.menuStrip.TabIndex = 0;
			this.menuStrip.Text = "menuStrip1";
			// 
			// menuItemFile
			// 
			this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuItemFileOpenDocument,
			this.menuItemFileOpenStylesheet,
			this.menuItemFileOpenBackground,
			this.menuItemFileOpenFromURL,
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
			this.menuItemFile.Size = new System.Drawing.Size(35, 20);
			this.menuItemFile.Text = "File";
			// 
			// menuItemFileOpenDocument
			// 
			this.menuItemFileOpenDocument.Name = "menuItemFileOpenDocument";
			this.menuItemFileOpenDocument.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileOpenDocument.Text = "Open Document...";
			this.menuItemFileOpenDocument.Click += new System.EventHandler(this.Browse_Click);
			// 
			// menuItemFileOpenStylesheet
			// 
			this.menuItemFileOpenStylesheet.Name = "menuItemFileOpenStylesheet";
			this.menuItemFileOpenStylesheet.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileOpenStylesheet.Text = "Open Stylesheet...";
			this.menuItemFileOpenStylesheet.Click += new System.EventHandler(this.Browse_Click);
			// 
			// menuItemFileOpenBackground
			// 
			this.menuItemFileOpenBackground.Name = "menuItemFileOpenBackground";
			this.menuItemFileOpenBackground.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileOpenBackground.Text = "Open Background...";
			this.menuItemFileOpenBackground.Click += new System.EventHandler(this.Browse_Click);
			// 
			// menuItemFileOpenFromURL
			// 
			this.menuItemFileOpenFromURL.Enabled = false;
			this.menuItemFileOpenFromURL.Name = "tsmiFileOpenFromURL";
			this.menuItemFileOpenFromURL.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileOpenFromURL.Text = "Open From URL...";
			this.menuItemFileOpenFromURL.Visible = false;
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(169, 6);
			// 
			// menuItemFilePreview
			// 
			this.menuItemFilePreview.Name = "menuItemFilePreview";
			this.menuItemFilePreview.Size = new System.Drawing.Size(172, 22);
			this.menuItemFilePreview.Text = "Preview...";
			this.menuItemFilePreview.Click += new System.EventHandler(this.Preview_Click);
			// 
			// menuItemFileFormat
			// 
			this.menuItemFileFormat.Name = "menuItemFileFormat";
			this.menuItemFileFormat.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileFormat.Text = "Format...";
			this.menuItemFileFormat.Click += new System.EventHandler(this.Format_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(169, 6);
			// 
			// menuItemFileRecentDocuments
			// 
			this.menuItemFileRecentDocuments.Name = "menuItemFileRecentDocuments";
			this.menuItemFileRecentDocuments.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileRecentDocuments.Text = "Recent Documents";
			// 
			// menuItemFileRecentStylesheets
			// 
			this.menuItemFileRecentStylesheets.Name = "menuItemFileRecentStylesheets";
			this.menuItemFileRecentStylesheets.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileRecentStylesheets.Text = "Recent Stylesheets";
			// 
			// menuItemFileRecentBackgrounds
			// 
			this.menuItemFileRecentBackgrounds.Name = "menuItemFileRecentBackgrounds";
			this.menuItemFileRecentBackgrounds.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileRecentBackgrounds.Text = "Recent Backgrounds";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(169, 6);
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Name = "menuItemFileExit";
			this.menuItemFileExit.Size = new System.Drawing.Size(172, 22);
			this.menuItemFileExit.Text = "Exit";
			this.menuItemFileExit.Click += new System.EventHandler(this.menuItemFileExit_Click);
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
			this.menuItemEdit.Size = new System.Drawing.Size(37, 20);
			this.menuItemEdit.Text = "Edit";
			// 
			// menuItemEditConfiguration
			// 
			this.menuItemEditConfiguration.Name = "menuItemEditConfiguration";
			this.menuItemEditConfiguration.Size = new System.Drawing.Size(172, 22);
			this.menuItemEditConfiguration.Text = "Configuration";
			this.menuItemEditConfiguration.ToolTipText = "Edit formatter configuration";
			this.menuItemEditConfiguration.Click += new System.EventHandler(this.EditMenuItem_Click);
			// 
			// menuItemEditPreferences
			// 
			this.menuItemEditPreferences.Name = "menuItemEditPreferences";
			this.menuItemEditPreferences.Size = new System.Drawing.Size(172, 22);
			this.menuItemEditPreferences.Text = "Preferences";
			this.menuItemEditPreferences.ToolTipText = "Edit application preferences";
			this.menuItemEditPreferences.Click += new System.EventHandler(this.EditMenuItem_Click);
			// 
			// menuItemEditEncryptionSettings
			// 
			this.menuItemEditEncryptionSettings.Name = "menuItemEditEncryptionSettings";
			this.menuItemEditEncryptionSettings.Size = new System.Drawing.Size(172, 22);
			this.menuItemEditEncryptionSettings.Text = "Encryption Settings";
			this.menuItemEditEncryptionSettings.ToolTipText = "Edit encryption settings of the formatter";
			this.menuItemEditEncryptionSettings.Click += new System.EventHandler(this.EditMenuItem_Click);
			// 
			// menuItemEditDigitalSignatures
			// 
			this.menuItemEditDigitalSignatures.Name = "menuItemEditDigitalSignatures";
			this.menuItemEditDigitalSignatures.Size = new System.Drawing.Size(172, 22);
			this.menuItemEditDigitalSignatures.Text = "Digital Signatures";
			this.menuItemEditDigitalSignatures.ToolTipText = "Edit digital signatures that would be applied to output document";
			this.menuItemEditDigitalSignatures.Click += new System.EventHandler(this.EditMenuItem_Click);
			// 
			// menuItemEditPDFOutputSettings
			// 
			this.menuItemEditPDFOutputSettings.Name = "menuItemEditPDFOutputSettings";
			this.menuItemEditPDFOutputSettings.Size = new System.Drawing.Size(172, 22);
			this.menuItemEditPDFOutputSettings.Text = "PDF Output Settings";
			this.menuItemEditPDFOutputSettings.Click += new System.EventHandler(this.EditMenuItem_Click);
			// 
			// menuItemTools
			// 
			this.menuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuItemToolsMergeDocuments,
			this.menuItemToolsFormatMultipleDocuments,
			this.toolStripSeparator3,
			this.menuItemXSLTTransform});
			this.menuItemTools.Name = "menuItemTools";
			this.menuItemTools.Size = new System.Drawing.Size(44, 20);
			this.menuItemTools.Text = "Tools";
			// 
			// menuItemToolsMergeDocuments
			// 
			this.menuItemToolsMergeDocuments.Name = "menuItemToolsMergeDocuments";
			this.menuItemToolsMergeDocuments.Size = new System.Drawing.Size(215, 22);
			this.menuItemToolsMergeDocuments.Text = "Merge Documents...";
			this.menuItemToolsMergeDocuments.Click += new System.EventHandler(this.ToolsMenuItem_Click);
			// 
			// menuItemToolsFormatMultipleDocuments
			// 
			this.menuItemToolsFormatMultipleDocuments.Name = "menuItemToolsFormatMultipleDocuments";
			this.menuItemToolsFormatMultipleDocuments.Size = new System.Drawing.Size(215, 22);
			this.menuItemToolsFormatMultipleDocuments.Text = "Format Multiple Documents...";
			this.menuItemToolsFormatMultipleDocuments.ToolTipText = "Tool for formatting multiple files in a chosen folder";
			this.menuItemToolsFormatMultipleDocuments.Click += new System.EventHandler(this.ToolsMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(212, 6);
			// 
			// menuItemXSLTTransform
			// 
			this.menuItemXSLTTransform.Name = "menuItemXSLTTransform";
			this.menuItemXSLTTransform.Size = new System.Drawing.Size(215, 22);
			this.menuItemXSLTTransform.Text = "XSLT Transform...";
			this.menuItemXSLTTransform.Click += new System.EventHandler(this.menuItemXSLTTransform_Click);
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
			this.menuItemHelpAbout});
			this.menuItemHelp.Name = "menuItemHelp";
			this.menuItemHelp.Size = new System.Drawing.Size(40, 20);
			this.menuItemHelp.Text = "Help";
			// 
			// menuItemHelpHelp
			// 
			this.menuItemHelpHelp.Name = "menuItemHelpHelp";
			this.menuItemHelpHelp.Size = new System.Drawing.Size(178, 22);
			this.menuItemHelpHelp.Text = "Help...";
			this.menuItemHelpHelp.Click += new System.EventHandler(this.menuItemHelpHelp_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(175, 6);
			// 
			// menuItemHelpDalroniaOnline
			// 
			this.menuItemHelpDalroniaOnline.Name = "menuItemHelpDalroniaOnline";
			this.menuItemHelpDalroniaOnline.Size = new System.Drawing.Size(178, 22);
			this.menuItemHelpDalroniaOnline.Text = "Dalronia Online";
			this.menuItemHelpDalroniaOnline.Click += new System.EventHandler(this.WebMenuItem_Click);
			// 
			// menuItemHelpDalroniaSupport
			// 
			this.menuItemHelpDalroniaSupport.Name = "menuItemHelpDalroniaSupport";
			this.menuItemHelpDalroniaSupport.Size = new System.Drawing.Size(178, 22);
			this.menuItemHelpDalroniaSupport.Text = "Dalronia Support";
			this.menuItemHelpDalroniaSupport.Click += new System.EventHandler(this.WebMenuItem_Click);
			// 
			// menuItemHelpMoreDalroniaProducts
			// 
			this.menuItemHelpMoreDalroniaProducts.Name = "menuItemHelpMoreDalroniaProducts";
			this.menuItemHelpMoreDalroniaProducts.Size = new System.Drawing.Size(178, 22);
			this.menuItemHelpMoreDalroniaProducts.Text = "More Dalronia Products";
			this.menuItemHelpMoreDalroniaProducts.Click += new System.EventHandler(this.WebMenuItem_Click);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(175, 6);
			// 
			// menuItemHelpAbout
			// 
			this.menuItemHelpAbout.Name = "menuItemHelpAbout";
			this.menuItemHelpAbout.Size = new System.Drawing.Size(178, 22);
			this.menuItemHelpAbout.Text = "About...";
			this.menuItemHelpAbout.Click += new System.EventHandler(this.menuItemHelpAbout_Click);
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
			this.toolTip.SetToolTip(this.buttonPreview, "Preview formatted document using internal viewer");
			this.buttonPreview.UseVisualStyleBackColor = true;
			this.buttonPreview.Click += new System.EventHandler(this.Preview_Click);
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
			this.toolTip.SetToolTip(this.buttonFormat, "Format selected Document (with selected Stylesheet and/or selected Background)");
			this.buttonFormat.UseVisualStyleBackColor = true;
			this.buttonFormat.Click += new System.EventHandler(this.Format_Click);
			// 
			// checkBoxOpenInAssociatedApplication
			// 
			this.checkBoxOpenInAssociatedApplication.AutoSize = true;
			this.checkBoxOpenInAssociatedApplication.Location = new System.Drawing.Point(15, 90);
			this.checkBoxOpenInAssociatedApplication.Name = "checkBoxOpenInAssociatedApplication";
			this.checkBoxOpenInAssociatedApplication.Size = new System.Drawing.Size(171, 17);
			this.checkBoxOpenInAssociatedApplication.TabIndex = 6;
			this.checkBoxOpenInAssociatedApplication.Text = "Open in associated application";
			this.toolTip.SetToolTip(this.checkBoxOpenInAssociatedApplication, "Open result document in associated application after formatting");
			this.checkBoxOpenInAssociatedApplication.UseVisualStyleBackColor = true;
			// 
			// comboBoxDocumentType
			// 
			this.comboBoxDocumentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDocumentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDocumentType.FormattingEnabled = true;
			this.comboBoxDocumentType.Location = new System.Drawing.Point(6, 19);
			this.comboBoxDocumentType.Name = "comboBoxDocumentType";
			this.comboBoxDocumentType.Size = new System.Drawing.Size(186, 21);
			this.comboBoxDocumentType.TabIndex = 0;
			this.toolTip.SetToolTip(this.comboBoxDocumentType, "Select document format if it has been recognized incorrectly");
			this.comboBoxDocumentType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDocumentType_SelectedIndexChanged);
			// 
			// buttonBrowseBackground
			// 
			this.buttonBrowseBackground.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseBackground.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseBackground.Image")));
			this.buttonBrowseBackground.Location = new System.Drawing.Point(169, 49);
			this.buttonBrowseBackground.Name = "buttonBrowseBackground";
			this.buttonBrowseBackground.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseBackground.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonBrowseBackground.TabIndex = 5;
			this.toolTip.SetToolTip(this.buttonBrowseBackground, "Choose a background document...");
			this.buttonBrowseBackground.Click += new System.EventHandler(this.Browse_Click);
			// 
			// buttonBrowseStylesheet
			// 
			this.buttonBrowseStylesheet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseStylesheet.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseStylesheet.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseStylesheet.Image")));
			this.buttonBrowseStylesheet.Location = new System.Drawing.Point(346, 49);
			this.buttonBrowseStylesheet.Name = "buttonBrowseStylesheet";
			this.buttonBrowseStylesheet.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseStylesheet.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonBrowseStylesheet.TabIndex = 5;
			this.toolTip.SetToolTip(this.buttonBrowseStylesheet, "Choose a stylesheet for document...");
			this.buttonBrowseStylesheet.Click += new System.EventHandler(this.Browse_Click);
			// 
			// buttonBrowseDocument
			// 
			this.buttonBrowseDocument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseDocument.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseDocument.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseDocument.Image")));
			this.buttonBrowseDocument.Location = new System.Drawing.Point(346, 20);
			this.buttonBrowseDocument.Name = "buttonBrowseDocument";
			this.buttonBrowseDocument.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseDocument.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonBrowseDocument.TabIndex = 5;
			this.toolTip.SetToolTip(this.buttonBrowseDocument, "Choose a document...");
			this.buttonBrowseDocument.Click += new System.EventHandler(this.Browse_Click);
			// 
			// buttonShowPreferences
			// 
			this.buttonShowPreferences.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowPreferences.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowPreferences.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPreferences.Image")));
			this.buttonShowPreferences.Location = new System.Drawing.Point(6, 47);
			this.buttonShowPreferences.Name = "buttonShowPreferences";
			this.buttonShowPreferences.Size = new System.Drawing.Size(25, 25);
			this.buttonShowPreferences.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowPreferences.TabIndex = 7;
			this.toolTip.SetToolTip(this.buttonShowPreferences, "Show application preferences");
			this.buttonShowPreferences.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// buttonShowLog
			// 
			this.buttonShowLog.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowLog.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowLog.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowLog.Image")));
			this.buttonShowLog.Location = new System.Drawing.Point(6, 177);
			this.buttonShowLog.Name = "buttonShowLog";
			this.buttonShowLog.Size = new System.Drawing.Size(25, 27);
			this.buttonShowLog.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowLog.TabIndex = 6;
			this.toolTip.SetToolTip(this.buttonShowLog, "Show format log");
			this.buttonShowLog.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// buttonShowConfiguration
			// 
			this.buttonShowConfiguration.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowConfiguration.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowConfiguration.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowConfiguration.Image")));
			this.buttonShowConfiguration.Location = new System.Drawing.Point(6, 16);
			this.buttonShowConfiguration.Name = "buttonShowConfiguration";
			this.buttonShowConfiguration.Size = new System.Drawing.Size(25, 25);
			this.buttonShowConfiguration.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowConfiguration.TabIndex = 6;
			this.toolTip.SetToolTip(this.buttonShowConfiguration, "Show formatter configuration");
			this.buttonShowConfiguration.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// buttonShowEncryptionSettings
			// 
			this.buttonShowEncryptionSettings.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowEncryptionSettings.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowEncryptionSettings.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowEncryptionSettings.Image")));
			this.buttonShowEncryptionSettings.Location = new System.Drawing.Point(6, 78);
			this.buttonShowEncryptionSettings.Name = "buttonShowEncryptionSettings";
			this.buttonShowEncryptionSettings.Size = new System.Drawing.Size(25, 27);
			this.buttonShowEncryptionSettings.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowEncryptionSettings.TabIndex = 8;
			this.toolTip.SetToolTip(this.buttonShowEncryptionSettings, "Show encryption settings");
			this.buttonShowEncryptionSettings.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// buttonShowDigitalSignatures
			// 
			this.buttonShowDigitalSignatures.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowDigitalSignatures.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowDigitalSignatures.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowDigitalSignatures.Image")));
			this.buttonShowDigitalSignatures.Location = new System.Drawing.Point(6, 111);
			this.buttonShowDigitalSignatures.Name = "buttonShowDigitalSignatures";
			this.buttonShowDigitalSignatures.Size = new System.Drawing.Size(25, 27);
			this.buttonShowDigitalSignatures.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowDigitalSignatures.TabIndex = 9;
			this.toolTip.SetToolTip(this.buttonShowDigitalSignatures, "Show digital signature settings");
			this.buttonShowDigitalSignatures.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// buttonShowPDFOutputSettings
			// 
			this.buttonShowPDFOutputSettings.BackColor = System.Drawing.SystemColors.Control;
			this.buttonShowPDFOutputSettings.Behavior = Ui.Rendering.ButtonType.Themed;
			this.buttonShowPDFOutputSettings.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowPDFOutputSettings.Image")));
			this.buttonShowPDFOutputSettings.Location = new System.Drawing.Point(6, 144);
			this.buttonShowPDFOutputSettings.Name = "buttonShowPDFOutputSettings";
			this.buttonShowPDFOutputSettings.Size = new System.Drawing.Size(25, 27);
			this.buttonShowPDFOutputSettings.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonShowPDFOutputSettings.TabIndex = 6;
			this.toolTip.SetToolTip(this.buttonShowPDFOutputSettings, "Show PDF output settings");
			this.buttonShowPDFOutputSettings.Click += new System.EventHandler(this.ToolButton_Click);
			// 
			// splitContainerMainSplit
			// 
			this.splitContainerMainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMainSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerMainSplit.IsSplitterFixed = true;
			this.splitContainerMainSplit.Location = new System.Drawing.Point(0, 24);
			this.splitContainerMainSplit.Name = "splitContainerMainSplit";
			this.splitContainerMainSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerMainSplit.Panel1.Controls.Add(this.panelControl);
			this.splitContainerMainSplit.Panel1MinSize = 0;
			this.splitContainerMainSplit.Panel2.Controls.Add(this.panelContainer);
			this.splitContainerMainSplit.Panel2.Controls.Add(this.groupBoxToolBox);
			this.splitContainerMainSplit.Panel2.Padding = new System.Windows.Forms.Padding(10, 0, 10, 4);
			this.splitContainerMainSplit.Panel2MinSize = 0;
			this.splitContainerMainSplit.Size = new System.Drawing.Size(597, 335);
			this.splitContainerMainSplit.SplitterDistance = 118;
			this.splitContainerMainSplit.SplitterWidth = 1;
			this.splitContainerMainSplit.TabIndex = 11;
			// 
			// panelControl
			// 
			this.panelControl.Controls.Add(this.panelNotifierContainer);
			this.panelControl.Controls.Add(this.checkBoxOpenInAssociatedApplication);
			this.panelControl.Controls.Add(this.buttonExpandCollapse);
			this.panelControl.Controls.Add(this.buttonPreview);
			this.panelControl.Controls.Add(this.buttonFormat);
			this.panelControl.Controls.Add(this.groupBoxOptions);
			this.panelControl.Controls.Add(this.groupBoxDocument);
			this.panelControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControl.Location = new System.Drawing.Point(0, 0);
			this.panelControl.Name = "pControl";
			this.panelControl.Size = new System.Drawing.Size(597, 118);
			this.panelControl.TabIndex = 6;
			// 
			// buttonExpandCollapse
			// 
			this.buttonExpandCollapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonExpandCollapse.BackColor = System.Drawing.SystemColors.Control;
			this.buttonExpandCollapse.Image = ((System.Drawing.Image)(resources.GetObject("buttonExpandCollapse.Image")));
			this.buttonExpandCollapse.Location = new System.Drawing.Point(395, 90);
			this.buttonExpandCollapse.Name = "buttonExpandCollapse";
			this.buttonExpandCollapse.Size = new System.Drawing.Size(21, 23);
			this.buttonExpandCollapse.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonExpandCollapse.TabIndex = 5;
			this.buttonExpandCollapse.Click += new System.EventHandler(this.buttonExpandCollapse_Click);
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
			// panelContainer
			// 
			this.panelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
			this.groupBoxToolBox.Resize += new System.EventHandler(this.groupBoxToolBox_Resize);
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
			// panelNotifierContainer
			// 
			this.panelNotifierContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.panelNotifierContainer.Location = new System.Drawing.Point(192, 91);
			this.panelNotifierContainer.Name = "panelNotifierContainer";
			this.panelNotifierContainer.Size = new System.Drawing.Size(191, 24);
			this.panelNotifierContainer.TabIndex = 7;
			// 
			// comboBoxBackground
			// 
			this.comboBoxBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
			this.toolTip.SetToolTip(this.comboBoxBackground, "Type an URI path to background document");
			this.comboBoxBackground.SelectionChangeCommitted += new System.EventHandler(this.PathComboBox_SelectionChangeCommitted);
			this.comboBoxBackground.DropDown += new System.EventHandler(this.PathComboBox_DropDown);
			this.comboBoxBackground.TextChanged += new System.EventHandler(this.PathComboBox_TextChanged);
			// 
			// comboBoxStylesheet
			// 
			this.comboBoxStylesheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxStylesheet.BackColor = System.Drawing.Color.LightGray;
			this.comboBoxStylesheet.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxStylesheet.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxStylesheet.FormattingEnabled = true;
			this.comboBoxStylesheet.Location = new System.Drawing.Point(5, 49);
			this.comboBoxStylesheet.Name = "comboBoxStylesheet";
			this.comboBoxStylesheet.Size = new System.Drawing.Size(335, 21);
			this.comboBoxStylesheet.TabIndex = 4;
			this.comboBoxStylesheet.Text = "Stylesheet";
			this.toolTip.SetToolTip(this.comboBoxStylesheet, "Type an URI path to stylesheet");
			this.comboBoxStylesheet.SelectionChangeCommitted += new System.EventHandler(this.PathComboBox_SelectionChangeCommitted);
			this.comboBoxStylesheet.DropDown += new System.EventHandler(this.PathComboBox_DropDown);
			this.comboBoxStylesheet.TextChanged += new System.EventHandler(this.PathComboBox_TextChanged);
			// 
			// comboBoxDocument
			// 
			this.comboBoxDocument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDocument.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxDocument.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxDocument.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboBoxDocument.FormattingEnabled = true;
			this.comboBoxDocument.Location = new System.Drawing.Point(5, 19);
			this.comboBoxDocument.Name = "comboBoxDocument";
			this.comboBoxDocument.Size = new System.Drawing.Size(335, 21);
			this.comboBoxDocument.TabIndex = 3;
			this.toolTip.SetToolTip(this.comboBoxDocument, "Type an URI path to document");
			this.comboBoxDocument.SelectionChangeCommitted += new System.EventHandler(this.PathComboBox_SelectionChangeCommitted);
			this.comboBoxDocument.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
			this.comboBoxDocument.DropDown += new System.EventHandler(this.PathComboBox_DropDown);
			this.comboBoxDocument.TextChanged += new System.EventHandler(this.PathComboBox_TextChanged);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(597, 381);
			this.Controls.Add(this.splitContainerMainSplit);
			this.Controls.Add(this.menuStrip);
			this.Controls.Add(this.panelStatus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip;
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 36);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Xml2PDF Workstation 2009";
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.splitContainerMainSplit.Panel1.ResumeLayout(false);
			this.splitContainerMainSplit.Panel2.ResumeLayout(false);
			this.splitContainerMainSplit.ResumeLayout(false);
			this.panelControl.ResumeLayout(false);
			this.panelControl.PerformLayout();
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBoxDocument.ResumeLayout(false);
			this.groupBoxToolBox.ResumeLayout(false);
			this.panelStatus.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
