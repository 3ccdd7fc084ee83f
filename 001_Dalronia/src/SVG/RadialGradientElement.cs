/*
 * Reads an SVG radialGradient's centre, focus and radius on top of the shared gradient handling in
 * GradientElement. Initialize sets all five values to "50%" and their IsDefault flags to true;
 * ReadAttributes replaces what the markup gives, clears the matching flags, lets an unset focus
 * follow an explicitly set centre, and then hands the reader to the base class. The five getters
 * return the stored CoordinateAttribute objects.
 */
namespace Dalronia.SVG {
    using Dalronia.Xml;
    internal class RadialGradientElement : GradientElement {
        private bool cxIsDefault;
        private bool cyIsDefault;
        private bool fxIsDefault;
        private bool fyIsDefault;
        private bool rIsDefault;
        private CoordinateAttribute r;
        private CoordinateAttribute cx;
        private CoordinateAttribute cy;
        private CoordinateAttribute fx;
        private CoordinateAttribute fy;
        public RadialGradientElement(SvgElement document) : 
                base(document) {
        }
        public RadialGradientElement(SvgElement document, System.Xml.XmlReader reader) : 
                base(document, reader) {
        }
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            // Only logs a wrong local name; the attributes are still read as a radial gradient.
            if (!reader.LocalName.Equals("radialGradient")) {
                Document.AddError("svg:radialGradient is called incorrectly");
            }
            if (reader.HasAttributes) {
                string value = "";
                while (reader.MoveToNextAttribute()) {
                    string name = reader.Name;
                    value = reader.Value;
                    switch (name) {
                        case "cx":
                            cxIsDefault = false;
                            cx = new CoordinateAttribute(Document, value);
                            continue;
                        case "cy":
                            cy = new CoordinateAttribute(Document, value);
                            cyIsDefault = false;
                            continue;
                        case "fx":
                            fx = new CoordinateAttribute(Document, value);
                            fxIsDefault = false;
                            continue;
                        case "fy":
                            fy = new CoordinateAttribute(Document, value);
                            fyIsDefault = false;
                            continue;
                        case "r":
                            r = new CoordinateAttribute(Document, value);
                            rIsDefault = false;
                            continue;
                        default:
                            continue;
                    }
                }
                // The radius check runs whenever the element has attributes, on whichever r is
                // current, including the 50% default; a negative radius only adds a warning and is
                // kept.
                if (r.Value < 0) {
                    Document.AddWarning("Invalid length attribute value");
                }
                // An unset focus coordinate takes the centre's: with cx="30%" and no fx, fx
                // becomes the very same CoordinateAttribute object as cx. FxIsDefault stays true
                // afterwards, so it reports that fx was absent from the markup, not that fx is
                // 50%.
                if (fxIsDefault && !cxIsDefault) {
                    fx = cx;
                }
                if (fyIsDefault && !cyIsDefault) {
                    fy = cy;
                }
                reader.MoveToElement();
            }
            // Runs even when the element has no attributes; when it has some, the reader has been
            // moved back to the element first.
            base.ReadAttributes(reader);
        }
        public bool CxIsDefault {
            get {
                return cxIsDefault;
            }
        }
        public bool CyIsDefault {
            get {
                return cyIsDefault;
            }
        }
        public bool FxIsDefault {
            get {
                return fxIsDefault;
            }
        }
        public bool FyIsDefault {
            get {
                return fyIsDefault;
            }
        }
        public bool RIsDefault {
            get {
                return rIsDefault;
            }
        }
        public CoordinateAttribute R {
            get {
                return r;
            }
        }
        public CoordinateAttribute CxAttribute {
            get {
                return cx;
            }
        }
        public CoordinateAttribute CyAttribute {
            get {
                return cy;
            }
        }
        public CoordinateAttribute FxAttribute {
            get {
                return fx;
            }
        }
        public CoordinateAttribute FyAttribute {
            get {
                return fy;
            }
        }
        protected override void Initialize() {
            ElementTypeCode = 17;
            // These 50% values are what remains for the focus when neither centre nor focus is
            // given in the markup.
            cx = new CoordinateAttribute(Document,"50%");
            cy = new CoordinateAttribute(Document,"50%");
            fx = new CoordinateAttribute(Document,"50%");
            fy = new CoordinateAttribute(Document,"50%");
            r = new CoordinateAttribute(Document,"50%");
            cxIsDefault = true;
            cyIsDefault = true;
            fxIsDefault = true;
            fyIsDefault = true;
            rIsDefault = true;
            base.Initialize();
        }
    }
}
