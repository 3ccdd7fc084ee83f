/*
 * Parses a value that is either an integer or the single keyword nary, and reports any other text
 * as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml2PDF;
using Dalronia.Xml.MathMl;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using AttributeValueBase = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class NaryProperty : CssValueParser
	{
		public const int Nary = 1;
		private readonly StringKeyDictionary<AttributeValueBase> values = AttributeFactory.CreateAttributeMap(1, "nary");

		internal NaryProperty(Tag name, Tag namespaceName) : base(name, namespaceName) {}

		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The integer form is tried first, and the keyword table is checked only when that
			// fails, so nary yields the value with code 1.
			if (!TryReadInteger(value, element) && !TryReadKeyword(value, element, values)) ReportInvalidValue(value, element, lineInfo, tree);
		}
	}
}
