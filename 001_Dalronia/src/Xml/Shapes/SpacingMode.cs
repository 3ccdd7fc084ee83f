/*
 * Parses an attribute whose value must be tightening or tracking, mapping each through a static
 * table to token codes 2 and 3, which equal TighteningValue and TrackingValue; any other value
 * goes to ElementInfo.ValidateAttribute.
 */
using System.Collections;
using Dalronia.Core;

namespace Dalronia.XML.Shapes {
internal class SpacingMode {
		public const int TighteningValue = 2;
		public const int TrackingValue = 3;

		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler ParseDelegate;
		static SpacingMode()
		 {
			ParseDelegate = new XmlTreeParser.AttributeParseHandler(Parse);
			keywords = new System.Collections.Hashtable(2);
			keywords[(TextSlice) "tightening"] = new Token(2, "tightening");
			keywords[(TextSlice) "tracking"] = new Token(3, "tracking");
		}
		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			if (!CssValueParser.TryApplyKeyword(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
}
}
