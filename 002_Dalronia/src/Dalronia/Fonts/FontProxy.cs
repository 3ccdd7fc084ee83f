/*
 * Wraps a parsed SfntFile as a Font. Both constructors store the file, parsing it from the stream
 * in the first case, and then call Initialize, which copies header metrics and names into the base
 * class's fields once. SubsetGlyphs forwards to the file's Subset and then re-reads only the
 * bounding box, full name and glyph count. Per-glyph queries, the encoding, saving and closing go
 * to the file on every call. Hints is built on first read and then cached.
 */
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Dalronia.Fonts {

    /// <summary>
    /// Font backed by a parsed SfntFile; most metrics are copied once in Initialize, while glyph
    /// widths, bounds, encoding and saving go straight to the file.
    /// </summary>
    internal class FontProxy : Font, IFontHolder {
        public FontProxy(Stream stream, FontSource source)
            : base(source) {
            fontFile = new SfntFile(stream);
            // Initialize reads every value it copies from fontFile, so it has to run after the
            // field is assigned.
            Initialize();
        }

        public FontProxy(SfntFile fontFile, FontSource source)
            : base(source) {
            this.fontFile = fontFile;
            Initialize();
        }

        /// <summary>
        /// Takes a one-time snapshot into the base-class fields. Later changes in the file reach
        /// this object only through the three fields that SubsetGlyphs refreshes.
        /// </summary>
        private void Initialize() {
            boundingBox = fontFile.Bounds;
            unitsPerEm = fontFile.UnitsPerEm;
            italicAngle = fontFile.ItalicAngle;
            weight = fontFile.WeightClass;

            size = fontFile.FontRevision;

            fullName = fontFile.FullName;
            familyName = fontFile.FontFamily;
            // The kind is a fixed tag and does not depend on anything in the file.
            kind = FontTableTag.FontProxy;
            charCount = fontFile.GlyphCount;

            selection = fontFile.Panose;
            underlinePosition = fontFile.UnderlinePosition;
            underlineThickness = fontFile.UnderlineThickness;

            copyright = fontFile.Copyright;
            version = fontFile.Version;

            charMap = fontFile.Hinting;
        }

        public override void Save(Stream stream, IFontInfo fontInfo) {
            fontFile.Save(stream, fontInfo);
        }


        /// <summary>
        /// Subsetting can change the file's bounds, full name and glyph count, so those three
        /// fields are read again. Every other field keeps the value Initialize copied.
        /// </summary>
        internal override void SubsetGlyphs(List<int> glyphs, IFontInfo fontInfo) {
            fontFile.Subset(glyphs, fontInfo);

            boundingBox = fontFile.Bounds;

            fullName = fontFile.FullName;
            charCount = fontFile.GlyphCount;
        }


        public override Rectangle GetBounds(int glyphIndex) {
            return fontFile.GetBounds(glyphIndex);
        }

        public override int Width(int glyphIndex) {
            return fontFile.GetAdvanceWidth(glyphIndex);
        }

        public override CodeMap GlyphNames {
            get { return fontFile.GetKerning(); }
        }




        public override Encoding Encoding {
            get { return fontFile.Encoding; }
        }

        public override FontMetrics2 Hints {
            get {
                // Built once and then reused. When the file supplies a Baselines array, it is
                // passed to the constructor along with this font. Otherwise only the font is
                // passed.
                if (metricsOverride == null) {
                    int[] values = fontFile.Baselines;

                    if (values != null)
                        metricsOverride = new MetricsOverride(values, this);
                    else
                        metricsOverride = new MetricsOverride(this);
                }

                return metricsOverride;
            }
        }


        public SfntFile Kind {
            get { return fontFile; }
        }

        internal override GlyphData GetGlyph(int glyphIndex) {
            return fontFile.GetGlyphData(glyphIndex);
        }

        [FontMetadata(FontEncodingKind.Family, 21)]
        public override string PostScriptName {
            get {
                return fontFile.FontSubfamily;
            }
        }

        [FontMetadata(FontEncodingKind.Family, 13)]
        public override int Ascent2 {
            get {
                return fontFile.Ascender;
            }
        }

        [FontMetadata(FontEncodingKind.Family, 14)]
        public override int Descent2 {
            get {
                return fontFile.Descender;
            }
        }

        /// <summary>
        /// Only the underlying file is closed. Any other member called afterwards still delegates
        /// to that closed file.
        /// </summary>
        public override void Close() {
            fontFile.Close();
        }

        private SfntFile fontFile;

        private MetricsOverride metricsOverride;
    }
}
