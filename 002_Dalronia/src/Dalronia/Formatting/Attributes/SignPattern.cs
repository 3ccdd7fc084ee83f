/*
 * Validates a value made of two sign characters, "--", "-+" or "+-", coded 0, 1 and 2. It reports
 * anything TryReadKeyword rejects through ReportInvalidValue.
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
	public class SignPattern : EnumAttributeBase
	{
		/// <summary>
		/// C# identifiers cannot contain + or -, so each sign is spelled out, with the first word
		/// naming the first character: MinusPlus is "-+". The map has no entry for "++".
		/// </summary>
		public const int MinusMinus = 0;
		public const int MinusPlus = 1;
		public const int PlusMinus = 2;
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"--",
			1,
			"-+",
			2,
			"+-"
		});
		internal SignPattern(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
