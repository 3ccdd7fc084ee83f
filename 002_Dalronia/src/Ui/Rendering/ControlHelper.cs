using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Rendering
{
    /// <summary>
    /// Holds only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    public sealed class ControlHelper
    {
        private ControlHelper()
        {
        }

        /// <summary>
        /// Removes all controls from the specific Control.
        /// </summary>
        /// <param name="parent">The parent Control that will receieve the Controls.Clear() method.</param>
        public static void RemoveAll(Control parent)
        {
            // Does nothing for a null parent or one with no child controls.
            if (parent != null &&
                parent.Controls.Count > 0)
            {
                // Clear the list
                parent.Controls.Clear();
            }
        }

        /// <summary>
        /// Removes the Control from the Controls collection of the Control.
        /// </summary>
        /// <param name="controls">The Controls collection from a certain Control.</param>
        /// <param name="control">The Control to remove.</param>
        public static void Remove(Control.ControlCollection controls, Control control)
        {
            if (controls != null &&
                control != null)
            {
                // Remove it
                controls.Remove(control);
            }
        }

        /// <summary>
        /// Removes the Control at the specified index from the Control.Controls collection.
        /// </summary>
        /// <param name="controls">The Controls collection from a certain Control.</param>
        /// <param name="index">The index of the Control to remove.</param>
        public static void RemoveAt(Control.ControlCollection controls, int index)
        {
            // An out-of-range index or a null collection is ignored rather than throwing.
            if (controls != null &&
                0 <= index &&
                index < controls.Count)
            {
                // Use the Control.Remove method to remove it
                Remove(controls, controls[index]);
            }
        }

        public static void DetachFromForm(Control control, Form form)
        {
            form.Parent = null;
        }

        /// <summary>
        /// Keeps the form on the screen and adjusts its position if necessary.
        /// </summary>
        /// <param name="location">Suggested location of the form.</param>
        /// <param name="size">Size of the form.</param>
        /// <returns>Adjusted location.</returns>
        public static Point KeepOnScreen(Point location, Size size)
        {
            // The screen is chosen by the top-left corner, so a form spanning two monitors is kept
            // on the one holding that corner.
            Screen screen = Screen.FromPoint(location);

            // Is the form outside the screen?
            int right = location.X + size.Width;
            int bottom = location.Y + size.Height;

            if (right > screen.WorkingArea.Right)
            {
                Rectangle workingArea = screen.WorkingArea;
                location.X = workingArea.Right - size.Width;
            }

            if (bottom > screen.WorkingArea.Bottom)
            {
                Rectangle workingArea = screen.WorkingArea;
                location.Y = workingArea.Bottom - size.Height;
            }

            // The right and bottom edges are clamped before the left and top ones, so the top-left
            // edge wins when the form is larger than the working area. Example: working area 0 to
            // 1920, width 2000 and X 100 gives X -80, which is then raised to 0.
            if (location.X < screen.WorkingArea.Left)
            {
                Rectangle workingArea = screen.WorkingArea;
                location.X = workingArea.Left;
            }

            if (location.Y < screen.WorkingArea.Top)
            {
                location.Y = screen.WorkingArea.Top;
            }

            // Use the adjusted point
            return location;
        }
    }
}
