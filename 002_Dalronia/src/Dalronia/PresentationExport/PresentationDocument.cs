/*
 * Builds a page set from a PowerPoint presentation part. The constructor loads the theme, default
 * text styles, table styles, slide size, master slide and every slide in a fixed order, and
 * Process then lays out and renders the pages. Each slide is wrapped in a PageItem and added to
 * Blocks. Its shape tree is then walked so that stroked shapes and paint elements go to the shared
 * PageFormatter together with the master-slide processor. Styles, the theme, slide bounds and
 * preset shape definitions are held here and read back through the document reference. Shape ids
 * come from one counter shared by all slides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using Dalronia.Collections;
using Dalronia.Charting;
using Dalronia.IO;
using Dalronia.Numbering;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Colors;
using Dalronia.PageLayout.Formatting;
using Dalronia.Packaging;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;
using System.Reflection;

namespace Dalronia.PresentationExport{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
    using PublisherContext = Dalronia.Publisher.DocumentPublisher;
    using DocumentFormat = Dalronia.Components.ComponentGroup;
    using Resource = Dalronia.IO.DataSource;
    internal partial class PresentationDocument : PageSet {
        private PublisherContext publisher;
        private ThemeProcessor rootSlide;
        private IRenderContext renderContext;

        private DocumentFormat docFormat;
        private PackagePart mainPart;
        private PackagePart propertiesPart;
        /// <summary>
        /// Stays null until LoadTheme finds a theme relationship. ReadTableStyle reads fonts from
        /// it, so the theme must be loaded before the table styles.
        /// </summary>
        internal Dalronia.Numbering.ThemeColors theme;
        internal Log logger;
        /// <summary>
        /// slides and slidePages grow together, each gaining one entry per slide in document order.
        /// </summary>
        List<Document2> slides = new List<Document2>();
        List<PageItem> slidePages = new List<PageItem>();
        private PageFormatter formatter;
        Dictionary<int, Dalronia.Numbering.Style> numberedStyles = new Dictionary<int, Dalronia.Numbering.Style>();
        Dictionary<string, Dalronia.Numbering.Style> namedStyles = new Dictionary<string, Dalronia.Numbering.Style>();
        /// <summary>
        /// Replaced by ReadSlideSize in the constructor. A presentation without a size element ends
        /// up with an all-zero box rather than this default.
        /// </summary>
        BoundingBox slideBounds = new BoundingBox(0.0, 0.0, 640.0, 480.0);
        private Dictionary<string, XmlElement> presetShapes = new Dictionary<string, XmlElement>();
        /// <summary>
        /// The call order matters. Table styles read the theme. The formatter must exist before the
        /// default text styles and table styles read through it. The slide size must be known
        /// before the formatter is initialised with it. The master slide must be loaded before the
        /// slides, because shape rendering passes rootSlide to the formatter.
        /// </summary>
        public PresentationDocument(Resource source, PackagePart mainPart, PackagePart propertiesPart, IRenderContext renderContext, PublisherContext publisher, DocumentFormat docFormat, Log logger)
            : base(source) {
            this.mainPart = mainPart;
            this.docFormat = docFormat;
            this.propertiesPart = propertiesPart;
            this.publisher = publisher;
            this.renderContext = renderContext;

            this.logger = logger;
            LoadTheme();
            formatter = new PageFormatter(source, publisher, renderContext, null, docFormat, this);
            LoadDefaultTextStyles();
            LoadTableStyles();
            ReadSlideSize();
            formatter.InitializeDocument(slideBounds);
            LoadSlideMaster();
            LoadSlides();//Slides

        }

        private void LoadDefaultTextStyles() {
            // The default text styles come from one child of the presentation root and replace the
            // empty map created when the field was initialised.
            XmlElement stylesNode = ((XmlElement)mainPart.XmlContent).GetChild(536872352);
            numberedStyles = Formatter.Tables.LoadStyleMap(stylesNode);
        }
        private void LoadTableStyles() {
            // Looked up by a fixed path in the package. When that part is absent, no named table
            // styles are loaded.
            PackagePart tableStylesPart = mainPart.Package[@"/ppt/tableStyles.xml"];
            if (tableStylesPart != null) {
                Xml.IXmlNode root = tableStylesPart.XmlContent;
                foreach (Xml.IXmlNode child in root.Children) {
                    ReadTableStyle((XmlElement)child);
                }
            }
        }
        /// <summary>
        /// Each child of the style element becomes its own Style, filled from nested elements with
        /// borders, an outline colour, a typeface and a back colour. It is then added to the table
        /// style's Layers under a fixed layer number chosen by the child's element id. Children
        /// with an id not listed in the switch are read but not added. The finished style is stored
        /// under its id, so a later style with the same id replaces an earlier one.
        /// </summary>
        private void ReadTableStyle(XmlElement styleNode) {
            var tableStyle = new Dalronia.Numbering.Style(styleNode);
            var styleId = (styleNode.Attributes[5208] as StringAttribute).Value;
            foreach (XmlElement child in styleNode.Children) {
                var key = new Dalronia.Numbering.Style(child);
                foreach (XmlElement item in child.Children) {
                    if (item.Name.LocalName.Id == 5443) {
                        foreach (XmlElement item2 in item.Children) {
                            if (item2.Name.LocalName.Id == 5437) {
                                ReadBorders(item2, key);
                            }
                            if (item2.Name.LocalName.Id == 2029) {
                                var colorNode = item2.GetChild(620761939);
                                if (colorNode != null) {
                                    key.Set<ColorValue>(Keys.OutlineColor, formatter.Tables.ReadColor(colorNode));
                                }
                            }
                        }
                    }
                    if (item.Name.LocalName.Id == 5444) {
                        var node = item.GetChild(620759188);
                        if (node != null) {
                            // The typeface is taken from the theme's minor or major font,
                            // depending on the attribute text. Any other value sets nothing. This
                            // step needs theme to be non-null.
                            switch (((node.Attributes[2627]) as AttributeValue).ToString()) {
                                case "minor":
                                    key.Set<string>(Keys.Hyperlink, theme.MinorFont.Typeface);
                                    break;
                                case "major":
                                    key.Set<string>(Keys.Hyperlink, theme.MajorFont.Typeface);
                                    break;
                            }
                        }
                        // The back colour is read from the same item whether or not a font node
                        // was found.
                        key.Set<ColorValue>(Keys.BackColor, formatter.Tables.ReadColor(item));
                    }
                }

                switch (child.Name.LocalName.Id) {
                    case 5993:
                        tableStyle.Layers.Add(13, key);
                        break;
                    case 388:
                        tableStyle.Layers.Add(7, key);
                        break;
                    case 390:
                        tableStyle.Layers.Add(8, key);
                        break;
                    case 389:
                        tableStyle.Layers.Add(5, key);
                        break;
                    case 391:
                        tableStyle.Layers.Add(6, key);
                        break;
                    case 2077:
                        tableStyle.Layers.Add(3, key);
                        break;
                    case 2918:
                        tableStyle.Layers.Add(4, key);
                        break;
                    case 2091:
                        tableStyle.Layers.Add(1, key);
                        break;
                    case 2930:
                        tableStyle.Layers.Add(2, key);
                        break;
                    case 3556:
                        tableStyle.Layers.Add(9, key);
                        break;
                    case 3705:
                        tableStyle.Layers.Add(10, key);
                        break;
                    case 4641:
                        tableStyle.Layers.Add(11, key);
                        break;
                    case 5277:
                        tableStyle.Layers.Add(12, key);
                        break;
                }
            }
            this.namedStyles[styleId] = tableStyle;
        }

        /// <summary>
        /// Each recognised child of the borders element is mapped to an Alignment2 value.
        /// Unrecognised children stay None and are skipped. A BorderLine is stored on the style
        /// only when its line properties contain a colour element, so a border that has a width but
        /// no colour is dropped.
        /// </summary>
        private void ReadBorders(XmlElement bordersNode, Dalronia.Numbering.Style style) {
            Alignment2 p;
            BorderLine _trBorder;
            foreach (XmlElement item in bordersNode.Children) {
                p = Alignment2.None;//default
                switch (item.Name.LocalName.Id) {
                    case 618:
                        p = Alignment2.Bottom;
                        break;
                    case 2990:
                        p = Alignment2.Left;
                        break;
                    case 4455:
                        p = Alignment2.Right;
                        break;
                    case 5613:
                        p = Alignment2.Top;
                        break;
                    case 2750:
                        p = Alignment2.Horizontal;
                        break;
                    case 2751:
                        p = Alignment2.Vertical;
                        break;
                }
                if (p != Alignment2.None) {
                    _trBorder = new BorderLine();
                    var lineProps = item.GetChild(620760123);
                    if (lineProps.Attributes[5970] != null) {
                        // The EMU width is multiplied by 8 and divided by 12700, the number of EMU
                        // per point, which gives eighths of a point. For example, 19050 EMU (1.5
                        // pt) gives 12.
                        _trBorder.Width = ((lineProps.Attributes[5970] as NumberAttribute).Number * 8d) / 12700d;
                    }
                    var colorNode = lineProps.GetChild(620761939);
                    if (colorNode != null) {
                        _trBorder.Color = formatter.Tables.ReadColor(colorNode);
                        switch (p) {
                            case Alignment2.Bottom:
                                style.Set(Keys.BorderLeft, _trBorder);
                                break;
                            case Alignment2.Left:
                                style.Set(Keys.BorderBottom, _trBorder);
                                break;
                            case Alignment2.Right:
                                style.Set(Keys.BorderRight, _trBorder);
                                break;
                            case Alignment2.Top:
                                style.Set(Keys.BorderTop, _trBorder);
                                break;
                            case Alignment2.Horizontal:
                                style.Set(Keys.BorderEnd, _trBorder);
                                break;
                            case Alignment2.Vertical:
                                style.Set(Keys.BorderStart, _trBorder);
                                break;
                        }
                    }
                }
            }
        }
        
        public PageFormatter Formatter {
            get {
                return formatter;
            }
        }
        public Dictionary<int, Dalronia.Numbering.Style> NumberedStyles {
            get {
                return numberedStyles;
            }
            set {
                numberedStyles = value;
            }
        }
        /// <summary>
        /// Every theme relationship is read in turn, so when there is more than one the last wins.
        /// When there is none, theme stays null.
        /// </summary>
        private void LoadTheme() {
            foreach (var node in mainPart.Relationships) {
                if (node.Value.Type == RelationshipType.Theme) {
                    var reader = new Dalronia.Numbering.ThemeReader();
                    theme = reader.ReadThemeColors(node.Value.GetTargetPart().XmlContent as XmlElement);
                }
            }
        }

        /// <summary>
        /// Resolves the master's relationship id to its part and builds the ThemeProcessor that
        /// later shape rendering uses. Named colours are applied to the formatter right afterwards.
        /// Without a master list, rootSlide stays null.
        /// </summary>
        private void LoadSlideMaster()
        {
            var masterList = ((XmlElement)mainPart.XmlContent).GetChild(536875826);
            if (masterList == null) return;
            var relationId = masterList.GetChild(536875825).Attributes[285215287].ToString();
            rootSlide = new ThemeProcessor(mainPart.Relationships[relationId].GetTargetPart(), this);
            formatter.ApplyNamedColors(rootSlide);
        }
        /// <summary>
        /// For each slide entry, the page is registered in slidePages and Blocks before the slide's
        /// shapes are built. The formatter is advanced afterwards, so each slide's content is built
        /// before the next root page is appended.
        /// </summary>
        private void LoadSlides() //Slides
        {
            var slideList = ((XmlElement)mainPart.XmlContent).GetChild(536875819);
            if (slideList == null) return;
            foreach (XmlElement slideNode in slideList.Children) {
                var relationId = slideNode.Attributes[285215287].ToString();
                var slide = new Document2(mainPart.Relationships[relationId].GetTargetPart(), this);
                var page = new PageItem(this, slideBounds, slide);
                slidePages.Add(page);
                this.Blocks.Add(page);
                slides.Add(slide);
                ProcessSlide(slide);
                AdvanceFormatter();
            }
        }
        /// <summary>
        /// Incremented for every stroked shape and paint element, whether rendered or not, and
        /// never reset. Ids are therefore unique across slides: the first shape gets "0", the next
        /// "1".
        /// </summary>
        private int shapeCounter;
        private void ProcessGroup(ContentGroup group) {
            // The formatter's document is switched to the group's source content before the
            // group's children are built. Each nested group switches it again on entry.
            formatter.document = group.document.ResourceContainer.XmlContent.Content;
            foreach (ShapeElement item in group.Children) {
                if (item is ContentGroup) {
                    ProcessGroup((ContentGroup)item);
                }
                if (item is StrokedShape) {
                    ProcessStrokedShape((StrokedShape)item);
                }
                if (item is PaintElement) {
                    ProcessPaintElement((PaintElement)item);
                }
            }
        }
        private void ProcessStrokedShape(StrokedShape shape) {
            shape.Id = (shapeCounter++).ToString();

            // A stroked shape without a style element gets an id but produces no content.
            if (shape.styleNode != null) {
                RenderShape(shape);
            }

            
        }
        private void ProcessPaintElement(PaintElement shape) {
            shape.Id = (shapeCounter++).ToString();

            // A paint element is rendered only when its non-visual properties hold the element
            // read into hyperlinkNode.
            if (shape.hyperlinkNode != null) {
                RenderElement(shape);
            }
        }


        /// <summary>
        /// Divides the size element's two attributes by EmuPerPoint and anchors the box at the
        /// origin. Without a size element the box becomes all zero.
        /// </summary>
        private void ReadSlideSize() {
            XmlElement sizeNode = ((XmlElement)mainPart.XmlContent).GetChild(536875830);
            if (sizeNode != null) {
                double height = ((NumberAttribute)(object)(sizeNode.Attributes[1284])).Number / EmuPerPoint;//Y
                double width = ((NumberAttribute)(object)(sizeNode.Attributes[1278])).Number / EmuPerPoint;
                slideBounds = new BoundingBox(0, 0, width, height);
            } else {
                slideBounds = new BoundingBox(0, 0, 0, 0);
            }
        }
        private void IndexPageContainers(int index) {
            formatter.IndexPageContainers(index);
        }
        private void LayoutPages() {
            formatter.LayoutPages();
        }
        internal void RenderShape(StrokedShape shape) {
            formatter.BuildFromSource(shape, rootSlide);
        }

        internal void RenderElement(ShapeElement shape) {
            formatter.AddContentFromSource(shape, rootSlide);
        }
        internal void EmitLabel(BoundingBox bounds, int index, string id) {
            formatter.ProcessNamedContainer(bounds, index, id);
        }
        internal void ProcessSlide(Document2 slide) {
            ProcessGroup(slide.ChildProcessor);
        }

        public BoundingBox SlideBounds {
            get {
                return slideBounds;
            }
            set {
                slideBounds = value;
            }
        }
        public ThemeProcessor RootSlide {
            get {
                return rootSlide;
            }
            set {
                rootSlide = value;
            }
        }
        public Dictionary<string, XmlElement> PresetShapes {
            get {
                return presetShapes;
            }
        }

        /// <summary>
        /// Runs after the constructor has built every slide. Preset shape definitions are parsed
        /// from an embedded resource and indexed by one attribute's text. Dictionary.Add throws on
        /// a repeated key, so calling Process twice on the same document fails. The pages are then
        /// laid out once. Each block is opened on the render context, indexed and processed only
        /// when the context has a source, and closed in every case.
        /// </summary>
        public void Process() {
            var p = new Dalronia.Xml.XmlTreeParser(docFormat.ElementDefinitions, publisher.NodeCache, new ChainedDictionary<Tag, Tag>(), publisher.DocumentReader.Names, publisher.DocumentReader.Entries);
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("presetShapeDefinitions.xml");
            var definitions = p.Parse(Dalronia.IO.DataSource.Create(stream, "presetShapeDefinitions.xml", null, null, null, false, new Dalronia.IO.FileProvider(true)), new Log());

            //Move PresetShapeDefinition into Memory
            foreach (Xml.IXmlNode definition in definitions.Element.Children) {
                presetShapes.Add((definition.Attributes[5695]).ToString(), definition as XmlElement);
            }


            LayoutPages();
            // The loop casts each block to PageItem, and LoadSlides added one per slide, in slide
            // order.
            foreach (PageItem page in Blocks) {
                var index = renderContext.Open(slideBounds, page);
                if (renderContext.Source != null) {
                    IndexPageContainers(index);
                    page.Process(renderContext, index);
                }
                renderContext.Close(index);
            }
        }

        public List<Document2> Slides {
            get {
                return slides;
            }
        }

        public Dictionary<string, Dalronia.Numbering.Style> NamedStyles {
            get {
                return namedStyles;
            }
        }
        public List<PageItem> SlidePages {
            get {
                return slidePages;
            }
        }
        /// <summary>
        /// Called once after each slide in LoadSlides.
        /// </summary>
        internal void AdvanceFormatter() {
            formatter.AppendRootPage();
        }
    }
}
