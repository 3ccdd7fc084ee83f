/*
 * Converts and filters spans of Pixel objects whose channels use a PixelFormatBase's integer
 * ranges: RedBits, GreenBits and BlueBits hold each channel's largest value, and ColorMask holds
 * alpha's. Every method walks src from srcOffset and dst from dstOffset in step for count pixels,
 * reading src[i] and writing results into dst[j], so both spans must hold count elements past
 * their offsets. Decode and Encode move between color and a single gray level in Component1.
 * DecodeToArgb and FromArgb rescale channels between two formats. The filters after them keep one
 * format and pass alpha through, except ReplaceColor. Format16bppArgb1555 and Format32bppArgb both
 * use the single Instance.
 */
using System;
using System.Drawing;
using Dalronia.Drawing.Pixels;
using ConverterKind = Dalronia.Drawing.Pixels.PixelFormat2;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class ArgbConverter : PixelConverter
    {
        /// <summary>
        /// Private, so Instance, built once when the class loads, is the only object of this type.
        /// </summary>
        private ArgbConverter()
            : base(ConverterKind.Argb)
        {
        }

        /// <summary>
        /// Turns each color pixel into one gray level in dst Component1, weighting red, green and
        /// blue 30, 59 and 11 percent, and rescales alpha. Only Component1 and Alpha of dst are
        /// written; its other components keep their old values.
        /// </summary>
        public override void Decode(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count)
        {
            var dstBase = dstFormat.MaxBitsPerChannel();
            // True when both formats report the same MaxBitsPerChannel, so luminance can come from
            // the raw components with no rescaling.
            var gray = dstBase == srcFormat.MaxBitsPerChannel();
            var srcA = srcFormat.ColorMask;
            var dstA = dstFormat.ColorMask;
            var end = count + srcOffset;
            
            int i, j;
            Pixel pdt, psr;
            if (gray)
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // With both maxima 255, (200,100,50) gives (6000+5900+550)/100 = 124; integer
                    // division truncates.
                    pdt.Component1 = (30 * psr.Component1 + 59 * psr.Component2 + 11 * psr.Component3) / 100;
                    // Alpha scales by the ratio of alpha maxima, so alpha 1 from a one-bit alpha
                    // format becomes 255 in an 8-bit one. srcFormat.ColorMask must be nonzero.
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
            else
            {
                uint divisor;
                // When source channels share one maximum, rescaling to dstBase folds into one
                // divisor after the weighted sum, so there is only one truncation.
                if (srcFormat.RedBits == srcFormat.GreenBits && srcFormat.GreenBits == srcFormat.BlueBits)
                {
                    divisor = srcFormat.RedBits * 100;

                    for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                    {
                        psr = src[i];
                        pdt = dst[j];

                        // From maximum 31 to 255, white (31,31,31) gives 3100 * 255 = 790500, and
                        // 790500 / 3100 = 255.
                        pdt.Component1 = (30 * psr.Component1 + 59 * psr.Component2 + 11 * psr.Component3) * dstBase / divisor;
                        pdt.Alpha = psr.Alpha * dstA / srcA;
                    }
                }
                else
                {
                    for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                    {
                        psr = src[i];
                        pdt = dst[j];

                        // With unequal source maxima, each channel is first scaled to dstBase on
                        // its own and then weighted.
                        pdt.Component1 = (30 * (psr.Component1 * dstBase / srcFormat.RedBits) + 59 * (psr.Component2 * dstBase / srcFormat.GreenBits) + 11 * (psr.Component3 * dstBase / srcFormat.BlueBits)) / 100;
                        pdt.Alpha = psr.Alpha * dstA / srcA;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of Decode: takes the gray level in src Component1 and writes it to all three
        /// dst channels, rescaled to each destination maximum. Alpha scales as in Decode.
        /// </summary>
        public override void Encode(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count)
        {
            var srcBase = srcFormat.MaxBitsPerChannel();
            var gray = srcBase == dstFormat.MaxBitsPerChannel();
            var srcA = srcFormat.ColorMask;
            var dstA = dstFormat.ColorMask;
            var end = count + srcOffset;
            int i, j;
            Pixel pdt, psr;
            if (gray)
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    pdt.Component1 = pdt.Component2 = pdt.Component3 = psr.Component1;
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
            else 
            {
                uint c;
                if (dstFormat.RedBits == dstFormat.GreenBits && dstFormat.GreenBits == dstFormat.BlueBits)
                {
                    c = dstFormat.RedBits;

                    for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                    {
                        psr = src[i];
                        pdt = dst[j];

                        // Gray 255 with srcBase 255 into channels with maximum 31 gives 255*31/255
                        // = 31.
                        pdt.Component1 = pdt.Component2 = pdt.Component3 = psr.Component1 * c / srcBase;
                        pdt.Alpha = psr.Alpha * dstA / srcA;
                    }
                }
                else
                {
                    for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                    {
                        psr = src[i];
                        pdt = dst[j];

                        // Each channel uses its own maximum: gray 255 from srcBase 255 into maxima
                        // 31/63/31 gives 31, 63 and 31.
                        pdt.Component1 = psr.Component1 * dstFormat.RedBits / srcBase;
                        pdt.Component2 = psr.Component1 * dstFormat.GreenBits / srcBase;
                        pdt.Component3 = psr.Component1 * dstFormat.BlueBits / srcBase;
                        pdt.Alpha = psr.Alpha * dstA / srcA;
                    }
                }
            }
        }

        /// <summary>
        /// Copies channels when both formats report the same MaxBitsPerChannel; otherwise scales
        /// each channel by its own ratio of maxima. FormatConvertStage and StageChain call it with
        /// Format32bppArgb as the destination.
        /// </summary>
        public override void DecodeToArgb(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count)
        {
            var end = count + srcOffset;
            var dstA = dstFormat.ColorMask;
            var srcA = srcFormat.ColorMask;
            int i, j;

            Pixel pdt, psr;
            if (srcFormat.MaxBitsPerChannel() == dstFormat.MaxBitsPerChannel())
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    pdt.Component1 = psr.Component1;
                    pdt.Component2 = psr.Component2;
                    pdt.Component3 = psr.Component3;
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
            else
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // From maximum 31 to 255: 31 maps to 255, and 16 maps to 4080/31 = 131,
                    // truncated.
                    pdt.Component1 = psr.Component1 * dstFormat.RedBits / srcFormat.RedBits;
                    pdt.Component2 = psr.Component2 * dstFormat.GreenBits / srcFormat.GreenBits;
                    pdt.Component3 = psr.Component3 * dstFormat.BlueBits / srcFormat.BlueBits;
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
        }

        /// <summary>
        /// FormatConvertStage and StageChain call this with Format32bppArgb as the source. The
        /// copy-or-rescale steps match DecodeToArgb.
        /// </summary>
        public override void FromArgb(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count)
        {
            var end = count + srcOffset;
            var dstA = dstFormat.ColorMask;
            var srcA = srcFormat.ColorMask;
            int i, j;

            Pixel pdt, psr;
            if (srcFormat.MaxBitsPerChannel() == dstFormat.MaxBitsPerChannel())
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    pdt.Component1 = psr.Component1;
                    pdt.Component2 = psr.Component2;
                    pdt.Component3 = psr.Component3;
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
            else
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // From 255 to a 31 maximum, 128 becomes 3968/255 = 15.
                    pdt.Component1 = psr.Component1 * dstFormat.RedBits / srcFormat.RedBits;
                    pdt.Component2 = psr.Component2 * dstFormat.GreenBits / srcFormat.GreenBits;
                    pdt.Component3 = psr.Component3 * dstFormat.BlueBits / srcFormat.BlueBits;
                    pdt.Alpha = psr.Alpha * dstA / srcA;
                }
            }
        }

        /// <summary>
        /// Integer weighted sum in percent, truncated: (255,0,0) gives 7650/100 = 76. The three
        /// inputs must be on one common scale.
        /// </summary>
        static uint GetLuminance(uint R, uint G, uint B)
        {
            return (30 * R + 59 * G + 11 * B) / 100;
        }

        /// <summary>
        /// Shifts each color channel by amount percent of that channel's maximum and clamps the
        /// result to 0..maximum; alpha is copied. With maximum 255, amount 20 adds 51, so 200
        /// becomes 251 and 220 clamps to 255.
        /// </summary>
        public void AdjustBrightness(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count, int amount)
        {
            var end = count + srcOffset;

            int i, j;
            for (i = srcOffset, j = dstOffset; i < end; i++, j++)
            {
                var psr = src[i];
                var pdt = dst[j];
                // The long cast makes the sum with the unsigned component signed, so a negative
                // amount goes below zero and is clamped by Math.Max instead of wrapping.
                pdt.Component1 = (uint)System.Math.Min(format.RedBits, System.Math.Max(0, psr.Component1 + amount * (long)format.RedBits / 100));
                pdt.Component2 = (uint)System.Math.Min(format.GreenBits, System.Math.Max(0, psr.Component2 + amount * (long)format.GreenBits / 100));
                pdt.Component3 = (uint)System.Math.Min(format.BlueBits, System.Math.Max(0, psr.Component3 + amount * (long)format.BlueBits / 100));
                pdt.Alpha = psr.Alpha;
            }
        }

        /// <summary>
        /// Scales each channel's distance from its midpoint (maximum/2, which is 127 for 255).
        /// Contrast up to 0 shrinks that distance to (100+contrast) percent. Positive contrast
        /// stretches it by 100/(100.1-contrast). Results clamp to 0..maximum.
        /// </summary>
        public void AdjustContrast(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count, int contrast)
        {
            var end = count + srcOffset;
            var red = format.RedBits;
            var green = format.GreenBits;
            var blue = format.BlueBits;
            // The midpoints are ints, so component minus midpoint is computed as a signed long,
            // and values below the midpoint stay negative.
            var midRed = (int)red / 2;
            var midGreen = (int)green / 2;
            var midBlue = (int)blue / 2;

            int i, j;
            Pixel psr, pdt;

            if (contrast <= 0)
            {
                // With contrast -50 and maximum 255, k = 50: 255 maps to 128*50/100+127 = 191, and
                // 0 maps to -63+127 = 64. Contrast -100 sets every channel to its midpoint.
                var k = 100 + contrast;

                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    pdt.Component1 = (uint)System.Math.Min(red, System.Math.Max(0, (psr.Component1 - midRed) * k / 100 + midRed));
                    pdt.Component2 = (uint)System.Math.Min(green, System.Math.Max(0, (psr.Component2 - midGreen) * k / 100 + midGreen));
                    pdt.Component3 = (uint)System.Math.Min(blue, System.Math.Max(0, (psr.Component3 - midBlue) * k / 100 + midBlue));
                    pdt.Alpha = psr.Alpha;
                }
            }
            else
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // This division is in double, and the 0.1 keeps the divisor nonzero at
                    // contrast 100. At contrast 50 the factor is about 2: 100 maps to about 73,
                    // and 255 overshoots to about 382, which clamps to 255.
                    pdt.Component1 = (uint)System.Math.Min(red, System.Math.Max(0, (psr.Component1 - midRed) * 100 / (100.1 - contrast) + midRed));
                    pdt.Component2 = (uint)System.Math.Min(green, System.Math.Max(0, (psr.Component2 - midGreen) * 100 / (100.1 - contrast) + midGreen));
                    pdt.Component3 = (uint)System.Math.Min(blue, System.Math.Max(0, (psr.Component3 - midBlue) * 100 / (100.1 - contrast) + midBlue));
                    pdt.Alpha = psr.Alpha;
                }
            }
        }

        /// <summary>
        /// Sets each pixel to black or to its format's white, depending on whether its luminance
        /// exceeds percent of the format's largest channel value.
        /// </summary>
        public void Threshold(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count, int percent)
        {
            var end = count + srcOffset;
            var base0 = format.MaxBitsPerChannel();
            // Percent 50 with maximum 255 gives limit 127; the test is strictly greater, so
            // luminance 127 turns black.
            var limit = (uint)(base0 * percent / 100);
            var red = format.RedBits;
            var green = format.GreenBits;
            var blue = format.BlueBits;
            int i, j;
            Pixel psr, pdt;

            if (red == green && red == blue)
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];
                    // With equal maxima, blue equals every channel's maximum and serves as white;
                    // (200,100,50) has luminance 124, so at percent 50 it becomes black.
                    if (GetLuminance(psr.Component1, psr.Component2, psr.Component3) > limit)
                        pdt.Component1 = pdt.Component2 = pdt.Component3 = blue;
                    else
                        pdt.Component1 = pdt.Component2 = pdt.Component3 = 0;
                    pdt.Alpha = psr.Alpha;
                }
            }
            else
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // With unequal maxima, channels are lifted to base0 before weighting, and
                    // white sets each channel to its own maximum.
                    var gray = GetLuminance(psr.Component1 * base0 / red, psr.Component2 * base0 / green, psr.Component3 * base0 / blue);
                    if (gray > limit)
                    {
                        pdt.Component1 = red;
                        pdt.Component2 = green;
                        pdt.Component3 = blue;
                    }
                    else
                    {
                        pdt.Component1 = 0;
                        pdt.Component2 = 0;
                        pdt.Component3 = 0;
                    }
                    pdt.Alpha = psr.Alpha;
                }
            }
        }
        public void Grayscale(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count)
        {
            var end = count + srcOffset;
            var base0 = format.MaxBitsPerChannel();
            var r = format.RedBits;
            var g = format.GreenBits;
            var b = format.BlueBits;
            int i, j;
            Pixel psr, pdt;
            if (r == g && r == b)
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];
                    pdt.Component1 = pdt.Component2 = pdt.Component3 = GetLuminance(psr.Component1, psr.Component2, psr.Component3);
                    pdt.Alpha = psr.Alpha;
                }
            }
            else
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];

                    // Channels are lifted to base0, weighted, then scaled back per channel. In
                    // Format16bppRgb565, base0 is 63: (31,63,31) lifts to (63,63,63), gives gray
                    // 63, and is written back as 31, 63, 31.
                    var gray = GetLuminance(psr.Component1 * base0 / r, psr.Component2 * base0 / g, psr.Component3 * base0 / b);
                    pdt.Component1 = gray * r / base0;
                    pdt.Component2 = gray * g / base0;
                    pdt.Component3 = gray * b / base0;
                    pdt.Alpha = psr.Alpha;
                }
            }
        }

        /// <summary>
        /// Red gets the luminance, green 12/13 of it and blue 11/13, so gray 130 gives
        /// (130,120,110); alpha is kept.
        /// </summary>
        public void Sepia(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count)
        {
            var end = count + srcOffset;
            var base0 = format.MaxBitsPerChannel();
            var r = format.RedBits;
            var g = format.GreenBits;
            var b = format.BlueBits;

            int i, j;
            Pixel psr, pdt;
            if (r == g && r == b)
            {
                for (i = srcOffset, j = dstOffset; i < end; i++, j++)
                {
                    psr = src[i];
                    pdt = dst[j];
                    var gray = GetLuminance(psr.Component1, psr.Component2, psr.Component3);
                    pdt.Component1 = gray;
                    pdt.Component2 = gray * 12 / 13;
                    pdt.Component3 = gray * 11 / 13;
                    pdt.Alpha = psr.Alpha;
                }
                return;
            }

            for (i = srcOffset, j = dstOffset; i < end; i++, j++)
            {
                psr = src[i];
                pdt = dst[j];

                var gray = GetLuminance(psr.Component1 * base0 / r, psr.Component2 * base0 / g, psr.Component3 * base0 / b);
                pdt.Component1 = gray * r / base0;
                pdt.Component2 = gray * g * 12 / (base0 * 13);
                pdt.Component3 = gray * b * 11 / (base0 * 13);
                pdt.Alpha = psr.Alpha;
            }
        }

        /// <summary>
        /// Pixels whose three channels each lie within 1 of oldColor become newColor, including
        /// newColor's alpha. Source alpha is not compared, and other pixels are copied.
        /// </summary>
        public void ReplaceColor(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count, Color oldColor, Color newColor)
        {
            // Color bytes 0..255 are rescaled to the format's ranges: with maximum 31, 255 becomes
            // 31 and 128 becomes 15.
            var sr = oldColor.R * format.RedBits / 255;
            var sg = oldColor.G * format.GreenBits / 255;
            var sb = oldColor.B * format.BlueBits / 255;
            var dr = newColor.R * format.RedBits / 255;
            var dg = newColor.G * format.GreenBits / 255;
            var db = newColor.B * format.BlueBits / 255;
            var a = newColor.A * format.ColorMask / 255;
            var end = count + srcOffset;
            int i, j;

            Pixel psr, pdt;

            for (i = srcOffset, j = dstOffset; i < end; i++, j++)
            {
                psr = src[i];
                pdt = dst[j];

                // The unsigned difference is cast to int, so a pixel below the target yields a
                // small negative number rather than a huge positive one.
                if (System.Math.Abs((int)(psr.Component1 - sr)) <= 1 &&
                    System.Math.Abs((int)(psr.Component2 - sg)) <= 1 &&
                    System.Math.Abs((int)(psr.Component3 - sb)) <= 1)
                {
                    pdt.Component1 = dr;
                    pdt.Component2 = dg;
                    pdt.Component3 = db;
                    pdt.Alpha = a;
                }
                else
                {
                    pdt.Component1 = psr.Component1;
                    pdt.Component2 = psr.Component2;
                    pdt.Component3 = psr.Component3;
                    pdt.Alpha = psr.Alpha;
                }
            }
        }

        /// <summary>
        /// Maps luminance linearly from shadow (gray 0) to highlight (gray base0), per channel,
        /// keeping alpha.
        /// </summary>
        public void Duotone(Pixel[] src, int srcOffset, PixelFormatBase format, Pixel[] dst, int dstOffset, int count, Color highlight, Color shadow)
        {
            var end = count + srcOffset;
            var base0 = format.MaxBitsPerChannel();
            var sr = highlight.R * format.RedBits / 255;
            var sg = highlight.G * format.GreenBits / 255;
            var sb = highlight.B * format.BlueBits / 255;
            var br = shadow.R * format.RedBits / 255;
            var bg = shadow.G * format.GreenBits / 255;
            var bb = shadow.B * format.BlueBits / 255;
            int i, j;

            for (i = srcOffset, j = dstOffset; i < end; i++, j++)
            {
                Pixel psr = src[i];
                Pixel pdt = dst[j];

                var gray = GetLuminance(psr.Component1 * base0 / format.RedBits, psr.Component2 * base0 / format.GreenBits, psr.Component3 * base0 / format.BlueBits);
                // With base0 255, highlight red 255 and shadow red 0, gray 128 gives (128*255 +
                // 127*0)/255 = 128.
                pdt.Component1 = (gray * sr + (base0 - gray) * br) / base0;
                pdt.Component2 = (gray * sg + (base0 - gray) * bg) / base0;
                pdt.Component3 = (gray * sb + (base0 - gray) * bb) / base0;
                pdt.Alpha = psr.Alpha;
            }
        }

        /// <summary>
        /// FormatConvertStage compares format Converters against this object by reference.
        /// </summary>
        internal static ArgbConverter Instance = new ArgbConverter();
    }
}
