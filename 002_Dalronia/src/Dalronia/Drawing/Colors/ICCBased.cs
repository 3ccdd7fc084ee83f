/*
 * Describes a color space defined by a profile read from a data source. The component count comes
 * from the caller rather than from the profile, and the space is built with an empty range array.
 */
using System;
using RangeColorSpace = Dalronia.Drawing.Colors.ColorSpace;

namespace Dalronia.Drawing.Colors
{
    internal class ICCBased : RangeColorSpace
    {
        private readonly IO.DataSource profile;
        private readonly int componentCount;

        public ICCBased(IO.DataSource profile, int componentCount)
            : base(new double[0])
        {
            this.profile = profile;
            this.componentCount = componentCount;
        }

        public override NamedColor Type
        {
            get { return NamedColor.IccBased; }
        }

        public override int ComponentCount
        {
            get { return componentCount; }
        }

        public IO.DataSource Profile
        {
            get { return profile; }
        }

        public override bool IsAdditive
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Two instances are equal when their profiles are equal. The component count takes no
        /// part, which matches GetHashCode using only the profile.
        /// </summary>
        public override bool Equals(ColorSpace other)
        {
            var space = other as ICCBased;
            if (ReferenceEquals(space, null))
                return false;
            if (ReferenceEquals(space, this))
                return true;
            return profile.Equals(space.profile);
        }

        public override int GetHashCode()
        {
            return profile.GetHashCode();
        }
    }
}
