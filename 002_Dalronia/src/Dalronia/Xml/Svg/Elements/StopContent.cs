/*
 * Reads an SVG stop element's offset and its opacity-scaled color from the attributes it inherits.
 * Both helpers look up entries by schema key and cast them to typed attributes, so a mismatched
 * entry type throws InvalidCastException.
 */
using System.Drawing.Printing;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	internal class StopContent : ISvgElement
	{
        public StopContent(SvgElementContext context, SvgNode node, SvgDocumentContext document)
			: base(context, node, document) { }

        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode node, SvgDocumentContext document)
		{
			return new StopContent(context, node, document);
		}

		#region Helpers

		public double GetOffset()
		{
			return ((LengthAttribute)Attributes[ISvgElement.Schema.Offset]).GetLength(AttributeKind.None, null, 1d);
		}
		
		public ColorValue GetColor()
		{
			// Stop opacity takes precedence. The general Opacity attribute is consulted only when
			// it equals exactly 1. For example, 0.5 stays 0.5, while 1 with Opacity 0.3 yields
			// 0.3.
			double opacity = ((LengthAttribute)Attributes[ISvgElement.Schema.StopOpacity]).GetLength(AttributeKind.None, null, 1d);

			if (opacity == 1)
                opacity = ((LengthAttribute)Attributes[ISvgElement.Schema.Opacity]).GetLength(AttributeKind.None, null, 1d);

			// The stop color is scaled by whichever opacity was chosen.
			return ((ColorAttribute)Attributes[ISvgElement.Schema.StopColor]).Color.WithScale(opacity);
		}

		#endregion
	}
}
