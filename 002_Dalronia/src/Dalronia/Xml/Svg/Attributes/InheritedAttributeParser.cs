/*
 * Defines an inherited numeric attribute whose effective value is found by walking up the node's
 * parent chain, with a number 1 as the fallback. Parse tries a number first and the inherit form
 * second, and reports an invalid value when both fail.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using System.Xml;

namespace Dalronia.Xml.Svg.Attributes
{
	using Attribute = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class InheritedAttributeParser : AttributeDefinition
    {
        internal InheritedAttributeParser(Tag firstTag, Tag secondTag)
            : base(firstTag, secondTag)
        {
        }

        protected override Attribute DefaultValue
        {
            get
            {
                // A new NumberAttribute is built on every read, so no caller shares the default
                // instance.
                return new Dalronia.Xml.Attributes.NumberAttribute(1d);
            }
        }
        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Walks from the node up through each parent; the first value whose Type is not 1 wins,
        /// otherwise the default of 1.
        /// </summary>
        public override Attribute GetEffectiveValue(Node node)
        {
            // A node with no value, or with one whose Type is 1, passes the lookup to its parent;
            // e.g. a child with Type 1 under a parent holding 0.5 yields the parent's 0.5.
            do
            {
                // Content.
                Attribute margorRight = node.Attributes.Get(this);

                // Inherited is true in this class, so a missing value never reaches the break;
                // only an override returning false would stop at the first node without the
                // attribute.
                if (margorRight != null)
                {
                    if (margorRight.Type != 1)
                        return margorRight;
                }
                // Inheritance.
                else if (!this.Inherited)
                    break;

                // Next.
                node = node.Parent;
            }
            while (node != null);

            // not found...
            return this.DefaultValue;
        }

        public override void Parse(ParseInput input, Node node, IXmlLineInfo lineInfo, NodeStyle style)
        {
            if (!TryParseNumber(input, node) && !TryReadInherit(input, node))
                ReportInvalidValue(input, node, lineInfo, style);
        }
    }
}
