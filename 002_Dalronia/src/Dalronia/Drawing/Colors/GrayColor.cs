/*
 * Holds three caller-supplied double arrays and hands them back unchanged through ChannelA,
 * ChannelB and ChannelC, while the base mapping is always built from one fixed six-value array.
 */
namespace Dalronia.Drawing.Colors
{
    using System;
    using ArrayHelper = Dalronia.Utils;

    /// <summary>
    /// Three-channel colour space (Lab: white point, black point, range); its three arrays alone decide equality and hashing.
    /// </summary>
    public class LabColorSpace : IndexedMapping
    {
        private readonly double[] min;
        private readonly double[] max;
        private readonly double[] ranges;

        /// <summary>
        /// The arrays are kept by reference, not copied, so later changes by the caller alter
        /// equality and hash results; the base gets the same six values whatever the arguments.
        /// </summary>
        public LabColorSpace(double[] min, double[] max, double[] ranges)
            : base(new[] { 0.0, 100.0, -100.0, 100.0, -100.0, 100.0 })
        {
            this.min = min;
            this.max = max;
            this.ranges = ranges;
        }

        public override NamedColor Type
        {
            get { return NamedColor.Triple; }
        }

        public override int ComponentCount
        {
            get { return 3; }
        }

        public override bool IsAdditive
        {
            get { throw new Exception(); }
        }

        /// <summary>
        /// Anything that is not a LabColorSpace, including null, is unequal, and the same instance
        /// returns true before any array is compared.
        /// </summary>
        public override bool Equals(ColorSpace colorSpace)
        {
            LabColorSpace atl = colorSpace as LabColorSpace;

            if (ReferenceEquals(atl, null))
                return false;

            if (ReferenceEquals(atl, this))
                return true;

            return ArrayHelper.Equals(ranges, atl.ranges) && ArrayHelper.Equals(this.min, atl.min) && ArrayHelper.Equals(this.max, atl.max);
        }

        /// <summary>
        /// XOR ignores which array holds which values, so swapping min and max gives the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ArrayHelper.GetHashCode(this.min) ^ ArrayHelper.GetHashCode(this.max) ^ ArrayHelper.GetHashCode(this.ranges);
        }

        public double[] ChannelA
        {
            get { return min; }
        }

        public double[] ChannelB
        {
            get { return max; }
        }

        public double[] ChannelC
        {
            get { return this.ranges; }
        }
    }
}
