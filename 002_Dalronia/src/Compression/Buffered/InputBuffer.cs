/*
 * Buffers bytes from a stream and hands them out as raw copies, decrypted copies, little-endian
 * integers or inflater input. Fill reads a whole buffer at a time, optionally runs it through a
 * crypto transform into a separate clear-text array, and sets Available to the number of unread
 * bytes. Every reader takes bytes from the position length minus Available, then lowers Available.
 * Readers call Fill themselves when Available reaches zero. Setting CryptoTransform partway
 * through a buffer decrypts only the bytes still unread.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using Archive.Core;
using Archive.Core.Compression;

namespace Compression.Buffered {
    public class InputBuffer {
        private int rawLength;
        private byte[] rawData;
        private int clearTextLength;
        private byte[] clearText;
        /// <summary>
        /// Decryption target, allocated on the first non-null CryptoTransform and reused when a
        /// transform is set again later.
        /// </summary>
        private byte[] internalClearText;
        /// <summary>
        /// Count of bytes left unread at the end of the current buffer; readers index from the
        /// filled length minus this value.
        /// </summary>
        private int available;
        private ICryptoTransform cryptoTransform;
        private Stream inputStream;
        public InputBuffer(Stream stream) : this(stream, 4096) {
        }
        public InputBuffer(Stream stream, int bufferSize) {
            inputStream = stream;
            // Sizes under 1024 are raised to 1024, so a bufferSize of 0 still yields a 1024-byte
            // buffer.
            if (bufferSize < 1024) {
                bufferSize = 1024;
            }
            rawData = new byte[bufferSize];
            // With no transform, clear text is the raw buffer itself, so both views share one
            // array until CryptoTransform is set.
            clearText = rawData;
        }
        public int RawLength {
            get {
                return rawLength;
            }
        }
        public byte[] RawData {
            get {
                return rawData;
            }
        }
        public int ClearTextLength {
            get {
                return clearTextLength;
            }
        }
        public byte[] ClearText {
            get {
                return clearText;
            }
        }
        public int Available {
            get {
                return available;
            }
            // Setting this moves the read position: the next byte comes from the filled length
            // minus the new value.
            set {
                available = value;
            }
        }
        public void SetInflaterInput(Inflater inflater) {
            // Gives the inflater the unread clear text and marks it consumed; e.g. clearTextLength
            // 4096 and available 100 give SetInput(clearText, 3996, 100).
            if (available > 0) {
                inflater.SetInput(clearText, clearTextLength - available, available);
                available = 0;
            }
        }
        public void Fill() {
            rawLength = 0;
            int toRead = rawData.Length;
            // Keeps reading until the buffer is full, because a stream may return fewer bytes than
            // asked.
            while (toRead > 0) {
                int count = inputStream.Read(rawData, rawLength, toRead);
                // A zero or negative count ends the read; a partial buffer is kept, but a stream
                // that gives no byte at all throws.
                if (count <= 0) {
                    if (rawLength != 0) {
                        break;
                    }
                    throw new CompressionException("Unexpected EOF");
                }
                else {
                    rawLength += count;
                    toRead -= count;
                }
            }
            if (cryptoTransform != null) {
                // The transform's return value, not rawLength, becomes the clear-text length.
                clearTextLength = cryptoTransform.TransformBlock(rawData, 0, rawLength, clearText, 0);
            }
            else {
                clearTextLength = rawLength;
            }
            available = clearTextLength;
        }
        public int ReadRawBuffer(byte[] buffer) {
            return ReadRawBuffer(buffer, 0, buffer.Length);
        }
        public int ReadRawBuffer(byte[] outBuffer, int offset, int length) {
            if (length < 0) {
                throw new ArgumentOutOfRangeException("length");
            }
            int currentOffset = offset;
            int currentLength = length;
            while (currentLength > 0) {
                // When the buffer is used up, refill; if nothing is available afterwards the
                // method returns 0, and bytes already copied stay in outBuffer.
                if (available <= 0) {
                    Fill();
                    if (available <= 0) {
                        return 0;
                    }
                }
                // Copies in chunks no larger than what remains; e.g. length 5000 with 4096
                // available copies 4096, refills, then copies 904.
                int toCopy = Math.Min(currentLength, available);
                Array.Copy(rawData, rawLength - available, outBuffer, currentOffset, toCopy);
                currentOffset += toCopy;
                currentLength -= toCopy;
                available -= toCopy;
            }
            return length;
        }
        public int ReadClearTextBuffer(byte[] outBuffer, int offset, int length) {
            if (length < 0) {
                throw new ArgumentOutOfRangeException("length");
            }
            int currentOffset = offset;
            int currentLength = length;
            while (currentLength > 0) {
                if (available <= 0) {
                    Fill();
                    if (available <= 0) {
                        return 0;
                    }
                }
                int toCopy = Math.Min(currentLength, available);
                // Same loop as ReadRawBuffer, but the bytes come from the clear-text array.
                Array.Copy(clearText, clearTextLength - available, outBuffer, currentOffset, toCopy);
                currentOffset += toCopy;
                currentLength -= toCopy;
                available -= toCopy;
            }
            return length;
        }
        public int ReadLeByte() {
            if (available <= 0) {
                Fill();
                if (available <= 0) {
                    throw new HeaderException("EOF in header");
                }
            }
            // Reads from the raw array, so header bytes are not decrypted; running out after a
            // refill throws HeaderException.
            byte result = (byte)(rawData[rawLength - available] & 255);
            available--;
            return result;
        }
        public int ReadLeShort() {
            // C# evaluates the left operand first, so the first byte read is the low byte: 0x34
            // then 0x12 give 0x1234.
            return ReadLeByte() | ReadLeByte() << 8;
        }
        public int ReadLeInt() {
            return ReadLeShort() | ReadLeShort() << 16;
        }
        public long ReadLeLong() {
            // The uint cast stops the low half from sign-extending: a low int of -1 becomes
            // 0xFFFFFFFF, not a long with every bit set.
            return (uint)ReadLeInt() | ((long)ReadLeInt() << 32);
        }
        public ICryptoTransform CryptoTransform {
            set {
                cryptoTransform = value;
                if (cryptoTransform != null) {
                    // While clear text still aliases raw data, switch to a separate array so
                    // decrypted output does not overwrite the encrypted input.
                    if (rawData == clearText) {
                        if (internalClearText == null) {
                            internalClearText = new byte[rawData.Length];
                        }
                        clearText = internalClearText;
                    }
                    clearTextLength = rawLength;
                    if (available > 0) {
                        // Only the unread bytes are decrypted, into the same positions in
                        // clearText.
                        cryptoTransform.TransformBlock(rawData, rawLength - available, available, clearText, rawLength - available);
                    }
                }
                else {
                    // Clearing the transform makes clear text alias the raw buffer again.
                    clearText = rawData;
                    clearTextLength = rawLength;
                }
            }
        }
    }
}
