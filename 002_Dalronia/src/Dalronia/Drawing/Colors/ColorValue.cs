/*
 * Represents a colour as a colour space, an array of component values and a scale (exposed as
 * Alpha), compared by value across all three. Forward and Reverse hand the colour to its space's
 * Lighten and Darken. WithScale and Clone build new instances that differ in scale or in owning
 * their array.
 */
using System;
using ArrayHelper = Dalronia.Utils;

namespace Dalronia.Drawing.Colors
{
    public class ColorValue : IEquatable<ColorValue>
    {
        readonly ColorSpace colorSpace;
        readonly double[] components;
        /// <summary>
        /// Stays 1.0 when the constructor without a scale is used.
        /// </summary>
        double scale = 1.0;

        public ColorValue(ColorSpace colorSpace, params double[] components)
        {
            this.colorSpace = colorSpace;
            // The array is stored as given, so a caller that later changes the array it passed
            // changes this colour too.
            this.components = components;
        }
        public ColorValue(double scale, ColorSpace colorSpace, params double[] components)
        {
            this.colorSpace = colorSpace;
            this.scale = scale;
            this.components = components;
        }

        /// <summary>
        /// Alpha (the scale the constructors take) takes part in Equals and GetHashCode, so setting it changes both.
        /// </summary>
        public double Alpha
        {
            get { return scale; }
            set { scale = value; }
        }

        #region helper properties

        public ColorValue Forward
        {
            get { return colorSpace.Lighten(this); }
        }

        public ColorValue Reverse
        {
            get { return colorSpace.Darken(this); }
        }

        #endregion

        public ColorValue WithScale(double scale)
        {
            // The new colour shares this colour's components array; Clone gives an independent
            // copy.
            return new ColorValue(scale, colorSpace, components);
        }

        /// <summary>
        /// A copy with its own components array, so changing the copy (its alpha or components)
        /// leaves this colour as it is.
        /// </summary>
        public ColorValue Clone()
        {
            return new ColorValue(scale, colorSpace, components == null ? null : (double[])components.Clone());
        }

        public ColorSpace ColorSpace { get { return colorSpace; } }

        public double[] Components { get { return components; } }

        public virtual bool IsZero
        {
            get
            {
                // A null array counts as not zero, while an empty array skips the loop and counts
                // as zero.
                if (components == null) return false;
                foreach (var component in components)
                    if (component != 0) return false;
                return true;
            }
        }

        public static bool IsNullOrZero(ColorValue value)
        {
            // Null is checked first, so IsZero is never called on a null reference.
            return value == null || value.IsZero;
        }

        #region Overrided Methods

        public bool Equals(ColorValue other)
        {
            if(ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // Scale is compared with ==, so a NaN alpha makes a colour unequal even to a copy;
            // only the reference check above keeps it equal to itself.
            return scale == other.scale && colorSpace.Equals(other.colorSpace) && ArrayHelper.Equals(components, other.components);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ColorValue);
        }

        public override int GetHashCode()
        {
            var hash = 1;
            // XOR ignores component order: {1, 2} and {2, 1} hash alike, and Equals tells them
            // apart.
            for (var i = 0; i < components.Length; i++)
                hash ^= components[i].GetHashCode();
            return (hash ^ colorSpace.GetHashCode() ^ scale.GetHashCode());
        }

        #endregion
    }
}
