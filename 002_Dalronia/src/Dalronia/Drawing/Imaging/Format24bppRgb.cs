/*
 * Packs and unpacks 24-bit pixels in a uint array addressed by bit offset, with blue in the lowest
 * byte, then green, then red. A pixel starts at one of four byte positions in a 32-bit word, and
 * at offsets 16 and 24 it spills into the next word. Successive pixels fall at bits 0, 24, 48 and
 * 72, which are word offsets 0, 24, 16 and 8, so four pixels fill three words and the pattern
 * repeats every 96 bits. Each call advances index by BitsPerPixel.
 */
namespace Dalronia.Drawing.Imaging
{
    namespace Formats
    {
        /// <summary>
        /// Класс, описывающий формат пикселя 24bppRgb
        /// </summary>
        internal class Format24bppRgb : PixelConverter
        {
            /// <summary>
            /// RgbMask keeps the low three bytes of a word and UpperRgbMask the high three, so a
            /// write keeps the neighbouring pixel's bytes.
            /// </summary>
            public const uint RgbMask = 0xFFFFFF;
            public const uint UpperRgbMask = 0xFFFFFF00;

            private Format24bppRgb()
            {
                RedMax = GreenMax = BlueMax = 0xFF;
                BitsPerPixel = 24;
                Transfer = ArgbPixelConverter.Instance;
            }

            internal static readonly Format24bppRgb Instance = new Format24bppRgb();

            public override void ReadPixel(uint[] data, ref int index, Pixel pixel)
            {
                // index is a bit offset: the word is index / 32, and the case is the bit position
                // within that word.
                int i = index >> 5;
                uint col;
                switch (index % 32)
                {
                    case 0:
                        col = data[i];
                        pixel.Blue = (col & Byte0Mask);
                        pixel.Green = (col & Byte1Mask) >> 8;
                        pixel.Red = (col & Byte2Mask) >> 16;
                        break;
                    // At offset 24 only blue fits, in the top byte of word i; green and red are
                    // the low two bytes of word i + 1.
                    case 24:
                        pixel.Blue = (data[i] & Byte3Mask) >> 24;
                        col = data[i + 1];
                        pixel.Green = (col & Byte0Mask);
                        pixel.Red = (col & Byte1Mask) >> 8;
                        break;
                    case 16:
                        col = data[i];
                        pixel.Blue = (col & Byte2Mask) >> 16;
                        pixel.Green = (col & Byte3Mask) >> 24;
                        pixel.Red = (data[i + 1] & Byte0Mask);
                        break;
                    case 8:
                        col = data[i];
                        pixel.Blue = (col & Byte1Mask) >> 8;
                        pixel.Green = (col & Byte2Mask) >> 16;
                        pixel.Red = (col & Byte3Mask) >> 24;
                        break;
                }
                index += BitsPerPixel;
            }

            public override void WritePixel(uint[] data, ref int index, Pixel pixel)
            {
                int i = index >> 5;
                switch (index % 32)
                {
                    case 0:
                        // Byte 3 is kept because it holds the next pixel's blue. Components are
                        // ORed in without masking, so each must already fit in 8 bits or it
                        // overwrites a neighbouring byte.
                        data[i] = (data[i] & Byte3Mask) | pixel.Red << 16 |
                            pixel.Green << 8 | pixel.Blue;
                        break;
                    case 24:
                        // Example at offset 24: word i + 1 keeps its high 16 bits for the
                        // following pixel, and word i keeps its low 24 bits from the previous
                        // pixel and takes blue on top.
                        data[i + 1] = (data[i + 1] & High16Mask) | pixel.Red << 8 | pixel.Green;
                        data[i] = (data[i] & RgbMask) | pixel.Blue << 24;
                        break;
                    case 16:
                        data[i + 1] = (data[i + 1] & UpperRgbMask) | pixel.Red;
                        data[i] = (data[i] & Low16Mask) | pixel.Green << 24 | pixel.Blue << 16;
                        break;
                    case 8:
                        data[i] = (data[i] & 0xFF) | pixel.Red << 24 | pixel.Green << 16 |
                            pixel.Blue << 8;
                        break;
                }
                index += BitsPerPixel;
            }

            public override uint MaxComponent()
            {
                return RedMax;
            }
        }
    }
}
