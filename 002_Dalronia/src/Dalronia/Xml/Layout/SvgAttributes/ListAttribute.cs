/*
 * Parses an attribute whose text is a numeric list, storing the list on the node or reporting it
 * invalid. The default is whatever the caller passed, null included.
 */
namespace Dalronia.Xml.Layout.SvgAttributes
{
	using EnumeratedAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;

	internal class ListAttribute : EnumeratedAttributeBase
	{
		internal ListAttribute(Tag elementTag, Tag attributeTag, AttributeValue defaultValue)
			: base(elementTag, attributeTag)
		{
			this.defaultValue = defaultValue;
		}

		protected override AttributeValue DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		private readonly AttributeValue defaultValue;

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			int position = 0;
			AttributeValue value = ReadNumericList(context, ref position, node);
			// The list is stored only when one was read starting from position 0 and
			// SkipWhitespace then returns false. Every other outcome is reported invalid.
			if ((value != null) && (!context.SkipWhitespace(ref position)))
			{
				node.Attributes[this] = value;
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
