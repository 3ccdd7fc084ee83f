/*
 * Gathers written bytes into a fixed-size buffer and passes each full buffer, plus the final
 * partial one on dispose, to Flushed subscribers along with State. Write and WriteByte fill the
 * buffer and call Flush once it is full. Reads and seeks throw. Length and Position both report
 * the total bytes accepted.
 */
using System;
using System.IO;

namespace Dalronia
{
    internal class BlockWriteStream : Stream
    {
        /// <summary>
        /// Gets the buffer, the fill offset by reference and a finish flag that only Dispose sets
        /// to true. Writing resumes at whatever offset the handlers leave, so after a full-buffer
        /// call they must lower it for more bytes to fit.
        /// </summary>
        public delegate void FlushHandler(byte[] b, ref int offset, bool finish, object state);
        private byte[] m_Buffer;
        private int _chunkOffset;
        /// <summary>
        /// Total bytes accepted since construction; flushing does not reset it.
        /// </summary>
        private long _byteCount;
        internal object State;
        private FlushHandler __Flush;

        public BlockWriteStream(int first)
        {
            m_Buffer = new byte[first];
        }

        public event FlushHandler Flushed
        {
            add
            {
                // Lock-free subscribe: the swap is retried until no other thread has replaced the
                // delegate between the read and the write.
                FlushHandler flush = __Flush;
                FlushHandler comparand;
                do
                {
                    comparand = flush;
                    FlushHandler value2 = (FlushHandler) Delegate.Combine(comparand, value);
                    flush = System.Threading.Interlocked.CompareExchange<FlushHandler>(ref __Flush, value2, comparand);
                }
                while (flush != comparand);
            }
            remove
            {
                FlushHandler flush = __Flush;
                FlushHandler comparand;
                do
                {
                    comparand = flush;
                    FlushHandler value2 = (FlushHandler) Delegate.Remove(comparand, value);
                    flush = System.Threading.Interlocked.CompareExchange<FlushHandler>(ref __Flush, value2, comparand);
                }
                while (flush != comparand);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // With no subscribers nothing is emitted and the buffer is kept. After one final call
            // the handlers are cleared, so a second Dispose emits nothing.
            if (__Flush != null)
            {
                __Flush(m_Buffer, ref _chunkOffset, true, State);
                m_Buffer = null;
                __Flush = null;
            }
            base.Dispose(isDisposing);
        }

        public override void Flush()
        {
            if (__Flush != null)
            {
                // Only a full buffer is handed over, so Flush on a partly filled buffer does
                // nothing; partial data leaves only through Dispose.
                if (_chunkOffset == m_Buffer.Length)
                {
                    __Flush(m_Buffer, ref _chunkOffset, false, State);
                }
            }
            else
            {
                // WriteByte on a full buffer ends here when no handler is subscribed.
                throw new InvalidOperationException();
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new InvalidOperationException();
        }

        public override void SetLength(long value)
        {
            throw new InvalidOperationException();
        }

        public override int Read(byte[] b, int offset, int count)
        {
            throw new InvalidOperationException();
        }

        public override void WriteByte(byte value)
        {
            if (_chunkOffset == m_Buffer.Length)
            {
                Flush();
            }
            m_Buffer[_chunkOffset++] = value;
            _byteCount++;
        }

        public override void Write(byte[] b, int offset, int count)
        {
            int total = count;
            while (count > 0)
            {
                // Copies as much as fits. For example, an 8-byte buffer holding 5 bytes with count
                // 10 takes 3 bytes, Flush runs, then the other 7 go in from the offset the handler
                // left.
                int length = Math.Min(count, m_Buffer.Length - _chunkOffset);
                Buffer.BlockCopy(b, offset, m_Buffer, _chunkOffset, length);
                offset += length;
                _chunkOffset += length;
                count -= length;
                if (_chunkOffset == m_Buffer.Length)
                {
                    Flush();
                }
            }
            if (total > 0)
            {
                _byteCount += total;
            }
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override long Length
        {
            get
            {
                return _byteCount;
            }
        }

        public override long Position
        {
            get
            {
                return _byteCount;
            }
            set
            {
                // Only the current total is accepted, so setting Position to its present value is
                // allowed.
                if (_byteCount != value)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
