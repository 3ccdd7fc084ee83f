/*
 * Holds the formatting settings for a run of text as public fields. Each field can also be reached
 * through several alias properties that read and write the same storage, so a value set under one
 * name is seen under all of them. The fontSize constructor sets the defaults. The copy constructor
 * carries over the font query, the size and the styling fields. Language, Country, Font, Element,
 * Prefix, Suffix, BidiOverride, TextTransform and the last three Byte fields are not copied, so
 * they start null or 0 in the copy.
 */
using System;
using Dalronia.Drawing.Fonts;
namespace Dalronia.Unicode{internal class TextFormat{public IFontQuery FontQuery;public string Language=null;public string Country=null;public double FontSize;public double LineHeight;public Byte Alignment;public Byte VerticalAlign;public bool Wrap;public Byte FontStyle;public Byte FontWeight;public Byte FontVariant;public Byte Decoration;public bool Kerning=true;public IFont Font;public ITextUnit Element;public TextFormat(double fontSize){this.FontSize=fontSize;this.LineHeight=double.NaN;this.Alignment=3;this.VerticalAlign=5;this.Wrap=true;}public TextFormat(TextFormat source)
{this.FontQuery=source.FontQuery;
this.FontSize=source.FontSize;
// A NaN left by the fontSize constructor passes through unchanged.
this.LineHeight=source.LineHeight;
this.VerticalAlign=source.VerticalAlign;
this.Wrap=source.Wrap;
this.FontStyle=source.FontStyle;
this.Alignment=source.Alignment;
this.FontWeight=source.FontWeight;
this.FontVariant=source.FontVariant;
this.Decoration=source.Decoration;
// This line is needed even though Kerning starts true, because the field initializer runs before
// this body; without it, a source with kerning off would give a copy with kerning on.
this.Kerning=source.Kerning;
}
// The text layout (TextShaper, BidiRunResolver) and the FO and SVG elements name the fields above
// by what they hold: LineHeight is the font-size-adjust factor (NaN: unset), Alignment the
// linefeed treatment (3: treat as space), VerticalAlign the white-space treatment (5: ignore
// around linefeeds), Wrap the white-space collapse, Font the resolved font.
public IFontQuery FontFamily{get{return FontQuery;}set{FontQuery=value;}}public IFontQuery FontMatch{get{return FontQuery;}set{FontQuery=value;}}public IFontQuery Owner{get{return FontQuery;}set{FontQuery=value;}}public IFontQuery Renderer{get{return FontQuery;}set{FontQuery=value;}}
/// <summary>
/// All three names go to LineHeight, so after the fontSize constructor each returns NaN.
/// </summary>
public double FontSizeAdjust{get{return LineHeight;}set{LineHeight=value;}}public double HorizontalScaling{get{return LineHeight;}set{LineHeight=value;}}public double LineSpacing{get{return LineHeight;}set{LineHeight=value;}}
/// <summary>
/// These share Alignment, which holds 3 after the fontSize constructor and the source's value after
/// a copy.
/// </summary>
public Byte LinefeedMode{get{return Alignment;}set{Alignment=value;}}public Byte LinefeedTreatment{get{return Alignment;}set{Alignment=value;}}public Byte LineMode{get{return Alignment;}set{Alignment=value;}}
/// <summary>
/// All four names replace the whole VerticalAlign byte, which is 5 by default.
/// </summary>
public Byte WhiteSpaceMode{get{return VerticalAlign;}set{VerticalAlign=value;}}public Byte WhiteSpaceTreatment{get{return VerticalAlign;}set{VerticalAlign=value;}}public Byte Flags{get{return VerticalAlign;}set{VerticalAlign=value;}}public Byte WrapMode{get{return VerticalAlign;}set{VerticalAlign=value;}}
/// <summary>
/// All five names read Wrap, which is true after the fontSize constructor.
/// </summary>
public bool CollapseSpaces{get{return Wrap;}set{Wrap=value;}}public bool WhiteSpaceCollapse{get{return Wrap;}set{Wrap=value;}}public bool AutoSize{get{return Wrap;}set{Wrap=value;}}public bool Justify{get{return Wrap;}set{Wrap=value;}}public bool WordWrap{get{return Wrap;}set{Wrap=value;}}
public bool KerningEnabled{get{return Kerning;}set{Kerning=value;}}public bool UseKerning{get{return Kerning;}set{Kerning=value;}}
/// <summary>
/// Neither constructor sets Font, so both names return null until it is assigned, even when the
/// source format had a font.
/// </summary>
public IFont ResolvedFont{get{return Font;}set{Font=value;}}public IFont Font2{get{return Font;}set{Font=value;}}
public string Prefix;public string Suffix;
// unicode-bidi (1 normal, 2 embed, 3 bidi-override); the SVG elements set it as Anchor, TextAnchor or VerticalAlignment.
public Byte BidiOverride;public Byte UnicodeBidi{get{return BidiOverride;}set{BidiOverride=value;}}public Byte Anchor{get{return BidiOverride;}set{BidiOverride=value;}}public Byte TextAnchor{get{return BidiOverride;}set{BidiOverride=value;}}public Byte VerticalAlignment{get{return BidiOverride;}set{BidiOverride=value;}}
/// <summary>
/// Mode and HorizontalAlignment share TextTransform, and a copy starts with it at 0.
/// </summary>
public Byte TextTransform;public Byte Mode{get{return TextTransform;}set{TextTransform=value;}}public Byte HorizontalAlignment{get{return TextTransform;}set{TextTransform=value;}}
/// <summary>
/// No constructor sets or copies these three fields, so each starts at 0.
/// </summary>
public Byte GlyphOrientationHorizontal;public Byte GlyphOrientationVertical;public Byte DigitShaping;
}
}
