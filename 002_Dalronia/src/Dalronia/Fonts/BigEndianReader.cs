/*
 * Decodes big-endian integers and fixed-point numbers from byte arrays, either at the start or at
 * an offset, and from streams. The stream readers read into one shared static four-byte buffer
 * under a lock, then pass that buffer to the array decoders. The lock keeps one call's bytes from
 * being overwritten by another's before they are decoded.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Dalronia.Fonts {
    class BigEndianReader {
        /// <summary>
        /// Signed byte.
        /// </summary>
        public static int ReadSByte(byte[] bytes) {
            return (sbyte)bytes[0];
        }
        /// <summary>
        /// Signed byte.
        /// </summary>
        public static int ReadSByte(byte[] bytes, int offset) {
            return (sbyte)bytes[offset];
        }
        /// <summary>
        /// Signed byte.
        /// </summary>
        public static int ReadSByte(Stream stream) {
            // At end of stream ReadByte gives -1, which comes back as -1, the same value a 0xFF
            // byte gives.
            return (sbyte)stream.ReadByte();
        }

        /// <summary>
        /// Unsigned 16-bit integer.
        /// </summary>
        public static uint ReadUInt16(byte[] bytes) {
            return (uint)(bytes[0] << 8 | bytes[1]);
        }
        /// <summary>
        /// Signed 16-bit integer.
        /// </summary>
        public static int ReadInt16(byte[] bytes) {
            // The cast to short carries the sign: 0xFF 0xFE gives 0xFFFE, which is -2.
            return (short)(bytes[0] << 8 | bytes[1]);
        }
        /// <summary>
        /// Unsigned 32-bit integer.
        /// </summary>
        public static uint ReadUInt32(byte[] bytes) {
            // The cast reinterprets the int the shifts build, so 0xFF 0xFF 0xFF 0xFF gives
            // 4294967295, not -1.
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
        /// <summary>
        /// Signed 32-bit integer.
        /// </summary>
        public static int ReadInt32(byte[] bytes) {
            // No cast is needed because the first byte shifted by 24 lands in the int's sign bit,
            // so 0xFF 0xFF 0xFF 0xFF is -1.
            return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
        }
        /// <summary>
        /// 16.16 fixed-point number.
        /// </summary>
        public static double ReadFixed(byte[] bytes) {
            // The high half is the signed integer part and the low half an unsigned fraction in
            // 65536ths: 0xFF 0xFF 0x80 0x00 gives -1 + 0.5 = -0.5.
            return (short)(bytes[0] << 8 | bytes[1]) + ((bytes[2] << 8 | bytes[3]) / 65536.0);
        }

        /// <summary>
        /// Unsigned 16-bit integer.
        /// </summary>
        public static uint ReadUInt16(byte[] bytes, int startIndex) {
            return (uint)(bytes[startIndex] << 8 | bytes[startIndex + 1]);
        }
        /// <summary>
        /// Signed 16-bit integer.
        /// </summary>
        public static int ReadInt16(byte[] bytes, int startIndex) {
            return (short)(bytes[startIndex] << 8 | bytes[startIndex + 1]);
        }
        /// <summary>
        /// Unsigned 32-bit integer.
        /// </summary>
        public static uint ReadUInt32(byte[] bytes, int startIndex) {
            return (uint)(bytes[startIndex] << 24 | bytes[startIndex + 1] << 16 | bytes[startIndex + 2] << 8 | bytes[startIndex + 3]);
        }
        /// <summary>
        /// Signed 32-bit integer.
        /// </summary>
        public static int ReadInt32(byte[] bytes, int startIndex) {
            return bytes[startIndex] << 24 | bytes[startIndex + 1] << 16 | bytes[startIndex + 2] << 8 | bytes[startIndex + 3];
        }
        /// <summary>
        /// Signed 64-bit integer.
        /// </summary>
        public static long ReadInt64(byte[] data, int startIndex) {
            // Each byte is widened to long before its shift so that shifts past 31 bits keep it.
            // The parameter startIndex is a copy, advanced over eight bytes, most significant
            // first.
            long result = 0;
            for (int i = 56; i >= 0; i -= 8) {
                long x = data[startIndex++];
                x <<= i;
                result |= x;
            }
            return result;
        }
        /// <summary>
        /// 16.16 fixed-point number.
        /// </summary>
        public static double ReadFixed(byte[] bytes, int startIndex) {
            return (short)(bytes[startIndex] << 8 | bytes[startIndex + 1]) + ((bytes[startIndex + 2] << 8 | bytes[startIndex + 3]) / 65536.0);
        }

        /// <summary>
        /// Unsigned 16-bit integer from stream
        /// </summary>
        public static uint ReadUInt16(Stream stream) {
            uint result;
            // Holding the lock on the shared buffer keeps another stream read from refilling it
            // before it is decoded.
            lock (data) {
                stream.Read(data, 0, 2);
                result = ReadUInt16(data);
            }
            return result;
        }
        /// <summary>
        /// Signed 16-bit integer from stream
        /// </summary>
        public static int ReadInt16(Stream stream) {
            int result;
            lock (data) {
                stream.Read(data, 0, 2);
                result = ReadInt16(data);
            }
            return result;
        }
        /// <summary>
        /// Unsigned 32-bit integer from stream
        /// </summary>
        public static uint ReadUInt32(Stream stream) {
            uint result;
            lock (data) {
                stream.Read(data, 0, 4);
                result = ReadUInt32(data);
            }
            return result;
        }
        /// <summary>
        /// Signed 32-bit integer from stream
        /// </summary>
        public static int ReadInt32(Stream stream) {
            int result;
            lock (data) {
                stream.Read(data, 0, 4);
                result = ReadInt32(data);
            }
            return result;
        }
        /// <summary>
        /// 16.16 fixed-point number from stream
        /// </summary>
        public static double ReadFixed(Stream stream) {
            double result;
            lock (data) {
                stream.Read(data, 0, 4);
                result = ReadFixed(data);
            }
            return result;
        }
        /// <summary>
        /// 2.14 fixed-point number from stream
        /// </summary>
        public static double ReadCompactFloat(Stream stream) {
            double result;
            lock (data) {
                stream.Read(data, 0, 2);
                double value;
                // The bytes hold a sign bit (0x80), one integer bit (0x40) and 14 fraction bits,
                // the layout WriteCompactFloat writes. For example, 0xE0 0x00 gives 1 + 8192/16384
                // = 1.5, which is then negated to -1.5.
                if ((data[0] & 0x40) != 0) {
                    value = 1;
                } else {
                    value = 0;
                }
                value += (((data[0] & 0x3f) * 256) + data[1]) / 16384.0;

                if ((data[0] & 0x80) != 0) {
                    value *= -1;
                }
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Four bytes, the widest read any stream method makes; every stream reader except
        /// ReadSByte shares it.
        /// </summary>
        private static byte[] data = new byte[4];
    }
}

