using System;
using System.IO;
using System.Text;

namespace Dalronia.Core
{
	/// <summary>
	/// Splits font metric files (AFM) and the PostScript text of fonts (a CFF font's PostScript
	/// string, Type 1 dictionaries) into PostScript tokens. Integers are returned boxed as long,
	/// reals as double, names without their slash, strings with their escapes resolved and hex
	/// strings decoded; comments run to the end of the line.
	/// </summary>
	internal class AfmReader
	{
		public enum AfmToken
		{
			EndOfFile,
			Keyword,
			Integer,
			Number = Integer,
			Real,
			Name,
			String,
			HexString,
			Comment,
			ArrayStart,
			ArrayEnd,
			ProcStart,
			ProcEnd
		}

		private Stream stream;
		private int pushedBack = -1;

		public AfmReader(Stream stream)
		{
			this.stream = stream;
		}

		private int ReadChar()
		{
			if (pushedBack >= 0)
			{
				int c = pushedBack;
				pushedBack = -1;
				return c;
			}
			return stream.ReadByte();
		}

		private static bool IsWhitespace(int c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f' || c == 0;
		}

		private static bool IsDelimiter(int c)
		{
			return c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' ||
				c == '{' || c == '}' || c == '/' || c == '%';
		}

		private string ReadRegular(int first)
		{
			StringBuilder text = new StringBuilder();
			int c = first;
			while (c >= 0 && !IsWhitespace(c) && !IsDelimiter(c))
			{
				text.Append((char)c);
				c = ReadChar();
			}
			if (c >= 0 && IsDelimiter(c))
				pushedBack = c;
			return text.ToString();
		}

		private string ReadString()
		{
			StringBuilder text = new StringBuilder();
			int depth = 1;
			int c;
			while ((c = ReadChar()) >= 0)
			{
				if (c == '(')
					depth++;
				else if (c == ')')
				{
					if (--depth == 0)
						break;
				}
				else if (c == '\\')
				{
					c = ReadChar();
					switch (c)
					{
						case 'n': c = '\n'; break;
						case 'r': c = '\r'; break;
						case 't': c = '\t'; break;
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case '\r':
							c = ReadChar();
							if (c != '\n')
								pushedBack = c;
							continue;
						case '\n':
							continue;
						default:
							if (c >= '0' && c <= '7')
							{
								int value = c - '0';
								for (int i = 0; i < 2; i++)
								{
									c = ReadChar();
									if (c < '0' || c > '7')
									{
										pushedBack = c;
										break;
									}
									value = value * 8 + (c - '0');
								}
								c = value & 0xff;
							}
							break;
					}
					if (c < 0)
						break;
				}
				text.Append((char)c);
			}
			return text.ToString();
		}

		private static int HexValue(int c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}

		private string ReadHexString()
		{
			StringBuilder text = new StringBuilder();
			int high = -1;
			int c;
			while ((c = ReadChar()) >= 0 && c != '>')
			{
				int digit = HexValue(c);
				if (digit < 0)
					continue;
				if (high < 0)
					high = digit;
				else
				{
					text.Append((char)(high * 16 + digit));
					high = -1;
				}
			}
			// An odd last digit is completed with 0.
			if (high >= 0)
				text.Append((char)(high * 16));
			return text.ToString();
		}

		private static bool TryNumber(string text, ref object value)
		{
			long integer;
			if (long.TryParse(text, System.Globalization.NumberStyles.AllowLeadingSign,
				System.Globalization.CultureInfo.InvariantCulture, out integer))
			{
				value = integer;
				return true;
			}
			int hash = text.IndexOf('#');
			if (hash > 0)
			{
				// radix#digits
				int radix;
				if (int.TryParse(text.Substring(0, hash), out radix) && radix >= 2 && radix <= 36)
				{
					long result = 0;
					for (int i = hash + 1; i < text.Length; i++)
					{
						int digit = Char.IsDigit(text[i]) ? text[i] - '0' : Char.IsLetter(text[i]) ? Char.ToLower(text[i]) - 'a' + 10 : 99;
						if (digit >= radix)
							return false;
						result = result * radix + digit;
					}
					value = result;
					return hash + 1 < text.Length;
				}
				return false;
			}
			double real;
			if (text.Length > 0 && (Char.IsDigit(text[0]) || text[0] == '-' || text[0] == '+' || text[0] == '.') &&
				double.TryParse(text, System.Globalization.NumberStyles.Float,
				System.Globalization.CultureInfo.InvariantCulture, out real))
			{
				value = real;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the next token; value gets its content (null for the brackets and at the end).
		/// </summary>
		public AfmToken ReadToken(ref object value)
		{
			int c;
			do
			{
				c = ReadChar();
			}
			while (c >= 0 && IsWhitespace(c));
			value = null;
			switch (c)
			{
				case -1:
					return AfmToken.EndOfFile;
				case '%':
				{
					StringBuilder comment = new StringBuilder();
					while ((c = ReadChar()) >= 0 && c != '\r' && c != '\n')
						comment.Append((char)c);
					value = comment.ToString();
					return AfmToken.Comment;
				}
				case '(':
					value = ReadString();
					return AfmToken.String;
				case '<':
					c = ReadChar();
					if (c == '<')
					{
						value = "<<";
						return AfmToken.Keyword;
					}
					pushedBack = c;
					value = ReadHexString();
					return AfmToken.HexString;
				case '>':
					c = ReadChar();
					if (c != '>')
						pushedBack = c;
					value = ">>";
					return AfmToken.Keyword;
				case '[':
					return AfmToken.ArrayStart;
				case ']':
					return AfmToken.ArrayEnd;
				case '{':
					return AfmToken.ProcStart;
				case '}':
					return AfmToken.ProcEnd;
				case '/':
				{
					c = ReadChar();
					// "//name" is an immediately evaluated name; it reads as a name too.
					if (c == '/')
						c = ReadChar();
					value = ReadRegular(c);
					return AfmToken.Name;
				}
				case ')':
					value = ")";
					return AfmToken.Keyword;
			}
			string text = ReadRegular(c);
			if (TryNumber(text, ref value))
				return (value is long) ? AfmToken.Integer : AfmToken.Real;
			value = text;
			return AfmToken.Keyword;
		}

		public AfmToken Read(ref object value)
		{
			return ReadToken(ref value);
		}

		public AfmToken NextToken(ref object value)
		{
			return ReadToken(ref value);
		}

		/// <summary>
		/// The rest of the current line, without its leading and trailing blanks; the line end is
		/// read too.
		/// </summary>
		public string ReadToEndOfLine()
		{
			StringBuilder text = new StringBuilder();
			int c;
			while ((c = ReadChar()) >= 0 && c != '\r' && c != '\n')
				text.Append((char)c);
			return text.ToString().Trim();
		}

		public void SkipLine()
		{
			ReadToEndOfLine();
		}

		/// <summary>
		/// Reads on until the keyword (or, with literal, the name /key) and stops after it; false
		/// when the input ends first.
		/// </summary>
		public bool FindKey(string key, bool literal)
		{
			AfmToken wanted = literal ? AfmToken.Name : AfmToken.Keyword;
			object value = null;
			AfmToken token;
			while ((token = ReadToken(ref value)) != AfmToken.EndOfFile)
			{
				if (token == wanted && key.Equals(value))
					return true;
			}
			return false;
		}

		public bool FindKey(string key)
		{
			return FindKey(key, false);
		}

		public bool FindKeyword(string key)
		{
			return FindKey(key, false);
		}

		public bool GetItem(string key, bool literal)
		{
			return FindKey(key, literal);
		}
	}
}
