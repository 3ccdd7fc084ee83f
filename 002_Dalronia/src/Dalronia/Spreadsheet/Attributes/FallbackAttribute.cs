/*
 * Parses this enum attribute by trying Hidden, then Size, and calling Visible only when neither
 * returns true.
 */
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	internal class FallbackAttribute: EnumAttributeBase
	{
		public FallbackAttribute(): base()
		{
		}

		internal FallbackAttribute(Tag firstTag, Tag secondTag): base(firstTag, secondTag) 
		{
		}

		public override void Parse(ParserContext context, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext parseContext)
		{
			// Size runs only when Hidden returns false, because the && short-circuits.
			if (!Hidden(context, node) && !Size(context, node))
				Visible(context, node, lineInfo, parseContext);
		}
	}
}
