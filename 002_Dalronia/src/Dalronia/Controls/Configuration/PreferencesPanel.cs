/*
 * Edits the encryption side of a publication's Security object: the user and owner passwords, plus
 * four permission flags for content extraction, modification, low-quality printing and
 * high-quality printing. The constructor builds the controls, attaches one handler per control,
 * then loads the current values with ApplyLayout. Every handler copies its control's value to the
 * matching Security property and calls RaiseClicked, but only while isSuppressed is false.
 * ApplyLayout raises that flag so it can load values without echoing them back.
 */
namespace Dalronia.Controls.Configuration
{
    public class PreferencesPanel : ConfigurationControlBase
    {     
        #region Initialization

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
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
            this.labelUserPsw = new System.Windows.Forms.Label();
            this.groupBoxPasswords = new System.Windows.Forms.GroupBox();
            this.groupBoxPermissions.SuspendLayout();
            this.groupBoxPasswords.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxPermissions
            // 
            this.groupBoxPermissions.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxPermissions.Controls.Add( this.checkBoxCanPrintHQ );
            this.groupBoxPermissions.Controls.Add( this.checkBoxCanPrint );
            this.groupBoxPermissions.Controls.Add( this.checkBoxCanExtract );
            this.groupBoxPermissions.Controls.Add( this.checkBoxCanModify );
            this.groupBoxPermissions.Location = new System.Drawing.Point( 3, 53 );
            this.groupBoxPermissions.Name = "groupBoxPermissions";
            this.groupBoxPermissions.Size = new System.Drawing.Size( 424, 140 );
            this.groupBoxPermissions.TabIndex = 13;
            this.groupBoxPermissions.TabStop = false;
            this.groupBoxPermissions.Text = "Permissions";
            // 
            // checkBoxCanPrintHQ
            // 
            this.checkBoxCanPrintHQ.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanPrintHQ.Location = new System.Drawing.Point( 8, 109 );
            this.checkBoxCanPrintHQ.Name = "checkBoxCanPrintHQ";
            this.checkBoxCanPrintHQ.Size = new System.Drawing.Size( 407, 24 );
            this.checkBoxCanPrintHQ.TabIndex = 17;
            this.checkBoxCanPrintHQ.Tag = "";
            this.checkBoxCanPrintHQ.Text = "Allow high quality printing";
            // 
            // checkBoxCanPrint
            // 
            this.checkBoxCanPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanPrint.Location = new System.Drawing.Point( 8, 79 );
            this.checkBoxCanPrint.Name = "checkBoxCanPrint";
            this.checkBoxCanPrint.Size = new System.Drawing.Size( 407, 24 );
            this.checkBoxCanPrint.TabIndex = 16;
            this.checkBoxCanPrint.Tag = "";
            this.checkBoxCanPrint.Text = "Allow low quality printing (150 dpi)";
            // 
            // checkBoxCanExtract
            // 
            this.checkBoxCanExtract.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanExtract.Location = new System.Drawing.Point( 8, 19 );
            this.checkBoxCanExtract.Name = "checkBoxCanExtract";
            this.checkBoxCanExtract.Size = new System.Drawing.Size( 407, 24 );
            this.checkBoxCanExtract.TabIndex = 15;
            this.checkBoxCanExtract.Tag = "";
            this.checkBoxCanExtract.Text = "Allow document content extraction";
            // 
            // checkBoxCanModify
            // 
            this.checkBoxCanModify.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxCanModify.Location = new System.Drawing.Point( 8, 49 );
            this.checkBoxCanModify.Name = "checkBoxCanModify";
            this.checkBoxCanModify.Size = new System.Drawing.Size( 407, 24 );
            this.checkBoxCanModify.TabIndex = 14;
            this.checkBoxCanModify.Tag = "";
            this.checkBoxCanModify.Text = "Allow document content modification";
            // 
            // labelOwnerPassword
            // 
            this.labelOwnerPassword.Location = new System.Drawing.Point( 210, 19 );
            this.labelOwnerPassword.Name = "labelOwnerPassword";
            this.labelOwnerPassword.Size = new System.Drawing.Size( 91, 16 );
            this.labelOwnerPassword.TabIndex = 2;
            this.labelOwnerPassword.Text = "Owner password:";
            // 
            // labelUserPassword
            // 
            this.labelUserPassword.Location = new System.Drawing.Point( 5, 20 );
            this.labelUserPassword.Name = "labelUserPassword";
            this.labelUserPassword.Size = new System.Drawing.Size( 91, 16 );
            this.labelUserPassword.TabIndex = 2;
            this.labelUserPassword.Text = "User password:";
            // 
            // textBoxUserPassword
            // 
            this.textBoxUserPassword.Location = new System.Drawing.Point( 91, 16 );
            this.textBoxUserPassword.Name = "textBoxUserPassword";
            this.textBoxUserPassword.PasswordChar = '*';
            this.textBoxUserPassword.Size = new System.Drawing.Size( 100, 20 );
            this.textBoxUserPassword.TabIndex = 4;
            // 
            // textBoxOwnerPassword
            // 
            this.textBoxOwnerPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOwnerPassword.Location = new System.Drawing.Point( 307, 15 );
            this.textBoxOwnerPassword.Name = "textBoxOwnerPassword";
            this.textBoxOwnerPassword.PasswordChar = '*';
            this.textBoxOwnerPassword.Size = new System.Drawing.Size( 111, 20 );
            this.textBoxOwnerPassword.TabIndex = 4;
            // 
            // label_UserPsw
            // 
            this.labelUserPsw.Location = new System.Drawing.Point( 5, 20 );
            this.labelUserPsw.Name = "label_UserPsw";
            this.labelUserPsw.Size = new System.Drawing.Size( 91, 16 );
            this.labelUserPsw.TabIndex = 2;
            this.labelUserPsw.Text = "User Password:";
            // 
            // groupBoxPasswords
            // 
            this.groupBoxPasswords.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxPasswords.Controls.Add( this.textBoxOwnerPassword );
            this.groupBoxPasswords.Controls.Add( this.textBoxUserPassword );
            this.groupBoxPasswords.Controls.Add( this.labelOwnerPassword );
            this.groupBoxPasswords.Controls.Add( this.labelUserPassword );
            this.groupBoxPasswords.Controls.Add( this.labelUserPsw );
            this.groupBoxPasswords.Location = new System.Drawing.Point( 3, 3 );
            this.groupBoxPasswords.Name = "groupBoxPasswords";
            this.groupBoxPasswords.Size = new System.Drawing.Size( 424, 44 );
            this.groupBoxPasswords.TabIndex = 12;
            this.groupBoxPasswords.TabStop = false;
            this.groupBoxPasswords.Text = "Passwords";
            // 
            // EncryptionConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.groupBoxPermissions );
            this.Controls.Add( this.groupBoxPasswords );
            this.Name = "EncryptionConfigurationControl";
            this.Size = new System.Drawing.Size( 432, 199 );
            this.groupBoxPermissions.ResumeLayout( false );
            this.groupBoxPasswords.ResumeLayout( false );
            this.groupBoxPasswords.PerformLayout();
            this.ResumeLayout( false );

        }
        #endregion

        #region Components

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxPermissions;
        private System.Windows.Forms.CheckBox checkBoxCanModify;
        private System.Windows.Forms.Label labelOwnerPassword;
        private System.Windows.Forms.Label labelUserPassword;
        private System.Windows.Forms.TextBox textBoxUserPassword;
        private System.Windows.Forms.TextBox textBoxOwnerPassword;
        private System.Windows.Forms.Label labelUserPsw;
        private System.Windows.Forms.GroupBox groupBoxPasswords;
        private System.Windows.Forms.CheckBox checkBoxCanPrint;
        private System.Windows.Forms.CheckBox checkBoxCanExtract;
        private System.Windows.Forms.CheckBox checkBoxCanPrintHQ;

        #endregion
        
        #region Construction

        public PreferencesPanel( Dalronia.Publisher.PublisherSection publication )
            : base( publication )
        {
            // Controls must exist before AttachEvents subscribes to them. Handlers are attached
            // before ApplyLayout, so its loading runs under the isSuppressed guard.
            InitializeComponent();
            AttachEvents();
            ApplyLayout();
        }

        void AttachEvents()
        {
            checkBoxCanExtract.CheckedChanged += delegate
            {
                // Setting Checked from ApplyLayout raises CheckedChanged only when the value
                // actually differs; either way the guard keeps it from being written back.
                if( !isSuppressed ) {
                    publication.Security.CanExtractContent = checkBoxCanExtract.Checked;
                    RaiseClicked();
                }
            };

            checkBoxCanModify.CheckedChanged += delegate
            {
                if( !isSuppressed ) {
                    publication.Security.CanModifyContent = checkBoxCanModify.Checked;
                    RaiseClicked();
                }
            };

            checkBoxCanPrint.CheckedChanged += delegate
            {
                if( !isSuppressed ) {
                    publication.Security.CanPrint = checkBoxCanPrint.Checked;
                    RaiseClicked();
                }
            };

            checkBoxCanPrintHQ.CheckedChanged += delegate
            {
                if( !isSuppressed ) {
                    publication.Security.CanPrintHighQuality = checkBoxCanPrintHQ.Checked;
                    RaiseClicked();
                }
            };

            // Fires on every keystroke, so the password in Security tracks the box character by
            // character, and each change calls RaiseClicked.
            textBoxUserPassword.TextChanged += delegate
            {
                if( !isSuppressed ) {
                    publication.Security.UserPassword = textBoxUserPassword.Text;
                    RaiseClicked();
                }
            };

            textBoxOwnerPassword.TextChanged += delegate
            {
                if( !isSuppressed ) {
                    publication.Security.OwnerPassword = textBoxOwnerPassword.Text;
                    RaiseClicked();
                }
            };
        }

        #endregion
        
        #region Overrides

        public override void ApplyLayout()
        {
            // Raised around the loads so the six handlers treat them as programmatic writes, not
            // user edits.
            isSuppressed = true;

            textBoxUserPassword.Text = publication.Security.UserPassword;
            textBoxOwnerPassword.Text = publication.Security.OwnerPassword;
            checkBoxCanExtract.Checked = publication.Security.CanExtractContent;
            checkBoxCanModify.Checked = publication.Security.CanModifyContent;
            checkBoxCanPrint.Checked = publication.Security.CanPrint;
            checkBoxCanPrintHQ.Checked = publication.Security.CanPrintHighQuality;

            // From here on, user changes reach publication.Security again.
            isSuppressed = false;
        }

        #endregion
    }
}
