/*
 * Reads a value made of number-then-color pairs into a ListAttribute. When n22CB returns false at
 * the final position, the list is stored on the node keyed by this parser; otherwise the value is
 * reported as unknown.
 */
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Text;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout.Attributes {
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class ListParser: NamedAttributeParser {
		public ListParser( Tag primaryTag, Tag secondaryTag )
		: base(primaryTag, secondaryTag)
		{
		}

		public override void Parse(FormatTemplate text, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
			int position = 0;
			int colorState = -1;
			LengthValue length;
			ColorAttribute color;
			ListAttribute list= new ListAttribute();
			while(text.n2B4E(',', ref position)) {
				if ((length= ParseNumber(text, ref position)) == null) {
					break;
				}
				list.Items.Add(length);
				// The number is already in the list when reading the color fails, so a break can
				// leave an odd number of items.
				if ((color= ReadColorCore(text, ref position, ref colorState, node, Dalronia.Xml.Styles.CssColorTable.Colors)) == null) {
					break;
				}
				list.Items.Add(color);
			}
			if (!text.n22CB(ref position)) {
				node.Attributes[this]=  list;
				return;
			}
			ReportUnknownValue(text, node, lineInfo, tree);
		}
	}
}
