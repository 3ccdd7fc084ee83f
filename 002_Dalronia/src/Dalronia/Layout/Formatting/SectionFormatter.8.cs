/*
 * Builds the box model for section-formatted content: BuildFormatResult gathers margins, paddings,
 * borders and inline paddings, then picks a plain BoxModel or a FramedCellLayout. ComputeMargin
 * and ComputePadding each switch on the element's local-name id and hand off to a specialised
 * helper, falling back to zero or stacked margins and to the shared empty paddings. Several
 * helpers walk the source XML tree through sibling, child and path lookups, reading values from
 * each node's ElementStyle. PropagateMaxPadding writes row-wide maxima into the parent row's style
 * and marks it dirty, so it does its work only once per row. GetLineBreaks turns a columns child
 * of the section's source node into column positions for the body flow.
 */
namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using SkippedName = Dalronia.Components.ForwardingElement;
    using Alignment2 = Dalronia.Numbering.Alignment2;
    using NodeBase = Dalronia.Formatting.EdgeValues;
    using FlowEmpty = Dalronia.TextData;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml;
    using Dalronia.Formatting.Contents;
    using Dalronia.Formatting.Layout;
    using Dalronia.Formatting;
    using Dalronia.Numbering;
    using System.Collections.Generic;
    using System;

    internal partial class SectionFormatter : ContentFormatter
    {
        /// <summary>
        /// Returns a plain BoxModel when there are no borders or paddings and the content is not a
        /// Placeholder, and a FramedCellLayout otherwise. Borders, first-group borders and inline
        /// paddings affect only the framed result.
        /// </summary>
        public override Dalronia.Formatting.BoxModel BuildFormatResult(IXmlNode node, FormatElement format, bool isFirst, bool isLast, bool withMargins, bool withPaddings, bool withBorders, ContextState state)
        {
            SideMap<Margin> margins = ComputeMargin((Dalronia.Formatting.Contents.Fo.ContentElement)node, format, isFirst, isLast,
                                         withMargins, state);
            IMutableSideValues<Padding> paddings = ComputePadding((Dalronia.Formatting.Contents.Fo.ContentElement)node, format, withPaddings);
            IMutableSideValues<Border> borders = GetBorders((Dalronia.Formatting.Contents.Fo.ContentElement)node, format, withBorders, state);
            IMutableSideValues<Border> firstGroupBorders = GetFirstGroupBorders((Dalronia.Formatting.Contents.Fo.ContentElement)node, format, withBorders);
            IMutableSideValues<Padding> inlinePaddings = GetInlinePadding((Dalronia.Formatting.Contents.Fo.ContentElement)node, format, withPaddings);
            // The check compares object identity with the shared empty instances, so only those
            // exact objects count as empty. ComputePadding returns BoxModel.EmptyPaddings itself
            // whenever it has nothing to add, which lets this path be taken.
            if (object.ReferenceEquals(borders, Dalronia.Formatting.BoxModel.EmptyBorders) &&
                object.ReferenceEquals(paddings, Dalronia.Formatting.BoxModel.EmptyPaddings) &&
                format.Style.Type != ContentKind.Placeholder)
            {
                // no borders and paddings and margins only
                return new Dalronia.Formatting.BoxModel(format, new NodeBase(), margins);
            }
            else
            {
                // Placeholder content always reaches this branch, even with no borders or
                // paddings.
                return new Dalronia.Formatting.FramedCellLayout(format, new NodeBase(), margins, borders, paddings, firstGroupBorders, inlinePaddings);
            }
        }
         
        /// <summary>
        /// Picks a specialised margin builder by element name id, but only when margins are wanted,
        /// the content is not Inline and a source node exists. Any other case falls through to the
        /// generic rules below, which depend on position.
        /// </summary>
        internal SideMap<Dalronia.Formatting.Margin> ComputeMargin(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format, bool isFirst, bool isLast, bool withMargins, ContextState state)
        {
            if (withMargins && format.Style.Type != Dalronia.Formatting.Layout.ContentKind.Inline && element.SourceNode != null)
            {
                // Ids not listed here fall through the switch to the generic margins after it.
                switch (((IXmlNode)element).Name.LocalName.Id)
                {
                    case 3874:
                        // Vertical content with this id gets four zero margins and skips the
                        // side-margin logic.
                        if (format.Style.IsVertical)
                        {
                            return ComputeZeroMargin(element, format);
                        }

                        return ComputeSideMargins(element, format, state);
                    case 1700:
                        return ComputeMarginFromAttributes(element, format);
                    case 5407:
                        return ComputeLeftMargin(element, format);
                    case 5436:
                        return ComputeSpacerMargin(element, format, state);
                }
            }

            // format.Parent may be null on this path, so the element's own edges are used instead.
            // The specialised helpers read format.Parent.Edges directly and so need a parent.
            LayoutContext edges = (format.Parent ?? format).Edges;

            // Positioned content takes precedence over the first/last cases. An element that is
            // both first and last is handled as first.
            if (format.Style.IsPositioned)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    edges,
                    (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true));

            }
            else if (isFirst)
            {
                // First in sequence: the first two margins are empty stacked margins and the last
                // two are zero lengths. The last case below swaps these kinds.
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    edges,
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                    (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true));

            }
            else if (isLast)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    edges,
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty));

            }
            else
            {
                // Middle elements get zero length margins on all four sides.
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    edges,
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true),
                    new Dalronia.Formatting.LengthMargin(0d, false, true)
                    );
            }
        }

        /// <summary>
        /// Gives empty stacked margins on the first two sides and zero length margins on the last
        /// two. The last two carry the collapsed flag.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeSpacerMargin(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format, ContextState state)
        {
            // The flag is true only when there is no state or the state is in Flags mode, and the
            // source node's style also sets Collapsed.
            bool collapsed = (state == null || state.mode == FormatOption.Flags) &&
                (((ElementNode)element.SourceNode).ElementStyle.Get<bool>(Dalronia.Numbering.Keys.Collapsed));
            return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                format.Parent.Edges,
                new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                new Dalronia.Formatting.LengthMargin(0d, collapsed, true),
                new Dalronia.Formatting.LengthMargin(0d, collapsed, true)
                );
        }

        /// <summary>
        /// Returns four zero length margins against the parent's edges. The element argument is not
        /// read.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeZeroMargin(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format)
        {
            return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                format.Parent.Edges,
                (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true),
                new Dalronia.Formatting.LengthMargin(0d, false, true),
                new Dalronia.Formatting.LengthMargin(0d, false, true),
                new Dalronia.Formatting.LengthMargin(0d, false, true)
                );
        }

        /// <summary>
        /// Searches the children of parent in order and returns the first child whose name id is
        /// 5633. Returns null when parent is null, has no children or nothing matches.
        /// </summary>
        private ElementNode FindDescendantCell(IXmlNode parent)
        {
            if (parent != null && parent.Children != null)
            {
                foreach (IXmlNode child in parent.Children)
                {
                    if (child.Name.LocalName.Id == 5633)
                    {
                        // A direct match wins before any deeper node found through later siblings.
                        return (ElementNode)child;
                    }
                    else if (child.Name.LocalName.Id == 4635)
                    {
                        // Only the single child returned by FindChild is searched, not every
                        // child. A null result is handled by the null check at the top of the
                        // recursive call.
                        ElementNode found = FindDescendantCell(((ElementNode)child).FindChild(486543900));
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Produces offsets for the last two margin sides, shifted by horizontal alignment. The
        /// first two sides are zero lengths when vertical and empty stacked margins otherwise.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeLeftMargin(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format)
        {
            double top = 0;
            double right = 0;
            // Padding is read and later negated only when no Container ancestor exists. Otherwise
            // both offsets start at zero.
            if (format.GetParent(Dalronia.Formatting.Layout.ContentKind.Container) == null)
            {
                top = ((ElementNode)element.SourceNode).ElementStyle.Get<double>(Dalronia.Numbering.Keys.PaddingTop);
                right = ((ElementNode)element.SourceNode).ElementStyle.Get<double>(Dalronia.Numbering.Keys.PaddingRight);
            }

            // Negation pulls the content back over the padding. For example, PaddingTop 10 gives a
            // startOffset of -10.
            double startOffset = -top;
            double endOffset = -right;
            // Left is the default when the style has no HorizontalAlignment entry.
            Dalronia.Numbering.Alignment2 alignment = Dalronia.Numbering.Alignment2.Left;
            if (((ElementNode)element.SourceNode).ElementStyle.ContainsKey(Dalronia.Numbering.Keys.HorizontalAlignment))
            {
                alignment = ((ElementNode)element.SourceNode).ElementStyle.Get<Dalronia.Numbering.Alignment2>(Dalronia.Numbering.Keys.HorizontalAlignment);
            }

            // Positioned content keeps the padding-based offsets with no alignment adjustment.
            if (!format.Style.IsPositioned)
            {
                switch (alignment)
                {
                    case Alignment2.Center:
                        // Centering needs a width node at this path. If there is none, the offsets
                        // stay as they are.
                        if (((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544698 }) != null)
                        {
                            double width = fieldManager.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544698 })).Value;
                            if (!Double.IsNaN(width))
                            {
                                // Both offsets grow by half the spare parent width. With parent
                                // content size 500, width 200 and no padding, start and end both
                                // become 150.
                                endOffset += (format.Parent.Offsets.content.GetSize(format.Parent.Edges.Start) - width) / 2;
                                // Both lines measure the parent along its Edges.Start direction.
                                startOffset += (format.Parent.Offsets.content.GetSize(format.Parent.Edges.Start) - width) / 2;
                            }
                        }

                        break;
                    case Alignment2.Right:
                        if (((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544698 }) != null)
                        {
                            // A NaN width leaves the offsets unchanged.
                            double width = fieldManager.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544698 })).Value;
                            if (!Double.IsNaN(width))
                            {
                                // Right alignment moves only the start offset, by the whole spare
                                // width. With parent 500 and width 200 it grows by 300.
                                startOffset += format.Parent.Offsets.content.GetSize(format.Parent.Edges.Start) - width;
                            }
                        }

                        break;
                    default:
                        // The left/default branch first lines up with the top offset of a column
                        // inside a nested cell. This applies only outside any Container, where top
                        // holds PaddingTop.
                        if (format.GetParent(Dalronia.Formatting.Layout.ContentKind.Container) == null)
                        {
                            ElementNode cell = FindDescendantCell(element.SourceNode);
                            ElementNode column = cell != null ? cell.FindChild(486544700) : null;
                            if (column != null)
                            {
                                double columnTop = column.ElementStyle.Get<double>(Dalronia.Numbering.Keys.TopOffset);
                                // When the column's top offset is smaller than the padding, start
                                // gains the difference and end loses it. For top 10 and columnTop
                                // 4, start goes from -10 to -4 and end drops by 6.
                                if (columnTop < top)
                                {
                                    startOffset += (top - columnTop);
                                    endOffset -= (top - columnTop);
                                }
                            }
                        }

                        // An explicit alignment measure is added to startOffset unless its unit is
                        // Auto or None.
                        if (((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544679 }) != null)
                        {
                            Dalronia.Xml.Attributes.NumberAttribute alignAttribute = fieldManager.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544679 }));
                            if (alignAttribute.Unit != AttributeKind.Auto && alignAttribute.Unit != AttributeKind.None)
                            {
                                startOffset += alignAttribute.Value;
                            }
                        }

                        // When the width node exists, the decorator length comes from the style
                        // under the Decorator key, not from that node.
                        if (((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486544684, 486544698 }) != null)
                        {
                            Dalronia.Xml.Attributes.NumberAttribute decorator = (Dalronia.Xml.Attributes.NumberAttribute)((ElementNode)element.SourceNode).ElementStyle.Get<Dalronia.Xml.Attributes.LengthAttribute>(Dalronia.Numbering.Keys.Decorator);
                            if (!Double.IsNaN(decorator.Value))
                            {
                                // This makes startOffset plus the decorator plus the added end
                                // amount equal the parent size. With parent 500, startOffset 20,
                                // decorator 300 and endOffset 0, endOffset becomes 180.
                                endOffset += -startOffset - decorator.Value + format.Parent.Offsets.content.GetSize(format.Parent.Edges.Start);
                            }
                            else
                            {
                                // With a NaN decorator, endOffset is overwritten rather than
                                // adjusted, and only when the decorator's Number is 0.
                                if (decorator.Number == 0)
                                {
                                    endOffset = -startOffset - top - right;
                                }
                            }
                        }

                        break;
                }
            }

            // Vertical content gets zero length margins with the second flag set on the first two
            // sides. Horizontal content gets empty stacked margins there.
            if (format.Style.IsVertical)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    format.Parent.Edges,
                    (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, true, true),
                    new Dalronia.Formatting.LengthMargin(0d, true, true),
                    new Dalronia.Formatting.LengthMargin(startOffset, false, true),
                    new Dalronia.Formatting.LengthMargin(endOffset, false, true));
            }
            else
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(
                    format.Parent.Edges,
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                    new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty),
                    (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(startOffset, false, true),
                    new Dalronia.Formatting.LengthMargin(endOffset, false, true));
            }
        }

        public override List<Dalronia.Formatting.Layout.LayoutBox.Column> GetLineBreaks(Dalronia.Formatting.Layout.LayoutBox box, Dalronia.Formatting.Contents.Positions.Fo.PositionInfo position)
        {
            // Static flows (headers, footers) always get the base breaks, so custom columns apply
            // only to a section's body flow.
            if (!position.IsStatic)
            {
                // The body flow's owning content supplies the source node that may hold a columns
                // child.
                ElementNode source = (ElementNode)position.Groups.Owner.SourceNode;
                if (source != null)
                {
                    ElementNode columns = source.FindChild(486540226);
                    if (columns != null)
                    {
                        List<Dalronia.Formatting.Layout.LayoutBox.Column> temp = new List<Dalronia.Formatting.Layout.LayoutBox.Column>();

                        // An attribute of type 3 means explicit columns, one for each child of the
                        // columns node. Any other value means evenly spaced columns.
                        if (columns.Attributes[486541125] != null && (columns.Attributes[486541125].Type == 3))
                        {
                            // px is the running start position. Each child adds its own width plus
                            // the gap that follows it.
                            double px = 0;
                            foreach (ElementNode p in columns.Children)
                            {
                                // Widths and gaps are divided by 20. Children with widths 2000 and
                                // 3000 and a gap of 400 give columns (0, 100) and (120, 150).
                                double lp = (p.GetLength(486545234) / (double)20);
                                temp.Add(new Dalronia.Formatting.Layout.LayoutBox.Column(px, lp));
                                px += p.GetLength(486544254) / 20 + lp;
                            }
                        }
                        else
                        {
                            // A NaN count is treated as 0, and the double is truncated to an
                            // integer.
                            int count = (int)((double.IsNaN(columns.GetLength(486542923)) ? (double)0 : columns.GetLength(486542923)));
                            // Zero or one column falls back to the base breaks.
                            if (count > 1)
                            {
                                double gap = (columns.GetLength(486544254) / (double)20);
                                if (Double.IsNaN(gap))
                                {
                                    // A missing gap value becomes a fixed gap of 28.3.
                                    gap = 28.3;
                                }

                                double total = box.Offsets.content.GetSize(box.Edges.Start);
                                // The gaps are taken out before dividing. Total 500, count 3 and
                                // gap 25 give width 150 at offsets 0, 175 and 350.
                                double width = (total - (count - 1) * gap) / (double)count;
                                double offset = 0;
                                for (int i = 0; i < count; i++)
                                {
                                    temp.Add(new Dalronia.Formatting.Layout.LayoutBox.Column(offset, width));
                                    offset += width + gap;
                                }
                            }
                            else
                            {
                                return base.GetLineBreaks(box, position);
                            }
                        }

                        // In the explicit branch, a columns node with no children returns an empty
                        // list, not the base breaks.
                        return temp;
                    }
                }
            }

            return base.GetLineBreaks(box, position);
        }

        /// <summary>
        /// Looks for the first child with id 2725 and, under it, the first child with id 1766, then
        /// reads four length attributes from that node. If any step finds nothing, zero fallback
        /// margins are used instead.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeMarginFromAttributes(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format)
        {
            // A missing attribute leaves its value at 0.
            double first = 0;
            double second = 0;
            double third = 0;
            double fourth = 0;
            LayoutContext edges = format.Parent.Edges;

            IXmlNode current = element.SourceNode;
            IXmlNode found = null;

            if (current == null)
            {
                return ComputeFallbackMargin(format.Style.IsPositioned, format.Style.IsVertical, edges);
            }
            else
            {
                // Only the first matching child is used, so later children with the same id are
                // ignored.
                foreach (IXmlNode child in current.Children)
                {
                    if (child.Name.LocalName.Id == 2725)
                    {
                        found = child;
                        break;
                    }
                }
            }
            if (found == null)
            {
                return ComputeFallbackMargin(format.Style.IsPositioned, format.Style.IsVertical, edges);
            }
            else
            {
                current = found;
                found = null;
                foreach (IXmlNode child in current.Children)
                {
                    if (child.Name.LocalName.Id == 1766)
                    {
                        found = child;
                        break;
                    }
                }
            }
            if (found == null)
            {
                return ComputeFallbackMargin(format.Style.IsPositioned, format.Style.IsVertical, edges);
            }
            else
            {
                current = found;
                if (current.Attributes[2895] != null)
                {
                    // Every length is divided by 12700 before use, so an attribute of 25400 gives
                    // 2.
                    first = (((Dalronia.Xml.Attributes.LengthAttribute)current.Attributes[2895]).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) / (double)12700);
                }
                if (current.Attributes[4254] != null)
                {
                    second = (((Dalronia.Xml.Attributes.LengthAttribute)current.Attributes[4254]).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) / (double)12700);

                }
                if (current.Attributes[5302] != null)
                {
                    third = (((Dalronia.Xml.Attributes.LengthAttribute)current.Attributes[5302]).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) / (double)12700);
                }
                if (current.Attributes[361] != null)
                {
                    fourth = (((Dalronia.Xml.Attributes.LengthAttribute)current.Attributes[361]).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null) / (double)12700);
                }
                // The values are assigned out of order: third and fourth fill the first two margin
                // sides, and first and second fill the last two.
                if (format.Style.IsPositioned)
                {
                    return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges,
                        (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(third, false, true),
                        new Dalronia.Formatting.LengthMargin(fourth, false, true),
                        new Dalronia.Formatting.LengthMargin(first, false, true),
                        new Dalronia.Formatting.LengthMargin(second, false, true));
                }
                else if (format.Style.IsVertical)
                {
                    // Vertical content puts stacked margins on the first two sides and length
                    // margins on the last two. Horizontal content does the reverse, so each case
                    // keeps the same side kinds as ComputeFallbackMargin.
                    return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges,
                        (Dalronia.Formatting.Margin)new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(third, Int32.MaxValue, false)),
                        new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(fourth, Int32.MaxValue, false)),
                        (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(first, false, true),
                        new Dalronia.Formatting.LengthMargin(second, false, true));
                }
                else
                {
                    return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges,
                        (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(third, false, true),
                        new Dalronia.Formatting.LengthMargin(fourth, false, true),
                        (Dalronia.Formatting.Margin)new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(first, Int32.MaxValue, false)),
                        new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(second, Int32.MaxValue, false)));

                }
            }
        }

        /// <summary>
        /// Returns zero or empty margins with the same side kinds ComputeMarginFromAttributes uses
        /// in the matching case. A fallback therefore never changes which sides are stacked.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeFallbackMargin(bool isAbsolute, bool isVertical, LayoutContext edges)
        {
            if (isAbsolute)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges, (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true), new Dalronia.Formatting.LengthMargin(0d, false, true), new Dalronia.Formatting.LengthMargin(0d, false, true), new Dalronia.Formatting.LengthMargin(0d, false, true));
            }
            else if (isVertical)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges, (Dalronia.Formatting.Margin)new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty), new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty), (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true), new Dalronia.Formatting.LengthMargin(0d, false, true));

            }
            else
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(edges, (Dalronia.Formatting.Margin)new Dalronia.Formatting.LengthMargin(0d, false, true), new Dalronia.Formatting.LengthMargin(0d, false, true), (Dalronia.Formatting.Margin)new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty), new Dalronia.Formatting.StackedMargin(FlowEmpty.Empty));
            }
        }

        /// <summary>
        /// Returns true when node is null or has nothing at the two-step path. Returns false only
        /// when that path resolves.
        /// </summary>
        private bool HasNoContent(ElementNode node)
        {
            if (node != null)
            {
                if (node.SelectSingleNode(new int[] { 486543359, 486542955 }) != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds margins for the element id handled in ComputeMargin when not vertical. Start and
        /// end are length margins built from the style's offsets, and before and after are stacked
        /// spacing decided by neighbours, style flags and docking. It uses the element's own edges
        /// rather than the parent's.
        /// </summary>
        private SideMap<Dalronia.Formatting.Margin> ComputeSideMargins(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format, ContextState state)
        {
            Dalronia.Numbering.Style style = ((ElementNode)element.SourceNode).ElementStyle;
            bool isOnlyChild = false;

            // With no child 486543518 but a node at this path, the element gets zero stacked
            // margins and zero length margins with the first flag set. The neighbour logic is
            // skipped.
            if (((ElementNode)element.SourceNode).FindChild(486543518) == null &&
                ((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486543359, 486543918 }) != null)
            {
                return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(format.Edges,
                                new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(0d, 1, false)),
                                new Dalronia.Formatting.StackedMargin(FlowEmpty.Create(0d, 1, false)),
                                new Dalronia.Formatting.LengthMargin(0d, true, false),
                                new Dalronia.Formatting.LengthMargin(0d, true, false)
                        );
            }

            // When HasOnlyChildNamed holds and the parent's hash key is 486544700, the start and
            // end lengths are forced to zero later.
            if (HasOnlyChildNamed(element.SourceNode) && element.SourceNode.Parent.Name.HashKey == 486544700)
            {
                isOnlyChild = true;
            }

            // A neighbour is kept only when IsTransparentNode accepts it. Any other neighbour
            // becomes null and is then handled as if absent.
            IXmlNode previous = GetSiblingAt(((ElementNode)element.SourceNode), -1);
            if (!IsTransparentNode(previous))
            {
                previous = null;
            }

            IXmlNode next = GetSiblingAt(((ElementNode)element.SourceNode), 1);
            if (!IsTransparentNode(next))
            {
                next = null;
            }

            // notFirst is true when the element is not first among its parent's content children
            // and the style is not IsLocked. It becomes the third argument of the before spacing.
            bool notFirst = ((List<ContentElement>)element.Parent3.Children3).IndexOf(element) != 0 && !style.Get<bool>(Dalronia.Numbering.Keys.IsLocked);

            Dalronia.Formatting.Margin startMargin, endMargin;
            bool isRelative = true;

            // Any one of these makes nonzero offsets collapsible: no state, a mode other than
            // Flags, zero Rotation, two nested Placeholder ancestors, or a direct Placeholder
            // child.
            bool collapsible = (state == null || state.mode != FormatOption.Flags) ||
                style.Get<double>(Dalronia.Numbering.Keys.Rotation) == 0 ||
                (format.GetParent(Dalronia.Formatting.Layout.ContentKind.Placeholder) != null && format.GetParent(Dalronia.Formatting.Layout.ContentKind.Placeholder).GetParent(Dalronia.Formatting.Layout.ContentKind.Placeholder) != null) ||
                HasChildOfKind(element, Dalronia.Formatting.Layout.ContentKind.Placeholder);

            // An only child gets zero start and end lengths with the first flag set, ignoring its
            // offsets.
            if (isOnlyChild)
            {
                startMargin = new Dalronia.Formatting.LengthMargin(0, true, false);
                endMargin = new Dalronia.Formatting.LengthMargin(0, true, false);
            }
            else if (style.Get<bool>(Dalronia.Numbering.Keys.IsHidden) && format.Container.CanBreak)
            {
                startMargin = new Dalronia.Formatting.LengthMargin(
                    style.Get<double>(Dalronia.Numbering.Keys.OffsetY), isRelative, false, true);
                endMargin = new Dalronia.Formatting.LengthMargin(
                    style.Get<double>(Dalronia.Numbering.Keys.OffsetX), isRelative, false, style.Get<double>(Dalronia.Numbering.Keys.OffsetX) == 0 ? true : collapsible);
            }
            else
            {
                // Each side's last flag is true when its offset is zero and otherwise follows
                // collapsible. OffsetX 0, OffsetY 12 and collapsible false give true for start and
                // false for end.
                startMargin = new Dalronia.Formatting.LengthMargin(
                    style.Get<double>(Dalronia.Numbering.Keys.OffsetX), isRelative, false, style.Get<double>(Dalronia.Numbering.Keys.OffsetX) == 0 ? true : collapsible);
                endMargin = new Dalronia.Formatting.LengthMargin(
                    style.Get<double>(Dalronia.Numbering.Keys.OffsetY), isRelative, false, style.Get<double>(Dalronia.Numbering.Keys.OffsetY) == 0 ? true : collapsible);
            }

            FlowEmpty before;
            // When Embossed is set, the before spacing is 14 only if the element has no content
            // and a transparent previous neighbour exists. Otherwise it is 0.
            if (((ElementNode)element.SourceNode).ElementStyle.Get<bool>(Dalronia.Numbering.Keys.Embossed))
            {
                if (!HasNoContent((ElementNode)element.SourceNode) || previous == null)
                {
                    before = FlowEmpty.Create(0d, 1, notFirst);
                }
                else
                {
                    before = FlowEmpty.Create(14d, 1, notFirst);
                }
            }
            else if (previous == null ||
                ((ElementNode)element.SourceNode).ElementStyle.Get<string>(Dalronia.Numbering.Keys.FontName) != ((ElementNode)previous).ElementStyle.Get<string>(Dalronia.Numbering.Keys.FontName) ||
                !((ElementNode)element.SourceNode).ElementStyle.Get<bool>(Dalronia.Numbering.Keys.Underline)
                )
            {
                // MaxHeight of -1 means Height is used instead, and both are divided by 20. Height
                // 240 gives a before spacing of 12.
                before = FlowEmpty.Create(style.Get<double>(Dalronia.Numbering.Keys.MaxHeight) == -1 ?
                    style.Get<double>(Dalronia.Numbering.Keys.Height) / 20d :
                    style.Get<double>(Dalronia.Numbering.Keys.MaxHeight) / 20d, 1, notFirst);
            }
            else
            {
                // Same font and Underline on after a transparent neighbour gives no spacing
                // before.
                before = FlowEmpty.Create(0d, 1, notFirst);
            }

            FlowEmpty after;

            // fill starts true and becomes the third argument of the after spacing. Any of the
            // three checks below can clear it.
            bool fill = true;
            // The Frame ancestor must be docked with Fill for fill to stay true.
            if (((FormatElement)format.GetParent(Dalronia.Formatting.Layout.ContentKind.Frame)).Dock != Dalronia.Edges.Fill)
            {
                fill = false;
            }

            ElementNode sectionNode = ((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486543359, 486543918 });
            ElementNode section = sectionNode;
            // fill is also cleared when the section node exists and either has no child at
            // 486544959 or that child's attribute 486545120 has type 5.
            if (sectionNode != null && (section.SelectSingleNode(new int[] { 486544959 }) == null || (section.SelectSingleNode(new int[] { 486544959 }).Attributes[486545120] != null && section.SelectSingleNode(new int[] { 486544959 }).Attributes[486545120].Type == 5)))
            {
                fill = false;
            }
            IXmlNode secondNext = GetSiblingAt(((ElementNode)element.SourceNode), 2);
            // fill is also cleared when the sibling two places ahead has name key 512.
            if (secondNext != null && secondNext.Name.Key == 512)
            {
                fill = false;
            }

            // The after spacing mirrors the before logic, using Outline, the next neighbour,
            // MaxWidth or Width, and fill.
            if (((ElementNode)element.SourceNode).ElementStyle.Get<bool>(Dalronia.Numbering.Keys.Outline))
            {
                if (!HasNoContent((ElementNode)element.SourceNode) || next == null)
                {
                    after = FlowEmpty.Create(0d, 1, fill);
                }
                else
                {
                    after = FlowEmpty.Create(14d, 1, fill);
                }
            }
            else if (next == null ||
                ((ElementNode)element.SourceNode).ElementStyle.Get<string>(Dalronia.Numbering.Keys.FontName) != ((ElementNode)next).ElementStyle.Get<string>(Dalronia.Numbering.Keys.FontName) ||
                !((ElementNode)element.SourceNode).ElementStyle.Get<bool>(Dalronia.Numbering.Keys.Underline)
                )
            {
                // MaxWidth of -1 means Width is used instead, and both are divided by 20.
                after = FlowEmpty.Create(style.Get<double>(Dalronia.Numbering.Keys.MaxWidth) == -1 ?
                    style.Get<double>(Dalronia.Numbering.Keys.Width) / 20d :
                    style.Get<double>(Dalronia.Numbering.Keys.MaxWidth) / 20d, 1, fill);
            }
            else
            {
                after = FlowEmpty.Create(0d, 1, fill);
            }

            // Before and after fill the two stacked sides, and start and end fill the two length
            // sides, all mapped through the element's own edges.
            return SideMap<Dalronia.Formatting.Margin>.FromStartEnd(format.Edges, (Dalronia.Formatting.Margin)new Dalronia.Formatting.StackedMargin(before), new Dalronia.Formatting.StackedMargin(after), startMargin, endMargin);	
        }

        /// <summary>
        /// Returns false for a node without a parent, and true only when the node's index is the
        /// last in its parent's children.
        /// </summary>
        private bool IsLastChild(IXmlNode node)
        {
            return node.Parent != null && node.Parent.Children.IndexOf(node) == node.Parent.Children.Count - 1;
        }

        /// <summary>
        /// Checks only direct content children, not deeper ones. A null element or null child list
        /// gives false.
        /// </summary>
        private bool HasChildOfKind(Dalronia.Formatting.Contents.Fo.ContentElement element, ContentKind kind)
        {
            if (element == null || element.Children3 == null)
            {
                return false;
            }

            foreach (Dalronia.Formatting.Contents.Fo.ContentElement child in element.Children3)
            {
                if (child.Kind == kind)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null counts as transparent, as do the name keys listed below. That lets callers keep a
        /// missing neighbour and a neighbour of these kinds alike.
        /// </summary>
        private bool IsTransparentNode(IXmlNode node)
        {
            if (node == null)
            {
                return true;
            }

            switch (node.Name.Key)
            {
                case 0:
                case 3874:
                case 5229:
                case 5407:
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns the sibling offset places away, or null when the index falls outside the
        /// parent's children. When no sibling is found and the parent's name is a SkippedName, the
        /// parent itself is returned.
        /// </summary>
        private ElementNode GetSiblingAt(ElementNode node, int offset)
        {
            int index = node.Parent.Children.IndexOf(node) + offset;

            ElementNode sibling = null;
            if (0 <= index && index < node.Parent.Children.Count)
            {
                sibling = (ElementNode)node.Parent.Children[index];
            }

            if (sibling == null && node.Parent.Name is SkippedName)
            {
                return (ElementNode)node.Parent;
            }

            return sibling;
        }

        /// <summary>
        /// Children whose name key is 524, 528 or 5305 are left out of the row-height maximum. All
        /// others count.
        /// </summary>
        private bool ShouldCountHeight(IXmlNode node)
        {
            switch (node.Name.Key)
            {
                case 524:
                case 528:
                case 5305:
                    return false;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Finds the largest Spacing among children that have a source node and pass
        /// ShouldCountHeight. With spacings 10 and 18 the result is HalfValue(18).
        /// </summary>
        private double GetMaxRowHeight(Dalronia.Formatting.Contents.Fo.ContentElement element)
        {
            // Starting at 0 means zero or negative spacings never raise the maximum.
            double maxSpacing = 0;
            foreach (Dalronia.Formatting.Contents.Fo.ContentElement child in element.Children3)
            {
                if (child.SourceNode != null && ShouldCountHeight(child.SourceNode) &&
                    ((ElementNode)child.SourceNode).ElementStyle.Get<double>(Dalronia.Numbering.Keys.Spacing) > maxSpacing)
                {
                    maxSpacing = ((ElementNode)child.SourceNode).ElementStyle.Get<double>(Dalronia.Numbering.Keys.Spacing);
                }
            }

            // With nothing above zero, the fallback is 22, or the Spacing of the node at the path
            // when that node exists.
            if (maxSpacing == 0)
            {
                double fallback = 22.0;
                if (((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486543359 }) != null)
                {
                    fallback = ((ElementNode)element.SourceNode).SelectSingleNode(new int[] { 486543359 }).ElementStyle.Get<double>(Dalronia.Numbering.Keys.Spacing);
                }

                maxSpacing = fallback; 
            }

            // A path node whose Spacing is itself 0 still ends up as 22 here.
            return HalfValue(maxSpacing == 0 ? (double)22 : maxSpacing);
        }

        /// <summary>
        /// Page content always goes to GetCellPadding when paddings are wanted, whether or not it
        /// has a source node. Other content is dispatched on name id, and anything unmatched gets
        /// the shared EmptyPaddings.
        /// </summary>
        internal IMutableSideValues<Dalronia.Formatting.Padding> ComputePadding(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format, bool withPaddings)
        {
            if (withPaddings && format.Style.Type == Dalronia.Formatting.Layout.ContentKind.Page)
            {
                return GetCellPadding(element, format);
            }
            else if (withPaddings && format.Style.Type != Dalronia.Formatting.Layout.ContentKind.Inline && element.SourceNode != null)
            {
                switch (((IXmlNode)element).Name.LocalName.Id)
                {
                    case 4305:
                        // This id gets inner padding only when the source node has attribute
                        // 520096256. Otherwise the switch breaks and the empty paddings are
                        // returned.
                        if (element.SourceNode != null && element.SourceNode.Attributes[520096256] != null)
                        {
                            return ComputeInnerPadding(element, format);
                        }

                        break;
                    case 3874:
                        return GetStylePadding(element, format);
                    case 5436:
                        // Propagation runs before ComputeCellPadding, so the row's style already
                        // holds the maxima when this cell's padding is built.
                        PropagateMaxPadding(element);
                        return ComputeCellPadding(element, format);
                }
            }

            // Returning the shared instance keeps the identity check in BuildFormatResult working.
            return Dalronia.Formatting.BoxModel.EmptyPaddings;
        }

        private IMutableSideValues<Dalronia.Formatting.Padding> ComputeInnerPadding(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format)
        {
            // A single 2.5 padding instance fills the first two sides, and the last two get
            // Padding.Empty.
            Dalronia.Formatting.Padding padding = new Dalronia.Formatting.Padding(2.5, false);
            return SideMap<Dalronia.Formatting.Padding>.FromStartEnd(format.Edges, padding, padding,
                Dalronia.Formatting.Padding.Empty,
                Dalronia.Formatting.Padding.Empty);
        }

        private IMutableSideValues<Dalronia.Formatting.Padding> ComputeCellPadding(Dalronia.Formatting.Contents.Fo.ContentElement element, FormatElement format)
        {
            // A cell with attribute 6032 gets no padding at all.
            if (((ElementNode)element.SourceNode).Attributes[6032] != null)
            {
                return Dalronia.Formatting.BoxModel.EmptyPaddings;
            }

            ElementNode cell = (ElementNode)element.SourceNode;
            double bottom = cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.BottomOffset);
            // Right and top fall back to PaddingRight and PaddingTop when their offset values are
            // NaN. Bottom and left have no fallback.
            double right = Double.IsNaN(cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.RightOffset)) ?  (cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.PaddingRight)) : (cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.RightOffset));
            double left = cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.LeftOffset);
            double top = Double.IsNaN(cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.TopOffset)) ?  (cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.PaddingTop)) : (cell.ElementStyle.Get<double>(Dalronia.Numbering.Keys.TopOffset));

            // The sides are passed in the order bottom, left, top, right against the parent's
            // edges.
            return SideMap<Dalronia.Formatting.Padding>.FromStartEnd(format.Parent.Edges, new Dalronia.Formatting.Padding(bottom, false),
                    new Dalronia.Formatting.Padding(left, false),
                    new Dalronia.Formatting.Padding(top, false),
                    new Dalronia.Formatting.Padding(right, false));
        }

        /// <summary>
        /// Scans the sibling cells of this element's row and stores the largest bottom and left
        /// offsets on the row's style. It then marks the row dirty, so later cells of the same row
        /// return at once.
        /// </summary>
        private void PropagateMaxPadding(Dalronia.Formatting.Contents.Fo.ContentElement element)
        {
            ElementNode row = (ElementNode)element.SourceNode.Parent;

            if (row.ElementStyle.isDirty)
            {
                return;
            }
            // The maxima start from the row's MarginTop and MarginRight, so a cell value must
            // exceed these to count.
            double maxBottom = row.ElementStyle.Get<double>(Dalronia.Numbering.Keys.MarginTop);
            double maxLeft = row.ElementStyle.Get<double>(Dalronia.Numbering.Keys.MarginRight);
            foreach (ElementNode cell in row.Children)
            {
                // Only children whose TokenId is 5436 take part, and other kinds of children are
                // skipped.
                int nameId = cell.TokenId;
                switch (nameId)
                {
                    case 5436:
                        // Only values stored in the cell's own values map are compared. With a row
                        // MarginTop of 2 and cell bottoms of 5 and 3, maxBottom ends at 5.
                        if (cell.ElementStyle.values.ContainsKey(Dalronia.Numbering.Keys.BottomOffset.Id) && ((double)cell.ElementStyle.values.Get(Dalronia.Numbering.Keys.BottomOffset.Id) > maxBottom))
                        {
                            maxBottom = (double)cell.ElementStyle.values.Get(Dalronia.Numbering.Keys.BottomOffset.Id);
                        }
                        if (cell.ElementStyle.values.ContainsKey(Dalronia.Numbering.Keys.LeftOffset.Id) && ((double)cell.ElementStyle.values.Get(Dalronia.Numbering.Keys.LeftOffset.Id) > maxLeft))
                        {
                            maxLeft = (double)cell.ElementStyle.values.Get(Dalronia.Numbering.Keys.LeftOffset.Id);
                        }
                        break;
                    default:
                        break;
                }
            }

            // The maxima are written under BottomOffset and LeftOffset, the same keys
            // ComputeCellPadding reads from a cell's style.
            row.ElementStyle.Set<double>(Dalronia.Numbering.Keys.BottomOffset, maxBottom);
            row.ElementStyle.Set<double>(Dalronia.Numbering.Keys.LeftOffset, maxLeft);
            // Setting the flag last means a row is marked done only after both values are written.
            row.ElementStyle.isDirty = true;
        }
    }
}
