/*
 * FontItem presents a Type1Font built from a glyph code as a FontInfo. Type1Embedder supplies
 * metrics for the standard PDF fonts: the constructor sets per-font constants and calls Load. Load
 * fills per-glyph boxes from static tables selected by the numeric value of the font code, then
 * reads kerning pairs from an embedded resource. GetKerning binary-searches those pairs, while
 * GetPosition and the other getters derive baseline positions from the constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Drawing.Fonts;

namespace Dalronia.Drawing.Documents.PDF
{
  class FontItem: Dalronia.Drawing.Fonts2.FontInfo
	{
    private Type1Font font;
    private PdfGlyphCode fontName;

    /// <summary>
    /// One Type1Font is created per item and kept for its lifetime. CreateFont hands out this same
    /// instance.
    /// </summary>
    public FontItem(PdfGlyphCode name, Dalronia.Drawing.Fonts2.PseudoFontSettings settings): base(settings, false)
		{
      font = new Type1Font(name, true);
      fontName = name;
		}

    public override bool IsValid
		{
			get
			{
				return false;
			}
		}

    /// <summary>
    /// Cached font infos always sort after this item. Any other argument must be a FontItem, and
    /// its Name is compared as an integer against the Type1Font's name.
    /// </summary>
    public override int CompareTo(Dalronia.Drawing.Fonts2.FontInfo Info)
		{
			if (Info is Dalronia.Fonts.CachedFontInfo)
				return -1;

			FontItem f = Info as FontItem;
      return ((Int32)font.Name).CompareTo((Int32)f.Name);
		}

    public PdfGlyphCode Name { get { return fontName; }  }
    public override int Priority {  get { return 1; } }
    public override string Path
      { get { return "PDFType1Font : " + font.Name; }  }
    public override string FamilyName
      {get {return font.FamilyName;}}

		public override float Rank { get { return font.Size; } }
    public override System.Collections.IDictionary Properties
      {get {return font.Tables;}}
    public override ushort Weight { get { return font.UnitsPerEm; } }
    public override FontStyle Style { get { return font.Style; } }

    public override IFont CreateFont(bool vertical)
		{
      return font;
		}
	}
}

namespace Dalronia.Drawing.Documents.PDF
{
  class Type1Embedder : IFontMetrics
	{
    private PdfGlyphCode fontName;
    private double heightPadding;
    private double ascent, descent, slantOffset, stemThickness, shearOffset, averageWidth;
    private Dalronia.Core.Rectangle2 boundingBox;
    private double xHeight, capHeight;
    private double unitsPerEm = 1000;

		/// <summary>
		/// Metric values are given as fractions of the em. A code that matches no case keeps the
		/// default 0 for every metric and a default bounding box. Load runs last, so its
		/// heightPadding is already set.
		/// </summary>
		public Type1Embedder(PdfGlyphCode name)
		{
      fontName = name;
      switch (fontName)
			{
          case PdfGlyphCode.Courier:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.023, -0.250, 0.715, 0.805);
            xHeight = 0.426;
            capHeight = 0.562;
            ascent = 0.629;
            descent = -0.157;
            slantOffset = 0.0;
            stemThickness = 0.139;
            shearOffset = 0.0;
            averageWidth = 0.422;
            break;
          }
          case PdfGlyphCode.CourierBold:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.113, -0.250, 0.749, 0.801);
            xHeight = 0.439;
            capHeight = 0.562;
            ascent = 0.629;
            descent = -0.157;
            slantOffset = 0.0;
            stemThickness = 0.139;
            shearOffset = 0.0;
            averageWidth = 0.422;
            break;
          }
          case PdfGlyphCode.CourierBoldOblique:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.057, -0.250, 0.869, 0.801);
            xHeight = 0.439;
            capHeight = 0.562;
            ascent = 0.629;
            descent = -0.157;
            slantOffset = 0.015;
            stemThickness = 0.139;
            shearOffset = 0.039;
            averageWidth = 0.422;
            break;
          }
          case PdfGlyphCode.CourierOblique:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.027, -0.250, 0.849, 0.805);
            xHeight = 0.426;
            capHeight = 0.562;
            ascent = 0.629;
            descent = -0.157;
            slantOffset = 0.015;
            stemThickness = 0.139;
            shearOffset = 0.039;
            averageWidth = 0.422;
            break;
          }
          case PdfGlyphCode.Helvetica:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.166, -0.225, 1, 0.931);
            xHeight = 0.523;
            capHeight = 0.718;
            ascent = 0.718;
            descent = -0.207;
            slantOffset = 0.0;
            stemThickness = 0.138;
            shearOffset = 0.0;
            averageWidth = 0.477;
            break;
          }
          case PdfGlyphCode.HelveticaBold:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.170, -0.228, 1.003, 0.962);
            xHeight = 0.532;
            capHeight = 0.718;
            ascent = 0.718;
            descent = -0.207;
            slantOffset = 0.0;
            stemThickness = 0.138;
            shearOffset = 0.0;
            averageWidth = 0.477;
            break;
          }
          case PdfGlyphCode.HelveticaBoldOblique:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.174, -0.228, 1.114, 0.962);
            xHeight = 0.532;
            capHeight = 0.718;
            ascent = 0.718;
            descent = -0.207;
            slantOffset = 0.015;
            stemThickness = 0.138;
            shearOffset = 0.044;
            averageWidth = 0.477;
            break;
          }
          case PdfGlyphCode.HelveticaOblique:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.170, -0.225, 1.116, 0.931);
            xHeight = 0.523;
            capHeight = 0.718;
            ascent = 0.718;
            descent = -0.207;
            slantOffset = 0.015;
            stemThickness = 0.138;
            shearOffset = 0.044;
            averageWidth = 0.477;
            break;
          }
          case PdfGlyphCode.TimesRoman:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.168, -0.218, 1.0, 0.898);
            xHeight = 0.450;
            capHeight = 0.662;
            ascent = 0.683;
            descent = -0.217;
            slantOffset = 0.0;
            stemThickness = 0.143;
            shearOffset = 0.0;
            averageWidth = 0.453;
            break;
          }
          case PdfGlyphCode.TimesBold:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.168, -0.218, 1.0, 0.935);
            xHeight = 0.461;
            capHeight = 0.676;
            ascent = 0.683;
            descent = -0.217;
            slantOffset = 0.0;
            stemThickness = 0.143;
            shearOffset = 0.0;
            averageWidth = 0.453;
            break;
          }
          case PdfGlyphCode.TimesBoldItalic:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.200, -0.218, 0.996, 0.921);
            xHeight = 0.462;
            capHeight = 0.669;
            ascent = 0.683;
            descent = -0.217;
            slantOffset = 0.022;
            stemThickness = 0.143;
            shearOffset = 0.037;
            averageWidth = 0.453;
            break;
          }
          case PdfGlyphCode.TimesItalic:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.169, -0.217, 1.010, 0.883);
            xHeight = 0.441;
            capHeight = 0.653;
            ascent = 0.683;
            descent = -0.217;
            slantOffset = 0.022;
            stemThickness = 0.143;
            shearOffset = 0.037;
            averageWidth = 0.453;
            break;
          }
          case PdfGlyphCode.Symbol:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.180, -0.293, 1.09, 1.010);
            xHeight = 0.500;
            capHeight = 0.700;
            ascent = 1.010;
            descent = -0.293;
            slantOffset = 0.0;
            stemThickness = 0.143;
            shearOffset = 0.0;
            averageWidth = 0.453;
            break;
          }
          case PdfGlyphCode.Standard:
          {
            boundingBox = new Dalronia.Core.Rectangle2(-0.001, -0.143, 0.981, 0.820);
            xHeight = 0.450;
            capHeight = 0.700;
            ascent = 0.820;
            descent = -0.143;
            slantOffset = 0.0;
            stemThickness = 0.143;
            shearOffset = 0.0;
            averageWidth = 0.453;
            break;
          }
			}
			heightPadding = 0.15;
      Load();
		}

		//maps character codes of the charset to glyph indices
    private Hashtable codeMap = new Hashtable();
		//holds glyph metrics
    private System.Collections.Hashtable glyphMetrics = new System.Collections.Hashtable();

    /// <summary>
    /// Indexed by (int)fontName, like the three table arrays below. All four arrays have 14 entries
    /// in the same order, so the glyph code values must follow that order.
    /// </summary>
    private static string[] standardFontNames = { "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic" , 
		"Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique" ,
		"Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique" ,
		"Symbol", "ZapfDingbats"};

    private System.Collections.ArrayList kerningPairs = new System.Collections.ArrayList();
    private System.Collections.ArrayList kerningValues = new System.Collections.ArrayList();

    /// <summary>
    /// Each glyph's box and width are divided by unitsPerEm (1000). Height adds heightPadding: Top
    /// 700 and Bottom -200 give 0.9 + 0.15 = 1.05. Because j runs downward, a character code listed
    /// twice maps to its lowest index.
    /// </summary>
    public void Load()
		{
      FontTables.BoundingBox[] boxes;

      ushort[] codes = codeTables[(int)fontName];
      boxes = boxTables[(int)fontName];
      short[] widths = widthTables[(int)fontName];
      for (Int32 j = codes.Length - 1; j >= 0; j--)
			{
        codeMap[(int)codes[j]] = (byte)j;

        FontTables.BoundingBox BBox = boxes[j];
        double left;
        double bottom;
        double right;
        double top;

        left = BBox.Left / unitsPerEm;
        bottom = BBox.Bottom / unitsPerEm;
        right = BBox.Right / unitsPerEm;
        top = BBox.Top / unitsPerEm;
        double height = (BBox.Top - BBox.Bottom) / unitsPerEm + heightPadding;
        double advance = widths[j] / unitsPerEm;

        glyphMetrics[j] = new GlyphBox(advance, height, left, bottom, right, top);
      }

      System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

      if (asm != null)
			{
        System.IO.Stream rs = null;
        // Takes the first manifest resource whose name ends in "KerningData". When none exists,
        // the kerning lists stay empty and GetKerning returns 0.
        foreach (string s in asm.GetManifestResourceNames())
				{
          if (s.EndsWith("KerningData"))
					{
            rs = asm.GetManifestResourceStream(s);
						break;
					}
				}

				if (rs != null)
				{
          System.Resources.ResourceReader rr = new System.Resources.ResourceReader(rs);
          System.Collections.IDictionaryEnumerator ie = rr.GetEnumerator();
          while(ie.MoveNext())
					{
            if (ie.Key is string && (string)ie.Key == standardFontNames[(int)fontName] + "KerningData")
						{
              byte[] data = ie.Value as byte[];
              if (data == null)
                break;

              // Each record is 4 bytes: a big-endian unsigned pair key followed by a big-endian
              // signed value. Trailing bytes beyond a multiple of 4 are ignored.
              int count =data.Length / 4;

              for(int i = 0; i < count; i++)
							{
                kerningPairs.Add((UInt16)(data[i * 4] << 8 | data[i * 4 + 1]));
                kerningValues.Add((Int16)(data[i * 4 + 2] << 8 | data[i * 4 + 3]));
							}

							break;
						}
					}
				}
			}
		}

		// data tables for fonts
    private static ushort[][] codeTables =
			new ushort[][] 
      {	FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,
				FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,
				FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,FontTables.StandardCodes,
        FontTables.SymbolCodes,FontTables.DingbatsCodes};

    private static FontTables.BoundingBox[][] boxTables =
		  new FontTables.BoundingBox[][]
      { FontTables.TimesRomanBoxes, FontTables.TimesBoldBoxes, FontTables.TimesItalicBoxes, FontTables.TimesBoldItalicBoxes,
        FontTables.HelveticaBoxes, FontTables.HelveticaBoldBoxes,	FontTables.HelveticaObliqueBoxes, FontTables.HelveticaBoldObliqueBoxes,
        FontTables.CourierBoxes, FontTables.CourierBoldBoxes, FontTables.CourierObliqueBoxes, FontTables.CourierBoldObliqueBoxes,
        FontTables.SymbolBoxes, FontTables.DingbatsBoxes};

    /// <summary>
    /// The oblique Helvetica and every Courier style reuse their upright widths; only the boxes
    /// differ.
    /// </summary>
    private static short[][] widthTables = new short[][]
		    {FontTables.TimesRomanWidths, FontTables.TimesBoldWidths, FontTables.TimesItalicWidths, FontTables.TimesBoldItalicWidths,
         FontTables.HelveticaWidths, FontTables.HelveticaBoldWidths,	FontTables.HelveticaWidths, FontTables.HelveticaBoldWidths,
         FontTables.CourierWidths, FontTables.CourierWidths, FontTables.CourierWidths, FontTables.CourierWidths,
         FontTables.SymbolWidths, FontTables.DingbatsWidths};

    /// <summary>
    /// Glyphs are keyed by table index, and an index missing from the map returns GlyphBox.NaN.
    /// </summary>
    GlyphBox IFontMetrics.this[int index]
    {
      get
      {
        if (glyphMetrics[index] != null)
          return (GlyphBox)glyphMetrics[index];
        return GlyphBox.NaN;
      }
    }

    /// <summary>
    /// The mode argument is ignored; only the orientation picks the key.
    /// </summary>
    public MetricKey GetBox(Dalronia.Core.BaselineMode mode,
                       bool vertical)
    {
      if (vertical)
        return MetricKey.CapHeight;
      else
        return MetricKey.None;
    }

    /// <summary>
    /// The results come only from ascent, descent and xHeight. In the horizontal case, Courier
    /// (ascent 0.629, descent -0.157) gives CapHeight (0.629 - 0.157) / 2 = 0.236; in the vertical
    /// case, None is -(0.472) / 2 = -0.236.
    /// </summary>
    public GlyphMetrics GetPosition(MetricKey baseline,
                       bool vertical)
    {
      GlyphMetrics ret = new GlyphMetrics();
      if (vertical)
      {
        ret.CapHeight = 0.0;
        ret.StemV = (ascent - descent) / 2;
        ret.StemH = (descent - ascent) / 2;
        ret.None = -(ascent + descent) / 2;
        ret.Descender = (ascent - descent) * 0.3;
        ret.Ascender = descent / 3 - ascent / 2;
        ret.LineGap = xHeight / 2 - (ascent + descent) / 2;
        ret.XHeight = xHeight / 2 - (ascent + descent) / 2;
      }
      else
      {
        ret.None = 0;
        ret.StemV = ascent;
        ret.StemH = descent;
        ret.CapHeight = (ascent + descent) / 2.0;
        ret.Descender = (ascent * 635 + descent * 365) / 1000.0;
        ret.Ascender = (5 * descent / 6);
        ret.LineGap = xHeight / 2;
        ret.XHeight = xHeight / 2;
      }

      return ret;
    }

    public double GetDistance(MetricKey baseline,
                        Dalronia.Core.BaselineMode mode,
                        bool vertical)
    {
      return 0;
    }

    /// <summary>
    /// Both codes are cut to their low byte and combined as first * 256 + second: 65 and 86 give
    /// 16726. The binary search needs the resource's pair keys in ascending order. A found value of
    /// -80 returns -0.08, and a missing pair returns 0.
    /// </summary>
    public double GetKerning(int first, int second)
		{
      byte firstByte = (byte)first, secondByte = (byte)second;
      Int32 position = kerningPairs.BinarySearch((UInt16)(firstByte * 256 + secondByte));
			if (position >= 0)
        return (Int16)kerningValues[position] / unitsPerEm;
			else
				return 0.0;
		}

    public Dalronia.Core.Rectangle2 Bounds { get { return boundingBox; } }
    public double GetAscent() { return ascent; }
    public double GetDescent() { return descent; }
    public double GetLineGap() { return slantOffset; }
    public double GetCapHeight() { return capHeight; }
    public double GetXHeight() { return xHeight; }
    public double GetStemV() { return stemThickness; }
    public double GetStemH() { return shearOffset; }
    public double GetItalicAngle() { return averageWidth; }
    /// <summary>
    /// Orientation is ignored here and in GetBottom and GetBaseline; for an xHeight of 0.5, the top
    /// is 0.9 and the baseline 0.25.
    /// </summary>
    public double GetTop(bool vertical)
    {
      return GetXHeight() * 1.8;
    }

    public double GetBottom(bool vertical)
    {
      return -0.1;
    }

    public double GetBaseline(bool vertical)
    {
      return GetXHeight() / 2;
    }
	}
}
