/*
 * Defines five keyword-valued layout attributes. Each maps its allowed keywords to small integer
 * constants and takes its initial value from that map. Parse reads a keyword and reports anything
 * else as invalid, and only PositionType goes on to set a flag on the owning node after a valid
 * value. Attributes that accept inherit give it the value 0, and their other keywords count up
 * from 1.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
    /*************************************************************/
    /* Values: inherit | uniform | non-uniform */
    /* Initial: uniform */
    public class SpacePrecedence : AttributeBase
    {
        public const int Inherit = 0;
        public const int Uniform = 1;
        public const int NonUniform = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Uniform, "uniform",
            NonUniform, "non-uniform");

        internal SpacePrecedence(Tag parent, Tag element)
            : base(parent, element)
        {
            // Unlike BorderStyle2, this constructor does not set Inherited; it sets only the
            // initial value.
            InitialValue = keywords["uniform"];
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            // An unknown keyword is reported; no flag step follows in either case.
            if (!TryReadKeyword(baseUri, owner, keywords))
                ReportInvalidValue(baseUri, owner, info, parser);
        }
    }

    /*************************************************************/
    /* Values: first-starting | first-including-carryover | */
    /*	last-starting | last-ending */
    /* Initial: first-starting */
    public class RetrieveBoundary : AttributeBase
    {
        /// <summary>
        /// This attribute has no inherit keyword and no 0 value, so its numbering starts at 1.
        /// </summary>
        public const int FirstStarting = 1;
        public const int FirstIncludingCarryover = 2;
        public const int LastStarting = 3;
        public const int LastEnding = 4;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            FirstStarting, "first-starting",
            FirstIncludingCarryover, "first-including-carryover",
            LastStarting, "last-starting",
            LastEnding, "last-ending");

        internal RetrieveBoundary(Tag parent, Tag element)
            : base(parent, element)
        {
            // The initial value is the first-starting entry of the same map that Parse uses.
            InitialValue = keywords["first-starting"];
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            if (!TryReadKeyword(baseUri, owner, keywords))
                ReportInvalidValue(baseUri, owner, info, parser);
        }
    }

    /*************************************************************/
    /* Values: page | page-sequence | document */
    /* Initial: page-sequence */
    public class ScopeLevel : AttributeBase
    {
        public const int Page = 1;
        public const int PageSequence = 2;
        public const int Document = 3;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            Page, "page",
            PageSequence, "page-sequence",
            Document, "document");

        internal ScopeLevel(Tag parent, Tag element)
            : base(parent, element)
        {
            // Starts as page-sequence, the value with constant 2.
            InitialValue = keywords["page-sequence"];
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            if (!TryReadKeyword(baseUri, owner, keywords))
                ReportInvalidValue(baseUri, owner, info, parser);
        }
    }

    /*************************************************************/
    /* Values: inherit | static | relative */
    /* Initial: static */
    public class PositionType : AttributeBase
    {
        public const int Inherit = 0;
        public const int Static = 1;
        public const int Relative = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            Inherit, "inherit", 
            Static, "static",
            Relative, "relative");

        internal PositionType(Tag parent, Tag element)
            : base(parent, element)
        {
            InitialValue = keywords["static"];
        }

        /// <summary>
        /// Only a valid keyword reaches ApplyFlags; an invalid one is reported, and the method
        /// returns before any flag is set.
        /// </summary>
        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            if (!TryReadKeyword(baseUri, owner, keywords))
            {
                ReportInvalidValue(baseUri, owner, info, parser);
                return;
            }

            ApplyFlags(owner);
        }

        /// <summary>
        /// Sets bit 64 of owner.Depth with OR and keeps bits already set, so a Depth of 8 becomes
        /// 72 and a second call changes nothing.
        /// </summary>
        public override void ApplyFlags(IXmlNode owner)
        {
            owner.Depth |= 64;
        }
    }

    /*************************************************************/
    /* Values: inherit | all | normal | non-blank */
    /* Initial: all */
    public class WhitespaceHandling2 : AttributeBase
    {
        public const int Inherit = 0;
        public const int All = 1;
        public const int Normal = 2;
        public const int NonBlank = 3;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            Inherit, "inherit", 
            All, "all", 
            Normal, "normal", 
            NonBlank, "non-blank");

        internal WhitespaceHandling2(Tag parent, Tag element)
            : base(parent, element)
        {
            // Starts as all, the value with constant 1.
            InitialValue = keywords["all"];
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            // Valid values set no flag, unlike PositionType.
            if (!TryReadKeyword(baseUri, owner, keywords))
                ReportInvalidValue(baseUri, owner, info, parser);
        }
    }
}
