/*
 * Parses a page size. It takes a single keyword such as auto, landscape or a paper name. Otherwise
 * it takes one or two numbers, stored as a ListAttribute.
 */
using System;
using Dalronia;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using PairsAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class PageSizeAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {

		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Landscape = 2;
		public const int Portrait = 3;
		public const int Letter = 4;
		public const int Legal = 5;
		public const int Ledger = 6;
		public const int A4 = 7;
		public const int A5 = 8;
		public const int A3 = 9;
		public const int B4 = 10;
		public const int B5 = 11;

		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Inherit, "inherit", Auto, "auto",
				Landscape, "landscape", Portrait, "portrait",
				Letter, "letter", Legal, "legal",
				Ledger, "ledger", A4, "A4",
				A5, "A5", A3, "A3",
				B4, "B4", B5, "B5");

		public PageSizeAttribute(Tag tag, Tag groupTag)
			: base(tag, groupTag) {
		}

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
			if (TryReadKeyword(value, node, keywords))
				return;

			ListAttribute attr = new ListAttribute();
			int end = 0;

			// Reads numbers until the text is used up or ReadNumber returns null.
			while (end < value.Length) {
				Dalronia.Xml.Attributes.LengthAttribute tmp = ReadNumber(value, ref end, node);
				if (tmp == null)
					break;

				attr.Items.Add(tmp);
			}

			// Stored only if the whole value was consumed and held one or two numbers; e.g. two
			// lengths are stored, but three, or trailing text, are reported.
			if (end == value.Length && attr.Items.Count > 0 && attr.Items.Count < 3) {
				node.Attributes[this] = attr;
				return;
			}

			ReportInvalidValue(value, node, lineInfo, errorHandler);
		}
	}
}
