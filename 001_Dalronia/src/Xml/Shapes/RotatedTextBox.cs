/*
 * Draws an embedded content stream as an image inside a VML shape's box, inset by padding and
 * optionally turned for vertical text flow. Init must run first: it stores the shape and reads the
 * padding lengths, first from the shape's style and then from a four-item list attribute that
 * overrides all four. Init also reads this element's own layout-flow style. Paint uses the shape's
 * transform and extent to find the box. It then shrinks page dimensions in the document
 * configuration to that box while the image is resolved and painted, and restores the old size
 * afterwards.
 */
using System;


using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;

using Dalronia.Unicode;

namespace Dalronia.XML.Shapes
{
    using StyleValue = Dalronia.XML.IdentifierValue;
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using DoubleValue = Dalronia.XML.UnitLength;
    using AttributeList = Dalronia.XML.ValueList;
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class RotatedTextBox : DrawingElement
    {

        /// <summary>
        /// Set by Init or the Element property; Paint reads its Transform and Extent, so it must be
        /// set before Paint is called.
        /// </summary>
        private FormulaShape element;
        private System.IO.Stream imageStream;
        private StyleValue layoutFlow;

        /// <summary>
        /// Shared by every instance; each Paint call that gets past the empty-stream check takes
        /// the next value, so the stream sources get distinct names such as "textBox0", "textBox1".
        /// </summary>
        private static int textBoxCounter = 0;
        /// <summary>
        /// The content stream that is drawn inside the text box.
        /// </summary>
        public System.IO.Stream ImageStream
        {
            get { return imageStream; }
            set { imageStream = value; }
        }

        public FormulaShape Element
        {
            get { return element; }
            set { element = value; }
        }

        /// <summary>
        /// Defaults apply when neither the shape's style nor the list attribute supplies a value:
        /// 0.1 em at the sides, 0.05 em at top and bottom.
        /// </summary>
        private DoubleValue paddingLeft = new DoubleValue(0.1, LengthContext.Em);
        private DoubleValue paddingRight = new DoubleValue(0.1, LengthContext.Em);
        private DoubleValue paddingTop = new DoubleValue(0.05, LengthContext.Em);
        private DoubleValue paddingBottom = new DoubleValue(0.05, LengthContext.Em);
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="context"></param>
        /// <param name="source"></param>
        public RotatedTextBox(AttributeKey name, NodeContext context, NodeSource source) : 
                base(name, context, source)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public RotatedTextBox()
        {
        }
        internal void Init(FormulaShape shape)
        {
            element = shape;
            Dalronia.XML.Css.CssStyle style = element.Style;
            // A side is replaced only when the style holds a value, so missing sides keep their
            // defaults.
            if (style.GetValue(VmlSchema.PaddingLeft) != null) {
                paddingLeft = ((DoubleValue)(style.GetValue(VmlSchema.PaddingLeft)));
            }
            if (style.GetValue(VmlSchema.PaddingRight) != null) {
                paddingRight = ((DoubleValue)(style.GetValue(VmlSchema.PaddingRight)));
            }
            if (style.GetValue(VmlSchema.PaddingTop) != null) {
                paddingTop = ((DoubleValue)(style.GetValue(VmlSchema.PaddingTop)));
            }
            if (style.GetValue(VmlSchema.PaddingBottom) != null) {
                paddingBottom = ((DoubleValue)(style.GetValue(VmlSchema.PaddingBottom)));
            }
            if (Style != null) {
                layoutFlow = ((StyleValue)(Style.GetValue(Dalronia.XML.Css.CssProperties.LayoutFlow)));
            }

			System.Collections.ArrayList items;
			// A list attribute with Id 700 overrides the style padding in the order left, right,
			// top, bottom; with fewer than four items the loop stops and the earlier values stand.
			foreach (System.Collections.DictionaryEntry entry in Attributes)
			{
				if (((AttributeKey)entry.Key).Id == 700)
				{
					items = ((AttributeList)entry.Value).Items;
					if (items == null || items.Count < 4)
					{
						break;
					}
					paddingLeft = ((DoubleValue)items[0]);
					paddingRight = ((DoubleValue)items[1]);
					paddingTop = ((DoubleValue)items[2]);
					paddingBottom = ((DoubleValue)items[3]);
				}
			}
        }
        /// <summary>
        /// Draws the content inside the padded bounds of the shape.
        /// </summary>
        /// <param name="writer"></param>
        internal void Paint(ContentWriter writer)
        {
            // With no stream or an empty one, nothing is drawn and the page size is never touched.
            if (imageStream == null || imageStream.Length == 0)
            {
                return;
            }
            // Set temporary page dimensions.
            PageSetup page = writer.Parent.Document.Config.GetChild("page") as PageSetup;
            // Saved so the page can be put back after being resized to the text box below.
            Double oldWidth = page.Width;
            Double oldHeight = page.Height;

			// Get rectangle to which the layouting is done.
			Point2D topLeft = element.Transform.Transform(new Point2D(0, 0));
			// Both corners of the shape's extent are mapped into drawing space through the shape's
			// transform.
			Point2D bottomRight = element.Transform.Transform(new Point2D(element.Extent.GetXLength(), element.Extent.GetYLength()));
            bool vertical = layoutFlow != null && layoutFlow.ToString() == "vertical";

			Rectangle2 bounds = new Rectangle2(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			// Left and Bottom grow and Top and Right shrink by their padding, so the box narrows
			// on every side when Right > Left and Top > Bottom.
			bounds.Left += paddingLeft.GetLength(LengthContext.Fraction, element);
			bounds.Bottom += paddingBottom.GetLength(LengthContext.Fraction, element);
			bounds.Top -= paddingTop.GetLength(LengthContext.Fraction, element);
			bounds.Right -= paddingRight.GetLength(LengthContext.Fraction, element);

			try {
				// For vertical flow, width and height are swapped so content is laid out along the
				// rotated axis; a setter that throws is ignored and leaves that dimension
				// unchanged.
				page.Width = vertical ? bounds.Height : bounds.Width;
			} catch {

			}
			try {
				page.Height = vertical ? bounds.Width : bounds.Height;
			} catch {

			}

			// Get Resource.
			System.IO.Stream stream = imageStream;
			// The stream source is told not to close the stream, which stays owned by the
			// ImageStream property.
			bool closeStream = false;
			string namePrefix = "textBox";
			Dalronia.Core.Source.StreamSource source = new Dalronia.Core.Source.StreamSource(stream, closeStream, null, namePrefix + textBoxCounter++.ToString());
			Image image = writer.Parent.Document.Resources.GetImage(source, writer.Parent.Document);

			if(vertical)
			{
				// The value equals π/2; it is negated when the alternate flow style is
				// "bottom-to-top".
				double angle = 1.5707963267948966;
				StyleValue flowDirection = null;
				if (Style != null) {
					flowDirection = (StyleValue)Style.GetValue(Dalronia.XML.Css.CssProperties.MsoLayoutFlowAlt);
				}
				if (flowDirection != null && flowDirection.String == "bottom-to-top")
				{
					angle *= -1;
				}
				AffineMatrix rotation = AffineMatrix.CreateRotation(angle, 0, 0);
				writer.SaveState();
				writer.ConcatMatrix(rotation);
				// Bounds go through the inverse rotation, so that after the writer applies the
				// rotation the image lands back on the padded box.
				bounds = rotation.Clone().Invert().Transform(bounds);
				image[0].Paint(writer.Parent, bounds, writer, null);
				writer.RestoreState();
			}
			else
			{
				// SaveState and RestoreState keep drawing-state changes made while painting from
				// reaching later drawing.
				writer.SaveState();
				image[0].Paint(writer.Parent, bounds, writer, null);
				writer.RestoreState();
			}
			// Restores the page dimensions saved before resizing.
			page.Height = oldHeight;
			page.Width = oldWidth;
		}


    }
}
