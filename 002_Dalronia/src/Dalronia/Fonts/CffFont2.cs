/*
 * Parses a CFF font program from a seekable stream and exposes its header, dictionaries, string
 * table, subroutines and charstrings; it can also subset the font and write it back out. The
 * constructor reads the tables eagerly in file order, seeking to the offsets named in the Top
 * DICT. The Private DICT's local Subrs INDEX is the exception: LoadLocalSubrs reads it on first
 * use. GetCharString and GetGlobalSubr turn subroutine numbers from charstring operands into
 * decoders over the matching bytes, and GetGlyphMetrics caches rendered paths for width and bounds
 * queries. Subset renumbers glyphs in place and marks the font, so Save rebuilds the file with
 * patched offsets instead of copying the source bytes.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Dalronia.IO;

namespace Dalronia.Fonts {
    /// <summary>
    /// Implements IGlyphMetrics by rendering each glyph's charstring into a PathBuilder and reading
    /// width and bounds from it. Every other member mirrors a value parsed from, or rebuilt for,
    /// the CFF tables.
    /// </summary>
    internal class CffFont2 : IGlyphMetrics {

        /// <summary>
        /// Set by Subset. While it is false, Save copies the source stream byte for byte.
        /// </summary>
        private bool isSubset;
        /// <summary>
        /// Source stream, kept for the lazy reads of local subrs and charstrings and for the
        /// unsubsetted Save. Every table is reached with an absolute Seek, so the stream must be
        /// seekable and still open.
        /// </summary>
        private System.IO.Stream stream;

        private int majorVersion;
        private int minorVersion;
        private int headerSize;
        /// <summary>
        /// Offset size from the header. The constructor rejects values above 4, and it rejects the
        /// -1 that ReadByte returns at end of stream.
        /// </summary>
        private int offSize;

        /// <summary>
        /// Rendered glyph paths keyed by glyph index. Subset clears it because each index then
        /// names a different glyph.
        /// </summary>
        private Dictionary<int, PathBuilder> glyphCache = new Dictionary<int, PathBuilder>();

        private List<string> fontNames = new List<string>();
        /// <summary>
        /// One OperatorDictionary per Top DICT INDEX entry. The constructor reads all of them into
        /// the same fields, so a later dictionary overrides an earlier one. Subset and Save's
        /// offset patching work only on the first.
        /// </summary>
        private ArrayList topDicts = new ArrayList();
        private DataStreamList globalSubrs;
        private DataStreamList charStrings;
        private CharsetMap charset;
        private CustomEncoding encoding;
        private OperatorDictionary privateDict;
        /// <summary>
        /// Custom strings from the String INDEX. SID s maps to entry s minus the standard string
        /// count.
        /// </summary>
        private List<string> strings = new List<string>();

        private int glyphCount;
        /// <summary>
        /// localSubrs starts as an empty list and is filled at most once by LoadLocalSubrs. This
        /// flag stops a second read even when there is no Subrs operator.
        /// </summary>
        private bool localSubrsLoaded;
        private DataStreamList localSubrs = new DataStreamList();

        private int weightClass;

        /// <summary>
        /// SID fields default to -1, and GetString reports -1 as "&lt;Not Specified&gt;" when the
        /// Top DICT lacks the operator.
        /// </summary>
        private int versionSid = -1;
        private int noticeSid = -1;
        private int copyrightSid = -1;
        private int fullNameSid = -1;
        private int familyNameSid = -1;
        private int weightSid = -1;
        /// <summary>
        /// These numeric defaults, and the ones below, stay in effect whenever the dictionary omits
        /// the matching operator.
        /// </summary>
        private int underlinePosition = -100;
        private int underlineThickness = 50;

        private int paintType;
        private CharStringType charStringFormat = CharStringType.Type2;
        /// <summary>
        /// With the default x scale of 0.001, UnitsPerEm is 1000 and ScalePercent is 100.
        /// </summary>
        private double[] fontMatrix = new double[] { 0.001, 0, 0, 0.001, 0, 0 };
        private int charstringType;
        private Rectangle fontBBox = new Rectangle(0, 0, 0, 0);
        private double underlinePositionExact;
        private int fontDictCount;
        /// <summary>
        /// Offsets read from the Top DICT are measured from the start of the CFF data, which the
        /// constructor takes to be position 0 of the stream.
        /// </summary>
        private int charsetOffset;
        private int encodingOffset;
        private int charStringsOffset;
        private int designerSid = -1;
        private int trademarkSid = -1;
        private int registrySid = -1;
        private int orderingSid = -1;
        private int privateSize;
        private int privateOffset;
        private int strokeWidth;
        private double[] cidFontMatrix;
        private int supplement;

        private int cidFontVersion;
        private int cidFontRevision;
        private int cidFontType;
        private int cidCount = 8720;
        private int uidBase;
        private int fdArrayOffset;
        private int fdSelectOffset;
        private int fontNameSid = -1;

        private double blueScale = 0.039625;
        private int blueShift = 7;
        private int blueFuzz = 1;
        private int languageGroup;
        private int initialRandomSeed;
        /// <summary>
        /// Offset of the local Subrs INDEX measured from the start of the Private DICT, not from
        /// the start of the file.
        /// </summary>
        private int localSubrsOffset;
        private int defaultWidthX;
        private int nominalWidthX;
        private double miterLimit = 0.06;

        /// <summary>
        /// Set only when a Top DICT carries an ROS operator.
        /// </summary>
        internal bool isCidFont;
        private double italicAngle;

        private double[] blueValues;
        private double[] otherBlues;
        private double[] familyBlues;
        private double[] familyOtherBlues;
        private double stdHw;
        private double stdVw;
        private double[] stemSnapH;
        private double[] stemSnapV;
        private bool isFixedPitch;
        private bool forceBold;

        /// <summary>
        /// Parallel lists indexed by FD number: each FD's font DICT, its Private DICT and its local
        /// Subrs INDEX. The Subrs entry is null when that FD's Private DICT has no Subrs operator.
        /// </summary>
        private List<OperatorDictionary> fdDicts;
        private List<OperatorDictionary> fdPrivateDicts;
        private List<DataStreamList> fdLocalSubrs;
        /// <summary>
        /// Maps glyph index to FD number. It is null when the Top DICT has no FDSelect, and then
        /// the single Private DICT's local subrs serve every glyph.
        /// </summary>
        private byte[] fdSelect;

        /// <summary>
        /// Reads the 4-byte header, the Name, Top DICT, String and Global Subr INDEXes, then
        /// charstrings, charset, encoding, FDArray, FDSelect and the Private DICT. Throws when the
        /// offset size is unknown or the header size is under 4.
        /// </summary>
        public CffFont2(System.IO.Stream stream) {
            this.stream = stream;
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            majorVersion = stream.ReadByte();
            minorVersion = stream.ReadByte();
            headerSize = stream.ReadByte();
            offSize = stream.ReadByte();

            if (offSize < 0 || offSize > 4) {
                throw new System.Exception("Unknown CFF offsets format");
            }

            if (headerSize < 4) {
                throw new System.Exception("Incorrect CFF header size");
            }

            // Bytes past the fixed 4-byte header are read and discarded, so the Name INDEX starts
            // exactly at offset headerSize.
            byte[] data = new byte[headerSize - 4];
            stream.Read(data, 0, headerSize - 4);

            // Each Name INDEX entry is one font name, decoded with Utils.BytesToString.
            DataStreamList names = CffReader.ReadIndex(stream);
            foreach (SubStream s in names) {
                data = new byte[(int)s.Length];
                s.Read(data, 0, (int)data.Length);
                fontNames.Add(Utils.BytesToString(data));
            }

            //Top DICT Index
            DataStreamList topDictIndex = CffReader.ReadIndex(stream);
            // The String INDEX follows the Top DICT INDEX directly. This position is saved and
            // restored before that read, whatever the dictionary parsing does to the stream
            // position.
            int afterTopDicts = (int)stream.Position;

            for (int i = 0; i < topDictIndex.Count; i++) {
                topDicts.Add(CffReader.ReadTopDict(topDictIndex[i]));
            }

            // Each dictionary only overwrites the fields for operators it contains. Fields it
            // omits keep their defaults or the values from an earlier dictionary.
            foreach (OperatorDictionary dict in topDicts) {
                ReadInt(dict, CffOperators.DictOperator.Version, ref versionSid);
                ReadInt(dict, CffOperators.DictOperator.Notice, ref noticeSid);
                ReadInt(dict, CffOperators.DictOperator.Copyright, ref copyrightSid);
                ReadInt(dict, CffOperators.DictOperator.FullName, ref fullNameSid);
                ReadInt(dict, CffOperators.DictOperator.FamilyName, ref familyNameSid);
                ReadInt(dict, CffOperators.DictOperator.Weight, ref weightSid);
                ReadInt(dict, CffOperators.DictOperator.UnderlinePosition, ref underlinePosition);
                ReadInt(dict, CffOperators.DictOperator.UnderlineThickness, ref underlineThickness);

                ReadInt(dict, CffOperators.DictOperator.PaintType, ref paintType);
                ReadInt(dict, CffOperators.DictOperator.CharstringType, ref charstringType);
                ReadInt(dict, CffOperators.DictOperator.FontDictCount, ref fontDictCount);
                ReadInt(dict, CffOperators.DictOperator.Charset, ref charsetOffset);
                ReadInt(dict, CffOperators.DictOperator.Encoding, ref encodingOffset);
                ReadInt(dict, CffOperators.DictOperator.CharStrings, ref charStringsOffset);
                ReadInt(dict, CffOperators.DictOperator.Designer, ref designerSid);
                ReadInt(dict, CffOperators.DictOperator.Trademark, ref trademarkSid);
                ReadInt(dict, CffOperators.DictOperator.CidFontVersion, ref cidFontVersion);
                ReadInt(dict, CffOperators.DictOperator.CidFontRevision, ref cidFontRevision);
                ReadInt(dict, CffOperators.DictOperator.CidFontType, ref cidFontType);
                ReadInt(dict, CffOperators.DictOperator.CidCount, ref cidCount);
                ReadInt(dict, CffOperators.DictOperator.UidBase, ref uidBase);
                ReadInt(dict, CffOperators.DictOperator.FdArray, ref fdArrayOffset);
                ReadInt(dict, CffOperators.DictOperator.FdSelect, ref fdSelectOffset);
                ReadInt(dict, CffOperators.DictOperator.FontName, ref fontNameSid);

                ReadDouble(dict, CffOperators.DictOperator.ItalicAngle, ref italicAngle);
                ReadDouble(dict, CffOperators.DictOperator.UnderlinePositionExact, ref underlinePositionExact);

                ReadArray(dict, CffOperators.DictOperator.FontMatrix, ref fontMatrix);
                // Boolean operators hold a number, and any non-zero value counts as true.
                if (dict.ContainsKey(CffOperators.DictOperator.IsFixedPitch)) {
                    isFixedPitch = dict[CffOperators.DictOperator.IsFixedPitch][0] != 0;
                }
                if (dict.ContainsKey(CffOperators.DictOperator.CharStringFormat)) {
                    charStringFormat = (CharStringType)(int)dict[CffOperators.DictOperator.CharStringFormat][0];
                }
                // FontBBox operands are xMin, yMin, xMax, yMax and become a Rectangle of origin
                // plus size. For example, [-50, -200, 1000, 900] gives x -50, y -200, width 1050,
                // height 1100.
                if (dict.ContainsKey(CffOperators.DictOperator.FontBBox)) {
                    List<double> values = dict[CffOperators.DictOperator.FontBBox];
                    fontBBox = new Rectangle((int)values[0], (int)values[1], (int)(values[2] - values[0]), (int)(values[3] - values[1]));
                }

                // Private carries two operands, size then offset. The dictionary itself is parsed
                // after the other tables.
                if (dict.ContainsKey(CffOperators.DictOperator.Private)) {
                    List<double> values = dict[CffOperators.DictOperator.Private];
                    privateSize = (int)values[0];
                    privateOffset = (int)values[1];
                }
                if (dict.ContainsKey(CffOperators.DictOperator.StrokeWidth)) {
                    strokeWidth = (int)dict[CffOperators.DictOperator.StrokeWidth][0];
                }
                if (dict.ContainsKey(CffOperators.DictOperator.CidFontMatrix)) {
                    List<double> values = dict[CffOperators.DictOperator.CidFontMatrix];
                    cidFontMatrix = new double[values.Count];
                    for (int j = 0; j < values.Count; j++) {
                        cidFontMatrix[j] = values[j];
                    }
                }
                // ROS operands are the registry SID, the ordering SID and the supplement number.
                // The presence of ROS is what marks the font as CID-keyed.
                if (dict.ContainsKey(CffOperators.DictOperator.Ros)) {
                    List<double> values = dict[CffOperators.DictOperator.Ros];
                    registrySid = (int)values[0];
                    orderingSid = (int)values[1];
                    supplement = (int)values[2];
                    isCidFont = true;
                }
            }

            stream.Seek(afterTopDicts, System.IO.SeekOrigin.Begin);
            DataStreamList stringIndex = CffReader.ReadIndex(stream);
            foreach (SubStream s in stringIndex) {
                data = new byte[(int)s.Length];
                s.Read(data, 0, (int)data.Length);
                strings.Add(Utils.BytesToString(data));
            }

            
            // The Global Subr INDEX immediately follows the String INDEX, so it is read from
            // wherever the previous ReadIndex left the stream.
            globalSubrs = CffReader.ReadIndex(stream);

            // Without a CharStrings offset, charStrings stays null and glyphCount stays 0. That
            // count also sizes the charset and the FDSelect array.
            glyphCount = 0;
            if (charStringsOffset != 0) {
                stream.Seek(charStringsOffset, System.IO.SeekOrigin.Begin);
                charStrings = CffReader.ReadIndex(stream);
                glyphCount = charStrings.Count;
            }

            // Charset values 0 to 2 name predefined charsets rather than offsets, so only larger
            // values are read from the stream.
            if (charsetOffset > 2) {
                charset = new CharsetMap(stream, charsetOffset, glyphCount);
            } else {
                charset = new CharsetMap(charsetOffset, glyphCount);
            }

            // Encoding values 0 and 1 name predefined encodings. A larger value is an offset, and
            // the encoding's byte length is measured here so it can be handed over as a SubStream.
            if (encodingOffset > 1) {
                stream.Seek(encodingOffset, System.IO.SeekOrigin.Begin);
                data = new byte[2];
                stream.Read(data, 0, 2);
                // The low bits of the format byte pick 1 byte per code (format 0) or 2 bytes per
                // range (format 1), and the second byte is that count. For example, format 1 with
                // 3 ranges gives 2 + 3 * 2 = 8 bytes.
                int encodingSize = 2 + data[1] * ((1 + data[0]) & 15);
                int supplementSize = 0;
                // A high bit set in the format byte means a supplement block follows. That block
                // is 1 count byte plus 3 bytes per entry, so 2 supplements add 7 bytes.
                if ((data[0] & 0xF0) != 0) {
                    stream.Seek(encodingSize - 2, System.IO.SeekOrigin.Current);
                    supplementSize = stream.ReadByte() * 3 + 1;
                }
                encoding = new CustomEncoding(charset, SubStream.Create(stream, encodingOffset, encodingSize + supplementSize), this);
            } else {
                encoding = new CustomEncoding(charset, encodingOffset, this);
            }

            // A non-zero FDArray offset means each glyph's Private DICT and local subrs come from
            // the FD that FDSelect picks for it.
            if (fdArrayOffset != 0) {
                fdDicts = new List<OperatorDictionary>();
                fdPrivateDicts = new List<OperatorDictionary>();
                fdLocalSubrs = new List<DataStreamList>();
                // The SubStream runs to the end of the file because the INDEX length is only known
                // once its header has been read.
                DataStreamList fdArrayIndex = CffReader.ReadIndex(SubStream.Create(stream, fdArrayOffset, (int)stream.Length - fdArrayOffset));
                foreach (System.IO.Stream s in fdArrayIndex) {
                    fdDicts.Add(CffReader.ReadTopDict(s));
                }

                foreach (OperatorDictionary fdDict in fdDicts) {
                    // Each FD dict's Private operator gives the size and absolute offset of that
                    // FD's Private DICT.
                    List<double> values = fdDict[CffOperators.DictOperator.Private];
                    int fdPrivateOffset = (int)values[1];
                    OperatorDictionary fdPrivate = CffReader.ReadTopDict(SubStream.Create(stream, fdPrivateOffset, (int)values[0]));
                    fdPrivateDicts.Add(fdPrivate);
                    List<double> subrsValues;
                    if (fdPrivate.TryGetValue(CffOperators.DictOperator.Subrs, out subrsValues)) {
                        // An FD's Subrs offset is relative to its own Private DICT. For example, a
                        // Private DICT at 5000 with Subrs 120 puts the INDEX at 5120.
                        int subrsOffset = fdPrivateOffset + (int)subrsValues[0];
                        fdLocalSubrs.Add(CffReader.ReadIndex(SubStream.Create(stream, subrsOffset, (int)stream.Length - subrsOffset)));
                    } else {
                        // A null entry keeps fdLocalSubrs aligned with fdDicts by FD number.
                        fdLocalSubrs.Add(null);
                    }
                }
            }

            
            // Format 0 stores one FD byte per glyph. Any other format is read as ranges: a count,
            // the first glyph, then pairs of FD and next first glyph. For example, count 2, first
            // 0, (0, 5), (1, 9) assigns glyphs 0-4 to FD 0 and glyphs 5-8 to FD 1.
            if (fdSelectOffset != 0) {
                fdSelect = new byte[glyphCount];
                stream.Seek(fdSelectOffset, System.IO.SeekOrigin.Begin);
                int format = stream.ReadByte();
                if (format == 0) {
                    stream.Read(fdSelect, 0, glyphCount);
                } else {
                    int rangeCount = (int)FontReader.ReadUInt16(stream);
                    int first = (int)FontReader.ReadUInt16(stream);
                    for (int r = 0; r < rangeCount; r++) {
                        byte fd = (byte)stream.ReadByte();
                        int next = (int)FontReader.ReadUInt16(stream);
                        // Range ends past glyphCount are clipped so the array bounds hold, and
                        // first carries over as the start of the next range.
                        while (first < next && first < glyphCount) {
                            fdSelect[first] = fd;
                            first++;
                        }
                    }
                }
            }

            // The Private DICT is read only when the Top DICT gave a non-zero offset. Otherwise
            // blue values and stem arrays stay null and the other hints keep their defaults.
            if (privateOffset != 0) {
                privateDict = CffReader.ReadTopDict(SubStream.Create(stream, privateOffset, privateSize));
                ReadArray(privateDict, CffOperators.DictOperator.BlueValues, ref blueValues);
                ReadArray(privateDict, CffOperators.DictOperator.OtherBlues, ref otherBlues);
                ReadArray(privateDict, CffOperators.DictOperator.FamilyBlues, ref familyBlues);
                ReadArray(privateDict, CffOperators.DictOperator.FamilyOtherBlues, ref familyOtherBlues);
                ReadArray(privateDict, CffOperators.DictOperator.StemSnapH, ref stemSnapH);
                ReadArray(privateDict, CffOperators.DictOperator.StemSnapV, ref stemSnapV);
                ReadInt(privateDict, CffOperators.DictOperator.BlueShift, ref blueShift);
                ReadInt(privateDict, CffOperators.DictOperator.BlueFuzz, ref blueFuzz);
                ReadInt(privateDict, CffOperators.DictOperator.LanguageGroup, ref languageGroup);
                ReadInt(privateDict, CffOperators.DictOperator.InitialRandomSeed, ref initialRandomSeed);
                // Only the Subrs offset is stored here. The INDEX itself is read by LoadLocalSubrs
                // when a charstring or Save first needs it.
                ReadInt(privateDict, CffOperators.DictOperator.Subrs, ref localSubrsOffset);
                ReadInt(privateDict, CffOperators.DictOperator.DefaultWidthX, ref defaultWidthX);
                ReadInt(privateDict, CffOperators.DictOperator.NominalWidthX, ref nominalWidthX);
                ReadDouble(privateDict, CffOperators.DictOperator.BlueScale, ref blueScale);
                ReadDouble(privateDict, CffOperators.DictOperator.StdHw, ref stdHw);
                ReadDouble(privateDict, CffOperators.DictOperator.StdVw, ref stdVw);
                ReadDouble(privateDict, CffOperators.DictOperator.MiterLimit, ref miterLimit);
                if (privateDict.ContainsKey(CffOperators.DictOperator.ForceBold)) {
                    forceBold = privateDict[CffOperators.DictOperator.ForceBold][0] != 0;
                }
            }
        }

        /// <summary>
        /// Takes the first operand when the operator is present, so the field keeps its previous
        /// value otherwise.
        /// </summary>
        private void ReadDouble(OperatorDictionary dict, CffOperators.DictOperator op, ref double value) {
            if (dict.ContainsKey(op)) {
                value = dict[op][0];
            }
        }

        /// <summary>
        /// Like ReadDouble, but the first operand is truncated toward zero to an int.
        /// </summary>
        private void ReadInt(OperatorDictionary dict, CffOperators.DictOperator op, ref int value) {
            if (dict.ContainsKey(op)) {
                value = (int)dict[op][0];
            }
        }

        /// <summary>
        /// Replaces the array with all of the operator's operands. The array is left unchanged when
        /// the operator is absent.
        /// </summary>
        private void ReadArray(OperatorDictionary dict, CffOperators.DictOperator op, ref double[] value) {
            if (dict.ContainsKey(op)) {
                value = dict[op].ToArray();
            }
        }

        /// <summary>
        /// Reads the Private DICT's local Subrs INDEX at most once. When there is no Subrs
        /// operator, localSubrs stays the empty list it was created as.
        /// </summary>
        private void LoadLocalSubrs() {
            if (localSubrsLoaded) return;
            localSubrsLoaded = true;

            if (localSubrsOffset == 0) return;

            // Subrs is relative to the Private DICT, hence the sum with privateOffset.
            stream.Seek(privateOffset + localSubrsOffset, System.IO.SeekOrigin.Begin);
            localSubrs = CffReader.ReadIndex(stream);
        }

        /// <summary>
        /// Resolves a SID. Negative SIDs, the default for absent operators, give "&lt;Not
        /// Specified&gt;". SIDs below the standard string count come from the built-in table, and
        /// the rest index the custom strings. An out-of-range SID yields "" instead of throwing.
        /// </summary>
        public string GetString(int sid) {
            if (sid < 0) return "<Not Specified>";
            int standardCount = CffOperators.StandardStrings.Length;

            if (sid < standardCount) {
                return CffOperators.StandardStrings[sid];
            } else {
                int index = sid - standardCount;
                return strings.Count > index ? strings[index] : "";
            }
        }

        /// <summary>
        /// Only custom strings can be replaced. Negative, standard or out-of-range SIDs are ignored
        /// silently, so a name held in a standard string keeps its text.
        /// </summary>
        private void SetString(int sid, string value) {
            if (sid < 0) return;
            int standardCount = CffOperators.StandardStrings.Length;

            if (sid < standardCount) {
                return;
            } else {
                int index = sid - standardCount;
                if (strings.Count <= index) return;
                strings[index] = value;
            }
        }

        /// <summary>
        /// Linear search over every SID, standard strings first. It returns the lowest matching
        /// SID, or 0 when nothing matches.
        /// </summary>
        internal int FindString(string name) {
            int count = CffOperators.StandardStrings.Length + strings.Count;
            for (int i = 0; i < count; i++) {
                if (GetString(i) == name) return i;
            }
            return 0;
        }

        /// <summary>
        /// These getters expose parsed values, tagged with the CFF section they came from. The
        /// string-valued ones resolve their SID through GetString on each call.
        /// </summary>
        [CffMemberAttribute(CffMemberKind.Header)]
        public int MajorVersion { get { return majorVersion; } }
        [CffMemberAttribute(CffMemberKind.Header)]
        public int MinorVersion { get { return minorVersion; } }
        [CffMemberAttribute(CffMemberKind.Header)]
        public int HeaderSize { get { return headerSize; } }
        [CffMemberAttribute(CffMemberKind.Header)]
        public int OffSizeBytes { get { return offSize; } }
        [CffMemberAttribute(CffMemberKind.Names)]
        public List<string> FontNames { get { return fontNames; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Version { get { return GetString(versionSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Notice { get { return GetString(noticeSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Copyright { get { return GetString(copyrightSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string FullName { get { return GetString(fullNameSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string FamilyName { get { return GetString(familyNameSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Weight { get { return GetString(weightSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public bool IsFixedPitch { get { return isFixedPitch; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public double ItalicAngle { get { return italicAngle; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int UnderlinePosition { get { return underlinePosition; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int UnderlineThickness { get { return underlineThickness; } }

        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int PaintType { get { return paintType; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public CharStringType CharStringFormat { get { return charStringFormat; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public double[] FontMatrix { get { return fontMatrix; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CharstringType { get { return charstringType; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public Rectangle BoundingBox { get { return fontBBox; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public double UnderlinePositionExact { get { return underlinePositionExact; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int FontDictCount { get { return fontDictCount; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CharsetOffset { get { return charsetOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int EncodingOffset { get { return encodingOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CharStringsOffset { get { return charStringsOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int PrivateSize { get { return privateSize; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int PrivateOffset { get { return privateOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int StrokeWidth { get { return strokeWidth; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Designer { get { return GetString(designerSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Trademark { get { return GetString(trademarkSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public double[] CidFontMatrix { get { return cidFontMatrix; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Registry { get { return GetString(registrySid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string Ordering { get { return GetString(orderingSid); } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int Supplement { get { return supplement; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CidFontVersion { get { return cidFontVersion; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CidFontRevision { get { return cidFontRevision; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CidFontType { get { return cidFontType; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int CidCount { get { return cidCount; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int UidBase { get { return uidBase; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int FdArrayOffset { get { return fdArrayOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public int FdSelectOffset { get { return fdSelectOffset; } }
        [CffMemberAttribute(CffMemberKind.TopDict)]
        public string FontName { get { return GetString(fontNameSid); } }

        [CffMemberAttribute(CffMemberKind.Strings)]
        public List<string> StringTable { get { return strings; } }
        [CffMemberAttribute(CffMemberKind.GlobalSubrs)]
        public DataStreamList GlobalSubrs { get { return globalSubrs; } }
        [CffMemberAttribute(CffMemberKind.Encoding)]
        public CustomEncoding Encoding { get { return encoding; } }
        [CffMemberAttribute(CffMemberKind.Charset)]
        public CharsetMap Charset { get { return charset; } }
        [CffMemberAttribute(CffMemberKind.CharStrings)]
        public DataStreamList CharStrings { get { return charStrings; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] BlueValues { get { return blueValues; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] OtherBlues { get { return otherBlues; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] FamilyBlues { get { return familyBlues; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] FamilyOtherBlues { get { return familyOtherBlues; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double BlueScale { get { return blueScale; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int BlueShift { get { return blueShift; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int BlueFuzz { get { return blueFuzz; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double StdHw { get { return stdHw; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double StdVw { get { return stdVw; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] StemSnapH { get { return stemSnapH; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double[] StemSnapV { get { return stemSnapV; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public bool ForceBold { get { return forceBold; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int LanguageGroup { get { return languageGroup; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public double MiterLimit { get { return miterLimit; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int InitialRandomSeed { get { return initialRandomSeed; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int LocalSubrsOffset { get { return localSubrsOffset; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int DefaultWidthX { get { return defaultWidthX; } }
        [CffMemberAttribute(CffMemberKind.PrivateDict)]
        public int NominalWidthX { get { return nominalWidthX; } }

        /// <summary>
        /// Stays empty until LoadLocalSubrs has run, for example through the biased GetCharString
        /// or Save.
        /// </summary>
        [CffMemberAttribute(CffMemberKind.LocalSubrs)]
        public DataStreamList LocalSubrs { get { return localSubrs; } }
        [CffMemberAttribute(CffMemberKind.FdArray)]
        public List<OperatorDictionary> FdDicts { get { return fdDicts; } }
        public List<OperatorDictionary> FdPrivateDicts { get { return fdPrivateDicts; } }

        [CffMemberAttribute(CffMemberKind.FdSelect)]
        public byte[] FdSelect { get { return fdSelect; } }

        /// <summary>
        /// Closes the source stream. The lazy reads and the unsubsetted Save read from it, so call
        /// this last.
        /// </summary>
        public void Close() {
            stream.Close();
        }

        /// <summary>
        /// Keeps only the listed glyphs. New glyph i is old glyph glyphs[i], so [0, 5, 9] yields
        /// three glyphs whose charstrings are old 0, 5 and 9. Names gain the subset prefix, and the
        /// font is marked so Save rebuilds the file.
        /// </summary>
        public void Subset(List<int> glyphs, IFontStamp stamp) {
            isSubset = true;
            glyphCount = glyphs.Count;

            string prefix = Font.GetSubsetPrefix(stamp);

            List<string> prefixedNames = new List<string>();
            foreach (string name in fontNames) {
                prefixedNames.Add(prefix + name);
            }
            fontNames = prefixedNames;

            // Encoding and charset renumber their own glyph references to the new order.
            encoding.Reorder(glyphs);
            charset.Reorder(glyphs);

            // FD assignments follow their glyphs. With [0, 5, 9], new entry 1 takes the old FD of
            // glyph 5.
            if (fdSelect != null) {
                byte[] newFdSelect = new byte[glyphs.Count];
                for (int i = 0; i < glyphs.Count; i++) {
                    newFdSelect[i] = fdSelect[glyphs[i]];
                }
                fdSelect = newFdSelect;
            }

            // The new INDEX reuses the old charstring streams, so their bytes are still read from
            // the source when written.
            DataStreamList newCharStrings = new DataStreamList();
            foreach (int glyph in glyphs) {
                newCharStrings.Add(charStrings[glyph]);
            }
            charStrings = newCharStrings;

            // Zero placeholders for Encoding and Charset in the first Top DICT. Save patches them
            // later with a predefined format or the real offset.
            OperatorDictionary topDict = topDicts[0] as OperatorDictionary;
            List<double> zero = new List<double>();
            zero.Add(0);
            topDict[CffOperators.DictOperator.Encoding] = zero;
            topDict[CffOperators.DictOperator.Charset] = zero;
            // The prefix reaches FullName and FontName only when their SIDs point into the custom
            // string table, since SetString ignores other SIDs.
            SetString(fullNameSid, prefix + GetString(fullNameSid));
            SetString(fontNameSid, prefix + GetString(fontNameSid));

            // Cached paths are keyed by the old glyph numbers, so they are dropped.
            glyphCache.Clear();
        }

        public int GlyphCount { get { return glyphCount; } }

        /// <summary>
        /// Returns the bytes of a local subr by raw INDEX position. The INDEX comes from the
        /// Private DICT, or from the FD that fdSelect assigns to glyphIndex. A null entry gives an
        /// empty array.
        /// </summary>
        private byte[] GetLocalSubrBytes(int index, int glyphIndex) {
            byte[] buffer = new byte[0];
            System.IO.Stream s;
            if (fdSelect == null) {
                s = localSubrs[index];
            } else {
                s = fdLocalSubrs[(int)fdSelect[glyphIndex]][index];
            }
            if (s == null) return buffer;

            // The same SubStream can be read many times, so it is rewound before each full read.
            s.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] data = new byte[s.Length];
            s.Read(data, 0, (int)s.Length);
            return data;
        }

        /// <summary>
        /// Maps a biased subr number from a charstring to its local INDEX entry and decodes it for
        /// glyphIndex. The bias depends on how many subrs that glyph's INDEX holds.
        /// </summary>
        public CffOperandReader GetCharString(int index, int glyphIndex, CffOperandReader parent) {
            int bias = 32768;
            // Loaded first so that count reflects the real INDEX rather than the empty initial
            // list.
            LoadLocalSubrs();
            int count = localSubrs.Count;
            if (fdSelect != null) {
                count = fdLocalSubrs[(int)fdSelect[glyphIndex]].Count;
            }

            // Type 1 numbers are unbiased. For Type 2, fewer than 1240 subrs use bias 107, fewer
            // than 33900 use 1131, and larger INDEXes use 32768. With 200 subrs, operand -107
            // gives entry 0 and operand 92 gives entry 199.
            if (charStringFormat == CharStringType.Type1) {
                bias = 0;
            } else if (count < 1240) {
                bias = 107;
            } else if (count < 33900) {
                bias = 1131;
            }

            return CffOperandReader.Create(charStringFormat, GetLocalSubrBytes(index + bias, glyphIndex), glyphIndex, parent);
        }

        /// <summary>
        /// Unbiased access by raw INDEX position. Glyph 0 picks the FD when fdSelect is set. It
        /// does not call LoadLocalSubrs itself.
        /// </summary>
        public CffOperandReader GetCharString(int index) {
            return CffOperandReader.Create(charStringFormat, GetLocalSubrBytes(index, 0), 0, this);
        }

        /// <summary>
        /// Decodes every local subr of one FD without bias. Subrs are chosen by glyph, so it finds
        /// the first glyph assigned to fdIndex and falls back to glyph 0 when none is.
        /// </summary>
        public List<CffOperandReader> GetCharStringsForFd(int fdIndex) {
            int glyphIndex = 0;
            for (int i = 0; i < glyphCount; i++) {
                if (fdSelect[i] == fdIndex) {
                    glyphIndex = i;
                    break;
                }
            }

            List<CffOperandReader> result = new List<CffOperandReader>();
            for (int j = 0; j < fdLocalSubrs[fdIndex].Count; j++) {
                result.Add(CffOperandReader.Create(charStringFormat, GetLocalSubrBytes(j, glyphIndex), glyphIndex, this));
            }

            return result;
        }

        /// <summary>
        /// Translates a character code to a glyph index through the encoding, then decodes that
        /// glyph's charstring.
        /// </summary>
        public CffOperandReader GetCharStringByCode(int code) {
            return LoadCharString(encoding.GetGlyphIndex(code));
        }
        /// <summary>
        /// Reads a glyph's whole charstring into memory and wraps it in a decoder of the font's
        /// charstring format. A null INDEX entry throws.
        /// </summary>
        public CffOperandReader LoadCharString(int glyphIndex) {
            System.IO.Stream s = charStrings[glyphIndex];
            if (s == null) throw new System.Exception("Incorrect CharString");
            s.Seek(0, System.IO.SeekOrigin.Begin);

            byte[] data = new byte[s.Length];
            s.Read(data, 0, (int)s.Length);
            CffOperandReader charString = CffOperandReader.Create(charStringFormat, data, glyphIndex, this);
            return charString;
        }

        /// <summary>
        /// Type 1 charstrings have no global subrs, so the request throws in that format. A null
        /// INDEX entry also throws.
        /// </summary>
        private byte[] GetGlobalSubrBytes(int index) {
            if (charStringFormat == CharStringType.Type1) {
                throw new System.Exception("Type1 Charstring doesn't contain Global SubRoutine");
            }

            System.IO.Stream s = globalSubrs[index];
            if (s == null) throw new System.Exception("Incorrect Global SubRoutine Number");

            s.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] data = new byte[s.Length];
            s.Read(data, 0, (int)s.Length);
            return data;
        }

        /// <summary>
        /// Same bias rule as local subrs, but the count comes from the Global Subr INDEX and the
        /// result is always decoded as Type 2. With 1500 global subrs the bias is 1131, so operand
        /// -1131 gives entry 0.
        /// </summary>
        public CffOperandReader GetGlobalSubr(int index, CffOperandReader parent) {
            int bias = 32768;
            int count = globalSubrs.Count;

            if (count < 1240) {
                bias = 107;
            } else if (count < 33900) {
                bias = 1131;
            }

            return CffOperandReader.Create(CharStringType.Type2, GetGlobalSubrBytes(index + bias), 0, parent);
        }

        /// <summary>
        /// Unbiased access to a global subr by raw INDEX position.
        /// </summary>
        public CffOperandReader GetGlobalSubr(int index) {
            return CffOperandReader.Create(CharStringType.Type2, GetGlobalSubrBytes(index), 0, this);
        }

        /// <summary>
        /// Width is nominalWidthX plus the width the charstring encodes. A glyph index beyond
        /// glyphCount, or a path width of -1, falls back to defaultWidthX. For example, nominal 500
        /// and charstring width 120 give 620.
        /// </summary>
        public int GetAdvanceWidth(int glyphIndex) {
            if (glyphIndex >= glyphCount) {
                return defaultWidthX;
            }
            int width = GetGlyphMetrics(glyphIndex).Width;
            if (width == -1) return defaultWidthX;
            return nominalWidthX + width;
        }

        /// <summary>
        /// Renders the charstring once per glyph into a PathBuilder and caches it. Later width and
        /// bounding box queries reuse the cached path.
        /// </summary>
        public PathBuilder GetGlyphMetrics(int glyphIndex) {
            if (!glyphCache.ContainsKey(glyphIndex)) {
                CffOperandReader cs = LoadCharString(glyphIndex);
                PathBuilder path = new PathBuilder(cs);
                cs.Render(path);
                glyphCache[glyphIndex] = path;
            }
            return glyphCache[glyphIndex];
        }

        public Rectangle GetBoundingBox(int glyphIndex) {
            // Bounds come from the rendered path, not from the font-wide FontBBox.
            return GetGlyphMetrics(glyphIndex).BBox;
        }

        public double ItalicAngleValue { get { return italicAngle; } }
        public int WeightClass {
            get {
                // A weightClass of 0 means not yet computed, so a Weight string that parses to 0
                // is parsed again on each call.
                if (weightClass == 0) weightClass = FontWeight.Parse(GetString(weightSid));
                return weightClass;
            }
        }

        /// <summary>
        /// Inverse of the x scale, truncated to an int. For example, 0.001 gives 1000 and 0.0005
        /// gives 2000.
        /// </summary>
        public int UnitsPerEm { get { return (int)(1 / fontMatrix[0]); } }
        /// <summary>
        /// Ratio of x scale to y scale as a percentage. It is 100 for a uniformly scaled matrix.
        /// </summary>
        public double ScalePercent { get { return fontMatrix[0] / fontMatrix[3] * 100; } }
        public Rectangle FontBBox { get { return fontBBox; } }

        public string FontFamily { get { return GetString(familyNameSid); } }
        public string PostScriptName { get { return GetString(fullNameSid); } }

        public double StemV { get { return stdVw; } }
        public double StemH { get { return stdHw; } }

        /// <summary>
        /// An unsubsetted font is copied byte for byte from the source. A subset is rebuilt table
        /// by table. Offset operands in the first Top DICT are patched as each table's final
        /// position becomes known, measured from where this call started writing.
        /// </summary>
        public void Save(System.IO.Stream stream) {
            if (!isSubset) {
                byte[] bytes = new byte[this.stream.Length];
                this.stream.Seek(0, System.IO.SeekOrigin.Begin);
                this.stream.Read(bytes, 0, bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
                return;
            }
            int start = (int)stream.Position;

            CffWriter writer = new CffWriter(stream);
            // FDArray and FDSelect are removed from the dictionaries and their offsets zeroed. The
            // rebuilt font carries neither, and both offsets read 0 afterwards.
            foreach (OperatorDictionary dict in topDicts) {
                dict.Remove(CffOperators.DictOperator.FdArray);
                dict.Remove(CffOperators.DictOperator.FdSelect);
            }

            fdArrayOffset = 0;
            fdSelectOffset = 0;

            writer.WriteHeader();

            DataStreamList nameIndex = new DataStreamList();
            foreach (string s in fontNames) {
                byte[] bytes = Utils.StringToBytes(s);
                nameIndex.Add(new System.IO.MemoryStream(bytes));
            }
            writer.WriteIndex(nameIndex);

            DataStreamList topDictIndex = new DataStreamList();
            int totalTopDictSize = 0;
            bool first = true;
            // Each Top DICT is serialized into memory first, so the INDEX can be written with
            // known sizes.
            foreach (OperatorDictionary dict in topDicts) {

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                CffWriter dictWriter = new CffWriter(ms);
                dictWriter.WriteTopDict(dict);
                // The offset table records where the first dictionary's offset operands sit inside
                // its own buffer, which lets PatchOffset rewrite them later.
                if (first) {
                    writer.OffsetTable = dictWriter.OffsetTable;
                    first = false;
                }
                
                topDictIndex.Add(ms);
                totalTopDictSize += (int)ms.Length;
            }

            writer.WriteIndex(topDictIndex);
            // The Top DICT INDEX ends with the dictionary data, so position minus total dictionary
            // size is where the first dictionary's bytes landed. Shifting by that amount moves the
            // recorded operand positions into output coordinates.
            writer.ShiftOffsets((int)stream.Position - totalTopDictSize);

            DataStreamList stringIndex = new DataStreamList();
            foreach (string s in strings) {
                stringIndex.Add(new System.IO.MemoryStream(Utils.StringToBytes(s)));
            }
            writer.WriteIndex(stringIndex);

            writer.WriteIndex(globalSubrs);

            // A Format of -1 means the data must be written out, with its offset patched in. Any
            // other value is written directly as the operand.
            if (encoding.Format != -1) {
                writer.PatchOffset(CffOperators.DictOperator.Encoding, encoding.Format);
            } else {
                writer.PatchOffset(CffOperators.DictOperator.Encoding, (int)stream.Position - start);
                encoding.Save(stream);
            }
            // Same rule as the encoding: a predefined charset is stored by its format value, and a
            // custom one is written here with its offset patched.
            if (charset.Format != -1) {
                writer.PatchOffset(CffOperators.DictOperator.Charset, charset.Format);
            } else {
                writer.PatchOffset(CffOperators.DictOperator.Charset, (int)stream.Position - start);
                charset.Save(stream);
            }

            // CharStrings goes after encoding and charset, and its offset is patched to where its
            // INDEX starts.
            if (charStrings != null) {
                writer.PatchOffset(CffOperators.DictOperator.CharStrings, (int)stream.Position - start);
                writer.WriteIndex(charStrings);
            }

            // The Private operand is patched with both the dictionary's written length and its
            // offset from the start of the output.
            if (privateDict != null) {
                int privateStart = (int)stream.Position;
                int privateDictOffset = privateStart - start;
                writer.WriteTopDict(privateDict);
                writer.PatchPrivateDict((int)stream.Position - privateStart, privateDictOffset);

                LoadLocalSubrs();
                // Subrs is relative to the Private DICT, so the operand equals position minus
                // privateStart. For example, a 40-byte Private DICT is followed by Subrs 40.
                if (localSubrs.Count != 0) {
                    writer.PatchOffset(CffOperators.DictOperator.Subrs, (int)stream.Position - privateDictOffset - start);
                    writer.WriteIndex(localSubrs);
                }
            }
        }
    }
}
