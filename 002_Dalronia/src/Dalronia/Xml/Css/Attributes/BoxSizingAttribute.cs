/*
 * Parses the box-sizing keywords inherit, content-box and border-box into values coded 0 to 2,
 * matching the constants, and reports any other value as invalid.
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
    public class BoxSizingAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int ContentBox = 1;
        public const int BorderBox = 2;

        /// <summary>
        /// CreateAttributeMap takes alternating code and keyword arguments, and each code must
        /// equal the constant above.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "content-box", 2, "border-box");

        internal BoxSizingAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
        }

        public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, element, keywords))
            {
                ReportInvalidValue(context, element, lineInfo, errors);
            }
        }
    }
}
