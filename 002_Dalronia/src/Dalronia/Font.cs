/*
 * Opens font files of several formats, exposes their names and metrics, and tracks which glyphs a
 * document uses so the font can be subset when written. Create and the LoadTrueType and
 * LoadCollection helpers read the leading bytes of a stream to choose a concrete font class, or
 * read just enough of an sfnt table directory to fill a FontInfo. Font holds state that subclasses
 * fill in their constructors, and works out style, cap height, x-height and generic info from it
 * on first access, then caches them. Codes pass through GetSubsetIndex during layout, and
 * RecordGlyphUsage later hands the collected list to the subclass and clears it. Type1Font is one
 * concrete subclass, and Encoding maps glyph ids to names and Unicode values and can summarise the
 * covered code points as bit words.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Fonts.Matching;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Documents;
using Dalronia.Text;

namespace Dalronia
{
    namespace Fonts
    {
        /// <summary>
        /// Base for every loaded font. Subclasses set the protected fields in their constructors,
        /// and the getters here either return those fields or compute derived values from them and
        /// cache the result. Equality and hashing go by name for standard fonts and by source for
        /// the rest, while CompareTo orders by flags alone.
        /// </summary>
        internal abstract class Font : IFontObject, IComparable<Font>, ICloneable<Font>, ICloneable
        {
            /// <summary>
            /// Created on the first read of CharMap and kept for the life of the font.
            /// </summary>
            FontCharMap fCharMap;

            /// <summary>
            /// Key for the derived-font cache. Dictionary lookup relies on default struct equality,
            /// so two requests share an entry only when weight, style and stretch are exactly
            /// equal, the double included.
            /// </summary>
            private struct FontKey
            {
                public int Weight;
                public FontStyle Style;
                public double Stretch;
                public FontKey(int weight, FontStyle style, double stretch)
                {
                    Weight = weight;
                    Style = style;
                    Stretch = stretch;
                }
            }
            /// <summary>
            /// Holds one DerivedFont per distinct requested style, so repeated DeriveFont calls
            /// with the same request return the same instance.
            /// </summary>
            readonly Dictionary<FontKey, DerivedFont> derivedFonts = new Dictionary<FontKey, DerivedFont>();

            protected FontFlags flags;
            protected double italicAngle;
            protected int typoAscender;
            protected int typoDescender;
            protected FontKind kind;
            /// <summary>
            /// These defaults apply when a subclass sets nothing: weight 400, stretch 100 and empty
            /// names. ParseNameStyle may later overwrite weight and stretchValue.
            /// </summary>
            protected int weight = 400;
            protected string familyName = "";
            protected double stretchValue = 100;
            protected int unitsPerEm;
            /// <summary>
            /// ParseNameStyle sets this and uses it as its run-once flag; while it is null, the
            /// name has not been parsed.
            /// </summary>
            internal FontNameParser nameParser;
            /// <summary>
            /// Holds the codes used so far, in first-use order; a code's position in this list is
            /// the index GetSubsetIndex returns.
            /// </summary>
            internal List<int> subsetCodes = new List<int>();
            /// <summary>
            /// Stays -1 for a font opened from a standalone file; otherwise it is the font's
            /// position within a collection. Clone uses it to reload the font, and CapHeight and
            /// XHeight use it to decide whether to apply their fallback.
            /// </summary>
            internal int fontIndex = -1;
            /// <summary>
            /// Cache for RootFontIndex, -1 until computed.
            /// </summary>
            protected int rootIndex = -1;
            protected FontOutlines outlines;
            protected int glyphCount;
            protected FontGenericInfo genericInfo;
            protected URI source;

            protected string fontName = "";
            protected System.Drawing.Rectangle fontBBox = new System.Drawing.Rectangle(0, 0, 0, 0);
            protected string copyright;
            protected string version;
            /// <summary>
            /// Holds one FontGlyphRun per glyph id, created on demand by GetCachedGlyph.
            /// </summary>
            readonly HashedStore<FontGlyphRun> glyphRuns = new HashedStore<FontGlyphRun>();
            /// <summary>
            /// -1 means not yet measured; the CapHeight and XHeight getters fill these in on first
            /// read.
            /// </summary>
            int capHeight = -1;
            int xHeight = -1;

            protected Font(URI source)
            {
                this.source = source;
            }

            public abstract void Save(Stream stream, IFontWriter writer);
            public abstract void Close();
            /// <summary>
            /// Receives the subset list from the public RecordGlyphUsage overload, which clears the
            /// list as soon as this returns.
            /// </summary>
            internal abstract void RecordGlyphUsage(List<int> codes, IFontWriter writer);
            public abstract Encoding Encoding { get; }
            public abstract ColorMap ColorMap { get; }
            public abstract IFontNames Names { get; }
            public abstract IFontGlyphs Glyphs { get; }
            internal abstract GlyphData GetGlyph(int cid);
            public abstract int Width(int cid);
            public abstract System.Drawing.Rectangle BBox(int cid);

            /// <summary>
            /// Runs at most once. It parses FontName, lets the parser adjust weight and
            /// stretchValue, and when the parsed style is slanted, replaces italicAngle with a
            /// fixed value whose sign Style later turns back into a style. When the parsed style is
            /// Normal, the italic angle read from the font file is kept.
            /// </summary>
            private void ParseNameStyle()
            {
                if (nameParser != null) return;

                nameParser = new FontNameParser(FontName);

                FontStyle style = FontStyle.Normal;
                FontNameParser.DefineFaceStyleStretch(nameParser, ref weight, ref style, ref stretchValue);
                if (style == FontStyle.Italic || style == FontStyle.Oblique)
                {
                    // A negative angle makes Style report Italic, so Oblique faces also end up
                    // reported as Italic.
                    italicAngle = -12;
                }
                else if (style == FontStyle.Backslant)
                {
                    // A positive angle makes Style report Backslant.
                    italicAngle = 12;
                }
            }


            /// <summary>
            /// Code 0 is the missing-glyph slot and always counts as present; any other code is
            /// present when the encoding maps it to a non-zero glyph.
            /// </summary>
            public bool HasGlyph(int code)
            {
                return code == 0 || Encoding.GetCode(code) != 0;
            }

            /// <summary>
            /// Every call with a given cid returns the same FontGlyphRun object, which is built on
            /// the first call.
            /// </summary>
            public FontGlyphRun GetCachedGlyph(int cid)
            {
                FontGlyphRun r;
                if (!glyphRuns.TryGetValue(cid, out r))
                    glyphRuns.Set(cid, r = new FontGlyphRun(this, cid));
                return r;
            }

            /// <summary>
            /// Returns this font when settings.LoadAlienFonts is false or when MatchesStyle accepts
            /// the request; otherwise returns a cached DerivedFont. Example: with LoadAlienFonts
            /// on, DeriveFont(700, Normal, 100, s) on an upright 400-weight font builds a
            /// DerivedFont, and a second identical call returns that same object.
            /// </summary>
            public Font DeriveFont(int weight, FontStyle style, double stretch, PublisherSettings settings)
            {
                if (!settings.LoadAlienFonts || MatchesStyle(weight, style, stretch))
                    return this;

                // NOTE the weight, style, and stretch of specified font either do not match or cannot be compared 
                FontKey key = new FontKey(weight, style, stretch);
                DerivedFont result;
                if (!derivedFonts.TryGetValue(key, out result))
                {
                    // The settings passed on first creation go into the DerivedFont; later calls
                    // with the same key but different settings get the cached instance.
                    result = new DerivedFont(this, weight, style, stretch, settings);
                    derivedFonts[key] = result;
                }
                return result;
            }

            /// <summary>
            /// Weight and stretch each match within 2 units, so a 400 font accepts 398 to 402 but
            /// not 403. Styles match when they are equal, and Italic and Oblique are accepted for
            /// one another; Backslant matches only itself.
            /// </summary>
            internal bool MatchesStyle(int weight, FontStyle style, double stretch)
            {
                if (Math.Abs(this.weight - weight) > 2) return false;
                if (Math.Abs(stretchValue - stretch) > 2) return false;
                if (Style == style) return true;
                if (Style == FontStyle.Italic || (Style == FontStyle.Oblique))
                {
                    if (style == FontStyle.Italic || (style == FontStyle.Oblique))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Maps a code to its position in subsetCodes, appending the code on first use. A 0
            /// entry is inserted before the first code ever added, which keeps index 0 for the
            /// missing glyph. Example: on an empty list, GetSubsetIndex(65) leaves [0, 65] and
            /// returns 1; GetSubsetIndex(66) then returns 2, and GetSubsetIndex(65) returns 1
            /// again. Lookup is a linear scan of the list.
            /// </summary>
            public virtual int GetSubsetIndex(int code)
            {
                int i = subsetCodes.IndexOf(code);
                if (i != -1) return i;
                if (subsetCodes.Count == 0)
                {
                    // Add missing character
                    subsetCodes.Add(0);
                }
                subsetCodes.Add(code);
                return subsetCodes.Count - 1; // Index of just added item
            }

            /// <summary>
            /// Only embedded fonts record usage. The list is cleared after it is handed on, so the
            /// next GetSubsetIndex call starts numbering again with a new 0 entry.
            /// </summary>
            public virtual void RecordGlyphUsage(IFontWriter writer)
            {
                if (!IsEmbedded) return;

                // Reading XHeight and CapHeight forces them to be measured and cached now; the
                // values themselves are discarded.
                int temp = XHeight;
                temp = CapHeight;

                // The subclass is not called when no codes were requested.
                if (subsetCodes.Count != 0)
                {
                    RecordGlyphUsage(subsetCodes, writer);
                    subsetCodes.Clear();
                }
            }

            ///<summary>All fonts must supply access to this.</summary>
            [FontTable(FontTableId.FontInfo, 13)]
            public abstract int Ascent { get; }
            ///<summary>All fonts must supply access to this.</summary>
            [FontTable(FontTableId.FontInfo, 14)]
            public abstract int Descent { get; }
            [FontTable(FontTableId.FontInfo, 2)]
            public string FontName
            {
                get { return fontName; }
            }
            [FontTable(FontTableId.FontInfo, 4)]
            public string Copyright
            {
                get
                {
                    if ((object)copyright == null) copyright = string.Empty;
                    return copyright;
                }
            }
            [FontTable(FontTableId.FontInfo, 5)]
            public string Version
            {
                get
                {
                    // Fonts that supply no version string report this default, and it is stored in
                    // the field.
                    if ((object)version == null) version = "Version 1.0";
                    return version;
                }
            }
            [FontTable(FontTableId.FontInfo, 6)]
            public int Weight 
            {
                // Name parsing can change the weight, so it runs before the field is read.
                get 
                {
                    ParseNameStyle();
                    return weight;
                }
            }
            [FontTable(FontTableId.FontInfo, 7)]
            public FontStyle Style
            {
                // Style comes from the sign of italicAngle after name parsing, so only Italic,
                // Backslant or Normal is ever returned. Example: a Type1 font whose ItalicAngle
                // entry is -9.5 reports Italic whenever name parsing leaves the style Normal.
                get 
                {
                    ParseNameStyle();
                    if (italicAngle < 0)
                    {
                        return FontStyle.Italic;
                    }
                    else if (italicAngle > 0)
                    {
                        return FontStyle.Backslant;
                    }
                    else
                    {
                        return FontStyle.Normal;
                    }
                }
            }
            [FontTable(FontTableId.FontInfo, 8)]
            public double Stretch 
            {
                get 
                {
                    ParseNameStyle();
                    return stretchValue;
                }
            }
            public FontCharMap CharMap { get { return fCharMap ?? (fCharMap = new FontCharMap(this)); } }
            [FontTable(FontTableId.FontInfo, 0)]
            public FontKind Kind
            {
                get { return kind; }
            }
            [FontTable(FontTableId.FontInfo, 1)]
            public URI Source
            {
                get { return source; }
            }
            [FontTable(FontTableId.FontInfo, 3)]
            public string FontFamily
            {
                get { return familyName; }
            }
            [FontTable(FontTableId.FontInfo, 10)]
            public System.Drawing.Rectangle FontBBox
            {
                get { return fontBBox; }
            }
            [FontTable(FontTableId.FontInfo, 9)]
            public int GlyphCount
            {
                get { return glyphCount; }
            }
            [FontTable(FontTableId.FontInfo, 18)]
            public int TypoAscender 
            {
                get { return typoAscender; }
            }
            [FontTable(FontTableId.FontInfo, 19)]
            public int TypoDescender 
            {
                get { return typoDescender; }
            }
            [FontTable(FontTableId.FontInfo, 20)]
            public double ItalicAngle 
            {
                get { return italicAngle; }
            }
            [FontTable(FontTableId.FontInfo, 22)]
            public int UnitsPerEm 
            {
                get { return this.unitsPerEm; }
            }
            /// <summary>
            /// Computed once. It starts as an empty FontGenericInfo. When the font is an
            /// IFontContainer whose OS/2 table is a FontMetricsTable, the value is replaced by info
            /// built from that table's descriptor, the font name and the italic angle. The result
            /// is cached either way, so a font without such a table keeps the empty default.
            /// </summary>
            public FontGenericInfo Generic
            {
                get
                {
                    if (genericInfo == null)
                    {
                        genericInfo = new FontGenericInfo();
                        if (this is IFontContainer)
                        {
                            FontMetricsTable table = ((IFontContainer)this).Tables.GetTable(TableTag.OS2) as FontMetricsTable;
                            if (table != null)
                            {
                                FontDescriptorInfo info = table.DescriptorInfo;
                                genericInfo = FontGenericInfo.Create(info, FontName, ItalicAngle);
                            }
                        }
                    }
                    return genericInfo;
                }
            }
            [FontTable(FontTableId.FontInfo, 11)]
            public bool IsFixedPitch
            {
                get { return flags.IsFixedPitch; }
            }
            [FontTable(FontTableId.FontInfo, 12)]
            public bool IsEmbedded
            {
                get { return flags.IsEmbedded; }
            }
            [FontTable(FontTableId.FontInfo, 17)]
            public int RootFontIndex
            {
                // A DerivedFont reports its parent's index. A font that is not an IFontContainer
                // gets 0; otherwise the table set supplies the index. The value is cached in
                // rootIndex.
                get
                {
                    if (rootIndex == -1)
                    {
                        Font font = this;
                        if (font.Kind == FontKind.DerivedFont)
                            font = ((DerivedFont)font).Parent;
                        IFontContainer container = font as IFontContainer;
                        if (container == null)
                        {
                            rootIndex = 0;
                        }
                        else
                        {
                            rootIndex = container.Tables.RootFontIndex;
                        }
                    }
                    return rootIndex;
                }
            }
            [FontTable(FontTableId.FontInfo, 15)]
            public virtual int CapHeight
            {
                get
                {
                    // Measures the height of the glyph the encoding maps to 'X', but only when
                    // that glyph id lies between 1 and glyphCount - 1.
                    if (capHeight == -1)
                    {
                        int cidH = this.Encoding.GetCode((int)'X');
                        if (cidH < this.glyphCount)
                        {
                            if (cidH > 0)
                            {
                                capHeight = this.BBox(cidH).Height;
                            }
                        }

                        // Only standalone fonts apply a plausibility check: a missing measurement,
                        // or one outside one third to seven eighths of the bounding-box height, is
                        // replaced by two thirds of that height. With a box height of 1000, both
                        // 900 and 300 become 666, while 700 is kept. Collection members keep
                        // whatever was measured; if nothing was measured, the field stays -1 and
                        // the measurement is retried on the next read.
                        if (fontIndex == -1)
                        {
                            if (capHeight == -1 || capHeight > fontBBox.Height * 7 / 8 || capHeight < fontBBox.Height / 3)
                            {
                                capHeight = fontBBox.Height * 2 / 3;
                            }
                        }
                    }
                    return capHeight;
                }
            }
            [FontTable(FontTableId.FontInfo, 16)]
            public virtual int XHeight
            {
                get
                {
                    if (xHeight == -1)
                    {
                        // Measures the glyph mapped to 'x', with the same glyph id range check as
                        // CapHeight.
                        int cidx = this.Encoding.GetCode((int)'x');
                        if (cidx < this.glyphCount)
                        {
                            if (cidx > 0)
                            {
                                xHeight = this.BBox(cidx).Height;
                            }
                        }

                        // Standalone fonts accept a measurement from one sixth to one half of the
                        // box height and otherwise use one third of it. For a box height of 1000,
                        // values outside 166 to 500 become 333.
                        if (fontIndex == -1)
                        {
                            if (xHeight == -1 || xHeight > fontBBox.Height / 2 || xHeight < fontBBox.Height / 6)
                            {
                                xHeight = fontBBox.Height / 3;
                            }
                        }
                    }
                    return xHeight;
                }
            }
            public virtual FontOutlines Outlines
            {
                get { return outlines; }
            }
            [FontTable(FontTableId.FontInfo, 21)]
            public virtual string PostScriptName
            {
                // Only spaces are removed, so "Sample Sans Bold" becomes "SampleSansBold".
                get { return FontName.Replace(" ", ""); }
            }
            public FontFlags Flags
            {
                get { return flags; }
            }
            public virtual bool IsVertical
            {
                get { return false; }
            }
            public void GetPath(int cid, IPathSink<double> path)
            {
                // Looks up the glyph data through the subclass's GetGlyph and has it write the
                // outline into the sink.
                GetGlyph(cid).GetPath(path);
            }
            /// <summary>
            /// Does nothing unless a subclass overrides it.
            /// </summary>
            public virtual void DrawGlyph(Form2 form, double x, double y, double size, TextContent text)
            {
            }


            /// <summary>
            /// The writer's prefix is used when it is non-empty. Otherwise six random capital
            /// letters followed by a plus sign are produced, such as "KDMPXA+", with a new Random
            /// created for each call.
            /// </summary>
            internal static string CreateSubsetPrefix(IFontWriter writer)
            {
                string r;
                if (writer != null)
                {
                    r = writer.GetSubsetPrefix();
                    if (!string.IsNullOrEmpty(r))
                        return r;
                }
                System.Random random = new System.Random();
                string prefix = "";
                for (int i = 0; i < 6; i++)
                {
                    prefix += (char)('A' + random.Next(26));
                }
                prefix += '+';
                return prefix;
            }

            #region Factory
            /// <summary>
            /// Attempt to determine whether the file defined by a uri resolves to an font file
            /// </summary>
            public static bool IsSupportedFile(URI source)
            {
                // Reads the first 17 bytes and tests them against the same signatures as Create,
                // in the same order, apart from Create's final single-byte test, without building
                // a font. Any exception, such as an unreadable source, yields false.
                try
                {
                    Stream stream = source.OpenRead();
                    byte[] what = new byte[17];
                    stream.Read(what, 0, 17);
                    // The stream is closed only when the URI reports that the caller must close
                    // it; the factory methods below follow the same rule.
                    if (source.CloseStream)
                        stream.Close();

                    bool isTrueTypeVersion = true;
                    bool isT1Version1 = true;
                    bool is10Version1 = true;
                    int i;
                    // All three 4-byte version signatures are checked in one pass; each flag drops
                    // to false at the first byte that differs.
                    for (i = 0; i < 4; i++)
                    {
                        if (what[i] != FontSignatures.Version1TTF[i])
                            isT1Version1 = false;
                        if (what[i] != FontSignatures.VersionOpenType[i])
                            isTrueTypeVersion = false;
                        if (what[i] != FontSignatures.Version10[i])
                            is10Version1 = false;
                    }
                    if (is10Version1 || isT1Version1 || isTrueTypeVersion)
                        return true;
                    bool magicNumbersMatchHDR = true;
                    for (i = 0; i < 2; i++)
                        if (what[i] != FontSignatures.CffHeader[i])
                            magicNumbersMatchHDR = false;
                    if (magicNumbersMatchHDR)
                        return true;
                    // Text signatures are compared as strings over their own length.
                    if (Utils.BytesToString(what, 0, FontSignatures.CollectionText.Length) == FontSignatures.CollectionText)
                        return true;

                    bool magicNumbersMatch = true;
                    for (i = 0; i < 2; i++)
                        if (what[i] != FontSignatures.PfbHeader[i])
                            magicNumbersMatch = false;
                    if (magicNumbersMatch)
                        return true;
                    if (Utils.BytesToString(what, 0, FontSignatures.Type1Text.Length) == FontSignatures.Type1Text)
                        return true;
                    if (Utils.BytesToString(what, 0, FontSignatures.Type1Text2.Length) == FontSignatures.Type1Text2)
                        return true;
                }
                catch { }

                return false;
            }

            public static bool IsCollection(URI resource)
            {
                // Compares as many leading bytes as CollectionHeader has; a resource that
                // URI.Exists reports missing yields false without being opened.
                if (!URI.Exists(resource)) return false;

                Stream s = resource.OpenRead();
                byte[] b = new byte[FontSignatures.CollectionHeader.Length];
                s.Read(b, 0, b.Length);
                if (resource.CloseStream)
                    s.Close();
                for (int i = 0; i < b.Length; i++)
                    if (b[i] != FontSignatures.CollectionHeader[i])
                        return false;
                return true;
            }

            /// <summary>
            /// Chooses the concrete font class from the first bytes of the stream and returns a new
            /// instance of it, or null when the source is missing, is not recognised, or fails to
            /// load. On success the open stream is passed to the new font and is not closed here.
            /// </summary>
            public static Font Create(URI source)
            {
                Stream stream = null;
                try
                {
                    if (!URI.Exists(source)) return null;

                    stream = source.OpenRead();
                    byte[] what = new byte[17];
                    stream.Read(what, 0, 17);
                    // Moves back over the 17 bytes just read, so the chosen constructor starts
                    // reading where the stream began.
                    stream.Seek(-17, SeekOrigin.Current);
                    bool isT1Version1 = true;
                    bool is10Version1 = true;
                    bool isTrueTypeVersion = true;
                    int i;
                    for (i = 0; i < 4; i++)
                    {
                        if (what[i] != FontSignatures.Version1TTF[i])
                            isT1Version1 = false;
                        if (what[i] != FontSignatures.VersionOpenType[i])
                            isTrueTypeVersion = false;
                        if (what[i] != FontSignatures.Version10[i])
                            is10Version1 = false;
                    }
                    // Version10 is tested first and goes straight to TrueTypeFont, without reading
                    // a table directory here.
                    if (is10Version1)
                        return new TrueTypeFont(stream, source);
                    // For the other two sfnt versions the table directory is parsed here. A font
                    // without a CFF table becomes CIDFontType2, and one with a CFF table becomes
                    // OpenTypeFont.
                    bool hasTableDirectory = isTrueTypeVersion || isT1Version1;
                    if (hasTableDirectory)
                    {
                        TrueTypeTables tables;
                        tables = new TrueTypeTables(stream);
                        if (tables.GetTable(TableTag.Cff) == null)
                            return new CIDFontType2(tables, source);
                        return new OpenTypeFont(tables, source);
                    }
                    // The remaining tests run in order and the first match wins: the CFF header,
                    // the collection text, the PFB header, the two Type1 text signatures, and
                    // finally a first byte of 33 or 47, which opens a text-format Type1Font.
                    bool magicNumbersMatchHDR = true;
                    for (i = 0; i < 2; i++)
                        if (what[i] != FontSignatures.CffHeader[i])
                            magicNumbersMatchHDR = false;
                    if (magicNumbersMatchHDR)
                        return new CffFont(stream, source);
                    if (Utils.BytesToString(what, 0, FontSignatures.CollectionText.Length) == FontSignatures.CollectionText)
                        return new TrueTypeCollectionFont(stream, source);

                    bool magicNumbersMatch = true;
                    for (i = 0; i < 2; i++)
                        if (what[i] != FontSignatures.PfbHeader[i])
                            magicNumbersMatch = false;
                    if (magicNumbersMatch)
                        return new Type1BinaryFont(stream, source);
                    if (Utils.BytesToString(what, 0, FontSignatures.Type1Text.Length) == FontSignatures.Type1Text)
                        return new Type1BinaryFont(stream, source);
                    if (Utils.BytesToString(what, 0, FontSignatures.Type1Text2.Length) == FontSignatures.Type1Text2)
                        return new Type1BinaryFont(stream, source);
                    if (what[0] == 33 || what[0] == 47)
                        return new Type1Font(stream, source);
                    // Nothing matched, so the stream is released before null is returned.
                    if (source.CloseStream)
                        stream.Close();
                    return null;
                }
                catch (Exception)
                {
                    // Any failure, whether in reading the signature or in a constructor, is
                    // swallowed here; the stream is closed if the caller owns it, and null is
                    // returned.
                    if (stream != null && source.CloseStream)
                        stream.Close();
                }
                return null;
            }

            /// <summary>
            /// Reads name and style data straight from an sfnt table directory, starting at the
            /// stream's current position; LoadCollection uses this to read each collection member.
            /// Data that does not begin with one of the three sfnt version signatures falls back to
            /// FontInfo.Load. Returns null when the name or OS/2 table is not listed. Table offsets
            /// are absolute, so the later seeks use SeekOrigin.Begin even for collection members.
            /// </summary>
            static FontInfo LoadTrueType(Stream stream, URI source, FontInfoCollection collection)
            {
                FontInfo info = new FontInfo(collection);
                info.source = source;
                bool isT1Version1 = true;
                bool isTrueTypeVersion = true;
                bool is10Version1 = true;
                byte[] first4 = new byte[4];
                stream.Read(first4, 0, 4);
                for (int i = 0; i < 4; i++)
                {
                    if (first4[i] != FontSignatures.VersionOpenType[i])
                        isTrueTypeVersion = false;
                    if (first4[i] != FontSignatures.Version1TTF[i])
                        isT1Version1 = false;
                    if (first4[i] != FontSignatures.Version10[i])
                        is10Version1 = false;
                }
                if (isT1Version1 || isTrueTypeVersion || is10Version1)
                {
                    // After the 4-byte version come numTables and three more uint16 fields, which
                    // the 6-byte seek skips. Each table record that follows is 16 bytes long, with
                    // the table offset at byte 8.
                    int numTables = (int)BigEndianReader.ReadUInt16(stream);
                    stream.Seek(6, SeekOrigin.Current);
                    byte[] header = new byte[16 * numTables];
                    stream.Read(header, 0, 16 * numTables);
                    int tag_name = 0;
                    int tag_OS2 = 0;
                    int tag_post = 0;
                    for (int i = 0; i < numTables; i++)
                    {
                        string tag = System.Text.Encoding.ASCII.GetString(header, 16 * i, 4);
                        int offset = (int)BigEndianReader.ReadUInt32(header, 16 * i + 8);
                        switch (tag)
                        {
                            case "name":
                                tag_name = offset; break;
                            case "OS/2":
                                tag_OS2 = offset; break;
                            case "post":
                                tag_post = offset; break;
                        }
                    }
                    // A zero offset means the table was not listed in the directory.
                    if (tag_name == 0)
                        return null;
                    if (tag_OS2 == 0)
                        return null;
                    double italicAngle = 0;
                    // The italic angle is the Fixed value at byte 4 of the post table; without a
                    // post table the angle stays 0 and the style is Normal.
                    if (tag_post != 0)
                    {
                        stream.Seek(tag_post + 4, SeekOrigin.Begin);
                        italicAngle = BigEndianReader.ReadFixed(stream);
                    }
                    if (italicAngle == 0)
                        info.style = FontStyle.Normal;
                    else if (italicAngle < 0)
                        info.style = FontStyle.Italic;
                    else
                        info.style = FontStyle.Backslant;

                    stream.Seek(tag_name + 2, SeekOrigin.Begin); // format (uint16), should be equal to 0  
                    // The name table header holds the format, the record count and the offset of
                    // string storage. Each record after it is 12 bytes: platform, encoding,
                    // language, name id, length and string offset.
                    int numberNameRecords = (int)BigEndianReader.ReadUInt16(stream);
                    int storageOffset = (int)BigEndianReader.ReadUInt16(stream);
                    header = new byte[12];
                    for (int i = 0; i < numberNameRecords; i++)
                    {
                        stream.Read(header, 0, 12);
                        int platformID = (int)BigEndianReader.ReadUInt16(header);
                        int platformSpecificID = (int)BigEndianReader.ReadUInt16(header, 2);
                        int languageID = (int)BigEndianReader.ReadUInt16(header, 4);
                        int nameID = (int)BigEndianReader.ReadUInt16(header, 6);
                        // Only Windows records in US English (language 1033) and Macintosh Roman
                        // English records are considered.
                        if ((platformID == 3 && languageID == 1033) ||
                             (platformID == 1 && platformSpecificID == 0 && languageID == 0))
                        {
                            // A full-name record (id 4) always replaces any name read before it. A
                            // family-name record (id 1) is used only while no name has been found,
                            // so a later id 4 record still overrides it.
                            bool preferNameID4 = false;
                            if (nameID == 4 || (nameID == 1 && info.name == null))
                                preferNameID4 = true;
                            if (preferNameID4)
                            {
                                int length = (int)BigEndianReader.ReadUInt16(header, 8);
                                int rel_offset = (int)BigEndianReader.ReadUInt16(header, 10);
                                // Records are read one after another, so the position is saved
                                // before the jump to string storage and restored afterwards.
                                long pos = stream.Position;
                                stream.Position = tag_name + storageOffset + rel_offset;
                                byte[] data = new byte[length];
                                stream.Read(data, 0, length);
                                // Strings from platforms 0 and 3 are UTF-16; each byte pair is
                                // swapped so that little-endian Encoding.Unicode can decode them.
                                // Strings from other platforms go through Utils.BytesToString.
                                if (platformID == 0 || platformID == 3)
                                {
                                    // big-endian UTF-16
                                    for (int at = 0; at < length / 2; at++)
                                    {
                                        byte temp = data[2 * at];
                                        data[2 * at] = data[2 * at + 1];
                                        data[2 * at + 1] = temp;
                                    }
                                    info.name = System.Text.Encoding.Unicode.GetString(data);
                                }
                                else
                                    info.name = Utils.BytesToString(data, 0, length);
                                stream.Position = pos;
                            }
                        }
                    }
                    // Reads usWeightClass at byte 4, usWidthClass at byte 6 (converted to a
                    // stretch percentage by FontStretch) and fsType at byte 8, from which
                    // FontFlags supplies the fixed-pitch and embedding flags.
                    stream.Seek(tag_OS2, SeekOrigin.Begin);
                    header = new byte[32];
                    stream.Read(header, 0, 32);
                    info.weight = (int)BigEndianReader.ReadUInt16(header, 4);
                    info.stretchValue = FontStretch.FromWidthClass((int)BigEndianReader.ReadUInt16(header, 6));
                    FontFlags fontFlags = new FontFlags(BigEndianReader.ReadInt16(header, 8));
                    info.isFixedPitch = fontFlags.IsFixedPitch;
                    info.isEmbedded = fontFlags.IsEmbedded;
                    // The next 10 bytes, directly after the first 32 bytes of the OS/2 table, hold
                    // the PANOSE classification in the OpenType layout; they feed
                    // FontDescriptorInfo.
                    header = new byte[10];
                    stream.Read(header, 0, 10);
                    FontDescriptorInfo descriptorInfo = new FontDescriptorInfo(header);
                    info.genericInfo = FontGenericInfo.Create(descriptorInfo, info.Name, italicAngle);
                    // Name parsing runs last and receives the weight, style and stretch by ref, so
                    // it can override the values taken from the tables.
                    FontNameParser.DefineFaceStyleStretch(new FontNameParser(info.name), ref info.weight, ref info.style, ref info.stretchValue);
                }
                else
                {
                    info.Load();
                }
                return info;
            }

            /// <summary>
            /// Opens the source and reads one font from its start. Returns null on any exception,
            /// closing the stream if the caller owns it.
            /// </summary>
            internal static FontInfo LoadTrueType(URI source, FontInfoCollection collection)
            {
                Stream stream = null;
                try
                {
                    stream = source.OpenRead();
                    FontInfo r = LoadTrueType(stream, source, collection);
                    if (source.CloseStream)
                        stream.Close();
                    return r;
                }
                catch
                {
                    if (stream != null && source.CloseStream)
                        stream.Close();
                }
                return null;
            }

            /// <summary>
            /// Reads a collection header: the signature, a uint32 font count at byte 8, then one
            /// uint32 offset per font. Each member is parsed with LoadTrueType at its offset.
            /// fontIndex is set to the member's position in the offset list, so indices stay
            /// aligned even when some members return null and are left out. Returns null when the
            /// signature does not match.
            /// </summary>
            internal static List<FontInfo> LoadCollection(URI source, FontInfoCollection collection)
            {
                byte[] tag = new byte[12];
                Stream stream = source.OpenRead();
                stream.Read(tag, 0, tag.Length);
                for (int i = 0; i < FontSignatures.CollectionHeader.Length; i++)
                    if (tag[i] != FontSignatures.CollectionHeader[i])
                    {
                        if (source.CloseStream)
                            stream.Close();
                        return null;
                    }
                List<FontInfo> fonts = new List<FontInfo>();
                int count = (int)BigEndianReader.ReadUInt32(tag, 8);
                tag = new byte[4 * count];
                stream.Read(tag, 0, tag.Length);
                for (int i = 0; i < count; i++)
                {
                    int offset = (int)BigEndianReader.ReadUInt32(tag, 4 * i);
                    stream.Seek(offset, SeekOrigin.Begin);
                    FontInfo fv = LoadTrueType(stream, source, collection);
                    if (fv != null)
                    {
                        fv.fontIndex = i;
                        fonts.Add(fv);
                    }
                }
                if (source.CloseStream)
                    stream.Close();
                return fonts;
            }
            #endregion

            public static bool IsBuiltIn(Font font)
            {
                // Returns true for a standard font, or for a DerivedFont whose parent is standard;
                // only one level of derivation is checked.
                if (font.Kind == FontKind.Standard)
                    return true;
                DerivedFont derived = font as DerivedFont;
                return derived != null && derived.Parent.Kind == FontKind.Standard;
            }

            public override int GetHashCode()
            {
                // Standard fonts hash by name and all other fonts by source, matching the split
                // that Equals uses.
                if (Kind == FontKind.Standard)
                    return fontName.GetHashCode();
                return source.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                // Standard fonts are equal when their names match. Other fonts must have the same
                // kind and source path, and both sources must refer to the very same package
                // object, not merely an equal one.
                Font other = obj as Font;
                if (other == null)
                    return false;
                if (Kind == FontKind.Standard && other.Kind == Kind)
                    return FontName == other.FontName;
                return other.Kind == Kind && other.Source.Path == Source.Path && ReferenceEquals(other.Source.Package, Source.Package);
            }

            public virtual Font Clone()
            {
                // Builds a new instance by reopening the source, so caches and subset state start
                // empty. A standalone font goes through Create, which can return null; a
                // collection member is reloaded by its index.
                if (fontIndex == -1)
                    return Create(source);
                return FontCollectionLoader.Load(source, fontIndex);
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            public int CompareTo(Font other)
            {
                // Orders by flags only, so two fonts with equal flags compare as 0 whatever their
                // names.
                return flags.CompareTo(other.flags);
            }
        }

        /// <summary>
        /// Text-format Type1 font that Create opens from a stream. The constructor reads the font
        /// dictionary once through Type1Parser, and glyphs are parsed lazily by id.
        /// </summary>
        internal class Type1Font : Font, IType1Glyphs
        {
            Type1Parser parser;
            Type1Encoding encoding;
            /// <summary>
            /// Cache of parsed glyphs, keyed by glyph id.
            /// </summary>
            Dictionary<int, GlyphData> glyphs = new Dictionary<int, GlyphData>();

            public Type1Font(Stream stream, URI source) : base(source)
            {
                parser = new Type1Parser(stream);
                // FontBBox holds the lower-left and upper-right corners, which become a rectangle
                // given by origin and size: [-50 -200 1000 900] gives x -50, y -200, width 1050
                // and height 1100.
                Type1Array bbox = (Type1Array)parser.GetValue("FontBBox");
                Type1Number ix = (Type1Number)bbox[0];
                Type1Number iy = (Type1Number)bbox[1];
                Type1Number iwidth = (Type1Number)bbox[2];
                Type1Number iheight = (Type1Number)bbox[3];
                fontBBox = new System.Drawing.Rectangle(ix.IntValue, iy.IntValue, iwidth.IntValue - ix.IntValue, iheight.IntValue - iy.IntValue);

                // The name is taken from FontName, then FullName, then FamilyName, in that order.
                // familyName in turn defaults to the font name when the font has no FamilyName
                // entry.
                Type1Name value = parser.GetValue("FontName");
                if (value != null)
                    fontName = ((Type1StringValue)value).Value;
                if (fontName == "")
                {
                    if ((value = parser.FindValue("FullName")) != null)
                        fontName = ((Type1TextValue)value).Value;
                }
                familyName = fontName;
                if ((value = parser.FindValue("FamilyName")) != null)
                    familyName = ((Type1TextValue)value).Value;
                if (fontName == "")
                    fontName = familyName;
                if ((value = parser.FindValue("Weight")) != null)
                    weight = FontWeight.Parse(((Type1TextValue)value).Value);
                if ((value = parser.FindValue("ItalicAngle")) != null)
                    italicAngle = ((Type1Number)value).Value;
                // Stretch is the horizontal scale divided by the vertical scale, as a percentage,
                // so equal a and d give 100. unitsPerEm is the truncated reciprocal of a.
                if ((value = parser.FindValue("FontMatrix")) != null)
                {
                    Type1Array fontMatrix = (Type1Array)value;
                    double a = ((Type1Number)fontMatrix[0]).Value;
                    double d = ((Type1Number)fontMatrix[3]).Value;
                    stretchValue = a / d * 100;
                    unitsPerEm = (int)(1d / a);
                }
                else
                {
                    // Without a FontMatrix, a 1000-unit em is assumed and stretch keeps its
                    // default of 100.
                    unitsPerEm = 1000;
                }
                kind = FontKind.Type1Font;
                // Fixed at 256 for this format; the encoding is built to that size.
                glyphCount = 256;
                encoding = new Type1Encoding(parser.GetValue("Encoding"), null, glyphCount);
                flags = new FontFlags(false, false);
                copyright = parser.Copyright;
                version = parser.Version;
            }

            public override System.Drawing.Rectangle BBox(int cid)
            {
                return GetGlyph(cid).BBox;
            }

            public override int Width(int cid)
            {
                return GetGlyph(cid).Width;
            }

            /// <summary>
            /// This format offers no color map, name table or glyph table; these three getters
            /// throw NotSupportedException.
            /// </summary>
            public override ColorMap ColorMap
            {
                get { throw new NotSupportedException(); }
            }

            public override Encoding Encoding
            {
                get { return encoding; }
            }

            public override IFontNames Names
            {
                get { throw new NotSupportedException(); }
            }

            public override IFontGlyphs Glyphs
            {
                get { throw new NotSupportedException(); }
            }

            public Type1CharStrings CharStrings
            {
                get { return parser.CharStrings; }
            }

            /// <summary>
            /// On the first request for an id, the glyph is read by the name the encoding gives for
            /// that id; later requests are served from the cache.
            /// </summary>
            internal override GlyphData GetGlyph(int cid)
            {
                if (!glyphs.ContainsKey(cid))
                {
                    glyphs[cid] = parser.ReadGlyph(cid, encoding.GetName(cid));
                }
                return glyphs[cid];
            }

            /// <summary>
            /// This format reports zero ascent and zero descent.
            /// </summary>
            [FontTable(FontTableId.FontInfo, 13)]
            public override int Ascent
            {
                get { return 0; }
            }

            [FontTable(FontTableId.FontInfo, 14)]
            public override int Descent
            {
                get { return 0; }
            }

            /// <summary>
            /// The parser writes the font under its PostScript name, so any spaces in the name are
            /// dropped; the writer argument is not used.
            /// </summary>
            public override void Save(Stream stream, IFontWriter writer)
            {
                parser.Write(stream, PostScriptName);
            }

            /// <summary>
            /// Throws on every call. The base RecordGlyphUsage reaches this whenever the font is
            /// embedded and codes have been recorded.
            /// </summary>
            internal override void RecordGlyphUsage(List<int> codes, IFontWriter writer)
            {
                throw new NotSupportedException();
            }

            public override void Close()
            {
                parser.Close();
            }
        }

        /// <summary>
        /// Maps glyph ids to glyph names and Unicode values in both directions; subclasses supply
        /// the lookups and the glyph count.
        /// </summary>
        internal abstract class Encoding
        {
            private List<int> fUnicodesOfCids;

            public abstract string GetName(int cid);
            public abstract int GetCode(string name);
            public abstract int GetCode(int unicode);
            public abstract int GetUnicode(int code);
            public abstract int GlyphCount { get; }

            /// <summary>
            /// Unicode values of the codes, mapped from the glyph names.
            /// </summary>
            public virtual List<int> UnicodeCodes
            {
                // Built on first read by passing the name of each glyph from 0 to GlyphCount - 1
                // through GlyphNameMap, then cached, so later changes to GlyphCount are not
                // reflected.
                get
                {
                    if (fUnicodesOfCids != null)
                        return fUnicodesOfCids;
                    fUnicodesOfCids = new List<int>();
                    for (int i = 0; i < GlyphCount; i++)
                        fUnicodesOfCids.Add(GlyphNameMap.ToUnicode(GetName(i)));
                    return fUnicodesOfCids;
                }
            }

            public virtual bool IsSymbolic()
            {
                return false;
            }

            #region Character Encoding Subsets

            /// <summary>
            /// Sets at most one bit per code point. The first inclusive range that contains it,
            /// searched in aIndividual, then aBlockElement, then aSupplement, chooses the word, and
            /// its row index chooses the mask. Example: 0x41 lies in the first aIndividual row, so
            /// 1 is ORed into value[0]. A code point that falls in no range sets nothing.
            /// </summary>
            static void GetSetBits(int unicode, uint[] value)
            {
                for (int i = 0; i < aIndividual.GetLength(0); i++)
                {
                    if (unicode >= aIndividual[i, 0] && unicode <= aIndividual[i, 1])
                    {
                        value[0] |= maIndividualBitMask[i];
                        return;
                    }
                }
                for (int i = 0; i < aBlockElement.GetLength(0); i++)
                {
                    if (unicode >= aBlockElement[i, 0] && unicode <= aBlockElement[i, 1])
                    {
                        value[1] |= maBlockElementBitMask[i];
                        return;
                    }
                }
                for (int i = 0; i < aSupplement.GetLength(0); i++)
                {
                    if (unicode >= aSupplement[i, 0] && unicode <= aSupplement[i, 1])
                    {
                        value[2] |= maBlockElementBitMask[i];
                        return;
                    }
                }
            }

            /// <summary>
            /// Returns four words, of which only the first three are ever written, so word 3 stays
            /// zero. Reading UnicodeCodes may build and cache that list.
            /// </summary>
            public static uint[] GetSetBits(Encoding e)
            {
                uint[] value = new uint[4];
                foreach (int i in e.UnicodeCodes)
                    GetSetBits(i, value);
                return value;
            }

            protected Encoding()
            {
            }

            /// <summary>
            /// 28 masks, one for each row of aIndividual, matched by index.
            /// </summary>
            static uint[] maIndividualBitMask = new uint[]{
                1u,	2u,	4u,	8u,	16u,
                32u,	64u, 128u, 512u, 1024u,
                2048u, 8192u, 0x8000u,0x00010000u,0x00020000u,
                0x00040000u,0x00080000u,0x00100000u,0x00200000u,0x00400000u,
                0x00800000u, 0x01000000u, 0x02000000u, 0x04000000u,0x10000000u, 
                0x20000000u, 0x40000000u, 0x80000000u};
            /// <summary>
            /// 37 masks, one for each row of aBlockElement; the rows of aSupplement also index into
            /// this array.
            /// </summary>
            static uint[] maBlockElementBitMask = new uint[]{
                1u,2u,4u,8u,16u,
                32u,64u,128u,256u,512u,
                1024u,0x800u,0x1000u,0x2000u,0x4000u,
                0x8000u,0x10000u,0x20000u,0x40000u,0x80000u,
                0x80000u,0x100000u,0x200000u,0x400000u,0x800000u,
                0x1000000u,0x2000000u,0x2000000u,0x8000000u,0x8000000u,
                0x8000000u,0x8000000u,0x8000000u,0x10000000u,0x20000000u,
                0x40000000u,0x80000000u};

            /// <summary>
            /// Each row holds an inclusive low and high code point, and its index selects the mask
            /// for word 0.
            /// </summary>
            static uint[,] aIndividual = new uint[,]{
                {0x20,0x7F},{0xA0,0xFF},{0x0100,0x017F},{0x0180,0x024F},{0x0250,0x02AF},
                {0x02B0,0x02FF},{0x0300,0x036F},{0x0370,0x03FF},{0x0400,0x04FF},{0x0530,0x058F},
                {0x0590,0x05FF},{0x0600,0x06FF},{0x0900,0x097F},{0x0980,0x09FF},{0x0A00,0x0A7F},
                {0x0A80,0x0AFF},{0x0B00,0x0B7F},{0x0B80,0x0BFF},{0x0C00,0x0C7F},{0x0C80,0x0CFF},
                {0x0D00,0x0D7F},{0x0E00,0x0E7F},{0x0E80,0x0EFF},{0x10A0,0x10FF},{0x1100,0x11FF},
                {0x1E00,0x1EFF},{0x1F00,0x1FFF},{0x2000,0x206F}
            };
            /// <summary>
            /// Rows for word 1, tested only after every aIndividual row has failed to match.
            /// </summary>
            static uint[,] aBlockElement = new uint[,]{
                 {0x2070,0x209F},{0x20A0,0x20CF},{0x20D0,0x20FF},{0x2100,0x214F},{0x2150,0x218F},
                 {0x2190,0x21FF},{0x2200,0x22FF},{0x2300,0x23FF},{0x2400,0x243F},{0x2440,0x245F},
                 {0x2460,0x24FF},{0x2500,0x257F},{0x2580,0x259F},{0x25A0,0x25FF},{0x2600,0x26FF},
                 {0x2700,0x27BF},{0x3000,0x303F},{0x3040,0x309F},{0x30A0,0x30FF},{0x3100,0x312F},
                 {0x31A0,0x31BF},{0x3130,0x318F},{0x3190,0x319F},{0x3200,0x32FF},{0x3300,0x33FF},
                 {0xAC00,0xD7AF},{0xD800,0xDBFF},{0xDC00,0xDFFF},{0x4E00,0x9FAF},{0x2E80,0x2EFF},
                 {0x2F00,0x2FDF},{0x2FF0,0x2FFF},{0x3400,0x4DBF},{0xE000,0xF8FF},{0xF900,0xFAFF},
                 {0xFB00,0xFB4F},{0xFB50,0xFDFF}
            };
            /// <summary>
            /// Rows for word 2, tested last; each row index selects a mask in
            /// maBlockElementBitMask.
            /// </summary>
            static uint[,] aSupplement = new uint[,]{
                {0xFE20,0xFE2F},{0xFE30,0xFE4F},{0xFE50,0xFE6F},{0xFE70,0xFEFF},{0xFF00,0xFFEF},
                {0xFFF0,0xFFFF},{0x0F00,0x0FFF},{0x0700,0x074F},{0x0780,0x07BF},{0x0D80,0x0DFF},
                {0x1000,0x109F},{0x1200,0x137F},{0x13A0,0x13FF},{0x1400,0x167F},{0x1680,0x169F},
                {0x16A0,0x16FF},{0x1780,0x17FF},{0x1800,0x18AF},{0x2800,0x28FF},{0xA000,0xA48F}
            };

            #endregion
        }
    }
}
