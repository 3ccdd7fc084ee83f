namespace Dalronia.Drawing.Colors
{
    using System;

    public abstract class ColorSpace : IEquatable<ColorSpace>
    {
        protected double[] components;

        protected ColorSpace(params double[] components)
        {
            // The array is kept by reference, so later changes by a caller passing one are seen
            // here.
            this.components = components;
        }

        public virtual ColorSpace Alternate
        {
            get
            {
                return null;
            }
        }

        public virtual ColorSpace Underlying
        {
            get
            {
                return null;
            }
        }

        public abstract NamedColor Type { get; }
        public abstract int ComponentCount { get; }
        public abstract bool IsValid { get; }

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
        public abstract ColorValue ToXyz(ColorValue color);
        public abstract ColorValue FromXyz(ColorValue color);
    }
}
