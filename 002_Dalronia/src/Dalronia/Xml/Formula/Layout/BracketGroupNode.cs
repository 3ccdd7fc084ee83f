/*
 * Lays out a row of child nodes side by side, with a square bracket stroked at each end. Format
 * measures the children and sets numT, the node's size and each child's offset. Paint then relies
 * on lefts and numT, which only Format assigns, so Format must run first.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml.MathML;

namespace Dalronia.Xml.Formula.Layout
{
    class BracketGroupNode : LayoutNode
    {
        private List<LayoutNode> lefts;
        private double numT;

        public BracketGroupNode(MathElement owner, LayoutNode parent, RowBox format)
            : base(owner, parent, format)
        {

        }
        /// <summary>
        /// Strokes the left bracket, paints the children relative to this node's position, then
        /// strokes the mirrored right bracket at the node's n35D3(Side.Right) edge.
        /// </summary>
        public override void Paint(Dalronia.Publisher.Rendering.StateTrackingCanvas g, Vector location)
        {
            Vector loc = location + this.location;
            double width = owner.TextBuilder.LineWidth;
            g.SetLineWidth(width);
            // Left bracket path: a short foot of length numT at the bottom, the vertical bar at x
            // = 0, then a foot of the same length at the top.
            g.MoveTo(loc.X + numT, loc.Y - layoutSize[Side.Bottom]);
            g.LineTo(loc.X, loc.Y - layoutSize[Side.Bottom]);
            g.LineTo(loc.X, loc.Y + layoutSize[Side.Top]);
            g.LineTo(loc.X + numT, loc.Y + layoutSize[Side.Top]);
            g.PaintPath(Dalronia.Drawing.PaintMode.Stroke);
            foreach (LayoutNode child in this.lefts)
                child.Paint(g, loc);

            g.SetLineWidth(width);
            // Right bracket, mirrored: its bar sits at the node's n35D3(Side.Right) value and its
            // feet point inward by numT.
            g.MoveTo(loc.X + layoutSize.n35D3(Side.Right) - numT,
                     loc.Y - layoutSize[Side.Bottom]);
            g.LineTo(loc.X + layoutSize.n35D3(Side.Right),
                     loc.Y - layoutSize[Side.Bottom]);
            g.LineTo(loc.X + layoutSize.n35D3(Side.Right),
                     loc.Y + layoutSize[Side.Top]);
            g.LineTo(loc.X + layoutSize.n35D3(Side.Right) - numT,
                     loc.Y + layoutSize[Side.Top]);
            g.PaintPath(Dalronia.Drawing.PaintMode.Stroke);
        }
        public override void Format()
        {
            // With no children the extents and width stay 0, so numT is 0 and the brackets
            // collapse.
            lefts = GetChildren();
            int n = lefts.Count;
            double topLength = 0;
            double bottomLength = 0;
            double maxWidth = 0;
            for (int i = 0; i < n; i++)
            {
                // Height covers the tallest child above and the deepest below, while widths are
                // summed because children are placed in a row.
                topLength = System.Math.Max(topLength, lefts[i].layoutSize[Side.Top]);
                bottomLength = System.Math.Max(bottomLength,
                                               lefts[i].layoutSize[Side.Bottom]);
                maxWidth += lefts[i].layoutSize.n35D3(Side.Right);
            }
            // Bracket foot length is a tenth of total height. For example, top extents 6 and 8 and
            // bottom extents 2 and 4 give (8 + 4) / 10 = 1.2.
            numT = (topLength + bottomLength) / 10;
            // Reserves one foot length at each end for the brackets. Child widths 5 and 7 give 12
            // + 2.4 = 14.4.
            maxWidth += 2 * numT;
            layoutSize = new NodeBase(0, bottomLength, maxWidth, topLength);
            double dx = numT;
            for (int i = 0; i < n; i++)
            {
                lefts[i].location[Side.Top] = 0;
                // Each child starts at the running offset plus its own Side.Left extent. With numT
                // 1.2, child 0 gets 1.2 + its left extent and dx then becomes 6.2.
                lefts[i].location[Side.Right] = dx + lefts[i].layoutSize[Side.Left];
                dx += lefts[i].layoutSize.n35D3(Side.Right);
            }
        }
    }
}
