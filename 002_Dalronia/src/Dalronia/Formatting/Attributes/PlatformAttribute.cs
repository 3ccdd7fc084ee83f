namespace Dalronia.Formatting.Attributes{
using Dalronia;
using Dalronia.Collections;
using Dalronia.Common;
using Dalronia.Core;
using Dalronia.Xml;
using Dalronia.Xml.Tags;
using System.Xml;

	public class PlatformAttribute: EnumAttributeBase{
		public const int Dos = 0;
		public const int Mac = 1;
		public const int Win = 2;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "dos", 
			1, "mac", 
			2, "win"
		);

		internal PlatformAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadNamedValue(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
