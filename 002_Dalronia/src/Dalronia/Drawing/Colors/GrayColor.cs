namespace Dalronia.Drawing.Colors
{
    using System;

    /// <summary>
    /// Three-channel colour space; its three arrays alone decide equality and hashing.
    /// </summary>
    public class GrayColor : IndexedMapping
    {
        private readonly double[] min;
        private readonly double[] max;
        private readonly double[] ranges;

        /// <summary>
        /// The arrays are stored, not copied; the base gets the same six values for every instance.
        /// </summary>
        public GrayColor(double[] min, double[] max, double[] ranges)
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

        public override int Dimensions
        {
            get { return 3; }
        }

        public override bool IsNormalized
        {
            get { throw new Exception(); }
        }

        public override bool Equals(ColorSpace colorSpace)
        {
            GrayColor atl = colorSpace as GrayColor;

            if (ReferenceEquals(atl, null))
                return false;

            if (ReferenceEquals(atl, this))
                return true;

            return ArrayHelper.Equals(ranges, atl.ranges) && ArrayHelper.Equals(this.min, atl.min) && ArrayHelper.Equals(this.max, atl.max);
        }

        public override int GetHashCode()
        {
            return ArrayHelper.GetHashCode(this.min) ^ ArrayHelper.GetHashCode(this.max) ^ ArrayHelper.GetHashCode(this.ranges);
        }

        public double[] ChannelA
        {
            // Returns the stored array itself, so caller writes change later Equals and hash
            // results.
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
