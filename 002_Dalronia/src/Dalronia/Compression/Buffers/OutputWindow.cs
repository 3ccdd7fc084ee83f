using System;

namespace Dalronia.Compression.Buffers
{
    // Sliding window of 32KB holding the most recently inflated bytes,
    // used to resolve back references.
    internal class OutputWindow
    {
        /// <summary>
        /// Must stay a power of two, because WindowMask wraps positions with &amp; instead of %.
        /// </summary>
        private static int WindowSize = 32768;       /* Window size */
        private static int WindowMask = WindowSize - 1;
        /* buffer holding the window data */
        private byte[] window = new byte[WindowSize];
        /* position where the next byte is written */
        private int windowEnd;
        /* count of bytes held in the window */
        private int windowFilled;


        // Write a byte to this sliding window.
        public void Write(int value)
        {
            // windowFilled counts bytes not yet taken by CopyOutput; with WindowSize of them held,
            // another write would overwrite unread data.
            if (windowFilled++ == WindowSize)
            {
                throw new InvalidOperationException("Window full");
            }

            // wrap the write position around the window
            window[windowEnd++] = (byte)value;
            windowEnd &= WindowMask;
        }

        // Byte by byte copy that wraps around the window.
        private void SlowRepeat(int repStart, int length, int distance)
        {
            while (length-- > 0)
            {
                window[windowEnd++] = window[repStart++];
                windowEnd &= WindowMask;
                repStart &= WindowMask;
            }
        }

        // Repeats length bytes found distance bytes back in the window.
        public void Repeat(int length, int distance)
        {
            if ((windowFilled += length) > WindowSize)
            {
                throw new InvalidOperationException("Window full");
            }

            // Subtraction binds before &, so a source before index 0 wraps to the end: windowEnd
            // 10 with distance 20 gives 32758.
            int repStart = windowEnd - distance & WindowMask;
            int border = WindowSize - length;
            // Fast path only when neither run reaches the array end, so no masking is needed and
            // windowEnd + length stays below WindowSize.
            if (repStart <= border && windowEnd < border)
            {
                // overlapping ranges must be copied byte by byte
                if (length <= distance)
                {
                    Array.Copy(window, repStart, window, windowEnd, length);
                    windowEnd += length;
                }
                else
                {
                    // Bytes written earlier in this loop are read again; distance 1 with length 5
                    // repeats one byte five times.
                    while (length-- > 0)
                    {
                        window[windowEnd++] = window[repStart++];
                    }
                }
            }
            else
            {
                SlowRepeat(repStart, length, distance);
            }
        }

        // Copies stored (uncompressed) data from the input into the window.
        public int CopyStored(InputBuffer input, int length)
        {
            // Copies no more than was asked, fits in the free space or the input holds; the caller
            // must loop on the returned count.
            length = Math.Min(Math.Min(length, WindowSize - windowFilled), input.AvailableBytes);

            int copied, tailLen = WindowSize - windowEnd;
            // The copy wraps: fill to the array end, then continue at index 0 only if that first
            // part was fully supplied.
            if (length > tailLen)
            {
                copied = input.CopyBytes(window, windowEnd, tailLen);
                if (copied == tailLen)
                {
                    copied += input.CopyBytes(window, 0, length - tailLen);
                }
            }
            else
            {
                copied = input.CopyBytes(window, windowEnd, length);
            }

            windowEnd = (windowEnd + copied) & WindowMask;
            windowFilled += copied;
            return copied;
        }

        // Copies a preset dictionary into the empty window.
        public void CopyDictionary(byte[] dictionary, int offset, int length)
        {
            if (windowFilled > 0)
            {
                throw new InvalidOperationException();
            }
            // Only the last WindowSize bytes of a longer dictionary are kept: 40000 bytes skip the
            // first 7232.
            if (length > WindowSize)
            {
                offset += length - WindowSize;
                length = WindowSize;
            }
            Array.Copy(dictionary, offset, window, 0, length);
            // windowFilled stays 0, so dictionary bytes serve only as history for back references
            // and are never returned by CopyOutput.
            windowEnd = (length) & WindowMask;
        }

        public int GetFreeSpace()
        {
            return WindowSize - windowFilled;
        }

        public int GetAvailable()
        {
            return windowFilled;
        }

        // Copies up to length bytes from the window into the given array, wrapping around the window end.
        public int CopyOutput(byte[] output, int offset, int length)
        {
            int copyEnd = windowEnd;

            // Unread bytes are the windowFilled bytes ending at windowEnd; a partial copy takes
            // the oldest of them and ends at copyEnd.
            if (length > windowFilled)
            {
                length = windowFilled;
            }
            else
            {
                copyEnd = (windowEnd - windowFilled + length) & WindowMask;
            }

            int copied = length;
            int tailLen = length - copyEnd;
            // The range wraps: with copyEnd 100 and length 300, 200 bytes come from index 32568
            // and then 100 from index 0.
            if (tailLen > 0)
            {
                Array.Copy(window, WindowSize - tailLen,
                    output, offset, tailLen);
                offset += tailLen;
                length = copyEnd;
            }
            Array.Copy(window, copyEnd - length,
                output, offset, length);
            windowFilled -= copied;
            if (windowFilled < 0)
            {
                throw new InvalidOperationException();
            }
            return copied;
        }

        // Empties the window.
        public void Reset()
        {
            windowEnd = windowFilled = 0;
        }
    }
}
