/*
 * Reads an SVG pattern element from an XmlReader into a container node: its position and size,
 * unit and transform attributes, an optional viewBox, and the child elements that make up the
 * tile. Initialize sets each field to a starting value and all eight IsDefault flags to true;
 * ReadAttributes then overwrites the fields it finds in the markup and clears the matching flags,
 * so callers can tell an explicit value from a default. After the attributes, a non-empty
 * xlink:href is looked up by id and its result added to the children, then the element's own
 * content is parsed child by child, and finally the pattern registers itself under its id.
 */
namespace Dalronia.SVG {
    using Dalronia.Xml;
    internal class PatternElement : ContainerElement {
        private CoreAttributes coreAttributes;
        private StyleContainer style;
        private ConditionalAttributes conditional;
        /// <summary>
        /// Each IsDefault flag pairs with the attribute field below it and stays true until
        /// ReadAttributes sees that attribute, so an explicit value equal to the default can still
        /// be told apart from an absent one.
        /// </summary>
        private bool xIsDefault;
        private bool yIsDefault;
        private bool widthIsDefault;
        private bool heightIsDefault;
        private CoordinateAttribute x;
        private CoordinateAttribute y;
        private SizeAttribute width;
        private SizeAttribute height;
        private bool patternUnitsIsDefault;
        private UnitsAttribute patternUnits;
        private bool patternContentUnitsIsDefault;
        private UnitsAttribute patternContentUnits;
        private bool patternTransformIsDefault;
        private GradientTransform patternTransform;
        /// <summary>
        /// Stays null unless a viewBox attribute is read; once set it holds corner coordinates, not
        /// a width and height.
        /// </summary>
        private Dalronia.Core.Rectangle2 viewBox;
        private Dalronia.Xml.XlinkAttribute xlink;
        /// <summary>
        /// Cleared as soon as the reader is not on an empty element, even when none of the content
        /// turns out to be a recognised child.
        /// </summary>
        private bool childrenIsDefault;
        private ElementListHolder containerAttributes;
        public PatternElement(SvgElement document) : 
                base(document) {
        }
        public PatternElement(SvgElement document, System.Xml.XmlReader reader) : 
                base(document, reader) {
        }
        /// <summary>
        /// Works in two phases, attributes first while the reader is on the element, then the
        /// content up to the closing pattern tag; the attribute phase, including the renderer hooks
        /// and the xlink lookup, is skipped entirely when the element has no attributes.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            if (reader.HasAttributes) {
                // The renderer hooks run before the attribute loop and receive this element's
                // holders rather than the reader.
                Document.renderer.LoadStyleOverrides(style);
                Document.renderer.ReadCoreAttributes(coreAttributes);
                Document.renderer.ReadConditionalAttributes(conditional);
                Document.renderer.ReadMaskAttribute(containerAttributes);
                string value = "";
                while (reader.MoveToNextAttribute()) {
                    string name = reader.Name;
                    value = reader.Value;
                    // Matching is on reader.Name, the qualified name, so a prefixed attribute
                    // falls through to default; unknown names are skipped without any error or
                    // warning.
                    switch (name) {
                        case "x":
                            x = new CoordinateAttribute(Document, value);
                            xIsDefault = false;
                            continue;
                        case "y":
                            y = new CoordinateAttribute(Document, value);
                            yIsDefault = false;
                            continue;
                        case "width":
                            width = new SizeAttribute(Document, value);
                            widthIsDefault = false;
                            continue;
                        case "height":
                            height = new SizeAttribute(Document, value);
                            heightIsDefault = false;
                            continue;
                        case "patternUnits":
                            patternUnits = new UnitsAttribute(Document, value);
                            patternUnitsIsDefault = false;
                            continue;
                        case "patternContentUnits":
                            patternContentUnits = new UnitsAttribute(Document, value);
                            patternContentUnitsIsDefault = false;
                            continue;
                        case "patternTransform":
                            patternTransform = new GradientTransform(Document, value);
                            patternTransformIsDefault = false;
                            continue;
                        // The viewBox is four numbers separated by single spaces or commas. Commas
                        // become spaces and '.' the current culture's decimal separator before
                        // parsing.
                        case "viewBox":
                            double[] values = new double[4];
                            string text = value;
                            System.Globalization.NumberFormatInfo format = System.Globalization.NumberFormatInfo.CurrentInfo;
                            // Commas must become spaces before '.' is swapped for the culture's
                            // separator: in a culture whose decimal separator is a comma, doing it
                            // the other way round would split every decimal number into two.
                            text = text.Replace(","," ");
                            text = text.Replace(".",format.NumberDecimalSeparator);
                            CoordinateAttribute number;
                            // Each of the first three numbers is cut off at the next space and the
                            // text after that space kept; with fewer than four numbers IndexOf
                            // returns -1 and Substring throws ArgumentOutOfRangeException.
                            for (int index = 0; index < 3; index++) {
                                number = new CoordinateAttribute(Document, text.Substring(0, text.IndexOf(' ')));
                                values[index] = number.ToPoints();
                                text = text.Remove(0, text.IndexOf(' ')+1);
                            }
                            number = new CoordinateAttribute(Document, text);
                            values[3] = number.ToPoints();
                            // The third and fourth numbers are a width and height, turned into a
                            // right and bottom edge: "10 20 100 50" gives Rectangle2(10, 20, 110,
                            // 70).
                            viewBox = new Dalronia.Core.Rectangle2(values[0],values[1], values[0]+values[2], values[1]+values[3]);
                            continue;
                        default:
                            continue;
                    }
                }
                // The xlink attributes are read once the loop has finished; whatever FindById
                // returns for a non-empty href is added to the children ahead of any of the
                // element's own content.
                xlink.ReadAttributes(reader);
                if (xlink.Href.Value != null && xlink.Href.Value.Length != 0) {
                    childElements.Add(Document.FindById(xlink.Href.Value));
                }
                // Returns the reader from the attribute nodes to the element, so IsEmptyElement
                // below reports on the pattern element itself.
                reader.MoveToElement();
            }
            if (!reader.IsEmptyElement) {
                childrenIsDefault = false;
                // BeginContext and EndContext bracket the child loop; the loop ends at the first
                // EndElement whose local name is pattern, or when Read reports no more nodes.
                Document.BeginContext(reader);
                while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("pattern"))) {
                    // Dispatch is on LocalName, so any prefix is ignored; nodes with no matching
                    // case, such as text, comments and unknown elements, are passed over by the
                    // next Read. Each child constructor is handed the same reader.
                    switch (reader.LocalName) {
                        case "desc":
                            childElements.Add(new DescElement(Document, reader));
                            break;
                        case "title":
                            childElements.Add(new SvgTitle(Document, reader));
                            break;
                        case "metadata":
                            childElements.Add(new MetadataElement(Document, reader));
                            break;
                        case "switch":
                            childElements.Add(new SwitchElement(Document, reader));
                            break;
                        case "image":
                            childElements.Add(new ImageElement(Document, reader));
                            break;
                        case "svg":
                            // A nested svg is built as its own SvgElement from the reader, sharing
                            // this document's host and log rather than taking this Document as its
                            // owner.
                            childElements.Add(new SvgElement(reader, Document.Host, Document.Log));
                            break;
                        case "defs":
                            childElements.Add(new DefsElement(Document, reader));
                            break;
                        case "symbol":
                            childElements.Add(new SymbolElement(Document, reader));
                            break;
                        case "use":
                            childElements.Add(new UseElement(Document, reader));
                            break;
                        case "g":
                            childElements.Add(new GroupElement(Document, reader));
                            break;
                        case "text":
                            childElements.Add(new SvgText(Document, reader));
                            break;
                        case "rect":
                            childElements.Add(new RectElement(Document, reader));
                            break;
                        case "circle":
                            childElements.Add(new CircleElement(Document, reader));
                            break;
                        case "ellipse":
                            childElements.Add(new EllipseElement(Document, reader));
                            break;
                        case "line":
                            childElements.Add(new LineElement(Document, reader));
                            break;
                        case "polyline":
                            childElements.Add(new PolylineElement(Document, reader));
                            break;
                        case "polygon":
                            childElements.Add(new PolygonElement(Document, reader));
                            break;
                        case "path":
                            childElements.Add(new PathElement(Document, reader));
                            break;
                        case "marker":
                            childElements.Add(new MarkerElement(Document, reader));
                            break;
                        case "color-profile":
                            childElements.Add(new ColorProfileElement(Document, reader));
                            break;
                        case "linearGradient":
                            childElements.Add(new LinearGradientElement(Document, reader));
                            break;
                        case "radialGradient":
                            childElements.Add(new RadialGradientElement(Document, reader));
                            break;
                        case "pattern":
                            childElements.Add(new PatternElement(Document, reader));
                            break;
                        case "a":
                            childElements.Add(new AnchorElement(Document, reader));
                            break;
                    }
                }
                Document.EndContext();
            }
            // Registration uses the id held in coreAttributes; it runs after all children have
            // been read, and also when the element had no attributes.
            Document.RegisterId(CoreAttributes.Id.Value,this);
        }
        public bool XIsDefault {
            get {
                return xIsDefault;
            }
        }
        public bool YIsDefault {
            get {
                return yIsDefault;
            }
        }
        public bool WidthIsDefault {
            get {
                return widthIsDefault;
            }
        }
        public bool HeightIsDefault {
            get {
                return heightIsDefault;
            }
        }
        public CoordinateAttribute X {
            get {
                return x;
            }
        }
        public CoordinateAttribute Y {
            get {
                return y;
            }
        }
        public SizeAttribute Width {
            get {
                return width;
            }
        }
        public SizeAttribute Height {
            get {
                return height;
            }
        }
        public bool PatternUnitsIsDefault {
            get {
                return patternUnitsIsDefault;
            }
        }
        public UnitsAttribute PatternUnits {
            get {
                return patternUnits;
            }
        }
        public bool PatternContentUnitsIsDefault {
            get {
                return patternContentUnitsIsDefault;
            }
        }
        public UnitsAttribute PatternContentUnits {
            get {
                return patternContentUnits;
            }
        }
        public bool PatternTransformIsDefault {
            get {
                return patternTransformIsDefault;
            }
        }
        public GradientTransform PatternTransform {
            get {
                return patternTransform;
            }
        }
        public Dalronia.Core.Rectangle2 ViewBox {
            get {
                return viewBox;
            }
        }
        public Dalronia.Xml.XlinkAttribute XLinkAttributes {
            get {
                return xlink;
            }
        }
        public bool ChildrenIsDefault {
            get {
                return childrenIsDefault;
            }
        }
        public CoreAttributes CoreAttributes {
            get {
                return coreAttributes;
            }
        }
        public ElementListHolder ContainerAttributes {
            get {
                return containerAttributes;
            }
        }
        /// <summary>
        /// Sets the state ReadAttributes starts from: x, y, width and height at "0", patternUnits
        /// "objectBoundingBox", patternContentUnits "userSpaceOnUse", a GradientTransform built
        /// without text and no viewBox. childElements is created here, so AddItems and the child
        /// loop depend on this having run first.
        /// </summary>
        protected override void Initialize() {
            childElements = new System.Collections.ArrayList();
            coreAttributes = new CoreAttributes();
            style = new StyleContainer();
            conditional = new ConditionalAttributes();
            xlink = new Dalronia.Xml.XlinkAttribute(Document);
            containerAttributes = new ElementListHolder();
            x = new CoordinateAttribute(Document,"0");
            y = new CoordinateAttribute(Document,"0");
            width = new SizeAttribute(Document,"0");
            height = new SizeAttribute(Document,"0");
            patternUnits = new UnitsAttribute(Document,"objectBoundingBox");
            patternContentUnits = new UnitsAttribute(Document,"userSpaceOnUse");
            patternTransform = new GradientTransform(Document);
            viewBox = null;
            xIsDefault = true;
            yIsDefault = true;
            widthIsDefault = true;
            heightIsDefault = true;
            patternContentUnitsIsDefault = true;
            patternTransformIsDefault = true;
            patternUnitsIsDefault = true;
            childrenIsDefault = true;
        }
        /// <summary>
        /// Appends each remaining item of the enumerator to the children in order, without checking
        /// its type; a null enumerator leaves the children unchanged. The enumerator is used from
        /// its current position and is not reset.
        /// </summary>
        public void AddItems(System.Collections.IEnumerator items) {
            if (items == null) {
                return;
            }
            while (items.MoveNext()) {
                childElements.Add(items.Current);
            }
        }
    }
}
