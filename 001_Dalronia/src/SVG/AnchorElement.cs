/*
 * Parses an SVG `a` element from an XmlReader into attribute holders and a list of child shape,
 * text and group elements. Initialize creates the holders. ReadAttributes then hands several of
 * them to the document's renderer to fill, parses xlink:href and transform itself, and reads
 * children up to the closing `a` tag, building each child from the same reader. The document
 * context is opened before the attribute loop and closed after the children, so both steps run
 * inside it.
 */
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
    #region AnchorElement
    internal class AnchorElement : ContainerElement
    {
        private CoreAttributes core = null;
        private ConditionalAttributes conditional = null;  // Conditional processing attribute group
        private StyleContainer style = null;  // style attribute group
        private PairedAttributeHolder clip = null;  // clip attribute group
        private PresentationAttributes presentation = null;
        /// <summary>
        /// Filled by the renderer's ReadOpacityAttributes call during ReadAttributes.
        /// </summary>
        private LengthTriple external = null;
        private UrlAttribute href = null;
        /// <summary>
        /// Initialize does not create this holder, so Transform returns null unless the element has
        /// a transform attribute.
        /// </summary>
        private GradientTransform transform = null;

        private ElementListHolder styling = null;

        public AnchorElement(SvgElement document) : base(document)
        {}
        public AnchorElement(SvgElement document, XmlReader reader) : base(document, reader)
        {}

        public ElementListHolder Styling
        {
            get { return styling; }
        }
        public GradientTransform Transform
        {
            get { return transform; }
        }
        public LengthTriple External
        {
            get { return external; }
        }
        public UrlAttribute Href
        {
            get { return href; }
        }
        public PairedAttributeHolder Clip
        {
            get { return clip; }
        }
        /// <summary>
        /// A reader on any element other than `a` throws SvgException. The other element readers
        /// here only record an error and carry on.
        /// </summary>
        protected override void ReadAttributes(XmlReader reader)
        {
            if (!(reader.LocalName.Equals("a")))
                throw new SvgException("a is called incorrectly");

            if (reader.HasAttributes)
            {
                // Each renderer call receives a holder created in Initialize. If Initialize has
                // not run, these calls get the null field initializers instead.
                Document.renderer.LoadStyleOverrides(style);
                Document.renderer.ReadMaskAttribute(styling);
                Document.renderer.ReadClipAttributes(clip);
                Document.renderer.ReadCoreAttributes(core);
                Document.renderer.ReadConditionalAttributes(conditional);
                Document.renderer.ReadFocusEvents(presentation);
                Document.renderer.ReadOpacityAttributes(external);
                Document.BeginContext(reader);

                string lValue = "";
                // `continue` inside the switch resumes this attribute loop. Names other than
                // xlink:href and transform are ignored, and the Href holder from Initialize is
                // replaced only when xlink:href is present.
                while (reader.MoveToNextAttribute())
                {
                    string lKey = reader.Name;
                    lValue = reader.Value;
                    {
                        switch (lKey)
                        {
                            case "xlink:href": href = new UrlAttribute(Document, lValue); continue;
                            case "transform": transform = new GradientTransform(Document, lValue); continue;
                            default: continue;
                        }
                    }
                }
                // The attribute loop leaves the reader on the last attribute. Moving back to the
                // element makes IsEmptyElement describe the `a` element itself.
                reader.MoveToElement();
                if (false == reader.IsEmptyElement)
                {

                    // Reads nodes until an end tag named `a`. Each recognised name builds a child
                    // that parses from the same shared reader, and every other node name is passed
                    // over.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.EndElement)
                            if (reader.LocalName.Equals("a"))
                                break;
                        switch (reader.LocalName)
                        {
                            case "text": childElements.Add(new SvgText(Document, reader)); break;
                            case "g": childElements.Add(new GroupElement(Document, reader)); break;
                            case "rect": childElements.Add(new RectElement(Document, reader)); break;
                            case "circle": childElements.Add(new CircleElement(Document, reader)); break;
                            case "ellipse": childElements.Add(new EllipseElement(Document, reader)); break;
                            case "line": childElements.Add(new LineElement(Document, reader)); break;
                            case "polyline": childElements.Add(new PolylineElement(Document, reader)); break;
                            case "polygon": childElements.Add(new PolygonElement(Document, reader)); break;
                            case "path": childElements.Add(new PathElement(Document, reader)); break;
                        }
                    }
                }
                // Closes the context opened by BeginContext. Both calls sit inside the
                // HasAttributes branch, which keeps them paired.
                Document.EndContext();
            }
        }
        /// <summary>
        /// Creates every holder that ReadAttributes passes to the renderer, plus the child list
        /// that the read loop adds to. Href starts as an empty URL holder.
        /// </summary>
        protected override void Initialize()
        {
            ElementTypeCode = 18;
            childElements = new ArrayList();
            core = new CoreAttributes();
            clip = new PairedAttributeHolder();
            conditional = new ConditionalAttributes();
            style = new StyleContainer();
            presentation = new PresentationAttributes();
            external = new LengthTriple();

            href = new UrlAttribute(Document);
            styling = new ElementListHolder();
        }
    }
    #endregion
}
