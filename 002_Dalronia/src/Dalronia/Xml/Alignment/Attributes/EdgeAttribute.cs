/*
 * Parses an edge keyword (left, right, top or bottom) into codes 1 to 4. An unmatched raw value is
 * retried once in normalized form before it is reported invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class EdgeAttribute : CssAttributeParser
	{
		public const System.Int32 Left = 1;
		public const System.Int32 Right = 2;
		public const System.Int32 Top = 3;
		public const System.Int32 Bottom = 4;

		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(Left, "left", Right, "right", Top, "top", Bottom, "bottom");

		public EdgeAttribute(Tag name, Tag alternateName)
			: base(name, alternateName)
		{

		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			// The retry builds a new parse input from the normalized string, so the original input
			// is the one passed to the error report.
			if (!TryReadKeyword(input, node, keywords) && !TryReadKeyword(ParseInput.Create(input.Normalize()), node, keywords))
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
	}
}
