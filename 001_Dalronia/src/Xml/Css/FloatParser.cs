using System.Collections;

namespace Dalronia.XML.Css
{
	/// <summary>
	/// Format: none | left | right | both | inherit
	/// 
	/// Examples:
	/// none
	/// left
	/// right
	/// both
	/// inherit
	/// </summary>
	internal class FloatParser : object {
		
		//Constants for enums in this attribute 
		public const int Inherit = 1;
		public const int None = 2;
		public const int Left = 3;
		public const int Right = 4;
		public const int Both = 5;

		//Methods to parse attribute value 
		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);

		static FloatParser () {
			//attribute value ENUM hashtable; for faster access
			keywords = new System.Collections.Hashtable(5);
			// Token ids match the constants above; inherit shares id 1 with the other keyword
			// parsers.
			keywords[(Dalronia.Core.TextSlice)"none"]		= new Token(2, "none");
			keywords[(Dalronia.Core.TextSlice)"left"]		= new Token(3, "left");
			keywords[(Dalronia.Core.TextSlice)"right"]		= new Token(4, "right");
			keywords[(Dalronia.Core.TextSlice)"both"]		= new Token(5, "both");
			keywords[(Dalronia.Core.TextSlice)"inherit"]	= new Token(1, "inherit");
		}

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			// Only keyword matching is done; anything else is reported.
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
	}
}
