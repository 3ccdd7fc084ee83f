/*
 * Parses attribute values that map fixed keywords to small integer codes. Each parser first tries
 * its keyword table, whose integers equal its public constants, and hands the value to
 * ParseReference when no keyword matches. The named-space parser tries a number before its
 * keyword.
 */
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using ReportAttribute = Dalronia.Xml.IAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using Dalronia.Xml.Svg;

    internal class WritingModeAttribute : StyleAttributeBase
    {
        public const int LrTb = 1;
        public const int RlTb = 2;
        public const int TbRl = 3;
        public const int Lr = 4;
        public const int Rl = 5;
        public const int Tb = 6;

        /// <summary>
        /// Pairs each writing-mode keyword with the constant of the same value, e.g. "rl-tb" with
        /// RlTb (2).
        /// </summary>
        private readonly StringKeyDictionary<ReportAttribute> _IntegerTokens = AttributeFactory.CreateAttributeMap(1, "lr-tb", 2, "rl-tb", 3, "tb-rl", 4, "lr", 5, "rl", 6, "tb");

        internal WritingModeAttribute(Tag name, Tag rename) : base(name, rename)
        {
        }

        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo info, ParseSettings settings)
        {
            // ParseReference runs only when TryReadKeyword reports no match.
            if (!TryReadKeyword(context, node, _IntegerTokens))
                ParseReference(context, node, info, settings);
        }
    }

    internal class AutoExactAttribute : StyleAttributeBase
    {
        public const int Auto = 1;
        public const int Exact = 2;

        /// <summary>
        /// "auto" maps to Auto (1) and "exact" to Exact (2).
        /// </summary>
        private readonly StringKeyDictionary<ReportAttribute> _IntegerTokens = AttributeFactory.CreateAttributeMap(1, "auto", 2, "exact");

        internal AutoExactAttribute(Tag name, Tag rename) : base(name, rename)
        {
        }

        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo info, ParseSettings settings)
        {
            if (!TryReadKeyword(context, node, _IntegerTokens))
                ParseReference(context, node, info, settings);
        }
    }
}

namespace Dalronia.Xml.Layout.MathAttributes
{
	using ReportAttribute = Dalronia.Xml.IAttribute;
    public class NamedSpaceAttribute2 : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int NamedSpace = 1;

        private readonly StringKeyDictionary<ReportAttribute> _IntegerTokens = AttributeFactory.CreateAttributeMap(1, "namedspace");

        internal NamedSpaceAttribute2(Tag name, Tag rename) : base(name, rename)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo info, XmlTree tree)
        {
            // Order matters: a numeric value wins, then the "namedspace" keyword, and
            // ParseReference runs only when both fail.
            if (!TryReadNumber(context, node) && !TryReadKeyword(context, node, _IntegerTokens))
                ParseReference(context, node, info, tree);
        }
    }
}
