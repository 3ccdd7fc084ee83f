/*
 * Parses a reference value as one identifier read from the start of the text. On success the
 * identifier is stored on the node under this parser, and the node is registered in the tree's
 * attribute map keyed by the identifier's text.
 */
namespace Dalronia.Formatting.Attributes
{
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ParseContext = Dalronia.Xml.ParseContext;
	public class ReferenceAttribute : AttributeParserBase
	{
		internal ReferenceAttribute(Tag tag, Tag baseTag):base(tag, baseTag)
		{
		}
		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			int position = 0;
			Dalronia.Xml.Attributes.StringAttribute identifier = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadIdentifier(context, ref position, node);
			// The value is kept only when an identifier was read and SkipWhitespace returns false;
			// otherwise the node and tree stay unchanged and nothing is reported.
			if (identifier != null && !context.SkipWhitespace(ref position))
			{
				node.Attributes[this] = identifier;
				tree.Attributes[identifier.Value] = node;
			}
		}
	}
}
