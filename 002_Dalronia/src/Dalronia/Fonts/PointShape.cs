/*
 * Holds one path element: a PathSegmentType and its points, set by the constructor and read-only
 * afterwards. Each convenience constructor chooses the type from the number of points it gets. The
 * four-argument form tags a single point as Arc and adds an index, scale and offset, which other
 * elements leave at Int32.MinValue and NaN. Equality compares the type, the points and the index
 * exactly, and the scale and offset within a small tolerance. The hash code mixes the type, index
 * and points.
 */
using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Описывает один объект графического пути
	/// </summary>
	internal class PointShape
	{
		private PathSegmentType type;
		private System.Drawing.Point[] points;
		/// <summary>
		/// Int32.MinValue here and NaN in the next two fields mark these values as unset, for every
		/// element except those built with the four-argument constructor.
		/// </summary>
		private int index = Int32.MinValue; // only for Composite Glyphs
		private double scale = Double.NaN; // only for Composite Glyphs
		private double offset = Double.NaN; // only for Composite Glyphs

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="type"><see cref="PathSegmentType"/> - Тип объекта графического пути</param>
		/// <param name="points">Массив структур <see cref="System.Drawing.Point"/> для свойств объекта графического пути</param>
		public PointShape(PathSegmentType type, System.Drawing.Point[] points)
		{
			this.type = type;
			this.points = points;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="point"></param>
		public PointShape(System.Drawing.Point point) : this(PathSegmentType.Point, new[] { point }) {}

		/// <summary>
		/// Дефолтный конструктор
		/// </summary>
		public PointShape()
		{
			// A default element is a Close with no points; it is not Empty.
			points = new System.Drawing.Point[0];
			type = PathSegmentType.Close;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="p1">Координаты</param>
		/// <param name="p2">Координаты</param>
		public PointShape(System.Drawing.Point p1, System.Drawing.Point p2) : this(PathSegmentType.Line, new[] { p1, p2 }) {}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="type"><see cref="PathSegmentType"/> - Тип объекта графического пути</param>
		/// <param name="p1">Координаты</param>
		/// <param name="p2">Координаты</param>
		public PointShape(PathSegmentType type, System.Drawing.Point p1, System.Drawing.Point p2)
			: this(type, new[] { p1, p2 }) {}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="p1">Координаты</param>
		/// <param name="p2">Координаты</param>
		/// <param name="p3">Координаты</param>
		/// <param name="p4">Координаты</param>
		public PointShape(System.Drawing.Point p1, System.Drawing.Point p2, System.Drawing.Point p3, System.Drawing.Point p4)
			: this(PathSegmentType.Bezier, new[] { p1, p2, p3, p4 }) {}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="p1">*Координаты</param>
		/// <param name="p2">*Координаты</param>
		/// <param name="p3">*Координаты</param>
		/// <param name="p4">*Координаты</param>
		/// <param name="p5">*Координаты</param>
		/// <param name="p6">*Координаты</param>
		/// <param name="p7">*Координаты</param>
		public PointShape(System.Drawing.Point p1, System.Drawing.Point p2, System.Drawing.Point p3, System.Drawing.Point p4, System.Drawing.Point p5, System.Drawing.Point p6, System.Drawing.Point p7)
			: this(PathSegmentType.Quadratic, new[] { p1, p2, p3, p4, p5, p6, p7 }) { }

		/// <summary>
		/// composite glyph path element constructor (for Glyph only)
		/// </summary>
		/// <param name="point"></param>
		/// <param name="index"></param>
		/// <param name="scale"></param>
		/// <param name="offset"></param>
		public PointShape(System.Drawing.Point point, int index, double scale, double offset)
			: this(PathSegmentType.Arc, new[] { point })
		{
			// Only this constructor sets the index, scale and offset; the type is Arc with a
			// single point.
			this.index = index;
			this.scale = scale;
			this.offset = offset;
		}

		public int Index
		{
			get { return index; }
		}

		public double Scale
		{
			get { return scale; }
		}

		public double Offset
		{
			get { return offset; }
		}

		/// <summary>
		/// Свойство, содержащее координаты объекта графического пути
		/// </summary>
		public System.Drawing.Point this[int i]
		{
			// Indices at or beyond Count give Point.Empty instead of throwing.
			get { return i < points.Length ? points[i] : System.Drawing.Point.Empty; }
		}

		/// <summary>
		/// Свойство, содержащее количество координат,
		/// хранимых в этом объекте графического пути.
		/// </summary>
		public int Count
		{
			// Point elements have 1 point, lines and the two-point typed form have 2, Bezier has
			// 4, Quadratic has 7, and Close and Empty have none.
			get { return points.Length; }
		}

		/// <summary>
		/// Свойство, содержащее тип описываемого объекта графического пути.
		/// </summary>
		public PathSegmentType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Свойство, сообщающее о том, что этот объект графического пути - пустой.
		/// </summary>
		public bool IsEmpty
		{
			// Only the Empty type counts as empty; a default Close element does not.
			get { return Type == PathSegmentType.Empty; }
		}

		/// <summary>
		/// Свойство, возвращающее экземпляр <see cref="PointShape"/>
		/// пустого объекта графического пути
		/// </summary>
		public static PointShape Empty
		{
			get { return empty; }
		}

		/// <summary>
		/// The largest difference in Scale and Offset that Equals still treats as equal.
		/// </summary>
		private static double tolerance = 0.00001;
		/// <summary>
		/// One shared instance returned by Empty. The class has no setters, so callers cannot
		/// change it.
		/// </summary>
		private static PointShape empty = new PointShape(PathSegmentType.Empty, new System.Drawing.Point[0]);

		/// <summary>
		/// проверка равенства объектов графического пути
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(PointShape other)
		{
			// The cheap checks come first. Equal Count also keeps the point loop below within both
			// arrays.
			if (other.Type != Type)
				return false;
			if (Count != other.Count)
				return false;
			// Two NaN values pass this test, because Math.Abs(NaN - NaN) > tolerance is false. So
			// plain elements that share a type and points compare equal.
			if (Index != other.Index || Math.Abs(Scale - other.Scale) > tolerance || Math.Abs(Offset - other.Offset) > tolerance)
				return false;
			for (var i = 0; i < Count; i++)
				if (this[i] != other[i])
					return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			PointShape shape = obj as PointShape;
			if (shape == null)
				return false;
			return Equals(shape);
		}

		public override int GetHashCode()
		{
			// Scale and offset are left out, so elements that Equals treats as equal within the
			// tolerance still get the same hash.
			int result = (int)type ^ index;
			for (int i = 0; i < Count; i++)
				result ^= points[i].GetHashCode();
			return result;
		}
	} // class PointShape
} // namespace Dalronia.Fonts
