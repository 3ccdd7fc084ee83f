namespace Dalronia.Formatting.Layout
{
    using System.Collections.Generic;
    using Dalronia.Collections;
    using Dalronia.Formatting.Contents.Positions;
    using Sentinels = Dalronia.TextData;
    using ArrangeRequest = Dalronia.Formatting.EdgeValues;
    using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;

    /// <summary>
    /// The keys of the data a layout box (LayoutBox) keeps beside its fields (GetData/SetData).
    /// Each key is one instance, so keys compare by reference. When a box is copied
    /// (LayoutBox's copy constructor) only the data of copyable keys goes to the copy, and the
    /// values of cloneable keys are cloned; what a pass measures or places stays with the box
    /// it was measured for.
    /// </summary>
    internal class DataKeys
    {
        internal readonly bool IsCopyable;
        internal readonly bool IsCloneable;

        private DataKeys(bool copyable, bool cloneable)
        {
            this.IsCopyable = copyable;
            this.IsCloneable = cloneable;
        }

        // What the box is: copied to a continuation of it.
        public static readonly Key<LayoutBox.CellStyle> CurrentSegment = new Key<LayoutBox.CellStyle>(true, true);
        public static readonly Key<Dalronia.Text.TextSpan> TextLayout = new Key<Dalronia.Text.TextSpan>(true, false);
        public static readonly Key<Sentinels> LeadingBorder = new Key<Sentinels>(true, false);
        public static readonly Key<Sentinels> TrailingBorder = new Key<Sentinels>(true, false);
        public static readonly Key<Sentinels> SpaceBorder = new Key<Sentinels>(true, false);
        public static readonly Key<Sentinels> LineSpacing = new Key<Sentinels>(true, false);
        public static readonly Key<IMutableSideValues<Interval>> Constraints = new Key<IMutableSideValues<Interval>>(true, false);
        public static readonly Key<LengthSpec> FixedSize = new Key<LengthSpec>(true, false);
        public static readonly Key<Vector> ExplicitOrigin = new Key<Vector>(true, false);
        public static readonly Key<Alignment> LineAlignment = new Key<Alignment>(true, false);
        public static readonly Key<Alignment> BoxAlignment = new Key<Alignment>(true, false);
        public static readonly Key<LayoutBox.AlignmentInfo> Alignment = new Key<LayoutBox.AlignmentInfo>(true, false);
        public static readonly Key<double> HorizontalScale = new Key<double>(true, false);
        public static readonly Key<double> Scale = new Key<double>(true, false);
        public static readonly Key<bool> UseFontMetrics = new Key<bool>(true, false);
        public static readonly Key<Edges> DockProperty = new Key<Edges>(true, false);
        /// <summary>
        /// The image/graphic layout state a box's CreateLayoutState caches (LayoutStateKey and
        /// ImageState are the names the box kinds store it under).
        /// </summary>
        public static readonly Key<LayoutBox.LayoutState> LayoutState = new Key<LayoutBox.LayoutState>(true, false);
        public static readonly Key<LayoutBox.LayoutState> LayoutStateKey = LayoutState;
        public static readonly Key<LayoutBox.LayoutState> ImageState = LayoutState;
        /// <summary>
        /// The text line a box starts on (stored as TextLine, read by the children as Line).
        /// </summary>
        public static readonly Key<Dalronia.Text.TextLine> TextLine = new Key<Dalronia.Text.TextLine>(true, false);
        public static readonly Key<Dalronia.Text.TextLine> Line = TextLine;

        // What a pass measured or placed: stays with the box.
        public static readonly Key<bool> Measured = new Key<bool>(false, false);
        public static readonly Key<bool> Flagged = new Key<bool>(false, false);
        public static readonly Key<bool> BoundsChanged = new Key<bool>(false, false);
        public static readonly Key<double> Extent = new Key<double>(false, false);
        public static readonly Key<double> Clear = new Key<double>(false, false);
        public static readonly Key<List<LayoutBox>> Boxes = new Key<List<LayoutBox>>(false, false);
        public static readonly Key<LayoutBox> PendingStage = new Key<LayoutBox>(false, false);
        public static readonly Key<LayoutBox.BoxConstraint> Constraint = new Key<LayoutBox.BoxConstraint>(false, false);
        public static readonly Key<BorderLines2> BorderLines = new Key<BorderLines2>(false, false);
        public static readonly Key<BoundsMap<ArrangeRequest>> Bounds = new Key<BoundsMap<ArrangeRequest>>(false, false);
        public static readonly Key<BoundsMap<ArrangeRequest>> PendingBounds = new Key<BoundsMap<ArrangeRequest>>(false, false);
        public static readonly Key<BoundsMap<ArrangeRequest>> ContentBounds = new Key<BoundsMap<ArrangeRequest>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> CellBounds = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> FloatBounds = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> Shifts = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> Fragments = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> Pieces = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> SpecialContentBounds = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> DeferredBounds = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<EdgeValues>> PreviousDeferredBounds = new Key<BoundsMap<EdgeValues>>(false, false);
        public static readonly Key<BoundsMap<BoundsMap<EdgeValues>>> FragmentsById = new Key<BoundsMap<BoundsMap<EdgeValues>>>(false, false);
        public static readonly Key<BoundsMap<BoundsMap<EdgeValues>>> ExtentRows = new Key<BoundsMap<BoundsMap<EdgeValues>>>(false, false);
        public static readonly Key<BoundsMap<double>> ColumnWidths = new Key<BoundsMap<double>>(false, false);
        public static readonly Key<BoundsMap<double>> ContentOffsets = new Key<BoundsMap<double>>(false, false);
        public static readonly Key<TagMap<int, List<LayoutBox.CursorSnapshot>>> DeferredContent = new Key<TagMap<int, List<LayoutBox.CursorSnapshot>>>(false, false);
        /// <summary>
        /// Where a replayed box starts (ReplayDeferred stores it, AddPendingContent reads it as
        /// SourcePosition; the cell layout's twins are ProcessPendingSlots and ArrangeLinkedContent with
        /// one key, StartPosition).
        /// </summary>
        public static readonly Key<ContentPosition> SourcePosition = new Key<ContentPosition>(false, false);
        /// <summary>
        /// The ids of the special content (headers) placed inside a box; FindContaining reads
        /// them as ContainedIds.
        /// </summary>
        public static readonly Key<List<int>> ContainedIds = new Key<List<int>>(false, false);
        /// <summary>
        /// The solver of a table cell's box: the table layouts store it as HeaderFooter/Streams,
        /// the row layout reads it as CellSolver.
        /// </summary>
        public static readonly Key<Solver> CellSolver = new Key<Solver>(false, false);
        public static readonly Key<Solver> HeaderFooter = CellSolver;
        public static readonly Key<Solver> Streams = CellSolver;
        public static readonly Key<Dalronia.Publisher.PageNumber> ItemNumber = new Key<Dalronia.Publisher.PageNumber>(true, false);

        /// <summary>
        /// T gives the type of the value stored under the key.
        /// </summary>
        public class Key<T> : DataKeys
        {
            internal Key(bool copyable, bool cloneable)
                : base(copyable, cloneable)
            {
            }
        }
    }
}
