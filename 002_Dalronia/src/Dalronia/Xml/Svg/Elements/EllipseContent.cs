using Dalronia.Xml.Markup.Core;

namespace Dalronia.Xml.Svg.Elements
{
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	class EllipseContent : RenderableElement
	{
		private EllipseContent(SvgElementContext element, SvgNode node, SvgDocumentContext document)
			: base(element, node, document)
		{
		}

		internal static ISvgElement Create(SvgElementContext element, SvgNode node, SvgDocumentContext document)
		{
			return new EllipseContent(element, node, document);
		}

		public override void DefineAttributes()
		{
			// Passes the SHOW, ACTUAL, COLOR and THICKNESS attributes together to
			// LayoutHelper.SetLine, in that argument order.
			LayoutHelper.SetLine(Get(ISvgElement.names.SHOW), Get(ISvgElement.names.ACTUAL), Get(ISvgElement.names.COLOR), Get(ISvgElement.names.THICKNESS));
		}
	}
}
