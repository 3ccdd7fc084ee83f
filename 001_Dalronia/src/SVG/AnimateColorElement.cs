/*
 * Parses an svg:animateColor element from an XmlReader into attribute objects and at most one
 * title, desc and metadata child, and exposes them through getters and a text dump. Initialize
 * builds the default holders and attribute objects. ReadAttributes then hands the holders to the
 * document's renderer, replaces the defaults for the attributes it recognizes, reads xlink, and
 * walks child nodes until the matching end tag. ReadAttributes and ToString dereference the same
 * fields without null checks, so Initialize must have run before either is used.
 */
namespace Dalronia.SVG {
	using System;
	using System.Xml;
    using Dalronia.Xml;
	/// <summary>
	///
	/// <p>AnimateColorElement provides methods for handling
	/// animateColor elements.</p>
	///
	/// <p>
	/// Defines a color value animation that occurs over a specified time
	/// interval.
	/// </p>
	///
	/// <p>
	/// <code>&lt;!ELEMENT animateColor (#PCDATA %descTitleMetadata;)*></code>
	/// </p>
	///
	/// <p>See SVG 1.0: 17.3.4 The 'animateColor' element</p>
	///
	/// <a href="http://www.w3.org/TR/SVG/animate.html#AnimateColorElement">WebSite</a>
	/// <a href="http://www.w3.org/TR/SVG/svgdtd.html">DTD</a>
	/// </summary>
	internal class AnimateColorElement : SvgElementBase {
        /// <summary>
        /// Holders filled by the document renderer at the start of ReadAttributes; they are created
        /// in Initialize, and no getter in this class exposes them.
        /// </summary>
        private CoreAttributes core;
		private ConditionalAttributes conditional;
		private PaintAttributes paintAttributes;
		private RectangleAttributes rectangleAttributes;

		/**
		 * Nested Element Support
		 * 
		 * <p>
		 * <code> animateColor = EMPTY | ( metadataElements [ descriptionElements ]
		 * )</code>
		 * </p>
		 */

		protected SvgTitle titleElement = null;
		/// <summary>
		/// Each nested slot holds at most one element, and null means none was read; a later child
		/// of the same kind replaces an earlier one.
		/// </summary>
		protected DescElement descElement = null;
		protected MetadataElement metadataElement = null;

        /// <summary>
        /// These start as default objects from Initialize and are replaced by a new object built
        /// from the value when the attribute appears.
        /// </summary>
        private Dalronia.Xml.BooleanAttribute externalResources;
		private Dalronia.Xml.XlinkAttribute xlink;

		/// <summary>
		/// Required once the element has any attributes: ReadAttributes throws if its value is
		/// empty after the attribute loop.
		/// </summary>
		private Dalronia.Xml.StringAttribute attributeName;
		private AttributeTypeAttribute attributeType;

		private AdditiveAttribute additive;
		private AccumulateAttribute accumulate;

		/**
		 * Constructor
		 * 
		 * @param document
		 */
		public AnimateColorElement(SvgElement document) : base(document) {
		}

        /**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 */
		public AnimateColorElement(SvgElement document, XmlReader reader) : base(document, reader) {
		}

		/**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 * @param name
		 */
		public AnimateColorElement(SvgElement document, XmlReader reader, string name) : base(document, reader, name) {
		}

		/// <summary>
		/// Expects the reader on the animateColor start element; a different name only records an
		/// error, and parsing continues. Initialize must have run, since xlink and the holders are
		/// used here without null checks.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader) {
			if (!reader.LocalName.Equals("animateColor")) {
				this.Document.AddError("svg:animateColor is called incorrectly");
			}

			// This whole block is skipped for an element with no attributes, including the
			// attributeName check, so a bare animateColor element keeps all defaults and raises
			// nothing.
			if (reader.HasAttributes) {
				this.Document.renderer.ReadCoreAttributes(core);
                this.Document.renderer.ReadConditionalAttributes(conditional);
                this.Document.renderer.ReadAnimationValues(paintAttributes);
				this.Document.renderer.ReadAnimationEvents(rectangleAttributes);
 
				// qName holds the current attribute's value, not its name.
				string qName = "";
				while (reader.MoveToNextAttribute()) {
					// reader.Name is the qualified name, so a prefixed attribute matches none of
					// the cases and is ignored here, as are names not listed.
					String localName = reader.Name;
					qName = reader.Value;

					switch (localName) {
					case "externalResourcesRequired":
						externalResources = new Dalronia.Xml.BooleanAttribute(Document, qName);
						break;
					case "additive":
						additive = new AdditiveAttribute(Document, qName);
						break;
					case "accumulate":
						accumulate = new AccumulateAttribute(Document, qName);
						break;
					case "attributeName":
						attributeName = new Dalronia.Xml.StringAttribute(Document, qName);
						break;
					case "attributeType":
						attributeType = new AttributeTypeAttribute(Document, qName);
						break;
					}
				}
                // Runs after the loop, letting xlink read its own attributes from the same reader.
                xlink.ReadAttributes(reader);

				// Example: attributeName="" gives length 0 and throws SvgException, while
				// attributeName="fill" passes.
				if (attributeName.Value.Length == 0) {
					throw new Dalronia.Xml.SvgException("There is no attributeName attribute in the svg:animate element");
                }
				// The attribute loop leaves the reader on the last attribute; IsEmptyElement is
				// only meaningful on the element node, so the reader must return there first.
				reader.MoveToElement();
			}

			// An empty element has no children and no end tag to wait for, so reading on would
			// step past it into following content.
			if (!reader.IsEmptyElement) {
				// Stops at the animateColor end tag or at end of input; nodes whose local name is
				// not desc, title or metadata are skipped.
				while (reader.Read()
                    && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("animateColor"))) {
					switch (reader.LocalName) {
					case "desc":
                        descElement = new DescElement(Document, reader);
						break;
					case "title":
						titleElement = new SvgTitle(Document, reader);
						break;
					case "metadata":
						metadataElement = new MetadataElement(this.Document, reader);
						break;
					}
				}
			}
		}

		/**
		 * <p>
		 * The title element associated with this element
		 * </p>
		 * 
		 * @return a title Element object
		 */
		public bool HasTitle {
			get {
				return (null != titleElement);
			}
		}

		/// <summary>
		/// Returns null when HasTitle is false.
		/// </summary>
		public SvgTitle GetTitle() {
			return titleElement;
		}

		/**
		 * <p>
		 * The desc element associated with this element
		 * </p>
		 * 
		 * @return a desc Element object
		 */
		public bool HasDesc {
			get {
				return (null != descElement);
			}
		}

		/// <summary>
		/// Returns null when HasDesc is false.
		/// </summary>
		public DescElement GetDesc() {
			return descElement;
		}

		/**
		 * <p>
		 * The metadata element associated with this element
		 * </p>
		 * 
		 * @return a metadata Element object
		 */
		public bool HasMetadata {
			get {
				return (null != metadataElement);
			}
		}

		/// <summary>
		/// Returns null when HasMetadata is false.
		/// </summary>
		public MetadataElement GetMetadata() {
			return metadataElement;
		}

		/**
		 * Attribute : externalResourcesRequired
		 */
		public Dalronia.Xml.BooleanAttribute GetExternalResourcesRequiredAttribute() {
			// Non-null once Initialize has run; holds the default object when the attribute was
			// absent.
			return externalResources;
		}

		/**
		 * Attribute : xlink
		 */
		public Dalronia.Xml.XlinkAttribute GetXlinkAttribute() {
			return xlink;
		}

		/**
		 * Attribute : attributeName
		 */
		public Dalronia.Xml.StringAttribute GetAttributeNameAttribute() {
			return attributeName;
		}

		public AttributeTypeAttribute GetAttributeTypeAttribute() {
			return attributeType;
		}

		/**
		 * Attribute : additive
		 */
		public AdditiveAttribute GetAdditiveAttribute() {
			return additive;
		}

		public AccumulateAttribute GetAccumulateAttribute() {
			return accumulate;
		}

		protected override void Initialize() {
			// Sets this class's element type code; the other two animate classes in this namespace
			// set 9 and 8.
			this.ElementTypeCode = 7;

			// Creates every field that ReadAttributes and ToString dereference.
			core = new CoreAttributes();
            conditional = new ConditionalAttributes();
            paintAttributes = new PaintAttributes();
			rectangleAttributes = new RectangleAttributes();

			// Nested slots start empty, so the Has properties report false until a child is read.
			titleElement = null;
			descElement = null;
			metadataElement = null;

			externalResources = new Dalronia.Xml.BooleanAttribute(Document);
			xlink = new Dalronia.Xml.XlinkAttribute(Document);

			attributeName = new Dalronia.Xml.StringAttribute(Document);
			attributeType = new AttributeTypeAttribute(Document);

			additive = new AdditiveAttribute(Document);
			accumulate = new AccumulateAttribute(Document);
		}

		public override string ToString() {
			// Builds the dump by concatenation: a 40-dash rule, the names of the nested children
			// present, the attribute groups, and then each present child's own ToString.
			string sb = "";
			sb += "\n";
			for (int i = 0; i < 40; i++) {
				sb += "-";
			}
			sb += "\n";
			sb += "\nObj: svg:animateColor.\nNest:";
			if (this.HasTitle) {
				sb += "\ntitle";
			}
			if (this.HasDesc) {
				sb += "\ndesc";
			}
			if (this.HasMetadata) {
				sb += "\nmetadata";
			}
			sb += "\n\nSVG.External.attrib: ";
			sb += "\n      externalResourcesRequired: " + externalResources.ToString();

			sb += "\n\nSVG.Animation.attrib: ";
			sb += "\n     xlink: " + xlink.ToString();

			sb += "\n\nSVG.AnimationAttribute.attrib: ";
			sb += "\n     attributeName: " + attributeName.ToString();
			// Unlike attributeName, attributeType, additive and accumulate are appended without a
			// label here.
			sb += attributeType.ToString();

			sb += "\n\nSVG.AnimationAddtion.attrib: ";
			sb += additive.ToString();
			sb += accumulate.ToString();

			// Children come after all attributes and are appended only when present, because the
			// slots may be null.
			if (this.HasTitle) {
				sb += titleElement.ToString();
			}
			if (this.HasDesc) {
				sb += descElement.ToString();
			}
			if (this.HasMetadata) {
				sb += metadataElement.ToString();
			}

			return sb;
		}
	}
}
