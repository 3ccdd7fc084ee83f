/*
 * Parses an attribute by trying ParseHex first and falling back to the inherited ParseCore only
 * when that returns false.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class AttributeParser : EnumAttributeBase
    {
        #region ctor

        /// <summary>
        /// Both tags go to the base parser unchanged.
        /// </summary>
        internal AttributeParser(Tag valueType, Tag refType)
            : base(valueType, refType)
        { }

        #endregion // ctor

        #region Methods

        public override void Parse(ParseContext context, IXmlNode source, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A true result ends parsing here, so ParseCore never also processes the same source.
            if (!ParseHex(context, source))
            {
                ParseCore(context, source, lineInfo, tree);
            }
        }

        #endregion // Methods
    }
}
