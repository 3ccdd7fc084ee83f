/*
 * Static helpers convert between 0..1 intensities and 0..255 integers, clamping before each
 * conversion.
 */
using System;

namespace Dalronia.Fonts
{
    internal sealed class ColorMath
    {
        private ColorMath()
        {
        }

        public static double Clamp01(double value)
        {
            return Math.Min(Math.Max(value, 0d), 1d);
        }

        /// <summary>
        /// Truncates rather than rounds: 0.5 gives 127, and 2.0 is clamped to 1 and gives 255.
        /// </summary>
        public static int ToByte(double value)
        {
            return (int)(Clamp01(value) * 255d);
        }

        public static double FromByte(int value)
        {
            return Clamp01(value / 255d);
        }
    }
}
