/*
 * Reads Always or OnCall into code 0 or 1 and reports any other value as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class UpdateMode : EnumAttributeBase
	{
		public const int Always = 0;
		public const int OnCall = 1;

		/// <summary>
		/// Both keywords begin with a capital, unlike most sibling maps; the spelling given here is
		/// what the lookup receives.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "Always",
			1, "OnCall"
			);

		internal UpdateMode(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
