/*
 * Packs 1-bit alpha and 5-bit red, green and blue into 16 bits, with two pixels in each uint word.
 * The pixel at a word-aligned bit offset is in the low half, and the next one is in the high half.
 * Each color channel's maximum is 31 and alpha's is 1, and conversions go through ArgbConverter.
 * ReadPixel and WritePixel advance bitOffset by 16, so callers pass the same offset back to step
 * through a row.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class Format16bppArgb1555 : PixelFormatBase
    {
        public const uint AlphaMaskLow = 0x8000;
        public const uint AlphaMaskHigh = 0x80000000;

        private Format16bppArgb1555()
        {
            RedBits = GreenBits = BlueBits = 31;
            ColorMask = 1;
            BitsPerPixel = 16;
            Converter = ArgbConverter.Instance;
        }

        /// <summary>
        /// From bit 0 the layout is blue 0-4, green 5-9, red 10-14 and alpha 15. Any offset that is
        /// not a multiple of 32 is read from the high half.
        /// </summary>
        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var pixel = data[bitOffset >> 5];

            if (bitOffset % 32 == 0)
            {
                value.Component3 = pixel & 0x1f;
                value.Component2 = (pixel & Bits5To9Mask) >> 5;
                value.Component1 = (pixel & Bits10To14Mask) >> 10;
                value.Alpha = (pixel & AlphaMaskLow) >> 15;
            }
            else
            {
                value.Component3 = (pixel & Bits15To20Mask) >> 16;
                value.Component2 = (pixel & Bits21To26Mask) >> 21;
                value.Component1 = (pixel & Bits27To31Mask) >> 26;
                value.Alpha = (pixel & AlphaMaskHigh) >> 31;
            }

            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel value)
        {
            // Components are not masked here, so they must already fit their fields: alpha 0..1
            // and colors 0..31.
            var val = (value.Alpha << 15) | (value.Component1 << 10) | (value.Component2 << 5) | value.Component3;
            var index = bitOffset >> 5;
            if (bitOffset % 32 != 0)
                data[index] = (data[index] & LowWordMask) | (val << 16);
            else
                data[index] = (data[index] & HighWordMask) | val;
            bitOffset += BitsPerPixel;
        }

        public override uint MaxBitsPerChannel()
        {
            return RedBits;
        }

        internal static readonly Format16bppArgb1555 Instance = new Format16bppArgb1555();
    }
}
