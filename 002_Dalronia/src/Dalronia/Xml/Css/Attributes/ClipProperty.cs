/*
 * Parses the clip property in one of two forms. The first is a keyword from the map: inherit, or
 * auto, which is also the default. The second is a rect( form with exactly four items, each a
 * number or a map keyword, closed by a parenthesis with only whitespace after it. A valid rect is
 * stored on the node as a four-item list attribute; any other input is reported as an invalid
 * value.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class ClipProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser {
		public const int
			Inherit = 0,
			Auto = 1;

		readonly StringKeyDictionary<ValueAttribute> mappings = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto"
		);

		ValueAttribute DefaultV;
		
		public ClipProperty(Tag attachTo, Tag inherit) : base(attachTo, inherit) {
			DefaultV = mappings["auto"];
		}

		protected override ValueAttribute DefaultValue {
			get { return DefaultV; }
		}

		public override void Parse(ParseContext source, IXmlNode treeNode, IXmlLineInfo lineInfo, ErrorHandler attrErrors) {
			if (!TryReadKeyword(source, treeNode, mappings)) {
				int n = 0;
				if (!source.TrimStart(ref n) || !source.StartsWith("rect(", n)) {
					ReportInvalidValue(source, treeNode, lineInfo, attrErrors);
					return;
				}
				n += 5;
				Dalronia.Xml.Attributes.ListAttribute attr = new Dalronia.Xml.Attributes.ListAttribute(4, source);
				while (n < source.Length) {
					// After the first item, each further item must be preceded by a comma. When
					// that check fails, as it does at the closing parenthesis, the loop ends, and
					// the count check below then rejects lists with too few items.
					if (attr.Items.Count > 0 && !source.TrimStart(',', ref n)) break;
					ValueAttribute item = ReadNumber(source, ref n, treeNode);
					if (item == null)
						item = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadTableValue(source, ref n, treeNode, mappings);
					if (item == null) break;
					attr.Items.Add(item);
				}
				if (attr.Items.Count == 4 && source[n] == ')') {
					n++;
					// TrimStart returns false when only whitespace remains, so this is the only
					// path that stores a value.
					if (!source.TrimStart(ref n)) {
						treeNode.Attributes[this] = attr;
						return;
					}
				}
				ReportInvalidValue(source, treeNode, lineInfo, attrErrors);
			}
		}
	}
}
