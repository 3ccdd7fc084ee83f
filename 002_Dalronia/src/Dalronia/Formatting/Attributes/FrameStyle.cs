/*
 * Parses seven numbered frame-style keywords into codes 0 to 6 and reports any other text as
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
	public class FrameStyle : EnumAttributeBase
	{
		/// <summary>
		/// Each constant is one less than the digit in its name: FrameStyle1 is 0 and FrameStyle7
		/// is 6.
		/// </summary>
		public const int FrameStyle1 = 0;
		public const int FrameStyle2 = 1;
		public const int FrameStyle3 = 2;
		public const int FrameStyle4 = 3;
		public const int FrameStyle5 = 4;
		public const int FrameStyle6 = 5;
		public const int FrameStyle7 = 6;

		/// <summary>
		/// The keyword "frameStyle3" therefore maps to 2, because the code follows list position
		/// starting at zero.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "frameStyle1",
			1, "frameStyle2",
			2, "frameStyle3",
			3, "frameStyle4",
			4, "frameStyle5",
			5, "frameStyle6",
			6, "frameStyle7"
			);

		internal FrameStyle(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
