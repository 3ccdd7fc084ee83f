namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
    partial class PdfOutputConfigurationControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponents()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfOutputConfigurationControl));
            this.groupBoxConformance = new System.Windows.Forms.GroupBox();
            this.labelCustomICCProfile = new System.Windows.Forms.Label();
            this.labelICCProfileRegistryName = new System.Windows.Forms.Label();
            this.buttonBrowseICCProfile = new Ui.Controls.BrowseButton();
            this.comboBoxICCProfileFile = new FileComboBox();
            this.labelConformaceLevel = new System.Windows.Forms.Label();
            this.comboBoxICCProfileRegistryName = new System.Windows.Forms.ComboBox();
            this.comboBoxConformanceLevel = new System.Windows.Forms.ComboBox();
            this.groupBoxPDFSpecificFeatures = new System.Windows.Forms.GroupBox();
            this.checkBoxUseStandardType1Fonts = new System.Windows.Forms.CheckBox();
            this.checkBoxUseOnlyStandardType1Fonts = new System.Windows.Forms.CheckBox();
            this.checkBoxPDFMode = new System.Windows.Forms.CheckBox();
            this.checkBoxUseEncoding = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxUseBookmarks = new System.Windows.Forms.CheckBox();
            this.groupBoxConformance.SuspendLayout();
            this.groupBoxPDFSpecificFeatures.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConformance
            // 
            this.groupBoxConformance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxConformance.Controls.Add(this.labelCustomICCProfile);
            this.groupBoxConformance.Controls.Add(this.labelICCProfileRegistryName);
            this.groupBoxConformance.Controls.Add(this.buttonBrowseICCProfile);
            this.groupBoxConformance.Controls.Add(this.comboBoxICCProfileFile);
            this.groupBoxConformance.Controls.Add(this.labelConformaceLevel);
            this.groupBoxConformance.Controls.Add(this.comboBoxICCProfileRegistryName);
            this.groupBoxConformance.Controls.Add(this.comboBoxConformanceLevel);
            this.groupBoxConformance.Location = new System.Drawing.Point(3, 3);
            this.groupBoxConformance.Name = "groupBoxConformance";
            this.groupBoxConformance.Size = new System.Drawing.Size(467, 104);
            this.groupBoxConformance.TabIndex = 0;
            this.groupBoxConformance.TabStop = false;
            this.groupBoxConformance.Text = "PDF Conformance Settings";
            // 
            // labelICCProfileRegistryName
            // 
            this.labelICCProfileRegistryName.AutoSize = true;
            this.labelICCProfileRegistryName.Location = new System.Drawing.Point(6, 50);
            this.labelICCProfileRegistryName.Name = "labelICCProfileRegistryName";
            this.labelICCProfileRegistryName.Size = new System.Drawing.Size(138, 13);
            this.labelICCProfileRegistryName.TabIndex = 5;
            this.labelICCProfileRegistryName.Text = "ICC Profile\'s Registry Name:";
            // 
            // labelCustomICCProfile
            // 
            this.labelCustomICCProfile.AutoSize = true;
            this.labelCustomICCProfile.Location = new System.Drawing.Point(6, 77);
            this.labelCustomICCProfile.Name = "labelCustomICCProfile";
            this.labelCustomICCProfile.Size = new System.Drawing.Size(78, 13);
            this.labelCustomICCProfile.TabIndex = 5;
            this.labelCustomICCProfile.Text = "ICC Profile File:";
            // 
            // buttonBrowseICCProfile
            // 
            this.buttonBrowseICCProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseICCProfile.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBrowseICCProfile.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseICCProfile.Image")));
            this.buttonBrowseICCProfile.Location = new System.Drawing.Point(440, 74);
            this.buttonBrowseICCProfile.Name = "buttonBrowseICCProfile";
            this.buttonBrowseICCProfile.Size = new System.Drawing.Size(21, 20);
            this.buttonBrowseICCProfile.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonBrowseICCProfile.TabIndex = 4;
            // 
            // comboBoxICCProfileFile
            // 
            this.comboBoxICCProfileFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxICCProfileFile.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxICCProfileFile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxICCProfileFile.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxICCProfileFile.FormattingEnabled = true;
            this.comboBoxICCProfileFile.Location = new System.Drawing.Point(150, 74);
            this.comboBoxICCProfileFile.Name = "comboBoxICCProfileFile";
            this.comboBoxICCProfileFile.Size = new System.Drawing.Size(284, 21);
            this.comboBoxICCProfileFile.TabIndex = 3;
            // 
            // labelConformaceLevel
            // 
            this.labelConformaceLevel.AutoSize = true;
            this.labelConformaceLevel.Location = new System.Drawing.Point(6, 23);
            this.labelConformaceLevel.Name = "labelConformaceLevel";
            this.labelConformaceLevel.Size = new System.Drawing.Size(102, 13);
            this.labelConformaceLevel.TabIndex = 1;
            this.labelConformaceLevel.Text = "Conformance Level:";
            // 
            // comboBoxICCProfileRegistryName
            // 
            this.comboBoxICCProfileRegistryName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxICCProfileRegistryName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxICCProfileRegistryName.FormattingEnabled = true;
            this.comboBoxICCProfileRegistryName.Location = new System.Drawing.Point(150, 47);
            this.comboBoxICCProfileRegistryName.Name = "comboBoxICCProfileRegistryName";
            this.comboBoxICCProfileRegistryName.Size = new System.Drawing.Size(284, 21);
            this.comboBoxICCProfileRegistryName.TabIndex = 0;
            // 
            // comboBoxConformanceLevel
            // 
            this.comboBoxConformanceLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxConformanceLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConformanceLevel.FormattingEnabled = true;
            this.comboBoxConformanceLevel.Location = new System.Drawing.Point(150, 20);
            this.comboBoxConformanceLevel.Name = "comboBoxConformanceLevel";
            this.comboBoxConformanceLevel.Size = new System.Drawing.Size(284, 21);
            this.comboBoxConformanceLevel.TabIndex = 0;
            // 
            // groupBoxPDFSpecificFeatures
            // 
            this.groupBoxPDFSpecificFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPDFSpecificFeatures.Controls.Add(this.checkBoxUseStandardType1Fonts);
            this.groupBoxPDFSpecificFeatures.Controls.Add(this.checkBoxUseOnlyStandardType1Fonts);
            this.groupBoxPDFSpecificFeatures.Controls.Add(this.checkBoxPDFMode);
            this.groupBoxPDFSpecificFeatures.Controls.Add(this.checkBoxUseBookmarks);
            this.groupBoxPDFSpecificFeatures.Controls.Add(this.checkBoxUseEncoding);
            this.groupBoxPDFSpecificFeatures.Location = new System.Drawing.Point(3, 113);
            this.groupBoxPDFSpecificFeatures.Name = "groupBoxPDFSpecificFeatures";
            this.groupBoxPDFSpecificFeatures.Size = new System.Drawing.Size(467, 137);
            this.groupBoxPDFSpecificFeatures.TabIndex = 1;
            this.groupBoxPDFSpecificFeatures.TabStop = false;
            this.groupBoxPDFSpecificFeatures.Text = "PDF Specific Features";
            // 
            // checkBoxUseStandardType1Fonts
            // 
            this.checkBoxUseStandardType1Fonts.AutoSize = true;
            this.checkBoxUseStandardType1Fonts.Location = new System.Drawing.Point(16, 112);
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
            this.checkBoxUseOnlyStandardType1Fonts.Location = new System.Drawing.Point(16, 89);
            this.checkBoxUseOnlyStandardType1Fonts.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
            this.checkBoxUseOnlyStandardType1Fonts.Name = "checkBoxUseOnlyStandardType1Fonts";
            this.checkBoxUseOnlyStandardType1Fonts.Size = new System.Drawing.Size(180, 17);
            this.checkBoxUseOnlyStandardType1Fonts.TabIndex = 1;
            this.checkBoxUseOnlyStandardType1Fonts.Text = "Use Only Standard  Type1 Fonts";
            this.checkBoxUseOnlyStandardType1Fonts.UseVisualStyleBackColor = true;
            // 
            // checkBoxPDFMode
            // 
            this.checkBoxPDFMode.AutoSize = true;
            this.checkBoxPDFMode.Location = new System.Drawing.Point(9, 66);
            this.checkBoxPDFMode.Name = "checkBoxPDFMode";
            this.checkBoxPDFMode.Size = new System.Drawing.Size(77, 17);
            this.checkBoxPDFMode.TabIndex = 0;
            this.checkBoxPDFMode.Text = "PDF Mode";
            this.toolTip.SetToolTip(this.checkBoxPDFMode, "Forces formatting to PDF only and enables usage of Type1 fonts");
            this.checkBoxPDFMode.UseVisualStyleBackColor = true;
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
            // checkBoxUseBookmarks
            // 
            this.checkBoxUseBookmarks.AutoSize = true;
            this.checkBoxUseBookmarks.Location = new System.Drawing.Point(9, 43);
            this.checkBoxUseBookmarks.Name = "checkBoxUseBookmarks";
            this.checkBoxUseBookmarks.Size = new System.Drawing.Size(101, 17);
            this.checkBoxUseBookmarks.TabIndex = 0;
            this.checkBoxUseBookmarks.Text = "Use Bookmarks";
            this.checkBoxUseBookmarks.UseVisualStyleBackColor = true;
            // 
            // PdfOutputConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxPDFSpecificFeatures);
            this.Controls.Add(this.groupBoxConformance);
            this.Name = "PDFOutputConfigurationControl";
            this.Size = new System.Drawing.Size(473, 255);
            this.groupBoxConformance.ResumeLayout(false);
            this.groupBoxConformance.PerformLayout();
            this.groupBoxPDFSpecificFeatures.ResumeLayout(false);
            this.groupBoxPDFSpecificFeatures.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.GroupBox groupBoxConformance;
        private System.Windows.Forms.Label labelConformaceLevel;
        private System.Windows.Forms.ComboBox comboBoxConformanceLevel;
        private Ui.Controls.BrowseButton buttonBrowseICCProfile;
        private FileComboBox comboBoxICCProfileFile;
        private System.Windows.Forms.Label labelICCProfileRegistryName;
        private System.Windows.Forms.Label labelCustomICCProfile;
        private System.Windows.Forms.ComboBox comboBoxICCProfileRegistryName;
        private System.Windows.Forms.GroupBox groupBoxPDFSpecificFeatures;
        private System.Windows.Forms.CheckBox checkBoxUseStandardType1Fonts;
        private System.Windows.Forms.CheckBox checkBoxUseOnlyStandardType1Fonts;
        private System.Windows.Forms.CheckBox checkBoxPDFMode;
        private System.Windows.Forms.CheckBox checkBoxUseEncoding;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox checkBoxUseBookmarks;
    }
}
