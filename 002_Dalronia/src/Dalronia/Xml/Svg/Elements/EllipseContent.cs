using Dalronia.Xml.Markup.Core;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	class EllipseContent : RenderableElement
	{
		private EllipseContent(SvgElementContext element, SvgNode node, SvgDocumentContext document)
			: base(element, node, document)
		{
		}

		internal static ISvgElement CreateElement(SvgElementContext element, SvgNode node, SvgDocumentContext document)
		{
			return new EllipseContent(element, node, document);
		}

		public override void DefineAttributes()
		{
			// Passes the cx, cy, rx and ry attributes together to the
			// path's ellipse command (AddRectangle, which PathBuilder draws as Utils.AddEllipse), in that argument order.
			styleList.AddRectangle(Get(ISvgElement.Schema.Cx), Get(ISvgElement.Schema.Cy), Get(ISvgElement.Schema.Rx), Get(ISvgElement.Schema.Ry));
		}
	}
}
