/*
 * Provides a settings page that shows and edits the PDF output part of the formatter settings,
 * plus an application-wide PDF mode flag. It covers the conformance level, the ICC profile file
 * and registry name, encoding, bookmarks and Type1 font use. The constructor builds the controls,
 * attaches handlers, then fills the lists and loads values, in that order. Most handlers write the
 * changed control value into settings.PdfOutputConfiguration and call RiseConfigChange, except
 * while isPageDataLoading is raised during loading. The PDF mode check box gates both Type1 font
 * boxes, and checking Use Only Standard Type1 Fonts forces and locks Use Standard Type1 Fonts.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Controls.ConfigManagement
{
    using System.Windows.Forms;
    using System.ComponentModel;
    using Dalronia.Publisher;
    using Dalronia.Publisher.Configuration;
    using Dalronia.Xml2PDF.Workstation2009.Utils;
    using Dalronia.PDF;
    using App.Ui.Controls;
    using App.Ui.Styling;

    internal class PdfOutputConfigurationControl : ConfigurationControlBase
    {
        #region Private Fields

        /// <summary>
        /// Owns the tool tip and is disposed with the control.
        /// </summary>
        private IContainer m_components;
        private GroupBox groupBoxConformance;
        private Label labelConformaceLevel;
        private ComboBox comboBoxConformanceLevel;
        private ImageButton buttonBrowseICCProfile;
        private PathComboBox comboBoxICCProfileFile;
        private ComboBox comboBoxICCProfileRegistryName;
        private GroupBox groupBoxPDFSpecificFeatures;
        private CheckBox checkBoxUseStandardType1Fonts;
        private CheckBox checkBoxUseOnlyStandardType1Fonts;
        private CheckBox checkBoxPDFMode;
        private CheckBox checkBoxEncoding;
        private ToolTip toolTip;
        private Label labelCustomICCProfile;
        private Label labelICCProfileRegistryName;
        private CheckBox checkBoxUseBookmarks;

        #endregion Private Fields

        #region Public Constructors

        public PdfOutputConfigurationControl( FormatterSettings settings )
            : base( settings )
        {
            // Handlers are attached before values are set. Setting the PDF mode box in
            // InitializeComponentValues therefore already runs its handler if the value differs
            // from the unchecked default. The combo boxes are filled before LoadFromSettings
            // selects entries in them.
            InitializeComponent();
            HookUpEvents();
            InitializeComponentValues();
            InitializeComponentData();
            InitializeConformaceLevelComboBox();
            InitializeRegistryNameComboBox();
            LoadFromSettings();
        }

        #endregion Public Constructors

        #region Public Methods

        public override void LoadFromSettings()
        {
            // The flag is raised only around the encoding and bookmarks assignments, so loading them
            // does not write back to settings or raise a change.
            this.isPageDataLoading = true;
            checkBoxEncoding.Checked = this.settings.PdfOutputConfiguration.UseEncoding;
            checkBoxUseBookmarks.Checked = this.settings.PdfOutputConfiguration.UseBookmarks;
            this.isPageDataLoading = false;
            // When PDF mode is on, checking Use Only runs that box's handler, which checks and
            // disables Use Standard, so the stored Use Standard value is read only when Use Only
            // is false.
            if( checkBoxPDFMode.Checked )
            {
                this.checkBoxUseOnlyStandardType1Fonts.Checked = this.settings.PdfOutputConfiguration.UseOnlyStandardType1Fonts;
                if( !this.settings.PdfOutputConfiguration.UseOnlyStandardType1Fonts )
                {
                    this.checkBoxUseStandardType1Fonts.Checked = this.settings.PdfOutputConfiguration.UseStandardType1Fonts;
                }
            }
            else
            {
                // The flag is down here, so clearing these boxes runs their handlers and writes
                // false into both settings, with a config change raised for each box whose state
                // changed.
                this.checkBoxUseOnlyStandardType1Fonts.Checked = false;
                this.checkBoxUseStandardType1Fonts.Checked = false;
                this.checkBoxUseOnlyStandardType1Fonts.Enabled = false;
                this.checkBoxUseStandardType1Fonts.Enabled = false;
            }
            // Raised again because setting the profile text fires TextChanged, which would
            // otherwise write the same path back; SelectionChangeCommitted is not raised by
            // assigning SelectedItem in code.
            this.isPageDataLoading = true;
            this.comboBoxConformanceLevel.SelectedItem =
                ConformanceLevelNames.GetName(
                this.settings.PdfOutputConfiguration.ConformanceLevel );
            this.comboBoxICCProfileFile.Profile.Text = this.settings.PdfOutputConfiguration.CustomICCProfileFilePath;
            this.comboBoxICCProfileRegistryName.SelectedItem = this.settings.PdfOutputConfiguration.RegistryName;
            this.isPageDataLoading = false;
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void Dispose( bool disposing )
        {
            // Disposes m_components, which owns the tool tip, only on the explicit dispose path.
            if( disposing && ( this.m_components != null ) )
            {
                this.m_components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Protected Methods

        #region Private Methods

        private void HookUpEvents()
        {
            this.buttonBrowseICCProfile.Click += delegate
            {
                // Canceling the dialog leaves the path untouched; on OK the new text fires
                // TextChanged, which stores it in settings.
                FileDialogs.FileChooserDialog openFileDialog = FileDialogs.ShowDialog( FileDialogs.FileChooserPurpose.Open );
                if( openFileDialog.DialogResult != DialogResult.OK )
                    return;
                this.comboBoxICCProfileFile.Profile.Text = openFileDialog.FileName;
                AppSettings.SaveCurrentLocation( AppSettings.PdfTargetKind.ICCProfile, openFileDialog.FileName );
            };
            this.checkBoxUseBookmarks.CheckedChanged += delegate
            {
                if( this.isPageDataLoading )
                    return;
                this.settings.PdfOutputConfiguration.UseBookmarks = this.checkBoxUseBookmarks.Checked;
                RiseConfigChange();
            };
            this.checkBoxPDFMode.CheckedChanged += delegate
            {
                // Not gated by isPageDataLoading: the mode goes to AppSettings rather than the
                // settings object, and a config change is always raised.
                AppSettings.PDFMode = this.checkBoxPDFMode.Checked;
                if( !this.checkBoxPDFMode.Checked )
                {
                    // Unchecking here runs each font box's own handler, which stores false for it
                    // unless loading is flagged.
                    this.checkBoxUseOnlyStandardType1Fonts.Checked = false;
                    this.checkBoxUseStandardType1Fonts.Checked = false;
                }
                this.checkBoxUseOnlyStandardType1Fonts.Enabled = this.checkBoxPDFMode.Checked;
                this.checkBoxUseStandardType1Fonts.Enabled = this.checkBoxPDFMode.Checked;
                RiseConfigChange();
            };
            this.checkBoxUseStandardType1Fonts.CheckedChanged += delegate
            {
                if( this.isPageDataLoading )
                    return;
                this.settings.PdfOutputConfiguration.UseStandardType1Fonts = this.checkBoxUseStandardType1Fonts.Checked;
                RiseConfigChange();
            };
            this.checkBoxUseOnlyStandardType1Fonts.CheckedChanged += delegate
            {
                // Settings are written only outside loading, but the enablement and forcing below
                // run even while loading, keeping the two boxes consistent.
                if( !this.isPageDataLoading )
                {
                    this.settings.PdfOutputConfiguration.UseOnlyStandardType1Fonts = this.checkBoxUseOnlyStandardType1Fonts.Checked;
                    RiseConfigChange();
                }
                this.checkBoxUseStandardType1Fonts.Enabled = !this.checkBoxUseOnlyStandardType1Fonts.Checked;
                if( !this.checkBoxUseOnlyStandardType1Fonts.Checked )
                    return;
                // Example: checking Use Only disables Use Standard and checks it, so its handler
                // stores UseStandardType1Fonts = true as well, unless loading.
                this.checkBoxUseStandardType1Fonts.Checked = true;
            };
            this.checkBoxEncoding.CheckedChanged += delegate
            {
                if( this.isPageDataLoading )
                    return;
                this.settings.PdfOutputConfiguration.UseEncoding = this.checkBoxEncoding.Checked;
                RiseConfigChange();
            };
            this.comboBoxICCProfileFile.TextChanged += delegate
            {
                if( this.isPageDataLoading )
                    return;
                this.settings.PdfOutputConfiguration.CustomICCProfileFilePath = this.comboBoxICCProfileFile.Profile.Text;
                RiseConfigChange();
            };
            this.comboBoxICCProfileFile.DropDown += delegate
            {
                AppSettings.FillList( AppSettings.PdfTargetKind.ICCProfile, this.comboBoxICCProfileFile );
            };
            this.comboBoxConformanceLevel.SelectionChangeCommitted += delegate
            {
                if( this.isPageDataLoading )
                    return;
                // Display names are mapped back through ConformanceLevelNames, the reverse of the
                // GetName calls used to fill the list.
                this.settings.PdfOutputConfiguration.ConformanceLevel =
                    ConformanceLevelNames.GetConformanceLevel( this.comboBoxConformanceLevel.SelectedItem.ToString() );
                RiseConfigChange();
            };
            this.comboBoxICCProfileRegistryName.SelectionChangeCommitted += delegate
            {
                if( this.isPageDataLoading )
                    return;
                this.settings.PdfOutputConfiguration.RegistryName = this.comboBoxICCProfileRegistryName.SelectedItem.ToString();
                RiseConfigChange();
            };
        }

        private void InitializeComponentData()
        {
            this.comboBoxICCProfileFile.Profile.BackHighlightColor = System.Drawing.SystemColors.Window;
            this.comboBoxICCProfileFile.Profile.DefaultText = string.Empty;
            this.comboBoxICCProfileFile.Profile.TextTransform = AppSettings.GetDisplayPath;
            // EnablementCheck receives a predicate that reports whether a file exists at the given
            // path.
            this.comboBoxICCProfileFile.Profile.EnablementCheck = delegate( string p )
            {
                return System.IO.File.Exists( p );
            };
        }

        private void InitializeComponentValues()
        {
            checkBoxPDFMode.Checked = AppSettings.PDFMode;
        }

        private void InitializeConformaceLevelComboBox()
        {
            // The eight entries appear in this order; LoadFromSettings selects by the same GetName
            // text, so a stored level outside these eight matches no item.
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.Default ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_A_1B ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_X_1A_2001 ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_X_3_2002 ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_X_4P ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_X_4 ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDF_X1_A2003 ) );
            comboBoxConformanceLevel.Items.Add( ConformanceLevelNames.GetName( ConformanceLevel.PDFX_4 ) );
        }

        private void InitializeRegistryNameComboBox()
        {
            // custom is always first and is selected before the registry names are added.
            this.comboBoxICCProfileRegistryName.Items.Add( "custom" );
            this.comboBoxICCProfileRegistryName.SelectedIndex = 0;
            ColorProfileDocument config = new ColorProfileDocument();
            config.AppendProperties();
            ColorProfileDocument.ProfileGroup rn = config.Props[ 0 ] as ColorProfileDocument.ProfileGroup;
            // If the first property is not a ProfileGroup, the list holds only custom.
            if( rn == null )
                return;
            foreach( ColorProfileDocument.ColorProfile registryInfo in rn.RegsKeys )
            {
                this.comboBoxICCProfileRegistryName.Items.Add( registryInfo.Name );
            }
        }

        /// <summary>
        /// Creates and lays out all child controls; it runs first in the constructor because every
        /// other setup step uses these fields.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( PdfOutputConfigurationControl ) );
            this.groupBoxConformance = new GroupBox();
            this.labelCustomICCProfile = new Label();
            this.labelICCProfileRegistryName = new Label();
            this.buttonBrowseICCProfile = new ImageButton();
            this.comboBoxICCProfileFile = new PathComboBox();
            this.labelConformaceLevel = new Label();
            this.comboBoxICCProfileRegistryName = new ComboBox();
            this.comboBoxConformanceLevel = new ComboBox();
            this.groupBoxPDFSpecificFeatures = new GroupBox();
            this.checkBoxUseStandardType1Fonts = new CheckBox();
            this.checkBoxUseOnlyStandardType1Fonts = new CheckBox();
            this.checkBoxPDFMode = new CheckBox();
            this.checkBoxEncoding = new CheckBox();
            this.toolTip = new ToolTip( this.m_components );
            this.checkBoxUseBookmarks = new CheckBox();
            this.groupBoxConformance.SuspendLayout();
            this.groupBoxPDFSpecificFeatures.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConformance
            // 
            this.groupBoxConformance.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxConformance.Controls.Add( this.labelCustomICCProfile );
            this.groupBoxConformance.Controls.Add( this.labelICCProfileRegistryName );
            this.groupBoxConformance.Controls.Add( this.buttonBrowseICCProfile );
            this.groupBoxConformance.Controls.Add( this.comboBoxICCProfileFile );
            this.groupBoxConformance.Controls.Add( this.labelConformaceLevel );
            this.groupBoxConformance.Controls.Add( this.comboBoxICCProfileRegistryName );
            this.groupBoxConformance.Controls.Add( this.comboBoxConformanceLevel );
            this.groupBoxConformance.Location = new System.Drawing.Point( 3, 3 );
            this.groupBoxConformance.Name = "groupBoxConformance";
            this.groupBoxConformance.Size = new System.Drawing.Size( 467, 104 );
            this.groupBoxConformance.TabIndex = 0;
            this.groupBoxConformance.TabStop = false;
            this.groupBoxConformance.Text = "PDF Conformance Settings";
            // 
            // labelCustomICCProfile
            // 
            this.labelCustomICCProfile.AutoSize = true;
            this.labelCustomICCProfile.Location = new System.Drawing.Point( 6, 77 );
            this.labelCustomICCProfile.Name = "labelCustomICCProfile";
            this.labelCustomICCProfile.Size = new System.Drawing.Size( 78, 13 );
            this.labelCustomICCProfile.TabIndex = 5;
            this.labelCustomICCProfile.Text = "ICC Profile File:";
            // 
            // labelICCProfileRegistryName
            // 
            this.labelICCProfileRegistryName.AutoSize = true;
            this.labelICCProfileRegistryName.Location = new System.Drawing.Point( 6, 50 );
            this.labelICCProfileRegistryName.Name = "labelICCProfileRegistryName";
            this.labelICCProfileRegistryName.Size = new System.Drawing.Size( 138, 13 );
            this.labelICCProfileRegistryName.TabIndex = 5;
            this.labelICCProfileRegistryName.Text = "ICC Profile's Registry Name:";
            // 
            // buttonBrowseICCProfile
            // 
            this.buttonBrowseICCProfile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBrowseICCProfile.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBrowseICCProfile.Image = (System.Drawing.Image)resources.GetObject( "buttonBrowseICCProfile.Image" );
            this.buttonBrowseICCProfile.Location = new System.Drawing.Point( 440, 74 );
            this.buttonBrowseICCProfile.Name = "buttonBrowseICCProfile";
            this.buttonBrowseICCProfile.Size = new System.Drawing.Size( 21, 20 );
            this.buttonBrowseICCProfile.Style = VisualStyle.Office2007Black;
            this.buttonBrowseICCProfile.TabIndex = 4;
            // 
            // comboBoxICCProfileFile
            // 
            this.comboBoxICCProfileFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxICCProfileFile.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxICCProfileFile.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBoxICCProfileFile.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxICCProfileFile.FormattingEnabled = true;
            this.comboBoxICCProfileFile.Location = new System.Drawing.Point( 150, 74 );
            this.comboBoxICCProfileFile.Name = "comboBoxICCProfileFile";
            this.comboBoxICCProfileFile.Size = new System.Drawing.Size( 284, 21 );
            this.comboBoxICCProfileFile.TabIndex = 3;
            // 
            // labelConformaceLevel
            // 
            this.labelConformaceLevel.AutoSize = true;
            this.labelConformaceLevel.Location = new System.Drawing.Point( 6, 23 );
            this.labelConformaceLevel.Name = "labelConformaceLevel";
            this.labelConformaceLevel.Size = new System.Drawing.Size( 102, 13 );
            this.labelConformaceLevel.TabIndex = 1;
            this.labelConformaceLevel.Text = "Conformance Level:";
            // 
            // comboBoxICCProfileRegistryName
            // 
            this.comboBoxICCProfileRegistryName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxICCProfileRegistryName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxICCProfileRegistryName.FormattingEnabled = true;
            this.comboBoxICCProfileRegistryName.Location = new System.Drawing.Point( 150, 47 );
            this.comboBoxICCProfileRegistryName.Name = "comboBoxICCProfileRegistryName";
            this.comboBoxICCProfileRegistryName.Size = new System.Drawing.Size( 284, 21 );
            this.comboBoxICCProfileRegistryName.TabIndex = 0;
            // 
            // comboBoxConformanceLevel
            // 
            this.comboBoxConformanceLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxConformanceLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConformanceLevel.FormattingEnabled = true;
            this.comboBoxConformanceLevel.Location = new System.Drawing.Point( 150, 20 );
            this.comboBoxConformanceLevel.Name = "comboBoxConformanceLevel";
            this.comboBoxConformanceLevel.Size = new System.Drawing.Size( 284, 21 );
            this.comboBoxConformanceLevel.TabIndex = 0;
            // 
            // groupBoxPDFSpecificFeatures
            // 
            this.groupBoxPDFSpecificFeatures.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxPDFSpecificFeatures.Controls.Add( this.checkBoxUseStandardType1Fonts );
            this.groupBoxPDFSpecificFeatures.Controls.Add( this.checkBoxUseOnlyStandardType1Fonts );
            this.groupBoxPDFSpecificFeatures.Controls.Add( this.checkBoxPDFMode );
            this.groupBoxPDFSpecificFeatures.Controls.Add( this.checkBoxUseBookmarks );
            this.groupBoxPDFSpecificFeatures.Controls.Add( this.checkBoxEncoding );
            this.groupBoxPDFSpecificFeatures.Location = new System.Drawing.Point( 3, 113 );
            this.groupBoxPDFSpecificFeatures.Name = "groupBoxPDFSpecificFeatures";
            this.groupBoxPDFSpecificFeatures.Size = new System.Drawing.Size( 467, 137 );
            this.groupBoxPDFSpecificFeatures.TabIndex = 1;
            this.groupBoxPDFSpecificFeatures.TabStop = false;
            this.groupBoxPDFSpecificFeatures.Text = "PDF Specific Features";
            // 
            // checkBoxUseStandardType1Fonts
            // 
            this.checkBoxUseStandardType1Fonts.AutoSize = true;
            this.checkBoxUseStandardType1Fonts.Location = new System.Drawing.Point( 16, 112 );
            this.checkBoxUseStandardType1Fonts.Margin = new Padding( 13, 3, 3, 3 );
            this.checkBoxUseStandardType1Fonts.Name = "checkBoxUseStandardType1Fonts";
            this.checkBoxUseStandardType1Fonts.Size = new System.Drawing.Size( 153, 17 );
            this.checkBoxUseStandardType1Fonts.TabIndex = 1;
            this.checkBoxUseStandardType1Fonts.Text = "Use Standard Type1 Fonts";
            this.checkBoxUseStandardType1Fonts.UseVisualStyleBackColor = true;
            // 
            // checkBoxUseOnlyStandardType1Fonts
            // 
            this.checkBoxUseOnlyStandardType1Fonts.AutoSize = true;
            this.checkBoxUseOnlyStandardType1Fonts.Location = new System.Drawing.Point( 16, 89 );
            this.checkBoxUseOnlyStandardType1Fonts.Margin = new Padding( 13, 3, 3, 3 );
            this.checkBoxUseOnlyStandardType1Fonts.Name = "checkBoxUseOnlyStandardType1Fonts";
            this.checkBoxUseOnlyStandardType1Fonts.Size = new System.Drawing.Size( 180, 17 );
            this.checkBoxUseOnlyStandardType1Fonts.TabIndex = 1;
            this.checkBoxUseOnlyStandardType1Fonts.Text = "Use Only Standard  Type1 Fonts";
            this.checkBoxUseOnlyStandardType1Fonts.UseVisualStyleBackColor = true;
            // 
            // checkBoxPDFMode
            // 
            this.checkBoxPDFMode.AutoSize = true;
            this.checkBoxPDFMode.Location = new System.Drawing.Point( 9, 66 );
            this.checkBoxPDFMode.Name = "checkBoxPDFMode";
            this.checkBoxPDFMode.Size = new System.Drawing.Size( 77, 17 );
            this.checkBoxPDFMode.TabIndex = 0;
            this.checkBoxPDFMode.Text = "PDF Mode";
            this.toolTip.SetToolTip( this.checkBoxPDFMode, "Forces formatting to PDF only and enables usage of Type1 fonts" );
            this.checkBoxPDFMode.UseVisualStyleBackColor = true;
            // 
            // checkBoxEncoding
            // 
            this.checkBoxEncoding.AutoSize = true;
            this.checkBoxEncoding.Location = new System.Drawing.Point( 9, 20 );
            this.checkBoxEncoding.Name = "checkBoxUseEncoding";
            this.checkBoxEncoding.Size = new System.Drawing.Size( 93, 17 );
            this.checkBoxEncoding.TabIndex = 0;
            this.checkBoxEncoding.Text = "Use Encoding";
            this.checkBoxEncoding.UseVisualStyleBackColor = true;
            // 
            // checkBoxUseBookmarks
            // 
            this.checkBoxUseBookmarks.AutoSize = true;
            this.checkBoxUseBookmarks.Location = new System.Drawing.Point( 9, 43 );
            this.checkBoxUseBookmarks.Name = "checkBoxUseBookmarks";
            this.checkBoxUseBookmarks.Size = new System.Drawing.Size( 101, 17 );
            this.checkBoxUseBookmarks.TabIndex = 0;
            this.checkBoxUseBookmarks.Text = "Use Bookmarks";
            this.checkBoxUseBookmarks.UseVisualStyleBackColor = true;
            // 
            // PdfOutputConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add( this.groupBoxPDFSpecificFeatures );
            this.Controls.Add( this.groupBoxConformance );
            this.Name = "PDFOutputConfigurationControl";
            this.Size = new System.Drawing.Size( 473, 255 );
            this.groupBoxConformance.ResumeLayout( false );
            this.groupBoxConformance.PerformLayout();
            this.groupBoxPDFSpecificFeatures.ResumeLayout( false );
            this.groupBoxPDFSpecificFeatures.PerformLayout();
            this.ResumeLayout( false );
        }

        #endregion Private Methods
    }
}
