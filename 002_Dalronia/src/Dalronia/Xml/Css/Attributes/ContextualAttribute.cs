/*
 * Reads a contextual value list in which each item is parsed by the registry's left-border-style
 * property. A single value goes straight to that reader; otherwise ReadMultiValue is called with
 * 4, and every item is handed to the same border-style reader.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ReaderKind = Dalronia.Xml.Css.Attributes.KeywordMode;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class ContextualAttribute : ValueListProperty
	{
		private readonly BorderStyleProperty borderStyle;

		public ContextualAttribute(Tag namespaceUri, Tag localName, PropertyRegistry registry) : base(namespaceUri, localName, false, ReaderKind.Delegating)
		{
			// The cast throws InvalidCastException if the registry's BorderLeftStyle is not a
			// BorderStyleProperty.
			this.borderStyle = (BorderStyleProperty) registry.BorderLeftStyle;
		}
		protected internal override bool Read(ParseContext text, ref Int32 position, ref Int32 end, Boolean single, IXmlNode element, out AttributeValue value)
		{
			if (single)
				return borderStyle.Read(text, ref position, ref end, single, element, out value);
			return this.ReadMultiValue(text, ref position, ref end, single, element, out value, 4);
		}

		/// <summary>
		/// The index is ignored, so every item in the list is parsed the same way.
		/// </summary>
		protected override Boolean ReadMultiItem(ParseContext text, ref Int32 position, ref Int32 end, Boolean single, IXmlNode element, out AttributeValue value, Int32 index)
		{
			return borderStyle.Read(text, ref position, ref end, single, element, out value);
		}
	}
}
