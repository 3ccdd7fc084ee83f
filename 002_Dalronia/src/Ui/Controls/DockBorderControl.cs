/*
 * Paints a border along the docked edge of a splitter. Border colours start as shades of the back
 * colour, and when that is the system control colour the visual style substitutes palette colours.
 * Right and bottom docking draw two lines at the outer edge, left and top docking draw one line
 * one pixel in, and any other dock value draws nothing.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
    /// <summary>
    /// Сплиттер с границей.
    /// Для внутреннего использования.
    /// </summary>
    [ToolboxItem(false)]
    internal class DockBorderControl : SplitterControl
    {
        public DockBorderControl(TabOrientation orientation, IControlStyle controlStyle)
            : base(orientation, controlStyle)
        { }

        protected override void OnPaint(PaintEventArgs e)
        {
            // These back-colour shades stay in use for any back colour other than
            // SystemColors.Control, and for styles the switch below does not list.
            Color colorDark = ControlPaint.Dark(this.BackColor);
            Color colorDarkDark = ControlPaint.DarkDark(this.BackColor);
            Color colorLightLight = ControlPaint.LightLight(this.BackColor);

            if (this.BackColor == SystemColors.Control)
            {
                switch (this.Style)
                {
                    case VisualStyle.Tiled:
                    case VisualStyle.Flat:
                        colorDark = BorderPalette.Shadow;
                        colorDarkDark = BorderPalette.DarkShadow;
                        // Flat styles draw the single left or top line in the dark shadow too.
                        colorLightLight = colorDarkDark;
                        break;
                    case VisualStyle.Office:
                    case VisualStyle.Standard:
                    case VisualStyle.Modern:
                        colorDark = StyleColors.GetColor(Style);
                        colorDarkDark = StyleColors.GetColorDark(Style);
                        // Here the left or top line reuses the lighter of the two style colours.
                        colorLightLight = colorDark;
                        break;
                }
            }


            switch (this.Dock)
            {
                case DockStyle.Right:
                    using (Pen penDark = new Pen(colorDark))
                    using (Pen penDarkDark = new Pen(colorDarkDark))
                    {
                        // Uses the outer two columns: with Width 6 the dark line is at x=4 and the
                        // darker one at x=5, the last visible column.
                        e.Graphics.DrawLine(penDark, this.Width - 2, 0, this.Width - 2, this.Height);
                        e.Graphics.DrawLine(penDarkDark, this.Width - 1, 0, this.Width - 1, this.Height);
                    }
                    break;

                case DockStyle.Left:
                    using (Pen penLightLight = new Pen(colorLightLight))
                    {
                        // One pixel in from the left edge, so column 0 is left undrawn.
                        e.Graphics.DrawLine(penLightLight, 1, 0, 1, this.Height);
                    }
                    break;

                case DockStyle.Bottom:
                    using (Pen penDark = new Pen(colorDark))
                    using (Pen penDarkDark = new Pen(colorDarkDark))
                    {
                        // Same pairing as Right, along the bottom two rows.
                        e.Graphics.DrawLine(penDark, 0, this.Height - 2, this.Width, this.Height - 2);
                        e.Graphics.DrawLine(penDarkDark, 0, this.Height - 1, this.Width, this.Height - 1);
                    }
                    break;

                case DockStyle.Top:
                    using (Pen penLightLight = new Pen(colorLightLight))
                    {
                        e.Graphics.DrawLine(penLightLight, 0, 1, this.Width, 1);
                    }
                    break;
            }
        }
    }
}
