/*
 * Stores 8-bit blue, green and red back to back in uint words, so a pixel can straddle two words.
 * Successive pixels start at bit remainders 0, 24, 16 and 8, and the pattern repeats every three
 * words, which hold four pixels. ReadPixel and WritePixel branch on that remainder and advance
 * bitOffset by 24. Every channel's maximum is 255, and conversions go through GrayscaleConverter.
 */
using System;
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class Format24bppRgb : PixelFormatBase
    {
        public const uint Low24BitMask = 0xffffff;
        public const uint High24BitMask = 0xffffff00;

        private Format24bppRgb()
        {
            RedBits = GreenBits = BlueBits = 255;
            BitsPerPixel = 24;
            Converter = GrayscaleConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var index = bitOffset >> 5;
            uint val;
            // Blue is the pixel's lowest byte, then green, then red. At remainder 24 only blue
            // lies in this word, and green and red come from the next word's low bytes. At
            // remainder 16 only red spills over.
            switch (bitOffset % 32)
            {
                case 0:
                    val = data[index];
                    value.Component3 = val & 0xff;
                    value.Component2 = (val & Byte1Mask) >> 8;
                    value.Component1 = (val & Byte2Mask) >> 16;
                    break;
                case 24:
                    value.Component3 = (data[index] & Byte3Mask) >> 24;
                    val = data[index + 1];
                    value.Component2 = val & 0xff;
                    value.Component1 = (val & Byte1Mask) >> 8;
                    break;
                case 16:
                    val = data[index];
                    value.Component3 = (val & Byte2Mask) >> 16;
                    value.Component2 = (val & Byte3Mask) >> 24;
                    value.Component1 = data[index + 1] & 0xff;
                    break;
                case 8:
                    val = data[index];
                    value.Component3 = (val & Byte1Mask) >> 8;
                    value.Component2 = (val & Byte2Mask) >> 16;
                    value.Component1 = (val & Byte3Mask) >> 24;
                    break;
            }
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var index = bitOffset >> 5;
            // Each case changes only this pixel's bytes and keeps neighboring pixels' bytes in the
            // words it touches. Cases 24 and 16 write data[index + 1], so data must extend one
            // word past a straddling pixel.
            switch (bitOffset % 32)
            {
                case 0:
                    data[index] = (data[index] & Byte3Mask) | (value.Component1 << 16) | (value.Component2 << 8) | value.Component3;
                    break;
                case 24:
                    data[index + 1] = (data[index + 1] & HighWordMask) | (value.Component1 << 8) | (value.Component2);
                    // Low24BitMask keeps this word's low three bytes, which belong to the previous
                    // pixel; blue fills the top byte.
                    data[index] = (data[index] & Low24BitMask) | (value.Component3 << 24);
                    break;
                case 16:
                    // High24BitMask keeps the next word's upper three bytes; red fills its lowest
                    // byte.
                    data[index + 1] = (data[index + 1] & High24BitMask) | (value.Component1);
                    data[index] = (data[index] & LowWordMask) | (value.Component2 << 24) | (value.Component3 << 16);
                    break;
                case 8:
                    data[index] = (data[index] & 0xff) | (value.Component1 << 24) | (value.Component2 << 16) | (value.Component3 << 8);
                    break;
            }
            bitOffset += BitsPerPixel;
        }

        public override uint MaxBitsPerChannel()
        {
            return RedBits;
        }

        internal static readonly Format24bppRgb Instance = new Format24bppRgb();
    }

}
