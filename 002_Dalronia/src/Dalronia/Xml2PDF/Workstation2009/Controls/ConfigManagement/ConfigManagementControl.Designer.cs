namespace Dalronia.Xml2PDF.Workstation2009.Controls.ConfigManagement
{
    internal partial class ConfigManagementControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PropertyGrid propertyGridConfiguration;
        private System.Windows.Forms.ToolTip toolTip;
        private App.Ui.Controls.ImageButton buttonCreateNewConfig;
        private App.Ui.Controls.ImageButton buttonOpenConfig;
        private App.Ui.Controls.ImageButton buttonDuplicate;
        private CertificateComboBox comboBoxConfig;
        private App.Ui.Controls.ImageButton buttonResetConfig;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                typeof(ConfigManagementControl));
            this.propertyGridConfiguration =
                new System.Windows.Forms.PropertyGrid();
            this.buttonCreateNewConfig = new App.Ui.Controls.ImageButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOpenConfig = new App.Ui.Controls.ImageButton();
            this.buttonDuplicate = new App.Ui.Controls.ImageButton();
            this.buttonResetConfig = new App.Ui.Controls.ImageButton();
            this.comboBoxConfig = new CertificateComboBox();
            this.SuspendLayout();
            // 
            // propertyGridConfiguration
            // 
            this.propertyGridConfiguration.Anchor =
                ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right;
            this.propertyGridConfiguration.Location = new System.Drawing.Point(3, 0);
            this.propertyGridConfiguration.Name = "propertyGridConfiguration";
            this.propertyGridConfiguration.SelectedObject = this.buttonCreateNewConfig;
            this.propertyGridConfiguration.Size = new System.Drawing.Size(436, 225);
            this.propertyGridConfiguration.TabIndex = 3;
            this.propertyGridConfiguration.ToolbarVisible = false;
            // 
            // buttonCreateNewConfig
            // 
            this.buttonCreateNewConfig.Anchor =
                ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonCreateNewConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonCreateNewConfig.Image = (System.Drawing.Image)(
                resources.GetObject("buttonCreateNewConfig.Image"));
            this.buttonCreateNewConfig.Location = new System.Drawing.Point(337, 231);
            this.buttonCreateNewConfig.Name = "buttonCreateNewConfig";
            this.buttonCreateNewConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonCreateNewConfig.Style = App.Ui.Styling.VisualStyle.Office2007Black;
            this.buttonCreateNewConfig.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonCreateNewConfig, "Create new config...");
            // 
            // buttonOpenConfig
            // 
            this.buttonOpenConfig.Anchor =
                ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonOpenConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOpenConfig.Image = (System.Drawing.Image)(
                resources.GetObject("buttonOpenConfig.Image"));
            this.buttonOpenConfig.Location = new System.Drawing.Point(364, 231);
            this.buttonOpenConfig.Name = "buttonOpenConfig";
            this.buttonOpenConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonOpenConfig.Style = App.Ui.Styling.VisualStyle.Office2007Black;
            this.buttonOpenConfig.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonOpenConfig, "Open config...");
            // 
            // buttonDuplicate
            // 
            this.buttonDuplicate.Anchor =
                ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonDuplicate.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDuplicate.Image = (System.Drawing.Image)(
                resources.GetObject("buttonDuplicate.Image"));
            this.buttonDuplicate.Location = new System.Drawing.Point(388, 231);
            this.buttonDuplicate.Name = "buttonDuplicate";
            this.buttonDuplicate.Size = new System.Drawing.Size(21, 21);
            this.buttonDuplicate.Style = App.Ui.Styling.VisualStyle.Office2007Black;
            this.buttonDuplicate.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonDuplicate, "Duplicate config...");
            // 
            // buttonResetConfig
            // 
            this.buttonResetConfig.Anchor =
                ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonResetConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonResetConfig.Image = (System.Drawing.Image)(
                resources.GetObject("buttonResetConfig.Image"));
            this.buttonResetConfig.Location = new System.Drawing.Point(415, 231);
            this.buttonResetConfig.Name = "buttonResetConfig";
            this.buttonResetConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonResetConfig.Style = App.Ui.Styling.VisualStyle.Office2007Black;
            this.buttonResetConfig.TabIndex = 12;
            this.toolTip.SetToolTip(this.buttonResetConfig, "Reset current config to factory settings");
            // 
            // comboBoxConfig
            // 
            this.comboBoxConfig.Anchor =
                (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxConfig.BackColor = System.Drawing.Color.LightGray;
            this.comboBoxConfig.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxConfig.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxConfig.FormattingEnabled = true;
            this.comboBoxConfig.Location = new System.Drawing.Point(3, 231);
            this.comboBoxConfig.Name = "comboBoxConfig";
            this.comboBoxConfig.Size = new System.Drawing.Size(328, 21);
            this.comboBoxConfig.TabIndex = 11;
            this.comboBoxConfig.Text = "Configuration File";
            // 
            // ConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonResetConfig);
            this.Controls.Add(this.comboBoxConfig);
            this.Controls.Add(this.buttonDuplicate);
            this.Controls.Add(this.buttonOpenConfig);
            this.Controls.Add(this.buttonCreateNewConfig);
            this.Controls.Add(this.propertyGridConfiguration);
            this.MinimumSize = new System.Drawing.Size(0, 250);
            this.Name = "ConfigurationControl";
            this.Size = new System.Drawing.Size(439, 256);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
