/*
 * Wraps a parsed CffFont that holds one or more fonts, keeps one of them selected through
 * fontIndex, and exposes that font's top dictionary, string index, charset, encoding and
 * charstrings for reading, measuring, drawing, editing and saving. Each time the selection or the
 * top dictionary changes, LoadEncoding rebuilds the charset and encoding from the current
 * dictionary, the charstring reader kind is read from CharstringType, and the cached CharStrings
 * array and glyph count are refreshed. Default and nominal widths from the private dictionary are
 * loaded lazily, on the first measure or draw. Names and metadata are stored as string ids: ids
 * below 391 index StandardStrings.Names, and higher ids are offset by 391 into cff.Strings. Saving
 * writes the CFF data directly or turns it into Type 1, OpenType, TrueType or post-carrying
 * TrueType output, with each of the later formats built from the one before it.
 */
using System;
using System.IO;
using System.Collections;
using Dalronia.Core;

namespace Dalronia.Fonts
{
	/// <summary>
	/// The class represents the structure containing all the information about one font.
	/// All parts of the font can be gotten from the structure.
	/// </summary>
	internal class CffFontFile : Programs.Font
	{
		/// <summary>
		/// CharStrings array of the selected font, cached by the constructors and selection
		/// methods; the measuring and drawing methods index it directly, and the editing methods
		/// change the same array in place, so the cache sees their insertions and removals.
		/// </summary>
		private ArrayValue charStrings;
		/// <summary>
		/// False after every selection change; the first GetGlyphWidth, GetGlyphBounds or DrawGlyph
		/// call runs InitializeWidths and sets it, so defaultWidthX and nominalWidthX are only
		/// meaningful after that.
		/// </summary>
		private bool widthsLoaded;
		/// <summary>
		/// Type1Mode when the top dictionary's CharstringType entry is 1, otherwise Type2; every
		/// place that opens a charstring or a local subroutine picks the reader class from it.
		/// </summary>
		private CffValueType charStringType;
		/// <summary>
		/// Upper bound used to reject glyph indexes; taken from the CharStrings count on selection,
		/// or from the caller in the numGlyphs constructor, and moved by one on each insert, append
		/// and remove.
		/// </summary>
		private int glyphCount;
		/// <summary>
		/// Built lazily by the Charset property and cleared by LoadEncoding, so it belongs to the
		/// top dictionary that was current when it was last read.
		/// </summary>
		private GlyphEncodingTable charset;
		/// <summary>
		/// Maps character codes to glyphs; rebuilt by LoadEncoding on top of the current charset.
		/// </summary>
		private CharCodeEncoding encoding;
		/// <summary>
		/// Number of fonts in cff, counted on load and raised by AddGlyph.
		/// </summary>
		private int fontCount;
		/// <summary>
		/// Position of the selected font in cff.Names and cff.TopDicts; every dictionary lookup
		/// through the indexer uses it.
		/// </summary>
		private int fontIndex;
		private CffFont cff;
		/// <summary>
		/// Values read by InitializeWidths from the private dictionary; a measured width of 0 is
		/// replaced by defaultWidthX, and any other width is offset by nominalWidthX.
		/// </summary>
		private int nominalWidthX;
		private int defaultWidthX;

		/// <summary>
		/// Creates a container with no names or dictionaries, so there is nothing for fontIndex 0
		/// to select until AddGlyph adds a top dictionary; the flag is not read.
		/// </summary>
		internal CffFontFile( bool empty )
		{
			cff = new CffFont();
		}

		/// <summary>
        /// Initializes an empty instance of the <see cref="T:CffFontFile"/> class.
		/// </summary>
		public CffFontFile()
		{
			// Builds a minimal font named from these two strings; FullName is their plain
			// concatenation, so with these values it is UndefinedRegular.
			string familyName = "Undefined";
			string weight = "Regular";
			
			cff = new CffFont();
			DictionaryValue dict = new DictionaryValue();

			// Each text entry is stored as a one-element array holding a string id; GetStringId
			// only touches cff.Strings, so it can run before any top dictionary exists.
			dict[ PostScriptKeywords.Version ] = new ArrayValue();
			(dict[ PostScriptKeywords.Version ] as ArrayValue).Add( new IntegerValue( GetStringId("001.000") ) );

			dict[ PostScriptKeywords.Notice ] = new ArrayValue();
			(dict[ PostScriptKeywords.Notice ] as ArrayValue).Add( new IntegerValue( GetStringId("Generated with Dalronia FTMaster") ) );

			dict[ PostScriptKeywords.FullName ] = new ArrayValue();
			(dict[ PostScriptKeywords.FullName ] as ArrayValue).Add( new IntegerValue( GetStringId(familyName + weight) ) );

			dict[ PostScriptKeywords.FamilyName ] = new ArrayValue();
			(dict[ PostScriptKeywords.FamilyName ] as ArrayValue).Add( new IntegerValue( GetStringId(familyName) ) );

			dict[ PostScriptKeywords.Weight ] = new ArrayValue();
			(dict[ PostScriptKeywords.Weight ] as ArrayValue).Add( new IntegerValue( GetStringId(weight) ) );

			// One fixed charstring gives the font a single glyph; its bytes are stored exactly as
			// given.
			ArrayValue charStringList = new ArrayValue();
			charStringList.Add( new SubStream2( "\0\u000E" ) );

			dict[ PostScriptKeywords.CharStrings ] = ( CffValue )charStringList;
			// Charset and Encoding are raw byte streams that LoadEncoding later parses through
			// GlyphEncodingTable and CharCodeEncoding.
			dict[ PostScriptKeywords.Charset ] = ( CffValue )new SubStream2( "\0" );
			dict[ PostScriptKeywords.EncodingKey ] = ( CffValue )new SubStream2( "\0\0" );

			dict[ PostScriptKeywords.BaseFontName ] = new ArrayValue();
			(dict[ PostScriptKeywords.BaseFontName ] as ArrayValue).Add( new IntegerValue( GetStringId(familyName) ) );

			// An empty private dictionary lets InitializeWidths find one and leave both widths at
			// 0.
			dict[ PostScriptKeywords.PrivateKey ] = new DictionaryValue();

			// AddGlyph appends the name and dictionary, selects them and loads the encoding; it
			// has to come last because every step above it works only through the string index.
			AddGlyph( familyName + weight, dict );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:CffFontFile"/> class.
		/// </summary>
		/// <param name="path">
		/// The path to the file whose type is the one of the types supported now.
		/// </param>
		public CffFontFile( string path )
		{
			// Parses the file; the default fontIndex of 0 selects the first font, and LoadEncoding
			// must run before any glyph lookup because it builds charset and encoding from that
			// font's dictionary.
			cff = new CffFont( path );
			fontCount = cff.Count;
			LoadEncoding();

			charStringType = CffValueType.Type2;

			// A CharstringType value of 1 switches the reader classes used everywhere; any other
			// value, or a missing entry, keeps Type2.
			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			// The CharStrings entry must be present, since its count is read without a check.
			charStrings = ( ArrayValue )this[ PostScriptKeywords.CharStrings ];
			glyphCount = charStrings.Count;
		}

		/// <summary>
        /// Initializes a new instance of the <see cref="T:CffFontFile"/> class.
		/// </summary>
        /// <param name="stream">The stream containing the file whose type is the one of the types supported now.</param>
		public CffFontFile( Stream stream )
		{
			// Same load sequence as the path constructor, reading the font data from the stream.
			cff = new CffFont( stream );
			fontCount = cff.Count;
			LoadEncoding();

			charStringType = CffValueType.Type2;

			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			charStrings = (ArrayValue)this[PostScriptKeywords.CharStrings];
			glyphCount = charStrings.Count;
		}

		/// <summary>
        /// Initializes a new instance of the <see cref="T:CffFontFile"/> class.
		/// </summary>
		internal CffFontFile( CffFont font )
		{
			// Wraps an already parsed CffFont and selects its first font.
			fontIndex = 0;
			cff = font;
			fontCount = cff.Count;
			LoadEncoding();

			charStringType = CffValueType.Type2;

			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			charStrings = (ArrayValue)this[PostScriptKeywords.CharStrings];
			glyphCount = charStrings.Count;
		}

		/// <summary>
        /// Initializes a new instance of the <see cref="T:CffFontFile"/> class.
		/// </summary>
		internal CffFontFile( CffFont font, bool flag, int numGlyphs )
		{
			// Unlike the other loaders, this one does not call LoadEncoding, so encoding and
			// charset stay null, and the glyph count comes from numGlyphs rather than from the
			// CharStrings array; the flag is not read.
			fontIndex = 0;
			cff = font;
			fontCount = cff.Count;

			charStringType = CffValueType.Type2;

			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			charStrings = (ArrayValue)this[PostScriptKeywords.CharStrings];
			glyphCount = numGlyphs;
		}


		/// <summary>
		/// Gets the first stream of the current font.
		/// </summary>
		public override Stream DataStream
		{
			get
			{
				// Delegates to the stream of the wrapped CffFont.
				return Data.GetStream();
			}
		}

		/// <summary>
		/// Gets the italic angle of the current font.
		/// </summary>
		public override double Scale
		{
			get
			{
				// Returns the first ItalicAngle entry, or 0 when the dictionary has none.
				if ( this[ PostScriptKeywords.ItalicAngle ] == null )
				{
					return 0;
				}

				return (( ( ArrayValue )this[ PostScriptKeywords.ItalicAngle ]) [ 0 ] as NumericBase ).AsDouble;
			}
		}

		/// <summary>
		/// Gets Units Per EM value of the current font.
		/// </summary>
		public override int DefaultUnits
		{
			get
			{
				// Units per em are the reciprocal of the first FontMatrix entry: 0.001 gives 1000
				// and 0.0005 gives 2000, and the int cast truncates. A missing matrix yields 1000.
				ArrayValue matrix = this[ PostScriptKeywords.FontMatrix ] as ArrayValue;

				if ( matrix == null )
				{
					return 1000;
				}

				return ( int )(1 / (( matrix [ 0 ] ) as NumericBase).AsDouble);
			}
		}

		/// <summary>
		/// Gets the value of 'fsType' parameter of the current font.
		/// </summary>
		public override int Version
		{
			get
			{
				// Reads FsType from the text held in the PostScript entry: that entry is a string
				// id, taken from cff.Strings after subtracting 391, and the text is scanned with
				// AfmReader. Any missing piece, or a non-integer token after the key, gives 4.
				if(GlyphDict[PostScriptKeywords.PostScript] != null)
				{
					ArrayValue postScript = GlyphDict[PostScriptKeywords.PostScript] as ArrayValue;

					if ( postScript == null )
					{
						return 4;
					}

					SubStream2 postScriptString = cff.Strings[ ( ( postScript[ 0 ] as NumericBase ).AsInt ) - 391 ] as SubStream2;

					if ( postScriptString == null )
					{
						return 4;
					}

					AfmReader reader = new AfmReader( postScriptString );
					if( reader.FindKey( PostScriptKeywords.FsType, true ) )
					{
						object value = null;
						if( reader.ReadToken( ref value ) == AfmReader.AfmToken.Integer )
						{
							// The token value arrives boxed as a long, so it is unboxed to long
							// before narrowing to int.
							return ( int )( long )value;
						}
						return 4;
					}
				}
				return 4;
			}
		    // Assignments are ignored; the value always comes from the dictionary.
		    set
		    {
		    }
		}

		/// <summary>
		/// Gets the name of the current font.
		/// </summary>
		public override string FontName
		{
			get
			{
				// The name comes from the Name index, not from a top dictionary entry, so
				// RenameGlyph and MakeSubset change what this returns.
				return ( ( SubStream2 )cff.Names[ fontIndex ] ).ToString();
			}
		}


		/// <summary>
		/// Gets bbox array of the current font.
		/// </summary>
		public override int[] GlyphIds
		{
			get
			{
				// Returns the four FontBBox numbers truncated to int; when the entry is missing,
				// all four stay 0.
				int[] box = new int[ 4 ];
				ArrayValue boxValues = ( ArrayValue )this[ PostScriptKeywords.FontBBox ];

				if ( boxValues != null )
				{
					for ( int i = 0; i < 4; i++ )
					{
						box[ i ] = ( int )( ( boxValues[ i ] as NumericBase ).AsLong );
					}
				}

				return box;

			}
		}

		/// <summary>
		/// Gets the format of the current font.
		/// </summary>
		public override FontKind Kind
		{
			get {return FontKind.Cff;}
		}

		/// <summary>
		/// Gets the advance width of the specified glyph.
		/// </summary>
		/// <param name="glyph">Glyph reference.</param>
		/// <returns>Advance width.</returns>
		public override int MeasureGlyph( CffGlyphRef glyph )
		{
			// ByIndex values are treated as character codes and GlyphId values as glyph indexes;
			// any other kind returns -1.
			switch ( glyph.Kind )
			{
				case CffGlyphRef.GlyphReferenceKind.ByIndex:
					return GetWidthByCode( glyph.Value );
				case CffGlyphRef.GlyphReferenceKind.GlyphId:
					return GetGlyphWidth( glyph.Value );
				default:
					return -1;
			}
		}

		/// <summary>
		/// Fills array of bbox and gets font's bounds of the specified character ID.
		/// </summary>
		/// <param name="glyph">Glyph reference.</param>
		/// <param name="bbox">Array of bbox.</param>
		/// <returns>Code of operation.</returns>
		public override int FillGlyphIds( CffGlyphRef glyph, int[] bbox )
		{
			// The width filled in by the bounds methods is discarded here; only the bbox array and
			// the status code reach the caller, 0 on success and -1 for an out-of-range glyph or
			// an unknown kind.
			int width = 0;

			if ( glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex )
			{
				return GetBoundsByCode( glyph.Value, bbox, ref width );
			}
			else if ( glyph.Kind == CffGlyphRef.GlyphReferenceKind.GlyphId )
			{
				return GetGlyphBounds( glyph.Value, bbox, ref width );
			}
			return -1;
		}
		
		/// <summary>
		/// Draws the outline of the specified glyph.
		/// </summary>
		/// <param name="glyph">Glyph reference.</param>
		/// <param name="sink">Interface receiving the outline.</param>
		/// <returns>Code of operation.</returns>
		public override int GetGlyphOutline( CffGlyphRef glyph, CharStringSink sink )
		{
			// Dispatch matches MeasureGlyph: ByIndex goes through the encoding first, GlyphId is
			// used as it is, and other kinds return -1.
			if ( glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex )
			{
				return DrawGlyphByCode( glyph.Value, sink );
			}
			else if ( glyph.Kind == CffGlyphRef.GlyphReferenceKind.GlyphId )
			{
				return DrawGlyph( glyph.Value, sink );
			}
			return -1;
		}

		/// <summary>
		/// Switches to another font in the same data and repeats the constructor's reload sequence.
		/// Returns false, changing nothing, when the index is already selected or is greater than
		/// fontCount.
		/// </summary>
		public bool SelectGlyph( int index )
		{
			if ( index > fontCount || fontIndex == index )
			{
				return false;
			}

			fontIndex = index;
			LoadEncoding();

			charStringType = CffValueType.Type2;

			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			charStrings = ( ArrayValue )this[ PostScriptKeywords.CharStrings ];
			glyphCount = charStrings.Count;

			return true;
		}

		public bool SelectGlyphByName( string name )
		{
			int found = -1;

			// The loop does not stop at a match, so when names repeat the last one is selected.
			for ( int count = cff.Count, i = 0; i < count; i++ )
			{
				if ( cff.Names[ i ].ToString() == name )
				{
					found = i;
				}
			}

			if ( found == -1 )
			{
				return false;
			}

			fontIndex = found;
			LoadEncoding();

			charStringType = CffValueType.Type2;

			if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
			{
				charStringType = CffValueType.Type1Mode;
			}

			widthsLoaded = false;
			charStrings = ( ArrayValue )this[ PostScriptKeywords.CharStrings ];
			glyphCount = charStrings.Count;

			return true;
		}


		/// <summary>
		/// Appends a new font and makes it current: the old fontCount becomes its index, so with
		/// two fonts loaded the new one gets index 2 and fontCount becomes 3. The encoding is
		/// loaded after the dictionary is stored because the indexer reads TopDicts at fontIndex.
		/// CharstringType is not read, so the new font always uses Type2.
		/// </summary>
		public void AddGlyph( string name, DictionaryValue dict )
		{
			cff.Names.Add( new SubStream2( name ) );
			cff.TopDicts.Add( dict );
			fontIndex = fontCount;
			fontCount++;

			LoadEncoding();

			charStringType = CffValueType.Type2;
			widthsLoaded = false;
			charStrings = ( ArrayValue )this[ PostScriptKeywords.CharStrings ];
			glyphCount = charStrings.Count;
		}

		/// <summary>
		/// The getter returns the selected top dictionary. The setter replaces it, or appends when
		/// fontIndex is one past the end, and otherwise stores nothing; in every case it reloads
		/// the encoding and charstring type but leaves the cached CharStrings array and glyph count
		/// as they were.
		/// </summary>
		public DictionaryValue GlyphDict
		{
			get
			{
				return ( DictionaryValue )cff.TopDicts[ fontIndex ];
			}

			set
			{
				if ( cff.TopDicts.Count > fontIndex )
				{
					cff.TopDicts[ fontIndex ] = value;
				}
				else if ( cff.TopDicts.Count == fontIndex )
				{
					cff.TopDicts.Add( value );
				}

				LoadEncoding();

				charStringType = CffValueType.Type2;

				if ( this[ PostScriptKeywords.CharstringType ] != null && (( ( ArrayValue )this[ PostScriptKeywords.CharstringType ]) [ 0 ] as NumericBase  ).AsInt == 1 )
				{
					charStringType = CffValueType.Type1Mode;
				}

				widthsLoaded = false;
			}
		}

		/// <summary>
		/// Reads or writes one entry of the selected top dictionary; the font-wide properties all
		/// go through here.
		/// </summary>
		public CffValue this[ string key ]
		{
			get
			{
				return ( ( DictionaryValue )cff.TopDicts[ fontIndex ] )[ key ];
			}

			set
			{
				( ( DictionaryValue )cff.TopDicts[ fontIndex ] )[ key ] = value;
			}
		}

		/// <summary>
		/// Replaces the Name index entry of the selected font, or appends one when the index is one
		/// past the end; any other position is left unchanged.
		/// </summary>
		public void RenameGlyph( string value )
		{
			if ( cff.Names.Count > fontIndex )
			{
				cff.Names[ fontIndex ] = new SubStream2( value );
			}
			else if ( cff.Names.Count == fontIndex )
			{
				cff.Names.Add( new SubStream2( value ) );
			}
		}

		/// <summary>
		/// FullName and FamilyName resolve the string id held in the entry and fall back to the
		/// Name index entry when the dictionary lacks one.
		/// </summary>
		public string FullName
		{
			get
			{
				ArrayValue values = this[ PostScriptKeywords.FullName ] as ArrayValue;

				if ( values != null )
				{
					return GetString( ( ( values [ 0 ] ) as IntegerValue ).AsInt );
				}

				return FontName;
			}
		}

		public string FamilyName
		{
			get
			{
				ArrayValue values = this[ PostScriptKeywords.FamilyName ] as ArrayValue;

				if ( values != null )
				{
					return GetString( ( ( values [ 0 ] ) as IntegerValue ).AsInt );
				}

				return FontName;
			}

		}

		/// <summary>
		/// Returns the Weight string, or Regular when the entry is missing or empty or resolves to
		/// an empty string.
		/// </summary>
		public string SubfamilyName
		{
			get
			{
				string weight = "";

				ArrayValue values = this[ PostScriptKeywords.Weight ] as ArrayValue;

				if ( values != null && values.Count > 0 )
				{
					weight = GetString( ( ( values [ 0 ] ) as IntegerValue ).AsInt );
				}

				if ( weight != null && weight.Length > 0 )
				{
					return weight;
				}

				return "Regular";
			}
		}

		/// <summary>
		/// Parses the charset on first use, sized to the current number of charstrings, and caches
		/// it until LoadEncoding clears the field.
		/// </summary>
		internal GlyphEncodingTable Charset
		{
			get
			{
				if ( charset != null )
				{
					return charset;
				}

				charset = new GlyphEncodingTable( this[ PostScriptKeywords.Charset ], (this[ PostScriptKeywords.CharStrings ] as ArrayValue ).Count );
				return charset;

			}
		}

		/// <summary>
		/// Gets the <see cref="T:CharCodeEncoding"/> class that includes encoding table information.
		/// </summary>
		public CharCodeEncoding Encoding
		{
			get{return encoding;}
		}

		/// <summary>
		/// Exposes the custom string index as text. Setting it replaces the whole index, so every
		/// string id of 391 or more then refers to the new list by position.
		/// </summary>
		public string[] CustomStrings
		{
			get
			{
				ArrayValue strings = cff.Strings;
				int count = strings.Count;
				string[] result = new string[ count ];

				for ( int i = 0; i < count; i++ )
				{
					result[ i ] = ( ( Stream )strings[ i ] ).ToString();
				}

				return result;
			}

			set
			{
				int count = value.Length;
				ArrayValue strings = new ArrayValue();

				for ( int i = 0; i < count; i++ )
				{
					strings.Add( new SubStream2( value[ i ] ) );
				}

				cff.Strings = strings;
			}
		}

		/// <summary>
		/// Ids below 391 come from the standard table; higher ids index cff.Strings at the id minus
		/// 391, so 391 is the first custom string. A null custom entry yields an empty string.
		/// </summary>
		public string GetString( int stringId )
		{
			object stringValue;

			if ( stringId < 391 )
			{
				return StandardStrings.Names[ stringId ];
			}
			else
			{
				stringValue = cff.Strings[ (stringId-391) ];

				if ( stringValue != null )
				{
					return ( stringValue as Stream ).ToString();
				}

				return "";
			}
		}
		
		/// <summary>
		/// The first four header values, each narrowed to a byte. The setter needs at least four
		/// bytes and ignores any beyond them.
		/// </summary>
		public byte[] UniqueId
		{
			get
			{
				ArrayValue header = cff.Header;
				byte[] bytes = new byte[ 4 ];

				for ( int i = 0; i < 4; i++ )
				{
					bytes[ i ] = ( byte )( ( header[ i ] as NumericBase ).AsInt );
				}

				return bytes;
			}

			set
			{
				byte[] bytes = value;
				ArrayValue header = new ArrayValue();

				for ( int i = 0; i < 4; i++ )
				{
					header.Add( new IntegerValue( bytes[ i ] ) );
				}

				cff.Header = header;
			}
		}

		public int GlyphCount
		{
			get
			{
				return glyphCount;
			}
		}

		/// <summary>
		/// Returns the id for a string, looking first in the standard table and then in the custom
		/// strings, and appends the string if neither holds it. Example: with three custom strings
		/// and no match, the new string lands at position 3, the count becomes 4, and 4 + 390 = 394
		/// = 391 + 3 is returned. A second call with the same text finds it and returns the same
		/// id.
		/// </summary>
		public int GetStringId( string value )
		{
			ArrayValue strings = cff.Strings;

			for ( int i = 0; i < 391; ++i )
			{
				if ( value == StandardStrings.Names[ i ] )
				{
					return i;
				}
			}

			for ( int i = 0; i < strings.Count; ++i )
			{
				if ( strings[ i ].ToString() == value )
				{
					return 391 + i;
				}
			}

			strings.Add( new SubStream2( value ) );
			return strings.Count + 390;
		}


		/// <summary>
		/// Rewrites the selected font to hold only the glyphs reached by the given codes, in code
		/// order, behind glyph 0. New Encoding, Charset and CharStrings entries replace the old
		/// ones, and the font name gets a tag prefix. The codes array is sorted in place and must
		/// hold at least one entry.
		/// </summary>
		public bool MakeSubset( byte[] codes, ref string prefix, string requestedPrefix )
		{
			// When bit 256 of Version is set, nothing changes and false is returned.
			if ( (Version & 256) != 0 )
			{
				return false;
			}

			ArrayValue sourceCharStrings = ( ArrayValue )this[ PostScriptKeywords.CharStrings ];
			ArrayValue subsetCharStrings = new ArrayValue();

			Stream charsetData = new MemoryStream();
			Stream encodingData = new MemoryStream();

			byte swap;
			int codeCount = codes.Length;
			int pass, position;

			//Bubble sort
			for ( pass = 0; pass < codeCount - 1; ++pass )
			{
				for ( position = 0; position < codeCount - 1; ++position )
				{
					if ( codes[ position ] > codes[ position + 1 ] )
					{
						swap = codes[ position ];
						codes[ position ] = codes[ position + 1 ];
						codes[ position + 1 ] = swap;
					}
				}
			}

			// Code 0 is skipped; after the ascending sort only the first slot can hold it.
			int start = 0;

			if ( codes[ 0 ] == 0 )
			{
				start = 1;
			}

			byte[] buffer = new byte[ 2 ];

			// Glyph 0 is always kept as the first charstring.
			subsetCharStrings.Add( sourceCharStrings[ 0 ] );

			// The encoding stream starts with a zero byte, followed by the number of codes it
			// lists.
			buffer[ 0 ] = 0;

			encodingData.Write( buffer, 0, 1 );

			int glyphIndex;

			// This first pass only counts the codes whose glyph is nonzero and present, so the
			// count byte can be written before the codes; the second loop applies the same test,
			// so the two stay equal.
			for ( position = start; position < codeCount; ++position )
			{
				glyphIndex = ( encoding.GetEncodingObject( codes[ position ] ) as IntegerValue ).AsInt;

				if ( glyphIndex != 0 && sourceCharStrings[ glyphIndex ] != null )
				{
					buffer[ 0 ]++;
				}
			}

			encodingData.Write( buffer, 0, 1 );

			// The charset stream starts with a zero byte, followed by one big-endian two-byte
			// entry for each kept glyph.
			buffer[ 0 ] = 0; 
			charsetData.Write( buffer, 0, 1 );

			for ( position = start; position < codeCount; ++position )
			{
				glyphIndex = ( encoding.GetEncodingObject( codes[ position ] ) as IntegerValue ).AsInt;

				if ( glyphIndex != 0 && sourceCharStrings[ glyphIndex ] != null )
				{
					subsetCharStrings.Add( sourceCharStrings[ glyphIndex ] );

					buffer[ 0 ] = codes[ position ];
					encodingData.Write( buffer, 0, 1 );

					// Each kept glyph's charset value is split into a high and a low byte: 300
					// becomes 1 and 44.
					buffer[ 0 ] = ( byte )( charset.FindIndex( glyphIndex ) / 256 );
					buffer[ 1 ] = ( byte )( charset.FindIndex( glyphIndex ) % 256 );
					charsetData.Write( buffer, 0, 2 );
				}
			}

			// With no requested prefix, six random letters are drawn; 65 plus a value from 0 to 24
			// covers the ASCII letters A to Y.
			Random random = new Random();
			byte[] tag = new byte[ 6 ];
			if ( requestedPrefix.Length == 0 )
			{
				for ( int i = 0; i < 6; ++i )
				{
					tag[ i ] = ( byte )( 65 + random.Next( 25 ) );
				}

				prefix = System.Text.Encoding.ASCII.GetString( tag, 0, 6 );
			}
			else
			{
				prefix = requestedPrefix;
			}

			// The name becomes the prefix, a plus sign, then the old name, for example
			// ABCDEF+Name. The dictionary entries are replaced below, while the cached charStrings
			// and glyphCount keep their earlier values.
			cff.Names[ fontIndex ] = new SubStream2( prefix + "+" + FontName );

			this[ PostScriptKeywords.EncodingKey ] = new SubStream2( encodingData );
			this[ PostScriptKeywords.Charset ] = new SubStream2( charsetData );
			this[ PostScriptKeywords.CharStrings ] = subsetCharStrings;

			return true;
		}

		/// <summary>
		/// Gets the advance width of the glyph mapped to the character code.
		/// </summary>
		/// <param name="charCode">Char code.</param>
		/// <returns>Advance width.</returns>
		public int GetWidthByCode( int charCode )
		{
			// The encoding object for the code is taken as a glyph index; an out-of-range index
			// then falls back to glyph 0 inside GetGlyphWidth.
			return GetGlyphWidth( (encoding.GetEncodingObject( charCode ) as IntegerValue).AsInt );
		}


		/// <summary>
		/// Runs the glyph's charstring through a PathWidthMeter with the open, active and hinted
		/// flags, then turns the measured width into an advance.
		/// </summary>
		public int GetGlyphWidth( int glyphIndex )
		{
			// Indexes past the last glyph are measured as glyph 0 rather than rejected.
			if ( glyphIndex >= glyphCount )
			{
				glyphIndex = 0;
			}

			if ( !widthsLoaded )
			{
				widthsLoaded = InitializeWidths();
			}

			PathWidthMeter meter = new PathWidthMeter();
			CharStringBase charString;

			// The reader class follows charStringType; every method that opens a charstring
			// repeats the same pairing.
			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}
			else
			{
				charString = new Type2CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}

			GlyphPathBuffer buffer = new GlyphPathBuffer();
			byte[] flags = new byte[ 2 ];

			flags[ 0 ] = ( byte )( CharStringFlags.FlagOpen | CharStringFlags.FlagActive | CharStringFlags.FlagHinted );
			flags[ 1 ] = 0;

			charString.Execute( meter, buffer, this, flags );

			// A measured width of 0 means the charstring gave none, so the default applies; any
			// other width is relative to the nominal width. With nominalWidthX 500 and a measured
			// 120, the result is 620.
			int width = meter.Width;
			if ( width == 0 )
			{
				return defaultWidthX;
			}
			else
			{
				return nominalWidthX + width;
			}
		}


		/// <summary>
		/// Maps the code through encoding.GetCode, not GetEncodingObject as the width and draw
		/// paths do.
		/// </summary>
		public int GetBoundsByCode( int charCode, int[] bbox, ref int width )
		{
			return GetGlyphBounds( encoding.GetCode( charCode ), bbox, ref width );
		}

		/// <summary>
		/// Executes the charstring once through a PathBoundsCalculator to get both the advance and
		/// the bounding box; bbox must have room for four values. Returns -1 for an index at or
		/// past glyphCount, otherwise 0.
		/// </summary>
		public int GetGlyphBounds( int glyphIndex, int[] bbox, ref int width )
		{
			if ( glyphIndex >= glyphCount )
			{
				return -1;
			}

			if ( !widthsLoaded )
			{
				widthsLoaded = InitializeWidths();
			}

			PathBoundsCalculator calculator = new PathBoundsCalculator();
			CharStringBase charString;

			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}
			else
			{
				charString = new Type2CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}

			GlyphPathBuffer buffer = new GlyphPathBuffer();
			charString.Execute( calculator, buffer, this );

			// Same width rule as GetGlyphWidth: 0 becomes defaultWidthX, and anything else is
			// added to nominalWidthX.
			width = calculator.Width; //get Width
			if ( width == 0 )
			{
				width = defaultWidthX;
			}
			else
			{
				width = width + nominalWidthX;
			}

			int[] bounds = calculator.Bounds; //get bbox

			for ( int i = 0; i < 4; ++i )
			{
				bbox[ i ] = bounds[ i ];
			}

			return 0;
		}

		/// <summary>
		/// Like GetGlyphBounds, but reads the charstring bytes from the CffFont by font and glyph
		/// index instead of from the cached array, and computes no width, so the widths are never
		/// loaded here.
		/// </summary>
		public int GetGlyphBoundsFromData( int glyphIndex, int[] bbox )
		{
			if ( glyphIndex >= glyphCount )
			{
				return -1;
			}

			PathBoundsCalculator calculator = new PathBoundsCalculator();
			CharStringBase charString;

			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( cff.GetGlyphStream( fontIndex, glyphIndex ) );
			}
			else
			{
				charString = new Type2CharString( cff.GetGlyphStream( fontIndex, glyphIndex ) );
			}

			GlyphPathBuffer buffer = new GlyphPathBuffer();
			charString.Execute( calculator, buffer, this );

			int[] bounds = calculator.Bounds; //get bbox

			for ( int i = 0; i < 4; ++i )
			{
				bbox[ i ] = bounds[ i ];
			}

			return 0;
		}

		/// <summary>
		/// Resolves the code through the encoding object and draws that glyph.
		/// </summary>
		public int DrawGlyphByCode( int charCode, CharStringSink sink )
		{
			return DrawGlyph( (encoding.GetEncodingObject( charCode ) as IntegerValue).AsInt, sink );
		}


		/// <summary>
		/// Replays the glyph's charstring into the sink. Unlike GetGlyphWidth, an out-of-range
		/// index returns -1 instead of drawing glyph 0.
		/// </summary>
		public int DrawGlyph( int glyphIndex, CharStringSink sink )
		{
			if(glyphIndex >= glyphCount)
			{
				return -1;
			}

			if ( !widthsLoaded )
			{
				widthsLoaded = InitializeWidths();
			}

			CharStringBase charString;

			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}
			else
			{
				charString = new Type2CharString( ( Stream )( ( Stream )charStrings[ glyphIndex ] ) );
			}

			GlyphPathBuffer buffer = new GlyphPathBuffer();
			charString.Execute( sink, buffer, this );

			return 0;
		}

		/// <summary>
        /// Overlay check.
		/// </summary>
		/// <remarks>
        /// Works only for fonts with cubic splines and checks only Y coordinates.                                                
		/// </remarks>
		/// <param name="firstGlyph">Char 1 ID.</param>
		/// <param name="secondGlyph">Char 2 ID.</param>
		/// <returns>Shortest distance in font design units between chars. If returned value is less then 0, then chars overlays.
		/// If returned value is equal int.MinValue, then check failed.</returns>
		public int GetMinimumStemGap( int firstGlyph, int secondGlyph )
		{
			// Both glyphs are recorded with one PathRecorder and one path buffer, and the buffer
			// is cleared between the two runs.
			CharStringBase charString;

			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( ( Stream )( ( Stream )charStrings[ firstGlyph ] ) );
			}
			else
			{
				charString = new Type2CharString( ( Stream )( ( Stream )charStrings[ firstGlyph ] ) );
			}

			GlyphPathBuffer buffer = new GlyphPathBuffer();
			PathRecorder recorder = new PathRecorder();
			charString.Execute( recorder, buffer, this );

			ArrayList firstFigures = recorder.Figures;

			if ( charStringType == CffValueType.Type2 )
			{
				charString = new Type1CharString( ( Stream )( ( Stream )charStrings[ secondGlyph ] ) );
			}
			else
			{
				charString = new Type2CharString( ( Stream )( ( Stream )charStrings[ secondGlyph ] ) );
			}

			buffer.Clear();
			charString.Execute( recorder, buffer, this );

			ArrayList secondFigures = recorder.Figures;

			int minGap = int.MaxValue;

			// Each pair of recorded ranges with overlapping Y spans is sampled every 5 units. For
			// a first range over 0 to 100 and a second over 50 to 200, the overlap is 50 to 100
			// and 11 rows are tested. Each row's gap is the second range's extreme X minus the
			// first's, and the smallest gap over all rows is kept.
			for ( int i = 0; i < firstFigures.Count; ++i )
			{
				CffStemRange first = ( CffStemRange )firstFigures[ i ];

				for ( int j = 0; j < secondFigures.Count; ++j )
				{
					CffStemRange second = ( CffStemRange )secondFigures[ j ];

					int low = first.MinY;

					if ( second.MinY > low )
					{
						low = second.MinY;
					}

					int high = first.MaxY;

					if ( second.MaxY < high )
					{
						high = second.MaxY;
					}

					if ( low <= high )
					{
						for ( int y = low; y <= high; y += 5 )
						{
							int firstX = CurveIntersector.FindExtremeX( first, y, true );
							int secondX = CurveIntersector.FindExtremeX( second, y, false );

							int gap = secondX - firstX;

							if ( gap < minGap )
							{
								minGap = gap;
							}
						}
					}
				}
			}

			// When no pair overlaps, the starting value is untouched and is reported as
			// int.MinValue.
			if ( minGap == int.MaxValue )
			{
				minGap = int.MinValue;
			}

			return minGap;
		}

		/// <summary>
		/// Reads CharStrings straight from the top dictionary rather than from the cache, and
		/// returns null when the entry is absent; glyphIndex is not range-checked here.
		/// </summary>
		public CharStringBase OpenCharString( int glyphIndex )
		{
			ArrayValue glyphs = ( ( DictionaryValue )cff.TopDicts[ fontIndex ] )[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null )
			{
				return null;
			}

			if ( charStringType == CffValueType.Type2 )
			{
				return new Type1CharString( ( Stream )( ( Stream )glyphs[ glyphIndex ] ) );
			}
			else
			{
				return new Type2CharString( ( Stream )( ( Stream )glyphs[ glyphIndex ] ) );
			}
		}


		/// <summary>
		/// Encodes the path into new charstring bytes and swaps them into the slot: inserting at
		/// glyphIndex pushes the old entry to glyphIndex + 1, which is then removed, so the count,
		/// the charset and glyphCount stay unchanged. Returns false when there is no CharStrings
		/// array or the index is past its end.
		/// </summary>
		public bool ReplaceGlyphData( int glyphIndex, PathCommandList path )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null || glyphIndex >= glyphs.Count )
			{
				return false;
			}

			MemoryStream data = new MemoryStream();

			path.Normalize();
			path.ReplayFromStream( data );

			SubStream2 glyphData = new SubStream2( data );

			glyphs.Insert( glyphIndex, glyphData );

			glyphs.RemoveAt( glyphIndex + 1 ); //delete old one

			return true;
		}

		/// <summary>
		/// Same in-place swap, storing the reader's raw value.
		/// </summary>
		public bool ReplaceGlyphReader( int glyphIndex, CharStringBase charString )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null || glyphIndex >= glyphs.Count )
			{
				return false;
			}

			glyphs.Insert( glyphIndex, new SubStream2( charString.Value ) );
			glyphs.RemoveAt( glyphIndex + 1 ); //delete old one

			return true;
		}

		/// <summary>
		/// Inserts a charstring and a matching charset entry at glyphIndex, so glyph order and
		/// names stay aligned, then raises glyphCount. The charset must already be built, which
		/// LoadEncoding takes care of.
		/// </summary>
		public bool InsertGlyphReader( int glyphIndex, CharStringBase charString, string glyphName )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null )
			{
				return false;
			}

			glyphs.Insert( glyphIndex, new SubStream2( charString.Value ) );

			bool found = false;
			int stringId = 0;
			int i;

			// Name to string id: the standard table is searched first, and the search stops at the
			// first match.
			for ( i = 0; i < 391 && !found; ++i )
			{
				if ( glyphName == StandardStrings.Names[ i ] )
				{
					stringId = i;
					found = true;
				}
			}

			ArrayValue strings = cff.Strings;

			if ( !found )
			{
				// Custom strings are scanned to the end, so a name that appears twice resolves to
				// its last position.
				for ( int count = strings.Count, j = 0; j < count; ++j )
				{
					if ( strings[j].ToString() == glyphName )
					{
						stringId = j + 391;
						found = true;
					}
				}

			}

			// An unknown name is appended to the custom strings; its id is 390 plus the new count,
			// that is 391 plus its position.
			if ( !found )
			{
				strings.Add( new SubStream2( glyphName ) );
				stringId = 390 + strings.Count;
			}

			charset.InsertAt( glyphIndex, stringId );
			glyphCount++;

			return true;
		}

		/// <summary>
		/// Same as InsertGlyphReader, except that the charstring bytes are produced from the path
		/// after it is normalized.
		/// </summary>
		public bool InsertGlyphData( int glyphIndex, PathCommandList path, string glyphName )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null )
			{
				return false;
			}

			MemoryStream data = new MemoryStream();

			path.Normalize();
			path.ReplayFromStream( data );

			glyphs.Insert( glyphIndex, new SubStream2( data ) );
			
			bool found = false;
			int stringId = 0;
			int i;

			for ( i = 0; i < 391 && !found; ++i )
			{
				if ( glyphName == StandardStrings.Names[ i ] )
				{
					stringId = i;
					found = true;
				}
			}

			ArrayValue strings = cff.Strings;

			if ( !found )
			{
				ArrayValue customStrings = cff.Strings;

				for ( int count = customStrings.Count, j = 0; j < count; ++j )
				{
					if ( customStrings[j].ToString() == glyphName )
					{
						stringId = j + 391;
						found = true;
					}
				}

			}

			if ( !found )
			{
				strings.Add( new SubStream2( glyphName ) );
				stringId = 390 + strings.Count;
			}

			charset.InsertAt( glyphIndex, stringId );
			glyphCount++;

			return true;
		}

		/// <summary>
		/// Adds a charstring at the end, creating the CharStrings array if the dictionary has none,
		/// and resolves the name the same way as the insert methods.
		/// </summary>
		public void AppendGlyphReader( CharStringBase charString, string glyphName )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null )
			{
				glyphs = new ArrayValue();
				this[ PostScriptKeywords.CharStrings ] = glyphs;
			}

			glyphs.Add( new SubStream2( charString.Value ) );

			bool found = false;
			int stringId = 0;
			int i;

			for ( i = 0; i < 391 && !found; ++i )
			{
				if ( glyphName == StandardStrings.Names[ i ] )
				{
					stringId = i;
					found = true;
				}
			}

			ArrayValue strings = cff.Strings;

			if ( !found )
			{
				for ( int count = strings.Count, j = 0; j < count; ++j )
				{
					if ( strings[j].ToString() == glyphName )
					{
						stringId = j + 391;
						found = true;
					}
				}

			}

			if ( !found )
			{
				strings.Add( new SubStream2(glyphName) );
				stringId = 390 + strings.Count;
			}

			// The charset is grown to the new charstring count and its last slot is set, so a font
			// going from 10 to 11 glyphs gets the new name at slot 10.
			charset.Resize( glyphs.Count );
			charset.ReplaceAt( glyphs.Count - 1, stringId );
			glyphCount++;
		}

		/// <summary>
		/// Path-based counterpart of AppendGlyphReader.
		/// </summary>
		public void AppendGlyphData( PathCommandList path, string glyphName )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null )
			{
				glyphs = new ArrayValue();
				this[ PostScriptKeywords.CharStrings ] = glyphs;
			}

			MemoryStream data = new MemoryStream();

			path.Normalize();
			path.ReplayFromStream( data );

			glyphs.Add( new SubStream2( data ) );

			bool found = false;
			int stringId = 0;
			int i;

			for ( i = 0; i < 391 && !found; ++i )
			{
				if ( glyphName == StandardStrings.Names[ i ] )
				{
					stringId = i;
					found = true;
				}
			}

			ArrayValue strings = cff.Strings;

			if ( !found )
			{
				ArrayValue customStrings = cff.Strings;

				for ( int count = customStrings.Count, j = 0; j < count; ++j )
				{
					if ( customStrings[ j ].ToString() == glyphName )
					{
						stringId = j + 391;
						found = true;
					}
				}

			}

			if ( !found )
			{
				strings.Add( new SubStream2( glyphName ) );
				stringId = 390 + strings.Count;
			}

			charset.Resize( glyphs.Count );
			charset.ReplaceAt( glyphs.Count - 1, stringId );
			glyphCount++;
		}

		/// <summary>
		/// Removes the charstring and its charset entry at the same position and lowers glyphCount;
		/// returns false when the array is missing or the index is past its end.
		/// </summary>
		public bool RemoveGlyph( int glyphIndex )
		{
			ArrayValue glyphs = this[ PostScriptKeywords.CharStrings ] as ArrayValue;

			if ( glyphs == null || glyphIndex >= glyphs.Count )
			{
				return false;
			}

			glyphs.RemoveAt( glyphIndex ); //delete old one

			charset.RemoveAt( glyphIndex );
			glyphCount--;

			return true;
		}

		/// <summary>
		/// Resolves a local subroutine from the private dictionary's Subrs array. For Type2 the
		/// operand is biased by the subroutine count: under 1240 it adds 107, under 33900 it adds
		/// 1131, and otherwise it adds 32768, so with 500 subroutines an operand of -107 reaches
		/// entry 0. Type1Mode uses no bias. A missing private dictionary, a missing Subrs entry or
		/// a position outside the array throws FontErrorException.
		/// </summary>
		internal CharStringBase GetSubroutine( int subrIndex ) 
		{
			//find subroutines section
			DictionaryValue privateDict = ( DictionaryValue )this[ PostScriptKeywords.PrivateKey ];
			if( privateDict != null && privateDict[ PostScriptKeywords.Subrs ] != null )
			{
				ArrayValue subrs = ( ArrayValue )privateDict[ PostScriptKeywords.Subrs ];

				int count = subrs.Count;
				int bias = 0;

				if ( charStringType == CffValueType.Type2 )
				{
					if ( count < 1240 )
					{
						bias = 107;
					}
					else if ( count < 33900 )
					{
						bias = 1131;
					}
					else
					{
						bias = 32768;
					}
				}

				int subrPosition = bias + subrIndex;

				if ( subrPosition < 0 || subrPosition >= count )
				{
					throw new FontErrorException( "Can't find subroutine while processing charstring!" );
				}

				if ( charStringType == CffValueType.Type2 )
				{
					return new Type1CharString( subrs[ subrPosition ].ToString() );
				}
				else
				{
					return new Type2CharString( subrs[ subrPosition ].ToString() );
				}
			}
			else
			{
				throw new FontErrorException( "Can't find subroutine while processing charstring!" );
			}
		}

		/// <summary>
		/// Global subroutines use the same count-based bias in every mode and are always opened
		/// with Type1CharString.
		/// </summary>
		internal CharStringBase GetGlobalSubroutine( int index )
		{
			int bias;
			int count = cff.GlobalSubrs.Count;

			if ( count < 1240 )
			{
				bias = 107;
			}
			else if ( count < 33900 )
			{
				bias = 1131;
			}
			else
			{
				bias = 32768;
			}

			int subrPosition = bias + index;

			if ( subrPosition < 0 || subrPosition >= count )
			{
				throw new FontErrorException( "Can't find subroutine while processing charstring!" );
			}

			return new Type1CharString( ( Stream )(((SubStream2)cff.GlobalSubrs[subrPosition])));
		}

		/// <summary>
		/// Creates or truncates the file, writes it through Save(Stream), closes it and returns
		/// that method's result.
		/// </summary>
		public int Save( string path )
		{
			FileStream file = new FileStream( path, FileMode.Create );
			file.SetLength( 0 );

			int result = Save( file );

			file.Close();

			return result;
		}

		/// <summary>
		/// Save current CFF file to stream.
		/// </summary>
		public int Save( Stream output )
		{
			// Rebuilds the Encoding and Charset entries only when either has changed; otherwise
			// the loaded data is written as it is. Always returns 1.
			if ( this.Encoding.IsModified || this.Charset.IsDirty )
			{
				ArrayList order = new ArrayList();
				MemoryStream charsetData = new MemoryStream();
				MemoryStream encodingData = new MemoryStream();

				DictionaryValue dict = this.GlyphDict;

				// When CharCodeEncoding.Save reports a new glyph order, the charstrings are
				// rearranged so that position i takes the old glyph order[i]: with order 0, 2, 1
				// the second and third glyphs swap.
				if ( this.Encoding.Save( encodingData, charsetData, order ) )
				{
					ArrayValue reordered = new ArrayValue();

					ArrayValue glyphs = dict[ PostScriptKeywords.CharStrings ] as ArrayValue;

					for ( int count = glyphs.Count, i = 0; i < count; ++i )
					{
						reordered.Add( glyphs[ ( int )order[ i ] ] );
					}

					dict[ PostScriptKeywords.CharStrings ] = reordered;
				}

				dict[ PostScriptKeywords.EncodingKey ] = new SubStream2( encodingData );
				dict[ PostScriptKeywords.Charset ] = new SubStream2( charsetData );
			}

			cff.Save( output );
			return 1;
		}

		/// <summary>
		/// Writes the CffFont without regenerating the encoding or the charset.
		/// </summary>
		public void SaveRaw( Stream output )
		{
			cff.Save( output );
		}

		/// <summary>
		/// Converts the selected font into a Type 1 dictionary and saves it in the requested
		/// format. The font must have a private dictionary, because its entries are read directly.
		/// </summary>
		public int SaveAsType1( Stream output, Programs.Type1Font.SaveFormat format )
		{
			DictionaryValue type1Dict = new DictionaryValue();
			DictionaryValue fontInfo = new DictionaryValue();

			ArrayValue encodingArray = new ArrayValue();
			NameValue encodingName;

			int code; //encoding

			// All 256 codes get a literal glyph name, found by mapping the code to a glyph through
			// the encoding, the glyph to a string id through the charset, and the id to its text.
			for ( code = 0; code < 256; code++ )
			{
				encodingName = new NameValue( GetString( charset.GetGlyph( encoding.GetCode( code ) ) ) );
				encodingName.Literal = true;
				encodingArray.Add( encodingName );
			}

			type1Dict[ PostScriptKeywords.EncodingKey ] = encodingArray;

			// FontInfo text entries are resolved from string ids and left out when missing, while
			// ItalicAngle, UnderlinePosition and UnderlineThickness fall back to 0, -100 and 50.
			ArrayValue values = this[ PostScriptKeywords.Version ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.Version ] = new StringValue( GetString( ( values[ 0 ] as NumericBase ).AsInt ) );
			}

			values = this[ PostScriptKeywords.Notice ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.Notice ] = new StringValue( GetString( ( values[ 0 ] as NumericBase ).AsInt ) );
			}

			values = this[ PostScriptKeywords.FullName ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.FullName ] = new StringValue( GetString( ( values[ 0 ] as NumericBase ).AsInt ) );
			}

			values = this[ PostScriptKeywords.FamilyName ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.FamilyName ] = new StringValue( GetString( ( values[ 0 ] as NumericBase ).AsInt ) );
			}

			values = this[ PostScriptKeywords.Weight ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.Weight ] = new StringValue( GetString( ( values[ 0 ] as NumericBase ).AsInt ) );
			}

			values = this[ PostScriptKeywords.ItalicAngle ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.ItalicAngle ] = ( values[ 0 ] as NumericBase ).Clone();
			}
			else
			{
				fontInfo[ PostScriptKeywords.ItalicAngle ] = new RealValue( 0 );
			}

			values = this[ PostScriptKeywords.IsFixedPitch ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.IsFixedPitch ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			values = this[ PostScriptKeywords.UnderlinePosition ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.UnderlinePosition ] = ( values[ 0 ] as NumericBase ).Clone();
			}
			else
			{
				fontInfo[ PostScriptKeywords.UnderlinePosition ] = new IntegerValue( -100 );
			}

			values = this[ PostScriptKeywords.UnderlineThickness ] as ArrayValue;

			if ( values != null )
			{
				fontInfo[ PostScriptKeywords.UnderlineThickness ] = ( values[ 0 ] as NumericBase ).Clone();
			}
			else
			{
				fontInfo[ PostScriptKeywords.UnderlineThickness ] = new IntegerValue( 50 );
			}

			type1Dict[ PostScriptKeywords.FontInfo ] = fontInfo;

			type1Dict[ PostScriptKeywords.FontName ] = new NameValue( FontName, true );

			values = this[ PostScriptKeywords.PaintType ] as ArrayValue;

			if ( values != null )
			{
				type1Dict[ PostScriptKeywords.PaintType ] = ( values[ 0 ] as NumericBase ).Clone();

			}
			else
			{
				type1Dict[ PostScriptKeywords.PaintType ] = new IntegerValue( 0 );
			}

			type1Dict[ PostScriptKeywords.FontType ] = new IntegerValue( 1 );

			ArrayValue matrix;

			// Without a FontMatrix, a scale of 0.001 on both axes is written.
			if ( this[ PostScriptKeywords.FontMatrix ] != null )
			{
				ObjectTransform.ApplyTransform( type1Dict, PostScriptKeywords.FontMatrix, this[ PostScriptKeywords.FontMatrix ], TransformKind.Required );
			}
			else
			{
				matrix = new ArrayValue();
				matrix.Add( new RealValue( 0.001 ) );
				matrix.Add( new IntegerValue( 0 ) );
				matrix.Add( new IntegerValue( 0 ) );
				matrix.Add( new RealValue( 0.001 ) );
				matrix.Add( new IntegerValue( 0 ) );
				matrix.Add( new IntegerValue( 0 ) );

				type1Dict[ PostScriptKeywords.FontMatrix ] = matrix;
			}

			ObjectTransform.ApplyTransform( type1Dict, PostScriptKeywords.FontBBox, this[ PostScriptKeywords.FontBBox ], TransformKind.Required );

			values = this[PostScriptKeywords.UniqueId] as ArrayValue;

			if ( values != null )
			{
				type1Dict[ PostScriptKeywords.UniqueId ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			values = this[ PostScriptKeywords.StrokeWidth ] as ArrayValue;

			if ( values!= null )
			{
				type1Dict[ PostScriptKeywords.StrokeWidth ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			//Private
			DictionaryValue sourcePrivate = this[ PostScriptKeywords.PrivateKey ] as DictionaryValue;
			DictionaryValue privateDict = new DictionaryValue();

			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.BlueValues, sourcePrivate[ PostScriptKeywords.BlueValues ] as ArrayValue, TransformKind.Optional );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.OtherBlues, sourcePrivate[ PostScriptKeywords.OtherBlues ] as ArrayValue, TransformKind.Optional );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.FamilyBlues, sourcePrivate[ PostScriptKeywords.FamilyBlues ] as ArrayValue, TransformKind.Optional );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.FamilyOtherBlues, sourcePrivate[ PostScriptKeywords.FamilyOtherBlues ] as ArrayValue, TransformKind.Optional );

			values = sourcePrivate[ PostScriptKeywords.BlueScale ] as ArrayValue;

			if ( values != null )
			{
				privateDict[ PostScriptKeywords.BlueScale ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			values = sourcePrivate[ PostScriptKeywords.BlueShift ] as ArrayValue;

			if ( values != null )
			{
				privateDict[ PostScriptKeywords.BlueShift ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			values = sourcePrivate[ PostScriptKeywords.BlueFuzz ] as ArrayValue;

			if ( values != null )
			{
				privateDict[ PostScriptKeywords.BlueFuzz ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.StdHW, sourcePrivate[ PostScriptKeywords.StdHW ] as ArrayValue, TransformKind.Required );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.StdVW, sourcePrivate[ PostScriptKeywords.StdVW ] as ArrayValue, TransformKind.Required );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.StemSnapH, sourcePrivate[ PostScriptKeywords.StemSnapH ] as ArrayValue, TransformKind.Optional );
			ObjectTransform.ApplyTransform( privateDict, PostScriptKeywords.StemSnapV, sourcePrivate[ PostScriptKeywords.StemSnapV ] as ArrayValue, TransformKind.Optional );

			values = sourcePrivate[ PostScriptKeywords.ForceBold ] as ArrayValue;

			if ( values != null )
			{
				privateDict[ PostScriptKeywords.ForceBold ] = new BooleanValue( values[ 0 ].IsTrue );
			}

			values = sourcePrivate[ PostScriptKeywords.LanguageGroup ] as ArrayValue;

			if ( values != null )
			{
				privateDict[ PostScriptKeywords.LanguageGroup ] = ( values[ 0 ] as NumericBase ).Clone();
			}

			// LenIV 4 matches the four bytes that Encrypt is given for every charstring below;
			// Subrs is written empty.
			privateDict[ PostScriptKeywords.LenIV ] = new IntegerValue( 4 );

			privateDict[ PostScriptKeywords.Subrs ] = new ArrayValue();

			type1Dict[ PostScriptKeywords.PrivateKey ] = privateDict;

			DictionaryValue charStringDict = new DictionaryValue();

			CharStringWriter writer = new CharStringWriter( new MemoryStream() );
			writer.HasWidth = true;

			int glyphIndex, count;
			MemoryStream glyphStream;
			int length;
			byte[] data;

			// Each glyph is regenerated by drawing it into a CharStringWriter with its advance
			// preset, then encrypted and stored under its glyph name from the charset.
			for ( count = this.GlyphCount, glyphIndex = 0; glyphIndex < count; ++glyphIndex )
			{
				glyphStream = new MemoryStream();
				writer.SetOutput( glyphStream );
				writer.SetPosition( 0, 0 );
				writer.Width = ( uint )this.GetGlyphWidth( glyphIndex ); //set width
				this.DrawGlyph( glyphIndex, writer );

				length = ( int )( glyphStream.Length );
				data = new byte[ length ];

				glyphStream.Seek( 0, SeekOrigin.Begin );
				glyphStream.Read( data, 0, length );

				data = CharStringWriter.Encrypt( data, 4 );

				charStringDict[ GetString( charset.GetGlyph( glyphIndex ) ) ] = new StringValue( data );
			}

			type1Dict[ PostScriptKeywords.CharStrings ] = charStringDict;

			Programs.Type1Font type1Font = new Programs.Type1Font( type1Dict );
			return type1Font.Save( output, format );
		}

		/// <summary>
		/// Builds an OpenType container around the saved CFF data, computing horizontal metrics,
		/// font bounds and header values from every glyph's bounds. It calls this.Save, so any
		/// pending encoding change is written into the font before the CFF table is taken.
		/// </summary>
		public int SaveAsOpenType( Stream output )
		{
			MemoryStream metricsStream = new MemoryStream();

			int glyphTotal = this.GlyphCount;
			int[] glyphBox = new int[ 4 ];
			int[] fontBox = new int[ 4 ];

			Programs.LocaTable metrics = new Programs.LocaTable();
			bool first = true;

			int advanceWidth = 0; //advance width
			int maxAdvanceWidth = 0;
			int minRightSideBearing = 0;

			int glyphIndex, coord;
			HorizontalMetric metric;

			// For each glyph, the advance and left side bearing go into the metrics table; only
			// glyphs whose xMin differs from their xMax widen the font box and the minimum right
			// side bearing, which is the advance minus xMax.
			for ( glyphIndex = 0; glyphIndex < glyphTotal; ++glyphIndex )
			{
				this.GetGlyphBounds( glyphIndex, glyphBox, ref advanceWidth );

				maxAdvanceWidth = ( maxAdvanceWidth >= advanceWidth ) ? maxAdvanceWidth : advanceWidth; //max advance width

				metric.AdvanceWidth = advanceWidth;
				metric.LeftSideBearing = glyphBox[ 0 ];
				metrics.Set( metric, glyphIndex );

				//skip blank glyphs
				if ( glyphBox[ 0 ] != glyphBox[ 2 ] )
				{
					if ( first ) //first iteration
					{
						for ( coord = 0; coord < 4; ++coord )
						{
							fontBox[ coord ] = glyphBox[ coord ];
						}

						minRightSideBearing = advanceWidth - glyphBox[ 2 ];
						first = false;
					}
					else
					{
						fontBox[ 0 ] = ( fontBox[ 0 ] <= glyphBox[ 0 ] ) ? fontBox[ 0 ] : glyphBox[ 0 ];
						fontBox[ 1 ] = ( fontBox[ 1 ] <= glyphBox[ 1 ] ) ? fontBox[ 1 ] : glyphBox[ 1 ];
						fontBox[ 2 ] = ( fontBox[ 2 ] >= glyphBox[ 2 ] ) ? fontBox[ 2 ] : glyphBox[ 2 ];
						fontBox[ 3 ] = ( fontBox[ 3 ] >= glyphBox[ 3 ] ) ? fontBox[ 3 ] : glyphBox[ 3 ];

						minRightSideBearing = ( minRightSideBearing <= advanceWidth - glyphBox[ 2 ] ) ? minRightSideBearing : advanceWidth - glyphBox[ 2 ];
					}
				}
			}

			// The descent is forced below zero: a box bottom of 0 or more becomes -1.
			if ( fontBox[ 1 ] >= 0 )
			{
				fontBox[ 1 ] = -1;
			}

			int metricsCount = metrics.Save( metricsStream );

			bool shortVersion;

			// The post table is built in its short form when the metrics table saves two or fewer
			// entries.
			if ( metricsCount > 2 )
			{
				shortVersion = false;
			}
			else
			{
				shortVersion = true; //short version
			}

			MemoryStream hhea = new MemoryStream();

			// These four bytes serve as the table version and are reused below as a caret rise of
			// 1 and run of 0 for upright fonts.
			byte[] buffer = new byte[] { 0x00, 0x01, 0x00, 0x00 };

			hhea.Write( buffer, 0, 4 );

			StreamWriter.WriteInt16( hhea, fontBox[ 3 ] ); //Ascent
			StreamWriter.WriteInt16( hhea, fontBox[ 1 ] ); //Descent
			// Line gap is 7.5% of the box height: an ascent of 900 and a descent of -200 give 1100
			// * 0.075, truncated to 82.
			StreamWriter.WriteInt16( hhea, ( int )( ( fontBox[ 3 ] - fontBox[ 1 ] ) * 0.075 ) ); //Line gap
			StreamWriter.WriteInt16( hhea, maxAdvanceWidth ); //Max advance width
			StreamWriter.WriteInt16( hhea, fontBox[ 0 ] ); //Min left side bearing
			StreamWriter.WriteInt16( hhea, minRightSideBearing ); //Min right side bearing
			StreamWriter.WriteInt16( hhea, fontBox[ 2 ] ); //Max x extent

			double italicAngle = 0;
			ArrayValue values = this[ PostScriptKeywords.ItalicAngle ] as ArrayValue;

			if ( values != null )
			{
				italicAngle = (values[0] as NumericBase).AsDouble;
			}

			if ( italicAngle == 0 )
			{
				hhea.Write( buffer, 0, 4 ); //Caret Angle
			}
			else
			{
				// For slanted fonts the rise is 1000 and the run is 1000 times the tangent of the
				// negated angle: an ItalicAngle of -12 gives tan(12°) ≈ 0.2126 and a run of 212.
				double angle = -italicAngle * Math.PI / 180;

				buffer[ 0 ] = 0x03;
				buffer[ 1 ] = 0xE8;

				hhea.Write( buffer, 0, 2 ); //numerator of Caret Angle
				StreamWriter.WriteInt16( hhea, ( int )( Math.Tan(angle) * 1000 ) ); //denominator of Caret Angle
			}

			// Twelve zero bytes fill the fields between the caret and the metric count.
			StreamWriter.WriteInt32( hhea, 0 ); //reserved
			StreamWriter.WriteInt32( hhea, 0 ); //reserved
			StreamWriter.WriteInt32( hhea, 0 ); //reserved

			StreamWriter.WriteUInt16( hhea, ( uint )metricsCount );

			Programs.MaxpTable maxp = new Programs.MaxpTable();
			MemoryStream maxpStream = new MemoryStream();
			maxp.Version = 0.5;
			maxp.NumGlyphs = glyphTotal;
			maxp.Save( maxpStream );

			MemoryStream cffStream = new MemoryStream();
			this.Save( cffStream );

			byte macStyle = 0;

			values = this[ PostScriptKeywords.Weight ] as ArrayValue;

			if ( values != null )
			{
				string weight = this.GetString(( ( values [ 0 ] ) as IntegerValue ).AsInt);

				// macStyle bit 0x01 is set only for these exact Weight strings; bit 0x02 is added
				// below for any nonzero italic angle.
				if ( weight == "Semi-bold" ||
					weight == "Demi-bold" || 
					weight == "Bold" ||
					weight == "Extra-Bold" ||
					weight == "Ultra-bold" ||
					weight == "Black" ||
					weight == "Heavy" )
				{
					macStyle |= 0x01;
				}
			}


			int unitsPerEm = 1000;

			ArrayValue matrix = this[ PostScriptKeywords.FontMatrix ] as ArrayValue;

			if ( matrix != null )
			{
				// Same reciprocal rule as DefaultUnits, but the first matrix entry is read as a
				// RealValue.
				unitsPerEm = ( int )( 1 / ( matrix[ 0 ] as RealValue ).AsDouble );
			}

			if ( italicAngle != 0 )
			{
				macStyle |= 0x02; //Fonts that have Italic or Oblique faces only.
			}

			OpenTypeFont openType = new OpenTypeFont( true );

			openType.ReplaceTable( FontTableBuilder.CreateEncoderStream( fontBox, macStyle, unitsPerEm ), "head" );

			int firstChar = 0, lastChar = 0;
			UnicodeRangeTable unicodeRanges = new UnicodeRangeTable();

			// The cmap builder fills firstChar, lastChar and unicodeRanges, which the OS/2 builder
			// then uses, so cmap must be built first.
			openType.ReplaceTable( FontTableBuilder.BuildCmapStream( this, ref firstChar,ref lastChar, unicodeRanges ), "cmap" );
			openType.ReplaceTable( hhea, "hhea" );
			openType.ReplaceTable( metricsStream, "hmtx" );
			openType.ReplaceTable( maxpStream, "maxp" );
			openType.ReplaceTable( FontTableBuilder.BuildNameTable( this, null ), "name" );
			openType.ReplaceTable( cffStream, "CFF " );
			openType.ReplaceTable( FontTableBuilder.BuildPostTable( this, shortVersion ), "post" );
			openType.ReplaceTable( FontTableBuilder.BuildOs2Table( this, ( uint )firstChar, ( uint )lastChar, unicodeRanges, fontBox ), "OS/2" );

			return openType.Save( output );
		}

		/// <summary>
		/// Produces OpenType first, reloads it and converts it to TrueType, then rewrites the post
		/// table with each glyph's name from the charset before saving. The OpenType result code is
		/// not checked.
		/// </summary>
		public int SaveAsTrueType( Stream output )
		{
			MemoryStream openTypeStream = new MemoryStream();

			this.SaveAsOpenType( openTypeStream );

			OpenTypeFont openType = new OpenTypeFont( openTypeStream );

			MemoryStream trueTypeStream = new MemoryStream();
			openType.SaveAsTrueType( trueTypeStream );

			TrueTypeFont trueType = new TrueTypeFont( trueTypeStream );

			int count = this.GlyphCount;
			Programs.PostTable post = new Programs.PostTable( trueType.GetTableStream( "post" ) );
			GlyphEncodingTable glyphCharset = this.Charset;

			for ( int glyphIndex = 0; glyphIndex < count; ++glyphIndex )
			{
				post.SetName( glyphIndex, this.GetString( glyphCharset.GetGlyph( glyphIndex ) ) );
			}

			MemoryStream postStream = new MemoryStream();
			post.Save( postStream );

			trueType.ReplaceTable( postStream, "post" );

			return trueType.Save( output );
		}

		/// <summary>
		/// Runs the TrueType conversion and, when it returns 1, writes the result again through
		/// WriteTrueTypeWithPost; any other code is passed back.
		/// </summary>
		public int SaveAsWoff( Stream output )
		{
			MemoryStream trueTypeStream = new MemoryStream();

			int result = this.SaveAsTrueType( trueTypeStream );

			if ( result != 1)
			{
				return result;
			}

			TrueTypeFont trueType = new TrueTypeFont( trueTypeStream );
			return trueType.WriteTrueTypeWithPost( output );
		}

		/// <summary>
		/// Same as Save, except that only a modified encoding triggers rewriting the Encoding and
		/// Charset entries; a changed charset alone does not.
		/// </summary>
		internal void SaveCompact( Stream output )
		{
			if ( this.Encoding.IsModified )
			{
				ArrayList order = new ArrayList();
				MemoryStream charsetData = new MemoryStream();
				MemoryStream encodingData = new MemoryStream();

				DictionaryValue dict = this.GlyphDict;

				if ( this.Encoding.Save( encodingData, charsetData, order ) )
				{
					ArrayValue reordered = new ArrayValue();

					ArrayValue glyphs = dict[ PostScriptKeywords.CharStrings ] as ArrayValue;

					for ( int count = glyphs.Count, i = 0; i < count; ++i )
					{
						reordered.Add( glyphs[(int)order[i]] );
					}

					dict[ PostScriptKeywords.CharStrings ] = reordered;
				}

				dict[ PostScriptKeywords.EncodingKey ] = new SubStream2( encodingData );
				dict[ PostScriptKeywords.Charset ] = new SubStream2( charsetData );
			}

			cff.Save( output );
		}

		/// <summary>
		/// Maps the requested kind to a writer: CompactFontFormat produces a binary Type 1 file,
		/// TrueTypeWithPost goes through SaveAsWoff, and any kind not listed returns 0 without
		/// writing.
		/// </summary>
		public override int SaveTable( FontKind type, Stream stream )
		{
			int result = 0;

			switch ( type )
			{
				case FontKind.TrueType2:
					result = SaveAsTrueType( stream );
					break;
				case FontKind.CompactFontFormat:
					result = SaveAsType1( stream, Programs.Type1Font.SaveFormat.Binary );
					break;
				case FontKind.TrueTypeWithPost:
					result = SaveAsWoff( stream );
					break;
				case FontKind.OpenType:
					result = SaveAsOpenType( stream );
					break;
				case FontKind.Cff:
					result = Save( stream );
					break;
			}
			return result;
		}


		/// <summary>
		/// Reads the default and nominal widths from the private dictionary.
		/// </summary>
		/// <returns></returns>
		private bool InitializeWidths()
		{
			// Both widths start at 0 and stay 0 when the private dictionary or an entry is
			// missing; the method always returns true, so the lazy load runs once per selection.
			defaultWidthX = nominalWidthX = 0;

			DictionaryValue privateDict = ( DictionaryValue )this[ PostScriptKeywords.PrivateKey ];
			if ( privateDict == null )
			{
				return true;
			}

			ArrayValue values = ( ArrayValue )privateDict[ PostScriptKeywords.DefaultWidthX ];

			if ( values != null )
			{
				defaultWidthX = ( ( NumericBase )values[ 0 ] ).AsInt;
			}

			values = ( ArrayValue )privateDict[ PostScriptKeywords.NominalWidthX ];

			if ( values != null )
			{
				nominalWidthX = ( ( NumericBase )values[ 0 ] ).AsInt;
			}

			return true;

		}

		/// <summary>
		/// Rebuilds the encoding from the current top dictionary; clearing charset first makes the
		/// Charset property reparse it for that dictionary. A numeric Encoding entry selects a
		/// predefined encoding by number, a stream entry is parsed, and a missing entry uses 0.
		/// </summary>
		private void LoadEncoding()
		{
			charset = null;
			CffValue encodingValue = this[ PostScriptKeywords.EncodingKey ];

			if ( encodingValue != null )
			{
				if ( encodingValue.Type == CffValueType.Numeric )
				{
					encoding = new CharCodeEncoding( Charset, ( ( IntegerValue )encodingValue ).AsInt );
				}
				else
				{
					encoding = new CharCodeEncoding( Charset, ( ( SubStream2 )encodingValue ).InputStream );
				}
			}
			else
			{
				encoding = new CharCodeEncoding( this.Charset, 0 );
			}
		}

		/// <summary>
		/// Gives code in the same assembly access to the wrapped CffFont.
		/// </summary>
		internal CffFont Data
		{
			get {return cff;}
		}
	}
}
