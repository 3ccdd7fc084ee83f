/*
 * Parses a horizontal alignment keyword into Left 1, Right 2 or Center 3. It tries the raw value
 * and then its normalized form before reporting the value invalid.
 */
using Dalronia.Xml.Css;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    internal class HorizontalAlignAttribute2 : CssAttributeParser
	{
		public const System.Int32 Left = 1;
		public const System.Int32 Right = 2;
		public const System.Int32 Center = 3;

		/// <summary>
		/// The map lists the pairs in a different order from the constants, but lookup is by
		/// keyword, so "center" still yields 3.
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(Left, "left", Center, "center", Right, "right");

		public HorizontalAlignAttribute2(Tag name, Tag alternateName)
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
