/*
 * Presents text held in a string, in a range of a string, or in a range of a StringBuilder through
 * one abstract view, and parses tokens from it. Ranges store inclusive Start and End indices, so
 * Length is End - Start + 1 and an empty range has End one below Start. Subclasses supply
 * character access, searching, slicing, trimming and interning of names into a NameTable. The base
 * class builds on CharAt and Length to offer a cursor-style parser whose methods take and advance
 * a ref position. Equality and hashing go by content, and one hash formula is shared by every
 * variant.
 */
namespace Dalronia.Core {
	using System;
	using System.Xml;
	using System.Text;
	using System.Globalization;
	using Dalronia.Collections;
	using NameTable = Dalronia.Collections.NameTable;

	internal abstract class TextSlice {
		internal abstract char CharAt(int index);

		public abstract int Length {
			get;
		}

		public abstract Tag Capture(NameTable nameTable, int start, int length);

		public abstract int IndexOfOrEnd(char value, int startIndex);

		public abstract int IndexOf(char value, int startIndex);
		public abstract TextSlice Substring(int start, int length);

		public abstract TextSlice Trim();

		/// <summary>
		/// Lets a plain string be passed wherever a TextSlice is expected by wrapping it in a
		/// StringSlice.
		/// </summary>
		public static implicit operator TextSlice(string text) {
			return new StringSlice(text);
		}
	
		public static TextSlice Create(string text) {
			return new StringSlice(text);
		}

		public static TextSlice Create(string text, int start, int end) {
			return new RangeSlice(text, start, end);
		}

		public static TextSlice Create(StringBuilder text) {
			// End is inclusive, so an empty builder gives End -1 and Length 0. The slice indexes
			// the builder on each access, so later edits to it show through.
			return new BuilderSlice(text, 0, text.Length - 1);
		}

		/// <summary>
		/// Out-of-range indices yield '\0' instead of throwing; the parser methods below rely on
		/// this as an end-of-text marker.
		/// </summary>
		public char this[int index] {
			get {
				if (index < 0 || index >= Length) {
					return '\0';
				}
				else {
					return CharAt(index);
				}
			}
		}

		public static bool IsNullOrEmpty(TextSlice text) {
			return (text == null || text.Length == 0);
		}

		internal sealed class StringSlice : TextSlice {
			internal string Text;

			public StringSlice(string text) {
				this.Text = text;
			}

			internal override char CharAt(int index) {
				return Text[index];
			}

			public override int Length {
				get {
					return Text.Length;
				}
			}

			public override Tag Capture(NameTable nameTable, int start, int length) {
				if (Text.Length - start + 1 < length) {
					throw new ArgumentOutOfRangeException("start");
				}

				return nameTable.GetName(Text, start, length);
			}

			/// <summary>
			/// Returns the text length instead of -1 when the character is absent, so the result
			/// can serve directly as an exclusive end index.
			/// </summary>
			public override int IndexOfOrEnd(char value, int startIndex) {
				int result = Text.IndexOf(value, startIndex);

				if (result < 0) {
					return Text.Length;
				}
				else {
					return result;
				}
			}

			public override int IndexOf(char value, int startIndex) {
				int result = Text.IndexOf(value, startIndex);
				return result;
			}

			public override TextSlice Substring(int start, int length) {
				if (start > Text.Length || length < 0 || start < 0) {
					throw new ArgumentOutOfRangeException("start");
				}

				// Converts start and length to the inclusive form; length 0 gives End = start - 1,
				// an empty range.
				return new RangeSlice(Text, start, start + length-1);
			}

			/// <summary>
			/// An all-whitespace string trims to an empty range: for two spaces, start stops at 2
			/// and the end loop never runs, leaving the range 2..1 with Length 0. Text that needs
			/// no trimming returns this instead of a new slice.
			/// </summary>
			public override TextSlice Trim() {
				int start = 0;
				int end = Text.Length - 1;

				bool changed = false;

				while (start < Text.Length && Char.IsWhiteSpace(Text[start])) {
					start++;
					changed = true;
				}

				while (end > start && Char.IsWhiteSpace(Text[end])) {
					end--;
					changed = true;
				}

				if (changed) {
					return new RangeSlice(Text, start, end);
				} else {
					return this;
				}
			}

			/// <summary>
			/// The same recurrence as in the other variants, so a StringSlice and a range holding
			/// the same characters hash alike.
			/// </summary>
			public override int GetHashCode() {
				int result = 352654597;

				for (int i = 0; i < Text.Length; i++) {
					result = ((result << 5) + result + (result >> 27)) ^ Text[i];
				}

				return result;
			}

			public override String ToString() {
				return Text;
			}

			public override bool Equals(Object obj) {
				if (obj == null) {
					return false;
				}

				StringSlice other = obj as StringSlice;

				if (other != null) {
					return Text == other.Text;
				} else {
					// For other slice types this defers to their Equals, which compares a
					// StringSlice character by character.
					return obj.Equals(this);
				}
			}
		}

		internal sealed class RangeSlice : TextSlice {
			internal string Text;
			internal int Start, End;

			public RangeSlice(string text, int start, int end) {
				this.Text = text;
				this.Start = start;
				this.End = end;
			}

			internal override char CharAt(int index) {
				return Text[Start + index];
			}

			public override int Length {
				get {
					return End - Start + 1;
				}
			}

			public override Tag Capture(NameTable nameTable, int startIndex, int length) {
				if (End - startIndex - Start + 1 < length || startIndex < 0) {
					throw new ArgumentOutOfRangeException("startIndex");
				}

				return nameTable.GetName(Text, Start + startIndex, length);
			}

			public override TextSlice Substring(int startIndex, int length) {
				if (length < 0) {
					throw new ArgumentOutOfRangeException("length");
				}

				return new RangeSlice(Text, Start + startIndex, (Start+startIndex + length-1));
			}
			
			public override int IndexOfOrEnd(char value, int startIndex) {
				// Searches the underlying string from the shifted start, counts any hit past End
				// as a miss, and translates hits back to slice-relative indices.
				int result = Text.IndexOf(value, startIndex + Start);

				if (result < 0 || result > End) {
					return End - Start + 1;
				}
				else {
					return result - Start;
				}
			}

			public override int IndexOf(char value, int startIndex) {
				int result = Text.IndexOf(value, startIndex + Start);

				if (result < 0 || result > End) {
					return -1;
				}
				else {
					return result - Start;
				}
			}

			public override TextSlice Trim() {
				int start = this.Start;
				int end = this.End;
				bool changed = false;

				// Moves the inclusive bounds inward; the front loop stops when start meets end.
				while (Char.IsWhiteSpace(Text[start])) {
					if (start < end) {
						start++;
						changed = true;
					} else {
						break;
					}
				}

				while (Char.IsWhiteSpace(Text[end]) && end > start) {
					end--;
					changed = true;
				}

				if (changed) {
					return new RangeSlice(Text, start, end);
				}
				else {
					return this;
				}
			}

			public override String ToString() {
				return Text.Substring(Start, End - Start + 1);
			}

			public override bool Equals(Object obj) {
				StringSlice other = obj as StringSlice;

				if (other != null) {
					if (other.Text.Length != End - Start + 1) {
						return false;
					}

					// i walks the other string while j walks this range.
					for (int i = 0, j = Start; j <= End; j++, i++) {
						if (other.Text[i] != Text[j]) {
							return false;
						}
					}

					return true;
				} else {
					// Any argument that is not a StringSlice falls back to the content comparison
					// in TextSlice.Equals.
					return base.Equals(obj);
				}	
			}

			public override int GetHashCode() {
				int result = 352654597;

				for (int i = Start; i <= End; i++) {
					result = ((result << 5) + result + (result >> 27)) ^ Text[i];
				}

				return result;
			}
		}

		internal sealed class BuilderSlice : TextSlice {
			internal StringBuilder Builder;		
			internal int Start, End;

			public BuilderSlice(StringBuilder builder, int start, int end) {
				this.Builder = builder;
				this.Start = start;
				this.End = end;
			}

			internal override char CharAt(int index) {
				return Builder[Start + index];
			}

			public override int Length {
				get {
					return End - Start + 1;
				}
			}

			public override Tag Capture(NameTable nameTable, int startIndex, int length) {
				if (End - startIndex + 1 < length || startIndex < Start) {
					throw new ArgumentOutOfRangeException("startIndex");
				}

				return nameTable.GetName(Builder, Start + startIndex, length);
			}

			public override TextSlice Substring(int startIndex, int length) {
				if (length < 0) {
					throw new ArgumentOutOfRangeException("length");
				}

				return new BuilderSlice(Builder, Start + startIndex, (Start + startIndex + length - 1));
			}
			
			/// <summary>
			/// Scans the builder by index from the shifted start through End and returns
			/// slice-relative positions.
			/// </summary>
			public override int IndexOfOrEnd(char value, int startIndex) {
				for (int j = startIndex + Start; j <= End; j++) {
					if (Builder[j] == value) {
						return j - Start;
					}
				}

				return End - Start + 1;
			}

			public override int IndexOf(char value, int startIndex) { 
				for (int j = startIndex + Start; j <= End; j++) {
					if (Builder[j] == value) {
						return j - Start;
					}
				}

				return -1;
			}

			public override TextSlice Trim() {
				int start = this.Start;
				int end = this.End;
				bool changed = false;

				while (Char.IsWhiteSpace(Builder[start])) {
					if (start < end) {
						start++;
						changed = true;
					} else {
						break;
					}
				}

				while (Char.IsWhiteSpace(Builder[end]) && end > start) {
					end--;
					changed = true;
				}

				if (changed) {
					return new BuilderSlice(Builder, start, end);
				}
				else {
					return this;
				}
			}

			public override String ToString() {
				// Copies only the range out of the builder.
				return Builder.ToString(Start, End - Start + 1);
			}

			public override bool Equals(Object obj) {
				StringSlice other = obj as StringSlice;

				if (other != null) {
					if (other.Text.Length != End - Start + 1) {
						return false;
					}

					for (int i = 0, j = Start; j <= End; j++, i++) {
						if (other.Text[i] != Builder[j]) {
							return false;
						}
					}

					return true;
				} else {
					return base.Equals(obj);
				}	
			}

			public override int GetHashCode() {
				int result = 352654597;

				for (int i = Start; i <= End; i++) {
					result = ((result << 5) + result + (result >> 27)) ^ Builder[i];
				}

				return result;
			}
		}

		///////////////////////////
		/// Parser

		public bool SkipWhitespace(ref int position) {
			// Returns false when the position has reached the end, so callers can tell whether a
			// character remains.
			int length = Length;

			while (position < length && char.IsWhiteSpace(CharAt(position))) {
				position++;
			}
			
			if (position >= length) {
				return false;
			}
			
			return true;
		}

		// returns length of name token at position given
		// return 0 if no name token found
		public int ReadIdentifier(int position) {
			int length = Length;

			if (position >= length || position < 0) {
				return 0;
			}

			int end = position;
			bool first = true;

			while (end < length) {
				char c = CharAt(end);

				// Letters, letter numbers and '_' may start a name, while '-', '.', digits, marks
				// and modifier letters may only follow. Any other character ends the name.
				// Example: from 0 in "a-1 b" the name is "a-1", giving 3, while "-a" gives 0.
				switch (c) {
					case '-':
					case '.':
						if (first) {
							return 0;
						}
						end++;
						break;
					case '_':
						end++;
						break;
					default:
						UnicodeCategory category = Char.GetUnicodeCategory(c);

						switch (category) {
							case UnicodeCategory.UppercaseLetter:
							case UnicodeCategory.LowercaseLetter:
							case UnicodeCategory.TitlecaseLetter:
							case UnicodeCategory.OtherLetter:
							case UnicodeCategory.LetterNumber:
								end++;
								break;

							case UnicodeCategory.ModifierLetter:
							case UnicodeCategory.NonSpacingMark:
							case UnicodeCategory.SpacingCombiningMark:
							case UnicodeCategory.EnclosingMark:
							case UnicodeCategory.DecimalDigitNumber:
								if (first) {
									return 0;
								}
								end++;
								break;

							default:
								return end - position;
						}
						break;
				}

				first = false;
			}
			
			return end - position;
		}
		

		public bool TryReadDouble(ref int position, out double result) {
			result = Double.NaN;

			bool hasDigits = false;

			// States: 1 start, 2 after a sign, 3 integer digits, 5 after the point or in fraction
			// digits, 6 after 'e', 7 after the exponent sign, 8 exponent digits, 9 stop. Reading
			// stops at the first character that does not fit, including the '\0' returned past the
			// end.
			byte state = 1;	// [+-]? (([0-9]+)("."[0-9]*)? | "."[0-9]+) ([eE][+-]? [0-9]+)? [fFdD]?
			
			double mantissa = 0;
			double divisor = 10;
			int sign = 1;
			int exponentSign = 1;

			int exponent = 0;

			// On success position ends just after the last digit, so a trailing sign, point or 'e'
			// stays unread: "1e+" yields 1 and leaves position at 1. If no digit is seen, position
			// goes back to the caller's value.
			int lastValid = position;	// position of last valid char read

			if (!SkipWhitespace(ref position)) {
				return false;
			}
			
			while (true) {
				char c;

				switch (c = this[position]) {
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						hasDigits = true;

						switch (state) {
							case 1:
							case 2:
							case 3:
								state = 3;
								mantissa = mantissa * 10 + c - 48;
								lastValid = position;
								break;

							case 4:
							case 5:
								state = 5;
								// Each fraction digit is scaled by the next power of ten, so
								// "2.25" adds 0.2 and then 0.05.
								mantissa += (double)(c - 48) / (double)divisor;
								divisor *= 10;
								lastValid = position;
								break;

							case 6:
							case 7:
							case 8:
								state = 8;
								exponent = exponent * 10 + c - 48;
								lastValid = position;
								break;

							default:
								throw new Exception();
						}
						break;

					case '+':
						switch (state) {
							case 1:
								state = 2;
								break;

							case 6:
								state = 7;
								break;

							default:
								state = 9;
								break;
						}
						break;

					case '-':
						switch (state) {
							case 1:
								state = 2;
								sign = -1;
								break;

							case 6:
								state = 7;
								exponentSign = -1;
								break;

							default:
								state = 9;
								break;
						}
						break;

					case '.':
						switch (state) {
							case 1:
							case 2:
							case 3:
								state = 5;
								break;

							default:
								state = 9;
								break;
						}
						break;

					case 'E':
					case 'e':
						if (state == 3 || state == 5) {
							state = 6;
						}
						else {
							state = 9;
						}
						break;

					default:
						state = 9;
						break;
				}

				if (state == 9) {
					break;
				}
				
				position++;
			}

			position = lastValid;

			if (!hasDigits) {
				return false;
			}

			position++;

			// A zero exponent skips Math.Pow. The sign is applied through exponentSign, so "5e-2"
			// gives 5 × 10^-2 = 0.05.
			if (exponent > 0) {
				result = (double)sign * mantissa * Math.Pow(10, (double)(exponent * exponentSign));
			} else {
				result = (double)sign * mantissa;
			}
			
			return true;
		}

		/// <summary>
		/// Reads optional whitespace, an optional sign and decimal digits, leaving position on the
		/// first character that does not fit. With no digits position goes back to the caller's
		/// value and false is returned.
		/// </summary>
		public bool TryReadInt(ref int position, out int result) {
			byte state = 0;	// [+-]? (0-9)*				
            
			result = 0;

			int sign = 1;
			
			bool hasDigits = false;

			int start = position;	// position of last valid char read

			if (!SkipWhitespace(ref position)) {
				return false;
			}
			
			while (true) {
				char c;

				switch (c = this[position]) {
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						hasDigits = true;
						state = 2;

						result = result * 10 + c - 48;
						break;

					case '+':
						if (state == 0) {
							state = 1;
						} else {
							state = 3;
						}
						break;

					case '-':
						if (state == 0) {
							state = 1;
							sign = -1;
						} else {
							state = 3;
						}
						break;

					default:
						state = 3;
						break;
				}

				if (state == 3) {
					break;
				}
				
				position++;
			}

			if (!hasDigits) {
				position = start;
				return false;
			}

			result *= sign;

			return true;
		}

		/// <summary>
		/// Consumes ch and the whitespace around it if ch is present. The result says whether text
		/// remains, not whether ch was found.
		/// </summary>
		public bool SkipOptionalChar(char ch, ref int position) {
			if (!SkipWhitespace(ref position)) {
				return false;
			}

			if (this[position] == ch) {
				position++;
				return SkipWhitespace(ref position);
			} else {
				return true;
			}
		}

		/// <summary>
		/// Returns false when ch is absent. It also returns false when ch is the last
		/// non-whitespace character, because the trailing SkipWhitespace finds nothing after it.
		/// </summary>
		public bool ExpectChar(char ch, ref int position) {
			if (!SkipWhitespace(ref position)) {
				return false;
			}

			if (this[position] == ch) {
				position++;
				return SkipWhitespace(ref position);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns the length from an opening quote at position through the next equal quote, both
		/// included. It returns 0 if position holds no quote or the text ends first. Example: for
		/// 'ab' at 0 the closing quote is at offset 3, giving 4.
		/// </summary>
		public int FindMatchingChar(char quote, int position) {
			if (this[position] == quote) {
				int count = 1;
				char c;

				while ((c = this[position + count]) != quote && c != '\0') {
					count++;
				}

				if (c == quote) {
					return count + 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// For a hex digit in either case, returns 0..15 and advances one character; otherwise
		/// returns -1 and leaves position unchanged.
		/// </summary>
		public int ParseHexDigit(ref int position) {
			char c = this[position];

			switch(c) {
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					position++;
					return (c - (int)'0');

				case 'a':
				case 'b':
				case 'c':
				case 'd':
				case 'e':
				case 'f':
					position++;
					return (c - (int)'a' + 10);

				case 'A':
				case 'B':
				case 'C':
				case 'D':
				case 'E':
				case 'F':
					position++;
					return (c - (int)'A' + 10);

				default:
					return -1;
			}
		}

		/// <summary>
		/// A content comparison through CharAt, which RangeSlice and BuilderSlice use for any
		/// argument that is not a StringSlice.
		/// </summary>
		public override bool Equals(object obj) {
			TextSlice other = obj as TextSlice;

			if (other == null) {
				return false;
			}

			int length = Length;

			if (other.Length != length) {
				return false;
			}

			for (int i = 0; i < length; i++) {
				if (CharAt(i) != other.CharAt(i)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Starts from a fixed seed and, for each character, computes result = (result * 33 +
		/// (result &gt;&gt; 27)) XOR character, the same as every variant's override.
		/// </summary>
		public override int GetHashCode() {
			int result = 352654597;

			for (int i = 0; i < Length; i++) {
				result = ((result << 5) + result + (result >> 27)) ^ CharAt(i);
			}

			return result;
		}
	}
}
