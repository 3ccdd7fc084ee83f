/*
 * Reads a list property whose single value, or each item of a longer list, is parsed by the
 * registry's border-left-width reader, so every item follows the border width rules.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
	internal class ValueReaderAttribute : ValueListProperty
	{
		private readonly BorderWidth borderWidth;

		/// <summary>
		/// The cast assumes registry.BorderLeftWidth is a BorderWidth; any other type throws
		/// InvalidCastException here.
		/// </summary>
		public ValueReaderAttribute(Tag namespaceTag, Tag localName, PropertyRegistry registry) : base(namespaceTag, localName, false, KeywordMode.Delegating)
		{
			borderWidth = (BorderWidth)registry.BorderLeftWidth;
		}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool isSingle, ElementNode node, out AttributeValue value)
		{
			if (isSingle)
			{
				return borderWidth.Read(context, ref position, ref end, isSingle, node, out value);
			}
			// Several values go through ReadMultiValue with 4 as its last argument.
			return ReadMultiValue(context, ref position, ref end, isSingle, node, out value, 4);
		}

		/// <summary>
		/// The index is ignored, so every position in the list is read the same way.
		/// </summary>
		protected override bool ReadMultiItem(ParseContext context, ref int position, ref int end, bool isSingle, ElementNode node, out AttributeValue value, int index)
		{
			return borderWidth.Read(context, ref position, ref end, isSingle, node, out value);
		}
	}
}
