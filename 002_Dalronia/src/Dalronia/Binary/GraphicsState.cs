/*
 * Holds the drawing parameters of a graphics state: the transform, current point, current and clip
 * paths, colour space with its components, and stroke settings. Clone gives an independent copy,
 * so edits to a saved state and to the live one don't affect each other. The Color property turns
 * the colour space and its component list into one RGB colour.
 */
namespace Dalronia.Binary
{
    using System;
    using System.Collections;
    using System.Drawing.Drawing2D;
    using System.IO;

    internal sealed class GraphicsState
    {
        public Font Font;
        public LineJoin LineJoin;
        public bool IsFilled = false;

        public GraphicsState Clone()
        {
            // The paths, transform, dash array and component list are cloned, so changes to the
            // copy don't reach this state. Font is assigned as is, and the value-type fields are
            // copied.
            return new GraphicsState { ClipPath = (GraphicsPath) this.ClipPath.Clone(), ColorComponents = (ArrayList) this.ColorComponents.Clone(), ColorSpace = this.ColorSpace, Transform = (Matrix) this.Transform.Clone(), CurrentPoint = this.CurrentPoint, DashArray = (int[]) this.DashArray.Clone(), DashOffset = this.DashOffset, Font = this.Font, LineCap = this.LineCap, LineJoin = this.LineJoin, LineWidth = this.LineWidth, MiterLimit = this.MiterLimit, Path = (GraphicsPath) this.Path.Clone(), IsFilled = this.IsFilled };
        }

        public Matrix Transform = new Matrix();
        public System.Drawing.Point CurrentPoint = System.Drawing.Point.Empty;
        public GraphicsPath Path = new GraphicsPath();
        public GraphicsPath ClipPath = new GraphicsPath();
        public ColorSpaceKind ColorSpace = ColorSpaceKind.DeviceGray;
        /// <summary>
        /// Holds a single component of 0, matching the DeviceGray default colour space.
        /// </summary>
        public ArrayList ColorComponents = new ArrayList(new double[1]);
        public int LineWidth = 1;
        public LineCap LineCap = LineCap.NoAnchor;
        public float MiterLimit = 10f;
        public int[] DashArray = new int[0];
        public int DashOffset = 1;

        public System.Drawing.Color Color
        {
            get
            {
                int red = 0;
                int green = 0;
                int blue = 0;
                // Any ColorSpace value not listed below leaves red, green and blue at 0.
                switch (this.ColorSpace)
                {
                    case ColorSpaceKind.DeviceRGB:
                        red = ColorConverter.ToByte((double) this.ColorComponents[0]);
                        green = ColorConverter.ToByte((double) this.ColorComponents[1]);
                        blue = ColorConverter.ToByte((double) this.ColorComponents[2]);
                        break;

                    case ColorSpaceKind.DeviceGray:
                    {
                        int gray = ColorConverter.ToByte((double) this.ColorComponents[0]);
                        red = green = blue = gray;
                        break;
                    }
                    case ColorSpaceKind.DeviceCMYK:
                    {
                        double cyan = (double) this.ColorComponents[0];
                        double magenta = (double) this.ColorComponents[1];
                        double yellow = (double) this.ColorComponents[2];
                        double black = (double) this.ColorComponents[3];
                        // Each channel is 1 minus the colorant plus black, capped at 1. Cyan 0.2
                        // with black 0.5 passes 0.3 to ToByte for red, while cyan 0.6 with black
                        // 0.5 caps at 1 and passes 0.
                        red = ColorConverter.ToByte(1.0 - Math.Min(1.0, cyan + black));
                        green = ColorConverter.ToByte(1.0 - Math.Min(1.0, magenta + black));
                        blue = ColorConverter.ToByte(1.0 - Math.Min(1.0, yellow + black));
                        break;
                    }
                }
                return System.Drawing.Color.FromArgb(red, green, blue);
            }
        }
    }
}
