/*
 * Parses a list marker. It takes inherit or none on their own, or else a marker keyword (accent,
 * dot, circle, disc) followed by a position (before, after). Both are read from the same running
 * offset.
 */
using Dalronia;
using Dalronia.Xml.Attributes;
using System.Xml;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Css.Attributes {
	using PairsAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class ListMarkerAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {

		public const int Inherit = 0;
		public const int None = 1;
		public const int Accent = 2;
		public const int Dot = 3;
		public const int Circle = 4;
		public const int Disc = 5;
		public const int Before = 6;
		public const int After = 7;

		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", None, "none");
		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> markers = AttributeFactory.CreateAttributeMap(Accent, "accent", Dot, "dot",
			Circle, "circle", Disc, "disc");
		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> positions = AttributeFactory.CreateAttributeMap(Before, "before", After, "after");

		internal ListMarkerAttribute(Tag tag, Tag groupTag)
			: base(tag, groupTag) {
		}

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
			if (TryReadKeyword(value, node, keywords))
				return;

			// The marker is always item 0 and the position item 1; e.g. "dot after" stores [Dot,
			// After].
			ListAttribute items = new ListAttribute(Accent, value);
			int end = 0;

			items.Items.Add(ReadKeyedValue(value, ref end, node, markers));
			// A missing marker is reported as invalid without trying to read a position.
			if (items.Items[0] != null) {
				items.Items.Add(ReadKeyedValue(value, ref end, node, positions));
				// The value is stored only when IsAtEnd returns true after the position read;
				// every other outcome reports an error.
				if (value.IsAtEnd(ref end)) {
					node.Attributes[this] = items;
					return;
				}
			}

			ReportInvalidValue(value, node, lineInfo, errorHandler);
		}
	}
}
