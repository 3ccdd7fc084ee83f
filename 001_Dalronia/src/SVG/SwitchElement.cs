namespace Dalronia.SVG {
    using System.Collections;
    using System.Diagnostics;
    using Dalronia.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Contain the descriptions of derivative elements
    /// </summary> 
    internal class SwitchElement : ContainerElement {
        #region private properties
        /// <summary> object contains interfaces: external, animation, and conditional</summary>
        private CoreAttributes coreAttributes;

        /// <summary> object contains interfaces: Fill Fill-rule of stroke presentation atribues</summary>
        private StyleContainer style;

        /// <summary> object contains Interface: svgLanguageSpace</summary>
        private ConditionalAttributes conditional;

        /// <summary> Attribute Transform derivative of interface Xform</summary>
        private GradientTransform transform;

        /// <summary> object contains derivative attribute from the svgPresentationAttributes interface</summary>
        private ElementListHolder presentationAttributes;

        #endregion

        #region initialitation
        public SwitchElement(SvgElement document) : base(document) {
        }

        public SwitchElement(SvgElement document, System.Xml.XmlReader reader) : base(document, reader) {
        }
        #endregion

        #region property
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
        /// object contains the conditional processing attributes
        /// </summary> 
        public ConditionalAttributes ConditionalProcessing {
            get {
                return conditional;
            }
        }

        /// <summary>
        /// Attribute Transform derivative of interface Xform
        /// </summary> 
        public GradientTransform Transform {
            get {
                return transform;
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
        #endregion

        #region metodsAbstrakt
        /// <summary>
        /// Reads a "switch": it parses every supported child, then keeps only the first child whose
        /// conditions pass, and falls back to the first child when none pass.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            //incoming validation attribute
            if (!reader.LocalName.Equals("switch")) {
                //the svg:Switch element is called incorrectly
                Document.AddError("svg:switch is called incorrectly");
            }

            //appropriate initialisation of the object - atributues
            Document.renderer.ReadCoreAttributes(coreAttributes);
            // The holders are filled even when the element has no attributes, which differs from
            // the other elements in these files.
            Document.renderer.ReadConditionalAttributes(conditional);
            Document.renderer.LoadStyleOverrides(style);
            Document.renderer.ReadMaskAttribute(presentationAttributes);
            string attribute;
            string value;
            ArrayList conditions;
            SvgElement svgElement;
            SvgText text;
            GroupElement group;
            RectElement rect;
            CircleElement circle;
            EllipseElement ellipse;
            LineElement line;
            PolylineElement polyline;
            PolygonElement polygon;
            PathElement path;
            int selected;
            bool found;
            string[] languages;
            object chosen;

            // the reading of attributes and their decoding are fulfilled
            if (reader.HasAttributes) {
                value = "";
                while (reader.MoveToNextAttribute()) {
                    attribute = reader.Name;
                    value = reader.Value;
                    switch (attribute) {
                        //reaction to the attribute from the .Transform property
                        case "transform": {
                                transform = new GradientTransform(Document, value);
                                break;
                            }
                    }//end switch
                }//end attributes reading
                reader.MoveToElement();
            }//end hasAttribitus

            // The conditions list grows in step with childElements, so an index into one matches
            // the same index in the other.
            conditions = new ArrayList();

            //processing of nested elements
            if (!reader.IsEmptyElement) {
                //appropriate initialisation of the ggroup presentation attribute  object - atributues
                Document.BeginContext(reader);

                //reading of the following nodes in the element
                while (reader.Read() && ((reader.NodeType != System.Xml.XmlNodeType.EndElement) || (!reader.LocalName.Equals("switch")))) {
                    //reaction to the forward turn
                    switch (reader.LocalName) {
                        //reaction to the forward turn svg:Svg
                        case "svg": {
                                // A nested svg is built as its own document, with the host and log
                                // passed on.
                                svgElement = new SvgElement(reader, Document.Host, Document.Log);
                                conditions.Add((svgElement).Conditional);
                                childElements.Add(svgElement);
                                break;
                            }

                        //reaction to the forward turn svg:Text
                        case "text": {
                                text = new SvgText(Document, reader);
                                conditions.Add(text.Conditional);
                                childElements.Add(text);
                                break;
                            }

                        //reaction to the forward turn svg:G
                        case "g": {
                                group = new GroupElement(Document, reader);
                                conditions.Add(group.Conditional);
                                childElements.Add(group);
                                break;
                            }

                        //reaction to the forward turn svg:Rect
                        case "rect": {
                                rect = new RectElement(Document, reader);
                                conditions.Add(rect.Conditional);
                                childElements.Add(rect);
                                break;
                            }

                        //reaction to the forward turn svg:Circle
                        case "circle": {
                                circle = new CircleElement(Document, reader);
                                conditions.Add(circle.Conditional);
                                childElements.Add(circle);
                                break;
                            }

                        //reaction to the forward turn svg:Ellipse
                        case "ellipse": {
                                ellipse = new EllipseElement(Document, reader);
                                conditions.Add(ellipse.Conditional);
                                childElements.Add(ellipse);
                                break;
                            }

                        //reaction to the forward turn svg:Line
                        case "line": {
                                line = new LineElement(Document, reader);
                                conditions.Add(line.Conditional);
                                childElements.Add(line);
                                break;
                            }

                        //reaction to the forward turn svg:Polyline
                        case "polyline": {
                                polyline = new PolylineElement(Document, reader);
                                conditions.Add(polyline.Conditional);
                                childElements.Add(polyline);
                                break;
                            }

                        //reaction to the forward turn svg:Polygon
                        case "polygon": {
                                polygon = new PolygonElement(Document, reader);
                                conditions.Add(polygon.Conditional);
                                childElements.Add(polygon);
                                break;
                            }

                        //reaction to the forward turn svg:Path
                        case "path": {
                                path = new PathElement(Document, reader);
                                conditions.Add(path.Conditional);
                                childElements.Add(path);
                                break;
                            }
                    }//end switch
                }//end while
                // EndContext is called only when BeginContext was called, inside the same
                // non-empty branch.
                Document.EndContext();
            }

            if (childElements != null && childElements.Count > 0) {
                selected = 0;
                found = false;
                foreach (ConditionalAttributes condition in conditions) {
                    // A child qualifies only when both requiredExtensions and requiredFeatures
                    // hold the value "true".
                    if (condition.RequiredExtensions.Value == "true" && condition.requiredFeatures.Value == "true") {
                        // A systemLanguage of "true" matches any language; otherwise it is read as
                        // a comma list and compared with the two-letter language of the current
                        // culture.
                        if (condition.SystemLanguage.Value == "true") {
                            found = true;
                        } else {
                            languages = condition.SystemLanguage.Value.Split(',');
                            foreach (string language in languages) {
                                // Example: for systemLanguage="fr, en" with an English culture,
                                // "en" matches after it is trimmed. The match is case sensitive.
                                if (language.Trim() == System.Windows.Forms.Application.CurrentCulture.TwoLetterISOLanguageName) {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found) {
                            break;
                        }
                    }
                    // The index counts every condition tested, so after the loop it names the
                    // first match or equals the count when nothing matched.
                    selected++;
                }

                // When nothing matched, the index has run past the end and is reset to 0, so the
                // first child is kept.
                if (conditions.Count - 1 < selected) {
                    selected = 0;
                }
                chosen = childElements[selected];
                // The child list is replaced by the chosen child alone, so later code sees at most
                // one child.
                childElements.Clear();
                childElements.Add(chosen);
            }
        }

        /// <summary>
        /// Initialization of the element - container beginning attributes value
        /// </summary>
        protected override void Initialize() {
            //identification number svg:Switch element
            ElementTypeCode = 20;

            //to indicate absence of an output element
            containsChildren = true;

            //elements
            childElements = new ArrayList();

            //exemplar of Style presentation attribute
            style = new StyleContainer();

            //object containing interfaces: external, animation, and conditional
            coreAttributes = new CoreAttributes();

            //object contains interface: Language
            conditional = new ConditionalAttributes();

            //object containing attributes: derivative of  svgPresentationAttributes interface
            presentationAttributes = new ElementListHolder();
        }
        #endregion
    }
}
