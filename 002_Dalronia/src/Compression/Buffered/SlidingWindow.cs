/*
 * Keeps a 32 KB circular byte buffer for LZ-style decoding. Write, CopyMatch and FillFrom append
 * bytes at windowEnd, and CopyOutput drains the oldest unread bytes into a caller's array.
 * windowFilled counts bytes appended but not yet drained, and an append that would push it past
 * the window size throws. SetDictionary preloads history only before any append, and Reset empties
 * the window.
 */
namespace Compression.Buffered
{
    using System;
    public class SlidingWindow
    {
        private const int WindowSize = 32768;
        /// <summary>
        /// Equals WindowSize - 1, so ANDing an index with it wraps the index into 0..32767.
        /// </summary>
        private const int WindowMask = 0x7fff;
        private byte[] window = new byte[WindowSize];
        private int windowEnd;
        private int windowFilled;
        public void Write(int value)
        {
            // Compares the count before incrementing it, so a write into an already full window
            // throws.
            if (this.windowFilled++ == WindowSize)
            {
                throw new InvalidOperationException("Window full");
            }
            this.window[this.windowEnd++] = (byte)value;
            this.windowEnd &= WindowMask;
        }
        /// <summary>
        /// Masks both indexes after every byte, so either range may wrap past the array end.
        /// </summary>
        private void SlowRepeat(int repStart, int length, int distance)
        {
            while (length-- > 0)
            {
                this.window[this.windowEnd++] = this.window[repStart++];
                this.windowEnd &= WindowMask;
                repStart &= WindowMask;
            }
        }
        public void CopyMatch(int length, int distance)
        {
            if ((this.windowFilled += length) > WindowSize)
            {
                throw new InvalidOperationException("Window full");
            }
            // Match start is distance bytes back, wrapped: windowEnd 10 and distance 20 give
            // 32758.
            int repStart = (this.windowEnd - distance) & WindowMask;
            int border = WindowSize - length;
            // If either range could reach the array end, only the masking slow path is used.
            if ((repStart > border) || (this.windowEnd >= border))
            {
                this.SlowRepeat(repStart, length, distance);
            }
            else if (length <= distance)
            {
                Array.Copy(this.window, repStart, this.window, this.windowEnd, length);
                this.windowEnd += length;
            }
            else
            {
                // Here length exceeds distance, so the source overlaps bytes being written.
                // Copying forward re-reads them: distance 1 and length 4 repeat the last byte four
                // times.
                while (length-- > 0)
                {
                    this.window[this.windowEnd++] = this.window[repStart++];
                }
            }
        }
        public int FillFrom(IDataSource source, int length)
        {
            // Never reads more than the free space or what the source reports as available.
            length = Math.Min(Math.Min(length, WindowSize - this.windowFilled), source.AvailableBytes);
            int copied;
            int tailLen = WindowSize - this.windowEnd;
            // The copy is split at the array end. With windowEnd 32000 and length 1000, 768 bytes
            // fill the tail and 232 go at index 0. The second read happens only if the first one
            // was complete.
            if (length > tailLen)
            {
                copied = source.CopyBytes(this.window, this.windowEnd, tailLen);
                if (copied == tailLen)
                {
                    copied += source.CopyBytes(this.window, 0, length - tailLen);
                }
            }
            else
            {
                copied = source.CopyBytes(this.window, this.windowEnd, length);
            }
            this.windowEnd = (this.windowEnd + copied) & WindowMask;
            this.windowFilled += copied;
            return copied;
        }
        public void SetDictionary(byte[] dictionary, int offset, int length)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
            if (this.windowFilled > 0)
            {
                throw new InvalidOperationException();
            }
            // Only the last 32 KB of an oversized dictionary is kept. These bytes count as
            // history, not output, because windowFilled stays zero.
            if (length > WindowSize)
            {
                offset += length - WindowSize;
                length = WindowSize;
            }
            Array.Copy(dictionary, offset, this.window, 0, length);
            this.windowEnd = length & WindowMask;
        }
        public int AvailableSpace()
        {
            return (WindowSize - this.windowFilled);
        }
        public int Available()
        {
            return this.windowFilled;
        }
        public int CopyOutput(byte[] output, int offset, int count)
        {
            int copyEnd = this.windowEnd;
            if (count > this.windowFilled)
            {
                count = this.windowFilled;
            }
            else
            {
                // Index just past the oldest count unread bytes, wrapped.
                copyEnd = ((this.windowEnd - this.windowFilled) + count) & WindowMask;
            }
            int copied = count;
            // Handles a range that wraps. With windowEnd 100, 300 unread and count 300, copyEnd is
            // 100, so 200 bytes come from 32568 onward and the last 100 from index 0.
            int length = count - copyEnd;
            if (length > 0)
            {
                Array.Copy(this.window, 0x8000 - length, output, offset, length);
                offset += length;
                count = copyEnd;
            }
            Array.Copy(this.window, copyEnd - count, output, offset, count);
            this.windowFilled -= copied;
            if (this.windowFilled < 0)
            {
                throw new InvalidOperationException();
            }
            return copied;
        }
        public void Reset()
        {
            this.windowFilled = this.windowEnd = 0;
        }
    }
}
