/*
 * Parses a pagination mode from the keywords auto, paginate, bounded-in-one-dimension and
 * unbounded, starting as auto, and falls back to an expression for other text.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class PaginationModeAttribute : AttributeBase
    {
        public const int Auto = 1;
        public const int Paginate = 2;
        public const int BoundedInOneDimension = 3;
        public const int Unbounded = 4;
        /// <summary>
        /// Each keyword is paired with the number of the constant of the same name, 1 to 4.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "auto",
            2, "paginate",
            3, "bounded-in-one-dimension",
            4, "unbounded");

        /// <summary>
        /// IsInherited is not set here, unlike the link, shift and side attributes, so it keeps
        /// whatever AttributeBase gives it.
        /// </summary>
        internal PaginationModeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
            InitialValue = keywords["auto"];
        }

        public override void Parse(ParseContext context,
            IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, keywords))
            {
                ParseExpression(context, node, lineInfo, tree);
            }
        }
    }
}
