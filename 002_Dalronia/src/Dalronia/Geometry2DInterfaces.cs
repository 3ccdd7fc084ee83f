using System;
using Dalronia.Xml;

namespace Dalronia
{
	/// <summary>
	/// A shape given by four corners in order (Rectangle2 and Quad): its bounding box and its image
	/// under a scale and a shift of each axis.
	/// </summary>
	internal interface IGeometry
	{
		double X1 { get; }
		double Y1 { get; }
		double X2 { get; }
		double Y2 { get; }
		double X3 { get; }
		double Y3 { get; }
		double X4 { get; }
		double Y4 { get; }

		Rectangle2 BBox { get; }

		IGeometry Transform(double scaleX, double scaleY, double offsetX, double offsetY);
	}

	/// <summary>
	/// Marks an area that can stand as a shape (Rectangle2).
	/// </summary>
	internal interface IShape
	{
	}
}

namespace Dalronia.Publisher.Helpers
{
	/// <summary>
	/// The token reader calls of Rectangle2.TryParse on the attribute text reader (ParseContext).
	/// </summary>
	internal static class TokenReaderExtensions
	{
		/// <summary>
		/// Skips white space and a comma between numbers; false when the text ends.
		/// </summary>
		public static bool HasMore(this ParseContext reader, ref int position)
		{
			return reader.SkipSeparators(ref position);
		}

		public static bool TryReadNumber(this ParseContext reader, ref int position, out double result)
		{
			return reader.TryReadDouble(ref position, out result);
		}
	}
}
