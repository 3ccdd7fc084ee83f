/*
 * Parses an svg:animateTransform element from an XmlReader into attribute objects, including the
 * transform type, and at most one title, desc and metadata child, and exposes them through getters
 * and a text dump. Initialize creates the default holders and attributes. ReadAttributes passes
 * the holders to the document renderer, replaces the defaults for the attributes named in its
 * switch, reads xlink, and then walks child nodes up to the matching end tag. Unlike the
 * animateColor parser, it requires no attribute, so a missing attributeName raises nothing.
 */
namespace Dalronia.SVG {
	using System;
	using System.Xml;
    using Dalronia.Xml;

	/// <summary>
	///
	/// <p>AnimateTransformElement provides methods for handling
	/// animateTransform elements.</p>
	///
	/// <p>
	/// The &lt;animateTransform&gt; element animates a transformation attribute on
	/// a target element, thereby allowing animations to control translation, scaling,
	/// rotation and/or skewing.
	/// </p>
	///
	/// <p>
	/// <code>&lt;!ELEMENT animateTransform (#PCDATA %descTitleMetadata;)*></code>
	/// </p>
	///
	/// <p>See SVG 1.0: 17.3.5 The 'animateTransform' element</p>
	///
	/// <a href="http://www.w3.org/TR/SVG/animate.html#AnimateTransformElement">WebSite</a>
	/// <a href="http://www.w3.org/TR/SVG/svgdtd.html">DTD</a>
	/// </summary>
	internal class AnimateTransformElement : SvgElementBase {
        /// <summary>
        /// Holders filled by the document renderer at the start of ReadAttributes; Initialize
        /// creates them, and no getter here exposes them.
        /// </summary>
        private CoreAttributes core;
		private ConditionalAttributes conditional;
		private PaintAttributes paintAttributes;
		private RectangleAttributes rectangleAttributes;

		/**
		 * Nested Element Support
		 * 
		 * <p>
		 * <code> animateTransform = EMPTY | ( metadataElements [ descriptionElements
		 * ] )
		 * </code>
		 * </p>
		 */

		protected SvgTitle titleElement = null;
		/// <summary>
		/// Each slot keeps at most one child, and null means none was read; a later child of the
		/// same kind replaces an earlier one.
		/// </summary>
		protected DescElement descElement = null;
		protected MetadataElement metadataElement = null;

		private Dalronia.Xml.BooleanAttribute externalResources;
		private Dalronia.Xml.XlinkAttribute xlink;

		/// <summary>
		/// attributeName and attributeType keep their Initialize defaults when absent, and nothing
		/// here checks that attributeName was given.
		/// </summary>
		private Dalronia.Xml.StringAttribute attributeName;
		private AttributeTypeAttribute attributeType;

		private AdditiveAttribute additive;
		private AccumulateAttribute accumulate;

		/// <summary>
		/// type is the only attribute read here that the animateColor parser does not read; it
		/// defaults to a TransformTypeAttribute built without a value.
		/// </summary>
		private TransformTypeAttribute type;

		/**
		 * Constructor
		 * 
		 * @param document
		 */
		public AnimateTransformElement(SvgElement document) : base(document) {
		}

		/**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 */
		public AnimateTransformElement(SvgElement document, XmlReader reader) : base(document, reader) {
		}

        /**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 * @param name
		 */
		public AnimateTransformElement(SvgElement document, XmlReader reader, string name) : base(document, reader, name) {
		}

		/// <summary>
		/// Expects the reader on the animateTransform start element; a wrong name only records an
		/// error. Initialize must have run first, since xlink and the holders are used without null
		/// checks.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader) {
			if (!reader.LocalName.Equals("animateTransform")) {
				this.Document.AddError("svg:animateTransform is called incorrectly");
			}

			// Skipped for an element with no attributes, leaving every attribute at its default.
			if (reader.HasAttributes) {
				this.Document.renderer.ReadCoreAttributes(core);
                this.Document.renderer.ReadConditionalAttributes(conditional);
				this.Document.renderer.ReadAnimationValues(paintAttributes);
				this.Document.renderer.ReadAnimationEvents(rectangleAttributes);
 
				// qName holds the current attribute's value, not its name.
				string qName = "";
				// Only externalResourcesRequired, additive, accumulate, attributeName, attributeType
				// and type are handled here.
				while (reader.MoveToNextAttribute()) {
					// reader.Name is the qualified name, so a prefixed attribute falls through the
					// switch unread.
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
					case "type":
						type = new TransformTypeAttribute(Document, qName);
						break;
					case "attributeName":
						attributeName = new Dalronia.Xml.StringAttribute(Document, qName);
						break;
					case "attributeType":
						attributeType = new AttributeTypeAttribute(Document, qName);
						break;
					}
				}
                // Lets xlink read its own attributes from the same reader after the loop.
                xlink.ReadAttributes(reader);

				// Returns from the last attribute to the element node so that IsEmptyElement below
				// reports on the element itself.
				reader.MoveToElement();
			}

			// An empty element has no children or end tag, so the child loop must not run.
			if (!reader.IsEmptyElement) {
				// Stops at the animateTransform end tag or at end of input; nodes whose local name
				// is not desc, title or metadata are skipped.
				while (reader.Read()
                    && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("animateTransform"))) {
					switch (reader.LocalName) {
					case "desc":
						// Replaces any desc read earlier; the same holds for title and metadata
						// below.
						descElement = new DescElement(Document, reader);
						break;
					case "title":
						titleElement = new SvgTitle(Document, reader);
						break;
					case "metadata":
						metadataElement = new MetadataElement(Document, reader);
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

		/**
		 * Attribute : type
		 */
		public TransformTypeAttribute GetTypeAttribute() {
			return type;
		}

		protected override void Initialize() {
			// Sets this class's element type code; the other animate classes in this namespace set
			// 7 and 9.
			this.ElementTypeCode = 8;

			core = new CoreAttributes();
            conditional = new ConditionalAttributes();
			paintAttributes = new PaintAttributes();
			rectangleAttributes = new RectangleAttributes();

			// Slots start empty, so the Has properties report false until a child is read.
			titleElement = null;
			descElement = null;
			metadataElement = null;

			externalResources = new Dalronia.Xml.BooleanAttribute(Document);
			xlink = new Dalronia.Xml.XlinkAttribute(Document);

			attributeName = new Dalronia.Xml.StringAttribute(Document);
			attributeType = new AttributeTypeAttribute(Document);

			additive = new AdditiveAttribute(Document);
			accumulate = new AccumulateAttribute(Document);

			// Every attribute field gets a default object here, so the getters and ToString never
			// see null after Initialize.
			type = new TransformTypeAttribute(Document);
		}

		public override string ToString() {
			// Builds the dump by concatenation: a 40-dash rule, the names of the children present,
			// the attribute groups, and then each present child's ToString.
			string sb = "";
			sb += "\n";
			for (int i = 0; i < 40; i++) {
				sb += "-";
			}
			sb += "\n";
			sb += "\nObj: svg:animateTransform.\nNest:";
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
			sb += attributeType.ToString();

			sb += "\n\nSVG.AnimationAddtion.attrib: ";
			sb += additive.ToString();
			sb += accumulate.ToString();
			// type is appended at the end of the additive group, without a label of its own.
			sb += type.ToString();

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
