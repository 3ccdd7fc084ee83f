/*
 * Validates a three-way alignment keyword, "center", "left" or "right", coded 0, 1 and 2 in
 * alphabetical order. It reports an invalid value when TryReadKeyword fails.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class HorizontalAlignment : EnumAttributeBase
	{
		/// <summary>
		/// Center is 0 because numbering follows keyword order. These codes do not line up with
		/// CellAlignment, where Center is also 0 but Left is 2 rather than 1.
		/// </summary>
		public const int Center = 0;
		public const int Left = 1;
		public const int Right = 2;
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"center",
			1,
			"left",
			2,
			"right"
		});
		internal HorizontalAlignment(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.valueMap))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
