/*
 * Reads a parsed styles XML tree into Style objects and provides the readers that fill a Style
 * from paragraph, run, border and other property groups. ReadStyles first takes a colour scheme
 * from the resolver's theme content. It then reads the document defaults and every style element
 * in document order, and ResolveStyles finally links each stored style by id to its base, matched
 * or fallback style. During parsing, a reader links a style to a named style or to its type's
 * default only if that target was read earlier, so results depend on sheet order and on the style
 * table, typed defaults and document defaults held by the instance. InsertFieldContent uses the
 * list id and level that ReadIndentation stored to count list paragraphs and insert a list marker,
 * with tab stops, into a paragraph's content.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Rendering.Formatting;
using Dalronia.n60E9;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Styling
{
    /// <summary>
    /// Holds state across one ReadStyles call: the style table, the per-type default styles and the
    /// document defaults are all read back by the property readers. The same instance must
    /// therefore be used for a whole sheet and for any later reads that should link to it.
    /// </summary>
    internal class StyleSheetLoader
    {
        /// <summary>
        /// Keys used to index an element's Attributes collection, as in node.Attributes[AttrVal].
        /// An absent attribute comes back as null, which many readers test before casting.
        /// </summary>
        private const int AttrVal = 486543851;
        private const int AttrStyleId = 486543396;
        private const int AttrAltStyleId = 4133;
        private const int AttrType = 486543736;
        private const int AttrDefault = 486539976;
        private const int AttrWidth = 486543936;
        private const int AttrFill = 486540855;
        private const int AttrColor = 486540057;
        private const int AttrSize = 486543468;
        private const int AttrSpace = 486543220;
        private const int AttrShadow = 486541038;
        private const int AttrBefore = 486539613;
        private const int AttrAfter = 486539331;
        private const int AttrLine = 486541620;
        private const int AttrLineRule = 486541637;
        private const int AttrAfterLines = 486539334;
        private const int AttrBeforeLines = 486539615;
        private const int AttrBeforeAutospacing = 486539614;
        private const int AttrAfterAutospacing = 486539332;
        private const int AttrLeft = 486541572;
        private const int AttrRight = 486542784;
        private const int AttrFirstLine = 486541169;
        private const int AttrHanging = 486540890;
        private const int AttrPos = 486542479;
        private const int AttrLeader = 486541563;
        private const int AttrBrackets = 486540651;
        private const int AttrAscii = 486539489;
        private const int AttrAsciiTheme = 486539490;
        private const int AttrEastAsia = 486541174;
        private const int AttrComplexScript = 486540236;
        private const int AttrHeightRule = 486541273;
        /// <summary>
        /// Element keys: the first two form the path SelectSingleNode follows from a paragraph to
        /// its run-property element. SectionPropertiesElement is compared with Name.FullKey, and
        /// TabElementKey with ElementKey and Name.LocalName.Key.
        /// </summary>
        private const int ParagraphPropertiesElement = 486542488;
        private const int RunPropertiesElement = 486542831;
        private const int SectionPropertiesElement = 443;
        private const int TabElementKey = 4210;
        /// <summary>
        /// Border type codes read from a border's val attribute. ReadBorder skips size, space,
        /// shadow and colour for NilBorder and, when replaceNone is set, rewrites NoneBorder to
        /// NilBorder.
        /// </summary>
        private const int NilBorder = 106;
        private const int NoneBorder = 107;

        /// <summary>
        /// Every style element read so far, keyed by its style id; a later element with the same id
        /// replaces the earlier entry. Name lookups during parsing only see entries already added.
        /// </summary>
        Dictionary<string, Style> styles;

        /// <summary>
        /// Built by ReadDocumentDefaults; it stays null if the sheet has no defaults element, and
        /// fallbacks assigned from it are then null too.
        /// </summary>
        Style documentDefaults;

        /// <summary>
        /// Supplies the element names, the count attribute key and the numbering context that
        /// InsertFieldContent uses when it builds marker elements.
        /// </summary>
        StyleContext context;

        /// <summary>
        /// Source of the content entries searched for a theme, the list counters, the marker level
        /// definitions and pictures, and the helpers that build content nodes. ReadStyles and
        /// InsertFieldContent dereference it, so it has to come from the two-argument constructor.
        /// </summary>
        BorderResolver resolver;

        /// <summary>
        /// Colour scheme taken from the first theme entry; ReadFonts reads its major and minor
        /// Latin fonts for theme font attributes.
        /// </summary>
        internal ColorScheme Theme;

        /// <summary>
        /// Only creates the style table; context and resolver stay null, so ReadStyles cannot be
        /// called on an instance built this way.
        /// </summary>
        public StyleSheetLoader()
        {
            styles = new Dictionary<string, Style>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the style table exists before any reader
        /// runs.
        /// </summary>
        public StyleSheetLoader(StyleContext context, BorderResolver resolver)
            : this()
        {
            this.context = context;
            this.resolver = resolver;
        }

        /// <summary>
        /// Reads a whole styles element. The theme is converted first because run properties with
        /// theme font attributes look up fonts in Theme while the styles are being parsed.
        /// </summary>
        public void ReadStyles(XmlNode stylesNode)
        {
            // Only the first entry whose content has type Theme is converted, since the break ends
            // the search. Without a content root, Theme keeps its current value.
            if (this.resolver.contentRoot != null)
            {
                ColorConversions conversions;
                
                foreach (var item in resolver.contentRoot.Entries)
                {
                    if (item.Value.GetContent() != null)
                    {
                        if (item.Value.GetContent().Type == ContentType.Theme)
                        {
                            conversions = new ColorConversions();
                            Theme = conversions.ToColorScheme((StyledElement)item.Value.GetContent().Data);
                            break;
                        } 
                    }
                }
            }
            // Children are handled in document order, so a style can only link by name to styles
            // and type defaults that appear before it. Children with other keys are skipped.
            foreach (var element in stylesNode.ChildNodes)
            {
                switch (element.Name.LocalName.Key)
                {
                    case 1277:
                        ReadDocumentDefaults(element);
                        break;
                    case 4127:
                        ReadStyle(element);
                        break;
                }
            }
            // Runs once every style is in the table, so the links it sets by id no longer depend
            // on document order.
            ResolveStyles();
        }

        /// <summary>
        /// Links each stored style by id after parsing. A linked id sets BaseStyleProperty, and a
        /// style name other than the style's own key sets MatchStyleProperty; otherwise the
        /// document defaults become FallbackStyleProperty. An id that is not in the table makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private void ResolveStyles()
        {
            foreach (var style in styles)
            {
                if (style.Value.Get<string>(Keys.LinkedStyle) != null)
                {
                    style.Value.BaseStyleProperty = styles[style.Value.Get<string>(Keys.LinkedStyle)];
                }
                else
                {
                    style.Value.BaseStyleProperty = null;
                }
                // The comparison with style.Key keeps a style whose name equals its own id from
                // matching itself. In that case, or with no name, the style falls back to
                // documentDefaults. The match branch leaves any fallback set during parsing
                // unchanged.
                if (style.Value.Get<string>(Keys.StyleName) != null && style.Value.Get<string>(Keys.StyleName) != style.Key)
                {
                    style.Value.MatchStyleProperty = styles[style.Value.Get<string>(Keys.StyleName)];
                }
                else
                {
                    style.Value.FallbackStyleProperty = documentDefaults;
                }
            }
        }

        public StyleContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Default style for each StyleType, filled by ReadStyle from style elements whose default
        /// attribute is on. The readers use these defaults as fallbacks for styles that carry no
        /// id.
        /// </summary>
        public Dictionary<StyleType, Style> TypedStyles
        {
            get { return typedStyles; }
        }

        /// <summary>
        /// Starts with room for six entries; a later default style of the same type replaces the
        /// entry.
        /// </summary>
        Dictionary<StyleType, Style> typedStyles = new Dictionary<StyleType, Style>(6);

        public Dictionary<int, Style> IndexedStyles
        {
            get { return indexedStyles; }
        }

        Dictionary<int, Style> indexedStyles = new Dictionary<int, Style>();
        #region Parsing

        /// <summary>
        /// Builds one Style from a style element and stores it under its id. The id comes from
        /// AttrStyleId, or from AttrAltStyleId when the first is absent. An element with neither
        /// attribute makes the ToString call on a null reference throw.
        /// </summary>
        private void ReadStyle(XmlNode styleNode)
        {
            var styleId = styleNode.Attributes[AttrStyleId] == null ? styleNode.Attributes[AttrAltStyleId].ToString() : styleNode.Attributes[AttrStyleId].ToString();
            var style = new Style();

            // StyleId is set before any child is read; the readers test for this key and skip the
            // default-type fallback for named styles.
            style.Set< string>(Keys.StyleId, styleId);
            // A missing type attribute gives StyleType value 2.
            style.Type = (StyleType)((styleNode.Attributes[AttrType] == null) ? 2 : ((BorderStyleAttribute)styleNode.Attributes[AttrType]).Type);
            // The default attribute counts only when its value is 4, the same value ReadOnOff
            // treats as on. Such a style becomes the fallback for its type in all later reads and
            // is flagged IsBlock.
            if (styleNode.Attributes[AttrDefault] != null && ((BorderStyleAttribute)styleNode.Attributes[AttrDefault]).Type == 4)
            {
                typedStyles[style.Type] = style;
                style.IsBlock = true;
            }

            // Each recognised property group is read into the same Style, so a later group can
            // overwrite a key that an earlier one set.
            foreach (var child in styleNode.ChildNodes)
            {
                switch (child.Name.LocalName.Key)
                {
                    case 4279:
                        ReadStyleProperties(style, child, false);
                        break;
                    case 4291:
                        ReadConditionalStyle(style, child);
                        break;
                    case 3224:
                        ReadParagraphProperties(child, null, style);
                        break;
                    case 3567:
                        ReadRunProperties(child, style);
                        break;
                    case 4300:
                        ReadSpacingProperties(child, style);
                        break;
                    case 4446:
                        ReadPageProperties(child, style);
                        break;
                    // The val attribute names the linked style; ResolveStyles turns this name into
                    // BaseStyleProperty once all styles are read.
                    case 329:
                        style.Set<string>(Keys.LinkedStyle, child.Attributes[AttrVal].ToString());
                        break;
                }
            }
            // The style is stored only after its children are parsed, so name lookups inside its
            // own properties cannot find it unless an earlier style had the same id.
            styles[styleId] = style;
        }

        /// <summary>
        /// Reads one property group into style, setting one key per recognised child and skipping
        /// the rest.
        /// </summary>
        public void ReadSpacingProperties(XmlNode propertiesNode, Style style)
        {
            foreach (var child in propertiesNode.ChildNodes)
            {
                switch (child.Name.LocalName.Key)
                {
                    case 761:
                        {
                            // GetLength returns a double, and the cast truncates it toward zero.
                            int span = (int)((StyledElement)child).GetLength(AttrVal);
                            style.Set<int>(Keys.GridSpan,  span);
                            break;
                        }
                    // Border sides go to level-specific keys when the style carries a Condition,
                    // which ReadConditionalStyle sets before it calls this reader.
                    case 4297:
                        ReadBorderSides(child, style);
                        break;
                    case 3749:
                        style.Set<ColorValue>(Keys.CellShading, ReadShading(child));
                        break;
                    // The width is divided by 20, so 2880 gives 144.
                    case 4270:
                        style.Set<double>(Keys.Size, ((StyledElement)child).GetLength(AttrWidth)/20);
                        break;
                    case 4304:
                        // ReadLength keeps the unit, so percent and auto widths are stored as such
                        // instead of being converted to points.
                        style.Set<LengthAttribute>(Keys.CellWidth,  ReadLength(child));
                        break;
                    case 4299:
                        ReadCellPadding(style, child);
                        break;
                    // The enum values here and in the next case are taken straight from the
                    // attribute's Type, with no range check.
                    case 4334:
                        style.Set<TextFlow>(Keys.TextFlow,  (TextFlow)child.Attributes[AttrVal].Type);
                        break;
                    case 4597:
                        style.Set<VerticalAlignment>(Keys.VerticalAlign,  (VerticalAlignment)child.Attributes[AttrVal].Type);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Turns a shading element into one colour. The fill defaults to (1,1,1) when absent or of
        /// attribute type 1, and the pattern colour defaults to three zero components. The val
        /// attribute chooses a pattern whose ratio blends the two colours.
        /// </summary>
        private ColorValue ReadShading(XmlNode shadingNode)
        {
            var fill = shadingNode.Attributes[AttrFill]==null || shadingNode.Attributes[AttrFill].Type==1 ? new ColorValue(0, ColorPalette.Instance, new double[] { 1, 1, 1 }) : ((ColorAttribute)shadingNode.Attributes[AttrFill]).Color;
            var color = ((shadingNode.Attributes[AttrColor] !=null && shadingNode.Attributes[AttrColor].Type !=1) ? ((ColorAttribute)shadingNode.Attributes[AttrColor]).Color : new ColorValue(ColorPalette.Instance, new double[3]));
            int pattern = (shadingNode.Attributes[AttrVal] ==null ? 0 : shadingNode.Attributes[AttrVal].Type);
            // Each listed pattern maps to the share of the pattern colour in the result. For
            // example, value 10 gives 0.25, so a (1,1,1) fill with a zero pattern colour yields
            // 0.75 in each component.
            double ratio = 0;
            switch (pattern)
            {
                case 6:
                    ratio = 0.1;
                    break;
                case 7:
                    ratio = 0.125;
                    break;
                case 8:
                    ratio = 0.15;
                    break;
                case 9:
                    ratio = 0.2;
                    break;
                case 10:
                    ratio = 0.25;
                    break;
                case 11:
                    ratio = 0.3;
                    break;
                case 12:
                    ratio = 0.35;
                    break;
                case 13:
                    ratio = 0.375;
                    break;
                case 14:
                    ratio = 0.4;
                    break;
                case 15:
                    ratio = 0.45;
                    break;
                case 16:
                    ratio = 0.05;
                    break;
                case 17:
                    ratio = 0.5;
                    break;
                case 18:
                    ratio = 0.55;
                    break;
                case 19:
                    ratio = 0.6;
                    break;
                case 20:
                    ratio = 0.625;
                    break;
                case 21:
                    ratio = 0.65;
                    break;
                case 22:
                    ratio = 0.7;
                    break;
                case 23:
                    ratio = 0.75;
                    break;
                case 24:
                    ratio = 0.8;
                    break;
                case 25:
                    ratio = 0.85;
                    break;
                case 26:
                    ratio = 0.875;
                    break;
                case 27:
                    ratio = 0.9;
                    break;
                case 28:
                    ratio = 0.95;
                    break;
                // Value 30 gives ratio 1.0, so the result equals the pattern colour.
                case 30:
                    ratio = 1.0;
                    break;
                // Any other value, including a missing val read as 0, returns the fill alone
                // without blending.
                default:
                    return fill;
                }
            return BlendColors(ratio, fill, color);
            }

        /// <summary>
        /// Mixes each component linearly as (1 - ratio) * background + ratio * foreground, over the
        /// first three components only. Ratio 0 returns the background values and ratio 1 the
        /// foreground values. Both inputs need at least three components.
        /// </summary>
        private ColorValue BlendColors(double ratio, ColorValue background, ColorValue foreground)
        {
            return new ColorValue(
                ColorPalette.Instance,
                new double[]
                {
                    (1.0 - ratio) * background.Components[0] + ratio * foreground.Components[0],
                    (1.0 - ratio) * background.Components[1] + ratio * foreground.Components[1],
                    (1.0 - ratio) * background.Components[2] + ratio * foreground.Components[2]
                });
            }

        /// <summary>
        /// Reads a conditional formatting block into its own Style and stores it in
        /// style.StateStyles at the index given by its condition type. A second block with the same
        /// condition replaces the first.
        /// </summary>
        private void ReadConditionalStyle(Style style, XmlNode conditionNode)
        {
            var conditional = new Style();
            // Condition is set first because ReadBorderSides, reached through
            // ReadSpacingProperties, reads it to route borders to the level keys. The type
            // attribute must be present, or reading .Type on the null result throws.
            conditional.Set<ConditionType>(Keys.Condition, (ConditionType)((BorderStyleAttribute)conditionNode.Attributes[AttrType]).Type);
            // Conditional styles are always table-typed, whatever the owning style's type.
            conditional.Type = StyleType.Table;
            // Reads the same groups as ReadStyle except page properties, linked styles and nested
            // conditions.
            foreach (var child in conditionNode.ChildNodes)
            {
                switch (child.Name.LocalName.Key)
                {
                    case 4279:
                        ReadStyleProperties(conditional, child, false);
                        break;
                    case 3224:
                        ReadParagraphProperties(child, null, conditional);
                        break;
                    case 3567:
                        ReadRunProperties(child, conditional);
                        break;
                    case 4300:
                        ReadSpacingProperties(child, conditional);
                        break;
                }
            }
            // The enum value is used directly as the array index, so StateStyles must be large
            // enough for every condition value that occurs.
            style.StateStyles[(int)conditional.Get<ConditionType>(Keys.Condition)] = conditional;
            }

        /// <summary>
        /// Converts a width element into a NumberAttribute according to its type attribute, which
        /// must exist. Type 2 divides the width by 20 and marks it as points, so 1440 gives 72.
        /// Type 4 divides by 50 and marks it as a percent, so 5000 gives 100. Type 3 and any other
        /// value give NaN with no unit.
        /// </summary>
        internal NumberAttribute ReadLength(XmlNode lengthNode)
        {
            var unitType = lengthNode.Attributes[AttrType].Type;
            
            switch (unitType)
            {
                case 2://dxa
                    return new NumberAttribute(((NumberAttribute)lengthNode.Attributes[AttrWidth]).Number / 20.0, LengthUnit.Point);
                case 4://pct
                    return new NumberAttribute(((NumberAttribute)lengthNode.Attributes[AttrWidth]).Number / 50.0, LengthUnit.Percent);
                case 3://auto
                default:
                    return new NumberAttribute(Double.NaN, LengthUnit.None);
            }
        }

        /// <summary>
        /// Reads a style-property group; replaceNone is passed on to ReadBorderLines so that none
        /// borders become nil, and it also turns off the table fallback at the end.
        /// </summary>
        public void ReadStyleProperties(Style style, XmlNode propertiesNode, bool replaceNone)
        {
            foreach (StyledElement child in (propertiesNode.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    // Stores the referenced name and links to that style only if it has already
                    // been read; for styles in the table, ResolveStyles repeats the link once all
                    // are loaded.
                    case 4288:
                        style.Set<string>(Keys.StyleName, child.Attributes[AttrVal].ToString());
                        var styleName = style.Get<string>(Keys.StyleName);
                        if (styles.ContainsKey(styleName) && styles[style.Get<string>(Keys.StyleName)] != null)
                        {
                            style.MatchStyleProperty = styles[style.Get<string>(Keys.StyleName)];
                        }
                        break;
                    case 4270:
                        // The width is divided by 20, as in the other size readers, so 1440 becomes 72.
                        style.Set<double>(Keys.Size,  child.GetLength(AttrWidth)/20.0);
                        break;
                    case 4293:
                        style.Set<LengthAttribute>(Keys.TableIndent,  ReadLength(child));
                        break;
                    case 4268:
                        ReadBorderLines(child, style, replaceNone);
                        break;
                    // The flag is set only when the attribute exists, and it is true only for
                    // attribute type 1.
                    case 4275:
                        if (child.Attributes[AttrType] != null)
                        {
                            style.Set<bool>(Keys.TableLookFlag,  (child.Attributes[AttrType].Type == 1));
                        }
                        break;
                    case 2204:
                        style.Set<TextAlignment>(Keys.TableAlignment,  (TextAlignment)child.Attributes[AttrVal].Type);
                        break;
                    case 4269:
                        ReadCellMargins(style, child);
                        break;
                    case 4276:
                        style.Set<int>(Keys.BandFlags,  ReadBandFlags(child));
                        break;
                    // A missing val counts as on, through ReadOnOff.
                    case 382:
                        style.Set<bool>(Keys.AutoFit,  ReadOnOff(child));
                        break;
                    default:
                        break;
                }
            }
            // A style read outside a style element (no StyleId) and not already matched falls back
            // to the default table style. This does not happen when replaceNone is set, when the
            // style is that default itself, or when it is the document defaults.
            if (!replaceNone && !style.ContainsKey<string>(Keys.StyleId) && style.MatchStyleProperty == null && typedStyles.ContainsKey(StyleType.Table) && !ReferenceEquals(style, typedStyles[StyleType.Table]) && !ReferenceEquals(style, documentDefaults))
            {
                style.FallbackStyleProperty = typedStyles[StyleType.Table];
            }
        }

        /// <summary>
        /// Rebuilds band flags from the val number. It starts at 0xff and sets 0x800, 0x400, 0x200
        /// and 0x100 for input bits 0x20, 0x40, 0x80 and 0x100. It then clears 0x30 if bit 0x200 is
        /// set and 0xC0 if bit 0x400 is set. For example, val 0x04A0 gives 0xff | 0x800 | 0x200 =
        /// 0xAFF, and clearing 0xC0 leaves 0xA3F.
        /// </summary>
        private int ReadBandFlags(XmlNode lookNode)
        {
            // The val is read as a length and truncated to int, so it must hold the bit pattern as
            // a plain number.
            var look = (int)((StyledElement)lookNode).GetLength(AttrVal);
            int flags = 0xff;
            flags|=(look &0x0020) == 0 ? 0: 0x800;
            flags |= (look & 0x0040) == 0 ? 0 : 0x400;
            flags |= (look & 0x0080) == 0 ? 0 : 0x200;
            flags |= (look & 0x0100) == 0 ? 0 : 0x100;
            flags &= (look & 0x0200) == 0 ? 0xffff : 0xffcf;
            flags &= (look & 0x0400) == 0 ? 0xffff : 0xff3f;
            
            return flags;
        }
        /// <summary>
        /// Reads up to four margin sides as point values; each side is stored only if its child is
        /// present.
        /// </summary>
        private void ReadCellMargins(Style style, XmlNode marginsNode)
        {
            foreach (var child in (marginsNode.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    case 4405:
                        style.Set<double>(Keys.MarginTop,  ReadLength(child).Points);
                        break;
                    case 520:
                        style.Set<double>(Keys.MarginBottom,  ReadLength(child).Points);
                        break;
                    case 2308:
                        style.Set<double>(Keys.MarginLeft,  ReadLength(child).Points);
                        break;
                    case 3520:
                        style.Set<double>(Keys.MarginRight,  ReadLength(child).Points);
                        break;
                }
            }
        }
        /// <summary>
        /// Uses the same side keys as ReadCellMargins but writes to the padding keys.
        /// </summary>
        private void ReadCellPadding(Style style, XmlNode paddingNode)
        {
            foreach (var child in (paddingNode.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    case 4405:
                        style.Set<double>(Keys.PaddingTop,  ReadLength(child).Points);
                        break;
                    case 520:
                        style.Set<double>(Keys.PaddingBottom,  ReadLength(child).Points);
                        break;
                    case 2308:
                        style.Set<double>(Keys.PaddingLeft,  ReadLength(child).Points);
                        break;
                    case 3520:
                        style.Set<double>(Keys.PaddingRight,  ReadLength(child).Points);
                        break;
                }
            }
        }
        /// <summary>
        /// Collects up to six sides, including the two inside borders, into a new Borders. Sides
        /// missing from the element stay as the Borders constructor left them, and a repeated side
        /// keeps the last one read.
        /// </summary>
        public Borders ReadBorders(XmlNode bordersNode)
        {
            var result = new Borders();
            foreach (var borders in (bordersNode.ChildNodes))
            {
                switch (borders.Name.LocalName.Key)
                {
                    case 4405:
                        result.Top = ReadBorder(borders);
                        break;
                    case 520:
                        result.Bottom = ReadBorder(borders);
                        break;
                    case 3520:
                        result.Right = ReadBorder(borders);
                        break;
                    case 2308:
                        result.Left = ReadBorder(borders);
                        break;
                    case 323:
                        result.InsideVertical = ReadBorder(borders);
                        break;
                    case 361:
                        result.InsideHorizontal = ReadBorder(borders);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when 1 &lt;&lt; (12 - condition) falls inside the mask 3120 (0xC30), which
        /// happens for condition values 1, 2, 7 and 8. For example, condition 2 gives 1 &lt;&lt; 10
        /// = 1024, which is inside the mask.
        /// </summary>
        private bool IsOuterBorder(int condition)
        {
            var innerBorders = 1 << (12 - condition);
            var outerBorders = 3120;
            return ((outerBorders & innerBorders)!=0);
        }

        /// <summary>
        /// Uses the same shift as IsOuterBorder against 960 (0x3C0) and returns true for condition
        /// values 3 to 6. Condition 4 gives 1 &lt;&lt; 8 = 256, which is inside the mask.
        /// </summary>
        private bool IsHorizontalBand(int condition)
        {
            var innerBorders = 1 << (12 - condition);
            var topAndBottomBorders = 960;
            return ((topAndBottomBorders & innerBorders) != 0);
        }
        /// <summary>
        /// Result of GetHeadingLevel; ReadBorderSides uses it to choose which set of border keys a
        /// conditional style's borders go to.
        /// </summary>
        public enum HeadingLevel
        {
            Level1,
            Level2,
            Level3,
            Level4,
            NoLevel
        }

        /// <summary>
        /// Maps a condition value to a level through the bit 1 &lt;&lt; (12 - condition). Values 1
        /// and 2 give Level1, 3 and 4 Level2, 7 and 8 Level3, and 5 and 6 Level4. Condition 0 gives
        /// bit 4096, outside every mask, so it returns NoLevel.
        /// </summary>
        public HeadingLevel GetHeadingLevel(int condition)
        {
            var bit = 1 << (12 - condition);
            var rowMask = 3072;
            var columnMask = 768;
            var evenBandMask = 192;
            var oddBandMask = 48;
            if ((bit & rowMask) != 0)
            {
                return HeadingLevel.Level1;
            }
            if ((bit & columnMask) != 0)
            {
                return HeadingLevel.Level2;
            }
            if ((bit & oddBandMask) != 0)
            {
                return HeadingLevel.Level3;
            }
            if ((bit & evenBandMask) != 0)
            {
                return HeadingLevel.Level4;
            }

            return HeadingLevel.NoLevel;
        }

        /// <summary>
        /// Reads cell border sides into style. If the style has a Condition, GetHeadingLevel picks
        /// a level and the sides go to that level's keys; without one, they go to the cell keys.
        /// Inside borders are ignored here.
        /// </summary>
        public void ReadBorderSides(XmlNode bordersNode, Style style)
        {
            object condition = null;
            HeadingLevel level = HeadingLevel.NoLevel;
            // Properties is read directly by key id, so the boxed value is cast back to
            // ConditionType before it becomes an int.
            if (style.Properties.TryGetValue(Keys.Condition.Id, out condition))
            {
                level = GetHeadingLevel((int)(ConditionType)condition);
            }
            BorderFormat top = null;
            BorderFormat left = null;
            BorderFormat bottom = null;
            BorderFormat right = null;
            BorderFormat firstDiagonal = null;
            BorderFormat secondDiagonal = null;
            foreach (var side in bordersNode.ChildNodes)
            {
                switch (side.Name.LocalName.Key)
                {
                    case 323:
                        break;
                    case 361:
                        break;
                    case 520:
                        bottom = ReadBorder(side);
                        break;
                    case 2308:
                        left = ReadBorder(side);
                        break;
                    case 2144:
                        firstDiagonal = ReadBorder(side);
                        break;
                    case 2145:
                        secondDiagonal = ReadBorder(side);
                        break;
                    case 3520:
                        right = ReadBorder(side);
                        break;
                    case 4405:
                        top = ReadBorder(side);
                        break;
                }
            }
            // Only sides present in the element are written, so missing sides keep whatever the
            // style already had. The diagonals are stored for the four levels but dropped in the
            // NoLevel case.
            switch (level)
            {
                case HeadingLevel.Level4:
                    if (left != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4LeftBorder,  left);
                    }
                    if (right != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4RightBorder,  right);
                    }
                    if (top != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4TopBorder,  top);
                    }
                    if (bottom != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4BottomBorder,  bottom);
                    }
                    if (firstDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4FirstDiagonal,  firstDiagonal);
                    }
                    if (secondDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level4SecondDiagonal,  secondDiagonal);
                    }
                    break;

                case HeadingLevel.Level3:
                    if (left != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3LeftBorder,  left);
                    }
                    if (right != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3RightBorder,  right);
                    }
                    if (top != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3TopBorder,  top);
                    }
                    if (bottom != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3BottomBorder,  bottom);
                    }
                    if (firstDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3FirstDiagonal,  firstDiagonal);
                    }
                    if (secondDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level3SecondDiagonal,  secondDiagonal);
                    }
                    break;

                case HeadingLevel.Level2:
                    if (left != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2LeftBorder,  left);
                    }
                    if (right != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2RightBorder,  right);
                    }
                    if (top != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2TopBorder,  top);
                    }
                    if (bottom != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2BottomBorder,  bottom);
                    }
                    if (firstDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2FirstDiagonal,  firstDiagonal);
                    }
                    if (secondDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level2SecondDiagonal,  secondDiagonal);
                    }
                    break;

                case HeadingLevel.Level1:
                    if (left != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1LeftBorder,  left);
                    }
                    if (right != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1RightBorder,  right);
                    }
                    if (top != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1TopBorder,  top);
                    }
                    if (bottom != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1BottomBorder,  bottom);
                    }
                    if (firstDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1FirstDiagonal,  firstDiagonal);
                    }
                    if (secondDiagonal != null)
                    {
                        style.Set<BorderFormat>(Keys.Level1SecondDiagonal,  secondDiagonal);
                    }
                    break;

                case HeadingLevel.NoLevel:
                    if (left != null)
                    {
                        style.Set<BorderFormat>(Keys.CellLeftBorder,  left);
                    }
                    if (right != null)
                    {
                        style.Set<BorderFormat>(Keys.CellRightBorder,  right);
                    }
                    if (top != null)
                    {
                        style.Set<BorderFormat>(Keys.CellTopBorder,  top);
                    }
                    if (bottom != null)
                    {
                        style.Set<BorderFormat>(Keys.CellBottomBorder,  bottom);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads border sides into the generic border keys and passes replaceNone through to
        /// ReadBorder. Inside borders are skipped, and a repeated side overwrites the earlier one.
        /// </summary>
        public void ReadBorderLines(XmlNode bordersNode, Style style, bool replaceNone)
        {
            foreach (var side in bordersNode.ChildNodes)
            {
                switch (side.Name.LocalName.Key)
                {
                    case 323:
                        break;
                    case 361:
                        break;
                    case 520:
                        style.Set<BorderFormat>(Keys.BottomBorder, (ReadBorder(side, replaceNone)));
                        break;
                    case 2308:
                        style.Set<BorderFormat>(Keys.LeftBorder, (ReadBorder(side, replaceNone)));
                        break;
                    case 2144:
                        style.Set<BorderFormat>(Keys.FirstDiagonalBorder, (ReadBorder(side, replaceNone)));
                        break;
                    case 2145:
                        style.Set<BorderFormat>(Keys.SecondDiagonalBorder, (ReadBorder(side, replaceNone)));
                        break;
                    case 3520:
                        style.Set<BorderFormat>(Keys.RightBorder, (ReadBorder(side, replaceNone)));
                        break;
                    case 4405:
                        style.Set<BorderFormat>(Keys.TopBorder, (ReadBorder(side, replaceNone)));
                        break;
                }
            }
        }

        /// <summary>
        /// Same as the two-argument form with replaceNone false, so none borders keep their type.
        /// </summary>
        public BorderFormat ReadBorder(XmlNode borderNode)
        {
            return ReadBorder(borderNode, false);
        }

        /// <summary>
        /// Builds a BorderFormat from a border element whose val attribute must be present. For
        /// every type except NilBorder, size and space are read and clamped at zero, shadow is on
        /// only for attribute type 4, and the colour comes from ReadColor. A nil border gets zero
        /// size and space, no shadow and colour (1,1,1).
        /// </summary>
        public BorderFormat ReadBorder(XmlNode borderNode, bool replaceNone)
        {
            var border = new BorderFormat();

            border.Type = (BorderStyleAttribute)borderNode.Attributes[AttrVal];
            if (border.Type.Type != NilBorder)
            {
                // Negative lengths are clamped to 0, so a size of -8 becomes 0.
                border.Size = (int)((StyledElement)borderNode).GetLength(AttrSize);
                if (border.Size < 0)
                {
                    border.Size = 0;
                }
                border.Space = (int)((StyledElement)borderNode).GetLength(AttrSpace);
                if (border.Space < 0)
                {
                    border.Space = 0;
                }
                border.Shadow = borderNode.Attributes[AttrShadow] != null && ((BorderStyleAttribute)borderNode.Attributes[AttrShadow]).Type == 4;
                border.Color = ReadColor(borderNode, AttrColor);
            }
            else
            {
                border.Size = 0.0;
                border.Space = 0.0;
                border.Shadow = false;
                border.Color = new ColorValue(ColorPalette.Instance, new double[] { 1, 1, 1 });
            }

            // The rewrite happens after the fields are filled, so a none border converted here
            // keeps the size, space and colour it was read with but reports the nil type.
            if (replaceNone && border.Type.Type == NoneBorder)
            {
                border.Type = new BorderStyleAttribute(NilBorder, "nil");
            }

            
            return border;
        }

        /// <summary>
        /// A missing val counts as on; otherwise only attribute type 4 is on, and every other value
        /// reads as off.
        /// </summary>
        private bool ReadOnOff(XmlNode node)
        {
            return node.Attributes[AttrVal] == null || ((BorderStyleAttribute)node.Attributes[AttrVal]).Type == 4;
        }

        /// <summary>
        /// Has three outcomes: no attribute gives (1,1,1), attribute type 1 gives an AutoColorValue
        /// with three zero components, and anything else must be a ColorAttribute whose Color is
        /// returned.
        /// </summary>
        public ColorValue ReadColor(XmlNode node, int attributeId)
        {
            return node.Attributes[attributeId] == null
                ? new ColorValue(ColorPalette.Instance, new double[] { 1, 1, 1 })
                : 
                (node.Attributes[attributeId].Type == 1
                ? new AutoColorValue(ColorPalette.Instance, new double[3])
                : ((ColorAttribute)node.Attributes[attributeId]).Color
            );
        }

        /// <summary>
        /// Reads a paragraph-property group into style, then links the style to a named paragraph
        /// style or to the default paragraph style.
        /// </summary>
        public void ReadParagraphProperties(XmlNode propertiesNode, ContentNode content, Style style)
        {
            // The foreach casts every child to StyledElement, so the group must contain only
            // StyledElement nodes.
            foreach (StyledElement child in (propertiesNode.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    case 2204:
                        if (child.Attributes[AttrVal] != null)
                        {
                            style.Set<TextAlignment>(Keys.Alignment, (TextAlignment)((BorderStyleAttribute)child.Attributes[AttrVal]).Type);
                        }
                        break;
                    case 2663:
                        style.Set<bool>(Keys.MirrorIndents, true);
                        break;
                    case 910:
                        // Applies the same rule as ReadOnOff, written inline.
                        style.Set<bool>(Keys.Kinsoku,  (child.Attributes[AttrVal] == null || ((BorderStyleAttribute)child.Attributes[AttrVal]).Type == 4));
                        break;
                    case 2875:
                        ReadIndentation(child, style);
                        break;
                    case 379:
                        style.Set<bool>(Keys.HiddenKey,  ReadOnOff(child));
                        break;
                    case 3749:
                        style.Set<ColorValue>(Keys.ParagraphShading, (ReadShading(child)));
                        break;
                    case 4244:
                        ReadTabs(child, style);
                        break;
                    // Before and after are stored as read, while line is divided by 20, so 480
                    // gives 24. The IsNaN checks skip lengths that GetLength reports as NaN,
                    // leaving any earlier value in place.
                    case 3982:
                        if (!Double.IsNaN(child.GetLength(AttrBefore)))
                        {
                            style.Set<double>(Keys.SpaceBefore,  (child.GetLength(AttrBefore)));
                        }
                        if (!Double.IsNaN(child.GetLength(AttrAfter)))
                        {
                            style.Set<double>(Keys.SpaceAfter,  (child.GetLength(AttrAfter)));
                        }
                        if (!Double.IsNaN(child.GetLength(AttrLine)))
                        {
                            style.Set<double>(Keys.LineSpacing,  ((double)child.GetLength(AttrLine)/20.0));
                        }
                        if (child.Attributes[AttrLineRule] != null)
                        {
                            style.Set<LineRule>(Keys.LineRule,  (LineRule)((BorderStyleAttribute)child.Attributes[AttrLineRule]).Type);
                        }
                        // These four are guarded by whether the attribute exists rather than by
                        // NaN; the two autospacing flags are true only for attribute type 4.
                        if (child.Attributes[AttrAfterLines] != null)
                        {
                            style.Set<double>(Keys.SpaceAfterLines,  child.GetLength(AttrAfterLines));
                        }
                        if (child.Attributes[AttrBeforeLines] != null)
                        {
                            style.Set<double>(Keys.SpaceBeforeLines,  child.GetLength(AttrBeforeLines));
                        }
                        if (child.Attributes[AttrBeforeAutospacing] != null)
                        {
                            style.Set<bool>(Keys.BeforeAutoSpacing,  child.Attributes[AttrBeforeAutospacing].Type == 4);
                        }
                        if (child.Attributes[AttrAfterAutospacing] != null)
                        {
                            style.Set<bool>(Keys.AfterAutoSpacing,  child.Attributes[AttrAfterAutospacing].Type == 4);
                        }
                        break;
                    case 3021:
                        style.Set<int>(Keys.BaselineAlignment, (int)child.GetLength(AttrVal));
                        break;
                    // Indents are divided by 20, so a left indent of 720 gives 36. Hanging is read
                    // after first-line and stored as a negative FirstLineIndent, so hanging wins
                    // when both are present; hanging 360 gives -18.
                    case 2097:
                        if (!Double.IsNaN(child.GetLength(AttrLeft)))
                        {
                            style.Set<double>(Keys.IndentLeft,  (child.GetLength(AttrLeft)/20.0));
                        }
                        if (!Double.IsNaN(child.GetLength(AttrRight)))
                        {
                            style.Set<double>(Keys.IndentRight,  (child.GetLength(AttrRight)/20.0));
                        }
                        
                        if (!Double.IsNaN(child.GetLength(AttrFirstLine)))
                        {
                            style.Set<double>(Keys.FirstLineIndent,  (child.GetLength(AttrFirstLine)/20.0));
                        }
                        if (!Double.IsNaN(child.GetLength(AttrHanging)))
                        {
                            style.Set<double>(Keys.FirstLineIndent,  -(child.GetLength(AttrHanging)/20.0));
                        }
                        break;
                    case 2228:
                        style.Set<bool>(Keys.HasOutline,  true);
                        break;
                    // A paragraph style reference clears any fallback first, so the checks after
                    // the loop decide the link afresh.
                    case 3316:
                        style.FallbackStyleProperty = null;
                        style.Set<string>(Keys.StyleName,  (child.Attributes[AttrVal]).ToString());
                        break;
                    case 3132:
                        style.Set<Borders>(Keys.ParagraphBorders,  ReadBorders(child));
                        break;
                    case 3073:
                        style.Set<bool>(Keys.KeepLines,  true);
                        break;
                    case 4694:
                        style.Set<bool>(Keys.WidowControl,  true);
                        break;
                    case 4326:
                        style.Set<TextAlign>(Keys.TextAlignMode,  (TextAlign)child.Attributes[AttrVal].Type);
                        break;
                    case 4174:
                        style.Set<bool>(Keys.Imprint,  ReadOnOff(child));
                        break;
                    case 2229:
                        style.Set<bool>(Keys.KeepWithNext,  true);
                        break;
                    default:
                        break;
                }
            }
            
            // Links by name only if the referenced style is loaded and is a paragraph style; a
            // name that points to a style of another type leaves MatchStyleProperty as it was.
            if (style.ContainsKey<string>(Keys.StyleName) && styles.ContainsKey(style.Get<string>(Keys.StyleName))  && styles[style.Get<string>(Keys.StyleName)].Type == StyleType.Paragraph)
            {
                style.MatchStyleProperty = styles[style.Get<string>(Keys.StyleName)];
            }
            // Styles without an id and without a match fall back to the default paragraph style.
            // The exceptions are that default itself and the document defaults, which would
            // otherwise point at themselves or chain to a type default.
            if ( !style.ContainsKey<string>(Keys.StyleId) && style.MatchStyleProperty == null && typedStyles.ContainsKey(StyleType.Paragraph) && !ReferenceEquals(style, typedStyles[StyleType.Paragraph]) && !ReferenceEquals(style, documentDefaults))
            {
                style.FallbackStyleProperty = typedStyles[StyleType.Paragraph];
            }
        }

        /// <summary>
        /// Builds a fresh tab list, sized to the child count, from the children whose element key
        /// is TabElementKey, and skips the others. The list replaces any earlier TabStops on the
        /// style. Absent position, alignment or leader attributes leave the Tab's own defaults, and
        /// the position is stored as read, not divided by 20.
        /// </summary>
        private void ReadTabs(StyledElement tabsNode, Style style)
        {
            var tabStops = new TabStopList(tabsNode.ChildNodes.Count);
            foreach (StyledElement tabNode in tabsNode.ChildNodes)
            {
                if (tabNode.ElementKey == TabElementKey)
                {
                    var tab = new Tab();
                    if (tabNode.Attributes[AttrPos] != null)
                    {
                        tab.Position = ((NumberAttribute)tabNode.Attributes[AttrPos]).Number;
                    }
                    if (tabNode.Attributes[AttrVal] != null)
                    {
                        tab.Alignment = (TabAlignment)tabNode.Attributes[AttrVal].Type;
                    }
                    if (tabNode.Attributes[AttrLeader] != null)
                    {
                        tab.Leader = (TabLeader)tabNode.Attributes[AttrLeader].Type;
                    }
                    tabStops.Add(tab);
                }
            }

            style.Set<TabStopList>(Keys.TabStops,  tabStops);
        }

        /// <summary>
        /// Reads two integer children, truncated from GetLength, into ListLevel and PageBreakKey.
        /// InsertFieldContent later reads PageBreakKey back as the list id and ListLevel as the
        /// level.
        /// </summary>
        public void ReadIndentation(StyledElement node, Style style)
        {
            foreach (StyledElement child in (node.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    case 2072:
                        style.Set<int>(Keys.ListLevel,  (int)child.GetLength(AttrVal));
                        break;
                    case 2869:
                        style.Set<int>(Keys.PageBreakKey,  (int)child.GetLength(AttrVal));
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a list marker for a paragraph and puts it among parent's children. It advances
        /// the list counter and creates marker, tab and suffix elements. It then gives the
        /// paragraph the level's style, sets up the marker's style and tab stops, and finally
        /// inserts the marker after any leading section-property children.
        /// </summary>
        internal void InsertFieldContent(XmlNode paragraph, ContentNode parent)
        {
            // Without a parent there is nowhere to insert the marker, so nothing is done, not even
            // counting.
            if (parent==null)
            {
                return;
            }
            int level, listId;
            var paragraphStyle = ((StyledElement)paragraph).Style;

            listId = paragraphStyle.Get<int>(Keys.PageBreakKey);
            level = paragraphStyle.Get<int>(Keys.ListLevel);

            // Level -1 leaves the paragraph unnumbered and the counter untouched.
            if (level == -1)
            {
                return;
            }
            // The counter is updated before checking for a level definition, so a paragraph whose
            // list has no definition still counts. The first paragraph of a list creates the
            // counter instead of advancing it.
            var styleMap = resolver.StyleMap;
            if (styleMap.ContainsKey(listId))
            {
                styleMap[listId].Advance(level);
            }
            else
            {
                styleMap.Add(listId, new StyleInfo(listId));
            }
            // If this list has no level definitions, no marker is built.
            if (!resolver.Markers.Levels.ContainsKey(listId))
            {
                return;
            }
            // The marker element has the paragraph as its parent; its tab child carries a count of
            // 1.
            var marker = new StyledElement(context.MarkerName, paragraph, paragraph.Document);
            var tab = new StyledElement(context.TabName, marker, paragraph.Document);
            tab.Attributes[context.CountAttribute] = new NumberAttribute(1);
            StyledElement suffix;
            // The suffix after the marker text depends on the level: a single preserved space, an
            // empty preserved text, or a tab element for Tab and any other value.
            switch (resolver.Markers.Levels[listId][level].Suffix)
            {
                case MarkerSuffix.Space:
                    suffix = new TextNode(context.TextName, marker, paragraph.Document, " ", TextFormat.Whitespace.Preserve);
                    break;
                case MarkerSuffix.Nothing:
                    suffix = new TextNode(context.TextName, marker, paragraph.Document, "", TextFormat.Whitespace.Preserve);
                    break;
                case MarkerSuffix.Tab:
                default:
                    suffix = new StyledElement(context.TabName, marker, paragraph.Document);
                    
                    break;
            }

            // The marker text gets this level's counter entry, the level number, the list's level
            // definitions, the counter and the numbering context, and starts with empty text.
            ListMarkerText markerText = new ListMarkerText(styleMap[listId][level], level, resolver.Markers.Levels[listId], styleMap[listId], context.Numbering, marker, paragraph.Document, "", TextFormat.Whitespace.Preserve);
            marker.ChildNodes.Add(markerText);
            // The paragraph style inherits from the level's style and is resolved at once, before
            // the indent keys below are read from it.
            if (resolver.Markers.Levels[listId][level] != null)
            {
                ((StyledElement)paragraph).Style.ParentStyleProperty = resolver.Markers.Levels[listId][level].Style;
                ((StyledElement)paragraph).Style.Resolve();
            }

            var markerContent = new ContentNode(marker, resolver, parent, new List<ContentNode>(), ContentKind.Group, ContentState.Block);
            var textContent =new ContentNode(markerText, resolver, markerContent, new List<ContentNode>(), ContentKind.Text, ContentState.Block);
            var tabContent = new ContentNode(tab, resolver, markerContent, new List<ContentNode>(), ContentKind.Tab, ContentState.Block);
            // The suffix gets the TabChar kind when it is a tab element and the None kind when it
            // is text.
            var suffixContent = new ContentNode(suffix, resolver, markerContent, new List<ContentNode>(), (suffix.Name.LocalName.Key == TabElementKey) ? ContentKind.TabChar : ContentKind.None, ContentState.Block);
            tabContent.AttachTo(markerContent);
            // For a picture marker, the picture content is appended once per character of the
            // marker's run text, so a two-character marker text yields two pictures, and the text
            // node is not attached.
            if (resolver.Markers.Levels[listId][level].PictureIndex != -1)
            {
                var markerString = resolver.ConcatRunText(markerContent.Node);
                for (var i=0; i<markerString.Length; i++)
                {
                    var picture = resolver.Markers.Pictures[resolver.Markers.Levels[listId][level].PictureIndex];
                    resolver.AppendContent(picture, markerContent, (List<ContentNode>)markerContent.Children, true);
                }
            }
            else
            {
                textContent.AttachTo(markerContent);
            }
            // A non-empty run style of the level is cloned for the marker text, and the clone's
            // Element is set to the marker text.
            if (resolver.Markers.Levels[listId][level] != null && resolver.Markers.Levels[listId][level].RunStyle != null && resolver.Markers.Levels[listId][level].RunStyle.Properties.Count > 0)
            {
                markerText.Style = resolver.Markers.Levels[listId][level].RunStyle.Clone();
                markerText.Style.Element = markerText;

            }
            // When the paragraph has a run-property element under its paragraph properties, the
            // marker uses that element's Style with underline set to none.
            if (((StyledElement)paragraph).SelectSingleNode(new[]{ParagraphPropertiesElement, RunPropertiesElement}) != null)
            {
                marker.Style = ((StyledElement)paragraph).SelectSingleNode(new[] { ParagraphPropertiesElement, RunPropertiesElement }).Style;
                marker.Style.Set<UnderlineStyle>(Keys.Underline,  UnderlineStyle.None);
            }
            // The level's named style is matched only when the marker's first child has non-empty
            // text; a StyleId that is not in the table makes the indexer throw.
            if (resolver.Markers.Levels[listId][level] != null && resolver.Markers.Levels[listId][level].StyleId != null && !String.IsNullOrEmpty(marker.ChildNodes[0].ToString()))
            {
                marker.Style.MatchStyleProperty = styles[resolver.Markers.Levels[listId][level].StyleId];
            }
            marker.Style.Resolve();
            // Adds two tab stops for the marker in twentieths, that is, the stored point values
            // times 20: the indent position and the hanging position. With a paragraph left indent
            // of 36 and first-line indent of -18, indentPosition is 720 and hangingPosition is 720
            // - (-18 * 20) = 1080.
            if (resolver.Markers.Levels[listId][level].Style != null)
            {
                var markerStyle = marker.Style;
                TabStopList tabStops;
                if (markerStyle.ContainsKey<TabStopList>(Keys.TabStops))
                {
                    tabStops = markerStyle.Get<TabStopList>(Keys.TabStops);
                }
                else
                {
                    tabStops = new TabStopList(2);
                    markerStyle.Set<TabStopList>(Keys.TabStops, tabStops);
                }
                var alignment = TabAlignment.Left;
                var hangingPosition = Double.NaN;
                double indentPosition;
                // A left indent set on the paragraph keeps the Left alignment; otherwise both the
                // indent and the alignment come from the level definition.
                if (((StyledElement)paragraph).Style.Properties.ContainsKey(Keys.IndentLeft.Id))
                {
                    indentPosition = ((StyledElement)paragraph).Style.Get<double>(Keys.IndentLeft) * 20;
                }
                else
                {
                    indentPosition = resolver.Markers.Levels[listId][level].Style.Get<double>(Keys.IndentLeft) * 20;
                    alignment = resolver.Markers.Levels[listId][level].TabAlignment;
                }

                if (((StyledElement)paragraph).Style.Properties.ContainsKey(Keys.FirstLineIndent.Id))
                {
                    indentPosition = ((StyledElement)paragraph).Style.Get<double>(Keys.IndentLeft) * 20;
                    hangingPosition = indentPosition - ((StyledElement)paragraph).Style.Get<double>(Keys.FirstLineIndent) * 20;
                }
                // A HangingIndent key overrides the first-line result and puts both positions at
                // left plus hanging; for example, (36 + 18) * 20 = 1080.
                if (((StyledElement)paragraph).Style.Properties.ContainsKey(Keys.HangingIndent.Id))
                {
                    indentPosition = ((StyledElement)paragraph).Style.Get<double>(Keys.IndentLeft) * 20;
                    indentPosition += ((StyledElement)paragraph).Style.Get<double>(Keys.HangingIndent) * 20;
                    hangingPosition = indentPosition + 0;
                }

                // If neither paragraph key was present, the hanging position comes from the
                // level's first-line indent.
                if (Double.IsNaN(hangingPosition))
                {
                    hangingPosition = indentPosition - resolver.Markers.Levels[listId][level].Style.Get<double>(Keys.FirstLineIndent) * 20;
                }
                // IsImplicit is set on the entry at index 0 after each AddStop, before Sort
                // reorders the list.
                tabStops.AddStop(indentPosition, TabAlignment.Left);
                tabStops[0].IsImplicit = true;
                tabStops.AddStop(hangingPosition, alignment);
                tabStops[0].IsImplicit = true;

                tabStops.Sort();
            }
            
            // Splits the parent's children: the unbroken run of SectionPropertiesElement children
            // at the start stays in front, and everything from the first other child on goes after
            // the marker. For children [S, R1, R2], where S has that key, the result is [S,
            // marker, R1, R2].
            var leading = new List<ContentNode>();
            var trailing = new List<ContentNode>();
            bool isLeading = true;
            foreach (var child in parent.Children)
            {
                if (isLeading && child.Node!=null && child.Node.Name.FullKey == SectionPropertiesElement)
                {
                    leading.Add(child);
                }
                else
                {
                    trailing.Add(child);
                    isLeading = false;
                }
            }
            
            leading.Add(markerContent);
            parent.Children.Clear();
            foreach (var item in leading)
            {
                parent.Children.Add(item);
            }

            // The suffix is attached only when something follows the marker, so a paragraph with
            // no other content gets no trailing space or tab.
            if (trailing.Count != 0)
            {
                suffixContent.AttachTo(markerContent);
            }

            foreach (var item in trailing)
            {
                parent.Children.Add(item);
            }
        }

        /// <summary>
        /// Reads another property group into style. Lengths taken from the width attribute or val
        /// are divided by 20, grid counts are truncated before storage, and the two widths keep
        /// their ReadLength unit.
        /// </summary>
        internal void ReadPageProperties(XmlNode propertiesNode, Style style)
        {
            foreach (var child in propertiesNode.ChildNodes)
            {
                switch (child.Name.LocalName.Key)
                {
                    case 761:
                        style.Set<int>(Keys.ColumnCount,  (int)((StyledElement)child).GetLength(AttrVal));
                        break;
                    case 606:
                        style.Set< bool>(Keys.CantSplit, ReadOnOff(child));
                        break;
                    case 1852:
                        // Grid values are truncated to int and then stored as double, so 2.7
                        // becomes 2.0.
                        style.Set<double>(Keys.GridBefore,  (int)((StyledElement)child).GetLength(AttrVal));
                        break;
                    case 1851:
                        style.Set<double>(Keys.GridAfter,  (int)((StyledElement)child).GetLength(AttrVal));
                        break;
                    case 4270:
                        style.Set<double>(Keys.Size,  ((StyledElement)child).GetLength(AttrWidth)/20);
                        break;
                    // The height is divided by 20, so 360 gives 18; the rule is stored only if
                    // given.
                    case 4444:
                        style.Set<double>(Keys.RowHeight,  (((StyledElement)child).GetLength(AttrVal))/20);
                        if (child.Attributes[AttrHeightRule] != null)
                        {
                            style.Set<LineRule>(Keys.HeightRule,  (LineRule)child.Attributes[AttrHeightRule].Type);
                        }
                        break;
                    case 4675:
                        style.Set<NumberAttribute>(Keys.WidthBefore,  ReadLength(child));
                        break;
                    case 4673:
                        style.Set<NumberAttribute>(Keys.WidthAfter,  ReadLength(child));
                        break;
                }
            }
            
        }

        #endregion

        /// <summary>
        /// Maps the val type of an attribute to a fixed three-component colour; type 17 gives three
        /// zeros and any unlisted type gives (1,1,1).
        /// </summary>
        public ColorValue ConvertThemeColor(BorderStyleAttribute color)
        {
            switch (color.Type)
            {
                case 16:
                    return new ColorValue(ColorPalette.Instance, new double[] { 1, 1, 0 });
                case 10:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, 1, 0 });
                case 2:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, 1, 1 });
                case 12:
                    return new ColorValue(ColorPalette.Instance, new double[] { 1, 0, 1 });
                case 1:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, 0, 1 });
                case 14:
                    return new ColorValue(ColorPalette.Instance, new double[] { 1, 0, 0 });
                case 3:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, 0, .5 });
                case 8:
                    return new ColorValue(ColorPalette.Instance, new double[] { .5, 0, 0 });
                case 11:
                    return new ColorValue(ColorPalette.Instance, new double[] { .25, .25, .25 });
                case 5:
                    return new ColorValue(ColorPalette.Instance, new double[] { .5, .5, .5 });
                case 6:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, .5, 0 });
                case 7:
                    return new ColorValue(ColorPalette.Instance, new double[] { .5, 0, .5 });
                case 9:
                    return new ColorValue(ColorPalette.Instance, new double[] { .5, .5, 0 });
                case 17:
                    return new ColorValue(ColorPalette.Instance, new double[3]);
                case 4:
                    return new ColorValue(ColorPalette.Instance, new double[] { 0, .5, .5 });
                default:
                    return new ColorValue(ColorPalette.Instance, new double[] { 1, 1, 1 });
            }
        }

        /// <summary>
        /// An explicit ascii font wins over the theme attribute. Theme fonts resolve only for the
        /// minor and major HAnsi values, through Theme, which must already be loaded; other theme
        /// values set nothing. East Asian and complex-script fonts are read independently.
        /// </summary>
        public void ReadFonts(Style style, XmlNode fontsNode)
        {
            if (fontsNode.Attributes[AttrAscii]!=null)
            {
                style.Set<string>(Keys.FontName,  (((StringAttribute)fontsNode.Attributes[AttrAscii]).Value));
            }
            else if (fontsNode.Attributes[AttrAsciiTheme]!=null)
            {
                switch (fontsNode.Attributes[AttrAsciiTheme].ToString())
                {
                    case "minorHAnsi":
                        style.Set<string>(Keys.FontName,  Theme.MinorFont.Latin);
                        break;
                    case "majorHAnsi":
                        style.Set<string>(Keys.FontName,  Theme.MajorFont.Latin);
                        break;
                    default:
                        break;
                }
            }
            if (fontsNode.Attributes[AttrEastAsia] != null)
            {
                style.Set<string>(Keys.EastAsiaFont,  (((StringAttribute)fontsNode.Attributes[AttrEastAsia]).Value));
            }
            if (fontsNode.Attributes[AttrComplexScript] != null)
            {
                style.Set<string>(Keys.ComplexFont,  (((StringAttribute)fontsNode.Attributes[AttrComplexScript]).Value));
            }

        }

        /// <summary>
        /// Creates a new document-defaults style, replacing any earlier one, and reads only the
        /// first child of each of its two recognised groups into it. The field is assigned before
        /// reading so that the ReferenceEquals checks in the readers already exclude it from type
        /// fallbacks.
        /// </summary>
        private void ReadDocumentDefaults(XmlNode defaultsNode)
        {
            documentDefaults = new Style();
            documentDefaults.Type = StyleType.Document;
            foreach (var element in defaultsNode.ChildNodes)
            {
                switch (element.Name.LocalName.Key)
                { 
                    case 3226:
                        if ( element.ChildNodes.Count > 0)
                        {
                            ReadParagraphProperties(element.ChildNodes[0], null, documentDefaults);
                        }
                        break;
                    case 3569:
                        if ( element.ChildNodes.Count > 0)
                        {
                            ReadRunProperties(element.ChildNodes[0], documentDefaults);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a run-property group into style, then links the style by name to a run style, to
        /// the default run style, or to the document defaults.
        /// </summary>
        public void ReadRunProperties(XmlNode propertiesNode, Style style)
        {
            foreach (StyledElement child in (propertiesNode.ChildNodes))
            {
                switch (child.Name.LocalName.Key)
                {
                    case 292:
                        style.Set<bool>(Keys.Bold,  ReadOnOff(child));
                        break;
                    case 347:
                        style.Set<Borders>(Keys.TextBorders,  new Borders(ReadBorder((XmlNode)child)));
                        break;
                    case 609:
                        style.Set<bool>(Keys.SnapToGrid,  ReadOnOff(child));
                        break;
                    case 793:
                        style.Set<ColorValue>(Keys.HighlightColor,  ReadColor(child, AttrVal));
                        break;
                    case 1367:
                        style.Set<bool>(Keys.Vanish,  ReadOnOff(child));
                        break;
                    // This child and the later shading child both write Shading, so whichever
                    // comes last in the group wins.
                    case 1964:
                        if (child.Attributes[AttrVal] != null)
                        {
                            style.Set<ColorValue>(Keys.Shading,  ConvertThemeColor((BorderStyleAttribute)child.Attributes[AttrVal]));
                        }
                        break;
                    case 2037:
                        style.Set<bool>(Keys.Italic,  ReadOnOff(child));
                        break;
                    case 2230:
                        style.Set<double>(Keys.Kerning,  child.GetLength(AttrVal));
                        break;
                    case 2255:
                        if (child.Attributes[AttrVal] != null)
                        {
                            style.Set<string>(Keys.CombineValue,  (child.Attributes[AttrVal]).ToString());
                        }
                        if (child.Attributes[AttrBrackets] != null)
                        {
                            style.Set<string>(Keys.CombineBrackets,  (child.Attributes[AttrBrackets]).ToString());
                        }
                        break;
                    case 3216:
                        style.Set<double>(Keys.Position,  child.GetLength(AttrVal));
                        break;
                    case 3512:
                        ReadFonts(style, child);
                        break;
                    case 3587:
                        style.Set<string>(Keys.StyleName,  (child.Attributes[AttrVal]).ToString());
                        break;
                    case 3589:
                        style.Set<bool>(Keys.KeepKey,  ReadOnOff(child));
                        break;
                    case 3749:
                        style.Set<ColorValue>(Keys.Shading,  ReadShading(child));
                        break;
                    case 3908:
                        style.Set<bool>(Keys.NoProof,  ReadOnOff(child));
                        break;
                    case 3982:
                        style.Set<double>(Keys.CharacterSpacing,  child.GetLength(AttrVal));
                        break;
                    case 4093:
                        style.Set<bool>(Keys.Emboss,  ReadOnOff(child));
                        break;
                    case 4204:
                        style.Set<double>(Keys.FontScale,  (double)child.GetLength(AttrVal));
                        break;
                    // Without a val, the underline is stored as UnderlineStyle value 12;
                    // UnderlineColor is written as null when no colour attribute exists.
                    case 4477:
                        style.Set<UnderlineStyle>(Keys.Underline,  (UnderlineStyle)(child.Attributes[AttrVal] == null ? 12 : ((BorderStyleAttribute)child.Attributes[AttrVal]).Type));
                        style.Set<ColorValue>(Keys.UnderlineColor,  (child.Attributes[AttrColor] == null) ? null : ((ColorAttribute)child.Attributes[AttrColor]).Color);
                        break;
                    case 4603:
                        style.Set<bool>(Keys.SkipKey,  ReadOnOff(child));
                        break;
                    // Val type 2 stores true, 3 stores false, and anything else, including a
                    // missing val, stores null.
                    case 4623:
                        var state = child.Attributes[AttrVal] == null ? 0 : child.Attributes[AttrVal].Type;
                        switch (state)
                        {
                            case 2:
                                style.Set<bool?>(Keys.RightToLeft, true);
                                break;
                            case 3:
                                style.Set<bool?>(Keys.RightToLeft, false);
                                break;
                            default:
                                style.Set<bool?>(Keys.RightToLeft, null);
                                break;
                        }
                        break;
                    // Only positive sizes are kept; zero, negatives and NaN, which fails the
                    // comparison, leave the key unset.
                    case 4672:
                        var size = child.GetLength(AttrVal);
                        if (size>0)
                        {
                            style.Set<double>(Keys.TextSize,  size);
                        }
                        break;
                    default:
                        break;
                }
            }
            // The name links only to a loaded style of type Run.
            if (style.Get<string>(Keys.StyleName) != null && styles.ContainsKey(style.Get<string>(Keys.StyleName))  && styles[style.Get<string>(Keys.StyleName)].Type == StyleType.Run)
            {
                style.MatchStyleProperty =  styles[style.Get<string>(Keys.StyleName)];
            }
            // Styles without an id and without a fallback take the default run style, unless they
            // are that default or the document defaults.
            if ( !style.ContainsKey<string>(Keys.StyleId) && style.FallbackStyleProperty == null && typedStyles.ContainsKey(StyleType.Run) && !ReferenceEquals(style, typedStyles[StyleType.Run]) && !ReferenceEquals(style, documentDefaults))
            {
                style.FallbackStyleProperty = typedStyles[StyleType.Run];
            }
            // A run-typed style that still has no fallback, such as a named run style skipped by
            // the previous test because of its StyleId, falls back to documentDefaults, which may
            // be null.
            if (style.Type == StyleType.Run && style.FallbackStyleProperty == null && !ReferenceEquals(style,documentDefaults))
            {
                style.FallbackStyleProperty =  documentDefaults;
            }
        }
    }
}
