/*
 * Defines two parsers on the CssAttributeParser base, reached here through local aliases, so
 * AttributeName2 here means ParseContext and XmlNode means IXmlNode. Each tries n2FBB first and
 * then its own second check, and calls n23AB only when both return false.
 */
using System.Xml;

namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class PrimaryAttributeParser : PropertyAttributeBase
    {
        public PrimaryAttributeParser(Tag owner, Tag value)
            : base(owner, value)
        {
        }

        public override void Parse(AttributeName2 text, XmlNode e, IXmlLineInfo lineInfo, XmlTree element)
        {
            // Short-circuits, so n3ED6 runs only when n2FBB returns false.
            if (n2FBB(text, e) || n3ED6(text, e))
                return;
            n23AB(text, e, lineInfo, element);
        }
    }

    internal class SecondaryAttributeParser : PropertyAttributeBase
    {
        public SecondaryAttributeParser(Tag owner, Tag value)
            : base(owner, value)
        {
        }

        public override void Parse(AttributeName2 text, XmlNode e, IXmlLineInfo lineInfo, XmlTree element)
        {
            // Same order as the primary parser, with n3FC2 as the second check.
            if (n2FBB(text, e) || n3FC2(text, e))
                return;
            n23AB(text, e, lineInfo, element);
        }
    }
}
