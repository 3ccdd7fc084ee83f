/*
 * Keyword-valued layout attributes, each holding a map from keyword string to attribute value that
 * AttributeFactory.CreateAttributeMap builds from alternating number and keyword arguments, with
 * public constants matching those numbers. Parse tries to read the node's value as one of the
 * map's keywords and reports an invalid value otherwise; the scaling attribute tries a length
 * first. Each constructor picks the initial value from the same map, and all but the scaling
 * attribute mark themselves as inherited.
 */
namespace Dalronia.Xml.Layout.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class BaselineAttribute : AttributeBase {
        public const int Inherit = 0;
        public const int Before = 1;
        public const int Baseline = 2;

        /// <summary>
        /// Each number is paired with the keyword after it, so "inherit" maps to 0 = Inherit and
        /// "baseline" to 2 = Baseline.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(0,
                        "inherit",
                        1,
                        "before", 2,
                        "baseline");

        internal BaselineAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
            // The default is the "before" keyword, the entry numbered 1 = Before.
            InitialValue = values["before"];
            Inherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }
    }

    public class LeaderAttribute : AttributeBase {
        public const int Inherit = 0;
        public const int Space = 1;
        public const int Rule = 2;
        public const int Dots = 3;
        public const int UseContent = 4;

        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(0, "inherit", 1, "space",
                        2, "rule", 3, "dots",
                        4, "use-content");

        internal LeaderAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
            // The default is "space", numbered 1 = Space.
            InitialValue = values["space"];
            Inherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }
    }

    public class LineBreakAttribute : AttributeBase {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int CharacterByCharacter = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(0, "inherit", 1,
                        "auto", 2,
                        "character-by-character");

        internal LineBreakAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
            InitialValue = values["auto"];
            Inherited = true;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            if (!TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
                return;
            }
            // Flags are set only after a successful keyword read; on an invalid value the method
            // returns early and the node's Depth is left unchanged.
            ApplyFlags(node);
        }

        public override void ApplyFlags(IXmlNode node) {
            // ORs the value 4 into node.Depth and leaves its other bits as they are, so calling it
            // more than once has the same effect as calling it once.
            node.Depth |= 4;
        }
    }

    public class ScalingAttribute : AttributeBase {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int ScaleToFit = 2;
        public const int ScaleDownToFit = 3;
        public const int ScaleUpToFit = 4;

        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue>
        values =
                AttributeFactory.
                CreateAttributeMap(0, "inherit", 1,
                        "auto", 2,
                        "scale-to-fit", 3,
                        "scale-down-to-fit",
                        4,
                        "scale-up-to-fit");

        internal ScalingAttribute(Tag tag, Tag parentTag)
          : base(tag, parentTag) {
            // Unlike the other three attributes, Inherited is not set here.
            InitialValue = values["auto"];
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree settings) {
            // A length is tried before the keywords, so a value that reads as a length never
            // reaches the keyword map; the value is reported only when both reads fail.
            if (!TryReadLength(context, node)
              && !TryReadKeyword(context, node, values)) {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
        }
    }
}
