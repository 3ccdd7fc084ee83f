/*
 * Builds an XmlTree from an HTML stream by reading it one character at a time and matching each
 * tag against a schema of QualifiedName nodes, inferring omitted html and body wrappers and
 * optional end tags. CreateTree opens the character reader and the tree and must run first. Parse
 * then resets all per-document state, uses parseHead to find the first element, and lets the
 * recursive processElement pull nodes through Read. Read works as a pull reader whose next step
 * depends on m_iOptionalCase, m_iState and the stack of open elements. Style text and linked
 * stylesheets are parsed into one shared StyleSheet, which is cloned onto the tree when parsing
 * ends. ReadChar and getEntityA decode character references with the HTML 4 entity table, and the
 * parser reports its own row and column through IXmlLineInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using Dalronia.Xml.Styles;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Xml;


namespace Dalronia.Xml.Dom
{
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using ParseException = global::Parsing.Errors.ParseException;
	using AttributeValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// The parser passes itself as the IXmlLineInfo to nodes and attribute factories, so they can
	/// read the row and column of the character just consumed. An instance can parse several
	/// documents, because Parse resets its per-document fields; each document needs its own
	/// CreateTree call first.
	/// </summary>
	public class HtmlParser : System.Xml.IXmlLineInfo {
		/// <summary>
		/// Argument checks come first, then the three auto-open elements are sorted into fixed
		/// slots by hash code: head in slot 0, html in slot 1, body in slot 2. A repeated entry
		/// overwrites its slot, and a slot that was not supplied stays null. Each code table must
		/// be in ascending order because containsSorted searches it by halving, and a table out of
		/// order throws ParseException here.
		/// </summary>
		public HtmlParser(QualifiedName docNode, TagTable tags, IEnumerable<QualifiedName> autoOpenElements,
			TagTable cssTags, ChainedDictionary<int, AttributeFactory> dictCssTagA) {

			if(docNode == (QualifiedName) null) {
				throw new ArgumentNullException("htmlRoot");
			}
			if(tags == null) {
				throw new ArgumentNullException("tags");
			}
			if(autoOpenElements == null) {
				throw new ArgumentNullException("autoOpenElements");
			}

			// Holds only the document node, keyed by its HashKey; parseHead looks up the first
			// start tag's code here to decide whether the input opens with the root element.
			this.rootElemA = new ChainedDictionary<int, QualifiedName>() { 
				{docNode.HashKey, docNode} 
			};
			this.m_Tags = tags;
			// The "#PCDATA" tag. An element accepts text only when FindChild finds this tag among
			// its schema children, and every text and CDATA path in Read and processElement checks
			// for it.
			this.m_iCode_tagPcdataA = m_Tags["#PCDATA"];

			m_Elements = new QualifiedName[3];
			foreach(var tag in autoOpenElements) {
				// The case labels carry the tag names; any other code throws ArgumentException, so
				// only these three elements may be passed as auto-open.
				switch(tag.GetHashCode()) {
					case 337:	// html
						m_Elements[1] = tag;
						break;
					case 74:	// body
						m_Elements[2] = tag;
						break;
					case 348:	// head
						m_Elements[0] = tag;
						break;
					default:
						throw new ArgumentException("autoOpenElements");
				}
			}

			m_Attrs = new List<AttrA>();
			// Fills the named-entity table that getEntityA consults when it resolves references
			// such as "&nbsp;".
			prepareKeywordMap();

			m_StElementsNames = new Stack<StElementsNamesA>();
			// m_sb holds the current tag as one text, with the name and attributes located by
			// offsets; m_sb2 holds the current text node; m_sbEntity holds the raw characters of
			// the last reference; m_sbTemp is used to match keywords in CDATA and DOCTYPE
			// sections.
			m_sbAValueTempA = new ParseContext.CssBuffer();
			m_sb = new System.Text.StringBuilder();
			m_sb2 = new System.Text.StringBuilder();
			m_sbEntity = new System.Text.StringBuilder();
			m_dictNamespaces = new Dictionary<string, Tag>();
			m_sbTemp = new StringBuilder();
			m_XmlLineInfoList = new List<XmlLineInfoA>();

			// An unprefixed start tag whose code is in this list is flagged as empty and never
			// pushed onto the element stack, and an end tag with one of these codes is dropped, so
			// "<br>" and "</br>" never close anything.
			m_aiPcdataEmptyElementsA = new int[] {
			// znakujemo da se radi o praznim tagovima da bismo znali 
			// da im ne trazimo zatvarajuci tag 
				36,		// area       
				52,		// base       
				53,		// basefont   
				128,	// br         
				168,	// col        
				312,	// frame      
				344,	// hr         
				362,	// img        
				383,	// input      
				390,	// isindex    
				453,	// link       
				493,	// meta       
				597		// param      
			};

			// containsSorted finds a code by repeatedly halving the range, so one code out of
			// order could make it miss; the check stops construction instead.
			if(!isMonoGrowth(m_aiPcdataEmptyElementsA)) throw new ParseException(
				"Error while verifying mono growth of emptyElements array.");

			// An open element with one of these codes may be closed implicitly by a later tag, as
			// decided in optionalEndTagElementAndOpt; Read also refers to this list when it pops
			// after text.
			m_aiOptionalEndTagElementsA = new int[] {
			// element koji imaju moguci izostavljeni tag zatvaranja
			// stavljeni u niz u sortiranom redosledu da bismo 
			// efikasnije pretrazivali
				74,		// body
				169,	// colgroup
				202,	// dd
				223,	// dt
				337,	// html
				348,	// head
				439,	// li
				555,	// option
				564,	// p
				799,	// td
				800,	// tfoot
				815,	// th
				816,	// thead
				817,	// tr
				821		// tbody
			};

			if(!isMonoGrowth(m_aiOptionalEndTagElementsA)) throw new ParseException(
				"Error while verifying mono growth of optionalEndTagElements array.");

			// blokovski elementi, znakuju se da bi na osnovu njih mogli
			// da odlucimo o izostavljanju otvarajucih i zatvarajucih tagova
			// u slucajevima gde je to dopusteno
			m_aiBlockElementsA = new int[] {
				15, //address
				73, //blockquote
				141, //center
				214, //dir
				219, //div
				221, //dl
				268, //fieldset
				310, //form
				330, //h1
				331, //h2
				332, //h3
				333, //h4
				334, //h5
				335, //h6
				344, //hr
				390, //isindex
				489, //menu
				509, //noframes
				512, //noscript
				523, //ol
				564, //p
				618, //pre
				780, //table
				831	//ul
				};

			if(!isMonoGrowth(m_aiBlockElementsA)) throw new ParseException(
				"Error while verifying mono growth of blockElements array.");

			// These two are validated only after the tables are built; both go straight to the
			// CssParser.
			if(dictCssTagA == null) {
				throw new ArgumentNullException("dictCssTagA");
			}

			if(cssTags == null) {
				throw new ArgumentNullException("cssTags");
			}

			// The StyleSheet gathers the rules of every style element, every linked stylesheet and
			// every ParseCss call for one document; Parse clones it onto the tree and then clears
			// it.
			m_CssSelectorParser = new StyleSheet();
			m_CssParser = new CssParser(cssTags, tags, dictCssTagA);

		}

		/// <summary>
		/// Finds "charset=" anywhere in a meta content value, ignoring case, and captures the run
		/// of word characters and hyphens after it. For "text/html; charset=UTF-8" group 1 is
		/// "UTF-8".
		/// </summary>
		private readonly Regex reCharsetA = new Regex("[\\w\\s]*charset\\s*=\\s*(?<1>[\\w-]*)",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Returns true when no entry is larger than the one after it; an empty or one-entry array
		/// passes. {3, 5, 5} passes and {5, 3} fails.
		/// </summary>
		private static bool isMonoGrowth(int[] ai) {
			for(int x = 1; x < ai.Length; x++) {
				if(ai[x - 1] > ai[x]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Created by CreateTree and read only through ReadChar; meta_charset_process can replace
		/// its decoder partway through the stream.
		/// </summary>
		HtmlStreamReader m_HtmlStreamParserHandle;
		System.Xml.IXmlLineInfo m_LineInfo;
		/// <summary>
		/// ReadChar advances these; Parse resets them to row 1 and column 0, and they are reported
		/// through IXmlLineInfo and copied into m_Node where each node starts.
		/// </summary>
		int m_iRow = 1;
		int m_iCol = 0;

		private readonly ChainedDictionary<int, QualifiedName> rootElemA;
		private readonly TagTable m_Tags;
		/// <summary>
		/// Interned once in the constructor so the many #PCDATA lookups reuse the same Tag.
		/// </summary>
		private readonly Tag m_iCode_tagPcdataA;
		Log m_Log;

		/// <summary>
		/// Offsets of the current tag's attributes inside m_sb; cleared whenever Read starts on new
		/// input, but kept while a start tag is replayed.
		/// </summary>
		private readonly List<AttrA> m_Attrs;
		/// <summary>
		/// Read records here the start positions of input it skips or does not place in the tree,
		/// such as unknown tags and text where no text is allowed.
		/// </summary>
		private readonly List<XmlLineInfoA> m_XmlLineInfoList;

		private readonly ParseContext.CssBuffer m_sbAValueTempA;
		private readonly StringBuilder m_sb;
		private readonly StringBuilder m_sb2;
		private readonly StringBuilder m_sbTemp;
		/// <summary>
		/// One entry per open element, holding its schema node and the namespace scope to restore
		/// when it closes; its depth drives the end-of-input and implied-wrapper rules in Read.
		/// </summary>
		private readonly Stack<StElementsNamesA> m_StElementsNames;
		private Dictionary<string, char> m_iHtml4EntityA;
		private Dictionary<string, Tag> m_dictNamespaces;

		private readonly int[] m_aiPcdataEmptyElementsA;
		private readonly int[] m_aiOptionalEndTagElementsA;
		private readonly int[] m_aiBlockElementsA;
		private readonly QualifiedName[] m_Elements;

		/// <summary>
		/// Schema node of the element that was just read, or of the enclosing element after an end
		/// tag; it is null once the document has ended.
		/// </summary>
		private QualifiedName m_CurrentElement;
		/// <summary>
		/// Namespace Tag of the last tag read, or null when it had no prefix; m_Ref is its interned
		/// local name, and the two are compared with the stack top when an end tag arrives.
		/// </summary>
		private Tag m_currXmlTagRef;
		private Tag m_Ref;
		/// <summary>
		/// Index into m_Attrs while attributes are enumerated, otherwise -1; m_bisRef makes
		/// LocalName and NamespaceURI describe the attribute instead of the element.
		/// </summary>
		private int m_nAttribute;
		private bool m_bisRef = false;
		/// <summary>
		/// Work left pending for the next Read: 1 replays the last start tag against a new current
		/// element, 2 replays the last end tag after an implicit close, and any other positive
		/// value takes the text-or-pop path.
		/// </summary>
		private int m_iOptionalCase = 0;
		/// <summary>
		/// 0 before the first element, 1 once parseHead has read it, 2 once html is open and 3 once
		/// body is open; when a tag fits nowhere and only one element is open, state 1 implies
		/// html, state 2 implies body and state 3 ends the document.
		/// </summary>
		private int m_iState;
		private XmlLineInfoA m_Node;
		/// <summary>
		/// Set when a colgroup is closed implicitly and cleared when a colgroup element is
		/// processed; while it is set, another colgroup tag that needs an implicit close throws.
		/// </summary>
		private bool m_bColspanWidthValRequired;
		/// <summary>
		/// Set when html is closed implicitly so that a body child can be placed, and cleared when
		/// an html element is processed; while it is set, an html tag that needs an implicit close
		/// throws.
		/// </summary>
		private bool m_bheadNodeRead;

		/// <summary>
		/// The same list object for every document, cleared at the start of each Parse, so callers
		/// must read it before parsing again.
		/// </summary>
		public List<XmlLineInfoA> LineInfos {
			get {
				return m_XmlLineInfoList;
			}
		}

		/// <summary>
		/// The HtmlStreamReader reads the first four bytes at once and throws for a shorter stream.
		/// The log is kept for warnings written while style and link elements are handled.
		/// </summary>
		public XmlTree CreateTree(Dalronia.IO.DataSource source, Log log) {
			if(source == null) {
				throw new System.ArgumentNullException("source");
			}

			m_HtmlStreamParserHandle = new HtmlStreamReader(source.GetStream());
			m_LineInfo = this;
			m_Log = log;
			m_Reader = new XmlTree(source, log, m_LineInfo);
			return m_Reader;
		}

		/// <summary>
		/// Adds rules from extra CSS text to the same sheet, for all media. It needs m_Reader, so
		/// it has to be called after CreateTree and before Parse, which sets m_Reader to null when
		/// it finishes.
		/// </summary>
		public void ParseCss(string sContentSelector) {
			m_CssParser.Parse(m_CssSelectorParser, sContentSelector,
				m_Reader, PrintFlags.All);
		}

		/// <summary>
		/// Every field that survives between documents is reset here. A failure before the first
		/// element leaves the tree with a null Element and no exception; exceptions thrown later,
		/// while the body is built, propagate to the caller and leave m_Reader set.
		/// </summary>
		public void Parse() {
			if(m_Reader == null) {
				throw new InvalidOperationException("First create tree.");
			}

			m_XmlLineInfoList.Clear();
			m_dictNamespaces.Clear();
			// The two reserved prefixes are always bound; setMoment_keepAttributes copies this
			// dictionary before adding a tag's own prefixes, so the outer scope stays unchanged.
			m_dictNamespaces.Add("xmlns", m_Tags.Intern("http://www.w3.org/2000/xmlns/"));
			m_dictNamespaces.Add("xml", m_Tags.Intern("http://www.w3.org/XML/1998/namespace"));
			m_iOptionalCase = 0;
			m_sb.Remove(0, m_sb.Length);
			m_sb2.Remove(0, m_sb2.Length);
			m_StElementsNames.Clear();
			m_sbTemp.Remove(0, m_sbTemp.Length);
			m_nAttribute = -1;
			m_Attrs.Clear();
			m_CurrentElement = null;
			m_bEmptyElement = false;
			m_bisRef = false;
			m_cCh = '\0';
			m_iRow = 1;
			m_iCol = 0;
			m_Ref = null;
			m_currXmlTagRef = null;
			m_iState = 0;
			m_NodeType = Reader_NodeType.None;
			m_bCleanText = false;

			QualifiedName headNode;
			try {
				headNode = parseHead();
			}
			catch(Exception) {
				m_Reader.Element = null;
				return;	
			}

			// Passing a null parent makes the first node created the tree's root, because
			// processElement assigns Element only while it is still null.
			processElement(headNode, null);

			// The tree keeps a clone of the sheet, and the parser's own sheet is then cleared so
			// the next document starts with no rules.
			m_Reader.Owner =  m_CssSelectorParser.Clone();
			m_Reader.LineInfo = null;
			m_Reader = null;
			m_Log = null;
			m_CssSelectorParser.Clear();
		}

		private XmlTree m_Reader;

		#region parse head
		/// <summary>
		/// Skips text, comments, CDATA, DOCTYPE and XML declarations until the first start tag. A
		/// tag whose code matches the document node is returned directly. If instead one of the
		/// three auto-open elements accepts it as a child, the head slot is returned with
		/// m_iOptionalCase set to 1, so the first Read replays the tag inside that implied element.
		/// Anything else throws ParseException.
		/// </summary>
		private QualifiedName parseHead() {
			bool SmartRead = false;

			while(true) {
				// After text, the character that ended the text is already current, so reading
				// again would lose it.
				if(!SmartRead) {
					if(ReadChar(false) == FuncA.EOF)
						throw new ParseException("Unexpected end of html file.");
				}

				SmartRead = false;

				// Text before the first tag is read only to move past it;
				// process_Normal_PCDATAText stops on '<' or a line break and leaves that character
				// current.
				if(m_cCh != '<') {
					m_sb2.Remove(0, m_sb2.Length);
					if(!process_Normal_PCDATAText())
						throw new ParseException("Unexpected end of html file.");
					SmartRead = true;
					continue;
				}
				if(ReadChar(false) == FuncA.EOF)
					throw new ParseException("Unexpected end of html file.");

				if(char.IsLetter(m_cCh) || m_cCh == '_')	// element start
				{
					XmlTagAttributeA currTag;
					if(!process_XmlTag(out currTag))
						throw new ParseException("Invalid tag section.");

					setMoment_keepAttributes();

					// The indexer throws for an unbound prefix, and Parse turns that into an empty
					// tree.
					m_currXmlTagRef = currTag.PrefixStart != -1 ? m_dictNamespaces[m_sb.ToString(currTag.PrefixStart, currTag.PrefixLength)] : null;
					m_Ref = m_Tags.Intern(m_sb, currTag.LocalNameStart, currTag.LocalNameLength);

					// The local name's code plus the namespace's code, or the local code alone
					// without a prefix; an unprefixed tag with code 337 gives 337.
					int iCode = m_Ref.Code + (m_currXmlTagRef != null ? m_currXmlTagRef.Code : 0);

					QualifiedName node;
					if(!rootElemA.TryGetValue(iCode, out node)) {
						bool specFound = false;
						// Any one of the three slots accepting the tag is enough; the tag is then
						// placed by the replay in Read.
						foreach(QualifiedName cur in m_Elements) {
							if(cur.FindChild(m_Ref, m_currXmlTagRef) != null) {
								specFound = true;
								break;
							}
						}
						if(!specFound) {
							throw new ParseException("Invalid html file.");
						}
						else {
							m_iOptionalCase = 1;
							node = m_Elements[0];
						}
					}

					m_iState = 1;
					m_CurrentElement = node;

					m_NodeType = Reader_NodeType.Element;

					// The entry stores the current namespace scope so that it can be restored when
					// this element closes.
					m_StElementsNames.Push(new StElementsNamesA(m_CurrentElement, m_dictNamespaces));

					return node;

				} else if(m_cCh == '!') {
					if(ReadChar(false) == FuncA.EOF)
						throw new ParseException("Unexpected end of html file.");

					switch(m_cCh) {
						case '-':
							if(process_Comment()) continue;
							throw new ParseException("Unexpected end of comment section in html");
						case '[':
							m_sb2.Remove(0, m_sb2.Length);
							if(process_CDATA()) continue;
							throw new ParseException("Invalid CDATA section in html.");
						case 'D':
						case 'd':
							if(process_DOCTYPE()) continue;
							throw new ParseException("Invalid DOCTYPE section in html.");
						case '?':
							if(process_XmlHeaderSection()) continue;
							throw new ParseException("Invalid xml header section.");
						default:
							throw new ParseException("Unknown token.");
					}
				} else if(m_cCh == '?') {
					if(ReadChar(false) == FuncA.EOF)
						throw new ParseException("Unexpected end of html file.");
					switch(m_cCh) {
						case 'x':
							if(process_XmlHeaderSection()) continue;
							throw new ParseException("Invalid xml header section.");
						default:
							throw new ParseException("Unknown token.");
					}
				} else {
					throw new ParseException("Unknown token.");
				}
			}
		}

		/// <summary>
		/// Creates the node, applies the attributes for which the schema has a factory (others are
		/// dropped), then pulls children with Read until this element's EndElement. Each child
		/// element is handled by a recursive call or a special handler, and the Read that follows
		/// the child's end becomes the loop flag. It returns true when the end of the document is
		/// reached, so every enclosing level unwinds, and false when Read finds no more input.
		/// </summary>
		private bool processElement(QualifiedName element, IXmlNode parent) {
			IXmlNode widthA = element.CreateNode(parent, m_LineInfo, m_Reader);

			if(m_Reader.Element == null) {
				m_Reader.Element = widthA;
			}

			// For an element implied by the replay logic MoveToFirstAttribute returns false, so
			// html or body opened that way gets no attributes.
			if(MoveToFirstAttribute()) {

				do {

					AttributeFactory m_Attr = element.FindAttribute(LocalName, NamespaceURI);
					if(m_Attr != null) {
						m_Attr.Parse(AttributeValue, widthA, m_LineInfo,
							m_Reader);
					}
				} while(MoveToNextAttribute());
			}

			// A self-closed or void element has no children, so only the next node is read.
			if(!IsEmptyElement) {

				bool SmartRead = Read();
				while(SmartRead) {

					switch(NodeType) {

						case Reader_NodeType.Element:

							// After Read, m_CurrentElement is the child's schema node.
							QualifiedName node = m_CurrentElement;

							if(node != null) {

								switch(node.LocalName.Code) {

									case 769: /* style */
										SmartRead = process_StyleElement(node, widthA);
										break;

									// No node is created for script: its content is skipped
									// character by character up to "</script>", so markup inside
									// it is never parsed.
									case 690: /* script */

										if(!nextScriptEndFound()) {
											throw new ParseException("Unexpected end of html file.");
										}
										SmartRead = Read();
										break;

									// Moving to state 2 here means the implied-html step in Read
									// is skipped because html is already open.
									case 337: /* html */
										m_iState = 2;
										m_bheadNodeRead = false;
										SmartRead = processElement(node, widthA);
										break;

									case 74: /* body */
										m_iState = 3;
										SmartRead = processElement(node, widthA);
										break;

									case 169: /* colgroup */
										m_bColspanWidthValRequired = false;
										SmartRead = processElement(node, widthA);
										break;

									case 493: /* meta */
										SmartRead = meta_charset_process(node, widthA);
										break;

									case 453: /* link */
										SmartRead = link_process(node, widthA);
										break;

									default:
										SmartRead = processElement(node, widthA);
										break;
								}
							}
							else {
								// With no schema node the subtree is skipped, unless the tag was
								// self-closed or void.
								if(!IsEmptyElement) {
									Skip();
								}
								SmartRead = Read();
							}
							break;

						case Reader_NodeType.EndElement:
							// The next node after the end tag is what the caller's loop continues
							// with.
							return Read();

						case Reader_NodeType.Text:
						case Reader_NodeType.CDATA:

							// Text goes into the tree only where the schema allows #PCDATA;
							// m_bTextIsWhitespace tells the node whether the text was all
							// whitespace.
							QualifiedName textNode = m_CurrentElement.FindChild(m_iCode_tagPcdataA, null);

							if(textNode != null) {
								textNode.AddText(TextContent, m_bTextIsWhitespace,
									widthA, m_LineInfo, m_Reader);
							}
							SmartRead = Read();
							break;

						// A run of line breaks is always passed on as whitespace.
						case Reader_NodeType.SignificantWhitespace:

							QualifiedName textNodeB = m_CurrentElement.FindChild(m_iCode_tagPcdataA, null);

							if(textNodeB != null) {
								textNodeB.AddText(TextContent, true,
									widthA, m_LineInfo, m_Reader);
							}
							SmartRead = Read();
							break;

						case Reader_NodeType.EndOfFile:
							// On each later pass an enclosing level sees the same EndOfFile and
							// returns true as well, because Read no longer changes NodeType.
							return true;

						default:
							SmartRead = Read();
							break;
					}
				}

			}
			else {
				return Read();
			}

			return false;
		}

		private readonly StyleSheet m_CssSelectorParser;
		private readonly CssParser m_CssParser;

		/// <summary>
		/// Child elements are reported as warnings and skipped. Each text or CDATA chunk goes to
		/// the CSS parser for all media, and because text nodes end at every line break a
		/// multi-line style block arrives one line at a time; the line-break runs come as
		/// SignificantWhitespace and are ignored.
		/// </summary>
		private bool process_StyleElement(QualifiedName node, IXmlNode widthA) {
			IXmlNode isolatedWidthA = node.CreateNode(widthA, m_LineInfo, m_Reader);
			if(!IsEmptyElement) {
				bool SmartRead = Read();

				while(SmartRead) {
					switch(NodeType) {
						case Reader_NodeType.Element:
							if(m_LineInfo != null && m_LineInfo.HasLineInfo()) {
								m_Log.Warning(isolatedWidthA.EventKind, "Unknown child",
									string.Format("{0} in {1} at line {2} pos {3}", LocalName,
										node, m_LineInfo.LineNumber, m_LineInfo.LinePosition));
							}
							else {
								m_Log.Warning(isolatedWidthA.EventKind, "Unknown child",
									string.Format("{0} in {1}", LocalName, node));
							}
							Skip();
							SmartRead = Read();
							break;
						case Reader_NodeType.EndElement:
							return Read();
						case Reader_NodeType.Text:
						case Reader_NodeType.CDATA:
							m_CssParser.Parse(m_CssSelectorParser, TextContent, m_Reader,
								PrintFlags.All);
							SmartRead = Read();
							break;
						default:
							SmartRead = Read();
							break;
					}
				}
			}
			else {
				return Read();
			}
			return false;
		}

		/// <summary>
		/// Collects rel, type, href and media from attributes the schema knows, matched by the
		/// factory's hash code. When rel is "stylesheet" or type is "text/css", the href is opened
		/// relative to the tree's source and parsed with the media flags. Load failures are logged
		/// as warnings and never stop the parse, and the method always ends with the next Read,
		/// since link is in the void-element table.
		/// </summary>
		private bool link_process(QualifiedName node, IXmlNode widthA) {
			IXmlNode isolatedWidthA = node.CreateNode(widthA, m_LineInfo, m_Reader);
			string _rel = string.Empty;
			string type = string.Empty;
			string href = string.Empty;
			string media = string.Empty;

			if(MoveToFirstAttribute()) {
				do {
					AttributeFactory m_Attr = node.FindAttribute(LocalName, NamespaceURI);
					if(m_Attr != null) {
						m_Attr.Parse(AttributeValue, isolatedWidthA, m_LineInfo,
							m_Reader);

						switch(m_Attr.GetHashCode()) {
							case 648:	// rel
								_rel = AttributeValue.ToNormalizedString();
								break;
							case 827:	// type
								type = AttributeValue.ToNormalizedString();
								break;
							case 345:	// href
								href = AttributeValue.ToString();
								break;
							case 487:	// media
								media = AttributeValue.ToNormalizedString();
								break;
						}
					}

				} while(MoveToNextAttribute());
			}

			// Exact comparison of the normalized strings; an unmatched rel or type ignores the
			// link.
			if(_rel == "stylesheet" || type == "text/css") {
				Dalronia.IO.DataSource res = null;
				bool isAmbiguousResponse = false;
				try {
					res = Dalronia.IO.DataSource.Create(href, type,
						m_Reader.Source, string.Empty, m_Reader.Source.Options);
				}
				catch(Exception ex) {
					// When the load fails with this redirect message and the href lacks ".css",
					// the suffix is added and the load is retried once: "styles/main" becomes
					// "styles/main.css". Any other failure is only logged.
					if(ex.Message.Contains("(300) Ambiguous Redirect") && !href.EndsWith(".css")) {
						isAmbiguousResponse = true;
						href = href + ".css";
					}
					else {
						m_Reader.Log.Warning(ElementEventKind.Warning, ex.Message, href);
					}
				}
				if(isAmbiguousResponse) {
					try {
						res = Dalronia.IO.DataSource.Create(href, type,
							m_Reader.Source, string.Empty, m_Reader.Source.Options);
					}
					catch(Exception ex) {
						m_Reader.Log.Warning(ElementEventKind.Warning, ex.Message, href);
					}
				}


				if(res != null) {
					// The media attribute, empty when absent, picks the media flags the linked
					// sheet is parsed under.
					PrintFlags thisSet = m_CssParser.ParseMediaTypes((ParseContext)media);
					m_CssParser.Parse(m_CssSelectorParser, res, m_Reader,
						thisSet);
				}
			}
			return Read();
		}

		/// <summary>
		/// When http-equiv is "content-type" and content is present, the charset named in content
		/// replaces the stream decoder. Characters already decoded stay as they are and only later
		/// bytes use the new encoding; for content "text/html; charset=ISO-8859-2" the name becomes
		/// "iso-8859-2".
		/// </summary>
		private bool meta_charset_process(QualifiedName node, IXmlNode widthA) {
			IXmlNode isolatedWidthA = node.CreateNode(widthA, m_LineInfo, m_Reader);
			string _http_equivA = string.Empty;
			string http_value = string.Empty;
			if(MoveToFirstAttribute()) {
				do {
					AttributeFactory m_Attr = node.FindAttribute(LocalName, NamespaceURI);
					if(m_Attr != null) {
						m_Attr.Parse(AttributeValue, isolatedWidthA, m_LineInfo,
							m_Reader);
						switch(m_Attr.GetHashCode()) {
							case 184:	// content
								http_value = AttributeValue.ToNormalizedString();
								break;
							case 349:	// http-equiv
								// Only this exact normalized value enables the charset switch.
								if(AttributeValue.ToNormalizedString() == "content-type") {
									_http_equivA = "content-type";
								}
								break;
						}
					}
				} while(MoveToNextAttribute());
			}

			if(_http_equivA != string.Empty && http_value != string.Empty) {
				string charset = string.Empty;
				Match m_rx = reCharsetA.Match(http_value);
				if(m_rx.Success) {
					charset = m_rx.Groups[1].ToString().ToLower();
				}
				if(charset != string.Empty) {
					// Encoding.GetEncoding throws for a name the platform does not know. The current
					// decoder then stays in use.
					try {
						m_HtmlStreamParserHandle.Decoder = Encoding.GetEncoding(charset).GetDecoder();
					}
					catch(ArgumentException) {
					}
				}
			}
			return Read();
		}

		/// <summary>
		/// Skips everything up to and including the script element end tag.
		/// </summary>
		/// <returns>true if the end tag was found</returns>
		private bool nextScriptEndFound() {
			// Counts the characters of "</script" matched so far, ignoring case; a '<' anywhere
			// restarts the count at 1 and any mismatch resets it to 0. In "if(a</b) </SCRIPT>",
			// "</b" resets the count and the later "</SCRIPT>" matches.
			int _chFoundIdx = 0;
			bool _scanning = true;
			do {
				if(ReadChar(false) == FuncA.EOF) break;
				if(m_cCh == '<') {
					_chFoundIdx = 1;
				}
				else if(_chFoundIdx > 0) {
					switch(_chFoundIdx) {
						case 1:
							if(m_cCh == '/')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 2:
							if(m_cCh == 's' || m_cCh == 'S')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 3:
							if(m_cCh == 'c' || m_cCh == 'C')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 4:
							if(m_cCh == 'r' || m_cCh == 'R')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 5:
							if(m_cCh == 'i' || m_cCh == 'I')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 6:
							if(m_cCh == 'p' || m_cCh == 'P')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 7:
							if(m_cCh == 't' || m_cCh == 'T')
								_chFoundIdx += 1;
							else
								_chFoundIdx = 0;
							break;
						case 8:
							// '>' must follow the name at once, so "</script >" with a space is
							// not recognized.
							if(m_cCh == '>')
								_scanning = false;
							else
								_chFoundIdx = 0;
							break;
					}
				}
			} while(_scanning);
			// Input that ends before a match fails.
			if(_chFoundIdx != 8) {
				return false;
			}
			// The script element was pushed as a normal element; popping it and reporting
			// EndElement lets the caller's next Read continue after the end tag in the parent.
			m_StElementsNames.Pop();
			StElementsNamesA pTop = m_StElementsNames.Peek();
			m_CurrentElement = pTop.Name;
			m_dictNamespaces = pTop.Namespaces;
			m_NodeType = Reader_NodeType.EndElement;
			return true;
		}

		/// <summary>
		/// Keys are case-sensitive, so "Eacute" and "eacute" give different characters. getEntityA
		/// collects at most eight characters of a name, and every name here is that short or
		/// shorter.
		/// </summary>
		private void prepareKeywordMap() {
			m_iHtml4EntityA = new Dictionary<string, char>(307);
			m_iHtml4EntityA["nbsp"] = (char)160;
			m_iHtml4EntityA["iexcl"] = (char)161;
			m_iHtml4EntityA["cent"] = (char)162;
			m_iHtml4EntityA["pound"] = (char)163;
			m_iHtml4EntityA["curren"] = (char)164;
			m_iHtml4EntityA["yen"] = (char)165;
			m_iHtml4EntityA["brvbar"] = (char)166;
			m_iHtml4EntityA["sect"] = (char)167;
			m_iHtml4EntityA["uml"] = (char)168;
			m_iHtml4EntityA["copy"] = (char)169;
			m_iHtml4EntityA["ordf"] = (char)170;
			m_iHtml4EntityA["laquo"] = (char)171;
			m_iHtml4EntityA["not"] = (char)172;
			m_iHtml4EntityA["shy"] = (char)173;
			m_iHtml4EntityA["reg"] = (char)174;
			m_iHtml4EntityA["macr"] = (char)175;
			m_iHtml4EntityA["deg"] = (char)176;
			m_iHtml4EntityA["plusmn"] = (char)177;
			m_iHtml4EntityA["sup2"] = (char)178;
			m_iHtml4EntityA["sup3"] = (char)179;
			m_iHtml4EntityA["acute"] = (char)180;
			m_iHtml4EntityA["micro"] = (char)181;
			m_iHtml4EntityA["para"] = (char)182;
			m_iHtml4EntityA["middot"] = (char)183;
			m_iHtml4EntityA["cedil"] = (char)184;
			m_iHtml4EntityA["sup1"] = (char)185;
			m_iHtml4EntityA["ordm"] = (char)186;
			m_iHtml4EntityA["raquo"] = (char)187;
			m_iHtml4EntityA["frac14"] = (char)188;
			m_iHtml4EntityA["frac12"] = (char)189;
			m_iHtml4EntityA["frac34"] = (char)190;
			m_iHtml4EntityA["iquest"] = (char)191;
			m_iHtml4EntityA["Agrave"] = (char)192;
			m_iHtml4EntityA["Aacute"] = (char)193;
			m_iHtml4EntityA["Acirc"] = (char)194;
			m_iHtml4EntityA["Atilde"] = (char)195;
			m_iHtml4EntityA["Auml"] = (char)196;
			m_iHtml4EntityA["Aring"] = (char)197;
			m_iHtml4EntityA["AElig"] = (char)198;
			m_iHtml4EntityA["Ccedil"] = (char)199;
			m_iHtml4EntityA["Egrave"] = (char)200;
			m_iHtml4EntityA["Eacute"] = (char)201;
			m_iHtml4EntityA["Ecirc"] = (char)202;
			m_iHtml4EntityA["Euml"] = (char)203;
			m_iHtml4EntityA["Igrave"] = (char)204;
			m_iHtml4EntityA["Iacute"] = (char)205;
			m_iHtml4EntityA["Icirc"] = (char)206;
			m_iHtml4EntityA["Iuml"] = (char)207;
			m_iHtml4EntityA["ETH"] = (char)208;
			m_iHtml4EntityA["Ntilde"] = (char)209;
			m_iHtml4EntityA["Ograve"] = (char)210;
			m_iHtml4EntityA["Oacute"] = (char)211;
			m_iHtml4EntityA["Ocirc"] = (char)212;
			m_iHtml4EntityA["Otilde"] = (char)213;
			m_iHtml4EntityA["Ouml"] = (char)214;
			m_iHtml4EntityA["times"] = (char)215;
			m_iHtml4EntityA["Oslash"] = (char)216;
			m_iHtml4EntityA["Ugrave"] = (char)217;
			m_iHtml4EntityA["Uacute"] = (char)218;
			m_iHtml4EntityA["Ucirc"] = (char)219;
			m_iHtml4EntityA["Uuml"] = (char)220;
			m_iHtml4EntityA["Yacute"] = (char)221;
			m_iHtml4EntityA["THORN"] = (char)222;
			m_iHtml4EntityA["szlig"] = (char)223;
			m_iHtml4EntityA["agrave"] = (char)224;
			m_iHtml4EntityA["aacute"] = (char)225;
			m_iHtml4EntityA["acirc"] = (char)226;
			m_iHtml4EntityA["atilde"] = (char)227;
			m_iHtml4EntityA["auml"] = (char)228;
			m_iHtml4EntityA["aring"] = (char)229;
			m_iHtml4EntityA["aelig"] = (char)230;
			m_iHtml4EntityA["ccedil"] = (char)231;
			m_iHtml4EntityA["egrave"] = (char)232;
			m_iHtml4EntityA["eacute"] = (char)233;
			m_iHtml4EntityA["ecirc"] = (char)234;
			m_iHtml4EntityA["euml"] = (char)235;
			m_iHtml4EntityA["igrave"] = (char)236;
			m_iHtml4EntityA["iacute"] = (char)237;
			m_iHtml4EntityA["icirc"] = (char)238;
			m_iHtml4EntityA["iuml"] = (char)239;
			m_iHtml4EntityA["eth"] = (char)240;
			m_iHtml4EntityA["ntilde"] = (char)241;
			m_iHtml4EntityA["ograve"] = (char)242;
			m_iHtml4EntityA["oacute"] = (char)243;
			m_iHtml4EntityA["ocirc"] = (char)244;
			m_iHtml4EntityA["otilde"] = (char)245;
			m_iHtml4EntityA["ouml"] = (char)246;
			m_iHtml4EntityA["divide"] = (char)247;
			m_iHtml4EntityA["oslash"] = (char)248;
			m_iHtml4EntityA["ugrave"] = (char)249;
			m_iHtml4EntityA["uacute"] = (char)250;
			m_iHtml4EntityA["ucirc"] = (char)251;
			m_iHtml4EntityA["uuml"] = (char)252;
			m_iHtml4EntityA["yacute"] = (char)253;
			m_iHtml4EntityA["thorn"] = (char)254;
			m_iHtml4EntityA["yuml"] = (char)255;
			m_iHtml4EntityA["fnof"] = (char)402;
			m_iHtml4EntityA["Alpha"] = (char)913;
			m_iHtml4EntityA["Beta"] = (char)914;
			m_iHtml4EntityA["Gamma"] = (char)915;
			m_iHtml4EntityA["Delta"] = (char)916;
			m_iHtml4EntityA["Epsilon"] = (char)917;
			m_iHtml4EntityA["Zeta"] = (char)918;
			m_iHtml4EntityA["Eta"] = (char)919;
			m_iHtml4EntityA["Theta"] = (char)920;
			m_iHtml4EntityA["Iota"] = (char)921;
			m_iHtml4EntityA["Kappa"] = (char)922;
			m_iHtml4EntityA["Lambda"] = (char)923;
			m_iHtml4EntityA["Mu"] = (char)924;
			m_iHtml4EntityA["Nu"] = (char)925;
			m_iHtml4EntityA["Xi"] = (char)926;
			m_iHtml4EntityA["Omicron"] = (char)927;
			m_iHtml4EntityA["Pi"] = (char)928;
			m_iHtml4EntityA["Rho"] = (char)929;
			m_iHtml4EntityA["Sigma"] = (char)931;
			m_iHtml4EntityA["Tau"] = (char)932;
			m_iHtml4EntityA["Upsilon"] = (char)933;
			m_iHtml4EntityA["Phi"] = (char)934;
			m_iHtml4EntityA["Chi"] = (char)935;
			m_iHtml4EntityA["Psi"] = (char)936;
			m_iHtml4EntityA["Omega"] = (char)937;
			m_iHtml4EntityA["alpha"] = (char)945;
			m_iHtml4EntityA["beta"] = (char)946;
			m_iHtml4EntityA["gamma"] = (char)947;
			m_iHtml4EntityA["delta"] = (char)948;
			m_iHtml4EntityA["epsilon"] = (char)949;
			m_iHtml4EntityA["zeta"] = (char)950;
			m_iHtml4EntityA["eta"] = (char)951;
			m_iHtml4EntityA["theta"] = (char)952;
			m_iHtml4EntityA["iota"] = (char)953;
			m_iHtml4EntityA["kappa"] = (char)954;
			m_iHtml4EntityA["lambda"] = (char)955;
			m_iHtml4EntityA["mu"] = (char)956;
			m_iHtml4EntityA["nu"] = (char)957;
			m_iHtml4EntityA["xi"] = (char)958;
			m_iHtml4EntityA["omicron"] = (char)959;
			m_iHtml4EntityA["pi"] = (char)960;
			m_iHtml4EntityA["rho"] = (char)961;
			m_iHtml4EntityA["sigmaf"] = (char)962;
			m_iHtml4EntityA["sigma"] = (char)963;
			m_iHtml4EntityA["tau"] = (char)964;
			m_iHtml4EntityA["upsilon"] = (char)965;
			m_iHtml4EntityA["phi"] = (char)966;
			m_iHtml4EntityA["chi"] = (char)967;
			m_iHtml4EntityA["psi"] = (char)968;
			m_iHtml4EntityA["omega"] = (char)969;
			m_iHtml4EntityA["thetasym"] = (char)977;
			m_iHtml4EntityA["upsih"] = (char)978;
			m_iHtml4EntityA["piv"] = (char)982;
			m_iHtml4EntityA["bull"] = (char)8226;
			m_iHtml4EntityA["hellip"] = (char)8230;
			m_iHtml4EntityA["prime"] = (char)8242;
			m_iHtml4EntityA["Prime"] = (char)8243;
			m_iHtml4EntityA["oline"] = (char)8254;
			m_iHtml4EntityA["frasl"] = (char)8260;
			m_iHtml4EntityA["weierp"] = (char)8472;
			m_iHtml4EntityA["image"] = (char)8465;
			m_iHtml4EntityA["real"] = (char)8476;
			m_iHtml4EntityA["trade"] = (char)8482;
			m_iHtml4EntityA["alefsym"] = (char)8501;
			m_iHtml4EntityA["larr"] = (char)8592;
			m_iHtml4EntityA["uarr"] = (char)8593;
			m_iHtml4EntityA["rarr"] = (char)8594;
			m_iHtml4EntityA["darr"] = (char)8595;
			m_iHtml4EntityA["harr"] = (char)8596;
			m_iHtml4EntityA["crarr"] = (char)8629;
			m_iHtml4EntityA["lArr"] = (char)8656;
			m_iHtml4EntityA["uArr"] = (char)8657;
			m_iHtml4EntityA["rArr"] = (char)8658;
			m_iHtml4EntityA["dArr"] = (char)8659;
			m_iHtml4EntityA["hArr"] = (char)8660;
			m_iHtml4EntityA["forall"] = (char)8704;
			m_iHtml4EntityA["part"] = (char)8706;
			m_iHtml4EntityA["exist"] = (char)8707;
			m_iHtml4EntityA["empty"] = (char)8709;
			m_iHtml4EntityA["nabla"] = (char)8711;
			m_iHtml4EntityA["isin"] = (char)8712;
			m_iHtml4EntityA["notin"] = (char)8713;
			m_iHtml4EntityA["ni"] = (char)8715;
			m_iHtml4EntityA["prod"] = (char)8719;
			m_iHtml4EntityA["sum"] = (char)8721;
			m_iHtml4EntityA["minus"] = (char)8722;
			m_iHtml4EntityA["lowast"] = (char)8727;
			m_iHtml4EntityA["radic"] = (char)8730;
			m_iHtml4EntityA["prop"] = (char)8733;
			m_iHtml4EntityA["infin"] = (char)8734;
			m_iHtml4EntityA["ang"] = (char)8736;
			m_iHtml4EntityA["and"] = (char)8743;
			m_iHtml4EntityA["or"] = (char)8744;
			m_iHtml4EntityA["cap"] = (char)8745;
			m_iHtml4EntityA["cup"] = (char)8746;
			m_iHtml4EntityA["int"] = (char)8747;
			m_iHtml4EntityA["there4"] = (char)8756;
			m_iHtml4EntityA["sim"] = (char)8764;
			m_iHtml4EntityA["cong"] = (char)8773;
			m_iHtml4EntityA["asymp"] = (char)8776;
			m_iHtml4EntityA["ne"] = (char)8800;
			m_iHtml4EntityA["equiv"] = (char)8801;
			m_iHtml4EntityA["le"] = (char)8804;
			m_iHtml4EntityA["ge"] = (char)8805;
			m_iHtml4EntityA["sub"] = (char)8834;
			m_iHtml4EntityA["sup"] = (char)8835;
			m_iHtml4EntityA["nsub"] = (char)8836;
			m_iHtml4EntityA["sube"] = (char)8838;
			m_iHtml4EntityA["supe"] = (char)8839;
			m_iHtml4EntityA["oplus"] = (char)8853;
			m_iHtml4EntityA["otimes"] = (char)8855;
			m_iHtml4EntityA["perp"] = (char)8869;
			m_iHtml4EntityA["sdot"] = (char)8901;
			m_iHtml4EntityA["lceil"] = (char)8968;
			m_iHtml4EntityA["rceil"] = (char)8969;
			m_iHtml4EntityA["lfloor"] = (char)8970;
			m_iHtml4EntityA["rfloor"] = (char)8971;
			m_iHtml4EntityA["lang"] = (char)9001;
			m_iHtml4EntityA["rang"] = (char)9002;
			m_iHtml4EntityA["loz"] = (char)9674;
			m_iHtml4EntityA["spades"] = (char)9824;
			m_iHtml4EntityA["clubs"] = (char)9827;
			m_iHtml4EntityA["hearts"] = (char)9829;
			m_iHtml4EntityA["diams"] = (char)9830;
			m_iHtml4EntityA["quot"] = (char)34;
			m_iHtml4EntityA["amp"] = (char)38;
			m_iHtml4EntityA["lt"] = (char)60;
			m_iHtml4EntityA["gt"] = (char)62;
			m_iHtml4EntityA["OElig"] = (char)338;
			m_iHtml4EntityA["oelig"] = (char)339;
			m_iHtml4EntityA["Scaron"] = (char)352;
			m_iHtml4EntityA["scaron"] = (char)353;
			m_iHtml4EntityA["Yuml"] = (char)376;
			m_iHtml4EntityA["circ"] = (char)710;
			m_iHtml4EntityA["tilde"] = (char)732;
			m_iHtml4EntityA["ensp"] = (char)8194;
			m_iHtml4EntityA["emsp"] = (char)8195;
			m_iHtml4EntityA["thinsp"] = (char)8201;
			m_iHtml4EntityA["zwnj"] = (char)8204;
			m_iHtml4EntityA["zwj"] = (char)8205;
			m_iHtml4EntityA["lrm"] = (char)8206;
			m_iHtml4EntityA["rlm"] = (char)8207;
			m_iHtml4EntityA["ndash"] = (char)8211;
			m_iHtml4EntityA["mdash"] = (char)8212;
			m_iHtml4EntityA["lsquo"] = (char)8216;
			m_iHtml4EntityA["rsquo"] = (char)8217;
			m_iHtml4EntityA["sbquo"] = (char)8218;
			m_iHtml4EntityA["ldquo"] = (char)8220;
			m_iHtml4EntityA["rdquo"] = (char)8221;
			m_iHtml4EntityA["bdquo"] = (char)8222;
			m_iHtml4EntityA["dagger"] = (char)8224;
			m_iHtml4EntityA["Dagger"] = (char)8225;
			m_iHtml4EntityA["permil"] = (char)8240;
			m_iHtml4EntityA["lsaquo"] = (char)8249;
			m_iHtml4EntityA["rsaquo"] = (char)8250;
			m_iHtml4EntityA["euro"] = (char)8364;
		}
		#endregion parse head

		/// <summary>
		/// Reads up to the EndElement of the current element, recursing into nested elements and
		/// discarding text. Any other node type, including line-break whitespace, throws
		/// ParseException, and if Read runs out of input it just returns.
		/// </summary>
		private void Skip() {
			bool SmartRead = Read();
			while(SmartRead) {
				switch(NodeType) {
					case Reader_NodeType.Text:
					case Reader_NodeType.CDATA:
						SmartRead = Read();
						break;
					case Reader_NodeType.Element:
						Skip();
						SmartRead = Read();
						break;
					case Reader_NodeType.EndElement:
						return;
					default:
						throw new ParseException("Skip()");
				}
			}
		}

		private bool IsEmptyElement {
			get {
				return m_bEmptyElement;
			}
		}

		private Reader_NodeType NodeType {
			get {
				return m_NodeType;
			}
		}

		/// <summary>
		/// Each access assigns the one shared buffer to the current attribute's slice of m_sb; it
		/// is valid only while that tag's text is still in m_sb, which the next Read clears.
		/// </summary>
		private ParseContext AttributeValue {
			get {
				if(m_nAttribute == -1) {
					throw new InvalidOperationException(
						"AttributeValue: firstly move to first attribute.");
				}
				AttrA _cAttrRef = m_Attrs[m_nAttribute];
				m_sbAValueTempA.Assign(m_sb, _cAttrRef.ValueStart, _cAttrRef.ValueLength);
				return m_sbAValueTempA;
			}
		}

		/// <summary>
		/// While attributes are enumerated the name is interned from m_sb; otherwise the current
		/// element's own name is returned.
		/// </summary>
		private Tag LocalName {
			get {
				if(m_bisRef) {
					AttrA _cAttrRef = m_Attrs[m_nAttribute];
					return m_Tags.Intern(m_sb.ToString(_cAttrRef.LocalNameStart, _cAttrRef.LocalNameLength));
				}
				return m_CurrentElement.LocalName;
			}
		}

		/// <summary>
		/// An unprefixed attribute has no namespace, and a prefix missing from the scope throws
		/// ParseException.
		/// </summary>
		private Tag NamespaceURI {
			get {
				if(m_bisRef) {
					AttrA _cAttrRef = m_Attrs[m_nAttribute];
					if(_cAttrRef.PrefixStart == -1) {
						return null;
					}
					Tag resA;
					if(m_dictNamespaces.TryGetValue(m_sb.ToString(
						_cAttrRef.PrefixStart, _cAttrRef.PrefixLength), out resA)) return resA;
					throw new ParseException("Unknown namespace uri.");
				}
				return m_CurrentElement.Namespace;
			}
		}

		/// <summary>
		/// Returns m_sb2, filled by the text readers; it throws for any node that is not text.
		/// </summary>
		private string TextContent {
			get {
				if(m_NodeType != Reader_NodeType.Text
					&& m_NodeType != Reader_NodeType.CDATA
					&& m_NodeType != Reader_NodeType.SignificantWhitespace) {
					throw new InvalidOperationException(
						"TextContent: no text content in current node type.");
				}
				return m_sb2.ToString();
			}
		}

		#region Parsing procedures
		/// <summary>
		/// Offsets into m_sb for a tag name; PrefixStart is -1 when the tag has no prefix.
		/// </summary>
		struct XmlTagAttributeA {
			public int PrefixStart, PrefixLength, LocalNameStart, LocalNameLength;
		}

		bool m_bEmptyElement;
		Reader_NodeType m_NodeType = Reader_NodeType.None;

		/// <summary>
		/// Moves to the next node. If work is pending in m_iOptionalCase it is settled without
		/// reading input; otherwise the tag buffers are cleared and a text, element, end or skipped
		/// node is built from the stream. Dropped input makes it call itself to fetch the next
		/// node. It returns true while a node is current and false when input ends or markup is
		/// malformed.
		/// </summary>
		private bool Read() {
			if(m_NodeType == Reader_NodeType.EndOfFile) {
				return false;
			}

			// Replaying a start tag: its attributes are still in m_Attrs, and the namespace scope
			// was restored by the implied close, so it is applied again before the lookup.
			if(m_iOptionalCase > 0) {
				if(m_iOptionalCase == 1) {
					var pom = m_dictNamespaces;
					setMoment_keepAttributes();
					m_iOptionalCase = 0;

					QualifiedName _fndRef;
					if((_fndRef = m_CurrentElement.FindChild(m_Ref, m_currXmlTagRef)) != null) {
						m_NodeType = Reader_NodeType.Element;
						m_CurrentElement = _fndRef;
						if(m_currXmlTagRef == null && containsSorted(m_aiPcdataEmptyElementsA, m_Ref.Code)) {
							m_bEmptyElement = true;
						}
						if(!m_bEmptyElement) {
							m_StElementsNames.Push(new StElementsNamesA(_fndRef, pom));
						}
						return true;
					}
					// Only the first entry is open: state 1 opens an implied html and state 2 an
					// implied body, each keeping m_iOptionalCase at 1 so the same tag is tried
					// again inside; in state 3 the tag ends the document.
					if(m_StElementsNames.Count == 1) {
						if(m_iState == 1) {
							m_iOptionalCase = 1;
							m_CurrentElement = m_Elements[1];
							m_iState = 2;
							m_StElementsNames.Push(new StElementsNamesA(m_CurrentElement, m_dictNamespaces));
							m_NodeType = Reader_NodeType.Element;
							return true;
						}
						if(m_iState == 2) {
							m_iOptionalCase = 1;
							m_CurrentElement = m_Elements[2];
							m_iState = 3;
							m_StElementsNames.Push(new StElementsNamesA(m_CurrentElement, m_dictNamespaces));
							m_NodeType = Reader_NodeType.Element;
							return true;
						}
						m_StElementsNames.Pop();
						m_CurrentElement = null;
						m_NodeType = Reader_NodeType.EndOfFile;
						return true;
					}
					m_iOptionalCase = 0;
					// The current element may close because of this tag: it is popped, the parent
					// becomes current with an EndElement, and the tag stays pending for the
					// parent. Inside a p, a "<div>" closes the p and is then tried in the p's
					// parent.
					if(optionalEndTagElementAndOpt(true)) {
						m_StElementsNames.Pop();
						StElementsNamesA pTop;
						if(m_StElementsNames.Count > 0) {
							pTop = m_StElementsNames.Peek();
						} else {
							m_NodeType = Reader_NodeType.EndOfFile;
							return true;
						}
						m_iOptionalCase = 1;
						m_CurrentElement = pTop.Name;
						m_dictNamespaces = pTop.Namespaces;
						m_NodeType = Reader_NodeType.EndElement;
						return true;
					}
					// A style or script tag that fits nowhere is dropped, and its next text node
					// will be replaced by "<...>" so the raw content is not added as text.
					if(m_Ref.Code == 769 || m_Ref.Code == 690) {		// style or script
						m_bCleanText = true;
					}
					return Read();
				}

				// Replaying an end tag that did not match the stack top. Each pass pops one
				// element that may close implicitly, until the tag matches the top. For
				// "<ul><li>a</ul>", the li closes first and the ul on the following pass.
				if(m_iOptionalCase == 2) {
					StElementsNamesA pTop;
					if(m_StElementsNames.Count > 0) {
						pTop = m_StElementsNames.Peek();
					} else {
						throw new ParseException("Html parsing exception in ReadEndTag().");
					}
					m_iOptionalCase = 0;
					// Compared by reference, so the names match only when both are the same
					// interned Tag object.
					if((object) m_Ref != (object) pTop.Name.LocalName
						|| (object) m_currXmlTagRef != (object) pTop.Name.Namespace) {
						if(optionalEndTagElementAndOpt(false)) {
							m_iOptionalCase = 2;
						} else {
							m_NodeType = Reader_NodeType.EndElement;
							// An end tag that matches nothing open and closes nothing implicitly
							// is skipped.
							return Read();
						}
					}
					m_StElementsNames.Pop();
					if(m_StElementsNames.Count == 0) {
						m_CurrentElement = null;
						m_NodeType = Reader_NodeType.EndOfFile;
						return true;
					}
					pTop = m_StElementsNames.Peek();
					m_CurrentElement = pTop.Name;
					m_dictNamespaces = pTop.Namespaces;
					m_NodeType = Reader_NodeType.EndElement;
					return true;
				}

				m_iOptionalCase = 0;
				// The path for other positive values: text pending in m_sb2 is reported if the
				// current element accepts it; otherwise the top entry is popped, silently when it
				// has an optional end tag, or as an EndElement otherwise.
				QualifiedName _textRef = m_CurrentElement.FindChild(m_iCode_tagPcdataA, null);
				if(_textRef != null) {
					m_NodeType = m_iOptionalCase == 3 ? Reader_NodeType.Text : Reader_NodeType.CDATA;
					return true;
				}
				StElementsNamesA pPopped;
				if(m_StElementsNames.Count > 0) {
					pPopped = m_StElementsNames.Pop();
				} else {
					throw new ParseException("Invalid Document structure (alreadyRead3).");
				}
				if(containsSorted(m_aiOptionalEndTagElementsA, pPopped.Name.LocalName.Code)) {
					m_XmlLineInfoList.Add(m_Node);
					return Read();
				}
				m_iOptionalCase = 3;
				m_dictNamespaces = pPopped.Namespaces;
				m_CurrentElement = pPopped.Name;
				m_NodeType = Reader_NodeType.EndElement;
				return true;
			}

			// Void and self-closed elements are not pushed, so after one the current element goes
			// back to the stack top.
			if(m_bEmptyElement) {
				if(m_StElementsNames.Count > 0) {
					m_CurrentElement = m_StElementsNames.Peek().Name;
				}
				else throw new ParseException("Exception. Possible invalid document structure.");
			}

			// New input overwrites m_sb, so names and values of the previous tag are no longer
			// available.
			m_nAttribute = -1;
			m_sb.Remove(0, m_sb.Length);
			m_Attrs.Clear();
			m_bEmptyElement = false;

			// After a text node, the character that ended it is already current; m_cCh_isCharRef
			// keeps a '<' that came from "&lt;" from being taken as markup.
			FuncA _funcRetA = m_cCh_isCharRef ? FuncA.EntityChar : FuncA.Char;
			bool _newLinherA = false;
			if(NodeType != Reader_NodeType.Text &&
				NodeType != Reader_NodeType.SignificantWhitespace) {
				_funcRetA = ReadChar(true);
				if(_funcRetA == FuncA.EOF) {
					_newLinherA = true;
				}
			}

			// At end of input nothing open means false; with one or two entries open the top is
			// popped and reported as EndElement, so they close without end tags; with three or
			// more ParseException is thrown.
			if(_newLinherA) {
				if(m_StElementsNames.Count == 0) {
					return false;	// EOF
				}
				if(m_StElementsNames.Count < 3) {
					m_CurrentElement = m_StElementsNames.Pop().Name;
					m_NodeType = Reader_NodeType.EndElement;
					return true;
				}
				throw new ParseException("Unexpected end of html file. Possible invalid document structure.");
			}

			// Position where this node starts; it is added to LineInfos if the node is dropped.
			m_Node = new XmlLineInfoA(m_iRow, m_iCol);

			if(m_cCh != '<' || _funcRetA == FuncA.EntityChar) {
				bool _prRetA = false;
				Reader_NodeType _newType;
				// Text that begins with a line break becomes a run made only of '\r' and '\n';
				// other text runs to the next '<' or line break.
				if(m_cCh == '\r' || m_cCh == '\n') {
					_prRetA = process_Strict_PCDATAText();
					_newType = Reader_NodeType.SignificantWhitespace;
				} else {
					// After an unresolved reference m_cCh is NUL. The text reader stores that NUL
					// first, so it is replaced by "&" and the consumed characters: "&foo bar"
					// stays "&foo bar".
					string _unresolvedA = _funcRetA == FuncA.UnresolvedEntity ? "&" + m_sbEntity.ToString() : null;
					_prRetA = process_Normal_PCDATAText();
					if(_prRetA && _unresolvedA != null) {
						m_sb2.Remove(0, 1);
						m_sb2.Insert(0, _unresolvedA);
					}
					_newType = Reader_NodeType.Text;
				}
				if(_prRetA) {
					m_NodeType = _newType;

					// Text after a dropped style or script tag is replaced by "<...>".
					if(m_bCleanText && m_NodeType == Reader_NodeType.Text) {
						m_sb2.Remove(0, m_sb2.Length);
						m_sb2.Append("<...>");
						m_bCleanText = false;
					}

					// Text where no #PCDATA is allowed is dropped, and its position is recorded
					// only for non-whitespace text.
					if(m_CurrentElement.FindChild(m_iCode_tagPcdataA, null) != null) {
						return true;
					}
					else {
						if(m_NodeType == Reader_NodeType.Text) {
							m_XmlLineInfoList.Add(m_Node);
						}
						return Read();
					}
				} else {
					return false;
				}
			} 

			#region markup
			if(ReadChar(false) == FuncA.EOF) {
				return false;
			}
			if(char.IsLetter(m_cCh) || m_cCh == '/') {

				m_bCleanText = false;
				XmlTagAttributeA _keepStartAttrInfoA;
				if(m_cCh != '/') {
					if(process_XmlTag(out _keepStartAttrInfoA)) {
						string _sElement = m_sb.ToString(_keepStartAttrInfoA.LocalNameStart,
							_keepStartAttrInfoA.LocalNameLength).ToLower();
						// The name is already lower case from process_XmlTag; a Code of 0 marks a
						// tag outside the table, and only the tag itself is dropped, while its
						// content is still read as part of the current element.
						m_Ref = m_Tags.Intern(_sElement);

						if(m_Ref.Code == 0) {
							m_NodeType = Reader_NodeType.Element;
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}

						// The scope in effect before this tag's xmlns attributes; it is restored
						// if the prefix is unbound and is stored with the pushed entry.
						var pom = m_dictNamespaces;
						setMoment_keepAttributes();
						Tag _nsStartA = null;
						// A tag with an unbound prefix is dropped.
						if(_keepStartAttrInfoA.PrefixStart != -1 && !m_dictNamespaces.TryGetValue(
							m_sb.ToString(_keepStartAttrInfoA.PrefixStart, _keepStartAttrInfoA.PrefixLength), out _nsStartA)) {
							m_dictNamespaces = pom;
							m_NodeType = Reader_NodeType.Element;
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}
						m_currXmlTagRef = _nsStartA;

						QualifiedName _fndRef;
						if((_fndRef = m_CurrentElement.FindChild(m_Ref, m_currXmlTagRef)) != null) {
							m_NodeType = Reader_NodeType.Element;
							m_CurrentElement = _fndRef;

							// Only unprefixed void tags are treated as empty.
							if(m_currXmlTagRef == null && containsSorted(m_aiPcdataEmptyElementsA, m_Ref.Code)) {
								m_bEmptyElement = true;
							}

							if(!m_bEmptyElement) {
								m_StElementsNames.Push(new StElementsNamesA(_fndRef, pom));
							}
							return true;
						} else {
							// The same implied html and body steps as in the replay of a start
							// tag, used when the tag is first read.
							if(m_StElementsNames.Count == 1) {
								if(m_iState == 1) {
									m_CurrentElement = m_Elements[1];
									m_iState = 2;
									m_iOptionalCase = 1;
									m_StElementsNames.Push(new StElementsNamesA(m_CurrentElement, m_dictNamespaces));
									m_NodeType = Reader_NodeType.Element;
									return true;
								} 
								else if(m_iState == 2) {
									m_CurrentElement = m_Elements[2];
									m_iState = 3;
									m_iOptionalCase = 1;
									m_StElementsNames.Push(new StElementsNamesA(m_CurrentElement, m_dictNamespaces));
									m_NodeType = Reader_NodeType.Element;
									return true;
								}
								m_StElementsNames.Pop();
								m_CurrentElement = null;
								m_NodeType = Reader_NodeType.EndOfFile;
								return true;
							}

							// The same implicit close as in the replay of a start tag;
							// m_iOptionalCase 1 makes the tag wait for the parent.
							if(optionalEndTagElementAndOpt(true)) {
								m_StElementsNames.Pop();
								StElementsNamesA pTop;
								if(m_StElementsNames.Count > 0) {
									pTop = m_StElementsNames.Peek();
								} else {
									m_NodeType = Reader_NodeType.EndOfFile;
									return true;
								}
								m_iOptionalCase = 1;
								m_CurrentElement = pTop.Name;
								m_dictNamespaces = pTop.Namespaces;
								m_NodeType = Reader_NodeType.EndElement;
								return true;
							} else {
								if(m_Ref.Code == 769 || m_Ref.Code == 690) {		// style or script
									m_bCleanText = true;
								}
								// the tag has no place in the structure at this point
								m_NodeType = Reader_NodeType.Element;
								return Read();
							}
						}
					}
					else {
						m_NodeType = Reader_NodeType.Element;
						m_XmlLineInfoList.Add(m_Node);
						return Read();
					}
				}
				else {	//end tag
					// End tags are read without changing case, so the name is lowercased here
					// before interning.
					if(process_XmlTagA(out _keepStartAttrInfoA)) {
						string _sTagA = m_sb.ToString(_keepStartAttrInfoA.LocalNameStart,
							_keepStartAttrInfoA.LocalNameLength).ToLower();
						m_Ref = m_Tags.Intern(_sTagA);
						m_NodeType = Reader_NodeType.EndElement;

						// Unknown or unbound end tags are dropped, as are end tags of void
						// elements.
						if(m_Ref.Code == 0) {
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}
						Tag _nsEndA = null;
						if(_keepStartAttrInfoA.PrefixStart != -1 && !m_dictNamespaces.TryGetValue(m_sb.ToString
							(_keepStartAttrInfoA.PrefixStart, _keepStartAttrInfoA.PrefixLength), out _nsEndA)) {
							m_NodeType = Reader_NodeType.EndElement;
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}
						m_currXmlTagRef = _nsEndA;

						// empty elements have no end tag in the structure
						if(containsSorted(m_aiPcdataEmptyElementsA, m_Ref.Code)) {
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}

						StElementsNamesA pTop ;
						if(m_StElementsNames.Count > 0) {
							pTop = m_StElementsNames.Peek();
						} else {
							throw new ParseException("Html parsing exception in ReadEndTag().");
						}

						// A name or namespace that differs from the innermost open element either
						// closes elements implicitly through the replay of end tags or is skipped.
						if((object) m_Ref != (object) pTop.Name.LocalName	// LocalName
							|| (object) m_currXmlTagRef != (object)
							pTop.Name.Namespace)	// NamespaceURI
						{
							if(optionalEndTagElementAndOpt(false)) {
								m_iOptionalCase = 2;
							} else {
								m_NodeType = Reader_NodeType.EndElement;
								return Read();
							}
						}
						m_StElementsNames.Pop();

						// Closing the last open element ends the document.
						if(m_StElementsNames.Count == 0) {
							m_CurrentElement = null;
							m_NodeType = Reader_NodeType.EndOfFile;
							return true;
						}
						pTop = m_StElementsNames.Peek();
						m_CurrentElement = pTop.Name;
						m_dictNamespaces = pTop.Namespaces;
						m_NodeType = Reader_NodeType.EndElement;
						return true;
					}
					else {
						// NUL means the input ended inside the end tag; any other malformed end
						// tag has been consumed up to its '>' and is skipped.
						if(m_cCh == 0) {
							throw new ParseException("Unexpected end of html file.");
						}

						m_NodeType = Reader_NodeType.EndElement;
						m_XmlLineInfoList.Add(m_Node);
						return Read();
					}
				}
			} 
			#endregion
			else if(m_cCh == '!') {
				if(ReadChar(false) == FuncA.EOF) return false;

				if(m_cCh == '-') {
					if(process_Comment()) return Read();
					throw new ParseException("Unexpected end of comment section in html");
				} else if(m_cCh == '[') {
					// A CDATA section becomes one node where text is allowed, and m_CurrentElement
					// then points at the #PCDATA schema node; elsewhere it is dropped.
					if(process_CDATA()) {
						QualifiedName textNode = m_CurrentElement.FindChild(m_iCode_tagPcdataA, null);
						if(textNode != null) {
							m_CurrentElement = textNode;
							m_NodeType = Reader_NodeType.CDATA;
							return true;
						}
						else {
							m_XmlLineInfoList.Add(m_Node);
							return Read();
						}
					} else {
						// A "<![" that is not CDATA is skipped up to the next '>' or '<'.
						if(!(m_cCh == '>' || m_cCh == '<')) {
							do {
								if(((m_cCh == '>') || (m_cCh == '<')) ||
									(ReadChar(false) == FuncA.EOF)) break;
							} while(true);
						}
						m_NodeType = Reader_NodeType.None;
						m_XmlLineInfoList.Add(m_Node);
						return Read();
					}
				} else if(process_Normal_PCDATAText()) {
					m_NodeType = Reader_NodeType.Text;
					if(m_sb2.Length == 0) {
						return Read();
					}
					if(m_CurrentElement.FindChild(m_iCode_tagPcdataA, null) != null) {
						m_sb2.Insert(0, "<!");
						return true;
					}
					return Read();
				} else {
					return false;
				}
			}

			while(m_cCh != '>' && m_cCh != 0) ReadChar(false);
			m_NodeType = Reader_NodeType.None;
			m_XmlLineInfoList.Add(m_Node);
			return Read();
		}

		/// <summary>
		/// Decides whether the currently open element may be closed implicitly by the tag just read.
		/// </summary>
		/// <param name="strict">true for a start tag checked against the current element,
		/// false for an end tag checked against the top of the element stack</param>
		/// <returns>true if the open element can be closed</returns>
		private bool optionalEndTagElementAndOpt(bool strict) {
			// Both guards throw when an implicit close would repeat on colgroup or html while its
			// flag is still set. A start tag is checked against the current element, an end tag
			// against the stack top. The default cases are reached only if a code is added to the
			// optional table without a matching case here.
			int _closerIdxA = m_Ref.Code;
			if(_closerIdxA == 169 /* colgroup */ && m_bColspanWidthValRequired) {
				throw new ParseException("colgroup element: can't resolve optional end tag.");
			}
			if(_closerIdxA == 337 /* html */ && m_bheadNodeRead) {
				throw new ParseException("head element: can't resolve optional end tag.");
			}

			if(strict) {
				int _openerIdxA = m_CurrentElement.LocalName.Code;
				// Elements outside the optional table never close implicitly.
				if(!containsSorted(m_aiOptionalEndTagElementsA, _openerIdxA)) {
					return false;
				}

				switch(_openerIdxA) {
					case 74:	// body
						return false;
					case 169:	// colgroup
						m_bColspanWidthValRequired = true;
						return true;
					case 202:	// dd
					case 223:	// dt
						if(_closerIdxA == 223 || _closerIdxA == 202)
							return true;
						return false;
					case 337:	// html
						// html closes before a tag the body slot accepts, which lets the replay
						// open an implied body.
						if(m_Elements[2].FindChild(m_Ref, m_currXmlTagRef) != null) {
							m_bheadNodeRead = true;
							return true;
						}
						return false;
					case 348:	// head
						return false;
					case 439:	// li
						if(_closerIdxA == 439)
							return true;
						return false;
					case 555:	// option
						if(_closerIdxA == 555 || _closerIdxA == 554)
							return true;
						return false;
					case 564:	// p
						// A p closes before any block element, so "<p>a<div>" closes the p while
						// "<p>a<b>" does not.
						if(containsSorted(m_aiBlockElementsA, _closerIdxA))
							return true;
						return false;
					case 799:	// td
						// A td closes before another td or a tbody.
						if(_closerIdxA == 799 || _closerIdxA == 821)
							return true;
						return false;
					case 800:	// tfoot
					case 816:	// thead
						if(_closerIdxA == 816
							|| _closerIdxA == 800
							|| _closerIdxA == 821
							|| _closerIdxA == 799
							|| _closerIdxA == 815
							|| _closerIdxA == 817)
							return true;
						return false;
					case 815:	// th
						if(_closerIdxA == 817 || _closerIdxA == 799)
							return true;
						return false;
					case 817:	// tr
						if(_closerIdxA == 815 || _closerIdxA == 799)
							return true;
						return false;
					case 821:	// tbody
						if(_closerIdxA == 821
							|| _closerIdxA == 815
							|| _closerIdxA == 817
							|| _closerIdxA == 799)
							return true;
						return false;
					default:
						throw new ParseException("Unknown optional end tag element.");
				}
			}
			else {
				// End-tag rules: an unmatched "</head>" closes html or body, "</dl>" closes dd and
				// dt, "</ul>", "</ol>", "</dir>" and "</menu>" close li, "</table>" closes table
				// cells and rows, and a p closes before any unmatched end tag.
				int _openerIdxA = m_StElementsNames.Peek().Name.LocalName.Code;
				if(!containsSorted(m_aiOptionalEndTagElementsA, _openerIdxA)) {
					return false;
				}

				switch(_openerIdxA) {
					case 74:	// body
					case 337:	// html
						if(_closerIdxA == 348)
							return true;
						return false;
					case 169:	// colgroup
						m_bColspanWidthValRequired = true;
						return true;
					case 202:	// dd
					case 223:	// dt
						if(_closerIdxA == 221)
							return true;
						return false;
					case 348:	// head
						return false;
					case 439:	// li
						if(_closerIdxA == 831
							|| _closerIdxA == 523
							|| _closerIdxA == 214
							|| _closerIdxA == 489)
							return true;
						return false;
					case 555:	// option
						if(_closerIdxA == 554 || _closerIdxA == 693)
							return true;
						return false;
					case 564:	// p
						return true;
					case 799:	// td
					case 815:	// th
					case 817:	// tr
						if(_closerIdxA == 780)
							return true;
						return false;
					case 800:	// tfoot
					case 816:	// thead
						if(_closerIdxA == 780 || _closerIdxA == 821)
							return true;
						return false;
					case 821:	// tbody
						if(_closerIdxA == 780)
							return true;
						return false;
					default:
						throw new ParseException("Unknown optional end tag element.");
				}
			}
		}

		/// <summary>
		/// Scans the current tag's attributes for prefixed "xmlns:" declarations. The first one
		/// copies the dictionary so the outer scope stays unchanged, then each binds its lowercased
		/// prefix to the interned value, so &lt;svg xmlns:x="urn:a"&gt; binds "x". A plain xmlns
		/// attribute has no prefix and binds nothing.
		/// </summary>
		private void setMoment_keepAttributes() {
			bool _xmlnsFndA = false;

			foreach(AttrA _tmp in m_Attrs) {
				if(_tmp.PrefixStart != -1 && m_sb.ToString(_tmp.PrefixStart, _tmp.PrefixLength) == "xmlns") {
					if(!_xmlnsFndA) {
						_xmlnsFndA = true;
						m_dictNamespaces = new Dictionary<string, Tag>(m_dictNamespaces);
					}
					m_dictNamespaces[m_sb.ToString(_tmp.LocalNameStart, _tmp.LocalNameLength)] =
						m_Tags.Intern(m_sb.ToString(_tmp.ValueStart, _tmp.ValueLength));
				}
			}
		}
		#endregion parsing procedures

		/// <summary>
		/// Narrows the range from and to until one index is left, and needs a non-empty ascending
		/// array. Looking up 564 in the optional table: middle index 7 holds 555, so from becomes
		/// 8; index 11 holds 815, so to becomes 11; then index 9 holds 799, so to becomes 9; index
		/// 8 holds 564, so to becomes 8 and the result is true.
		/// </summary>
		private static bool containsSorted(int[] _arr, int _iCodeA) {
			int _idxFromA = 0,
				_idxToA = _arr.Length - 1, _idxRelA;

			while(_idxFromA != _idxToA) {
				if(_arr[_idxRelA = (_idxFromA + _idxToA) >> 1] < _iCodeA) {
					_idxFromA = _idxRelA + 1;
				} else {
					_idxToA = _idxRelA;
				}
			}
			return _arr[_idxFromA] == _iCodeA;
		}

		/// <summary>
		/// Set when a style or script tag is dropped; the next text node is then replaced by
		/// "&lt;...&gt;" and the flag cleared, and any following tag also clears it.
		/// </summary>
		bool m_bCleanText;

		/// <summary>
		/// During a replay (m_iOptionalCase not 0) there are no attributes for the implied element,
		/// so it returns false; on any other node that is not an element it throws.
		/// </summary>
		private bool MoveToFirstAttribute() {
			if(NodeType == Reader_NodeType.Element && m_iOptionalCase == 0) {
				m_bisRef = true;
				if(m_Attrs.Count > 0) {
					m_nAttribute = 0;
					return true;
				} else {
					m_nAttribute = -1;
					return false;		// no attributes
				}

			} else if(m_iOptionalCase != 0) {
				return false;
			}
			throw new InvalidOperationException("MoveToFirstAttribute NodeType isn't Element.");
		}

		/// <summary>
		/// At the last attribute, m_bisRef is cleared so LocalName and NamespaceURI describe the
		/// element again; calling it while not on an attribute throws.
		/// </summary>
		private bool MoveToNextAttribute() {
			if(m_nAttribute != -1) {
				if(m_Attrs.Count > m_nAttribute + 1) {
					m_nAttribute++;
					return true;
				} else {
					m_bisRef = false;
					m_nAttribute = -1;
					return false;
				}
			} else {
				throw new InvalidOperationException("MoveToNextAttribute()");
			}
		}

		#region charcode parser
		/// <summary>
		/// m_cCh is the current character and NUL at end of input. m_cCh_isCharRef is true when it
		/// came from a reference. m_cKeptA and m_bKeptA hold one character that getEntityA pushed
		/// back.
		/// </summary>
		char m_cCh;
		bool m_cCh_isCharRef;
		StringBuilder m_sbEntity;
		char m_cKeptA;
		bool m_bKeptA;

		/// <summary>
		/// Takes the pushed-back character first and does not count it again in the column. A '\n'
		/// moves to the next row with column 1. With entityIncluded a '&amp;' starts reference
		/// decoding: a resolved reference returns EntityChar with the decoded character current,
		/// and a failed one returns UnresolvedEntity.
		/// </summary>
		private FuncA ReadChar(bool entityIncluded) {
			m_cCh = m_bKeptA ? m_cKeptA : m_HtmlStreamParserHandle.ReadChar();
			m_cCh_isCharRef = false;

			if(m_bKeptA)
				m_bKeptA = false;
			else if(m_cCh != '\n')
				m_iCol++;
			else {
				m_iCol = 1;
				m_iRow++;
			}
			if(entityIncluded && m_cCh == '&') {
				if(!getEntityA())
					return FuncA.UnresolvedEntity;
				m_cCh_isCharRef = true;
				return FuncA.EntityChar;
			}
			if(m_cCh == 0)
				return FuncA.EOF;
			return FuncA.Char;
		}

		/// <summary>
		/// Resolves the reference after '&amp;'. On success m_cCh holds the decoded character. On
		/// failure m_cCh is NUL and m_sbEntity holds the characters consumed, so callers can write
		/// back "&amp;" followed by that text. A named reference that ends on a character other
		/// than ';' leaves that character to the next ReadChar.
		/// </summary>
		private bool getEntityA() {
			m_sbEntity.Remove(0, m_sbEntity.Length);
			ReadChar(false);

			if(m_cCh == '#') {
				m_sbEntity.Append(m_cCh);
				// Read straight from the stream, so this character does not advance the column.
				m_cCh = m_HtmlStreamParserHandle.ReadChar();

				int _fl = 0;
				bool _eofFound;

				if(m_cCh == 'x' || m_cCh == 'X') {

					m_sbEntity.Append(m_cCh);
					_eofFound = true;
					while(_eofFound) {
						// The loop stops once the value exceeds 0xFFFF; the current character is
						// then a digit rather than ';', so the reference fails.
						if(_fl > 0xFFFF) {
							break;		// out of range
						}

						ReadChar(false);
						switch(m_cCh) {
							case '0':
							case '1':
							case '2':
							case '3':
							case '4':
							case '5':
							case '6':
							case '7':
							case '8':
							case '9':
								m_sbEntity.Append(m_cCh);
								// Each hex digit adds four bits. For example, "&#x41;" gives 0x41,
								// which is 65, the character 'A'.
								_fl = (_fl << 4) + m_cCh - 48;
								break;
							case 'a':
							case 'b':
							case 'c':
							case 'd':
							case 'e':
							case 'f':
								m_sbEntity.Append(m_cCh);
								// Lower-case hex digits count from 10, so 'a' adds 10 and 'f' adds
								// 15.
								_fl = (_fl << 4) + m_cCh - 97 + 10;
								break;
							case 'A':
							case 'B':
							case 'C':
							case 'D':
							case 'E':
							case 'F':
								m_sbEntity.Append(m_cCh);
								_fl = (_fl << 4) + m_cCh - 65 + 10;
								break;
							default:
								if(m_cCh != ';') {
									m_sbEntity.Append(m_cCh);
								}
								_eofFound = false;
								break;
						}
					}
					// Only ';' completes the reference; "&#x41 " fails, and the space has already
					// been added to m_sbEntity, so it is written back along with the rest.
					if(m_cCh == ';') {
						m_cCh = (char)_fl;
						return true;
					} else {
						m_cCh = '\0';
						return false;
					}
				} else {
					_eofFound = true;
					while(true) {
						switch(m_cCh) {
							case '0':
							case '1':
							case '2':
							case '3':
							case '4':
							case '5':
							case '6':
							case '7':
							case '8':
							case '9':
								m_sbEntity.Append(m_cCh);
								// Decimal digits, for example "&#233;" gives 233, the character
								// 'é'.
								_fl = _fl * 10 + m_cCh - 48;
								break;
							default:
								if(m_cCh != ';') {
									m_sbEntity.Append(m_cCh);
								}
								_eofFound = false;
								break;
						}
						// The check follows each digit, so a value above 0xFFFF stops at the digit
						// that caused it and fails.
						if(_fl > 0xFFFF || !_eofFound)
							break;
						ReadChar(false);
					}
					if(m_cCh == ';') {
						m_cCh = (char)_fl;
						return true;
					} else {
						m_cCh = '\0';
						return false;
					}
				}
			}
			// no '#' present
			while(true) {
				// Collects letters and digits, stopping at eight characters or at the first other
				// character. "&amp;" collects "amp" and resolves it at the ';'.
				if(char.IsLetterOrDigit(m_cCh)) {
					m_sbEntity.Append(m_cCh);
					ReadChar(false);
				}
				if(m_sbEntity.Length == 8 || !char.IsLetterOrDigit(m_cCh))
					break;
			}
			if(m_cCh == ';') {
				char _resultsA;
				if(m_iHtml4EntityA.TryGetValue(m_sbEntity.ToString(), out _resultsA)) {
					m_cCh = _resultsA;
					return true;
				}
			}
			// On failure a ';' is kept in m_sbEntity so it is written back; any other character is
			// pushed back for the next ReadChar, so "&nbsp x" keeps its space.
			if(m_cCh == ';') {
				m_sbEntity.Append(m_cCh);
			} else {
				m_cKeptA = m_cCh;
				m_bKeptA = true;
			}
			m_cCh = '\0';
			return false;
		}
		#endregion charref
		#region XmlTag
		/// <summary>
		/// Moves past whitespace so that the first non-whitespace character is current; it returns
		/// false only at end of input and does not read at all when the current character is not
		/// whitespace.
		/// </summary>
		bool skipEmptyListA() {
			if(char.IsWhiteSpace(m_cCh)) {
				do {
					if(ReadChar(false) == FuncA.EOF)
						return false;
					if(!char.IsWhiteSpace(m_cCh))
						break;
				} while(true);
			}
			return true;
		}

		/// <summary>
		/// Entered with the first name character current. It writes the lowercased name into m_sb,
		/// then for each attribute a space, the lowercased name, '=' and the value, storing offsets
		/// in _result and m_Attrs. "/&gt;" sets m_bEmptyElement. It returns false at end of input
		/// or on malformed markup, and a '&lt;' among the attributes also sets NodeType to Text;
		/// callers drop a tag on false.
		/// </summary>
		bool process_XmlTag(out XmlTagAttributeA _result) {
			_result = new XmlTagAttributeA();
			bool _parsingbTag = true;
			bool _strt_w_namespace = false;

			m_sb.Append(char.ToLower(m_cCh));

			while(_parsingbTag) {
				if(ReadChar(false) == FuncA.EOF)
					return false;

				if(char.IsLetterOrDigit(m_cCh) || m_cCh == '-' || m_cCh == '_') {
					m_sb.Append(char.ToLower(m_cCh));
				} else if(m_cCh == ':' && !_strt_w_namespace) {
					// Only the first colon starts a local name; a second colon falls to the
					// failure branch.
					_result.PrefixStart = 0;
					_result.PrefixLength = m_sb.Length;
					_strt_w_namespace = true;

					m_sb.Append(char.ToLower(m_cCh));

					if(ReadChar(false) == FuncA.EOF)
						return false;

					if(char.IsLetter(m_cCh) || m_cCh == '_') {
						_result.LocalNameStart = m_sb.Length;
						m_sb.Append(char.ToLower(m_cCh));
					} else {
						return false;
					}
				} else if(char.IsWhiteSpace(m_cCh) || m_cCh == '>' || m_cCh == '/') {
					if(_strt_w_namespace) {
						_result.LocalNameLength = m_sb.Length - _result.LocalNameStart;
						m_sb.Append(char.ToLower(m_cCh));
					} else {
						_result.PrefixStart = -1;		// no namespace prefix
						_result.LocalNameStart = 0;
						_result.LocalNameLength = m_sb.Length; // length of element/localname
					}
					if(char.IsWhiteSpace(m_cCh)) {
						_parsingbTag = false;
					} else if(m_cCh == '>') {
						return true;
					} else {
						// A '/' after the name must be followed by '>', as in "<br/>".
						if(ReadChar(false) == FuncA.EOF) { return false; }
						if(m_cCh == '>') {
							m_bEmptyElement = true;
							return true;
						}
						return false;
					}
				}
				else {
					return false;
				}
			}
			/* attribute section */
			while(true) {
				if(!skipEmptyListA()) return false;

				if(m_cCh == '<') {
					m_NodeType = Reader_NodeType.Text;
					return false;
				}
				else if(m_cCh == '>') {
					return true;
				}
				else if(m_cCh == '/') {
					if(ReadChar(false) == FuncA.EOF)
						return false;
					if(m_cCh == '>') {
						m_bEmptyElement = true;
						return true;
					}
					else {
						return false;
					}
				}
				else {
					// The space keeps names and values in m_sb apart; _l marks where this
					// attribute's name starts.
					m_sb.Append(' ');
					if(!skipEmptyListA()) return false;

					AttrA _result_2A;
					_result_2A = new AttrA();
					_strt_w_namespace = false;

					int _l = m_sb.Length;

					if(char.IsLetter(m_cCh) || m_cCh == '_') {
						m_sb.Append(char.ToLower(m_cCh));
					} else {
						// An attribute that does not begin with a letter or '_' is passed to
						// attrEndCheckA, which reads past it.
						if(!attrEndCheckA()) {
							return false;
						}
					}

					bool _lcharAddA = false;
					_parsingbTag = true;
					// for attribute name
					while(_parsingbTag) {
						if(ReadChar(false) == FuncA.EOF) {
							return false;
						}
						if(char.IsLetterOrDigit(m_cCh) || m_cCh == '-' || m_cCh == '_') {
							m_sb.Append(char.ToLower(m_cCh));
						} else if(m_cCh == ':' && !_strt_w_namespace) {
							_result_2A.PrefixStart = _l;
							_result_2A.PrefixLength = m_sb.Length - _result_2A.PrefixStart;
							_strt_w_namespace = true;

							m_sb.Append(char.ToLower(m_cCh));

							if(ReadChar(false) == FuncA.EOF) {
								return false;
							}
							if(char.IsLetter(m_cCh) || m_cCh == '_') {
								_result_2A.LocalNameStart = m_sb.Length;
								m_sb.Append(char.ToLower(m_cCh));
							} else {
								if(!attrEndCheckA()) {
									return false;
								}
								_parsingbTag = false;
								_lcharAddA = true;
							}
						} else if(char.IsWhiteSpace(m_cCh) || m_cCh == '=' || m_cCh == '>') {
							if(_strt_w_namespace) {
								_result_2A.LocalNameLength = m_sb.Length - _result_2A.LocalNameStart;
								m_sb.Append(char.ToLower(m_cCh));
							} else {
								_result_2A.PrefixStart = -1;	// prefix is not present
								_result_2A.LocalNameStart = _l;
								_result_2A.LocalNameLength = m_sb.Length - _result_2A.LocalNameStart;
							}
							_parsingbTag = false;
						} else {
							if(!attrEndCheckA()) {
								return false;
							}
							_parsingbTag = false;
							_lcharAddA = true;
						}
					}

					if(!_lcharAddA) {

						if(!skipEmptyListA()) {
							return false;
						}

						if(m_cCh != '=') {
							// attribute empty - like noshade in hr element
							_result_2A.ValueStart = m_sb.Length;
							_result_2A.ValueLength = 0;	// attr empty
							m_Attrs.Add(_result_2A);
						} else {
							m_sb.Append(m_cCh);

							if(ReadChar(false) == FuncA.EOF)
								return false;

							if(!skipEmptyListA())
								return false;

							_result_2A.ValueStart = m_sb.Length;
							char _valueBounderA;
							// An unquoted value ends at whitespace or '>', a quoted one at its
							// matching quote; ValueStart is moved past an opening quote so the
							// quote is not part of the value.
							if(m_cCh != '"' && m_cCh != '\'') {
								_valueBounderA = ' ';
							} else {
								_valueBounderA = m_cCh;
								_result_2A.ValueStart++;
							}

							m_sb.Append(m_cCh);	// starting char of the value

							// for value
							FuncA _valueFuncA;
							_parsingbTag = true;
							while(_parsingbTag) {
								// References inside values are resolved as well, so
								// title="a&amp;b" gives "a&b"; an unresolved one is written back
								// as "&" and its characters.
								if((_valueFuncA = ReadChar(true)) == FuncA.Char) {
									if(_valueBounderA == ' ') {
										if(char.IsWhiteSpace(m_cCh) || m_cCh == '>') {
											_parsingbTag = false;
											_result_2A.ValueLength = m_sb.Length - _result_2A.ValueStart;
											m_Attrs.Add(_result_2A);
											continue;
										} else {
											m_sb.Append(m_cCh);
										}
									} else if(m_cCh !=
										_valueBounderA) {
										m_sb.Append(m_cCh);
									} else {
										_parsingbTag = false;
										_result_2A.ValueLength = m_sb.Length - _result_2A.ValueStart;
										m_Attrs.Add(_result_2A);
										if(_valueBounderA != ' ') {
											m_sb.Append(m_cCh);
										}
									}
								} else if(_valueFuncA == FuncA.EntityChar) {
									m_sb.Append(m_cCh);
								} else if(_valueFuncA == FuncA.UnresolvedEntity) {
									m_sb.Append('&');
									m_sb.Append(m_sbEntity);
								} else return false;
							}
							// Moves past the closing quote or the ending whitespace, so the loop
							// starts on the next character; a '>' is left current so the loop can
							// end the tag.
							if(m_cCh != '>')
								ReadChar(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads an end tag's name with '/' current, keeping its case. Only a space or '&gt;' ends
		/// the name, and any other character that is not part of a name throws ParseException.
		/// After the name and spaces, anything but '&gt;' is skipped up to '&gt;' and false
		/// returned, so "&lt;/p x&gt;" is dropped instead of closing p.
		/// </summary>
		bool process_XmlTagA(out XmlTagAttributeA _result) {
			_result = new XmlTagAttributeA();
			bool _parsingbTag = true;
			bool _strt_w_namespace = false;

			while(_parsingbTag) {
				if(ReadChar(false) == FuncA.EOF)
					return false;

				if(char.IsLetterOrDigit(m_cCh) || m_cCh == '-' || m_cCh == '_') {
					m_sb.Append(m_cCh);
				} else if(m_cCh == ':' && !_strt_w_namespace) {
					_result.PrefixStart = 0;
					_result.PrefixLength = m_sb.Length;
					_strt_w_namespace = true;

					m_sb.Append(m_cCh);

					if(ReadChar(false) == FuncA.EOF)
						return false;

					if(char.IsLetter(m_cCh) || m_cCh == '_') {
						_result.LocalNameStart = m_sb.Length;
						m_sb.Append(m_cCh);
					} else {
						return false;
					}
				} else if(m_cCh == ' ' || m_cCh == '>') {
					if(_strt_w_namespace) {
						_result.LocalNameLength = m_sb.Length - _result.LocalNameStart;
						m_sb.Append(m_cCh);
					} else {
						_result.PrefixStart = -1;		// no namespace value
						_result.LocalNameStart = 0;
						_result.LocalNameLength = m_sb.Length; // length of element/localname
					}
					if(m_cCh == ' ') {
						_parsingbTag = false;
					} else if(m_cCh == '>') {
						return true;
					}
				} else {
					throw new ParseException("Invalid end tag.");
				}
			}
			if(!skipEmptyListA()) return false;

			if(m_cCh == '>') return true;

			while(m_cCh != 0 && m_cCh != '>') ReadChar(false);
			return false;
		}

		/// <summary>
		/// Reads past a malformed attribute, and its value if there is one, without creating an
		/// m_Attrs entry, though characters it reads may still be appended to m_sb. It returns true
		/// when the tag ends with '&gt;' or "/&gt;" or when the value ends, and false at end of
		/// input.
		/// </summary>
		bool attrEndCheckA() {
			if(m_cCh == '>') return true;

			while(true) {
				if(ReadChar(false) == FuncA.EOF) return false;
				if(m_cCh == '=') break;
				else if(m_cCh == '/') {
					if(ReadChar(false) == FuncA.EOF)
						return false;
					if(m_cCh == '>') {
						return true;
					} else {
						m_sb.Append('/');
						m_sb.Append(m_cCh);
					}
				} else if(m_cCh == '>') {
					return true;	// exit, attr is alone in this tag
				}
			}
			if(!skipEmptyListA()) return false;

			char _attributeValue_StartEndCh;
			if(m_cCh != '"' && m_cCh != '\'') {
				_attributeValue_StartEndCh = ' ';
			} else {
				_attributeValue_StartEndCh = m_cCh;
			}
			while(true) {
				if(ReadChar(false) == FuncA.EOF) {
					return false;
				}
				if(m_cCh == '/') {
					if(ReadChar(false) == FuncA.EOF)
						return false;
					if(m_cCh == '>') {
						return true;
					} else {
						m_sb.Append('/');
						m_sb.Append(m_cCh);
					}
				} else if(m_cCh == '>') {
					return true;	// text is not stored...
				}
				if(m_cCh == _attributeValue_StartEndCh)
					break;
				m_sb.Append(m_cCh);
			}
			m_sb.Append(m_cCh);
			ReadChar(false);
			return true;
		}
		#endregion xml tag
		#region CDATA
		/// <summary>
		/// Entered with '[' current; the next six characters must complete "[CDATA[", and a '&lt;'
		/// or '&gt;' among them fails at once. Text is then collected until a '&gt;' preceded by
		/// two or more ']', and the last two are removed: "a]]&gt;" gives "a" and "]]]&gt;" gives
		/// "]". References are not resolved here.
		/// </summary>
		private bool process_CDATA() {
			m_sb2.Remove(0, m_sb2.Length);
			m_sbTemp.Remove(0, m_sbTemp.Length);
			m_sbTemp.Append(m_cCh);

			for(int x = 0; x < 6; x++) {
				if(ReadChar(false) == FuncA.Char) {
					if(m_cCh == '>' || m_cCh == '<') return false;
					m_sbTemp.Append(m_cCh);
				} else {
					return false;
				}
			}
			if(m_sbTemp.ToString() != "[CDATA[")
				return false;

			int pom = 0;
			while(true) {
				if(ReadChar(false) != FuncA.Char)
					break;
				switch(m_cCh) {
					case '>':
						if(pom > 1) {
							m_sb2.Remove(m_sb2.Length - 2, 2);
							return true;
						} else {
							m_sb2.Append(m_cCh);
							pom = 0;
						}
						break;
					case ']':
						m_sb2.Append(m_cCh);
						pom++;
						break;
					default:
						m_sb2.Append(m_cCh);
						pom = 0;
						break;
				}
			}
			return false;
		}
		#endregion CDATA
		#region Text
		/// <summary>
		/// True when the last text read by process_Normal_PCDATAText held only whitespace;
		/// processElement passes it on with the text.
		/// </summary>
		bool m_bTextIsWhitespace;

		/// <summary>
		/// Reads text up to the next '&lt;' character or line break.
		/// </summary>
		/// <returns>false at the end of the stream</returns>
		bool process_Normal_PCDATAText() {
			// The current character starts the text unconditionally. The text stops with a literal
			// '<', '\n' or '\r' current for the next Read, while a '<' from "&lt;" stays in the
			// text; at end of input it returns false and the collected text is not reported.
			m_sb2.Remove(0, m_sb2.Length);
			m_sb2.Append(m_cCh);
			m_bTextIsWhitespace = char.IsWhiteSpace(m_cCh);

			while(true) {
				FuncA _funcRetVal = ReadChar(true);
				switch(_funcRetVal) {
					case FuncA.Char:
						if(m_cCh == '<' || m_cCh == '\n' || m_cCh == '\r') {
							return true;
						}
						if(!char.IsWhiteSpace(m_cCh)) {
							m_bTextIsWhitespace = false;
						}
						m_sb2.Append(m_cCh);
						break;
					case FuncA.EntityChar:
						if(!char.IsWhiteSpace(m_cCh)) {
							m_bTextIsWhitespace = false;
						}
						m_sb2.Append(m_cCh);
						break;
					case FuncA.UnresolvedEntity:
						m_sb2.Append('&');
						m_sb2.Append(m_sbEntity);

						break;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Collects a run of '\r' and '\n' that begins with the current character, and returns true
		/// at the first other character, which stays current and may come from a reference.
		/// </summary>
		bool process_Strict_PCDATAText() {
			m_sb2.Remove(0, m_sb2.Length);
			m_sb2.Append(m_cCh);

			while(true) {

				FuncA _funcRetA = ReadChar(true);
				switch(_funcRetA) {
					case FuncA.Char:
					case FuncA.EntityChar:
						if(m_cCh != '\n' && m_cCh != '\r') {
							return true;
						} else {
							m_sb2.Append(m_cCh);
						}
						break;
					case FuncA.EOF:
						return false;
				}
			}
		}
		#endregion Text
		#region Comment
		/// <summary>
		/// Entered on the first '-'. A second '-' must follow, and the comment ends at a '&gt;'
		/// preceded by two or more '-'; "&lt;!-- a -- b --&gt;" ends only at the final "--&gt;".
		/// </summary>
		private bool process_Comment() {

			int _fl = 0;
			if(ReadChar(false) != FuncA.Char || m_cCh != '-') return false;

			m_NodeType = Reader_NodeType.None;
			while(true) {
				if(ReadChar(false) != FuncA.Char) {
					break;
				}
				switch(m_cCh) {
					case '-':
						_fl++;
						break;
					case '>':
						if(_fl > 1) {
							return true;
						} else {
							_fl = 0;
							break;
						}
					default:
						_fl = 0;
						break;
				}
			}
			return false;
		}
		#endregion Comment
		#region DOCTYPE (unparsed)
		/// <summary>
		/// Entered on 'd' or 'D'; the next seven characters, lowercased, must make "doctype " with
		/// a literal space, after which everything up to the first '&gt;' is skipped unparsed.
		/// </summary>
		bool process_DOCTYPE() {
			m_sbTemp.Remove(0, m_sbTemp.Length);
			m_sbTemp.Append('d');

			for(int x = 0; x < 7; x++) {
				if(ReadChar(false) != FuncA.Char)
					return false;
				m_sbTemp.Append(char.ToLower(m_cCh));
			}
			if(m_sbTemp.ToString() != "doctype ") return false;

			while(true) {
				FuncA _funcRetA = ReadChar(false);
				switch(_funcRetA) {
					case FuncA.Char:
						if(m_cCh == '>') return true;
						continue;
				}
				break;
			}
			return false;
		}
		#endregion DOCTYPE
		#region XML header
		/// <summary>
		/// Skips to the first '&gt;'; the declaration's content, including any encoding it names,
		/// is not used.
		/// </summary>
		bool process_XmlHeaderSection() {
			m_sbTemp.Remove(0, m_sbTemp.Length);
			while(true) {
				if(ReadChar(false) == FuncA.Char) {
					if(m_cCh == '>') return true;
				} else break;
			}
			return false;
		}
		#endregion
		#region interface implementation
		/// <summary>
		/// Always true, since the parser tracks rows and columns itself.
		/// </summary>
		bool System.Xml.IXmlLineInfo.HasLineInfo() {
			return true;
		}

		int System.Xml.IXmlLineInfo.LineNumber {
			get {
				return m_iRow;
			}
		}

		int System.Xml.IXmlLineInfo.LinePosition {
			get {
				return m_iCol;
			}
		}
		#endregion

		#region inner types
		private struct XmlTagAttributeInfo {
		}

		/// <summary>
		/// One attribute as offsets into m_sb; PrefixStart is -1 without a prefix, and ValueLength
		/// is 0 for an attribute written without a value.
		/// </summary>
		private struct AttrA {
			private int m_PrefixStart, m_PrefixLength, m_localNameStart, m_localNameLength;
			public int PrefixStart {
				get {
					return m_PrefixStart;
				}
				set {
					m_PrefixStart = value;
				}
			}

			public int PrefixLength {
				get {
					return m_PrefixLength;
				}
				set {
					m_PrefixLength = value;
				}
			}

			public int LocalNameStart {
				get {
					return m_localNameStart;
				}
				set {
					m_localNameStart = value;
				}
			}

			public int LocalNameLength {
				get {
					return m_localNameLength;
				}
				set {
					m_localNameLength = value;
				}
			}

			private int m_ValueStart, m_ValueLength;
			public int ValueStart {
				get {
					return m_ValueStart;
				}
				set {
					m_ValueStart = value;
				}
			}

			public int ValueLength {
				get {
					return m_ValueLength;
				}
				set {
					m_ValueLength = value;
				}
			}
		}

		/// <summary>
		/// An open element paired with the namespace scope that Read restores when it becomes the
		/// stack top again.
		/// </summary>
		private struct StElementsNamesA {
			public readonly QualifiedName Name;	// LocalName
			public readonly Dictionary<string, Tag> Namespaces;

			public StElementsNamesA(QualifiedName name, Dictionary<string, Tag> namespaces) {
				Name = name;
				Namespaces = namespaces;
			}
			public override int GetHashCode() {
				return Name.GetHashCode();
			}
		}

		/// <summary>
		/// Line and position where a node starts.
		/// </summary>
		public struct XmlLineInfoA {
			/// <summary>
			/// Line number where tag is starting.
			/// </summary>
			public int LineNumber;
			/// <summary>
			/// Position on line number where tag is starting.
			/// </summary>
			public int LinePosition;

			/// <param name="row">Line number where tag is starting.</param>
			/// <param name="col">Position on line number where tag is starting.</param>
			public XmlLineInfoA(int row, int col) {
				this.LineNumber = row;
				this.LinePosition = col;
			}
		}

		/// <summary>
		/// Reads characters one by one from an html stream, detecting the encoding from its first bytes.
		/// </summary>
		private class HtmlStreamReader : TextReader {
			/// <summary>
			/// Reads the first four bytes at once and throws ArgumentException for a shorter
			/// stream. EncodingDetector picks the encoding from them and sets the index of the
			/// first held byte to decode; with no detected encoding Encoding.Default is used.
			/// </summary>
			public HtmlStreamReader(Stream stream) {
				if(stream == null) {
					throw new ArgumentNullException("stream");
				}
				this.m_stream = stream;
				m_bytesBOM = new byte[4];
				if(stream.Read(m_bytesBOM, 0, 4) < 4) {
					throw new ArgumentException("Invalid stream.");
				}
				Encoding _fileEncodingA = EncodingDetector.Detect(m_bytesBOM, out m_iBytesInBuffer);
				if(_fileEncodingA == null) {
					m_decoder = Encoding.Default.GetDecoder();
				}
				else {
					m_decoder = _fileEncodingA.GetDecoder();
				}
				m_charBuff = new char[2];
				m_byteBuff = new byte[1];
			}

			/// <summary>
			/// Feeds the decoder one byte at a time, first the held bytes from the stored index up
			/// to the fourth, then bytes from the stream, until it yields a character; the two
			/// bytes of a UTF-8 'é' give nothing after the first and one character after the
			/// second. When two characters come out, the second is returned by the next call. At
			/// end of stream it returns NUL.
			/// </summary>
			public char ReadChar() {
				if(m_bPendingCharA) {
					m_bPendingCharA = false;
					return m_charBuff[1];
				}
				int _charsRead = 0;
				while(_charsRead == 0) {
					if(m_iBytesInBuffer > 3) {
						int _byteRead = m_stream.ReadByte();

						if(_byteRead == -1) {
							return '\0';
						}

						m_byteBuff[0] = (byte)_byteRead;
						_charsRead = m_decoder.GetChars(m_byteBuff, 0, 1, m_charBuff, 0);
					}
					else {
						_charsRead = m_decoder.GetChars(m_bytesBOM, m_iBytesInBuffer, 1, m_charBuff, 0);
						m_iBytesInBuffer++;
					}
				}
				m_bPendingCharA = _charsRead > 1;
				return m_charBuff[0];
			}

			/// <summary>
			/// Later bytes go through the new decoder; partial input held by the old one is not
			/// carried over.
			/// </summary>
			public Decoder Decoder {
				set {
					m_decoder = value;
				}
			}

			public override void Close() {
				Dispose(true);
			}

			/// <summary>
			/// The stream is closed only when disposing, and the fields are cleared once, so
			/// repeated calls do nothing more.
			/// </summary>
			protected override void Dispose(bool disposing) {
				try {
					if(disposing && m_stream != null) {
						m_stream.Close();
					}
				}
				finally {
					if(m_stream != null) {
						m_stream = null;
						m_decoder = null;
						m_byteBuff = null;
						m_bytesBOM = null;
						m_charBuff = null;
						base.Dispose(disposing);
					}
				}
			}

			/// <summary>
			/// There is no lookahead, so Peek always throws.
			/// </summary>
			public override int Peek() {
				throw new InvalidOperationException("HtmlStreamReader.Peek()");
			}

			public override int Read() {
				return ReadChar();
			}

			/// <summary>
			/// Stops early at NUL, which marks the end of the stream, and returns the count copied;
			/// after disposal it throws ObjectDisposedException.
			/// </summary>
			public override int Read(char[] buffer, int index, int count) {
				int _charsRead = 0;

				if(m_stream == null) {
					throw new ObjectDisposedException("HtmlStreamReader");
				}
				while(_charsRead < count) {
					char _c = ReadChar();
					if(_c == '\0') {
						// end of the stream
						break;
					}
					buffer[index + _charsRead] = _c;
					_charsRead++;
				}
				return _charsRead;
			}

			public override string ReadToEnd() {
				StringBuilder _builder = new StringBuilder();
				char _c;
				while((_c = ReadChar()) != '\0') {
					_builder.Append(_c);
				}
				return _builder.ToString();
			}

			public override int ReadBlock(char[] buffer, int index, int count) {
				return Read(buffer, index, count);
			}

			/// <summary>
			/// Removes the '\n' but keeps a '\r' before it; at end of stream it returns an empty
			/// string.
			/// </summary>
			public override string ReadLine() {
				StringBuilder _builder = new StringBuilder();
				char _c;
				while((_c = ReadChar()) != '\0') {
					if(_c == '\n') {
						break;
					}
					_builder.Append(_c);
				}
				return _builder.ToString();
			}

			private Decoder m_decoder;
			private Stream m_stream;
			private byte[] m_byteBuff;
			/// <summary>
			/// The first four bytes read by the constructor; m_iBytesInBuffer is the index of the
			/// next one to decode and is above 3 once all have been used.
			/// </summary>
			private byte[] m_bytesBOM;
			/// <summary>
			/// Two slots, because one byte can complete a character that the decoder returns as two
			/// chars; m_bPendingCharA marks the second slot as not yet returned.
			/// </summary>
			private char[] m_charBuff;
			private int m_iBytesInBuffer;
			private bool m_bPendingCharA;
		}

		/// <summary>
		/// Describes the current node type.
		/// </summary>
		private enum Reader_NodeType {
			/// <summary>
			/// Node is any text content.
			/// </summary>
			Text,

			/// <summary>
			/// Node is a CDATA section.
			/// </summary>
			CDATA,

			/// <summary>
			/// Node is a whitespace node made of line breaks.
			/// </summary>
			SignificantWhitespace,

			/// <summary>
			/// Node is an element start.
			/// </summary>
			Element,

			/// <summary>
			/// Node is an element end.
			/// </summary>
			EndElement,

			/// <summary>
			/// Returned when there are no more nodes in the reader.
			/// </summary>
			EndOfFile,

			/// <summary>
			/// Node wasn't set yet.
			/// </summary>
			None
		}

		/// <summary>
		/// Returned from the read char function.
		/// </summary>
		private enum FuncA {
			/// <summary>
			/// A plain character (not an entity reference).
			/// </summary>
			Char,
			/// <summary>
			/// A character produced by a resolved entity reference.
			/// </summary>
			EntityChar,
			/// <summary>
			/// An entity reference that could not be resolved; its text is kept in the entity buffer.
			/// </summary>
			UnresolvedEntity,
			/// <summary>
			/// End of file.
			/// </summary>
			EOF
		}
		#endregion inner types
	}
}
