/*
 * Parses preserve, collapse, preserve-breaks or discard, defaults to collapse, and on a successful
 * parse sets bit 0x04 in the node's Depth.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class WhiteSpaceProperty : CssAttributeParser
	{
		/// <summary>
		/// Preserve uses code 0, the code other properties here give to inherit, and this map has
		/// no inherit keyword.
		/// </summary>
		public const int Preserve = 0;
		public const int Collapse = 1;
		public const int PreserveBreaks = 2;
		public const int Discard = 3;

		private readonly StringKeyDictionary<ValueAttribute> keywords =
			AttributeFactory.CreateAttributeMap(Preserve, "preserve", Collapse, "collapse", PreserveBreaks, "preserve-breaks", Discard, "discard");

		private readonly ValueAttribute defaultValue;

		public WhiteSpaceProperty(Tag ownerTag, Tag valueTag)
				: base(ownerTag, valueTag)
		{
			// Looked up once, so DefaultValue returns the same collapse instance every time.
			defaultValue = keywords["collapse"];
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (TryReadKeyword(input, node, keywords)) ApplyFlags(node);
			else ReportInvalidValue(input, node, lineInfo, tree);
		}
		
		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth |= 0x04;
		}

		protected override ValueAttribute DefaultValue
		{
			get { return defaultValue; }
		}
	}
}
