/*
 * Shows and edits the PDF output settings of a publisher section: the conformance level, the ICC
 * profile file and its registry name, and the font and encoding flags. The constructor builds the
 * controls, wires handlers, fills the lists, then calls ApplyLayout to copy the publication's
 * values into the controls. Each handler writes one control's value back to publication.Pdf and
 * calls RaiseClicked. The shared isSuppressed flag is set while ApplyLayout fills controls, so the
 * guarded handlers do not write those values back. PDF Mode is read from and stored to Resources2,
 * not the publication, and it gates both Type1 font checkboxes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalronia.Pdf;//For Icc profiles
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Dialogs;
using ConfigComboBox = Dalronia.Core.Ui.Controls.PathComboBox;

namespace Dalronia.Controls.Configuration
{
    /// <summary>
    /// Handles pdf conformance, pdf Mode and other options regarding pdf output
    /// </summary>
	public class PdfOutputConfigurationControl: ConfigurationControlBase
	{
		/// <summary>
		/// Owns the tooltip created in InitializeComponent; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components=null;
        private System.Windows.Forms.GroupBox groupBoxConformance;
		private System.Windows.Forms.Label labelConformanceLevel;
		private System.Windows.Forms.ComboBox comboBoxConformanceLevel;//conformance level combobox
		private Ui.Controls.ThemedButton buttonBrowseIccProfile;//Browse open file dialog button
		private ConfigComboBox comboBoxIccProfileFile;//Icc profiles file picker combobox
		private System.Windows.Forms.ComboBox comboBoxIccProfileRegistryName;//icc profile Registry name combobox
		private System.Windows.Forms.GroupBox groupBoxPdfSpecificFeatures;
		private System.Windows.Forms.CheckBox checkBoxUseStandardType1Fonts;//Use standard type1 fonts
		private System.Windows.Forms.CheckBox checkBoxUseOnlyStandardType1Fonts;//Use only standard type1 fonts
		private System.Windows.Forms.CheckBox checkBoxPdfMode;//Pdf mode checkbox
		private System.Windows.Forms.CheckBox checkBoxUseEncoding;//use encoding
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label labelCustomIccProfile;
        private System.Windows.Forms.Label labelIccProfileRegistryName;
        /// <summary>
        /// Dispose components
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit dispose, not from a finalizer.
			if(disposing && components!=null) 
            {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(PdfOutputConfigurationControl));
			this.groupBoxConformance = new System.Windows.Forms.GroupBox();
			this.labelCustomIccProfile = new System.Windows.Forms.Label();
			this.labelIccProfileRegistryName = new System.Windows.Forms.Label();
			this.buttonBrowseIccProfile = new Ui.Controls.ThemedButton();
			this.comboBoxIccProfileFile = new ConfigComboBox();
			this.labelConformanceLevel = new System.Windows.Forms.Label();
			this.comboBoxIccProfileRegistryName = new System.Windows.Forms.ComboBox();
			this.comboBoxConformanceLevel = new System.Windows.Forms.ComboBox();
			this.groupBoxPdfSpecificFeatures = new System.Windows.Forms.GroupBox();
			this.checkBoxUseStandardType1Fonts = new System.Windows.Forms.CheckBox();
			this.checkBoxUseOnlyStandardType1Fonts = new System.Windows.Forms.CheckBox();
			this.checkBoxPdfMode = new System.Windows.Forms.CheckBox();
			this.checkBoxUseEncoding = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxConformance.SuspendLayout();
			this.groupBoxPdfSpecificFeatures.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxConformance
			// 
			this.groupBoxConformance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBoxConformance.Controls.Add(this.labelCustomIccProfile);
			this.groupBoxConformance.Controls.Add(this.labelIccProfileRegistryName);
			this.groupBoxConformance.Controls.Add(this.buttonBrowseIccProfile);
			this.groupBoxConformance.Controls.Add(this.comboBoxIccProfileFile);
			this.groupBoxConformance.Controls.Add(this.labelConformanceLevel);
			this.groupBoxConformance.Controls.Add(this.comboBoxIccProfileRegistryName);
			this.groupBoxConformance.Controls.Add(this.comboBoxConformanceLevel);
			this.groupBoxConformance.Location = new System.Drawing.Point(3, 3);
			this.groupBoxConformance.Name = "groupBoxConformance";
			this.groupBoxConformance.Size = new System.Drawing.Size(467, 104);
			this.groupBoxConformance.TabIndex = 0;
			this.groupBoxConformance.TabStop = false;
            this.groupBoxConformance.Text = "PDF Conformance Settings";
			// 
			// labelCustomICCProfile
			// 
			this.labelCustomIccProfile.AutoSize = true;
			this.labelCustomIccProfile.Location = new System.Drawing.Point(6, 77);
			this.labelCustomIccProfile.Name = "labelCustomICCProfile";
			this.labelCustomIccProfile.Size = new System.Drawing.Size(78, 13);
			this.labelCustomIccProfile.TabIndex = 5;
            this.labelCustomIccProfile.Text = "ICC Profile File:";
			// 
			// labelICCProfileRegistryName
			// 
			this.labelIccProfileRegistryName.AutoSize = true;
			this.labelIccProfileRegistryName.Location = new System.Drawing.Point(6, 50);
			this.labelIccProfileRegistryName.Name = "labelICCProfileRegistryName";
			this.labelIccProfileRegistryName.Size = new System.Drawing.Size(138, 13);
			this.labelIccProfileRegistryName.TabIndex = 5;
            this.labelIccProfileRegistryName.Text = "ICC Profile's Registry Name:";
			// 
			// buttonBrowseICCProfile
			// 
			this.buttonBrowseIccProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right )));
			this.buttonBrowseIccProfile.BackColor = System.Drawing.SystemColors.Control;
			this.buttonBrowseIccProfile.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseICCProfile.Image")));
			this.buttonBrowseIccProfile.Location = new System.Drawing.Point(440, 74);
			this.buttonBrowseIccProfile.Name = "buttonBrowseICCProfile";
			this.buttonBrowseIccProfile.Size = new System.Drawing.Size(21, 20);
			this.buttonBrowseIccProfile.Style = Ui.Rendering.VisualStyle.Office2007Silver;
			this.buttonBrowseIccProfile.TabIndex = 4;
			// 
			// comboBoxICCProfileFile
			// 
			this.comboBoxIccProfileFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.comboBoxIccProfileFile.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxIccProfileFile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxIccProfileFile.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxIccProfileFile.FormattingEnabled = true;
			this.comboBoxIccProfileFile.Location = new System.Drawing.Point(150, 74);
			this.comboBoxIccProfileFile.Name = "comboBoxICCProfileFile";
			this.comboBoxIccProfileFile.Size = new System.Drawing.Size(284, 21);
			this.comboBoxIccProfileFile.TabIndex = 3;
			// 
			// labelConformaceLevel
			// 
			this.labelConformanceLevel.AutoSize = true;
			this.labelConformanceLevel.Location = new System.Drawing.Point(6, 23);
			this.labelConformanceLevel.Name = "labelConformaceLevel";
			this.labelConformanceLevel.Size = new System.Drawing.Size(102, 13);
			this.labelConformanceLevel.TabIndex = 1;
            this.labelConformanceLevel.Text = "Conformance Level:";
			// 
			// comboBoxICCProfileRegistryName
			// 
			this.comboBoxIccProfileRegistryName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.comboBoxIccProfileRegistryName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxIccProfileRegistryName.FormattingEnabled = true;
			this.comboBoxIccProfileRegistryName.Location = new System.Drawing.Point(150, 47);
			this.comboBoxIccProfileRegistryName.Name = "comboBoxICCProfileRegistryName";
			this.comboBoxIccProfileRegistryName.Size = new System.Drawing.Size(284, 21);
			this.comboBoxIccProfileRegistryName.TabIndex = 0;
			// 
			// comboBoxConformanceLevel
			// 
			this.comboBoxConformanceLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.comboBoxConformanceLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxConformanceLevel.FormattingEnabled = true;
			this.comboBoxConformanceLevel.Location = new System.Drawing.Point(150, 20);
			this.comboBoxConformanceLevel.Name = "comboBoxConformanceLevel";
			this.comboBoxConformanceLevel.Size = new System.Drawing.Size(284, 21);
			this.comboBoxConformanceLevel.TabIndex = 0;
			// 
			// groupBoxPDFSpecificFeatures
			// 
			this.groupBoxPdfSpecificFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBoxPdfSpecificFeatures.Controls.Add(this.checkBoxUseStandardType1Fonts);
			this.groupBoxPdfSpecificFeatures.Controls.Add(this.checkBoxUseOnlyStandardType1Fonts);
			this.groupBoxPdfSpecificFeatures.Controls.Add(this.checkBoxPdfMode);
			this.groupBoxPdfSpecificFeatures.Controls.Add(this.checkBoxUseEncoding);
            this.groupBoxPdfSpecificFeatures.Location = new System.Drawing.Point(3, 113);
			this.groupBoxPdfSpecificFeatures.Name = "groupBoxPDFSpecificFeatures";
			this.groupBoxPdfSpecificFeatures.Size = new System.Drawing.Size(467, 114);
			this.groupBoxPdfSpecificFeatures.TabIndex = 1;
			this.groupBoxPdfSpecificFeatures.TabStop = false;
            this.groupBoxPdfSpecificFeatures.Text = "PDF Specific Features";
			// 
			// checkBoxUseStandardType1Fonts
			// 
			this.checkBoxUseStandardType1Fonts.AutoSize = true;
			this.checkBoxUseStandardType1Fonts.Location = new System.Drawing.Point(16, 89);
			this.checkBoxUseStandardType1Fonts.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.checkBoxUseStandardType1Fonts.Name = "checkBoxUseStandardType1Fonts";
			this.checkBoxUseStandardType1Fonts.Size = new System.Drawing.Size(153, 17);
			this.checkBoxUseStandardType1Fonts.TabIndex = 1;
            this.checkBoxUseStandardType1Fonts.Text = "Use Standard Type1 Fonts";
			this.checkBoxUseStandardType1Fonts.UseVisualStyleBackColor = true;
			// 
			// checkBoxUseOnlyStandardType1Fonts
			// 
			this.checkBoxUseOnlyStandardType1Fonts.AutoSize = true;
			this.checkBoxUseOnlyStandardType1Fonts.Location = new System.Drawing.Point(16, 66);
			this.checkBoxUseOnlyStandardType1Fonts.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.checkBoxUseOnlyStandardType1Fonts.Name = "checkBoxUseOnlyStandardType1Fonts";
			this.checkBoxUseOnlyStandardType1Fonts.Size = new System.Drawing.Size(180, 17);
			this.checkBoxUseOnlyStandardType1Fonts.TabIndex = 1;
            this.checkBoxUseOnlyStandardType1Fonts.Text = "Use Only Standard  Type1 Fonts";
			this.checkBoxUseOnlyStandardType1Fonts.UseVisualStyleBackColor = true;
			// 
			// checkBoxPDFMode
			// 
			this.checkBoxPdfMode.AutoSize = true;
			this.checkBoxPdfMode.Location = new System.Drawing.Point(9, 43);
			this.checkBoxPdfMode.Name = "checkBoxPDFMode";
			this.checkBoxPdfMode.Size = new System.Drawing.Size(77, 17);
			this.checkBoxPdfMode.TabIndex = 0;
            this.checkBoxPdfMode.Text = "PDF Mode";
			this.toolTip.SetToolTip(this.checkBoxPdfMode, "Forces formatting to PDF only and enables usage of Type1 fonts");
			this.checkBoxPdfMode.UseVisualStyleBackColor = true;
			// 
			// checkBoxUseEncoding
			// 
			this.checkBoxUseEncoding.AutoSize = true;
			this.checkBoxUseEncoding.Location = new System.Drawing.Point(9, 20);
			this.checkBoxUseEncoding.Name = "checkBoxUseEncoding";
			this.checkBoxUseEncoding.Size = new System.Drawing.Size(93, 17);
			this.checkBoxUseEncoding.TabIndex = 0;
            this.checkBoxUseEncoding.Text = "Use Encoding";
			this.checkBoxUseEncoding.UseVisualStyleBackColor = true;
			// 
			// PDFOutputConfigurationControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxPdfSpecificFeatures);
			this.Controls.Add(this.groupBoxConformance);
			this.Name = "PDFOutputConfigurationControl";
			this.Size = new System.Drawing.Size(473, 230);
			this.groupBoxConformance.ResumeLayout(false);
			this.groupBoxConformance.PerformLayout();
			this.groupBoxPdfSpecificFeatures.ResumeLayout(false);
			this.groupBoxPdfSpecificFeatures.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Constructor:set properties,load options
		/// </summary>
		public PdfOutputConfigurationControl(Dalronia.Publisher.PublisherSection publication)
			:base(publication)
		{
			// Controls must exist before any other step touches them.
			this.InitializeComponent();
			// Handlers are wired before LoadPdfMode, so setting PDF Mode there runs its
			// CheckedChanged handler when the value differs from the default false. That handler
			// enables or disables the Type1 checkboxes.
			this.HookEvents();
			this.LoadPdfMode();
			this.SetupIccProfileComboBox();
			this.LoadConformanceLevels();
			this.LoadRegistryNames();
			// Runs last so the combo boxes already hold the items that ApplyLayout selects by
			// value.
			this.ApplyLayout();
		}
		/// <summary>
		/// Hook events
		/// </summary>
		private void HookEvents()
		{
			buttonBrowseIccProfile.Click += delegate(object sender ,EventArgs e)
				{
                    // Opens a file dialog limited to ICC profiles; anything but OK leaves the
                    // current path unchanged.
                    var dialog = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.IccProfile);
					if(dialog.DialogResult!=DialogResult.OK) 
                        return;
					comboBoxIccProfileFile.ThemeStyle.Text = dialog.FileName;
					// Adds the chosen path to the recent list that the combo's DropDown handler
					// reloads.
					Resources2.AddRecent(Resources2.PathKind.CustomIccProfile,dialog.FileName);
				};
			// Not guarded by isSuppressed, so every change is stored in Resources2 at once.
			// Turning the mode off clears both Type1 boxes, which runs their own handlers and
			// writes false to the publication.
			checkBoxPdfMode.CheckedChanged+=delegate(object sender ,EventArgs e){
				Resources2.PDFMode=checkBoxPdfMode.Checked;
				if(!checkBoxPdfMode.Checked) //depends on PDF Mode
                {
					checkBoxUseOnlyStandardType1Fonts.Checked=false;
					checkBoxUseStandardType1Fonts.Checked=false;
				} //end if
				checkBoxUseOnlyStandardType1Fonts.Enabled=checkBoxPdfMode.Checked;
				checkBoxUseStandardType1Fonts.Enabled=checkBoxPdfMode.Checked;
				this.RaiseClicked();
			};//end event
			checkBoxUseStandardType1Fonts.CheckedChanged+=delegate(object sender ,EventArgs e){
				if(!this.isSuppressed) //not filling from options
                {
					publication.Pdf.UseStandardType1Fonts=checkBoxUseStandardType1Fonts.Checked;
					this.RaiseClicked();
				} //end if
			};//end event
			// The Enabled update and the forced check below run even while suppressed, so the rule
			// holds while filling too.
			checkBoxUseOnlyStandardType1Fonts.CheckedChanged+=delegate(object sender ,EventArgs e){
				if(!this.isSuppressed) //not filling from options
                {
					publication.Pdf.UseStandardType1OnlyFonts=checkBoxUseOnlyStandardType1Fonts.Checked;
					this.RaiseClicked();
				} //end if
				checkBoxUseStandardType1Fonts.Enabled=!checkBoxUseOnlyStandardType1Fonts.Checked;
				// Only-standard implies standard: checking it sets the standard box, whose handler
				// stores UseStandardType1Fonts = true. Unchecking re-enables the standard box but
				// leaves it checked.
				if(checkBoxUseOnlyStandardType1Fonts.Checked)
                {
					checkBoxUseStandardType1Fonts.Checked=true;
				} //end if
			};//end event
			checkBoxUseEncoding.CheckedChanged+=delegate(object sender ,EventArgs e){
				if(!this.isSuppressed) //not filling from options
                {
					publication.Pdf.UseEncoding=checkBoxUseEncoding.Checked;
					this.RaiseClicked();
				} //end if
			};//end event
			comboBoxIccProfileFile.TextChanged+=delegate(object sender ,EventArgs e)
				{
                    if (this.isSuppressed) return;
                    // Stores whatever text the combo shows, including a typed path, as the ICC
                    // profile.
                    publication.Pdf.IccProfile = comboBoxIccProfileFile.ThemeStyle.Text;
                    this.RaiseClicked();
                };
			comboBoxIccProfileFile.DropDown+=delegate(object sender ,EventArgs e){
                // Reloads the recent ICC profile paths each time the list opens.
                Resources2.FillComboBox(Resources2.PathKind.CustomIccProfile,comboBoxIccProfileFile);
			};//end event
			comboBoxConformanceLevel.SelectionChangeCommitted+=delegate(object sender ,EventArgs e)
				{
					//This event won't be fired if there is already selected same item	
                    if (this.isSuppressed) return;
                    // The item text came from ConformanceToString and is turned back into a preset
                    // by ParseConformance, so both must agree on the strings.
                    publication.Pdf.ConformanceLevel = PdfOutputOptions.ParseConformance(comboBoxConformanceLevel.SelectedItem.ToString());
                    this.RaiseClicked();
                };//end event
			comboBoxIccProfileRegistryName.SelectionChangeCommitted+=delegate(object sender ,EventArgs e){
				//This event won't be fired if there is already selected same item
				if(!this.isSuppressed && !this.isSuppressed) //not filling from options
                {
					// Stores the chosen name as text; "custom" is stored like any other entry.
					publication.Pdf.RegistryName=comboBoxIccProfileRegistryName.SelectedItem.ToString();
					this.RaiseClicked();
				} //end if
			};//end event
		}//-------------------
		/// <summary>
		/// Sets up the "Custom ICC Profile..." combobox
		/// </summary>
		private void SetupIccProfileComboBox()
		{
            //Setup this combobox
			comboBoxIccProfileFile.ThemeStyle.DisabledAltColor=System.Drawing.Color.FromKnownColor(KnownColor.Window);
			// An empty path shows no placeholder text.
			comboBoxIccProfileFile.ThemeStyle.DefaultText = string.Empty;
			// Display text for paths passes through Resources2.FormatPath.
			comboBoxIccProfileFile.ThemeStyle.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);
			// The rule passed here returns true only for a path that exists on disk.
			comboBoxIccProfileFile.ThemeStyle.EnabledRule = new ThemeStyle.TextFilter(delegate(string path) { return File.Exists(path); });
		}//-------------------
		/// <summary>
		/// Loads data to Pdf Mode checkbox
		/// </summary>
		private void LoadPdfMode()
		{
			// May run the PDF Mode handler, which writes the same value back to Resources2.
			checkBoxPdfMode.Checked=Resources2.PDFMode;
		}//-------------------
		/// <summary>
		/// Loads data to ConformanceLevel Combobox
		/// </summary>
		private void LoadConformanceLevels()
		{
		    // Seven presets in fixed order; ApplyLayout selects among them by string equality.
		    comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.Default));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfA1a));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfA1b));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfX1a2001));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfX1a2003));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfX32002));
			comboBoxConformanceLevel.Items.Add(PdfOutputOptions.ConformanceToString(ConfigurationPreset.PdfX32003));
		}//-------------------
		/// <summary>
		/// Loads data to ICC Profile Registry Name Combobox
		/// </summary>
		private void LoadRegistryNames()
		{
            // "custom" is always the first entry and is selected by default.
            comboBoxIccProfileRegistryName.Items.Add("custom");
			comboBoxIccProfileRegistryName.SelectedIndex=0;
			IccStore store=new IccStore();
			store.LoadResources();
			// Only the first registry's profiles are listed. If that entry is not an IccRegistry,
			// the cast gives null and only "custom" remains.
			IccStore.IccRegistry registry=store.Registries[0] as IccStore.IccRegistry;
			if(registry == null) return;
			foreach(IccStore.IccProfile profile in registry.Profiles)
			{
				comboBoxIccProfileRegistryName.Items.Add(profile.Name);
			}//end foreach
		}//-------------------
		#region ConfigurationControlBase Members
		/// <summary>
		/// Fills data from publication
		/// </summary>
		public override void ApplyLayout()
		{
            // Suppression keeps the encoding handler from writing the loaded value back.
            isSuppressed = true;
            checkBoxUseEncoding.Checked=publication.Pdf.UseEncoding;
            isSuppressed = false;

			//Load PDFMode dependant stuff
			if(checkBoxPdfMode.Checked) //pdf mode
            {
				//PDF Conformance
				checkBoxUseOnlyStandardType1Fonts.Checked=publication.Pdf.UseStandardType1OnlyFonts;
				// When only-standard is on, its handler has already checked the standard box, so
				// the stored UseStandardType1Fonts is not read.
				if(!publication.Pdf.UseStandardType1OnlyFonts) // if not only standard then 
                {
					checkBoxUseStandardType1Fonts.Checked=publication.Pdf.UseStandardType1Fonts;
				} //end if
			}//end if(checkBoxPdfMode.Checked) //pdf mode
            else
            {//not pdf mode
				// Outside PDF mode both Type1 boxes are cleared and locked, whatever the
				// publication holds.
				checkBoxUseOnlyStandardType1Fonts.Checked=false;
				checkBoxUseStandardType1Fonts.Checked=false;
				checkBoxUseOnlyStandardType1Fonts.Enabled=false;
				checkBoxUseStandardType1Fonts.Enabled=false;
			}//end else
			//conformance level
            isSuppressed = true;
			// Suppression covers this block mainly for the ICC file combo's TextChanged handler.
			// Setting SelectedItem in code does not raise SelectionChangeCommitted.
			comboBoxConformanceLevel.SelectedItem=PdfOutputOptions.ConformanceToString(publication.Pdf.ConformanceLevel);
			// ICC Profile File
            comboBoxIccProfileFile.ThemeStyle.Text = publication.Pdf.IccProfile;
			//ICC Profile registry name
			comboBoxIccProfileRegistryName.SelectedItem=publication.Pdf.RegistryName;
            // Cleared only after all three selections, so later user edits are written back again.
            isSuppressed = false;
		} //end ApplyLayout()
		#endregion //ConfigurationControlBase members
	} //end class
} // end namespace
