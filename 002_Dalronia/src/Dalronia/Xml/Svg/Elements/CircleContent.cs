/*
 * Builds the circle element. The private constructor means CreateElement is the only way in from
 * outside the class, and DefineAttributes passes the Cx, Cy and R values to styleList.AddCircle.
 */
namespace Dalronia.Xml.Svg.Elements
{
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
    internal class CircleContent : Dalronia.Xml.Markup.Core.RenderableElement
    {
        private CircleContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
            : base(context, parent, document)
        {

        }
        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
        {
            return new CircleContent(context, parent, document);
        }
        public override void DefineAttributes()
        {
            styleList.AddCircle(this.Get(ISvgElement.Schema.Cx), this.Get(ISvgElement.Schema.Cy), this.Get(ISvgElement.Schema.R));
        }
    }
}
