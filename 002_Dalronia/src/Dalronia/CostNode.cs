/*
 * Keeps nodes in a parent tree, each node holding a pair of capacity edges keyed by side, and
 * spreads an amount along those edges. Expand moves two cursors out from the node in opposite
 * directions, using up edge capacity as it goes. It then totals the flow on each chain, adds the
 * totals to the side values of the node and its ancestors, and clears the flow.
 */
using System;

namespace Dalronia
{
	internal class CostNode : Extent
	{
		readonly CostNode parent;

		public readonly EdgeTable<CostNode.Edge> Edges;
		readonly int depth;

		public CostNode(CostNode parent, global::Edge side, CostNode previous, double previousCapacity, CostNode next, double nextCapacity) : base()
		{
			this.parent = parent;
			depth = parent == null ? 0 : parent.depth + 1;

			Edges = new EdgeTable<CostNode.Edge>();
			Edges.SetPair(side, new CostNode.Edge(previous, previousCapacity), new CostNode.Edge(next, nextCapacity));
		}

		private double CollectFlow(global::Edge side)
		{
			CostNode.Edge edge = Edges[side];

			if (edge.Target != null)
			{
				// Adds the flow of every edge further along the chain, so flows of 2 then 3 leave
				// this edge at 5.
				edge.Flow += edge.Target.CollectFlow(side);
			}

			return edge.Flow;
		}

		public void Expand(double amount, global::Edge side)
		{
			global::Edge opposite = SideHelper.Opposite(side);

			CostNode u, d;

			// compareTraveltimes gives 0 only when both cursors are null. A depth tie advances d,
			// so d moves first from the start node.
			for (u = d = this; compareTraveltimes(u, d) != 0 && amount > 0;)
			{
				if (compareTraveltimes(u, d) > 0)
				{
					u = u.Expand(ref amount, side);
				}
				else
				{
					d = d.Expand(ref amount, opposite);
				}
			}

			CollectFlow(side);
			CollectFlow(opposite);

			for (CostNode n = this; n != null;)
			{
				n[side] = n[side] + n.Edges[side].Flow;
				n[opposite] = n[opposite] + n.Edges[opposite].Flow;

				n.Edges[side].Flow = n.Edges[opposite].Flow = 0;

				n = n.parent;
			}
		}

		static int compareTraveltimes(CostNode u, CostNode d)
		{
			if (u == null)
			{
				return d == null ? 0 : -1;
			}

			if (d == null)
			{
				return 1;
			}

			return u.depth <= d.depth ? -1 : 1;
		}

		private CostNode Expand(ref double amount, global::Edge side)
		{
			CostNode.Edge x = Edges[side];

			if (x == null)
			{
				throw new System.InvalidOperationException();
			}

			if (x.Capacity > 0)
			{
				double r = Math.Min(amount, x.Capacity);
				x.Capacity -= r;
				x.Flow = r;
				amount -= r;
			}

			return x.Target;
		}

		public override Extent Clone()
		{
			// The clone is a child of this node, and both of its edges point back here with zero
			// capacity.
			return new CostNode(this, Edges[global::Edge.Right] == null ? global::Edge.Right : global::Edge.Left, this, 0, this, 0);
		}

		public class Edge
		{
			public readonly CostNode Target;
			public double Capacity;
			public double Flow;

			public Edge(CostNode target, double capacity) : base()
			{
				this.Target = target;
				this.Capacity = capacity;
			}
		}
	}
}
