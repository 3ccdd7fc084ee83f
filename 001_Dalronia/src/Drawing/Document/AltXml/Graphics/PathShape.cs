/*
 * Turns a path of drawing operations into a shape record with optional fill and stroke paint.
 * PathData keeps the path as two growing parallel arrays: one byte-sized operation per step, and a
 * flat coordinate list whose count per step depends on the operation, so readers must walk both in
 * step. Create walks that stream once to find a bounding box and hands the box to ColorSpaceScope
 * and StrokeStyle. The shape then goes into a list through WriteAll or to a resource visitor
 * through Process, and disposing it disposes its fill and stroke.
 */
using System;
using System.Collections;

using Dalronia.Drawing.Document.AltXml.Resources;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.AltXml.Graphics
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class PathShape : IAltGraphicsSink, IDisposable
	{
		public PathShape()
		{
		}

		/// <summary>
		/// Returns null when path is null. The page flags pick the paint: the Horizontal bit adds a
		/// fill and the Left bit adds a stroke, so with neither bit the shape carries only its
		/// path.
		/// </summary>
		public static PathShape Create(PenStyle pen, PathData path, PageFlags flags, ResourceCache cache)
		{
			PathShape @this = new PathShape();
			@this.Path = path;
			if (path == null)
				return null;
			// i walks the operations and j walks the coordinates. Each case must consume exactly
			// as many coordinates as the matching Add method in PathData wrote, or every later
			// operation reads the wrong values.
			int   i  = 0;
			int   j  = 0;
			Rectangle2 bounds = new Rectangle2(0, 0, 0, 0);
			// Starting inverted at plus and minus infinity lets the first point set every side.
			bounds.MinX = double.PositiveInfinity;
			bounds.MinY = double.PositiveInfinity;
			bounds.MaxX = double.NegativeInfinity;
			bounds.MaxY = double.NegativeInfinity;
			for (i = 0; i < path.OpCount; ++i)
			{
				double x, y;
				switch (path.Operations[i])
				{
					// A polyline is one PolyStart followed by PolyContinue entries, two
					// coordinates each. The inner loop consumes the whole run here, which is why
					// PolyContinue has no case of its own.
					case PathOperation.PolyStart:
						Extend(bounds, path.Coords[j++], path.Coords[j++]);
						while (i + 1 < path.OpCount && path.Operations[i + 1] == PathOperation.PolyContinue)
						{
							++i;
							Extend(bounds, path.Coords[j++], path.Coords[j++]);
						}
						break;
					case PathOperation.MoveTo:
					case PathOperation.LineTo:
					{
						Extend(bounds, path.Coords[j++], path.Coords[j++]);
						break;
					}
					// A rectangle stores its corner, width and height, so the opposite corner is
					// the first corner plus the size.
					case PathOperation.RectTo:
					{
						x = path.Coords[j++];
						y = path.Coords[j++];
						Extend(bounds, x, y);
						Extend(bounds, x + path.Coords[j++], y + path.Coords[j++]);
						break;
					}
					// An arc stores four coordinates, and both pairs are fed to the bounds as
					// points.
					case PathOperation.ArcTo:
						Extend(bounds, path.Coords[j++], path.Coords[j++]);
						Extend(bounds, path.Coords[j++], path.Coords[j++]);
						break;
					// A circle stores its centre and radius; for example, centre (10, 20) with
					// radius 5 extends the box to (5, 15) and (15, 25).
					case PathOperation.CircleTo:
					{
						x = path.Coords[j++];
						y = path.Coords[j++];
						double r = path.Coords[j++];
						Extend(bounds, x - r, y - r);
						Extend(bounds, x + r, y + r);
						break;
					}
					// Here x and y are taken as the centre and w and h as full sizes, so x = 10
					// with w = 4 spans 8 to 12.
					case PathOperation.EllipseTo:
					{
						x = path.Coords[j++];
						y = path.Coords[j++];
						double w = path.Coords[j++];
						double h = path.Coords[j++];
						Extend(bounds, x - w / 2, y - h / 2);
						Extend(bounds, x + w / 2, y + h / 2);
						break;
					}
					// Skips the two control points, so only the end point reaches the box.
					case PathOperation.CurveTo:
						j += 4;
						Extend(bounds, path.Coords[j++], path.Coords[j++]);
						break;
				}
			}
			// No point was added, as with an empty path or one holding only CloseFigure and
			// EndPath, so the inverted infinities are replaced by an empty box at the origin.
			if (bounds.MinX > bounds.MaxX || bounds.MinY > bounds.MaxY)
				bounds = new Rectangle2(0, 0, 0, 0);
			if ((flags & PageFlags.Horizontal) != 0)
				@this.Fill = ColorSpaceScope.Create(pen, cache, bounds);
			if ((flags & PageFlags.Left) != 0)
				@this.Stroke = StrokeStyle.Create(pen, cache, bounds);
			return @this;
		}

		/// <summary>
		/// Grows Left or Right to take in x, and Top or Bottom to take in y, treating Top as the
		/// larger y.
		/// </summary>
		private static void Extend(Rectangle2 bounds, double x, double y)
		{
			if (x > bounds.Right)
				bounds.Right = x;
			if (x < bounds.Left)
				bounds.Left = x;
			if (y > bounds.Top)
				bounds.Top = y;
			if (y < bounds.Bottom)
				bounds.Bottom = y;
		}

		public void Dispose()
		{
			if (Fill != null) Fill.Dispose();
			if (Stroke != null) Stroke.Dispose();
		}

		public void WriteAll(System.Collections.ArrayList list)
		{
			list.Add(this);
		}

		public void Process(ResourceVisitor visitor)
		{
			visitor.VisitPath(this);
		}

		/// <summary>
		/// Coordinates per operation: MoveTo, LineTo, PolyStart and PolyContinue take two; ArcTo,
		/// RectTo and EllipseTo take four; CircleTo takes three; CurveTo takes six; CloseFigure and
		/// EndPath take none.
		/// </summary>
		public enum PathOperation : byte
		{
			MoveTo        = 0,
			LineTo        = 1,
			ArcTo         = 2,
			PolyStart     = 3,
			PolyContinue  = 4,
			RectTo        = 5,
			CurveTo       = 6,
			EllipseTo     = 7,
			CircleTo      = 8,
			CloseFigure   = 9,
			EndPath       = 10,
		}

		/// <summary>
		/// Only the first OpCount and CoordCount slots of each array are in use; the rest is spare
		/// capacity.
		/// </summary>
		public class PathData
		{
			public PathData(int operationCapacity, int coordCapacity)
			{
				Coords = new double[coordCapacity];
				Operations = new PathOperation[operationCapacity];
			}

			public PathData() : this(1, 4)
			{

			}

			/// <summary>
			/// Grows to twice the used count or to just enough, whichever is larger; for example, 4
			/// used coordinates in a full array of 4 that need 6 more become an array of 10.
			/// </summary>
			private void EnsureOperations(int count)
			{
				if (OpCount + count > Operations.Length)
				{
					PathOperation[] grown = new PathOperation[System.Math.Max(2*OpCount, OpCount + count)];
					Operations.CopyTo(grown, 0);
					Operations = grown;
				}
			}

			private void EnsureCoords(int count)
			{
				if (CoordCount + count > Coords.Length)
				{
					double[] grown = new double[System.Math.Max(2*CoordCount, CoordCount + count)];
					Coords.CopyTo(grown, 0);
					Coords = grown;
				}
			}

			private void Add(PathOperation operation, double x, double y)
			{
				EnsureOperations(1);
				Operations[OpCount++] = operation;
				EnsureCoords(2);
				Coords[CoordCount++] = x;
				Coords[CoordCount++] = y;
			}

			private void Add(PathOperation operation, double x1, double y1, double x2, double y2)
			{
				EnsureOperations(1);
				Operations[OpCount++] = operation;
				EnsureCoords(4);
				Coords[CoordCount++] = x1;
				Coords[CoordCount++] = y1;
				Coords[CoordCount++] = x2;
				Coords[CoordCount++] = y2;
			}

			public void AddMove(double x, double y)
			{
				Add(PathOperation.MoveTo, x, y);
			}

			public void AddLine(double x, double y)
			{
				Add(PathOperation.LineTo, x, y);
			}

			public void AddArc(double x1, double y1, double x2, double y2)
			{
				Add(PathOperation.ArcTo, x1, y1, x2, y2);
			}

			/// <summary>
			/// points is a flat x, y list; for example, six values add three points marked
			/// PolyStart, PolyContinue, PolyContinue. An empty array adds nothing.
			/// </summary>
			public void AddPolyline(double[] points)
			{
				EnsureCoords(points.Length);
				points.CopyTo(Coords, CoordCount);
				CoordCount += points.Length;

				int count = points.Length / 2;
				EnsureOperations(count);
				for (int i = 0; i < count; ++i)
					Operations[OpCount++] = i == 0 ? PathOperation.PolyStart : PathOperation.PolyContinue;
			}

			public void AddRect(double x, double y, double width, double height)
			{
				Add(PathOperation.RectTo, x, y, width, height);
			}

			public void AddCurve(double x1, double y1, double x2, double y2, double x3, double y3)
			{
				EnsureOperations(1);
				Operations[OpCount++] = PathOperation.CurveTo;
				EnsureCoords(6);
				Coords[CoordCount++] = x1;
				Coords[CoordCount++] = y1;
				Coords[CoordCount++] = x2;
				Coords[CoordCount++] = y2;
				Coords[CoordCount++] = x3;
				Coords[CoordCount++] = y3;
			}

			public void AddEllipse(double x, double y, double width, double height)
			{
				Add(PathOperation.EllipseTo, x, y, width, height);
			}

			public void AddCircle(double x, double y, double radius)
			{
				EnsureOperations(1);
				Operations[OpCount++] = PathOperation.CircleTo;
				EnsureCoords(3);
				Coords[CoordCount++] = x;
				Coords[CoordCount++] = y;
				Coords[CoordCount++] = radius;
			}

			public void AddClose()
			{
				EnsureOperations(1);
				Operations[OpCount++] = PathOperation.CloseFigure;
			}

			public void AddEnd()
			{
				EnsureOperations(1);
				Operations[OpCount++] = PathOperation.EndPath;
			}

			/// <summary>
			/// Copies both arrays, spare capacity included, so later Add calls on the clone do not
			/// touch this path.
			/// </summary>
			public PathData Clone()
			{
				PathData that;

				that             = new PathData();
				that.Operations  = Operations.Clone() as PathOperation[];
				that.OpCount     = OpCount;
				that.Coords      = Coords.Clone() as double[];
				that.CoordCount  = CoordCount;

				return that;
			}

			/// <summary>
			/// Compares only the used prefixes, so paths with different spare capacity can still be
			/// equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				PathData d = obj as PathData;
				if (d == null || d.OpCount != OpCount || d.CoordCount != CoordCount)
					return false;
				for (int i = 0; i < CoordCount; ++i)
					if (d.Coords[i] != Coords[i])
						return false;
				for (int i = 0; i < OpCount; ++i)
					if (d.Operations[i] != Operations[i])
						return false;
				return true;
			}

			/// <summary>
			/// XORs over the same used ranges that Equals reads, so equal paths get equal hashes.
			/// </summary>
			public override int GetHashCode()
			{
				int hashCode = 0;
				for (int i = 0; i < CoordCount; ++i)
					hashCode ^= Coords[i].GetHashCode();
				for (int i = 0; i < OpCount; ++i)
					hashCode ^= Operations[i].GetHashCode();
				return hashCode;
			}
			internal double[]          Coords;
			internal int               CoordCount;
			internal PathOperation[]   Operations;
			internal int               OpCount;
		}
		/// <summary>
		/// Fill and Stroke stay null unless the flags given to Create asked for them.
		/// </summary>
		internal PathData          Path;
		internal ColorSpaceScope   Fill;
		internal StrokeStyle       Stroke;
	}
}
