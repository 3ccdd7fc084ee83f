/*
 * Formats a table and its optional caption as one area, then sizes and places that area from both
 * results. Format is the main path. It reads a caption-side code and formats the first caption
 * child with a TableColumnBox on a cloned state. It then formats each table child, narrowing the
 * table's leading span when the caption sits on side 3 or 4. Last it stores the caption and then
 * the table in children. Process reads children in that order to shift one box past the other for
 * side codes 1 and 2, and TableColumnBox.Process adds the offset Format stored for side code 4.
 * FillLevels and GetLevelHeight walk the same children to sum block spacing and set child offsets.
 */
using BreakChain = Dalronia.Xml.FO.Flow.Iterators.BreakChain;
using AreaLayout = Dalronia.Xml.FO.Flow.Iterators.Placement;
using SpaceState = Dalronia.Xml.FO.Flow.Iterators.SpaceSpecifier;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using ISplittable = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;

namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.PropertyName;

/// <summary>
/// Serves as both the splittable and the area contract over one set of fields, with most members
/// implemented explicitly.
/// </summary>
internal class TableBox : ISplittable, Area {

    /// <summary>
    /// Process, ToOuter and ToInner read this parent's FlowRange.CrossStart, and Process skips that
    /// cross offset when parent is null.
    /// </summary>
    private Area            parent;
    /// <summary>
    /// Copied from the parent's BlockProgression at construction; its EndVector turns the cross
    /// offset into a position shift in Process.
    /// </summary>
    private Orientation     writingMode;
    private BoxEdges        borders;
    /// <summary>
    /// Holds the outer, padded, border and final areas; Format writes OuterArea and calls Arrange,
    /// and the FlowRange setter passes its box to Arrange as well.
    /// </summary>
    private AreaLayout      areaLayout;
    /// <summary>
    /// Replaced by LayoutInline through its out parameter at the start of Format and exposed as
    /// ClipRange.
    /// </summary>
    private FlowBox         bounds;
    private Dalronia.Xml.FO.Formatting.Elements.FoElement element;
    private BlockProperties properties;
    /// <summary>
    /// Format adds the caption first and then the table, which is the order Process relies on when
    /// it casts index 0 and index 1.
    /// </summary>
    private ArrayList       children;
    /// <summary>
    /// Written through ISplittable.Offset, for example by a parent's GetLevelHeight, and combined
    /// with the parent's CrossStart in Process, ToOuter and ToInner.
    /// </summary>
    private double          blockOffset;
    /// <summary>
    /// True when the iterator had no next item at the start of Format; reported as CanBreak.
    /// </summary>
    private bool            hasNoContent;
    /// <summary>
    /// Set from the negation of iterator.IsFinished() at the end of Format and reported as
    /// CanStretch.
    /// </summary>
    private bool            isComplete;
    /// <summary>
    /// Backs IsDirty; unless the caption side code is 1, its value goes into the table's Current
    /// space state.
    /// </summary>
    private bool            isSplit;

    /// <summary>
    /// Side code read from the caption-side attribute: 1 and 2 place caption and table along the
    /// cross axis, 3 and 4 stack them along the main axis, and any other code leaves width and
    /// height at zero.
    /// </summary>
    private int captionSide;

    //------------------------------------------------------------

    private TableBox(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Area parentArea) {

        // Sets only the parent, element, writing mode and properties; borders, layout, children
        // and bounds keep their default values.
        parent = parentArea; 

        element = foElement;

            writingMode = parentArea.BlockProgression;

        properties = new BlockProperties(this, renderer);
    }

    //------------------------------------------------------------

    public TableBox(Area parentArea, Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer) {

        parent = parentArea; 

        element = foElement;

            writingMode = parentArea.BlockProgression;

        properties = new BlockProperties(this, renderer);

        isComplete = false; 

        borders = new Dalronia.Xml.FO.Borders.BoxEdges((Area)this, foElement);

        // The border-collapse value is narrowed to a byte for BoxSpacing.Create, and the resulting
        // spacing feeds the layout created next.
        BoxSpacing spacing = BoxSpacing.Create((Area)this, true, (byte) properties.BorderCollapse);

        areaLayout = AreaLayout.Create((Area)this, foElement, spacing);

        children = new ArrayList(); 

        // Starting bounds with NaN for two of the values; Format replaces them through
        // LayoutInline before any child is laid out.
        bounds = FlowBox.Create(writingMode, 0, double.NaN, 0, double.NaN);
    }

    //------------------------------------------------------------

    public Dalronia.Xml.FO.Formatting.Elements.FoElement Element {

        get { 

            return element; 
        }
    }

    //------------------------------------------------------------

    public BlockProperties Properties {

        get {
            return properties;
        }
    }

    //------------------------------------------------------------

    public static Area Create(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Area parentArea, FormatState state) { 

        // The renderer passed on is the format state's State property.
        return new TableBox(parentArea, foElement, state.State);
    }

    //------------------------------------------------------------

    public virtual double Clear {

        get {

            // Reports zero and ignores writes, so a GetLevelHeight like the one below adds nothing
            // for this box's clearance.
            return 0;
        }
        set {
        }
    }

    //------------------------------------------------------------

    Area Area.Parent {

        get {
            return parent;
        }
        set {
            parent = value;
        }
    }

    //------------------------------------------------------------

    bool Area.IsFloating {
        get {
            return true;
        }
    }

    //------------------------------------------------------------

    public virtual IAreaBehavior Behavior {

        get { 

            return BreakKind.Normal;
        }
    }

    //------------------------------------------------------------

    public virtual AreaKind Display {

        get {

            return AreaClasses.TableAndCaption;
        }
    }

    //------------------------------------------------------------

    public Orientation BlockProgression {

        get {
            return writingMode;
        }
    }

    //------------------------------------------------------------

    bool Area.IsRelative {

        get {

            return false;
        }
    }
    //------------------------------------------------------------

    bool Area.IsPositioned {

        get {

            return false;
        }
    }

    //------------------------------------------------------------

    bool Area.CanBreak {

        get {

            // Breakable only when Format found the iterator empty.
            return hasNoContent;
        }
    }

    //------------------------------------------------------------

    bool Area.CanStretch {

        get {

            return isComplete;
        }
    }

    //------------------------------------------------------------

    BoxEdges Area.Edges {

        get {
            return borders;
        }
    }

    //------------------------------------------------------------

    FlowBox Area.ContentArea {

        get {

            return areaLayout.FinalArea;
        }
    }

    //------------------------------------------------------------

    public FlowBox FlowRange {

        get {

            return areaLayout.OuterArea;
        }

        set {
            // Assigning passes the new box to Arrange with this area, so the layout's areas follow
            // it.
            areaLayout.Arrange(value, this);
        }

    }

    //------------------------------------------------------------

    Placement Area.Placement {

        get {

            return areaLayout;
        }
    }

    //------------------------------------------------------------

    FlowBox Area.ClipRange {

        get {

            return bounds;
        }
    }

    //------------------------------------------------------------

    BlockProperties Area.Properties {

        get {

            return properties;
        }
    }

    //------------------------------------------------------------

    AreaIterator Area.CreateCursor(FormatState state, AreaIterator iterator) {

        return null;
    }

    //------------------------------------------------------------

    BreakFlag Area.Format(FormatState state, AreaIterator iterator) {

        // Read before anything consumes the iterator, so it reflects whether the area had any
        // content.
        hasNoContent = !iterator.HasNext();

        LayoutHelper.LayoutInline(state, this, out bounds, true);

        LayoutHelper.AddStartChildren(state, this);

        // Cached for the sizing switch below; Process reads the attribute again instead of using
        // this field.
        captionSide = DirectionalSideParser.GetSideCode( Element[ElementNames.CaptionSideAttribute], BlockProgression);

        AreaIterator       item = null;
        TableColumnBox     caption = null;
        TableLayout        table = null;

        // First table-caption child of the element, or null; it is formatted here, ahead of the
        // item loop, which then steps over caption items.
        Dalronia.Xml.FO.Formatting.Elements.FoElement captionElement = element[0, ElementNames.TableCaptionElement];

        if( captionElement != null ) { 

            // The caption is formatted against a clone of the state, and its leading span is
            // narrowed on that clone rather than on state.
            FormatState captionState = state.Clone();
            caption = new TableColumnBox(this, captionElement, state.State);

            double diff;

            // For stacked captions the inline size is fixed first: the explicit optimum
            // inline-progression-dimension if one is set, otherwise a measured width.
            if( captionSide == 3 || captionSide == 4 ) {

                diff  = caption.Properties.InlineProgressionDimension.Optimum;

                // NaN means no optimum was given, so the caption is measured with Width instead.
                if( double.IsNaN(diff) ) {

                    // The measuring state starts from fresh space states and a run of negative
                    // infinities, and its leading and trailing spans share one ExpandableSpan
                    // built from two copies of the caption's leading box, the second with End set
                    // to minus its Start.
                    FormatState measureState = new FormatState(properties.Context);

                    measureState.Initial  = measureState.Working  = measureState.Final         = new SpaceState();
                    measureState.Run  = new FloatBounds(
                        float.NegativeInfinity,
                        float.NegativeInfinity,
                        float.NegativeInfinity);
                    FlowBox start = captionState.Leading.Clone();
                    FlowBox end   = captionState.Leading.Clone();
                    end.End       = -end.Start;
                    measureState.Leading = measureState.Trailing = new Dalronia.Xml.FO.Borders.ExpandableSpan(
                        start,
                        end);

                    caption.Width( measureState, new ContentIterator(captionElement), true);

                    // Width leaves the measured extent in the shared leading span, which is read
                    // back here.
                    diff                   = measureState.Leading.MainExtent;
                }

                // Sets End so that Start plus End equals diff; for example Start 10 and diff 120
                // give End 110.
                captionState.Leading.End = diff - captionState.Leading.Start;
            }

            caption.Format( captionState, new ContentIterator(captionElement));
        }

        //-----------------------------------------------------------------

        item = iterator.Next(state);

        while( item != null ) {

            if( item.Element != null) {

                switch( item.Element.Name.Name) {

                    case "table-caption": {

                        // Captions were already formatted before the loop, so caption items are
                        // skipped here.
                        iterator.Skip();

                        break;
                    }
                    case "table": {

                        FormatState tableState = state.Clone();

                        // Each table item reassigns table, so after the loop it refers to the last
                        // table formatted.
                        table = item.CreateBox(this, tableState) as TableLayout;
                        
                        // The table gets fresh initial, working and final space states instead of
                        // those cloned from state.
                        tableState.Initial  = new SpaceState();
                        tableState.Working  = new SpaceState();
                        tableState.Final    = new SpaceState();

                        // The flag is false when the caption is on side 1 and otherwise follows
                        // isSplit.
                        tableState.Current = new SpaceState( 0, (captionSide == 1 ? false : isSplit), FuzzyNumber.None);
                        // A new float chain holding only the current run and this table.
                        tableState.Floats = new BreakChain.MultiWidthChain(double.NaN);
                        tableState.Floats.Add( 
                            state.Run, 
                            null, 
                            table);

                        // Side 3 takes the caption's main extent off the table's leading Start and
                        // side 4 takes it off End; a caption extent of 40 on side 3 turns Start 0
                        // into -40.
                        if( caption != null ) { 

                            if( captionSide == 3 ) { 
                                tableState.Leading.Start -= caption.Placement.FinalArea.MainExtent;
                            }
                            else if( captionSide == 4 ) {
                                tableState.Leading.End -= caption.Placement.FinalArea.MainExtent;
                            }
                        }

                        table.Format(tableState, item);

                        break;
                    }
                }
            }

            item = iterator.Next(state);
        }

        // With the caption on side 4, TableColumnBox.Process later adds the table's main extent to
        // the caption's Y; a table final area 300 long adds 300.
        if( caption != null && table != null && captionSide == 4) {

            caption.CaptionOffset = table.Placement.FinalArea.MainExtent;	
        }

        double width  = 0;
        double height = 0;

        // Codes 1 and 2 add cross extents and keep the larger main extent: caption cross 50 main
        // 30 and table cross 200 main 100 give width 250, height 100. Codes 3 and 4 add main
        // extents and keep the larger cross extent, giving height 130 and width 200 for the same
        // boxes.
        switch( captionSide) {

            case 1: 
            case 2: { 

                width  = (caption != null ? caption.Placement.FinalArea.CrossExtent : 0) + (table != null ? table.Placement.FinalArea.CrossExtent : 0);
                height = Math.Max( (caption != null ? caption.Placement.FinalArea.MainExtent : 0), (table != null ? table.Placement.FinalArea.MainExtent : 0));

                break;
            }
            case 3: 
            case 4: { 

                height = (caption != null ? caption.Placement.FinalArea.MainExtent : 0) + (table != null ? table.Placement.FinalArea.MainExtent : 0);
                width  = Math.Max( (caption != null ? caption.Placement.FinalArea.CrossExtent : 0), (table != null ? table.Placement.FinalArea.CrossExtent : 0));

                break;
            }
        }

        // Order matters: when both are present, Process casts children[0] to the caption and
        // children[1] to the table.
        if( caption != null) {

            children.Add( caption);
        }

        if( table != null) {

            children.Add(table);
        }


        isComplete = !iterator.IsFinished();

        // The outer box spans cross 0 to the computed width, and End is set so that Start plus End
        // equals height.
        areaLayout.OuterArea.CrossStart = 0;
        areaLayout.OuterArea.CrossEnd  = width;
        areaLayout.OuterArea.End = height - areaLayout.OuterArea.Start;

        // Arrange recomputes the remaining layout areas from the updated outer box.
        areaLayout.Arrange(areaLayout.OuterArea, this);

        LayoutHelper.AddEndChildren(state, this);

        // Returns a completed result however many items were formatted.
        return BreakFlag.Create(true, FormatResultType.Completed);
    }

    //------------------------------------------------------------

    void ISplittable.Layout(
        SpaceState space, 
        ref FloatBounds run, 
        bool isFirst,
        ref double value, 
        bool isFinal,
        FormatState state) {
    }

    //------------------------------------------------------------

    bool Area.Complete(FormatState state, bool force) {

        return LayoutHelper.RegisterIndexEntries( this, state, force);
    }

    //------------------------------------------------------------

    public bool Width(FormatState state, AreaIterator iterator, bool force) {

        // Both spans are read as ExpandableSpan; the leading one is rebuilt from both plus the
        // border start and end, then narrowed on each side by spacing width and length.
        Dalronia.Xml.FO.Borders.ExpandableSpan size  = state.Trailing as Dalronia.Xml.FO.Borders.ExpandableSpan;
        Dalronia.Xml.FO.Borders.ExpandableSpan size2 = state.Leading as Dalronia.Xml.FO.Borders.ExpandableSpan;

        size2 = new Dalronia.Xml.FO.Borders.ExpandableSpan( 
            size2,
            size,
            borders.Start, 
            borders.End);

        size2.Start -= areaLayout.Spacing.Start.Width + areaLayout.Lengths.Start.Length;
        size2.End   -= areaLayout.Spacing.End  .Width + areaLayout.Lengths.End  .Length;

        // A negative main extent is expanded by its magnitude; -12 leads to Expand(12).
        if( size2.MainExtent < 0.0) {

            size2.Expand(-size2.MainExtent);
        }

        // Children are measured with the narrowed span as leading and the original trailing span.
        FormatState childState = state.Clone();

        childState.Leading     = size2;
        childState.Trailing = size;

        if( iterator.IsFinished()) {

            while( iterator.IsFinished()) {

                AreaIterator next = iterator.Next(state);
                Area area = next.CreateBox(this, state);

                if( area != null) {

                    area.Width( childState, next, force);
                }
            }
        }
        else {

            iterator.Skip();
        }

        // Returns false whatever the children report.
        return false;
    }

    //------------------------------------------------------------

    void ISplittable.FillLevels(LevelTable levels) {

        FuzzyNumber clear;

        ISplittable area;

        LevelTable sum_ie = levels; 

        // Level 0 first gets the padded cross extent minus the outer cross extent, as a length.
        sum_ie[ 0] = sum_ie[ 0] + new Dalronia.Xml.FO.Borders.LengthSpec( areaLayout.PaddedArea.CrossExtent - areaLayout.OuterArea.CrossExtent);

        clear = FuzzyNumber.None;

        // Only block children that are not dirty count; each gap combines the previous after-space
        // with the next before-space, so two neighbours contribute one combined gap.
        foreach( Area box in children) {

            if( box.Behavior.IsBlock) {

                area = box as ISplittable;

                if( !area.IsDirty) {

                    LevelTable sum_cs = levels; 

                    sum_cs[ 0] = sum_cs[ 0] + FuzzyNumber.Combine( 
                        clear, 
                        box.Edges.BeforeEdge.Space,
                        false);

                    // Each counted child adds its own levels into the same table.
                    area.FillLevels(levels);

                    clear = box.Edges.AfterEdge.Space;  
                }
            }
        }

        LevelTable sum_rls = levels; 

        // The last counted child's after-space is added after the loop; with no counted children
        // FuzzyNumber.None is added.
        sum_rls[ 0] = sum_rls[ 0] + clear;
    }

    //------------------------------------------------------------

    double ISplittable.GetLevelHeight( double scale, LevelTable levels, int level) {

        // Only level 0 has a height here; any other level gives 0.
        if( level == 0) {

            // sumClear tracks the running position used for child offsets, while total sums each
            // gap's distance from its minimum plus each child's own level height.
            double sumClear = 0;

            double total = 0;

            FuzzyNumber       currentClear = FuzzyNumber.None;

            foreach( Area  box in children) {

                if( box.Behavior.IsBlock) {

                    ISplittable area = box as ISplittable;

                    if( !area.IsDirty) {

                        // Combines the previous end-space with this child's start-space into one
                        // gap.
                        currentClear = FuzzyNumber.Combine( 
                            currentClear, 
                            box.Edges.Start.Space,
                            false);

                        sumClear += currentClear.ToDouble(scale);

                        total += currentClear.DistanceFromMinimum(scale);

                        // Offset is the running position plus the child's content start plus its
                        // Clear; a first gap of 5, content start 2 and Clear 0 give 7.
                        area.Offset = sumClear + box.ContentArea.Start + area.Clear;

                        total += area.GetLevelHeight( scale, levels, level);

                        // Advances past the child's content main extent before the next gap is
                        // combined.
                        sumClear += box.ContentArea.MainExtent;

                        currentClear       = box.Edges.End.Space;
                    }
                }
            }

            // The gap after the last child still counts toward total.
            sumClear += currentClear .ToDouble(scale);
            total    += currentClear .DistanceFromMinimum(scale);

            return total;
        }

        return 0;
    }

    //------------------------------------------------------------

    void Area.Process( AreaRenderer renderer, Point2D position) {

        // Position offsets from the element are applied before any cross shift.
        LayoutHelper.ApplyPositionOffset( ref position, element, this);

        // Shifts apply only when both caption and table were added.
        if( children.Count == 2) {

            TableColumnBox area0 = children[0] as TableColumnBox;
            TableLayout area1 = children[1] as TableLayout;

            // Side 1 moves the table past the caption's cross extent, and side 2 moves the caption
            // past the table's.
            switch( DirectionalSideParser.GetSideCode( Element[ElementNames.CaptionSideAttribute], BlockProgression)) {

                case 1: {

                    area1.Offset += area0.Placement.FinalArea.CrossExtent; 

                    break;
                }
                case 2: {

                    area0.Offset += area1.Placement.FinalArea.CrossExtent;	

                    break;
                }
            }
        }

        if( parent != null) { 

            // The offset relative to the parent's cross start becomes a move along EndVector;
            // blockOffset 30 with parent CrossStart 10 moves the position 20 units.
            position += (blockOffset - parent.FlowRange.CrossStart) * writingMode.EndVector;
        }

        renderer.Render( this, position);
    }

    //------------------------------------------------------------

    void Area.PaintBackground( BackgroundPainter painter, Point2D origin) {

        painter.PaintBackground( origin, areaLayout.BorderArea, element);
    }

    //------------------------------------------------------------

    void Area.DrawCellBorder( BorderRenderer painter, Point2D origin) {

        // Borders are drawn only when the spacing lengths differ from BoxSpacing.None.
        if( areaLayout.Lengths != BoxSpacing.None) {

            painter.DrawCellBorder( origin, areaLayout.BorderArea, areaLayout.PaddedArea, areaLayout.Lengths);
        }
    }

    //------------------------------------------------------------

    bool ISplittable.Adjust( bool isFirst, FuzzyNumber amount, bool isFinal) {

        return false;
    }

    //------------------------------------------------------------

    bool ISplittable.IsDirty {

        get {
            // The dirty flag is the same value as isSplit, which Format passes to the table's
            // space state.
            return isSplit;
        }
        set {
            isSplit = value;
        }
    }

    //------------------------------------------------------------

    double ISplittable.Offset {

        get {
            return blockOffset;
        }
        set {
            blockOffset = value;
        }
    }

    //------------------------------------------------------------

    System.Collections.ICollection Area.Children {

        get {
            return children;
        }
    }

    //------------------------------------------------------------

    double Area.FontSize {

        get { 

            return element.ComputeFontSize(properties.Configuration.Fonts.FontSize);
        }
    }

    //------------------------------------------------------------

    Dalronia.Drawing.Fonts.IFont Area.Font {

        get {
            return element.Font2;
        }
    }

    //------------------------------------------------------------

    int Area.ChildCount {

        get {

            return 0;
        }
    }

    //------------------------------------------------------------

    Offset Area.RelativeOffset {

        get {
            return null;
        }
    }

    //------------------------------------------------------------

    public AreaLayout LayoutBox {

        get {
            return areaLayout;
        }
    }

    //------------------------------------------------------------

    Dalronia.Xml.FO.Borders.FlowBox Area.ToOuter( Dalronia.Xml.FO.Borders.FlowBox box) {

        // ToOuter and ToInner shift by the same delta in opposite directions; blockOffset 30 and
        // parent CrossStart 10 give 20, added to CrossStart and taken from CrossEnd here.
        double delta = (blockOffset - parent.FlowRange.CrossStart);

        box = box.Clone();    

        box.CrossStart += delta;
        box.CrossEnd -= delta;

        return box;
    }

    //------------------------------------------------------------

    Dalronia.Xml.FO.Borders.FlowBox Area.ToInner( Dalronia.Xml.FO.Borders.FlowBox box) {

        // Reverses ToOuter: the same 20 is taken from CrossStart and added to CrossEnd.
        double delta = (blockOffset - parent.FlowRange.CrossStart);

        box = box.Clone();

        box.CrossStart -= delta;
        box.CrossEnd  += delta;

        return box;
    }

    //------------------------------------------------------------

    ISplittable ISplittable.Split( Area first, Area second, int index) {

        // Split gives null for this area.
        return null;
    }

    //------------------------------------------------------------

    void ISplittable.ApplySpace(SpaceState space, bool isFinal) {
    }
}

//------------------------------------------------------------

internal class TableColumnBox : FlowContainer {

    /// <summary>
    /// Set by TableBox.Format only for caption side 4; otherwise it stays 0.
    /// </summary>
    private double captionOffset;

    public TableColumnBox(Area parentArea, Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer) : base( parentArea, foElement, renderer) {

        // Replaces the base layout with one built without explicit spacing, then initializes its
        // lengths and resolves its spacing against the base tracker.
        offsets = AreaLayout.Create((Area)this, foElement);

        offsets.Lengths.Initialize( tracker.Configuration, tracker);
        offsets.Spacing.Resolve( tracker);
    }

    //------------------------------------------------------------

    public static new Area Create(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Area parentArea, FormatState state) { 

        return new TableColumnBox(parentArea, foElement, state.State);
    }

    //------------------------------------------------------------

    public override AreaKind Display {

        get {

            return AreaClasses.TableCaption;
        }
    }

    //------------------------------------------------------------

    public double CaptionOffset {

        // Write-only; the value is read only by Process.
        set {
            
            captionOffset = value;
        }
    }

    //------------------------------------------------------------

    public override void Process(
        AreaRenderer  renderer, 
        Point2D       position) {

            // Same positioning as TableBox.Process, then Y grows by captionOffset so a side-4
            // caption lands past the table.
            LayoutHelper.ApplyPositionOffset( ref position, element, this);

            if( parent != null) { 

                position += (blockOffset - parent.FlowRange.CrossStart) * writingMode.EndVector;
            }

            position.Y = position.Y + captionOffset;

            renderer.Render( this, position);               
    }
}

//------------------------------------------------------------

} //namespace
