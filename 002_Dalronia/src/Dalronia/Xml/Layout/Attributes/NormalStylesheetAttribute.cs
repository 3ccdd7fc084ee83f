/*
 * Defines two attribute parsers. The first starts at its single keyword and, when the text is not
 * that keyword, falls back to a general single-value parse. The second accepts inherit or none,
 * defaulting to none. Otherwise it reads a sequence of values that must cover the whole text and
 * contain at least one item, and stores them as a ListAttribute on the node.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	public class NormalStylesheetAttribute : AttributeBase
	{
		public const int UseNormalStylesheet = 1;

		readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(1, "use-normal-stylesheet");

		internal NormalStylesheetAttribute(Tag tag, Tag owner) : base(tag, owner)
		{
			InitialValue = values["use-normal-stylesheet"];
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadKeyword(text, context, values))
				return;

			// After the keyword fails, a quoted or url(...) value (or any other text as a string) is tried before reporting an error.
			if (TryParseAttribute(text, context))
				return;

			ReportInvalidValue(text, context, info, source);
		}
	}

	public class ItemListAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int None = 1;

		readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "none");

		internal ItemListAttribute(Tag tag, Tag owner) : base(tag, owner)
		{
			InitialValue = values["none"];
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadKeyword(text, context, values))
				return;

			ListAttribute value = new ListAttribute();
			int index = 0;
			IAttribute attribute;
			// ParseValue advances index past each value it reads. The loop stops at the end of the
			// text or at the first value it cannot read.
			while (index < text.Length && (attribute = AttributeBase.ParseValue(text, ref index, context)) != null)
				value.Items.Add(attribute);

			// Leftover text after the last readable value, or no values at all (as with empty
			// text, where index 0 equals length 0), makes the whole value invalid, so a partial
			// list is never stored.
			if (index != text.Length || value.Items.Count <= 0)
				ReportInvalidValue(text, context, info, source);

			else
				context.Attributes[this] = value;
		}
	}
}
