/*
 * Writes PostScript font programs in Type 1 form from dictionaries of parsed objects. WriteObject,
 * WriteArray and WriteDictionary render values as PostScript text through a StreamWriter. Subrs
 * and CharStrings entries are written as raw bytes straight to the underlying stream, so the
 * writer is flushed before each such block to keep the output in order. WriteEncryptedFont splits
 * a font dictionary into its public part, Private dictionary and CharStrings, writes the public
 * part as clear text and encrypts the rest with the eexec cipher. It then adds the zero-filled
 * trailer, reports the size of each of the three sections and, with the Pfb flag, gives each
 * section a PFB segment header. WriteFontDefinition and WriteComments emit unencrypted text only.
 */
using AsciiHelper = Dalronia.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace Dalronia.Fonts
{
    class Type1FontWriter
    {
        /// <summary>
        /// Buffered text writer over the same stream that the raw byte writes use; any raw write
        /// must come after a Flush of this writer, or the buffered text lands behind it.
        /// </summary>
        private System.IO.StreamWriter writer;
        /// <summary>
        /// Fixed '.' decimal separator so numbers are written in PostScript syntax whatever the
        /// current culture is.
        /// </summary>
        private NumberFormatInfo numberFormat = new NumberFormatInfo();
        private Stream stream;
        public Type1FontWriter(Stream stream)
        {
            this.stream = stream;
            writer = new System.IO.StreamWriter(stream);
            numberFormat.NumberDecimalSeparator = ".";
        }
        /// <summary>
        /// Executable arrays are written as procedures in braces, all others in brackets. Up to six
        /// elements share one line, separated by spaces. Longer arrays put each element on its own
        /// line, so a 7-element array takes nine lines counting the bracket lines.
        /// </summary>
        void WriteArray(PsArray array)
        {
            if (array.IsExecutable)
            {
                writer.Write('{');
            }
            else
            {
                writer.Write('[');
            }
            int count = array.Count;
            if (count <= 6)
            {
                writer.Write(' ');
                for (int i = 0; i < array.Count; i++)
                {
                    WriteObject(array[i]);
                    writer.Write(" ");
                }
            }
            else
            {
                writer.WriteLine();
                for (int i = 0; i < array.Count; i++)
                {
                    WriteObject(array[i]);
                    writer.WriteLine();
                }
            }
            if (array.IsExecutable)
            {
                writer.Write('}');
            }
            else
            {
                writer.Write(']');
            }
        }

        /// <summary>
        /// Opens a dictionary with room for one entry more than it holds: Count + 1 is added as
        /// integers before concatenation, so 5 entries give '6 dict begin', or '6 dict dup begin'
        /// when duplicate is set. Subrs, OtherSubrs and Encoding entries need their own layouts and
        /// go to dedicated writers; every other entry becomes '/key value def'. When close is false
        /// the dictionary stays open so the caller can write more before ending it.
        /// </summary>
        void WriteDictionary(PsDictionary dictionary, bool duplicate, bool close)
        {
            string s = dictionary.Count + 1 + " dict ";
            if (duplicate)
            {
                s += "dup ";
            }
            s += "begin";
            writer.WriteLine(s);
            foreach (KeyValuePair<PsName, IFontObject> kv in dictionary)
            {
                if (kv.Key.Value == "Subrs")
                {
                    WriteSubrs(kv.Value as PsArray);
                }
                else if (kv.Key.Value == "OtherSubrs")
                {
                    WriteOtherSubrs(kv.Value as PsArray);
                }
                else if (kv.Key.Value == "Encoding")
                {
                    WriteEncoding(kv.Value);
                }
                else
                {
                    writer.Write("/" + kv.Key.Value + " ");
                    WriteObject(kv.Value);
                    writer.WriteLine(" def");
                }
            }
            if (close)
            {
                writer.WriteLine("end");
            }
        }
        /// <summary>
        /// Renders one value as PostScript text with no trailing separator; a nested dictionary is
        /// written as a complete block ending in 'end'.
        /// </summary>
        void WriteObject(IFontObject obj)
        {
            switch (obj.Type)
            {
                case PdfObjectType.Boolean:
                    if ((obj as PsBoolean).Value)
                    {
                        writer.Write("true");
                    }
                    else
                    {
                        writer.Write("false");
                    }
                    break;
                case PdfObjectType.Null:
                    writer.Write("null");
                    break;
                case PdfObjectType.Dictionary:
                    WriteDictionary(obj as PsDictionary, true, true);
                    break;
                case PdfObjectType.Name:
                    PsName name = obj as PsName;
                    if (name.IsExecutable)
                    {
                        writer.Write("/");
                    }
                    writer.Write(name.Value);
                    break;
                // Text strings go in parentheses unchanged; binary strings are written as hex in
                // angle brackets, two upper-case digits per byte, so bytes 10 and 255 become
                // <0AFF>.
                case PdfObjectType.String:
                    PsString str = obj as PsString;
                    if (!str.IsBinary)
                    {
                        writer.Write("(" + str.Value + ")");
                    }
                    else
                    {
                        writer.Write("<");
                        byte[] data = AsciiHelper.StringToBytes(str.Value);
                        for (int ss = 0; ss < data.Length; ss++)
                        {
                            writer.Write(data[ss].ToString("X2"));
                        }
                        writer.Write(">");
                    }
                    break;
                case PdfObjectType.Array:
                    WriteArray(obj as PsArray);
                    break;
                // Stream objects have no Type 1 text form here, so writing one throws.
                case PdfObjectType.Stream:
                    throw new Exception("This method doesn't supported");
                // Comments and end markers produce no output.
                case PdfObjectType.Comment:
                case PdfObjectType.EOF:
                    break;
                // Integers and reals are both written from RealValue using the '.' separator.
                case PdfObjectType.Integer:
                case PdfObjectType.Real:
                    writer.Write((obj as INumericObject).RealValue.ToString(numberFormat));
                    break;
            }
        }
        /// <summary>
        /// An array encoding is written as the built-in StandardEncoding when it matches it;
        /// otherwise a 256-slot array is filled with .notdef and each other name is put at its
        /// index, so /A at code 65 becomes 'dup 65 /A put'. A name encoding is written as a
        /// reference to that named encoding.
        /// </summary>
        void WriteEncoding(IFontObject encoding)
        {
            switch (encoding.Type)
            {
                case PdfObjectType.Array://новый вектор для таблицы кодировки
                    PsArray names = encoding as PsArray;
                    bool same = true;
                    // Reads positions 0 to 254, so the array needs at least 255 entries; the loop
                    // stops at the first name that differs.
                    for (int i = 0; i < 255; i++)
                    {
                        if ((names[i] as PsName).Value != CffTables.StandardEncodingNames[i])
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        writer.WriteLine("/Encoding StandardEncoding def");
                    }
                    else
                    {
                        writer.WriteLine("/Encoding 256 array \r\n0 1 255 {1 index exch /.notdef put} for");
                        string s;
                        for (int i = 0; i < names.Count; i++)
                        {
                            s = (names[i] as PsName).Value;
                            if (s != ".notdef")
                            {
                                writer.WriteLine("dup " + i.ToString() + " /" + s + " put");
                            }
                        }
                        writer.WriteLine("def");
                    }
                    break;
                case PdfObjectType.Name://имя таблицы кодировки
                    writer.WriteLine("/Encoding " + (encoding as PsName).Value + " def");
                    break;
            }
        }
        /// <summary>
        /// Each OtherSubrs element is written on its own line inside the array.
        /// </summary>
        void WriteOtherSubrs(PsArray otherSubrs)
        {
            writer.WriteLine("/OtherSubrs [");
            for (int i = 0; i < otherSubrs.Count; i++)
            {
                WriteObject(otherSubrs[i]);
                writer.WriteLine("");
            }
            writer.WriteLine("]|-");
        }
        /// <summary>
        /// Each subroutine is written as 'dup i n -| ' followed by its n raw bytes and a fixed
        /// terminator, where n is the string's byte length; subroutine 3 of 12 bytes starts 'dup 3
        /// 12 -| '. The bytes bypass the text writer, which is why that writer is flushed first.
        /// </summary>
        void WriteSubrs(PsArray subrs)
        {
            writer.WriteLine("/Subrs " + subrs.Count + " array");
            writer.Flush();
            string s, prefixText;
            byte[] data;
            byte[] prefix;
            byte[] terminator = new byte[] { 0x20, 0x7c, 0xd, 0xa };
            for (int i = 0; i < subrs.Count; i++)
            {
                s = (subrs[i] as PsString).Value;
                data = AsciiHelper.StringToBytes(s);
                prefixText = "dup " + i + " " + data.Length + " -| ";
                prefix = AsciiHelper.StringToBytes(prefixText);
                stream.Write(prefix, 0, prefix.Length);
                stream.Write(data, 0, data.Length);
                stream.Write(terminator, 0, terminator.Length);
            }
            writer.WriteLine("|-");
        }

        /// <summary>
        /// Uses the same raw layout as WriteSubrs but keyed by glyph name: a 40-byte charstring for
        /// /A starts '/A 40 -| '. The dictionary line is flushed so it comes before the raw bytes.
        /// The closing 'end' goes through the text writer and reaches the stream on the next flush.
        /// </summary>
        void WriteCharStrings(PsDictionary dictionary)
        {
            string s, prefixText;
            int ss = dictionary.Count;
            s = ss + " dict dup begin";
            writer.WriteLine(s);
            writer.Flush();

            byte[] terminator = new byte[] { 0x20, 0x7c, 0x2d, 0xd, 0xa };
            foreach (KeyValuePair<PsName, IFontObject> kv in dictionary)
            {
                s = (kv.Value as PsString).Value;
                byte[] data = AsciiHelper.StringToBytes(s);
                prefixText = "/" + kv.Key.Value + " " + data.Length + " -| ";
                byte[] prefix = AsciiHelper.StringToBytes(prefixText);
                stream.Write(prefix, 0, prefix.Length);
                stream.Write(data, 0, data.Length);
                stream.Write(terminator, 0, terminator.Length);
            }
            writer.WriteLine("end");
        }
        /// <summary>
        /// Writes each header line as a PostScript comment, then flushes so the text is in the
        /// stream before any raw write that follows.
        /// </summary>
        public void WriteComments(Type1FontHeader header)
        {
            foreach (string s in header.Lines)
            {
                writer.WriteLine("%" + s);
            }
            writer.Flush();
        }

        /// <summary>
        /// Entries other than Private and CharStrings go to the clear-text part, and the dictionary
        /// is expected to hold both of those. length1 receives the stream length at the end of the
        /// clear text, and length2 the bytes added from there through the encrypted section and the
        /// header after it. length3 receives the zero trailer, 'cleartomark' and end marker.
        /// </summary>
        public void WriteEncryptedFont(PsDictionary dictionary, Type1FontHeader header, FontFlags flags, ref int length1, ref int length2, ref int length3)
        {
            PsDictionary publicDictionary = new PsDictionary();
            PsDictionary privateDictionary = null;
            PsDictionary charStrings = null;
            foreach (KeyValuePair<PsName, IFontObject> kv in dictionary)
            {
                if (kv.Key.Value == "Private")
                {
                    privateDictionary = kv.Value as PsDictionary;
                }
                else if (kv.Key.Value == "CharStrings")
                {
                    charStrings = kv.Value as PsDictionary;
                }
                else
                {
                    publicDictionary.Add(kv.Key, kv.Value);
                }
            }
            // The clear part is built in memory first so its length is known before the PFB header
            // that precedes it is written.
            MemoryStream clearText = new MemoryStream();
            Type1FontWriter clearWriter = new Type1FontWriter(clearText);
            clearWriter.WriteComments(header);
            clearWriter.WriteDictionary(publicDictionary, false, false);

            clearWriter.writer.WriteLine("currentdict end");
            clearWriter.writer.Write("currentfile eexec");
            clearWriter.writer.Flush();
            // A carriage return ends the 'currentfile eexec' line; encrypted data starts right
            // after it.
            clearText.WriteByte((byte)0xd);
            int i;
            byte[] data;
            // PFB segment header: marker 0x80, type 1, then the segment length as four
            // little-endian bytes, so 300 bytes give 44, 1, 0, 0.
            if ((flags & FontFlags.Pfb) != 0)//0x80, 0x1
            {
                stream.Write(new byte[] { 0x80, 0x1 }, 0, 2);
                i = (int)clearText.Length;
                data = new byte[4];
                for (int ss = 0; ss < 4; ss++)
                {
                    data[ss] = (byte)(i % 256);
                    i = i / 256;
                }
                stream.Write(data, 0, 4);
            }
            clearText.Seek(0, SeekOrigin.Begin);
            clearText.WriteTo(stream);
            // Measured from the start of the stream, so any bytes already in it before this call
            // are counted in length1.
            length1 = (int)stream.Length;//1

            MemoryStream privateText = new MemoryStream();
            Type1FontWriter privateWriter = new Type1FontWriter(privateText);
            // Four leading bytes precede the private text, since eexec decryption discards the
            // first four plaintext bytes.
            privateText.Write(new byte[] { 0xee, 0x35, 0x13, 0xd1 }, 0, 4);
            //eexec - of encrypted

            privateWriter.writer.Write("dup /Private ");
            // Left open (close = false) so the CharStrings entry and the closing statements below
            // are written before its 'end'.
            privateWriter.WriteDictionary(privateDictionary, true, false);
            privateWriter.writer.Write("2 index /CharStrings ");
            privateWriter.WriteCharStrings(charStrings);
            privateWriter.writer.Write("end\r\nreadonly put\r\nnoaccess put\r\ndup/FontName get exch definefont pop\r\nmark currentfile closefile");
            privateWriter.writer.Flush();
            privateText.WriteByte((byte)0xa);
            i = (int)privateText.Length;

            // Copies the complete private text into an array for encryption; the text writer was
            // flushed and a line feed appended just before.
            byte[] plainBytes = new byte[i];
            privateText.Seek(0, SeekOrigin.Begin);
            privateText.Read(plainBytes, 0, (int)privateText.Length);

            MemoryStream encrypted = new MemoryStream();
            {
                byte cipher;
                // eexec cipher: each plain byte is XORed with bits 8 to 15 of the running key, and
                // the key is then advanced from the cipher byte. Only the low 16 bits of r affect
                // the output, so the wider uint arithmetic gives the same bytes as 16-bit
                // arithmetic would.
                uint r = 55665;
                uint c1 = 52845;
                uint c2 = 22719;
                byte[] nibbles;
                for (int index = 0; index < i; index++)
                {
                    cipher = (byte)(plainBytes[index] ^ (r >> 8));
                    r = (uint)((cipher + r) * c1 + c2);
                    // Binary encryption keeps the raw cipher bytes. Otherwise each byte becomes
                    // two upper-case hex digits, so 0x3C gives '3' and 'C', and a CR LF follows
                    // every 32 input bytes, which makes 64 digits per line.
                    if ((flags & FontFlags.BinaryEncryption) != 0)
                    {
                        encrypted.WriteByte(cipher);
                    }
                    else
                    {
                        nibbles = new byte[] { (byte)(cipher / 16), (byte)(cipher % 16) };
                        for (int j = 0; j < 2; j++)
                        {
                            if (nibbles[j] < 10)
                            {
                                encrypted.WriteByte((byte)(0x30 + nibbles[j]));
                            }
                            else
                            {
                                encrypted.WriteByte((byte)(0x41 + nibbles[j] - 10));
                            }
                        }

                        data = new byte[] { 0xd, 0xa };
                        if (((index + 1) % 32) == 0)
                        {
                            encrypted.Write(data, 0, 2);
                        }
                    }
                }
                i = (int)encrypted.Length;

                // Header for the encrypted segment: type 2 only when flags equal PfbBinary
                // exactly, type 1 otherwise. The encrypted length follows as four little-endian
                // bytes, reusing the first four slots of data.
                if ((flags & FontFlags.Pfb) != 0)
                {
                    data = new byte[] { 0x80, 0x2, 0x0, 0x0, 0x0, 0x0 };
                    if (flags != FontFlags.PfbBinary)
                    {
                        data[1] = 0x1;
                    }
                    stream.Write(data, 0, 2);
                    i = (int)encrypted.Length;
                    for (int k = 0; k < 4; k++)
                    {
                        data[k] = (byte)(i % 256);
                        i = i / 256;
                    }
                    stream.Write(data, 0, 4);
                }
                i = (int)encrypted.Length;
                encrypted.Seek(0, SeekOrigin.Begin);
                encrypted.WriteTo(stream);

                if ((flags & FontFlags.Pfb) != 0)
                {
                    // Header of the trailer segment: type 1 with length 0x214, that is 532 bytes,
                    // which is the eight 65-byte lines plus the 12 bytes written after them.
                    stream.Write(new byte[] { 0x80, 0x1, 0x14, 0x2, 0x0, 0x0 }, 0, 6);
                }

                length2 = (int)stream.Length - length1;//3
                // Trailer line: 64 bytes of 0x30 followed by a carriage return, written eight
                // times below.
                data = new byte[65];
                for (int j = 0; j < 64; j++)
                {
                    data[j] = 0x30;
                }
                data[64] = 0xd;

                for (int j = 0; j < 8; j++)
                {
                    stream.Write(data, 0, 65);
                }
                stream.Write(AsciiHelper.StringToBytes("cleartomark\r\n"), 0, 12);
                if ((flags & FontFlags.Pfb) != 0)
                {
                    // PFB end-of-file marker; it is counted in length3.
                    stream.Write(new byte[] { 0x80, 0x3 }, 0, 2);
                }
                length3 = (int)stream.Length - length1 - length2;
                //4
            }
        }
        /// <summary>
        /// Writes an unencrypted definition: the dictionary stays open after its entries, is ended
        /// with 'currentdict end' and is registered with definefont. It is registered under its own
        /// FontName entry when present, and otherwise under fontName, with an empty name replaced
        /// by 'Temp'.
        /// </summary>
        public void WriteFontDefinition(PsDictionary dictionary, string fontName)
        {
            if (fontName == "") fontName = "Temp";
            WriteDictionary(dictionary, false, false);
            writer.WriteLine("currentdict end");
            if (dictionary.ContainsKey("FontName"))
            {
                writer.WriteLine("dup /FontName get exch definefont pop");
            }
            else
            {
                writer.WriteLine("/" + fontName + " exch definefont pop");
            }
            writer.Flush();
        }
    }
}
