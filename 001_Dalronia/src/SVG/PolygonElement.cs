/*
 * Reads an SVG polygon into a graphics element whose shape is a point list, and demands a points
 * attribute whenever the element carries any attributes. Marker attributes go into pointList
 * through the renderer, points is parsed here, and the shared graphics attributes are left to the
 * base class; the reader then skips to the end tag and the element registers under the id held in
 * Fill.
 */
namespace Dalronia.SVG {
    using XmlParseException = Dalronia.XML.XmlParseException;
    using Dalronia.Xml;
    internal class PolygonElement : SvgGraphicsElement {
        private TripleHolder pointList;
        private PointListAttribute points;
        public PolygonElement(SvgElement document) : 
                base(document) {
        }
        public PolygonElement(SvgElement document, System.Xml.XmlReader reader) : 
                base(document, reader) {
        }
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            // A wrong local name is only logged; reading carries on as if the node were a polygon.
            if (!reader.LocalName.Equals("polygon")) {
                Document.AddError("svg:polygon is called incorrectly");
            }
            Document.renderer.ReadMarkerAttributes(pointList);
            // With no attributes at all nothing is thrown: points keeps the empty list from
            // Initialize and SkipUntilEnd is not called.
            if (reader.HasAttributes) {
                string value = "";
                bool pointsFound = false;
                while (reader.MoveToNextAttribute()) {
                    string name = reader.Name;
                    value = reader.Value;
                    if (name == "points") {
                        points = new PointListAttribute(Document,value);
                        pointsFound = true;
                    }
                }
                // A missing points attribute aborts the read with XmlParseException, so the base
                // attributes, the skip and the id registration below never run.
                if (!pointsFound) {
                    throw new XmlParseException ("There is no 'points' atribute in the svg:polygon");
                }
                reader.MoveToElement();
                base.ReadAttributes(reader);
                SkipUntilEnd(reader,"polygon");
            }
            Document.RegisterId(Fill.Id.Value,this);
        }
        public TripleHolder PointList {
            get {
                return pointList;
            }
        }
        public PointListAttribute GetPoints() {
            return points;
        }
        protected override void Initialize() {
            CurrentDepth = 5;
            pointList = new TripleHolder();
            points = new PointListAttribute(Document);
            base.Initialize();
        }
        /// <summary>
        /// Builds a debug dump: a rule of 40 dashes, the element label, the points, then the base
        /// class's own dump.
        /// </summary>
        public override string ToString() {
            string result = "";
            result += "\n";
            for (int i = 0; i < 40; i++) {
                result += "-";
            }
            result += "\n";
            result += "\nObj: svg:polygon.\nNest:";
            result = result+"\n     points: "+points.ToString();
            result += base.ToString();
            return result;
        }
    }
}
