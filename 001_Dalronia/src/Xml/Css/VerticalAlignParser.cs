using System.Collections;
using Dalronia.XML;

namespace Dalronia.XML.Css
{
	/// <summary>
	/// Format:
	/// vertical-align: top | bottom | inherit
	/// 
	/// Examples:
	/// vertical-align: top;
	/// vertical-align: bottom;
	/// </summary>
	internal class VerticalAlignParser : object{
		public const int Inherit = 1;
		public const int Top = 2;
		public const int Bottom = 3;

		//Methods to parse attribute value 
		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);

		static VerticalAlignParser () {
			//attribute value ENUM hashtable; for faster access
			keywords = new System.Collections.Hashtable(3);
			// Token ids match the Top, Bottom and Inherit constants above.
			keywords[(Dalronia.Core.TextSlice)"top"]		= new Token(2, "top");
			keywords[(Dalronia.Core.TextSlice)"bottom"]	= new Token(3, "bottom");
			keywords[(Dalronia.Core.TextSlice)"inherit"]	= new Token(1, "inherit");
		}

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			// Only keyword matching is done, so lengths and other values are reported as invalid.
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
	}
}
