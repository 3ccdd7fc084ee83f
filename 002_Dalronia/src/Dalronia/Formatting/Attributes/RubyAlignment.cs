/*
 * Maps seven abbreviated alignment keywords to codes 0 to 6 and reports other values as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class RubyAlignment : EnumAttributeBase
	{
		public const int Center = 0;
		public const int Distribute = 1;
		public const int Justify = 2;
		public const int JustifyLow = 3;
		public const int Left = 4;
		/// <summary>
		/// R is named after its keyword "r" rather than spelled out like Left, but it is an
		/// ordinary code, 5.
		/// </summary>
		public const int R = 5;
		public const int ThaiDistribute = 6;

		/// <summary>
		/// Keywords are short forms: "ctr" gives 0 (Center), "dist" gives 1, "l" gives 4 and
		/// "thaiDist" gives 6.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "ctr",
			1, "dist",
			2, "just",
			3, "justLow",
			4, "l",
			5, "r",
			6, "thaiDist"
			);

		internal RubyAlignment(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
