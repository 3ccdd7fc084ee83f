/*
 * An error-level stylesheet notice whose visibility follows DocumentState.StylesAreValid.
 */
using System.Windows.Forms;
using Dalronia.Workstation;

namespace Dalronia.Export.Modes
{
    internal class InvalidStylesheetMessage : Message
    {
        public InvalidStylesheetMessage()
            :
            base(ExportLevel.Error, NoticeCategory.Stylesheet)
        {
            Text = "Stylesheet document is invalid. Please check whether file exists or has appropriate content.";
        }

        public override void Evaluate()
        {
            IsVisible = !DocumentState.StylesAreValid;
            // Raised on every Evaluate, even when IsVisible did not change.
            RaiseChanged();
        }
    }
}
