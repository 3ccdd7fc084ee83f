/*
 * Attribute parser that tries the inherited chain parsing on a node and reports an invalid value
 * whenever that parsing returns false.
 */
using System.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class FallbackTagParser : EnumAttributeBase
	{
		internal FallbackTagParser( Tag tag, Tag ownerTag )
			: base( tag, ownerTag )
		{}

		public override void Parse( ParseContext context, Dalronia.Xml.IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree )
		{
			if ( !TryParseChain( context, node ) )
			{
				ReportInvalidValue(  context,  node,  lineInfo,  tree  );
			}
		}
	}
}
