/*
 * Parses border-spacing as either inherit or a list of one or two numbers that must use up the
 * whole text; anything else is reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	public class BorderSpacingProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public BorderSpacingProperty(Tag tag, Tag baseTag):base(tag, baseTag)
		{
		}
		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!this.TryReadInherit(context, node))
			{
				Dalronia.Xml.Attributes.ListAttribute list = new Dalronia.Xml.Attributes.ListAttribute();
				int position = 0;
				// Numbers are read one after another until ReadNumber returns null or the text
				// ends.
				while (position < context.Length)
				{
					Dalronia.Xml.Attributes.LengthAttribute number = ReadNumber(context, ref position, node);
					if (number == null)
					{
						break;
					}
					Dalronia.Xml.IAttribute item = number;
					list.Items.Add(item);
				}
				// For example, two numbers that reach the end are stored as a two-item list, while
				// three numbers or trailing text that is not a number are reported invalid.
				if (position == context.Length && list.Items.Count > 0 && list.Items.Count < 3)
				{
					node.Attributes[this] = list;
				}
				else
				{
					this.ReportInvalidValue(context, node, lineInfo, tree);
				}
			}
		}
	}
}
