namespace Dalronia.SVG {
    using System.Collections;
    using System.Diagnostics;
    using Dalronia.Xml;

    /// <summary>
    /// Contain the descriptions of derivative elements
    /// </summary> 
    internal class SymbolElement : ContainerElement {
        #region private properties
        /// <summary> Attribute viewBox derivative of interface Fit</summary>
        private ViewBoxAttribute viewBox;

        /// <summary> object contains derivative attribute from the svgPresentationAttributes interface</summary>
        private ElementListHolder presentationAttributes;

        /// <summary> object contains interfaces: external, animation, and conditional</summary>
        private CoreAttributes coreAttributes;

        /// <summary> object contains interfaces: Fill Fill-rule of stroke presentation atribues</summary>
        private StyleContainer style;

        /// <summary> the exemplar attribute from the svgPresentationAttributes interface</summary>
        private OverflowAttribute overflow;
        #endregion

        #region initialitation
        public SymbolElement(SvgElement document) : base(document) {
        }

        public SymbolElement(SvgElement document, System.Xml.XmlReader reader) : base(document, reader) {
        }
        #endregion

        #region metodsAbstrakt
        /// <summary>
        /// Reads a "symbol": it collects the drawable children, sends gradients and patterns to the
        /// document's paint servers, and registers the symbol under its id.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            //appropriate initialisation of the object - atributues
            Document.renderer.LoadStyleOverrides(style);
            // The holders are filled before the attributes are scanned, so the id used at the end
            // comes from the core attributes.
            Document.renderer.ReadCoreAttributes(coreAttributes);
            Document.renderer.ReadMaskAttribute(presentationAttributes);

            Hashtable ids;

            //temporary variable
            string attribute, value;

            // the reading of attributes and their decoding are fulfilled
            if (reader.HasAttributes) {
                value = "";
                while (reader.MoveToNextAttribute()) {
                    attribute = reader.Name;
                    value = reader.Value;

                    switch (attribute) {
                        //reaction to the attribute from the viewBox property
                        case "viewBox": {
                                // A missing viewBox keeps the empty default from Initialize.
                                viewBox = new ViewBoxAttribute(Document, value);
                                break;
                            }

                        //reaction to the attribute from the FullPresentation property
                        case "overflow": {
                                overflow = new OverflowAttribute(Document, value);
                                break;
                            }
                    }//end switch
                }//end attributes reading
                reader.MoveToElement();
            }//end hasAttribitus

            //processing of nested elements
            if (!reader.IsEmptyElement) {
                //appropriate initialisation of the ggroup presentation attribute  object - atributues
                Document.BeginContext(reader);

                //reading of the following nodes in the element
                while (reader.Read() && ((reader.NodeType != System.Xml.XmlNodeType.EndElement) || (!reader.LocalName.Equals("symbol")))) {
                    //reaction to the forward turn
                    string name = reader.LocalName;
                    switch (name) {
                        //reaction to the forward turn svg:Style
                        case "style": {
                                childElements.Add(new StyleElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Switch
                        case "switch": {
                                childElements.Add(new SwitchElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Svg
                        case "svg": {
                                // A nested svg keeps its own id table; the ids are copied into
                                // this document so that references from outside can reach them.
                                childElements.Add(new SvgElement(reader, Document.Host, Document.Log));
                                //register the ids of the nested svg element
                                ids = (childElements[childElements.Count - 1] as SvgElement).GetIds();
                                foreach (string id in ids.Keys) {
                                    // The id is registered against the object the nested table
                                    // maps it to, not against this symbol.
                                    Document.RegisterId(id, ids[id]);
                                }
                                break;
                            }

                        //reaction to the forward turn svg:Defs
                        case "defs": {
                                childElements.Add(new DefsElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:A
                        case "a": {
                                childElements.Add(new AnchorElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Text
                        case "text": {
                                childElements.Add(new SvgText(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:G
                        case "g": {
                                childElements.Add(new GroupElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Rect
                        case "rect": {
                                childElements.Add(new RectElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Circle
                        case "circle": {
                                childElements.Add(new CircleElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Ellipse
                        case "ellipse": {
                                childElements.Add(new EllipseElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Line
                        case "line": {
                                childElements.Add(new LineElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Polyline
                        case "polyline": {
                                childElements.Add(new PolylineElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Polygon
                        case "polygon": {
                                childElements.Add(new PolygonElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Path
                        case "path": {
                                childElements.Add(new PathElement(Document, reader));
                                break;
                            }

                        //reaction to the forward turn svg:Image
                        case "image": {
                                childElements.Add(new ImageElement(Document, reader));
                                break;
                            }

                        //decorator return svg:linearGradient
                        case "linearGradient": {
                                // Gradients and patterns go to the document's paint servers and
                                // not to childElements, so they are not drawn as part of the
                                // symbol.
                                Document.AddPaintServer(new LinearGradientElement(Document, reader));
                                break;
                            }//end - linearGradient

                        //decorator return svg:RadialGradient
                        case "radialGradient": {
                                Document.AddPaintServer(new RadialGradientElement(Document, reader));
                                break;
                            }//end - radialGradient

                        //decorator return svg:pattern
                        case "pattern": {
                                Document.AddPaintServer(new PatternElement(Document, reader));
                                break;
                            }//end - pattern

                        //decorator return svg:Symbol
                        case "symbol": {
                                // Symbols may nest; the inner one registers itself under its own
                                // id while it is read.
                                childElements.Add(new SymbolElement(Document, reader));
                                break;
                            }//end - symbol

                        //decorator return svg:marker
                        case "marker": {
                                childElements.Add(new MarkerElement(Document, reader));
                                break;
                            }//end - marker

                        //decorator return svg:Use
                        case "use": {
                                childElements.Add(new UseElement(Document, reader));
                                break;
                            }//end - use
                    }//end switch
                }//end while
                Document.EndContext();
            }

            //register the symbol under its id
            Document.RegisterId(coreAttributes.Id.Value, this);
        }

        /// <summary>
        /// exemplar of Attribute viewBox
        /// </summary> 
        public ViewBoxAttribute ViewBox {
            get {
                return viewBox;
            }
        }

        /// <summary>
        /// object contains interfaces: external, animation, and conditional
        /// </summary> 
        public CoreAttributes CoreAttributes {
            get {
                return coreAttributes;
            }
        }

        /// <summary>
        /// object contains interfaces: Fill Fill-rule of stroke presentation atribues
        /// </summary> 
        public StyleContainer Style {
            get {
                return style;
            }
        }

        /// <summary>
        /// object contains derivative attribute from the svgPresentationAttributes interface
        /// </summary> 
        public ElementListHolder ExternalAttributes {
            get {
                return presentationAttributes;
            }
        }

        /// <summary>
        /// the exemplar attribute from the svgPresentationAttributes interface
        /// </summary> 
        public OverflowAttribute Overflow {
            get {
                return overflow;
            }
        }

        /// <summary>
        /// Initialization of the element - container beginning attributes value
        /// </summary>
        protected override void Initialize() {
            //identification number symbol element
            ElementTypeCode = 22;

            //object containing interfaces: external, animation, and conditional
            coreAttributes = new CoreAttributes();

            //elements
            childElements = new ArrayList();

            //object containing atribut the presentation attribute for the entire element svg
            viewBox = new ViewBoxAttribute(Document);

            //object containing atribut the presentation attribute for the entire element svg
            presentationAttributes = new ElementListHolder();

            //exemplar of Style presentation attribute
            style = new StyleContainer();

            //Attribute overflow - default hidden
            overflow = new OverflowAttribute(Document, "hidden");
        }
        #endregion
    }
}
