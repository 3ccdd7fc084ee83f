/*
 * Fills a CharacterData array, indexed by code point, from Unicode property data. ReadTable parses
 * a buffered stream of records: each record is a run of hex digits split into fields, optionally
 * followed by a colon and a list of code point ranges that all receive that record. LoadTables
 * instead walks the assembly's embedded resources and picks a loader by the end of each name. Most
 * loaders parse semicolon-separated lines through ReadLine and map the tag through a TagTable to a
 * number. The loaders write disjoint CharacterData fields, so the order of resources does not
 * change the result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using Dalronia.Collections;

namespace Dalronia.Text {
    /// <summary>
    /// The instance state below serves only ReadTable and its helpers; the static loaders read
    /// their streams directly and share none of it.
    /// </summary>
    internal class UnicodeTableReader
{
    private const int BufferSize = 4096;
    protected Stream Input;
    protected int ChunkSize;
    /// <summary>
    /// Position is the next unread byte in Buffer and FilledLength the count of valid bytes from
    /// the last Read; Position reaching FilledLength is what triggers a refill.
    /// </summary>
    protected int Position;
    protected int FilledLength;
    protected byte[] Buffer;
    
    /// <summary>
    /// Reading this can refill the buffer as a side effect, so every read of Current is preceded by
    /// an EOF check; it is true only when the stream yields no more bytes.
    /// </summary>
    private bool EOF {
        get {
            return Position >= FilledLength && !FillBuffer();
        }
    }
    
    /// <summary>
    /// No bounds check: valid only right after EOF returned false, which leaves Position inside the
    /// filled part.
    /// </summary>
    private byte Current {
        get {
            return Buffer[Position];
        }
    }
    
    /// <summary>
    /// Accepts one hex value, first..last or first-last: 0041..005A gives first 65 and last 90, and
    /// 00C0 alone gives 192 for both. A single dot throws, as does a last below first. If no hex
    /// digit follows the whitespace, first and last keep their earlier values.
    /// </summary>
    private void ReadRange(ref int first, ref int last) {
        this.SkipWhitespace();
        if ((this.EOF == false) && Utils.IsHexDigit(this.Current)) {
            first = 0;
            for (; (this.EOF == false) && Utils.IsHexDigit(this.Current); ) {
                first = ((first << 4) 
                            | Utils.HexDigitValue(this.Current));
                this.Position = (this.Position 
                            + 1);
            }
            // 46 and 45 are the ASCII codes for a dot and a hyphen.
            if ((this.EOF == false) && (this.Current == 46)) {
                this.Position = (this.Position + 1);
                if ((this.EOF == false) && (this.Current == 46)) {
                    this.Position = (this.Position + 1);
                }
                else {
                    throw new Exception("Unicode : Invalid point");
                }
            }
            else if ((this.EOF == false) && (this.Current == 45)) {
                this.Position = (this.Position + 1);
            }
            else {
                last = first;
                return;
            }
            last = 0;
            for (; (this.EOF == false) && Utils.IsHexDigit(this.Current); ) {
                last = ((last << 4) 
                            | Utils.HexDigitValue(this.Current));
                this.Position = (this.Position 
                            + 1);
            }
            if (last < first) {
                throw new Exception("Unicode : Invalid unicode range");
            }
        }
    }
    
    /// <summary>
    /// Each byte is cast to char for the whitespace test, and the loop stops at the first other
    /// byte or at end of stream.
    /// </summary>
    private void SkipWhitespace() {

        for (; ((this.Position < this.FilledLength)
                    || this.FillBuffer()); ) {
            if ((char.IsWhiteSpace(((char)(this.Buffer[this.Position]))) == false)) {
                break;
            }
            this.Position = (this.Position + 1);
        }
    }
    
    /// <summary>
    /// Reads only when every buffered byte has been used, then resets Position to 0; a Read of 0
    /// bytes reports end of stream. With bytes still pending it returns false without reading, so
    /// callers compare Position with FilledLength first.
    /// </summary>
    private bool FillBuffer() {
        if ((this.Position >= this.FilledLength)) {
            this.FilledLength = this.Input.Read(this.Buffer, 0, this.ChunkSize);
            this.Position = 0;
            return (this.FilledLength > 0);
        }
        return false;
    }
    
    /// <summary>
    /// Resetting FilledLength and Position to 0 makes the first EOF check load the buffer from the
    /// new stream. Each record reads, in order, 3, 2, 2, 2, 2 and 1 hex digits, then four signed
    /// values of one sign digit and four magnitude digits, then 2 more digits, and last an optional
    /// colon with ranges.
    /// </summary>
    public void ReadTable(Stream input, ref CharacterData[] table) {
        this.Input = input;
        this.ChunkSize = BufferSize;
        this.FilledLength = 0;
        this.Position = 0;
        System.Int32 first = 0;
        System.Int32 last = 0;
        CharacterData data;
        for (; (this.EOF == false); ) {
            data = new CharacterData();
            data.Group = ((GlyphCode)(this.ReadBits(3)));
            data.Direction = ((byte)(this.ReadBits(2)));
            data.GeneralCategory = ((byte)(this.ReadBits(2)));
            data.Combining = ((byte)(this.ReadBits(2)));
            data.Mirrored = ((byte)(this.ReadBits(2)));
            data.Decomposition = ((byte)(this.ReadBits(1)));
            // A sign digit of 0 keeps the next four digits positive, and any other digit negates
            // them: 1 followed by 0012 gives -18.
            if ((this.ReadBits(1) == 0)) {
                data.NumericValue = ((short)(this.ReadBits(4)));
            }
            else {
                data.NumericValue = ((short)(-(this.ReadBits(4))));
            }
            if ((this.ReadBits(1) == 0)) {
                data.LowerOffset = ((short)(this.ReadBits(4)));
            }
            else {
                data.LowerOffset = ((short)(-(this.ReadBits(4))));
            }
            if ((this.ReadBits(1) == 0)) {
                data.UpperOffset = ((short)(this.ReadBits(4)));
            }
            else {
                data.UpperOffset = ((short)(-(this.ReadBits(4))));
            }
            if ((this.ReadBits(1) == 0)) {
                data.TitleOffset = ((short)(this.ReadBits(4)));
            }
            else {
                data.TitleOffset = ((short)(-(this.ReadBits(4))));
            }
            data.CharSet = ((byte)(this.ReadBits(2)));
            // 58, 13 and 59 are the ASCII colon, carriage return and semicolon. A record without
            // the colon is parsed but stored nowhere.
            if ((this.EOF == false) && (this.Current == 58)) {
                this.Position = (this.Position + 1);
                this.SkipWhitespace();
                for (; ((this.EOF || (this.Current
                                == 13)) 
                            == false); ) {
                    this.ReadRange(ref first, ref last);
                    if ((this.EOF == false) && (this.Current == 59)) {
                        this.Position = (this.Position + 1);
                    }
                    // Every code point from first through last, inclusive, gets this record, so
                    // table must be long enough to hold last.
                    for (System.Int32 codePoint = first; (codePoint <= last); codePoint = (codePoint + 1)) {
                        table[codePoint] = data;
                    }
                }
            }
            // This skips the byte that ended the record, which is the carriage return or whatever
            // followed the fields, and a line feed after it.
            this.Position = (this.Position + 1);
            if ((this.EOF == false) && (this.Current == 10)) {
                this.Position = (this.Position + 1);
            }
        }
    }
    
    /// <summary>
    /// count is a number of hex digit characters, each adding four bits: ReadBits(2) on 1F gives
    /// 0x1F = 31. It stops early at end of stream and returns what it has so far.
    /// </summary>
    protected int ReadBits(int count) {
        int result = 0;
        for (System.Int32 i = 0; ((i < count) 
                    && (this.EOF == false)); i = (i + 1)) {
            result = ((result << 4) | Utils.HexDigitValue(this.Current));
            this.Position = (this.Position + 1);
        }
        return result;
    }

    /// <summary>
    /// Leaves Input null; ReadTable supplies the stream.
    /// </summary>
    public UnicodeTableReader()
        : this(null)
    {
    }
        
    /// <summary>
    /// Allocates the 4096-byte buffer that ReadTable depends on.
    /// </summary>
    public UnicodeTableReader(Stream input)
    {
        this.Input = input;
        this.ChunkSize = BufferSize;
        this.Position = BufferSize;
        this.Buffer = new System.Byte[BufferSize];
    }
        
    /// <summary>
    /// Matches on the end of each resource name, so any prefix on the name is ignored. A resource
    /// that matches none of the nine endings is passed over, and each one that matches is opened,
    /// loaded and disposed in turn.
    /// </summary>
    public static void LoadTables(CharacterData[] table) {
        System.String resourceName;
        foreach (var name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
        {
            resourceName = name;
            if (resourceName.EndsWith("LineBreak.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadLineBreak(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("GraphemeBreakProperty.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadGraphemeBreak(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("WordBreakProperty.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadWordBreak(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("Scripts.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadScripts(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("DerivedBidiClass.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadBidiClass(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("DerivedEastAsianWidth.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadEastAsianWidth(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("BidiMirroring.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadMirroring(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("UnicodeData.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadUnicodeData(stream, table);
                }
                continue;
            }
            if (resourceName.EndsWith("Blocks.txt"))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    LoadBlocks(stream, table);
                }
                continue;
            }
        }
    }

    /// <summary>
    /// NumericValue gets the code point minus its pair, so the pair is recovered as code point
    /// minus NumericValue: 40 paired with 41 stores -1, and 40 - (-1) = 41.
    /// </summary>
    private static void LoadMirroring(Stream stream, CharacterData[] table) {
        System.Int32 codePoint;
        System.Int16 offset;
        for (;
                (UnicodeTableReader.ReadMirrorLine(out codePoint, out offset, stream) == true);
                ) {
            table[codePoint].NumericValue = offset;
        }
        stream.Close();
    }

    /// <summary>
    /// Blocks get the ordinals 1, 2, 3 and so on in file order, stored in CharSet; code points in
    /// no block keep their earlier CharSet. Lines that are empty or do not start with a hex digit
    /// are skipped.
    /// </summary>
    private static void LoadBlocks(Stream stream, CharacterData[] table) {
        StreamReader reader = new StreamReader(stream);
        System.Byte block = 1;
        System.String line;
        System.Int32 first;
        System.Int32 last;
        System.Int32 separator;
        while ((reader.EndOfStream == false)) {
            line = reader.ReadLine();
            if ((line.Length == 0) || (Utils.HexDigitValue(line[0]) < 0)) {
                continue;
            }
            // Last is read as the same number of digits as first, starting two characters past the
            // first dot: for 0000..007F the separator is 4, first is 0, Substring(6, 4) is 007F,
            // and last is 127.
            separator = line.IndexOf('.');
            first = UnicodeTableReader.ParseHex(line, separator);
            line = line.Substring((separator + 2), separator);
            last = UnicodeTableReader.ParseHex(line, separator);
            for (System.Int32 i = first; (i <= last); i = (i + 1)) {
                table[i].CharSet = block;
            }
            block = ((System.Byte)((block + 1)));
        }
    }

    /// <summary>
    /// Word break codes are stored in Combining; a code point covered by several lines keeps the
    /// code from the last of them.
    /// </summary>
    private static void LoadWordBreak(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(8, false);
        tags.Register("ALetter", 2);
        tags.Register("Any", 0);
        tags.Register("ExtendNumLet", 6);
        tags.Register("Format", 10);
        tags.Register("Katakana", 1);
        tags.Register("MidLetter", 3);
        tags.Register("MidNum", 4);
        tags.Register("Numeric", 5);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].Combining = ((System.Byte)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    /// <summary>
    /// A line's code point is every character before its first semicolon. The three fields after
    /// the twelfth semicolon are read as hex mappings and turned into offsets from the code point:
    /// the first goes into LowerOffset, the second into UpperOffset and the rest of the line into
    /// TitleOffset. An empty field gives 0, except an empty last field, which copies LowerOffset.
    /// </summary>
    private static void LoadUnicodeData(Stream stream, CharacterData[] table) {
        System.String line;
        System.Int32 separator;
        System.Int32 codePoint;
        StreamReader reader = new StreamReader(stream);
        
        for (; 
        (reader.EndOfStream == false); ) {
            line = reader.ReadLine();
            separator = line.IndexOf(';');
            codePoint = UnicodeTableReader.ParseHex(line, separator);
            System.Int32 fieldCount = 0;
            System.Int32 position = 0;
            for (; (position < line.Length); ) {
                if (line[position] == ';')
                    fieldCount++;

                // Breaking here leaves position on the twelfth semicolon, so the increment after
                // the loop lands on the first character of the next field.
                if (fieldCount == 12)
                    break;
                position++;
            }
            position++;
            System.String tail = tail = line.Substring(position);
            System.Int32 firstEnd = tail.IndexOf(';');
            System.String value = tail.Substring(0, firstEnd);
            if ((System.String.IsNullOrEmpty(value) == true)) {
                table[codePoint].LowerOffset = ((System.Int16)(0));
            }
            else {
                // ParseHex reads exactly four digits, and the offset is that value minus the code
                // point: a field of 0061 on code point 0041 stores 97 - 65 = 32.
                table[codePoint].LowerOffset = ((System.Int16)((UnicodeTableReader.ParseHex(value, 4) - codePoint)));
            }
            System.Int32 secondEnd = tail.IndexOf(';', (firstEnd + 1));
            value = tail.Substring((firstEnd + 1), (secondEnd - firstEnd - 1));
            if ((System.String.IsNullOrEmpty(value) == true)) {
                table[codePoint].UpperOffset = ((System.Int16)(0));
            }
            else {
                table[codePoint].UpperOffset = ((System.Int16)((UnicodeTableReader.ParseHex(value, 4) - codePoint)));
            }
            value = tail.Substring((secondEnd + 1));
            System.Int32 titleOffset;
            if ((System.String.IsNullOrEmpty(value) == false)) {
                titleOffset = (UnicodeTableReader.ParseHex(value, 4) - codePoint);
            }
            else {
                titleOffset = ((System.Int32)(table[codePoint].LowerOffset));
            }
            table[codePoint].TitleOffset = ((System.Int16)(titleOffset));
        }
        reader.Close();
    }

    /// <summary>
    /// Reads exactly count characters from the start of text, without checking that they are hex.
    /// The multiply in the body runs before the add in the iterator, so 0041 with count 4 goes 0,
    /// 0, 4, 65.
    /// </summary>
    private static int ParseHex(string text, int count) {
        System.Int32 result = 0;
        
        for (System.Int32 i = 0; (i < count); result = (result 
                        + Utils.HexDigitValue(((System.Int32)(text[i])))), i++) {
            result = (result * 16);
        }
        return result;
    }
    
    /// <summary>
    /// Grapheme break codes are stored in Mirrored.
    /// </summary>
    private static void LoadGraphemeBreak(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(10, false);
        tags.Register("Any", 0);
        tags.Register("Control", 2);
        tags.Register("CR", 9);
        tags.Register("Extend", 3);
        tags.Register("L", 4);
        tags.Register("LF", 1);
        tags.Register("LV", 7);
        tags.Register("LVT", 8);
        tags.Register("V", 5);
        tags.Register("T", 6);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].Mirrored = ((System.Byte)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    /// <summary>
    /// The 36 registered tags take the codes 0 to 35, one each, and the code is stored in
    /// GeneralCategory.
    /// </summary>
    private static void LoadLineBreak(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(0x24, false);
        tags.Register("AI", 0x22);
        tags.Register("AL", 0x1b);
        tags.Register("B2", 0x23);
        tags.Register("BA", 0x20);
        tags.Register("BB", 0x1f);
        tags.Register("BK", 0x10);
        tags.Register("CB", 6);
        tags.Register("CL", 0x12);
        tags.Register("CM", 3);
        tags.Register("CR", 1);
        tags.Register("EX", 0x15);
        tags.Register("GL", 5);
        tags.Register("H2", 14);
        tags.Register("H3", 15);
        tags.Register("HY", 0x1e);
        tags.Register("ID", 0x1c);
        tags.Register("IN", 0x1d);
        tags.Register("IS", 0x17);
        tags.Register("JL", 11);
        tags.Register("JT", 13);
        tags.Register("JV", 12);
        tags.Register("LF", 2);
        tags.Register("NL", 9);
        tags.Register("NS", 20);
        tags.Register("NU", 0x1a);
        tags.Register("OP", 0x11);
        tags.Register("PO", 0x19);
        tags.Register("PR", 0x18);
        tags.Register("QU", 0x13);
        tags.Register("SA", 0x21);
        tags.Register("SG", 4);
        tags.Register("SP", 7);
        tags.Register("SY", 0x16);
        tags.Register("WJ", 10);
        tags.Register("XX", 0);
        tags.Register("ZW", 8);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].GeneralCategory = ((System.Byte)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    private static void LoadScripts(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(0x43, false);
        tags.Register("Arabic", 160);
        tags.Register("Armenian", 230);
        tags.Register("Balinese", 360);
        tags.Register("Bengali", 325);
        tags.Register("Bopomofo", 285);
        tags.Register("Braille", 570);
        tags.Register("Buginese", 367);
        tags.Register("Buhid", 372);
        tags.Register("Canadian_Aboriginal", 440);
        tags.Register("Cherokee", 445);
        tags.Register("Common", 998);
        tags.Register("Coptic", 204);
        tags.Register("Cuneiform", 20);
        tags.Register("Cypriot", 403);
        tags.Register("Cyrillic", 220);
        tags.Register("Deseret", 250);
        tags.Register("Devanagari", 315);
        tags.Register("Ethiopic", 430);
        tags.Register("Georgian", 240);
        tags.Register("Glagolitic", 225);
        tags.Register("Gothic", 206);
        tags.Register("Greek", 200);
        tags.Register("Gujarati", 320);
        tags.Register("Gurmukhi", 310);
        tags.Register("Han", 500);
        tags.Register("Hangul", 286);
        tags.Register("Hanunoo", 371);
        tags.Register("Hebrew", 125);
        tags.Register("Hiragana", 410);
        tags.Register("Inherited", 908);
        tags.Register("Kannada", 345);
        tags.Register("Katakana", 411);
        tags.Register("Kharoshthi", 305);
        tags.Register("Khmer", 355);
        tags.Register("Lao", 356);
        tags.Register("Latin", 215);
        tags.Register("Limbu", 336);
        tags.Register("Linear_B", 401);
        tags.Register("Malayalam", 347);
        tags.Register("Mongolian", 145);
        tags.Register("Myanmar", 350);
        tags.Register("New_Tai_Lue", 354);
        tags.Register("Nko", 165);
        tags.Register("Ogham", 212);
        tags.Register("Old_Italic", 210);
        tags.Register("Old_Persian", 30);
        tags.Register("Oriya", 327);
        tags.Register("Osmanya", 260);
        tags.Register("Phags_Pa", 331);
        tags.Register("Phoenician", 115);
        tags.Register("Runic", 211);
        tags.Register("Shavian", 281);
        tags.Register("Sinhala", 348);
        tags.Register("Syloti_Nagri", 316);
        tags.Register("Syriac", 135);
        tags.Register("Tagalog", 370);
        tags.Register("Tagbanwa", 373);
        tags.Register("Tai_Le", 353);
        tags.Register("Tamil", 346);
        tags.Register("Telugu", 340);
        tags.Register("Thaana", 170);
        tags.Register("Thai", 352);
        tags.Register("Tibetan", 330);
        tags.Register("Tifinagh", 120);
        tags.Register("Ugaritic", 40);
        tags.Register("Yi", 460);
        tags.Register("Zzzz", 999);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].Group = ((GlyphCode)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    /// <summary>
    /// Width classes are stored in Decomposition as the codes 0 to 5, one per registered tag.
    /// </summary>
    private static void LoadEastAsianWidth(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(6, false);
        tags.Register("A", 1);
        tags.Register("F", 4);
        tags.Register("H", 2);
        tags.Register("N", 0);
        tags.Register("Na", 5);
        tags.Register("W", 3);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].Decomposition = ((System.Byte)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    /// <summary>
    /// Bidi classes are stored in Direction as the codes 0 to 18, one per registered tag.
    /// </summary>
    private static void LoadBidiClass(Stream stream, CharacterData[] table) {
        System.Int32 first;
        System.Int32 last;
        Tag tag;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        TagTable tags = new TagTable(0x13, false);
        tags.Register("AL", 4);
        tags.Register("AN", 11);
        tags.Register("B", 15);
        tags.Register("BN", 14);
        tags.Register("CS", 12);
        tags.Register("EN", 8);
        tags.Register("ES", 9);
        tags.Register("ET", 10);
        tags.Register("L", 0);
        tags.Register("LRE", 1);
        tags.Register("LRO", 2);
        tags.Register("NSM", 13);
        tags.Register("ON", 0x12);
        tags.Register("PDF", 7);
        tags.Register("R", 3);
        tags.Register("RLE", 5);
        tags.Register("RLO", 6);
        tags.Register("S", 0x10);
        tags.Register("WS", 0x11);
        
        for (; 
        UnicodeTableReader.ReadLine(out first, out last, stream, out tag, tags, builder) == true; ) {
            for (System.Int32 i = first; i <= last; i++) {
            table[i].Direction = ((System.Byte)((System.Int32)tag.Code));
            }
        }
        stream.Close();
    }

    /// <summary>
    /// current comes in holding a byte already read and leaves holding the first byte that is not a
    /// hex digit, which the caller then inspects: 0041; with current on the first 0 returns 65 and
    /// leaves current on the semicolon.
    /// </summary>
    private static int ReadHexNumber(Stream stream, ref int current) {
        System.Int32 result = 0;            
        for (;
                (true == true);) {
            System.Int32 digit = Utils.HexDigitValue(current);
            if ((digit < 0)) {
                break;
            }
            result = (((16 * result) 
                            + digit));
            current = stream.ReadByte();
        }
        return result;
    }

    /// <summary>
    /// Reads up to and including the next line feed (10), or to end of stream. current is passed by
    /// value, so the caller's variable is not updated, and a current that is already 10 reads
    /// nothing more.
    /// </summary>
    private static void SkipLine(Stream stream, int current) {
        for (; (current != 10) && (current >= 0);) {
            current = stream.ReadByte();
        }
    }

    /// <summary>
    /// Returns false only when the stream ends before a line starting with a hex digit is found.
    /// After the first number it throws away one byte, takes the next as the start of the second
    /// number, and returns the first number minus the second as offset.
    /// </summary>
    private static bool ReadMirrorLine(out int codePoint, out short offset, Stream stream) {
        codePoint = 0;
        offset = 0;
        System.Int32 c;
        for (;!((c = stream.ReadByte()) < 0);) {
            if (Utils.HexDigitValue(c) < 0)
            {
                SkipLine(stream, c);
                continue;
            }
            codePoint = ReadHexNumber(stream, ref c);
            stream.ReadByte();
            c = stream.ReadByte();
            offset = (short)ReadHexNumber(stream, ref c);
            offset = (short)(codePoint - offset);
            SkipLine(stream, c);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads one data line: first, an optional ..last, any bytes up to a semicolon, spaces, then a
    /// tag that must end at a space byte, and the rest of the line is skipped. Lines that do not
    /// begin with a hex digit, such as comments and blank lines, are skipped first. builder is
    /// cleared on each call so it can be reused.
    /// </summary>
    private static bool ReadLine(out int first, out int last, Stream stream, out Tag tag, TagTable tags, System.Text.StringBuilder builder) {
        builder.Length = 0;
        first = last = 0;
        tag = null;
        int c;
        while ((c = stream.ReadByte()) >= 0)
        {
            if ((Utils.HexDigitValue(c) < 0))
            {
                SkipLine(stream, c);
                continue;
            }
            first = ReadHexNumber(stream, ref c);
            // After a dot, one more byte (the second dot) is thrown away before last is read.
            if ((c == 46))
            {
                stream.ReadByte();
                c = stream.ReadByte();
                last = ReadHexNumber(stream, ref c);
            }
            else
            {
                last = first;
            }
            // Skips every byte, including spaces after the number, up to the semicolon (59).
            for (; (c != 59);)
            {
                c = stream.ReadByte();
            }
            do
            {
                c = stream.ReadByte();
            } while ((c == 32));
            // The tag is every byte after the leading spaces up to the next space, each byte taken
            // as one char.
            do
            {
                builder.Append(((char)(c)));
                c = stream.ReadByte();
            } while ((c != 32));
            tag = tags.Intern(builder.ToString());
            SkipLine(stream, c);
            return true;
        }
        return false;
    }
}
}
