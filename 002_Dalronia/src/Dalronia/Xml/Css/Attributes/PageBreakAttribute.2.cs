/*
 * Parses the page-break keywords inherit, auto, always, avoid, left and right into codes 0 to 5. A
 * valid keyword also sets bit 32 in the element's flags, while an invalid one is reported and
 * leaves the flags alone.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class PageBreakAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Always = 2;
        public const int Avoid = 3;
        public const int Left = 4;
        public const int Right = 5;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "always", 3, "avoid", 4, "left", 5, "right");

        public PageBreakAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
            // keywords is filled by its initializer before this body runs, so auto can be looked
            // up here.
            defaultValue = keywords["auto"];
        }

        public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, element, keywords))
            {
                ReportInvalidValue(context, element, lineInfo, errors);
                return;
            }
            ApplyFlags(element);
        }

        /// <summary>
        /// ORs in the bit, so the other flags are kept and calling it again changes nothing.
        /// </summary>
        public override void ApplyFlags(ElementNode element)
        {
            element.Flags |= 32;
        }
    }
}
