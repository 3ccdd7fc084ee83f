/*
 * Reads an SVG rect's position, size and corner radii and turns them into a bounding rectangle for
 * a given viewport. The base graphics attributes are read first, then x, y, width, height, rx and
 * ry; a missing width or height adds a warning and marks the element as not initialized instead of
 * stopping the read. ComputeBounds resolves horizontal lengths against the viewport's width and
 * vertical ones against its height.
 */
namespace Dalronia.SVG {
using Rectangle2 = Dalronia.Core.Rectangle2;
    using Dalronia.Xml;
    using Dalronia.Core;
    internal class RectElement : SvgGraphicsElement {
        private CoordinateAttribute x;
        private CoordinateAttribute y;
        private SizeAttribute width;
        private SizeAttribute height;
        private RectLengthAttribute rx;
        private RectLengthAttribute ry;
        public RectElement(SvgElement document) : 
                base(document) {
        }
        public RectElement(SvgElement document, System.Xml.XmlReader reader) : 
                base(document, reader) {
        }
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            // A wrong local name is only logged; the node is still read as a rect.
            if (!reader.LocalName.Equals("rect")) {
                Document.AddError("svg:rect is called incorrectly");
            }
            // Unlike the polygon and polyline readers, the base attributes are read before this
            // element's own ones.
            base.ReadAttributes(reader);
            if (reader.HasAttributes) {
                string value = "";
                bool widthFound = false;
                bool heightFound = false;
                // Unknown names leave every field at its Initialize value; x, y, rx and ry are
                // optional and have no found flag.
                while (reader.MoveToNextAttribute()) {
                    string name = reader.Name;
                    value = reader.Value;
                    switch (name) {
                        case "x":
                            x = new CoordinateAttribute(Document, value);
                            break;
                        case "y":
                            y = new CoordinateAttribute(Document, value);
                            break;
                        case "width":
                            width = new SizeAttribute(Document, value);
                            widthFound = true;
                            break;
                        case "height":
                            height = new SizeAttribute(Document, value);
                            heightFound = true;
                            break;
                        case "rx":
                            rx = new RectLengthAttribute(Document, value);
                            break;
                        case "ry":
                            ry = new RectLengthAttribute(Document, value);
                            break;
                    }
                }
                // These checks run only when the element has attributes; a rect with none gets no
                // warning and initialized is left as it was.
                if (!widthFound) {
                    Document.AddWarning("Unknown element width");
                    initialized = false;
                }
                if (!heightFound) {
                    Document.AddWarning("Unknown element height");
                    initialized = false;
                }
                // Back on the rect node from its last attribute before skipping to the end tag.
                reader.MoveToElement();
                SkipUntilEnd(reader,"rect");
            }
            Document.RegisterId(Fill.Id.Value,this);
        }
        /// <summary>
        /// Returns corners, not a size: if x, y, width and height resolve to 10, 20, 30 and 40, the
        /// rectangle is (10, 20, 40, 60). rx and ry take no part, and x and y are each resolved
        /// twice, once for the left or top edge and once for the far edge.
        /// </summary>
        public Dalronia.Core.Rectangle2 ComputeBounds(double resolution,double fontSize,Dalronia.Core.Rectangle2 viewport) {
            return new Rectangle2(x.ToDouble(resolution,fontSize,viewport.Width), y.ToDouble(resolution, fontSize, viewport.Height), width.ToDouble(resolution,fontSize,viewport.Width)+x.ToDouble(resolution,fontSize,viewport.Width), height.ToDouble(resolution,fontSize,viewport.Height)+y.ToDouble(resolution,fontSize,viewport.Height));
        }
        public CoordinateAttribute GetXAttribute() {
            return x;
        }
        public CoordinateAttribute GetYAttribute() {
            return y;
        }
        public SizeAttribute GetWidthAttribute() {
            return width;
        }
        public SizeAttribute GetHeight() {
            return height;
        }
        public RectLengthAttribute GetRxAttribute() {
            return rx;
        }
        public RectLengthAttribute GetRyAttribute() {
            return ry;
        }
        protected override void Initialize() {
            base.Initialize();
            // Here base.Initialize runs before CurrentDepth and the fields are set, the reverse of
            // the order used by the polygon and polyline elements.
            CurrentDepth = 1;
            x = new CoordinateAttribute(Document);
            y = new CoordinateAttribute(Document);
            width = new SizeAttribute(Document);
            height = new SizeAttribute(Document);
            rx = new RectLengthAttribute(Document);
            ry = new RectLengthAttribute(Document);
        }
        /// <summary>
        /// Lists each of the six attributes after a 40-dash rule, followed by the base class's
        /// dump.
        /// </summary>
        public override string ToString() {
            string result = "";
            result += "\n";
            for (int i = 0; i < 40; i++) {
                result += "-";
            }
            result += "\n";
            result += "\nObj: svg:rect.\nNest:";
            result = result+"\n      x: "+x.ToString();
            result = result+"\n      y: "+y.ToString();
            result = result+"\n      width: "+width.ToString();
            result = result+"\n      heigth: "+height.ToString();
            result = result+"\n      rx: "+rx.ToString();
            result = result+"\n      ry: "+ry.ToString();
            result += base.ToString();
            return result;
        }
    }
}
