/*
 * Parses a border style keyword (none, solid or dashed) into a shared attribute value and reports
 * any other text as invalid; when the attribute is absent, the default is the none entry.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Xml2PDF;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using AttributeValueBase = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class BorderStyleProperty : CssValueParser
	{
		/// <summary>
		/// These codes equal the numbers passed to CreateAttributeMap below, so solid maps to the
		/// value with code 2.
		/// </summary>
		public const int 
			None = 1,
			Solid = 2,
			Dashed = 3;

		private readonly StringKeyDictionary<AttributeValueBase> values =
			AttributeFactory.CreateAttributeMap(1, "none", 2, "solid", 3, "dashed");

		public BorderStyleProperty(Tag name, Tag namespaceName) : base(name, namespaceName) {}

		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(value, element, values)) ReportInvalidValue(value, element, lineInfo, tree);
		}

		protected override AttributeValueBase DefaultValue { get { return values["none"]; } }
	}
}
