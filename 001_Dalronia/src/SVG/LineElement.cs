/*
 * Parses an SVG line element's x1, y1, x2 and y2 coordinates, leaving the rest of the attributes
 * to the base class and the marker settings to the renderer. GetBounds resolves the four
 * coordinates against a viewport into a Rectangle2, and ToString prints them ahead of the base
 * class dump.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Core;

namespace Dalronia.SVG
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class LineElement : SvgGraphicsElement
    {
        #region var
        private TripleHolder shape;
        private CoordinateAttribute x1;
        private CoordinateAttribute y1;
        private CoordinateAttribute x2;
        private CoordinateAttribute y2;
        #endregion

        #region const
        public LineElement(SvgElement document)
            : base(document)
        {}

        public LineElement(SvgElement document, XmlReader reader)
            : base(document, reader)
        {}
        #endregion

        #region protected
        /// <summary>
        /// Only the four endpoint attributes are read by this switch. Everything else is left to
        /// base.ReadAttributes and to the renderer's marker reader, which fills the shape holder.
        /// </summary>
        protected override void ReadAttributes(XmlReader reader)
        {
            if (!reader.LocalName.Equals("line"))
            {
                Document.AddError("svg:line is called incorrectly");
            }
            if (reader.HasAttributes)
            {
                string value = "";
                while (reader.MoveToNextAttribute())
                {
                    string attributeName = reader.Name;
                    value = reader.Value;
                    switch (attributeName)
                    {
                        case "x1":
                            x1 = new CoordinateAttribute(Document, value);
                            break;

                        case "y1":
                            y1 = new CoordinateAttribute(Document, value);
                            break;

                        case "x2":
                            x2 = new CoordinateAttribute(Document, value);
                            break;

                        case "y2":
                            y2 = new CoordinateAttribute(Document, value);
                            break;
                    }
                }
                // These three calls run only when the element has attributes. A line with no
                // attributes keeps the endpoints set in Initialize and is still registered below.
                base.ReadAttributes(reader);
                Document.renderer.ReadMarkerAttributes(shape);
                SkipUntilEnd(reader, "line");
            }
            // The id is taken from the base class's Fill holder rather than from a field of this
            // class.
            Document.RegisterId(Fill.Id.Value, this);
        }
        #endregion

        #region SVG properties

        /// <summary>
        /// X values are resolved against viewport.Width and y values against viewport.Height, with
        /// the em and ex sizes passed through. The four results go to Rectangle2 in the order x1,
        /// y1, x2, y2.
        /// </summary>
        public Rectangle2 GetBounds(double emSize, double exSize, Rectangle2 viewport)
        {
            return new Rectangle2(x1.ToDouble(emSize, exSize, viewport.Width),
                             y1.ToDouble(emSize, exSize, viewport.Height),
                             x2.ToDouble(emSize, exSize, viewport.Width),
                             y2.ToDouble(emSize, exSize, viewport.Height));
        }

        #endregion

        #region Public members

        public TripleHolder Shape
        {
            get
            {
                return shape;
            }
        }

        public CoordinateAttribute GetX1Attribute()
        {
            return x1;
        }

        public CoordinateAttribute GetY1Attribute()
        {
            return y1;
        }

        public CoordinateAttribute GetX2Attribute()
        {
            return x2;
        }

        public CoordinateAttribute GetY2Attribute()
        {
            return y2;
        }


        /// <summary>
        /// Endpoints get default coordinate objects before base.Initialize runs, so GetBounds
        /// always has an object to resolve, even when x1, y1, x2 or y2 is absent.
        /// </summary>
        protected override void Initialize()
        {
            CurrentDepth = 3;
            shape = new TripleHolder();
            x1 = new CoordinateAttribute(Document);
            y1 = new CoordinateAttribute(Document);
            x2 = new CoordinateAttribute(Document);
            y2 = new CoordinateAttribute(Document);

            base.Initialize();
        }

        public override string ToString()
        {
            string s = "";
            s += "\n";
            for (int i = 0; i < 40; i++) {
                s += "-";
            }
            s += "\n";
            s += "\nObj: svg:line.\n";
            s += "Nest:";
            s += "\n      x1: " + (x1.ToString() + "");
            s += "\n      y1: " + (y1.ToString() + "");
            s += "\n      x2: " + (x2.ToString() + "");
            s += "\n      y2: " + (y2.ToString() + "");

            s += base.ToString();
            return s;
        }
        #endregion
    }
}
