/*
 * Parses a property that is one of three xsl keywords, defaulting to xsl-any, or else a run of one
 * or more strings stored on the node as a string list.
 */
namespace Dalronia.Xml.Xsl.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    class PrecedingFollowingAttribute : PropertyAttributeBase {
        public const int Preceding = 1;
        public const int Following = 2;
        public const int Any = 3;
        private readonly Dalronia.Collections.ChoiceCollection<AttributeValue> choices =
            AttributeName.CreateChoices(
                1, @"xsl-preceding",
                2, @"xsl-following",
                3, @"xsl-any");

        internal PrecedingFollowingAttribute(Tag elementTag, Tag ownerTag)
            : base(elementTag, ownerTag) {
            InitialValue = choices[@"xsl-any"];
        }


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context) {
            // Strings are tried only when no keyword matches.
            if (!TryReadKeyword(value, node, choices)) {
                Dalronia.Xml.Attributes.StringListAttribute list =
                    new Dalronia.Xml.Attributes.StringListAttribute();

                // ParseString advances position by ref, so after the loop position shows how much
                // of the input was consumed.
                int position = 0;
                while (position < value.Length) {
                    Dalronia.Xml.Attributes.StringAttribute item =
                     Dalronia.Xml.Css.Attributes.CssAttributeParser.ParseString(value, ref position, node);

                    AttributeValue entry = item;
                    // A null result means no further string could be read at position, which ends
                    // the loop.
                    if (entry == null)
                        break;

                    list.Items.Add(entry);
                }

                // Accepts only when the whole input was consumed and at least one string was read;
                // empty input leaves Count at 0, and a trailing fragment ParseString rejects
                // leaves position short of Length, so both are reported as invalid.
                if (position == value.Length && list.Items.Count > 0) {
                    node.Attributes[this] = list;
                    return;
                }

                ReportInvalidValue(value, node, lineInfo, context);
            }
        }
    }
}
