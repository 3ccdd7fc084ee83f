namespace Dalronia.Formatting.Attributes{
using Dalronia;
using Dalronia.Collections;
using Dalronia.Common;
using Dalronia.Core;
using Dalronia.Xml;
using Dalronia.Xml.Tags;
using System.Xml;

	public class DropCapAttribute: EnumAttributeBase{
		public const int Drop = 0;
		public const int Margin = 1;
		public const int None = 2;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "drop", 
			1, "margin", 
			2, "none"
		);

		internal DropCapAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadNamedValue(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
