/*
 * Parses an optional "defer" prefix, a required alignment keyword and an optional meet-or-slice
 * keyword into a three-item list stored on the node. Slot 0 holds defer or null, slot 1 holds the
 * alignment, and slot 2 holds meet or slice. The constructor builds a default list from the same
 * keyword maps, and GetEffectiveValue falls back to that list when a node has no stored value.
 */
using System;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using Dalronia.Xml.Svg.Attributes;

namespace Dalronia.Xml.Svg.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class PreserveAspectRatioAttribute : AttributeDefinition
    {
        protected Dalronia.Xml.Attributes.ListAttribute defaultAspect;

        internal PreserveAspectRatioAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) 
        {
            // Field initializers run before this body, so alignValues and meetOrSliceValues are
            // already filled when they are read here.
            defaultAspect = new Dalronia.Xml.Attributes.ListAttribute(3);
            defaultAspect.Items.Add(null);
            defaultAspect.Items.Add(alignValues["xMidYMid"]);
            defaultAspect.Items.Add(meetOrSliceValues["meet"]);
        }

        public const int None = 1;
        public const int XMinYMin = 2;
        public const int XMidYMin = 3;
        public const int XMaxYMin = 4;
        public const int XMinYMid = 5;
        public const int XMidYMid = 6;
        public const int XMaxYMid = 7;
        public const int XMinYMax = 8;
        public const int XMidYMax = 9;
        public const int XMaxYMax = 10;

        public const int MeetValue = 11;
        public const int SliceValue = 12;
        public const int DeferValue = 13;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> alignValues = AttributeFactory.CreateAttributeMap(
            1, "none",
            2, "xMinYMin",
            3, "xMidYMin",
            4, "xMaxYMin",
            5, "xMinYMid",
            6, "xMidYMid",
            7, "xMaxYMid",
            8, "xMinYMax",
            9, "xMidYMax",
            10, "xMaxYMax");

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> meetOrSliceValues = AttributeFactory.CreateAttributeMap(
            11, "meet",
            12, "slice");

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            int pos = 0;
            Dalronia.Xml.Attributes.ListAttribute align = new Dalronia.Xml.Attributes.ListAttribute(3, s);
            for (int i = 0; i < align.Items.Capacity; i++)
                align.Items.Add(null);

            // The trailing space is part of the match, which is why pos moves by 6. For example,
            // "defer xMinYMin slice" leaves pos at the "x".
            if (s.SkipWhitespace(ref pos) && s.StartsWith("defer ", pos))
            {
                // The defer value is built directly here because neither keyword map holds it.
                align.Items[0] = new Dalronia.Xml.Attributes.AttributeValue(DeferValue, "defer");
                pos += 6;
            }
            else
                align.Items[0] = null;
            if ((align.Items[1] = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadKeyedValue(s, ref pos, tag, alignValues)) != null)
            {
                align.Items[2] = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadKeyedValue(s, ref pos, tag, meetOrSliceValues);
                // Meet is assumed when the second keyword is missing, so "xMidYMax" is stored as
                // [null, xMidYMax, meet].
                if (align.Items[2] == null)
                    align.Items[2] = meetOrSliceValues["meet"];
                // The list is stored only when SkipWhitespace reports no further text; trailing
                // text or a bad alignment falls through to the invalid-value report.
                if (!s.SkipWhitespace(ref pos))
                {
                    tag.Attributes[this] = align;
                    return;
                }
            }
            ReportInvalidValue(s, tag, xt, errors);
        }

        public override IAttributeValue GetEffectiveValue(Node node)
        {
            IAttributeValue value = node.Attributes.Get(this);
            // Every node without its own value receives the same shared default list.
            if (value == null) value = defaultAspect;
            return value;
        }
    }
}
