/*
 * Parses length attributes: a single length expression, or a list of up to four lengths spread
 * over the padding edges. Both accept inherit first and send anything they cannot parse to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	using System;

	using Dalronia.Core;

	internal class LengthShorthand
	{
		private static void ParseSingle( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			Dalronia.Core.TextSlice	text		=	source.AttributeValue.Trim();
			
			if( CssValueParser.TrySetInherit( text, source.CurrentAttributeTag, node ) ){
				return;
			}
			
			IXmlValue			value;
			
			int				pos 		=	0;
			// A null result from ParseExpression falls through to validation.
			ILengthValue			length		=	Dalronia.XML.CssValueParser.ParseExpression( text, ref pos );
			value		=	length;
			
			if( length != null ){
				node.Attributes.Add( source.CurrentAttributeTag, value );
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}

		public static readonly XmlTreeParser.AttributeParseHandler           SingleParser        =   new XmlTreeParser.AttributeParseHandler( ParseSingle );

		
		private static void ParseList( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			Dalronia.Core.TextSlice	text		=	source.AttributeValue.Trim();
			
			if( CssValueParser.TrySetInherit( text, source.CurrentAttributeTag, node ) ){
				return;
			}
			
			int				pos		=	0;
			IXmlValue[]			values		=	new IXmlValue[4];
			int				count		=	0;
			
			while( text.SkipWhitespace(ref pos) ){
				// A fifth item fails the count check and is validated, and the loop then stops,
				// but the values already read still go to ApplyEdgeValues.
				if( count < 4 ){
					ILengthValue		value;
					if( ( value = Dalronia.XML.CssValueParser.ParseOptionalGroup( text, ref pos ) ) != null ){
						values[count++]		=	value;
						continue;
					}
				}
			
				ElementInfo.ValidateAttribute( source, context, node );
				break;
			}
			
			// The edge properties are always the padding ones, whatever attribute name is being
			// parsed; on success the raw text is also kept under that name.
			if( CssValueParser.ApplyEdgeValues( node, values, count, PropertyNames.PaddingTop, PropertyNames.PaddingRight, PropertyNames.PaddingBottom, PropertyNames.PaddingLeft) ){
				node.Attributes.Add( source.CurrentAttributeTag, new IdentifierValue(text) );
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		public static readonly XmlTreeParser.AttributeParseHandler           ListParser        =   new XmlTreeParser.AttributeParseHandler( ParseList );
	}
}
