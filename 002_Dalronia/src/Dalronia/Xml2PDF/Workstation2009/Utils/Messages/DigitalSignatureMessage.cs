namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages {
    
    /// <summary>
    ///  Messages which inform user about digital signature usage.
    /// </summary>
    internal class DigitalSignatureMessage : Message {
        
        private Dalronia.Publisher.FormatterSettings settings;

        /// <summary>
        ///  Initializes a new instance of the <see cref='DigitalSignatureMessage'/> class using the specified options.
        /// </summary>
        public DigitalSignatureMessage(Dalronia.Publisher.FormatterSettings settings) : 
            base(Dalronia.Xml2PDF.Workstation2009.Utils.Messages.MessageIds.Information, Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.DigitalSignatureMessageKey) {
            this.Text = "Output document will be digitally signed.";
            this.settings = settings;
        }
        
        /// <summary>
        ///  Shows the message when a certificate password is set and the certificate file exists.
        /// </summary>
        public override void Refresh() {
            // Shown only if a non-empty password is set and the certificate path points to an
            // existing file; the certificate itself is not opened.
            this.IsVisible = (
                (!string.IsNullOrEmpty(this.settings.Security.CertificatePassword)
                && System.IO.File.Exists(this.settings.Security.CertificatePath)));
            // Raised on every refresh, even when visibility did not change.
            this.RaiseStateChanged();
        }
    }
}
