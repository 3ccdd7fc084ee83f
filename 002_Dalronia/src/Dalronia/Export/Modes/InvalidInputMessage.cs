/*
 * Warning-level input notice whose visibility follows whether a document is loaded: Evaluate shows
 * it only while DocumentState.IsLoaded is false, then raises the change notification so listeners
 * refresh.
 */
using Dalronia.Dialogs;
using Dalronia.Export.Modes;
using Dalronia.Configuration2;
using Dalronia.Workstation;

namespace Dalronia.Export.Modes {
    class InvalidInputMessage : Message {
        public InvalidInputMessage()
            : base(ExportLevel.Warning, NoticeCategory.Input) {
            this.Text = "Input document is invalid or is not specified. Please check whether file exists or has appropriate " +
                        "content (random non-WordML *.xml files without stylesheets are considered to be invalid).";
        }

        public override void Evaluate() {
            IsVisible = !DocumentState.IsLoaded;
            RaiseChanged();
        }
    }
}
