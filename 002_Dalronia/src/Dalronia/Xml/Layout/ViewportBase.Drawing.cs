using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Drawing
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ConversionMode = Dalronia.Xml.Attributes.FillRule;

	/// <summary>
	/// The drawing half of ViewportBase, written from the contexts that derive from it (Xml/Layout's
	/// DrawingContext, the chart ShapeRenderer): the current point of the path being drawn, the
	/// mapper that turns drawing coordinates into the target's, and the evaluation of lengths and
	/// angles against the viewport (the unit tables the subclass fills in, the viewport extent per
	/// axis for percentages, the font size for em).
	/// </summary>
	public abstract partial class ViewportBase : IAttributeEvaluator, IValueMapper<LengthAttribute, double>
	{
		/// <summary>
		/// The extent a percentage is taken of: an axis of the viewport, its normalised diagonal (R),
		/// or the full turn for angles.
		/// </summary>
		public enum CoordinateType
		{
			X,
			Y,
			Width,
			Height,
			R,
			Angle
		}

		/// <summary>
		/// Maps drawing coordinates into the target's: MapMoveTo maps an x, MapLineTo a y, MapCurveTo
		/// a width, MapArcTo a height, MapQuadTo a size, MapClose an angle.
		/// </summary>
		internal IValueMapper<double, double> Mapper;

		/// <summary>
		/// Points per unit of each length kind (Scale is the point itself).
		/// </summary>
		protected IDictionary<AttributeKind, double> LengthFactors;

		/// <summary>
		/// Radians per unit of each angle kind.
		/// </summary>
		protected IDictionary<AttributeKind, double> AngleFactors;

		protected double currentX;
		protected double currentY;
		protected double originX;
		protected double originY;

		/// <summary>
		/// The extent a percentage on the given axis is taken of; NaN (unresolved) unless a
		/// subclass supplies it.
		/// </summary>
		protected virtual double GetCoordinateValue(CoordinateType coordinateType)
		{
			return double.NaN;
		}

		/// <summary>
		/// The font size an em is taken of; NaN unless a subclass supplies it.
		/// </summary>
		protected virtual double GetFontSize()
		{
			return double.NaN;
		}

		protected void MapPoint(ref double x, ref double y)
		{
			x = Mapper.MapMoveTo(x);
			y = Mapper.MapLineTo(y);
		}

		public virtual void MoveTo(double x, double y)
		{
			currentX = originX = x;
			currentY = originY = y;
		}

		public virtual void LineTo(double x, double y)
		{
			currentX = x;
			currentY = y;
		}

		public virtual void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			currentX = x3;
			currentY = y3;
		}

		/// <summary>
		/// Closing a subpath brings the current point back to where the subpath began.
		/// </summary>
		public virtual void ClosePath()
		{
			currentX = originX;
			currentY = originY;
		}

		public virtual void EndClip()
		{
		}

		/// <summary>
		/// The factor that turns a value of one kind into another; context is the CoordinateType
		/// the value is measured on. Angles go through radians, lengths through points (Scale):
		/// source to base divided by target to base. A kind with no entry gives NaN.
		/// </summary>
		public virtual double GetScaledValue(AttributeKind from, AttributeKind to, object context)
		{
			double result = 1d;
			CoordinateType axis = (CoordinateType)context;
			if (axis == CoordinateType.Angle)
			{
				if (to == AttributeKind.Radian)
				{
					if (from == to || AngleFactors.TryGetValue(from, out result))
						return result;
					return double.NaN;
				}
				return GetScaledValue(from, AttributeKind.Radian, context) / GetScaledValue(to, AttributeKind.Radian, context);
			}
			if (to == AttributeKind.Scale)
			{
				if (from == to)
					return result;
				// A percentage is taken of the viewport extent on the axis, an em of the font size.
				if (from == AttributeKind.Percent)
					return GetCoordinateValue(axis) / 100d;
				if (from == AttributeKind.Em)
					return GetFontSize();
				if (LengthFactors.TryGetValue(from, out result))
					return result;
				return double.NaN;
			}
			return GetScaledValue(from, AttributeKind.Scale, context) / GetScaledValue(to, AttributeKind.Scale, context);
		}

		/// <summary>
		/// Products and quotients of units follow the built-in rules.
		/// </summary>
		public virtual double GetOperandValue(AttributeKind source, AttributeKind target, ConversionMode mode, out AttributeKind to, object context)
		{
			return UnitMath.ConvertFallback(source, target, mode, out to, this, context);
		}

		public virtual IAttribute SelectAttribute(IAttribute[] candidates, Tag tag, object context)
		{
			return UnitMath.EvaluateFunction(candidates, tag, this, context);
		}

		public double MapMoveTo(LengthAttribute value)
		{
			return Mapper.MapMoveTo(value.GetLength(AttributeKind.Scale, this, CoordinateType.X));
		}

		public double MapLineTo(LengthAttribute value)
		{
			return Mapper.MapLineTo(value.GetLength(AttributeKind.Scale, this, CoordinateType.Y));
		}

		public double MapCurveTo(LengthAttribute value)
		{
			return Mapper.MapCurveTo(value.GetLength(AttributeKind.Scale, this, CoordinateType.Width));
		}

		public double MapArcTo(LengthAttribute value)
		{
			return Mapper.MapArcTo(value.GetLength(AttributeKind.Scale, this, CoordinateType.Height));
		}

		public double MapQuadTo(LengthAttribute value)
		{
			return Mapper.MapQuadTo(value.GetLength(AttributeKind.Scale, this, CoordinateType.R));
		}

		/// <summary>
		/// An angle, read in degrees.
		/// </summary>
		public double MapClose(LengthAttribute value)
		{
			return Mapper.MapClose(value.GetLength(AttributeKind.Degree, this, CoordinateType.Angle));
		}

		public bool MapFlag(bool value)
		{
			return Mapper.MapFlag(value);
		}
	}
}
