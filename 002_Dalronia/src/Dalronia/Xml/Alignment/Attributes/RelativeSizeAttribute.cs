/*
 * Parses a size attribute into a length whose trailing unit marks it as relative or absolute, and
 * marks the element with a style flag when parsing succeeds. Parse reads one length from the start
 * of the text, stores it on the element under this attribute, and then calls ApplyFlags.
 */
using System.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Alignment.Attributes {
	using LineInfo = Dalronia.Xml.XmlTree;
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using ValueAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using LengthValue = Dalronia.Xml.Attributes.LengthAttribute;
	public class RelativeSizeAttribute : ValueAttributeBase {
		protected readonly StyleFlags sizeFlag;

		internal RelativeSizeAttribute(Tag localName, Tag namespaceName, StyleFlags sizeFlag)
			: base(localName, namespaceName) {
			this.sizeFlag = sizeFlag;
		}

		/// <summary>
		/// The value is stored and the flag applied only when ReadLength returns a length; any
		/// other result is reported as invalid.
		/// </summary>
		public override void Parse(ParseContext value, TreeNode2 element, IXmlLineInfo lineInfo, LineInfo state) {
			int position = 0;
			LengthValue length = ReadLength(value, ref position);
			if (length != null) {
				element.Attributes[this] = length;
				ApplyFlags(element);
				return;
			}

			ReportInvalidValue(value, element, lineInfo, state);
		}

		/// <summary>
		/// Both '%' and '*' give Relative2, and any other character gives Absolute3, so "50%" and
		/// "2*" are relative and "50px" is absolute. The index always jumps to the end of the text,
		/// so characters after the first suffix character are consumed without being checked.
		/// </summary>
		protected override AttributeKind ParseUnitSuffix(ParseContext text, ref int index) {
			if (text[index] == '%') {
				index = text.Length;
				return AttributeKind.Relative2;
			}

			if (text[index] == '*') {
				index = text.Length;
				return AttributeKind.Relative2;
			}

			index = text.Length;
			return AttributeKind.Absolute3;
		}

		/// <summary>
		/// The flag is ORed into Depth, so flags set by other attributes on the same element are
		/// kept.
		/// </summary>
		public override void ApplyFlags(TreeNode2 element) {
			element.Depth |= (int)sizeFlag;
		}
	}
}
