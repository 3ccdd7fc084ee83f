using System;
using Dalronia.Drawing.Fonts;
namespace Dalronia.Unicode{internal class TextFormat{public IFontQuery FontQuery;public string Language=null;public string Country=null;public double FontSize;public double LineHeight;public Byte Alignment;public Byte VerticalAlign;public bool Wrap;public Byte FontStyle;public Byte FontWeight;public Byte FontVariant;public Byte Decoration;public bool Kerning=true;public IFont Font;public ITextUnit Element;public TextFormat(double fontSize){this.FontSize=fontSize;this.LineHeight=double.NaN;this.Alignment=3;this.VerticalAlign=5;this.Wrap=true;}public TextFormat(TextFormat source)
{this.FontQuery=source.FontQuery;
// The copy leaves Language, Country, Font and Element at their defaults; only these fields and
// FontQuery are carried over.
this.FontSize=source.FontSize;
this.LineHeight=source.LineHeight;
this.VerticalAlign=source.VerticalAlign;
this.Wrap=source.Wrap;
this.FontStyle=source.FontStyle;
this.Alignment=source.Alignment;
this.FontWeight=source.FontWeight;
this.FontVariant=source.FontVariant;
this.Decoration=source.Decoration;
this.Kerning=source.Kerning;
}}
}
