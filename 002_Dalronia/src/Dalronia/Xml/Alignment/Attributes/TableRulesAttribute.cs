/*
 * Parses a table rules keyword into one of five codes, from None 1 to All 5. A raw miss is retried
 * with the normalized value before the value is reported invalid.
 */
using System;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class TableRulesAttribute : CssAttributeParser
	{
		public const System.Int32 None = 1;
		public const System.Int32 Groups = 2;
		public const System.Int32 Rows = 3;
		public const System.Int32 Columns = 4;
		public const System.Int32 All = 5;

		/// <summary>
		/// Columns is matched by the keyword "cols", not "columns".
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(None, "none", Groups, "groups", Rows, "rows", Columns, "cols", All, "all");

		public TableRulesAttribute(Tag name, Tag alternateName)
			: base(name, alternateName)
		{

		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			if (!TryReadKeyword(input, node, keywords) && !TryReadKeyword(ParseInput.Create(input.Normalize()), node, keywords))
            {
                ReportInvalidValue(input, node, lineInfo, document);
            }
		}
	}
}
