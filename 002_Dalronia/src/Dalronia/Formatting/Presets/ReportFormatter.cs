/*
 * Converts a wordprocessing package part into the ContentElement tree that the ContentFormatter
 * base lays out, and answers the per-element questions the base asks. The constructor loads font
 * faces. Prepare reads the styles and numbering parts, then calls BuildBody. BuildBody builds
 * elements from the body, normalizes paragraphs, splits the body into sections and gives each
 * section a ContentBuilder with header and footer region alternatives. During layout the base
 * calls back into Flags, BuildLayout, CreateOutput, the margin, padding and border getters and the
 * table methods, which read the state (styleResolver, range maps, fontFaces) filled in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Dalronia.Collections;
using Dalronia.Components;
using Dalronia.Configuration;
using Dalronia.Core.Formatting.Fields;
using Dalronia.Core.Formatting.Merging;
using Dalronia.Document.Styling;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Imaging;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Attributes;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.XmlImages;
using Dalronia.IO;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;


namespace Dalronia.Formatting.Presets {
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using BorderSide = Dalronia.Edges;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using NodeAttribute = Dalronia.Xml.IAttribute;
	using Padding2 = Dalronia.Document.Styling.EdgeInsets;
	// The text node that carries its own text (GetSourceText reads it before the element switch): the list label
	// StyleSheetLoader puts in front of a numbered paragraph (an ElementKind.Text element named ListLabel).
	using LiteralNode = Dalronia.Document.Styling.GeneratedElement;
	using ElementNode = Dalronia.Components.ElementNode;
	using ContentKind = Dalronia.Formatting.Contents.ContentKind;
	using Style = Dalronia.Document.Styling.Style;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ColorAttribute = Dalronia.Formatting.Attributes.ColorAttribute;
	using Layout2 = Dalronia.TextData;
	using FontStyleFlags = Dalronia.Formatting.Uris.FontStyleKind;
	using FontFace = Dalronia.Formatting.Uris.FontAttribute;
	using Vector = Dalronia.Formatting.EdgeValues;
	using IImageDataSource = Dalronia.Formatting.CustomXml.CustomXmlReader;
	using ColorValueAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using FieldResult = Dalronia.Formatting.Fields.FieldResult;
	using Pixel = Dalronia.Drawing.Pixels.Pixel;
	using DecorationNode = Dalronia.Xml.Styles.Style;
	using SectionInfo = Dalronia.Components.LevelCounter;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ElementCollection = Dalronia.Formatting.Layout.ElementCollection;
	using DocumentMetadata = Dalronia.Core.Formatting.Fields.TocFieldParser;
	using DecorationItem = Dalronia.Xml.Styles.StyleLayer;
	using HslConverter = Dalronia.Drawing.Imaging.HueModels.HslConverter;
	using HslFormat = Dalronia.Drawing.Imaging.HueModels.HslFormat;
	using Format32bppArgb = Dalronia.Drawing.Pixels.Formats.Format32bppArgb;
    /// <summary>
    /// Node kinds are told apart by name id (node.Name.LocalName.Id) throughout, so the same id
    /// lists recur in Flags, BuildLayout, IsVisibleImage and the margin and border getters;
    /// changing how an id is classified in one place usually needs matching changes in the others.
    /// </summary>
    public class ReportFormatter : ContentFormatter {
        /// <summary>
        /// Name table for the package; every attribute and element-name lookup below goes through
        /// it, so it must be set before any other member runs.
        /// </summary>
        private readonly ComponentGroup formatNames;
        /// <summary>
        /// Created by EnsureLayout with empty sets and not read elsewhere in this class.
        /// </summary>
        internal DecorationNode.ElementStyleBuilder styleSheet;
        private IXmlNode documentElement;
        internal PackagePart sourceContent;
        /// <summary>
        /// Built in Prepare or BuildBody from styleResolver and fed the numbering part or numbering
        /// elements found under the document root.
        /// </summary>
        internal ListStyleReader listBuilder;
        /// <summary>
        /// Holds the title-page, portrait and restart-numbering options read while sections are
        /// built; CreateOutput reads HasTitlePage from it, so BuildBody must have run before text
        /// formats are created.
        /// </summary>
        internal SectionProperties headerFooterOptions;
        private WordInput wordInput;
        /// <summary>
        /// Resolves paragraph, run, page and font properties into node styles; Flags,
        /// NormalizeParagraph, table layout and frame margins all call it, so it must exist before
        /// BuildNodes runs.
        /// </summary>
        internal StyleSheetLoader styleResolver;
        /// <summary>
        /// Lazily created by the DocumentInfo property; access it through that property so
        /// LastUpdated is set on first use.
        /// </summary>
        private DocumentMetadata documentInfo;
        /// <summary>
        /// Built once per instance from wordInput and shared by every text buffer that
        /// CreateTextBuffer returns.
        /// </summary>
        private LineBreakRules lineBreakRules;
        /// <summary>
        /// On first access creates the metadata object and stamps LastUpdated with the creation
        /// time from the render settings, falling back to the current time; later calls return the
        /// same instance.
        /// </summary>
        internal DocumentMetadata DocumentInfo {
            get {
                if (documentInfo == null) {
                    documentInfo = new DocumentMetadata(formatNames);

                    DateTime result;
                    // The creation time comes from the FormattingContext stored under
                    // RenderSettingKey, so that setting must be present or the cast fails.
                    string dateTimeString = ((FormattingContext)Host.Factory.Settings[PageSetting.RenderSettingKey]).CreationTime;
                    // An empty string or text that DateTime.TryParse rejects both fall back to
                    // DateTime.Now, so the result never stays at its default value.
                    if (string.IsNullOrEmpty(dateTimeString) || !DateTime.TryParse(dateTimeString, out result)) {
                        result = DateTime.Now;
                    }
                    // documentInfo is already assigned at this point, so going through the
                    // property here returns the same object and does not recurse.
                    DocumentInfo.LastUpdated = result;
                }
                return documentInfo;
            }
        }
        /// <summary>
        /// Image streams collected by XmlImageExtractor in Flags and LayoutNestedTable, keyed by
        /// name; the same dictionary instance is handed to each extractor, so all of them add to
        /// one shared map.
        /// </summary>
        protected Dictionary<string, Stream> EmbeddedStreams {
            get {
                return embeddedStreams;
            }
        }
        /// <summary>
        /// Maps each section ContentElement built in BuildBody to the element that closes it;
        /// BuildBody reads it back to find page size, margins and header or footer references, and
        /// its Count tells whether a section break must be inserted.
        /// </summary>
        private readonly Hashtable rowSections = new Hashtable();
        /// <summary>
        /// Interns tag names such as "body" and "default-header" so the same string always yields
        /// the same Tag, which lets tags serve as dictionary keys across sections.
        /// </summary>
        private readonly TagTable tags = new TagTable(7, true);
        /// <summary>
        /// Scratch list for LayoutCell: BuildNodes puts the built cell at index 0, which is read
        /// and then cleared before the next cell.
        /// </summary>
        private readonly List<ContentElement> pendingCells = new List<ContentElement>();
        /// <summary>
        /// Font faces keyed by family name and style flags; filled by LoadFontFaces and looked up
        /// by CreateOutput before falling back to a plain family name.
        /// </summary>
        internal Dictionary<KeyValuePair<string, FontStyleFlags>, FontFace> fontFaces = new Dictionary<KeyValuePair<string, FontStyleFlags>, FontFace>();
        /// <summary>
        /// Maps a font family to the alternative name read from the font table; CreateOutput adds
        /// the alternative after the family as a second choice.
        /// </summary>
        internal Dictionary<string, string> fontFallbacks = new Dictionary<string, string>();
        /// <summary>
        /// Public map from id to SectionInfo; nothing in this class reads or writes it.
        /// </summary>
        public Dictionary<int, SectionInfo> SectionsById = new Dictionary<int, SectionInfo>();
        internal IImageDataSource styleRegistry = new IImageDataSource();
        /// <summary>
        /// Shared with every XmlImageExtractor this class creates, so all extracted image streams
        /// land here.
        /// </summary>
        private Dictionary<string, Stream> embeddedStreams = new Dictionary<string, Stream>();
        /// <summary>
        /// Remembers the PageBuilder created for each drawing node so Flags builds resources and
        /// text-box contents only once per node.
        /// </summary>
        internal ChainedDictionary<IXmlNode, Dalronia.Publisher.Layout.PageBuilder> resourceByElement = new ChainedDictionary<IXmlNode, Dalronia.Publisher.Layout.PageBuilder>();
        /// <summary>
        /// Range id to range name, recorded when NormalizeParagraph meets an id 3472 child.
        /// </summary>
        private Dictionary<int, string> rangeNames = new Dictionary<int, string>();
        /// <summary>
        /// Range name to the id 628 children seen while that range was open;
        /// FieldGroupMerger.ExpandAll consumes it at the end of BuildBody.
        /// </summary>
        private Dictionary<string, List<ContentElement>> rangeRows = new Dictionary<string, List<ContentElement>>();
        /// <summary>
        /// Ids of ranges opened but not yet closed; it lives on the instance, so a range opened in
        /// one paragraph stays open across later paragraphs until its id 3471 child is met.
        /// </summary>
        private List<int> openRanges = new List<int>();
        /// <summary>
        /// Id 1172 children gathered by NormalizeParagraph and handed to FieldGroupMerger.ExpandAll
        /// after the whole body is built.
        /// </summary>
        private List<ContentElement> fieldElements = new List<ContentElement>();

        /// <summary>
        /// Colour for the synthetic borders GetBorder draws around containers inside fixed
        /// elements; the three-component array starts at zero.
        /// </summary>
        private readonly ColorValue frameBorderColor = new ColorValue(SRgbColorSpace.Instance, new double[3]);

        /// <summary>
        /// Constructor used when the formatter reads from a package part: the name table comes from
        /// the part's package and font faces are loaded at once, so the part must belong to a
        /// package with a font-table part or LoadFontFaces returns with no faces.
        /// </summary>
        internal ReportFormatter(DataSource source, DocumentPublisher publisher, IProcessingContext context, PackagePart sourceContent, PageBounds bounds) :
            base(source, context, bounds, publisher) {
            this.sourceContent = sourceContent;
            // Reads the WordInput settings under WordInputKey; the line-break rules below are
            // built from them.
            wordInput = ((WordInput)context.Factory.Settings[PageSetting.WordInputKey]);
            formatNames = sourceContent.Package.Names;
            LoadFontFaces();
            lineBreakRules = new LineBreakRules(wordInput);
        }

        /// <summary>
        /// Constructor for callers that supply the name table directly; it sets no sourceContent
        /// and loads no font faces, so Prepare and LoadFontFaces must not be used with it and
        /// BuildBody is the entry point instead.
        /// </summary>
        public ReportFormatter(DataSource source, DocumentPublisher publisher, IProcessingContext context, PageBounds bounds, ComponentGroup formatNames) :
            base(source, context, bounds, publisher) {
            this.formatNames = formatNames;
            wordInput = ((WordInput)context.Factory.Settings[PageSetting.WordInputKey]);
            lineBreakRules = new LineBreakRules(wordInput);
        }

        public IXmlNode DocumentElement {
            get {
                return documentElement;
            }
        }

        public ComponentGroup FormatNames {
            get {
                return formatNames;
            }
        }

        internal Dictionary<KeyValuePair<string, FontStyleFlags>, FontFace> FontFaces {
            get {
                return fontFaces;
            }
        }

        public Dictionary<string, string> FontFallbacks {
            get {
                return fontFallbacks;
            }
        }

        /// <summary>
        /// Elements whose source name id is 1144 or 1156 count as static content, the same ids
        /// BuildBody hands to the inline footer and header builders; every other id, 74 included,
        /// is not static.
        /// </summary>
        protected override bool IsStaticContent(ContentElement element) {
            switch (element.SourceNode.Name.LocalName.Id) {
                case 74:
                    return false;
                case 1144:
                case 1156:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds the first package part whose type is the font table, then for each font entry
        /// records a FontFace per style child (ids 1114, 1111, 1113, 1112 map to Regular, Bold,
        /// Italic, BoldItalic) and an alternative name for id 971 children.
        /// </summary>
        protected void LoadFontFaces() {
            PackagePart fontTable = null;
            // The package enumerates as DictionaryEntry pairs; the loop stops at the first
            // font-table part, so any later one is ignored.
            foreach (DictionaryEntry entry in sourceContent.Package) {
                if (((PackagePart)entry.Value).Type == ContentType.WordprocessingContentTypes.FontTable) {
                    fontTable = (PackagePart)entry.Value;
                    break;
                }
            }

            // With no font-table part both dictionaries stay empty and CreateOutput falls back to
            // plain family names.
            if (fontTable == null)
                return;

            foreach (IXmlNode fontNode in fontTable.XmlDocument.Children) {
                // The family key comes from each entry's name attribute; all faces and the
                // fallback found under that entry share it.
                string key = fontNode.Attributes[formatNames.NameAttribute].ToString();
                foreach (IXmlNode font in fontNode.Children) {
                    switch (font.Name.LocalName.Id) {
                        case 1114:
                            FontStyleFlags weight = FontStyleFlags.Regular;
                            string path = font.Attributes[formatNames.IdAttribute].ToString();
                            string fontKey = font.Attributes[formatNames.FontKeyAttribute].ToString();
                            FontFace face = new FontFace(key, fontKey, path, weight, fontTable);
                            // Dictionary.Add throws on a duplicate key, so two children of the
                            // same style under one family name make loading fail.
                            FontFaces.Add(new KeyValuePair<string, FontStyleFlags>(key, weight), face);
                            break;
                        case 1111:
                            weight = FontStyleFlags.Bold;
                            path = font.Attributes[formatNames.IdAttribute].ToString();
                            fontKey = font.Attributes[formatNames.FontKeyAttribute].ToString();
                            face = new FontFace(key, fontKey, path, weight, fontTable);
                            FontFaces.Add(new KeyValuePair<string, FontStyleFlags>(key, weight), face);
                            break;
                        case 1113:
                            weight = FontStyleFlags.Italic;
                            path = font.Attributes[formatNames.IdAttribute].ToString();
                            fontKey = font.Attributes[formatNames.FontKeyAttribute].ToString();
                            face = new FontFace(key, fontKey, path, weight, fontTable);
                            FontFaces.Add(new KeyValuePair<string, FontStyleFlags>(key, weight), face);
                            break;
                        case 1112:
                            weight = FontStyleFlags.BoldItalic;
                            path = font.Attributes[formatNames.IdAttribute].ToString();
                            fontKey = font.Attributes[formatNames.FontKeyAttribute].ToString();
                            face = new FontFace(key, fontKey, path, weight, fontTable);
                            FontFaces.Add(new KeyValuePair<string, FontStyleFlags>(key, weight), face);
                            break;
                        case 971:
                            string altName = font.Attributes[formatNames.AltNameAttribute].ToString();
                            // Add throws if a family already has an alternative name, so at most
                            // one such child per family is accepted.
                            fontFallbacks.Add(key, altName);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a node for the base tree builder: whether it flows inline (isFlow), its
        /// ContentKind and ElementKind, whether it is transparent (children taken in its place),
        /// whether it is a leaf, and isSkipped, which is always false here. Several cases also
        /// change state as a side effect: they resolve the parent's style, record document metadata
        /// or field characters, extract images, or build drawing resources.
        /// </summary>
        protected override void Flags(IXmlNode node, ContentElement parent, bool inheritFlow, out bool isFlow, out ContentKind options, out ElementKind kind, out bool isTransparent, out bool isLeaf, out bool isSkipped) {
            isSkipped = false;

            switch (node.Name.LocalName.Id) {
                // Ids 1144 and 1156 are transparent and not flow, so their children are lifted
                // into the parent; their content is gathered separately by BuildBody as inline
                // footers and headers.
                case 1144:
                case 1156:
                    options = ContentKind.Flow;
                    isFlow = false;
                    isLeaf = false;
                    isTransparent = true;
                    kind = ElementKind.Unsupported;
                    break;
                case 564:
                    options = ContentKind.Block;
                    isFlow = true;
                    kind = ElementKind.Field;
                    isTransparent = false;
                    isLeaf = false;
                    // If the style sheet defines a default paragraph style it becomes the base
                    // style of this node, so inherited properties resolve against it; without one
                    // the style is left as is.
                    if (!styleResolver.DefaultStyles.ContainsKey(ParagraphKind.Paragraph))
                        break;
                    ((ElementNode)node).style.BaseStyle = styleResolver.DefaultStyles[ParagraphKind.Paragraph];
                    break;
                case 628:
                    options = ContentKind.Flow;
                    isFlow = true;
                    kind = ElementKind.Row;
                    isTransparent = false;
                    isLeaf = false;
                    break;
                case 1378:
                    // When the document has a table of contents every text child gets Option4;
                    // IsCollapsible then collapses elements whose first text child has any flag
                    // set. The loop casts every child to TextNode.
                    if (DocumentInfo.ContainsToc)
                        foreach (TextNode item in node.Children) {
                            item.Flags |= TextNode.TextFlags.Option4;
                        }
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Text;
                    isTransparent = false;
                    isLeaf = true;
                    break;
                case 2852:
                case 3930:
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Text;
                    isTransparent = false;
                    isLeaf = true;
                    break;
                case 1:
                case 1381:
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Tab;
                    isTransparent = false;
                    isLeaf = false;
                    // Tab ids 1 and 1381 get an extra one-character text child appended to the
                    // node, so the tab element has text content of its own.
                    node.Children.Add(new TextNode(this.FormatNames.TextElementName, node, node.Content, new string('·', 1), TextRunContainer.CharClass.Ascii));
                    break;
                case 1315:
                case 4012:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    // Property ids read into the parent's style: the parent style is filled, its
                    // Element is pointed at the parent node and then resolved, so later style
                    // reads on the parent see these values. The same three steps follow for ids
                    // 1288, 1392, 1405 and 1428.
                    styleResolver.ReadFontProperties(node, ((ElementNode)node.Parent).style);
                    ((ElementNode)node.Parent).style.Element = ((ElementNode)node.Parent);
                    ((ElementNode)node.Parent).style.Resolve();
                    break;
                case 1288:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    // Unlike the other property readers, run properties also receive the parent
                    // ContentElement.
                    styleResolver.ReadRunProperties(node, parent, ((ElementNode)node.Parent).style);
                    ((ElementNode)node.Parent).style.Element = ((ElementNode)node.Parent);
                    ((ElementNode)node.Parent).style.Resolve();
                    break;
                case 1392:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    styleResolver.ReadStyleProperties(((ElementNode)node.Parent).style, node, false);
                    ((ElementNode)node.Parent).style.Element = ((ElementNode)node.Parent);
                    ((ElementNode)node.Parent).style.Resolve();
                    break;
                // These ids are transparent flow wrappers with no side effects; their children are
                // lifted into the enclosing element.
                case -8349:
                case 1282:
                case 1299:
                case 2878:
                case 3721:
                case 3846:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 1405:
                    styleResolver.ReadParagraphProperties(node, ((ElementNode)node.Parent).style);
                    ((ElementNode)node.Parent).style.Element = ((ElementNode)node.Parent);
                    ((ElementNode)node.Parent).style.Resolve();
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 1428:
                    styleResolver.ReadPageProperties(node, ((ElementNode)node.Parent).style);
                    ((ElementNode)node.Parent).style.Element = ((ElementNode)node.Parent);
                    ((ElementNode)node.Parent).style.Resolve();
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                // Id 821 is transparent and not flow, so its children go straight to the parent;
                // table layout handles it separately through LayoutRow.
                case 821:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 1431:
                case 3067:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Container;
                    break;
                case 3084:
                case 3901:
                    isTransparent = true;
                    isLeaf = true;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Container;
                    break;
                case 519:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Row;
                    break;
                // Id 1172 follows the caller's flow mode: inside flow content it flows, otherwise
                // it becomes a block. NormalizeParagraph collects these elements for field
                // expansion.
                case 1172:
                    isTransparent = false;
                    isLeaf = false;
                    isFlow = inheritFlow;
                    options = inheritFlow ? ContentKind.Flow : ContentKind.Block;
                    kind = ElementKind.Row;
                    break;
                // Ids 3471 and 3472 are leaf rows that follow the caller's flow mode;
                // NormalizeParagraph reads their range id attributes to open and close named
                // ranges.
                case 3471:
                case 3472:
                    isTransparent = false;
                    isLeaf = true;
                    isFlow = inheritFlow;
                    options = inheritFlow ? ContentKind.Flow : ContentKind.Block;
                    kind = ElementKind.Row;
                    break;
                case 3168:
                    // The node's text becomes the "AUTHOR" entry of the metadata results; Add on
                    // the results is called for every such node met.
                    DocumentInfo.Result.Add("AUTHOR", GetElementText(node));
                    isTransparent = true;
                    isLeaf = true;
                    isFlow = false;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 3642:
                    // IsFirstPass is OR-ed, so once any field character asks for another pass it
                    // stays true for the rest of the build.
                    IsFirstPass |= DocumentInfo.ProcessFieldChar(node);
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 3646:
                    IsFirstPass |= DocumentInfo.ProcessSimpleField(node);
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Text;
                    break;
                // Id 128 is a flow text leaf when its break-type attribute is missing or has type
                // 2; any other break type turns it into a block row, so it splits the flow instead
                // of joining a line.
                case 128:
                    isTransparent = false;
                    isLeaf = true;
                    isFlow = true;
                    if (node.Attributes[this.FormatNames.BreakTypeAttribute] == null || node.Attributes[this.FormatNames.BreakTypeAttribute].Type == 2) {
                        options = ContentKind.Flow;
                        kind = ElementKind.Text;
                    } else {
                        options = ContentKind.Block;
                        kind = ElementKind.Row;
                    }
                    break;
                case 1331:
                    isTransparent = false;
                    isLeaf = true;
                    isFlow = true;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 2876:
                    // When the parent element already wraps this very node, the node is laid out
                    // as a fixed block leaf and the parent's SourceNode is cleared, leaving the
                    // parent as a sourceless container.
                    if (parent.SourceNode == node) {
                        isFlow = false;
                        isLeaf = true;
                        kind = ElementKind.Fixed;
                        options = ContentKind.Block;
                        isTransparent = false;
                        parent.SourceNode = null;
                    } else if (((ElementNode)node).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameTextName }) != null) {
                        isFlow = false;
                        kind = ElementKind.Row;
                        isLeaf = true;
                        isTransparent = false;
                        options = new ContentKind(node, true, false, false);
                    } else {
                        isFlow = false;
                        isTransparent = false;
                        isLeaf = true;
                        kind = ElementKind.Fixed;
                        options = ContentKind.Block;
                    }
                    break;
                case 2880:
                    isTransparent = false;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Container;
                    break;
                case 3898:
                    // Id 3898 runs the image extractor over the node before its children are
                    // built, so image streams exist in embeddedStreams by the time they are
                    // referenced.
                    new XmlImageExtractor(styleRegistry, this.FormatNames) {
                                     ImageStreams = embeddedStreams
                    }.ProcessImageNodes(node);
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Container;
                    break;
                case 3899:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = false;
                    options = ContentKind.Block;
                    kind = ElementKind.Container;
                    break;
                case 4592:
                    isTransparent = true;
                    isLeaf = true;
                    isFlow = false;
                    options = ContentKind.Flow;
                    kind = ElementKind.Unsupported;
                    break;
                case 3927:
                    isTransparent = true;
                    isLeaf = false;
                    isFlow = inheritFlow;
                    options = inheritFlow ? ContentKind.Flow : ContentKind.Block;
                    kind = ElementKind.Unsupported;
                    break;
                case 4656:
                    isTransparent = false;
                    isLeaf = true;
                    isFlow = false;
                    options = ContentKind.Flow;
                    kind = ElementKind.Image;
                    break;
                case 360:
                case 442:
                case 616:
                case 631:
                case 696:
                case 1766:
                case 2058:
                case 2396:
                case 2592: {
                    // Drawing ids. As for id 2876, a node re-entered as its own parent's source
                    // becomes a block image leaf and clears the parent's SourceNode.
                    if (parent.SourceNode == node) {
                        isFlow = false;
                        isLeaf = true;
                        kind = ElementKind.Image;
                        options = ContentKind.Block;
                        isTransparent = false;
                        parent.SourceNode = null;
                        break;
                    }

                    bool isHiddenImage = false;
                    // Only id 631 can be hidden: it is hidden when the stroked attribute has type
                    // 2 and the effective width is exactly zero, and then no drawing resource is
                    // built for it.
                    if (node.Name.LocalName.Id == 631) {
                        NodeAttribute stroke = node.Attributes[this.FormatNames.StrokedAttribute];
                        if (stroke != null && stroke.Type == 2) {
                            NodeAttribute width = Document3.DocumentReader.Width.GetEffectiveValue(node);
                            if (((LengthAttribute)width).GetLength(AttributeKind.None, null, null) == 0d) {
                                isHiddenImage = true;
                            }
                        }
                    }

                    // Drawing resources are built once per node. For each text box of the first
                    // block, the box's node is rebuilt as a container element through BuildNodes
                    // and NormalizeParagraph, and the box's Options is replaced by that element,
                    // so layout sees built content instead of the raw node.
                    if (!isHiddenImage && !resourceByElement.ContainsKey(node)) {
                        Dalronia.Publisher.Layout.PageBuilder builder = Host.Factory.Resources.GetOrAppend(node, node.Content.Owner, Host.Log, null, this);
                        resourceByElement.Add(node, builder);
                        foreach (Dalronia.Publisher.Layout.TextBox item in builder.Blocks[0].textBoxes) {
                            ElementNode boxNode = item.Options as ElementNode;
                            if (boxNode != null) {
                                ContentElement boxElement = new ContentElement(boxNode, this, parent, new List<ContentElement>(), ElementKind.Container, ContentKind.Block);
                                List<ContentElement> boxChildren = new List<ContentElement>();
                                // BuildNodes calls back into Flags for every descendant, so a
                                // drawing nested in a text box is classified and resourced in
                                // turn.
                                BuildNodes(boxNode, boxElement, boxChildren, false);

                                foreach (ContentElement child in boxChildren) {
                                    NormalizeParagraph(child);
                                    boxElement.Children2.Add(child);
                                }

                                item.Options = boxElement;
                            }
                        }
                    }

                    bool isAnchored = false;
                    // A wrap child whose wrap-type attribute has type 1, 3 or 4 marks the drawing
                    // as anchored; a missing wrap or attribute leaves it inline.
                    ElementNode wrap = ((ElementNode)node).SelectSingleNode(new QualifiedName[] { this.FormatNames.WrapElementName });
                    if (wrap != null && wrap.Attributes[this.FormatNames.WrapTypeAttribute] != null) {
                        int wrapType = wrap.Attributes[this.FormatNames.WrapTypeAttribute].Type;
                        if (wrapType == 1 || wrapType == 4 || wrapType == 3) {
                            isAnchored = true;
                        }
                    }
                    // Drawings whose great-grandparent has id 1144 or 1156, the inline footer and
                    // header ids, are never anchored. The chain of three Parent steps assumes that
                    // depth exists.
                    if (node.Parent.Parent.Parent.Name.LocalName.Id == 1144 || node.Parent.Parent.Parent.Name.LocalName.Id == 1156) {
                        isAnchored = false;
                    }

                    // Anchored drawings become leaf rows with a ContentKind built from the node;
                    // inline ones become flow image leaves. BuildLayout then picks an image preset
                    // for the inline kind.
                    if (isAnchored) {
                        isFlow = false;
                        kind = ElementKind.Row;
                        isLeaf = true;
                        isTransparent = false;
                        options = new ContentKind(node, false, false, true);
                    } else {
                        isFlow = false;
                        isTransparent = false;
                        isLeaf = true;
                        kind = ElementKind.Image;
                        options = ContentKind.Flow;
                    }
                    break;
                }
                case 1901: {
                    if (parent.SourceNode == node) {
                        isFlow = false;
                        isLeaf = true;
                        kind = ElementKind.Image;
                        options = ContentKind.Block;
                        isTransparent = false;
                        parent.SourceNode = null;
                        break;
                    }

                    bool hasTextbox = false;
                    // Id 1901 counts as having a text box when its ShapeTextboxName child has a
                    // child with id 4028 to 4031; the foreach casts every child to ElementNode.
                    ElementNode shape = ((ElementNode)node).SelectSingleNode(new QualifiedName[] { this.FormatNames.ShapeTextboxName });
                    if (shape != null) {
                        foreach (ElementNode child in shape.Children) {
                            switch (child.Name.LocalName.Id) {
                                case 4028:
                                case 4029:
                                case 4030:
                                case 4031:
                                    hasTextbox = true;
                                    break;
                            }
                        }
                    }
                    // As with other drawings, shapes inside the inline footer or header ids never
                    // take the text-box row path.
                    if (node.Parent.Parent.Parent.Name.LocalName.Id == 1144 || node.Parent.Parent.Parent.Name.LocalName.Id == 1156) {
                        hasTextbox = false;
                    }

                    if (hasTextbox) {
                        isFlow = false;
                        kind = ElementKind.Row;
                        isLeaf = true;
                        isTransparent = false;
                        options = new ContentKind(node, false, false, true);
                    } else {
                        isFlow = false;
                        isTransparent = false;
                        isLeaf = true;
                        kind = ElementKind.Image;
                        options = ContentKind.Flow;
                    }
                    break;
                }
                default:
                    // Unknown names that are ForwardingElement stay transparent and follow the
                    // caller's flow mode; any other unknown node becomes a transparent flow leaf,
                    // so its content is dropped.
                    if (node.Name is ForwardingElement) {
                        isTransparent = true;
                        isLeaf = false;
                        isFlow = inheritFlow;
                        options = inheritFlow ? ContentKind.Flow : ContentKind.Block;
                        kind = ElementKind.Unsupported;
                    } else {
                        isTransparent = true;
                        isLeaf = true;
                        options = ContentKind.Flow;
                        isFlow = true;
                        kind = ElementKind.Unsupported;
                    }
                    break;
            }
        }

        /// <summary>
        /// Text elements with id 1378 collapse when their first child is a TextNode with any flag
        /// set, such as the Option4 flag Flags sets when a table of contents exists; everything
        /// else defers to the base rule.
        /// </summary>
        public override bool IsCollapsible(ContentElement element, out bool collapse) {
            if ((element.SourceNode.Name.LocalName.Id == 1378) && (element.SourceNode.Children.Count != 0)) {
                TextNode textNode = element.SourceNode.Children[0] as TextNode;

                if ((textNode != null) && (textNode.Flags != 0)) {
                    collapse = true;
                    return true;
                }
            }
            return base.IsCollapsible(element, out collapse);
        }

        /// <summary>
        /// For id 1378, picks the text child at CustomData (set by NormalizeParagraph, 0 if
        /// absent). Option1 and Option2 children are field codes whose first word is replaced by a
        /// page keyword before parsing; others return their plain Text.
        /// </summary>
        public override string GetNodeText(ContentElement element) {
            if ((element.SourceNode.Name.LocalName.Id == 1378) && (element.SourceNode.Children.Count != 0)) {
                TextNode textNode = element.SourceNode.Children[(int)(element.CustomData ?? 0)] as TextNode;

                if (textNode != null) {
                    if ((textNode.Flags & TextNode.TextFlags.Option1) != 0) {
                        String value = textNode.ToString();
                        Int32 space = value.IndexOf(' ');
                        // Example: stored text "X \* Y" with CurrentPage.Source3.Value 2 becomes
                        // "DYNAMICPAGE 3 \* Y"; text with no space becomes just "DYNAMICPAGE 3".
                        // The parser resolves the code against the metadata results.
                        String pageNumber = "DYNAMICPAGE " + (CurrentPage.Source3.Value + 1).ToString();
                        if (space == -1)
                            value = pageNumber;
                        else
                            value = pageNumber + value.Substring(space);

                        FieldCodeParser parser = new FieldCodeParser(value, DocumentInfo.Result);
                        FieldResult result = parser.ParseField();

                        return result.Value;
                    } else if ((textNode.Flags & TextNode.TextFlags.Option2) != 0) {
                        String value = textNode.ToString();
                        Int32 space = value.IndexOf(' ');
                        // The page count is the number of laid-out blocks, but "0" is used while
                        // IsFirstPass is set, since the count is not final before the last pass.
                        String pageNumber = "DYNAMICPAGENUM " + ((IsFirstPass) ? "0" : this.Blocks.Count.ToString());
                        if (space == -1)
                            value = pageNumber;
                        else
                            value = pageNumber + value.Substring(space);

                        FieldCodeParser parser = new FieldCodeParser(value, DocumentInfo.Result);
                        FieldResult result = parser.ParseField();

                        return result.Value;
                    } else
                        return textNode.Text;
                }
            }
            return base.GetNodeText(element);
        }

        /// <summary>
        /// Joins the Text of every child; each child is cast to TextNode, so the node must hold
        /// only text nodes.
        /// </summary>
        protected internal string GetElementText(IXmlNode node) {
            StringBuilder sb = new StringBuilder();

            foreach (TextNode item in node.Children) {
                sb.Append(item.Text);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the raw characters the base shapes for a text element: a LiteralNode returns its
        /// own text, and otherwise the name id decides.
        /// </summary>
        protected internal override string GetSourceText(ContentElement element) {

            if (element.SourceNode is LiteralNode) {
                return ((LiteralNode)element.SourceNode).Text;
            }

            switch (element.SourceNode.Name.LocalName.Id) {
                case 1378:
                    if (element.SourceNode.Children.Count != 0) {
                        // Split text elements carry the index of their text child in CustomData;
                        // unsplit ones default to child 0.
                        return ((TextNode)element.SourceNode.Children[(int)(element.CustomData ?? 0)]).Text;
                    } else {
                        // A childless id 1378 node yields its own text when it is a TextNode, else
                        // a single space so the element still has content.
                        if (!(element.SourceNode is TextNode))
                            return " ";
                        return ((TextNode)element.SourceNode).Text;
                    }

                case 3930:
                    // Id 3930 is rendered as one soft hyphen character (U+00AD).
                    return new String('\u00AD', 1);

                case 1:
                    return ((TextNode)element.SourceNode).Text;

                case 128:
                    // Id 128 in flow yields a space followed by a newline.
                    return " \n";

                case 1381:
                    // Id 1381 returns the literal marker "#tab", not a tab character.
                    return "#tab";

                case 2852: {
                    LengthAttribute symbol
                        = (LengthAttribute)element.SourceNode.Attributes[this.FormatNames.SymbolCharAttribute];

                    // Id 2852 reads its symbol-character attribute as a number, truncates it to
                    // int and casts it to char, so the glyph is chosen by that code point.
                    return new String((Char)(int)symbol.GetLength(
                        AttributeKind.None,
                        null,
                        null), 1);
                }
                default:
                    // Any other id reaching this point throws, so Flags must not mark new ids as
                    // Text without adding them here.
                    throw new Exception("unknown text elemnt");
            }
        }

        /// <summary>
        /// Always refuses, so the base never merges an element into an existing flow through this
        /// hook.
        /// </summary>
        protected override bool TryAddFlow(ContentElement element, bool force) {
            return false;
        }

        /// <summary>
        /// Used by NormalizeParagraph to decide whether an image inside a floating child counts as
        /// paragraph content. Null or non-image elements are not visible.
        /// </summary>
        private Boolean IsVisibleImage(ContentElement element) {
            if (element == null || element.Kind != ElementKind.Image)
                return false;

            switch (element.SourceNode.Name.LocalName.Id) {
                case 360:
                case 442:
                case 616:
                case 631:
                case 696:
                case 1766:
                case 2058:
                case 2396:
                case 2592:
                    PropertyRegistry registry = this.Document3.DocumentReader;
                    // A drawing whose effective Position attribute has type 3 is treated as not
                    // visible; a missing Position counts as visible.
                    if (registry.Position.GetEffectiveValue(element.SourceNode) != null && registry.Position.GetEffectiveValue(element.SourceNode).Type == 3)
                        return false;
                    return true;
                case 1901:
                    // Id 1901 is visible only when it has an image-data child; a shape with no
                    // image counts as empty.
                    if (((ElementNode)element.SourceNode).FindChild(this.FormatNames.ImageDataName) != null)
                        return true;
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Picks a ContentBlock and margin preset for an element by its ElementKind, with drawing
        /// ids refining the image case. A null element is accepted only for an
        /// IndexedContentPosition, which gets a line block; anything else throws
        /// NotSupportedException.
        /// </summary>
        public override CellLayout BuildLayout(ContentElement element, CellLayout parentLayout, LayoutState state, Position position, ElementKind kind) {
            PropertyRegistry registry = this.Document3.DocumentReader;

            if (element != null) {
                // Children of an element anchored to an id 1901 shape take the ImageWithMargins
                // preset whatever their own kind, so text inside a shape gets the shape's margins.
                if ((element.ParentElement != null) && (element.ParentElement.Options.Anchor != null)) {
                    Int32 anchorCode = ((ContentElement)element.ParentElement.Options.Anchor).SourceNode.Name.LocalName.Id;

                    if (anchorCode == 1901)
                        return new ContentBlock(this, MarginPreset.ImageWithMargins, parentLayout, element, element, GetElementSides(parentLayout.Span, element, state), state);
                }

                switch (kind) {
                    case ElementKind.Comment:
                        return new ContentBlock(this, MarginPreset.ShapePreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                    case ElementKind.Block:
                        return new ContentBlock(this, MarginPreset.OutlinePreset, parentLayout, element, element, parentLayout.Span, state);
                    case ElementKind.Root:
                        return new ContentBlock(this, MarginPreset.HiddenPreset, parentLayout, element, element, parentLayout.Span, state);
                    case ElementKind.Row:
                        // Floating rows get the trailing shape preset; other rows use the plain
                        // shape preset.
                        if (element.Options.IsFloating)
                            return new ContentBlock(this, MarginPreset.ShapeTrailingPreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                        return new ContentBlock(this, MarginPreset.ShapePreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                    case ElementKind.Field:
                        return new ContentBlock(this, MarginPreset.ParagraphPreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                    case ElementKind.Image: {
                        Int32 id = element.SourceNode.Name.LocalName.Id;
                        switch (id) {
                            case 360:
                            case 442:
                            case 616:
                            case 631:
                            case 696:
                            case 1766:
                            case 2058:
                            case 2396:
                            case 2592:
                                // Wrap types 1, 3 and 4 use ImageWithMargins, matching the
                                // anchored test in Flags; Position type 3 clips, the same value
                                // IsVisibleImage treats as hidden; otherwise the plain image
                                // preset is used.
                                ElementNode wrap = ((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.WrapElementName });
                                if (wrap != null && wrap.Attributes[this.FormatNames.WrapTypeAttribute] != null) {
                                    int wrapType = wrap.Attributes[this.FormatNames.WrapTypeAttribute].Type;
                                    if (wrapType == 1 || wrapType == 4 || wrapType == 3)
                                        return new ContentBlock(this, MarginPreset.ImageWithMargins, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                                }

                                if (registry.Position.GetEffectiveValue(element.SourceNode) != null &&
                                    registry.Position.GetEffectiveValue(element.SourceNode).Type == 3) {
                                    return new ContentBlock(this, MarginPreset.ImageClipped, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                                }

                                return new ContentBlock(this, MarginPreset.Image, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);

                            case 1901:
                                // A shape with a text box whose content exists and which does not
                                // sit under the inline footer or header ids gets margins; a text
                                // box without content, or one under those ids, is clipped; shapes
                                // without a text box use the plain image preset.
                                if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { formatNames.ShapeTextboxName }) != null) {
                                    if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { formatNames.ShapeTextboxName, formatNames.TextboxContentName }) != null &&
                                        element.SourceNode.Parent.Parent.Parent.Name.LocalName.Id != 1144 &&
                                        element.SourceNode.Parent.Parent.Parent.Name.LocalName.Id != 1156) {
                                        return new ContentBlock(this, MarginPreset.ImageWithMargins, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                                    }
                                    return new ContentBlock(this, MarginPreset.ImageClipped, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                                }
                                return new ContentBlock(this, MarginPreset.Image, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);

                            default:
                                return new ContentBlock(this, MarginPreset.Image, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                        }
                    }

                    case ElementKind.Text: {
                        ContentBlock textBlock
                            = new ContentBlock(this, MarginPreset.Text, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);

                        // The style's Percent value is stored as a fraction for horizontal
                        // scaling; 150 becomes 1.5 and 100 leaves text unscaled.
                        textBlock.SetData<double>(
                            DataKey.HorizontalScale,
                            ((ElementNode)element.SourceNode).CurrentStyle.Get<double>(Keys.Percent) / 100d);

                        return textBlock;
                    }
                    case ElementKind.Fixed: {
                        // Fixed elements with the FrameName/FrameTextName child chain get a
                        // container preset with margins, matching the row case in Flags.
                        if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameTextName }) != null)
                            return new ContentBlock(this, MarginPreset.ContainerWithMargins, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);

                        return new ContentBlock(this, MarginPreset.ContainerPreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                    }
                    case ElementKind.Container:
                        return new ContentBlock(this, MarginPreset.GroupPreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);

                    case ElementKind.Tab:
                        return new ContentBlock(this, MarginPreset.Tab, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
                }
            }

            if (position is IndexedContentPosition) {
                return new ContentBlock(this, MarginPreset.LinePreset, parentLayout, element, GetElementSides(parentLayout.Span, element, state), state);
            }

            // Reached when a null element arrives without an indexed position, or an element has a
            // kind not listed above.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the writing direction for an element, built from the parent's orientation and a
        /// progression. The progression comes from Items when a text style is active and is
        /// adjusted for rotated or right-to-left ids.
        /// </summary>
        private SideNames GetElementSides(SideNames sides, ContentElement element, LayoutState state) {
            PathCommandKind progression = sides.Progression;
            // TryGetValue writes default into progression when it fails, so the parent's
            // progression is restored on a miss.
            if (element != null &&
                state != null &&
                state.textStyle != null &&
                !Items.TryGetValue(element.ElementId, out progression)) {
                progression = sides.Progression;
            }
            if (element != null && element.SourceNode != null) {
                switch (element.SourceNode.Name.LocalName.Id) {
                    case 1431: {
                        ElementNode parentNode = (ElementNode)element.SourceNode.Parent;
                        PropertyRegistry registry = Document3.DocumentReader;

                        // An id 1431 node under an id 2885 parent whose LayoutFlow has type 1 is
                        // rotated: plus 90 degrees when MsoLayoutFlowAlt has type 2, otherwise
                        // minus 90.
                        if (parentNode.Name.LocalName.Id == 2885 &&
                            registry.LayoutFlow.GetEffectiveValue(parentNode) != null &&
                            registry.LayoutFlow.GetEffectiveValue(parentNode).Type == 1) {
                            if (registry.MsoLayoutFlowAlt.GetEffectiveValue(parentNode) != null &&
                                registry.MsoLayoutFlowAlt.GetEffectiveValue(parentNode).Type == 2)
                                return SideNames.Create(sides.Orientation + 90, progression);
                            else
                                return SideNames.Create(sides.Orientation - 90, progression);
                        }
                        break;
                    }
                    case 564:
                        // A paragraph whose style has Enabled set keeps its orientation but
                        // reverses progression; BuildBody and NormalizeParagraph mark the same
                        // paragraphs IsRtl.
                        if (((ElementNode)element.SourceNode).style.Get<Boolean>(Keys.Enabled))
                            return SideNames.Create(sides.Orientation, PathCommandKind.Reversed);
                        break;
                    case 2880:
                        // Id 2880 rotates by the style's Direction: Rotate90 adds 90 degrees and
                        // Rotate270 subtracts 90; any other value keeps the parent orientation.
                        switch (((ElementNode)element.SourceNode).style.Get<FieldKind>(Keys.Direction)) {
                            case FieldKind.Rotate90:
                                return SideNames.Create(sides.Orientation + 90, progression);
                            case FieldKind.Rotate270:
                                return SideNames.Create(sides.Orientation - 90, progression);
                            default:
                                break;
                        }
                        break;
                }
            }

            return SideNames.Create(sides.Orientation, progression);
        }

        /// <summary>
        /// Depth-first search for the first id 1331 element under element, returning it or null.
        /// Along the way every id 1331 direct child is removed from each visited element, so the
        /// properties element leaves the content it was found in.
        /// </summary>
        private ContentElement ExtractSectionProperties(ContentElement element) {
            ContentElement found = null;

            // An element that is itself id 1331 is returned unchanged and nothing below it is
            // examined.
            if (((IXmlNode)element).Name != null && ((IXmlNode)element).Name.LocalName.Id == 1331) {
                return element;
            } else {
                List<ContentElement> remaining
                    = new List<ContentElement>();

                // Table contents are not searched, so a properties element inside a table is never
                // found.
                if (element.Children2 == null || element.Children2 is TableContent)
                    return null;

                foreach (ContentElement item in element.Children2) {
                    if (found == null) {
                        // Only the first hit is kept, but the recursion stops once found is set,
                        // so later children are neither searched nor stripped below their own
                        // level.
                        found = this.ExtractSectionProperties(item);
                    }

                    if (item.SourceNode == null ||
                        ((IXmlNode)item).Name.LocalName.Id != 1331) {
                        remaining.Add(item);
                    }
                }

                // Children2 is rewritten only when something was removed, which keeps the list
                // instance untouched otherwise.
                if (remaining.Count != element.Children2.Count) {
                    element.Children2.Clear();
                    foreach (ContentElement item in remaining) {
                        element.Children2.Add(item);
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Entry point for the package-part constructor: loads custom XML parts, finds the styles
        /// and numbering parts among the relationships, creates the text builder and style readers,
        /// loads both parts, reads section options from the package and then builds the body.
        /// </summary>
        public override void Prepare() {
            PackagePart mainStyle = null;
            PackagePart numbering = null;

            styleRegistry.LoadParts(sourceContent);

            foreach (KeyValuePair<string, PackageRelationship> i in sourceContent.Relationships) {
                // A relationship whose target part cannot be resolved gets the default
                // ContentType, which matches neither test below.
                ContentType type = (i.Value.GetTargetPart() == null)
                    ? default(ContentType) : i.Value.GetTargetPart().Type;

                if (type == ContentType.WordprocessingContentTypes.Styles) {
                    mainStyle = i.Value.GetTargetPart();
                }

                if (type == ContentType.WordprocessingContentTypes.Numbering) {
                    numbering = i.Value.GetTargetPart();
                }
            }

            // EnsureLayout runs before the style loader is created, so the default text Builder
            // exists when styles are read.
            EnsureLayout();

            styleResolver = new StyleSheetLoader(formatNames, this);
            listBuilder = new ListStyleReader(styleResolver);
            if (mainStyle != null) {
                styleResolver.LoadStyles(mainStyle.XmlDocument);
            }

            if (numbering != null) {
                listBuilder.ReadStyleSheet(numbering.XmlDocument);
            }

            // Package-level section options are read first; BuildBody replaces them when the root
            // has an id 1336 child.
            headerFooterOptions = new SectionProperties(sourceContent.Package);

            ElementNode root =
                (ElementNode)sourceContent.XmlDocument;

            // A root with id 4575 is a wrapper; the body root is taken two levels down through the
            // first child of each, which must exist.
            if (root.NameId == 4575) {
                root = (ElementNode)root.Children[0].Children[0];
            }

            BuildBody(root);
        }

        /// <summary>
        /// Builds sections from a root element. Styles, numbering and section options found as root
        /// children are read first. Each id 74 child is then built into elements, split into
        /// sections at properties elements, wrapped in ContentBuilders with header and footer
        /// regions, and grouped by frame. Named field ranges are expanded last.
        /// </summary>
        internal void BuildBody(ElementNode root) {
            // Creates the style reader and list builder when Prepare did not, so a formatter from
            // the second constructor can call this directly.
            if (styleResolver == null)
                styleResolver = new StyleSheetLoader(formatNames, this);

            if (listBuilder == null)
                listBuilder = new ListStyleReader(styleResolver);

            documentElement = root;

            ContentElement rootElement = new ContentElement(root, this, null, null, ElementKind.Unsupported, ContentKind.Block);

            // Ids 1336, 1364 and 1259 give section options, styles and numbering respectively; a
            // later child of the same id overwrites or adds to what an earlier one set.
            foreach (IXmlNode child in root.Children) {
                Int32 name = child.Name.LocalName.Id;
                switch (name) {
                    case 1336:
                        headerFooterOptions = new SectionProperties(child, this.FormatNames);
                        break;
                    case 1364:
                        styleResolver.LoadStyles(child);
                        break;
                    case 1259:
                        listBuilder.ReadStyleSheet(child);
                        break;
                }
            }

            // Guarantees headerFooterOptions is non-null before section building reads IsPortrait
            // and RestartNumbering.
            if (headerFooterOptions == null) {
                headerFooterOptions = new SectionProperties();
            }

            // Every root child is cast to ElementNode here, so text nodes directly under the root
            // would throw; only id 74 children are built.
            foreach (ElementNode item in root.Children) {
                if (item.NameId == 74) {
                    List<ContentElement> bodyChildren
                        = new List<ContentElement>();

                    ContentElement body = new ContentElement(item, this, null, bodyChildren,
                        ElementKind.Unsupported, ContentKind.Block);

                    foreach (IXmlNode child in item.Children) {
                        this.BuildNodes(child, body, bodyChildren, false);
                    }

                    // Each top-level element is normalized once, which also records field elements
                    // and named ranges in document order.
                    foreach (ContentElement child in bodyChildren) {
                        NormalizeParagraph(child);
                    }

                    List<ContentElement> sections = new List<ContentElement>();
                    List<ContentElement> pending = new List<ContentElement>();

                    foreach (ContentElement child in body.Children2) {
                        // A sourceless child is a grouping element; if a properties element is
                        // found inside it, the child closes the current section and a
                        // section-break row is appended after it.
                        if (child.SourceNode == null) {
                            ContentElement sectionProperties = ExtractSectionProperties(child);
                            if (sectionProperties == null) {
                                pending.Add(child);
                            } else {
                                pending.Add(child);

                                pending.Add(new ContentElement(
                                    new ElementNode(this.FormatNames.SectionBreakName, body.SourceNode, body.SourceNode.Content),
                                    this, body.ParentElement, new List<ContentElement>(),
                                    ElementKind.Row, ContentKind.Block));

                                // A section element reuses the body's source node, parent, kind
                                // and options but owns only the pending children; rowSections then
                                // maps it to the properties element that closed it.
                                ContentElement section = new ContentElement(body.SourceNode, this, body.ParentElement, pending,
                                    body.Kind, body.Options);

                                sections.Add(section);

                                pending = new List<ContentElement>();
                                rowSections[section] = sectionProperties;
                            }
                        } else {
                            Int32 childId
                                = ((IXmlNode)child).Name.LocalName.Id;
                            switch (childId) {
                                // Ids 128, 564 and 2876 close a section when they contain a
                                // properties element. Id 564 children whose style has Enabled set
                                // are marked right-to-left.
                                case 128:
                                case 564:
                                case 2876:
                                    ContentElement sectionProperties = ExtractSectionProperties(child);
                                    if (((IXmlNode)child).Name.LocalName.Id == 564 &&
                                        ((ElementNode)child.SourceNode).style.Get<bool>(Keys.Enabled)) {
                                        child.IsRtl = true;
                                    }

                                    if (sectionProperties == null) {
                                        pending.Add(child);

                                        continue;
                                    } else {
                                        pending.Add(child);

                                        // A section break is put at the front of every section
                                        // except the first, since rowSections is still empty while
                                        // the first section is being closed.
                                        if (this.rowSections.Count > 0) {
                                            pending.Insert(0, new ContentElement(
                                                new ElementNode(
                                                    this.FormatNames.SectionBreakName,
                                                    body.SourceNode,
                                                    body.SourceNode.Content),
                                                this,
                                                body.ParentElement,
                                                new List<ContentElement>(),
                                                ElementKind.Row,
                                                ContentKind.Block));
                                        }

                                        ContentElement section = new ContentElement(body.SourceNode, this,
                                            body.ParentElement, pending, body.Kind, body.Options);

                                        sections.Add(section);

                                        pending = new List<ContentElement>();
                                        rowSections[section] = sectionProperties;
                                        continue;
                                    }
                                // An id 1331 child sitting directly in the body closes the current
                                // section itself; it falls through to the code below the switch.
                                case 1331:
                                    break;
                                default:
                                    // Children with any other id are skipped and not added to
                                    // pending.
                                    continue;
                            }

                            if (this.rowSections.Count > 0) {
                                pending.Insert(0, new ContentElement(
                                    new ElementNode(
                                        this.FormatNames.SectionBreakName,
                                        body.SourceNode,
                                        body.SourceNode.Content),
                                    this,
                                    body.ParentElement,
                                    new List<ContentElement>(),
                                    ElementKind.Row,
                                    ContentKind.Block));
                            }

                            ContentElement lastSection = new ContentElement(body.SourceNode, this,
                                body.ParentElement, pending, body.Kind, body.Options);

                            sections.Add(lastSection);
                            // Here the closing element is the id 1331 child itself, where the
                            // other paths map the nested properties element.
                            rowSections[lastSection] = child;
                            pending = new List<ContentElement>();
                        }
                    }

                    // Each section becomes its own page element under the root. Its header and
                    // footer parts are read from the properties children, combined with those
                    // inherited from the previous section, and turned into region alternatives:
                    // first page, even and odd pages, and a default.
                    foreach (ContentElement section in sections) {
                        ContentElement page = new ContentElement(null, this, rootElement, new List<ContentElement>(),
                            ElementKind.Unsupported, ContentKind.Block);

                        page.Children2.Add(section);
                        ContentElement sectionProperties = (ContentElement)rowSections[section];
                        ChainedDictionary<Tag, ContentElement> headerFooter
                            = new ChainedDictionary<Tag, ContentElement>(7);

                        ContentElement part = null;
                        Boolean titlePage = false;

                        // Properties children 3689 and 3653 are header and footer references into
                        // other parts, 1144 and 1156 are inline footer and header content, and
                        // 3991 sets the title-page flag.
                        foreach (IXmlNode child in sectionProperties.SourceNode.Children) {
                            Tag tag = null;

                            switch (child.Name.LocalName.Id) {
                                case 3689:
                                    part = BuildHeaderPart(child, out tag);
                                    break;
                                case 3653:
                                    part = BuildFooterPart(child, out tag);
                                    break;
                                case 3991:
                                    // A title-page child with no attribute counts as on; with the
                                    // attribute, only type 4 turns it on.
                                    titlePage = (child.Attributes[formatNames.TitlePageAttribute] == null) ||
                                        (child.Attributes[formatNames.TitlePageAttribute].Type == 4);
                                    break;
                                case 1144:
                                    part = BuildInlineFooter((ElementNode)child, out tag);
                                    break;
                                case 1156:
                                    part = BuildInlineHeader((ElementNode)child, out tag);
                                    break;
                            }

                            // The tag is set only by the builders, so title-page and other
                            // children add nothing to headerFooter.
                            if (tag != null) {
                                headerFooter.Add(tag, part);
                            }
                        }

                        SegmentList<ContentRegions.AlternativeSelector> alternatives = new SegmentList<ContentRegions.AlternativeSelector>(0, int.MaxValue);

                        ContentRegions.AlternativeSelector selector = new ContentRegions.AlternativeSelector();

                        // sectionList holds the builders of earlier sections, so the previous one
                        // is the last added.
                        ContentBuilder previous
                            = (sectionList.Count > 0)
                            ? (sectionList[sectionList.Count - 1]) : null;

                        if (previous != null) {
                            // Header and footer tags the previous section mapped, and this section
                            // does not redefine, are inherited; "body" is excluded so each section
                            // keeps its own body.
                            foreach (KeyValuePair<Tag, ContentElement> entry in previous.tagMap) {
                                if (!headerFooter.ContainsKey(entry.Key) &&
                                    entry.Key != tags.Intern("body")) {
                                    headerFooter.Add(entry.Key, entry.Value);
                                }
                            }
                        }

                        // With a title page, the first-page alternative uses the first-header and
                        // first-footer tags, or no region where these are missing.
                        if (titlePage) {
                            Tag header = headerFooter.GetStoredKey(tags.Intern("first-header"));
                            Tag footer = headerFooter.GetStoredKey(tags.Intern("first-footer"));

                            ContentRegions firstRegions
                                = CreateRegions((ContentElement)rowSections[section], header, footer, null);

                            selector.Add(
                                null,
                                null,
                                true,
                                null,
                                null,
                                null,
                                firstRegions);
                        }

                        Tag pageHeader
                            = headerFooter.GetStoredKey(tags.Intern("even-header")) ??
                                headerFooter.GetStoredKey(tags.Intern("odd-header"));

                        Tag pageFooter
                            = headerFooter.GetStoredKey(tags.Intern("even-footer")) ??
                                headerFooter.GetStoredKey(tags.Intern("odd-footer"));

                        // When IsPortrait is set, even and odd alternatives are added, each only
                        // if it has a header, a footer or a RestartNumbering value.
                        if (headerFooterOptions.IsPortrait) {
                            pageHeader = headerFooter.GetStoredKey(tags.Intern("even-header"));
                            pageFooter = headerFooter.GetStoredKey(tags.Intern("even-footer"));

                            if (pageHeader != null || pageFooter != null ||
                                (headerFooterOptions != null && headerFooterOptions.RestartNumbering.HasValue)) {
                                ContentRegions evenRegions
                                    = CreateRegions((ContentElement)rowSections[section], pageHeader, pageFooter, headerFooterOptions.RestartNumbering);

                                selector.Add(
                                    true,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    evenRegions);
                            }

                            pageHeader = headerFooter.GetStoredKey(tags.Intern("odd-header"));
                            pageFooter = headerFooter.GetStoredKey(tags.Intern("odd-footer"));

                            if (pageHeader != null || pageFooter != null ||
                                (headerFooterOptions != null && headerFooterOptions.RestartNumbering.HasValue)) {
                                // The odd alternative gets the negated RestartNumbering value as
                                // its mirror flag; a null value stays null, and CreateRegions
                                // treats null as not mirrored.
                                Nullable<Boolean> mirrored = !headerFooterOptions.RestartNumbering;

                                ContentRegions oddRegions
                                    = CreateRegions((ContentElement)rowSections[section], pageHeader, pageFooter, mirrored);

                                selector.Add(
                                    false,
                                    null,
                                    true,
                                    null,
                                    null,
                                    null,
                                    oddRegions);
                            }
                        }

                        Tag defaultHeader
                            = headerFooter.GetStoredKey(tags.Intern("default-header"));

                        Tag defaultFooter
                            = headerFooter.GetStoredKey(tags.Intern("default-footer"));

                        // The default alternative prefers default tags, then odd, then even; it is
                        // always added, so every page has a fallback.
                        defaultHeader = defaultHeader ?? headerFooter.GetStoredKey(tags.Intern("odd-header")) ??
                            headerFooter.GetStoredKey(tags.Intern("even-header"));

                        defaultFooter = defaultFooter ?? headerFooter.GetStoredKey(tags.Intern("odd-footer")) ??
                            headerFooter.GetStoredKey(tags.Intern("even-footer"));

                        ContentRegions defaultRegions
                            = CreateRegions((ContentElement)rowSections[section], defaultHeader, defaultFooter, null);

                        selector.Add(
                            null, null, null, null, null, null, defaultRegions);

                        // All alternatives go into one segment covering every page index up to
                        // int.MaxValue.
                        alternatives.AddRange(int.MaxValue, selector);

                        ContentBuilder builder = new ContentBuilder(this, page, alternatives);
                        // XmlSettings is the properties element; GetSpans reads column settings
                        // from it.
                        builder.XmlSettings = sectionProperties.SourceNode;

                        sectionList.Add(builder);

                        foreach (KeyValuePair<Tag, ContentElement> entry in headerFooter) {
                            builder.MapTag(entry.Value, entry.Key);
                        }

                        // The section itself is mapped to the "body" tag after the header and
                        // footer tags, so the body region shows this section's content.
                        builder.MapTag(section, tags.Intern("body"));
                    }

                    // Frame grouping runs after all sections exist and walks each builder's first
                    // child, the section element.
                    foreach (ContentBuilder builder in sectionList) {
                        GroupFramedParagraphs(builder);
                    }
                }
            }

            // Runs after all bodies are built, because fieldElements and rangeRows are filled
            // while paragraphs are normalized.
            FieldGroupMerger.ExpandAll(this.FormatNames, fieldElements, rangeRows);
        }

        /// <summary>
        /// Builds a footer from content held inline in the properties element. The tag is the type
        /// attribute plus "-footer", so "even" gives "even-footer"; a null node gives a null tag
        /// and result. The type attribute must be a StringAttribute.
        /// </summary>
        private ContentElement BuildInlineFooter(ElementNode node, out Tag tag) {
            ComponentGroup names = this.FormatNames;
            tag = null;

            if (node != null) {
                String type = ((StringAttribute)node.Attributes[names.TypeAttribute]).Value;
                tag = tags.Intern(type + "-footer");

                List<ContentElement> children
                    = new List<ContentElement>();

                ContentElement part = new ContentElement(node, this, null, children, ElementKind.Unsupported, ContentKind.Flow);

                Int32 index = 0;

                foreach (IXmlNode item in node.Children) {
                    this.BuildNodes(item, part, children, false);
                    // index pairs built elements with source children: each source child that adds
                    // at least one element normalizes one more element, so a child that adds none
                    // does not advance it.
                    if (index < children.Count) {
                        NormalizeParagraph(children[index++]);
                    }
                }

                return part;
            }

            return null;
        }

        /// <summary>
        /// Header counterpart of BuildInlineFooter; the tag is the type attribute plus "-header".
        /// </summary>
        private ContentElement BuildInlineHeader(ElementNode node, out Tag tag) {
            ComponentGroup names = this.FormatNames;
            tag = null;

            if (node != null) {
                String type = ((StringAttribute)node.Attributes[names.TypeAttribute]).Value;
                tag = tags.Intern(type + "-header");
                List<ContentElement> children
                    = new List<ContentElement>();

                ContentElement part = new ContentElement(node, this, null, children, ElementKind.Unsupported, ContentKind.Flow);
                Int32 index = 0;

                foreach (IXmlNode item in node.Children) {
                    this.BuildNodes(item, part, children, false);
                    if (index < children.Count) {
                        NormalizeParagraph(children[index++]);
                    }
                }
                return part;
            }

            return null;
        }

        /// <summary>
        /// Tidies a built id 564 element. It adds a one-space run when the paragraph has no content
        /// that counts, splits multi-text runs into one element per text child and drops children
        /// whose style has Superscript set. It also inserts column content, marks right-to-left,
        /// and records named ranges and field elements.
        /// </summary>
        private void NormalizeParagraph(ContentElement paragraph) {
            IXmlNode node = paragraph.SourceNode;

            if (node != null &&
                node.Name.LocalName.Id == 564) {
                Boolean hasContent = false;
                // Content counts as an id 1331 child, a fixed child or, inside a floating child,
                // an inner image or a floating non-anchored element. For inner images the last one
                // checked decides, since each assignment overwrites the previous result.
                foreach (ContentElement child in paragraph.Children2) {
                    if (child.SourceNode != null && child.SourceNode.Name.LocalName.Id == 1331) {
                        hasContent = true;
                        break;
                    }

                    if (child.Kind == ElementKind.Fixed) {
                        hasContent = true;
                    } else {
                        if (child.Options.IsFloating && child.Children2 != null) {
                            foreach (ContentElement inner in child.Children2) {
                                if (inner.Kind == ElementKind.Image) {
                                    hasContent = this.IsVisibleImage(inner);
                                } else
                                    if (inner.Options.IsFloating && inner.Options.Anchor == null) {
                                        hasContent = true;
                                        break;
                                    }
                            }
                        }
                    }
                }
                // The synthetic run and its single-space text give an empty paragraph a text
                // element, so it still produces a line.
                if (!hasContent) {
                    ContentElement owner = paragraph;
                    ContentElement run = new ContentElement(
                        new ElementNode(formatNames.RunName, node, node.Content),
                        this,
                        owner,
                        new List<ContentElement>(),
                        ElementKind.Row,
                        ContentKind.Flow);

                    // When the paragraph properties hold run properties, their style object is
                    // shared with the new run, so the empty line uses the paragraph mark's
                    // formatting.
                    if (((ElementNode)owner.SourceNode).FindChild(formatNames.ParagraphPropertiesName) != null &&
                        ((ElementNode)owner.SourceNode).FindChild(formatNames.ParagraphPropertiesName).FindChild(formatNames.RunPropertiesName) != null) {
                        ((ElementNode)run.SourceNode).style
                            = ((ElementNode)owner.SourceNode).FindChild(formatNames.ParagraphPropertiesName).FindChild(formatNames.RunPropertiesName).style;
                    }

                    ContentElement text = new ContentElement(
                        new TextNode(formatNames.TextElementName, run.SourceNode, node.Content,
                            " ", TextRunContainer.CharClass.Ascii),
                        this,
                        run,
                        new List<ContentElement>(),
                        ElementKind.Text,
                        ContentKind.Flow);

                    run.Children2.Add(text);
                    owner.Children2.Add(run);
                }

                List<ContentElement> visible
                    = new List<ContentElement>();
                foreach (ContentElement child in paragraph.Children2) {
                    // Every child is assumed to have a SourceNode here; only id 628 runs are
                    // split.
                    if (child.SourceNode.Name.LocalName.Id == 628) {
                        List<ContentElement> split
                            = new List<ContentElement>();
                        foreach (ContentElement textElement in child.Children2) {
                            // An id 1378 element with several text children becomes one element
                            // per child, all sharing the source node; CustomData holds the child's
                            // index, which GetSourceText, GetNodeText and CreateOutput use.
                            // Example: three children give elements with CustomData 0, 1 and 2.
                            if (textElement.SourceNode != null &&
                                textElement.SourceNode.Children.Count > 1 &&
                                textElement.SourceNode.Name.LocalName.Id == 1378) {
                                foreach (IXmlNode textNode in textElement.SourceNode.Children) {
                                    ContentElement part
                                        = new ContentElement(
                                            textElement.SourceNode,
                                            this,
                                            child,
                                            new List<ContentElement>(),
                                            ElementKind.Text,
                                            ContentKind.Flow);

                                    part.CustomData = textElement.SourceNode.Children.IndexOf(textNode);
                                    split.Add(part);
                                }
                            } else {
                                // Unsplit elements get CustomData 0 explicitly, so readers that
                                // cast it never see null.
                                textElement.CustomData = 0;
                                split.Add(textElement);
                            }
                        }
                        child.Children2.Clear();
                        foreach (ContentElement part in split) {
                            child.Children2.Add(part);
                        }
                    }

                    // Children whose current style has Superscript set are left out of the rebuilt
                    // list.
                    if (!((ElementNode)child.SourceNode).CurrentStyle.Get<Boolean>(Keys.Superscript)) {
                        visible.Add(child);
                    }
                }

                paragraph.Children2.Clear();
                foreach (ContentElement child in visible) {
                    paragraph.Children2.Add(child);
                }

                // A paragraph whose style sets Columns and holds no column break gets section
                // content inserted by the style reader.
                if (((ElementNode)node).style.ContainsKey<int>(Keys.Columns) && !HasColumnBreak(paragraph)) {
                    styleResolver.InsertSectionContent(node, paragraph);
                }

                if (((ElementNode)node).style.ContainsKey<bool>(Keys.Enabled)) {
                    paragraph.IsRtl = true;
                }
            }

            if (node != null && node.Name.LocalName.Id == 564) {
                foreach (ContentElement child in paragraph.Children2) {
                    // Ranges: id 3472 opens a range under its name and id, id 3471 closes it, and
                    // every id 628 run met while ranges are open is added to each open range's
                    // list. Add throws on a reused range id.
                    if (child.SourceNode != null && child.SourceNode.Name.LocalName.Id == 3472) {
                        string rangeName = child.SourceNode.Attributes[this.FormatNames.NameAttribute].ToString();
                        Int32 rangeId = (int)((LengthValue)child.SourceNode.Attributes[this.FormatNames.RangeIdAttribute]).Value;
                        rangeNames.Add(rangeId, rangeName);
                        openRanges.Add(rangeId);
                    }

                    if (child.SourceNode.Name.LocalName.Id == 1172) {
                        fieldElements.Add(child);
                    }

                    if (child.SourceNode != null && child.SourceNode.Name.LocalName.Id == 3471) {
                        Int32 rangeId = (int)((LengthValue)child.SourceNode.Attributes[this.FormatNames.RangeIdAttribute]).Value;
                        openRanges.Remove(rangeId);
                    }

                    if (child.SourceNode.Name.LocalName.Id == 628) {
                        foreach (Int32 rangeId in openRanges) {
                            // rangeNames must contain every open id; a close with no open only
                            // calls Remove, which is harmless.
                            if (!rangeRows.ContainsKey(rangeNames[rangeId])) {
                                rangeRows.Add(rangeNames[rangeId], new List<ContentElement>());
                            }
                            rangeRows[rangeNames[rangeId]].Add(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when a direct child has id 128 and a break-type attribute of type 1; deeper
        /// descendants are not checked.
        /// </summary>
        private Boolean HasColumnBreak(IXmlNode node) {
            foreach (IXmlNode item in node.Children) {
                if (item.Name.LocalName.Id == 128 && item.Attributes[this.FormatNames.BreakTypeAttribute] != null && item.Attributes[this.FormatNames.BreakTypeAttribute].Type == 1) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks each child element's source node, so a break inside any run of the paragraph
        /// counts.
        /// </summary>
        private Boolean HasColumnBreak(ContentElement paragraph) {
            foreach (ContentElement item in paragraph.Children2) {
                if (HasColumnBreak(item.SourceNode)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Groups runs of consecutive id 564 paragraphs whose current styles have the same bounds
        /// into sourceless Row elements, then rebuilds the section content. Bordered grouping runs
        /// first on each child. Example: A, B, C with equal bounds and D without end up as Group{A,
        /// B, C}, then D.
        /// </summary>
        private void GroupFramedParagraphs(ContentBuilder builder) {
            // Children2 of the builder's source is cast to List and its first item is the section
            // element that BuildBody added.
            ContentElement body = ((List<ContentElement>)builder.Source.Children2)[0];
            List<ContentElement> grouped
                = new List<ContentElement>();

            ContentElement group = new ContentElement(null, this, builder.Source,
                new List<ContentElement>(),
                ElementKind.Row, ContentKind.Block);

            ContentElement current = null;
            Style currentStyle = null;

            foreach (ContentElement child in body.Children2) {
                GroupBorderedParagraphs(child);

                if (child.SourceNode != null && ((IXmlNode)child).Name.LocalName.Id == 564) {
                    if (current == null) {
                        currentStyle = ((ElementNode)child.SourceNode).CurrentStyle;
                        current = child;
                    } else {
                        if (currentStyle != null && ((ElementNode)child.SourceNode).CurrentStyle != null &&
                            currentStyle.HasSameBounds(((ElementNode)child.SourceNode).CurrentStyle)) {
                            // Once current is a group (a Row), further matches attach to it; the
                            // first match moves both paragraphs into the spare group and a new
                            // spare is created for the next run.
                            if (current.Kind == ElementKind.Row) {
                                child.AttachTo(current);
                            } else {
                                current.AttachTo(group);
                                // After grouping, the comparison style becomes the first
                                // paragraph's own style, not its current style.
                                currentStyle = ((ElementNode)current.SourceNode).style;
                                child.AttachTo(group);
                                current = group;
                                group = new ContentElement(null, this, builder.Source,
                                    new List<ContentElement>(), ElementKind.Row,
                                    ContentKind.Block);
                            }
                        } else {
                            grouped.Add(current);
                            current = child;
                            currentStyle = ((ElementNode)child.SourceNode).CurrentStyle;
                        }
                    }
                } else {
                    // A non-paragraph child ends the current run and is kept in place.
                    if (current != null) {
                        grouped.Add(current);
                        current = null;
                    }

                    grouped.Add(child);
                }
            }

            // current can be null here; null entries are skipped when reattaching.
            grouped.Add(current);

            body.Children2.Clear();
            foreach (ContentElement item in grouped) {
                if (item != null) {
                    item.AttachTo(body);
                }
            }
        }

        /// <summary>
        /// Within each id 564 paragraph, groups consecutive children whose current styles have the
        /// same border into sourceless Row elements with flow content; other elements are searched
        /// recursively. GetBorder and GetInnerPadding treat these sourceless rows as one bordered
        /// box.
        /// </summary>
        private void GroupBorderedParagraphs(ContentElement element) {
            if (element.SourceNode == null) {
                if (element.Children2 != null) {
                    foreach (ContentElement item in element.Children2) {
                        GroupBorderedParagraphs(item);
                    }
                }
                return;
            }

            Int32 id = ((IXmlNode)element).Name.LocalName.Id;

            switch (id) {
                case 564: {
                    List<ContentElement> grouped
                        = new List<ContentElement>();

                    ContentElement group
                        = new ContentElement(
                            null,
                            this,
                            element,
                            new List<ContentElement>(),
                            ElementKind.Row,
                            ContentKind.Flow);

                    ContentElement current = null;
                    Style currentStyle = null;
                    foreach (ContentElement child in element.Children2) {
                        if (current == null) {
                            currentStyle = ((ElementNode)child.SourceNode).CurrentStyle;
                            current = child;
                        } else {
                            if (currentStyle != null && ((ElementNode)child.SourceNode).CurrentStyle != null &&
                                currentStyle.HasSameBorder(((ElementNode)child.SourceNode).CurrentStyle)) {
                                // Only a sourceless Row counts as an existing group, so a child
                                // that is itself a row with a source starts a new group.
                                if (current.Kind == ElementKind.Row && current.SourceNode == null) {
                                    child.AttachTo(current);
                                } else {
                                    current.AttachTo(group);
                                    currentStyle = ((ElementNode)current.SourceNode).style;
                                    child.AttachTo(group);
                                    current = group;
                                    group = new ContentElement(
                                        null,
                                        this,
                                        element,
                                        new List<ContentElement>(),
                                        ElementKind.Row,
                                        ContentKind.Flow);
                                }
                            } else {
                                grouped.Add(current);
                                current = child;
                                currentStyle = ((ElementNode)child.SourceNode).CurrentStyle;
                            }
                        }
                    }
                    // Unlike the frame version, current is checked for null here, and the list is
                    // rebuilt on every call.
                    if (current != null)
                        grouped.Add(current);

                    element.Children2.Clear();
                    foreach (ContentElement item in grouped) {
                        item.AttachTo(element);
                    }
                    break;
                }
                default:
                    if (element.Children2 != null) {
                        foreach (ContentElement item in element.Children2) {
                            GroupBorderedParagraphs(item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Resolves a header reference through the part's relationships, builds its content and
        /// returns it with a tag of the type plus "-header". A missing relationship id makes the
        /// lookup fail.
        /// </summary>
        private ContentElement BuildHeaderPart(IXmlNode reference, out Tag tag) {
            ComponentGroup names = formatNames;
            tag = null;
            if (reference != null) {
                String relationshipId = ((StringAttribute)reference.Attributes[names.IdAttribute]).Value;
                String type = ((StringAttribute)reference.Attributes[names.TypeAttribute]).Value;
                tag = tags.Intern(type + "-header");

                PackagePart part = sourceContent.Relationships[relationshipId].GetTargetPart();

                List<ContentElement> children
                    = new List<ContentElement>();

                ContentElement header = new ContentElement(part.XmlDocument, this, null, children, ElementKind.Unsupported, ContentKind.Flow);

                Int32 index = 0;

                // Each top-level child of the part is built and then one new element is
                // normalized, following the same index pairing as the inline builders.
                foreach (IXmlNode child in part.XmlDocument.Children) {
                    this.BuildNodes(child, header, children, false);
                    if (index < children.Count) {
                        NormalizeParagraph(children[index++]);
                    }
                }

                return header;
            }

            return null;
        }

        /// <summary>
        /// Footer counterpart of BuildHeaderPart; it reads names from the part's package, which is
        /// the same table as formatNames for the package-part constructor.
        /// </summary>
        private ContentElement BuildFooterPart(IXmlNode reference, out Tag tag) {
            ComponentGroup names = sourceContent.Package.Names;
            tag = null;

            if (reference != null) {
                String relationshipId = ((StringAttribute)reference.Attributes[names.IdAttribute]).Value;
                String type = ((StringAttribute)reference.Attributes[names.TypeAttribute]).Value;
                tag = tags.Intern(type + "-footer");

                PackagePart part = sourceContent.Relationships[relationshipId].GetTargetPart();

                List<ContentElement> children
                    = new List<ContentElement>();

                ContentElement footer = new ContentElement(part.XmlDocument, this, null, children, ElementKind.Unsupported, ContentKind.Flow);

                Int32 index = 0;

                foreach (IXmlNode child in part.XmlDocument.Children) {
                    this.BuildNodes(child, footer, children, false);
                    if (index < children.Count) {
                        NormalizeParagraph(children[index++]);
                    }
                }

                return footer;
            }

            return null;
        }

        /// <summary>
        /// Builds page geometry for a section from its page-size (3834) and page-margin (3831)
        /// children. Lengths are divided by 20: a width of 12240 gives 612. The result has a full
        /// body region and, where tags are given, header and footer regions placed from the
        /// margins.
        /// </summary>
        private ContentRegions CreateRegions(ContentElement section, Tag headerTag, Tag footerTag, Nullable<Boolean> mirrored) {
            ElementNode pageSize = null;
            ElementNode pageMargins = null;

            foreach (IXmlNode child in section.SourceNode.Children) {
                switch (child.Name.LocalName.Id) {
                    case 3834:
                        pageSize = (ElementNode)child;
                        break;
                    case 3831:
                        pageMargins
                            = (ElementNode)child;
                        break;
                }
            }
            ComponentGroup names = formatNames;
            Vector size
                = new Vector(0d,
                    0d,
                    pageSize.GetLength(names.WidthAttribute) / 20d,
                    pageSize.GetLength(names.HeightAttribute) / 20d);

            Vector margins;

            // Mirrored swaps left and right margins; null counts as not mirrored.
            if (mirrored.GetValueOrDefault()) {
                margins = new Vector(
                    pageMargins.GetLength(names.RightAttribute) / 20d,
                    pageMargins.GetLength(names.BottomAttribute) / 20d,
                    pageMargins.GetLength(names.LeftAttribute) / 20d,
                    pageMargins.GetLength(names.TopAttribute) / 20d);
            } else {
                margins = new Vector(
                    pageMargins.GetLength(names.LeftAttribute) / 20d,
                    pageMargins.GetLength(names.BottomAttribute) / 20d,
                    pageMargins.GetLength(names.RightAttribute) / 20d,
                    pageMargins.GetLength(names.TopAttribute) / 20d);
            }
            ChainedDictionary<Tag, FormatContent> regions = new ChainedDictionary<Tag, FormatContent>();

            FormatContent body = new FormatContent(
                this.tags.Intern("body"), new Vector(0d, 0d, 0d, 0d), BorderSide.Fill);
            regions.Add(this.tags.Intern("body"), body);
            List<TaggedRegion> ordered = new List<TaggedRegion>();
            if (headerTag != null) {
                // The header region's last edge value is the header distance minus the top margin:
                // top 1440 and header 720 give -72 + 36 = -36.
                FormatContent header = new FormatContent(headerTag,
                    new Vector(0d, 0d, 0d, -margins[Side.Top]
                        + pageMargins.GetLength(names.HeaderAttribute) / 20d),
                    BorderSide.Top);
                regions.Add(headerTag, header);
                ordered.Add(new TaggedRegion(headerTag, header));
            }
            if (footerTag != null) {
                // The footer offset works the same from the bottom margin and the footer distance.
                FormatContent footer = new FormatContent(footerTag,
                    new Vector(0d,
                        -margins[Side.Bottom] + pageMargins.GetLength(names.FooterAttribute) / 20d, 0d, 0d),
                    BorderSide.Bottom);
                regions.Add(footerTag, footer);
                ordered.Add(new TaggedRegion(footerTag, footer));
            }

            // Header, then footer, then body is the order of the list.
            ordered.Add(new TaggedRegion(this.tags.Intern("body"), body));

            return new ContentRegions(size, margins, regions, ordered)
                       {
                           XmlOptions = section
                       };
        }

        /// <summary>
        /// Creates the default text style builder once; later calls return at once because Builder
        /// is set. The base font, size, spacing and line-height values set here are the defaults
        /// every text format starts from.
        /// </summary>
        protected internal override void EnsureLayout() {
            if (Builder != null) {
                return;
            }

            Set<Layout2.SimpleFuzzy> elements = new Set<Layout2.SimpleFuzzy>();
            elements.Add((Layout2.SimpleFuzzy)Layout2.Empty);
            Set<Layout2.Data> data = new Set<Layout2.Data>();
            data.Add(Layout2.EmptyData);
            Set<FontStack> stacks = new Set<FontStack>();
            Set<FontSpec> fonts = new Set<FontSpec>();
            Set<TextFormat> formats = new Set<TextFormat>();

            Options = new Layout2.SimpleFuzzy.SimpleBuilder(
                new Layout2.Data.TriangularBuilder(data, new Layout2.Data(0d, int.MaxValue)), elements,
                (Layout2.SimpleFuzzy)Layout2.Create(0d, int.MaxValue, false));

            styleSheet = new DecorationNode.ElementStyleBuilder(null, new Set<DecorationNode>(), null, new Set<DecorationItem>());

            FontSpec.FontBuilder fontBuilder = new FontSpec.FontBuilder(fonts, new FontStack.Builder(stacks));
            Layout2.Data.TriangularBuilder metrics = new Layout2.Data.TriangularBuilder(data, new Layout2.Data(Double.NaN, int.MaxValue));
            Layout2.SimpleFuzzy.SimpleBuilder formatOptions = new Layout2.SimpleFuzzy.SimpleBuilder(metrics, elements, new Layout2.SimpleFuzzy(metrics.Initial, false));

            // The font settings come from the host's FontSettingsKey entry, which must be present.
            Builder = new TextFormat.StyleBuilder(formats, null, formatOptions, fontBuilder, ((FontSettings)Host.Factory.Settings[PageSetting.FontSettingsKey]), 0.7443);
            Builder.LineHeight = 1.147;
            Builder.Font.Families.Add("Calibri");
            Builder.Size = 9.96;
            Builder.Spacing = Double.NaN;
            Builder.Font.ItalicAngle = 100d;
            Builder.Font.Style = FontStyle.Normal;
            Builder.Font.Stretch = FontWidth.Normal;
            Builder.Font.Weight = 400;
            Builder.Script = HyphenKind.Auto;
            Builder.Capitalization = JustifyKind.None;
            Builder.IsDecorationActive = true;
            Builder.IsScriptActive = false;
            Builder.Decoration = LineBreakKind.Auto;
            Builder.Element.Data.Set(11.47, true, true, true, 1);
            Builder.IsAutoLeading = false;
            // The created format becomes both Output and the builder's DefaultFormat before Reset.
            Output = Builder.Create();
            Builder.DefaultFormat = Output;
            Builder.Reset();
        }

        /// <summary>
        /// Creates a text format for text ids 1378, 128, 1 and 2852 when the source node is an
        /// ElementNode, applying the style of the nearest source ancestor. Every other element
        /// inherits parentFormat, or the builder's current parent when that is null.
        /// </summary>
        protected internal override TextFormat CreateOutput(ContentElement element, TextFormat parentFormat) {
            EnsureLayout();

            if (element.SourceNode != null) {
                switch (element.SourceNode.Name.LocalName.Id) {
                    case 1378:
                    case 128:
                    case 1:
                    case 2852: {
                        if (element.SourceNode is ElementNode) {
                            // Formatting comes from the parent element's nearest source node, so
                            // text inherits its run's style.
                            Style style = ((ElementNode)element.ParentElement.NearestSourceNode).CurrentStyle;

                            Builder.ParentFormat = parentFormat;

                            if (style == null) {
                                return Builder.Create();
                            }

                            // Frozen sets distributed capitalization and Locked sets condensed
                            // stretch; neither is reset in this method, so they rely on the
                            // builder's state between calls.
                            if (style.Get<Boolean>(Keys.Frozen)) {
                                Builder.Capitalization = JustifyKind.Distributed;
                            }
                            if (style.Get<Boolean>(Keys.Locked)) {
                                Builder.Font.Stretch = FontWidth.Condensed;
                            }

                            FontStyleFlags mixedFlags;
                            string mixedFamily;
                            FontStyleFlags flags;
                            Nullable<Boolean> symbolFont;
                            string family;

                            // Paint is set only when the options have a title page and the style
                            // is not Collapsed; an Other character class uses the style's
                            // Description, anything else its Tooltip.
                            if (headerFooterOptions.HasTitlePage && !style.Get<Boolean>(Keys.Collapsed)) {
                                if (element.SourceNode.Children.Count > 0) {
                                    TextRunContainer.CharClass charClass
                                        = ((TextNode)element.SourceNode.Children[(int)(element.CustomData ?? 0)]).kind;

                                    if (charClass != TextRunContainer.CharClass.Ascii && charClass == TextRunContainer.CharClass.Other) {
                                        Builder.Paint = Document3.Locales.Find(style.Get<String>(Keys.Description));
                                    } else {
                                        Builder.Paint = Document3.Locales.Find(style.Get<String>(Keys.Tooltip));
                                    }
                                } else {
                                    Builder.Paint = Document3.Locales.Find(style.Get<String>(Keys.Tooltip));
                                }
                            }
                            // Mixed text, or a Bordered style, takes its weight from Subscript,
                            // its size from Baseline, italics from SmallCaps and its family from
                            // Culture; all other text uses Bold, Ratio, Italic and the family
                            // chosen by GetFontFamily.
                            if (((element.SourceNode.Children.Count > 0) &&
                                (((TextNode)element.SourceNode.Children[(int)(element.CustomData ?? 0)]).kind == TextRunContainer.CharClass.Mixed)) ||
                                style.Get<Boolean>(Keys.Bordered)) {
                                mixedFlags = FontStyleFlags.Regular;
                                Builder.Font.Weight = style.Get<Boolean>(Keys.Subscript) ? 700 : 400;

                                if (Builder.Font.Weight == 700)
                                    mixedFlags |= FontStyleFlags.Bold;

                                // Sizes are stored in half points: a Baseline of 24 gives 12.
                                if (style.Get<Double>(Keys.Baseline) > 0d) {
                                    Builder.Size = ToPoints(style.Get<Double>(Keys.Baseline));
                                }

                                Builder.Font.Style = style.Get<Boolean>(Keys.SmallCaps) ? FontStyle.Italic : FontStyle.Normal;

                                if (Builder.Font.Style == FontStyle.Italic)
                                    mixedFlags |= FontStyleFlags.Italic;

                                mixedFamily = style.Get<String>(Keys.Culture);

                                // A face loaded from the font table for this family and weight
                                // wins; otherwise the family name is added, followed by its
                                // alternative name when one is known.
                                if (FontFaces.ContainsKey(new KeyValuePair<string, FontStyleFlags>(mixedFamily, mixedFlags))) {
                                    Builder.Font.Families.Add((FontFamily)FontFaces[new KeyValuePair<string, FontStyleFlags>(mixedFamily, mixedFlags)]);
                                }
                                else {
                                    Builder.Font.Families.Add(mixedFamily);

                                    if (fontFallbacks.ContainsKey(mixedFamily)) {
                                        Builder.Font.Families.Add(fontFallbacks[mixedFamily]);
                                    }
                                }
                            } else {
                                flags = FontStyleFlags.Regular;

                                if (style.Get<Boolean>(Keys.Bold)) {
                                    Builder.Font.Weight = 700;
                                }

                                if (Builder.Font.Weight == 700)
                                    flags |= FontStyleFlags.Bold;

                                // Oblique is set for a TextNode whose first child is a
                                // LiteralNode, or for symbol id 2852.
                                if ((element.SourceNode is TextNode &&
                                    element.SourceNode.Children.Count > 0 &&
                                    element.SourceNode.Children[0] is LiteralNode) ||
                                    element.SourceNode.Name.LocalName.Id == 2852) {
                                    Builder.Font.IsOblique = true;
                                }

                                if (style.Get<Double>(Keys.Ratio) > 0d) {
                                    Builder.Size = ToPoints(style.Get<Double>(Keys.Ratio));
                                }
                                Builder.Font.ItalicAngle = style.Get<Double>(Keys.Percent);

                                // A null Flag leaves the font type unchanged; true selects Symbol,
                                // false Regular.
                                symbolFont = style.Get<Boolean?>(Keys.Flag);

                                if (symbolFont.HasValue) {
                                    Builder.Font.Type = (symbolFont.Value) ? FontQuality.Symbol : FontQuality.Regular;
                                }

                                Builder.Font.Style = style.Get<Boolean>(Keys.Italic) ? FontStyle.Italic : FontStyle.Normal;

                                if (Builder.Font.Style == FontStyle.Italic)
                                    flags |= FontStyleFlags.Italic;

                                family = null;

                                // GetFontFamily returns "" for an unknown class, which falls back
                                // to the Ascii family; a null result keeps the families already in
                                // the builder.
                                if ((element.SourceNode.Children.Count > 0) &&
                                    (GetFontFamily(style, ((TextNode)element.SourceNode.Children[(int)(element.CustomData ?? 0)]).kind) != "")) {
                                    family = GetFontFamily(style, ((TextNode)element.SourceNode.Children[(int)(element.CustomData ?? 0)]).kind);
                                } else {
                                    family = GetFontFamily(style, TextRunContainer.CharClass.Ascii);
                                }

                                if (family != null) {
                                    Builder.Font.Families.Reset();
                                    if (FontFaces.ContainsKey(new KeyValuePair<string, FontStyleFlags>(family, flags))) {
                                        Builder.Font.Families.Add((FontFamily)FontFaces[new KeyValuePair<string, FontStyleFlags>(family, flags)]);
                                    } else {
                                        Builder.Font.Families.Add(family);

                                        if (fontFallbacks.ContainsKey(family)) {
                                            Builder.Font.Families.Add(fontFallbacks[family]);
                                        }
                                    }
                                }
                            }

                            // Auto leading is on when half the Offset value is positive and the
                            // size reaches it: Offset 24 gives 12, so a 12 point font turns it on
                            // and an 11 point font does not.
                            Double leadingThreshold = style.Get<Double>(Keys.Offset) / 2d;

                            if (leadingThreshold > 0d && Builder.Size >= leadingThreshold) {
                                Builder.IsAutoLeading = true;
                            } else {
                                Builder.IsAutoLeading = false;
                            }

                            // Symbol runs replace the family list with the symbol-font attribute
                            // followed by "Wingdings".
                            if (element.SourceNode.Name.LocalName.Id == 2852) {
                                Builder.Font.Families.Reset();

                                Builder.Font.Families.Add(element.SourceNode.Attributes[this.FormatNames.SymbolFontAttribute].ToString());
                                Builder.Font.Families.Add("Wingdings");
                            }
                            return Builder.Create();
                        }
                        break;
                    }
                }
            }
            return parentFormat ?? Builder.ParentFormat;
        }

        /// <summary>
        /// Maps a character class to the style key holding its family; an unknown class gives "".
        /// </summary>
        private string GetFontFamily(Style style, TextRunContainer.CharClass charClass) {
            switch (charClass) {
                case TextRunContainer.CharClass.Mixed:
                    return style.Get<string>(Keys.Culture);
                case TextRunContainer.CharClass.Ascii:
                    return style.Get<string>(Keys.FontFamily);
                case TextRunContainer.CharClass.NonAscii:
                    return style.Get<string>(Keys.Language);
                case TextRunContainer.CharClass.Other:
                    return style.Get<string>(Keys.Uri);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Example: 21 becomes 10.5.
        /// </summary>
        private Double ToPoints(Double halfPoints) {
            return halfPoints / 2d;
        }

        /// <summary>
        /// Builds the page-level block for a section's regions, with fixed-length margins on every
        /// side taken from the regions' end offsets.
        /// </summary>
        protected override CellLayout CreateContext(ContentBuilder builder, ContentRegions regions) {
            ContentBlock block = new ContentBlock(this, MarginPreset.FramePreset, null, builder.Source, regions.XmlOptions, regions.Unit, null);
            block.Extents.marginValues = new SideMap<Margin>();
            foreach (Side side in SideHelper.All) {
                block.Extents.MarginItems[side] = new LengthMargin(regions.EndOffsets[side], false, false);
            }
            return block;
        }

        /// <summary>
        /// A region box reuses the page's content and records the region's edge kind (Fill, Top or
        /// Bottom) under DataKey.Alignment.
        /// </summary>
        protected override CellLayout CreateLayoutBox(CellLayout page, FormatContent region) {
            ContentBlock block = new ContentBlock(this, MarginPreset.NoMarginPreset, page, page.Content2, region.Mode, null);

            block.SetData<BorderSide>(DataKey.Alignment, region.Kind);

            return block;
        }

        /// <summary>
        /// Walks table children for LayoutTable: id 821 lays out a row, 1392 updates the parent's
        /// style, 3898 lays out a nested structure, and 3548 or ForwardingElement names are walked
        /// into; other nodes are ignored.
        /// </summary>
        protected void RenderNode(IXmlNode node, ContentElement element, TableContent table) {
            Int32 id = node.Name.LocalName.Id;
            switch (id) {
                case 821:
                    LayoutRow(element, node, table);
                    break;
                case 1392:
                    styleResolver.ReadStyleProperties(((ElementNode)(node.Parent)).style, node, false);

                    ((ElementNode)(node.Parent)).style.Resolve();
                    break;
                case 3548: {
                    foreach (IXmlNode child in node.Children) {
                        RenderNode(child, element, table);
                    }
                    break;
                }
                case 3898: {
                    LayoutNestedTable(element, node, table);
                    break;
                }
                default:
                    if (node.Name is ForwardingElement) {
                        foreach (IXmlNode child in node.Children) {
                            RenderNode(child, element, table);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Table layout is bracketed by Begin and Flush on the table, with every child passed
        /// through RenderNode in between.
        /// </summary>
        protected override void LayoutTable(ContentElement element, TableContent table) {
            table.Begin(ContentLayout.Table);

            foreach (IXmlNode child in element.SourceNode.Children) {
                RenderNode(child, element, table);
            }

            table.Flush();
        }

        /// <summary>
        /// Any alignment other than top or bottom, including unknown values, maps to the middle
        /// edge.
        /// </summary>
        public ContentEdge MapVerticalAlignment(VerticalAlign alignment) {
            switch (alignment) {
                case VerticalAlign.Top:
                    return ContentEdge.Top;
                case VerticalAlign.Bottom:
                    return ContentEdge.Bottom;
                case VerticalAlign.Center:
                    return ContentEdge.Middle;
                default:
                    return ContentEdge.Middle;
            }
        }

        /// <summary>
        /// Lays out cell-bearing children of a row. A cell that LayoutCell reports completes the
        /// row through the ref flag. Under a ForwardingElement only direct id 2880 children are
        /// laid out.
        /// </summary>
        private void LayoutCellContainer(IXmlNode node, ContentElement element, TableContent table, ref Boolean completeRow) {
            Int32 id = node.Name.LocalName.Id;
            switch (id) {
                case 2880: {
                    if (LayoutCell(element, node, table)) {
                        completeRow = true;
                    }
                    break;
                }
                case 3898: {
                    LayoutNestedTable(element, node, table);
                    break;
                }
                case 3548: {
                    foreach (IXmlNode child in node.Children) {
                        LayoutCellContainer(child, element, table, ref completeRow);
                    }
                    break;
                }
                default:
                    if (node.Name is ForwardingElement) {
                        foreach (IXmlNode child in node.Children) {
                            if (child.Name.LocalName.Id == 2880) {
                                if (LayoutCell(element, child, table)) {
                                    completeRow = true;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the row's property children into its style, adds optional spacer cells before and
        /// after the real cells, lays out the cells and starts a new group when any cell completed
        /// the row.
        /// </summary>
        private void LayoutRow(ContentElement element, IXmlNode row, TableContent table) {
            table.BeginRow(row);
            Boolean completeRow = false;

            foreach (IXmlNode child in row.Children) {
                switch (child.Name.LocalName.Id) {
                    case 1428:
                        styleResolver.ReadPageProperties(child, ((ElementNode)(child.Parent)).style);
                        ((ElementNode)child.Parent).style.Element = (ElementNode)(child.Parent);

                        ((ElementNode)child.Parent).style.Resolve();
                        break;
                    // Unlike the id 1428 case, this style is not resolved here.
                    case 3979:
                        styleResolver.ReadStyleProperties(((ElementNode)(child.Parent)).style, child, true);
                        break;
                }
            }

            if (((ElementNode)row).style.ContainsKey<double>(Keys.Rotation) &&
                ((ElementNode)row).style.Get<double>(Keys.Rotation) != 0.0) {
                // A non-zero Rotation value adds an empty spacer cell before the cells, spanning
                // that many columns after truncation to int: 2.0 spans 2. Skew does the same after
                // the cells.
                ContentElement spacerBefore = CreateSpacerCell(row, element);
                table.AddCell(spacerBefore, 1, (int)((ElementNode)row).style.Get<Double>(Keys.Rotation));
            }
            foreach (IXmlNode child in row.Children) {
                this.LayoutCellContainer(child, element, table, ref completeRow);
            }
            if (((ElementNode)row).style.ContainsKey<double>(Keys.Skew) &&
                ((ElementNode)row).style.Get<double>(Keys.Skew) != 0.0) {
                ContentElement spacerAfter = CreateSpacerCell(row, element);
                table.AddCell(spacerAfter, 1, (int)((ElementNode)row).style.Get<Double>(Keys.Skew));
            }

            if (completeRow) {
                table.BeginGroup();
            }
        }

        /// <summary>
        /// Extracts images first, then lays out cells, rows and further nested structures (3898 and
        /// 3899) found among the children, starting a new group if any cell completed.
        /// </summary>
        private void LayoutNestedTable(ContentElement element, IXmlNode node, TableContent table) {
            new XmlImageExtractor(styleRegistry, this.FormatNames) {
                         ImageStreams = embeddedStreams
            }.ProcessImageNodes(node);

            Boolean completeRow = false;

            foreach (IXmlNode child in node.Children) {
                switch (child.Name.LocalName.Id) {
                    case 2880:
                        if (LayoutCell(element, child, table)) {
                            completeRow = true;
                        }
                        break;
                    case 821:
                        LayoutRow(element, child, table);
                        break;
                    case 3898:
                    case 3899:
                        LayoutNestedTable(element, child, table);
                        break;
                }
            }

            if (completeRow) {
                table.BeginGroup();
            }
        }

        /// <summary>
        /// Lays out one cell. A trailing paragraph may be trimmed, the cell element is built into
        /// pendingCells, its paragraphs are normalized, and it is added with its column span.
        /// Returns true only when the cell's VerticalMerge value equals false.
        /// </summary>
        private Boolean LayoutCell(ContentElement element, IXmlNode cell, TableContent table) {
            ComponentGroup names = formatNames;
            TrimTrailingParagraph(cell);
            CellProperties properties = new CellProperties(cell, names);

            // BuildNodes is expected to add exactly the cell element at index 0 of pendingCells;
            // the list is cleared after use.
            BuildNodes(cell, element, pendingCells, false);

            Int32 index = 0;

            // Property children (id 1405) do not advance the index, so each other source child
            // normalizes one built child, up to the number built.
            foreach (IXmlNode child in cell.Children) {
                if (index < pendingCells[0].Children2.Count &&
                   child.Name.LocalName.Id != 1405) {
                    NormalizeParagraph(((List<ContentElement>)pendingCells[0].Children2)[index++]);
                }
            }

            table.AddCell(pendingCells[0], 1, properties.ColumnSpan);
            pendingCells.Clear();

            return properties.VerticalMerge == false;
        }

        /// <summary>
        /// Removes the cell's last child when it is an id 564 paragraph that follows an id 2876
        /// node, or follows a 3898 structure whose last 3899 child ends with id 2876. This changes
        /// the XML tree itself, so the paragraph is gone for later passes too.
        /// </summary>
        private void TrimTrailingParagraph(IXmlNode cell) {
            if (cell.Children.Count > 1 &&
               cell.Children[cell.Children.Count - 1].Name.LocalName.Id == 564) {
                IXmlNode previous = cell.Children[cell.Children.Count - 2];
                switch (previous.Name.LocalName.Id) {
                    case 2876:
                        cell.Children.RemoveAt(cell.Children.Count - 1);
                        break;
                    case 3898:
                        ElementNode nestedTable
                            = (ElementNode)previous;

                        ElementNode lastRow = nestedTable.FindLastChild(3899);
                        if (lastRow != null &&
                            lastRow.Children.Count > 0 &&
                            lastRow.Children[lastRow.Children.Count - 1].Name.LocalName.Id == 2876) {
                            cell.Children.RemoveAt(cell.Children.Count - 1);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds an empty cell holding one empty paragraph, both attached to new XML nodes. The
        /// spacer attribute set here makes GetCellPadding return no padding.
        /// </summary>
        private ContentElement CreateSpacerCell(IXmlNode row, ContentElement parent) {
            IXmlNode cellNode = new ElementNode(formatNames.CellName, row, parent.SourceNode.Content);
            cellNode.Attributes[formatNames.SpacerAttribute] = new LengthValue(1d);

            IXmlNode paragraphNode = new ElementNode
                (formatNames.ParagraphName, cellNode, cellNode.Content);

            ContentElement cell = new ContentElement
                (cellNode,
                 this,
                 parent,
                 new List<ContentElement>(), ElementKind.Container, ContentKind.Block);

            ContentElement paragraph = new ContentElement
                (paragraphNode,
                 this,
                 cell,
                 new List<ContentElement>(), ElementKind.Field, ContentKind.Block);
            cellNode.Children.Add(paragraphNode);
            paragraph.AttachTo(cell);

            return cell;
        }

        /// <summary>
        /// Gathers margin, padding, border, border override and inner padding for a block. When
        /// border and padding are the shared empty instances and the block is not Fixed, a plain
        /// ContentMargins is enough; otherwise a SpacingBox carries everything. The node is cast to
        /// ContentElement, so callers must pass one.
        /// </summary>
        internal ContentMargins CreateBox
            (IXmlNode node,
             ContentBlock block,
             Boolean stackBlock,
             Boolean stackInline,
             Boolean withMargin,
             Boolean withPadding,
             Boolean withBorder,
             LayoutState state) {
            SideMap<Margin> margins = GetMargin((ContentElement)node, block, stackBlock, stackInline, withMargin);
            IMutableSideValues<Padding> padding = GetPadding((ContentElement)node, block, withPadding);
            IMutableSideValues<Border> border = GetBorder((ContentElement)node, block, withBorder, state);
            IMutableSideValues<Border> borderOverride = GetBorderOverride((ContentElement)node, block, withBorder);
            IMutableSideValues<Padding> innerPadding = GetInnerPadding((ContentElement)node, block, withPadding);

            // ReferenceEquals works here because the getters return the shared EmptyInsets and
            // EmptyPaddings objects when nothing applies.
            if (Object.ReferenceEquals(border, ContentMargins.EmptyInsets) &&
                Object.ReferenceEquals(padding, ContentMargins.EmptyPaddings) &&
                block.Definition.Type != ElementKind.Fixed) {
                return new ContentMargins(block, new Vector(), margins);
            } else {
                return new SpacingBox(
                    block,
                    new Vector(),
                    margins,
                    border,
                    padding,
                    borderOverride,
                    innerPadding);
            }
        }
        /// <summary>
        /// Paragraphs (564), shapes (1901) and frames (2876) get computed margins when margins are
        /// wanted and the block is not a page. Otherwise all sides are zero, and the first two or
        /// the last two slots become stacking margins depending on stackBlock and stackInline.
        /// </summary>
        internal SideMap<Margin> GetMargin(ContentElement element, ContentBlock block, Boolean stackBlock, Boolean stackInline, Boolean withMargin) {
            if (withMargin && block.Definition.Type != ElementKind.Page && element.SourceNode != null) {
                switch (((IXmlNode)element).Name.LocalName.Id) {
                    case 564:
                        return GetParagraphMargin(element, block);
                    case 1901:
                        return GetDrawingMargin(element, block);
                    case 2876:
                        return GetFrameMargin(element, block);
                }
            }

            // Sides come from the parent block's span, or the block's own when it has no parent.
            SideNames sides = (block.Parent ?? block).Span;

            if (block.Definition.IsInline) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true));
            } else if (stackBlock) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new StackedMargin(Layout2.Empty),
                    new StackedMargin(Layout2.Empty),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true));
            } else if (stackInline) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new StackedMargin(Layout2.Empty),
                    new StackedMargin(Layout2.Empty));
            }
            return SideMap<Margin>.FromStartEnd(
                sides,
                new LengthMargin(0d, false, true),
                new LengthMargin(0d, false, true),
                new LengthMargin(0d, false, true),
                new LengthMargin(0d, false, true));
        }
        /// <summary>
        /// Places a frame by negative offsets. Frames outside any container start at minus the
        /// style's InsetLeft and InsetRight, then are shifted by alignment against the parent's
        /// extent at its start side, when the frame width is a number.
        /// </summary>
        private SideMap<Margin> GetFrameMargin(ContentElement element, ContentBlock block) {
            Double left = 0d;
            Double top = 0d;

            if (block.GetParent(ElementKind.Container) == null) {
                left = ((ElementNode)element.SourceNode).style.Get<Double>(Keys.InsetLeft);
                top = ((ElementNode)element.SourceNode).style.Get<Double>(Keys.InsetRight);
            }

            Double dStart = -left;
            Double dTop = -top;

            ListStyle2 alignment = ListStyle2.Left;
            if (((ElementNode)element.SourceNode).style.ContainsKey<ListStyle2>(Keys.BlockAlignment)) {
                alignment = ((ElementNode)element.SourceNode).style.Get<ListStyle2>(Keys.BlockAlignment);
            }

            switch (alignment) {
                case ListStyle2.Center:
                    if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName }) != null) {
                        Double width = styleResolver.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName })).GetUnitLength(AttributeKind.Absolute2);
                        if (!Double.IsNaN(width)) {
                            // Centering adds half the free space: a parent extent of 468 and a
                            // width of 200 add 134 to both offsets.
                            dTop += (block.Parent.Extents.baseValues.Get(block.Parent.Span.Start) - width) / 2d;
                            dStart += (block.Parent.Extents.baseValues.Get(block.Parent.Span.Start) - width) / 2d;
                        }
                    }
                    break;
                case ListStyle2.Right:
                    if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName }) != null) {
                        Double width = styleResolver.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName })).GetUnitLength(AttributeKind.Absolute2);
                        if (!Double.IsNaN(width)) {
                            // Right alignment adds the full free space, 268 in the same example,
                            // to the start offset only.
                            dStart += (block.Parent.Extents.baseValues.Get(block.Parent.Span.Start) - width);
                        }
                    }
                    break;
                default:
                    // Otherwise the frame's offset is added to the start, and the second offset
                    // becomes the space left after the start offset and the width.
                    if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameOffsetName }) != null) {
                        dStart += styleResolver.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameOffsetName })).Value;
                    }
                    if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName }) != null) {
                        Double width = styleResolver.ReadMeasure(((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.FrameName, this.FormatNames.FrameWidthName })).GetUnitLength(AttributeKind.Absolute2);
                        if (!Double.IsNaN(width)) {
                            dTop += -dStart - width + block.Parent.Extents.baseValues.Get(block.Parent.Span.Start);
                        }
                    }
                    break;
            }

            // Block frames keep zero in the first two slots; other frames stack there.
            if (block.Definition.IsBlock) {
                return SideMap<Margin>.FromStartEnd(
                    block.Parent.Span,
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(dStart, false, true),
                    new LengthMargin(dTop, false, true));
            }
            return SideMap<Margin>.FromStartEnd(
                block.Parent.Span,
                new StackedMargin(Layout2.Empty),
                new StackedMargin(Layout2.Empty),
                new LengthMargin(dStart, false, true),
                new LengthMargin(dTop, false, true));
        }
        /// <summary>
        /// Splits a section into column slots when the section settings have a columns child and
        /// the position does not wrap. Explicit column widths are used when the equal-width
        /// attribute has type 3, otherwise the available extent is divided evenly. A count of 0 or
        /// 1 falls back to the base.
        /// </summary>
        public override List<CellLayout.SlotInfo> GetSpans(CellLayout cell, PositionInfo position) {
            if (!position.Wrap) {
                ElementNode settings = (ElementNode)cell.Parent.RenderState.Section.XmlSettings;
                if (settings != null) {
                    ElementNode columns = settings.FindChild(this.FormatNames.ColumnsName);
                    if (columns != null) {
                        List<CellLayout.SlotInfo> spans
                            = new List<CellLayout.SlotInfo>();

                        if (columns.Attributes[this.FormatNames.EqualWidthAttribute] != null &&
                            columns.Attributes[this.FormatNames.EqualWidthAttribute].Type == 3) {
                            Double offset = 0d;
                            Double width = 0d;

                            foreach (ElementNode column in columns.Children) {
                                // Explicit columns: widths 4320 and 4320 with space 720 give slots
                                // at 0 and 252, each 216 wide.
                                spans.Add(new CellLayout.SlotInfo(offset, width = column.GetLength(this.FormatNames.WidthAttribute) / 20d));
                                offset = offset + column.GetLength(this.FormatNames.SpaceAttribute) / 20d + width;
                            }
                        } else {
                            // A missing count reads as NaN and is treated as 0, which takes the
                            // base path.
                            Int32 count = (int)(double.IsNaN(columns.GetLength(this.FormatNames.CountAttribute)) ? 0d : columns.GetLength(this.FormatNames.CountAttribute));
                            if (count > 1) {
                                Double space = columns.GetLength(this.FormatNames.SpaceAttribute) / 20d;
                                Double available = cell.Extents.baseValues.Get(cell.Span.Start);
                                // Even columns: an extent of 468, space 36 and count 2 give width
                                // (468 - 36) / 2 = 216 and offsets 0 and 252.
                                Double width = (available - (count - 1) * space) / count;
                                Double offset = 0d;

                                for (Int32 i = 0; i < count; i++) {
                                    spans.Add(new CellLayout.SlotInfo(offset, width));
                                    offset += width + space;
                                }
                            } else {
                                return base.GetSpans(cell, position);
                            }
                        }
                        return spans;
                    }
                }
            }
            return base.GetSpans(cell, position);
        }
        /// <summary>
        /// Reads wrap distances from the drawing's id 377 child, then its id 1110 child; if either
        /// is missing, zero margins are returned. Each present distance is divided by 12700, so
        /// 114300 gives 9.
        /// </summary>
        private SideMap<Margin> GetDrawingMargin(ContentElement element, ContentBlock block) {
            Double left = 0d;
            Double top = 0d;
            Double right = 0d;
            Double bottom = 0d;

            SideNames sides = block.Parent.Span;

            IXmlNode current = element.SourceNode;
            IXmlNode found = null;

            if (current == null) {
                return GetZeroMargin(block.Definition.IsInline, block.Definition.IsBlock, sides);
            }

            foreach (IXmlNode child in current.Children) {
                if (child.Name.LocalName.Id == 377) {
                    found = child;
                    break;
                }
            }
            if (found == null) {
                return GetZeroMargin(block.Definition.IsInline, block.Definition.IsBlock, sides);
            }

            current = found;
            found = null;

            foreach (IXmlNode child in current.Children) {
                if (child.Name.LocalName.Id == 1110) {
                    found = child;
                    break;
                }
            }
            if (found == null) {
                return GetZeroMargin(block.Definition.IsInline, block.Definition.IsBlock, sides);
            }

            current = found;

            if (current.Attributes[this.FormatNames.ExtentLeftAttribute] != null) {
                left = ((LengthAttribute)current.Attributes[this.FormatNames.ExtentLeftAttribute]).GetLength(AttributeKind.None, null, null) / 12700d;
            }

            if (current.Attributes[this.FormatNames.ExtentTopAttribute] != null) {
                top = ((LengthAttribute)current.Attributes[this.FormatNames.ExtentTopAttribute]).GetLength(AttributeKind.None, null, null) / 12700d;
            }

            if (current.Attributes[this.FormatNames.ExtentRightAttribute] != null) {
                right = ((LengthAttribute)current.Attributes[this.FormatNames.ExtentRightAttribute]).GetLength(AttributeKind.None, null, null) / 12700d;
            }

            if (current.Attributes[this.FormatNames.ExtentBottomAttribute] != null) {
                bottom = ((LengthAttribute)current.Attributes[this.FormatNames.ExtentBottomAttribute]).GetLength(AttributeKind.None, null, null) / 12700d;
            }

            // Inline drawings use fixed lengths in every slot; block drawings stack the first two;
            // others stack the last two, each stacked value created with priority int.MaxValue.
            if (block.Definition.IsInline) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new LengthMargin(right, false, true),
                    new LengthMargin(bottom, false, true),
                    new LengthMargin(left, false, true),
                    new LengthMargin(top, false, true));
            } else if (block.Definition.IsBlock) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new StackedMargin(Layout2.Create(right, int.MaxValue, false)),
                    new StackedMargin(Layout2.Create(bottom, int.MaxValue, false)),
                    new LengthMargin(left, false, true),
                    new LengthMargin(top, false, true));
            }
            return SideMap<Margin>.FromStartEnd(
                sides,
                new LengthMargin(right, false, true),
                new LengthMargin(bottom, false, true),
                new StackedMargin(Layout2.Create(left, int.MaxValue, false)),
                new StackedMargin(Layout2.Create(top, int.MaxValue, false)));
        }

        /// <summary>
        /// Zero margins in the shape GetMargin uses: all fixed for inline, the first two slots
        /// stacked for stacked blocks, and otherwise the last two slots stacked.
        /// </summary>
        private SideMap<Margin> GetZeroMargin(Boolean isInline, Boolean isStacked, SideNames sides) {
            if (isInline) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true));
            } else if (isStacked) {
                return SideMap<Margin>.FromStartEnd(
                    sides,
                    new StackedMargin(Layout2.Empty),
                    new StackedMargin(Layout2.Empty),
                    new LengthMargin(0d, false, true),
                    new LengthMargin(0d, false, true));
            }
            return SideMap<Margin>.FromStartEnd(
                sides,
                new LengthMargin(0d, false, true),
                new LengthMargin(0d, false, true),
                new StackedMargin(Layout2.Empty),
                new StackedMargin(Layout2.Empty));
        }

        /// <summary>
        /// Computes paragraph spacing. A paragraph with no run child but with section properties
        /// gets zero margins. Otherwise spacing before and after comes from the style, and is
        /// dropped to zero between neighbours that share the same Caption value while Underline is
        /// set.
        /// </summary>
        private SideMap<Margin> GetParagraphMargin(ContentElement element, ContentBlock block) {
            Style style = ((ElementNode)element.SourceNode).CurrentStyle;
            if (((ElementNode)element.SourceNode).FindChild(this.FormatNames.RunName) == null) {
                if (((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] { this.FormatNames.ParagraphPropertiesName, this.FormatNames.SectionPropertiesName }) != null) {
                    return new SideMap<Margin>(
                        new LengthMargin(0d, true, false),
                        new StackedMargin(Layout2.Create(0d, 1, false)));
                }
            }
            IXmlNode previousNode = null;
            // Siblings are found by IndexOf in the parent's children, so the first child has no
            // previous node and the last has no next node.
            if (element.SourceNode.Parent.Children.IndexOf(element.SourceNode) != 0) {
                previousNode = element.SourceNode.Parent.Children[element.SourceNode.Parent.Children.IndexOf(element.SourceNode) - 1];
            }
            IXmlNode nextNode = null;
            if (element.SourceNode.Parent.Children.IndexOf(element.SourceNode) !=
                element.SourceNode.Parent.Children.Count - 1) {
                nextNode = element.SourceNode.Parent.Children[element.SourceNode.Parent.Children.IndexOf(element.SourceNode) + 1];
            }
            // Spacing before stacks with the previous margin except for the first child of its
            // parent element or when Capitalized is set.
            Boolean stackBefore = ((List<ContentElement>)element.ParentElement.Children2).IndexOf(element) != 0 && !style.Get<bool>(Keys.Capitalized);
            Margin startMargin;
            Margin endMargin;
            // Justified paragraphs in an adjustable owner swap which of Gap and Opacity feeds the
            // start and end margins.
            if (style.Get<Boolean>(Keys.Justified) && block.Owner.IsAdjustable) {
                startMargin = new LengthMargin(style.Get<Double>(Keys.Gap), true, false);
                endMargin = new LengthMargin(style.Get<Double>(Keys.Opacity), true, false);
            } else {
                startMargin = new LengthMargin(style.Get<Double>(Keys.Opacity), true, false);
                endMargin = new LengthMargin(style.Get<Double>(Keys.Gap), true, false);
            }
            Layout2 before;
            if (previousNode == null || ((ElementNode)element.SourceNode).style.Get<String>(Keys.Caption)
                         != ((ElementNode)previousNode).style.Get<String>(Keys.Caption)
                || !((ElementNode)element.SourceNode).style.Get<Boolean>(Keys.Underline)) {
                // MaxHeight of -1 means use Width instead; both are divided by 20, so a Width of
                // 240 gives 12.
                before
                    = Layout2.Create(style.Get<Double>(
                        Keys.MaxHeight) == -1d ? style.Get<Double>(Keys.Width) / 20d : style.Get<Double>(Keys.MaxHeight) / 20d,
                                   1,
                                   stackBefore);
            } else
                before = Layout2.Create(0d, 1, stackBefore);

            Layout2 after;
            Boolean stackAfter = true;

            ElementNode sectionNode = ((ElementNode)element.SourceNode).SelectSingleNode(new QualifiedName[] {
                this.FormatNames.ParagraphPropertiesName,
                this.FormatNames.SectionPropertiesName });

            // The after margin does not stack when the paragraph ends a section that has no type
            // child, or whose type attribute has type 5.
            if (sectionNode != null) {
                if (sectionNode.SelectSingleNode(new QualifiedName[] { this.FormatNames.SectionTypeName }) == null
                    || (sectionNode.SelectSingleNode(new QualifiedName[] { this.FormatNames.SectionTypeName }).Attributes[this.FormatNames.SectionTypeValueAttribute] != null
                        && sectionNode.SelectSingleNode(new QualifiedName[] { this.FormatNames.SectionTypeName }).Attributes[this.FormatNames.SectionTypeValueAttribute].Type == 5)) {
                    stackAfter = false;
                }
            }

            if (nextNode == null
                || ((ElementNode)element.SourceNode).style.Get<String>(Keys.Caption)
                != ((ElementNode)nextNode).style.Get<String>(Keys.Caption)
                || !((ElementNode)element.SourceNode).style.Get<Boolean>(Keys.Underline)) {
                // MaxWidth of -1 means use MinWidth, with the same division by 20 as the before
                // value.
                after
                    = Layout2.Create(style.Get<Double>(
                        Keys.MaxWidth) == -1d ? style.Get<Double>(Keys.MinWidth) / 20d : style.Get<Double>(Keys.MaxWidth) / 20d,
                                   1,
                                   stackAfter);
            } else {
                after = Layout2.Create(0d, 1, stackAfter);
            }

            return SideMap<Margin>.FromStartEnd(
                block.Span,
                new StackedMargin(before),
                new StackedMargin(after),
                startMargin,
                endMargin);
        }

        /// <summary>
        /// Frames take their padding from border settings. Id 631 with a stroked attribute gets
        /// fixed padding, paragraphs get it from their style, and cells from their row after the
        /// row's margins are normalized. Everything else gets the shared empty padding.
        /// </summary>
        internal IMutableSideValues<Padding> GetPadding(ContentElement element, ContentBlock block, Boolean withPadding) {
            if (withPadding && block.Definition.Kind == ElementKind.Frame) {
                return GetFramePadding(element, block);
            }

            if (withPadding && block.Definition.Type != ElementKind.Page && element.SourceNode != null) {
                switch (((IXmlNode)element).Name.LocalName.Id) {
                    case 631:
                        if (element.SourceNode != null && element.SourceNode.Attributes[formatNames.StrokedAttribute] != null) {
                            return GetImagePadding(element, block);
                        }
                        break;
                    case 564:
                        return GetPaddingFromStyle(element, block);
                    case 2880: {
                        NormalizeCellMargins(element);
                        return GetCellPadding(element, block);
                    }
                }
            }

            return ContentMargins.EmptyPaddings;
        }

        /// <summary>
        /// Fixed 2.5 padding on the first two slots of the block's span and none on the others.
        /// </summary>
        private IMutableSideValues<Padding> GetImagePadding(ContentElement element, ContentBlock block) {
            Padding padding = new Padding(2.5, false);

            return SideMap<Padding>.FromStartEnd(
                block.Span,
                padding,
                padding,
                Padding.Empty,
                Padding.Empty);
        }

        /// <summary>
        /// Spacer cells get no padding. Other cells read row-level clip values, and the after and
        /// before sides fall back to InsetRight and InsetLeft when their clip value is NaN.
        /// </summary>
        private IMutableSideValues<Padding> GetCellPadding(ContentElement element, ContentBlock block) {
            if (((ElementNode)element.SourceNode).Attributes[formatNames.SpacerAttribute] != null) {
                return ContentMargins.EmptyPaddings;
            }

            ElementNode row = (ElementNode)element.SourceNode.Parent;
            Double start = row.style.Get<Double>(Keys.ClipLeft);
            Double after = double.IsNaN(row.style.Get<Double>(Keys.ClipBottom)) ?
                row.style.Get<Double>(Keys.InsetRight) : row.style.Get<Double>(Keys.ClipBottom);

            Double end = row.style.Get<Double>(Keys.ClipRight);
            Double before = double.IsNaN(row.style.Get<Double>(Keys.ClipTop)) ?
                row.style.Get<Double>(Keys.InsetLeft) : row.style.Get<Double>(Keys.ClipTop);

            return SideMap<Padding>.FromStartEnd(
                block.Parent.Span,
                new Padding(start, false),
                new Padding(end, false),
                new Padding(before, false),
                new Padding(after, false));
        }

        /// <summary>
        /// Runs once per row: it raises the row's ClipLeft and ClipRight to the largest value found
        /// on the row's InsetTop, InsetBottom and the cells' own clip values, then sets IsFixed so
        /// later cells reuse the result. Example: row 5, cells 3 and 8 give 8.
        /// </summary>
        private void NormalizeCellMargins(ContentElement element) {
            ElementNode row = (ElementNode)element.SourceNode.Parent;

            if (row.style.IsFixed)
                return;

            Double start = row.style.Get<Double>(Keys.InsetTop);
            Double end = row.style.Get<Double>(Keys.InsetBottom);

            // Every row child is cast to ElementNode, and only id 2880 children are compared.
            foreach (ElementNode cell in row.Children) {
                Int32 name = cell.NameId;
                if (name == 2880) {
                    if (cell.style.Values.ContainsKey(Keys.ClipLeft.Id) && (Double)cell.style.Values.Get(Keys.ClipLeft.Id) > start) {
                        start = (Double)cell.style.Values.Get(Keys.ClipLeft.Id);
                    }
                    if (cell.style.Values.ContainsKey(Keys.ClipRight.Id) && (Double)cell.style.Values.Get(Keys.ClipRight.Id) > end) {
                        end = (Double)cell.style.Values.Get(Keys.ClipRight.Id);
                    }
                }
            }

            row.style.Set<Double>(Keys.ClipLeft, start);
            row.style.Set<Double>(Keys.ClipRight, end);
            row.style.IsFixed = true;
        }

        /// <summary>
        /// Frame padding is read from the frame-borders child: by default each side takes its
        /// border's Space; with border mode type 2 each side is the frame margin, divided by 20,
        /// minus that border's Space and Size. Example: a margin of 1440 with Space 4 and Size 1
        /// gives 67. No borders child gives the shared empty padding.
        /// </summary>
        private IMutableSideValues<Padding> GetFramePadding(ContentElement element, ContentBlock block) {
            ElementNode node = (ElementNode)element.SourceNode;
            if (node != null) {
                IXmlNode borders = node.FindChild(this.FormatNames.FrameBordersName);
                if (borders != null) {
                    Double bottom = 0d;
                    Double top = 0d;
                    Double left = 0d;
                    Double right = 0d;
                    Boolean fromMargins = false;

                    if (borders.Attributes[this.FormatNames.BorderModeAttribute] != null &&
                        borders.Attributes[this.FormatNames.BorderModeAttribute].Type == 2) {
                        fromMargins = true;
                    }

                    if (!fromMargins) {
                        foreach (IXmlNode side in borders.Children) {
                            switch (side.Name.LocalName.Id) {
                                case 820:
                                    bottom = styleResolver.ReadBorder(side).Space;
                                    break;
                                case 127:
                                    top = styleResolver.ReadBorder(side).Space;
                                    break;
                                case 429:
                                    left = styleResolver.ReadBorder(side).Space;
                                    break;
                                case 669:
                                    right = styleResolver.ReadBorder(side).Space;
                                    break;
                            }
                        }
                    } else {
                        // In margin mode the frame-margins child must exist.
                        ElementNode margins = node.FindChild(this.FormatNames.FrameMarginsName);

                        left = margins.GetLength(this.FormatNames.LeftAttribute) / 20d;
                        top = margins.GetLength(this.FormatNames.TopAttribute) / 20d;
                        right = margins.GetLength(this.FormatNames.RightAttribute) / 20d;
                        bottom = margins.GetLength(this.FormatNames.BottomAttribute) / 20d;

                        foreach (IXmlNode side in borders.Children) {
                            Dalronia.Numbering.BorderLine border;
                            switch (side.Name.LocalName.Id) {
                                case 820:
                                    border = styleResolver.ReadBorder(side);
                                    bottom = bottom - border.Space - border.Size;
                                    break;
                                case 127:
                                    border = styleResolver.ReadBorder(side);
                                    top = top - border.Space - border.Size;
                                    break;
                                case 429:
                                    border = styleResolver.ReadBorder(side);
                                    left = left - border.Space - border.Size;
                                    break;
                                case 669:
                                    border = styleResolver.ReadBorder(side);
                                    right = right - border.Space - border.Size;
                                    break;
                            }
                        }
                    }

                    return new SideMap<Padding>(
                        new Padding(left, false),
                        new Padding(top, false),
                        new Padding(right, false),
                        new Padding(bottom, false));
                }
            }
            return ContentMargins.EmptyPaddings;
        }
        /// <summary>
        /// Only for children of a sourceless Row group, the kind GroupBorderedParagraphs builds: a
        /// paragraph gets the padding for its between-border. Anything else returns null.
        /// </summary>
        internal IMutableSideValues<Padding> GetInnerPadding(ContentElement element, ContentBlock block, Boolean withPadding) {
            if (!withPadding || element.ParentElement.Kind != ElementKind.Row || element.ParentElement.SourceNode != null) {
                return null;
            }

            if (withPadding && block.Definition.Type != ElementKind.Page && element.SourceNode != null) {
                Int32 id = ((IXmlNode)element).Name.LocalName.Id;
                if (id == 564) {
                    return GetSingleSidePadding(element, block);
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses borders in order: images, floating sourceless rows, frames, containers inside
        /// fixed elements, then paragraphs (564) and runs (628). Everything else gets the shared
        /// empty insets.
        /// </summary>
        internal IMutableSideValues<Border> GetBorder(ContentElement element, ContentBlock block, Boolean withBorder, LayoutState state) {
            if (withBorder && block.Definition.Type == ElementKind.Image && element.SourceNode != null) {
                return GetImageBorders(element, block);
            }

            if (withBorder && block.Definition.Type == ElementKind.Row && element.SourceNode == null && element.Options.IsFloating) {
                return GetGroupBorders(element, block);
            }

            if (withBorder && block.Definition.Type == ElementKind.Frame) {
                return GetFrameBorders(element, block);
            }

            // A container directly inside a fixed element draws before and after borders whose
            // widths are the difference between the layout state's left run and current run on
            // those sides; a NaN after width becomes 0.
            if (block.Definition.Kind == ElementKind.Container &&
                block.Parent.Definition.Kind == ElementKind.Fixed &&
                state.currentRun != null) {

                SideNames sides = block.Parent.Span;
                Border before = new Border(
                    state.leftRun[sides.Before] - state.currentRun[sides.Before],
                    frameBorderColor,
                    BorderStyle.Solid,
                    false);

                Double afterWidth = state.leftRun[sides.After] - state.currentRun[sides.After];
                Border after = new Border(
                    !double.IsNaN(afterWidth) ? afterWidth : 0d,
                    frameBorderColor,
                    BorderStyle.Solid,
                    false);

                return SideMap<Border>.FromStartEnd(
                    sides,
                    before,
                    after,
                    Border.Empty,
                    Border.Empty);
            }

            if (withBorder && block.Definition.Type != ElementKind.Page && element.SourceNode != null) {
                Int32 id = ((IXmlNode)element).Name.LocalName.Id;
                switch (id) {
                    case 564:
                        return GetStyleBorders(element, block);
                    case 628:
                        return GetCellBorders(element, block);
                }
            }

            return ContentMargins.EmptyInsets;
        }

        /// <summary>
        /// Only id 696 images read picture borders; all other images have none.
        /// </summary>
        private IMutableSideValues<Border> GetImageBorders(ContentElement element, ContentBlock block) {
            Int32 name = element.SourceNode.Name.LocalName.Id;
            if (name == 696) {
                return GetPictureBorders(element.SourceNode, block);
            }

            return ContentMargins.EmptyInsets;
        }

        /// <summary>
        /// Each side starts with no border and zero width, is replaced by a side child (1598, 1593,
        /// 1595, 1596), and may then get its colour from one of the attributes 4315 to 4318. A
        /// colour attribute with no matching side child recolours the default border.
        /// </summary>
        private IMutableSideValues<Border> GetPictureBorders(IXmlNode node, ContentBlock block) {
            Double topWidth = 0d;
            Border top = new Border(topWidth,
                new ColorValue(SRgbColorSpace.Instance, new double[3]),
                BorderStyle.None,
                false);

            Double bottomWidth = 0d;
            Border bottom = new Border(bottomWidth,
                new ColorValue(SRgbColorSpace.Instance, new double[3]),
                BorderStyle.None,
                false);

            Double leftWidth = 0d;
            Border left = new Border(leftWidth,
                new ColorValue(SRgbColorSpace.Instance, new double[3]),
                BorderStyle.None,
                false);

            Double rightWidth = 0d;
            Border right = new Border(rightWidth,
                new ColorValue(SRgbColorSpace.Instance, new double[3]),
                BorderStyle.None,
                false);

            foreach (ElementNode child in node.Children) {
                switch (child.NameId) {
                    case 1598:
                        top = ReadPictureBorder(child);
                        break;
                    case 1593:
                        bottom = ReadPictureBorder(child);
                        break;
                    case 1595:
                        left = ReadPictureBorder(child);
                        break;
                    case 1596:
                        right = ReadPictureBorder(child);
                        break;
                }
            }

            foreach
                (KeyValuePair<AttributeFactory, NodeAttribute> attribute in node.Attributes) {
                switch (attribute.Key.Id) {
                    case 4318:
                        top.Color = ((ColorValueAttribute)attribute.Value).Color;
                        break;
                    case 4315:
                        bottom.Color = ((ColorValueAttribute)attribute.Value).Color;
                        break;
                    case 4317:
                        right.Color = ((ColorValueAttribute)attribute.Value).Color;
                        break;
                    case 4316:
                        left.Color = ((ColorValueAttribute)attribute.Value).Color;
                        break;
                }
            }

            return new SideMap<Border>(left, bottom, right, top);
        }

        /// <summary>
        /// Width is the raw border-width value when present, else 0. A missing style attribute
        /// means no border and an unrecognized style type means Single. The colour is always the
        /// three-component value of ones.
        /// </summary>
        private Border ReadPictureBorder(ElementNode node) {
            AttributeValue styleValue = (AttributeValue)node.Attributes[this.FormatNames.BorderStyleAttribute];
            BorderStyle borderStyle = null;
            Double width = 0d;
            if (node.Attributes[this.FormatNames.BorderWidthAttribute] != null) {
                width = node.GetLength(this.FormatNames.BorderWidthAttribute);
            }

            if (styleValue == null) {
                borderStyle = BorderStyle.None;
            } else {
                switch (styleValue.Type) {
                    case 51:
                        borderStyle = BorderStyle.Dot;
                        break;
                    case 52:
                        borderStyle = BorderStyle.Dash;
                        break;
                    case 57:
                        borderStyle = BorderStyle.DashDot;
                        break;
                    case 58:
                        borderStyle = BorderStyle.DashDotDot;
                        break;
                    case 59:
                        borderStyle = BorderStyle.Solid;
                        break;
                    case 60:
                        borderStyle = BorderStyle.Double;
                        break;
                    case 6:
                        borderStyle = BorderStyle.ThickThin;
                        break;
                    case 7:
                        borderStyle = BorderStyle.ThinThick;
                        break;
                    case 8:
                        borderStyle = BorderStyle.ThickBetweenThin;
                        break;
                    case 9:
                        borderStyle = BorderStyle.Triple;
                        break;
                    case 139:
                        borderStyle = BorderStyle.Single;
                        break;
                    case 153:
                        borderStyle = BorderStyle.Wave;
                        break;
                    case 154:
                        borderStyle = BorderStyle.DoubleWave;
                        break;
                    case 155:
                        borderStyle = BorderStyle.Inset;
                        break;
                    case 156:
                        borderStyle = BorderStyle.Outset;
                        break;
                    case 157:
                        borderStyle = BorderStyle.Groove;
                        break;
                    case 158:
                        borderStyle = BorderStyle.Ridge;
                        break;
                    case 159:
                        borderStyle = BorderStyle.Emboss;
                        break;
                    case 160:
                        borderStyle = BorderStyle.Engrave;
                        break;
                    case 161:
                        borderStyle = BorderStyle.DashSmallGap;
                        break;
                    case 162:
                        borderStyle = BorderStyle.DotDash;
                        break;
                    case 163:
                        borderStyle = BorderStyle.DotDotDash;
                        break;
                    case 175:
                        borderStyle = BorderStyle.Hairline;
                        break;
                    case 107:
                        borderStyle = BorderStyle.Outline;
                        break;
                    case 106:
                        borderStyle = BorderStyle.Hidden;
                        break;
                    default:
                        borderStyle = BorderStyle.Single;
                        break;
                }
            }
            return new Border(width, new ColorValue(SRgbColorSpace.Instance, new Double[] { 1d, 1d, 1d }), borderStyle, false);
        }

        /// <summary>
        /// Sides without a child in the frame-borders element stay null; a frame without that child
        /// gets the shared empty insets.
        /// </summary>
        private IMutableSideValues<Border> GetFrameBorders(ContentElement element, ContentBlock block) {
            ElementNode node = (ElementNode)element.SourceNode;
            if (node != null) {
                IXmlNode borders = node.FindChild(this.FormatNames.FrameBordersName);
                if (borders != null) {
                    Border bottom = null;
                    Border top = null;
                    Border left = null;
                    Border right = null;

                    foreach (IXmlNode side in borders.Children) {
                        switch (side.Name.LocalName.Id) {
                            case 820:
                                bottom = (Border)styleResolver.ReadBorder(side);
                                break;
                            case 127:
                                top = (Border)styleResolver.ReadBorder(side);
                                break;
                            case 429:
                                left = (Border)styleResolver.ReadBorder(side);
                                break;
                            case 669:
                                right = (Border)styleResolver.ReadBorder(side);
                                break;
                        }
                    }
                    return new SideMap<Border>(left, top, right, bottom);
                }
            }
            return ContentMargins.EmptyInsets;
        }

        /// <summary>
        /// Borders for a floating group come from the Border value of the first child with a
        /// non-null style. The SourceNode cast assumes every child checked has one.
        /// </summary>
        private IMutableSideValues<Border> GetGroupBorders(ContentElement element, ContentBlock block) {
            Style style = null;
            if (element.Children2 == null) {
                return ContentMargins.EmptyInsets;
            }

            foreach (ContentElement child in element.Children2) {
                style = ((ElementNode)child.SourceNode).style;
                if (style != null) {
                    break;
                }
            }
            if (style == null || style.Get<Padding2>(Keys.Border) == null) {
                return ContentMargins.EmptyInsets;
            }

            Border top
                = (Border)style.Get<Padding2>(Keys.Border).Top;

            Border bottom
                = (Border)style.Get<Padding2>(Keys.Border).Bottom;
            Border right
                = (Border)style.Get<Padding2>(Keys.Border).Right;
            Border left
                = (Border)style.Get<Padding2>(Keys.Border).Left;
            return new SideMap<Border>(left, bottom, right, top);
        }

        /// <summary>
        /// Like GetInnerPadding, applies only to a paragraph inside a sourceless Row group;
        /// otherwise null.
        /// </summary>
        internal IMutableSideValues<Border> GetBorderOverride(ContentElement element, ContentBlock block, Boolean withBorder) {
            if (!withBorder || element.ParentElement.Kind != ElementKind.Row || element.ParentElement.SourceNode != null) {
                return null;
            }

            if (withBorder && block.Definition.Type != ElementKind.Page && element.SourceNode != null) {
                Int32 id = ((IXmlNode)element).Name.LocalName.Id;
                if (id == 564) {
                    return GetRuleBorder(element, block);
                }
            }
            return null;
        }

        /// <summary>
        /// Padding for each side is that side's Space in the style's Margin value, 0 when the side
        /// is missing; no Margin value gives the shared empty padding.
        /// </summary>
        internal IMutableSideValues<Padding> GetPaddingFromStyle(ContentElement element, ContentBlock block) {
            Style style = ((ElementNode)element.SourceNode).CurrentStyle;
            if (style == null || style.Get<Padding2>(Keys.Margin) == null) {
                return ContentMargins.EmptyPaddings;
            }

            Padding top
                = new Padding(style.Get<Padding2>(Keys.Margin).Top == null ? 0d : style.Get<Padding2>(Keys.Margin).Top.Space, false);
            Padding bottom
                = new Padding(style.Get<Padding2>(Keys.Margin).Bottom == null ? 0d : style.Get<Padding2>(Keys.Margin).Bottom.Space, false);
            Padding right
                = new Padding(style.Get<Padding2>(Keys.Margin).Right == null ? 0d : style.Get<Padding2>(Keys.Margin).Right.Space, false);
            Padding left
                = new Padding(style.Get<Padding2>(Keys.Margin).Left == null ? 0d : style.Get<Padding2>(Keys.Margin).Left.Space, false);

            return new SideMap<Padding>(
                left,
                bottom,
                right,
                top);
        }
        /// <summary>
        /// Pads only the second slot by the Space of the Margin's Between border. A missing or
        /// zero-size Between gives the shared empty padding.
        /// </summary>
        internal IMutableSideValues<Padding> GetSingleSidePadding(ContentElement element, ContentBlock block) {
            Style style = ((ElementNode)element.SourceNode).CurrentStyle;
            if (style == null ||
                style.Get<Padding2>(Keys.Margin) == null ||
                style.Get<Padding2>(Keys.Margin).Between == null ||
                style.Get<Padding2>(Keys.Margin).Between.Size == 0d) {
                return ContentMargins.EmptyPaddings;
            }
            Padding between = new Padding(style.Get<Padding2>(Keys.Margin).Between.Space, false);

            return new SideMap<Padding>(null, between, null, Padding.Empty);
        }
        /// <summary>
        /// Borders come from the sides of the style's Margin value, with Border.Empty for missing
        /// sides; no Margin value gives the shared empty insets.
        /// </summary>
        internal IMutableSideValues<Border> GetStyleBorders(ContentElement element, ContentBlock block) {
            Style style = ((ElementNode)element.SourceNode).CurrentStyle;
            if (style == null || style.Get<Padding2>(Keys.Margin) == null) {
                return ContentMargins.EmptyInsets;
            }

            Border top = style.Get<Padding2>(Keys.Margin).Top ==
                null ? Border.Empty : (Border)style.Get<Padding2>(Keys.Margin).Top;

            Border bottom
                = style.Get<Padding2>(Keys.Margin).Bottom == null ? Border.Empty : (Border)style.Get<Padding2>(Keys.Margin).Bottom;

            Border right
                = style.Get<Padding2>(Keys.Margin).Right == null ? Border.Empty : (Border)style.Get<Padding2>(Keys.Margin).Right;

            Border left = style.Get<Padding2>(Keys.Margin).Left ==
                null ? Border.Empty : (Border)style.Get<Padding2>(Keys.Margin).Left;

            return new SideMap<Border>(left, bottom, right, top);
        }
        /// <summary>
        /// Without a usable Between border, the first paragraph of a group keeps its before border
        /// (null) and the last keeps its after border, while inner edges get Border.Empty. With
        /// one, the Between border goes in the second slot, and the fourth is cleared unless the
        /// parent block has no elements yet.
        /// </summary>
        internal IMutableSideValues<Border> GetRuleBorder(ContentElement element, ContentBlock block) {
            Style style = ((ElementNode)element.SourceNode).CurrentStyle;
            if (style == null || style.Get<Padding2>(Keys.Margin) == null ||
                style.Get<Padding2>(Keys.Margin).Between == null ||
                style.Get<Padding2>(Keys.Margin).Between.Size == 0d) {

                Int32 index
                    = ((List<ContentElement>)element.ParentElement.Children2).IndexOf(element);

                return
                    SideMap<Border>.FromStartEnd(
                        block.Span,
                        index == 0 ? null : Border.Empty,
                        index == element.ParentElement.Children2.Count - 1 ? null : Border.Empty,
                        null,
                        null);
            }

            Border between = new Border(
                style.Get<Padding2>(Keys.Margin).Between.Size,
                style.Get<Padding2>(Keys.Margin).Between.Color,
                BorderStyle.Single,
                false);

            return SideMap<Border>.FromLeftTop(
                block.Span,
                null,
                between,
                null,
                ((ElementCollection)block.Parent.Elements).Count == 0 ? null : Border.Empty);
        }

        /// <summary>
        /// Runs inside a floating sourceless row get no borders, since GetGroupBorders draws those
        /// for the group. Otherwise the run style's Border value supplies all four sides.
        /// </summary>
        internal IMutableSideValues<Border> GetCellBorders(ContentElement element, ContentBlock block) {
            if (block.Parent.Definition.Type == ElementKind.Row && element.ParentElement.SourceNode == null && element.ParentElement.Options.IsFloating) {
                return ContentMargins.EmptyInsets;
            }
            Style style = ((ElementNode)element.SourceNode).style;
            if (style == null || style.Get<Padding2>(Keys.Border) == null) {
                return ContentMargins.EmptyInsets;
            }

            Border top
                = (Border)style.Get<Padding2>(Keys.Border).Top;
            Border bottom
                = (Border)style.Get<Padding2>(Keys.Border).Bottom;
            Border right
                = (Border)style.Get<Padding2>(Keys.Border).Right;
            Border left
                = (Border)style.Get<Padding2>(Keys.Border).Left;
            return new SideMap<Border>(left, bottom, right, top);
        }

        /// <summary>
        /// Each text buffer shares the one LineBreakRules built in the constructor.
        /// </summary>
        public override TextLayout CreateTextBuffer() {
            return new LineBreakPostProcessor(lineBreakRules);
        }

        /// <summary>
        /// Applies colour modifiers in child order: 3417 sets alpha, while 2907, 3909 and 3890
        /// scale components after a round trip through HSL. Values are divided by 100000, so 50000
        /// gives 0.5. Out-of-range or NaN factors leave the colour unchanged.
        /// </summary>
        private void ApplyColorTransforms(ElementNode colorNode, ColorValue color) {
            foreach (ElementNode modifier in colorNode.Children) {
                NodeAttribute attribute;
                switch (modifier.NameId) {
                    case 3417:
                        attribute = formatNames.ModifierValue.GetEffectiveValue(modifier);
                        if (attribute != null && attribute.Type == -1) {
                            Double alpha = ((LengthAttribute)attribute).GetLength(AttributeKind.None, null, null) / 100000d;
                            if (!Double.IsNaN(alpha) && alpha >= 0d && alpha <= 1d) {
                                color.Alpha = alpha;
                            }
                        }
                        break;
                    case 2907:
                        attribute = formatNames.ModifierValue.GetEffectiveValue(modifier);
                        if (attribute != null && attribute.Type == -1) {
                            Double factor = ((LengthAttribute)attribute).GetLength(AttributeKind.None, null, null) / 100000d;
                            if (!Double.IsNaN(factor) && factor >= 0d && factor <= 1d) {
                                Pixel rgb = new Pixel();
                                Pixel hsl = new Pixel();

                                // RGB components are scaled to 0–255 and truncated: 0.5 becomes
                                // 127.
                                rgb.Component1 = (uint)(255d * color.Components[0]);
                                rgb.Component2 = (uint)(255d * color.Components[1]);
                                rgb.Component3 = (uint)(255d * color.Components[2]);

                                HslConverter.Instance.FromArgb(
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance,
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance, 1);

                                // Here the second HSL component is scaled by the factor and the
                                // third by 2 minus the factor: with 0.75, 200 becomes 150 and 100
                                // becomes 125, each capped at the format's bit limits.
                                hsl.Component2 = System.Math.Min((uint)(hsl.Component2 * factor), HslFormat.Instance.GreenBits);
                                hsl.Component3 = System.Math.Min((uint)(hsl.Component3 * (2d - factor)), HslFormat.Instance.BlueBits);

                                HslConverter.Instance.DecodeToArgb(
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance,
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance, 1);

                                color.Components[0] = rgb.Component1 / 255d;
                                color.Components[1] = rgb.Component2 / 255d;
                                color.Components[2] = rgb.Component3 / 255d;
                            }
                        }
                        break;
                    case 3909:
                        attribute = formatNames.ModifierValue.GetEffectiveValue(modifier);
                        if (attribute != null && attribute.Type == -1) {
                            Double factor = ((LengthAttribute)attribute).GetLength(AttributeKind.None, null, null) / 100000d;
                            if (!Double.IsNaN(factor) && factor >= 0d && factor <= 1d) {
                                Pixel rgb = new Pixel();
                                Pixel hsl = new Pixel();

                                rgb.Component1 = (uint)(255d * color.Components[0]);
                                rgb.Component2 = (uint)(255d * color.Components[1]);
                                rgb.Component3 = (uint)(255d * color.Components[2]);

                                HslConverter.Instance.FromArgb(
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance,
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance, 1);

                                // This modifier scales both components by the same factor.
                                hsl.Component2 = System.Math.Min((uint)(hsl.Component2 * factor), HslFormat.Instance.GreenBits);
                                hsl.Component3 = System.Math.Min((uint)(hsl.Component3 * factor), HslFormat.Instance.BlueBits);

                                HslConverter.Instance.DecodeToArgb(
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance,
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance, 1);

                                color.Components[0] = rgb.Component1 / 255d;
                                color.Components[1] = rgb.Component2 / 255d;
                                color.Components[2] = rgb.Component3 / 255d;
                            }
                        }
                        break;
                    case 3890:
                        attribute = formatNames.ModifierValue.GetEffectiveValue(modifier);
                        // This modifier applies only to sRGB colours; any non-negative factor
                        // scales the second component by 1 plus the factor, capped at the format's
                        // limit.
                        if (attribute != null && attribute.Type == -1 &&
                            color.ColorSpace.Equals(SRgbColorSpace.Instance)) {
                            Double factor = ((LengthAttribute)attribute).GetLength(AttributeKind.None, null, null) / 100000d;
                            if (!Double.IsNaN(factor) && factor >= 0d) {
                                Pixel rgb = new Pixel();
                                Pixel hsl = new Pixel();

                                rgb.Component1 = (uint)(255d * color.Components[0]);
                                rgb.Component2 = (uint)(255d * color.Components[1]);
                                rgb.Component3 = (uint)(255d * color.Components[2]);

                                HslConverter.Instance.FromArgb(
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance,
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance, 1);

                                hsl.Component2 = System.Math.Max(0u, System.Math.Min((uint)(hsl.Component2 * (1d + factor)),
                                    HslFormat.Instance.GreenBits));

                                HslConverter.Instance.DecodeToArgb(
                                    new Pixel[] { hsl }, 0,
                                    HslFormat.Instance,
                                    new Pixel[] { rgb }, 0,
                                    Format32bppArgb.Instance, 1);

                                color.Components[0] = rgb.Component1 / 255d;
                                color.Components[1] = rgb.Component2 / 255d;
                                color.Components[2] = rgb.Component3 / 255d;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a colour from a preset index (3847), a theme colour name (3895) or an RGB
        /// attribute of type -4 (3944), then applies its modifiers. An unknown name or value gives
        /// null and no modifiers run.
        /// </summary>
        public ColorValue ParseColor(ElementNode colorNode) {
            ColorValue color = null;
            NodeAttribute attribute;
            switch (colorNode.NameId) {
                case 3847:
                    attribute = formatNames.PresetColorValue.GetEffectiveValue(colorNode);
                    if (attribute != null) {
                        color = ColorAttribute.FromIndex(attribute.Type);
                    }
                    break;
                case 3895:
                    attribute = formatNames.SchemeColorValue.GetEffectiveValue(colorNode);
                    if (attribute != null) {
                        // A theme name that is not found leaves color null.
                        styleResolver.theme.ColorsByName.TryGetValue(attribute.ToString(), out color);
                    }
                    break;
                case 3944:
                    attribute = formatNames.RgbColorValue.GetEffectiveValue(colorNode);
                    if (attribute != null && attribute.Type == -4) {
                        color = ((ColorValueAttribute)attribute).Color;
                    }
                    break;
            }
            if (color != null) {
                ApplyColorTransforms(colorNode, color);
            }
            return color;
        }

        #region Nested type: LineBreakRules

        /// <summary>
        /// Per-character line-break rules. Characters that may not start a line map to false, those
        /// that may not end a line map to true, and a character in both lists ends up true because
        /// the second loop runs last.
        /// </summary>
        private class LineBreakRules {
            private readonly Cache<Boolean> breakRules;

            public LineBreakRules(WordInput settings) {
                breakRules
                    = new Cache<Boolean>(settings.CanNotStartLine.Length + settings.CanNotEndLine.Length);

                foreach (Char c in settings.CanNotStartLine) {
                    breakRules.Set(c, false);
                }
                foreach (Char c in settings.CanNotEndLine) {
                    breakRules.Set(c, true);
                }
            }

            /// <summary>
            /// Sets break flags on each element from its general category unless BreakFixed is set,
            /// then applies the character rules, and finally forces a break after the last element.
            /// </summary>
            public void ApplyLineBreakRules(GrowableList<TextBuffer.TextElement> elements) {
                for (Int32 i = 0; i < elements.Count; i++) {
                    Boolean noBreakAfter;

                    if ((elements.Items[i].Flags & TextFlags.BreakFixed) == 0) {
                        switch (elements.Items[i].Category.GeneralCategory) {
                            case 1:
                            case 2:
                            case 9:
                            case 16:
                                elements.Items[i].Flags |= TextFlags.SpaceBreak;
                                break;
                            case 30:
                            case 32:
                                elements.Items[i].Flags |= TextFlags.BreakAfter;
                                break;
                            case 7:
                                // A run of category 7 elements gets NoBreakAfter on all but the
                                // last, which gets BreakAfter. The i++ moves the outer loop past
                                // the run, so only its last element reaches the rule lookup below.
                                while ((i < elements.Count - 1) &&
                                    (elements.Items[i + 1].Category.GeneralCategory == 7)) {
                                    elements.Items[i++].Flags |= TextFlags.NoBreakAfter;
                                }
                                elements.Items[i].Flags |= TextFlags.BreakAfter;
                                break;
                            default:
                                elements.Items[i].Flags |= TextFlags.NoBreakAfter;
                                break;
                        }
                    }

                    // A true rule forbids a break after this element, except the last one; a false
                    // rule forbids a break before it by clearing the previous element's break,
                    // unless that element breaks at a space.
                    if (breakRules.TryGetValue(elements.Items[i].Character, out noBreakAfter)) {
                        if (noBreakAfter) {
                            if (i < elements.Count - 1) {
                                elements.Items[i].Flags &= ~TextFlags.BreakMask;
                                elements.Items[i].Flags |= TextFlags.NoBreakAfter;
                            }
                        } else {
                            if (i > 0 &&
                                (elements.Items[i - 1].Flags & TextFlags.SpaceBreak) == 0) {
                                elements.Items[i - 1].Flags &= ~TextFlags.BreakMask;
                                elements.Items[i - 1].Flags |= TextFlags.NoBreakAfter;
                            }
                        }
                    }
                }

                // The last element always ends with BreakAfter, whatever the rules above set.
                if (elements.Count > 0) {
                    elements.Items[elements.Count - 1].Flags &= ~TextFlags.BreakMask;
                    elements.Items[elements.Count - 1].Flags |= TextFlags.BreakAfter;
                }
            }
        }

        #endregion

        #region Nested type: LineBreakPostProcessor

        /// <summary>
        /// Text layout that runs LineBreakRules over its glyph list when Unicode rules are applied.
        /// </summary>
        private class LineBreakPostProcessor : TextLayout {
            private LineBreakRules rules;

            public LineBreakPostProcessor(LineBreakRules rules) {
                this.rules = rules;
            }

            public override void ApplyUnicodeRules() {
                rules.ApplyLineBreakRules(this.glyphs);
            }
        }

        #endregion
    }
}
