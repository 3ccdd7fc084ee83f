/*
 * Accepts inherit or a single length; inherit is tried first, and if neither reader accepts the
 * text, the value is reported invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	public class IndentAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public IndentAttribute(Tag tag, Tag baseTag):base(tag, baseTag)
		{
		}
		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!this.TryReadInherit(context, node) && !this.TryReadLength(context, node))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
