/*
 * Parses a property that takes only a length. The constructor gives the base class allowEmpty
 * false and the Length and Margins modes, and Read passes the text to ReadLengthValue.
 */
using System;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ElementNode = Dalronia.Xml.IXmlNode;
	/// <summary>
	/// Represents a property with a length value.
	/// </summary>
	public class FixedValueAttribute : ValueListProperty {
		public FixedValueAttribute(Tag name, Tag alias)
			: base(name, alias, false, KeywordMode.Length | KeywordMode.Margins) {
		}

		protected internal override Boolean Read(ParseContext context, ref Int32 position, ref Int32 end, Boolean strict, ElementNode element, out IAttribute value) {
			return ReadLengthValue(context, ref position, ref end, strict, out value);
		}
	}
}
