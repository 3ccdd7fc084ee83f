/*
 * Spreads extra width over nodes joined on each side by capacity-limited links, and books it into
 * the edge values the class inherits. The public Expand moves two cursors out along a side and its
 * opposite, and each link takes what it can. Accumulate then sums the flows down each chain, and
 * the walk up the parent chain books them and clears them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Dalronia
{
    using EdgeValues = Dalronia.Formatting.EdgeValues;
    using Sides = Dalronia.SideHelper;
    internal class FlowNode : EdgeValues
    {
        private readonly FlowNode parent;
        public readonly SideMap<Link2> sides;
        /// <summary>
        /// Parent's depth plus one, with the root at 0; CompareDepth uses it to pick which cursor
        /// moves.
        /// </summary>
        private readonly int depth;

        public FlowNode(FlowNode parent, Side side, FlowNode firstTarget, double firstCapacity,
            FlowNode secondTarget, double secondCapacity)
        {
            this.parent = parent;
            depth = parent == null ? 0 : parent.depth + 1;
            sides = new SideMap<Link2>();
            sides.Set(side, new Link2(firstTarget, firstCapacity), new Link2(secondTarget, secondCapacity));
        }

        /// <summary>
        /// Adds the flows of the chain beyond this link into this link's flow: flows of 4 here and
        /// 3 at the target leave 7 here.
        /// </summary>
        private double Accumulate(Side side)
        {
            Link2 link = sides[side];
            if (link.target != null)
                link.flow += link.target.Accumulate(side);
            return link.flow;
        }

        public class Link2
        {
            public readonly FlowNode target; // the node on the opposite side of the row
            public double capacity; // maximum amount the row can be expanded
            public double flow; // current value of the row width/height

            public Link2(FlowNode target, double capacity)
            {
                this.target = target;
                this.capacity = capacity;
            }
        }

        // expands the row by 'width'
        public void Expand(double width, Side side)
        {
            Side opposite = Sides.Opposite(side);

            FlowNode forward = this, backward = this;
            bool expanding = true;
            // The deeper cursor moves, and ties go to the opposite-side cursor, as on the first
            // step when both are this node. A cursor past a chain's end is null, and when both are
            // null the loop ends.
            while (expanding && width > 0)
                switch (CompareDepth(forward, backward))
                {
                    case 0:  expanding = false; break;
                    case 1:  forward = forward.Expand(ref width, side); break;
                    case -1: backward = backward.Expand(ref width, opposite); break;
                }

            Accumulate(side);
            Accumulate(opposite);

            for (FlowNode node = this; node != null; node = node.parent)
            {
                node[side] += node.sides[side].flow;
                node[opposite] += node.sides[opposite].flow;
                node.sides[side].flow = node.sides[opposite].flow = 0;
            }
        }

        private static int CompareDepth(FlowNode first, FlowNode second)
        {
            if (first == null)
            {
                if (second == null) return 0;
                return -1;
            }
            if (second == null) return 1;
            return first.depth <= second.depth ? -1 : 1;
        }

        /// <summary>
        /// Width 10 and capacity 4 leave flow 4, capacity 0 and width 6; a spent link takes nothing
        /// but still hands on its target.
        /// </summary>
        private FlowNode Expand(ref double width, Side side)
        {
            Link2 link = sides[side];
            if (link == null) throw new InvalidOperationException();
            if (link.capacity > 0)
            {
                double amount = Math.Min(width, link.capacity);
                link.capacity -= amount;
                link.flow = amount;
                width -= amount;
            }
            return link.target;
        }

        public override EdgeValues Clone()
        {
            // The copy is a child of this node, and both its links lead back to this node with
            // zero capacity.
            return new FlowNode(this, (sides[Side.Right] != null ? Side.Left : Side.Right), this, 0, this, 0);
        }
    }
}
