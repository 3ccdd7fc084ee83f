/*
 * Accepts "next" as 0 or "prev" as 1, handing the node and map to TryReadKeyword. When that call
 * returns false, Parse passes the node's line info and tree to ReportInvalidValue.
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
	public class NavigationDirection : EnumAttributeBase
	{
		public const int Next = 0;
		public const int Prev = 1;
		/// <summary>
		/// The keyword is the short "prev", which the constant Prev mirrors; no longer spelling of
		/// it is listed.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"next",
			1,
			"prev"
		});
		internal NavigationDirection(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
