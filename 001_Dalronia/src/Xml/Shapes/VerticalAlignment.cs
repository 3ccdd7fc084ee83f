/*
 * Parses a vertical alignment attribute from ten hyphenated keywords, top through
 * bottom-center-baseline. A static table maps each keyword to a token whose code equals the
 * matching public constant, 2 through 11. Unrecognised values are passed to
 * ElementInfo.ValidateAttribute instead of being stored.
 */
using Dalronia.Core;

namespace Dalronia.XML.Shapes {
internal class VerticalAlignment {
		public const int Top = 2;
		public const int Middle = 3;
		public const int Bottom = 4;
		public const int TopCenter = 5;
		public const int MiddleCenter = 6;
		public const int BottomCenter = 7;
		public const int TopBaseline = 8;
		public const int BottomBaseline = 9;
		public const int TopCenterBaseline = 10;
		public const int BottomCenterBaseline = 11;

		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler ParseDelegate;
		static VerticalAlignment()
		 {
			ParseDelegate = new XmlTreeParser.AttributeParseHandler(Parse);
			// The initial capacity is TopCenterBaseline, whose value 10 equals the number of
			// keywords added below.
			keywords = new System.Collections.Hashtable(TopCenterBaseline);
			keywords[(TextSlice) "top"] = new Token(2, "top");
			keywords[(TextSlice) "middle"] = new Token(3, "middle");
			keywords[(TextSlice) "bottom"] = new Token(4, "bottom");
			keywords[(TextSlice) "top-center"] = new Token(5, "top-center");
			keywords[(TextSlice) "middle-center"] = new Token(6, "middle-center");
			keywords[(TextSlice) "bottom-center"] = new Token(7, "bottom-center");
			keywords[(TextSlice) "top-baseline"] = new Token(8, "top-baseline");
			keywords[(TextSlice) "bottom-baseline"] = new Token(9, "bottom-baseline");
			keywords[(TextSlice) "top-center-baseline"] = new Token(10, "top-center-baseline");
			keywords[(TextSlice) "bottom-center-baseline"] = new Token(11, "bottom-center-baseline");
		}
		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			if (!CssValueParser.TryApplyKeyword(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
}
}
