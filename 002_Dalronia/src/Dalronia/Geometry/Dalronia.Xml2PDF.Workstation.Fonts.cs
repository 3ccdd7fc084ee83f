/*
 * Describes the fourteen PDF standard Type 1 faces, which are referenced by name and have no font
 * program, starting from a FontNameId. The Type1StandardFont constructor sets shared defaults,
 * then the per-face names, style flags and bounding box, plus vertical metrics for Times, Symbol
 * and ZapfDingbats. InitializeMetrics then applies the family-wide values. Per-code widths, glyph
 * boxes, character codes and kerning pairs are looked up in static arrays indexed by (int)fontId,
 * so every one of these arrays lists the faces in the same order: four Times, four Helvetica, four
 * Courier, then Symbol and ZapfDingbats. The encoding, the hints and the kerning code map are
 * built on first use and then reused.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
namespace Dalronia.Fonts
{
    /// <summary>
    /// PDF Standard type 1 font.
    /// </summary>
    public class Type1StandardFont : Font
    {
        /// <summary>
        /// These constants are the case labels of the switch in InitializeMetrics, so familyName
        /// must be set to exactly one of them for the family-wide metrics to apply; note the
        /// ZapfDingbats family name differs from its full name.
        /// </summary>
        private const string CourierFamily = "Courier";
        private const string HelveticaFamily = "Helvetica";
        private const string SymbolFamily = "Symbol";
        private const string TimesFamily = "Times";
        private const string ZapfDingbatsFamily = "ITC Zapf Dingbats";

        /// <summary>
        /// Index into every static table below (widths, boxes, codes, kerning names), and the only
        /// state Clone needs to rebuild the font.
        /// </summary>
        private FontNameId fontId;
        private int ascender;
        private int descender;
        private int xHeight;
        private int capHeight;
        /// <summary>
        /// Built on first read of Hints and then kept for the life of this instance.
        /// </summary>
        private MetricsOverride metrics;
        private StandardFontEncoding encoding;
        /// <summary>
        /// Set by the constructor's switch and read afterwards by InitializeMetrics, which derives
        /// weight and the italic sub/superscript offsets from these flags.
        /// </summary>
        private bool italic;
        private bool bold;

        internal Type1StandardFont(FontNameId fontId) : base(null)
        {
            this.fontId = fontId;

            // These are shared defaults; the switch below replaces charCount for Symbol and
            // ZapfDingbats, and InitializeMetrics replaces weight for every face and the underline
            // values for Courier.
            kind = FontTableTag.Named;
            unitsPerEm = 1000;
            underlinePosition = -100;
            underlineThickness = 50;
            weight = 400;
            italicAngle = 0;
            size = 100;
            charCount = 0x013B;
            selection = new FontEmbeddingPermissions(true, true);
            collectionIndex = 150;
            generic = new FontMatchWeights();

            // There is no default branch, so any other id keeps only the shared defaults above and
            // matches no family in InitializeMetrics. Helvetica and Courier cases leave xHeight,
            // capHeight, ascender and descender at zero here because InitializeMetrics sets them
            // for the whole family.
            switch (fontId)
            {
                case FontNameId.Courier:
                    fullName = CourierFamily;
                    boundingBox = new System.Drawing.Rectangle(-23, -250, 738, 1055);
                    familyName = CourierFamily;
                    break;
                case FontNameId.CourierBold:
                    fullName = "Courier-Bold";
                    bold = true;
                    boundingBox = new System.Drawing.Rectangle(-113, -250, 862, 1051);
                    familyName = CourierFamily;
                    break;
                case FontNameId.CourierBoldOblique:
                    fullName = "Courier-BoldOblique";
                    bold = true;
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-57, -250, 926, 1051);
                    familyName = CourierFamily;
                    // Oblique Courier and Helvetica faces add italic match weights but keep
                    // italicAngle 0; only the italic Times faces set an angle, -12.
                    generic.Add(FontCharset.Italic2, 50);
                    generic.Add(FontCharset.Serif, 30);
                    break;
                case FontNameId.CourierOblique:
                    fullName = "Courier-Oblique";
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-27, -250, 876, 1051);
                    familyName = CourierFamily;
                    generic.Add(FontCharset.Italic2, 50);
                    generic.Add(FontCharset.Serif, 30);
                    break;
                case FontNameId.Helvetica:
                    fullName = HelveticaFamily;
                    boundingBox = new System.Drawing.Rectangle(-166, -225, 1166, 1156);
                    familyName = HelveticaFamily;
                    generic.Add(FontCharset.Width2);
                    break;
                case FontNameId.HelveticaBold:
                    fullName = "Helvetica-Bold";
                    bold = true;
                    boundingBox = new System.Drawing.Rectangle(-170, -228, 1173, 1190);
                    familyName = HelveticaFamily;
                    generic.Add(FontCharset.Width2);
                    break;
                case FontNameId.HelveticaBoldOblique:
                    fullName = "Helvetica-BoldOblique";
                    bold = true;
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-174, -228, 1288, 1190);
                    familyName = HelveticaFamily;
                    generic.Add(FontCharset.Width2);
                    generic.Add(FontCharset.Serif, 50);
                    generic.Add(FontCharset.Italic2, 50);
                    break;
                case FontNameId.HelveticaOblique:
                    fullName = "Helvetica-Oblique";
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-170, -225, 1286, 1156);
                    familyName = HelveticaFamily;
                    generic.Add(FontCharset.Width2);
                    generic.Add(FontCharset.Serif, 50);
                    generic.Add(FontCharset.Italic2, 50);
                    break;
                case FontNameId.Symbol:
                    fullName = SymbolFamily;
                    boundingBox = new System.Drawing.Rectangle(-180, -293, 1270, 1303);
                    // Symbol and ZapfDingbats set their own vertical metrics here because
                    // InitializeMetrics does not change them for these families.
                    xHeight = 0x01F4;
                    capHeight = 700;
                    ascender = 0x03F2;
                    descender = -293;
                    familyName = SymbolFamily;
                    charCount = 0x00BF;
                    break;
                // Every Times face gets its own x-height and cap height, but all four share
                // ascender 683 and descender -217.
                case FontNameId.TimesBold:
                    fullName = "Times-Bold";
                    bold = true;
                    boundingBox = new System.Drawing.Rectangle(-168, -218, 1168, 1153);
                    xHeight = 461;
                    capHeight = 676;
                    ascender = 683;
                    descender = -217;
                    familyName = TimesFamily;
                    generic.Add(FontCharset.Weight);
                    break;
                case FontNameId.TimesBoldItalic:
                    fullName = "Times-BoldItalic";
                    bold = true;
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-200, -218, 1196, 1139);
                    xHeight = 462;
                    capHeight = 669;
                    ascender = 683;
                    descender = -217;
                    familyName = TimesFamily;
                    italicAngle = -12;
                    generic.Add(FontCharset.Weight);
                    generic.Add(FontCharset.Italic2);
                    generic.Add(FontCharset.Serif, 30);
                    break;
                case FontNameId.TimesItalic:
                    fullName = "Times-Italic";
                    italic = true;
                    boundingBox = new System.Drawing.Rectangle(-169, -217, 1179, 1100);
                    xHeight = 441;
                    capHeight = 653;
                    ascender = 683;
                    descender = -217;
                    familyName = TimesFamily;
                    italicAngle = -12;
                    generic.Add(FontCharset.Weight);
                    generic.Add(FontCharset.Italic2);
                    generic.Add(FontCharset.Serif, 30);
                    break;
                case FontNameId.TimesRoman:
                    fullName = "Times-Roman";
                    boundingBox = new System.Drawing.Rectangle(-168, -218, 1168, 1116);
                    xHeight = 450;
                    capHeight = 662;
                    ascender = 683;
                    descender = -217;
                    familyName = TimesFamily;
                    generic.Add(FontCharset.Weight);
                    break;
                case FontNameId.ZapfDingbats:
                    fullName = "ZapfDingbats";
                    boundingBox = new System.Drawing.Rectangle(-1, -143, 982, 963);
                    xHeight = 450;
                    capHeight = 700;
                    ascender = 820;
                    descender = -143;
                    familyName = ZapfDingbatsFamily;
                    charCount = 0x00CB;
                    break;
            }

            // Must run after the switch: it reads bold, italic and familyName, and for Helvetica
            // and Courier it overwrites the metrics the switch left at zero.
            InitializeMetrics();
        }

        internal FontNameId FontKind
        {
            get { return fontId; }
        }

        private void InitializeMetrics()
        {
            // Recomputed from the flag, so the 400 set earlier only survives for faces that are
            // not bold; for example, Courier-Bold ends with 700.
            weight = bold ? 700 : 400;
            // Times, Symbol and ZapfDingbats keep the vertical metrics set per face in the
            // constructor; Helvetica and Courier get one set of values for the whole family.
            switch (familyName)
            {
                case TimesFamily:
                case SymbolFamily:
                case ZapfDingbatsFamily:
                    charMap.SubscriptYOffset = 0x008f;
                    charMap.SuperscriptYOffset = 0x01c5;
                    // Italic faces shift subscripts and superscripts sideways to follow the slant;
                    // upright faces do not set the X offsets here.
                    if (italic)
                    {
                        charMap.SubscriptXOffset = 22;
                        charMap.SuperscriptXOffset = 37;
                    }
                    break;
                case HelveticaFamily:
                    xHeight = 523;
                    capHeight = 718;
                    ascender = 718;
                    descender = -207;
                    charMap.SubscriptYOffset = 0x008a;
                    charMap.SuperscriptYOffset = 0x01dd;
                    if (italic)
                    {
                        charMap.SubscriptXOffset = 15;
                        charMap.SuperscriptXOffset = 44;
                    }
                    break;
                case CourierFamily:
                    // Every Courier face is marked monospace, which matches the single width table
                    // all four share in StandardFontWidths.
                    generic.Add(FontCharset.Monospace);
                    underlinePosition = -224;
                    underlineThickness = 52;
                    xHeight = 426;
                    capHeight = 562;
                    ascender = 629;
                    descender = -157;
                    charMap.SubscriptYOffset = 0x008b;
                    charMap.SuperscriptYOffset = 0x01a6;
                    // Of the Courier faces, only the bold ones differ here, with an x-height of
                    // 439 instead of 426.
                    if (bold)
                        xHeight = 439;
                    if (italic)
                    {
                        charMap.SubscriptXOffset = 15;
                        charMap.SuperscriptXOffset = 39;
                    }
                    break;
            }
            // These run for every family, after the switch, so all faces get the same
            // sub/superscript sizes.
            charMap.SubscriptXSize = charMap.SuperscriptXSize = 700;
            charMap.SubscriptYSize = charMap.SuperscriptYSize = 650;
        }

        internal static Dalronia.Fonts.Callbacks.FontKey CreateWrapper(FontNameId fontId, Dalronia.Fonts.Callbacks.FaceOptions options)
        {
            // Each call builds a new font instance; the key copies the font's name, style, size,
            // weight and generic weights and carries the font already created, with no source
            // stream.
            Type1StandardFont standardFont = new Type1StandardFont(fontId);
            return new Dalronia.Fonts.Callbacks.FontKey(options)
            {
                name = standardFont.FullName,
                style = standardFont.Style,
                size = standardFont.Size,
                weight = standardFont.Weight,
                source = null,
                loaded = true,
                font = standardFont,
                sourceKind = 2,
                generic = standardFont.Generic,
                embeddingAllowed = standardFont.IsItalic,
                noSubsetting = standardFont.IsBold,
            };
        }

        /// <summary>
        /// Nothing to release: the font holds no stream, because all of its data comes from static
        /// tables and embedded resources.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// A standard font is named in the PDF, never embedded: there is no font program to save.
        /// </summary>
        public override void Save(System.IO.Stream stream, IFontInfo info)
        {
            throw new System.NotSupportedException("The standard Type1 font " + fullName + " has no font program to save.");
        }

        /// <summary>
        /// The glyph of a code with its metrics (bounds and advance); the outlines of the standard
        /// fonts are not part of the program.
        /// </summary>
        internal override GlyphData GetGlyph(int glyph)
        {
            // Codes outside the tables give empty bounds and width 0, so a call with code -1
            // returns an empty glyph rather than throwing.
            GlyphData data = new GlyphData(GetBounds(glyph));
            data.SetWidth(Width(glyph));
            return data;
        }

        /// <summary>
        /// Empty, because there is no font program whose glyphs could be cut down.
        /// </summary>
        internal override void SubsetGlyphs(System.Collections.Generic.List<int> glyphs, IFontInfo info)
        {
        }

        public override Encoding Encoding
        {
            get
            {
                // Created once per font instance; StandardFontEncoding picks its code table by
                // fontId, so two fonts of one face build separate but identical encodings.
                if (encoding == null)
                {
                    encoding = new StandardFontEncoding(fontId);
                }
                return encoding;
            }
        }

        public override CodeMap GlyphNames
        {
            // Kerning pairs come from StandardCodeMaps, which caches one map per face, so all
            // instances of a face share the same map object.
            get { return StandardCodeMaps.GetCodeMap(fontId); }
        }

        public override FontMetrics2 Hints
        {
            get
            {
                if (metrics == null)
                {
                    metrics = new MetricsOverride(this);
                }
                return metrics;
            }
        }

        /// <summary>
        /// For Helvetica and Courier this is the family value from InitializeMetrics; for the other
        /// families it is the per-face value from the constructor.
        /// </summary>
        public override int Ascent2
        {
            get { return ascender; }
        }

        public override int Descent2
        {
            get { return descender; }
        }

        public override int Width(int code)
        {
            // Delegates to the static width table; codes outside the table give 0.
            return StandardFontWidths.GetWidth(fontId, code);
        }

        public override System.Drawing.Rectangle GetBounds(int code)
        {
            // Returns Rectangle.Empty for codes that have no box.
            return StandardFontBounds.GetBounds(fontId, code);
        }

        public override int CapHeight
        {
            get { return capHeight; }
        }

        public override int XHeight
        {
            get { return xHeight; }
        }

        public override Font Clone()
        {
            // Builds a fresh font from the id alone, so all metrics are recomputed and the cached
            // encoding and hints are not carried over.
            return new Type1StandardFont(this.fontId);
        }
    }

    /// <summary>
    /// The encoding of a standard font: the one-byte codes its metrics are indexed by and the PDF
    /// strings are written in (WinAnsiEncoding for the Times, Helvetica and Courier faces, the
    /// built-in encodings of Symbol and ZapfDingbats), with the Unicode value of each
    /// (Drawing.Documents.PDF.FontTables) and the glyph names of the Adobe glyph list.
    /// </summary>
    internal class StandardFontEncoding : Encoding
    {
        /// <summary>
        /// The twelve text faces share one code table; Symbol at index 12 and ZapfDingbats at index
        /// 13 have their own. Positions must match the FontNameId order used by the other tables.
        /// </summary>
        private static readonly ushort[][] codeTables = new ushort[][] {
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes, Dalronia.Drawing.Documents.PDF.FontTables.StandardCodes,
            Dalronia.Drawing.Documents.PDF.FontTables.SymbolCodes, Dalronia.Drawing.Documents.PDF.FontTables.DingbatsCodes };

        /// <summary>
        /// Indexed by one-byte code; each entry holds the Unicode value, with 0 marking a code that
        /// has no character.
        /// </summary>
        private readonly ushort[] codes;
        private System.Collections.Generic.Dictionary<int, int> codeByUnicode;

        public StandardFontEncoding(FontNameId fontId)
        {
            // The id is used directly as an array index, so an id outside the fourteen entries
            // throws IndexOutOfRangeException here.
            this.codes = codeTables[(int)fontId];
        }

        public override string GetName(int code)
        {
            // A code with no character, either because its entry is 0 or because it is out of
            // range, is named .notdef.
            int unicode = GetUnicodeByCode(code);
            return (unicode == 0) ? ".notdef" : AdobeGlyphList.GetName(unicode);
        }

        public override int GetCodeByName(string name)
        {
            // A name goes to Unicode, then to a code. A name that is unknown (Unicode 0 or below)
            // or whose character this encoding lacks gives 0.
            int unicode = AdobeGlyphList.GetUnicode(name);
            return (unicode <= 0) ? 0 : GetCodeByUnicode(unicode);
        }

        /// <summary>
        /// Unknown characters give code 0; where two codes carry one character, the lower is used.
        /// </summary>
        public override int GetCodeByUnicode(int unicode)
        {
            // The reverse map is built on the first lookup and then kept. The loop runs from the
            // highest code down, so lower codes overwrite higher ones. For example, if codes 40
            // and 200 hold the same character, 200 is stored first and 40 replaces it. Code 0 is
            // never stored, so a result of 0 always means not found.
            if (codeByUnicode == null)
            {
                System.Collections.Generic.Dictionary<int, int> map = new System.Collections.Generic.Dictionary<int, int>();
                for (int code = codes.Length - 1; code > 0; code--)
                {
                    if (codes[code] != 0)
                    {
                        map[codes[code]] = code;
                    }
                }
                codeByUnicode = map;
            }
            int result;
            return codeByUnicode.TryGetValue(unicode, out result) ? result : 0;
        }

        public override int GetUnicodeByCode(int code)
        {
            // Negative or too-large codes map to 0, the same value used for unassigned codes.
            return (code >= 0 && code < codes.Length) ? codes[code] : 0;
        }

        public override int CharacterCount
        {
            // This is the length of the code table, which is independent of the charCount the font
            // itself sets.
            get { return codes.Length; }
        }
    }

    /// <summary>
    /// The advance widths of the standard fonts by code, in units of 1000 per em (the oblique
    /// faces have the widths of their upright ones).
    /// </summary>
    internal static class StandardFontWidths
    {
        /// <summary>
        /// Oblique Helvetica reuses the upright Helvetica tables, and all four Courier faces share
        /// one table, so the fourteen entries hold only ten distinct arrays.
        /// </summary>
        private static readonly short[][] widthTables = new short[][] {
            Dalronia.Drawing.Documents.PDF.FontTables.TimesRomanWidths, Dalronia.Drawing.Documents.PDF.FontTables.TimesBoldWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.TimesItalicWidths, Dalronia.Drawing.Documents.PDF.FontTables.TimesBoldItalicWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.HelveticaWidths, Dalronia.Drawing.Documents.PDF.FontTables.HelveticaBoldWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.HelveticaWidths, Dalronia.Drawing.Documents.PDF.FontTables.HelveticaBoldWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.CourierWidths, Dalronia.Drawing.Documents.PDF.FontTables.CourierWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.CourierWidths, Dalronia.Drawing.Documents.PDF.FontTables.CourierWidths,
            Dalronia.Drawing.Documents.PDF.FontTables.SymbolWidths, Dalronia.Drawing.Documents.PDF.FontTables.DingbatsWidths };

        public static int GetWidth(FontNameId fontId, int code)
        {
            short[] widths = widthTables[(int)fontId];
            // Out-of-range codes give width 0 rather than throwing.
            return (code >= 0 && code < widths.Length) ? widths[code] : 0;
        }
    }

    /// <summary>
    /// The glyph boxes of the standard fonts by code: x and y are the left and bottom edges.
    /// </summary>
    internal static class StandardFontBounds
    {
        /// <summary>
        /// Unlike the widths, every face, including the oblique ones, has its own box table.
        /// Entries may be null for codes with no glyph.
        /// </summary>
        private static readonly Dalronia.Drawing.Documents.PDF.FontTables.BoundingBox[][] boxTables = new Dalronia.Drawing.Documents.PDF.FontTables.BoundingBox[][] {
            Dalronia.Drawing.Documents.PDF.FontTables.TimesRomanBoxes, Dalronia.Drawing.Documents.PDF.FontTables.TimesBoldBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.TimesItalicBoxes, Dalronia.Drawing.Documents.PDF.FontTables.TimesBoldItalicBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.HelveticaBoxes, Dalronia.Drawing.Documents.PDF.FontTables.HelveticaBoldBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.HelveticaObliqueBoxes, Dalronia.Drawing.Documents.PDF.FontTables.HelveticaBoldObliqueBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.CourierBoxes, Dalronia.Drawing.Documents.PDF.FontTables.CourierBoldBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.CourierObliqueBoxes, Dalronia.Drawing.Documents.PDF.FontTables.CourierBoldObliqueBoxes,
            Dalronia.Drawing.Documents.PDF.FontTables.SymbolBoxes, Dalronia.Drawing.Documents.PDF.FontTables.DingbatsBoxes };

        public static System.Drawing.Rectangle GetBounds(FontNameId fontId, int code)
        {
            Dalronia.Drawing.Documents.PDF.FontTables.BoundingBox[] boxes = boxTables[(int)fontId];
            // A negative code, a code past the end, or a null entry all give Rectangle.Empty.
            if (code < 0 || code >= boxes.Length || boxes[code] == null)
            {
                return System.Drawing.Rectangle.Empty;
            }
            Dalronia.Drawing.Documents.PDF.FontTables.BoundingBox box = boxes[code];
            // Edges become a Rectangle whose y is the bottom edge. For example, Left 10, Bottom
            // -5, Right 510 and Top 700 give (10, -5, 500, 705).
            return new System.Drawing.Rectangle(box.Left, box.Bottom, box.Right - box.Left, box.Top - box.Bottom);
        }
    }

    /// <summary>
    /// The kerning pairs of the standard fonts (first code, second code, value in units of 1000 per
    /// em), read once per font from the assembly's "KerningData" resource as the PDF layer's
    /// standard fonts read them (an entry per font named by its base font name plus "KerningData",
    /// 4 big-endian bytes a pair). Without that resource a font has no pairs.
    /// </summary>
    internal static class StandardCodeMaps
    {
        /// <summary>
        /// Indexed by (int)fontId, in the same face order as the other tables. Each name plus
        /// "KerningData" is the resource key, for example "Helvetica-BoldKerningData".
        /// </summary>
        private static readonly string[] fontNames = new string[] {
            "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
            "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique",
            "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique",
            "Symbol", "ZapfDingbats" };

        /// <summary>
        /// One cached map per face, null until that face is first requested.
        /// </summary>
        private static readonly CodeMap[] maps = new CodeMap[fontNames.Length];

        public static CodeMap GetCodeMap(FontNameId fontId)
        {
            // The lock makes concurrent first requests load a face only once. Load never returns
            // null, so a face without data caches an empty map and is not retried.
            lock (maps)
            {
                if (maps[(int)fontId] == null)
                {
                    maps[(int)fontId] = Load(fontNames[(int)fontId] + "KerningData");
                }
                return maps[(int)fontId];
            }
        }

        private static CodeMap Load(string key)
        {
            CodeMap map = new CodeMap();
            System.Reflection.Assembly assembly = typeof(StandardCodeMaps).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                // Only the first manifest resource whose name ends in KerningData is opened; the
                // break after the using block stops the scan even when the key is not found in it.
                if (!name.EndsWith("KerningData"))
                {
                    continue;
                }
                using (System.IO.Stream stream = assembly.GetManifestResourceStream(name))
                using (System.Resources.ResourceReader reader = new System.Resources.ResourceReader(stream))
                {
                    System.Collections.IDictionaryEnumerator entries = reader.GetEnumerator();
                    while (entries.MoveNext())
                    {
                        // Entries whose key differs, or whose value is not a byte array, are
                        // skipped.
                        byte[] data = (entries.Key as string) == key ? entries.Value as byte[] : null;
                        if (data == null)
                        {
                            continue;
                        }
                        // Only whole 4-byte groups are read, so trailing bytes are ignored. The
                        // value bytes form a signed 16-bit number: bytes 0x41 0x56 0xFF 0xB0 give
                        // first code 0x41, second code 0x56 and value -80.
                        for (int i = 0; i + 3 < data.Length; i += 4)
                        {
                            map.Add(data[i], data[i + 1], (short)((data[i + 2] << 8) | data[i + 3]), 1);
                        }
                        // Returns as soon as the matching entry has been read; the rest of the
                        // resource is not examined.
                        return map;
                    }
                }
                break;
            }
            // Reached when no resource matches or the key is absent, leaving the map empty.
            return map;
        }
    }
}
