/*
 * Shows a stylesheet-invalid message whose visibility is switched off while a background document
 * is being processed.
 */
using System.Windows.Forms;

namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages
{
	internal class StylesheetInvalidMessage : Message
	{
		public StylesheetInvalidMessage()
			:			base(MessageIds.StylesheetInvalid, AppSettings.Current)
		{
			Text = "Stylesheet document is invalid.\r\nPlease check whether file exists or has appropriate content.";
		}

		public override void ApplyVisibility()
		{
			IsVisible = !BackgroundDocument.IsProcessing;
			Show();
		}
	}
}
