/*
 * Lays out one list item as two columns, label and body, that share a single block extent. Format
 * walks a Position cursor that yields the label and body iterators. FormatColumn formats each
 * column into its own list in ChildLists and its own break chain, and the item's extent is the
 * larger of the two column extents. After formatting, ApplySpace trims space at the leading or
 * trailing edge through the first or last block child of each column. The two Split methods clone
 * the item and use MoveTail to hand the trailing children to the clone. Complete lines up the
 * leading offsets of the two columns.
 */
using AreaLayout = Dalronia.Xml.FO.Flow.Iterators.Placement;
using SpaceState = Dalronia.Xml.FO.Flow.Iterators.SpaceSpecifier;
using FormatState = Dalronia.Xml.FO.Flow.Iterators.LayoutState;
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using BlockBase = Dalronia.Xml.FO.Flow.Iterators.IColumnArea;
using ISplittable = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;

namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.PropertyName;
    using Dalronia.Core;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;

    /// <summary>
    /// ISplittable members handle spacing, offset and splitting in the block direction. Area
    /// members handle cursor creation, formatting, width measurement and painting. ChildLists holds
    /// the label and body children that both groups of members work on.
    /// </summary>
    internal class ListBlock : BlockBase, ISplittable, Area
    {
        /// <summary>
        /// Copied from the parent's BlockProgression in the constructor. It is used to clone
        /// _bounds on split and is returned as this item's own BlockProgression.
        /// </summary>
        Orientation _writingMode;
        Area _parent;
        AreaLayout _layout;
        FoElement _element;
        BoxEdges _borders;
        BlockProperties _properties;
        /// <summary>
        /// Block-direction offset of this item inside its parent, read and written through
        /// ISplittable.Offset. Layout, Process, ToOuter and ToInner each subtract the parent's
        /// FlowRange.CrossStart from it to get the item's position.
        /// </summary>
        double _allocationOrSize;
        /// <summary>
        /// _afterFormatted is set in Format to the negation of iterator.HasNext(); once it is true,
        /// CreateCursor returns null. _beforeFormatted is set after formatting to the negation of
        /// iterator.IsFinished(), is cleared on the original when splitting, and picks the
        /// conditional flag for after-space.
        /// </summary>
        bool _afterFormatted, _beforeFormatted;
        FlowBox _bounds;
        /// <summary>
        /// Taken from the border edges at construction and copied unchanged into split clones;
        /// passed to every Combine call for the matching edge.
        /// </summary>
        FuzzyNumber _beforeSpace, _afterSpace;
        /// <summary>
        /// Label and body child areas, in formatting order. They are filled by FormatColumn,
        /// partitioned by MoveTail, and walked front-to-back or back-to-front by ApplySpace.
        /// </summary>
        ChildLists _elements = new ChildLists();
        /// <summary>
        /// Result of the previous Complete call. Column alignment in Complete runs only when this
        /// value differs from the final flag.
        /// </summary>
        bool _lastFit = true;

        /// <summary>
        /// _borders must be built before _beforeSpace and _afterSpace, because both are read from
        /// its edges.
        /// </summary>
        public ListBlock(Area parent, FoElement element, FoDocumentRenderer renderer)
        {
            _parent = parent;
            _element = element;
            _properties = new BlockProperties(this, renderer);
            _writingMode = parent.BlockProgression;
            _layout = AreaLayout.Create((Area)this, _element);
            _borders = new BoxEdges((Area)this, _element);
            _beforeSpace = _borders.BeforeEdge.Space;
            _afterSpace = _borders.AfterEdge.Space;
        }

        /// <summary>
        /// Factory that passes the format state's State as the renderer for BlockProperties.
        /// </summary>
        public static Area Create(FoElement element, Area parent, FormatState state)
        {
            return new ListBlock(parent, element, state.State);
        }

        /// <summary>
        /// The setter ignores every value and the getter always returns 0.
        /// </summary>
        public virtual double Clear
        {
            set { }
            get { return 0; }
        }

        /// <summary>
        /// Only isIPP, position and value are read. The item's offset minus its outer CrossStart,
        /// adjusted by the combined space, is added to the copied position. For isIPP, before-space
        /// is subtracted and value = Add minus the pending minimum. Otherwise after-space is added,
        /// using !_beforeFormatted as the conditional flag, and value = Add plus the outer extent
        /// plus the minimum. Example for isIPP: offset 10, CrossStart 0, Combine returns 4 gives
        /// Add 6, and a minimum of 2 then gives value 4.
        /// </summary>
        void ISplittable.Layout(SpaceState position, ref FloatBounds bounds, bool isStart, ref double value, bool isIPP, FormatState state)
        {
            // The parameter is rebound to a new SpaceState built from the caller's, so the Add
            // updates below go to that new instance.
            position = new SpaceState(position);
            if (isIPP)
            {
                position.Add += _allocationOrSize - _layout.OuterArea.CrossStart - position.Combine(_layout.Spacing.BlockBefore, _layout.Lengths.Before, _beforeSpace, false);
                value = position.Add - position.Value.Minimum;
            }
            else
            {
                position.Add += _allocationOrSize - _layout.OuterArea.CrossStart + position.Combine(_layout.Spacing.BlockAfter, _layout.Lengths.After, _afterSpace, !_beforeFormatted);
                value = position.Add + _layout.OuterArea.CrossExtent + position.Value.Minimum;
            }
        }

        /// <summary>
        /// Resolves this item's own space at one edge, then walks the label column and then the
        /// body column. The walk goes from the front for isIPP and from the back otherwise. Each
        /// block child is offered the space in turn. A child whose Adjust returns true is collapsed
        /// and the walk moves to the next child. The first child that returns false fixes the
        /// offset, and the item's edges are then reset from that result.
        /// </summary>
        void ISplittable.ApplySpace(SpaceState position, bool isIPP)
        {
            position = new SpaceState(position);
            // The leading side reads _afterFormatted and the trailing side reads _beforeFormatted,
            // so each side is treated as a start depending on how far formatting got.
            bool isStart = isIPP ? !_afterFormatted : !_beforeFormatted;
            SideKind _spacifier = isIPP ? SideKind.Backward : SideKind.AfterEdge;
            BorderSpecification conditional = _layout.ResolvedLengths[_spacifier];
            Spacing space = _layout.ResolvedSpacing[_spacifier];

            // Combine receives the looked-up spacing and length by ref. The possibly changed
            // locals are written back so the resolved tables keep the result.
            position.Add -= position.Combine(ref space, ref conditional, isIPP ? _beforeSpace : _afterSpace, isStart);
            _layout.ResolvedLengths[_spacifier] = conditional;
            _layout.ResolvedSpacing[_spacifier] = space;

            bool before = isIPP;
            bool stop = false;
            // The leading walk takes a minimum and the trailing walk takes a maximum, so the seeds
            // are positive infinity and 0 respectively.
            double left = isIPP ? double.PositiveInfinity : 0.0;
            int index = before ? 0 : _elements.Label.Count - 1;

            while (before ? index < _elements.Label.Count : index > -1)
            {
                ISplittable item = _elements.Label[index] as ISplittable;
                if (item != null && item.Behavior.IsBlock)
                {
                    // The child first resolves its own space in the same direction, then Adjust
                    // decides whether the pending space passes through it.
                    item.ApplySpace(position, before);
                    if (item.Adjust(position.IsConditional, position.Value, before))
                    {
                        // The child absorbed the space, so its before and after spaces merge into
                        // the pending value. stop records that the last child visited collapsed.
                        position.MergeLengths(new FuzzyNumber[2] { item.Edges.BeforeEdge.Space, item.Edges.AfterEdge.Space });
                        item.IsDirty = true;
                        stop = true;
                    }
                    else
                    {
                        if (before)
                        {
                            // Distance from the column top to where this child's content starts,
                            // less its before-space minimum. Every block child in the column moves
                            // up by it. Example: offset 12, CrossStart 2, minimum 4 give value 6,
                            // so each offset drops by 6 and left becomes 6.
                            double value = item.Offset - item.ContentArea.CrossStart - item.Edges.BeforeEdge.Space.Minimum;
                            foreach (Area child in _elements.Label)
                            {
                                ISplittable tmp = child as ISplittable;
                                if (tmp != null && tmp.Behavior.IsBlock)
                                {
                                    tmp.Offset -= value;
                                }
                            }
                            left = Math.Min(left, value);
                        }
                        else
                        {
                            // Trailing end of this child including its after-space minimum.
                            // Example: offset 20, CrossEnd 30, minimum 5 give 55.
                            left = Math.Max(left, item.Offset + item.ContentArea.CrossEnd + item.Edges.AfterEdge.Space.Minimum);
                        }
                        stop = false;
                        break;
                    }
                }
                index += (before ? 1 : -1);
            }

            {
                // The body column gets the same walk. left and stop carry over from the label
                // walk, so left ends as the minimum or maximum across both columns.
                int bodyIndex = before ? 0 : _elements.Body.Count - 1;
                {
                    {
                        while (before ? bodyIndex < _elements.Body.Count : bodyIndex > -1)
                        {
                            ISplittable item = _elements.Body[bodyIndex] as ISplittable;
                            if (item != null && item.Behavior.IsBlock)
                            {
                                item.ApplySpace(position, before);
                                if (item.Adjust(position.IsConditional, position.Value, before))
                                {
                                    position.MergeLengths(new FuzzyNumber[2] { item.Edges.BeforeEdge.Space, item.Edges.AfterEdge.Space });
                                    item.IsDirty = true;
                                    stop = true;
                                }
                                else
                                {
                                    if (before)
                                    {
                                        double value = item.Offset - item.ContentArea.CrossStart - item.Edges.BeforeEdge.Space.Minimum;
                                        foreach (Area child in _elements.Body)
                                        {
                                            ISplittable tmp = child as ISplittable;
                                            if (tmp != null && tmp.Behavior.IsBlock)
                                            {
                                                tmp.Offset -= value;
                                            }
                                        }
                                        left = Math.Min(left, value);
                                    }
                                    else
                                    {
                                        left = Math.Max(left, item.Offset + item.ContentArea.CrossEnd + item.Edges.AfterEdge.Space.Minimum);
                                    }
                                    stop = false;
                                    break;
                                }
                            }
                            bodyIndex += (before ? 1 : -1);
                        }

                        // A non-collapsed child fixed left. On the leading side the after edge
                        // shrinks by left and the item's own offset grows by left, so the content
                        // keeps its place on the page. Example: left 6 gives AfterEdge minus 6 and
                        // offset plus 6. On the trailing side the after edge is set so that
                        // BeforeEdge plus AfterEdge equals left.
                        if (!stop)
                        {
                            if (before)
                            {
                                _layout.AfterEdge -= left;
                                _allocationOrSize += left;
                            }
                            else
                            {
                                _layout.AfterEdge = left - _layout.BeforeEdge;
                            }
                        }
                        else
                        {
                            // The last child visited collapsed, so the whole outer extent is
                            // removed: block children shift back by it and the matching edge
                            // shrinks by the same amount.
                            left = _layout.OuterArea.CrossExtent;
                            if (before)
                            {
                                foreach (Area item in _elements)
                                {
                                    ISplittable tmp = item as ISplittable;
                                    if (tmp != null && tmp.Behavior.IsBlock)
                                    {
                                        tmp.Offset -= left;
                                    }
                                }

                                _layout.BeforeEdge -= left;
                            }
                            else
                            {
                                _layout.AfterEdge -= left;
                            }
                        }
                        // Placement is re-arranged from the adjusted outer area after either
                        // branch.
                        _layout.Arrange(_layout.OuterArea, this);
                    }
                }
            }
        }

        /// <summary>
        /// The clone takes deep copies of the bounds, layout and borders plus an empty ChildLists,
        /// so the two halves do not share mutable layout state. The clone inherits _beforeFormatted
        /// while the original's is cleared. MoveTail then moves the children from after onward into
        /// the clone.
        /// </summary>
        ISplittable ISplittable.Split(Area before, Area after, int model)
        {
            ListBlock ret = MemberwiseClone() as ListBlock;
            ret._bounds = _bounds.Clone(_writingMode);
            ret._afterFormatted = false;
            ret._beforeFormatted = _beforeFormatted;
            _beforeFormatted = false;
            ret._allocationOrSize = _allocationOrSize;
            ret._layout = _layout.Clone();
            ret._borders = _borders.Clone();
            ret._elements = new ChildLists();
            ret._beforeSpace = _beforeSpace;
            ret._afterSpace = _afterSpace;

            MoveTail(ret, before, after);
            return ret;
        }

        /// <summary>
        /// Same clone setup as the other Split. Each entry in splits is followed through Next()
        /// until it reaches the split owned by this item. If that split is an AreaSplit, its first
        /// and second areas select the tail that moves into the clone.
        /// </summary>
        BlockBase BlockBase.Split(ICollection splits, int count, Area area, bool flag, int model)
        {
            ListBlock ret = MemberwiseClone() as ListBlock;
            ret._bounds = _bounds.Clone(_writingMode);
            ret._afterFormatted = false;
            ret._beforeFormatted = _beforeFormatted;
            _beforeFormatted = false;
            ret._allocationOrSize = _allocationOrSize;
            ret._layout = _layout.Clone();
            ret._borders = _borders.Clone();
            ret._elements = new ChildLists();
            ret._beforeSpace = _beforeSpace;
            ret._afterSpace = _afterSpace;

            foreach (Split split in splits)
            {
                Split current = split;
                while (current != null && (object)current.Owner != this)
                {
                    current = current.Next();
                }
                AreaSplit areaSplit = current as AreaSplit;
                if (areaSplit != null)
                {
                    MoveTail(ret, areaSplit.FirstArea, areaSplit.SecondArea);
                }
            }
            return ret;
        }

        /// <summary>
        /// Works on the label list if before is in it, otherwise on the body list. If after is not
        /// yet present, it is inserted right after before. Everything from after to the end is
        /// reparented to ret, appended to ret's list in order, and removed here. Example: Label [A,
        /// B, C] with before A and a new after X becomes [A, X, B, C]; X, B and C move to ret,
        /// leaving [A].
        /// </summary>
        private void MoveTail(ListBlock ret, object before, object after)
        {
            if (_elements.Label.IndexOf(before) != -1)
            {
                if (_elements.Label.IndexOf(after) == -1)
                {
                    _elements.Label.Insert(_elements.Label.IndexOf(before) + 1, after);
                }

                for (int k = _elements.Label.IndexOf(after); k < _elements.Label.Count; k++)
                {
                    Area tmp = _elements.Label[k] as Area;
                    tmp.Parent = ret;
                    ret._elements.Label.Add(tmp);
                }
                _elements.Label.RemoveRange(_elements.Label.IndexOf(after), _elements.Label.Count - _elements.Label.IndexOf(after));
            }
            else
            {
                // If before is in neither list, IndexOf returns -1, so a missing after is inserted
                // at the front of Body.
                if (_elements.Body.IndexOf(after) == -1)
                {
                    _elements.Body.Insert(_elements.Body.IndexOf(before) + 1, after);
                }

                for (int k = _elements.Body.IndexOf(after); k < _elements.Body.Count; k++)
                {
                    Area tmp = _elements.Body[k] as Area;
                    tmp.Parent = ret;
                    ret._elements.Body.Add(tmp);
                }
                _elements.Body.RemoveRange(_elements.Body.IndexOf(after), _elements.Body.Count - _elements.Body.IndexOf(after));
            }
        }

        void ISplittable.FillLevels(LevelTable table)
        {
            // Adds this item's final content extent to level 0 of the table.
            table[0] = table[0] + new LengthSpec(_layout.FinalArea.CrossExtent);
        }

        double ISplittable.GetLevelHeight(double length, LevelTable table, int level)
        {
            return 0;
        }

        /// <summary>
        /// Always false. In ApplySpace and FormatColumn, a false result means the offset and extent
        /// are used instead of merging the spaces away.
        /// </summary>
        bool ISplittable.Adjust(bool isConditional, FuzzyNumber length, bool isIPP)
        {
            return false;
        }

        /// <summary>
        /// The getter always returns false and the setter ignores its value.
        /// </summary>
        bool ISplittable.IsDirty
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Exposes _allocationOrSize. Parents and ApplySpace shift children by writing this
        /// property.
        /// </summary>
        double ISplittable.Offset
        {
            get { return _allocationOrSize; }
            set { _allocationOrSize = value; }
        }

        Area Area.Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        IAreaBehavior Area.Behavior
        {
            get { return BreakKind.Normal; }
        }

        AreaKind Area.Display
        {
            get { return AreaClasses.ListItem; }
        }

        Orientation Area.BlockProgression
        {
            get { return _writingMode; }
        }

        bool Area.IsFloating
        {
            get { return false; }
        }

        bool Area.IsRelative
        {
            get { return false; }
        }

        bool Area.IsPositioned
        {
            get { return true; }
        }

        /// <summary>
        /// CanBreak and CanStretch report _afterFormatted and _beforeFormatted directly.
        /// </summary>
        bool Area.CanBreak
        {
            get { return _afterFormatted; }
        }

        bool Area.CanStretch
        {
            get { return _beforeFormatted; }
        }

        BoxEdges Area.Edges
        {
            get { return _borders; }
        }

        FlowBox Area.ContentArea
        {
            get { return _layout.FinalArea; }
        }

        FlowBox Area.FlowRange
        {
            get { return _layout.OuterArea; }
        }

        AreaLayout Area.Placement
        {
            get { return _layout; }
        }

        FoElement Area.Element
        {
            get { return _element; }
        }

        /// <summary>
        /// _bounds is produced by LayoutHelper.LayoutInline during Format and is cloned for the new
        /// half on split.
        /// </summary>
        FlowBox Area.ClipRange
        {
            get { return _bounds; }
        }

        BlockProperties Area.Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Returns null once Format has seen that nothing is left. Otherwise it builds a fresh
        /// cursor from the element. The Position constructor puts the label iterator in slot 0 and
        /// the body iterator in slot 1. If CreateLayoutItem gives something other than a Position,
        /// null is returned.
        /// </summary>
        AreaIterator Area.CreateCursor(FormatState state, AreaIterator parentIterator)
        {
            if (_afterFormatted)
            {
                return null;
            }
            Position position = _element.CreateLayoutItem(state, parentIterator) as Position;
            if (position != null)
            {
                ContentIterator label = position.slots[0] as ContentIterator;
                if (label != null)
                {
                    // When the column already holds areas, the column iterator is pointed at a
                    // cursor for its first area, so formatting starts from that area. An empty
                    // column is skipped for as long as IsFinished reports true.
                    if (_elements.Label.Count > 0)
                    {
                        Area first = _elements.Label[0] as Area;
                        label.SetChild(first.CreateCursor(state, label), first.Element);
                    }
                    else
                    {
                        while (label.IsFinished())
                        {
                            ((AreaIterator)label).Skip();
                        }
                    }
                }

                ContentIterator body = position.slots[1] as ContentIterator;
                if (body != null)
                {
                    if (_elements.Body.Count > 0)
                    {
                        Area first = _elements.Body[0] as Area;
                        body.SetChild(first.CreateCursor(state, body), first.Element);
                    }
                    else
                    {
                        while (body.IsFinished())
                        {
                            ((AreaIterator)body).Skip();
                        }
                    }
                }
            }
            return position;
        }

        /// <summary>
        /// Formats both columns and sets the outer area to [0, extent], where extent is the larger
        /// column result. It then merges or balances the columns' break chains into state.Floats
        /// and returns a break flag. The flag is Interrupted when the chain reports Stop and
        /// Completed otherwise; both are created with true.
        /// </summary>
        BreakFlag Area.Format(FormatState state, AreaIterator iterator)
        {
            // Must be read before the loop below advances the iterator.
            _afterFormatted = !iterator.HasNext();
            LayoutHelper.LayoutInline(state, this, out _bounds, true);
            LayoutHelper.AddStartChildren(state, this);
            List list = _parent as List;
            double extent = 0;
            BreakChain.MultiWidthChain labelChain = null;
            BreakChain.MultiWidthChain bodyChain = null;

            // The loop pulls child iterators while IsFinished reports true and dispatches on the
            // child element's name; children with other names are ignored.
            if (iterator.IsFinished())
            {
                while (iterator.IsFinished())
                {
                    AreaIterator child = iterator.Next(state);
                    if (child != null && child.Element != null)
                    {
                        switch (child.Element.Name.Name)
                        {
                            case "list-item-label":
                                FormatState labelState = state.Clone();
                                labelState.Leading = labelState.Leading.Clone();
                                // The label column's leading End is set to the trailing End minus
                                // the list's StartOffset. The body column's leading Start is set
                                // to the trailing Start minus its EndOffset. The leading span is
                                // cloned first so the change stays in this column's state.
                                labelState.Leading.End = labelState.Trailing.End - list.StartOffset;
                                extent = Math.Max(extent, FormatColumn(state, labelState, child, _elements.Label, ref labelChain));
                                break;
                            case "list-item-body":
                                FormatState bodyState = state.Clone();
                                bodyState.Leading = bodyState.Leading.Clone();
                                bodyState.Leading.Start = bodyState.Trailing.Start - list.EndOffset;
                                extent = Math.Max(extent, FormatColumn(state, bodyState, child, _elements.Body, ref bodyChain));
                                break;
                        }
                    }
                }
            }
            else
            {
                iterator.Skip();
            }

            _beforeFormatted = !iterator.IsFinished();
            _layout.OuterArea.CrossStart = 0;
            _layout.OuterArea.CrossEnd = extent;
            _layout.Arrange(_layout.OuterArea, this);

            // Remembered so the code can tell whether balancing or copying below appended anything
            // to state.Floats.
            LayoutItem last = state.Floats.Last;
            if (labelChain != null || bodyChain != null)
            {
                if (labelChain == null || bodyChain == null)
                {
                    // Only one column produced a chain. Its entries other than the first and last
                    // are copied into the outer chain with their resolved and maximum lengths and
                    // resolved flag. A chain of two or fewer entries adds nothing.
                    BreakChain.MultiWidthChain chain = labelChain == null ? bodyChain : labelChain;
                    if (chain.Count > 2)
                    {
                        for (int k = 1; k < chain.Count - 1; k++)
                        {
                            LayoutItem source = chain[k];
                            LayoutItem copy = state.Floats.Add(source.Constraint, source.Source, source.Destination);
                            copy.ResolvedLength = source.ResolvedLength;
                            copy.MaximumLength = source.MaximumLength;
                            copy.IsResolved = source.IsResolved;
                        }
                    }
                }
                else
                {
                    // Both columns produced chains, so each is wrapped as a column and the
                    // ColumnBalancer merges them into state.Floats.
                    LayoutItem[] labelItems = new LayoutItem[labelChain.Count];
                    for (int k = 0; k < labelChain.Count; k++)
                    {
                        labelItems[k] = labelChain[k];
                    }
                    LayoutHelper.ColumnBalancer.Column labelColumn = new LayoutHelper.ColumnBalancer.Column();
                    labelColumn.Add(0, labelItems);

                    LayoutItem[] bodyItems = new LayoutItem[bodyChain.Count];
                    for (int k = 0; k < bodyChain.Count; k++)
                    {
                        bodyItems[k] = bodyChain[k];
                    }
                    LayoutHelper.ColumnBalancer.Column bodyColumn = new LayoutHelper.ColumnBalancer.Column();
                    bodyColumn.Add(0, bodyItems);

                    LayoutHelper.ColumnBalancer.BalanceColumns(new LayoutHelper.ColumnBalancer.Column[2] { labelColumn, bodyColumn }, state.Floats, false, this, false);
                }
            }

            // If nothing was appended, a new entry for this item is added. Otherwise the last
            // appended entry is retargeted to this item with no destination.
            if ((object)state.Floats.Last == (object)last)
            {
                state.Floats.Add(state.Run, this, null);
            }
            else
            {
                state.Floats.Last.Source = this;
                state.Floats.Last.Destination = null;
            }
            // Resolved length is the outer end plus the combined after-space. Example: extent 40
            // and a Combine result of 6 give 46.
            state.Floats.Last.ResolvedLength = _layout.OuterArea.CrossEnd + state.Final.Combine(_layout.Spacing.BlockAfter, _layout.Lengths.After, _afterSpace, !_beforeFormatted);
            LayoutHelper.AddEndChildren(state, this);

            if (state.Floats.Stop)
            {
                return BreakFlag.Create(true, FormatResultType.Interrupted);
            }
            return BreakFlag.Create(true, FormatResultType.Completed);
        }

        /// <summary>
        /// Formats one column's children into items and returns the column's block extent including
        /// the trailing space minimum. It returns 0 if the column iterator reports IsFinished false
        /// at entry. The new chain is stored both in columnState.Floats and in the ref parameter,
        /// so Format can balance it afterwards.
        /// </summary>
        private double FormatColumn(FormatState state, FormatState columnState, AreaIterator iterator, ArrayList items, ref BreakChain.MultiWidthChain chain)
        {
            if (!iterator.IsFinished())
            {
                return 0;
            }
            // Initial and Working are rebuilt from the parent's states and Final from the column's
            // own clone. The ConsumeLength(-1) result is subtracted from Add for Initial and
            // Working and added to Add for Final.
            columnState.Initial = new SpaceState(state.Initial);
            columnState.Initial.Add -= columnState.Initial.ConsumeLength(-1);
            columnState.Working = new SpaceState(state.Working);
            columnState.Working.Add -= columnState.Working.ConsumeLength(-1);
            columnState.Final = new SpaceState(columnState.Final);
            columnState.Final.Add += columnState.Final.ConsumeLength(-1);
            // The column's current position starts at 0 with no space, keeping only the parent's
            // conditional flag.
            columnState.Current = new SpaceState(0, state.Current.IsConditional, FuzzyNumber.None);
            columnState.Floats = chain = new BreakChain.MultiWidthChain(double.NaN);
            // The first chain entry has this item as its destination. Format excludes the first
            // entry when copying a single column's chain.
            columnState.Floats.Add(columnState.Run, null, this);

            while (iterator.IsFinished())
            {
                AreaIterator child = iterator.Next(columnState);
                // The child's state is cloned before the box is created, so changes made by Format
                // on the child do not leak into columnState.
                FormatState childState = columnState.Clone();
                Area area = child.CreateBox(this, columnState);
                if (area != null)
                {
                    // The last entry and its constraint are saved before formatting, so the
                    // constraint can be restored and any entry Format appended can be detected.
                    LayoutItem item = columnState.Floats.Last;
                    FloatBounds bounds = columnState.Floats.Last.Constraint;
                    BreakFlag result = area.Format(childState, child);
                    if (result.Enabled)
                    {
                        if (area.Behavior.IsBlock)
                        {
                            ISplittable splittable = area as ISplittable;
                            item.Constraint.Restore(ref bounds);
                            // The leading layout writes into the saved entry's MaximumLength. The
                            // trailing layout below writes into the ResolvedLength of whichever
                            // entry is last.
                            splittable.Layout(columnState.Initial, ref item.Constraint, true, ref item.MaximumLength, true, state);
                            if ((object)columnState.Floats.Last == (object)item)
                            {
                                columnState.Floats.Add(columnState.Run, area, null);
                            }
                            else
                            {
                                columnState.Floats.Last.Source = splittable;
                            }
                            columnState.Floats.Last.Constraint.Restore(ref columnState.Run);
                            splittable.Layout(columnState.Final, ref columnState.Floats.Last.Constraint, true, ref columnState.Floats.Last.ResolvedLength, false, state);
                            // If the child absorbs the pending space, the spaces merge and the
                            // position is unchanged. Otherwise the position becomes the child's
                            // end, and its after-space becomes pending. Example: offset 30 and
                            // CrossEnd 20 give Add 50, and a space minimum of 3 makes the column
                            // return 53 if this child is last.
                            if (splittable.Adjust(columnState.Current.IsConditional, columnState.Current.Value, true))
                            {
                                splittable.IsDirty = true;
                                columnState.Current.MergeLengths(new FuzzyNumber[2] { splittable.Edges.BeforeEdge.Space, splittable.Edges.AfterEdge.Space });
                            }
                            else
                            {
                                columnState.Current.IsConditional = false;
                                columnState.IsPending = true;
                                columnState.Current.Add = splittable.Offset + area.ContentArea.CrossEnd;
                                columnState.Current.Value = area.Edges.AfterEdge.Space;
                                columnState.Initial = columnState.Working;
                            }
                        }
                        // Every area whose Format result is enabled is kept, including non-block
                        // areas that skipped the layout steps.
                        items.Add(area);
                    }
                }
                else
                {
                    // No box could be made, so the column iterator skips this child.
                    iterator.Skip();
                }
            }
            return columnState.Current.Add + columnState.Current.Value.Minimum;
        }

        /// <summary>
        /// Registers index entries and returns whether they fit. Alignment runs only when the fit
        /// succeeds, the fit result differs from the final flag, and both columns hold areas.
        /// </summary>
        bool Area.Complete(FormatState state, bool final)
        {
            bool fits = LayoutHelper.RegisterIndexEntries(this, state, final);
            if (fits && _lastFit ^ final && _elements.Label != null && _elements.Label.Count > 0 && _elements.Body != null && _elements.Body.Count > 0)
            {
                double labelOffset = LayoutHelper.FindLeadingOffset(_elements.Label[0] as Area);
                double bodyOffset = LayoutHelper.FindLeadingOffset(_elements.Body[0] as Area);
                // A NaN leading offset in either column skips alignment. The column with the
                // smaller offset is left alone, and the other column's block children move by the
                // difference. That move only happens if that column's element has a relative-align
                // attribute whose Type is 2. Example: label 4 and body 10 add 6 to each body block
                // offset.
                if (!double.IsNaN(labelOffset) && !double.IsNaN(bodyOffset))
                {
                    if (labelOffset < bodyOffset)
                    {
                        double shift = bodyOffset - labelOffset;
                        FoElement body = _element[0, XslFoSchema.ListItemBodyElement];
                        if (body != null && body[XslFoSchema.RelativeAlignAttribute].Type == 2)
                        {
                            foreach (Area item in _elements.Body)
                            {
                                if (item.Behavior.IsBlock)
                                {
                                    (item as ISplittable).Offset += shift;
                                }
                            }
                        }
                    }
                    else
                    {
                        double shift = labelOffset - bodyOffset;
                        FoElement label = _element[0, XslFoSchema.ListItemLabelElement];
                        if (label != null && label[XslFoSchema.RelativeAlignAttribute].Type == 2)
                        {
                            foreach (Area item in _elements.Label)
                            {
                                if (item.Behavior.IsBlock)
                                {
                                    (item as ISplittable).Offset += shift;
                                }
                            }
                        }
                    }
                }
            }
            _lastFit = fits;
            return fits;
        }

        /// <summary>
        /// Measures widths only and always returns false. The span is this item's leading span
        /// narrowed by the start and end spacing and lengths on each side. The label and body spans
        /// come from the list's EndSpaceAdjust and StartSpaceAdjust, and each grandchild box is
        /// measured inside its column's span.
        /// </summary>
        bool Area.Width(FormatState state, AreaIterator iterator, bool measure)
        {
            ExpandableSpan trailing = state.Trailing as ExpandableSpan;
            ExpandableSpan span = state.Leading as ExpandableSpan;
            span = new ExpandableSpan(span, trailing, _borders.Start, _borders.End);
            span.Start -= _layout.Spacing.Start.Width + _layout.Lengths.Start.Length;
            span.End -= _layout.Spacing.End.Width + _layout.Lengths.End.Length;

            if (iterator.IsFinished())
            {
                while (iterator.IsFinished())
                {
                    AreaIterator child = iterator.Next(state);
                    if (child != null)
                    {
                        ExpandableSpan childSpan = null;
                        if (child.Element.Name == XslFoSchema.ListItemLabelElement)
                        {
                            childSpan = List.EndSpaceAdjust.Create(_parent as List, span, trailing);
                        }
                        else if (child.Element.Name == XslFoSchema.ListItemBodyElement)
                        {
                            childSpan = List.StartSpaceAdjust.Create(_parent as List, span, trailing);
                        }
                        else
                        {
                            // Children that are neither label nor body are skipped on the child
                            // iterator itself, and the loop continues.
                            child.Skip();
                            continue;
                        }
                        // A negative extent is expanded by its magnitude, so a span of -5 grows by
                        // 5 to at least zero width.
                        if (childSpan.MainExtent < 0)
                        {
                            childSpan.Expand(-childSpan.MainExtent);
                        }

                        FormatState childState = state.Clone();
                        childState.Leading = childSpan;
                        childState.Trailing = trailing;
                        if (child.IsFinished())
                        {
                            while (child.IsFinished())
                            {
                                AreaIterator grandChild = child.Next(state);
                                Area area = grandChild.CreateBox(this, childState);
                                if (area != null)
                                {
                                    area.Width(childState, grandChild, measure);
                                }
                                else
                                {
                                    child.Skip();
                                }
                            }
                        }
                        else
                        {
                            child.Skip();
                        }
                    }
                }
            }
            else
            {
                iterator.Skip();
            }
            return false;
        }

        void Area.Process(AreaRenderer renderer, Point2D point)
        {
            LayoutHelper.ApplyPositionOffset(ref point, _element, this);
            // Draws at the point moved along the parent's block-progression end vector by this
            // item's offset minus the parent's CrossStart. Example: offset 30 and CrossStart 10
            // move it by 20.
            renderer.Render(this, point + (_allocationOrSize - _parent.FlowRange.CrossStart) * _parent.BlockProgression.EndVector);
        }

        void Area.PaintBackground(BackgroundPainter painter, Point2D point)
        {
            // The background fills the border area, and DrawCellBorder below draws between the
            // border and padded areas.
            painter.PaintBackground(point, _layout.BorderArea, _element);
        }

        void Area.DrawCellBorder(BorderRenderer painter, Point2D point)
        {
            painter.DrawCellBorder(point, _layout.BorderArea, _layout.PaddedArea, _layout.Lengths);
        }

        /// <summary>
        /// Enumerates label children first, then body children.
        /// </summary>
        ICollection Area.Children
        {
            get { return _elements; }
        }

        double Area.FontSize
        {
            get { return _element.ComputeFontSize(_properties.Configuration.Fonts.FontSize); }
        }

        IFont Area.Font
        {
            get { return _element.Font2; }
        }

        /// <summary>
        /// Always 0, independent of how many areas Children yields.
        /// </summary>
        int Area.ChildCount
        {
            get { return 0; }
        }

        Offset Area.RelativeOffset
        {
            get { return null; }
        }

        /// <summary>
        /// Shrinks the box by the item's relative offset at both ends. ToInner applies the reverse.
        /// With shift 5, [0, 100] becomes [5, 95], and ToInner then restores [0, 100], as long as
        /// the offset and the parent's CrossStart do not change in between.
        /// </summary>
        FlowBox Area.ToOuter(FlowBox box)
        {
            double shift = _allocationOrSize - _parent.FlowRange.CrossStart;
            box.CrossStart += shift;
            box.CrossEnd -= shift;
            return box;
        }

        FlowBox Area.ToInner(FlowBox box)
        {
            double shift = _allocationOrSize - _parent.FlowRange.CrossStart;
            box.CrossStart -= shift;
            box.CrossEnd += shift;
            return box;
        }

        /// <summary>
        /// Cursor over a fixed pair of slots, label then body, which may each be null. _index marks
        /// the next slot that Next hands out.
        /// </summary>
        public class Position : AreaIterator
        {
            private FoElement _element;
            internal ArrayList slots;
            private int _index;

            /// <summary>
            /// Used only by Clone. It starts at index 0 with an empty list, which Clone then fills.
            /// </summary>
            private Position(FoElement element, int capacity)
            {
                _element = element;
                slots = new ArrayList(capacity);
                _index = 0;
            }

            /// <summary>
            /// Slot 0 always holds the label iterator and slot 1 the body iterator. A missing child
            /// leaves null, so CreateCursor can rely on those positions.
            /// </summary>
            public Position(FoElement element)
            {
                _element = element;
                slots = new ArrayList();
                _index = 0;

                FoElement label = element[0, XslFoSchema.ListItemLabelElement];
                if (label != null)
                {
                    slots.Add(label.CreateLayoutItem(null, null));
                }
                else
                {
                    slots.Add(null);
                }

                FoElement body = element[0, XslFoSchema.ListItemBodyElement];
                if (body != null)
                {
                    slots.Add(body.CreateLayoutItem(null, null));
                }
                else
                {
                    slots.Add(null);
                }
            }

            public static AreaIterator Factory(FoElement element, AreaIterator parent, FormatState state)
            {
                return new ListBlock.Position(element);
            }

            bool AreaIterator.IsPositioned
            {
                get { return true; }
            }

            /// <summary>
            /// True when any slot from the current index onward is non-null and its own IsFinished
            /// is true. Null slots and slots already handed out are ignored.
            /// </summary>
            bool AreaIterator.IsFinished()
            {
                for (int k = _index; k < slots.Count; k++)
                {
                    if (slots[k] != null && (slots[k] as AreaIterator).IsFinished())
                    {
                        return true;
                    }
                }
                return false;
            }

            void AreaIterator.Reset()
            {
                _index = 0;
            }

            /// <summary>
            /// Returns the slot at the index and advances. The slot may be null. Past the end it
            /// returns null without advancing.
            /// </summary>
            AreaIterator AreaIterator.Next(FormatState state)
            {
                if (_index < slots.Count)
                {
                    return slots[_index++] as AreaIterator;
                }
                return null;
            }

            Area AreaIterator.CreateBox(Area parent, FormatState state)
            {
                return _element.CreateBox(parent, state);
            }

            /// <summary>
            /// Clones each non-null slot with the new cursor as its parent. Null slots are not
            /// copied, and the clone starts at index 0.
            /// </summary>
            AreaIterator AreaIterator.Clone(AreaIterator parent)
            {
                ListBlock.Position ret = new ListBlock.Position(_element, slots.Count);
                foreach (AreaIterator item in slots)
                {
                    if (item != null)
                    {
                        ret.slots.Add(item.Clone(ret));
                    }
                }
                return ret;
            }

            /// <summary>
            /// True if any slot, including ones already handed out, reports HasNext. Otherwise it
            /// is true only when the index is past every slot.
            /// </summary>
            bool AreaIterator.HasNext()
            {
                foreach (AreaIterator item in slots)
                {
                    if (item != null && item.HasNext())
                    {
                        return true;
                    }
                }
                return _index >= slots.Count;
            }

            /// <summary>
            /// Advances past the current slot without returning it.
            /// </summary>
            void AreaIterator.Skip()
            {
                _index++;
            }

            FoElement AreaIterator.Element
            {
                get { return _element; }
            }

            /// <summary>
            /// Ignores the element; the cursor keeps the one it was built with.
            /// </summary>
            void AreaIterator.SetElement(FoElement element)
            {
            }
        }

        /// <summary>
        /// Holds the two columns as separate lists but presents them as one collection in which the
        /// label areas come first.
        /// </summary>
        public class ChildLists : ICollection, IEnumerable
        {
            private ArrayList _Label = new ArrayList();
            private ArrayList _Body = new ArrayList();

            public ArrayList Label
            {
                get { return _Label; }
            }

            public ArrayList Body
            {
                get { return _Body; }
            }

            #region ICollection Members

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            /// <summary>
            /// Count is the sum of both lists.
            /// </summary>
            int ICollection.Count
            {
                get { return _Label.Count + _Body.Count; }
            }

            /// <summary>
            /// Copies the label list at index and the body list right after it, keeping the same
            /// order as enumeration.
            /// </summary>
            void ICollection.CopyTo(Array array, int index)
            {
                _Label.CopyTo(array, index);
                _Body.CopyTo(array, index + _Label.Count);
            }

            /// <summary>
            /// SyncRoot is null and IsSynchronized is false.
            /// </summary>
            object ICollection.SyncRoot
            {
                get { return null; }
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new CombinedEnumerator(_Label.GetEnumerator(), _Body.GetEnumerator());
            }

            #endregion

            /// <summary>
            /// Chains two enumerators. _onSecond flips when the first runs out, and after that only
            /// the second advances.
            /// </summary>
            private class CombinedEnumerator : IEnumerator
            {
                IEnumerator _first;
                IEnumerator _second;
                bool _onSecond;

                public CombinedEnumerator(IEnumerator first, IEnumerator second)
                {
                    this._first = first;
                    this._second = second;
                }

                /// <summary>
                /// Resets both inner enumerators and returns to the first.
                /// </summary>
                void IEnumerator.Reset()
                {
                    this._first.Reset();
                    this._onSecond = false;
                    this._second.Reset();
                }

                /// <summary>
                /// Reads from whichever enumerator is currently active.
                /// </summary>
                object IEnumerator.Current
                {
                    get
                    {
                        if (!this._onSecond)
                        {
                            return this._first.Current;
                        }
                        else
                        {
                            return this._second.Current;
                        }
                    }
                }

                /// <summary>
                /// When the first enumerator's MoveNext fails, the flag flips and the same call
                /// tries the second, so no element is skipped at the boundary.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    if (!this._onSecond)
                    {
                        if (!this._first.MoveNext())
                        {
                            this._onSecond = true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return this._second.MoveNext();
                }
            }
        }
    }
}
