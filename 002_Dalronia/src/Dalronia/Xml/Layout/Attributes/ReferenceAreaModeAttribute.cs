/*
 * Parses a reference-area mode from inherit, none, reference-area or page, starting as none and
 * marked inherited; text that matches no keyword is parsed as an expression.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class ReferenceAreaModeAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int None = 1;
        public const int ReferenceArea = 2;
        public const int Page = 3;
        /// <summary>
        /// inherit is paired with 0, the Inherit constant, and the other three keywords with 1 to
        /// 3.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none",
            2, "reference-area",
            3, "page");

        internal ReferenceAreaModeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
            InitialValue = keywords["none"];
            IsInherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, 
            IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Keyword matching runs first, and ParseExpression is reached only when TryReadKeyword
            // returns false.
            if (!TryReadKeyword(context, node, keywords))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
