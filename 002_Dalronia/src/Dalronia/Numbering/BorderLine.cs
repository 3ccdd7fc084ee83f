using Dalronia.Drawing.Colors;
using Dalronia.Xml.Attributes;

namespace Dalronia.Numbering
{
	/// <summary>
	/// One border line of a WordprocessingML border element (w:top, w:bdr, ...): its line type
	/// code (106 "nil", 107 "none", 139 "single" ...), width in eighths of a point (w:sz), spacing
	/// (w:space), shadow flag and colour. Two lines are equal when all five agree, so styles can
	/// compare their box borders with ==; callers that test for null compare through object.
	/// </summary>
	internal partial class BorderLine
	{
		public AttributeValue Type;
		public double Width;
		public double Space;
		public bool Shadow;
		public ColorValue Color;

		/// <summary>
		/// The width as the style reader stores it (w:sz, eighths of a point).
		/// </summary>
		public double Size
		{
			get { return Width; }
			set { Width = value; }
		}

		public static bool operator ==(BorderLine a, BorderLine b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.Equals(b);
		}

		public static bool operator !=(BorderLine a, BorderLine b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			BorderLine other = obj as BorderLine;
			if (ReferenceEquals(other, null)) return false;
			int type = ReferenceEquals(Type, null) ? 0 : Type.Type;
			int otherType = ReferenceEquals(other.Type, null) ? 0 : other.Type.Type;
			return type == otherType && Width == other.Width && Space == other.Space
				&& Shadow == other.Shadow && object.Equals(Color, other.Color);
		}

		public override int GetHashCode()
		{
			int type = ReferenceEquals(Type, null) ? 0 : Type.Type;
			return type ^ Width.GetHashCode() ^ (Space.GetHashCode() << 3) ^ (Shadow ? 1 << 7 : 0);
		}
	}

	/// <summary>
	/// The border lines of a box (w:pBdr, w:tblBorders ...): its four sides, the start and end
	/// lines and the inside line. A box made from one line (w:bdr) has that line on all four sides.
	/// </summary>
	internal class Box
	{
		public BorderLine Top;
		public BorderLine Bottom;
		public BorderLine Left;
		public BorderLine Right;
		public BorderLine Start;
		public BorderLine End;
		public BorderLine Inside;

		public Box()
		{
		}

		public Box(BorderLine line)
		{
			Top = line;
			Bottom = line;
			Left = line;
			Right = line;
		}
	}
}
