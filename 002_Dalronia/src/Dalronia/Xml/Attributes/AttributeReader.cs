/*
 * Attribute reader built from two tags with AttributeKind.n3022, whose Read override forwards
 * everything except settings to the base n3002.
 */
using Dalronia.Text;
using Dalronia.Publisher.Documents;

namespace Dalronia.Xml.Attributes
{
    internal class AttributeReader : Dalronia.Xml.Attributes.AttributeParserBase
	{
		public AttributeReader(Tag primaryTag, Tag secondaryTag)  : base(primaryTag, secondaryTag, false, AttributeKind.n3022)
		{
		}

		protected internal override bool Read
		(
			ParseContext context, ref int position, ref int end, bool flag, ReadSettings settings, out IAttribute value
		)
		{
			return n3002(context, ref position, ref end, flag, out value);
		}
	}
}
