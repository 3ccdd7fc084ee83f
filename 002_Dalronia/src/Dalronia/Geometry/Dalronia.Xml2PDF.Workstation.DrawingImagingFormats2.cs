/*
 * Reads and writes 16-bit 5-6-5 pixels, two to a 32-bit word. A pixel at a word-aligned bit offset
 * uses the low half of the word and the next pixel uses the high half. Within a half, bits 0-4
 * hold blue, bits 5-10 green and bits 11-15 red.
 */
namespace Dalronia.Drawing.Imaging.Formats
{
    /// <summary>
    /// Format16bppRgb565.
    /// </summary>
    class Format16bppRgb565 : PixelConverter
    {
        public const uint RedMask = 0x0000003F;
        public const uint GreenMask = 0x000007E0;
        public const uint BlueMask = 0x0000F800;
        public const uint GreenHighMask = 0x07E00000;
        public const uint BlueHighMask = 0xF8000000;

        private Format16bppRgb565()
        {
            RedMax = BlueMax = 0x1f;
            // Green has six bits, so its maximum is 63 (the value of RedMask); red and blue stop
            // at 31.
            GreenMax = RedMask;
            BitsPerPixel = 16;
            Transfer = ArgbPixelConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            uint value = data[bitOffset >> 5];

            // Offset 32 reads the low half of word 1, and offset 48 reads its high half.
            if ((bitOffset % 32) == 0)
            {
                pixel.Blue = value & 0x1f;
                pixel.Green = (value & GreenMask) >> 5;
                pixel.Red = (value & BlueMask) >> 11;
            }
            else
            {
                pixel.Blue = (value & Bits16To20) >> 16;
                pixel.Green = (value & GreenHighMask) >> 21;
                pixel.Red = (value & BlueHighMask) >> 27;
            }
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            uint value = (pixel.Red << 11) | (pixel.Green << 5) | pixel.Blue;
            int index = bitOffset >> 5;

            if ((bitOffset % 32) != 0)
            {
                // The two pixels share one word, so the existing word is masked and merged with
                // the new value rather than overwritten.
                data[index] = (data[index] & Low16Mask) | (value << 16);
            }
            else
            {
                data[index] = (data[index] & High16Mask) | (value);
            }

            bitOffset += BitsPerPixel;
        }

        public override uint MaxComponent()
        {
            return GreenMax;
        }

        internal static readonly Format16bppRgb565 Instance = new Format16bppRgb565();
    }
}
