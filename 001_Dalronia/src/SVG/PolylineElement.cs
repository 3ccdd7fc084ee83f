/*
 * Reads an SVG polyline, an open point list, into a graphics element, requiring a points attribute
 * whenever the element has any attributes. Marker attributes are handed to the renderer through
 * pointList, points is parsed locally, the base class reads the common graphics attributes, and
 * the element then skips to its end tag and registers under the id held in Fill.
 */
namespace Dalronia.SVG {
    using XmlParseException = Dalronia.XML.XmlParseException;
    using Dalronia.Xml;
    internal class PolylineElement : SvgGraphicsElement {
        private TripleHolder pointList;
        private PointListAttribute points;
        public PolylineElement(SvgElement document) : 
                base(document) {
        }
        public PolylineElement(SvgElement document, System.Xml.XmlReader reader) : 
                base(document, reader) {
        }
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            // Reading continues after a mismatched local name; the mismatch is only recorded
            // through AddError.
            if (!reader.LocalName.Equals("polyline")) {
                Document.AddError("svg:polyline is called incorrectly");
            }
            Document.renderer.ReadMarkerAttributes(pointList);
            // An element with no attributes throws nothing, keeps the empty points from Initialize
            // and is not skipped to its end tag.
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
                // Without points the read stops with XmlParseException, before
                // base.ReadAttributes, SkipUntilEnd and RegisterId.
                if (!pointsFound) {
                    throw new XmlParseException ("There is no 'points' atribute in the svg:polyline");
                }
                reader.MoveToElement();
                base.ReadAttributes(reader);
                SkipUntilEnd(reader,"polyline");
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
            CurrentDepth = 4;
            pointList = new TripleHolder();
            points = new PointListAttribute(Document);
            base.Initialize();
        }
        /// <summary>
        /// Debug dump: a 40-dash rule, the element label, the points and then the base class's
        /// text.
        /// </summary>
        public override string ToString() {
            string result = "";
            result += "\n";
            for (int i = 0; i < 40; i++) {
                result += "-";
            }
            result += "\n";
            result += "\nObj: svg:polyine.\nNest:";
            result = result+"\n     points: "+points.ToString();
            result += base.ToString();
            return result;
        }
    }
}
