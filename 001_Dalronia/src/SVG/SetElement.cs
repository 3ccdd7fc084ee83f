namespace Dalronia.SVG {
    using System.Xml.XPath;

    /// <summary>
    /// The svgSetElement  is actually just a convenient shorthand for animating the
    /// value of a presentation attribute or property (e.g., the 'visibility' property)
    /// from 'false' to 'true' and, thus, is equivalent to: <br />
    /// &lt;animate attributeName="visibility" from="hidden" to="visible"  ... /&gt;
    /// </summary> 
    internal class SetElement : SvgElementBase {
        #region private properties
        /// <summary> object contains interfaces: external, animation, and conditional</summary>
        private CoreAttributes coreAttributes;

        /// <summary> contains exemplar of svgAnimationCore interface </summary>
        private RectangleAttributes animationCore;

        /// <summary> object from svgAnimationValue interface</summary>
        private TitledAttributeHolder animationValue;

        /// <summary> object contains Interface: svgLanguageSpace</summary>
        private ConditionalAttributes conditional;

        /// <summary> Nested element: svgTitle</summary>
        protected SvgTitle title;

        /// <summary> Nested element: svgDescripton</summary>
        protected DescElement desc;

        /// <summary> Nested element: svgMetadata</summary>
        protected MetadataElement metadata;

        /// <summary> svgExternalRecource</summary>
        private Dalronia.Xml.BooleanAttribute externalResourcesRequired;

        /// <summary>Animation object Xlink Attribute</summary>
        private Dalronia.Xml.XlinkAttribute xlink;

        /// <summary> Animation object To Attribute</summary>
        private Dalronia.Xml.StringAttribute to;
        #endregion
        #region initialitation
        /// <summary>
        /// Creates the element without reading; the fields are set up by Initialize, which the base
        /// class is expected to call.
        /// </summary>
        public SetElement(SvgElement document) : base(document) {
        }

        /// <summary>
        /// Reads the element at the reader's current position; the reader must sit on a "set" start
        /// tag or an error is logged.
        /// </summary>
        public SetElement(SvgElement document, System.Xml.XmlReader reader) : base(document, reader) {
        }

        public SetElement(SvgElement document, System.Xml.XmlReader reader, string name) : base(document, reader, name) {
        }
        #endregion
        #region metodsAbstrakt
        /// <summary>
        /// Reads the attributes and nested title, desc and metadata of a "set" element. On return
        /// the reader rests on the closing "set" tag, or on the start tag when the element is
        /// empty.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            //temporary variables
            string attribute, value;

            // A wrong tag name is only logged, not thrown, so reading carries on with whatever
            // element the reader holds.
            if (!reader.LocalName.Equals("set")) {
                //there is not the tag, which was necessary
                Document.AddError("svg:set is called incorrectly");
            }

            // the reading of attributes and their decoding are fulfilled

            if (reader.HasAttributes) {
                //appropriate initialization of the object - properties
                Document.renderer.ReadCoreAttributes(coreAttributes);
                // The renderer fills the shared attribute holders before the loop, so the holders
                // get their values even for attributes the switch below does not handle.
                Document.renderer.ReadConditionalAttributes(conditional);
                Document.renderer.ReadAnimationEvents(animationCore);
                Document.renderer.ReadAnimationTarget(animationValue);

                // Only externalResourcesRequired and "to" are kept here; any other attribute is
                // skipped without an error.
                value = "";
                while (reader.MoveToNextAttribute()) {
                    attribute = reader.Name;
                    value = reader.Value;

                    switch (attribute) {
                        //the reaction to the attribute from the .externalResourcesRequired property
                        case "externalResourcesRequired": {
                                // A repeated attribute replaces the earlier value, so the last
                                // occurrence wins.
                                externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document, value);
                                break;
                            }//end 1 case

                        //the reaction to the attribute from the animation.To property
                        case "to": {
                                // The "to" value is kept as a plain string and not parsed further.
                                to = new Dalronia.Xml.StringAttribute(Document, value);
                                break;
                            }//end 2 case
                    }//end switch
                }//end attributes reading

                //processing of attributes of the element from the animation.xlink property
                xlink.ReadAttributes(reader);

                //return reading of attributes to the initial position
                reader.MoveToElement();
            }//end hasAttribitus

            //processing of nested elements

            if (!reader.IsEmptyElement) {
                //reading of the following nodes in the element
                while (reader.Read() && ((reader.NodeType != System.Xml.XmlNodeType.EndElement) || (!reader.LocalName.Equals("set")))) {
                    //reaction to the forward turn
                    switch (reader.LocalName) {
                        //reaction to the forward turn svg:Desc
                        case "desc": {
                                // A second desc, title or metadata child replaces the first one,
                                // so only the last is kept.
                                desc = new DescElement(Document, reader);
                                break;
                            }//end case

                        //reaction to the forward turn svg:Title
                        case "title": {
                                title = new SvgTitle(Document, reader);
                                break;
                            }//end case

                        //reaction to the forward turn svg:metadata
                        case "metadata": {
                                metadata = new MetadataElement(Document, reader);
                                break;
                            }//end case

                        // Unknown child nodes, text and whitespace are passed over; the loop stops
                        // only at the matching "set" end tag.
                        default: {
                                break;
                            }//end default case
                    }// end switch
                }//end while
            }//end has nested elements
        }//end method ReadAttributes

        /// <summary>
        /// Title svg element read? forward turn element (must be single)
        /// </summary> 
        public bool HasTitle {
            get {
                return (title != null);
            }
        }

        /// <summary>
        /// exemplar of svg:Title element
        /// </summary> 
        public SvgTitle GetTitle() {
            return title;
        }

        /// <summary>
        /// svgDesc element read? forward turn element (must be single)
        /// </summary> 
        public bool HasDesc {
            get {
                return (desc != null);
            }
        }

        /// <summary>
        /// exemplar of svg:Desc element
        /// </summary> 
        public DescElement GetDesc() {
            return desc;
        }

        /// <summary>
        /// svgMetadata element read? forward turn element (must be single)
        /// </summary> 
        public bool HasMetadata {
            get {
                return (metadata != null);
            }
        }

        /// <summary>
        /// exemplar of svg:Metadata element
        /// </summary> 
        public MetadataElement GetMetadata() {
            return metadata;
        }

        /// <summary>
        /// exemplar of Attribute externalResourcesRequired
        /// </summary>
        public Dalronia.Xml.BooleanAttribute GetExternalResourcesRequired() {
            return externalResourcesRequired;
        }

        /// <summary>
        /// Xlink
        /// </summary>
        public Dalronia.Xml.XlinkAttribute GetXlink() {
            return xlink;
        }

        /// <summary>
        /// To attribute
        /// </summary>
        public Dalronia.Xml.StringAttribute GetTo() {
            return to;
        }

        /// <summary>
        /// Initialization of the element - container beginning attributes value
        /// </summary>
        protected override void Initialize() {
            //identification number svg:set element
            ElementTypeCode = 11;

            //object containing interfaces: external, animation, and conditional
            coreAttributes = new CoreAttributes();

            //object contains interface: svgLanguageSpace
            conditional = new ConditionalAttributes();

            //contains exemplar of svgAnimationCore interface
            animationCore = new RectangleAttributes();

            //object from svgAnimationValue interface
            animationValue = new TitledAttributeHolder();

            //set complicated element
            title = null;
            // Null marks a child that was not read; the Has properties test for it.
            desc = null;
            metadata = null;

            //exemplar of External attribute
            externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document);

            //exemplar of Animation attribute-Xlink
            xlink = new Dalronia.Xml.XlinkAttribute(Document);

            //exemplar of Animation attribute-To
            to = new Dalronia.Xml.StringAttribute(Document);
        }

        /// <summary>
        /// output of contents of the element
        /// </summary>
        public override string ToString() {
            string result = "";

            result += "\n";
            // Draws a separator of 40 dashes so that dumps of several elements stay apart.
            for (int i = 0; i < 40; i++) {
                result += "-";
            }

            result += "\n";
            result += "\nObj: svg:set.\nNest:";

            // Lists the names of the nested children first and appends their full dumps at the
            // end.
            if (HasTitle) {
                result += "\ntitle";
            }
            if (HasDesc) {
                result += "\ndesc";
            }
            if (HasMetadata) {
                result += "\nmetadata";
            }

            result += "\n\nSVG.External.attrib: ";
            // externalResourcesRequired, xlink and "to" are always created in Initialize, so they
            // are non-null here unless reading replaced them.
            result += "\n      externalResourcesRequired: " + externalResourcesRequired.ToString();

            result += "\n\nSVG.Animation.attrib: ";
            result += "\n     xlink: " + xlink.ToString();
            result += "\n     to: " + to.ToString();

            //Output nested elements
            if (HasTitle) {
                result += title.ToString();
            }
            if (HasDesc) {
                result += desc.ToString();
            }
            if (HasMetadata) {
                result += metadata.ToString();
            }

            return result;
        }//end method binding
        #endregion
    }
}
