/*
 * Shows an error notice in the document category whenever the template path is set but fails the
 * document check, then notifies listeners.
 */
using System.Windows.Forms;
using Dalronia.Workstation;

namespace Dalronia.Export.Modes
{
	class InvalidDocumentMessage : Message
	{
		public InvalidDocumentMessage() : base(ExportLevel.Error, NoticeCategory.Document)
        {
            Text = "Background document is invalid. Please check whether file exists or has appropriate content.";
        }

		public override void Evaluate()
		{
			IsVisible = !DocumentState.TemplateIsValid;
			RaiseChanged();
		}
	}
}
