/*
 * Parses the font shorthand, which is either a system-font keyword from the map or a token
 * sequence split into six slots by the supplied readers. Readers 0 to 2 fill slots 0 to 2 in any
 * order until reader 3 fills slot 3. An optional /-prefixed number or length then goes into slot
 * 4, and the following tokens go to reader 4 for slot 5. The list is stored only when slots 3 and
 * 5 are set. ApplyFlags runs unless an invalid value was reported.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using IAttributeReader = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class FontProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser {
		public const int
			Inherit = 0,
			Caption = 1,
			Icon = 2,
			Menu = 3,
			MessageBox = 4,
			SmallCaption = 5,
			StatusBar = 6;

		readonly StringKeyDictionary<ValueAttribute> mappings = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "caption",
			2, "icon",
			3, "menu",
			4, "message-box",
			5, "small-caption",
			6, "status-bar"
		);

		IAttributeReader[] attributeParsers;

		public FontProperty(Tag attachTo, Tag inherit, params IAttributeReader[] attributeParsers) : base(attachTo, inherit) {
			this.attributeParsers = attributeParsers;
		}

		public override void Parse(ParseContext source, IXmlNode treeNode, IXmlLineInfo lineInfo, ErrorHandler attrErrors) {
			if (!TryReadKeyword(source, treeNode, mappings)) {
				Dalronia.Xml.Attributes.ListAttribute attr = new Dalronia.Xml.Attributes.ListAttribute(6, source);
				// The six nulls give each slot a fixed index, and the checks below test a slot for
				// null to tell whether it has been read yet.
				for (int i = 0; i < 6; i++) attr.Items.Add(null);
				int n = 0;
				// itemIndex starts at -1 and is passed by reference to every reader call, so all
				// readers share it.
				int itemIndex = -1;
				while (source.TrimStart(ref n)) {
					if (attr.Items[3] == null) {
						if (attr.Items[0] == null && (attr.Items[0] = attributeParsers[0].Read(source, ref n, ref itemIndex, treeNode)) != null) continue;
						if (attr.Items[1] == null && (attr.Items[1] = attributeParsers[1].Read(source, ref n, ref itemIndex, treeNode)) != null) continue;
						if (attr.Items[2] == null && (attr.Items[2] = attributeParsers[2].Read(source, ref n, ref itemIndex, treeNode)) != null) continue;
						if ((attr.Items[3] = attributeParsers[3].Read(source, ref n, ref itemIndex, treeNode)) == null) {
							ReportInvalidValue(source, treeNode, lineInfo, attrErrors);
							return;
						}
						if (source.TrimStart(ref n) && source[n] == '/') {
							n++;
							attr.Items[4] = ReadNumberOrLength(source, ref n);
						}
					} else {
						// Each pass after slot 3 is set assigns slot 5 afresh from reader 4. A
						// token that reader 4 rejects ends parsing with an error.
						if ((attr.Items[5] = attributeParsers[4].Read(source, ref n, ref itemIndex, treeNode)) == null) {
							ReportInvalidValue(source, treeNode, lineInfo, attrErrors);
							return;
						}
					}
				}
				if (!source.TrimStart(ref n) && attr.Items[3] != null && attr.Items[5] != null) treeNode.Attributes[this] = attr;
			}
			ApplyFlags(treeNode);
		}

		public override void ApplyFlags(IXmlNode treeNode) {
			// ORs 4 into Depth and leaves the node's other bits unchanged.
			treeNode.Depth |= 4;
		}
	}
}
