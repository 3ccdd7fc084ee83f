/*
 * Splits CSS style sheet text into rules that a caller pulls one at a time. Read advances a shared
 * position through the loaded text and stops at each @import, each other ';'-terminated at-rule
 * (reported as Charset), each selector and each declaration block, and reports what it found
 * through State together with Href, Media, Selectors and Flags. After Read reports Declarations,
 * MoveToNextAttribute is called repeatedly, and each call yields one property: the name in
 * BaseTag, the value in Buffer and the marker in IsImportant. Selector text becomes a flat list of
 * ISelectorMatch objects built by ParseSelectors and its helpers for element, id, class, attribute
 * and pseudo selectors, and @namespace rules feed the prefix table those helpers consult. Load
 * must run before Read, because it sets the text and resets the position and state.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Core;
namespace Dalronia.XML.Css
{
    /// <summary>
    /// A pull reader over one loaded TextSlice. It uses the Names table, BaseTag and Buffer from
    /// XmlReaderBase to hand out interned names and property values instead of producing XML nodes.
    /// </summary>
    internal class CssTextReader : XmlReaderBase
    {
        /// <summary>
        /// Static, so every reader instance shares it. ParseMedia builds it on its first call and
        /// maps each of the ten media keywords to a power-of-two id, which the switch in ParseMedia
        /// turns into a MediaTypes flag.
        /// </summary>
        private static Dalronia.Collections.NameTable mediaNames;

        private System.Collections.Hashtable namespaces; // Tag <--> Tag

        /// <summary>
        /// Holds the kind of item the last Read reported. Read also checks it: a '{' and a '}' are
        /// handled differently depending on the previous state. Until Load runs it holds
        /// Declarations, because that is the enum's first member.
        /// </summary>
        private CssTextReader.ReaderState state;

        // current position in the text
        private int position;

        // selectors of the current rule
        private System.Collections.ArrayList selectors;

        // text being processed
        private Dalronia.Core.TextSlice text;

        // text of current import or charset
        private Dalronia.Core.TextSlice href;

        // whether the reader is inside a @media block
        private bool inMediaBlock;

        /// <summary>
        /// Set by each MoveToNextAttribute call for the property it returns. It stays true only
        /// when "important" follows the '!'.
        /// </summary>
        private bool important;

        /// <summary>
        /// Cleared at the start of every ParseSelectors call. Only the after, before and
        /// first-letter pseudo-elements set bits in it, so it describes the selector parsed most
        /// recently.
        /// </summary>
        private SelectorFlags flags;

        // media type of the selection
        private StyleSheetLoader.MediaTypes media = StyleSheetLoader.MediaTypes.All;
        /// <summary>
        /// The base receives the name table and the tag table. The selectors list is created once
        /// here and reused for every rule, so any list obtained through Selectors is overwritten by
        /// the next selector Read parses.
        /// </summary>
        public CssTextReader(Dalronia.Collections.NameTable names, System.Collections.Hashtable tags) : base(names, tags)
        {
            selectors = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Loops until it has something to report. It returns false in only two cases: no
        /// non-whitespace text is left, or an unrecognised at-rule has no ';'. Every other exit
        /// returns true with State set. State None with true means a stray '}' or some other
        /// character that starts no rule.
        /// </summary>
        public override bool Read()
        {
            while (true)
            {
                // SkipWhitespace returns false once only whitespace or nothing is left. Setting
                // None tells the caller the sheet has ended.
                if (!text.SkipWhitespace(ref position)) // move over white spaces
                {
                    state = CssTextReader.ReaderState.None;
                    return false;
                }

                // check for @rule
                if (text[position] == '@')
                {
                    position++; // skip @
                    // ReadIdentifier returns the length of the name that starts at position, so
                    // Substring(position, index) is the at-rule keyword without the '@'.
                    int index = text.ReadIdentifier(position); // read the token
                    if (text.Substring(position, index).ToString() == "namespace")
                    {
                        // The table is created lazily. A null table means no @namespace has been
                        // seen, and ParseElementSelector relies on that to choose its simpler
                        // path.
                        if (object.ReferenceEquals(namespaces, null)) // first namespace occurance
                        {
                            namespaces = new System.Collections.Hashtable();
                        }
                        // ParseNamespace reads the rule from just after the keyword; the reader
                        // then moves past the rule's ';'.
                        position += index;
                        if (ParseNamespace(text, ref position))
                        {
                            // A namespace that parses is added to the table silently. Read does
                            // not report @namespace rules and goes straight on to the text after
                            // the ';'.
                            position = text.IndexOfOrEnd(';', position) + 1;
                            continue;
                        }
                        // Reached when ParseNamespace returns false: no text after the keyword, a
                        // URI that is not double-quoted, or a prefix already in the table. The
                        // rule is skipped in the same way and the first mapping is kept.
                        position = text.IndexOfOrEnd(';', position) + 1;
                        continue;
                    }
                    else
                    {
                        if (text.Substring(position, index).ToString() == "import")
                        {
                            position += index;
                            // If nothing follows "@import", the loop continues, and the next
                            // SkipWhitespace call ends the sheet with false.
                            if (!text.SkipWhitespace(ref position))
                            {
                                continue;
                            }

                            // check for import "uri" syntax
                            if (text[position] == '"')
                            {
                                // Quoted form. href spans from the opening quote through the
                                // closing quote. For @import "a.css" it holds the seven characters
                                // "a.css" including both quotes.
                                index = text.IndexOfOrEnd('"', position + 1);
                                href = text.Substring(position, index - position + 1);
                            }
                            else
                            {
                                index = text.ReadIdentifier(position);
                                // The url(...) form. Only a double-quoted URI inside the
                                // parentheses is read. A missing '(' or ')' causes the rest of the
                                // rule, up to its ';', to be dropped without reporting an import.
                                if (text.Substring(position, index).ToString() == "url")
                                {
                                    position += index;
                                    if (!text.SkipWhitespace(ref position) || text[position] != '(')
                                    {
                                        position = text.IndexOfOrEnd(';', position) + 1;
                                        continue;
                                    }

                                    // get the "uri" text from url("uri")
                                    position = text.IndexOfOrEnd('"', position);
                                    index = text.IndexOfOrEnd('"', position + 1);
                                    href = text.Substring(position, index);
                                    position = index + 1;
                                    // After the URI, optional whitespace and then ')' must come.
                                    // Anything else skips the rule.
                                    if (!text.SkipWhitespace(ref position) || text[position] != ')')
                                    {
                                        position = text.IndexOfOrEnd(';', position) + 1;
                                        continue;
                                    }

                                    // now setup text of media type
                                    position++; // skip ')'
                                    // The media names after ')' set Media for this import.
                                    // ParseMedia gives All when they are blank, and position ends
                                    // on the ';'.
                                    index = text.IndexOfOrEnd(';', position) - 1;
                                    media = ParseMedia(text.Substring(position, index - position));
                                    position = index + 1;
                                }
                            }

                            // The caller reads Href and Media now. Media is not reset for the
                            // quoted form, so it keeps the value set by the last ParseMedia call.
                            state = CssTextReader.ReaderState.Import;
                            return true;
                        }

                        // found a text of media rule
                        if (text.Substring(position, index).ToString() == "media")
                        {
                            // "@media" has no ';'. Its media list is the text up to the '{' that
                            // opens the block.
                            position += index; // go next to media
                            text.SkipWhitespace(ref position); // go after white space
                            index = text.IndexOfOrEnd('{', position); // detect position of block
                            // The parsed media types stay in Media for every rule inside the
                            // block, and they remain there after the block closes until the next
                            // ParseMedia call.
                            media = ParseMedia(text.Substring(position, index - position));
                            position = index + 1;
                            // With this flag set, the '}' that closes the @media block is consumed
                            // silently in the '}' branch instead of being reported.
                            inMediaBlock = true;
                            continue;
                        }

                        // still no id matched
                        index = text.IndexOfOrEnd(';', position);
                        if (text[index] != ';')
                        {
                            state = CssTextReader.ReaderState.None;
                            return false;
                        }
                        // href keeps the text after the '@' and before the ';', and the rule is
                        // reported as Charset whatever its keyword was.
                        href = text.Substring(position, index - position - 1);
                        position = index + 1;
                        state = CssTextReader.ReaderState.Charset;
                        return true;
                    }
                }

                // something that looks like a selection
                if (char.IsLetter(text[position]) || text[position] == '_' || text[position] == '*'
                    || text[position] == '#' || text[position] == '.' || text[position] == '['
                    || text[position] == ':')
                {
                    // ParseSelectors fills selectors and flags. It returns true at a ',' with
                    // position after it, or at '{' with position on it. On a ',' each
                    // comma-separated part is reported as its own Selector, and Declarations
                    // follows only once, after the last part. If it fails, the whole rule up to
                    // and past the next '}' is dropped.
                    if (ParseSelectors(text, ref position))
                    {
                        state = CssTextReader.ReaderState.Selector;
                        return true;
                    }
                    position = text.IndexOfOrEnd('}', position) + 1;
                }
                else
                {
                    if (text[position] == '{')
                    {
                        // A '{' with no selector before it is reported as a Selector with an empty
                        // list. position is not moved, so the next call sees the same '{' with
                        // state Selector and enters Declarations.
                        if (state != CssTextReader.ReaderState.Selector) // {} block without selector ?
                        {
                            state = CssTextReader.ReaderState.Selector;
                            selectors.Clear(); // clear out seletors
                            return true;
                        }
                        position++;  // skip '{'
                        // position is now just past '{'. The caller is expected to call
                        // MoveToNextAttribute until it returns false.
                        state = CssTextReader.ReaderState.Declarations;
                        return true;
                    }

                    // something that looks like the end of a block
                    if (text[position] == '}')
                    {
                        // In Declarations a '}' closes the block and reading goes on. In None
                        // control falls through to the @media check below. In Selector, Import or
                        // Charset the call returns None without moving, so the next call handles
                        // the same '}' as the None case.
                        switch (state)
                        {
                            case CssTextReader.ReaderState.Declarations: // end of a declaration block
                                position++;  // skip '}'
                                state = CssTextReader.ReaderState.None;
                                continue;
                            case CssTextReader.ReaderState.None: // double }
                                break; // do nothing
                            default:
                                state = CssTextReader.ReaderState.None;
                                return true;
                        }
                        position++;  // skip '}'
                        // Outside @media, a '}' in state None is consumed and reported with None.
                        // Inside @media, it is taken as the end of the @media block: the flag is
                        // cleared and reading continues.
                        if (!inMediaBlock)
                        {
                            return true;
                        }
                        inMediaBlock = false;
                    }
                    else
                    {
                        // Any other character, such as a stray ';', ends the call with true and
                        // state None.
                        state = CssTextReader.ReaderState.None;
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one "name: value" property per call, starting from position inside a declaration
        /// block. It returns false at the block's '}', which it consumes, at the end of the text,
        /// or when the text runs out in the middle of a property. On true, BaseTag, Buffer and
        /// IsImportant describe that property.
        /// </summary>
        public override bool MoveToNextAttribute()
        {
            // A zero character marks the end of the text and '}' the end of the block. Both stop
            // the scan.
            while (text[position] != 0 && text[position] != '}')
            {
                if (text[position] == ';')
                {
                    position++; // next attribute
                }
                else
                {
                    if (!text.SkipWhitespace(ref position))
                    {
                        return false;
                    }

                    // detect the property name
                    int index = text.ReadIdentifier(position);
                    // ReadIdentifier gives 0 when the character cannot start a name. The reader
                    // moves to whichever of the next ';' or '}' comes first, and the loop then
                    // steps over the ';' or stops at the '}'.
                    if (index == 0) // some strange char
                    {
                        position = System.Math.Min(text.IndexOfOrEnd(';', position),
                        text.IndexOfOrEnd('}', position));  // to next ';' or '}' of block
                    }
                    else
                    {
                        // The name is interned through Capture into Names, so callers can compare
                        // it as a Tag. BaseTag is set before the value is checked, so a property
                        // that is later dropped still leaves its name here.
                        BaseTag = new QualifiedName(text.Capture(Names, position, index), null);
                        position += index; // go after property name
                        if (!text.SkipWhitespace(ref position))
                        {
                            return false;
                        }

                        // missing a value of the property ?
                        if (text[position] != ':')
                        {
                            position = System.Math.Min(text.IndexOfOrEnd(';', position),
                            text.IndexOfOrEnd('}', position));  // to next ';' or '}' of block
                        }
                        else
                        {
                            position++; // skip ':'
                            if (!text.SkipWhitespace(ref position))
                            {
                                return false;
                            }

                            // check for 'important' keyword
                            index = System.Math.Min(text.IndexOfOrEnd('!', position),
                            System.Math.Min(text.IndexOfOrEnd(';', position), text.IndexOfOrEnd('}', position)));
                            if (text[index] == '!')
                            {
                                int start = position;
                                position = index + 1; // skip '!'
                                if (!text.SkipWhitespace(ref position))
                                {
                                    return false;
                                }
                                int wordLength = text.ReadIdentifier(position); // read the word behind !
                                if (text.Substring(index + 1, wordLength).ToString() == "important")
                                {
                                    // Buffer is the value text before the '!', and it is not
                                    // trimmed. In "color: red !important;" it is "red " with the
                                    // trailing space, and IsImportant is true.
                                    Buffer = text.Substring(start, index - start);
                                    important = true;
                                    position += wordLength;
                                    text.SkipWhitespace(ref position);
                                    // A ';' after the keyword is consumed, so the next call starts
                                    // at the following property.
                                    if (text[position] == ';')
                                    {
                                        position++; // next attribute
                                        return true; // we should notify it to the caller
                                    }
                                    else
                                    {
                                        // At the end of the text the property is still returned.
                                        // The next call's loop condition then fails and returns
                                        // false.
                                        if (text[position] == 0)
                                        {
                                            return true; // next time we stop
                                        }
                                        else
                                        {
                                            // goto the next property
                                            position = System.Math.Min(text.IndexOfOrEnd(';', position),
                                            text.IndexOfOrEnd('}', position));  // to next ';' or '}' of block
                                        }
                                    }
                                }
                                else
                                {
                                    // A '!' followed by a word other than important is kept in the
                                    // value. For "x: a !foo;" Buffer is "a !foo", position ends
                                    // after the ';', and IsImportant is false.
                                    position = text.IndexOfOrEnd(';', position) + 1; // skip '!'
                                    Buffer = text.Substring(start, position - start - 1);
                                    important = false;
                                    return true;
                                }
                            }
                            else
                            {
                                if (text[index] == ';')
                                {
                                    // The value runs up to the ';' and has its whitespace trimmed.
                                    // "margin: 0 auto ;" gives "0 auto", and the ';' is consumed.
                                    Buffer = text.Substring(position, index - position).Trim(); ;
                                    position = index + 1; // to next attribute
                                    important = false;
                                    return true; // we should notify it to the caller
                                }
                                else
                                {
                                    // The value ended at '}' or at the end of the text. position
                                    // stays on that character, so the next call returns false.
                                    Buffer = text.Substring(position, index - position).Trim(); ;
                                    position = index;
                                    important = false;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // check whether it is the end of the block?
            if (text[position] == '}')
            {
                // Consuming the closing '}' here means Read continues with the next rule and does
                // not see this block's '}' again.
                position++;
            }
            return false;
        }
        /// <summary>
        /// Returns an empty string. Property values are read from Buffer, not through this method.
        /// </summary>
        public override string ReadInnerXml()
        {
            return "";
        }
        /// <summary>
        /// The same list instance is returned every time, and its contents are valid only until
        /// Read parses the next selector. Items are in source order, with CombinatorSelector
        /// entries between the parts joined by '+', '&gt;', '~' or a following name.
        /// </summary>
        public System.Collections.ArrayList Selectors
        {
            get
            { return selectors; }
        }
        /// <summary>
        /// Flags set while the latest selector was parsed. Universal comes from after, Pseudo from
        /// before and Attribute from first-letter.
        /// </summary>
        public SelectorFlags Flags
        {
            get
            {
                return flags;
            }
        }
        /// <summary>
        /// Readies the reader for a new sheet. namespaces is cleared, not set to null, so once any
        /// sheet has declared a namespace, later sheets also take the namespace-aware path in
        /// ParseElementSelector. media, inMediaBlock, href and important keep their previous
        /// values.
        /// </summary>
        public void Load(Dalronia.Core.TextSlice source)
        {
            if (!object.ReferenceEquals(namespaces, null))
            {
                namespaces.Clear();
            }
            text = source;
            state = CssTextReader.ReaderState.None;
            position = 0;
        }
        /// <summary>
        /// For Import, the quoted URI text. For Charset, the text of the at-rule between '@' and
        /// ';'.
        /// </summary>
        public Dalronia.Core.TextSlice Href
        {
            get
            {
                return href;
            }
        }
        /// <summary>
        /// What the last Read call found. Callers switch on this to decide whether to read Href,
        /// Selectors or the declarations.
        /// </summary>
        public CssTextReader.ReaderState State
        {
            get
            { return state; }
        }

        // A style sheet is read as rules, not as a stream of XML nodes, so the node-stream
        // members of XmlReaderBase are not available on this reader.
        public override XmlNodeType NodeType
        {
            get { throw new System.NotSupportedException("CssTextReader reads rules, not XML nodes"); }
        }
        public override bool IsEmptyElement
        {
            get { throw new System.NotSupportedException("CssTextReader reads rules, not XML nodes"); }
        }
        public override bool MoveToFirstAttribute()
        {
            throw new System.NotSupportedException("CssTextReader reads rules, not XML nodes");
        }
        public override void Skip()
        {
            throw new System.NotSupportedException("CssTextReader reads rules, not XML nodes");
        }
        public StyleSheetLoader.MediaTypes Media
        {
            get { return media; }
        }
        /// <summary>
        /// Valid for the property most recently returned by MoveToNextAttribute.
        /// </summary>
        public bool IsImportant
        {
            get { return important; }
        }
        /// <summary>
        /// Turns a comma-separated list of media names into ORed MediaTypes flags. "print, screen"
        /// gives Print | Screen. Blank text gives All. Names that match no case add nothing, and if
        /// nothing matched at all the result is All.
        /// </summary>
        private StyleSheetLoader.MediaTypes ParseMedia(Dalronia.Core.TextSlice value)
        {
            // The shared table is built only once, on the first call from any reader. Its ids are
            // the values the switch below tests.
            if (object.ReferenceEquals(mediaNames, null))
            {
                mediaNames = new Dalronia.Collections.NameTable(10); // we know the exact size
                mediaNames.Add("aural", 2);
                mediaNames.Add("braille", 4);
                mediaNames.Add("embossed", 8);
                mediaNames.Add("handheld", 16);
                mediaNames.Add("print", 32);
                mediaNames.Add("projection", 64);
                mediaNames.Add("screen", 128);
                mediaNames.Add("speech", 256);
                mediaNames.Add("tty", 512);
                mediaNames.Add("tv", 1024);
            }
            int index = 0;
            value.SkipWhitespace(ref index);

            // if it is all
            if (index == value.Length)
            {
                return StyleSheetLoader.MediaTypes.All;
            }
            StyleSheetLoader.MediaTypes result = default(StyleSheetLoader.MediaTypes);
            int length;
            // The loop stops when ReadIdentifier finds no name at index, for example at a
            // character that is not a comma or a name.
            while ((length = value.ReadIdentifier(index)) > 0)
            {
                // Substring receives the start and length of the current word.
                int id = mediaNames[value.Substring(index, length).ToString()].Id;
                // Each id is mapped to its enum member. An id outside these cases leaves result
                // unchanged.
                switch (id)
                {
                    case 2:
                        result |= StyleSheetLoader.MediaTypes.Aural;
                        break;
                    case 4:
                        result |= StyleSheetLoader.MediaTypes.Braille;
                        break;
                    case 8:
                        result |= StyleSheetLoader.MediaTypes.Embossed;
                        break;
                    case 16:
                        result |= StyleSheetLoader.MediaTypes.Handheld;
                        break;
                    case 32:
                        result |= StyleSheetLoader.MediaTypes.Print;
                        break;
                    case 64:
                        result |= StyleSheetLoader.MediaTypes.Projection;
                        break;
                    case 128:
                        result |= StyleSheetLoader.MediaTypes.Screen;
                        break;
                    case 256:
                        result |= StyleSheetLoader.MediaTypes.Speech;
                        break;
                    case 512:
                        result |= StyleSheetLoader.MediaTypes.Tty;
                        break;
                    case 1024:
                        result |= StyleSheetLoader.MediaTypes.Tv;
                        break;
                }
                index += length;
                // Names are separated by a comma, with or without whitespace around it.
                value.ExpectChar(',', ref index);
            }

            // to guarantee
            if (result == default(StyleSheetLoader.MediaTypes))
                return StyleSheetLoader.MediaTypes.All;
            return result;
        }
        /// <summary>
        /// Reads "[prefix] "uri"" from pos and adds prefix to uri to namespaces. Without a prefix
        /// the key is Names["defaultUri"]. Returns false when no text follows, when the URI is not
        /// double-quoted, or when the key is already present. pos is not moved past the URI,
        /// because Read skips to the ';' itself.
        /// </summary>
        private bool ParseNamespace(Dalronia.Core.TextSlice source, ref int pos)
        {
            if (!source.SkipWhitespace(ref pos)) // misplaced namespace
            {
                return false;
            }
            Tag prefix;
            int length;
            // A letter or '_' starts a prefix. Anything else is read as an unprefixed rule that
            // sets the default namespace.
            if (char.IsLetter(source[pos]) || source[pos] == '_')  // prefix used
            {
                length = source.ReadIdentifier(pos);
                prefix = source.Capture(Names, pos, length);
                pos = pos + length;
                // After a prefix, the URI is only accepted if text follows it.
                if (!source.SkipWhitespace(ref pos)) // misplaced namespace
                {
                    return false;
                }
            }
            else
            {
                prefix = Names["defaultUri"];
            }
            int end;
            Dalronia.Core.TextSlice uri;
            bool added;
            if (source[pos] == '"')
            {
                // end is the closing quote. uri starts at the opening quote and stops before the
                // closing one.
                end = source.IndexOfOrEnd('"', pos + 1);
                uri = source.Substring(pos, end - pos);
                if (uri.Length > 0)
                {
                    try
                    {
                        // Hashtable.Add throws ArgumentException for a key that is already
                        // present, so a repeated prefix keeps its first URI and the rule reports
                        // false.
                        namespaces.Add(prefix, uri.Capture(Names, 0, uri.Length));
                        added = true;
                    }
                    catch (System.ArgumentException)

                    {
                        added = false;
                    }
                }
                else
                    return false;
            }
            else
                return false;
            return added;
        }
        /// <summary>
        /// Reads simple selectors until ',' or '{'. Between them, '+', '&gt;' and '~' add
        /// CombinatorSelector entries with OnlyChild, LastChild and Empty, and a following letter
        /// or '_' adds FirstChild. For example "div &gt; p {" gives [div, Combinator(LastChild), p]
        /// with pos left on '{'.
        /// </summary>
        private bool ParseSelectors(Dalronia.Core.TextSlice source, ref int pos)
        {
            selectors.Clear();
            flags = default(SelectorFlags);
            bool more = true;
            bool result = true;
            // If the text ends before a ',' or '{', the loop stops and the selectors collected so
            // far are reported as true.
            while (pos < source.Length && more != false)
            {
                // This returns false when SkipWhitespace reports nothing left.
                if (!source.SkipWhitespace(ref pos)) // misplaced selection
                {
                    return false;
                }
                // On failure ParseSimpleSelector has already moved pos past the next ',' or '{'.
                // true is returned only if the character now at pos is ','. Otherwise Read drops
                // the rule.
                ISelectorMatch selector = ParseSimpleSelector(source, ref pos);
                if (!object.ReferenceEquals(selector, null))
                {
                    selectors.Add(selector);
                }
                else
                {
                    if (source[pos] == ',')
                    {
                        return true;
                    }
                    return false;
                }
                source.SkipWhitespace(ref pos);
                // The character after a simple selector decides what follows. A combinator must be
                // followed by another selector, so a ',' or '{' right after it rejects the
                // selector.
                switch (source[pos])
                {
                    case '+':
                        pos++;
                        if (!source.SkipWhitespace(ref pos))
                        {
                            return false;
                        }
                        if (source[pos] == ',' || source[pos] == '{')
                        {
                            return false;
                        }
                        selectors.Add(new CombinatorSelector(PseudoKind.OnlyChild));
                        more = true;
                        continue;
                    case ',':
                        // pos moves past the ',' so the next Read starts at the next selector of
                        // the group.
                        pos++;
                        more = false;
                        result = true;
                        continue;
                    case '>':
                        pos++;
                        if (!source.SkipWhitespace(ref pos))
                        {
                            return false;
                        }
                        if (source[pos] == ',' || source[pos] == '{')
                        {
                            return false;
                        }
                        selectors.Add(new CombinatorSelector(PseudoKind.LastChild));
                        more = true;
                        continue;
                    // pos stays on '{', and Read sees it next with state Selector.
                    case '{':
                        more = false;
                        // result is set to true at '{', so Read enters Selector state.
                        result = true;
                        continue;
                    case '~':
                        pos++;
                        if (!source.SkipWhitespace(ref pos))
                        {
                            return false;
                        }
                        if (source[pos] == ',' || source[pos] == '{')
                        {
                            return false;
                        }
                        selectors.Add(new CombinatorSelector(PseudoKind.Empty));
                        more = true;
                        continue;
                    default:
                        // Only a letter or '_' after the whitespace adds a FirstChild combinator.
                        // '.', '#', '[' or ':' add none, so those selectors come directly after
                        // the previous one in the list.
                        if (char.IsLetter(source[pos]) || source[pos] == '_')
                        {
                            selectors.Add(new CombinatorSelector(PseudoKind.FirstChild));
                        }
                        more = true;
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Chooses the parser from the first character. When none applies, pos is moved one past
        /// whichever of the next ',' or '{' comes first and null is returned.
        /// </summary>
        private ISelectorMatch ParseSimpleSelector(Dalronia.Core.TextSlice source, ref int pos)
        {
            switch (source[pos])
            {
                case '#':
                case '.':
                    return ParseIdOrClassSelector(source, ref pos);
                case '[':
                    return ParseAttributeSelector(source, ref pos);
                case ':':
                    return ParsePseudoSelector(source, ref pos);
                default:
                    if (char.IsLetter(source[pos]) || source[pos] == '_' || source[pos] == '*' ||
                        source[pos] == '|')
                    {
                        return ParseElementSelector(source, ref pos);
                    }
                    // go to the next selection
                    pos = System.Math.Min(text.IndexOfOrEnd(',', pos), text.IndexOfOrEnd('{', pos)) + 1;
                    return null;
            }
        }
        /// <summary>
        /// Builds an ElementSelector(name, namespace, kind), where a null name stands for '*'. The
        /// kind passed is Text for a bare name or '*' with no namespace, None after a leading '|',
        /// and Tag when a namespace is attached. Every path returns null if the text ends inside
        /// the selector.
        /// </summary>
        private ISelectorMatch ParseElementSelector(Dalronia.Core.TextSlice source, ref int pos)
        {
            Tag name;
            NodeKind kind;
            int length;
            // With no @namespace seen, only "name", "*", "|name" and "|*" are accepted.
            if (object.ReferenceEquals(namespaces, null)) // there is no namespace
            {
                if (source[pos] == '|')
                {
                    kind = NodeKind.None;
                    pos++; // skip '|'
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                }
                else
                {
                    kind = NodeKind.Text;
                }
                if (source[pos] == '*')
                {
                    name = null;
                    pos++;
                }
                else
                {
                    length = text.ReadIdentifier(pos);
                    // Capture here gets the start and length of the name.
                    name = source.Capture(Names, pos, length);
                    pos = pos + length;
                }
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                // A '|' after the name means a prefix was written although no @namespace was
                // declared, so the selector is rejected.
                if (source[pos] == '|')
                {
                    return null;
                }
                return new ElementSelector(name, null, kind);
            }
            Tag anyName;
            int anyLength;
            Tag defaultUri;
            // "*|name" or "*|*" matches the name in any namespace. It is passed with kind Text and
            // no namespace.
            if (source[pos] == '*')
            {
                pos++;
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] == '|')
                {
                    pos++; // skip '|'
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    if (source[pos] != '*')
                    {
                        anyLength = source.ReadIdentifier(pos);
                        if (anyLength > 0)
                        {
                            anyName = source.Capture(Names, pos, pos + anyLength);
                            pos = pos + anyLength;
                        }
                        else return null;
                    }
                    else
                    {
                        pos++; // skip '*'
                        anyName = null;
                    }
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    if (source[pos] == '|')
                    {
                        return null;
                    }
                    return new ElementSelector(anyName, null, NodeKind.Text);
                }

                // read '*' namespace
                defaultUri = namespaces[Names["defaultUri"]] as Tag;
                if (defaultUri != null)
                {
                    return new ElementSelector(null, defaultUri, NodeKind.Tag);
                }
                return new ElementSelector(null, null, NodeKind.Text);
            }
            Tag plainName;
            int plainLength;
            // "|name" matches only elements with no namespace, which the None kind expresses.
            if (source[pos] == '|') // <none>namespace with no namespace
            {
                pos++;
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] != '*')
                {
                    plainLength = source.ReadIdentifier(pos);
                    if (plainLength > 0)
                    {
                        plainName = source.Capture(Names, pos, pos + plainLength);
                        pos = pos + plainLength;
                    }
                    else return null;
                }
                else
                {
                    pos++;
                    plainName = null;
                }
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] == '|')
                {
                    return null;
                }
                return new ElementSelector(plainName, null, NodeKind.None);
            }
            // The name is read before the parser knows whether it is a prefix or a local name. A
            // following '|' makes it the prefix.
            int identLength = source.ReadIdentifier(pos);
            Tag ident = source.Capture(Names, pos, identLength);
            pos = pos + identLength;
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            Tag localName;
            // For "prefix|name" the captured prefix tag is passed as the namespace argument and
            // the kind is Tag. "prefix|*" gives a null name.
            if (source[pos] == '|') // namespace:tag, not default namespace
            {
                pos++;
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] == '*')
                {
                    pos++; // skip '*'
                    localName = null;
                }
                else
                {
                    identLength = source.ReadIdentifier(pos);
                    if (identLength == 0)
                    {
                        return null;
                    }
                    localName = source.Capture(Names, pos, identLength);
                    pos = pos + identLength;
                }
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] == '|')
                {
                    return null;
                }
                return new ElementSelector(localName, ident, NodeKind.Tag);
            }

            // default namespace with tag
            Tag namespaceUri = namespaces[Names["defaultUri"]] as Tag;
            if (namespaceUri != null)
            {
                return new ElementSelector(ident, namespaceUri, NodeKind.Tag);
            }
            return new ElementSelector(ident, null, NodeKind.Text);
        }
        /// <summary>
        /// '.' produces a ClassSelector that holds the class text and the Names["class"] tag, or
        /// null when no name follows. '#' produces an IdSelector over Names["id"] from ReadName.
        /// "#main-nav" gives "main-nav", and a bare '#' gives an empty id.
        /// </summary>
        private ISelectorMatch ParseIdOrClassSelector(Dalronia.Core.TextSlice source, ref int pos)
        {
            if (source[pos] == '.')
            {
                pos++;
                int length = source.ReadIdentifier(pos);
                if (length > 0)
                {
                    ISelectorMatch selector = new ClassSelector(source.Substring(pos, length).ToString(), Names["class"]);
                    pos = pos + length;
                    return selector;
                }
                return null;
            }
            pos++; // pass '#'
            return new IdSelector(ReadName(source, ref pos), Names["id"]);
        }

        /// <summary>
        /// Collects letters, digits, '_' and '-' from pos and leaves pos on the first other
        /// character. Past the end of the text it returns an empty string.
        /// </summary>
        private static string ReadName(Dalronia.Core.TextSlice source, ref int pos)
        {
            if (pos >= source.Length)
            {
                return string.Empty;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            while (pos < source.Length)
            {
                if (char.IsLetterOrDigit(source[pos]) || source[pos] == '_' ||
                    source[pos] == '-')
                {
                    builder.Append(source[pos++]);
                }
                else
                {
                    return builder.ToString();
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Parses "[name op value]". The name may be "*|n", "|n", "prefix|n" or "n". The operator
        /// must be one of $=, *=, =, ^=, |= or ~=, and the value is quoted or a bare identifier. A
        /// name with no operator and any other malformed part return null.
        /// </summary>
        private ISelectorMatch ParseAttributeSelector(Dalronia.Core.TextSlice source, ref int pos)
        {
            pos++; // skip '['
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            Tag name;
            Tag namespaceUri = null;
            NodeKind kind;
            int length;
            int end;
            switch (source[pos])
            {
                // "*|name" means any namespace, so the namespace is null and the kind is Text. A
                // '*' not followed by '|' is rejected.
                case '*':
                    pos++; // step '*'
                    namespaceUri = null;
                    kind = NodeKind.Text;
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    if (source[pos] == '|')
                    {
                        pos++; // step '|'
                        if (!source.SkipWhitespace(ref pos))
                        {
                            return null;
                        }
                        length = source.ReadIdentifier(pos);
                        if (length == 0)
                        {
                            return null;
                        }
                        name = source.Capture(Names, pos, length);
                        pos = pos + length;
                        break;
                    }
                    return null;
                // "|name" means the attribute has no namespace.
                case '|':
                    namespaceUri = null;
                    kind = NodeKind.None;
                    pos++; // step '|'
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    length = source.ReadIdentifier(pos);
                    if (length == 0)
                    {
                        return null;
                    }
                    name = source.Capture(Names, pos, length);
                    pos = pos + length;
                    break;
                default:
                    if (char.IsLetter(source[pos]) || source[pos] == '_')
                    {
                        length = source.ReadIdentifier(pos);
                    }
                    else
                    {
                        return null;
                    }
                    if (length == 0)
                    {
                        return null;
                    }
                    end = pos + length;
                    pos = end;
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    // detect if there is a namespace or just a property
                    if (source[pos] == '|')
                    {
                        pos++;
                        if (object.ReferenceEquals(namespaces, null) ||
                            (namespaceUri = namespaces[source.Capture(Names, end - length, length)] as Tag) == null)
                        {
                            return null;
                        }
                        kind = NodeKind.Tag;
                    }
                    else
                    {
                        // A plain attribute name takes the default namespace if one is declared.
                        // Without one it is passed with kind None. break skips the prefixed-name
                        // step below.
                        if (object.ReferenceEquals(namespaces, null) ||
                        (namespaceUri = namespaces[Names["defaultUri"]] as Tag) == null)
                        {
                            namespaceUri = null;
                            kind = NodeKind.None;
                        }
                        else
                        {
                            kind = NodeKind.Tag;
                        }
                        name = source.Capture(Names, end - length, length);
                        break;
                    }
                    // extract tag name
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    length = source.ReadIdentifier(pos);
                    if (length == 0)
                    {
                        return null;
                    }
                    name = source.Capture(Names, pos, length);
                    pos = pos + length;
                    break;
            }
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            AttributeMatchType match;
            // Each two-character operator needs its '=' right after the first character. "[a$=x]"
            // gives EndsWith, and "[a$ =x]" is rejected.
            switch (source[pos])
            {
                case '$':
                    pos++;
                    if (pos >= source.Length)
                    {
                        return null;
                    }
                    if (source[pos] == '=')
                    {
                        match = AttributeMatchType.EndsWith;
                        pos++;
                        break;
                    }
                    return null;
                case '*':
                    pos++;
                    if (pos >= source.Length)
                    {
                        return null;
                    }
                    if (source[pos] == '=')
                    {
                        match = AttributeMatchType.Contains;
                        pos++;
                        break;
                    }
                    return null;
                case '=':
                    pos++;
                    match = AttributeMatchType.Exact;
                    break;
                case '^':
                    pos++;
                    if (pos >= source.Length)
                    {
                        return null;
                    }
                    if (source[pos] == '=')
                    {
                        match = AttributeMatchType.StartsWith;
                        pos++;
                        break;
                    }
                    return null;
                case '|':
                    pos++;
                    if (pos >= source.Length)
                    {
                        return null;
                    }
                    if (source[pos] == '=')
                    {
                        match = AttributeMatchType.DashMatch;
                        pos++;
                        break;
                    }
                    return null;
                case '~':
                    pos++;
                    if (pos >= source.Length)
                    {
                        return null;
                    }
                    if (source[pos] == '=')
                    {
                        match = AttributeMatchType.Includes;
                        pos++;
                        break;
                    }
                    return null;
                default:
                    return null;
            }
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            char quote = source[pos];
            string value;
            // A quoted value runs to the next quote of the same kind, with no escapes.
            // [type="text"] gives the value text with an Exact match.
            if (quote == '"' || quote == '\'')
            {
                pos++;
                int close = (quote == '"') ?
                source.IndexOfOrEnd('"', pos) : source.IndexOfOrEnd('\'', pos);
                // If the closing quote is missing, the index returned does not hold the quote and
                // the selector is rejected.
                if (quote != source[close])
                {
                    return null; // a corrupt string
                }
                // The value length is close - pos, which leaves out the closing quote.
                value = source.Substring(pos, close - pos).ToString();
                pos = close + 1; // step over the "
                if (!source.SkipWhitespace(ref pos))
                {
                    return null;
                }
                if (source[pos] == ']')
                {
                    pos++;
                    return new AttributeSelector(name, namespaceUri, kind, value, match);
                }
                return null;
            }
            // An unquoted value is a single identifier. "[a=]" leaves an empty value, which is
            // accepted when ']' follows.
            length = source.ReadIdentifier(pos);
            string word = source.Substring(pos, length).ToString();
            pos = pos + length;
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            if (source[pos] == ']')
            {
                pos++;
                return new AttributeSelector(name, namespaceUri, kind, word, match);
            }
            return null;
        }
        /// <summary>
        /// Reads ":name" or "::name", lowercases the name and looks it up in the pseudo table.
        /// Pseudo-classes reject the "::" form. after, before, first-letter, first-line and
        /// selection are created as pseudo-elements with either form. lang, not and the nth- names
        /// also read a parenthesised argument.
        /// </summary>
        private ISelectorMatch ParsePseudoSelector(Dalronia.Core.TextSlice source, ref int pos)
        {
            pos++; // skip ':'
            if (source[pos] == 0)
            {
                return null;
            }
            bool isElement = false;
            if (source[pos] == ':')
            {
                isElement = true;
                pos++;
                if (pos >= source.Length)
                {
                    return null;
                }
            }
            int length = source.ReadIdentifier(pos);
            string name = source.Substring(pos, length).ToString();
            pos = pos + length;

            // A new table is built and filled on every call. Unlike mediaNames, it is not cached
            // between calls.
            Dalronia.Collections.NameTable pseudoNames = new Dalronia.Collections.NameTable(28);
            FillPseudoNames(pseudoNames);
            // skip white space
            if (!source.SkipWhitespace(ref pos))
            {
                return null;
            }
            int step;
            int offset;
            string language;
            ISelectorMatch inner;
            // The ids come from FillPseudoNames, and the case numbers below must match them. Any
            // other id returns null.
            switch (pseudoNames[name.ToLower()].Id)
            {
                case 0:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Active);
                case 1:
                    // These three pseudo-elements also set a bit in flags, which the caller reads
                    // through Flags after Read reports the selector.
                    flags |= SelectorFlags.Universal;
                    return new PseudoElementSelector(PseudoKind2.After);
                case 2:
                    flags |= SelectorFlags.Pseudo;
                    return new PseudoElementSelector(PseudoKind2.Before);
                case 3:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Checked);
                case 4:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Disabled);
                case 5:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Empty);
                case 6:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Enabled);
                case 7:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.FirstChild);
                case 8:
                    flags |= SelectorFlags.Attribute;
                    return new PseudoElementSelector(PseudoKind2.FirstLetter);
                case 9:
                    return new PseudoElementSelector(PseudoKind2.FirstLine);
                case 10:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.FirstOfType);
                case 11:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Focus);
                case 12:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Hover);
                case 13:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Indeterminate);
                case 14:
                    if (isElement)
                    {
                        return null;
                    }
                    // The '(' must come right after the name and any whitespace. ":lang(en)" gives
                    // LangSelector("en"), and pos ends past the ')'.
                    if (source[pos] != '(')
                    {
                        return null;
                    }
                    pos++;

                    // extracting the language detail of language pseudo class
                    length = source.ReadIdentifier(pos);
                    language = source.Substring(pos, length).ToString();
                    pos = pos + length;
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    if (source[pos] == ')')
                    {
                        pos++;
                        return new LangSelector(language);
                    }
                    return null;
                case 15:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.LastChild);
                case 16:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.LastOfType);
                case 17:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Link);
                case 18:
                    if (isElement)
                    {
                        return null;
                    }
                    // not() takes exactly one simple selector. Because the ':' case calls this
                    // method again, a pseudo selector, including another not(), can be nested
                    // inside it.
                    if (source[pos] != '(') // not()
                    {
                        return null;
                    }
                    pos++;

                    // check what pseudo class comes inside the ()
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    switch (source[pos])
                    {
                        case '#':
                        case '.':
                            inner = ParseIdOrClassSelector(source, ref pos);
                            break;
                        case ':':
                            inner = ParsePseudoSelector(source, ref pos);
                            break;
                        case '[':
                            inner = ParseAttributeSelector(source, ref pos);
                            break;
                        default:
                            if (char.IsLetter(source[pos]) || source[pos] == '_' ||
                                source[pos] == '*' || source[pos] == '|')
                            {
                                inner = ParseElementSelector(source, ref pos);
                            }
                            else
                            {
                                return null;
                            }
                            break;
                    }
                    if (!source.SkipWhitespace(ref pos))
                    {
                        return null;
                    }
                    // Only one simple selector is accepted inside not(); the ')' is consumed
                    // here.
                    if (source[pos] != ')') // add at least a simple syntax
                    {
                        return null;
                    }
                    pos++;
                    // If the inner selector failed but the ')' was still found, null is returned
                    // and the whole rule is dropped.
                    if (!object.ReferenceEquals(inner, null))
                    {
                        return new NotSelector(inner);
                    }
                    return null;
                case 19:
                    if (isElement)
                    {
                        return null;
                    }
                    // ParseNth reads the "(an+b)" argument and leaves pos after its ')'.
                    // ":nth-child(2n+1)" gives step 2 and offset 1.
                    if (!ParseNth(source, ref pos, out step, out offset))
                    {
                        return null;
                    }
                    return new NthPseudoClassSelector(PseudoKind2.NthChild, step, offset);
                case 20:
                    if (isElement)
                    {
                        return null;
                    }
                    if (!ParseNth(source, ref pos, out step, out offset))
                    {
                        return null;
                    }
                    return new NthPseudoClassSelector(PseudoKind2.NthLastChild, step, offset);
                case 21:
                    if (isElement)
                    {
                        return null;
                    }
                    if (!ParseNth(source, ref pos, out step, out offset))
                    {
                        return null;
                    }
                    return new NthPseudoClassSelector(PseudoKind2.NthLastOfType, step, offset);
                case 22:
                    if (isElement)
                    {
                        return null;
                    }
                    if (!ParseNth(source, ref pos, out step, out offset))
                    {
                        return null;
                    }
                    return new NthPseudoClassSelector(PseudoKind2.NthOfType, step, offset);
                case 23:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.OnlyChild);
                case 24:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.OnlyOfType);
                case 25:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Root);
                case 26:
                    // There is no isElement check here, so ":selection" and "::selection" both
                    // give the pseudo-element.
                    return new PseudoElementSelector(PseudoKind2.Selection);
                case 27:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Target);
                case 28:
                    if (isElement)
                    {
                        return null;
                    }
                    return new PseudoClassSelector(PseudoKind2.Visited);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Each id is the case label ParsePseudoSelector uses for that name, so a new name needs a
        /// new case with the same id. The table is made read-only once it is filled.
        /// </summary>
        private static void FillPseudoNames(Dalronia.Collections.NameTable table)
        {
            table.Add("active", 0);
            table.Add("after", 1);
            table.Add("before", 2);
            table.Add("checked", 3);
            table.Add("disabled", 4);
            table.Add("empty", 5);
            table.Add("enabled", 6);
            table.Add("first-child", 7);
            table.Add("first-letter", 8);
            table.Add("first-line", 9);
            table.Add("first-of-type", 10);
            table.Add("focus", 11);
            table.Add("hover", 12);
            table.Add("indeterminate", 13);
            table.Add("lang", 14);
            table.Add("last-child", 15);
            table.Add("last-of-type", 16);
            table.Add("link", 17);
            table.Add("not", 18);
            table.Add("nth-child", 19);
            table.Add("nth-last-child", 20);
            table.Add("nth-last-of-type", 21);
            table.Add("nth-of-type", 22);
            table.Add("only-child", 23);
            table.Add("only-of-type", 24);
            table.Add("root", 25);
            table.Add("selection", 26);
            table.Add("target", 27);
            table.Add("visited", 28);
            table.IsReadOnly = true;
        }
        /// <summary>
        /// Reads "(an+b)" into step and offset, for example "(2n+1)" gives step 2 and offset 1, and
        /// "(odd)" gives the same. "(even)" gives step 2 and offset 0. pos ends after the ')'.
        /// </summary>
        private static bool ParseNth(Dalronia.Core.TextSlice source, ref int pos, out int step,
            out int offset)
        {
            step = 0;
            offset = 0;

            if (source[pos] != '(')
            {
                return false;
            }
            pos++;
            if (!source.SkipWhitespace(ref pos))
            {
                return false;
            }

            // a number before n
            if (char.IsDigit(source[pos]) || source[pos] == '-' || source[pos] == '+')
            {
                // TryReadInt reads a signed step such as "3" or "-2". Note that "(5)" still fails
                // below, because an 'n' must follow the number.
                if (!source.TryReadInt(ref pos, out step))
                {
                    return false;
                }
            }
            else
            {
                // Only "odd" and "even" are accepted here, in any letter case. Any other word,
                // such as a bare n, makes the call return false.
                int length = source.ReadIdentifier(pos);
                string word = source.Substring(pos, length).ToString();
                pos = pos + length;
                word = word.ToLower();
                if (word == "odd")
                {
                    step = 2;
                    offset = 1;
                    return SkipClosingParenthesis(source, ref pos);
                }
                if (word == "even")
                {
                    step = 2;
                    offset = 0;
                    return SkipClosingParenthesis(source, ref pos);
                }
                return false;
            }

            if (!source.SkipWhitespace(ref pos))
            {
                return false;
            }
            // Something other than 'n' after the number is an error, and step and offset go back
            // to zero.
            if (source[pos] != 'n')
            {
                step = 0;
                offset = 0;
                return false;
            }
            // pos is moved past 'n' here, so the checks below start after it.
            pos++;
            if (!source.SkipWhitespace(ref pos))
            {
                return false;
            }
            // A '+' before the offset is skipped. A '-' is left in place so TryReadInt reads a
            // negative offset: "(3n-2)" gives step 3 and offset -2.
            if (source[pos] == '+')
            {
                pos++;
                if (pos >= source.Length)
                {
                    return false;
                }
            }

            // the offset after n
            if (char.IsDigit(source[pos]) || source[pos] == '-')
            {
                // An offset is required. "(2n)" returns false, because ')' is neither a digit nor
                // '-'.
                if (!source.TryReadInt(ref pos, out offset))
                {
                    return false;
                }
                return SkipClosingParenthesis(source, ref pos);
            }
            return false;
        }

        /// <summary>
        /// Steps over the ')' that ends an argument, after any whitespace.
        /// </summary>
        private static bool SkipClosingParenthesis(Dalronia.Core.TextSlice source, ref int pos)
        {
            if (!source.SkipWhitespace(ref pos) || source[pos] != ')')
            {
                return false;
            }
            pos++;
            return true;
        }

        /// <summary>
        /// The item kinds Read reports. Declarations, Selector, Import and Charset each mean a rule
        /// was found. None is set at the end of the text and for stray '}' or other characters.
        /// </summary>
        public enum ReaderState
        {
            Declarations,
            Selector,
            Import,
            Charset,
            None
        }
    }
}
