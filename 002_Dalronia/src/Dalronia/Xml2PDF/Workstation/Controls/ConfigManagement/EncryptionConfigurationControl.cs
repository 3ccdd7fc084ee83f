/*
 * Edits the encryption part of the shared publisher settings: user and owner passwords, plus four
 * permission flags for content extraction, modification, low-quality printing and high-quality
 * printing. The constructor builds the controls, attaches handlers and then loads the current
 * values. Each handler writes one control value to the matching Settings.Security property and
 * calls OnSettingsChanged. The handlers skip that work while LoadSettings has isLoading set.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
	internal class EncryptionConfigurationControl : ConfigurationControlBase
    {
        /// <summary>
        /// InitEventHandlers must run after InitializeComponent, because it subscribes to controls
        /// created there. LoadSettings comes last so the initial fill goes through the isLoading
        /// guard.
        /// </summary>
        public EncryptionConfigurationControl( Dalronia.Publisher.PublisherConfigurationSection publisherSettings )
            : base( publisherSettings )
        {
            InitializeComponent();
            InitEventHandlers();
            this.LoadSettings();
        }

        void InitEventHandlers()
        {
            // Each checkbox maps to one permission flag. For example, clearing checkBoxCanPrint
            // sets CanPrintDocument to false and raises one settings-changed notification, while
            // the other flags keep their values.
            checkBoxCanExtract.CheckedChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.CanExtractContent = this.checkBoxCanExtract.Checked;
                base.OnSettingsChanged();
            };
            this.checkBoxCanModify.CheckedChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.CanModifyContents = this.checkBoxCanModify.Checked;
                base.OnSettingsChanged();
            };
            this.checkBoxCanPrint.CheckedChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.CanPrintDocument = this.checkBoxCanPrint.Checked;
                base.OnSettingsChanged();
            };
            this.checkBoxCanPrintHQ.CheckedChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.CanPrintFaithfulVersion = this.checkBoxCanPrintHQ.Checked;
                base.OnSettingsChanged();
            };
            
            // Passwords are stored on every text change, so typing a five-character password
            // raises five settings-changed notifications, each carrying the partial text so far.
            this.textBoxUserPassword.TextChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.UserPassword = this.textBoxUserPassword.Text;
                base.OnSettingsChanged();
            };
            this.textBoxOwnerPassword.TextChanged += (sender, args) =>
            {
                if (this.isLoading)
                    return;

                this.Settings.Security.OwnerPassword = this.textBoxOwnerPassword.Text;
                base.OnSettingsChanged();
            };
        }

        /// <summary>
        /// Passwords are restored before permissions. The order does not matter to the handlers,
        /// because every one of them returns early while isLoading is true.
        /// </summary>
        public override void LoadSettings()
        {
            this.isLoading = true;

            /* Passwords */
            this.textBoxUserPassword.Text = this.Settings.Security.UserPassword;
            this.textBoxOwnerPassword.Text = this.Settings.Security.OwnerPassword;
            /* Permissions */
            this.checkBoxCanExtract.Checked = this.Settings.Security.CanExtractContent;
            this.checkBoxCanModify.Checked = this.Settings.Security.CanModifyContents;
            this.checkBoxCanPrint.Checked = this.Settings.Security.CanPrintDocument;
            this.checkBoxCanPrintHQ.Checked = this.Settings.Security.CanPrintFaithfulVersion;

            this.isLoading = false;
        }

        #region Disposal

        /// <summary>
        /// Disposes the components container only when managed resources are being released and the
        /// container exists, then lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxPermissions = new System.Windows.Forms.GroupBox();
            this.checkBoxCanPrintHQ = new System.Windows.Forms.CheckBox();
            this.checkBoxCanPrint = new System.Windows.Forms.CheckBox();
            this.checkBoxCanExtract = new System.Windows.Forms.CheckBox();
            this.checkBoxCanModify = new System.Windows.Forms.CheckBox();
            this.labelOwnerPassword = new System.Windows.Forms.Label();
            this.labelUserPassword = new System.Windows.Forms.Label();
            this.textBoxUserPassword = new System.Windows.Forms.TextBox();
            this.textBoxOwnerPassword = new System.Windows.Forms.TextBox();
            this.labelUserPassword_NotActive = new System.Windows.Forms.Label();
            this.groupBoxPasswords = new System.Windows.Forms.GroupBox();
            this.groupBoxPermissions.SuspendLayout();
            this.groupBoxPasswords.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxPermissions
            // 
            this.groupBoxPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPermissions.Controls.Add(this.checkBoxCanPrintHQ);
            this.groupBoxPermissions.Controls.Add(this.checkBoxCanPrint);
            this.groupBoxPermissions.Controls.Add(this.checkBoxCanExtract);
            this.groupBoxPermissions.Controls.Add(this.checkBoxCanModify);
            this.groupBoxPermissions.Location = new System.Drawing.Point(3, 53);
            this.groupBoxPermissions.Name = "groupBoxPermissions";
            this.groupBoxPermissions.Size = new System.Drawing.Size(424, 140);
            this.groupBoxPermissions.TabIndex = 13;
            this.groupBoxPermissions.TabStop = false;
            this.groupBoxPermissions.Text = "Permissions";
            // 
            // checkBoxCanPrintHQ
            // 
            this.checkBoxCanPrintHQ.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanPrintHQ.Location = new System.Drawing.Point(8, 109);
            this.checkBoxCanPrintHQ.Name = "checkBoxCanPrintHQ";
            this.checkBoxCanPrintHQ.Size = new System.Drawing.Size(407, 24);
            this.checkBoxCanPrintHQ.TabIndex = 17;
            this.checkBoxCanPrintHQ.Tag = "";
            this.checkBoxCanPrintHQ.Text = "Allow high quality printing";
            // 
            // checkBoxCanPrint
            // 
            this.checkBoxCanPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanPrint.Location = new System.Drawing.Point(8, 79);
            this.checkBoxCanPrint.Name = "checkBoxCanPrint";
            this.checkBoxCanPrint.Size = new System.Drawing.Size(407, 24);
            this.checkBoxCanPrint.TabIndex = 16;
            this.checkBoxCanPrint.Tag = "";
            this.checkBoxCanPrint.Text = "Allow low quality printing (150 dpi)";
            // 
            // checkBoxCanExtract
            // 
            this.checkBoxCanExtract.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanExtract.Location = new System.Drawing.Point(8, 19);
            this.checkBoxCanExtract.Name = "checkBoxCanExtract";
            this.checkBoxCanExtract.Size = new System.Drawing.Size(407, 24);
            this.checkBoxCanExtract.TabIndex = 15;
            this.checkBoxCanExtract.Tag = "";
            this.checkBoxCanExtract.Text = "Allow document content extraction";
            // 
            // checkBoxCanModify
            // 
            this.checkBoxCanModify.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanModify.Location = new System.Drawing.Point(8, 49);
            this.checkBoxCanModify.Name = "checkBoxCanModify";
            this.checkBoxCanModify.Size = new System.Drawing.Size(407, 24);
            this.checkBoxCanModify.TabIndex = 14;
            this.checkBoxCanModify.Tag = "";
            this.checkBoxCanModify.Text = "Allow document content modification";
            // 
            // labelOwnerPassword
            // 
            this.labelOwnerPassword.Location = new System.Drawing.Point(210, 19);
            this.labelOwnerPassword.Name = "labelOwnerPassword";
            this.labelOwnerPassword.Size = new System.Drawing.Size(91, 16);
            this.labelOwnerPassword.TabIndex = 2;
            this.labelOwnerPassword.Text = "Owner password:";
            // 
            // labelUserPassword
            // 
            this.labelUserPassword.Location = new System.Drawing.Point(5, 20);
            this.labelUserPassword.Name = "labelUserPassword";
            this.labelUserPassword.Size = new System.Drawing.Size(91, 16);
            this.labelUserPassword.TabIndex = 2;
            this.labelUserPassword.Text = "User password:";
            // 
            // textBoxUserPassword
            // 
            this.textBoxUserPassword.Location = new System.Drawing.Point(91, 16);
            this.textBoxUserPassword.Name = "textBoxUserPassword";
            this.textBoxUserPassword.PasswordChar = '*';
            this.textBoxUserPassword.Size = new System.Drawing.Size(100, 20);
            this.textBoxUserPassword.TabIndex = 4;
            // 
            // textBoxOwnerPassword
            // 
            this.textBoxOwnerPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOwnerPassword.Location = new System.Drawing.Point(307, 15);
            this.textBoxOwnerPassword.Name = "textBoxOwnerPassword";
            this.textBoxOwnerPassword.PasswordChar = '*';
            this.textBoxOwnerPassword.Size = new System.Drawing.Size(111, 20);
            this.textBoxOwnerPassword.TabIndex = 4;
            // 
            // labelUserPassword_NotActive
            // 
            this.labelUserPassword_NotActive.Location = new System.Drawing.Point(5, 20);
            this.labelUserPassword_NotActive.Name = "label_UserPsw";
            this.labelUserPassword_NotActive.Size = new System.Drawing.Size(91, 16);
            this.labelUserPassword_NotActive.TabIndex = 2;
            this.labelUserPassword_NotActive.Text = "User Password:";
            // 
            // groupBoxPasswords
            // 
            this.groupBoxPasswords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPasswords.Controls.Add(this.textBoxOwnerPassword);
            this.groupBoxPasswords.Controls.Add(this.textBoxUserPassword);
            this.groupBoxPasswords.Controls.Add(this.labelOwnerPassword);
            this.groupBoxPasswords.Controls.Add(this.labelUserPassword);
            this.groupBoxPasswords.Controls.Add(this.labelUserPassword_NotActive);
            this.groupBoxPasswords.Location = new System.Drawing.Point(3, 3);
            this.groupBoxPasswords.Name = "groupBoxPasswords";
            this.groupBoxPasswords.Size = new System.Drawing.Size(424, 44);
            this.groupBoxPasswords.TabIndex = 12;
            this.groupBoxPasswords.TabStop = false;
            this.groupBoxPasswords.Text = "Passwords";
            // 
            // EncryptionConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxPermissions);
            this.Controls.Add(this.groupBoxPasswords);
            this.Name = "EncryptionConfigurationControl";
            this.Size = new System.Drawing.Size(432, 199);
            this.groupBoxPermissions.ResumeLayout(false);
            this.groupBoxPasswords.ResumeLayout(false);
            this.groupBoxPasswords.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxPermissions;
        private System.Windows.Forms.CheckBox checkBoxCanExtract;
        private System.Windows.Forms.Label labelOwnerPassword;
        private System.Windows.Forms.Label labelUserPassword;
        private System.Windows.Forms.TextBox textBoxUserPassword;
        private System.Windows.Forms.TextBox textBoxOwnerPassword;
        private System.Windows.Forms.Label labelUserPassword_NotActive;
        private System.Windows.Forms.GroupBox groupBoxPasswords;
        private System.Windows.Forms.CheckBox checkBoxCanModify;
        private System.Windows.Forms.CheckBox checkBoxCanPrintHQ;
        private System.Windows.Forms.CheckBox checkBoxCanPrint;
    }
}
