using System;
using System.Collections.Generic;

using System.Text;
using System.Globalization;
using Dalronia.Core.Codes;

namespace Dalronia.Publisher {
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;

	/// <summary>
	/// The item number.
	/// </summary>
	public struct PageNumber {

    ///<summary>The decimal number format: '1'.</summary>
    public static readonly DecimalStyle Decimal = new DecimalStyle(1, null, null);

		/// <summary>
		/// Base number format.
		/// </summary>
		public abstract class NumberStyle : IEquatable<NumberStyle> {
			/// <summary>
			/// Start is added to every value before formatting, so a style with start 1 renders
			/// value 0 as the first number.
			/// </summary>
			private readonly string prefix;
			private int start;
			private readonly string postfix;

			/// <summary>
			/// True when the format has no suffix and no custom settings.
			/// </summary>
			protected bool plainFlag;

			/// <summary>
			/// Constructor from start offset, prefix and suffix.
			/// </summary>
			internal NumberStyle(int start, string prefix, string postfix) {
				this.start = start;
				this.prefix = prefix;
				this.postfix = postfix;
				plainFlag = true;
				// Any non-empty suffix makes the style non-plain; subclasses clear the flag
				// further for custom settings.
				if (postfix != null && postfix != "") {
					plainFlag = false;
				}
			}


			/// <summary>
			/// Gets the number for the specified value.
			/// </summary>
			public PageNumber this[int i] {
				get {
					return new PageNumber(this, i, GetString(i));
				}
			}

      public string Prefix => prefix;

      public int Offset { get { return start; } set { start = value; } }

      public bool IsPlain => plainFlag;

      public string Suffix => postfix;

      /// <summary>Determines whether the specified <see cref="PageNumber.NumberStyle"/> is equal to the current <see cref="PageNumber.NumberStyle"/>.</summary>
      /// <param name="other">The <see cref="PageNumber.NumberStyle"/> to compare.</param>
      /// <returns>
      /// 	<c>true</c> if the specified <see cref="PageNumber.NumberStyle"/> is equal to the current <see cref="PageNumber.NumberStyle"/>; otherwise, <c>false</c>.
      /// </returns>
      public bool Equals(NumberStyle other) {
				return other != null && Equals(other, 0);
			}

			/// <summary>
			/// Get number as string.
			/// </summary>
			/// <param name="i">Numeric value for number.</param>
			public string GetString(int i) {
				// Example: prefix "(", start 1, suffix ")", value 2 gives "(" + FormatNumber(3) +
				// ")".
				return string.Format("{0}{1}{2}", Prefix, FormatNumber(i + start), postfix);
			}

			/// <summary>
      /// Determines whether the other format continues this one with the given offset shift.
      /// </summary>
      public virtual bool Equals([FieldMarker] NumberStyle other, int shift) {
				// Passes when the other style's offset equals this offset plus shift, so shift 0
				// is plain equality.
				if (Offset + shift != other.Offset) {
					return false;
				}

				if (!Utils.Equals<string>(Prefix, other.Prefix)) {
					return false;
				}

				if (!Utils.Equals<string>(Suffix, other.Suffix)) {
					return false;
				}

				if (other.plainFlag != plainFlag) {
					return false;
				}

				return true;
			}

			#region Framework

			public override bool Equals(object obj) {
				return Equals(obj as NumberStyle);
			}

			public override int GetHashCode() {
				int ret = Offset;
				// Combines offset, prefix and suffix, the fields compared by Equals; the plain
				// flag is not hashed.
				ret = ret * 359 + Utils.GetHashCode(Prefix);
				ret = ret * 359 + Utils.GetHashCode(Suffix);
				return ret;
			}

			#endregion
			#region Abstract members

			internal abstract string FormatNumber(int number);

			internal abstract bool IsValid(int value);

			#endregion
		}

		private readonly NumberStyle style;
		private readonly string text;
		private readonly int value;

		private PageNumber(NumberStyle style, int value, string text) {
			this.style = style;
			this.value = value;
			this.text = text;
		}

    /// <summary>
    /// Reference the number format.
    /// </summary>
    public NumberStyle Style => style;

    /// <summary>
    /// The numeric value.
    /// </summary>
    public int Value => value;

    #region Framework

    /// <summary>
    /// Get the string.
    /// </summary>
    public override string ToString() {
			if (!string.IsNullOrEmpty(text)) {
				return text;
			}
			return "#empty";
		}

		#endregion

		#region Item number formats

		/// <summary>
		/// Decimal number format implementation.
		/// </summary>
		public class DecimalStyle : PageNumber.NumberStyle {
			private static readonly NumberFormatInfo defaultFormat = new NumberFormatInfo();
			private readonly string decimalFormat;

			private readonly NumberFormatInfo numberFormat;

			/// <summary>
      /// Constructor default (simple) number format.
      /// </summary>
			public DecimalStyle(int start, string prefix, string postfix)
				: base(start, prefix, postfix) {
				numberFormat = defaultFormat;
				// "#" prints no digits for zero, which is why FormatNumber special-cases 0.
				decimalFormat = "#";
			}

			/// <summary>
      /// Constructor number format with grouping parameters.
      /// </summary>
			public DecimalStyle(int start, string prefix, string postfix, int groupSize, string groupSeparator, int digitCount)
				: base(start, prefix, postfix) {
				// Only a positive group size or digit count leaves the shared default
				// NumberFormatInfo; otherwise the style stays plain apart from its suffix.
				if (groupSize > 0 || digitCount > 0) {
					numberFormat = new NumberFormatInfo();
					numberFormat.NumberGroupSizes = new int[] { groupSize };
					numberFormat.NumberGroupSeparator = groupSeparator;

					decimalFormat = BuildFormat(digitCount);
					plainFlag = false;
				} else {
					numberFormat = defaultFormat;
				}
			}

			/// <summary>
      /// Constructor number format with additional parameters.
      /// </summary>
			public DecimalStyle(int start, string prefix, string postfix, int groupSize, string groupSeparator, int digitCount, string[] nativeDigits)
				: base(start, prefix, postfix) {
				if (groupSize > 0 || digitCount > 0 || nativeDigits != null) {
					numberFormat = new NumberFormatInfo();
					numberFormat.NumberGroupSizes = new int[] { groupSize };
					numberFormat.NumberGroupSeparator = groupSeparator;

					if (nativeDigits != null) {
						numberFormat.NativeDigits = nativeDigits;
					}

					decimalFormat = BuildFormat(digitCount);
					plainFlag = false;
				} else {
					numberFormat = defaultFormat;
				}
			}

			private string BuildFormat(int digitCount) {
				// One digit or fewer needs no padding, so the default "#" is kept and plainFlag is
				// left unchanged; with a group size, "#,0" groups the digits without padding.
				if (digitCount <= 1) {
					return numberFormat.NumberGroupSizes[0] > 0 ? "#,0" : "#";
				}
				
        plainFlag = false;

        StringBuilder formatString = new StringBuilder();
        // Builds a pattern of digitCount zeros with a comma after every group of digits, cycling
        // through the group sizes, then reverses it so grouping counts from the right. Example:
        // digitCount 5, group size 3 gives "00,000".
        formatString.Append('0');

        int currentGroup = 0;
        int partCounter = 1;
				for (int i = 1; i < digitCount; i++) {
					if (currentGroup < Utils.Count(numberFormat.NumberGroupSizes)) {
						if (partCounter >= numberFormat.NumberGroupSizes[currentGroup]) {
							currentGroup++;
							partCounter = 0;
							formatString.Append(',');
							if (currentGroup == Utils.Count(numberFormat.NumberGroupSizes)) {
								currentGroup = 0;
							}
						}
						formatString.Append('0');
						partCounter++;
					} else {
						formatString.Append('0');
					}
				}
				// Padding no wider than one group gets no separator from the loop, so "#," is put
				// in front to group the digits beyond the padding.
				string pattern = Utils.Invert(formatString).ToString();
				return numberFormat.NumberGroupSizes[0] > 0 && pattern.IndexOf(',') < 0 ? "#," + pattern : pattern;
			}

			/// <summary>
			/// Convert to string.
			/// </summary>
			/// <param name="number">Number.</param>
			internal override string FormatNumber(int number) {
				// Keeps zero visible, since "#" alone would return an empty string.
				if (number == 0 && decimalFormat == "#") {
					return "0";
				}
				return number.ToString(decimalFormat, numberFormat);
			}

			internal override bool IsValid(int value) {
				if (plainFlag) {
					return true;
				}

				int i;
				// Any native digit that differs from the invariant digits makes the style invalid.
				for (i = 0; i < numberFormat.NativeDigits.Length; i++) {
					if (!numberFormat.NativeDigits[i].Equals(defaultFormat.NativeDigits[i])) {
						return false;
					}
				}

				// A formatted value starting with '0' means zero padding was applied, and that
				// counts as invalid.
				if ((value + Offset).ToString(decimalFormat, numberFormat).StartsWith("0", StringComparison.Ordinal)) {
					return false;
				}

				if (numberFormat.NumberGroupSeparator != null) {
					// With a group separator, the formatted value must fit in the first group
					// size.
					if ((value + Offset).ToString(decimalFormat, numberFormat).Length > numberFormat.NumberGroupSizes[0]) {
						return false;
					}
				}
				return true;
			}

			public override bool Equals([FieldMarker] NumberStyle other, int shift) {
				DecimalStyle decimalFormat = other as DecimalStyle;
				if (decimalFormat == null) {
					return false;
				}
				if (!base.Equals(decimalFormat, shift)) {
					return false;
				}
				// Group and digit settings are compared only when the styles use separate
				// NumberFormatInfo instances; a shared instance passes on the base checks alone.
				if (!ReferenceEquals(numberFormat, decimalFormat.numberFormat)) {
					if (!Utils.Equals<int>(numberFormat.NumberGroupSizes, decimalFormat.numberFormat.NumberGroupSizes)) {
						return false;
					}
					if (!Utils.Equals<string>(numberFormat.NumberGroupSeparator, decimalFormat.numberFormat.NumberGroupSeparator)) {
						return false;
					}
					if (!Utils.Equals<string>(numberFormat.NativeDigits, decimalFormat.numberFormat.NativeDigits)) {
						return false;
					}
				}
				return true;
			}

			public override int GetHashCode() {
				int ret = base.GetHashCode();
				// Only styles with their own NumberFormatInfo mix group and digit settings into
				// the hash.
				if (!ReferenceEquals(numberFormat, defaultFormat)) {
					ret = ret * 359 + Utils.GetHashCode(numberFormat.NumberGroupSizes);
					ret = ret * 359 + Utils.GetHashCode(numberFormat.NumberGroupSeparator);
					ret = ret * 359 + Utils.GetHashCode(numberFormat.NativeDigits);
				}
				return ret;
			}
		}

		/// <summary>
		/// Roman number format implementation.
		/// </summary>
		public class RomanStyle : PageNumber.NumberStyle {

			private readonly int[] numbersAttr = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			private readonly string[] lowers = new string[] { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
			private readonly string[] uppers = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			private readonly bool upper;

			/// <summary>
      /// Constructor roman number format.
      /// </summary>
			public RomanStyle(int start, string prefix, string postfix, bool upper)
				: base(start, prefix, postfix) {
				this.upper = upper;
			}

			/// <summary>
      /// Get is upper.
      /// </summary>
			public bool IsUpper {
				get {
					return upper;
				}
			}

			internal override string FormatNumber(int number) {
				// Accepts 1 to 4999 only; zero, negatives and larger values throw.
				if (number >= 5000 || number < 1) {
					throw new InvalidOperationException();
				}
				
        StringBuilder result = new StringBuilder();
        int ind = 0;
				// Greedy subtraction of the largest fitting value. Example: 1994 gives M, CM, XC,
				// IV = "MCMXCIV".
				while (number != 0) {
					if (number >= numbersAttr[ind]) {
						if (upper) {
							result.Append(uppers[ind]);
						} else {
							result.Append(lowers[ind]);
						}
						number -= numbersAttr[ind];

					} else {
						ind++;
					}
				}
				return result.ToString();
			}

			public override bool Equals(NumberStyle other, int shift) {
				RomanStyle roman = other as RomanStyle;
				if (roman == null) {
					return false;
				}
				if (!base.Equals(roman, shift)) {
					return false;
				}
				if (roman.upper != upper) {
					return false;
				}
				return true;
			}

			#region Framework

			public override int GetHashCode() {
				return base.GetHashCode() * 359 + upper.GetHashCode();
			}

			#endregion

			internal override bool IsValid(int value) {
				return true;
			}
		}

		/// <summary>
		/// Letter number format implementation.
		/// </summary>
		public class SingleLetterStyle : PageNumber.NumberStyle {
			private readonly string alphabet;
			private readonly bool defaultAlphabet;
			private readonly bool upper;

			/// <summary>
			/// Constructor letter number format.
			/// </summary>
			public SingleLetterStyle(int start, string prefix, string postfix, string alphabet)
				: base(start, prefix, postfix) {
				this.alphabet = alphabet;
				upper = false;
				if (alphabet == "abcdefghijklmnopqrstuvwxyz") {
					defaultAlphabet = true;
					return;
				}
				if (alphabet == "ABCDEFGHIJKLMNOPQRSTUVWXYZ") {
					defaultAlphabet = true;
					upper = true;
					return;
				}
				plainFlag = false;
			}

			/// <summary>
			/// Get is upper.
			/// </summary>
			public bool IsUpper {
				get {
					return upper;
				}
			}

      /// <summary>
      /// Gets whether the default alphabet is used.
      /// </summary>
      public bool UsesDefaultAlphabet => defaultAlphabet;

			internal override string FormatNumber(int number) {
				StringBuilder result = new StringBuilder();
				if (number == 0) {
					throw new InvalidOperationException();
				}
				int len = alphabet.Length;
				// Output is the alphabet letter at the position, written once.
				// Example: length 26, number 28 gives rlen 1, so "b"; numbers 1 to 26
				// give one letter each.
				int rlen = (number - 1) % len;
				char symb = alphabet[rlen];
				int loops = (number - rlen - 1) / len;
				for (int i = 0; i < 1; i++) {
					result.Append(symb);
				}
				return result.ToString();
			}

			internal override bool IsValid(int value) {
				return true;
			}

			public override bool Equals(NumberStyle other, int shift) {
				SingleLetterStyle latin = other as SingleLetterStyle;
				if (latin == null) {
					return false;
				}
				if (!base.Equals(latin, shift)) {
					return false;
				}
				if (latin.UsesDefaultAlphabet != UsesDefaultAlphabet) {
					return false;
				}
				if (latin.alphabet != alphabet) {
					return false;
				}
				return true;
			}

			#region Framework

			public override int GetHashCode() {
				int ret = base.GetHashCode();
				ret = ret * 359 + UsesDefaultAlphabet.GetHashCode();
				return ret * 359 + alphabet.GetHashCode();
			}
			#endregion
		}

    /// <summary>
    /// Repeated letter number format implementation.
    /// </summary>
    public class RepeatedLetterStyle : PageNumber.NumberStyle {
			private readonly string alphabet;
			private readonly bool defaultAlphabet;
			private readonly bool upper;

			/// <summary>
      /// Constructor repeated letter number format.
      /// </summary>
			public RepeatedLetterStyle(int start, string prefix, string postfix, string alphabet)
				: base(start, prefix, postfix) {
				this.alphabet = alphabet;
				upper = false;
				if (alphabet == "abcdefghijklmnopqrstuvwxyz") {
					defaultAlphabet = true;
					return;
				}
				if (alphabet == "ABCDEFGHIJKLMNOPQRSTUVWXYZ") {
					defaultAlphabet = true;
					upper = true;
					return;
				}
				plainFlag = false;
			}

			/// <summary>
			/// Get is upper.
			/// </summary>
			public bool IsUpper {
				get {
					return upper;
				}
			}

      /// <summary>
      /// Gets whether the default alphabet is used.
      /// </summary>
      public bool UsesDefaultAlphabet => defaultAlphabet;

			internal override string FormatNumber(int number) {
				StringBuilder result = new StringBuilder();
				if (number == 0) {
					throw new InvalidOperationException();
				}
				int len = alphabet.Length;
				int rlen = (number - 1) % len;
				// Letter is taken relative to the alphabet's first character and written loops + 1
				// times. Example: length 26, number 28 gives "bb".
				char symb = Convert.ToChar(alphabet[0] + rlen);
				int loops = (number - rlen - 1) / len;
				for (int i = 0; i < loops + 1; i++) {
					result.Append(symb);
				}
				return result.ToString();
			}

			internal override bool IsValid(int value) {
				return true;
			}

			public override bool Equals(NumberStyle other, int shift) {
				RepeatedLetterStyle latin = other as RepeatedLetterStyle;
				if (latin == null) {
					return false;
				}
				if (!base.Equals(latin, shift)) {
					return false;
				}
				if (latin.UsesDefaultAlphabet != UsesDefaultAlphabet) {
					return false;
				}
				if (latin.alphabet != alphabet) {
					return false;
				}
				return true;
			}

			#region Framework

			public override int GetHashCode() {
				int ret = base.GetHashCode();
				ret = ret * 359 + UsesDefaultAlphabet.GetHashCode();
				return ret * 359 + alphabet.GetHashCode();
			}
			#endregion
		}

		/// <summary>
		/// Alphabetic number format implementation.
		/// </summary>
		public class AlphabetStyle : PageNumber.NumberStyle {
			private readonly string alphabet;
			private readonly bool defaultAlphabet;
			private readonly bool upper;
			/// <summary>
			/// Digit buffer reused by each call, so a single instance must not format on two
			/// threads at once.
			/// </summary>
			private readonly List<int> digits = new List<int>(3);

			/// <summary>
      /// Constructor alphabetic number format.
      /// </summary>
			public AlphabetStyle(int start, string prefix, string postfix, string alphabet)
				: base(start, prefix, postfix) {
				this.alphabet = alphabet;
				upper = false;
				if (alphabet == "abcdefghijklmnopqrstuvwxyz") {
					defaultAlphabet = true;
					return;
				}
				if (alphabet == "ABCDEFGHIJKLMNOPQRSTUVWXYZ") {
					defaultAlphabet = true;
					upper = true;
					return;
				}
				plainFlag = false;
			}

			/// <summary>
			/// Get is upper.
			/// </summary>
			public bool IsUpper {
				get {
					return upper;
				}
			}

      /// <summary>
      /// Gets whether the default alphabet is used.
      /// </summary>
      public bool UsesDefaultAlphabet => defaultAlphabet;

			internal override string FormatNumber(int number) {
				// Offset is subtracted again here, after GetString already added it, so the result
				// is in plain bijective-free base len. Example: length 26, value 27 gives digits
				// 1,1 = "bb" with the default alphabet.
				number -= Offset;
				StringBuilder result = new StringBuilder();
				if (number < 0) {
					throw new InvalidOperationException();
				}
				int len = alphabet.Length;
				digits.Clear();
				// Zero still produces one digit, the alphabet's first letter.
				if (number == 0) {
					digits.Add(0);
				}
				while (number > 0) {
					digits.Add(number % len);
					number /= len;
				}
				for (int i = digits.Count - 1; i >= 0; i--) {
					result.Append(alphabet[digits[i]]);
				}
				return result.ToString();
			}

			internal override bool IsValid(int value) {
				return true;
			}

			public override bool Equals(NumberStyle other, int shift) {
				AlphabetStyle abc = other as AlphabetStyle;
				if (abc == null) {
					return false;
				}
				if (!base.Equals(abc, shift)) {
					return false;
				}
				if (abc.UsesDefaultAlphabet != UsesDefaultAlphabet) {
					return false;
				}
				if (abc.alphabet != alphabet) {
					return false;
				}
				return true;
			}

			#region Framework

			public override int GetHashCode() {
				int ret = base.GetHashCode();
				ret = ret * 359 + UsesDefaultAlphabet.GetHashCode();
				return ret * 359 + alphabet.GetHashCode();
			}

			#endregion
		}

		/// <summary>
		/// Fixed text number format implementation.
		/// </summary>
		public class LiteralStyle : PageNumber.NumberStyle {
			private readonly string text;

			/// <summary>
			/// Constructor from value.
			/// </summary>
			public LiteralStyle(int start, string prefix, string postfix, string text)
				: base(start, prefix, postfix) {
				this.text = text;
			}

			internal override string FormatNumber(int number) {
				return text;
			}

			internal override bool IsValid(int value) {
				// Fixed text never counts as valid for numbering checks.
				return false;
			}
		}
		#endregion
	}
}
