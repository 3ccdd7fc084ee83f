/*
 * Base for pixel formats that pack Pixel objects into a uint array addressed by bit offset.
 * Subclasses implement ReadPixel and WritePixel for one pixel at a time, and in the 24-bit format
 * these advance the offset by BitsPerPixel. Read and Write loop those calls over one row, and
 * ReadRows and WriteRows repeat that over rows spaced by a byte stride. The fields hold
 * per-component maxima, bits per pixel, and a Transfer object that effects use to convert runs to
 * and from ARGB. Two implicit operators map System.Drawing PixelFormat values to the shared format
 * instances and back.
 */
using System;
using System.Drawing.Imaging;

namespace Dalronia.Drawing
{
    namespace Imaging
    {
        /// <summary>
        /// Абстрактный класс, описывающий формат пикселя
        /// </summary>
        public abstract class PixelConverter
        {
            // Битовые маски компонент
            public const uint Bits0To4 = 0x1F;
            /// <summary>
            /// 0x3E0 covers bits 5 to 9 and 0x7C00 covers bits 10 to 14, matching 5-bit fields at
            /// those positions; the byte and 16-bit masks below select whole bytes or halves of a
            /// word.
            /// </summary>
            public const uint Bits5To9 = 0x3E0;
            public const uint Bits10To14 = 0x7C00;
            public const uint Bits16To20 = 0x1F0000;
            public const uint Bits18And21To25 = 0x3EC0000;
            public const uint Bits26To30 = 0x7C000000;
            public const uint Byte0Mask = 0xFF;
            public const uint Byte1Mask = 0xFF00;
            public const uint Byte2Mask = 0xFF0000;
            public const uint Byte3Mask = 0xFF000000;       
            public const uint Low16Mask = 0xFFFF;
            public const uint High16Mask = 0xFFFF0000;

            /// <summary>
            /// Per-component maxima; MaxComponent takes the largest, and any field a format does
            /// not set stays 0.
            /// </summary>
            internal uint OpaqueMax;
            internal uint RedMax;
            internal uint GreenMax;
            internal uint BlueMax;
            internal uint AlphaMax;

            /// <summary>
            /// PercentEffect calls Transfer.ConvertScaled and Transfer.FromArgb to move pixel runs
            /// into and out of ARGB.
            /// </summary>
            internal PixelConverter2 Transfer;
            internal int BitsPerPixel;

            /// <summary>
            /// Чтение пикселя из массива
            /// </summary>
            /// <param name="data">Массив пикселей</param>
            /// <param name="index">Позиция чтения</param>
            /// <param name="pixel">Значение пикселя</param>
            public abstract void ReadPixel(uint[] data, ref int index, Pixel pixel);

            /// <summary>
            /// Запись пикселя в массив
            /// </summary>
            /// <param name="data">Массив пикселей</param>
            /// <param name="index">Адрес записи</param>
            /// <param name="pixel">Значение пикселя</param>
            public abstract void WritePixel(uint[] data, ref int index, Pixel pixel);

            public void ReadRows(uint[] data, int index,
                Pixel[] pixels, int start, int width, int height, int lineWidth)
            {
                // The stride is scaled by 8 because index counts bits, so lineWidth is the row
                // stride in bytes. For example, a stride of 12 bytes moves index on by 96 bits per
                // row, however many bits the width pixels used.
                int lineSize = lineWidth * 8;
                int p = start;
                int i = 0;
                while (i < height)
                {
                    // Read receives index by value, so the bits its ReadPixel calls consume do not
                    // move this index; the row step comes only from lineSize. Pixels are stored
                    // densely, width per row, beginning at start.
                    this.Read(data, index, pixels, p, width);
                    i++;
                    index += lineSize;
                    p += width;
                }
            }

            public void WriteRows(uint[] data, int index,
                Pixel[] pixels, int start, int width, int height, int lineWidth)
            {
                // Same stepping as ReadRows: rows are lineWidth bytes apart in data and width
                // entries apart in pixels.
                int lineSize = lineWidth * 8;
                int p = start;
                int i = 0;
                while (i < height)
                {
                    this.Write(data, index, pixels, p, width);
                    i++;
                    index += lineSize;
                    p += width;
                }
            }

            /// <summary>
            /// Чтение пиксельной строки
            /// </summary>
            /// <param name="data">Массив пикселей</param>
            /// <param name="index">Позиция чтения</param>
            /// <param name="pixels">Пиксельная строка</param>
            /// <param name="start">Индекс первого записываемого пикселя</param>
            /// <param name="count">Число пикселей</param>
            public virtual void Read(uint[] data, int index,
                Pixel[] pixels, int start, int count)
            {
                // Each ReadPixel call advances index through ref, so each pixel is read straight
                // after the previous one with no gap; a count of 0 reads nothing.
                int end = start + count;
                for (int i = start; i < end; i++)
                {
                    ReadPixel(data, ref index, pixels[i]);
                }
            }

            /// <summary>
            /// Запись пиксельной строки
            /// </summary>
            /// <param name="data">Массив пикселей</param>
            /// <param name="index">Позиция записи</param>
            /// <param name="pixels">Пиксельная строка</param>
            /// <param name="start">Индекс первого записываемого пикселя</param>
            /// <param name="count">Число пикселей</param>
            public virtual void Write(uint[] data, int index,
                Pixel[] pixels, int start, int count)
            {
                int end = start + count;
                for (int i = start; i < end; i++)
                {
                    // WritePixel advances index by reference, so consecutive pixels are packed
                    // back to back from the starting bit offset.
                    WritePixel(data, ref index, pixels[i]);
                }
            }

            /// <summary>
            /// Неявное преобразование PixelFormat в PixelConverter
            /// </summary>
            public static implicit operator PixelConverter(System.Drawing.Imaging.PixelFormat format)
            {
                // Each supported PixelFormat maps to the one shared instance of its format, so
                // callers can compare the result against those instances; any other format throws
                // NotSupportedException.
                switch (format)
                {
                    case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
                        return Formats.Format16bppRgb555.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
                        return Formats.Format16bppRgb565.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        return Formats.Format24bppRgb.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                        return Formats.Format32bppRgb.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
                        return Formats.Format16bppArgb1555.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
                        return GrayScale.Format16bppGrayScale.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                        return Formats.Format32bppPArgb.Instance;
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        return Formats.Format32bppArgb.Instance;
                    default:
                        throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Неявное преобразование PixelConverter в PixelFormat
            /// </summary>
            public static implicit operator System.Drawing.Imaging.PixelFormat(PixelConverter format)
            {
                // The converter is tested one by one against the shared instances. A converter
                // that matches none of them, such as Format16bppGrayScale2.Instance, reaches the
                // throw at the end.
                if (format == Formats.Format16bppArgb1555.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format16bppArgb1555;
                if (format == GrayScale.Format16bppGrayScale.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;
                if (format == Formats.Format16bppRgb555.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format16bppRgb555;
                if (format == Formats.Format16bppRgb565.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format16bppRgb565;
                if (format == Formats.Format24bppRgb.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                if (format == Formats.Format32bppRgb.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                // This test matches Format32bppArgb before the check below it and maps it to
                // Format32bppArgb. The later Format32bppArgb branch is therefore never reached.
                if (format == Formats.Format32bppArgb.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                if (format == Formats.Format32bppPArgb.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format32bppPArgb;
                if (format == Formats.Format32bppArgb.Instance)
                    return System.Drawing.Imaging.PixelFormat.Format32bppArgb;

                throw new NotSupportedException();
            }

            public virtual uint MaxComponent()
            {
                // Example: with RedMax 0x1F, GreenMax 0x3F, BlueMax 0x1F and AlphaMax 0, this
                // returns 0x3F. Formats that override it, such as the 24-bit and gray-scale ones
                // shown, return RedMax.
                return Math.Max(RedMax, Math.Max(GreenMax, Math.Max(BlueMax, AlphaMax)));
            }
        }
    }
}
