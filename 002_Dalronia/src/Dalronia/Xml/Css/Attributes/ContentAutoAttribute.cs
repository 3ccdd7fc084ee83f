/*
 * Parses a value that is either a keyword, inherit or auto coded 0 and 1, or an integer, and
 * reports anything else; auto is the default.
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
    public class ContentAutoAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;

        private readonly AttributeValue defaultValue;
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto");

        /// <summary>
        /// Field initializers run before this body, so keywords is already filled when auto is
        /// looked up.
        /// </summary>
        public ContentAutoAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
            defaultValue = keywords["auto"];
        }

        protected override AttributeValue DefaultValue
        {
            get { return defaultValue; }
        }

        public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            // Keywords are tried first, and the value is reported only when the integer reading
            // also fails.
            if (!TryReadKeyword(context, element, keywords) && !TryReadInteger(context, element))
            {
                ReportInvalidValue(context, element, lineInfo, errors);
            }
        }
    }
}
