/*
 * Parses a writing mode value against ten keywords coded 0 to 9: inherit, the four-part directions
 * such as lr-tb and bt-rl, and the two-letter forms lr, rl and tb. A value outside the table goes
 * to ReportInvalidValue, and no ApplyFlags call follows a successful read.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Styles;
    using System.Runtime.CompilerServices;
    using System.Xml;

    public class WritingModeProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int LrTb = 1;
        public const int RlTb = 2;
        public const int TbRl = 3;
        public const int TbLr = 4;
        public const int BtLr = 5;
        public const int BtRl = 6;
        public const int Lr = 7;
        public const int Rl = 8;
        public const int Tb = 9;
        /// <summary>
        /// lr-tb and lr are separate entries, with codes 1 and 7.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 0, "inherit", 1, "lr-tb", 2, "rl-tb", 3, "tb-rl", 4, "tb-lr", 5, "bt-lr", 6, "bt-rl", 7, "lr", 8, "rl", 9, "tb" });

        internal WritingModeProperty(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }
    }
}
