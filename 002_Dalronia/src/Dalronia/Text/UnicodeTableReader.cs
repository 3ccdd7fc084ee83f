/*
 * Fills a caller-supplied table of per-character Unicode properties, indexed by code point, either
 * from a compact hex-encoded table or from embedded Unicode data files. ReadTable parses the
 * compact form through a buffered byte reader (FillBuffer, EOF, Current) and stores one decoded
 * CharacterInfo at every code point of the ranges listed after each record. LoadResources instead
 * scans the assembly's embedded resources and passes each recognised file to a loader that fills
 * its own fields of the shared table. ReadLine and ReadMirroringLine parse individual lines for
 * those loaders. No index is range-checked, so the table must cover every code point the data
 * names.
 */
namespace Dalronia.Text {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using Dalronia.Collections;

    internal class CharacterInfoReader {
        
        /// <summary>
        /// Buffer capacity, and also the byte count requested on each refill.
        /// </summary>
        private const int BufferSize   = 4096;

        protected byte[] Buffer;
        protected int    ChunkSize;
        /// <summary>
        /// Number of valid bytes in Buffer after the last read. When Position reaches or passes
        /// this count, the buffer must be refilled.
        /// </summary>
        protected int    BytesInBuffer;
        protected int    Position;
        protected Stream Input;

        public CharacterInfoReader(): this(null) {
        }

        public CharacterInfoReader(Stream stream) {
            this.Input   = stream;
            this.ChunkSize = BufferSize;
            // Starting Position at the buffer size with no bytes loaded makes the first EOF check
            // trigger a read.
            this.Position  = BufferSize;
            this.Buffer  = new byte[BufferSize];
        }

        /// <summary>
        /// Refills from Input once the buffer is used up, and reports end only when a read returns
        /// no bytes. Reading this property can therefore replace Buffer's contents and reset
        /// Position to zero.
        /// </summary>
        private bool EOF {
            get {
                return (this.Position >= this.BytesInBuffer && !this.FillBuffer());
            }
        }

        /// <summary>
        /// Not bounds-checked; every caller tests EOF first, and that test guarantees a loaded byte
        /// at Position.
        /// </summary>
        private byte Current {
            get {
                return this.Buffer[this.Position];
            }
        }

        /// <summary>
        /// Parses one range token: a hex start code, optionally followed by '..' or '-' and a hex
        /// end code. A lone start code gives a one-code range. For example, "0041..005A" gives
        /// 65..90, "00C0-00C3" gives 192..195 and "20AC" gives 8364..8364. If no hex digit is at
        /// the current position, both refs keep the values they came in with.
        /// </summary>
        private void ReadRange(ref int startCode, ref int endCode) {
            SkipWhitespace();
            if (!EOF && Utils.IsHexDigit(Current)) {
                startCode = 0;
                while (!EOF && Utils.IsHexDigit(Current)) {
                    startCode = (startCode << 4) | Utils.HexDigitValue(Current);
                    this.Position++;
                }
                if (!EOF && Current == (byte)'.') {
                    this.Position++;
                    if (!EOF && Current == (byte)'.') {
                        this.Position++;
                        endCode = 0;
                        while (!EOF && Utils.IsHexDigit(Current)) {
                            endCode = (endCode << 4) | Utils.HexDigitValue(Current);
                            this.Position++;
                        }
                        // An end below the start is an error; an end equal to the start gives a
                        // single code.
                        if(endCode < startCode) {
                            throw new Exception("Unicode : Invalid unicode range");
                        }
                    } else {
                        // A single '.' that is not followed by a second '.' is rejected.
                        throw new Exception("Unicode : Invalid point");
                    }
                } else if (!EOF && Current == (byte)'-') {
                    this.Position++;
                    endCode = 0;
                    while (!EOF && Utils.IsHexDigit(Current)) {
                        endCode = (endCode << 4) | Utils.HexDigitValue(Current);
                        this.Position++;
                    }
                    if(endCode < startCode) {
                        throw new Exception("Unicode : Invalid unicode range");
                    }
                } else {
                    endCode = startCode;
                }
            }
        }

        /// <summary>
        /// Stops at the first byte that is not whitespace, or at end of input, refilling the buffer
        /// as needed. Each byte is tested as the char of the same value.
        /// </summary>
        private void SkipWhitespace() {
            while (this.Position < this.BytesInBuffer || this.FillBuffer()) {
                if (!Char.IsWhiteSpace((Char)this.Buffer[this.Position])) {
                    break;
                }
                this.Position++;
            }
        }

        /// <summary>
        /// Reads only when the buffer is used up and otherwise returns false without reading; EOF
        /// and SkipWhitespace call it only in that state. Returns true when the new read produced
        /// at least one byte.
        /// </summary>
        private bool FillBuffer() {
            if (this.Position >= this.BytesInBuffer) {
                this.BytesInBuffer = this.Input.Read(this.Buffer, 0, this.ChunkSize);
                this.Position = 0;
                return (this.BytesInBuffer > 0);
            }
            return false;
        }

        /// <summary>
        /// Each record is a fixed run of hex digits, optionally followed by ':' and a list of
        /// ranges separated by ';', and ended by CR then LF. The fields are decoded once and stored
        /// at every code point in the record's ranges. Where ranges of different records overlap,
        /// the later record overwrites the earlier one.
        /// </summary>
        public void ReadTable(Stream stream, ref CharacterInfo[] table) {
            this.Input   = stream;
            this.ChunkSize = BufferSize;
            // Setting both counts to zero makes the first EOF test read from the new stream
            // instead of reusing stale buffer contents.
            this.BytesInBuffer  = this.Position  = 0;

            int    startCode = 0;
            int    endCode = 0;
            CharacterInfo charInfo;
            while (!EOF) {
                charInfo           = new CharacterInfo();
                // Field widths in hex digits: 3 for the category, then 2, 2, 2, 2 and 1 for the
                // byte fields.
                charInfo.Category = (CharacterCode) ReadHexDigits(3);
                charInfo.flags    = (byte) ReadHexDigits(2);
                charInfo.bidiClass    = (byte) ReadHexDigits(2);
                charInfo.script     = (byte) ReadHexDigits(2);
                charInfo.block    = (byte) ReadHexDigits(2);
                charInfo.plane    = (byte) ReadHexDigits(1);
                // Each delta is a sign digit (0 for positive, any other value for negative)
                // followed by four hex digits. For example, sign 1 followed by 0020 gives -32.
                if (ReadHexDigits(1) == 0) {
                    charInfo.mirrorDelta   = (short) ReadHexDigits(4);
                } else {
                    charInfo.mirrorDelta   = (short) -ReadHexDigits(4);
                }
                if (ReadHexDigits(1) == 0) {
                    charInfo.lowerDelta    = (short) ReadHexDigits(4);
                } else {
                    charInfo.lowerDelta    = (short) -ReadHexDigits(4);
                }
                if (ReadHexDigits(1) == 0) {
                    charInfo.upperDelta    = (short) ReadHexDigits(4);
                } else {
                    charInfo.upperDelta    = (short) -ReadHexDigits(4);
                }
                if (ReadHexDigits(1) == 0) {
                    charInfo.titleDelta     = (short) ReadHexDigits(4);
                } else {
                    charInfo.titleDelta     = (short) -ReadHexDigits(4);
                }
                // The last fixed field: two hex digits.
                charInfo.CharSet = (byte) ReadHexDigits(2);

                // Without a ':', the record lists no code points, so it is decoded but stored
                // nowhere.
                if (!EOF && Current == (byte)':') {
                    this.Position++;
                    SkipWhitespace();
                    // Range tokens are read until the CR that ends the record. A ';' after a range
                    // is optional.
                    while (!EOF && Current != 13) {
                        ReadRange(ref startCode, ref endCode);
                        if (!EOF && Current == (byte)';') {
                            this.Position++;
                        }
                        // Writes every code from start to end inclusive, so the table must extend
                        // at least to endCode.
                        for(int i = startCode; i <= endCode; i++) {
                            table[i] = charInfo;
                        }
                    }
                }
                // Steps past the CR and the LF that follows it.
                this.Position++;
                if (!EOF && Current == 10) {
                    this.Position++;
                }
            }
        }

        /// <summary>
        /// Shifts in four bits per digit, most significant first. At end of input it stops early,
        /// so a short tail yields a smaller value. For example, count 3 over "1A2" gives 0x1A2 =
        /// 418.
        /// </summary>
        protected int ReadHexDigits(int count) {
            int code = 0;
            for(int i = 0; (i < count && !EOF); i++) {
                code = (code << 4) | Utils.HexDigitValue(Current);
                this.Position++;
            }
            return code;
        }

        /// <summary>
        /// Dispatches each embedded resource by the end of its name. The first matching suffix
        /// wins, and resources that match none are ignored. Each loader writes fields that no other
        /// loader writes, so the order in which the manifest lists the resources does not change
        /// the result.
        /// </summary>
        public static void LoadResources(CharacterInfo[] table) {
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
                if (name.EndsWith("LineBreak.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadLineBreak(stream, table);
                    }
                }
                else if (name.EndsWith("GraphemeBreakProperty.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadGraphemeBreak(stream, table);
                    }
                }
                else if (name.EndsWith("WordBreakProperty.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadWordBreak(stream, table);
                    }
                } 
                else if (name.EndsWith("Scripts.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadScripts(stream, table);
                    }
                } 
                else if (name.EndsWith("DerivedBidiClass.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadBidiClass(stream, table);
                    }
                } 
                else if (name.EndsWith("DerivedEastAsianWidth.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadEastAsianWidth(stream, table);
                    }
                }
                else if (name.EndsWith("BidiMirroring.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadBidiMirroring(stream, table);
                    }
                }
                else if(name.EndsWith("UnicodeData.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadUnicodeData(stream, table);
                    }
                }
                else if(name.EndsWith("Blocks.txt")) {
                    using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
                        LoadBlocks(stream, table);
                    }
                }
            }
        }

        /// <summary>
        /// For each listed code, stores the code minus its mirror code in mirrorDelta. Codes that
        /// are not listed keep their previous value.
        /// </summary>
        private static void LoadBidiMirroring(Stream stream, CharacterInfo[] table) {
            int code;
            short delta;
            while (ReadMirroringLine(out code, out delta, stream)) {
                table[code].mirrorDelta   = delta;
            }
            stream.Close();
        }

        /// <summary>
        /// Numbers the blocks 1, 2, 3 and so on in file order, and writes that number into CharSet
        /// for every code in the block. Empty lines and lines not starting with a hex digit are
        /// skipped without using up a number.
        /// </summary>
        private static void LoadBlocks(Stream stream, CharacterInfo[] table) {
            StreamReader streamReader = new StreamReader(stream);
            byte CharSet = 1;
            while(!streamReader.EndOfStream) {
                string line = streamReader.ReadLine();
                if (line.Length == 0 || Utils.HexDigitValue(line[0]) < 0) {
                    continue;
                }
                // The end code is assumed to have as many digits as the start. For example,
                // "0000..007F; Basic Latin" gives index 4 and start 0; the four characters after
                // "..", "007F", then give end 127.
                int index = line.IndexOf('.');
                int startCode = ParseHex(line, index);
                line = line.Substring(index + 2, index);
                int endCode = ParseHex(line, index);
                for(int i = startCode; i <= endCode; i++) {
                    table[i].CharSet = CharSet;
                }
                CharSet++;
            }
        }

        /// <summary>
        /// Writes the word-break code of each listed range into the script field.
        /// </summary>
        private static void LoadWordBreak(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            // Name-to-code pairs for this file; each parsed line's name is looked up here and the
            // range gets that tag's Code.
            TagTable hashtable = new TagTable(8, false);
            hashtable.Add("ALetter"    , 2);
            hashtable.Add("Any"         , 0);
            hashtable.Add("ExtendNumLet", 6);
            hashtable.Add("Format"      , 10);
            hashtable.Add("Katakana"    , 1);
            hashtable.Add("MidLetter"   , 3);
            hashtable.Add("MidNum"      , 4);
            hashtable.Add("Numeric"     , 5);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for(int i = startCode; i <= endCode; i++) {
                    table[i].script  = (byte)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Reads one ';'-separated line per code point. The code is the text before the first ';',
        /// and the case mappings are the 13th, 14th and 15th fields.
        /// </summary>
        private static void LoadUnicodeData(Stream stream, CharacterInfo[] table) {
            StreamReader reader = new StreamReader(stream);
            while (!reader.EndOfStream) {
                string values = reader.ReadLine();
                int index = values.IndexOf(';');
                int code = ParseHex(values, index);
                int sepIndex = 0;
                int i;
                for (i = 0; i < values.Length; i++) {
                    if (values[i] == ';') {
                        sepIndex++;
                    }
                    // Stops on the 12th ';'; the uppercase field starts just after it.
                    if (sepIndex == 12) {
                        break;
                    }
                }
                // nextValues begins at the uppercase field, so its first ';' ends that field.
                string nextValues = values.Substring(i + 1);
                int upperEnd = nextValues.IndexOf(';');

                // The uppercase mapping is stored as a difference in lowerDelta, and only its
                // first four hex digits are read. For example, code 0061 with uppercase 0041 gives
                // 0x41 - 0x61 = -32. An empty field stores zero.
                string upperCase = nextValues.Substring(0, upperEnd);
                if (string.IsNullOrEmpty(upperCase)) {
                    table[code].lowerDelta = 0;
                } else {
                    table[code].lowerDelta = (short)(ParseHex(upperCase, 4) - code);
                }

                int lowerEnd = nextValues.IndexOf(';', upperEnd + 1);

                // The lowercase mapping goes into upperDelta in the same way. For example, 0041
                // with lowercase 0061 gives +32.
                string lowerCase = nextValues.Substring(upperEnd + 1, lowerEnd - upperEnd - 1);
                if (string.IsNullOrEmpty(lowerCase)) {
                    table[code].upperDelta = 0;
                } else {
                    table[code].upperDelta = (short)(ParseHex(lowerCase, 4) - code);
                }

                // The titlecase field is the rest of the line. When it is empty, titleDelta falls
                // back to the uppercase difference just stored in lowerDelta.
                string titleCase = nextValues.Substring(lowerEnd + 1);
                int caseDelta;
                if (!string.IsNullOrEmpty(titleCase)) {
                    caseDelta = ParseHex(titleCase, 4) - code;
                }
                else {
                    caseDelta = table[code].lowerDelta;
                }
                table[code].titleDelta  = (short)caseDelta;
            }
            reader.Close();
        }

        /// <summary>
        /// Reads exactly count characters from the start of text as hex digits, most significant
        /// first. For example, ("00C5", 4) gives 197. The caller must make sure text has count
        /// characters.
        /// </summary>
        private static int ParseHex(string text, int count) {
            int code = 0;
            for(int i = 0; i < count; i++) {
                code *= 16;
                code += Utils.HexDigitValue(text[i]);
            }
            return code;
        }

        /// <summary>
        /// Writes the grapheme-break code of each listed range into the block field.
        /// </summary>
        private static void LoadGraphemeBreak(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            TagTable hashtable = new TagTable(10, false);
            hashtable.Add("Any"      , 0);
            hashtable.Add("Control"  , 2);
            hashtable.Add("CR"       , 9);
            hashtable.Add("Extend"   , 3);
            hashtable.Add("L"        , 4);
            hashtable.Add("LF"       , 1);
            hashtable.Add("LV"       , 7);
            hashtable.Add("LVT"      , 8);
            hashtable.Add("V"        , 5);
            hashtable.Add("T"        , 6);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for (int i = startCode; i <= endCode; i++) {
                    table[i].block = (byte)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Writes the line-break class code of each listed range into the bidiClass field.
        /// </summary>
        private static void LoadLineBreak(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            TagTable hashtable = new TagTable(36, false);
            hashtable.Add("AI" , 34);
            hashtable.Add("AL" , 27);
            hashtable.Add("B2" , 35);
            hashtable.Add("BA" , 32);
            hashtable.Add("BB" , 31);
            hashtable.Add("BK" , 16);
            hashtable.Add("CB" , 6);
            hashtable.Add("CL" , 18);
            hashtable.Add("CM" , 3);
            hashtable.Add("CR" , 1);
            hashtable.Add("EX" , 21);
            hashtable.Add("GL" , 5);
            hashtable.Add("H2" , 14);
            hashtable.Add("H3" , 15);
            hashtable.Add("HY" , 30);
            hashtable.Add("ID" , 28);
            hashtable.Add("IN" , 29);
            hashtable.Add("IS" , 23);
            hashtable.Add("JL" , 11);
            hashtable.Add("JT" , 13);
            hashtable.Add("JV" , 12);
            hashtable.Add("LF" , 2);
            hashtable.Add("NL" , 9);
            hashtable.Add("NS" , 20);
            hashtable.Add("NU" , 26);
            hashtable.Add("OP" , 17);
            hashtable.Add("PO" , 25);
            hashtable.Add("PR" , 24);
            hashtable.Add("QU" , 19);
            hashtable.Add("SA" , 33);
            hashtable.Add("SG" , 4);
            hashtable.Add("SP" , 7);
            hashtable.Add("SY" , 22);
            hashtable.Add("WJ" , 10);
            hashtable.Add("XX" , 0);
            hashtable.Add("ZW" , 8);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for (int i = startCode; i <= endCode; i++) {
                    table[i].bidiClass = (byte)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Script codes are stored in the Category field through a cast to CharacterCode.
        /// </summary>
        private static void LoadScripts(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            TagTable hashtable = new TagTable(67, false);
            hashtable.Add("Arabic"             , 160);
            hashtable.Add("Armenian"           , 230);
            hashtable.Add("Balinese"           , 360);
            hashtable.Add("Bengali"            , 325);
            hashtable.Add("Bopomofo"           , 285);
            hashtable.Add("Braille"            , 570);
            hashtable.Add("Buginese"           , 367);
            hashtable.Add("Buhid"              , 372);
            hashtable.Add("Canadian_Aboriginal", 440);
            hashtable.Add("Cherokee"           , 445);
            hashtable.Add("Common"             , 998);
            hashtable.Add("Coptic"             , 204);
            hashtable.Add("Cuneiform"          , 20);
            hashtable.Add("Cypriot"            , 403);
            hashtable.Add("Cyrillic"           , 220);
            hashtable.Add("Deseret"            , 250);
            hashtable.Add("Devanagari"         , 315);
            hashtable.Add("Ethiopic"           , 430);
            hashtable.Add("Georgian"           , 240);
            hashtable.Add("Glagolitic"         , 225);
            hashtable.Add("Gothic"             , 206);
            hashtable.Add("Greek"              , 200);
            hashtable.Add("Gujarati"           , 320);
            hashtable.Add("Gurmukhi"           , 310);
            hashtable.Add("Han"                , 500);
            hashtable.Add("Hangul"             , 286);
            hashtable.Add("Hanunoo"            , 371);
            hashtable.Add("Hebrew"             , 125);
            hashtable.Add("Hiragana"           , 410);
            hashtable.Add("Inherited"          , 908);
            hashtable.Add("Kannada"            , 345);
            hashtable.Add("Katakana"           , 411);
            hashtable.Add("Kharoshthi"         , 305);
            hashtable.Add("Khmer"              , 355);
            hashtable.Add("Lao"                , 356);
            hashtable.Add("Latin"              , 215);
            hashtable.Add("Limbu"              , 336);
            hashtable.Add("Linear_B"           , 401);
            hashtable.Add("Malayalam"          , 347);
            hashtable.Add("Mongolian"          , 145);
            hashtable.Add("Myanmar"            , 350);
            hashtable.Add("New_Tai_Lue"        , 354);
            hashtable.Add("Nko"                , 165);
            hashtable.Add("Ogham"              , 212);
            hashtable.Add("Old_Italic"         , 210);
            hashtable.Add("Old_Persian"        , 30);
            hashtable.Add("Oriya"              , 327);
            hashtable.Add("Osmanya"            , 260);
            hashtable.Add("Phags_Pa"           , 331);
            hashtable.Add("Phoenician"         , 115);
            hashtable.Add("Runic"              , 211);
            hashtable.Add("Shavian"            , 281);
            hashtable.Add("Sinhala"            , 348);
            hashtable.Add("Syloti_Nagri"       , 316);
            hashtable.Add("Syriac"             , 135);
            hashtable.Add("Tagalog"            , 370);
            hashtable.Add("Tagbanwa"           , 373);
            hashtable.Add("Tai_Le"             , 353);
            hashtable.Add("Tamil"              , 346);
            hashtable.Add("Telugu"             , 340);
            hashtable.Add("Thaana"             , 170);
            hashtable.Add("Thai"               , 352);
            hashtable.Add("Tibetan"            , 330);
            hashtable.Add("Tifinagh"           , 120);
            hashtable.Add("Ugaritic"           , 40);
            hashtable.Add("Yi"                 , 460);
            hashtable.Add("Zzzz"               , 999);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for (int i = startCode; i <= endCode; i++) {
                    table[i].Category = (CharacterCode)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Writes the East Asian width code of each listed range into the plane field.
        /// </summary>
        private static void LoadEastAsianWidth(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            TagTable hashtable = new TagTable(6, false);
            hashtable.Add("A"           , 1);
            hashtable.Add("F"           , 4);
            hashtable.Add("H"           , 2);
            hashtable.Add("N"           , 0);
            hashtable.Add("Na"          , 5);
            hashtable.Add("W"           , 3);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for (int i = startCode; i <= endCode; i++) {
                    table[i].plane  = (byte)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Writes the bidi class code of each listed range into the flags field.
        /// </summary>
        private static void LoadBidiClass(Stream stream, CharacterInfo[] table) {
            int startCode;
            int endCode;
            Tag breakType;
            StringBuilder stringBuilder = new StringBuilder();
            TagTable hashtable = new TagTable(19, false);
            hashtable.Add("AL"   , 4);
            hashtable.Add("AN"   , 11);
            hashtable.Add("B"    , 15);
            hashtable.Add("BN"   , 14);
            hashtable.Add("CS"   , 12);
            hashtable.Add("EN"   , 8);
            hashtable.Add("ES"   , 9);
            hashtable.Add("ET"   , 10);
            hashtable.Add("L"    , 0);
            hashtable.Add("LRE"  , 1);
            hashtable.Add("LRO"  , 2);
            hashtable.Add("NSM"  , 13);
            hashtable.Add("ON"   , 18);
            hashtable.Add("PDF"  , 7);
            hashtable.Add("R"    , 3);
            hashtable.Add("RLE"  , 5);
            hashtable.Add("RLO"  , 6);
            hashtable.Add("S"    , 16);
            hashtable.Add("WS"   , 17);
            while (ReadLine(out startCode, out endCode, stream, out breakType, hashtable, stringBuilder)) {
                for (int i = startCode; i <= endCode; i++) {
                    table[i].flags  = (byte)breakType.Code;
                }
            }
            stream.Close();
        }

        /// <summary>
        /// Consumes hex digits, starting with the byte already in current, and leaves current at
        /// the first non-hex byte, which has already been read from the stream. For example,
        /// current '0' followed by "3A;" gives 0x3A, with current left at ';'.
        /// </summary>
        private static int ReadHexNumber(Stream stream, ref int current) {
            int value = 0;
            while(true) {
                int digit = Utils.HexDigitValue(current);
                if(digit < 0) {
                    break;
                }
                value = (16 * value) + digit;
                current = stream.ReadByte();
            }
            return value;
        }

        /// <summary>
        /// Reads up to and including the next LF, or to end of stream. If current is already LF,
        /// nothing more is read. current is a copy, so the caller's variable does not change.
        /// </summary>
        private static void SkipLine(Stream stream, int current) {
            while (current != 10 && current >= 0) {
                current = stream.ReadByte();
            }
        }

        /// <summary>
        /// Skips lines that do not start with a hex digit. On a data line, the byte after the first
        /// number's terminator is discarded as a separator, and the mirror code must begin right
        /// after it. For example, "0028; 0029" gives code 0x28 and delta 0x28 - 0x29 = -1.
        /// </summary>
        private static bool ReadMirroringLine(out int startCode, out short delta, Stream stream) {
            startCode = 0;
            delta = (short) 0;
            int tmp;
            while ((tmp = stream.ReadByte()) >= 0) {
                if (Utils.HexDigitValue(tmp) >= 0) {
                    startCode = ReadHexNumber(stream, ref tmp);
                    stream.ReadByte();
                    tmp = stream.ReadByte();
                    delta = (short) ReadHexNumber(stream, ref tmp);
                    delta = (short) (startCode - delta);
                    SkipLine(stream, tmp);
                    return true;
                }
                SkipLine(stream, tmp);
            }
            return false;
        }

        /// <summary>
        /// Parses lines of the form start[..end] ; Name, skipping lines that do not start with a
        /// hex digit. The name follows the ';' and any spaces, and is looked up in tags. buffer is
        /// cleared on each call and reused across calls. Returns false only at end of stream.
        /// </summary>
        private static bool ReadLine(out int startCode, out int endCode, Stream stream, out Tag breakType, TagTable tags, StringBuilder buffer) {
            buffer.Length = 0;
            startCode = endCode = 0;
            breakType = null;
            int tmp;
            while ((tmp = stream.ReadByte()) >= 0) {
                if (Utils.HexDigitValue(tmp) >= 0) {
                    startCode = ReadHexNumber(stream, ref tmp);
                    // After the first '.', the second '.' is discarded and the end code starts at
                    // the following byte. For example, "0041..005A" gives 65 and 90.
                    if (tmp == '.') {
                        stream.ReadByte();
                        tmp = stream.ReadByte();
                        endCode = ReadHexNumber(stream, ref tmp);
                    } else {
                        endCode = startCode;
                    }
                    while (tmp != ';') {
                        tmp = stream.ReadByte();
                    }
                    do {
                        tmp = stream.ReadByte();
                    } while (tmp == ' ');
                    // The name ends only at a space, so a space must follow it on the line.
                    while (tmp != ' ') {
                        buffer.Append((char)tmp);
                        tmp = stream.ReadByte();
                    }
                    breakType = tags.Lookup(buffer.ToString());
                    // tmp holds the space after the name, so the rest of the line, up to LF, is
                    // read and discarded here.
                    SkipLine(stream, tmp);
                    return true;
                }
                SkipLine(stream, tmp);
            }
            return false;
        }
    }

    /// <summary>
    /// The names this reader gives the tag table: Add(name, code) registers a tag, Lookup(name)
    /// gives the tag of a name (Register and Intern of Dalronia.Collections.TagTable).
    /// </summary>
    internal static class CharacterInfoTags {
        public static Tag Add(this TagTable tags, string key, int code) {
            return tags.Register(key, code);
        }

        public static Tag Lookup(this TagTable tags, string key) {
            return tags.Intern(key);
        }
    }
}
