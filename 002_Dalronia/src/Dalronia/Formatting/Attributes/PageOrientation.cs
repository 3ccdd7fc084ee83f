/*
 * Checks an orientation keyword against "default", "landscape" and "portrait", coded 0 to 2. It
 * calls ReportInvalidValue when TryReadKeyword does not accept the value.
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
	public class PageOrientation : EnumAttributeBase
	{
		/// <summary>
		/// "default" is its own keyword with code 0, not an absent value. Because numbering is
		/// alphabetical, Landscape is 1 and Portrait is 2.
		/// </summary>
		public const int Default = 0;
		public const int Landscape = 1;
		public const int Portrait = 2;
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"default",
			1,
			"landscape",
			2,
			"portrait"
		});
		internal PageOrientation(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
