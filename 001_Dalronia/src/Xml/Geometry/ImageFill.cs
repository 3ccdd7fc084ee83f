/*
 * Paints an image stream into a shape's box, inset by four margins. Init must run first: it stores
 * the host shape and sets the margins. Each margin starts from a default, can be replaced by the
 * host's style, and is then replaced by attribute 700 when that attribute holds four lengths. Init
 * also reads the orientation from this node's own style. Paint2 briefly sets the "page" document
 * model to the shape's transformed size, paints the image, then puts the page's width and height
 * back.
 */
using System;
using System.IO;
using Dalronia.Unicode;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.XML.Styles;

namespace Dalronia.XML.Geometry
{
	internal class ImageFill : StyleNode
	{
		private ShapeContext host;
		private Stream imageStream;
		private StyleString orientation;
		/// <summary>
		/// Shared by all instances and incremented on every paint, so the image sources are named
		/// "textBox0", "textBox1", and so on.
		/// </summary>
		private static int imageCounter;

		public Stream ImageStream { get { return imageStream; } set { imageStream = value;} }

		public ShapeContext Host { get { return host; } set { host = value; } }
		
		/// <summary>
		/// These defaults stay in place unless the host style or attribute 700 supplies a value.
		/// </summary>
		LengthValue marginLeft = new LengthValue(0.1, LengthUnit.n25FD);
		LengthValue marginRight = new LengthValue(0.1, LengthUnit.n25FD);
		LengthValue marginTop = new LengthValue(0.05, LengthUnit.n25FD);
		LengthValue marginBottom = new LengthValue(0.05, LengthUnit.n25FD);

		public ImageFill(AttributeName name, ParseContext namespaceURI, PropertyParser localName) : base(name, namespaceURI, localName)
		{
		}
		public ImageFill()
		{
		}
		internal void Init(ShapeContext shape)
		{
			host = shape;

            StyleSheet styles = host.Style;
			// A margin is replaced only when its host-style property is present, so a missing
			// property keeps its default.
			if (styles.GetValue(PropertyIds.n335C) != null)
				marginLeft = (LengthValue)styles.GetValue(PropertyIds.n335C);
			if (styles.GetValue(PropertyIds.n335D) != null)
				marginRight = (LengthValue)styles.GetValue(PropertyIds.n335D);
			if (styles.GetValue(PropertyIds.n335E) != null)
				marginTop = (LengthValue)styles.GetValue(PropertyIds.n335E);
			if (styles.GetValue(PropertyIds.n335F) != null)
				marginBottom = (LengthValue)styles.GetValue(PropertyIds.n335F);
			// If this node has no style, orientation stays null, and Paint2 then paints
			// horizontally.
			if (Style != null)
				orientation = (StyleString)Style.GetValue(n3362.n3360);
			System.Collections.ArrayList list;
			foreach (System.Collections.DictionaryEntry entry in Attributes)
			{
				// Attribute 700 sets the margins in the order left, right, top, bottom. If its
				// list is null or has fewer than four items, the loop stops and the margins keep
				// their current values.
				if (((AttributeName)entry.Key).n0BA5 == 700)
				{
                    list = ((ListValue)entry.Value).Items;
					if (list == null || list.Count < 4)
						break;
					marginLeft = (LengthValue)list[0];
					marginRight = (LengthValue)list[1];
					marginTop = (LengthValue)list[2];
					marginBottom = (LengthValue)list[3];
				}
			}
		}

		internal void Paint2(PathBuilder builder)
		{
			#region Check state
			// A null or empty stream returns here, before the page size is changed.
			if (imageStream == null || imageStream.Length == 0)
				return;
			#endregion
			
			// Setup size
			DocumentModel page = builder.Parent.Document.n0007.n0027("page") as DocumentModel;
			// The original page size is saved so it can be restored at the end.
			double x = page.Width;
			double y = page.Height;
			// The shape's two corners are mapped through host.n0112, and the absolute differences
			// give its size. For example, corners (10,20) and (110,70) give w=100 and h=50.
			n0001.Point2D a = host.n0112.Transform(new n0001.Point2D(0.0, 0.0));
			n0001.Point2D b = host.n0112.Transform(new n0001.Point2D(host.n31B3.n2E75()
				, host.n31B3.n2E76()));
			double w = Math.Abs(a.X - b.X);
			double h = Math.Abs(a.Y - b.Y);
			bool f = orientation != null && orientation.ToString() == "vertical";
			// If a setter throws, the error is ignored and that dimension keeps its earlier value.
			try
			{
				page.Width = f? h:w;
			}
			catch
			{
			}
			try
			{
				page.Height = f? w:h;
			}
			catch
			{
			}
			
			// Paint image
			Stream stream = imageStream;
			Dalronia.n0001.Source.ImageSource source = new Dalronia.n0001.Source.ImageSource(stream, false, null, "textBox" + imageCounter++);
            Image images = builder.Parent.Document.Resources.n0516(source, builder.Parent.Document);
			// For vertical text the builder is rotated by -π/2. The margins are passed as top,
			// left, bottom, right, and the rectangle is mapped through the inverse rotation.
			if (f)
			{
				AffineMatrix matrix = AffineMatrix.n0C81(-Math.PI/2, 0.0, 0.0);
				builder.n01DC();
				builder.n0168(matrix);
				n0001.Bounds rect = matrix.Clone().Invert().Transform(new n0001.Bounds(
					marginTop.GetLength(LengthUnit.n1C56, host), marginLeft.GetLength(LengthUnit.n1C56, host)
					, w - marginBottom.GetLength(LengthUnit.n1C56, host)
					, h - marginRight.GetLength(LengthUnit.n1C56, host)));
				images[0].Paint(builder.Parent, rect, builder, null);
				builder.n0166();
			}
			else
			{
				// Horizontal case: the rectangle starts at the left and top margins, and its last
				// two arguments are w and h minus the right and bottom margins. With w=100 and
				// margins of 5, the x values are 5 and 95.
				images[0].Paint(builder.Parent, new n0001.Bounds(marginLeft.GetLength(LengthUnit.n1C56, host), marginTop.GetLength(LengthUnit.n1C56, host), w - marginRight.GetLength(LengthUnit.n1C56, host), h - marginBottom.GetLength(LengthUnit.n1C56, host)), builder, null);
			}
			
			
			// Unlike the earlier setters, these restoring assignments are not wrapped in try
			// blocks.
			page.Height = y;
			page.Width = x;
		}
    }
}
