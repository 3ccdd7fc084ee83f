/*
 * Attribute parsers that turn an attribute's text into a value stored on the node, or report the
 * text invalid. The length parser reads a length from the start of the text, stores it, and then
 * ORs its style flag into the node. The table and caption align parsers accept only the keywords
 * in their own maps.
 */
namespace Dalronia.Xml.Alignment.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ValueAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using LengthValue = Dalronia.Xml.Attributes.LengthAttribute;
	using System;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;
	using Dalronia.Xml.Styles;

	public class LengthAttribute : ValueAttributeBase
	{
		protected readonly StyleFlags flag;
		internal LengthAttribute(Tag elementTag, Tag attributeTag, StyleFlags flag) 
			: base(elementTag, attributeTag)
		{
			this.flag = flag;
		}

		/// <summary>
		/// Reading starts at position 0. A null result means no length could be read, so the value
		/// is reported invalid instead of stored, and no flag is applied.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			int position = 0;
			LengthValue value = ReadLength(context, ref position);
			if (value != null)
			{
				node.Attributes[this] = value;
				// The flag is applied only after the value has been stored, so a failed parse
				// leaves the node's bits untouched.
				ApplyFlags(node);
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}

		/// <summary>
		/// Both branches move position to the end of the text, so everything after the number is
		/// consumed as the suffix. A suffix whose first character has code 37 gives Relative2, and
		/// any other suffix gives Absolute3.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseContext text, ref int position)
		{
			if (text[position] == 37)
			{
				position = text.Length;
				return AttributeKind.Relative2;
			}
			position = text.Length;
			return AttributeKind.Absolute3;
		}

		public override void ApplyFlags(IXmlNode node)
		{
			// This ORs rather than assigns, so bits already set on the node by other attributes
			// are kept.
			node.Depth = ((node.Depth) | ((int)(flag)));
		}
	}
	public class TableAlignAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Center = 2;
		public const int Justify = 4;
		public const int Left = 5;
		public const int Right = 6;
		public const int Char = 15;
		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
				.CreateAttributeMapFromPairs
			(
				Center, "center",
				Char, "char",
				Justify, "justify",
				Left, "left",
				Right, "right"
			);

		internal TableAlignAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Text that is not in the keyword map is reported invalid, and nothing is stored for
			// it here.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class CaptionAlignAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Left = 1;

		public const int Right = 2;

		public const int Top = 3;

		public const int Bottom = 4;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			Left, "left",
			Right, "right",
			Top, "top",
			Bottom, "bottom"
		);

		public CaptionAlignAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
