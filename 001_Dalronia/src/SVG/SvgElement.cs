/*
 * Loads an SVG root element and everything under it into an object tree, either straight from XML
 * or after running an XSLT stylesheet over the source. ParseContent reads the root's attribute
 * groups and sizing attributes, then walks the children, building one element object per
 * recognised tag, sending gradients and patterns to a separate paint-server list and skipping
 * unknown tags. The instance is shared by every child element as their document: it holds the id
 * table, the CSS class collection, the style-result stack driven by BeginContext and EndContext,
 * and the per-font character counts recorded through CountCharacter. The XSLT constructors log
 * failures through AddError instead of throwing them.
 */
using System;
using System.EnterpriseServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Drawing.Fonts;

using Dalronia.Css;
using Dalronia.Core;

namespace Dalronia.SVG {
	using XmlValidationException = Dalronia.Xml.SvgException;
	using VersionAttribute = Dalronia.Xml.StringAttribute;
	using UriAttribute = Dalronia.Xml.UrlAttribute;
	using AspectRatio = Dalronia.SVG.PreserveAspectRatioAttribute;
	using BoolAttribute = Dalronia.Xml.BooleanAttribute;
	/// <summary>
	/// Root document object; child elements receive it as their document and call back into it for
	/// ids, styles, context and logging.
	/// </summary>
	internal class SvgElement : XmlLoader {
		/// <summary>
		/// Filled by ParseContent from the style result's viewBoxWidth and viewBoxHeight, falling
		/// back to the width and height attributes and then to 100, so once parsing has reached
		/// that step they are never zero.
		/// </summary>
		private double viewBoxHeight;
		private double viewBoxWidth;
		internal SvgAttributeReader renderer;
		private CoreAttributes coreAttributes;
		private ConditionalAttributes conditional;
		private StyleContainer styleSettings;
		private PairedAttributeHolder clipSettings;
		private ElementListHolder sizeSettings;
		private EmptyContextOne filterSettings;
		private PresentationAttributes cursorSettings;
		private EmptyContextTwo cursorStyle;
		private BoolAttribute sourceAttribute;
		/// <summary>
		/// Set only inside the width or height attribute branch and only when the value has no
		/// percent sign, so the 100% defaults never set them.
		/// </summary>
		private bool hasExplicitWidth;
		private bool hasExplicitHeight;
		private LengthTriple animations;
		private ViewBoxAttribute viewBox;
		/// <summary>
		/// Non-paint-server children in document order; gradients and patterns go to paintServers
		/// instead.
		/// </summary>
		private ArrayList childElements;
		private AspectRatio preserveAspectRatio;
		private UriAttribute xmlns;
		private CoordinateAttribute x;
		private CoordinateAttribute y;
		private SizeAttribute width;
		private SizeAttribute height;
		private ZoomAndPanAttribute zoomAndPan;
		private VersionAttribute version;
		private StringAttribute baseProfile;
		private StringAttribute contentScriptType;
		private StringAttribute contentStyleType;
		/// <summary>
		/// Id to element table; the first registration of an id wins, both in RegisterId and in the
		/// nested-svg merge.
		/// </summary>
		private Hashtable ids;
		private Dalronia.Css.CssClassCollection classes = new Dalronia.Css.CssClassCollection();
		/// <summary>
		/// Maps each font to a table of character code to occurrence count, filled by
		/// CountCharacter.
		/// </summary>
		private Hashtable charUsage = new Hashtable();
		/// <summary>
		/// Fonts in the order CountCharacter first saw them, with no duplicates.
		/// </summary>
		private ArrayList usedFonts = new ArrayList();
		private ArrayList paintServers = new ArrayList();
		/// <summary>
		/// Null when the context given at construction is not an SvgOptions.
		/// </summary>
		public SvgOptions Host {
			get { return (context as SvgOptions); }
		}

		/// <summary>
		/// A null element is ignored. Gradients are stored as GradientElement, and any other
		/// element is stored through an as-cast to PatternElement.
		/// </summary>
		internal void AddPaintServer(SvgElementBase element) {
			if(element == null) {
				return;
			}
			if(element is GradientElement) {
				paintServers.Add(element as GradientElement);
				return;
			}
			paintServers.Add(element as PatternElement);
		}

		public ArrayList PaintServers {
			get { return paintServers; }
		}

		/// <summary>
		/// Returns the PresentationAttributeParser created in InitializeContents, the stack that
		/// BeginContext and EndContext push and pop.
		/// </summary>
		public PresentationAttributeParser GetResult() {
			return result as PresentationAttributeParser;
		}

		public SvgElement(XmlReader reader, object context, Dalronia.Core.ProgressTracker progress) : base(reader, context, progress) {

		}

		public SvgElement(XmlReader reader, object context, Dalronia.Core.ProgressTracker progress, Dalronia.Css.CssClassCollection classes) : base(reader, context, progress, classes) {

		}

		public SvgElement(Stream stream, object context, Dalronia.Core.ProgressTracker progress) : base(stream, context, progress) {

		}

		public SvgElement(string fileName, object context, Dalronia.Core.ProgressTracker progress) : base(fileName, context, progress) {

		}

		/// <summary>
		/// Runs the XSLT over the XML stream and parses the output. The XML is read with DTD
		/// parsing on and a null resolver, so external references in it are not fetched, while Load
		/// is given an XmlUrlResolver for the stylesheet's own references. Any failure is logged
		/// through AddError instead of propagating, including the SvgException that ParseContent
		/// throws for bad content types.
		/// </summary>
		public SvgElement(Stream XSLT, Stream XML, Dalronia.Drawing.Fonts.FontConfig config, Dalronia.Core.ProgressTracker progress) : base(config, progress) {
			// Must run before ParseContent, which relies on the id table, the child list and the
			// attribute holders created here.
			InitializeContents();
			try {
				XslTransform xslTransform = new XslTransform();
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
				xmlReaderSettings.DtdProcessing = DtdProcessing.Parse;
				xmlReaderSettings.XmlResolver = null;
				XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(XML, xmlReaderSettings));
				XmlUrlResolver xmlUrlResolver = new XmlUrlResolver();
				xslTransform.Load(XmlReader.Create(XSLT, xmlReaderSettings), xmlUrlResolver, new System.Security.Policy.Evidence());
				XmlReader reader = xslTransform.Transform(xPathDocument, new XsltArgumentList(), xmlUrlResolver);
				ParseContent(reader);
			} catch(XsltCompileException xsltCompileException) {
				AddError("XSL transformation failed: incorrect XSL or XML file" + xsltCompileException.Message);
			} catch(XmlException xmlException) {
				AddError("Parsing failed: incorrect XML file" + xmlException.Message);
			} catch(System.Exception exception) {
				AddError(exception.Message);
			}
		}

		/// <summary>
		/// Same pipeline as the stream overload, but it opens both files by path. Each reader is
		/// disposed once the document is built or the stylesheet is loaded, and ParseContent then
		/// consumes the transform's output reader.
		/// </summary>
		public SvgElement(string xslPath, string xmlPath, object context, Dalronia.Core.ProgressTracker progress) : base(context, progress) {
			InitializeContents();
			try {
				XslTransform xslTransform = new XslTransform();
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
				xmlReaderSettings.DtdProcessing = DtdProcessing.Parse;
				xmlReaderSettings.XmlResolver = null;
				XPathDocument xPathDocument;
				using(XmlReader xmlReader = XmlReader.Create(xmlPath, xmlReaderSettings)) {
					xPathDocument = new XPathDocument(xmlReader);
				}
				XmlUrlResolver xmlUrlResolver = new XmlUrlResolver();
				using(XmlReader xslReader = XmlReader.Create(xslPath, xmlReaderSettings)) {
					xslTransform.Load(xslReader, xmlUrlResolver);
				}
				XmlReader reader = xslTransform.Transform(xPathDocument, new XsltArgumentList(), xmlUrlResolver);
				ParseContent(reader);
			} catch(XsltCompileException xsltCompileException) {
				AddError("XSL transformation failed: incorrect XSL or XML file" + xsltCompileException.Message);
			} catch(XmlException xmlException) {
				AddError("XSL transformation failed: incorrect XSL or XML file" + xmlException.Message);
			} catch(System.Exception exception) {
				AddError(exception.Message);
			}
		}

		/// <summary>
		/// Assigns the options as context, so Host returns them. The stylesheet is loaded before
		/// the try block, so errors there reach the caller; only errors from the transform and from
		/// parsing are logged through AddError.
		/// </summary>
		public SvgElement(XmlReader xsltReader, XmlReader xmlReader, SvgOptions options, Dalronia.Core.ProgressTracker progress) : base(options, progress) {
			context = options;
			InitializeContents();
			XslTransform xslTransform = new XslTransform();
			XPathDocument xPathDocument = new XPathDocument(xmlReader);
			XmlUrlResolver xmlUrlResolver = new XmlUrlResolver();
			xslTransform.Load(xsltReader, xmlUrlResolver, new System.Security.Policy.Evidence());
			try {
				XmlReader reader = xslTransform.Transform(xPathDocument, new XsltArgumentList(), xmlUrlResolver);
				ParseContent(reader);
			} catch(XsltCompileException xsltCompileException) {
				AddError("XSL transformation failed: incorrect XSL or XML file" + xsltCompileException.Message);
			} catch(XmlException xmlException) {
				AddError("Parsing failed: incorrect XML file" + xmlException.Message);
			} catch(System.Exception exception) {
				AddError(exception.Message);
			}
		}

		/// <summary>
		/// Counts one occurrence of a character for a font. For example, calling it twice with 'A'
		/// for font f leaves GetCharUsage(f)[65] equal to 2 and lists f once in GetUsedFonts.
		/// </summary>
		public void CountCharacter(char character, FontSelector font) {
			int num = (int)character;
			if(charUsage[font] == null) {
				charUsage[font] = new Hashtable();
			}
			// The Hashtable holds boxed ints, so the count is unboxed, incremented and stored back
			// under the same key.
			if((charUsage[font] as Hashtable).ContainsKey(num)) {
				(charUsage[font] as Hashtable)[num] = (int)(charUsage[font] as Hashtable)[num] + 1;
			} else {
				(charUsage[font] as Hashtable).Add(num, 1);
			}
			if(!usedFonts.Contains(font)) {
				usedFonts.Add(font);
			}
		}

		public ArrayList GetUsedFonts() {
			return usedFonts;
		}

		/// <summary>
		/// An unknown font gets a new empty table on each call; that table is not stored, so
		/// changes made to it are lost.
		/// </summary>
		public Hashtable GetCharUsage(FontSelector font) {
			Hashtable hashtable = charUsage[font] as Hashtable;
			if(hashtable != null) {
				return hashtable;
			}
			return new Hashtable();
		}

		public bool HasExplicitWidth {
			get { return hasExplicitWidth; }
		}

		public bool HasExplicitHeight {
			get { return hasExplicitHeight; }
		}

		public double ViewBoxWidth {
			get { return viewBoxWidth; }
		}

		/// <summary>
		/// Gets or sets the CSS class collection; a null assignment is ignored.
		/// </summary>
		public Dalronia.Css.CssClassCollection BaseUri {
			get {
				return classes;
			}
			set {
				if(value != null) {
					classes = value;
				}
			}
		}

		public double ViewBoxHeight {
			get { return viewBoxHeight; }
		}

		public CoreAttributes IdentityMap {
			get { return coreAttributes; }
		}

		public ConditionalAttributes Conditional {
			get { return conditional; }
		}
		public LengthTriple Animations {
			get { return animations; }
		}

		public StyleContainer Style {
			get { return styleSettings; }
		}

		public PairedAttributeHolder Clip {
			get { return clipSettings; }
		}

		public ElementListHolder SizeSettings {
			get { return sizeSettings; }
		}

		public EmptyContextOne Filter {
			get { return filterSettings; }
		}

		public PresentationAttributes CursorSettings {
			get { return cursorSettings; }
		}

		public EmptyContextTwo Cursor {
			get { return cursorStyle; }
		}

		public BoolAttribute SourceAttribute {
			get { return sourceAttribute; }
		}

		public ViewBoxAttribute ViewBox {
			get { return viewBox; }
		}

		/// <summary>
		/// Turns a percentage string into an absolute value against the style result's
		/// viewBoxWidth, which defaults to 100. Only the last character is removed, so the caller
		/// must pass a string that ends in '%'. Example: "50%" with viewBoxWidth "200" gives
		/// 50*200/100 = "100"; with no width stored it gives "50".
		/// </summary>
		internal void ResolveWidthPercent(ref string value) {
			value = value.Remove(value.Length - 1, 1);
			PresentationAttributeParser parser = this.GetResult();
			string viewBoxValue = parser.Get("viewBoxWidth");
			if(viewBoxValue == null || viewBoxValue.Length == 0) {
				viewBoxValue = "100";
			}
			double num = double.Parse(viewBoxValue);
			value = (double.Parse(value) * num / 100.0).ToString();
		}

		/// <summary>
		/// Same as ResolveWidthPercent but measured against viewBoxHeight. Example: "25%" with a
		/// height of "400" gives "100".
		/// </summary>
		internal void ResolveHeightPercent(ref string value) {
			value = value.Remove(value.Length - 1, 1);
			PresentationAttributeParser parser = this.GetResult();
			string viewBoxValue = parser.Get("viewBoxHeight");
			if(viewBoxValue == null || viewBoxValue.Length == 0) {
				viewBoxValue = "100";
			}
			double num = double.Parse(viewBoxValue);
			value = (double.Parse(value) * num / 100.0).ToString();
		}

		/// <summary>
		/// Resolves a percentage against the viewBox diagonal sqrt(w*w + h*h), with each side
		/// defaulting to 100. Example: "10%" with width 300 and height 400 gives a diagonal of 500
		/// and a result of "50"; with both defaults the diagonal is about 141.42 and the result
		/// about 14.142.
		/// </summary>
		internal void ResolveDiagonalPercent(ref string value) {
			value = value.Remove(value.Length - 1, 1);
			PresentationAttributeParser parser = this.GetResult();
			string heightValue = parser.Get("viewBoxHeight");
			if(heightValue == null || heightValue.Length == 0) {
				heightValue = "100";
			}
			string widthValue = parser.Get("viewBoxWidth");
			if(widthValue == null || widthValue.Length == 0) {
				widthValue = "100";
			}
			double num = double.Parse(heightValue);
			double num2 = double.Parse(widthValue);
			value = (double.Parse(value) * System.Math.Sqrt(num * num + num2 * num2) / 100.0).ToString();
		}

		/// <summary>
		/// Advances the reader past the current element and all of its content, leaving it on the
		/// matching end tag. It returns at once for non-element nodes and for empty elements.
		/// Nested elements with the same local name, compared case-insensitively, raise a depth
		/// counter so that an inner closing tag does not end the skip. Empty ones are not counted
		/// because they have no end tag. Example: for &lt;g&gt;&lt;g&gt;&lt;/g&gt;&lt;/g&gt; the
		/// inner start sets the depth to 1, the inner end lowers it to 0, and the outer end
		/// returns.
		/// </summary>
		public void SkipElement(XmlReader reader) {
			if(reader.NodeType == XmlNodeType.Element) {
				if(reader.IsEmptyElement) {
					return;
				}
				string text = reader.LocalName.ToLower();
				int num = 0;
				while(reader.Read()) {
					if(reader.NodeType != XmlNodeType.Element || !reader.IsEmptyElement) {
						if(reader.NodeType == XmlNodeType.Element && reader.LocalName.ToLower().Equals(text)) {
							num++;
						}
						if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals(text)) {
							if(num == 0) {
								return;
							}
							num--;
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the class collection from state, creating an empty one when state is null or is
		/// not a CssClassCollection, and then parses.
		/// </summary>
		protected override void ParseContent(XmlReader reader, object state) {
			classes = (state as Dalronia.Css.CssClassCollection);
			if(classes == null) {
				classes = new Dalronia.Css.CssClassCollection();
			}
			ParseContent(reader);
		}

		/// <summary>
		/// Parses the root svg element and its children. Before the root is reached, each
		/// xml-stylesheet processing instruction met while skipping prolog nodes has its href value
		/// loaded as a CssClassCollection and merged into classes.
		/// </summary>
		protected override void ParseContent(XmlReader reader) {
			if(classes == null) {
				classes = new Dalronia.Css.CssClassCollection();
			}
			if(XmlNodeType.Element != reader.NodeType) {
				while(reader.Read() && XmlNodeType.Element != reader.NodeType) {
					if(reader.NodeType == XmlNodeType.ProcessingInstruction && reader.Name == "xml-stylesheet") {
						// Splitting on the double quote puts the href value in the piece after
						// "href=". For type="text/css" href="a.css" the pieces are "type=",
						// "text/css", " href=", "a.css" and "", and trimming matches the third
						// piece. Only the first href in each instruction is used.
						string[] array = reader.Value.Split(new char[]
						{
							'"'
						});
						for(int i = 0; i < array.Length; i++) {
							if("href=" == array[i].Trim()) {
								if(classes == null) {
									classes = new Dalronia.Css.CssClassCollection(array[i + 1].Trim());
									break;
								}
								Dalronia.Css.CssClassCollection stylesheet = new Dalronia.Css.CssClassCollection(array[i + 1].Trim());
								this.classes = this.classes.Merge(stylesheet);
								break;
							}
						}
					}
				}
			}
			// A root that is not svg is logged, but parsing goes on with it.
			if(!reader.LocalName.Equals("svg")) {
				AddError("svg:svg is not a top node");
			}
			// The attribute reader is created and the context pushed before the attribute groups
			// are read, so the groups are read with this element on the style stack.
			this.renderer = new SvgAttributeReader(this, reader);
			BeginContext(reader);
			this.renderer.LoadStyleOverrides(this.styleSettings);
			this.renderer.ReadCoreAttributes(this.coreAttributes);
			this.renderer.ReadConditionalAttributes(this.conditional);
			this.renderer.ReadClipAttributes(this.clipSettings);
			this.renderer.ReadMaskAttribute(this.sizeSettings);
			this.renderer.ReadUnusedAttributes(this.filterSettings);
			this.renderer.ReadFocusEvents(this.cursorSettings);
			this.renderer.ReadNoOpAttributes(this.cursorStyle);
			this.renderer.ReadOpacityAttributes(this.animations);
			string attributeValue = "";
			PresentationAttributeParser parser = this.GetResult();
			attributeValue = reader.GetAttribute("xmlns");
			if(attributeValue != null && attributeValue.Length != 0) {
				xmlns = new UriAttribute(this, attributeValue);
			}
			attributeValue = reader.GetAttribute("preserveAspectRatio");
			if(attributeValue != null && attributeValue.Length != 0) {
				preserveAspectRatio = AspectRatio.Create(this, attributeValue);
			}
			// Percentages in x and y are resolved now against the style result's viewBoxWidth and
			// viewBoxHeight, not against the viewBox attribute, which is read further down.
			attributeValue = reader.GetAttribute("x");
			if(attributeValue != null && attributeValue.Length != 0) {
				if(attributeValue.IndexOf('%') != -1) {
					ResolveWidthPercent(ref attributeValue);
				}
				x = new CoordinateAttribute(this, attributeValue);
			}
			attributeValue = reader.GetAttribute("y");
			if(attributeValue != null && attributeValue.Length != 0) {
				if(attributeValue.IndexOf('%') != -1) {
					ResolveHeightPercent(ref attributeValue);
				}
				y = new CoordinateAttribute(this, attributeValue);
			}
			// A missing or unparsable value is swallowed and leaves the field at its previous
			// value, zero on a fresh instance, which triggers the fallbacks below. If the height
			// parse throws, the width parse is skipped as well.
			try {
				viewBoxHeight = double.Parse(parser.Get("viewBoxHeight"));
				viewBoxWidth = double.Parse(parser.Get("viewBoxWidth"));
			} catch {
			}
			// A percent width still creates the attribute, but it does not count as explicit.
			attributeValue = reader.GetAttribute("width");
			if(attributeValue != null && attributeValue.Length != 0) {
				width = new SizeAttribute(this, attributeValue);
				if(!width.HasPercent) {
					hasExplicitWidth = true;
				}
			}
			attributeValue = reader.GetAttribute("height");
			if(attributeValue != null && attributeValue.Length != 0) {
				height = new SizeAttribute(this, attributeValue);
				if(!height.HasPercent) {
					hasExplicitHeight = true;
				}
			}
			// Fallback chain: the style-result value, then the width or height attribute value,
			// then 100. Example: no style value and height="50" gives 50, while height="0" gives
			// 100. The viewBox attribute is parsed only after this step, so it plays no part here.
			if(viewBoxHeight == 0.0) {
				viewBoxHeight = height.Value;
			}
			if(viewBoxHeight == 0.0) {
				viewBoxHeight = 100.0;
			}
			if(viewBoxWidth == 0.0) {
				viewBoxWidth = width.Value;
			}
			if(viewBoxWidth == 0.0) {
				viewBoxWidth = 100.0;
			}
			attributeValue = reader.GetAttribute("viewBox");
			if(attributeValue != null && attributeValue.Length != 0) {
				viewBox = new ViewBoxAttribute(this, attributeValue);
			}
			attributeValue = reader.GetAttribute("zoomAndPan");
			if(attributeValue != null && attributeValue.Length != 0) {
				zoomAndPan = new ZoomAndPanAttribute(this, attributeValue);
			}
			attributeValue = reader.GetAttribute("baseProfile");
			if(attributeValue != null && attributeValue.Length != 0) {
				baseProfile = new StringAttribute(this, attributeValue);
			}
			// Only text/ecmascript and text/css are accepted; any other value throws SvgException
			// out of ParseContent, which the XSLT constructors catch and log. Accepted values are
			// not stored, so the getters return the defaults from InitializeContents.
			attributeValue = reader.GetAttribute("contentScriptType");
			if(attributeValue != null && attributeValue.Length != 0 && !attributeValue.Equals("text/ecmascript")) {
				throw new XmlValidationException("contentScriptType does not equal 'text/ecmascript' in the svg:svg element");
			}
			attributeValue = reader.GetAttribute("contentStyleType");
			if(attributeValue != null && attributeValue.Length != 0 && !attributeValue.Equals("text/css")) {
				throw new XmlValidationException("contentStyleType does not equal 'text/css' in the svg:svg element");
			}
			// Reads every node until this element's closing svg tag and dispatches on LocalName.
			// Text, whitespace and other non-element nodes fall to the default branch, where
			// SkipElement returns without moving the reader.
			while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("svg"))) {
				string localName;
				switch(localName = reader.LocalName) {
					case "import-symbols":
						childElements.Add(new ImportSymbolsElement(this, reader));
						break;
					case "use":
						childElements.Add(new UseElement(this, reader));
						break;
					case "switch":
						childElements.Add(new SwitchElement(this, reader));
						break;
					case "clipPath":
						childElements.Add(new ClipPathElement(this, reader));
						break;
					// A nested svg becomes its own SvgElement sharing this Host, log and class
					// collection. Its ids are then copied in, skipping empty ids and ids already
					// present here, so outer registrations win.
					case "svg":
						childElements.Add(new SvgElement(reader, Host, this.Log, classes));
						Hashtable nestedIds = (childElements[childElements.Count - 1] as SvgElement).GetIds();
						foreach(string id in nestedIds.Keys) {
							if(!this.ids.ContainsKey(id) && id.Length != 0) {
								this.ids.Add(id, nestedIds[id]);
							}
						}
						break;
					case "defs":
						childElements.Add(new DefsElement(this, reader));
						break;
					case "a":
						childElements.Add(new AnchorElement(this, reader));
						break;
					case "desc":
						childElements.Add(new DescElement(this, reader));
						break;
					case "text":
						childElements.Add(new SvgText(this, reader));
						break;
					case "title":
						childElements.Add(new SvgTitle(this, reader));
						break;
					case "metadata":
						childElements.Add(new MetadataElement(this, reader));
						break;
					case "g":
						childElements.Add(new GroupElement(this, reader));
						break;
					case "set":
						childElements.Add(new SetElement(this, reader));
						break;
					case "image":
						childElements.Add(new ImageElement(this, reader));
						break;
					case "style":
						childElements.Add(new StyleElement(this, reader));
						break;
					case "rect":
						childElements.Add(new RectElement(this, reader));
						break;
					case "circle":
						childElements.Add(new CircleElement(this, reader));
						break;
					case "ellipse":
						childElements.Add(new EllipseElement(this, reader));
						break;
					case "line":
						childElements.Add(new LineElement(this, reader));
						break;
					case "polyline":
						childElements.Add(new PolylineElement(this, reader));
						break;
					case "polygon":
						childElements.Add(new PolygonElement(this, reader));
						break;
					case "path":
						childElements.Add(new PathElement(this, reader));
						break;
					case "color-profile":
						childElements.Add(new ColorProfileElement(this, reader));
						break;
					// Gradients and patterns go to paintServers rather than childElements, so
					// GetChildren never yields them.
					case "linearGradient":
						this.paintServers.Add(new LinearGradientElement(this, reader));
						break;
					case "radialGradient":
						this.paintServers.Add(new RadialGradientElement(this, reader));
						break;
					case "pattern":
						this.paintServers.Add(new PatternElement(this, reader));
						break;
					case "symbol":
						childElements.Add(new SymbolElement(this, reader));
						break;
					case "marker":
						childElements.Add(new MarkerElement(this, reader));
						break;
					case "mask":
						childElements.Add(new MaskElement(this, reader));
						break;
					// Animation elements create no object and are not skipped. The loop simply
					// reads on, so their child nodes are dispatched as if they were direct
					// children of svg.
					case "animate":
						break;
					case "animateColor":
						break;
					case "animateTransform":
						break;
					case "animateMotion":
						break;
					// Unknown elements are skipped together with their whole subtree.
					default:
						this.SkipElement(reader);
						break;
				}
			}
			// Pops the style context and resets the selectors, then registers this element under
			// its id. Hashtable.Add throws ArgumentException if that id is already present, for
			// instance from a child registered through RegisterId or from a nested svg's merged
			// ids.
			EndContext();
			this.ids.Add(this.IdentityMap.Id.Value, this);
		}
		
		/// <summary>
		/// Pushes the reader onto the style result and loads this element's class selectors. Every
		/// call needs a matching EndContext to pop and reset them, as in ParseContent and
		/// TSpanElement.
		/// </summary>
		public void BeginContext(XmlReader reader) {
			result.Push(reader);
			this.classes.Load(reader);
		}

		public void EndContext() {
			result.Pop();
			this.classes.ResetSelectors();
		}

		/// <summary>
		/// Enumerates childElements only; paint servers are reached through PaintServers.
		/// </summary>
		public IEnumerator GetChildren() {
			return childElements.GetEnumerator();
		}

		public AspectRatio PreserveAspectRatio {
			get { return preserveAspectRatio; }
		}

		public UriAttribute GetXmlns() {
			return xmlns;
		}

		public CoordinateAttribute GetX() {
			return x;
		}

		public CoordinateAttribute GetY() {
			return y;
		}

		public SizeAttribute GetWidth() {
			return width;
		}

		public SizeAttribute GetHeight() {
			return height;
		}

		public ZoomAndPanAttribute GetZoomAndPan() {
			return zoomAndPan;
		}

		/// <summary>
		/// Always returns the "1.1" default, because ParseContent never reads a version attribute.
		/// </summary>
		public VersionAttribute GetVersion() {
			return version;
		}

		public StringAttribute GetBaseProfile() {
			return baseProfile;
		}

		public StringAttribute GetContentScriptType() {
			return contentScriptType;
		}

		public StringAttribute GetContentStyleType() {
			return contentStyleType;
		}
		
		/// <summary>
		/// Sets every default before parsing: 100% width and height, xMidYMid aspect ratio, version
		/// 1.1, baseProfile none, and the only accepted script and style content types. It also
		/// creates a fresh style result, id table and child list, replacing any earlier ones.
		/// </summary>
		protected override void InitializeContents() {
			result = new PresentationAttributeParser(this);
			ids = new Hashtable();
			childElements = new ArrayList();
			x = new CoordinateAttribute(this);
			y = new CoordinateAttribute(this);
			width = new SizeAttribute(this, "100%");
			height = new SizeAttribute(this, "100%");
			viewBox = new ViewBoxAttribute(this);
			preserveAspectRatio = AspectRatio.Create(this, "xMidYMid");
			zoomAndPan = new ZoomAndPanAttribute(this);
			version = new VersionAttribute(this, "1.1");
			baseProfile = new StringAttribute(this, "none");
			contentScriptType = new StringAttribute(this, "text/ecmascript");
			contentStyleType = new StringAttribute(this, "text/css");
			coreAttributes = new CoreAttributes();
			conditional = new ConditionalAttributes();
			styleSettings = new StyleContainer();
			clipSettings = new PairedAttributeHolder();
			sizeSettings = new ElementListHolder();
			filterSettings = new EmptyContextOne();
			cursorSettings = new PresentationAttributes();
			cursorStyle = new EmptyContextTwo();
			animations = new LengthTriple();
		}

		/// <summary>
		/// Null or empty ids are ignored, and the first element registered under an id keeps it.
		/// </summary>
		public void RegisterId(string id, object element) {
			if(id != null && id.Length != 0 && !ids.ContainsKey(id)) {
				ids.Add(id, element);
			}
		}

		/// <summary>
		/// Removes every '#', so "#grad" and "grad" find the same entry; returns null when the id
		/// is unknown.
		/// </summary>
		public object FindById(string id) {
			id = id.Replace("#", "");
			return ids[id];
		}

		public Hashtable GetIds() {
			return ids;
		}

		/// <summary>
		/// Warnings and errors both go into Log.Warnings, tagged with this module's source name and
		/// a location built from this document.
		/// </summary>
		public override void AddWarning(string message) {
			Log.Warnings.Add(new Warning(message, "Dalronia.SVG", XmlErrorLocation.Create(this)));
		}

		public override void AddWarning(string message, string location) {
			Log.Warnings.Add(new Warning(message, "Dalronia.SVG", XmlErrorLocation.Create(this, location)));
		}

		public override void AddError(string message) {
			Log.Warnings.Add(new Error(message, "Dalronia.SVG", XmlErrorLocation.Create(this)));
		}

		public override void AddError(string message, string location) {
			Log.Warnings.Add(new Error(message, "Dalronia.SVG", XmlErrorLocation.Create(this, location)));
		}

		/// <summary>
		/// The loader must be an SvgElement; the value comes from its current style result.
		/// </summary>
		public static string GetStyleProperty(XmlLoader loader, string name) {
			PresentationAttributeParser parser = (loader as SvgElement).GetResult();
			return parser.Get(name);
		}

		public override string ToString() {
			return "";
		}
	}
}
