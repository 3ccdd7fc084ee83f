/*
 * Abstract base for export notices. Each notice carries a level and description fixed at
 * construction, plus settable text and visibility. Subclasses implement Evaluate to recompute
 * their state and call RaiseChanged so that listeners can refresh.
 */
using System;

namespace Dalronia.Export.Modes
{
    public abstract class Message
    {
        public abstract void Evaluate();

        public event EventHandler Changed;

        protected Message(ExportLevel kind, string description)
        {
            this.kind = kind;
            this.description = description;
        }

        protected void RaiseChanged()
        {
            // The check is needed because Changed has no handler until someone subscribes.
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        private bool isVisible;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private string text = string.Empty;

        public string Description { get { return description; } }
        private string description = string.Empty;

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public ExportLevel Kind { get { return kind; } }
        /// <summary>
        /// The NoticeTypes default is overwritten by the only constructor.
        /// </summary>
        private ExportLevel kind = ExportLevel.NoticeTypes;
    }
}
