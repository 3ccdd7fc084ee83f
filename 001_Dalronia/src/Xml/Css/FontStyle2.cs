/*
 * Maps the four font-style keywords to Tokens carrying matching integer codes, and exposes Parse
 * to the XML tree parser through the shared Parser delegate.
 */
using System.Collections;
using Dalronia.Core;
namespace Dalronia.XML.Css{internal class FontStyle2{public const int Inherit=1;public const int
Normal=2;public const int Italic=3;public const int Oblique=4;private static readonly
Hashtable keywords;public static readonly XmlTreeParser.AttributeParseHandler Parser=
new XmlTreeParser.AttributeParseHandler(Parse);static
FontStyle2(){keywords=new Hashtable(4);keywords[(TextSlice)"inherit"]=new Token(Inherit,"inherit");
keywords[(TextSlice)"normal"]=new Token(Normal,"normal");keywords[(TextSlice)"italic"]=
new Token(Italic,"italic");keywords[(TextSlice)"oblique"]=new Token(Oblique,"oblique");}
/// <summary>
/// The keyword table is tried first; only when TryApplyKeyword returns false does the attribute go
/// to ValidateAttribute.
/// </summary>
private static void Parse(XmlReaderBase source,ElementInfo element,IXmlNode
node){if(!CssValueParser.TryApplyKeyword(keywords,source,element,node)){
ElementInfo.ValidateAttribute(source,element,node);}}}
}
