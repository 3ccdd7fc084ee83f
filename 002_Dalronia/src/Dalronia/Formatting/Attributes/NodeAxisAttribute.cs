/*
 * Parses this attribute against thirteen keywords, "self" (0) through "none" (12), whose numbers
 * match the public constants. Unlike the single-keyword parsers beside it, Parse calls
 * TryReadKeyedList, so the value is read as a list checked against the same map. A failed read
 * goes to ReportInvalidValue.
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

	public class NodeAxisAttribute: EnumAttributeBase{
		/// <summary>
		/// These constants are not alphabetical: "self" is 0 and "none" is 12, so the map's pairs
		/// follow the numbers, not the names.
		/// </summary>
		public const int Self = 0;
		public const int Ch = 1;
		public const int Des = 2;
		public const int DesOrSelf = 3;
		public const int Par = 4;
		public const int Ancst = 5;
		public const int AncstOrSelf = 6;
		public const int FollowSib = 7;
		public const int PrecedSib = 8;
		public const int Follow = 9;
		public const int Preced = 10;
		public const int Root = 11;
		public const int None = 12;
		
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "self", 
			1, "ch", 
			2, "des",
			3, "desOrSelf",
			4, "par",
			5, "ancst",
			6, "ancstOrSelf",
			7, "followSib",
			8, "precedSib",
			9, "follow",
			10, "preced",
			11, "root",
			12, "none"
		);

		internal NodeAxisAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyedList(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
