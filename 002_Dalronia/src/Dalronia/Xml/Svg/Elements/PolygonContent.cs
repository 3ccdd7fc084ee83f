using System;
using System.Linq;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Markup.Core;


namespace Dalronia.Xml.Svg.Elements
{
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using FopAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using FopItemAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	internal class PolygonContent : RenderableElement
	{
		private PolygonContent(SvgElementContext parentNode, SvgNode xslElement, SvgDocumentContext xslInstruction) : base (parentNode, xslElement, xslInstruction)
		{
		}

		internal static ISvgElement CreateElement(SvgElementContext parentNode, SvgNode xslElement, SvgDocumentContext xslInstruction)
		{
			return new PolygonContent(parentNode, xslElement, xslInstruction);
		}

		public override void DefineAttributes()
		{
			// The points attribute holds a flat list read as pairs. An absent attribute, an odd
			// count or no items leaves the size undefined. Example: six items give Begin on items
			// 0 and 1, then Add on 2 and 3, and on 4 and 5.
			FopAttribute widths = (FopAttribute) this.Attributes[ISvgElement.Schema.Points];
			if (widths == null)
			{
				return;
			}
			int count = widths.Items.Count / 2;
			if ((count * 2 != widths.Items.Count) || (count < 1))
			{
				return;
			}
			styleList.SetOrigin((FopItemAttribute) widths.Items[0], (FopItemAttribute) widths.Items[1]);
			for (int i = 1; i < count; i++)
			{
				styleList.MoveTo((FopItemAttribute) widths.Items[2 * i], (FopItemAttribute) widths.Items[2 * i + 1]);
			}
			styleList.ResetToOrigin();
		}
	}
}
