/*
 * Interprets a small reverse-notation stack language. Evaluate pads the braces and turns the text
 * into a token list with PostScriptTokenizer. It then pushes the caller's numbers onto one Stack
 * and passes the whole list to Execute. Execute walks the tokens between one pair of braces,
 * pushing literals and applying each operator word to that stack. When it meets a '{' it hands
 * control to ExecuteBlocks, which gathers the run of brace blocks, checks whether an if or ifelse
 * follows, and calls Execute recursively on the chosen blocks. Blocks are identified only by their
 * start and end indexes in the one token list, and all values on the stack are boxed long, double
 * or bool until Evaluate reads the final stack, bottom first, into a double array.
 */
using System;
using System.Collections;
using System.Text;

namespace Dalronia.Core
{
    /// <summary>
    /// Provides reverse notation functions.
    /// </summary>
    class PostScriptCalculator
    {
        /// <summary>
        /// Braces mark block boundaries: Evaluate pads every brace with spaces before tokenizing so
        /// each one arrives as its own string token, and Execute and ExecuteBlocks compare tokens
        /// against these two strings to find where blocks start and end.
        /// </summary>
        private const string OpenBrace = @"{";
        private const string CloseBrace = @"}";

        // Неподдерживаемые операторы
        // execop exec forall repeat loop for exit
        // def

        // Реализованные операторы
        // copy exch pop dup index roll
        // sqrt atan sin cos add mul div mod idiv abs neg ceiling floor round truncate exp ln log cvi cvr sub
        // and bitshift true false not or xor eq ge gt le lt ne

        private const string OpAbs = "abs";
        /// <summary>
        /// Each operator name below is matched exactly, case included, against string tokens in the
        /// switch of Execute; any other word reaches the default case and raises a syntax error.
        /// </summary>
        private const string OpCvi = "cvi";
        private const string OpFloor = "floor";
        private const string OpMod = "mod";
        private const string OpSin = "sin";

        private const string OpAdd = "add";
        private const string OpCvr = "cvr";
        private const string OpIdiv = "idiv";
        private const string OpMul = "mul";
        private const string OpSqrt = "sqrt";

        private const string OpAtan = "atan";
        private const string OpDiv = "div";
        private const string OpLn = "ln";
        private const string OpNeg = "neg";
        private const string OpSub = "sub";

        private const string OpCeiling = "ceiling";
        private const string OpExp = "exp";
        private const string OpLog = "log";
        private const string OpRound = "round";
        private const string OpTruncate = "truncate";

        private const string OpCos = "cos";

        private const string OpAnd = "and";
        private const string OpFalse = "false";
        private const string OpLe = "le";
        private const string OpNot = "not";
        private const string OpTrue = "true";

        private const string OpBitshift = "bitshift";
        private const string OpGe = "ge";
        private const string OpLt = "lt";
        private const string OpOr = "or";
        private const string OpXor = "xor";

        private const string OpEq = "eq";
        private const string OpGt = "gt";
        private const string OpNe = "ne";

        private const string OpIf = "if";
        private const string OpIfElse = "ifelse";

        /// <summary>
        /// Stack-manipulation operators; their count or depth operands must be long tokens, because
        /// Execute unboxes them as long before narrowing to int.
        /// </summary>
        private const string OpCopy = "copy";
        private const string OpExch = "exch";
        private const string OpPop = "pop";

        private const string OpDup = "dup";
        private const string OpIndex = "index";
        private const string OpRoll = "roll";

        /// <summary>
        /// Executes byte code in reverse notation.
        /// </summary>
        /// <param name="function">Reverse notation function.</param>
        /// <param name="arguments">Arguments</param>
        /// <returns>Execution results.</returns>
        public static double[] Evaluate(string function, params double[] arguments)
        {
            // Этот код принимает строку, распознает её как PDF-Type4-функцию, выполняет и возвращает массив с результатами.

            //Исходная строка обязана быть завёрнута в фигурные скобки
            if (function.IndexOf(OpenBrace) == -1 || function.IndexOf(CloseBrace) == -1)
            {
                // Only the presence of each brace somewhere in the text is checked here; that the
                // token list really starts with '{' and ends with '}' is enforced by Execute.
                throw new PostScriptSyntaxException("Function should be enclosed in { }");
            }

            //Сложим в коллекцию токены, содержащиеся в исходной строке, предварительно изолировав фигурные скобки. В соответствии со спецификацией PDF.
            var tokenizer = new PostScriptTokenizer(new System.IO.MemoryStream(Encoding.ASCII.GetBytes(function.Replace(OpenBrace, " " + OpenBrace + " ").Replace(CloseBrace, " " + CloseBrace + " "))));

            ArrayList tokens = new System.Collections.ArrayList();

            Object token = null;
            // The token returned together with EndOfStream is not added, so the list holds only
            // the tokens read before the end.
            while (tokenizer.ReadToken(ref token) != PostScriptTokenizer.TokenKind.EndOfStream)
            {
                tokens.Add(token);
            }

            // This single stack is shared by the top-level function and by every nested block run
            // through ExecuteBlocks, so blocks see and change the same values.
            Stack stack = new Stack();

            //Сложим в стек переданное в функцию исходное состояние.
            for (int i = 0; i < arguments.Length; i++)
            {
                // Arguments are pushed in order, so the last argument ends on top and is the first
                // operand popped: for arguments 3 and 4 with '{ sub }' the result is 3 - 4 = -1.0.
                stack.Push(arguments[i]);
            }

            //Последовательно выполним операции промежуточного кода.
            Execute(tokens, 0, tokens.Count - 1, stack);

            // Stack.ToArray lists the items from the top down, so it is reversed to make
            // results[0] the bottom of the stack, matching the order in which inputs are pushed.
            var items = stack.ToArray();
            Array.Reverse(items);

            //Скопируем содержимое стека в выходной массив.
            double[] results = new double[items.Length];
            try
            {
                for (int i = 0; i < items.Length; i++)
                {
                    // Doubles are copied as they are and longs are widened to double; a bool left
                    // on the stack fails the long unboxing, so '{ 1 2 lt }', which leaves true,
                    // ends in the mismatch error below. An empty final stack gives an empty array.
                    results[i] = items[i].GetType().Equals(typeof(double)) ? (double)items[i] : (long)items[i];
                }
            }
            catch (InvalidCastException)
            {
                throw new PostScriptTypeMismatchException("Non-numeric result of calculation");
            }

            //Вернём функции выходные аргументы.
            return results;
        }
        
        /// <summary>
        /// Runs the tokens strictly between start and end, which must hold a '{' and its matching
        /// '}', against the given stack. Evaluate calls it once for the whole list and
        /// ExecuteBlocks calls it again for each block it decides to run; nothing is returned, and
        /// every effect lands on the stack.
        /// </summary>
        private static void Execute(ArrayList tokens, int start, int end, Stack stack)
        {
            // Этот код выполняет функцию в обратной нотации над переданным стеком.

            if ((string)tokens[start] != OpenBrace)
            {
                throw new PostScriptTypeMismatchException("Function should begin with '{'");
            }

            if ((string)tokens[end] != CloseBrace)
            {
                throw new PostScriptTypeMismatchException("Function should end with '}'");
            }

            // Moving past the opening brace and stopping before end keeps both delimiters out of
            // execution.
            start++;
            for (int i = start; i < end; i++)
            {
                Type tokenType = tokens[i].GetType();
                object token = tokens[i];

                // Numeric and boolean literals are pushed unchanged; longs and doubles stay
                // distinct on the stack, and the operators below use that type to decide whether a
                // result stays an integer.
                if (tokenType.Equals(typeof(double)) || tokenType.Equals(typeof(bool)) || tokenType.Equals(typeof(long)))
                {
                    stack.Push(token);
                }
                else if (tokenType.Equals(typeof(string)))
                {
                    var oper = (string)token;

                    // Every operator runs inside this try so that exceptions from unboxing,
                    // arithmetic and Stack.Pop are turned by the handlers at the end into the
                    // calculator's own exceptions, tagged with the token and its index in the
                    // token list.
                    try
                    {
                        switch (oper)
                        {
                            case OpenBrace:
                                // ExecuteBlocks consumes the whole run of blocks plus any
                                // following if or ifelse and returns the index of the last token
                                // it used; the loop's i++ then moves to the token after it.
                                i = ExecuteBlocks(tokens, i, end, stack);
                                break;
                            case CloseBrace:
                                // Closing braces of nested blocks are skipped over by
                                // ExecuteBlocks, and the final one is excluded by the loop bound,
                                // so a '}' seen here has no matching '{'.
                                throw new PostScriptSyntaxException("Unmatched '}'");
                            case OpAbs:
                                {
                                    // Math.Abs on a long throws OverflowException for
                                    // long.MinValue, which the handler below reports as a range
                                    // error; a bool operand reaches the explicit
                                    // InvalidCastException.
                                    object val_1 = stack.Pop();
                                    if (val_1.GetType().Equals(typeof(double)))
                                        stack.Push(Math.Abs((double)val_1));
                                    else if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push(Math.Abs((long)val_1));
                                    else
                                        throw new InvalidCastException();

                                    break;
                                }
                            case OpCvi:
                                {
                                    object val_1 = stack.Pop();
                                    if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push(val_1);
                                    else if (val_1.GetType().Equals(typeof(double)))
                                    {
                                        double x = (double)val_1;
                                        // Truncates toward zero by flooring the magnitude and
                                        // restoring the sign: for -2.7, Sign is -1, Floor(2.7) is
                                        // 2 and the pushed long is -2; for 2.7 it is 2.
                                        long result = (long)(Math.Sign(x) * Math.Floor(Math.Sign(x) * x));
                                        stack.Push(result);
                                    }
                                    else
                                        throw new InvalidCastException();

                                    break;
                                }
                            case OpFloor:
                                {
                                    // A double keeps its type after flooring, so 2.5 gives 2.0 and
                                    // -2.5 gives -3.0, while a long is already whole and is pushed
                                    // back as it was.
                                    object val_1 = stack.Pop();
                                    if (val_1.GetType().Equals(typeof(double)))
                                        stack.Push(Math.Floor((double)val_1));
                                    else if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push(val_1);
                                    else
                                        throw new InvalidCastException();

                                    break;
                                }
                            case OpMod:
                                {
                                    // Both operands must be longs, or the unboxing throws
                                    // InvalidCastException; the top item is the divisor and the
                                    // one below it the dividend.
                                    long val_1 = (long)stack.Pop();
                                    long val_2 = (long)stack.Pop();

                                    // The C# remainder takes the sign of the dividend, so 7 3 mod
                                    // gives 1 and -7 3 mod gives -1; a zero divisor throws
                                    // DivideByZeroException, which is reported as a range error.
                                    long result = val_2 % val_1;
                                    stack.Push(result);
                                    break;
                                }
                            case OpSin:
                                {
                                    object val_1 = stack.Pop();

                                    // The operand may be a double or a long; a bool fails the long
                                    // unboxing and becomes a cast error.
                                    double value = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    double radians = value;
                                    // Angles are taken in degrees and converted to radians before
                                    // Math.Sin, so 90 sin gives 1.0 and 30 sin gives about 0.5.
                                    radians = radians * (Math.PI / 180);

                                    double result = Math.Sin(radians);

                                    // An infinite or NaN operand makes Math.Sin return NaN, which
                                    // is rejected here.
                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);
                                    break;
                                }
                            case OpAdd:
                                {
                                    // The top item is the right operand and the one below it the
                                    // left; both are widened to double for the sum.
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double val_12 = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double val_22 = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    double result = val_12 + val_22;
                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));

                                    // The result stays a long only when both operands were longs
                                    // and the sum is within the long range: 2 3 add gives the long
                                    // 5 and 2 3.0 add gives the double 5.0, while a sum past
                                    // long.MaxValue is kept as a double.
                                    if (val_2.GetType().Equals(typeof(double)) ||
                                        val_1.GetType().Equals(typeof(double)) ||
                                        Math.Abs(result) > (double)long.MaxValue)
                                    {
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        stack.Push((long)result);
                                    }
                                    break;
                                }
                            case OpCvr:
                                {
                                    // Converts to double without changing the value: the long 5
                                    // becomes 5.0, a double is pushed back as it was, and a bool
                                    // fails the long unboxing.
                                    object val_1 = stack.Pop();
                                    double x = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;
                                    stack.Push(x);
                                    break;
                                }
                            case OpIdiv:
                                {
                                    long val_1 = (long)stack.Pop();
                                    long val_2 = (long)stack.Pop();
                                    // Integer division truncates toward zero, so 7 2 idiv gives 3
                                    // and -7 2 idiv gives -3; both operands must be longs, and a
                                    // zero divisor throws DivideByZeroException, reported as a
                                    // range error.
                                    long result = val_2 / val_1;
                                    stack.Push(result);
                                    break;
                                }
                            case OpMul:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double val_12 = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double val_22 = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    double result = val_12 * val_22;
                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));

                                    // Same typing rule as add: 4 5 mul gives the long 20, 4 0.5
                                    // mul gives the double 2.0, and a product beyond the long
                                    // range stays a double.
                                    if (val_2.GetType().Equals(typeof(double)) ||
                                        val_1.GetType().Equals(typeof(double)) ||
                                        Math.Abs(result) > (double)long.MaxValue)
                                    {
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        stack.Push((long)result);
                                    }
                                    break;
                                }
                            case OpSqrt:
                                {
                                    object val_1 = stack.Pop();

                                    double value = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // The root is always a double, so 4 sqrt gives 2.0; a negative
                                    // operand yields NaN and is rejected below.
                                    double root = Math.Sqrt((double)value);

                                    if (double.IsInfinity(root) || double.IsNaN(root))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", root));
                                    }

                                    stack.Push(root);
                                    break;
                                }
                            case OpAtan:
                                {
                                    object val_1 = stack.Pop();
                                    // The item below the top is the numerator and the top the
                                    // denominator, matching the argument order of Math.Atan2.
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // Both zero has no defined angle, so the pair is refused
                                    // before Math.Atan2, which would otherwise return 0.
                                    if (left == 0 && right == 0)
                                    {
                                        throw new PostScriptUndefinedResultException("Undefined result");
                                    }

                                    // Math.Atan2 gives a result in (-180, 180] degrees. Negative
                                    // results are mapped into 0 to 360.
                                    double result = Math.Atan2(left, right) * 180 / Math.PI;
                                    // Worked values: 1 0 atan gives 90, 0 -1 atan gives 180, and
                                    // -1 0 atan gives -90, which is shifted to 270.
                                    if (result < 0)
                                        result += 360;

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);

                                    break;
                                }
                            case OpDiv:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // Division is done in double and yields a double even for two
                                    // longs, so 7 2 div gives 3.5; a zero divisor produces an
                                    // infinity or NaN rather than an exception and is rejected by
                                    // the check below.
                                    double result = left / right;

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);
                                    break;
                                }
                            case OpLn:
                                {
                                    object val_1 = stack.Pop();

                                    double value = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // Natural logarithm: 1 ln gives 0.0, zero gives negative
                                    // infinity and a negative operand gives NaN, and both of those
                                    // are rejected below.
                                    double logarithm = Math.Log((double)value);

                                    if (double.IsInfinity(logarithm) || double.IsNaN(logarithm))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", logarithm));
                                    }

                                    stack.Push(logarithm);
                                    break;
                                }
                            case OpNeg:
                                {
                                    // Keeps the operand's type: 2.5 neg gives -2.5 and the long 3
                                    // gives the long -3.
                                    object val_1 = stack.Pop();
                                    if (val_1.GetType().Equals(typeof(double)))
                                        stack.Push(-1 * (double)val_1);
                                    else if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push(-1 * (long)val_1);
                                    else
                                        throw new InvalidCastException();
                                    break;
                                }
                            case OpSub:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double val_12 = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double val_22 = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // The item below the top is the left operand, so 5 3 sub gives
                                    // the long 2 and 5 3.5 sub the double 1.5; the long or double
                                    // choice below follows add.
                                    double result = val_12 - val_22;

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));

                                    if (val_2.GetType().Equals(typeof(double)) ||
                                        val_1.GetType().Equals(typeof(double)) ||
                                        Math.Abs(result) > (double)long.MaxValue)
                                    {
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        stack.Push((long)result);
                                    }
                                    break;
                                }
                            case OpCeiling:
                                {
                                    object val_1 = stack.Pop();
                                    // A long passes through a double ceiling and back, so it stays
                                    // the same value and still a long; a double keeps its type, so
                                    // 2.1 gives 3.0 and -2.1 gives -2.0.
                                    if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push((long)Math.Ceiling((double)(long)val_1));
                                    else if (val_1.GetType().Equals(typeof(double)))
                                        stack.Push(Math.Ceiling((double)val_1));
                                    else
                                        throw new InvalidCastException();

                                    break;
                                }
                            case OpExp:
                                {
                                    object val_1 = stack.Pop();
                                    // The item below the top is the base and the top the exponent:
                                    // 2 3 exp gives the double 8.0.
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // A zero base with a zero exponent is refused outright, since
                                    // Math.Pow would return 1 for it.
                                    if (left == 0 && right == 0)
                                    {
                                        throw new PostScriptUndefinedResultException("Undefined result");
                                    }

                                    // A negative base with a fractional exponent gives NaN and an
                                    // overflow gives infinity; both are rejected below.
                                    double result = Math.Pow(left, right);

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);
                                    break;
                                }
                            case OpLog:
                                {
                                    object val_1 = stack.Pop();

                                    double value = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    // Base-10 logarithm, always a double: 100 log gives 2.0, and
                                    // zero or negative operands give infinity or NaN and are
                                    // rejected.
                                    double result = Math.Log10(value);

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);
                                    break;
                                }
                            case OpRound:
                                {
                                    object val_1 = stack.Pop();
                                    if (val_1.GetType().Equals(typeof(double)))
                                    {
                                        double val_12 = (double)val_1;
                                        // IEEERemainder uses the nearest quotient with ties to
                                        // even, so this test is true for magnitudes 0.5, 2.5, 4.5
                                        // and so on but gives -0.5 for 1.5 or 3.5; those first
                                        // halves are moved 0.1 away from zero, so 2.5 becomes 2.6.
                                        if (Math.IEEERemainder(Math.Abs(val_12), 1) == 0.5)
                                            val_12 += Math.Sign(val_12) * 0.1;
                                        // Math.Round rounds ties to even, which already sends 3.5
                                        // to 4.0 and -3.5 to -4.0, while the adjusted 2.6 and -2.6
                                        // give 3.0 and -3.0; so every half ends away from zero,
                                        // and the result stays a double.
                                        val_12 = Math.Round(val_12);
                                        stack.Push(val_12);
                                    }
                                    else if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push((long)val_1);
                                    else
                                        throw new InvalidCastException();

                                    break;
                                }
                            case OpTruncate:
                                {
                                    object val_1 = stack.Pop();

                                    if (val_1.GetType().Equals(typeof(long)))
                                        stack.Push(val_1);
                                    else if (val_1.GetType().Equals(typeof(double)))
                                    {
                                        double x = (double)val_1;
                                        // Truncates toward zero as cvi does, but pushes the value
                                        // back as a double, so -2.7 truncate gives -2.0 and 2.7
                                        // gives 2.0.
                                        long result = (long)(Math.Sign(x) * Math.Floor(Math.Sign(x) * x));
                                        if (val_1.GetType().Equals(typeof(double)))
                                            stack.Push((double)result);
                                        else
                                            stack.Push(result);
                                    }
                                    else
                                        throw new InvalidCastException();
                                    break;
                                }
                            case OpCos:
                                {
                                    object val_1 = stack.Pop();

                                    double value = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    double radians = value;
                                    radians = radians * (Math.PI / 180);

                                    double result = Math.Cos(radians);

                                    if (double.IsInfinity(result) || double.IsNaN(result))
                                    {
                                        throw new PostScriptUndefinedResultException(string.Format("Undefined result '{0}'", result));
                                    }

                                    stack.Push(result);
                                    break;
                                }
                            case OpAnd:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    // The type of the top operand picks the mode: a bool means
                                    // logical and, and the second operand must then be a bool too;
                                    // otherwise both must be longs and are combined bitwise, so 12
                                    // 10 and gives 8.
                                    if (val_1.GetType().Equals(typeof(bool)))
                                    {
                                        bool b1 = (bool)val_1;
                                        bool b2 = (bool)val_2;
                                        bool result = b1 && b2;
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        long l1 = (long)val_1;
                                        long l2 = (long)val_2;
                                        long result = l1 & l2;
                                        stack.Push(result);
                                    }

                                    break;
                                }
                            case OpFalse:
                                {
                                    // Pushes a boxed bool, the same kind of value that the logical
                                    // operators and if/ifelse pop.
                                    stack.Push(false);
                                    break;
                                }
                            case OpLe:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    // Comparisons widen both numbers to double and push a bool;
                                    // bool operands fail the long unboxing, so they raise a cast
                                    // error instead of being compared.
                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left <= right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpNot:
                                {
                                    object val_1 = stack.Pop();

                                    // A bool is negated logically; any other value must be a long
                                    // and is complemented bitwise, so 5 not gives -6.
                                    if (val_1.GetType().Equals(typeof(bool)))
                                    {
                                        bool val_11 = (bool)val_1;
                                        bool result = !val_11;
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        long val_11 = (long)val_1;
                                        long result = ~val_11;
                                        stack.Push(result);
                                    }


                                    break;
                                }
                            case OpTrue:
                                {
                                    stack.Push(true);
                                    break;
                                }
                            case OpBitshift:
                                {
                                    // Both operands must be longs: the top is the shift count and
                                    // the one below it the value to shift.
                                    long val_1 = (long)stack.Pop();
                                    long val_2 = (long)stack.Pop();

                                    long result;

                                    // A positive count shifts left, and zero or a negative count
                                    // shifts right by its magnitude, arithmetically for a long, so
                                    // 1 3 bitshift gives 8 and -8 -1 bitshift gives -4; C# uses
                                    // only the low six bits of a long shift count.
                                    if (val_1 > 0)
                                        result = val_2 << (int)val_1;
                                    else
                                        result = val_2 >> (int)-val_1;

                                    stack.Push(result);
                                    break;
                                }
                            case OpGe:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left >= right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpLt:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left < right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpOr:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    // Same mode choice as and: with bools it is logical or, and
                                    // with longs it is bitwise, so 12 10 or gives 14.
                                    if (val_1.GetType().Equals(typeof(bool)))
                                    {
                                        bool b1 = (bool)val_1;
                                        bool b2 = (bool)val_2;
                                        bool result = b1 || b2;
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        long l1 = (long)val_1;
                                        long l2 = (long)val_2;
                                        long result = l1 | l2;
                                        stack.Push(result);
                                    }

                                    break;
                                }
                            case OpXor:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    if (val_1.GetType().Equals(typeof(bool)))
                                    {
                                        bool b1 = (bool)val_1;
                                        bool b2 = (bool)val_2;
                                        // Two bools are combined as not-equal, which is logical
                                        // xor; with longs the operation is bitwise, so 12 10 xor
                                        // gives 6.
                                        bool result = !(b1 == b2);
                                        stack.Push(result);
                                    }
                                    else
                                    {
                                        long l1 = (long)val_1;
                                        long l2 = (long)val_2;
                                        long result = l1 ^ l2;
                                        stack.Push(result);
                                    }

                                    break;
                                }
                            case OpEq:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    // Both sides become doubles, so 2 2.0 eq is true; true true eq
                                    // fails the long unboxing and is a cast error rather than
                                    // true.
                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left == right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpGt:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left > right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpNe:
                                {
                                    object val_1 = stack.Pop();
                                    object val_2 = stack.Pop();

                                    double left = val_2.GetType().Equals(typeof(double)) ? (double)val_2 : (long)val_2;
                                    double right = val_1.GetType().Equals(typeof(double)) ? (double)val_1 : (long)val_1;

                                    bool result = left != right;

                                    stack.Push(result);
                                    break;
                                }
                            case OpIf:
                                {
                                    // if and ifelse are consumed by ExecuteBlocks right after a
                                    // run of blocks, so meeting one here means no block came just
                                    // before it.
                                    throw new PostScriptSyntaxException("Unexpected 'if'");
                                }
                            case OpIfElse:
                                {
                                    throw new PostScriptSyntaxException("Unexpected 'ifelse'");
                                }
                            case OpCopy:
                                {
                                    // The count must be a long token, since a double fails the
                                    // unboxing; 0 copy leaves the stack unchanged.
                                    int count = (int)(long)stack.Pop();
                                    if (count < 0)
                                        throw new PostScriptRangeException("First argument of 'copy' should be non-negative");
                                    if (count > stack.Count)
                                        throw new PostScriptRangeException("First argument of 'copy' should be less of equal than stack depth");
                                    var oper1 = stack.ToArray();

                                    // ToArray lists the top first, so walking from count-1 down to
                                    // 0 pushes the deepest copied item first and keeps their
                                    // order: with a b c on the stack and c on top, 2 copy pushes b
                                    // then c, giving a b c b c.
                                    for (int j = count - 1; j >= 0; j--)
                                    {
                                        stack.Push(oper1[j]);
                                    }
                                    break;
                                }
                            case OpExch:
                                {
                                    // The former top is pushed first, so the former second item
                                    // ends on top; with fewer than two items Pop throws
                                    // InvalidOperationException, which is reported as stack
                                    // underflow.
                                    object top = stack.Pop();
                                    object second = stack.Pop();
                                    stack.Push(top);
                                    stack.Push(second);
                                    break;
                                }
                            case OpPop:
                                {
                                    stack.Pop();
                                    break;
                                }
                            case OpDup:
                                {
                                    // Popping and pushing back twice duplicates the top item; an
                                    // empty stack underflows on the Pop.
                                    object item = stack.Pop();
                                    stack.Push(item);
                                    stack.Push(item);
                                    break;
                                }
                            case OpIndex:
                                {
                                    // Depth counts from the top once the depth operand itself has
                                    // been popped, so 0 index copies the top like dup.
                                    int depth = (int)(long)stack.Pop();
                                    if (depth < 0)
                                        throw new PostScriptRangeException("First argument of 'index' should be non-negative");
                                    if (depth >= stack.Count)
                                        throw new PostScriptRangeException("First argument of 'index' should be less than stack depth");
                                    var items = stack.ToArray();
                                    // items[0] is the top because ToArray lists top first: with a
                                    // b c and c on top, 2 index pushes a, giving a b c a.
                                    stack.Push(items[depth]);
                                    break;
                                }
                            case OpRoll:
                                {
                                    // The shift is on top and the count below it: n j roll rotates
                                    // the top n items by j, with positive j moving items toward
                                    // the top.
                                    int shift = (int)(long)stack.Pop();
                                    int count = (int)(long)stack.Pop();
                                    if (count < 0)
                                        throw new PostScriptRangeException("First argument of 'roll' should be non-negative");
                                    if (count > stack.Count)
                                        throw new PostScriptRangeException("First argument of 'roll' should be less of equal than stack depth");
                                    var items = stack.ToArray();
                                    for (int j = 0; j < count; j++)
                                        stack.Pop();
                                    for (int j = count - 1; j >= 0; j--)
                                        stack.Push(items[(count + j + shift % count) % count]);
                                    break;
                                }
                            default:
                                // Any word without a case, such as repeat or def, ends evaluation
                                // with a syntax error naming the token.
                                throw new PostScriptSyntaxException(string.Format("Invalid token '{0}'", token));
                        }
                    }
                    catch (InvalidCastException)
                    {
                        // The reported position is i, the index in the whole token list, not a
                        // character offset in the source text.
                        throw new PostScriptCastException(string.Format("{0}\n at token '{1}' at position {2}", "Invalid cast", token, i));
                    }
                    catch (OverflowException)
                    {
                        // An OverflowException from an operation such as Math.Abs on long.MinValue
                        // becomes a range error.
                        throw new PostScriptRangeException(string.Format("{0}\n at token '{1}' at position {2}", "Mathematical overflow", token, i));
                    }
                    catch (DivideByZeroException)
                    {
                        // Only the integer operators mod and idiv raise this here; double division
                        // is handled earlier by its infinity and NaN check.
                        throw new PostScriptRangeException(string.Format("{0}\n at token '{1}' at position {2}", "Division by Zero", token, i));
                    }
                    catch (InvalidOperationException)
                    {
                        // Stack.Pop on an empty stack throws InvalidOperationException, so any
                        // operator that finds too few operands ends here.
                        throw new PostScriptStackUnderflowException(string.Format("{0}\n at token '{1}' at position {2}", "Stack underflow", token, i));
                    }
                    catch (PostScriptTypeMismatchException error)
                    {
                        // The error is rebuilt as its own runtime type through a public
                        // constructor taking one string, so derived types are kept while the
                        // message gains the token and position. An error of this kind raised
                        // inside a nested block passes through this handler at each enclosing
                        // level and gains one location line every time.
                        throw (Exception)error.GetType().GetConstructor(new Type[] { typeof(string) })
                            .Invoke(new object[] { (string.Format("{0}\n at token '{1}' at position {2}", error.Message, token, i)) });
                    }
                }
            }
        }
        /// <summary>
        /// Called by Execute when it meets '{' at position; end is the closing brace of the
        /// enclosing block and bounds every search. It collects the run of consecutive blocks, runs
        /// them according to a following if or ifelse or else unconditionally, and returns the last
        /// token index it consumed.
        /// </summary>
        private static int ExecuteBlocks(ArrayList tokens, int position, int end, Stack stack)
        {
            // Эта функция обрабатывает if и ifelse.

            ArrayList blockBounds = new System.Collections.ArrayList();
            // Each pass matches one block and moves position just past it, so consecutive blocks
            // such as '{ 2 } { 3 }' are all gathered before the word after them is examined.
            while (((string)tokens[position]) == OpenBrace)
            {
                int result = 1;
                bool unmatched = true;
                int index;
                // result counts open braces: it starts at 1 for the block's own '{', each nested
                // '{' raises it, and the '}' that brings it to 0 is the match, leaving index on
                // that brace.
                for (index = position + 1; index < end; index++)
                {
                    string item = tokens[index] as string;
                    switch (item)
                    {
                        case "{":
                            result++;
                            break;
                        case "}":
                            if (--result == 0)
                                unmatched = false;
                            break;
                    }
                    if (!unmatched)
                        break;
                }
                // The search stops before end, the enclosing block's own '}', so a block still
                // open up to there is reported as unmatched.
                if (unmatched)
                    throw new PostScriptSyntaxException("Unmatched '{'");
                // Bounds are stored flat as start and end pairs, so pair k sits at 2k and 2k+1 and
                // Count/2 is the number of blocks; for '{ true { 2 } { 3 } ifelse }', indexed 0 to
                // 9, the run found at 2 gives 2, 4, 5, 7 and leaves position at 8, the ifelse.
                blockBounds.Add(position);
                blockBounds.Add(index);
                position = index + 1;
            }

            switch (tokens[position] as string)
            {
                case OpIf:
                    {
                        int index = 0;
                        // All blocks but the last run first, unconditionally and in order, so they
                        // can compute the condition; with a single block nothing runs here.
                        while (index < blockBounds.Count / 2 - 1)
                        {
                            Execute(tokens, (int)blockBounds[index * 2], (int)blockBounds[index * 2 + 1], stack);
                            index++;
                        }

                        // The condition must be a bool left by earlier code or blocks; any other
                        // value fails the unboxing and becomes a cast error in Execute, and an
                        // empty stack becomes stack underflow.
                        bool condition = (bool)stack.Pop();
                        if (condition)
                        {
                            Execute(tokens, (int)blockBounds[blockBounds.Count - 2], (int)blockBounds[blockBounds.Count - 1], stack);
                        }
                        // Returning the index of the if word lets the i++ in Execute's loop move
                        // past it.
                        return position;
                    }
                case OpIfElse:
                    {
                        // Fewer than four bounds means fewer than two blocks, which cannot supply
                        // both branches.
                        if (blockBounds.Count < 4)
                            throw new PostScriptSyntaxException("'ifelse' construct requires two execution blocks");
                        // Blocks before the final two run unconditionally; the second-to-last
                        // block is the true branch and the last one the false branch, so the
                        // worked example above pushes 2.
                        for (int index = 0; index < blockBounds.Count / 2 - 2; index++)
                        {
                            Execute(tokens, (int)blockBounds[index * 2], (int)blockBounds[index * 2 + 1], stack);
                        }
                        bool condition = (bool)stack.Pop();
                        if (condition)
                        {
                            Execute(tokens, (int)blockBounds[blockBounds.Count - 4], (int)blockBounds[blockBounds.Count - 3], stack);
                        }
                        else
                        {
                            Execute(tokens, (int)blockBounds[blockBounds.Count - 2], (int)blockBounds[blockBounds.Count - 1], stack);
                        }

                        return position;
                    }
            }
            // Если за блоками не следует if или ifelse, просто выполним блоки.
            for (int index = 0; index < blockBounds.Count / 2; index++)
            {
                Execute(tokens, (int)blockBounds[index * 2], (int)blockBounds[index * 2 + 1], stack);
            }
            // With no if or ifelse after them, the blocks simply run in order, and position-1, the
            // last block's '}', is returned so that Execute's loop handles the word at position
            // next.
            return position - 1;
        }
    }
}
