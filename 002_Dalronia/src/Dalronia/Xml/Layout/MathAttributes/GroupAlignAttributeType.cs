/*
 * Parses three attribute types for math layout, each built on CssAttributeParser. Each class maps
 * keyword strings to attribute values, built from code and keyword pairs. Its Parse method tries
 * one or more readers and calls ReportInvalidValue when none of them succeeds. GroupAlign accepts
 * a single keyword from four. AlignmentScope reads a whole list of true and false keywords and
 * stores the list on the node itself. Width accepts either a number or "auto".
 */
namespace Dalronia.Xml.Layout.MathAttributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;

	/// <summary>
	/// Keyword attribute with codes 1 to 4. Left is the default.
	/// </summary>
	public class GroupAlignAttributeType : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int Center = 3;
		public const int DecimalPoint = 4;

		/// <summary>
		/// DefaultValue looks up the string "left" in this map, so that keyword must keep this
		/// exact spelling.
		/// </summary>
		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			Left, "left",
			Right, "right",
			Center, "center",
			DecimalPoint, "decimalpoint"
		);

		public GroupAlignAttributeType(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Only a false return from TryReadKeyword leads to a report; on success this method
			// does nothing more.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}

		protected override AttributeValue DefaultValue
		{
			get
			{
				return values["left"];
			}
		}
	}
	/// <summary>
	/// Value is a list of true and false keywords, read by ReadTableList.
	/// </summary>
	public class AlignmentScopeAttributeType : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int False = 1;
		public const int True = 2;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			False, "false",
			True, "true"
		);

		public AlignmentScopeAttributeType(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Position starts at the beginning of the value, and ReadKeyedList advances it so the
			// whitespace check sees only what is left after the list.
			int position = 0;
			Dalronia.Xml.Attributes.ListAttribute value = ReadKeyedList(context, ref position, node, values);
			// Any content after the list makes the whole value invalid.
			if ((value != null) && (!context.SkipWhitespace(ref position)))
			{
				// The list is stored here only when it was read and no text follows it.
				node.Attributes[this] = value;
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
	internal class WidthAttributeType : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int LengthValue = 1;
		public const int Auto = 2;
		public const int PercentageValue = 3;
		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			Auto, "auto"
		);

		internal WidthAttributeType(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// A number is tried before the keyword. Only "auto" is a keyword, and it is also the
			// default.
			if (TryReadNumber(context, node) || TryReadKeyword(context, node, values))
			{
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}

		protected override AttributeValue DefaultValue
		{
			get
			{
				// The string must match the "auto" key in the map above, or this lookup fails.
				return values["auto"];
			}
		}
	}
}
