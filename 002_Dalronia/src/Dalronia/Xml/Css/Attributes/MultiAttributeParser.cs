/*
 * Parses a value of one or two numbers into a list attribute on the node, unless TryReadInherit
 * handles it first. Leftover text, no numbers, or three or more numbers are reported as invalid.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    using Dalronia.Xml.Attributes;

	internal class MultiAttributeParser : CssAttributeParser
	{
        public MultiAttributeParser(Tag tag, Tag alternateTag): base(tag, alternateTag)
        {
        }
        public override void Parse(ValueReader value, StyleNode node, System.Xml.IXmlLineInfo lineInfo, ErrorCallback errors)
        {
            if (!TryReadInherit(value, node))
            {
                Dalronia.Xml.Attributes.ListAttribute list = new Dalronia.Xml.Attributes.ListAttribute();
                int position = 0;
                // Stops at the end of the value or at the first null from ReadNumberValue.
                while (position < value.Length)
                {
                    Dalronia.Xml.Attributes.NumberAttribute number = ReadNumberValue(value, ref position, node);
                    if (number == null)
                    {
                        break;
                    }
                    list.Items.Add(number);
                }
                // Two numbers spanning the whole value are stored under this parser; a third
                // number fails the count check.
                if (position == value.Length && list.Items.Count > 0 && list.Items.Count < 3)
                {
                    node.Attributes[this] = list;
                    return;
                }
                ReportInvalidValue(value, node, lineInfo, errors);
            }
        }
	}
}
