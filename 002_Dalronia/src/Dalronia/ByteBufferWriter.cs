/*
 * Builds byte-per-character text, such as numbers, hex codes and matrix operands, in a growable
 * byte array whose used length is tracked apart from its size. Every append first calls
 * EnsureCapacity, which either grows the array or, when a BufferFull handler is attached, passes
 * the writer to that handler instead. Callers read Buffer up to Length and may reset Length to
 * reuse the array. Doubles are printed with a per-call or default Precision, and AppendFormat
 * copies literal text up to a placeholder so the caller can write the matching argument and call
 * again.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Dalronia;
using Dalronia.Drawing;

namespace Dalronia {
    #region ByteBufferWriter class

    internal class ByteBufferWriter {
        /// <summary>
        /// Receives the writer itself, so a handler can read Buffer and Length and reset Length to
        /// make room.
        /// </summary>
        public delegate void BufferFullHandler (ByteBufferWriter writer);

        /// <summary>
        /// Holds the written bytes at indexes 0 to len - 1; Array.Resize in EnsureCapacity swaps in
        /// a new array, so a Buffer reference read earlier no longer sees later writes after a
        /// resize.
        /// </summary>
        [CodeMarkers.BufferAttribute]
        private byte[] data;
        private int len = 0;

        private BufferFullHandler bufferFull = null;

        /// <summary>
        /// Fraction digit count used by the one-argument Append(double); Precision reads and
        /// replaces it.
        /// </summary>
        private int digits = 2;

        public ByteBufferWriter(int digits, int capacity) {
            this.digits = digits;
            this.data = new byte[capacity];
        }

        public event BufferFullHandler BufferFull {
            add {
                // Lock-free add: combines with the delegate just read and retries if another
                // thread replaced the field before CompareExchange, so no concurrent subscription
                // is lost.
                for (; ; ) {
                    BufferFullHandler original = this.bufferFull;
                    BufferFullHandler assumed = (BufferFullHandler) System.Delegate.Combine(original, value);
                    BufferFullHandler prev = System.Threading.Interlocked.CompareExchange(ref this.bufferFull, assumed, original);
                    if (prev == original)
                        break;
                }
            }
            remove {
                // Same retry loop as add, removing the handler from the current delegate list.
                for (; ; ) {
                    BufferFullHandler original = this.bufferFull;
                    BufferFullHandler assumed = (BufferFullHandler) System.Delegate.Remove(original, value);
                    BufferFullHandler prev = System.Threading.Interlocked.CompareExchange(ref this.bufferFull, assumed, original);
                    if (prev == original)
                        break;
                }
            }
        }

        public int Precision {
            get {
                return digits;
            }
            set {
                digits = value;
            }
        }

        public byte[] Buffer {
            get {
                return data;
            }
        }

        /// <summary>
        /// When a handler is attached it is called in place of growing; otherwise the array grows
        /// to twice the needed size, e.g. len 10 and l 6 give a 32-byte array.
        /// </summary>
        public void EnsureCapacity (int l) {
            if (len + l > data.Length) {
                if (bufferFull != null)
                    bufferFull(this);
                else
                    Array.Resize(ref data, (len + l) * 2);                    
            }
        }

        public void Append (double value) {
            Append(value, digits);
        }

        public int Length {
            get {
                return len;
            }
            set {
                len = value;
            }
        }

        /// <summary>
        /// Rounds to digits + 1 places and prints the sign, the integer digits and then the
        /// fraction with trailing zeros and a bare '.' removed; for example 3.14159 with digits 2
        /// rounds to 3.142 and prints "3.142", 2.5 prints "2.5" and 4.0 prints "4".
        /// </summary>
        public void Append (double value, int digits) {
            if (Double.IsNaN(value))
                throw new ArgumentException();
            
            EnsureCapacity(14 + digits);
            // round value
            value = Math.Round(value, digits + 1);

            // The sign is tested after rounding, so a value that rounds to zero from below still
            // gets '-'.
            if (value < 0) {
                data[len++] = (byte)('-');
                value = -value;
            }

            // integer part
            int ii = 0;
            int ii_int = (int)value;
            // The small offset keeps the fraction above zero even for whole numbers, so the
            // fraction branch still runs and its zeros are trimmed by the cut loop below.
            value = value - ii_int + 0.000001;            
            // Digits come out least significant first and are reversed in place below; a zero
            // integer part writes a single '0'.
            while (ii_int > 0) {
                data[len++] = (byte)('0' + ii_int % 10);
                ii_int /= 10;
                ++ii;
            }
            if (ii > 0) {
                for (int pi = len - ii, pj = len - 1; pi < pj; ++pi, --pj) {
                    byte ch = data[pi];
                    data[pi] = data[pj];
                    data[pj] = ch;
                }
            }
            else
                data[len++] = (byte)('0');

            // non integer part
            if (value > 0 && digits > 0) {        
                data[len++] = (byte)('.');
                // value is never reduced to its fraction, so ii_int grows each pass and only its
                // last digit is kept with % 10; e.g. 0.142001 gives 1, then 14 gives '4'.
                for (ii = 0; ii < digits; ++ii) {
                    value *= 10;
                    ii_int = (int)value;
                    data[len++] = (byte)('0' + ii_int % 10);
                }             
                // Округление
                value *= 10;
                // The last digit is rounded rather than truncated, e.g. 142.001 becomes 142 and
                // writes '2'.
                ii_int = (int)Math.Round(value);
                data[len++] = (byte)('0' + ii_int % 10);

                // cut 
                for (int i = len - 1; i >= 0; --i)  {
                    // Scans back from the end: zeros are dropped, a '.' is dropped with them, and
                    // the first other byte ends the scan.
                    switch (data[i]) {
                        case (byte)('0'):
                            break;
                        case (byte)('.'):
                            len = i;
                            i = -1;
                            break;
                        default:
                            len = i + 1;
                            i = -1;
                            break;
                    }
                }
             }
        }

        public void Append (string value) {
            // The checked cast throws OverflowException for any character above 255 instead of
            // silently truncating it.
            EnsureCapacity(value.Length);
            for (int ii = value.Length, jj = 0; jj < ii; ++jj)
                data[len++] = checked((byte)value[jj]);
        }

        /// <summary>
        /// Maps a value from 0 to 15 to its uppercase hex digit.
        /// </summary>
        private static readonly byte[] hexTable = new byte[] { (byte)'0', (byte)'1',
            (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8',
            (byte)'9', (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F' };

        /// <summary>
        /// Writes two hex digits; value must lie in 0..255, or value &gt;&gt; 4 indexes past the
        /// table.
        /// </summary>
        public void AppendHexByte (int value) {
            EnsureCapacity(2);
            data[len++] = hexTable[value >> 4];
            data[len++] = hexTable[value & 0x0f];
        }

        /// <summary>
        /// Writes four hex digits, high nibble first; the top shift is not masked, so value must
        /// lie in 0..65535.
        /// </summary>
        public void AppendHex16 (int value) {
            EnsureCapacity(4);
            data[len++] = hexTable[(value >> 12)];
            data[len++] = hexTable[(value >> 8) & 0x0f];
            data[len++] = hexTable[(value >> 4) & 0x0f];
            data[len++] = hexTable[(value) & 0x0f];
        }

        /// <summary>
        /// Writes digits least significant first and reverses them, as Append(double) does; zero
        /// skips the loop and writes "0".
        /// </summary>
        public void Append(int value) {
            EnsureCapacity(13);
            if (value < 0) {
                data[len++] = (byte)('-');
                value = -value;
            }
            int ii = 0;
            while (value > 0) {
                data[len++] = (byte)('0' + value % 10);
                value /= 10;
                ++ii;
            }
            if (ii > 0) {
                for (int pi = len - ii, pj = len - 1; pi < pj; ++pi, --pj) {
                    char ch = (char)data[pi];
                    data[pi] = data[pj];
                    data[pj] = (byte)ch;
                }
                return;
            }
            data[len++] = (byte)('0');
        }

        public void Append(char value) {
            EnsureCapacity(1);
            data[len++] = (byte)value;
        }

        public void Append(byte value) {
            EnsureCapacity(1);
            data[len++] = value;
        }

        /// <summary>
        /// Writes the six matrix values in the order M11 M12 M21 M22 OffsetX OffsetY, separated by
        /// single spaces, each with the default Precision.
        /// </summary>
        public void Append(AffineMatrix matrix) {
            Append(matrix.M11);
            Append(' ');
            Append(matrix.M12);
            Append(' ');
            Append(matrix.M21);
            Append(' ');
            Append(matrix.M22);
            Append(' ');
            Append(matrix.OffsetX);
            Append(' ');
            Append(matrix.OffsetY);
        }

        /// <summary>
        /// Space-separated, with no leading or trailing space; an empty array writes nothing.
        /// </summary>
        public void Append(double[] vec) {
            for (int ii = 0; ii < vec.Length; ++ii) {
                if (ii > 0)
                    Append(' ');
                Append(vec[ii]);
            }
        }

        /// <summary>
        /// Copies raw bytes unchanged after reserving room for the whole block.
        /// </summary>
        public void Append(byte[] block) {
            EnsureCapacity(block.Length);
            System.Buffer.BlockCopy(block, 0, data, len, block.Length);
            len += block.Length;
        }

        #region Formatter

        /// <summary>
        /// Copies format characters from ii until a '{', parses the index after it and returns that
        /// index with ii past the matching '}'; -1 means the format is exhausted or the arguments
        /// were out of range, and a placeholder not closed by '}' throws FormatException. For
        /// "a{0}b" from ii 0 it writes "a" and returns 0 with ii at 4, then the next call writes
        /// "b" and returns -1.
        /// </summary>
        public int AppendFormat(string format, ref int ii) {   // ii устанавливается на первый нетронутый formatter'ом символ
            if (format == null || ii < 0 || ii >= format.Length)
                return -1;
            // Room for the whole format is reserved up front, enough for every literal character
            // this call copies.
            EnsureCapacity(format.Length);
            CompositeFormat.CompositeFormatParser fp = new CompositeFormat.CompositeFormatParser(format);

            while (ii < format.Length) {
                char ch = format[ii];
                if (ch == '{') {
                    int index;
                    ++ii;
                    if (fp.ParseIndex(ref ii, out index) && (format[ii++] == '}'))
                        return index;
                    else
                        throw new FormatException();
                }
                data[len++] = (byte)ch;
                ++ii;
            }
            return -1;
        }

        #endregion
    }

    #endregion
}
