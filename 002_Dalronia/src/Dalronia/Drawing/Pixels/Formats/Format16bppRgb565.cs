/*
 * Packs 5-bit red, 6-bit green and 5-bit blue into 16 bits, two pixels per uint word, with the low
 * half first. Green's maximum of 63 is the largest channel value, so MaxBitsPerChannel reports it,
 * and converters measure red and blue against 63. Reads and writes advance bitOffset by 16, and
 * conversions go through GrayscaleConverter.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class Format16bppRgb565 : PixelFormatBase
    {
        /// <summary>
        /// GreenMask and RedMask cover bits 5-10 and 11-15 of the low half; GreenWordMask and
        /// RedWordMask cover the same fields 16 bits higher (21-26 and 27-31).
        /// </summary>
        public const uint GreenMaxValue = 0x3f;
        public const uint GreenMask = 0x7e0;
        public const uint RedMask = 0xf800;
        public const uint GreenWordMask = 0x7e00000;
        public const uint RedWordMask = 0xf8000000;

        private Format16bppRgb565()
        {
            RedBits = BlueBits = 31;
            GreenBits = GreenMaxValue;
            BitsPerPixel = 16;
            Converter = GrayscaleConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var pixel = data[bitOffset >> 5];

            if (bitOffset % 32 == 0)
            {
                value.Component3 = pixel & 0x1f;
                value.Component2 = (pixel & GreenMask) >> 5;
                value.Component1 = (pixel & RedMask) >> 11;
            }
            else
            {
                value.Component3 = (pixel & Bits15To20Mask) >> 16;
                value.Component2 = (pixel & GreenWordMask) >> 21;
                value.Component1 = (pixel & RedWordMask) >> 27;
            }

            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel value)
        {
            // Components are not masked, so red and blue must be 0..31 and green 0..63.
            var val = (value.Component1 << 11) | (value.Component2 << 5) | value.Component3;
            var index = bitOffset >> 5;
            if (bitOffset % 32 != 0)
                data[index] = (data[index] & LowWordMask) | (val << 16);
            else
                data[index] = (data[index] & HighWordMask) | val;
            bitOffset += BitsPerPixel;
        }

        public override uint MaxBitsPerChannel()
        {
            return GreenBits;
        }

        internal static readonly Format16bppRgb565 Instance = new Format16bppRgb565();
    }
}
