/*
 * Validates an attribute value against five mark keywords, from "circle" at 0 to "underDot" at 4.
 * It calls ReportInvalidValue when the inherited TryReadKeyword rejects the value with this
 * class's map.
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
	public class EmphasisMark : EnumAttributeBase
	{
		public const int Circle = 0;
		public const int Comma = 1;
		public const int Dot = 2;
		/// <summary>
		/// "none" is a listed keyword with its own code, 3. An explicit none is therefore a valid
		/// value, not an absent one.
		/// </summary>
		public const int None = 3;
		public const int UnderDot = 4;
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"circle",
			1,
			"comma",
			2,
			"dot",
			3,
			"none",
			4,
			"underDot"
		});
		internal EmphasisMark(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
