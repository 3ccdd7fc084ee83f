/*
 * Renders a container element. Accept opens it on the visitor and applies its transform, builds a
 * pen style from fill and stroke, then renders markers, the clip path and the children before
 * closing it and calling FinishRender.
 */
using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	internal class ContainerContent : ContainerElement
	{
		private ContainerContent(SvgElementContext context, SvgNode node, SvgDocumentContext document) : base(context, node, document)
		{
		}
		internal static ISvgElement CreateElement(SvgElementContext context, SvgNode node, SvgDocumentContext document)
		{
			return new Dalronia.Xml.Svg.Elements.ContainerContent(context, node, document);
		}
		public override void Accept(ISvgVisitor visitor)
		{
			visitor.Begin(this);
			visitor.ApplyTransform();
			// style starts as PenStyle.Default2 and is passed by ref, so ApplyFill and then
			// ApplyStroke each adjust the same value.
			Dalronia.Drawing.PenStyle style = Dalronia.Drawing.PenStyle.Default2;
			visitor.ApplyFill(ref style);
			visitor.ApplyStroke(ref style);
			visitor.RenderMarker();
			visitor.RenderClipPath();
			visitor.RenderChildren();
			visitor.End(this);
			FinishRender(visitor);
		}
	}
}
