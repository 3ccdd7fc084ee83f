/*
 * Lays out and draws a radical sign around its radicand boxes, with an optional index box. Format
 * picks the child boxes, computes this box's extent from their sizes, and places each child; Paint
 * reads those fields, so Format must run first. Paint draws the radicand first, then strokes the
 * sign as one path, and paints the index last. The slope field is shared: heights divided by it
 * give the sign's horizontal offsets.
 */
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;
using Dalronia;
using Dalronia.Collections;
using Dalronia.Xml.Css;
using Dalronia.Xml;
using Dalronia.Xml.MathML;
using Dalronia.Xml.Schema;
namespace Dalronia.Xml.Formula.Layout
{
	class RadicalBox : Box
	{
		List<Box> radicand;
		
		Box index;
		
		public RadicalBox(MathElement element, Box parent, RowBox row)
			: base(element, parent, row)
		{
		}
		public override void Paint(StateTrackingCanvas canvas, Vector origin)
		{
			Vector pos = origin + this.n0108;
			
			foreach(Box n in radicand)
				n.Paint(canvas, pos);
			
			canvas.SetLineWidth(lineWidth);
			
			canvas.MoveTo(pos);
			
			// With no radicand boxes, the sign's turning point falls back to this box's own right
			// extent, so the radicand list is never indexed.
			double rx = radicand.Count > 0 ? radicand[0].n0108.X : n0F22.n35D3(Side.Right);
			// The first two path points sit left of rx by the box's top measure divided by slope;
			// the path then rises to rx and runs across to the right extent.
			canvas.LineTo(pos.X + rx - n0F22.n35D3(Side.Top)/slope, pos.Y);
			canvas.LineTo(pos.X + rx - n0F22.n35D3(Side.Top)/slope, pos.Y - n0F22[Side.Bottom]);
			
			canvas.LineTo(pos.X + rx, pos.Y + n0F22[Side.Top]);
			canvas.LineTo(pos.X + n0F22.n35D3(Side.Right), pos.Y + n0F22[Side.Top]);

			canvas.PaintPath(Dalronia.Drawing.PaintMode.Stroke);
			
			if(index != null)
				index.Paint(canvas, pos);
		}
		
		double lineWidth;
		double slope = 4;
		
		public override void Format()
		{
			
			// When the name's n342A equals 3507, all children become the radicand; otherwise child
			// 0 is the radicand and child 1 is the index.
			if(n0394.Name.LocalName.n342A == 3507)
				radicand = n978A();
			else
			{
				radicand = new List<Box>(1);
				radicand.Add(n977D(0, true));
				index = n977D(1, true);
			}
			
			// The cast requires n0BAB to be a RowBox, and the stroke width comes from that row's
			// style.
			lineWidth = GetLength(((RowBox)n0BAB).Style.n5D47);
			int i;
			int cnt = radicand.Count;
			
			double maxTop = 0;
			double maxBottom = 0;
			double l = 0;
			for(i = 0; i < cnt; i++)
			{
				maxTop = System.Math.Max(maxTop, radicand[i].n0F22[Side.Top]);
				maxBottom = System.Math.Max(maxBottom, radicand[i].n0F22[Side.Bottom]);
				l += radicand[i].n0F22.n35D3(Side.Right);
			}
			
			double h = maxTop + maxBottom;
			double bh = index != null ? index.n0F22.n35D3(Side.Top) : 0;
			double bs = index != null ? index.n0F22.n35D3(Side.Right) : 0;
			
			// Example with h = 10 and no index: bh = 0 and max(0, 5.5) = 5.5, so btop = 5.1667 +
			// 5.5 = 10.6667, tw = l + 2.6667, r1 = 5.5 and d2 = 5.1667.
			double btop = 0.5166666666666667*h + System.Math.Max(bh, 0.55*h);
			
			double tw = l + bs + btop/slope;
			
			double r1 = btop - 0.5166666666666667*h;
			double d2 = 0.5166666666666667*h;
			
			n0F22 = new NodeBase(0, d2, tw, r1);
			
			
			// radicand[0] is read here and in Paint only when the list is non-empty; n978A may
			// return an empty list.
			double x = btop/slope + ((cnt > 0 ? radicand[0].n0F22[Side.Left] : 0) - n0F22[Side.Left]);
			for(i = 0; i < cnt; i++)
			{
				// Every radicand box gets the same vertical offset, half of btop below this box's
				// bottom measure.
				radicand[i].n0108[Side.Bottom] = n0F22[Side.Bottom] - btop/2;
				radicand[i].n0108[Side.Right] = bs + x;
				// Each box's width advances x, so the radicand boxes sit side by side after the
				// index width bs.
				x += radicand[i].n0F22.n35D3(Side.Right);
			}
			if(index != null)
				index.n0108[Side.Top] = index.n0F22[Side.Bottom];
			if(index != null)
				index.n0108[Side.Right] = index.n0F22[Side.Left] - n0F22[Side.Left];
		}
	}
}
