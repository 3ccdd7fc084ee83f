/*
 * A length attribute whose initial value is an absolute zero and which is inherited. A valid
 * inherit or length sets bit 8 on the owner, and its effective value is dropped when the base
 * attribute has type 0.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
    /*************************************************************/
    public class ZeroLength : AttributeBase
    {
        public ZeroLength(Tag parent, Tag element)
            : base(parent, element)
        {
            InitialValue = new Dalronia.Xml.Attributes.NumberAttribute(0, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
            Inherited = true;
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            // Tries inherit first and then a length; the value is reported only when both fail.
            if (!TryReadInherit(baseUri, owner) && !TryReadLength(baseUri, owner))
            {
                ReportInvalidValue(baseUri, owner, info, parser);
                return;
            }

            ApplyFlags(owner);
        }

        public override void ApplyFlags(IXmlNode owner)
        {
            // OR keeps the other bits, so a Depth of 64 becomes 72.
            owner.Depth |= 8;
        }

        public override IAttribute GetEffectiveValue(IXmlNode owner, IAttribute baseAttribute)
        {
            // A base attribute of type 0 yields null; any other type is passed through unchanged.
            if (baseAttribute.Type == 0)
                return null;

            return baseAttribute;
        }
    }
}
