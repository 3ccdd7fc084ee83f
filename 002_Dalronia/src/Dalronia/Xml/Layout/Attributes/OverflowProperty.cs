/*
 * Defines the overflow attribute, pairing the integer constants 0 to 6 with their keyword names in
 * a lookup map, with auto as the default value.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class OverflowProperty :AttributeBase 
	{
		public const int Inherit=0;
		public const int Visible=1;
		public const int Hidden=2;
		public const int Scroll=3;
		public const int ErrorIfOverflow=4;
		public const int Repeat=5;
		public const int Auto=6;
		
		private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords=
			AttributeFactory.CreateAttributeMap(0,"inherit",1,"visible",2,"hidden",3,"scroll",
				4,"error-if-overflow",5,"repeat",6,"auto");
		
		internal OverflowProperty(Tag namespaceTag,Tag nameTag):
			base(namespaceTag,nameTag)
		{
			this.DefaultValue=keywords["auto"];
		}
		
		public override void Parse(ParseContext attribute,
			IXmlNode node,
			System.Xml.IXmlLineInfo lineInfo,
			XmlTree tree)
		{
			// Only the seven listed keywords are accepted; unlike AutoProperty, this class does
			// not fall back to raw text, so any other text goes straight to ReportInvalidValue.
			if (!TryReadKeyword(attribute,node,keywords))
				ReportInvalidValue(attribute,node,lineInfo,tree);
		}
	}
}
