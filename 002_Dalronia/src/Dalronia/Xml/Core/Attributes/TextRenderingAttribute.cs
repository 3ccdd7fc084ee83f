/*
 * Validates a text-rendering style attribute against five keywords, from inherit (0) to
 * geometricPrecision (4), and reports any other text as an invalid value. The integer constants
 * name the entries of the choices table, which Parse hands to TryReadKeyword.
 */
using Dalronia.Xml.Attributes;
using System.IO;
using Dalronia.Collections;
using System.Xml;
namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class TextRenderingAttribute : StyleAttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int OptimizeSpeed = 2;
		public const int CrispEdges = 3;
		public const int GeometricPrecision = 4;

		/// <summary>
		/// Each constant is paired with its keyword; the constants run from 0 to 4 with no gaps.
		/// </summary>
		private readonly ChoiceCollection<ValueAttribute> choices = ValueChoiceFactory.Create(
			Inherit, "inherit",
			Auto, "auto",
			OptimizeSpeed, "optimizeSpeed",
			CrispEdges, "crispEdges",
			GeometricPrecision, "geometricPrecision");

		internal TextRenderingAttribute(Tag attributeTag, Tag elementTag) : 
			base(attributeTag, elementTag)
		{
		}

		public override void Parse(ParseContext input, ElementScope element, IXmlLineInfo lineInfo, ErrorSink errors)
		{
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
