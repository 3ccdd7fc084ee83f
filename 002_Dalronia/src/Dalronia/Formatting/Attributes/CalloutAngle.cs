/*
 * Parses an angle-or-mode keyword into a code from 0 to 5 and reports unmatched text as an invalid
 * value.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class CalloutAngle : EnumAttributeBase
	{
		public const int Angle30 = 0;
		public const int Angle45 = 1;
		public const int Angle60 = 2;
		public const int Angle90 = 3;
		public const int Any = 4;
		public const int Auto = 5;

		/// <summary>
		/// The angle keywords are digit strings, yet they map to list positions and not to degrees.
		/// "60" yields 2, not 60, so callers must compare with Angle60 rather than with the number
		/// itself.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "30",
			1, "45",
			2, "60",
			3, "90",
			4, "any",
			5, "auto"
			);

		internal CalloutAngle(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
