namespace Dalronia.Xml.Svg.Elements
{
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;

	/// <summary>
	/// The use element: draws the element its href names in place, moved by its x and y after its
	/// own transform. The referenced element is visited while the use element is the current one,
	/// so it inherits the use element's properties, and a symbol reads its size from it.
	/// </summary>
	internal class UseContent : ContainerElement
	{
		private UseContent(SvgElementContext context, SvgNode node, SvgDocumentContext document) : base(context, node, document)
		{
		}

		internal static XmlElementNode CreateElement(SvgElementContext context, SvgNode node, SvgDocumentContext document)
		{
			return new UseContent(context, node, document);
		}

		public override void Accept(RenderContext visitor)
		{
			visitor.Begin(this);
			visitor.ApplyTranslatedTransform();
			Dalronia.Drawing.PenStyle style = Dalronia.Drawing.PenStyle.Default2;
			visitor.ApplyFill(ref style);
			visitor.ApplyStroke(ref style);
			visitor.RenderClipPath();
			// An href that names no element, or one that is not drawn (a gradient, a marker), draws nothing.
			ContainerElement referenced = visitor.FindReference(Attributes[visitor.names.Href]) as ContainerElement;
			if (referenced != null)
			{
				referenced.Accept(visitor);
			}
			visitor.End(this);
		}
	}
}
