/*
 * Reads and writes 32-bit RGB pixels, one per 32-bit word, with blue in bits 0-7, green in bits
 * 8-15 and red in bits 16-23. The top byte is ignored on read. Transfer names the converter that
 * moves these pixels to and from ARGB.
 */
namespace Dalronia.Drawing.Imaging.Formats
{
    /// <summary>
    /// Format32bppRgb
    /// </summary>
    internal class Format32bppRgb : PixelConverter
    {
        protected Format32bppRgb()
        {
            RedMax = GreenMax = BlueMax = 0xff;
            BitsPerPixel = 32;
            Transfer = ArgbPixelConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // Shifting bitOffset right by 5 divides it by 32, so offset 64 reads word 2.
            uint value = data[bitOffset >> 5];
            pixel.Blue = value & 0xff;
            pixel.Green = (value & Byte1Mask) >> 8;
            pixel.Red = (value & Byte2Mask) >> 16;
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // The whole word is replaced, leaving the top byte zero.
            data[bitOffset >> 5] = (pixel.Red << 16) | (pixel.Green << 8) | pixel.Blue;
            bitOffset += BitsPerPixel;
        }

        public override uint MaxComponent()
        {
            return RedMax;
        }

        internal static readonly Format32bppRgb Instance = new Format32bppRgb();
    }
}
