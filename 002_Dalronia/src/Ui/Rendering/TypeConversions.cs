/*
 * Converts Size, Point and decimal values to and from strings with the framework's type converters
 * and the invariant culture, so the text does not depend on the current culture. The class cannot
 * be instantiated; every member is static, and each value type shares one converter.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Ui.Rendering
{
	public sealed class TypeConversions
	{
		private TypeConversions()
		{
		}

		// Static data members first
		private static SizeConverter sizeConverter = new SizeConverter();
		private static PointConverter pointConverter = new PointConverter();
		private static DecimalConverter decimalConverter = new DecimalConverter();
		/// <summary>
		/// Same type as typeof(string); it is the target of every ConvertTo call.
		/// </summary>
		private static Type stringType = Type.GetType("System.String");

		public static string SizeToString(Size size)
		{
			return (string)sizeConverter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, size, stringType);
		}

		public static Size StringToSize(string str)
		{
			return (Size)sizeConverter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, str);
		}

		public static string PointToString(Point pt)
		{
			return (string)pointConverter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, pt, stringType);
		}

		public static Point StringToPoint(string str)
		{
			return (Point)pointConverter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, str);
		}

		public static string DecimalToString(decimal value)
		{
			return (string)decimalConverter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, stringType);
		}

		/// <summary>
		/// Parsing tries the invariant culture first and retries with the current culture on any
		/// exception. This lets "1,5" read as 1.5 under a culture that uses a comma as its decimal
		/// separator. If the retry also fails, its exception propagates.
		/// </summary>
		public static decimal StringToDecimal(string str)
		{
			try
			{
				return (decimal)decimalConverter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, str);
			}
			catch(Exception)
			{
				// Then try using the current local information
				return (decimal)decimalConverter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentCulture, str);
			}
		}
	}
}
