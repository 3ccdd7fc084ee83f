/*
 * Reads one of twenty shadow keywords, shdw1 to shdw20, into codes 0 to 19 and reports unmatched
 * text as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ShadowType : EnumAttributeBase
	{
		/// <summary>
		/// Codes follow the string order of the keywords, not the number inside them. "shdw10"
		/// sorts right after "shdw1", so Shadow10 is 1 and Shadow2 is 11.
		/// </summary>
		public const int Shadow1 = 0;
		public const int Shadow10 = 1;
		public const int Shadow11 = 2;
		public const int Shadow12 = 3;
		public const int Shadow13 = 4;
		public const int Shadow14 = 5;
		public const int Shadow15 = 6;
		public const int Shadow16 = 7;
		public const int Shadow17 = 8;
		public const int Shadow18 = 9;
		public const int Shadow19 = 10;
		public const int Shadow2 = 11;
		public const int Shadow20 = 12;
		public const int Shadow3 = 13;
		public const int Shadow4 = 14;
		public const int Shadow5 = 15;
		public const int Shadow6 = 16;
		public const int Shadow7 = 17;
		public const int Shadow8 = 18;
		/// <summary>
		/// Shadow9 is last at 19 because "shdw9" sorts after every two-digit keyword.
		/// </summary>
		public const int Shadow9 = 19;

		/// <summary>
		/// When adding or checking a pair, compare against the constant's value, not the numeric
		/// suffix: "shdw20" maps to 12, the value of Shadow20.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "shdw1",
			1, "shdw10",
			2, "shdw11",
			3, "shdw12",
			4, "shdw13",
			5, "shdw14",
			6, "shdw15",
			7, "shdw16",
			8, "shdw17",
			9, "shdw18",
			10, "shdw19",
			11, "shdw2",
			12, "shdw20",
			13, "shdw3",
			14, "shdw4",
			15, "shdw5",
			16, "shdw6",
			17, "shdw7",
			18, "shdw8",
			19, "shdw9"
			);

		internal ShadowType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
