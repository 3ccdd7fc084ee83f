/*
 * Lays out text that comes from another element, found through this element's href value in the
 * owning text element's id map. The lookup runs on first use of ReferencedElement and a found
 * result is cached. AppendTo lays out the referenced element and takes over its
 * SourceText/Terminator range. ComputeBounds walks the referenced element's children instead of
 * its own, always bracketed by its own Begin/End.
 */
namespace Dalronia.Xml.Svg.Elements
{
	using LayoutNode = Dalronia.Xml.Svg.Elements.ScalableElement;
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using RenderPass = Dalronia.PathCommandKind;
	internal class TrefContent : TextBodyContent
	{
		#region Svg Members

		/// <summary>
		/// Caches only a successful lookup. A null result is looked up again on the next access.
		/// </summary>
		private LayoutNode referenced;

		private TrefContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : base(context, parent, document) { }

		internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
		{
			return new TrefContent(context, parent, document);
		}

        public LayoutNode ReferencedElement
        {
            get
            {
                if (referenced != null)
                {
                    return referenced;
                }
                // With no owning text element, there is no id map to search, so null is returned.
                SvgTextElement iblock = SvgTextElement.GetOwnerElement(Parent);
                if (iblock == null) return null;
                ISvgElement elem;
                iblock.ElementsById.TryGetValue((this.Attributes[ISvgElement.Schema.Href]).ToString(), out elem);
                referenced = elem as LayoutNode;
                if (referenced != null)
                {
                    // The foreach casts each child to ContainerElement, so every child must be
                    // one. Each child's NextSibling is pointed at this node.
                    foreach (ContainerElement child in referenced.Children)
                    {
                        child.NextSibling = this;
                    }
                }
                return referenced;
            }
        }

        #region Text Members

        public override void AppendTo(Dalronia.Text.TextLayout layout)
        {
            if (ReferencedElement != null)
            {
                ReferencedElement.AppendTo(layout);
                // The getter above has already filled the cache, so the field can be read
                // directly.
                SourceText = referenced.SourceText;
                Terminator = referenced.Terminator;
            }
        }

        #endregion

        public override void ComputeBounds(ISvgVisitor visitor, RenderPass pass, ref double x, ref double y, 
			TransformTable transforms)
        {
            // Both ends of the range stay null when the href did not resolve, because AppendTo
            // then sets nothing. In that case no Begin/End is emitted.
            if (SourceText == null || Terminator == null)
            {
                return;
            }
            // Begin and End are called every time here, with no arranging check.
            visitor.Begin(this);
            
            visitor.ApplyTransform();
            visitor.RenderMarker();

            LayoutNode dims;
            foreach (ISvgElement elem in ReferencedElement.Children)
            {
                dims = elem as LayoutNode;
                if (dims != null)
                {
                    dims.ComputeBounds(visitor, pass, ref x, ref y, transforms);
                }
            }
            visitor.End(this);
        }

        #endregion
    }
}
