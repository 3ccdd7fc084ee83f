/*
 * Parses an image alignment keyword (left, right, bottom, top or middle) into codes 1 to 5. An
 * unmatched value gets one normalized retry before it is reported invalid.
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
	internal class ImageAlignAttribute : CssAttributeParser
	{
		public const System.Int32 Left = 1;
		public const System.Int32 Right = 2;
		public const System.Int32 Bottom = 3;
		public const System.Int32 Top = 4;
		public const System.Int32 Middle = 5;

		/// <summary>
		/// Codes follow the constants declared above, so "bottom" is 3 and "top" is 4 here, whereas
		/// the edge parser gives top 3.
		/// </summary>
		private readonly StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(Left, "left", Right, "right", Bottom, "bottom", Top, "top", Middle, "middle");

		public ImageAlignAttribute(Tag name, Tag alternateName)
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
