/*
 * Stores one piece of a glyph outline as a kind plus a fixed set of points: one point, a two-point
 * line, four-point and seven-point Bezier forms, an arc given by a center and radii, or a close
 * with no points. Segments compare by value, with the double radii matched within a small
 * tolerance, and GetHashCode is kept consistent with that comparison.
 */
using System;
using System.Drawing;
namespace Dalronia.Fonts
{
	internal class PathSegment
	{
		public PathSegment(GlyphKind kind, Point[] points)
		{
			this.kind = kind;
			this.points = points;
		}

		public PathSegment(Point point) : this(GlyphKind.Point, new Point[]{point})
		{		}

		public PathSegment() 
		{
			points = new Point[0];
			kind = GlyphKind.Close;
		}

		public PathSegment(Point start, Point end) : this(GlyphKind.Line, new Point[]{start, end}) 
		{		}

		public PathSegment(GlyphKind kind, Point start, Point end) : this(kind, new Point[]{start, end}) 
		{		}

		public PathSegment(Point p0, Point p1, Point p2, Point p3) : this(GlyphKind.Bezier, new Point[]{p0, p1, p2, p3}) 
		{		}

		public PathSegment(Point p0, Point p1, Point p2, Point p3, Point p4, Point p5, Point p6) 
			: this(GlyphKind.DoubleBezier, new Point[]{p0, p1, p2, p3, p4, p5, p6})
		{
		}

		public PathSegment(Point center, int radius, Double radiusX, Double radiusY) 
			: this(GlyphKind.Arc, new Point[]{center})
		{
			this.radius = radius;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}

		/// <summary>
		/// The shared empty segment has no point array.
		/// </summary>
		private static PathSegment empty = new PathSegment(GlyphKind.Empty, null);
		private static Double tolerance = 1e-05;

		public int R
		{
			get {return this.radius;}
		}

		public Double RadiusX
		{
			get {return this.radiusX;}
		}

		public Double RadiusY
		{
			get {return this.radiusY;}
		}

		/// <summary>
		/// Int32.MinValue and NaN mark the radii as unset for every kind but Arc.
		/// </summary>
		int radius = Int32.MinValue; // radius
		Double radiusX = Double.NaN; // radius by X
		Double radiusY = Double.NaN; // radius by Y

		public Point this[int index]
		{
			get
			{
				// An index past the end yields Point.Empty instead of throwing.
				if(index + 1 <= this.points.Length)	return this.points[index];
				else return Point.Empty;
			}
		}
		public int Count
		{
			get {return this.points.Length;}
		}

		public GlyphKind Type
		{
			get	{return this.kind;}
		}

		public bool IsEmpty 
		{
			get {return this.Type == GlyphKind.Empty;}
		}

		public static PathSegment Empty 
		{
			get {return PathSegment.empty;}
		}

		public bool Equals(PathSegment other)
		{
			if(other.Type != Type) return false;
			if(Count != other.Count) return false;
			// Comparisons with NaN are false, so two unset NaN radii never fail the tolerance
			// test.
			if(radius != other.radius
				|| Math.Abs(RadiusX - other.RadiusX) > tolerance
				||Math.Abs(RadiusY - other.RadiusY) > tolerance) return false;
			for(int i = 0; i < Count; i++)
			{
				if(this[i] != other[i]) return false;
			}
			return true;
		}

		
		public override bool Equals(Object obj)
		{
			PathSegment segment = obj as PathSegment;
			if(segment == null) return false;
			return Equals(segment);
		}

		public override int GetHashCode()
		{
			// The tolerance-compared double radii are left out of the hash, since values that
			// compare equal within tolerance may differ in their bits.
			int hash = (int)kind ^ radius;
			for(int i = 0; i < Count; i++) 
			{
				hash ^= points[i].GetHashCode();
			}
			return hash;
		}

		GlyphKind kind;
		Point[] points;
	}
}
