/*
 * A layout box that also acts as an attribute evaluator, converting units and resolving percentage
 * lengths against other boxes in the layout tree. GetScaledValue answers conversions to Scale
 * itself: points per pixel, the em size of the nearest content, and percentages. It passes every
 * other pair to UnitMath. A percentage given as an int state is split by DecodeKind into a length
 * kind and side flags. ResolveLengthValue then takes the reference size from the alignment, from
 * the parent's content box, or from the nearest block ancestor found by FindNearestBlock.
 */
using Dalronia.Formatting.Contents;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using CssAttributeKind = Dalronia.Xml.Css.AttributeKind;

namespace Dalronia.Formatting.Layout.Nodes
{
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using SideFlags = Dalronia.Alignment2;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using CollectionAction = Dalronia.Xml.Attributes.FillRule;
    internal class AttributeNode : LayoutBox, IAttributeEvaluator
    {
        public AttributeNode(LayoutBox other)
            : base(other)
        {
        }

        public AttributeNode(ContentLayoutBase options, ElementDescriptor style, LayoutBox parent, ContentElement content, IXmlNode source, Direction edges, ArrangeContext context)
            : base(options, style, parent, content, source, edges, context)
        {
        }
        public void HandleAttributeBegin(AttributeValue attribute, AttributeName name, IXmlNode node)
        {
        }
        public void HandleAttributeEnd(AttributeValue attribute, AttributeName name, IXmlNode node)
        {
        }

        public override BorderSettings CreateRenderer()
        {
            // Border settings are built only for a box whose style kind is zero and whose content
            // carries the Border flag; any other box, including one without content, gets null.
            if (Style.Kind == 0 && Content2 != null && (Content2.Layout.Flags & Dalronia.Text.TextFlags.Border) != 0)
            {
                BorderSettings ei = new BorderSettings();
                // Each side is switched on only when its own flag is set alongside Border.
                if ((Content2.Layout.Flags & Dalronia.Text.TextFlags.BorderTop) != 0)
                {
                    ei.HasTop = true;
                }
                if ((Content2.Layout.Flags & Dalronia.Text.TextFlags.BorderRight) != 0)
                {
                    ei.HasRight = true;
                }
                if ((Content2.Layout.Flags & Dalronia.Text.TextFlags.BorderBottom) != 0)
                {
                    ei.HasBottom = true;
                }
                return ei;
            }
            return null;
        }

        protected ContentElement OwningContent
        {
            get
            {
                // Starts at this box, so a box with its own content returns that; otherwise it
                // climbs parents until one has content, giving null past the root.
                LayoutBox i = this;
                while (i != null && i.Content2 == null) {  i = i.Parent; }
                if (i != null) { return i.Content2; }
                return null;
            }
        } 

        protected AttributeNode FindNearestBlock()
        {
            AttributeNode i = (AttributeNode)this.Parent;
            // Starts from the parent, never this box, and stops at the first ancestor that is a
            // non-inline container with a source node, or at any frame or page; null when the root
            // is passed.
            while (i != null && ((!i.Style.IsContainer || i.Style.Type == Dalronia.Formatting.Layout.ContentKind.Inline || i.Content2.SourceNode == null) && (i.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Frame && i.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Page)))
            {
                i = (AttributeNode)i.Parent;
            }
            return i;
        }

        private CssAttributeKind DecodeKind(object state, out SideFlags sides)
        {
            sides = SideFlags.None;
            // Only a boxed int carries an encoded kind; null or any other type yields Unknown with
            // no sides.
            if (state == null || !(state is int))
            {
                return CssAttributeKind.Unknown;
            }

            // The low eight bits hold the side flags and bits 8 to 27 the kind; for example 0x0302
            // gives sides 0x02 and kind 0x0300.
            sides = (SideFlags)((int)state & 0xff);
            return (CssAttributeKind)((int)state & 0x0FFFFF00);
        }

        #region IAttributeEvaluator Members

        public double GetScaledValue(AttributeKind from, AttributeKind to, object state)
        {
            // Only conversions to Scale are answered here; every other pair, and any from-kind not
            // listed below, falls through to UnitMath.GetFactor.
            if (to == AttributeKind.Scale)
            {
                switch (from)
                {
                    case AttributeKind.Factor:
                        // Points per pixel: at 96 pixels per inch this is 72 / 96 = 0.75.
                        return 72d / this.Options.Configuration.PixelsPerInch;

                    case AttributeKind.Em:
                        return this.OwningContent.Length;

                    case AttributeKind.Percent:
                        // A double state is the percentage itself, so 50.0 gives 0.5.
                        if (state is double)
                        {
                            return ((double)state) / 100;
                        }
                        SideFlags sides;
                        // Otherwise the state names what the percentage is of, and the reference
                        // length is divided by 100, so a NaN reference stays NaN.
                        CssAttributeKind ED = this.DecodeKind(state, out sides);
                        return this.ResolveLengthValue(ED, sides)/100;
                }
            }
            return UnitMath.GetFactor(from, to);
        }


        protected virtual double ResolveLengthValue(CssAttributeKind kind, SideFlags sides)
        {
            switch (kind)
            {
                // Font size and line height use the alignment's optimum; with no alignment the
                // result is NaN.
                case CssAttributeKind.FontSize:
                case CssAttributeKind.LineHeight:
                    Alignment dx = this.Align;
                    if (dx != null)
                    {
                        return dx.Source.Data.Optimum;
                    }
                    break;

                case CssAttributeKind.ParentSize:
                    // Measured on the parent's content box along the axis given by this box's end
                    // edge.
                    return this.Parent.Offsets.ContentBox.GetSize(this.Edges.End);
                
                case CssAttributeKind.Margin:
                case CssAttributeKind.Padding:
                case CssAttributeKind.Border:
                    // Box-edge percentages use the nearest block's content size along that block's
                    // own end edge.
                    AttributeNode of = this.FindNearestBlock();
                    if (of != null)
                    {
                        return of.Offsets.ContentBox.GetSize(of.Edges.End);
                    }
                    break;

                case CssAttributeKind.Indent:
                case CssAttributeKind.Offset:
                case CssAttributeKind.Extent:
                case CssAttributeKind.Position:
                    // These kinds measure along the side decoded from the state rather than along
                    // an edge.
                    AttributeNode dm = this.FindNearestBlock();
                    if (dm != null)
                    {
                        return dm.Offsets.ContentBox.GetSize((Side)sides);
                    }
                    break;

            }
            // NaN marks a kind with no reference, or a missing alignment or block.
            return double.NaN;
        }

        public double GetOperandValue(AttributeKind from, AttributeKind to, CollectionAction action, out AttributeKind result, object state)
        {
            // The action is passed on, but the state is not; both trailing arguments go as null.
            return UnitMath.Convert(from, to, action, out result, null, null);
        }


        public virtual AttributeValue SelectAttribute(AttributeValue[] attributes, Tag tag, object state)
        {
            // This base box selects none of the candidates; the method is virtual, so subclasses
            // can choose one.
            return null;
        }
        #endregion
    }
}
