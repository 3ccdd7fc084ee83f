using System;
using System.Collections.Generic;

namespace Dalronia.Drawing
{
	/// <summary>
	/// Maps the values of a recorded path into the values of a target: points by axis, widths and
	/// heights, radii (MapSize), angles (MapNegate) and the arc flags.
	/// </summary>
	public interface IPathConverter<Ti, To>
	{
		To MapX(Ti value);
		To MapY(Ti value);
		To MapDeltaX(Ti value);
		To MapDeltaY(Ti value);
		To MapSize(Ti value);
		To MapNegate(Ti value);
		bool MapFlag(bool value);
	}

	/// <summary>
	/// One recorded path command. It replays itself into a builder, either with its own values or
	/// through a converter into values of another type.
	/// </summary>
	public interface IPathVisitor<T>
	{
		void Apply(IPathBuilder<T> builder);
		void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter);
	}

	/// <summary>
	/// A recorded path: its commands in order, and the replay of all of them into a builder.
	/// </summary>
	public interface IPathVisitable<T>
	{
		IEnumerable<IPathVisitor<T>> Segments { get; }

		void Accept(IPathBuilder<T> builder);
		void Accept<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter);
	}

	/// <summary>
	/// The converter that leaves every value as it is.
	/// </summary>
	public sealed class IdentityMapping : IPathConverter<double, double>
	{
		public static readonly IdentityMapping Instance = new IdentityMapping();

		private IdentityMapping()
		{
		}

		public double MapX(double value) { return value; }
		public double MapY(double value) { return value; }
		public double MapDeltaX(double value) { return value; }
		public double MapDeltaY(double value) { return value; }
		public double MapSize(double value) { return value; }
		public double MapNegate(double value) { return value; }
		public bool MapFlag(bool value) { return value; }
	}
}

namespace Dalronia.Drawing.Graphics
{
	/// <summary>
	/// A path recorded command by command, under the names of PathBuilder: SetOrigin starts a
	/// subpath, MoveTo draws a line to a point, SetLastPoint a cubic curve, ResetToOrigin closes
	/// the subpath, ClosePath marks the even-odd fill rule; the shape commands (AddCircle,
	/// AddRectangle ...) are kept as shapes. Replayed into a PathBuilder, each command calls the
	/// method of the same name, so a writer that overrides a shape writes it as that shape;
	/// replayed into another ClipPath, it is recorded again. The path also takes the IPathSink
	/// names and gives its commands as path effects (IEffectHost), as the page description
	/// (StateTrackingCanvas, GraphicsLayer, PathElement) draws and reads it.
	/// </summary>
	public class ClipPath<T> : IPathBuilder<T>, IPathVisitable<T>, IPathSink<T>, IEffectHost<T>
	{
		private readonly List<IPathVisitor<T>> segments = new List<IPathVisitor<T>>();
		private T lastX, lastY, originX, originY;
		private string label;

		/// <summary>True while nothing has been recorded.</summary>
		public bool IsEmpty
		{
			get { return segments.Count == 0; }
		}

		/// <summary>Text that stands for the path where it cannot be shown (alternative content).</summary>
		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public IEnumerable<IPathVisitor<T>> Segments
		{
			get { return segments; }
		}

		public void Accept(IPathBuilder<T> builder)
		{
			foreach (IPathVisitor<T> segment in segments)
				segment.Apply(builder);
		}

		public void Accept<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
		{
			foreach (IPathVisitor<T> segment in segments)
				segment.Apply<U>(builder, converter);
		}

		/// <summary>Adds a command recorded elsewhere.</summary>
		public void Append(IPathVisitor<T> segment)
		{
			segments.Add(segment);
		}

		public T LastX { get { return lastX; } set { lastX = value; } }
		public T LastY { get { return lastY; } set { lastY = value; } }
		public T OriginX { get { return originX; } set { originX = value; } }
		public T OriginY { get { return originY; } set { originY = value; } }

		public void SetOrigin(T x, T y)
		{
			originX = lastX = x;
			originY = lastY = y;
			segments.Add(new OriginSegment(x, y));
		}

		public void MoveTo(T x, T y)
		{
			lastX = x;
			lastY = y;
			segments.Add(new LineSegment(x, y));
		}

		public void LineTo(T x1, T y1, T x2, T y2)
		{
			segments.Add(new Segment(Kind.LineTo, new T[] { x1, y1, x2, y2 }));
		}

		public void CubicCurveTo(T x1, T y1, T x2, T y2, T x3, T y3)
		{
			segments.Add(new Segment(Kind.CubicCurveTo, new T[] { x1, y1, x2, y2, x3, y3 }));
		}

		public void AddCircle(T x, T y, T radius)
		{
			segments.Add(new Segment(Kind.Circle, new T[] { x, y, radius }));
		}

		public void AddArc(T x, T y, T radius, T startAngle, T endAngle, bool anticlockwise)
		{
			segments.Add(new Segment(Kind.Arc, new T[] { x, y, radius, startAngle, endAngle }, anticlockwise));
		}

		public void AddRectangle(T x, T y, T width, T height)
		{
			segments.Add(new Segment(Kind.Rectangle, new T[] { x, y, width, height }));
		}

		public void AddRoundedRectangle(T x, T y, T width, T height, T startAngle, T endAngle, bool anticlockwise)
		{
			segments.Add(new Segment(Kind.RoundedRectangle, new T[] { x, y, width, height, startAngle, endAngle }, anticlockwise));
		}

		public void AddSvgArc(T x1, T y1, T x2, T y2, T radiusX, T radiusY, T rotation, bool largeArc, bool sweep)
		{
			lastX = x2;
			lastY = y2;
			segments.Add(new Segment(Kind.SvgArc, new T[] { x1, y1, x2, y2, radiusX, radiusY, rotation }, largeArc, sweep));
		}

		public void SetLastPoint(T controlX1, T controlY1, T controlX2, T controlY2, T x, T y)
		{
			lastX = x;
			lastY = y;
			segments.Add(new CurveSegment(controlX1, controlY1, controlX2, controlY2, x, y));
		}

		public void QuadraticCurveTo(T controlX, T controlY, T x, T y)
		{
			lastX = x;
			lastY = y;
			segments.Add(new Segment(Kind.QuadraticCurveTo, new T[] { controlX, controlY, x, y }));
		}

		public void ResetToOrigin()
		{
			lastX = originX;
			lastY = originY;
			segments.Add(new Segment(Kind.ResetToOrigin, new T[0]));
		}

		public void ClosePath()
		{
			segments.Add(new Segment(Kind.ClosePath, new T[0]));
		}

		// The IPathSink names, each recorded as the command of PathBuilder's names that does the
		// same: MoveTo = SetOrigin, LineTo = MoveTo, Rect = LineTo(x1, y1, x2, y2), RoundedRect =
		// CubicCurveTo, Ellipse = AddRectangle, EllipticArc = AddRoundedRectangle, ArcTo =
		// AddSvgArc, CurveTo = SetLastPoint, QuadTo = QuadraticCurveTo, ClosePath = ResetToOrigin,
		// EndPath = ClosePath; MaxX/MaxY are the current point, MinX/MinY the subpath start.
		void IPathSink<T>.MoveTo(T x, T y)
		{
			SetOrigin(x, y);
		}

		public void LineTo(T x, T y)
		{
			MoveTo(x, y);
		}

		public void Rect(T x1, T y1, T x2, T y2)
		{
			LineTo(x1, y1, x2, y2);
		}

		public void RoundedRect(T x1, T y1, T x2, T y2, T rx, T ry)
		{
			CubicCurveTo(x1, y1, x2, y2, rx, ry);
		}

		public void Circle(T x, T y, T r)
		{
			AddCircle(x, y, r);
		}

		public void Arc(T x, T y, T r, T startAngle, T endAngle, bool anticlockwise)
		{
			AddArc(x, y, r, startAngle, endAngle, anticlockwise);
		}

		public void Ellipse(T x, T y, T rx, T ry)
		{
			AddRectangle(x, y, rx, ry);
		}

		public void EllipticArc(T x, T y, T rx, T ry, T startAngle, T endAngle, bool anticlockwise)
		{
			AddRoundedRectangle(x, y, rx, ry, startAngle, endAngle, anticlockwise);
		}

		public void ArcTo(T x1, T y1, T x2, T y2, T rx, T ry, T rotation, bool largeArc, bool sweep)
		{
			AddSvgArc(x1, y1, x2, y2, rx, ry, rotation, largeArc, sweep);
		}

		public void CurveTo(T x1, T y1, T x2, T y2, T x3, T y3)
		{
			SetLastPoint(x1, y1, x2, y2, x3, y3);
		}

		public void QuadTo(T x1, T y1, T x2, T y2)
		{
			QuadraticCurveTo(x1, y1, x2, y2);
		}

		void IPathSink<T>.ClosePath()
		{
			ResetToOrigin();
		}

		public void EndPath()
		{
			ClosePath();
		}

		T IPathSink<T>.MaxX { get { return lastX; } set { lastX = value; } }
		T IPathSink<T>.MaxY { get { return lastY; } set { lastY = value; } }
		T IPathSink<T>.MinX { get { return originX; } set { originX = value; } }
		T IPathSink<T>.MinY { get { return originY; } set { originY = value; } }

		/// <summary>Adds a path effect; it is replayed in its place among the commands.</summary>
		internal void AppendPath(IPathEffect<T> effect)
		{
			segments.Add(new EffectSegment(effect));
		}

		/// <summary>The commands as path effects: an added effect as it is, a recorded command
		/// replayed into the sink under the sink's names.</summary>
		IEnumerable<IPathEffect<T>> IEffectHost<T>.Effects
		{
			get
			{
				foreach (IPathVisitor<T> segment in segments)
				{
					EffectSegment added = segment as EffectSegment;
					yield return added != null ? added.Effect : new VisitorEffect(segment);
				}
			}
		}

		void IEffectHost<T>.Apply(IPathSink<T> builder)
		{
			Accept(new PathSinkBuilder<T>(builder));
		}

		void IEffectHost<T>.Apply<U>(IPathSink<U> builder, IValueMapper<T, U> converter)
		{
			Accept<U>(new PathSinkBuilder<U>(builder), new PathValueMapping<T, U>(converter));
		}

		/// <summary>A recorded command given as a path effect.</summary>
		private sealed class VisitorEffect : IPathEffect<T>
		{
			private readonly IPathVisitor<T> segment;

			public VisitorEffect(IPathVisitor<T> segment)
			{
				this.segment = segment;
			}

			public void Apply(IPathSink<T> builder)
			{
				segment.Apply(new PathSinkBuilder<T>(builder));
			}

			public void Apply<U>(IPathSink<U> builder, IValueMapper<T, U> converter)
			{
				segment.Apply<U>(new PathSinkBuilder<U>(builder), new PathValueMapping<T, U>(converter));
			}
		}

		/// <summary>A path effect added with AppendPath, replayed into a builder that is a sink.</summary>
		private sealed class EffectSegment : IPathVisitor<T>
		{
			private readonly IPathEffect<T> effect;

			public EffectSegment(IPathEffect<T> effect)
			{
				this.effect = effect;
			}

			public IPathEffect<T> Effect
			{
				get { return effect; }
			}

			public void Apply(IPathBuilder<T> builder)
			{
				effect.Apply(PathSinkBuilder<T>.SinkOf(builder));
			}

			public void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
			{
				effect.Apply<U>(PathSinkBuilder<U>.SinkOf(builder), new PathValueMapping<T, U>(converter));
			}
		}

		private enum Kind
		{
			LineTo,
			CubicCurveTo,
			Circle,
			Arc,
			Rectangle,
			RoundedRectangle,
			SvgArc,
			QuadraticCurveTo,
			ResetToOrigin,
			ClosePath
		}

		/// <summary>The start of a subpath (SetOrigin).</summary>
		public sealed class OriginSegment : IPathVisitor<T>
		{
			private readonly T x, y;

			public OriginSegment(T x, T y)
			{
				this.x = x;
				this.y = y;
			}

			public void Apply(IPathBuilder<T> builder)
			{
				builder.SetOrigin(x, y);
			}

			public void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
			{
				builder.SetOrigin(converter.MapX(x), converter.MapY(y));
			}
		}

		/// <summary>A straight line to a point (MoveTo).</summary>
		public sealed class LineSegment : IPathVisitor<T>
		{
			private readonly T x, y;

			public LineSegment(T x, T y)
			{
				this.x = x;
				this.y = y;
			}

			public void Apply(IPathBuilder<T> builder)
			{
				builder.MoveTo(x, y);
			}

			public void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
			{
				builder.MoveTo(converter.MapX(x), converter.MapY(y));
			}
		}

		/// <summary>A cubic Bezier curve (SetLastPoint).</summary>
		public sealed class CurveSegment : IPathVisitor<T>
		{
			private readonly T x1, y1, x2, y2, x3, y3;

			public CurveSegment(T x1, T y1, T x2, T y2, T x3, T y3)
			{
				this.x1 = x1; this.y1 = y1;
				this.x2 = x2; this.y2 = y2;
				this.x3 = x3; this.y3 = y3;
			}

			public void Apply(IPathBuilder<T> builder)
			{
				builder.SetLastPoint(x1, y1, x2, y2, x3, y3);
			}

			public void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
			{
				builder.SetLastPoint(converter.MapX(x1), converter.MapY(y1), converter.MapX(x2), converter.MapY(y2),
					converter.MapX(x3), converter.MapY(y3));
			}
		}

		/// <summary>
		/// The other commands. Values keep their role when mapped: points by axis, the second
		/// pair of a shape's size by MapDeltaX/MapDeltaY, a circle's radius by MapSize, angles by
		/// MapNegate.
		/// </summary>
		private sealed class Segment : IPathVisitor<T>
		{
			private readonly Kind kind;
			private readonly T[] values;
			private readonly bool flag1, flag2;

			public Segment(Kind kind, T[] values)
			{
				this.kind = kind;
				this.values = values;
			}

			public Segment(Kind kind, T[] values, bool flag1) : this(kind, values)
			{
				this.flag1 = flag1;
			}

			public Segment(Kind kind, T[] values, bool flag1, bool flag2) : this(kind, values, flag1)
			{
				this.flag2 = flag2;
			}

			public void Apply(IPathBuilder<T> builder)
			{
				Replay<T>(builder, values, flag1, flag2);
			}

			public void Apply<U>(IPathBuilder<U> builder, IPathConverter<T, U> converter)
			{
				T[] v = values;
				U[] mapped;
				switch (kind)
				{
					case Kind.LineTo:
					case Kind.QuadraticCurveTo:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapX(v[2]), converter.MapY(v[3]) };
						break;
					case Kind.CubicCurveTo:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapX(v[2]), converter.MapY(v[3]),
							converter.MapDeltaX(v[4]), converter.MapDeltaY(v[5]) };
						break;
					case Kind.Circle:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapSize(v[2]) };
						break;
					case Kind.Arc:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapSize(v[2]),
							converter.MapNegate(v[3]), converter.MapNegate(v[4]) };
						break;
					case Kind.Rectangle:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapDeltaX(v[2]), converter.MapDeltaY(v[3]) };
						break;
					case Kind.RoundedRectangle:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapDeltaX(v[2]), converter.MapDeltaY(v[3]),
							converter.MapNegate(v[4]), converter.MapNegate(v[5]) };
						break;
					case Kind.SvgArc:
						mapped = new U[] { converter.MapX(v[0]), converter.MapY(v[1]), converter.MapX(v[2]), converter.MapY(v[3]),
							converter.MapDeltaX(v[4]), converter.MapDeltaY(v[5]), converter.MapNegate(v[6]) };
						break;
					default:
						mapped = new U[0];
						break;
				}
				Replay<U>(builder, mapped, converter.MapFlag(flag1), converter.MapFlag(flag2));
			}

			/// <summary>
			/// The five commands every builder has are called on the builder itself; the others
			/// are recorded again by a ClipPath and drawn by a PathBuilder (which turns them into
			/// lines and curves unless a writer overrides them).
			/// </summary>
			private void Replay<U>(IPathBuilder<U> builder, U[] v, bool f1, bool f2)
			{
				switch (kind)
				{
					case Kind.LineTo:
						builder.LineTo(v[0], v[1], v[2], v[3]);
						return;
					case Kind.ResetToOrigin:
						builder.ResetToOrigin();
						return;
				}
				ClipPath<U> path = builder as ClipPath<U>;
				if (path != null)
				{
					switch (kind)
					{
						case Kind.CubicCurveTo: path.CubicCurveTo(v[0], v[1], v[2], v[3], v[4], v[5]); break;
						case Kind.Circle: path.AddCircle(v[0], v[1], v[2]); break;
						case Kind.Arc: path.AddArc(v[0], v[1], v[2], v[3], v[4], f1); break;
						case Kind.Rectangle: path.AddRectangle(v[0], v[1], v[2], v[3]); break;
						case Kind.RoundedRectangle: path.AddRoundedRectangle(v[0], v[1], v[2], v[3], v[4], v[5], f1); break;
						case Kind.SvgArc: path.AddSvgArc(v[0], v[1], v[2], v[3], v[4], v[5], v[6], f1, f2); break;
						case Kind.QuadraticCurveTo: path.QuadraticCurveTo(v[0], v[1], v[2], v[3]); break;
						case Kind.ClosePath: path.ClosePath(); break;
					}
					return;
				}
				PathSinkBuilder<U> sinkBuilder = builder as PathSinkBuilder<U>;
				if (sinkBuilder != null)
				{
					IPathSink<U> sink = sinkBuilder.Sink;
					switch (kind)
					{
						case Kind.CubicCurveTo: sink.RoundedRect(v[0], v[1], v[2], v[3], v[4], v[5]); break;
						case Kind.Circle: sink.Circle(v[0], v[1], v[2]); break;
						case Kind.Arc: sink.Arc(v[0], v[1], v[2], v[3], v[4], f1); break;
						case Kind.Rectangle: sink.Ellipse(v[0], v[1], v[2], v[3]); break;
						case Kind.RoundedRectangle: sink.EllipticArc(v[0], v[1], v[2], v[3], v[4], v[5], f1); break;
						case Kind.SvgArc: sink.ArcTo(v[0], v[1], v[2], v[3], v[4], v[5], v[6], f1, f2); break;
						case Kind.QuadraticCurveTo: sink.QuadTo(v[0], v[1], v[2], v[3]); break;
						case Kind.ClosePath: sink.EndPath(); break;
					}
					return;
				}
				PathBuilder target = builder as PathBuilder;
				if (target == null)
					throw new NotSupportedException("The builder cannot take the command " + kind + ".");
				double[] d = new double[v.Length];
				for (int i = 0; i < v.Length; i++)
					d[i] = (double)(object)v[i];
				switch (kind)
				{
					case Kind.CubicCurveTo: target.CubicCurveTo(d[0], d[1], d[2], d[3], d[4], d[5]); break;
					case Kind.Circle: target.AddCircle(d[0], d[1], d[2]); break;
					case Kind.Arc: target.AddArc(d[0], d[1], d[2], d[3], d[4], f1); break;
					case Kind.Rectangle: target.AddRectangle(d[0], d[1], d[2], d[3]); break;
					case Kind.RoundedRectangle: target.AddRoundedRectangle(d[0], d[1], d[2], d[3], d[4], d[5], f1); break;
					case Kind.SvgArc: target.AddSvgArc(d[0], d[1], d[2], d[3], d[4], d[5], d[6], f1, f2); break;
					case Kind.QuadraticCurveTo: target.QuadraticCurveTo(d[0], d[1], d[2], d[3]); break;
					case Kind.ClosePath: target.ClosePath(); break;
				}
			}
		}
	}

	/// <summary>
	/// Passes PathBuilder's commands on to a sink under the sink's names (SetOrigin = MoveTo,
	/// MoveTo = LineTo, LineTo(x1, y1, x2, y2) = Rect, SetLastPoint = CurveTo, ResetToOrigin =
	/// ClosePath); ClipPath hands its shape commands to the Sink itself.
	/// </summary>
	internal sealed class PathSinkBuilder<T> : IPathBuilder<T>
	{
		private readonly IPathSink<T> sink;

		public PathSinkBuilder(IPathSink<T> sink)
		{
			this.sink = sink;
		}

		public IPathSink<T> Sink
		{
			get { return sink; }
		}

		/// <summary>The sink a builder draws into: the adapter's sink, or the builder itself.</summary>
		public static IPathSink<T> SinkOf(IPathBuilder<T> builder)
		{
			PathSinkBuilder<T> adapter = builder as PathSinkBuilder<T>;
			IPathSink<T> sink = adapter != null ? adapter.sink : builder as IPathSink<T>;
			if (sink == null)
				throw new NotSupportedException("The builder cannot take a path effect.");
			return sink;
		}

		public void SetOrigin(T x, T y) { sink.MoveTo(x, y); }
		public void MoveTo(T x, T y) { sink.LineTo(x, y); }
		public void LineTo(T x1, T y1, T x2, T y2) { sink.Rect(x1, y1, x2, y2); }
		public void SetLastPoint(T controlX1, T controlY1, T controlX2, T controlY2, T x, T y) { sink.CurveTo(controlX1, controlY1, controlX2, controlY2, x, y); }
		public void ResetToOrigin() { sink.ClosePath(); }
		public T LastX { get { return sink.MaxX; } set { sink.MaxX = value; } }
		public T LastY { get { return sink.MaxY; } set { sink.MaxY = value; } }
		public T OriginX { get { return sink.MinX; } set { sink.MinX = value; } }
		public T OriginY { get { return sink.MinY; } set { sink.MinY = value; } }
	}

	/// <summary>
	/// One mapping under both names: IValueMapper names by path command what IPathConverter
	/// names by role (MapMoveTo = MapX, MapLineTo = MapY, MapCurveTo = MapDeltaX, MapArcTo =
	/// MapDeltaY, MapQuadTo = MapSize, MapClose = MapNegate), as FlipMapper does.
	/// </summary>
	internal sealed class PathValueMapping<Ti, To> : IValueMapper<Ti, To>, IPathConverter<Ti, To>
	{
		private readonly IValueMapper<Ti, To> mapper;
		private readonly IPathConverter<Ti, To> converter;

		public PathValueMapping(IValueMapper<Ti, To> mapper)
		{
			this.mapper = mapper;
		}

		public PathValueMapping(IPathConverter<Ti, To> converter)
		{
			this.converter = converter;
		}

		public To MapX(Ti value) { return mapper != null ? mapper.MapMoveTo(value) : converter.MapX(value); }
		public To MapY(Ti value) { return mapper != null ? mapper.MapLineTo(value) : converter.MapY(value); }
		public To MapDeltaX(Ti value) { return mapper != null ? mapper.MapCurveTo(value) : converter.MapDeltaX(value); }
		public To MapDeltaY(Ti value) { return mapper != null ? mapper.MapArcTo(value) : converter.MapDeltaY(value); }
		public To MapSize(Ti value) { return mapper != null ? mapper.MapQuadTo(value) : converter.MapSize(value); }
		public To MapNegate(Ti value) { return mapper != null ? mapper.MapClose(value) : converter.MapNegate(value); }
		public bool MapFlag(bool value) { return mapper != null ? mapper.MapFlag(value) : converter.MapFlag(value); }
		public To MapMoveTo(Ti value) { return MapX(value); }
		public To MapLineTo(Ti value) { return MapY(value); }
		public To MapCurveTo(Ti value) { return MapDeltaX(value); }
		public To MapArcTo(Ti value) { return MapDeltaY(value); }
		public To MapQuadTo(Ti value) { return MapSize(value); }
		public To MapClose(Ti value) { return MapNegate(value); }
	}
}
