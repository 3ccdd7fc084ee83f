namespace Dalronia.SVG
{
	using Dalronia.Xml;

	/// <summary>
	/// A coordinate or length that may be negative (x, y, cx, cy, refX, x1 and the like).
	/// </summary>
	internal class CoordinateAttribute : LengthAttribute
	{
		public CoordinateAttribute(XmlLoader context) : base(context)
		{
		}

		public CoordinateAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public CoordinateAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}
	}
}
