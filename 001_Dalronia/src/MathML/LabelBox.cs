/*
 * Sizes a text leaf without measuring its characters. It always requests the node's font at size
 * 49, then resolves the element's Width, Height and Depth into End, Descent and Ascent, using the
 * node's scale and scaled x-height. The Text property only stores a string.
 */
namespace Dalronia.MathML {
	internal class LabelBox : LayoutBox {
		protected string text;
		protected double emSize;


		public LabelBox(LayoutBox parent, TextNode element) : base(parent, element) {
		}
		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			TextNode element = (TextNode) Node;

			FontDescriptor descriptor = new FontDescriptor(Node.Variant, Node.Direction,
				Node.FontStyle, Node.FontFamily, Node.Context.Config);
			bool exact = true;
			Font =  fonts.GetFont(descriptor, 49, false, ref exact);
			emSize               = FontDescriptor.ComputeScale(Node);
			double xHeight       = Font.Metrics.GetXHeight();
			double exHeight      = xHeight * emSize;
			End 				 = element.Width.ToDouble(emSize,exHeight,0);
			Descent              = element.Height.ToDouble(emSize,exHeight,0);
			Ascent               = element.Depth.ToDouble(emSize,exHeight,0);
		}

		public string Text {
			get { return text; }
			set { text = value; }
		}
	}
}
