/*
 * Defines an inline area and two subclasses. Each narrows its box by per-side offsets, and its
 * copies keep the fixed-width, stretch and owner settings. The base class does nothing for minimum
 * expansion or cell-border drawing. The start variant expects its parent to be a Row whose
 * grandparent is a TableLayout. It paints its padded area shifted along the cross axis by row
 * heights from the table's border grid, unless the table's border-collapse attribute has type 3.
 * In that case it uses base painting and draws its own cell border instead. The end variant always
 * paints with the shift, moving the start edge the opposite way.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.FO.Formatting.AreaClasses;
    using Dalronia.Core;
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Core.PageMasters;

    internal class AdjustableArea : InlineArea
    {
        protected AdjustableArea(FoElement element, FoDocumentRenderer renderer, Area parent) : base(element, renderer, parent)
        {
        }

        public AdjustableArea(Area parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
        }

        /// <summary>
        /// Left empty, so these areas never grow toward a minimum size.
        /// </summary>
        protected override void ExpandToMinimum(ExpandableSpan span)
        {
        }

        /// <summary>
        /// Left empty, so the base class and EndSpaceArea draw no cell border.
        /// </summary>
        public override void DrawCellBorder(BorderRenderer renderer, Point2D origin)
        {
        }

        protected override ExpandableSpan BuildBox(ExpandableSpan span, ExpandableSpan available)
        {
            // Builds the span from the available span and the border edges, then pulls each side
            // back by its length plus spacing. For example, a start length of 2 with spacing 3
            // lowers Start by 5.
            span = new ExpandableSpan(span, available, borders.Start, borders.End);
            span.Start -= offsets.Lengths.Start.Length + offsets.Spacing.Start.Width;
            span.End -= offsets.Lengths.End.Length + offsets.Spacing.End.Width;
            return span;
        }

        protected override FlowContainer Clone()
        {
            // Keeps the same parent and copies the three settings that construction does not set.
            InlineArea wi = new AdjustableArea(element, tracker.Context, parent);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        public override InlineArea CloneWithParent(Area parent)
        {
            // Same copy as Clone, but attached to the given parent.
            AdjustableArea wi = new AdjustableArea(parent, element, tracker.Context);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        /// <summary>
        /// Not overridden below, so both subclasses report this kind too.
        /// </summary>
        public override AreaKindType Display
        {
            get { return AreaKind.TableCellIe; }
        }
    }

    internal class StartSpaceArea : AdjustableArea
    {
        protected StartSpaceArea(FoElement element, FoDocumentRenderer renderer, Area parent) : base(element, renderer, parent)
        {
        }

        public StartSpaceArea(Area parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
        }

        /// <summary>
        /// Overridden so copies stay StartSpaceArea and keep its painting and border rules. The
        /// inherited Clone would build a plain AdjustableArea.
        /// </summary>
        protected override FlowContainer Clone()
        {
            InlineArea wi = new StartSpaceArea(element, tracker.Context, parent);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        public override InlineArea CloneWithParent(Area parent)
        {
            AdjustableArea wi = new StartSpaceArea(parent, element, tracker.Context);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        public override void PaintBackground(BackgroundPainter painter, Point2D origin)
        {
			// The table is three levels up: the Row's grandparent.
			TableLayout table = parent.Parent.Parent as TableLayout;
            if (table.Element[ElementNames.BorderCollapseAttribute].Type != 3)
            {
                int i = (parent as Row).ColumnIndex;
                CollapsedBorderBox.BorderGridBuilder builder = table.Grid as CollapsedBorderBox.BorderGridBuilder;
                FlowBox box = offsets.PaddedArea.Clone();
				bool alignindex = builder.HeaderRowIndex != -1 ? true : false;
                // && binds tighter than ||. With a header row, every column except 0 takes the
                // full height at its own index. Without one, only columns past lastColumn do.
                // Every other case takes half of the first row height. For example, with a header
                // and i = 2, CrossStart grows by RowHeights[2].
                if (alignindex && i != 0 || !alignindex && i > table.lastColumn)
                {
                    box.CrossStart += builder.Grid.RowHeights[i];
                }
                else
                {
                    box.CrossStart += builder.Grid.RowHeights[0] / 2;
                }
                // Trims half the next row height, but only while i is below RowCount; otherwise
                // CrossEnd is unchanged.
                box.CrossEnd -= i < builder.RowCount ? builder.Grid.RowHeights[i + 1] / 2 : 0;
                painter.PaintBackground(center, box, element);
            }
            else
                base.PaintBackground(painter, origin);
        }

        public override void DrawCellBorder(BorderRenderer renderer, Point2D origin)
        {
			TableLayout table = parent.Parent.Parent as TableLayout;
            // Draws only for border-collapse type 3, which is the case where PaintBackground uses
            // base painting. It also needs non-empty border lengths.
            if (table.Element[ElementNames.BorderCollapseAttribute].Type == 3 && offsets.Lengths != BoxSpacing.None)
            {
                renderer.DrawCellBorder(origin, offsets.BorderArea, offsets.PaddedArea, offsets.Lengths);
            }
        }
    }

    internal class EndSpaceArea : AdjustableArea
    {
        protected EndSpaceArea(FoElement element, FoDocumentRenderer renderer, Area parent) : base(element, renderer, parent)
        {
        }

        public EndSpaceArea(Area parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
        }

        protected override FlowContainer Clone()
        {
            InlineArea wi = new EndSpaceArea(element, tracker.Context, parent);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        public override InlineArea CloneWithParent(Area parent)
        {
            AdjustableArea wi = new EndSpaceArea(parent, element, tracker.Context);
            wi.IsFixedWidth = fixedWidth;
            wi.Stretch = stretch;
            wi.Owner = Owner;
            return wi;
        }

        public override void PaintBackground(BackgroundPainter painter, Point2D origin)
        {
            int i = (parent as Row).ColumnIndex;
			TableLayout table = parent.Parent.Parent as TableLayout;
            CollapsedBorderTable.CollapsedBorderResolver resolver = table.Grid as CollapsedBorderTable.CollapsedBorderResolver;
            FlowBox box = offsets.PaddedArea.Clone();
			bool hasHeader = resolver.HeaderRowIndex != -1 ? true : false;
            // Same choice as in StartSpaceArea, but CrossStart is reduced rather than increased.
            // There is also no border-collapse check here.
            if (hasHeader && i != 0 || !hasHeader && i > table.lastColumn)
            {
                box.CrossStart -= resolver.Grid.RowHeights[i];
            }
            else
            {
                box.CrossStart -= resolver.Grid.RowHeights[0] / 2;
            }
            box.CrossEnd -= i < resolver.RowCount ? resolver.Grid.RowHeights[i + 1] / 2 : 0;
            painter.PaintBackground(center, box, element);
        }
    }
}
