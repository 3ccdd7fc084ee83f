using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Attributes;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Layout;

namespace Dalronia.Drawing.Layout3
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	/// <summary>
	/// Clip shape given by two corner points, StartPoint and EndPoint. LoadView stores the corner
	/// and size in fields that DefineGeometry reads later, so LoadView must run first.
	/// </summary>
	internal class RectangleLayout : ShapeBase
	{
		#region variables
		private double x1 = 0;
		private double y1 = 0;
		private double w = 0;
		private double h = 0;
		#endregion

		#region constructor
		/// <summary>
		/// Constructor from qualified name, parent node and line info.
		/// </summary>
		/// <param name="qualifiedName">Qualified name.</param>
		/// <param name="parentNode">Parent node.</param>
		/// <param name="lineInfo">Line info.</param>
		public RectangleLayout(QualifiedName qualifiedName, IXmlNode parentNode, XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
		{
		}
		#endregion

		#region static methods
		/// <summary>
		/// Create new object Element.
		/// </summary>
		/// <param name="qualifiedName">Qualified name.</param>
		/// <param name="parentNode">Parent node.</param>
		/// <param name="lineInfo">Line info.</param>
		/// <returns>New object Element.</returns>
		public static Dalronia.Components.ElementNode Create(QualifiedName qualifiedName, IXmlNode parentNode, XmlTree lineInfo)
		{
			return new RectangleLayout(qualifiedName, parentNode, lineInfo);
		}
		#endregion

		#region methods
		/// <summary>
		/// Calculate points position.
		/// </summary>
		protected override void LoadView(SvgRenderer context)
		{
			ClipPath<LengthAttribute> path = new ClipPath<LengthAttribute>();

			LengthPair locationAttribute = this.Attributes.Get(context.AttributeNames.StartPoint) as LengthPair;
			LengthPair sizeAttribute = this.Attributes.Get(context.AttributeNames.EndPoint) as LengthPair;

			// If either corner is missing, the view box supplies the position and size. A corner
			// that is present is passed to GetLength alongside the view box value, and the view
			// box offset is added to the position.
			if (locationAttribute == null || sizeAttribute == null)
			{
				x1 = context.GetLength(context.ViewBox.Left, locationAttribute != null ? locationAttribute.GetXLength(context) : 0d) + context.GetLength(context.ViewBox.MarginLeft, 0d);
				y1 = context.GetLength(context.ViewBox.Top, locationAttribute != null ? locationAttribute.GetYLength(context) : 0d) + context.GetLength(context.ViewBox.MarginTop, 0d);
				w = context.GetLength(context.ViewBox.Width, sizeAttribute != null ? sizeAttribute.GetWidth(context) - x1 : 0d);
				h = context.GetLength(context.ViewBox.Height, sizeAttribute != null ? sizeAttribute.GetHeight(context) - y1 : 0d);
			}
			else
			{
				// Width and height are the end corner minus the start corner. For example, start
				// (10,20) and end (110,70) give w = 100 and h = 50. An end corner left of or above
				// the start gives negative values.
				x1 = locationAttribute.GetXLength(context);
				y1 = locationAttribute.GetYLength(context);
				w = sizeAttribute.GetXLength(context) - x1;
				h = sizeAttribute.GetYLength(context) - y1;
			}

			path.SetOrigin(new NumberAttribute(x1, AttributeKind.Absolute2), new NumberAttribute(y1, AttributeKind.Absolute2));
			path.LineTo(new NumberAttribute(x1 + w, AttributeKind.Absolute2), new NumberAttribute(y1 + h, AttributeKind.Absolute2));

			this.overflow = new Dalronia.Xml.Attributes.ListAttribute(new PathDataAttribute(path, PenStyle.Default2));
		}

		/// <summary>
		/// Calculate rectangle of this element.
		/// </summary>
		protected override void DefineGeometry(SvgRenderer context)
		{
			// These fields are only valid after LoadView has run for this element.
			BoundingBox path = new BoundingBox(x1, y1, x1+w, y1+h);
			context.SetViewport(path.Left, path.Bottom, path.Width, path.Height);
		}
		#endregion
	}
}
