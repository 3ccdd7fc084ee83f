/*
 * Parses CSS text into StyleSheet rules and @page directives. The public Parse overloads load a
 * string or a DataSource and reset the read offset, then hand off to a private loop that calls
 * Read. Read tokenizes at-rules, selectors and braces and reports each step through parserState.
 * Each selector adds a NodeDescriptor rule; the following block's declarations are read with
 * MoveToNextAttribute, and the AttributeFactory registered for each property name parses them into
 * attributeStorage, which is then copied into every rule still waiting for a block. @import
 * recurses through ParseCssStylesheetUrl, which saves and restores the reader, offset, media and
 * namespace fields, and @media pushes the enclosing media flags onto mediaStack until the matching
 * '}' pops them. During a parse the instance is the tree's IXmlLineInfo, and all helpers advance
 * the same position field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Styles
{
	using CssAttribute = Dalronia.Xml.IAttribute;
	using XAttribute = Dalronia.Xml.Attributes.PositionedValueAttribute;
	using ParseException = global::Parsing.Errors.ParseException;
	/// <summary>
	/// Implements CSS stylesheet parser.
	/// </summary>
	public class CssParser : IXmlLineInfo
	{
		#region Inner types

		#region enum ParseState

		/// <summary>
		/// Outcome of the latest Read call; the parse loops switch on it, and Read and
		/// MoveToNextAttribute also inspect its previous value, for example a '{' only opens a
		/// block right after SelectorStart.
		/// </summary>
		public enum ParseState : int
		{
			/// <summary>
			/// A '{' followed a selector and was consumed; the declarations come next and are read
			/// with MoveToNextAttribute.
			/// </summary>
			BlockStart = 0,
			/// <summary>
			/// ReadSelector filled selectors, or a bare '{' cleared them, and the caller adds one
			/// rule for them.
			/// </summary>
			SelectorStart = 1,
			ImportRule = 2,
			/// <summary>
			/// Accepted by Parse without any action.
			/// </summary>
			Ignored = 3,
			PageRuleStart = 4,
			/// <summary>
			/// End of input, or a closing brace or unknown character that ends parsing; the private
			/// Parse returns as soon as Read reports it with true.
			/// </summary>
			None = 5,
			/// <summary>
			/// A selector could not be read and the text up to just past the next '}' was skipped,
			/// so the rules still waiting for a block are discarded.
			/// </summary>
			RuleEnd = 6
		}

		#endregion

		#endregion

		#region Constants and Fields
		const string namespaceDefaultUri = "#default";

		/// <summary>
		/// Supplied by the caller and used to intern property names, whose Int selects the
		/// AttributeFactory, as well as attribute-selector names, page names, plain element names
		/// and namespace values.
		/// </summary>
		private readonly TagTable tagTable;
		/// <summary>
		/// Supplied by the caller; interns names in the namespace-aware selector paths and the
		/// "class" and "id" attribute names for class and id selectors.
		/// </summary>
		private readonly TagTable urlTable;
		/// <summary>
		/// Maps the Int of a property name interned in tagTable to the factory that parses that
		/// property's value; names without an entry are ignored.
		/// </summary>
		private readonly ChainedDictionary<int, AttributeFactory> attributes;

		/// <summary>
		/// Scratch element reused for every declaration block: Reset clears it, factories write
		/// into it, and UseSecondary is toggled around both parsing and copying; its Content is the
		/// tree being styled.
		/// </summary>
		private readonly CssXmlElement attributeStorage;

		private readonly FileProvider fileProvider;

		/// <summary>
		/// Base line and column reported through LineNumber and LinePosition; taken from the tree
		/// or the style attribute and set to zero while an imported file is read.
		/// </summary>
		private int stylesheetSourceLineNumber;
		private int stylesheetSourceLinePosition;

		private Dictionary<string, Tag> namespaceUriStorage;

		private ParseState parserState;

		/// <summary>
		/// Offset into styleInput shared by every reader method; LinePosition adds it to the base
		/// column.
		/// </summary>
		private int position;

		/// <summary>
		/// Parts of the selector being read, in source order, with CombinatorSelector entries
		/// between compound parts; cleared at the start of each ReadSelector call.
		/// </summary>
		private readonly List<IStyleFilter> selectors;
		private ParseContext.CssReader styleInput;
		private ParseContext stylesheetImportUrl;
		/// <summary>
		/// Media flags stamped on each new rule; ReadMedia replaces it and pushes the previous
		/// value onto mediaStack.
		/// </summary>
		private PrintFlags selectorType;

		/// <summary>
		/// Set by ReadCssAttributeValue when the current declaration ends in !important; the block
		/// loops copy it into attributeStorage.UseSecondary before the factory parses that
		/// declaration.
		/// </summary>
		private bool important;
		/// <summary>
		/// Flags added by ReadPseudoClasses while a selector is read; cleared in ReadSelector and
		/// stored with the rule in the Selector.
		/// </summary>
		private BorderFlags pseudoElement;
		/// <summary>
		/// Value text of the latest declaration, produced by ReadCssAttributeValue and passed to
		/// AttributeFactory.Parse.
		/// </summary>
		private ParseContext currentSelector;
		/// <summary>
		/// Interned property name of the latest declaration, set by MoveToNextAttribute; its Int is
		/// the key into attributes.
		/// </summary>
		private Tag blockNode;

		private readonly TagTable pseudoClassTable;
		private readonly TagTable mediaTable;
		private readonly TagTable pageMarginTable;

		private Stack<PrintFlags> mediaStack = new Stack<PrintFlags>();
		/// <summary>
		/// Open quotes, parentheses, brackets and braces inside the value being scanned, so that a
		/// ';' or '}' inside them does not end the value.
		/// </summary>
		private readonly Stack<char> styleChars = new Stack<char>();
		/// <summary>
		/// Keys of imports currently on the parse path, made of url and content, so a stylesheet
		/// importing itself directly or through a chain is not entered again.
		/// </summary>
		private readonly HashSet<string> activeImports = new HashSet<string>();
		#endregion

		#region Constructors and Destructors

		public CssParser(TagTable tagTable, TagTable urlTable, ChainedDictionary<int, AttributeFactory> attributeCollectionWithPublicIDKey)
		{
			this.tagTable = tagTable;
			this.urlTable = urlTable;
			this.attributes = attributeCollectionWithPublicIDKey;
			fileProvider = new FileProvider(false);
			// The numbers 1 to 29 registered here are the case labels in ReadPseudoClasses, so
			// renumbering must be repeated there.
			this.pseudoClassTable = new TagTable(29, true);
			pseudoClassTable.Register("active", 1);
			pseudoClassTable.Register("after", 2);
			pseudoClassTable.Register("before", 3);
			pseudoClassTable.Register("checked", 4);
			pseudoClassTable.Register("disabled", 5);
			pseudoClassTable.Register("empty", 6);
			pseudoClassTable.Register("enabled", 7);
			pseudoClassTable.Register("first-child", 8);
			pseudoClassTable.Register("first-letter", 9);
			pseudoClassTable.Register("first-line", 10);
			pseudoClassTable.Register("first-of-type", 11);
			pseudoClassTable.Register("focus", 12);
			pseudoClassTable.Register("hover", 13);
			pseudoClassTable.Register("indetrminate", 14);
			pseudoClassTable.Register("lang", 15);
			pseudoClassTable.Register("last-child", 16);
			pseudoClassTable.Register("last-of-type", 17);
			pseudoClassTable.Register("link", 18);
			pseudoClassTable.Register("not", 19);
			pseudoClassTable.Register("nth-child", 20);
			pseudoClassTable.Register("nth-last-child", 21);
			pseudoClassTable.Register("nth-last-of-type", 22);
			pseudoClassTable.Register("nth-of-type", 23);
			pseudoClassTable.Register("only-child", 24);
			pseudoClassTable.Register("only-of-type", 25);
			pseudoClassTable.Register("root", 26);
			pseudoClassTable.Register("selection", 27);
			pseudoClassTable.Register("target", 28);
			pseudoClassTable.Register("visited", 29);
			// Media values are single bits, and ParseMediaTypes and ReadMedia map each case label
			// to the matching PrintFlags member and OR them, e.g. "print, tv" gives Print | Tv.
			mediaTable = new TagTable(11, true);
			mediaTable.Register("aural", 1);
			mediaTable.Register("braille", 2);
			mediaTable.Register("embossed", 4);
			mediaTable.Register("handheld", 8);
			mediaTable.Register("print", 16);
			mediaTable.Register("projection", 32);
			mediaTable.Register("screen", 64);
			mediaTable.Register("speech", 128);
			mediaTable.Register("tty", 256);
			mediaTable.Register("tv", 512);
			// ReadPageMarginBox casts these numbers to NodeKind and treats 0 as an unknown name,
			// so every registered value is at least 1.
			pageMarginTable = new TagTable(23, false);
			pageMarginTable.Register("bottom-center", 8);
			pageMarginTable.Register("bottom-left", 7);
			pageMarginTable.Register("bottom-left-corner", 6);
			pageMarginTable.Register("bottom-right", 9);
			pageMarginTable.Register("bottom-right-corner", 10);
			pageMarginTable.Register("left-bottom", 13);
			pageMarginTable.Register("left-middle", 12);
			pageMarginTable.Register("left-top", 11);
			pageMarginTable.Register("right-bottom", 16);
			pageMarginTable.Register("right-middle", 15);
			pageMarginTable.Register("right-top", 14);
			pageMarginTable.Register("top-center", 3);
			pageMarginTable.Register("top-left", 2);
			pageMarginTable.Register("top-left-corner", 1);
			pageMarginTable.Register("top-right", 4);
			pageMarginTable.Register("top-right-corner", 5);
			selectors = new List<IStyleFilter>();
			attributeStorage = new CssXmlElement();
			selectorType = PrintFlags.All;
			important = false;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses stylesheet text, such as the body of a style element, taking the tree's current
		/// line and column as the base for positions. Null cssData or tree throws
		/// ArgumentNullException; a null or empty stylesheet returns without adding rules.
		/// </summary>
		public void Parse(StyleSheet cssData, string stylesheet, XmlTree tree, PrintFlags mediaType)
		{
			if (ReferenceEquals(cssData, null))
				throw new ArgumentNullException("cssData");

			if (ReferenceEquals(tree, null))
				throw new ArgumentNullException("tree");

			if (string.IsNullOrEmpty(stylesheet))
				return;

			//line info support
			this.stylesheetSourceLineNumber = tree.LineNumber;
			this.stylesheetSourceLinePosition = tree.LinePosition;
			// The parser is the tree's line info for the duration of the parse, so positions
			// reported while parsing come from the CSS offset; the previous value is put back
			// afterwards.
			IXmlLineInfo xmlLineInfo = tree.LineInfo;
			tree.LineInfo = this;

			this.styleInput = new ParseContext.CssReader(stylesheet);
			this.attributeStorage.Content = tree;
			this.position = 0;
			// Offset 0 was set just before, which SkipInvalidCommentMarkers requires in order to
			// act.
			SkipInvalidCommentMarkers(ref this.position);

			Parse(cssData, tree, mediaType);
			tree.LineInfo = xmlLineInfo;
		}

		public void Parse(StyleSheet cssData, DataSource fileItem, XmlTree tree, PrintFlags mediaType)
		{
			if (ReferenceEquals(cssData, null))
				throw new ArgumentNullException("cssData");

			if (ReferenceEquals(tree, null))
				throw new ArgumentNullException("tree");

			if (fileItem == null)
				return;

			//line info support
			IXmlLineInfo xmlLineInfo = tree.LineInfo;
			DataSource xmlFileItem = tree.Source;
			tree.Source = fileItem;
			tree.LineInfo = this;

			//load file contents
			try
			{
				StreamReader sr = new StreamReader(fileItem.GetStream(), Encoding.UTF8);
				this.styleInput = new ParseContext.CssReader(sr.ReadToEnd());
				sr.Close();
			}
			catch
			{
				tree.LineInfo = xmlLineInfo;
				tree.Source = xmlFileItem;
				return;
			}

			this.attributeStorage.Content = tree;
			this.position = 0;
			SkipInvalidCommentMarkers(ref position);

			Parse(cssData, tree, mediaType);

			//restore reader state
			tree.LineInfo = xmlLineInfo;
			tree.Source = xmlFileItem;
		}

		/// <summary>
		/// Drives Read until it reports None or end of input. firstNewItem marks the first rule
		/// still waiting for a declaration block and screenedNewItem the end of the rules added
		/// since. For example, with 5 rules already present, "a, b { color: red }" adds rules 5 and
		/// 6 in two SelectorStart steps, the block is copied into both, and firstNewItem becomes 7.
		/// </summary>
		private void Parse(StyleSheet cssData, XmlTree tree, PrintFlags mediaType)
		{
			int firstNewItem = cssData.RuleCount;
			int screenedNewItem = firstNewItem;

			//clear variables
			this.mediaStack.Clear();
			// Every rule of this sheet starts with the caller's media flags until an @media or
			// @import media list replaces them.
			this.selectorType = mediaType;

			while (Read())
				switch (this.parserState)
				{
					case ParseState.SelectorStart:
						{
							// selectorType and pseudoElement are captured now, so the media flags
							// in force when the selector is read apply to the rule.
							cssData.AddRule(new NodeDescriptor(new Selector(selectors.ToArray(), this.selectorType, this.pseudoElement)));
							screenedNewItem++;
						}
						break;
					case ParseState.RuleEnd:
						{
							// One selector of the group was invalid, so every rule added for the
							// group so far is removed, including valid ones before it.
							cssData.RemoveRange(firstNewItem, screenedNewItem - firstNewItem);
							screenedNewItem = firstNewItem;
						}
						break;
					case ParseState.BlockStart:
						{
							// MoveToNextAttribute returns true once per declaration and false at
							// the block's end, where it consumes the '}' and sets the state to
							// None.
							this.attributeStorage.Reset();

							//read attributes
							while (MoveToNextAttribute())
							{
								// important was just set by ReadCssAttributeValue for this
								// declaration, so each declaration is parsed with its own flag.
								this.attributeStorage.UseSecondary = this.important;

								AttributeFactory attr;
								if (this.attributes.TryGetValue(this.blockNode.Int, out attr))
									attr.Parse(currentSelector, this.attributeStorage, null, tree);
							}

							// A block with no usable declaration, e.g. "a { }" or one with only
							// unknown properties, removes the rules it would have applied to.
							if (this.attributeStorage.Attributes.Count == 0)
							{
								cssData.RemoveRange(firstNewItem, screenedNewItem - firstNewItem);
								screenedNewItem = firstNewItem;
							}
							else
							{
								// Each pending rule first receives the attributes seen with
								// UseSecondary true, passed with true, then those seen with it
								// false, passed with false; Depth is copied as well.
								for (int i = firstNewItem; i < screenedNewItem; i++)
								{
									this.attributeStorage.UseSecondary = true;
									cssData[i].AddAttributes(this.attributeStorage.Attributes, true);
									this.attributeStorage.UseSecondary = false;
									cssData[i].AddAttributes(this.attributeStorage.Attributes, false);
									cssData[i].Depth = this.attributeStorage.Depth;
								}
								// Later selectors start a new group, so the next block does not
								// touch the rules just filled.
								firstNewItem = screenedNewItem;
							}
						}
						break;
					case ParseState.ImportRule:
						{
							// The imported sheet appends its rules to cssData; both markers then
							// move to the new count so the next block in this sheet only applies
							// to rules added after the import.
							ParseCssStylesheetUrl(cssData, this.stylesheetImportUrl.ToString(), tree, this.selectorType);
							firstNewItem = screenedNewItem = cssData.RuleCount;
						}
						break;
					case ParseState.PageRuleStart:
						{
							this.ReadPage(cssData);
						}
						break;
					case ParseState.None:
						return;
					case ParseState.Ignored:
						break;
					default:
						// All seven ParseState members are handled above, so this only fires for a
						// state added later.
						throw new ParseException("default statement not allowed");
				}
		}

		private void ParseCssStylesheetUrl(StyleSheet cssData, string url, XmlTree tree, PrintFlags mediaType)
		{
			//save class values
			Dictionary<string, Tag> xNamespaceUriStorage = this.namespaceUriStorage;
			ParseContext.CssReader pCurrentInput = styleInput;
			int pPosition = this.position;
			PrintFlags backupMedia = this.selectorType;
			Stack<PrintFlags> xMediaStack = this.mediaStack;
			int xLineNumber = this.stylesheetSourceLineNumber;
			int xLinePosition = this.stylesheetSourceLinePosition;

			this.stylesheetSourceLineNumber = 0;
			this.stylesheetSourceLinePosition = 0;

			//instantiate new class values & read new CSS stylesheet
			DataSource itm;
			string content;

			try
			{
				// The url is resolved with the current tree.Source as base, so relative imports
				// follow the file that contains them.
				itm = DataSource.TryCreate(url, "text/css", tree.Source, string.Empty, fileProvider, tree.Log);

				if (itm == null)
					return;

				StreamReader sr = new StreamReader(itm.GetStream(), Encoding.UTF8);
				content = sr.ReadToEnd();
				sr.Close();
			}
			catch
			{
				return;
			}

			//a stylesheet that is already being imported is not read again
			string importKey = url + "\n" + content;
			if (!this.activeImports.Add(importKey))
			{
				itm.Close();
				this.stylesheetSourceLineNumber = xLineNumber;
				this.stylesheetSourceLinePosition = xLinePosition;
				return;
			}

			styleInput = new ParseContext.CssReader(content);

			DataSource oldItem = tree.Source;
			tree.Source = itm;

			this.position = 0;
			// The finally block takes the key off activeImports even if the nested parse throws.
			try
			{
				Parse(cssData, tree, mediaType);
			}
			finally
			{
				this.activeImports.Remove(importKey);
			}

			//restore class values
			tree.Source = oldItem;
			itm.Close();
			this.stylesheetSourceLineNumber = xLineNumber;
			this.stylesheetSourceLinePosition = xLinePosition;
			namespaceUriStorage = xNamespaceUriStorage;
			styleInput = pCurrentInput;
			this.position = pPosition;
			selectorType = backupMedia;
			mediaStack = xMediaStack;
			// important is cleared and the import url emptied so that no state from the imported
			// sheet leaks into the next statement.
			this.important = false;

			this.stylesheetImportUrl = (ParseContext)string.Empty;
		}

		/// <summary>
		/// Parses the value of a style attribute into a new StyleSheet. If the text contains a '{'
		/// anywhere it is read as full rules with selectors; otherwise it is a plain declaration
		/// list that becomes one rule. Returns null for a null attribute, for any state other than
		/// SelectorStart or BlockStart in the rule form, and for a declaration list with no usable
		/// declaration or with anything left over after it.
		/// </summary>
		internal StyleSheet ParseStyleAttribute(XAttribute att, XmlTree tree)
		{
			if (att == null)
				return null;

			StyleSheet rules = new StyleSheet();
			this.position = 0;
			this.styleInput = new ParseContext.CssReader(att.Value);
			this.stylesheetSourceLineNumber = att.LineNumber;
			this.stylesheetSourceLinePosition = att.LinePosition;
			IXmlLineInfo xmlLineInfo = tree.LineInfo;
			tree.LineInfo = this;
			this.attributeStorage.Content = tree;

			int firstNewItem = 0;
			int screenedNewItem = 0;
			// A single '{' anywhere in the value, even inside a string, selects the rule form.
			if (styleInput.IndexOf('{', 0) > -1)
				while (Read())
					switch (this.parserState)
					{
						case ParseState.SelectorStart:
							{
								rules.AddRule(new NodeDescriptor(new Selector(selectors.ToArray(), this.selectorType, this.pseudoElement)));
								screenedNewItem++;
							}
							break;
						case ParseState.BlockStart:
							{
								this.attributeStorage.Reset();

								//read attributes
								while (MoveToNextAttribute())
								{
									this.attributeStorage.UseSecondary = this.important;

									AttributeFactory attrs;
									if (this.attributes.TryGetValue(this.blockNode.Int, out attrs))
										attrs.Parse(currentSelector, this.attributeStorage, null, tree);
								}

								// As in Parse, a block with no usable declaration removes the
								// rules that were waiting for it.
								if (this.attributeStorage.Attributes.Count == 0)
									rules.RemoveRange(firstNewItem, screenedNewItem - firstNewItem);
								else
								{
									for (int i = firstNewItem; i < screenedNewItem; i++)
									{
										this.attributeStorage.UseSecondary = true;
										rules[i].AddAttributes(this.attributeStorage.Attributes, true);
										this.attributeStorage.UseSecondary = false;
										rules[i].AddAttributes(this.attributeStorage.Attributes, false);
										rules[i].Depth = this.attributeStorage.Depth;
									}
									firstNewItem = screenedNewItem;
								}
							}
							break;
						default:
							// @import, @media, @page, a failed selector or a stray '}' all make
							// the attribute yield no rules.
							return null;
					}
			else
			{
				//read attributes
				this.attributeStorage.Reset();
				while (MoveToNextAttribute())
				{
					this.attributeStorage.UseSecondary = this.important;

					AttributeFactory attrs;
					if (this.attributes.TryGetValue(this.blockNode.Int, out attrs))
						attrs.Parse(currentSelector, this.attributeStorage, null, tree);
				}

				// Read returns false only when nothing but whitespace and comments remains, so
				// trailing text after the declarations rejects the whole attribute.
				if (this.attributeStorage.Attributes.Count == 0 || Read())
					return null;

				// A bare declaration list such as "color: red" becomes a single rule with
				// PrintFlags.All and no pseudo-element flags.
				rules.AddRule(new NodeDescriptor(new Selector(selectors.ToArray(), PrintFlags.All, BorderFlags.None)));

				//set defined/undefined attributes for the current rule
				this.attributeStorage.UseSecondary = true;
				rules[0].AddAttributes(this.attributeStorage.Attributes, this.attributeStorage.UseSecondary);
				this.attributeStorage.UseSecondary = false;
				rules[0].AddAttributes(this.attributeStorage.Attributes, this.attributeStorage.UseSecondary);

				rules[0].Depth = this.attributeStorage.Depth;
			}

			tree.LineInfo = xmlLineInfo;
			return rules;
		}

		/// <summary>
		/// Read all possible tokens, parse them and return type.
		/// </summary>
		private bool Read()
		{
			// Loops until it has something to report; at-rules that produce no rule for the
			// caller, such as @namespace, @media and unknown ones, and comments are consumed and
			// the loop goes on.
			while (true)
			{
				// End of input is the only place Read returns false.
				if (!styleInput.SkipWhitespace(ref position))
				{
					parserState = ParseState.None;
					return false;
				}

				if (styleInput[position] == '@')
				{
					//skip '@'
					position++;

					string name = ReadIdentifier(ref position);
					// Only double-quoted and url(...) forms are accepted by ReadNamespace; on
					// failure the statement is skipped up to just past the next ';'.
					if (name == "namespace")
					{
						if (ReferenceEquals(this.namespaceUriStorage, null))
							this.namespaceUriStorage = new Dictionary<string, Tag>();

						if (!ReadNamespace(styleInput, ref position))
							position = styleInput.FindFirstIndex(';', position) + 1;
					}
					else if (name == "import")
					{
						if (!styleInput.SkipWhitespace(ref position))
							continue;

						// The url is taken from either url("x"), url('x'), url(x) or a plain
						// quoted string; any other form skips the statement up to just past the
						// next ';'.
						bool urlRead = false;

						if (styleInput[position] == 'u' || styleInput[position] == 'U')
						{
							if (styleInput[position + 1] == 'r' || styleInput[position + 1] == 'R')
							{
								if (styleInput[position + 2] == 'l' || styleInput[position + 2] == 'L')
								{
									if (styleInput[position + 3] == '(')
									{
										int len;
										int start;
										position = position + 4;
										// Inside url( ) a quoted url must end with the same quote
										// and be followed, after optional whitespace, by ')'.
										if ((styleInput[position] == '"') || (styleInput[position] == '\''))
										{
											char ch = styleInput[position];
											position++;
											start = position;
											int index = styleInput.FindFirstIndex(ch, start);
											if (styleInput[index] != ch)
											{
												position = styleInput.FindFirstIndex(';', position) + 1;
												continue;
											}

											len = index - start;
											position = index + 1;
											if (styleInput.SkipWhitespace(ref position))
											{
												if (styleInput[position] != ')')
												{
													position = styleInput.FindFirstIndex(';', position) + 1;
													continue;
												}
												position++;
											}
										}
										else
										{
											// An unquoted url runs up to the next ')' with no
											// trimming, so "url( a.css )" keeps the spaces.
											start = position;
											int closeParen = styleInput.FindFirstIndex(')', position);
											len = closeParen - start;
											position = closeParen + 1;
										}

										this.stylesheetImportUrl = styleInput.Substring(start, len);
										urlRead = true;
									}
								}
							}
						}

						if (!urlRead)
						{
							if ((styleInput[position] == '"') || (styleInput[position] == '\''))
							{
								char num = styleInput[position];
								position++;
								int length = position;
								int startPosition = styleInput.FindFirstIndex(num, length);
								if (styleInput[startPosition] != num)
								{
									position = styleInput.FindFirstIndex(';', position) + 1;
									continue;
								}

								this.stylesheetImportUrl = styleInput.Substring(length, startPosition - length);
								position = startPosition + 1;
							}
							else
							{
								position = styleInput.FindFirstIndex(';', position) + 1;
								continue;
							}
						}

						// The media list is the text between the url and the ';', e.g. '@import
						// "a.css" print, screen;' passes " print, screen", which ReadMedia turns
						// into Print | Screen after pushing the current flags.
						int mediaEnd = styleInput.FindFirstIndex(';', position);
						mediaEnd = (styleInput[mediaEnd] == ';') ? mediaEnd : (mediaEnd + 1);
						if (!ReadMedia(styleInput.Substring(position, mediaEnd - position)))
						{
							position = styleInput.FindFirstIndex(';', position) + 1;
							continue;
						}

						position = mediaEnd + 1;
						parserState = ParseState.ImportRule;
						return true;
					}
					else if (name == "media")
					{
						styleInput.SkipWhitespace(ref position);
						int length = styleInput.FindFirstIndex('{', position) - position;
						if (!ReadMedia(styleInput.Substring(position, length)))
						{
							ReadToEndOfBlock(ref position);
						}
						else
							position += length + 1;
					}
					else if (name == "page")
					{
						// Only the keyword is consumed here; the page name, pseudo-page and body
						// are read by ReadPage.
						parserState = ParseState.PageRuleStart;
						return true;
					}
					else
					{
						// Unknown at-rules such as @font-face or @charset are skipped as a
						// statement ending in ';' or as a braced block.
						ReadToEndOfBlock(ref position);
					}
				}
				else if (char.IsLetter(styleInput[position]) || (styleInput[position] == '_') || (styleInput[position] == '*') ||
						 (styleInput[position] == '#') || (styleInput[position] == ':') || (styleInput[position] == '.') || (styleInput[position] == '$') || (styleInput[position] == '['))
				{
					// Letters, '_', '*', '#', ':', '.', '$' and '[' start a selector; ReadSelector
					// leaves position just past a ',' or on the '{'.
					if (ReadSelector(ref position))
					{
						parserState = ParseState.SelectorStart;
						return true;
					}

					//invalid CSS rule excluded
					position = styleInput.FindFirstIndex('}', position) + 1;
					parserState = ParseState.RuleEnd;
					return true;
				}
				else if (styleInput[position] == '{')
				{
					// A '{' with no selector before it is reported twice: first as SelectorStart
					// with an empty selector list, without consuming it, then on the next call as
					// BlockStart. For example, "{ color: red }" at top level yields a rule with no
					// selector parts.
					if (this.parserState != ParseState.SelectorStart)
					{
						//no selector included - instantiate empty Selector
						parserState = ParseState.SelectorStart;
						this.selectors.Clear();
						return true;
					}

					position++;
					parserState = ParseState.BlockStart;
					return true;
				}
				else if (styleInput[position] == '}')
				{
					// A '}' in state BlockStart closes that block; one in state None, just after a
					// block, closes an @media group and restores the outer media flags; a '}' not
					// matched to a pushed media list ends parsing with None.
					switch (parserState)
					{
						case ParseState.BlockStart:
							position++;
							this.parserState = ParseState.None;
							continue;

						case ParseState.None:
							//skip '}'
							position++;

							if (mediaStack.Count != 0)
							{
								//revert media type value
								this.selectorType = this.mediaStack.Pop();
								continue;
							}
							break;
					}

					this.parserState = ParseState.None;
					return true;
				}
				else if (!SkipComments(ref position))
				{
					break;
				}
			}

			parserState = ParseState.None;
			return true;
		}

		/// <summary>
		/// Reads the next "name: value" declaration, setting blockNode and currentSelector and
		/// returning true. Text that is not a declaration is skipped up to just past the next ';',
		/// or to the '}' if that comes first. At the block's end it returns false with the state
		/// set to None, consuming the '}' unless a page rule is being read, where ReadPage consumes
		/// it.
		/// </summary>
		private bool MoveToNextAttribute()
		{
			if (!styleInput.SkipWhitespace(ref position))
				return false;

			// Stopping one short of the end keeps the look-ahead in the loop body inside the text.
			while (position < styleInput.Length - 1 && styleInput[position] != '}')
			{
				int currentLength = styleInput.IsIdentifier(position);
				// Not an identifier: either a comment, which SkipComments consumes, or junk such
				// as "-x: 1;", which is skipped up to just past the next ';' or up to the next
				// '}'.
				if (currentLength == 0)
				{
					if (!this.SkipComments(ref position))
					{
						int end = styleInput.FindFirstIndex(';', position);
						int braceEnd = styleInput.FindFirstIndex('}', position);
						if (end < braceEnd)
						{
							position = end + 1;
						}
						else
						{
							position = braceEnd;
						}
					}
					continue;
				}

				blockNode = tagTable.Intern(styleInput.GetText(position, currentLength));

				//attribute name read. skip it and search for ":"
				position += currentLength;

				//read whitespace chars
				if (!styleInput.SkipWhitespace(ref position))
					return false;

				// A name without ':' is skipped up to just past the next ';' if one comes before
				// the '}', otherwise reading stops just past the '}'.
				if (styleInput[position] != ':')
				{
					int end = styleInput.FindFirstIndex(';', position);
					int braceEnd = styleInput.FindFirstIndex('}', position);
					if (end < braceEnd)
					{
						position = end + 1;
						continue;
					}

					position = braceEnd + 1;
					break;
				}

				//skip ':'
				position++;

				//read whitespace chars
				if (!styleInput.SkipWhitespace(ref position))
					return false;

				// An empty value such as "color:;" returns false, and the loop goes on to the next
				// declaration.
				if (ReadCssAttributeValue(ref position))
					return true;
			}

			if (styleInput[position] == '}' && this.parserState != ParseState.PageRuleStart)
				position++;
			this.parserState = ParseState.None;
			return false;
		}

		/// <summary>
		/// Scans one declaration value starting at index and stores it in currentSelector. It is
		/// only called with the position field by ref, so index and position are the same variable
		/// here. The value ends at a ';', a line feed, "!important" or an unmatched '}' outside
		/// quotes and brackets, so "url(a;b)" stays whole. Returns false when the value is empty.
		/// </summary>
		private bool ReadCssAttributeValue(ref int index)
		{
			this.important = false;
			int start = index;
			// -2 means no end found yet; otherwise blockEnd is the index of the value's last
			// character.
			int blockEnd = -2;
			// Stays null while the value is a plain substring; it is created as soon as characters
			// must be dropped, such as comments or escaped line breaks, and from then on every
			// kept character is appended.
			StringBuilder result = null;

			this.styleChars.Clear();
			while (index < styleInput.Length && blockEnd == -2)
			{
				int len = 0;

				switch (styleInput[index])
				{
					case '\n':
						{
							// A line feed outside quotes or brackets ends a value even without
							// ';'.
							if (this.styleChars.Count == 0)
								blockEnd = index - 1;
						}
						break;
					case '!':
						{
							// The value ends before the '!', e.g. "red !important;" gives "red "
							// with important set. Any other word after '!' is not an end: the scan
							// resumes, and "!word" is appended when result is in use.
							if (this.styleChars.Count == 0)
							{
								blockEnd = index - 1;

								//skip '!' symbol and get the next word
								index++;
								if (styleInput[index] == ' ')
									index++;

								String word = ReadName(ref index);

								if (word != "important")
								{
									blockEnd = -2;
									if (result != null)
										result.Append(string.Format("!{0}", word));
								}
								else
								{
									this.important = true;
									styleInput.SkipWhitespace(ref index);
									// When a '}' follows "!important", index is stepped back so
									// that, after the shared increment, it rests on the '}' for
									// MoveToNextAttribute.
									if (styleInput[position] == '}')
									{
										index--;
									}
									else if (styleInput[index] != ';')
									{
										int first = styleInput.FindFirstIndex(';', position);
										int first2 = styleInput.FindFirstIndex(';', position);
										if (first2 < first)
										{
											index = first2 - 1;
										}
										else
										{
											index = first;
										}
										return false;
									}
								}
							}
						}
						break;
					case '"':
					case '\'':
						{
							// The same quote character closes the open quote; otherwise it opens
							// one, so "'a\"b'" counts as a single quoted run.
							if (this.styleChars.Count > 0 && this.styleChars.Peek() == styleInput[index])
							{
								this.styleChars.Pop();
							}
							else
							{
								this.styleChars.Push(styleInput[index]);
							}
						}
						break;
					case '(':
						{
							this.styleChars.Push('(');
						}
						break;
					case ')':
						{
							if (this.styleChars.Count > 0 && this.styleChars.Peek() == '(')
								this.styleChars.Pop();
						}
						break;
					case '/':
						{
							if (index + 1 < styleInput.Length && styleInput[index + 1] == '*')
							{
								//skip comment inside of the value
								int commentEnd = index + 1;
								while ((commentEnd = styleInput.FindFirstIndex('*', commentEnd + 1)) < styleInput.Length - 1)
								{
									if (commentEnd + 1 < styleInput.Length && styleInput[commentEnd + 1] == '/')
									{
										commentEnd++;
										break;
									}
								}

								len = commentEnd - index;
								if (result == null)
								{
									result = new StringBuilder(index - start + 1);
									for (int i = start; i < index; i++)
										result.Append(styleInput[i]);
								}
								index += len;
							}
						}
						break;
					case '{':
						{
							this.styleChars.Push('{');
						}
						break;
					case '}':
						{
							// Index is moved back one so that, after the shared increment, it
							// rests on the '}', leaving it for MoveToNextAttribute to see.
							if (this.styleChars.Count == 0)
							{
								//block end tag - exit from attribs reading
								blockEnd = index - 1;
								index = index - 1;
								len = 1;
							}
							else
							{
								if (this.styleChars.Peek() == '{')
									this.styleChars.Pop();
							}
						}
						break;

					case '[':
						{
							this.styleChars.Push('[');
						}
						break;
					case ']':
						{
							if (this.styleChars.Count > 0 && this.styleChars.Peek() == '[')
								this.styleChars.Pop();
						}
						break;
					case ';':
						{
							if (this.styleChars.Count == 0)
							{
								blockEnd = index - 1;
							}
						}
						break;

					// A backslash before CR, CRLF, LF or a space drops the backslash and those
					// characters, e.g. "a\" followed by a line feed and "b" gives "ab"; before a
					// quote the quote is kept and not counted as opening or closing a string; a
					// trailing backslash at the end of input is dropped.
					case '\\':
						{
							if (index + 1 < styleInput.Length)
								switch (styleInput[index + 1])
								{
									case '\r':
										len = index + 2 < styleInput.Length && styleInput[index + 2] == '\n' ? 2 : 1;
										break;
									case '\n':
									case ' ':
										len = 1;
										break;
									case '\'':
									case '"':
										index++;
										break;
								}
							else
							{
								len = 1;
							}

							//if we have at least some characters then copy them to result
							if (len > 0 && result == null)
							{
								result = new StringBuilder(index - start + 1);
								//copy scanned string to result
								for (int i = start; i < index; i++)
									result.Append(styleInput[i]);
							}
							//advance characters pointers.
							index += len;
						}
						break;
				}
				// len is non-zero only for characters already handled above, which must not be
				// appended.
				if (result != null && len == 0)
					result.Append(styleInput[index]);
				index++;
			}

			//test if we fall at the end of line
			if (styleInput[index] == '\n' && styleInput.SkipWhitespace(ref index) && styleInput[index] == ';')
				index++;

			if (result != null)
			{
				currentSelector = new ParseContext.CssBuffer(result, 0, result.Length);
				return true;
			}

			// No terminator was found, so the value runs to the end of the text.
			if (blockEnd == -2)
				blockEnd = styleInput.Length - 1;
			if (blockEnd - start + 1 == 0)
				return false;

			currentSelector = styleInput.Substring(start, blockEnd - start + 1);
			return true;
		}

		private void ReadPage(StyleSheet cssData)
		{
			if (!styleInput.SkipWhitespace(ref position))
				return;

			bool defined = false;
			TextAlignMode marginType = TextAlignMode.All;

			//read page name
			Tag selecteadMargin = null;

			// The loop stops once a pseudo-page was read, so a page name must come before it;
			// "@page :first name { }" is skipped.
			while (styleInput[position] != '{' && !defined)
			{
				if (styleInput[position] == ':')
				{
					marginType = ReadPageMargin();
					if (marginType == (TextAlignMode)(-1))
					{
						ReadToEndOfBlock(ref position);
						return;
					}

					defined = true;
				}
				else
				{
					// A second page name before the '{' skips the rule.
					if (selecteadMargin != null)
					{
						ReadToEndOfBlock(ref position);
						return;
					}

					//read single selector
					int currLen = styleInput.IsIdentifier(position);
					if (currLen == 0)
					{
						ReadToEndOfBlock(ref position);
						return;
					}

					selecteadMargin = styleInput.GetItem(tagTable, position, currLen);
					position += currLen;
				}

				//skip blancs after the selection
				if (!styleInput.SkipWhitespace(ref position))
					return;
			}

			//has come to the start of page attribs?
			if (styleInput[position] != '{')
			{
				ReadToEndOfBlock(ref position);
				return;
			}

			//moves to the next character
			position++;

			StyleTable rule = new StyleTable(marginType, selecteadMargin);

			if (!styleInput.SkipWhitespace(ref position))
				return;

			// The body alternates between @margin boxes and runs of declarations; each run is read
			// with MoveToNextAttribute into a freshly reset attributeStorage and added to the
			// table.
			while (styleInput[position] != '}' && position < styleInput.Length)
			{
				if (styleInput[position] == '@')
				{
					NodeKind marginKind;
					ChainedDictionary<AttributeFactory, CssAttribute> marginAttributes;
					if (!ReadPageMarginBox(out marginKind, out marginAttributes))
					{
						ReadToEndOfBlock(ref position);
						return;
					}

					rule.Groups[marginKind] = marginAttributes;
				}
				else
				{
					// Anything that starts with neither '@' nor a letter or '_' skips the rest of
					// the rule.
					if (!char.IsLetter(styleInput[position]) && styleInput[position] != '_')
					{
						ReadToEndOfBlock(ref position);
						return;
					}

					//read attributes
					this.attributeStorage.Reset();
					this.attributeStorage.UseSecondary = false;
					while (MoveToNextAttribute())
					{
						AttributeFactory attr;
						if (this.attributes.TryGetValue(this.blockNode.Int, out attr))
							attr.Parse(currentSelector, this.attributeStorage, null, attributeStorage.Content);
					}

					rule.AddAll(this.attributeStorage.Attributes);
				}

				if (!styleInput.SkipWhitespace(ref position))
					break;
			}

			// Consumes the page body's closing '}' unless the text ended.
			if (position != styleInput.Length)
				position++;

			cssData.AddDirective(rule);
		}

		private bool ReadPageMarginBox(out NodeKind marginKind, out ChainedDictionary<AttributeFactory, CssAttribute> marginAttributes)
		{
			marginKind = (NodeKind)(-1);
			marginAttributes = null;

			if (styleInput[position] != '@')
				return false;

			//skip '@'
			position++;

			// Margin names are looked up as written here, not lowercased as in ReadIdentifier.
			int length = styleInput.IsIdentifier(position);
			if (length == 0)
			{
				ReadToEndOfBlock(ref position);
				return false;
			}

			int margin = styleInput.GetItem(pageMarginTable, position, length).Int;
			if (margin == 0)
			{
				ReadToEndOfBlock(ref position);
				return false;
			}

			marginKind = (NodeKind)margin;
			position += length;

			if (!styleInput.SkipWhitespace(ref position))
			{
				ReadToEndOfBlock(ref position);
				return false;
			}

			if (styleInput[position] != '{')
			{
				ReadToEndOfBlock(ref position);
				return false;
			}

			//skip '{'
			position++;

			//read attributes
			this.attributeStorage.Reset();
			this.attributeStorage.UseSecondary = false;
			while (MoveToNextAttribute())
			{
				AttributeFactory attr;
				if (this.attributes.TryGetValue(this.blockNode.Int, out attr))
					attr.Parse(currentSelector, this.attributeStorage, null, attributeStorage.Content);
			}

			// attributeStorage is reset and refilled for every later declaration run, so the
			// margin box keeps its own copy of the entries.
			marginAttributes = new ChainedDictionary<AttributeFactory, CssAttribute>(this.attributeStorage.Attributes.Count);
			foreach (KeyValuePair<AttributeFactory, CssAttribute> item in this.attributeStorage.Attributes)
				marginAttributes.Add(item.Key, item.Value);

			return true;
		}

		/// <summary>
		/// Maps ":left", ":right" and ":first" to TextAlignMode; the name is lowercased by
		/// ReadIdentifier, so ":FIRST" also matches. Any other name returns -1 cast to
		/// TextAlignMode, which ReadPage treats as invalid.
		/// </summary>
		private TextAlignMode ReadPageMargin()
		{
			if (styleInput[position] != ':')
				return (TextAlignMode)(-1);

			//skip ':'
			position++;
			TextAlignMode result;
			string str = ReadIdentifier(ref position);
			if (str != null)
				switch (str)
				{
					case "left":
						{
							result = TextAlignMode.Left;
							return result;
						}

					case "right":
						{
							result = TextAlignMode.Right;
							return result;
						}

					case "first":
						{
							result = TextAlignMode.First;
							return result;
						}
				}

			result = (TextAlignMode)(-1);

			return result;
		}

		/// <summary>
		/// Skip to end of not supported of incorrect block.
		/// </summary>
		private void ReadToEndOfBlock(ref int index)
		{
			// Statements are skipped past their ';', e.g. '@charset "x"; a{}' resumes at " a{}";
			// if a '{' comes before any ';', the whole braced block is skipped instead.
			int semicolon = this.styleInput.FindFirstIndex(';', index);
			int openBrace = this.styleInput.FindFirstIndex('{', index);

			if (openBrace > semicolon)
			{
				index = semicolon + 1;
				return;
			}

			index = openBrace + 1;

			//find first '{'
			openBrace = this.styleInput.FindFirstIndex('{', index);

			//find first '}'
			int closeBrace = this.styleInput.FindFirstIndex('}', index);
			// count is the brace depth starting at 1 for the opening '{': a '{' found before the
			// next '}' raises it, a '}' found first lowers it, and the scan ends just past the '}'
			// that brings it to 0. If both searches return the same index, the method stops there.
			for (int count = 1; count != 0;)
			{
				if (openBrace < closeBrace)
				{
					count += 1;
					index = openBrace + 1;
					openBrace = this.styleInput.FindFirstIndex('{', index);
				}
				else if (openBrace > closeBrace)
				{
					count -= 1;
					index = closeBrace + 1;
					closeBrace = this.styleInput.FindFirstIndex('}', index);
				}
				else
				{
					return;
				}
			}
		}

		private bool SkipComments(ref int index)
		{
			if (this.styleInput[index] == '/' && this.styleInput[index + 1] == '*')
			{
				index += 2;

				int length = this.styleInput.Length - 1;
				while (!(this.styleInput[index] == '*' && this.styleInput[index + 1] == '/') && index < length)
					index += 1;

				index += 2;

				//Skip whitespaces
				styleInput.SkipWhitespace(ref index);

				return true;
			}
			if (this.styleInput[index] == '/' && this.styleInput[index + 1] == '/')
			{
				index += 2;

				while (this.styleInput[index] != '\n' && index < this.styleInput.Length)
					index += 1;

				//Skip whitespaces
				styleInput.SkipWhitespace(ref index);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Used after an unreadable class, id or "$" part: moves just past the next ',' if it comes
		/// before the next '{', otherwise onto the '{'.
		/// </summary>
		private void SkipToSelectorEnding(ref int index)
		{
			int comma = styleInput.FindFirstIndex(',', index);
			int openBrace = styleInput.FindFirstIndex('{', index);
			if (comma < openBrace)
			{
				index = comma + 1;
				return;
			}
			index = openBrace;
		}

		/// <summary>
		/// Converts a media list such as "print, screen" into PrintFlags without touching the
		/// parser's media state. Empty text, a list whose names are all unknown, a trailing comma
		/// or any other stray text all yield PrintFlags.All.
		/// </summary>
		public PrintFlags ParseMediaTypes(ParseContext node)
		{
			int index = 0;

			if (!node.SkipWhitespace(ref index))
				return PrintFlags.All;

			PrintFlags result = 0;
			int length;

			// Unknown media names match no case and add no flag, e.g. "print, foo" gives Print
			// alone.
			while ((length = node.IsIdentifier(index)) > 0)
			{
				switch (this.mediaTable.Intern(node.GetText(index, length)).Int)
				{
					case 1:
						{
							result |= PrintFlags.Aural;
						}
						break;
					case 2:
						{
							result |= PrintFlags.Braille;
						}
						break;
					case 4:
						{
							result |= PrintFlags.Embossed;
						}
						break;
					case 8:
						{
							result |= PrintFlags.Handheld;
						}
						break;
					case 16:
						{
							result |= PrintFlags.Print;
						}
						break;
					case 32:
						{
							result |= PrintFlags.Projection;
						}
						break;
					case 64:
						{
							result |= PrintFlags.Screen;
						}
						break;
					case 128:
						{
							result |= PrintFlags.Speech;
						}
						break;
					case 256:
						{
							result |= PrintFlags.Tty;
						}
						break;
					case 512:
						{
							result |= PrintFlags.Tv;
						}
						break;
				}
				index += length;
				node.SkipWhitespace(ref index);

				if (node[index] == ',')
				{
					index++;
					if (!node.SkipWhitespace(ref index))
						result = 0;
					continue;
				}

				if (index == node.Length)
					break;

				result = 0;
				break;
			}

			if (result != 0)
				return result;

			return PrintFlags.All;
		}

		/// <summary>
		/// Like ParseMediaTypes, but the result becomes the current selectorType and the previous
		/// value is pushed onto mediaStack, unless the list is empty or whitespace, where
		/// selectorType becomes All and nothing is pushed. Returns false for a trailing comma or
		/// stray text, with no state changed; a list with only unknown names gives All.
		/// </summary>
		private bool ReadMedia(ParseContext node)
		{
			int index = 0;

			if (!node.SkipWhitespace(ref index))
			{
				this.selectorType = PrintFlags.All;
				return true;
			}

			PrintFlags result = 0;

			int length;
			while ((length = node.IsIdentifier(index)) > 0)
			{
				switch (mediaTable.Intern(node.GetText(index, length)).Int)
				{
					case 1:
						{
							result |= PrintFlags.Aural;
						}
						break;
					case 2:
						{
							result |= PrintFlags.Braille;
						}
						break;
					case 4:
						{
							result |= PrintFlags.Embossed;
						}
						break;
					case 8:
						{
							result |= PrintFlags.Handheld;
						}
						break;
					case 16:
						{
							result |= PrintFlags.Print;
						}
						break;
					case 32:
						{
							result |= PrintFlags.Projection;
						}
						break;
					case 64:
						{
							result |= PrintFlags.Screen;
						}
						break;
					case 128:
						{
							result |= PrintFlags.Speech;
						}
						break;
					case 256:
						{
							result |= PrintFlags.Tty;
						}
						break;
					case 512:
						{
							result |= PrintFlags.Tv;
						}
						break;
				}
				index += length;

				node.SkipWhitespace(ref index);

				//more media types defined?
				if (node[index] == ',')
				{
					index++;
					if (!node.SkipWhitespace(ref index))
						return false;
					continue;
				}

				if (index == node.Length)
				{
					break;
				}

				return false;
			}

			//backup media type & set new media type
			this.mediaStack.Push(this.selectorType);
			this.selectorType = result == 0 ? PrintFlags.All : result;
			return true;
		}

		private bool ReadNamespace(ParseContext input, ref int index)
		{
			if (!input.SkipWhitespace(ref index))
				return false;

			string prefix = namespaceDefaultUri;

			if (char.IsLetter(input[index]) || input[index] == '_')
			{
				prefix = ReadIdentifier(ref index);

				if (!input.SkipWhitespace(ref index))
					return false;
			}

			if (input[index] == '"')
			{
				int end = input.FindFirstIndex('"', index + 1);
				ParseContext value = input.Substring(index + 1, end - index - 1);
				if (value.Length > 0)
				{
					// The namespace value is interned through tagTable, so ReadTagSelector can
					// compare it as a Tag.
					namespaceUriStorage[prefix] = value.GetItem(this.tagTable, 0, value.Length);
					if (input[end + 1] == ';')
					{
						index = end + 2;
						return true;
					}

					return false;
				}

				return false;
			}

			if (input[index] == 'u')
			{
				if (input[index + 3] == 0)
					return false;

				if (input.ToString(index, 4) != "url(")
					return false;

				index = index + 4;
				int end = input.FindFirstIndex(')', index);
				ParseContext value = input.Substring(index, end - index);
				if (value.Length > 0)
				{
					namespaceUriStorage[prefix] = value.GetItem(this.tagTable, 0, value.Length);
					if (input[end + 1] == ';')
					{
						index = end + 2;
						return true;
					}

					return false;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Reads one selector of a comma-separated group into selectors and returns true with index
		/// just past the ',' or on the '{'. Compound parts follow each other directly, and
		/// combinators are inserted between them. A selector with two pseudo-elements is dropped:
		/// if a ',' comes before the '{' the next selector is read in its place, otherwise the
		/// whole rule is rejected.
		/// </summary>
		private bool ReadSelector(ref int index)
		{
			this.selectors.Clear();
			this.pseudoElement = 0;
			bool skipSpaces = true;
			bool hasPseudoElement = false;

			while ((index < styleInput.Length) && (skipSpaces != false))
			{
				if (!styleInput.SkipWhitespace(ref index))
					return false;

				IStyleFilter current = ReadSingleSelector(ref index);
				if (!ReferenceEquals(current, null))
				{
					if (current.Kind == BorderStyle2.PseudoElement)
					{
						if (hasPseudoElement)
						{
							int end = styleInput.FindFirstIndex(',', index);
							if (end < styleInput.FindFirstIndex('{', index))
							{
								index = end + 1;
								this.selectors.Clear();
								continue;
							}
							return false;
						}

						hasPseudoElement = true;
						this.selectors.Add(current);
					}
					else
					{
						this.selectors.Add(current);
					}
				}
				else
				{
					return styleInput[index] == ',';
				}

				// Whether whitespace followed the part decides if a following '.' or '#' starts a
				// descendant ("div .x") or continues the compound ("div.x").
				bool space = char.IsWhiteSpace(styleInput[index]);
				styleInput.SkipWhitespace(ref index);

				switch (styleInput[index])
				{
					// '+', '~' and '>' must be followed by another selector part; a ',', '{' or
					// end of input right after them rejects the selector.
					case '+':
						{
							index = index + 1;
							if (!styleInput.SkipWhitespace(ref index))
							{
								return false;
							}
							if (styleInput[index] == ',' || styleInput[index] == '{')
							{
								return false;
							}
							this.selectors.Add(new CombinatorSelector(TextDirection.AdjacentSibling));
						}
						continue;
					case ',':
						{
							index = index + 1;
							skipSpaces = false;
						}
						continue;

					case '~':
						{
							index = index + 1;
							if (!styleInput.SkipWhitespace(ref index))
							{
								return false;
							}
							if (styleInput[index] == ',' || styleInput[index] == '{')
							{
								return false;
							}
							this.selectors.Add(new CombinatorSelector(TextDirection.GeneralSibling));
						}
						continue;
					case '>':
						{
							index = index + 1;
							if (!styleInput.SkipWhitespace(ref index))
							{
								return false;
							}
							if (styleInput[index] == ',' || styleInput[index] == '{')
							{
								return false;
							}
							this.selectors.Add(new CombinatorSelector(TextDirection.Child));
							continue;
						}

					case '{':
						{
							skipSpaces = false;
						}
						continue;
				}

				// A letter or '_' after a part always starts a descendant, e.g. "div p"; a part
				// starting with ':' or '[' never does, so "div :hover" is read like "div:hover".
				if (char.IsLetter(styleInput[index]) || styleInput[index] == '_' || space && (styleInput[index] == '.' || styleInput[index] == '#'))
				{
					this.selectors.Add(new CombinatorSelector(TextDirection.Descendant));
				}
			}

			return true;
		}

		/// <summary>
		/// Read selector value before '+', ' ', '>', ',', and '{' chars.
		/// </summary>
		private IStyleFilter ReadSingleSelector(ref int index)
		{
			// Dispatches on the first character to the reader for that kind of simple selector;
			// each reader moves index past what it read.
			switch (this.styleInput[index])
			{
				case '#':
				case '.':
					return ReadClassOrId(ref index);
				case '$':
					return ReadAltLink(ref index);
				case '[':
					return ReadAttributeSelector(ref index);
				case ':':
					return ReadPseudoClasses(ref index);
			}

			if (char.IsLetter(this.styleInput[index]) || (this.styleInput[index] == '_') || (this.styleInput[index] == '*') || (this.styleInput[index] == '|'))
				return ReadTagSelector(ref index);

			// For any other character, index moves one past the smaller of the indices of the next
			// ',' and the next '{'.
			index = Math.Min(this.styleInput.FindFirstIndex(',', index), this.styleInput.FindFirstIndex('{', index)) + 1;
			return null;
		}

		private IStyleFilter ReadTagSelector(ref int index)
		{
			//no namespaces declared
			if (ReferenceEquals(namespaceUriStorage, null) || namespaceUriStorage.Count == 0)
			{
				Tag nodeTag;
				SelectorKind namespaceMode;

				//ignore all namespaces
				if (styleInput[index] == '|')
				{
					namespaceMode = SelectorKind.None;
					index++;
					if (!char.IsLetter(styleInput[index]) && styleInput[index] != '_' && styleInput[index] != '*')
						return null;
				}
				else
				{
					namespaceMode = SelectorKind.Any;
				}

				if (styleInput[index] == '*')
				{
					nodeTag = null;
					index++;
				}
				else
				{
					// In this mode the element name is interned in urlTable, while a plain name in
					// the namespace-aware branch below uses tagTable.
					nodeTag = urlTable.Intern(ReadIdentifier(ref index));
				}

				if (styleInput[index] == '|')
					return null;

				return new NamespaceSelector(nodeTag, null, namespaceMode, null);
			}

			if ((this.styleInput[index]) == '*')
			{
				index++;

				//incomplete selector
				if (!this.styleInput.SkipWhitespace(ref index))
				{
					return new NamespaceSelector(null, null, SelectorKind.Any, null);
				}

				//namespace is requested?
				if (styleInput[index] == '|')
				{
					index++;

					if (!char.IsLetter(styleInput[index]) && styleInput[index] != '_' && styleInput[index] != '*')
					{
						return null;
					}

					Tag nameSpTag;
					if (styleInput[index] != '*')
					{
						string ident = ReadIdentifier(ref index);
						if (!string.IsNullOrEmpty(ident))
						{
							nameSpTag = urlTable.Intern(ident);
						}
						else
						{
							return null;
						}
					}
					else
					{
						index++;
						nameSpTag = null;
					}

					return new NamespaceSelector(nameSpTag, null, SelectorKind.Any, null);
				}

				return new NamespaceSelector(null, null, SelectorKind.Any, null);
			}

			if (styleInput[index] == '|')
			{
				index++;

				if (!char.IsLetter(styleInput[index]) && styleInput[index] != '_' && styleInput[index] != '*')
				{
					return null;
				}

				Tag nameTag;
				if (styleInput[index] != '*')
				{
					string ident = ReadIdentifier(ref index);
					if (!string.IsNullOrEmpty(ident))
					{
						nameTag = urlTable.Intern(ident);
					}
					else
						return null;
				}
				else
				{
					index++;
					nameTag = null;
				}

				return new NamespaceSelector(nameTag, null, SelectorKind.None, null);
			}

			{
				string firstName = ReadIdentifier(ref index);
				// A name must be followed by more text, since reaching the end of input while
				// skipping whitespace returns null; whitespace is allowed before a '|'.
				if (string.IsNullOrEmpty(firstName) || !styleInput.SkipWhitespace(ref index))
				{
					return null;
				}

				if (styleInput[index] == '|')
				{
					Tag secondTag;

					index++;

					if (!styleInput.SkipWhitespace(ref index))
						return null;

					if (styleInput[index] == '*')
					{
						index++;
						secondTag = null;
					}
					else
					{
						string secondName = ReadIdentifier(ref index);
						if (string.IsNullOrEmpty(secondName))
							return null;

						secondTag = urlTable.Intern(secondName);
					}

					if (styleInput[index] == '|')
					{
						return null;
					}

					Tag namespaceUri;
					// Both prefix and stored keys are lowercased, so prefix matching ignores case;
					// an undeclared prefix falls back to any namespace rather than failing.
					return namespaceUriStorage.TryGetValue(firstName, out namespaceUri) ? new NamespaceSelector(secondTag, namespaceUri, SelectorKind.Tag, firstName) : new NamespaceSelector(secondTag, null, SelectorKind.Any, null);
				}

				Tag defNamespaceTag;
				// A plain name takes the default namespace when one was declared without a prefix,
				// otherwise it matches in any namespace.
				return namespaceUriStorage.TryGetValue(namespaceDefaultUri, out defNamespaceTag) ? new NamespaceSelector(this.tagTable.Intern(firstName), defNamespaceTag, SelectorKind.Tag, null) : new NamespaceSelector(this.tagTable.Intern(firstName), null, SelectorKind.Any, null);
			}
		}

		/// <summary>
		/// ".name" gives a ClassSelector and "#name" an IdSelector, with the attribute names
		/// "class" and "id" interned in urlTable. ReadName keeps the case, and names starting with
		/// a digit or '-' are rejected.
		/// </summary>
		private IStyleFilter ReadClassOrId(ref int index)
		{
			if (styleInput[index] == '.')
			{
				index++;
				string className = ReadName(ref index);
				if (!string.IsNullOrEmpty(className))
					return new ClassSelector(className, urlTable.Intern("class"));

				SkipToSelectorEnding(ref index);
				return null;
			}

			index++;
			string id = ReadName(ref index);
			if (!string.IsNullOrEmpty(id))
				return new IdSelector(id, urlTable.Intern("id"));

			SkipToSelectorEnding(ref index);
			return null;
		}

		/// <summary>
		/// Only "$alt-link" is recognised; any other name after '$' is skipped with
		/// SkipToSelectorEnding and yields null.
		/// </summary>
		private IStyleFilter ReadAltLink(ref int index)
		{
			//skip '$'
			index++;
			string name = ReadName(ref index);
			if (name == "alt-link")
				return new AltLinkSelector();

			SkipToSelectorEnding(ref index);
			return null;
		}

		/// <summary>
		/// Reads a name that starts with a letter or '_' and continues with letters, digits, '_' or
		/// '-', keeping its case. Returns an empty string, without moving index, if the first
		/// character does not qualify or index is at the end.
		/// </summary>
		private string ReadName(ref int index)
		{
			if (index >= styleInput.Length)
				return string.Empty;

			StringBuilder name = new StringBuilder();
			if (!char.IsLetter(styleInput[index]) && styleInput[index] != '_')
				return string.Empty;

			name.Append(styleInput[index++]);
			while (index < styleInput.Length && (char.IsLetterOrDigit(styleInput[index]) || styleInput[index] == '_' || styleInput[index] == '-'))
				name.Append(styleInput[index++]);

			return name.ToString();
		}

		/// <summary>
		/// Same grammar as ReadName, but each character is lowercased with char.ToLower, so at-rule
		/// names, pseudo-class names, namespace prefixes and element names compare
		/// case-insensitively.
		/// </summary>
		private string ReadIdentifier(ref int index)
		{
			if (index >= styleInput.Length)
				return string.Empty;

			StringBuilder name = new StringBuilder();
			if (!char.IsLetter(styleInput[index]) && styleInput[index] != '_')
				return string.Empty;

			name.Append(char.ToLower(styleInput[index++]));
			while (index < styleInput.Length && (char.IsLetterOrDigit(styleInput[index]) || styleInput[index] == '_' || styleInput[index] == '-'))
				name.Append(char.ToLower(styleInput[index++]));

			return name.ToString();
		}

		/// <summary>
		/// Reads "[name]", "[name=v]" and the operator forms "~=", "|=", "^=", "$=" and "*=", e.g.
		/// "[lang|=en]" gives DashMatch with "en". The value may be quoted with either quote or be
		/// an identifier, and no whitespace is allowed after the name, around the operator or
		/// before ']'. Returns null on any other shape.
		/// </summary>
		private IStyleFilter ReadAttributeSelector(ref int index)
		{
			//skip '['
			index += 1;

			//skip whitespaces
			if (!styleInput.SkipWhitespace(ref index))
				return null;

			SelectorOperator type;
			int length;
			if (char.IsLetter(styleInput[index]) || styleInput[index] == '_')
			{
				length = styleInput.IsIdentifier(index);
			}
			else
			{
				return null;
			}
			if (length == 0)
				return null;

			//read node
			Tag nodeTag = this.tagTable.Intern(styleInput.GetText(index, length));

			//skip read identifier
			index += length;

			char ch = styleInput[index];
			switch (ch)
			{
				case '$':
					{
						index++;
						if (styleInput[index] == '=')
							type = SelectorOperator.EndsWith;
						else
						{
							return null;
						}
						index++;
					}
					break;

				case '*':
					{
						index++;
						if (styleInput[index] == '=')
							type = SelectorOperator.Contains;
						else
						{
							return null;
						}
						index++;
					}
					break;
				case '=':
					index++;
					type = SelectorOperator.Exact;
					break;

				case '^':
					{
						index++;
						if (styleInput[index] == '=')
							type = SelectorOperator.StartsWith;
						else
						{
							return null;
						}
						index++;
					}
					break;

				case '|':
					{
						index++;
						if (styleInput[index] == '=')
						{
							type = SelectorOperator.DashMatch;
						}
						else
						{
							return null;
						}
						index++;
					}
					break;

				case '~':
					{
						index++;
						if (styleInput[index] == '=')
						{
							type = SelectorOperator.Includes;
						}
						else
						{
							return null;
						}
						index++;
					}
					break;

				case ']':
					index++;
					return new AttributeSelector(nodeTag, string.Empty, SelectorOperator.Exists);

				default:
					return null;
			}

			ch = styleInput[index];
			if ((ch == '"') || (ch == '\''))
			{
				index++;
				int last = ch == '"' ? styleInput.FindFirstIndex('"', index) : styleInput.FindFirstIndex('\'', index);
				// The closing quote must be the same character as the opening one.
				if (ch != styleInput[last])
				{
					return null;
				}

				string text = styleInput.Substring(index, last - index).ToString();
				index = last + 1;
				if (styleInput[index] == ']')
				{
					index += 1;
					return new AttributeSelector(nodeTag, text, type);
				}

				return null;
			}

			// An unquoted value is read as an identifier, possibly empty, so "[a=]" gives Exact
			// with an empty string.
			length = styleInput.IsIdentifier(index);
			string unquotedValue = styleInput.Substring(index, length).ToString();

			index += length;
			if (styleInput[index] == ']')
			{
				index += 1;
				return new AttributeSelector(nodeTag, unquotedValue, type);
			}

			return null;
		}

		/// <summary>
		/// Reads ":name" or "::name" and returns the matching filter, or null for unknown names.
		/// Pseudo-class names reject the "::" form, while after, before, first-letter, first-line
		/// and selection accept both. Several cases also change the pseudoElement flags that end up
		/// in the rule's Selector. The numbers in the switch are those registered in
		/// pseudoClassTable.
		/// </summary>
		private IStyleFilter ReadPseudoClasses(ref int index)
		{
			index++;
			if (this.styleInput[index] == 0)
			{
				return null;
			}

			//check existing pseudoElements
			bool isElemSel = false;
			if (this.styleInput[index] == ':')
			{
				isElemSel = true;
				index++;
				if (this.styleInput[index] == 0)
					return null;
			}

			string pseudo = ReadIdentifier(ref index);

			//pseudo class selector?
			switch (this.pseudoClassTable.Intern(pseudo).Int)
			{
				case 1:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Active);
					}
				case 2:
					{
						this.pseudoElement |= BorderFlags.After;

						return new PseudoElementSelector(PseudoState.After);
					}
				case 3:
					{
						this.pseudoElement |= BorderFlags.Before;

						return new PseudoElementSelector(PseudoState.Before);
					}
				case 4:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Checked);
					}
				case 5:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Disabled);
					}
				case 6:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Empty);
					}
				case 7:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Enabled);
					}
				case 8:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.FirstChild);
					}

				case 9:
					{
						this.pseudoElement |= BorderFlags.FirstLetter;

						return new PseudoElementSelector(PseudoState.FirstLetter);
					}
				case 10:
					{
						return new PseudoElementSelector(PseudoState.FirstLine);
					}
				case 11:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.FirstOfType);
					}
				case 12:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Focus);
					}
				case 13:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Hover);
					}
				case 14:
					{
						if (isElemSel)
							return null;

						this.pseudoElement |= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Indeterminate);
					}
				case 15:
					{
						if (isElemSel)
							return null;

						// ":lang(name)" requires the '(' right after the keyword; whitespace is
						// allowed before ')'.
						if (this.styleInput[index] != '(')
							return null;

						index++;

						string name = ReadName(ref index);
						if (!this.styleInput.SkipWhitespace(ref index))
							return null;

						if (styleInput[index] != ')')
							return null;

						index++;

						return new LangSelector(name);
					}
				case 16:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.LastChild);
					}
				case 17:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.LastOfType);
					}
				case 18:
					{
						if (isElemSel)
							return null;

						this.pseudoElement &= BorderFlags.Dynamic;

						return new PseudoClassSelector(PseudoState.Link);
					}
				case 19:
					{
						if (isElemSel)
							return null;

						// ":not(...)" takes exactly one simple selector of any kind, read
						// recursively, and whitespace may surround it inside the parentheses.
						if (this.styleInput[index] != '(')
							return null;

						index++;
						if (!this.styleInput.SkipWhitespace(ref index))
							return null;

						IStyleFilter selector;
						switch (styleInput[index])
						{
							case '.':
							case '#':
								selector = ReadClassOrId(ref index);
								break;
							case ':':
								selector = ReadPseudoClasses(ref index);
								break;
							case '[':
								selector = ReadAttributeSelector(ref index);
								break;
							default:
								{
									if (char.IsLetter(styleInput[index]) || styleInput[index] == '_' || styleInput[index] == '*' || styleInput[index] == '|')
										selector = ReadTagSelector(ref index);
									else
										return null;
								}
								break;
						}

						if (!styleInput.SkipWhitespace(ref index))
							return null;

						if (styleInput[index] != ')')
							return null;

						index++;

						if (ReferenceEquals(selector, null))
							return null;

						return new NotSelector(selector);
					}

				case 20:
					{
						if (isElemSel)
							return null;

						int n, a;
						// The a and b values are read by ReadAnBValue starting at the current
						// index.
						if (!this.ReadAnBValue(ref index, out n, out a))
							return null;

						return new NthSelector(PseudoState.NthChild, n, a);
					}

				case 21:
					{
						if (isElemSel)
							return null;

						int n, a;
						if (!this.ReadAnBValue(ref index, out n, out a))
							return null;

						return new NthSelector(PseudoState.NthLastChild, n, a);
					}

				case 22:
					{
						if (isElemSel)
							return null;

						int n, a;
						if (!this.ReadAnBValue(ref index, out n, out a))
							return null;

						return new NthSelector(PseudoState.NthLastOfType, n, a);
					}

				case 23:
					{
						if (isElemSel)
							return null;

						int n, a;
						if (!this.ReadAnBValue(ref index, out n, out a))
							return null;

						return new NthSelector(PseudoState.NthOfType, n, a);
					}

				case 24:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.OnlyChild);
					}
				case 25:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.OnlyOfType);
					}
				case 26:
					{
						if (isElemSel)
							return null;

						return new PseudoClassSelector(PseudoState.Root);
					}
				case 27:
					{
						this.pseudoElement &= BorderFlags.Dynamic;
						return new PseudoElementSelector(PseudoState.Selection);
					}

				case 28:
					{
						if (isElemSel)
							return null;

						this.pseudoElement &= BorderFlags.Dynamic;
						return new PseudoClassSelector(PseudoState.Target);
					}

				case 29:
					{
						if (isElemSel)
							return null;

						this.pseudoElement &= BorderFlags.Dynamic;
						return new PseudoClassSelector(PseudoState.Visited);
					}
			}
			return null;
		}

		/// <summary>
		/// Reads an nth expression into n, the cycle size, and a, the offset, as the keywords show:
		/// "odd" is 2n+1 and gives n = 2, a = 1, "even" gives n = 2, a = 0. The numeric form reads
		/// an integer with TryReadInteger, expects 'n', then an optional '+' and a second integer.
		/// Any other text returns false.
		/// </summary>
		private bool ReadAnBValue(ref int index, out int n, out int a)
		{
			n = 0;
			a = 0;

			//read integer value
			if (char.IsDigit(this.styleInput[index]) || (this.styleInput[index] == '-') || (this.styleInput[index] == '+'))
			{
				if (!this.styleInput.TryReadInteger(ref index, out n))
					return false;
			}
			else
			{
				//read Identifier
				string ident = this.ReadIdentifier(ref index);
				switch (ident)
				{
					case "odd":
						n = 2;
						a = 1;
						return true;

					case "even":
						n = 2;
						a = 0;
						return true;

					default:
						return false;
				}
			}

			//skip whitespaces
			if (!this.styleInput.SkipWhitespace(ref index))
				return false;

			//read "n" element
			if (this.styleInput[index] != 'n')
			{
				n = 0;
				a = 0;
				return false;
			}

			//skip whitespace
			if (!this.styleInput.SkipWhitespace(ref index))
				return false;

			//drop "+" symbol if exists
			if (this.styleInput[index] == '+')
			{
				index++;
				if (index >= this.styleInput.Length)
					return false;
			}

			//read "b" element
			if (char.IsDigit(this.styleInput[index]) || (this.styleInput[index] == '-'))
			{
				if (!this.styleInput.TryReadInteger(ref index, out a))
					return false;
				return true;
			}
			return false;
		}

		private void SkipInvalidCommentMarkers(ref int position)
		{
			if (position != 0)
				return;

			styleInput.SkipWhitespace(ref position);

			if ((this.styleInput.Length - position) < 5)
				return;

			string str = this.styleInput.ToString(position, 4);
			if (str.StartsWith("<!--"))
				position += 4;
			else if (str.StartsWith("-->"))
				position += 3;
			else if (str.StartsWith("*/"))
				position += 2;
		}

		/// <summary>
		/// Always true, since the parser always has a base line and column to report.
		/// </summary>
		public bool HasLineInfo()
		{
			return true;
		}

		/// <summary>
		/// Stays at the base line for the whole stylesheet; line breaks in the CSS do not advance
		/// it.
		/// </summary>
		public int LineNumber
		{
			get
			{
				return stylesheetSourceLineNumber;
			}
		}

		public int LinePosition
		{
			// The base column plus the raw character offset, e.g. a style attribute at column 10
			// read up to offset 7 reports 17; the offset also grows across line breaks.
			get
			{
				return stylesheetSourceLinePosition + position;
			}
		}

		#endregion
	}
}
