/*
 * Collects Row children into a group whose placement is built from the rows' sizes. Init must run
 * before Add, because Add grows the after edge of the placement that Init creates. Complete and
 * SizeToRowSpan each replace that placement with a new one sized from the summed row extents. The
 * two clone methods carry over ColumnSpan but none of the rows.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using ISplittable = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.IndexRanges
{
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;
    using System;
    using System.Collections;

    internal class RowGroup : FlowContainer
    {
        protected RowGroup(FoElement element, FoDocumentRenderer renderer, Area parent) : base(element, renderer, parent)
        {
        }

        public RowGroup(Area parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
        }

        public void Add(Row row)
        {
            children.Add(row);
            // Each row pushes the after edge out by its final cross extent; rows of 12 and 18 move
            // it from 0 to 30.
            offsets.AfterEdge += row.Placement.FinalArea.CrossExtent;
        }

        public void Init(double start, double end)
        {
            // Both block positions start at zero, so the box has no extent until rows are added;
            // start and end fix the inline span.
            FlowBox box = FlowBox.Create(BlockProgression, 0.0, 0.0, start, end);
            offsets = Placement.CreateEmpty();
            offsets.Arrange(box, this);
        }

        public override ISplittable Split(Area first, Area second, int index)
        {
            return base.Split(first, second, index);
        }

        protected override void CreatePlacement()
        {
            BoxSpacing spacing = BoxSpacing.Create(this, this.Element, false);
            this.offsets = Placement.Create(this, this.Element, spacing, SideSet.None);
        }

        public void Complete()
        {
            double extent = 0.0;
            // Needs at least one child, and every child must be a Row; the first row's border area
            // supplies the inline start and end.
            Row firstRow = this.children[0] as Row;
            foreach (Row row in this.children)
            {
                // Sums outer areas; rows of 10 and 15 give an extent of 25.
                extent += row.Placement.OuterArea.CrossExtent;
            }
            FlowBox box = FlowBox.Create(this.BlockProgression, 0.0, extent, firstRow.Placement.BorderArea.Start, firstRow.Placement.BorderArea.End);
            this.offsets = Placement.CreateEmpty();
            this.Placement.Arrange(box, this);
        }

        public ArrayList Rows
        {
            get
            {
                // Callers get the same list that Add appends to.
                return this.children;
            }
        }

        public void SizeToRowSpan(double width)
        {
            double extent = 0.0;
            // Unlike Complete(), this sums padded areas and spans 0 to width, so an empty
            // group yields zero extent.
            foreach (Row row in this.children)
            {
                extent += row.Placement.PaddedArea.CrossExtent;
            }
            // Rows with padded extents of 8 and 12 and a width of 200 give a box of extent 20
            // spanning 0 to 200.
            FlowBox box = FlowBox.Create(this.BlockProgression, 0.0, extent, 0.0, width);
            this.offsets = Placement.CreateEmpty();
            this.Placement.Arrange(box, this);
        }

        protected override FlowContainer Clone()
        {
            // Only ColumnSpan is carried over; the copy starts with no rows.
            RowGroup copy = new RowGroup(this.Element, this.tracker.Context, this.Parent);
            copy.ColumnSpan = this.ColumnSpan;
            return copy;
        }

        public RowGroup CloneWithParent(Area parent)
        {
            RowGroup copy = new RowGroup(parent, this.Element, this.tracker.Context);
            copy.ColumnSpan = this.ColumnSpan;
            return copy;
        }

        public override AreaKindType Display
        {
            get
            {
                return AreaClasses.AnyArea;
            }
        }

        public override BreakFlag Format(FormatState state, AreaIterator iterator)
        {
            // Reports a completed break flag without reading the state or iterator.
            return BreakFlag.Create(true, FormatResultType.Completed);
        }

        protected override BreakFlag Begin(FormatState state)
        {
            return null;
        }

        /// <summary>
        /// Both clone methods copy this value to the new group.
        /// </summary>
        public int ColumnSpan;
    }
}
