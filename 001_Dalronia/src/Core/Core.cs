/*
 * Wraps raw dictionary objects from the Dalronia.n0001 types in typed classes whose properties
 * read and write short keys such as "V", "S" or "D". Most classes pair a static Factory, which
 * wraps an existing object, with Create overloads. Create builds a new dictionary, fills its
 * required keys, and passes it to PdfObjectFactory.AddToCache only when register is true;
 * overloads without that flag pass true. Getters fall back to fixed defaults when a key is absent
 * or has another type, and nested objects are resolved through Resources.Get with the wanted
 * wrapper type. MediaClip.Factory and MediaOffset.Factory choose a subclass from the name stored
 * under "S".
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core {
	/// <summary>
	/// Width and height live in a two-integer array under "V", and Scale lives under "M". The size
	/// field holds that array after the first access, so the setters change array entries in place
	/// instead of replacing "V".
	/// </summary>
	internal class MinScreenSize:																		PdfWrapper {
		/// <summary>
		/// Stays null until the first Width or Height access, then keeps pointing at the array read
		/// from "V". Nothing resets it, so it keeps that array even if "V" is later replaced
		/// directly in the dictionary.
		/// </summary>
		private PdfArray size;
		/// <summary>
		/// Wraps whatever object it is given without checking its keys; new objects come from
		/// Create instead.
		/// </summary>
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new MinScreenSize( obj );
		}
		/// <summary>
		/// Fills "V" before the optional AddToCache call, so the dictionary already holds the size
		/// when it is handed over. For example, Create(false, 640, 480) gives V = [640 480] and
		/// skips AddToCache.
		/// </summary>
		public static MinScreenSize Create( bool register, int width, int height ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			PdfArray array = PdfObjectFactory.CreateArray(2);
			array[0] = PdfObjectFactory.CreateInteger(width);
			array[1] = PdfObjectFactory.CreateInteger(height);
			dict[ "V" ] = array;
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MinScreenSize( dict );
		}
		/// <summary>
		/// Scale is set after the base overload has already run AddToCache, so "M" is added to the
		/// dictionary object that was handed over.
		/// </summary>
		public static MinScreenSize Create( bool register, int width, int height, Weekday scale ) {
			MinScreenSize r = Create( register, width, height );
			r.Scale = scale;
			return r;
		}
		/// <summary>
		/// Both short overloads pass register as true.
		/// </summary>
		public static MinScreenSize Create( int width, int height ) {
			return Create( true, width, height );
		}
		public static MinScreenSize Create( int width, int height, Weekday scale ) {
			return Create( true, width, height, scale );
		}
		public MinScreenSize( PdfDirectObject obj ) : base( obj ) {
		}

		public string Type { get { return @"MinScreenSize"; } }
		public int Width {
			get {
				// Index 0 is the width, matching the order Create writes.
				if ( size == null ) size = Dictionary[ "V" ] as PdfArray;
				return ( ( size[ 0 ] as PdfInteger ).IntValue );
			}
			set {
				if ( size == null ) size = Dictionary[ "V" ] as PdfArray;
				// Replaces only element 0 of the array; "V" keeps the same array object.
				size[ 0 ] = PdfObjectFactory.CreateInteger(value);
			}
		}
		public int Height {
			get {
				if ( size == null ) size = Dictionary[ "V" ] as PdfArray;
				// Index 1 is the height.
				return ( ( size[ 1 ] as PdfInteger ).IntValue );
			}
			set {
				if ( size == null ) size = Dictionary[ "V" ] as PdfArray;
				size[ 1 ] = PdfObjectFactory.CreateInteger(value);
			}
		}
		/// <summary>
		/// An absent "M" reads as Weekday.Sunday. The setter stores the enum's integer value and
		/// the getter casts the stored number back. For example, a member with value 2 is stored as
		/// integer 2 and read back as the same member.
		/// </summary>
		public Weekday Scale {
			get {
				PdfInteger number = Dictionary[ "M" ] as PdfInteger;
				if ( number == null ) return Weekday.Sunday;
				return (Weekday)(int) number.Value;
			}
			set {
				Dictionary[ "M" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
	}

	/// <summary>
	/// Every Allow flag reads true unless it is stored as false. MaxRate reads int.MaxValue when
	/// "R" is missing. Info and ScreenSize return null when their key is absent.
	/// </summary>
	internal class MediaCriteria:																		PdfWrapper {
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new MediaCriteria( obj );
		}
		public static MediaCriteria Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MediaCriteria( dict );
		}
		public static MediaCriteria Create() {
			return Create( true );
		}
		public MediaCriteria( PdfDirectObject obj ) : base( obj ) {
		}

		public string Type { get { return @"MediaCriteria"; } }
		public bool AllowAudio {
			get {
				// A missing or non-boolean "A" reads as true, so only an explicit false changes
				// the result. The same rule holds for "C", "O" and "S" below.
				PdfBoolean flag = Dictionary[ "A" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "A" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public bool AllowCaptions {
			get {
				PdfBoolean flag = Dictionary[ "C" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "C" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public bool AllowOverlays {
			get {
				PdfBoolean flag = Dictionary[ "O" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "O" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public bool AllowSeeking {
			get {
				PdfBoolean flag = Dictionary[ "S" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "S" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public int MaxRate {
			get {
				PdfInteger number = Dictionary[ "R" ] as PdfInteger;
				// An absent "R" gives int.MaxValue, the largest value an int can hold.
				if ( number == null ) return int.MaxValue;
				return number.IntValue;
			}
			set {
				Dictionary[ "R" ] = PdfObjectFactory.CreateInteger(value);
			}
		}
		public MediaInfo Info {
			get {
				// A non-dictionary "D" gives null; otherwise Resources.Get supplies the MediaInfo
				// view of it.
				PdfDictionary dict = Dictionary[ "D" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaInfo ) ) as MediaInfo;
			}
			set {
				Dictionary[ "D" ] = value.Dictionary;
			}
		}
		public MinScreenSize ScreenSize {
			get {
				// Returns null unless "Z" holds a dictionary, which is then resolved as
				// MinScreenSize.
				PdfDictionary dict = Dictionary[ "Z" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MinScreenSize ) ) as MinScreenSize;
			}
			set {
				Dictionary[ "Z" ] = value.Dictionary;
			}
		}
	}

	/// <summary>
	/// The private Create marks the dictionary with the name "MR" under "S" before the optional
	/// AddToCache call. The public overloads then set "C", "P" and "SP" through properties, in that
	/// order, and leave out any key whose argument is not passed.
	/// </summary>
	internal class MediaRequest:																		MediaRendition {
		private static MediaRequest Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			dict[ "S" ] = PdfObjectFactory.CreateName( "MR" );
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MediaRequest( dict );
		}
		public static MediaRequest Create( bool register, MediaClip clip) {
			MediaRequest r = Create( register );
			r.Clip = clip;
			return r;
		}
		public static MediaRequest Create( bool register, MediaClip clip, MediaPlayParams playParams ) {
			MediaRequest r = Create( register );
			r.Clip = clip;
			r.PlayParams = playParams;
			return r;
		}
		public static MediaRequest Create( bool register, MediaClip clip, MediaPlayParams playParams, MediaScreenParams screenParams ) {
			MediaRequest r = Create( register );
			r.Clip = clip;
			r.PlayParams = playParams;
			// The screen parameters go to Start, which stores them under "SP".
			r.Start = screenParams;
			return r;
		}
		/// <summary>
		/// No clip is passed here, so "C" stays absent and Clip reads null.
		/// </summary>
		public static MediaRequest Create( bool register, MediaPlayParams playParams, MediaScreenParams screenParams ) {
			MediaRequest r = Create( register );
			r.PlayParams = playParams;
			r.Start = screenParams;
			return r;
		}
		public static MediaRequest Create( bool register, MediaPlayParams playParams ) {
			MediaRequest r = Create( register );
			r.PlayParams = playParams;
			return r;
		}
		public static MediaRequest Create( MediaClip clip ) {
			return Create( true, clip );
		}
		public static MediaRequest Create( MediaClip clip, MediaPlayParams playParams ) {
			return Create( true, clip, playParams );
		}
		public static MediaRequest Create( MediaClip clip, MediaPlayParams playParams, MediaScreenParams screenParams ) {
			return Create( true, clip, playParams, screenParams );
		}
		public static MediaRequest Create( MediaPlayParams playParams, MediaScreenParams screenParams ) {
			return Create( true, playParams, screenParams );
		}
		public static MediaRequest Create( MediaPlayParams playParams ) {
			return Create( true, playParams );
		}
		public MediaRequest( PdfDirectObject obj ) : base( obj ) {
		}
		public MediaClip Clip {
			get {
				// Returns null when "C" is missing; otherwise Resources.Get decides which
				// MediaClip wrapper comes back.
				PdfDictionary dict = Dictionary[ "C" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaClip ) ) as MediaClip;
			}
			set {
				Dictionary[ "C" ] = value.Dictionary;
			}
		}
		public MediaPlayParams PlayParams {
			get {
				PdfDictionary dict = Dictionary[ "P" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaPlayParams ) ) as MediaPlayParams;
			}
			set {
				Dictionary[ "P" ] = value.DirectObject;
			}
		}
		public MediaScreenParams Start {
			get {
				PdfDictionary dict = Dictionary[ "SP" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaScreenParams ) ) as MediaScreenParams;
			}
			set {
				Dictionary[ "SP" ] = value.Dictionary;
			}
		}
	}

	/// <summary>
	/// Base for clip kinds. Factory returns null for a null object, maps "MCD" to DocumentClip and
	/// "MCS" to SlideClip, and returns null for any other name.
	/// </summary>
	internal class MediaClip:																		PdfWrapper {
		public const string Type = @"MediaClip";
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			if ( obj == null ) return null;
			string subtype;
			// The name under "S" picks the subclass. A null value or an unmatched name falls
			// through to the null return below.
			if ( ( subtype = ( ( obj as PdfDictionary )[ "S" ] as PdfName ).Value ) != null ) {
				switch ( subtype ) {
					case @"MCD": return new DocumentClip( obj );
					case @"MCS": return new SlideClip( obj );
				}
			}
			return null;
		}
		public MediaClip( PdfDirectObject obj ) : base( obj ) {
		}

		public string Name {
			get {
				// An absent or non-string "N" gives null.
				PdfString str = Dictionary[ "N" ] as PdfString;
				if ( str == null ) return null;
				return str.Value;
			}
			set {
				Dictionary[ "N" ] = PdfObjectFactory.CreateString(value);
			}
		}
		public AlternateClip Alternate {
			get {
				// The alternates are stored as an array under "Alt" and resolved through
				// Resources.Get as AlternateClip.
				PdfArray array = Dictionary[ "Alt" ] as PdfArray;
				if ( array == null ) return null;
				return Resources.Get( array, typeof( AlternateClip ) ) as AlternateClip;
			}
			set {
				Dictionary[ "Alt" ] = value.DirectObject;
			}
		}
	}

	/// <summary>
	/// Create always writes "U" because the Identifier getter has no fallback. The value arrays are
	/// copied into new double arrays, so changing a returned array never writes back to the
	/// dictionary; only the setters do.
	/// </summary>
	internal class SoftwareIdentifier:																		PdfWrapper {
		public const string Type = @"SoftwareIdentifier";

		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new SoftwareIdentifier( obj );
		}
		public static SoftwareIdentifier Create( bool register, string identifier ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			dict[ "U" ] = PdfObjectFactory.CreateString(identifier);
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new SoftwareIdentifier( dict );
		}
		public static SoftwareIdentifier Create( string identifier ) {
			return Create( true, identifier );
		}
		public SoftwareIdentifier( PdfDirectObject obj ) : base( obj ) {
		}

		public string Identifier {
			get {
				// Reads "U" with no null check, unlike the optional string properties elsewhere.
				return ( Dictionary[ "U" ] as PdfString ).Value;
			}
			set {
				Dictionary[ "U" ] = PdfObjectFactory.CreateString(value);
			}
		}
		public double[] LowValues {
			get {
				PdfArray array = Dictionary[ "L" ] as PdfArray;
				// When "L" is absent, the getter returns a new one-element array holding 0.0, not
				// an empty one.
				if ( array == null ) {
					double[] defaultValues = new double[ 1 ];
					return defaultValues;
				}
				// The result is sized to the stored count and filled by CopyTo. For example, L =
				// [1 2 5] gives {1, 2, 5}.
				double[] r = new double[ array.Count ];
				array.CopyTo( r, 0 );
				return r;
			}
			set {
				Dictionary[ "L" ] = PdfObjectFactory.CreateArray(false,value);
			}
		}
		public bool LowInclusive {
			get {
				PdfBoolean flag = Dictionary[ "LI" ] as PdfBoolean;
				// An absent "LI" reads as true; "HI" below follows the same rule.
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "LI" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public double[] HighValues {
			get {
				PdfArray array = Dictionary[ "H" ] as PdfArray;
				// When "H" is absent, the getter returns an empty array, unlike LowValues, which
				// returns a single zero.
				if ( array == null ) return new double[ 0 ];
				double[] r = new double[ array.Count ];
				array.CopyTo( r, 0 );
				return r;
			}
			set {
				Dictionary[ "H" ] = PdfObjectFactory.CreateArray(false,value);
			}
		}
		public bool HighInclusive {
			get {
				PdfBoolean flag = Dictionary[ "HI" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "HI" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public FieldOption Options {
			get {
				PdfArray array = Dictionary[ "OS" ] as PdfArray;
				// When "OS" is absent, the getter returns a FieldOption over a new empty array
				// that is never stored under "OS". Changes made through it stay out of this
				// dictionary unless the setter assigns it back.
				if ( array == null ) return new FieldOption( PdfObjectFactory.CreateArray() );
				return Resources.Get( array, typeof( FieldOption ) ) as FieldOption;
			}
			set {
				Dictionary[ "OS" ] = value.DirectObject;
			}
		}
	}

	/// <summary>
	/// Holds only the "BU" string; every Create overload leaves "BU" unset unless a value is
	/// passed.
	/// </summary>
	internal class BundleInfo:																		PdfWrapper {
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new BundleInfo( obj );
		}
		public static BundleInfo Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new BundleInfo( dict );
		}
		public static BundleInfo Create( bool register, string bundleUrl ) {
			BundleInfo r = Create( register );
			r.BundleUrl = bundleUrl;
			return r;
		}
		/// <summary>
		/// Behaves like Create(true, bundleUrl).
		/// </summary>
		public static BundleInfo Create( string bundleUrl ) {
			BundleInfo r = Create( true );
			r.BundleUrl = bundleUrl;
			return r;
		}
		public static BundleInfo Create() {
			return Create( true );
		}
		public BundleInfo( PdfDirectObject obj ) : base( obj ) {
		}

		public string BundleUrl {
			get {
				// A missing or non-string "BU" gives null.
				PdfString str = Dictionary[ "BU" ] as PdfString;
				if ( str == null ) return null;
				return str.Value;
			}
			set {
				Dictionary[ "BU" ] = PdfObjectFactory.CreateString(value);
			}
		}
	}

	/// <summary>
	/// Create writes the name "S" under the key "S", which KindKey also holds, and the seconds as a
	/// real under "V".
	/// </summary>
	internal class TimeSpanValue:																		PdfWrapper {
		public const string Type = @"TimeSpan";
		public const string KindKey = @"S";

		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new TimeSpanValue( obj );
		}
		public static TimeSpanValue Create( bool register, double seconds ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			// The kind name and the key happen to be the same string here.
			dict[ "S" ] = PdfObjectFactory.CreateName( "S" );
			dict[ "V" ] = PdfObjectFactory.CreateReal(seconds);
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new TimeSpanValue( dict );
		}
		public static TimeSpanValue Create( double seconds ) {
			return Create( true, seconds );
		}
		public TimeSpanValue( PdfDirectObject obj ) : base( obj ) {
		}

		public double Seconds {
			get {
				// Expects "V" to be a real; Create always writes one.
				return ( Dictionary[ "V" ] as PdfReal ).DoubleValue;
			}
			set {
				Dictionary[ "V" ] = PdfObjectFactory.CreateReal(value);
			}
		}
	}

	/// <summary>
	/// Base for offsets. Factory returns null for a null object, maps "T" to TimeOffset, "F" to
	/// FrameOffset and "M" to MarkerOffset, and returns null for any other name.
	/// </summary>
	internal class MediaOffset:																		PdfWrapper {
		public const string Type = @"MediaOffset";

		public static PdfWrapper Factory( PdfDirectObject obj ) {
			if ( obj == null ) return null;
			string kind;
			if ( ( kind = ( ( obj as PdfDictionary )[ "S" ] as PdfName ).Value ) != null ) {
				switch ( kind ) {
					case @"T": return new TimeOffset( obj );
					case @"F": return new FrameOffset( obj );
					case @"M": return new MarkerOffset( obj );
				}
			}
			return null;
		}
		public MediaOffset( PdfDirectObject obj ) : base( obj ) {
		}

		public string Kind {
			get {
				// Reads the same "S" name that Factory dispatches on; there is no setter.
				return ( Dictionary[ "S" ] as PdfName ).Value;
			}
		}
	}

	/// <summary>
	/// Create stores only the frame number, as an integer under "F".
	/// </summary>
	internal class FrameOffset:																		MediaOffset {
		public static FrameOffset Create( bool register, int frame ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			dict[ "F" ] = PdfObjectFactory.CreateInteger(frame);
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new FrameOffset( dict );
		}
		public static FrameOffset Create( int frame ) {
			return Create( true, frame );
		}
		public FrameOffset( PdfDirectObject obj ) : base( obj ) {
		}

		public int Frame {
			get {
				// Reads "F" with no fallback, so it relies on the value Create wrote.
				return ( Dictionary[ "F" ] as PdfInteger ).IntValue;
			}
			set {
				Dictionary[ "F" ] = PdfObjectFactory.CreateInteger(value);
			}
		}
	}

	/// <summary>
	/// Create stores only the marker string under "M".
	/// </summary>
	internal class MarkerOffset:																		MediaOffset {
		public static MarkerOffset Create( bool register, string marker ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			dict[ "M" ] = PdfObjectFactory.CreateString(marker);
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MarkerOffset( dict );
		}
		public static MarkerOffset Create( string marker ) {
			return Create( true, marker );
		}
		public MarkerOffset( PdfDirectObject obj ) : base( obj ) {
		}

		public string Marker {
			get {
				return ( Dictionary[ "M" ] as PdfString ).Value;
			}
			set {
				Dictionary[ "M" ] = PdfObjectFactory.CreateString(value);
			}
		}
	}

	/// <summary>
	/// Begin is stored under "B" and End under "E". Both are resolved as MediaOffset through
	/// Resources.Get, so that call decides which subclass comes back.
	/// </summary>
	internal class MediaRange:																		PdfWrapper {
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new MediaRange( obj );
		}
		public static MediaRange Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MediaRange( dict );
		}
		/// <summary>
		/// Begin is set before End, and both are set after the optional AddToCache call.
		/// </summary>
		public static MediaRange Create( bool register, MediaOffset begin, MediaOffset end ) {
			MediaRange r = Create( register );
			r.Begin = begin;
			r.End = end;
			return r;
		}
		/// <summary>
		/// Behaves like Create(true, begin, end).
		/// </summary>
		public static MediaRange Create( MediaOffset begin, MediaOffset end ) {
			MediaRange r = Create( true );
			r.Begin = begin;
			r.End = end;
			return r;
		}
		public MediaRange( PdfDirectObject obj ) : base( obj ) {
		}

		public MediaOffset Begin {
			get {
				PdfDictionary dict = Dictionary[ "B" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaOffset ) ) as MediaOffset;
			}
			set {
				Dictionary[ "B" ] = value.Dictionary;
			}
		}
		public MediaOffset End {
			get {
				PdfDictionary dict = Dictionary[ "E" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaOffset ) ) as MediaOffset;
			}
			set {
				Dictionary[ "E" ] = value.Dictionary;
			}
		}
	}

	/// <summary>
	/// Document and Clip share the key "D". A stream there is read as DocumentSource, and anything
	/// else as FileSource, so setting one replaces the other. Header and Footer are BundleInfo
	/// views of "MH" and "BE".
	/// </summary>
	internal class DocumentClip:																		MediaClip {
		private static DocumentClip Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			dict[ "S" ] = PdfObjectFactory.CreateName( "MCD" );
			// The wrapper comes from Resources.Get, not from the constructor, and is fetched
			// before the optional AddToCache call.
			DocumentClip clip = Resources.Get( dict, typeof( DocumentClip ) ) as DocumentClip;
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return clip;
		}
		public static DocumentClip Create( bool register, FileSource source ) {
			DocumentClip r = Create( register );
			r.Clip = source;
			return r;
		}
		public static DocumentClip Create( bool register, DocumentSource document ) {
			DocumentClip r = Create( register );
			r.Document = document;
			return r;
		}
		public static DocumentClip Create( FileSource source ) {
			DocumentClip r = Create( true );
			r.Clip = source;
			return r;
		}
		public static DocumentClip Create( DocumentSource document ) {
			DocumentClip r = Create( true );
			r.Document = document;
			return r;
		}
		/// <summary>
		/// Builds the DocumentSource from the stream and bounds first, then stores it under "D"
		/// through the Document setter.
		/// </summary>
		public static DocumentClip Create( PdfStream stream, Bounds bounds ) {
			DocumentClip r = Create( true );
			r.Document = DocumentSource.Create( stream, bounds );
			return r;
		}
		public DocumentClip( PdfDirectObject obj ) : base( obj ) {
		}

		public DocumentSource Document {
			get {
				// Only a stream under "D" counts here, and it is resolved through the stream's own
				// dictionary.
				PdfStream stream = Dictionary[ "D" ] as PdfStream;
				if ( stream == null ) return null;
				return Resources.Get( stream.Dictionary, typeof( DocumentSource ) ) as DocumentSource;
			}
			set {
				Dictionary[ "D" ] = value.DirectObject;
			}
		}
		public FileSource Clip {
			get {
				PdfStream stream = Dictionary[ "D" ] as PdfStream;
				// Returns null whenever "D" holds a stream, since that case belongs to Document.
				if ( stream != null ) return null;
				return Resources.Get( Dictionary[ "D" ] as PdfDirectObject, typeof( FileSource ) ) as FileSource;
			}
			set {
				Dictionary[ "D" ] = value.DirectObject;
			}
		}
		public string ContentType {
			get {
				// A missing or non-string "CT" gives null.
				PdfString str = Dictionary[ "CT" ] as PdfString;
				if ( str == null ) return null;
				return str.Value;
			}
			set {
				Dictionary[ "CT" ] = PdfObjectFactory.CreateString(value);
			}
		}
		public ParentNode Parent {
			get {
				// Returns null unless "P" holds a dictionary, which is then resolved as
				// ParentNode.
				PdfDictionary dict = Dictionary[ "P" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( ParentNode ) ) as ParentNode;
			}
			set {
				Dictionary[ "P" ] = value.DirectObject;
			}
		}
		public PlaybackSet Playback {
			get {
				// Same "PL" lookup as MediaPlayParams.Playback.
				PdfDictionary dict = Dictionary[ "PL" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( PlaybackSet ) ) as PlaybackSet;
			}
			set {
				Dictionary[ "PL" ] = value.Dictionary;
			}
		}
		public BundleInfo Header {
			get {
				// "MH" is read as BundleInfo here, but MediaPlayParams reads its "MH" as
				// MediaRange.
				PdfDictionary dict = Dictionary[ "MH" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( BundleInfo ) ) as BundleInfo;
			}
			set {
				Dictionary[ "MH" ] = value.Dictionary;
			}
		}
		public BundleInfo Footer {
			get {
				// "BE" is read as BundleInfo here.
				PdfDictionary dict = Dictionary[ "BE" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( BundleInfo ) ) as BundleInfo;
			}
			set {
				Dictionary[ "BE" ] = value.Dictionary;
			}
		}
	}

	/// <summary>
	/// Uses the same keys as DocumentClip for "PL", "MH" and "BE", but reads "MH" and "BE" as
	/// MediaRange. The wrapper type is fixed by the property, not by the dictionary.
	/// </summary>
	internal class MediaPlayParams:																		PdfWrapper {
		public const string Type = @"MediaPlayParams";
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new MediaPlayParams( obj );
		}
		public static MediaPlayParams Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new MediaPlayParams( dict );
		}
		public static MediaPlayParams Create() {
			return Create( true );
		}
		public MediaPlayParams( PdfDirectObject obj ) : base( obj ) {
		}

		public PlaybackSet Playback {
			get {
				PdfDictionary dict = Dictionary[ "PL" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( PlaybackSet ) ) as PlaybackSet;
			}
			set {
				Dictionary[ "PL" ] = value.Dictionary;
			}
		}
		public MediaRange Header {
			get {
				PdfDictionary dict = Dictionary[ "MH" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaRange ) ) as MediaRange;
			}
			set {
				Dictionary[ "MH" ] = value.Dictionary;
			}
		}
		public MediaRange Footer {
			get {
				PdfDictionary dict = Dictionary[ "BE" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( MediaRange ) ) as MediaRange;
			}
			set {
				Dictionary[ "BE" ] = value.Dictionary;
			}
		}
	}

	/// <summary>
	/// The size is a two-integer array under "D", read from the dictionary on every access with no
	/// cached field. Defaults for absent keys are ShellScope.Document, ContentAlign.Center,
	/// Position2.Middle and Rank.Primary; Title and Uncompressed default to true.
	/// </summary>
	internal class WindowParams:																		PdfWrapper {
		public const string Type = @"FWParams";
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new WindowParams( obj );
		}
		/// <summary>
		/// Builds the array before the optional AddToCache call, as MinScreenSize.Create does.
		/// </summary>
		public static WindowParams Create( bool register, int width, int height ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			PdfArray array = PdfObjectFactory.CreateArray(2);
			array[0] = PdfObjectFactory.CreateInteger(width);
			array[1] = PdfObjectFactory.CreateInteger(height);
			dict[ "D" ] = array;
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new WindowParams( dict );
		}
		public static WindowParams Create( int width, int height ) {
			return Create( true, width, height );
		}
		public WindowParams( PdfDirectObject obj ) : base( obj ) {
		}
		public int Width {
			get {
				// Index 0 is the width and index 1 the height, matching Create.
				return ( ( ( Dictionary[ "D" ] as PdfArray )[ 0 ] as PdfInteger ).IntValue );
			}
			set {
				( Dictionary[ "D" ] as PdfArray )[ 0 ] = PdfObjectFactory.CreateInteger(value);
			}
		}
		public int Height {
			get {
				return ( ( ( Dictionary[ "D" ] as PdfArray )[ 1 ] as PdfInteger ).IntValue );
			}
			set {
				( Dictionary[ "D" ] as PdfArray )[ 1 ] = PdfObjectFactory.CreateInteger(value);
			}
		}
		public ShellScope RenderTarget {
			get {
				PdfInteger number = Dictionary[ "RT" ] as PdfInteger;
				// Enum properties store the integer value and cast it back on read; a missing key
				// gives the default listed for the class.
				if ( number == null ) return ShellScope.Document;
				return (ShellScope) number.IntValue;
			}
			set {
				Dictionary[ "RT" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public ContentAlign Position {
			get {
				PdfInteger number = Dictionary[ "P" ] as PdfInteger;
				if ( number == null ) return ContentAlign.Center;
				return (ContentAlign) number.IntValue;
			}
			set {
				Dictionary[ "P" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public Position2 Layer {
			get {
				PdfInteger number = Dictionary[ "O" ] as PdfInteger;
				if ( number == null ) return Position2.Middle;
				return (Position2) number.IntValue;
			}
			set {
				Dictionary[ "O" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public bool Title {
			get {
				PdfBoolean flag = Dictionary[ "T" ] as PdfBoolean;
				// A missing "T" reads as true, and so does a missing "UC" below.
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "T" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public bool Uncompressed {
			get {
				PdfBoolean flag = Dictionary[ "UC" ] as PdfBoolean;
				if ( flag == null ) return true;
				return flag.Value;
			}
			set {
				Dictionary[ "UC" ] = PdfObjectFactory.CreateBoolean(value);
			}
		}
		public Rank Rotation {
			get {
				PdfInteger number = Dictionary[ "R" ] as PdfInteger;
				if ( number == null ) return Rank.Primary;
				return (Rank) number.IntValue;
			}
			set {
				Dictionary[ "R" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public FieldOption Transition {
			get {
				// Returns null when "TT" is absent, unlike SoftwareIdentifier.Options, which
				// returns an empty FieldOption.
				PdfArray array = Dictionary[ "TT" ] as PdfArray;
				if ( array == null ) return null;
				return Resources.Get( array, typeof( FieldOption ) ) as FieldOption;
			}
			set {
				Dictionary[ "TT" ] = value.DirectObject;
			}
		}
	}

	/// <summary>
	/// The three bounds are reals at indexes 0 to 2 of the "B" array, held in the bounds field once
	/// read. NaN marks the bounds as absent: the getters return it when "B" is missing, and
	/// assigning it to any component removes "B" completely.
	/// </summary>
	internal class RenderParams:																		PdfWrapper {
		/// <summary>
		/// Holds the "B" array. Reads refill it while it is null, and a NaN assignment clears it.
		/// </summary>
		private PdfArray bounds;
		public static PdfWrapper Factory( PdfDirectObject obj ) {
			return new RenderParams( obj );
		}
		public static RenderParams Create( bool register ) {
			PdfDictionary dict = PdfObjectFactory.CreateDictionary();
			if ( register ) PdfObjectFactory.AddToCache( dict );
			return new RenderParams( dict );
		}
		public static RenderParams Create() {
			return Create( true );
		}
		public RenderParams( PdfDirectObject obj ) : base( obj ) {
		}

		public RenderMode Mode {
			get {
				PdfInteger number = Dictionary[ "W" ] as PdfInteger;
				// A missing "W" reads as RenderMode.Annotation.
				if ( number == null ) return RenderMode.Annotation;
				return (RenderMode) number.IntValue;
			}
			set {
				Dictionary[ "W" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public double BoundX {
			get {
				// While the field is null, every read retries the dictionary lookup, so an array
				// added later is picked up.
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				if ( bounds == null ) return double.NaN;
				return ( bounds[0] as PdfReal ).DoubleValue;
			}
			set {
				// Assigning NaN drops the whole "B" array, not just this component. After BoundX =
				// NaN, BoundY and BoundZ also read NaN.
				if ( double.IsNaN( value ) ) {
					bounds = null;
					Dictionary.Remove( "B" );
					return;
				}
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				bounds[0] = PdfObjectFactory.CreateReal(value);
			}
		}
		public double BoundY {
			get {
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				if ( bounds == null ) return double.NaN;
				// Index 1 holds the Y value.
				return ( bounds[1] as PdfReal ).DoubleValue;
			}
			set {
				if ( double.IsNaN( value ) ) {
					bounds = null;
					Dictionary.Remove( "B" );
					return;
				}
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				bounds[1] = PdfObjectFactory.CreateReal(value);
			}
		}
		public double BoundZ {
			get {
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				if ( bounds == null ) return double.NaN;
				// Index 2 holds the Z value.
				return ( bounds[2] as PdfReal ).DoubleValue;
			}
			set {
				if ( double.IsNaN( value ) ) {
					bounds = null;
					Dictionary.Remove( "B" );
					return;
				}
				if ( bounds == null ) bounds = Dictionary[ "B" ] as PdfArray;
				bounds[2] = PdfObjectFactory.CreateReal(value);
			}
		}
		public double Opacity {
			get {
				PdfReal number = Dictionary[ "O" ] as PdfReal;
				// A missing or non-real "O" reads as full opacity, 1.0.
				if ( number == null ) return 1.0;
				return number.DoubleValue;
			}
			set {
				Dictionary[ "O" ] = PdfObjectFactory.CreateReal(value);
			}
		}
		public Weekday Scaling {
			get {
				PdfInteger number = Dictionary[ "M" ] as PdfInteger;
				// A missing "M" reads as Weekday.Sunday, the same default as MinScreenSize.Scale.
				if ( number == null ) return Weekday.Sunday;
				return (Weekday) number.IntValue;
			}
			set {
				Dictionary[ "M" ] = PdfObjectFactory.CreateInteger((int) value);
			}
		}
		public WindowParams Window {
			get {
				// Returns null unless "F" holds a dictionary, which is then resolved as
				// WindowParams.
				PdfDictionary dict = Dictionary[ "F" ] as PdfDictionary;
				if ( dict == null ) return null;
				return Resources.Get( dict, typeof( WindowParams ) ) as WindowParams;
			}
			set {
				Dictionary[ "F" ] = value.Dictionary;
			}
		}
	}

}
