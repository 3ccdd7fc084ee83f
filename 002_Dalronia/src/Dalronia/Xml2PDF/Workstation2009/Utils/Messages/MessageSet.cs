/*
 * Builds a fixed list of seven configuration messages and funnels every message's StateChanged
 * into one Changed event. UpdateMessages asks each message to re-evaluate itself in list order.
 * IsValid and CanPublish read only the IsVisible values left by the latest refresh, so callers
 * refresh first and query afterwards. CanPublish adds a global PDF mode check on top of IsValid.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages {
    
    
    /// <summary>
    ///  Holds the messages which check the current configuration and inform the user
    ///  about any issues found.
    /// </summary>
    internal class MessageSet {
        
        /// <summary>
        /// Backing delegate for Changed, null while nobody is subscribed.
        /// </summary>
        private System.EventHandler changed;
        
        /// <summary>
        /// Holds the messages in the order CreateMessages adds them, which is also the order
        /// UpdateMessages refreshes them in.
        /// </summary>
        private System.Collections.Generic.List<Message> messages = new System.Collections.Generic.List<Message>();
        
        /// <summary>
        ///  Initializes a new instance of the <see cref='MessageSet'/> class
        ///  using the specified settings.
        /// </summary>
        public MessageSet(Dalronia.Publisher.FormatterSettings settings) {
            this.CreateMessages(settings);
        }
        
        /// <summary>
        /// Forwards with this set as sender and empty arguments, so subscribers learn that
        /// something changed but not which message. One UpdateMessages call can therefore raise
        /// Changed several times; DigitalSignatureMessage and InvalidBackgroundMessage, for
        /// example, raise StateChanged on every Refresh whether or not their visibility changed.
        /// </summary>
        private void OnMessageStateChanged(object sender, System.EventArgs e) {
            if ((this.changed != null)) {
                this.changed.Invoke(this, System.EventArgs.Empty);
            }
        }
        
        private void CreateMessages(Dalronia.Publisher.FormatterSettings settings) {
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.WarningMessage warningMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.WarningMessage();
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.InvalidBackgroundMessage backgroundMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.InvalidBackgroundMessage();
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.StylesheetInvalidMessage stylesheetMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.StylesheetInvalidMessage();
            // The certificate and signature messages receive the settings object; the signature
            // message keeps the reference, so later edits to that same object are seen on its next
            // refresh.
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.CertificateMessage certificateMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.CertificateMessage(settings);
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.DigitalSignatureMessage signatureMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.DigitalSignatureMessage(settings);
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.PdfModeNotice pdfModeNotice = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.PdfModeNotice();
            Dalronia.Xml2PDF.Workstation2009.Utils.Messages.FontMessage fontMessage = new Dalronia.Xml2PDF.Workstation2009.Utils.Messages.FontMessage();
            // Each message is subscribed before it is added, so no message sits in the list
            // without its forwarding handler.
            warningMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            backgroundMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            stylesheetMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            certificateMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            signatureMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            pdfModeNotice.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            fontMessage.StateChanged += new System.EventHandler(this.OnMessageStateChanged);
            this.messages.Add(warningMessage);
            this.messages.Add(backgroundMessage);
            this.messages.Add(stylesheetMessage);
            this.messages.Add(certificateMessage);
            this.messages.Add(signatureMessage);
            this.messages.Add(pdfModeNotice);
            this.messages.Add(fontMessage);
        }
        
        /// <summary>
        ///  Raises when state of any message was changed.
        /// </summary>
        public event System.EventHandler Changed {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a subscriber.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.changed = ((System.EventHandler)(System.Delegate.Combine(this.changed, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.changed = ((System.EventHandler)(System.Delegate.Remove(this.changed, value)));
            }
        }
        
        /// <summary>
        ///  Refreshes all messages against the current configuration.
        /// </summary>
        public void UpdateMessages() {
            foreach (Dalronia.Xml2PDF.Workstation2009.Utils.Messages.Message message in this.messages) {
                message.Refresh();
            }
        }
        
        /// <summary>
        ///  Gets the validation messages.
        /// </summary>
        public System.Collections.Generic.List<Dalronia.Xml2PDF.Workstation2009.Utils.Messages.Message> Messages {
            get {
                // Returns the internal list itself, not a copy; a caller that adds or removes
                // items changes what UpdateMessages refreshes and what IsValid checks.
                return this.messages;
            }
        }
        
        /// <summary>
        ///  Gets whether no error message is visible to the user.
        /// </summary>
        public bool IsValid {
            get {
                // Only visible messages of kind Error block validity; a visible information
                // message, such as the digital signature notice, does not. An empty list yields
                // true.
                foreach (Dalronia.Xml2PDF.Workstation2009.Utils.Messages.Message message in this.messages) {
                    if (((message.Kind == Dalronia.Xml2PDF.Workstation2009.Utils.Messages.MessageIds.Error) 
                                && message.IsVisible)) {
                        return false;
                    }
                }
                return true;
            }
        }
        
        /// <summary>
        ///  Gets whether current configuration is valid for conversion.
        /// </summary>
        public bool CanPublish {
            get {
                // False whenever AppSettings.PDFMode is set, even when no error message is
                // visible.
                return (this.IsValid && !Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.PDFMode);
            }
        }
    }
}
