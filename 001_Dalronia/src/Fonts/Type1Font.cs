/*
 * Holds a Type 1 PostScript font as a nested dictionary of CFF-style values. The dictionary is
 * built empty with a placeholder .notdef and space glyph, wrapped around one already parsed, or
 * read from a file or stream; for PFB input the segment headers are stripped into a memory stream
 * before JsonTokenReplayer fills the dictionary. Every glyph query (width, bounds, outline) looks
 * up the glyph's CharStrings entry, decrypts it with lenIV and runs it as a Type2CharString
 * against a different sink. Save writes the font back as PostScript text, with the private part
 * enciphered as binary, hex or PFB segments. WriteFontDictionary re-encodes each glyph into a CFF
 * font, and WriteCff, WriteCffFontOnly and WriteOpenType build on its output, with SaveTable
 * choosing among them. The state they share is the dictionary, the Encoding built from its
 * Encoding entry, and lenIV, which each constructor sets before any charstring is touched.
 */
using System;
using System.IO;
using Dalronia.Core;

namespace Dalronia.Fonts.Programs
{
    /// <summary>
    ///     Type 1 font.
    /// </summary>
    internal class Type1Font : Programs.Font
    {
        /// <summary>
        ///     Encoding maintained at font object.
        /// </summary>
        public PostScriptEncoding Encoding;

        /// <summary>
        ///     Font dictionary of Type 1 font.
        /// </summary>
        private DictionaryValue dictionary;

        /// <summary>
        ///     Font stream
        /// </summary>
        private Stream fontStream;

        /// <summary>
        /// Passed to every charstring decrypt and encrypt call; each constructor sets it, from the
        /// Private dictionary's LenIV entry when present, otherwise 4.
        /// </summary>
        private int lenIV = 4;

        /// <summary>
        ///     Constructs the Font instance that represents Type 1 font with
        ///     new file.
        /// </summary>
        public Type1Font()
        {
            // Name and style are joined without a separator, so FullName and FontName become
            // "UntitledRegular" while FamilyName is "Untitled" and Weight is "Regular".
            var name = "Untitled";
            var style = "Regular";

            var dict = new DictionaryValue();

            // cidsysdict is stored under FontInfo; Save reads its Version for the header line, and
            // WriteFontDictionary turns its string entries into string-table indices.
            var cidsysdict = new DictionaryValue();
            cidsysdict[PostScriptKeywords.Version] = new StringValue("001.000");
            cidsysdict[PostScriptKeywords.Notice] = new StringValue("Generated with Dalronia FTMaster.");
            cidsysdict[PostScriptKeywords.FullName] = new StringValue(name + style);
            cidsysdict[PostScriptKeywords.FamilyName] = new StringValue(name);
            cidsysdict[PostScriptKeywords.Weight] = new StringValue(style);
            cidsysdict[PostScriptKeywords.ItalicAngle] = new IntegerValue(0);
            cidsysdict[PostScriptKeywords.IsFixedPitch] = new BooleanValue(false);
            cidsysdict[PostScriptKeywords.UnderlinePosition] = new IntegerValue(-100);
            cidsysdict[PostScriptKeywords.UnderlineThickness] = new IntegerValue(50);

            dict[PostScriptKeywords.FontInfo] = cidsysdict;

            dict[PostScriptKeywords.FontName] = new NameValue(name + style, true);
            dict[PostScriptKeywords.EncodingKey] = new NameValue("StandardEncoding", true);
            dict[PostScriptKeywords.PaintType] = new IntegerValue(0);
            dict[PostScriptKeywords.FontType] = new IntegerValue(1);

            // A FontMatrix of 0.001 on both diagonals; DefaultUnits reads the first element back,
            // so 1 / 0.001 gives 1000 units per em.
            var array = new ArrayValue();
            array.Add(new RealValue(0.001));
            array.Add(new IntegerValue(0));
            array.Add(new IntegerValue(0));
            array.Add(new RealValue(0.001));
            array.Add(new IntegerValue(0));
            array.Add(new IntegerValue(0));

            dict[PostScriptKeywords.FontMatrix] = array;

            // FontBBox holds the four numbers 0, 0, 1000, 1000; GlyphIds returns them in this
            // stored order.
            array = new ArrayValue();
            array.Add(new IntegerValue(0));
            array.Add(new IntegerValue(0));
            array.Add(new IntegerValue(1000));
            array.Add(new IntegerValue(1000));

            dict[PostScriptKeywords.FontBBox] = array;

            // The Private dictionary's LenIV of 4 matches the lenIV field set below, so a
            // dictionary built here and later handed to the internal constructor yields the same
            // lenIV that AddCharString encrypts with.
            var typefacedict = new DictionaryValue();
            typefacedict[PostScriptKeywords.LenIV] = new IntegerValue(4);

            array = new ArrayValue();
            array.Add(new RealValue(16.0));
            array.Add(new RealValue(16.0));
            array.Indirect = true;
            typefacedict[PostScriptKeywords.MinFeature] = array;
            typefacedict[PostScriptKeywords.PasswordOp] = new IntegerValue(0x16CF);

            dict[PostScriptKeywords.PrivateKey] = typefacedict;

            // CharStrings starts empty and must already be in dict before AddCharString runs
            // below, since AddCharString writes into this entry.
            var fontdict = new DictionaryValue();

            dict[PostScriptKeywords.CharStrings] = fontdict;

            // The dictionary, lenIV and Encoding are all set before any glyph is added, because
            // AddCharString reads the CharStrings entry and encrypts with lenIV.
            dictionary = dict;
            lenIV = 4;
            // Encoding is built from the name value StandardEncoding; Save checks
            // Encoding.IsStandard to choose between a full 256-slot array and the one-line
            // standard reference.
            Encoding = new PostScriptEncoding(dictionary[PostScriptKeywords.EncodingKey]);

            // The .notdef outline is two nested rectangles: outer corners (16,16), (496,16),
            // (496,728), (16,728) traced right, up, left; inner corners (32,32), (32,712),
            // (480,712), (480,32) traced up, right, down, so the two contours wind in opposite
            // directions.
            var notdef = new PathCommandList();
            var metrics = new object[1];
            // Begin carries a single metric, 512, and Width is set to the same 512 once the path
            // is complete.
            metrics[0] = 512;
            notdef.Append(PathCommandList.PathOpcode.Begin, metrics);

            var coordinates = new object[2];
            coordinates[0] = 16;
            coordinates[1] = 16;
            notdef.Append(PathCommandList.PathOpcode.MoveTo, coordinates);

            // BeginDraw and EndDraw bracket each contour; only three sides are given as LineBy
            // steps, and the side back to the start point is not drawn explicitly.
            notdef.Append(PathCommandList.PathOpcode.BeginDraw, null);

            coordinates = new object[2];
            coordinates[0] = 480;
            coordinates[1] = 0;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            coordinates = new object[2];
            coordinates[0] = 0;
            coordinates[1] = 712;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            coordinates = new object[2];
            coordinates[0] = -480;
            coordinates[1] = 0;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            notdef.Append(PathCommandList.PathOpcode.EndDraw, null);

            coordinates = new object[2];
            coordinates[0] = 32;
            coordinates[1] = 32;
            notdef.Append(PathCommandList.PathOpcode.MoveTo, coordinates);

            notdef.Append(PathCommandList.PathOpcode.BeginDraw, null);

            coordinates = new object[2];
            coordinates[0] = 0;
            coordinates[1] = 680;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            coordinates = new object[2];
            coordinates[0] = 448;
            coordinates[1] = 0;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            coordinates = new object[2];
            coordinates[0] = 0;
            coordinates[1] = -680;
            notdef.Append(PathCommandList.PathOpcode.LineBy, coordinates);

            notdef.Append(PathCommandList.PathOpcode.EndDraw, null);
            notdef.Append(PathCommandList.PathOpcode.End, null);
            notdef.Width = 512;

            // AddCharString encodes the path, encrypts it with lenIV and stores it under the name,
            // replacing any entry already there.
            AddCharString(".notdef", notdef);

            // space carries a metric of 512 and no contours, only Begin and End; its Width
            // property is not assigned here.
            var spacedef = new PathCommandList();
            metrics = new object[1];
            metrics[0] = 512;

            spacedef.Append(PathCommandList.PathOpcode.Begin, metrics);
            spacedef.Append(PathCommandList.PathOpcode.End, null);

            AddCharString("space", spacedef);
        }

        /// <summary>
        ///     Constructs the Font instance that represents Type 1 font on file.
        /// </summary>
        /// <param name="fontDictionary">Font dictionary of Type 1 font.</param>
        internal Type1Font(DictionaryValue fontDictionary)
        {
            // Keeps a reference to the caller's dictionary, so entries changed through this object
            // are changed in that dictionary too.
            dictionary = fontDictionary;
            lenIV = 4;

            // lenIV stays 4 unless Private exists and holds LenIV; the casts expect Private, when
            // present, to be a DictionaryValue and LenIV a numeric value.
            var fontDict = (DictionaryValue) fontDictionary[PostScriptKeywords.PrivateKey];
            if (fontDict != null && fontDict[PostScriptKeywords.LenIV] != null)
            {
                lenIV = ((NumericBase) fontDict[PostScriptKeywords.LenIV]).AsInt;
            }

            // Encoding is built from whatever the Encoding entry holds, a name or an array, and
            // receives null when there is none.
            Encoding = new PostScriptEncoding(dictionary[PostScriptKeywords.EncodingKey]);
        }

        /// <summary>
        ///     Constructs the Font instance that represents Type 1 font on file.
        /// </summary>
        /// <param name="path">Path of Type 1 font file.</param>
        /// <exception cref="FileNotFoundException">
        ///     Exception will
        ///     be thrown when there is no Type 1 font at specified
        ///     <paramref name="path" />.
        /// </exception>
        public Type1Font(string path)
        {
            // Receives the top-level objects produced by JsonTokenReplayer; the actual font
            // dictionary is picked out of its Font entry further down.
            var fontDictionary = new DictionaryValue();

            // Opened read-only with shared reads; fontStream keeps this file stream unless a PFB
            // header causes it to be replaced by a memory copy below.
            fontStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);

            var prefix = new byte[6];
            fontStream.Seek(0, SeekOrigin.Begin);

            fontStream.Read(prefix, 0, 6);
            // A first byte of 128 followed by 1 marks PFB input and triggers unwrapping; any other
            // input goes to the replayer unchanged.
            if (prefix[0] == 128 && prefix[1] == 1)
            {
                // pfb file
                var mstream = new MemoryStream();

                // now understand the stream
                fontStream.Position = 0;
                var eof = false;

                fontStream.Read(prefix, 0, 6);

                // Segment data is copied in blocks of at most 2048 bytes through dataBlock.
                var retLength = 2048;
                var remain = 0;
                var dataBlock = new byte[retLength];
                var newLine = false;
                var signal = false;

                // Each PFB segment starts with a six-byte header: 128, a type byte, and a
                // four-byte length. The loop stops at type 3, at a header whose first byte is not
                // 128, or once eof has been set.
                while (prefix[0] == 128 && (prefix[1] != 3 && !eof))
                {
                    // The length is little-endian: bytes 0x10, 0x27, 0x00, 0x00 give 0x2710 =
                    // 10000, which the inner loop copies as four blocks of 2048 and one of 1808.
                    remain = (prefix[5] << 24) | (prefix[4] << 16) | (prefix[3] << 8) | prefix[2];
                    // signal is true only for a type-1 segment that directly follows a type-2
                    // segment, using the newLine flag left by the previous pass.
                    signal = newLine && prefix[1] == 1;
                    while (remain > 0)
                    {
                        var read = remain > retLength ? retLength : remain;
                        remain = remain - read;
                        int retRead;
                        // A short read sets eof, which ends the outer loop after this segment; the
                        // bytes that did arrive are still copied.
                        if ((retRead = fontStream.Read(dataBlock, 0, read)) != read)
                        {
                            eof = true;
                        }

                        // While signal is set, CR and LF bytes at the start of each block are
                        // skipped, so text after a binary segment does not start with line breaks.
                        // In this constructor binary segments are copied raw, with no hex
                        // conversion.
                        var offset = 0;
                        for (; signal && ((dataBlock[offset] == '\x0D' || dataBlock[offset] == '\x0A') && offset < retRead); offset++)
                        {
                        }

                        mstream.Write(dataBlock, offset, retRead - offset);
                    }

                    // Records whether this segment was binary so that the next segment's signal
                    // can be derived from it.
                    newLine = prefix[1] == 2;
                    if (!eof && fontStream.Read(prefix, 0, 6) != 6)
                    {
                        eof = true;
                    }
                }

                // From here fontStream, and therefore DataStream, is the unwrapped memory copy
                // rewound to its start, not the file.
                fontStream = mstream;
                fontStream.Position = 0;
            }

            // Replay fills fontDictionary from the stream; the code below expects a Font entry
            // whose values are font dictionaries.
            var tc = new JsonTokenReplayer(fontDictionary, fontStream);
            tc.Replay();

            var fD = (DictionaryValue) fontDictionary["Font"];

            var fontDic = "";

            // Takes a dictionary whenever its key sorts after the key just before it, using
            // culture-sensitive string comparison. For keys "A", "C", "B": "" before "A" takes A,
            // "A" before "C" takes C, "C" before "B" fails, so C stays. A single key is always
            // taken, since the empty string sorts first; with no keys dictionary stays null.
            foreach (var key in fD.Keys)
            {
                if (fontDic.CompareTo(key.ToString()) < 0)
                {
                    dictionary = (DictionaryValue) fD[key.ToString()];
                }

                fontDic = key.ToString();
            }

            // Encoding comes from the chosen dictionary; lenIV is then reset to 4 and replaced by
            // Private's LenIV when present.
            Encoding = new PostScriptEncoding(dictionary[PostScriptKeywords.EncodingKey]);

            lenIV = 4;
            var fontDict = (DictionaryValue) dictionary[PostScriptKeywords.PrivateKey];
            if (fontDict != null && fontDict[PostScriptKeywords.LenIV] != null)
            {
                lenIV = ((NumericBase) fontDict[PostScriptKeywords.LenIV]).AsInt;
            }
        }

        /// <summary>
        ///     Constructs the Font instance that represents Type 1 font on file.
        /// </summary>
        /// <param name="stream">Stream of Type 1 font on file.</param>
        public Type1Font(Stream stream)
        {
            // The stream is kept as given and must support seeking, since the first step seeks to
            // its start.
            fontStream = stream;

            // An unreadable stream returns at once, leaving dictionary and Encoding null, so
            // members that read them have nothing to work on.
            if (!fontStream.CanRead)
            {
                return;
            }

            var fontDictionary = new DictionaryValue();

            var prefix = new byte[6];
            fontStream.Seek(0, SeekOrigin.Begin);

            fontStream.Read(prefix, 0, 6);

            if (prefix[0] == 128 && prefix[1] == 1)
            {
                // pfb file
                var mstream = new MemoryStream();

                // now understand the stream
                fontStream.Position = 0;
                var eof = false;

                fontStream.Read(prefix, 0, 6);

                var retLength = 2048;
                var remain = 0;
                var dataBlock = new byte[retLength];

                // Room for two hex digits per block byte plus one trailing CR: 2 × 2048 + 1 = 4097
                // bytes.
                var outputBlock = new byte[retLength*2 + 1];
                var digit = new byte[2];

                var newLine = false;
                var signal = false;

                while (prefix[0] == 128 && (prefix[1] != 3 && !eof))
                {
                    remain = (prefix[5] << 24) | (prefix[4] << 16) | (prefix[3] << 8) | prefix[2];
                    signal = newLine && prefix[1] == 1;
                    while (remain > 0)
                    {
                        var read = remain > retLength ? retLength : remain;
                        remain = remain - read;
                        int retRead;
                        if ((retRead = fontStream.Read(dataBlock, 0, read)) != read)
                        {
                            eof = true;
                        }

                        var offset = 0;
                        // Unlike the path constructor, only type-1 segments are copied as bytes
                        // here; every other segment is rewritten as uppercase hexadecimal text.
                        if (prefix[1] == 1)
                        {
                            for (; signal && ((dataBlock[offset] == '\x0D' || dataBlock[offset] == '\x0A') && offset < retRead); offset++)
                            {
                            }
                            mstream.Write(dataBlock, offset, retRead - offset);
                        }
                        else
                        {
                            for (var z = 0; z < retRead; z++)
                            {
                                // Each byte becomes two digits, high nibble first: 0xAF (175)
                                // gives 175 / 16 = 10, written 'A', and 175 % 16 = 15, written
                                // 'F'.
                                digit[0] = (byte) (dataBlock[z]/16);
                                digit[1] = (byte) (dataBlock[z]%16);

                                for (var x = 0; x < 2; x++)
                                {
                                    if (digit[x] < 10)
                                    {
                                        outputBlock[2*z + x] = (byte) (digit[x] + '0');
                                    }
                                    else
                                    {
                                        outputBlock[2*z + x] = (byte) (digit[x] + 'A' - 10);
                                    }
                                }
                            }

                            // A CR ends every converted block, so a full 2048-byte block becomes
                            // 4096 hex digits plus one CR.
                            outputBlock[2*retRead] = 13;
                            mstream.Write(outputBlock, 0, 2*retRead + 1);
                        }
                    }

                    newLine = prefix[1] == 2;
                    if (!eof && fontStream.Read(prefix, 0, 6) != 6)
                    {
                        eof = true;
                    }
                }

                fontStream = mstream;
                fontStream.Position = 0;
            }

            var tc = new JsonTokenReplayer(fontDictionary, fontStream);
            tc.Replay();

            var fD = (DictionaryValue) fontDictionary["Font"];

            var fontDic = "";

            foreach (var key in fD.Keys)
            {
                if (fontDic.CompareTo(key.ToString()) < 0)
                {
                    dictionary = (DictionaryValue) fD[key.ToString()];
                }

                fontDic = key.ToString();
            }

            Encoding = new PostScriptEncoding(dictionary[PostScriptKeywords.EncodingKey]);

            lenIV = 4;
            var fontDict = (DictionaryValue) dictionary[PostScriptKeywords.PrivateKey];
            if (fontDict != null && fontDict[PostScriptKeywords.LenIV] != null)
            {
                lenIV = ((NumericBase) fontDict[PostScriptKeywords.LenIV]).AsInt;
            }
        }

        /// <summary>
        ///     Gets and sets the font property dictionary.
        /// </summary>
        public DictionaryValue Dictionary
        {
            // Setting replaces the dictionary but not Encoding or lenIV, which keep the values
            // derived from the previous dictionary.
            get { return dictionary; }

            set { dictionary = value; }
        }

        /// <summary>
        ///     Gets the stream of font file.
        /// </summary>
        public override Stream DataStream
        {
            // For PFB input this is the unwrapped memory copy built by the constructor rather than
            // the original file or stream; for the empty-font constructor it is null.
            get { return fontStream; }
        }

        /// <summary>
        ///     Gets the italic angle value of font dictionary.
        /// </summary>
        public override double Scale
        {
            get
            {
                // Reads ItalicAngle from the top-level dictionary through the indexer and returns
                // 0.0 when absent; the default constructor puts ItalicAngle under FontInfo, so for
                // such a font this gives 0.0.
                if (this[PostScriptKeywords.ItalicAngle] == null)
                {
                    return 0.0;
                }

                return ((NumericBase) this[PostScriptKeywords.ItalicAngle]).AsDouble;
            }
        }

        /// <summary>
        ///     Gets the units per em of font.
        /// </summary>
        public override int DefaultUnits
        {
            get
            {
                // Units per em are the reciprocal of FontMatrix's first element, cast to int:
                // 0.001 gives 1000 and 0.0005 gives 2000; with no FontMatrix the result is 1000.
                var array = this[PostScriptKeywords.FontMatrix] as ArrayValue;
                if (array == null)
                {
                    return 1000;
                }

                return (int) (1/(array[0] as NumericBase).AsDouble);
            }
        }

        /// <summary>
        ///     Gets and sets the flags value of font.
        /// </summary>
        public override int Version
        {
            get
            {
                // Reads FsType from the top-level dictionary and returns 4 when it is missing or
                // not numeric; Subset tests bit 0x0100 of this value.
                var tmpOb = Dictionary[PostScriptKeywords.FsType];
                if (tmpOb != null && CffValueType.Numeric == tmpOb.Type)
                {
                    var ob = (IntegerValue) tmpOb;
                    return ob.AsInt;
                }

                return 4;
            }

            // Stores an IntegerValue, replacing any FsType entry already present.
            set { Dictionary[PostScriptKeywords.FsType] = new IntegerValue(value); }
        }

        /// <summary>
        ///     Gets the format type of font file.
        /// </summary>
        public override FontKind Kind
        {
            // Reports FontKind.CompactFontFormat, the kind SaveTable maps to Save with
            // SaveFormat.Binary.
            get { return FontKind.CompactFontFormat; }
        }

        /// <summary>
        ///     Gets the global font bounding box along a format of [left, top,
        ///     right, bottom].
        /// </summary>
        public override int[] GlyphIds
        {
            get
            {
                // Requires a FontBBox array of at least four numeric entries; each is truncated to
                // an integer through AsLong and returned in stored order, so the default font
                // gives 0, 0, 1000, 1000.
                var fontBBox = (ArrayValue) dictionary[PostScriptKeywords.FontBBox];

                var bBox = new int[4];

                for (var x = 0; x < 4; x++)
                {
                    bBox[x] = (int) ((NumericBase) fontBBox[x]).AsLong;
                }

                return bBox;
            }
        }

        /// <summary>
        ///     Gets the postscript name of font.
        /// </summary>
        public override string FontName
        {
            // Casts the FontName entry to NameValue and returns its text; Subset rewrites this
            // entry with a tag prefix.
            get { return ((NameValue) dictionary[PostScriptKeywords.FontName]).Value; }
        }

        /// <summary>
        ///     Gets the width of the specified glyph.
        /// </summary>
        /// <param name="glyph">The glyph given by name or by code.</param>
        /// <returns> Returns the width. Returns -1 if no glyph was mapped.</returns>
        public override int MeasureGlyph(CffGlyphRef glyph)
        {
            // A by-name reference is measured directly, a by-index reference goes through Encoding
            // to a name first, and any other kind gives -1.
            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
            {
                return GetWidth(glyph.GlyphName);
            }
            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
            {
                return GetWidth(glyph.Code);
            }

            return -1;
        }

        /// <summary>
        ///     Gets the bounding box of the specified glyph.
        /// </summary>
        /// <param name="glyph">The glyph given by name or by code.</param>
        /// <param name="bounds">Array receiving the bounding box.</param>
        /// <returns> Returns 0 if operation is successed. Returns -1 if operation fails.</returns>
        public override int FillGlyphIds(CffGlyphRef glyph, int[] bounds)
        {
            // count receives the advance width from MeasureGlyph but is not returned; only the
            // bounds and the 0 or -1 status reach the caller.
            var count = 0;

            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
            {
                return MeasureGlyph(glyph.Code, bounds, ref count);
            }
            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
            {
                return MeasureGlyph(glyph.GlyphName, bounds, ref count);
            }

            return -1;
        }

        /// <summary>
        ///     Extracts glyph outline of specified glyph.
        /// </summary>
        /// <param name="glyph">The glyph given by name or by code.</param>
        /// <param name="sink">The handler to receive contour values.</param>
        /// <returns> Returns 0 if operation is successed. Returns -1 if no glyph outline was mapped on specified glyph.</returns>
        public override int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink)
        {
            // Code references pass through Encoding to a glyph name, so a code mapped to a name
            // with no charstring yields -1 from Render.
            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
            {
                return Render(glyph.Code, sink);
            }
            if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
            {
                return Render(glyph.GlyphName, sink);
            }

            return -1;
        }

        /// <summary>
        ///     Removes the glyphs which are not specified at <paramref name="subset" /> from the font,
        ///     and prefixes the font name with a subset tag.
        /// </summary>
        /// <param name="subset">
        ///     String array having glyph names
        ///     which want to remain.
        /// </param>
        /// <param name="name">
        ///     The reference variable for
        ///     random hash name will be set when subset method is completed.
        /// </param>
        /// <param name="requestedName">
        ///     When not empty, this name is used instead of a random one.
        /// </param>
        /// <returns> Returns true if operation is successed, and returns false if not.</returns>
        public bool Subset(string[] subset, ref string name, string requestedName)
        {
            // A Version value with bit 0x0100 set makes Subset return false and leave the font
            // unchanged; the default of 4 lacks that bit.
            if ((Version & 0x0100) != 0)
            {
                return false;
            }

            var charstringsName = (DictionaryValue) dictionary[PostScriptKeywords.CharStrings];

            // Hashtable of names to keep; duplicate names in subset collapse to one key, and
            // .notdef is added unconditionally so the result keeps it.
            var charstringsCmp = new System.Collections.Hashtable();

            int nameLength;
            int x;

            nameLength = subset.Length;

            for (x = 0; x < nameLength; x++)
            {
                charstringsCmp[subset[x]] = 1;
            }

            charstringsCmp[".notdef"] = 1;

            // A new CharStrings dictionary is filled with the kept entries and replaces the old
            // one; names in subset that the font lacks are ignored.
            var charstringsNew = new DictionaryValue();
            foreach (var key in charstringsName.Keys)
            {
                if (charstringsCmp[key.ToString()] != null)
                {
                    charstringsNew[(NameValue) key] = charstringsName[(NameValue) key];
                }
            }

            dictionary[PostScriptKeywords.CharStrings] = charstringsNew;

            {
                var r = new Random();
                var prefix = new byte[6];
                // An empty requestedName yields six random letters, each 'A' plus a value from 0
                // to 24, so 'A' through 'Y'; requestedName must not be null since its Length is
                // read.
                if (requestedName.Length == 0)
                {
                    for (x = 0; x < 6; x++)
                    {
                        prefix[x] = (byte)('A' + r.Next(25));
                    }

                    name = System.Text.Encoding.ASCII.GetString(prefix, 0, 6);
                }
                else
                {
                    name = requestedName;
                }
                // The tag is joined to the current FontName with '+', so tag ABCDEF and name
                // UntitledRegular give ABCDEF+UntitledRegular; name itself receives only the tag.
                dictionary[PostScriptKeywords.FontName] = new NameValue(name + "+" + dictionary[PostScriptKeywords.FontName].ToString());
                return true;
            }
        }

        /// <summary>
        ///     Gets and sets the value of font dictionary for specified key.
        /// </summary>
        /// <param name="key">The key is to find value of font dictionary.</param>
        public CffValue this[string key]
        {
            // Reads and writes the top-level font dictionary directly; the width, bounds, outline
            // and subroutine lookups reach CharStrings and Private through this indexer.
            get { return dictionary[key]; }

            set { dictionary[key] = value; }
        }

        /// <summary>
        ///     Gets the Charstring dictionary of font dictionary.
        /// </summary>
        public DictionaryValue CharStrings
        {
            // Returns null when CharStrings is missing or holds a value of another type.
            get { return Dictionary[PostScriptKeywords.CharStrings] as DictionaryValue; }
        }

        /// <summary>
        ///     Gets the advance width of specified character.
        /// </summary>
        /// <param name="code">Character code to measure.</param>
        /// <returns>Returns the width. Returns -1 if operation fails.</returns>
        public int GetWidth(int code)
        {
            // Maps the code to a glyph name through Encoding, then measures that name.
            return GetWidth(Encoding.GetGlyphName(code));
        }

        /// <summary>
        ///     Gets the advance width of specified glyph.
        /// </summary>
        /// <param name="glyphName">Glyph name to measure.</param>
        /// <returns>Returns the width. Returns -1 if operation fails.</returns>
        public int GetWidth(string glyphName)
        {
            // .notdef, or NUL when .notdef is missing, serves as the fallback glyph; with neither
            // present the method returns -1 even when glyphName itself exists.
            var charstrings = (DictionaryValue)this[PostScriptKeywords.CharStrings];
            if (charstrings != null)
            {
                Type2CharString ol;
                var str = charstrings[".notdef"];
                if (str == null)
                {
                    str = charstrings["NUL"];
                }

                if (str == null)
                {
                    return -1;
                }

                // A name that is not in CharStrings is measured with the fallback's charstring, so
                // unknown glyphs report the .notdef or NUL width instead of -1.
                var st = charstrings[glyphName];
                if (st != null)
                {
                    ol = new Type2CharString(CharStringWriter.DecryptString(charstrings[glyphName].ToString(), lenIV));
                }
                else
                {
                    var value = str;
                    if (value == null)
                    {
                        return -1;
                    }

                    ol = new Type2CharString(CharStringWriter.DecryptString(str.ToString(), lenIV));
                }

                // The charstring runs against a PathWidthMeter whose Width after execution is the
                // result; the command byte combines FlagOpen, FlagActive and FlagHinted, while
                // MeasureGlyph leaves FlagHinted out.
                var width = new PathWidthMeter();
                var path = new GlyphPathBuffer();
                var command = new byte[2];
                command[0] = (byte)(CharStringFlags.FlagOpen | CharStringFlags.FlagActive | CharStringFlags.FlagHinted);
                command[1] = 0;

                ol.Execute(width, path, this, command);

                return width.Width;
            }

            return -1;
        }

        /// <summary>
        ///     Gets the bounding box and advance width of specified character.
        /// </summary>
        /// <param name="code">Character code to measure.</param>
        /// <param name="bounds">Array receiving the bounding box.</param>
        /// <param name="width">Receives the advance width.</param>
        /// <returns>Returns 0 if operation is successed. Returns -1 if operation fails.</returns>
        public int MeasureGlyph(int code, int[] bounds, ref int width)
        {
            return MeasureGlyph(Encoding.GetGlyphName(code), bounds, ref width);
        }

        /// <summary>
        ///     Gets the bounding box and advance width of specified glyph.
        /// </summary>
        /// <param name="glyphName">Glyph name to measure.</param>
        /// <param name="bounds">Array receiving the bounding box.</param>
        /// <param name="advance">Receives the advance width.</param>
        /// <returns>Returns 0 if operation is successed. Returns -1 if operation fails.</returns>
        public int MeasureGlyph(string glyphName, int[] bounds, ref int advance)
        {
            // bounds must hold at least four elements; bounds and advance are zeroed first, so a
            // failed lookup leaves zeros rather than earlier values.
            int x;
            for (x = 0; x < 4; x++)
            {
                bounds[x] = 0;
            }

            advance = 0;

            var charstrings = (DictionaryValue) this[PostScriptKeywords.CharStrings];
            if (charstrings != null)
            {
                Object ol;

                // Unlike GetWidth there is no .notdef fallback: a missing name returns -1.
                var st = charstrings[glyphName];
                if (st != null)
                {
                    ol = new Type2CharString(CharStringWriter.DecryptString(charstrings[glyphName].ToString(), lenIV));
                }
                else
                {
                    return -1;
                }

                var width = new PathBoundsCalculator();
                var path = new GlyphPathBuffer();
                var command = new byte[2];
                command[0] = (byte)(CharStringFlags.FlagOpen | CharStringFlags.FlagActive);
                command[1] = 0;

                ((Type2CharString) ol).Execute(width, path, this, command);

                // Copies the calculator's four bound values into bounds and its width into
                // advance; status 0 means both were filled.
                for (var z = 0; z < 4; z++)
                {
                    bounds[z] = width.Bounds[z];
                }

                advance = width.Width;
                return 0;
            }

            return -1;
        }

        /// <summary>
        ///     Extracts glyph outline of specified character.
        /// </summary>
        /// <param name="code">Character code to retrieve glyph outline.</param>
        /// <param name="sink">The object to receive glyph outline vectors.</param>
        /// <returns>Returns 0 if operation is successed. Returns -1 if operation fails.</returns>
        public int Render(int code, CharStringSink sink)
        {
            // Maps the code through Encoding; an unmapped or missing glyph then gives -1 from the
            // name overload.
            return Render(Encoding.GetGlyphName(code), sink);
        }

        /// <summary>
        ///     Extracts glyph outline of specified glyph.
        /// </summary>
        /// <param name="glyphName">Glyph name to retrieve glyph outline.</param>
        /// <param name="sink">The object to receive glyph outline vectors.</param>
        /// <returns>Returns 0 if operation is successed. Returns -1 if operation fails.</returns>
        public int Render(string glyphName, CharStringSink sink)
        {
            var charstrings = (DictionaryValue) this[PostScriptKeywords.CharStrings];
            if (charstrings != null)
            {
                Type2CharString ol;
                var st = charstrings[glyphName];
                if (st != null)
                {
                    ol = new Type2CharString(CharStringWriter.DecryptString(charstrings[glyphName].ToString(), lenIV));
                }
                else
                {
                    return -1;
                }

                // The outline goes straight to sink through Execute, with no command bytes passed,
                // unlike the width and bounds paths; once execution returns the result is 0.
                var path = new GlyphPathBuffer();
                ol.Execute(sink, path, this);

                return 0;
            }

            return -1;
        }

        /// <summary>
        ///     Looks up a subroutine in the private dictionary.
        /// </summary>
        internal CharStringBase GetSubr(int index)
        {
            // With a Private dictionary present, Subrs must exist and index must lie within it, as
            // both are used unchecked; without Private an empty charstring is returned.
            var fd = (DictionaryValue) this[PostScriptKeywords.PrivateKey];
            if (fd != null)
            {
                var subrs = (ArrayValue) fd[PostScriptKeywords.Subrs];
                return new Type2CharString(CharStringWriter.DecryptString(subrs[index].ToString(), lenIV));
            }
            return new Type2CharString("");
        }

        /// <summary>
        /// Looks a glyph up by its position in StandardStrings.GlyphNames rather than through the
        /// font's Encoding; code must be a valid index into that table, and null is returned when
        /// CharStrings is missing or lacks the name.
        /// </summary>
        internal CharStringBase GetCharString(int code)
        {
            var cs = dictionary[PostScriptKeywords.CharStrings] as DictionaryValue;
            if (cs != null && cs.ContainsKey(StandardStrings.GlyphNames[code]))
            {
                return new Type2CharString(CharStringWriter.DecryptString(cs[StandardStrings.GlyphNames[code]].ToString(), lenIV));
            }

            return null;
        }
        /// <summary>
        ///     Look up a charstring glyph table in charstring dictionary.
        /// </summary>
        /// <param name="name">Name of target charstring.</param>
        /// <returns>Returns the charstring related with name.</returns>
        public CharStringBase GetCharString(string name)
        {
            // Returns a newly decrypted charstring for the name on each call, or null when
            // CharStrings is missing or has no such entry.
            var cs = this[PostScriptKeywords.CharStrings] as DictionaryValue;
            if (cs != null && cs.ContainsKey(name))
            {
                return new Type2CharString(CharStringWriter.DecryptString(cs[name].ToString(), lenIV));
            }

            return null;
        }

        /// <summary>
        ///     Add or replace a glyph for specified character in charstring dictionary.
        /// </summary>
        /// <param name="name">Glyph name for assigning new glyph.</param>
        /// <param name="path">Recipe of new glyph for specified character.</param>
        /// <returns>Returns true when process is successful.</returns>
        public bool AddCharString(string name, PathCommandList path)
        {
            // The path is replayed into CharStringWriter with Emit set, writing charstring bytes
            // into ms; EncryptStream then writes the enciphered bytes into mr, with lenIV passed
            // as a byte.
            var ms = new MemoryStream();
            var wrt = new CharStringWriter(ms);
            wrt.Emit = true;

            path.Replay(wrt);

            var mr = new MemoryStream();
            CharStringWriter.EncryptStream(ms, mr, (byte)lenIV);

            // mr is rewound and read whole into aob, which is stored as a StringValue under name,
            // replacing any glyph already there; CharStrings must exist for the store to succeed.
            var aob = new byte[mr.Length];
            mr.Position = 0;
            mr.Read(aob, 0, (int)mr.Length);

            var fontDict = dictionary[PostScriptKeywords.CharStrings] as DictionaryValue;
            fontDict[name] = new StringValue(aob);

            return true;
        }

        /// <summary>
        ///     Remove indicated glyph in charstring dictionary.
        /// </summary>
        /// <param name="name">Glyph name for removing glyph.</param>
        /// <returns>Returns true when process is successful.</returns>
        public bool RemoveCharString(string name)
        {
            // Returns false and changes nothing when the name is absent; CharStrings must be
            // present.
            if (CharStrings.ContainsKey(name))
            {
                CharStrings.Remove(name);
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Save the font to a Type 1 font file.
        /// </summary>
        /// <param name="path">Name of the file to be saved.</param>
        /// <param name="format">Format of the file to be saved.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int Save(string path, SaveFormat format)
        {
            // FileMode.Create creates or truncates the file; the stream is closed after Save
            // returns and Save's status is passed through.
            var fstream = new FileStream(path, FileMode.Create);

            fstream.SetLength(0);
            var err = Save(fstream, format);
            fstream.Close();
            return err;
        }

        /// <summary>
        ///     Save the font to a Type 1 font stream.
        /// </summary>
        /// <param name="output">Stream to be written.</param>
        /// <param name="format">Format of the font to be saved.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int Save(Stream output, SaveFormat format)
        {
            byte[] aob = null; //byte array to copy block
            var cur = 0; //current postion of Stream
            var ms = new MemoryStream(); //main memory stream to contain contents
            // CharStrings, Private and Encoding are taken out so WriteDictionary below writes only
            // the public entries. CharStrings and Private are put back after the public part, and
            // Encoding is replaced by Encoding.Save(); both CharStrings and Private must be
            // present, since they are used later without null checks.
            var cstring = dictionary[PostScriptKeywords.CharStrings] as DictionaryValue; //save charstrings dictionary
            dictionary.Remove(PostScriptKeywords.CharStrings); //remove it for rewrite
            var priv = dictionary[PostScriptKeywords.PrivateKey] as DictionaryValue; //save private dictionary
            dictionary.Remove(PostScriptKeywords.PrivateKey); //remove it for rewrite
            dictionary.Remove(PostScriptKeywords.EncodingKey);

            //Write off font dictionary.
            PostScriptWriter writer = new PostScriptWriter(ms);
            // The header line is the literal prefix, FontName, a space and FontInfo's Version when
            // present, then a CR; FontInfo must exist, as its entries are read without a null
            // check.
            var wrt = "%!PS-AdobeFont-1.0: " + FontName + " ";
            ms.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);

            var children = dictionary[PostScriptKeywords.FontInfo] as DictionaryValue;
            if (children[PostScriptKeywords.Version] != null)
            {
                var version = (children[PostScriptKeywords.Version] as StringValue).Value;
                ms.Write(CodecUtils.ToBytes(version), 0, version.Length);
            }

            ms.WriteByte((byte)'\x0D');
            // The declared dict size is the number of entries left after the removals plus 3. The
            // byte counts given to each Write below are fixed lengths of their literals, so any
            // edit to a literal needs its count changed with it.
            writer.WriteInteger(dictionary.Count + 3);

            ms.Write(CodecUtils.ToBytes("dict begin\x0D\x0A"), 0, 11);
            writer.WriteDictionary(dictionary, false);

            // A non-standard encoding is written as a 256-slot array filled with .notdef, then one
            // line per code whose name is not .notdef, built from "dup ", the code, and "/name
            // put".
            if (!Encoding.IsStandard)
            {
                wrt = "/Encoding 256 array\x0D\x0A" + "0 1 255 {1 index exch /.notdef put} for\x0D\x0A";
                ms.Write(CodecUtils.ToBytes(wrt), 0, 62);

                for (var num = 0; num < 256; num++)
                {
                    var str = Encoding.GetGlyphName(num);

                    if (str != ".notdef")
                    {
                        ms.Write(CodecUtils.ToBytes("dup "), 0, 4);
                        writer.WriteInteger(num);
                        wrt = "/" + str + " put\x0D\x0A";
                        ms.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);
                    }
                }

                ms.Write(CodecUtils.ToBytes("readonly def\x0D\x0A"), 0, 13);
            }
            else
            {
                ms.Write(CodecUtils.ToBytes("/Encoding StandardEncoding def\x0D\x0A"), 0, 31);
            }

            // The dictionary's Encoding entry becomes the value Encoding.Save returns, so after
            // Save it reflects the current Encoding object rather than the entry that was loaded.
            dictionary[PostScriptKeywords.EncodingKey] = Encoding.Save(); //modify the Encoding Array

            ms.Write(CodecUtils.ToBytes("currentdict end\x0D\x0A"), 0, 16);

            // Only non-plain formats get the eexec line; in Plain output the private part follows
            // as readable text.
            if (format != SaveFormat.Plain)
            {
                ms.Write(CodecUtils.ToBytes("currentfile eexec\x0D\x0A"), 0, 18);
            }

            dictionary[PostScriptKeywords.CharStrings] = cstring;
            dictionary[PostScriptKeywords.PrivateKey] = priv;

            //Write off private dictionary.
            var meo = new MemoryStream();
            // The private part is assembled in its own stream, meo, because for non-plain formats
            // it is enciphered as a whole before output.
            PostScriptWriter privateWriter = new PostScriptWriter(meo);


            // Non-plain output starts the private part with four fixed bytes ahead of the text;
            // Plain starts it with a CR instead.
            if (format != SaveFormat.Plain)
            {
                meo.Write(CodecUtils.ToBytes("î5\u0013Ñ"), 0, 4);
            }
            else
            {
                meo.WriteByte((byte)'\x0D');
            }

            // Subrs and OtherSubrs are taken out so WriteDictionary does not print them with the
            // other entries; Subrs is written by hand below, and both are put back afterwards.
            var subrs = priv[PostScriptKeywords.Subrs] as ArrayValue;
            priv.Remove(PostScriptKeywords.Subrs);

            var otherSubrs = priv[PostScriptKeywords.OtherSubrs];
            if (otherSubrs != null)
            {
                priv.Remove(PostScriptKeywords.OtherSubrs);
            }

            meo.Write(CodecUtils.ToBytes("dup /Private "), 0, 13);
            // The Private dict size is its remaining entry count plus 3, covering the three
            // procedure definitions written right after it.
            privateWriter.WriteInteger(priv.Count + 3);
            meo.Write(CodecUtils.ToBytes("dict dup begin\n"), 0, 15);
            meo.Write(CodecUtils.ToBytes("/-|{string currentfile exch readstring pop}executeonly def\n"), 0, 59);
            meo.Write(CodecUtils.ToBytes("/|-{noaccess def}executeonly def\n"), 0, 33);
            meo.Write(CodecUtils.ToBytes("/|{noaccess put}executeonly def\n"), 0, 32);

            // Stored entries named -|, |-, |, ND, RD and NP are dropped so they are not written
            // again after the fixed definitions above. These removals are not undone, so the
            // in-memory Private dictionary no longer has them after Save.
            priv.Remove("-|");
            priv.Remove("|-");
            priv.Remove("|");
            priv.Remove("ND");
            priv.Remove("RD");
            priv.Remove("NP");

            privateWriter.WriteDictionary(priv, false);

            // OtherSubrs is written as this fixed procedure array whatever value the font held;
            // the stored value only goes back into priv afterwards.
            meo.Write(CodecUtils.ToBytes("/OtherSubrs\n"), 0, 12);
            meo.Write(CodecUtils.ToBytes("[ {} {} {}\n"), 0, 11);
            meo.Write(CodecUtils.ToBytes("{systemdict /internaldict known not\n"), 0, 36);
            meo.Write(CodecUtils.ToBytes("{pop 3}\n"), 0, 8);
            meo.Write(CodecUtils.ToBytes("{1183615869 systemdict /internaldict get exec\n"), 0, 46);
            meo.Write(CodecUtils.ToBytes(" dup /startlock known\n"), 0, 22);
            meo.Write(CodecUtils.ToBytes(" {/startlock get exec}\n"), 0, 23);
            meo.Write(CodecUtils.ToBytes(" {dup /strtlck known\n"), 0, 21);
            meo.Write(CodecUtils.ToBytes(" {/strtlck get exec}\n"), 0, 21);
            meo.Write(CodecUtils.ToBytes(" {pop 3}\n"), 0, 9);
            meo.Write(CodecUtils.ToBytes(" ifelse}\n"), 0, 9);
            meo.Write(CodecUtils.ToBytes(" ifelse}\n"), 0, 9);
            meo.Write(CodecUtils.ToBytes(" ifelse\n"), 0, 8);
            meo.Write(CodecUtils.ToBytes("} executeonly] |-\n"), 0, 18);

            // Each subroutine is written as dup, its index, its length and its text between -| and
            // |, where the length is the stored string's Length.
            if (subrs != null)
            {
                var maxcount = subrs.Count;

                meo.Write(CodecUtils.ToBytes("/Subrs "), 0, 7);
                privateWriter.WriteInteger(maxcount);
                meo.Write(CodecUtils.ToBytes("array\n"), 0, 6);

                for (var x = 0; x < maxcount; x++)
                {
                    meo.Write(CodecUtils.ToBytes("dup "), 0, 4);
                    privateWriter.WriteInteger(x);
                    var rawSource = subrs[x] as StringValue;
                    privateWriter.WriteInteger(rawSource.Value.Length);
                    meo.Write(CodecUtils.ToBytes("-| "), 0, 3);
                    wrt = rawSource.Value + " |\n";
                    meo.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);
                }

                meo.Write(CodecUtils.ToBytes("|-\n"), 0, 3);

                priv[PostScriptKeywords.Subrs] = subrs;
            }

            // The CharStrings dict is sized to the glyph count; each glyph becomes /name, its
            // length and its text between -| and |-, in the order CharStrings enumerates its keys.
            meo.Write(CodecUtils.ToBytes("2 index /CharStrings "), 0, 21);

            privateWriter.WriteInteger(cstring.Count);
            meo.Write(CodecUtils.ToBytes("dict dup begin\n"), 0, 15);

            var ie = cstring.Keys.GetEnumerator();
            while (ie.MoveNext())
            {
                var key = (ie.Current as NameValue).Value;
                wrt = "/" + key + ' ';
                meo.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);
                var rawSource = cstring[ie.Current as NameValue] as StringValue;
                privateWriter.WriteInteger(rawSource.Value.Length);

                wrt = "-| " + rawSource.Value + " |-\n";
                meo.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);
            }

            if (otherSubrs != null)
            {
                priv[PostScriptKeywords.OtherSubrs] = otherSubrs;
            }

            // Closes the two dict begin blocks, then defines the font under its FontName.
            wrt = "end\n" +
                  "end\n" +
                  "readonly put\n" +
                  "noaccess put\n" +
                  "dup/FontName get exch definefont pop\n";
            meo.Write(CodecUtils.ToBytes(wrt), 0, wrt.Length);

            // Plain output is the public part and the private part back to back, with no
            // enciphering, no trailing zeros and no cleartomark, and Save returns right away.
            if (format != SaveFormat.Plain)
            {
                meo.Write(CodecUtils.ToBytes("mark currentfile closefile\n"), 0, 27);
            }
            else
            {
                aob = new byte[ms.Length + meo.Length];

                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(aob, 0, (int)ms.Length);
                meo.Seek(0, SeekOrigin.Begin);
                meo.Read(aob, (int)ms.Length, (int)meo.Length);
                output.Write(aob, 0, aob.Length);

                return 1; //EXIT
            }

            //Write off segment header.
            if (format == SaveFormat.PfbAscii || format == SaveFormat.PfbBinary)
            {
                // PFB output puts a segment header before the public text: 128, 1 and the text
                // length as four little-endian bytes, so 300 bytes give 44, 1, 0, 0.
                output.Write(CodecUtils.ToBytes("\x0080\x0001"), 0, 2);

                cur = (int)ms.Length;
                aob = new byte[4];
                for (var x = 0; x < 4; x++)
                {
                    aob[x] = (byte)(cur%0x0100);
                    cur = cur/0x0100;
                }
                output.Write(aob, 0, 4);
            }

            aob = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(aob, 0, (int)ms.Length);
            output.Write(aob, 0, aob.Length);

            cur = (int)meo.Length;
            var bob = new byte[cur];
            meo.Position = 0;
            meo.Read(bob, 0, (int)meo.Length);

            var mru = new MemoryStream();

            // Running-key cipher over the private part: each output byte is the input byte XOR
            // bits 8–15 of R, and R is then advanced from that output byte, so every byte depends
            // on all earlier ones. With R starting at 55665 the first byte is XORed with 217
            // (55665 >> 8); the byte cast keeps only the low eight bits, and unchecked lets the
            // UInt32 product wrap.
            UInt32 R = 55665;
            const UInt32 C1 = 52845;
            const UInt32 C2 = 22719;
            for (var x = 0; x < cur; x++)
            {
                byte cipher;
                cipher = (byte)(bob[x] ^ (R >> 8));
                R = unchecked((cipher + R)*C1 + C2);

                // Binary and PfbBinary keep the enciphered bytes; the other formats write each
                // byte as two uppercase hex digits and add CR LF after every 32 input bytes, that
                // is, every 64 digits.
                if (format == SaveFormat.Binary || format == SaveFormat.PfbBinary)
                {
                    mru.WriteByte(cipher);
                }
                else
                {
                    byte[] cob = new byte[2];
                    cob[0] = (byte)(cipher / 16);
                    cob[1] = (byte)(cipher % 16);

                    foreach (var c in cob)
                    {
                        if (c < 10)
                        {
                            mru.WriteByte((byte)('0' + c));
                        }
                        else
                        {
                            mru.WriteByte((byte)('A' + c - 10));
                        }
                    }

                    var acob = new byte[2] { (byte)'\x0D', (byte)'\x0A' };
                    aob = acob;

                    if ((x + 1) % 32 == 0)
                    {
                        mru.Write(aob, 0, 2);
                    }
                }
            }

            cur = (int)mru.Length;
            // The second PFB header marks the enciphered part: type 2 for PfbBinary and type 1 for
            // PfbAscii, whose hex text is written as a text segment, followed by the length in
            // four little-endian bytes.
            if (format == SaveFormat.PfbBinary || format == SaveFormat.PfbAscii)
            {
                var segmentHeader = new byte[4] { 128, 2, 0, 0 };
                aob = segmentHeader;

                if (format != SaveFormat.PfbBinary)
                {
                    aob[1] = 1;
                }

                // Only the first two header bytes are written before the same array is reused to
                // hold the four length bytes.
                output.Write(aob, 0, 2);

                for (var x = 0; x < 4; x++)
                {
                    aob[x] = (byte)(cur%0x0100);
                    cur = cur/0x0100;
                }
                output.Write(aob, 0, 4);
            }

            cur = (int)mru.Length;

            bob = new byte[cur];
            mru.Position = 0;
            mru.Read(bob, 0, cur);
            output.Write(bob, 0, cur);

            if (format == SaveFormat.PfbBinary || format == SaveFormat.PfbAscii)
            {
                // Trailer segment header for PFB output; with the escapes read as bytes its length
                // field is 0x14, 0x02, 0x00, 0x00, which is 532, matching the 8 × 65 + 12 bytes
                // written after it.
                output.Write(CodecUtils.ToBytes("\x0080\x0001\x0014\x0002\x0000\x0000"), 0, 6);
            }

            // Eight lines of 64 zeros plus CR LF, 65 bytes each, followed by cleartomark, are
            // written for every non-plain format.
            for (var x = 0; x < 8; x++)
            {
                output.Write(CodecUtils.ToBytes("0000000000000000000000000000000000000000000000000000000000000000\x0D\x0A"), 0, 65);
            }

            output.Write(CodecUtils.ToBytes("cleartomark\x0D\x0A"), 0, 12);

            // PFB output ends with the 128, 3 header, the type that stops the segment loop in the
            // constructors.
            if (format == SaveFormat.PfbBinary || format == SaveFormat.PfbAscii)
            {
                output.Write(CodecUtils.ToBytes("\x0080\x0003"), 0, 2);
            }

            // Non-plain saves return 1, the status the conversion methods check for before
            // continuing.
            return 1;
        }

        /// <summary>
        ///     Converts the font to CFF and saves it through the CFF font file as OpenType.
        /// </summary>
        /// <param name="output">Stream to be written.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int WriteCffFontOnly(Stream output)
        {
            // The CFF bytes are built in memory first and passed to CffFontFile only when
            // WriteFontDictionary returns 1; any other status is returned unchanged.
            var ms = new MemoryStream();

            var state = WriteFontDictionary(ms);
            if (state != 1)
            {
                return state;
            }

            CffFontFile convFont = new CffFontFile(ms);
            return convFont.SaveAsOpenType(output);
        }

        /// <summary>
        ///     Save the font to CFF font formatted stream.
        /// </summary>
        /// <param name="output">Stream to be written.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int WriteFontDictionary(Stream output)
        {
            // fontDictionary becomes the CFF top dictionary, stringTable is handed to every
            // GetNameIndex call and its entries later become the custom strings, and ts is the
            // lenIV used to decrypt glyphs, 4 unless Private holds LenIV.
            var fontDictionary = new DictionaryValue();
            var stringTable = new GlyphPathBuffer();
            var ts = 4;

            //Build font dictionary of CFF font.
            DictionaryValue fD;
            // FontInfo strings are stored as string indices, while ItalicAngle and the underline
            // values are copied unchanged.
            if ((fD = Dictionary[PostScriptKeywords.FontInfo] as DictionaryValue) != null)
            {
                if (fD[PostScriptKeywords.Version] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.Version, new IntegerValue(PostScriptHelper.GetNameIndex((fD[PostScriptKeywords.Version]).ToString(), stringTable)));
                }
                if (fD[PostScriptKeywords.Notice] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.Notice, new IntegerValue(PostScriptHelper.GetNameIndex((fD[PostScriptKeywords.Notice]).ToString(), stringTable)));
                }
                if (fD[PostScriptKeywords.FullName] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.FullName, new IntegerValue(PostScriptHelper.GetNameIndex((fD[PostScriptKeywords.FullName]).ToString(), stringTable)));
                }
                if (fD[PostScriptKeywords.FamilyName] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.FamilyName, new IntegerValue(PostScriptHelper.GetNameIndex((fD[PostScriptKeywords.FamilyName]).ToString(), stringTable)));
                }
                if (fD[PostScriptKeywords.Weight] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.Weight, new IntegerValue(PostScriptHelper.GetNameIndex((fD[PostScriptKeywords.Weight]).ToString(), stringTable)));
                }
                if (fD[PostScriptKeywords.ItalicAngle] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.ItalicAngle, fD[PostScriptKeywords.ItalicAngle]);
                }
                if (fD[PostScriptKeywords.UnderlinePosition] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.UnderlinePosition, fD[PostScriptKeywords.UnderlinePosition]);
                }
                if (fD[PostScriptKeywords.UnderlineThickness] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.UnderlineThickness, fD[PostScriptKeywords.UnderlineThickness]);
                }
                if (fD[PostScriptKeywords.IsFixedPitch] != null)
                {
                    // IsFixedPitch may be a boolean or a number: true and false become 1 and 0,
                    // and numbers are truncated through AsInt; ForceBold below follows the same
                    // rule.
                    if (fD[PostScriptKeywords.IsFixedPitch].Type == CffValueType.Boolean)
                    {
                        if (((BooleanValue)fD[PostScriptKeywords.IsFixedPitch]).Value)
                        {
                            PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.IsFixedPitch, new IntegerValue(1));
                        }
                        else
                        {
                            PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.IsFixedPitch, new IntegerValue(0));
                        }
                    }
                    else
                    {
                        PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.IsFixedPitch, new IntegerValue(((NumericBase)fD[PostScriptKeywords.IsFixedPitch]).AsInt));
                    }
                }
            }
            DictionaryValue fontDict;

            DictionaryValue typefacedictionary;
            if ((fontDict = dictionary[PostScriptKeywords.PrivateKey] as DictionaryValue) != null)
            {
                typefacedictionary = new DictionaryValue();
                if (fontDict[PostScriptKeywords.LenIV] != null)
                {
                    ts = ((NumericBase)fontDict[PostScriptKeywords.LenIV]).AsInt;
                }
                if (fontDict[PostScriptKeywords.ForceBold] != null)
                {
                    if (fontDict[PostScriptKeywords.ForceBold] is BooleanValue)
                    {
                        if (((BooleanValue)fontDict[PostScriptKeywords.ForceBold]).Value)
                        {
                            PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.ForceBold, new IntegerValue(1));
                        }
                        else
                        {
                            PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.ForceBold, new IntegerValue(0));
                        }
                    }
                    else
                    {
                        PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.ForceBold, new IntegerValue(((NumericBase)fontDict[PostScriptKeywords.ForceBold]).AsInt));
                    }
                }
                // Stem snap and blue zone arrays pass through ToDifferences before storing, while
                // StdVW and StdHW keep only their first element, so [85] becomes 85.
                if (fontDict[PostScriptKeywords.StemSnapV] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.StemSnapV, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.StemSnapV]));
                }
                if (fontDict[PostScriptKeywords.StemSnapH] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.StemSnapH, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.StemSnapH]));
                }
                if (fontDict[PostScriptKeywords.StdVW] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.StdVW, ((ArrayValue)fontDict[PostScriptKeywords.StdVW])[0]);
                }
                if (fontDict[PostScriptKeywords.StdHW] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.StdHW, ((ArrayValue)fontDict[PostScriptKeywords.StdHW])[0]);
                }
                if (fontDict[PostScriptKeywords.BlueFuzz] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.BlueFuzz, fontDict[PostScriptKeywords.BlueFuzz]);
                }
                if (fontDict[PostScriptKeywords.BlueShift] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.BlueShift, fontDict[PostScriptKeywords.BlueShift]);
                }
                if (fontDict[PostScriptKeywords.BlueScale] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.BlueScale, fontDict[PostScriptKeywords.BlueScale]);
                }
                if (fontDict[PostScriptKeywords.FamilyOtherBlues] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.FamilyOtherBlues, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.FamilyOtherBlues]));
                }
                if (fontDict[PostScriptKeywords.FamilyBlues] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.FamilyBlues, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.FamilyBlues]));
                }
                if (fontDict[PostScriptKeywords.OtherBlues] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.OtherBlues, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.OtherBlues]));
                }
                if (fontDict[PostScriptKeywords.BlueValues] != null)
                {
                    PostScriptHelper.PutDictionaryEntry(typefacedictionary, PostScriptKeywords.BlueValues, PostScriptHelper.ToDifferences((ArrayValue)fontDict[PostScriptKeywords.BlueValues]));
                }

                // The converted Private dictionary is attached only when the source has one; its
                // LenIV is used for decrypting but not copied.
                fontDictionary[PostScriptKeywords.PrivateKey] = typefacedictionary;
            }

            // PaintType, FontMatrix, FontBBox and UniqueId are copied only when present.
            if (dictionary[PostScriptKeywords.PaintType] != null)
            {
                PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.PaintType, dictionary[PostScriptKeywords.PaintType]);
            }

            if (dictionary[PostScriptKeywords.FontMatrix] != null)
            {
                PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.FontMatrix, dictionary[PostScriptKeywords.FontMatrix]);
            }

            if (dictionary[PostScriptKeywords.FontBBox] != null)
            {
                PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.FontBBox, dictionary[PostScriptKeywords.FontBBox]);
            }

            if (dictionary[PostScriptKeywords.UniqueId] != null)
            {
                PostScriptHelper.PutDictionaryEntry(fontDictionary, PostScriptKeywords.UniqueId, dictionary[PostScriptKeywords.UniqueId]);
            }

            // mso collects the encoding bytes, charsetStream the charset bytes, and charset the
            // list of per-glyph charstring streams in glyph order.
            Stream mso = new MemoryStream();
            Stream charsetStream = new MemoryStream();

            var charset = new ArrayValue();
            var encoding = dictionary[PostScriptKeywords.EncodingKey];
            var charstrings = (DictionaryValue)dictionary[PostScriptKeywords.CharStrings];

            // charstringsTemp tracks glyph names not yet converted; each pass removes what it
            // emits, so the final loop handles only what is left.
            var charstringsTemp = new System.Collections.Hashtable();
            var charstringsKeys = charstrings.Keys;

            foreach (var key in charstringsKeys)
            {
                charstringsTemp[key.ToString()] = 1;
            }

            Stream mem = new MemoryStream();
            {
                CharStringEncoder stw = new CharStringEncoder(mem);
                {
                    CharStringBase cS;
                    GlyphPathBuffer lo = new GlyphPathBuffer();
                    {
                        PathRecorder2 pathRecorder = new PathRecorder2();
                        pathRecorder.Commands = new PathCommandList();
                        // Slot 0 goes to .notdef, bound to the encoder's starting stream, and
                        // .notdef and NUL are removed from the pending set so neither is emitted
                        // again; the charset starts with a single zero byte.
                        charset.Add(new SubStream2(mem)); //notdef

                        charstringsTemp.Remove(".notdef");
                        charstringsTemp.Remove("NUL");
                        var temp = new byte[2];
                        temp[0] = 0;
                        charsetStream.Write(temp, 0, 1);
                        var flag = false;

                        {
                            {
                                {
                                    {
                                        {
                                            {
                                                // Any encoding that is not a name is treated as a
                                                // custom array and written out as a zero byte, a
                                                // count byte, then one code byte per converted
                                                // glyph; a name value such as StandardEncoding takes
                                                // the standard-table path instead.
                                                if (encoding != null && encoding.Type != CffValueType.Name)
                                                {
                                                    flag = true;
                                                    var arEnc = (ArrayValue) encoding;
                                                    temp[0] = 0;
                                                    mso.Write(temp, 0, 1);
                                                    var count = arEnc.Count;
                                                    {
                                                        var c = 0;
                                                        // The count covers codes whose name is neither
                                                        // .notdef nor NUL and has a charstring, capped at
                                                        // 255 so it fits one byte; 300 such codes are
                                                        // written as 255.
                                                        for (var x = 0; x < count; x++)
                                                        {
                                                            if (arEnc[x].ToString() != ".notdef" &&
                                                                arEnc[x].ToString() != "NUL" &&
                                                                charstrings[arEnc[x].ToString()] != null)
                                                            {
                                                                c++;
                                                            }
                                                        }
                                                        if (c > 255)
                                                        {
                                                            c = 255;
                                                        }

                                                        temp[0] = (byte) c;
                                                        mso.Write(temp, 0, 1);
                                                    }

                                                    {
                                                        // Each code whose glyph exists is written as one
                                                        // byte, its array position, and the glyph's name
                                                        // index goes into the charset high byte first: index
                                                        // 391 gives 1 and 135.
                                                        for (var x = 0; x < count; x++)
                                                        {
                                                            var ch = arEnc[x].ToString();
                                                            if (ch != ".notdef" && charstrings[ch] != null)
                                                            {
                                                                temp[0] = (byte) x;
                                                                mso.Write(temp, 0, 1);

                                                                // Each glyph gets a fresh stream and a reset current
                                                                // point; its decrypted charstring runs into
                                                                // pathRecorder, whose commands are normalized,
                                                                // replayed through the encoder into that stream, and
                                                                // reset for the next glyph.
                                                                mem = new MemoryStream();
                                                                stw.OutputStream = mem;
                                                                stw.SetCurrentPoint(0, 0);
                                                                cS =
                                                                    new Type2CharString(
                                                                        CharStringWriter.DecryptString(charstrings[ch].ToString(), ts));
                                                                lo.Clear();
                                                                cS.Execute(pathRecorder, lo, this);

                                                                pathRecorder.Commands.Normalize();
                                                                pathRecorder.Commands.Replay(stw);
                                                                pathRecorder.Commands.Reset();

                                                                charset.Add(new SubStream2(mem));
                                                                charstringsTemp.Remove(ch);

                                                                var ix = PostScriptHelper.GetNameIndex(ch, stringTable);
                                                                temp[0] = (byte) (ix/256);
                                                                temp[1] = (byte) (ix%256);

                                                                charsetStream.Write(temp, 0, 2);
                                                            }
                                                        }
                                                    }
                                                }

                                                {
                                                    if (!flag)
                                                    {
                                                        for (var x = 0; x < 256; x++)
                                                        {
                                                            // Without a custom encoding, codes 0–255 are walked
                                                            // through the standard table; a code with a nonzero
                                                            // SID whose standard name has a charstring is
                                                            // converted, and that SID itself goes into the
                                                            // charset, high byte first.
                                                            if (StandardStrings.EncodingSids[x] != 0 &&
                                                                charstrings[StandardStrings.Names[StandardStrings.EncodingSids[x]]] != null)
                                                            {
                                                                mem = new MemoryStream();
                                                                stw.OutputStream = mem;
                                                                stw.SetCurrentPoint(0, 0);
                                                                cS = new Type2CharString(
                                                                    CharStringWriter.DecryptString(
                                                                        charstrings[StandardStrings.Names[StandardStrings.EncodingSids[x]]]
                                                                            .ToString(),
                                                                        ts));
                                                                lo.Clear();
                                                                cS.Execute(pathRecorder, lo, this);

                                                                pathRecorder.Commands.Normalize();
                                                                pathRecorder.Commands.Replay(stw);
                                                                pathRecorder.Commands.Reset();

                                                                charset.Add(new SubStream2(mem));
                                                                charstringsTemp.Remove(
                                                                    StandardStrings.Names[StandardStrings.EncodingSids[x]]);

                                                                temp[0] = (byte) (StandardStrings.EncodingSids[x]/256);
                                                                temp[1] = (byte) (StandardStrings.EncodingSids[x]%256);
                                                                charsetStream.Write(temp, 0, 2);
                                                            }
                                                        }
                                                    }

                                                    // Leftover glyphs follow in the hashtable's
                                                    // enumeration order, which need not match
                                                    // CharStrings order, each named through
                                                    // GetNameIndex.
                                                    var keyIt = charstringsTemp.GetEnumerator();
                                                    keyIt.Reset();
                                                    {
                                                        {
                                                            while (keyIt.MoveNext())
                                                            {
                                                                var key = (System.Collections.DictionaryEntry) keyIt.Current;
                                                                mem = new MemoryStream();
                                                                stw.OutputStream = mem;
                                                                stw.SetCurrentPoint(0, 0);
                                                                cS = new Type2CharString(
                                                                    CharStringWriter.DecryptString(charstrings[(string) key.Key].ToString(), ts));
                                                                lo.Clear();
                                                                cS.Execute(pathRecorder, lo, this);

                                                                pathRecorder.Commands.Normalize();
                                                                pathRecorder.Commands.Replay(stw);
                                                                pathRecorder.Commands.Reset();

                                                                charset.Add(new SubStream2(mem));

                                                                var ix = PostScriptHelper.GetNameIndex(key.Key.ToString(), stringTable);
                                                                temp[0] = (byte) (ix/256);
                                                                temp[1] = (byte) (ix%256);
                                                                charsetStream.Write(temp, 0, 2);
                                                            }

                                                            // CharStrings receives the converted streams; the
                                                            // encoding is attached only for a custom array, and
                                                            // the charset when a custom encoding was written or
                                                            // charsetStream's position differs from 299.
                                                            fontDictionary[PostScriptKeywords.CharStrings] = charset;
                                                            if (flag)
                                                            {
                                                                fontDictionary[PostScriptKeywords.EncodingKey] = new SubStream2(mso);
                                                            }
                                                            if (charsetStream.Position != 299 || flag)
                                                            {
                                                                fontDictionary[PostScriptKeywords.Charset] = new SubStream2(charsetStream);
                                                            }

                                                            {
                                                                {
                                                                    {
                                                                        // The top dictionary is added under the font's name
                                                                        // with an empty global subroutine array; every
                                                                        // string gathered in stringTable becomes a custom
                                                                        // string, and the header is set to the integers 1,
                                                                        // 0, 4, 2 before the CFF is written to output.
                                                                        var cffFile = new CffFontFile(true);
                                                                        cffFile.AddGlyph(Dictionary[PostScriptKeywords.FontName].ToString(), fontDictionary);
                                                                        cffFile.Data.GlobalSubrs = new ArrayValue();
                                                                        {
                                                                            var encs = new ArrayValue();
                                                                            {
                                                                                for (var x = 0; x < stringTable.Count; x++)
                                                                                {
                                                                                    encs.Add(new SubStream2((string)stringTable[x]));
                                                                                }

                                                                                cffFile.Data.CustomStrings = encs;

                                                                                var par = new ArrayValue();
                                                                                par.Add(new IntegerValue(1));
                                                                                par.Add(new IntegerValue(0));
                                                                                par.Add(new IntegerValue(4));
                                                                                par.Add(new IntegerValue(2));
                                                                                cffFile.Data.Header = par;

                                                                                return cffFile.Save(output);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Converts the font to CFF and saves it through the CFF font file.
        /// </summary>
        /// <param name="output">Stream to be written.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int WriteCff(Stream output)
        {
            var ms = new MemoryStream();

            // Same two-step chain as WriteCffFontOnly, except the CFF is passed through
            // SaveAsTrueType.
            var state = WriteFontDictionary(ms);
            if (state != 1)
            {
                return state;
            }

            CffFontFile convFont = new CffFontFile(ms);
            return convFont.SaveAsTrueType(output);
        }

        /// <summary>
        ///     Converts the font and saves it through the TrueType font writer.
        /// </summary>
        /// <param name="output">Stream to be written.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public int WriteOpenType(Stream output)
        {
            var ms = new MemoryStream();

            // Three conversions are chained here, WriteFontDictionary, then WriteCff, then
            // TrueTypeFont.WriteTrueTypeWithPost, stopping at the first status other than 1.
            var state = WriteCff(ms);
            if (state != 1)
            {
                return state;
            }

            TrueTypeFont convFont = new TrueTypeFont(ms);
            return convFont.WriteTrueTypeWithPost(output);
        }

        /// <summary>
        ///     Save the font to stream.
        /// </summary>
        /// <param name="type">The type of font to be saved.</param>
        /// <param name="output">Stream to be written.</param>
        /// <returns>Exit code, a positive value is OK, others are odd.</returns>
        public override int SaveTable(FontKind type, Stream output)
        {
            var eoc = 0;

            // Kinds with no case leave eoc at 0, so the caller gets 0 rather than the success
            // status 1.
            switch (type)
            {
                case FontKind.TrueType2:
                    eoc = WriteCff(output);
                    break;

                case FontKind.Cff:
                    eoc = WriteFontDictionary(output);
                    break;

                case FontKind.TrueTypeWithPost:
                    eoc = WriteOpenType(output);
                    break;

                case FontKind.OpenType:
                    eoc = WriteCffFontOnly(output);
                    break;

                case FontKind.CompactFontFormat:
                    eoc = Save(output, SaveFormat.Binary);
                    break;
            }

            return eoc;
        }

        /// <summary>
        /// Plain writes readable text with no enciphering or segment headers; Binary and PfbBinary
        /// encipher to raw bytes, while PfbAscii and None encipher to hex text; only the Pfb values
        /// add segment headers.
        /// </summary>
        public enum SaveFormat
        {
            None = 0,
            Binary = 1,
            PfbAscii = 2,
            PfbBinary = 3,
            Plain = 4
        }
    }
}
