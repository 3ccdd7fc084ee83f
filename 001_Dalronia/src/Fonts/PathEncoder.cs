/*
 * Collects an outline from CharStringSink calls as a list of relative points and writes one glyph
 * record on EndChar. Cubic curves are split into quadratics through a BezierFlattener. Begin
 * resets state, drawing calls append deltas, ClosePath counts a contour and ClosePathMarker
 * records its end. EndChar makes the points absolute, optionally reverses each contour, drops a
 * closing point that repeats the first, then writes the count, bounds, end indices, flags and
 * coordinates.
 */
using System.IO;
using System.Collections;

namespace Dalronia.Fonts
{
	internal class PathEncoder : CharStringSink
	{
		/// <summary>
		/// X and Y hold a delta until EndChar makes them absolute. OnCurve is 1 for an on-curve
		/// point and 0 for a control point, and equality compares all three fields.
		/// </summary>
		public struct PathPoint
		{
			public int X;
			public int Y;
			public byte OnCurve;

			public PathPoint(PathEncoder.PathPoint other)
			{
				this.X = other.X;
				this.Y = other.Y;
				this.OnCurve = other.OnCurve;
			}

			public PathPoint(int x, int y, byte onCurve)
			{
				this.X = x;
				this.Y = y;
				this.OnCurve = onCurve;
			}

			public static bool operator ==(PathEncoder.PathPoint left, PathEncoder.PathPoint	right)
			{
				return left.X == right.X
					&& left.Y == right.Y
					&& left.OnCurve == right.OnCurve;
			}

			public static bool operator !=(PathEncoder.PathPoint left, PathEncoder.PathPoint right)
			{
				return left.X != right.X
					|| left.Y != right.Y
					|| left.OnCurve != right.OnCurve;
			}

			public override bool Equals(object obj)
			{
				return (obj != null) &&
					(obj is PathEncoder.PathPoint) &&
					((PathEncoder.PathPoint)obj == this);
			}

			public override int GetHashCode()
			{
				return this.X.GetHashCode() ^
					this.Y.GetHashCode() ^
					this.OnCurve.GetHashCode();
			}
		}

		public int[] Bounds = new int[4];
		public int PointCount;
		public int ContourCount;
		public uint StartOffset;
		private double scale = 1;
		private BezierFlattener flattener = new BezierFlattener();
		private double displayScale = 1;
		private int contourStartX, contourStartY;
		private System.IO.Stream output;
		private ArrayList contourEnds = new ArrayList();
		private ArrayList points = new ArrayList();
		/// <summary>
		/// This makes the next drawn segment first record its start point as a delta from
		/// contourStartX/Y, which is where the previous contour ended.
		/// </summary>
		private bool needFirstPoint = true;
		private bool reverse;

		public PathEncoder(System.IO.Stream output, double scale, bool reverse)
		{
			this.output = output;
			this.scale = scale;
			this.flattener.Sink = this;
			this.reverse = reverse;
		}

		public override void Begin(int startOffset, int[] bounds)
		{
			contourEnds.Clear();
			points.Clear();
			ContourCount = 0;
			PointCount = 0;
			// EndChar overwrites these scaled bounds with values computed from the points.
			if (bounds != null)
				for (int i = 0; i < 4; i++)
					this.Bounds[i] = (int)(bounds[i] *
						this.scale);
			this.CurrentX = this.CurrentY = contourStartX = contourStartY = 0;
			StartOffset = (uint)startOffset;
			needFirstPoint = true;
		}

		public override void Begin(int startOffset)
		{
			contourEnds.Clear();
			points.Clear();
			ContourCount = 0;
			PointCount = 0;
			this.CurrentX = this.CurrentY = contourStartX = contourStartY = 0;
			StartOffset = (uint)startOffset;
			needFirstPoint = true;
		}

		public override void Begin()
		{
			contourEnds.Clear();
			points.Clear();
			ContourCount = 0;
			PointCount = 0;
			this.CurrentX = this.CurrentY = contourStartX = contourStartY = 0;
			StartOffset = 0;
			needFirstPoint = true;
		}

		public override void RMoveTo(int dx, int dy)
		{
			// Only the move methods check Emitting; while it is off, the current point is left
			// alone.
			if (!Emitting)
				return;

			this.CurrentX += (int)(dx * scale);
			this.CurrentY += (int)(dy * scale);
		}

		public override void MoveTo(int x, int y)
		{
			if (!Emitting)
				return;

			this.CurrentX = (int)(x * scale);
			this.CurrentY = (int)(y * scale);
		}

		public override void RLineTo(int dx, int dy)
		{
			if (needFirstPoint)
			{
				points.Add(new PathEncoder.PathPoint(CurrentX - contourStartX,
					CurrentY - contourStartY, 1));
				needFirstPoint = false;
			}
			points.Add(new PathEncoder.PathPoint((int)(dx * scale),
				(int)(dy * scale), 1));
			this.CurrentX += (int)(dx * scale);
			this.CurrentY += (int)(dy * scale);
		}

		public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
		{
			if (needFirstPoint)
			{
				points.Add(new PathEncoder.PathPoint(CurrentX - contourStartX,
					CurrentY - contourStartY, 1));
				needFirstPoint = false;
			}
			int endX, endY;
			endX = (int)(CurrentX + (dx1 + dx2 + dx3) * scale);
			endY = (int)(CurrentY + (dy1 + dy2 + dy3) * scale);
			flattener.FlattenCurve(CurrentX, CurrentY, CurrentX + dx1 * scale, CurrentY + dy1 * scale,
				CurrentX + (dx1 + dx2) * scale, CurrentY + (dy1 + dy2) * scale,
				CurrentX + (dx1 + dx2 + dx3) * scale, CurrentY + (dy1 + dy2 + dy3) * scale);
			// The flattener's CurveTo calls move CurrentX/Y through truncated pieces. Shifting the
			// last delta makes the curve end exactly at endX/endY; for example, pieces reaching 99
			// when endX is 100 get +1.
			PathEncoder.PathPoint end = (PathEncoder.PathPoint)this.points[this.points.Count - 1];
			this.points.RemoveAt(this.points.Count - 1);
			this.points.Add(new PathEncoder.PathPoint(end.X + endX - CurrentX, end.Y + endY - CurrentY, 1));
			this.CurrentX = endX;
			this.CurrentY = endY;
		}

		/// <summary>
		/// Offsets are stored as given, without scale. The flattener's offsets are already in
		/// scaled units.
		/// </summary>
		public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
		{
			if (needFirstPoint)
			{
				points.Add(new PathEncoder.PathPoint(CurrentX - contourStartX,
					CurrentY - contourStartY, 1));
				needFirstPoint = false;
			}
			points.Add(new PathEncoder.PathPoint(dx1, dy1, 0));
			points.Add(new PathEncoder.PathPoint(dx2, dy2, 1));
			this.CurrentX += (dx1 + dx2);
			this.CurrentY += (dy1 + dy2);
		}

		public override void ClosePathMarker()
		{
			// With no points at all, the contour counted by ClosePath is taken back. Otherwise the
			// last point's index becomes the contour end.
			if (points.Count == 0)
				ContourCount--;
			else
				contourEnds.Add(points.Count - 1);
			contourStartX = CurrentX;
			contourStartY = CurrentY;
			needFirstPoint = true;
		}

		public override void EndChar()
		{
			PointCount = points.Count;
			Bounds[0] = Bounds[1] = Bounds[2] = Bounds[3] = 0;
			if (ContourCount == 0)
				return;

			// Summing deltas from the first point gives absolute coordinates and the box [minX,
			// minY, maxX, maxY].
			Bounds[0] = Bounds[2] = ((PathEncoder.PathPoint)points[0]).X;
			Bounds[1] = Bounds[3] = ((PathEncoder.PathPoint)points[0]).Y;
			int currx, curry;
			currx = Bounds[2];
			curry = Bounds[3];
			for (int i = 1; i < PointCount; i++)
			{
				currx += ((PathEncoder.PathPoint)points[i]).X;
				curry += ((PathEncoder.PathPoint)points[i]).Y;
				PathEncoder.PathPoint var = (PathEncoder.PathPoint)points[i];
				var.X = currx;
				var.Y = curry;
				points[i] = var;
				Bounds[0] = Bounds[0] > currx ? currx : Bounds[0];
				Bounds[2] = Bounds[2] < currx ? currx : Bounds[2];
				Bounds[1] = Bounds[1] > curry ? curry : Bounds[1];
				Bounds[3] = Bounds[3] < curry ? curry : Bounds[3];
			}
			ArrayList newpoints = new ArrayList();
			int index = 0;

			// Reversing copies each contour back to front; for example, ends 2 and 5 give the
			// order 2,1,0,5,4,3.
			if (reverse)
				for (int i = 0; i < ContourCount; i++)
				{
					for (int k = 0; index <= (int)(contourEnds[i]);
						index++, k++)
					{
						newpoints.Add(points[(int)(contourEnds[i]) - k]);
					}
				}
			else
				foreach (PathEncoder.PathPoint var in points)
				{
					newpoints.Add(var);
				}
			points.Clear();
			bool[] eq = new bool[ContourCount];
			int previndex, endindex;
			// Going from the last contour to the first means removing a repeated end point never
			// shifts the indices of contours still to be checked.
			for (int i = ContourCount - 1; i >= 0; i--)
			{
				endindex = (int)contourEnds[i];
				if (i == 0)
					previndex = 0;
				else
					previndex = (int)contourEnds[i - 1] + 1;
				if ((Dalronia.Fonts.PathEncoder.PathPoint)newpoints[previndex]
					== (PathEncoder.PathPoint)newpoints[endindex])
				{
					newpoints.RemoveAt(endindex);
					eq[i] = true;
					PointCount--;
				}
				else
				{
                    eq[i] = false;
				}
			}
			index = 0;
			// Each end drops by the number of points removed up to and including its contour. For
			// example, ends 3 and 7 with both contours closed become 2 and 5.
			for (int i = 0; i < ContourCount; i++)
			{
				if (eq[i]) index++;
				contourEnds[i] = ((int)contourEnds[i]) - index;
			}
			// Points are turned back into deltas from the end, so each one subtracts a predecessor
			// that is still absolute. The first point stays absolute.
			for (int i = (int)contourEnds[ContourCount - 1]; i > 0; i--)
			{
				PathEncoder.PathPoint tmp = new PathEncoder.PathPoint();
				tmp.X = ((PathEncoder.PathPoint)(newpoints[i])).X -
					((PathEncoder.PathPoint)(newpoints[i - 1])).X;
				tmp.Y = ((PathEncoder.PathPoint)(newpoints[i])).Y -
					((PathEncoder.PathPoint)(newpoints[i - 1])).Y;
				tmp.OnCurve = ((PathEncoder.PathPoint)(newpoints[i])).OnCurve;
				points.Insert(0, tmp);
			}
			points.Insert(0, newpoints[0]);
			// saving data to stream
			StreamWriter.WriteInt16(output, ContourCount);

			for (int i = 0; i < 4; i++)
				StreamWriter.WriteInt16(output, this.Bounds[i]);

			// contour end indexes of points in output points array
			for (int i = 0; i < ContourCount; i++)
				StreamWriter.WriteInt16(output, (int)contourEnds[i]);

			// When GlyphReader reads this back, the zero is an empty instruction length. Flags
			// holding only bit 0 make every coordinate a 16-bit delta.
			StreamWriter.WriteInt16(output, 0); // data alignment

			// flags
			for (int i = 0; i < PointCount; i++)
				output.WriteByte(((PathEncoder.PathPoint)(points[i])).OnCurve);

			// x-coords of each point 
			for (int i = 0; i < PointCount; i++)
				StreamWriter.WriteInt16(output, ((PathEncoder.PathPoint)(points[i])).X);

			// y-coords of each point
			for (int i = 0; i < PointCount; i++)
				StreamWriter.WriteInt16(output, ((PathEncoder.PathPoint)(points[i])).Y);

			output.Position = 0;
		}

		/// <summary>
		/// Hints are accepted and dropped; only the outline is encoded.
		/// </summary>
		public override void HStem(int start, int width)
		{
		}

		public override void VStem(int start, int width)
		{
		}

		public override void HintMask(byte[] mask, byte length)
		{
		}

		public override void CounterMask(byte[] mask, byte length)
		{
		}

		public void SetOutputStream(System.IO.Stream stream)
		{
			output = stream;
		}

		/// <summary>
		/// The next first point is stored relative to (x, y), so EndChar's coordinates come out
		/// relative to this anchor.
		/// </summary>
		public void SetAnchor(int x, int y)
		{
			this.contourStartX = this.CurrentX = x;
			this.contourStartY = this.CurrentY = y;
		}

		public void SetDisplayScale(double value)
		{
			displayScale = value;
		}

		/// <summary>
		/// Stashes the current point in SavedX/Y and stops moves. Save puts the point back and
		/// resumes them.
		/// </summary>
		public override void Restore()
		{
			SavedX = CurrentX;
			SavedY = CurrentY;
			Emitting = false;
		}

		public override void Save()
		{
			CurrentX = SavedX;
			CurrentY = SavedY;
			Emitting = true;
		}

		/// <summary>
		/// Counts a contour at each path start; ClosePathMarker takes it back if nothing has been
		/// drawn yet.
		/// </summary>
		public override void ClosePath()
		{
			ContourCount++;
		}
	}
}
