/*
 * Parses a text alignment value from the keywords left, center or right, stored as the constants
 * 1, 3 and 2; any other value is passed to ReportInvalidValue with its line info.
 */
namespace Dalronia.Xml.Alignment.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    using System.Xml;

    using Dalronia.Collections;
	using Dalronia.Xml;

    using X = Dalronia.Xml.Css.Attributes;

    public class TextAlignmentAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Left = 1;
        public const int Right = 2;
        public const int Center = 3;

        /// <summary>
        /// Built from alternating constant and keyword arguments; lookup is by keyword, so the
        /// argument order does not matter.
        /// </summary>
        readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMapFromPairs
        (
            Left, "left", Center, "center", Right, "right"
        );

        public TextAlignmentAttribute(Tag namespaceName, Tag localName)
            : base(namespaceName, localName)
        {
        }

        #region Base Class Methods
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
        #endregion
    }
}
