using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	/// <summary>
	/// Text qualifier codes. None is 1 here, so code 0 does not mean "no qualifier".
	/// </summary>
	public class TextQualifier : EnumAttributeBase
	{
		public const int DoubleQuote = 0;
		public const int None = 1;
		public const int SingleQuote = 2;

		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "doubleQuote",
			1, "none",
			2, "singleQuote"
			);

		internal TextQualifier(Dalronia.Xml.Tag defaultTag, Dalronia.Xml.Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// An unrecognised qualifier falls back to the default.
			if (!TrySetValue(context, node, values))
			{
				SetToDefault(context, node, lineInfo, tree);
			}
		}
	}
}
