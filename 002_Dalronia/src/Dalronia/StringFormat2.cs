/*
 * Formats one to four generic arguments into a string by creating a new TextBuilder for each call,
 * so no builder is shared between calls.
 */
namespace Dalronia {
	internal static class StringFormat2 {

		/// <summary>
		/// Format passes the arguments to Append and FormatLine passes them to AppendFormatted;
		/// both then return the builder's text.
		/// </summary>
		public static string Format<A>(string format, A a) { var sb = new TextBuilder(); sb.Append(format, a); return sb.ToString(); }
		public static string FormatLine<A>(string format, A a) { var sb = new TextBuilder(); sb.AppendFormatted(format, a); return sb.ToString(); }

		public static string Format<A, B>(string format, A a, B b) { var sb = new TextBuilder(); sb.Append(format, a, b); return sb.ToString(); }
		public static string FormatLine<A, B>(string format, A a, B b) { var sb = new TextBuilder(); sb.AppendFormatted(format, a, b); return sb.ToString(); }

		public static string Format<A, B, C>(string format, A a, B b, C c) { var sb = new TextBuilder(); sb.Append(format, a, b, c); return sb.ToString(); }
		public static string FormatLine<A, B, C>(string format, A a, B b, C c) { var sb = new TextBuilder(); sb.AppendFormatted(format, a, b, c); return sb.ToString(); }

		public static string Format<A, B, C, D>(string format, A a, B b, C c, D d) { var sb = new TextBuilder(); sb.Append(format, a, b, c, d); return sb.ToString(); }
		public static string FormatLine<A, B, C, D>(string format, A a, B b, C c, D d) { var sb = new TextBuilder(); sb.AppendFormatted(format, a, b, c, d); return sb.ToString(); }
		
	}
}
