/*
 * Defines a formatting property whose value is one of the keywords merge or leave-separate. The
 * constructor sets merge as the initial value and marks the property as inherited. Parse reports
 * any text that is not one of the two keywords.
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
	class BorderCollapseAttribute : PropertyAttributeBase
	{
		public const int Merge = 1;
		public const int LeaveSeparate = 2;

		private readonly ChoiceCollection<ValueAttribute> choices = AttributeName.Create(
			Merge, "merge",
			LeaveSeparate, "leave-separate");

		internal BorderCollapseAttribute(Tag attributeTag, Tag elementTag) : base(attributeTag, elementTag)
		{
			// The initial value is looked up in choices by its keyword, so this string must match
			// the registered one exactly.
			InitialValue = choices["merge"];
			IsInherited = true;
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
