/*
 * A message with fixed warning text and icon that is visible only while the background document is
 * not valid.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages
{
    using Dalronia.Xml2PDF.Workstation2009.Utils.Messages;

    internal class WarningMessage : Message
    {
        public WarningMessage() :
            base(MessageIds.InvalidDocument, AppSettings.WarnIconResource)
        {
            Text = _message_default;
        }

        public override void UpdateVisibility()
        {
            // Visibility is recomputed on every call, and listeners are notified even when it did
            // not change.
            IsVisible = !BackgroundDocument.IsValid;
            RaiseChanged();
        }

        private const string _message_default = "Input document is invalid or is not specified.\r\nPlease check whether file exists or has appropriate content\r\n(random non-WordML *.xml files without stylesheets are considered to be invalid).";
    }
}
