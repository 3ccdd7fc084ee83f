/*
 * Defines the abstract base for fonts known to a font collection, plus a word-splitting key type
 * and the collection that loads and searches those fonts. Fonts are made from files by handlers
 * subscribed to the static LoadHandler event. FontCollection keeps a list of FontDirectory folders
 * and fills each folder's path-to-font cache in Load, using the registry or a directory listing, a
 * cache ConfigElement and a config ConfigElement. It then indexes every font's family name under
 * each non-empty subset of its words, and CountMatches adds up those weights for a query key.
 * LoadFromConfig and LoadCacheFile belong before Load, which does nothing again until Clear resets
 * the loaded flag.
 */
namespace Dalronia.Drawing.Fonts2
{
	using System;
	using System.Collections;
	using  Dalronia.Drawing.Fonts2;
	using  Dalronia.Drawing.Fonts;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using Dalronia.Core;
	using System.IO;
	using System.Xml;
	using System.Globalization;

	using ConfigElement = Dalronia.Core.ConfigNode.ConfigElement;


	#region Fonts2.FontInfo class

	// Base class for a font that is known to the font collection.
	abstract internal class FontInfo : IComparable, IDisposable
	{
		#region Private data

		// Font settings
		private PseudoFontSettings	settings;

		// Font usage
		private bool	enabled;

		#endregion

		// Constructor
		public FontInfo( PseudoFontSettings source, bool isEnabled )
		{
			// A new PseudoFontSettings is built from source, and the Settings setter later applies
			// values into this instance rather than swapping it.
			settings = new PseudoFontSettings( source );
			enabled = isEnabled;
		}

		/// <summary>
		/// Hook for subclasses; the base version does nothing.
		/// </summary>
		virtual public void Initialize()
		{
		}

		// Font settings
		public PseudoFontSettings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				// The setter keeps the same settings object and passes value to its ApplySource,
				// so a reference taken from the getter is still the one this font uses.
				settings.ApplySource( value );
			}
		}

		// Font usage
		public bool IsEnabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		// If there are any external handlers then raise the event
		public delegate bool FontLoadHandler( string path, ConfigElement cacheEntry, DateTime lastModified, ConfigElement configEntry, PseudoFontSettings settings, out FontInfo font, ref bool changed );
		/// <summary>
		/// Static, so one set of handlers serves every FontInfo subclass and every collection.
		/// </summary>
		public static event FontLoadHandler LoadHandler;

		/// <summary>
		/// Handlers run from the last subscribed to the first, and the first that returns true
		/// stops the walk. font is the out value of the last handler called. If none returns true,
		/// that is the earliest subscriber's result. With subscribers A then B, B runs first; if it
		/// returns false, A's font is returned whatever A returns. changed is passed by ref through
		/// every call, so any handler can set it. With no subscribers the result is null.
		/// </summary>
		private static FontInfo LoadFont( string path, ConfigElement cacheEntry, DateTime lastModified,
			ConfigElement configEntry, PseudoFontSettings folderSettings, ref bool changed )
		{
			FontInfo font = null;
			if ( LoadHandler != null )
			{
				Delegate[] handlers = LoadHandler.GetInvocationList();
				for ( int i = handlers.Length - 1; i > -1; i-- )
				{
					FontLoadHandler handler = handlers[i] as FontLoadHandler;
					if ( handler( path, cacheEntry,
						lastModified, configEntry, folderSettings, out font, ref changed ) )
					{
						break;
					}
				}
			}
			return font;
		}

		// Local implementation of IComparable
		#region IComparable Members

		public int CompareTo( object obj )
		{
			// Objects that are not fonts compare as equal.
			if ( !( obj is FontInfo ) )
			{
				return 0;
			}
			FontInfo other = ( FontInfo )obj;
			// The typed CompareTo returns -2 when this subclass cannot compare itself with other.
			// Other is then asked and its answer is negated. If other also returns -2, the
			// negation gives 2, which is mapped to 0. Example: this gives -2 and other gives 1, so
			// the result is -1.
			int result = CompareTo( other );
			if ( result != -2 )
			{
				return result;
			}
			result = -other.CompareTo( this );
			if ( result == 2 )
			{
				return 0;
			}
			return result;
		}



		#region IDisposable Members

		/// <summary>
		/// Nothing to release in the base class.
		/// </summary>
		virtual public void Dispose()
		{
		}

		#endregion

		#endregion

		abstract public bool IsValid
		{
			get;
		}

		// File system path to the file
		abstract public string Path
		{
			get;
		}

		// Family name of the typeface.
		abstract public string FamilyName
		{
			get;
		}

		abstract public float Rank
		{
			get;
		}

		abstract public IDictionary Properties
		{
			get;
		}

		abstract public ushort Weight
		{
			get;
		}

		// Font style
		abstract public FontStyle Style
		{
			get;
		}

		abstract public IFont CreateFont( bool embed );

		abstract public int Priority
		{
			get;
		}

		// IComparable methods
		abstract public int CompareTo( FontInfo Info );

		// Local class for string comparison by words
		#region Class FontInfo.WordKey

		public class WordKey
			: IEnumerable
		{
			/// <summary>
			/// XOR of all part ids. It ignores word order, while Equals does not.
			/// </summary>
			private int hash;
			/// <summary>
			/// Word ids in text order. Positive and zero ids come from GetId or Register. Negative
			/// ids only come from Register.
			/// </summary>
			internal ArrayList parts = new ArrayList();

			public WordKey( string text )
				: this( text, false )
			{
			}

			/// <summary>
			/// Single-word key whose hash is the id itself. AddToIndex uses it to file one alias
			/// name under the other.
			/// </summary>
			internal WordKey( int id )
			{
				parts = new ArrayList();
				parts.Add( hash = id );
			}

			/// <summary>
			/// Process-wide tables shared by all keys: ids maps a case-insensitive word to its id,
			/// and lengths maps an id to a word length in characters. Both are guarded by a lock on
			/// ids.
			/// </summary>
			private static Hashtable ids = new Hashtable();
			private static Hashtable lengths = new Hashtable();

			/// <summary>
			/// Inclusive range [start, end] of a string, so words can be looked up without building
			/// substrings.
			/// </summary>
			private struct StringRange
			{
				public string	String;
				public int		start;
				public int		end;

				public StringRange( string text )
				{
					String	= text;
					start	= 0;
					end		= text.Length - 1;
				}
				public StringRange( string text, int first, int last )
				{
					String	= text;
					start	= first;
					end		= last;
				}

				/// <summary>
				/// XOR of the lower-cased characters. "ab" and "BA" hash the same, and so do
				/// anagrams, which Equals then tells apart.
				/// </summary>
				public override int GetHashCode()
				{
					int result = 0;
					for ( int i = start; i <= end; i++ )
					{
						result ^= Char.ToLower( String[i] );
					}
					return result;
				}

				/// <summary>
				/// Equal only when both ranges have the same length and match character by
				/// character after lower-casing.
				/// </summary>
				public override bool Equals( object obj )
				{
					if ( obj != null
						&& obj is StringRange )
					{
						StringRange other = ( StringRange )obj;
						if ( end - start == other.end - other.start )
						{
							int i = start;
							int j = other.start;
							while ( i <= end )
							{
								if ( Char.ToLower( String[i] ) != Char.ToLower( other.String[j] ) )
								{
									return false;
								}
								i++;
								j++;
							}
							return true;
						}
						return false;
					}
					return false;
				}
			}

			/// <summary>
			/// Splits text into words. Lowercase letters extend a word. An uppercase, titlecase or
			/// other letter, or a digit, starts a new word only right after a lowercase letter. Any
			/// other character ends a word. "TimesNewRoman" gives Times, New, Roman; "Arial2" gives
			/// Arial, 2; "ABCdef" stays one word. With namesOnly, only ids above zero are kept, so
			/// registered style words with negative ids are dropped. Empty text gives no parts and
			/// hash 0.
			/// </summary>
			public WordKey( string text, bool namesOnly )
			{
				UnicodeCategory previous = UnicodeCategory.PrivateUse;
				UnicodeCategory current = UnicodeCategory.PrivateUse;
				int start = 0;
				int id = 0;
				for ( int i = 0; i < text.Length; i++ )
				{
					switch ( current = Char.GetUnicodeCategory( text[i] ) )
					{
						case UnicodeCategory.LowercaseLetter:
						case UnicodeCategory.LetterNumber:
						{
							previous = current;
							break;
						}
						case UnicodeCategory.UppercaseLetter:
						case UnicodeCategory.TitlecaseLetter:
						case UnicodeCategory.OtherLetter:
						case UnicodeCategory.DecimalDigitNumber:
						{
							switch ( previous )
							{
								case UnicodeCategory.LowercaseLetter:
								case UnicodeCategory.LetterNumber:
								{
									if ( start < i )
									{
										if ( ( id = GetId(
											text, start, i - 1 ) ) > 0
											|| !namesOnly )
										{
											parts.Add( id );
										}
									}
									start		= i;
									previous	= current;
									break;
								}
								case UnicodeCategory.UppercaseLetter:
								case UnicodeCategory.TitlecaseLetter:
								case UnicodeCategory.OtherLetter:
								case UnicodeCategory.DecimalDigitNumber:
								{
									previous = current;
									break;
								}
								default:
								{
									previous	= current;
									start		= i;
									break;
								}
							}
							break;
						}
						default:
						{
							switch ( previous )
							{
								case UnicodeCategory.UppercaseLetter:
								case UnicodeCategory.LowercaseLetter:
								case UnicodeCategory.TitlecaseLetter:
								case UnicodeCategory.OtherLetter:
								case UnicodeCategory.DecimalDigitNumber:
								case UnicodeCategory.LetterNumber:
								{
									if ( start < i )
									{
										if ( ( id = GetId(
											text, start, i - 1 ) ) > 0
											|| !namesOnly )
										{
											parts.Add( id );
										}
									}
									break;
								}
							}
							previous = current;
							start = i + 1;
							break;
						}
					}
				}
				// Flushes a word that runs to the end of the text. When the text ends in a
				// separator, start already equals the length and nothing is added.
				if ( start < text.Length )
				{
					if ( ( id = GetId(
						text, start, text.Length - 1 ) ) > 0
						|| !namesOnly )
					{
						parts.Add( id );
					}
				}
				foreach ( int part in parts )
				{
					hash ^= part;
				}
			}

			/// <summary>
			/// Bit i of mask picks part i and keeps the source order. For parts [5, 9, 12] and mask
			/// 5 (binary 101), the subset is [5, 12] with hash 5 ^ 12.
			/// </summary>
			public WordKey( WordKey source, int mask )
			{
				parts = new ArrayList();
				int bit = 1;
				for ( int i = 0; i < source.parts.Count; i++ )
				{
					if ( ( mask & bit ) != 0 )
					{
						parts.Add( source.parts[i] );
						hash ^= (int)source.parts[i];
					}
					bit <<= 1;
				}
			}

			/// <summary>
			/// A new word gets the table size before insertion as its id, and its length is
			/// recorded too. If the table holds 30 entries, a new word "Sans" gets id 30 and
			/// lengths[30] = 4.
			/// </summary>
			private static int GetId( StringRange range )
			{
				object existing;
				int result;
				lock ( ids )
				{
					if ( ( existing = ids[range] ) != null )
					{
						result = (int)existing;
					}
					else
					{
						ids[range] = ids.Count;
						lengths[ids.Count-1] = range.end - range.start + 1;
						result = ids.Count - 1;
					}
				}
				return result;
			}

			public static int GetId( string word, int first, int last )
			{
				return GetId( new StringRange( word, first, last ) );
			}

			public static int GetId( string word )
			{
				return GetId( new StringRange( word ) );
			}

			/// <summary>
			/// Forces a fixed id for a word and overwrites any id it already had. Several words may
			/// share one id, and lengths keeps the length of the last word registered with that id.
			/// Because "cond" is registered after "condensed", lengths[-10] is 4.
			/// </summary>
			public static void Register( string word, int id )
			{
				lock ( ids )
				{
					StringRange range = new StringRange( word );
					object existing = ids[range];
					if ( existing == null || !id.Equals( existing ) )
					{
						ids[range] = id;
						lengths[id] = word.Length;
					}

				}
			}

			/// <summary>
			/// Unboxing a missing entry throws, so id must already be in lengths.
			/// </summary>
			public static int GetLength( int id )
			{
				return (int)lengths[id];
			}

			public override int GetHashCode()
			{
				return hash;
			}

			/// <summary>
			/// Compares ids in order, so "Arial Bold" and "Bold Arial" share a hash but are not
			/// equal.
			/// </summary>
			public override bool Equals( object obj )
			{
				WordKey other = obj as WordKey;
				if ( other != null && other.parts.Count == parts.Count )
				{
					for ( int i = 0; i < parts.Count; i++ )
					{
						if ( !parts[i].Equals( other.parts[i] ) )
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}

			#region Implementation of IEnumerable

			/// <summary>
			/// Yields the boxed int ids of the parts.
			/// </summary>
			IEnumerator IEnumerable.GetEnumerator()
			{
				return parts.GetEnumerator();
			}

			#endregion

		}

		#endregion

		// Local class hashed and collected dictionaries of fonts
		#region Class FontInfo.FontCollection

		public class FontCollection
			: IDictionary
		{
			/// <summary>
			/// Name ids registered with ConfigNode. They address folder child elements and the
			/// last-modified attribute in the cache and config trees.
			/// </summary>
			private static readonly int cacheNameId = ConfigNode.RegisterName( "fonts-cache" );
			private static readonly int folderNameId = ConfigNode.RegisterName( "font-folder" );
			private static readonly int modifiedNameId = ConfigNode.RegisterName( "last-modified" );

			/// <summary>
			/// The resolved local path of the last cache file loaded. LoadCacheFile and
			/// SaveCacheFile compare against it to skip work.
			/// </summary>
			private string cachePath;
			/// <summary>
			/// Set by Load when any load handler reports a change. SaveCacheFile then writes even
			/// to the same path.
			/// </summary>
			private bool cacheChanged;
			private PseudoFontSettings settings;
			private FontDirectory.FontDirectoryCollection folders;

			private ConfigElement cacheRoot;
			private ConfigElement configRoot;
			/// <summary>
			/// Maps a WordKey to a Hashtable of FontInfo to int weight.
			/// </summary>
			private Hashtable index = new Hashtable();
			/// <summary>
			/// The fonts that were indexed, returned as is by Values.
			/// </summary>
			private ArrayList fonts = new ArrayList();
			private bool loaded;

			public FontCollection( PseudoFontSettings folderSettings )
			{
				settings = folderSettings;
				folders = new FontDirectory.FontDirectoryCollection( settings );
				// Empty roots let Load run even when LoadFromConfig was never called.
				configRoot = new ConfigElement( null, "fonts", 1 );
				cacheRoot = new ConfigElement( null, "fonts", 1 );
			}

			/// <summary>
			/// Takes the parent's "fonts" section as configRoot and loads the cache file it names.
			/// If folder entries exist, all folders are cleared once, before the first entry is
			/// read. Then each entry is re-added, with "system-fonts" standing for the system
			/// folder. A duplicate path makes AddFolder return null, so its settings are not
			/// loaded. With no folder entries, the current folders stay.
			/// </summary>
			internal void LoadFromConfig( ConfigElement parent )
			{
				bool cleared = false;
				configRoot = parent.GetOrAddSection( "fonts" );
				LoadCacheFile( configRoot["fonts-cache"] );
				IDictionary folderEntries = configRoot.GetChildren( folderNameId );
				if ( folderEntries != null )
				{
					foreach ( ConfigElement entry in configRoot.GetChildren( folderNameId ).Values )
					{
						if ( !cleared )
						{
							Clear();
							cleared = true;
						}

						FontDirectory folder = null;
						if ( entry.Name == "system-fonts" )
						{
							folder = AddSystemFolder();
						}
						else
						{
							folder = AddFolder( entry.Name, null );
						}
						if ( folder != null )
						{
							folder.Settings.Load( entry );
						}
					}
				}
			}

			/// <summary>
			/// Writes one font-folder entry per folder. The system folder is recognised by its path
			/// and registry key both matching what AddSystemFolder would produce. It is saved as
			/// "system-fonts" so that LoadFromConfig can rebuild it.
			/// </summary>
			internal void SaveToConfig( ConfigElement parent )
			{
				string systemKey = null;
				switch ( Environment.OSVersion.Platform )
				{
					case PlatformID.Win32NT:
					{
						systemKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts";
						break;
					}
					case PlatformID.Win32Windows:
					{
						systemKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Fonts";
						break;
					}
				}
				string systemPath = GetSystemFontsPath();

				// save folder settings
				ConfigElement section = parent.GetOrAddSection( "fonts" );
				ConfigElement entry;
				for ( int i = 0; i < folders.Count; i++ )
				{
					FontDirectory folder = folders[i];
					if ( folder.Path == systemPath
						&& systemKey == folder.RegistryKey )
					{
						entry = section[folderNameId, "system-fonts", true];
					}
					else
					{
						entry = section[folderNameId, folder.Path, true];
					}
					folder.Settings.Save( entry );
				}
			}

			/// <summary>
			/// Relative paths are resolved against the application startup folder; the trailing
			/// backslash makes it a directory base for Uri. cachePath ends up holding the resolved
			/// path, so the early return only fires when that same resolved string is passed. A
			/// null or empty path, or any read or parse failure, leaves an empty cache root.
			/// </summary>
			public void LoadCacheFile( string path )
			{
				if ( cachePath == path )
				{
					return;
				}
				cachePath = path;
				if ( path != null && path.Length > 0 )
				{
					try
					{
						Uri uri = new Uri( Application.StartupPath + "\\" );
						uri = new Uri( uri, path );
						cachePath = uri.LocalPath;
						XmlTextReader reader = new XmlTextReader( uri.LocalPath );
						// A null resolver stops the reader from fetching external resources such
						// as DTDs.
						reader.XmlResolver = null;
						// Skips the declaration and anything else until the first element, which
						// ConfigElement.Load then reads.
						while ( reader.NodeType != XmlNodeType.Element
							&& reader.Read() )
						{
						}
						cacheRoot = new ConfigElement( null, "", cacheNameId );
						cacheRoot.Load( reader );
						reader.Close();
					}
					catch
					{
						cacheRoot = new ConfigElement( null, "", cacheNameId );
					}
				}
				else
				{
					cacheRoot = new ConfigElement( null, "", cacheNameId );
				}
			}

			/// <summary>
			/// Writes only when something changed or the target differs from the loaded path. The
			/// output is UTF-8, indented by three spaces. Errors are swallowed, and cacheChanged is
			/// not reset.
			/// </summary>
			public void SaveCacheFile( string path )
			{
				if ( cacheRoot == null )
				{
					return;
				}
				if ( cacheChanged || path != cachePath )
				{
					try
					{
						XmlTextWriter writer = new XmlTextWriter( path, System.Text.Encoding.UTF8 );
						writer.Formatting	= System.Xml.Formatting.Indented;
						writer.IndentChar	= ' ';
						writer.Indentation	= 3;
						cacheRoot.Save( writer );
						writer.Flush();
						writer.Close();
					}
					catch
					{
					}
				}
			}

			/// <summary>
			/// Paths are compared without regard to case. A folder that is already listed returns
			/// null and changes nothing. New folders share the collection's settings object.
			/// </summary>
			private FontDirectory AddFolder( string folderPath, string registryKey )
			{
				if ( folderPath == null )
				{
					throw new ArgumentNullException( "Folder path must be specified" );
				}
				foreach ( FontDirectory folder in folders.items )
				{
					if ( folder.Path.ToLower() == folderPath.ToLower() )
					{
						return null;
					}
				}
				FontDirectory added;
				folders.items.Add( added = new FontDirectory( folderPath, registryKey, settings ) );
				return added;
			}

			// The Windows font folder beside the system folder. Mono on Unix reports no system folder
			// (an empty path), so there the font folder Mono names stands in for it.
			private static string GetSystemFontsPath()
			{
				string system = Environment.GetFolderPath( Environment.SpecialFolder.System );
				if ( system.Length == 0 )
				{
					return Environment.GetFolderPath( Environment.SpecialFolder.Fonts );
				}
				// Example: System "C:\Windows\System32" has parent "C:\Windows", giving
				// "C:\Windows\Fonts".
				return Directory.GetParent( system ).FullName + "\\Fonts";
			}

			/// <summary>
			/// The registry key depends on the platform and is null elsewhere, so Load falls back
			/// to listing the directory. Returns null if the folder is already present.
			/// </summary>
			public FontDirectory AddSystemFolder()
			{
				string systemKey = null;
				switch ( Environment.OSVersion.Platform )
				{
					case PlatformID.Win32NT:
					{
						systemKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts";
						break;
					}
					case PlatformID.Win32Windows:
					{
						systemKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Fonts";
						break;
					}
				}
				string systemPath = GetSystemFontsPath();
				return AddFolder( systemPath, systemKey );
			}

			public FontDirectory Add( string folderPath )
			{
				return AddFolder( folderPath, null );
			}

			public FontDirectory.FontDirectoryCollection Folders
			{
				get
				{
					return folders;
				}
			}

			/// <summary>
			/// Creates the bucket on first use. Adding the same font to a key again overwrites its
			/// weight.
			/// </summary>
			private void AddIndexEntry( WordKey key, int weight, FontInfo font )
			{
				Hashtable matches = index[key] as Hashtable;
				if ( matches == null )
				{
					index[key] = matches = new Hashtable();
				}

				matches[font] = weight;
			}

			/// <summary>
			/// Fonts with no family name are neither listed nor indexed. Only name words (ids above
			/// zero) count. A word with id 1 or 2, the two alias names from RegisterWords, also
			/// files the font under the other alias with weight 80 / total letters. Each non-empty
			/// subset of words gets 100 × subset letters / total letters. For "Times New Roman" (5,
			/// 3, 5 letters, total 13): Times gives 38, Times New gives 61, all three give 100.
			/// Seven keys are written. A name with no name words writes nothing.
			/// </summary>
			public void AddToIndex( FontInfo font )
			{
				if ( font.FamilyName == null )
				{
					return;
				}
				WordKey key = new WordKey( font.FamilyName, true );
				fonts.Add( font );
				int totalLength = 0;
				int[] wordLengths = new int[key.parts.Count];
				for ( int i = 0; i < wordLengths.Length; i++ )
				{
					wordLengths[i] = WordKey.GetLength( (int)key.parts[i] );
					totalLength += wordLengths[i];
				}
				foreach ( int part in key.parts )
				{
					switch ( part )
					{
						case 1:
						{
							AddIndexEntry( new WordKey( 2 ), 80 / totalLength, font );
							break;
						}
						case 2:
						{
							AddIndexEntry( new WordKey( 1 ), 80 / totalLength, font );
							break;
						}
					}
				}
				int combinations = 1 << wordLengths.Length;
				for ( int mask = 1; mask < combinations; mask++ )
				{
					WordKey subKey = new WordKey( key, mask );
					int length = 0;
					int bit = 1;
					for ( int j = 0; j < wordLengths.Length; j++ )
					{
						if ( ( bit & mask ) != 0 )
						{
							length += wordLengths[j];
						}
						bit <<= 1;
					}
					AddIndexEntry( subKey, 100 * length / totalLength, font );
				}
			}

			/// <summary>
			/// Same indexing as AddToIndex for each font. However, every font in list goes into the
			/// fonts list first, including those with no family name.
			/// </summary>
			public void AddRange( ArrayList list )
			{
				fonts.InsertRange( fonts.Count, list );
				foreach ( FontInfo font in list )
				{
					if ( font.FamilyName == null )
					{
						continue;
					}
					WordKey key = new WordKey( font.FamilyName, true );
					int totalLength = 0;
					int[] wordLengths = new int[key.parts.Count];
					for ( int i = 0; i < wordLengths.Length; i++ )
					{
						wordLengths[i] = WordKey.GetLength( (int)key.parts[i] );
						totalLength += wordLengths[i];
					}
					foreach ( int part in key.parts )
					{
						switch ( part )
						{
							case 1:
							{
								AddIndexEntry( new WordKey( 2 ), 80 / totalLength, font );
								break;
							}
							case 2:
							{
								AddIndexEntry( new WordKey( 1 ), 80 / totalLength, font );
								break;
							}
						}
					}
					int combinations = 1 << wordLengths.Length;
					for ( int mask = 1; mask < combinations; mask++ )
					{
						WordKey subKey = new WordKey( key, mask );
						int length = 0;
						int bit = 1;
						for ( int j = 0; j < wordLengths.Length; j++ )
						{
							if ( ( bit & mask ) != 0 )
							{
								length += wordLengths[j];
							}
							bit <<= 1;
						}
						AddIndexEntry( subKey, 100 * length / totalLength, font );
					}
				}
			}

			/// <summary>
			/// The key is built without namesOnly, so it may hold style words. Subsets that were
			/// never indexed find no bucket and are skipped.
			/// </summary>
			private void RemoveFromIndex( FontInfo font )
			{
				WordKey key = new WordKey( font.FamilyName );
				fonts.Remove( font );
				int combinations = 1 << key.parts.Count;
				for ( int mask = 1; mask < combinations; mask++ )
				{
					WordKey subKey = new WordKey( key, mask );
					Hashtable matches = index[subKey] as Hashtable;
					if ( matches != null )
					{
						matches.Remove( font );
					}
				}
			}

			/// <summary>
			/// Ids 1 and 2 are the alias pair handled in AddToIndex. Negative ids mark style and
			/// width words, which namesOnly keys drop. Re-registering with the same id is a no-op,
			/// so repeated calls are harmless.
			/// </summary>
			private void RegisterWords()
			{
				WordKey.Register( "arial", 1 );
				WordKey.Register( "helvetica", 2 );

				WordKey.Register( "bold", -1 );
				WordKey.Register( "italic", -2 );
				WordKey.Register( "black", -3 );
				WordKey.Register( "regular", -4 );
				WordKey.Register( "light", -5 );
				WordKey.Register( "demibold", -6 );
				WordKey.Register( "demi", -7 );
				WordKey.Register( "heavy", -8 );
				WordKey.Register( "medium", -9 );
				WordKey.Register( "condensed", -10 );
				WordKey.Register( "cond", -10 );
				WordKey.Register( "extra", -11 );
				WordKey.Register( "ext", -11 );
				WordKey.Register( "oblique", -12 );
				WordKey.Register( "ultra", -13 );
				WordKey.Register( "expanded", -14 );
				WordKey.Register( "normal", -15 );
				WordKey.Register( "ultracondensed", -16 );
				WordKey.Register( "extracondensed", -17 );
				WordKey.Register( "semicondensed", -18 );
				WordKey.Register( "semiexpanded", -19 );
				WordKey.Register( "extraexpanded", -20 );
				WordKey.Register( "ultraexpanded", -21 );
				WordKey.Register( "semi", -22 );
				WordKey.Register( "narrow", -23 );
			}

			// Load fonts from specified folders
			public void Load( ConfigNode config )
			{
				// Runs once. Clear() or Clear(false) re-enables it.
				if ( loaded )
				{
					return;
				}

				foreach ( FontDirectory folder in folders.items )
				{
					// Defaults to now. A stored last-modified value replaces it when it parses,
					// and parse failures keep now.
					DateTime lastModified = DateTime.Now;
					ConfigElement cacheEntry = null;
					if ( cacheRoot != null )
					{
						cacheEntry = cacheRoot[folderNameId, folder.Path, true];
						string modified = cacheEntry.GetAttribute( modifiedNameId );
						if ( modified != null
							&& modified.Length > 0 )
						{
							try
							{
								lastModified = DateTime.Parse( cacheEntry.GetAttribute( modifiedNameId ) );
							}
							catch
							{
							}
						}
					}
					ConfigElement configEntry = null;
					if ( configRoot != null )
					{
						configEntry = configRoot[folderNameId, folder.Path, true];
					}
					// Registry folders list fonts as values whose names contain "TrueType" or
					// "OpenType". The data is a file name resolved against the folder; absolute
					// names stay as they are.
					RegistryKey fontsKey = null;
					if ( folder.RegistryKey != null )
					{
						fontsKey = Registry.LocalMachine.OpenSubKey( folder.RegistryKey );
					}
					bool changed = false;
					if ( fontsKey != null )
					{
						Uri folderUri = new Uri( folder.Path + "\\" );
						string[] valueNames = fontsKey.GetValueNames();
						foreach ( string valueName in valueNames )
						{
							if ( valueName.IndexOf( "TrueType" ) != -1
								|| valueName.IndexOf( "OpenType" ) != -1 )
							{
								string file = fontsKey.GetValue( valueName ).ToString();
								if ( file != null )
								{
									file = new Uri( folderUri, file ).LocalPath;
									if ( File.Exists( file ) )
									{
										FontInfo font = LoadFont( file, cacheEntry, lastModified, configEntry, folder.Settings, ref changed );
										// The first font loaded for a path is kept. In the
										// directory branch below, a later one replaces it.
										if ( font != null && !folder.cache.ContainsKey( font.Path ) )
										{
											folder.cache[font.Path] = font;
										}
									}
								}
							}
						}
						fontsKey.Close();
					}
					else if ( Directory.Exists( folder.Path ) )
					{
						foreach ( string file in Directory.GetFiles( folder.Path ) )
						{
							FontInfo font = LoadFont( file, cacheEntry, lastModified, configEntry, folder.Settings, ref changed );
							if ( font != null )
							{
								folder.cache[font.Path] = font;
								folder.directories.Add( font );
							}
						}
					}
					// A change marks the cache dirty and stamps this folder's cache entry with the
					// current time.
					cacheChanged |= changed;
					if ( changed )
					{
						cacheEntry.SetAttribute( modifiedNameId, DateTime.Now.ToString() );
					}
				}

				// The index is rebuilt from every folder's cache, not just the folders loaded now.
				// RegisterWords must come first so style words get negative ids and drop out of
				// name keys.
				index.Clear();
				fonts.Clear();
				RegisterWords();
				foreach ( DictionaryEntry entry in this )
				{
					AddToIndex( entry.Value as FontInfo );
				}

				// save the font cache
				string cacheFile = ( config.GetChild( "font" ) as FontConfig ).CachePath;
				if ( cacheFile != null && cacheFile.Length > 0 )
				{
					try
					{
						Uri uri = new Uri( Application.StartupPath + "//" );
						uri = new Uri( uri, cacheFile );
						SaveCacheFile( uri.LocalPath );
					}
					catch
					{
					}
				}

				// complete
				loaded = true;
			}

			/// <summary>
			/// Adds up each font's weights over every non-empty subset of the query's words.
			/// Subsets keep word order, so query "Times Roman" finds {Times} 38, {Roman} 38 and
			/// {Times Roman} 76 for "Times New Roman", a total of 152.
			/// </summary>
			public Hashtable CountMatches( WordKey key )
			{
				Hashtable result = new Hashtable();
				int combinations = 1 << key.parts.Count;
				for ( int mask = 1; mask < combinations; mask++ )
				{
					Hashtable matches = index[new WordKey( key, mask )] as Hashtable;
					if ( matches != null )
					{
						foreach ( DictionaryEntry entry in matches )
						{
							object current = result[entry.Key];
							result[entry.Key] = ( current == null ? 0 : (int)current ) + (int)entry.Value;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Dictionary mutators throw. Contents change only through Add, AddSystemFolder, Clear,
			/// LoadFromConfig and Load.
			/// </summary>
			void IDictionary.Add( object key, object value )
			{
				throw new Exception( "Dictionary is read-only" );
			}
			public void Clear()
			{
				Clear( false );
			}
			/// <summary>
			/// Drops folders, listed fonts and the index. Words are registered only when going from
			/// not loaded to keepLoaded. Clear(true) leaves Load blocked, and Clear() lets it run
			/// again.
			/// </summary>
			public void Clear( bool keepLoaded )
			{
				folders.items.Clear();
				fonts.Clear();
				index.Clear();
				if ( !loaded )
				{
					if ( keepLoaded )
					{
						RegisterWords();
					}
				}
				loaded = keepLoaded;
			}
			bool IDictionary.Contains( object key )
			{
				return Contains( key as string );
			}
			/// <summary>
			/// Searches each folder's cache by path key.
			/// </summary>
			public bool Contains( string path )
			{
				foreach ( FontDirectory folder in folders.items )
				{
					if ( folder.cache.Contains( path ) )
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Yields path-to-font entries folder by folder.
			/// </summary>
			IDictionaryEnumerator IDictionary.GetEnumerator()
			{
				return new FontEnumerator( folders );
			}
			bool IDictionary.IsFixedSize
			{
				get
				{
					return false;
				}
			}
			bool IDictionary.IsReadOnly
			{
				get
				{
					return true;
				}
			}
			/// <summary>
			/// A live view over the folders, so later changes show through.
			/// </summary>
			ICollection IDictionary.Keys
			{
				get
				{
					return new KeyCollection( folders );
				}
			}
			void IDictionary.Remove( object key )
			{
				throw new Exception( "Dictionary is read-only" );
			}
			/// <summary>
			/// This is the indexed list, not the folder caches. Fonts with no family name that
			/// reached the caches through AddToIndex are absent from it.
			/// </summary>
			public ICollection Values
			{
				get
				{
					return fonts;
				}
			}
			/// <summary>
			/// Orders by FontInfo.CompareTo(object).
			/// </summary>
			public void Sort()
			{
				fonts.Sort();
			}
			object IDictionary.this[object key]
			{
				// The first folder whose cache has the key wins.
				get
				{
					// by file
					foreach ( FontDirectory folder in folders.items )
					{
						object found = null;
						if ( ( found = folder.cache[key] ) != null )
						{
							return found;
						}
					}
					return null;
				}
				set
				{
					throw new Exception( "Dictionary is read-only" );
				}
			}
			public FontInfo this[string path]
			{
				get
				{
					FontInfo found = null;
					// by file
					foreach ( FontDirectory folder in folders.items )
					{
						if ( ( found = folder.cache[path] as FontInfo ) != null )
						{
							return found;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// Copies each folder's DictionaryEntry items one after another, starting at
			/// arrayIndex.
			/// </summary>
			void ICollection.CopyTo( Array array, int arrayIndex )
			{
				foreach ( FontDirectory folder in folders.items )
				{
					folder.cache.CopyTo( array, arrayIndex );
					arrayIndex += folder.cache.Count;
				}
			}
			int ICollection.Count
			{
				get
				{
					int count = 0;
					foreach ( FontDirectory folder in folders.items )
					{
						count += folder.cache.Count;
					}
					return count;
				}
			}
			bool ICollection.IsSynchronized
			{
				get
				{
					return false;
				}
			}
			/// <summary>
			/// No sync object is offered, so callers cannot lock on it.
			/// </summary>
			object ICollection.SyncRoot
			{
				get
				{
					return null;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new FontEnumerator( folders );
			}

			private class KeyCollection
				: ICollection
			{
				private FontDirectory.FontDirectoryCollection folders;
				public KeyCollection( FontDirectory.FontDirectoryCollection source )
				{
					folders = source;
				}

				#region Implementation of ICollection

				public void CopyTo( Array array, int arrayIndex )
				{
					foreach ( FontDirectory folder in folders.items )
					{
						folder.cache.Keys.CopyTo( array, arrayIndex );
						arrayIndex += folder.cache.Count;
					}
				}
				public int Count
				{
					get
					{
						int count = 0;
						foreach ( FontDirectory folder in folders.items )
						{
							count += folder.cache.Count;
						}
						return count;
					}
				}
				public bool IsSynchronized
				{
					get
					{
						return false;
					}
				}
				public object SyncRoot
				{
					get
					{
						return null;
					}
				}

				#endregion

				#region Implementation of IEnumerable

				public IEnumerator GetEnumerator()
				{
					return new KeyEnumerator( folders );
				}

				private class KeyEnumerator
					: IEnumerator
				{
					public KeyEnumerator( FontDirectory.FontDirectoryCollection source )
					{
						folderEnumerator = source.items.GetEnumerator();
					}

					private IEnumerator folderEnumerator;
					private IDictionaryEnumerator entryEnumerator = null;

					#region Implementation of IEnumerator

					public object Current
					{
						get
						{
							return entryEnumerator.Key;
						}
					}
					/// <summary>
					/// Opens each folder's cache enumerator as needed and loops past empty caches.
					/// Returns false once the last folder is done. Current is only valid after
					/// MoveNext returns true.
					/// </summary>
					public bool MoveNext()
					{
						while ( true )
						{
							if ( entryEnumerator == null )
							{
								if ( !folderEnumerator.MoveNext() )
								{
									return false;
								}
								entryEnumerator = ( folderEnumerator.Current as FontDirectory ).cache.GetEnumerator();
							}
							if ( entryEnumerator.MoveNext() )
							{
								break;
							}
							entryEnumerator = null;
						}
						return true;
					}
					/// <summary>
					/// Drops the current folder's enumerator and restarts from the first folder.
					/// </summary>
					public void Reset()
					{
						entryEnumerator = null;
						folderEnumerator.Reset();
					}

					#endregion
				}

				#endregion
			}

			private class FontEnumerator
				: IDictionaryEnumerator
			{
				public FontEnumerator( FontDirectory.FontDirectoryCollection source )
				{
					folderEnumerator = source.items.GetEnumerator();
				}

				private IEnumerator folderEnumerator;
				private IDictionaryEnumerator entryEnumerator = null;

				public object Current
				{
					get
					{
						// Hashtable enumerators return a DictionaryEntry here, the same as Entry.
						return entryEnumerator.Current;
					}
				}
				public bool MoveNext()
				{
					while ( true )
					{
						if ( entryEnumerator == null )
						{
							if ( !folderEnumerator.MoveNext() )
							{
								return false;
							}
							entryEnumerator = ( folderEnumerator.Current as FontDirectory ).cache.GetEnumerator();
						}
						if ( entryEnumerator.MoveNext() )
						{
							break;
						}
						entryEnumerator = null;
					}
					return true;
				}
				public void Reset()
				{
					entryEnumerator = null;
					folderEnumerator.Reset();
				}

				public DictionaryEntry Entry
				{
					get
					{
						return entryEnumerator.Entry;
					}
				}

				public object Key
				{
					get
					{
						return entryEnumerator.Key;
					}
				}
				public object Value
				{
					get
					{
						return entryEnumerator.Value;
					}
				}
			}
		}

		#endregion
	}

	#endregion
}
