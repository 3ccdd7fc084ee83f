namespace Dalronia.SVG {
	/*==========================================
	 *  Imports
	 *==========================================*/
    using System;
	using System.Xml;
	using Dalronia.Xml;

	/// <summary>
	/// 
	/// <p>CircleElement provides methods for handling
	/// circle elements.</p>
	/// 
	/// <p>
	/// The &lt;circle> element defines a circle based on a center point and a
	/// radius.
	/// </p>
	/// 
	/// <p>
	/// <code>&lt;!ELEMENT circle (#PCDATA %animate; %descTitleMetadata;)*></code>
	/// </p>
	/// 
	/// <p>See SVG 1.0: 10.7 The 'circle' element</p>
	/// 
	/// <a href="http://www.w3.org/TR/SVG/shapes.html#CircleElement">WebSite</a>
	/// <a href="http://www.w3.org/TR/SVG/svgdtd.html">DTD</a>
	/// </summary>
    internal class CircleElement : SvgGraphicsElement {
        private CoordinateAttribute cx;
        private CoordinateAttribute cy;

        private SizeAttribute radius;
        
        /**
         * Constructor
         * 
         * @param document
         */
        public CircleElement(SvgElement document) : base(document) {}
       
        /**
         * Constructor
         * 
         * @param document
         * @param reader
         */
        public CircleElement(SvgElement document, XmlReader reader) : base(document, reader) {}

     
        /// <summary>
        /// Reads cx, cy and r, then passes on to the graphics base class; the reader must be on a
        /// circle start tag.
        /// </summary>
        protected override void ReadAttributes(XmlReader reader) {
			if(!reader.LocalName.Equals("circle"))
            {
				Document.AddError("svg:circle is called incorrectly");
            }

			if (reader.HasAttributes) {
                string qName = "";
				
				// Set only when an r attribute is seen; cx and cy are optional and keep their
				// defaults.
				bool flag = false;
                while(reader.MoveToNextAttribute()) {
					String localName = reader.Name;
					qName = reader.Value;

					switch(localName) {
					case "cx":
						cx = new CoordinateAttribute(Document, qName);
						break;
					case "cy":
						cy = new CoordinateAttribute(Document, qName);
						break;
					case "r":
						radius = new SizeAttribute(Document, qName);
						flag = true;
						break;
					}
				}

				// A circle with no r throws. A circle with no attributes at all skips this block
				// entirely and does not throw.
				if(!flag)
					throw new Dalronia.Xml.SvgException("There is no r attribute in the svg:circle");

				// The base class reads the shared attributes from the element node, so the reader
				// is moved back to it first.
				reader.MoveToElement();
                base.ReadAttributes(reader);
				// Consumes any nested content up to the circle's end tag. This runs only when the
				// element has attributes.
				SkipUntilEnd(reader, "circle");
			}

            // Registers the element under its id for later lookup. This runs even when the element
            // has no attributes.
            Document.RegisterId(Fill.Id.Value, this);
        }
		
		
        /// <summary>
        /// Returns the box as left, top, right, bottom: the center plus or minus r.
        /// </summary>
        public Dalronia.Core.Rectangle2 GetBoundingBox(double dpi, double fontSize, Dalronia.Core.Rectangle2 bounds) {
            
            // For deriving radius from bounding box

            double radiusReference = System.Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height) / System.Math.Sqrt(2);

            return new Dalronia.Core.Rectangle2((cx.ToDouble(dpi, fontSize, bounds.Width) - (radius.ToDouble(dpi, fontSize, radiusReference))),
                (cy.ToDouble(dpi, fontSize, bounds.Height) - (radius.ToDouble(dpi, fontSize, radiusReference))),
                (cx.ToDouble(dpi, fontSize, bounds.Width) + (radius.ToDouble(dpi, fontSize, radiusReference))),
                (cy.ToDouble(dpi, fontSize, bounds.Height) + (radius.ToDouble(dpi, fontSize, radiusReference))));
        }

		/// <summary> Returns the x of this circle. </summary>
		public CoordinateAttribute GetCxAttribute() {
			return cx;
		}
		
		/// <summary> Returns the y of this circle. </summary>
		public CoordinateAttribute GetCyAttribute() {
			return cy;
		}
		
		/// <summary>
		/// Returns the r attribute.
		/// </summary>
		public SizeAttribute GetRadiusAttribute() {
			return radius;
		}

		/// <summary>
		/// Sets the circle's attribute defaults, then lets the base class set its own.
		/// </summary>
		protected override void Initialize() {
			CurrentDepth = 2;

			cx = new CoordinateAttribute(Document);
			cy = new CoordinateAttribute(Document);
			radius = new SizeAttribute(Document);

            base.Initialize();
		}

		public override string ToString() {
			string sb = "";
			sb += "\n";
            for(int index=0;index<40; index++ ) {
				sb += "-";
            }
			sb += "\n";
			sb += "\nObj: svg:circle.\nNest:";
			sb += "\n      cx: " + cx.ToString();
			sb += "\n      cy: " + cy.ToString();
			sb += "\n      r: " + radius.ToString();
			sb += base.ToString();
			return sb;
		}
	}
}
