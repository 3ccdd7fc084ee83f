/*
 * Hosts the main window that takes a document, an optional stylesheet and an optional background,
 * formats or previews them, and shows the outcome in a status line, a log view and a set of
 * settings panels. The constructor builds the designer controls and the settings controls, wires
 * their change events, sets the collapsible lower panel, installs the combo-box validators, fills
 * the lookup tables that route each sender to its target, loads the input formats and recent
 * lists, and then shows the configuration panel. Path combo boxes push their text into
 * ReportService through CollectURI. Format and preview read ReportService, call Format, register
 * the result with DocumentTracker and then refresh the status line, the toolbox buttons and the
 * command enablement from DocumentTracker.Current and the notifier. Most handlers share the
 * hasWarnings, hasErrors, togglingPanel and toolboxHeight fields and the single control shown in
 * panelContainer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Dalronia.Xml2PDF.Workstation.Utils;
using Dalronia.Xml2PDF.Workstation.Properties;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;
using Dalronia.Xml2PDF.Workstation.Controls;
using Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement;
using Dalronia.Xml2PDF.Workstation.Forms;
using Dalronia.Publisher;
using Ui.Controls;

namespace Dalronia.Xml2PDF.Workstation
{
    internal partial class MainForm : Form
    {
        #region Constructor
        public MainForm()
        {
            // Creates every control and field that the later steps look up, so it has to run
            // first.
            InitializeComponent();
            InitColors();
            // Has to come before InitEventHandlers, PrepareExpanded and InitMappings. Those read
            // notificationPanel, configurationPanel.MinimumSize and the settings controls, which
            // would still be null before this call.
            InitConfigControls();
            InitEventHandlers();
            // Runs after InitConfigControls because expanding the panel reads
            // configurationPanel.MinimumSize. It has to run before anything else sets the form
            // height.
            PrepareExpanded();
            InitComboBoxes();
            InitMappings();
            // Selecting the first format raises OnDocumentTypeChanged, which needs
            // notificationPanel. That field already exists at this point.
            InitSupportedDocumentFormat();
            PopulateRecentItems();
            // Goes through the normal click path so that the panel contents, the status and the
            // pushed state of the buttons all match. It depends on InitMappings having filled
            // toolboxControls.
            OnToolboxButtonClick(buttonShowConfiguration, EventArgs.Empty);
        }
        #endregion

        #region Member variables
        /// <summary>
        /// Maps each browse button and each File &gt; Open item to the kind of open dialog it
        /// shows. OnBrowseItemClick ignores any sender that is not a key here.
        /// </summary>
        Dictionary<object, FileDialogs.OpenPurpose> openPurposes = new Dictionary<object, FileDialogs.OpenPurpose>();
        /// <summary>
        /// Maps the same senders to the combo box that receives the chosen path. Every key of
        /// openPurposes needs an entry here, or SetComboBoxUri fails on lookup.
        /// </summary>
        Dictionary<object, PathComboBox> targetComboBoxes = new Dictionary<object, PathComboBox>();
        /// <summary>
        /// Keyed by the parent Recent submenu. A clicked recent entry finds its combo box through
        /// its OwnerItem.
        /// </summary>
        Dictionary<ToolStripItem, PathComboBox> recentMenuComboBoxes = new Dictionary<ToolStripItem, PathComboBox>();
        /// <summary>
        /// Tells OnRecentItemDropDown which recent list to reload for the combo box that is
        /// opening.
        /// </summary>
        Dictionary<ComboBox, SettingsHelper.RecentListKind> recentListKinds = new Dictionary<ComboBox, SettingsHelper.RecentListKind>();
        /// <summary>
        /// The configuration and preferences buttons both map to the same configurationPanel. Only
        /// configurationPanel.Scope tells the two views apart.
        /// </summary>
        Dictionary<BrowseButton, Control> toolboxControls = new Dictionary<BrowseButton, Control>();
        /// <summary>
        /// Help menu items mapped to the web pages that the help link handler opens.
        /// </summary>
        Dictionary<ToolStripItem, string> webLinks = new Dictionary<ToolStripItem, string>();
        /// <summary>
        /// Edit menu items mapped to the toolbox button whose panel they show.
        /// </summary>
        Dictionary<ToolStripItem, BrowseButton> menuToolboxButtons = new Dictionary<ToolStripItem, BrowseButton>();

        // Private variables
        private ToolStripMenuItem[] recentMenuItems;
        /// <summary>
        /// Every entry must be a key of toolboxControls, because the appearance refresh looks each
        /// one up.
        /// </summary>
        private BrowseButton[] toolboxButtons;
        /// <summary>
        /// Recreated in OnPreviewMenuClick once the user has closed it and it is disposed.
        /// </summary>
        private PreviewForm previewForm;
        /// <summary>
        /// Height of the lower panel. ToggleExpanded adds it to the form height on expand and
        /// subtracts it on collapse.
        /// </summary>
        private int toolboxHeight;
        /// <summary>
        /// Created when the field is initialized, so it already exists when InitMappings maps
        /// buttonShowLog to it.
        /// </summary>
        private LogTreeView logTreeView = new LogTreeView();
        private bool configurationChanged = true;
        /// <summary>
        /// True only while ToggleExpanded flips the split, so that OnGroupBoxToolBoxResize does not
        /// record that transient height as toolboxHeight.
        /// </summary>
        private bool togglingPanel;
        private ConfigurationPanel configurationPanel;
        private EncryptionConfigurationControl encryptionControl;
        private DigitalSignatureConfigurationControl signatureControl;
        private PdfOutputConfigurationControl pdfOutputControl;      // PDF output settings control
        private NotificationPanel notificationPanel;        // Notifier control
        /// <summary>
        /// Compared with ReportService.TemplatePath to decide whether the stylesheet reuse notice
        /// is shown. Only OnFormatClick updates it; preview does not.
        /// </summary>
        private string lastStylesheet = string.Empty; // stylesheet used by the last format

        // Colors for status control
        private Color normalColor;
        private Color warningColor;
        private Color warningHoverColor;
        private Color errorColor;
        private Color errorHoverColor;

        // Status flags
        private bool hasWarnings;
        /// <summary>
        /// These two flags drive the status background and the log button icon. SetStatusState
        /// raises them only while the log is not on screen, and showing the log clears both.
        /// </summary>
        private bool hasErrors;
        /// <summary>
        /// Limits the focus move in OnMainFormActivated to the first activation of the window.
        /// </summary>
        private bool activated;
        #endregion

        #region Init methods

        /// <summary>
        /// Leaves the form at a fixed collapsed height first, then expands it again if the saved
        /// state says it was expanded. The result is the same starting height whichever state was
        /// saved.
        /// </summary>
        private void PrepareExpanded()
        {
            toolboxHeight = groupBoxToolBox.Height;
            // Read before any toggle, because ToggleExpanded writes PanelCollapsed back to the
            // settings and would overwrite the saved value.
            bool panelCollapsed = AppSettings.Default.PanelCollapsed;
            // Makes the fixed upper pane exactly as tall as the control strip, which is 118 in the
            // designer.
            splitContainerMainSplit.SplitterDistance = pControl.Height;
            // The designer leaves Panel2 expanded, so this call collapses it and shrinks Height by
            // toolboxHeight. Passing false leaves the size limits alone.
            ToggleExpanded(false);
            // Pins both the minimum and the maximum height to the collapsed height. The user can
            // then change only the width while collapsed.
            MinimumSize = new Size(MinimumSize.Width, Height);
            MaximumSize = new Size(int.MaxValue, MinimumSize.Height);
            if (!panelCollapsed)
                ToggleExpanded(true);
        }

        /// <summary>
        /// Lists the engine's input formats by display name, in the order the engine returns them.
        /// OnDocumentTypeChanged later maps the selected name back with GetInputFormatByName.
        /// </summary>
        private void InitSupportedDocumentFormat()
        {
            List<LegacyFormat> formats = APEngine.GetInputFormats();
            for (int i = 0; i < formats.Count; i++)
                comboBoxDocumentType.Items.Add(APEngine.GetInputFormatName(formats[i]));
            // With no formats the list keeps no selection, and no type-changed event fires.
            if (comboBoxDocumentType.Items.Count > 0)
                comboBoxDocumentType.SelectedIndex = 0;
        }

        /// <summary>
        /// Prepares the status label colors. The warning and error colors are used at rest and the
        /// matching hover colors while the pointer is over the label.
        /// </summary>
        private void InitColors()
        {
            normalColor = Color.FromKnownColor(KnownColor.Control);
            // The resting colors use the same RGB as their hover variants with alpha 150 of 255,
            // so they appear as a lighter, partly transparent version of the hover color.
            warningColor = Color.FromArgb(150, 254, 255, 130);
            warningHoverColor = Color.FromArgb(254, 255, 130);
            errorColor = Color.FromArgb(150, 255, 139, 139);
            errorHoverColor = Color.FromArgb(255, 139, 139);
        }

        /// <summary>
        /// Fills the routing tables. Each browse button and its File menu twin map to the same
        /// combo box and dialog purpose, so both paths go through the same handlers.
        /// </summary>
        private void InitMappings()
        {
            // The combo boxes must exist here; they come from InitializeComponent.
            targetComboBoxes[buttonBrowseDocument] = comboBoxDocument;
            targetComboBoxes[menuItemFileOpenDocument] = comboBoxDocument;
            targetComboBoxes[buttonBrowseStylesheet] = comboBoxStylesheet;
            targetComboBoxes[menuItemFileOpenStylesheet] = comboBoxStylesheet;
            targetComboBoxes[buttonBrowseBackground] = comboBoxBackground;
            targetComboBoxes[menuItemFileOpenBackground] = comboBoxBackground;

            // The File > Recent Backgrounds submenu feeds the background combo box, and the same
            // pairing holds for documents and stylesheets.
            recentMenuComboBoxes[menuItemFileRecentBackgrounds] = comboBoxBackground;
            recentMenuComboBoxes[menuItemFileRecentDocuments] = comboBoxDocument;
            recentMenuComboBoxes[menuItemFileRecentStylesheets] = comboBoxStylesheet;

            // The background list corresponds to ReportService.StylePath and the stylesheet list
            // to ReportService.TemplatePath, as CollectURI and the recent-item updates show.
            recentListKinds[comboBoxBackground] = SettingsHelper.RecentListKind.Background;
            recentListKinds[comboBoxDocument] = SettingsHelper.RecentListKind.Document;
            recentListKinds[comboBoxStylesheet] = SettingsHelper.RecentListKind.Stylesheet;

            // The panels were built in InitConfigControls. If this ran earlier, these values would
            // be null and panelContainer would receive null.
            toolboxControls[buttonShowLog] = logTreeView;
            // Sharing one panel between two buttons is why OnToolboxButtonClick also checks Scope
            // and not just whether the panel is present.
            toolboxControls[buttonShowConfiguration] = configurationPanel;
            toolboxControls[buttonShowPreferences] = configurationPanel;
            toolboxControls[buttonShowEncryptionSettings] = encryptionControl;
            toolboxControls[buttonShowDigitalSignatures] = signatureControl;
            toolboxControls[buttonShowPDFOutputSettings] = pdfOutputControl;

            // These targets are passed straight to Process.Start, so the shell opens them with the
            // default browser.
            webLinks[menuItemHelpDalroniaOnline] = "http://www.vendor.example";
            webLinks[menuItemHelpDalroniaSupport] = "http://www.vendor.example/support/index.htm";
            webLinks[menuItemHelpMoreDalroniaProducts] = "http://www.vendor.example/products/index.htm";
            webLinks[menuItemHelpDalroniaXML2PDFFormattingEngine] = "http://www.vendor.example/products/XML2PDF_Formatting_Engine/index.htm";

            // Used by OnMenuItemClickForToolItems. Every Edit menu item wired to that handler
            // needs an entry here.
            menuToolboxButtons[menuItemEditConfiguration] = buttonShowConfiguration;
            menuToolboxButtons[menuItemEditPreferences] = buttonShowPreferences;
            menuToolboxButtons[menuItemEditEncryptionSettings] = buttonShowEncryptionSettings;
            menuToolboxButtons[menuItemEditDigitalSignatures] = buttonShowDigitalSignatures;
            menuToolboxButtons[menuItemEditPDFOutputSettings] = buttonShowPDFOutputSettings;

            // The document, stylesheet and background purposes choose the file filter of the open
            // dialog.
            openPurposes[buttonBrowseDocument] = FileDialogs.OpenPurpose.SourceDocument;
            openPurposes[buttonBrowseStylesheet] = FileDialogs.OpenPurpose.SourceStylesheet;
            openPurposes[buttonBrowseBackground] = FileDialogs.OpenPurpose.BackgroundDocument;
            openPurposes[menuItemFileOpenDocument] = FileDialogs.OpenPurpose.SourceDocument;
            openPurposes[menuItemFileOpenBackground] = FileDialogs.OpenPurpose.BackgroundDocument;
            openPurposes[menuItemFileOpenStylesheet] = FileDialogs.OpenPurpose.SourceStylesheet;
        }

        // Initialize right-docked controls
        private void InitConfigControls()
        {
            // Built once here, and built again in OnPreviewMenuClick if the user has closed it.
            previewForm = new PreviewForm(ProductName);
            configurationPanel = new ConfigurationPanel();
            configurationPanel.Dock = DockStyle.Fill;
            // The encryption, signature, PDF output and notification controls are each built from
            // the formatter configuration that configurationPanel returns. Their edits are pushed
            // back through configurationPanel.UpdateConfiguration.
            encryptionControl = new EncryptionConfigurationControl((PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig));
            encryptionControl.Dock = DockStyle.Fill;
            signatureControl = new DigitalSignatureConfigurationControl((PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig));
            signatureControl.Dock = DockStyle.Fill;
            pdfOutputControl = new PdfOutputConfigurationControl((PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig));
            pdfOutputControl.Dock = DockStyle.Fill;
            notificationPanel = new NotificationPanel((PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig));
            notificationPanel.Dock = DockStyle.Fill;
            // The notifier sits in the top strip next to the Format and Preview buttons, not in
            // the switchable lower panel.
            panelNotifierContainer.Controls.Add(notificationPanel);
            logTreeView.Dock = DockStyle.Fill;

            // Used only to attach click handlers to the entries of these three submenus after each
            // refill.
            recentMenuItems = new ToolStripMenuItem[] { menuItemFileRecentBackgrounds, menuItemFileRecentDocuments, menuItemFileRecentStylesheets };
            toolboxButtons = new BrowseButton[] { buttonShowConfiguration, buttonShowLog, buttonShowPreferences, buttonShowEncryptionSettings, buttonShowDigitalSignatures, buttonShowPDFOutputSettings };

            // Restores the saved choice before InitEventHandlers attaches the handler that writes
            // it back, so this assignment does not trigger a save.
            checkBoxOpenInAssociatedApplication.Checked = SettingsHelper.OpenInAssociatedApplication;
            // Hides Format Multiple Documents; the merge item stays reachable from the Tools menu.
            menuItemToolsFormatMultipleDocuments.Visible = false;
        }

        private void InitEventHandlers()
        {
            // Whenever the notifier's message set changes, Format and Preview are enabled or
            // disabled again from CanFormat and CanPreview.
            notificationPanel.Notifier.MessagesChanged += new EventHandler(delegate { UpdateMenuItemsEnablement(); });

            // A change made in the main configuration panel reloads the three dependent settings
            // controls so they show it, re-runs the notifier checks and refreshes enablement.
            configurationPanel.ConfigurationChanged += new EventHandler(delegate
                {
                    configurationChanged = true;
                    encryptionControl.LoadSettings();
                    signatureControl.LoadSettings();
                    pdfOutputControl.LoadSettings();
                    notificationPanel.Notifier.CheckMessages();
                    UpdateMenuItemsEnablement();
                });

            // Changes in a dependent control travel the other way: they are written into
            // configurationPanel, and then the notifier checks run again.
            encryptionControl.SettingsChanged += new EventHandler(delegate
                {
                    configurationPanel.UpdateConfiguration();
                    notificationPanel.Notifier.CheckMessages();
                });

            pdfOutputControl.SettingsChanged += new EventHandler(delegate
                {
                    configurationPanel.UpdateConfiguration();
                    notificationPanel.Notifier.CheckMessages();
                });

            signatureControl.SettingsChanged += new EventHandler(delegate
                {
                    configurationPanel.UpdateConfiguration();
                    notificationPanel.Notifier.CheckMessages();
                });

            checkBoxOpenInAssociatedApplication.CheckedChanged += new EventHandler(delegate
                {
                    // Persists the checkbox at once. OpenResultInAssociatedApplication reads the
                    // checkbox itself, not the stored setting.
                    SettingsHelper.OpenInAssociatedApplication = checkBoxOpenInAssociatedApplication.Checked;
                });
        }

        /// <summary>
        /// Gives each path combo box its placeholder text, a validator used to check the typed URI,
        /// and a formatter that turns a stored path into its display name.
        /// </summary>
        private void InitComboBoxes()
        {
            comboBoxDocument.ThemeColors.DefaultText = "Document";
            // Only the document combo box gets an explicit disabled color.
            comboBoxDocument.ThemeColors.ColorCDisabled = Color.FromKnownColor(KnownColor.Control);
            // Document and background share DocumentTypeChecker, so a background is accepted under
            // the same rules as a document.
            comboBoxDocument.ThemeColors.Validator = DocumentTypeChecker;
            comboBoxDocument.ThemeColors.Formatter = SettingsHelper.ToDisplayName;

            comboBoxBackground.ThemeColors.DefaultText = "Background";
            comboBoxBackground.ThemeColors.Validator = DocumentTypeChecker;
            comboBoxBackground.ThemeColors.Formatter = SettingsHelper.ToDisplayName;

            comboBoxStylesheet.ThemeColors.DefaultText = "Stylesheet";
            comboBoxStylesheet.ThemeColors.Validator = StylesheetTypeChecker;
            comboBoxStylesheet.ThemeColors.Formatter = SettingsHelper.ToDisplayName;
        }
        #endregion

        #region Event Handlers
        // Toggle expanded/collapsed state and handle click event
        private void OnToggleExpandClick(object sender, EventArgs e)
        {
            // Toggling changes Height and the size limits, so the expand/collapse button does
            // nothing while the window is maximized.
            if (WindowState != FormWindowState.Maximized)
                ToggleExpanded(true);
        }

        // Exit menu item
        private void OnExitClick(object sender, EventArgs e)
        {
            Close();
        }

        // Activates the app and sets focus on the browse button
        private void OnMainFormActivated(object sender, EventArgs e)
        {
            // Only the first activation moves focus to the document browse button; later
            // activations keep the user's focus.
            if (activated)
                return;
            buttonBrowseDocument.Focus();
            activated = true;
        }

        // About dialog
        private void OnAboutClick(object sender, EventArgs e)
        {
            object[] attributes = System.Reflection.Assembly.GetAssembly(typeof(APEngine)).GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
            System.Reflection.AssemblyFileVersionAttribute assemblyFileVersion = attributes == null || attributes.Length == 0 ? null : attributes[0] as System.Reflection.AssemblyFileVersionAttribute;
            string version = assemblyFileVersion == null ? string.Empty : assemblyFileVersion.Version;
            object[] copyrightAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            System.Reflection.AssemblyCopyrightAttribute copyrightAttribute = copyrightAttributes == null || copyrightAttributes.Length == 0 ? null : copyrightAttributes[0] as System.Reflection.AssemblyCopyrightAttribute;
            Dalronia.AboutBox.AboutBox2 aboutDlg = new Dalronia.AboutBox.AboutBox2
                (
                    ProductName + " " + version,
                    copyrightAttribute == null ? string.Empty : copyrightAttribute.Copyright,
                    string.Empty,
                    "http://www.vendor.example",
                    "This application is protected by US and international laws"
                );
            // Centered on this window and modal to it.
            aboutDlg.StartPosition = FormStartPosition.CenterParent;
            aboutDlg.ShowDialog(this);
        }

        // Simulates "Format" button click when user hits Enter
        private void OnMainFormKeyUp(object sender, KeyEventArgs e)
        {
            // Reached from key-up on the form and on the document combo box. Return starts
            // formatting only when Format is enabled; the sender is passed as null because
            // OnFormatClick does not read it.
            if (e.KeyCode == Keys.Return && buttonFormat.Enabled)
                OnFormatClick(null, EventArgs.Empty);
        }

        // Remember height 
        private void OnGroupBoxToolBoxResize(object sender, EventArgs e)
        {
            // Height changes caused by ToggleExpanded are skipped, so toolboxHeight records only
            // resizes the user makes while the panel is open.
            if (togglingPanel)
                return;
            toolboxHeight = groupBoxToolBox.Height;
        }

        // Handle click for toolbox buttons
        private void OnToolboxButtonClick(object sender, EventArgs e)
        {
            // Only BrowseButton senders are handled. Menu items reach this method through
            // OnMenuItemClickForToolItems, which passes the mapped button.
            BrowseButton button = sender as BrowseButton;
            if (button == null)
                return;
            if (button == buttonShowLog)
            {
                // Clicking the log button while the log is shown does nothing. Opening the log
                // clears both status flags because the user is now seeing the details.
                if (panelContainer.Contains(logTreeView))
                    return;
                hasWarnings = hasErrors = false;
            }
            else if (button == buttonShowConfiguration)
            {
                // The configuration panel may already be on screen showing preferences. In that
                // case only Scope changes, and the panel is still cleared and added again below.
                if (panelContainer.Contains(configurationPanel) && configurationPanel.Scope == ConfigScope.FormatterConfig)
                    return;
                configurationPanel.Scope = ConfigScope.FormatterConfig;
            }
            else if (button == buttonShowPreferences)
            {
                if (panelContainer.Contains(configurationPanel) && configurationPanel.Scope == ConfigScope.ApplicationConfig)
                    return;
                configurationPanel.Scope = ConfigScope.ApplicationConfig;
            }
            // panelContainer holds exactly one control at a time; the previous one is detached,
            // not disposed.
            panelContainer.Controls.Clear();
            panelContainer.Controls.Add(toolboxControls[button]);
            // Refreshed after the swap because the flags, the status text and the button states
            // depend on whether the log is now visible.
            UpdateStatus();
            UpdateChildControlsAppearance();
        }

        // Update toolbutton state in menu click
        private void OnMenuItemClickForToolItems(object sender, EventArgs e)
        {
            // Every Edit menu item is mapped to a toolbox button. The button click alone does not
            // expand a collapsed panel, so the next line does.
            OnToolboxButtonClick(menuToolboxButtons[sender as ToolStripItem], EventArgs.Empty);

            if (splitContainerMainSplit.Panel2Collapsed)
                ToggleExpanded(true);
        }

        // Merge / format multiple documents dialog
        private void OnFormatMultipleMenuItemsClick(object sender, EventArgs e)
        {
            // The same dialog serves both Tools items. The last argument is true only for Merge
            // Documents, which tells the dialog which mode to use.
            new MergeFilesDialog((PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig), (ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig), sender == menuItemToolsMergeDocuments).ShowDialog(this);
        }

        #region Log window showing code
        /// <summary>
        /// Does nothing until a document has been tracked, because until then the status line has
        /// no details to open.
        /// </summary>
        private void OnStatusLabelClick(object sender, EventArgs e)
        {
            if (DocumentTracker.Current == null)
                return;
            // This condition reduces to: the panel is collapsed, or it is open but shows a control
            // other than the log. In both cases the log is brought into view.
            if (splitContainerMainSplit.Panel2Collapsed || !splitContainerMainSplit.Panel2Collapsed && !panelContainer.Contains(logTreeView))
            {
                if (splitContainerMainSplit.Panel2Collapsed)
                    ToggleExpanded(true);
                OnToolboxButtonClick(buttonShowLog, null);
                // The log is now visible, so the hand cursor that offered the click is replaced.
                labelStatus.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shows the hand cursor and the hover color only when clicking would reveal the log. If
        /// the log is already on screen, the label behaves as plain text.
        /// </summary>
        private void OnStatusLabelMouseEnter(object sender, EventArgs e)
        {
            if (DocumentTracker.Current == null)
                return;
            if (panelContainer.Contains(logTreeView) && !splitContainerMainSplit.Panel2Collapsed)
            {
                labelStatus.Cursor = Cursors.Arrow;
                return;
            }
            labelStatus.Cursor = Cursors.Hand;

            // Warnings are checked before errors. SetStatusState never sets both flags at once, so
            // the order only matters if another path changes them.
            if (hasWarnings)
                labelStatus.BackColor = warningHoverColor;
            else if (hasErrors)
                labelStatus.BackColor = errorHoverColor;
            else
                labelStatus.BackColor = normalColor;
        }

        /// <summary>
        /// Restores the resting color for the current flags, mirroring the precedence used on
        /// hover.
        /// </summary>
        private void OnStatusLabelMouseLeave(object sender, EventArgs e)
        {
            if (DocumentTracker.Current == null)
                return;
            if (hasWarnings)
                labelStatus.BackColor = warningColor;
            else if (hasErrors)
                labelStatus.BackColor = errorColor;
            else
                labelStatus.BackColor = normalColor;
        }
        #endregion

        #region File menu
        private void OnDocumentTypeChanged(object sender, EventArgs e)
        {
            // Lets the user override the detected input format; the chosen name is mapped back to
            // a format value.
            ReportService.DocumentSource = APEngine.GetInputFormatByName(comboBoxDocumentType.Text);
            UpdateMenuItemsEnablement();
        }

        /// <summary>
        /// Previews a PDF of the current inputs. It reformats only when the tracked result is
        /// missing, failed, built from different inputs, or older than the document file; otherwise
        /// it reuses that result.
        /// </summary>
        private void OnPreviewMenuClick(object sender, EventArgs e)
        {
            ReportService.Document = comboBoxDocument.ThemeColors.Text;
            ReportService.DocumentSource = APEngine.GetInputFormatByName(comboBoxDocumentType.Text);
            ReportService.Settings = (PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig);

            // For example, the same document, stylesheet and background with an unchanged file
            // time reuse the tracked result. Editing the document on disk changes LastWriteTime,
            // which forces a new format.
            if (DocumentTracker.Current == null || !DocumentTracker.Current.IsTrackable || DocumentTracker.Current.Path != ReportService.Document ||
                DocumentTracker.Current.OutputPath != ReportService.TemplatePath || DocumentTracker.Current.ReportPath != ReportService.StylePath || (File.Exists(DocumentTracker.Current.Path) && DocumentTracker.Current.LastWriteTime != File.GetLastWriteTime(ReportService.Document)))
            {
                // This overload takes no output path; the result is kept by DocumentTracker for
                // the viewer.
                PublishOperation fpd = Format(OutputFormat.PDF, (ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig));
                // A null result means Format caught an IOException and already showed it in the
                // log, so preview stops here.
                if (fpd == null)
                    return;
                DocumentTracker.TrackedDocument descriptor = new DocumentTracker.TrackedDocument(string.Empty, fpd.Engine, OutputFormat.PDF, fpd.Log, ReportService.Document, ReportService.TemplatePath, ReportService.StylePath, fpd.Elapsed);
                DocumentTracker.Track(descriptor);
                // Tracked before the count is raised, the same order OnFormatClick uses.
                descriptor.RefCount++;
            }

            if (DocumentTracker.Current != null && DocumentTracker.Current.IsTrackable)
            {
                // Closing the preview window disposes it, so a fresh one is created before
                // showing.
                if (previewForm.IsDisposed)
                    previewForm = new PreviewForm(ProductName);
                // The viewer title is the document's base name plus the PDF output format name.
                string path = Path.GetFileNameWithoutExtension(DocumentTracker.Current.Path) + "." + APEngine.GetOutputFormatName(OutputFormat.PDF);

                // A failure while loading the document into the viewer is reported, and the window
                // is still shown.
                try
                {
                    previewForm.ShowDocument(DocumentTracker.Current, path);
                }
                catch
                {
                    MessageBox.Show("Sorry, but there was an error while trying to preview recent formatted document", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                previewForm.Show();
                previewForm.Focus();

                // Only inputs that are valid and non-empty go into the recent lists. StylePath
                // feeds the background list and TemplatePath feeds the stylesheet list.
                if (ReportService.HasValidStyle && ReportService.StylePath != string.Empty)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Background, ReportService.StylePath);

                if (ReportService.HasValidDocument)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Document, ReportService.Document);

                if (ReportService.HasValidTemplate && ReportService.TemplatePath != string.Empty)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Stylesheet, ReportService.TemplatePath);
            }

            // Run even when nothing was reformatted, so the recent lists, status and enablement
            // always reflect the latest tracked result.
            configurationChanged = false;
            PopulateRecentItems();
            UpdateStatus();
            UpdateChildControlsAppearance();
            UpdateMenuItemsEnablement();
        }

        /// <summary>
        /// Asks for an output file, formats into it, tracks the result, and on success records the
        /// inputs as recent items and may open the output.
        /// </summary>
        private void OnFormatClick(object sender, EventArgs e)
        {
            ReportService.Document = comboBoxDocument.ThemeColors.Text;
            ReportService.DocumentSource = APEngine.GetInputFormatByName(comboBoxDocumentType.Text);
            ReportService.Settings = (PublisherConfigurationSection)configurationPanel.GetConfigurationObject(ConfigScope.FormatterConfig);
            // The suggested save name is the file's base name for a file URI. For other URIs
            // FileFilters.UriToFileName derives a name.
            Uri documentAsUri = new Uri(ReportService.Document);

            // In PDF mode the save dialog offers only PDF output; otherwise the user picks the
            // output format in the dialog.
            FileDialogs.SaveResult result = FileDialogs.ShowSaveDialog(SettingsHelper.PDFMode ? FileDialogs.SavePurpose.PdfOutput : FileDialogs.SavePurpose.FormattedOutput,
                    documentAsUri.IsFile ? Path.GetFileNameWithoutExtension(ReportService.Document) : FileFilters.UriToFileName(documentAsUri),
                    ((ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig)).SavingPolicy);

            // Cancelling the save dialog leaves every state unchanged.
            if (result.DialogResult != DialogResult.OK)
                return;
            // PDF mode forces PDF as the format passed to the engine, whatever format the dialog
            // returned.
            PublishOperation fpd = Format(result.FileName, SettingsHelper.PDFMode ? OutputFormat.PDF : result.FileFormat, (ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig));
            if (fpd == null)
                return;
            // The tracked entry is named after the chosen output file.
            // OpenResultInAssociatedApplication later starts that name.
            DocumentTracker.TrackedDocument descriptor = new DocumentTracker.TrackedDocument(result.FileName, fpd.Engine, result.FileFormat, fpd.Log, ReportService.Document, ReportService.TemplatePath, ReportService.StylePath, fpd.Elapsed);
            DocumentTracker.Track(descriptor);
            descriptor.RefCount++;

            // Recent lists and opening the output happen only when the format produced a usable
            // result.
            if (descriptor.IsTrackable)
            {
                if (ReportService.HasValidStyle && ReportService.StylePath != string.Empty)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Background, ReportService.StylePath);

                if (ReportService.HasValidDocument)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Document, ReportService.Document);

                if (ReportService.HasValidTemplate && ReportService.TemplatePath != string.Empty)
                    SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.Stylesheet, ReportService.TemplatePath);

                OpenResultInAssociatedApplication();
            }
            configurationChanged = false;
            // Recorded after every completed format, successful or not, for the stylesheet reuse
            // notice in UpdateMenuItemsEnablement.
            lastStylesheet = ReportService.TemplatePath;
            PopulateRecentItems();
            UpdateStatus();
            UpdateChildControlsAppearance();
            UpdateMenuItemsEnablement();
        }

        // open document after formatting
        private void OpenResultInAssociatedApplication()
        {
            // Starts the output file by name, so the shell opens it with whatever application is
            // associated with its extension.
            if (checkBoxOpenInAssociatedApplication.Checked && DocumentTracker.Current != null && DocumentTracker.Current.IsTrackable)
            {
                try
                {
                    System.Diagnostics.Process.Start(DocumentTracker.Current.Name);
                }
                catch
                {
                    MessageBox.Show("No application is associated with " + DocumentTracker.Current.Name, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region Tools
        /// <summary>
        /// Asks for the source XML, then the XSLT, then the output name; cancelling any dialog
        /// stops the transform. The input format is detected from the chosen source file.
        /// </summary>
        private void OnXSLTTransformClick(object sender, EventArgs e)
        {
            FileDialogs.OpenResult xmlResult = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.TransformableSource);
            if (xmlResult.DialogResult != DialogResult.OK)
                return;
            FileDialogs.OpenResult xsltResult = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.TransformStylesheet);
            if (xsltResult.DialogResult != DialogResult.OK)
                return;
            string defaultName = Path.GetFileNameWithoutExtension(xmlResult.FileName);
            FileDialogs.SaveResult outputName = FileDialogs.ShowSaveDialog(FileDialogs.SavePurpose.Transform, defaultName,
                ((ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig)).SavingPolicy);
            if (outputName.DialogResult != DialogResult.OK)
                return;
            ReportService.Transform(xmlResult.FileName, xsltResult.FileName, outputName.FileName, APEngine.DetectInputFormat(xmlResult.FileName));
        }
        #endregion

        #region Help menu
        /// <summary>
        /// Only mapped help items open a page; any other sender is ignored.
        /// </summary>
        private void OnDalroniaClick(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null || !webLinks.ContainsKey(item))
                return;
            try
            {
                // Process.Start with a web address lets the shell pick the default browser. Any
                // failure becomes a single error message.
                System.Diagnostics.Process.Start(webLinks[item]);
            }
            catch
            {
                MessageBox.Show("Error opening web page with default web browser. Either it is not present or not configured properly", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            try
            {
                // Opens the help file with its associated viewer; the path comes from
                // SettingsHelper.
                System.Diagnostics.Process.Start(SettingsHelper.HelpFilePath);
            }
            catch
            {
                MessageBox.Show("Could not open help file at " + SettingsHelper.HelpFilePath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A confirmed registration dialog hands its serial number to ConfigValidator.SavePath. The
        /// change only takes effect after a restart.
        /// </summary>
        private void OnRegisterClick(object sender, EventArgs e)
        {
            RegistrationForm registrationForm = new RegistrationForm();
            if (registrationForm.ShowDialog(this) == DialogResult.OK)
            {
                ConfigValidator.SavePath(registrationForm.SerialNumber);
                MessageBox.Show(this, Application.ProductName + " successfully licensed. Please restart the application for licensing changes to take effect.", "Successfully licensed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
        #endregion

        #region Utility Methods
        // set the title
        private void SetMainFormTitle()
        {
            // The title is the product name, with an unregistered suffix when
            // ConfigValidator.IsSupported is false.
            Text = Application.ProductName;
            if (!ConfigValidator.IsSupported)
                Text += " - UNREGISTERED";
        }

        // Enables format/preview commands and updates notifier messages
        private void UpdateMenuItemsEnablement()
        {
            // menu items
            menuItemFileFormat.Enabled = buttonFormat.Enabled = notificationPanel.Notifier.CanFormat;

            // Format and Preview enablement comes only from the notifier, which applies its own
            // checks to the current inputs and configuration.
            menuItemFilePreview.Enabled = buttonPreview.Enabled = notificationPanel.Notifier.CanPreview;

            // stylesheet reuse notifications
            foreach (var message in notificationPanel.Notifier.Messages)
            {
                // The stylesheet reuse notice shows only when the last format used a non-empty
                // stylesheet, the same stylesheet is still selected, and RememberStylesheet is
                // off.
                var n = message as Utils.Messages.StylesheetReuseMessage;
                if (n != null)
                    n.IsVisible = !string.IsNullOrEmpty(lastStylesheet) && lastStylesheet == ReportService.TemplatePath && !((ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig)).RememberStylesheet;
            }
        }

        // Update button state when clicked
        private void UpdateChildControlsAppearance()
        {
            // toolbox buttons' states
            foreach (var button in toolboxButtons)
                button.Pushed = panelContainer.Controls.Contains(toolboxControls[button]);

            // config controls' state
            if (panelContainer.Controls.Contains(configurationPanel) && configurationPanel.Scope == ConfigScope.FormatterConfig)
                buttonShowPreferences.Pushed = false;
            else if (panelContainer.Controls.Contains(configurationPanel) && configurationPanel.Scope == ConfigScope.ApplicationConfig)
                buttonShowConfiguration.Pushed = false;

            // status control

            if (hasErrors && !panelContainer.Controls.Contains(logTreeView))
                buttonShowLog.Image = ImageLoader.LoadBitmap(@"Dalronia.Xml2PDF.Workstation.Resources.log_error_19.png");
            else if (hasWarnings && !panelContainer.Controls.Contains(logTreeView))
                buttonShowLog.Image = ImageLoader.LoadBitmap(@"Dalronia.Xml2PDF.Workstation.Resources.log_warning_19.png");
            else
                buttonShowLog.Image = ImageLoader.LoadBitmap(@"Dalronia.Xml2PDF.Workstation.Resources.logs_16.png");
        }

        // update status control if a document has been formatted
        private void UpdateStatus()
        {
            // Before any format or preview there is nothing to report, so the label keeps its
            // designer text.
            if (DocumentTracker.Current == null)
                return;
            // The order matters: the background color reads the flags that SetStatusState sets
            // just before.
            SetStatusState();
            SetStatusLabelText();
            SetStatusBackgroundColor();
        }

        // Help to update status's background since it has 2 switching modes
        private void SetStatusBackgroundColor()
        {
            // The resting color for the current flags: warning, else error, else the normal
            // control color.
            if (hasWarnings)
                labelStatus.BackColor = warningColor;
            else if (hasErrors)
                labelStatus.BackColor = errorColor;
            else
                labelStatus.BackColor = normalColor;
        }

        // sets flags indicating status control info state
        private void SetStatusState()
        {
            // A failed result raises hasErrors only while the log is hidden. For example, a
            // failure with the log already open leaves both flags false and the label in the
            // normal color.
            if (DocumentTracker.Current == null || !DocumentTracker.Current.IsTrackable)
            {
                hasErrors = splitContainerMainSplit.Panel2Collapsed || !panelContainer.Contains(logTreeView);
                hasWarnings = false;
            }
            else if (DocumentTracker.Current.HasMarkup)
            {
                // Markup on a tracked result counts as warnings, again only while the log is
                // hidden.
                hasWarnings = splitContainerMainSplit.Panel2Collapsed || !panelContainer.Contains(logTreeView);
                hasErrors = false;
            }
            else
            {
                hasErrors = hasWarnings = false;
            }
        }

        // Set status text
        private void SetStatusLabelText()
        {
            // The branches are checked in order. Markup is tested before trackability, so any
            // result with markup gets the warnings text.
            if (DocumentTracker.Current == null)
            {
                labelStatus.Text = "Formatting failed because of file error.";
                labelStatus.BackColor = errorColor;
            }
            else if (DocumentTracker.Current.IsTrackable && !DocumentTracker.Current.HasMarkup)
            {
                // Seconds are printed with two decimals, so 1.5 s appears as "1.50 s". The click
                // hint is added only when the log is not visible.
                labelStatus.Text = "Formatting completed successfully. Time taken: " + string.Format("{0:F2} s", DocumentTracker.Current.Timeout.TotalSeconds) + (panelContainer.Contains(logTreeView) && !splitContainerMainSplit.Panel2Collapsed ? "." : ". Click here for details.");
            }
            else if (DocumentTracker.Current.HasMarkup)
            {
                labelStatus.Text = "Formatting completed with some warnings. Time taken: " + string.Format("{0:F2} s", DocumentTracker.Current.Timeout.TotalSeconds) + (panelContainer.Contains(logTreeView) && !splitContainerMainSplit.Panel2Collapsed ? "." : ". Click here for details.");
            }
            else if (!DocumentTracker.Current.IsTrackable)
            {
                labelStatus.Text = "Formatting failed. Time taken: " + string.Format("{0:F2} s", DocumentTracker.Current.Timeout.TotalSeconds) + (panelContainer.Contains(logTreeView) && !splitContainerMainSplit.Panel2Collapsed ? "." : ". Click here for details.");
            }
        }
        #endregion

        #region UI operations
        /// <summary>
        /// The sender must be a key of targetComboBoxes. The path is set on the combo box and then
        /// pushed into ReportService.
        /// </summary>
        private void SetComboBoxUri(string uri, object menuItem)
        {
            PathComboBox cbox = targetComboBoxes[menuItem];
            cbox.ThemeColors.Text = uri;
            CollectURI(cbox);
        }

        // caches uri of the given combobox
        private void CollectURI(PathComboBox cbox)
        {
            // Each combo box writes only its own ReportService field, and only when the value
            // differs. Document goes to Document, stylesheet to TemplatePath, background to
            // StylePath.
            if (cbox == comboBoxDocument && ReportService.Document != comboBoxDocument.ThemeColors.Text)
            {
                ReportService.Document = comboBoxDocument.ThemeColors.Text;
                // A new document clears the stylesheet unless RememberStylesheet is on, so a
                // stylesheet chosen for one document is not carried over silently.
                if (!((ApplicationConfig)configurationPanel.GetConfigurationObject(ConfigScope.ApplicationConfig)).RememberStylesheet)
                    comboBoxStylesheet.ThemeColors.Text = string.Empty;
                UpdateMenuItemsEnablement();
            }
            else if (cbox == comboBoxStylesheet && ReportService.TemplatePath != comboBoxStylesheet.ThemeColors.Text)
            {
                ReportService.TemplatePath = comboBoxStylesheet.ThemeColors.Text;
                UpdateMenuItemsEnablement();
            }
            else if (cbox == comboBoxBackground && ReportService.StylePath != comboBoxBackground.ThemeColors.Text)
            {
                ReportService.StylePath = comboBoxBackground.ThemeColors.Text;
                UpdateMenuItemsEnablement();
            }
        }

        // Update control states when corresponding items changed
        private void OnDocumentChanged(object sender, EventArgs e)
        {
            // Runs on every text change of the three path combo boxes. Only PathComboBox senders
            // are handled.
            PathComboBox cbox = sender as PathComboBox;
            if (cbox == null)
                return;
            CollectURI(cbox);
            UpdateMenuItemsEnablement();
            // After a new document is pushed, the type combo box shows the format that
            // ReportService now reports for it.
            if (cbox == comboBoxDocument)
                comboBoxDocumentType.SelectedItem = APEngine.GetInputFormatName(ReportService.DocumentSource);
            // DocumentTypeChecker accepts a transform-format document only when a valid stylesheet
            // is set. A stylesheet change can therefore change whether the document is valid, so
            // it is checked again.
            if (cbox == comboBoxStylesheet)
                comboBoxDocument.Revalidate();
            try
            {
                // When a transform-format document has a valid stylesheet, the type switches to
                // the PDF format name. Exceptions from these checks are ignored and leave the type
                // as it was.
                if (ReportService.HasValidTemplate && ReportService.HasValidDocument && ReportService.DocumentSource == LegacyFormat.Transform)
                    comboBoxDocumentType.SelectedItem = APEngine.GetInputFormatName(LegacyFormat.PDF);
            }
            catch
            {
            }
            // The notifier is rechecked last, after all ReportService fields are up to date.
            notificationPanel.Notifier.CheckMessages();
        }

        // an item of a combobox is selected
        private void OnComboBoxSelectionCommitted(object sender, EventArgs e)
        {
            // Choosing an entry from the drop-down pushes it like typed text.
            PathComboBox cbox = sender as PathComboBox;
            if (cbox == null)
                return;
            CollectURI(cbox);
            notificationPanel.Notifier.CheckMessages();
        }

        // one of the dropdowns of comboboxes is clicked
        private void OnRecentItemDropDown(object sender, EventArgs e)
        {
            // The list is reloaded each time it opens, so items added by earlier formats or
            // previews appear.
            ComboBox cbox = sender as ComboBox;
            if (cbox == null)
                return;
            PopulateRecentItemFromRecentMenuItems(recentListKinds[cbox]);
        }

        // a browse button or an open menu item is clicked
        private void OnBrowseItemClick(object sender, EventArgs e)
        {
            // Browse buttons and Open menu items share this handler; the sender picks the dialog
            // purpose and the target combo box.
            if (!openPurposes.ContainsKey(sender))
                return;
            FileDialogs.OpenResult currentDialog = FileDialogs.ShowOpenDialog(openPurposes[sender]);
            if (currentDialog.DialogResult != DialogResult.OK)
                return;
            SetComboBoxUri(currentDialog.FileName, sender);
        }

        // a menu item depicting document in a drop down list is clicked
        private void OnAnyMostRecentItemMenuClick(object sender, EventArgs e)
        {
            // A recent menu entry keeps its full path in ToolTipText. Its OwnerItem is the Recent
            // submenu, which picks the combo box.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            PathComboBox cbox = recentMenuComboBoxes[item.OwnerItem];
            cbox.ThemeColors.Text = item.ToolTipText;
            // The visible text is the display form for the combo box's current focus state, not
            // the raw path.
            cbox.Text = cbox.ThemeColors.GetText(cbox.Focused ? ThemeColors.Variant.Focused : ThemeColors.Variant.Unfocused);
            CollectURI(cbox);
        }

        // Fill combobox drop down and recent menu with recent items of the given kind
        private void PopulateRecentItemFromRecentMenuItems(SettingsHelper.RecentListKind option)
        {
            // Refills one kind of recent list in both its combo box and its File menu submenu.
            SettingsHelper.RecentListKind selection = option;
            switch (selection)
            {
                case SettingsHelper.RecentListKind.Background:
                    SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.Background, comboBoxBackground);
                    // The background and stylesheet lists get an empty first entry so the user can
                    // clear the choice; the document list does not.
                    comboBoxBackground.Items.Insert(0, string.Empty);
                    SettingsHelper.FillRecentMenu(SettingsHelper.RecentListKind.Background, menuItemFileRecentBackgrounds);
                    break;
                case SettingsHelper.RecentListKind.Document:
                    SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.Document, comboBoxDocument);
                    SettingsHelper.FillRecentMenu(SettingsHelper.RecentListKind.Document, menuItemFileRecentDocuments);
                    break;
                case SettingsHelper.RecentListKind.Stylesheet:
                    SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.Stylesheet, comboBoxStylesheet);
                    comboBoxStylesheet.Items.Insert(0, string.Empty);
                    SettingsHelper.FillRecentMenu(SettingsHelper.RecentListKind.Stylesheet, menuItemFileRecentStylesheets);
                    break;
            }

            // add proper handler for click events
            foreach (var item in recentMenuItems)
            {
                // Entries of the recent submenus are wired to OnAnyMostRecentItemMenuClick, so
                // picking one fills the matching combo box.
                foreach (ToolStripDropDownItem dropDown in item.DropDownItems)
                    dropDown.Click += OnAnyMostRecentItemMenuClick;
            }
        }

        /// <summary>
        /// Refreshes all three recent lists. It runs at start-up and after each format or preview,
        /// since both can add items.
        /// </summary>
        private void PopulateRecentItems()
        {
            PopulateRecentItemFromRecentMenuItems(SettingsHelper.RecentListKind.Background);
            PopulateRecentItemFromRecentMenuItems(SettingsHelper.RecentListKind.Document);
            PopulateRecentItemFromRecentMenuItems(SettingsHelper.RecentListKind.Stylesheet);
        }

        #endregion

        #region Expanded/Collapsed States
        // Sets the state and updates apporpiate UI controls
        private void ToggleExpanded(bool restoreSize)
        {
            // suppress toolbox height tracking while toggling
            togglingPanel = true;

            // toggle states
            splitContainerMainSplit.Panel2Collapsed = !splitContainerMainSplit.Panel2Collapsed;

            // Cleared right after the flip, which is the step whose resize should not be recorded
            // as toolboxHeight.
            togglingPanel = false;

            if (splitContainerMainSplit.Panel2Collapsed)
            {
                // When restoreSize is true, collapsing lowers the minimum height by the panel's
                // minimum height and pins the maximum to it. PrepareExpanded passes false and sets
                // the limits itself.
                if (restoreSize)
                {
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - configurationPanel.MinimumSize.Height);
                    MaximumSize = new Size(int.MaxValue, MinimumSize.Height);
                }
                // The arrow image tells the user which way the next click will toggle.
                buttonExpandCollapse.Image = ImageLoader.LoadBitmap(@"Dalronia.Xml2PDF.Workstation.Resources.arrow_down.png");
                // restore regular fixed height when collapsed
                Height -= toolboxHeight;
                // Maximizing is disabled while collapsed because the height is pinned.
                MaximizeBox = false;
            }
            else
            {
                buttonExpandCollapse.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.arrow_up.png");
                MaximizeBox = true;
                // Height grows by the remembered toolbox height. For example, 212 added to a
                // 169-pixel form gives 381.
                Height += toolboxHeight;
                if (restoreSize)
                {
                    // Expanding raises the minimum height by the panel's minimum and lifts the
                    // maximum, so the expanded window can be resized freely.
                    MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + configurationPanel.MinimumSize.Height);
                    MaximumSize = new Size(int.MaxValue, int.MaxValue);
                }
            }

            // refresh status
            UpdateStatus();
            // Every toggle persists the state, which PrepareExpanded reads on the next start.
            AppSettings.Default.PanelCollapsed = splitContainerMainSplit.Panel2Collapsed;
            AppSettings.Default.Save();
        }
        #endregion

        // Formats the current document 
        private PublishOperation Format(string resultUri, OutputFormat formattingOption, ApplicationConfig appConfg)
        {
            // Only IOException is caught. In that case the operation stays null, the exception
            // goes to the log view, and callers stop on the null result.
            Exception exception = null;
            PublishOperation fpd = null;

            try
            {
                fpd = ReportService.Format(resultUri, formattingOption, appConfg); // format document
            }
            catch (IOException e)
            {
                exception = e;
            }

            // The log view is updated for both outcomes, so the latest attempt is always the one
            // shown.
            logTreeView.ShowLog(fpd, false, exception);
            return fpd;
        }

        // Formats the current document 
        private PublishOperation Format(OutputFormat formattingOption, ApplicationConfig appConfg)
        {
            // Same flow without an output path; used by preview.
            Exception exception = null;
            PublishOperation fpd = null;

            try
            {
                fpd = ReportService.Format(formattingOption, appConfg); // format document
            }
            catch (IOException e)
            {
                exception = e;
            }

            logTreeView.ShowLog(fpd, false, exception);
            return fpd;
        }

        // validate document uri
        private bool DocumentTypeChecker(string uri)
        {
            // A URI is valid when it matches the supported document filters. It is also valid when
            // it is an existing transform-format file and a valid, non-empty stylesheet is
            // selected. Any exception counts as invalid.
            bool valid = false;
            try
            {
                valid = FileFilters.IsValidInput(uri, FileFilters.FilterKind.AllDocuments) || (APEngine.DetectInputFormat(uri) == LegacyFormat.Transform &&
                    File.Exists(uri) && ReportService.HasValidTemplate && !string.IsNullOrEmpty(ReportService.TemplatePath));
            }
            catch
            {
                // ignored
            }

            return valid;
        }

        // validate uri for stylesheet
        private bool StylesheetTypeChecker(string uri)
        {
            // Stylesheet paths are accepted only when they match the XSL document filters.
            return FileFilters.IsValidInput(uri, FileFilters.FilterKind.XslDocuments);
        }
    }

}
