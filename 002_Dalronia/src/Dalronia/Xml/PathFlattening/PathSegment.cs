/*
 * Turns path commands into a list of vertices, each holding the distance to its neighbour or
 * control point on either side. SegmentBuilder receives the commands as a PathBuilder and records
 * straight moves as edges. It treats all the curve pieces of one arc as a single edge, and appends
 * a vertex once its outgoing edge is known or its subpath ends.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml2PDF;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.PathFlattening
{
	using Vector2D = Dalronia.Vector;
	using PathDataAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	internal class PathSegment
	{
		private Vector2D point;

		/// <summary>
		/// Distance back to the previous vertex, or to the second control point when the vertex is
		/// reached by a curve; null on the first vertex of a subpath.
		/// </summary>
		private double? inLength;

		private double? outLength;

		public PathSegment(Vector2D point)
		{
			this.point = point;
		}

		public Vector2D Point { get { return point; } }

		public double? InLength { get { return inLength; } }

		public double? OutLength { get { return outLength; } }

		public class SegmentBuilder : Dalronia.Drawing.PathBuilder
		{
			private enum SegmentState
			{
				None,
				Arc,
				Curve
			}

			private bool closed;

			private PathSegment current;

			private int subpathStart;

			private SegmentState state;

			private Dalronia.Xml.Svg.RenderContext context;

			private readonly List<PathSegment> segments;

			public SegmentBuilder(IPathVisitable<PathDataAttribute> source, Dalronia.Xml.Svg.RenderContext context)
			{
				this.context = context;
				segments = new List<PathSegment>();
				foreach (IPathVisitor<PathDataAttribute> command in source.Segments) command.Apply<double>(this, context);
				// An open final subpath still has its last vertex pending, so it is appended here;
				// a closed subpath already had it added by ResetToOrigin.
				if (!closed) segments.Add(current);
			}

			public override void SetOrigin(double x, double y)
			{
				bool wasClosed = closed;
				closed = false;
				originX = lastX = x;
				originY = lastY = y;
				subpathStart = segments.Count;

				Vector2D point = new Vector2D(x, y);
				// The last vertex of an open previous subpath is kept only if some edge reached
				// it, so a lone starting point is dropped.
				if (!wasClosed && current != null && current.inLength != null) segments.Add(current);
				current = new PathSegment(point);
			}

			public override void MoveTo(double x, double y)
			{
				if (current == null) SetOrigin(0, 0);
				lastX = x; lastY = y;
				Vector2D point = new Vector2D(x, y);
				double length;

				Vector2D delta = point - current.point;
				// Steps shorter than about 3e-4 units are ignored so that no zero-length edge is
				// recorded. For example, going from (0,0) to (3,4) gives length 5, so (0,0) gets
				// outLength 5 and the new vertex (3,4) gets inLength 5.
				if (delta.X * delta.X + delta.Y * delta.Y < 1e-7) return;

				length = (point - current.point).Length();
				current.outLength = length;
				segments.Add(current);
				current = new PathSegment(point) { inLength = length };
			}

			public override void AddSvgArc(
				double startX, double startY,
				double radiusX, double radiusY,
				double endX, double endY,
				double rotation,
				bool largeArc, bool sweep
			)
			{
				state = SegmentState.Arc;
				base.AddSvgArc(startX, startY, radiusX, radiusY, endX, endY, rotation, largeArc, sweep);
				state = SegmentState.None;
			}

			public override void SetLastPoint(double control1X, double control1Y, double control2X, double control2Y, double x, double y)
			{
				if (current == null) SetOrigin(0, 0);
				lastX = x; lastY = y;
				Vector2D point, control;
				// Only the first piece of a curve or arc closes the current vertex, using the
				// distance to control1. Later pieces of the same arc run in Curve state and only
				// replace the pending end point.
				switch (state)
				{
					case SegmentState.None:
					case SegmentState.Arc:
						point = new Vector2D(control1X, control1Y);
						current.outLength = (point - current.point).Length();
						segments.Add(current);
						break;
				}
				switch (state)
				{
					case SegmentState.None:
						break;
					case SegmentState.Arc:
						state = SegmentState.Curve;
						break;
					case SegmentState.Curve:
						break;
					default:
						return;
				}
				control = new Vector2D(control2X, control2Y);
				point = new Vector2D(x, y);
				current = new PathSegment(point) { inLength = (point - control).Length() };
			}

			public override void ResetToOrigin()
			{
				MoveTo(originX, originY);
				segments.Add(current);
				closed = true;
			}

			public List<PathSegment> Segments { get { return segments; } }
		}
	}
}
