/*
 * Builds text in a growable char array and supports composite format strings with numbered
 * placeholders such as "{0}" or "{1:x4}". The generic Append and AppendFormatted overloads walk
 * the format with NextPlaceholder or NextFormattedPlaceholder. Those methods copy literal text
 * into the buffer and return each placeholder's index. The matching argument then goes through
 * AppendValue or AppendFormattedValue to a delegate, looked up by the argument's static type in
 * one of two static tables filled by the static constructor. The delegates call the typed Append
 * overloads, which reserve room through EnsureCapacity and write at charCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalronia
{
    public class FormatBuilder
    {
        /// <summary>
        /// Maps a type to a PlainAppender for that same type, stored as object because the delegate
        /// types differ per entry. AppendValue casts the entry back using the same typeof key.
        /// Entries exist for string, int, char, double and bool.
        /// </summary>
        private static readonly Dictionary<Type, object> plainAppenders;
        /// <summary>
        /// Uses the same scheme for FormatAppender, with entries only for int and double. Any other
        /// type given a non-empty item format ends in FormatException.
        /// </summary>
        private static readonly Dictionary<Type, object> formatAppenders;

        /// <summary>
        /// Raised by EnsureCapacity in place of growing the array, so a subscriber decides how room
        /// is made.
        /// </summary>
        public delegate void CapacityExceededHandler(FormatBuilder builder);

        private delegate void PlainAppender<T>(T value, FormatBuilder builder);

        private delegate void FormatAppender<T>(T value, string format, FormatBuilder builder);


        public event CapacityExceededHandler CapacityExceeded = null;

        /// <summary>
        /// Sets the number of decimals used by Append(double). With the default 2, 3.14159 is
        /// written as "3.14".
        /// </summary>
        private int precision = 2;

        static FormatBuilder()
        {
            plainAppenders = new Dictionary<Type, object>();
            formatAppenders = new Dictionary<Type, object>();
            // Each key must equal its delegate's type argument, because the lookup casts the entry
            // to the delegate type built from the same looked-up type.
            plainAppenders.Add(typeof(string), new PlainAppender<string>(AppendStringValue));
            plainAppenders.Add(typeof(int), new PlainAppender<int>(AppendIntValue));
            formatAppenders.Add(typeof(int), new FormatAppender<int>(AppendIntFormatted));
            plainAppenders.Add(typeof(char), new PlainAppender<char>(AppendCharValue));
            plainAppenders.Add(typeof(double), new PlainAppender<double>(AppendDoubleValue));
            formatAppenders.Add(typeof(double), new FormatAppender<double>(AppendDoubleFormatted));
            plainAppenders.Add(typeof(bool), new PlainAppender<bool>(AppendBoolValue));
        }

        /// <summary>
        /// Starts with room for 10 chars. Without a CapacityExceeded handler, the array grows on
        /// demand.
        /// </summary>
        public FormatBuilder()
        {
            chars = new char[10];
        }

        /// <summary>
        /// A capacity of zero works without a handler, since EnsureCapacity then resizes on the
        /// first write to twice the needed size.
        /// </summary>
        public FormatBuilder(int capacity)
        {
            chars = new char[capacity];
        }

        /// <summary>
        /// Changes only later Append(double) calls. AppendFormatted with an "f" format uses its own
        /// decimal count instead.
        /// </summary>
        public int Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        /// <summary>
        /// Checks whether count more chars fit after charCount. Without a handler, the array is
        /// resized to twice the needed size: with charCount 8, a 10-char array and count 13, it
        /// becomes 42 chars. With a handler attached, the handler is invoked and no resize happens
        /// here, so the writes that follow use whatever room the handler leaves.
        /// </summary>
        public virtual void EnsureCapacity(int count)
        {
            if (charCount + count > chars.Length)
            {
                if (CapacityExceeded != null)
                {
                    CapacityExceeded(this);
                }
                else
                {
                    System.Array.Resize(ref chars, 2 * (charCount + count));
                }
            }
        }

        /// <summary>
        /// Exposes the live array, of which only the first Length chars are text. Array.Resize
        /// replaces the array, so a reference taken before growth does not see later appends.
        /// </summary>
        public char[] Buffer { get { return chars; } }
        /// <summary>
        /// Setting Length moves the write point, for example back to 0 to reuse the builder. Chars
        /// beyond it stay in the array but are ignored.
        /// </summary>
        public int Length { get { return charCount; } set { charCount = value; } }

        /// <summary>
        /// Copies only the used prefix of the other builder and leaves that builder unchanged.
        /// </summary>
        public void Append(FormatBuilder value)
        {
            AppendChars(value.Buffer, 0, value.Length);
        }

        /// <summary>
        /// Null and empty strings append nothing.
        /// </summary>
        public virtual void Append(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            EnsureCapacity(value.Length);
            value.CopyTo(0, chars, charCount, value.Length);
            charCount += value.Length;
        }

        /// <summary>
        /// Copies count chars of value starting at index start. A null or empty value, or a count
        /// of zero or less, appends nothing.
        /// </summary>
        public virtual void AppendSubstring(string value, int start, int count)
        {
            if (string.IsNullOrEmpty(value) || count <= 0)
            {
                return;
            }
            EnsureCapacity(count);
            value.CopyTo(start, chars, charCount, count);
            charCount += count;
        }

        /// <summary>
        /// Reserves count slots and then copies one char at a time. A null array or a count of zero
        /// or less appends nothing.
        /// </summary>
        public virtual void AppendChars(char[] value, int start, int count)
        {
            if (value == null || count <= 0)
            {
                return;
            }
            EnsureCapacity(count);
            for (int i = 0; i < count; i++)
            {
                chars[charCount++] = value[start + i];
            }
        }

        /// <summary>
        /// Writes digits least significant first and then reverses them in place. For 307, "703" is
        /// written and then swapped end for end to give "307".
        /// </summary>
        public virtual void Append(int value)
        {
            // 13 slots cover a minus sign plus the ten digits of the largest int.
            EnsureCapacity(13);
            if (value < 0)
            {
                chars[charCount++] = '-';
                value = -value;
            }
            int digits = 0;
            for (; value > 0; value /= 10)
            {
                chars[charCount++] = (char)('0' + value % 10);
                digits++;
            }
            // The digit loop writes nothing for 0, so that case gets a single '0'. Otherwise only
            // the digits just written are reversed, leaving the sign and earlier text in place.
            if (digits > 0)
            {
                for (int left = charCount - digits, right = charCount - 1; left < right; left++, right--)
                {
                    char swap = chars[left];
                    chars[left] = chars[right];
                    chars[right] = swap;
                }
            }
            else
            {
                chars[charCount++] = '0';
            }
        }

        /// <summary>
        /// Writes value in hexadecimal, with lowercase digits for 'x' and uppercase for 'X'. The
        /// rest of the format must be a width from 1 to 31, and the result is left-padded with
        /// zeros to that width. A bare "x" fails the width parse and throws. A null or empty format
        /// writes the decimal form instead.
        /// </summary>
        public virtual void AppendFormatted(int value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                Append(value);
                return;
            }
            bool upperCase = false;
            int width;
            char kind = format[0];
            if (kind == 'X')
            {
                upperCase = true;
            }
            else if (kind != 'x')
            {
                throw new System.FormatException();
            }
            if (int.TryParse(format.Substring(1), out width) && width > 0 && width < 32)
            {
                // A negative value is written as '-' followed by the hex digits of its magnitude,
                // so -255 with "x4" gives "-00ff".
                if (value < 0)
                {
                    value = -value;
                    Append('-');
                }
                int digits = 0;
                // Loops while the width is unfilled or digits remain, so the padding zeros come
                // out together with the digits. For 255 and "X4", the chars F, F, 0 and 0 are
                // appended and then reversed to "00FF". Append(char) reserves room for each char,
                // so this path makes no EnsureCapacity call of its own.
                for (; digits < width || value > 0; value /= 0x10, digits++)
                {
                    int digit = value % 0x10;
                    if (digit <= 9)
                    {
                        Append((char)(digit + '0'));
                    }
                    else
                    {
                        Append((char)(digit - 10 + (upperCase ? 'A' : 'a')));
                    }
                }
                // Reverses only the last digits chars appended, so the '-' and earlier text keep
                // their places.
                for (int i = 0; i < digits / 2; i++)
                {
                    char swap = chars[charCount - i - 1];
                    chars[charCount - i - 1] = chars[charCount - digits + i];
                    chars[charCount - digits + i] = swap;
                }
                return;
            }
            throw new System.FormatException();
        }

        public virtual void Append(char value)
        {
            EnsureCapacity(1);
            chars[charCount++] = value;
        }

        /// <summary>
        /// Uses the Precision property as the number of decimals.
        /// </summary>
        public void Append(double value)
        {
            Append(value, precision);
        }

        /// <summary>
        /// Accepts only "f" followed by an integer, for example "f3" for three decimals. A bare "f"
        /// fails the parse and throws FormatException.
        /// </summary>
        public virtual void AppendFormatted(double value, string format)
        {
            int decimals;
            if (format.StartsWith("f") && int.TryParse(format.Substring(1), out decimals))
            {
                Append(value, decimals);
                return;
            }
            throw new System.FormatException();
        }

        /// <summary>
        /// Writes the rounded value with at most decimals digits after the point and no trailing
        /// zeros. Trace 3.14159 with 2 decimals: rounding gives 3.14 and the integer part 3 is
        /// written. The fraction becomes 0.140001, the digit 1 is taken by truncating 1.40001, and
        /// the last digit 4 comes from rounding 14.0001, giving "3.14".
        /// </summary>
        public virtual void Append(double value, int decimals)
        {
            // 14 slots cover a sign, the ten digits of an int integer part and the point, plus
            // decimals more slots for the fraction.
            EnsureCapacity(14 + decimals);
            // Rounds to the requested number of decimals, so that the digits written below need no
            // further carry.
            value = System.Math.Round(value, decimals);
            // The sign is tested after rounding, so a small negative value that rounds to negative
            // zero gets no minus sign, because negative zero is not less than zero.
            if (value < 0)
            {
                chars[charCount++] = '-';
                value = -value;
            }
            int digits = 0;
            int integerPart = (int)value;
            // Nudges the fraction up slightly so that truncating each scaled digit below still
            // yields the intended digit when the binary double sits just under its decimal value.
            value = value - integerPart + 0.000001;
            for (; integerPart > 0; integerPart /= 10)
            {
                chars[charCount++] = (char)('0' + integerPart % 10);
                digits++;
            }
            if (digits > 0)
            {
                for (int left = charCount - digits, right = charCount - 1; left < right; left++, right--)
                {
                    char swap = chars[left];
                    chars[left] = chars[right];
                    chars[right] = swap;
                }
            }
            else
            {
                chars[charCount++] = '0';
            }
            // Skips the fraction entirely when decimals is 0, leaving only the integer digits.
            if (value > 0 && decimals > 0)
            {
                chars[charCount++] = '.';
                // Takes all but the last decimal digit by truncating the scaled fraction. Because
                // value keeps growing, integerPart holds every digit so far, and % 10 picks only
                // the newest one.
                for (int d = 0; d < decimals - 1; d++)
                {
                    value *= 10;
                    integerPart = (int)value;
                    chars[charCount++] = (char)('0' + integerPart % 10);
                }
                // The last digit is rounded instead of truncated. For example, 1.25 with 2
                // decimals yields "1.25".
                value *= 10;
                integerPart = (int)System.Math.Round(value);
                chars[charCount++] = (char)('0' + integerPart % 10);
                // Removes trailing zeros, and the point too if nothing follows it. For example,
                // 2.0 becomes "2.00" and then "2".
                for (int i = charCount - 1; i >= 0; i--)
                {
                    // Scans backward from the end, dropping zeros. Reaching the point removes the
                    // point too, and any other digit ends the trim just after it. The scan stops
                    // at the point at the latest, so integer digits are never removed. Setting i
                    // to -1 ends the for loop, because break here only leaves the switch.
                    switch (chars[i])
                    {
                        case '0':
                            {
                                continue;
                            }
                        case '.':
                            {
                                charCount = i;
                                i = -1;
                                break;
                            }
                        default:
                            {
                                charCount = i + 1;
                                i = -1;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// These static adapters bind the table delegates to the instance methods, so a lookup by
        /// type ends in the matching typed overload.
        /// </summary>
        private static void AppendBoolValue(bool value, FormatBuilder builder)
        {
            builder.Append(value ? "true" : "false");
        }

        /// <summary>
        /// Forwards the item format, such as "f3", to AppendFormatted(double, string).
        /// </summary>
        private static void AppendDoubleFormatted(double value, string format, FormatBuilder builder)
        {
            builder.AppendFormatted(value, format);
        }

        private static void AppendDoubleValue(double value, FormatBuilder builder)
        {
            builder.Append(value);
        }

        private static void AppendStringValue(string value, FormatBuilder builder)
        {
            builder.Append(value);
        }

        private static void AppendIntValue(int value, FormatBuilder builder)
        {
            builder.Append(value);
        }

        /// <summary>
        /// Forwards the item format, such as "x4", to AppendFormatted(int, string).
        /// </summary>
        private static void AppendIntFormatted(int value, string format, FormatBuilder builder)
        {
            builder.AppendFormatted(value, format);
        }

        private static void AppendCharValue(char value, FormatBuilder builder)
        {
            builder.Append(value);
        }

        /// <summary>
        /// Copies literal text from position up to the next placeholder and returns that
        /// placeholder's index, leaving position just past its closing brace. At the end of format,
        /// it copies the remaining text and returns -1. Only '{' is special: "{{" copies a single
        /// '{', since the literal restarts at the second brace and the scan then steps past it. A
        /// null format or an out-of-range position returns -1 and copies nothing.
        /// </summary>
        private int NextPlaceholder(string format, ref int position)
        {
            if (format == null || position < 0 || position >= format.Length)
            {
                return -1;
            }
            int start = position;
            while (position < format.Length)
            {
                char current = format[position];
                if (current == '{')
                {
                    // Writes the literal text before the brace first, so the output keeps the
                    // order of the format.
                    AppendSubstring(format, start, position - start);
                    position++;
                    start = position;
                    if (position >= format.Length || format[position] != '{')
                    {
                        int index;
                        // The '}' must follow the digits directly, so "{0 }" or "{x}" throws
                        // FormatException.
                        if (TryParseInteger(ref position, format, out index) && format[position++] == '}')
                        {
                            return index;
                        }
                        throw new System.FormatException();
                    }
                }
                position++;
            }
            AppendSubstring(format, start, position - start);
            return -1;
        }

        /// <summary>
        /// Works like NextPlaceholder but also accepts "{index:spec}" and returns the text between
        /// ':' and '}' through itemFormat, for example "x4" for "{0:x4}". itemFormat stays null
        /// when no ':' follows the index.
        /// </summary>
        private int NextFormattedPlaceholder(string format, ref int position, out string itemFormat)
        {
            itemFormat = null;
            if (format == null || position < 0 || position >= format.Length)
            {
                return -1;
            }
            int start = position;
            while (position < format.Length)
            {
                char current = format[position];
                if (current == '{')
                {
                    AppendSubstring(format, start, position - start);
                    position++;
                    start = position;
                    if (position >= format.Length || format[position] != '{')
                    {
                        int index;
                        if (TryParseInteger(ref position, format, out index))
                        {
                            if (format[position] == ':')
                            {
                                position++;
                                int formatStart = position;
                                while (position < format.Length)
                                {
                                    if (format[position] == '}')
                                    {
                                        break;
                                    }
                                    position++;
                                }
                                itemFormat = format.Substring(formatStart, position - formatStart);
                            }
                            // The closing brace is required both with and without an item format.
                            // A ':' with no closing '}' throws FormatException.
                            if (position < format.Length && format[position] == '}')
                            {
                                position++;
                                return index;
                            }
                        }
                        throw new System.FormatException();
                    }
                }
                position++;
            }
            AppendSubstring(format, start, position - start);
            return -1;
        }

        /// <summary>
        /// Reads an optional sign and decimal digits starting at position, leaving position on the
        /// first char that ends the number. state is 0 at the start, 1 after a sign, 2 within
        /// digits and 3 to stop. A second sign, a sign after digits, any other char, or the end of
        /// text (read as '\0') stops the scan. For "+12}", the result is 12 with position on '}'.
        /// </summary>
        private static bool TryParseInteger(ref int position, string text, out int result)
        {
            byte state = 0;
            result = 0;
            int sign = 1;
            bool hasDigits = false;
            int startPosition = position;
            while (true)
            {
                char current = position < text.Length ? text[position] : '\0';
                switch (current)
                {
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
                        {
                            hasDigits = true;
                            state = 2;
                            result = result * 10 + current - '0';
                            break;
                        }
                    case '+':
                        {
                            if (state == 0)
                            {
                                state = 1;
                            }
                            else
                            {
                                state = 3;
                            }
                            break;
                        }
                    case '-':
                        {
                            if (state == 0)
                            {
                                state = 1;
                                sign = -1;
                            }
                            else
                            {
                                state = 3;
                            }
                            break;
                        }
                    default:
                        {
                            state = 3;
                            break;
                        }
                }
                if (state == 3)
                {
                    break;
                }
                position++;
            }
            // With no digits, position is restored and false is returned, and both placeholder
            // scanners then throw FormatException.
            if (!hasDigits)
            {
                position = startPosition;
                return false;
            }
            // The sign is applied once, after all digits are read. A negative index matches no
            // case in the Append overloads, so "{-1}" throws there.
            result = result * sign;
            return true;
        }

        /// <summary>
        /// Picks the appender by the static type argument A, not the runtime type. A value passed
        /// as object or as int? therefore finds no entry and throws FormatException.
        /// </summary>
        internal void AppendValue<A>(A value)
        {
            object appender;
            if (plainAppenders.TryGetValue(typeof(A), out appender))
            {
                ((PlainAppender<A>)appender)(value, this);
                return;
            }
            throw new System.FormatException();
        }

        private void AppendFormattedValue<A>(A value, string itemFormat)
        {
            // A null or empty item format falls back to the plain appender, so "{0}" and "{0:}"
            // write the same text.
            if (string.IsNullOrEmpty(itemFormat))
            {
                this.AppendValue(value);
                return;
            }
            object appender;
            if (formatAppenders.TryGetValue(typeof(A), out appender))
            {
                ((FormatAppender<A>)appender)(value, itemFormat, this);
                return;
            }
            throw new System.FormatException();
        }

        /// <summary>
        /// Writes format with each "{0}" replaced by arg0. The placeholder may repeat, and any
        /// other index throws FormatException. Text written before a throw stays in the buffer.
        /// </summary>
        public void Append<A>(string format, A arg0)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                if (index == 0)
                {
                    this.AppendValue(arg0);
                }
                else
                {
                    throw new System.FormatException();
                }
            }
        }

        /// <summary>
        /// Works like Append&lt;A&gt;, but a placeholder may carry an item format such as "{0:f1}",
        /// which is handed to the formatted appenders for int and double.
        /// </summary>
        public void AppendFormatted<A>(string format, A arg0)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                if (index == 0)
                {
                    this.AppendFormattedValue(arg0, itemFormat);
                }
                else
                {
                    throw new System.FormatException();
                }
            }
        }

        /// <summary>
        /// Index 0 takes arg0 and index 1 takes arg1, in any order and any number of times, so
        /// "{1}-{0}" writes arg1 first.
        /// </summary>
        public void Append<A, B>(string format, A arg0, B arg1)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Each placeholder has its own item format, so with an int arg0, "{0:x2}{0}" writes it in
        /// hex and then in decimal.
        /// </summary>
        public void AppendFormatted<A, B>(string format, A arg0, B arg1)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendFormattedValue(arg0, itemFormat);
                            break;
                        }
                    case 1:
                        {
                            this.AppendFormattedValue(arg1, itemFormat);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 2 select arg0 to arg2, and any other index throws FormatException.
        /// </summary>
        public void Append<A, B, C>(string format, A arg0, B arg1, C arg2)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    case 2:
                        {
                            this.AppendValue(arg2);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Dispatches indices 0 to 2 as in the two-argument formatted form, each with its own item
        /// format.
        /// </summary>
        public void AppendFormatted<A, B, C>(string format, A arg0, B arg1, C arg2)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendFormattedValue(arg0, itemFormat);
                            break;
                        }
                    case 1:
                        {
                            this.AppendFormattedValue(arg1, itemFormat);
                            break;
                        }
                    case 2:
                        {
                            this.AppendFormattedValue(arg2, itemFormat);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 3 select arg0 to arg3, and any other index throws FormatException.
        /// </summary>
        public void Append<A, B, C, D>(string format, A arg0, B arg1, C arg2, D arg3)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    case 2:
                        {
                            this.AppendValue(arg2);
                            break;
                        }
                    case 3:
                        {
                            this.AppendValue(arg3);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

		/// <summary>
		/// Indices 0 to 3 select arg0 to arg3, each with its own item format.
		/// </summary>
		public void AppendFormatted<A, B, C, D>(string format, A arg0, B arg1, C arg2, D arg3)
		{
			int position = 0;
			int placeholder;
			string itemFormat;
			while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
			{
				int index = placeholder;
				switch (index)
				{
					case 0:
						{
							this.AppendFormattedValue(arg0, itemFormat);
							break;
						}
					case 1:
						{
							this.AppendFormattedValue(arg1, itemFormat);
							break;
						}
					case 2:
						{
							this.AppendFormattedValue(arg2, itemFormat);
							break;
						}
					case 3:
						{
							this.AppendFormattedValue(arg3, itemFormat);
							break;
						}
					default:
						{
							throw new System.FormatException();
						}
				}
			}
		}

        /// <summary>
        /// Indices 0 to 4 select arg0 to arg4, and any other index throws FormatException.
        /// </summary>
        public void Append<A, B, C, D, E>(string format, A arg0, B arg1, C arg2, D arg3, E arg4)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    case 2:
                        {
                            this.AppendValue(arg2);
                            break;
                        }
                    case 3:
                        {
                            this.AppendValue(arg3);
                            break;
                        }
                    case 4:
                        {
                            this.AppendValue(arg4);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 4 select arg0 to arg4, each with its own item format.
        /// </summary>
        public void AppendFormatted<A, B, C, D, E>(string format, A arg0, B arg1, C arg2, D arg3, E arg4)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendFormattedValue(arg0, itemFormat);
                            break;
                        }
                    case 1:
                        {
                            this.AppendFormattedValue(arg1, itemFormat);
                            break;
                        }
                    case 2:
                        {
                            this.AppendFormattedValue(arg2, itemFormat);
                            break;
                        }
                    case 3:
                        {
                            this.AppendFormattedValue(arg3, itemFormat);
                            break;
                        }
                    case 4:
                        {
                            this.AppendFormattedValue(arg4, itemFormat);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 5 select arg0 to arg5, and any other index throws FormatException.
        /// </summary>
        public void Append<A, B, C, D, E, F>(string format, A arg0, B arg1, C arg2, D arg3, E arg4, F arg5)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    case 2:
                        {
                            this.AppendValue(arg2);
                            break;
                        }
                    case 3:
                        {
                            this.AppendValue(arg3);
                            break;
                        }
                    case 4:
                        {
                            this.AppendValue(arg4);
                            break;
                        }
                    case 5:
                        {
                            this.AppendValue(arg5);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 5 select arg0 to arg5, each with its own item format.
        /// </summary>
        public void AppendFormatted<A, B, C, D, E, F>(string format, A arg0, B arg1, C arg2, D arg3, E arg4, F arg5)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendFormattedValue(arg0, itemFormat);
                            break;
                        }
                    case 1:
                        {
                            this.AppendFormattedValue(arg1, itemFormat);
                            break;
                        }
                    case 2:
                        {
                            this.AppendFormattedValue(arg2, itemFormat);
                            break;
                        }
                    case 3:
                        {
                            this.AppendFormattedValue(arg3, itemFormat);
                            break;
                        }
                    case 4:
                        {
                            this.AppendFormattedValue(arg4, itemFormat);
                            break;
                        }
                    case 5:
                        {
                            this.AppendFormattedValue(arg5, itemFormat);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 7 select arg0 to arg7, and any other index throws FormatException.
        /// </summary>
        public void Append<A, B, C, D, E, F, G, H>(string format, A arg0, B arg1, C arg2, D arg3, E arg4, F arg5, G arg6, H arg7)
        {
            int position = 0;
            int placeholder;
            while ((placeholder = NextPlaceholder(format, ref position)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendValue(arg0);
                            break;
                        }
                    case 1:
                        {
                            this.AppendValue(arg1);
                            break;
                        }
                    case 2:
                        {
                            this.AppendValue(arg2);
                            break;
                        }
                    case 3:
                        {
                            this.AppendValue(arg3);
                            break;
                        }
                    case 4:
                        {
                            this.AppendValue(arg4);
                            break;
                        }
                    case 5:
                        {
                            this.AppendValue(arg5);
                            break;
                        }
                    case 6:
                        {
                            this.AppendValue(arg6);
                            break;
                        }
                    case 7:
                        {
                            this.AppendValue(arg7);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Indices 0 to 7 select arg0 to arg7, each with its own item format.
        /// </summary>
        public void AppendFormatted<A, B, C, D, E, F, G, H>(string format, A arg0, B arg1, C arg2, D arg3, E arg4, F arg5, G arg6, H arg7)
        {
            int position = 0;
            int placeholder;
            string itemFormat;
            while ((placeholder = NextFormattedPlaceholder(format, ref position, out itemFormat)) != -1)
            {
                int index = placeholder;
                switch (index)
                {
                    case 0:
                        {
                            this.AppendFormattedValue(arg0, itemFormat);
                            break;
                        }
                    case 1:
                        {
                            this.AppendFormattedValue(arg1, itemFormat);
                            break;
                        }
                    case 2:
                        {
                            this.AppendFormattedValue(arg2, itemFormat);
                            break;
                        }
                    case 3:
                        {
                            this.AppendFormattedValue(arg3, itemFormat);
                            break;
                        }
                    case 4:
                        {
                            this.AppendFormattedValue(arg4, itemFormat);
                            break;
                        }
                    case 5:
                        {
                            this.AppendFormattedValue(arg5, itemFormat);
                            break;
                        }
                    case 6:
                        {
                            this.AppendFormattedValue(arg6, itemFormat);
                            break;
                        }
                    case 7:
                        {
                            this.AppendFormattedValue(arg7, itemFormat);
                            break;
                        }
                    default:
                        {
                            throw new System.FormatException();
                        }
                }
            }
        }


        /// <summary>
        /// Copies the used prefix into a new string, and the builder can keep appending afterwards.
        /// </summary>
        public override string ToString()
        {
            return new string(chars, 0, charCount);
        }


        /// <summary>
        /// Holds the backing array, whose length is the capacity. EnsureCapacity may replace it
        /// through Array.Resize.
        /// </summary>
        protected char[] chars;
        /// <summary>
        /// Counts the chars in use. Every writer appends at this index and advances it.
        /// </summary>
        protected int charCount;
    }
}
