/*
 * Parses a relation mode keyword into codes 1 to 5 and reports any other value as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml.Markup.Attributes
{
	using MarkupEnumAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class RelationModeAttribute : MarkupEnumAttribute
	{
		public const int New = 1;

		public const int Replace = 2;

		public const int Embed = 3;

		public const int Other = 4;

		public const int None = 5;

		/// <summary>
		/// Codes start at 1, not 0, in the argument list; "embed" gives 3, matching Embed.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "new", 2, "replace", 3, "embed", 4, "other", 5, "none");

		internal RelationModeAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Reached for text outside the five keywords.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
