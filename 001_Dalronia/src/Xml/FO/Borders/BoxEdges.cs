/*
 * Holds the four edge distances of an area (margins, spaces or indents) in flow-relative slots
 * (before, after, start, end) tied to one Orientation. The Left, Right, Top and Bottom properties
 * translate absolute sides into those slots from the orientation's start and end directions, so
 * code written in page terms and code written in flow terms read and write the same storage. The
 * element constructor gathers raw, unresolved Dimension values from an element's attributes and
 * its margin shorthand. ResolveFrom must then run to initialise each stored value by its kind
 * against an alignment context.
 */
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using ResolveContext = Dalronia.Xml.IContext;
namespace Dalronia.Xml.FO.Borders
{
    #region Using Directives

    using System;

    using Dalronia.Core;
    using Dalronia.Xml;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.Flow.Iterators;

    #endregion

    internal class BoxEdges
    {
        /// <summary>
        /// Flow-relative slots. During the element constructor a null slot means nothing has filled
        /// it yet, and each later step writes only into null slots.
        /// </summary>
        public Dimension BeforeEdge;
        public Dimension AfterEdge;
        public Dimension Start;
        public Dimension End;

        /// <summary>
        /// Read by every absolute-side accessor on each get and set; being readonly, the mapping
        /// from absolute sides to slots stays fixed for the object's life.
        /// </summary>
        public readonly Orientation Context;

        public BoxEdges(Orientation Direction)
        {
            this.Context = Direction;
            // ResolveFrom reads Type on all four slots, so this constructor leaves none of them
            // null.
            this.BeforeEdge = AfterEdge = this.Start = this.End = Dimension.None;
        }

        public BoxEdges(Orientation Direction, Dimension beforeEdge, Dimension afterEdge, Dimension Start, Dimension End)
        {
            this.Context = Direction;
            this.BeforeEdge = beforeEdge;
            this.AfterEdge = afterEdge;
            this.Start = Start;
            this.End = End;
        }

        /// <summary>
        /// Takes the orientation from the parent's block progression, reads the element's
        /// attributes through the element constructor, then resolves the values at once, so the
        /// result is ready for layout.
        /// </summary>
        public BoxEdges(AlignmentContext alignment, FoElement element) : this(alignment.Parent.BlockProgression, element)
        {
            ResolveFrom(alignment);
        }

        public BoxEdges(Dimension Left, Dimension Right, Dimension Bottom, Dimension Top, Orientation orientation)
        {
            // Context is assigned first because the Left/Right/Top/Bottom setters below consult it
            // to pick a slot; note the parameter order is Left, Right, Bottom, Top.
            Context = orientation;
            this.Left = Left;
            this.Right = Right;
            this.Top = Top;
            this.Bottom = Bottom;
        }

        /// <summary>
        /// Goes through the five-argument constructor with this object's orientation and slot
        /// values, so the copy maps absolute sides exactly as the original does.
        /// </summary>
        public BoxEdges Clone()
        {
            return new BoxEdges(this.Context, this.BeforeEdge, this.AfterEdge, this.Start, this.End);
        }

        public Dimension this[SideKind index]
        {
            get
            {
                // SideKind.Backward selects the before slot. Any SideKind not listed reads as
                // null, and the setter silently ignores it.
                switch (index)
                {
                    case SideKind.Backward:
                        return BeforeEdge;
                    case SideKind.AfterEdge:
                        return AfterEdge;
                    case SideKind.Start:
                        return Start;
                    case SideKind.End:
                        return End;
                    default:
                        return null;
                }
            }
            set
            {
                switch (index)
                {
                    case SideKind.Backward:
                        this.BeforeEdge = value;
                        break;
                    case SideKind.AfterEdge:
                        this.AfterEdge = value;
                        break;
                    case SideKind.Start:
                        this.Start = value;
                        break;
                    case SideKind.End:
                        this.End = value;
                        break;
                }
            }
        }

        public Dimension Left
        {
            get
            {
                // If EndDirection is Right2 the left side is the before slot, if it is Left2 it is
                // the after slot; otherwise it is Start when StartDirection is Right2, else End.
                // Right takes the opposite slot in every branch, so left and right never share a
                // slot; e.g. with EndDirection Right2, Left is BeforeEdge and Right is AfterEdge.
                if (this.Context.EndDirection == FlowDirection.Right2) return this.BeforeEdge;
                else if (this.Context.EndDirection == FlowDirection.Left2) return this.AfterEdge;
                else if (this.Context.StartDirection == FlowDirection.Right2) return this.Start;
                return End;
            }
            set
            {
                // Same branch order as the getter, so a value written through Left reads back
                // through Left.
                if (this.Context.EndDirection == FlowDirection.Right2) this.BeforeEdge = value;
                else if (this.Context.EndDirection == FlowDirection.Left2) this.AfterEdge = value;
                else if (this.Context.StartDirection == FlowDirection.Right2) this.Start = value;
                else End = value;
            }
        }

        public Dimension Right
        {
            get
            {
                // Mirror of Left: after slot for Right2, before slot for Left2, then End when
                // StartDirection is Right2, else Start.
                if (this.Context.EndDirection == FlowDirection.Right2) return this.AfterEdge;
                else if (this.Context.EndDirection == FlowDirection.Left2) return this.BeforeEdge;
                else if (this.Context.StartDirection == FlowDirection.Right2) return this.End;
                return Start;
            }
            set
            {
                if (this.Context.EndDirection == FlowDirection.Right2) this.AfterEdge = value;
                else if (this.Context.EndDirection == FlowDirection.Left2) this.BeforeEdge = value;
                else if (this.Context.StartDirection == FlowDirection.Right2) this.End = value;
                else Start = value;
            }
        }

        public Dimension Top
        {
            get
            {
                // If EndDirection is Up the top is the before slot, if it is Down the after slot;
                // otherwise Start when StartDirection is Up, else End. Bottom takes the opposite
                // slot in every branch.
                if (this.Context.EndDirection == FlowDirection.Up) return this.BeforeEdge;
                else if (this.Context.EndDirection == FlowDirection.Down) return this.AfterEdge;
                else if (this.Context.StartDirection == FlowDirection.Up) return this.Start;
                return End;
            }
            set
            {
                // Same branch order as the getter, so a value written through Top reads back
                // through Top.
                if (this.Context.EndDirection == FlowDirection.Up) this.BeforeEdge = value;
                else if (this.Context.EndDirection == FlowDirection.Down) this.AfterEdge = value;
                else if (this.Context.StartDirection == FlowDirection.Up) this.Start = value;
                else End = value;
            }
        }

        public Dimension Bottom
        {
            get
            {
                // Mirror of Top: after slot for Up, before slot for Down, then End when
                // StartDirection is Up, else Start.
                if (this.Context.EndDirection == FlowDirection.Up) return this.AfterEdge;
                else if (this.Context.EndDirection == FlowDirection.Down) return this.BeforeEdge;
                else if (this.Context.StartDirection == FlowDirection.Up) return this.End;
                return Start;
            }
            set
            {
                if (this.Context.EndDirection == FlowDirection.Up) this.AfterEdge = value;
                else if (this.Context.EndDirection == FlowDirection.Down) this.BeforeEdge = value;
                else if (this.Context.StartDirection == FlowDirection.Up) this.End = value;
                else Start = value;
            }
        }

        /// <summary>
        /// Builds raw values in priority order: explicit margin-* sides first, then space and
        /// indent attributes into slots still null, then the margin shorthand into absolute sides
        /// still null, and finally None for any absolute side left unset. The fields start null,
        /// and each later step fills only null slots, so an earlier source wins whenever two
        /// sources map to the same slot.
        /// </summary>
        public BoxEdges(Orientation dFlow, FoElement element)
        {
            this.Context = dFlow;

            // With no element or no attribute table, every absolute side becomes None and nothing
            // is read.
            if (element == null || element.Attributes == null)
            {
                this.Left = this.Right = this.Top = this.Bottom = Dimension.None;
            }
            else
            {
                FoAttribute rsAttrib;

                // The margin entry is set by the margin shorthand and also whenever a single
                // margin-* attribute is parsed, so every element with a margin side passes here.
                if (element.Attributes[XslFoSchema.MarginAttribute] != null)
                {
                    // Each margin is written through an absolute setter, so it lands in whichever
                    // flow-relative slot Context maps that side to.
                    rsAttrib = element.Attributes[XslFoSchema.MarginLeftAttribute];
                    if (rsAttrib != null)
                        this.Left = Dimension.Create(rsAttrib, Dimension.DimensionType.Margin);

                    rsAttrib = element.Attributes[XslFoSchema.MarginRightAttribute];
                    if (rsAttrib != null)
                        this.Right = Dimension.Create(rsAttrib, Dimension.DimensionType.Margin);

                    rsAttrib = element.Attributes[XslFoSchema.MarginTopAttribute];
                    if (rsAttrib != null)
                        this.Top = Dimension.Create(rsAttrib, Dimension.DimensionType.Margin);

                    rsAttrib = element.Attributes[XslFoSchema.MarginBottomAttribute];
                    if (rsAttrib != null)
                        this.Bottom = Dimension.Create(rsAttrib, Dimension.DimensionType.Margin);
                }

                // Inline-level elements take only space-start and space-end, and only into slots a
                // margin has not filled; they get no space-before/after and no indents.
                if (element.IsInlineLevel)
                {
                    if (this.Start == null && element.Attributes[XslFoSchema.SpaceStartAttribute] != null)
                        this.Start = Dimension.Create(element[XslFoSchema.SpaceStartAttribute], Dimension.DimensionType.Space);

                    if (this.End == null && element.Attributes[XslFoSchema.SpaceEndAttribute] != null)
                        this.End = Dimension.Create(element[XslFoSchema.SpaceEndAttribute], Dimension.DimensionType.Space);
                }
                else
                {
                    // Block-level elements: space-before and space-after fill the before and after
                    // slots unless a margin already landed there.
                    if (BeforeEdge == null && element.Attributes[XslFoSchema.SpaceBeforeAttribute] != null)
                        BeforeEdge = Dimension.Create(element[XslFoSchema.SpaceBeforeAttribute], Dimension.DimensionType.Space);

                    if (AfterEdge == null && element.Attributes[XslFoSchema.SpaceAfterAttribute] != null)
                        AfterEdge = Dimension.Create(element[XslFoSchema.SpaceAfterAttribute], Dimension.DimensionType.Space);

                    if (this.Start == null)
                    {
                        // An explicit start-indent on the element is preferred over any inherited
                        // one.
                        rsAttrib = element.Attributes == null ? null : element.Attributes[XslFoSchema.StartIndentAttribute];

                        if (rsAttrib != null)
                            this.Start = Dimension.Create(rsAttrib, Dimension.DimensionType.Indent);
                        else
                        {
                            // The climb passes only through wrapper, list-item-body and
                            // list-item-label ancestors (matched by local name). It stops at the
                            // first of them with a start-indent or at the first ancestor with any
                            // other name. E.g. a block inside a list-item-body with start-indent
                            // 2cm gets 2cm, while a block directly inside another block inherits
                            // nothing here.
                            IXmlElement ancestor = element.Parent;

                            while (ancestor != null)
                            {
                                switch (ancestor.Name.Name)
                                {
                                    case "wrapper":
                                    case "list-item-body":
                                    case "list-item-label":
                                        rsAttrib = (ancestor.Attributes == null ? null : ancestor.Attributes[XslFoSchema.StartIndentAttribute]);
                                        if (rsAttrib != null)
                                        {
                                            this.Start = Dimension.Create(rsAttrib, Dimension.DimensionType.Indent);
                                            // Setting ancestor to null is what ends the while
                                            // loop; the break below only leaves the switch.
                                            ancestor = null;
                                        }
                                        else
                                            ancestor = ancestor.Parent;
                                        break;
                                    default:
                                        ancestor = null;
                                        break;
                                }
                            }
                        }
                    }

                    if (this.End == null)
                    {
                        // Same lookup as for start-indent, but read through the element's indexer.
                        rsAttrib = element[XslFoSchema.EndIndentAttribute];

                        if (rsAttrib != null)
                            this.End = Dimension.Create(rsAttrib, Dimension.DimensionType.Indent);
                        else
                        {
                            // Same climb as for Start, looking for end-indent instead.
                            IXmlElement ancestor = element.Parent;

                            while (ancestor != null)
                            {
                                switch (ancestor.Name.Name)
                                {
                                    case "wrapper":
                                    case "list-item-body":
                                    case "list-item-label":
                                        rsAttrib = (ancestor.Attributes == null ? null : ancestor.Attributes[XslFoSchema.EndIndentAttribute]);
                                        if (rsAttrib != null)
                                        {
                                            this.End = Dimension.Create(rsAttrib, Dimension.DimensionType.Indent);
                                            ancestor = null;
                                        }
                                        else
                                            ancestor = ancestor.Parent;
                                        break;
                                    default:
                                        ancestor = null;
                                        break;
                                }
                            }
                        }
                    }
                }

                // Second pass over the margin shorthand. Only a CompositeExpression value is split
                // here, and its items fill just the absolute sides still null, so explicit
                // margin-* and space/indent values take precedence over it.
                if (element.Attributes[XslFoSchema.MarginAttribute] != null)
                {
                    CompositeExpression compositeExpression = (object)element[XslFoSchema.MarginAttribute] as CompositeExpression;

                    if (compositeExpression != null)
                    {
                        // One item sets all four sides. Two items set top/bottom from the first
                        // and left/right from the second. Three set top, then left/right, then
                        // bottom. Four set top, right, bottom, left. E.g. "1pt 2pt 3pt" gives top
                        // 1pt, left and right 2pt, bottom 3pt. Any other item count adds nothing.
                        switch (compositeExpression.Items.Length)
                        {
                            case 1:
                                if (this.Left == null)
                                    this.Left = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Right == null)
                                    this.Right = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Top == null)
                                    this.Top = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Bottom == null)
                                    this.Bottom = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                break;
                            case 2:
                                if (this.Left == null)
                                    this.Left = Dimension.Create(compositeExpression.Items[1], Dimension.DimensionType.Margin);
                                if (this.Right == null)
                                    this.Right = Dimension.Create(compositeExpression.Items[1], Dimension.DimensionType.Margin);
                                if (this.Top == null)
                                    this.Top = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Bottom == null)
                                    this.Bottom = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                break;
                            case 3:
                                if (this.Left == null)
                                    this.Left = Dimension.Create(compositeExpression.Items[1], Dimension.DimensionType.Margin);
                                if (this.Right == null)
                                    this.Right = Dimension.Create(compositeExpression.Items[1], Dimension.DimensionType.Margin);
                                if (this.Top == null)
                                    this.Top = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Bottom == null)
                                    this.Bottom = Dimension.Create(compositeExpression.Items[2], Dimension.DimensionType.Margin);
                                break;
                            case 4:
                                if (this.Left == null)
                                    this.Left = Dimension.Create(compositeExpression.Items[3], Dimension.DimensionType.Margin);
                                if (this.Right == null)
                                    this.Right = Dimension.Create(compositeExpression.Items[1], Dimension.DimensionType.Margin);
                                if (this.Top == null)
                                    this.Top = Dimension.Create(compositeExpression.Items[0], Dimension.DimensionType.Margin);
                                if (this.Bottom == null)
                                    this.Bottom = Dimension.Create(compositeExpression.Items[2], Dimension.DimensionType.Margin);
                                break;
                        }
                    }
                }

                // Any absolute side still unset gets None, so ResolveFrom can read its Type.
                if (this.Left == null) this.Left = Dimension.None;
                if (this.Right == null) this.Right = Dimension.None;
                if (this.Top == null) this.Top = Dimension.None;
                if (this.Bottom == null) this.Bottom = Dimension.None;
            }
        }

        /// <summary>
        /// Initialises each stored value by its kind, using the alignment's properties as the
        /// resolution context and its diagnostics for reporting. Margins resolve against
        /// WidthOfParentBlock with the configured auto width. Before/after spaces use the overload
        /// with two zeros. Start/end spaces resolve against InlineProgressionDimOfParentBlock and
        /// indents against InlineProgressionDimOfRefArea. All four slots must be non-null before
        /// this runs.
        /// </summary>
        public void ResolveFrom(AlignmentContext alignment)
        {
            // The configured width of an auto margin; it stays 0 when the element is neither an
            // area container nor inline-level.
            double defFontSize = 0;

            // An area container is checked first and uses the block auto-margin setting; otherwise
            // an inline-level element uses the inline one.
            if (alignment.Behavior.IsContainer)
            {
                defFontSize = alignment.Properties.Configuration.BlockMarginAuto;
            }
            else if (alignment.Element.IsInlineLevel)
            {
                defFontSize = alignment.Properties.Configuration.InlineMarginAuto;
            }

            // Margins are reached through the absolute sides, so the attribute name passed matches
            // the side, whichever slot holds it.
            if (Left.Type == Dimension.DimensionType.Margin)
                this.Left.Init((ResolveContext)alignment.Properties, BlockProperties.WidthOfParentBlock, XslFoSchema.MarginLeftAttribute, defFontSize, alignment.Properties.Diagnostics);
            if (Right.Type == Dimension.DimensionType.Margin)
                this.Right.Init((ResolveContext)alignment.Properties, BlockProperties.WidthOfParentBlock, XslFoSchema.MarginRightAttribute, defFontSize, alignment.Properties.Diagnostics);
            if (this.Bottom.Type == Dimension.DimensionType.Margin)
                this.Bottom.Init((ResolveContext)alignment.Properties, BlockProperties.WidthOfParentBlock, XslFoSchema.MarginBottomAttribute, defFontSize, alignment.Properties.Diagnostics);
            if (this.Top.Type == Dimension.DimensionType.Margin)
                this.Top.Init((ResolveContext)alignment.Properties, BlockProperties.WidthOfParentBlock, XslFoSchema.MarginTopAttribute, defFontSize, alignment.Properties.Diagnostics);
            // Before and after hold only spaces, never indents, so their space check needs no base
            // dimension or attribute name.
            if (BeforeEdge.Type == Dimension.DimensionType.Space)
                BeforeEdge.Init((ResolveContext)alignment.Properties, 0.0, 0.0, alignment.Properties.Diagnostics);
            if (AfterEdge.Type == Dimension.DimensionType.Space)
                AfterEdge.Init((ResolveContext)alignment.Properties, 0.0, 0.0, alignment.Properties.Diagnostics);

            // Start and End hold a space for inline-level elements and an indent for block-level
            // ones, and each kind resolves against a different base dimension; a margin stored
            // there was already handled through the absolute sides above.
            if (Start.Type == Dimension.DimensionType.Space)
                Start.Init((ResolveContext)alignment.Properties, BlockProperties.InlineProgressionDimOfParentBlock, XslFoSchema.SpaceStartAttribute, 0.0, alignment.Properties.Diagnostics);
            if (End.Type == Dimension.DimensionType.Space)
                End.Init((ResolveContext)alignment.Properties, BlockProperties.InlineProgressionDimOfParentBlock, XslFoSchema.SpaceEndAttribute, 0.0, alignment.Properties.Diagnostics);

            if (Start.Type == Dimension.DimensionType.Indent)
                Start.Init((ResolveContext)alignment.Properties, BlockProperties.InlineProgressionDimOfRefArea, XslFoSchema.StartIndentAttribute, 0.0, alignment.Properties.Diagnostics);
            if (End.Type == Dimension.DimensionType.Indent)
                End.Init((ResolveContext)alignment.Properties, BlockProperties.InlineProgressionDimOfRefArea, XslFoSchema.EndIndentAttribute, 0.0, alignment.Properties.Diagnostics);
        }
    }
}
