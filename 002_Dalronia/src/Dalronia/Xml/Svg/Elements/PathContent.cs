/*
 * Builds the SVG path element through CreateElement, since the constructor is private.
 * DefineAttributes reads the d attribute as path data and puts its Path into the inherited
 * styleList; without d nothing is changed.
 */
using Dalronia.Xml.Layout.SvgAttributes;
using Dalronia.Xml.Markup.Core;

namespace Dalronia.Xml.Svg.Elements
{
	using PathDataAttribute2 = Dalronia.Xml.Svg.Attributes.PathDataAttribute;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	internal class PathContent : RenderableElement
	{
		private PathContent(SvgElementContext parentNode, SvgNode xslElement, SvgDocumentContext xslInstruction) : base (parentNode, xslElement, xslInstruction)
		{
		}

		internal static ISvgElement CreateElement(SvgElementContext parentNode, SvgNode xslElement, SvgDocumentContext xslInstruction)
		{
			return new PathContent(parentNode, xslElement, xslInstruction);
		}

		public override void DefineAttributes()
		{
			// A d attribute that is not a PathDataAttribute makes this cast throw
			// InvalidCastException; only an absent one gives null.
			PathDataAttribute2 path = (PathDataAttribute2) this.Attributes[ISvgElement.Schema.D];
			if (path == null)
			{
				return;
			}
			styleList = path.Path;
		}

	}
}
