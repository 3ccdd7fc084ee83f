/*
 * Parses a vertical-alignment value made of one keyword, optionally followed by an integer. A lone
 * keyword is stored as it is, while a keyword plus an integer becomes a two-item ListAttribute, so
 * "axis 2" stores [axis, 2].
 */
namespace Dalronia.Xml.Layout.MathAttributes {
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class VerticalAlignment : Dalronia.Xml.Css.Attributes.CssAttributeParser {
		public const int Top = 1;
		public const int Bottom = 2;
		public const int Center = 3;
		public const int Baseline = 4;
		public const int Axis = 5;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			1, "top",
			2, "bottom",
			3, "center",
			4, "baseline",
			5, "axis"
		);
		public VerticalAlignment(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {}
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// nOffset is passed by ref through every read, so each step carries on where the
			// previous one stopped.
			int nOffset = 0;
			PropertyValue keyword = ReadKeyedValue(context, ref nOffset, node, keywords);
			if(keyword == null) {
				this.ReportInvalidValue(context, node, lineInfo, tree);
			} else {
				// When nothing follows the keyword, the plain keyword value is stored.
				if(!context.SkipWhitespace(ref nOffset)) {
					node.Attributes[this] = keyword;
				} else {
					Dalronia.Xml.Attributes.ListAttribute list = new Dalronia.Xml.Attributes.ListAttribute(2);
					list.Items.Add(keyword);
					PropertyValue number = this.ReadInteger(context, ref nOffset, node);
					if(number == null) {
						this.ReportInvalidValue(context, node, lineInfo, tree);
					} else {
						list.Items.Add(number);
						// Any text after the integer, as in "axis 2 3", makes the value invalid,
						// and nothing is stored.
						if(!context.SkipWhitespace(ref nOffset)) {
							node.Attributes[this] = list;
						} else {
							this.ReportInvalidValue(context, node, lineInfo, tree);
						}
					}
				}
			}
		}
	}
}
