/*
 * Splits a byte stream of PostScript source into objects, one token per NextObject call.
 * NextObject skips whitespace, dispatches on the first character to the comment, literal-string,
 * hex-string and name-or-number readers, and returns PsEof when input runs out. A static table
 * gives each byte value its class flags. The readers share a one-character push-back slot, so a
 * token's terminating character is read again by the next call. Stream and GetBytes rewind over a
 * pushed-back character, so callers can read raw bytes from the correct position.
 */
namespace Dalronia.Binary
{
    using System;
    using System.IO;
    using System.Text;

    internal class PostScriptLexer
    {
        private Stream stream;
        /// <summary>
        /// One-character push-back slot: ReadChar returns pushedBackChar before reading the stream
        /// again, and only one character can be held at a time.
        /// </summary>
        private bool hasPushedBack;
        private char pushedBackChar;
        private static CharClass[] charClasses;

        /// <summary>
        /// A byte can carry several flags. Digits 0–7 are numeric, octal and hex; 8 and 9 lose the
        /// octal flag. A–F and a–f are hex only, except E and e, which are set again afterwards
        /// with the numeric flag so they can mark exponents. '#' is classed as a hex digit so the
        /// radix branch of ReadNameOrNumber sees it. Unlisted bytes stay Char (0), an ordinary name
        /// character.
        /// </summary>
        static PostScriptLexer()
        {
            CharClass[] classes = new CharClass[256];
            classes[0] = CharClass.Whitespace;
            classes['\t'] = CharClass.Whitespace;
            classes['\n'] = CharClass.Whitespace;
            classes['\f'] = CharClass.Whitespace;
            classes['\r'] = CharClass.Whitespace;
            classes[' '] = CharClass.Whitespace;
            classes['#'] = CharClass.HexDigit;
            classes['+'] = CharClass.Numeric;
            classes['-'] = CharClass.Numeric;
            classes['.'] = CharClass.Numeric;
            foreach (char delimiter in "%()/<>[]{}")
            {
                classes[delimiter] = CharClass.Delimiter;
            }
            for (char digit = '0'; digit <= '7'; digit++)
            {
                classes[digit] = CharClass.Numeric | CharClass.OctalDigit | CharClass.HexDigit;
            }
            classes['8'] = CharClass.Numeric | CharClass.HexDigit;
            classes['9'] = CharClass.Numeric | CharClass.HexDigit;
            for (char letter = 'A'; letter <= 'F'; letter++)
            {
                classes[letter] = CharClass.HexDigit;
                classes[char.ToLower(letter)] = CharClass.HexDigit;
            }
            classes['E'] = CharClass.Numeric | CharClass.HexDigit;
            classes['e'] = CharClass.Numeric | CharClass.HexDigit;
            charClasses = classes;
        }

        public PostScriptLexer(Stream stream)
        {
            this.stream = stream;
            this.hasPushedBack = false;
        }

        public Stream Stream
        {
            get
            {
                // Seeks back one byte so the stream is positioned on the pushed-back character
                // again, and clears the slot so that character isn't returned twice; the stream
                // must be seekable.
                if (this.hasPushedBack)
                {
                    this.hasPushedBack = false;
                    this.stream.Seek(-1L, SeekOrigin.Current);
                }
                return this.stream;
            }
        }

        private void PushBack(char ch)
        {
            this.pushedBackChar = ch;
            this.hasPushedBack = true;
        }

        /// <summary>
        /// Letters count from 10, so 'a' or 'A' is 10 and 'z' is 35. The call fails for a radix
        /// outside 2–36 or a digit not below the radix.
        /// </summary>
        private bool TryGetDigit(char ch, long radix, out long digit)
        {
            digit = 0L;
            if ((radix < 2L) || (radix > 0x24L))
            {
                return false;
            }
            if (char.IsDigit(ch))
            {
                digit = (byte) (ch - '0');
            }
            if (char.IsLetter(ch))
            {
                digit = (byte) (char.ToLower(ch) - 'a') + 10;
            }
            if (digit >= radix)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only at end of stream. Each byte becomes a char in 0–255, which keeps
        /// charClasses lookups in range.
        /// </summary>
        private bool ReadChar(out char ch)
        {
            ch = '\0';
            if (this.hasPushedBack)
            {
                this.hasPushedBack = false;
                ch = this.pushedBackChar;
                return true;
            }
            int value = this.stream.ReadByte();
            if (value == -1)
            {
                return false;
            }
            ch = (char) value;
            return true;
        }

        public PsObject NextObject()
        {
            char ch;
            // Leading whitespace, including NUL bytes, is skipped. End of input before a token is
            // a normal end and yields PsEof.
            do
            {
                if (!this.ReadChar(out ch))
                {
                    return PsEof.Instance;
                }
            }
            while (this.GetCharClass(ch) == CharClass.Whitespace);
            switch (ch)
            {
                case '<':
                    // A second '<' gives the dictionary-start name '<<'. Anything else is pushed
                    // back as the first character of a hex string, so '<>' is an empty string.
                    if (!this.ReadChar(out ch))
                    {
                        throw new Exception("Unexpected EOF found!");
                    }
                    if (ch == '<')
                    {
                        return new PsName("<<", false);
                    }
                    this.PushBack(ch);
                    return this.ReadHexString();

                case '>':
                    if (!this.ReadChar(out ch))
                    {
                        throw new Exception("Unexpected EOF found!");
                    }
                    if (ch == '>')
                    {
                        return new PsName(">>", false);
                    }
                    throw new Exception("Incorrect PostScript File");

                case '[':
                case ']':
                case '{':
                case '}':
                    return new PsName(ch.ToString(), false);

                case '%':
                    return this.ReadComment();

                case '(':
                    return this.ReadString();

                case ')':
                    throw new Exception("Invalid STRING delimiter found!");

                case '/':
                    // Pushed back because ReadNameOrNumber re-reads the '/' to check the literal
                    // prefix.
                    this.PushBack(ch);
                    return this.ReadNameOrNumber(true);
            }
            // Any other first character is pushed back so ReadNameOrNumber reads the whole number
            // or executable name.
            this.PushBack(ch);
            return this.ReadNameOrNumber(false);
        }

        /// <summary>
        /// Takes the text after '%' up to, but not including, the next CR or LF; reaching EOF also
        /// ends the comment without error.
        /// </summary>
        private PsComment ReadComment()
        {
            char ch;
            StringBuilder builder = new StringBuilder("");
            while (this.ReadChar(out ch))
            {
                if ((ch == '\n') || (ch == '\r'))
                {
                    break;
                }
                builder.Append(ch);
            }
            return new PsComment(builder.ToString());
        }

        /// <summary>
        /// Each pair of hex digits becomes one character in 0–255, and whitespace between digits is
        /// ignored, so '&lt;41 42&gt;' gives 0x41 and 0x42. An odd final digit is padded with a
        /// zero nibble: '&lt;A&gt;' gives 0xA0.
        /// </summary>
        private PsString ReadHexString()
        {
            char ch;
            StringBuilder builder = new StringBuilder("");
            byte value = 0;
            bool isHighDigit = true;
            while (this.ReadChar(out ch))
            {
                long digit;
                CharClass charClass = this.GetCharClass(ch);
                if (charClass == CharClass.Whitespace)
                {
                    continue;
                }
                if ((charClass == CharClass.HexDigit) || (charClass == (CharClass.Numeric | CharClass.HexDigit)) || (charClass == (CharClass.Numeric | CharClass.OctalDigit | CharClass.HexDigit)))
                {
                    // value is 0 before a high digit, so only the low digit shifts anything: after
                    // '4' value is 4, and '1' makes it 0x41.
                    value = (byte) (value * 0x10);
                    this.TryGetDigit(ch, 0x10L, out digit);
                    value = (byte) (value + digit);
                    if (!isHighDigit)
                    {
                        builder.Append((char) value);
                        value = 0;
                    }
                    isHighDigit = !isHighDigit;
                    continue;
                }
                if (ch == '>')
                {
                    if (!isHighDigit)
                    {
                        builder.Append((char) (0x10 * value));
                    }
                    return new PsString(builder.ToString(), true);
                }
                throw new Exception("Unexpected character found while reading HEX string");
            }
            throw new Exception("Unexpected EOF found while reading HEX string");
        }

        /// <summary>
        /// Reads from after the opening '(' up to the matching ')'. Unescaped parentheses nest
        /// through depth and are kept in the text, so '(a(b)c)' gives 'a(b)c'. A backslash before a
        /// line end drops the break, and backslash-CR must be followed by LF.
        /// </summary>
        private PsString ReadString()
        {
            char ch;
            StringBuilder builder = new StringBuilder("");
            bool expectLineFeed = false;
            int depth = 0;
            while (this.ReadChar(out ch))
            {
                if (expectLineFeed)
                {
                    expectLineFeed = false;
                    if (ch == '\n')
                    {
                        continue;
                    }
                    throw new Exception("CR character is not followed by LF character");
                }
                switch (ch)
                {
                    case '(':
                        depth++;
                        break;

                    case ')':
                        if (depth == 0)
                        {
                            return new PsString(builder.ToString(), false);
                        }
                        depth--;
                        break;

                    case '\\':
                        if (!this.ReadChar(out ch))
                        {
                            throw new Exception("Unexpected EOF found while reading string");
                        }
                        switch (ch)
                        {
                            case '\n':
                                continue;

                            case '\r':
                                expectLineFeed = true;
                                continue;

                            case '(':
                            case ')':
                            case '\\':
                                break;

                            case 't':
                                ch = '\t';
                                break;

                            case 'b':
                                ch = '\b';
                                break;

                            case 'f':
                                ch = '\f';
                                break;

                            case 'n':
                                ch = '\n';
                                break;

                            case 'r':
                                ch = '\r';
                                break;

                            // Up to three octal digits form one code: '\101' traces 1, 8, then 65,
                            // giving 'A'. One character past the digits is always read and pushed
                            // back below. A backslash before any other character throws, because
                            // code stays -1.
                            default:
                            {
                                int code = -1;
                                for (int i = 0; i < 3; i++)
                                {
                                    if ((this.GetCharClass(ch) & CharClass.OctalDigit) == CharClass.Char)
                                    {
                                        break;
                                    }
                                    if (code == -1)
                                    {
                                        code = 0;
                                    }
                                    code = (code * 8) + (ch - '0');
                                    if (!this.ReadChar(out ch))
                                    {
                                        throw new Exception("Unexpected EOF found while reading sting");
                                    }
                                }
                                if (code == -1)
                                {
                                    throw new Exception("Unexpected character found while reading sting");
                                }
                                this.PushBack(ch);
                                ch = (char) code;
                                break;
                            }
                        }
                        break;
                }
                builder.Append(ch);
            }
            throw new Exception("Unexpected EOF found while reading sting");
        }

        /// <summary>
        /// Returns raw bytes (such as binary charstring data) after skipping one whitespace byte, first
        /// rewinding a pushed-back character so no byte is lost.
        /// </summary>
        public byte[] GetBytes(int count)
        {
            if (this.hasPushedBack)
            {
                this.hasPushedBack = false;
                this.stream.Seek(-1L, SeekOrigin.Current);
            }
            // A non-whitespace byte here means no separator was present, so it is put back as part
            // of the data.
            if (this.GetCharClass((char) this.stream.ReadByte()) != CharClass.Whitespace)
            {
                this.stream.Seek(-1L, SeekOrigin.Current);
            }
            byte[] buffer = new byte[count];
            this.stream.Read(buffer, 0, count);
            return buffer;
        }

        private CharClass GetCharClass(char ch)
        {
            return charClasses[ch];
        }

        /// <summary>
        /// Collects characters until whitespace or a delimiter, which is pushed back, while
        /// tracking three candidate readings; each character that doesn't fit a reading clears its
        /// flag. The first reading still left, in the order integer, real, radix, decides the
        /// result. Otherwise the text is checked for true, false and null, and then becomes a name.
        /// Literal tokens start with all three readings cleared.
        /// </summary>
        private PsObject ReadNameOrNumber(bool isLiteral)
        {
            char ch = '\0';
            char previous = '\0';
            bool hasDot = false;
            bool hasHash = false;
            bool hasExponent = false;
            if (isLiteral)
            {
                if (!this.ReadChar(out ch) || (ch != '/'))
                {
                    throw new Exception("Bad literal name found");
                }
            }
            bool isInteger = !isLiteral;
            bool isRadix = isInteger;
            bool isReal = isInteger;
            double fraction = 0.0;
            double fractionScale = 1.0;
            int exponent = 0;
            // sign stays 0 until a leading sign, the first digit or a dot sets it. exponentSign
            // stays 0 until a sign after e or the first exponent digit sets it.
            int sign = 0;
            int exponentSign = 0;
            long integerPart = 0L;
            long radixValue = 0L;
            StringBuilder builder = new StringBuilder();
            while (true)
            {
                // previous is '\0' only at the start of an executable token, which is how a
                // leading sign or leading e is recognised.
                previous = ch;
                if (!this.ReadChar(out ch))
                {
                    break;
                }
                CharClass charClass = this.GetCharClass(ch);
                if ((charClass == CharClass.Whitespace) || (charClass == CharClass.Delimiter))
                {
                    this.PushBack(ch);
                    break;
                }
                builder.Append(ch);
                // A character without the numeric flag rules out integer and real; one without the
                // hex flag rules out radix.
                if ((charClass & CharClass.Numeric) == CharClass.Char)
                {
                    isInteger = isReal = false;
                }
                if ((charClass & CharClass.HexDigit) == CharClass.Char)
                {
                    isRadix = false;
                }
                if (!isInteger && !isReal && !isRadix)
                {
                    continue;
                }
                switch (charClass)
                {
                    case CharClass.Numeric:
                        if (!isInteger && !isReal)
                        {
                            continue;
                        }
                        // A sign is accepted at the start ('-5' gives sign -1) or right after e
                        // ('1e-3' gives exponentSign -1). Any other sign makes the token a name.
                        if ((ch == '+') || (ch == '-'))
                        {
                            int signValue = (ch == '-') ? -1 : 1;
                            if ((previous == '\0') && (sign == 0))
                            {
                                sign = signValue;
                            }
                            else if ((char.ToLower(previous) == 'e') && (exponentSign == 0))
                            {
                                exponentSign = signValue;
                            }
                            else
                            {
                                isInteger = isReal = false;
                            }
                        }
                        else if (ch == '.')
                        {
                            // A dot rules out integer and radix. A second dot rules out real too,
                            // so '1.2.3' is a name.
                            if (sign == 0)
                            {
                                sign = 1;
                            }
                            if (hasDot)
                            {
                                isInteger = isReal = false;
                            }
                            else
                            {
                                hasDot = true;
                                isInteger = isRadix = false;
                            }
                        }
                        continue;

                    case CharClass.HexDigit:
                    case CharClass.Numeric | CharClass.HexDigit:
                    case CharClass.Numeric | CharClass.OctalDigit | CharClass.HexDigit:
                        // '#' makes later digits radix digits in base integerPart: '16#FF' gives
                        // 15, then 15 * 16 + 15 = 255. A digit that is invalid in that base, or a
                        // base outside 2–36, rules out radix. After '#', e is a digit, not an
                        // exponent.
                        if (ch == '#')
                        {
                            hasHash = true;
                            continue;
                        }
                        if ((char.ToLower(ch) == 'e') && !hasHash)
                        {
                            hasExponent = true;
                            isInteger = false;
                            // A leading e can't start a number, so 'e5' is a name.
                            if (previous == '\0')
                            {
                                isRadix = isReal = false;
                            }
                            continue;
                        }
                        if (isRadix && hasHash)
                        {
                            long digit;
                            if (!this.TryGetDigit(ch, integerPart, out digit))
                            {
                                isRadix = false;
                            }
                            else
                            {
                                radixValue *= integerPart;
                                radixValue += digit;
                            }
                            continue;
                        }
                        // Before any dot, '#' or exponent, decimal digits build integerPart, so
                        // '-12' gives 12 with sign -1. A hex-only letter, such as the a in '1a',
                        // rules out every number reading.
                        if (!hasDot && !hasHash && !hasExponent)
                        {
                            if (sign == 0)
                            {
                                sign = 1;
                            }
                            if ((charClass & CharClass.Numeric) == CharClass.Char)
                            {
                                isRadix = isReal = isInteger = false;
                                continue;
                            }
                            integerPart *= 10L;
                            integerPart += ch - '0';
                            continue;
                        }
                        // Each fraction digit adds its weight: '.25' adds 0.2, then 0.05.
                        if (!hasExponent && hasDot && isReal)
                        {
                            fractionScale /= 10.0;
                            fraction += (ch - '0') * fractionScale;
                            continue;
                        }
                        if (hasExponent && isReal)
                        {
                            if (exponentSign == 0)
                            {
                                exponentSign = 1;
                            }
                            exponent *= 10;
                            exponent += ch - '0';
                        }
                        continue;
                }
                isRadix = isReal = isInteger = false;
            }
            if (isInteger)
            {
                return new PsInteger(sign * integerPart);
            }
            // For '1.5e2': integerPart 1, fraction 0.5, exponent 2 and exponentSign 1 give 1.5 *
            // 10^2 = 150.
            if (isReal)
            {
                return new PsReal(sign * (integerPart + fraction) * Math.Pow(10.0, (double) (exponent * exponentSign)));
            }
            if (isRadix)
            {
                return new PsInteger(radixValue);
            }
            if (builder.ToString() == "true")
            {
                return new PsBoolean(true);
            }
            if (builder.ToString() == "false")
            {
                return new PsBoolean(false);
            }
            if (builder.ToString() == "null")
            {
                return PsNull.Instance;
            }
            string str = builder.ToString();
            // RD, ND and NP become -|, |- and |, so callers see one spelling of each;
            // Type1FontWriter writes the -| and |- forms.
            switch (str)
            {
                case "RD":
                    str = "-|";
                    break;

                case "ND":
                    str = "|-";
                    break;

                case "NP":
                    str = "|";
                    break;
            }
            return new PsName(str, isLiteral);
        }

        [Flags]
        private enum CharClass : byte
        {
            Char = 0,
            Whitespace = 1,
            Numeric = 2,
            Delimiter = 4,
            OctalDigit = 8,
            HexDigit = 0x10
        }
    }
}
