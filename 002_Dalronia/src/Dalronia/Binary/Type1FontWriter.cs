/*
 * Writes PostScript objects and Type 1 font dictionaries as PostScript text. WriteFont writes the
 * three parts of a Type 1 font to the target stream in order: a cleartext header and public
 * dictionary; the Private and CharStrings dictionaries, encrypted byte by byte after a
 * 'currentfile eexec' line; and a trailer of zeros. It reports each part's byte length. Text goes
 * through a StreamWriter, while charstring and subroutine bytes are written straight to the
 * underlying stream, so the writer is flushed before each switch to raw writes.
 */
namespace Dalronia.Binary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    internal class Type1FontWriter
    {
        private Stream stream;
        private StreamWriter writer;
        /// <summary>
        /// Forces '.' as the decimal separator, whatever the current culture, so real numbers are
        /// written the same way everywhere.
        /// </summary>
        private NumberFormatInfo numberFormat = new NumberFormatInfo { NumberDecimalSeparator = "." };

        public Type1FontWriter(Stream stream)
        {
            this.stream = stream;
            // Line ends are a single LF on every platform.
            this.writer = new StreamWriter(stream) {
                NewLine = "\n"
            };
        }

        private void WriteArray(PsArray array)
        {
            if (array.IsExecutable)
            {
                this.writer.Write('{');
            }
            else
            {
                this.writer.Write('[');
            }
            // Arrays of up to six items go on one line, separated by spaces; longer arrays put
            // each item on its own line.
            if (array.Count <= 6)
            {
                this.writer.Write(' ');
                for (int i = 0; i < array.Count; i++)
                {
                    this.WriteObject(array[i]);
                    this.writer.Write(' ');
                }
            }
            else
            {
                this.writer.WriteLine();
                for (int j = 0; j < array.Count; j++)
                {
                    this.WriteObject(array[j]);
                    this.writer.WriteLine();
                }
            }
            if (array.IsExecutable)
            {
                this.writer.Write('}');
            }
            else
            {
                this.writer.Write(']');
            }
        }

        private void WriteDictionaryWithReserve(PsDictionary dictionary, bool keepOnStack, bool writeEnd)
        {
            // Declares the dictionary two entries larger than its contents. WriteFont uses this
            // for both the public and Private dictionaries; the public one's Private and
            // CharStrings entries are stored later by put.
            this.WriteDictionary(dictionary, 2, keepOnStack, writeEnd);
        }

        private void WriteDictionary(PsDictionary dictionary, bool keepOnStack, bool writeEnd)
        {
            this.WriteDictionary(dictionary, 0, keepOnStack, writeEnd);
        }

        /// <summary>
        /// keepOnStack writes 'dict dup begin', so the new dictionary also stays on the operand
        /// stack; writeEnd closes it with 'end'. The Encoding, Subrs and OtherSubrs keys have their
        /// own writers, which emit the whole definition themselves.
        /// </summary>
        private void WriteDictionary(PsDictionary dictionary, int extraEntries, bool keepOnStack, bool writeEnd)
        {
            if (keepOnStack)
            {
                this.writer.WriteLine("{0} dict dup begin", dictionary.Count + extraEntries);
            }
            else
            {
                this.writer.WriteLine("{0} dict begin", dictionary.Count + extraEntries);
            }
            foreach (KeyValuePair<PsName, PsObject> entry in dictionary)
            {
                if (entry.Key.Value == "Encoding")
                {
                    this.WriteEncoding(entry.Value);
                }
                else if (entry.Key.Value == "Subrs")
                {
                    this.WriteSubrs(entry.Value as PsArray);
                }
                else if (entry.Key.Value == "OtherSubrs")
                {
                    this.WriteOtherSubrs(entry.Value as PsArray);
                }
                else
                {
                    this.writer.Write("/{0} ", entry.Key.Value);
                    this.WriteObject(entry.Value);
                    // A nested dictionary ends with the newline after its own 'end', so def
                    // follows without a leading space.
                    if (entry.Value.Type == PsType.Dictionary)
                    {
                        this.writer.WriteLine("def");
                    }
                    else
                    {
                        this.writer.WriteLine(" def");
                    }
                }
            }
            if (writeEnd)
            {
                this.writer.WriteLine("end");
            }
        }

        private void WriteObject(PsObject value)
        {
            switch (value.Type)
            {
                case PsType.Boolean:
                    if ((value as PsBoolean).Value)
                    {
                        this.writer.Write("true");
                    }
                    else
                    {
                        this.writer.Write("false");
                    }
                    break;

                case PsType.Null:
                    this.writer.Write("null");
                    break;

                case PsType.Dictionary:
                    this.WriteDictionary(value as PsDictionary, true, true);
                    break;

                case PsType.Integer:
                case PsType.Real:
                    this.writer.Write((value as PsNumber).Value.ToString(this.numberFormat));
                    break;

                case PsType.Name:
                {
                    PsName name = value as PsName;
                    if (name.IsLiteral)
                    {
                        this.writer.Write('/');
                    }
                    this.writer.Write(name.Value);
                    break;
                }
                case PsType.String:
                {
                    PsString str = value as PsString;
                    if (!str.IsHex)
                    {
                        // Only parentheses are escaped in literal strings. Hex strings write each
                        // byte as two uppercase hex digits.
                        this.writer.Write("({0})", str.Value.Replace("(", @"\(").Replace(")", @"\)"));
                        break;
                    }
                    this.writer.Write('<');
                    byte[] buffer = Utils.ToBytes(str.Value);
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        this.writer.Write(buffer[i].ToString("X2"));
                    }
                    this.writer.Write('>');
                    break;
                }
                case PsType.Array:
                    this.WriteArray(value as PsArray);
                    break;

                case PsType.Stream:
                    throw new Exception("This method doesn't supported");

                case PsType.Comment:
                case PsType.EOF:
                    break;
            }
        }

        private void WriteEncoding(PsObject encoding)
        {
            switch (encoding.Type)
            {
                case PsType.Array:
                {
                    PsArray array = encoding as PsArray;
                    bool isStandard = true;
                    // The array counts as standard when the compared entries match
                    // StandardEncoding name by name, and it is then written as a reference to
                    // StandardEncoding.
                    for (int i = 0; i < 0xff; i++)
                    {
                        if ((array[i] as PsName).Value != StandardEncodings.Standard[i])
                        {
                            isStandard = false;
                            break;
                        }
                    }
                    if (isStandard)
                    {
                        this.writer.WriteLine("/Encoding StandardEncoding def");
                    }
                    else
                    {
                        // A custom encoding starts as 256 .notdef entries, and only other names
                        // get an explicit put, such as 'dup 65 /A put' for index 65.
                        this.writer.WriteLine("/Encoding 256 array");
                        this.writer.WriteLine("0 1 255 {1 index exch /.notdef put} for");
                        for (int j = 0; j < array.Count; j++)
                        {
                            string text;
                            if ((text = (array[j] as PsName).Value) != ".notdef")
                            {
                                this.writer.WriteLine("dup {0} /{1} put", j, text);
                            }
                        }
                        this.writer.WriteLine("readonly def");
                    }
                    break;
                }
                case PsType.Name:
                    this.writer.WriteLine("/Encoding " + (encoding as PsName).Value + " def");
                    break;
            }
        }

        private void WriteSubrs(PsArray subrs)
        {
            this.writer.WriteLine("/Subrs {0} array", subrs.Count);
            // Flush before the raw writes below, or the '/Subrs N array' line would still be
            // buffered and would land after the binary data.
            this.writer.Flush();
            byte[] buffer = new byte[] { 0x20, 0x7c, 13, 10 };
            for (int i = 0; i < subrs.Count; i++)
            {
                byte[] buffer2 = Utils.ToBytes((subrs[i] as PsString).Value);
                // Each entry is 'dup index length -| ', then exactly that many raw bytes, then the
                // fixed terminator bytes. The length is the byte count of the converted string.
                byte[] buffer3 = Utils.ToBytes(string.Format("dup {0} {1} -| ", i, buffer2.Length));
                this.stream.Write(buffer3, 0, buffer3.Length);
                this.stream.Write(buffer2, 0, buffer2.Length);
                this.stream.Write(buffer, 0, buffer.Length);
            }
            // |- is the same name the lexer produces for ND.
            this.writer.WriteLine("|-");
        }

        private void WriteOtherSubrs(PsArray otherSubrs)
        {
            this.writer.WriteLine("/OtherSubrs [");
            for (int i = 0; i < otherSubrs.Count; i++)
            {
                this.WriteObject(otherSubrs[i]);
                this.writer.WriteLine();
            }
            this.writer.WriteLine("] |-");
        }

        /// <summary>
        /// Same layout as WriteSubrs, but keyed by glyph name, inside a 'dict dup begin' block
        /// sized exactly to the entries and ending with 'end'.
        /// </summary>
        private void WriteCharStrings(PsDictionary charStrings)
        {
            this.writer.WriteLine("{0} dict dup begin", charStrings.Count);
            this.writer.Flush();
            byte[] buffer = new byte[] { 0x20, 0x7c, 0x2d, 13, 10 };
            foreach (KeyValuePair<PsName, PsObject> entry in charStrings)
            {
                byte[] buffer2 = Utils.ToBytes((entry.Value as PsString).Value);
                byte[] buffer3 = Utils.ToBytes(string.Format("/{0} {1} -| ", entry.Key.Value, buffer2.Length));
                this.stream.Write(buffer3, 0, buffer3.Length);
                this.stream.Write(buffer2, 0, buffer2.Length);
                this.stream.Write(buffer, 0, buffer.Length);
            }
            this.writer.WriteLine("end");
        }

        /// <summary>
        /// Maps 0–15 to the ASCII characters '0'–'9' and 'A'–'F'; for example, 11 gives 0x41 + 1,
        /// which is 'B'.
        /// </summary>
        private byte HexDigit(int value)
        {
            if (value < 10)
            {
                return (byte) (0x30 + value);
            }
            return (byte) (0x41 + (value - 10));
        }

        public void WriteFontComments(Type1FontHeader header)
        {
            foreach (string str in header.Comments)
            {
                this.writer.WriteLine("%" + str);
            }
            this.writer.Flush();
        }

        public void WriteFontDefinition(PsDictionary dictionary, string fontName)
        {
            // An empty or null name falls back to 'Temp', which is used only when the dictionary
            // has no FontName entry.
            if (string.IsNullOrEmpty(fontName))
            {
                fontName = "Temp";
            }
            this.WriteDictionary(dictionary, false, false);
            // 'currentdict end' leaves the font dictionary on the operand stack for definefont.
            this.writer.WriteLine("currentdict end");
            if (dictionary.ContainsKey("FontName"))
            {
                this.writer.WriteLine("dup /FontName get exch definefont pop");
            }
            else
            {
                this.writer.WriteLine("/" + fontName + " exch definefont pop");
            }
            this.writer.Flush();
        }

        public void WriteFont(Type1Font font, FontFormat format, ref int length1, ref int length2, ref int length3)
        {
            PsDictionary fontDictionary = font.FontDictionary;
            PsDictionary publicEntries = new PsDictionary();
            PsDictionary privateDictionary = null;
            PsDictionary charStrings = null;
            // Private and CharStrings are pulled out for the encrypted part; every other entry
            // stays in the cleartext dictionary.
            foreach (KeyValuePair<PsName, PsObject> entry in fontDictionary)
            {
                if (entry.Key.Value == "Private")
                {
                    privateDictionary = entry.Value as PsDictionary;
                }
                else if (entry.Key.Value == "CharStrings")
                {
                    charStrings = entry.Value as PsDictionary;
                }
                else
                {
                    publicEntries.Add(entry.Key, entry.Value);
                }
            }
            MemoryStream stream = new MemoryStream();
            Type1FontWriter headerWriter = new Type1FontWriter(stream);
            PsObject version = font.GetValue("version");
            if (version != null)
            {
                headerWriter.writer.WriteLine("%!PS-AdobeFont-1.0: {0} {1}", font.GetValue("FullName"), version);
            }
            else
            {
                headerWriter.writer.WriteLine("%!PS-AdobeFont-1.0: {0}", font.GetValue("FullName"));
            }
            // The cleartext part is built in a separate memory stream and copied over. It ends
            // with 'currentfile eexec', so what follows is read as encrypted data.
            headerWriter.WriteDictionaryWithReserve(publicEntries, false, false);
            headerWriter.writer.WriteLine("currentdict end");
            headerWriter.writer.WriteLine("currentfile eexec");
            headerWriter.writer.Flush();
            stream.Seek(0L, SeekOrigin.Begin);
            stream.WriteTo(this.stream);
            // length1 is the stream's total length at this point, so it equals the cleartext size
            // only when the target stream starts empty; length2 and length3 are derived from it.
            length1 = (int) this.stream.Length;
            MemoryStream stream2 = new MemoryStream();
            Type1FontWriter privateWriter = new Type1FontWriter(stream2);
            // Four bytes are placed before the Private-dictionary text and encrypted with it, so
            // the text itself starts at the fifth encrypted byte.
            stream2.Write(new byte[] { 0xee, 0x35, 0x13, 0xd1 }, 0, 4);
            // With the font dictionary on the stack, 'dup /Private' plus the Private dictionary,
            // then '2 index /CharStrings' plus the CharStrings dictionary, are arranged so that
            // 'readonly put' stores CharStrings in the font and 'noaccess put' stores Private.
            // This leaves the font on the stack for definefont.
            privateWriter.writer.Write("dup /Private ");
            privateWriter.WriteDictionaryWithReserve(privateDictionary, true, false);
            privateWriter.writer.Write("2 index /CharStrings ");
            privateWriter.WriteCharStrings(charStrings);
            privateWriter.writer.WriteLine("end");
            privateWriter.writer.WriteLine("readonly put");
            privateWriter.writer.WriteLine("noaccess put");
            privateWriter.writer.WriteLine("dup /FontName get exch definefont pop");
            privateWriter.writer.WriteLine("mark currentfile closefile");
            privateWriter.writer.Flush();
            byte[] buffer = new byte[stream2.Length];
            stream2.Seek(0L, SeekOrigin.Begin);
            stream2.Read(buffer, 0, buffer.Length);
            MemoryStream stream3 = new MemoryStream();
            ushort key = 0xd9d9;
            ushort multiplier = 0xce6d;
            ushort increment = 0x58bf;
            for (int i = 0; i < buffer.Length; i++)
            {
                // Each plaintext byte is XORed with the key's high byte. The key then becomes
                // (cipher + key) * multiplier + increment, truncated to 16 bits by the ushort
                // cast, so each output byte depends on every earlier one.
                byte cipher = (byte) (buffer[i] ^ (key >> 8));
                key = (ushort) ((cipher + key) * multiplier + increment);
                // The hex form writes two uppercase hex digits per byte and a newline after every
                // 32 input bytes, which gives 64 digits per line.
                if (format == FontFormat.Hex)
                {
                    stream3.WriteByte(this.HexDigit(cipher / 0x10));
                    stream3.WriteByte(this.HexDigit(cipher % 0x10));
                    if (((i + 1) % 0x20) == 0)
                    {
                        stream3.WriteByte(10);
                    }
                }
                else
                {
                    stream3.WriteByte(cipher);
                }
            }
            stream3.Seek(0L, SeekOrigin.Begin);
            stream3.WriteTo(this.stream);
            length2 = ((int) this.stream.Length) - length1;
            // The trailer is eight lines of zeros followed by cleartomark; length3 counts these
            // lines, including their newlines.
            for (int j = 0; j < 8; j++)
            {
                this.writer.WriteLine("0000000000000000000000000000000000000000000000000000000000000000");
            }
            this.writer.WriteLine("cleartomark");
            this.writer.Flush();
            length3 = (((int) this.stream.Length) - length1) - length2;
        }
    }
}
