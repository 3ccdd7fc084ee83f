/*
 * Models one node of a content tree built from parsed XML, and lets it act as an IXmlNode by
 * forwarding name, attributes, depth, flags and line info to its source node or, where needed, to
 * the nearest ancestor that has one. Each element takes a sequential ElementId from its
 * ContentFormatter. It keeps extra state (custom data, flags, text ranges, bidi direction) in
 * tables on that formatter keyed by that id, while its start and end cursors live in each
 * TextBuffer. A Field element writes its subtree as text, lays it out, then resolves bidi
 * embedding levels and splits descendants at run boundaries whose direction differs from the one
 * already recorded. CreatePosition turns elements into layout positions; a Field stores its buffer
 * in the LayoutState, and later Text elements read that buffer to find their cursors.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using Dalronia.Formatting.Layout;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Collections;

#endregion

namespace Dalronia.Formatting.Contents
{
    using NodeFlags = Dalronia.Formatting.Contents.ContentKind;
    /// <summary>Represents element of content tree.</summary>
    /// <preliminary/>
    public sealed class ContentElement : Dalronia.Xml.IXmlNode
    {
        /// <summary>
        /// Lazily built by Run and then kept; it is never reset, so later changes to ParentElement
        /// do not change an already computed Run.
        /// </summary>
        private TextFormat cachedRun;
        /// <summary>
        /// Set by the first ResolveBidi call that gets a non-null buffer; later calls lay the text
        /// out again but do not repeat the level walk or the element splitting.
        /// </summary>
        private bool bidiResolved;
        /// <summary>Unique element identifier.</summary>
        public readonly int ElementId;

        /// <summary>Parsed xml element which is the source for element creation.</summary>
        [Dalronia.CodeMarkers.Untracked]
        public Dalronia.Xml.IXmlNode SourceNode;

        /// <summary>Resources which is used to interpret the content markup.</summary>
        [Dalronia.CodeMarkers.Tracked]
        public readonly ContentFormatter Tree;

        #region Basic properties

        /// <summary>Parent element.</summary>
        [Dalronia.CodeMarkers.Untracked]
        public ContentElement ParentElement;

        /// <summary>Scopes child elements of this element.</summary>
        public System.Collections.Generic.ICollection<ContentElement> Children2;

        /// <summary>Element type id.</summary>
        public readonly Dalronia.Formatting.Layout.ElementKind Kind;

        public NodeFlags Options;

        /// <summary>
        /// Chooses the base embedding level in ResolveBidi: true gives level 1, false level 0. The
        /// copy constructor does not copy it, so clones start with false.
        /// </summary>
        public bool IsRtl;

        #endregion

        /// <summary>
        /// Backs Clone; copies the source node, formatter, parent, kind and options, but not
        /// Children2, IsRtl, the cached Run or the bidi flag, so Children2 stays null until the
        /// caller sets it.
        /// </summary>
        internal ContentElement(ContentElement original)
        {
            SourceNode = original.SourceNode;
            Tree = original.Tree;
            ParentElement = original.ParentElement;
            Kind = original.Kind;
            Options = original.Options;

            // Takes a fresh id from the formatter's running counter, then copies any custom data
            // stored under the original id, so the clone starts with the same CustomData while its
            // cursors, ranges, flags and direction, all keyed by id, start empty.
            this.ElementId = Tree.columnIndex++;
            object value;
            if (Tree.Objects.TryGetValue(original.ElementId, out value))
                Tree.Objects[ElementId] = value;

            // Same rule as in the public constructor: only Text elements that the formatter does
            // not treat as white space advance this counter.
            if (Kind == ElementKind.Text && !Tree.IsWhiteSpace(this))
                Tree.pageNumber++;
        }

        /// <summary>Creates new content element.</summary>
        /// <param name="sourceNode">Parsed xml element which is the source for element creation (optional).</param>
        /// <param name="tree">Content resources (not optional).</param>
        /// <param name="parentElement">Parent element in content tree.</param>
        /// <param name="children">Children in content tree.</param>
        /// <param name="kind">The type of a new content element.</param>
        public ContentElement(Dalronia.Xml.IXmlNode sourceNode, [Dalronia.CodeMarkers.Tracked] ContentFormatter tree, ContentElement parentElement, ICollection<ContentElement> children, Dalronia.Formatting.Layout.ElementKind kind, NodeFlags options)
        {
            this.SourceNode = sourceNode;
            this.Tree = tree;
            this.ParentElement = parentElement;
            this.Children2 = children;
            this.Kind = kind;
            this.Options = options;

            // Ids are handed out in creation order; every side table and cursor map keys on this
            // value, so it must stay unique per formatter.
            this.ElementId = tree.columnIndex++;
            if (kind == ElementKind.Text && !tree.IsWhiteSpace(this))
                tree.pageNumber++;
        }

        /// <summary>Positions content element.</summary>
        [Dalronia.CodeMarkers.Tracked]
        public Dalronia.Formatting.Contents.Positions.Position CreatePosition(Dalronia.Formatting.Contents.Positions.Position parent, LayoutState state)
        {
            // Containers, rows and cells become positions over their child list, which must be a
            // List<ContentElement> for the cast to succeed.
            switch (Kind)
            {
                case ElementKind.Container:
                case ElementKind.Row:
                case ElementKind.Cell:
                    return new Dalronia.Formatting.Contents.Positions.ContentPosition(this, (List<ContentElement>)Children2);

                case ElementKind.Field:
                    // A Field lays out its whole subtree and publishes the buffer through
                    // state.textStyle; the Text case below reads that value, so a Field must be
                    // positioned before the Text elements inside it. A null buffer is still
                    // stored.
                    Dalronia.Text.TextBuffer buffer = ResolveBidi();
                    state.textStyle = buffer;
                    if (buffer != null)
                        buffer.UserData = Tree.CurrentPage;
                    return new Dalronia.Formatting.Contents.Positions.IndexedContentPosition(this, (List<ContentElement>)Children2, 0, buffer);

                case ElementKind.Image:
                case ElementKind.Inline:
                case ElementKind.Tab:
                    return new Dalronia.Formatting.Contents.Positions.LeafPosition(this);

                case ElementKind.Text:
                    // Start and end are the cursors WriteText recorded for this id in the Field's
                    // buffer; both are null if the element was not written into it.
                    var startPosition = GetStartPosition(state.textStyle);
                    var endPosition = GetEndPosition(state.textStyle);
                    return new Dalronia.Formatting.Contents.Positions.BoundedPosition(this, startPosition, endPosition, new FilteredCursor(startPosition));

                case ElementKind.Fixed:
                    return new Dalronia.Formatting.Contents.Positions.TableContentPosition(this);

                default:
                    throw new NotSupportedException();
            }
        }

        #region Rhyme methods

        public Dalronia.Xml.IAttribute this[
            Dalronia.Xml.AttributeFactory factory]
        {
            get
            {
                // Looks up the attribute through the factory, which receives this element rather
                // than its source node.
                return factory.GetEffectiveValue(this);
            }
        }

        #endregion

        /// <summary>Gets width of element.</summary>
        public double Width
        {
            get
            {
                return Run.Size;
            }
        }

        public string InnerText
        {
            get
            {
                // Joins into one string the values returned by the attribute collection's Get for
                // the given key.
                return string.Concat(Attributes.Get(357));
            }
        }

        public CharacterGroup Style
        {
            get
            {
                return Run.Paint;
            }
        }

        /// <summary>Gets font of visible element.</summary>
        public Dalronia.Fonts.Font FindFont(
            TextBuffer buffer)
        {
            // With a buffer, the font comes first from the laid-out text between this element's
            // own cursors, then from the children in order; without a buffer, or if neither yields
            // a font, the fallback below is used.
            if (buffer != null)
            {
                var startPosition = GetStartPosition(buffer);
                var endPosition = GetEndPosition(buffer);
                if (startPosition != null && endPosition != null && startPosition.Status != endPosition.Status)
                {
                    // The index is advanced before each check, so the elements examined are those
                    // after the start index up to and including the end index; the first with a
                    // non-null Style wins.
                    for (int elementIndex = startPosition.Status; elementIndex != endPosition.Status; )
                    {
                        elementIndex = startPosition.Buffer.Elements.NextIndex(elementIndex);
                        if (startPosition.Buffer.Elements[elementIndex].Style != null)
                            return startPosition.Buffer.Elements[elementIndex].Style.Font;
                    }
                }

                if (Children2 != null)
                    foreach (var content in Children2)
                    {
                        // Depth first: the first child or descendant that finds a font ends the
                        // search.
                        var font = content.FindFont(buffer);
                        if (font != null)
                            return font;
                    }
            }
            {
                double size;
                // Fallback: asks the font resolver to choose from this element's Run.Font; the
                // chosen size is discarded.
                return Tree.Host.Factory.Resources.Resolver.ChooseFont(Run.Font, 97, out size);
            }
        }

        #region IContentElement methods

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        QualifiedName IXmlNode.Name
        {
            get
            {
                return SourceNode == null ? null : SourceNode.Name;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Depth
        {
            get
            {
                // Elements without a source node report depth 0; the depth cannot be set here.
                return SourceNode == null ? 0 : SourceNode.Depth;
            }

            set
            {
                throw new InvalidOperationException("Can not set AttributesMask in ContentElement.");
            }
        }

        /// <summary>
        /// The flags of the source node the element was made from.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Flags
        {
            get
            {
                // Reads and writes go straight to the source node; on an element without one,
                // reads give 0 and writes are dropped.
                return SourceNode == null ? 0 : SourceNode.Flags;
            }

            set
            {
                if (SourceNode != null)
                    SourceNode.Flags = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public AttributeCollection2 Attributes
        {
            get
            {
                return SourceNode == null ? null : SourceNode.Attributes;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IList<Dalronia.Xml.IXmlNode> IXmlNode.Children
        {
            get
            {
                // Content elements cannot be browsed as XML children; their children are reachable
                // only through Children2.
                throw new InvalidOperationException("Can not browse xml children in ContentElement.");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IXmlNode IXmlNode.Parent
        {
            get
            {
                // The content parent wins over the XML parent, so generated wrappers appear as
                // parents of the elements they hold.
                return ParentElement ?? (SourceNode == null ? null : SourceNode.Parent);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IXmlNode IXmlNode.NextSibling
        {
            get
            {
                return ParentElement ?? (SourceNode == null ? null : SourceNode.Parent);
            }
        }

        /// <summary>Gets original container of this element.</summary>
        /// <remarks>So it skips all automatically generated parents of this object.</remarks>
        public IXmlNode NearestSourceNode
        {
            get
            {
                // Walks up ParentElement until an element with a SourceNode is found; elements
                // without one borrow the nearest ancestor's node.
                for (ContentElement result = this; result != null; result = result.ParentElement)
                    if (result.SourceNode != null)
                        return result.SourceNode;
                throw new InvalidOperationException("Invalid content tree - root element without source xml element.");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        XmlTree IXmlNode.Content
        {
            get
            {
                // Like EventKind below, this throws if no element up the chain has a source node.
                return NearestSourceNode.Content;
            }
        }

        void IXmlNode.WriteTo(
            XmlWriter writer,
            System.Collections.Generic.IDictionary<string, string> namespaces)
        {
            throw new InvalidOperationException("Can not save content tree.");
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Dalronia.Publisher.Events.LogLevel IXmlNode.EventKind
        {
            get
            {
                return NearestSourceNode.EventKind;
            }
        }

        #endregion

        #region IXmlLineInfo methods

        /// <summary>Gets the line number indicating where the parser is currently placed in the xml form.</summary>
        public Int32 LineNumber
        {
            get
            {
                // -1 marks an element with no source position.
                return SourceNode == null ? -1 : SourceNode.LineNumber;
            }
        }

        /// <summary>Gets the line position indicating where the parser is currently placed in the xml form.</summary>
        public Int32 LinePosition
        {
            get
            {
                return SourceNode == null ? -1 : SourceNode.LinePosition;
            }
        }

        #endregion

        #region Internal members

        [Dalronia.CodeMarkers.Tracked]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dalronia.Text.TextFormat Run
        {
            get
            {
                // Computed once on first use by the formatter, passing the parent's Run (itself
                // built recursively up the chain; the root passes the default) so formatting
                // inherits down the tree.
                return cachedRun != null ? cachedRun : (cachedRun = Tree.CreateOutput(this, ParentElement == null ? default(TextFormat) : ParentElement.Run));
            }
        }

        /// <summary>Constructs unstyled text.</summary>
        /// <Preliminary/>
        public TextBuffer ResolveBidi()
        {
            // Only Field elements own a text buffer; any other kind throws.
            if (Kind != ElementKind.Field)
                throw new InvalidOperationException();
            var writer = Tree.CreateTextBuffer();
            // Writes the whole subtree, recording start and end cursors for every element into the
            // new buffer.
            WriteText(writer);

            // The base direction comes from IsRtl (1 or 0). A null layout result is returned as
            // is, without touching bidiResolved.
            var buffer = writer.Layout(IsRtl ? 1 : 0, true, Tree.Host.Factory.Resources.Resolver);
            if (buffer == null)
                return buffer;
            if (!bidiResolved)
            {
                bidiResolved = true;
                // The walk runs over the Field's own range; a level above the base opens an
                // embedded run, and a level below the base throws because the base is the lowest
                // level allowed.
                var first = GetStartPosition(buffer);
                var last = GetEndPosition(buffer);

                var analyzer = new FilteredCursor(first);

                var level = IsRtl ? 1 : 0;
                // Example: for levels 0 0 1 2 1 0 with base 0, the first 1 opens
                // ResolveEmbeddedLevel(1), which on the 2 opens ResolveEmbeddedLevel(2); each
                // applies its direction to its run when it sees a lower level or reaches the end.
                while (analyzer.MoveNext(last, 65535))
                {
                    var current = analyzer.Level;
                    if (current > level)
                        ResolveEmbeddedLevel(level + 1, writer, analyzer, last, buffer);
                    else if (current < level)
                        throw new Exception("Incorrect bidi levels");
                }

                // The base level is applied last, to the whole range, after inner runs have
                // already been split off and recorded.
                ApplyLevel(first, last, level, buffer);
            }
            return buffer;
        }

        private void ResolveEmbeddedLevel(int level, TextLayout writer, FilteredCursor analyzer, TextCursor current, TextBuffer buffer)
        {
            // Steps back one to take a cursor at the first character of the raised run, then
            // forward again to resume where the caller stood.
            analyzer.MovePrevious(null, 65535);
            var first = writer.GetCursor(analyzer);
            analyzer.MoveNext(current, 65535);
            var _lvl = level;
            do
            {
                // Deeper levels recurse and a lower level ends this run; otherwise the loop stops
                // when the analyzer reaches the end cursor.
                _lvl = analyzer.Level;
                if (_lvl > level)
                    ResolveEmbeddedLevel(level + 1, writer, analyzer, current, buffer);
                else if (_lvl < level)
                    break;
            }
            while (analyzer.MoveNext(current, 65535));
            // When the run ended on a lower level, the analyzer already sits past the run, so it
            // steps back to take the end cursor and then forward again to restore its position for
            // the caller. At the end of the text the current position is the end.
            if (_lvl < level)
            {
                analyzer.MovePrevious(null, 65535);
                ApplyLevel(first, writer.GetCursor(analyzer), level, buffer);
                analyzer.MoveNext(current, 65535);
            }
            else
                ApplyLevel(first, writer.GetCursor(analyzer), level, buffer);
        }

        private void ApplyLevel(
            [Dalronia.CodeMarkers.Tracked]
            Dalronia.Text.TextCursor first,
            [Dalronia.CodeMarkers.Tracked]
            Dalronia.Text.TextCursor last,
            int bidiLevel, TextBuffer buffer)
        {
            // Descends from this element to the deepest child whose cursors enclose [first, last];
            // Text, Image, Container, Inline and Tab count as leaves here.
            var current = this;
            for (bool cycle = true; cycle;)
            {
                cycle = false;

                // try to find smallest element holding [first, last) interval
                var children = current.Kind == ElementKind.Text ||
                    current.Kind == ElementKind.Image ||
                    current.Kind == ElementKind.Container ||
                    current.Kind == ElementKind.Inline ||
                    current.Kind == ElementKind.Tab
                    ? null : current.Children2 as List<ContentElement>;

                if (children != null)
                {
                    // find
                    for (var childIndex = 0; childIndex < children.Count; ++childIndex)
                        if (children[childIndex].GetStartPosition(buffer).Status <= first.Status && children[childIndex].GetEndPosition(buffer).Status >= last.Status)
                        {
                            current = children[childIndex];
                            cycle = true;
                            break;
                        }
                }
            }

            // Odd levels are right-to-left and even ones left-to-right: level 1 gives RightToLeft,
            // levels 0 and 2 give LeftToRight.
            var level = bidiLevel % 2 == 1 ? PathCommandKind.RightToLeft : PathCommandKind.LeftToRight;
            // A split happens only when the found element reaches past the interval on either side
            // and its recorded direction (None if unset) differs; an exact fit just gets the
            // direction recorded.
            if (current.GetStartPosition(buffer).Status < first.Status || current.GetEndPosition(buffer).Status > last.Status)
            {
                PathCommandKind oldLevel;
                if (!Tree.Items.TryGetValue(current.ElementId, out oldLevel))
                    oldLevel = PathCommandKind.None;
                if (level != oldLevel)
                {
                    // split
                    if (current.Children2 != null && current.Kind != ElementKind.Text)
                    {
                        // Wraps the interval in a new child. Children after first move into it and
                        // it is appended to current, then its children after last move back to
                        // current, leaving current with before, new and after in that order.
                        var newElement = Tree.CreateNode(current);

                        // The new element's cursors are set to the interval itself, so later
                        // containment checks find it.
                        buffer.ResolvedCursors.Set(newElement.ElementId, first);
                        buffer.PendingCursors.Set(newElement.ElementId, last);

                        current.MoveChildrenAfter(first, newElement);
                        var parent = (current.Children2 as List<ContentElement>);
                        parent.Add(newElement);

                        newElement.MoveChildrenAfter(last, current);
                        current = newElement;
                    }
                    else
                    {
                        // Leaf-like elements are cut in place within the parent's child list,
                        // which must be a List<ContentElement>.
                        var coll = current.ParentElement.Children2 as List<ContentElement>;
                        if (coll != null)
                        {
                            // parent's children are sequential
                            var currentIndex = coll.IndexOf(current);
                            // Split keeps the part before first in current and inserts the part
                            // from first on right after it, which becomes current; a second split
                            // then cuts off the part after last. Example: an element spanning 2..9
                            // with interval 4..7 ends as siblings 2..4, 4..7 and 7..9, the middle
                            // one getting the direction.
                            if (current.GetStartPosition(buffer).Status < first.Status)
                            {
                                // cut-out first element
                                coll.Insert(++currentIndex, current = current.Split(first));
                            }

                            if (current.GetEndPosition(buffer).Status > last.Status)
                            {
                                // cut-out last element
                                coll.Insert(++currentIndex, current.Split(last));
                            }
                        }
                        else
                            throw new InvalidOperationException("Parent content element must be sequential.");
                    }
                }
            }
            // Records the direction for the element that now covers the interval.
            Tree.Items.Set(current.ElementId, level);
        }

        /// <summary>Splits (clones) this element into two.</summary>
        /// <remarks>New (clone) element contains everything after cursor, and this element after truncation contains everything before cursor.</remarks>
        [Dalronia.CodeMarkers.Tracked]
        private ContentElement Split(
            [Dalronia.CodeMarkers.Tracked]
            Dalronia.Text.TextCursor cursor)
        {
            // The clone takes everything after the cursor; this element keeps the part before it.
            var result = Tree.CopyNode(this);
            if (Kind == ElementKind.Text)
            {
                // Ranges hold substring bounds into the node's text. Example: no earlier range
                // (offset 0), start Status 4, cursor 7 and end 10 give the clone 3..6 and this
                // element 0..3. A start Status of -2 is treated as -1.
                int offset = 0;
                if (Tree.Ranges.ContainsKey(ElementId))
                    offset = Tree.Ranges[ElementId].Key;
                int from = GetStartPosition(cursor.Buffer).Status;
                if (from == -2)
                    from = -1;
                Tree.Ranges[result.ElementId] = new KeyValuePair<int, int>(cursor.Status - from + offset, GetEndPosition(cursor.Buffer).Status - from + offset);
                Tree.Ranges[ElementId] = new KeyValuePair<int, int>(offset, cursor.Status - from + offset);
            }

            // The clone's end is copied from this element's end before that end is moved to the
            // cursor, so these two calls must stay in this order.
            cursor.Buffer.ResolvedCursors.Set(result.ElementId, cursor);
            cursor.Buffer.PendingCursors.Set(result.ElementId, GetEndPosition(cursor.Buffer));
            cursor.Buffer.PendingCursors.Set(ElementId, cursor);

            if (Children2 != null)
            { //contents must be splitted & transferred to new (clone) element
                // Children after the cursor move to the clone, splitting any child that straddles
                // it.
                result.Children2 = new List<ContentElement>();
                MoveChildrenAfter(cursor, result);
            }

            return result;
        }

        private void MoveChildrenAfter(
            [Dalronia.CodeMarkers.Tracked]
            Dalronia.Text.TextCursor cursor,
            [Dalronia.CodeMarkers.Tracked]
            ContentElement destination)
        {
            // Both child collections must be List<ContentElement>; otherwise this throws.
            if (Children2 is List<ContentElement> sourceList && destination.Children2 is List<ContentElement> targetList)
            {
                // remove from sourceList elements staying after cursor
                for (int index = 0; index < sourceList.Count; ++index)
                    if (sourceList[index].GetEndPosition(cursor.Buffer).Status > cursor.Status)
                    {
                        // cut-in first element
                        if (sourceList[index].GetStartPosition(cursor.Buffer).Status < cursor.Status)
                        {
                            // A straddling child is split; its tail goes to the destination and
                            // the index steps past the head, which stays in the source list.
                            var tail = sourceList[index].Split(cursor);
                            tail.ParentElement = destination;
                            targetList.Add(tail);
                            ++index;
                        }

                        // move: only end part from move to
                        for (int i = index; i < sourceList.Count; ++i)
                        {
                            sourceList[i].ParentElement = destination;
                            targetList.Add(sourceList[i]);
                        }

                        // The moved children are removed in one step; only the first child ending
                        // after the cursor starts the move, hence the break.
                        sourceList.RemoveRange(index, sourceList.Count - index);
                        break;
                    }
            }
            else
                throw new InvalidOperationException("Trying to split non-sequential content element.");
        }


        #endregion

        /// <summary>Constructs unformatted text.</summary>
        private void WriteText(
            TextLayout layout)
        {
            // Every kind records its start and end cursors at the end, so each element written
            // gets entries even when it emits nothing, as Cell and Fixed do.
            var first = layout.Cursor;
            switch (Kind)
            {
                case ElementKind.Image:
                case ElementKind.Container:
                    // Images and containers occupy one placeholder character, matching their leaf
                    // treatment in ApplyLevel.
                    layout.AppendText("A", Run);
                    break;
                case ElementKind.Inline:
                case ElementKind.Tab:
                    {
                        var parent = Children2 as List<ContentElement>;
                        if (parent != null)
                            foreach (var content in parent)
                                content.WriteText(layout);
                        else
                            layout.AppendText(" ", Run);
                        break;
                    }
                case ElementKind.Text:
                    {
                        string text;
                        // Collapsible text comes from the formatter's node text, and when the out
                        // flag is set the element is added to the buffer's Extras list, created on
                        // first use; other text is the raw source text.
                        if (Tree.IsCollapsible(this, out bool addToPostSplitCharactersGuessBuffer))
                        {
                            text = Tree.GetNodeText(this);
                            if (addToPostSplitCharactersGuessBuffer)
                            {
                                if (layout.Buffer.Extras == null)
                                    layout.Buffer.Extras = new List<object>();

                                layout.Buffer.Extras.Add(this);
                            }
                        }
                        else
                            text = Tree.GetSourceText(this);

                        if (string.IsNullOrEmpty(text))
                        {
                            // Empty text still gets one character, marked Hidden, so the element
                            // has a non-empty cursor range.
                            layout.AppendText(".", Run);
                            ref var v = ref layout.Buffer.Elements.Items[layout.Buffer.Elements.LastIndex()];
                            v.Flags |= TextFlags.Hidden;
                        }
                        else if (Tree.Ranges.TryGetValue(ElementId, out var offsets))
                        {
                            // Elements produced by Split write only their stored slice of the
                            // text.
                            layout.AppendText(text.Substring(offsets.Key, offsets.Value - offsets.Key), Run);
                        }
                        else
                        {
                            layout.AppendText(text, Run);
                        }
                        break;
                    }
                case ElementKind.Field:
                case ElementKind.Row:
                    {
                        var list = Children2 as List<ContentElement>;
                        if (list == null)
                            break;
                        foreach (var content in list)
                            content.WriteText(layout);
                        break;
                    }
            }
            var last = layout.Cursor;
            layout.Buffer.ResolvedCursors.Set(ElementId, first);
            layout.Buffer.PendingCursors.Set(ElementId, last);
        }

        /// <summary>Creates a clone of this element.</summary>
        /// <param name="children">Child elements of new element.</param>
        /// <returns>A new element with same parameters except ElementId and those defined in parameters.</returns>
        public ContentElement Clone(ICollection<ContentElement> children)
        {
            // Gets a fresh ElementId and copied custom data via the copy constructor; the given
            // collection becomes its children as is.
            var result = new ContentElement(this) { Children2 = children };
            return result;
        }

        public Dalronia.Text.TextCursor GetStartPosition(Dalronia.Text.TextBuffer buffer)
        {
            // Returns null when no cursor was recorded for this element in the buffer, which
            // callers such as FindFont check for.
            buffer.ResolvedCursors.TryGetValue(ElementId, out var start);
            return start;
        }

        public TextCursor GetEndPosition(TextBuffer buffer)
        {
            buffer.PendingCursors.TryGetValue(ElementId, out var end);
            return end;
        }

        /// <summary>Gets other internal data related to this element.</summary>
        public object CustomData
        {
            get
            {
                // Stored on the formatter by ElementId rather than in the element; null when
                // unset.
                Tree.Objects.TryGetValue(ElementId, out var data);
                return data;
            }

            set
            {
                Tree.Objects.Set(ElementId, value);
            }
        }

        public bool Flag
        {
            get
            {
                // Also kept on the formatter by id; false when never set.
                Tree.FlagStack.TryGetValue(ElementId, out var flag);
                return flag;
            }
            set
            {
                Tree.FlagStack.Set(ElementId, value);
            }
        }

        public void AttachTo(ContentElement parent)
        {
            // The child is added only when the parent has a collection, and the parent link is set
            // either way. It is not removed from any earlier parent's collection.
            if (parent.Children2 != null)
                parent.Children2.Add(this);
            ParentElement = parent;
        }

        /// <summary>Returns a readable string that represents the content element.</summary>
        public override string ToString()
        {
            if (Kind == ElementKind.Text)
            {
                var found = Tree.Ranges.TryGetValue(ElementId, out var offsets);
                // Unlike WriteText, always starts from the source text, then applies the stored
                // slice if Split created one.
                var all_text = Tree.GetSourceText(this);
                return found ? all_text.Substring(offsets.Key, offsets.Value - offsets.Key) : all_text;
            }
            else
            {
                // Non-text elements show their kind, together with the source node when one
                // exists.
                if (SourceNode != null)
                    return Kind != ElementKind.Unknown && Kind != ElementKind.Text
                    ? string.Format(
                        CultureInfo.CurrentCulture,
                        "#{0}: {1}",
                        Kind,
                        SourceNode.ToString())
                    : SourceNode.ToString();
                else
                    return Kind != ElementKind.Unknown ? string.Format(CultureInfo.CurrentCulture, "#{0}", Kind) : "#Unknown";
            }
        }

    }
}
