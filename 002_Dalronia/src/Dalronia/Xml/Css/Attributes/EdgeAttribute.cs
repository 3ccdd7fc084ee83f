/*
 * Parses an edge CSS value. It takes a single inherit or none keyword, or else a run of start, end
 * and end-edge keywords. The run is stored on the node as a ListAttribute.
 */
using Dalronia;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;
using System.Xml;


namespace Dalronia.Xml.Css.Attributes {
	using PairsAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class EdgeAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {

		public const int Inherit = 0;
		public const int None = 1;
		public const int Start = 2;
		public const int End = 3;
		public const int EndEdge = 4;

		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", None, "none");
		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> edges =
			AttributeFactory.CreateAttributeMap(Start, "start", End, "end", EndEdge, "end-edge");

		internal EdgeAttribute(Tag tag, Tag groupTag)
			: base(tag, groupTag) {
		}

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
			if (TryReadKeyword(value, node, keywords))
				return;

			ListAttribute attr = new ListAttribute();
			int end = 0;
			PairsAttribute tmp;

			// Reads keywords one at a time, moving end forward, until the value ends or a token is
			// not in the edges map.
			while (!value.IsAtEnd(ref end)) {
                if ((tmp = ReadKeyedValue(value, ref end, node, edges)) == null)
					break;
				attr.Items.Add(tmp);
			}

			// With no edge keyword recognised, the value is reported as invalid and nothing is
			// stored.
			if (attr.Items.Count == 0) {
				ReportInvalidValue(value, node, lineInfo, errorHandler);
				return;
			}

			node.Attributes[this] = attr;
		}
	}
}
