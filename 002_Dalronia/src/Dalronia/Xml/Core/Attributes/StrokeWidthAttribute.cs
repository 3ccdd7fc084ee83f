/*
 * Validates a style attribute limited to the keywords strokeWidth and userSpaceOnUse, and supplies
 * strokeWidth as its default through DefaultValue.
 */
using Dalronia.Xml.Attributes;
using System.IO;
using System.Xml;
using Dalronia.Collections;
namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class StrokeWidthAttribute : StyleAttributeBase
	{
		public const int StrokeWidth = 1;//default values of this attribute
		public const int UserSpaceOnUse = 2;

		private readonly ChoiceCollection<ValueAttribute> choices = ValueChoiceFactory.Create(
			StrokeWidth, "strokeWidth",
			UserSpaceOnUse, "userSpaceOnUse");

		internal StrokeWidthAttribute(Tag attributeTag, Tag elementTag) : 
			base(attributeTag, elementTag)
		{
		}

		/// <summary>
		/// The default is looked up in choices by keyword on each read, so this string must match
		/// the keyword registered above exactly.
		/// </summary>
		protected override ValueAttribute DefaultValue
		{
			get
			{
				return choices["strokeWidth"];
			}
		}

		public override void Parse(ParseContext input, ElementScope element, IXmlLineInfo lineInfo, ErrorSink errors)
		{
			// Only the two keywords are accepted; any other text, numbers included, is reported as
			// invalid.
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
