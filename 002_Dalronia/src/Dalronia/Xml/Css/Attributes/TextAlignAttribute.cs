/*
 * Reads the text alignment value as one of seven keywords, "inherit" (0) through "size" (6),
 * numbered like the public constants. Any other value is reported through ReportInvalidValue with
 * the node's line info and error handler.
 */
namespace Dalronia.Xml.Css.Attributes{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
using Dalronia;
using Dalronia.Collections;
using System.Xml;
using System.Xml.Serialization;
using Xml;
using Dalronia.Core;

	public class TextAlignAttribute: Dalronia.Xml.Css.Attributes.CssAttributeParser{
		public const int Inherit = 0;
		public const int Relative = 1;
		public const int Start = 2;
		public const int End = 3;
		public const int Center = 4;
		public const int Justify = 5;
		public const int Size = 6;

		/// <summary>
		/// Each number here must equal the constant of the same name above, so a new keyword needs
		/// both.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit", 
			1, "relative", 
			2, "start", 
			3, "end", 
			4, "center", 
			5, "justify", 
			6, "size"
		);

		internal TextAlignAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
