/*
 * Tracks whether a mouse drag is in progress, ends it on mouse-up, and builds the feedback painter
 * shown during a dock drag. Callers call Activate when a drag starts. OnMouseUp then sends a
 * left-button release to CompleteDrag and any other button to CancelDrag, and both clear the
 * active flag. The static CreateHandler overloads pick a painter type from DragFeedbackStyle.
 */
using System.Drawing;
using System.Windows.Forms;

using Ui.Rendering;

namespace App.Docking
{
    public class DragTracker
    {
        #region Private Data

        /// <summary>
        /// Only Activate sets this, and only CompleteDrag or CancelDrag clear it, so OnMouseUp does
        /// nothing unless Activate ran first.
        /// </summary>
        private bool isActive;

        #endregion

        #region Construction

        public DragTracker()
        {
            isActive = false;
        }

        #endregion

        #region Public Data

        public bool IsActive
        {
            get { return isActive; }
        }

        public virtual void Activate()
        {
            if (!isActive)
            {
                isActive = true;
            }
        }

        /// <summary>
        /// The base version clears the flag and reports false; because it is virtual, an override's
        /// result is what OnMouseUp hands back.
        /// </summary>
        public virtual bool CompleteDrag(MouseEventArgs e)
        {
            if (isActive)
            {
                isActive = false;
            }

            return (false);
        }

        public virtual void CancelDrag(MouseEventArgs e)
        {
            if (isActive)
            {
                isActive = false;
            }
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Returns false when inactive and after a cancel, so a right-button release yields false;
        /// a left release returns CompleteDrag's result.
        /// </summary>
        public virtual bool OnMouseUp(MouseEventArgs e)
        {
            if (isActive)
            {
                if (e.Button == MouseButtons.Left)
                {
                    return (CompleteDrag(e));
                }
                else
                {
                    CancelDrag(e);
                }
            }

            return (false);
        }

        /// <summary>
        /// Dark and Light both give LinearGradientPainter and differ only in the leading flag,
        /// which is true for Dark; None and any unlisted value fall through to
        /// RadialGradientPainter.
        /// </summary>
        public static DockContainer CreateHandler(DragFeedbackStyle style, PaneLayout pane, Point point)
        {
            switch (style)
            {
                case DragFeedbackStyle.Dark:
                    return (new LinearGradientPainter(true, pane, point));
                case DragFeedbackStyle.Light:
                    return (new LinearGradientPainter(false, pane, point));
                case DragFeedbackStyle.Solid:
                    return (new SolidPainter(false, pane, point));
                case DragFeedbackStyle.None:
                default:
                    return (new RadialGradientPainter(false, pane, point));
            }
        }

        /// <summary>
        /// Same style mapping, but the painter is built from a control and host rather than a pane.
        /// </summary>
        public static DockContainer CreateHandler(DragFeedbackStyle style, Control control, PaneHost host, Point point)
        {
            switch (style)
            {
                case DragFeedbackStyle.Dark:
                    return (new LinearGradientPainter(true, control, host, point));
                case DragFeedbackStyle.Light:
                    return (new LinearGradientPainter(false, control, host, point));
                case DragFeedbackStyle.Solid:
                    return (new SolidPainter(false, control, host, point));
                case DragFeedbackStyle.None:
                default:
                    return (new RadialGradientPainter(false, control, host, point));
            }
        }

        public static DockContainer CreateHandler(DragFeedbackStyle style, Control control, Content content, PaneHost host, Point point)
        {
            switch (style)
            {
                case DragFeedbackStyle.Dark:
                    return (new LinearGradientPainter(true, control, content, host, point));
                case DragFeedbackStyle.Light:
                    return (new LinearGradientPainter(false, control, content, host, point));
                case DragFeedbackStyle.Solid:
                    return (new SolidPainter(false, control, content, host, point));
                case DragFeedbackStyle.None:
                default:
                    return (new RadialGradientPainter(false, control, content, host, point));
            }
        }

        #endregion
    }
}
