/*
 * Wraps a FlowBox in a tree of spans, each holding some slack at its start and end edges, and lets
 * a span grow by drawing on that slack through a chain of neighbors. Each span links to a Parent,
 * which sets its Depth. It also links to a start neighbor and an end neighbor: the parent, or a
 * reference span when an indent is of Margin type. Expand works outward one depth level per pass,
 * trying the start side and then the end side. Each amount taken from an offset is added to that
 * span's edge and pushed along the caller's parent chain by PropagateStart or PropagateEnd.
 * ComputeOffset sums offsets along the same neighbor chains, and the nested LimitedSpan and
 * FixedSpan change how much may be taken or what offset is reported.
 */
using System;

namespace Dalronia.Xml.FO.Borders {
		internal class ExpandableSpan : FlowBox
        {
            /// <summary>
            /// Zero for a span built without a parent, otherwise one more than the parent's;
            /// ExpandStart and ExpandEnd subtract depth gaps from their level budget, and
            /// PropagateStart and PropagateEnd compare against it.
            /// </summary>
            internal int Depth;
            internal ExpandableSpan Parent;
            /// <summary>
            /// Span with no neighbors and zero offsets, so ExpandStart and ExpandEnd find nothing
            /// to take here and never move on to a neighbor.
            /// </summary>
            public ExpandableSpan(FlowBox box, ExpandableSpan parent)
            {
                this.inner = box.Clone();
                this.Parent = parent;
                this.Depth = (this.Parent == null ? 0 : this.Parent.Depth + 1);
            }
            /// <summary>
            /// Runs the two-argument constructor for Parent and Depth, then replaces the wrapped
            /// copy of box with a copy of content. The offsets are the gaps between box and
            /// content: e.g. box.Start 20 and content.Start 5 give StartOffset 15, which Expand may
            /// later add to the start edge.
            /// </summary>
            public ExpandableSpan(FlowBox box, FlowBox content, ExpandableSpan parent) : this(box, parent)
            {
                this.inner = content.Clone();
                this.StartOffset = box.Start - content.Start;
                this.EndOffset = box.End - content.End;
                // Both neighbors are the parent, which may be null.
                this.EndNeighbor = this.StartNeighbor = parent;
            }
            /// <summary>
            /// Span consulted once this span's own start slack is used up: the parent, a reference
            /// span, or null.
            /// </summary>
            protected ExpandableSpan StartNeighbor;
            protected ExpandableSpan EndNeighbor;
            /// <summary>
            /// Slack still available at the start or end edge; ExpandStart and ExpandEnd reduce it
            /// toward zero, and ComputeOffset skips a neighbor's value when it is positive
            /// infinity.
            /// </summary>
            protected double StartOffset;
            protected double EndOffset;
            /// <summary>
            /// Private copy of the box given to the constructor; every geometry property reads and
            /// writes it.
            /// </summary>
            private FlowBox inner;
            /// <summary>
            /// Stand-alone span at depth 0 with no Parent or neighbors; only its own offsets can
            /// absorb growth.
            /// </summary>
            public ExpandableSpan(FlowBox outer, FlowBox content)
            {
                this.inner = content.Clone();
                this.StartOffset = outer.Start - content.Start;
                this.EndOffset = outer.End - content.End;
            }
            /// <summary>
            /// Starts from this span's StartOffset and adds the StartOffset of each span along the
            /// StartNeighbor chain. A FixedSpan on that chain replaces the running total with its
            /// fixed value and becomes the point where the end chain starts; spans further along
            /// the start chain are still added. The EndOffsets along the end chain, starting at the
            /// chosen EndNeighbor, are then added. E.g. own StartOffset 2, start neighbors with 3
            /// and 4, one end neighbor with 1, no FixedSpan: 2+3+4+1 = 10.
            /// </summary>
            public virtual double ComputeOffset()
            {
                double offset = this.StartOffset;
                ExpandableSpan span = this.StartNeighbor;
                ExpandableSpan endSpan = this.EndNeighbor;
                while (span != null)
                {
                    if (span is FixedSpan)
                    {
                        offset = ((FixedSpan)span).ComputeOffset();
                        endSpan = span.EndNeighbor;
                    }
                    else if (!double.IsPositiveInfinity(span.StartOffset))
                    {
                        offset += span.StartOffset;
                    }
                    span = span.StartNeighbor;
                }
                span = endSpan;
                while (span != null)
                {
                    if (!double.IsPositiveInfinity(span.EndOffset))
                    {
                        offset += span.EndOffset;
                    }
                    span = span.EndNeighbor;
                }
                return offset;
            }
            /// <summary>
            /// Child span whose edges are indented from the reference or from the parent. A
            /// Margin-type Dimension subtracts its Length from the reference's edge and makes the
            /// reference the neighbor. Any other type subtracts Space.Minimum from the parent's
            /// edge and makes the parent the neighbor. E.g. parent Start 100 with a non-margin
            /// minimum of 10 gives Start 90. Offsets stay zero here. Parent must not be null, and
            /// reference must not be null when either indent is Margin.
            /// </summary>
            public ExpandableSpan(ExpandableSpan parent, ExpandableSpan reference, Dimension startIndent, Dimension endIndent)
            {
                this.inner = parent.inner.Clone();
                this.Parent = parent;
                this.Depth = parent.Depth + 1;
                if (startIndent.Type == Dimension.DimensionType.Margin)
                {
                    this.inner.Start = reference.inner.Start - startIndent.Length;
                    this.StartNeighbor = reference;
                }
                else
                {
                    this.inner.Start = parent.inner.Start - startIndent.Space.Minimum;
                    this.StartNeighbor = parent;
                }
                if (endIndent.Type == Dimension.DimensionType.Margin)
                {
                    this.inner.End = reference.inner.End - endIndent.Length;
                    this.EndNeighbor = reference;
                }
                else
                {
                    this.inner.End = parent.inner.End - endIndent.Space.Minimum;
                    this.EndNeighbor = parent;
                }
            }
            /// <summary>
            /// Because these overrides forward to the wrapped box, MainExtent and the side indexer
            /// inherited from FlowBox read it too.
            /// </summary>
            public override double CrossStart
            {
                get
                {
                    return this.inner.CrossStart;
                }
                set
                {
                    this.inner.CrossStart = value;
                }
            }
            public override double CrossEnd
            {
                get
                {
                    return this.inner.CrossEnd;
                }
                set
                {
                    this.inner.CrossEnd = value;
                }
            }
            public override double Start
            {
                get
                {
                    return this.inner.Start;
                }
                set
                {
                    this.inner.Start = value;
                }
            }
            public override double End
            {
                get
                {
                    return this.inner.End;
                }
                set
                {
                    this.inner.End = value;
                }
            }
            public override double Left
            {
                get
                {

                    return this.inner.Left;
                }
                set
                {
                    this.inner.Left = value;
                }
            }
            public override double Right
            {
                get
                {
                    return this.inner.Right;
                }
                set
                {
                    this.inner.Right = value;
                }
            }
            public override double Top
            {
                get
                {
                    return this.inner.Top;
                }
                set
                {
                    this.inner.Top = value;
                }
            }
            public override double Bottom
            {
                get
                {
                    return this.inner.Bottom;
                }
                set
                {
                    this.inner.Bottom = value;
                }
            }
            public override Dalronia.Core.Orientation WritingMode
            {
                get
                {
                    return this.inner.WritingMode;
                }
            }
            /// <summary>
            /// Returns a copy of the wrapped box rather than an ExpandableSpan, so the copy carries
            /// no offsets, parent or neighbors.
            /// </summary>
            public override FlowBox Clone()
            {
                return inner.Clone();
            }
            public override FlowBox Clone(Dalronia.Core.Orientation orientation)
            {
                return inner.Clone(orientation);
            }
            public override FlowBox Clone(Dalronia.Core.Orientation orientation, int angle)
            {
                return inner.Clone(orientation, angle);
            }
            /// <summary>
            /// Takes up to value from StartOffset, moves the start edge by the same amount, and
            /// asks origin to propagate it from this span's depth; if StartOffset exceeds value, 0
            /// is returned. Otherwise the whole offset is used and the remainder goes to
            /// StartNeighbor when level is at least 1, with level reduced by the depth gap (parent
            /// costs one, a same-depth neighbor none). E.g. StartOffset 5, value 8: Start grows by
            /// 5, StartOffset becomes 0, and 3 moves on or is returned. A negative level returns
            /// value untouched.
            /// </summary>
            protected virtual double ExpandStart(double value, int level, ExpandableSpan origin)
            {
                if (level >= 0)
                {
                    if (this.StartOffset > 0)
                    {
                        if (this.StartOffset > value)
                        {
                            this.StartOffset -= value;
                            this.inner.Start += value;
                            origin.PropagateStart(this.Depth, value, origin);
                            return 0;
                        }
                        else
                        {
                            value -= this.StartOffset;
                            this.inner.Start += this.StartOffset;
                            origin.PropagateStart(this.Depth, this.StartOffset, origin);
                            this.StartOffset = 0;
                        }
                    }

                    if (this.StartNeighbor != null && level >= 1)
                    {
                        return this.StartNeighbor.ExpandStart(value, level - (Depth - StartNeighbor.Depth), origin);
                    }
                }
                return value;
            }
            /// <summary>
            /// Same steps as ExpandStart for the end edge, EndOffset and EndNeighbor.
            /// </summary>
            protected virtual double ExpandEnd(double value, int level, ExpandableSpan origin)
            {
                if (level >= 0)
                {
                    if (this.EndOffset > 0)
                    {
                        if (this.EndOffset > value)
                        {
                            this.EndOffset -= value;
                            this.inner.End += value;
                            origin.PropagateEnd(this.Depth, value, origin);
                            return 0;
                        }
                        else
                        {
                            value -= this.EndOffset;
                            this.inner.End += this.EndOffset;
                            origin.PropagateEnd(this.Depth, this.EndOffset, origin);
                            this.EndOffset = 0;
                        }
                    }
                    if (this.EndNeighbor != null && level >= 1)
                    {
                        return this.EndNeighbor.ExpandEnd(value, level - (Depth - EndNeighbor.Depth), origin);
                    }
                }
                return value;
            }
            /// <summary>
            /// Called on the origin span: climbs origin's Parent chain first, then shifts the start
            /// edge of each span on it that is deeper than level and whose StartNeighbor sits
            /// exactly at depth level. It repeats from that span's depth so spans indented from a
            /// shifted span move too. Each repeat uses a larger level, so the recursion ends once
            /// level reaches origin's depth; when origin itself gave up the slack, the first check
            /// returns at once.
            /// </summary>
            private void PropagateStart(int level, double value, ExpandableSpan origin)
            {
                if (this.Depth <= level) return;
                if (this.Parent != null)
                {
                    this.Parent.PropagateStart(level, value, origin);
                }
                if (this.StartNeighbor != null && this.StartNeighbor.Depth == level)
                {
                    this.inner.Start += value;
                    origin.PropagateStart(this.Depth, value, origin);
                }
            }
            /// <summary>
            /// Same steps as PropagateStart for end edges and EndNeighbor.
            /// </summary>
            private void PropagateEnd(int level, double value, ExpandableSpan origin)
            {
                if (this.Depth <= level) return;
                if (this.Parent != null)
                {
                    this.Parent.PropagateEnd(level, value, origin);
                }
                if (this.EndNeighbor != null && this.EndNeighbor.Depth == level)
                {
                    this.inner.End += value;
                    origin.PropagateEnd(this.Depth, value, origin);
                }
            }
            /// <summary>
            /// Grows this span by value and returns the part no span could absorb. Pass 0 uses only
            /// this span's own offsets; each later pass, up to Depth, lets the request reach
            /// neighbors one more level away, and the loop stops once value reaches 0. E.g. Depth
            /// 1, StartOffset 2, EndOffset 3, value 4: pass 0 takes 2 at the start and the other 2
            /// at the end, leaving EndOffset 1 and returning 0.
            /// </summary>
            public double Expand(double value)
            {
                for (int level = 0; level <= this.Depth && value > 0; value = ExpandStart(value, level, this), value = ExpandEnd(value, level, this), level++) ;
                return value;
            }
            /// <summary>
            /// Span whose growth is capped so that its MainExtent (Start plus End) stays within
            /// limit; any part of a request beyond the cap is handed back as unabsorbed.
            /// </summary>
            public class LimitedSpan : ExpandableSpan
            {
                private double limit;
                public LimitedSpan(ExpandableSpan parent, ExpandableSpan reference, Dimension startIndent, Dimension endIndent, double limit) : base(parent, reference, startIndent, endIndent)
                {
                    this.limit = limit;
                }
                protected override double ExpandStart(double value, int level, ExpandableSpan origin)
                {
                    // E.g. limit 100, Start 40, End 50, value 15: capped is 10, the base method is
                    // asked for 10, and the other 5 is added to whatever it returns.
                    double capped = Math.Min(value, limit - this.MainExtent);
                    return base.ExpandStart(capped, level, origin) + (value - capped);
                }
                protected override double ExpandEnd(double value, int level, ExpandableSpan origin)
                {
                    double capped = Math.Min(value, limit - this.MainExtent);
                    return base.ExpandEnd(capped, level, origin) + (value - capped);
                }
                /// <summary>
                /// Reports the limit itself instead of summing neighbor offsets.
                /// </summary>
                public override double ComputeOffset()
                {
                    return limit;
                }
            }
            /// <summary>
            /// Span with a preset offset; ExpandableSpan.ComputeOffset puts this value in place of
            /// its running total when a FixedSpan lies on the start-neighbor chain.
            /// </summary>
            public class FixedSpan : ExpandableSpan
            {
                private double fixedOffset;
                public FixedSpan(ExpandableSpan parent, ExpandableSpan reference, Dimension startIndent, Dimension endIndent, double offset) : base(parent, reference, startIndent, endIndent)
                {
                    fixedOffset = offset;
                }
                public override double ComputeOffset()
                {
                    return fixedOffset;
                }
            }
        }
}
