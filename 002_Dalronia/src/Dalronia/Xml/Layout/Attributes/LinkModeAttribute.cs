/*
 * Parses a two-keyword attribute, link or no-link, that starts as no-link and is marked inherited;
 * any other text is parsed as an expression.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class LinkModeAttribute : AttributeBase
    {
        public const int Link = 1;
        public const int NoLink = 2;
        /// <summary>
        /// The number paired with each keyword matches the Link or NoLink constant.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "link",
            2, "no-link");

        internal LinkModeAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {
            InitialValue = keywords["no-link"];
            IsInherited = true;
        }

        public override void Parse(ParseContext context,
            IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // ParseExpression is reached only when TryReadKeyword returns false.
            if (!TryReadKeyword(context, node, keywords))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
