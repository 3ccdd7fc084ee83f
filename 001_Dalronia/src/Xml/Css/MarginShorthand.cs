/*
 * Parses margin values. ParseAuto accepts a single value for one edge, while ParseBox reads up to
 * four values and spreads them over the four margin edges through ApplyEdgeValues. Both look
 * values up in the same auto table, and ParseBox keeps the raw text under the shorthand name on
 * success.
 */
namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	using System;
	using System.Collections;

	using Dalronia.Core;

	internal class MarginShorthand
	{
		public const int    Auto         =   2;

		/// <summary>
		/// Holds only auto, with code 2 to match the Auto constant; both parsers pass it to
		/// ParseTokenValue.
		/// </summary>
		static internal Hashtable           AutoLookup        =   new Hashtable( 1 );

		public static readonly XmlTreeParser.AttributeParseHandler           AutoParser        =   new XmlTreeParser.AttributeParseHandler( ParseAuto );
		public static readonly XmlTreeParser.AttributeParseHandler           BoxParser        =   new XmlTreeParser.AttributeParseHandler( ParseBox );
		
		static MarginShorthand()
		{
			Dalronia.Core.TextSlice	auto	=	(Dalronia.Core.TextSlice) "auto";
				AutoLookup.Add( auto,	new Token( 2, "auto" ) );
		}

		private static void ParseAuto( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();
			IXmlValue	value	=	CssValueParser.ParseTokenValue( text, ref pos, ref tokenLength, AutoLookup, false );

			if( value != null ){
				node.Attributes.Add( source.CurrentAttributeTag, value );
				if( !text.SkipWhitespace(ref pos) ){
					return;
				}
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		public static void ParseBox( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			//	margin
			
			Dalronia.Core.TextSlice	text	=	source.AttributeValue.Trim();
			
			if( CssValueParser.TrySetInherit( text, source.CurrentAttributeTag, node ) ){
				return;
			}
			
			int		pos		=	0;
			int		tokenLength		=	-1;
			IXmlValue[]	values		=	new IXmlValue[4];
			int		count		=	0;
			
			// tokenLength is shared across iterations by reference. A fifth or unreadable value
			// sends the attribute to validation and ends the loop, but the values read so far are
			// still applied.
			while( text.SkipWhitespace(ref pos) ){
				if( count < 4 ){
					IXmlValue	value;
					if( ( value = CssValueParser.ParseTokenValue(text, ref pos, ref tokenLength, AutoLookup, true) ) != null ){
						values[count++]	=	value;
						continue;
					}
				}
			
				ElementInfo.ValidateAttribute( source, context, node );
				break;
			}
			
			// When ApplyEdgeValues reports failure, the raw text is not stored and the attribute
			// is validated, which can be a second time if the loop already did so.
			if( CssValueParser.ApplyEdgeValues( node, values, count, PropertyNames.MarginTop, PropertyNames.MarginRight, PropertyNames.MarginBottom, PropertyNames.MarginLeft) ){
				node.Attributes.Add( source.CurrentAttributeTag, new IdentifierValue(text) );
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
	}
}
