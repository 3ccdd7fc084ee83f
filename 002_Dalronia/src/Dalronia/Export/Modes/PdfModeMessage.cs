/*
 * Notice whose text describes PDF mode; Evaluate sets its visibility from NoticeCategory.PDFMode
 * and then raises a change notification so listeners see the new state.
 */
namespace Dalronia.Export.Modes {

    internal class PdfModeMessage : Message
    {
        public PdfModeMessage()
          : base(ExportLevel.NoticeTypes, NoticeCategory.PdfNotice)
        {
            Text = "PDF mode is enabled. Formatting is restricted to PDF output only. Usage of Type1 fonts is allowed.";
        }

        public override void Evaluate() {
            IsVisible = NoticeCategory.PDFMode;
            RaiseChanged();
        }
    }

}
