/*
 * Parses a spacing value into a list of four lengths, padding with relative defaults of 0.25,
 * 0.13, 0.25 and 0.13. Parse reads comma-separated numbers; an empty slot between commas takes the
 * default for its position, and positions never reached are filled in afterwards.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes {
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	class SpacingAttribute : AttributeParserBase {
    private AttributeValueList defaults =
      new AttributeValueList(new AttributeValue[] {
        new LengthValue(0.25, AttributeKind.Relative),
        new LengthValue(0.13, AttributeKind.Relative),
        new LengthValue(0.25, AttributeKind.Relative),
        new LengthValue(0.13, AttributeKind.Relative)});

    internal SpacingAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {}

    protected override AttributeValue DefaultValue {
      get { return defaults; }
    }

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
      int cur = 0;
      AttributeValueList border = new AttributeValueList();

      while (context.HasMore(ref cur)) {
        AttributeValueItem borderEntry;

        if ((borderEntry = ReadNumberOnly(context, ref cur)) != null) {
          border.Items.Add(borderEntry);
          context.TrySkip(',', ref cur);
        }
        else if (context.TrySkip(',', ref cur)) {
          // For "1,,2" the second slot is empty, so it gets defaults[1], which is 0.13; the count
          // check keeps the index inside the four defaults.
          if (border.Items.Count < 4)
            border.Items.Add(defaults[border.Items.Count]);
        }
        else break;
      }

      // Input "1" becomes 1, 0.13, 0.25, 0.13.
      for (int i = border.Items.Count; i < 4; ++i)
        border.Items.Add(defaults[i]);

      node.Attributes[this] = border;
    }
	}
}
