namespace Dalronia.XML.Css
{
	/// <summary>
	/// Groups the value parsers used together for one attribute.
	/// </summary>
	internal class ParserTable : object {

		/// <summary>
		/// Each field copies the parser's delegate during type initialisation, so the source
		/// classes' static fields must be set by then.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler PrimaryParser = PrimaryValueParser.Parser;
		public static readonly XmlTreeParser.AttributeParseHandler SecondaryParser = AnyValueParser.Parser;
		public static readonly XmlTreeParser.AttributeParseHandler RootParser = AutoInheritParser.Parser;
	}
}
