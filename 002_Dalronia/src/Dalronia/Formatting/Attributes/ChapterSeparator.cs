using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	/// <summary>
	/// Chapter separator codes, from Colon at 0 to Period at 4.
	/// </summary>
	public class ChapterSeparator : EnumAttributeBase
	{
		public const int Colon = 0;
		public const int EmDash = 1;
		public const int EnDash = 2;
		public const int Hyphen = 3;
		public const int Period = 4;

		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "colon",
			1, "emDash",
			2, "enDash",
			3, "hyphen",
			4, "period"
			);

		internal ChapterSeparator(Dalronia.Xml.Tag defaultTag, Dalronia.Xml.Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// An unrecognised separator keyword takes the default.
			if (!TrySetValue(context, node, values))
			{
				SetToDefault(context, node, lineInfo, tree);
			}
		}
	}
}
