/*
 * Formats text in a single call: each method creates a new FormatBuilder, applies the matching
 * Append or AppendFormatted overload to the format and arguments, and returns the result as a
 * string. Format supports plain "{n}" placeholders, while FormatSpec also accepts item formats
 * such as "{0:x4}" or "{1:f2}".
 */
using System.Linq;

namespace Dalronia {
    public static class StringFormatter {
        public static string Format<A>(string format, A arg0) {
            // Each call's builder starts with 10 chars and no CapacityExceeded handler, so it
            // grows by doubling as needed. A FormatException from the builder reaches the caller
            // unchanged.
            var builder = new FormatBuilder();
            builder.Append(format, arg0);
            return builder.ToString();
        }

        /// <summary>
        /// Item formats are handled only for int and double arguments. Any other argument type
        /// given a non-empty item format throws FormatException.
        /// </summary>
        public static string FormatSpec<A>(string format, A arg0) {
            var builder = new FormatBuilder();
            builder.AppendFormatted(format, arg0);
            return builder.ToString();
        }

        public static string Format<A, B>(string format, A arg0, B arg1) {
            var builder = new FormatBuilder();
            builder.Append(format, arg0, arg1);
            return builder.ToString();
        }

        public static string FormatSpec<A, B>(string format, A arg0, B arg1) {
            var builder = new FormatBuilder();
            builder.AppendFormatted(format, arg0, arg1);
            return builder.ToString();
        }

        public static string Format<A, B, C>(string format, A arg0, B arg1, C arg2) {
            var builder = new FormatBuilder();
            builder.Append(format, arg0, arg1, arg2);
            return builder.ToString();
        }

        public static string FormatSpec<A, B, C>(string format, A arg0, B arg1, C arg2) {
            var builder = new FormatBuilder();
            builder.AppendFormatted(format, arg0, arg1, arg2);
            return builder.ToString();
        }

        public static string Format<A, B, C, D>(string format, A arg0, B arg1, C arg2, D arg3) {
            var builder = new FormatBuilder();
            builder.Append(format, arg0, arg1, arg2, arg3);
            return builder.ToString();
        }

        public static string FormatSpec<A, B, C, D>(string format, A arg0, B arg1, C arg2, D arg3) {
            var builder = new FormatBuilder();
            builder.AppendFormatted(format, arg0, arg1, arg2, arg3);
            return builder.ToString();
        }
    }
}
