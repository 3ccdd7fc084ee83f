/*
 * Maps the two keywords "bar" and "col" to the codes 0 and 1, and checks an attribute value
 * against them. When TryReadKeyword does not accept the value, Parse calls ReportInvalidValue.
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
	public class BarDirection : EnumAttributeBase
	{
		public const int Bar = 0;
		public const int Column = 1;
		/// <summary>
		/// The array alternates an int code and its keyword. The keyword "col" belongs to Column,
		/// so the text here differs from the constant name.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"bar",
			1,
			"col"
		});
		internal BarDirection(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
