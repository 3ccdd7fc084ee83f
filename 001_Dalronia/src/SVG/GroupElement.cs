/*
 * Parses an SVG g element from an XmlReader into a container that holds its attribute groups and
 * its parsed children. ReadAttributes hands each attribute holder built in Initialize to the
 * document's renderer and reads the transform attribute itself. It then walks the child nodes and
 * creates one element object per recognized tag: most go into childElements, while gradients and
 * patterns go to the document's paint servers. Ids from a nested svg are copied into the owning
 * document, and the group registers its own id last, after all of its children.
 */
using System;
using Dalronia.Xml;
using System.Xml;
using System.Collections;

namespace Dalronia.SVG
{
    /// <summary>
    /// Children are kept in the inherited childElements list, which Initialize creates and the
    /// parse loop fills in document order.
    /// </summary>
    internal class GroupElement : ContainerElement
	{
        /// <summary>
        /// Initialize leaves this null, and it is only set when the element carries a transform
        /// attribute, so the Transform property can return null.
        /// </summary>
        private GradientTransform transform;
        private CoreAttributes coreAttributes;
        private PairedAttributeHolder clip;
        private StyleContainer style;
        private ElementDefinition font;
        private ConditionalAttributes conditional;
        private RenderingSet rendering;
        private LengthTriple lengths;
        private ElementListHolder elementList;

		public GroupElement( SvgElement document ): base( document ){}
        public GroupElement(SvgElement document, XmlReader reader)
            : base(document, reader) { }
        /// <summary>
        /// Each property returns a holder created in Initialize, so none of them is null once
        /// Initialize has run; Transform is the one exception.
        /// </summary>
        public CoreAttributes CoreAttributes { get { return coreAttributes; } }
        public ConditionalAttributes Conditional { get { return conditional; } }
        public LengthTriple StyleAttributes { get { return lengths; } }
        public ElementDefinition Font { get { return font; } }
        public PairedAttributeHolder Clip { get { return clip; } }
        public RenderingSet ExternalAttributes { get { return rendering; } }
        public GradientTransform Transform { get { return transform; } }
        public ElementListHolder PaintAttributes { get { return elementList; } }
        protected override void ReadAttributes(XmlReader reader)
		{
            // A wrong element name is only reported through AddError, and parsing carries on with
            // whatever element the reader is on.
            if (!reader.LocalName.Equals("g"))
                Document.AddError("svg:g is called incorrectly");
            // Each renderer call receives one of the holders created in Initialize, so Initialize
            // must have run before this method, or these calls are handed null.
            Document.renderer.LoadStyleOverrides(style);
            Document.renderer.ReadRenderingAttributes(rendering);
            Document.renderer.ReadMaskAttribute(elementList);
            Document.renderer.ReadCoreAttributes(coreAttributes);
            Document.renderer.ReadFontAttributes(font);
            Document.renderer.ReadClipAttributes(clip);
            Document.renderer.ReadOpacityAttributes(lengths);
            Document.renderer.ReadConditionalAttributes(conditional);
            // Only transform is handled here; every other attribute name falls through the switch
            // without effect.
            if(reader.HasAttributes)
			{
                string attributeName;
                string value = "";
                while (reader.MoveToNextAttribute())
                {
                    attributeName = reader.Name;
                    value = reader.Value;
                    switch (attributeName)
                    {
                        case "transform":
                            transform = new GradientTransform(Document, value);
                            break;
                    }
                }
                // Moves the reader from its last attribute back to the element node, so
                // IsEmptyElement and Read below act on the element itself.
                reader.MoveToElement();
			}
            // A self-closing group has no children to read, so BeginContext and EndContext are not
            // called for it.
            if (!reader.IsEmptyElement)
            {
                // BeginContext and EndContext bracket the child loop, so every child is parsed
                // between the two calls.
                Document.BeginContext(reader);
                // The loop stops at the first end tag named g. A nested g must therefore consume
                // its subtree through its own closing tag; otherwise that inner tag would end this
                // loop early.
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("g")))
                {
                    switch (reader.LocalName)
                    {
                        case "import-symbols":
                            childElements.Add(new ImportSymbolsElement(Document, reader));
                            break;
                        case "style":
                            childElements.Add(new StyleElement(Document, reader));
                            break;
                        case "use":
                            childElements.Add(new UseElement(Document, reader));
                            break;
                        case "switch":
                            childElements.Add( new SwitchElement( Document, reader));
                            break;
                        case "svg":
                            // A nested svg becomes a separate SvgElement that shares this
                            // document's Host and Log. Each of its ids is then registered in this
                            // document as well.
                            childElements.Add(new SvgElement(reader, Document.Host, Document.Log));
                            Hashtable ids = ((SvgElement)childElements[childElements.Count - 1]).GetIds();
                            foreach (string id in ids.Keys)
                                Document.RegisterId(id, ids[id]);
                            break;
                        case "defs":
                            childElements.Add(new DefsElement(Document, reader));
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
                        case "linearGradient":
                            // Paint servers are not added to childElements; they are handed to the
                            // document instead.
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
                        // Any tag that no case above names is passed to SkipElement.
                        default:
                            Document.SkipElement(reader);
                            break;
                    }
                }
                Document.EndContext();
            }
            // The group's own id is registered only after the whole child loop, so the ids of its
            // children enter the document first.
            Document.RegisterId(coreAttributes.Id.Value, this);
        }
        /// <summary>
        /// Creates the child list and the attribute holders that ReadAttributes fills, and sets
        /// containsChildren to mark the group as a container.
        /// </summary>
        protected override void Initialize()
		{
			containsChildren = true;
            childElements = new ArrayList();
            clip = new PairedAttributeHolder();
            font = new ElementDefinition();
            coreAttributes = new CoreAttributes();
            style = new StyleContainer();
            lengths = new LengthTriple();
            conditional = new ConditionalAttributes();
            elementList = new ElementListHolder();
            rendering = new RenderingSet();
        }
	}
}
