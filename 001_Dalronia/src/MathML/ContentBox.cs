/*
 * Measures its children like a plain row, then replaces its own geometry with the element's
 * LeftSpace, Width, Height and Depth lengths. These are resolved against the measured row and the
 * font's x-height.
 */
using System;

namespace Dalronia.MathML {
	internal class ContentBox : LayoutBox {
		public ContentBox(LayoutBox parent, RowNode element) : base(parent, element) {
		}
		protected override void Format(Dalronia.Drawing.FontProvider fonts) {
			RowNode element = (RowNode) Node;
			Descent = Ascent = double.NegativeInfinity;
			LayoutBox child;

			if (element.Contents.Count > 0) {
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

			// The measured start, width and extents are captured before they are overwritten, so
			// each length below can be resolved relative to the content.
			double StandardWidth = this.Start;
			double ContainerWidth = this.Width;
			double ContainerBelow = Descent;
			double ContainerAbove = Ascent;

			FontDescriptor descriptor;
			bool exact;
			// Without a child font, a font is requested from the node's own descriptor at size 49.
			if (children.Count == 0 || children[0].Font == null) {
				descriptor = new FontDescriptor(Node.Variant, Node.Direction,
					Node.FontStyle, Node.FontFamily, Node.Context.Config);
				exact = true;
				this.Font = fonts.GetFont(descriptor, 49, false, ref exact);
			}
			else {
				this.Font = children[0].Font;
			}

			double LineHeight	 = FontDescriptor.ComputeScale(Node);
			double xHeight       = Font.Metrics.GetXHeight();
			double exHeight      = xHeight * LineHeight;

			double offset        = element.LeftSpace.ToDouble(LineHeight, exHeight, StandardWidth, ContainerWidth, ContainerBelow, ContainerAbove);
			// The left offset moves both Start and X, and End is then set directly from the
			// resolved Width.
			Start               += offset;
			X                   += offset;
			End                  = element.Width.ToDouble(LineHeight, exHeight, StandardWidth, ContainerWidth, ContainerBelow, ContainerAbove);
			// A negative resolved width over content with positive width collapses the box to zero
			// width. Afterwards Height feeds Descent and Depth feeds Ascent.
			if (ContainerWidth > 0 && Width < 0) Start = End = 0;

			Descent              = element.Height.ToDouble(LineHeight, exHeight, StandardWidth, ContainerWidth, ContainerBelow, ContainerAbove);
			Ascent               = element.Depth.ToDouble(LineHeight, exHeight, StandardWidth, ContainerWidth, ContainerBelow, ContainerAbove);
		}

	}
}
