using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class AutoProperty :AttributeBase 
	{
		public const int Auto=1;

		private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords=
			AttributeFactory.CreateAttributeMap(1,"auto");
		
		internal AutoProperty(Tag namespaceTag,Tag nameTag):
			base(namespaceTag,nameTag)
		{
			this.DefaultValue=keywords["auto"];
		}
		
		public override void Parse(ParseContext attribute,
			IXmlNode node,
			IXmlLineInfo lineInfo,
			XmlTree tree)
		{
			// A keyword is tried first, then any text as a string. An error is reported only if both
			// attempts fail.
			if (!TryReadKeyword(attribute,node,keywords) && 
				!TryReadRawText(attribute,node))
				ReportInvalidValue(attribute,node,lineInfo,tree);
		}
	}
}
