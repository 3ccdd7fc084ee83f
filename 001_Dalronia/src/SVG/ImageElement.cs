/*
 * Parses an SVG image element from an XmlReader and keeps its attributes, descriptive children and
 * animations. Initialize first gives every attribute a default object, so the getters return
 * non-null values even when an attribute is absent; transform and href are the exceptions.
 * ReadAttributes records the source line and lets the document's renderer fill the shared
 * attribute holders. It also reads the image-specific attributes itself and throws for an element
 * that lacks width or height or uses an unsupported preserveAspectRatio. Child desc, title,
 * metadata and animation elements go into separate lists, which the Has, Count and Get helpers and
 * ToString expose.
 */
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	using UnsupportedFeatureException = Dalronia.Xml.SvgException;
	using FilterAttribute = Dalronia.SVG.UrlOrNoneAttribute;
	using XLinkEmbedAttribute = Dalronia.Xml.StringAttribute;
	using XLinkHrefAttribute = Dalronia.Xml.UrlAttribute;
using ColorAttribute = Dalronia.Xml.XmlColorAttribute;
    internal class ImageElement : SvgElementBase, IXmlElement
    {
        #region var
        private CursorAttribute cursor;
        private PairedAttributeHolder clip;
        /// <summary>
        /// This public field and the Color property expose the same FillAndStrokeStyle object,
        /// which ReadPaintAttributes receives during parsing.
        /// </summary>
        public FillAndStrokeStyle ColorValue;
        /// <summary>
        /// Both positions stay at -1 when the reader provides no line information.
        /// </summary>
        private int linePosition = -1;
        private int lineNumber = -1;
        private ArrayList titles;
        private ArrayList descriptions;
        private ArrayList metadata;
        private ArrayList animations;
        private XLinkEmbedAttribute xLinkEmbed;
        private StyleContainer style;
        private RenderingSet rendering;
        private LengthTriple lengths;
        private ColorProfileAttribute colorProfile;
        private GradientTransform transform;
        private XLinkHrefAttribute href;
        private ColorAttribute color;
        private ClipAttribute clipRegion;
        private PresentationAttributes presentation;
        private OverflowAttribute overflow;
        private ElementListHolder elementList;
        private FilterAttribute filter;
        private PreserveAspectRatioAttribute preserveAspectRatio;
        private Dalronia.Xml.BooleanAttribute externalResourcesRequired;
        private CoordinateAttribute x;
        private CoordinateAttribute y;
        private SizeAttribute width;
        private SizeAttribute height;
        #endregion

		#region const
        public ImageElement( SvgElement document ): base( document ){}
        public ImageElement(SvgElement document, System.Xml.XmlReader reader)
            : base(document, reader) { }
        #endregion

        #region public
        public PairedAttributeHolder Clip { get { return clip; } }
        public CoreAttributes CoreAttributes { get { return this.coreAttributes; } }
        public XLinkHrefAttribute HrefAttribute { get { return href; } }
        public ElementListHolder PaintAttributes { get { return elementList; } }
        /// <summary>
        /// Declared here among the properties, but created in Initialize like the other holders.
        /// </summary>
        private CoreAttributes coreAttributes;
        public FillAndStrokeStyle Color { get { return ColorValue; } }
        #endregion


		#region override
        protected override void ReadAttributes(System.Xml.XmlReader reader)
        {
            // Line data is read while the reader is still on the element node; after
            // MoveToNextAttribute, IXmlLineInfo would report an attribute's position instead.
            System.Xml.IXmlLineInfo lineInfo = reader as System.Xml.IXmlLineInfo;
			if(lineInfo != null && lineInfo.HasLineInfo())
			{
				lineNumber = lineInfo.LineNumber;
				linePosition = lineInfo.LinePosition;
			}

            if (!reader.LocalName.Equals("image"))
                Document.AddError("svg:image is called incorrectly");
            // The renderer calls and the width, height and preserveAspectRatio checks all sit
            // inside this block, so an image element with no attributes at all skips them.
            if(reader.HasAttributes)
            {
				Document.renderer.LoadStyleOverrides(style);
				Document.renderer.ReadOpacityAttributes(lengths);
				Document.renderer.ReadCoreAttributes(coreAttributes);
                Document.renderer.ReadFocusEvents(presentation);
				Document.renderer.ReadRenderingAttributes(rendering);
				Document.renderer.ReadClipAttributes(clip);
                Document.renderer.ReadMaskAttribute(elementList);
				Document.renderer.ReadPaintAttributes(ColorValue);
				string value = "";
				bool hasWidth; bool hasHeight; bool aspectRatioSupported;
				// aspectRatioSupported is set to false in the loop when preserveAspectRatio is
				// neither "none" nor "xMidYMid meet" (the image is drawn stretched onto its box), so
				// the unsupported-feature throw below is reached. Without the attribute, it keeps its
				// "xMidYMid meet" default.
				hasWidth = hasHeight = false; aspectRatioSupported = true;
                // Attribute names are compared as written, prefix included, so href matches only
                // when it is bare or carries exactly the xlink prefix.
                while (reader.MoveToNextAttribute())
				{
					string attributeName = reader.Name;
					value = reader.Value;
					switch (attributeName)
					{
						case "xlink:href":
						case "href":
							this.href = new XLinkHrefAttribute(Document, value);
							break;
						case "clip":
							clipRegion = new ClipAttribute( Document, value);
							break;
						case "overflow":
							overflow = new OverflowAttribute(Document, value);
							break;
						case "color":
							color = new ColorAttribute(Document, value);
							break;
						case "color-profile":
							colorProfile = new ColorProfileAttribute(Document, value);
							break;
						case "filter":
							filter = new FilterAttribute(Document, value);
							break;
						case "cursor":
							cursor = new CursorAttribute(Document, value);
							break;
						case "xLinkEmbed":
							xLinkEmbed = new XLinkEmbedAttribute(Document, value);
							break;
						case "externalResourcesRequired":
							externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document, value);
							break;
						case "x":
							x = new CoordinateAttribute(Document, value);
							break;
						case "y":
							y = new CoordinateAttribute(Document, value);
							break;
						case "width":
							width = new SizeAttribute(Document, value);
							hasWidth = true;
							break;
						case "height":
							height = new SizeAttribute(Document, value);
							hasHeight = true;
							break;
						case "preserveAspectRatio":
							preserveAspectRatio = PreserveAspectRatioAttribute.Create(Document, value);
							// Example: "none" gives true, "xMidYMid meet" gives true, and
							// "xMidYMid slice" gives false because Slice is set.
							aspectRatioSupported = preserveAspectRatio.Value == PreserveAspectRatioAttribute.None ||
								(preserveAspectRatio.Value == PreserveAspectRatioAttribute.XMidYMid && !preserveAspectRatio.Slice);
							break;
						case "transform":
							transform = new GradientTransform(Document, value);
							break;
					}
				}
				// Width is checked before height, so an element missing both reports only width.
				// All three throws are SvgException, since UnsupportedFeatureException is an alias
				// for it.
				if(!hasWidth)
					throw new SvgException("There is no width attribute in the svg:image");
				if(!hasHeight)
					throw new SvgException("There is no height attribute in the svg:image");
				if(!aspectRatioSupported)
					throw new UnsupportedFeatureException("preserveAspectRatio does not equal 'xMidYMid meet' in the svg:image");
				// Moves the reader back to the element node so that IsEmptyElement below reflects
				// the element and not its last attribute.
				reader.MoveToElement();
			}
            if (!reader.IsEmptyElement)
            {
                // Reads until the first end tag named image. Nodes whose names match no case are
                // read past without being stored.
                while (reader.Read() && !(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.Equals("image")))
                {
                    switch (reader.LocalName)
					{
						case "desc":
							descriptions.Add(new DescElement(this.Document, reader));
							break;
						case "title":
							titles.Add(new SvgTitle(this.Document, reader));
							break;
						case "metadata":
							metadata.Add(new MetadataElement(this.Document, reader));
							break;
						case "animate":
							animations.Add(new SvgAnimateElement(this.Document, reader));
							break;
						case "animateColor":
							animations.Add(new AnimateColorElement(this.Document, reader));
							break;
						case "animateTransform":
							animations.Add(new AnimateTransformElement(this.Document, reader));
							break;
						case "animateMotion":
							animations.Add(new AnimateMotionElement(this.Document, reader));
							break;
						case "set":
							animations.Add(new SetElement(this.Document, reader));
							break;
					}

                }
            }
            // Registered after the children are read, under the id that ReadCoreAttributes filled.
            // When the element has no attributes, that holder keeps its Initialize default.
            this.Document.RegisterId( CoreAttributes.Id.Value, this );
        }
		/// <summary>
		/// Every attribute gets a default object here, so ReadAttributes only replaces those
		/// actually present. Transform is left null, and ToString prints it only when it has been
		/// set.
		/// </summary>
		protected override void Initialize()
		{
			this.ElementTypeCode = 12;
			coreAttributes = new CoreAttributes();
			style = new StyleContainer();
			presentation = new PresentationAttributes();
			rendering = new RenderingSet();
			lengths = new LengthTriple();
			clip = new PairedAttributeHolder();
            elementList = new ElementListHolder();
			ColorValue = new FillAndStrokeStyle();
			titles = new ArrayList();
			descriptions = new ArrayList();
			metadata = new ArrayList();
			animations = new ArrayList();
			clipRegion = new ClipAttribute( this.Document );
			overflow = new OverflowAttribute( this.Document );
			color = new ColorAttribute( this.Document );
			colorProfile = new ColorProfileAttribute( this.Document );
			filter = new FilterAttribute( this.Document );
            cursor = new CursorAttribute( this.Document );
			xLinkEmbed = new XLinkEmbedAttribute( this.Document );
			externalResourcesRequired = new Dalronia.Xml.BooleanAttribute( this.Document );
			x = new CoordinateAttribute( this.Document );
			y = new CoordinateAttribute( this.Document );
			width = new SizeAttribute( this.Document );
			height = new SizeAttribute( this.Document );
			// This default passes the aspect ratio check in ReadAttributes, so an image that
			// leaves the attribute out is accepted.
			preserveAspectRatio = PreserveAspectRatioAttribute.Create( this.Document , "xMidYMid meet" );
			transform = null;
		}
        #endregion


        #region public properties
        public int LinePosition
		{
			get
			{
				return linePosition;
			}
		}
		public int LineNumber
		{
			get
			{
				return lineNumber;
			}
		}
		#endregion

        #region public
        /// <summary>
        /// Builds a multi-line dump: a 40-dash rule, the counts of the nested lists that are
        /// non-empty, each attribute's own ToString, and then every title, description, metadata
        /// entry and numbered animation.
        /// </summary>
        public override string ToString()
		{
			string s = (string)"";
			s += "\n";
			for (int j =0; j< 40 ; j++)
				s += "-";
			s += "\n";
			s	+= "\nObj: svg:image.\n" +
					"Nest:";
			if (this.HasTitles())
				s	+= "\ntitle(" + TitleCount() + ")";
			if (this.HasDescriptions())
				s	+= "\ndesc(" + DescriptionCount() + ")";
			if (this.HasMetadata())
				s	+= "\nmetadata(" + MetadataCount() + ")";
			if (this.HasAnimations())
				s	+= "\nanimation(" + AnimationCount() + ")";
			s	+= "\n\nSVG.Viewport.attrib: ";
			s	+= clipRegion.ToString();
			s	+= overflow.ToString();
			s	+= "\n     color: " + color.ToString();
			s	+= colorProfile.ToString();
			s	+= "\n     filter: " + filter.ToString();
			s	+= cursor.ToString();
			s	+= "\n     xLinkEmbed: " + xLinkEmbed.ToString() + "";
			s	+= "\n\nSVG.External.attrib: ";
			s	+= "\n      externalResourcesRequired: " + (externalResourcesRequired.ToString() + "");
			s	+= "\n      x: " + (x.ToString() + "");
			s	+= "\n      y: " + (y.ToString() + "");
			s	+= "\n      width: " + (width.ToString() + "");
			s	+= "\n      heigth: " + (height.ToString() + "");
			s	+= "\n      preserveAspectRatio: " + (preserveAspectRatio.ToString() + "");
			if (transform != null)
				s	+= transform.ToString();
			int k;
			for (k = 0; k < this.TitleCount(); k++ )
				s	+= this.GetTitle(k).ToString();
			for (k = 0; k < this.DescriptionCount(); k++ )
				s	+= this.GetDescription(k).ToString();
			for (k = 0; k < this.MetadataCount(); k++ )
				s	+= this.GetMetadata(k).ToString();
			if (this.HasAnimations())
			{
				int length = this.AnimationCount();
				// Each animation line is prefixed with its zero-based index, for example "\n0"
				// before the first one.
				for (k = 0; k < length; k++)
					s	+= "\n" + k + this.GetAnimation(k).ToString();
			}

			return s;
		}
        #endregion

        #region private
        /// <summary>
        /// Each Has helper returns true only when its list exists and holds at least one item. The
        /// Count and Get helpers assume Initialize has created the list, and each Get casts the
        /// stored object to that list's element type.
        /// </summary>
        public bool HasTitles()
		{
			return ((this.titles != null) && !(0 >= this.TitleCount()));
		}
		public IEnumerator GetTitleEnumerator()
		{
			return this.titles.GetEnumerator();
		}
		public int TitleCount()
		{
			return this.titles.Count;
		}
		public SvgTitle GetTitle(int position)
		{
			return (SvgTitle)this.titles[position];
		}
		public bool HasDescriptions()
		{
			return ((this.descriptions != null) && !(0 >= this.DescriptionCount()));
		}
		public IEnumerator GetDescriptionEnumerator()
		{
			return this.descriptions.GetEnumerator();
		}
		public int DescriptionCount()
		{
			return this.descriptions.Count;
		}
		public DescElement GetDescription(int position)
		{
			return (DescElement)this.descriptions[position];
		}
		public bool HasMetadata()
		{
			return ((this.metadata != null) && !(0 >= this.MetadataCount()));
		}
		public IEnumerator GetMetadataEnumerator()
		{
			return this.metadata.GetEnumerator();
		}
		public int MetadataCount()
		{
			return this.metadata.Count;
		}
		public MetadataElement GetMetadata(int position)
		{
			return (MetadataElement)this.metadata[position];
		}
		public bool HasAnimations()
		{
			return ((this.animations != null) && !(0 >= this.AnimationCount()));
		}
		public IEnumerator GetAnimationEnumerator()
		{
			return this.animations.GetEnumerator();
		}
		public int AnimationCount()
		{
			return this.animations.Count;
		}
		/// <summary>
		/// Animations are built from five different element classes, so they are returned as
		/// SvgElementBase.
		/// </summary>
		public SvgElementBase GetAnimation(int position)
		{
			return (SvgElementBase)this.animations[position];
		}
		public ColorAttribute GetColorAttribute()
		{
			return color;
		}
		public ClipAttribute GetClipPathAttribute()
		{
			return clipRegion;
		}
		public OverflowAttribute GetOverflowAttribute()
		{
			return overflow;
		}
		public LengthTriple Opacity { get { return lengths; } }
		public ColorProfileAttribute GetColorProfileAttribute()
		{
			return colorProfile;
		}
		public FilterAttribute GetFilterAttribute()
		{
			return filter;
		}
		public CursorAttribute GetCursorAttribute()
		{
			return cursor;
		}
		public XLinkEmbedAttribute GetXLinkEmbedAttribute()
		{
			return xLinkEmbed;
		}
		public Dalronia.Xml.BooleanAttribute GetExternalResourcesAttribute()
		{
			return externalResourcesRequired;
		}
		public CoordinateAttribute GetXAttribute()
		{
			return x;
		}
		public CoordinateAttribute GetYAttribute()
		{
			return y;
		}
		public SizeAttribute GetWidthAttribute()
		{
			return width;
		}
		public SizeAttribute GetHeight()
		{
			return height;
		}
		public PreserveAspectRatioAttribute GetAspectRatioAttribute()
		{
			return preserveAspectRatio;
		}
		public GradientTransform Transform { get { return transform; } }
        #endregion

        #region IXmlElement
        /// <summary>
        /// These IXmlElement members return null or do nothing; the parsed data is reached through
        /// the getters above.
        /// </summary>
        public Dalronia.Xml.IXmlElement Parent { get { return null; } }
        public Dalronia.Xml.IXmlElement CreateElement(Dalronia.Xml.IAttributeCollection attributes, System.Collections.IList contents, ProgressTracker progress) { return null; }
        public Dalronia.Xml.IAttributeCollection Attributes {get{return null;}set{}}
        public System.Collections.IList Contents { get { return null; } }
        public PropertyName Name { get { return null; } }
        public Dalronia.Xml.IDocumentElement Owner { get { return null; } }
        public void Load(IList contents, Dalronia.Xml.ElementTree.Element parent, object state, Dalronia.Xml.Parsing.IParserContext stage) { }
        #endregion
    }
}
