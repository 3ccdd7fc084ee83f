/*
 * Parses a CFF font program from a seekable stream, exposes its header, names, dictionaries,
 * strings, charset, encoding and subroutine indexes, decodes glyph charstrings for metrics, and
 * can rewrite a glyph subset. The constructor parses in file order: header, Name INDEX, Top DICTs,
 * String INDEX and Global Subrs, then seeks to CharStrings, charset, encoding, the FDArray with
 * each font dict's Private DICT and Subrs, FDSelect, and the top Private DICT. Local Subrs of the
 * top Private DICT load lazily through LoadLocalSubrs, and decoded glyph metrics are cached per
 * glyph index. Subset replaces the glyph-indexed state and sets a flag that makes Save rebuild the
 * font instead of copying the source bytes. Parsing and decoding move the position of the one
 * shared source stream, so no caller should rely on that position between calls.
 */
using FontWeightParser = Dalronia.Fonts.FontWeight;
using AsciiHelper = Dalronia.Core.CodecUtils;
using CharStringType = Dalronia.Fonts.CharStringType;
using IFontInfo = Dalronia.Fonts.IFontStamp;
namespace Dalronia.Fonts {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using Dalronia.IO;
    using System.Text;

    /// <summary>
    /// Keeps the source stream for its whole life: charstring, subroutine and Save calls seek and
    /// read it long after construction, so it must stay open and seekable until Close.
    /// </summary>
    internal class CffFontReader : IGlyphMetrics {
        /// <summary>
        /// Set only by Subset; while false, Save copies the source bytes unchanged.
        /// </summary>
        private bool subsetted;

        private Stream stream;

        
        private int majorVersion;

        
        private int minorVersion;

        
        private int headerSize;

        
        /// <summary>
        /// Checked to lie in 0..4 by the constructor; the -1 that ReadByte returns at end of stream
        /// also fails that check.
        /// </summary>
        private int offsetSize;

        
        /// <summary>
        /// Read right after the String INDEX; GetGlobalSubr adds the Type 2 bias before indexing
        /// it.
        /// </summary>
        private StreamList globalSubrs;

        
        /// <summary>
        /// One entry per glyph; stays null when the Top DICT has no CharStrings operator, in which
        /// case glyphCount stays 0. Subset replaces it with the kept glyphs in request order.
        /// </summary>
        private StreamList charStrings;

        
        private CharsetMap charset;
        private TableEncoding encoding;
        /// <summary>
        /// Top-level Private DICT; null when the Top DICT has no Private operator, and Save writes
        /// it only when present.
        /// </summary>
        private NumericTableMap privateDict;
        private double[] blueValues;
        private double[] otherBlues;
        private double[] familyBlues;
        private double[] familyOtherBlues;
        /// <summary>
        /// Set from the CharStrings count and overwritten by Subset with the number of kept glyphs;
        /// it sizes fdSelect, bounds GetGlyphAdvance and limits the search in GetFdSubrs.
        /// </summary>
        private int glyphCount;
        /// <summary>
        /// Guards LoadLocalSubrs so the local Subrs INDEX is read at most once.
        /// </summary>
        private bool localSubrsLoaded;
        private int weightNumber;
        private double[] stemSnapH;
        private double[] stemSnapV;
        private bool forceBold;
        /// <summary>
        /// fdArray, fdPrivates and fdSubrs are parallel lists: entry n of each belongs to font dict
        /// n, and fdSubrs holds null for a dict without Subrs so the indexes stay aligned. All
        /// three stay null when the Top DICT has no FDArray.
        /// </summary>
        private List<NumericTableMap> fdArray;
        private List<NumericTableMap> fdPrivates;
        private List<StreamList> fdSubrs;
        private int languageGroup;
        private int initialRandomSeed;
        /// <summary>
        /// Subrs operand of the top Private DICT, an offset relative to privateOffset; 0 means
        /// there are no local subroutines.
        /// </summary>
        private int subrsOffset;
        private int defaultWidthX;
        private int nominalWidthX;
        /// <summary>
        /// One byte per glyph giving its font dict index; when non-null, local subroutines are
        /// looked up per glyph in fdSubrs instead of localSubrs.
        /// </summary>
        private byte[] fdSelect;

        
        /// <summary>
        /// Holds executed GlyphData per glyph index so each charstring is interpreted once; Subset
        /// clears it because glyph indexes change meaning.
        /// </summary>
        private IDictionary<int, GlyphData> glyphCache = new Dictionary<int, GlyphData>();
        private List<string> fontNames = new List<string>();
        private ArrayList topDicts = new ArrayList();
        private List<string> strings = new List<string>();
        /// <summary>
        /// Starts empty so its Count is 0 for fonts without local Subrs; LoadLocalSubrs replaces it
        /// when a Subrs offset exists.
        /// </summary>
        private StreamList localSubrs = new StreamList();

        
        /// <summary>
        /// -1 marks a string operator absent from the Top DICT; GetString turns a negative sid into
        /// a placeholder text.
        /// </summary>
        private int versionSid = -1;
        private int noticeSid = -1;
        private int copyrightSid = -1;
        private int fullNameSid = -1;
        private int familyNameSid = -1;
        private int weightSid = -1;
        /// <summary>
        /// These initial values act as defaults: ReadInt, ReadDouble and ReadArray leave a field
        /// untouched when its operator is missing.
        /// </summary>
        private int underlinePosition = -100;
        private int underlineThickness = 50;
        private CharStringType kind = CharStringType.Type2;
        private bool isFixedPitch = false;
        private double italicAngle;
        private int paintType;
        private int charstringFormat;
        private double extraScale;
        private int strokeWidth;
        private int charsetOffset;
        private int encodingOffset;
        private int charStringsOffset;
        private int privateSize;
        private int privateOffset;
        private int uniqueId;
        /// <summary>
        /// With this default scale of 0.001, UnitsPerEm gives 1000 and ScaleRatio gives 100 unless
        /// the Top DICT supplies FontMatrix.
        /// </summary>
        private double[] fontMatrix = new double[] { 0.001, 0, 0, 0.001, 0, 0 };
        private Rectangle boundingBox = new Rectangle(0, 0, 0, 0);
        private int postScriptSid = -1;
        private int baseFontNameSid = -1;
        private double[] baseFontBlend;
        private int registrySid = -1;
        private int orderingSid = -1;
        private int supplement;
        private int cidFontVersion;
        private int cidFontRevision;
        private int cidFontType;
        private int cidCount = 8720;
        private int uidBase;
        private int fdArrayOffset;
        private int fdSelectOffset;
        private int fontNameSid = -1;
        /// <summary>
        /// Private DICT defaults, kept when the Private DICT is absent or omits the operator.
        /// </summary>
        private double blueScale = 0.039625;
        private double stdVw;
        private int blueShift = 7;
        private int blueFuzz = 1;
        private double stdHw;
        private double expansionFactor = 0.06;

        
        /// <summary>
        /// Does all parsing except the local Subrs in one pass; a malformed header throws before
        /// anything else is read.
        /// </summary>
        public CffFontReader(Stream stream) {
            this.stream = stream;
            // Offsets inside the font count from the start of the stream, so parsing always starts
            // at position 0 wherever the caller left it.
            stream.Seek(0, SeekOrigin.Begin);
            majorVersion = stream.ReadByte();
            minorVersion = stream.ReadByte();
            headerSize = stream.ReadByte();
            offsetSize = stream.ReadByte();
            if ((offsetSize < 0) || (offsetSize > 4)) {
                throw new Exception("Unknown CFF offsets format");
            }
            if (headerSize < 4) {
                throw new Exception("Incorrect CFF header size");
            }
            // Skips header bytes beyond the four fixed fields so the Name INDEX is read from its
            // real start; a header size of 4 gives an empty buffer.
            byte[] buffer = new byte[headerSize - 4];
            stream.Read(buffer, 0, headerSize - 4);
            // Each Name INDEX entry becomes one string in fontNames, in index order.
            StreamList nameIndex = CffReader.ReadIndex(stream);
            foreach (Stream s in nameIndex) {
                buffer = new byte[s.Length];
                s.Read(buffer, 0, buffer.Length);
                fontNames.Add(AsciiHelper.BytesToString(buffer));
            }

            // Top DICT
            StreamList topDictIndex = CffReader.ReadIndex(stream);
            // The String INDEX directly follows the Top DICT INDEX; this position is restored
            // before reading it, whatever position parsing the dicts leaves behind.
            int pos = (int)stream.Position;
            for (int i = 0; i < topDictIndex.Count; i++) {
                topDicts.Add(CffReader.ReadDict(topDictIndex[i]));
            }

            // All Top DICTs are merged into one set of fields: the helpers overwrite only when the
            // operator is present, so when several dicts hold the same key the last one wins.
            foreach (NumericTableMap dic in topDicts) {
                ReadInt(dic, CffTables.CffOperator.Version, ref versionSid);
                ReadInt(dic, CffTables.CffOperator.Notice, ref noticeSid);
                ReadInt(dic, CffTables.CffOperator.Copyright, ref copyrightSid);
                ReadInt(dic, CffTables.CffOperator.FullName, ref fullNameSid);
                ReadInt(dic, CffTables.CffOperator.FamilyName, ref familyNameSid);
                ReadInt(dic, CffTables.CffOperator.Weight, ref weightSid);
                ReadInt(dic, CffTables.CffOperator.UnderlinePosition, ref underlinePosition);
                ReadInt(dic, CffTables.CffOperator.UnderlineThickness, ref underlineThickness);
                ReadInt(dic, CffTables.CffOperator.PaintType, ref paintType);
                ReadInt(dic, CffTables.CffOperator.CharstringFormat, ref charstringFormat);
                ReadInt(dic, CffTables.CffOperator.StrokeWidth, ref strokeWidth);
                ReadInt(dic, CffTables.CffOperator.Charset, ref charsetOffset);
                ReadInt(dic, CffTables.CffOperator.Encoding, ref encodingOffset);
                ReadInt(dic, CffTables.CffOperator.CharStrings, ref charStringsOffset);
                ReadInt(dic, CffTables.CffOperator.PostScript, ref postScriptSid);
                ReadInt(dic, CffTables.CffOperator.BaseFontName, ref baseFontNameSid);
                ReadInt(dic, CffTables.CffOperator.CidFontVersion, ref cidFontVersion);
                ReadInt(dic, CffTables.CffOperator.CidFontRevision, ref cidFontRevision);
                ReadInt(dic, CffTables.CffOperator.CidFontType, ref cidFontType);
                ReadInt(dic, CffTables.CffOperator.CidCount, ref cidCount);
                ReadInt(dic, CffTables.CffOperator.UidBase, ref uidBase);
                ReadInt(dic, CffTables.CffOperator.FdArray, ref fdArrayOffset);
                ReadInt(dic, CffTables.CffOperator.FdSelect, ref fdSelectOffset);
                ReadInt(dic, CffTables.CffOperator.FontName, ref fontNameSid);
                ReadDouble(dic, CffTables.CffOperator.ItalicAngle, ref italicAngle);
                ReadDouble(dic, CffTables.CffOperator.ExtraScale, ref extraScale);
                ReadArray(dic, CffTables.CffOperator.FontMatrix, ref fontMatrix);
                if (dic.ContainsKey(CffTables.CffOperator.IsFixedPitch)) {
                    // Any non-zero first operand counts as fixed pitch.
                    isFixedPitch = dic[CffTables.CffOperator.IsFixedPitch][0] != 0;
                }
                if (dic.ContainsKey(CffTables.CffOperator.CharstringType)) {
                    // The operand is truncated to int and cast straight to the enum, so Kind
                    // decides Type1 versus Type2 decoding and subroutine bias below.
                    kind = (CharStringType)((int)dic[CffTables.CffOperator.CharstringType][0]);
                }
                if (dic.ContainsKey(CffTables.CffOperator.FontBBox)) {
                    List<double> values = dic[CffTables.CffOperator.FontBBox];
                    // FontBBox holds xMin, yMin, xMax, yMax and is turned into origin plus size:
                    // [-50, -200, 1000, 900] gives Rectangle(-50, -200, 1050, 1100), with each
                    // value truncated to int.
                    boundingBox = new Rectangle((int)values[0], (int)values[1], (int)(values[2] - values[0]), (int)(values[3] - values[1]));
                }
                if (dic.ContainsKey(CffTables.CffOperator.Private)) {
                    // Private takes two operands, size first and offset second.
                    List<double> values = dic[CffTables.CffOperator.Private];
                    privateSize = (int)values[0];
                    privateOffset = (int)values[1];
                }
                if (dic.ContainsKey(CffTables.CffOperator.UniqueId)) {
                    uniqueId = (int)dic[CffTables.CffOperator.UniqueId][0];
                }
                if (dic.ContainsKey(CffTables.CffOperator.BaseFontBlend)) {
                    List<double> values = dic[CffTables.CffOperator.BaseFontBlend];
                    baseFontBlend = new double[values.Count];
                    for (int i = 0; i < values.Count; i++) {
                        baseFontBlend[i] = values[i];
                    }
                }
                // ROS presence is what IsCidFont tests, through registrySid no longer being -1.
                if (dic.ContainsKey(CffTables.CffOperator.Ros)) {
                    List<double> values = dic[CffTables.CffOperator.Ros];
                    registrySid = (int)values[0];
                    orderingSid = (int)values[1];
                    supplement = (int)values[2];
                }
            }

            // String Index
            stream.Seek(pos, SeekOrigin.Begin);
            StreamList stringIndex = CffReader.ReadIndex(stream);
            foreach (Stream s in stringIndex) {
                buffer = new byte[s.Length];
                s.Read(buffer, 0, buffer.Length);
                strings.Add(AsciiHelper.BytesToString(buffer));
            }

            // Global SubRoutines
            globalSubrs = CffReader.ReadIndex(stream);

            glyphCount = 0;
            // Without a CharStrings offset the font reports zero glyphs and charStrings stays
            // null.
            if (charStringsOffset != 0) {
                // CharStrings Index
                stream.Seek(charStringsOffset, SeekOrigin.Begin);
                charStrings = CffReader.ReadIndex(stream);
                glyphCount = charStrings.Count;
            }
            // Charset offsets 0, 1 and 2 select predefined charsets rather than file positions, so
            // only larger values are parsed from the stream.
            if (charsetOffset > 2) {
                // Parse Charset
                charset = new CharsetMap(stream, charsetOffset, glyphCount);
            } else {
                // Return Predefined Charset
                charset = new CharsetMap(charsetOffset, glyphCount);
            }

            // Parse Encoding
            if (encodingOffset > 1) {
                // Encoding offsets 0 and 1 select predefined encodings; larger values point at a
                // table whose first two bytes are the format and a count.
                stream.Seek(encodingOffset, SeekOrigin.Begin);
                buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                // Format 0 uses one byte per code and format 1 two bytes per range, which (format
                // + 1) & 15 yields: format 0 with 5 codes gives 2 + 5 = 7 bytes, format 1 with 3
                // ranges gives 2 + 6 = 8 bytes.
                int encodingSize = 2 + buffer[1] * ((buffer[0] + 1) & 15);
                int supplementSize = 0;
                // Any of the high four format bits set means a supplement block follows the main
                // table; the seek lands on its count byte and each supplement takes 3 bytes, so 2
                // supplements add 7 bytes.
                if ((buffer[0] & 240) != 0) {
                    stream.Seek(encodingSize - 2, SeekOrigin.Current);
                    supplementSize = stream.ReadByte() * 3 + 1;
                }
                // The encoding receives a substream covering exactly its main table plus
                // supplements.
                encoding = new TableEncoding(charset, SubStream.Create(stream, encodingOffset, encodingSize + supplementSize), this);
            } else {
                encoding = new TableEncoding(charset, encodingOffset, this);
            }
            
            // Parse FD
            if (fdArrayOffset != 0) {
                fdArray = new List<NumericTableMap>();
                fdPrivates = new List<NumericTableMap>();
                fdSubrs = new List<StreamList>();
                // The FDArray INDEX is read from a substream running to the end of the source, so
                // its own header decides how much is consumed.
                StreamList fdIndex = CffReader.ReadIndex(SubStream.Create(stream, fdArrayOffset, (int)stream.Length - fdArrayOffset));
                foreach (Stream s in fdIndex) {
                    fdArray.Add(CffReader.ReadDict(s));
                }

                foreach (NumericTableMap dic in fdArray) {
                    // Each font dict must carry a Private operator holding size then offset, which
                    // locates that dict's Private DICT.
                    List<double> ar1 = dic[CffTables.CffOperator.Private];
                    int off = (int)ar1[1];
                    NumericTableMap dic2 = CffReader.ReadDict(SubStream.Create(stream, off, (int)ar1[0]));
                    fdPrivates.Add(dic2);
                    if (dic2.TryGetValue(CffTables.CffOperator.Subrs, out ar1)) {
                        // Subrs in a Private DICT is relative to that dict's start, so it is added
                        // to the dict's offset: offset 5000 with Subrs 60 reads the INDEX at 5060.
                        int pri = off + (int)ar1[0];
                        fdSubrs.Add(CffReader.ReadIndex(SubStream.Create(stream, pri, (int)stream.Length - pri)));
                    } else { 
                        // A null keeps fdSubrs aligned with fdArray when a font dict has no Subrs.
                        fdSubrs.Add(null);
                    }
                }
            }

            // FDSelect
            if (fdSelectOffset != 0) {
                // Glyphs not covered by the data keep font dict 0, the array's zero fill.
                fdSelect = new byte[glyphCount];
                stream.Seek(fdSelectOffset, SeekOrigin.Begin);
                int i = stream.ReadByte();
                // Format 0 stores one font dict byte per glyph, read straight into the array.
                if (i == 0) {
                    stream.Read(fdSelect, 0, glyphCount);
                } else {
                    // Any other format is read as ranges: a count, the first glyph, then per range
                    // its font dict byte and the first glyph of the next range. For count 2, first
                    // 0, then (0, 10) and (1, 25), glyphs 0..9 get dict 0 and 10..24 get dict 1.
                    int rangeCount = (int)BigEndianReader.ReadUInt16(stream);
                    int glyph = (int)BigEndianReader.ReadUInt16(stream);
                    for (int range = 0; range < rangeCount; range++) {
                        byte k = (byte)stream.ReadByte();
                        // Clamping to glyphCount keeps an out-of-range bound from writing past the
                        // end of fdSelect.
                        int fir = Math.Min((int)BigEndianReader.ReadUInt16(stream), glyphCount);
                        for (; glyph < fir; glyph++) {
                            fdSelect[glyph] = k;
                        }
                    }
                }
            }

            // Private DICT
            if (privateOffset != 0) {
                // Only the top-level Private DICT fills these fields; the per-FD Private DICTs
                // stay in fdPrivates.
                privateDict = CffReader.ReadDict(SubStream.Create(stream, privateOffset, privateSize));
                ReadArray(privateDict, CffTables.CffOperator.BlueValues, ref blueValues);
                ReadArray(privateDict, CffTables.CffOperator.OtherBlues, ref otherBlues);
                ReadArray(privateDict, CffTables.CffOperator.FamilyBlues, ref familyBlues);
                ReadArray(privateDict, CffTables.CffOperator.FamilyOtherBlues, ref familyOtherBlues);
                ReadArray(privateDict, CffTables.CffOperator.StemSnapH, ref stemSnapH);
                ReadArray(privateDict, CffTables.CffOperator.StemSnapV, ref stemSnapV);
                ReadInt(privateDict, CffTables.CffOperator.BlueShift, ref blueShift);
                ReadInt(privateDict, CffTables.CffOperator.BlueFuzz, ref blueFuzz);
                ReadInt(privateDict, CffTables.CffOperator.LanguageGroup, ref languageGroup);
                ReadInt(privateDict, CffTables.CffOperator.InitialRandomSeed, ref initialRandomSeed);
                // Only the offset is recorded here; LoadLocalSubrs reads the INDEX when it is
                // first needed.
                ReadInt(privateDict, CffTables.CffOperator.Subrs, ref subrsOffset);
                ReadInt(privateDict, CffTables.CffOperator.DefaultWidthX, ref defaultWidthX);
                ReadInt(privateDict, CffTables.CffOperator.NominalWidthX, ref nominalWidthX);
                ReadDouble(privateDict, CffTables.CffOperator.BlueScale, ref blueScale);
                ReadDouble(privateDict, CffTables.CffOperator.StdHw, ref stdHw);
                ReadDouble(privateDict, CffTables.CffOperator.StdVw, ref stdVw);
                ReadDouble(privateDict, CffTables.CffOperator.ExpansionFactor, ref expansionFactor);
                if (privateDict.ContainsKey(CffTables.CffOperator.ForceBold)) {
                    forceBold = privateDict[CffTables.CffOperator.ForceBold][0] != 0;
                }
            }
        }
        /// <summary>
        /// Copies the first operand only when the key is present, so the field's initial value acts
        /// as the default.
        /// </summary>
        private void ReadDouble(NumericTableMap dict, CffTables.CffOperator key, ref double value) {
            if (dict.ContainsKey(key)) {
                value = dict[key][0];
            }
        }

        /// <summary>
        /// Truncates the first operand toward zero, so 2.7 becomes 2 and -2.7 becomes -2; an absent
        /// key leaves the field unchanged.
        /// </summary>
        private void ReadInt(NumericTableMap dict, CffTables.CffOperator key, ref int value) {
            if (dict.ContainsKey(key)) {
                value = (int)dict[key][0];
            }
        }

        /// <summary>
        /// Copies all operands into a new array, replacing any previous array; an absent key leaves
        /// the field, possibly null, unchanged.
        /// </summary>
        private void ReadArray(NumericTableMap dict, CffTables.CffOperator key, ref double[] value) {
            if (dict.ContainsKey(key)) {
                value = dict[key].ToArray();
            }
        }

        /// <summary>
        /// Reads the top-level local Subrs INDEX on first use; later calls return at once.
        /// </summary>
        private void LoadLocalSubrs() {
            if (localSubrsLoaded) return;
            // The flag is set before the offset check, so a font without Subrs also skips the work
            // on later calls.
            localSubrsLoaded = true;
            if (subrsOffset == 0) {
                return;
            }
            // Subrs is relative to the Private DICT, so the absolute position is the sum of both
            // offsets; this moves the shared stream position.
            stream.Seek(privateOffset + subrsOffset, SeekOrigin.Begin);
            localSubrs = CffReader.ReadIndex(stream);
        }


        /// <summary>
        /// Sids below the standard string count index CffTables.StandardStrings; higher sids index
        /// the font's own strings after subtracting that count. With N standard strings, sid N + 2
        /// returns strings[2]; negative sids give a placeholder and sids past the end give an empty
        /// string.
        /// </summary>
        public string GetString(int sid) {
            if (sid < 0) return "<Not Specified>";
            int standardCount = CffTables.StandardStrings.Length;
            if (sid < standardCount)
                return CffTables.StandardStrings[sid];
            else {
                int index = (int)(sid - standardCount);
                if (strings.Count > index)
                    return strings[index];
            }
            return "";
        }

        /// <summary>
        /// Changes only the font's own strings; negative, standard or out-of-range sids are ignored
        /// without error.
        /// </summary>
        private void SetString(int sid, string value) {
            if (sid < 0) return;
            int standardCount = CffTables.StandardStrings.Length;
            if (sid < standardCount) return;
            else {
                int index = (int)(sid - standardCount);
                if (strings.Count <= index) return;
                strings[index] = value;
            }
        }

        /// <summary>
        /// Scans the combined sid space in order, standard strings first, so the lowest matching
        /// sid wins; when nothing matches it also returns 0, the same value as a match at sid 0.
        /// </summary>
        internal int FindStringId(string name) {
            int count = CffTables.StandardStrings.Length + strings.Count;
            for (int i = 0; i < count; i++) {
                if (GetString(i) == name) {
                    return i;
                }
            }
            return 0;
        }

        // CFF HEADER

        [SinceVersion(FontEncodingTable.Header)]
        public int MajorVersion {
            get {
                return majorVersion;
            }
            }

        [SinceVersion(FontEncodingTable.Header)]
        public int MinorVersion {
            get {
                return minorVersion;
            }
            }

        [SinceVersion(FontEncodingTable.Header)]
        public int HeaderSize {
            get {
                return headerSize;
            }
            }

        [SinceVersion(FontEncodingTable.Header)]
        public int OffsetSize {
            get {
                return offsetSize;
            }
            }

        [SinceVersion(FontEncodingTable.FontNames)]
        public List<string> FontNames {
            get {
                return fontNames;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Version {
            get {
                return GetString(versionSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Notice {
            get {
                return GetString(noticeSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Copyright {
            get {
                return GetString(copyrightSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string FullName {
            get {
                return GetString(fullNameSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string FamilyName {
            get {
                return GetString(familyNameSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Weight {
            get {
                return GetString(weightSid);
            }
            }

        /// <summary>
        /// True only when the Top DICT holds an ROS operator.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public bool IsCidFont {
            get {
                return registrySid != -1;
            }
            }

        /// <summary>
        /// Returns the Top DICT ItalicAngle operand, 0 when absent.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public double ScaleFactor {
            get {
                return italicAngle;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int UnderlinePosition {
            get {
                return underlinePosition;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int UnderlineThickness {
            get {
                return underlineThickness;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int PaintType {
            get {
                return paintType;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public CharStringType Kind {
            get {
                return kind;
            }
            }

        /// <summary>
        /// Returns the stored array itself, so changing its elements also changes UnitsPerEm and
        /// ScaleRatio.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public double[] FontMatrix {
            get {
                return fontMatrix;
            }
            }

        /// <summary>
        /// Returns the CharstringFormat operand; the CharstringType operand is exposed through
        /// Kind.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public int CharstringType {
            get {
                return charstringFormat;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public Rectangle BoundingBox {
            get {
                return boundingBox;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public double ExtraScale {
            get {
                return extraScale;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int StrokeWidth {
            get {
                return strokeWidth;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int CharsetOffset {
            get {
                return charsetOffset;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int EncodingOffset {
            get {
                return encodingOffset;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int CharStringsOffset {
            get {
                return charStringsOffset;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int PrivateSize {
            get {
                return privateSize;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int PrivateOffset {
            get {
                return privateOffset;
            }
            }

        /// <summary>
        /// Returns the UniqueId operand, 0 when absent.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public int FontFlag {
            get {
                return uniqueId;
            }
            }

        /// <summary>
        /// Resolves the sid stored under the PostScript operator.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public string FontName {
            get {
                return GetString(postScriptSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string BaseFontName {
            get {
                return GetString(baseFontNameSid);
            }
            }

        /// <summary>
        /// Stays null when the Top DICT has no BaseFontBlend operator.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public double[] ExtraArray {
            get {
                return baseFontBlend;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Registry {
            get {
                return GetString(registrySid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public string Ordering {
            get {
                return GetString(orderingSid);
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int Supplement {
            get {
                return supplement;
            }
            }

        /// <summary>
        /// MinFeature, Ordinal, BlendMode, Flags and Dimension return the CID font version,
        /// revision, type, count and UID base operands in that order.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public int MinFeature {
            get {
                return cidFontVersion;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int Ordinal {
            get {
                return cidFontRevision;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int BlendMode {
            get {
                return cidFontType;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int Flags {
            get {
                return cidCount;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int Dimension {
            get {
                return uidBase;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int FdArrayOffset {
            get {
                return fdArrayOffset;
            }
            }

        [SinceVersion(FontEncodingTable.TopDict)]
        public int FdSelectOffset {
            get {
                return fdSelectOffset;
            }
            }

        /// <summary>
        /// Resolves the sid stored under the FontName operator, which Subset also prefixes.
        /// </summary>
        [SinceVersion(FontEncodingTable.TopDict)]
        public string ExtraString {
            get {
                return GetString(fontNameSid);
            }
            }

        // STRING INDEX

        [SinceVersion(FontEncodingTable.Strings)]
        public List<string> CustomStrings {
            get {
                return strings;
            }
            }

        // GLOBAL SUBR INDEX

        [SinceVersion(FontEncodingTable.GlobalSubrs)]
        public StreamList GlobalSubrs {
            get {
                return globalSubrs;
            }
            }

        // ENCODING INDEX

        [SinceVersion(FontEncodingTable.Encoding)]
        public TableEncoding Encoding {
            get {
                return encoding;
            }
            }

        // CHARSET INDEX

        [SinceVersion(FontEncodingTable.Charset)]
        public CharsetMap Charset {
            get {
                return charset;
            }
            }

        // CHARSTRING INDEX

        [SinceVersion(FontEncodingTable.CharStrings)]
        public StreamList CharStrings {
            get {
                return charStrings;
            }
            }

        // PRIVATE DICT

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] BlueValues {
            get {
                return blueValues;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] OtherBlues {
            get {
                return otherBlues;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] FamilyBlues {
            get {
                return familyBlues;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] FamilyOtherBlues {
            get {
                return familyOtherBlues;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double BlueScale {
            get {
                return blueScale;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int BlueShift {
            get {
                return blueShift;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int BlueFuzz {
            get {
                return blueFuzz;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double StdHw {
            get {
                return stdHw;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double StdVw {
            get {
                return stdVw;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] StemSnapH {
            get {
                return stemSnapH;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double[] StemSnapV {
            get {
                return stemSnapV;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public bool ForceBold {
            get {
                return forceBold;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int LanguageGroup {
            get {
                return languageGroup;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public double ExpansionFactor {
            get {
                return expansionFactor;
            }
            }

        /// <summary>
        /// Returns the InitialRandomSeed operand of the Private DICT.
        /// </summary>
        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int UniqueId {
            get {
                return initialRandomSeed;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int SubrsOffset {
            get {
                return subrsOffset;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int DefaultWidthX {
            get {
                return defaultWidthX;
            }
            }

        [SinceVersion(FontEncodingTable.PrivateDict)]
        public int NominalWidthX {
            get {
                return nominalWidthX;
            }
            }

        /// <summary>
        /// Empty until LoadLocalSubrs has run; this getter does not trigger loading.
        /// </summary>
        [SinceVersion(FontEncodingTable.LocalSubrs)]
        public StreamList LocalSubrs {
            get {
                return localSubrs;
            }
            }

        [SinceVersion(FontEncodingTable.FdArray)]
        public List<NumericTableMap> FdArray {
            get {
                return fdArray;
            }
            }

        public List<NumericTableMap> FdPrivates {
            get {
                return fdPrivates;
            }
            }

        /// <summary>
        /// Null unless the Top DICT has FDSelect; when set, it decides which Subrs list each glyph
        /// uses.
        /// </summary>
        [SinceVersion(FontEncodingTable.FdSelect)]
        public byte[] FdSelect {
            get {
                return fdSelect;
            }
            }

        /// <summary>
        /// Closes the source stream that later charstring, subroutine and unsubsetted Save calls
        /// read from, so it must be the last call.
        /// </summary>
        public void Close() {
            stream.Close();
        }


        /// <summary>
        /// Keeps only the listed glyphs, in list order: new glyph i is old glyph glyphs[i], and a
        /// repeated index is copied twice. Save must run afterwards to emit the reduced font.
        /// </summary>
        public void Subset(List<int> glyphs, IFontInfo fontInfo) {
            subsetted = true;
            glyphCount = glyphs.Count;
            // The same prefix is put before each font name and the full name and FontName strings
            // so they stay consistent.
            string prefix = Font.CreateSubsetPrefix(fontInfo);
            List<string> lst1 = new List<string>();
            foreach (string s in fontNames) {
                lst1.Add(prefix + s);
            }
            fontNames = lst1;
            // Encoding and charset are reduced before charStrings is replaced, using the old glyph
            // indexes in the list.
            encoding.Subset(glyphs);
            charset.Reorder(glyphs);
            StreamList ar1 = new StreamList();
            foreach (int i in glyphs) {
                ar1.Add(charStrings[i]);
            }
            charStrings = ar1;
            // Only the first Top DICT gets its Encoding and Charset entries reset to 0; Save later
            // calls WriteOffset for these operators with the values it computes.
            NumericTableMap dic = topDicts[0] as NumericTableMap;
            List<double> zero = new List<double> { 0 };
            dic[CffTables.CffOperator.Encoding] = zero;
            dic[CffTables.CffOperator.Charset] = zero;
            // SetString changes only custom strings, so a name stored as a standard string keeps
            // its text without the prefix.
            SetString(fullNameSid, prefix + GetString(fullNameSid));
            SetString(fontNameSid, prefix + GetString(fontNameSid));
            // Cached metrics were keyed by old glyph indexes and would now describe the wrong
            // glyphs.
            glyphCache.Clear();
        }

        public int GlyphCount {
            get {
                return glyphCount;
            }
            }

        /// <summary>
        /// Picks the Subrs list by glyph: the top-level list when there is no FDSelect, otherwise
        /// the list of the glyph's font dict. The index must already include any bias.
        /// </summary>
        private byte[] ReadLocalSubr(int index, int glyph) {
            Stream s;
            if (fdSelect == null) {
                s = localSubrs[index];
            } else {
                s = fdSubrs[fdSelect[glyph]][index];
            }
            if (s == null) {
                throw new Exception("Incorrect SubRoutine Number");
            }
            // Index entries are streams reused across calls, so each read rewinds before copying
            // the whole entry.
            s.Seek(0, SeekOrigin.Begin);
            byte[] byteArr = new byte[s.Length];
            s.Read(byteArr, 0, (int)s.Length);
            return byteArr;
        }

        /// <summary>
        /// Applies the charstring bias for local subroutine calls, based on the size of the list
        /// the glyph will use: Type1 uses 0, fewer than 1240 entries 107, fewer than 33900 entries
        /// 1131, otherwise 32768. With 500 subroutines, operand -107 reads entry 0.
        /// </summary>
        public CharStringDecoder GetLocalSubr(int index, int glyph, CharStringDecoder parent) {
            int i = 32768;
            // Loading first makes localSubrs.Count reflect the real INDEX instead of the empty
            // initial list.
            LoadLocalSubrs();
            int count = localSubrs.Count;
            if (fdSelect != null) {
                count = fdSubrs[fdSelect[glyph]].Count;
            }
            if (kind == CharStringType.Type1) {
                i = 0;
            } else if (count < 1240) {
                i = 107;
            } else if (count < 33900) {
                i = 1131;
            }
            return CharStringDecoder.Create(kind, ReadLocalSubr(index + i, glyph), glyph, parent);
        }

        /// <summary>
        /// Reads the entry at the raw index with no bias, resolved through glyph 0, so with
        /// FDSelect it uses glyph 0's font dict.
        /// </summary>
        public CharStringDecoder GetLocalSubr(int index) {
            LoadLocalSubrs();
            return CharStringDecoder.Create(kind, ReadLocalSubr(index, 0), 0, this);
        }

        /// <summary>
        /// Needs FDSelect: it picks the first glyph mapped to the requested font dict so that
        /// ReadLocalSubr, which routes by glyph, reaches that dict's list. Entries are returned
        /// unbiased in index order.
        /// </summary>
        public List<CharStringDecoder> GetFdSubrs(int fdIndex) {
            int off = 0;
            for (int i = 0; i < glyphCount; i++) {
                if (fdSelect[i] == fdIndex) {
                    off = i;
                    break;
                }
            }
            List<CharStringDecoder> lst = new List<CharStringDecoder>();
            for (int i = 0; i < fdSubrs[fdIndex].Count; i++) {
                lst.Add(CharStringDecoder.Create(kind, ReadLocalSubr(i, off), off, this));
            }
            return lst;
        }


        /// <summary>
        /// The code is first mapped to a glyph index through the encoding, then decoded like any
        /// glyph.
        /// </summary>
        public CharStringDecoder GetCharStringByCode(int code) {
            return GetCharString(encoding.GetCodeByUnicode(code));
        }

        /// <summary>
        /// Throws for a missing entry; the decoder gets this reader so nested subroutine calls can
        /// be resolved through it.
        /// </summary>
        public CharStringDecoder GetCharString(int glyphIndex) {
            Stream s = charStrings[glyphIndex];
            if (s == null) {
                throw new Exception("Incorrect CharString");
            }
            s.Seek(0, SeekOrigin.Begin);
            byte[] byteArr = new byte[s.Length];
            s.Read(byteArr, 0, (int)s.Length);
            CharStringDecoder res = CharStringDecoder.Create(kind, byteArr, glyphIndex, this);
            return res;
        }

        /// <summary>
        /// Type1 charstrings have no global subroutines, so the request is rejected before
        /// indexing.
        /// </summary>
        private byte[] ReadGlobalSubr(int index) {
            if (kind == CharStringType.Type1) {
                throw new Exception("Type1 Charstring doesn't contain Global SubRoutine");
            }
            Stream s = globalSubrs[index];
            if (s == null) {
                throw new Exception("Incorrect Global SubRoutine Number");
            }
            s.Seek(0, SeekOrigin.Begin);
            byte[] byteArr = new byte[s.Length];
            s.Read(byteArr, 0, (int)s.Length);
            return byteArr;
        }

        /// <summary>
        /// Uses the same bias steps as local subroutines, sized by the global count and never 0,
        /// since global subroutines are always decoded as Type 2.
        /// </summary>
        public CharStringDecoder GetGlobalSubr(int index, CharStringDecoder parent) {
            int i = 32768;
            int count = globalSubrs.Count;
            if (count < 1240) {
                i = 107;
            } else if (count < 33900) {
                i = 1131;
            }
            return CharStringDecoder.Create(CharStringType.Type2, ReadGlobalSubr(index + i), 0, parent);
        }

        /// <summary>
        /// Reads the entry at the raw index with no bias.
        /// </summary>
        public CharStringDecoder GetGlobalSubr(int index) {
            return CharStringDecoder.Create(CharStringType.Type2, ReadGlobalSubr(index), 0, this);
        }

        /// <summary>
        /// Glyphs past glyphCount and glyphs whose charstring sets no width (Width of -1) get
        /// defaultWidthX; otherwise the charstring width is added to nominalWidthX, so nominal 500
        /// with width 120 gives 620.
        /// </summary>
        public int GetGlyphAdvance(int glyphIndex) {
            if (glyphIndex >= glyphCount) {
                return defaultWidthX;
            }
            int width = GetGlyphInfo(glyphIndex).Width;
            if (width == -1) {
                return defaultWidthX;
            }
            return nominalWidthX + width;
        }

        /// <summary>
        /// Interprets the charstring the first time a glyph is asked for and serves the stored
        /// result afterwards, until Subset clears the cache.
        /// </summary>
        public GlyphData GetGlyphInfo(int glyphIndex) {
            if (!glyphCache.ContainsKey(glyphIndex)) {
                CharStringDecoder handler = GetCharString(glyphIndex);
                GlyphData glyph = new GlyphData(handler);
                handler.Execute(glyph);
                glyphCache[glyphIndex] = glyph;
            }
            return glyphCache[glyphIndex];
        }

        public Rectangle GetGlyphBounds(int glyphIndex) {
            GlyphData handler = GetGlyphInfo(glyphIndex);
            return handler.BBox;
        }

        public double FontScale {
            get {
                return italicAngle;
            }
            }

        /// <summary>
        /// 0 means not yet parsed, so a weight name that parses to 0 is parsed again on every read.
        /// </summary>
        public int WeightNumber {
            get {
                if (weightNumber == 0) {
                    weightNumber = FontWeightParser.Parse(GetString(weightSid));
                }
                return weightNumber;
            }
            }

        /// <summary>
        /// Inverts the horizontal scale and truncates: 0.001 gives 1000, and 0.000488281 gives
        /// 2048.
        /// </summary>
        public int UnitsPerEm {
            get {
                return (int)(1 / fontMatrix[0]);
            }
            }

        /// <summary>
        /// Horizontal over vertical scale as a percentage; equal scales give 100.
        /// </summary>
        public double ScaleRatio {
            get {
                return (fontMatrix[0] / fontMatrix[3]) * 100;
            }
            }

        public Rectangle BoundsRectangle {
            get {
                return boundingBox;
            }
            }

        public string FontFamily {
            get {
                return GetString(familyNameSid);
            }
            }

        public string FullNameText {
            get {
                return GetString(fullNameSid);
            }
            }

        /// <summary>
        /// Descent returns the Private DICT StdVW value and Ascent the StdHW value, 0 when absent.
        /// </summary>
        public double Descent {
            get {
                return stdVw;
            }
            }

        public double Ascent {
            get {
                return stdHw;
            }
            }

        /// <param name="output">Передаваемый поток.</param>
        public void Save(Stream output) {
            // Before Subset, the whole source is copied byte for byte; this reads from position 0
            // and leaves the source stream at its end.
            if (!subsetted) {
                byte[] byteArr = new byte[stream.Length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(byteArr, 0, byteArr.Length);
                output.Write(byteArr, 0, byteArr.Length);
                return;
            }
            
            // Offsets written below are relative to this start position, so the CFF data can be
            // appended to an output that already holds other bytes.
            int pos = (int)output.Position;

            // Костанить необязательные поля
            CffWriter writer = new CffWriter(output);
            // The subset output writes no FDArray or FDSelect structures, so their operators are
            // dropped from the dicts and their offsets cleared before serialising.
            foreach (NumericTableMap Dic in topDicts) {
                Dic.Remove(CffTables.CffOperator.FdArray);
                Dic.Remove(CffTables.CffOperator.FdSelect);
            }
            fdArrayOffset = 0;
            fdSelectOffset = 0;

            // Header
            writer.WriteHeader();
            
            // Name Index
            StreamList nameIndex = new StreamList();
            // Names are written as they now stand, including any subset prefix.
            foreach (string name in fontNames) {
                byte[] byteArr = AsciiHelper.StringToBytes(name);
                nameIndex.Add(new MemoryStream(byteArr));
            }
            writer.WriteIndex(nameIndex);

            // Top DICT Index
            StreamList topDictIndex = new StreamList();
            int len = 0;
            CffWriter dictWriter;
            bool chk = true;
            // Each Top DICT is serialised to memory first so the INDEX can be built; the main
            // writer takes over the offset bookkeeping of the first dict only.
            foreach (NumericTableMap Dic in topDicts) {
                MemoryStream mem = new MemoryStream();
                dictWriter = new CffWriter(mem);
                dictWriter.WriteDict(Dic);
                if (chk) { writer.Offsets = dictWriter.Offsets; chk = false; }
                topDictIndex.Add(mem);
                len += (int)mem.Length;
            }
            writer.WriteIndex(topDictIndex);
            // An INDEX places its object data contiguously at its end, so the current position
            // minus the total dict length is where the first dict's bytes start; offsets recorded
            // during serialising are moved to that absolute position.
            writer.ShiftOffsets((int)output.Position - len);

            // String Index
            StreamList stringIndex = new StreamList();
            foreach (string name in strings) {
                stringIndex.Add(new MemoryStream(AsciiHelper.StringToBytes(name)));
            }
            writer.WriteIndex(stringIndex);

            // Global SubRoutine
            writer.WriteIndex(globalSubrs);

            // Encoding
            if (encoding.Format != -1) {
                // A format other than -1 means a predefined encoding, so its identifier is written
                // in place of an offset and no table follows.
                writer.WriteOffset(CffTables.CffOperator.Encoding, encoding.Format);
            } else {
                // Otherwise the offset of the table about to be written, relative to the start, is
                // recorded and the table follows at once.
                writer.WriteOffset(CffTables.CffOperator.Encoding, (int)output.Position - pos);
                encoding.Save(output);
            }

            // Charset
            if (charset.Format != -1) {
                // Same rule as the encoding: a predefined charset writes its identifier, a custom
                // one is written here with its relative offset.
                writer.WriteOffset(CffTables.CffOperator.Charset, charset.Format);
            } else {
                writer.WriteOffset(CffTables.CffOperator.Charset, (int)output.Position - pos);
                charset.Save(output);
            }

            // Charstring
            if (charStrings != null) {
                // Written only when the source had CharStrings; the offset is relative to the
                // start of the CFF data.
                writer.WriteOffset(CffTables.CffOperator.CharStrings, (int)output.Position - pos);
                writer.WriteIndex(charStrings);
            }

            // Private Dict
            if (privateDict != null) {
                int privateStart = (int)output.Position;
                int privateRelative = privateStart - pos;
                writer.WriteDict(privateDict);
                // The Private operator gets the dict's written size and its start relative to the
                // CFF data, known only after writing it.
                writer.PatchPrivateOffsets((int)output.Position - privateStart, privateRelative);

                // Local Subrs are copied from the source, so they are loaded here if no decode
                // call loaded them yet.
                LoadLocalSubrs();
                if (localSubrs.Count != 0) {
                    // Subrs is stored relative to the Private DICT start: with the data starting
                    // at 0, the dict at 1000 and 40 bytes long, the INDEX starts at 1040 and Subrs
                    // is 40.
                    writer.WriteOffset(CffTables.CffOperator.Subrs, (int)output.Position - privateRelative - pos);
                    writer.WriteIndex(localSubrs);
                }
            }
        }
    }
}
