using System;

namespace Dalronia.Compression.Buffers
{
    // Bit oriented input buffer for the inflater.
    internal class InputBuffer
    {
        private byte[] window;
        private int start = 0;             /* points to next byte to read in input */
        private int end = 0;               /* points past the last byte of input */
        /// <summary>
        /// Bits are consumed least significant first; bitsInBuffer counts the valid low bits.
        /// </summary>
        private uint bitBuffer = 0;
        private int bitsInBuffer = 0;


        // Gets the next bitCount bits but does not move forward.
        // returns
        // -1 if underflow, otherwise the bits obtained
        public int PeekBits(int bitCount)
        {
            // Refills at most once with 16 bits, so bitCount must not exceed 16. Reading two bytes
            // at once relies on end - start staying even, which SetInput and CopyBytes keep.
            if (bitsInBuffer < bitCount)
            {
                if (start == end)
                {
                    return -1;
                }

                bitBuffer |= (uint)(((window[start++] & 0xff) |
                ((window[start++] & 0xff) << 8)) << bitsInBuffer);
                bitsInBuffer += 16;
            }
            return (int)((long)bitBuffer & ((1 << bitCount) - 1));
        }

        // Discards bitCount bits in the buffer.
        public void DropBits(int bitCount)
        {
            // Unchecked: only drop bits that a prior PeekBits returned.
            bitBuffer >>= bitCount;
            bitsInBuffer -= bitCount;
        }

        // Gets the next bitCount bits and moves forward.
        // returns -1 if there are not enough bits available
        public int GetBits(int bitCount)
        {
            int result = PeekBits(bitCount);
            if (result >= 0)
            {
                DropBits(bitCount);
            }
            return result;
        }

        // The number of bits available in the bit buffer
        public int AvailableBits
        {
            get
            {
                return bitsInBuffer;
            }
        }

        public int AvailableBytes
        {
            get
            {
                // Whole bytes still held in the bit buffer count too.
                return end - start + (bitsInBuffer >> 3);
            }
        }

        // Skips to the next byte boundary.
        public void SkipToByteBoundary()
        {
            // Discards the 0 to 7 bits of a partly read byte; CopyBytes throws unless this
            // alignment holds.
            bitBuffer >>= (bitsInBuffer & 7);
            bitsInBuffer &= ~7;
        }

        // True when all input has been consumed
        public bool IsNeedingInput
        {
            get
            {
                return start == end;
            }
        }

        // Copies bytes from this buffer to an array.
        // returns
        // the number of bytes copied.
        public int CopyBytes(byte[] output, int offset, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length negative");
            }
            if ((bitsInBuffer & 7) != 0)
            {
                throw new InvalidOperationException("Bit buffer is not aligned!");
            }

            int copied = 0;
            // Bytes already in the bit buffer go first to keep stream order.
            while (bitsInBuffer > 0 && length > 0)
            {
                output[offset++] = (byte)bitBuffer;
                bitBuffer >>= 8;
                bitsInBuffer -= 8;
                length--;
                copied++;
            }
            if (length == 0)
            {
                return copied;
            }

            int avail = end - start;
            if (length > avail)
            {
                length = avail;
            }

            Array.Copy(window, start, output, offset, length);
            start += length;

            // keep an odd trailing byte in the bit buffer
            if (((start - end) & 1) != 0)
            {
                // The bit buffer is empty here, since length was still positive after draining it,
                // so plain assignment is enough.
                bitBuffer = (uint)(window[start++] & 0xff);
                bitsInBuffer = 8;
            }
            return copied + length;
        }

        public void Reset()
        {
            bitBuffer = (uint)(start = end = bitsInBuffer = 0);
        }

        public void SetInput(byte[] buffer, int offset, int length)
        {
            // Bits left in the bit buffer are kept; only unread bytes block new input.
            if (start < end)
            {
                throw new InvalidOperationException("Old input was not completely processed");
            }
            int bufferEnd = offset + length;
            // offset > bufferEnd also rejects a negative length.
            if (0 > offset || offset > bufferEnd || bufferEnd > buffer.Length)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            else if ((length & 1) != 0)	
            {
                // An odd length moves its first byte into the bit buffer above the bits already
                // there, leaving an even count in the array.
                bitBuffer |= (uint)((buffer[offset++] & 0xff) << bitsInBuffer);
                bitsInBuffer += 8;
            }
            window = buffer;
            start = offset;
            end = bufferEnd;
        }
    }
}
