/*
 * Encodes integers and fixed-point numbers as big-endian bytes on a stream, in the layouts
 * BigEndianReader decodes, and also copies one whole stream into another. The signed writers split
 * a negative value byte by byte with C#'s truncating division. They step each quotient down by one
 * when the division leaves a remainder, so each byte is the floored quotient and together the
 * bytes form the two's-complement pattern.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Dalronia.Fonts {
    class BigEndianWriter {
        /// <summary>
        /// 2.14 fixed-point number.
        /// </summary>
        public static void WriteCompactFloat(Stream stream, double value) {
            byte[] data = new byte[2] { 0, 0 };
            if (value < 0) {
                data[0] |= 0x80;
                value = Math.Abs(value);
            } 
            if (value >= 1) {
                data[0] |= 0x40;
                value--;
            }
            // The fraction is truncated to 14 bits, and its top six bits go into the first byte
            // beside the flags; magnitudes below 2 fit. For example, -1.5 sets the sign and 0x40,
            // and its fraction 0.5 gives 8192, so the bytes are 0xE0 0x00.
            int fraction = (int)(value * 16384);
            data[0] |= (byte)(fraction / 256);
            data[1] = (byte)(fraction % 256);
            stream.Write(data, 0, 2);
        }
        /// <summary>
        /// Signed 8-bit integer.
        /// </summary>
        public static void WriteSByte(Stream stream, int value) {
            // The cast keeps the low eight bits, so -2 writes 0xFE.
            stream.WriteByte((byte)value);
        }
        /// <summary>
        /// 16.16 fixed-point number
        /// </summary>
        public static void WriteFixed(Stream stream, double value) {
            // Floor, not truncation, keeps the fraction non-negative: -0.5 writes integer -1 and
            // fraction 32768, giving bytes 0xFF 0xFF 0x80 0x00, which ReadFixed reads back as
            // -0.5.
            WriteInt16(stream, (int)Math.Floor(value));
            WriteUInt16(stream, (uint)((value - Math.Floor(value)) * 65536));
        }
        /// <summary>
        /// Signed 16-bit integer.
        /// </summary>
        public static void WriteInt16(Stream stream, int uIntValue) {
            // For -2, the division -2 / 256 gives 0 with remainder -2, so the high byte is
            // (byte)-1 = 0xFF and the low byte is (byte)-2 = 0xFE. For -256 the remainder is 0, so
            // the quotient -1 gives 0xFF and the low byte is 0x00.
            if (uIntValue < 0) {
                if (uIntValue % 256 != 0)
                    stream.WriteByte((byte)(uIntValue / 256 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 256));
            } else {
                stream.WriteByte((byte)(uIntValue / 256));
            }
            stream.WriteByte((byte)(uIntValue - (uIntValue / 256) * 256));
        }
        /// <summary>
        /// Signed 32-bit integer.
        /// </summary>
        public static void WriteInt32(Stream stream, int uIntValue) {
            // For example, -65537 writes 0xFF, then 0xFE because -65537 / 65536 is -1 with a
            // remainder, then 0xFF and 0xFF.
            if (uIntValue < 0) {
                // -1
                if (uIntValue % (256 * 256 * 256) != 0)
                    stream.WriteByte((byte)(uIntValue / (256 * 256 * 256) - 1));
                else
                    stream.WriteByte((byte)(uIntValue / (256 * 256 * 256)));
                // Only the truncated quotient is taken off, so the rest stays negative with the
                // same low bytes, and the next step floors it again.
                uIntValue -= (uIntValue / (256 * 256 * 256)) * 256 * 256 * 256;

                // -2
                if (uIntValue % (256 * 256) != 0)
                    stream.WriteByte((byte)(uIntValue / (256 * 256) - 1));
                else
                    stream.WriteByte((byte)(uIntValue / (256 * 256)));
                uIntValue -= (uIntValue / (256 * 256)) * 256 * 256;

                // -3
                if (uIntValue % 256 != 0)
                    stream.WriteByte((byte)(uIntValue / 256 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 256));
                // The remainder left here is in -255..0, and the byte cast keeps its low eight
                // bits.
                stream.WriteByte((byte)(uIntValue - (uIntValue / 256) * 256));
            } else {
                // A non-negative value gives up each byte through division and remainder, most
                // significant byte first.
                stream.WriteByte((byte)(uIntValue / (256 * 256 * 256)));
                uIntValue %= 256 * 256 * 256;
                stream.WriteByte((byte)(uIntValue / (256 * 256)));
                uIntValue %= 256 * 256;
                stream.WriteByte((byte)(uIntValue / 256));
                stream.WriteByte((byte)(uIntValue % 256));
            }
        }
        /// <summary>
        /// Signed 64-bit integer
        /// </summary>
        public static void WriteInt64(Stream stream, long uIntValue) {
            // Uses the same floored scheme as WriteInt32 over eight bytes, dividing by 2^56, then
            // 2^48, and so on down to 256.
            if (uIntValue < 0) {
                // -1
                if (uIntValue % 0x100000000000000 != 0)
                    stream.WriteByte((byte)(uIntValue / 0x100000000000000 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 0x100000000000000));
                uIntValue -= (uIntValue / 0x100000000000000) * 0x100000000000000;

                // -2
                if (uIntValue % 0x1000000000000 != 0)
                    stream.WriteByte((byte)(uIntValue / 0x1000000000000 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 0x1000000000000));
                uIntValue -= (uIntValue / 0x1000000000000) * 0x1000000000000;

                // -3
                if (uIntValue % 0x10000000000 != 0)
                    stream.WriteByte((byte)(uIntValue / 0x10000000000 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 0x10000000000));
                uIntValue -= (uIntValue / 0x10000000000) * 0x10000000000;

                // -4
                if (uIntValue % 0x100000000 != 0)
                    stream.WriteByte((byte)(uIntValue / 0x100000000 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 0x100000000));
                uIntValue -= (uIntValue / 0x100000000) * 0x100000000;

                // -5
                if (uIntValue % 0x1000000 != 0)
                    stream.WriteByte((byte)(uIntValue / 0x1000000 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 0x1000000));
                uIntValue -= (uIntValue / 0x1000000) * 0x1000000;

                // -6
                if (uIntValue % 65536 != 0)
                    stream.WriteByte((byte)(uIntValue / 65536 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 65536));
                uIntValue -= (uIntValue / 65536) * 65536;

                // -7
                if (uIntValue % 256 != 0)
                    stream.WriteByte((byte)(uIntValue / 256 - 1));
                else
                    stream.WriteByte((byte)(uIntValue / 256));

                stream.WriteByte((byte)(uIntValue - (uIntValue / 256) * 256));
            } else {
                stream.WriteByte((byte)(uIntValue / 0x100000000000000));
                uIntValue %= 0x100000000000000;
                stream.WriteByte((byte)(uIntValue / 0x1000000000000));
                uIntValue %= 0x1000000000000;
                stream.WriteByte((byte)(uIntValue / 0x10000000000));
                uIntValue %= 0x10000000000;
                stream.WriteByte((byte)(uIntValue / 0x100000000));
                uIntValue %= 0x100000000;
                stream.WriteByte((byte)(uIntValue / 0x1000000));
                uIntValue %= 0x1000000;
                stream.WriteByte((byte)(uIntValue / 65536));
                uIntValue %= 65536;
                stream.WriteByte((byte)(uIntValue / 256));
                stream.WriteByte((byte)(uIntValue % 256));
            }
        }
        /// <summary>
        /// Unsigned 16-bit integer.
        /// </summary>
        public static void WriteUInt16(Stream stream, uint value) {
            // Only the low 16 bits of the value are written, because the casts drop anything above
            // them; 0x1234 writes 0x12 then 0x34.
            stream.WriteByte((byte)(value / 256));
            stream.WriteByte((byte)(value % 256));
        }
        /// <summary>
        /// Unsigned 32-bit integer.
        /// </summary>
        public static void WriteUInt32(Stream stream, uint value) {
            // Collects the bytes least significant first, then writes the array backwards to give
            // big-endian order, so 0x01020304 writes 01 02 03 04.
            byte[] data = new byte[4];
            for (int i = 0; i < 4; i++) {
                data[i] = (byte)(value % 256);
                value /= 256;
            }
            for (int i = 3; i >= 0; i--) {
                stream.WriteByte(data[i]);
            }
        }

        /// <summary>
        /// Copies the whole of src from its start in 10240-byte chunks, writing exactly what each
        /// Read returns, until src's position reaches the length taken before the copy. Because
        /// Position is reset to 0, src must support seeking.
        /// </summary>
        public static void Write(Stream dst, Stream src) {
            byte[] data = new byte[0x2800];
            src.Position = 0;
            long streamLength = src.Length;
            do {
                int read = src.Read(data, 0, 0x2800);
                dst.Write(data, 0, read);
            }
            while (streamLength > src.Position);
        }
    }
}

