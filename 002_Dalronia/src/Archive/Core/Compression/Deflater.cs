using System;

namespace Archive.Core.Compression
{
    /// <summary>
    /// Buffers bytes and bit fields for compressed output.
    /// 
    /// This class is <i>not</i> thread safe.
    /// </summary>
    public class BitOutputBuffer
    {
        #region Instance Fields

        /// <summary>
        /// Internal copy of data.
        /// </summary>
        byte[] buffer;
        /// <summary>
        /// Unread data lies in buffer[start, end). None of the writes check capacity, so overflow
        /// raises IndexOutOfRangeException.
        /// </summary>
        int start;
        int end;
        /// <summary>
        /// Pending bits, least significant bit first. bitCount stays below 16 after each WriteBits
        /// call.
        /// </summary>
        uint bits;
        int bitCount;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new buffer with the default size.
        /// </summary>
        public BitOutputBuffer()
            : this(4096)
        {
        }

        /// <summary>
        /// Creates a new buffer with the given size.
        /// </summary>
        /// <param name="size">
        /// the size of the buffer in bytes.
        /// </param>
        public BitOutputBuffer(int size)
        {
            buffer = new byte[size];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the buffer positions and the bit count.
        /// </summary>
        public void Reset()
        {
            start = end = bitCount = 0;
        }

        /// <summary>
        /// Multi-byte writes are little-endian, for example 0x1234 gives bytes 34 12.
        /// </summary>
        public void WriteByte(int value)  { buffer[end++] = unchecked((byte)value); }
        public void WriteUInt16(int value)  { buffer[end++] = unchecked((byte)value); buffer[end++] = unchecked((byte)(value >> 8)); }
        public void WriteInt32(int value)  { buffer[end++] = unchecked((byte)value); buffer[end++] = unchecked((byte)(value >> 8)); buffer[end++] = unchecked((byte)(value >> 16)); buffer[end++] = unchecked((byte)(value >> 24)); }
        public void WriteBytes(byte[] data, int offset, int length)  { Array.Copy(data, offset, buffer, end, length); end += length; }
        public int BitCount { get { return bitCount; } }

        /// <summary>
        /// Pads the pending bits out to whole bytes: 1 to 8 bits give one byte and 9 to 15 bits
        /// give two.
        /// </summary>
        public void FlushBits()
        {
            if (bitCount > 0) {
                buffer[end++] = unchecked((byte)bits);
                if (bitCount > 8) {
                    buffer[end++] = unchecked((byte)(bits >> 8));
                }
            }
            bits = 0;
            bitCount = 0;
        }

        /// <summary>
        /// Value must fit in count bits and count should be at most 16; higher bits would corrupt
        /// later fields. For example, with 12 bits pending and 5 more written, two bytes are
        /// emitted and 1 bit carries over.
        /// </summary>
        public void WriteBits(int value, int count)
        {
            bits |= (uint)(value << bitCount);
            bitCount += count;
            if (bitCount >= 16) {
                buffer[end++] = unchecked((byte)bits);
                buffer[end++] = unchecked((byte)(bits >> 8));
                bits >>= 16;
                bitCount -= 16;
            }
        }

        /// <summary>
        /// The byte order is reversed compared with WriteUInt16.
        /// </summary>
        public void WriteUInt16BigEndian(int value)
        {
            buffer[end++] = unchecked((byte)(value >> 8));
            buffer[end++] = unchecked((byte)value);
        }

        /// <summary>
        /// Gets value indicating if internal buffer is empty.
        /// </summary>
        public bool IsEmpty
        {
            // This only checks end, so data already copied out by Flush still counts as not empty
            // until start and end reset to zero.
            get { return end == 0; }
        }

        /// <summary>
        /// Copies buffered data to the output and returns the number of bytes copied.
        /// </summary>
        public int Flush(byte[] output, int offset, int length)
        {
            /* flush bits */
            if (bitCount >= 8) {
                // Only whole bytes move here; up to 7 bits stay pending.
                buffer[end++] = unchecked((byte)bits);
                bits >>= 8;
                bitCount -= 8;
            }

            /* copy compressed data to output */
            if (length > end - start) {
                length = end - start;
                Array.Copy(buffer, start, output, offset, length);
                start = 0;
                end = 0;
            } else {
                Array.Copy(buffer, start, output, offset, length);
                start += length;
            }
            return length;
        }

        public byte[] ToByteArray()
        {
            byte[] c = new byte[end - start];
            Array.Copy(buffer, start, c, 0, c.Length);
            start = 0;
            end = 0;

            return c;
        }

        #endregion
    }
}
