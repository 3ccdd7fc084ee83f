namespace Dalronia.SVG {
    using System.Xml.XPath;
    using System.Collections;
    using Dalronia.Xml;

    /// <summary>
    /// The style element is used to embed stylesheet data
    /// </summary> 
    internal class StyleElement : SvgElementBase {
        #region private properties
        /// <summary> object contains interfaces: external, animation, and conditional</summary>
        private CoreAttributes coreAttributes;

        /// <summary> Content of element style</summary>
        private ArrayList content;

        /// <summary> Attribute type</summary>
        private StringAttribute type;

        /// <summary> Attribute media</summary>
        private MediaAttribute media;

        /// <summary> Attribute title</summary>
        private Dalronia.Xml.StringAttribute title;
        #endregion
        #region initialitation
        public StyleElement(SvgElement document) : base(document) {
        }

        public StyleElement(SvgElement document, System.Xml.XmlReader reader) : base(document, reader) {
        }
        #endregion
        #region metodsAbstrakt
        /// <summary>
        /// Reads an embedded stylesheet. The text and CDATA content is parsed as CSS and merged
        /// into the document-wide collection that is held in Document.BaseUri.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            Dalronia.Css.CssClassCollection style;

            if (!reader.LocalName.Equals("style")) {
                //the svg:Style element is called incorrectly
                Document.AddError("svg:style is called incorrectly");
            }

            //temporary variable
            string attribute;
            string value;

            // the reading of attributes and their decoding are fulfilled
            if (reader.HasAttributes) {
                //appropriate initialisation of the core attributes
                Document.renderer.ReadCoreAttributes(coreAttributes);

                while (reader.MoveToNextAttribute()) {
                    attribute = reader.Name;
                    value = reader.Value;

                    switch (attribute) {
                        //transfer to .Type variable a value of the attribute type
                        case "type": {
                                type = new Dalronia.Xml.StringAttribute(Document, value);
                                break;
                            }//end case

                        //transfer to .Media variable a value of the attribute media
                        case "media": {
                                media = new MediaAttribute(Document, value);
                                break;
                            }//end case

                        //transfer to .Title variable a value of the attribute title
                        case "title": {
                                title = new Dalronia.Xml.StringAttribute(Document, value);
                                break;
                            }//end case
                    }//end switch
                }//end attributes reading

                // A style element that has attributes must carry a non-empty type; one with no
                // attributes skips this check.
                if (type.Value.Length == 0) {
                    throw new SvgException("There is no type attribute in the svg:type element");
                }

                //return reading of attributes to the initial position
                reader.MoveToElement();
            }//end hasAttribitus

            // BeginContext and EndContext are paired around the content read, and this pair always
            // runs, even for an empty element.
            Document.BeginContext(reader);

            if (!reader.IsEmptyElement) {
                //reading of the following nodes in the element
                while (reader.Read() && ((reader.NodeType != System.Xml.XmlNodeType.EndElement) || (!reader.LocalName.Equals("style")))) {
                    //analysis of the line ( raw element text )
                    if (System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType) {
                        // Empty text nodes are skipped so that no empty CSS collection is merged.
                        if (reader.Value.Length == 0) {
                            continue;
                        }
                        // Each text or CDATA node is parsed on its own, so a stylesheet split
                        // across several CDATA sections gives several collections.
                        style = new Dalronia.Css.CssClassCollection(reader.Value, false);

                        // The first collection becomes the document's collection; each later one
                        // is merged into it in document order.
                        if (Document.BaseUri != null) {
                            Document.BaseUri = Document.BaseUri.Merge(style);
                        } else {
                            if (style != null) {
                                Document.BaseUri = style;
                            }
                        }
                        continue;
                    }
                }//end while
            }//end has nested elements

            Document.EndContext();
        }//end method ReadAttributes

        /// <summary>
        /// content of the element read?
        /// </summary> 
        public bool HasContent() {
            // The content list is created in Initialize but nothing in the reading code adds to
            // it, so the count here reflects only what other code has added.
            return (content != null) && (0 != ContentCount());
        }

        /// <summary>
        /// serial search of the content of the element
        /// </summary>
        public IEnumerator GetContentEnumerator() {
            return content.GetEnumerator();
        }

        /// <summary>
        /// determination of number of content items
        /// </summary>
        public int ContentCount() {
            return content.Count;
        }

        /// <summary>
        /// exemplar of a content item
        /// </summary>
        public SvgText GetContent(int position) {
            return (SvgText)(content[position]);
        }

        /// <summary>
        /// exemplar of Attribute Type
        /// </summary>
        public Dalronia.Xml.StringAttribute GetTypeAttribute() {
            return type;
        }

        /// <summary>
        /// exemplar of Attribute Media
        /// </summary>
        public MediaAttribute GetMedia() {
            return media;
        }

        /// <summary>
        /// exemplar of Attribute Title
        /// </summary>
        public Dalronia.Xml.StringAttribute GetTitle() {
            return title;
        }

        /// <summary>
        /// Initialization of the element - container beginning attributes value
        /// </summary>
        protected override void Initialize() {
            //identification number svg:Style element
            ElementTypeCode = 13;

            //content of the element
            content = new ArrayList();

            //initialisation object CoreAttributes
            coreAttributes = new CoreAttributes();

            //Instance of relevant class Type
            type = new Dalronia.Xml.StringAttribute(Document);

            //Instance of relevant class Media
            media = new MediaAttribute(Document);

            //Instance of relevant class Title
            title = new Dalronia.Xml.StringAttribute(Document);
        }

        /// <summary>
        /// output of contents of the element
        /// </summary>
        public override string ToString() {
            string result = "";
            result += "\n";
            int i = 0;
            for (; i < 40; i++) {
                result += "-";
            }

            result += "\n";
            result += "\nObj: svg:style.\nNest:";

            if (HasContent()) {
                result += "\n content(" + ContentCount() + ")";
            }

            result += "\n     type: " + type.ToString();
            result += "\n     media: " + media.ToString();
            result += "\n     title: " + title.ToString();

            //output of content
            for (i = 0; i < ContentCount(); i++) {
                result += GetContent(i).ToString();
            }

            return result;
        }//and method binding
        #endregion
    }
}
