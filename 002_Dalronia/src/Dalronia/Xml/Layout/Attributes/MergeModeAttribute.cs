/*
 * Parsers for two inherited layout properties. MergeModeAttribute accepts merge or leave-separate.
 * FontMetricsAttribute accepts a length, inherit, or use-font-metrics.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class MergeModeAttribute : AttributeBase
    {
        public const int Merge = 1;
        public const int LeaveSeparate = 2;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(Merge, "merge", LeaveSeparate, "leave-separate");

        internal MergeModeAttribute(Tag localName, Tag namespaceName): base(localName, namespaceName)
        {
            // The initial value is the merge entry taken from the same keyword map that Parse
            // uses.
            this.InitialValue = this.keywords["merge"];
            this.Inherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Only the two keywords are accepted; any other text is reported as invalid.
            if (!this.TryReadKeyword(context, node, this.keywords))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class FontMetricsAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int UseFontMetrics = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", UseFontMetrics, "use-font-metrics");

        internal FontMetricsAttribute(Tag localName, Tag namespaceName): base(localName, namespaceName)
        {
            // Defaults to the use-font-metrics keyword, and like merge mode the value is
            // inherited.
            this.InitialValue = this.keywords["use-font-metrics"];
            this.Inherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A length is tried before the keywords.
            if (!this.TryReadLength(context, node) && !this.TryReadKeyword(context, node, this.keywords))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
