namespace Dalronia.Drawing.Colors
{
    using System;

    public abstract class ColorSpace : IEquatable<ColorSpace>
    {
        protected internal double[] Range;

        protected ColorSpace(params double[] components)
        {
            // The array is kept by reference, so later changes by a caller passing one are seen
            // here.
            this.Range = components;
        }

        public virtual ColorSpace Alternate
        {
            get
            {
                return null;
            }
        }

        public virtual ColorSpace BaseColorSpace
        {
            get
            {
                return null;
            }
        }

        public abstract NamedColor Type { get; }
        public abstract int ComponentCount { get; }
        public abstract bool IsAdditive { get; }

        /// <summary>
        /// Sealed so every comparison goes through Equals(ColorSpace); null or a non-ColorSpace
        /// arrives there as null, which overrides must handle.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return this.Equals(obj as ColorSpace);
        }

        public abstract bool Equals(ColorSpace other);
        public abstract override int GetHashCode();
        /// <summary>
        /// Darker and lighter shades of a colour. Only sRGB works them out (through HSL); the
        /// other spaces do not support them, as their own overrides say.
        /// </summary>
        public virtual ColorValue Darken(ColorValue color)
        {
            throw new NotSupportedException();
        }

        public virtual ColorValue Lighten(ColorValue color)
        {
            throw new NotSupportedException();
        }
    }
}
