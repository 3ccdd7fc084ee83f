/*
 * Turns attribute text into typed attribute values on an XML node, building on the CSS attribute
 * parser it derives from. The Parse and Try helpers each read the whole text. On success they
 * write one value into node.Attributes, keyed by this parser instance, so each parser object owns
 * one slot per node. When they return false they have written nothing themselves. The color and
 * unit-suffix overrides instead share a position cursor with the base class's readers, advancing
 * it past what they consume so reading can continue from there.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
using FormatTemplate = Dalronia.Xml.ParseContext;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;

namespace Dalronia.Components
{
    public class AttributeNode : CssValueParser
    {
        /// <summary>
        /// Both tags are handed unchanged to the base parser.
        /// </summary>
        internal AttributeNode(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag) { }

        /// <summary>
        /// Accepts only the characters 0 and 1, weighting each by 2 raised to its distance from the
        /// last character, so "101" gives 4 + 0 + 1 = 5. Any other character, including a sign or a
        /// space, returns false before anything is stored. Empty text stores 0 and returns true.
        /// </summary>
        protected bool ParseBinary(FormatTemplate text, IXmlNode node)
        {
            double Sum = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                switch (text[i])
                {
                    case '0':
                    case '1':
                        Sum += System.Math.Pow(2, text.Length - i - 1) * (text[i] - '0');
                        break;
                    default:
                        return false;
                }
            }
            // Stored with AttributeKind.None, the same kind ParseUnitSuffix returns when no unit
            // matches.
            node.Attributes[this] = new LengthValue(Sum, AttributeKind.None);
            return true;
        }

        /// <summary>
        /// Same scheme in base 16: each character is lower-cased first, so "1F" and "1f" both give
        /// 1×16 + 15 = 31. Digits use their offset from '0', which ToLower leaves unchanged,
        /// letters a to f map to 10 to 15, and anything else returns false without storing. Each
        /// power of 16 is computed as a double and cast to long before multiplying.
        /// </summary>
        protected bool ParseHex(FormatTemplate text, IXmlNode node)
        {
            long Sum = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                switch (char.ToLower(text[i]))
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
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * (text[i] - '0');
                        break;
                    case 'a':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 10;
                        break;
                    case 'b':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 11;
                        break;
                    case 'c':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 12;
                        break;
                    case 'd':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 13;
                        break;
                    case 'e':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 14;
                        break;
                    case 'f':
                        Sum += (long)System.Math.Pow(16, text.Length - i - 1) * 15;
                        break;
                    default:
                        return false;
                }
            }
            // The long sum goes into the number attribute, again with no unit kind.
            node.Attributes[this] = new LengthValue(Sum, AttributeKind.None);
            return true;
        }

        /// <summary>
        /// Splits on single spaces only and wraps every piece, unparsed, as a string attribute.
        /// Adjacent spaces yield empty pieces and empty text yields one empty piece, so this never
        /// fails and always returns true.
        /// </summary>
        protected bool ParseList(FormatTemplate text, IXmlNode node)
        {
            char[] separators = new char[] { ' ' };
            string[] parts = text.ToString().Split(separators);
            System.Collections.Generic.List<IAttribute> items = new System.Collections.Generic.List<IAttribute>();
            foreach (string part in parts)
                items.Add(new StringAttribute(part));
            node.Attributes[this] = new ListAttribute(items.ToArray());
            return true;
        }

        /// <summary>
        /// Reads a keyed list through the base class's ReadKeyedList, with table supplying the
        /// entries it resolves against.
        /// </summary>
        protected bool TryReadTableList(FormatTemplate text, IXmlNode node, Dalronia.Collections.StringKeyDictionary<IAttribute> table)
        {
            int position = 0;

            ListAttribute list = ReadKeyedList(text, ref position, node, table);

            // The list is accepted only if the reader returned one and also consumed the text to
            // its very end, so a list followed by leftover characters is rejected and nothing is
            // stored.
            if (position == text.Length && list != null)
            {
                node.Attributes[this] = list;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Numeric counterpart of TryReadTableList, with the same full-consumption rule;
        /// ReadNumericList produces the list.
        /// </summary>
        protected bool TryParseChain(FormatTemplate text, IXmlNode node)
        {
            int position = 0;

            ListAttribute list = ReadNumericList(text, ref position, node);

            if (position == text.Length && list != null)
            {
                node.Attributes[this] = list;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a hex color at position, with or without a leading '#', in three-digit or
        /// six-digit form. On failure it puts position back and returns null. On success position
        /// ends just after the last digit read.
        /// </summary>
        protected override IAttribute ReadColorValue(FormatTemplate text,
                                      ref int position,
                                      ref int endPosition,
                                      IXmlNode node,
                                      Dalronia.Collections.StringKeyDictionary<ColorValue> namedColors)
        {
            // Remembered so that a failed read also rewinds past any whitespace or '#' already
            // skipped.
            int start = position;

            if (text.SkipWhitespace(ref position) == false)
                return null;

            text.SkipOptionalSeparator('#', ref position);

            int Red1, Green1, Blue1;
            // ReadHexDigit signals a non-hex character with -1, and the short-circuit stops at the
            // first such digit.
            if ((Red1 = text.ReadHexDigit(ref position)) == -1 ||
                (Green1 = text.ReadHexDigit(ref position)) == -1 ||
                (Blue1 = text.ReadHexDigit(ref position)) == -1)
            {
                position = start;
                return null;
            }
            // From here on, a failure no longer rejects the color: start now marks the end of the
            // third digit.
            start = position;

            int Red2, Green2, Blue2;
            if ((Red2 = text.ReadHexDigit(ref position)) == -1 ||
                (Green2 = text.ReadHexDigit(ref position)) == -1 ||
                (Blue2 = text.ReadHexDigit(ref position)) == -1)
            {
                // Only three digits were usable, so the cursor returns to just after them and each
                // digit is scaled by 15. For example, "#f80" gives 1.0, 8/15 ≈ 0.533 and 0. The
                // kept source text is the four characters ending at position.
                position = start;
                return new ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance,
                                                                  new double[] { Red1 / 15.0, Green1 / 15.0, Blue1 / 15.0 }),
                                 text.ToString(position - 4, 4));
            }
            // The six digits are paired in reading order (first with second, third with fourth,
            // fifth with sixth), and each pair is scaled by 255. For example, "#ff8000" gives 1.0,
            // 128/255 ≈ 0.502 and 0. The pairing follows the order of the reads, not the variable
            // names.
            return new ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance,
                                                              new double[] { ((Red1 << 4) + Green1) / 255.0, ((Blue1 << 4) + Red2) / 255.0, ((Green2 << 4) + Blue2) / 255.0 }),
                             text.ToString(position - 6, 6));
        }

        /// <summary>
        /// Recognises a unit suffix at position, advances position past it and returns the matching
        /// AttributeKind. When nothing matches, position is left where it was and None comes back.
        /// Only as many characters as needed are checked, so a suffix still matches when further
        /// letters follow it.
        /// </summary>
        protected override AttributeKind ParseUnitSuffix(FormatTemplate text, ref int position)
        {
            char first = text[position];
            switch (first)
            {
                // pt, px and pc share the leading 'p' and are told apart by the second character.
                case 'p':
                    char second = text[position + 1];
                    switch (second)
                    {
                        case 't':
                            position += 2;
                            return AttributeKind.Absolute2;
                        case 'x':
                            position += 2;
                            return AttributeKind.Absolute3;
                        case 'c':
                            position += 2;
                            return AttributeKind.Pica;
                        default:
                            break;
                    }
                    break;
                case 'm':
                    if (text[position + 1] == 'm')
                    {
                        position += 2;
                        return AttributeKind.Millimeter;
                    }

                    break;
                case 'c':
                    if (text[position + 1] == 'm')
                    {
                        position += 2;
                        return AttributeKind.Relative;
                    }

                    break;
                case 'i':
                    if (text[position + 1] == 'n')
                    {
                        position += 2;
                        return AttributeKind.Inch;
                    }
                    break;
                // % consumes a single character and needs no look-ahead.
                case '%':
                    position += 1;
                    return AttributeKind.Relative2;
                case 'e':
                    switch (text[position + 1])
                    {
                        // emu is tried before em: a following 'u' consumes three characters,
                        // otherwise only the two of em are taken.
                        case 'm':
                            if (text[position + 2] == 'u')
                            {
                                position += 3;
                                return AttributeKind.Original;
                            }
                            position += 2;
                            return AttributeKind.Em;
                        case 'x':
                            position += 2;
                            return AttributeKind.Ex;
                        default:
                            break;
                    }
                    break;
                // A lone 'f' is enough, and a following 'd' is swallowed into the same kind, so
                // both "f" and "fd" give AttributeKind.F.
                case 'f':
                    position += 1;
                    if (text[position] == 'd')
                        ++position;
                    return AttributeKind.F;
                // deg, grad and rad must match in full; a partial match such as "de" falls through
                // to None.
                case 'd':
                    if (text[position + 1] == 'e' &&
                         text[position + 2] == 'g')
                    {
                        position += 3;
                        return AttributeKind.Degree;
                    }
                    break;
                case 'g':
                    if (text[position + 1] == 'r' &&
                         text[position + 2] == 'a' &&
                         text[position + 3] == 'd')
                    {
                        position += 4;
                        return AttributeKind.Grad;
                    }
                    break;
                case 'r':
                    if (text[position + 1] == 'a' &&
                         text[position + 2] == 'd')
                    {
                        position += 3;
                        return AttributeKind.Radian;
                    }
                    break;
            }
            return AttributeKind.None;
        }
    }
}
