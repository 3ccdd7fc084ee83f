/*
 * Reads the value as one of five keywords, from "series" (0) to "allAtOnce" (4). The keyword map
 * gives each string the same number as the matching public constant, and a value outside the map
 * is passed to ReportInvalidValue.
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

	public class ChartGroupingAttribute: EnumAttributeBase{
		public const int Series = 0;
		public const int Category = 1;
		public const int SeriesEl = 2;
		public const int CategoryEl = 3;
		public const int AllAtOnce = 4;

		/// <summary>
		/// "seriesEl" and "categoryEl" are separate keywords with their own numbers, 2 and 3, not
		/// variants of "series" and "category".
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "series", 
			1, "category", 
			2, "seriesEl",
			3, "categoryEl",
			4, "allAtOnce"
		);

		internal ChartGroupingAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
