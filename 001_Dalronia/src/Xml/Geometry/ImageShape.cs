/*
 * Paints an image from a stream into its host shape's box. Init links the host ShapeContext.
 * DrawImage then loads the stream as a document image resource, crops the image box by the crop
 * attributes, maps the cropped region onto the host's transformed box, and paints it inside a
 * saved graphics state.
 */
using System.IO;

using Dalronia.n0001;
using Dalronia.n0001.Source;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;

namespace Dalronia.XML.Geometry
{
	internal class ImageShape : StyleNode
	{
		private ShapeContext hostelement;
		private Stream s_stream;
		/// <summary>
		/// The counter is shared by all instances, so every loaded image gets a distinct resource
		/// name.
		/// </summary>
		private static int imageCounter;
		public Stream ImageStream
		{
			get {return s_stream;}
			set {s_stream=value;}
		}
		public ImageShape(AttributeName name, ParseContext nameSpace, PropertyParser node): base(name, nameSpace, node)
		{
			
		}
		public ImageShape(): base()
		{
		}
		public ShapeContext Owner
		{
			get {return hostelement;}
			set {hostelement=value;}
		}
		internal void Init(ShapeContext svgbase)
		{	
			this.hostelement=svgbase;
		}
		internal void DrawImage(PathBuilder builder)
		{
			// A missing or empty stream draws nothing.
			if (null==s_stream) return;
			if (0==s_stream.Length) return;
			ImageSource aresourceprovider=new ImageSource(s_stream,false,null,"imageData"+(imageCounter++));
			Image aimage=builder.Parent.Document.Resources.LoadImage(aresourceprovider, builder.Parent.Document);
			hostelement.ShapeGeom.GetLength(LengthUnit.Vertical,hostelement);
			Bounds targetbox=new Bounds(hostelement.Offset.GetX(),hostelement.Offset.GetY(),hostelement.Dimensions.GetX()+hostelement.Offset.GetX(),hostelement.Dimensions.GetY()+hostelement.Offset.GetY());
			double afloat   =0D;
			double afloat1  =0D;
			double afloat3  =0D;
			double afloat2  =0D;
			targetbox=hostelement.Matrix.Transform(targetbox);
			Bounds imagebox=new Bounds(aimage[0].Box);
			// Crop values are scaled by half the image size over 32768. For example, an image 200
			// high with CropTop 16384 loses 50 from the top.
			double heightScale = imagebox.Height/32768D/2D;
			double widthScale  = imagebox.Width/32768D/2D;
			
			if (this.Attributes[PropertyIds.CropBottom]!=null)            
				afloat  = ((LengthValue)(this.Attributes[PropertyIds.CropBottom])).GetLength(LengthUnit.Vertical,hostelement);
			if (this.Attributes[PropertyIds.CropTop]!=null)
				afloat1 = ((LengthValue)(this.Attributes[PropertyIds.CropTop])).GetLength(LengthUnit.Vertical,hostelement);
			if (this.Attributes[PropertyIds.CropRight]!=null)
				afloat3 = ((LengthValue)(this.Attributes[PropertyIds.CropRight])).GetLength(LengthUnit.Vertical,hostelement);
			if (this.Attributes[PropertyIds.CropLeft]!=null)
				afloat2 = ((LengthValue)(this.Attributes[PropertyIds.CropLeft])).GetLength(LengthUnit.Vertical,hostelement);	
			afloat  *= heightScale;
			afloat1 *= heightScale;
			afloat2 *= widthScale;
			afloat3 *= widthScale;
			// Cropping shrinks the source box from each side, so FromBounds stretches only the
			// kept region over the target box.
			imagebox.Left   += afloat2;
			imagebox.Bottom += afloat;
			imagebox.Right  -= afloat3;
			imagebox.Top    -= afloat1;
			AffineMatrix acm=AffineMatrix.FromBounds(imagebox,targetbox);
			builder.SaveGraphicsState();
			aimage[0].Paint(builder.Parent,acm.Transform(new Bounds(aimage[0].Box)),builder,null);
			builder.RestoreGraphicsState();
			// The stream is closed after painting, so each stream assigned to ImageStream serves
			// one draw.
			s_stream.Close();
		}
	}
}
