/*
 * Maps the three width keywords medium, narrow and wide to codes 0 to 2 and reports any other
 * value as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class LineEndWidth : EnumAttributeBase
	{
		public const int Medium = 0;
		public const int Narrow = 1;
		public const int Wide = 2;

		/// <summary>
		/// Codes follow the alphabetical order of the keywords. That is why Medium is 0 and comes
		/// before Narrow, rather than sitting between Narrow and Wide.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "medium",
			1, "narrow",
			2, "wide"
			);

		internal LineEndWidth(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
