/*
 * Turns four point attributes into a single cubic curve and reports the area it covers. Measure
 * reads the points, falling back to built-in defaults, and stores them in fields. It builds the
 * path and puts it in AttributeHeader. Arrange then reads those same fields to size the viewport,
 * so Measure must run first.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Attributes;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;

namespace Dalronia.Drawing.Layout3
{
	internal class PathLayout : LayoutBase
	{
		#region variables
		/// <summary>
		/// Set by Measure and read by Arrange; these stay null until Measure has run.
		/// </summary>
		private LengthPair startPoint;
		private LengthPair endPoint;
		private LengthPair controlPoint1;
		private LengthPair controlPoint2;
		#endregion

		#region constructor
		/// <summary>
		/// Constructor from qualified name, parent node and line info.
		/// </summary>
		/// <param name="qualifiedName">Qualified name.</param>
		/// <param name="parentNode">Parent node.</param>
		/// <param name="lineInfo">Line info.</param>
		public PathLayout(QualifiedName qualifiedName, IXmlNode parentNode, XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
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
		public static LayoutResult Create(QualifiedName qualifiedName, IXmlNode parentNode, XmlTree lineInfo)
		{
			return new PathLayout(qualifiedName, parentNode, lineInfo);
		}
		#endregion

		#region methods
		/// <summary>
		/// Calculate points position.
		/// </summary>
		protected override void Measure(LayoutContext context)
		{
			ClipPath<CoordinateAttribute> path = new ClipPath<CoordinateAttribute>();

			// A missing attribute, or one that is not a LengthPair, takes a default. With none
			// set, the curve runs from (0,0) through controls (10,10) and (20,0) to (30,20).
			startPoint = this.Attributes.Get(context.AttributeNames.StartPoint) as LengthPair ?? new LengthPair(new LengthValue(0d), new LengthValue(0d));
			controlPoint1 = this.Attributes.Get(context.AttributeNames.ControlPoint1) as LengthPair ?? new LengthPair(new LengthValue(10d), new LengthValue(10d));
			controlPoint2 = this.Attributes.Get(context.AttributeNames.ControlPoint2) as LengthPair ?? new LengthPair(new LengthValue(20d), new LengthValue(0d));
			endPoint = this.Attributes.Get(context.AttributeNames.EndPoint) as LengthPair ?? new LengthPair(new LengthValue(30d), new LengthValue(20d));

			path.MoveTo(startPoint.X, startPoint.Y);
			// One curve segment from the start point to the end point, pulled toward the two
			// control points.
			path.CurveTo(controlPoint1.X, controlPoint1.Y, controlPoint2.X, controlPoint2.Y, endPoint.X, endPoint.Y);

			// Each Measure call replaces AttributeHeader with a list holding just this one path.
			this.AttributeHeader = new GeometryListAttribute(new GeometryAttribute[] { new PathDataAttribute(path, PenStyle.Default2) });
		}

		/// <summary>
		/// Calculate rectangle of this element.
		/// </summary>
		protected override void Arrange(LayoutContext context)
		{
			// The box covers all four points, so it encloses the curve, which stays inside its
			// control points' hull. With the defaults, x spans 0 to 30 and y spans 0 to 20, giving
			// width 30 and height 20.
			Rectangle2 bounds = Rectangle2.CreateEmpty();
			bounds.Include(new Point2(startPoint.GetXLength(context), startPoint.GetYLength(context)));
			bounds.Include(new Point2(controlPoint1.GetXLength(context), controlPoint1.GetYLength(context)));
			bounds.Include(new Point2(controlPoint2.GetXLength(context), controlPoint2.GetYLength(context)));
			bounds.Include(new Point2(endPoint.GetXLength(context), endPoint.GetYLength(context)));
			context.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}
		#endregion
	}
}
