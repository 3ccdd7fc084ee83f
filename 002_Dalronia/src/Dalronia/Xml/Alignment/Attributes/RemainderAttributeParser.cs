/*
 * A percent-length parser whose unit step classifies every value as a plain factor.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;

namespace Dalronia.Xml.Alignment.Attributes
{
	using ParseBuffer = Dalronia.Xml.ParseContext;
	internal class RemainderAttributeParser : PercentLengthAttribute {
		internal RemainderAttributeParser(Tag primaryTag, Tag secondaryTag, AttributeFlags flags)
			: base(primaryTag, secondaryTag, flags) {
		}

		protected override AttributeKind ParseUnit(ParseBuffer input, ref int position) {
			// Jumping to the end swallows any suffix, so "3px" still counts as a factor.
			position = input.Length;
			return AttributeKind.Factor;
		}
	}
}
