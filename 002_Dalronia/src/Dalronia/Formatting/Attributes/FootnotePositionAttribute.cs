/*
 * Accepts one of four keywords, "beneathText", "docEnd", "pageBottom" and "sectEnd", numbered 0 to
 * 3 in both the keyword map and the public constants. Any other value is reported as invalid
 * through the error handler.
 */
namespace Dalronia.Formatting.Attributes{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
using Dalronia;
using Dalronia.Collections;
using Dalronia.Core;
using Dalronia.Xml;
using System.Xml;

	public class FootnotePositionAttribute: EnumAttributeBase{
		public const int BeneathText = 0;
		public const int DocEnd = 1;
		public const int PageBottom = 2;
		public const int SectEnd = 3;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "beneathText", 
			1, "docEnd", 
			2, "pageBottom", 
			3, "sectEnd"
		);

		internal FootnotePositionAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// Parse itself stores nothing on failure; it only triggers the error report.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
