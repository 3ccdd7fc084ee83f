/*
 * Static helpers undo a running-key byte cipher and unwrap a segmented container. DecryptStream
 * decrypts the rest of a stream, given as hex or binary text, and leaves the source just past what
 * it consumed. DecryptBytes applies the same cipher to a string with its own start key.
 * RemoveWrapper joins 128-prefixed segments into one stream. The cipher keeps a 16-bit key: each
 * output byte is the input byte XOR the key's high byte, and the key then advances from the input
 * byte.
 */
using AsciiHelper = Dalronia.Utils;
using System.IO;

namespace Dalronia.Fonts
{
    internal sealed class StreamDecoder
    {
        private StreamDecoder()
        {
        }

        /// <summary>
        /// Skips leading spaces, CR and LF, stores the first other byte as data[0] and reads the
        /// rest of the stream after it. Hex mode is chosen only when the first four bytes are all
        /// hex digits.
        /// </summary>
        public static Stream DecryptStream(Stream source)
        {
            ushort key = 55665;
            ushort c1 = 52845;
            ushort c2 = 22719;
            int first;
            do
            {
                first = source.ReadByte();
            } while (first == 32 || first == 13 || first == 10);
            int i;
            long dataStart = source.Position;
            int count = (int)(source.Length - source.Position) + 1;
            byte[] data = new byte[count];
            data[0] = (byte)first;
            source.Read(data, 1, count - 1);
            bool isHex = true;
            for (i = 0; i < 4; i++)
            {
                if (!AsciiHelper.IsHexDigit(data[i]))
                {
                    isHex = false;
                }
            }
            MemoryStream output = new MemoryStream();
            byte cipher, plain;
            int zeroCount = 0;
            // In hex mode each pass takes two digits, skipping CR and LF between them, and a lone
            // final digit is paired with 0. The loop stops after 512 zero digits in a row: a zero
            // byte counts two in hex mode, and in binary mode each '0' character counts one while
            // CR and LF neither count nor reset the run.
            for (i = 0; i < count; i++)
            {
                if (isHex)
                {
                    while (i < count && (data[i] == 13 || data[i] == 10))
                    {
                        i++;
                    }
                    if (i == count)
                    {
                        break;
                    }
                    byte high = data[i];
                    i++;
                    while (i < count && (data[i] == 13 || data[i] == 10))
                    {
                        i++;
                    }
                    if (i < count)
                    {
                        cipher = (byte)AsciiHelper.HexPairValue(high, data[i]);
                    }
                    else
                    {
                        cipher = (byte)AsciiHelper.HexPairValue(high, 0);
                    }
                    if (cipher == 0)
                    {
                        zeroCount += 2;
                    }
                    else
                    {
                        zeroCount = 0;
                    }
                }
                else
                {
                    cipher = data[i];
                    if (cipher == 48)
                    {
                        zeroCount++;
                    }
                    else if (cipher != 13 && cipher != 10)
                    {
                        zeroCount = 0;
                    }
                }
                // The key advances from the cipher byte, not the plain byte, and the ushort cast
                // wraps it to 16 bits.
                plain = (byte)(cipher ^ (key >> 8));
                key = (ushort)((cipher + key) * c1 + c2);
                output.WriteByte(plain);
                if (zeroCount == 512)
                {
                    break;
                }
            }
            output.Flush();
            output.Seek(0L, SeekOrigin.Begin);
            // data[0] was read before dataStart was taken, so dataStart + i lands just after
            // data[i], the last byte used when the zero run ends the loop.
            source.Seek(dataStart + i, SeekOrigin.Begin);
            // The first four decrypted bytes are left out of the returned stream.
            return Dalronia.IO.SubStream.Create(output, 4, (int)(output.Length - 4L));
        }

        /// <summary>
        /// A negative skip returns the text as bytes without decrypting it. Otherwise every
        /// character advances the key, but only characters from index skip onward are output,
        /// giving length minus skip bytes.
        /// </summary>
        public static byte[] DecryptBytes(string text, int skip)
        {
            if (skip < 0)
            {
                return AsciiHelper.StringToBytes(text);
            }
            ushort key = 4330;
            ushort c1 = 52845;
            ushort c2 = 22719;
            int length = text.Length;
            byte[] result = new byte[length - skip];
            for (int i = 0; i < length; i++)
            {
                if (i >= skip)
                {
                    result[i - skip] = (byte)(text[i] ^ (key >> 8));
                }
                key = (ushort)((text[i] + key) * c1 + c2);
            }
            return result;
        }

        /// <summary>
        /// Each segment starts with a six-byte header: 128, a type byte, then a little-endian
        /// 32-bit length, so length bytes 16, 0, 0, 0 mean 16 bytes. Type 1 is copied as is, type 2
        /// is written as uppercase hex digits followed by CR, and type 3 ends the loop. If the
        /// first header is not 128 then 1, the six bytes are put back and the source is returned
        /// unchanged.
        /// </summary>
        public static Stream RemoveWrapper(Stream source)
        {
            byte[] header = new byte[6];
            source.Read(header, 0, 6);
            if (header[0] != 128 || header[1] != 1)
            {
                source.Seek(-6L, SeekOrigin.Current);
                return source;
            }
            MemoryStream output = new MemoryStream();
            bool finished = false;
            byte[] buffer = new byte[2048];
            byte[] hex = new byte[4097];
            byte[] nibbles = new byte[2];
            int remaining, chunk, read, offset;
            bool previousBinary = false;
            bool skipLineBreaks = false;
            while (header[0] == 128 && header[1] != 3 && !finished)
            {
                remaining = header[5] << 24 | header[4] << 16 | header[3] << 8 | header[2];
                // After a type 2 segment, CR and LF at the start of each chunk of a following type
                // 1 segment are dropped.
                skipLineBreaks = previousBinary && header[1] == 1;
                while (remaining > 0)
                {
                    chunk = remaining > 2048 ? 2048 : remaining;
                    remaining -= chunk;
                    if ((read = source.Read(buffer, 0, chunk)) != chunk)
                    {
                        finished = true;
                    }
                    offset = 0;
                    if (header[1] == 1)
                    {
                        while (skipLineBreaks && (buffer[offset] == 13 || buffer[offset] == 10) && offset < read)
                        {
                            offset++;
                        }
                        output.Write(buffer, offset, read - offset);
                    }
                    else
                    {
                        for (int i = 0; i < read; i++)
                        {
                            // Each byte becomes two hex digits, so 0xAB gives 'A' then 'B', since
                            // nibbles 10 and 11 map to 65 and 66.
                            nibbles[0] = (byte)(buffer[i] / 16);
                            nibbles[1] = (byte)(buffer[i] % 16);
                            for (int j = 0; j < 2; j++)
                            {
                                if (nibbles[j] < 10)
                                {
                                    hex[2 * i + j] = (byte)(nibbles[j] + 48);
                                }
                                else
                                {
                                    hex[2 * i + j] = (byte)(nibbles[j] + 65 - 10);
                                }
                            }
                        }
                        hex[2 * read] = 13;
                        output.Write(hex, 0, 2 * read + 1);
                    }
                }
                previousBinary = header[1] == 2;
                if (!finished && source.Read(header, 0, 6) != 6)
                {
                    finished = true;
                }
            }
            output.Flush();
            output.Seek(0L, SeekOrigin.Begin);
            return output;
        }
    }
}
