namespace Dalronia.Pdf
{
	using System;

	/// <summary>
	/// Writes a date as a PDF date string: D:YYYYMMDDHHmmSS followed by the offset from UT
	/// (Z, or +HH'mm' / -HH'mm').
	/// </summary>
	internal sealed class PdfDateFormatter
	{
		private PdfDateFormatter() { }

		public static string Format(DateTime date)
		{
			string text = "D:" + date.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
			if (date.Kind == DateTimeKind.Utc)
				return text + "Z";
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);
			if (offset == TimeSpan.Zero)
				return text + "Z";
			return text + (offset < TimeSpan.Zero ? "-" : "+") + Math.Abs(offset.Hours).ToString("00") + "'" + Math.Abs(offset.Minutes).ToString("00") + "'";
		}
	}
}
