/*
 * Holds three numeric helpers for fonts: a growable stack of 32-bit cells, a parser that reads AFM
 * metrics text into fields, and a swapper for a pair of bytes. OperandStack packs values as it
 * pushes them: an F2Dot14 becomes a sign-extended 16-bit fraction, and an F26Dot6 becomes a 32-bit
 * count of 1/64 units. Each Pop method unpacks one of these layouts, so a value must be popped
 * with the method that matches how it was pushed. AfmMetrics does all its work in its constructor
 * through Parse, which pulls tokens from Dalronia.Core.AfmReader and fills fields that read-only
 * properties then expose. The three types share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using System.EnterpriseServices;

namespace Dalronia.Fonts
{
    /// <summary>
    /// Last-in, first-out stack of raw uint cells that starts in the middle of its array and grows
    /// by 50 cells when it fills.
    /// </summary>
    internal class OperandStack
    {
        #region fields
        /// <summary>
        /// Index where an empty stack starts. Count is measured from here, and only Clear moves it.
        /// </summary>
        int bottom;
        /// <summary>
        /// Index of the next free cell. Each push writes here and then increments it; each pop
        /// decrements it first and then reads.
        /// </summary>
        int top;
        /// <summary>
        /// Length of items, kept in step with the array each time the array is replaced.
        /// </summary>
        int capacity;
        uint[] items;
        #endregion

        public OperandStack() : base()
        {
            capacity = 100;
            items = new uint[capacity];
            // With the default capacity of 100, both indexes start at 50, so a fresh stack holds
            // 50 pushes before its first growth.
            bottom = top = capacity / 2;
        }

        #region Push
        public void Push(uint value)
        {
            // Grows when one cell is still free. For example, with capacity 100 the array becomes
            // 150 long once top reaches 99. CopyTo keeps every old cell at the same index, so
            // bottom and top stay valid.
            if (top == capacity - 1)
            {
                uint[] oldItems = items;
                items = new uint[capacity = capacity + 50];
                oldItems.CopyTo(items, 0);
            }
            items[top] = value;
            top++;
        }
        #endregion

        #region PushF2Dot14
        /// <summary>
        /// Stores value as a 2.14 fixed-point number scaled by 16384. For example, 1.5 becomes
        /// 24576 and -0.5 becomes -8192.
        /// </summary>
        public void PushF2Dot14(double value)
        {
            uint[] oldItems;
            if (top == capacity - 1)
            {
                oldItems = items;
                items = new uint[capacity = capacity + 50];
                oldItems.CopyTo(items, 0);
            }
            // Convert.ToInt16 rounds to the nearest integer, with ties going to the even one. It
            // throws OverflowException when the scaled value falls outside the short range, which
            // means inputs below -2 or at about 2 and above.
            short fixedValue = Convert.ToInt16(value * 16384);
            if (fixedValue < 0)
            {
                // Casting the negative short sign-extends it to 32 bits, so -8192 is stored as
                // 0xFFFFE000. PopF2Dot14 later keeps only the low 16 bits of that cell.
                items[top] = (uint)(0xFFFFFFFF & ((uint)(fixedValue)));
            }
            else
            {
                items[top] = (uint)fixedValue;
            }
            top++;
        }
        #endregion

        #region PushF26Dot6
        /// <summary>
        /// Stores value as a 26.6 fixed-point count of 1/64 units. The cast truncates toward zero,
        /// so 1.5 becomes 96 and 1.51 also becomes 96.
        /// </summary>
        public void PushF26Dot6(double value)
        {
            if (top == capacity - 1)
            {
                uint[] oldItems = items;
                items = new uint[capacity = capacity + 50];
                oldItems.CopyTo(items, 0);
            }
            // Negative results are kept as two's complement bits, so -1.5 is stored as the bit
            // pattern of -96, which PopF26Dot6 reads back as signed.
            items[top] = unchecked((uint)(int)(value * 64));
            top++;
        }
        #endregion

        /// <summary>
        /// Stores the 16-bit value zero-extended, so a UInt16 is never read back as negative by
        /// PopInt.
        /// </summary>
        public void Push(UInt16 value)
        {
            if (top == capacity - 1)
            {
                uint[] oldItems = items;
                items = new uint[capacity = capacity + 50];
                oldItems.CopyTo(items, 0);
            }
            items[top] = value;
            top++;
        }

        /// <summary>
        /// Returns the cell bits unchanged, whatever format they were pushed in.
        /// </summary>
        public uint PopRaw()
        {
            top--;
            return items[top];
        }

        #region PopInt
        /// <summary>
        /// Reads the cell as a two's complement Int32.
        /// </summary>
        public Int32 PopInt()
        {
            top--;
            uint raw = items[top];
            // A clear top bit means the cell is already a non-negative int.
            if ((raw >> 31) == 0)
            {
                return Convert.ToInt32(raw);
            }
            else
            {
                // Takes the magnitude as 2^32 minus raw. For example, raw 0xFFFFFFFF gives 1, so
                // -1 is returned. For the single cell 0x80000000 the magnitude is 2^31, and
                // Convert.ToInt32 throws OverflowException.
                return -Convert.ToInt32(UInt32.MaxValue - raw + 1);
            }
        }
        #endregion

        #region PopF26Dot6
        public double PopF26Dot6()
        {
            top--;
            uint raw = items[top];

            // Reads the cell as a signed Int32, so 96 gives 1.5 and a sign-extended negative cell
            // gives a negative number.
            return unchecked((int)raw) / 64d;
        }
        #endregion

        #region PopF2Dot14
        /// <summary>
        /// Decodes the low 16 bits as 2.14 fixed point: the top two bits are a signed integer part,
        /// and the low 14 bits are a fraction over 16384.
        /// </summary>
        public double PopF2Dot14()
        {
            top--;
            // Drops any upper bits, so a sign-extended cell such as 0xFFFFE000 is read as 0xE000.
            UInt16 raw = Convert.ToUInt16(items[top] % 65536U);


            if ((raw >> 15) == 0)
            {
                // Sign bit clear: the integer part is bit 14, giving 0 or 1. For example, 0x6000
                // gives 1 + 8192/16384 = 1.5.
                return (raw >> 14) + ((raw & 0x3FFF) / (double)0x4000);
            }


            // Sign bit set: raw >> 14 gives 2 or 3, and subtracting 4 turns that into -2 or -1.
            // For example, 0xE000 gives 3 - 4 + 0.5 = -0.5, which matches PushF2Dot14(-0.5).
            return (raw >> 14) - 4 + ((raw & 0x3FFF) / (double)0x4000);
        }
        #endregion

        /// <summary>
        /// Number of cells pushed since construction or the last Clear, net of pops.
        /// </summary>
        public int Count { get { return top - bottom; } }

        /// <summary>
        /// Empties the stack without erasing cells. After growth both indexes restart at the middle
        /// of the larger array; for example, at capacity 150 they restart at 75.
        /// </summary>
        public void Clear()
        {
            top = bottom = capacity / 2;
        }
    }
}




namespace Dalronia.Fonts
{
    /// <summary>
    /// Font metrics read once from an AFM stream at construction, then exposed read-only. Any field
    /// whose keyword never appears keeps its initial value.
    /// </summary>
    internal class AfmMetrics
    {
        #region fields
        double capHeight;
        double xHeight;
        double ascent;
        double descent;
        bool isItalic;
        string fontName = "";
        string fullName = "";
        string notice = "";
        /// <summary>
        /// Four bounding box numbers, stored in the order they appear after FontBBox.
        /// </summary>
        double[] fontBBox = new double[4] { 0, 0, 0, 0 };
        string weight = "";
        string characterSet = "";
        /// <summary>
        /// Advance width for each character code from 0 to 255. A code that gets no WX entry stays
        /// 0.
        /// </summary>
        int[] charWidths = new int[256];
        #endregion

        #region AfmMetrics(Stream)
        public AfmMetrics(Stream stream)
        {
            // A null stream leaves every field at its initial value.
            if (stream == null)
                return;
            Parse(stream);
        }
        #endregion

        #region AfmMetrics(string)
        public AfmMetrics(string path)
        {
            // Opens the file read-only while letting other readers share it. File.Open throws if
            // the file cannot be opened. The stream is closed only after Parse returns.
            Stream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (fileStream == null)
                return;
            Parse(fileStream);
            fileStream.Close();
        }
        #endregion

        #region Parse
        /// <summary>
        /// Walks the token stream and acts only on keyword tokens, ignoring all other tokens. For
        /// each keyword it reads the next token as its argument before the switch, so the branches
        /// start with the first value already in hand.
        /// </summary>
        void Parse(Stream stream)
        {
            Dalronia.Core.AfmReader reader = new Dalronia.Core.AfmReader(stream);
            object value = new object();
            Dalronia.Core.AfmReader.AfmToken token;
            object argument = new object();
            while ((token = reader.ReadToken(ref value)) != Dalronia.Core.AfmReader.AfmToken.EndOfFile)
            {
                if (token == Dalronia.Core.AfmReader.AfmToken.Keyword)
                {
                    string keyword = value as string;
                    if (keyword != null)
                    {
                        token = reader.ReadToken(ref argument);
                        switch (keyword)
                        {
                            case "Comment":
                                {
                                    // Discards the rest of the comment line so its words are not
                                    // seen as keywords.
                                    reader.SkipLine();
                                    continue;
                                }
                            case "ItalicAngle":
                                {
                                    // The angle may arrive as a long or a double. Any nonzero
                                    // value marks the font italic, and a zero or non-numeric value
                                    // leaves the flag as it was.
                                    if (argument is long)
                                    {
                                        if (((long)argument) != 0)
                                        {
                                            isItalic = true;
                                        }
                                    }
                                    else if (argument is double)
                                        if (((double)argument) != 0)
                                        {
                                            isItalic = true;
                                        }
                                    continue;
                                }
                            case "FontName":
                                {
                                    fontName = (string)argument;
                                    continue;
                                }
                            case "FullName":
                                {
                                    // The argument holds only the first word, so the rest of the
                                    // line is appended after a single space to rebuild the full
                                    // value.
                                    fullName = ((string)argument) + ' ' + reader.ReadToEndOfLine();
                                    continue;
                                }
                            case "Notice":
                                {
                                    notice = ((string)argument) + ' ' + reader.ReadToEndOfLine();
                                    continue;
                                }
                            case "FontBBox":
                                // A double is truncated toward zero, so 12.7 becomes 12, and any
                                // non-numeric argument stores 0.
                                if (!argument.GetType().Equals(typeof(long)))
                                {
                                    if (argument.GetType().Equals(typeof(double)))
                                        fontBBox[0] = (int)(double)argument;
                                    else
                                        fontBBox[0] = 0;
                                }
                                else
                                    fontBBox[0] = (long)argument;

                                // Reads the remaining three numbers, applying the same long,
                                // double or zero rule to each one.
                                for (int a = 0; a < 3; a++)
                                {
                                    reader.ReadToken(ref argument);
                                    if (argument.GetType().Equals(typeof(long)))
                                        fontBBox[a + 1] = (long)argument;
                                    else if (argument.GetType().Equals(typeof(double)))
                                        fontBBox[a + 1] = (int)(double)argument;
                                    else
                                        fontBBox[a + 1] = 0;
                                }
                                continue;
                            case "Weight":
                                {
                                    weight = (string)argument;
                                    continue;
                                }
                            case "CharacterSet":
                                {
                                    characterSet = (string)argument;
                                    continue;
                                }
                            case "CapHeight":
                                // As with the other metrics, a double is truncated to an integer
                                // before it is stored, so 718.6 becomes 718. A non-numeric
                                // argument leaves the previous value in place.
                                if (argument.GetType().Equals(typeof(long)))
                                    capHeight = (long)argument;
                                else if (argument.GetType().Equals(typeof(double)))
                                    capHeight = (int)(double)argument;
                                continue;
                            case "XHeight":
                                if (argument.GetType().Equals(typeof(long)))
                                    xHeight = (long)argument;
                                else if (argument.GetType().Equals(typeof(double)))
                                    xHeight = (int)(double)argument;
                                continue;
                            case "Ascent":
                                if (argument.GetType().Equals(typeof(long)))
                                    ascent = (long)argument;
                                else if (argument.GetType().Equals(typeof(double)))
                                    ascent = (int)(double)argument;
                                continue;
                            case "Descent":
                                if (argument.GetType().Equals(typeof(long)))
                                    descent = (long)argument;
                                else if (argument.GetType().Equals(typeof(double)))
                                    descent = (int)(double)argument;
                                continue;
                            case "StartCharMetrics":
                                {
                                    // Skips the rest of the StartCharMetrics line, then consumes
                                    // the character metrics lines itself until EndCharMetrics or
                                    // the end of the file.
                                    reader.SkipLine();
                                    object metricValue = new object();
                                    bool inMetrics = true;
                                    int charCode = 0;
                                    for (; inMetrics; )
                                    {
                                        Dalronia.Core.AfmReader.AfmToken metricToken = reader.ReadToken(ref metricValue);
                                        if (metricToken == Dalronia.Core.AfmReader.AfmToken.EndOfFile)
                                        {
                                            break;
                                        }
                                        if (metricToken == Dalronia.Core.AfmReader.AfmToken.Keyword)
                                        {
                                            string metricKey = (string)metricValue;
                                            switch (metricKey)
                                            {
                                                case "EndCharMetrics":
                                                    inMetrics = false;
                                                    continue;
                                                case "N":
                                                    // Consumes the glyph name so it is not mistaken for
                                                    // a keyword.
                                                    reader.ReadToken(ref metricValue);
                                                    continue;
                                                case "C":
                                                    {
                                                        // If C is not followed by an integer, charCode keeps
                                                        // the value from the previous character.
                                                        if (reader.ReadToken(ref metricValue) == Dalronia.Core.AfmReader.AfmToken.Integer)
                                                        {
                                                            charCode = (int)(long)metricValue;
                                                        }
                                                        // Codes outside 0 to 255, such as -1, skip the rest
                                                        // of the line so their WX is never written into the
                                                        // 256-entry array.
                                                        if (charCode < 0 || charCode > 0xFF)
                                                        {
                                                            reader.SkipLine();
                                                        }
                                                        continue;
                                                    }
                                                case "WX":
                                                case "W0X":
                                                    {
                                                        if (reader.ReadToken(ref metricValue) == Dalronia.Core.AfmReader.AfmToken.Integer)
                                                        {
                                                            // Stores the width under the most recent code.
                                                            // Skipping the line afterwards drops the rest of
                                                            // that line, such as the N and B entries.
                                                            charWidths[charCode] = (int)(long)metricValue;
                                                        }
                                                        reader.SkipLine();
                                                        continue;
                                                    }
                                                default:
                                                    {
                                                        continue;
                                                    }
                                            }
                                        }
                                    }
                                    continue;
                                }
                            default:
                                {
                                    continue;
                                }
                        }
                    }
                }
            }
        }
        #endregion

        #region properties
        #region IsItalic
        public bool IsItalic
        {
            get
            {
                return isItalic;
            }
        }
        #endregion

        #region FontName
        public string FontName
        {
            get
            {
                return fontName;
            }
        }
        #endregion

        #region FullName
        public string FullName
        {
            get
            {
                return fullName;
            }
        }
        #endregion

        #region Notice
        public string Notice
        {
            get
            {
                return notice;
            }
        }
        #endregion

        #region FontBBox
        /// <summary>
        /// Returns the internal array itself, so changes made by a caller alter this object's box.
        /// </summary>
        public double[] FontBBox
        {
            get
            {
                return fontBBox;
            }
        }
        #endregion

        #region Weight
        public string Weight
        {
            get
            {
                return weight;
            }
        }
        #endregion

        #region CharacterSet
        public string CharacterSet
        {
            get
            {
                return characterSet;
            }
        }
        #endregion

        #region CapHeight
        public double CapHeight
        {
            get
            {
                return capHeight;
            }
        }
        #endregion

        #region XHeight
        public double XHeight
        {
            get
            {
                return xHeight;
            }
        }
        #endregion

        #region Ascent
        public double Ascent
        {
            get
            {
                return ascent;
            }
        }
        #endregion

        #region Descent
        public double Descent
        {
            get
            {
                return descent;
            }
        }
        #endregion

        #region CharWidths
        /// <summary>
        /// Returns the internal 256-entry array itself, indexed by character code, so changes made
        /// by a caller alter this object's widths.
        /// </summary>
        public int[] CharWidths
        {
            get
            {
                return charWidths;
            }
        }
        #endregion

        #endregion
    }
}




namespace Dalronia.Fonts
{
    /// <summary>
    /// Reverses the byte order of a 16-bit value held in a byte array.
    /// </summary>
    internal struct ByteSwapper
    {
        #region SwapBytes
        /// <summary>
        /// Swaps the first two elements in place and leaves any further elements untouched. An
        /// array shorter than two elements throws IndexOutOfRangeException.
        /// </summary>
        public static void SwapBytes(ref byte[] bytes)
        {
            byte first = bytes[0];
            bytes[0] = bytes[1];
            bytes[1] = first;
        }
        #endregion
    }
}
