namespace Dalronia.Xml2PDF.Workstation
{
    partial class RegistrationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationForm));
            this.textBoxHardwareKey = new System.Windows.Forms.TextBox();
            this.buttonRegister = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
            this.labelHardwareKey = new System.Windows.Forms.Label();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.panelInvalidSerial = new System.Windows.Forms.Panel();
            this.labelInvalidSerial = new System.Windows.Forms.Label();
            this.pictureBoxInvalidSerial = new System.Windows.Forms.PictureBox();
            this.pictureBoxValidSerial = new System.Windows.Forms.PictureBox();
            this.panelInvalidSerial.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInvalidSerial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxValidSerial)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxHardwareKey
            // 
            this.textBoxHardwareKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxHardwareKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxHardwareKey.Location = new System.Drawing.Point(12, 25);
            this.textBoxHardwareKey.Name = "textBoxHardwareKey";
            this.textBoxHardwareKey.ReadOnly = true;
            this.textBoxHardwareKey.Size = new System.Drawing.Size(439, 21);
            this.textBoxHardwareKey.TabIndex = 0;
            this.textBoxHardwareKey.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // buttonRegister
            // 
            this.buttonRegister.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRegister.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonRegister.Enabled = false;
            this.buttonRegister.Location = new System.Drawing.Point(295, 162);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new System.Drawing.Size(75, 23);
            this.buttonRegister.TabIndex = 1;
            this.buttonRegister.Text = "Register";
            this.buttonRegister.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(376, 162);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxSerialNumber
            // 
            this.textBoxSerialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSerialNumber.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxSerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxSerialNumber.Location = new System.Drawing.Point(12, 74);
            this.textBoxSerialNumber.MaxLength = 95;
            this.textBoxSerialNumber.Multiline = true;
            this.textBoxSerialNumber.Name = "textBoxSerialNumber";
            this.textBoxSerialNumber.Size = new System.Drawing.Size(439, 40);
            this.textBoxSerialNumber.TabIndex = 3;
            this.textBoxSerialNumber.TextChanged += new System.EventHandler(this.textBoxSerialNumber_TextChanged);
            // 
            // labelHardwareKey
            // 
            this.labelHardwareKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHardwareKey.AutoSize = true;
            this.labelHardwareKey.Location = new System.Drawing.Point(12, 9);
            this.labelHardwareKey.Name = "labelHardwareKey";
            this.labelHardwareKey.Size = new System.Drawing.Size(440, 13);
            this.labelHardwareKey.TabIndex = 4;
            this.labelHardwareKey.Text = "This is your hardware key. Please be ready to provide this key while purchasing t" +
                "he product.";
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSerialNumber.AutoSize = true;
            this.labelSerialNumber.Location = new System.Drawing.Point(12, 58);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.Size = new System.Drawing.Size(273, 13);
            this.labelSerialNumber.TabIndex = 5;
            this.labelSerialNumber.Text = "Please type or paste your serial number in the field below";
            // 
            // panelInvalidSerial
            // 
            this.panelInvalidSerial.BackColor = System.Drawing.SystemColors.Info;
            this.panelInvalidSerial.Controls.Add(this.labelInvalidSerial);
            this.panelInvalidSerial.Controls.Add(this.pictureBoxInvalidSerial);
            this.panelInvalidSerial.Location = new System.Drawing.Point(12, 120);
            this.panelInvalidSerial.Name = "panelInvalidSerial";
            this.panelInvalidSerial.Size = new System.Drawing.Size(439, 38);
            this.panelInvalidSerial.TabIndex = 6;
            // 
            // labelInvalidSerial
            // 
            this.labelInvalidSerial.Location = new System.Drawing.Point(41, 3);
            this.labelInvalidSerial.Name = "labelInvalidSerial";
            this.labelInvalidSerial.Size = new System.Drawing.Size(395, 31);
            this.labelInvalidSerial.TabIndex = 1;
            this.labelInvalidSerial.Text = "The serial you\'ve entered cannot be used to register this product on your machine" +
                ". Probably it is intended for some other machine or expired.";
            // 
            // pictureBoxInvalidSerial
            // 
            this.pictureBoxInvalidSerial.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxInvalidSerial.Image")));
            this.pictureBoxInvalidSerial.InitialImage = null;
            this.pictureBoxInvalidSerial.Location = new System.Drawing.Point(3, 3);
            this.pictureBoxInvalidSerial.Name = "pictureBoxInvalidSerial";
            this.pictureBoxInvalidSerial.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxInvalidSerial.TabIndex = 0;
            this.pictureBoxInvalidSerial.TabStop = false;
            // 
            // pictureBoxValidSerial
            // 
            this.pictureBoxValidSerial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxValidSerial.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxValidSerial.Image")));
            this.pictureBoxValidSerial.InitialImage = null;
            this.pictureBoxValidSerial.Location = new System.Drawing.Point(273, 166);
            this.pictureBoxValidSerial.Name = "pictureBoxValidSerial";
            this.pictureBoxValidSerial.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxValidSerial.TabIndex = 7;
            this.pictureBoxValidSerial.TabStop = false;
            // 
            // RegistrationForm
            // 
            this.AcceptButton = this.buttonRegister;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(463, 192);
            this.Controls.Add(this.pictureBoxValidSerial);
            this.Controls.Add(this.panelInvalidSerial);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.labelHardwareKey);
            this.Controls.Add(this.textBoxSerialNumber);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.textBoxHardwareKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistrationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "<...dynamic text...>";
            this.panelInvalidSerial.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInvalidSerial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxValidSerial)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxHardwareKey;
        private System.Windows.Forms.Button buttonRegister;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxSerialNumber;
        private System.Windows.Forms.Label labelHardwareKey;
        private System.Windows.Forms.Label labelSerialNumber;
        private System.Windows.Forms.Panel panelInvalidSerial;
        private System.Windows.Forms.Label labelInvalidSerial;
        private System.Windows.Forms.PictureBox pictureBoxInvalidSerial;
        private System.Windows.Forms.PictureBox pictureBoxValidSerial;
    }
}
