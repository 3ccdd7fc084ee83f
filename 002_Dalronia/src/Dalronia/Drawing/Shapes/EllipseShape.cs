/*
 * Builds an ellipse path, a text rectangle inset from it, and its bounds from point attributes on
 * the element. BuildPath reads origin and size, falling back first to frame attributes and then to
 * defaults. It keeps them in fields that UpdateBounds later resolves to numbers, so BuildPath has
 * to run first or origin is still null.
 */
using System.Security;

using Dalronia.Charting2;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Xml.Attributes;

using Dalronia.Charting.Attributes;
using Dalronia.Drawing.Shapes;
using Dalronia.Xml.Attributes.Functions;

namespace Dalronia.Drawing.Shapes
{
	internal class EllipseShape : ShapeBase
	{
		/// <summary>
		/// Treated as the top-left corner of the ellipse's box, not its center; size holds the full
		/// box width and height.
		/// </summary>
		Dalronia.Charting.Attributes.PointAttribute origin;
		Dalronia.Charting.Attributes.PointAttribute size;

		public EllipseShape(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
			: base(definition, node, tree)
		{
		}
		
		public static ElementBase Create(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
		{
			return new EllipseShape(definition, node, tree);
		}

		internal static EllipseShape CreateInstance(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node,
			Dalronia.Xml.XmlTree tree,
			string name, bool flag)
		{
			return new EllipseShape(definition, node, tree);
		}

        protected override void BuildPath(Dalronia.Charting2.ShapeRenderer renderer)
		{
			ClipPath<ExpressionAttribute> a = new ClipPath<ExpressionAttribute>();

			origin = Attributes.Get(Dalronia.Xml.AttributeName.EllipseCenter) as Dalronia.Charting.Attributes.PointAttribute;
			// Without EllipseCenter, the frame X and Y attributes are used, each defaulting to 0.
			if (origin == null)
			{
                origin = new PointAttribute(
                    this.Attributes.Get((Dalronia.Xml.AttributeName)renderer.FrameAttributes.X) as ExpressionAttribute ?? new NumberAttribute(0),
                    this.Attributes.Get((Dalronia.Xml.AttributeName)renderer.FrameAttributes.Y) as ExpressionAttribute ?? new NumberAttribute(0));
			}

			size = Attributes.Get(Dalronia.Xml.AttributeName.EllipseAxis) as Dalronia.Charting.Attributes.PointAttribute;
			// Without EllipseAxis, the frame Width and Height attributes are used, each defaulting
			// to 100 in scale units.
			if (size == null)
			{
                size = new PointAttribute(
                    this.Attributes.Get((Dalronia.Xml.AttributeName)renderer.FrameAttributes.Width) as ExpressionAttribute ?? new NumberAttribute(100, AttributeKind.Scale),
                    this.Attributes.Get((Dalronia.Xml.AttributeName)renderer.FrameAttributes.Height) as ExpressionAttribute ?? new NumberAttribute(100, AttributeKind.Scale));
			}

			// The center is origin plus half the size and the radii are half the size, so origin
			// (10, 20) and size (100, 50) give center (60, 45) and radii 50 and 25.
			a.AddEllipse(
				origin.X + 0.5 * size.X,
				origin.Y + 0.5 * size.Y,
				0.5 * size.X,
				0.5 * size.Y);

			PathData = new ListAttribute(new VmlPathAttribute(a, PaintMode.StrokeAndFill));

			// Horizontal inset of the text rectangle as a fraction of the width. With width 100,
			// the text spans origin.X + 14.5 to origin.X + 85.5 and covers the full height.
			double t = 0.145;

			TextRectangle = new ListAttribute(
				origin.X + t * size.X,
				origin.Y + 0 * size.Y,
				origin.X + (1 - t) * size.X,
				origin.Y + (1) * size.Y
				);
		}

        protected override void UpdateBounds(Dalronia.Charting2.ShapeRenderer renderer)
		{
            // Each coordinate is resolved as a Scale length along ViewportBase.Dimension.R, and
            // the box runs from origin to origin plus size.
            double xMin = origin.X.GetLength(AttributeKind.Scale, renderer, ViewportBase.Dimension.R);

			double yMin = origin.Y.GetLength(AttributeKind.Scale, renderer, ViewportBase.Dimension.R);

			double xMax = xMin + size.X.GetLength(AttributeKind.Scale, renderer, ViewportBase.Dimension.R);

			double yMax = yMin + size.Y.GetLength(AttributeKind.Scale, renderer, ViewportBase.Dimension.R);

			BoundingBox bounds = new BoundingBox(
				xMin, yMin, xMax, yMax);

			renderer.SetBounds(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}
	}
}
