/*
 * Validates an update-mode keyword against two entries, coded 0 and 1. It reports the value as
 * invalid when TryReadKeyword with this map returns false.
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
	public class OleUpdateMode : EnumAttributeBase
	{
		public const int UpdateAlways = 0;
		public const int UpdateOnCall = 1;
		/// <summary>
		/// Unlike the other maps here, these keywords are upper case with underscores,
		/// "OLEUPDATE_ALWAYS" and "OLEUPDATE_ONCALL", while the constants are UpdateAlways and
		/// UpdateOnCall.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"OLEUPDATE_ALWAYS",
			1,
			"OLEUPDATE_ONCALL"
		});
		internal OleUpdateMode(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
