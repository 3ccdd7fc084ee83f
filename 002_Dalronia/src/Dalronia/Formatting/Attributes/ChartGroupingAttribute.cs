namespace Dalronia.Formatting.Attributes{
using Dalronia;
using Dalronia.Collections;
using Dalronia.Common;
using Dalronia.Core;
using Dalronia.Xml;
using Dalronia.Xml.Tags;
using System.Xml;

	public class ChartGroupingAttribute: EnumAttributeBase{
		public const int Series = 0;
		public const int Category = 1;
		public const int SeriesEl = 2;
		public const int CategoryEl = 3;
		public const int AllAtOnce = 4;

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
			if(!TryReadNamedValue(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
