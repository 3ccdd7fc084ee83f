/*
 * Parses two CFF structures from a stream: a DICT, where operands precede the operator they belong
 * to, and an INDEX of variable-length data blocks. Both public methods store the stream in a
 * static field that every private helper reads, so concurrent calls would interfere with each
 * other. ReadTopDict consumes to the end of the stream, while ReadIndex checks the offsets,
 * exposes each entry as a substream and leaves the position just past the INDEX.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.IO;

namespace Dalronia.Fonts
{
    static class CffReader
    {
        static Stream data;

        //DICT
        static int ReadOperator()
        {
            // Operators are returned as a key times 256 so one-byte and escaped two-byte operators
            // share one int range; escape byte 12 followed by 7 gives 3079, while plain 17 gives
            // 4352.
            int b = data.ReadByte();

            if (b != 12)
                return b * 256;
            else
                return b * 256 + data.ReadByte();
        }
        static double ReadOperand()
        {
            // The first byte selects the encoding; e.g. 139 gives 0, 247 then 0 gives 108, 251
            // then 0 gives -108, 28 reads a signed big-endian 16-bit value, 29 a 32-bit one and 30
            // a packed real, and any other first byte throws.
            byte b = (byte)data.ReadByte();
            if (b >= 32 && b <= 246)
            {
                return (b - 139);
            }
            else if (b >= 247 && b <= 250)
            {
                return (b - 247) * 256 + data.ReadByte() + 108;
            }
            else if (b >= 251 && b <= 254)
            {
                return -(b - 251) * 256 - data.ReadByte() - 108;
            }
            else if (b == 28)
            {
                // The short cast sign-extends, so bytes FF FE give -2.
                return (short)(data.ReadByte() << 8 | data.ReadByte());
            }
            else if (b == 29)
            {
                return data.ReadByte() << 24 | data.ReadByte() << 16 | data.ReadByte() << 8 | data.ReadByte();
            }
            else if (b == 30)
            {
                // Each byte holds two nibbles, high first: 0-9 are digits, A the decimal point, B
                // a positive exponent, C a negative exponent, E a minus sign and F the end, while
                // D is skipped.
                bool exit = false;
                byte[] nibbles = new byte[2];
                int sign = 1;
                bool fraction = false;
                bool exp = false;
                bool negativeExp = false;
                double intPart = 0;
                double fracPart = 0;
                double expPart = 0;
                double power = 0;
                int divider = 0;
                while (!exit)
                {
                    b = (byte)data.ReadByte();
                    nibbles[1] = (byte)(b & 0x0F);
                    nibbles[0] = (byte)((b & 0xF0) / 16);
                    for (int i = 0; i < 2; i++)
                    {
                        if (nibbles[i] >= 0 && nibbles[i] <= 9)
                        {
                            if (exp)
                            {
                                expPart *= 10;
                                expPart += nibbles[i];
                            }
                            else if (negativeExp)
                            {
                                power *= 10;
                                power += nibbles[i];
                            }
                            else if (fraction)
                            {
                                fracPart *= 10;
                                fracPart += nibbles[i];
                                divider++;
                            }
                            else
                            {
                                intPart *= 10;
                                intPart += nibbles[i];
                            }
                        }
                        else
                        {
                            switch (nibbles[i])
                            {
                                case 0xA:
                                    fraction = true;
                                    break;
                                case 0xB:
                                    exp = true;
                                    break;
                                case 0xC:
                                    negativeExp = true;
                                    break;
                                case 0xD:
                                    break;
                                case 0xE:
                                    sign = -1;
                                    break;
                                case 0xF:
                                    exit = true;
                                    break;
                            }
                        }
                    }
                }
                // E.g. bytes 2A 5F give intPart 2, fracPart 5 and divider 1, so 2.5; bytes 1C 3F
                // give intPart 1 and power 3, so 1 * 10^(0 - 3) = 0.001.
                return sign * (intPart + fracPart / Math.Pow(10, divider)) * Math.Pow(10, expPart - power);
            }
            else
                throw new Exception("Unknown CFF operand");
        }
        static bool IsOperator()
        {
            // Peeks one byte and steps back, so the stream must be seekable; bytes below 28 are
            // operators and anything from 28 up starts an operand.
            byte value = (byte)data.ReadByte();
            data.Seek(-1, SeekOrigin.Current);
            return value < 28;
        }
        static long ReadOffset(int size)
        {
            // Big-endian unsigned value; e.g. size 2 with bytes 01 02 gives 258, and size 0 gives
            // 0.
            long result = 0;
            for (int i = 0; i < size; i++)
                result = result * 256 + data.ReadByte();
            return result;
        }
        /// <summary>
        /// Reads to the end of the stream, so the caller must pass a stream bounded to the DICT;
        /// each operator takes the operands gathered since the previous one, a repeated operator
        /// keeps only its last operands, and trailing operands with no operator are dropped.
        /// </summary>
        public static OperatorDictionary ReadTopDict(Stream stream)
        {
            data = stream;

            OperatorDictionary blocks = new OperatorDictionary();
            int pos = (int)data.Position;
            int blockLen = (int)(data.Length - pos);
            List<double> objs = new List<double>();
            while (blockLen + pos > data.Position)
            {
                if (IsOperator())
                {
                    blocks[(CffOperators.DictOperator)ReadOperator()] = objs;
                    objs = new List<double>();
                }
                else
                {
                    objs.Add(ReadOperand());
                }
            }
            return blocks;
        }

        public static DataStreamList ReadIndex(Stream stream)
        {
            data = stream;

            DataStreamList blocks = new DataStreamList();

            int pos = (int)data.Position;
            // An empty INDEX has only its 16-bit count, so a zero count returns at once with
            // nothing else read.
            int count = (int)FontReader.ReadUInt16(data);

            if (count == 0) return blocks;

            int offsetSize = data.ReadByte();

            // A -1 from ReadByte at the end of the stream fails this check.
            if (offsetSize < 0 || offsetSize > 4)
                throw new Exception("Unknown CFF offsets format");

            long[] offsets = new long[count + 1];

            for (int i = 0; i < count + 1; i++)
                offsets[i] = ReadOffset(offsetSize);

            // Offsets count from 1 at the byte just before the data, so this is that byte; e.g.
            // pos 0, count 2, offset size 1 and offsets {1, 4, 6} give dataStart 5, entry 0 at 6
            // for 3 bytes and entry 1 at 9 for 2 bytes.
            long dataStart = pos + 2 + (long)(count + 1) * offsetSize;
            if (offsets[0] < 0)
                throw new Exception("Invalid CFF index offsets");
            for (int i = 0; i < count; i++)
            {
                if (offsets[i + 1] < offsets[i])
                    throw new Exception("Invalid CFF index offsets");
            }
            // dataStart + offsets[count] is one past the final data byte, 11 in the example above,
            // so it may equal the stream length but not exceed it.
            if (dataStart + offsets[count] > data.Length)
                throw new Exception("Invalid CFF index offsets");

            // Each entry becomes a substream of the source at its data start with length offsets[i
            // + 1] - offsets[i]; positions are cast to int.
            for (int i = 0; i < count; i++)
                blocks.Add(Dalronia.IO.SubStream.Create(data, (int)(pos + 2 + (count + 1) * offsetSize + offsets[i]), (int)(offsets[i + 1] - offsets[i])));

            // end is the byte just after the INDEX; when that reaches the stream length the
            // position is set to the length instead.
            long end = pos + offsets[count] + 2 + (count + 1) * offsetSize;
            if (end < data.Length)
                data.Seek(end, SeekOrigin.Begin);
            else
                data.Position = data.Length;

            return blocks;
        }
    }
}
