/*
 * Accepts one of two keywords, "back" as 0 and "front" as 1, by passing the node and map to
 * TryReadKeyword. If that returns false, the node, line info and tree go to ReportInvalidValue.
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
	public class FacingSide : EnumAttributeBase
	{
		public const int Back = 0;
		public const int Front = 1;
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"back",
			1,
			"front"
		});
		/// <summary>
		/// The constructor is internal, so only code in this assembly creates instances. It
		/// forwards both tags unchanged to the base parser.
		/// </summary>
		internal FacingSide(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
