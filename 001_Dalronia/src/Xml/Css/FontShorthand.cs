/*
 * Parses CSS font properties from XML attribute values into a node's attributes. The static
 * constructor fills keyword tables for family, style, weight, stretch, variant, size, line height,
 * decoration and system fonts, and every parser matches the trimmed value against them. Style,
 * weight, stretch, variant and family each have a bool worker that advances a position passed by
 * reference, plus a void entry point that starts it at 0 and hands failures or leftover text to
 * ElementInfo.ValidateAttribute. The font shorthand reuses those workers over one position and
 * writes the longhand properties as it goes. Unless the first token is a system font, it then
 * stores the whole raw text under its own name.
 */
namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	using System;
	using System.Collections;

	using Dalronia.Core;

	internal class FontShorthand
	{
		/// <summary>
		/// Codes for the system font tokens in SystemFonts; the static constructor builds those
		/// tokens from these constants, so changing one changes the stored code.
		/// </summary>
		public const int Caption                    = 43;
		public const int Icon                       = 44;
		public const int Menu                       = 45;
		public const int MessageBox                 = 46;
		public const int SmallCaption               = 47;
		public const int StatusBar                  = 48;

		/// <summary>
		/// Keys are the six system font names plus inherit; Parse checks the first token of the
		/// shorthand against this table before trying anything else.
		/// </summary>
		static internal Hashtable                       SystemFonts        =   new Hashtable( 7 );
		
		/// <summary>
		/// These constants, like those of the sibling nested classes, repeat literal codes that the
		/// static constructor passes to new Token, so a code changed here must also be changed
		/// there.
		/// </summary>
		public class FontFamilyValues{
			public const int Serif                  = 2;
			public const int SansSerif              = 3;
			public const int Cursive                = 4;
			public const int Fantasy                = 5;
			public const int Monospace              = 6;

			/// <summary>
			/// Filled only by FontShorthand's static constructor. This nested class is a separate
			/// type, so reading the table directly does not run that constructor, and it can be
			/// found empty if FontShorthand has not been used yet.
			/// </summary>
			static internal Hashtable                   FamilyLookup        =   new Hashtable( 6 );
		}

		public class Style{
			/// <summary>
			/// Normal is 7 here and in the weight, stretch, variant and line height classes because
			/// one shared normal token goes into all five tables.
			/// </summary>
			public const int Normal                 = 7;
			public const int Italic                 = 8;
			public const int Oblique                = 9;
			public const int Backslant              = 10;

			static internal Hashtable                   StyleLookup        =   new Hashtable( 5 );
		}

		public class FontWeightValues{
			public const int Normal                 = 7;
			public const int Bold                   = 11;
			public const int Bolder                 = 12;
			public const int Lighter                = 13;
			/// <summary>
			/// Numeric weights map to codes of 13 plus the weight divided by 100: 100 gives 14, 700
			/// gives 20 and 900 gives 22.
			/// </summary>
			public const int Weight100              = 14;
			public const int Weight200              = 15;
			public const int Weight300              = 16;
			public const int Weight400              = 17;
			public const int Weight500              = 18;
			public const int Weight600              = 19;
			public const int Weight700              = 20;
			public const int Weight800              = 21;
			public const int Weight900              = 22;

			static internal Hashtable                   WeightLookup        =   new Hashtable( 14 );
		}
		public class FontStretchValues{
			public const int Normal                 = 7;
			public const int Wider                  = 23;
			public const int Narrower               = 24;
			/// <summary>
			/// Absolute stretch keywords take 25 to 32 in the order the constructor adds them,
			/// after the relative wider and narrower at 23 and 24.
			/// </summary>
			public const int UltraCondensed         = 25;
			public const int ExtraCondensed         = 26;
			public const int Condensed              = 27;
			public const int SemiCondensed          = 28;
			public const int SemiExpanded           = 29;
			public const int Expanded               = 30;
			public const int ExtraExpanded          = 31;
			public const int UltraExpanded          = 32;

			static internal Hashtable                   StretchLookup        =   new Hashtable( 12 );
		}

		public class FontVariantValues{
			public const int Normal                 = 7;
			public const int SmallCaps              = 33;

			static internal Hashtable                   VariantLookup        =   new Hashtable( 3 );
		}
		        
		public class Size{
			/// <summary>
			/// Absolute sizes run from 34 for xx-small to 40 for xx-large; the relative larger and
			/// smaller follow at 41 and 42.
			/// </summary>
			public const int XxSmall                = 34;
			public const int XSmall                 = 35;
			public const int Small                  = 36;
			public const int Medium                 = 37;
			public const int Large                  = 38;
			public const int XLarge                 = 39;
			public const int XxLarge                = 40;
			public const int Larger                 = 41;
			public const int Smaller                = 42;

			static internal Hashtable                   SizeLookup        =   new Hashtable( 9 );
		}

		/// <summary>
		/// Only none and inherit are keys here; ParseDecoration reads text-decoration through this
		/// table.
		/// </summary>
		public class NoneValues{
			public const int None                   = 42;
			static internal Hashtable                   NoneLookup        =   new Hashtable( 2 );
		}
		
		/// <summary>
		/// Only normal and inherit are keys here; the shorthand consults this table for the value
		/// after a slash that follows the size.
		/// </summary>
		public class LineHeightValues{
			public const int Normal                 = 7;
			static internal Hashtable                   LineHeightLookup        =   new Hashtable( 2 );
		}

		//	font-family
		public static readonly XmlTreeParser.AttributeParseHandler             FamilyParser        =   new XmlTreeParser.AttributeParseHandler( ParseFamily );

		//	font-style
		public static readonly XmlTreeParser.AttributeParseHandler             StyleParser        =   new XmlTreeParser.AttributeParseHandler( ParseStyle );

		//	font-weight
		public static readonly XmlTreeParser.AttributeParseHandler             WeightParser        =   new XmlTreeParser.AttributeParseHandler( ParseWeight );

		//	font-stretch
		public static readonly XmlTreeParser.AttributeParseHandler             StretchParser        =   new XmlTreeParser.AttributeParseHandler( ParseStretch );

		//	font-variant
		public static readonly XmlTreeParser.AttributeParseHandler             VariantParser        =   new XmlTreeParser.AttributeParseHandler( ParseVariant );

		//	font-size
		public static readonly XmlTreeParser.AttributeParseHandler             SizeParser        =   new XmlTreeParser.AttributeParseHandler( ParseSize );

		//	line-height
		public static readonly XmlTreeParser.AttributeParseHandler LineHeightParser                     =   new XmlTreeParser.AttributeParseHandler( ParseLineHeight );

		//	text-decoration
		public static readonly XmlTreeParser.AttributeParseHandler DecorationParser                     =   new XmlTreeParser.AttributeParseHandler( ParseDecoration );

		// font
		public static readonly XmlTreeParser.AttributeParseHandler             ShorthandParser        =   new XmlTreeParser.AttributeParseHandler( Parse );

		/// <summary>
		/// C# runs this once, after the static field initializers and before any FontShorthand
		/// member is used. Hashtable.Add throws on a key already present, so adding a keyword twice
		/// to one table makes type initialization fail.
		/// </summary>
		static FontShorthand()
		{
			// One inherit token with code 1 is shared by all eight nested lookups and SystemFonts,
			// so inherit is a keyword everywhere. As the shorthand's first token it matches
			// SystemFonts and is applied to the shorthand itself.
			Token					inht		=	new Token( 1, "inherit" );
			
			Dalronia.Core.TextSlice	inherit		=	(Dalronia.Core.TextSlice) "inherit";
			SystemFonts[ inherit ]				=	inht;
			FontShorthand.FontFamilyValues.FamilyLookup.Add( inherit, inht );
			FontShorthand.Style.StyleLookup.Add( inherit, inht );
			FontShorthand.FontWeightValues.WeightLookup.Add( inherit, inht );
			FontShorthand.FontStretchValues.StretchLookup.Add( inherit, inht );
			FontShorthand.FontVariantValues.VariantLookup.Add( inherit, inht );
			FontShorthand.Size.SizeLookup.Add( inherit, inht );
			FontShorthand.NoneValues.NoneLookup.Add( inherit, inht );
			FontShorthand.LineHeightValues.LineHeightLookup.Add( inherit, inht );

			//	font-family
			Dalronia.Core.TextSlice serif			=	(Dalronia.Core.TextSlice) "serif";
			FontShorthand.FontFamilyValues.FamilyLookup.Add( serif,       new Token( 2, "serif" ) );

			Dalronia.Core.TextSlice sans			=	(Dalronia.Core.TextSlice) "sans-serif";
			FontShorthand.FontFamilyValues.FamilyLookup.Add( sans,        new Token( 3, "sans-serif" ) );

			Dalronia.Core.TextSlice cur				=	(Dalronia.Core.TextSlice) "cursive";
			FontShorthand.FontFamilyValues.FamilyLookup.Add( cur,         new Token( 4, "cursive" ) );

			Dalronia.Core.TextSlice fant			=	(Dalronia.Core.TextSlice) "fantasy";
			FontShorthand.FontFamilyValues.FamilyLookup.Add( fant,        new Token( 5, "fantasy" ) );

			Dalronia.Core.TextSlice mon				=	(Dalronia.Core.TextSlice) "monospace";
			FontShorthand.FontFamilyValues.FamilyLookup.Add( mon,         new Token( 6, "monospace" ) );
			
			//	font-style
			Dalronia.Core.TextSlice normal				=	(Dalronia.Core.TextSlice) "normal";
			// A single normal token goes into the style, weight, stretch, variant and line height
			// tables, so all five return the same object.
			Token norm							=	new Token(	7,	"normal"	);
			
			FontShorthand.Style.StyleLookup.Add( normal,         norm );
			FontShorthand.FontWeightValues.WeightLookup.Add( normal,         norm );
			FontShorthand.FontStretchValues.StretchLookup.Add( normal,         norm );
			FontShorthand.FontVariantValues.VariantLookup.Add( normal,         norm );
			FontShorthand.LineHeightValues.LineHeightLookup.Add( normal,         norm );
			
			Dalronia.Core.TextSlice italic			=	(Dalronia.Core.TextSlice) "italic";
			FontShorthand.Style.StyleLookup.Add( italic,      new Token( 8, "italic" ) );
			
			Dalronia.Core.TextSlice obl				=	(Dalronia.Core.TextSlice) "oblique";
			FontShorthand.Style.StyleLookup.Add( obl,         new Token( 9, "oblique" ) );
			
			Dalronia.Core.TextSlice back				=	(Dalronia.Core.TextSlice) "backslant";
			FontShorthand.Style.StyleLookup.Add( back,         new Token(10, "backslant") );
			
			//	font-weight
			Dalronia.Core.TextSlice bold			=	(Dalronia.Core.TextSlice) "bold";
			FontShorthand.FontWeightValues.WeightLookup.Add( bold,        new Token(11, "bold") );

			Dalronia.Core.TextSlice bolder			=	(Dalronia.Core.TextSlice) "bolder";
			FontShorthand.FontWeightValues.WeightLookup.Add( bolder,      new Token(12, "bolder") );

			Dalronia.Core.TextSlice lighter			=	(Dalronia.Core.TextSlice) "lighter";
			FontShorthand.FontWeightValues.WeightLookup.Add( lighter,       new Token(13, "lighter") );

			// Weights are keys of exact digit strings, so only the nine hundreds are entries; a
			// value such as 750 has no key here.
			Dalronia.Core.TextSlice a100			=	(Dalronia.Core.TextSlice) "100";
			FontShorthand.FontWeightValues.WeightLookup.Add( a100,        new Token(14, "100") );

			Dalronia.Core.TextSlice a200			=	(Dalronia.Core.TextSlice) "200";
			FontShorthand.FontWeightValues.WeightLookup.Add( a200,        new Token(15, "200") );

			Dalronia.Core.TextSlice a300			=	(Dalronia.Core.TextSlice) "300";
			FontShorthand.FontWeightValues.WeightLookup.Add( a300,        new Token(16, "300") );

			Dalronia.Core.TextSlice a400			=	(Dalronia.Core.TextSlice) "400";
			FontShorthand.FontWeightValues.WeightLookup.Add( a400,        new Token(17, "400") );

			Dalronia.Core.TextSlice a500			=	(Dalronia.Core.TextSlice) "500";
			FontShorthand.FontWeightValues.WeightLookup.Add( a500,        new Token(18, "500") );

			Dalronia.Core.TextSlice a600			=	(Dalronia.Core.TextSlice) "600";
			FontShorthand.FontWeightValues.WeightLookup.Add( a600,        new Token(19, "600") );

			Dalronia.Core.TextSlice a700			=	(Dalronia.Core.TextSlice) "700";
			FontShorthand.FontWeightValues.WeightLookup.Add( a700,        new Token(20, "700") );

			Dalronia.Core.TextSlice a800			=	(Dalronia.Core.TextSlice) "800";
			FontShorthand.FontWeightValues.WeightLookup.Add( a800,        new Token(21, "800") );

			Dalronia.Core.TextSlice a900			=	(Dalronia.Core.TextSlice) "900";
			FontShorthand.FontWeightValues.WeightLookup.Add( a900,        new Token(22, "900") );

			//	font-stretch
			Dalronia.Core.TextSlice wider			=	(Dalronia.Core.TextSlice) "wider";
			FontShorthand.FontStretchValues.StretchLookup.Add( wider,       new Token(23, "wider") );

			Dalronia.Core.TextSlice narr			=	(Dalronia.Core.TextSlice) "narrower";
			FontShorthand.FontStretchValues.StretchLookup.Add( narr,        new Token(24, "narrower") );

			Dalronia.Core.TextSlice e100			=	(Dalronia.Core.TextSlice) "ultra-condensed";
			FontShorthand.FontStretchValues.StretchLookup.Add( e100,        new Token(25, "ultra-condensed") );

			Dalronia.Core.TextSlice e200			=	(Dalronia.Core.TextSlice) "extra-condensed";
			FontShorthand.FontStretchValues.StretchLookup.Add( e200,        new Token(26, "extra-condensed") );

			Dalronia.Core.TextSlice e300			=	(Dalronia.Core.TextSlice) "condensed";
			FontShorthand.FontStretchValues.StretchLookup.Add( e300,        new Token(27, "condensed") );

			Dalronia.Core.TextSlice e400			=	(Dalronia.Core.TextSlice) "semi-condensed";
			FontShorthand.FontStretchValues.StretchLookup.Add( e400,        new Token(28, "semi-condensed") );

			Dalronia.Core.TextSlice e500			=	(Dalronia.Core.TextSlice) "semi-expanded";
			FontShorthand.FontStretchValues.StretchLookup.Add( e500,        new Token(29, "semi-expanded") );

			Dalronia.Core.TextSlice e600			=	(Dalronia.Core.TextSlice) "expanded";
			FontShorthand.FontStretchValues.StretchLookup.Add( e600,        new Token(30, "expanded") );

			Dalronia.Core.TextSlice e700			=	(Dalronia.Core.TextSlice) "extra-expanded";
			FontShorthand.FontStretchValues.StretchLookup.Add( e700,        new Token(31, "extra-expanded") );

			Dalronia.Core.TextSlice e800			=	(Dalronia.Core.TextSlice) "ultra-expanded";
			FontShorthand.FontStretchValues.StretchLookup.Add( e800,        new Token(32, "ultra-expanded") );

			//	font-variant
			Dalronia.Core.TextSlice sca				=	(Dalronia.Core.TextSlice) "small-caps";
			FontShorthand.FontVariantValues.VariantLookup.Add( sca,         new Token(33, "small-caps") );
			
			//	font-size
			Dalronia.Core.TextSlice xxs				=	(Dalronia.Core.TextSlice) "xx-small";
			FontShorthand.Size.SizeLookup.Add( xxs,          new Token(34, "xx-small") );

			Dalronia.Core.TextSlice xs				=	(Dalronia.Core.TextSlice) "x-small";
			FontShorthand.Size.SizeLookup.Add( xs,           new Token(35, "x-small") );

			Dalronia.Core.TextSlice small			=	(Dalronia.Core.TextSlice) "small";
			FontShorthand.Size.SizeLookup.Add( small,        new Token(36, "small") );

			Dalronia.Core.TextSlice med				=	(Dalronia.Core.TextSlice) "medium";
			FontShorthand.Size.SizeLookup.Add( med,          new Token(37, "medium") );

			Dalronia.Core.TextSlice large			=	(Dalronia.Core.TextSlice) "large";
			FontShorthand.Size.SizeLookup.Add( large,        new Token(38, "large") );

			Dalronia.Core.TextSlice xl				=	(Dalronia.Core.TextSlice) "x-large";
			FontShorthand.Size.SizeLookup.Add( xl,           new Token(39, "x-large") );

			Dalronia.Core.TextSlice xxl				=	(Dalronia.Core.TextSlice) "xx-large";
			FontShorthand.Size.SizeLookup.Add( xxl,          new Token(40, "xx-large") );

			Dalronia.Core.TextSlice larger			=	(Dalronia.Core.TextSlice) "larger";
			FontShorthand.Size.SizeLookup.Add( larger,       new Token(41, "larger") );

			Dalronia.Core.TextSlice small1			=	(Dalronia.Core.TextSlice) "smaller";
			FontShorthand.Size.SizeLookup.Add( small1,       new Token(42, "smaller") );

			//	text-decoration
			Dalronia.Core.TextSlice none			=	(Dalronia.Core.TextSlice) "none";
			FontShorthand.NoneValues.NoneLookup.Add( none,        new Token(42, "none") );

			//	font
			Dalronia.Core.TextSlice capt			=	(Dalronia.Core.TextSlice) "caption";
			// System font tokens use the named constants, unlike the literal codes above, so their
			// codes follow Caption through StatusBar.
			SystemFonts.Add( capt,            new Token(Caption, "caption") );

			Dalronia.Core.TextSlice icon			=	(Dalronia.Core.TextSlice) "icon";
			SystemFonts.Add( icon,            new Token(Icon, "icon") );

			Dalronia.Core.TextSlice menu			=	(Dalronia.Core.TextSlice) "menu";
			SystemFonts.Add( menu,            new Token(Menu, "menu") );

			Dalronia.Core.TextSlice messageBox		=	(Dalronia.Core.TextSlice) "message-box";
			SystemFonts.Add( messageBox,      new Token(MessageBox, "message-box") );

			Dalronia.Core.TextSlice smallCaption					=	(Dalronia.Core.TextSlice) "small-caption";
			SystemFonts.Add( smallCaption,             new Token(SmallCaption, "small-caption") );

			Dalronia.Core.TextSlice statusBar			=	(Dalronia.Core.TextSlice) "status-bar";
			SystemFonts.Add( statusBar,       new Token(StatusBar, "status-bar") );
		}

		/// <summary>
		/// Cuts length characters at pos and asks CssValueParser.TryApplyKeywordName to apply that
		/// text as a keyword from table under name. The text is consumed only on success, so on
		/// failure pos is unchanged and the caller can try the same position against another table,
		/// as the shorthand loop does.
		/// </summary>
		private static bool TryMatchKeyword(IDictionary table, TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node, int length)
		{
			if( !Dalronia.XML.CssValueParser.TryApplyKeywordName( table, text.Substring(pos, length), name, node ) ){
				return	false;
			}
			
			pos		+=	length;
			// Back to -1, the value every entry point starts with, so the consumed token's
			// measured length is not carried to the next position.
			tokenLength		=	-1;
			return	true;
		}

		/// <summary>
		/// Reads a comma-separated family list from pos and stores it as one ValueList under name:
		/// generic family keywords become their shared tokens and other items become
		/// IdentifierValue. It is all or nothing; one unreadable item restores pos and writes
		/// nothing.
		/// </summary>
		private static bool ParseFamily(TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node)
		{
			int		start	=	pos;

			// first lets the body run once without a comma; each later item needs ExpectChar(',')
			// to return true, and the list ends at the first position where it does not.
			bool	first	=	true;
			ArrayList	values	=	new ArrayList();
			
			while( first || text.ExpectChar(',', ref pos) ){
				first		=	false;
				CssValueParser.MeasureToken( text, pos, ref tokenLength );
				
				// A measured token is tried as a generic family first; serif, for example, finds
				// the token with code 2 and the item is finished.
				if( tokenLength > 0 ){
					IXmlValue mm	=	FontShorthand.FontFamilyValues.FamilyLookup[ text.Substring(pos, tokenLength) ] as IXmlValue;
					if( mm != null ){
						values.Add( mm );
						pos	+=	tokenLength;
						tokenLength	=	-1;
						continue;
					}
				}
					
				// Non-keyword items are measured again with MeasureNumber, and that length, not
				// the token length, decides how much text becomes the identifier.
				int		length	=	CssValueParser.MeasureNumber( text, pos, ref tokenLength );
				tokenLength			=	-1;

				// A zero length means nothing usable at pos, so the whole list is rejected and pos
				// returns to where it began.
				if( length == 0 ){
					pos		=	start;
					return	false;
				}

				values.Add( new IdentifierValue(text.Substring(pos, length)) );
				pos			+=	length;
			}

			node.Attributes.Add( name, new ValueList(values) );
			return	true;
		}
		
		/// <summary>
		/// Entry point for font-family: parses the trimmed value from 0 under the attribute's own
		/// name. It succeeds only if parsing works and SkipWhitespace then returns false, which the
		/// loops here treat as no text left. Otherwise ValidateAttribute gets the attribute, even
		/// after a value has already been added. The void entry points for style, weight, stretch
		/// and variant follow the same rule.
		/// </summary>
		private static void ParseFamily(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();

			if( ParseFamily(text, ref pos, ref tokenLength, source.CurrentAttributeTag, node) && !text.SkipWhitespace(ref pos) ){
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
	
		/// <summary>
		/// Measures one token and accepts it only if that whole token is a style keyword; stretch
		/// and variant below work the same way with their own tables.
		/// </summary>
		private static bool ParseStyle(TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node)
		{
			CssValueParser.MeasureToken( text, pos, ref tokenLength );
			return	TryMatchKeyword( FontShorthand.Style.StyleLookup, text, ref pos, ref tokenLength, name, node, tokenLength );
		}

		private static void ParseStyle(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();

			if( ParseStyle(text, ref pos, ref tokenLength, source.CurrentAttributeTag, node) && !text.SkipWhitespace(ref pos) ){
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		/// <summary>
		/// Unlike style, the length to match comes from ReadDigits rather than MeasureToken, and
		/// TryMatchKeyword looks up exactly that many characters in WeightLookup.
		/// </summary>
		private static bool ParseWeight(TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node)
		{
			int		digits	=	CssValueParser.ReadDigits( text, pos, ref tokenLength );
			return	TryMatchKeyword( FontShorthand.FontWeightValues.WeightLookup, text, ref pos, ref tokenLength, name, node, digits );
		}
		
		private static void ParseWeight(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();

			if( ParseWeight(text, ref pos, ref tokenLength, source.CurrentAttributeTag, node) && !text.SkipWhitespace(ref pos) ){
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}

		private static bool ParseStretch(TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node)
		{
			CssValueParser.MeasureToken( text, pos, ref tokenLength );
			return	TryMatchKeyword( FontShorthand.FontStretchValues.StretchLookup, text, ref pos, ref tokenLength, name, node, tokenLength );
		}
		
		private static void ParseStretch(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();

			if( ParseStretch(text, ref pos, ref tokenLength, source.CurrentAttributeTag, node) && !text.SkipWhitespace(ref pos) ){
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}

		private static bool ParseVariant(TextSlice text, ref int pos, ref int tokenLength, QualifiedName name, IXmlNode node)
		{
			CssValueParser.MeasureToken( text, pos, ref tokenLength );
			return	TryMatchKeyword( FontShorthand.FontVariantValues.VariantLookup, text, ref pos, ref tokenLength, name, node, tokenLength );
		}
		
		private static void ParseVariant(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();

			if( ParseVariant(text, ref pos, ref tokenLength, source.CurrentAttributeTag, node) && !text.SkipWhitespace(ref pos) ){
				return;
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}

		/// <summary>
		/// Size, line height and text-decoration have no bool worker; ParseTokenValue reads the
		/// value with the table, taking false as its last argument where the shorthand passes true.
		/// A value that is found is added before the check for trailing text, so extra text still
		/// leads to ValidateAttribute.
		/// </summary>
		private static void ParseSize(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();
			IXmlValue	size	=	CssValueParser.ParseTokenValue( text, ref pos, ref tokenLength, FontShorthand.Size.SizeLookup, false );		

			if( size != null ){
				node.Attributes.Add( source.CurrentAttributeTag, size );
				if( !text.SkipWhitespace(ref pos) ){
					return;
				}
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		private static void ParseLineHeight(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();
			IXmlValue	lineHeight	=	CssValueParser.ParseTokenValue( text, ref pos, ref tokenLength, FontShorthand.LineHeightValues.LineHeightLookup, false );

			if( lineHeight != null ){
				node.Attributes.Add( source.CurrentAttributeTag, lineHeight );
				if( !text.SkipWhitespace(ref pos) ){
					return;
				}
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		private static void ParseDecoration(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int		pos	=	0;
			int		tokenLength	=	-1;
			TextSlice	text	=	source.AttributeValue.Trim();
			IXmlValue	decoration	=	CssValueParser.ParseTokenValue( text, ref pos, ref tokenLength, FontShorthand.NoneValues.NoneLookup, false );

			if( decoration != null ){
				node.Attributes.Add( source.CurrentAttributeTag, decoration );
				if( !text.SkipWhitespace(ref pos) ){
					return;
				}
			}
			
			ElementInfo.ValidateAttribute( source, context, node );
		}
		
		/// <summary>
		/// Parses the font shorthand. After a system font check, style, variant and weight may come
		/// in any order, each at most once. Then come a size, an optional slash with a line height,
		/// and finally the family list, which ends the parse.
		/// </summary>
		private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			int pos           =   0;
			int tokenLength           =   -1;
			TextSlice text         =   source.AttributeValue.Trim();

			// A system font name or inherit as the first token is applied under the shorthand's
			// own name and ends the parse; no longhand is set and the rest of the text is not
			// examined.
			CssValueParser.MeasureToken(text, pos, ref tokenLength);
			if (TryMatchKeyword(SystemFonts, text, ref pos, ref tokenLength, source.CurrentAttributeTag, node, tokenLength))
				return;

			// A flag is set only when its parse succeeds, so a failed attempt leaves it false and
			// the property is tried again at the next position.
			bool weightFound          =   false;
			bool styleFound          =   false;
			bool variantFound          =   false;
			IXmlValue size         =   null;
			IXmlValue lineHeight         =   null;

			// Each pass starts at the next non-blank character and ends with continue once
			// something is consumed; the loop ends when SkipWhitespace reports no text left.
			while (text.SkipWhitespace(ref pos)) {
				if (size == null) {
					// Order matters where tables overlap: normal is in the style, variant and
					// weight tables. So in normal normal bold, the first normal sets font-style,
					// the second sets font-variant, and bold reaches the weight check.
					if (! styleFound) {
						if (styleFound =   ParseStyle(text, ref pos, ref tokenLength, PropertyNames.FontStyle, node))
							continue;
					}
					if (! variantFound) {
						if (variantFound =   ParseVariant(text, ref pos, ref tokenLength, PropertyNames.FontVariant, node))
							continue;
					}
					if (! weightFound) {
						if (weightFound =   ParseWeight(text, ref pos, ref tokenLength, PropertyNames.FontWeight, node))
							continue;
					}

					// A size closes the leading group: once it is set, this branch is skipped and
					// only a slash with a line height or the family list can follow.
					if ((size = CssValueParser.ParseTokenValue(text, ref pos, ref tokenLength, FontShorthand.Size.SizeLookup, true)) != null) {
						node.Attributes.Add(PropertyNames.FontSize, size);
						continue;
					}
				}
				else if (lineHeight == null && text[pos] == '/') {
					pos++;
					if ((lineHeight = CssValueParser.ParseTokenValue(text, ref pos, ref tokenLength, FontShorthand.LineHeightValues.LineHeightLookup, true)) != null) {
						node.Attributes.Add(PropertyNames.LineHeight, lineHeight);
						continue;
					}
					else {
						// A slash without a readable line height fails the whole shorthand: the
						// raw text is stored under the shorthand's name and the attribute is
						// validated.
						node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
						ElementInfo.ValidateAttribute(source, context, node);
						return;
					}
				}

				// The family list is tried whenever nothing above consumed text, with or without a
				// size, and it ends the parse either way. On success the raw text is also stored
				// under the shorthand's name, and leftover text triggers validation.
				if (ParseFamily(text, ref pos, ref tokenLength, PropertyNames.FontFamily, node)) {
					node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
					if (text.SkipWhitespace(ref pos))
						ElementInfo.ValidateAttribute(source, context, node);
					return;
				}
				break;
			}

            // Reached when the family fails or the text runs out first. A value that stops right
            // after its size ends here, so its raw text is stored and the attribute is still
            // validated.
            node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
            ElementInfo.ValidateAttribute(source, context, node);
        }
	}
}
