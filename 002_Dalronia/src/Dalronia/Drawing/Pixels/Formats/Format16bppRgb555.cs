/*
 * Reads and writes 16-bit pixels with 5 bits per colour channel, two to each 32-bit word, for
 * callers that walk a bit offset through a uint array. Each call handles one pixel and advances
 * the offset by 16, so repeated calls step through consecutive pixels.
 */
using Dalronia.Drawing.Pixels;

namespace Dalronia.Drawing.Pixels.Formats
{
    /// <summary>
    /// Same packing as 1555 but with no alpha: ColorMask stays at its default and the top bit of
    /// each half-word is neither read nor written.
    /// </summary>
    internal class Format16bppRgb555 : PixelFormatBase
    {
        private Format16bppRgb555()
        {
            RedBits = GreenBits = BlueBits = 31;
            BitsPerPixel = 16;
            Converter = GrayscaleConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel value)
        {
            var pixel = data[bitOffset >> 5];
            // Any non-zero remainder selects the upper half-word. For example, bitOffset 48 reads
            // word 1, remainder 16, upper half.
            if (bitOffset % 32 == 0)
            {
                value.Component3 = pixel & 0x1f;
                value.Component2 = (pixel & Bits5To9Mask) >> 5;
                value.Component1 = (pixel & Bits10To14Mask) >> 10;
            }
            else
            {
                value.Component3 = (pixel & Bits15To20Mask) >> 16;
                value.Component2 = (pixel & Bits21To26Mask) >> 21;
                value.Component1 = (pixel & Bits27To31Mask) >> 26;
            }
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel value)
        {
            // Alpha is dropped, and components above 31 spill into the neighbouring field.
            var val = (value.Component1 << 10) | (value.Component2 << 5) | value.Component3;
            var index = bitOffset >> 5;
            if (bitOffset % 32 != 0)
                data[index] = (data[index] & LowWordMask) | (val << 16);
            else
                data[index] = (data[index] & HighWordMask) | val;
            bitOffset += BitsPerPixel;
        }

        /// <summary>
        /// All three channels share 31, so red stands for the maximum.
        /// </summary>
        public override uint MaxBitsPerChannel()
        {
            return RedBits;
        }

        internal static readonly Format16bppRgb555 Instance = new Format16bppRgb555();
    }

}
