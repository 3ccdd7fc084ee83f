/*
 * Edits the digital-signature part of the shared publisher settings: a certificate path, the
 * certificate password, and optional signer name, reason, location and contact info. The path
 * comes from a recent-items combo box or a file dialog. The constructor builds the controls,
 * attaches handlers, sets up the combo box, loads the current values and then fills the recent
 * certificate list. Each handler copies one control value into Settings.Security and calls
 * OnSettingsChanged. The isLoading flag set by LoadSettings keeps those handlers quiet while the
 * controls are filled from the settings.
 */
using System.Windows.Forms;
using Dalronia.Xml2PDF.Workstation.Utils;

namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
    internal class DigitalSignatureConfigurationControl : ConfigurationControlBase
    {
        /// <summary>
        /// Handlers are attached before LoadSettings runs, so the values it writes into the
        /// controls do raise the change events. The isLoading guard inside each handler is what
        /// stops those values from being copied back and reported as edits.
        /// </summary>
        public DigitalSignatureConfigurationControl( Dalronia.Publisher.PublisherConfigurationSection publisherSettings )
            : base( publisherSettings )
        {
            InitializeComponent();

            InitEventHandlers();
            InitializeControls();
            LoadSettings();

            SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.DigitalCertificate, comboBoxCertificatePath);
        }

        private void InitEventHandlers()
        {
            // Typing in the path and committing a list choice both go through Comboboxitems, so
            // the stored CertificatePath follows the combo text either way.
            comboBoxCertificatePath.TextChanged += (sender, args) => this.Comboboxitems();
            // The recent list is refilled every time the drop-down opens, so certificates added
            // with the browse button after construction appear in it.
            comboBoxCertificatePath.DropDown += (sender, args) => SettingsHelper.FillRecentItems(SettingsHelper.RecentListKind.DigitalCertificate, comboBoxCertificatePath);
            comboBoxCertificatePath.SelectionChangeCommitted += (sender, args) => this.Comboboxitems();
            // A cancelled dialog leaves the path and recent list unchanged. An accepted file
            // becomes the combo text and is added to the recent certificate list.
            buttonBrowseCertificate.Click += (sender, args) =>
            {
                var dialog = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.CertificateFile);
                if (dialog.DialogResult != DialogResult.OK)
                    return;

                comboBoxCertificatePath.ComboBoxExtendedStyle.Text = dialog.FileName;
                SettingsHelper.AddRecentItem(SettingsHelper.RecentListKind.DigitalCertificate, dialog.FileName);
            };
            textBoxCertificatePassword.TextChanged += (sender, args) =>
            {
                if( this.isLoading )
                    return;

                this.Settings.Security.CertificatePassword = textBoxCertificatePassword.Text;
                base.OnSettingsChanged();
            };
            textBoxSignerName.TextChanged += (sender, args) =>
            {
                if( this.isLoading )
                    return;

                this.Settings.Security.SignerName = textBoxSignerName.Text;
                base.OnSettingsChanged();
            };
            textBoxSigningReason.TextChanged += (sender, args) =>
            {
                if( this.isLoading )
                    return;

                this.Settings.Security.SigningReason = textBoxSigningReason.Text;
                base.OnSettingsChanged();
            };
            textBoxSignerLocation.TextChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.SignerLocation = textBoxSignerLocation.Text;
                base.OnSettingsChanged();
            };
            textBoxSignerContactInfo.TextChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.SignerContactInfo = textBoxSignerContactInfo.Text;
                base.OnSettingsChanged();
            };
        }

        private void InitializeControls()
        {
            // The formatter passes items through SettingsHelper.ToDisplayName for display. The
            // validator accepts a string only when File.Exists finds a file at that path, so a
            // nonexistent, empty or directory path fails it.
            comboBoxCertificatePath.ComboBoxExtendedStyle.Formatter = new ThemeColors.TextFormatter(SettingsHelper.ToDisplayName);
            comboBoxCertificatePath.ComboBoxExtendedStyle.ColorCDisabled = System.Drawing.SystemColors.Window;
            comboBoxCertificatePath.ComboBoxExtendedStyle.Validator = s =>
            {
                if (System.IO.File.Exists(s))
                    return true;

                return false;
            };
        }

        /// <summary>
        /// Shared by the text and selection events. Outside loading, it stores the combo's
        /// ComboBoxExtendedStyle.Text as the certificate path and raises the settings-changed
        /// notification.
        /// </summary>
        private void Comboboxitems()
        {
            if (isLoading)
                return;

            Settings.Security.CertificatePath = comboBoxCertificatePath.ComboBoxExtendedStyle.Text;
            base.OnSettingsChanged();
        }

        /// <summary>
        /// Pushes Settings.Security into the controls with isLoading set. The TextChanged handlers
        /// still fire but return early, so nothing is written back or reported as changed.
        /// </summary>
        public override void LoadSettings()
        {
            isLoading = true;

            comboBoxCertificatePath.ComboBoxExtendedStyle.Text = Settings.Security.CertificatePath;
            textBoxCertificatePassword.Text = Settings.Security.CertificatePassword;
            textBoxSignerName.Text = Settings.Security.SignerName;
            textBoxSigningReason.Text = Settings.Security.SigningReason;
            textBoxSignerLocation.Text = Settings.Security.SignerLocation;
            textBoxSignerContactInfo.Text = Settings.Security.SignerContactInfo;

            isLoading = false;
        }

        /// <summary>
        /// components owns toolTip1, so disposing it here releases the tooltip along with the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DigitalSignatureConfigurationControl));
            this.groupBoxSignature = new System.Windows.Forms.GroupBox();
            this.textBoxCertificatePassword = new System.Windows.Forms.TextBox();
            this.labelCertificatePassword = new System.Windows.Forms.Label();
            this.labelCertificatePath = new System.Windows.Forms.Label();
            this.buttonBrowseCertificate = new global::Ui.Controls.BrowseButton();
            this.groupBoxOptionalData = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxSignerContactInfo = new System.Windows.Forms.TextBox();
            this.textBoxSignerLocation = new System.Windows.Forms.TextBox();
            this.textBoxSigningReason = new System.Windows.Forms.TextBox();
            this.labelSigningReason = new System.Windows.Forms.Label();
            this.textBoxSignerName = new System.Windows.Forms.TextBox();
            this.labelSignerName = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.comboBoxCertificatePath = new Dalronia.Xml2PDF.Workstation.Controls.PathComboBox();
            this.groupBoxSignature.SuspendLayout();
            this.groupBoxOptionalData.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSignature
            // 
            this.groupBoxSignature.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSignature.Controls.Add(this.comboBoxCertificatePath);
            this.groupBoxSignature.Controls.Add(this.textBoxCertificatePassword);
            this.groupBoxSignature.Controls.Add(this.labelCertificatePassword);
            this.groupBoxSignature.Controls.Add(this.labelCertificatePath);
            this.groupBoxSignature.Controls.Add(this.buttonBrowseCertificate);
            this.groupBoxSignature.Location = new System.Drawing.Point(3, 3);
            this.groupBoxSignature.Name = "groupBoxSignature";
            this.groupBoxSignature.Size = new System.Drawing.Size(570, 80);
            this.groupBoxSignature.TabIndex = 0;
            this.groupBoxSignature.TabStop = false;
            this.groupBoxSignature.Text = "Digital Signature";
            // 
            // textBoxCertificatePassword
            // 
            this.textBoxCertificatePassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCertificatePassword.Location = new System.Drawing.Point(99, 47);
            this.textBoxCertificatePassword.Name = "textBoxCertificatePassword";
            this.textBoxCertificatePassword.PasswordChar = '*';
            this.textBoxCertificatePassword.Size = new System.Drawing.Size(435, 20);
            this.textBoxCertificatePassword.TabIndex = 5;
            // 
            // labelCertificatePassword
            // 
            this.labelCertificatePassword.AutoSize = true;
            this.labelCertificatePassword.Location = new System.Drawing.Point(8, 50);
            this.labelCertificatePassword.Name = "labelCertificatePassword";
            this.labelCertificatePassword.Size = new System.Drawing.Size(56, 13);
            this.labelCertificatePassword.TabIndex = 4;
            this.labelCertificatePassword.Text = "Password:";
            // 
            // labelCertificatePath
            // 
            this.labelCertificatePath.AutoSize = true;
            this.labelCertificatePath.Location = new System.Drawing.Point(8, 23);
            this.labelCertificatePath.Name = "labelCertificatePath";
            this.labelCertificatePath.Size = new System.Drawing.Size(82, 13);
            this.labelCertificatePath.TabIndex = 2;
            this.labelCertificatePath.Text = "Certificate Path:";
            // 
            // buttonBrowseCertificate
            // 
            this.buttonBrowseCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseCertificate.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBrowseCertificate.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowseCertificate.Image")));
            this.buttonBrowseCertificate.Location = new System.Drawing.Point(540, 20);
            this.buttonBrowseCertificate.Name = "buttonBrowseCertificate";
            this.buttonBrowseCertificate.Size = new System.Drawing.Size(21, 20);
            this.buttonBrowseCertificate.Style = global::Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonBrowseCertificate.TabIndex = 1;
            this.toolTip1.SetToolTip(this.buttonBrowseCertificate, "Choose a certificate...");
            // 
            // groupBoxOptionalData
            // 
            this.groupBoxOptionalData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxOptionalData.Controls.Add(this.label2);
            this.groupBoxOptionalData.Controls.Add(this.label1);
            this.groupBoxOptionalData.Controls.Add(this.textBoxSignerContactInfo);
            this.groupBoxOptionalData.Controls.Add(this.textBoxSignerLocation);
            this.groupBoxOptionalData.Controls.Add(this.textBoxSigningReason);
            this.groupBoxOptionalData.Controls.Add(this.labelSigningReason);
            this.groupBoxOptionalData.Controls.Add(this.textBoxSignerName);
            this.groupBoxOptionalData.Controls.Add(this.labelSignerName);
            this.groupBoxOptionalData.Location = new System.Drawing.Point(3, 89);
            this.groupBoxOptionalData.Name = "groupBoxOptionalData";
            this.groupBoxOptionalData.Size = new System.Drawing.Size(570, 126);
            this.groupBoxOptionalData.TabIndex = 1;
            this.groupBoxOptionalData.TabStop = false;
            this.groupBoxOptionalData.Text = "Optional Signer Information";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Contact Info:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 74);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Location:";
            // 
            // textBoxSignerContactInfo
            // 
            this.textBoxSignerContactInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSignerContactInfo.Location = new System.Drawing.Point(99, 97);
            this.textBoxSignerContactInfo.Name = "textBoxSignerContactInfo";
            this.textBoxSignerContactInfo.Size = new System.Drawing.Size(435, 20);
            this.textBoxSignerContactInfo.TabIndex = 10;
            // 
            // textBoxSignerLocation
            // 
            this.textBoxSignerLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSignerLocation.Location = new System.Drawing.Point(99, 71);
            this.textBoxSignerLocation.Name = "textBoxSignerLocation";
            this.textBoxSignerLocation.Size = new System.Drawing.Size(435, 20);
            this.textBoxSignerLocation.TabIndex = 9;
            // 
            // textBoxSigningReason
            // 
            this.textBoxSigningReason.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSigningReason.Location = new System.Drawing.Point(99, 45);
            this.textBoxSigningReason.Name = "textBoxSigningReason";
            this.textBoxSigningReason.Size = new System.Drawing.Size(435, 20);
            this.textBoxSigningReason.TabIndex = 8;
            // 
            // labelSigningReason
            // 
            this.labelSigningReason.AutoSize = true;
            this.labelSigningReason.Location = new System.Drawing.Point(8, 48);
            this.labelSigningReason.Name = "labelSigningReason";
            this.labelSigningReason.Size = new System.Drawing.Size(85, 13);
            this.labelSigningReason.TabIndex = 7;
            this.labelSigningReason.Text = "Signing Reason:";
            // 
            // textBoxSignerName
            // 
            this.textBoxSignerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSignerName.Location = new System.Drawing.Point(99, 19);
            this.textBoxSignerName.Name = "textBoxSignerName";
            this.textBoxSignerName.Size = new System.Drawing.Size(435, 20);
            this.textBoxSignerName.TabIndex = 6;
            // 
            // labelSignerName
            // 
            this.labelSignerName.AutoSize = true;
            this.labelSignerName.Location = new System.Drawing.Point(8, 22);
            this.labelSignerName.Name = "labelSignerName";
            this.labelSignerName.Size = new System.Drawing.Size(38, 13);
            this.labelSignerName.TabIndex = 3;
            this.labelSignerName.Text = "Name:";
            // 
            // comboBoxCertificatePath
            // 
            this.comboBoxCertificatePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxCertificatePath.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxCertificatePath.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxCertificatePath.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxCertificatePath.FormattingEnabled = true;
            this.comboBoxCertificatePath.Location = new System.Drawing.Point(99, 19);
            this.comboBoxCertificatePath.Name = "comboBoxCertificatePath";
            this.comboBoxCertificatePath.Size = new System.Drawing.Size(435, 21);
            this.comboBoxCertificatePath.TabIndex = 6;
            // 
            // DigitalSignatureConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxOptionalData);
            this.Controls.Add(this.groupBoxSignature);
            this.Name = "DigitalSignatureConfigurationControl";
            this.Size = new System.Drawing.Size(576, 218);
            this.groupBoxSignature.ResumeLayout(false);
            this.groupBoxSignature.PerformLayout();
            this.groupBoxOptionalData.ResumeLayout(false);
            this.groupBoxOptionalData.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxSignature;
        private System.Windows.Forms.GroupBox groupBoxOptionalData;
        private global::Ui.Controls.BrowseButton buttonBrowseCertificate;
        private System.Windows.Forms.TextBox textBoxCertificatePassword;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label labelCertificatePath;
        private System.Windows.Forms.TextBox textBoxSignerContactInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxSignerLocation;
        private System.Windows.Forms.TextBox textBoxSigningReason;
        private System.Windows.Forms.Label labelSigningReason;
        private System.Windows.Forms.TextBox textBoxSignerName;
        private System.Windows.Forms.Label labelSignerName;
        private System.Windows.Forms.Label labelCertificatePassword;
        private Dalronia.Xml2PDF.Workstation.Controls.PathComboBox comboBoxCertificatePath;
    }
}
