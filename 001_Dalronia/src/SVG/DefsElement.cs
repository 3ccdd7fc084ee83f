/*
 * Parses an SVG defs element from an XmlReader into a container of child elements. Opacity and
 * mask settings are first read into two holders exposed as properties. The reader is then advanced
 * through the element's content, and each recognised child tag becomes a new element object. Most
 * children go into the inherited child list, gradients and patterns go to the owning document as
 * paint servers, and a nested svg element also has its ids copied into the document. A document
 * context is opened only when the element has attributes and is closed once the content has been
 * read.
 */
using System;
using System.Xml;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Main class for &lt;svg:defs&gt; element.
	/// </summary>
	/// <remarks>
	/// The <![CDATA[<defs>]]> element is a container element for referenced elements. For understandability and accessibility reasons, it is recommended that, whenever possible, referenced elements be defined inside of a <![CDATA[<defs>]]> element.
	/// </remarks>
	internal class DefsElement : ContainerElement 
	{
		#region - SVG properties -
		private LengthTriple resources = new LengthTriple();
		private ElementListHolder extras = new ElementListHolder();
		#endregion

		public LengthTriple Resources { get {return resources;} }
		public ElementListHolder Extras { get {return extras;} }

		public DefsElement(SvgElement document) 
			: base(document) {}
		public DefsElement(SvgElement document, XmlReader reader)
			: base(document, reader) {}

		protected override void ReadAttributes(XmlReader reader)
		{
			if (!reader.LocalName.Equals("defs")) 
				Document.AddError("svg:g is called incorrectly");

			Document.renderer.ReadOpacityAttributes(resources);
			Document.renderer.ReadMaskAttribute(extras);

			// The flag is kept because the reader moves on while children are read, so
			// HasAttributes cannot be asked again at the end when deciding whether to call
			// EndContext.
			bool hasContext = reader.HasAttributes;
			if (hasContext)
			{
				Document.BeginContext(reader);
				// Returns the reader from any attribute to the element node so that the
				// IsEmptyElement check below refers to defs itself.
				reader.MoveToElement();
			}

			if (!reader.IsEmptyElement)
			{
				// Reading stops at the first end tag named defs or at the end of the stream; tags
				// not listed in the switch, and all non-element nodes, fall through and are
				// skipped.
				while (reader.Read() 
					&& (reader.NodeType != System.Xml.XmlNodeType.EndElement || 
                    !reader.LocalName.Equals("defs")))
				{
					switch (reader.LocalName)
					{
						case "import-symbols":
							childElements.Add(new ImportSymbolsElement(Document,reader));
							break;
						case "color-profile":
							childElements.Add(new ColorProfileElement(Document, reader));
							break;
						case "defs":
							childElements.Add(new DefsElement(Document, reader));
							break;
						case "style":
							childElements.Add(new StyleElement(Document, reader));
							break;
						case "clipPath":
							childElements.Add(new ClipPathElement(Document, reader));
							break;
						case "a":
							childElements.Add(new AnchorElement(Document, reader));
							break;
						case "text":
							childElements.Add(new SvgText(Document, reader));
							break;
						case "g":
							childElements.Add(new GroupElement(Document, reader));
							break;
						case "rect":
							childElements.Add(new RectElement(Document, reader));
							break;
						case "circle":
							childElements.Add(new CircleElement(Document, reader));
							break;
						case "ellipse":
							childElements.Add(new EllipseElement(Document, reader));
							break;
						case "line":
							childElements.Add(new LineElement(Document, reader));
							break;
						case "polyline":
							childElements.Add(new PolylineElement(Document, reader));
							break;
						case "polygon":
							childElements.Add(new PolygonElement(Document, reader));
							break;
						case "path":
							childElements.Add(new PathElement(Document, reader));
							break;
						case "image":
							childElements.Add(new ImageElement(Document, reader));
							break;
						// The nested document's id table is merged into this document so that ids
						// defined inside it can be registered and found here.
						case "svg":
							childElements.Add(new SvgElement(reader, Document.Host, Document.Log));
							System.Collections.Hashtable tmp = (childElements[childElements.Count-1] as SvgElement).GetIds();
							foreach(string key in tmp.Keys)
								Document.RegisterId(key, tmp[key]);
							break;
						// Paint servers are not added to childElements; the owning document holds
						// them instead.
						case "linearGradient":
							Document.AddPaintServer(new LinearGradientElement(Document, reader));
							break;
						case "radialGradient":
							Document.AddPaintServer(new RadialGradientElement(Document, reader));
							break;
						case "pattern":
							Document.AddPaintServer(new PatternElement(Document, reader));
							break;
						case "symbol":
							childElements.Add(new SymbolElement(Document, reader));
							break;
						case "marker":
							childElements.Add(new MarkerElement(Document, reader));
							break;
						case "mask":
							childElements.Add(new MaskElement(Document, reader));
							break;
					}
				}
			}

			// Closes only the context opened above, keeping BeginContext and EndContext paired.
			if(hasContext)
				Document.EndContext();
		}

		/// <summary>
		/// Replaces the child list and both property holders with new, empty instances.
		/// </summary>
		protected override void Initialize()
		{
			childElements = new System.Collections.ArrayList();
			resources = new LengthTriple();
			extras = new ElementListHolder();
		}
	}
}
