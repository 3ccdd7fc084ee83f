/*
 * Parses CSS text from a file, string or stream into a table that maps each selector text to its
 * CssStyle, keeping only rules for the chosen media type (default "print") and pulling in @import
 * targets from disk or over HTTP. The constructors strip comments, optionally rewrite relative
 * url() references against a base URL, and then call Init, which fills the table, the
 * simpleSelectors list and a per-selector sequence number. ComputeStyle is then called for each
 * element positioned in an XmlReader. It tests every selector against that element, using the
 * selectorIndex (fed through Load and Extend) for selectors that span ancestors, and merges the
 * matching styles in specificity order with the inline style attribute last. Merge folds a second
 * collection into this one, giving its new selectors later sequence numbers.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections;

namespace Dalronia.Css
{

	/// <summary>
	/// Holds a collection of <see cref="CssStyle"/> instances for a single
	/// source of information.
	/// </summary>
	internal class CssClassCollection : Hashtable
	{
		/// <summary>
		/// When true, selectors are lowercased as they are parsed, and ComputeStyle lowercases the
		/// element's tag, class and id before comparing them.
		/// </summary>
		private bool lowerCase = false;
		/// <summary>
		/// Next sequence number to hand out; every new selector key takes the current value and
		/// increments it, so later rules carry higher numbers.
		/// </summary>
		private int sequence;
		/// <summary>
		/// Maps each selector key to its int sequence number; ComputeStyle and MatchSelector cast
		/// the entry to int, so every key they match must have one.
		/// </summary>
		private Hashtable selectorSequence = new Hashtable();
		/// <summary>
		/// Every selector ComputeStyle tests, in load order; complex selectors are added here too
		/// and are told apart later by a space, '+' or '&gt;' in the text.
		/// </summary>
		private ArrayList simpleSelectors = new ArrayList();
		/// <summary>
		/// Tracks the element path fed in by Load and Extend; MatchSelector queries it for
		/// ancestor, sibling and first-child checks.
		/// </summary>
		private SelectorIndex selectorIndex = new SelectorIndex();
		/// <summary>
		/// Selectors containing a space, '&gt;' or '+' are recorded here as well, but ComputeStyle
		/// itself walks simpleSelectors.
		/// </summary>
		private ArrayList complexSelectors = new ArrayList();
		private string mediaType = "print";

		/// <summary>
		/// Copy constructor from a CssClassCollection instance.  Copies the entries only.
		/// </summary>
		/// <param name="source"></param>
		public CssClassCollection(CssClassCollection source) : base((System.Collections.IDictionary)source){}

		public CssClassCollection() : base(){}

		/// <summary>
		/// Empty constructor with the ability to specify if all of the selectors should be
		/// made lowercase.  This is necessary for implementing XHTML properly.
		/// </summary>
		/// <param name="lowerCaseSelectors">Flag to specify that selectors should all be lowercase.</param>
		public CssClassCollection(bool lowerCaseSelectors) : base() 
		{
			lowerCase = lowerCaseSelectors;
		}

		/// <summary>
		/// Construct a CssClassCollection instance by loading the information with a css text file
		/// </summary>
		/// <remarks>
		/// Uses UTF-8 encoding for the text stream.
		/// </remarks>
		/// <param name="fileName">Filename to load</param>
		public CssClassCollection(string fileName) : base() 
		{
			// The reader is closed only after Init returns, so an exception while parsing leaves
			// the file open.
			StreamReader reader = new StreamReader(fileName);
			string css = reader.ReadToEnd();
			this.Init(this.RemoveComments(css));
			reader.Close();
		}

		/// <summary>
		/// Construct a style sheet instance by loading the information from a
		/// string in css format.
		/// </summary>
		/// <param name="css">String to load css information from</param>
		/// <param name="lowerCaseSelectors">Flag to load all selector information in lowercase</param>
		public CssClassCollection(string css, bool lowerCaseSelectors) : base()
		{
			lowerCase = lowerCaseSelectors;
			this.Init(this.RemoveComments(css));
		}

		/// <summary>
		/// Construct a style sheet instance by loading the information from a
		/// string in css format.
		/// </summary>
		/// <param name="css">String to load css information from</param>
		/// <param name="lowerCaseSelectors">Flag to load all selector information in lowercase</param>
		/// <param name="baseUrl">uri's relative path root for images loaded</param>
		public CssClassCollection(string css, bool lowerCaseSelectors, string baseUrl) : base()
		{
			lowerCase = lowerCaseSelectors;
			// URLs are made absolute before comment stripping and parsing, so the rewritten
			// url("...") text is what ends up inside each CssStyle.
			if (baseUrl != null  && baseUrl.Length != 0) css = this.RewriteUrls(css, baseUrl);
			// This overload processes @import rules before the ordinary parse and passes baseUrl
			// on to imported sheets.
			this.Init(this.RemoveComments(css), baseUrl);
		}

		/// <summary>
		/// Construct a style sheet instance by loading the information from a
		/// text stream in css format.
		/// </summary>
		/// <param name="stream">Text stream to load css information from</param>
		/// <param name="lowerCaseSelectors">Flag to load all selector information in lowercase</param>
		/// <param name="media">media type to load styles for (usually "print" or "screen").</param>
		public CssClassCollection(Stream stream, bool lowerCaseSelectors, string media) : base()
		{
			lowerCase = lowerCaseSelectors;
			mediaType = media;
			// Closing the StreamReader also closes the caller's stream.
			StreamReader reader = new StreamReader(stream);
			string css = reader.ReadToEnd();
			this.Init(this.RemoveComments(css));
			reader.Close();
		}

		/// <summary>
		/// Construct a style sheet instance by loading the information from a
		/// text stream in css format with the following parameters;
		/// </summary>
		/// <param name="stream">Text stream to load css information from</param>
		/// <param name="lowerCaseSelectors">Flag to load all selector information in lowercase</param>
		/// <param name="baseUrl">Relative path to transform to full paths in url's</param>
		/// <param name="media">media type to load styles for (usually "print" or "screen").</param>
		public CssClassCollection(Stream stream, bool lowerCaseSelectors, string baseUrl, string media) : base()
		{
			lowerCase = lowerCaseSelectors;
			mediaType = media;
			// Stream overload used for imported sheets: @import targets are read through here with
			// lowercase selectors and the parent's base URL and media type.
			StreamReader reader = new StreamReader(stream);
			string css = reader.ReadToEnd();
			if (baseUrl != null  && baseUrl.Length != 0) css = this.RewriteUrls(css, baseUrl);

			this.Init(this.RemoveComments(css), baseUrl);
			reader.Close();
		}

		/// <summary>
		/// Construct a style sheet instance by loading the information from a
		/// text stream in css format.
		/// </summary>
		/// <param name="stream">Text stream to load css information from</param>
		public CssClassCollection(Stream stream) : base()
		{
			StreamReader reader = new StreamReader(stream);
			string css = reader.ReadToEnd();
			this.Init(this.RemoveComments(css));
			reader.Close();
		}

		/// <summary>
		/// Get accessor for the media type.
		/// </summary>		
		public string MediaType 
		{
			get 
			{
				return this.mediaType;
			}
		}
		

		#region Init routines


		/// <summary>
		/// Resets the selector index.
		/// </summary>
		public void ResetSelectors() 
		{
			// Resets selectorIndex only; the parsed rules in the table are kept.
			selectorIndex.Reset();
		}

		/// <summary>
		/// Loads the current element into the selector index.
		/// </summary>
		/// <param name="reader"></param>
		public void Load(XmlReader reader) 
		{
			// The XmlReader must sit on the element to record; MatchSelector later reads this path
			// to resolve selectors that reach ancestors.
			selectorIndex.Load(reader);
		}

		/// <summary>
		/// Loads the current element into the selector index.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="lowerCaseSelectors"></param>
		public void Load(XmlReader reader, bool lowerCaseSelectors) 
		{
			selectorIndex.Load(reader, lowerCaseSelectors);
		}

		/// <summary>
		/// Extends the selector index with the current element.
		/// </summary>
		/// <param name="reader"></param>
		public void Extend(XmlReader reader) 
		{
			// A null reader is ignored here, while Load passes its reader straight on.
			if (reader != null)
				selectorIndex.Extend(reader);
		}

		/// <summary>
		/// Extends the selector index with the current element.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="lowerCaseSelectors"></param>
		public void Extend(XmlReader reader, bool lowerCaseSelectors) 
		{
			if (reader != null)
				selectorIndex.Extend(reader, lowerCaseSelectors);
		}


		/// <summary>
		/// Parse css block comments out of a css string.
		/// </summary>
		/// <remarks>
		/// All CSS block comments are defined by the /* {comment text} */ pair.
		/// </remarks>
		/// <param name="text">string to remove comments from</param>
		/// <returns>The same string with it's comment blocks removed</returns>
		private string RemoveComments(string text) 
		{
			string stripped;

            while(text.IndexOf("/*") > -1 && text.IndexOf("*/") > -1)
			{
				// The following line makes sure that we aren't cutting mismatched items.
                if(text.IndexOf("/*") > text.IndexOf("*/"))
					break;
                stripped = text.Remove(text.IndexOf("/*"), text.IndexOf("*/") - text.IndexOf("/*") + 2);
                text = stripped;
			}
			return text;
		}

		/// <summary>
		/// Split the comma (,) delimited selector names into a single array.
		/// </summary>
		/// <remarks>
		/// Id and class parts (starting with # or .) are appended to each
		/// of the tag names of the same selector.
		/// </remarks>
		/// <param name="selectorList">The string to parse</param>
		/// <returns></returns>
		private ArrayList SplitSelectors(string selectorList) 
		{
			ArrayList result = new ArrayList();
			// Example: "div p .a, #b" gives "div.a", "p.a" and "#b"; a part without '#' or '.'
			// items gives its tag names unchanged.
			string[] selectors = selectorList.Split(',');
			foreach(string selector in selectors)
			{
				bool hasQualifier = false;
				ArrayList qualifiers = new ArrayList();
				ArrayList tags = new ArrayList();
				// Only single spaces split items, so a combinator such as '>' stays inside an item
				// and is kept as a tag.
				string[] items = selector.Trim().Split(' ');
				foreach(string item in items)
				{
					if (item != null  && item.Length != 0)
					{
						if (item[0] == '#' || item[0] == '.')
						{
							qualifiers.Add(item);
							hasQualifier = true;
						}
						else
						{
							tags.Add(item);
						}
					}
				}
				// The next loop puts the string back together with 
				// the id information appended to each tag.
				if (hasQualifier)
				{
					foreach(string qualifier in qualifiers)
					{
						if (tags.Count > 0)
						{
							foreach(string tag in tags)
							{
								result.Add(tag + qualifier);
							}
						}
						else result.Add(qualifier);
					}
				}
				else
				{
					result.AddRange(tags);
				}
			}
			return result;
		}

		/// <summary>
		/// Merge two CssClassCollection instances together.
		/// </summary>
		/// <remarks>
		/// Meant to merge two distinct files together.  Suggested usage is to merge
		/// individual css files together to build the total style sheet for
		/// the document.
		/// </remarks>
		/// <param name="other">this instance will be merged into the current one</param>
		/// <returns>merged instance</returns>
		public CssClassCollection Merge(CssClassCollection other)
		{
			return Merge(this, other);
		}

		/// <summary>
		/// Merge two CssClassCollection instances together.
		/// </summary>
		/// <remarks>
		/// Meant to merge two distinct files together.  Suggested usage is to merge
		/// individual css files together to build the total style sheet for
		/// the document.
		/// </remarks>
		/// <param name="target">this instance will receive the styles of source</param>
		/// <param name="source">this instance will be merged into target</param>
		/// <returns>merged instance</returns>
		public static CssClassCollection Merge(CssClassCollection target, CssClassCollection source)
		{
			// The target is changed in place and returned; no new collection is built.
			CssClassCollection result = target;

			foreach (string key in source.Keys)
			{
				// If the result contains the key already then merge the styles.
				if (result.ContainsKey(key))
				{
					// A selector present in both keeps its original sequence number, so its place
					// in the cascade order does not move.
					result[key] = CssStyle.Merge(result[key], source[key]);
				}
				else // Otherwise add it as a new selector.
				{
					// New keys get the target's next sequence number, so they sort after all of
					// the target's existing rules when specificity is equal.
					result[key] = source[key];

					// Every new key goes into simpleSelectors, which ComputeStyle walks for both
					// simple and complex selectors.
					result.simpleSelectors.Add(key);
					result.selectorSequence.Add(key, result.sequence);
					result.sequence ++;
				}
			}
			return result;
		}


		private void Init(string css, string baseUrl)
		{
			// Without a base URL, import handling is left to the one-argument Init.
			if (baseUrl == null)
			{
				Init(css);
				return;
			}
			// Imports are merged into this collection before the sheet's own rules are parsed, so
			// the sheet's rules get later sequence numbers than anything it imports.
			if (css.IndexOf("@import") != -1)
			{
				while (css.IndexOf("@import") != -1)
				{
					int importStart = css.IndexOf("@import");

					// The entire import string may span several lines.  Find the semicolon
					// to directly enclose the call.
					int importEnd = css.IndexOf(";", importStart);

					// If it doesn't exist, might be an error in the file.  Just stop parsing.
					if (importEnd == -1) return;

					// Skips the seven characters of "@import"; for "@import url(a.css) print;"
					// this gives " url(a.css) print", and trimming gives "url(a.css) print".
					string import = css.Substring(importStart + 7, importEnd - importStart - 7);
					import = import.Replace("\"", "");
					import = import.Trim();

					// A space means a media list follows the target: parts[0] is the target, and
					// the import is kept only if some part contains the media type or "all".
					if(import.IndexOf(" ") != -1)
					{

						string[] parts = import.Split(' ');
						import = parts[0];
						
						bool forMedia = false;
						foreach(string part in parts)
						{
							if(part.IndexOf(mediaType) != -1 || part.IndexOf("all") != -1)
								forMedia = true;
						}
						if(!forMedia)
						{
							// An import for another media type is cut out without loading; the
							// length stops short of the semicolon.
							css = css.Remove(importStart, importEnd - importStart);
							continue;
						}								
					}

					// Strips "url(" and the last character, so "url(a.css)" becomes "a.css".
					if (import.StartsWith("url("))
					{
						import = import.Remove(0, 4);
						import = import.Remove(import.Length - 1, 1);
						import = import.Replace("\"", "");
					}

					// Remote sheets are fetched with WebRequest and parsed through the stream
					// constructor with the same base URL and media type; any exception during the
					// fetch or parse is swallowed and the import is skipped.
					if ( import != null  && import.StartsWith("http:"))
					{
						try 
						{
							Uri uri = new Uri(import, true);

							WebRequest request = WebRequest.Create(uri);

							WebResponse response = request.GetResponse();

							Stream stream = response.GetResponseStream();

							CssClassCollection imported = new CssClassCollection(stream, true, baseUrl, MediaType);
							this.Merge(imported);
						}
						catch 
						{}
					}
					else
					{
						// Any other target is treated as a local path and read only if the file
						// exists; open or parse errors are swallowed.
						if (import != null  && System.IO.File.Exists(import))
						{
							try
							{
								System.IO.FileStream fileStream = new FileStream(import, System.IO.FileMode.Open, System.IO.FileAccess.Read);

								CssClassCollection importedFile = new CssClassCollection(fileStream, true, baseUrl, MediaType);
								this.Merge(importedFile);
							}
							catch 
							{}
						}
					}

					// Removes the whole statement including its semicolon, so the next IndexOf
					// finds the following import.
					css = css.Remove(importStart, importEnd - importStart +1);
				}
			}
			this.Init(css);	

		}

		/// <summary>
		/// Parses the css text into the collection.
		/// </summary>
		/// <param name="css"></param>
		private void Init(string css)
		{
			// Null or empty text leaves the collection unchanged.
			if (css == null || css.Length == 0)
				return;
			// Each @media block is cut out of the text whether or not it matches; a matching body
			// is parsed first by a recursive Init, so its rules take sequence numbers before the
			// rules that follow outside the block.
			while (css.IndexOf("@media") != -1)
			{
				int mediaStart = css.IndexOf("@media");
				int depth = 0;
				int mediaEnd = css.IndexOf("{", mediaStart) + 1;

				// The media list is the text between "@media" and its opening brace, trimmed, e.g.
				// "print" or "screen, print".
				string mediaList = css.Substring(mediaStart, mediaEnd - mediaStart - 1).Replace("@media", "").Trim();
			
				int bodyStart = mediaEnd;
				// Brace scan: a '{' found before the next '}' raises depth, otherwise a '}' lowers
				// it. Starting at depth 0 just after the block's own '{', the scan ends when depth
				// hits -1, leaving mediaEnd one past the block's closing brace. For "@media print
				// { a{x} }" the inner pair moves depth to 1 and back to 0, and the last '}' ends
				// the scan.
				while (depth >= 0)
				{
					if (css.IndexOf("{", mediaEnd) != -1 && css.IndexOf("}", mediaEnd) > css.IndexOf("{", mediaEnd))
					{
						mediaEnd = css.IndexOf("{", mediaEnd) + 1;
						depth++;
					}
					else
					{
						mediaEnd = css.IndexOf("}", mediaEnd) + 1;
						depth--;
					}	
				}
				if(mediaList.IndexOf(",") != -1)
				{
					string[] mediaNames = mediaList.Split(',');
					foreach(string mediaName in mediaNames)
					{
						// For a comma-separated list, each name that equals "all" or the media
						// type triggers a parse of the body.
						if(mediaName.Trim().Equals("all") || mediaName.Trim().Equals(mediaType))
						{	
							Init(css.Substring(bodyStart + 1, mediaEnd - bodyStart - 1));
						}
					}
				}
				else if(mediaList.Equals("all") || mediaList.Equals(mediaType))
				{
					Init(css.Substring(bodyStart, mediaEnd - bodyStart - 1));
				}
				css = css.Remove(mediaStart, mediaEnd - mediaStart);
			}

			
			// Line breaks and tabs are removed before splitting, so one rule may span several
			// lines; spaces stay because they separate selector parts.
			css = css.Replace("\n", "");
			css = css.Replace("\r", "");
			css = css.Replace("\t", "");

			// Splitting on '}' turns each rule into "selectors{declarations"; the text before the
			// first rule is in blocks[0], where any @import statements sit.
			string[] blocks = css.Split('}');
			if (blocks[0].IndexOf("@import") != -1)
			{
				while(blocks[0].IndexOf("@import") != -1)
				{
					int importStart = blocks[0].IndexOf("@import");

					// The entire import string may span several lines.  Find the semicolon
					// to directly enclose the call.
					int importEnd = blocks[0].IndexOf(";", importStart);

					// If it doesn't exist, might be an error in the file.  Just stop parsing.
					if (importEnd == -1) return;

					// Same import parsing as in the two-argument Init, but imported sheets here
					// get no base URL and local files are read as text into the string
					// constructor.
					string import = blocks[0].Substring(importStart + 7, importEnd - importStart - 7);
					import = import.Replace("\"", "");
					import = import.Trim();

					if(import.IndexOf(" ") != -1)
					{
						string[] parts = import.Split(' ');
						// The media list is what is left after the target text is removed; the
						// import is dropped unless that rest mentions the media type or "all".
						string importMedia = import.Replace(parts[0], "");
						if(importMedia.IndexOf(mediaType) != -1 || importMedia.IndexOf("all") != -1)
						{
							import = parts[0];
						}
						else
							import = null;
					}

					if (import != null  && import.StartsWith("url("))
					{
						import = import.Remove(0, 4);
						import = import.Remove(import.Length - 1, 1);
					}

					if (import != null  && import.StartsWith("http://"))
					{
						try 
						{
							Uri uri = new Uri(import, true);

							WebRequest request = WebRequest.Create(uri);

							WebResponse response = request.GetResponse();

							Stream stream = response.GetResponseStream();

							CssClassCollection imported = new CssClassCollection(stream, true, MediaType);
							this.Merge(imported);
						}
						catch 
						{
						}
					}
					else
					{
						if (import != null && System.IO.File.Exists(import))
						{
							// The local file branch has no try block, so an error while opening or
							// reading propagates to the caller.
							System.IO.FileStream fileStream = new FileStream(import, System.IO.FileMode.Open, System.IO.FileAccess.Read);

							System.IO.StreamReader reader = new StreamReader(fileStream);
							string importedText = reader.ReadToEnd();

							CssClassCollection importedFile = new CssClassCollection(importedText, true);
							this.Merge(importedFile);
						}
					}

					// Edits blocks[0] only, which lets the loop find the next @import in the first
					// block.
					blocks[0] = blocks[0].Remove(importStart, importEnd - importStart +1);
				}

				// The @import statements are also cut from the full text, and the text is split
				// again, so they are not read as the start of the first selector.
				while (css.IndexOf("@import") != -1)
					css = css.Remove(css.IndexOf("@import"), css.IndexOf(";", css.IndexOf("@import")) - css.IndexOf("@import") + 1);

				blocks = css.Split('}');
			}

			foreach(string block in blocks)
			{	
				// Blocks without a '{' carry no rule and are skipped.
				if (block.Trim().Length != 0 && block.Trim().IndexOf("{") != -1)
				{
					// Only blocks with exactly one '{' (two parts) are loaded; the selector list
					// before the brace is split on commas, and each selector shares the
					// declarations after it.
					string[] ruleParts = block.Split('{');
					string[] selectors = ruleParts[0].Split(',');

					foreach(string selectorText in selectors)
					{
						string selector = selectorText.Trim();

						// Force the tag to lower case if we are in html mode.
						if (lowerCase)
							selector = selector.ToLower();

						// Skip pseudo classes
						if (selector.IndexOf(":") != -1
						&& (selector.IndexOf(":hover") != -1
						|| selector.IndexOf(":active") != -1
						|| selector.IndexOf(":focus") != -1
						|| selector.IndexOf(":visited") != -1
						|| selector.IndexOf(":first-line") != -1
						|| selector.IndexOf(":first-letter") != -1)	)
						continue;

						if (ruleParts.Length == 2)
						{
							// Example individual selector #tag1 tag2.class3
							if (selector.IndexOfAny(new char[]{' ', '>', '+'}) != -1)
							{
								// Here we have a complex selector...  In this case we will only parse
								// the class information never at load time

								// The complex selector list keeps track of selectors with complex definitions

								// Check to see if the key exists already
								if (!this.ContainsKey(selector))
								{
									this.complexSelectors.Add(selector);
									simpleSelectors.Add(selector);
								}
								// If we already added it, don't care...
							}
							else
							{
								// Here we have a tag # or tag.class definition and only that...
								// We can now safely parse it quickly and it will always go into effect.
								// We add to the simple selector list the keys of the classes that maintain the 
								// sequence information only.

								// Make sure we don't add it twice to the list.
								if (!this.ContainsKey(selector))
									simpleSelectors.Add(selector);
							}

							// Now we still need to add to the CssStyle instance itself.
							int bracketOpen = selector.IndexOf('[');
							int bracketClose = selector.IndexOf(']');
							// The rule is stored only if the selector has no brackets, or has '['
							// and ']' with the close after the open.
							if ( ((bracketOpen == -1) && (bracketClose == -1))
							||		((bracketOpen != -1) && (bracketClose != -1)	&& (bracketClose>= bracketOpen))	)
							{
								// And the [] must match up.

								if (!this.ContainsKey(selector))
								{
									// A first occurrence takes the next sequence number; a repeat
									// keeps its earlier number and merges the new declarations
									// into the stored style.
									selectorSequence.Add(selector, sequence);
									sequence ++;
									this[selector] = new CssStyle(ruleParts[1].Trim());
								}
								else //If that key already exists then merge the two.
								{
									CssStyle style = new CssStyle(ruleParts[1].Trim());
									CssStyle existing = this[selector];
									this[selector] = existing.Merge(style);
								}
							}
						}
					}
				}
			}
		}
		#endregion	

		#region Selector Parsing Functions
		/// <summary>
		/// Matches a complex selector against the current element and its ancestors.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private SelectorSpecificity MatchSelector(XmlReader reader, string name)
		{

			// Reads the selector right to left. The rightmost compound part must match the current
			// element; each earlier part is checked through selectorIndex.FindMatch against the
			// path recorded by Load and Extend. The id, class and tag counts build the
			// specificity, and every failure returns SelectorSpecificity(true).
			char[] chars = name.Trim().ToCharArray();
			SelectorPart part = new SelectorPart();
			SelectorPart previous;
			string token = "";
			bool firstChild = false;
			int idCount = 0;
			int classCount = 0;
			int tagCount = 0;
			int pos = chars.Length - 1;
			// The strategy is to start at the last character and work forward followed by a space.
			for (; pos != -1 && ( chars[pos] !=' ' &&  chars[pos] !='>' && chars[pos] !='+' ); pos --)
			{

				if (chars[pos] != '.' &&  chars[pos] != '#'  &&  chars[pos] != '['  &&  chars[pos] != ':'  )
				{
					token = chars[pos].ToString() + token;
				}
				else
				{
					token = chars[pos].ToString() + token;
					if (chars[pos] == '.')
					{
						classCount ++;
						part.ClassName = token;
					}
					else if (chars[pos] == '#')
					{
						part.Id = token;
						idCount ++;
					}
					else if( chars[pos] == '[')
					{
						classCount ++;
						// Attribute tokens arrive as "[name" or "[name=value" with the ']'
						// removed. A plain "=" splits into name and "=value"; for "~=" and "|=",
						// the name ends two characters before '=' and the value is given with its
						// operator.
						token = token.Replace("]", "");
						if(token.IndexOf("=") == -1)
						{
							part.AddAttribute(token, null);
						}
						else if(token.IndexOf("~=") == -1 && token.IndexOf("|=") == -1)
						{
							string[] attributeParts = token.Split('=');
							part.AddAttribute(attributeParts[0], "=" + attributeParts[1]);
						}
						else
						{
							part.AddAttribute(token.Substring(0, token.IndexOf("=")-2), token.Substring(token.IndexOf("=") - 1, token.Length - token.IndexOf("=") - 1));
						}
					}
					else if (chars[pos]==':')
					{
						if (token.Equals(":first-child"))
						{
							classCount++;
							firstChild = true;
						}
						else if (token.Equals(":link") && reader.GetAttribute("href") != null)
						{
							classCount++;
						}
						else
						{
							return new SelectorSpecificity(true);
						}
					}
					token = "";
				}
			}	
			// Characters left after the last marker form the tag, counted once.
			if (token.Length != 0)
			{
				tagCount ++;
				part.Tag = token;
				token = "";
			}

			int level = selectorIndex.Level;
			// The rightmost part is compared with the element the reader is on.
			if (!part.Equals(reader))
				return new SelectorSpecificity(true);
			// With ":first-child", selectorIndex must confirm the match at the current level; a
			// level of -1 skips this check.
			if (firstChild == true && level != -1 && !selectorIndex.IsFirstChild(part, level))
				return new SelectorSpecificity(true);
			else
			{

				// Skip multiple selectors.
				char separator = ' ';
				// Skips the combinator run and keeps its first non-space character: for " > " the
				// first ' ' leaves it ' ', the '>' replaces it, and the last space is ignored. A
				// plain space therefore means descendant.
				for (;  pos != -1 &&  ( chars[pos]==' ' || chars[pos]=='>' || chars[pos]=='+' ); pos --)
				{
					if (separator == ' ')
						separator = chars[pos];
				}
	

				bool matching = true;
				// Each pass parses the next compound part to the left with the same rules, then
				// asks FindMatch for a level that fits the part, the combinator and the part to
				// its right. A result of -2 ends matching with failure.
				while (pos != -1 && matching != false)
				{
					firstChild = false;
					previous = part;
					part = new SelectorPart();

					// The strategy is to start at the last character and work forward followed by a space.
					while (chars[pos] != ' ' &&   chars[pos] !='>'  && chars[pos] != '+')
					{
						if (chars[pos] != '.' &&  chars[pos] != '#'  &&  chars[pos] != '[' &&  chars[pos] != ':')
						{
							token = chars[pos].ToString() + token;
						}
						else
						{
							token = chars[pos].ToString() + token;
							if (chars[pos] == '.')
							{
								classCount ++;
								part.ClassName = token;
							}
							else if (chars[pos] == '#')
							{
								idCount ++;
								part.Id = token;
							}
							else if( chars[pos] == '[' )
							{
								classCount ++;
								token = token.Replace("]", "");
								if(token.IndexOf("=") == -1)
								{
									part.AddAttribute(token, null);
								}
								else if (token.IndexOf("~=") == -1 && token.IndexOf("|=") == -1)
								{
									string[] attributeParts = token.Split('=');
									part.AddAttribute(attributeParts[0], "=" + attributeParts[1]);
								}
								else
								{
									part.AddAttribute(token.Substring(0,token.IndexOf("=")-2), token.Substring(token.IndexOf("=") - 1, token.Length - token.IndexOf("=") - 1));
								}

							}
							else if (chars[pos]==':')
							{
								if (token.Equals(":first-child"))
								{
									classCount++;
									firstChild = true;
								}
								else if (token.Equals(":link") && reader.GetAttribute("href") != null)
								{
									classCount++;
								}
								else
								{
									return new SelectorSpecificity(true);
								}

							}

							token = "";
						}
					
						pos --;
						// The scan stops at the start of the selector, so the leftmost part is
						// read without a leading separator.
						if (pos == -1)
							break;
					}

					if (token.Length != 0)
					{
						part.Tag = token;
						tagCount ++;
						token = "";
					}

					
					level = selectorIndex.FindMatch(part, separator, level, previous);

					if (firstChild == true && level != -1 && !selectorIndex.IsFirstChild(part, level))
						return new SelectorSpecificity (true);

					if (level == -2)
					{
						matching = false;
						break;
					}

					// Skip the the white space like before.  Save the seperator.
					separator = ' ';
					for (;  pos != -1 &&   ( chars[pos]==' ' || chars[pos] == '>' || chars[pos] == '+' ); pos --)
					{
						if (separator == ' ')
							separator = chars[pos];
					}
				}
				// A match needs every part to be consumed. Example: "div > p.note" on a p with
				// class "note" whose recorded parent is a div gives ids 0, classes 1, tags 2 and
				// the selector's sequence number.
				if (matching && pos == -1)			
				{
					return new SelectorSpecificity(idCount, classCount, tagCount, (int)selectorSequence[name]);
				}
				else
					return new SelectorSpecificity (true);
			}
		}

		#endregion
		
		#region Class Selection and Sorting

		/// <summary>
		/// Main driver function for CssStyle selection and sorting.
		/// </summary>
		/// <remarks>
		/// This function matches the complex selectors and the straight forward selectors
		/// against the element, then combines their results with the CssStyle.Merge method.
		/// </remarks>
		/// <param name="reader">the XmlReader instance that is at the beginning of the xml elemennt that we are interested in.</param>
		public CssStyle ComputeStyle(XmlReader reader)
		{
			// Maps each matching selector's specificity to the selector key; the overload below
			// sorts these keys and merges the styles.
			Hashtable matches = new Hashtable();

			string tagName = reader.LocalName;
			string classAttribute = reader.GetAttribute("class");
			string idAttribute = reader.GetAttribute("id");
			// Selectors were lowercased at load in this mode, so the element's values are
			// lowercased to compare alike.
			if (lowerCase) 
			{
				if (tagName != null)
					tagName = tagName.ToLower();
				if (classAttribute != null)
					classAttribute = classAttribute.ToLower();
				if (idAttribute != null)
					idAttribute = idAttribute.ToLower();
			}

			foreach (string selector in simpleSelectors)
			{
				// Selectors with a space, '+' or '>' go to MatchSelector; the rest are matched
				// here by taking the tag, classes, id, attributes and ":link" off the front of
				// rest, one at a time, until nothing is left.
				if(selector.Trim().IndexOfAny(new char[]{' ','+','>'}) != -1)
				{
					SelectorSpecificity specificity = MatchSelector (reader, selector);
					if (!specificity.NoMatch)
					{
						matches.Add(specificity, selector);				
					}
				}
				else
				{
					int ids = 0;
					int classes = 0;
					int tags = 0;
					string rest = selector;
					if(tagName != null && tagName.Length != 0)
					{
						// A leading tag counts toward specificity and "*" is dropped without
						// counting. A bare tag or "*" matches at once.
						if(rest.StartsWith(tagName))
						{
							tags++;
							rest = rest.Remove(0, tagName.Length);
						}
						else if(rest.StartsWith("*"))
							rest = rest.Remove(0, 1);
						if(rest.Length == 0)
						{
							matches.Add(new SelectorSpecificity(ids, classes, tags, (int)selectorSequence[selector]), selector);
							continue;
						}
						else if(rest.IndexOfAny(new char[]{'.','#','[',':'}) != 0)
							continue;
					}
					if(rest.IndexOf(".") != -1 && classAttribute != null && classAttribute.Length != 0)
					{
						// Several classes: each ".name" is removed only when followed by the end
						// or by '.', '#', '[' or ':', so ".ab" is not taken for class "a".
						// Example: class "a b" and selector "p.a": rest ".a" loses ".a" at 0 with
						// end 2, rest becomes "", and one class is counted.
						if(classAttribute.IndexOf(' ') != -1)
						{
							string [] classNames = classAttribute.Split(' ');
							foreach(string className in classNames)
							{
								int classPos = rest.IndexOf("." + className);
								if(classPos != -1)
								{
									int classEnd = classPos + 1 + className.Length;
									if(classEnd == rest.Length)
										rest = rest.Replace("." + className, "");
									else if(rest.Length > classEnd && ".#[:".IndexOf(rest[classEnd]) != -1)
										rest = rest.Replace("." + className, "");
								}
							}
							// Any class in the selector that the element lacks leaves a '.' and
							// rejects it. However many classes matched, this path adds one to the
							// class count.
							if(rest.IndexOf('.') != -1)
							{
								continue;
							}
							else
								classes++;
						}
						else
						{
							// One class: the selector's first ".class" with that text is removed;
							// any class left afterwards rejects the selector.
							if(rest.IndexOf("." + classAttribute) != -1)
							{
								classes++;
								rest = rest.Remove(rest.IndexOf("."+classAttribute), classAttribute.Length+1);
							}
						}
						if(rest.IndexOf(".") != -1)
						{
							continue;
						}
						else if(rest.Length == 0)
						{
							matches.Add(new SelectorSpecificity(ids, classes, tags, (int)selectorSequence[selector]), selector);
							continue;
						}
					}
					// The id is removed when "#id" is present; any other id in the selector
					// rejects it.
					if(rest.IndexOf("#") != -1 && idAttribute != null && idAttribute.Length != 0)
					{
						if(rest.IndexOf("#" + idAttribute) != -1)
						{
							ids++;
							rest = rest.Remove(rest.IndexOf("#"+idAttribute), idAttribute.Length+1);
						}
						if(rest.IndexOf("#") != -1)
						{
							continue;
						}
						else if(rest.Length == 0)
						{
							matches.Add(new SelectorSpecificity(ids, classes, tags, (int)selectorSequence[selector]), selector);
							continue;
						}
					}
					if(rest.IndexOf("[") != -1)
					{
						string condition = "";
						string attributeName = "";
						string expected = "";
						string attributeValue = "";
						bool failed = false;
						// Each bracketed condition is tested against the reader's attribute. A
						// missing or empty attribute stops the loop and leaves the condition in
						// rest, so the selector fails. Quotes are stripped before comparing.
						while(rest.IndexOf("[") != -1 && !failed)
						{
							condition = rest.Substring(rest.IndexOf("["), rest.IndexOf("]")-rest.IndexOf("[")+1);
							attributeName = condition.Substring(1, condition.IndexOfAny(new char[]{'=', '~', '|',']'})-1);
							attributeValue = reader.GetAttribute(attributeName);
							if(attributeValue == null || attributeValue.Length == 0)
								break;
							condition = condition.Replace("[", "");
							condition = condition.Replace("]", "");
							condition = condition.Replace("\"", "");
							if(condition.IndexOf("=") == -1)
							{
								if(attributeValue != null && attributeValue.Length != 0)
								{
									classes++;
									rest = rest.Remove(rest.IndexOf("["), rest.IndexOf("]")-rest.IndexOf("[")+1);
								}
								else
									failed = true;
							}
							else if(condition.IndexOf("|=") != -1)
							{
								// "|=" is tested as a prefix: [lang|=en] matches "en-US" and "en".
								// The expected text is everything after the operator.
								expected = condition.Substring(condition.IndexOf("|=")+2, condition.Length-condition.IndexOf("|=")-2);
								if(attributeValue != null && attributeValue.Length != 0 && attributeValue.StartsWith(expected))
								{
									classes++;
									rest = rest.Remove(rest.IndexOf("["), rest.IndexOf("]")-rest.IndexOf("[")+1);
								}
								else
									failed = true;
							}
							else if(condition.IndexOf("~=") != -1)
							{
								expected = condition.Substring(condition.IndexOf("~=")+2, condition.Length-condition.IndexOf("~=")-2);
								// "~=" needs the expected word among the space-separated words of
								// the attribute value.
								string[] words = attributeValue.Split(' ');
								bool found = false;
								foreach(string word in words)
								{
									if(expected == word)
										found = true;
								}
								if(found)
								{
									classes++;
									rest = rest.Remove(rest.IndexOf("["), rest.IndexOf("]")-rest.IndexOf("[")+1);
								}
								else
									failed = true;
							}
							else
							{
								// Plain "=" needs exact equality with the text after '='.
								expected = condition.Substring(condition.IndexOf("=")+1, condition.Length-condition.IndexOf("=")-1);
								if(attributeValue != null && attributeValue == expected)
								{
									classes++;
									rest = rest.Remove(rest.IndexOf("["), rest.IndexOf("]")-rest.IndexOf("[")+1);
								}
								else
									failed = true;
							}
						}
						
						if(rest.Length == 0)
						{
							matches.Add(new SelectorSpecificity(ids, classes, tags, (int)selectorSequence[selector]), selector);
							continue;
						}
					}
					// ":link" is accepted only when it is all that remains and the element has an
					// href.
					if(rest.IndexOf(":") != -1 && rest.Equals(":link") && reader.GetAttribute("href") != null)
					{
						classes++;
						rest = rest.Replace(":link", "");
					}
					if(rest.Length == 0)
						matches.Add(new SelectorSpecificity(ids, classes, tags, (int)selectorSequence[selector]), selector);
				}
			}
			// The matches, sorted and merged by the overload below, become the element's computed
			// style.
			return this.ComputeStyle(matches, reader);
		}

		/// <summary>
		/// Function to merge style instances together.  They are sorted
		/// using the custom SelectorSpecificity class.
		/// </summary>
		/// <remarks>
		/// The sorted order is merged in top down sequence, which means that the association
		/// importance is from most generic to most specific.
		/// </remarks>
		/// <param name="matches">a hashtable that contain SelectorSpecificity keys with selector values</param>
		/// <param name="reader">the calling XmlReader, so that we can realize the style tag</param>
		/// <returns>the merged style instance</returns>
		private CssStyle ComputeStyle(Hashtable matches, XmlReader reader)
		{
			CssStyle result = new CssStyle();
			ArrayList sorted = new ArrayList();
			// Sorting relies on SelectorSpecificity's own comparison; each of its fields is a
			// count or sequence number filled in by ComputeStyle or MatchSelector.
			foreach (SelectorSpecificity specificity in matches.Keys)
			{
				sorted.Add(specificity);
			}
			sorted.Sort();


			// The order of merging is such that the more specific selectors are merged last.

			foreach (SelectorSpecificity specificity in sorted)
			{

				// The stored style is looked up by selector text and merged into the running
				// result.
				result = result.Merge(this[(string)matches[specificity]]);
			}

	

			// The style attribute is merged after all selector matches and is lowercased before
			// parsing, the same as selectors in lowercase mode.
			string inlineStyle = reader.GetAttribute("style");
			if (inlineStyle != null && inlineStyle.Length != 0)
			{
				// Ok - need to merge the style tag at the end... 
				result = result.Merge(new CssStyle(inlineStyle.ToLower()));
			}
			return result;
		}
		#endregion

		/// <summary>
		/// A quick search function to return a precompiled and cross-element sorted
		/// CssStyle instance.  Rarely used.
		/// </summary>
		/// <param name="name">The tag name of element to search with</param>
		/// <param name="value">The value of class or id</param>
		/// <param name="isId">Determines if we are searching with the pattern of TAG#value or TAG.value</param>
		/// <returns></returns>
		public CssStyle GetCssClass(string name, string value, bool isId)
		{
			string key;

			// Builds "name#value" or "name.value", e.g. "p#main" or "p.note"; only an exact key
			// finds a style, and a missing one gives null.
			if (isId)
				key = name + "#" + value;
			else
				key = name + "." + value;

			if (this.ContainsKey(key))
				return this[key];
			
			return null;
		}

		/// <summary>
		/// The dictionary indexer that only accepts CssStyle instances.
		/// </summary>
		/// <value>A CssStyle instance</value>
		public CssStyle this[string key] 
		{
			get 
			{
				// An entry that is missing, or not a CssStyle, reads as null.
				return base[key] as CssStyle;
			}
			set 
			{ 
				// The value is already typed CssStyle, so only a null is rejected, with an
				// ArgumentException.
				CssStyle style = value as CssStyle ;
				if (style == null)
				{
					throw new ArgumentException("Non CSSClass instances are not allowed in CSSClasses");
				}
				base[key] = style;
			}
		}

		private string RewriteUrls(string css, string baseUrl)
		{
			// Text without "url(" is returned unchanged, and so is the whole text when baseUrl
			// cannot be parsed as a Uri.
			if (css.IndexOf("url(") == -1)
				return css;
			int position = 0;
			int closePosition = -1;
			string url = null;
			string original = null;

			Uri baseUri = null;
			try
			{
				baseUri = new Uri(baseUrl, true);
			}
			catch
			{
				return css;
			}


			while ((position = css.IndexOf("url(", position)) != -1)
			{
				closePosition = css.IndexOf(')', position);

				url = css.Substring(position, closePosition - position + 1);

				original = url;
				if (url.IndexOf("http://") != -1 || url.IndexOf(@"http:\") != -1 || url.IndexOf('#') != -1)
				{
					// an absolute image url, no need to alter it.
					position = closePosition;
				}
				else
				{
					url = url.Replace("url(", "");			
					url = url.Replace(")", "");
					// Removes the wrapper, double quotes, surrounding spaces and single quotes, so
					// url( 'img/a.png' ) gives img/a.png.
					url = url.Replace("\"", "").Trim().Trim('\'');
					string resolved;
					
					resolved = ResolveUrl(baseUri, url);

					css = css.Replace(original, "url(\"" + resolved + "\")");
					position = closePosition;
					resolved = "";
				}
			}

			return css;
		}

		private string ResolveUrl(Uri baseUri, string url)
		{
			// An empty reference resolves to the base's authority (host, plus the port when one is
			// given) without a scheme.
			if (url == "" || url == "url()")
			{
				if (baseUri != null)
					return baseUri.Authority;
				
				return url;

			}
					

			// Sanitize the rest of the URL so that it is properly xml enclosed and trimmed
			if (url.Length > 4)
			{
				string prefix = url.Substring(0, 4);
				if (prefix.Equals("url("))
				{
					url = url.Trim();
					url = url.Substring(4, url.Length - 5);
				}
			}

			// Check to see if the url is complete?			
			if (url.IndexOf(":") != -1)
			{
				return url;		
			}
			
			if (baseUri == null)
			{
				return url;
			}
		
			// doing http uri's - no LocalPath...
			if (!baseUri.IsFile)
			{
				// If it's not complete, need to attach
				Uri documentUri = baseUri;
				if (documentUri != null)
				{
					string host = documentUri.Host;
					string result = documentUri.AbsoluteUri;

					// Remove any query or fragment id parts
					if( documentUri.Query != null && documentUri.Query != "") result = result.Remove(result.Length - documentUri.Query.Length, documentUri.Query.Length);
					if( documentUri.Fragment != null) result = result.Remove(result.Length - documentUri.Fragment.Length, documentUri.Fragment.Length);

					
					//Need to concatenate the document relative
					//path to the URL, only at the last file
					if (url[0] != '/') 
					{
						int lastSegment = 0;
						if ( documentUri.Segments.Length > 0 && !documentUri.Segments[documentUri.Segments.Length - 1].EndsWith("/") )
						{
							result = result.Remove(result.Length - documentUri.Segments[documentUri.Segments.Length - 1].Length, documentUri.Segments[documentUri.Segments.Length - 1].Length);
							result = result.Remove(result.Length - 1, 1);
							lastSegment = 1;
						}

						string remaining = url;

						// Remove and count all of the ../ in the url...
						int parentCount = 0;
						while (remaining.IndexOf("../") != -1)	
						{
							remaining = remaining.Remove(0, 3);
							parentCount ++;
						}
						for(int i = 0; i < parentCount; i ++)
						{
							// The guard stops at the first segment, so extra "../" steps cannot
							// climb above the root.
							if (documentUri.Segments.Length - 1 - i - lastSegment > 0)
								result = result.Remove(result.Length - documentUri.Segments[documentUri.Segments.Length - 1 - i - lastSegment].Length, documentUri.Segments[documentUri.Segments.Length - 1 - i - lastSegment].Length);
						}
						url = url.Remove(0, parentCount * 3);
						if (!result.EndsWith("/"))
							url = "/" + url;
						result = result + url;
					}
					else 
					{
						result = documentUri.GetLeftPart(UriPartial.Authority) + url;
					}

					// in file form?  Should actually search out - http after a http:\\ or a https://
					if (result.IndexOf("http://") == -1 && result.IndexOf(@"http:\") == -1 && result.IndexOf("https://") == -1)
					{
						result = "http://" + result;
					}
					return result;
				}
			}
			else
			{
				// Relative reference on the file system
				Uri documentUri = baseUri;
				if (documentUri != null)
				{
					string host = documentUri.Host;
					string path = documentUri.AbsolutePath;

					// Network paths are already complete
					if (url[0] == '/' && url[1] == '/')
						return url;
					if (url[0] == '\\' && url[1] == '\\')
						return url;

					//Need to concatenate the document relative
					//path to the URL, only at the last file
					if (url[0] != '/') 
					{
						// Relative file reference: the file name is removed from the base path,
						// one segment is removed for each "../", and the rest is joined with '/'.
						// A non-empty host gives the result a leading "//host".
						int lastSegment = 0;

						if ( documentUri.Segments.Length > 0 && !documentUri.Segments[documentUri.Segments.Length - 1].EndsWith("/") )
						{
							path = path.Remove(path.Length - documentUri.Segments[documentUri.Segments.Length - 1].Length, documentUri.Segments[documentUri.Segments.Length - 1].Length);
							path = path.Remove(path.Length - 1, 1);
							lastSegment = 1;
						}

						string remaining = url;

						// Remove and count all of the ../ in the url...
						int parentCount = 0;
						while (remaining.IndexOf("../") != -1)	
						{
							remaining = remaining.Remove(0, 3);
							parentCount ++;
						}
						for(int i = 0; i < parentCount; i ++)
						{
							if (documentUri.Segments.Length - 1 - i - lastSegment > 0)
								path = path.Remove(path.Length - documentUri.Segments[documentUri.Segments.Length - 1 - i - lastSegment].Length, documentUri.Segments[documentUri.Segments.Length - 1 - i - lastSegment].Length);
						}
						url = url.Remove(0, parentCount * 3);
						url = "/" + url;
						path = path + url;
						
						if (host != "")
							path = "//" + host + path;
					}
					else 
					{
						// A reference starting with '/' is rooted at the base path's drive, taken
						// as everything up to and including the first ":/"; a base path without
						// one returns the reference unchanged.
						if (path.IndexOf(":/") == -1)
							return url;

						string drive = path.Substring(0, path.IndexOf(":/") + 2);

						
						if (host != "")
							path = "//" + host + drive + url;
						else
							path = drive + url;
					}


					return path;
				}
			}
			return url;
		}
	}
}
