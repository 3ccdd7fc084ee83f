/*
 * Defines a formatting property restricted to the keywords auto, paginate,
 * bounded-in-one-dimension and unbounded, with auto as its initial value. Parse checks the input
 * against the choices table and reports any other text as invalid. The constructor does not set
 * IsInherited.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Collections;
using System.Xml;
using System.IO;
namespace Dalronia.Xml.Fo.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class PaginationAttribute : PropertyAttributeBase
	{
		public const int Auto = 1;
		public const int Paginate = 2;
		public const int BoundedInOneDimension = 3;
		public const int Unbounded = 4;

		private readonly ChoiceCollection<ValueAttribute> choices = AttributeName.Create(
			Auto, "auto",
			Paginate, "paginate",
			BoundedInOneDimension, "bounded-in-one-dimension",
			Unbounded, "unbounded");

		internal PaginationAttribute(Tag attributeTag, Tag elementTag) : base(attributeTag, elementTag)
		{
			// Auto is looked up by keyword; the constants start at 1, so no entry has the value 0.
			InitialValue = choices["auto"];
		}

		public override void Parse(CharCursor input, XmlNode element, IXmlLineInfo lineInfo, XmlTree errors)
		{
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
