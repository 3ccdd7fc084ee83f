/*
 * Holds the working state for reading a Word XML document and writing it out as XSL-FO markup. It
 * also normalises FO attribute values as they are written, and keeps a small string map.
 * WordMlReader extends XmlTextReader with counters, flags, lookup tables, bookmark and field
 * tracking, and two in-memory output buffers, one for the head and one for the body, each wrapped
 * in an FoWriter. Both reader constructors run Initialize, so every collection and writer exists
 * before any other member is used. The reader's formatting helpers write attributes through
 * FoWriter, which keeps only the first value given for each attribute name on an element and
 * rewrites unitless lengths and hex colours.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalronia.WordML {
	/// <summary>
	/// The private fields are reached only through the Get, Set, Increment and Reset methods below;
	/// the public fields are read and written directly by other code.
	/// </summary>
	internal class WordMlReader : XmlTextReader {
		/// <summary>
		/// Starts at the int default of zero, so the first id handed out by NextId is "0".
		/// </summary>
		private int idCounter;
		public string Author;
		public string Title;
		public string Subject;
		public string Keywords;
		public string description;
		public string Creator;
		public string Company;
		public string Manager;
		public string Template;
		public string Revision;
		public string Generator;
		public string Language;
		public string Culture;
		public string Category;
		public string Version;
		public string Publisher;
		public string Copyright;
		public string Remarks;
		public string Status;
		public string Identifier;
		public string Locale;
		private string height;
		private string width;
		public string columnSpan;
		public string indentTwips;
		private ArrayList sections;
		private int sectionCounter;
		private int listLevel;
		private int listIndex;
		private bool suppressNumbering;
		private int tableLevel;
		private int tableIndex;
		private bool suppressTable;
		/// <summary>
		/// The head and body markup are written into these in-memory StringWriters through the
		/// FoWriter wrappers created in Initialize, so the finished text is read back from the
		/// StringWriter.
		/// </summary>
		public System.IO.StringWriter headWriter;
		public FoWriter headXml;
		/// <summary>
		/// Receives field instructions through BeginNesting and state updates through TrackNesting;
		/// the int state it reports drives nestingHistory, pendingEndCount and openDepth.
		/// </summary>
		private FieldInstruction nestingTracker;
		/// <summary>
		/// Holds one boxed int state per TrackNesting call, except that a trailing 0, 2, 1 run is
		/// removed again as soon as it is completed.
		/// </summary>
		public ArrayList nestingHistory;
		public int pendingEndCount;
		public System.IO.StringWriter bodyWriter;
		public FoWriter bodyXml;
		public bool isInBookmark;
		public RunProperties defaultRunProperties;
		/// <summary>
		/// Counted up for each state 0 and down for each state 1, never below zero; when it reaches
		/// zero, pendingEndCount is reset.
		/// </summary>
		public int openDepth;
		public string currentFieldCode;
		public int fieldDepth;
		private ArrayList notes;
		private ArrayList comments;
		public ValueMap valueMap;
		public bool isInTable;
		public bool isInList;
		public int paragraphCount;
		public int tableCount;
		public string currentLinkTarget;
		public OnOffProperty startFieldState;
		public OnOffProperty endFieldState;
		public bool isInHyperlink;
		public bool isInTextBox;
		public int listDepth;
		public FrameProperties2 textBox;
		public bool isInNote;
		public ArrayList pendingRuns;
		public PropertyEntry imageRegistry;
		public bool preserveSpaces;
		public bool emitHeaders;
		public bool trimWhitespace;
		public int defaultTwips;
		public bool useCssUnits;
		public bool emitBookmarks;
		private int imageCounter;
		private ArrayList openBookmarks;
		public string currentStyleName;
		private string fontName;
		private string backgroundColor;
		private string borderColor;
		private string borderStyle;
		private string verticalAlign;
		private string textAlign;
		private string lineSpacing;
		private StyleTable styleSheet;
		private Style2 paragraphStyle;
		private Style2 characterStyle;
		private Style2 tableStyle;
		private Style2 listStyle;
		/// <summary>
		/// Maps the string form of an IntPair key to a stored count; GetOccurrenceIndex reports
		/// that count plus one.
		/// </summary>
		private Hashtable bookmarkCounts;
		/// <summary>
		/// Holds the first value recorded for each IntPair key; later values for the same key are
		/// ignored.
		/// </summary>
		private Hashtable bookmarkOverrides;
		private NumberingLoader listContext;
		private Dalronia.Core.ProgressTracker resources;
		public bool isInComment;
		public bool isInFootnote;
		public int pageCount;
		public bool isInHeader;
		public WordOptions config;
		public Hashtable symbolIndex;
		public Hashtable fontIndex;
		public Hashtable numberingIndex;
		public int imageTotal;
		public Hashtable noteIndex;
		public Hashtable commentIndex;
		public Hashtable hyperlinkIndex;
		public Hashtable fieldIndex;
		public Hashtable shapeIndex;
		public int tableTotal;
		public Hashtable frameIndex;
		public Hashtable anchorIndex;
		public int listTotal;
		public ParagraphProperties paragraphContext;
		public RunProperties runProperties;
		public string pendingText;
		public bool emitSpans;
		public bool emitLinks;
		public Hashtable styleIndex;
		public Hashtable colorIndex;
		public bool isCollapsed;

		public WordMlReader(string url) : base(url) {
			Initialize();
		}

		public WordMlReader(System.IO.Stream input) : base(input) {
			Initialize();
		}

		/// <summary>
		/// Returns the current counter and then advances it, so successive calls yield "0", "1",
		/// "2", and so on.
		/// </summary>
		public string NextId() {
			int id;
			idCounter = (id = idCounter) + 1;
			return Convert.ToString(id);
		}

		public string GetHeight() {
			return height;
		}

		public void SetHeight(string value) {
			height = value;
		}

		public string GetWidth() {
			return width;
		}

		public void SetWidth(string value) {
			width = value;
		}

		public string GetColumnSpan() {
			return columnSpan;
		}

		public void SetColumnSpan(string value) {
			columnSpan = value;
		}

		public string GetIndentTwips() {
			return indentTwips;
		}

		public void SetIndentTwips(string value) {
			indentTwips = value;
		}

		public ArrayList GetSectionList() {
			return sections;
		}

		/// <summary>
		/// The "as" cast gives null for an entry that is not a PageNumbering; an index out of range
		/// throws.
		/// </summary>
		public PageNumbering GetSection(int index) {
			return sections[index] as PageNumbering;
		}

		public void AddSection(PageNumbering section) {
			sections.Add(section);
		}

		public int GetSectionCounter() {
			return sectionCounter;
		}

		public void IncrementSectionCounter() {
			sectionCounter++;
		}

		public int GetListLevel() {
			return listLevel;
		}

		/// <summary>
		/// Convert.ToInt32 turns null into 0 and throws on text that is not a number. The index is
		/// set one below the level, so "3" gives level 3 and index 2, and "0" gives index -1, until
		/// IncrementListIndex moves it on.
		/// </summary>
		public void SetListLevel(string value) {
			listLevel = Convert.ToInt32(value);
			listIndex = listLevel - 1;
		}

		public int GetListIndex() {
			return listIndex;
		}

		public void IncrementListIndex() {
			listIndex++;
		}

		public bool GetSuppressNumbering() {
			return suppressNumbering;
		}

		public void SetSuppressNumbering(bool value) {
			suppressNumbering = value;
		}

		public void ResetListLevel() {
			listIndex = 0;
			listLevel = 0;
		}

		public int GetTableLevel() {
			return tableLevel;
		}

		/// <summary>
		/// Mirrors SetListLevel: "2" gives tableLevel 2 and tableIndex 1.
		/// </summary>
		public void SetTableLevel(string value) {
			tableLevel = Convert.ToInt32(value);
			tableIndex = tableLevel - 1;
		}

		public int GetTableIndex() {
			return tableIndex;
		}

		public void IncrementTableIndex() {
			tableIndex++;
		}

		public bool GetSuppressTable() {
			return suppressTable;
		}

		public void SetSuppressTable(bool value) {
			suppressTable = value;
		}

		public void ResetTableLevel() {
			tableIndex = 0;
			tableLevel = 0;
		}

		public FieldInstruction GetNestingTracker() {
			return nestingTracker;
		}

		public void BeginNesting(string value) {
			nestingTracker.ParseInstruction(value);
		}

		/// <summary>
		/// Updates the shared counters from the tracker's new state. State 2 raises pendingEndCount
		/// and state 0 raises openDepth. State 1 lowers openDepth and, if the history now ends 0,
		/// 2, 1, drops those three entries and cancels one pending end. Example: states 0, 2, 1
		/// give openDepth 1, pending 1, then openDepth 0 with history and pending both back to
		/// empty and zero.
		/// </summary>
		public void TrackNesting(string value, bool flag) {
			nestingTracker.SetState(value, flag);
			nestingHistory.Add(nestingTracker.GetState());
			if (nestingTracker.GetState() == 2) {
				pendingEndCount++;
			}
			if (nestingTracker.GetState() == 0) {
				openDepth++;
			}
			if (nestingTracker.GetState() == 1) {
				if (openDepth > 0) {
					openDepth--;
				}
				var count = nestingHistory.Count;
				// The count > 2 test makes sure index count - 3 exists. The (int) unboxing works
				// because the history holds only GetState results.
				if (count > 2 && (int)nestingHistory[count - 2] == 2 && (int)nestingHistory[count - 3] == 0) {
					// Removes from the end first so that the lower indices still point at the same
					// entries.
					nestingHistory.RemoveAt(count - 1);
					nestingHistory.RemoveAt(count - 2);
					nestingHistory.RemoveAt(count - 3);
					pendingEndCount--;
				}
			}
			// Once nothing is open, no pending ends can be outstanding, so the count is cleared
			// whatever the state was.
			if (openDepth == 0) {
				pendingEndCount = 0;
			}
		}

		public ArrayList GetNotes() {
			return notes;
		}

		/// <summary>
		/// Unlike GetSection, this uses a direct cast, so an entry that is not a HeaderPart throws
		/// instead of giving null.
		/// </summary>
		public HeaderPart GetNote(int index) {
			return (HeaderPart)notes[index];
		}

		public void AddNote(HeaderPart note) {
			notes.Add(note);
		}

		public void ClearNotes() {
			notes.Clear();
		}

		public ArrayList GetComments() {
			return comments;
		}

		/// <summary>
		/// Direct cast: an entry that is not a FooterPart throws InvalidCastException.
		/// </summary>
		public FooterPart GetComment(int index) {
			return (FooterPart)comments[index];
		}

		public void AddComment(FooterPart comment) {
			comments.Add(comment);
		}

		public void ClearComments() {
			comments.Clear();
		}

		public void SetPreserveSpaces(bool value) {
			preserveSpaces = value;
		}

		public bool GetPreserveSpaces() {
			return preserveSpaces;
		}

		public void SetEmitHeaders(bool value) {
			emitHeaders = value;
		}

		public bool GetEmitHeaders() {
			return emitHeaders;
		}

		public void SetTrimWhitespace(bool value) {
			trimWhitespace = value;
		}

		public bool GetTrimWhitespace() {
			return trimWhitespace;
		}

		/// <summary>
		/// Parsed with Convert.ToInt32, so null becomes 0 and text that is not a number throws;
		/// Initialize sets the starting value to 720.
		/// </summary>
		public void SetDefaultTwips(string value) {
			defaultTwips = Convert.ToInt32(value);
		}

		public int GetDefaultTwips() {
			return defaultTwips;
		}

		public void SetUseCssUnits(bool value) {
			useCssUnits = value;
		}

		public bool GetUseCssUnits() {
			return useCssUnits;
		}

		public void SetEmitBookmarks(bool value) {
			emitBookmarks = value;
		}

		public bool GetEmitBookmarks() {
			return emitBookmarks;
		}

		public int GetImageCounter() {
			return imageCounter;
		}

		public void IncrementImageCounter() {
			imageCounter++;
		}

		public ArrayList GetOpenBookmarks() {
			return openBookmarks;
		}

		/// <summary>
		/// Removes the most recently added name; on an empty list RemoveAt throws.
		/// </summary>
		public void PopBookmark() {
			openBookmarks.RemoveAt(openBookmarks.Count - 1);
		}

		/// <summary>
		/// A start appends the name, even if it is already open; an end removes the first matching
		/// entry and does nothing if there is none. Any other type string is ignored.
		/// </summary>
		public void TrackBookmark(string name, string type) {
			if (type == "Word.Bookmark.Start") {
				openBookmarks.Add(name);
			}
			if (type == "Word.Bookmark.End") {
				openBookmarks.Remove(name);
			}
		}

		/// <summary>
		/// Writes one empty fo:inline per open bookmark, in the order the bookmarks were opened,
		/// carrying its name as id. The list is then cleared, so each name is written only once,
		/// even if its end marker has not yet been seen.
		/// </summary>
		public void WriteOpenBookmarks(FoWriter writer, string lineHeight) {
			for (var i = 0; i < openBookmarks.Count; i++) {
				writer.WriteStartElement("fo:inline");
				writer.WriteAttributeString("id", (string)openBookmarks[i]);
				// line-height is added only when the caller passes a value; null leaves the
				// attribute off.
				if (lineHeight != null) {
					writer.WriteAttributeString("line-height", lineHeight);
				}
				writer.WriteEndElement();
			}
			openBookmarks.Clear();
		}

		public string GetFontName() {
			return fontName;
		}

		public void SetFontName(string value) {
			fontName = value;
		}

		// Other name of the font name, as the default-fonts reader sets it.
		public string DefaultFontName {
			get { return fontName; }
			set { fontName = value; }
		}
		/// <summary>
		/// Read-only view of the same fontName field that GetFontName, SetFontName and
		/// DefaultFontName share, so a write through any of them is seen here.
		/// </summary>
		public string DefaultFontFamily {
			get { return fontName; }
		}

		public string GetBackgroundColor() {
			return backgroundColor;
		}

		public void SetBackgroundColor(string value) {
			backgroundColor = value;
		}

		public string GetBorderColor() {
			return borderColor;
		}

		public void SetBorderColor(string value) {
			borderColor = value;
		}

		public string GetBorderStyle() {
			return borderStyle;
		}

		public void SetBorderStyle(string value) {
			borderStyle = value;
		}

		public string GetVerticalAlign() {
			return verticalAlign;
		}

		public void SetVerticalAlign(string value) {
			verticalAlign = value;
		}

		public string GetTextAlign() {
			return textAlign;
		}

		public void SetTextAlign(string value) {
			textAlign = value;
		}

		public string GetLineSpacing() {
			return lineSpacing;
		}

		public void SetLineSpacing(string value) {
			lineSpacing = value;
		}

		public StyleTable GetStyleSheet() {
			return styleSheet;
		}

		/// <summary>
		/// Stores the table and picks out the styles flagged as default, one slot per kind
		/// (paragraph, character, table, list). A kind with no default keeps its earlier value. If
		/// several styles of one kind are flagged, the last one in Hashtable enumeration order
		/// wins, and that order is not defined. A null table is stored, and the four defaults are
		/// left as they were.
		/// </summary>
		public void SetStyleSheet(StyleTable table) {
			styleSheet = table;
			if (table != null) {
				for (var i = 0; i < table.GetStyles().Count; i++) {
					foreach (string key in table.GetStyles().Keys) {
						if (((Style2)table.GetStyles()[key]).GetIsDefault()) {
							// GetType here is Style2's own member, which returns a string kind
							// such as "paragraph", not Object.GetType.
							if (((Style2)table.GetStyles()[key]).GetType() == "paragraph") {
								paragraphStyle = (Style2)table.GetStyles()[key];
							}
							if (((Style2)table.GetStyles()[key]).GetType() == "character") {
								characterStyle = (Style2)table.GetStyles()[key];
							}
							if (((Style2)table.GetStyles()[key]).GetType() == "table") {
								tableStyle = (Style2)table.GetStyles()[key];
							}
							if (((Style2)table.GetStyles()[key]).GetType() == "list") {
								listStyle = (Style2)table.GetStyles()[key];
							}
						}
					}
				}
			}
		}

		public Style2 GetParagraphStyle() {
			return paragraphStyle;
		}

		public Style2 GetCharacterStyle() {
			return characterStyle;
		}

		public Style2 GetTableStyle() {
			return tableStyle;
		}

		public Style2 GetListStyle() {
			return listStyle;
		}

		public Hashtable GetBookmarkCounts() {
			return bookmarkCounts;
		}

		public Hashtable GetBookmarkOverrides() {
			return bookmarkOverrides;
		}

		/// <summary>
		/// Looks up the pair's string key and returns the stored count plus one. Example: a stored
		/// 2 gives 3, and a key never recorded gives 0.
		/// </summary>
		public int GetOccurrenceIndex(string first, string second) {
			var pair = new IntPair(first, second);
			if (bookmarkCounts.Contains(pair.ToString())) {
				return (int)bookmarkCounts[pair.ToString()] + 1;
			}
			return 0;
		}

		/// <summary>
		/// Counts keys that begin with first followed by a plus sign. For first "3", keys "3+0" and
		/// "3+1" count but "30+1" does not.
		/// </summary>
		public int CountNestedOccurrences(string first) {
			var count = 0;
			foreach (string key in bookmarkCounts.Keys) {
				if (key.StartsWith(first + "+")) {
					count++;
				}
			}
			return count;
		}

		public NumberingLoader GetListContext() {
			return listContext;
		}

		public void SetListContext(NumberingLoader value) {
			listContext = value;
		}

		/// <summary>
		/// Records value as the pair's override if none exists yet. Then, for each later index
		/// under first, up to as many as there are keys under first, it resets any existing key to
		/// its own override minus two, or to -1 without one. A nested override "5" is stored as 3,
		/// so GetOccurrenceIndex later reports 4.
		/// </summary>
		public void UpdateBookmarkCounts(string first, string second, string value) {
			var pair = new IntPair(first, second);
			if (!bookmarkOverrides.Contains(pair.ToString())) {
				bookmarkOverrides.Add(pair.ToString(), value);
			}
			int index;
			// The bound is re-evaluated on each pass; it stays fixed because each matching key is
			// removed and re-added, which leaves the number of keys under first unchanged.
			for (index = pair.Second + 1; index < pair.Second + 1 + CountNestedOccurrences(first); index++) {
				var nested = new IntPair(first, index);
				if (bookmarkCounts.Contains(nested.ToString())) {
					var start = "1";
					if (bookmarkOverrides.Contains(nested.ToString())) {
						start = bookmarkOverrides[nested.ToString()] as string;
					}
					bookmarkCounts.Remove(nested.ToString());
					var nestedCount = 0;
					// A start value that is not a number, or that overflows, leaves nestedCount at
					// 0, so the key is stored as -1.
					try {
						nestedCount = Convert.ToInt32(start) - 1;
					} catch (Exception) {
					}
					bookmarkCounts.Add(nested.ToString(), nestedCount - 1);
				}
			}
			// The first call for a pair stores value minus one, so "1" stores 0 and
			// GetOccurrenceIndex returns 1. Each later call adds one to the stored count and
			// ignores value. Text that is not a number stores 0, and null stores -1 because
			// Convert.ToInt32 maps null to 0.
			var current = 0;
			try {
				current = Convert.ToInt32(value) - 1;
			} catch (Exception) {
			}
			if (bookmarkCounts.Contains(pair.ToString())) {
				current = (int)bookmarkCounts[pair.ToString()] + 1;
				bookmarkCounts.Remove(pair.ToString());
			}
			bookmarkCounts.Add(pair.ToString(), current);
		}

		public Dalronia.Core.ProgressTracker Resources {
			get {
				return resources;
			}
			set {
				resources = value;
			}
		}

		/// <summary>
		/// A case-sensitive suffix test, so "photo.JPG" returns false; a null value throws on the
		/// first EndsWith call.
		/// </summary>
		public bool IsImageExtension(string value) {
			if (value.EndsWith(".jpeg") || value.EndsWith(".jpg") || value.EndsWith(".jpe") || value.EndsWith(".bmp") || value.EndsWith(".rle") || value.EndsWith(".dib") || value.EndsWith(".png") || value.EndsWith(".gif") || value.EndsWith(".tif") || value.EndsWith(".tiff") || value.EndsWith(".eps") || value.EndsWith(".wmz") || value.EndsWith(".wmf") || value.EndsWith(".emz") || value.EndsWith(".emf")) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// First collects every value into locals and then writes them in a fixed order, each only
		/// if it is non-null. A null props writes nothing. Because FoWriter keeps only the first
		/// value per attribute name on an element, any attribute the caller already wrote on this
		/// element is not overridden here.
		/// </summary>
		public void WriteRunProperties(FoWriter writer, RunProperties props) {
			bool isRtl = false;
			string fontWeight = null;
			string fontStyle = null;
			string fontFamily = null;
			string fontSize = null;
			string baselineShift = null;
			string position = null;
			string textShadow = null;
			string textTransform = null;
			string textDecoration = null;
			string scoreSpaces = null;
			string runBorderStyle = null;
			string runBorderWidth = null;
			string runBorderColor = null;
			string background = null;
			string color = null;
			string visibility = null;
			string letterSpacing = null;
			string language = null;
			string kerning = null;
			if (props != null) {
				// When right-to-left is on, bold, italic, size and font family come from the
				// complex-script properties instead of the regular ones.
				if (props.GetRtl() != null && props.GetRtl().GetState() == "on") {
					isRtl = true;
				}
				if (!isRtl) {
					if (props.GetBold() != null && props.GetBold().GetState() == "on") {
						fontWeight = "bold";
					}
					if (props.GetItalic() != null && props.GetItalic().GetState() == "on") {
						fontStyle = "italic";
					}
					if (props.GetFontSize() != null && props.GetFontSize().GetState() != null) {
						fontSize = props.GetFontSize().GetState();
					}
					if (props.GetFontFamily() != null && props.GetFontFamily().GetState() != null) {
						fontFamily = props.GetFontFamily().GetState();
					}
				} else {
					if (props.GetBoldComplexScript() != null && props.GetBoldComplexScript().GetState() == "on") {
						fontWeight = "bold";
					}
					if (props.GetItalicComplexScript() != null && props.GetItalicComplexScript().GetState() == "on") {
						fontStyle = "italic";
					}
					if (props.GetFontSizeComplexScript() != null && props.GetFontSizeComplexScript().GetState() != null) {
						fontSize = props.GetFontSizeComplexScript().GetState();
					}
					if (props.GetFontFamily() != null && props.GetFontFamily().GetComplexScript() != null) {
						fontFamily = props.GetFontFamily().GetComplexScript();
					}
				}
				if (props.GetUnderline() != null) {
					if (props.GetUnderline().GetState() == "single") {
						// textDecoration starts as null, and appending to null in C# gives just
						// the appended text. Strike values are appended after a space.
						textDecoration += "underline";
					}
					// Word-only underlining also sets score-spaces to false; underline states
					// other than single, words and double add nothing.
					if (props.GetUnderline().GetState() == "words") {
						textDecoration += "underline";
						scoreSpaces = "false";
					}
					if (props.GetUnderline().GetState() == "double") {
						textDecoration += "underline-double";
					}
				}
				if (props.GetColor() != null && !props.GetColor().GetIsAuto()) {
					color = props.GetColor().GetState();
				}
				// Caps and small caps both map to uppercase, so the two give the same output.
				if (props.GetCaps() != null && props.GetCaps().GetState() == "on") {
					textTransform = "uppercase";
				}
				if (props.GetSmallCaps() != null && props.GetSmallCaps().GetState() == "on") {
					textTransform = "uppercase";
				}
				if (props.GetStrike() != null && props.GetStrike().GetState() == "on") {
					// The separator is added only after an earlier value. Example: single
					// underline plus strike gives "underline line-through".
					textDecoration += (textDecoration != null ? " " : "") + "line-through";
				}
				if (props.GetDoubleStrike() != null && props.GetDoubleStrike().GetState() == "on") {
					textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
				}
				// Shadow, emboss and imprint build one list, joined by commas. Example: shadow
				// plus emboss gives "1pt 1pt grey , 0.2px 0px grey ".
				if (props.GetShadow() != null && props.GetShadow().GetState() == "on") {
					textShadow += "1pt 1pt grey ";
				}
				if (props.GetEmboss() != null && props.GetEmboss().GetState() == "on") {
					if (textShadow != null) {
						textShadow += ", 0.2px 0px grey ";
					} else {
						textShadow += "0.2px 0px grey ";
					}
				}
				if (props.GetImprint() != null && props.GetImprint().GetState() == "on") {
					if (textShadow != null) {
						textShadow += ", -0.2px 0px grey ";
					} else {
						textShadow += "-0.2px 0px grey ";
					}
				}
				if (props.GetVanish() != null && props.GetVanish().GetState() == "on") {
					visibility = "hidden";
				}
				if (props.GetSpacing() != null && props.GetSpacing().GetState() != null) {
					letterSpacing = props.GetSpacing().GetState();
				}
				if (props.GetBorder() != null) {
					if (props.GetBorder().GetState() != null) {
						runBorderStyle = props.GetBorder().GetState();
					}
					if (props.GetBorder().GetColor() != null) {
						runBorderColor = props.GetBorder().GetColor();
					}
					if (props.GetBorder().GetSize() != null) {
						runBorderWidth = props.GetBorder().GetSize();
					}
				}
				if (props.GetHighlight() != null && props.GetHighlight().GetState() != null) {
					background = props.GetHighlight().GetState();
				}
				// Shading is used only when there is no highlight and the shading has a pattern,
				// so highlight takes precedence.
				if (props.GetShading() != null && props.GetShading().GetPattern() != null && background == null) {
					background = props.GetShading().GetColor();
				}
				if (props.GetVerticalAlignment() != null && props.GetVerticalAlignment().GetState() != null) {
					baselineShift = props.GetVerticalAlignment().GetState();
				}
				if (props.GetPosition() != null && props.GetPosition().GetState() != null) {
					position = props.GetPosition().GetState();
				}
				if (props.GetLanguage() != null && props.GetLanguage().GetState() != null) {
					language = props.GetLanguage().GetState();
				}
				if (props.GetKerning() != null && props.GetKerning().GetState() != null) {
					kerning = props.GetKerning().GetState();
				}
			}
			if (fontWeight != null) {
				writer.WriteAttributeString("font-weight", fontWeight);
			}
			if (fontStyle != null) {
				writer.WriteAttributeString("font-style", fontStyle);
			}
			if (fontFamily != null) {
				writer.WriteAttributeString("font-family", fontFamily);
			}
			if (fontSize != null) {
				// Superscript and subscript shrink the text: a size "24" is written as "24*0.7",
				// and with no size the attribute becomes "0.7em".
				if (baselineShift == "super" || baselineShift == "sub") {
					writer.WriteAttributeString("font-size", fontSize + "*0.7");
				} else {
					writer.WriteAttributeString("font-size", fontSize);
				}
			} else if (baselineShift == "super" || baselineShift == "sub") {
				writer.WriteAttributeString("font-size", "0.7em");
			}
			if (baselineShift != null) {
				writer.WriteAttributeString("baseline-shift", baselineShift);
			}
			if (position != null) {
				// The position is wrapped and negated, so "6" is written as "-(6)".
				writer.WriteAttributeString("alignment-adjust", "-(" + position + ")");
			}
			if (textShadow != null) {
				writer.WriteAttributeString("text-shadow", textShadow);
			}
			if (textTransform != null) {
				writer.WriteAttributeString("text-transform", textTransform);
			}
			if (textDecoration != null) {
				writer.WriteAttributeString("text-decoration", textDecoration);
			}
			if (scoreSpaces != null) {
				writer.WriteAttributeString("score-spaces", scoreSpaces);
			}
			if (runBorderStyle != null) {
				writer.WriteAttributeString("border-style", runBorderStyle);
			}
			if (runBorderWidth != null) {
				writer.WriteAttributeString("border-width", runBorderWidth);
			}
			if (runBorderColor != null) {
				writer.WriteAttributeString("border-color", runBorderColor);
			}
			if (background != null) {
				writer.WriteAttributeString("background-color", background);
			}
			if (color != null) {
				writer.WriteAttributeString("color", color);
			}
			if (visibility != null) {
				writer.WriteAttributeString("visibility", visibility);
			}
			if (letterSpacing != null) {
				writer.WriteAttributeString("letter-spacing", letterSpacing);
			}
			if (language != null) {
				writer.WriteAttributeString("language", language);
			}
			if (kerning != null) {
				writer.WriteAttributeString("dalronia:use-kerning", kerning);
			}
		}

		/// <summary>
		/// cell and cell.GetBorders() are dereferenced without a null check and must be present.
		/// For each side, in the order top, bottom, left, right, the width, style and colour are
		/// written only when set. Shading adds a background colour only when it carries a colour.
		/// </summary>
		public void WriteCellProperties(FoWriter writer, TableCellProperties cell) {
			if (cell.GetBorders().GetTop() != null) {
				if (cell.GetBorders().GetTop().GetSize() != null) {
					writer.WriteAttributeString("border-top-width", cell.GetBorders().GetTop().GetSize());
				}
				if (cell.GetBorders().GetTop().GetState() != null) {
					writer.WriteAttributeString("border-top-style", cell.GetBorders().GetTop().GetState());
				}
				if (cell.GetBorders().GetTop().GetColor() != null) {
					writer.WriteAttributeString("border-top-color", cell.GetBorders().GetTop().GetColor());
				}
			}
			if (cell.GetBorders().GetBottom() != null) {
				if (cell.GetBorders().GetBottom().GetSize() != null) {
					writer.WriteAttributeString("border-bottom-width", cell.GetBorders().GetBottom().GetSize());
				}
				if (cell.GetBorders().GetBottom().GetState() != null) {
					writer.WriteAttributeString("border-bottom-style", cell.GetBorders().GetBottom().GetState());
				}
				if (cell.GetBorders().GetBottom().GetColor() != null) {
					writer.WriteAttributeString("border-bottom-color", cell.GetBorders().GetBottom().GetColor());
				}
			}
			if (cell.GetBorders().GetLeft() != null) {
				if (cell.GetBorders().GetLeft().GetSize() != null) {
					writer.WriteAttributeString("border-left-width", cell.GetBorders().GetLeft().GetSize());
				}
				if (cell.GetBorders().GetLeft().GetState() != null) {
					writer.WriteAttributeString("border-left-style", cell.GetBorders().GetLeft().GetState());
				}
				if (cell.GetBorders().GetLeft().GetColor() != null) {
					writer.WriteAttributeString("border-left-color", cell.GetBorders().GetLeft().GetColor());
				}
			}
			if (cell.GetBorders().GetRight() != null) {
				if (cell.GetBorders().GetRight().GetSize() != null) {
					writer.WriteAttributeString("border-right-width", cell.GetBorders().GetRight().GetSize());
				}
				if (cell.GetBorders().GetRight().GetState() != null) {
					writer.WriteAttributeString("border-right-style", cell.GetBorders().GetRight().GetState());
				}
				if (cell.GetBorders().GetRight().GetColor() != null) {
					writer.WriteAttributeString("border-right-color", cell.GetBorders().GetRight().GetColor());
				}
			}
			if (cell.GetShading() != null && cell.GetShading().GetColor() != null) {
				writer.WriteAttributeString("background-color", cell.GetShading().GetColor());
			}
		}

		/// <summary>
		/// Runs from both constructors after the base reader has been opened and before any other
		/// member is used; it allocates every collection and writer and sets the starting defaults.
		/// </summary>
		private void Initialize() {
			styleIndex = new Hashtable();
			colorIndex = new Hashtable();
			fontIndex = new Hashtable();
			numberingIndex = new Hashtable();
			imageTotal = 0;
			noteIndex = new Hashtable();
			commentIndex = new Hashtable();
			hyperlinkIndex = new Hashtable();
			fieldIndex = new Hashtable();
			shapeIndex = new Hashtable();
			frameIndex = new Hashtable();
			anchorIndex = new Hashtable();
			tableTotal = 0;
			listTotal = 0;
			imageCounter = 0;
			// indentTwips below starts at the matching string "720", and columnSpan at "1".
			defaultTwips = 720;
			sections = new ArrayList();
			resources = new Dalronia.Core.ProgressTracker();
			valueMap = new ValueMap();
			bookmarkCounts = new Hashtable();
			bookmarkOverrides = new Hashtable();
			nestingTracker = new FieldInstruction();
			bodyWriter = new System.IO.StringWriter();
			bodyXml = new FoWriter(bodyWriter);
			openDepth = 0;
			pendingRuns = new ArrayList();
			imageRegistry = new PropertyEntry();
			isInBookmark = false;
			defaultRunProperties = new RunProperties();
			isInFootnote = false;
			isInHeader = false;
			pageCount = 0;
			openBookmarks = new ArrayList();
			preserveSpaces = false;
			emitHeaders = false;
			trimWhitespace = false;
			useCssUnits = false;
			emitBookmarks = false;
			listIndex = 0;
			listLevel = 0;
			suppressNumbering = false;
			tableIndex = 0;
			tableLevel = 0;
			headWriter = new System.IO.StringWriter();
			headXml = new FoWriter(headWriter);
			suppressTable = false;
			styleSheet = new StyleTable();
			listContext = new NumberingLoader();
			paragraphStyle = new Style2();
			characterStyle = new Style2();
			tableStyle = new Style2();
			listStyle = new Style2();
			fontName = null;
			borderStyle = null;
			borderColor = null;
			backgroundColor = null;
			verticalAlign = null;
			textAlign = null;
			height = null;
			width = null;
			notes = new ArrayList();
			comments = new ArrayList();
			isInTable = false;
			isInList = false;
			paragraphCount = 0;
			tableCount = 0;
			currentLinkTarget = null;
			startFieldState = new OnOffProperty();
			endFieldState = new OnOffProperty();
			isInHyperlink = false;
			isInTextBox = false;
			listDepth = 0;
			isInComment = false;
			currentStyleName = null;
			symbolIndex = new Hashtable();
			config = null;
			nestingHistory = new ArrayList();
			columnSpan = "1";
			indentTwips = "720";
			textBox = null;
			pendingText = null;
			emitSpans = true;
			emitLinks = false;
			paragraphContext = new ParagraphProperties();
			runProperties = new RunProperties();
			isCollapsed = false;
			currentFieldCode = null;
			fieldDepth = 0;
			// A null resolver stops the XmlTextReader from fetching external resources such as
			// DTDs or external entities while parsing.
			XmlResolver = null;
		}
	}
	/// <summary>
	/// The members below hide the XmlTextWriter ones with "new", so their filtering applies only
	/// when they are called through an FoWriter-typed reference; a call through an XmlWriter or
	/// XmlTextWriter reference goes straight to the base writer.
	/// </summary>
	internal class FoWriter : XmlTextWriter {
		public ArrayList writtenAttributes;
		public bool isRootWritten;
		public bool useIndentation;
		/// <summary>
		/// Filled and read only by callers, through AddElementName and GetElementName; nothing else
		/// in this class reads it.
		/// </summary>
		private ArrayList elementNames = new ArrayList();

		/// <summary>
		/// A null encoding leaves XmlTextWriter at its UTF-8 default for file and stream output.
		/// </summary>
		public FoWriter(string filename) : base(filename, null) {
			Initialize();
		}

		public FoWriter(System.IO.Stream w) : base(w, null) {
			Initialize();
		}

		public FoWriter(System.IO.StringWriter writer) : base(writer) {
			Initialize();
		}

		/// <summary>
		/// Clearing the written-name list here is what limits the one-value-per-name rule to the
		/// element being started.
		/// </summary>
		public new void WriteStartElement(string localName) {
			writtenAttributes.Clear();
			base.WriteStartElement(localName);
		}

		/// <summary>
		/// Uses a substring search, not a suffix test: "12pt" and "0.5in" count as having a unit,
		/// "720" does not, and "auto" is accepted explicitly.
		/// </summary>
		private bool HasUnit(string value) {
			if (value == "auto") {
				return true;
			}
			string[] units = { "pt", "px", "pc", "mm", "cm", "in", "ex", "em", "pc", "%" };
			for (var i = 0; i < units.Length; i++) {
				if (value.IndexOf(units[i]) != -1) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Registers the name, so a later WriteAttributeString for the same name on this element is
		/// dropped.
		/// </summary>
		public new void WriteStartAttribute(string localName, string ns) {
			if (writtenAttributes.Contains(localName)) {
				return;
			}
			writtenAttributes.Add(localName);
			base.WriteStartAttribute(localName, ns);
		}

		/// <summary>
		/// The first value written for a name on the current element wins, and later ones are
		/// dropped. A null value returns before the name is recorded, so a later non-null value for
		/// that name still goes through.
		/// </summary>
		public new void WriteAttributeString(string localName, string value) {
			if (value == null) {
				return;
			}
			if (writtenAttributes.Contains(localName)) {
				return;
			}
			writtenAttributes.Add(localName);
			// Unitless values for names in the twip list are scaled by one twentieth of a point:
			// "720" becomes "720pt*0.05" (36pt), and "0" becomes just "0pt".
			if (WordBootstrap.TwipAttributes.Contains(localName) && !HasUnit(value)) {
				if (value != "0") {
					value += "pt*0.05";
				} else {
					value += "pt";
				}
				base.WriteAttributeString(localName, value);
				return;
			}
			// Unitless values for names in the eighth-point list are scaled by an eighth of a
			// point: "4" becomes "4pt*0.125".
			if (WordBootstrap.EighthPointAttributes.Contains(localName) && !HasUnit(value)) {
				value += "pt*0.125";
				base.WriteAttributeString(localName, value);
				return;
			}
			// Double quotes are stripped, so "\"a.png\"" is written as a.png.
			if (localName == "src") {
				value = value.Replace("\"", "");
				base.WriteAttributeString(localName, value);
				return;
			}
			if (localName == "external-destination") {
				value = value.Replace("\"", "");
				base.WriteAttributeString(localName, value);
				return;
			}
			if (WordBootstrap.ColorAttributes.Contains(localName)) {
				// "auto" writes nothing, but its name is already recorded, so no other value for
				// this colour attribute can be written on the element.
				if (value != "auto") {
					// A three- or six-character value made only of hex digits gets a "#" prefix
					// ("FF0000" becomes "#FF0000"). Anything else, such as "red" or "blue", is
					// written unchanged.
					if (value.Length == 3 || value.Length == 6) {
						bool isHex;
						var i = 0;
						if (value.Length == 3) {
							isHex = true;
							for (i = 0; i < 3; i++) {
								if (value[i] < '0' || value[i] > '9') {
									if (value[i] < 'A' || value[i] > 'F') {
										if (value[i] < 'a' || value[i] > 'f') {
											isHex = false;
										}
									}
								}
							}
							if (isHex) {
								base.WriteAttributeString(localName, "#" + value);
							} else {
								base.WriteAttributeString(localName, value);
							}
						} else {
							var isLongHex = true;
							for (var j = 0; j < 6; j++) {
								if (value[j] < '0' || value[j] > '9') {
									if (value[j] < 'A' || value[j] > 'F') {
										if (value[j] < 'a' || value[j] > 'f') {
											isLongHex = false;
										}
									}
								}
							}
							if (isLongHex) {
								base.WriteAttributeString(localName, "#" + value);
							} else {
								base.WriteAttributeString(localName, value);
							}
						}
					} else {
						base.WriteAttributeString(localName, value);
					}
				}
			} else {
				base.WriteAttributeString(localName, value);
			}
		}

		public ArrayList GetElementNames() {
			return elementNames;
		}

		public void AddElementName(string value) {
			elementNames.Add(value);
		}

		public string GetElementName(int index) {
			return elementNames[index] as string;
		}

		private void Initialize() {
			elementNames = new ArrayList();
			isRootWritten = false;
			writtenAttributes = new ArrayList();
			useIndentation = true;
		}
	}
	/// <summary>
	/// A string-to-string map where the first value stored for a key wins.
	/// </summary>
	internal class ValueMap {
		private System.Collections.Hashtable entries;

		public ValueMap() {
			entries = new System.Collections.Hashtable();
		}

		/// <summary>
		/// A repeated key is ignored, not replaced; a null key makes the Hashtable throw.
		/// </summary>
		public void AddEntry(string key, string value) {
			if (!entries.Contains(key)) {
				entries.Add(key, value);
			}
		}

		/// <summary>
		/// Returns null for a key that was never added.
		/// </summary>
		public string GetEntry(string key) {
			return entries[key] as string;
		}
	}
}
