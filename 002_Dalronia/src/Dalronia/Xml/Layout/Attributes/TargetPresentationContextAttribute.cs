/*
 * Parsers for layout attributes, each of which either stores a value read from the attribute text
 * or reports the text invalid. Three accept only keywords from their own maps. One accepts a
 * keyword or, failing that, a uri or data value, and one accepts only a number. Where an initial
 * value is set, it is either taken from the parser's own keyword map or built as a fixed number.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using KeywordProperty = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;
	using Dalronia.Xml.Styles;
	using Dalronia.Xml.Fo;

	/// <summary>
	/// Single keyword, which is also the initial value. Any other text is passed to
	/// TryReadUriOrData (a uri-specification).
	/// </summary>
	public class TargetPresentationContextAttribute : KeywordProperty
	{
		public const int UseTargetProcessingContext = 1;

		/// <summary>
		/// The key is written as the literal 1, which equals UseTargetProcessingContext.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			1, "use-target-processing-context"
		);

		internal TargetPresentationContextAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
			// The initial value is the map's own entry, so it is the same object that parsing the
			// keyword would produce.
			InitialValue = values["use-target-processing-context"];

		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The keyword map is tried first. TryReadUriOrData runs only when no keyword matches,
			// and the value is reported invalid only when both fail.
			if (TryReadKeyword(context, node, values) || TryReadUriOrData(context, node))
			{
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
	public class ShowDestinationAttribute : KeywordProperty
	{
		public const int Replace = 1;
		public const int New = 2;

		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			Replace, "replace",
			New, "new"
		);

		internal ShowDestinationAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
			// As with the keyword above, the initial value is the map's replace entry.
			InitialValue = values["replace"];

		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (TryReadKeyword(context, node, values))
			{
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
	public class ChangeBarOffsetAttribute : KeywordProperty
	{

		public ChangeBarOffsetAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
            // The initial offset is the number 6 with kind Absolute2, and the attribute is marked
            // as inherited.
            InitialValue = new LengthValue(6, AttributeKind.Absolute2);
			IsInherited = true;

		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Only a number is accepted, because this parser has no keyword map.
			if (!TryReadNumber(context, node))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class ActiveStateAttribute : KeywordProperty
	{
		public const int Inherit = 0;
		public const int Link = 1;
		public const int Visited = 2;
		public const int Active = 3;
		public const int Hover = 4;
		public const int Focus = 5;

		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			Inherit, "inherit",
			Link, "link",
			Visited, "visited",
			Active, "active",
			Hover, "hover",
			Focus, "focus"
		);

		/// <summary>
		/// No initial value is set here. Inherit is matched as an ordinary keyword with value 0.
		/// </summary>
		internal ActiveStateAttribute(Tag elementTag, Tag attributeTag)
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
