/*
 * Turns parsed DocNode trees into Style property sets. Each reader walks a node's attributes and
 * child elements, switches on numeric name codes, and writes converted values into the caller's
 * Style through Set. ReadStyles builds one Style per level child through ReadParagraphStyle, which
 * hands line, tab, run and color children to the other readers in this class. ReadColor resolves
 * colors from theme, system and standard children, looks up names first in ColorTable and then in
 * the color scheme taken from the FormattingContext at construction, and darkens the result in
 * linear light through ApplyMod and Shade. ColorTable may be left null, in which case only the
 * scheme's table is consulted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.n5619;
using Dalronia.n5619.n0074;
using Dalronia.Rendering;
using Dalronia.Rendering.Formatting;
using Dalronia.Styling;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Styling
{
    internal class StyleConverter : ElementReaderBase
    {
        /// <summary>
        /// Holds -1, the same index that ReadStyles gives the 1149 child.
        /// </summary>
        public const int NoIndex = -1;
        private FormattingContext _converter;
        /// <summary>
        /// Supplies the named-color table n0765 used by ReadColor and the typeface entries used by
        /// ResolveTypeface.
        /// </summary>
        private ColorScheme _t;

        /// <summary>
        /// Конструктор
        /// </summary>
        public StyleConverter(FormattingContext converter)
        {
            this._converter = converter;
            // The scheme is read once here, so a later reassignment of converter.n62E7 or of its
            // n06A7 is not seen through _t.
            this._t = converter.n62E7.n06A7;
        }

        private StyleTable _masterPage;
        /// <summary>
        /// Backed by _masterPage. When it is non-null, its namedColors are tried in ReadColor
        /// before the scheme's table.
        /// </summary>
        public StyleTable ColorTable
        {
            get { return _masterPage; }
            set { _masterPage = value; }
        }

        #region --> Font <--

        /// <summary>
        /// Attributes are matched on Key.n4213, and the attribute's own n22FA is passed to
        /// n6077Attribute and n3F84 so that they read that same attribute from node.
        /// </summary>
        public void ReadRunProperties(DocNode node, Style style)
        {
            foreach (var attribute in node.Attributes)
            {
                switch (attribute.Key.n4213)
                {
                    case 2037: //i
                        style.Set(Keys.Italic, n6077Attribute(node, attribute.Key.n22FA));
                        break;

                    case 292: //b
                        style.Set(Keys.Bold, n6077Attribute(node, attribute.Key.n22FA));
                        break;

                    case 4204:
                        // The number is divided by 100, so 1800 is stored as 18.
                        style.Set(Keys.n1F27, n3F84(node, attribute.Key.n22FA) / 100d);

                        break;
                }
            }

            foreach (DocNode child in node.n22F9)
            {
                switch (child.Name.n4213)
                {
                    case 2278://latin face="+mn-lt"
                        style.Set(Keys.n6191, ResolveTypeface(child));
                        break;
                    case 3929://solidFill
                        // A null from ReadColor means no theme, system or standard child produced
                        // a color. Only then is the raw 4587 value of the 620760644 child stored,
                        // under a different key, n63F9.
                        if (ReadColor(child) != null)
                        {
                            style.Set(Keys.n5E9F, ReadColor(child));
                        }
                        else if (n607B(child.SelectSingleNode(new int[] { 620760644 }), 4587) != null)
                        {
                            var colorVal = n607B(child.SelectSingleNode(new int[] { 620760644 }), 4587);
                            style.Set(Keys.n63F9, colorVal);
                        }
                        break;
                }

            }
        }

        #endregion

        /// <summary>
        /// Checks three child kinds in a fixed order: theme (620761024), system (620761194) and
        /// standard (620760644). A later child that produces a color replaces the earlier result,
        /// so when several are present the last match wins. Returns null when none applies.
        /// </summary>
        public ColorValue ReadColor(DocNode solidFill)
        {
            ColorValue color = null;

            DocNode theme = solidFill.SelectSingleNode(new int[] { 620761024 });

            if (theme != null)
            {
                if (theme.Attributes[4587] != null)
                {
                    // Theme colors are taken directly from the Color property of the 4587
                    // attribute, cast to n2FF7Attribute.
                    color = ((n2FF7Attribute)(theme.Attributes[4587])).Color;
                }

                color = ApplyMod(color, theme);

            }

            DocNode systemColor = solidFill.SelectSingleNode(new int[] { 620761194 });

            if (systemColor != null)
            {
                var VALAttribute = systemColor.Attributes[4587];
                if (VALAttribute != null)
                {
                    // Only two system codes are mapped, to the current WindowText and Window
                    // colors from System.Drawing.SystemColors; any other code leaves color
                    // unchanged.
                    switch (VALAttribute.Type)
                    {
                        case 29: color = ColorConversions.n6469(SystemColors.WindowText); break;
                        case 27: color = ColorConversions.n6469(SystemColors.Window); break;
                    }

                }
                else
                {
                    // Without a 4587 value, the 2262 attribute is used, and only when its Type is
                    // -4, the case in which it is cast to n2FF7Attribute.
                    var LASTCLRAttribute = systemColor.Attributes[2262];
                    if (LASTCLRAttribute.Type == -4)
                    {
                        color = ((n2FF7Attribute)(LASTCLRAttribute)).Color;
                    }
                }

            }

            DocNode standardColor = solidFill.SelectSingleNode(new int[] { 620760644 });

            if (standardColor != null)
            {
                if (standardColor.Attributes[4587] != null)
                {
                    string standardColorValue = standardColor.Attributes[4587].ToString();

                    if (!String.IsNullOrEmpty(standardColorValue))
                    {
                        // The name is looked up first in ColorTable's namedColors and then in the
                        // scheme's n0765. When both tables contain the name, the scheme's entry is
                        // the one kept.
                        if (_masterPage != null && _masterPage.namedColors.ContainsKey(standardColorValue))
                        {
                            color = _masterPage.namedColors[standardColorValue];
                        }
                        if(_t.n0765.ContainsKey(standardColorValue))
                        {
                            color = _t.n0765[standardColorValue];
                        }
                    }

                }

                // Modifiers are applied only to a non-null color. If the name matched neither
                // table, a color set earlier by a theme or system child is kept, and this node's
                // modifiers are applied to it.
                if (color != null)
                {
                    color = ApplyMod(color, standardColor);
                }

            }


            return color;
        }

        /// <summary>
        /// Walks container's children in document order and calls Shade for each child whose n4213
        /// is 4387; other children are ignored. Several such children compound, so two at 0.5 scale
        /// linear light by 0.25.
        /// </summary>
        private ColorValue ApplyMod(ColorValue color, DocNode container)
        {
            foreach (DocNode mod in container.n22F9)
            {
                var type = mod.Name.n4213;

                if (type == 4387)
                {
                    // The attribute is divided by 100000, so 50000 becomes 0.5 and 100000 leaves
                    // the color unchanged.
                    double percent = n3F84(mod, 4587) / 1000d / 100d;

                    color = Shade(color, percent);
                }

            }
            return color;
        }

        //Нормированный до 0-1 компонент цвета
        private double linearize(double C_srgb)
        {
            // This is sRGB decoding to linear light, with inputs clamped to 0..1. Example: 0.5
            // gives ((0.5+0.055)/1.055)^2.4, about 0.214. 0.02 lies below the 0.04045 knee and
            // gives 0.02/12.92, about 0.00155.
            if (C_srgb < 0)
            {
                return 0;
            }
            else if (C_srgb < 0.04045)
            {
                return C_srgb / 12.92;
            }
            else if (C_srgb <= 1)
            {
                return Math.Pow((C_srgb + 0.055) / 1.055, 2.4);
            }

            else return 1;
        }

        private double delinearize(double C_linear)
        {
            // This is sRGB encoding, the inverse of linearize, also clamped to 0..1. 0.0031308 ×
            // 12.92 is about 0.04045, so the two knees meet. Example: 0.107 gives
            // 1.055×0.107^(1/2.4)−0.055, about 0.36.
            if (C_linear < 0)
            {
                return 0;
            }
            else if (C_linear <= 0.0031308)
            {
                return C_linear * 12.92;
            }
            else if (C_linear < 1)
            {
                return 1.055 * Math.Pow(C_linear, 1 / 2.4) - 0.055;
            }
            else return 1;
        }

        /// <summary>
        /// Scales toward 0 in linear light; percent 1 keeps the value, percent 0 gives 0. With 0.5,
        /// 0.2 becomes 0.1.
        /// </summary>
        private double transform(double C_linear, double percent)
        {
            return C_linear * percent;
        }

        /// <summary>
        /// Reads the first three components, converts them to linear light, scales each by percent,
        /// then converts them back; alpha and color space are passed through unchanged. Traced with
        /// percent 0.5, a component of 0.5 becomes 0.214, then 0.107, then about 0.36. Components
        /// outside 0..1 are clamped by linearize.
        /// </summary>
        private ColorValue Shade(ColorValue color, double percent)
        {
            double r = color.n23DB[0];
            double g = color.n23DB[1];
            double b = color.n23DB[2];

            r = linearize(r);
            g = linearize(g);
            b = linearize(b);

            r = transform(r, percent);
            g = transform(g, percent);
            b = transform(b, percent);

            r = delinearize(r);
            g = delinearize(g);
            b = delinearize(b);

            return new ColorValue(color.Alpha, color.ColorSpace, new double[] { r, g, b });
        }

        private string ResolveTypeface(DocNode node)
        {
            // A missing 4474 attribute leaves the empty string, which reaches the default case and
            // is returned unchanged.
            var typeface = "";
            if (node.Attributes[4474] != null)
            {
                typeface = ((StringAttribute)(node.Attributes[4474])).Value;
            }

            // "+mj-lt" resolves to _t.n6411.n6410 and "+mn-lt" to _t.n640F.n6410; any other face
            // name is returned unchanged.
            switch (typeface)
            {
                case "+mj-lt":
                    return _t.n6411.n6410;

                case "+mn-lt":
                    return _t.n640F.n6410;
                default:
                    return typeface;
            }

        }

        #region --> Paragraph <--

        /// <summary>
        /// Attributes are matched on Key.LocalName.n22FA, unlike the other readers here, which
        /// switch on Key.n4213. Child elements then add line format, caps, color, font, spacing,
        /// tab and run settings to the same style.
        /// </summary>
        public void ReadParagraphStyle(DocNode node, Style style)
        {

            foreach (var attribute in node.Attributes)
            {
                switch (attribute.Key.LocalName.n22FA)
                {
                    case 80://algn

                        style.Set(Keys.Alignment, ConvertToAlignment(attribute.Value.Type));

                        break;

                    case 2532://marL

                        // Margins go through convert, so a non-number value is stored as 0 and a
                        // number is divided by n62E7.n642A.
                        style.Set(Keys.n639C, convert(attribute.Value));

                        break;

                    case 2539://marR

                        style.Set(Keys.n639D, convert(attribute.Value));

                        break;

                    case 2098://lvl

                        // Level is read as a plain number, without the unit division used for the
                        // margins.
                        var lvl = attribute.Value is NumberAttribute ? ((NumberAttribute)attribute.Value).Number : 0d;
                        style.Set(Keys.n6471, lvl);

                        break;

                    case 2467://indent
                        // The indent is read through n3F84 from the node rather than from
                        // attribute.Value, then truncated to int, so 12.7 is stored as 12.
                        style.Set(Keys.n63A8, (int)n3F84(node, 2467));
                        break;


                }
            }

            foreach (DocNode child in node.n22F9)
            {
                var type = child.Name.n4213;

                switch (type)
                {
                    case 541:
                        ApplyLineFormat(child, style);

                        break;

                    case 547:
                        style.Set(StyleKeys.TextCaps, n3F96(child, 670));
                        break;

                    case 548://solidFill
                        // ShadingColor is set to null when ReadColor finds no color.
                        style.Set(StyleKeys.ShadingColor, ReadColor(child));
                        break;

                    case 549:
                        style.Set(StyleKeys.AllCaps, true);
                        break;
                    case 550://latin face
                        style.Set(StyleKeys.FontFamily, ResolveTypeface(child));
                        break;
                    case 551:
                        style.Set(StyleKeys.SmallCaps, true);
                        break;


                    case 559://None
                        style.Set(StyleKeys.TextCaps, "none");
                        break;
                    case 560:
                        // LetterSpacing is divided by 100000 (50000 gives 0.5), while
                        // BaselinePercent in the next case is divided only by 100 (30000 gives
                        // 300).
                        style.Set(StyleKeys.LetterSpacing, n3F84(child, 4587) / 1000d / 100d);
                        break;
                    case 561:
                        style.Set(StyleKeys.BaselinePercent, n3F84(child, 4587) / 100d);
                        break;
                    case 562:
                        style.Set(StyleKeys.Subscript, true);
                        break;

                    case 546:
                        ApplyLineSpc(child, style);
                        break;

                    case 1151:// defRPr
                        // Run defaults are read into this same style object, so run keys and
                        // paragraph keys end up side by side in one Style.
                        ReadRunProperties(child, style);
                        break;

                    // Each of the three tab-like children writes its two numbers to its own pair
                    // of keys; the divisors are in ApplyTabs.
                    case 3989:
                        ApplyTabs(child, style, Keys.n63A1, Keys.n63A0);
                        break;

                    case 3990:
                        ApplyTabs(child, style, Keys.n639F, Keys.n639E);
                        break;

                    case 2420:
                        ApplyTabs(child, style, Keys.n63D3, Keys.n636A);
                        break;

                }

            }
        }

        private void ApplyLineSpc(DocNode lineSpc, Style style)
        {
        }

        private void ApplyLineFormat(DocNode node, Style style)
        {
            // Starts from the zeroed struct, so a missing width stays 0 and a missing type keeps
            // its default. The format is stored even when no attribute matched.
            LineFormat format = default(LineFormat);
            foreach (var attribute in node.Attributes)
            {
                switch (attribute.Key.n4213)
                {
                    case 4051:
                        // Truncated to int, so 9.6 is stored as 9.
                        format.Width = (int)n3F84(node, attribute.Key.n22FA);
                        break;
                    case 4472:
                        format.Type = n607B(node, attribute.Key.n22FA);
                        break;
                }
            }
            style.Set(StyleKeys.LineFormatKey, format);
        }

        /// <summary>
        /// Reads a vertical alignment and four lengths through convert. A NaN result is stored as
        /// 0, and a non-number value is already 0 from convert. A 2821 child is handed to
        /// ApplyScale.
        /// </summary>
        public void ReadSpacingProperties(DocNode node, Style style)
        {
            double val;
            foreach (var attribute in node.Attributes)
            {
                switch (attribute.Key.n4213)
                {
                    case 140:
                        style.Set(Keys.n6163, ConvertToVerticalAlignment(attribute.Value.Type));
                        break;
                    case 2387:
                        val = convert(attribute.Value);
                        val = Double.IsNaN(val) ? 0d : val;
                        style.Set(Keys.n639A, val);
                        break;
                    case 3526:
                        val = convert(attribute.Value);
                        val = Double.IsNaN(val) ? 0d : val;
                        style.Set(Keys.n6398, val);
                        break;
                    case 4386:
                        val = convert(attribute.Value);
                        val = Double.IsNaN(val) ? 0d : val;
                        style.Set(Keys.n6397, val);
                        break;
                    case 388:
                        val = convert(attribute.Value);
                        val = Double.IsNaN(val) ? 0d : val;
                        style.Set(Keys.n6399, val);
                        break;
                }
            }

            foreach (DocNode child in node.n22F9)
            {
                if (child.Name.n4213 == 2821)
                {
                    ApplyScale(child, style);
                }
            }
        }

        /// <summary>
        /// Both scales are divided by 100000, so 90000 gives 0.9. An attribute that is absent is
        /// not written.
        /// </summary>
        private void ApplyScale(DocNode node, Style style)
        {
            foreach (var attribute in node.Attributes)
            {
                switch (attribute.Key.n4213)
                {
                    case 1720:
                        style.Set(StyleKeys.PrimaryScale, n3F84(node, 1720) / 1000d / 100d);
                        break;
                    case 2421:
                        style.Set(StyleKeys.SecondaryScale, n3F84(node, 2421) / 1000d / 100d);
                        break;
                }
            }
        }

        private VerticalAlignment ConvertToVerticalAlignment(int kind)
        {
            // Codes 1, 2 and 3 and any unlisted code all give Center; only 4 and 5 map to Top and
            // Bottom.
            switch (kind)
            {
                case 5:
                    return VerticalAlignment.Bottom;
                case 4:
                    return VerticalAlignment.Top;
                case 1:
                case 2:
                case 3:
                    return VerticalAlignment.Center;
                default:
                    return VerticalAlignment.Center;
            }
        }

        private void ApplyTabs(DocNode node, Style style, Key<double> pixelName, Key<double> pointName)
        {
            // A 3993 child is divided by 100000 into pixelName (250000 gives 2.5), and a 3994
            // child is divided by 100 into pointName (1200 gives 12). Each matching child calls
            // Set again on its key.
            foreach (DocNode child in node.n22F9)
            {
                switch (child.Name.n4213)
                {
                    case 3993:
                        style.Set(pixelName, n3F84(child, 4587) / 1000d / 100d);
                        break;
                    case 3994:
                        style.Set(pointName, n3F84(child, 4587) / 100d);
                        break;
                }
            }

        }

        private double convert(IAttribute value)
        {
            // Returns 0 for anything that is not a NumberAttribute, including null, because an
            // is-test is false for null.
            if (value is NumberAttribute == false)
                return 0d;

            return ((NumberAttribute)value).Number / n62E7.n642A;

        }



        private TextAlignment ConvertToAlignment(int kind)
        {
            // Any unlisted code falls back to Left, the same result as 4; codes 1, 2, 3 and 6 all
            // map to n3F9F.
            switch (kind)
            {
                case 7:
                    return TextAlignment.Center;
                case 1:
                case 2:
                case 3:
                case 6:
                    return TextAlignment.n3F9F;
                case 4:
                    return TextAlignment.Left;
                case 5:
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Left;
            }
        }

        #endregion

        #region --> Paragraph <--

        public void ReadTextDecorations(DocNode node, Style style)
        {
            // Builds a bit mask from six attributes, each of which adds its bits only when present
            // with Type 1. The mask is always stored, as 0 when nothing applies. Example: 1631 and
            // 319 both at Type 1 give 2048 | 192 = 2240, and all six give 4080.
            int flags = 0;
            IAttribute attribute = null;

            if ((attribute = node.Attributes[1631]) != null)
            {
                flags |= attribute.Type == 1 ? 2048 : 0;
            }
            if ((attribute = node.Attributes[2271]) != null)
            {
                flags |= attribute.Type == 1 ? 1024 : 0;
            }
            if ((attribute = node.Attributes[1620]) != null)
            {
                flags |= attribute.Type == 1 ? 512 : 0;
            }
            if ((attribute = node.Attributes[2263]) != null)
            {
                flags |= attribute.Type == 1 ? 256 : 0;
            }
            if ((attribute = node.Attributes[319]) != null)
            {
                // 192 and 48 each set two adjacent bits (128+64 and 32+16), unlike the single bits
                // above.
                flags |= attribute.Type == 1 ? 192 : 0;
            }
            if ((attribute = node.Attributes[322]) != null)
            {
                flags |= attribute.Type == 1 ? 48 : 0;
            }
            style.Set(Keys.n6479, flags);

            // The ToString of the first child of the 620761229 child names a preset in
            // _converter.n62E7.n629F. On a match, this style is resolved first and then takes the
            // preset's StateStyles.
            var presetGeom = node.n60B2(620761229);
            if(presetGeom != null)
            {
                var prstVal = presetGeom.n22F9[0].ToString();
                Style prstStyle;
                if (_converter.n62E7.n629F.TryGetValue(prstVal, out prstStyle))
                {
                    style.Resolve();
                    style.StateStyles = prstStyle.StateStyles;
                }
            }

        }

        #endregion

        public void ReadEmuLength(DocNode xfrm)
        {
            // Writes into the node's own n60A7 style rather than into a passed-in one. The 1892
            // attribute is divided by 12700, the number of EMUs in one point, so 25400 gives 2.
            xfrm.n60A7.Set(Keys.n6164, (xfrm.Attributes[1892] as NumberAttribute).Number / 12700d);
        }

        public void ReadBorders(DocNode ln, Style style)
        {
            // Each child names one edge or the fill. Code 2417 and any unlisted code leave side at
            // default(Edge), so they fall through to the 3929 fill check.
            foreach (DocNode child in ln.n22F9)
            {
                Edge side = default(Edge);

                int localName = child.Name.n4213;
                switch (localName)
                {
                    case 2413:
                        side = Edge.Bottom;

                        break;
                    case 2416:
                        side = Edge.Left;

                        break;
                    case 2418:
                        side = Edge.Right;

                        break;
                    case 2423:
                        side = Edge.Top;

                        break;
                    case 2417:

                        break;
                }

                if (side != default(Edge))
                {
                    BorderFormat border = new BorderFormat();
                    if (child.Attributes[4672] != null)
                    {
                        // Width is converted from EMUs to eighths of a point: 12700 EMUs make one
                        // point, so 9525 gives 0.75 pt × 8 = 6.
                        border.n62C1 = (child.Attributes[4672] as NumberAttribute).Number * 8.0 / 12700.0;
                    }
                    else border.n62C1 = 0;

                    var vline_solidFill = child.n60B2(620760921);
                    // An edge child without its 620760921 fill child is skipped, so no border is
                    // stored for that side.
                    if (vline_solidFill == null)
                    {
                        continue;
                    }
                    border.Color = ReadColor(vline_solidFill);

                    var vline_prstDash = child.n60B2(620760302);
                    if (vline_prstDash != null)
                    {

                        var typeValue = vline_prstDash.Attributes[4587];

                        // Several dash names share a numeric code (51, 57, 58 and 59), and "solid"
                        // uses 139 like the "single" fallback; only the name string differs.
                        switch (typeValue.Type)
                        {
                            case 11: border.Type = new BorderStyleAttribute(51, "dash"); break;
                            case 1: border.Type = new BorderStyleAttribute(57, "dashDot"); break;
                            case 2: border.Type = new BorderStyleAttribute(59, "dot"); break;
                            case 3: border.Type = new BorderStyleAttribute(51, "lgDash"); break;
                            case 4: border.Type = new BorderStyleAttribute(57, "lgDashDot"); break;
                            case 5: border.Type = new BorderStyleAttribute(58, "lgDashDotDot"); break;
                            case 6: border.Type = new BorderStyleAttribute(139, "solid"); break;
                            case 7: border.Type = new BorderStyleAttribute(51, "sysDash"); break;
                            case 8: border.Type = new BorderStyleAttribute(57, "sysDashDot"); break;
                            case 9: border.Type = new BorderStyleAttribute(58, "sysDashDotDot"); break;
                            case 10: border.Type = new BorderStyleAttribute(59, "sysDot"); break;
                        }
                    }

                    // With no prstDash child, or with an unlisted Type, the border falls back to
                    // single.
                    if (border.Type == null)
                    {
                        border.Type = new BorderStyleAttribute(139, "single");
                    }

                    switch (side)
                    {
                        case Edge.Bottom:
                            style.Set(Keys.n6159, border);
                            break;
                        case Edge.Left:
                            style.Set(Keys.n6158, border);
                            break;
                        case Edge.Right:
                            style.Set(Keys.n615A, border);
                            break;
                        case Edge.Top:
                            style.Set(Keys.n615B, border);
                            break;
                    }

                }
                else if (child.Name.LocalName.n22FA == 3929) //solidFill
                {
                    style.Set(Keys.n6173, ReadColor(child));
                }
            }

        }

        public Dictionary<int, Style> ReadStyles(DocNode textStyle)
        {
            // Maps each level child to an index: 1149 gives -1, and lvl1 to lvl9 give 0 to 8.
            // Children with n3104 equal to 1520 are skipped before parsing. Other unmapped
            // children are parsed but dropped through the -2 sentinel. Dictionary.Add throws
            // ArgumentException when two children map to the same index.
            Dictionary<int, Style> styles = new Dictionary<int, Style>();
            foreach (DocNode level in textStyle.n22F9)
            {
                if (level.n3104 != 1520)
                {
                    // The Style is built from the level node cast to XmlNode and then filled by
                    // ReadParagraphStyle, so each level's line, tab and run children land in it.
                    var style = new Style((XmlNode) level);
                    ReadParagraphStyle(level, style);

                    int indentStyle = -2;
                    switch (level.n3104)
                    {
                        case 1149:
                            indentStyle = -1;
                            break;
                        case 2468: //lvl1
                            indentStyle = 0;
                            break;
                        case 2469: //lvl2
                            indentStyle = 1;
                            break;
                        case 2470: //lvl3
                            indentStyle = 2;
                            break;
                        case 2471: //lvl4
                            indentStyle = 3;
                            break;
                        case 2472: //lvl5
                            indentStyle = 4;
                            break;
                        case 2473: //lvl6
                            indentStyle = 5;
                            break;
                        case 2474: //lvl7
                            indentStyle = 6;
                            break;
                        case 2475: //lvl8
                            indentStyle = 7;
                            break;
                        case 2476: //lvl9
                            indentStyle = 8;
                            break;
                    }
                    if (indentStyle != -2)
                    {
                        styles.Add(indentStyle, style);
                    }
                }
            }
            return styles;
        }


    }
}
