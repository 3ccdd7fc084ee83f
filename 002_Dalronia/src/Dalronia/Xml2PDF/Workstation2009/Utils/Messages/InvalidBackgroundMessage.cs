namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages {
    
    
    /// <summary>
    ///  Validates that background document is valid.
    /// </summary>
    internal class InvalidBackgroundMessage : Message {
        
        /// <summary>
        ///  Initializes a new instance of the <see cref='InvalidBackgroundMessage'/> class.
        /// </summary>
        public InvalidBackgroundMessage() : 
                base(Dalronia.Xml2PDF.Workstation2009.Utils.Messages.MessageIds.Error, Dalronia.Xml2PDF.Workstation2009.Utils.AppSettings.BackgroundMessageKey) {
            this.Text = "Background document is invalid. \r\nPlease check whether file exists or has appro" +
                "priate content.";
        }
        
        /// <summary>
        ///  Shows the message when the background document is invalid.
        /// </summary>
        public override void Refresh() {
            // Visibility follows the background document check alone and ignores the settings.
            this.IsVisible = (false == Dalronia.Xml2PDF.Workstation2009.Utils.BackgroundDocument.IsValid);
            // Raised on every refresh, even when visibility did not change.
            this.RaiseStateChanged();
        }
    }
}
