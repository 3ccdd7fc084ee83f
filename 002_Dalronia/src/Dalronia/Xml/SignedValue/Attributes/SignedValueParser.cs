/*
 * Parses an attribute value into a two-item composite: a flag for whether the value starts with a
 * sign, followed by the value that ParseValue reads from that same position.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.ValueParsers;

namespace Dalronia.Xml.SignedValue.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class SignedValueParser : AttributeDefinition
	{
		internal SignedValueParser(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
		}

		public override void Parse(AttributeName2 value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
		{
			CompositeAttribute composite = new CompositeAttribute();

			int r = 0;

			if (value.SkipWhitespace(ref r))
			{
				// The sign is only checked here, not consumed, so r still points at it when
				// ParseValue starts reading.
				if (value[r] == '+' || value[r] == '-')
					composite.Items.Add(new BorderStyleAttribute(1, null));
				else
					composite.Items.Add(new BorderStyleAttribute(0, null));
			}
			
			AttributeValue attr;

			if ((attr = ParseValue(value, ref r, node)) != null)
				composite.Items.Add(attr);

			// If SkipWhitespace returned false, no flag was added, so the count cannot reach two
			// and the value is reported as invalid.
			if (r == value.Length && composite.Items.Count == 2)
				node.Attributes[this] = composite;
			else
				ReportInvalidValue(value, node, lineInfo, context);
		}
	}
}
