/*
 * Maps four series-shape keywords to the codes 0 to 3 and validates an attribute value against
 * them. It reports an invalid value when TryReadKeyword returns false.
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
	public class SeriesShapeType : EnumAttributeBase
	{
		public const int Bar = 0;
		public const int Line = 1;
		public const int NoBar = 2;
		public const int Skew = 3;
		/// <summary>
		/// Two keywords are abbreviated: "lin" pairs with Line at 1 and "skw" with Skew at 3. The
		/// full words "line" and "skew" are not in this map.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"bar",
			1,
			"lin",
			2,
			"noBar",
			3,
			"skw"
		});
		internal SeriesShapeType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
