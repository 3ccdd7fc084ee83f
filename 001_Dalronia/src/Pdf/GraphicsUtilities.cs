/*
 * Static helpers that resolve a file-specification object to its path and format a number in
 * octal.
 */
using System;

namespace Dalronia.Pdf
{
    internal class GraphicsUtilities
    {
        public static ArgumentOutOfRangeException CreateOutOfRangeError( string name )
        {
            return null;
        }

		public static string GetFilePath(
			PdfObject file )
		{
			ExternalResource index = new ExternalResource( file.Direct );
			if (index.IsValid)
				return index.Path;
			return "";
		}

		/// <summary>
		/// Digits are built from the least significant end, and the do-while makes 0 return "0".
		/// For 8: digit 0, then 1, giving "10".
		/// </summary>
		public static string ToOctal( long number )
		{
			string result = "";
			do
			{
				result =
					(char) (48L + number % 8L) + result;
				number /= 8L;
			}
			while (number != 0L);
			return result;
		}
    }
}
