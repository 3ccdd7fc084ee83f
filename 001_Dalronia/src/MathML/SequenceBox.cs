/*
 * Lays out its children in a row, summing widths into End and taking the largest Descent and
 * Ascent. It uses zero extents when empty and takes the first child's font. AlignedRowBox descends
 * through these boxes when picking its stretch reference.
 */
using System;

namespace Dalronia.MathML {
	internal class SequenceBox : LayoutBox {
		public SequenceBox(LayoutBox parent, MStyleElement element) : base(parent, element) {
		}
		protected override void Format(Dalronia.Drawing.FontProvider fonts){
			MStyleElement element = (MStyleElement) Node;
			Descent = Ascent = double.NegativeInfinity;
			LayoutBox child;
			if (element.Contents.Count > 0) {
				foreach(MathElement item in element.Contents) {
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
			if (children.Count > 0) Font = children[0].Font;
		}

	}
}
