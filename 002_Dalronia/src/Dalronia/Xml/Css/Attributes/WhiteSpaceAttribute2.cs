/*
 * Parses a white-space keyword from six options, with "normal" as the default value, and on a
 * valid keyword also sets a flag bit in the node's Depth.
 */
using System.ComponentModel;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class WhiteSpaceAttribute2 : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Normal = 1;
		public const int Pre = 2;
		public const int Nowrap = 3;
		public const int PreWrap = 4;
		public const int PreLine = 5;

		/// <summary>
		/// Cached in the constructor; the values field initializer has already run by then, so the
		/// lookup of "normal" finds its entry.
		/// </summary>
		private readonly AttributeValue defaultValue;

		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"inherit",
			1,
			"normal",
			2,
			"pre",
			3,
			"nowrap",
			4,
			"pre-wrap",
			5,
			"pre-line"
		});

		protected override AttributeValue DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}

		public WhiteSpaceAttribute2(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
			defaultValue = values["normal"];
		}

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
			else
			{
				// ApplyFlags runs only after a keyword was read, so an invalid value leaves Depth
				// untouched.
				ApplyFlags(node);
			}
		}

		public override void ApplyFlags(ElementNode node)
		{
			// OR-ing keeps the other bits and makes repeated calls harmless: a Depth of 3 becomes
			// 7, and 7 stays 7.
			node.Depth |= 4;
		}
	}
}
