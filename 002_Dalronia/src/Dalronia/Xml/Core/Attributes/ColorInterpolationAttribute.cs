/*
 * Defines a style attribute whose only valid values are the keywords inherit, auto, sRGB and
 * linearRGB. Parse offers the input to TryReadKeyword with the choices table and, when no keyword
 * matches, sends an invalid-value report to the error sink.
 */
using Dalronia.Xml.Attributes;
using System.Xml;
using System.IO;
using Dalronia.Collections;
namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class ColorInterpolationAttribute : StyleAttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int SRgb = 2;
		public const int LinearRgb = 3;

		private readonly ChoiceCollection<ValueAttribute> choices = ValueChoiceFactory.Create(
			Inherit, "inherit",
			Auto, "auto",
			SRgb, "sRGB",
			LinearRgb, "linearRGB");

		internal ColorInterpolationAttribute(Tag attributeTag, Tag elementTag) : base(attributeTag, elementTag)
		{
		}

		public override void Parse(ParseContext input, ElementScope element, IXmlLineInfo lineInfo, ErrorSink errors)
		{
			// No number or other form is tried, so any text outside the four keywords is an error.
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
