/*
 * Turns an emphasis-mark keyword into a code from 1 to 6 and reports unmatched values as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class EmphasisMark : EnumAttributeBase
	{
		/// <summary>
		/// Codes start at 1 here, unlike the sibling attributes that start at 0, so no keyword
		/// produces 0.
		/// </summary>
		public const int Dot = 1;
		public const int Heavy = 2;
		public const int Hyphen = 3;
		public const int MiddleDot = 4;
		public const int None = 5;
		public const int Underscore = 6;

		/// <summary>
		/// Pairs must keep the same numbers as the constants: "middleDot" gives 4, matching
		/// MiddleDot.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			1, "dot",
			2, "heavy",
			3, "hyphen",
			4, "middleDot",
			5, "none",
			6, "underscore"
			);

		internal EmphasisMark(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
