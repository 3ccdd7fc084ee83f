/*
 * Recognises boolean attribute values in ten spellings: true/false, True/False, t/f, T/F and 1/0.
 * The attribute handler looks the raw value up in a static table that maps each spelling to a
 * shared token with code TrueCode (2) or FalseCode (3). When no keyword applies, it falls back to
 * ElementInfo.ValidateAttribute. The TextSlice overload reads an identifier and matches the same
 * spellings directly.
 */
using Dalronia.Core;

namespace Dalronia.XML.Shapes {
internal class BoolParser {
		public const int TrueCode = 2;
		public const int FalseCode = 3;

		private static readonly System.Collections.Hashtable keywords;
		public static readonly XmlTreeParser.AttributeParseHandler ParseDelegate;
		static BoolParser()
		 {
			ParseDelegate = new XmlTreeParser.AttributeParseHandler(Parse);
			keywords = new System.Collections.Hashtable(10);
			Token trueToken = new Token(2, "true");
			Token falseToken = new Token(3, "false");
			keywords[(TextSlice) "true"] = trueToken;
			keywords[(TextSlice) "false"] = falseToken;
			keywords[(TextSlice) "True"] = trueToken;
			keywords[(TextSlice) "False"] = falseToken;
			keywords[(TextSlice) "t"] = trueToken;
			keywords[(TextSlice) "f"] = falseToken;
			keywords[(TextSlice) "T"] = trueToken;
			keywords[(TextSlice) "F"] = falseToken;
			keywords[(TextSlice) "1"] = trueToken;
			keywords[(TextSlice) "0"] = falseToken;
		}
		private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			if (!CssValueParser.TryApplyKeyword(keywords, source, element, node)) {
				ElementInfo.ValidateAttribute(source, element, node);
			}
		}
		/// <summary>
		/// Returns false, with value false, when no identifier is read or the word is not one of
		/// the ten, so callers must check the return to tell false from failure.
		/// </summary>
		public static bool Parse(TextSlice text, ref int position, out bool value)
		 {
			value = false;
			System.Text.StringBuilder sb = CssValueParser.ReadIdentifier(text, ref position);
			if (sb == null) {
				return false;
			}
			switch (sb.ToString()) {
			case "1":
			case "true":
			case "True":
			case "t":
			case "T":
				value = true;
				return true;
			case "0":
			case "false":
			case "False":
			case "f":
			case "F":
				value = false;
				return true;
			default:
				return false;
			}
		}
}
}
