/*
 * PositionAttribute holds a pair of lengths, used either as an x/y point or as a width/height
 * size. The accessors resolve the pair to points on the matching axis. The parameterless
 * constructor leaves both lengths null.
 */
using System;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Shapes.Attributes {
	class PositionAttribute : BaseAttribute, IEquatable<BaseAttribute> {
		public readonly LengthAttribute X, Y;
		public PositionAttribute() { }
		public PositionAttribute(LengthAttribute x, LengthAttribute y) {
			X = x;
			Y = y;
		}
		public PositionAttribute(double x, double y) {
			X = new LengthValue(x);
			Y = new LengthValue(y);
		}
		public double GetXLength(LengthContext context) { return X.GetLength(LengthUnit.Point, context, Drawing.Dimension.Axis.X); }
		public double GetYLength(LengthContext context) { return Y.GetLength(LengthUnit.Point, context, Drawing.Dimension.Axis.Y); }
		public double GetWidthLength(LengthContext context) { return X.GetLength(LengthUnit.Point, context, Drawing.Dimension.Axis.Width); }
		public double GetHeightLength(LengthContext context) { return Y.GetLength(LengthUnit.Point, context, Drawing.Dimension.Axis.Height); }
		/// <summary>
		/// A fixed type code shared by every instance.
		/// </summary>
		public int Type { get { return -5; } }
		/// <summary>
		/// Writes the two lengths as "x,y".
		/// </summary>
		public void ToString(TextBuilder builder) { builder.Append(X.ToString()); builder.Append(','); builder.Append(Y.ToString()); }
		public bool Equals(BaseAttribute other) {
			PositionAttribute position = other as PositionAttribute;
			if(position == null) { return false; }
			// Uses the non-short-circuit & operator, so both coordinates are compared, and both
			// must match for equality.
			return X.Equals(position.X) & Y.Equals(position.Y);
		}
	}
}
