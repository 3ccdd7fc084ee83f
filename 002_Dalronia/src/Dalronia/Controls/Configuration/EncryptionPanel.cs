/*
 * Binds the digital-signature settings of a publication's Security object to a panel of controls:
 * a certificate path combo box, a certificate password box and four optional signer fields. The
 * constructor builds the controls, wires the handlers and styles the combo box. It then copies the
 * current settings in with ApplyLayout and fills the combo's list with recent certificate paths.
 * Each handler writes its one value back to publication.Security and calls RaiseClicked, unless
 * isSuppressed is set. ApplyLayout sets that flag while it loads values, so loading is not echoed
 * back as an edit.
 */
using Dalronia.Dialogs;
using Dalronia.Core.Ui.Controls;

namespace Dalronia.Controls.Configuration
{
    public class EncryptionPanel : ConfigurationControlBase
    {
        #region Initialization

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The disposing check means the container is released only on an explicit Dispose, not
            // during finalization; base.Dispose runs in both cases.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( EncryptionPanel ) );
            this.groupBoxSignature = new System.Windows.Forms.GroupBox();
            this.textBoxCertificatePassword = new System.Windows.Forms.TextBox();
            this.labelCertificatePassword = new System.Windows.Forms.Label();
            this.labelCertificatePath = new System.Windows.Forms.Label();
            this.buttonBrowseCertificate = new Ui.Controls.ThemedButton();
            this.groupBoxOptionalData = new System.Windows.Forms.GroupBox();
            this.labelContactInfo = new System.Windows.Forms.Label();
            this.labelLocation = new System.Windows.Forms.Label();
            this.textBoxSignerContactInfo = new System.Windows.Forms.TextBox();
            this.textBoxSignerLocation = new System.Windows.Forms.TextBox();
            this.textBoxSigningReason = new System.Windows.Forms.TextBox();
            this.labelSigningReason = new System.Windows.Forms.Label();
            this.textBoxSignerName = new System.Windows.Forms.TextBox();
            this.labelSignerName = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip( this.components );
            this.comboBoxCertificatePath = new PathComboBox();
            this.groupBoxSignature.SuspendLayout();
            this.groupBoxOptionalData.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSignature
            // 
            this.groupBoxSignature.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.groupBoxSignature.Controls.Add( this.comboBoxCertificatePath );
            this.groupBoxSignature.Controls.Add( this.textBoxCertificatePassword );
            this.groupBoxSignature.Controls.Add( this.labelCertificatePassword );
            this.groupBoxSignature.Controls.Add( this.labelCertificatePath );
            this.groupBoxSignature.Controls.Add( this.buttonBrowseCertificate );
            this.groupBoxSignature.Location = new System.Drawing.Point( 3, 3 );
            this.groupBoxSignature.Name = "groupBoxSignature";
            this.groupBoxSignature.Size = new System.Drawing.Size( 570, 80 );
            this.groupBoxSignature.TabIndex = 0;
            this.groupBoxSignature.TabStop = false;
            this.groupBoxSignature.Text = "Digital Signature";
            // 
            // textBoxCertificatePassword
            // 
            this.textBoxCertificatePassword.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBoxCertificatePassword.Location = new System.Drawing.Point( 99, 47 );
            this.textBoxCertificatePassword.Name = "textBoxCertificatePassword";
            this.textBoxCertificatePassword.PasswordChar = '*';
            this.textBoxCertificatePassword.Size = new System.Drawing.Size( 435, 20 );
            this.textBoxCertificatePassword.TabIndex = 5;
            // 
            // labelCertificatePassword
            // 
            this.labelCertificatePassword.AutoSize = true;
            this.labelCertificatePassword.Location = new System.Drawing.Point( 8, 50 );
            this.labelCertificatePassword.Name = "labelCertificatePassword";
            this.labelCertificatePassword.Size = new System.Drawing.Size( 56, 13 );
            this.labelCertificatePassword.TabIndex = 4;
            this.labelCertificatePassword.Text = "Password:";
            // 
            // labelCertificatePath
            // 
            this.labelCertificatePath.AutoSize = true;
            this.labelCertificatePath.Location = new System.Drawing.Point( 8, 23 );
            this.labelCertificatePath.Name = "labelCertificatePath";
            this.labelCertificatePath.Size = new System.Drawing.Size( 82, 13 );
            this.labelCertificatePath.TabIndex = 2;
            this.labelCertificatePath.Text = "Certificate Path:";
            // 
            // buttonBrowseCertificate
            // 
            this.buttonBrowseCertificate.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
            this.buttonBrowseCertificate.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBrowseCertificate.Image = ( (System.Drawing.Image)( resources.GetObject( "buttonBrowseCertificate.Image" ) ) );
            this.buttonBrowseCertificate.Location = new System.Drawing.Point( 540, 20 );
            this.buttonBrowseCertificate.Name = "buttonBrowseCertificate";
            this.buttonBrowseCertificate.Size = new System.Drawing.Size( 21, 20 );
            this.buttonBrowseCertificate.Style = Ui.Rendering.VisualStyle.Office2007Silver;
            this.buttonBrowseCertificate.TabIndex = 1;
            this.toolTip.SetToolTip( this.buttonBrowseCertificate, "Choose a certificate..." );
            // 
            // groupBoxOptionalData
            // 
            this.groupBoxOptionalData.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.groupBoxOptionalData.Controls.Add( this.labelContactInfo );
            this.groupBoxOptionalData.Controls.Add( this.labelLocation );
            this.groupBoxOptionalData.Controls.Add( this.textBoxSignerContactInfo );
            this.groupBoxOptionalData.Controls.Add( this.textBoxSignerLocation );
            this.groupBoxOptionalData.Controls.Add( this.textBoxSigningReason );
            this.groupBoxOptionalData.Controls.Add( this.labelSigningReason );
            this.groupBoxOptionalData.Controls.Add( this.textBoxSignerName );
            this.groupBoxOptionalData.Controls.Add( this.labelSignerName );
            this.groupBoxOptionalData.Location = new System.Drawing.Point( 3, 89 );
            this.groupBoxOptionalData.Name = "groupBoxOptionalData";
            this.groupBoxOptionalData.Size = new System.Drawing.Size( 570, 126 );
            this.groupBoxOptionalData.TabIndex = 1;
            this.groupBoxOptionalData.TabStop = false;
            this.groupBoxOptionalData.Text = "Optional Signer Information";
            // 
            // label2
            // 
            this.labelContactInfo.AutoSize = true;
            this.labelContactInfo.Location = new System.Drawing.Point( 8, 100 );
            this.labelContactInfo.Name = "label2";
            this.labelContactInfo.Size = new System.Drawing.Size( 68, 13 );
            this.labelContactInfo.TabIndex = 12;
            this.labelContactInfo.Text = "Contact Info:";
            // 
            // label1
            // 
            this.labelLocation.AutoSize = true;
            this.labelLocation.Location = new System.Drawing.Point( 8, 74 );
            this.labelLocation.Name = "label1";
            this.labelLocation.Size = new System.Drawing.Size( 51, 13 );
            this.labelLocation.TabIndex = 11;
            this.labelLocation.Text = "Location:";
            // 
            // textBoxSignerContactInfo
            // 
            this.textBoxSignerContactInfo.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBoxSignerContactInfo.Location = new System.Drawing.Point( 99, 97 );
            this.textBoxSignerContactInfo.Name = "textBoxSignerContactInfo";
            this.textBoxSignerContactInfo.Size = new System.Drawing.Size( 435, 20 );
            this.textBoxSignerContactInfo.TabIndex = 10;
            // 
            // textBoxSignerLocation
            // 
            this.textBoxSignerLocation.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBoxSignerLocation.Location = new System.Drawing.Point( 99, 71 );
            this.textBoxSignerLocation.Name = "textBoxSignerLocation";
            this.textBoxSignerLocation.Size = new System.Drawing.Size( 435, 20 );
            this.textBoxSignerLocation.TabIndex = 9;
            // 
            // textBoxSigningReason
            // 
            this.textBoxSigningReason.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBoxSigningReason.Location = new System.Drawing.Point( 99, 45 );
            this.textBoxSigningReason.Name = "textBoxSigningReason";
            this.textBoxSigningReason.Size = new System.Drawing.Size( 435, 20 );
            this.textBoxSigningReason.TabIndex = 8;
            // 
            // labelSigningReason
            // 
            this.labelSigningReason.AutoSize = true;
            this.labelSigningReason.Location = new System.Drawing.Point( 8, 48 );
            this.labelSigningReason.Name = "labelSigningReason";
            this.labelSigningReason.Size = new System.Drawing.Size( 85, 13 );
            this.labelSigningReason.TabIndex = 7;
            this.labelSigningReason.Text = "Signing Reason:";
            // 
            // textBoxSignerName
            // 
            this.textBoxSignerName.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.textBoxSignerName.Location = new System.Drawing.Point( 99, 19 );
            this.textBoxSignerName.Name = "textBoxSignerName";
            this.textBoxSignerName.Size = new System.Drawing.Size( 435, 20 );
            this.textBoxSignerName.TabIndex = 6;
            // 
            // labelSignerName
            // 
            this.labelSignerName.AutoSize = true;
            this.labelSignerName.Location = new System.Drawing.Point( 8, 22 );
            this.labelSignerName.Name = "labelSignerName";
            this.labelSignerName.Size = new System.Drawing.Size( 38, 13 );
            this.labelSignerName.TabIndex = 3;
            this.labelSignerName.Text = "Name:";
            // 
            // comboBoxCertificatePath
            // 
            this.comboBoxCertificatePath.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
            this.comboBoxCertificatePath.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxCertificatePath.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxCertificatePath.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxCertificatePath.FormattingEnabled = true;
            this.comboBoxCertificatePath.Location = new System.Drawing.Point( 99, 19 );
            this.comboBoxCertificatePath.Name = "comboBoxCertificatePath";
            this.comboBoxCertificatePath.Size = new System.Drawing.Size( 435, 21 );
            this.comboBoxCertificatePath.TabIndex = 6;
            // 
            // DigitalSignatureConfigurationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.groupBoxOptionalData );
            this.Controls.Add( this.groupBoxSignature );
            this.Name = "DigitalSignatureConfigurationControl";
            this.Size = new System.Drawing.Size( 576, 218 );
            this.groupBoxSignature.ResumeLayout( false );
            this.groupBoxSignature.PerformLayout();
            this.groupBoxOptionalData.ResumeLayout( false );
            this.groupBoxOptionalData.PerformLayout();
            this.ResumeLayout( false );

        }

        #endregion
        
        #region Components

        /// <summary>
        /// Owns the tooltip, which InitializeComponent creates with this container, so disposing
        /// the container in Dispose also releases the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxSignature;
        private System.Windows.Forms.GroupBox groupBoxOptionalData;
        private Ui.Controls.ThemedButton buttonBrowseCertificate;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label labelCertificatePath;
        private System.Windows.Forms.TextBox textBoxCertificatePassword;
        private System.Windows.Forms.Label labelCertificatePassword;
        private System.Windows.Forms.Label labelContactInfo;
        private System.Windows.Forms.Label labelLocation;
        private System.Windows.Forms.TextBox textBoxSignerContactInfo;
        private System.Windows.Forms.TextBox textBoxSignerLocation;
        private System.Windows.Forms.TextBox textBoxSigningReason;
        private System.Windows.Forms.Label labelSigningReason;
        private System.Windows.Forms.TextBox textBoxSignerName;
        private System.Windows.Forms.Label labelSignerName;
        private PathComboBox comboBoxCertificatePath;
        #endregion

        #region Constructors

        public EncryptionPanel( Dalronia.Publisher.PublisherSection publication )
            : base( publication )
        {
            // InitializeComponent must run first because every later step touches controls it
            // creates. The combo's own constructor also runs here and subscribes its TextChanged
            // handler ahead of the one AttachEvents adds.
            InitializeComponent();
            AttachEvents();
            ConfigureCertificateStyle();
            // The handlers are already live at this point, which is why ApplyLayout raises
            // isSuppressed while it loads values.
            ApplyLayout();
            // Seeds the list once; the DropDown handler refills it each time the list opens.
            Dalronia.Dialogs.Resources2.FillComboBox( Dalronia.Dialogs.Resources2.PathKind.DigitalCertificate, comboBoxCertificatePath );
        }

        void AttachEvents()
        {
            // Handlers run in subscription order, so PathComboBox's own TextChanged handler has
            // already copied focused typing into ThemeStyle.Text before UpdateCertificatePath
            // reads it. Focus changes also set the combo's Text and fire this handler, but the
            // value written is still ThemeStyle.Text, not the displayed text.
            comboBoxCertificatePath.TextChanged += delegate
                                     {
                                         UpdateCertificatePath();
                                     };

            comboBoxCertificatePath.DropDown += delegate
            {
                // Refilling on every open picks up paths the browse button has added since the
                // last fill.
                Dalronia.Dialogs.Resources2.FillComboBox( Dalronia.Dialogs.Resources2.PathKind.DigitalCertificate, comboBoxCertificatePath );
            };

            // Covers picking an item from the list; together with TextChanged, the same path may
            // be written and reported twice.
            comboBoxCertificatePath.SelectionChangeCommitted += delegate
                                                  {
                                                      UpdateCertificatePath();
                                                  };

            buttonBrowseCertificate.Click += delegate
                               {
                                   Dalronia.Dialogs.DialogHelper.OpenDialogResult result = Dalronia.Dialogs.DialogHelper.ShowOpenDialog( Dalronia.Dialogs.DialogHelper.OpenFileKind.Certificate );
                                   // A cancelled dialog leaves both the path and the recent list
                                   // unchanged.
                                   if( result.DialogResult != System.Windows.Forms.DialogResult.OK ) {
                                       return;
                                   }

                                   // The file name goes into the combo's style, which is the value
                                   // UpdateCertificatePath reads; this handler does not write
                                   // publication.Security itself.
                                   comboBoxCertificatePath.ThemeStyle.Text = result.FileName;

                                   // Recording the path makes it appear the next time the list is
                                   // filled.
                                   Dalronia.Dialogs.Resources2.AddRecent( Dalronia.Dialogs.Resources2.PathKind.DigitalCertificate, result.FileName );
                               };

            textBoxCertificatePassword.TextChanged += delegate
                                     {
                                         // True only while ApplyLayout is copying values in;
                                         // returning here keeps a load from being written back and
                                         // reported as a change.
                                         if( isSuppressed ) {
                                             return;
                                         }

                                         publication.Security.CertificatePassword = textBoxCertificatePassword.Text;
                                         RaiseClicked();
                                     };

            textBoxSignerName.TextChanged += delegate
                                     {
                                         if( isSuppressed ) {
                                             return;
                                         }

                                         publication.Security.SignerName = textBoxSignerName.Text;
                                         RaiseClicked();
                                     };

            textBoxSigningReason.TextChanged += delegate
                                     {
                                         if( isSuppressed ) {
                                             return;
                                         }

                                         publication.Security.SigningReason = textBoxSigningReason.Text;
                                         RaiseClicked();
                                     };

            textBoxSignerLocation.TextChanged += delegate
                                     {
                                         if( isSuppressed ) {
                                             return;
                                         }

                                         publication.Security.SignerLocation = textBoxSignerLocation.Text;
                                         RaiseClicked();
                                     };

            textBoxSignerContactInfo.TextChanged += delegate
                                     {
                                         if( isSuppressed ) {
                                             return;
                                         }

                                         publication.Security.SignerContactInfo = textBoxSignerContactInfo.Text;
                                         RaiseClicked();
                                     };
        }

        void ConfigureCertificateStyle()
        {
            comboBoxCertificatePath.ThemeStyle.TextConverter = Dalronia.Dialogs.Resources2.FormatPath;
            comboBoxCertificatePath.ThemeStyle.DisabledAltColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
            // A path counts as enabled only when File.Exists returns true, which is false for
            // empty, missing or malformed paths.
            comboBoxCertificatePath.ThemeStyle.EnabledRule = delegate( string path ) { return System.IO.File.Exists( path ); };
        }

        void UpdateCertificatePath()
        {
            if( isSuppressed ) {
                return;
            }

            // Reads the style's stored path, not whatever text the control is currently displaying
            // for its focus state.
            publication.Security.CertificatePath = comboBoxCertificatePath.ThemeStyle.Text;
            RaiseClicked();
        }

        #endregion

        #region Overrides

        public override void ApplyLayout()
        {
            // Set before any assignment, because the text box assignments below fire TextChanged
            // handlers that would otherwise write the same values straight back and call
            // RaiseClicked.
            isSuppressed = true;

            comboBoxCertificatePath.ThemeStyle.Text = publication.Security.CertificatePath;
            textBoxCertificatePassword.Text = publication.Security.CertificatePassword;
            textBoxSignerName.Text = publication.Security.SignerName;
            textBoxSigningReason.Text = publication.Security.SigningReason;
            textBoxSignerLocation.Text = publication.Security.SignerLocation;
            textBoxSignerContactInfo.Text = publication.Security.SignerContactInfo;

            // Cleared once every field is loaded, so later user edits flow through to
            // publication.Security again.
            isSuppressed = false;
        }

        #endregion
    }
}
