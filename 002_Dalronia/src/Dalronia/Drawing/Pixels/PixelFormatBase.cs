#region using

using System;
using System.Drawing.Imaging;
using Dalronia.Drawing.Imaging.ColorSpaces;
using Dalronia.Drawing.Pixels.Formats;

#endregion

namespace Dalronia.Drawing.Pixels {
    /// <summary>
    /// The class represents pixel format.
    /// </summary>
    internal abstract class PixelFormatBase {
        /// <summary>
        /// Masks for 5- and 6-bit fields and for bytes and half-words of a 32-bit pixel word. 31u
        /// is 0x1F and 992u is 0x3E0.
        /// </summary>
        public const uint Bits0To4Mask = 31u;
        public const uint Bits5To9Mask = 992u;
        public const uint Bits10To14Mask = 31744u;
        public const uint Bits15To20Mask = 2031616u;
        public const uint Bits21To26Mask = 65798144u;
        public const uint Bits27To31Mask = 2080374784u;
        public const uint Byte0Mask = 255u;
        public const uint Byte1Mask = 65280u;
        public const uint Byte2Mask = 16711680u;
        public const uint Byte3Mask = 4278190080u;
        public const uint LowWordMask = 65535u;
        public const uint HighWordMask = 4294901760u;

        internal uint ColorMask;
        internal uint RedBits;
        internal uint GreenBits;
        internal uint BlueBits;
        internal uint AlphaBits;
        internal PixelConverter Converter;
        internal int BitsPerPixel;

        public abstract void ReadPixel(uint[] source, ref int start, Pixel target);

        public abstract void WritePixel(uint[] target, ref int start, Pixel source);

        /// <summary>
        /// Reads a block of scanlines from the buffer.
        /// </summary>
        /// <param name="source">Source buffer.</param>
        /// <param name="start">Reads values from buffer starting with the given index.</param>
        /// <param name="target">Target pixels.</param>
        public void ReadScanlines(uint[] source, int start, Pixel[] target, int targetIndex, int width, int height, int stride) {
            // Row offsets go up by stride*8 each row, and position starts at the start argument.
            int rowLength = stride * 8;
            int pixelIndex = targetIndex;
            int position = start;
            for (int row = 0; row < height; row++) {
                Read(source, position, target, pixelIndex, width);
                position += rowLength;
                pixelIndex += width;
            }
        }

        /// <summary>
        /// Writes a block of scanlines to the buffer.
        /// </summary>
        /// <param name="target">The buffer to be written.</param>
        /// <param name="start">The buffer is written starting with the given index.</param>
        /// <param name="source">Source pixels.</param>
        public void WriteScanlines(uint[] target, int start, Pixel[] source, int sourceIndex, int width, int height, int stride) {
            int rowLength = stride * 8;
            int pixelIndex = sourceIndex;
            int position = start;
            for (int row = 0; row < height; row++) {
                Write(target, position, source, pixelIndex, width);
                position += rowLength;
                pixelIndex += width;
            }
        }

        /// <summary>
        /// Reads pixels from the buffer.
        /// </summary>
        /// <param name="source">Source buffer.</param>
        /// <param name="start">Reads values from buffer starting with the given index.</param>
        /// <param name="target">Target pixels.</param>
        public virtual void Read(uint[] source, int start, Pixel[] target, int targetIndex, int length) {
            // ReadPixel moves start forward through ref, so each pixel continues from where the
            // one before it ended.
            for (int i = targetIndex + length, j = targetIndex; j < i; j++) {
                ReadPixel(source, ref start, target[j]);
            }
        }

        /// <summary>
        /// Writes pixels to the buffer.
        /// </summary>
        /// <param name="source">Source pixels.</param>
        /// <param name="start">The buffer is written starting with the given index.</param>
        /// <param name="target">The buffer to be written.</param>
        public virtual void Write(uint[] target, int start, Pixel[] source, int sourceIndex, int length) {
            for (int i = sourceIndex + length, j = sourceIndex; j < i; j++) {
                WritePixel(target, ref start, source[j]);
            }
        }

        /// <summary>
        /// Maps a GDI+ format to its singleton descriptor. Any other format throws
        /// NotImplementedException.
        /// </summary>
        public static implicit operator PixelFormatBase(System.Drawing.Imaging.PixelFormat pf) {
            switch (pf) {
                case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
                    return Format16bppRgb555.Instance;

                case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
                    return Format16bppRgb565.Instance;

                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return Format24bppRgb.Instance;

                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    return Format32bppRgb.Instance;

                case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
                    return Format16bppArgb1555.Instance;

                case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
                    return Format16bppGrayScale.Instance;

                case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                    return Format32bppPArgb.Instance;

                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return Format32bppArgb.Instance;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Compares by reference against the singletons, so only the Instance objects convert back.
        /// </summary>
        public static implicit operator System.Drawing.Imaging.PixelFormat(PixelFormatBase pf) {
            if (pf == Format16bppArgb1555.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format16bppArgb1555;

            } else if (pf == Format16bppGrayScale.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;

            } else if (pf == Format16bppRgb555.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format16bppRgb555;

            } else if (pf == Format16bppRgb565.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format16bppRgb565;

            } else if (pf == Format24bppRgb.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format24bppRgb;

            } else if (pf == Format32bppRgb.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format32bppRgb;

            } else if (pf == Format32bppPArgb.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format32bppPArgb;

            } else if (pf == Format32bppArgb.Instance) {
                return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            }else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Returns maximu value between different bits per channel.
        /// </summary>
        /// <returns>Returns maximu value between different bits per channel.</returns>
        public virtual uint MaxBitsPerChannel() {
            // The widest channel, alpha included. For example, 1555 gives 5.
            return Math.Max(
                AlphaBits,
                Math.Max(
                    RedBits,
                    Math.Max(
                        GreenBits,
                        BlueBits)));
        }
    }
}
