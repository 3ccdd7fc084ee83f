/*
 * Checks an attribute value against four alignment keywords, each paired with one of the constants
 * 0 to 3. When TryReadKeyword with this map returns false, Parse hands the node, line info and
 * tree to ReportInvalidValue.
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
	public class CellAlignment : EnumAttributeBase
	{
		public const int Center = 0;
		public const int Distributed = 1;
		public const int Left = 2;
		public const int NoControl = 3;
		/// <summary>
		/// Each pair must stay in step with its constant: "noControl" at 3 is NoControl. A new
		/// keyword needs both a new constant and a pair with the same number.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"center",
			1,
			"distributed",
			2,
			"left",
			3,
			"noControl"
		});
		internal CellAlignment(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
