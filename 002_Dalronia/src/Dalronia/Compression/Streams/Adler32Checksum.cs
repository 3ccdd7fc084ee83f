/*
 * Computes the Adler-32 checksum: low is 1 plus the sum of the bytes and high is the sum of the
 * successive low values, both modulo 65521, packed as high << 16 | low. Reset sets the value to 1,
 * and each Update folds more bytes into the running state.
 */
using System;

using Dalronia.Zip.Checksums;

namespace Dalronia.Compression.Streams {
    public sealed class Adler32Checksum : ICompressor {
        public long Value {
            get {
                return this.checksum;
            }
        }

        public Adler32Checksum() {
            Reset();
        }

        public void Reset() {
            this.checksum = 1u;
        }

        /// <summary>
        /// Folds in one byte, the low 8 bits of value. From the reset state, byte 1 gives low 2 and
        /// high 2, so the value becomes 0x00020002.
        /// </summary>
        public void Update(int value) {
            uint low = this.checksum & 65535u;
            uint high = this.checksum >> 16;
            low = (low + (uint)(value & 255)) % Modulus;
            high = (low + high) % Modulus;
            this.checksum = (high << 16) + low;
        }

        public void Update(byte[] buffer) {
            Update(buffer, 0, buffer.Length);
        }

        public void Update(byte[] buf, int offset, int count) {
            if (buf == null) {
                throw new ArgumentNullException("buf");
            }
            if (offset < 0 || count < 0 || offset + count > buf.Length) {
                throw new ArgumentOutOfRangeException();
            }
            uint low = this.checksum & 65535u;
            uint high = this.checksum >> 16;
            while (count > 0) {
                // Reducing only every 3800 bytes keeps high below the uint limit even when every
                // byte is 255.
                int chunk = 3800;
                if (chunk > count) {
                    chunk = count;
                }
                count -= chunk;
                while (--chunk >= 0) {
                    low += buf[offset++] & 255u;
                    high += low;
                }
                low %= Modulus;
                high %= Modulus;
            }
            this.checksum = (high << 16) | low;
        }

        private static readonly uint Modulus = 65521u;

        private uint checksum;
    }
}
