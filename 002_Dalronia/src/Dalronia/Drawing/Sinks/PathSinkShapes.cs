namespace Dalronia.Drawing.Sinks
{
	/// <summary>
	/// The shape helpers PathBuilder (the IPathSink builder) hands its shapes to. Each shape is
	/// broken into path commands by Dalronia.Utils' helpers, through a SinkPathBuilder that maps
	/// IPathBuilder's names onto the sink's: SetOrigin = MoveTo, MoveTo = LineTo,
	/// LineTo(x1, y1, x2, y2) = Rect, SetLastPoint = CurveTo, ResetToOrigin = ClosePath;
	/// LastX/LastY are the sink's current point (MaxX/MaxY), OriginX/OriginY its subpath start
	/// (MinX/MinY).
	/// </summary>
	internal static class PathSinkShapes
	{
		public static void Rect(IPathSink<double> sink, double x1, double y1, double x2, double y2)
		{
			Utils.AddRectangle(new SinkPathBuilder(sink), x1, y1, x2, y2);
		}

		public static void RoundedRect(IPathSink<double> sink, double x1, double y1, double x2, double y2, double rx, double ry)
		{
			Utils.AddRoundedRectangle(new SinkPathBuilder(sink), x1, y1, x2, y2, rx, ry);
		}

		public static void Circle(IPathSink<double> sink, double x, double y, double r)
		{
			Utils.AddCircle(new SinkPathBuilder(sink), x, y, r);
		}

		public static void Arc(IPathSink<double> sink, double x, double y, double r, double startAngle, double endAngle, bool anticlockwise)
		{
			Utils.AddCircleArc(new SinkPathBuilder(sink), x, y, r, startAngle, endAngle, anticlockwise);
		}

		public static void Ellipse(IPathSink<double> sink, double x, double y, double rx, double ry)
		{
			Utils.AddEllipse(new SinkPathBuilder(sink), x, y, rx, ry);
		}

		public static void EllipticArc(IPathSink<double> sink, double x, double y, double rx, double ry, double startAngle, double endAngle, bool anticlockwise)
		{
			Utils.AddEllipseArc(new SinkPathBuilder(sink), x, y, rx, ry, startAngle, endAngle, anticlockwise);
		}

		public static void ArcTo(IPathSink<double> sink, double x1, double y1, double x2, double y2, double rx, double ry, double rotation, bool largeArc, bool sweep)
		{
			Utils.AddSvgArc(new SinkPathBuilder(sink), x1, y1, x2, y2, rx, ry, rotation, largeArc, sweep);
		}

		public static void QuadTo(IPathSink<double> sink, double x1, double y1, double x2, double y2)
		{
			Utils.AddQuadBezier(new SinkPathBuilder(sink), x1, y1, x2, y2);
		}

		/// <summary>
		/// Passes the commands of Dalronia.Utils' shape helpers on to a sink under the sink's names.
		/// </summary>
		private sealed class SinkPathBuilder : IPathBuilder<double>
		{
			private readonly IPathSink<double> sink;

			public SinkPathBuilder(IPathSink<double> sink)
			{
				this.sink = sink;
			}

			public void SetOrigin(double x, double y)
			{
				sink.MoveTo(x, y);
			}

			public void MoveTo(double x, double y)
			{
				sink.LineTo(x, y);
			}

			public void LineTo(double x1, double y1, double x2, double y2)
			{
				sink.Rect(x1, y1, x2, y2);
			}

			public void SetLastPoint(double controlX1, double controlY1, double controlX2, double controlY2, double x, double y)
			{
				sink.CurveTo(controlX1, controlY1, controlX2, controlY2, x, y);
			}

			public void ResetToOrigin()
			{
				sink.ClosePath();
			}

			public double LastX
			{
				get { return sink.MaxX; }
				set { sink.MaxX = value; }
			}

			public double LastY
			{
				get { return sink.MaxY; }
				set { sink.MaxY = value; }
			}

			public double OriginX
			{
				get { return sink.MinX; }
				set { sink.MinX = value; }
			}

			public double OriginY
			{
				get { return sink.MinY; }
				set { sink.MinY = value; }
			}
		}
	}
}
