/*
 * Builds a tree of layout elements over XML source nodes, where each element takes an Id from a
 * counter on the shared ContentLayoutBase and keeps per-element data in that context's
 * dictionaries under that Id. The IXmlNode members pass through to the source node, or to the
 * nearest ancestor that has one. For a Block2 element, BuildLine appends the subtree's text to a
 * TextLayoutBuilder and records a start and end cursor per Id. On its first successful build it
 * also walks the bidi levels and reshapes the tree: it splits elements at cursors and inserts
 * wrappers so that each level run is covered by one element whose direction is stored in
 * Context.Items. GetPosition turns elements into position objects, and Text elements read the line
 * that an earlier Block2 call stored in the state.
 */
using Dalronia.Fonts;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Formatting.Layout;
using Dalronia.Publisher.Events;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
namespace Dalronia.Formatting.Contents.Fo
{
	using ContentKind = Dalronia.Formatting.Layout.ContentKind;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeCollection = Dalronia.Xml.Collections.AttributeCollection2;
    /// <summary>
    /// Ids are unique within one context because both constructors take the current pendingCount
    /// and then raise it by one.
    /// </summary>
    internal sealed class ContentElement : IXmlNode
    {
        /// <summary>
        /// Cache for the Layout property, created on first read and never refreshed afterwards.
        /// </summary>
        private TextStyle layout;
        /// <summary>
        /// Set the first time BuildLine gets a non-null line, so the bidi reshaping of children
        /// runs only once per element; later calls only rebuild the text.
        /// </summary>
        private bool linePrepared;
        /// <summary>
        /// Key into the context's pendingObjects, pendingFlags, spans and Items maps, and into
        /// every line's StartCursors and EndCursors.
        /// </summary>
        public readonly int Id;
        [Include]
        public IXmlNode SourceNode;
        [Buffer]
        public readonly ContentLayoutBase Context;
        [Include]
        public ContentElement Parent3;
        /// <summary>
        /// Null for leaves. Most tree operations cast this to List&lt;ContentElement&gt;, and some
        /// of them throw when it is another collection type.
        /// </summary>
        public ICollection<ContentElement> Children3;
        public readonly ContentKind Kind;
        public ContentState Style;
        /// <summary>
        /// Set only by GetPosition and never cleared there; it makes BuildLine prepend its marker
        /// run and use base level 1 instead of 0.
        /// </summary>
        public bool RightToLeft;
        public ContentMetrics Metrics;
        /// <summary>
        /// Copy constructor used by Clone. It copies the source link, context, parent, kind, style
        /// and Properties, but not Children3, RightToLeft or Metrics, and the copy gets a fresh Id.
        /// </summary>
        internal ContentElement(ContentElement source)
        {
            SourceNode = source.SourceNode;
            Context = source.Context;
            Parent3 = source.Parent3;
            Kind = source.Kind;
            Style = source.Style;
            var owner = Context;
            object data;
            // Post-increment hands out the current count and then raises it, the same scheme as
            // the public constructor.
            Id = owner.pendingCount++;
            // Pending data is keyed by Id, so it is copied over to the new Id to keep the Data
            // property of the copy equal to the original's.
            if (Context.pendingObjects.TryGetValue(source.Id, out data))
            {
                Context.pendingObjects[Id] = data;
            }
            // Each non-whitespace Text element adds one to resolveDepth when it is created, and
            // that includes copies.
            if (Kind == ContentKind.Text && !Context.IsWhiteSpace(this))
            {
                ++Context.resolveDepth;
            }
            // Entries are copied one by one into this instance's own map, so later changes to
            // either element's Properties do not affect the other.
            Properties.Clear();
            foreach (var entry in source.Properties)
            {
                Properties.Set(entry.Key, entry.Value);
            }
        }
        /// <summary>
        /// Children are stored as given, and this constructor does not set the children's Parent3
        /// back to this element.
        /// </summary>
        public ContentElement(IXmlNode sourceNode, [Buffer]ContentLayoutBase context, ContentElement parent, ICollection<ContentElement> children, ContentKind kind, ContentState style)
        {
            this.SourceNode = sourceNode;
            this.Context = context;
            this.Parent3 = parent;
            this.Children3 = children;
            this.Kind = kind;
            this.Style = style;
            context.pendingCount += 1;
            Id = context.pendingCount - 1;
            if (kind == ContentKind.Text && !context.IsWhiteSpace(this))
            {
                ++context.resolveDepth;
            }
        }
        [Buffer]
        public ContentPosition GetPosition(ContentPosition previous, ContextState state)
        {
            switch (Kind)
            {
                case ContentKind.Container:
                case ContentKind.Group:
                case ContentKind.Block:
                case ContentKind.Section:
                    return new ContainerPosition(this, (List<ContentElement>)Children3);
                case ContentKind.Block2:
                    // An odd level is stored as Justification.Centered in AssignDirection. This
                    // check makes the block right-to-left when the enclosing range's WritingMode
                    // holds that value.
                    if (state != null && state.range != null && state.range.WritingMode == Justification.Centered)
                    {
                        RightToLeft = true;
                    }
                    TextLine line = BuildLine();
                    if (state != null)
                    {
                        // Storing the line in the state is what lets the Text children reached
                        // afterwards look up their cursors through GetStart and GetEnd.
                        state.text = line;
                    }
                    if (line != null)
                    {
                        line.Page = Context.CurrentPage;
                    }
                    return new LineContentPosition(this, (List<ContentElement>)Children3, 0, line);
                case ContentKind.Image:
                case ContentKind.LineBreak:
                case ContentKind.Tab:
                    return new LeafContentPosition(this);
                case ContentKind.Text:
                    // Start and end are this element's recorded cursors on the block's line, and
                    // both are null if the element was never appended to that line.
                    TextCursor start = GetStart(state.text);
                    TextCursor end = GetEnd(state.text);
                    return new TextContentPosition(this, start, end, new TextEnumerator(start));
                case ContentKind.Placeholder:
                    return new TableContentPosition(this);
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Length is simply the font size from this element's resolved Layout.
        /// </summary>
        public double Length
        {
            get
            {
                return Layout.FontSize;
            }
        }
        public string AttributeText
        {
            get
            {
                // Concatenating with an empty string turns a missing attribute value into an empty
                // string instead of null.
                return Attributes.Get(2615) + "";
            }
        }
        public Dalronia.Text.CharacterGroup Extents
        {
            get
            {
                return Layout.Paint;
            }
        }
        /// <summary>
        /// Looks for a font in three steps: first in the glyph runs that lie between this element's
        /// cursors, then in each child in order, and finally through the resolver using the
        /// Layout's font descriptor. It skips the first two steps when line is null.
        /// </summary>
        public Font FindFont(TextLine line)
        {
            if (line != null)
            {
                var start = GetStart(line);
                var end = GetEnd(line);
                // An element whose start and end cursors share one index covers no runs, so the
                // run scan is skipped for it.
                if (start != null && end != null && start.Index != end.Index)
                {
                    var index = start.Index;
                    do
                    {
                        // The index moves forward before the check, so the run at start.Index
                        // itself is not examined. Example: with start 3 and end 7, the runs
                        // examined are the ones NextIndex yields after 3, up to and including 7.
                        index = start.Line.Runs.NextIndex(index);
                        if (start.Line.Runs[index].FontInfo != null)
                        {
                            return start.Line.Runs[index].FontInfo.Font;
                        }
                    } while (index != end.Index);
                }
                if (Children3 != null)
                {
                    foreach (var child in Children3)
                    {
                        var font = child.FindFont(line);
                        if (font != null)
                        {
                            return font;
                        }
                    }
                }
            }
            // The size chosen by the resolver is returned through this out variable and is not
            // used.
            double size;
            return Context.Renderer.Factory.Resources.Resolver.ChooseFont(new FontSpec(Layout.FontDescriptor.Families, Layout.FontDescriptor.Weight, Layout.FontDescriptor.Style, Layout.FontDescriptor.Size, FontWidth.Normal, FontQuality.Normal, false), 97, out size);
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string BaseURI
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.Content.Source.Location;
                }
                return null;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ElementDefinition IXmlNode.Name
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.Name;
                }
                return null;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Flags { get { return Depth; } set { Depth = value; } }

        /// <summary>
        /// Returns the source node's depth, or 0 for a wrapper; the setter always throws.
        /// </summary>
        public int Depth
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.Depth;
                }
                return 0;
            }
            set
            {
                throw new InvalidOperationException("Can not set AttributesMask in ContentElement.");
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AttributeCollection Attributes
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.Attributes;
                }
                return null;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Collections.Generic.IList<IXmlNode> IXmlNode.Children
        {
            get { throw new InvalidOperationException("Can not browse xml children in ContentElement."); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IXmlNode Parent
        {
            get
            {
                return Parent3 ?? ((SourceNode != null) ? SourceNode.Parent : null);
            }
            set
            {
                throw new InvalidOperationException("Can not set parent for ContentElement.");
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        IXmlNode IXmlNode.NextSibling
        {
            get
            {
                return Parent3 ?? ((SourceNode != null) ? SourceNode.Parent : null);
            }
        }
        /// <summary>
        /// Starts at this element and climbs Parent3 until it finds a node with a source. A wrapper
        /// therefore reports its nearest sourced ancestor's node for Content, EventKind and
        /// BuildLine's check of each child's name.
        /// </summary>
        public IXmlNode SourceRoot
        {
            get
            {
                var current = this;
                do
                {
                    if (current.SourceNode != null)
                    {
                        return current.SourceNode;
                    }
                    current = current.Parent3;
                } while (current != null);
                // Reached only when no element on the chain, this one included, has a SourceNode.
                throw new InvalidOperationException("Invalid content tree - root element without source xml element.");
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        XmlTree IXmlNode.Content
        {
            get
            {
                return SourceRoot.Content;
            }
        }
        void IXmlNode.WriteTo(System.Xml.XmlWriter writer, System.Collections.Generic.IDictionary<string, string> namespaces)
        {
            throw new InvalidOperationException("Can not save content tree.");
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        LogLevel IXmlNode.EventKind
        {
            get
            {
                return SourceRoot.EventKind;
            }
        }
        /// <summary>
        /// The AttributeName object does the lookup and resolves the value against this element.
        /// </summary>
        public AttributeValue this[AttributeName name]
        {
            get
            {
                return name.GetEffectiveValue(this);
            }
        }
        /// <summary>
        /// Wrappers without a source report -1, and LinePosition below does the same.
        /// </summary>
        public int LineNumber
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.LineNumber;
                }
                return -1;
            }
        }
        public int LinePosition
        {
            get
            {
                if (SourceNode != null)
                {
                    return SourceNode.LinePosition;
                }
                return -1;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Buffer]
        public TextStyle Layout
        {
            get
            {
                if (layout == null)
                {
                    layout = Context.CreateText(this, Parent3 == null ? null : Parent3.Layout);
                }
                return layout;
            }
        }
        public TextLine BuildLine()
        {
            // Only Block2 elements own a line; the other kinds reach BuildLine only through a
            // parent.
            if (Kind != ContentKind.Block2)
            {
                throw new InvalidOperationException();
            }
            // A new builder is used on every call, so the line is always rebuilt from the current
            // tree, including any splits and wrappers made earlier.
            var builder = Context.CreateMetrics();
            if (RightToLeft)
            {
                var cursor = builder.Cursor;
                // When right-to-left is set, this fixed marker text is appended before any child
                // text, so the children's cursors start after it.
                builder.AppendText("\u202EA\u202C", Layout);
            }
            AppendTo(builder);
            // A null result is returned right away and linePrepared stays false, so the reshaping
            // is tried again on the next call.
            var line = builder.Build(RightToLeft ? 1 : 0, true, Context.Renderer.Factory.Resources.Resolver);
            if (line == null)
            {
                return line;
            }
            if (!linePrepared)
            {
                linePrepared = true;
                var lineStart = GetStart(line);
                var lineEnd = GetEnd(line);
                var enumerator = new TextEnumerator(lineStart);
                var baseLevel = RightToLeft ? 1 : 0;
                var levelFixed = false;
                // A child that matches the coded name and attribute checks fixes the base level to
                // 0 or 1, depending on the Type of attribute 1535. If several children match, the
                // last one wins.
                foreach (var child in Children3)
                {
                    if (child.SourceRoot.Name.LocalName.Code == 462 && child.Attributes.Get(5736).Type == 3 && child.Attributes.Get(1535) != null)
                    {
                        if (child.Attributes.Get(1535).Type == 1)
                        {
                            baseLevel = 0;
                            levelFixed = true;
                        }
                        if (child.Attributes.Get(1535).Type == 2)
                        {
                            baseLevel = 1;
                            levelFixed = true;
                        }
                    }
                }
                if (!levelFixed)
                {
                    // The enumerator walks the line. Each time the level rises above the base,
                    // ReorderLevel takes over the raised run, including any nested deeper runs,
                    // and hands back the enumerator past that run. A level below the base throws.
                    while (enumerator.MoveNext(lineEnd, 65535))
                    {
                        var level = enumerator.Level;
                        if (level > baseLevel)
                        {
                            ReorderLevel(baseLevel + 1, builder, enumerator, lineEnd, line);
                        }
                        else if (level < baseLevel)
                        {
                            throw new Exception("Incorrect bidi levels");
                        }
                    }
                }
                // The whole-line base direction is skipped when this element already has an entry
                // in Items, or when its only child does.
                if (Children3.Count != 1 || !Context.Items.ContainsKey((Children3 as List<ContentElement>)[0].Id))
                {
                    if (!Context.Items.ContainsKey(Id))
                    {
                        AssignDirection(lineStart, lineEnd, baseLevel, line);
                    }
                }
            }
            return line;
        }
        /// <summary>
        /// Handles one run of the given level or deeper. It steps back once to take a builder
        /// cursor there as the run's start, then steps forward again, and calls itself for each
        /// deeper nested run. Nested runs therefore get their directions before the run that
        /// encloses them.
        /// </summary>
        private void ReorderLevel(int level, TextLayoutBuilder builder, TextEnumerator enumerator, TextCursor end, TextLine line)
        {
            enumerator.MovePrevious(null, 65535);
            var start = builder.GetCursor(enumerator);
            enumerator.MoveNext(end, 65535);
            // The do loop always runs at least once, so current is replaced before it is tested
            // after the loop.
            var current = level;
            do
            {
                current = enumerator.Level;
                if (current > level)
                {
                    ReorderLevel(level + 1, builder, enumerator, end, line);
                }
                else if (current < level)
                {
                    break;
                }
            } while (enumerator.MoveNext(end, 65535));
            // The loop stopped on a lower level, so the enumerator steps back to end the run
            // before that position and then forward again. The caller resumes on the lower-level
            // position.
            if (current < level)
            {
                enumerator.MovePrevious(null, 65535);
                AssignDirection(start, builder.GetCursor(enumerator), level, line);
                enumerator.MoveNext(end, 65535);
            }
            else
            {
                // The line ran out inside the run, so the run ends at the enumerator's final
                // position.
                AssignDirection(start, builder.GetCursor(enumerator), level, line);
            }
        }
        /// <summary>
        /// Finds the deepest element whose cursors enclose [start, end] and makes sure one element
        /// covers exactly that range. It does this by inserting a wrapper or by splitting Text
        /// elements. It then records the level's direction for that element in Context.Items,
        /// unless an entry is already there.
        /// </summary>
        private void AssignDirection([Buffer]TextCursor start, [Buffer]TextCursor end, int level, TextLine line)
        {
            var target = this;
            var descend = true;
            while (descend)
            {
                descend = false;
                var children = target.Children3 as List<ContentElement>;
                switch (target.Kind)
                {
                    case ContentKind.Text:
                    case ContentKind.Image:
                    case ContentKind.Container:
                    case ContentKind.LineBreak:
                    case ContentKind.Tab:
                        // These kinds are treated as leaves during the descent, even if they have
                        // children.
                        children = null;
                        break;
                }
                if (children != null)
                {
                    for (var i = 0; i < children.Count; i++)
                    {
                        if (children[i].GetStart(line).Index <= start.Index && children[i].GetEnd(line).Index >= end.Index)
                        {
                            target = children[i];
                            descend = true;
                            break;
                        }
                    }
                }
            }
            // Odd levels map to Justification.Centered and even levels to Unspecified. For
            // example, level 1 gives Centered and level 2 gives Unspecified.
            var direction = level % 2 == 1 ? Justification.Centered : Justification.Unspecified;
            Justification existing;
            // Reshaping happens only when the target reaches past the range on either side and
            // does not already carry the same direction.
            if (target.GetStart(line).Index < start.Index || target.GetEnd(line).Index > end.Index)
            {
                if (!Context.Items.TryGetValue(target.Id, out existing) || direction != existing)
                {
                    if (target.Children3 != null && target.Kind != ContentKind.Text)
                    {
                        // The wrapper takes the target's children from start onward and is
                        // appended to the target. The children past end are then moved back to the
                        // target, which leaves the order as children before start, then the
                        // wrapper, then children after end.
                        var wrapper = Context.CreateRoot(target);
                        line.StartCursors.Set(wrapper.Id, start);
                        line.EndCursors.Set(wrapper.Id, end);
                        target.MoveChildrenAfter(start, wrapper);
                        var targetChildren = target.Children3 as List<ContentElement>;
                        targetChildren.Add(wrapper);
                        wrapper.MoveChildrenAfter(end, target);
                        target = wrapper;
                    }
                    else
                    {
                        // Text elements, and elements without children, are split in place inside
                        // the parent's list. Using ++index keeps the pieces in order. Example:
                        // text spanning 0..10 with a range of 3..6 becomes 0..3, 3..6 and 6..10,
                        // and the target becomes the middle piece.
                        if (target.Parent3.Children3 is List<ContentElement> siblings)
                        {
                            var index = siblings.IndexOf(target);
                            if (target.GetStart(line).Index < start.Index)
                            {
                                siblings.Insert(++index, target = target.Split(start));
                            }
                            if (target.GetEnd(line).Index > end.Index)
                            {
                                siblings.Insert(++index, target.Split(end));
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Parent content element must be sequential.");
                        }
                    }
                }
            }
            if (target != null)
            {
                if (target.Kind == ContentKind.Block2)
                {
                    // A Block2 target whose RightToLeft disagrees with the run's direction gets
                    // all its children moved into a new wrapper, and the direction is recorded on
                    // that wrapper instead of on the block.
                    if ((target.RightToLeft ? direction == Justification.Unspecified : direction == Justification.Centered))
                    {
                        var wrapper = Context.CreateRoot(target);
                        line.StartCursors.Set(wrapper.Id, start);
                        line.EndCursors.Set(wrapper.Id, end);
                        (wrapper.Children3 as List<ContentElement>).AddRange(target.Children3);
                        foreach (var child in target.Children3)
                        {
                            child.Parent3 = wrapper;
                        }
                        target.Children3.Clear();
                        target.Children3.Add(wrapper);
                        Context.Items.Set(wrapper.Id, direction);
                        return;
                    }
                }
                var kind = target.Kind;
                // Container elements never get an entry. An existing entry is kept, so the first
                // direction assigned wins, and that includes the base direction BuildLine assigns
                // last.
                if (kind != ContentKind.Container && !Context.Items.ContainsKey(target.Id))
                {
                    Context.Items.Set(target.Id, direction);
                }
            }
        }
        [Buffer]
        private ContentElement Split([Buffer]TextCursor cursor)
        {
            var copy = Context.CloneNode(this);
            switch (Kind)
            {
                case ContentKind.Text:
                    {
                        var offset = 0;
                        // A span holds the [from, to) offsets of this piece within the source
                        // text. An element with no span is an unsplit element, so its offset is 0.
                        if (Context.spans.ContainsKey(Id))
                        {
                            offset = Context.spans[Id].Key;
                        }
                        var startIndex = GetStart(cursor.Line).Index;
                        if (startIndex == -2)
                        {
                            startIndex = -1;
                        }
                        // Example: offset 0, start index -1 and cursor index 4, with the end index
                        // 9. The copy gets span (5, 10) and this element gets span (0, 5).
                        Context.spans[copy.Id] = new System.Collections.Generic.KeyValuePair<int, int>(cursor.Index - startIndex + offset, GetEnd(cursor.Line).Index - startIndex + offset);
                        Context.spans[Id] = new System.Collections.Generic.KeyValuePair<int, int>(offset, cursor.Index - startIndex + offset);
                    }
                    break;
            }
            // GetEnd is read for the copy before this element's end is moved to the cursor;
            // swapping the two lines would give the copy an empty range.
            cursor.Line.StartCursors.Set(copy.Id, cursor);
            cursor.Line.EndCursors.Set(copy.Id, GetEnd(cursor.Line));
            cursor.Line.EndCursors.Set(Id, cursor);
            if (Children3 != null)
            {
                // A container copy gets its own empty list and then takes the children after the
                // cursor, which splits any child that straddles it.
                copy.Children3 = new List<ContentElement>();
                MoveChildrenAfter(cursor, copy);
            }
            return copy;
        }
        private void MoveChildrenAfter([Buffer]TextCursor cursor, [Buffer]ContentElement target)
        {
            // Moves every child that ends after the cursor into the target's list and reparents
            // it. A child that straddles the cursor is split, its right half goes to the target
            // and its left half stays. If no child ends past the cursor, nothing moves.
            var sourceChildren = Children3 as List<ContentElement>;
            var targetChildren = target.Children3 as List<ContentElement>;
            if (sourceChildren != null && targetChildren != null)
            {
                for (var i = 0; i < sourceChildren.Count; i++)
                {
                    if (sourceChildren[i].GetEnd(cursor.Line).Index > cursor.Index)
                    {
                        if (sourceChildren[i].GetStart(cursor.Line).Index < cursor.Index)
                        {
                            var copy = sourceChildren[i].Split(cursor);
                            copy.Parent3 = target;
                            targetChildren.Add(copy);
                            // The left half stays at index i, so the index moves past it. The
                            // remaining loop and RemoveRange then act only on the children that
                            // follow it.
                            ++i;
                        }
                        for (var j = i; j < sourceChildren.Count; j++)
                        {
                            sourceChildren[j].Parent3 = target;
                            targetChildren.Add(sourceChildren[j]);
                        }
                        sourceChildren.RemoveRange(i, sourceChildren.Count - i);
                        break;
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Trying to split non-sequential content element.");
            }
        }
        /// <summary>
        /// Appends this element's text to the builder, recursing into children for the kinds that
        /// have them. It then records this element's start and end cursors under its Id; kinds not
        /// listed append nothing but still get a pair of equal cursors.
        /// </summary>
        private void AppendTo(TextLayoutBuilder builder)
        {
            var start = builder.Cursor;
            switch (Kind)
            {
                case ContentKind.Image:
                case ContentKind.Container:
                    var label = Context.GetLabel(this);
                    builder.AppendText(label, Layout);
                    break;
                case ContentKind.LineBreak:
                case ContentKind.Tab:
                    var children = Children3 as List<ContentElement>;
                    if (children != null)
                    {
                        foreach (var child in children)
                        {
                            child.AppendTo(builder);
                        }
                        break;
                    }
                    // A line break or tab without a child list stands in the line as a single
                    // space.
                    builder.AppendText(" ", Layout);
                    break;
                case ContentKind.Text:
                    var isEmpty = Context.TryIsEmpty(this, out var isPending);
                    string text;
                    if (isEmpty)
                    {
                        // For an element reported as empty, its display name is used instead of
                        // source text. A pending one is also queued on the glyphs so it can be
                        // found later.
                        text = Context.GetDisplayName(this);
                        if (isPending)
                        {
                            if (builder.Glyphs.PendingElements == null)
                            {
                                builder.Glyphs.PendingElements = new List<object>();
                            }
                            builder.Glyphs.PendingElements.Add(this);
                        }
                    }
                    else
                    {
                        text = Context.GetSourceText(this);
                    }
                    KeyValuePair<int, int> span;
                    if (string.IsNullOrEmpty(text))
                    {
                        // An empty text still adds a one-character run, marked Hidden, so the
                        // element has a run between its cursors.
                        builder.AppendText(".", Layout);
                        ref var run = ref builder.Glyphs.Runs.Items[builder.Glyphs.Runs.LastIndex()];
                        run.Options = run.Options | TextOptions.Hidden;
                    }
                    else if (Context.spans.TryGetValue(Id, out span))
                    {
                        // A split Text element appends only its own span of the source text, which
                        // keeps its cursor indices in step with the offsets Split computed.
                        builder.AppendText(text.Substring(span.Key, span.Value - span.Key), Layout);
                    }
                    else
                    {
                        builder.AppendText(text, Layout);
                    }
                    break;
                case ContentKind.Block2:
                case ContentKind.Group:
                    var blockChildren = Children3 as List<ContentElement>;
                    if (blockChildren == null)
                    {
                        break;
                    }
                    foreach (var child in blockChildren)
                    {
                        child.AppendTo(builder);
                    }
                    break;
            }
            var end = builder.Cursor;
            builder.Glyphs.StartCursors.Set(Id, start);
            builder.Glyphs.EndCursors.Set(Id, end);
        }
        public ContentElement Clone(ICollection<ContentElement> children)
        {
            // The copy gets a new Id and the given children, but those children keep their current
            // Parent3.
            var copy = new ContentElement(this);
            copy.Children3 = children;
            return copy;
        }
        /// <summary>
        /// Returns null when this element has no recorded cursor on the line, for example when it
        /// was not appended to that line. GetEnd does the same.
        /// </summary>
        public TextCursor GetStart(TextLine line)
        {
            line.StartCursors.TryGetValue(Id, out var cursor);
            return cursor;
        }
        public TextCursor GetEnd(TextLine line)
        {
            line.EndCursors.TryGetValue(Id, out var cursor);
            return cursor;
        }
        /// <summary>
        /// Stored in the context under Id; the copy constructor carries it over to the copy's new
        /// Id.
        /// </summary>
        public object Data
        {
            get
            {
                Context.pendingObjects.TryGetValue(Id, out var data);
                return data;
            }
            set
            {
                Context.pendingObjects.Set(Id, value);
            }
        }
        public bool Flagged
        {
            // An element that has never been flagged reads as false.
            get
            {
                Context.pendingFlags.TryGetValue(Id, out var flag);
                return flag;
            }
            set
            {
                Context.pendingFlags.Set(Id, value);
            }
        }
        /// <summary>
        /// Adds this element to the parent's list only if the parent has one, and does not remove
        /// it from any earlier parent's list.
        /// </summary>
        public void SetParent(ContentElement parent)
        {
            if (parent.Children3 != null)
            {
                parent.Children3.Add(this);
            }
            Parent3 = parent;
        }
        public override string ToString()
        {
            // A split Text element shows only its own span of the source text.
            if (Kind == ContentKind.Text)
            {
                KeyValuePair<int, int> span;
                if (Context.spans.TryGetValue(Id, out span))
                {
                    return Context.GetSourceText(this).Substring(span.Key, span.Value - span.Key);
                }
                return Context.GetSourceText(this);
            }
            if (SourceNode != null)
            {
                if (Kind != ContentKind.Unknown && Kind != ContentKind.Text)
                {
                    return string.Format("@{0}: {1} #{2}", Kind, SourceNode, Id);
                }
                return SourceNode.ToString();
            }
            if (Kind != ContentKind.Unknown)
            {
                return string.Format("@{0} #{1}", Kind, Id);
            }
            return string.Format("@Unknown #{0}", Id);
        }
        /// <summary>
        /// Free-form per-element map, copied entry by entry when an element is cloned.
        /// </summary>
        private Dalronia.Collections.BoundsMap<System.Object> properties = new Dalronia.Collections.BoundsMap<System.Object>();
        public Dalronia.Collections.BoundsMap<System.Object> Properties
        {
            get { return properties; }
        }
    }
}
