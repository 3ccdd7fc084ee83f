/*
 * Brightens or darkens a run of pixels by a percentage, doing the adjustment in 32-bit ARGB.
 * Process picks one of four routes by whether the source and destination formats equal the ARGB
 * format instance. It converts into scratch rows from buffer only on a side that uses another
 * format, so an ARGB-to-ARGB call touches no scratch row. Conversion into ARGB goes through the
 * source format's Transfer.ConvertScaled, and conversion out goes through the destination format's
 * Transfer.FromArgb.
 */
using System;
using Dalronia.Drawing.Imaging.Formats;

namespace Dalronia.Drawing.Imaging
{
    namespace Effects
    {
        /// <summary>
        /// Фильтр, осветляющий / затемняющий изображение
        /// </summary>
        public class PercentEffect : PixelEffect
        {
            /// <summary>
            /// Kept between -100 and 100 by the constructor and passed unchanged to
            /// AdjustBrightness on every route.
            /// </summary>
            readonly int percent;

            /// <summary>
            /// Инициализация осветлителя с заданным значением
            /// </summary>
            /// <param name="percent">Значение осветлителя в процентах</param>
            public PercentEffect(int percent) : base(2)
            {
                if (percent < -100 || percent > 100)
                    throw new ArgumentException(
                        "Percent value should be from -100 to +100");

                this.percent = percent;
            }

            public override void Process(Pixel[] src, int src_index, PixelConverter src_format,
                Pixel[] dst, int dst_index, PixelConverter dst_format,
                int count, Pixel[][] buffer)
            {
                // В качестве внутреннего формата у нас будет выбран ARGB
                PixelConverter format = Formats.Format32bppArgb.Instance;

                if (src_format == format)
                {
                    if (dst_format == format)
                    {
                        // Присутствуют ARGB-источник и ARGB-приемник
                        Formats.PixelTransformer.Instance.AdjustBrightness(
                            src, src_index, format,
                            dst, dst_index, count, percent);
                        return;
                    }
                    else
                    {
                        // Источник - ARGB, приемник - другой цветовой формат
                        EnsureBuffer(1, count, ref buffer);

                        // The adjusted pixels land in buffer[0] first, because FromArgb must then
                        // convert them from ARGB into the destination format at dst_index.
                        Formats.PixelTransformer.Instance.AdjustBrightness(
                            src, src_index, format,
                            buffer[0], 0, count, percent);

                        dst_format.Transfer.FromArgb(
                            buffer[0], 0, format,
                            dst, dst_index, dst_format, count);
                        return;
                    }
                }
                else
                {
                    if (dst_format == format)
                    {
                        // Источник - другой цветовой формат, приемник - ARGB.
                        EnsureBuffer(1, count, ref buffer);

                        // The source is brought into ARGB in buffer[0] first, because
                        // AdjustBrightness is only ever given the ARGB format here.
                        src_format.Transfer.ConvertScaled(
                            src, src_index, src_format,
                            buffer[0], 0, format, count);

                        Formats.PixelTransformer.Instance.AdjustBrightness(
                            buffer[0], 0, format,
                            dst, dst_index, count, percent);
                        return;
                    }
                    else
                    {
                        // Источник и приемник - прочие цветовые форматы.
                        EnsureBuffer(2, count, ref buffer);

                        // With two non-ARGB formats, two scratch rows are used: buffer[0] holds
                        // the converted source and buffer[1] the adjusted result, so the
                        // adjustment never reads and writes the same row.
                        src_format.Transfer.ConvertScaled(
                            src, src_index, src_format,
                            buffer[0], 0, format, count);

                        Formats.PixelTransformer.Instance.AdjustBrightness(
                            buffer[0], 0, format,
                            buffer[1], 0, count, percent);

                        dst_format.Transfer.FromArgb(
                            buffer[1], 0, format,
                            dst, dst_index, dst_format, count);
                    }
                }
            }
        }
    }
}
