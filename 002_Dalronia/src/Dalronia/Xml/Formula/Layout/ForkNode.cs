/*
 * Positions two child expressions, top and bottom, around a horizontal rule and strokes that rule
 * along this node's origin line. Format reads the first two expressions and the rule width. When
 * the n548E style attribute has Type 2 it hands off to FormatAngled. Otherwise it sizes the node
 * from the children and shifts each child horizontally by its own alignment attribute. Paint uses
 * the offsets Format assigned, so Format must run before it.
 */
using System;
using Dalronia.Xml.MathML;

namespace Dalronia.Xml.Formula.Layout
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
    class ForkNode : LayoutNode
    {
        /// <summary>
        /// Both children are set only in Format, and Paint and FormatAngled read them.
        /// </summary>
        private LayoutNode top;
        private LayoutNode bottom;
        /// <summary>
        /// Rule thickness taken from the style's Width. It is 0 when that length is NaN and also
        /// pads both vertical extents by half its value.
        /// </summary>
        private double width;

        public ForkNode(MathElement owner, LayoutNode parent, RowBox format)
            : base(owner, parent, format)
        {

        }
        public override void Paint(Dalronia.Publisher.Rendering.StateTrackingCanvas g, Vector location)
        {
            Vector loc = location + this.location;
            top.Paint(g, loc);
            bottom.Paint(g, loc);
            g.SetLineWidth(width);
            g.MoveTo(loc);
            // The rule spans from the node's origin to its n35D3(Side.Right) value at the origin's
            // Y.
            g.LineTo(loc.X + layoutSize.n35D3(Side.Right), loc.Y);
            g.PaintPath(Dalronia.Drawing.PaintMode.Stroke);
        }
        public override void Format()
        {
            this.top = GetExpr(0, true);
            this.bottom = GetExpr(1, true);
            width = GetLength(format.Style.Width);
            width = double.IsNaN(width) ? 0 : width;
            if (format.Style.n548E.GetAttribute(owner).Type == 2)
            {
                FormatAngled();
                return;
            }
            double heigth = 1.0;
            double dy1 = top.layoutSize.n35D3(Side.Top) * heigth + width / 2;
            double dy2 = bottom.layoutSize.n35D3(Side.Top) * heigth + width / 2;
            // This is 1.2 times the larger of the children's n35D3(Side.Left) values and becomes
            // the third NodeBase argument. For example, values 10 and 6 give 12.
            double height = 1.2 * System.Math.Max(top.layoutSize.n35D3(Side.Left),
                                      bottom.layoutSize.n35D3(Side.Left));
            layoutSize = new NodeBase(0, dy2, height, dy1);
            // These offsets push each child clear of the rule, by half the rule width plus that
            // child's n35D3(Side.Top) minus its own layoutSize extent.
            top.location[Side.Top] = dy1 - top.layoutSize[Side.Top];
            bottom.location[Side.Bottom] = dy2 - bottom.layoutSize[Side.Bottom];
            // Alignment by Type. Case 2 offsets by the child's Side.Left extent only. Case 3 adds
            // the full leftover span, and case 1 adds half of it. With height 12 and a value of 10
            // those are +2 and +1. Any other Type leaves the offset unchanged.
            int topA = owner.Attributes[(AttributeName)format.Style.n5F2E].Type;
            switch (topA)
            {
                case 2:
                    this.top.location[Side.Right] =
                        top.layoutSize[Side.Left];
                    break;
                case 3:
                    this.top.location[Side.Right] = top.layoutSize[Side.Left]
                        + (height - top.layoutSize.n35D3(Side.Left));
                    break;
                case 1:
                    this.top.location[Side.Right] = top.layoutSize[Side.Left]
                        + (height - top.layoutSize.n35D3(Side.Left)) / 2;
                    break;
            }
            int bottomA = owner.Attributes[(AttributeName)format.Style.n57E8].Type;
            switch (bottomA)
            {
                case 2:
                    this.bottom.location[Side.Right] =
                        bottom.layoutSize[Side.Left];
                    break;
                case 3:
                    this.bottom.location[Side.Right]
                        = bottom.layoutSize[Side.Left]
                          + (height - bottom.layoutSize.n35D3(Side.Left));
                    break;
                case 1:
                    this.bottom.location[Side.Right]
                        = bottom.layoutSize[Side.Left]
                          + (height - bottom.layoutSize.n35D3(Side.Left)) / 2;
                    break;
            }
        }
        /// <summary>
        /// Reads top, bottom and width, so it is only meaningful after Format has assigned them.
        /// </summary>
        public void FormatAngled()
        {
            double divAngle = 3.7;
            double dy1 = top.layoutSize.n35D3(Side.Top) + width / 2;
            double dy2 = bottom.layoutSize.n35D3(Side.Top) + width / 2;
            double dx2, dx1;
            // The pivot dx2 is where the top child ends and the bottom child begins. For example,
            // top value 4, bottom value 9 and bottom Top 7.4 give dx2 = max(4, 7.4 / 3.7 = 2) = 4
            // and a total dx1 = 13.
            if (top.layoutSize.n35D3(Side.Left) < bottom.layoutSize.n35D3(Side.Left))
            {
                dx2 = System.Math.Max(top.layoutSize.n35D3(Side.Left),
                                      bottom.layoutSize.n35D3(Side.Top) / divAngle);
                dx1 = dx2 + bottom.layoutSize.n35D3(Side.Left);
            }
            else
            {
                // When the top child is not narrower, the pivot is its own n35D3(Side.Left) value,
                // and the extra width is its n35D3(Side.Top) divided by divAngle.
                dx2 = top.layoutSize.n35D3(Side.Left);
                dx1 = dx2 + top.layoutSize.n35D3(Side.Top) / divAngle;
            }
            layoutSize = new NodeBase(0, dy2, dx1, dy1);
            top.location[Side.Top] = dy1 - top.layoutSize[Side.Top];
            bottom.location[Side.Bottom] = dy2 - bottom.layoutSize[Side.Bottom];
            // The top child is placed to end at the pivot, and the bottom child starts at the
            // pivot plus its Side.Left extent.
            top.location[Side.Right] = dx2 - top.layoutSize[Side.Right];
            bottom.location[Side.Right] = dx2 + bottom.layoutSize[Side.Left];
        }
    }
}
