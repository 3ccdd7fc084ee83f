/*
 * Panel notice with fixed text about PDF mode, created using the current warnings setting.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Utils.Messages
{
    internal class PdfModeNotice : Message
    {
        public PdfModeNotice()
            : base(MessageIds.Panel, AppSettings.WarningsEnabled)
        {
            Text = "PDF mode is enabled.\r\nFormatting is restricted to PDF output only.\r\nUsage of Type1 fonts is allowed.";
        }
        public override void UpdateVisibility()
        {
            // Visibility follows AppSettings.PDFMode each time this method is called.
            IsVisible = AppSettings.PDFMode;
            ResetMessageState();
        }
    }
}
