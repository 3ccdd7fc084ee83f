/*
 * Keeps a tree of layout nodes, each tying an AreaBase to a flow side and collecting MetricNode
 * extents. A node's Total starts with its outer extent on the side opposite its flow. Complete
 * then adds Content and the outer flow-side extent and folds the finished Total into the parent's
 * Content, so children are completed before their parent. Preceding starts from the parent's Total
 * and Content at the child's creation, and Recalculate rebuilds Content, Total and each child's
 * Preceding from the children. Place walks the tree top-down, merging adjacent spacing and
 * positioning LayoutBox areas, while SetScale scales the stored metrics and passes the scale to
 * each area.
 */
namespace Dalronia.Formatting.Layout
{
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using Measure = Dalronia.SideHelper;
	using Sentinels = Dalronia.TextData;
    using Dalronia.Arabic;
    using Dalronia.CodeMarkers;
    using System;
    using System.Collections.Generic;
    internal class FormatNode
    {
        /// <summary>
        /// May be null for Get and GetWritable, which then hand out new empty metrics, but SetScale
        /// and Spec call into Area and need it set.
        /// </summary>
        internal AreaBase Area;
        internal FormatNode Parent;
        /// <summary>
        /// Null until Add creates the list, so every reader here checks for null first.
        /// </summary>
        [Include]
        internal List<FormatNode> Children;
        /// <summary>
        /// Cache for Spec; null until the first read, and the Attributes alias can reset it.
        /// </summary>
        internal LengthSpec? spec;
        /// <summary>
        /// 0 for a root, and the parent's depth plus one otherwise.
        /// </summary>
        internal readonly int Depth;
        /// <summary>
        /// Decides which fields Get uses: the flow side reads flowInner or flowOuter, its opposite
        /// reads crossInner or crossOuter, and any other side throws.
        /// </summary>
        internal readonly Side FlowSide;
        /// <summary>
        /// Set by Complete (and so by Close) and never cleared here.
        /// </summary>
        internal bool Closed;
        internal MetricNode Content;
        internal MetricNode Total;
        /// <summary>
        /// These four are filled lazily from Area.GetExtent by Get and GetWritable on first use.
        /// </summary>
        internal MetricNode crossOuter;
        internal MetricNode crossInner;
        internal MetricNode flowOuter;
        internal MetricNode flowInner;
        /// <summary>
        /// For a root this is a new empty metric; for a child it starts from the parent's Total and
        /// Content as they stand at construction.
        /// </summary>
        internal MetricNode Preceding;

        public FormatNode(AreaBase area, FormatNode parent, Side flowSide)
        {
            this.Area = area;
            this.Parent = parent;
            this.FlowSide = flowSide;
            this.Depth = (parent == null) ? 0 : (parent.Depth + 1);
            this.Content = new MetricNode();
            this.Total = new MetricNode();
            // Reads crossOuter through Get, so the area's extent is fetched here, during
            // construction.
            this.Total.Add(this.Get(Measure.Opposite(flowSide), false), true);
            if (parent == null)
            {
                this.Preceding = new MetricNode();
            }
            else
            {
                this.Preceding = new MetricNode(parent.Total, false);
                this.Preceding.Add(parent.Content, false);
            }
        }

        /// <summary>
        /// Recurses into the children first and scales the node's own metrics afterwards, always
        /// with the flags it was given.
        /// </summary>
        public void SetScale(double scale, bool atStart, bool atEnd)
        {
            bool nodeAtStart = atStart;
            bool nodeAtEnd = atEnd;
            if (this.Children != null)
            {
                // Trace with three children and both flags true: the children's own calls get
                // (true,false), (false,false) and (false,true); the Preceding of children 0 and 1
                // is scaled with (true,false), and that of child 2 with (false,true).
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (i != (this.Children.Count - 1))
                    {
                        atEnd = false;
                    }
                    else
                    {
                        atEnd = nodeAtEnd;
                    }
                    this.Children[i].SetScale(scale, atStart, atEnd);
                    // This affects only child 1's Preceding, because child 1's own SetScale call
                    // above already ran with start false.
                    if (i == 1)
                    {
                        atStart = nodeAtStart;
                    }
                    this.Children[i].Preceding.Scale(scale, atStart, atEnd);
                    atStart = false;
                }
            }
            this.Total.Scale(scale, nodeAtStart, nodeAtEnd);
            this.Content.Scale(scale, nodeAtStart, nodeAtEnd);
            this.Get(this.FlowSide, true).Scale(scale, nodeAtStart, nodeAtEnd);
            this.Get(this.FlowSide, false).Scale(scale, nodeAtStart, nodeAtEnd);
            this.Get(Measure.Opposite(this.FlowSide), true).Scale(scale, nodeAtStart, nodeAtEnd);
            this.Get(Measure.Opposite(this.FlowSide), false).Scale(scale, nodeAtStart, nodeAtEnd);
            // The hint comes after the subtree is scaled, so child areas receive it before their
            // parent's area.
            this.Area.SetScaleHint(scale);
        }

        internal void Add(FormatNode child)
        {
            if (this.Children == null)
            {
                this.Children = new List<FormatNode>();
            }
            this.Children.Add(child);
        }

        /// <summary>
        /// Same lookup as Get, but through GetWritable, so the caller never receives the shared
        /// MetricNode.Empty instance.
        /// </summary>
        internal MetricNode GetWritable(Side side, bool inner)
        {
            if (side == this.FlowSide)
            {
                if (inner)
                {
                    return this.GetWritable(side, inner, ref this.flowInner);
                }
                return this.GetWritable(side, inner, ref this.flowOuter);
            }
            if (!Measure.IsOpposite(side, this.FlowSide))
            {
                throw new ArgumentException("Invalid side", "side");
            }
            if (inner)
            {
                return this.GetWritable(side, inner, ref this.crossInner);
            }
            return this.GetWritable(side, inner, ref this.crossOuter);
        }

        internal MetricNode GetWritable(Side side, bool inner, ref MetricNode value)
        {
            if (value == null)
            {
                value = (this.Area == null) ? new MetricNode() : this.Area.GetExtent(side, inner);
            }
            // MetricNode.Empty is one static instance; swapping it for a new node keeps writes
            // through the returned node from reaching every other holder of Empty.
            if (object.ReferenceEquals(value, MetricNode.Empty))
            {
                value = new MetricNode();
            }
            return value;
        }

        internal void Complete()
        {
            // After the constructor's crossOuter, Total gains Content and the outer flow-side
            // extent; only then is it added to the parent's Content, with the second argument true
            // when the two flow sides differ.
            this.Closed = true;
            this.Total.Add(this.Content, false);
            this.Total.Add(this.Get(this.FlowSide, false), false);
            if (this.Parent != null)
            {
                this.Parent.Content.Add(this.Total, this.FlowSide != this.Parent.FlowSide);
            }
        }

        /// <summary>
        /// For a child, takes a MetricNode.Data view, chosen by two flags built from edges and
        /// IsFixed tests, of the metrics before it, its outer extent across the parent's flow, its
        /// Content and its outer extent along the parent's flow. Exact values override the open
        /// spaces, Normalize merges neighbouring spaces, and a LayoutBox area is placed from the
        /// combined lengths. The node then places its own children, feeding each the running sum of
        /// its earlier siblings' Totals.
        /// </summary>
        public void Place(Side rootSide, ValueSidePair<bool> edges, MetricNode before, double scale)
        {
            if (this.Parent != null)
            {
                MetricNode oppositeOuter = this.Get(Measure.Opposite(this.Parent.FlowSide), false);
                MetricNode parentFlowOuter = this.Get(this.Parent.FlowSide, false);
                MetricNode.Data precedingData = before[edges[Measure.Opposite(this.Parent.FlowSide)], ((edges[this.Parent.FlowSide] && oppositeOuter.IsFixed) && this.Content.IsFixed) && parentFlowOuter.IsFixed];
                MetricNode.Data oppositeData = this.Get(Measure.Opposite(this.Parent.FlowSide), false)[edges[this.Parent.FlowSide] && (this.Content.IsFixed && parentFlowOuter.IsFixed), edges[Measure.Opposite(this.Parent.FlowSide)] && before.IsFixed];
                MetricNode.Data contentData = this.Content[edges[Measure.Opposite(this.Parent.FlowSide)] && (before.IsFixed && oppositeOuter.IsFixed), edges[this.Parent.FlowSide] && parentFlowOuter.IsFixed];
                MetricNode.Data flowData = this.Get(this.Parent.FlowSide, false)[(edges[Measure.Opposite(this.Parent.FlowSide)] && before.IsFixed) && (oppositeOuter.IsFixed && this.Content.IsFixed), edges[this.Parent.FlowSide]];
                // Records whether the content's facing space was set before Normalize runs (the
                // leading space when flows match, the trailing one otherwise); the check before
                // the children are placed relies on it.
                bool hadContentSpace = ((this.FlowSide == this.Parent.FlowSide) ? contentData.SpaceBefore : contentData.SpaceAfter) != Sentinels.EmptyData;
                // An exact value takes over the trailing space of what precedes and clears its
                // leading space; the blocks below do the same for the opposite outer extent and
                // the flow-side extent, putting Exact into their leading space.
                if (precedingData.Exact != null)
                {
                    precedingData.SpaceAfter = precedingData.Exact;
                    precedingData.SpaceBefore = null;
                }
                if (oppositeData.Exact != null)
                {
                    oppositeData.SpaceBefore = oppositeData.Exact;
                    oppositeData.SpaceAfter = null;
                    // With an exact opposite extent, the merge uses its leading space; otherwise
                    // it uses its trailing one.
                    Sentinels.Data.Normalize(ref precedingData.SpaceAfter, ref oppositeData.SpaceBefore);
                }
                else
                {
                    Sentinels.Data.Normalize(ref precedingData.SpaceAfter, ref oppositeData.SpaceAfter);
                }
                if (flowData.Exact != null)
                {
                    flowData.SpaceBefore = flowData.Exact;
                    flowData.SpaceAfter = null;
                }
                // When flows match, the content's leading space is merged with the space in front
                // of it and its trailing space with the flow-side extent; across flows, leading
                // and trailing swap. The space in front is the preceding one only while the
                // opposite extent is empty with no trailing space.
                if (this.FlowSide == this.Parent.FlowSide)
                {
                    if ((oppositeData.SpaceBefore == Sentinels.EmptyData) && (oppositeData.SpaceAfter == null))
                    {
                        Sentinels.Data.Normalize(ref contentData.SpaceBefore, ref precedingData.SpaceAfter);
                    }
                    else
                    {
                        Sentinels.Data.Normalize(ref contentData.SpaceBefore, ref oppositeData.SpaceBefore);
                    }
                    Sentinels.Data.Normalize(ref contentData.SpaceAfter, ref flowData.SpaceBefore);
                }
                else
                {
                    if ((oppositeData.SpaceBefore == Sentinels.EmptyData) && (oppositeData.SpaceAfter == null))
                    {
                        Sentinels.Data.Normalize(ref contentData.SpaceAfter, ref precedingData.SpaceAfter);
                    }
                    else
                    {
                        Sentinels.Data.Normalize(ref contentData.SpaceAfter, ref oppositeData.SpaceBefore);
                    }
                    Sentinels.Data.Normalize(ref contentData.SpaceBefore, ref flowData.SpaceBefore);
                }
                LayoutBox box = this.Area as LayoutBox;
                precedingData.Add(oppositeData, true);
                if (box != null)
                {
                    // For text boxes, the content's leading space moves into the preceding length
                    // and both content spaces are cleared, so contentData's length counts no
                    // spacing.
                    if (box.Style.Kind == ContentKind.Text)
                    {
                        precedingData.Add(contentData.SpaceBefore);
                        contentData.SpaceBefore = Sentinels.EmptyData;
                        contentData.SpaceAfter = Sentinels.EmptyData;
                    }
                    // Passes the preceding length, 0.0 and the content length, each taken at the
                    // given scale, along the parent's flow side.
                    box.Place(precedingData.GetLength(scale), 0.0, contentData.GetLength(scale), this.Parent.FlowSide, scale);
                }
                // The edge flags narrow as placement goes on: the opposite edge holds only while
                // the preceding metrics are fixed, and after the box flags are set both edges also
                // need this node's outer extents to be fixed.
                edges[Measure.Opposite(this.Parent.FlowSide)] &= before.IsFixed;
                if ((this.Parent != null) && (box != null))
                {
                    // A box side is flagged only when the node is at that edge and the box's
                    // offset on that side is conditional.
                    box.Flags[this.FlowSide] = edges[this.FlowSide] & box.Offsets.IsConditional(this.FlowSide);
                    box.Flags[Measure.Opposite(this.FlowSide)] = edges[Measure.Opposite(this.FlowSide)] & box.Offsets.IsConditional(Measure.Opposite(this.FlowSide));
                    box.ResolveSpans();
                }
                edges[Measure.Opposite(this.Parent.FlowSide)] &= oppositeOuter.IsFixed;
                edges[this.Parent.FlowSide] &= parentFlowOuter.IsFixed;
                // Rebinding before changes only the local parameter, so the caller's metric is
                // untouched; the children start from an empty one.
                before = new MetricNode();
                // If Normalize emptied a content space that had been set, the children's starting
                // metric receives the entry built by Sentinels.Create instead.
                if (hadContentSpace && (((this.FlowSide == this.Parent.FlowSide) ? contentData.SpaceBefore : contentData.SpaceAfter) == Sentinels.EmptyData))
                {
                    before.Add(Sentinels.Create(0.0, 0x7fffffff, false), false);
                }
            }
            else
            {
                before = new MetricNode();
            }
            if (((this.Children != null) && (this.Children.Count > 0)) && (this.Area is LayoutBox))
            {
                // -1 means no child is treated as being at the flow edge. When this node sits at
                // its flow edge with a fixed outer flow extent, the edge goes to the last child
                // whose Total is not fixed, or to the last child if all are fixed.
                int index = -1;
                if (edges[this.FlowSide] && this.Get(this.FlowSide, false).IsFixed)
                {
                    index = this.Children.Count - 1;
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        if (!this.Children[i].Total.IsFixed)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                ValueSidePair<bool> childEdges = new ValueSidePair<bool>(false, edges[Measure.Opposite(this.FlowSide)], this.FlowSide);
                for (int j = 0; j < this.Children.Count; j++)
                {
                    // The flag is never cleared, so that child and every later one get the flow
                    // edge: with four children and child 2 the last one not fixed, children 2 and
                    // 3 are placed as at the edge.
                    if (j == index)
                    {
                        childEdges[this.FlowSide] = true;
                    }
                    FormatNode child = this.Children[j];
                    child.Place(rootSide, childEdges, before, scale);
                    // before grows by each placed child's Total, so every child sees the sum of
                    // its earlier siblings.
                    before.Add(child.Total, child.FlowSide != this.FlowSide);
                }
            }
        }

        /// <summary>
        /// Leaf nodes are left as they are. With children, each child's Preceding is rebuilt from
        /// Content before that child's Total is added, so child 0 starts from an empty metric.
        /// </summary>
        public void Recalculate()
        {
            if (this.Children != null)
            {
                this.Content = new MetricNode();
                for (int i = 0; i < this.Children.Count; i++)
                {
                    this.Children[i].Preceding = new MetricNode(this.Content, false);
                    this.Content.Add(this.Children[i].Total, this.Children[i].FlowSide != this.FlowSide);
                }
                this.Total = new MetricNode();
                // Unlike the constructor, the cross extent is taken opposite the parent's flow
                // side; a root uses its own flow side.
                Side n = (this.Parent ?? this).FlowSide;
                this.Total.Add(this.Get(Measure.Opposite(n), false), true);
                this.Total.Add(this.Content, this.FlowSide != n);
                this.Total.Add(this.Get(n, false), false);
            }
        }

        internal MetricNode Get(Side side, bool inner)
        {
            if (side == this.FlowSide)
            {
                if (inner)
                {
                    return this.Get(side, inner, ref this.flowInner);
                }
                return this.Get(side, inner, ref this.flowOuter);
            }
            if (!Measure.IsOpposite(side, this.FlowSide))
            {
                throw new ArgumentException("Invalid side", "side");
            }
            if (inner)
            {
                return this.Get(side, inner, ref this.crossInner);
            }
            return this.Get(side, inner, ref this.crossOuter);
        }

        /// <summary>
        /// Unlike GetWritable, this may return MetricNode.Empty as it is, so writing through the
        /// result could alter that shared instance.
        /// </summary>
        internal MetricNode Get(Side side, bool inner, ref MetricNode value)
        {
            if (value == null)
            {
                value = (this.Area == null) ? new MetricNode() : this.Area.GetExtent(side, inner);
            }
            return value;
        }

        internal FormatNode LastChild
        {
            get
            {
                if ((this.Children == null) || (this.Children.Count == 0))
                {
                    return null;
                }
                return this.Children[this.Children.Count - 1];
            }
        }

        /// <summary>
        /// Searches backwards for the last child with an Area; if none has one, it still returns
        /// the last child, and it returns null only when there are no children.
        /// </summary>
        internal FormatNode LastAreaChild
        {
            get
            {
                if ((this.Children != null) && (this.Children.Count != 0))
                {
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        if (this.Children[i].Area != null)
                        {
                            return this.Children[i];
                        }
                    }
                    return this.Children[this.Children.Count - 1];
                }
                return null;
            }
        }

        public LengthSpec Spec
        {
            get
            {
                // Computed once: a root starts from LengthSpec.Auto and a child from its parent's
                // Spec (which caches the parent's value too), and Area.Prepare may adjust it
                // before it is cached.
                if (!this.spec.HasValue)
                {
                    LengthSpec value = (this.Parent == null) ? LengthSpec.Auto : this.Parent.Spec;
                    this.Area.Prepare(ref value);
                    this.spec = new LengthSpec?(value);
                }
                return this.spec.Value;
            }
        }

        /// <summary>
        /// Depth-first, parent before children, returning the first node whose Area is the same
        /// reference.
        /// </summary>
        internal FormatNode Find(AreaBase area)
        {
            if (this.Area == area)
            {
                return this;
            }
            if (this.Children != null)
            {
                foreach (FormatNode n in this.Children)
                {
                    FormatNode found = n.Find(area);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("SplitStage: '{0}'; depth: {1}", this.Area, this.Depth);
        }

        /// <summary>
        /// The members under the names the solver and the box layout call them by; their twins in
        /// the cell layout's Track/StageStack show the pairs (Total = Extent, Content, Preceding =
        /// Offset, Closed = IsResolved). Size and Metrics are Content: their twins (CellLayout.Arrange Arrange, CellLayout.TextFlow
        /// FinishSegment) write the track's Content there.
        /// </summary>
        internal Side Dir { get { return this.FlowSide; } }
        internal Side Side { get { return this.FlowSide; } }
        internal Side Axis { get { return this.FlowSide; } }
        internal List<FormatNode> Keys { get { return this.Children; } }
        internal List<FormatNode> Nodes { get { return this.Children; } }
        internal MetricNode EndPoint { get { return this.Total; } set { this.Total = value; } }
        internal MetricNode Size { get { return this.Content; } set { this.Content = value; } }
        internal MetricNode Extent { get { return this.Total; } set { this.Total = value; } }
        internal MetricNode Current { get { return this.Content; } set { this.Content = value; } }
        internal MetricNode Bounds { get { return this.Content; } set { this.Content = value; } }
        internal MetricNode Tail { get { return this.Preceding; } set { this.Preceding = value; } }
        internal MetricNode Position { get { return this.Preceding; } set { this.Preceding = value; } }
        internal MetricNode Offset { get { return this.Preceding; } set { this.Preceding = value; } }
        internal MetricNode Metrics { get { return this.Content; } set { this.Content = value; } }
        internal AreaBase Stage { get { return this.Area; } }
        internal AreaBase Owner { get { return this.Area; } }
        internal int Level { get { return this.Depth; } }
        /// <summary>
        /// Reports Closed, so it turns true once Complete or Close has run.
        /// </summary>
        internal bool IsFlexible { get { return this.Closed; } }
        /// <summary>
        /// StageStack.Begin/End/ExpandSegment pair these with Track's LastChild, EffectiveMode,
        /// OwnInner/OwnOuter and ResolvedMode in the same places.
        /// </summary>
        internal FormatNode Wrapper { get { return this.LastChild; } }
        internal FormatNode Enclosing { get { return this.LastChild; } }
        internal LengthSpec Intermediates { get { return this.Spec; } }
        /// <summary>
        /// Mode and InitialMode read the raw fields, skipping Get's lazy fill, so they stay null
        /// until Get or GetWritable has run for the flow side.
        /// </summary>
        internal MetricNode Mode { get { return this.flowInner; } set { this.flowInner = value; } }
        internal MetricNode InitialMode { get { return this.flowOuter; } }
        /// <summary>
        /// Setting this to null makes the next Spec read compute the value again.
        /// </summary>
        internal LengthSpec? Attributes { get { return this.spec; } set { this.spec = value; } }

        internal void Close()
        {
            this.Complete();
        }

        /// <summary>
        /// FormatNode calls GetExtent for the lazy extents, Prepare from Spec and SetScaleHint from
        /// SetScale.
        /// </summary>
        public interface AreaBase
        {
            void SetScaleHint(double scale);
            void ApplyFixedSize(ref LengthSpec spec);
            void Finish(ref LengthSpec spec);
            void Prepare(ref LengthSpec spec);
            MetricNode GetExtent(Side side, bool inner);
        }
    }
}
