/*
 * Builds the polyline element. CreateElement is its factory. DefineAttributes reads the Points
 * list as x,y pairs, sets the first pair as the origin and adds a MoveTo for each later pair.
 */
namespace Dalronia.Xml.Svg.Elements
{
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
    internal class PolylineContent : Dalronia.Xml.Markup.Core.RenderableElement
    {
        private PolylineContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
            : base(context, parent, document)
        {

        }
        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
        {
            return new PolylineContent(context, parent, document);
        }
        public override void DefineAttributes()
        {
            Dalronia.Xml.Attributes.ListAttribute area = (Dalronia.Xml.Attributes.ListAttribute)(this.Attributes[ISvgElement.Schema.Points]);
            if (area == null)
                return;
            // With 7 items, c1c2count is 3 and 3*2 != 7, so the method returns. An odd count, or
            // fewer than two items, adds nothing to styleList.
            int c1c2count = area.Items.Count / 2;
            if (c1c2count * 2 != area.Items.Count || c1c2count < 1)
                return;
            styleList.SetOrigin((Dalronia.Xml.Attributes.LengthAttribute)area.Items[0], (Dalronia.Xml.Attributes.LengthAttribute)area.Items[1]);
            // Starts at n = 1 because pair 0 (items 0 and 1) went to SetOrigin. Pair n uses items
            // 2n and 2n+1.
            for (int n = 1; n < c1c2count; n++)
                styleList.MoveTo((Dalronia.Xml.Attributes.LengthAttribute)area.Items[2 * n], (Dalronia.Xml.Attributes.LengthAttribute)area.Items[2 * n + 1]);
            defaultAlignment = Dalronia.Drawing.PenStyle.Default2;
        }
    }
}
