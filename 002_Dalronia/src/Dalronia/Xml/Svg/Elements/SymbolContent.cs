/*
 * Renders a symbol's children inside a viewport when the symbol is being drawn through a use
 * element. The viewport size comes from the use element's width and height, each falling back to
 * the current bounds. The viewport is applied between Begin and End so that it covers the
 * children.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using BoxSize = Dalronia.BoundingBox;
	using KeywordFactory = Dalronia.Xml.AttributeFactory;
	class SymbolContent : ContainerElement
	{
		private SymbolContent(SvgElementContext element, SvgNode node, SvgDocumentContext document)
			: base(element, node, document)
		{
		}

		internal static ISvgElement CreateElement(SvgElementContext element, SvgNode node, SvgDocumentContext document)
		{
			return new SymbolContent(element, node, document);
		}

		public override void Accept(ISvgVisitor context)
		{
			// Any other current element ends the call with nothing rendered.
			UseContent use = context.CurrentElement as UseContent;
			if (use == null)
				return;

			LengthAttribute width = use.Attributes.Get((KeywordFactory)context.names.Width) as LengthAttribute;
			LengthAttribute height = use.Attributes.Get((KeywordFactory)context.names.Height) as LengthAttribute;
			// Each side falls back on its own: a use with a width but no height gets the resolved
			// width and CurrentBounds.Height.
			BoxSize size = new BoxSize(0, 0, (width == null) ? context.CurrentBounds.Width : width.GetLength(AttributeKind.Absolute2, context, UnitResolverBase.LengthProperty.Width),
				(height == null) ? context.CurrentBounds.Height : height.GetLength(AttributeKind.Absolute2, context, UnitResolverBase.LengthProperty.Height));
			context.Begin(this);
			context.ApplyViewport(size);
			context.RenderChildren();
			context.End(this);
			FinishRender(context);
		}
	}
}
