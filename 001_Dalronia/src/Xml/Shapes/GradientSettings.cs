/*
 * Paints an image stream into the area of a context shape, trimmed by crop attributes. The shape
 * given through Init or Context supplies offset, extent and transform and must be set before
 * PaintImage runs. PaintImage registers the stream as a document image and maps the cropped source
 * onto the target with an affine matrix. It then paints the whole image inside a saved writer
 * state and closes the stream.
 */
using static Dalronia.Core.Source;
using Dalronia.Drawing.Document;
using System.IO;
using Dalronia.Drawing;

namespace Dalronia.XML.Shapes
{
	internal class GradientSettings : DrawingElement
	{
		/// <summary>
		/// Shared by all instances and incremented on each paint, so every stream source gets its
		/// own name, such as imageData0 and then imageData1.
		/// </summary>
		static int imageCounter;
		FormulaShape context;

        private Stream imageData;
        public Stream ImageData
        {
            get
            {
                return this.imageData;
            }
            set
            {
                this.imageData = value;
            }
        }

        #region .ctor
		public GradientSettings(QualifiedName name, IXmlNode node, ElementInfo info) :
			base(name, node, info)
		{}

		public GradientSettings()
		{}

		public FormulaShape Context
		{
			get
			{
				return (this.context);
			}
			set
			{
				this.context = value;
			}
		}
        #endregion

        internal void Init(FormulaShape shape)
        {
            this.context = shape;
        }

        #region PaintImage

        internal void PaintImage(ContentWriter writer)
        {
            // With no stream or an empty one, nothing is drawn and the counter is not advanced.
            if (this.imageData == null || this.imageData.Length == 0) return;

            StreamSource imageOrigin = new StreamSource(this.imageData, false, null, "imageData" + imageCounter++);
            Image image = writer.Parent.Document.Resources.GetImage(imageOrigin, writer.Parent.Document);

            context.TopValue.GetLength(LengthUnit.Pica, this.context);
            Dalronia.Core.Rectangle2 targetRect = 
                new Dalronia.Core.Rectangle2(this.context.Offset.GetXLength(), 
                 this.context.Offset.GetYLength(),
                    this.context.Extent.GetXLength() + context.Offset.GetXLength(), 
                    this.context.Extent.GetYLength() + context.Offset.GetYLength());
            double t = 0;
            double r = 0;
            double b = 0;
            double l = 0;
            // The target spans from Offset to Offset plus Extent and is then mapped through the
            // shape's transform.
            targetRect = this.context.Transform.Transform(targetRect);

            Dalronia.Core.Rectangle2 sourceRect = new Dalronia.Core.Rectangle2(image[0].Bounds);

            // Each crop length is scaled by half the source size over 32768; for a source 200
            // high, a crop of 10 becomes 10 * 200 / 32768 / 2, about 0.03.
            double scaleY = sourceRect.Height / 32768.0d / 2;
            double scaleX = sourceRect.Width / 32768.0d / 2;

            if (this.Attributes[VmlSchema.CropBottom] != null)
            {
                t = ((UnitLength)this.Attributes[VmlSchema.CropBottom]).GetLength(LengthUnit.Pica, this.context);
            }
            if (this.Attributes[VmlSchema.CropTop] != null)
            {
                r = ((UnitLength)this.Attributes[VmlSchema.CropTop]).GetLength(LengthUnit.Pica, this.context);
            }
            if (this.Attributes[VmlSchema.CropRight] != null)
            {
                b = ((UnitLength)this.Attributes[VmlSchema.CropRight]).GetLength(LengthUnit.Pica, this.context);
            }
            if (this.Attributes[VmlSchema.CropLeft] != null)
            {
                l = ((UnitLength)this.Attributes[VmlSchema.CropLeft]).GetLength(LengthUnit.Pica, this.context);
            }


            t *= scaleY;
            r *= scaleY;
            l *= scaleX;
            b *= scaleX;


            // Left and bottom move inward by adding, and right and top by subtracting.
            sourceRect.Left += l ;
            sourceRect.Bottom += t;
            sourceRect.Right -= b;
            sourceRect.Top -= r;

            // Applied below to the full image bounds, this matrix makes the kept part fill the
            // target, and the cropped margins fall outside it.
            Dalronia.Drawing.AffineMatrix matrix = AffineMatrix.FromRectangles(sourceRect, targetRect);

            writer.SaveState();
            image[0].Paint(writer.Parent, matrix.Transform(new Dalronia.Core.Rectangle2(image[0].Bounds)), writer, null);
            writer.RestoreState();

            // The stream is closed but not cleared, so another paint needs a new stream assigned
            // to ImageData.
            this.imageData.Close();
        }

		#endregion


	}
}
