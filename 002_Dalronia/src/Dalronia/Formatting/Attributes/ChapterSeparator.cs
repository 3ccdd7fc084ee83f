/*
 * Maps five separator keywords to integer codes for an attribute and reports any other value as
 * invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ChapterSeparator : EnumAttributeBase
	{
		public const int Colon = 0;
		public const int EmDash = 1;
		public const int EnDash = 2;
		public const int Hyphen = 3;
		public const int Period = 4;

		/// <summary>
		/// Keywords keep the mixed case written here, for example "emDash" for 1. Codes run in the
		/// alphabetical order of the keywords, so a keyword inserted mid-list would need the
		/// constants and these pairs renumbered together.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "colon",
			1, "emDash",
			2, "enDash",
			3, "hyphen",
			4, "period"
			);

		internal ChapterSeparator(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
