/*
 * Binds the digital signature fields of settings.Security to a certificate path combo box, a
 * password box and four optional signer text boxes. The constructor's order matters: controls are
 * created, handlers attached and the combo box configured before LoadSettings fills the controls.
 * LoadSettings raises the loading flag so that the handlers fired by its own assignments neither
 * write back nor raise OnSettingsChanged. After loading, every user edit is copied straight into
 * the settings object and announced through OnSettingsChanged.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Controls.ConfigManagement {
    
    
    /// <summary>
    ///  Represents a configuration control which allows users to specify digital signature settings.
    /// </summary>
    internal partial class DigitalSignatureConfigurationControl : ConfigurationControlBase {
        
        /// <summary>
        ///  Initializes a new instance of the <see cref='DigitalSignatureConfigurationControl'/> class.
        /// </summary>
        public DigitalSignatureConfigurationControl(Dalronia.Publisher.FormatterSettings settings) : 
                base(settings) {
            this.InitializeComponent();
            this.InitializeEvents();
            this.InitializeCertificateComboBox();
            this.LoadSettings();
            // Recent certificate paths are filled once here and again on every DropDown.
            Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.FillRecentItems(Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.PdfTargetKind.Certificate, this.comboBoxCertificatePath);
        }
        
        /// <summary>
        ///  Initializes event handlers.
        /// </summary>
        private void InitializeEvents() {
            // Typing and choosing from the list both route to OnCertificatePathChanged;
            // SelectionChangeCommitted covers choices the user makes in the list.
            this.comboBoxCertificatePath.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                this.OnCertificatePathChanged();
            }));
            // The recent list is refilled on every open, so paths added through the browse button
            // since the last open show up.
            this.comboBoxCertificatePath.DropDown += ((System.EventHandler)((object sender, System.EventArgs e) => {
                Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.FillRecentItems(Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.PdfTargetKind.Certificate, this.comboBoxCertificatePath);
            }));
            this.comboBoxCertificatePath.SelectionChangeCommitted += ((System.EventHandler)((object sender, System.EventArgs e) => {
                this.OnCertificatePathChanged();
            }));
            this.buttonBrowseCertificate.Click += ((System.EventHandler)((object sender, System.EventArgs e) => {
                Dalronia.Xml2PDF.Workstation2009.Utils.FileDialogs.FileChooserDialog dialog = Dalronia.Xml2PDF.Workstation2009.Utils.FileDialogs.Show(Dalronia.Xml2PDF.Workstation2009.Utils.FileDialogs.FileChooserPurpose.Certificate);
                // A cancelled dialog leaves both the path and the recent list untouched; only an
                // accepted file name is written into the combo box and added to the recent
                // certificates.
                if ((dialog.DialogResult != System.Windows.Forms.DialogResult.OK)) {
                    return;
                }
                this.comboBoxCertificatePath.Profile.Text = dialog.FileName;
                Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.AddRecentItem(Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.PdfTargetKind.Certificate, dialog.FileName);
            }));
            this.textBoxCertificatePassword.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                // Every text box handler below follows this pattern: it does nothing while
                // LoadSettings runs, and otherwise replaces the matching Security field with the
                // new text and fires OnSettingsChanged on each TextChanged.
                if (this.loading) {
                    return;
                }
                this.settings.Security.CertificatePassword = this.textBoxCertificatePassword.Text;
                this.OnSettingsChanged();
            }));
            this.textBoxSignerName.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                if (this.loading) {
                    return;
                }
                this.settings.Security.SignerName = this.textBoxSignerName.Text;
                this.OnSettingsChanged();
            }));
            this.textBoxSigningReason.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                if (this.loading) {
                    return;
                }
                this.settings.Security.SigningReason = this.textBoxSigningReason.Text;
                this.OnSettingsChanged();
            }));
            this.textBoxSignerLocation.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                if (this.loading) {
                    return;
                }
                this.settings.Security.SignerLocation = this.textBoxSignerLocation.Text;
                this.OnSettingsChanged();
            }));
            this.textBoxSignerContactInfo.TextChanged += ((System.EventHandler)((object sender, System.EventArgs e) => {
                if (this.loading) {
                    return;
                }
                this.settings.Security.SignerContactInfo = this.textBoxSignerContactInfo.Text;
                this.OnSettingsChanged();
            }));
        }
        
        /// <summary>
        ///  Configures how the certificate path combo box displays and checks its paths.
        /// </summary>
        private void InitializeCertificateComboBox() {
            // Displayed text comes from AppSettings.FormatPath, and File.Exists serves as the
            // enablement test, so a listed path counts as enabled only while its file exists on
            // disk.
            this.comboBoxCertificatePath.Profile.TextTransform = new Dalronia.Xml2PDF.Workstation2009.Utils.ThemeProfile.TextMapper(Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.FormatPath);
            this.comboBoxCertificatePath.Profile.BackHighlightColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Window);
            this.comboBoxCertificatePath.Profile.EnablementCheck = new Dalronia.Xml2PDF.Workstation2009.Utils.ThemeProfile.EnablementTest((string path) => {
                return System.IO.File.Exists(path);
            });
        }
        
        /// <summary>
        ///  Occurs when the user changes certificate path, and updates the settings.
        /// </summary>
        private void OnCertificatePathChanged() {
            // Ignored during LoadSettings; otherwise the profile's Text is stored as the
            // certificate path.
            if (this.loading) {
                return;
            }
            this.settings.Security.CertificatePath = this.comboBoxCertificatePath.Profile.Text;
            this.OnSettingsChanged();
        }
        
        /// <summary>
        ///  Updates pane from configuration settings.
        /// </summary>
        public override void LoadSettings() {
            // The flag has to be set before the first assignment, because each assignment fires a
            // TextChanged handler, and cleared only after the last one so that later edits are
            // saved.
            this.loading = true;
            this.comboBoxCertificatePath.Profile.Text = this.settings.Security.CertificatePath;
            this.textBoxCertificatePassword.Text = this.settings.Security.CertificatePassword;
            this.textBoxSignerName.Text = this.settings.Security.SignerName;
            this.textBoxSigningReason.Text = this.settings.Security.SigningReason;
            this.textBoxSignerLocation.Text = this.settings.Security.SignerLocation;
            this.textBoxSignerContactInfo.Text = this.settings.Security.SignerContactInfo;
            this.loading = false;
        }
    }
}
