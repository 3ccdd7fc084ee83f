using System.Collections;

namespace Dalronia.XML.Css
{
	/// <summary>
	/// Format:
	/// below | level | above | higher | lower | inherit
	/// 
	/// A keyword that is not listed is parsed as an expression.
	/// </summary>
	internal class VerticalLevelParser : object{

		//Constants for enums in this attribute 
		public const int Inherit = 1;
		/// <summary>
		/// Constants must stay equal to the token ids in the table below.
		/// </summary>
		public const int Below = 2;
		public const int Level = 3;
		public const int Above = 4;
		public const int Higher = 5;
		public const int Lower = 6;

		//Methods to parse attribute value 
		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);

		static VerticalLevelParser () {
			//attribute value ENUM hashtable; for faster access
			keywords = new System.Collections.Hashtable(6);
			// The table is built once in the static constructor and only read afterwards.
			keywords[(Dalronia.Core.TextSlice)"below"]		= new Token(2, "below");
			keywords[(Dalronia.Core.TextSlice)"level"]		= new Token(3, "level");
			keywords[(Dalronia.Core.TextSlice)"above"]		= new Token(4, "above");
			keywords[(Dalronia.Core.TextSlice)"higher"]	= new Token(5, "higher");
			keywords[(Dalronia.Core.TextSlice)"lower"]		= new Token(6, "lower");
			keywords[(Dalronia.Core.TextSlice)"inherit"]	= new Token(1, "inherit");
		}

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			//source - attribute being parsed (name, value...)
			//element - element the attribute belongs to
			//node - node receiving the parsed value
			if (!Dalronia.XML.CssValueParser.TryApplyKeywordOrExpression(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
	}
}
