/*
 * Four keyword-valued layout attributes share one pattern: public constants equal the numbers
 * paired with keywords in a map from AttributeFactory.CreateAttributeMapFromPairs. Parse checks
 * the attribute text against that map with TryReadKeyword and calls ReportInvalidValue when it
 * fails. The types differ in their initial keyword and whether IsInherited is set.
 * WhiteSpaceAttribute also sets a bit on the node through ApplyFlags after a valid value.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using KeywordValueAttribute = Dalronia.Xml.IAttribute;
    public class WhiteSpaceAttribute : AttributeBase
    {
        /// <summary>
        /// Each constant must match the number paired with its keyword in values, so the two must
        /// be changed together.
        /// </summary>
        public const int Inherit = 0x00;
        public const int Ignore = 0x01;
        public const int Preserve = 0x02;
        public const int IgnoreIfBeforeLinefeed = 0x03;
        public const int IgnoreIfAfterLinefeed = 0x04;
        public const int IgnoreIfSurroundingLinefeed = 0x05;

        readonly StringKeyDictionary<KeywordValueAttribute> values = AttributeFactory
            .CreateAttributeMapFromPairs
            (
                0x00, "inherit",
                0x01, "ignore",
                0x02, "preserve",
                0x03, "ignore-if-before-linefeed",
                0x04, "ignore-if-after-linefeed",
                0x05, "ignore-if-surrounding-linefeed"
            );

        internal WhiteSpaceAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
            // The initial value is looked up by keyword text, so the string must appear exactly as
            // written in values.
            InitialValue = values["ignore-if-surrounding-linefeed"];
            // WhiteSpaceAttribute and TextAlignAttribute set IsInherited; HyphensAttribute and
            // RenderingIntentAttribute do not.
            IsInherited = true;
        }

        /// <summary>
        /// A valid value also marks the context through ApplyFlags; an invalid one leaves the
        /// context untouched.
        /// </summary>
        public override void Parse(ParseContext parseContext, IXmlNode context, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(parseContext, context, values))
            {
                // After an invalid value is reported, Parse returns early, so ApplyFlags is
                // skipped.
                ReportInvalidValue(parseContext, context, lineInfo, tree);
                return;
            }

            ApplyFlags(context);
        }

        public override void ApplyFlags(IXmlNode context)
        {
            // The OR leaves other bits of Depth intact, and repeated calls give the same result.
            // For example, Depth 1 becomes 5, and 5 stays 5.
            context.Depth |= 4;
        }
    }

    /// <summary>
    /// The keyword set holds ten values, from 0x00 to 0x09. Its initial value is "relative" and it
    /// is inherited by default.
    /// </summary>
    public class TextAlignAttribute : AttributeBase
    {
        public const int Inherit = 0x00;
        public const int Relative = 0x01;
        public const int Start = 0x02;
        public const int Center = 0x03;
        public const int End = 0x04;
        public const int Justify = 0x05;
        public const int Inside = 0x06;
        public const int Outside = 0x07;
        public const int Left = 0x08;
        public const int Right = 0x09;

        readonly StringKeyDictionary<KeywordValueAttribute> values = AttributeFactory
            .CreateAttributeMapFromPairs
            (
                0x00, "inherit",
                0x01, "relative",
                0x02, "start",
                0x03, "center",
                0x04, "end",
                0x05, "justify",
                0x06, "inside",
                0x07, "outside",
                0x08, "left",
                0x09, "right"
            );

        internal TextAlignAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
            InitialValue = values["relative"];
            IsInherited = true;
        }

        /// <summary>
        /// Only the keyword check happens here; no ApplyFlags override exists for this type.
        /// </summary>
        public override void Parse(ParseContext parseContext, IXmlNode context, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(parseContext, context, values))
            {
                ReportInvalidValue(parseContext, context, lineInfo, tree);
                return;
            }
        }
    }

    /// <summary>
    /// A three-keyword attribute whose initial value is "none".
    /// </summary>
    public class HyphensAttribute : AttributeBase
    {
        public const int Inherit = 0x00;
        public const int None = 0x01;
        public const int All = 0x02;

        readonly StringKeyDictionary<KeywordValueAttribute> values = AttributeFactory
            .CreateAttributeMapFromPairs(0x00, "inherit", 0x01, "none", 0x02, "all");

        internal HyphensAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
            InitialValue = values["none"];
        }

        public override void Parse(ParseContext parseContext, IXmlNode context, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(parseContext, context, values))
            {
                ReportInvalidValue(parseContext, context, lineInfo, tree);
                return;
            }
        }
    }

    /// <summary>
    /// The initial value is "auto". Keywords are hyphenated lower case, so text must match that
    /// exact form.
    /// </summary>
    public class RenderingIntentAttribute : AttributeBase
    {
        public const int Inherit = 0x00;
        public const int Auto = 0x01;
        public const int Perceptual = 0x02;
        public const int RelativeColorimetric = 0x03;
        public const int Saturation = 0x04;
        public const int AbsoluteColorimetric = 0x05;


        readonly StringKeyDictionary<KeywordValueAttribute> values = AttributeFactory
            .CreateAttributeMapFromPairs
            (
                0x00, "inherit",
                0x01, "auto",
                0x02, "perceptual",
                0x03, "relative-colorimetric",
                0x04, "saturation",
                0x05, "absolute-colorimetric"
            );

        internal RenderingIntentAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
            InitialValue = values["auto"];
        }

        public override void Parse(ParseContext parseContext, IXmlNode context, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(parseContext, context, values))
            {
                ReportInvalidValue(parseContext, context, lineInfo, tree);
                return;
            }
        }
    }
   
}
