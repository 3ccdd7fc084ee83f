/*
 * Evaluates shape formulas and parses shape attribute text. FormulaOperation combines up to three
 * ILengthValue operands by a numeric operation code, recursing through GetLength, while
 * GuideReference resolves adjust slots ("#n"), guide slots ("@n") and named values against the
 * FormulaShape passed in as the context. GuideReference's static parse methods turn TextSlice text
 * into these operands, and AdjustValueParser and InsetRectangle build on them. The other classes
 * are attribute handlers exposed through a static Parser delegate: the keyword classes map fixed
 * words to Token codes through CssValueParser.TryApplyKeyword, and MatrixTransformParser,
 * BlurOptionsParser, AdjustValueParser and InsetRectangle add an IXmlValue to node.Attributes
 * under source.CurrentAttributeTag. A handler that cannot accept the text passes it to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Shapes
{
    using System;
    using System.Collections;

    using Dalronia.Collections;
    using Dalronia.Core;

    /// <summary>
    /// One node of an expression tree. Operands can themselves be FormulaOperation or
    /// GuideReference instances, so one GetLength call may walk a whole tree of formulas and shape
    /// lookups.
    /// </summary>
    internal class FormulaOperation : ILengthValue, IXmlValue
    {
        /// <summary>
        /// Each case of GetLength reads only the operands it needs. Codes 2, 6 and 16 read only
        /// first, and codes 5, 7, 8, 11, 12, 13 and 19 never touch third.
        /// </summary>
        private readonly ILengthValue first;
        private readonly ILengthValue second;
        private readonly ILengthValue third;
        /// <summary>
        /// Operation code picked in GetLength; codes outside 2 to 19 evaluate to NaN.
        /// </summary>
        private readonly int type;

        /// <summary>
        /// Radians per 1/65536 of a degree. For example, 90 * 65536 = 5898240 units times angleUnit
        /// gives π/2.
        /// </summary>
        private readonly double angleUnit = Math.PI / 180 / Math.Pow(2, 16);

        public FormulaOperation(ILengthValue first, ILengthValue second, ILengthValue third, int type)
        {
            this.first = first;
            this.second = second;
            this.third = third;
            this.type = type;
        }

        /// <summary>
        /// Each operand is evaluated in the requested unit and then combined. Most codes round with
        /// Math.Floor(x + 0.5), which sends halves upward, so 7.5 gives 8 and -2.5 gives -2. Codes
        /// 3, 2, 6, 7, 8, 9 and 17 return unrounded values.
        /// </summary>
        public double GetLength(LengthUnit unit, ILengthContext context)
        {
            switch (this.type)
            {
                // Unrounded first + second - third, e.g. 10 + 5 - 3 = 12.
                case 3:
                    return first.GetLength(unit, context) + second.GetLength(unit, context) - third.GetLength(unit, context);
                // first * second / third, rounded: 10 * 3 / 4 = 7.5 gives 8. A zero third follows
                // double division and gives an infinity or NaN instead of throwing.
                case 4:
                    return Math.Floor(first.GetLength(unit, context) * second.GetLength(unit, context) / third.GetLength(unit, context) + 0.5);
                case 2:
                    return first.GetLength(unit, context);
                // The mean goes through Round rather than Math.Floor, so (3 + 4) / 2 = 3.5 gives
                // 4, but a negative mean such as -1.7 gives -1, where Floor(x + 0.5) would give
                // -2.
                case 5:
                    return Round((first.GetLength(unit, context) + second.GetLength(unit, context)) / 2);
                case 6:
                    return Math.Abs(first.GetLength(unit, context));
                case 7:
                    return Math.Min(first.GetLength(unit, context), second.GetLength(unit, context));
                case 8:
                    return Math.Max(first.GetLength(unit, context), second.GetLength(unit, context));
                // Only the chosen branch is evaluated. A zero or NaN condition picks third,
                // because NaN > 0 is false. Flag references such as "hasfill" evaluate to 1 or 0,
                // so they work as this condition.
                case 9:
                    if (first.GetLength(unit, context) > 0)
                        return second.GetLength(unit, context);
                    else
                        return third.GetLength(unit, context);
                // Rounded length of the vector (first, second, third): 3, 4, 0 gives 5.
                case 10:
                    return Math.Floor(Math.Sqrt(Math.Pow(first.GetLength(unit, context), 2) + Math.Pow(second.GetLength(unit, context), 2) + Math.Pow(third.GetLength(unit, context), 2)) + 0.5);
                // Angle of the vector with x = first and y = second, in 1/65536-degree units and
                // rounded. For example, first 0 and second 1 gives π/2 / angleUnit = 5898240.
                case 11:
                    return Math.Floor(Math.Atan2(second.GetLength(unit, context), first.GetLength(unit, context)) / angleUnit + 0.5);
                // The angle operand goes through ToRadians and ignores the requested unit. For
                // example, first 100 and second 30 * 65536 gives 100 * sin 30° = 50.
                case 12:
                    return Math.Floor(first.GetLength(unit, context) * Math.Sin(ToRadians(second, context)) + 0.5);
                // Same angle handling as the sine case: 100 with 60 * 65536 gives 50.
                case 13:
                    return Math.Floor(first.GetLength(unit, context) * Math.Cos(ToRadians(second, context)) + 0.5);
                // Scales first by second / hypot(second, third) without a separate angle operand:
                // 10, 3, 4 gives 10 * 0.6 = 6.
                case 14:
                    return Math.Floor(first.GetLength(unit, context) * Math.Cos(Math.Atan2(third.GetLength(unit, context), second.GetLength(unit, context))) + 0.5);
                // Scales first by third / hypot(second, third): 10, 3, 4 gives 10 * 0.8 = 8.
                case 15:
                    return Math.Floor(first.GetLength(unit, context) * Math.Sin(Math.Atan2(third.GetLength(unit, context), second.GetLength(unit, context))) + 0.5);
                case 16:
                    // Square root rounded by Round, e.g. 10 gives 3.162, which becomes 3.
                    return Round(Math.Sqrt(first.GetLength(unit, context)));
                case 17:
                    // Second times 65536 is added to first and third times 65536 is subtracted.
                    return first.GetLength(unit, context) + second.GetLength(unit, context) * 65536 - third.GetLength(unit, context) * 65536;
                case 18:
                    // third * sqrt(1 - (first / second)²), rounded: 3, 5, 10 gives 10 * 0.8 = 8.
                    // When |first| exceeds |second| the root is NaN.
                    return Math.Floor(third.GetLength(unit, context) * Math.Sqrt(1 - Math.Pow(first.GetLength(unit, context) / second.GetLength(unit, context), 2)) + 0.5);
                case 19:
                    // Tangent with the same angle handling: 100 with 45 * 65536 gives 100.
                    return Math.Floor(first.GetLength(unit, context) * Math.Tan(ToRadians(second, context)) + 0.5);
                default:
                    return Double.NaN;
            }
        }

        /// <summary>
        /// The angle operand is always read with LengthUnit.None, so its raw 1/65536-degree count
        /// is not scaled into the caller's unit before it is turned into radians.
        /// </summary>
        private double ToRadians(ILengthValue value, ILengthContext context)
        {
            return value.GetLength(LengthUnit.None, context) * angleUnit;
        }

        /// <summary>
        /// Always reports LengthUnit.None and evaluates the whole tree in that unit.
        /// </summary>
        public double TryGetLength(out LengthUnit unit, ILengthContext context)
        {
            unit = LengthUnit.None;
            return GetLength(unit, context);
        }

        /// <summary>
        /// Adds 0.5 and then truncates toward zero through the int cast. A non-negative value
        /// rounds halves up (2.5 gives 3), while a negative one moves toward zero (-1.7 gives -1).
        /// </summary>
        private static double Round(double d)
        {
            return (int)(d + 0.5);
        }

        /// <summary>
        /// Fixed at -1 for every formula node; GuideReference reports the same code, and the parser
        /// value classes below report -7.
        /// </summary>
        public int Type
        {
            get
            {
                return -1;
            }
        }

    }

    /// <summary>
    /// Leaf operand that reads a value from the FormulaShape given as the context. kind selects the
    /// property. index is the slot number for adjust and guide references, and the component (0 for
    /// X, 1 for Y) for the point kinds 18 to 20. Instances are made only by the parse methods in
    /// this class.
    /// </summary>
    internal class GuideReference : ILengthValue, IXmlValue
    {
        private readonly int kind;
        private readonly int index;
        /// <summary>
        /// Names accepted by ParseGuideValue, each mapped to its kind code and matched with a
        /// case-insensitive comparer. Both "hasstroke" and "linedrawn" map to 8.
        /// </summary>
        private static readonly NameTable hash;
        /// <summary>
        /// Point names accepted by ParsePointComponent.
        /// </summary>
        private static readonly NameTable hash1;

        /// <summary>
        /// Kind codes. They are also stored as NumericId in the name tables, which is how
        /// ParseNamedReference turns a looked-up name into a kind.
        /// </summary>
        public const int Adjust = 1;
        public const int EmuHeight = 2;
        public const int EmuHeight2 = 3;
        public const int EmuWidth = 4;
        public const int EmuWidth2 = 5;
        public const int Reference = 6;
        public const int HasFill = 7;
        public const int HasStroke = 8;
        public const int Height = 9;
        public const int PixelHeight = 10;
        public const int PixelLineWidth = 11;
        public const int PixelWidth = 12;
        public const int Width = 13;
        public const int XCenter = 14;
        public const int XLimo = 15;
        public const int YCenter = 16;
        public const int YLimo = 17;
        public const int TopCenter = 18;
        public const int Center = 19;
        public const int BottomRight = 20;

        static GuideReference()
        {
            hash = new NameTable(Center, NameTable.IgnoreCaseComparer);
            hash.Add("width", Width);
            hash.Add("height", Height);
            hash.Add("xcenter", 14);
            hash.Add("ycenter", 0x10);
            hash.Add("xlimo", 15);
            hash.Add("ylimo", 0x11);
            hash.Add("hasstroke", 8);
            hash.Add("linedrawn", 8);
            hash.Add("hasfill", 7);
            hash.Add("pixellinewidth", 11);
            hash.Add("pixelwidth", 12);
            hash.Add("pixelheight", 10);
            hash.Add("emuwidth", 4);
            hash.Add("emuheight", 2);
            hash.Add("emuwidth2", 5);
            hash.Add("emuheight2", 3);
            hash.AddOnLookup = false;

            hash1 = new NameTable(3, NameTable.IgnoreCaseComparer);
            // A parsed "topleft" therefore resolves to kind 18, which GetLength reads as the
            // shape's left or top edge, depending on index.
            hash1.Add("topleft", TopCenter);
            hash1.Add("center", Center);
            hash1.Add("bottomright", BottomRight);
            hash1.AddOnLookup = false;
        }

        private GuideReference(int kind, int index)
        {
            this.kind = kind;
            this.index = index;
        }

        /// <summary>
        /// The context must be a FormulaShape, or an exception is thrown. Values are read from the
        /// shape on every call, so results follow the shape's current state.
        /// </summary>
        public double GetLength(LengthUnit unit, ILengthContext context)
        {
            FormulaShape shape = context as FormulaShape;
            if (shape == null)
                throw new Exception("� ��� ���");

            switch (kind)
            {
                case 1:
                    // The adjust entry is cast to UnitLength, so an entry of any other type throws
                    // an InvalidCastException.
                    return ((UnitLength)shape.Adjust[index]).GetLength(unit, context);
                case 6:
                    // An empty guide slot gives NaN, which then spreads through any
                    // FormulaOperation arithmetic that uses it.
                    if (shape[index] == null)
                        return Double.NaN;
                    return shape[index].GetLength(unit, context);
                case Width:
                    return shape.Extent.X.GetLength(unit, context);
                case Height:
                    return shape.Extent.Y.GetLength(unit, context);
                case 14:
                    // Horizontal middle of the shape: left 100 and width 50 give 125.
                    return shape.LeftValue.GetLength(unit, context) + (shape.Extent.X.GetLength(unit, context) / 2);
                case 16:
                    return shape.TopValue.GetLength(unit, context) + (shape.Extent.Y.GetLength(unit, context) / 2);
                case 15:
                    return shape.HandleX.GetLength(unit, context);
                case 17:
                    return shape.HandleY.GetLength(unit, context);
                case 8:
                    // Flags become 1 or 0 so that they can serve as the condition of formula code
                    // 9.
                    return (shape.Filled ? 1 : 0);
                case 7:
                    return (shape.Stroked ? 1 : 0);
                case 11:
                    // A radius with unit code 0 is scaled by the same factor used for baseWidth
                    // and baseHeight below; a radius with a unit is converted through GetLength.
                    if ((int)shape.CornerRadius.Unit == 0)
                        return shape.CornerRadius.Value * 1.3435442697836895;
                    else
                        return shape.CornerRadius.GetLength(unit, context);
                case 12:
                    // baseWidth and baseHeight are scaled by a fixed factor and ignore the
                    // requested unit.
                    return shape.baseWidth * 1.3435442697836895;
                case 10:
                    return shape.baseHeight * 1.3435442697836895;
                case 4:
                    return shape.Extent.X.GetLength(unit, context) * 0d;
                case 2:
                    return shape.Extent.Y.GetLength(unit, context) * 0d;
                case 5:
                    return shape.Extent.X.GetLength(unit, context) * 0d / 2;
                case 3:
                    return shape.Extent.Y.GetLength(unit, context) * 0d / 2;
                // Point kinds return X for index 0 and Y for index 1. Any other index breaks out
                // and ends at NaN.
                case TopCenter:
                    if (index == 0)
                        return shape.LeftValue.GetLength(unit, context);
                    else if (index == 1)
                        return shape.TopValue.GetLength(unit, context);
                    break;
                case 20:
                    if (index == 0)
                        return shape.LeftValue.GetLength(unit, context) + shape.Extent.X.GetLength(unit, context);
                    else if (index == 1)
                        return shape.TopValue.GetLength(unit, context) + shape.Extent.Y.GetLength(unit, context);
                    break;
                case 19:
                    // Example: left 0, top 0 and extent 200 by 100 give 100 for index 0 and 50 for
                    // index 1.
                    if (index == 0)
                        return shape.LeftValue.GetLength(unit, context) + (shape.Extent.X.GetLength(unit, context) / 2);
                    else if (index == 1)
                        return shape.TopValue.GetLength(unit, context) + (shape.Extent.Y.GetLength(unit, context) / 2);
                    break;
            }

            // Reached for unlisted kinds and for point kinds whose index is not 0 or 1.
            return Double.NaN;
        }

        /// <summary>
        /// Like FormulaOperation, it always reports LengthUnit.None and evaluates in that unit.
        /// </summary>
        public double TryGetLength(out LengthUnit unit, ILengthContext context)
        {
            unit = LengthUnit.None;
            return GetLength(unit, context);
        }

        public int Type
        {
            get
            {
                return -1;
            }
        }

        public override string ToString()
        {
            switch (kind)
            {
                case 1:
                    return "#" + index;
                case 6:
                    return "@" + index;
                case Width:
                    return "width";
                case 9:
                    return "height";
                case 14:
                    return "xcenter";
                case 16:
                    return "ycenter";
                case 15:
                    return "xlimo";
                case 17:
                    return "ylimo";
                case 8:
                    return "hasstroke";
                case 7:
                    return "hasfill";
                case 11:
                    return "pixellinewidth";
                case 12:
                    return "pixelwidth";
                case 10:
                    return "pixelheight";
                case 4:
                    return "emuwidth";
                case 2:
                    return "emuheight";
                case 5:
                    return "emuwidth2";
                case 3:
                    return "emuheight2";
                case TopCenter:
                    return "topcenter";
                case 20:
                    return "bottomright";
                case 19:
                    return "center";
                default:
                    return base.ToString();
            }
        }

        /// <summary>
        /// Reads '#' followed by an integer, so "#2" becomes kind 1 with index 2. If no integer
        /// follows, it steps back over the '#' and returns null, so the caller can try the next
        /// form.
        /// </summary>
        private static ILengthValue ParseAdjustReference(TextSlice text, ref int position)
        {
            if (text[position] == '#')
            {
                position++;
                int number;
                if (text.TryReadInt(ref position, out number))
                {
                    return new GuideReference(1, number);
                }
                position--;
            }

            return null;
        }

        private static ILengthValue ParseGuideIndex(TextSlice text, ref int position)
        {
            if (text[position] == '@')
            {
                position++;
                int number;
                if (text.TryReadInt(ref position, out number))
                {
                    return new GuideReference(6, number);
                }
                position--;
            }

            return null;
        }

        /// <summary>
        /// Reads an identifier and looks it up in the given table. The name is accepted only when
        /// its tag carries a numeric id, and that id becomes the kind. index is 0 for guide values
        /// and the component number for point parts.
        /// </summary>
        private static ILengthValue ParseNamedReference(TextSlice text, ref int position, NameTable names, int index)
        {
            System.Text.StringBuilder identifier = CssValueParser.ReadIdentifier(text, ref position);
            if (identifier != null)
            {
                Tag tag = names.GetName(identifier, 0, identifier.Length);
                if (tag != null && tag.HasNumericId)
                {
                    return new GuideReference(tag.NumericId, index);
                }
            }
            return null;
        }

        internal static ILengthValue ParseGuideValue(TextSlice text, ref int position)
        {
            text.SkipWhitespace(ref position);
            double number;
            if (text.TryReadDouble(ref position, out number))
            {
                return new NumberLength(number);
            }

            ILengthValue result;

            if ((result = ParseAdjustReference(text, ref position)) != null)
            {
                return result;
            }

            if ((result = ParseGuideIndex(text, ref position)) != null)
            {
                return result;
            }

            if ((result = ParseNamedReference(text, ref position, hash, 0)) != null)
            {
                return result;
            }

            return null;
        }

        internal static ILengthValue ParseGuideOperand(TextSlice text, ref int position)
        {
            text.SkipWhitespace(ref position);
            double number;
            if (text.TryReadDouble(ref position, out number))
            {
                return new NumberLength(number);
            }

            ILengthValue result;

            if ((result = ParseGuideIndex(text, ref position)) != null)
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Like ParseGuideValue, but names come from hash1 and carry the component index, so
        /// "center" read as the second component becomes the Y part.
        /// </summary>
        private static ILengthValue ParsePointComponent(TextSlice text, ref int position, int index)
        {
            text.SkipWhitespace(ref position);
            double number;
            if (text.TryReadDouble(ref position, out number))
            {
                return new NumberLength(number);
            }

            ILengthValue result;

            if ((result = ParseAdjustReference(text, ref position)) != null)
            {	
                return result;
            }

            if ((result = ParseGuideIndex(text, ref position)) != null)
            {
                return result;
            }

            if ((result = ParseNamedReference(text, ref position, hash1, index)) != null)
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Parses "x,y" into a CoordinatePair. When there is no second part and the first is a
        /// GuideReference, the second becomes the same kind with index 1. So a lone "center" gives
        /// the centre's X and Y, and a lone "#3" is paired with adjust slot 1. A lone number has no
        /// such partner and fails.
        /// </summary>
        internal static CoordinatePair ParseGuideReferencePair(TextSlice text, ref int position)
        {
            int start = position;
            ILengthValue first;
            ILengthValue second = null;
            if ((first = ParsePointComponent(text, ref position, 0)) != null)
            {
                if (text.SkipOptionalChar(',', ref position))
                    second = ParsePointComponent(text, ref position, 1);

                if (second == null)
                {
                    GuideReference reference;
                    if ((reference = first as GuideReference) != null)
                    {
                        second = new GuideReference(reference.kind, 1);
                    }
                }

                if (second != null)
                    return new CoordinatePair(first, second);
            }
            // On failure the position goes back to where it started, so nothing counts as
            // consumed.
            position = start;
            return null;
        }
    }

    /// <summary>
    /// Keyword attribute handler. Parser and the keyword table are both set in the static
    /// constructor, so both are ready before the first parse. The codes start at 2, as in every
    /// keyword parser below.
    /// </summary>
    internal class LineJoinParser
    {
        public const int Round = 2;
        public const int Bevel = 3;
        public const int Miter = 4;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static LineJoinParser()
        {
            Parser = Parse;
            keywords = new Hashtable(3);
            keywords[(TextSlice)"round"] = new Token(Round, "round");
            keywords[(TextSlice)"bevel"] = new Token(Bevel, "bevel");
            keywords[(TextSlice)"miter"] = new Token(Miter, "miter");
        }

        /// <summary>
        /// TryApplyKeyword returns false when the text is not one of the table's keywords; the
        /// value is then handed to ValidateAttribute.
        /// </summary>
        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Keyword handler for the four direction words, with codes 2 to 5 and the same fallback as the
    /// other keyword parsers.
    /// </summary>
    internal class TextDirectionParser
    {
        public const int Horizontal = 2;
        public const int Vertical = 3;
        public const int VerticalIdeographic = 4;
        public const int HorizontalIdeographic = 5;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static TextDirectionParser()
        {
            Parser = Parse;
            keywords = new Hashtable(4);
            keywords[(TextSlice)"horizontal"] = new Token(Horizontal, "horizontal");
            keywords[(TextSlice)"vertical"] = new Token(Vertical, "vertical");
            keywords[(TextSlice)"vertical-ideographic"] = new Token(VerticalIdeographic, "vertical-ideographic");
            keywords[(TextSlice)"horizontal-ideographic"] = new Token(HorizontalIdeographic, "horizontal-ideographic");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Holds an affine matrix built from six numbers, in the order passed to the AffineMatrix
    /// constructor. The list constructor expects UnitLength entries and leaves matrix null for any
    /// count other than six. ToString reads matrix.Elements, so it needs a non-null matrix.
    /// </summary>
    internal class MatrixTransformParser : IXmlValue
    {
        private readonly Dalronia.Drawing.AffineMatrix matrix;

        public MatrixTransformParser(IList values)
        {
            if (values.Count == 6)
                matrix = new Dalronia.Drawing.AffineMatrix(((UnitLength)values[0]).Value, ((UnitLength)values[1]).Value, ((UnitLength)values[2]).Value, ((UnitLength)values[3]).Value, ((UnitLength)values[4]).Value, ((UnitLength)values[5]).Value);
            else
                matrix = null;
        }

        private MatrixTransformParser(NumberLength[] values)
        {
            matrix = new Dalronia.Drawing.AffineMatrix(values[0].Value, values[1].Value, values[2].Value, values[3].Value, values[4].Value, values[5].Value);
        }

        public Dalronia.Drawing.AffineMatrix Transform
        {
            get
            {
                return matrix;
            }
        }

        /// <summary>
        /// Reads up to six comma-separated numbers. A number followed directly by 'f' is divided by
        /// 360000. An empty slot between commas, and any slot missing at the end, takes the
        /// identity default: 1 for slots 0 and 3 and 0 for the others. For example, "2" gives
        /// 2,0,0,1,0,0 and "2,,3" gives 2,0,3,1,0,0.
        /// </summary>
        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            NumberLength[] values = new NumberLength[6];
            int count = 0, position = 0;
            double value;
            TextSlice text = source.AttributeValue.Trim();
            while (count < 6)
            {
                if (text.TryReadDouble(ref position, out value))
                {
                    if (text[position] == 'f')
                    {
                        position++;
                        values[count++] = new NumberLength(value / 360000);
                    }
                    else
                    {
                        values[count++] = new NumberLength(value);
                    }
                }
                else if (text[position] == ',')
                {
                    // This branch does not move past the comma; the SkipOptionalChar call after it
                    // consumes the comma.
                    if (count == 0 || count == 3)
                        values[count++] = new NumberLength(1);
                    else
                        values[count++] = new NumberLength(0);
                }
                else
                    break;
                text.SkipOptionalChar(',', ref position);
            }

            if (text.SkipWhitespace(ref position))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
            else
            {
                // Completes the identity defaults for slots that were never read.
                for (int i = count; i < 6; i++)
                {
                    values[i] = (i == 0 || i == 3) ? new NumberLength(1) : new NumberLength(0);
                }

                node.Attributes.Add(source.CurrentAttributeTag, new MatrixTransformParser(values));
            }
        }


        public static readonly XmlTreeParser.AttributeParseHandler Parser = Parse;

        /// <summary>
        /// Prints the matrix elements, separated by " , ", through Utils.AppendDoubleArray.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            Dalronia.Utils.AppendDoubleArray(matrix.Elements, builder, " , ", 4);
            return builder.ToString();
        }

        public int Type
        {
            get
            {
                return -7;
            }
        }
    }

    /// <summary>
    /// Two flags parsed from the blur options attribute. Both are public fields, fixed once
    /// constructed.
    /// </summary>
    internal class BlurOptionsParser : IXmlValue
    {
        public readonly bool linear;
        public readonly bool sigma;

        public BlurOptionsParser(bool linear, bool sigma)
        {
            this.linear = linear;
            this.sigma = sigma;
        }

        /// <summary>
        /// "any" sets both flags and "none" clears both. Otherwise the text is read as a run of
        /// identifiers in which "linear" and "sigma" may appear in any order and may repeat. Any
        /// other word rejects the whole value. Matching is case-sensitive because it switches on
        /// plain strings. Empty text skips the loop and stores (false, false).
        /// </summary>
        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            TextSlice text = source.AttributeValue.Trim();

            switch (text.ToString())
            {
                case "any":
                    node.Attributes.Add(source.CurrentAttributeTag, new BlurOptionsParser(true, true));
                    return;
                case "none":
                    node.Attributes.Add(source.CurrentAttributeTag, new BlurOptionsParser(false, false));
                    return;
            }

            int i = 0;
            bool sigma = false, linear = false;

            while (i < text.Length)
            {
                System.Text.StringBuilder identifier = CssValueParser.ReadIdentifier(text, ref i);
                if (identifier == null)
                    break;

                switch (identifier.ToString())
                {
                    case "linear":
                        linear = true;
                        break;
                    case "sigma":
                        sigma = true;
                        break;
                    default:
                        ElementInfo.ValidateAttribute(source, element, node);
                        return;
                }
            }

            // Text is stored only if the loop consumed all of it. If ReadIdentifier stopped early,
            // the value goes to ValidateAttribute.
            if (i >= text.Length)
            {
                node.Attributes.Add(source.CurrentAttributeTag, new BlurOptionsParser(linear, sigma));
            }
            else
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }

        public int Type
        {
            get
            {
                return -7;
            }
        }

        public static readonly XmlTreeParser.AttributeParseHandler Parser = Parse;
    }

    /// <summary>
    /// Stores the CoordinatePair read by GuideReference.ParseGuideReferencePair, or passes the
    /// value to ValidateAttribute when no pair can be read.
    /// </summary>
    internal class AdjustValueParser
    {
        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            int position = 0;
            CoordinatePair pair = GuideReference.ParseGuideReferencePair(source.AttributeValue, ref position);
            if (pair != null)
            {
                node.Attributes.Add(source.CurrentAttributeTag, pair);
            }
            else
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }

        public static readonly XmlTreeParser.AttributeParseHandler Parser = Parse;
    }

    internal class InsetRectangle : IXmlValue
    {
        public readonly ILengthValue Left;
        public readonly ILengthValue Top;
        public readonly ILengthValue Right;
        public readonly ILengthValue Bottom;

        public InsetRectangle(ILengthValue left, ILengthValue top, ILengthValue right, ILengthValue bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        /// <summary>
        /// All four edges must parse, or the position goes back to its start and null is returned,
        /// so a partial group consumes nothing.
        /// </summary>
        private static InsetRectangle Parse(TextSlice text, ref int position)
        {
            int startIndex = position;
            ILengthValue left = GuideReference.ParseGuideOperand(text, ref position);
            if (left != null)
            {
                text.ExpectChar(',', ref position);
                ILengthValue top = GuideReference.ParseGuideOperand(text, ref position);
                if (top != null)
                {
                    text.ExpectChar(',', ref position);
                    ILengthValue right = GuideReference.ParseGuideOperand(text, ref position);
                    if (right != null)
                    {
                        text.ExpectChar(',', ref position);
                        ILengthValue bottom = GuideReference.ParseGuideOperand(text, ref position);
                        if (bottom != null)
                        {
                            return new InsetRectangle(left, top, right, bottom);
                        }
                    }
                }
            }
            position = startIndex;
            return null;
        }

        /// <summary>
        /// Reads rectangles one after another. Because ',' works both inside a rectangle and as a
        /// separator between rectangles, "1,2,3,4,5,6,7,8" gives two rectangles. An incomplete
        /// trailing group ends the loop, and the rectangles read before it are still stored.
        /// </summary>
        private static void ParseList(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            int index = 0;
            InsetRectangle rect = Parse(source.AttributeValue, ref index);
            ArrayList arrList = new ArrayList();
            while (rect != null)
            {
                arrList.Add(rect);
                SkipSeparator(source.AttributeValue, ref index);
                rect = Parse(source.AttributeValue, ref index);
            }

            if (arrList.Count == 0)
            {
                ElementInfo.ValidateAttribute(source, element, node);
                return;
            }

            node.Attributes.Add(source.CurrentAttributeTag, new SemicolonList(arrList));
        }

        /// <summary>
        /// Consumes one ';' or ',' along with the whitespace around it. When neither character is
        /// present, only whitespace is skipped.
        /// </summary>
        private static void SkipSeparator(TextSlice text, ref int position)
        {
            text.SkipWhitespace(ref position);
            if (text[position] == ';' ||
                text[position] == ',')
            {
                position++;
                text.SkipWhitespace(ref position);
            }
        }

        public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(ParseList);

        /// <summary>
        /// Joins the four edges with commas and no spaces.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(Left.ToString());
            builder.Append(",");
            builder.Append(Top.ToString());
            builder.Append(",");
            builder.Append(Right.ToString());
            builder.Append(",");
            builder.Append(Bottom.ToString());
            return builder.ToString();
        }

        public int Type
        {
            get
            {
                return -7;
            }
        }
    }

    /// <summary>
    /// Keyword handler for shadow types, with codes 2 to 7.
    /// </summary>
    internal class ShadowTypeParser
    {
        public const int Single = 2;
        public const int Double = 3;
        public const int Emboss = 4;
        public const int Perspective = 5;
        public const int ShapeRelative = 6;
        public const int DrawingRelative = 7;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ShadowTypeParser()
        {
            Parser = Parse;
            keywords = new Hashtable(6);
            keywords[(TextSlice)"single"] = new Token(Single, "single");
            keywords[(TextSlice)"double"] = new Token(Double, "double");
            keywords[(TextSlice)"emboss"] = new Token(Emboss, "emboss");
            keywords[(TextSlice)"perspective"] = new Token(Perspective, "perspective");
            keywords[(TextSlice)"shaperelative"] = new Token(ShapeRelative, "shaperelative");
            keywords[(TextSlice)"drawingrelative"] = new Token(DrawingRelative, "drawingrelative");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Keyword handler for arrowhead shapes, with codes 2 to 9. Here "none" is an ordinary keyword
    /// with code 2.
    /// </summary>
    internal class ArrowheadTypeParser
    {
        public const int None = 2;
        public const int Block = 3;
        public const int Classic = 4;
        public const int Diamond = 5;
        public const int Oval = 6;
        public const int Open = 7;
        public const int Chevron = 8;
        public const int DoubleChevron = 9;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ArrowheadTypeParser()
        {
            Parser = Parse;
            keywords = new Hashtable(8);
            keywords[(TextSlice)"none"] = new Token(None, "none");
            keywords[(TextSlice)"block"] = new Token(Block, "block");
            keywords[(TextSlice)"classic"] = new Token(Classic, "classic");
            keywords[(TextSlice)"diamond"] = new Token(Diamond, "diamond");
            keywords[(TextSlice)"oval"] = new Token(Oval, "oval");
            keywords[(TextSlice)"open"] = new Token(Open, "open");
            keywords[(TextSlice)"chevron"] = new Token(Chevron, "chevron");
            keywords[(TextSlice)"doublechevron"] = new Token(DoubleChevron, "doublechevron");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Keyword handler for arrow length. Its "medium" shares code 3 with ArrowWidthParser, but each
    /// class keeps its own table.
    /// </summary>
    internal class ArrowLengthParser
    {
        public const int Short = 2;
        public const int Medium = 3;
        public const int Long = 4;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ArrowLengthParser()
        {
            Parser = Parse;
            keywords = new Hashtable(3);
            keywords[(TextSlice)"short"] = new Token(Short, "short");
            keywords[(TextSlice)"medium"] = new Token(Medium, "medium");
            keywords[(TextSlice)"long"] = new Token(Long, "long");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Keyword handler for arrow width, with codes 2 to 4.
    /// </summary>
    internal class ArrowWidthParser
    {
        public const int Narrow = 2;
        public const int Medium = 3;
        public const int Wide = 4;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ArrowWidthParser()
        {
            Parser = Parse;
            keywords = new Hashtable(3);
            keywords[(TextSlice)"narrow"] = new Token(Narrow, "narrow");
            keywords[(TextSlice)"medium"] = new Token(Medium, "medium");
            keywords[(TextSlice)"wide"] = new Token(Wide, "wide");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }

    }

    /// <summary>
    /// Keyword handler for compound line styles, with codes 2 to 6.
    /// </summary>
    internal class CompoundLineParser
    {
        public const int Single = 2;
        public const int ThinThin = 3;
        public const int ThinThick = 4;
        public const int ThickThin = 5;
        public const int ThickBetweenThin = 6;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static CompoundLineParser()
        {
            Parser = Parse;
            keywords = new Hashtable(5);
            keywords[(TextSlice)"single"] = new Token(Single, "single");
            keywords[(TextSlice)"thinthin"] = new Token(ThinThin, "thinthin");
            keywords[(TextSlice)"thinthick"] = new Token(ThinThick, "thinthick");
            keywords[(TextSlice)"thickthin"] = new Token(ThickThin, "thickthin");
            keywords[(TextSlice)"thickbetweenthin"] = new Token(ThickBetweenThin, "thickbetweenthin");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }

    /// <summary>
    /// Keyword handler for fill types, with codes 2 to 7. The "gradientRadial" key is stored with a
    /// capital R, as written.
    /// </summary>
    internal class FillTypeParser
    {
        public const int Solid = 2;
        public const int Gradient = 3;
        public const int GradientRadial = 4;
        public const int Tile = 5;
        public const int Pattern = 6;
        public const int Frame = 7;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static FillTypeParser()
        {
            Parser = Parse;
            keywords = new Hashtable(6);
            keywords[(TextSlice)"solid"] = new Token(Solid, "solid");
            keywords[(TextSlice)"gradient"] = new Token(Gradient, "gradient");
            keywords[(TextSlice)"gradientRadial"] = new Token(GradientRadial, "gradientRadial");
            keywords[(TextSlice)"tile"] = new Token(Tile, "tile");
            keywords[(TextSlice)"pattern"] = new Token(Pattern, "pattern");
            keywords[(TextSlice)"frame"] = new Token(Frame, "frame");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, element, node))
            {
                ElementInfo.ValidateAttribute(source, element, node);
            }
        }
    }
}
