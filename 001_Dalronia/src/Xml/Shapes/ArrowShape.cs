/*
 * Builds a straight line path between two points, with an optional filled arrow head at the `to`
 * end, for a shape inside a group. Init must run first so that the From and To attributes replace
 * the default points. Arrange sizes the layout area from the two points. OnRendering maps both
 * points back through the inverse of the bounds matrix and writes them as path segments, appending
 * the head triangle when EndArrowType is 3.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using Dalronia.Core;
using Dalronia.Drawing;
using Point = Dalronia.Core.Point;

namespace Dalronia.XML.Shapes
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	/// <summary>
	/// ArrowShape is used to draw line and arrow shapes.
	/// </summary>
	internal class ArrowShape : GeometryShape
	{
		#region Variables
		/// <summary>
		/// Default points are used when Init finds no From or To attribute, giving a line from
		/// (0,0) to (10,10).
		/// </summary>
		private CoordinatePair from = new CoordinatePair(new NumberLength(0), new NumberLength(0));
		private CoordinatePair to = new CoordinatePair(new NumberLength(10), new NumberLength(10));
		#endregion

		#region Constructors
		public ArrowShape(QualifiedName name, IXmlNode node, ElementInfo info)
			: base(name, node, info)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each coordinate becomes its own PathSegment2: the X segment carries the command, and the
		/// Y segment after it carries None.
		/// </summary>
		public override void OnRendering()
		{
			ArrayList objects = new ArrayList();

			double x1 = ToLength(from.X);
			// Both endpoints are shifted by twice the parent group's Y offset; for example, an
			// offset Y of 5 and a from.Y of 20 give 10.
			double y1 = ToLength(from.Y) - 2 * ParentGroup.Offset.GetYLength();
			double x2 = ToLength(to.X);
			double y2 = ToLength(to.Y) - 2 * ParentGroup.Offset.GetYLength();

			AffineMatrix matrix;
			// Only the shape's own bounds matrix is used when the parent group has no DefaultValue
			// attribute or its token type is 3; otherwise the parent group's transform is
			// multiplied with it.
			if (ParentGroup.Attributes[VmlSchema.DefaultValue] == null ||
				((Token)ParentGroup.Attributes[VmlSchema.DefaultValue]).Type == 3)
				matrix = ComputeBounds();
			else
				matrix = ParentGroup.Transform.Clone().Multiply(ComputeBounds());

			// Inverting the matrix carries the points from its target space back into its source
			// space before they are written.
			matrix.Invert().Transform(ref x1, ref y1);
			matrix.Invert().Transform(ref x2, ref y2);

			CoordinatePair start, end;
			end = new CoordinatePair(new NumberLength(x2), new NumberLength(y2));
			start = new CoordinatePair(new NumberLength(x1), new NumberLength(y1));

			objects.Add(new PathSegment2(start.X, PathCommand.MoveTo));
			objects.Add(new PathSegment2(start.Y, PathCommand.None));
			objects.Add(new PathSegment2(end.X, PathCommand.LineTo));
			objects.Add(new PathSegment2(end.Y, PathCommand.None));
			objects.Add(new PathSegment2(null, PathCommand.End));
			// Type 2 skips the head; inside AddArrowHeads only type 3 draws anything, so other
			// values add nothing.
			if (Glow.EndArrowType != 2)
				AddArrowHeads(objects);
			// The Path object is created once and reused; only its PathData is replaced on each
			// render.
			if (Path == null)
				Path = new PathShape();
			Path.PathData = new PathData2(objects);
		}

		internal override void Init()
		{
			base.Init();

			if (Attributes.Contains(VmlSchema.From))
				from = (CoordinatePair)Attributes[VmlSchema.From];
			if (Attributes.Contains(VmlSchema.To))
				to = (CoordinatePair)Attributes[VmlSchema.To];
		}

		private void AddArrowHeads(ArrayList segments)
		{
			int arrowType = Glow.EndArrowType;
			switch (arrowType)
			{
				case 3:
					AddArrowHead(segments);
					break;
			}
		}

		/// <summary>
		/// The tip is a (the to point) and b starts at the from point. AC is the unit vector from
		/// the tip toward the start. The base centre is headLength along it, and c and d lie
		/// headWidth to each side. Example: a=(0,0), b=(10,0) gives AB=10, AC=(1,0), base (4.32,0),
		/// c=(4.32,1.8), d=(4.32,-1.8).
		/// </summary>
		private void AddArrowHead(ArrayList segments)
		{
			Point a = new Point(to.GetXLength(), to.GetYLength() - 2 * ParentGroup.Offset.GetYLength());
			Point b = new Point(from.GetXLength(), from.GetYLength() - 2 * ParentGroup.Offset.GetYLength());
			a = ParentGroup.Transform.Transform(a);
			b = ParentGroup.Transform.Transform(b);
			float headWidth = 1.8f;
			float headLength = 4.32f;
			double AB = Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
			Point AC = new Point((b.X - a.X) / AB, (b.Y - a.Y) / AB);
			b = new Point(AC.X * headLength + a.X, AC.Y * headLength + a.Y);

			Point c = new Point(b.X - AC.Y * headWidth, b.Y + AC.X * headWidth);
			Point d = new Point(b.X + AC.Y * headWidth, b.Y - AC.X * headWidth);

			// Unlike OnRendering, the head always uses the parent transform combined with the
			// bounds matrix.
			AffineMatrix matrix = ParentGroup.Transform.Clone().Multiply(ComputeBounds());
			a = matrix.Invert().Transform(a);
			c = matrix.Invert().Transform(c);
			d = matrix.Invert().Transform(d);

			segments.Add(new PathSegment2(new NumberLength(a.X), PathCommand.MoveTo));
			segments.Add(new PathSegment2(new NumberLength(a.Y), PathCommand.None));
			segments.Add(new PathSegment2(new NumberLength(c.X), PathCommand.LineTo));
			segments.Add(new PathSegment2(new NumberLength(c.Y), PathCommand.None));
			segments.Add(new PathSegment2(new NumberLength(d.X), PathCommand.LineTo));
			segments.Add(new PathSegment2(new NumberLength(d.Y), PathCommand.None));

			// for filling
			segments.Add(new PathSegment2(new NumberLength(a.X), PathCommand.LineTo));
			segments.Add(new PathSegment2(new NumberLength(a.Y), PathCommand.None));
			segments.Add(new PathSegment2(null, PathCommand.End));
		}

		/// <summary>
		/// From becomes left/bottom and to becomes right/top. A zero width or height is padded by
		/// three times CornerRadius, so a vertical line with CornerRadius 1 gets width 3. A
		/// negative span leaves baseWidth or baseHeight unchanged, and Extent is set only when both
		/// are positive.
		/// </summary>
		public override void Arrange(Rectangle2 area)
		{
			double x1 = ToLength(from.X);
			double y1 = ToLength(from.Y);
			double x2 = ToLength(to.X);
			double y2 = ToLength(to.Y);

			area.Left = x1;
			area.Bottom = y1;
			area.Right = x2;
			area.Top = y2;

			if (area.Width == 0)
				area.Right += 3 * ToLength(CornerRadius);
			if (area.Height == 0)
				area.Top += 3 * ToLength(CornerRadius);

			if (area.Width > 0)
				baseWidth = area.Width;
			if (area.Height > 0)
				baseHeight = area.Height;

			if (area.Width > 0 && area.Height > 0)
				Extent = new CoordinatePair(new NumberLength(baseWidth), new NumberLength(baseHeight));
		}

		/// <summary>
		/// Pica is tried first; a NaN result falls back to the unitless length.
		/// </summary>
		private double ToLength(ILengthValue length)
		{
			double size = length.GetLength(LengthUnit.Pica, this);
			if (double.IsNaN(size))
				size = length.GetLength(LengthUnit.None, this);
			return size;
		}

		#endregion
	}
}

namespace Dalronia.XML
{
	/// <summary>
	/// These shared numeric constants are not referenced in this file.
	/// </summary>
	internal class Metrics
	{
		public const double Zero = 0d;
		public const double Factor = 1.3435442697836895d;
		public const double One = 1.0d;
	}
}
