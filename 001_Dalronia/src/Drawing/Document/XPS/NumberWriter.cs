/*
 * Formats numbers as text by building the digits by hand into a StringBuilder, so the decimal
 * point is always '.' whatever the culture. A double gets at most the requested number of
 * decimals, with the last digit rounded, any carry pushed left and trailing zeros removed. The
 * array, rectangle and path helpers all route through that writer and add separators or path
 * commands between the values.
 */
using System;
using System.Text;

using Dalronia.Pdf;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.XPS
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class NumberWriter
	{
		/// <summary>
		/// writes a double value into StringBuilder as text, with up to the given number of decimal digits
		/// </summary>
		internal static void Write(double value, StringBuilder dest, int decimals)
		{
			if (value < 0)
			{
				dest.Append('-');
				value = -value;
			}

			int digitCount = 0;
			// start marks the first digit after any minus sign, so a carry that runs past every
			// digit inserts '1' there; for example, -9.96 with 1 decimal becomes -10.
			int start = dest.Length;
			int intPart = (int)value;
			value -= intPart;
			// Digits come out least significant first and are reversed in place below; for
			// example, 305 is appended as 503 and then swapped to 305.
			for (; intPart > 0; intPart /= 10)
			{
				dest.Append((char)('0' + intPart % 10));
				digitCount++;
			}

			if (digitCount > 0)
			{
				for (int left = dest.Length - digitCount, right = dest.Length - 1; left < right; left++, right--)
				{
					char tmp = dest[left];
					dest[left] = dest[right];
					dest[right] = tmp;
				}
			}
			else
			{
				// An integer part of zero still writes 0, so 0.25 starts as 0.
				dest.Append('0');
			}

			if (value > 0 && decimals > 0)
			{
				dest.Append('.');

				// The first decimals-1 digits are cut off, not rounded, unless the last digit carries
				// into them. Only the last digit is
				// rounded. For example, 3.75 with decimals 2 gives 7.5, written as 7, then 75,
				// rounded and written as 5, so the result is "3.75".
				for (int i = 1; i < decimals; i++)
				{
					value *= 10;
					intPart = (int)value;
					dest.Append((char)('0' + intPart % 10));
				}
				value *= 10;
				intPart = (int)Math.Round(value);
				dest.Append((char)('0' + intPart % 10));
				// A rounded last digit of 0 whose truncated digit was 9 means rounding carried, so
				// the carry walks left, turning 9s into 0 and skipping the point. For 0.96 with 1
				// decimal, 9.6 rounds to 10, giving 0.0; the carry turns this into 1.0, and
				// trimming leaves 1.
				if (intPart % 10 == 0 && (int)value % 10 == 9)
				{
					int p = dest.Length - 2;
					while (p >= start && (dest[p] == '9' || dest[p] == '.'))
					{
						if (dest[p] == '9')
							dest[p] = '0';
						p--;
					}
					if (p >= start)
						dest[p] = (char)(dest[p] + 1);
					else
						dest.Insert(start, '1');
				}
				#region remove tail zeros
				// Trims trailing zeros, and the point as well if only zeros followed it; this runs
				// only after a point was written, so the walk stops at that point at the latest.
				int pos = dest.Length - 1;
				while (pos >= 0)
				{
					switch (dest[pos])
					{
						case '0':
							pos--;
							break;
						case '.':
							dest.Remove(pos, dest.Length - pos);
							pos = -1;
							break;
						default:
							pos++;
							dest.Remove(pos, dest.Length - pos);
							pos = -1;
							break;
					}
				}
				#endregion
			}
		}

		/// <summary>
		/// Uses the same digit reversal as the double writer; zero writes 0.
		/// </summary>
		internal static void Write(int value, StringBuilder dest)
		{
			if (value < 0)
			{
				dest.Append('-');
				value = -value;
			}

			int digitCount = 0;
			for (; value > 0; value /= 10)
			{
				dest.Append((char)('0' + value % 10));
				digitCount++;
			}
			if (digitCount > 0)
			{
				for (int left = dest.Length - digitCount, right = dest.Length - 1; left < right; left++, right--)
				{
					char tmp = dest[left];
					dest[left] = dest[right];
					dest[right] = tmp;
				}
				return;
			}
			dest.Append('0');
		}

		/// <summary>
		/// The separator goes only between values; an empty array throws IndexOutOfRangeException
		/// at the final write.
		/// </summary>
		internal static void Write(double[] values, StringBuilder dest, int decimals, string separator)
		{
			for (int i = 0; i < values.Length - 1; i++)
			{
				NumberWriter.Write(values[i], dest, decimals);
				dest.Append(separator);
			}
			NumberWriter.Write(values[values.Length - 1], dest, decimals);
		}

		/// <summary>
		/// The order is Left, Bottom, Width, Height, joined by commas.
		/// </summary>
		internal static void Write(Rectangle2 value, StringBuilder dest, int decimals)
		{
			NumberWriter.Write(value.Left, dest, decimals);
			dest.Append(',');
			NumberWriter.Write(value.Bottom, dest, decimals);
			dest.Append(',');
			NumberWriter.Write(value.Width, dest, decimals);
			dest.Append(',');
			NumberWriter.Write(value.Height, dest, decimals);
		}

		internal static string ToString(Rectangle2 value, int decimals)
		{
			StringBuilder builder = new StringBuilder();
			NumberWriter.Write(value, builder, decimals);
			return builder.ToString();
		}

		internal static string ToString(double value, int decimals)
		{
			StringBuilder builder = new StringBuilder();
			NumberWriter.Write(value, builder, decimals);
			return builder.ToString();
		}

		internal static string ToString(double[] values, int decimals, string separator)
		{
			StringBuilder builder = new StringBuilder();
			NumberWriter.Write(values, builder, decimals, separator);
			return builder.ToString();
		}

		/// <summary>
		/// Traces the rectangle as one closed path: move to the left-bottom corner, across to
		/// Right, up to Top and back to Left, after which Z closes the side down to the start.
		/// </summary>
		internal static string ToPathData(Rectangle2 rect, int decimals)
		{
			StringBuilder path = new StringBuilder();
			path.Append("M ");
			NumberWriter.Write(rect.Left, path, decimals);
			path.Append(',');
			NumberWriter.Write(rect.Bottom, path, decimals);
			path.Append(" H ");
			NumberWriter.Write(rect.Right, path, decimals);
			path.Append(" V ");
			NumberWriter.Write(rect.Top, path, decimals);
			path.Append(" H ");
			NumberWriter.Write(rect.Left, path, decimals);
			path.Append(" Z");

			return path.ToString();
		}

		/// <summary>
		/// Moves to the first corner, draws lines through the other three corners in order, and
		/// closes back with Z.
		/// </summary>
		internal static string ToPathData(Quadrilateral quad, int decimals)
		{
			StringBuilder path = new StringBuilder();
			path.Append("M ");
			NumberWriter.Write(quad.X1, path, decimals);
			path.Append(',');
			NumberWriter.Write(quad.Y1, path, decimals);
			path.Append(" L ");
			NumberWriter.Write(quad.X2, path, decimals);
			path.Append(',');
			NumberWriter.Write(quad.Y2, path, decimals);
			path.Append(" L ");
			NumberWriter.Write(quad.X3, path, decimals);
			path.Append(',');
			NumberWriter.Write(quad.Y3, path, decimals);
			path.Append(" L ");
			NumberWriter.Write(quad.X4, path, decimals);
			path.Append(',');
			NumberWriter.Write(quad.Y4, path, decimals);
			path.Append(" Z");

			return path.ToString();
		}
	}
}
