using IFontInfo = Dalronia.Fonts.IFontStamp;
namespace Dalronia.Geometry
{
    /// <summary>
    /// Implementation of the <see cref="System.Xml.IXmlLineInfo"/> for testing purposes.
    /// </summary>
    internal class NullXmlLineInfo : System.Xml.IXmlLineInfo
    {
        /// <summary>
        /// Test variable for the <see cref="LineNumber"/>.
        /// </summary>
        private int lineNumber;

        /// <summary>
        /// Test variable for the <see cref="LinePosition"/>.
        /// </summary>
        private int linePosition;

        /// <summary>
        /// Gets a value indicating whether the class can return line information.
        /// </summary>
        /// <returns><c>true</c> if <see cref="LineNumber"/>
        /// and <see cref="LinePosition"/> can be provided; otherwise, <c>false</c>.</returns>
        public bool HasLineInfo()
        {
            // Always reports no line information, even though both properties still yield counting
            // values when read.
            return false;
        }

        /// <summary>
        /// Gets a value indicating the line number.
        /// </summary>
        /// <returns>The line number or 0 if the <see cref="T:System.Xml.IXmlLineInfo"/> 
        /// does not provide line information.</returns>
        public int LineNumber
        {
            get
            {
                // Every read starts a new line and resets the column. Reading LineNumber three
                // times yields 1, 2, 3, and a LinePosition read after that yields 1.
                lineNumber++;
                linePosition = 0;
                return lineNumber;
            }
        }

        /// <summary>
        /// Gets a value indicating the line position.
        /// </summary>
        /// <returns>The line position or 0 if the <see cref="T:System.Xml.IXmlLineInfo"/> 
        /// does not provide line information.</returns>
        public int LinePosition
        {
            get
            {
                // Each read advances the column on the current line. Two reads after a LineNumber
                // read give 1, then 2.
                linePosition++;
                return linePosition;
            }
        }
    }
}
namespace Dalronia.Publisher
{
    /// <summary>
    /// Contains element and attribute names.
    /// </summary>
    internal class MarkupNames
    {
        #region xml element names
        /// <summary>
        /// Represents text elements.
        /// </summary>
        public const string PcDataName = "#PCDATA";

        /// <summary>
        /// Represents a document element.
        /// </summary>
        public const string Document = "document";

        /// <summary>
        /// Represents a resources element.
        /// </summary>
        public const string Resources = "resources";

        /// <summary>
        /// Represents a pages element.
        /// </summary>
        public const string PagesName = "pages";

        /// <summary>
        /// Represents a page element.
        /// </summary>
        public const string PageName = "page";

        /// <summary>
        /// Represents a label element.
        /// </summary>
        public const string Label = "label";

        /// <summary>
        /// Represents a bbox element.
        /// </summary>
        public const string BBoxName = "bbox";

        /// <summary>
        /// Represents a layer element.
        /// </summary>
        public const string LayerName = "layer";

        /// <summary>
        /// Represents a layers element.
        /// </summary>
        public const string LayersName = "layers";

        /// <summary>
        /// Represents element attribute 'z-index'.
        /// </summary>
        public const string ZIndexName = "z-index";

        /// <summary>
        /// Represents element attribute 'clip-region'.
        /// </summary>
        public const string ClipRegionName = "clip-region";

        /// <summary>
        /// Represents element attribute 'transform'.
        /// </summary>
        public const string Transform = "transform";

        /// <summary>
        /// Represents element attribute 'ocg'.
        /// </summary>
        public const string OcgName = "ocg";

        /// <summary>
        /// Represents a fill element.
        /// </summary>
        public const string Fill = "fill";

        /// <summary>
        /// Represents element attribute 'fill-opacity'.
        /// </summary>
        public const string FillOpacityName = "fill-opacity";

        /// <summary>
        /// Represents a stroke element.
        /// </summary>
        public const string StrokeName = "stroke";

        /// <summary>
        /// Represents element attribute 'stroke-opacity'.
        /// </summary>
        public const string StrokeOpacityName = "stroke-opacity";

        /// <summary>
        /// Represents element attribute 'stroke-line-width'.
        /// </summary>
        public const string StrokeLineWidthName = "stroke-line-width";

        /// <summary>
        /// Represents element attribute 'stroke-line-join'.
        /// </summary>
        public const string StrokeLineJoinName = "stroke-line-join";

        /// <summary>
        /// Represents element attribute 'stroke-dash-array'.
        /// </summary>
        public const string StrokeDashArrayName = "stroke-dash-array";

        /// <summary>
        /// Represents element attribute 'stroke-dash-offset'.
        /// </summary>
        public const string StrokeDashOffsetName = "stroke-dash-offset";

        /// <summary>
        /// Represents element attribute 'stroke-cap-style'.
        /// </summary>
        public const string StrokeCapStyleName = "stroke-cap-style";

        /// <summary>
        /// Represents element attribute 'stroke-miter-limit'.
        /// </summary>
        public const string StrokeMiterLimitName = "stroke-miter-limit";

        /// <summary>
        /// Represents a group element.
        /// </summary>
        public const string GroupName = "group";

        /// <summary>
        /// Represents a path element.
        /// </summary>
        public const string Path = "path";

        /// <summary>
        /// Represents a path-data element.
        /// </summary>
        public const string PathData = "path-data";

        /// <summary>
        /// Represents a bitmap element.
        /// </summary>
        public const string Bitmap = "bitmap";

        /// <summary>
        /// Represents a image element.
        /// </summary>
        public const string Image = "image";

        /// <summary>
        /// Represents a form element.
        /// </summary>
        public const string Form = "form";

        /// <summary>
        /// Represents a form-link element.
        /// </summary>
        public const string FormLinkName = "form-link";

        /// <summary>
        /// Represents a text element.
        /// </summary>
        public const string Text = "text";

        /// <summary>
        /// Represents a mask element.
        /// </summary>
        public const string MaskName = "mask";

        /// <summary>
        /// Represents a cal-gray element.
        /// </summary>
        public const string CalGrayName = "cal-gray";

        /// <summary>
        /// Represents a cal-rgb element.
        /// </summary>
        public const string CalRgbName = "cal-rgb";

        /// <summary>
        /// Represents a lab element.
        /// </summary>
        public const string LabName = "lab";

        /// <summary>
        /// Represents a pattern element.
        /// </summary>
        public const string PatternName = "pattern";

        /// <summary>
        /// Represents a gradient element.
        /// </summary>
        public const string GradientName = "gradient";
        #endregion

        #region xml attribute names
        /// <summary>
        /// Represents element attribute 'type'.
        /// </summary>
        public const string Type = "type";

        /// <summary>
        /// Represents element attribute 'white-point'.
        /// </summary>
        public const string WhitePointName = "white-point";

        /// <summary>
        /// Represents element attribute 'black-point'.
        /// </summary>
        public const string BlackPointName = "black-point";

        /// <summary>
        /// Represents element attribute 'gamma'.
        /// </summary>
        public const string GammaName = "gamma";

        /// <summary>
        /// Represents element attribute 'matrix'.
        /// </summary>
        public const string Matrix = "matrix";

        /// <summary>
        /// Represents element attribute 'range'.
        /// </summary>
        public const string RangeName = "range";

        /// <summary>
        /// Represents element attribute 'tile-mode'.
        /// </summary>
        public const string TileModeName = "tile-mode";

        /// <summary>
        /// Represents element attribute 'pattern-cell'.
        /// </summary>
        public const string PatternCellName = "pattern-cell";

        /// <summary>
        /// Represents element attribute 'a'.
        /// </summary>
        public const string A = "a";

        /// <summary>
        /// Represents element attribute 'b'.
        /// </summary>
        public const string B = "b";

        /// <summary>
        /// Represents element attribute 'is-radial'.
        /// </summary>
        public const string IsRadialName = "is-radial";

        /// <summary>
        /// Represents element attribute 'spread-mode'.
        /// </summary>
        public const string SpreadModeName = "spread-mode";

        /// <summary>
        /// Represents element attribute 'stops'.
        /// </summary>
        public const string StopsName = "stops";

        /// <summary>
        /// Represents element attribute 'jpg'.
        /// </summary>
        public const string JpgName = "jpg";

        /// <summary>
        /// Represents element attribute 'uri'.
        /// </summary>
        public const string Uri = "uri";

        /// <summary>
        /// Represents element attribute 'font-name'.
        /// </summary>
        public const string FontNameKey = "font-name";

        /// <summary>
        /// Represents element attribute 'id'.
        /// </summary>
        public const string IdName = "id";

        /// <summary>
        /// Represents element attribute 'writing-mode'.
        /// </summary>
        public const string WritingModeName = "writing-mode";

        /// <summary>
        /// Represents element attribute 'unicodes'.
        /// </summary>
        public const string UnicodesName = "unicodes";

        /// <summary>
        /// Represents element attribute 'glyphs'.
        /// </summary>
        public const string GlyphsName = "glyphs";

        /// <summary>
        /// Represents element attribute 'font'.
        /// </summary>
        public const string Font = "font";

        /// <summary>
        /// Represents element attribute 'em'.
        /// </summary>
        public const string EmName = "em";

        /// <summary>
        /// Represents element attribute 'kerning'.
        /// </summary>
        public const string KerningName = "kerning";

        /// <summary>
        /// Represents element attribute 'char-spacing'.
        /// </summary>
        public const string CharSpacingName = "char-spacing";

        /// <summary>
        /// Represents element attribute 'word-spacing'.
        /// </summary>
        public const string WordSpacingName = "word-spacing";

        /// <summary>
        /// Represents element attribute 'rise'.
        /// </summary>
        public const string RiseName = "rise";

        /// <summary>
        /// Represents element attribute 'bidi-level'.
        /// </summary>
        public const string BidiLevelName = "bidi-level";

        /// <summary>
        /// Represents element attribute 'h-scaling'.
        /// </summary>
        public const string HScalingName = "h-scaling";

        /// <summary>
        /// Represents element attribute 'glyph-mode'.
        /// </summary>
        public const string GlyphModeName = "glyph-mode";
        #endregion
    }
}
namespace Dalronia.Fonts
{
    /// <summary>
    /// PDF Standard type 1 font.
    /// </summary>
    public class Type1StandardFont : Font
    {
        /// <summary>
        /// InitializeMetrics switches on familyName against these same constants. Each constructor
        /// case must assign one of them, or the family metrics are skipped.
        /// </summary>
        private const string CourierFamily = "Courier";
        private const string HelveticaFamily = "Helvetica";
        private const string SymbolFamily = "Symbol";
        private const string TimesFamily = "Times";
        /// <summary>
        /// This family name differs from the full name "ZapfDingbats" set for the same font.
        /// </summary>
        private const string ZapfDingbatsFamily = "ITC Zapf Dingbats";

        private FontNameId fontId;
        private int ascender;
        private int descender;
        private int xHeight;
        private int capHeight;
        private MetricsOverride metrics;
        private StandardFontEncoding encoding;
        private bool italic;
        private bool bold;

        internal Type1StandardFont(FontNameId fontId) : base(null)
        {
            this.fontId = fontId;

            kind = FontTableTag.Named;
            // All metrics are in units of a 1000-unit em. A box height of 1055 therefore spans
            // about 1.06 em.
            unitsPerEm = 1000;
            underlinePosition = -100;
            underlineThickness = 50;
            weight = 400;
            italicAngle = 0;
            size = 100;
            // The default is 315 glyphs. Symbol and ZapfDingbats replace it with their own counts.
            glyphCount = 0x013B;
            selection = new FontEmbeddingPermissions(false, false);
            collectionIndex = 150;
            generic = new FontMatchWeights();

            // An id not listed here leaves both names unset. InitializeMetrics then matches no
            // family and sets only the subscript and superscript sizes.
            switch (fontId)
            {
                case FontNameId.Courier:
                    fullName = CourierFamily;
                    // The rectangle is x, y, width, height. Courier spans x -23 to 715 and y -250
                    // to 805.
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
                // Helvetica's vertical metrics are not set here, because InitializeMetrics assigns
                // them for the whole family.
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
                    xHeight = 0x01F4;
                    capHeight = 700;
                    ascender = 0x03F2;
                    descender = -293;
                    familyName = SymbolFamily;
                    glyphCount = 0x00BF;
                    break;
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
                    // Only the Times italics get an angle of -12. The oblique Courier and
                    // Helvetica faces keep 0.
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
                    glyphCount = 0x00CB;
                    break;
            }

            // This must run after the switch: it reads bold, italic and familyName, and it
            // overwrites the Helvetica and Courier metrics.
            InitializeMetrics();
        }

        internal FontNameId FontKind
        {
            get { return fontId; }
        }

        private void InitializeMetrics()
        {
            // This replaces the 400 set in the constructor, giving 700 for bold faces.
            weight = bold ? 700 : 400;
            switch (familyName)
            {
                // Times, Symbol and ZapfDingbats keep the vertical metrics set in the constructor.
                // Only their offsets are set here: subscript 143 down, superscript 453 up.
                case TimesFamily:
                case SymbolFamily:
                case ZapfDingbatsFamily:
                    charMap.SubscriptYOffset = 0x008f;
                    charMap.SuperscriptYOffset = 0x01c5;
                    // Horizontal offsets are set only for italic faces; upright faces leave them
                    // untouched.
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
                    generic.Add(FontCharset.Monospace);
                    underlinePosition = -224;
                    underlineThickness = 52;
                    xHeight = 426;
                    capHeight = 562;
                    ascender = 629;
                    descender = -157;
                    charMap.SubscriptYOffset = 0x008b;
                    charMap.SuperscriptYOffset = 0x01a6;
                    // Bold Courier replaces the family x-height of 426 with 439.
                    if (bold)
                        xHeight = 439;
                    if (italic)
                    {
                        charMap.SubscriptXOffset = 15;
                        charMap.SuperscriptXOffset = 39;
                    }
                    break;
            }
            // Sub- and superscripts are 70% wide and 65% high for every family.
            charMap.SubscriptXSize = charMap.SuperscriptXSize = 700;
            charMap.SubscriptYSize = charMap.SuperscriptYSize = 650;
        }

        /// <summary>
        /// A full font instance is built and kept in the key. The key's name, style, size, weight
        /// and generic weights are copied from it.
        /// </summary>
        internal static Dalronia.Fonts.Callbacks.FontKey CreateWrapper(FontNameId fontId, Dalronia.Fonts.Callbacks.FaceOptions options)
        {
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

        public override void Close()
        {
        }

        internal override void SubsetGlyphs(System.Collections.Generic.List<int> glyphs, IFontInfo info)
        {
        }

        public override Encoding Encoding
        {
            get
            {
                // Created on first read and reused afterwards; Clone does not carry it over.
                if (encoding == null)
                {
                    encoding = new StandardFontEncoding(fontId);
                }
                return encoding;
            }
        }

        public override CodeMap GlyphNames
        {
            // This is looked up again on every read, with no caching.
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
            return StandardFontWidths.GetWidth(fontId, code);
        }

        public override System.Drawing.Rectangle GetBounds(int code)
        {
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
            // Only fontId is carried over, so every metric is recomputed and the cached encoding
            // and hints are rebuilt on demand.
            return new Type1StandardFont(this.fontId);
        }
    }
}
namespace Dalronia.Drawing.Imaging.Formats
{
    /// <summary>
    /// Format32bppRgb
    /// </summary>
    internal class Format32bppRgb : PixelConverter
    {
        protected Format32bppRgb()
        {
            RedMax = GreenMax = BlueMax = 0xff;
            BitsPerPixel = 32;
            // PixelPipeline relies on Transfer to move this format to and from 32bpp ARGB.
            Transfer = ArgbPixelConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // Each pixel fills one whole 32-bit word, so bitOffset must be a multiple of 32.
            // bitOffset >> 5 turns it into a word index, so offset 64 reads data[2].
            uint value = data[bitOffset >> 5];
            // Blue is in the low byte, green in byte 1 and red in byte 2. The top byte is ignored
            // on read.
            pixel.Blue = value & 0xff;
            pixel.Green = (value & Byte1Mask) >> 8;
            pixel.Red = (value & Byte2Mask) >> 16;
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // The whole word is replaced and its top byte becomes 0. Components above 0xff would
            // spill into the next byte.
            data[bitOffset >> 5] = (pixel.Red << 16) | (pixel.Green << 8) | pixel.Blue;
            bitOffset += BitsPerPixel;
        }

        public override uint MaxComponent()
        {
            return RedMax;
        }

        internal static readonly Format32bppRgb Instance = new Format32bppRgb();
    }
}
namespace Dalronia.Drawing.Imaging.Formats
{
    /// <summary>
    /// Format16bppRgb565.
    /// </summary>
    class Format16bppRgb565 : PixelConverter
    {
        public const uint RedMask = 0x0000003F;
        public const uint GreenMask = 0x000007E0;
        public const uint BlueMask = 0x0000F800;
        public const uint GreenHighMask = 0x07E00000;
        public const uint BlueHighMask = 0xF8000000;

        private Format16bppRgb565()
        {
            // Red and blue are five-bit channels with a maximum of 31. GreenMax takes 0x3F, which
            // is 63, the six-bit range.
            RedMax = BlueMax = 0x1f;
            GreenMax = RedMask;
            BitsPerPixel = 16;
            Transfer = ArgbPixelConverter.Instance;
        }

        public override void ReadPixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // Two 16-bit pixels share one 32-bit word, so bitOffset must be a multiple of 16.
            // bitOffset >> 5 picks the word, and bitOffset % 32 picks the half. Offset 48 reads
            // the high half of data[1].
            uint value = data[bitOffset >> 5];

            if ((bitOffset % 32) == 0)
            {
                // The low half holds bits 0-4, 5-10 and 11-15. The high half holds the same fields
                // shifted up by 16.
                pixel.Blue = value & 0x1f;
                pixel.Green = (value & GreenMask) >> 5;
                pixel.Red = (value & BlueMask) >> 11;
            }
            else
            {
                pixel.Blue = (value & Bits16To20) >> 16;
                pixel.Green = (value & GreenHighMask) >> 21;
                pixel.Red = (value & BlueHighMask) >> 27;
            }
            bitOffset += BitsPerPixel;
        }

        public override void WritePixel(uint[] data, ref int bitOffset, Pixel pixel)
        {
            // Components must fit their fields: 0..31 for red and blue, 0..63 for green. A larger
            // value spills into the neighbouring field, or into the other pixel once shifted up.
            uint value = (pixel.Red << 11) | (pixel.Green << 5) | pixel.Blue;
            int index = bitOffset >> 5;

            // Only the half chosen by bitOffset is replaced. The other half is taken from the word
            // already in data, so the word is read before it is written.
            if ((bitOffset % 32) != 0)
            {
                data[index] = (data[index] & Low16Mask) | (value << 16);
            }
            else
            {
                data[index] = (data[index] & High16Mask) | (value);
            }

            bitOffset += BitsPerPixel;
        }

        public override uint MaxComponent()
        {
            return GreenMax;
        }

        internal static readonly Format16bppRgb565 Instance = new Format16bppRgb565();
    }
}
namespace Dalronia.Drawing.PixelFormats.Conversion
{
    using Dalronia.Drawing.Imaging;
    using Dalronia.Drawing.Imaging.Formats;

    /// <summary>
    /// Represents a tone operator that applies a chain of wrapped tone operators.
    /// </summary>
    public class PixelPipeline : PixelEffect
    {
        /// <summary>
        /// workBuffers is the pipeline's own ping-pong pair, used only when the caller passes no
        /// buffers. stageBuffers is scratch handed to each stage.
        /// </summary>
        private Pixel[][] workBuffers;
        private Pixel[][] stageBuffers;

        private PassThroughFilter passThrough = new PassThroughFilter();

        /// <summary>
        /// Contains the list of wrapped tone operators.
        /// </summary>
        public readonly System.Collections.Generic.List<PixelEffect> stages = new System.Collections.Generic.List<PixelEffect>();

        /// <summary>
        /// Initializes an instance of the <see cref="PixelPipeline"/> class.
        /// </summary>
        public PixelPipeline()
            : base(2)
        {
        }

        /// <summary>
        /// Processes the source pixel array buffer with the wrapped tone operators.
        /// </summary>
        /// <param name="source">The source pixel array buffer.</param>
        /// <param name="sourceIndex">The source pixel array buffer begin index.</param>
        /// <param name="sourceFormat">The source pixel format.</param>
        /// <param name="destination">The destination pixel array buffer.</param>
        /// <param name="destinationIndex">The destination pixel array buffer begin index.</param>
        /// <param name="destinationFormat">The destination pixel format.</param>
        /// <param name="count">The number of pixels in the pixel array.</param>
        /// <param name="buffers">Pixel array buffer list.</param>
        public override void Process(
            Pixel[] source,
            int sourceIndex,
            PixelConverter sourceFormat,
            Pixel[] destination,
            int destinationIndex,
            PixelConverter destinationFormat,
            int count,
            Pixel[][] buffers)
        {
            PixelConverter argbFormat = Format32bppArgb.Instance;

            int stageCount = this.stages.Count;
            // The shortcut compares converter objects by reference, not by layout. Two distinct
            // converter instances with the same layout still take the full path through ARGB.
            if ((stageCount == 0) && (object)sourceFormat == (object)destinationFormat)
            {
                new PassThroughFilter().Process(source, sourceIndex, sourceFormat, destination, destinationIndex, destinationFormat, count);
                return;
            }

            // A caller-supplied list must hold at least two arrays of at least count pixels each.
            // Otherwise the pipeline's own pair is used and kept in workBuffers for later calls.
            if (buffers == null)
            {
                PixelEffect.EnsureBuffer(2, count, ref workBuffers);
                buffers = workBuffers;
            }

            // Scratch space handed to every stage is sized for the stage with the most inputs. An
            // empty stage list leaves maxInputs at 0.
            int maxInputs = 0;
            foreach (PixelEffect stage in stages)
            {
                if (stage.InputCount > maxInputs)
                    maxInputs = stage.InputCount;
            }

            PixelEffect.EnsureBuffer(maxInputs, count, ref stageBuffers);

            // Every stage works on 32bpp ARGB, so the source is first brought into buffers[0] in
            // that format. ARGB input is copied as it is, and any other format converts through
            // its Transfer.
            if ((object)sourceFormat == (object)argbFormat)
            {
                passThrough.Process(source, sourceIndex, sourceFormat, buffers[0], 0, argbFormat, count);
            }
            else
            {
                sourceFormat.Transfer.ConvertScaled(source, sourceIndex, sourceFormat, buffers[0], 0, argbFormat, count);
            }
            // Stages ping-pong between two buffers: stage i reads buffers[i % 2] and writes
            // buffers[(i + 1) % 2], so no stage reads and writes the same array. With three stages
            // the data moves 0→1, 1→0, 0→1 and ends in buffers[1], which is buffers[3 % 2].
            for (int stageIndex = 0; stageIndex < stageCount; stageIndex++)
            {
                stages[stageIndex].Process(
                    buffers[stageIndex % 2],
                    0,
                    argbFormat,
                    buffers[(stageIndex + 1) % 2],
                    0,
                    argbFormat,
                    count,
                    stageBuffers);
            }
            // The result sits in buffers[stageCount % 2]. With no stages this is buffers[0], the
            // converted source, so a format change alone still goes through ARGB.
            if ((object)destinationFormat == (object)argbFormat)
            {
                passThrough.Process(buffers[stageCount % 2], 0, argbFormat, destination, destinationIndex, destinationFormat, count);
            }
            else
            {
                destinationFormat.Transfer.FromArgb(buffers[stageCount % 2], 0, argbFormat, destination, destinationIndex, destinationFormat, count);
            }
        }
    }
}
namespace Dalronia.Collections
{
    /// <summary>
    /// Represents a bidirectional sequence of elements.
    /// </summary>
    /// <typeparam name="T">Refers to the type of the objects that make up the sequence.</typeparam>
    public class NodeGrid<T> : System.Collections.IEnumerable
    {
        private System.Collections.Generic.List<T> items;
        private Side direction;

        /// <summary>
        /// Initializes an instance of the <see cref="NodeGrid{T}"/> class.
        /// </summary>
        /// <param name="items">Reference to the sequence of items.</param>
        /// <param name="direction">The intrinsic direction of the sequence.</param>
        public NodeGrid(System.Collections.Generic.List<T> items, Side direction)
        {
            // The list is kept by reference, so later changes to it show through this sequence.
            this.items = items;
            this.direction = direction;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="NodeGrid{T}"/> class.
        /// </summary>
        /// <param name="items">Reference to the sequence of items.</param>
        /// <param name="direction">The intrinsic direction of the sequence.</param>
        public NodeGrid(System.Collections.Generic.IEnumerable<T> items, Side direction)
        {
            // The items are copied once, so later changes to the source enumeration are not seen.
            this.items = new System.Collections.Generic.List<T>(items);
            this.direction = direction;
        }

        /// <summary>
        /// Gets the first item of the sequence in the specified direction.
        /// </summary>
        /// <param name="side">The direction.</param>
        public T First(Side side)
        {
            // On an empty sequence both First and Last throw ArgumentOutOfRangeException from the
            // list.
            return this[0, side];
        }

        /// <summary>
        /// Gets the last item of the sequence in the specified direction.
        /// </summary>
        /// <param name="side">The direction.</param>
        public T Last(Side side)
        {
            return this[Count - 1, side];
        }

        /// <summary>
        /// Gets the item at the specified position in the specified direction.
        /// </summary>
        public T this[int index, Side side]
        {
            get
            {
                // Reading along the stored direction indexes directly, and reading against it
                // mirrors the index. With Count 5, index 1 on the opposite side reads items[3]. A
                // side that is neither the same nor opposite throws InvalidOperationException.
                if (side == direction)
                {
                    return items[index];
                }
                else if (SideHelper.IsOpposite(direction, side))
                {
                    return items[Count - index - 1];
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            set
            {
                if (side == direction)
                {
                    items[index] = value;
                }
                else if (SideHelper.IsOpposite(direction, side))
                {
                    items[Count - index - 1] = value;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Gets the total number of the items that are in the sequence.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a base list.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumeration always follows the stored order, whatever side is used for indexing.
            return items.GetEnumerator();
        }
    }
}
namespace App.Docking
{
    using Ui.Rendering;

    /// <summary>
    /// Provides a window area. The window area can contain multiple windows. 
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class DockedControl : System.Windows.Forms.Control
    {
        private DockAlignment dockPane;
        private Window ownerWindow;
        private DockManager manager;

        // ********************************
        // C O N S T R U C T O R
        // ********************************
        /// <summary>
        /// Initializes a new instance of the <see cref="DockedControl"/> class.
        /// </summary>
        /// <param name="dockManager">The associated manager.</param>
        public DockedControl(DockManager dockManager)
            : base()
        {
            dockPane = null;
            ownerWindow = null;
            manager = dockManager;

            // Colours are copied once here. Later changes in the manager reach the control only
            // through ApplyProperty.
            this.BackColor = manager.BackColor;
            this.ForeColor = manager.TextColor;
        }


        // ********************************
        // P R O P E R T I E S
        // ********************************
        /// <summary>
        /// Gets the associated <see cref="DockManager"/>.
        /// </summary>
        /// <value>The associated manager.</value>
        public DockManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Gets or sets the state. The value is only for reference purpose since the <see cref="OwnerWindow"/> is the one that controls the actual visual state of the tab.
        /// </summary>
        public virtual DockAlignment DockPane
        {
            get { return dockPane; }
            set { dockPane = value; }
        }

        /// <summary>
        /// Gets or sets the parent <see cref="Window"/>.
        /// </summary>
        public Window OwnerWindow
        {
            get { return ownerWindow; }
            set
            {
                // Subclasses see the old window here before anything is moved.
                this.OnDetachingWindow(ownerWindow);

                // Setting null detaches the control from the old window's Controls without adding
                // it anywhere.
                if (value == null)
                {
                    if (ownerWindow != null)
                        ControlHelper.Remove(ownerWindow.Controls, this);
                }
                else
                {
                    if (ownerWindow != null && ownerWindow != value)
                    {
                        OnDetachingWindow(ownerWindow);
                        ControlHelper.Remove(ownerWindow.Controls, this);
                    }
                    value.Controls.Add(this);
                }

                // The field is assigned before ApplyState and OnAttachedWindow, so overrides read
                // the new window. OnAttachedWindow also runs when the new value is null.
                ownerWindow = value;

                // This brings the control to the window's current state as soon as it is attached.
                if (ownerWindow != null)
                    this.ApplyState(ownerWindow.State);

                this.OnAttachedWindow(ownerWindow);
            }
        }

        /// <summary>
        /// Called when the control is added to a <see cref="DockedControl"/> inside a <see cref="Window"/>.
        /// </summary>
        public virtual void Attach()
        {
            manager.RegisterControl(this);
        }

        /// <summary>
        /// Called when the control is about to be removed from its parent <see cref="Window"/>.
        /// </summary>
        public virtual void Detach()
        {
            manager.UnregisterControl(this);
        }

        /// <summary>
        /// Called when the control is about to activated or deactivated.
        /// </summary>
        /// <param name="active"><b>true</b> when control is being activated; <b>false</b> deactivating.</param>
        public virtual void SetActive(bool active)
        {
        }

        /// <summary>
        /// Called when location of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the location changed because the user started a drag out.</param>
        public virtual void SetVisible(bool dragging)
        {
        }

        /// <summary>
        /// Called when size of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the size changed because the user started a drag out.</param>
        public virtual void SetDocked(bool dragging)
        {
        }

        /// <summary>
        /// Called when window state of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the state changed because the user started a drag out.</param>
        public virtual void SetFloating(bool dragging)
        {
        }

        /// <summary>
        /// Called when title of the window has been changed.
        /// </summary>
        /// <param name="title">The new title.</param>
        public virtual void SetTitle(string title)
        {
        }

        /// <summary>
        /// Called when the state has changed.
        /// </summary>
        /// <param name="state">The new state.</param>
        public virtual void ApplyState(State state)
        {
        }

        /// <summary>
        /// Called before the parent <see cref="Window"/> will change to new parent <see cref="Window"/>.
        /// </summary>
        /// <param name="window">The new window.</param>
        public virtual void OnDetachingWindow(Window window)
        {
        }

        /// <summary>
        /// Called after the parent <see cref="Window"/> has changed to new parent <see cref="Window"/>.
        /// </summary>
        /// <param name="window">The new window.</param>
        public virtual void OnAttachedWindow(Window window)
        {
        }

        /// <summary>
        /// Only BackColor is handled, and other keys are ignored. The value must be a boxed Color,
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public virtual void ApplyProperty(AppearanceKey key, object value)
        {
            if (key == AppearanceKey.BackColor)
            {
                this.BackColor = (System.Drawing.Color)value;
                Invalidate();
            }
        }

        /// <summary>
        /// The window is told before base raises GotFocus, so handlers of that event already see
        /// the window's updated focus.
        /// </summary>
        protected override void OnGotFocus(System.EventArgs e)
        {
            if (ownerWindow != null)
                ownerWindow.NotifyControlFocused(this);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            if (ownerWindow != null)
                ownerWindow.NotifyControlUnfocused(this);
            base.OnLostFocus(e);
        }
    }
}
namespace Ui.Controls
{
	/// <summary>
	/// Base class for all elements used in the implementation of the <see cref="TabbedGroupsControl"/>.
	/// </summary>
	public abstract class TabNode : System.IDisposable
	{
		#region Class Variables
		// ************************************
		// CLASS VARIABLE
		// ************************************
		static int nextId = 0;
		#endregion
		#region Instance Variables
		// ************************************
		// INSTANCE VARIABLE
		// ************************************
		int id;
		bool hidden;
		object tag;
		TabNode parent;
		internal System.Drawing.Size minimumSize;
		internal decimal percentValue;
		internal TabbedGroupsControl context;
		#endregion

		// *************************************
		// C O N S T R U C T O R
		// *************************************
		/// <summary>
		/// Initializes a new instance of the <see cref="TabNode"/> class.
		/// </summary>
		/// <param name="owner">The control that owns the element.</param>
		public TabNode(TabbedGroupsControl owner)
		{
			Initialize(owner, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabNode"/> class.
		/// </summary>
		/// <param name="owner">The control that owns the element.</param>
		/// <param name="parentNode">The parent element within the visual tree.</param>
		public TabNode(TabbedGroupsControl owner, TabNode parentNode)
		{
			Initialize(owner, parentNode);
		}

		private void Initialize(TabbedGroupsControl owner, TabNode parentNode)
		{
			context = owner;
			parent = parentNode;
			// Ids come from one static counter and start at 0, so they follow creation order.
			id = nextId++;
			hidden = false;
			tag = null;
			// A new node claims the full share of 100 until its parent redistributes space.
			percentValue = new decimal(100);
			// owner must not be null, because the minimum size is read from its margins.
			minimumSize = new System.Drawing.Size(context.HorizontalMargin, context.VerticalMargin);
		}


		// ********************************
		// P U B L I C  M E T H O D S
		// ********************************

		/// <summary>
		/// Gets the base amount of space this element is allowed to take relative to the siblings within the parent sequence. The value is relative to the other siblings in this parent element.
		/// </summary>
		public decimal Percent
		{
			get
			{
				// While a leaf is active, the getter may return 100 or 0 instead of the stored
				// value. Here parent must not be null. PercentDecimal always returns the stored
				// value.
				TabLeaf activeLeaf = context.ActiveLeaf;
				if (activeLeaf != null)
				{
					if (parent.Parent == null)
					{
						if (Resize(true))
						{
							return new decimal(100);
						}
						else
						{
							return new decimal(0);
						}
					}
					else
					{
						if (parent.Resize(true))
						{
							if (Resize(true))
							{
								return new decimal(100);
							}
							else
							{
								return new decimal(0);
							}
						}
						else
						{
							return percentValue;
						}
					}
				}
				else
				{
					return percentValue;
				}
			}
			set
			{
				// The setter always stores the value, even when the getter currently reports
				// something else.
				percentValue = value;
			}
		}

		/// <summary>
		/// Changes the amount of the base space this element is allowed to take relative to the siblings within the parent sequence.
		/// </summary>
		/// <param name="ratio">The ratio number. positive numbers expands, while negative numbers contracts.</param>
		public void RemoveFromParent(int ratio)
		{
			if (parent != null)
			{
				TabGroup group = parent as TabGroup;
				group.ChangeSpace(this, ratio);
			}
		}

		/// <summary>
		/// Gets or sets the minimum size this element should take. Note that if a parent node wants to be smaller than the total of the minimum size of all its children, then the parent node's size request will be ignored.
		/// </summary>
		public System.Drawing.Size MinimumSize
		{
			get
			{
				return minimumSize;
			}
			set
			{
				// The parent is asked to relayout only on a real change of width or height, and a
				// node without a parent is never relaid out.
				if (!minimumSize.Equals(value))
				{
					minimumSize = value;
					if (parent != null)
					{
						parent.Relayout(TabNode.TabNodeChange.Resized);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating if this element is pinned to the immediate sides.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				// Unlike MinimumSize, changing this does not trigger a relayout.
				hidden = value;
			}
		}

		/// <summary>
		/// Gets the parent of the current element.
		/// </summary>
		public TabNode Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the <see cref="TabbedGroupsControl"/> for this element.
		/// </summary>
		public TabbedGroupsControl Context
		{
			get { return context; }
		}

		/// <summary>
		/// Gets or sets a user specified object that is intended to help the developer with debugging the visual tree.
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Gets or sets the unique id of this visual element.
		/// </summary>
		public int Id
		{
			get
			{
				return id;
			}
			// Assigning here bypasses the counter, and nextId does not move, so a later node can
			// receive the same id.
			set
			{
				id = value;
			}
		}

		internal decimal PercentDecimal
		{
			get
			{
				return percentValue;
			}
			set
			{
				percentValue = value;
			}
		}

		internal void SetParent(TabNode node)
		{
			// Only the link is changed. The old and new parents are not notified and no relayout
			// follows.
			parent = node;
		}

		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are removed from builds
		/// without DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal static void ValidateSpaces(TabGroup sequence)
		{
			decimal total = new decimal(0);
			for (int i = 0; i < sequence.Count; i++)
			{
				total += sequence[i].Percent;
			}
			// Siblings must sum to 100, or to 0 when all report 0. Shares of 40 and 60 pass, while
			// 40 and 50 are printed as an error.
			if (total != new decimal(100) && total != new decimal(0))
			{
				System.Console.WriteLine("** ERROR ** Inaccurate Space = {0}", total);
				for (int i = 0; i < sequence.Count; i++)
				{
					System.Console.WriteLine("Base %:{0} ID:{1}", sequence[i].Percent, sequence[i].Id);
				}
				System.Console.WriteLine("");
			}
		}


		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DumpStructure(TabGroup sequence, string title)
		{
			System.Console.WriteLine("Structure {0}", title);
			System.Console.WriteLine("");
		}

		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DumpSequence(TabGroup sequence, int indent)
		{
			int parentId = -1;
			if (sequence.Parent != null)
			{
				parentId = sequence.Parent.Id;
			}
			// This is the sum of the children's shares, printed next to the group's own share.
			decimal Sequence = new decimal(0);
			for (int i = 0; i < sequence.Count; i++)
			{
				Sequence += sequence[i].Percent;
			}
			for (int i = 0; i < indent; i++)
			{
				System.Console.Write(" ");
			}
			System.Console.WriteLine("Sequence({0}) %:{1} ID:{2} P:{3} nChild:{4} Dir:{5}", Sequence, sequence.Percent, sequence.Id, parentId, sequence.Count, sequence.Direction);
			indent++;
			for (int i = 0; i < sequence.Count; i++)
			{
				TabNode node = sequence[i];
				if (!(node is TabGroup))
				{
					if (node.Parent != null)
					{
						parentId = node.Parent.Id;
					}
					for (int k = 0; k < indent; k++)
					{
						System.Console.Write(" ");
					}
					System.Console.WriteLine("Leaf %:{0} ID:{1} P:{2} nChild:{3}",
						node.Percent,
						node.Id,
						parentId,
						(node.Control as TabControl).Pages.Count);
				}
			}
		}
		#region IDisposable interface
		/// <summary>
		/// Disposes this element.
		/// </summary>
		public abstract void Dispose();
		#endregion

		#region Abstract interface.
		/// <summary>
		/// Abstract property. Gets the total number of child element.
		/// </summary>
		public abstract int Count
		{
			get;
		}

		/// <summary>
		/// Abstract property. Gets value indicating if the size of this element request should be ignored by its parent.
		/// </summary>
		public abstract bool IsEmpty
		{
			get;
		}

		/// <summary>
		/// Abstract method that indicates if the element can be scalable within the parent.
		/// </summary>
		/// <param name="recursive">The flag passed to the element.</param>
		public abstract bool Resize(bool recursive);

		/// <summary>
		/// Gets value indicating if the immediate child container is a leaf(not scalable by the user).
		/// </summary>
		public abstract bool IsFixed
		{
			get;
		}

		/// <summary>
		/// Gets the first child element.
		/// </summary>
		public abstract System.Windows.Forms.Control Control
		{
			get;
		}

		/// <summary>
		/// A method to tell non-container element that there is incoming action on the specified edge of the target.
		/// </summary>
		/// <param name="change">The change.</param>
		public abstract void Relayout(TabNode.TabNodeChange change);

		#endregion

		#region Serialization
		/// <summary>
		/// Writes the current element into medium.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public abstract void SaveXml(System.Xml.XmlTextWriter writer);

		/// <summary>
		/// Reads the current element from medium.
		/// </summary>
		/// <param name="reader">The reader.</param>
		public abstract void LoadXml(System.Xml.XmlTextReader reader);
		#endregion

		#region Nested type
		/// <summary>
		/// Defines the kind of change applied to an element.
		/// </summary>
		public enum TabNodeChange
		{
			Unchanged,
			Created,
			Removed,
			Split,
			Resized,
			Merged,
			Reordered,
			Collapsed,
			Expanded,
			Hidden,
			Shown,
			Reset,
			Closed,
		}
		#endregion
	}
}
