/*
 * Reads a styles element into Style objects keyed by style id, links them into parent, merge and
 * fallback chains, and builds the numbering label placed in front of list paragraphs. Load first
 * takes theme colors from the formatter's document relationships. It then passes document defaults
 * and each style element to readers that fill a Style through Set calls keyed by Keys members.
 * ResolveStyles runs only after every style is read, so references to styles that appear later
 * still resolve. AddNumbering reads the numbering id and level that ReadSpacing stores, and keeps
 * lastLevel and lastNumberingId between calls, so list counters depend on the order in which
 * paragraphs are passed.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Packaging;
using Dalronia.Layout.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Drawing.Colors;
using OpcPackage = Dalronia.Packaging.OpcPackage;
using LayoutKind = Dalronia.Formatting.Layout.ContentKind;
using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;

namespace Dalronia.Numbering
{
    using Context = Dalronia.Components.ComponentGroup;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using SuffixKind = Dalronia.Document.Styling.TabKind;
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using LevelCounter = Dalronia.Components.LevelCounter;
    using XmlText = Dalronia.Charting.XmlText;
    // Style dictionary holder
    internal class StyleReader
    {
        /// <summary>
        /// Attribute ids are compared against parsed node attributes. OnValue is the attribute Type
        /// that switches a toggle on. NoneValue marks a color attribute that carries no color,
        /// which makes the readers use their fallback colors instead.
        /// </summary>
        private const int ValAttr = 486545120;
        private const int TypeAttr = 486544959;
        private const int WidthAttr = 486545234;
        private const int ColorAttr = 486540204;
        private const int FillAttr = 486541293;
        private const int OnValue = 4;
        private const int NoneValue = 1;

        /// <summary>
        /// The dictionary must exist before any reader runs, because every Read method looks up
        /// stylesByName. This constructor leaves context and formatter null, so Load and
        /// AddNumbering, which dereference formatter, need the two-argument constructor.
        /// </summary>
        public StyleReader ()
        {
            stylesByName = new Dictionary<string, Style>();
        }
        
        /// <summary>
        /// Chains to the parameterless constructor so stylesByName is created before context and
        /// formatter are stored.
        /// </summary>
        public StyleReader(Context context, SectionFormatter formatter) : this()
        {
            this.context = context;
            this.formatter = formatter;
        }

        /// <summary>
        /// The theme is read before any style so that ReadText can map theme font attributes while
        /// styles are being read. If Document2 is null, or no relationship targets a theme part,
        /// theme stays null and theme font attributes are ignored.
        /// </summary>
        public void Load(IXmlNode stylesNode)
        {
            if (formatter.Document2 != null)
            {
                ThemeReader themeReader;
                // Stops at the first relationship whose target part is a theme, so only one theme
                // is ever read.
                foreach (KeyValuePair<string, PackageRelationship> item in formatter.Document2.Relationships)
                {
                    if (item.Value.GetTargetPart() != null && item.Value.GetTargetPart().Type == ContentType.Theme)
                    {
                        themeReader = new ThemeReader();
                        theme = themeReader.ReadThemeColors((StyledElement) item.Value.GetTargetPart().XmlContent);
                        break;
                    }

                }
            }
            
            // iterate over collection of children and use apropriate function to do something with it
            foreach (IXmlNode item in stylesNode.Children)
            {
                // Children other than document defaults (1610) and style (5203) are skipped. The
                // document defaults reset defaultStyle each time they appear.
                switch (item.Name.LocalName.Id)
                {
                    case 1610: // document defaults
                        ReadDocumentDefaults(item);
                        break;
                    case 5203: // style
                        ReadStyle(item);
                        break;
                }
            }
            
            // Linking is deferred until every style is in stylesByName, so a style can name a
            // parent that appears later in the element.
            ResolveStyles();
        }

        /// <summary>
        /// Recomputes links for every stored style, so it can run again after ReadHeaders adds
        /// styles. The name stored under Keys.ColorName selects MergeSource, and the name under
        /// Keys.FontName selects ParentStyle. A name that is not in stylesByName produces no link.
        /// </summary>
        private void ResolveStyles()
        {
            string strBasedOn;
            string parentName;
            foreach (KeyValuePair<string, Style> item in stylesByName)
            {
                strBasedOn = item.Value.Get<string>(Keys.ColorName);
                if (strBasedOn != null && stylesByName.ContainsKey(strBasedOn))
                {
                    // The merge source is replaced each run, and it is cleared when the name is
                    // missing or unknown, so a rerun never leaves a stale link.
                    item.Value.MergeSource = stylesByName[strBasedOn];
                }
                else
                {
                    item.Value.MergeSource = null;
                }
                parentName = item.Value.Get<string>(Keys.FontName);
                // The check against item.Key stops a style that names itself from becoming its own
                // parent.
                if (parentName != null && parentName != item.Key && stylesByName.ContainsKey(parentName))
                {
                    item.Value.ParentStyle = stylesByName[parentName];
                }
                else
                {
                    // A style without a resolvable distinct parent falls back to the document
                    // defaults. ParentStyle is not touched here, so a parent set earlier by
                    // ReadStyleElement is kept.
                    item.Value.FallbackStyle = defaultStyle;
                }
            }
        }

        /// <summary>
        /// Exposed through Context and used by AddNumbering for the element names of the run, tab,
        /// text and number nodes it creates.
        /// </summary>
        private Context context;

        public Context Context
        {
            get { return context; }
        }

        // Dictionary with all styles exept Document Style
        private Dictionary<string, Style> stylesByName;
        /// <summary>
        /// Provides the document relationships, numbering definitions, list counters and tree
        /// building that Load and AddNumbering depend on.
        /// </summary>
        private SectionFormatter formatter;
        /// <summary>
        /// Built by ReadDocumentDefaults. Until the defaults element has been read it is null, so
        /// fallbacks assigned before then are null.
        /// </summary>
        private Style defaultStyle;
        /// <summary>
        /// Level of the previous numbered paragraph. AddNumbering compares it with the current
        /// level to decide whether a nested list restarts.
        /// </summary>
        private int lastLevel;
        /// <summary>
        /// Definition Id of the previous numbered paragraph. Starting at -1 means the first
        /// numbered paragraph never triggers a reset.
        /// </summary>
        private int lastNumberingId = -1;

        /// <summary>
        /// Set by Load and read by ReadText and ApplyThemeFont.
        /// </summary>
        internal ThemeColors theme;

        public Style DefaultStyle
        {
            get { return defaultStyle; }
        }

        public Dictionary<int, Style> StylesById
        {
            get { return stylesById; }
        }

        private Dictionary<int, Style> stylesById = new Dictionary<int, Style>();

        // Default styles by package, one for each scope
        private Dictionary<OpcPackage, Dictionary<ContentScope, Style>> defaultStyles = new Dictionary<OpcPackage, Dictionary<ContentScope, Style>>();

        /// <summary>
        /// Shared bucket for nodes whose content carries no PackagePart. Every such node maps to
        /// this one instance, so their default styles share one scope table.
        /// </summary>
        private OpcPackage defaultPackage = new OpcPackage();

        // Package the node belongs to
        private OpcPackage GetPackage(IXmlNode node)
        {
            // A null node or null content gives null, and callers treat that as having no package
            // default. Content whose UserData is not a PackagePart maps to defaultPackage.
            if (node != null && node.Content != null)
            {
                PackagePart res = node.Content.UserData as PackagePart;
                if (res != null) return res.Package;
                return defaultPackage;
            }
            return null;
        }

        private OpcPackage GetPackage(Style style)
        {
            if (style != null)
            {
                // Prefers the package recorded on the style, then the package of its element node,
                // then the shared default package. Only a null style yields null.
                return style.Source ?? GetPackage((IXmlNode)style.elementNode) ?? defaultPackage;
            }
            return null;
        }

        private void RegisterDefaultStyle(ContentScope scope, Style style)
        {
            // Defaults are bucketed first by package and then by scope. A later registration for
            // the same package and scope replaces the earlier one.
            OpcPackage package = GetPackage(style);
            if (!defaultStyles.ContainsKey(package))
            {
                defaultStyles.Add(package, new Dictionary<ContentScope, Style>());
            }
            defaultStyles[package][scope] = style;
        }
		
		/// <summary>
		/// Returns null when HasStyle is false, which avoids the KeyNotFoundException the nested
		/// indexing would throw.
		/// </summary>
		public Style GetStyle(ContentScope scope, IXmlNode node)
		{
			if (HasStyle(scope, node))
			{
				return defaultStyles[GetPackage(node)][scope];
			}
			return null;
		}
		
		public bool HasStyle(ContentScope scope, IXmlNode node)
		{
			// All three conditions must hold: the node has a package, that package has defaults,
			// and one of them is for this scope. A node with null content fails the first check.
			return GetPackage(node) != null && defaultStyles.ContainsKey(GetPackage(node)) && defaultStyles[GetPackage(node)].ContainsKey(scope);
		}

        // apply published styles
        private void ReadStyle(IXmlNode styleNode)
        {
            // Replaces any style already stored under the same id. ReadHeaders uses the overload
            // with replace false instead.
            ReadStyle(styleNode, true);
        }

        private void ReadStyle(IXmlNode styleNode, bool replace)
        {
            // Get style identificator
            string id = styleNode.Attributes[486544472] == null ? styleNode.Attributes[5209].ToString() : styleNode.Attributes[486544472].ToString();

            // Create style for id
            Style r = new Style();
            // Source records the owning package so that later default lookups for this style use
            // the right bucket.
            r.Source = GetPackage(styleNode);
            r.Set<string>(Keys.Caption, id);
            // When the type attribute is missing, the scope defaults to ContentScope value 2.
            r.Type = (ContentScope)(styleNode.Attributes[TypeAttr] == null ? 2 : ((AttributeValue)styleNode.Attributes[TypeAttr]).Type);

            // Registration happens before the replace check, so a style marked as default becomes
            // the scope default for its package even if it is not stored under its id.
            if (styleNode.Attributes[486540681] != null && ((AttributeValue)styleNode.Attributes[486540681]).Type == OnValue)
            {
                RegisterDefaultStyle(r.Type, r);
                r.IsExplicit = true;
            }

            //We need to apply the rules that depend on the sequence in which they appear
            foreach (IXmlNode item in styleNode.Children)
            {
                // Children are applied in document order, and a later child writing the same key
                // overwrites an earlier one.
                switch (item.Name.LocalName.Id)
                {
                    case 5420:
                        ReadStyleElement(r, item, false);
                        break;
                    case 5432:
                        ReadLevelStyle(r, item);
                        break;
                    case 4095:
                        ReadRunProperties(item, null, r);
                        break;
                    case 4510:
                        ReadParagraphProperties(item, r);
                        break;
                    case 5441:
                        ReadFormatting(item, r);
                        break;
                    case 5666:
                        ReadPageProperties(item, r);
                        break;
                    case 405:  // BasedOn
                        // Stores the name for ResolveStyles, which turns it into MergeSource once
                        // all styles are known.
                        r.Set<string>(Keys.ColorName, item.Attributes[ValAttr].ToString());
                        break;
                }
            }

            // With replace false, an id that is already stored keeps its first definition, and the
            // newly built style is dropped.
            if (replace || !stylesByName.ContainsKey(id))
            {
                stylesByName[id] = r;
            }

        }


        /// <summary>
        /// Each recognized child writes one key or delegates to a reader. Unknown children and 5439
        /// are ignored.
        /// </summary>
        public void ReadFormatting(IXmlNode node, Style style)
        {
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 908:
                        // The length is truncated to int, so a fractional value loses its
                        // fraction.
                        style.Set<int>(Keys.Importance, (int)((StyledElement)item).GetLength(ValAttr));
                        break;
                    case 5411:
                        // Width is divided by 20, for example 1440 becomes 72.
                        style.Set<double>(Keys.MarginBottom, ((StyledElement)item).GetLength(WidthAttr) / 20d);
                        break;
                    case 4753:
                        style.Set<ColorValue>(Keys.OutlineColor, ReadShading(item));
                        break;
                    case 5438: // Borders
                        // ReadBorders chooses which keys receive the lines from the level stored
                        // on this style, so a level style's region must already be set.
                        ReadBorders(item, style);
                        break;
                    case 5445:
                        style.Set<LengthAttribute>(Keys.ImageAttribute, ReadMeasure(item));
                        break;
                    case 5439:
                        break;
                    case 5480:
                        style.Set<CollapseMode>(Keys.ListStyle, (CollapseMode)item.Attributes[ValAttr].Type);
                        break;
                    case 5864:
                        // A missing value leaves any earlier setting in place, where the cast
                        // below would throw on null.
                        if (item.Attributes[ValAttr] == null) break;
                        style.Set<Underline2>(Keys.VerticalDock, (Underline2)item.Attributes[ValAttr].Type);
                        break;
                    case 5440:
                        ReadCellOffsets(style, item);
                        break;
                }
            }
        }

        // Create a color from fill color, shading pattern and back color
        private ColorValue ReadShading(IXmlNode shading)
        {
            ColorValue frontColor = shading.Attributes[FillAttr] == null || shading.Attributes[FillAttr].Type == NoneValue ? new ColorValue(0d, SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d }) : ((ColorAttribute)shading.Attributes[FillAttr]).Color;
            ColorValue backColor = shading.Attributes[ColorAttr] == null || shading.Attributes[ColorAttr].Type == NoneValue ? new ColorValue(SRgbColorSpace.Instance, new double[3]) : ((ColorAttribute)shading.Attributes[ColorAttr]).Color;
            int val = shading.Attributes[ValAttr] == null ? 0 : shading.Attributes[ValAttr].Type;
            double weight = 0;
            switch (val)
            {
                //Blend patterns
                case 6:
                    weight = 0.10;
                    break;
                case 7:
                    weight = 0.125;
                    break;
                case 8:
                    weight = 0.15;
                    break;
                case 9:
                    weight = 0.20;
                    break;
                case 10:
                    weight = 0.25;
                    break;
                case 11:
                    weight = 0.30;
                    break;
                case 12:
                    weight = 0.35;
                    break;
                case 13:
                    weight = 0.375;
                    break;
                case 14:
                    weight = 0.40;
                    break;
                case 15:
                    weight = 0.45;
                    break;
                case 16:
                    weight = 0.05;
                    break;
                case 17:
                    weight = 0.50;
                    break;
                case 18:
                    weight = 0.55;
                    break;
                case 19:
                    weight = 0.60;
                    break;
                case 20:
                    weight = 0.625;
                    break;
                case 21:
                    weight = 0.65;
                    break;
                case 22:
                    weight = 0.70;
                    break;
                case 23:
                    weight = 0.75;
                    break;
                case 24:
                    weight = 0.80;
                    break;
                case 25:
                    weight = 0.85;
                    break;
                case 26:
                    weight = 0.875;
                    break;
                case 27:
                    weight = 0.90;
                    break;
                case 28:
                    weight = 0.95;
                    break;
                case 30:
                    weight = 1.0;
                    break;

                    // Other patterns should use frontColor
                default:
                    return frontColor;
            }

            return Blend(weight, frontColor, backColor);
        }

        // return blended color  (weight * back + (1 - weight) * front)
        private ColorValue Blend(double weight, ColorValue front, ColorValue back)
        {
            return new ColorValue(SRgbColorSpace.Instance, new double[] {
                                (1 - weight) * front.Components[0] + weight * back.Components[0],
                                (1 - weight) * front.Components[1] + weight * back.Components[1],
                                (1 - weight) * front.Components[2] + weight * back.Components[2] });
        }


        // Applies level style
        private void ReadLevelStyle(Style style, IXmlNode node)
        {
            Style levelStyle = new Style();
            levelStyle.Source = GetPackage(node);
            // The level is set before the children are read because ReadFormatting passes this
            // style to ReadBorders, which maps border sides to region keys from this value.
            levelStyle.Set<Level>(Keys.ContentText, (Level)((AttributeValue)node.Attributes[TypeAttr]).Type);
            levelStyle.Type = ContentScope.StyledTable;

            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {

                    case 5420:
                        ReadStyleElement(levelStyle, item, false);
                        break;
                    case 4095:
                        ReadRunProperties(item, null, levelStyle);
                        break;
                    case 4510:
                        ReadParagraphProperties(item, levelStyle);
                        break;
                    case 5441:
                        ReadFormatting(item, levelStyle);
                        break;
                }
            }
            // Two level children with the same type write the same slot, and the later one wins.
            style.Layers[(int)levelStyle.Get<Level>(Keys.ContentText)] = levelStyle;
        }

        // width in twentieths of a point (type 2) or in fiftieths of a percent (type 4)
        internal NumberAttribute ReadMeasure(IXmlNode node)
        {
            // A missing type attribute counts as unit 2.
            int unit = node.Attributes[TypeAttr] == null ? 2 : node.Attributes[TypeAttr].Type;

            // A missing width means full size and returns 100 percent, whatever the unit.
            if (node.Attributes[WidthAttr] == null)
            {
                return new NumberAttribute(100d, AttributeKind.Percent);
            }
            // Unit 2 divides by 20 and unit 4 by 50. For example, 1440 gives Scale 72, and 5000
            // gives Percent 100. Any other unit yields NaN with kind None.
            switch (unit)
            {
                case 2:
                    return new NumberAttribute(((NumberAttribute)node.Attributes[WidthAttr]).Number / 20.0, AttributeKind.Scale);
                case 4:
                    return new NumberAttribute(((NumberAttribute)node.Attributes[WidthAttr]).Number / 50.0, AttributeKind.Percent);
                default:
                    return new NumberAttribute(double.NaN, AttributeKind.None); // auto, nil
            }
        }

        // Applies table options
        public void ReadStyleElement(Style style, IXmlNode node, bool conditional)
        {
            string basedStyle;
            foreach (StyledElement item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 5429:
                        // The parent link is made only if the named style has already been read.
                        // ResolveStyles later fills in parents that appear afterwards.
                        style.Set<string>(Keys.FontName, item.Attributes[ValAttr].ToString());
                        basedStyle = style.Get<string>(Keys.FontName);
                        if (stylesByName.ContainsKey(basedStyle) && stylesByName[style.Get<string>(Keys.FontName)] != null)
                        {
                            style.ParentStyle = stylesByName[style.Get<string>(Keys.FontName)];
                        }

                        break;
                    case 5409:
                        ReadBorderLines(item, style, conditional);
                        break;
                    case 5411:
                        // Divided by 20, as in the other width readers.
                        style.Set<double>(Keys.MarginBottom, item.GetLength(WidthAttr) / 20.0);
                        break;
                    case 5434:
                        style.Set<LengthAttribute>(Keys.Decorator, ReadMeasure(item));
                        break;
                    case 5416:
                        if (item.Attributes[TypeAttr] != null)
                            style.Set<bool>(Keys.Collapsed, item.Attributes[TypeAttr].Type == 1);
                        break;
                    case 2837:
                        style.Set<Alignment2>(Keys.HorizontalAlignment, (Alignment2)item.Attributes[ValAttr].Type);
                        break;
                    case 5410:
                        ReadCellMargins(style, item);
                        break;
                    case 5417:
                        style.Set<int>(Keys.SpecificityMask, ReadLook(item));
                        break;
                    case 463:
                        style.Set<bool>(Keys.Repeat, ReadToggle(item));
                        break;
                }
            }
            // Only an unconditional style with no caption and no parent falls back to its
            // package's table default. The reference checks stop the default style and the
            // document defaults from becoming their own fallback.
            if (!conditional && ! style.ContainsKey<string>(Keys.Caption) && style.ParentStyle == null)
            {
                if (HasStyle(ContentScope.StyledTable, node) && ! object.ReferenceEquals(style, GetStyle(ContentScope.StyledTable, node)) && !object.ReferenceEquals(style, defaultStyle))
                {
                    style.FallbackStyle = GetStyle(ContentScope.StyledTable, node);
                }
            }


        }

        private int ReadLook(IXmlNode node)
        {
            // The result starts with all eight low flags on. The look bits 0x20, 0x40, 0x80 and
            // 0x100 add 0x800, 0x400, 0x200 and 0x100. Bit 0x200 then clears 0x30, and bit 0x400
            // clears 0xC0. For example, look 0x4A0 gives 0xFF|0x800|0x200 = 0xAFF, and clearing
            // 0xC0 gives 0xA3F.
            int look = (int)((StyledElement)node).GetLength(ValAttr);
            int r = 0xFF; // flags are turned on by default

            r |= (look & 0x00020) == 0 ? 0 : 0x00800;
            r |= (look & 0x00040) == 0 ? 0 : 0x00400;
            r |= (look & 0x00080) == 0 ? 0 : 0x00200;
            r |= (look & 0x00100) == 0 ? 0 : 0x00100;
            r &= (look & 0x00200) == 0 ? -1 : ~0x000030;
            r &= (look & 0x00400) == 0 ? -1 : ~0x0000C0;
            return r;
        }

        /// <summary>
        /// Values come from ReadMeasure().Value, so a child without width stores 100, and an
        /// unknown unit stores NaN.
        /// </summary>
        private void ReadCellMargins(Style style, IXmlNode node)
        {
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 5613:
                        style.Set<double>(Keys.MarginTop, ReadMeasure(item).Value);
                        break;
                    case 618:
                        style.Set<double>(Keys.MarginRight, (ReadMeasure(item).Value));
                        break;
                    case 2990:
                        style.Set<double>(Keys.PaddingTop, (ReadMeasure(item).Value));
                        break;
                    case 4455:
                        style.Set<double>(Keys.PaddingRight, (ReadMeasure(item).Value));
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same child ids as ReadCellMargins but writes the offset keys. Missing widths
        /// and unknown units give 100 and NaN as there.
        /// </summary>
        private void ReadCellOffsets(Style style, IXmlNode node)
        {
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 5613:
                        style.Set<double>(Keys.BottomOffset, ReadMeasure(item).Value);
                        break;
                    case 618:
                        style.Set<double>(Keys.LeftOffset, (ReadMeasure(item).Value));
                        break;
                    case 2990:
                        style.Set<double>(Keys.TopOffset, (ReadMeasure(item).Value));
                        break;
                    case 4455:
                        style.Set<double>(Keys.RightOffset, (ReadMeasure(item).Value));
                        break;
                }
            }
        }

        /// <summary>
        /// Each recognized side is read through ReadLine, which never returns null, so present
        /// sides always get a line. Absent sides keep their Box default.
        /// </summary>
        public Box ReadBox(IXmlNode node)
        {
            Box res = new Box();
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 5613: //Top
                        res.Top = ReadLine(item);
                        break;
                    case 618: //Bottom
                        res.Bottom = ReadLine(item);
                        break;
                    case 4455: //Right
                        res.Right = ReadLine(item);
                        break;
                    case 2990:  //Left
                        res.Left = ReadLine(item);
                        break;
                    case 396:
                        res.Start = ReadLine(item);
                        break;
                    case 436:
                        res.End = ReadLine(item);
                        break;
                }
            }
            return res;
        }

        public enum RegionKind
        {
            First,
            Second,
            Third,
            Fourth,
            Unspecified
        }

        /// <summary>
        /// The index selects bit 12 - index. Indexes 1-2 give First, 3-4 Second, 5-6 Fourth and 7-8
        /// Third. For example, index 4 gives bit 0x100 and so Second. Index 0 (bit 0x1000), 9 to
        /// 12, and larger indexes (the shift count wraps) match no mask and give Unspecified.
        /// </summary>
        public RegionKind GetRegion(int index)
        {
            int bit = 1 << (12 - (int)index);
            int firstMask = 0x00C00;
            int secondMask = 0x00300;
            int fourthMask = 0x000C0;
            int thirdMask = 0x00030;

            // Masks are tested in the order first, second, third, fourth. They do not overlap, so
            // the order does not change the result.
            if ((bit & firstMask) != 0)
            {
                return RegionKind.First;
            }
            if ((bit & secondMask) != 0)
            {
                return RegionKind.Second;
            }
            if ((bit & thirdMask) != 0)
            {
                return RegionKind.Third;
            }
            if ((bit & fourthMask) != 0)
            {
                return RegionKind.Fourth;
            }
            else
                return RegionKind.Unspecified;
        }

        /// <summary>
        /// The level stored under Keys.ContentText by ReadLevelStyle chooses the region, and a
        /// style without a level uses Unspecified. Lines are first collected by side and then
        /// written to the key set of that region.
        /// </summary>
        public void ReadBorders(IXmlNode node, Style style)
        {
            object levelValue;

            RegionKind region = RegionKind.Unspecified;
            if (style.values.TryGetValue(Keys.ContentText.Id, out levelValue))
            {
                region = GetRegion((int)levelValue);

            }


            BorderLine top = null;
            BorderLine left = null;
            BorderLine bottom = null;
            BorderLine right = null;
            BorderLine insideV = null;
            BorderLine insideH = null;

            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    // Children 396 and 436 are read by ReadBox but skipped here.
                    case 396:
                    case 436:
                        break;
                    case 618:
                        bottom = ReadLine(item);
                        break;
                    case 2990:
                        left = ReadLine(item);
                        break;
                    case 2751:
                        insideV = ReadLine(item);
                        break;
                    case 2750:
                        insideH = ReadLine(item);
                        break;
                    case 4455:
                        right = ReadLine(item);
                        break;
                    case 5613:
                        top = ReadLine(item);
                        break;
                }
            }

            // Only the sides that are present are written, so absent sides keep any value already
            // on the style. In the Unspecified region the two inside lines are read but not
            // stored.
            switch (region)
            {
                case RegionKind.Fourth:
                    if (left != null) style.Set<BorderLine>(Keys.DiagonalDown, left);
                    if (right != null) style.Set<BorderLine>(Keys.CornerBottomRight, right);
                    if (top != null) style.Set<BorderLine>(Keys.CornerBottomLeft, top);
                    if (bottom != null) style.Set<BorderLine>(Keys.DiagonalUp, bottom);
                    if (insideH != null) style.Set<BorderLine>(Keys.Divider, insideH);
                    if (insideV != null) style.Set<BorderLine>(Keys.CellBorder, insideV);
                    break;
                case RegionKind.Third:
                    if (left != null) style.Set<BorderLine>(Keys.FrameBottom, left);
                    if (right != null) style.Set<BorderLine>(Keys.FrameRight, right);
                    if (top != null) style.Set<BorderLine>(Keys.FrameTop, top);
                    if (bottom != null) style.Set<BorderLine>(Keys.FrameLeft, bottom);
                    if (insideH != null) style.Set<BorderLine>(Keys.GutterLeft, insideH);
                    if (insideV != null) style.Set<BorderLine>(Keys.GutterTop, insideV);
                    break;
                case RegionKind.Second:
                    if (left != null) style.Set<BorderLine>(Keys.EdgeBottom, left);
                    if (right != null) style.Set<BorderLine>(Keys.EdgeRight, right);
                    if (top != null) style.Set<BorderLine>(Keys.EdgeTop, top);
                    if (bottom != null) style.Set<BorderLine>(Keys.EdgeLeft, bottom);
                    if (insideH != null) style.Set<BorderLine>(Keys.CornerTopRight, insideH);
                    if (insideV != null) style.Set<BorderLine>(Keys.CornerTopLeft, insideV);
                    break;
                case RegionKind.First:
                    if (left != null) style.Set<BorderLine>(Keys.GridLine, left);
                    if (right != null) style.Set<BorderLine>(Keys.CornerRadius, right);
                    if (top != null) style.Set<BorderLine>(Keys.EdgeSpacing, top);
                    if (bottom != null) style.Set<BorderLine>(Keys.Frame, bottom);
                    if (insideH != null) style.Set<BorderLine>(Keys.CellSpacing, insideH);
                    if (insideV != null) style.Set<BorderLine>(Keys.Rule, insideV);
                    break;
                case RegionKind.Unspecified:
                    if (left != null) style.Set<BorderLine>(Keys.BorderTopStyle, left);
                    if (right != null) style.Set<BorderLine>(Keys.BorderRightStyle, right);
                    if (top != null) style.Set<BorderLine>(Keys.BorderLeftStyle, top);
                    if (bottom != null) style.Set<BorderLine>(Keys.BorderBottomStyle, bottom);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Unlike ReadBorders, this writes every present side straight to fixed keys, whatever the
        /// level.
        /// </summary>
        public void ReadBorderLines(IXmlNode node, Style style, bool conditional)
        {
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 396:
                    case 436:
                        break;
                    case 618:
                        style.Set<BorderLine>(Keys.BorderLeft, ReadLine(item, conditional));
                        break;
                    case 2990:
                        style.Set<BorderLine>(Keys.BorderBottom, ReadLine(item, conditional));
                        break;
                    case 2751:
                        style.Set<BorderLine>(Keys.BorderStart, ReadLine(item, conditional));
                        break;
                    case 2750:
                        style.Set<BorderLine>(Keys.BorderEnd, ReadLine(item, conditional));
                        break;
                    case 4455:
                        style.Set<BorderLine>(Keys.BorderRight, ReadLine(item, conditional));
                        break;
                    case 5613:
                        style.Set<BorderLine>(Keys.BorderTop, ReadLine(item, conditional));
                        break;
                }
            }
        }


        public BorderLine ReadLine(IXmlNode node)
        {
            return ReadLine(node, false);
        }

        /// <summary>
        /// A missing value attribute yields a 1.0-size black line with type 139, "single". Type 106
        /// (set to "nil" below) yields a zero-size white line. For any other type, size and space
        /// come from the node as truncated ints, with negative values clamped to 0.
        /// </summary>
        public BorderLine ReadLine(IXmlNode node, bool conditional)
        {
            BorderLine res = new BorderLine();
            res.Type = (AttributeValue)node.Attributes[ValAttr];

            if (res.Type == null)
            {
                res.Size = 1.0;
                res.Space = 0;
                res.Shadow = false;
                res.Color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
                res.Type = new AttributeValue(139, "single");
                return res;
            }

            if (res.Type.Type != 106)
            {
                res.Size = (int)((StyledElement)node).GetLength(486544563);
                if (res.Size < 0.0) res.Size = 0.0;
                res.Space = (int)((StyledElement)node).GetLength(486544254);
                if (res.Space < 0.0) res.Space = 0.0;
                res.Shadow = node.Attributes[486541544] != null && ((AttributeValue)node.Attributes[486541544]).Type == OnValue;
                // Color follows ReadColorAttribute, so a missing attribute gives white and
                // NoneValue gives black.
                res.Color = ReadColorAttribute(node, ColorAttr);
            }
            else
            {
                res.Size = 0.0;
                res.Space = 0;
                res.Shadow = false;
                res.Color = new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 });
            }

            // The type is swapped after size and color are set, so a conditional type-107 line
            // keeps its measured size but reports nil.
            if (conditional && res.Type.Type == 107)
            {
                res.Type = new AttributeValue(106, "nil");
            }
            return res;

        }


        // Applies Paragraph
        public void ReadRunProperties(IXmlNode node, ContentElement parent, Style style)
        {
            // Iterating as StyledElement casts each child, so a child of another type throws
            // InvalidCastException. The parent argument is not read in this body.
            foreach (StyledElement item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 460:
                        style.Set<bool>(Keys.IsBreakable, ReadToggle(item));
                        break;
                    case 1095:
                        // An absent value counts as on, the same rule as ReadToggle.
                        style.Set<bool>(Keys.Underline, (item.Attributes[ValAttr] == null || ((AttributeValue)item.Attributes[ValAttr]).Type == OnValue));
                        break;
                    case 2681: // Ind
                        // Each length is divided by 20 and stored only when the attribute is not
                        // NaN. Both 486541713 and 486541349 write Rotation, the second negated, so
                        // when both are present Rotation becomes the negated second value. For
                        // example, 360 becomes -18.
                        if (!double.IsNaN(item.GetLength(486542254)))
                            style.Set<double>(Keys.OffsetX, item.GetLength(486542254) / 20);
                        if (!double.IsNaN(item.GetLength(486543719)))
                            style.Set<double>(Keys.OffsetY, item.GetLength(486543719) / 20);
                        if (!double.IsNaN(item.GetLength(486541713)))
                            style.Set<double>(Keys.Rotation, item.GetLength(486541713) / 20);
                        if (!double.IsNaN(item.GetLength(486541349)))
                            style.Set<double>(Keys.Rotation, -item.GetLength(486541349) / 20);
                        break;
                    case 2837: //  Justification
                        if (item.Attributes[ValAttr] == null) break;
                        style.Set<Alignment2>(Keys.Alignment, (Alignment2)((AttributeValue)item.Attributes[ValAttr]).Type);
                        break;
                    case 2854:
                        style.Set<bool>(Keys.Strikethrough, ReadToggle(item));
                        break;
                    case 2855:
                        style.Set<bool>(Keys.IsCollapsed, ReadToggle(item));
                        break;
                    case 3434:
                        style.Set<bool>(Keys.IsHidden, ReadToggle(item));
                        break;
                    case 3691:
                        ReadSpacing(item, style);
                        break;
                    case 3854:
                        style.Set<int>(Keys.ZIndex, (int)item.GetLength(ValAttr));
                        break;
                    case 3898:
                        style.Set<bool>(Keys.IsLocked, ReadToggle(item));
                        break;
                    case 3991:
                        style.Set<Box>(Keys.Margin, ReadBox(item));
                        break;
                    case 4211:
                        if (item.Attributes[ValAttr] == null) break;
                        // Clears a fallback that an earlier reader may have set. Once a style name
                        // is given, the parent link below takes over.
                        style.FallbackStyle = null; // setting it to null because it may have been set down the stack
                        style.Set<string>(Keys.FontName, item.Attributes[ValAttr].ToString());
                        break;
                    case 4753:
                        style.Set<ColorValue>(Keys.ForeColor, ReadShading(item));
                        break;
                    case 5016: // Spacing
                        // Height and Width are stored unscaled, and only Tolerance is divided by
                        // 20. The max sizes and toggles are read only when their attributes exist.
                        if (!double.IsNaN(item.GetLength(486539688)))
                            style.Set<double>(Keys.Height, item.GetLength(486539688));
                        if (!double.IsNaN(item.GetLength(486539337)))
                            style.Set<double>(Keys.Width, item.GetLength(486539337));
                        if (!double.IsNaN(item.GetLength(486542310)))
                            style.Set<double>(Keys.Tolerance, item.GetLength(486542310) / 20.0);
                        if (item.Attributes[486542332] != null)
                            style.Set<PositionMode>(Keys.Direction, (PositionMode)((AttributeValue)item.Attributes[486542332]).Type);
                        if (item.Attributes[486539342] != null)
                            style.Set<double>(Keys.MaxWidth, item.GetLength(486539342));
                        if (item.Attributes[486539692] != null)
                            style.Set<double>(Keys.MaxHeight, item.GetLength(486539692));
                        if (item.Attributes[486539690] != null)
                            style.Set<bool>(Keys.Embossed, item.Attributes[486539690].Type == OnValue);
                        if (item.Attributes[486539339] != null)
                            style.Set<bool>(Keys.Outline, item.Attributes[486539339].Type == OnValue);
                        break;
                    case 5259:
                        style.Set<bool>(Keys.IsReadOnly, ReadToggle(item));
                        break;
                    case 5377: // Tabs
                        ReadTabs(item, style);
                        break;
                    case 5457:
                        style.Set<TextAlign>(Keys.Justification, (TextAlign)item.Attributes[ValAttr].Type);
                        break;
                    case 5994:
                        style.Set<bool>(Keys.Shadow, ReadToggle(item));
                        break;

                    default:
                        break;
                }
            }
            // Only a named style of Paragraph scope becomes the parent, and a name of any other
            // scope is kept but not linked.
            if (style.ContainsKey<string>(Keys.FontName) && stylesByName.ContainsKey(style.Get<string>(Keys.FontName)) &&
                stylesByName[style.Get<string>(Keys.FontName)].Type == ContentScope.Paragraph)
            {
                style.ParentStyle = stylesByName[style.Get<string>(Keys.FontName)];
            }
            // A style with no caption and no parent falls back to the package's Paragraph default,
            // unless it is that default or the document defaults.
            if (! style.ContainsKey<string>(Keys.Caption) && style.ParentStyle == null)
            {
                if (HasStyle(ContentScope.Paragraph, node) && !object.ReferenceEquals(style, GetStyle(ContentScope.Paragraph, node)) && !object.ReferenceEquals(style, defaultStyle)) 
                {
                   style.FallbackStyle = GetStyle(ContentScope.Paragraph, node);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier tab collection on the style. Only children with id 5305 become
        /// tabs, and a tab keeps its default position, alignment or leader when the matching
        /// attribute is absent.
        /// </summary>
        private void ReadTabs(StyledElement tabsNode, Style style)
        {
            TabStopCollection tabs = new TabStopCollection(tabsNode.Children.Count);
            Tab tab;
            foreach (StyledElement item in tabsNode.Children)
            {
                if (item.Name.LocalName.Id == 5305)
                {
                    tab = new Tab();
                    if (item.Attributes[486543349] != null)
                        tab.Position = ((NumberAttribute)item.Attributes[486543349]).Number;
                    if (item.Attributes[ValAttr] != null)
                        tab.Alignment = (TabStopKind)item.Attributes[ValAttr].Type;
                    if (item.Attributes[486542238] != null)
                        tab.Leader = (LeaderKind)item.Attributes[486542238].Type;
                    tabs.Add(tab);
                }
            }
            style.Set<TabStopCollection>(Keys.ItemList, tabs);
        }

        /// <summary>
        /// Stores the values AddNumbering later reads: Keys.Index as the list level and Keys.Level
        /// as the numbering id. A NaN level is skipped, while the numbering id is cast without a
        /// NaN check.
        /// </summary>
        public void ReadSpacing(StyledElement node, Style style)
        {
            double val;
            foreach (StyledElement item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 2646:
                        val = item.GetLength(ValAttr);
                        if (!double.IsNaN(val)) style.Set<int>(Keys.Index, (int)val);
                        break;

                    case 3684:
                        style.Set<int>(Keys.Level, (int)item.GetLength(ValAttr));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// An element with no value attribute means on, so a bare toggle element is true. Any value
        /// other than OnValue is false.
        /// </summary>
        private bool ReadToggle(IXmlNode node)
        {
            return  node.Attributes[ValAttr] == null || ((AttributeValue)node.Attributes[ValAttr]).Type == OnValue;
        }

        // returns ColorValue by reading value from attribute
        public ColorValue ReadColorAttribute(IXmlNode node, int attributeId) 
        {
            if (node.Attributes[attributeId] == null)
            {
                return new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 });
            }
            if (node.Attributes[attributeId].Type != NoneValue)
            {
                return ((ColorAttribute)node.Attributes[attributeId]).Color;
            }
            return new DefaultColor(SRgbColorSpace.Instance, new double[3]);
        }

        // Applies RunProperties
        public void ReadParagraphProperties(IXmlNode node, Style style)
        {
            double val;
            int flag;
            double zoom;
            // Each child is cast to StyledElement as it is iterated. Children 2520 and 4753 both
            // write BorderColor, so the later one in document order wins.
            foreach (StyledElement item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 361: // Bold
                        style.Set<bool>(Keys.Bold, ReadToggle(item));
                        break;
                    case 422: // Border
                        style.Set<Box>(Keys.Padding, new Box(ReadLine(item)));
                        break;
                    case 714:
                        style.Set<bool>(Keys.Pinned, ReadToggle(item));
                        break;
                    case 940: // Color
                        style.Set<ColorValue>(Keys.BackColor, ReadColorAttribute(item, ValAttr));
                        break;
                    case 1718:
                        style.Set<bool>(Keys.Editable, ReadToggle(item));
                        break;
                    case 2520:
                        if (item.Attributes[ValAttr] == null) break;
                        // Preset colors are mapped by ColorFromPreset, so an unknown preset
                        // becomes white.
                        style.Set<ColorValue>(Keys.BorderColor, ColorFromPreset((AttributeValue)item.Attributes[ValAttr]));
                        break;
                    case 2603: // Italic
                        style.Set<bool>(Keys.Italic, ReadToggle(item));
                        break;
                    case 2868:
                        style.Set<double>(Keys.Pitch, item.GetLength(ValAttr));
                        break;
                    case 2909: // lang
                        if (item.Attributes[ValAttr] != null)
                            style.Set<string>(Keys.ClassName, item.Attributes[ValAttr].ToString());
                        if (item.Attributes[486541004] != null)
                            style.Set<string>(Keys.CssClass, item.Attributes[486541004].ToString());
                        break;
                    case 4086: // Position
                        style.Set<double>(Keys.Position, item.GetLength(ValAttr));
                        break;
                    case 4447: // Font
                        ReadText(style, item);
                        break;
                    case 4530: // Style
                        style.Set<string>(Keys.FontName, item.Attributes[ValAttr].ToString());
                        break;
                    case 4531:
                        break;
                    case 4532:
                        style.Set<bool>(Keys.Clip, ReadToggle(item));
                        break;
                    case 4753: // ShadingColor
                        style.Set<ColorValue>(Keys.BorderColor, ReadShading(item));
                        break;
                    case 4924:
                        style.Set<bool>(Keys.Enabled, ReadToggle(item));
                        break;
                    case 5016:
                        style.Set<double>(Keys.Percent, item.GetLength(ValAttr));
                        break;
                    case 5299: // FontSize
                        val = item.GetLength(ValAttr);
                        // A NaN length leaves any earlier value in place.
                        if (double.IsNaN(val)) break;
                        style.Set<double>(Keys.Spacing, val);
                        break;
                    case 5701: // Shd
                        // A missing value stores BorderStyle2.Clear, and a missing color stores
                        // null under Shading.
                        style.Set<BorderStyle2>(Keys.TextDecoration, item.Attributes[ValAttr] == null ? BorderStyle2.Clear : (BorderStyle2)((AttributeValue)item.Attributes[ValAttr]).Type);
                        style.Set<ColorValue>(Keys.Shading, item.Attributes[ColorAttr] == null ? null : ((ColorAttribute)item.Attributes[ColorAttr]).Color);
                        break;
                    case 5877:
                        style.Set<bool>(Keys.SmallCaps, ReadToggle(item));
                        break;
                    case 5901:
                        {
                            // Type 2 stores true and type 3 stores false. Anything else, including
                            // a missing value (0), stores null, which is distinct from false.
                            flag = item.Attributes[ValAttr] == null ? 0 : item.Attributes[ValAttr].Type;
                            switch (flag)
                            {
                                case 2:
                                    style.Set<bool?>(Keys.Flag, true);
                                    break;
                                case 3:
                                    style.Set<bool?>(Keys.Flag, false);
                                    break;
                                default:
                                    style.Set<bool?>(Keys.Flag, (bool?)null);
                                    break;
                            }
                            break;
                        }
                    case 5160:
                        style.Set<bool>(Keys.Selectable, ReadToggle(item));
                        break;

                    case 5970:
                        zoom = item.GetLength(ValAttr);
                        // Zero, negative and NaN values are ignored because none of them is
                        // greater than 0.
                        if (zoom > 0)
                            style.Set<double>(Keys.ZoomPercent, zoom);
                        break;

                    default:
                        break;
                }
            }
            // Links a parent only if the named style exists and has Run scope.
            if (style.Get<string>(Keys.FontName) != null && stylesByName.ContainsKey(style.Get<string>(Keys.FontName)) && stylesByName[style.Get<string>(Keys.FontName)].Type == ContentScope.Run)
            {
                style.ParentStyle = stylesByName[style.Get<string>(Keys.FontName)];
            }
            // This test checks FallbackStyle, not ParentStyle, so a style that has a parent can
            // still receive the package's Run default as fallback.
            if (! style.ContainsKey<string>(Keys.Caption) && style.FallbackStyle == null)
            {
                if (HasStyle(ContentScope.Run, node) && ! object.ReferenceEquals(style, GetStyle(ContentScope.Run, node)) && ! object.ReferenceEquals(style, defaultStyle))
                {
                   style.FallbackStyle = GetStyle(ContentScope.Run, node);
                }
            }
            // A Run style still without fallback uses the document defaults, except defaultStyle
            // itself. That value is null if the defaults have not yet been read.
            if (style.Type == ContentScope.Run && style.FallbackStyle == null && !object.ReferenceEquals(style, defaultStyle)) 
            {
                style.FallbackStyle = defaultStyle;
            }
        }

        /// <summary>
        /// Maps preset values to sRGB components from 0 to 1, with 0.5 for the dark variants and
        /// 0.75 for light gray. Any value not listed returns white.
        /// </summary>
        public ColorValue ColorFromPreset(AttributeValue color)
        {
            switch (color.Type)
            {
                case 16: // yellow
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 0 });
                case 10: // green
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 1.0, 0 });
                case 2: // cyan
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 1.0, 1.0 });
                case 12: // magenta
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 0, 1.0 });
                case 1: // blue
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 1.0 });
                case 14: // red
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 0, 0 });
                case 3: // dark blue
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 0.5 });
                case 8: // dark red
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0, 0 });
                case 11: // light gray
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.75, 0.75, 0.75 });
                case 5: // gray
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0.5 });
                case 6: // dark green
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0.5, 0 });
                case 7: // dark magenta
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0, 0.5 });
                case 9: // dark yellow
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0 });
                case 17: // black
                    return new ColorValue(SRgbColorSpace.Instance, new double[3]);
                case 4: // dark cyan
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0.5, 0.5 });
                default:
                    return new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 });
            }
        }

        public void ReadText(Style style, IXmlNode fontsNode)
        {
            // When attribute 486539535 is present, the theme lookups are skipped entirely.
            // Otherwise they run only if a theme was loaded in Load.
            if (fontsNode.Attributes[486539535] != null)
            {
                style.Set<string>(Keys.Hyperlink, ((StringAttribute)fontsNode.Attributes[486539535]).Value);
            }
            else if (theme != null)
            {
                ApplyThemeFont(style, fontsNode.Attributes[486539536], Keys.Hyperlink);
                ApplyThemeFont(style, fontsNode.Attributes[486540455], Keys.Comment);
                ApplyThemeFont(style, fontsNode.Attributes[486541006], Keys.Author);
                ApplyThemeFont(style, fontsNode.Attributes[486541720], Keys.Tooltip);
            }
            // Explicit values for Tooltip, Comment and Author are applied after the theme mapping,
            // so they override theme fonts.
            if (fontsNode.Attributes[486541719] != null)
                style.Set<string>(Keys.Tooltip, ((StringAttribute)fontsNode.Attributes[486541719]).Value);
            if (fontsNode.Attributes[486540442] != null)
                style.Set<string>(Keys.Comment, ((StringAttribute)fontsNode.Attributes[486540442]).Value);
            if (fontsNode.Attributes[486541004] != null)
                style.Set<string>(Keys.Author, ((StringAttribute)fontsNode.Attributes[486541004]).Value);
        }

        private void ApplyThemeFont(Style style, NodeAttribute themeAttribute, Key<string> key)
        {
            // Theme types 4 and 7 select the minor font and 3 and 8 the major font. Other types
            // and a null attribute leave the key unchanged. Callers must ensure theme is not null.
            if (themeAttribute != null)
                switch (themeAttribute.Type)
                {
                    case 4:
                    case 7:
                        style.Set<string>(key, theme.MinorFont.Typeface);
                        break;
                    case 3:
                    case 8:
                        style.Set<string>(key, theme.MajorFont.Typeface);
                        break;
                }
        }

        // node spec = Document
        private void ReadDocumentDefaults(IXmlNode node)
        {
            // Each call replaces defaultStyle with a new Document-scope style. It is not added to
            // stylesByName or registered as a package default.
            defaultStyle = new Style();
            defaultStyle.Source = GetPackage(node);
            defaultStyle.Type = ContentScope.Document;

            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 4097:
                        // Only the first child of each wrapper is read, and an empty wrapper is
                        // skipped.
                        if (item.Children.Count > 0)
                            ReadRunProperties(item.Children[0], null, defaultStyle);
                        break;
                    case 4512:
                        if (item.Children.Count > 0)
                            ReadParagraphProperties(item.Children[0], defaultStyle);
                        break;
                }
            }
        }

        internal void AddNumbering(IXmlNode paragraph, ContentElement container)
        {
            // Without a container there is nothing to place the label into, so counters and
            // lastLevel stay unchanged.
            if (container == null) return;

            Style style = ((StyledElement)paragraph).ElementStyle;
            Dictionary<int, NumberingDefinition> definitions = formatter.Blocks.NumberingDefinitions;

            // Keys.Level holds the numbering id and Keys.Index holds the level, both stored by
            // ReadSpacing. An id with no definition ends the call before any counter changes.
            int numberingId = style.Get<int>(Keys.Level);

            if (!definitions.ContainsKey(numberingId)) return;

            int level = style.Get<int>(Keys.Index);

            if (level == -1) return;

            // When the formatter is detached, counters are keyed by the definition Id, so
            // numbering ids that share one definition share one counter.
            int counterId = formatter.IsDetached() ? definitions[numberingId].Id : numberingId;

            Dictionary<int, LevelCounter> counters = formatter.Counters;
            // A counter is reset only when the paragraph goes deeper than the previous one within
            // the same definition. For example, with levels 0, 1, 1, 0 under one definition, the
            // first creates the counter, the second resets and increments level 1, and the third
            // and fourth only increment.
            if (counters.ContainsKey(counterId) && lastLevel < level && definitions[numberingId].Id == lastNumberingId) // if new list starts
            {
                counters[counterId].Reset(level);
            }
            if (counters.ContainsKey(counterId))
            {
                counters[counterId].Increment(level);
            }
            else
            {
                // A new counter is created but not incremented on this call.
                counters.Add(counterId, new LevelCounter(counterId));
            }
            // Recorded for the next call's reset test.
            lastLevel = level;
            lastNumberingId = definitions[numberingId].Id;


            // Builds a group holding a tab of width 1.0 and the number. The suffix type comes from
            // the level definition: Space gives a single space text, Nothing gives empty text, and
            // Tab or any other value gives a tab element.
            IXmlNode group = new StyledElement(context.RunName, paragraph, paragraph.Content);
            StyledElement tab = new StyledElement(context.TabName, group, paragraph.Content);
            tab.Attributes[context.TabWidthAttribute] = new NumberAttribute(1.0);

            StyledElement suffix;

            SuffixKind suffixKind = definitions[numberingId][level].Suffix;
            switch (suffixKind)
            {
                case SuffixKind.Space:
                    suffix = new XmlText(context.TextName, group, paragraph.Content, " ", FormatDefaults.ScriptKind.Ascii);
                    break;
                case SuffixKind.Nothing:
                    suffix = new XmlText(context.TextName, group, paragraph.Content, "", FormatDefaults.ScriptKind.Ascii);
                    break;
                case SuffixKind.Tab:
                default:
                    suffix = new StyledElement(context.TabName, group, paragraph.Content);
                    break;

            }

            // The number starts with empty text and carries the level, definition and counter, so
            // its label is produced from them rather than from this text.
            ParagraphContent number = new ParagraphContent(level, definitions[numberingId], counters[counterId], context.NumberName, group, paragraph.Content, "", FormatDefaults.ScriptKind.Ascii);
            group.Children.Add(number);

            // The paragraph's style is rebased on the level's style and re-resolved before the
            // label's layout elements are built.
            if (definitions[numberingId][level] != null)
            {
                ((StyledElement)paragraph).ElementStyle.BaseStyle = definitions[numberingId][level].Style;
                ((StyledElement)paragraph).ElementStyle.Resolve();
            }
            // Layout elements mirror the group, number, tab and suffix nodes, and all are created
            // Closed. Only the ones attached with SetParent below join the group.
            ContentElement groupElement = 
            new ContentElement(
                group,
                formatter,
                container,
                new List<ContentElement>(),
                LayoutKind.Group,
                ContentState.Closed);
            ContentElement numberElement = 
            new ContentElement(
                number,
                formatter,
                groupElement,
                new List<ContentElement>(),
                LayoutKind.Text,
                ContentState.Closed);
            ContentElement tabElement = 
            new ContentElement(
                tab,
                formatter,
                groupElement,
                new List<ContentElement>(),
                LayoutKind.Tab,
                ContentState.Closed);
            ContentElement suffixElement = 
            new ContentElement(
                suffix,
                formatter,
                groupElement,
                new List<ContentElement>(),
                suffix.Name.LocalName.Id == 5305 ? LayoutKind.Tab : default(LayoutKind),
                ContentState.Closed);
            
            // The tab is attached first, before the number or bullets, so it comes first among the
            // group's layout children.
            tabElement.SetParent(groupElement); // addchild

            // A picture bullet id other than -1 replaces the number. One copy of the bullet tree
            // is built into the group for each character of the group's text, and the number
            // element is not attached.
            if (definitions[numberingId][level].BulletId != -1)
            {
                string text = formatter.GetElementText(groupElement.SourceNode);
                for (int k = 0; k < text.Length; k++)
                {
                    IXmlNode bullet = formatter.Blocks.PictureBullets[definitions[numberingId][level].BulletId];
                    formatter.BuildTree(bullet, groupElement, (List<ContentElement>)groupElement.Children3, true);
                }
            }
            else
            {
                numberElement.SetParent(groupElement);
            }
            // The level's run style is cloned only when it has values, so the definition's own
            // style is not modified through the number. The clone is bound back to the number
            // element.
            if (definitions[numberingId][level] != null && definitions[numberingId][level].RunStyle != null && definitions[numberingId][level].RunStyle.values.Count > 0)
            {
                number.ElementStyle = definitions[numberingId][level].RunStyle.Clone();
                number.ElementStyle.overridesToggle = true;
                number.ElementStyle.Element = number;
            }

            // When the paragraph has a node at this path, the group takes that node's style with
            // TextDecoration set to None.
            if (((StyledElement)paragraph).SelectSingleNode(new int[] { 486543359, 486543774 }) != null)
            {
                ((StyledElement)group).ElementStyle = ((StyledElement)paragraph).SelectSingleNode(new int[] { 486543359, 486543774 }).ElementStyle;
                ((StyledElement)group).ElementStyle.Set<BorderStyle2>(Keys.TextDecoration, BorderStyle2.None);
            }
            // The number's style is resolved before the group's style is given its parent and
            // resolved.
            number.ResolveStyle();
            // This lookup indexes stylesByName directly, so a level style name (Label) that was never read would
            // throw KeyNotFoundException.
            if (definitions[numberingId][level] != null && definitions[numberingId][level].Label != null && !string.IsNullOrEmpty(group.Children[0].ToString()))
            {
                ((StyledElement)group).ElementStyle.ParentStyle = stylesByName[definitions[numberingId][level].Label];
            }

            ((StyledElement)group).ElementStyle.Resolve();


            // Adds two default tab stops, measured in twentieths, to the group style for the label
            // and the text that follows. Without a paragraph OffsetX, pos comes from the level
            // style and the stop kind from the level's alignment. For example, OffsetX 36 and
            // Rotation 18 give pos 720 and tabPos 360.
            if (definitions[numberingId][level].Style != null)
            {
                Style groupStyle = ((StyledElement)group).ElementStyle;
                TabStopCollection tabs;
                if (groupStyle.ContainsKey<TabStopCollection>(Keys.ItemList))
                {
                    tabs = groupStyle.Get<TabStopCollection>(Keys.ItemList);
                }
                else
                {
                    tabs = new TabStopCollection(2);
                    groupStyle.Set<TabStopCollection>(Keys.ItemList, tabs);
                }
                TabStopKind kind = TabStopKind.Left;
                double pos;
                double tabPos = double.NaN;
                if (((StyledElement)paragraph).ElementStyle.values.ContainsKey(Keys.OffsetX.Id))
                {
                    pos = ((StyledElement)paragraph).ElementStyle.Get<double>(Keys.OffsetX) * 20;
                }
                else
                {
                    pos = definitions[numberingId][level].Style.Get<double>(Keys.OffsetX) * 20;
                    kind = definitions[numberingId][level].Alignment;
                }
                // A paragraph Rotation sets both stops from the paragraph's own values. The second
                // stop is OffsetX minus Rotation, so pos and tabPos end up equal.
                if (((StyledElement)paragraph).ElementStyle.values.ContainsKey(Keys.Rotation.Id))
                {
                    pos = ((StyledElement)paragraph).ElementStyle.Get<double>(Keys.OffsetX) * 20;
                    tabPos = pos - ((StyledElement)paragraph).ElementStyle.Get<double>(Keys.Rotation) * 20;
                    pos = tabPos;
                }

                // A paragraph Weight places both stops at OffsetX plus Weight, overriding the
                // result of the Rotation branch.
                if (((StyledElement)paragraph).ElementStyle.values.ContainsKey(Keys.Weight.Id))
                {
                    pos = ((StyledElement)paragraph).ElementStyle.Get<double>(Keys.OffsetX) * 20;
                    pos += ((StyledElement)paragraph).ElementStyle.Get<double>(Keys.Weight) * 20;
                    tabPos = pos;
                }
                // When no paragraph value set tabPos, it is derived from the level style's
                // Rotation, subtracted from pos.
                if (double.IsNaN(tabPos))
                {
                    tabPos = pos - definitions[numberingId][level].Style.Get<double>(Keys.Rotation) * 20;
                }
                // Both stops are inserted at the front and marked default, then Sort puts the
                // collection in order.
                tabs.InsertAtStart(pos, TabStopKind.Left);
                tabs[0].IsDefault = true;
                tabs.InsertAtStart(tabPos, kind);
                tabs[0].IsDefault = true;
                tabs.Sort();
            }

            // append to front of paragraph
            List<ContentElement> leading = new List<ContentElement>();
            // Splits the container's children. Leading items from namespace 528 stay in front
            // until the first child that is not, and everything after goes to trailing. The group
            // is placed between the two parts.
            List<ContentElement> trailing = new List<ContentElement>();
            bool bflag = true;
            foreach (ContentElement item in container.Children3)
            {
                if (bflag && item.SourceNode != null && item.SourceNode.Name.Namespace.Id == 528)
                {
                    leading.Add(item);
                }
                else
                {
                    trailing.Add(item);
                    bflag = false;
                }
            }

            leading.Add(groupElement);

            container.Children3.Clear();
            foreach (ContentElement item in leading)
            {
                container.Children3.Add(item);
            }

            // The suffix is attached only when content follows the label, so a paragraph with no
            // trailing children gets no suffix.
            if (trailing.Count > 0)
            {
                suffixElement.SetParent(groupElement); // addchild
            }


            foreach (ContentElement item in trailing)
            {
                container.Children3.Add(item);
            }
        }

        /// <summary>
        /// Reads page-level settings into the style. Children 2376 and 2377 are truncated to int
        /// before being stored as doubles, and children 5411 and 5664 are divided by 20.
        /// </summary>
        internal void ReadPageProperties(IXmlNode node, Style style)
        {
            foreach (IXmlNode item in node.Children)
            {
                switch (item.Name.LocalName.Id)
                {
                    case 710:
                        style.Set<bool>(Keys.Ignored, ReadToggle(item));
                        break;

                    case 908:
                        style.Set<int>(Keys.Priority, (int)((StyledElement)item).GetLength(ValAttr));
                        break;
                    case 2376:
                        style.Set<double>(Keys.SpacingBottom, ((int)((StyledElement)item).GetLength(ValAttr)));
                        break;
                    case 2377:
                        style.Set<double>(Keys.SpacingTop, ((int)((StyledElement)item).GetLength(ValAttr)));
                        break;
                    case 5411:
                        style.Set<double>(Keys.MarginBottom, ((StyledElement)item).GetLength(WidthAttr) / 20);
                        break;

                    case 5664:
                        style.Set<double>(Keys.Ratio, ((StyledElement)item).GetLength(ValAttr) / 20);
                        // Orientation is set only when attribute 486541835 is present, while Ratio
                        // is written whenever the child exists.
                        if (item.Attributes[486541835] != null)
                            style.Set<PositionMode>(Keys.Orientation, (PositionMode)item.Attributes[486541835].Type);
                        break;
                    case 5971:
                        style.Set<NumberAttribute>(Keys.EndCap, ReadMeasure(item));
                        break;
                    case 5974:
                        style.Set<NumberAttribute>(Keys.StartCap, ReadMeasure(item));
                        break;

                }
            }
        }

        // reads further styles without replacing styles already read
        internal void ReadHeaders(IXmlNode stylesNode)
        {

            // iterate over collection of children and use apropriate function to do something with it
            foreach (IXmlNode item in stylesNode.Children)
            {
                // Only style elements are read here, and document defaults in this element are
                // ignored.
                switch (item.Name.LocalName.Id)
                {
                    case 5203: // Style
                        ReadStyle(item, false);
                        break;
                }
            }
            // Links are rebuilt for every stored style, so the added styles can act as parents and
            // merge sources for earlier ones.
            ResolveStyles();
        }
    }
}
