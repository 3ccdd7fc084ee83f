/*
 * Parses one of four keywords, first-starting-within-page, first-including-carryover,
 * last-starting-within-page or last-ending-within-page, with the first as the initial value; text
 * that matches none of them is parsed as an expression.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
    public class RetrieveBoundaryWithinTableAttribute : AttributeBase
    {
        public const int FirstStartingWithinPage = 1;
        public const int FirstIncludingCarryover = 2;
        public const int LastStartingWithinPage = 3;
        public const int LastEndingWithinPage = 4;
        /// <summary>
        /// Keywords map to 1 through 4 in the same order as the constants above.
        /// </summary>
        private readonly StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "first-starting-within-page",
            2, "first-including-carryover",
            3, "last-starting-within-page",
            4, "last-ending-within-page");

        /// <summary>
        /// IsInherited is left as AttributeBase sets it.
        /// </summary>
        internal RetrieveBoundaryWithinTableAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
            InitialValue = keywords["first-starting-within-page"];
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
