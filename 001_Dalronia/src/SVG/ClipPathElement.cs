/*
 * Parses an svg:clipPath element. The document renderer fills the style, core, conditional, clip
 * and element-list holders, and transform and clipPathUnits are read by name. Supported shape,
 * text, group, link, use and image children are collected into the inherited child list. The
 * element is then registered with the document under the id held in its core attributes, and
 * properties expose each holder, with Document2 returning the core attributes.
 */
namespace Dalronia.SVG {
	/*==========================================
	 *  Imports
	 *==========================================*/
    using System;
	using System.Xml;
	using System.Collections;
    using Dalronia.Xml;

	internal class ClipPathElement : ContainerElement {
		private CoreAttributes core;
		private ConditionalAttributes conditional;
		private StyleContainer style;
		private PairedAttributeHolder clip;
		private GradientTransform transform;
		private UnitsAttribute clipPathUnits;

		private ElementListHolder elementList;

		public ClipPathElement(SvgElement document) : base(document) {}

		public ClipPathElement(SvgElement document, XmlReader reader) : base(document, reader) {}
		
      
		/// <summary>
		/// Null when the element had no transform attribute, since Initialize does not create one.
		/// </summary>
		public GradientTransform Transform {
			get {return transform;}
		}

		public CoreAttributes Document2 {
			get {return core;}
		}

		public ConditionalAttributes Conditional {
			get {return conditional;}
		}

		public StyleContainer Style {
			get {return style;}
		}

		public PairedAttributeHolder Extended {
			get {return clip;}
		}

		/// <summary>
		/// Holds userSpaceOnUse unless a clipPathUnits attribute replaces it.
		/// </summary>
		public UnitsAttribute ClipPathUnits {
			get {return clipPathUnits;}
		}

		public ElementListHolder Resources {
			get {return elementList;}
		}

		/// <summary>
		/// Expects the reader on the clipPath start element; a wrong name only records an error,
		/// and parsing continues.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader) {

			if (!reader.LocalName.Equals("clipPath")) {
				Document.AddError("svg:clip-path is called incorrectly");
			}

			if(reader.HasAttributes) {
				Document.renderer.LoadStyleOverrides(style);
				Document.renderer.ReadCoreAttributes(core);
				Document.renderer.ReadConditionalAttributes(conditional);
				Document.renderer.ReadClipAttributes(clip);
				Document.renderer.ReadMaskAttribute(elementList);

				// GetAttribute looks an attribute up by name without moving the reader.
				if (reader.GetAttribute("transform") != null) {
					transform = new GradientTransform(Document, reader.GetAttribute("transform"));
				}

				if (reader.GetAttribute("clipPathUnits") != null) {
					clipPathUnits = new UnitsAttribute(Document, reader.GetAttribute("clipPathUnits"));
				}
				reader.MoveToElement();
			}

			if(!reader.IsEmptyElement) {
				// BeginContext and EndContext bracket the child loop and run only for a non-empty
				// element.
				Document.BeginContext(reader);

				while(reader.Read() 
                    && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("clipPath"))) {
					
                    // Twelve child names are recognized, and each adds a new child object in
                    // document order; any other node is ignored.
                    switch(reader.LocalName) {
					
					case "a": childElements.Add(new AnchorElement(Document, reader)); break;
					case "text": childElements.Add(new SvgText(Document, reader)); break;
					case "g": childElements.Add(new GroupElement(Document, reader)); break;
					case "rect": childElements.Add(new RectElement(Document, reader)); break;
					case "circle": childElements.Add(new CircleElement(Document, reader)); break;
					case "ellipse": childElements.Add(new EllipseElement(Document, reader)); break;
					case "line": childElements.Add(new LineElement(Document, reader)); break;
					case "polyline": childElements.Add(new PolylineElement(Document, reader)); break;
					case "polygon": childElements.Add(new PolygonElement(Document, reader)); break;
					case "path": childElements.Add(new PathElement(Document, reader)); break;
					case "use": childElements.Add(new UseElement(Document, reader)); break;
					case "image": childElements.Add(new ImageElement(Document, reader)); break;
					}
				}
				Document.EndContext();
			}

			// Runs even for an empty element or one without attributes, after all children have
			// been read, using the Id value from the core attributes.
			Document.RegisterId(Document2.Id.Value, this);
            
		}

		protected override void Initialize() {

            // Default units, kept unless the element gives clipPathUnits.
            clipPathUnits = new UnitsAttribute(Document, "userSpaceOnUse");

			// Creates the inherited child list that the loop in ReadAttributes adds to and that
			// Contents enumerates.
			childElements = new ArrayList();

			core = new CoreAttributes();
            conditional = new ConditionalAttributes();
            style = new StyleContainer();
            clip = new PairedAttributeHolder();
			elementList = new ElementListHolder();
		}
	}
}
