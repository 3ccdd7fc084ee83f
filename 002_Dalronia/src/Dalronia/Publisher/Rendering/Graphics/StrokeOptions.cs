/*
 * Holds the stroke settings of a drawing state (color, dash pattern, width, cap, join and miter
 * limit) and shares them with elements through a manual reference count. It works like
 * FillOptions. AddRef and Release move the count, and when Release brings it to zero the object
 * disposes itself and releases its color. The count is then -1, which makes the getters, Clone and
 * AddRef throw ObjectDisposedException. Create returns the state's own instance when the mode
 * includes stroking, and GraphicsState clones that instance before changing it while it has
 * holders.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Colors;

namespace Dalronia.Publisher.Rendering.Graphics
{
    using DashArray = Dalronia.Drawing.DashPattern;
    internal class StrokeOptions : ICloneable<StrokeOptions>, ICloneable, IReferenceCounted, IDisposable
    {
        /// <summary>
        /// These initializers give the defaults: a zeroed sRGB color, a new DashPattern, width 1
        /// and miter limit 10. Both constructors assign every field again in their bodies.
        /// </summary>
        internal ColorValue color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
        internal DashArray dashStyle = new DashArray();
        internal double width = 1.0;
        internal LineCap2 lineCap;
        internal LineJoin2 lineJoin;
        internal double miterLimit = 10;
        private int refCount;

        internal StrokeOptions(ColorValue color, LineJoin2 lineJoin, LineCap2 lineCap, DashArray dashStyle, double width, double miterLimit)
        {
            Utils.AddRef<ColorValue>(this.color = color);
            this.lineJoin = lineJoin;
            this.lineCap = lineCap;
            // The dash pattern is assigned as given, with no AddRef, unlike the color.
            this.dashStyle = dashStyle;
            this.width = width;
            this.miterLimit = miterLimit;
        }

        internal StrokeOptions()
        {
            this.color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
            this.width = 1.0;
            this.lineCap = LineCap2.Butt;
            this.lineJoin = LineJoin2.Miter;
            this.miterLimit = 10;
            this.dashStyle = new DashArray();
        }

        public static StrokeOptions Create(PaintMode mode, GraphicsState state)
        {
            if ((mode & PaintMode.Stroke) != 0)
            {
                return state.stroke;
            }
            else
            {
                return null;
            }
        }

        public ColorValue Color
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return color;
            }
        }

        public LineJoin2 LineJoin
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return lineJoin;
            }
        }

        public LineCap2 LineCap
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return lineCap;
            }
        }

        public DashArray DashStyle
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return dashStyle;
            }
        }

        public double Width
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return width;
            }
        }

        public double MiterLimit
        {
            get
            {
                if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

                return miterLimit;
            }
        }

        public StrokeOptions Clone()
        {
            if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

            // The clone starts with a count of 0, and its constructor takes the clone's own
            // reference on the color.
            return new StrokeOptions(color, lineJoin, lineCap, dashStyle, width, miterLimit);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void AddRef()
        {
            if (refCount == -1) throw new ObjectDisposedException("StrokeOptions");

            refCount++;
        }

        public void Release()
        {
            // Release after disposal is ignored, and Release at a count of 0 throws
            // InvalidOperationException. Example: two holders give a count of 2, the first Release
            // leaves 1, and the second reaches 0 and disposes the object.
            if (refCount == -1)
                return;

            if (refCount == 0)
                throw new System.InvalidOperationException();

            refCount--;
            if (refCount == 0)
                Dispose(true);
        }

        public int RefCount
        {
            get
            {
                return refCount;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && refCount != -1)
            {
                refCount = -1;
                Utils.Release<ColorValue>(ref color);
            }
        }

        /// <summary>
        /// Compares every setting field by field and ignores the reference count. Width and miter
        /// limit use exact double comparison, so a NaN in either one never matches.
        /// </summary>
        public bool Equals(StrokeOptions other)
        {
            if (!color.Equals(other.color))
            {
                return false;
            }
            if (lineJoin != other.lineJoin)
            {
                return false;
            }
            if (lineCap != other.lineCap)
            {
                return false;
            }
            if (!dashStyle.Equals(other.dashStyle))
            {
                return false;
            }
            if (width != other.width)
            {
                return false;
            }
            if (miterLimit != other.miterLimit)
            {
                return false;
            }
            return true;
        }
    }
}
