/*
 * Parses an inherited spacing that starts at 6.0 in AttributeKind.Absolute2 and accepts a length,
 * a percentage or an expression.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    public class SpacingAttribute : AttributeBase
    {
        public SpacingAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {
            // Absolute2 is also the kind UnitResolverBase's Map methods request and the one its
            // factor table lists as 1.0.
            InitialValue = new LengthValue(6.0, AttributeKind.Absolute2);
            IsInherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, 
                IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A length is tried before a percentage, and an expression is the last resort.
            if (!TryParseLength(context, node) && !TryReadPercentage(context, node))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
