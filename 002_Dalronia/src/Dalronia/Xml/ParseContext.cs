using System;
using System.Globalization;
using System.Text;
using Dalronia.Collections;

namespace Dalronia.Xml
{
	/// <summary>
	/// Read-only view of an attribute value (or of a style text) that the attribute parsers read
	/// from. Positions are relative to the view; a read outside it gives '\0', which the parsers
	/// take as the end of the text.
	/// </summary>
	public abstract class ParseContext
	{
		internal abstract char CharAt(int index);

		public abstract int Length
		{
			get;
		}

		public abstract string ToString(int start, int length);

		public char this[int index]
		{
			get
			{
				if (index < 0 || index >= Length)
				{
					return '\0';
				}
				return CharAt(index);
			}
		}

		public static ParseContext Create(string text)
		{
			return new StringContext(text, 0, text.Length);
		}

		public override string ToString()
		{
			return ToString(0, Length);
		}

		public ParseContext Substring(int start, int length)
		{
			return new StringContext(ToString(start, length), 0, length);
		}

		public ParseContext Trim()
		{
			int start = 0;
			int end = Length;
			while (start < end && char.IsWhiteSpace(CharAt(start)))
			{
				start++;
			}
			while (end > start && char.IsWhiteSpace(CharAt(end - 1)))
			{
				end--;
			}
			if (start == 0 && end == Length)
			{
				return this;
			}
			return Substring(start, end - start);
		}

		/// <summary>
		/// The text in lower case with its runs of white space folded to one space and trimmed.
		/// </summary>
		public string Normalize()
		{
			StringBuilder result = new StringBuilder(Length);
			bool space = false;
			for (int i = 0; i < Length; i++)
			{
				char c = CharAt(i);
				if (char.IsWhiteSpace(c))
				{
					space = result.Length > 0;
					continue;
				}
				if (space)
				{
					result.Append(' ');
					space = false;
				}
				result.Append(char.ToLowerInvariant(c));
			}
			return result.ToString();
		}

		public int IndexOf(char value, int startIndex)
		{
			for (int i = Math.Max(startIndex, 0); i < Length; i++)
			{
				if (CharAt(i) == value)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Like IndexOf, but gives Length when the character is not found, so the caller reads '\0'
		/// there and a position past it ends the text.
		/// </summary>
		public int FindFirstIndex(char value, int startIndex)
		{
			int index = IndexOf(value, startIndex);
			return index < 0 ? Length : index;
		}

		/// <summary>
		/// The length of the identifier that starts at position (0 when none starts there).
		/// </summary>
		public int IsIdentifier(int position)
		{
			return GetIdentifierLength(position);
		}

		public string GetText(int start, int length)
		{
			return ToString(start, length);
		}

		public bool StartsWith(string value, int position)
		{
			if (position < 0 || position + value.Length > Length)
			{
				return false;
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (CharAt(position + i) != value[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Moves past white space; false when the end of the text is reached.
		/// </summary>
		public bool SkipWhitespace(ref int position)
		{
			int length = Length;
			while (position < length && char.IsWhiteSpace(CharAt(position)))
			{
				position++;
			}
			return position < length;
		}

		/// <summary>
		/// Reads white space, the separator and the white space after it. False when the separator
		/// is not there or nothing follows it.
		/// </summary>
		public bool SkipSeparator(char separator, ref int position)
		{
			if (!SkipWhitespace(ref position))
			{
				return false;
			}
			if (CharAt(position) != separator)
			{
				return false;
			}
			position++;
			return SkipWhitespace(ref position);
		}

		/// <summary>
		/// Skips white space; true when the text ends there.
		/// </summary>
		public bool IsAtEnd(ref int position)
		{
			return !SkipWhitespace(ref position);
		}

		public bool AtEnd(ref int position)
		{
			return IsAtEnd(ref position);
		}

		/// <summary>
		/// SkipWhitespace and SkipSeparator under the names the clip parser calls them by.
		/// </summary>
		public bool TrimStart(ref int position)
		{
			return SkipWhitespace(ref position);
		}

		public bool TrimStart(char separator, ref int position)
		{
			return SkipSeparator(separator, ref position);
		}

		public string ToNormalizedString()
		{
			return Normalize();
		}

		/// <summary>
		/// Reads white space and a comma if one is there, as between the numbers of a list such as
		/// a view box. False only when the text ends.
		/// </summary>
		public bool SkipSeparators(ref int position)
		{
			return SkipOptionalSeparator(',', ref position);
		}

		/// <summary>
		/// Reads white space and the separator if it is there. False only when the text ends.
		/// </summary>
		public bool SkipOptionalSeparator(char separator, ref int position)
		{
			if (!SkipWhitespace(ref position))
			{
				return false;
			}
			if (CharAt(position) == separator)
			{
				position++;
				return SkipWhitespace(ref position);
			}
			return true;
		}

		/// <summary>
		/// Length of the identifier (a letter or '_' first, then letters, digits, marks, '-', '.'
		/// and '_') that starts at position; 0 when none starts there.
		/// </summary>
		public int GetIdentifierLength(int position)
		{
			int length = Length;
			if (position < 0 || position >= length)
			{
				return 0;
			}
			int end = position;
			bool first = true;
			while (end < length)
			{
				char c = CharAt(end);
				if (c == '-' || c == '.')
				{
					if (first)
					{
						return 0;
					}
				}
				else if (c != '_')
				{
					switch (char.GetUnicodeCategory(c))
					{
					case UnicodeCategory.UppercaseLetter:
					case UnicodeCategory.LowercaseLetter:
					case UnicodeCategory.TitlecaseLetter:
					case UnicodeCategory.OtherLetter:
					case UnicodeCategory.LetterNumber:
						break;
					case UnicodeCategory.ModifierLetter:
					case UnicodeCategory.NonSpacingMark:
					case UnicodeCategory.SpacingCombiningMark:
					case UnicodeCategory.EnclosingMark:
					case UnicodeCategory.DecimalDigitNumber:
						if (first)
						{
							return 0;
						}
						break;
					default:
						return end - position;
					}
				}
				end++;
				first = false;
			}
			return end - position;
		}

		/// <summary>
		/// Reads [+-]? (digits ("." digits?)? | "." digits) ([eE][+-]? digits)? after white space.
		/// A trailing '.', 'e' or sign is left unread.
		/// </summary>
		public bool TryReadDouble(ref int position, out double result)
		{
			result = double.NaN;
			if (!SkipWhitespace(ref position))
			{
				return false;
			}
			int start = position;
			int index = position;
			if (this[index] == '+' || this[index] == '-')
			{
				index++;
			}
			int digits = index;
			while (char.IsDigit(this[index]))
			{
				index++;
			}
			bool hasDigits = index > digits;
			if (this[index] == '.')
			{
				int fraction = index + 1;
				int end = fraction;
				while (char.IsDigit(this[end]))
				{
					end++;
				}
				if (end > fraction)
				{
					hasDigits = true;
					index = end;
				}
				else if (hasDigits)
				{
					index = fraction;
				}
			}
			if (!hasDigits)
			{
				return false;
			}
			if (this[index] == 'e' || this[index] == 'E')
			{
				int exponent = index + 1;
				if (this[exponent] == '+' || this[exponent] == '-')
				{
					exponent++;
				}
				int end = exponent;
				while (char.IsDigit(this[end]))
				{
					end++;
				}
				if (end > exponent)
				{
					index = end;
				}
			}
			string number = ToString(start, index - start);
			if (number.EndsWith("."))
			{
				number = number.Substring(0, number.Length - 1);
			}
			if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				result = double.NaN;
				return false;
			}
			position = index;
			return true;
		}

		/// <summary>
		/// Reads [+-]? digits after white space; on failure position stays where it was.
		/// </summary>
		public bool TryReadInteger(ref int position, out int result)
		{
			result = 0;
			int start = position;
			if (!SkipWhitespace(ref position))
			{
				return false;
			}
			int sign = 1;
			if (this[position] == '+' || this[position] == '-')
			{
				sign = this[position] == '-' ? -1 : 1;
				position++;
			}
			int first = position;
			while (char.IsDigit(this[position]))
			{
				result = result * 10 + (this[position] - '0');
				position++;
			}
			if (position == first)
			{
				position = start;
				result = 0;
				return false;
			}
			result *= sign;
			return true;
		}

		/// <summary>
		/// Returns 0..15 and moves on by one, or -1 with position unchanged.
		/// </summary>
		public int ReadHexDigit(ref int position)
		{
			char c = this[position];
			if (c >= '0' && c <= '9')
			{
				position++;
				return c - '0';
			}
			if (c >= 'a' && c <= 'f')
			{
				position++;
				return c - 'a' + 10;
			}
			if (c >= 'A' && c <= 'F')
			{
				position++;
				return c - 'A' + 10;
			}
			return -1;
		}

		/// <summary>
		/// The hash the keyword map gives to the text from start on, length characters long.
		/// </summary>
		public int GetHashCode<T>(StringKeyDictionary<T> map, int start, int length)
		{
			return map.GetHashCode(ToString(start, length), 0, length);
		}

		/// <summary>
		/// Index of the map entry for the text from start on, or -1.
		/// </summary>
		public int FindKeyword<T>(StringKeyDictionary<T> map, int start, int length, int hashCode)
		{
			return map.FindEntry(ToString(start, length), 0, length, hashCode);
		}

		/// <summary>
		/// FindKeyword under the name the value-list readers call it.
		/// </summary>
		public int IndexOf<T>(StringKeyDictionary<T> map, int start, int length, int hashCode)
		{
			return FindKeyword(map, start, length, hashCode);
		}

		/// <summary>
		/// GetIdentifierLength under the name the value-list readers call it.
		/// </summary>
		public int GetWord(int position)
		{
			return GetIdentifierLength(position);
		}

		/// <summary>
		/// SkipSeparator under the name the value-list readers call it: the given character, with
		/// white space around it, separates two items.
		/// </summary>
		public bool SkipDelimitersOrWhiteSpace(char separator, ref int position)
		{
			return SkipSeparator(separator, ref position);
		}

		/// <summary>
		/// The tag that the table holds for the text from start on, length characters long (the
		/// table adds one when it has none).
		/// </summary>
		public Tag GetItem(TagTable table, int start, int length)
		{
			return table.Intern(ToString(start, length));
		}

		public static implicit operator ParseContext(string text)
		{
			return Create(text);
		}

		public override bool Equals(object obj)
		{
			ParseContext other = obj as ParseContext;
			if (other == null || other.Length != Length)
			{
				return false;
			}
			for (int i = 0; i < Length; i++)
			{
				if (CharAt(i) != other.CharAt(i))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int result = 352654597;
			for (int i = 0; i < Length; i++)
			{
				result = ((result << 5) + result + (result >> 27)) ^ CharAt(i);
			}
			return result;
		}

		private sealed class StringContext : ParseContext
		{
			private readonly string text;
			private readonly int start;
			private readonly int length;

			public StringContext(string text, int start, int length)
			{
				this.text = text;
				this.start = start;
				this.length = length;
			}

			internal override char CharAt(int index)
			{
				return text[start + index];
			}

			public override int Length
			{
				get
				{
					return length;
				}
			}

			public override string ToString(int start, int length)
			{
				return text.Substring(this.start + start, length);
			}
		}

		/// <summary>
		/// A view over the whole text of a style sheet (or a style attribute) that the CSS parser reads.
		/// </summary>
		public sealed class CssReader : ParseContext
		{
			private readonly string text;

			public CssReader(string text)
			{
				this.text = text ?? string.Empty;
			}

			internal override char CharAt(int index)
			{
				return text[index];
			}

			public override int Length
			{
				get
				{
					return text.Length;
				}
			}

			public override string ToString(int start, int length)
			{
				return text.Substring(start, length);
			}
		}

		/// <summary>
		/// A copy of a range of a text being built (a selector, an attribute value), which its
		/// owner may fill again.
		/// </summary>
		public sealed class CssBuffer : ParseContext
		{
			private string text = string.Empty;

			public CssBuffer()
			{
			}

			public CssBuffer(StringBuilder source, int start, int length)
			{
				Assign(source, start, length);
			}

			public void Assign(StringBuilder source, int start, int length)
			{
				text = source.ToString(start, length);
			}

			internal override char CharAt(int index)
			{
				return text[index];
			}

			public override int Length
			{
				get
				{
					return text.Length;
				}
			}

			public override string ToString(int start, int length)
			{
				return text.Substring(start, length);
			}
		}

		/// <summary>
		/// A view that the tree parser fills again with each attribute value it reads.
		/// </summary>
		public sealed class ValueWriter : ParseContext
		{
			private string text = string.Empty;

			public void SetValue(string value)
			{
				text = value ?? string.Empty;
			}

			internal override char CharAt(int index)
			{
				return text[index];
			}

			public override int Length
			{
				get
				{
					return text.Length;
				}
			}

			public override string ToString(int start, int length)
			{
				return text.Substring(start, length);
			}
		}
	}
}
