/*
 * Maps the three font-variant keywords to Tokens with matching codes; Parse applies a known
 * keyword and otherwise hands the attribute to ValidateAttribute.
 */
using System.Collections;
using Dalronia.Core;
namespace Dalronia.XML.Css{internal class FontVariant{public const int Inherit=1;public const int
Normal=2;public const int SmallCaps=3;private static readonly Hashtable keywords;public static
readonly XmlTreeParser.AttributeParseHandler Parser=new XmlTreeParser.AttributeParseHandler(Parse);
/// <summary>
/// Keys are TextSlice casts of the keyword strings, and each Token pairs the code with its
/// spelling.
/// </summary>
static FontVariant(){keywords=new Hashtable(3);keywords[(TextSlice)"inherit"]=new Token(Inherit,
"inherit");keywords[(TextSlice)"normal"]=new Token(Normal,"normal");keywords[(TextSlice)"small-caps"]=
new Token(SmallCaps,"small-caps");}private static void Parse(XmlReaderBase
source,ElementInfo element,IXmlNode node){if(!CssValueParser.TryApplyKeyword(keywords,source,element,
node)){ElementInfo.ValidateAttribute(source,element,node);}}}}
