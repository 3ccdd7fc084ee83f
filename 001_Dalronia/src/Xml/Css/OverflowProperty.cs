/*
 * Parses the overflow property: TryApplyKeyword looks the attribute up in a table of five
 * keywords, and ValidateAttribute takes any value it rejects.
 */
namespace Dalronia.XML.Css
{
	using System.Collections;

	using Dalronia.Core;

	internal class OverflowProperty
	{
		public const int    Inherit           =   1;
		public const int    Visible         =   2;
		public const int    Hidden          =   3;
		public const int    Scroll           =   4;
		public const int    Auto            =   5;

		private static readonly Hashtable   Keywords   =   new Hashtable (5);

		public static readonly XmlTreeParser.AttributeParseHandler  Parser   =   new XmlTreeParser.AttributeParseHandler(Parse);

		static OverflowProperty()
		{
			// Each token code equals the constant of the same name; the indexer stores them, so a
			// repeated key would replace the earlier entry instead of throwing.
			Keywords[(TextSlice) "visible"]  =   new Token(2, "visible");
			Keywords[(TextSlice) "hidden"]   =   new Token(3, "hidden");
			Keywords[(TextSlice) "scroll"]   =   new Token(4, "scroll");
			Keywords[(TextSlice) "auto"]     =   new Token(5, "auto");
			Keywords[(TextSlice) "inherit"]  =   new Token(1, "inherit");
		}

		private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Keywords, source, context, node))
				ElementInfo.ValidateAttribute(source, context, node);
		}
	}
}
