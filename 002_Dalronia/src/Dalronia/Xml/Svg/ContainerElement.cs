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
	}
}
