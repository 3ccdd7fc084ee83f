/*
 * Presents a parsed sfnt font file as a Font. Both constructors end in Initialize, which copies
 * the file's header values into the base class's fields. Glyph bounds, advance widths, glyph data,
 * saving and closing are forwarded to the file on every call. SubsetGlyphs changes the file in
 * place and then re-reads only the bounding box, full name and glyph count. Encoding and Hints are
 * built on first access and cached, so both reflect the file as it was at that moment.
 */
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal class DelegatingFont : Font, IFontHolder
    {
        Encoding encoding;
        SfntFile fontFile;
        MetricsOverride metrics;
        /// <summary>
        /// Parses the stream into a new SfntFile before Initialize reads any header value from it.
        /// </summary>
        public DelegatingFont(Stream stream, FontSource source) : base(source)
        {
            fontFile = new SfntFile(stream);
            Initialize();
        }
        /// <summary>
        /// Keeps a reference to the given file rather than parsing anew, so a later Subset or Close
        /// through this font changes that same object for every other holder of it.
        /// </summary>
        public DelegatingFont(SfntFile fontFile, FontSource source) : base(source)
        {
            this.fontFile = fontFile;
            Initialize();
        }
        /// <summary>
        /// Runs once per construction; the values set here stay as read unless SubsetGlyphs
        /// overwrites them.
        /// </summary>
        void Initialize()
        {
            boundingBox = fontFile.Bounds;
            unitsPerEm = fontFile.UnitsPerEm;
            italicAngle = fontFile.ItalicAngle;
            weight = fontFile.WeightClass;
            size = fontFile.FontRevision;
            fullName = fontFile.FullName;
            familyName = fontFile.FontFamily;
            kind = FontTableTag.TrueType;
            charCount = fontFile.GlyphCount;
            selection = fontFile.Panose;
            underlinePosition = fontFile.UnderlinePosition;
            underlineThickness = fontFile.UnderlineThickness;
            copyright = fontFile.Version;
            version = fontFile.Version;
            charMap = fontFile.Hinting;
        }
        public override void Save(Stream stream, IFontInfo info)
        {
            fontFile.Save(stream, info);
        }
        internal override void SubsetGlyphs(System.Collections.Generic.List<int> glyphs, IFontInfo info)
        {
            // Subsetting changes the file's glyph set, so the fields that depend on it are read
            // again; every other field set by Initialize keeps its earlier value.
            fontFile.Subset(glyphs, info);
            boundingBox = fontFile.Bounds;
            fullName = fontFile.FullName;
            charCount = fontFile.GlyphCount;
        }
        public override Rectangle GetBounds(int glyph)
        {
            return fontFile.GetBounds(glyph);
        }
        public override int Width(int glyph)
        {
            return fontFile.GetAdvanceWidth(glyph);
        }
        public override CodeMap GlyphNames
        {
            get { return fontFile.GetKerning(); }
        }
        public override Encoding Encoding
        {
            get
            {
                // A null result is not stored, so the file is asked again on the next access.
                if (encoding == null)
                {
                    // The file's encoding: its cmap maps a character to its glyph index (as FontProxy's).
                    encoding = fontFile.Encoding;
                }
                return encoding;
            }
        }
        public override FontMetrics2 Hints
        {
            get
            {
                // Built once: baseline values seed the metrics when the file supplies them,
                // otherwise the metrics are built from this font alone.
                if (metrics == null)
                {
                    int[] baselines = fontFile.Baselines;
                    if (baselines != null)
                    {
                        metrics = new MetricsOverride(baselines, this);
                    }
                    else
                    {
                        metrics = new MetricsOverride(this);
                    }
                }
                return metrics;
            }
        }
        public SfntFile Kind
        {
            // Returns the wrapped file itself, so callers can reach data this class does not
            // forward.
            get
            {
                return fontFile;
            }
        }
        internal override GlyphData GetGlyph(int glyph)
        {
            return fontFile.GetGlyphData(glyph);
        }
        [FontMetadata(FontEncodingKind.Family, 13)]
        public override int Ascent2
        {
            get
            {
                return fontFile.Ascender;
            }
        }
        [FontMetadata(FontEncodingKind.Family, 14)]
        public override int Descent2
        {
            get
            {
                return fontFile.Descender;
            }
        }
        [FontMetadata(FontEncodingKind.Family, 21)]
        public override string PostScriptName
        {
            get
            {
                return fontFile.FontSubfamily;
            }
        }
        public override void Close()
        {
            fontFile.Close();
        }
    }
}
