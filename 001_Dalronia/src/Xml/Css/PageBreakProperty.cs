/*
 * Parses page-break properties with two keyword sets: ValueParser accepts auto, always, avoid,
 * left, right and inherit, while ContextParser accepts only auto, avoid and inherit. Both delegate
 * matching to TryApplyKeyword and validate whatever it rejects.
 */
namespace Dalronia.XML.Css
{
	using System.Collections;

	using Dalronia.Core;

	internal class PageBreakProperty
	{
		public const int Inherit         =   1;
		public const int Auto          =   2;
		public const int Always         =   3;
		public const int Avoid         =   4;
		public const int Left          =	5;
		public const int Right         =	6;
		
		static private readonly Hashtable				ValueKeywords		=	new Hashtable( 6 );
		/// <summary>
		/// A subset of ValueKeywords that holds the same token objects for its three keys.
		/// </summary>
		static private readonly Hashtable				ContextKeywords		=	new Hashtable( 3 );

		public static readonly XmlTreeParser.AttributeParseHandler              ValueParser        =   new XmlTreeParser.AttributeParseHandler( ParseValue );

		public static readonly XmlTreeParser.AttributeParseHandler              ContextParser        =   new XmlTreeParser.AttributeParseHandler( ParseContext );
		
		static PageBreakProperty()
		{
			Dalronia.Core.TextSlice	auto		=	(Dalronia.Core.TextSlice) "auto";
			Token				aut			=	new Token( 2, "auto" );

			Dalronia.Core.TextSlice	avoid		=	(Dalronia.Core.TextSlice) "avoid";
			Token				avd			=	new Token( 4, "avoid" );

			Dalronia.Core.TextSlice	inherit		=	(Dalronia.Core.TextSlice) "inherit";
			Token				inht		=	new Token( 1, "inherit" );
			
			
			
			// Chained assignment stores one token object in both tables, so both parsers produce
			// the same instance for auto, and likewise for avoid and inherit below.
			ContextKeywords[auto]						=	ValueKeywords[auto]
			=	aut;

			ContextKeywords[avoid]					=	ValueKeywords[avoid]
			=	avd;

			// left, right and always go only into ValueKeywords, so ContextParser rejects them.
			ValueKeywords[(TextSlice) "left"]			=	new Token( 5, "left" );
			ValueKeywords[(TextSlice) "right"]			=	new Token( 6, "right" );
			ValueKeywords[(TextSlice) "always"]			=	new Token( 3, "always" );

			ContextKeywords[inherit]					=	ValueKeywords[inherit]
			=	inht;
		}

		private static void ParseValue( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			if( !Dalronia.XML.CssValueParser.TryApplyKeyword( ValueKeywords, source, context, node ) ){
				ElementInfo.ValidateAttribute( source, context, node );
			}
		}

		private static void ParseContext( XmlReaderBase source, ElementInfo context, IXmlNode node )
		{
			if( !Dalronia.XML.CssValueParser.TryApplyKeyword( ContextKeywords, source, context, node ) ){
				ElementInfo.ValidateAttribute( source, context, node );
			}
		}
	}
}
