/*
 * Handles an attribute that takes auto or inherit. It calls TryApplyKeywordOrExpression with the
 * two-entry keyword table below, and hands the attribute to ElementInfo.ValidateAttribute when
 * that call returns false.
 */
namespace Dalronia.XML.Css
{
	/// <summary>
	/// Format: auto | inherit
	/// </summary>
	internal class AutoInheritParser : object {
		//Constants for enums in this attribute 
		public const int Inherit = 1;
		public const int Auto = 2;

		//Methods to parse attribute value 
		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);

		static AutoInheritParser () {
			keywords = new System.Collections.Hashtable(2);
			// Token codes 2 and 1 equal the Auto and Inherit constants above.
			keywords[(Dalronia.Core.TextSlice)"auto"] = new Token(2, "auto");
			keywords[(Dalronia.Core.TextSlice)"inherit"] = new Token(1, "inherit");
		}

		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
			if (!Dalronia.XML.CssValueParser.TryApplyKeywordOrExpression(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
	}
}
