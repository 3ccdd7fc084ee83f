/*
 * Reads the field markup in a document tree and rewrites each field's displayed result. For a
 * field made of begin, separator and end marker runs, it collects the instruction text from the
 * sibling runs after the begin marker, parses it with FieldCodeParser against the shared
 * FieldTable, and writes the parsed type text into the field's result runs. For a simple field, it
 * parses the instruction attribute instead. Marker nodes must reach ProcessFieldChar in document
 * order, because each begin pushes its instruction code onto the headings stack and each end pops
 * it; ContainsToc reads that stack.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Components;
using Dalronia.Xml;



namespace Dalronia.Core.Formatting.Fields
{
    using ParseResult = Dalronia.Core.Formatting.Fields.FieldExpression;
    using ParserOptions = Dalronia.Components.ComponentGroup;
    using ElementNode = Dalronia.Components.ElementNode;
    using IAttribute = Dalronia.Xml.IAttribute;
    internal class TocFieldParser
    {
        /// <summary>
        /// Supplies the element names and attribute keys used to recognise field markers,
        /// instructions and text nodes.
        /// </summary>
        protected ParserOptions options;

        Dictionary<string, int> bookmarks = null;
        /// <summary>
        /// The dictionary look up the heading text with it's PageIndex.
        /// </summary>
        public Dictionary<string, int> Bookmarks
        {
            get { return bookmarks; }
            set { bookmarks = value; }
        }

        /// <summary>
        /// True if one of the collected field codes is a TOC field.
        /// </summary>
        public bool ContainsToc
        {
            // End markers pop entries, so this is true only while a TOC field is among the fields
            // still open.
            get
            {
                for (int i = 0; i < headings.Count; i++)
                {
                    if (headings[i] == "TOC")
                        return true;
                }
                return false;
            }
        }

        private FieldTable fieldTable;
        public FieldTable Result
        {
            get { return fieldTable; }
        }

        private DateTime lastUpdated;
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            // Also copies the value into the FieldTable. Until this setter runs, the table keeps
            // the date given in the constructor, which is DateTime's default.
            set
            {
                lastUpdated = value;
                fieldTable.Date = lastUpdated;
            }
        }

        /// <summary>
        /// Stack of instruction codes, one per open field. Any code containing "TOC" is stored as
        /// just "TOC". Simple fields are never pushed.
        /// </summary>
        List<string> headings = new List<string>();

        public TocFieldParser(ParserOptions parserOptions)
        {
            options = parserOptions;
            // The table receives this parser, and every FieldCodeParser created here shares it
            // through Result.
            fieldTable = new FieldTable(lastUpdated, this);
        }

        /// <summary>
        /// Returns true only when a begin marker's parsed field is flagged as a current-page-number
        /// field. End and separator markers return false.
        /// </summary>
        public bool ProcessFieldChar(IXmlNode node)
        {
            // Only nodes carrying the FieldCharTypeAttribute attribute are field markers: type 1 is begin, 2 is
            // end, 3 is separator.
            if (node.Attributes[options.FieldCharTypeAttribute] == null)
                return false;
            // An end marker pops the code that the matching begin pushed.
            if (node.Attributes[options.FieldCharTypeAttribute].Type == 2)
            {
                headings.RemoveAt(headings.Count - 1);
                return false;
            }
            else if (node.Attributes[options.FieldCharTypeAttribute].Type == 1)
            {
                // Parsing pushes the field's code before its result runs are rewritten.
                ParseResult result = ParseFieldCode(node);
                ApplyResultAfterBegin(node, result.type, result.fieldFlags);
                return result.isCurrentPageNumberField;
            }
            return false;
        }

        /// <summary>
        /// Needs the instruction attribute. The node's children are changed only when parsing
        /// yields a type, but the page-number flag is returned either way.
        /// </summary>
        public bool ProcessSimpleField(IXmlNode node)
        {
            if (node.Attributes[options.FieldInstructionAttribute] == null)
                return false;
            ParseResult result = ParseSimpleFieldCode(node);
            if (result.type != null)
            {
                ApplyToSimpleField(node, result.type, result.fieldFlags);
            }
            return result.isCurrentPageNumberField;
        }

        /// <summary>
        /// The first child with name id 628 whose AddLink succeeds gets the text. Later 628
        /// children are only collected here and are emptied after the loop.
        /// </summary>
        private bool ApplyToSimpleField(IXmlNode node, string text, TextNode.TextFlags flags)
        {
            bool applied = false;
            List<IXmlNode> pageNodes = new List<IXmlNode>();
            for (int i2 = 0; i2 < node.Children.Count; i2++)
            {
                if (node.Children[i2].Name.LocalName.Id == 628)
                {
                    if (applied)
                    {
                        pageNodes.Add(node.Children[i2]);
                        continue;
                    }

                    if (AddLink(node.Children[i2], text, flags))
                    {
                        applied = true;
                        continue;
                    }
                }
            }

            // Emptying these runs leaves the new text as the field's only visible result.
            foreach (IXmlNode pageNode in pageNodes)
            {
                pageNode.Children.Clear();
            }
            return applied;
        }

        /// <summary>
        /// Uses the attribute's string form as the whole field code.
        /// </summary>
        private ParseResult ParseSimpleFieldCode(IXmlNode node)
        {
            string txt = node.Attributes[options.FieldInstructionAttribute].ToString();
            FieldCodeParser parser = new FieldCodeParser(txt.ToString(), Result);
            ParseResult result = parser.ParseField();
            return result;
        }


        /// <summary>
        /// Accepts either the marker element or a node that contains it, and returns null unless
        /// the resolved node is a begin marker (type 1).
        /// </summary>
        protected IXmlNode FindFieldElement(IXmlNode node)
        {
            if (node == null)
                return null;

            // When node is not itself the FieldCharName element, its first child with that name is used
            // instead.
            if (node.Name.LocalName != options.FieldCharName.LocalName)
            {
                for (int i1 = 0; i1 < node.Children.Count; i1++)
                {
                    if (node.Children[i1].Name.LocalName == options.FieldCharName.LocalName)
                    {
                        node = node.Children[i1];
                        break;
                    }
                }
            }

            if (node.Attributes[options.FieldCharTypeAttribute] == null)
                return null;
            if (node.Attributes[options.FieldCharTypeAttribute].Type != 1)
                return null;
            return node;
        }

        /// <summary>
        /// Returns an empty ParseResult, and pushes nothing, when no begin marker is found.
        /// Otherwise the begin marker's parent is taken as its run and that run's parent as the row
        /// whose later children are scanned.
        /// </summary>
        protected ParseResult ParseFieldCode(IXmlNode node)
        {
            node = FindFieldElement(node);
            if (node == null)
                return new ParseResult();
            IXmlNode container = node.Parent;
            IXmlNode row = container.Parent;

            StringBuilder builder = new StringBuilder();

            int start = row.Children.IndexOf(container);
            bool scanning = true;
            for (int i1 = start + 1; (i1 < row.Children.Count) && scanning; i1++)
            {
                IXmlNode sibling = row.Children[i1];
                string value = null;
                switch (ClassifyFieldNode(sibling, ref value))
                {
                    case State.None: continue;
                    // A nested field is parsed recursively, which also pushes its own code, and
                    // its type text stands in for it. The scan then skips to the nested End, and
                    // the loop increment steps past it.
                    case State.Begin:
                        ParseResult nested = ParseFieldCode(sibling);
                        builder.Append(nested.type + " ");
                        i1++;
                        for (; (i1 < row.Children.Count) && (ClassifyFieldNode(row.Children[i1], ref value) != State.End); i1++)
                        {
                            continue;
                        }
                        break;
                    // The instruction part ends at the first separator or end marker on this
                    // level.
                    case State.Separator:
                        scanning = false;
                        break;
                    case State.Content:
                        builder.Append(value + " ");
                        break;
                    case State.End:
                        scanning = false;
                        break;
                }
            }
            // Example: runs holding "TOC", "\o" and then a separator build "TOC \o ", which trims
            // to "TOC \o" and pushes "TOC".
            string code = builder.ToString().Trim();
            if (code.IndexOf("TOC") != -1)
            {
                headings.Add("TOC");
            }
            else
            {
                headings.Add(code);
            }
            // The parser receives the untrimmed text, with its trailing space.
            FieldCodeParser parser = new FieldCodeParser(builder.ToString(), Result);
            return parser.ParseField();
        }


        /// <summary>
        /// Scans the row after the begin marker's run, skipping nested fields. The loop does not
        /// stop at an End, so separator and end hold the last ones seen in the row. With a
        /// separator, the runs between it and end are rewritten as in ApplyToSimpleField. With only
        /// an end, the text goes into the end run itself. With neither, nothing changes and false
        /// is returned.
        /// </summary>
        protected bool ApplyResultAfterBegin(IXmlNode node, string text, TextNode.TextFlags flags)
        {
            IXmlNode container = node.Parent;
            IXmlNode row = container.Parent;

            IXmlNode separator = null;
            IXmlNode end = null;
            int start = row.Children.IndexOf(container);
            for (int i1 = start + 1; i1 < row.Children.Count; i1++)
            {
                IXmlNode sibling = row.Children[i1];
                string value = string.Empty;
                switch (ClassifyFieldNode(sibling, ref value))
                {
                    case State.None: continue;
                    // Skips from a nested begin to its End, so the nested field's separator and
                    // end are never recorded.
                    case State.Begin:
                        i1++;
                        while ((i1 < row.Children.Count) && (ClassifyFieldNode(row.Children[i1], ref value) != State.End))
                        {
                            i1++;
                        }
                        continue;
                    case State.Separator:
                        separator = sibling;
                        continue;
                    // Only the End case leaves the switch and reaches the assignment below; every
                    // other case continues the loop.
                    case State.End:
                        break;
                    default:
                        continue;
                }
                end = sibling;
            }
            if (separator != null)
            {
                IXmlNode parent = separator.Parent;
                bool applied = false;
                List<IXmlNode> pageNodes = new List<IXmlNode>();
                // The bound is recomputed on each pass from end's position in the separator's
                // parent.
                for (int index = parent.Children.IndexOf(separator) + 1; index < parent.Children.IndexOf(end); index++)
                {
                    if (parent.Children[index].Name.LocalName.Id == 628)
                    {
                        if (applied)
                        {
                            pageNodes.Add(parent.Children[index]);
                            continue;
                        }

                        if (AddLink(parent.Children[index], text, flags))
                        {
                            applied = true;
                            continue;
                        }
                    }
                }
                foreach (IXmlNode pageNode in pageNodes)
                {
                    pageNode.Children.Clear();
                }
                return applied;
            }
            else if (end != null)
            {
                AddLink(end, text, flags);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Add attributes for this node.
        /// </summary>
        /// <param name="target">
        /// link position
        /// </param>
        /// <param name="text">
        /// link text content
        /// </param>
        /// <param name="flags">
        /// link attributes flag
        /// </param>
        private bool AddLink(IXmlNode target, string text, TextNode.TextFlags flags)
        {
            // Only the first child with name id 1378 is used. If there is none, a new
            // FieldTextName element holding the text is appended to target.
            foreach (IXmlNode child in target.Children)
            {
                if (child.Name.LocalName.Id == 1378)
                {
                    // The flags are merged into an existing text node even when no text is given,
                    // in which case false is returned and nothing else changes.
                    TextNode textNode = child.Children.Count > 0 ? child.Children[0] as TextNode : null;
                    if (textNode != null)
                    {
                        textNode.Flags |= flags;
                        if (text != null)
                        {
                            textNode.Text = text;
                            // Removes from the back so the remaining indices stay valid, leaving
                            // only the first child, which now holds the new text.
                            for (int i = child.Children.Count - 1; i > 0; i--)
                            {
                                child.Children.Remove(child.Children[i]);
                            }
                            return true;
                        }
                        return false;
                    }
                    // The 1378 child exists but does not start with a text node, so a new text
                    // node is appended after its current children.
                    textNode = new TextNode(options.FieldTextName,
                                                   child,
                                                   child.Content,
                                                   text,
                                                   TextRunContainer.CharClass.Ascii);
                    textNode.Flags |= flags;
                    child.Children.Add(textNode);
                    return true;

                }
            }
            ElementNode anchor = new ElementNode(options.FieldTextName, target, target.Content);
            TextNode anchorText = new TextNode(options.FieldTextName,
                                                  anchor,
                                                  anchor.Content,
                                                  text,
                                                  TextRunContainer.CharClass.Ascii);
            anchorText.Flags |= flags;

            anchor.Children.Add(anchorText);
            target.Children.Add(anchor);
            return true;
        }

        /// <summary>
        /// The first child that matches decides. Name id 3642 maps field-char types 1, 3 and 2 to
        /// Begin, Separator and End, and other types fall through to the next child. Name id 3710
        /// returns Content, and text receives each child's Text followed by a space. With no match,
        /// the result is None.
        /// </summary>
        protected int ClassifyFieldNode(IXmlNode node, ref string text)
        {
            foreach (IXmlNode child in node.Children)
            {
                switch (child.Name.LocalName.Id)
                {
                    case 3642:
                        IAttribute atr = child.Attributes[options.FieldCharTypeAttribute];
                        if (atr != null)
                        {
                            switch (atr.Type)
                            {
                                case 1:
                                    return State.Begin;
                                case 3:
                                    return State.Separator;
                                case 2:
                                    return State.End;
                            }
                        }
                        break;
                    case 3710:

                        System.Text.StringBuilder builder = new System.Text.StringBuilder();
                        foreach (TextNode run in child.Children)
                        {
                            builder.Append(run.Text + " ");
                        }
                        text = builder.ToString();
                        return State.Content;
                }
            }
            return State.None;
        }

        /// <summary>
        /// Codes returned by ClassifyFieldNode. Their numbers differ from the raw marker types; for
        /// example, raw type 2 maps to End, which is 4.
        /// </summary>
        public static class State
        {
            public const int None = 0x00;
            public const int Begin = 0x01;
            public const int Content = 0x02;
            public const int Separator = 0x03;
            public const int End = 0x04;
        }




    }
}
