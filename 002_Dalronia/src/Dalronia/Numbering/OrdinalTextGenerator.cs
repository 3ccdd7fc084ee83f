using System.Text;

namespace Dalronia.Publisher.Number
{
	/// <summary>
	/// Numbers as English ordinal words, the "ordinalText" level format: 1 gives "First", 21 gives
	/// "Twenty-first", 100 gives "One hundredth". Values below 1 are not valid.
	/// </summary>
	internal class OrdinalTextGenerator : PageNumber.NumberStyle
	{
		private static readonly string[] ones = new string[] { "", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
		private static readonly string[] tens = new string[] { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

		public OrdinalTextGenerator(int start, string prefix, string postfix)
			: base(start, prefix, postfix)
		{
		}

		internal override string FormatNumber(int number)
		{
			string words = ToOrdinal(Cardinal(number));
			return char.ToUpperInvariant(words[0]) + words.Substring(1);
		}

		internal override bool IsValid(int value)
		{
			return value > 0;
		}

		public override bool Equals(PageNumber.NumberStyle other, int shift)
		{
			return other is OrdinalTextGenerator && base.Equals(other, shift);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private static string Cardinal(int number)
		{
			StringBuilder result = new StringBuilder();
			if (number >= 1000000)
			{
				result.Append(Cardinal(number / 1000000)).Append(" million");
				number %= 1000000;
				if (number > 0) result.Append(' ');
			}
			if (number >= 1000)
			{
				result.Append(Cardinal(number / 1000)).Append(" thousand");
				number %= 1000;
				if (number > 0) result.Append(' ');
			}
			if (number >= 100)
			{
				result.Append(ones[number / 100]).Append(" hundred");
				number %= 100;
				if (number > 0) result.Append(' ');
			}
			if (number >= 20)
			{
				result.Append(tens[number / 10]);
				number %= 10;
				if (number > 0) result.Append('-');
			}
			if (number > 0)
			{
				result.Append(ones[number]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Turns the last word of a cardinal into its ordinal: one/first, two/second, three/third,
		/// five/fifth, eight/eighth, nine/ninth, twelve/twelfth, -y/-ieth, otherwise -th.
		/// </summary>
		private static string ToOrdinal(string cardinal)
		{
			int cut = cardinal.LastIndexOfAny(new char[] { ' ', '-' }) + 1;
			string head = cardinal.Substring(0, cut);
			string last = cardinal.Substring(cut);
			switch (last)
			{
				case "one": return head + "first";
				case "two": return head + "second";
				case "three": return head + "third";
				case "five": return head + "fifth";
				case "eight": return head + "eighth";
				case "nine": return head + "ninth";
				case "twelve": return head + "twelfth";
			}
			if (last.EndsWith("y"))
			{
				return head + last.Substring(0, last.Length - 1) + "ieth";
			}
			return head + last + "th";
		}
	}
}
