/*
 * Formats one to four values into a string by filling a fresh TextBuilder and returning its text.
 * Each arity has a Format variant that calls the builder's Append and a FormatDirect variant that
 * calls n3BF0 with the same arguments.
 */
namespace Dalronia {
	internal static class StringFormat
	{
		/// <summary>
		/// Arguments stay typed by generic parameter rather than object, so value types reach the
		/// builder without boxing at this call.
		/// </summary>
		public static string Format<A>(string format, A a) {
			TextBuilder builder = new TextBuilder();
			builder.Append<A>(format, a);
			return builder.ToString();
		}

		public static string FormatDirect<A>(string format, A a) {
			TextBuilder builder = new TextBuilder();
			builder.n3BF0<A>(format, a);
			return builder.ToString();
		}

		public static string Format<A, B>(string format, A a, B b) {
			TextBuilder builder = new TextBuilder();
			builder.Append<A, B>(format, a, b);
			return builder.ToString();
		}

		public static string FormatDirect<A, B>(string format, A a, B b) {
			TextBuilder builder = new TextBuilder();
			builder.n3BF0<A, B>(format, a, b);
			return builder.ToString();
		}

		public static string Format<A, B, C>(string format, A a, B b, C c) {
			TextBuilder builder = new TextBuilder();
			builder.Append<A, B, C>(format, a, b, c);
			return builder.ToString();
		}

		public static string FormatDirect<A, B, C>(string format, A a, B b, C c) {
			TextBuilder builder = new TextBuilder();
			builder.n3BF0<A, B, C>(format, a, b, c);
			return builder.ToString();
		}

		public static string Format<A, B, C, D>(string format, A a, B b, C c, D d) {
			TextBuilder builder = new TextBuilder();
			builder.Append<A, B, C, D>(format, a, b, c, d);
			return builder.ToString();
		}

		public static string FormatDirect<A, B, C, D>(string format, A a, B b, C c, D d) {
			TextBuilder builder = new TextBuilder();
			builder.n3BF0<A, B, C, D>(format, a, b, c, d);
			return builder.ToString();
		}
	}
}
