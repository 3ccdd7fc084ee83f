namespace Dalronia.Formatting.Attributes{
using Dalronia;
using Dalronia.Collections;
using Dalronia.Common;
using Dalronia.Core;
using Dalronia.Xml;
using Dalronia.Xml.Tags;
using System.Xml;

	public class OuterInnerAttribute: EnumAttributeBase{
		public const int Inner = 0;
		public const int Outer = 1;
		
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inner", 
			1, "outer"
		);

		internal OuterInnerAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadNamedValue(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
