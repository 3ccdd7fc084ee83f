/*
 * Parses an svg:animateMotion element from an XmlReader. It keeps the attributes, any number of
 * title, desc and metadata children in document order, and at most one mpath child. Initialize
 * creates the attribute defaults and three empty lists. ReadAttributes passes the holders to the
 * document renderer, replaces the defaults for recognized attributes, reads xlink, rejects an
 * origin other than default, and then collects children until the animateMotion end tag. The
 * count, index and enumerator accessors read those lists, and ToString reports counts before
 * dumping every child.
 */
namespace Dalronia.SVG {
	using System;
	using System.Xml;
	using System.Collections;
    using Dalronia.Xml;

	/// <summary>
	///
	/// <p>AnimateMotionElement provides methods for handling
	/// animateMotion elements.</p>
	///
	/// <p>
	/// Defines how an element moves along a motion path.
	/// </p>
	///
	/// <p>
	/// <code>&lt;!ELEMENT animateMotion (mpath ?, (desc|title|metadata)*)></code>
	/// </p>
	///
	/// <p>See SVG 1.0: 7.10 The animateMotion element</p>
	///
	/// <a href="http://www.w3.org/TR/SVG/animate.html#AnimateMotionElement">WebSite</a>
	/// <a href="http://www.w3.org/TR/SVG/svgdtd.html">DTD</a>
	/// </summary>
	internal class AnimateMotionElement : SvgElementBase {
        /// <summary>
        /// Holders filled by the document renderer at the start of ReadAttributes; Initialize
        /// creates them, and no getter here exposes them.
        /// </summary>
        private CoreAttributes core;
		private ConditionalAttributes conditional;
        private RectangleAttributes rectangleAttributes;
		private PaintAttributes paintAttributes;

		/**
		 * Nested Element Support
		 * 
		 * <p>
		 * <code> animateMotion= EMPTY | ( metadataElements | [ mpathElement ] 
		 * ) | ( mpathElement [ descriptionElements ] )
		 * </code>
		 * </p>
		 */

		private System.Collections.ArrayList titles = null;
		/// <summary>
		/// Each matching child is appended, so repeated titles, descs or metadata are all kept in
		/// the order read. Initialize creates these lists, and they must exist before
		/// ReadAttributes adds to them.
		/// </summary>
		private System.Collections.ArrayList descs = null;
		private System.Collections.ArrayList metadatas = null;

		/// <summary>
		/// Only one mpath is kept: a later mpath child replaces an earlier one, and null means none
		/// was read.
		/// </summary>
		protected MotionPathElement mpathElement = null;

		private Dalronia.Xml.BooleanAttribute externalResources;
		private Dalronia.Xml.XlinkAttribute xlink;

		private AdditiveAttribute additive;
		private AccumulateAttribute accumulate;

		/// <summary>
		/// Like the other attributes, this starts as a default from Initialize and is replaced by a
		/// new object built from the attribute value when present.
		/// </summary>
		private KeyPointsAttribute keyPoints;

		private Dalronia.Xml.StringAttribute path;

		private RotateAttribute rotate;

		/// <summary>
		/// origin starts as the string default in Initialize, and ReadAttributes throws for any
		/// other value.
		/// </summary>
		private Dalronia.Xml.StringAttribute origin;

		/**
		 * Constructor
		 * 
		 * @param document
		 */
		public AnimateMotionElement(SvgElement document) : base(document) {
		}

		/**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 */
		public AnimateMotionElement(SvgElement document, XmlReader reader) : base(document, reader) {
		}

		/**
		 * Constructor
		 * 
		 * @param document
		 * @param reader
		 * @param name
		 */
		public AnimateMotionElement(SvgElement document, XmlReader reader, string name) : base(document, reader, name) {
		}

		/// <summary>
		/// Expects the reader on the animateMotion start element; a wrong name only records an
		/// error. Initialize must have run first, since xlink and the child lists are used without
		/// null checks.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader) {
			if (!reader.LocalName.Equals("animateMotion")) {
				this.Document.AddError("svg:animateMotion is called incorrectly");
			}

			// For an element without attributes this block is skipped, including the origin check,
			// and all defaults remain.
			if (reader.HasAttributes) {
				this.Document.renderer.ReadCoreAttributes(core);
                this.Document.renderer.ReadConditionalAttributes(conditional);
				this.Document.renderer.ReadAnimationEvents(rectangleAttributes);
				this.Document.renderer.ReadAnimationValues(paintAttributes);

				// qName holds the current attribute's value, not its name.
				string qName = "";
				while (reader.MoveToNextAttribute()) {
					// reader.Name is the qualified name, so prefixed attributes and names not
					// listed fall through the switch unread.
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
					case "keyPoints":
						keyPoints = new KeyPointsAttribute(Document, qName);
						break;
					case "path":
						path = new Dalronia.Xml.StringAttribute(Document, qName);
						break;
					case "rotate":
						rotate = new RotateAttribute(Document, qName);
						break;
					case "origin":
						origin = new Dalronia.Xml.StringAttribute(Document, qName);
						break;
					}
				}
				// Lets xlink read its own attributes from the same reader once the loop is done.
				xlink.ReadAttributes(reader);
				
				// An absent origin keeps default from Initialize and passes. For example,
				// origin="auto" is not equal to default and throws SvgException. The comparison is
				// case-sensitive, so Default also throws.
				if(origin != null && origin.Value != null)
				{
					if(!origin.Value.Equals("default"))
						throw new Dalronia.Xml.SvgException("origin does not equal 'default' in the svg:animateMotion element");
				}

				// Returns from the last attribute to the element node so that IsEmptyElement below
				// reports on the element itself.
				reader.MoveToElement();
			}

			// An empty element has no children or end tag, so the child loop must not run.
			if (!reader.IsEmptyElement) {
				// Stops at the animateMotion end tag or at end of input; nodes with other local
				// names are ignored.
				while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("animateMotion"))) {
					switch (reader.LocalName) {
					case "desc":
						descs.Add(new DescElement(Document, reader));
						break;
					case "title":
						titles.Add(new SvgTitle(Document, reader));
						break;
					case "metadata":
						metadatas.Add(new MetadataElement(this.Document, reader));
						break;
					case "mpath":
						// Replaces any mpath read earlier in the same element.
						mpathElement = new MotionPathElement(Document, reader);
						break;
					}
				}
			}
		}

		/**
		 * <p>
		 * The title elements associated with this element
		 * </p>
		 */
		public bool HasTitles() {
			// Checks for null before counting, so it returns false rather than throwing if the
			// list was never created; the count, enumerator and index accessors make no such
			// check.
			return titles != null && !(0 == this.GetTitleCount());
		}

		/// <summary>
		/// Returns an ArrayList enumerator, which becomes invalid if the list changes during
		/// enumeration.
		/// </summary>
		public IEnumerator GetTitleEnumerator() {
			return titles.GetEnumerator();
		}

		public int GetTitleCount() {
			return titles.Count;
		}

		/// <summary>
		/// position is zero-based and must be below GetTitleCount, or ArrayList throws
		/// ArgumentOutOfRangeException. The cast holds because ReadAttributes only adds SvgTitle
		/// objects to this list.
		/// </summary>
		public SvgTitle GetTitleAt(int position) {
			return (SvgTitle) titles[position];
		}

		/**
		 * <p>
		 * The desc elements associated with this element
		 * </p>
		 */
		public bool HasDescs() {
			return descs != null && !(0 == this.GetDescCount());
		}

		public IEnumerator GetDescEnumerator() {
			return descs.GetEnumerator();
		}

		public int GetDescCount() {
			return descs.Count;
		}

		/// <summary>
		/// Same rules as GetTitleAt: zero-based, below GetDescCount, and only DescElement objects
		/// are stored.
		/// </summary>
		public DescElement GetDescAt(int position) {
			return (DescElement) descs[position];
		}

		/**
		 * <p>
		 * The metadata elements associated with this element
		 * </p>
		 */
		public bool HasMetadatas() {
			return metadatas != null && !(0 == this.GetMetadataCount());
		}

		public IEnumerator GetMetadataEnumerator() {
			return metadatas.GetEnumerator();
		}

		public int GetMetadataCount() {
			return metadatas.Count;
		}

		public MetadataElement GetMetadataAt(int position) {
			// Same rules as GetTitleAt: zero-based, below GetMetadataCount, and only
			// MetadataElement objects are stored.
			return (MetadataElement) metadatas[position];
		}

		/**
		 * <p>
		 * The mpath element associated with this element
		 * </p>
		 * 
		 * @return a mpath Element object
		 */
		public bool HasMpath {
			get {
				return (null != mpathElement);
			}
		}

		public MotionPathElement GetMpath() {
			// Returns null when HasMpath is false.
			return mpathElement;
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
		 * Attribute : additive
		 */
		public AdditiveAttribute GetAdditiveAttribute() {
			return additive;
		}

		/**
		 * Attribute : accumulate
		 */
		public AccumulateAttribute GetAccumulateAttribute() {
			return accumulate;
		}

		/**
		 * Attribute : keyPoints
		 */
		public KeyPointsAttribute GetKeyPointsAttribute() {
			return keyPoints;
		}

		/**
		 * Attribute : path
		 */
		public Dalronia.Xml.StringAttribute GetPathAttribute() {
			return path;
		}

		/**
		 * Attribute : rotate
		 */
		public RotateAttribute GetRotateAttribute() {
			return rotate;
		}

		/**
		 * Attribute : origin
		 */
		public Dalronia.Xml.StringAttribute GetOriginAttribute() {
			return origin;
		}

		protected override void Initialize() {
			// Sets this class's element type code; the other animate classes in this namespace set
			// 7 and 8.
			this.ElementTypeCode = 9;

			core = new CoreAttributes();
            conditional = new ConditionalAttributes();
			rectangleAttributes = new RectangleAttributes();
			paintAttributes = new PaintAttributes();

			// The lists start empty, so the Has methods return false until children are read.
			titles = new ArrayList();
			descs = new ArrayList();
			metadatas = new ArrayList();
			mpathElement = null;

			externalResources = new Dalronia.Xml.BooleanAttribute(Document);
			xlink = new Dalronia.Xml.XlinkAttribute(Document);

			additive = new AdditiveAttribute(Document);
			accumulate = new AccumulateAttribute(Document);

			keyPoints = new KeyPointsAttribute(Document);

			path = new Dalronia.Xml.StringAttribute(Document);

			rotate = new RotateAttribute(Document);

			// default is the only origin value that the check in ReadAttributes accepts.
			origin = new Dalronia.Xml.StringAttribute(Document, "default");
		}

		public override string ToString() {
			// Builds the dump by concatenation; nested children are reported with counts, so two
			// desc children appear as desc(2).
			string sb = "";
			sb += "\n";
			for (int i = 0; i < 40; i++) {
				sb += "-";
			}
			sb += "\n";
			sb += "\nObj: svg:animateMotion.\nNest:";
			if (this.HasTitles()) {
				sb += "\ntitle(" + GetTitleCount() + ")";
			}
			if (this.HasDescs()) {
				sb += "\ndesc(" + GetDescCount() + ")";
			}
			if (this.HasMetadatas()) {
				sb += "\nmetadata(" + GetMetadataCount() + ")";
			}
			if (this.HasMpath) {
				sb += "\nmPath";
			}
			sb += "\n\nSVG.External.attrib: ";
			sb += "\n      externalResourcesRequired: " + externalResources.ToString();

			sb += "\n\nSVG.Animation.attrib: ";
			sb += "\n     xlink: " + xlink.ToString();

			sb += "\n\nSVG.AnimationAddtion.attrib: ";
			sb += additive.ToString();
			sb += accumulate.ToString();
			sb += keyPoints.ToString();
			sb += "\n     path: " + path.ToString();
			sb += rotate.ToString();
			sb += "\n     origin: " + origin.ToString();

			// Children are dumped grouped by kind: all titles, then descs, then metadata, then the
			// mpath if present, whatever their order in the source.
			for (int i = 0; i < GetTitleCount(); i++) {
				sb += GetTitleAt(i).ToString();
			}
			for (int i = 0; i < GetDescCount(); i++) {
				sb += GetDescAt(i).ToString();
			}
			for (int i = 0; i < GetMetadataCount(); i++) {
				sb += GetMetadataAt(i).ToString();
			}
			if (this.HasMpath) {
				sb += mpathElement.ToString();
			}

			return sb;
		}
	}
}
