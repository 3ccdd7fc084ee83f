namespace Dalronia.Xml.Css.Attributes
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeBase = Dalronia.Xml.IAttribute;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using UrlAttribute = Dalronia.Xml.Attributes.CssUrlAttribute;
	using CssFunctionValue = Dalronia.Xml.Css.Attributes.FunctionAttribute;
	using AttributeType = Dalronia.Xml.Attributes.AttributeType;
    using Dalronia.Collections;
    using Dalronia.Drawing.Colors;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Collections;
    using Dalronia.Xml.Dom;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// <para>Base for attribute parsers. The values read from attribute text can be, among others:</para>
    /// <para><see cref="ColorAttribute"/>, <see cref="UrlAttribute"/>, <see cref="StringAttribute"/>, <see cref="NumberAttribute"/>, 
    /// <see cref="CssFunctionValue"/>, <see cref="IntegerAttribute"/>, <see cref="ListAttribute"/>, <see cref="LengthAttribute"/>.</para>
    /// <para>A new attribute overrides Parse, where it defines which values are accepted, and GetEffectiveValue, where it 
    /// defines default values and how a value is inherited.</para>
    /// </summary>
    public class CssAttributeParser : PropertyName
    {
        public CssAttributeParser() : base(null, null)
        {
        }

        public CssAttributeParser(Tag startTag, Tag endTag) : base(startTag, endTag)
        {
        }

        /// <summary>
        /// Reads a keyword and returns the value stored for it in the map.
        /// </summary>
        /// <param name="text">Text with the attribute value</param>
        /// <param name="index">Index where the value starts</param>
        /// <param name="node">Node of the attribute</param>
        /// <param name="map">Keywords and their values</param>
        /// <returns></returns>
        /// <summary>
        /// ReadKeyedValue under the name the property parsers call it.
        /// </summary>
        protected internal static AttributeBase ReadTableValue(ParseInput text, ref int index, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return ReadKeyedValue(text, ref index, node, map);
        }

        protected internal static AttributeBase ReadTableValue(ParseInput text, ref int index, ref int length, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return ReadKeyedValue(text, ref index, ref length, node, map);
        }

        protected static AttributeBase ReadKeyedValue(ParseInput text, ref int index, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            int length = -1;
            return ReadKeyedValue(text, ref index, ref length, node, map);
        }

        protected static AttributeBase ReadKeyedValue(ParseInput text, ref int index, ref int length, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            if (!text.SkipWhitespace(ref index))
            {
                return null;
            }
            if (length < 0)
            {
                length = text.GetIdentifierLength(index);
            }
            int start = index;
            index += length;
            // Length is given in by compound readers that have already measured the identifier; -1
            // means measure it here. On a match length is reset to -1 so the next reader measures
            // again; on no match length keeps the measured value for the next reader to reuse.
            int hashCode = text.GetHashCode(map, start, length);
            int found = text.FindKeyword(map, start, length, hashCode);
            if (found != -1)
            {
                length = -1;
                return map.Entries[found].value;
            }
            // No keyword found: index is restored so another reader can try the same text.
            index = start;
            return null;
        }

        private static ColorAttribute ReadNamedColor(ParseInput text, ref int index, ref int length, StringKeyDictionary<Dalronia.Drawing.Colors.ColorValue> map)
        {
            // A null map means no color keywords are accepted at all.
            if (map == null)
            {
                return null;
            }
            if (!text.SkipWhitespace(ref index))
            {
                return null;
            }
            if (length < 0)
            {
                length = text.GetIdentifierLength(index);
            }
            int start = index;
            index += length;
            int hashCode = text.GetHashCode(map, start, length);
            int found = text.FindKeyword(map, start, length, hashCode);
            if (found != -1)
            {
                length = -1;
                return new ColorAttribute(map.Entries[found].value, map.Entries[found].Key);
            }
            index = start;
            return null;
        }

        /// <summary>
        /// Reads a color, optionally followed by an icc-color(...) part.
        /// </summary>
        /// <param name="txt">Text with the attribute value</param>
        /// <param name="startIndex">Index where the color starts</param>
        /// <param name="element">Node of the attribute</param>
        protected AttributeBase ReadColorWithIcc(ParseInput txt, ref int startIndex, IXmlNode element)
        {
            AttributeBase attribute = this.ReadColorValue(txt, ref startIndex, element, Dalronia.Xml.Styles.CssColorTable.Colors);
            if (attribute == null)
            {
                return null;
            }
            // The icc-color part is optional; when it is malformed index goes back to its start
            // and the plain color is returned alone, leaving the rest of the text for the caller
            // to reject.
            if (txt.SkipWhitespace(ref startIndex) && txt.StartsWith("icc-color(", startIndex))
            {
                int index = startIndex;
                // Ten is the length of "icc-color(".
                startIndex += 10;
                StringAttribute name = ReadIdentifier(txt, ref startIndex, element);
                if (name == null)
                {
                    startIndex = index;
                    return attribute;
                }
                if (txt.SkipWhitespace(ref startIndex))
                {
                    ListAttribute iccList = new ListAttribute(2);
                    iccList.Items.Add(attribute);
                    // icc-color(name) with no numbers gives a function value with a null list.
                    if (txt[startIndex] == ')')
                    {
                        startIndex++;
                        txt.SkipWhitespace(ref startIndex);
                        iccList.Items.Add(new CssFunctionValue(name, null));
                        return iccList;
                    }
                    double value;
                    List<double> list = new List<double>();
                    // Numbers must each follow a comma; reading stops at the first text that is
                    // not a number, and at least one number is needed before ')'.
                    while (txt.SkipSeparator(',', ref startIndex))
                    {
                        txt.TryReadDouble(ref startIndex, out value);
                        if (double.IsNaN(value))
                        {
                            break;
                        }
                        list.Add(value);
                    }
                    if ((list.Count > 0) && (txt[startIndex] == ')'))
                    {
                        startIndex++;
                        txt.SkipWhitespace(ref startIndex);
                        iccList.Items.Add(new CssFunctionValue(name, list));
                        return iccList;
                    }
                }
                startIndex = index;
            }
            return attribute;
        }

        protected AttributeBase ReadInteger(ParseInput text, ref int index, IXmlNode node)
        {
            int value;
            if (text.TryReadInteger(ref index, out value))
            {
                return new Dalronia.Xml.Attributes.IntegerAttribute(value);
            }
            return null;
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadNumberValue(ParseInput text, ref int index, IXmlNode node)
        {
            return this.ReadLength(text, ref index, 0, true, false, false);
        }

        /// <summary>
        /// <para>Reads a list of numbers written as Value1, Value2, ....</para>
        /// <para>Returns a list attribute, or null when no value could be read.</para>
        /// </summary>
        /// <param name="text">Text with the list of values</param>
        /// <param name="index">Index where the list starts</param>
        /// <param name="node">Node of the attribute</param>
        /// <returns></returns>
        protected Dalronia.Xml.Attributes.ListAttribute ReadNumericList(ParseInput text, ref int index, IXmlNode node)
        {
            text.SkipWhitespace(ref index);
            int start = index;
            Dalronia.Xml.Attributes.ListAttribute attribute = new Dalronia.Xml.Attributes.ListAttribute();
            // The first item has no comma before it, so the separator is optional here; an item
            // that cannot be read ends the list, and an empty list restores index.
            while (text.SkipOptionalSeparator(',', ref index))
            {
                Dalronia.Xml.Attributes.NumberAttribute number;
                if ((number = this.ParseNumber(text, ref index)) == null)
                {
                    break;
                }
                attribute.Items.Add(number);
            }
            if (attribute.Items.Count > 0)
            {
                return attribute;
            }
            index = start;
            return null;
        }

        /// <summary>
        /// <para>Reads a list of keywords written as Value1, Value2, ....</para>
        /// <para>Returns a list attribute, or null when no value could be read.</para>
        /// </summary>
        /// <param name="text">Text with the list of values</param>
        /// <param name="index">Index where the list starts</param>
        /// <param name="node">Node of the attribute</param>
        /// <param name="map">Keywords and their values</param>
        /// <returns></returns>
        protected Dalronia.Xml.Attributes.ListAttribute ReadKeyedList(ParseInput text, ref int index, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            text.SkipWhitespace(ref index);
            int start = index;
            Dalronia.Xml.Attributes.ListAttribute attribute = new Dalronia.Xml.Attributes.ListAttribute();
            while (text.SkipOptionalSeparator(',', ref index))
            {
                AttributeBase value;
                if ((value = ReadKeyedValue(text, ref index, node, map)) == null)
                {
                    break;
                }
                attribute.Items.Add(value);
            }
            if (attribute.Items.Count > 0)
            {
                return attribute;
            }
            index = start;
            return null;
        }

        /// <summary>
        /// <para>Reads a list of keywords from the whole text. On success the list is stored on the node</para>
        /// <para>and true is returned, otherwise the node is left unchanged and false is returned.</para>
        /// </summary>
        /// <param name="text">Text with the list of values</param>
        /// <param name="node">Node of the attribute</param>
        /// <param name="map">Keywords and their values</param>
        protected bool TryReadKeyedList(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            int startIndex = 0;
            AttributeBase attribute = this.ReadKeyedList(text, ref startIndex, node, map);
            if ((attribute != null) && !text.SkipWhitespace(ref startIndex))
            {
                node.Attributes[this] = attribute;
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads a percentage written as a number followed by %.</para>
        /// <para>Returns the attribute or null.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="index">Index where the value starts</param>
        /// <param name="node">Node of the attribute</param>
        /// <returns></returns>
        protected static AttributeBase ReadPercentage(ParseInput text, ref int index, IXmlNode node)
        {
            double value;
            int start = index;
            // A number directly followed by '%' with no space; anything else restores index.
            if (text.TryReadDouble(ref index, out value) && (text[index] == '%'))
            {
                index++;
                return new Dalronia.Xml.Attributes.NumberAttribute(value, Dalronia.Xml.Attributes.AttributeKind.Percent);
            }
            index = start;
            return null;
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadNumberOrLength(ParseInput text, ref int index)
        {
            return this.ReadLength(text, ref index, 0, true, false, false);
        }

        protected AttributeBase ReadColorValue(ParseInput txt, ref int startIndex, IXmlNode element, StringKeyDictionary<Dalronia.Drawing.Colors.ColorValue> colorStorage)
        {
            int length = -1;
            return this.ReadColorValue(txt, ref startIndex, ref length, element, colorStorage);
        }

        /// <summary>
        /// <para>Reads a quoted string, a url(...) value or plain text up to one of the end characters.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="index">Index where the value starts</param>
        /// <param name="readSpaces">When true, plain text ends at the first white space</param>
        /// <param name="endChars">Characters that end plain text</param>
        /// <param name="element">Node of the attribute</param>
        /// <returns></returns>
        protected AttributeBase ReadUrlOrString(ParseInput text, ref int index, bool readSpaces, string endChars, IXmlNode element)
        {
            string sourceDetails = string.Format("#{0}#{1}", element.Content.LineNumber, element.Content.LinePosition);
            text.SkipWhitespace(ref index);
            int start = index;
            // Quoted strings are kept with their quotes in the returned value; an unclosed quote
            // runs to the end of the text.
            switch (text[index])
            {
                case '\'':
                    do
                    {
                        index++;
                    }
                    while ((index < text.Length) && (text[index] != '\''));
                    index++;
                    break;

                case '"':
                    do
                    {
                        index++;
                    }
                    while ((index < text.Length) && (text[index] != '"'));
                    index++;
                    break;

                case 'u':
                    if (text.StartsWith("url(", index))
                    {
                        index += 4;
                        text.SkipWhitespace(ref index);
                        int urlStart = index;
                        int urlEnd;
                        // In url("...") the quotes are removed from the stored URL; in url(...)
                        // without quotes the text up to ')' is stored as written, spaces included.
                        char quote = text[index];
                        if ((quote == '"') || (quote == '\''))
                        {
                            do
                            {
                                index++;
                            }
                            while ((index < text.Length) && (text[index] != quote));
                            urlEnd = index;
                            index++;
                            urlStart++;
                            text.SkipWhitespace(ref index);
                        }
                        else
                        {
                            while ((index < text.Length) && (text[index] != ')'))
                            {
                                index++;
                            }
                            urlEnd = index;
                        }
                        if (text[index] == ')')
                        {
                            index++;
                            text.SkipWhitespace(ref index);
                            return new UrlAttribute(text.ToString(urlStart, urlEnd - urlStart), element.Content.Source.BaseUri, sourceDetails);
                        }
                        // A url( with no closing ')' is not taken as plain text; the whole read
                        // fails and index is restored.
                        index = start;
                        return null;
                    }
                    goto default;

                // Plain text ends at the first end character when endChars is given, else at white
                // space when readSpaces is true, else at the end of the text.
                default:
                    if (!string.IsNullOrEmpty(endChars))
                    {
                        while ((index < text.Length) && (endChars.IndexOf(text[index]) == -1))
                        {
                            index++;
                        }
                    }
                    else if (readSpaces)
                    {
                        while (index < text.Length)
                        {
                            if (char.IsWhiteSpace(text[index]))
                            {
                                break;
                            }
                            index++;
                        }
                    }
                    else
                    {
                        while (index < text.Length)
                        {
                            index++;
                        }
                    }
                    break;
            }
            // index can step past the text when a quote is not closed, which this check rejects.
            if ((index > start) && (index <= text.Length))
            {
                return new UrlAttribute(text.ToString(start, index - start), element.Content.Source.BaseUri, sourceDetails);
            }
            index = start;
            return null;
        }

        protected AttributeBase ReadUrl(ParseInput text, ref int index, string baseUri, string sourceDetails)
        {
            text.SkipWhitespace(ref index);
            int start = index;
            if (text.StartsWith("url(", index))
            {
                index += 4;
                int urlStart = index;
                text.SkipWhitespace(ref index);
                char quote = text[index];
                if ((quote == '"') || (quote == '\''))
                {
                    do
                    {
                        index++;
                    }
                    while ((index < text.Length) && (text[index] != quote));
                    index++;
                    text.SkipWhitespace(ref index);
                }
                else
                {
                    while ((index < text.Length) && (text[index] != ')'))
                    {
                        index++;
                    }
                }
                if (text[index] == ')')
                {
                    index++;
                    text.SkipWhitespace(ref index);
                    // The stored URL runs from just after "url(" up to the character before ')',
                    // so quotes and spaces inside the brackets are kept.
                    return new UrlAttribute(text.ToString(urlStart, (index - urlStart) - 1), baseUri, sourceDetails);
                }
                index = start;
                return null;
            }
            index = start;
            return null;
        }

        /// <summary>
        /// <para>Reads a color from the text, starting at the given index, and returns it as</para>
        /// <para>a color attribute.</para>
        /// </summary>
        /// <param name="text">Text with the attribute value</param>
        /// <param name="index">Index where the color starts</param>
        /// <returns>New attribute with the color</returns>
        protected virtual AttributeBase ReadColorValue(ParseInput text, ref int index, ref int length, IXmlNode node, StringKeyDictionary<Dalronia.Drawing.Colors.ColorValue> map)
        {
            return this.ReadColorCore(text, ref index, ref length, node, map);
        }

        protected AttributeBase ReadColorCore(ParseInput text, ref int index, ref int length, IXmlNode node, StringKeyDictionary<Dalronia.Drawing.Colors.ColorValue> map)
        {
            int digit1;
            int digit2;
            int digit3;
            int digit4;
            int digit5;
            int digit6;
            int red;
            int green;
            int blue;
            int start = index;
            if (!text.SkipWhitespace(ref index))
            {
                return null;
            }
            if (text[index] == '#')
            {
                index++;
                // Fewer than three hex digits after '#' is not a color; index goes back to where
                // the value started.
                if (((digit1 = text.ReadHexDigit(ref index)) == -1) || (((digit2 = text.ReadHexDigit(ref index)) == -1) || ((digit3 = text.ReadHexDigit(ref index)) == -1)))
                {
                    index = start;
                    return null;
                }
                // Marks the end of a three-digit form, so a failed read of digits four to six
                // falls back to the short form instead of failing the whole value.
                start = index;
                if (((digit4 = text.ReadHexDigit(ref index)) == -1) || (((digit5 = text.ReadHexDigit(ref index)) == -1) || ((digit6 = text.ReadHexDigit(ref index)) == -1)))
                {
                    index = start;
                    // Short form #abc: three hex digits, each scaled by 15, so #f80 gives 1.0,
                    // 0.533 and 0.0; index is reset to just after the third digit and the source
                    // text kept is the four characters "#f80".
                    return new Dalronia.Xml.Attributes.ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { ((double) digit1) / 15.0, ((double) digit2) / 15.0, ((double) digit3) / 15.0 }), text.ToString(index - 4, 4));
                }
                // Long form #rrggbb: each pair forms one byte scaled by 255, so #ff8000 gives 1.0,
                // 0.502 and 0.0; the kept source text is the seven characters including '#'.
                return new Dalronia.Xml.Attributes.ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { ((double) ((digit1 << 4) + digit2)) / 255.0, ((double) ((digit3 << 4) + digit4)) / 255.0, ((double) ((digit5 << 4) + digit6)) / 255.0 }), text.ToString(index - 7, 7));
            }
            if (text.StartsWith("rgb(", index))
            {
                index += 4;
                Dalronia.Xml.Attributes.LengthAttribute redValue;
                Dalronia.Xml.Attributes.LengthAttribute greenValue;
                Dalronia.Xml.Attributes.LengthAttribute blueValue;
                if ((((redValue = this.ReadNumberValue(text, ref index, node)) != null) && text.SkipOptionalSeparator(',', ref index)) && (((greenValue = this.ReadNumberValue(text, ref index, node)) != null) && text.SkipOptionalSeparator(',', ref index)))
                {
                    // Components go through GetLength with 255 as the reference, so a percentage
                    // such as 50% becomes 127 after truncation to int, and a plain number is used
                    // as it is.
                    red = (int) redValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                    green = (int) greenValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                    if (((blueValue = this.ReadNumberValue(text, ref index, node)) != null) && (text[index] == ')'))
                    {
                        blue = (int) blueValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                        index++;
                        length = -1;
                        return new Dalronia.Xml.Attributes.ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { ((double) red) / 255.0, ((double) green) / 255.0, ((double) blue) / 255.0 }), text.ToString(start, index - start));
                    }
                }
            }
            else if (!text.StartsWith("rgb-icc(", index))
            {
                // Anything that is not #, rgb( or rgb-icc( is looked up as a color keyword; length
                // may carry an identifier length already measured by a compound reader.
                return ReadNamedColor(text, ref index, ref length, map);
            }
            else
            {
                index += 8;
                Dalronia.Xml.Attributes.LengthAttribute redValue;
                Dalronia.Xml.Attributes.LengthAttribute greenValue;
                Dalronia.Xml.Attributes.LengthAttribute blueValue;
                if ((((redValue = this.ReadNumberValue(text, ref index, node)) != null) && text.SkipOptionalSeparator(',', ref index)) && (((greenValue = this.ReadNumberValue(text, ref index, node)) != null) && text.SkipOptionalSeparator(',', ref index)))
                {
                    red = (int) redValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                    green = (int) greenValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                    if ((blueValue = this.ReadNumberValue(text, ref index, node)) != null)
                    {
                        blue = (int) blueValue.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 255.0);
                        // Steps over one character after blue without checking it; the separator
                        // and closing ')' are checked further on.
                        index++;
                        length = -1;
                        Dalronia.Drawing.Colors.ColorValue rgbColor = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { ((double) red) / 255.0, ((double) green) / 255.0, ((double) blue) / 255.0 });
                        if (text.SkipOptionalSeparator(',', ref index))
                        {
                            double tint = 0.0;
                            double component;
                            StringAttribute name = null;
                            bool isSpotColor = false;
                            if (text.StartsWith("#SpotColor", index))
                            {
                                isSpotColor = true;
                                index += 10;
                                // A spot color needs a quoted name; the tint after it is optional
                                // and is 1.0 when no number follows. Without a name, tint stays 0
                                // and the value is returned as a list rather than a spot color.
                                if (text.SkipOptionalSeparator(',', ref index) && ((name = this.ReadString(text, ref index)) != null))
                                {
                                    text.SkipOptionalSeparator(',', ref index);
                                    if (!text.TryReadDouble(ref index, out tint))
                                    {
                                        tint = 1.0;
                                    }
                                }
                            }
                            string colorName;
                            List<double> components;
                            // An optional '#name' part follows; length is reused here to hold the
                            // identifier length after '#', and is reset to -1 once it has been
                            // consumed.
                            if (text.SkipOptionalSeparator(',', ref index) && (text[index] == '#') && ((length = text.GetIdentifierLength(index + 1)) > 0))
                            {
                                // A plain ICC profile name drops the '#', while for a spot color
                                // the name keeps it, so the stored name is "#..." only in the
                                // spot-color case.
                                if (!isSpotColor)
                                {
                                    index++;
                                    colorName = text.ToString(index, length);
                                    index += length;
                                }
                                else
                                {
                                    colorName = text.ToString(index, length + 1);
                                    index += length + 1;
                                }
                                length = -1;
                                components = new List<double>();
                                double maximum = 0.0;
                                while (text.SkipOptionalSeparator(',', ref index) && text.TryReadDouble(ref index, out component))
                                {
                                    bool isPercent = false;
                                    if (text[index] == '%')
                                    {
                                        index++;
                                        isPercent = true;
                                    }
                                    double componentValue = isPercent ? (component / 100.0) : component;
                                    if (componentValue > maximum)
                                    {
                                        maximum = componentValue;
                                    }
                                    components.Add(componentValue);
                                }
                                // If any component is above 1, all components are taken to be
                                // written on a 0 to 100 scale; a 30 then becomes 0.3, and a value
                                // already given as 30% becomes 0.003.
                                if (maximum > 1.0)
                                {
                                    for (int i = 0; i < components.Count; i++)
                                    {
                                        components[i] = components[i] / 100.0;
                                    }
                                }
                            }
                            else
                            {
                                // Without a '#name' part the RGB values themselves are used as
                                // components under the name "#RGB".
                                colorName = "#RGB";
                                components = new List<double> { ((double) red) / 255.0, ((double) green) / 255.0, ((double) blue) / 255.0 };
                            }
                            if (text[index] == ')')
                            {
                                index++;
                                if (name != null)
                                {
                                    ColorDefinition color = new ColorDefinition {
                                        Alias = name.Value,
                                        Name = colorName,
                                        Components = components.ToArray()
                                    };
                                    // A named spot color becomes a single color carrying the tint,
                                    // the definition and the RGB fallback.
                                    return new Dalronia.Xml.Attributes.ColorAttribute(new Dalronia.Drawing.Colors.ColorValue(tint, color, new double[] { ((double) red) / 255.0, ((double) green) / 255.0, ((double) blue) / 255.0 }), text.ToString(start, index - start));
                                }
                                // Otherwise the result is a two-item list: the sRGB fallback color
                                // and the profile name with its components.
                                return new Dalronia.Xml.Attributes.ListAttribute(2, text) { Items = { new Dalronia.Xml.Attributes.ColorAttribute(rgbColor, rgbColor.ToString()), new CssFunctionValue(new StringAttribute(colorName), components) } };
                            }
                        }
                    }
                }
            }
            // Any incomplete rgb(...) or rgb-icc(...) form fails as a whole and leaves index where
            // it started.
            index = start;
            return null;
        }

        protected static StringAttribute ReadIdentifier(ParseInput text, ref int index, IXmlNode node)
        {
            text.SkipWhitespace(ref index);
            int length = text.GetIdentifierLength(index);
            int start = index;
            index += length;
            if (length > 0)
            {
                return new StringAttribute(text.ToString(start, length));
            }
            return null;
        }

        protected StringAttribute ReadString(ParseInput text, ref int index)
        {
            char quote = text[index];
            index++;
            this.buffer.Remove(0, this.buffer.Length);
            // text[index] is read before the bounds test, so the text must hold a character at
            // index; an unclosed string runs to the end of the text.
            while ((text[index] != quote) && (index < text.Length))
            {
                if (text[index] == '\\')
                {
                    // Escapes are \ followed by up to six hex digits, ending with one optional
                    // space; a code of zero, as in a backslash before a non-hex character, adds
                    // nothing.
                    char escaped = ReadEscape(text, ref index);
                    if (escaped != '\0')
                    {
                        this.buffer.Append(escaped);
                    }
                }
                else
                {
                    this.buffer.Append(text[index]);
                    index++;
                }
            }
            if (index != text.Length)
            {
                index++;
            }
            return new StringAttribute(this.buffer.ToString());
        }

        private static char ReadEscape(ParseInput text, ref int index)
        {
            index++;
            int count = 0;
            int code = 0;
            while ((count < 6) && (index < text.Length))
            {
                int digit = Utils.HexDigitValue(text[index]);
                if (digit == -1)
                {
                    break;
                }
                code = code << 4;
                code += digit;
                count++;
                index++;
            }
            if (text[index] == ' ')
            {
                index++;
            }
            // The code is cast to char, so values above FFFF keep only their low 16 bits.
            return (char) code;
        }

        /// <summary>
        /// Each reader fills one slot at most once, in any order of the parts; a part that no free
        /// reader accepts makes the whole value fail. Slots never filled stay null in the stored
        /// list.
        /// </summary>
        protected bool TryReadCompoundList(ParseInput text, CompoundReader[] readers, IXmlNode node)
        {
            // inherit on its own takes priority over the compound readers.
            if (this.TryReadInherit(text, node))
            {
                return true;
            }
            List<AttributeBase> list = new List<AttributeBase>(readers.Length);
            for (int i = 0; i < readers.Length; i++)
            {
                list.Add(null);
            }
            int startIndex = 0;
            int length = -1;
            bool found = false;
            while (text.SkipWhitespace(ref startIndex))
            {
                int index = 0;
                while (index < readers.Length)
                {
                    if (list[index] == null)
                    {
                        // length carries an identifier length between readers, so a keyword
                        // already measured by one reader is not measured again by the next.
                        AttributeBase attribute = readers[index].Read(text, ref startIndex, ref length, node);
                        if (attribute != null)
                        {
                            list[index] = attribute;
                            found = true;
                            break;
                        }
                    }
                    index++;
                }
                if (index == readers.Length)
                {
                    found = false;
                    break;
                }
            }
            if (!found)
            {
                return false;
            }
            node.Attributes[this] = new Dalronia.Xml.Attributes.ListAttribute(list, text);
            return true;
        }

        /// <summary>
        /// <para>Looks up the whole trimmed text in the keyword map and stores the value found on the node.</para>
        /// </summary>
        /// <param name="text">Text with the attribute value</param>
        /// <param name="node">Node of the attribute</param>
        /// <param name="map">Keywords and their values</param>
        /// <returns></returns>
        protected bool TryReadKeyword(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            // The whole trimmed text must equal one keyword; partial matches are not accepted.
            text = text.Trim();
            int hashCode = text.GetHashCode(map, 0, text.Length);
            int index = text.FindKeyword(map, 0, text.Length, hashCode);
            if (index != -1)
            {
                node.Attributes[this] = map.Entries[index].value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads an integer from the text. If the text holds nothing else, an attribute value is created</para>
        /// <para>and stored on the node.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node that gets the attribute</param>
        /// <returns>True - if the value was read and stored on the node</returns>
        protected bool TryReadInteger(ParseInput text, IXmlNode node)
        {
            int position = 0;
            int value;
            if (text.TryReadInteger(ref position, out value) && !text.SkipWhitespace(ref position))
            {
                node.Attributes[this] = new Dalronia.Xml.Attributes.IntegerAttribute(value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads a unit of measure and returns its kind, or None when no unit is recognised.</para>
        /// </summary>
        /// <param name="text">Text with the unit</param>
        /// <param name="index">Index where the unit starts</param>
        /// <returns>Kind of the unit</returns>
        protected override Dalronia.Xml.Attributes.AttributeKind ParseUnitSuffix(ParseInput text, ref int index)
        {
            // Units are matched by hand and are case sensitive. The result is Scale for "pt" and
            // Factor for "px" as defined by AttributeKind. An unknown unit leaves index unchanged
            // and returns None.
            switch (text[index])
            {
                case 'p':
                    switch (text[index + 1])
                    {
                        case 't':
                            index += 2;
                            return Dalronia.Xml.Attributes.AttributeKind.Scale;

                        case 'x':
                            index += 2;
                            return Dalronia.Xml.Attributes.AttributeKind.Factor;

                        case 'c':
                            index += 2;
                            return Dalronia.Xml.Attributes.AttributeKind.Pica;
                    }
                    break;

                case 'm':
                    if (text[index + 1] == 'm')
                    {
                        index += 2;
                        return Dalronia.Xml.Attributes.AttributeKind.Millimeter;
                    }
                    break;

                case 'c':
                    if (text[index + 1] == 'm')
                    {
                        index += 2;
                        return Dalronia.Xml.Attributes.AttributeKind.Centimeter;
                    }
                    break;

                case 'i':
                    if (text[index + 1] == 'n')
                    {
                        index += 2;
                        return Dalronia.Xml.Attributes.AttributeKind.Inch;
                    }
                    break;

                case '%':
                    index++;
                    return Dalronia.Xml.Attributes.AttributeKind.Percent;

                case 'e':
                    switch (text[index + 1])
                    {
                        case 'm':
                            index += 2;
                            return Dalronia.Xml.Attributes.AttributeKind.Em;

                        case 'x':
                            index += 2;
                            return Dalronia.Xml.Attributes.AttributeKind.Ex;
                    }
                    break;

                case 'd':
                    if ((text[index + 1] == 'e') && (text[index + 2] == 'g'))
                    {
                        index += 3;
                        return Dalronia.Xml.Attributes.AttributeKind.Degree;
                    }
                    break;

                case 'r':
                    if ((text[index + 1] == 'a') && (text[index + 2] == 'd'))
                    {
                        index += 3;
                        return Dalronia.Xml.Attributes.AttributeKind.Radian;
                    }
                    break;

                case 'g':
                    if ((text[index + 1] == 'r') && (text[index + 2] == 'a') && (text[index + 3] == 'd'))
                    {
                        index += 4;
                        return Dalronia.Xml.Attributes.AttributeKind.Grad;
                    }
                    break;

                case 't':
                    if ((text[index + 1] == 'u') && (text[index + 2] == 'r') && (text[index + 3] == 'n'))
                    {
                        index += 4;
                        return Dalronia.Xml.Attributes.AttributeKind.Turn;
                    }
                    break;
            }
            return Dalronia.Xml.Attributes.AttributeKind.None;
        }

        /// <summary>
        /// <para>Reads a percentage, a value relative to the parent value.</para>
        /// <para>If the text holds nothing else, an attribute value is created and stored on the node.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node that gets the attribute</param>
        /// <returns>True - if the value was read and stored on the node</returns>
        protected bool TryReadPercentage(ParseInput text, IXmlNode node)
        {
            double value;
            int index = 0;
            // index is advanced past the character after the number even when it is not '%', but
            // index is local so nothing is lost.
            if (text.TryReadDouble(ref index, out value) && ((text[index++] == '%') && !text.SkipWhitespace(ref index)))
            {
                node.Attributes[this] = new Dalronia.Xml.Attributes.NumberAttribute(value, Dalronia.Xml.Attributes.AttributeKind.Percent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads a color that takes up the whole text and stores it on the node.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node that gets the attribute</param>
        /// <param name="map">Color keywords and their values</param>
        /// <returns>True - if the value was read and stored on the node</returns>
        protected bool TryReadColorComplete(ParseInput text, IXmlNode node, StringKeyDictionary<Dalronia.Drawing.Colors.ColorValue> map)
        {
            int index = 0;
            AttributeBase attribute = this.ReadColorValue(text, ref index, node, map);
            // Only white space may follow the color.
            if ((attribute != null) && !text.SkipWhitespace(ref index))
            {
                node.Attributes[this] = attribute;
                return true;
            }
            return false;
        }

        protected bool TryReadNumber(ParseInput text, IXmlNode node)
        {
            int index = 0;
            if (text.SkipWhitespace(ref index))
            {
                AttributeBase attribute;
                if (((attribute = this.ReadLength(text, ref index, 0, true, false, false)) != null) && !text.SkipWhitespace(ref index))
                {
                    node.Attributes[this] = attribute;
                    return true;
                }
            }
            return false;
        }

        protected bool TryReadLength(ParseInput text, IXmlNode node)
        {
            int index = 0;
            if (text.SkipWhitespace(ref index))
            {
                AttributeBase attribute;
                if (((attribute = this.ReadLength(text, ref index, 0, true, false, false)) != null) && !text.SkipWhitespace(ref index))
                {
                    node.Attributes[this] = attribute;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <para>Reads a number without unit from the text. If the text holds nothing else, the value is stored</para>
        /// <para>on the node and true is returned, otherwise the node is left unchanged.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node of the attribute</param>
        /// <returns></returns>
        protected bool TryReadNumberOnly(ParseInput text, IXmlNode node)
        {
            double value;
            int index = 0;
            if (text.TryReadDouble(ref index, out value) && !text.SkipWhitespace(ref index))
            {
                node.Attributes[this] = new Dalronia.Xml.Attributes.NumberAttribute(value, Dalronia.Xml.Attributes.AttributeKind.None);
                return true;
            }
            return false;
        }

        protected bool TryReadNumberList(ParseInput text, IXmlNode node)
        {
            int index = 0;
            text.SkipWhitespace(ref index);
            Dalronia.Xml.Attributes.ListAttribute attribute = new Dalronia.Xml.Attributes.ListAttribute();
            while (text.SkipOptionalSeparator(',', ref index))
            {
                double value;
                if (!text.TryReadDouble(ref index, out value))
                {
                    break;
                }
                attribute.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(value));
            }
            if ((attribute.Items.Count > 0) && !text.SkipWhitespace(ref index))
            {
                node.Attributes[this] = attribute;
                return true;
            }
            return false;
        }

        protected bool TryReadSingleCharacter(ParseInput text, IXmlNode node)
        {
            if (text.Length == 1)
            {
                node.Attributes[this] = new StringAttribute(text.ToString());
                return true;
            }
            return false;
        }

        protected bool TryReadRawText(ParseInput text, IXmlNode node)
        {
            node.Attributes[this] = new StringAttribute(text.ToString());
            return true;
        }

        /// <summary>
        /// <para>Reads an identifier from the text.</para>
        /// <para>If the text holds nothing else, an attribute value is created and stored on the node.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node that gets the attribute</param>
        /// <returns>True - if the value was read and stored on the node</returns>
        protected bool TryReadIdentifierText(ParseInput text, IXmlNode node)
        {
            int startIndex = 0;
            text.SkipWhitespace(ref startIndex);
            int length = text.GetIdentifierLength(startIndex);
            int index = startIndex;
            startIndex += length;
            if ((length > 0) && !text.SkipWhitespace(ref startIndex))
            {
                node.Attributes[this] = new StringAttribute(text.ToString(index, length));
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads a data: URI, or a url(...), a quoted string or plain text that names a resource.</para>
        /// </summary>
        /// <param name="text">Text with the attribute</param>
        /// <param name="node">Node of the attribute</param>
        protected bool TryReadUriOrData(ParseInput text, IXmlNode node)
        {
            string sourceDetails;
            int startIndex = 0;
            // A data: URI is stored as the whole untrimmed text, with no url(...) parsing.
            if (text.StartsWith("data:", startIndex))
            {
                sourceDetails = string.Format("#{0}#{1}", node.Content.LineNumber, node.Content.LinePosition);
                node.Attributes[this] = new UrlAttribute(text.ToString(), node.Content.Source.BaseUri, sourceDetails);
                return true;
            }
            AttributeBase attribute = this.ReadUrlOrString(text, ref startIndex, false, null, node);
            if ((attribute != null) && !text.SkipWhitespace(ref startIndex))
            {
                node.Attributes[this] = attribute;
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Reads the keyword inherit from the text. If the text holds nothing else, the inherit value </para>
        /// <para>is stored on the node.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node that gets the attribute</param>
        /// <returns>True - if the value was read and stored on the node</returns>
        protected bool TryReadInherit(ParseInput text, IXmlNode node)
        {
            int startIndex = 0;
            if (text.SkipWhitespace(ref startIndex) && text.StartsWith("inherit", startIndex))
            {
                startIndex += 7;
                // inherit followed by other text is not accepted.
                if (!text.SkipWhitespace(ref startIndex))
                {
                    node.Attributes[this] = InheritValue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <para>Returns true when a value that is not set is taken from the parent.</para>
        /// </summary>
        public virtual bool Inherited
        {
            get
            {
                return this.inherited;
            }
            set
            {
                this.inherited = value;
            }
        }

        /// <summary>
        /// Inherited under the name the property parsers set it by.
        /// </summary>
        protected bool IsInherited
        {
            get
            {
                return this.Inherited;
            }
            set
            {
                this.Inherited = value;
            }
        }

        private bool inherited;

        /// <summary>
        /// <para>Return default value for attribute.</para>
        /// </summary>
        protected virtual AttributeBase DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                this.defaultValue = value;
            }
        }

        /// <summary>
        /// DefaultValue under the name the property parsers set it by.
        /// </summary>
        public AttributeBase InitialValue
        {
            get
            {
                return this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
            }
        }

        protected AttributeBase defaultValue;

        /// <summary>
        /// <para>Reads the attribute of the node, or the inherited value from an enclosing node, or the default value.</para>
        /// </summary>
        /// <param name="node">Node for which the attribute value is returned.</param>
        /// <returns>Attribute value for the node.</returns>
        public override AttributeBase GetEffectiveValue(IXmlNode node)
        {
            // Walks up through node.NextSibling while the value is missing and the attribute is
            // inherited, or while it is explicitly inherit; the default is used when the walk
            // stops.
            Dalronia.Xml.Collections.AttributeCollection2 attributes;
            bool inherited = this.Inherited;
            do
            {
                attributes = node.Attributes;
                AttributeBase attribute = (attributes == null) ? null : attributes.Get(this);
                bool inherit;
                if (attribute != null)
                {
                    if (attribute.Type == AttributeType.Inherit)
                    {
                        inherit = true;
                    }
                    else
                    {
                        return attribute;
                    }
                }
                else
                {
                    inherit = inherited;
                }
                if (!inherit)
                {
                    break;
                }
                node = node.NextSibling;
            }
            while (node != null);
            return this.DefaultValue;
        }

        /// <summary>
        /// <para>Parses the attribute and stores it on the node as a string value.</para>
        /// </summary>
        /// <param name="text">Text with the value</param>
        /// <param name="node">Node of the attribute</param>
        /// <param name="lineInfo">Line and position of the text in the source file.</param>
        /// <param name="tree">Tree the node belongs to.</param>
        public override void Parse(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            node.Attributes[this] = new StringAttribute(text.ToString());
        }

        /// <summary>
        /// <para>Gets the value for the node. When the attribute is not set and Inherited is true, the value of the parent</para>
        /// <para>node is used, and so on up the tree. When no value is found, the default value is returned.</para>
        /// </summary>
        /// <param name="node">Node for which the value is returned.</param>
        /// <param name="value">Value already known for the node, or null.</param>
        /// <returns>Returns the value found or the default value.</returns>
        public override AttributeBase GetEffectiveValue(IXmlNode node, AttributeBase value)
        {
            // A value given by the caller is checked first; after that each step reads the
            // attribute from the parent. An explicit inherit always moves to the parent, even when
            // Inherited is false.
            while (true)
            {
                if ((value == null) && (node.Attributes != null))
                {
                    value = node.Attributes.Get(this);
                }
                if (value != null)
                {
                    if (value.Type != AttributeType.Inherit)
                    {
                        return value;
                    }
                }
                else if (!this.Inherited)
                {
                    break;
                }
                node = node.Parent;
                if (node == null)
                {
                    break;
                }
                value = null;
            }
            return this.DefaultValue;
        }

        /// <summary>
        /// <para>Reads a list of values from the whole text and stores it on the node.</para>
        /// </summary>
        /// <param name="text">Text with the values.</param>
        /// <param name="node">Node of the attribute.</param>
        /// <param name="lineInfo">Line and position of the text in the source file.</param>
        /// <param name="tree">Tree the node belongs to.</param>
        protected bool TryReadAttributeList(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            int startIndex = 0;
            AttributeBase parsedAttribute;
            if ((parsedAttribute = this.ReadAttributeList(text, ref startIndex)) != null && !text.SkipWhitespace(ref startIndex))
            {
                node.Attributes[this] = parsedAttribute;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Items are read until one fails; index is left just after the last good item, so a
        /// trailing separator is not consumed, and the stored source text covers only the items
        /// read.
        /// </summary>
        protected AttributeBase ReadAttributeList(ParseInput text, ref int startIndex)
        {
            List<AttributeBase> list = new List<AttributeBase>();
            AttributeBase item;
            int start = startIndex;
            int end = startIndex;
            while ((item = this.ReadListItem(text, ref startIndex)) != null)
            {
                list.Add(item);
                end = startIndex;
                if (!this.TryReadSeparator(text, ref startIndex))
                {
                    break;
                }
            }
            startIndex = end;
            if (list.Count > 0)
            {
                return new Dalronia.Xml.Attributes.ListAttribute(list, text.Substring(start, startIndex - start));
            }
            return null;
        }

        /// <summary>
        /// The base reads no items, so a list only works when a derived parser overrides this.
        /// </summary>
        protected virtual AttributeBase ReadListItem(ParseInput text, ref int startIndex)
        {
            return null;
        }

        protected virtual bool TryReadSeparator(ParseInput text, ref int startIndex)
        {
            return text.SkipSeparator(',', ref startIndex);
        }

        /// <summary>
        /// Shared buffer for ReadString, so one parser instance must not read strings from more
        /// than one thread at a time.
        /// </summary>
        private readonly StringBuilder buffer = new StringBuilder();
        /// <summary>
        /// Value stored for the inherit keyword.
        /// </summary>
        private static readonly Dalronia.Xml.Attributes.AttributeValue InheritValue = new Dalronia.Xml.Attributes.AttributeValue(0, "inherit");
            // The readers above under the other names the property parsers call them by (each family
        // of parsers was written against its own copy of this base).

        // The whole text is one keyword of the map: TryReadKeyword.

        protected bool CompileAttributes(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool ParseEnumAttribute(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool Parse(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool ReadValues(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        protected bool IsConstantAttribute(ParseInput text, IXmlNode node, StringKeyDictionary<AttributeBase> map)
        {
            return this.TryReadKeyword(text, node, map);
        }

        // A value the parser does not accept is reported: ReportInvalidValue.

        protected void CompileAttribute(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseUnrecognizeAttribute(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseError(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseWarning(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void Error(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ThrowException(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseValue(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        protected void ParseReference(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            this.ReportInvalidValue(text, node, lineInfo, tree);
        }

        /// <summary>
        /// The text as a length expression; reported when it is none.
        /// </summary>
        protected void ParseExpression(ParseInput text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!this.TryReadLength(text, node))
            {
                this.ReportInvalidValue(text, node, lineInfo, tree);
            }
        }

        // Single values.

        protected bool TryParseNumber(ParseInput text, IXmlNode node)
        {
            return this.TryReadNumberOnly(text, node);
        }

        protected bool TryParseLength(ParseInput text, IXmlNode node)
        {
            return this.TryReadLength(text, node);
        }

        protected bool TryReadIdentifier(ParseInput text, IXmlNode node)
        {
            return this.TryReadIdentifierText(text, node);
        }

        protected Dalronia.Xml.Attributes.NumberAttribute ReadNumber(ParseInput text, ref int index)
        {
            return this.ParseNumber(text, ref index);
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadNumber(ParseInput text, ref int index, IXmlNode node)
        {
            return this.ReadNumberValue(text, ref index, node);
        }

        protected Dalronia.Xml.Attributes.LengthAttribute ReadLength(ParseInput text, ref int index)
        {
            return this.ReadNumberOrLength(text, ref index);
        }

        /// <summary>
        /// DefaultValue under the name the XSL parsers set it by.
        /// </summary>
        protected AttributeBase DefaultConstantAttribute
        {
            get
            {
                return this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
            }
        }
    }
}
