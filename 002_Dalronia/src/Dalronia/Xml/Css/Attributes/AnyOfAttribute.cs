
/*
 * Parses an attribute by giving a list of compound readers to TryReadCompoundList, and reports an
 * invalid value when that returns false.
 */
namespace Dalronia.Xml.Css.Attributes {
	using IAttributeReader = Dalronia.Xml.Css.CompoundReader;
	public class AnyOfAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		private readonly IAttributeReader[] readers;

		internal AnyOfAttribute(Tag tag, Tag parentTag, params IAttributeReader[] readers)
			: base(tag, parentTag) {
			// The params array is kept as passed; it is not copied.
			this.readers = readers;
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadCompoundList(context, readers, node)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
