/*
 * Builds text in a growable char array and appends strings, chars, ints, hex ints and
 * fixed-precision doubles by writing digits straight into the buffer instead of using the
 * framework's number formatting. Every append first reserves room with EnsureCapacity, which
 * either hands growth to a ResizeRequested subscriber or grows the array past the needed size. The
 * generic Append and AppendFormatted overloads take a template with {n} or {n:fmt} placeholders.
 * AppendCheck or AppendFormatCheck copies the literal text and returns the next placeholder index,
 * ParseIndex reads that number, and the index picks an argument. Arguments are routed by their
 * static type through two static delegate tables filled once in the static constructor, so only
 * string, int, char, double and bool can be placed, and only int and double accept a format.
 */
using System;
using System.Collections.Generic;

namespace Dalronia
{
    public class TextBuilder
    {
        public delegate void ResizeHandler(TextBuilder sender);
        /// <summary>
        /// When a handler is attached, EnsureCapacity calls it instead of growing the array itself.
        /// The append then writes straight into CharData, so the array must have room by the time
        /// the handler returns.
        /// </summary>
        public event ResizeHandler ResizeRequested;
        public TextBuilder()
        {
            // Default capacity is 10 characters, and it grows on demand.
            CharData = new char[10];
        }
        public TextBuilder(int capacity)
        {
            CharData = new char[capacity];
        }
        /// <summary>
        /// Digits after the point used by Append(double). The double writer actually emits one more
        /// rounded digit and then trims trailing zeros.
        /// </summary>
        private int precision = 2;
        public int Precision
        {
            get { return precision; }
            set { precision = value; }
        }
        /// <summary>
        /// Guarantees room for count more characters after CharCount. Without a handler the array
        /// grows to twice the needed total: 8 used plus 5 requested on a 10-slot array gives 26
        /// slots, so repeated small appends resize only occasionally.
        /// </summary>
        public virtual void EnsureCapacity(int count)
        {
            if (CharCount + count > CharData.Length)
            {
                if (ResizeRequested != null)
                {
                    ResizeRequested(this);
                    return;
                }
                Array.Resize(ref CharData, 2 * (CharCount + count));
            }
        }
        /// <summary>
        /// Backing array. Only the first CharCount entries are text; the rest is spare capacity or
        /// stale characters.
        /// </summary>
        protected char[] CharData;
        /// <summary>
        /// Exposes the live array itself, so callers reading it must stop at Length.
        /// </summary>
        public char[] Buffer { get { return CharData; } }
        protected int CharCount;
        /// <summary>
        /// The setter writes the count directly with no bounds check. Lowering it truncates the
        /// text, and later appends overwrite the dropped characters.
        /// </summary>
        public int Length { get { return CharCount; } set { CharCount = value; } }
        public string ToString(int index, int length)
        {
            // Only checks that the range ends within the text. The string constructor rejects
            // negative arguments on its own.
            if (index + length > CharCount)
                throw new ArgumentException("invalid offset or length");
            return new string(CharData, index, length);
        }
        public void Append(TextBuilder value)
        {
            // Copies the other builder's first Length characters out of its buffer.
            this.AppendChars(value.Buffer, 0, value.Length);
        }
        public virtual void Append(string value)
        {
            // Null or empty strings append nothing and leave capacity untouched.
            if (string.IsNullOrEmpty(value))
                return;
            EnsureCapacity(value.Length);
            value.CopyTo(0, CharData, CharCount, value.Length);
            CharCount += value.Length;
        }
        public virtual void AppendSubstring(string value, int startIndex, int count)
        {
            // The template parsers use this for literal runs, where count is zero between adjacent
            // placeholders and the call is then skipped.
            if (string.IsNullOrEmpty(value) || count <= 0)
                return;
            EnsureCapacity(count);
            value.CopyTo(startIndex, CharData, CharCount, count);
            CharCount += count;
        }
        public virtual void AppendChars(char[] value, int startIndex, int count)
        {
            // Copies one character at a time after a single capacity check. A null array or a
            // non-positive count appends nothing.
            if (value == null || count <= 0)
                return;
            EnsureCapacity(count);
            for (int i = 0; i < count; i++)
                CharData[CharCount++] = value[startIndex + i];
        }

        /// <summary>
        /// Writes the decimal digits least significant first, then reverses them in place. For
        /// example, 120 is written as '0','2','1' and swapped to "120", while zero skips the digit
        /// loop and writes a single '0'. A negative value writes '-' first and is then treated as
        /// its magnitude.
        /// </summary>
        public virtual void Append(int value)
        {
            // 13 slots exceed a minus sign plus the ten digits any int can have.
            EnsureCapacity(13);
            int size, start, end;
            char t;
            if (value < 0)
            {
                CharData[CharCount++] = '-';
                value = -value;
            }
            size = 0;
            for (; value > 0; value /= 10)
            {
                CharData[CharCount++] = (char)('0' + value % 10);
                size++;
            }
            // size counts only the digits, so the reversal leaves the minus sign in front.
            if (size > 0)
            {
                start = CharCount - size;
                end = CharCount - 1;
                for (; start < end; start++, end--)
                {
                    t = CharData[start];
                    CharData[start] = CharData[end];
                    CharData[end] = t;
                }
            }
            else
                CharData[CharCount++] = '0';
        }
        /// <summary>
        /// An empty format falls back to plain decimal. Otherwise only x or X followed by a width
        /// from 1 to 31 is accepted, and anything else raises FormatException. Hex digits come out
        /// lowest first and are padded with zeros up to at least the width, then the last i
        /// characters are reversed. For example, 255 with "X4" emits F, F, 0, 0 and reverses to
        /// "00FF", while 255 with "x1" gives "ff" because the loop also runs while value stays
        /// above zero.
        /// </summary>
        public virtual void AppendIntegerFormatted(int value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                Append(value);
                return;
            }
            bool upper = false;
            if (format[0] == 'X' || format[0] == 'x')
            {
                upper = format[0] == 'X';
                int n;
                if (int.TryParse(format.Substring(1), out n) && n > 0 && n < 32)
                {
                    if (value < 0)
                    {
                        value = -value;
                        // The sign goes in before the digit loop, so it sits outside the i
                        // reversed characters.
                        Append('-');
                    }
                    int i;
                    for (i = 0; i < n || value > 0; value /= 16, i++)
                    {
                        int d = value % 16;
                        if (d <= 9)
                            Append((char)(d + '0'));
                        else
                            Append((char)(d - 10 + (upper ? 'A' : 'a')));
                    }
                    for (int k = 0; k < i / 2; k++)
                    {
                        char t = CharData[CharCount - k - 1];
                        CharData[CharCount - k - 1] = CharData[CharCount - i + k];
                        CharData[CharCount - i + k] = t;
                    }
                    return;
                }
            }
            throw new FormatException();
        }
        /// <summary>
        /// Checks capacity for every character, which the hex writer relies on as it appends digit
        /// by digit.
        /// </summary>
        public virtual void Append(char value)
        {
            EnsureCapacity(1);
            CharData[CharCount++] = value;
        }
        public void Append(double value)
        {
            // Uses the Precision property, which is 2 unless changed.
            this.Append(value, precision);
        }
        public virtual void AppendDoubleFormatted(double value, string format)
        {
            int precision;
            // Accepts only a lowercase f followed by an integer, such as "f3", which becomes the
            // precision. "F3" or a bare "f" throws FormatException.
            if (format.StartsWith("f") && int.TryParse(format.Substring(1), out precision))
            {
                Append(value, precision);
                return;
            }
            throw new FormatException();
        }
        /// <summary>
        /// Rounds to precision + 1 places and writes the integer part through a long, reversing
        /// digits as Append(int) does. It then writes precision truncated fraction digits plus one
        /// rounded digit, and finally strips trailing zeros and a bare point. For example, with
        /// precision 2, 2.5 writes "2.500" and trims to "2.5", 2.0 writes "2.000" and trims to "2",
        /// and 3.14159 gives "3.142".
        /// </summary>
        public virtual void Append(double value, int precision)
        {
            // Room for a sign, up to 19 digits of a long, the point, and precision + 1 fraction
            // digits.
            EnsureCapacity(22 + precision);
            value = Math.Round(value, precision + 1);
            int post_begin, post_end;
            char t;
            if (value < 0.0)
            {
                CharData[CharCount++] = '-';
                value = -value;
            }
            int size = 0;
            long ip = (long)value;
            // Keeps only the fraction and adds a small nudge, so a fraction stored slightly below
            // its decimal value is not truncated one digit low by the loop further down.
            value = value - ip + 0.000001;
            for (; ip > 0; ip /= 10)
            {
                CharData[CharCount++] = (char)('0' + ip % 10);
                size++;
            }
            if (size > 0)
            {
                post_begin = CharCount - size;
                post_end = CharCount - 1;
                for (; post_begin < post_end; post_begin++, post_end--)
                {
                    t = CharData[post_begin];
                    CharData[post_begin] = CharData[post_end];
                    CharData[post_end] = t;
                }
            }
            else
                CharData[CharCount++] = '0';
            // After the nudge the fraction is positive, so with a positive precision the point and
            // digits are written and the trim below removes what is not needed. A precision of 0
            // or less writes only the integer part.
            if (value > 0.0 && precision > 0)
            {
                CharData[CharCount++] = '.';
                int l;
                for (int i = 0; i < precision; i++)
                {
                    value *= 10.0;
                    // The cast truncates, and % 10 keeps just the newest digit, since value still
                    // carries the earlier digits after each multiply by ten.
                    ip = (int)value;
                    CharData[CharCount++] = (char)('0' + ip % 10);
                }
                value *= 10.0;
                // The final digit is rounded rather than truncated, and % 10 keeps only its last
                // decimal digit.
                ip = (int)Math.Round(value);
                CharData[CharCount++] = (char)('0' + ip % 10);
                // Scans back to the first non-zero character. If that is the point, the point is
                // dropped too; otherwise the text ends just after it. Setting l to -1 ends the
                // loop, and the point written above stops the scan before it can reach integer
                // digits.
                for (l = CharCount - 1; l >= 0; l--)
                    if (CharData[l] != '0')
                    {
                        if (CharData[l] == '.')
                            CharCount = l;
                        else
                            CharCount = l + 1;
                        l = -1;
                    }
            }

        }

        /// <summary>
        /// Type-keyed tables of AppendAction&lt;T&gt; or AppendFormatAction&lt;T&gt; delegates,
        /// stored as object because the type arguments differ. Lookups cast back using the same T,
        /// so each entry must be registered under its own delegate's type argument.
        /// </summary>
        private static readonly Dictionary<Type, object> appendMethodsDictionary
            = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, object> appendFormatMethodsDictionary
            = new Dictionary<Type, object>();
        /// <summary>
        /// Runs once before first use. The overload bound for each AppendValue or AppendFormatValue
        /// is chosen by the delegate's T.
        /// </summary>
        static TextBuilder()
        {
            appendMethodsDictionary.Add(typeof(string), new AppendAction<string>(AppendValue));
            appendMethodsDictionary.Add(typeof(int), new AppendAction<int>(AppendValue));
            appendFormatMethodsDictionary.Add(typeof(int), new AppendFormatAction<int>(AppendFormatValue));
            appendMethodsDictionary.Add(typeof(char), new AppendAction<char>(AppendValue));
            appendMethodsDictionary.Add(typeof(double), new AppendAction<double>(AppendValue));
            appendFormatMethodsDictionary.Add(typeof(double), new AppendFormatAction<double>(AppendFormatValue));
            // bool has no format entry, so a bool placeholder with a format such as {0:x} throws
            // FormatException.
            appendMethodsDictionary.Add(typeof(bool), new AppendAction<bool>(AppendValue));
        }
        private static void AppendValue(bool value, TextBuilder textBuilder)
        {
            // Writes lowercase true or false.
            textBuilder.Append(value ? "true" : "false");
        }
        private static void AppendFormatValue(double value, string format, TextBuilder textBuilder)
        {
            textBuilder.AppendDoubleFormatted(value, format);
        }
        private static void AppendValue(double value, TextBuilder textBuilder)
        {
            textBuilder.Append(value);
        }
        private static void AppendValue(string value, TextBuilder textBuilder)
        {
            textBuilder.Append(value);
        }
        private static void AppendValue(int value, TextBuilder textBuilder)
        {
            textBuilder.Append(value);
        }
        private static void AppendFormatValue(int value, string format, TextBuilder textBuilder)
        {
            textBuilder.AppendIntegerFormatted(value, format);
        }
        private static void AppendValue(char value, TextBuilder textBuilder)
        {
            textBuilder.Append(value);
        }
        /// <summary>
        /// Copies literal text from sourceIndex up to the next placeholder, consumes the
        /// placeholder and returns its index, leaving sourceIndex just past the closing brace for
        /// the next call. At the end of source it copies the remaining text and returns -1, which
        /// ends the callers' loops. A null source or an index already at the end returns -1 at
        /// once. For example, "a{0}b" first copies "a" and returns 0, then copies "b" and returns
        /// -1.
        /// </summary>
        private int AppendCheck(string source, ref int sourceIndex)
        {
            if (source == null || sourceIndex < 0 || sourceIndex >= source.Length)
                return -1;
            int startBlockIndex = sourceIndex;
            while (sourceIndex < source.Length)
            {
                char c = source[sourceIndex];
                if (c == '{')
                {
                    AppendSubstring(source, startBlockIndex, sourceIndex - startBlockIndex);
                    sourceIndex++;
                    // For a doubled brace the literal run restarts at the second '{', which the
                    // increment below then steps over. The second brace is therefore copied as
                    // text, and "{{" writes one brace.
                    startBlockIndex = sourceIndex;
                    if (sourceIndex >= source.Length || source[sourceIndex] != '{')
                    {
                        int result;
                        // The index must be followed directly by '}', so spaces or other text
                        // inside the braces throw FormatException.
                        if (ParseIndex(ref sourceIndex, source, out result) && source[sourceIndex++] == '}')
                            return result;
                        throw new FormatException();
                    }
                }
                sourceIndex++;
            }
            AppendSubstring(source, startBlockIndex, sourceIndex - startBlockIndex);
            return -1;
        }
        /// <summary>
        /// Same scan as AppendCheck, except that after the index an optional ':' starts a format
        /// that runs to the next '}'. For example, "{1:X4}" returns 1 with format "X4". format is
        /// reset to null on each call, so a placeholder without ':' yields null and is appended
        /// unformatted.
        /// </summary>
        private int AppendFormatCheck(string source, ref int sourceIndex, out string format)
        {
            format = null;
            if (source == null || sourceIndex < 0 || sourceIndex >= source.Length)
                return -1;
            int startBlockIndex = sourceIndex;
            while (sourceIndex < source.Length)
            {
                char c = source[sourceIndex];
                if (c == '{')
                {
                    AppendSubstring(source, startBlockIndex, sourceIndex - startBlockIndex);
                    sourceIndex++;
                    startBlockIndex = sourceIndex;
                    if (sourceIndex >= source.Length || source[sourceIndex] != '{')
                    {
                        int result;
                        if (ParseIndex(ref sourceIndex, source, out result))
                        {
                            if (source[sourceIndex] == ':')
                            {
                                sourceIndex++;
                                int fs = sourceIndex;
                                while (sourceIndex < source.Length)
                                {
                                    if (source[sourceIndex] == '}')
                                        break;
                                    sourceIndex++;
                                }
                                format = source.Substring(fs, sourceIndex - fs);
                            }
                            if (sourceIndex < source.Length && source[sourceIndex] == '}')
                            {
                                sourceIndex++;
                                return result;
                            }
                        }
                        // Reached when no digits were found, or when the format runs to the end of
                        // source without a closing '}'.
                        throw new FormatException();
                    }
                }
                sourceIndex++;
            }
            AppendSubstring(source, startBlockIndex, sourceIndex - startBlockIndex);
            return -1;
        }

        /// <summary>
        /// Reads an optional single '+' or '-' followed by decimal digits starting at sourceIndex,
        /// and leaves sourceIndex on the first character that does not fit. state 0 is the start, 1
        /// is after a sign, 2 is inside digits and 3 means stop. A second sign, a sign after
        /// digits, or any other character stops the scan, and reading past the end acts as '\0',
        /// which also stops it. With no digit, sourceIndex is restored and false is returned, so
        /// "{x}" and "{-}" both fail.
        /// </summary>
        private static bool ParseIndex(ref int sourceIndex, string format, out int index)
        {
            byte state = 0;
            index = 0;
            int sign = 1;
            bool hasDigit = false;
            int sourceIndexBackup = sourceIndex;
            while (true)
            {
                char c = sourceIndex < format.Length ? format[sourceIndex] : '\0';
                switch (c)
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
                        hasDigit = true;
                        state = 2;
                        // Accumulates digits left to right: "12" gives 1, then 12.
                        index = index * 10 + c - '0';
                        break;
                    case '+':
                        if (state == 0) state = 1;
                        else state = 3;
                        break;
                    case '-':
                        if (state == 0)
                        {
                            state = 1;
                            sign = -1;
                        }
                        else state = 3;
                        break;
                    default:
                        state = 3;
                        break;
                }
                if (state == 3) break;
                sourceIndex++;
            }
            if (!hasDigit)
            {
                sourceIndex = sourceIndexBackup;
                return false;
            }
            // The sign is applied after all digits, so "-3" yields -3.
            index = index * sign;
            return true;
        }

        /// <summary>
        /// Looks up the plain append delegate by the static type argument, not the runtime type. A
        /// value passed as object, or of any unregistered type, throws FormatException.
        /// </summary>
        internal void AppendArgument<A>(A value)
        {
            object appendMethodObject;
            if (appendMethodsDictionary.TryGetValue(typeof(A), out appendMethodObject))
            {
                ((AppendAction<A>)appendMethodObject)(value, this);
                return;
            }
            throw new FormatException();
        }
        private void InternalInvokeAppendFormatMethod<A>(A value, string format)
        {
            // A null or empty format falls back to the plain table. Otherwise only types with a
            // format entry, int and double, can be formatted.
            if (string.IsNullOrEmpty(format))
            {
                this.AppendArgument(value);
                return;
            }
            object appendFormatMethodObject;
            if (appendFormatMethodsDictionary.TryGetValue(typeof(A), out appendFormatMethodObject))
            {
                ((AppendFormatAction<A>)appendFormatMethodObject)(value, format, this);
                return;
            }
            throw new FormatException();
        }
        /// <summary>
        /// Each placeholder index from AppendCheck picks an argument. An argument may appear
        /// several times or not at all, and an index past the last argument throws FormatException.
        /// Any literal text before a bad placeholder has already been written when the exception is
        /// thrown.
        /// </summary>
        public void Append<A>(string source, A a)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        /// <summary>
        /// Same dispatch, but through AppendFormatCheck, passing each placeholder's format,
        /// possibly null, on to the typed formatter.
        /// </summary>
        public void AppendFormatted<A>(string source, A a)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }

        /// <summary>
        /// Indexes 0 and 1 select a and b.
        /// </summary>
        public void Append<A, B>(string source, A a, B b)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B>(string source, A a, B b)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void Append<A, B, C>(string source, A a, B b, C c)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    case 2:
                        AppendArgument<C>(c);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B, C>(string source, A a, B b, C c)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    case 2:
                        InternalInvokeAppendFormatMethod<C>(c, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void Append<A, B, C, D>(string source, A a, B b, C c, D d)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    case 2:
                        AppendArgument<C>(c);
                        break;
                    case 3:
                        AppendArgument<D>(d);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B, C, D>(string source, A a, B b, C c, D d)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    case 2:
                        InternalInvokeAppendFormatMethod<C>(c, format);
                        break;
                    case 3:
                        InternalInvokeAppendFormatMethod<D>(d, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void Append<A, B, C, D, E>(string source, A a, B b, C c, D d, E e)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    case 2:
                        AppendArgument<C>(c);
                        break;
                    case 3:
                        AppendArgument<D>(d);
                        break;
                    case 4:
                        AppendArgument<E>(e);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B, C, D, E>(string source, A a, B b, C c, D d, E e)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    case 2:
                        InternalInvokeAppendFormatMethod<C>(c, format);
                        break;
                    case 3:
                        InternalInvokeAppendFormatMethod<D>(d, format);
                        break;
                    case 4:
                        InternalInvokeAppendFormatMethod<E>(e, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void Append<A, B, C, D, E, F>(string source, A a, B b, C c, D d, E e, F f)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    case 2:
                        AppendArgument<C>(c);
                        break;
                    case 3:
                        AppendArgument<D>(d);
                        break;
                    case 4:
                        AppendArgument<E>(e);
                        break;
                    case 5:
                        AppendArgument<F>(f);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B, C, D, E, F>(string source, A a, B b, C c, D d, E e, F f)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    case 2:
                        InternalInvokeAppendFormatMethod<C>(c, format);
                        break;
                    case 3:
                        InternalInvokeAppendFormatMethod<D>(d, format);
                        break;
                    case 4:
                        InternalInvokeAppendFormatMethod<E>(e, format);
                        break;
                    case 5:
                        InternalInvokeAppendFormatMethod<F>(f, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        /// <summary>
        /// Indexes 0 to 7 select a through h in order.
        /// </summary>
        public void Append<A, B, C, D, E, F, G, H>(string source, A a, B b, C c, D d, E e, F f, G g, H h)
        {
            int sourceIndex = 0, blockIndex;
            while ((blockIndex = AppendCheck(source, ref sourceIndex)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        AppendArgument<A>(a);
                        break;
                    case 1:
                        AppendArgument<B>(b);
                        break;
                    case 2:
                        AppendArgument<C>(c);
                        break;
                    case 3:
                        AppendArgument<D>(d);
                        break;
                    case 4:
                        AppendArgument<E>(e);
                        break;
                    case 5:
                        AppendArgument<F>(f);
                        break;
                    case 6:
                        AppendArgument<G>(g);
                        break;
                    case 7:
                        AppendArgument<H>(h);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        public void AppendFormatted<A, B, C, D, E, F, G, H>(string source, A a, B b, C c, D d, E e, F f, G g, H h)
        {
            int sourceIndex = 0, blockIndex;
            string format;
            while ((blockIndex = AppendFormatCheck(source, ref sourceIndex, out format)) != -1)
                switch (blockIndex)
                {
                    case 0:
                        InternalInvokeAppendFormatMethod<A>(a, format);
                        break;
                    case 1:
                        InternalInvokeAppendFormatMethod<B>(b, format);
                        break;
                    case 2:
                        InternalInvokeAppendFormatMethod<C>(c, format);
                        break;
                    case 3:
                        InternalInvokeAppendFormatMethod<D>(d, format);
                        break;
                    case 4:
                        InternalInvokeAppendFormatMethod<E>(e, format);
                        break;
                    case 5:
                        InternalInvokeAppendFormatMethod<F>(f, format);
                        break;
                    case 6:
                        InternalInvokeAppendFormatMethod<G>(g, format);
                        break;
                    case 7:
                        InternalInvokeAppendFormatMethod<H>(h, format);
                        break;
                    default:
                        throw new FormatException();
                }
        }
        /// <summary>
        /// Copies the current text into a new string, so later appends or buffer reuse do not
        /// change the returned value.
        /// </summary>
        public override string ToString()
        {
            return ToString(0, CharCount);
        }
        /// <summary>
        /// Typed callbacks held in the static tables. The builder is passed in because the tables
        /// are shared by all instances.
        /// </summary>
        private delegate void AppendAction<T>(T value, TextBuilder textBuilder);
        private delegate void AppendFormatAction<T>(T value, string format, TextBuilder textBuilder);
    }
}
