/*
 * Parses a block alignment value, which must be one of the keywords left, right, bottom, top or
 * middle. Any other value is passed to ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
namespace Dalronia.Xml.Alignment.Attributes
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class BlockAlignAttribute : CssValueParser
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int Bottom = 3;
		public const int Top = 4;
		public const int Middle = 5;
		
		/// <summary>
		/// Each keyword maps to the constant of the same name, for example "top" to 4 and "middle"
		/// to 5.
		/// </summary>
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Left, "left", Right, "right", Bottom, "bottom", Top, "top", Middle, "middle");
		

		public BlockAlignAttribute(Tag ownerTag, Tag tag):base(ownerTag, tag) { }

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadKeyword(data, context, keywords))
			{
				ReportInvalidValue(data, context, line, tree);
			}
		}
	}
}
