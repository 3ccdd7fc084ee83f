namespace Dalronia.Xml.Svg
{
	/// <summary>
	/// Base of the SVG elements that the render context visits: RenderContext.RenderChildren and the
	/// measuring pass call Accept on each child that is a ContainerElement (other child nodes are plain
	/// XmlElementNodes). Each drawing element brackets itself in Accept with the context's Begin and
	/// End; a plain ContainerElement (SvgSchema gives it to linearGradient and radialGradient, which
	/// are only painted through a reference from a fill or a stroke) draws nothing when it is visited.
	/// </summary>
	internal class ContainerElement : XmlElementNode
	{
		protected ContainerElement(QualifiedName name, IXmlNode parent, XmlTree tree) : base(name, parent, tree)
		{
		}

		internal static XmlElementNode CreateElement(QualifiedName name, IXmlNode parent, XmlTree tree)
		{
			return new ContainerElement(name, parent, tree);
		}

		/// <summary>Draws (or, while the context measures, measures) this element.</summary>
		public virtual void Accept(RenderContext visitor)
		{
		}

		/// <summary>
		/// The step each drawing element takes after its Begin/End pair: Begin (in Paint mode) points
		/// the element's inheritance link (NextSibling) at the element that was current then, e.g. the
		/// use element that draws it; once drawn, the element inherits from its own parent again.
		/// </summary>
		protected void FinishRender(RenderContext context)
		{
			if (context.Mode == RenderContext.RenderMode2.Paint)
			{
				NextSibling = null;
			}
		}

		private Dalronia.Text.TextFormat textStyle;

		/// <summary>
		/// The element's text format: the parent element's format (the builder's default at the root)
		/// with this element's text attributes applied, made once through the text style builder of
		/// the enclosing svg element.
		/// </summary>
		public Dalronia.Text.TextFormat TextStyle
		{
			get
			{
				if (textStyle == null)
				{
					Dalronia.Text.TextFormat.StyleBuilder builder = Dalronia.Xml.Svg.Elements.SvgTextElement.GetOwnerElement(this).TextCategoryBuilder;
					ContainerElement parent = Parent as ContainerElement;
					builder.ParentFormat = parent != null ? parent.TextStyle : null;
					builder.ApplyFormat(this);
					builder.ApplyAttributes(this);
					textStyle = builder.Create();
				}
				return textStyle;
			}
		}
	}
}
