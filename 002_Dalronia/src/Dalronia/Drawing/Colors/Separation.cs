/*
 * Describes a single-component color space named by a colorant, with an alternate space and a tint
 * object. Its range is 0 to 1 and it is not additive. Equality and the hash both use the name, the
 * alternate space and the tint.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    internal class Separation : ColorSpace
    {
        private readonly string name;
        private readonly ColorSpace alternateSpace;
        private readonly object tint;

        public Separation(string name, ColorSpace alternateSpace, object tint)
            : base(new double[] { 0.0, 1.0 })
        {
            this.name = name;
            this.alternateSpace = alternateSpace;
            this.tint = tint;
        }

        public override NamedColor Type
        {
            get { return NamedColor.Separation; }
        }

        public override int ComponentCount
        {
            get { return 1; }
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
            var space = other as Separation;
            if (ReferenceEquals(space, null))
                return false;
            if (ReferenceEquals(space, this))
                return true;
            // Each of the three fields is compared with its own Equals. A null name, alternate
            // space or tint therefore throws NullReferenceException here and in GetHashCode.
            return name.Equals(space.name) && alternateSpace.Equals(space.alternateSpace) && tint.Equals(space.tint);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode() ^ alternateSpace.GetHashCode() ^ tint.GetHashCode();
        }
    }
}
