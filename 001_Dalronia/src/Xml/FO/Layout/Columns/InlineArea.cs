/*
 * Lays out a box whose children stack along the cross (block-progression) axis and which carries
 * the float and relative boxes that belong to it. Format takes the leading range from the layout
 * state as this area's box, formats each child box the cursor produces, and runs block children
 * through Layout once for before-space and once for after-space. It also records BoxItem markers
 * as Floats. Complete pulls those floats into the children and may stretch the height to the
 * enclosing column; Split moves trailing children and floats into a new area. The area and
 * transform fields are set only by Format (via BeginFormat) or by Split, so Layout, ApplySpace,
 * Process, ToOuter and ToInner depend on one of those having run first.
 */
namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;
    using Dalronia.Xml.FO.Flow.Iterators;

    /// <summary>
    /// Several interface members return fixed values: Adjust is false, IsDirty, Offset and Clear
    /// read 0 and ignore writes, IsFloating and IsPositioned are true, and ChildCount is 0 whatever
    /// Children holds.
    /// </summary>
    internal class InlineArea : AreaBase, AlignmentContext
    {
        /// <summary>
        /// Source of the layout cursor in CreateCursor; Create passes the same element here as for
        /// the element field.
        /// </summary>
        private Dalronia.Xml.FO.Formatting.Elements.FoElement contentElement;
        /// <summary>
        /// Supplies BlockProgression, CanBreak, CanStretch and FlowRange; Complete also walks three
        /// and four levels up from it, expecting a ColumnArea and a Region.
        /// </summary>
        private AlignmentContext parent;
        private Dalronia.Core.Orientation writingMode;
        private Dalronia.Xml.FO.Formatting.Elements.FoElement element;
        /// <summary>
        /// Built only by the public constructor or cloned by Split; the protected constructor
        /// leaves it null.
        /// </summary>
        private Dalronia.Xml.FO.Borders.BoxEdges edges;
        /// <summary>
        /// Null until BeginFormat or Split assigns it. ContentArea, FlowRange and ClipRange all
        /// return this one object, so a change made through any of them is seen through the others.
        /// </summary>
        private Dalronia.Xml.FO.Borders.FlowBox area;
        private BlockProperties properties;
        /// <summary>
        /// Holds both block areas and RelativePosition boxes; only entries whose Behavior.IsBlock
        /// is true take part in the spacing passes.
        /// </summary>
        private System.Collections.ArrayList children;
        /// <summary>
        /// Offset along the inline axis, applied in Process, ToOuter and ToInner.
        /// </summary>
        private double shift;
        /// <summary>
        /// Set in BeginFormat to the negated start of the area and copied by Split; Process
        /// rewrites its Position on each call.
        /// </summary>
        private Dalronia.Core.Offset transform;

        /// <summary>
        /// Read and then set to null by Split, so each pending list is handled by only one split.
        /// </summary>
        public System.Collections.ArrayList PendingFloats;
        /// <summary>
        /// Rebuilt by Format from markers bound to this area. Split and Complete use it without a
        /// null check, so Format or Split must have set it first.
        /// </summary>
        public System.Collections.ArrayList Floats;

        /// <summary>
        /// Result of the previous Complete call. It starts true, so the first resolved call runs
        /// the height step when final is false (true ^ false) and skips it when final is true.
        /// </summary>
        private bool wasResolved = true;

        /// <summary>
        /// Used only by Split, which fills in edges, children, contentElement, area and transform
        /// afterwards. The parent must be non-null because its BlockProgression is read here.
        /// </summary>
        protected InlineArea(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, AlignmentContext parentArea)
        {
            parent = parentArea;

            properties = new BlockProperties(this, renderer);
            element = foElement;

            writingMode
                = parent.BlockProgression;
        }

        /// <summary>
        /// Starts with an empty child list and edges oriented by the parent's block progression;
        /// area stays null until Format runs.
        /// </summary>
        public InlineArea(AlignmentContext parentArea
            , Dalronia.Xml.FO.Formatting.Elements.FoElement foElement
            , Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Dalronia.Xml.FO.Formatting.Elements.FoElement content)
        {
            parent = parentArea;

            writingMode
                = parent.BlockProgression;

            element = foElement;
            properties = new BlockProperties(this, renderer);

            edges = new Dalronia.Xml.FO.Borders.BoxEdges(writingMode);
            children = new System.Collections.ArrayList();

            contentElement = content;
        }

        public double Shift
        {
            get
            {
                return shift;
            }
            set
            {
                shift = value;
            }
        }

        /// <summary>
        /// Works on a new SpaceSpecifier built from the argument, so the caller's specifier is not
        /// changed. It sets value to the edge position before or after this area, then lays out
        /// block children from the matching end. Only the first one laid out receives the caller's
        /// first flag. The walk stops at the first child whose Adjust fails. When there are no
        /// block children, fits stays false and the initial value is kept.
        /// </summary>
        public void Layout(SpaceSpecifier space, ref Dalronia.Core.FloatBounds bounds, bool first, ref double value, bool before, LayoutState context)
        {
            space = new SpaceSpecifier(space);

            if (before)
            {	
                // before
                space.Add += -area.CrossStart - space.Combine(Dalronia.Xml.FO.Borders.Spacing.None, Dalronia.Xml.FO.Borders.BorderSpecification.None, Dalronia.Core.FuzzyNumber.None, true);

                value = space.Add - space.Value.Minimum;
            }
            else
            {	
                // after
                space.Add += -area.CrossStart + space.Combine(Dalronia.Xml.FO.Borders.Spacing.None, Dalronia.Xml.FO.Borders.BorderSpecification.None, Dalronia.Core.FuzzyNumber.None, true);

                value = space.Add + area.CrossExtent + space.Value.Minimum;
            }

            bool fits = false;

            // Walks forward from index 0 when before is set, otherwise backward from the last
            // child to index 0.
            for (int i = before ? 0 : children.Count - 1; (before ? i < children.Count : i > -1); i += before ? 1 : -1)
            {
                AreaBase child = children[i] as AreaBase;
                if (child != null && child.Behavior.IsBlock)
                {
                    child.Layout(space, ref bounds, first, ref value, before, context);
                    first = false;

                    // A true result means the child absorbed the space; its before and after
                    // spaces are merged in so the next sibling sees the collapsed total.
                    if (child.Adjust(space.IsConditional, space.Value, before))
                    {
                        fits = true;
                        space.MergeLengths(new Dalronia.Core.FuzzyNumber[] { child.Edges.BeforeEdge.Space, child.Edges.AfterEdge.Space });
                    }
                    else 
                    {
                        fits = false;
                        break;
                    }
                }
            }

            // Only when the last examined child absorbed the space is value recomputed; the before
            // case adds CrossExtent so the result lies past the whole area.
            if (fits)
            {
                if (before)
                {   // before
                    value = space.Add - space.Value.Minimum + area.CrossExtent;
                }
                else
                {	// after
                    value = space.Add + space.Value.Minimum;
                }
            }
        }

        /// <summary>
        /// Pushes leading or trailing space into the block children. Children that absorb it are
        /// merged and marked dirty. The first child that does not absorb it receives ApplySpace
        /// recursively, and this area's cross range is moved to that child's new edge, which ends
        /// the walk. If the walk is never stopped, the empty path removes the whole extent.
        /// </summary>
        public void ApplySpace(SpaceSpecifier space, bool before)
        {
            space = new SpaceSpecifier(space);
            // Folds any pending length into the running offset and makes the space conditional
            // before the walk.
            space.Add += space.ConsumeLength(-1);
            space.IsConditional = true;

            // With three children and before set, start 0, end 3, add 1 visit 0,1,2. Otherwise
            // start 2, end -1, add -1; multiplying both sides by add turns the test into i > -1,
            // which visits 2,1,0.
            int start
                = before ? 0 : children.Count - 1;
            int end
                = before ? children.Count : -1;
            int add
                = before ? 1 : -1;

            bool empty = true;
            for (int i = start; i * add < end * add; i += add)
            {
                // element
                AreaBase child = children[i] as AreaBase;
                if (child != null && child.Behavior.IsBlock)
                {
                    if (child.Adjust(space.IsConditional, space.Value, false))
                    {
                        space.MergeLength(child.Edges.AfterEdge.Space);
                        space.MergeLength(child.Edges.BeforeEdge.Space);
                        child.IsDirty = true;
                        empty = true;
                    }
                    else
                    {
                        child.ApplySpace(space, before);
                        
                        // after
                        if (before)
                        {
                            // d is how far the child's offset lies past its clip start plus its
                            // minimum before-space. For offset 10, clip start 2 and space 3, d is
                            // 5. The area start and every block child's offset drop by 5, so the
                            // children keep their places relative to the area.
                            double d = child.Offset
                                - child.ClipRange.CrossStart
                                - child.Edges.BeforeEdge.Space.Minimum;
                            area.CrossStart -= d;
                            foreach (AlignmentContext item in children)
                            {
                                AreaBase sibling = item as AreaBase;
                                if (sibling != null && sibling.Behavior.IsBlock)
                                    sibling.Offset -= d;
                            }
                        }
                        else
                        {
                            // d is the child's outer end: its offset plus clip end plus minimum
                            // after-space. CrossEnd is assigned d minus CrossStart, the same form
                            // Format uses when it sets the block size.
                            double d = child.Offset
                                + child.ClipRange.CrossEnd
                                + child.Edges.AfterEdge.Space.Minimum;
                            area.CrossEnd = d - area.CrossStart;
                        }
                        empty = false;

                        // end
                        break;
                    }

                }
            }

            // Reached when no block child stopped the walk, including when there are none. With an
            // extent of 20, before mode shifts the start and each block child back by 20, and
            // after mode pulls the end in by 20.
            if (empty)
            {
                // set width
                double d = area.CrossExtent;
                if (before)
                {
                    foreach (AlignmentContext item in children)
                    {
                        AreaBase sibling = item as AreaBase;
                        if (sibling != null && sibling.Behavior.IsBlock)
                            sibling.Offset -= d;
                    }
                    area.CrossStart -= d;
                }
                else
                {
                    area.CrossEnd -= d;
                }
            }
        }

        /// <summary>
        /// Creates a sibling area with the same element, renderer context and parent, plus clones
        /// of area, edges and transform. If previous is null and next is this area, all children
        /// move to the new area. If next is null and previous is this area, the new area starts
        /// empty. Otherwise the children from next onward move. Floats are then redistributed, and
        /// the new area is returned.
        /// </summary>
        public AreaBase Split(AlignmentContext previous, AlignmentContext next, int index)
        {
            InlineArea splitArea = new InlineArea(element, properties.Context, parent);
            splitArea.area = area.Clone();
            splitArea.edges = edges.Clone();
            splitArea.contentElement = contentElement;
            splitArea.transform = new Dalronia.Core.Offset(transform);

            // Everything moves: the new area takes the whole list, each child is re-parented to
            // it, and this area is left empty.
            if (previous == null && next == this)
            {
                // prev is empty
                splitArea.children = new System.Collections.ArrayList(children);

                foreach (AlignmentContext child in splitArea.children)
                {
                    child.Parent = splitArea;
                }

                children.Clear();
            }
            else if (next == null && previous == this)
            {
                // next is empty
                splitArea.children = new System.Collections.ArrayList();
            }
            else
            {

                // fill next
                splitArea.children = new System.Collections.ArrayList();
                // A next that is not yet listed is inserted right after previous; if previous is
                // absent too, IndexOf gives -1 and next goes to index 0.
                if (children.IndexOf(next) == -1)	// add empty
                    children.Insert(children.IndexOf(previous) + 1, next);
                // With children A,B,C,D and next = C, entries C and D are re-parented and copied
                // over in order.
                for (int i = children.IndexOf(next); i < children.Count; i++)
                {
                    AlignmentContext child = children[i] as AlignmentContext;
                    child.Parent = splitArea;
                    splitArea.children.Add(child);
                }

                // The moved tail is removed only after the copy, so this area keeps A and B.
                children.RemoveRange(children.IndexOf(next), children.Count - children.IndexOf(next));
            }

            // All floats move to the new area first; the pending list then decides which ones come
            // back.
            splitArea.Floats = new System.Collections.ArrayList(Floats);
            Floats.Clear();

            if (PendingFloats != null)
            {
                foreach (LayoutItem item in PendingFloats)
                {
                    // A pending item with no destination whose source is a RelativePosition
                    // belongs before the break, so it is taken back from the new area.
                    if (item.Destination == null
                        && item.Source is Dalronia.Xml.FO.IndexRanges.RelativePosition)
                    {
                        splitArea.Floats.Remove(item.Source);
                        Floats.Add(item.Source);
                    }
                    else
                        if (item.Source != null && item.Destination != null)
                    {
                        // For an item with both ends, the owner is walked up to its nearest
                        // RelativePosition ancestor. If one exists, it is measured, its trailing
                        // space is removed, and it stays here. The second part of the split, with
                        // its leading space removed, replaces it in the new area.
                        Dalronia.Xml.FO.Flow.Iterators.Split split = Dalronia.Xml.FO.Flow.Iterators.Split.Create(item);

                        AreaBase owner = split.Owner;
                        while (!(owner is Dalronia.Xml.FO.IndexRanges.RelativePosition) && owner != null)
                        {
                            owner = owner.Parent as AreaBase;
                        }

                        if (owner != null)
                        {
                            Dalronia.Xml.FO.Flow.Iterators.Split.MeasureWidth(owner, ref split);

                            owner.ApplySpace(new SpaceSpecifier(), false);

                            splitArea.Floats.Remove(owner);

                            AreaBase remainder = (split as AreaSplit).SecondArea;
                            remainder.ApplySpace(new SpaceSpecifier(), true);
                            splitArea.Floats.Add(remainder);

                            Floats.Add(owner);
                        }
                    }
                }
                // Clearing the list means a later Split does not replay these items.
                PendingFloats = null;
            }

            // Each float now in the new area is re-anchored to it; the foreach casts every entry
            // to RelativePosition.
            foreach (Dalronia.Xml.FO.IndexRanges.RelativePosition rel in splitArea.Floats)
            {
                rel.Anchor = splitArea;
            }

            return splitArea;
        }

        /// <summary>
        /// No per-level data is contributed by this area.
        /// </summary>
        public void FillLevels(LevelTable levels)
        {

        }

        /// <summary>
        /// Adds nothing to a level's height.
        /// </summary>
        public double GetLevelHeight(double length, LevelTable levels, int level)
        {
            return 0.0;
        }

        /// <summary>
        /// Never reports that space was absorbed.
        /// </summary>
        public bool Adjust(bool conditional, Dalronia.Core.FuzzyNumber length, bool before)
        {
            return false;
        }


        /// <summary>
        /// Reads false and ignores writes, so ApplySpace marking this area dirty has no effect.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Reads 0 and ignores writes, so offset shifts applied by a parent's ApplySpace are
        /// discarded.
        /// </summary>
        public double Offset
        {
            get
            {
                return 0.0;
            }
            set
            {
            }
        }

        public double Clear
        {
            get
            {
                return 0.0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Settable so that Split can move children between areas.
        /// </summary>
        public AlignmentContext Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Always reports BreakKind.Absolute.
        /// </summary>
        public IAreaBehavior Behavior
        {
            get
            {
                return BreakKind.Absolute;
            }
        }

        public Dalronia.Core.Orientation BlockProgression
        {
            get
            {
                return writingMode;
            }
        }

        public AreaKind Display
        {
            get
            {
                return Dalronia.Xml.FO.Formatting.AreaClasses.NormalFlowReference;
            }
        }

        public bool IsFloating
        {
            get
            {
                return true;
            }
        }

        public bool IsRelative
        {
            get
            {
                return false;
            }
        }

        public bool IsPositioned
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Breaking follows the parent.
        /// </summary>
        public bool CanBreak
        {
            get
            {
                return parent.CanBreak;
            }
        }

        /// <summary>
        /// Stretching follows the parent.
        /// </summary>
        public bool CanStretch
        {
            get
            {
                return parent.CanStretch;
            }
        }

        public Dalronia.Xml.FO.Borders.BoxEdges Edges
        {
            get
            {
                return edges;
            }
        }

        /// <summary>
        /// Returns the same object as FlowRange and ClipRange.
        /// </summary>
        public Dalronia.Xml.FO.Borders.FlowBox ContentArea
        {
            get
            {
                return area;
            }
        }

        public Dalronia.Xml.FO.Borders.FlowBox FlowRange
        {
            get
            {
                return area;
            }
        }

        public Dalronia.Xml.FO.Formatting.Elements.FoElement Element
        {
            get
            {
                return element;
            }
        }

        public Dalronia.Xml.FO.Borders.FlowBox ClipRange
        {
            get
            {
                return area;
            }
        }

        public BlockProperties Properties
        {
            get
            {
                return properties;
            }
        }

        /// <summary>
        /// Gets a buffered iterator from the content element and gives it a cursor for the first
        /// child that is not a RelativePosition; the loop breaks after one. With no such child, the
        /// iterator is skipped instead. Each float that is not a descendant of this area, or that
        /// cannot break, is added as a pending cursor created with a null state.
        /// </summary>
        public ContentCursor CreateCursor(LayoutState context, ContentCursor parentCursor)
        {
            ContentIterator.BufferedContentIterator iterator = contentElement.CreateLayoutItem(context, parentCursor) as ContentIterator.BufferedContentIterator;

            bool some = false;
            foreach (AlignmentContext child in children)
            {
                if (!(child is Dalronia.Xml.FO.IndexRanges.RelativePosition))
                {
                    iterator.SetChild(child.CreateCursor(context, iterator), child.Element);

                    some = true;
                    break;
                }
            }

            if (!some)
            {
                do
                {
                    iterator.Skip();
                }
                while (iterator.IsFinished());
            }

            // added rels
            if (this.Floats != null && Floats.Count > 0)
            {
                foreach (AlignmentContext floatArea in Floats)
                {
                    // Climbs parents until it reaches this area or runs out; reaching null means
                    // the float lies outside this area's subtree.
                    AlignmentContext ancestor = floatArea;
                    while (ancestor != null && ancestor != this)
                    {
                        ancestor = ancestor.Parent;
                    }

                    if (ancestor == null || !floatArea.CanBreak)
                        iterator.Pending.Add(floatArea.CreateCursor(null, iterator));
                }
            }

            return iterator;
        }

        /// <summary>
        /// Prepares the layout state for this area. It registers a float item for the current run
        /// with this area as its target, and derives that item's maximum length from the initial
        /// space. It replaces Initial, Final and Working with new specifiers and makes them
        /// conditional, starts Current empty, and takes its box from the leading range. It returns
        /// null, so Format goes on.
        /// </summary>
        private BreakFlag BeginFormat(LayoutState context)
        {
            // The trailing range starts equal to the leading one.
            context.Trailing = context.Leading;

            context.Floats.Add(context.Run, null, this);
            context.Initial = new SpaceSpecifier(context.Initial);
            context.Floats.Last.MaximumLength = context.Initial.Add - context.Initial.ConsumeLength(-1);
            context.Initial.IsConditional = true;
            context.Final = new SpaceSpecifier(context.Final);
            // Final adds the consumed length and Working subtracts it, giving opposite adjustments
            // for the after and working spaces.
            context.Final.Add += context.Final.ConsumeLength(-1);
            context.Final.IsConditional = true;
            context.Working = new SpaceSpecifier(context.Working);
            context.Working.Add -= context.Working.ConsumeLength(-1);
            context.Working.IsConditional = true;
            context.Current = new SpaceSpecifier();
            area = context.Leading.Clone();

            // For an area starting at 5 inline and 40 cross, the transform is (-5, -40), which
            // maps the area's corner to the origin.
            transform = new Dalronia.Core.Offset(-area.Start, -area.CrossStart);

            return null;
        }

        /// <summary>
        /// Builds a new placement from the current box on every read.
        /// </summary>
        public Placement Placement
        {
            get
            {
                Placement placement = Placement.CreateEmpty();
                placement.Arrange(area, this);
                return placement;
            }
        }

        /// <summary>
        /// Formats the relative boxes held by a column-set position first, then each child the
        /// cursor yields. Block children are laid out against the initial and final spaces, and
        /// Current tracks the running after-space. Afterwards the area collects its floats, fixes
        /// its cross end from Current, and widens the span for the floats.
        /// </summary>
        public BreakFlag Format(LayoutState context, ContentCursor cursor)
        {
            BreakFlag result = BeginFormat(context);
            if (result != null)
                return result;


            // elements
            ColumnSetFormatter.Position position = cursor as ColumnSetFormatter.Position;
            // Each queued item becomes a RelativePosition formatted in a cloned state and added as
            // a child. A BoxItem built from its resolved outer area is appended to the float list.
            // The items are then cleared so they are not formatted again.
            if (position != null)
            {
                foreach (ContentCursor item in position.Items)
                {
                    // create box context
                    Dalronia.Xml.FO.IndexRanges.RelativePosition rel = new Dalronia.Xml.FO.IndexRanges.RelativePosition(this, this, item.Element, context.State);

                    LayoutState relContext = context.Clone();
                    rel.Format(relContext, item, context.Floats.Items);

                    children.Add(rel);

                    // after
                    Dalronia.Xml.FO.Borders.FlowBox range = rel.Placement.ResolvedOuterArea.Clone();

                    rel.template = new Dalronia.Xml.FO.Layout.Markers.BoxItem(range, rel, rel.Anchor, null, rel.Alignment);

                    context.Floats.AppendItem(rel.template);
                }

                position.Items.Clear();
            }

            // add positions
            if (cursor.IsFinished())
            {
                while (cursor.IsFinished())
                {
                    ContentCursor item = cursor.Next(context);
                    if (item != null)
                    {
                        AlignmentContext child = item.CreateBox(this, context);
                        LayoutState childContext = context.Clone();
                        // Captured before the child is formatted, so the constraint can be reset
                        // to its prior run afterwards.
                        LayoutItem lastItem = context.Floats.Last;
                        Dalronia.Core.FloatBounds savedRun = context.Floats.Last.Constraint;

                        if (child != null)
                        {
                            result = child.Format(childContext, item);

                            if (result.Enabled)
                            {
                                // before
                                AreaBase block = child as AreaBase;
                                if (block != null && child.Behavior.IsBlock)
                                {
                                    // Undoes any change the child's formatting made to the last
                                    // item's constraint before the before-space pass.
                                    lastItem.Constraint.Restore(ref savedRun);

                                    block.Layout(context.Initial, ref lastItem.Constraint, true, ref lastItem.MaximumLength, true, context);

                                    // If formatting the child added no float item, a new one is
                                    // created for the block; otherwise the newest item is pointed
                                    // at the block.
                                    if (context.Floats.Last == lastItem)
                                        context.Floats.Add(context.Run, child, null);
                                    else
                                        context.Floats.Last.Source = block;

                                    context.Floats.Last.Constraint.Restore(ref context.Run);

                                    block.Layout(context.Final, ref context.Floats.Last.Constraint, true, ref context.Floats.Last.ResolvedLength, false, context);

                                    // When the block absorbs the current space, its edge spaces
                                    // merge into Current. Otherwise Current restarts at the
                                    // block's cross end with its after-space, and the space is no
                                    // longer conditional.
                                    if (block.Adjust(context.Current.IsConditional, context.Current.Value, true))
                                    {   // full "after" inf size
                                        block.IsDirty = true;
                                        context.Current.MergeLengths(new Dalronia.Core.FuzzyNumber[] { child.Edges.BeforeEdge.Space, child.Edges.AfterEdge.Space });
                                    }
                                    else
                                    {	// create "after"
                                        context.Current.Add = block.Offset + block.ContentArea.CrossEnd;
                                        context.Current.Value = block.Edges.AfterEdge.Space;
                                        context.Current.IsConditional = false;
                                    }
                                }

                                children.Add(child);
                            }

                            // A clearing result stops the loop, leaving result set so the end of
                            // Format keeps it.
                            if (result.IsClearing)
                                break;
                        }
                        else
                            cursor.Skip();
                    }

                    // Reset after each item, so a result survives the loop only when a clearing
                    // break left it set.
                    result = null;
                }
            }
            else
                cursor.Skip();

            // A normal space is replaced with None before the block size is taken from Current.
            if (context.Current.Value.IsNormal)
                context.Current.Value = Dalronia.Core.FuzzyNumber.None;


            // added rels
            Floats = new System.Collections.ArrayList();
            // Only markers with Type 3 are read as BoxItem; those whose Context is this area give
            // their Inner box as a float.
            foreach (Dalronia.Xml.FO.Layout.Markers.LayoutItem marker in context.Floats.Items)
            {
                if (marker.Type == 3)
                {
                    Dalronia.Xml.FO.Layout.Markers.BoxItem box = marker as Dalronia.Xml.FO.Layout.Markers.BoxItem;

                    if (box.Context == this)
                        Floats.Add(box.Inner);
                }
            }

            // block size;
            area.CrossEnd = context.Current.Add + context.Current.ConsumeLength(-1) - area.CrossStart;

            // added relative box size - after indents and extents
            ApplyFloatOffsets();

            // With no result left, formatting is reported as completed; a clearing result is
            // enabled only if some child was added.
            if (result == null)
                result = BreakFlag.Create(true, FormatResultType.Completed);
            else
                result.Enabled = children.Count > 0;

            return result;
        }

        /// <summary>
        /// Lets each float adjust the start and end of the cross span in turn, then writes the span
        /// back once. Nothing happens when Floats is null.
        /// </summary>
        public void ApplyFloatOffsets()
        {
            // added relative box size - after indents and extents
            if (Floats != null)
            {
                double start = area.CrossStart;
                double end = area.CrossEnd;

                foreach (Dalronia.Xml.FO.IndexRanges.RelativePosition rel in Floats)
                {
                    rel.AdjustSpan(this, ref start, ref end);
                }

                area.CrossStart = start;
                area.CrossEnd = end;
            }
        }

        /// <summary>
        /// Moves each float out of its parent's child list and into this area's own list. All
        /// children are then completed with one shared cloned state, and the area is resolved only
        /// if every child is. On a resolved call whose final flag differs from the previous status,
        /// the area may be stretched and its height distributed.
        /// </summary>
        public bool Complete(LayoutState context, bool final)
        {
            foreach (Dalronia.Xml.FO.IndexRanges.RelativePosition rel in Floats)
            {
                (rel.Parent.Children as System.Collections.ArrayList).Remove(rel);
                children.Add(rel);
            }

            bool resolved = true;
            LayoutState childContext = context.Clone();
            foreach (AlignmentContext child in children)
            {
                if (!child.Complete(childContext, final))
                    resolved = false;
            }

            if (resolved && wasResolved ^ final)
            {
                bool keepHeight = true;

                // The column sits three parents up and the region four; both are used without null
                // checks.
                ColumnArea column = parent.Parent.Parent as ColumnArea;

                Region region = parent.Parent.Parent.Parent as Region;

                // The height is released only when the region is not yet laid out and the parent
                // and grandparent each hold exactly one child.
                if (!region.IsLaidOut
                    && parent.Children.Count == 1 && parent.Parent.Children.Count == 1)
                {
                    keepHeight = false;
                }

                if (!keepHeight)
                {
                    // For a flow extent of 120 in a column of 200, CrossEnd grows by 80; because
                    // FlowRange is the area itself, the area grows too.
                    if (FlowRange.CrossExtent < column.Placement.OuterArea.CrossExtent)
                    {
                        FlowRange.CrossEnd += (column.Placement.OuterArea.CrossExtent - FlowRange.CrossExtent);
                    }

                    LayoutHelper.DistributeHeight(this, region.Element, column.Items);
                }
            }

            // Stored for the next call's comparison with final.
            wasResolved = resolved;

            return resolved;
        }

        /// <summary>
        /// Reports false without measuring.
        /// </summary>
        public bool Width(LayoutState context, ContentCursor cursor, bool force)
        {
            return false;
        }

        /// <summary>
        /// Offsets the given position by Shift along the start vector and by the gap from the
        /// parent's flow start along the end vector. A parent at 0 and an area starting at 30 move
        /// the origin by -30. The transform's position is updated before rendering at that origin.
        /// </summary>
        public void Process(Dalronia.Xml.FO.Core.Formatting.Backgrounds.AreaRenderer renderer, Dalronia.Core.Point2D position)
        {
            Dalronia.Core.Point2D origin = position + Shift * writingMode.StartVector + (parent.FlowRange.CrossStart - area.CrossStart) * writingMode.EndVector;

            transform.Position = origin + transform * writingMode;

            renderer.Render(this, origin);
        }

        /// <summary>
        /// Paints no background.
        /// </summary>
        public void PaintBackground(Dalronia.Xml.FO.Core.Formatting.Backgrounds.BackgroundPainter painter, Dalronia.Core.Point2D origin)
        {
        }

        /// <summary>
        /// Draws no borders.
        /// </summary>
        public void DrawCellBorder(Dalronia.Xml.FO.Core.Formatting.Backgrounds.BorderRenderer painter, Dalronia.Core.Point2D origin)
        {
        }

        public System.Collections.ICollection Children
        {
            get
            {
                return children;
            }
        }

        
        /// <summary>
        /// Computed by the element from the configured default font size.
        /// </summary>
        public double FontSize 
        {
            get
            {
                return (element.ComputeFontSize(properties.Configuration.Fonts.FontSize));
            }
        }

        public Dalronia.Drawing.Fonts.IFont Font
        {
            get
            {
                return element.Font2;
            }
        }

        /// <summary>
        /// Reports 0 even when children exist.
        /// </summary>
        public int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public Dalronia.Core.Offset RelativeOffset
        {
            get
            {
                return transform;
            }
        }

        /// <summary>
        /// Maps a box from this area's coordinates to the parent's and returns a new box. With the
        /// area starting at 50 and the parent at 20, d1 is 30: cross range 0..100 becomes 30..70. A
        /// Shift of 5 turns inline 0..100 into 5..95.
        /// </summary>
        public Dalronia.Xml.FO.Borders.FlowBox ToOuter(Dalronia.Xml.FO.Borders.FlowBox box)
        {
            double d1 = area.CrossStart - parent.FlowRange.CrossStart;

            box = box.Clone();
            box.CrossStart += d1;
            box.CrossEnd -= d1;
            box.Start += Shift;
            box.End -= Shift;

            return box;
        }

        /// <summary>
        /// Inverse of ToOuter: with the same numbers, 30..70 returns to 0..100 and 5..95 to 0..100.
        /// </summary>
        public Dalronia.Xml.FO.Borders.FlowBox ToInner(Dalronia.Xml.FO.Borders.FlowBox box)
        {
            double d1 = area.CrossStart - parent.FlowRange.CrossStart;

            box = box.Clone();
            box.CrossStart -= d1;
            box.CrossEnd += d1;
            box.Start -= Shift;
            box.End += Shift;

            return box;
        }

        /// <summary>
        /// Uses the same element for the area and its content, and takes the renderer from the
        /// state.
        /// </summary>
        public static AlignmentContext Create(Dalronia.Xml.FO.Formatting.Elements.FoElement foElement, AlignmentContext parentArea, LayoutState context)
        {
            return new InlineArea(parentArea, foElement, context.State, foElement);
        }
    }
}
