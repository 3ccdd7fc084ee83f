/*
 * Lays out child boxes side by side in one horizontal row and paints them. Format takes the
 * tallest top, the deepest bottom and the summed widths of the children as the row's own extent,
 * then places the children left to right. Paint draws each child relative to the row's position,
 * so it needs Format to have run.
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
	class RowBox : Box
	{
		internal MathMLTags Style;
		List<Box> children;
		
		public RowBox(MathElement element, Box parent, RowBox row)
			: base(element, parent, row)
		{
			
			// The row becomes its own n0BAB; RadicalBox casts its n0BAB to RowBox to read Style.
			this.n0BAB = this;
		}
		
		
		public override void Format()
		{
			children = n978A();
			
			int i;
			int cnt = children.Count;
			
			double maxTop = 0;
			double maxBottom = 0;
			double l = 0;
			for(i = 0; i < cnt; i++)
			{
				maxTop = System.Math.Max(maxTop, children[i].n0F22[Side.Top]);
				maxBottom = System.Math.Max(maxBottom, children[i].n0F22[Side.Bottom]);
				l += children[i].n0F22.n35D3(Side.Right);
			}
			
			
			// With no children, every measure stays zero.
			n0F22 = new NodeBase(0, maxBottom, l, maxTop);
			
			double x = 0;
			for(i = 0; i < cnt; i++)
			{
				children[i].n0108[Side.Top] = 0;
				// Example: with widths 3 and 5 and left measures of 0, the children are offset 0
				// and 3.
				children[i].n0108[Side.Right] = x + children[i].n0F22[Side.Left];
				
				x += children[i].n0F22.n35D3(Side.Right);
			}
		}
		
		
		public override void Paint(StateTrackingCanvas canvas, Vector origin)
		{
			Vector pos = origin + this.n0108;
			
			
			foreach(var item in children)
				item.Paint(canvas, pos);
		}
	}
}
