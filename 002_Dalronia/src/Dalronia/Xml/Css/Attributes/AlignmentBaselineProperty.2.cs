/*
 * Parses alignment-baseline keywords into numeric codes and works out which alignment applies to a
 * node. Read matches a token against the keyword table built by the constructor. ResolveAlignment
 * picks the node's own value, a keyword derived from the attribute stored under key 854, or the
 * auto fallback.
 */
using System;
namespace Dalronia.Xml.Css.Attributes
{
	using ValueAttribute = Dalronia.Xml.IAttribute;
    public class AlignmentBaselineProperty : ValueListProperty
    {
        /// <summary>
        /// Keyword codes; each keyword added in the constructor carries the code of the constant
        /// with the matching name, and UseScript has no keyword in the table.
        /// </summary>
        public const int UseScript = 0;
        public const int Auto = 1;
        public const int Baseline = 2;
        public const int BeforeEdge = 3;
        public const int TextBeforeEdge = 4;
        public const int Central = 5;
        public const int Middle = 6;
        public const int AfterEdge = 7;
        public const int TextAfterEdge = 8;
        public const int Ideographic = 9;
        public const int Alphabetic = 10;
        public const int Hanging = 11;
        public const int Mathematical = 12;
        public const int Top = 13;
        public const int Bottom = 14;
        public const int TextTop = 15;
        public const int TextBottom = 16;
        private readonly global::Dalronia.Xml.Collections.KeywordValueCollection values = new global::Dalronia.Xml.Collections.KeywordValueCollection();

        internal AlignmentBaselineProperty(global::Dalronia.Tag tag, global::Dalronia.Tag ownerTag) : base(tag, ownerTag, false, KeywordMode.Enumerated)
        {
            // The auto entry returned by Add becomes the fallback that ResolveAlignment returns
            // when nothing more specific applies.
            fallback = values.Add(
                "auto",
                1);
            values.Add(
                "baseline",
                2);
            values.Add(
                "before-edge",
                3);
            values.Add(
                "text-before-edge",
                4);
            values.Add(
                "central",
                5);
            values.Add(
                "middle",
                6);
            values.Add(
                "after-edge",
                7);
            values.Add(
                "text-after-edge",
                8);
            values.Add(
                "ideographic",
                9);
            values.Add(
                "alphabetic",
                Alphabetic);
            values.Add(
                "hanging",
                Hanging);
            values.Add(
                "mathematical",
                Mathematical);
            values.Add(
                "top",
                Top);
            values.Add(
                "bottom",
                Bottom);
            values.Add(
                "text-top",
                TextTop);
            values.Add(
                "text-bottom",
                TextBottom);
        }

        protected internal override bool Read(
            ParseContext context,
            ref int position,
            ref int end,
            bool strict,
            IXmlNode node,
            out ValueAttribute value)
        {
            // Only the keywords in values are accepted here.
            return ReadKeyword(
                context,
                ref position,
                ref end,
                strict,
                out value,
                values);
        }

        /// <summary>
        /// Checks in order: a null node or clear Depth bit, the node's own attribute, then the
        /// attribute under key 854.
        /// </summary>
        public override ValueAttribute ResolveAlignment(IXmlNode node)
        {
            // Nodes whose Depth lacks bit 128 get the fallback: Depth 130 (128 + 2) goes on, Depth
            // 5 stops here.
            if (node == null || (node.Depth & 128) == 0)
            {
                return fallback;
            }
            ValueAttribute own;
            // A value set on the node itself wins over anything derived.
            if ((own = node.Attributes.Get(this)) != null)
            {
                return own;
            }
            ValueAttribute dominant;
            // With no attribute under key 854 either, the fallback applies.
            if ((dominant = node.Attributes.Get(854)) == null)
            {
                return fallback;
            }
            // The type of that attribute picks the keyword: 10 gives the fallback, 7 before-edge,
            // 5 text-before-edge, 9 central, 2 middle, 8 after-edge, 6 text-after-edge, and any
            // other type baseline.
            switch (dominant.Type)
            {
            case 10:
                return fallback;
            case 7:
                return values[
                    "before-edge"];
            case 5:
                return values[
                    "text-before-edge"];
            case 9:
                return values[
                    "central"];
            case 2:
                return values[
                    "middle"];
            case 8:
                return values[
                    "after-edge"];
            case 6:
                return values[
                    "text-after-edge"];
            default:
                return values[
                    "baseline"];
            }
        }
    }
}
