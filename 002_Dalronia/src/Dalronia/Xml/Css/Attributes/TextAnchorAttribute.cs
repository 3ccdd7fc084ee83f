/*
 * Accepts only start, middle or end, and reports anything else as invalid. An unset value defaults
 * to start, and the property is inherited.
 */
using Dalronia;

using System.Xml;
using Dalronia.Xml.Attributes;


namespace Dalronia.Xml.Css.Attributes {
	using PairsAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class TextAnchorAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {

		/// <summary>
		/// Values start at 1, and this map has no entry for 0 or for inherit.
		/// </summary>
		public const int Start = 1;
		public const int Middle = 2;
		public const int End = 3;

		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> keywords = AttributeFactory.CreateAttributeMap(
			Start, "start", Middle, "middle", End, "end");

		public TextAnchorAttribute(Tag tag, Tag groupTag)
			: base(tag, groupTag) {
		}

		protected override PairsAttribute DefaultValue {
			get { return keywords["start"]; }
		}

		public override bool Inherited { get { return true; } }

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
			if (TryReadKeyword(value, node, keywords))
				return;

			ReportInvalidValue(value, node, lineInfo, errorHandler);
		}
	}
}
