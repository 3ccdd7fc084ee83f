/*
 * Describes a palette-based color space made of a base space and a flat array of base-space
 * components. The array is read in groups of the base space's component count. Equality and
 * hashing cover both the palette contents and the base space.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    internal class IndexedColorSpace : ColorSpace
    {
        private readonly ColorSpace baseColorSpace;
        private readonly double[] palette;

        /// <summary>
        /// The range array holds a minimum and a maximum for each palette value, so its length is
        /// twice the palette length. Every pair is set to 0 and 1.
        /// </summary>
        public IndexedColorSpace(double[] palette, ColorSpace baseColorSpace)
            : base(new double[palette.Length * 2])
        {
            this.palette = palette;
            this.baseColorSpace = baseColorSpace;
            for (int i = 0; i < this.Range.Length; i += 2)
            {
                this.Range[i + 0] = 0;
                this.Range[i + 1] = 1;
            }
        }

        public override NamedColor Type
        {
            get { return NamedColor.Indexed; }
        }

        /// <summary>
        /// Returns how many colors the palette holds. For example, 12 values over a three-component
        /// base give 4.
        /// </summary>
        public override int ComponentCount
        {
            get { return palette.Length / baseColorSpace.ComponentCount; }
        }

        public override ColorSpace BaseColorSpace
        {
            get { return baseColorSpace; }
        }

        public double[] Palette
        {
            get { return palette; }
        }

        public override bool IsAdditive
        {
            get { return false; }
        }

        public override ColorValue Darken(ColorValue color)
        {
            throw new NotImplementedException();
        }

        public override ColorValue Lighten(ColorValue color)
        {
            throw new NotImplementedException();
        }

        public override bool Equals(ColorSpace other)
        {
            var space = other as IndexedColorSpace;
            if (ReferenceEquals(space, null))
                return false;
            if (ReferenceEquals(space, this))
                return true;
            return Utils.Equals(baseColorSpace, space.baseColorSpace) && Utils.Equals(palette, space.palette);
        }

        public override int GetHashCode()
        {
            return baseColorSpace.GetHashCode() ^ Utils.GetHashCode(palette);
        }
    }
}
