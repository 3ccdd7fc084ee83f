/*
 * Places children left to right, summing their widths into End and taking the largest child
 * Descent and Ascent; an empty container gets zero extents. Paint is overridden with an empty body
 * that does not call base.Paint.
 */
using System;

namespace Dalronia.MathML {
	internal class ContainerBox : LayoutBox {
		public ContainerBox(LayoutBox parent, ContainerNode element) : base(parent, element) {
		}
		protected override void Format(Dalronia.Drawing.FontProvider fonts) {
			ContainerNode element = (ContainerNode) Node;
			Descent = Ascent = double.NegativeInfinity;
			LayoutBox child;
			if (element.Contents.Count > 0)
			{
				foreach (MathElement item in element.Contents) {
					child = CreateChild(item, fonts);
					if (child != null) {
						this.End += child.Width;
						Descent = Math.Max(Descent, child.Descent);
						Ascent = Math.Max(Ascent, child.Ascent); 
					} 
				}
			}
			else {
				Descent = Ascent = 0;
			} 
			if (children.Count > 0) this.Font = children[0].Font; 
		}

		public override void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double originY) {
		}


	}
}
