/*
 * Describes a one-component gray color space with a range of 0 to 1, reached through a shared
 * instance created on first use. Every DeviceGray counts as equal to every other, and they all
 * share one constant hash.
 */
using System;

namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Represents the device-dependent grayscale color space.
    /// </summary>
    internal class DeviceGray : ColorSpace
    {
        private static DeviceGray instance;

        private DeviceGray() : base(new double[] { 0, 1 }) { }

        public static DeviceGray Instance
        {
            // Builds the object on the first read and returns that same object on later reads.
            get
            {
                if (instance == null)
                    instance = new DeviceGray();
                return instance;
            }
        }

        public override NamedColor Type { get { return NamedColor.DeviceGray; } }

        public override bool IsAdditive{ get { return true; } }

        public override int ComponentCount { get { return 1; } }

        public override bool Equals(ColorSpace color)
        {
            DeviceGray deviceGray = color as DeviceGray;
            if (ReferenceEquals(deviceGray, null))
                return false;
            // There are no fields to compare, so any DeviceGray equals this one.
            return true;
        }

        public override int GetHashCode()
        {
            // A fixed value gives every instance the same hash, matching Equals.
            return 6710886;
        }
    }
}
