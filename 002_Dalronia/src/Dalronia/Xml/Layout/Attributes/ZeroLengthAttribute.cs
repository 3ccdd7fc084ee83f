/*
 * Parses a length that starts at 0 in AttributeKind.Absolute2, using TryReadLength and falling
 * back to an expression when that fails.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    public class ZeroLengthAttribute : AttributeBase
    {
        public ZeroLengthAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {
            // IsInherited is not set here, unlike the spacing attribute.
            InitialValue = new LengthValue(0, AttributeKind.Absolute2);
        }

        public override void Parse(ParseContext context, 
            IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadLength(context, node))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
