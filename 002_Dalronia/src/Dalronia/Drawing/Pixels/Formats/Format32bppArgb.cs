/*
 * Stores one pixel per uint word as bytes blue, green, red and alpha, from lowest to highest, with
 * 255 as every maximum. Reads and writes advance bitOffset by 32, and conversions go through
 * ArgbConverter. FormatConvertStage and StageChain use Instance as their 32-bit ARGB intermediate
 * format.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class Format32bppArgb : PixelFormatBase
    {
        /// <summary>
        /// Protected so Format32bppPArgb can reuse this layout and replace only Converter.
        /// </summary>
        protected Format32bppArgb()
        {
            ColorMask = RedBits = GreenBits = BlueBits = 255;
            BitsPerPixel = 32;
            Converter = ArgbConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var pixel = data[bitOffset >> 5];
            value.Component3 = pixel & 0xff;
            value.Component2 = (pixel & Byte1Mask) >> 8;
            value.Component1 = (pixel & Byte2Mask) >> 16;
            value.Alpha = (pixel & Byte3Mask) >> 24;
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel value)
        {
            // The whole word is overwritten, so each component must be 0..255.
            data[bitOffset >> 5] = (value.Alpha << 24) | (value.Component1 << 16) | (value.Component2 << 8) | (value.Component3);
            bitOffset += BitsPerPixel;
        }

        public override uint MaxBitsPerChannel()
        {
            return RedBits;
        }

        internal static readonly Format32bppArgb Instance = new Format32bppArgb();
    }
}
