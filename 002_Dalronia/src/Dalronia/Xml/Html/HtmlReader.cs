/*
 * Turns an HTML byte stream into a node tree and tolerates the omissions and errors common in
 * hand-written HTML. LoadDocument wraps the source in HtmlStreamReader, which picks an encoding
 * from the first four bytes, and creates the HtmlDocument. Parse then resets the scanner, lets
 * ReadRoot find the first start tag and hands it to ReadElement, which pulls tokens from Read
 * recursively and creates nodes through the element definitions. Read owns the element stack and
 * the pendingState steps that open the auto-open definitions, close elements whose end tag is
 * optional and drop misplaced markup, recording where in skippedPositions. Style text and linked
 * stylesheets build up in a shared StyleSheet that Parse clones into document.Store, and a meta
 * content-type can switch the decoder mid-stream; LoadDocument must precede each Parse, because
 * Parse releases the document when it finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Xml.Css;

namespace Dalronia.Xml.Html
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Combines a pull scanner and a tree builder. The private Read, ReadStartTag and ReadText
	/// family turns characters into tokens, and ReadElement and its helpers turn those tokens into
	/// nodes. The reader is itself the IXmlLineInfo handed to the nodes it creates, so they see the
	/// live scan position.
	/// </summary>
	internal class HtmlReader : IXmlLineInfo
	{
		/// <summary>
		/// Tree under construction. LoadDocument sets it, Parse requires it and Parse sets it back
		/// to null when it finishes, so each Parse needs a new LoadDocument.
		/// </summary>
		private HtmlDocument document;

		/// <summary>
		/// Holds the one accepted root definition, keyed by htmlRoot.n41FC. ReadRoot looks it up
		/// with tagName.n342A plus the namespace's n342A (0 when there is none), so the two values
		/// must agree for the root tag to be recognised directly.
		/// </summary>
		private readonly TagMap<int, ElementDefinition> rootElements;
		/// <summary>
		/// Interns names into Tag objects through n3384. Read treats a Tag whose n342A is 0 as an
		/// unknown element and drops it.
		/// </summary>
		private readonly TagTable tags;

		/// <summary>
		/// Points at this reader once LoadDocument has run, and is passed to every node constructor
		/// and attribute parser.
		/// </summary>
		private IXmlLineInfo lineInfo;
		
		/// <summary>
		/// Pseudo-tag for character data. The reader decides whether the current element may hold
		/// text by calling currentElement.n423F(pcdataTag, null).
		/// </summary>
		private readonly Tag pcdataTag;

		/// <summary>
		/// Used for the ReadStyle warnings. LoadDocument sets it and Parse clears it at the end.
		/// </summary>
		private Log log;

		/// <summary>
		/// Line and column of each piece of input that was read but left out of the tree: unknown
		/// or misplaced tags, stray end tags, and text where no text is allowed. Each Parse clears
		/// it first, and LineInfos exposes it.
		/// </summary>
		private readonly List<LineInfo> skippedPositions;

		/// <summary>
		/// Collects rules from inline style text, linked stylesheets and ParseFragment. Parse hands
		/// a clone to document.Store and then empties this sheet for the next document.
		/// </summary>
		private readonly StyleSheet styleSheet;
		private readonly ContentParser contentParser;
		/// <summary>
		/// Namespace for unprefixed tags. MapNamespaces changes it when it meets an xmlns
		/// attribute, and closing an element restores it from the frame now on top.
		/// </summary>
		private Tag defaultNamespace;

		private HtmlStreamReader reader;
		
		/// <summary>
		/// Raw characters of the last entity after the '&amp;'. An entity that cannot be decoded is
		/// copied back into the text verbatim from here.
		/// </summary>
		private readonly StringBuilder entityBuffer;
		/// <summary>
		/// Scratch text of the current tag: its lowercased name, then each attribute as a
		/// separator, name, '=', optional quote and value. NameSpan and AttributeSpan hold offsets
		/// into it, so it must stay unchanged until the tag's attributes have been used. Read
		/// clears it only when it scans a fresh token.
		/// </summary>
		private readonly StringBuilder nameBuffer;
		/// <summary>
		/// A single shared builder. Each AttributeValue call reloads it, so a value fetched earlier
		/// is overwritten by the next call.
		/// </summary>
		private readonly ParseContext.TextBuilder valueBuilder;
		/// <summary>
		/// Text of the current Text, CDATA or SignificantWhitespace token. ReadRoot also uses it to
		/// swallow leading text.
		/// </summary>
		private readonly StringBuilder textBuffer;

		/// <summary>
		/// One-based line of the scan position. It goes up on each '\n', and linePosition restarts
		/// on that same character.
		/// </summary>
		private int lineNumber = 1;

		/// <summary>
		/// True while the current start tag ends in "/&gt;" or its id is in emptyElements. Such
		/// elements never get a stack frame, so the next Read resets currentElement from the stack
		/// top.
		/// </summary>
		private bool isEmptyElement;

		/// <summary>
		/// Open elements, with the innermost on top. Each frame carries the namespace dictionary
		/// and default namespace to restore when the element above it closes.
		/// </summary>
		private readonly Stack<ElementFrame> elementStack;

		/// <summary>
		/// Index into attributes, or -1 when no attribute is selected; AttributeValue throws in
		/// that state.
		/// </summary>
		private int attributeIndex;

		private readonly List<AttributeSpan> attributes;

		/// <summary>
		/// Named entities used by ReadEntity and filled by InitEntities. Keys are compared with the
		/// dictionary's default case-sensitive comparison, so "Eacute" and "eacute" are separate
		/// entries.
		/// </summary>
		private Dictionary<string,char> entities;

		/// <summary>
		/// Last character read. (char)0 stands for end of input, and also for an entity that failed
		/// after consuming its terminating character.
		/// </summary>
		private char currentChar;

		/// <summary>
		/// Set when currentChar came from a decoded entity. Read checks it when it reuses the
		/// character that ended a newline run, so a "&amp;lt;" there starts text instead of a tag.
		/// </summary>
		private bool entityRead;

		private int linePosition;

		/// <summary>
		/// Set when a misplaced tag with id 5203 or 4616 is dropped. The next Text token is then
		/// replaced by "&lt;...&gt;" and the flag cleared; reading any new tag also clears it.
		/// </summary>
		private bool scriptSkipped;

		/// <summary>
		/// True when every character ReadText collected is whitespace; ReadElement passes it to
		/// n34CE along with the text.
		/// </summary>
		private bool isWhitespace;

		/// <summary>
		/// Kind of the current token. It also steers Read's next step: after Text or
		/// SignificantWhitespace the character that ended the text is reused, and after any other
		/// kind a fresh character is read.
		/// </summary>
		private HtmlNodeType nodeType;

		/// <summary>
		/// Definition of the element at the cursor. Both child tags and text are checked against it
		/// through n423F; it becomes null when the document is Done.
		/// </summary>
		private ElementDefinition currentElement;

		private Tag tagNamespace;
		/// <summary>
		/// Name of the last start or end tag scanned. It survives across Read calls so that
		/// pendingState 1 or 2 can re-examine the same tag after an implied open or close.
		/// </summary>
		private Tag tagName;

		/// <summary>
		/// Map from prefix to namespace for the current scope. MapNamespaces replaces it with a
		/// copy before adding a prefix, so dictionaries already saved in stack frames are never
		/// changed under them.
		/// </summary>
		private Dictionary<string,Tag> namespaces;

		/// <summary>
		/// Holds the keyword being matched by ReadCData and ReadDoctype.
		/// </summary>
		private readonly StringBuilder tokenBuffer;

		/// <summary>
		/// 0 means the next token must be scanned. 1 means the last start tag still has to be
		/// placed, after an element was auto-opened or implicitly closed. 2 means the last end tag
		/// still has to be matched, after an optional element was closed for it.
		/// </summary>
		private int pendingState;

		/// <summary>
		/// Ids (Tag.n342A) of elements that never have content. Contains searches all four id
		/// arrays by bisection, so each must stay in ascending order; the constructor checks this.
		/// </summary>
		private readonly int[] emptyElements;

		/// <summary>
		/// Ids of elements whose end tag may be left out; CanCloseOptional has a case for each of
		/// them.
		/// </summary>
		private readonly int[] optionalEndTagElements;

		/// <summary>
		/// Ids before which an element with id 3874 is closed implicitly; see CanCloseOptional.
		/// </summary>
		private readonly int[] blockElements;

		/// <summary>
		/// Ids of elements that FindAncestor may look past when a tag fits a higher ancestor.
		/// </summary>
		private readonly int[] strictElements;

		/// <summary>
		/// Slots the constructor fills from the supplied definitions. Slot 0 becomes the root when
		/// the first tag is not the root itself. Slots 1 and 2 are pushed, in that order, when a
		/// tag fits nowhere at depth one.
		/// </summary>
		private readonly ElementDefinition[] autoOpenElements;

		/// <summary>
		/// 1 once the root is placed, 2 once slot 1 is open, 3 once slot 2 is open. At depth one it
		/// picks which slot to open next; at 3, a tag that cannot be placed ends the document.
		/// </summary>
		private int autoOpenStage;

		/// <summary>
		/// When true, LocalName and NamespaceURI describe the attribute at attributeIndex instead
		/// of the current element.
		/// </summary>
		private bool onAttribute;

		/// <summary>
		/// Scan position at the start of the current token; this is the value stored in
		/// skippedPositions when the token is dropped.
		/// </summary>
		private LineInfo currentPosition;

		/// <summary>
		/// Number of tree levels ReadElement climbs before creating the next node, as computed by
		/// FindAncestor; it is reset once used.
		/// </summary>
		private int closeDepth;

		/// <summary>
		/// Set when CanCloseOptional implicitly closes a colgroup; another colgroup tag while it is
		/// set throws. ReadElement clears it when a colgroup opens.
		/// </summary>
		private bool colgroupClosed;

		/// <summary>
		/// Same guard for head: set when head is closed implicitly, cleared when ReadElement opens
		/// a head.
		/// </summary>
		private bool headClosed;

		/// <summary>
		/// Pulls the charset token out of a meta content value. For "text/html; charset=UTF-8",
		/// group 1 is "UTF-8", which ReadMeta then lowercases; a value without "charset=" does not
		/// match.
		/// </summary>
		private static readonly Regex regex = new Regex("[\\w\\s]*charset\\s*=\\s*(?<1>[\\w-]*)" , RegexOptions.IgnoreCase
			| RegexOptions.Compiled
			);

		/// <summary>
		/// True when the array never decreases; empty and single-element arrays pass.
		/// </summary>
		private static bool IsSorted(int[] values)
		{
			for (int i = 1; i < values.Length; ++i)
			{
				if (values[i - 1] > values[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Checks the arguments, builds the lookup structures and verifies the id arrays. Each
		/// autoOpenElements entry goes into a slot chosen by its hash code, and a later entry with
		/// the same hash replaces an earlier one. Any other hash throws, and a slot with no entry
		/// stays null.
		/// </summary>
		public HtmlReader(ElementDefinition htmlRoot, TagTable tags, IEnumerable<ElementDefinition> autoOpenElements, TagMap<int, AttributeDefinition> cssTags)
		{

			if(htmlRoot==null) 
				throw new ArgumentNullException("htmlRoot");
			if(tags==null) 
				throw new ArgumentNullException("tags");
			if(autoOpenElements==null) 
				throw new ArgumentNullException("autoOpenElements");

			this.rootElements = new TagMap<int,ElementDefinition>();
			this.rootElements[htmlRoot.n41FC]=htmlRoot;

			this.tags=tags;

			// The text pseudo-tag is looked up once here and consulted on every text token.
			this.pcdataTag=tags["zzz-pcdata"];
			this.autoOpenElements = new ElementDefinition[3];

			foreach(ElementDefinition element in autoOpenElements)
			{
				// The hash code picks the slot; the trailing comments name each one.
				switch(element.GetHashCode())
				{
					case 2467:		this.autoOpenElements[1]=element;	break;						//        <head
					case 512:		this.autoOpenElements[2]=element;	break;						//        <body
					case 2579:		this.autoOpenElements[0]=element;   break;						//        <html
					default:		throw new ArgumentException("autoOpenElements");
				}
			}

			attributes = new List<AttributeSpan>();

			InitEntities();

			elementStack = new Stack<ElementFrame>();
			textBuffer = new StringBuilder();
			nameBuffer = new StringBuilder();
			valueBuilder = new ParseContext.TextBuilder();

			entityBuffer = new StringBuilder();

			namespaces = new Dictionary<string,Tag>();

			tokenBuffer = new StringBuilder();

			skippedPositions = new List<LineInfo>();


			this.emptyElements = new int[]{	257,
									   401,
									   407,
									   627,
									   924,
									   1776,
									   2280,
									   2560,
									   2666,
									   2732,
									   2801,
									   3079,
									   3376,
									   3947
			};

			// Contains relies on ascending order, so each table is checked as soon as it is built.
			if(!IsSorted(this.emptyElements)) 
				throw new XmlParseException("Error while verifying mono growth of emptyElements array.");

			this.optionalEndTagElements = new int[]{	   512,
									   929,
									   1389,
									   1719,
									   2467,
									   2579,
									   3022,
									   3825,
									   3874,
									   5435,
									   5446,
									   5541,
									   5544,
									   5545,
									   5633
			};

			if(!IsSorted(this.optionalEndTagElements)) 
				throw new XmlParseException("Error while verifying mono growth of optionalEndTagElements array.");

			this.blockElements = new int[]{
									   59,
									   504,
									   776,
									   1534,
									   1593,
									   1603,
									   2015,
									   2252,
									   2424,
									   2425,
									   2426,
									   2427,
									   2428,
									   2429,
									   2560,
									   2801,
									   3365,
									   3589,
									   3615,
									   3742,
									   3874,
									   4098,
									   5310,
									   5719
			};

			if(!IsSorted(this.blockElements)) 
				throw new XmlParseException("Error while verifying mono growth of blockElements array.");


			this.strictElements = new int[]{
									  1603,
									  3742,
									  5310,
									  5435,
									  5541,
									  5545,
									  5633,
									  5719

			};

			if(!IsSorted(this.strictElements)) 
				throw new XmlParseException("Error while verifying mono growth of strictElements array.");
			
			// cssTags is checked only after the id tables are built, but a null value still stops
			// construction.
			if(cssTags==null)
                throw new ArgumentNullException("dictCssTagA");

			this.styleSheet = new StyleSheet();
			// Parses style text and stylesheet resources into styleSheet, resolving names against
			// tags and cssTags.
			this.contentParser = new ContentParser(tags, cssTags);
		}


		/// <summary>
		/// Builds one element and, recursively, its subtree. It creates the node, applies the start
		/// tag's attributes, then pulls tokens with Read until this element's EndElement, passing
		/// style, script, meta and link children to their own readers. It returns what the Read
		/// after the end tag returned, true on Done, and false when input ends inside the element.
		/// Each call leaves the reader on the token after the subtree, which is what the caller's
		/// loop expects.
		/// </summary>
		private bool ReadElement(ElementDefinition element, HtmlNode parent)
		{
			// FindAncestor found that the tag belongs to an ancestor closeDepth levels up, without
			// popping the frame stack, so the tree parent is moved up to match. Example:
			// closeDepth 1 with parent P attaches the new node under P.Parent.
			if (closeDepth > 0)	//  Fix invalid structure
			{
				for (int i = closeDepth; i > 0; --i)
					parent = parent.Parent;
			}

			HtmlNode current;
			if (closeDepth > 0)
			{
				closeDepth = 0;
				if (parent.Children.Count == 0)
				{
					current = element.n34CB(parent, lineInfo, document);
				}
				else
				{
					// The last existing child is removed before n34CB runs and added back
					// afterwards, so anything n34CB appends to parent.Children ends up before that
					// child.
					HtmlNode lastChild = parent.Children[parent.Children.Count - 1];
					parent.Children.RemoveAt(parent.Children.Count - 1);
					current = element.n34CB(parent, lineInfo, document);
					parent.Children.Add(lastChild);
				}
			}
			else
			{
				current = element.n34CB(parent, lineInfo, document);
			}

			// The first node created becomes the document root.
			if (document.RootNode == null) document.RootNode = current;
			// Attributes with no definition, where n4231 returns null, are ignored.
			if (MoveToFirstAttribute())
			{
				do
				{
					AttributeDefinition attribute = element.n4231(LocalName, NamespaceURI);
					if (attribute != null)
					{
						attribute.Parse(AttributeValue, current, lineInfo, document);
					}
				} while (MoveToNextAttribute());
			}
			// An empty element has no children and no end tag to wait for, so the next token
			// belongs to the caller.
			if (!IsEmptyElement)
			{
				bool reading = this.Read();
				while (reading)
				{
					switch (NodeType)
					{
						case HtmlNodeType.Element:
							// Once Read has returned Element, currentElement already holds the
							// child's definition.
							ElementDefinition child = currentElement;
							if (child != null)
							{
								switch (child.LocalName.n342A)
								{
									// Style text is parsed as CSS instead of becoming child nodes.
									case 5203:
										reading = ReadStyle(child, current);
										continue;
									// Script content is scanned raw up to its end tag. SkipScript
									// leaves an EndElement, which the following Read replaces.
									case 4616:
										if (!this.SkipScript())
											throw new XmlParseException("Unexpected end of html file.");
										reading = this.Read();
										continue;
									// Opening head explicitly advances autoOpenStage, so a later
									// misplaced tag opens slot 2 instead of another head.
									case 2467:		//      <head
										autoOpenStage = 2;
										headClosed = false;
										reading = ReadElement(child, current);
										continue;
									case 512:		//      <body
										autoOpenStage = 3;
										reading = ReadElement(child, current);
										continue;
									case 929: //	colgroup
										colgroupClosed = false;
										reading = ReadElement(child, current);
										continue;
									case 3376: //	meta
										reading = ReadMeta(child, current);
										continue;
									case 3079: //	link
										reading = ReadLink(child, current);
										continue;
									default:
										reading = ReadElement(child, current);
										continue;
								}
							}
							else
							{
								// No definition is available, so the child's subtree is read and
								// thrown away.
								if (!IsEmptyElement)
									this.Skip();
								reading = this.Read();
							}
							break;
						// This element is complete. Reading the next token here gives the caller a
						// fresh token for its own loop.
						case HtmlNodeType.EndElement:
							return this.Read();
						case HtmlNodeType.Text:
						case HtmlNodeType.CDATA:
							// Text is stored only where n423F on the current element accepts the
							// text pseudo-tag.
							ElementDefinition textElement = currentElement.n423F(pcdataTag, null);
							if (textElement != null)
							{
								textElement.n34CE(TextContent, isWhitespace, current, lineInfo, document);
							}
							reading = this.Read();
							break;
						// Runs of newlines are always passed on as whitespace.
						case HtmlNodeType.SignificantWhitespace:
							ElementDefinition whitespaceElement = currentElement.n423F(pcdataTag, null);
							if (whitespaceElement != null)
							{
								whitespaceElement.n34CE(TextContent, true, current, lineInfo, document);
							}
							reading = this.Read();
							break;
						// Done means the root frame has closed, so every enclosing ReadElement
						// returns at once.
						case HtmlNodeType.Done:
							return true;
						default:
							reading = this.Read();
							break;
					}
				}
			}
			else
			{
				return this.Read();
			}
			// Reached only when Read returned false, meaning input ended before this element's end
			// tag.
			return false;
		}

		/// <summary>
		/// Creates the style node and feeds its text to contentParser with scope All instead of
		/// adding text children. Its attributes are not applied, and nested elements are logged as
		/// warnings and skipped.
		/// </summary>
		private bool ReadStyle(ElementDefinition element, HtmlNode parent)
		{
			HtmlNode node = element.n34CB(parent, this.lineInfo, this.document);
			if (!this.IsEmptyElement)
			{
				bool reading = this.Read();
				while (reading)
				{
					switch (this.NodeType)
					{
						case HtmlNodeType.Element:
							// The warning includes line and position only when the line
							// information source reports having them.
							if (this.lineInfo != null && this.lineInfo.HasLineInfo())
							{
								this.log.Warning(node.n01C3Attribute, "Unknown child", string.Format("{0} in {1} at line {2} pos {3}", new object[]{this.LocalName, element, this.lineInfo.LineNumber, this.lineInfo.LinePosition}));
							}
							else
							{
								this.log.Warning(node.n01C3Attribute, "Unknown child", string.Format("{0} in {1}", this.LocalName, element));
							}
							this.Skip();
							reading = this.Read();
							break;
						case HtmlNodeType.EndElement:
							return this.Read();
						case HtmlNodeType.Text:
						case HtmlNodeType.CDATA:
							this.contentParser.Parse(this.styleSheet, TextContent, this.document, ParseScope.All);
							reading = this.Read();
							break;
						default:
							reading = this.Read();
							break;
					}
				}
			}
			else
			{
				return this.Read();
			}
			return false;
		}

		/// <summary>
		/// Creates the link node and applies its attributes, keeping rel, type, href and media.
		/// When rel is "stylesheet" or type is "text/css", href is loaded as a Resource relative to
		/// document.Source and parsed into styleSheet. The scope comes from contentParser.n4248
		/// applied to media.
		/// </summary>
		private bool ReadLink(ElementDefinition element, HtmlNode parent)
		{
			HtmlNode node = element.n34CB(parent, this.lineInfo, this.document);
			string rel = string.Empty;
			string type = string.Empty;
			string href = string.Empty;
			string media = string.Empty;
			if (this.MoveToFirstAttribute())
			{
				do
				{
					AttributeDefinition attribute = element.n4231(this.LocalName, this.NamespaceURI);
					if (attribute != null)
					{
						attribute.Parse(this.AttributeValue, node, this.lineInfo, this.document);
						// Attribute definitions are told apart by hash code; the trailing comments
						// name the attributes matched.
						switch (attribute.GetHashCode())
						{
							case 4361:		//      rel
								rel = this.AttributeValue.n3C48();
								break;
							case 5695:		//      type
								type = this.AttributeValue.n3C48();
								break;
							case 2563:		//      href
								href = this.AttributeValue.ToString();
								break;
							case 3348:		//      media
								media = this.AttributeValue.n3C48();
								break;
						}
					}
				}
				while (this.MoveToNextAttribute());
			}
			// Either condition is enough. Both are exact string comparisons on the values captured
			// above.
			if (rel == "stylesheet" || type == "text/css")
			{
				Resource resource = null;
				bool retry = false;
				try
				{
					resource = Resource.Create(href, type, this.document.Source, string.Empty, this.document.Source.Owner);
				}
				catch (Exception ex2)
				{
					// There is a single retry. When resource creation fails with a message
					// containing "(300) Ambiguous Redirect" and href does not end in ".css", the
					// extension is appended; for example "styles/main" is retried as
					// "styles/main.css". Any other failure is only logged.
					if (ex2.Message.Contains("(300) Ambiguous Redirect") && !href.EndsWith(".css"))
					{
						retry = true;
						href += ".css";
					}
					else
						this.document.Log.Warning(Publisher.Events.LogLevel.Element2, ex2.Message, href);
				}
				if (retry)
				{
					try
					{
						resource = Resource.Create(href, type, this.document.Source, string.Empty, this.document.Source.Owner);
					}
					catch (Exception ex3)
					{
						this.document.Log.Warning(Publisher.Events.LogLevel.Element2, ex3.Message, href);
					}
				}
				// A stylesheet that could not be created is skipped, and parsing goes on.
				if (resource != null)
				{
					ParseScope scope = this.contentParser.n4248((ParseContext)media);
					this.contentParser.Parse(this.styleSheet, resource, this.document, scope);
				}
			}
			return this.Read();
		}

		/// <summary>
		/// Creates the meta node and applies its attributes. When http-equiv is content-type and
		/// content is not empty, the charset named in content replaces the stream decoder, so bytes
		/// read from then on use the new encoding; characters already read keep their old decoding.
		/// Encoding.GetEncoding throws for a name it does not know, and that exception propagates
		/// out of this method.
		/// </summary>
		private bool ReadMeta(ElementDefinition element, HtmlNode parent)
		{
			HtmlNode node = element.n34CB(parent, this.lineInfo, this.document);
			string httpEquiv = string.Empty;
			string content = string.Empty;
			if (this.MoveToFirstAttribute())
			{
				do
				{
					AttributeDefinition attribute = element.n4231(this.LocalName, this.NamespaceURI);
					if (attribute != null)
					{
						attribute.Parse(this.AttributeValue, node, this.lineInfo, this.document);
						switch (attribute.GetHashCode())
						{
							case 1082:		//      content
								content = this.AttributeValue.n3C48();
								break;
							case 2583:		//      http-equiv
								if (this.AttributeValue.n3C48() == "content-type")
								{
									httpEquiv = "content-type";
								}
								break;
						}
					}
				}
				while (this.MoveToNextAttribute());
			}
			// Both attributes must be present on the same tag.
			if (httpEquiv != string.Empty && content != string.Empty)
			{
				string charset = string.Empty;
				Match m = regex.Match(content);
				if(m.Success) 
				{
					charset = m.Groups[1].ToString().ToLower();
				}

				if(charset!=string.Empty) 
				{
					this.reader.Decoder = Encoding.GetEncoding(charset).GetDecoder();
				}
			}
			return this.Read();
		}

		/// <summary>
		/// Called after a script start tag. It reads raw characters, decoding no entities, until
		/// "&lt;/script&gt;" in any letter case. i counts how much has matched: '&lt;' sets 1, '/'
		/// makes 2, each letter of "script" advances it up to 8, and '&gt;' at 8 finishes; a
		/// mismatch resets it to 0, and any '&lt;' restarts at 1. Example: in
		/// "a&lt;/scr&lt;/script&gt;" the second '&lt;' restarts the match, which then completes.
		/// Whitespace before '&gt;' prevents a match. Returns false if input ends first.
		/// </summary>
		private bool SkipScript()
		{
			int i = 0;
			bool reading = true;
			ElementFrame frame;
			do
			{
				if (this.ReadChar(false) == CharResult.EOF)	break;
				
				if (this.currentChar == '<')				i = 1;
				else if (i > 0)
				{
					switch (i)
					{
						case 1:		if (this.currentChar == '/')	++i;		else i = 0;     continue;
						case 2:		if (this.currentChar == 's' || this.currentChar == 'S')			++i;		else			i = 0;     continue;
						case 3:		if (this.currentChar == 'c' || this.currentChar == 'C')			++i;		else			i = 0;     continue;
						case 4:		if (this.currentChar == 'r' || this.currentChar == 'R')			++i;		else			i = 0;     continue;
						case 5:		if (this.currentChar == 'i' || this.currentChar == 'I')			++i;		else			i = 0;     continue;
						case 6:		if (this.currentChar == 'p' || this.currentChar == 'P')			++i;		else			i = 0;     continue;
						case 7:		if (this.currentChar == 't' || this.currentChar == 'T')			++i;		else			i = 0;     continue;
						case 8:		if (this.currentChar == '>')
								{
									reading = false;
								}
							else
								{
									i = 0;
								}
							break;
					}
				}
			} while (reading);

			// Only a complete match gets here: the frame Read pushed for the element is popped and
			// its parent's state restored as an EndElement.
			if (i != 8) return false;

			this.elementStack.Pop();
			frame=this.elementStack.Peek();
			this.currentElement = frame.Name;
			this.namespaces = frame.Namespaces;
			this.defaultNamespace = frame.DefaultNamespace;
			this.nodeType = HtmlNodeType.EndElement;
			return true;
		}

		/// <summary>
		/// Please, look at http://www.w3.org/TR/REC-html40/sgml/entities.html#h-24.3.1 
		/// for more information about these special characters.
		/// </summary>
		private void InitEntities()
		{
			// Named entities accepted in text and attribute values, each mapping to a single char.
			// ReadEntity reads at most eight name characters, so a name can only be found if it is
			// eight characters or shorter; every name in this table fits.
			this.entities = new Dictionary<string,char>(307);
			// Latin-1 Entities
			this.entities["nbsp"]    = '\u00a0';
			this.entities["iexcl"]   = '\u00a1';
			this.entities["cent"]    = '\u00a2';
			this.entities["pound"]   = '\u00a3';
			this.entities["curren"]  = '\u00a4';
			this.entities["yen"]     = '\u00a5';
			this.entities["brvbar"]  = '\u00a6';
			this.entities["sect"]    = '\u00a7';
			this.entities["uml"]     = '\u00a8';
			this.entities["copy"]    = '\u00a9';
			this.entities["ordf"]    = '\u00aa';
			this.entities["laquo"]   = '\u00ab';
			this.entities["not"]     = '\u00ac';
			this.entities["shy"]     = '\u00ad';
			this.entities["reg"]     = '\u00ae';
			this.entities["macr"]    = '\u00af';
			this.entities["deg"]     = '\u00b0';
			this.entities["plusmn"]  = '\u00b1';
			this.entities["sup2"]    = '\u00b2';
			this.entities["sup3"]    = '\u00b3';
			this.entities["acute"]   = '\u00b4';
			this.entities["micro"]   = '\u00b5';
			this.entities["para"]    = '\u00b6';
			this.entities["middot"]  = '\u00b7';
			this.entities["cedil"]   = '\u00b8';
			this.entities["sup1"]    = '\u00b9';
			this.entities["ordm"]    = '\u00ba';
			this.entities["raquo"]   = '\u00bb';
			this.entities["frac14"]  = '\u00bc';
			this.entities["frac12"]  = '\u00bd';
			this.entities["frac34"]  = '\u00be';
			this.entities["iquest"]  = '\u00bf';
			this.entities["Agrave"]  = '\u00c0';
			this.entities["Aacute"]  = '\u00c1';
			this.entities["Acirc"]   = '\u00c2';
			this.entities["Atilde"]  = '\u00c3';
			this.entities["Auml"]    = '\u00c4';
			this.entities["Aring"]   = '\u00c5';
			this.entities["AElig"]   = '\u00c6';
			this.entities["Ccedil"]  = '\u00c7';
			this.entities["Egrave"]  = '\u00c8';
			this.entities["Eacute"]  = '\u00c9';
			this.entities["Ecirc"]   = '\u00ca';
			this.entities["Euml"]    = '\u00cb';
			this.entities["Igrave"]  = '\u00cc';
			this.entities["Iacute"]  = '\u00cd';
			this.entities["Icirc"]   = '\u00ce';
			this.entities["Iuml"]    = '\u00cf';
			this.entities["ETH"]     = '\u00d0';
			this.entities["Ntilde"]  = '\u00d1';
			this.entities["Ograve"]  = '\u00d2';
			this.entities["Oacute"]  = '\u00d3';
			this.entities["Ocirc"]   = '\u00d4';
			this.entities["Otilde"]  = '\u00d5';
			this.entities["Ouml"]    = '\u00d6';
			this.entities["times"]   = '\u00d7';
			this.entities["Oslash"]  = '\u00d8';
			this.entities["Ugrave"]  = '\u00d9';
			this.entities["Uacute"]  = '\u00da';
			this.entities["Ucirc"]   = '\u00db';
			this.entities["Uuml"]    = '\u00dc';
			this.entities["Yacute"]  = '\u00dd';
			this.entities["THORN"]   = '\u00de';
			this.entities["szlig"]   = '\u00df';
			this.entities["agrave"]  = '\u00e0';
			this.entities["aacute"]  = '\u00e1';
			this.entities["acirc"]   = '\u00e2';
			this.entities["atilde"]  = '\u00e3';
			this.entities["auml"]    = '\u00e4';
			this.entities["aring"]   = '\u00e5';
			this.entities["aelig"]   = '\u00e6';
			this.entities["ccedil"]  = '\u00e7';
			this.entities["egrave"]  = '\u00e8';
			this.entities["eacute"]  = '\u00e9';
			this.entities["ecirc"]   = '\u00ea';
			this.entities["euml"]    = '\u00eb';
			this.entities["igrave"]  = '\u00ec';
			this.entities["iacute"]  = '\u00ed';
			this.entities["icirc"]   = '\u00ee';
			this.entities["iuml"]    = '\u00ef';
			this.entities["eth"]    = '\u00f0';
			this.entities["ntilde"]  = '\u00f1';
			this.entities["ograve"]  = '\u00f2';
			this.entities["oacute"]  = '\u00f3';
			this.entities["ocirc"]   = '\u00f4';
			this.entities["otilde"]  = '\u00f5';
			this.entities["ouml"]    = '\u00f6';
			this.entities["divide"]  = '\u00f7';
			this.entities["oslash"]  = '\u00f8';
			this.entities["ugrave"]  = '\u00f9';
			this.entities["uacute"]  = '\u00fa';
			this.entities["ucirc"]   = '\u00fb';
			this.entities["uuml"]    = '\u00fc';
			this.entities["yacute"]  = '\u00fd';
			this.entities["thorn"]   = '\u00fe';
			this.entities["yuml"]    = '\u00ff';

			// Latin Extended-B
			this.entities["fnof"]   = '\u0192';
			// Greek
			this.entities["Alpha"]     = '\u0391';
			this.entities["Beta"]      = '\u0392';
			this.entities["Gamma"]     = '\u0393';
			this.entities["Delta"]     = '\u0394';
			this.entities["Epsilon"]   = '\u0395';
			this.entities["Zeta"]      = '\u0396';
			this.entities["Eta"]       = '\u0397';
			this.entities["Theta"]     = '\u0398';
			this.entities["Iota"]      = '\u0399';
			this.entities["Kappa"]     = '\u039a';
			this.entities["Lambda"]    = '\u039b';
			this.entities["Mu"]        = '\u039c';
			this.entities["Nu"]        = '\u039d';
			this.entities["Xi"]        = '\u039e';
			this.entities["Omicron"]   = '\u039f';
			this.entities["Pi"]        = '\u03a0';
			this.entities["Rho"]       = '\u03a1';
			// there is no Sigmaf, and no U+03A2 character either
			this.entities["Sigma"]     = '\u03a3';
			this.entities["Tau"]       = '\u03a4';
			this.entities["Upsilon"]   = '\u03a5';
			this.entities["Phi"]       = '\u03a6';
			this.entities["Chi"]       = '\u03a7';
			this.entities["Psi"]       = '\u03a8';
			this.entities["Omega"]     = '\u03a9';
			this.entities["alpha"]     = '\u03b1';
			this.entities["beta"]      = '\u03b2';
			this.entities["gamma"]     = '\u03b3';
			this.entities["delta"]     = '\u03b4';
			this.entities["epsilon"]   = '\u03b5';
			this.entities["zeta"]      = '\u03b6';
			this.entities["eta"]       = '\u03b7';
			this.entities["theta"]     = '\u03b8';
			this.entities["iota"]      = '\u03b9';
			this.entities["kappa"]     = '\u03ba';
			this.entities["lambda"]    = '\u03bb';
			this.entities["mu"]        = '\u03bc';
			this.entities["nu"]        = '\u03bd';
			this.entities["xi"]        = '\u03be';
			this.entities["omicron"]   = '\u03bf';
			this.entities["pi"]        = '\u03c0';
			this.entities["rho"]       = '\u03c1';
			this.entities["sigmaf"]    = '\u03c2';
			this.entities["sigma"]     = '\u03c3';
			this.entities["tau"]       = '\u03c4';
			this.entities["upsilon"]   = '\u03c5';
			this.entities["phi"]       = '\u03c6';
			this.entities["chi"]       = '\u03c7';
			this.entities["psi"]       = '\u03c8';
			this.entities["omega"]     = '\u03c9';
			this.entities["thetasym"]  = '\u03d1';
			this.entities["upsih"]     = '\u03d2';
			this.entities["piv"]       = '\u03d6';
			this.entities["bull"]      = '\u2022';
			this.entities["hellip"]    = '\u2026';
			this.entities["prime"]     = '\u2032';
			this.entities["Prime"]     = '\u2033';
			this.entities["oline"]     = '\u203e';
			this.entities["frasl"]     = '\u2044';
			this.entities["weierp"]    = '\u2118';
			this.entities["image"]     = '\u2111';
			this.entities["real"]      = '\u211c';
			this.entities["trade"]     = '\u2122';
			this.entities["alefsym"]   = '\u2135';
			this.entities["larr"]      = '\u2190';
			this.entities["uarr"]      = '\u2191';
			this.entities["rarr"]      = '\u2192';
			this.entities["darr"]      = '\u2193';
			this.entities["harr"]      = '\u2194';
			this.entities["crarr"]     = '\u21b5';
			this.entities["lArr"]      = '\u21d0';
			this.entities["uArr"]      = '\u21d1';
			this.entities["rArr"]      = '\u21d2';
			this.entities["dArr"]      = '\u21d3';
			this.entities["hArr"]      = '\u21d4';
			this.entities["forall"]    = '\u2200';
			this.entities["part"]      = '\u2202';
			this.entities["exist"]     = '\u2203';
			this.entities["empty"]     = '\u2205';
			this.entities["nabla"]     = '\u2207';
			this.entities["isin"]      = '\u2208';
			this.entities["notin"]     = '\u2209';
			this.entities["ni"]        = '\u220b';
			this.entities["prod"]      = '\u220f';
			this.entities["sum"]       = '\u2211';
			this.entities["minus"]     = '\u2212';
			this.entities["lowast"]    = '\u2217';
			this.entities["radic"]     = '\u221a';
			this.entities["prop"]      = '\u221d';
			this.entities["infin"]     = '\u221e';
			this.entities["ang"]       = '\u2220';
			this.entities["and"]       = '\u2227';
			this.entities["or"]        = '\u2228';
			this.entities["cap"]       = '\u2229';
			this.entities["cup"]       = '\u222a';
			this.entities["int"]       = '\u222b';
			this.entities["there4"]    = '\u2234';
			this.entities["sim"]       = '\u223c';
			this.entities["cong"]      = '\u2245';
			this.entities["asymp"]     = '\u2248';
			this.entities["ne"]        = '\u2260';
			this.entities["equiv"]     = '\u2261';
			this.entities["le"]        = '\u2264';
			this.entities["ge"]        = '\u2265';
			this.entities["sub"]       = '\u2282';
			this.entities["sup"]       = '\u2283';
			this.entities["nsub"]      = '\u2284';
			this.entities["sube"]      = '\u2286';
			this.entities["supe"]      = '\u2287';
			this.entities["oplus"]     = '\u2295';
			this.entities["otimes"]    = '\u2297';
			this.entities["perp"]      = '\u22a5';
			this.entities["sdot"]      = '\u22c5';
			this.entities["lceil"]     = '\u2308';
			this.entities["rceil"]     = '\u2309';
			this.entities["lfloor"]    = '\u230a';
			this.entities["rfloor"]    = '\u230b';
			this.entities["lang"]      = '\u2329';
			this.entities["rang"]      = '\u232a';
			this.entities["loz"]       = '\u25ca';
			this.entities["spades"]    = '\u2660';
			this.entities["clubs"]     = '\u2663';
			this.entities["hearts"]    = '\u2665';
			this.entities["diams"]     = '\u2666';
			// Markup-significant and internationalization characters
			this.entities["quot"]      = '\u0022';
			this.entities["amp"]       = '\u0026';
			this.entities["lt"]        = '\u003c';
			this.entities["gt"]        = '\u003e';
			this.entities["OElig"]     = '\u0152';
			this.entities["oelig"]     = '\u0153';
			this.entities["Scaron"]    = '\u0160';
			this.entities["scaron"]    = '\u0161';
			this.entities["Yuml"]      = '\u0178';
			this.entities["circ"]      = '\u02c6';
			this.entities["tilde"]     = '\u02dc';
			this.entities["ensp"]      = '\u2002';
			this.entities["emsp"]      = '\u2003';
			this.entities["thinsp"]    = '\u2009';
			this.entities["zwnj"]      = '\u200c';
			this.entities["zwj"]       = '\u200d';
			this.entities["lrm"]       = '\u200e';
			this.entities["rlm"]       = '\u200f';
			this.entities["ndash"]     = '\u2013';
			this.entities["mdash"]     = '\u2014';
			this.entities["lsquo"]     = '\u2018';
			this.entities["rsquo"]     = '\u2019';
			this.entities["sbquo"]     = '\u201a';
			this.entities["ldquo"]     = '\u201c';
			this.entities["rdquo"]     = '\u201d';
			this.entities["bdquo"]     = '\u201e';
			this.entities["dagger"]    = '\u2020';
			this.entities["Dagger"]    = '\u2021';
			this.entities["permil"]    = '\u2030';
			this.entities["lsaquo"]    = '\u2039';
			this.entities["rsaquo"]    = '\u203a';
			this.entities["euro"]      = '\u20ac';
			this.entities["percnt"]    = '\u0025';
		}

		/// <summary>
		/// Opens the source's content stream through HtmlStreamReader and creates the empty
		/// HtmlDocument that Parse fills. Any failure while opening the stream, including input
		/// shorter than four bytes, returns null instead of throwing. Must be called before Parse.
		/// </summary>
		public HtmlDocument LoadDocument(Resource source, Log log)
		{
			if (source == null) throw new ArgumentNullException("source");

			try
			{
                reader = new HtmlStreamReader(source.GetContentStream());
			}
			catch
			{
				return null;
			}

			lineInfo = this;

			this.log = log;

			document = new HtmlDocument(source, log, lineInfo);

			return document;
		}

		/// <summary>
		/// Adds CSS text to the same styleSheet that Parse copies into document.Store, so rules
		/// added before Parse end up in the document. After Parse the sheet has been emptied and
		/// document is null.
		/// </summary>
		public void ParseFragment(string text)
		{
			contentParser.Parse(styleSheet, text, document, ParseScope.All);
		}
		
		/// <summary>
		/// Builds the document tree
		/// </summary>
		public void Parse()
		{
			// Resets every scanning field, reads the root tag, builds the whole tree with
			// ReadElement, then publishes the collected stylesheet and drops its references to the
			// document and log. If ReadRoot throws, RootNode is left null and the method returns
			// at once.
			if (document == null) throw new InvalidOperationException("First create tree.");

			skippedPositions.Clear();
			namespaces.Clear();
			// The two reserved prefixes are put in scope before anything is read, even for
			// documents that never declare them.
			namespaces.Add("xmlns", tags.n3384("http://www.w3.org/2000/xmlns/"));
			namespaces.Add("xml", tags.n3384("http://www.w3.org/XML/1998/namespace"));
			pendingState = 0;
			nameBuffer.Remove(0, nameBuffer.Length);
			textBuffer.Remove(0, textBuffer.Length);
			elementStack.Clear();
			tokenBuffer.Remove(0, tokenBuffer.Length);
			attributeIndex = -1;
			attributes.Clear();
			currentElement = null;
			isEmptyElement = false;
			onAttribute = false;
			currentChar = (char)0;
			lineNumber = 1;
			linePosition = 0;
			tagName = null;
			tagNamespace = null;
			autoOpenStage = 0;
			nodeType = HtmlNodeType.None;
			scriptSkipped = false;

			closeDepth = 0;

			ElementDefinition root;
			try
			{
				root = this.ReadRoot();
			}
			catch 
			{
				// Any exception from ReadRoot is treated as unparsable input.
				document.RootNode = null;
				return ;
			}

			// Exceptions from the tree walk are not caught here and propagate out of Parse.
			this.ReadElement(root, null);

			// Cloning lets styleSheet be cleared and reused for the next document.
			document.Store = this.styleSheet.Clone();
			document.LineInfo = null;

			this.document = null;
			this.log = null;
			this.styleSheet.Clear();
		}

		/// <summary>
		/// This is the live list, not a copy, and the next Parse clears it.
		/// </summary>
		public List<LineInfo> LineInfos
		{
			get
			{
				return this.skippedPositions;
			}
		}

		#region IXmlReaderIX

		#region IXmlReader
		private HtmlNodeType NodeType
		{
			get
			{
				return this.nodeType;
			}
		}

		/// <summary>
		/// Value of the attribute at attributeIndex, loaded from its span in nameBuffer into the
		/// shared valueBuilder.
		/// </summary>
		private ParseContext AttributeValue
		{
			get
			{
				if (this.attributeIndex == -1)
				{
					throw new InvalidOperationException("AttributeValue: firstly move to first attribute.");
				}
				AttributeSpan span = this.attributes[this.attributeIndex];
				this.valueBuilder.n27AB(this.nameBuffer, span.ValueStart, span.ValueLength);
				return this.valueBuilder;
			}
		}

		/// <summary>
		/// Name of the current attribute while onAttribute is set, interned through tags; otherwise
		/// the current element's local name.
		/// </summary>
		private Tag LocalName
		{
			get
			{
				if (this.onAttribute)
				{
					AttributeSpan span = this.attributes[this.attributeIndex];
					return this.tags.n3384(this.nameBuffer.ToString(span.LocalStart, span.LocalLength));
				}
				return this.currentElement.LocalName;
			}
		}

		/// <summary>
		/// Unprefixed attributes get no namespace, not the default one. A prefix not declared in
		/// the current scope throws.
		/// </summary>
		private Tag NamespaceURI
		{
			get
			{
				if (this.onAttribute)
				{
					AttributeSpan span = this.attributes[this.attributeIndex];
					if (span.PrefixStart == -1)
					{
						return null;
					}
					Tag result;
					if (this.namespaces.TryGetValue(this.nameBuffer.ToString(span.PrefixStart, span.PrefixLength), out result))
					{
						return result;
					}
					else
					{
						throw new XmlParseException("Unknown namespace uri.");
					}
				}
				return this.currentElement.n3386;
			}
		}

		/// <summary>
		/// Valid only on tokens that carry text.
		/// </summary>
		private string TextContent
		{
			get
			{
				if (this.nodeType != HtmlNodeType.Text && this.nodeType != HtmlNodeType.CDATA && this.nodeType != HtmlNodeType.SignificantWhitespace)
				{
					throw new InvalidOperationException("TextContent: no text content in current node type.");
				}
				return this.textBuffer.ToString();
			}
		}

		/// <summary>
		/// Finds the first element of the document. Leading text, comments, CDATA, DOCTYPE and
		/// "&lt;?" or "&lt;!?" sections are skipped. The first start tag becomes the root if it
		/// matches rootElements; otherwise it is accepted under the slot 0 definition if any
		/// auto-open definition admits it. Any other token, or end of input, throws.
		/// </summary>
		private ElementDefinition ReadRoot()
		{
			bool textRead = false;

			while (true)
			{
				// ReadText stops on a '<' it has already read, so that character is not read
				// again.
				if (!textRead && this.ReadChar(false) == CharResult.EOF)
				{
					throw new XmlParseException("Unexpected end of html file.");
				}

				textRead = false;
				
				if (this.currentChar != '<')
				{
					this.textBuffer.Remove(0, this.textBuffer.Length);
					if (!this.ReadText())
					{
						throw new XmlParseException("Unexpected end of html file.");
					}
					textRead = true;
					continue;
				}

				if (this.ReadChar(false) == CharResult.EOF)
				{
					throw new XmlParseException("Unexpected end of html file.");
				}

				if (char.IsLetter(this.currentChar) || this.currentChar == '_')
				{
					NameSpan span;
					// The first tag's attributes are mapped before its own namespace is resolved,
					// so an xmlns attribute on the root applies to the root itself.
					if (this.ReadStartTag(out span))
					{
						this.MapNamespaces();

						this.tagNamespace = 
							(span.PrefixStart != -1)
								? this.namespaces[this.nameBuffer.ToString(span.PrefixStart, span.PrefixLength)]
								: this.defaultNamespace;

						this.tagName=this.tags.n3384(this.nameBuffer,span.LocalStart,span.LocalLength); 

						// The lookup key is the tag id plus the namespace id. Example: tag id 2579
						// with no namespace gives key 2579.
						int key = this.tagName.n342A + ((this.tagNamespace != null) ? this.tagNamespace.n342A : 0);
						ElementDefinition root;
						if (!this.rootElements.TryGetValue(key, out root))
						{
							// The tag is not the root, so it is accepted only if one of the three
							// auto-open definitions admits it. pendingState 1 makes the first Read
							// place the same tag again under the slot 0 root, opening slots 1 and
							// 2 as needed.
							bool allowed = false;
							foreach (ElementDefinition autoOpen in this.autoOpenElements)
							{
								if (autoOpen.n423F(this.tagName, this.tagNamespace) != null)
								{
									allowed = true;
									break;
								}
							}
							if (!allowed)
							{
								throw new XmlParseException("Invalid html file.");
							}
							this.pendingState = 1;
							root = this.autoOpenElements[0];
						}
						this.autoOpenStage=1;
						this.currentElement=root;
						this.nodeType = HtmlNodeType.Element;
						// This root frame is the one whose closing makes Read report Done.
						this.elementStack.Push(new ElementFrame(this.currentElement, this.namespaces, this.defaultNamespace));
						return root;
					}
					throw new XmlParseException("Invalid tag section.");
				}
				// After "<!", '-' starts a comment, '[' CDATA, 'd' or 'D' a DOCTYPE and '?' an
				// instruction; anything else throws.
				if (this.currentChar == '!')
				{
					if (this.ReadChar(false) == CharResult.EOF)
					{
						throw new XmlParseException("Unexpected end of html file.");
					}
					switch (this.currentChar)
					{
						case '-':
							if (this.ReadComment())
							{
								continue;
							}
							throw new XmlParseException("Unexpected end of comment section in html");
						case '[':
							this.textBuffer.Remove(0, this.textBuffer.Length);
							if (this.ReadCData())
							{
								continue;
							}
							throw new XmlParseException("Invalid CDATA section in html.");
						case 'D':
						case 'd':
							if (this.ReadDoctype())
							{
								continue;
							}
							throw new XmlParseException("Invalid DOCTYPE section in html.");
						case '?':
							if (this.SkipProcessingInstruction())
							{
								continue;
							}
							throw new XmlParseException("Invalid xml header section.");
						default:
							throw new XmlParseException("Unknown token.");
					}
				}
				else
				{
					// After '<', only '?' is still acceptable here; anything else leaves the loop
					// and throws "Unknown token".
					if (this.currentChar != '?')	break;

					if (this.ReadChar(false) == CharResult.EOF)
					{
						throw new XmlParseException("Unexpected end of html file.");
					}
					// Only "<?x" is skipped as a processing instruction; any other character after
					// "<?" is rejected.
					switch (this.currentChar)
					{
						case 'x':
							if (this.SkipProcessingInstruction())
							{
								continue;
							}
							throw new XmlParseException("Invalid xml header section.");
					}
					break;
				}
			}
			throw new XmlParseException("Unknown token.");
		}

		/// <summary>
		/// Produces the next token and updates nodeType, currentElement and the stack. The first
		/// branch finishes work left over from the previous call (pendingState), and the second
		/// scans input. Implied structure is created here: at depth one a tag that fits nowhere
		/// opens slot 1 and then slot 2, an element with an optional end tag closes when the
		/// incoming tag calls for it, and mismatched end tags are dropped. Returns false only at
		/// end of input; Done returns true once and false afterwards.
		/// </summary>
		private bool Read()
		{
			while (true)
			{
				if (this.nodeType == HtmlNodeType.Done)
				{
					return false;
				}
				// A tag already scanned still has to be placed. Its attribute spans in nameBuffer
				// are still valid, because nameBuffer is cleared only in the scanning branch.
				if (this.pendingState > 0)
				{
					Dictionary<string,Tag> namespacesBefore;
					switch (this.pendingState)
					{
						case 1:
							namespacesBefore = this.namespaces;

							// Namespaces are mapped again because closing an element restored the
							// parent's scope.
							this.MapNamespaces();
							this.pendingState = 0;

							ElementDefinition child;
							if ((child = this.currentElement.n423F(this.tagName, this.tagNamespace)) != null)
							{
								this.nodeType = HtmlNodeType.Element;
								this.currentElement = child;
								if (this.tagNamespace == null && HtmlReader.Contains(this.emptyElements, this.tagName.n342A))
								{
									this.isEmptyElement = true;
								}
								if (!this.isEmptyElement)
								{
									this.elementStack.Push(new ElementFrame(child, namespacesBefore, this.defaultNamespace));
								}
								return true;
							}
							// Only the root frame is open. Example: at stage 1 the root rejects
							// the tag, so slot 1 is pushed and returned as an Element, with
							// pendingState left at 1 so the same tag is tried inside it next. If
							// slot 1 also rejects it and can be closed, the tag comes back here at
							// stage 2 and slot 2 is opened.
							if (this.elementStack.Count == 1)
							{
								switch (this.autoOpenStage)
								{
									case 1:
										this.currentElement = this.autoOpenElements[1];
										this.autoOpenStage = 2;
										this.pendingState = 1;
										this.elementStack.Push(new ElementFrame(this.currentElement, this.namespaces, this.defaultNamespace));
										this.nodeType = HtmlNodeType.Element;
										return true;
									case 2:
										this.currentElement = this.autoOpenElements[2];
										this.autoOpenStage = 3;
										this.pendingState = 1;
										this.elementStack.Push(new ElementFrame(this.currentElement, this.namespaces, this.defaultNamespace));
										this.nodeType = HtmlNodeType.Element;
										return true;
									// Both implied children are already open, so the tag ends the
									// document.
									default:
										this.elementStack.Pop();
										this.currentElement = null;
										this.nodeType = HtmlNodeType.Done;
										return true;
								}
							}
							else
							{
								// The current element can be closed implicitly. An EndElement is
								// reported for it, and pendingState stays 1 so the tag is tried
								// again on the parent.
								if (this.CanCloseOptional(true))
								{
									this.elementStack.Pop();
									ElementFrame frame;
									if (this.elementStack.Count > 0)
									{
										frame = this.elementStack.Peek();
									}
									else
									{
										this.nodeType = HtmlNodeType.Done;
										return true;
									}

									this.pendingState = 1;
									this.currentElement = frame.Name;
									this.namespaces = frame.Namespaces;
									this.defaultNamespace = frame.DefaultNamespace;
									this.nodeType = HtmlNodeType.EndElement;
									return true;
								}
								// The tag is dropped. For ids 5203 and 4616 the flag makes the
								// next text token collapse to "<...>".
								if (this.tagName.n342A != 5203 && this.tagName.n342A != 4616)
								{
									continue;
								}
								this.scriptSkipped = true;
								continue;
							}
						// An end tag that did not match the top frame closed an optional element,
						// and is now compared with the new top. Name and namespace are compared by
						// reference.
						case 2:
							ElementFrame endFrame;
							if (this.elementStack.Count > 0)
							{
								endFrame = this.elementStack.Peek();
							}
							else
							{
								throw new XmlParseException("Html parsing exception in ReadEndTag().");
							}
							this.pendingState = 0;
							if ((object)this.tagName != (object)endFrame.Name.LocalName || (object)this.tagNamespace != (object)endFrame.Name.n3386)
							{
								// Still a mismatch: either another optional element is closed
								// first, or the end tag is dropped.
								if (this.CanCloseOptional(false))
								{
									this.pendingState = 2;
								}
								else
								{
									this.nodeType = HtmlNodeType.EndElement;
									continue;
								}
							}
							// Pops the matched element; if that was the root frame, the document
							// is done.
							this.elementStack.Pop();
							if (this.elementStack.Count == 0)
							{
								this.currentElement = null;
								this.nodeType = HtmlNodeType.Done;
								return true;
							}
							endFrame = this.elementStack.Peek();
							this.currentElement = endFrame.Name;
							this.namespaces = endFrame.Namespaces;
							this.defaultNamespace = endFrame.DefaultNamespace;
							this.nodeType = HtmlNodeType.EndElement;
							return true;
						default:
							this.pendingState = 0;
							ElementDefinition textElement;
							if ((textElement = this.currentElement.n423F(this.pcdataTag, null)) != null)
							{
								this.nodeType = (this.pendingState == 3) ? HtmlNodeType.Text : HtmlNodeType.CDATA;
								return true;
							}
							ElementFrame closedFrame;
							if (this.elementStack.Count > 0)
							{
								closedFrame = this.elementStack.Pop();
							}
							else
							{
								throw new XmlParseException("Invalid Document structure (alreadyRead3).");
							}
							if (HtmlReader.Contains(this.optionalEndTagElements, closedFrame.Name.LocalName.n342A))
							{
								this.skippedPositions.Add(this.currentPosition);
								continue;
							}
							this.pendingState = 3;
							this.namespaces = closedFrame.Namespaces;
							this.currentElement = closedFrame.Name;
							this.defaultNamespace = closedFrame.DefaultNamespace;
							this.nodeType = HtmlNodeType.EndElement;
							return true;
					}
				}
				else
				{
					// An empty element was never pushed, so the cursor goes back to the element on
					// top of the stack.
					if (this.isEmptyElement)
					{
						if (this.elementStack.Count > 0)
						{
							this.currentElement = this.elementStack.Peek().Name;
						}
						else
						{
							throw new XmlParseException("Exception. Possible invalid document structure.");
						}
					}
					this.attributeIndex = -1;
					this.nameBuffer.Remove(0, this.nameBuffer.Length);
					this.attributes.Clear();
					this.isEmptyElement = false;
					// After Text or SignificantWhitespace, the character that ended the text is
					// still in currentChar and is reused, and entityRead says whether it came from
					// an entity. Example: "\n&lt;b" ends a newline run on a decoded '<', which
					// then starts text rather than a tag.
					CharResult result = this.entityRead ? CharResult.Entity : CharResult.Char;
					bool reachedEnd = false;
					if (this.NodeType != HtmlNodeType.Text && this.NodeType != HtmlNodeType.SignificantWhitespace)
					{
						result = this.ReadChar(true);
						if (result == CharResult.EOF)
						{
							reachedEnd = true;
						}
					}
					// At end of input, one or two open frames are closed, one per call; with three
					// or more open, the document is rejected.
					if (reachedEnd)
					{
						if (this.elementStack.Count == 0)
						{
							return false;
						}
						if (this.elementStack.Count < 3)
						{
							this.currentElement = this.elementStack.Pop().Name;
							this.nodeType = HtmlNodeType.EndElement;
							return true;
						}
						throw new XmlParseException("Unexpected end of html file. Possible invalid document structure.");
					}
					else
					{
						this.currentPosition = new LineInfo(this.lineNumber, this.linePosition);
						// A character other than '<', or a '<' produced by an entity, starts text.
						if (this.currentChar != '<' || result == CharResult.Entity)
						{
							bool textRead = false;
							HtmlNodeType textType;
							if (this.currentChar == '\r' || this.currentChar == '\n')
							{
								textRead = this.ReadNewLines();
								textType = HtmlNodeType.SignificantWhitespace;
							}
							else
							{
								textRead = this.ReadText();
								textType = HtmlNodeType.Text;
							}
							// ReadText and ReadNewLines return false only at end of input, so text
							// that runs into the end is not returned.
							if (textRead)
							{
								this.nodeType = textType;
								// Replaces the content that followed a dropped tag with id 5203 or
								// 4616.
								if (this.scriptSkipped && this.nodeType == HtmlNodeType.Text)
								{
									this.textBuffer.Remove(0, this.textBuffer.Length);
									this.textBuffer.Append("<...>");
									this.scriptSkipped = false;
								}

								// Text is dropped where it is not allowed. Visible text is
								// recorded in skippedPositions; runs of newlines are not.
								if (this.currentElement.n423F(this.pcdataTag, null) == null)
								{
									if (this.nodeType == HtmlNodeType.Text)
									{
										this.skippedPositions.Add(this.currentPosition);
										continue;
									}
									continue;
								}
								else
								{
									return true;
								}
							}
							return false;
						}
						if (this.ReadChar(false) == CharResult.EOF)
						{
							return false;
						}
						// A letter starts a start tag, '/' an end tag, and '!' a comment, CDATA or
						// text; anything else is skipped up to '>'.
						if (char.IsLetter(this.currentChar) || this.currentChar == '/')
						{
							this.scriptSkipped = false;
							if (this.currentChar != '/')
							{
								NameSpan span;
								if (this.ReadStartTag(out span))
								{
									string name = this.nameBuffer.ToString(span.LocalStart, span.LocalLength).ToLower();
									this.nodeType = HtmlNodeType.Element;
									this.tagName = this.tags.n3384(name);
									// Id 0 means tags does not know the name, so the tag is
									// dropped.
									if (this.tagName.n342A == 0)
									{
										this.skippedPositions.Add(this.currentPosition);
										continue;
									}
									// The scope from before this tag's own xmlns attributes is
									// saved in the frame pushed for it.
									Dictionary<string,Tag> namespacesBefore;
									namespacesBefore=this.namespaces;
									this.MapNamespaces();

									this.tagNamespace = 
										(span.PrefixStart != -1)
											? this.namespaces[this.nameBuffer.ToString(span.PrefixStart, span.PrefixLength)]
											: this.defaultNamespace;
									ElementDefinition child;
									if ((child = this.currentElement.n423F(this.tagName, this.tagNamespace)) != null)
									{
										this.currentElement = child;
										if (this.tagNamespace == null && HtmlReader.Contains(this.emptyElements, this.tagName.n342A))
										{
											this.isEmptyElement = true;
										}
										if (!this.isEmptyElement)
										{
											this.elementStack.Push(new ElementFrame(child, namespacesBefore, this.defaultNamespace));
										}
										return true;
									}
									// Same auto-open and implied-close steps as for a pending tag;
									// see the pendingState 1 branch.
									if (this.elementStack.Count == 1)
									{
										switch (this.autoOpenStage)
										{
											case 1:
												this.currentElement = this.autoOpenElements[1];
												this.autoOpenStage = 2;
												this.pendingState = 1;
												this.elementStack.Push(new ElementFrame(this.currentElement, this.namespaces, this.defaultNamespace));
												this.nodeType = HtmlNodeType.Element;
												return true;
											case 2:
												this.currentElement = this.autoOpenElements[2];
												this.autoOpenStage = 3;
												this.pendingState = 1;
												this.elementStack.Push(new ElementFrame(this.currentElement, this.namespaces, this.defaultNamespace));
												this.nodeType = HtmlNodeType.Element;
												return true;
											default:
												this.elementStack.Pop();
												this.currentElement = null;
												this.nodeType = HtmlNodeType.Done;
												return true;
										}
									}
									else
									{
										if (this.CanCloseOptional(true))
										{
											this.elementStack.Pop();
											ElementFrame frame;
											if (this.elementStack.Count > 0)
											{
												frame = this.elementStack.Peek();
											}
											else
											{
												this.nodeType = HtmlNodeType.Done;
												return true;
											}
											this.pendingState = 1;
											this.currentElement = frame.Name;
											this.namespaces = frame.Namespaces;
											this.defaultNamespace = frame.DefaultNamespace;
											this.nodeType = HtmlNodeType.EndElement;
											return true;
										}
										// Last resort: FindAncestor searches down the stack for a
										// frame whose definition admits the tag, passing only
										// frames in strictElements. The stack is not popped;
										// instead closeDepth makes ReadElement attach the node
										// that many levels higher in the tree. Example: the top
										// frame is strict and its parent admits the tag, so
										// closeDepth is 1.
										this.closeDepth = this.FindAncestor(this.tagName, this.tagNamespace, ref child);
										if (this.closeDepth == 0)
										{
											// No ancestor admits the tag, so it is dropped; the
											// 5203/4616 flag works as in the pending branch.
											if (this.tagName.n342A != 5203 && this.tagName.n342A != 4616)
											{
												continue;
											}
											this.scriptSkipped = true;
											continue;
										}
										else
										{
											this.currentElement = child;
											if (this.tagNamespace == null && HtmlReader.Contains(this.emptyElements, this.tagName.n342A))
											{
												this.isEmptyElement = true;
											}
											if (!this.isEmptyElement)
											{
												this.elementStack.Push(new ElementFrame(child, namespacesBefore, this.defaultNamespace));
											}
											return true;
										}
									}
								}
								else
								{
									// A malformed start tag is dropped. Setting nodeType to a kind
									// other than text makes the next pass read a fresh character
									// instead of reusing currentChar; the skips further down rely
									// on the same rule.
									this.nodeType = HtmlNodeType.Element;
									this.skippedPositions.Add(this.currentPosition);
								}
							}
							else
							{
								NameSpan endSpan;
								if (this.ReadEndTag(out endSpan))
								{
									string endName = this.nameBuffer.ToString(endSpan.LocalStart, endSpan.LocalLength).ToLower();
									this.tagName = this.tags.n3384(endName);
									this.nodeType = HtmlNodeType.EndElement;
									// End tags with unknown names are dropped.
									if (this.tagName.n342A == 0)
									{
										this.skippedPositions.Add(this.currentPosition);
										continue;
									}
									this.tagNamespace =
										(endSpan.PrefixStart != -1)
											? this.namespaces[this.nameBuffer.ToString(endSpan.PrefixStart, endSpan.PrefixLength)]
											: this.defaultNamespace;
									// Empty elements have no frame to close, so their end tags are
									// ignored.
									if (HtmlReader.Contains(this.emptyElements, this.tagName.n342A))
									{
										this.skippedPositions.Add(this.currentPosition);
										continue;
									}
									ElementFrame endFrame;
									if (this.elementStack.Count > 0)
									{
										endFrame = this.elementStack.Peek();
									}
									else
									{
										throw new XmlParseException("Html parsing exception in ReadEndTag().");
									}
									// The end tag names a different element. If the top element's
									// end tag is optional and this tag closes it, the top is
									// popped below and pendingState 2 re-examines the same end tag
									// on the next call.
									if ((object)this.tagName != (object)endFrame.Name.LocalName || (object)this.tagNamespace != (object)endFrame.Name.n3386)
									{
										if (this.CanCloseOptional(false))
										{
											this.pendingState = 2;
										}
										else
										{
											// The mismatched end tag is dropped and the element
											// stays open.
											this.nodeType = HtmlNodeType.EndElement;
											continue;
										}
									}
									this.elementStack.Pop();
									// Closing the last frame ends the document.
									if (this.elementStack.Count == 0)
									{
										this.currentElement = null;
										this.nodeType = HtmlNodeType.Done;
										return true;
									}
									endFrame = this.elementStack.Peek();
									this.currentElement = endFrame.Name;
									this.namespaces = endFrame.Namespaces;
									this.defaultNamespace = endFrame.DefaultNamespace;
									return true;
								}
								// A failed end tag that ran into the end of input is fatal;
								// otherwise it is dropped.
								if (this.currentChar == (char)0)
								{
									throw new XmlParseException("Unexpected end of html file.");
								}
								this.nodeType = HtmlNodeType.EndElement;
								this.skippedPositions.Add(this.currentPosition);
							}
						}
						else if (this.currentChar != '!')
						{
							// Unknown markup after '<' is skipped through the next '>' or to the
							// end of input.
							while (this.currentChar != '>' && this.currentChar != (char)0)
							{
								this.ReadChar(false);
							}
							this.nodeType = HtmlNodeType.None;
							this.skippedPositions.Add(this.currentPosition);
						}
						else
						{
							if (this.ReadChar(false) == CharResult.EOF)
							{
								return false;
							}
							if (this.currentChar == '-')
							{
								if (this.ReadComment())
								{
									continue;
								}
								throw new XmlParseException("Unexpected end of comment section in html");
							}
							else
							{
								if (this.currentChar == '[')
								{
									// CDATA is returned only where text is allowed; otherwise it
									// is dropped and recorded.
									if (this.ReadCData())
									{
										ElementDefinition cdataElement = this.currentElement.n423F(this.pcdataTag, null);
										if (cdataElement != null)
										{
											this.currentElement = cdataElement;
											this.nodeType = HtmlNodeType.CDATA;
											return true;
										}
										this.skippedPositions.Add(this.currentPosition);
									}
									else
									{
										// A "<![" that is not CDATA is skipped up to the next '>'
										// or '<'.
										if (this.currentChar != '>' && this.currentChar != '<')
										{
											do
											{
											}
											while (this.currentChar != '>' && (this.currentChar != '<' && this.ReadChar(false) != CharResult.EOF));
										}
										this.nodeType = HtmlNodeType.None;
										this.skippedPositions.Add(this.currentPosition);
									}
								}
								else
								{
									// Anything else after "<!" is read as text, with "<!" put back
									// in front when the text is kept.
									if (!this.ReadText())
									{
										return false;
									}
									this.nodeType = HtmlNodeType.Text;
									if (this.textBuffer.Length != 0 && this.currentElement.n423F(this.pcdataTag, null) != null)
									{
										this.textBuffer.Insert(0, "<!");
										return true;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether an element with an optional end tag gives way to the tag just scanned
		/// (id). With opening true, the incoming tag is a start tag and the element is
		/// currentElement; with opening false, it is an end tag and the element is the stack top.
		/// Elements outside optionalEndTagElements never close here. A colgroup or head tag
		/// arriving while its matching flag is set throws.
		/// </summary>
		private bool CanCloseOptional(bool opening)
		{
			int id = this.tagName.n342A;
			if (id == 929)	// <colgroup
			{
				if(colgroupClosed)
					throw new XmlParseException("colgroup element: can't resolve optional end tag.");
			}

			if (id == 2467)	// <head
			{
				if(headClosed)
					throw new XmlParseException("head element: can't resolve optional end tag.");
			}
			int current;
			if (opening)
			{
				current = this.currentElement.LocalName.n342A;
				if (!HtmlReader.Contains(this.optionalEndTagElements, current))
				{
					return false;
				}
				// For each element id, lists which incoming start tags close it; for example 1389
				// closes before 1389 or 1719. Head closes only when slot 2 admits the incoming
				// tag, body and html never close this way, and colgroup closes for any start tag
				// that gets this far.
				switch (current)
				{
					case 512:
						return false;
					case 929:
						colgroupClosed = true;
						return true;
					case 1389:
						if (id == 1719 || id == 1389)
						{
							return true;
						}
						return false;
					case 1719:
						if (id == 1719 || id == 1389)
						{
							return true;
						}
						return false;
					case 2467:
						if (this.autoOpenElements[2].n423F(this.tagName, this.tagNamespace) != null)
						{
							headClosed = true;
							return true;
						}
						return false;
					case 2579:
						return false;
					case 3022:
						if (id == 3022)
						{
							return true;
						}
						return false;
					case 3825:
						if (id == 3825 || id == 3822)
						{
							return true;
						}
						return false;
					// 3874 closes before any id in blockElements.
					case 3874:
						if (HtmlReader.Contains(this.blockElements, id))
						{
							return true;
						}
						return false;
					case 5435:
						if (id == 5435 || id == 5633)
						{
							return true;
						}
						return false;
					case 5446:
					case 5544:
						if (id == 5544 || id == 5446 || id == 5633 || id == 5435 || id == 5541 || id == 5545)
						{
							return true;
						}
						return false;
					case 5541:
						if (id == 5545 || id == 5435)
						{
							return true;
						}
						return false;
					case 5545:
						if (id == 5541 || id == 5435)
						{
							return true;
						}
						return false;
					case 5633:
						if (id == 5633 || id == 5541 || id == 5545 || id == 5435)
						{
							return true;
						}
						return false;
					default:
						return false;
				}
			}
			else
			{
				current = this.elementStack.Peek().Name.LocalName.n342A;
				if (!HtmlReader.Contains(this.optionalEndTagElements, current))
				{
					return false;
				}
				// For end tags: body and head close on an end tag with id 2579, colgroup and 3874
				// close on any mismatched end tag, and the others close only on the listed ids.
				switch (current)
				{
					case 512:
					case 2467:
						if (id == 2579)
						{
							return true;
						}
						return false;
					case 929:
						colgroupClosed = true;
						return true;
					case 1389:
					case 1719:
						if (id == 1603)
						{
							return true;
						}
						return false;
					case 2579:
						return false;
					case 3022:
						if (id == 5719 || id == 3742 || id == 1534 || id == 3365)
						{
							return true;
						}
						return false;
					case 3825:
						if (id == 3822 || id == 4659)
						{
							return true;
						}
						return false;
					case 3874:
						return true;
					case 5435:
					case 5541:
					case 5545:
						if (id == 5310)
						{
							return true;
						}
						return false;
					case 5446:
					case 5544:
						if (id == 5310 || id == 5633)
						{
							return true;
						}
						return false;
					case 5633:
						if (id == 5310)
						{
							return true;
						}
						return false;
					// Every id in optionalEndTagElements has a case above, so this is reached only
					// if that array and this switch fall out of step.
					default:
						throw new XmlParseException("Unknown optional end tag element.");
				}
			}
		}

		/// <summary>
		/// Walks the stack from the top and returns how many frames it passed before reaching one
		/// whose definition admits name and ns, storing that definition in found. It returns 0 at
		/// the first frame that neither admits the tag nor is in strictElements, and returns 0 with
		/// found null when no frame admits it. Example: the top frame is strict and does not admit
		/// the tag, the next one does, so it returns 1.
		/// </summary>
		private int FindAncestor(Tag name, Tag ns, ref ElementDefinition found)
		{
			int depth = 0;
			bool matched = false;
			foreach (ElementFrame frame in this.elementStack)
			{
				if ((found = frame.Name.n423F(name, ns)) != null)
				{
					matched = true;
					break;
				}
				if (!HtmlReader.Contains(this.strictElements, frame.Name.n41FC))
				{
					return 0;
				}
				depth++;
			}
			if (matched)
			{
				return depth;
			}
			found = null;
			return 0;
		}

		/// <summary>
		/// Do namespace mapping
		/// </summary>
		private void MapNamespaces()
		{
			// Applies the xmlns declarations among the current tag's attributes. "xmlns:p" binds
			// prefix p. "xmlns" sets the default namespace, and a Tag whose n342A is 0 or
			// 100663296 clears it to null instead. The dictionary is copied at most once per call,
			// before the first binding.
			bool copied = false;
			foreach (AttributeSpan span in this.attributes)
			{
				if (span.PrefixStart != -1)
				{
					if (this.nameBuffer.ToString(span.PrefixStart, span.PrefixLength) == "xmlns")
					{
						if (!copied)
						{
							copied = true;
							this.namespaces = new Dictionary<string,Tag>(this.namespaces);
						}
						this.namespaces[this.nameBuffer.ToString(span.LocalStart, span.LocalLength)] = this.tags.n3384(this.nameBuffer.ToString(span.ValueStart, span.ValueLength));
					}
				}
				else if (this.nameBuffer.ToString(span.LocalStart, span.LocalLength) == "xmlns")
				{
					this.defaultNamespace = this.tags.n3384(this.nameBuffer.ToString(span.ValueStart, span.ValueLength));
					if (this.defaultNamespace.n342A == 0 || this.defaultNamespace.n342A == 100663296)
					{
						this.defaultNamespace = null;
					}
				}
			}
		}

		/// <summary>
		/// Bisection over an ascending, non-empty array. It narrows to the first index whose value
		/// is not below the target and compares that one; the shift applies to the sum, because +
		/// binds tighter than &gt;&gt;. Example: for {257, 401, 407} and 401, middle 1 sets high to
		/// 1, middle 0 moves low to 1, and values[1] equals 401.
		/// </summary>
		private static bool Contains(int[] values, int value)
		{
			int low = 0;
			int high = values.Length - 1;
			while (low != high)
			{
				int middle = low + high >> 1;
				if (values[middle] < value)
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}
			return values[low] == value;
		}

		/// <summary>
		/// Reads the rest of an element already entered, recursing into nested elements, and
		/// returns at its EndElement or when input ends. Any other token kind, including newline
		/// runs and Done, throws.
		/// </summary>
		private void Skip()
		{
			bool reading = this.Read();
			while (reading)
			{
				switch (this.NodeType)
				{
					case HtmlNodeType.Text:
					case HtmlNodeType.CDATA:
						reading = this.Read();
						break;
					case HtmlNodeType.Element:
						this.Skip();
						reading = this.Read();
						break;
					case HtmlNodeType.EndElement:
						return;
					default:
						throw new XmlParseException("Skip()");
				}
			}
		}

		private bool IsEmptyElement
		{
			get
			{
				return this.isEmptyElement;
			}
		}

		/// <summary>
		/// Start reading attribute loop. 
		/// </summary>
		/// <returns>Return true if first attribute exists</returns>
		private bool MoveToFirstAttribute()
		{
			// When a tag is pending, this returns false without moving, because the attribute
			// spans belong to that tag and not to the element being reported.
			if (this.NodeType == HtmlNodeType.Element && this.pendingState == 0)
			{
				this.onAttribute = true;
				if (this.attributes.Count > 0)
				{
					this.attributeIndex = 0;
					return true;
				}
				this.attributeIndex = -1;
				return false;
			}
			if (this.pendingState != 0)
			{
				return false;
			}
			throw new InvalidOperationException("MoveToFirstAttribute NodeType isn't Element.");
		}

		/// <summary>
		/// Find next attribute to loop.
		/// </summary>
		/// <returns>Returns true if next attribute exists</returns>
		private bool MoveToNextAttribute()
		{
			// After the last attribute it leaves attribute mode, so LocalName and NamespaceURI
			// describe the element again.
			if (this.attributeIndex != -1)
			{
				if (this.attributes.Count > this.attributeIndex + 1)
				{
					this.attributeIndex++;
					return true;
				}
				this.onAttribute = false;
				this.attributeIndex = -1;
				return false;
			}
			else
			{
				throw new InvalidOperationException("MoveToNextAttribute()");
			}
		}
		#endregion IXmlReader

		#region IXmlLengthReader

		/// <summary>
		/// Reads one character and keeps lineNumber and linePosition up to date. A NUL character,
		/// which is also how the stream reports its end, yields EOF.
		/// </summary>
		private CharResult ReadChar(bool decodeEntities)
		{
			this.currentChar = this.reader.ReadChar();
			this.entityRead = false;
			if (this.currentChar != '\n')
			{
				++this.linePosition;
			}
			else
			{
				this.linePosition = 1;
				++this.lineNumber;
			}
			// When entities are decoded, currentChar holds the decoded character and the result is
			// Entity. On an unknown or malformed entity, the raw text is in entityBuffer and
			// currentChar is 0, or holds the character that ended an unterminated name.
			if (decodeEntities && this.currentChar == '&')
			{
				if (!this.ReadEntity())
				{
					return CharResult.InvalidEntity;
				}
				this.entityRead = true;
				return CharResult.Entity;
			}
			else
			{
				if (this.currentChar == (char)0)
				{
					return CharResult.EOF;
				}
				return CharResult.Char;
			}
		}

		/// <summary>
		/// Decodes the entity after a '&amp;' and leaves its character in currentChar. It handles
		/// the "&amp;#" decimal, "&amp;#x" hexadecimal and named forms, all of which must end with
		/// ';'. Example: "&amp;#233;" builds 2, 23, then 233 and yields U+00E9.
		/// </summary>
		private bool ReadEntity()
		{
			this.entityBuffer.Remove(0, this.entityBuffer.Length);
			this.ReadChar(false);
			if (this.currentChar == '#')
			{
				this.entityBuffer.Append(this.currentChar);
				// The character after '#' is read from the stream directly, so it is not counted
				// in linePosition.
				this.currentChar = this.reader.ReadChar();
				int n = 0;
				if (this.currentChar == 'x' || this.currentChar == 'X')
				{
					this.entityBuffer.Append(this.currentChar);
					bool reading = true;
					while (reading)
					{
						// A value above 65535 cannot fit in a char. The loop stops with a digit in
						// currentChar, so the entity is reported as undecodable.
						if (n > 65535)
						{
							break;
						}
						this.ReadChar(false);
						switch (this.currentChar)
						{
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
								this.entityBuffer.Append(this.currentChar);
								n = (n << 4) + (int)this.currentChar - 48;
								continue;
							case 'A':
							case 'B':
							case 'C':
							case 'D':
							case 'E':
							case 'F':
								this.entityBuffer.Append(this.currentChar);
								n = (n << 4) + (int)this.currentChar - 65 + 10;
								continue;
							case 'a':
							case 'b':
							case 'c':
							case 'd':
							case 'e':
							case 'f':
								this.entityBuffer.Append(this.currentChar);
								n = (n << 4) + (int)this.currentChar - 97 + 10;
								continue;
							default:
								if (this.currentChar != ';')
								{
									this.entityBuffer.Append(this.currentChar);
								}
								reading = false;
								continue;
						}
					}
					if (this.currentChar == ';')
					{
						// The code point becomes a single char. For example, &#x41; gives n = 4*16
						// + 1 = 65, which is 'A'.
						this.currentChar = (char)n;
						return true;
					}
					this.currentChar = (char)0;
					return false;
				}
				else
				{
					// Each step either appends a digit or records the terminator. The loop ends on
					// the terminator or once n passes 65535.
					bool reading = true;
					while (true)
					{
						switch (this.currentChar)
						{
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
								this.entityBuffer.Append(this.currentChar);
								n = n * 10 + (int)this.currentChar - 48;
								break;
							default:
								if (this.currentChar != ';')
								{
									this.entityBuffer.Append(this.currentChar);
								}
								reading = false;
								break;
						}
						if (n > 65535 || !reading)
						{
							break;
						}
						this.ReadChar(false);
					}
					// As in the hex form, the code point becomes a single char.
					if (this.currentChar == ';')
					{
						this.currentChar = (char)n;
						return true;
					}
					this.currentChar = (char)0;
					return false;
				}
			}
			else
			{
				// Named form: reads up to eight letters or digits, and the name counts only if ';'
				// follows and entities contains it. Example: "&zz;" is not found, so ';' is kept
				// in entityBuffer and currentChar becomes 0, and callers copy "&zz;" back
				// unchanged. "&foo bar" leaves ' ' in currentChar, so callers copy "&foo" and then
				// handle the space as usual.
				while (char.IsLetterOrDigit(this.currentChar))
				{
					this.entityBuffer.Append(this.currentChar);
					this.ReadChar(false);
					if (this.entityBuffer.Length == 8)
					{
						break;
					}
				}
				char c;
				if (this.currentChar == ';' && this.entities.TryGetValue(this.entityBuffer.ToString(), out c))
				{
					this.currentChar = c;
					return true;
				}
				if (this.currentChar == ';')
				{
					this.entityBuffer.Append(this.currentChar);
					this.currentChar = (char)0;
				}
				return false;
			}
		}

		/// <summary>
		/// Moves currentChar to the next non-whitespace character, staying put if it is already on
		/// one. Returns false only at end of input.
		/// </summary>
		private bool SkipWhitespace()
		{
			if (char.IsWhiteSpace(this.currentChar))
			{
				while (this.ReadChar(false) != CharResult.EOF)
				{
					if (!char.IsWhiteSpace(this.currentChar))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scans a start tag whose first name character is in currentChar. It writes lowercased
		/// names into nameBuffer from offset 0, records the tag name in span and each attribute in
		/// attributes, and decodes entities in values while keeping their case. Example: `&lt;a
		/// href="x&amp;amp;y" id=k&gt;` leaves nameBuffer as `a href="x&amp;y" id=k`, with the href
		/// value at offset 8, length 3. Returns true on '&gt;' or "/&gt;" (setting isEmptyElement),
		/// and false on malformed input or end of input.
		/// </summary>
		private bool ReadStartTag(out NameSpan span)
		{
			span = default(NameSpan);
			bool reading = true;
			bool hasPrefix = false;
			this.nameBuffer.Append(char.ToLower(this.currentChar));
			while (reading)
			{
				if (this.ReadChar(false) == CharResult.EOF)
				{
					return false;
				}
				if (char.IsLetterOrDigit(this.currentChar) || this.currentChar == '-' || this.currentChar == '_')
				{
					this.nameBuffer.Append(char.ToLower(this.currentChar));
				}
				else if (this.currentChar == ':' && !hasPrefix)
				{
					span.PrefixStart = 0;
					span.PrefixLength = this.nameBuffer.Length;
					hasPrefix = true;
					this.nameBuffer.Append(char.ToLower(this.currentChar));
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (char.IsLetter(this.currentChar) || this.currentChar == '_')
					{
						span.LocalStart = this.nameBuffer.Length;
						this.nameBuffer.Append(char.ToLower(this.currentChar));
					}
					else
					{
						return false;
					}
				}
				else if (char.IsWhiteSpace(this.currentChar) || this.currentChar == '>' || this.currentChar == '/')
				{
					// The name ends at whitespace, '>' or '/'; a '/' must be followed directly by
					// '>'.
					if (hasPrefix)
					{
						span.LocalLength = this.nameBuffer.Length - span.LocalStart;
						this.nameBuffer.Append(char.ToLower(this.currentChar));
					}
					else
					{
						span.PrefixStart = -1;
						span.LocalStart = 0;
						span.LocalLength = this.nameBuffer.Length;
					}
					if (char.IsWhiteSpace(this.currentChar))
					{
						reading = false;
					}
					else
					{
						if (this.currentChar == '>')
						{
							return true;
						}
						if (this.ReadChar(false) == CharResult.EOF)
						{
							return false;
						}
						if (this.currentChar == '>')
						{
							this.isEmptyElement = true;
							return true;
						}
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			// Attribute loop: each pass starts on the character after the previous attribute.
			while (true)
			{
				if (!this.SkipWhitespace())
				{
					return false;
				}
				// A '<' inside a tag ends the scan as a failure.
				if (this.currentChar == '<')
				{
					this.nodeType = HtmlNodeType.Text;
					return false;
				}
				if (this.currentChar == '>')
				{
					return true;
				}
				if (this.currentChar == '/')
				{
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (this.currentChar == '>')
					{
						this.isEmptyElement = true;
						return true;
					}
					return false;
				}
				// The space keeps attribute texts apart in nameBuffer; no span includes it.
				this.nameBuffer.Append(' ');
				if (!this.SkipWhitespace())
				{
					return false;
				}
				AttributeSpan attribute;
				attribute = default(AttributeSpan);
				hasPrefix = false;
				int start = this.nameBuffer.Length;
				// An attribute that does not start with a letter or '_' is skipped by
				// SkipInvalidAttribute without recording a span.
				if (char.IsLetter(this.currentChar) || this.currentChar == '_')
				{
					this.nameBuffer.Append(char.ToLower(this.currentChar));
				}
				else if (!this.SkipInvalidAttribute())
				{
					return false;
				}
				bool skipped = false;
				reading = true;
				while (reading)
				{
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (char.IsLetterOrDigit(this.currentChar) || this.currentChar == '-' || this.currentChar == '_')
					{
						this.nameBuffer.Append(char.ToLower(this.currentChar));
					}
					else if (this.currentChar == ':' && !hasPrefix)
					{
						attribute.PrefixStart = start;
						attribute.PrefixLength = this.nameBuffer.Length - attribute.PrefixStart;
						hasPrefix = true;
						this.nameBuffer.Append(char.ToLower(this.currentChar));
						if (this.ReadChar(false) == CharResult.EOF)
						{
							return false;
						}
						if (char.IsLetter(this.currentChar) || this.currentChar == '_')
						{
							attribute.LocalStart = this.nameBuffer.Length;
							this.nameBuffer.Append(char.ToLower(this.currentChar));
						}
						else
						{
							if (!this.SkipInvalidAttribute())
							{
								return false;
							}
							reading = false;
							skipped = true;
						}
					}
					else if (this.currentChar == ' ' || this.currentChar == '=' || this.currentChar == '>' || this.currentChar == '/')
					{
						// Only a plain space, '=', '>' or '/' ends an attribute name. Any other
						// character, including a tab or newline, sends the attribute to
						// SkipInvalidAttribute.
						if (hasPrefix)
						{
							attribute.LocalLength = this.nameBuffer.Length - attribute.LocalStart;
							this.nameBuffer.Append(char.ToLower(this.currentChar));
						}
						else
						{
							attribute.PrefixStart = -1;
							attribute.LocalStart = start;
							attribute.LocalLength = this.nameBuffer.Length - attribute.LocalStart;
						}
						reading = false;
					}
					else
					{
						if (!this.SkipInvalidAttribute())
						{
							return false;
						}
						reading = false;
						skipped = true;
					}
				}
				if (!skipped)
				{
					if (!this.SkipWhitespace())
					{
						return false;
					}
					// With no '=', the attribute is recorded with an empty value at the end of the
					// buffer, and currentChar is left for the next pass.
					if (this.currentChar != '=')
					{
						attribute.ValueStart = this.nameBuffer.Length;
						attribute.ValueLength = 0;
						this.attributes.Add(attribute);
					}
					else
					{
						this.nameBuffer.Append(this.currentChar);
						if (this.ReadChar(false) == CharResult.EOF || !this.SkipWhitespace())
						{
							return false;
						}
						attribute.ValueStart = this.nameBuffer.Length;
						char quote;
						// Unquoted values end at whitespace or '>'. Quoted values end only at the
						// same quote, so they may contain both.
						if (this.currentChar != '"' && this.currentChar != '\'')
						{
							quote = ' ';
						}
						else
						{
							quote=this.currentChar;
							attribute.ValueStart += 1;
						}

						this.nameBuffer.Append(this.currentChar);
						reading = true;
						while (reading)
						{
							CharResult result = this.ReadChar(true);
							// For a failed entity with a character still pending, the raw text is
							// copied back and that character is handled as an ordinary one, so it
							// can still end the value.
							if (result == CharResult.InvalidEntity && this.currentChar != (char)0)
							{
								this.nameBuffer.Append('&');
								this.nameBuffer.Append(this.entityBuffer);
								result = CharResult.Char;
							}
							if (result == CharResult.Char)
							{
								bool inValue;
								if (quote == ' ')
								{
									if (!char.IsWhiteSpace(this.currentChar) && this.currentChar != '>')
									{
										inValue = true;
									}
									else
									{
										inValue = false;
									}
								}
								else
								{
									inValue = (this.currentChar != quote);
								}
								if (inValue)
								{
									this.nameBuffer.Append(this.currentChar);
								}
								else
								{
									reading = false;
									attribute.ValueLength = this.nameBuffer.Length - attribute.ValueStart;
									this.attributes.Add(attribute);
									if (quote != ' ')
									{
										this.nameBuffer.Append(this.currentChar);
									}
								}
							}
							else if (result == CharResult.Entity)
							{
								this.nameBuffer.Append(this.currentChar);
							}
							else {
								if (result != CharResult.InvalidEntity)
								{
									return false;
								}
								this.nameBuffer.Append('&');
								this.nameBuffer.Append(this.entityBuffer);
							}
						}
						// Moves past the closing quote or the whitespace that ended the value; a
						// '>' is kept so the top of the loop sees it.
						if (this.currentChar != '>')
						{
							this.ReadChar(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans an end tag name after "&lt;/" into nameBuffer in its original case; Read
		/// lowercases it. The name ends at a space or '&gt;', and any other character throws. After
		/// a space, only whitespace may come before '&gt;'; other content is skipped through '&gt;'
		/// and the tag is reported as failed.
		/// </summary>
		private bool ReadEndTag(out NameSpan span)
		{
			span = default(NameSpan);
			bool reading = true;
			bool hasPrefix = false;
			while (reading)
			{
				if (this.ReadChar(false) == CharResult.EOF)
				{
					return false;
				}
				if (char.IsLetterOrDigit(this.currentChar) || this.currentChar == '-' || this.currentChar == '_')
				{
					this.nameBuffer.Append(this.currentChar);
				}
				else if (this.currentChar == ':' && !hasPrefix)
				{
					span.PrefixStart = 0;
					span.PrefixLength = this.nameBuffer.Length;
					hasPrefix = true;
					this.nameBuffer.Append(this.currentChar);
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (char.IsLetter(this.currentChar) || this.currentChar == '_')
					{
						span.LocalStart = this.nameBuffer.Length;
						this.nameBuffer.Append(this.currentChar);
					}
					else
					{
						return false;
					}
				}
				else
				{
					if (this.currentChar == ' ' || this.currentChar == '>')
					{
						if (hasPrefix)
						{
							span.LocalLength = this.nameBuffer.Length - span.LocalStart;
							this.nameBuffer.Append(this.currentChar);
						}
						else
						{
							span.PrefixStart = -1;
							span.LocalStart = 0;
							span.LocalLength = this.nameBuffer.Length;
						}
						if (this.currentChar == ' ')
						{
							reading = false;
							continue;
						}
						return this.currentChar == '>';
					}
					else
					{
						throw new XmlParseException("Invalid end tag.");
					}
				}
			}

			if (!this.SkipWhitespace())
			{
				return false;
			}
			if (this.currentChar == '>')
			{
				return true;
			}
			while (this.currentChar != (char)0 && this.currentChar != '>')
			{
				this.ReadChar(false);
			}
			return false;
		}

		/// <summary>
		/// Skips an attribute that cannot be recorded by passing over its name to '=' and then over
		/// one value, quoted or not. Returns true when the value ends or the tag ends with '&gt;'
		/// or "/&gt;", and false only at end of input. Some of the characters passed are appended
		/// to nameBuffer, but no span refers to them.
		/// </summary>
		private bool SkipInvalidAttribute()
		{
			if (this.currentChar == '>')
			{
				return true;
			}
			while (true)
			{
				if (this.ReadChar(false) == CharResult.EOF)
				{
					return false;
				}
				if (this.currentChar == '=')
				{
					break;
				}
				if (this.currentChar == '/')
				{
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (this.currentChar == '>')
					{
						return true;
					}
					this.nameBuffer.Append('/');
					this.nameBuffer.Append(this.currentChar);
				}
				else if (this.currentChar == '>')
				{
					return true;
				}
			}
			if (!this.SkipWhitespace())
			{
				return false;
			}
			char quote;
			if (this.currentChar != '"' && this.currentChar != '\'')
			{
				quote = ' ';
			}
			else
			{
				quote = this.currentChar;
			}
			while (true)
			{
				if (this.ReadChar(false) == CharResult.EOF)
				{
					return false;
				}
				if (this.currentChar == '/')
				{
					if (this.ReadChar(false) == CharResult.EOF)
					{
						return false;
					}
					if (this.currentChar == '>')
					{
						return true;
					}
					this.nameBuffer.Append('/');
					this.nameBuffer.Append(this.currentChar);
				}
				else if (this.currentChar == '>')
				{
					return true;
				}
				// For an unquoted value the quote is ' ', so the value ends at the first space.
				if (this.currentChar == quote)
				{
					break;
				}
				this.nameBuffer.Append(this.currentChar);
			}
			this.nameBuffer.Append(this.currentChar);
			this.ReadChar(false);
			return true;
		}

		/// <summary>
		/// Called with '[' in currentChar after "&lt;!". Checks that the next six characters spell
		/// "CDATA[" (case-sensitive), then copies text until "]]&gt;". brackets counts consecutive
		/// ']' characters, which are copied too, and a '&gt;' after two or more of them removes the
		/// last two. Example: "a]]&gt;" gives "a", and "]]]&gt;" gives "]".
		/// </summary>
		private bool ReadCData()
		{
			this.textBuffer.Remove(0, this.textBuffer.Length);
			this.tokenBuffer.Remove(0, this.tokenBuffer.Length);
			this.tokenBuffer.Append(this.currentChar);
			for (int i = 0; i < 6; i++)
			{
				if (this.ReadChar(false) != CharResult.Char)
				{
					return false;
				}
				if (this.currentChar == '>' || this.currentChar == '<')
				{
					return false;
				}
				this.tokenBuffer.Append(this.currentChar);
			}
			if (this.tokenBuffer.ToString() != "[CDATA[")
			{
				return false;
			}
			int brackets = 0;
			while (this.ReadChar(false) != CharResult.EOF)
			{
				char c = this.currentChar;
				if (c != '>')
				{
					if (c == ']')
					{
						this.textBuffer.Append(this.currentChar);
						brackets++;
						continue;
					}
				}
				else if (brackets > 1)
				{
					this.textBuffer.Remove(this.textBuffer.Length - 2, 2);
					return true;
				}
				this.textBuffer.Append(this.currentChar);
				brackets = 0;
			}
			return false;
		}

		/// <summary>
		/// Collects text from currentChar up to the next literal '&lt;', which is left in
		/// currentChar for Read to reuse. Entities are decoded, a decoded '&lt;' does not end the
		/// text, and undecodable entities are copied back verbatim. isWhitespace stays true only if
		/// every character collected was whitespace. Returns false at end of input.
		/// </summary>
		private bool ReadText()
		{
			this.textBuffer.Remove(0, this.textBuffer.Length);
			this.textBuffer.Append(this.currentChar);
			this.isWhitespace = char.IsWhiteSpace(this.currentChar);
			while (true)
			{
				CharResult result = this.ReadChar(true);
				if (result == CharResult.InvalidEntity && this.currentChar != (char)0)
				{
					this.textBuffer.Append('&');
					this.textBuffer.Append(this.entityBuffer);
					result = CharResult.Char;
				}
				if (result == CharResult.Char)
				{
					if (this.currentChar == '<')
					{
						break;
					}
					if (!char.IsWhiteSpace(this.currentChar))
					{
						this.isWhitespace = false;
					}
					this.textBuffer.Append(this.currentChar);
				}
				else
				{
					if (result == CharResult.Entity)
					{
						if (!char.IsWhiteSpace(this.currentChar))
						{
							this.isWhitespace = false;
						}
						this.textBuffer.Append(this.currentChar);
					}
					else
					{
						if (result != CharResult.InvalidEntity)
						{
							return false;
						}
						this.textBuffer.Append('&');
						this.textBuffer.Append(this.entityBuffer);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Collects a run of '\r' and '\n' starting at currentChar and returns true on the first
		/// other character, leaving it in currentChar with entityRead set if it was decoded.
		/// Returns false at end of input.
		/// </summary>
		private bool ReadNewLines()
		{
			this.textBuffer.Remove(0, this.textBuffer.Length);
			this.textBuffer.Append(this.currentChar);
			CharResult result;
			while ((result = this.ReadChar(true)) != CharResult.EOF)
			{
				if (result == CharResult.Char || result == CharResult.Entity)
				{
					if (this.currentChar != '\n' && this.currentChar != '\r')
					{
						return true;
					}
					this.textBuffer.Append(this.currentChar);
				}
			}
			return false;
		}

		/// <summary>
		/// Called with the first '-' after "&lt;!" in currentChar. It requires a second '-', then
		/// skips to a '&gt;' preceded by at least two '-'; for example "&lt;!----&gt;" closes at
		/// its '&gt;'. Sets nodeType to None so that Read reads a fresh character afterwards.
		/// </summary>
		private bool ReadComment()
		{
			int dashes = 0;
			if (this.ReadChar(false) != CharResult.Char || this.currentChar != '-')
			{
				return false;
			}
			this.nodeType = HtmlNodeType.None;
			while (this.ReadChar(false) == CharResult.Char)
			{
				char c = this.currentChar;
				if (c == '>')
				{
					if (dashes > 1)
					{
						return true;
					}
					dashes = 0;
				}
				else
				{
					if (c == '-')
					{
						dashes++;
						continue;
					}
					dashes = 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Called with 'd' or 'D' in currentChar. The next seven characters, lowercased, must spell
		/// "doctype " with a plain trailing space, so "&lt;!DOCTYPE html&gt;" passes and a newline
		/// after DOCTYPE fails. The rest is skipped through '&gt;'.
		/// </summary>
		private bool ReadDoctype()
		{
			this.tokenBuffer.Remove(0, this.tokenBuffer.Length);
			this.tokenBuffer.Append('d');
			for (int i = 0; i < 7; i++)
			{
				if (this.ReadChar(false) != CharResult.Char)
				{
					return false;
				}
				this.tokenBuffer.Append(char.ToLower(this.currentChar));
			}
			if (this.tokenBuffer.ToString() != "doctype ")
			{
				return false;
			}

			while (this.ReadChar(false) == CharResult.Char)
			{
				if (this.currentChar == '>')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Skips everything up to and including the next '&gt;'; returns false at end of input.
		/// </summary>
		private bool SkipProcessingInstruction()
		{
			this.tokenBuffer.Remove(0, this.tokenBuffer.Length);
			while (this.ReadChar(false) == CharResult.Char)
			{
				if (this.currentChar == '>')
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#endregion

		#region IXmlLineInfo
		/// <summary>
		/// Line information is always available, because the reader tracks it for every character.
		/// </summary>
		bool IXmlLineInfo.HasLineInfo()
		{
			return true;
		}

		/// <summary>
		/// These are live values: they report where the scanner is now, not where a node began.
		/// </summary>
		int IXmlLineInfo.LineNumber
		{
			get
			{
				return this.lineNumber;
			}
		}

		int IXmlLineInfo.LinePosition
		{
			get
			{
				return this.linePosition;
			}
		}

		#endregion

		/// <summary>
		/// Offsets of one attribute's parts in nameBuffer. PrefixStart is -1 when the attribute has
		/// no prefix, and the value span excludes quotes.
		/// </summary>
		private struct AttributeSpan
		{
			private int prefixStart;
			public int PrefixStart
			{
				get{
					return this.prefixStart;
				}
				set{
					this.prefixStart=value;
				}
			}
			
			private int prefixLength;
			public int PrefixLength {
					get{
						return this.prefixLength;
				    }
					set{
						this.prefixLength=value;
					}
			}
			
			private int localStart;
			public int LocalStart  {
					get{
						return this.localStart;
					}
					set{
						this.localStart=value;
					}
			}
			
			private int localLength;
			public int LocalLength {
					get{
						return localLength;
					}
					set{
						this.localLength=value;
					}
			}
			
			private int valueStart;
			public int ValueStart  {
					get{
						return valueStart;
					}
					set{
						this.valueStart=value;
					}
			}

			private int valueLength;
			public int ValueLength {
					get{
						return this.valueLength;
					}
				    set{
						this.valueLength=value;
					}
			}
		}

		/// <summary>
		/// Snapshot pushed for each open element: its definition, plus the namespace scope and
		/// default namespace that Read restores when the element above it closes.
		/// </summary>
		private struct ElementFrame
		{
			public readonly ElementDefinition Name;
			public readonly Dictionary<string,Tag> Namespaces;
			public readonly Tag DefaultNamespace;

			public ElementFrame(ElementDefinition element, Dictionary<string,Tag> namespaces, Tag defaultNamespace)
			{
				this.Name = element;
				this.Namespaces = namespaces;
				this.DefaultNamespace = defaultNamespace;
			}

			/// <summary>
			/// A frame hashes the same as its element definition.
			/// </summary>
			public override int GetHashCode()
			{
				return this.Name.GetHashCode();
			}
		}

		/// <summary>
		/// Offsets of a tag's prefix and local name in nameBuffer. A prefix, when present, starts
		/// at 0; otherwise PrefixStart is -1.
		/// </summary>
		private struct NameSpan
		{
			private int prefixStart;
			public int PrefixStart
			{
				get{
					return this.prefixStart;
				}
				set{
					this.prefixStart=value;
				}
			}			

			private int prefixLength;
			public int PrefixLength
			{
				get{
					return this.prefixLength;
				}
				set{
					this.prefixLength = value;
				}
			}

			private int localStart;
			public int LocalStart
			{
				get{
					return this.localStart;
				}
				set{
					this.localStart = value;
				}
			}
		
			private int localLength;
			public int LocalLength
			{
				get{
					return this.localLength;
				}
				set{
					this.localLength = value;
				}
			}
		}

		/// <summary>
		/// Position stored in skippedPositions; it is public because LineInfos exposes it.
		/// </summary>
		public struct LineInfo
		{
			public int LineNumber;
			public int LinePosition;

			public LineInfo(int lineNumber, int linePosition)
			{
				this.LineNumber = lineNumber;
				this.LinePosition = linePosition;
			}
		}

		/// <summary>
		/// None marks tokens that yield nothing, such as comments and skipped markup. Like every
		/// kind other than Text and SignificantWhitespace, it makes the next Read fetch a new
		/// character.
		/// </summary>
		private enum HtmlNodeType
		{
			Text,
			CDATA,
			SignificantWhitespace,
			Element,
			EndElement,
			Done,
			None
		}

		/// <summary>
		/// Result of ReadChar: a plain character, a decoded entity, an entity that could not be
		/// decoded (raw text in entityBuffer), or end of input.
		/// </summary>
		private enum CharResult
		{
			Char,
			Entity,
			InvalidEntity,
			EOF
		}

		/// <summary>
		/// Forward-only character source that decodes one byte at a time, so its decoder can be
		/// swapped between any two characters when a meta tag names a charset. End of input is
		/// reported as '\0'.
		/// </summary>
		private class HtmlStreamReader : TextReader
		{
			private Decoder decoder;
			private Stream stream;
			/// <summary>
			/// The first four bytes of the stream, used to detect the encoding
			/// </summary>
			private byte[] header;
			/// <summary>
			/// For reading one byte
			/// </summary>
			private byte[] singleByte;
			private char[] singleChar;
			/// <summary>
			/// Position of the next header byte to decode; once it is above 3 the header is used up
			/// and bytes come from the stream. Its start value comes from the sniffer, so header
			/// bytes before it are never decoded.
			/// </summary>
			private int headerIndex;

			/// <summary>
			/// Reads the first four bytes up front and chooses the decoder from them with
			/// EncodingSniffer.n41D4, falling back to Encoding.Default when that returns null. A
			/// stream that yields fewer than four bytes on the first read throws ArgumentException.
			/// </summary>
			public HtmlStreamReader(Stream stream)
			{
				if (stream == null)
				{
					throw new ArgumentNullException("stream");
				}
				this.stream = stream;
				this.header = new byte[4];
				if (stream.Read(this.header, 0, 4) < 4)
				{
					throw new ArgumentException("Invalid stream.");
				}
				Encoding encoding = EncodingSniffer.n41D4(this.header, out this.headerIndex);
				this.decoder = ((encoding == null) ? Encoding.Default.GetDecoder() : encoding.GetDecoder());
				this.singleChar = new char[1];
				this.singleByte = new byte[1];
			}

			/// <summary>
			/// Feeds bytes to the decoder one at a time until it produces a character; with a
			/// multi-byte encoding, several bytes may pass before count becomes 1. Header bytes are
			/// used before the stream, and '\0' is returned at end of stream.
			/// </summary>
			public char ReadChar()
			{
				int count = 0;
				while (count == 0)
				{
					if (this.headerIndex > 3)
					{
						int value = this.stream.ReadByte();
						if (value == -1)
						{
							return '\0';
						}
						this.singleByte[0] = (byte)value;
						count = this.decoder.GetChars(this.singleByte, 0, 1, this.singleChar, 0);
					}
					else
					{
						count = this.decoder.GetChars(this.header, this.headerIndex, 1, this.singleChar, 0);
						this.headerIndex++;
					}
				}
				return this.singleChar[0];
			}

			#region Reader Members
			/// <summary>
			/// Replaces the decoder from the next byte on; bytes already decoded are not decoded
			/// again.
			/// </summary>
			public Decoder Decoder
			{
				set
				{
					this.decoder = value;
				}
			}

			public override void Close()
			{
				this.Dispose(true);
			}

			/// <summary>
			/// Closes the stream only when disposing, and clears the fields only once. After that,
			/// Read(char[], int, int) throws ObjectDisposedException.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				try
				{
					if (disposing && this.stream != null)
					{
						this.stream.Close();
					}
				}
				finally
				{
					if (this.stream != null)
					{
						this.stream = null;
						this.decoder = null;
						this.singleByte = null;
						this.header = null;
						this.singleChar = null;
						base.Dispose(disposing);
					}
				}
			}
			/// <summary>
			/// Can read only forward
			/// </summary>
			public override int Peek()
			{
				throw new InvalidOperationException("HtmlStreamReader.Peek()");
			}

			public override int Read()
			{
				return (int)this.ReadChar();
			}

			/// <summary>
			/// Copies characters until count is reached or '\0' marks the end, and returns how many
			/// were copied.
			/// </summary>
			public override int Read(char[] buffer, int index, int count)
			{
				int read = 0;
				if (this.stream == null)
				{
					throw new ObjectDisposedException("HtmlStreamReader");
				}
				while (read < count)
				{
					char c = this.ReadChar();
					if (c == (char)0)
					{
						break;
					}
					buffer[index + read] = c;
					read++;
				}
				return read;
			}

			/// <summary>
			/// Collects characters until '\0'.
			/// </summary>
			public override string ReadToEnd()
			{
				StringBuilder stringBuilder = new StringBuilder();
				char c;
				while ((c = this.ReadChar()) != (char)0)
				{
					stringBuilder.Append(c);
				}
				return stringBuilder.ToString();
			}

			public override int ReadBlock(char[] buffer, int index, int count)
			{
				return this.Read(buffer, index, count);
			}

			/// <summary>
			/// The line ends at '\n', which is dropped; a '\r' before it stays in the result.
			/// </summary>
			public override string ReadLine()
			{
				StringBuilder stringBuilder = new StringBuilder();
				char c;
				while ((c = this.ReadChar()) != (char)0)
				{
					if (c == '\n')
					{
						break;
					}
					stringBuilder.Append(c);
				}
				return stringBuilder.ToString();
			}
			#endregion
		}
	}
}
