/*
 * Validates a style attribute that accepts either a number or one of the keywords inherit and
 * auto, and reports anything else to the error sink.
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
	class InheritOrAutoAttribute : StyleAttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;

		private readonly ChoiceCollection<ValueAttribute> choices = ValueChoiceFactory.Create(
			Inherit, "inherit",
			Auto, "auto");

		internal InheritOrAutoAttribute(Tag attributeTag, Tag elementTag) : base(attributeTag ,elementTag)
		{
		}

		public override void Parse(ParseContext input, ElementScope element, IXmlLineInfo lineInfo, ErrorSink errors)
		{
			// The number is tried first; because && short-circuits, the keyword table is consulted
			// only when the number parse fails, and the error is reported only when both fail.
			if (!TryParseNumber(input, element) && !TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
