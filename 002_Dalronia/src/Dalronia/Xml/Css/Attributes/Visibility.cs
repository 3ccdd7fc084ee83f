/*
 * Parses the visibility property from three keywords, inherit, show and hide, mapped to codes 0 to
 * 2. Text matching none of them goes to the inherited generic value parser.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class Visibility : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        #region Constants

        public const int  Inherit = 0;
        public const int  Show = 1;
        public const int  Hide = 2;

        #endregion

        #region Fields

        /// <summary>
        /// Built per instance from code and keyword pairs.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue>  values = AttributeFactory.CreateAttributeMapFromPairs (
            Inherit, "inherit",
            Show, "show",
            Hide, "hide");

        #endregion

        #region Constructors

        public Visibility (Tag ownerTag, Tag attributeTag) : base (ownerTag, attributeTag)
        {
        }

        #endregion

        #region Parsing

        public override void Parse (ParseContext context, ElementNode node,
            IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            // ParseValue runs only when TryReadKeyword returns false, so a successful keyword read
            // ends parsing.
            if (!TryReadKeyword(context, node, values))
                ParseValue (context, node, lineInfo, errors);
        }

        #endregion
    }
}
