/*
 * Converts a word-processing package into laid-out content: the constructors read page and
 * line-break settings from the renderer's factory and, when given a package, load font definitions
 * from its font table. `CharacterRules` builds a per-character map from those settings.
 * `RuleProcessor` applies that map to text runs through `CreateMetrics`, marking where lines may
 * or may not break. `PrepareText` builds the default text style once, before layout. `CreateBox`
 * and `CreateBoxFor` create the page box and section boxes that layout then fills, using the
 * margin, height and colour helpers below.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Charting;
using Dalronia.Charting.Attributes;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Destinations;
using Dalronia.Drawing.Graphics;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Uris;
using Dalronia.IO;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Publishing.Content.Keys;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;

namespace Dalronia.Layout.Formatting
{
    using Geometry = Dalronia.TextData;
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using Border2 = Dalronia.Xml.Styles.Style;
    using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
    using FontFamilyList = Dalronia.Fonts.FontStack;
    using LayoutBox = Dalronia.Formatting.Layout.LayoutBox;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using StyledElement = Dalronia.Numbering.StyledElement;
	using ConverterContext = Dalronia.Components.ComponentGroup;
	using Resource = Dalronia.IO.DataSource;
	using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
	using PageSet = Dalronia.Publisher.Layout.PageBuilder;
	using ContentNode = Dalronia.Drawing.Layout.BookmarkItem;
	using PublisherContext = Dalronia.Publisher.DocumentPublisher;
	using TextNode = Dalronia.Charting.XmlText;
	using Sides = Dalronia.SideHelper;
	using BorderRule = Dalronia.Xml.Styles.StyleLayer;
	using ParseTracker = Dalronia.Components.SectionProperties;
	internal abstract partial class ContentFormatter : ContentLayoutBase
	{
        protected readonly ConverterContext Context3;
        internal int Level;
        internal WordInputSettings RuleConfig;
        internal WordMetadataOptions PageConfig;
        internal Border2.ElementStyleBuilder Layout;
        internal PackagePart Document2;
        protected bool Suppressed;
        protected CharacterRules CharRules;
        protected IXmlNode Root;
        protected bool Wrapped;
        protected bool Hidden;
        protected bool Collapsed;
        /// <summary>
        /// None of the shown members read these stacks, the tracker or the node map; they start
        /// empty for each formatter instance.
        /// </summary>
        internal ParseTracker Tracker = new ParseTracker();
        internal Stack<int> IndexStack = new Stack<int>();
        internal Stack<ContentNode> StyleStack = new Stack<ContentNode>();
        internal TagMap<IXmlNode, PageSet> NodeMap = new TagMap<IXmlNode, PageSet>();
        /// <summary>
        /// `PrepareText` sets its own line height factor on the text builder and does not read this
        /// field.
        /// </summary>
        public double LineHeightFactor = 1.4d;
        /// <summary>
        /// Keyed by font family name plus style, so one family can hold up to four entries
        /// (regular, bold, italic, bold-italic); filled by `ParseStyles` and exposed through
        /// `FontAttributes`.
        /// </summary>
        internal Dictionary<KeyValuePair<string, FontStyleKind>, FontAttribute> FontAttributeMap = new Dictionary<KeyValuePair<string, FontStyleKind>, FontAttribute>();
        /// <summary>
        /// Maps a font family name to one attribute value of a matching child element;
        /// `ParseStyles` keeps only the first value seen per family.
        /// </summary>
        internal Dictionary<string, string> NamedAnchors = new Dictionary<string, string>();
        /// <summary>
        /// Leaves `RuleConfig`, `PageConfig`, `CharRules` and `Context3` null, so `CreateMetrics`,
        /// `ApplyPageSettings` and `Settings` give nothing usable until a subclass fills them.
        /// </summary>
        public ContentFormatter(Resource source, IRenderContext renderer, BoundingBox context, PublisherContext options) : base(source, renderer, context, options)
        {
        }
        public ContentFormatter(Resource source, PublisherContext options, IRenderContext renderer, PackagePart document, BoundingBox context) : base(source, renderer, context, options)
        {
            // `Document2` must be assigned before `ParseStyles` runs, because `ParseStyles`
            // enumerates this package's parts; a null document fails on the next lines.
            this.Document2 = document;
            RuleConfig = (WordInputSettings)renderer.Factory.Settings[PageSetting.Columns];
            PageConfig = (WordMetadataOptions)renderer.Factory.Settings[PageSetting.Font];
            Context3 = document.Package.Names;

            // Runs before `CharRules` is built, but neither step depends on the other; both need
            // `RuleConfig` and `PageConfig` only in their own way.
            ParseStyles();

            CharRules = new CharacterRules(RuleConfig);
        }
        /// <summary>
        /// Takes the converter context directly and never calls `ParseStyles`, so `FontAttributes`
        /// and `NamedAnchors` stay empty with this constructor.
        /// </summary>
        public ContentFormatter(Resource source, PublisherContext options, IRenderContext renderer, BoundingBox context, ConverterContext converter) : base(source, renderer, context, options)
        {
            RuleConfig = (WordInputSettings)renderer.Factory.Settings[PageSetting.Columns];
            PageConfig = (WordMetadataOptions)renderer.Factory.Settings[PageSetting.Font];
            CharRules = new CharacterRules(RuleConfig);
            Context3 = converter;
        }
        /// <summary>
        /// Copies document metadata into `PageConfig` only when `UseDocumentMetadata` is set; each
        /// child whose name hash matches one of the four keys overwrites the matching metadata
        /// field. Children with other names are ignored. A matching child without leading text
        /// still overwrites the field, with an empty string.
        /// </summary>
        protected void ApplyPageSettings(StyledElement properties)
        {
            if (PageConfig.UseDocumentMetadata)
                foreach (StyledElement value in properties.Children)
                {
                    switch (value.Name.HashKey)
                    {
                        case 452990424:
                            PageConfig.TitleMetadata = GetText(value);
                            break;
                        case 452985990:
                            PageConfig.AuthorMetadata = GetText(value);
                            break;
                        case 452990058:
                            PageConfig.SubjectMetadata = GetText(value);
                            break;
                        case 603982661:
                            PageConfig.KeywordsMetadata = GetText(value);
                            break;
                    }
                }
        }
        /// <summary>
        /// Returns the first child's text only when that child is a text node; an element with no
        /// children, or with a non-text first child, yields an empty string rather than null.
        /// </summary>
        private string GetText(StyledElement property)
        {
            if (property.Children.Count > 0 && property.Children[0] is TextNode)
            {
                return ((TextNode)property.Children[0]).Text;
            }

            return string.Empty;
        }
        /// <summary>
        /// Finds the first package part whose content type is the font table and, for each font
        /// element in it, records one `FontAttribute` per recognised style child. A package without
        /// a font table leaves the maps empty. Because `Dictionary.Add` is used, a family that
        /// lists the same style twice throws `ArgumentException`.
        /// </summary>
        protected void ParseStyles()
        {
            PackagePart fontTable = null;
            foreach (System.Collections.DictionaryEntry entry in this.Document2.Package)
            {
                if (((PackagePart)entry.Value).Type == ContentType.WordprocessingContentTypes.FontTable)
                {
                    fontTable = (PackagePart)entry.Value;
                    break;
                }
            }
            if (fontTable == null)
            {
                return;
            }
            foreach (IXmlNode font in fontTable.XmlContent.Children)
            {
                // The family name comes from an attribute of the font element itself and is shared
                // by every style child below it.
                string familyName = font.Attributes[486542801].ToString();
                foreach (IXmlNode child in font.Children)
                {
                    // The four style cases differ only in the `FontStyleKind` they assign; each
                    // reads the same two attributes from the child and stores the font table part
                    // with the new `FontAttribute`.
                    switch (child.Name.LocalName.Code)
                    {
                        case 1785:
                            FontStyleKind style = FontStyleKind.Regular;
                            string fontKey = child.Attributes[285215287].ToString();
                            string fontId = child.Attributes[486541453].ToString();
                            var fontAttribute = new FontAttribute(familyName, fontId, fontKey, style, fontTable);
                            FontAttributes.Add(new KeyValuePair<string, FontStyleKind>(familyName, style), fontAttribute);
                            break;
                        case 1777:
                            style = FontStyleKind.Bold;
                            fontKey = child.Attributes[285215287].ToString();
                            fontId = child.Attributes[486541453].ToString();
                            fontAttribute = new FontAttribute(familyName, fontId, fontKey, style, fontTable);
                            FontAttributes.Add(new KeyValuePair<string, FontStyleKind>(familyName, style), fontAttribute);
                            break;
                        case 1784:
                            style = FontStyleKind.Italic;
                            fontKey = child.Attributes[285215287].ToString();
                            fontId = child.Attributes[486541453].ToString();
                            fontAttribute = new FontAttribute(familyName, fontId, fontKey, style, fontTable);
                            FontAttributes.Add(new KeyValuePair<string, FontStyleKind>(familyName, style), fontAttribute);
                            break;
                        case 1778:
                            style = FontStyleKind.BoldItalic;
                            fontKey = child.Attributes[285215287].ToString();
                            fontId = child.Attributes[486541453].ToString();
                            fontAttribute = new FontAttribute(familyName, fontId, fontKey, style, fontTable);
                            FontAttributes.Add(new KeyValuePair<string, FontStyleKind>(familyName, style), fontAttribute);
                            break;
                        case 153:
                            // Guarded so that a second child of this kind for the same family is
                            // skipped instead of throwing on a duplicate key.
                            if (!NamedAnchors.ContainsKey(familyName))
                                NamedAnchors.Add(familyName, child.Attributes[486545120].ToString());
                            break;
                    }
                }
            }
        }
        public virtual ThemeColors Template { get { return null; } }
        public bool IsSuppressed { get { return Suppressed; } }
        public bool IsWrapped { get { return Wrapped; } }
        public bool IsHidden { get { return Hidden; } }
        /// <summary>
        /// Builds text recursively. A child with token 4254 contributes the string form of each of
        /// its own children that has token 5302. A child with token 0 is descended into. Every
        /// other child is skipped. For example, an element holding a token-0 child that wraps one
        /// token-4254 child with two token-5302 parts returns those two parts joined together.
        /// </summary>
        public string ExtractText(StyledElement element)
        {
            var builder = new StringBuilder();
            foreach (StyledElement child in element.Children)
            {
                if ((child.TokenId) == 4254)
                {
                    foreach (StyledElement part in child.Children)
                    {
                        if (part.TokenId == 5302)
                            builder.Append(part.ToString());
                    }
                }
                else if (child.TokenId == 0)
                {
                    builder.Append(ExtractText(child));
                }
            }
            return builder.ToString();
        }
        public bool IsCheckBox(ContentElement element)
        {
            // The test is case-sensitive and looks only at the first child; an element whose first
            // child is not a text node is never treated as a checkbox.
            return element.SourceNode.Children.Count > 0 && element.SourceNode.Children[0] is TextNode && ((TextNode)element.SourceNode.Children[0]).Value.Contains("FORMCHECKBOX");
        }
        /// <summary>
        /// Top and Bottom map to their namesakes, while Center and every other value fall through
        /// to `Middle`, so unknown inputs never throw.
        /// </summary>
        public CellVerticalAlign MapAlignment(Underline2 type)
        {
            switch (type)
            {
                case Underline2.Top:
                    return CellVerticalAlign.Top;
                case Underline2.Bottom:
                    return CellVerticalAlign.Bottom;
                case Underline2.Center:
                    return CellVerticalAlign.Middle;
            }
            return CellVerticalAlign.Middle;
        }
        public ConverterContext Settings
        {
            get
            {
                return Context3;
            }
        }
        public Dictionary<KeyValuePair<string, FontStyleKind>, FontAttribute> FontAttributes { get { return FontAttributeMap; } }
        public IXmlNode DocumentElement
        {
            get
            {
                return Root;
            }
        }
        /// <summary>
        /// Each call returns a new processor that shares this formatter's single `CharacterRules`
        /// instance.
        /// </summary>
        public override TextLayoutBuilder CreateMetrics()
        {
            return new RuleProcessor(CharRules);
        }
        public bool IsFieldNode(StyledElement node)
        {
            // True only when the document's field collection finds a field for this node and that
            // field's type is 3; the lookup runs twice, once for the null test and once for the
            // type.
            return Options.Document.Fields.Find(node) != null && Options.Document.Fields.Find(node).Type == 3;
        }
        public bool HasValueAttribute(StyledElement node)
        {
            // The node must have a descendant at this path that carries attribute 5695, and that
            // attribute's type must be one of 1, 2, 3 or 4; otherwise the result is false.
            var valueNode = node.SelectSingleNode(new int[] { 553654157 });
            if (valueNode == null || valueNode.Attributes[5695] == null)
            {
                return false;
            }
            int type = valueNode.Attributes[5695].Type;
            return type == 1 || type == 4 || type == 3 || type == 2;
        }
        /// <summary>
        /// Combines the box with a freshly constructed `EdgeValues` and the margins from
        /// `BuildMargins`; the cast to `ContentElement` throws if `element` is another node type.
        /// </summary>
        public virtual BoxModel BuildFormatResult(IXmlNode element, FormatElement box, bool stackBefore, bool stackAfter, bool keepTogether, bool first, bool last, ContextState state)
        {
            SideMap<Margin> margins = BuildMargins((ContentElement)element, box, stackBefore, stackAfter, keepTogether);
            return new BoxModel(box, new EdgeValues(), margins);
        }
        /// <summary>
        /// Chooses four zero-length margins whose layout direction comes from the parent box, or
        /// from the box itself when it has no parent. A deferred style wins over the flags, and
        /// `stackBefore` wins over `stackAfter`. With `stackBefore`, the first two slots get
        /// stacked margins; with `stackAfter`, the last two do. With neither flag, all four are
        /// plain zero lengths.
        /// </summary>
        internal SideMap<Margin> BuildMargins(ContentElement element, FormatElement box, bool stackBefore, bool stackAfter, bool keepTogether)
        {
            LayoutContext edges = (box.Parent ?? box).Edges;
            if (box.Style.IsDeferred)
            {
                return SideMap<Margin>.FromStartEnd(edges, new LengthMargin(0d, false, true), new LengthMargin(0d, false, true), new LengthMargin(0d, false, true), new LengthMargin(0d, false, true));
            }
            if (stackBefore)
            {
                return SideMap<Margin>.FromStartEnd(edges, new StackedMargin(Geometry.Empty), new StackedMargin(Geometry.Empty), new LengthMargin(0d, false, true), new LengthMargin(0d, false, true));
            }
            if (stackAfter)
            {
                return SideMap<Margin>.FromStartEnd(edges, new LengthMargin(0d, false, true), new LengthMargin(0d, false, true), new StackedMargin(Geometry.Empty), new StackedMargin(Geometry.Empty));
            }
            return SideMap<Margin>.FromStartEnd(edges, new LengthMargin(0d, false, true), new LengthMargin(0d, false, true), new LengthMargin(0d, false, true), new LengthMargin(0d, false, true));
        }
        protected internal override void PrepareText()
        {
            // Returns early so the default style is built only once per formatter, however many
            // times layout calls this.
            if (textBuilder != null)
            {
                return;
            }
            var frames = new Set<Geometry.SimpleFuzzy>();
            frames.Add((Geometry.SimpleFuzzy)Geometry.Empty);
            var boxData = new Set<Geometry.Data>();
            boxData.Add(Geometry.DefaultBoxData);
            var families = new Set<FontFamilyList>();
            var descriptors = new Set<FontDescriptor>();
            var styles = new Set<TextStyle>();
            // `Style` and `Layout` are replaced here with empty builders, so any values set on
            // them before the first call are discarded.
            Style = new Geometry.SimpleFuzzy.SimpleBuilder(new Geometry.Data.TriangularBuilder(boxData, new Geometry.Data(0d, int.MaxValue)), frames, (Geometry.SimpleFuzzy)Geometry.Create(0d, int.MaxValue, false));
            Layout = new Border2.ElementStyleBuilder(null, new Set<Border2>(), null, new Set<BorderRule>());
            var fontBuilder = new FontDescriptor.FontDescriptorBuilder(descriptors, new FontFamilyList.Builder(families));
            // A NaN start value is used here, while the `Style` builder above starts from 0, so
            // the text frame begins with no fixed length.
            var dataBuilder = new Geometry.Data.TriangularBuilder(boxData, new Geometry.Data(double.NaN, int.MaxValue));
            var frameBuilder = new Geometry.SimpleFuzzy.SimpleBuilder(dataBuilder, frames, new Geometry.SimpleFuzzy(dataBuilder.Initial, false));
            // The fixed values below form the base text style every run inherits unless a later
            // style overrides them.
            textBuilder = new TextStyle.StyleBuilder(styles, null, frameBuilder, fontBuilder, (PublisherFontSettings)Renderer.Factory.Settings[PageSetting.Margins], 0.7443);
            textBuilder.LineHeightFactor = 1.147;
            textBuilder.FontDescriptor.Families.Add("Calibri");
            textBuilder.FontSize = 9.96;
            textBuilder.ExplicitLength = double.NaN;
            textBuilder.FontDescriptor.Size = 100d;
            textBuilder.FontDescriptor.Style = FontStyle.Normal;
            textBuilder.FontDescriptor.Smoothing = FontSmoothing.Normal;
            textBuilder.FontDescriptor.Weight = 400;
            textBuilder.Width = TextDirection.Start;
            textBuilder.Decoration = TextDecoration.None;
            textBuilder.HasOutline = true;
            textBuilder.IsFlagged = false;
            textBuilder.Variant = TextAlignment2.Start2;
            textBuilder.LayoutData.Data.Set(11.47, true, true, true, 1);
            textBuilder.IsSynthetic = false;
            // `Create` must come before `BaseStyle` is set, and `Reset` after, so the builder
            // keeps the finished style as its base and starts with clean state for the next style
            // it builds.
            textSource = textBuilder.Create();
            textBuilder.BaseStyle = textSource;
            textBuilder.Reset();
        }
        /// <summary>
        /// Holds a character-to-flag map built from the settings: `false` marks a character that
        /// may not start a line, and `true` marks one that may not end a line. Characters in
        /// neither list have no entry.
        /// </summary>
        protected class CharacterRules
        {
            /// <summary>
            /// 120 is the sum of bits 8, 16, 32 and 64, so masking with its complement clears all
            /// four break bits before one is set again; `ProhibitFlag` is bit 32 alone.
            /// </summary>
            private const TextOptions BreakFlags = (TextOptions)120;
            private const TextOptions ProhibitFlag = (TextOptions)32;
            private readonly BoundsMap<bool> rules;
            public CharacterRules(WordInputSettings settings)
            {
                rules = new BoundsMap<bool>(settings.CanNotStartLine.Length + settings.CanNotEndLine.Length);
                foreach (char notStart in settings.CanNotStartLine)
                {
                    rules.Set(notStart, false);
                }
                foreach (char notEnd in settings.CanNotEndLine)
                {
                    rules.Set(notEnd, true);
                }
            }
            /// <summary>
            /// Walks the runs in order, and each step may rewrite the flags of the current run or
            /// the one before it. Later steps win over earlier ones: the class-based default, then
            /// the start and end rules, then the special codes. The loop always ends by allowing a
            /// break after the last run.
            /// </summary>
            public void ApplyLineBreakRules(ItemList<TextLine.TextRun> runs)
            {
                for (var j = 0; j < runs.Count; j++)
                {
                    // Runs already flagged `Preset` keep their flags, and only the later rule
                    // steps adjust them.
                    if ((runs[j].Options & TextOptions.Preset) == 0)
                    {
                        switch (runs[j].Category.bidiClass)
                        {
                            case 1:
                            case 2:
                            case 9:
                            case 16:
                                runs.Items[j].Options |= TextOptions.Space;
                                break;
                            case 30:
                            case 32:
                                runs.Items[j].Options |= TextOptions.BreakAllowed;
                                break;
                            // A group of consecutive class-7 runs is treated as one unit: every
                            // run but the last is prohibited and the last is allowed. Here `j`
                            // moves to that last run, so the outer loop resumes after the group.
                            // For example, three class-7 runs at indices 2 to 4 give prohibit,
                            // prohibit, allow, and the next iteration starts at 5.
                            case 7:
                                while (j < runs.Count - 1 && runs[j + 1].Category.bidiClass == 7)
                                {
                                    runs.Items[j++].Options |= TextOptions.BreakProhibited;
                                }
                                runs.Items[j].Options |= TextOptions.BreakAllowed;
                                break;
                            default:
                                runs.Items[j].Options |= TextOptions.BreakProhibited;
                                break;
                        }
                    }
                    bool cannotEnd;
                    if (rules.TryGetValue(runs[j].Code, out cannotEnd))
                    {
                        if (cannotEnd)
                        {
                            // A cannot-end character in the final position is left alone here,
                            // because the final step after the loop always allows a break there.
                            if (j < runs.Count - 1)
                            {
                                runs.Items[j].Options &= ~BreakFlags;
                                runs.Items[j].Options |= TextOptions.BreakProhibited;
                            }
                        }
                        else
                        {
                            // A cannot-start character forbids a break before it by rewriting the
                            // previous run, unless that run is already marked as a space.
                            if (j > 0 && (runs[j - 1].Options & TextOptions.Space) == 0)
                            {
                                runs.Items[j - 1].Options &= ~BreakFlags;
                                runs.Items[j - 1].Options |= TextOptions.BreakProhibited;
                            }
                        }
                    }
                    // Applies only to the first run, and only when it carries the `LineStart`
                    // flag; codes 84 and 163 there always allow a break.
                    if (j == 0 && (runs[j].Options & TextOptions.LineStart) != 0)
                    {
                        int code = runs[j].Code;
                        if (code == 84 || code == 163)
                        {
                            runs.Items[j].Options &= ~BreakFlags;
                            runs.Items[j].Options |= TextOptions.BreakAllowed;
                        }
                    }
                    if (j > 0)
                    {
                        switch (runs[j].Code)
                        {
                            case 183:
                                if ((runs[j - 1].Options & TextOptions.Space) == 0)
                                {
                                    runs.Items[j - 1].Options &= ~BreakFlags;
                                    runs.Items[j - 1].Options |= TextOptions.BreakAllowed;
                                }
                                break;
                            case 46:
                                // Code 46 re-allows a break only when the run before it has code
                                // 32; any other predecessor is left untouched.
                                if (runs[j - 1].Code == 32)
                                {
                                    runs.Items[j - 1].Options &= ~BreakFlags;
                                    runs.Items[j - 1].Options |= TextOptions.BreakAllowed;
                                }
                                break;
                        }
                    }
                    // Unlike the other cases, this clears only bit 32 on the previous run, so its
                    // other break bits survive alongside the new `BreakAllowed`.
                    if (j > 0 && runs[j].Code == 666)
                    {
                        runs.Items[j - 1].Options &= ~ProhibitFlag;
                        runs.Items[j - 1].Options |= TextOptions.BreakAllowed;
                    }
                    // The bounds are exclusive, so codes exactly 0x4e00 or 0x9fff are not caught
                    // here; every code between them allows a break after itself regardless of
                    // earlier steps.
                    if (0x4e00 < runs[j].Code && runs[j].Code < 0x9fff)
                    {
                        runs.Items[j].Options &= ~BreakFlags;
                        runs.Items[j].Options |= TextOptions.BreakAllowed;
                    }
                }
                // Guarded so that an empty run list is left unchanged instead of indexing -1.
                if (runs.Count > 0)
                {
                    runs.Items[runs.Count - 1].Options &= ~BreakFlags;
                    runs.Items[runs.Count - 1].Options |= TextOptions.BreakAllowed;
                }
            }
        }
        /// <summary>
        /// Connects the layout engine's Unicode-mapping hook to the shared `CharacterRules`, so
        /// line-break flags are applied to the builder's own `Infos` list.
        /// </summary>
        private class RuleProcessor : TextLayoutBuilder
        {
            private CharacterRules charRules;
            public RuleProcessor(CharacterRules charRules)
            {
                this.charRules = charRules;
            }
            public override void ApplyUnicodeMapping()
            {
                charRules.ApplyLineBreakRules(Infos);
            }
        }
        /// <summary>
        /// Builds the page-level box and copies each side's page margin into a non-stacked length
        /// margin; the margin map is replaced first, so no earlier margins carry over.
        /// </summary>
        protected override LayoutBox CreateBox(ContentGroups groups, ContentPage page)
        {
            var box = new FormatElement(this, WmlElementDescriptor.Page, null, groups.Root, page.Root, page.LayoutContext, null);
            box.Offsets.margins = new SideMap<Margin>();
            foreach (Side side in Sides.All)
            {
                box.Offsets.Margins[side] = new LengthMargin(page.Margins[side], false, false);
            }
            return box;
        }
        protected override LayoutBox CreateBoxFor(LayoutBox parent, ContentSource source)
        {
            // Each section box hangs under `parent`, shares its content, and records the source's
            // edge as its dock property.
            var box = new FormatElement(this, WmlElementDescriptor.SectionBreak, parent, parent.Content2, source.LayoutContext, null);
            box.SetData(DataKeys.DockProperty, source.Edge);
            return box;
        }
        public ColorValue GetColor(StyledElement node)
        {
            // The base `Template` returns null, so this overload throws unless a subclass
            // overrides `Template`.
            return GetColor(node, Template.colors);
        }
        /// <summary>
        /// Returns the largest leaf length under the element, not the sum. A leaf with no source
        /// node, or one whose style is flagged as selected, counts as 0. For example, children with
        /// lengths 3 and 5 give 5. The cast to `StyledElement` throws if a leaf's source node is
        /// another type.
        /// </summary>
        protected double MeasureHeight(ContentElement element)
        {
            double height = 0d;
            if (element.Children3 == null || element.Children3.Count == 0)
            {
                if (element.SourceNode == null || ((StyledElement)element.SourceNode).ElementStyle.Get<bool>(CustomKeys.IsSelected))
                {
                    return 0d;
                }
                return element.Length;
            }
            foreach (ContentElement child in element.Children3)
            {
                height = Math.Max(height, MeasureHeight(child));
            }
            return height;
        }
        public virtual Border2 GetLayoutContent()
        {
            return null;
        }
        /// <summary>
        /// The base returns NaN on every side for subclasses to replace.
        /// </summary>
        internal virtual IMutableSideValues<Interval> GetMarginRange(ContentElement element)
        {
            var range = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
            return range;
        }
        /// <summary>
        /// The base version always sets `brush` to null; overrides supply a real clip region.
        /// </summary>
        public virtual void GetDrawingSurface(out Brush2 brush, Vector origin, LayoutBox box)
        {
            brush = null;
        }
        /// <summary>
        /// Reads the line spacing from the element's style under the tolerance key; `children` is
        /// not used here, and the cast throws if the source node is not a `StyledElement`.
        /// </summary>
        public virtual double GetLineSpacing(ContentElement element, ChildCollection children)
        {
            var style = ((StyledElement)element.SourceNode).ElementStyle;
            return style.Get<double>(Keys.Tolerance);
        }
    }
}
