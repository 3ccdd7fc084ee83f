/*
 * Parses a scope attribute whose keyword form is one of three short names, each mapped to an
 * integer code. Text that matches none of the names goes to the inherited generic value parser
 * instead.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Derives from CssAttributeParser through the EnumAttributeBase alias.
    /// </summary>
    public class ScopeAttribute : EnumAttributeBase
    {
        #region Constants

        public const int  Child = 0;
        public const int  Descendant = 1;
        public const int  Self = 2;

        #endregion

        #region Fields

        /// <summary>
        /// Pairs each code with its keyword: ch gives Child (0), des gives Descendant (1) and self
        /// gives Self (2). The map is built per instance.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue>  values = AttributeFactory.CreateAttributeMap (
            Child, "ch",
            Descendant, "des",
            Self, "self");

        #endregion

        #region Constructors

        internal ScopeAttribute (Tag ownerTag, Tag attributeTag) : base (ownerTag, attributeTag)
        {
        }

        #endregion

        #region Parsing

        public override void Parse (ParseContext context, IXmlNode node,
            IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ParseValue (context, node, lineInfo, tree);
        }

        #endregion
    }
}
