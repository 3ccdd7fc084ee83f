/*
 * Provides static helpers that move a stream one byte at a time, through DecodingStream to
 * decompress or through EncodingStream with a block size to compress. Both throw
 * ArgumentNullException for a null stream before any work. Decompress disposes the decoder and the
 * output stream when it finishes. Compress disposes the encoder and the input stream.
 */
using System;
using System.IO;

namespace Compression.Streams.Codec
{
    internal sealed class Compressor
    {
        /// <summary>
        /// The private constructor prevents instances; only the static methods are used.
        /// </summary>
        private Compressor()
        {
        }

        /// <summary>
        /// Decompress input stream.
        /// </summary>
        public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream)
        {
            if (inStream == null)
                throw new System.ArgumentNullException("inStream");
            if (outStream == null)
                throw new System.ArgumentNullException("outStream");
            // Disposal runs in reverse order, so the decoder is disposed before the output stream.
            using (System.IO.Stream stream = outStream)
            using (DecodingStream decoder = new DecodingStream(inStream))
            {
                int num;
                // ReadByte returns -1 only at the end of data, so every byte value from 0 to 255
                // is copied, with one call per byte.
                while ((num = decoder.ReadByte()) != -1)
                    outStream.WriteByte((byte)num);
            }
        }

        /// <summary>
        /// Compress input stream.
        /// </summary>
        public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, int blockSize)
        {
            if (inStream == null)
                throw new System.ArgumentNullException("inStream");
            if (outStream == null)
                throw new System.ArgumentNullException("outStream");
            // Disposal runs in reverse order, so the encoder is disposed before the input stream.
            using (System.IO.Stream stream = inStream)
            using (EncodingStream encoder = new EncodingStream(outStream, blockSize))
            {
                int num;
                while ((num = inStream.ReadByte()) != -1)
                    encoder.WriteByte((byte)num);
            }
        }
    }
}
