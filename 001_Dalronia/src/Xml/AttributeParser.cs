/*
 * Parses attribute strings into IAttributeValue trees: numbers with length units, names, quoted
 * tokens, url(...) values, function calls and arithmetic with +, -, *, div and mod. Read is the
 * main recursive reader. It collects a pending operand plus a flat list of operands and operator
 * enum values, and EatCurrentAttribute folds that list into BinaryExpression nodes by precedence.
 * ReadII reads a single name or function call and calls back into Read for each argument, while
 * IG_Css_Number_Read and ReadUnit supply lengths. All readers share the string and a position
 * passed by ref, and each stops in front of the first character it does not take, so callers
 * continue from there.
 */
namespace Dalronia.Xml
{
    using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
    /// <summary>
    /// The parsing methods are static and keep no fields; all scan state lives in locals and in the
    /// ref string and position arguments.
    /// </summary>
    internal class AttributeParser
    {
        /// <summary>
        /// States of the IG_Css_Number_Read scanner: IDLE before anything, NUMBER_NEXT after a
        /// leading sign, NUMBER in the integer part, DECIMAL_NEXT right after '.', DECIMAL in the
        /// fraction, EXP_NEXT right after 'e', EXP_SIGN after an exponent sign and EXP in the
        /// exponent digits.
        /// </summary>
        private const byte ES_IDLE = 0;		
        private const byte ES_NUMBER_NEXT = 1;	
        private const byte ES_NUMBER = 2;		
        private const byte ES_DECIMAL_NEXT = 3;	
        private const byte ES_DECIMAL = 4;		
        private const byte ES_EXP_NEXT = 5;	
        private const byte ES_EXP_SIGN = 6;	
        private const byte ES_EXP = 7;		
		
        /// <summary>
        /// States of Read: NONE before anything, OPERATOR right after an operator, OPERAND right
        /// after a value; a value met in OPERAND state, or an operator where one cannot follow,
        /// ends the expression.
        /// </summary>
        private const byte OP_NONE = 0;
        private const byte OP_OPERATOR = 1;
        private const byte OP_OPERAND = 2;

        /// <summary>
        /// Parses one expression from position 0 with the factory's Resolver as context; the end
        /// position is discarded, so anything after the first expression, such as a second
        /// space-separated value, is not returned.
        /// </summary>
        public static IAttributeValue ParseValue(Dalronia.Xml.ElementTree.Factory factory, string str)
        {
            int pos = 0;
            return Read(ref str, ref pos, factory.Resolver, factory.NameTable);
        }
        /// <summary>
        /// Reads one token with ReadII (a name, a quoted token or a function call, not an
        /// arithmetic expression) and turns it into a colour value, or returns null when it is not
        /// one.
        /// </summary>
        public static IAttributeValue ResolveColor(PropertyName property, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string str)
        {
            int pos = 0;
            IAttributeValue attr = AttributeParser.ReadII(ref str, ref pos, factory.Resolver, factory.NameTable);
            switch (attr.Type)
            {
                // Type code -10 is passed through only when the value is a FunctionCall object;
                // any other value with that code gives null.
                case -10:
                    if (attr is FunctionCall)
                    {
                        return attr;
                    }
                    else
                    {
                        return null;
                    }
                case ObjectKind.Name:
                    {
                        string str_color = attr.ToString();
                        // Hex form: the digits after '#' are parsed as one integer, and a parse
                        // failure such as a non-hex digit is caught below and yields null.
                        if (str_color.StartsWith("#"))
                        {
                            try
                            {
                                int argb = int.Parse(str_color.Substring(1), System.Globalization.NumberStyles.HexNumber);
                                // A four-character string is the short '#rgb' form: each nibble is
                                // copied into both halves of its byte, so '#abc' parses to 0xabc
                                // and expands to 0xaabbcc.
                                if (str_color.Length==4)
                                    argb=(argb & 0x000f) | ((argb & 0x000f)<<4) | ((argb & 0x00f0)<<4) | ((argb & 0x00f0)<<8) | ((argb & 0x0f00)<<8) | ((argb & 0x0f00)<<12);
                                // FromArgb reads alpha from the top byte, which is zero for six
                                // digits, but only R, G and B are used, each scaled from 0-255 to
                                // 0-1, so 0xff8000 gives 1, about 0.502 and 0.
                                System.Drawing.Color clr = System.Drawing.Color.FromArgb(argb);
                                return new ColorAttribute(((double)clr.R) / 255, ((double)clr.G) / 255, ((double)clr.B) / 255);
                            }
                            catch
                            {
                                return null;
                            }
                        }
                        else
                        {
                            // Color.FromName returns a colour with all four components zero for a
                            // name it does not know, so the test below separates known names from
                            // unknown ones; black still passes because its alpha is 255.
                            System.Drawing.Color clr = System.Drawing.Color.FromName(str_color);
                            if (clr.A != 0 || clr.R != 0 || clr.G != 0 || clr.B != 0)
                            {
                                return new ColorAttribute(
                                        (double)clr.A / 255,
                                        (double)clr.R / 255,
                                        (double)clr.G / 255,
                                        (double)clr.B / 255);
                            }
                            else
                            {
                                //grey?
                                str_color = str_color.Replace("grey", "gray");
                                // Second try with every lowercase 'grey' replaced by 'gray', so
                                // 'darkgrey' becomes 'darkgray'; Replace is case-sensitive, so
                                // 'Grey' is left as it is.
                                clr = System.Drawing.Color.FromName(str_color);
                                if (clr.A != 0 || clr.R != 0 || clr.G != 0 || clr.B != 0)
                                {
                                    return new ColorAttribute(
                                            (double)clr.R / 255,
                                            (double)clr.G / 255,
                                            (double)clr.B / 255);
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                // Colour values pass through unchanged; a ProfileColor additionally gets the
                // factory attached before it is returned.
                case ObjectKind.Color:
                    if (attr is ProfileColor)
                    {
                        ProfileColor color = (ProfileColor)attr;
                        if (color != null)
                            color.Factory = factory;
                    }
                    return attr;
            }
            // Any other value kind is not a colour.
            return null;
        }
        /// <summary>
        /// Normalises a url value: strips a 'url(' prefix together with the final character, then
        /// one pair of single quotes, so url('a.png') becomes a.png. data: URIs are kept whole;
        /// other text is resolved against the current source's BaseUri into an absolute URI, with
        /// the unresolved text as fallback when Uri construction throws.
        /// </summary>
        public static IAttributeValue ParseUrl(string str, Dalronia.Xml.ElementTree.Factory factory)
        {
            try
            {
                // Substring(4, Length - 5) removes the four prefix characters and the last
                // character (the closing parenthesis in url(...)); for the bare string 'url(' the
                // length is -1 and the call throws, which the outer catch turns into null.
                if (str.StartsWith("url(")) str = str.Substring(4, str.Length - 5);
                if (str.StartsWith("'") && str.EndsWith("'")) str = str.Substring(1, str.Length - 2);
                if (str.StartsWith("data:"))
                    return new Dalronia.Xml.ElementTree.String(str);
                System.Uri url;
                try
                {
                    // Uri(Uri, string) combines a relative path with the base, while an absolute
                    // str replaces the base entirely.
                    url = new System.Uri(factory.CurrentSource.BaseUri, str);
                    return new Dalronia.Xml.ElementTree.String(url.AbsoluteUri);
                }
                catch
                {
                    return new Dalronia.Xml.ElementTree.String(str);
                }
            }
            catch
            {
            }
            // Reached only when the outer try threw, for example on a null str.
            return null;
        }
        /// <summary>
        /// Splits a value into successive expressions by calling Read until the string ends; '1pt
        /// 2pt' gives two entries because Read stops at a value that follows a value. An empty or
        /// whitespace-only string gives an empty array.
        /// </summary>
        public static IAttributeValue[] ParseList(Dalronia.Xml.ElementTree.Factory factory, string str)
        {
            int pos = 0;
            while (pos < str.Length && char.IsWhiteSpace(str[pos])) pos++;
            System.Collections.ArrayList tmp = new System.Collections.ArrayList();
            if (pos < str.Length)
            {
                while (pos < str.Length)
                {
                    int start = pos;
                    // Read returns without moving at a character it does not take, such as ',' or
                    // ')'. Stepping over it here keeps the loop from spinning, and the null Read
                    // returned for it stays in the list, so 'a, b' yields a, null, b.
                    tmp.Add(AttributeParser.Read(ref str, ref pos, factory.Resolver, factory.NameTable));
                    if (pos == start)
                        pos++;
                }
            }
            IAttributeValue[] ret = new IAttributeValue[tmp.Count];
            tmp.CopyTo(ret);
            return ret;
        }
        /// <summary>
        /// Skips leading whitespace and returns the following run of letters, digits, '-' and '_'
        /// as a Name, stopping at the first other character; the name is not resolved.
        /// </summary>
        public static IAttributeValue ParseName(string str, IContext context, NameTable ns)
        {
            int pos = 0;
            while (	pos < str.Length && char.IsWhiteSpace(str[pos])) pos++;
			int start=pos;			
			while (pos < str.Length && (	char.IsLetterOrDigit(str[pos]) || 
											str[pos]=='-' || 
											str[pos]=='_'
											))
				pos++;
			return new Dalronia.Xml.ElementTree.Name(str.Substring(start,pos-start),ns);
        }
        
        /// <summary>
        /// Reads a number from the start of str and discards the end position.
        /// </summary>
        public static double IG_Css_Number_Read(ref string str)
        {
            int pos = 0;
            return IG_Css_Number_Read(ref str, ref pos);
        }

        /// <summary>
        /// Reads a signed decimal number with optional fraction and exponent using a character
        /// state machine, and leaves pos just after the last character that belongs to the number.
        /// It throws when no digit or '.' was found, so callers must call it only where a number is
        /// expected; a lone '.' returns 0 without consuming anything.
        /// </summary>
        public static double IG_Css_Number_Read(ref string str, ref int pos)
        {
            bool negative = false;
            byte state = ES_IDLE;
            // end marks the position after the last accepted digit; signs, '.' and 'e' advance pos
            // but not end, so they are given back when nothing valid follows them.
            int end = pos;
            double value = 0;
            // While reading the fraction, this holds the place value of the next decimal digit;
            // after 'e' it is reused as the exponent accumulator.
            double fraction = 0;
            bool done = false;

            while (!done && pos < str.Length)
            {
                switch (str[pos])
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
                        switch (state)
                        {
                            case ES_IDLE:
                            case ES_NUMBER_NEXT:
                            case ES_NUMBER:
                                // The integer part accumulates in base 10: '42' gives 4, then 42.
                                value = value * 10 + (str[pos] - '0');
                                pos++;
                                state = ES_NUMBER;
                                end = pos;
                                break;
                            case ES_DECIMAL_NEXT:
                            case ES_DECIMAL:
                                // Each fraction digit weighs a tenth of the previous one: '.25'
                                // adds 2*0.1, then 5*0.01.
                                fraction /= 10;
                                value += fraction * (str[pos] - '0');
                                pos++;
                                state = ES_DECIMAL;
                                end = pos;
                                break;
                            case ES_EXP_NEXT:
                            case ES_EXP_SIGN:
                            case ES_EXP:
                                // Exponent digits build an integer that is applied only when the
                                // scan ends.
                                fraction = fraction * 10 + (str[pos] - '0');
                                pos++;
                                state = ES_EXP;
                                end = pos;
                                break;
                            default:
                                done = true;
                                break;
                        }
                        break;

                    case '+':
                    case '-':
                        switch (state)
                        {
                            case ES_IDLE:
                                // A leading sign is remembered and applied at 'e' or at the end;
                                // only one is allowed, and a sign in any other state ends the
                                // scan.
                                negative = str[pos] == '-';
                                pos++;
                                state = ES_NUMBER_NEXT;
                                break;
                            case ES_EXP_NEXT:
                                // negative is free again here because the mantissa sign was folded
                                // into value at 'e', so it now holds the exponent's sign.
                                negative = str[pos] == '-';
                                pos++;
                                state = ES_EXP_SIGN;
                                break;
                            default:
                                done = true;
                                break;
                        }
                        break;

                    case '.':
                        switch (state)
                        {
                            case ES_IDLE:
                            case ES_NUMBER_NEXT:
                            case ES_NUMBER:
                                // '.' is accepted before any digit too, so '.5' and '-.5' are
                                // valid.
                                fraction = 1;
                                pos++;
                                state = ES_DECIMAL_NEXT;
                                break;
                            default:
                                done = true;
                                break;
                        }
                        break;

                    case 'E':
                    case 'e':
                        switch (state)
                        {
                            // Only after a digit may 'e' start an exponent; the mantissa sign is
                            // applied at once so negative can be reused for the exponent.
                            case ES_NUMBER:
                            case ES_DECIMAL:
                                if (negative)
                                {
                                    value = -value;
                                    negative = false;
                                }
                                fraction = 0;
                                pos++;
                                state = ES_EXP_NEXT;
                                break;
                            default:
                                done = true;
                                break;
                        }
                        break;

                    default:
                        done = true;
                        break;
                }
            }

            switch (state)
            {
                // No digit was seen, as in '' or '-': pos goes back to the start and an exception
                // is thrown.
                case ES_IDLE:
                case ES_NUMBER_NEXT:
                    pos = end;
                    throw new System.Exception("Error while parsing");
                // '5.' ends in DECIMAL_NEXT: it returns 5, and pos = end leaves the '.' unread.
                case ES_NUMBER:
                case ES_DECIMAL_NEXT:
                case ES_DECIMAL:
                    pos = end;
                    return negative ? -value : value;
                // An 'e' with no exponent digits is not part of the number: pos returns to just
                // after the mantissa, so '3em' yields 3 and leaves 'em' for ReadUnit. The value is
                // already signed here.
                case ES_EXP_NEXT:
                case ES_EXP_SIGN:
                    pos = end;
                    return value;
                case ES_EXP:
                    // Full exponent form: '1.5e2' gives 1.5*10^2 = 150, and '-2e-1' gives -2*10^-1
                    // = -0.2; pos already sits after the last exponent digit.
                    return value * System.Math.Pow(10, negative ? -fraction : fraction);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Matches a unit at pos and advances over it: '%' or one of the two-letter units cm, em,
        /// ex, mm, in, pt, pc and px, compared case-sensitively. Only two letters are checked, so
        /// 'pts' takes 'pt' and leaves 's'; with no match it returns LengthUnit.None and leaves pos
        /// unchanged.
        /// </summary>
        private static LengthValue.LengthUnit ReadUnit(ref string str, ref int pos)
        {
            if (pos < str.Length)
            {
                switch (str[pos])
                {
                    case '%':
                        pos++;
                        return LengthValue.LengthUnit.Percent;
                    case 'c':
                        // pos < Length - 1 makes sure a second character exists before it is
                        // indexed.
                        if (pos < str.Length - 1 && str[pos + 1] == 'm')
                        {
                            pos += 2;
                            return LengthValue.LengthUnit.Centimeter;
                        }
                        break;
                    case 'e':
                        if (pos < str.Length - 1)
                        {
                            if (str[pos + 1] == 'm')
                            {
                                pos += 2;
                                return LengthValue.LengthUnit.Em;
                            }
                            if (str[pos + 1] == 'x')
                            {
                                pos += 2;
                                return LengthValue.LengthUnit.Ex;
                            }
                        }
                        break;
                    case 'm':
                        if (pos < str.Length - 1 && str[pos + 1] == 'm')
                        {
                            pos += 2;
                            return LengthValue.LengthUnit.Millimeter;
                        }
                        break;
                    case 'i':
                        if (pos < str.Length - 1 && str[pos + 1] == 'n')
                        {
                            pos += 2;
                            return LengthValue.LengthUnit.Inch;
                        }
                        break;
                    case 'p':
                        if (pos < str.Length - 1)
                        {
                            if (str[pos + 1] == 't')
                            {
                                pos += 2;
                                return LengthValue.LengthUnit.Point;
                            }
                            if (str[pos + 1] == 'c')
                            {
                                pos += 2;
                                return LengthValue.LengthUnit.Pica;
                            }
                            if (str[pos + 1] == 'x')
                            {
                                pos += 2;
                                return LengthValue.LengthUnit.Pixel;
                            }
                        }
                        break;
                }
            }
            return LengthValue.LengthUnit.None;
        }

        /// <summary>
        /// Builds a LengthValue from a number and a unit read right after it; ReadUnit looks at pos
        /// directly, so no space may come between them. With a context, the value goes through
        /// context.Resolve and that result is returned instead.
        /// </summary>
        private static LengthValue ReadLength(ref string str, ref int pos, IContext context)
        {
            LengthValue length = new LengthValue(IG_Css_Number_Read(ref str, ref pos), ReadUnit(ref str, ref pos));
            if (context != null)
                return context.Resolve(ref length);
            return length;
        }

        /// <summary>
        /// Folds the flat list built by the readers into one value. attrs holds operands and boxed
        /// BinaryOperator values in source order, possibly with null slots, and the pending
        /// attribute is appended to it first. Two left-to-right passes run: the first (t = 1) folds
        /// *, div and mod, and the second (t = 0) folds + and -, so multiplication binds tighter.
        /// Each fold writes the BinaryExpression into the left operand's slot and nulls the
        /// operator and right-operand slots, so the next pass sees it as one operand.
        /// </summary>
        private static IAttributeValue EatCurrentAttribute(IAttributeValue attribute, System.Collections.ArrayList attrs, IContext context)
        {
            // With no operator list there is nothing to fold, so the single operand, which may be
            // null, is the result.
            if (attrs == null)
            {
                return attribute;
            }

            if (attribute != null)
                attrs.Add(attribute);

            attribute = null;

            // Process * and /
            for(int t = 1; t >= 0; t--)
            {
                // current_operand is the nearest operand left of the scan point, reset for each
                // pass; current_operand_index is its slot.
                IAttributeValue current_operand = null;
                int current_operand_index = -1;

                for(int i = 0; i < attrs.Count; i++)
                {
                    object attr = attrs[i];

                    if (attr != null)
                    {
                        // The operator test comes first, because a boxed enum is not an
                        // IAttributeValue.
                        if (attr is BinaryExpression.BinaryOperator)
                        {
                            BinaryExpression.BinaryOperator ope = (BinaryExpression.BinaryOperator) attr;

                            switch (ope)
                            {
                                case BinaryExpression.BinaryOperator.Multiply:
                                case BinaryExpression.BinaryOperator.Divide:
                                case BinaryExpression.BinaryOperator.Modulo:
                                    // A multiplicative operator needs an operand on its left; its
                                    // right operand is the next non-null slot, skipping slots
                                    // emptied by earlier folds, and a missing operand on either
                                    // side returns null.
                                    if (current_operand != null)
                                    {
                                        IAttributeValue other_operand = null;

                                        int j;
                                        
                                        for(j = (i+1); j < attrs.Count; j++)
                                        {
                                            other_operand = attrs[j] as IAttributeValue;

                                            if (other_operand != null)
                                                break;
                                        }

                                        if (other_operand != null)
                                        {
                                            // Trace for [2, Add, 3, Multiply, 4]: at the Multiply,
                                            // current_operand is 3, so its slot becomes 3*4 and
                                            // the two slots after it are cleared; i jumps to j so
                                            // the cleared slots are not revisited.
                                            attrs[current_operand_index] = current_operand = new BinaryExpression(current_operand, other_operand, ope);
                                            attrs[i] = null;
                                            attrs[j] = null;
                                            i = j;
                                        }
                                        else
                                            return null;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                case BinaryExpression.BinaryOperator.Add:
                                case BinaryExpression.BinaryOperator.Subtract:
                                    // Additive operators are left for the second pass.
                                    if (t != 0)
                                        continue;

                                    IAttributeValue operand_other = null;

                                    int k;
                                        
                                    for(k = (i+1); k < attrs.Count; k++)
                                    {
                                        operand_other = attrs[k] as IAttributeValue;

                                        if (operand_other != null)
                                            break;
                                    }

                                    if (operand_other != null)
                                    {
                                        // In the second pass the same list reads [2, Add, 3*4,
                                        // null, null], so slot 0 becomes 2+(3*4), which is the
                                        // final result.
                                        if (current_operand != null)
                                        {
                                            attrs[current_operand_index] = current_operand = new BinaryExpression(current_operand, operand_other, ope);
                                            attrs[i] = null;
                                            attrs[k] = null;
                                            i = k;
                                        }
                                        else
                                        {
                                            // An operator with nothing before it is treated as
                                            // unary: Read turns '-3' into [null, Subtract, 3],
                                            // which becomes the unitless 0 minus 3.
                                            if (current_operand_index == -1)
                                            {
                                                attrs[i] = current_operand = new BinaryExpression(new LengthValue(0.0, LengthValue.LengthUnit.None), operand_other, ope);
                                                attrs[k] = null;
                                                i = k;
                                                current_operand_index = i;
                                            }
                                            else
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;
                            }
                        }
                        else if (attr is IAttributeValue)
                        {
                            // In the first pass every operand simply becomes the new left operand;
                            // in the second pass, two operands with no operator between them make
                            // the sequence invalid and give null.
                            if (current_operand == null || t > 0)
                            {
                                current_operand = (IAttributeValue) attr;
                                current_operand_index = i;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }

                // After the second pass this holds the fully folded expression.
                attribute = current_operand;
            }

            return attribute;
        }
	    

        /// <summary>
        /// Reads one primary token at pos: a run of letters, digits, '-', '_' and '#', or a
        /// single-quoted token when no such run starts there. If '(' follows, after optional
        /// whitespace, the token is a function name and its arguments are read with Read; otherwise
        /// it becomes a Name. Either result is resolved against context before it is returned, and
        /// a call that reaches the end of the string before ')' returns null.
        /// </summary>
        private static IAttributeValue ReadII(ref string str, ref int pos, IContext context, NameTable ns)
        {
            int start = pos;
            // Digits and '#' belong to the run, so 'h1', 'foo-3' and '#ff0000' are each read as
            // one token.
            while (pos < str.Length && (str[pos] == '-' || str[pos] == '_' || char.IsLetterOrDigit(str[pos]) || str[pos] == '#'))
                pos++;
            // Trailing hyphens are given back, so 'a- 2' reads the name 'a' and leaves '-' for
            // Read to treat as subtraction.
            while (pos > 0 && str[pos - 1] == '-')
                pos--;

            // A quoted token is read only when no name character was taken; pos moves past the
            // closing quote, and the quotes stay part of the text.
            if (pos < str.Length && str[pos] == '\'' && start == pos)
            {
                pos++;
                while (pos < str.Length && str[pos] != '\'')
                    pos++;
                pos++;
            }

            string function = str.Substring(start, pos - start);

            // Whitespace is skipped even when no '(' follows, so the caller sees pos at the next
            // real character.
            while (pos < str.Length && char.IsWhiteSpace(str[pos]))    // Eat whitespaces
                pos++;

            if (pos < str.Length && str[pos] == '(')
            {
                pos++;
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                while (pos < str.Length)
                {
                    // Read stops in front of ',' and ')' without consuming them, which is how this
                    // loop sees separators and the end of the call. For 'rgb(1,2,3)' the first
                    // argument comes through the default branch, the next two through ',', and ')'
                    // builds the call with three parameters.
                    switch (str[pos])
                    {
                        case ')':
                            {
                                IAttributeValue[] param = new IAttributeValue[parameters.Count];
                                parameters.CopyTo(param);
                                pos++;
                                // The function is looked up by its name text in
                                // BuiltinFunctions.FunctionNames.Table, and the call is resolved
                                // against context like a name.
                                FunctionCall func = new FunctionCall(BuiltinFunctions.FunctionNames.Table[function], param);
                                return ((IAttributeValue)func).Resolve(context);
                            }
                        case ',':
                            pos++;
                            parameters.Add(Read(ref str, ref pos, context, ns));
                            break;
                        // A quoted argument becomes a String without its quotes, unlike a quoted
                        // token outside a call.
                        case '\'':
                            pos++;
                            start = pos;
                            while (pos < str.Length && str[pos] != '\'')
                                pos++;
                            parameters.Add(new Dalronia.Xml.ElementTree.String(str.Substring(start, pos - start)));
                            pos++;
                            break;
                        // '(' is not consumed here; Read, starting at it, reads the parenthesised
                        // group itself.
                        case '(':
                            parameters.Add(Read(ref str, ref pos, context, ns));
                            break;
                        default:
                            parameters.Add(Read(ref str, ref pos, context, ns));
                            break;
                    }
                }
            }
            else
            {
                // Not followed by '(': the token is a plain name.
                Dalronia.Xml.ElementTree.Name n = new Dalronia.Xml.ElementTree.Name(function, ns);
                return ((IAttributeValue)n).Resolve(context);
            }
            return null;
        }
	    
        /// <summary>
        /// Reads one expression starting at pos and returns it, or null. The current operand is
        /// held in attribute; when an operator appears, the operand and the operator are appended
        /// to attrs, and EatCurrentAttribute folds everything when the expression ends. The read
        /// ends at the end of the string, at ',' or ')', or at any value or operator that cannot
        /// follow the previous item; in each case that character stays at pos for the caller. A
        /// space therefore separates values: '1pt 2pt' returns 1pt and stops at '2'.
        /// </summary>
        public static IAttributeValue Read(ref string str, ref int pos, IContext context, NameTable ns)
        {
            IAttributeValue attribute = null;
            System.Collections.ArrayList attrs = null;
            byte zeEnumerateOperatorState = OP_NONE;

            while (pos < str.Length)
            {
                switch (str[pos])
                {
                    case '.':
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
                        // A number right after another value begins the next value, so the
                        // expression ends here.
                        if (zeEnumerateOperatorState != OP_OPERAND)
                        {
                            // '.' is listed above, so '.5em' also begins a length.
                            attribute = ReadLength(ref str, ref pos, context);
                            zeEnumerateOperatorState = OP_OPERAND;
                        }
                        else
                        {
                            return EatCurrentAttribute(attribute, attrs, context);
                        }
                        break;

                    case '+':
                        switch (zeEnumerateOperatorState)
                        {
                            case OP_NONE:
                            case OP_OPERAND:
                                {
                                    // '+' and '-' are always binary operators here, never part of
                                    // a number; in OP_NONE the pending operand is null, and that
                                    // null slot later makes EatCurrentAttribute treat the operator
                                    // as unary.
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(attribute);
                                    attribute = null;

                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(BinaryExpression.BinaryOperator.Add);

                                    zeEnumerateOperatorState = OP_OPERATOR;
                                    pos++;
                                    break;
                                }
                            default:
                                {
                                    // A sign right after another operator, as in '2*-3', ends the
                                    // expression at the sign.
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }
                        }

                        break;

                    case '-':
                        switch (zeEnumerateOperatorState)
                        {
                            case OP_NONE:
                            case OP_OPERAND:
                                {
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(attribute);
                                    attribute = null;

                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(BinaryExpression.BinaryOperator.Subtract);

                                    zeEnumerateOperatorState = OP_OPERATOR;
                                    pos++;
                                    break;
                                }
                            default:
                                {
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }
                        }

                        break;

                    case '*':
                        switch (zeEnumerateOperatorState)
                        {
                            // '*' is valid only after an operand; anywhere else it ends the
                            // expression without being consumed.
                            case OP_OPERAND:
                                if (attrs == null)
                                    attrs = new System.Collections.ArrayList();
                                attrs.Add(attribute);
                                attribute = null;
                                attrs.Add(BinaryExpression.BinaryOperator.Multiply);
                                break;

                            default:
                                return EatCurrentAttribute(attribute, attrs, context);
                        }

                        zeEnumerateOperatorState = OP_OPERATOR;
                        pos++;
                        break;

                    case 'm':
                        // The keyword 'mod' must be followed by a non-letter, with at least one
                        // character after it, so 'model' or a trailing 'mod' fall through to the
                        // name reader.
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'o' &&
                            str[pos + 2] == 'd' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            switch (zeEnumerateOperatorState)
                            {
                                case OP_OPERAND:
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(attribute);
                                    attribute = null;
                                    attrs.Add(BinaryExpression.BinaryOperator.Modulo);
                                    break;

                                default:
                                    return EatCurrentAttribute(attribute, attrs, context);
                            }

                            zeEnumerateOperatorState = OP_OPERATOR;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case 'u':
                        // url(...) is read as a raw string only at the very start of an
                        // expression: no pending operand and state OP_NONE, with room for 'url('
                        // plus at least two more characters.
                        if (str.Length > pos + 5 && attribute == null &&
                            str[pos + 1] == 'r' && str[pos + 2] == 'l' && str[pos + 3]=='(' )
                        {
                            pos += 4;
                            int start_pos = pos;
                            // The contents up to the first ')' are kept verbatim, quotes included.
                            while (pos < str.Length && str[pos] != ')')
                                pos++;

                            if (pos < str.Length && str[pos]==')' && zeEnumerateOperatorState == OP_NONE)
                            {
                                attribute = new Dalronia.Xml.ElementTree.String(str.Substring(start_pos, pos - start_pos));
                                zeEnumerateOperatorState = OP_OPERAND;
                                pos++;
                                break;
                            }
                            // Not usable as url(...): pos returns to the 'u', and the default
                            // branch reads the text as a name or function call.
                            pos = start_pos - 4;
                        }
                        goto default;

                    case 'd':
                        // 'div' follows the same rules as 'mod'.
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'i' &&
                            str[pos + 2] == 'v' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            switch (zeEnumerateOperatorState)
                            {
                                case OP_OPERAND:
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(attribute);
                                    attribute = null;
                                    attrs.Add(BinaryExpression.BinaryOperator.Divide);
                                    break;

                                default:
                                    return EatCurrentAttribute(attribute, attrs, context);
                            }

                            zeEnumerateOperatorState = OP_OPERATOR;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case '(':
                        if (zeEnumerateOperatorState != OP_OPERAND)
                        {
                            // A parenthesised group is read by a recursive Read, which stops in
                            // front of the matching ')'; any other character there throws.
                            pos++;
                            attribute = Read(ref str, ref pos, context, ns);

                            if (pos < str.Length && str[pos] == ')')
                            {
                                pos++;
                            }
                            else
                            {
                                throw new System.Exception("Invalid (");
                            }
                            zeEnumerateOperatorState = OP_OPERAND;
                        }
                        else
                        {
                            return EatCurrentAttribute(attribute, attrs, context);
                        }
                        break;

                    // ')' and ',' end the expression but stay unconsumed, so the enclosing call or
                    // group can act on them.
                    case ')':
                    case ',':
                        return EatCurrentAttribute(attribute, attrs, context);
                    // '$' is consumed and ends the read with null, discarding anything already
                    // collected.
                    case '$':
                        pos++;
                        return null;

                    default:
                        // Whitespace is skipped; any other character begins a name, quoted token
                        // or function call, unless a value was just read, in which case it ends
                        // the expression.
                        if (!char.IsWhiteSpace(str[pos]))
                        {
                            if (zeEnumerateOperatorState == OP_OPERAND)
                            {
                                return EatCurrentAttribute(attribute, attrs, context);
                            }
                            else
                            {
                                // When ReadII consumes nothing, the state still becomes OPERAND,
                                // so the next iteration ends the expression at that character
                                // instead of looping.
                                attribute = ReadII(ref str, ref pos, context, ns);
                            }

                            zeEnumerateOperatorState = OP_OPERAND;
                        }
                        else
                        {
                            pos++;
                        }
                        break;
                }
            }

            // End of string: fold whatever was collected.
            return EatCurrentAttribute(attribute, attrs, context);
        }

        /// <summary>
        /// Alternative expression reader driven by one flag, read_op, which is true right after a
        /// value. The first value is kept in attribute, later values and all operators go straight
        /// into attrs, and EatCurrentAttribute is called only when attrs exists. Unlike Read, only
        /// '0' to '9' begin a number, '+' before any value is skipped, '-' before any value
        /// supplies a zero left operand, and '(' is read as a group wherever it appears.
        /// </summary>
        public static IAttributeValue ReadExpression(ref string str, ref int pos, IContext context, NameTable ns)
        {
            IAttributeValue attribute = null;
            System.Collections.ArrayList attrs = null;
            bool read_op = false;

            while (pos < str.Length)
            {
                switch (str[pos])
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
                        // A second value directly after a value ends the expression, as in Read.
                        if (read_op)
                        {
                            if (attrs != null)
                            {
                                return EatCurrentAttribute(attribute, attrs, context);
                            }

                            return attribute;
                        }
                        if (attribute == null)
                        {
                            attribute = ReadLength(ref str, ref pos, context);
                        }
                        else
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(ReadLength(ref str, ref pos, context));
                        }
                        read_op = true;
                        break;

                    case '+':
                        // '+' is recorded only after a value has been read; a leading '+' is
                        // consumed and dropped.
                        if (attribute != null)
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(BinaryExpression.BinaryOperator.Add);
                        }

                        read_op = false;
                        pos++;
                        break;

                    case '-':
                        // A leading '-' gets a unitless zero as its left operand, so '-3' is
                        // collected as 0, Subtract, 3.
                        if (attribute == null)
                        {
                            attribute = new LengthValue(0, LengthValue.LengthUnit.None);
                        }

                        if (attrs == null)
                            attrs = new System.Collections.ArrayList();
                        attrs.Add(BinaryExpression.BinaryOperator.Subtract);

                        read_op = false;
                        pos++;
                        break;

                    // '*', mod and div are recorded without checking for a preceding value.
                    case '*':
                        if (attrs == null)
                            attrs = new System.Collections.ArrayList();
                        attrs.Add(BinaryExpression.BinaryOperator.Multiply);

                        read_op = false;
                        pos++;
                        break;

                    case 'm':
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'o' &&
                            str[pos + 2] == 'd' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(BinaryExpression.BinaryOperator.Modulo);

                            read_op = false;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case 'd':
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'i' &&
                            str[pos + 2] == 'v' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(BinaryExpression.BinaryOperator.Divide);

                            read_op = false;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case '(':
                        // A group is read by Read and must be closed by ')', otherwise an
                        // exception is thrown; unlike Read's own handling of '(', there is no
                        // check for a preceding value.
                        pos++;

                        if (attribute == null)
                        {
                            attribute = Read(ref str, ref pos, context, ns);
                        }
                        else
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(Read(ref str, ref pos, context, ns));
                        }
                        if (pos < str.Length && str[pos] == ')')
                        {
                            pos++;
                        }
                        else
                        {
                            throw new System.Exception("Invalid (");
                        }
                        read_op = true;
                        break;

                    // Separators end the expression and are left unconsumed.
                    case ')':
                    case ',':
                        if (attrs != null)
                        {
                            return EatCurrentAttribute(attribute, attrs, context);
                        }

                        return attribute;

                    default:
                        // Whitespace is skipped; other characters start a name or call through
                        // ReadII, or end the expression when a value was just read.
                        if (!char.IsWhiteSpace(str[pos]))
                        {
                            if (read_op)
                            {
                                if (attrs != null)
                                {
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }

                                return attribute;
                            }

                            if (attribute == null)
                            {
                                attribute = ReadII(ref str, ref pos, context, ns);
                            }
                            else
                            {
                                if (attrs == null)
                                    attrs = new System.Collections.ArrayList();
                                attrs.Add(ReadII(ref str, ref pos, context, ns));
                            }

                            read_op = true;
                        }
                        else
                        {
                            pos++;
                        }
                        break;
                }
            }

            if (attrs != null)
            {
                return EatCurrentAttribute(attribute, attrs, context);
            }

            return attribute;
        }

        /// <summary>
        /// Same as the four-argument ReadExpression except for operators that follow a value. With
        /// stalk_minus true they are recorded as usual; with it false, '+', '-', '*', mod and div
        /// after a value end the expression in front of the operator, so only a leading '-' is
        /// taken, as zero minus the value. In both modes '+', '*', mod and div before any value are
        /// consumed and dropped.
        /// </summary>
        public static IAttributeValue ReadExpression(ref string str, ref int pos, IContext context, NameTable ns, bool stalk_minus)
        {
            IAttributeValue attribute = null;
            System.Collections.ArrayList attrs = null;
            bool read_op = false;

            while (pos < str.Length)
            {
                switch (str[pos])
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
                        if (read_op)
                        {
                            if (attrs != null)
                            {
                                return EatCurrentAttribute(attribute, attrs, context);
                            }

                            return attribute;
                        }
                        if (attribute == null)
                        {
                            attribute = ReadLength(ref str, ref pos, context);
                        }
                        else
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(ReadLength(ref str, ref pos, context));
                        }
                        read_op = true;
                        break;

                    case '+':
                        if (attribute != null)
                        {
                            if (stalk_minus)
                            {
                                if (attrs == null)
                                    attrs = new System.Collections.ArrayList();
                                attrs.Add(BinaryExpression.BinaryOperator.Add);
                            }
                            else
                            {
                                if (attrs != null)
                                {
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }

                                return attribute;
                            }
                        }

                        read_op = false;
                        pos++;
                        break;

                    case '-':
                        // With stalk_minus false, a '-' after a value is left for the caller, so
                        // for '2-3' this returns 2 with pos at the '-'.
                        if (!stalk_minus && attribute != null)
                        {
                            if (attrs != null)
                            {
                                return EatCurrentAttribute(attribute, attrs, context);
                            }

                            return attribute;
                        }

                        // A leading '-' gets a unitless zero as its left operand here, in either
                        // mode.
                        if (attribute == null)
                        {
                            attribute = new LengthValue(0, LengthValue.LengthUnit.None);
                        }

                        if (attrs == null)
                            attrs = new System.Collections.ArrayList();
                        attrs.Add(BinaryExpression.BinaryOperator.Subtract);

                        read_op = false;
                        pos++;
                        break;

                    case '*':
                        if (attribute != null)
                        {
                            if (stalk_minus)
                            {
                                if (attrs == null)
                                    attrs = new System.Collections.ArrayList();
                                attrs.Add(BinaryExpression.BinaryOperator.Multiply);
                            }
                            else
                            {
                                if (attrs != null)
                                {
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }

                                return attribute;
                            }
                        }

                        read_op = false;
                        pos++;
                        break;

                    case 'm':
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'o' &&
                            str[pos + 2] == 'd' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            if (attribute != null)
                            {
                                if (stalk_minus)
                                {
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(BinaryExpression.BinaryOperator.Modulo);
                                }
                                else
                                {
                                    if (attrs != null)
                                    {
                                        return EatCurrentAttribute(attribute, attrs, context);
                                    }

                                    return attribute;
                                }
                            }

                            read_op = false;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case 'd':
                        if (str.Length > pos + 3 &&
                            str[pos + 1] == 'i' &&
                            str[pos + 2] == 'v' &&
                            !char.IsLetter(str[pos + 3]))
                        {
                            if (attribute != null)
                            {
                                if (stalk_minus)
                                {
                                    if (attrs == null)
                                        attrs = new System.Collections.ArrayList();
                                    attrs.Add(BinaryExpression.BinaryOperator.Divide);
                                }
                                else
                                {
                                    if (attrs != null)
                                    {
                                        return EatCurrentAttribute(attribute, attrs, context);
                                    }

                                    return attribute;
                                }
                            }

                            read_op = false;
                            pos += 3;
                            break;
                        }
                        goto default;

                    case '(':
                        pos++;

                        if (attribute == null)
                        {
                            attribute = Read(ref str, ref pos, context, ns);
                        }
                        else
                        {
                            if (attrs == null)
                                attrs = new System.Collections.ArrayList();
                            attrs.Add(Read(ref str, ref pos, context, ns));
                        }
                        if (pos < str.Length && str[pos] == ')')
                        {
                            pos++;
                        }
                        else
                        {
                            throw new System.Exception("Invalid (");
                        }
                        read_op = true;
                        break;

                    case ')':
                    case ',':
                        if (attrs != null)
                        {
                            return EatCurrentAttribute(attribute, attrs, context);
                        }

                        return attribute;

                    default:
                        if (!char.IsWhiteSpace(str[pos]))
                        {
                            if (read_op)
                            {
                                if (attrs != null)
                                {
                                    return EatCurrentAttribute(attribute, attrs, context);
                                }

                                return attribute;
                            }

                            if (attribute == null)
                            {
                                attribute = ReadII(ref str, ref pos, context, ns);
                            }
                            else
                            {
                                if (attrs == null)
                                    attrs = new System.Collections.ArrayList();
                                attrs.Add(ReadII(ref str, ref pos, context, ns));
                            }

                            read_op = true;
                        }
                        else
                        {
                            pos++;
                        }
                        break;
                }
            }

            if (attrs != null)
            {
                return EatCurrentAttribute(attribute, attrs, context);
            }

            return attribute;
        }

        /// <summary>
        /// Reads one token of a list separated by ',' or ';', where quotes group text. Leading
        /// whitespace is skipped, quote characters are dropped unless they sit inside the other
        /// kind of quote, and runs of spaces outside quotes shrink to one. The token ends at the
        /// first ',' or ';' outside quotes, which is consumed, or at the end of the string; an
        /// empty token gives null. For "  'Times  New', serif" it returns Times  New with both
        /// inner spaces and leaves pos at ' serif'.
        /// </summary>
        public static string ReadQuotedToken(ref string str, ref int pos)
        {
            bool opend_quot = false, opend_doublequot = false, has_space = false;

            while (pos < str.Length && char.IsWhiteSpace(str[pos])) pos++;     
            // result starts as an empty window into str at pos; see StringBuilder for how dropped
            // characters are handled.
            StringBuilder result = new StringBuilder(ref str, pos);

            // ecnt counts the characters left and moves in step with pos, so the loop ends at the
            // end of the string.
            int ecnt = str.Length - pos;

            while (ecnt > 0)
            {
                switch (str[pos])
                {
                    case ' ':   // white space
                        // Only the space character is special here; tabs and other whitespace are
                        // copied like letters.
                        if (!opend_quot && !opend_doublequot)
                        {
                            if (!has_space)
                            {
                                has_space = true;
                                result.Append(str[pos]);
                                pos++;
                                ecnt--;
                            }
                            else
                            {
                                // A space after a space outside quotes is dropped, so 'a   b'
                                // becomes 'a b'.
                                result.SkipChar();
                                pos++;
                                ecnt--;
                            }

                            continue;
                        }
                        break;
                    case '\'':  // opend_quot
                        // A single quote toggles quoting even inside double quotes, but it is
                        // removed only when no double quote is open; inside double quotes it
                        // breaks out of the switch and is kept as text.
                        opend_quot = !opend_quot;
                        // Closing a quote resets has_space, so a space right after it is kept.
                        if (!opend_quot) has_space = false;

                        if (!opend_doublequot)
                        {
                            result.SkipChar();
                            pos++;
                            ecnt--;
                            continue;
                        }
                        break;
                    case '"':   // opend_doublequot
                        opend_doublequot = !opend_doublequot;
                        if (!opend_doublequot) has_space = false;

                        if (!opend_quot)
                        {
                            result.SkipChar();
                            pos++;
                            ecnt--;
                            continue;
                        }
                        break;
                    case ',':   // opend_comma
                    case ';':   // opend_comma
                        if (!opend_quot && !opend_doublequot)
                        {
                            // An empty token before a separator returns null and leaves the
                            // separator unconsumed.
                            if (result.Length>0)
                            {
                                pos++;
                                return result.String;
                            }
                            else
                                return null;
                        }
                        else
                        {
                            // Inside quotes, ',' and ';' are ordinary text.
                            goto default;
                        }
                    default:
                        has_space = false;
                        result.Append(str[pos]);
                        pos++;
                        ecnt--;
                        continue;
                }

                // Common path for characters kept through break: a space inside quotes, or one
                // kind of quote inside the other.
                has_space = false;
                result.Append(str[pos]);
                pos++;
                ecnt--;
            }
            // End of string: return whatever was collected, or null if nothing was.
            if (result.Length>0)
                return result.String;
            else
                return null;
        }
		/// <summary>
		/// Builds the token with as few allocations as it can. While characters are only appended,
		/// or dropped before any has been appended, the text is the window Data[Start..End). Once a
		/// character is dropped after the window has content, Removed is set, and the next Append
		/// copies the window into Result and appends there from then on. It is a mutable struct, so
		/// it must stay in one variable; a copy would carry on separately.
		/// </summary>
		public struct StringBuilder
		{
			string Data;
			int Start;
			int End;
			string Result;
			bool Removed;

			/// <summary>
			/// Starts an empty window at pos.
			/// </summary>
			public StringBuilder(ref string str, int pos)
			{
				Data = str;
				Start = pos;
				End = pos;
				Result = null;
				Removed = false;
				return;
			}
			/// <summary>
			/// Before Result exists and with nothing removed, Append ignores ch and only widens the
			/// window, so the caller must append exactly Data[End], the next character of the scan,
			/// as ReadQuotedToken does.
			/// </summary>
			public void Append(char ch)
			{
				if (Result != null)
					Result+=ch;
				else if (Removed)
					Result=Data.Substring(Start,End-Start)+ch;
				else
					End++;
				return;
			}
			/// <summary>
			/// Length of the text so far: from Result once it exists, else the window size.
			/// </summary>
			public int Length
			{
				get 
				{
					if (Result != null)
						return Result.Length;
					return End-Start;
				}
			}

			/// <summary>
			/// Drops the character at the scan position. On an empty window the window just moves
			/// past it; otherwise Removed is set and the window stops growing, so the next Append
			/// copies the window without it. Once Result exists nothing is needed, because dropped
			/// characters are simply not appended. Trace for 'a  b': 'a' and the first space widen
			/// the window, the second space sets Removed, and 'b' builds Result from 'a ' plus 'b'.
			/// </summary>
			public void SkipChar() 
			{
				if (Result != null) return;
				if (Start==End)
				{
					Start++;
					End++;
				}
				else
					Removed=true;
				return;
			}
			/// <summary>
			/// The final text: Result if it was built, else the window; a trailing dropped
			/// character is left out either way.
			/// </summary>
			public string String
			{
				get
				{
					if (Result != null) return Result;
					return Data.Substring(Start,End-Start);
				}
			}
		}
    }
}
