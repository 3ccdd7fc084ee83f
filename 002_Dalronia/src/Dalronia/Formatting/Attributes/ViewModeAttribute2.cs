/*
 * Parses a view-mode attribute into one of three int codes: "normal" 0, "pageBreakPreview" 1 or
 * "pageLayout" 2. Parse hands the values map to the inherited TryReadKeyword and calls
 * ReportInvalidValue when it returns false.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class ViewModeAttribute2 : EnumAttributeBase
    {
        /// <summary>
        /// Public consts are copied into code compiled against them, so renumbering needs those
        /// callers rebuilt.
        /// </summary>
        public const int Normal = 0;
        public const int PageBreakPreview = 1;
        public const int PageLayout = 2;

        /// <summary>
        /// Keys must match exactly in camel case. Any other value goes to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Normal, "normal",
                PageBreakPreview, "pageBreakPreview",
                PageLayout, "pageLayout");

        /// <summary>
        /// Internal; both tags pass unchanged to the base.
        /// </summary>
        internal ViewModeAttribute2(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree matter only on failure.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If lookup fails, the value is handed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
