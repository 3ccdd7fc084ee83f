/*
 * Defines an inherited whitespace attribute whose keywords map to the constants 0 to 4, with
 * treat-as-space as the default. A successful parse also marks the node through ApplyFlags, while
 * an invalid value is reported and the node is left unmarked.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class WhiteSpaceProperty :AttributeBase 
	{
		public const int Inherit=0;
		public const int Ignore=1;
		public const int Preserve=2;
		public const int TreatAsSpace=3;
		public const int TreatAsZeroWidthSpace=4;

		private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords=
			AttributeFactory.CreateAttributeMap(0,"inherit",1,"ignore",
				2,"preserve",
				3,"treat-as-space",
				4,"treat-as-zero-width-space");
		
		internal WhiteSpaceProperty(Tag namespaceTag,Tag nameTag):
			base(namespaceTag,nameTag)
		{
			this.DefaultValue=keywords["treat-as-space"];
			this.Inherited=true;
		}
		
		public override void Parse(ParseContext attribute,
			IXmlNode node,
			IXmlLineInfo lineInfo,
			XmlTree tree)
		{
			if (!TryReadKeyword(attribute,node,keywords))
			{				
				ReportInvalidValue(attribute,node,lineInfo,tree);
				return;
			}
			
			// Flags are applied only after a keyword has been read, which the early return above
			// ensures.
			ApplyFlags(node);
		}
		
		public override void ApplyFlags(IXmlNode target)
		{
			// Sets the value 4 on the target's Depth with a bitwise OR, so other bits are kept and
			// repeated calls change nothing further.
			target.Depth|=4;
		}
	}
}
