/*
 * Parses a plain number that defaults to 1.0, falling back to an expression when TryParseNumber
 * fails.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    public class ScaleAttribute : AttributeBase
    {
        public ScaleAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {
            // Built with no AttributeKind, unlike the 6.0 and 0 initial values of the spacing and
            // zero-length attributes.
            InitialValue = new LengthValue(1.0);
        }

        public override void Parse(ParseContext context, IXmlNode node, 
            IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryParseNumber(context, node))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
