/*
 * Holds the fill color for drawing and shares it between a graphics state and the elements that
 * paint with it, using a manual reference count. AddRef and Release move the count. When Release
 * brings the count to zero, the object disposes itself, sets the count to -1 and releases its
 * color. After that, Color, Clone and AddRef throw ObjectDisposedException. Create returns the
 * state's current instance rather than a copy, so GraphicsState clones an instance that has
 * holders before editing it.
 */
using System;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.OptionalContent;

using Dalronia.Publisher.Rendering.Graphics;

namespace Dalronia.Publisher.Rendering.Graphics
{
    internal class FillOptions : ICloneable<FillOptions>, ICloneable, IReferenceCounted, IDisposable, IEquatable<FillOptions>
    {
        internal ColorValue color;
        /// <summary>
        /// Zero means no holders, a positive value is the number of holders, and -1 marks the
        /// object as disposed.
        /// </summary>
        private int refCount;

        internal FillOptions(ColorValue color)
        {
            Utils.AddRef<ColorValue>(this.color = color);
        }

        internal FillOptions()
        {
            // The color starts as three zero components in sRGB, and unlike the other constructor
            // this one takes no reference on it.
            this.color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
        }

        public static FillOptions Create(PaintMode mode, GraphicsState state)
        {
            if ((mode & PaintMode.Fill) != 0)
            {
                return state.fill;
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
                if (refCount == -1)
                {
                    throw new ObjectDisposedException("FillOptions");
                }
                return this.color;
            }
        }

        public FillOptions Clone()
        {
            if (refCount == -1)
            {
                throw new ObjectDisposedException("FillOptions");
            }
            return new FillOptions(color);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void AddRef()
        {
            if (refCount == -1)
            {
                throw new ObjectDisposedException("FillOptions");
            }
            refCount++;
        }

        public void Release()
        {
            // Release after disposal does nothing, and Release with no holders throws. Example:
            // after one AddRef, a Release drops the count from 1 to 0 and disposes the object.
            if (refCount == -1)
            {
                return;
            }
            if (refCount == 0)
            {
                throw new InvalidOperationException();
            }
            refCount--;
            if (refCount == 0)
            {
                Dispose(true);
            }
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

        public bool Equals(FillOptions other)
        {
            if (ReferenceEquals(this, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
			// Only the colors are compared, through ColorValue.Equals; the reference count plays
			// no part in equality.
			if (other == null || !color.Equals(other.color))
			{
				return false;
			}
			return true;
        }
    }
}
