/*
 * Rewrites a field value in place according to a named switch. TryFormat looks the name up in the
 * Formatters table, runs the handler and returns what it reports. Keys use the dictionary's
 * default ordinal comparison, so "roman" and "Roman" pick different handlers, and an unknown name
 * returns false with the value unchanged. A false result does not always mean an unchanged value:
 * FormatArabicDash rewrites it and still returns false, while CardText, CHARFORMAT, MERGEFORMAT
 * and Ordinal change nothing.
 */
namespace Dalronia.Formatting.Fields
{
    using Dalronia.Numbering;
    using System;
    using System.Collections.Generic;
    using System.Text;
    internal class NumberingFormats
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        protected static Dictionary<string, FormatHandler> Formatters;

        static NumberingFormats()
        {
            Formatters = new Dictionary<string, FormatHandler>();
            Formatters.Add("ALPHABETIC", new FormatHandler(NumberingFormats.FormatAlphaUpper));
            Formatters.Add("Alphabetic", new FormatHandler(NumberingFormats.FormatAlphaLower));
            Formatters.Add("ArabicDash", new FormatHandler(NumberingFormats.FormatArabicDash));
            Formatters.Add("Caps", new FormatHandler(NumberingFormats.FormatCaps));
            Formatters.Add("CardText", new FormatHandler(NumberingFormats.FormatCardText));
            Formatters.Add("CHARFORMAT", new FormatHandler(NumberingFormats.FormatCharFormat));
            Formatters.Add("FirstCap", new FormatHandler(NumberingFormats.FormatFirstCap));
            Formatters.Add("Hex", new FormatHandler(NumberingFormats.FormatHex));
            Formatters.Add("Lower", new FormatHandler(NumberingFormats.FormatLower));
            Formatters.Add("MERGEFORMAT", new FormatHandler(NumberingFormats.FormatMergeFormat));
            Formatters.Add("Ordinal", new FormatHandler(NumberingFormats.Ordinal));
            Formatters.Add("roman", new FormatHandler(NumberingFormats.FormatLowerRoman));
            Formatters.Add("Roman", new FormatHandler(NumberingFormats.FormatRoman));
        }

        /// <summary>
        /// Greedy: each step takes the largest remaining value as many times as it fits. 1994 gives
        /// M (994 left), CM (94), XC (4), IV, so "MCMXCIV". Zero gives "N", negatives throw, and
        /// values from 4000 up repeat M.
        /// </summary>
        protected static string ToRoman(int number)
        {
            if (number < 0)
            {
                throw new ArgumentException("Value must be greater 0.");
            }
            if (number == 0)
            {
                return "N";
            }
            int[] numArray = new int[] { 0x3e8, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] strArray = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < 13; i++)
            {
                while (number >= numArray[i])
                {
                    number -= numArray[i];
                    builder.Append(strArray[i]);
                }
            }
            return builder.ToString();
        }

        protected static bool FormatAlphaUpper(ref string value)
        {
            int num;
            if (int.TryParse(value, out num))
            {
                // For 1 and above, the letter cycles every 26 and is repeated once per pass: 1
                // gives "A" and 26 gives "Z"; for 28, the letter index is 27 % 26 = 1 ('B') and
                // the count is 27 / 26 + 1 = 2, so "BB".
                char ch = Convert.ToChar((int) (0x41 + ((num - 1) % 0x1a)));
                StringBuilder builder = new StringBuilder();
                builder.Append(ch, ((num - 1) / 0x1a) + 1);
                value = builder.ToString();
                return true;
            }
            return false;
        }

        protected static bool FormatAlphaLower(ref string value)
        {
            int num;
            if (int.TryParse(value, out num))
            {
                // Same scheme as FormatAlphaUpper starting from 'a': 28 gives "bb".
                char ch = Convert.ToChar((int) (0x61 + ((num - 1) % 0x1a)));
                StringBuilder builder = new StringBuilder();
                builder.Append(ch, ((num - 1) / 0x1a) + 1);
                value = builder.ToString();
                return true;
            }
            return false;
        }

        protected static bool FormatArabicDash(ref string value)
        {
            // Only wraps the value, so "5" becomes "- 5 -"; the false return makes TryFormat
            // report failure even though the value changed.
            value = "- " + value + " -";
            return false;
        }

        protected static bool FormatCaps(ref string value)
        {
            StringBuilder builder = new StringBuilder(value.Length);
            // flag marks the start of a word and each non-letter re-arms it, so "hello world-wide"
            // becomes "Hello World-Wide"; other letters keep their case.
            bool flag = true;
            for (int i = 0; i < value.Length; i++)
            {
                if (flag && char.IsLetter(value[i]))
                {
                    builder.Append(char.ToUpper(value[i]));
                    flag = false;
                }
                else
                {
                    builder.Append(value[i]);
                }
                if (!char.IsLetter(value[i]))
                {
                    flag = true;
                }
            }
            value = builder.ToString();
            return true;
        }

        protected static bool FormatCardText(ref string value)
        {
            return false;
        }

        protected static bool FormatCharFormat(ref string value)
        {
            return false;
        }

        protected static bool FormatFirstCap(ref string value)
        {
            StringBuilder builder = new StringBuilder(value.Length);
            // flag is never re-armed, so only the first letter of the whole value is raised:
            // "hello world" becomes "Hello world".
            bool flag = true;
            for (int i = 0; i < value.Length; i++)
            {
                if (flag && char.IsLetter(value[i]))
                {
                    builder.Append(char.ToUpper(value[i]));
                    flag = false;
                    continue;
                }
                builder.Append(value[i]);
            }
            value = builder.ToString();
            return true;
        }

        protected static bool FormatHex(ref string value)
        {
            int num;
            if (int.TryParse(value, out num))
            {
                // Lower-case hex without prefix: 255 gives "ff", and negatives give the two's
                // complement form, so -1 gives "ffffffff".
                value = string.Format("{0:x}", num);
                return true;
            }
            return false;
        }

        protected static bool FormatLower(ref string value)
        {
            // ToLower uses the current culture.
            value = value.ToLower();
            return true;
        }

        protected static bool FormatMergeFormat(ref string value)
        {
            return false;
        }

        protected static bool Ordinal(ref string value)
        {
            return false;
        }

        /// <summary>
        /// Only values that int.TryParse accepts are converted; a negative number makes ToRoman
        /// throw, which is caught, so the value stays unchanged and false is returned.
        /// </summary>
        protected static bool FormatRoman(ref string value)
        {
            int num;
            if (int.TryParse(value, out num))
            {
                try
                {
                    string str = NumberingFormats.ToRoman(num);
                    value = str;
                    return true;
                }
                catch (ArgumentException)
                {
                }
            }
            return false;
        }

        protected static bool FormatLowerRoman(ref string value)
        {
            // 14 gives "XIV" and then "xiv"; 0 gives "n".
            if (NumberingFormats.FormatRoman(ref value))
            {
                value = value.ToLower();
                return true;
            }
            return false;
        }

        public static bool TryFormat(ref string value, string format)
        {
            // ContainsKey runs first, so an unknown name never reaches the indexer; a null format
            // throws from ContainsKey.
            return (Formatters.ContainsKey(format) && Formatters[format](ref value));
        }

        /// <summary>
        /// Handlers receive the value by reference and return whether they formatted it.
        /// </summary>
        protected delegate bool FormatHandler(ref string value);
    }
}
