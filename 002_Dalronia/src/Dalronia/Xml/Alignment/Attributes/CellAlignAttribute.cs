/*
 * Parses a table cell alignment keyword into one of five integer codes. The raw value is looked up
 * first, then a normalized copy of it. Only when both lookups fail is the value reported as
 * invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class CellAlignAttribute : CssAttributeParser
	{
		public const System.Int32 Center = 2;
		public const System.Int32 Justify = 4;
		public const System.Int32 Left = 5;
		public const System.Int32 Right = 6;
		public const System.Int32 Char = 15;

		/// <summary>
		/// Arguments alternate between code and keyword, so "char" maps to 15 and "justify" maps to
		/// 4.
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(new System.Object[] { Center, "center", Char, "char", Justify, "justify", Left, "left", Right, "right" });

		internal CellAlignAttribute(Tag name, Tag alternateName)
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
