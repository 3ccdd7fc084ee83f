/*
 * Parses an attribute node as a list when the inherited list parser accepts it, and otherwise as a
 * single value.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class SchemaAttributeParser : EnumAttributeBase
	{
		#region Constructors

		internal SchemaAttributeParser(Tag firstTag, Tag secondTag) :
			base(firstTag, secondTag)
		{
		}

		#endregion

		#region Methods

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// A node accepted as a list is never also parsed as a single value.
			if (!ParseList(context, node))
			{
				ParseValue(context, node, lineInfo, tree);
			}
		}

		#endregion
	}
}
