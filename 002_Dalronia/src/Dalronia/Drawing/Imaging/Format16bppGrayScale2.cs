/*
 * Describes a 16-bit gray-scale format as one shared instance with component maximum 0xFF and
 * GrayScaleTransfer as its Transfer; single-pixel reads and writes throw NotSupportedException, so
 * the inherited row methods throw once they reach a pixel.
 */
using System;

namespace Dalronia.Drawing.Imaging
{
    namespace GrayScale
    {
        /// <summary>
        /// Класс, описывающий формат пикселя 16bppGrayScale
        /// </summary>
        internal class Format16bppGrayScale2 : PixelConverter
        {
            private Format16bppGrayScale2()
            {
                OpaqueMax = RedMax = 0xFF;
                BitsPerPixel = 16;
                Transfer = GrayScaleTransfer.Instance;
            }

            internal static readonly Format16bppGrayScale2 Instance = new Format16bppGrayScale2();

            public override void ReadPixel(uint[] data, ref int index, Pixel pixel)
            {
                throw new NotSupportedException();
            }

            public override void WritePixel(uint[] data, ref int index, Pixel pixel)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Returns RedMax, 0xFF, which equals what the base would compute, since the other
            /// maxima stay 0.
            /// </summary>
            public override uint MaxComponent()
            {
                return RedMax;
            }
        }
    }
}
