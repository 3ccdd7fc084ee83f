/*
 * Parses inherit, auto or fixed into codes 0 to 2 matching the constants and reports anything
 * else; auto is the default value.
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
    public class SizeModeAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Fixed = 2;

        private readonly AttributeValue defaultValue;
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "fixed");

        public SizeModeAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
            // Relies on keywords being built by its field initializer, which runs before this
            // body.
            defaultValue = keywords["auto"];
        }

        public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, element, keywords))
            {
                ReportInvalidValue(context, element, lineInfo, errors);
            }
        }

        /// <summary>
        /// Returns the object the keyword map holds for auto, not a separately built value.
        /// </summary>
        protected override AttributeValue DefaultValue
        {
            get { return defaultValue; }
        }
    }
}
