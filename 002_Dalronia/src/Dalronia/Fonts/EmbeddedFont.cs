/*
 * Wraps an SfntFile and the CffFontReader taken from its NameTable2 EncodingTable, and presents
 * the pair as a Font. Initialize fills the base-class metric fields from the CFF reader first.
 * When a CFF value equals a fixed default (0, 1000, 400, 100.0 or an empty string), it takes the
 * sfnt file's value instead. Glyph data, bounds and charstring subroutines come from the CFF
 * reader, while ascender, descender, saving and subsetting go to the sfnt file. SubsetGlyphs
 * changes the file in place and then takes a fresh reader from it, so the same EmbeddedFont object
 * stays usable afterwards.
 */
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System.IO;

namespace Dalronia.Fonts
{
    internal class EmbeddedFont : Font, IFontHolder, IGlyphTable, IGlyphMetrics
    {
        /// <summary>
        /// Source of every sfnt-level value and of the table that supplies cffReader; set only by
        /// the constructors.
        /// </summary>
        private SfntFile fontFile;
        /// <summary>
        /// Replaced in SubsetGlyphs, so code holding the value returned by Glyphs from before a
        /// subset keeps the earlier reader.
        /// </summary>
        private CffFontReader cffReader;
        /// <summary>
        /// Built on the first read of Hints and reused after that.
        /// </summary>
        private MetricsOverride metricsOverride;
        /// <summary>
        /// The sfnt file's encoding, with the CFF encoding installed as its override during
        /// Initialize.
        /// </summary>
        private CompositeEncoding encoding;

        public EmbeddedFont(Stream stream, FontSource source) : base(source)
        {
            fontFile = new SfntFile(stream);
            // Initialize reads from fontFile, so the file must be assigned before this call.
            Initialize();
        }

        public EmbeddedFont(SfntFile file, FontSource source) : base(source)
        {
            fontFile = file;
            Initialize();
        }

        private void Initialize()
        {
            // NameTable2 must resolve to an EncodingTable: with any other table the as-cast gives
            // null, and reading Map on the next line throws.
            EncodingTable encodingTable = fontFile.GetTable(GlyphOperator.NameTable2) as EncodingTable;
            cffReader = encodingTable.Map;
            boundingBox = cffReader.BoundsRectangle;
            // A zero-width CFF box counts as unset, so the sfnt file's Bounds is used in its
            // place.
            if (boundingBox.Width == 0)
            {
                boundingBox = fontFile.Bounds;
            }

            unitsPerEm = cffReader.UnitsPerEm;
            // 1000 counts as the CFF default: a CFF value of 1000 is replaced by the sfnt
            // UnitsPerEm, so a font whose sfnt header says 2048 reports 2048.
            if (unitsPerEm == 1000)
            {
                unitsPerEm = fontFile.UnitsPerEm;
            }

            italicAngle = cffReader.FontScale;
            if (italicAngle == 0)
            {
                italicAngle = fontFile.ItalicAngle;
            }

            weight = cffReader.WeightNumber;
            // 400 counts as the CFF default weight and is replaced by the sfnt WeightClass, even
            // when the sfnt value is also 400.
            if (weight == 400)
            {
                weight = fontFile.WeightClass;
            }

            size = cffReader.ScaleRatio;
            if (size == 100.0)
            {
                size = fontFile.FontRevision;
            }

            fullName = cffReader.FullNameText;
            familyName = cffReader.FontFamily;
            // Each name falls back on its own, so a CFF family name can be paired with an sfnt
            // full name.
            if (fullName == "")
            {
                fullName = fontFile.FullName;
            }

            if (familyName == "")
            {
                familyName = fontFile.FontFamily;
            }

            kind = FontTableTag.Embedded;
            charCount = cffReader.GlyphCount;
            selection = fontFile.Panose;
            underlinePosition = cffReader.UnderlinePosition;
            underlineThickness = cffReader.UnderlineThickness;
            // Position and thickness are replaced together when the position is 0, so both always
            // come from the same source.
            if (underlinePosition == 0)
            {
                underlinePosition = fontFile.UnderlinePosition;
                underlineThickness = fontFile.UnderlineThickness;
            }

            // "<Not Specified>" is the CFF reader's marker for an absent string.
            if (cffReader.Copyright != "<Not Specified>")
            {
                copyright = cffReader.Copyright;
            }
            else
            {
                version = fontFile.Version;
            }

            if (cffReader.Version != "<Not Specified>")
            {
                // The CFF version gets a "Version " prefix; the sfnt Version is used as it is.
                version = "Version " + cffReader.Version;
            }
            else
            {
                version = fontFile.Version;
            }

            encoding = fontFile.Encoding;
            // Layers the CFF encoding onto the sfnt encoding as its override, so Encoding returns
            // the combined result.
            encoding.SetOverrideEncoding(cffReader.Encoding);
            charMap = fontFile.Hinting;
        }

        public override void Save(Stream stream, IFontInfo fontInfo)
        {
            fontFile.Save(stream, fontInfo);
        }

        internal override void SubsetGlyphs(System.Collections.Generic.List<int> glyphIds, IFontInfo fontInfo)
        {
            // The bounds, full name and glyph count below come straight from the subsetted sfnt
            // file, without the CFF-first fallbacks used in Initialize.
            fontFile.Subset(glyphIds, fontInfo);
            cffReader = (fontFile.GetTable(GlyphOperator.NameTable2) as EncodingTable).Map;
            boundingBox = fontFile.Bounds;
            fullName = fontFile.FullName;
            charCount = fontFile.GlyphCount;
        }

        public override System.Drawing.Rectangle GetBounds(int glyph)
        {
            return cffReader.GetGlyphBounds(glyph);
        }

        public override int Width(int glyph)
        {
            int advance = fontFile.GetAdvanceWidth(glyph);
            // An sfnt advance of 0 counts as missing, and the CFF charstring advance is used
            // instead.
            return advance == 0 ? cffReader.GetGlyphAdvance(glyph) : advance;
        }

        public override CodeMap GlyphNames
        {
            get { return fontFile.GetKerning(); }
        }

        public override Encoding Encoding
        {
            get { return encoding; }
        }

        public override FontMetrics2 Hints
        {
            get
            {
                if (metricsOverride == null)
                {
                    int[] baselines = fontFile.Baselines;
                    // With baseline data in the file, MetricsOverride is built from it; with null
                    // it uses only this font.
                    metricsOverride = baselines != null ? new MetricsOverride(baselines, this) : new MetricsOverride(this);
                }

                return metricsOverride;
            }
        }

        public CharStringDecoder GetLocalSubr(int index, int fontDictIndex, CharStringDecoder parent)
        {
            return cffReader.GetLocalSubr(index, fontDictIndex, parent);
        }

        public CharStringDecoder GetLocalSubr(int index)
        {
            return cffReader.GetLocalSubr(index);
        }

        public CharStringDecoder GetGlobalSubr(int index, CharStringDecoder parent)
        {
            return cffReader.GetGlobalSubr(index, parent);
        }

        public CharStringDecoder GetCharStringByCode(int code)
        {
            return cffReader.GetCharStringByCode(code);
        }

        public CharStringDecoder GetGlobalSubr(int index)
        {
            return cffReader.GetGlobalSubr(index);
        }

        public SfntFile Kind
        {
            get { return fontFile; }
        }

        internal override GlyphData GetGlyph(int glyph)
        {
            return cffReader.GetGlyphInfo(glyph);
        }

        [FontMetadata(FontEncodingKind.Family, 13)]
        public override int Ascent2
        {
            get { return fontFile.Ascender; }
        }

        [FontMetadata(FontEncodingKind.Family, 14)]
        public override int Descent2
        {
            get { return fontFile.Descender; }
        }

        [FontMetadata(FontEncodingKind.Family, 21)]
        public override string PostScriptName
        {
            get { return fontFile.FontSubfamily; }
        }

        public double Descent
        {
            get { return cffReader.StdVw; }
        }

        public double Ascent
        {
            get { return cffReader.StdHw; }
        }

        public CffFontReader Glyphs
        {
            get { return cffReader; }
        }

        public override void Close()
        {
            // Closes both readers; the font must not be used for glyph or metric lookups after
            // this.
            fontFile.Close();
            cffReader.Close();
        }
    }
}
