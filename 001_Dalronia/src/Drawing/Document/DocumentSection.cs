/*
 * Models a document assembled from several placed sections, and merges their navigation data into
 * one result. Each DocumentSection adds itself to its DocumentContext's PlacedDocs list.
 * DocumentMerger walks that list to combine bookmark trees, metadata and attachments. It also
 * rewrites anchor names and destination IDs through one shared name table, so equal names from
 * different sections end up distinct. Anchor positions sit in a sorted list; positions on pages
 * with a negative PageNumber are expanded through PageVisit entries, composing each visit's
 * transform. OutlineLevel is a hierarchical numeric key that orders destinations, TextState holds
 * text parameters with per-field "set" flags, and VisibilityOptions decides whether an optional
 * content group is visible.
 */
using System.Collections;

namespace Dalronia.Drawing.Document {
using Quadrilateral = Dalronia.Core.Quadrilateral;
    internal sealed class DocumentSection: IDocumentNode {
        /// <summary>
        /// Owning context, fixed at construction; Document returns it and the merger reaches
        /// PlacedDocs and DefaultPlacedDoc through it.
        /// </summary>
        private readonly DocumentContext document;
        /// <summary>
        /// Exposed only as an IList through Items; the section never reads or interprets what is
        /// stored here.
        /// </summary>
        private readonly System.Collections.ArrayList items = new System.Collections.ArrayList();
        private string name = string.Empty;
        /// <summary>
        /// General property table exposed as IDictionary; the merger does not read it, unlike
        /// attributes below.
        /// </summary>
        private readonly System.Collections.Hashtable properties = new System.Collections.Hashtable();
        /// <summary>
        /// MergeMetadata reads this table through IDocumentNode.Attributes, so its entries become
        /// document metadata when no earlier section used the same key.
        /// </summary>
        private readonly System.Collections.Hashtable attributes = new System.Collections.Hashtable();
        /// <summary>
        /// MergeAttachments appends every element of this list to the merged attachment list,
        /// keeping PlacedDocs order.
        /// </summary>
        private readonly System.Collections.ArrayList children = new System.Collections.ArrayList();
        /// <summary>
        /// Root of the section's outline; BuildBookmarks reads Context.Items. The parameterless
        /// Bookmark constructor gives an empty title, Normal style, no target and an empty Items
        /// list.
        /// </summary>
        private readonly Dalronia.Drawing.Document.Bookmark context = new Dalronia.Drawing.Document.Bookmark();

        /// <summary>
        /// The section registers itself in the document's PlacedDocs list, which DocumentMerger walks in
        /// this order for bookmarks, metadata and attachments.
        /// </summary>
        internal DocumentSection(DocumentContext document) {
            this.document = document;
            // Registration happens inside the constructor, so the merger can see the section
            // before its name, attributes or bookmarks are filled in. Each constructed section
            // adds exactly one entry.
            document.PlacedDocs.Add(this);
        }

        public DocumentContext Document {get{
                return this.document;
            }
        }
        /// <summary>
        /// A section has no Source of its own; this always returns null.
        /// </summary>
        public Dalronia.Core.Source Source {
            get {
                return null;
            }
        }
        /// <summary>
        /// Defaults to the empty string. BuildBookmarks skips sections whose Name is null or empty,
        /// and GetName prefixes colliding names with it, so an unnamed section turns a taken
        /// "intro" into ":intro".
        /// </summary>
        public string Name {get{
                return this.name;
            }set{
                this.name = value;
            }
        }
        public System.Collections.IList Items {get{
                return this.items;
            }
        }
        public System.Collections.IDictionary Properties {get{
                return this.properties;
            }
        }
        public System.Collections.Hashtable Attributes {get{
                return this.attributes;
            }
        }
        public System.Collections.ArrayList Children {get{
                return this.children;
            }
        }
        public Dalronia.Drawing.Document.Bookmark Context {get{
                return this.context;
            }
        }

        /// <summary>
        /// View onto one Page2, attached to that page document's DefaultPlacedDoc node rather than
        /// to any DocumentSection.
        /// </summary>
        internal class DocumentPage: Dalronia.Drawing.Document.IDocumentView {
            private readonly Dalronia.Drawing.Document.IDocumentNode node;
            private readonly Dalronia.Drawing.Document.Page2 destination;
            private readonly Dalronia.Drawing.AffineMatrix layout;
            private readonly System.Collections.ArrayList elements = new System.Collections.ArrayList();
            private readonly OutlineLevel level = new OutlineLevel();

            /// <summary>
            /// The view belongs to the page document's DefaultPlacedDoc node and starts with an identity
            /// layout and level 0.
            /// </summary>
            public DocumentPage(Dalronia.Drawing.Document.Page2 page) {
                this.destination = page;
                this.node = page.Document.DefaultPlacedDoc;
                this.layout = new Dalronia.Drawing.AffineMatrix();
            }

            public Dalronia.Drawing.Document.IDocumentNode Node {get{
                    return this.node;
                }
            }
            public Dalronia.Drawing.Document.Page2 Renderer {get{
                    return this.destination;
                }
            }
            /// <summary>
            /// Reads the page's Bounds on every call instead of keeping its own copy.
            /// </summary>
            public Dalronia.Core.Rectangle2 Bounds {get{
                    return this.destination.Bounds;
                }
            }
            public Dalronia.Drawing.AffineMatrix Layout {get{
                    return this.layout;
                }
            }
            public OutlineLevel Style {get{
                    return this.level;
                }
            }
            /// <summary>
            /// No visibility rule applies to this view; callers receive null.
            /// </summary>
            public Dalronia.Drawing.Document.Content.IVisibilityRule Visibility {get{
                    return null;
                }
            }
            /// <summary>
            /// Starts empty; this class never adds to it.
            /// </summary>
            public System.Collections.IList Elements {get{
                    return this.elements;
                }
            }
            /// <summary>
            /// Comes from the page's PageNumber, the same value AnchorPosition sorts on first.
            /// </summary>
            public int ZOrder {get{
                    return this.destination.PageNumber;
                }
            }
            /// <summary>
            /// Ignores the argument and always reports success.
            /// </summary>
            public bool ApplyChange(bool apply) {
                return true;
            }
        }
    }
}
namespace Dalronia.Drawing.Document {

    using Dalronia.Core;
    using Dalronia.Drawing.Colors;
    /// <summary>
    /// Node of an outline tree: a title, style flags, an optional Destination, child bookmarks in
    /// Items, an open flag and a color.
    /// </summary>
    internal class Bookmark {
        protected System.Collections.ArrayList items;
        protected string title;
        protected Dalronia.Drawing.Document.Bookmark.Style style;
        protected Dalronia.Drawing.Document.Destination destination;
        protected bool open;
        protected IColor color;
        /// <summary>
        /// Flag values combine bitwise: Italic is 1 and Bold is 2, so BoldItalic (3) equals Bold |
        /// Italic, and a test such as (style &amp; Style.Bold) != 0 holds for both Bold and
        /// BoldItalic.
        /// </summary>
        [System.FlagsAttribute()]
        public enum Style {

            Normal = 0,

            Bold = 2,

            Italic = 1,

            BoldItalic = 3,
}

        public Bookmark(string title, Dalronia.Drawing.Document.Bookmark.Style style, Dalronia.Drawing.Document.Destination destination) {
            this.title = title;
            this.style = style;
            this.destination = destination;
            this.items = new System.Collections.ArrayList();
            // New bookmarks start black (all three RGB components 0) and closed, since open
            // defaults to false.
            this.color = new Dalronia.Drawing.Colors.RgbColor(0d, 0d, 0d);
        }
        /// <summary>
        /// Creates a bookmark with no target; BuildBookmarks uses this form for section headers.
        /// </summary>
        public Bookmark(string title, Dalronia.Drawing.Document.Bookmark.Style style) : 
                this(title, style, null) {
        }
        public Bookmark() : 
                this(System.String.Empty, Dalronia.Drawing.Document.Bookmark.Style.Normal, null) {
        }
        public string Title {get{
                return this.title;
            }set{
                this.title = value;
            }
        }
        /// <summary>
        /// A property cannot share its name with the nested Style enum in the same class, which is
        /// why this one is called Style2.
        /// </summary>
        public Dalronia.Drawing.Document.Bookmark.Style Style2 {get{
                return this.style;
            }set{
                this.style = value;
            }
        }
        public Dalronia.Drawing.Document.Destination Target {get{
                return this.destination;
            }set{
                this.destination = value;
            }
        }
        /// <summary>
        /// The setter can replace the list or set it to null; CopyBookmark checks for null before
        /// walking children.
        /// </summary>
        public System.Collections.ArrayList Items {get{
                return this.items;
            }set{
                this.items = value;
            }
        }
        public bool IsOpen {get{
                return this.open;
            }set{
                this.open = value;
            }
        }
        public Dalronia.Drawing.Colors.IColor Color {get{
                return this.color;
            }set{
                this.color = value;
            }
        }
    }
}
namespace Dalronia.Drawing.Document {

    using Dalronia.Core;
    /// <summary>
    /// Hierarchical numeric key: an array of doubles compared entry by entry, where an index past
    /// the end counts as 0.
    /// </summary>
    internal class OutlineLevel: System.IComparable {
        /// <summary>
        /// Every accessor throws ObjectDisposedException when this is null. The array constructor
        /// can store null directly.
        /// </summary>
        private double[] values;

        public OutlineLevel(): 
                this(0d) {
        }
        /// <summary>
        /// Stores the caller's array without copying, so later changes to that array show through
        /// in this level.
        /// </summary>
        public OutlineLevel(double[] values) {
            this.values = values;
        }
        public OutlineLevel(double level): this(new double[] {level}) {
        }
        /// <summary>
        /// Builds a child one level deeper: parent [1, 2] and value 5 give [1, 2, 5]. Depth is read
        /// from the new array, so Depth-1 is the appended slot.
        /// </summary>
        public OutlineLevel(Dalronia.Drawing.Document.OutlineLevel parent, double value) {
            values = new double[parent.Depth+1];
            parent.values.CopyTo(values, 0);
            values[this.Depth-1] = value;
        }
        /// <summary>
        /// Concatenates two levels: parent [1] and child [2, 3] give [1, 2, 3]. A null child makes
        /// this level share the parent's array instead of copying it.
        /// </summary>
        public OutlineLevel(Dalronia.Drawing.Document.OutlineLevel parent, Dalronia.Drawing.Document.OutlineLevel child) {
            if (child == null) {
                values = parent.values;
                return;
            }
            values = new double[parent.Depth+child.Depth];
            parent.values.CopyTo(values, 0);
            child.values.CopyTo(values, parent.Depth);
        }
        /// <summary>
        /// Last entry of the key. An empty array makes the index -1 and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public double Current {get{
                if (values == null) {
                    throw new System.ObjectDisposedException(this.GetType().Name);
                }
                return values[values.Length-1];
            }
        }
        /// <summary>
        /// Indices past the end read as 0. This makes [1] and [1, 0] indistinguishable to
        /// CompareTo. A negative index still throws.
        /// </summary>
        public double GetValue(int index) {
            if (values == null) {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }
            if (values.Length <= index) {
                return 0d;
            }
            return values[index];
        }
        public int Depth {get{
                if (values == null) {
                    throw new System.ObjectDisposedException(this.GetType().Name);
                }
                return values.Length;
            }
        }
        /// <summary>
        /// Same as the parent/value constructor: level[3] on [1] returns a new [1, 3] and leaves
        /// the receiver unchanged.
        /// </summary>
        public Dalronia.Drawing.Document.OutlineLevel this[double value] {get{
                if (values == null) {
                    throw new System.ObjectDisposedException(this.GetType().Name);
                }
                return new Dalronia.Drawing.Document.OutlineLevel(this, value);
            }
        }
        /// <summary>
        /// Starts from the parameterless constructor's [0] and then swaps in a copy of this array,
        /// so the clone and the original never share storage.
        /// </summary>
        public Dalronia.Drawing.Document.OutlineLevel Clone() {
            if (values == null) {
                throw new System.ObjectDisposedException(this.GetType().Name);
            }
            Dalronia.Drawing.Document.OutlineLevel result = new Dalronia.Drawing.Document.OutlineLevel();
            result.values = (double[])values.Clone();
            return result;
        }
        /// <summary>
        /// Formats the first entry plainly and each further one in brackets: [1, 2, 3] becomes
        /// "1[2][3]". StringBuilder.Append(double) uses the current culture, so decimal separators
        /// can vary.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(GetValue(0));
            for (int i = 1; (i < this.Depth); i = (i + 1)) {
                sb.AppendFormat("[{0}]", GetValue(i));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Equality goes through CompareTo, so trailing zeros are ignored: [1] equals [1, 0] and
        /// [1, 0, 0].
        /// </summary>
        public override bool Equals(object obj) {
            Dalronia.Drawing.Document.OutlineLevel n = (obj as Dalronia.Drawing.Document.OutlineLevel);
            return (n != null) && (this.CompareTo(n) == 0);
        }
        /// <summary>
        /// Starts from the first entry's hash and XORs in entries from the last down to index 1
        /// that are non-zero. [1, 0, 2] hashes as hash(1) ^ hash(2), and zero entries are skipped,
        /// which keeps [1] and [1, 0] on the same hash as Equals requires.
        /// </summary>
        public override int GetHashCode() {
            int result = GetValue(0).GetHashCode();
            bool start = false;
            for (int i = (this.Depth-1); (i > 0); i = (i - 1)) {
                if (start) {
                    result = (result ^ GetValue(i).GetHashCode());
                    continue;
                }
                if ((GetValue(i) != 0)) {
                    start = false;
                    result = (result ^ GetValue(i).GetHashCode());
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Lexicographic over the longer depth, with missing entries read as 0. [1, 2] vs [1, 3]
        /// gives -1, and [2] vs [1, 9] gives 1 at index 0. Null or non-OutlineLevel arguments
        /// compare as equal (0).
        /// </summary>
        public int CompareTo(object obj) {
            Dalronia.Drawing.Document.OutlineLevel n = (obj as Dalronia.Drawing.Document.OutlineLevel);
            int result = 0;
            if ((n != null)) {
                for (int i = 0; (i < System.Math.Max(n.Depth, this.Depth)); i = (i + 1)) {
                    result = GetValue(i).CompareTo(n.GetValue(i));
                    if ((result != 0)) {
                        break;
                    }
                }
            }
            return result;
        }
    }
}
namespace Dalronia.Drawing.Document {

    using System.Collections;
    using Dalronia.Core;
    /// <summary>
    /// Target of a bookmark or link: a view, a quadrilateral in that view's coordinates, an outline
    /// level and free-form attributes.
    /// </summary>
    internal sealed class Destination {
        private Dalronia.Core.Quadrilateral position;
        private Dalronia.Drawing.Document.IDocumentView page;
        private Dalronia.Drawing.Document.OutlineLevel level;
        private System.Collections.Hashtable attributes = new System.Collections.Hashtable();

        /// <summary>
        /// Keeps the given level and position as they are, without cloning them.
        /// </summary>
        public Destination(Dalronia.Drawing.Document.IDocumentView page, Dalronia.Core.Quadrilateral position, Dalronia.Drawing.Document.OutlineLevel level) {
            this.page = page;
            this.position = position;
            this.level = level;
        }
        public Dalronia.Core.Quadrilateral Position {get{
                return this.position;
            }set{
                this.position = value;
            }
        }
        /// <summary>
        /// Read-only once constructed, so CopyBookmark builds a new Destination to carry a view
        /// over.
        /// </summary>
        public Dalronia.Drawing.Document.IDocumentView Page {get{
                return this.page;
            }
        }
        public Dalronia.Drawing.Document.OutlineLevel Level {get{
                return this.level;
            }set{
                this.level = value;
            }
        }
        /// <summary>
        /// DocumentMerger reads and rewrites the "ID" and "URI" keys here; other keys are left
        /// alone by RemapDestination.
        /// </summary>
        public System.Collections.IDictionary Attributes {get{
                return this.attributes;
            }
        }
    }
}
namespace Dalronia.Drawing.Document {

    using System.Collections;
    using Dalronia.Core;
    /// <summary>
    /// A Destination placed on a concrete page through a visit state. Copies of this struct share
    /// the same attributes Hashtable, so edits made through one copy are seen by all.
    /// </summary>
    internal struct ResolvedDestination: System.IComparable {
        private Dalronia.Drawing.Document.Destination destination;
        private Dalronia.Drawing.Document.PageVisit.VisitState state;
        private Dalronia.Drawing.Document.Page2 page;
        private Dalronia.Core.Quadrilateral position;
        private Dalronia.Drawing.Document.OutlineLevel level;
        private System.Collections.Hashtable attributes;

        internal ResolvedDestination(Dalronia.Drawing.Document.Destination destination, Dalronia.Drawing.Document.PageVisit.VisitState state) {
            // The level is shared with the original Destination, not cloned.
            this.level = destination.Level;
            this.destination = destination;
            this.state = state;
            // The position is mapped through the visit's accumulated transform, taking it from the
            // view's coordinates to the page's.
            this.position = state.Transform.Transform(destination.Position);
            this.page = state.Page;
            // The attributes are copied into a new table (shallow), so RemapDestination rewrites
            // IDs here without touching the original Destination's table.
            this.attributes = new System.Collections.Hashtable(destination.Attributes);
        }
        public Dalronia.Drawing.Document.Destination OriginalDestination {get{
                return this.destination;
            }
        }
        public Dalronia.Drawing.Document.PageVisit.VisitState State {get{
                return this.state;
            }
        }
        public Dalronia.Drawing.Document.OutlineLevel Level {get{
                return this.level;
            }
        }
        public Dalronia.Drawing.Document.Page2 Page {get{
                return this.page;
            }
        }
        public Dalronia.Core.Quadrilateral Position {get{
                return this.position;
            }
        }
        public System.Collections.Hashtable Attributes {get{
                return this.attributes;
            }
        }
        /// <summary>
        /// Orders destinations by outline level only. Anything other than a ResolvedDestination
        /// compares as 0. Level must not be null here, because it is dereferenced.
        /// </summary>
        public int CompareTo(object obj) {
            if (((obj != null) 
                        && (obj is Dalronia.Drawing.Document.ResolvedDestination))) {
                Dalronia.Drawing.Document.ResolvedDestination d2 = ((Dalronia.Drawing.Document.ResolvedDestination)(obj));
                return level.CompareTo(d2.Level);
            }
            return 0;
        }
    }
}
namespace Dalronia.Drawing.Document {

    using Dalronia.Core;
    using System.Collections;
    /// <summary>
    /// Named target that can sit at several places. It belongs to a document node, and its
    /// positions are kept sorted.
    /// </summary>
    internal class NamedAnchor {
        private Dalronia.Drawing.Document.NamedAnchor.AnchorCollection positions;
        private Dalronia.Drawing.Document.IDocumentNode document;
        private string name;

        public NamedAnchor(Dalronia.Drawing.Document.IDocumentNode document, string name) {
            this.document = document;
            // The document is assigned before the collection is created because the
            // AnchorCollection constructor reads anchor.Document.Document.Settings.Comparer. The
            // name is not needed there.
            this.positions = new Dalronia.Drawing.Document.NamedAnchor.AnchorCollection(this);
            this.name = name;
        }
        public Dalronia.Drawing.Document.IDocumentNode Document {get{
                return this.document;
            }
        }
        public Dalronia.Drawing.Document.NamedAnchor.AnchorCollection Positions {get{
                return this.positions;
            }
        }
        public string Name {get{
                return this.name;
            }
        }

        /// <summary>
        /// One place an anchor points to: a view and a rectangle on that view's page.
        /// </summary>
        public struct AnchorPosition: System.IComparable {
            private Dalronia.Drawing.Document.IDocumentView view;
            /// <summary>
            /// Exposes an IComparer with the same order as CompareTo, for sorting APIs that take a
            /// comparer.
            /// </summary>
            public static System.Collections.IComparer Comparer {get{
                    return comparer;
                }
            }
            public AnchorPosition(Dalronia.Drawing.Document.IDocumentView view, Dalronia.Core.Rectangle2 position) {
                this.view = view;
                this.position = position;
            }
            private Dalronia.Core.Rectangle2 position;
            public Dalronia.Core.Rectangle2 Position {get{
                    return this.position;
                }
            }
            public Dalronia.Drawing.Document.IDocumentView Context {get{
                    return this.view;
                }
            }
            /// <summary>
            /// A default AnchorPosition, as returned by First or Last on an empty collection, has a
            /// null view. Reading Order on it throws NullReferenceException.
            /// </summary>
            public int Order {get{
                    return this.view.Renderer.PageNumber;
                }
            }
            /// <summary>
            /// Sorts by the page's PageNumber, then by Top ascending, then by Left, Right and Bottom
            /// descending (the operands are swapped). Two positions that tie on all of these
            /// compare equal.
            /// </summary>
            public int CompareTo(object obj) {
                Dalronia.Drawing.Document.NamedAnchor.AnchorPosition p = this;
                Dalronia.Drawing.Document.NamedAnchor.AnchorPosition p2 = ((Dalronia.Drawing.Document.NamedAnchor.AnchorPosition)(obj));
                int res;
                if ((0 != (res = p.Order.CompareTo(p2.Order)))) {
                    return res;
                }
                if ((0 != (res = p.position.Top.CompareTo(p2.position.Top)))) {
                    return res;
                }
                // Example on the same page and Top: Left 5 vs Left 3 evaluates 3.CompareTo(5) =
                // -1, so the position with the larger Left sorts first.
                if ((0 != (res = p2.position.Left.CompareTo(p.position.Left)))) {
                    return res;
                }
                if ((0 != (res = p2.position.Right.CompareTo(p.position.Right)))) {
                    return res;
                }
                if ((0 != (res = p2.position.Bottom.CompareTo(p.position.Bottom)))) {
                    return res;
                }
                return res;
            }
            private static Dalronia.Drawing.Document.NamedAnchor.AnchorPosition.OrderComparer comparer = new Dalronia.Drawing.Document.NamedAnchor.AnchorPosition.OrderComparer();
            /// <summary>
            /// Repeats CompareTo's steps as an IComparer. As a nested type it can read the private
            /// position field of both arguments.
            /// </summary>
            private class OrderComparer: IComparer {
                public int Compare(object x, object y) {
                    Dalronia.Drawing.Document.NamedAnchor.AnchorPosition p = ((Dalronia.Drawing.Document.NamedAnchor.AnchorPosition)(x));
                    Dalronia.Drawing.Document.NamedAnchor.AnchorPosition p2 = ((Dalronia.Drawing.Document.NamedAnchor.AnchorPosition)(y));
                    int res;
                    if ((0 != (res = p.Order.CompareTo(p2.Order)))) {
                        return res;
                    }
                    if ((0 != (res = p.position.Top.CompareTo(p2.position.Top)))) {
                        return res;
                    }
                    if ((0 != (res = p2.position.Left.CompareTo(p.position.Left)))) {
                        return res;
                    }
                    if ((0 != (res = p2.position.Right.CompareTo(p.position.Right)))) {
                        return res;
                    }
                    if ((0 != (res = p2.position.Bottom.CompareTo(p.position.Bottom)))) {
                        return res;
                    }
                    return res;
                }
            }
        }
        /// <summary>
        /// Anchor positions kept in a SortedList as keys with null values. Order and duplicate
        /// detection come from the comparer given at construction.
        /// </summary>
        public class AnchorCollection: IEnumerable {
            private System.Collections.SortedList positions;

            public AnchorCollection(Dalronia.Drawing.Document.NamedAnchor anchor) {
                // The sort order comes from the owning document's Settings comparer, not from
                // AnchorPosition.CompareTo.
                this.positions = new System.Collections.SortedList(anchor.Document.Document.Settings.Comparer);
            }
            public int Count {get{
                    return this.positions.Count;
                }
            }
            /// <summary>
            /// Indexes the sorted keys, so index 0 is the smallest position under the comparer. An
            /// out-of-range index throws.
            /// </summary>
            public Dalronia.Drawing.Document.NamedAnchor.AnchorPosition this[int index] {get{
                    return ((Dalronia.Drawing.Document.NamedAnchor.AnchorPosition)(this.positions.Keys as IList)[index]);
                }
            }
            /// <summary>
            /// Assigns through the indexer instead of calling Add. A position the comparer finds
            /// equal to an existing key replaces it rather than throwing, so duplicates collapse
            /// into one entry.
            /// </summary>
            public void Add(Dalronia.Drawing.Document.IDocumentView view, Dalronia.Core.Rectangle2 position) {
                this.positions[new Dalronia.Drawing.Document.NamedAnchor.AnchorPosition(view, position)] = null;
            }
            /// <summary>
            /// An empty collection yields a default position with a null view and an empty
            /// rectangle; callers check Count first, as MergeAnchors does.
            /// </summary>
            public Dalronia.Drawing.Document.NamedAnchor.AnchorPosition First {get{
                    if ((this.Count <= 0)) {
                        return new Dalronia.Drawing.Document.NamedAnchor.AnchorPosition();
                    }
                    return this[0];
                }
            }
            public Dalronia.Drawing.Document.NamedAnchor.AnchorPosition Last {get{
                    if ((this.Count <= 0)) {
                        return new Dalronia.Drawing.Document.NamedAnchor.AnchorPosition();
                    }
                    return this[(this.Count-1)];
                }
            }
            /// <summary>
            /// Yields positions in sort order; only keys are enumerated because all values are
            /// null.
            /// </summary>
            public IEnumerator GetEnumerator() {
                return this.positions.Keys.GetEnumerator();
            }
        }
    }
}
namespace Dalronia.Drawing.Document {

    using System.Collections;
    using Dalronia.Core;
    internal class DocumentMerger {
        private System.Collections.Hashtable uris = new System.Collections.Hashtable();
        protected System.Collections.IComparer comparer;
        /// <summary>
        /// Maps each registered name to a DictionaryEntry of (name, node). The first node to ask
        /// for a name owns it.
        /// </summary>
        private readonly System.Collections.Hashtable names = new System.Collections.Hashtable();

        public System.Collections.IComparer Comparer {get{
                return this.comparer;
            }
        }
        /// <summary>
        /// Example: node A asks for "intro" and gets it. Then node B, named "Part2", asks for
        /// "intro"; the name is owned by A, so it retries "Part2:intro", which B now owns. Later
        /// calls from B return "Part2:intro" again. Ownership is checked by reference. Null or
        /// empty names return null, which leaves the attribute unwritten.
        /// </summary>
        private string GetName(string name, Dalronia.Drawing.Document.IDocumentNode node) {
            if (((name == null) 
                        || (name.Length == 0))) {
                return null;
            }
            if (this.names.ContainsKey(name)) {
                if ((((System.Collections.DictionaryEntry)this.names[name]).Value == node)) {
                    return name;
                }
                return this.GetName((string.Format("{0}:{1}", node.Name, name)), node);
            }
            else {
                this.names[name] = new System.Collections.DictionaryEntry(name, node);
                return name;
            }
        }
        /// <summary>
        /// Returns the URI as given and leaves name unchanged. A null URI stays null, so callers
        /// skip writing it.
        /// </summary>
        private static string RemapUri(string uri, Dalronia.Drawing.Document.IDocumentNode node, ref string name) {
            return uri;
        }
        /// <summary>
        /// The struct arrives by value, but its Attributes table is a shared reference. The
        /// rewritten ID and URI therefore reach the caller's copy.
        /// </summary>
        public virtual void RemapDestination(Dalronia.Drawing.Document.ResolvedDestination destination) {
            // Collisions are resolved against the node that owned the original destination's view,
            // so the prefix comes from that section's name.
            string newId = this.GetName((destination.Attributes["ID"] as string), destination.OriginalDestination.Page.Node);
            string newUri = RemapUri(destination.Attributes["URI"] as string, destination.OriginalDestination.Page.Node, ref newId);
            if ((newId != null)) {
                destination.Attributes["ID"] = newId;
            }
            if ((newUri != null)) {
                destination.Attributes["URI"] = newUri;
            }
        }
        /// <summary>
        /// Pages with a non-negative PageNumber take the anchor directly. Other pages are expanded
        /// through their Positions, and each level applies its own transform to the area before
        /// recursing, so nested placements compose their transforms.
        /// </summary>
        private void AddPositions(Dalronia.Drawing.Document.PageVisit visit, Dalronia.Core.Quadrilateral area, Dalronia.Drawing.Document.NamedAnchor anchor) {
            // The transform is applied before the page check, so even the last visit in a chain
            // adds its own transform.
            area = visit.Transform.Transform(area);
            if ((visit.TargetPage.PageNumber > -1)) {
                // Converts the transformed quadrilateral to the Rectangle2 the collection stores,
                // keyed by the page's DefaultLayer view.
                anchor.Positions.Add(visit.TargetPage.DefaultLayer, area.GetBounds());
                return ;
            }
            // A page with a negative PageNumber and no Positions adds nothing, so such an anchor
            // position disappears from the result.
            foreach (Dalronia.Drawing.Document.PageVisit p in visit.TargetPage.Positions) {
                this.AddPositions(p, area, anchor);
            }
        }
        /// <summary>
        /// Rebuilds an anchor under the document's DefaultPlacedDoc node with a unique name, flattening
        /// positions through nested pages as AddPositions does. Only the first position in sort
        /// order is reported in the single returned location.
        /// </summary>
        public virtual Dalronia.Drawing.Document.PageLocation[] MergeAnchors(Dalronia.Drawing.Document.NamedAnchor anchor) {
            // The new anchor is owned by the document's DefaultPlacedDoc. The collision prefix
            // still comes from the anchor's original node. A null or empty original name becomes a
            // null name.
            Dalronia.Drawing.Document.NamedAnchor newReference = new Dalronia.Drawing.Document.NamedAnchor(anchor.Document.Document.DefaultPlacedDoc, this.GetName(anchor.Name, anchor.Document));
            foreach (Dalronia.Drawing.Document.NamedAnchor.AnchorPosition pos in anchor.Positions) {
                // Positions already on a numbered page are copied untouched, with no transform,
                // onto that page's DefaultLayer.
                if ((pos.Context.Renderer.PageNumber > -1)) {
                    newReference.Positions.Add(pos.Context.Renderer.DefaultLayer, pos.Position);
                    continue;
                }
                foreach (Dalronia.Drawing.Document.PageVisit child in pos.Context.Renderer.Positions) {
                    // Each child visit gets a fresh Quadrilateral built from the stored rectangle,
                    // so one child's transform is not applied to the area passed to the next.
                    Dalronia.Core.Quadrilateral position = new Dalronia.Core.Quadrilateral(pos.Position);
                    AddPositions(child, position, newReference);
                }
            }
            // An anchor with no positions gives no location.
            if ((newReference.Positions.Count == 0)) {
                return new Dalronia.Drawing.Document.PageLocation[0];
            }
            Dalronia.Drawing.Document.PageLocation result = new Dalronia.Drawing.Document.PageLocation();
            result.Name = newReference.Name;
            // The cast with as gives a null Page when the renderer is not a PageBase.
            result.Page = (newReference.Positions.First.Context.Renderer as Dalronia.Drawing.Document.PageBase);
            result.Position = newReference.Positions.First.Position;
            return new Dalronia.Drawing.Document.PageLocation[] {result};
        }
        /// <summary>
        /// Counts sections that have at least one top-level bookmark. With exactly one, its
        /// bookmarks become the root's children. Otherwise each named section with bookmarks is
        /// wrapped under a bold header titled with its name: sections "A" with 2 bookmarks and "B"
        /// with 1 give a root with headers "A" (2 children) and "B" (1 child).
        /// </summary>
        public virtual Dalronia.Drawing.Document.Bookmark BuildBookmarks(Dalronia.Drawing.Document.DocumentContext document) {
            // Unnamed sections are counted here too, even though both loops below skip them. One
            // named and one unnamed section give Total 2 and the wrapped form with a single
            // header.
            int Total = 0;
            foreach (Dalronia.Drawing.Document.IDocumentNode n in document.PlacedDocs) {
                if (((n.Context != null) 
                            && ((n.Context.Items != null) 
                            && (n.Context.Items.Count > 0)))) {
                    Total = (Total + 1);
                }
            }
            Dalronia.Drawing.Document.Bookmark result = new Dalronia.Drawing.Document.Bookmark();
            // The root gets a fresh list in place of the one its constructor made; its title is
            // empty and it has no target.
            result.Items = new System.Collections.ArrayList();
            // With Total 1 but that section unnamed, the loop skips it and the root comes back
            // with no children.
            if ((Total == 1)) {
                foreach (Dalronia.Drawing.Document.IDocumentNode n in document.PlacedDocs) {
                    if ((((n.Name != null) 
                                && (n.Name.Length > 0)) 
                                && ((n.Context != null) 
                                && ((n.Context.Items != null) 
                                && (n.Context.Items.Count > 0))))) {
                        foreach (Dalronia.Drawing.Document.Bookmark p in n.Context.Items) {
                            result.Items.Add(CopyBookmark(p, n));
                        }
                    }
                }
                return result;
            }
            // With Total 0 no section passes the test, so an empty root is returned.
            foreach (Dalronia.Drawing.Document.IDocumentNode n in document.PlacedDocs) {
                if ((((n.Name != null) 
                            && (n.Name.Length > 0)) 
                            && ((n.Context != null) 
                            && ((n.Context.Items != null) 
                            && (n.Context.Items.Count > 0))))) {
                    // Section headers have no Target; only the copied bookmarks below them carry
                    // destinations.
                    Dalronia.Drawing.Document.Bookmark sectionDest = new Dalronia.Drawing.Document.Bookmark(n.Name, Dalronia.Drawing.Document.Bookmark.Style.Bold);
                    sectionDest.Items = new System.Collections.ArrayList();
                    foreach (Dalronia.Drawing.Document.Bookmark p in n.Context.Items) {
                        sectionDest.Items.Add(CopyBookmark(p, n));
                    }
                    result.Items.Add(sectionDest);
                }
            }
            return result;
        }
        /// <summary>
        /// Copies a bookmark tree recursively. Color and the target's view, position and level are
        /// shared by reference. The copied target keeps only the remapped "ID" and "URI"; any other
        /// attribute keys are not carried over.
        /// </summary>
        private Dalronia.Drawing.Document.Bookmark CopyBookmark(Dalronia.Drawing.Document.Bookmark source, Dalronia.Drawing.Document.IDocumentNode node) {
            Dalronia.Drawing.Document.Bookmark result = new Dalronia.Drawing.Document.Bookmark(source.Title, source.Style2);
            result.Color = source.Color;
            result.IsOpen = source.IsOpen;
            if (!object.ReferenceEquals(source.Target, null)) {
                result.Target = new Dalronia.Drawing.Document.Destination(source.Target.Page, source.Target.Position, source.Target.Level);
                // Uses the same names table as MergeAnchors and RemapDestination, so bookmark IDs
                // and anchor names share one namespace and the same prefixing.
                string newId = GetName((source.Target.Attributes["ID"] as string), node);
                string newUri = RemapUri((source.Target.Attributes["URI"] as string), node, ref newId);
                if ((newId != null)) {
                    result.Target.Attributes["ID"] = newId;
                }
                if ((newUri != null)) {
                    result.Target.Attributes["URI"] = newUri;
                }
            }
            // When the source has null Items, the copy keeps the empty list from its constructor
            // rather than null.
            if ((source.Items != null)) {
                result.Items = new System.Collections.ArrayList();
                foreach (Dalronia.Drawing.Document.Bookmark child in source.Items) {
                    result.Items.Add(CopyBookmark(child, node));
                }
            }
            return result;
        }
        /// <summary>
        /// When two sections share a metadata key, the first section in PlacedDocs order wins and later
        /// values are ignored.
        /// </summary>
        public virtual System.Collections.IDictionary MergeMetadata(Dalronia.Drawing.Document.DocumentContext document) {
            // Example: A has {Title: "X"} and B has {Title: "Y", Author: "Z"}; the result is
            // {Title: "X", Author: "Z"}. Keys match by Hashtable equality.
            Hashtable r = new Hashtable();
            foreach (Dalronia.Drawing.Document.IDocumentNode d in document.PlacedDocs) {
                if ((d.Attributes != null)) {
                    foreach (System.Collections.DictionaryEntry en in d.Attributes) {
                        if (!r.ContainsKey(en.Key)) {
                            r.Add(en.Key, en.Value);
                        }
                    }
                }
            }
            return r;
        }
        /// <summary>
        /// Concatenates every section's Children in PlacedDocs order. Duplicates are kept, and the
        /// elements themselves are not copied.
        /// </summary>
        public virtual System.Collections.IList MergeAttachments(Dalronia.Drawing.Document.DocumentContext document) {
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            foreach (Dalronia.Drawing.Document.IDocumentNode d in document.PlacedDocs) {
                if ((d.Children != null)) {
                    result.AddRange(d.Children);
                }
            }
            return result;
        }
    }
}
namespace Dalronia.Drawing.Document {

    using Dalronia.Drawing.Document.Content;
    using System.Collections;
    using Dalronia.Core;
    /// <summary>
    /// One placement of a page: the page shown, the transform applied to it, its outline level and
    /// a stack of ancestor views.
    /// </summary>
    internal class PageVisit {
        private Dalronia.Drawing.Document.Page2 page;
        private Dalronia.Drawing.Document.OutlineLevel level;
        private System.Collections.Stack ancestors;
        private Dalronia.Drawing.AffineMatrix transform;
        
        public PageVisit(Dalronia.Drawing.Document.Page2 dest, Dalronia.Drawing.AffineMatrix transform, Dalronia.Drawing.Document.OutlineLevel level) {
            this.page = dest;
            this.transform = transform;
            this.level = level;
            // Stack.Clone is shallow: later pushes on the page's stateStack do not reach this
            // visit, but the views themselves are shared.
            this.ancestors = dest.stateStack.Clone() as System.Collections.Stack;
        }
    
        /// <summary>
        /// A root visit: identity transform, level 0, and the page's DefaultLayer node as the only
        /// ancestor.
        /// </summary>
        internal PageVisit(Dalronia.Drawing.Document.Page2 dest) {
            page = dest;
            transform = new Dalronia.Drawing.AffineMatrix();
            level = new Dalronia.Drawing.Document.OutlineLevel();
            ancestors = new System.Collections.Stack();
            // The page's DefaultLayer is the only item on the stack.
            ancestors.Push(dest.DefaultLayer);
        }
        public PageVisit(Dalronia.Drawing.Document.Page2 dest, Dalronia.Drawing.AffineMatrix transform, Dalronia.Drawing.Document.OutlineLevel level, System.Collections.Stack ancestors) {
            this.page = dest;
            this.transform = transform;
            this.level = level;
            // Uses the given stack as it is, with no copy.
            this.ancestors = ancestors;
        }
        public Dalronia.Drawing.Document.Page2 TargetPage {get{
                return this.page;
            }
        }
        public Dalronia.Drawing.Document.OutlineLevel Level {get{
                return this.level;
            }
        }
        public System.Collections.Stack Ancestors {get{
                return this.ancestors;
            }
        }
        public Dalronia.Drawing.AffineMatrix Transform {get{
                return this.transform;
            }
        }

        /// <summary>
        /// Walks the Entries of state.Current depth-first and yields a VisitState per PageVisit. A
        /// visit onto another page starts a child enumerator over that page's entries, with the
        /// composed transform, and the child's states are yielded in its place. The state field
        /// must be set before the first MoveNext.
        /// </summary>
        internal class PageVisitEnumerator: IEnumerator {
            internal Dalronia.Drawing.Document.PageVisit.VisitState state;
            internal IEnumerator inner;
            internal Dalronia.Drawing.Document.PageVisit.PageVisitEnumerator child;
            internal Dalronia.Drawing.Document.PageVisit.VisitState current;
            public void Reset() {
                // Clears only inner, so the next MoveNext fetches a new enumerator over Entries.
                inner = null;
            }
            public object Current {get{
                    // While a child is active, its state is reported, which flattens nested visits
                    // into one sequence.
                    if ((child != null)) {
                        return child.Current;
                    }
                    return current;
                }
            }
            public bool MoveNext() {
                if ((inner == null)) {
                    // Created on first use because state is assigned through the field after
                    // construction.
                    inner = state.Current.Entries.GetEnumerator();
                }
                // The child is drained first. When it runs out it is dropped, and the walk
                // continues with this level's next entry.
                if ((child != null)) {
                    if (!child.MoveNext()) {
                        child = null;
                    }
                    else {
                        return true;
                    }
                }
                if (!inner.MoveNext()) {
                    return false;
                }
                // Entries are expected to hold PageVisit objects; any other entry becomes null
                // here, and reading TargetPage then throws.
                Dalronia.Drawing.Document.PageVisit t = (inner.Current as Dalronia.Drawing.Document.PageVisit);
                current = new Dalronia.Drawing.Document.PageVisit.VisitState();
                current.Page = state.Page;
                current.Visit = t;
                current.Current = state.Current;
                // The transform is cloned so that the Multiply below changes only this state's
                // matrix, not the parent's.
                current.Transform = state.Transform.Clone();
                // The state ends with Current set to the visit's target page; a child enumerator
                // then walks that page's Entries.
                current.Current = t.TargetPage;
                current.Items = (state.Items.Clone() as System.Collections.Stack);
                // Two passes keep the original order: ancestors pushed a, b, c enumerate as c, b,
                // a; pushed into tmp they enumerate as a, b, c; pushed onto Items they leave c on
                // top, as in the visit.
                System.Collections.Stack tmp = new System.Collections.Stack();
                foreach (Dalronia.Drawing.Document.IDocumentView fo in t.ancestors) {
                    tmp.Push(fo);
                }
                foreach (Dalronia.Drawing.Document.IDocumentView fo in tmp) {
                    current.Items.Push(fo);
                }
                // Compared by reference. A visit onto the page being walked is yielded as is,
                // carrying the parent's transform without multiplying in the visit's own
                // transform.
                if ((((object)(t.TargetPage)) != ((object)(state.Current)))) {
                    child = new Dalronia.Drawing.Document.PageVisit.PageVisitEnumerator();
                    current.Transform.Multiply(t.Transform);
                    child.state = current;
                    // Recursing sends control into the child branch. If the nested page has no
                    // entries, the child is dropped at once and the next entry is read, so the
                    // nested visit itself is never yielded, only the states below it.
                    return this.MoveNext();
                }
                return true;
            }
        }

        /// <summary>
        /// State for one step of the walk. Page is the root page, passed down unchanged. Current is
        /// the page whose entries are walked next, Items the stack of views, Transform the
        /// accumulated matrix and Visit the PageVisit that produced it. Copies share the Stack and
        /// matrix references.
        /// </summary>
        public struct VisitState {
            public Dalronia.Drawing.Document.Page2 Current;
            public System.Collections.Stack Items;
            public Dalronia.Drawing.AffineMatrix Transform;
            public Dalronia.Drawing.Document.PageVisit Visit;
            public Dalronia.Drawing.Document.Page2 Page;
        }
    }
}
namespace Dalronia.Drawing.Document {

    using Dalronia.Drawing.Fonts;
    using Dalronia.Core;
    /// <summary>
    /// Text parameters, each with a flag that its property setter turns on. The Set properties can
    /// clear a flag again without changing the value.
    /// </summary>
    internal class TextState {
        /// <summary>
        /// Backs CharSpacing; hasScale is its flag.
        /// </summary>
        protected double scale = 0;
        protected bool hasScale = false;
        protected double spacing = 0;
        protected bool hasSpacing = false;
        /// <summary>
        /// Backs HorizontalScale; hasOffset is its flag.
        /// </summary>
        protected double offset = 0;
        protected bool hasOffset = false;
        protected Dalronia.Drawing.Fonts.IFont font = null;
        protected bool hasFont = false;
        protected double fontSize = 0;
        protected bool hasFontSize = false;
        protected Dalronia.Drawing.Document.PageFlags fill = Dalronia.Drawing.Document.PageFlags.None;
        protected bool hasFill = false;
        protected double rise = 0;
        protected bool hasRise = false;
        /// <summary>
        /// Leading has no set flag, unlike the other text parameters.
        /// </summary>
        protected double leading = 0;
        /// <summary>
        /// Null by default. Reset, CopyFrom, GetScaledMatrix and FontMatrix all dereference it, so
        /// it must be assigned before any of them is used.
        /// </summary>
        protected Dalronia.Drawing.AffineMatrix matrix = null;

        public TextState() {
        }
        public TextState(Dalronia.Drawing.Document.TextState source) {
            CopyFrom(source);
        }
        public virtual Dalronia.Drawing.Document.TextState Clone() {
            return new Dalronia.Drawing.Document.TextState(this);
        }
        /// <summary>
        /// Each flag is copied after its value, because the property setter has just forced that
        /// flag to true. A source whose Font is unset still ends unset here. Matrix is cloned, so
        /// the two states never share a matrix.
        /// </summary>
        public virtual void CopyFrom(Dalronia.Drawing.Document.TextState source) {
            this.Font = source.Font;
            this.hasFont = source.hasFont;
            this.FontSize = source.FontSize;
            this.hasFontSize = source.hasFontSize;
            this.CharSpacing = source.CharSpacing;
            this.hasScale = source.hasScale;
            this.WordSpacing = source.WordSpacing;
            this.hasSpacing = source.hasSpacing;
            this.RenderMode = source.RenderMode;
            this.hasFill = source.hasFill;
            this.Rise = source.Rise;
            this.hasRise = source.hasRise;
            this.Leading = source.Leading;
            this.HorizontalScale = source.HorizontalScale;
            this.hasOffset = source.hasOffset;
            this.Matrix = source.Matrix.Clone();
        }
        public void Reset() {
            // Resets only the matrix; font, spacing, rise and the other parameters keep their
            // values.
            this.matrix.Reset();
        }
        public Dalronia.Drawing.AffineMatrix Matrix {get{
                return this.matrix;
            }set{
                this.matrix = value;
            }
        }
        public double WordSpacing {get{
                return this.spacing;
            }set{
                this.spacing = value;
                this.hasSpacing = true;
            }
        }
        public virtual bool WordSpacingSet {get{
                return this.hasSpacing;
            }set{
                this.hasSpacing = value;
            }
        }
        public double CharSpacing {get{
                return this.scale;
            }set{
                this.scale = value;
                this.hasScale = true;
            }
        }
        public virtual bool CharSpacingSet {get{
                return this.hasScale;
            }set{
                this.hasScale = value;
            }
        }
        public Dalronia.Drawing.Fonts.IFont Font {get{
                return this.font;
            }set{
                this.font = value;
                this.hasFont = true;
            }
        }
        public virtual bool FontSet {get{
                return this.hasFont;
            }set{
                this.hasFont = value;
            }
        }
        public double FontSize {get{
                return this.fontSize;
            }set{
                this.fontSize = value;
                this.hasFontSize = true;
            }
        }
        public virtual bool SizeSet {get{
                return this.hasFontSize;
            }set{
                this.hasFontSize = value;
            }
        }
        public double HorizontalScale {get{
                return this.offset;
            }set{
                this.offset = value;
                this.hasOffset = true;
            }
        }
        public virtual bool HorizontalScaleSet {get{
                return this.hasOffset;
            }set{
                this.hasOffset = value;
            }
        }
        public Dalronia.Drawing.Document.PageFlags RenderMode {get{
                return this.fill;
            }set{
                this.fill = value;
                this.hasFill = true;
            }
        }
        public virtual bool RenderModeSet {get{
                return this.hasFill;
            }set{
                this.hasFill = value;
            }
        }
        public double Rise {get{
                return this.rise;
            }set{
                this.rise = value;
                this.hasRise = true;
            }
        }
        /// <summary>
        /// Text leading, the distance between baselines that a move to the next line uses.
        /// </summary>
        public double Leading {get{
                return this.leading;
            }set{
                this.leading = value;
            }
        }
        public virtual bool RiseSet {get{
                return this.hasRise;
            }set{
                this.hasRise = value;
            }
        }
        /// <summary>
        /// Builds [factor·fontSize·HorizontalScale, 0, 0, factor·fontSize, 0, rise] and combines it
        /// with Matrix through AffineMatrix.Multiply, with these elements first. For factor 1, size
        /// 12, HorizontalScale 1 and rise 2, that gives [12, 0, 0, 12, 0, 2]. HorizontalScale is a
        /// plain multiplier, so its default of 0 makes the first entry 0.
        /// </summary>
        public Dalronia.Drawing.AffineMatrix GetScaledMatrix(double factor) {
            double[] elements = new double[] {
                    (factor*fontSize*offset),
                    0,
                    0,
                    (factor*fontSize),
                    0,
                    rise};
            return new Dalronia.Drawing.AffineMatrix(Dalronia.Drawing.AffineMatrix.Multiply(elements, matrix.Elements));
        }
        /// <summary>
        /// Like GetScaledMatrix with factor 1, except that HorizontalScale multiplies the fourth
        /// entry instead of the first: size 10 and HorizontalScale 0.5 give [10, 0, 0, 5, 0, rise]
        /// before Matrix is applied.
        /// </summary>
        public Dalronia.Drawing.AffineMatrix FontMatrix {get{
                double[] elements = new double[] {
                                fontSize,
                                0,
                                0,
                                (fontSize*offset),
                                0,
                                rise};
                return new Dalronia.Drawing.AffineMatrix(Dalronia.Drawing.AffineMatrix.Multiply(elements, matrix.Elements));
            }
        }
    }
}
namespace Dalronia.Drawing.Document {
    internal class VisibilityOptions {
        /// <summary>
        /// Codes stored in a VisibilityOverride: 1 forces the group visible and 0 forces it hidden.
        /// Inherited (2), or any other value, falls through to the group's own setting.
        /// </summary>
        public const byte Enabled = 1;
        public const byte Disabled = 0;
        public const byte Inherited = 2;
        /// <summary>
        /// Both flags start false, so the indexer uses Show values until one of the setters runs.
        /// After any set the two flags are always opposite.
        /// </summary>
        private bool print = false;
        private bool show = false;
        /// <summary>
        /// Keyed by group. A missing entry, or a value that is not a VisibilityOverride, falls
        /// through to the group's own flags.
        /// </summary>
        private System.Collections.Hashtable overrides = new System.Collections.Hashtable();

        public bool Print2 {get{
                return this.print;
            }set{
                // Assigns print first and then sets show to its opposite: setting Print2 to false
                // turns Show2 on.
                show = !(print = value);
            }
        }
            public bool Show2 {
                get {
                    return show;
                }
                set {
                    // Mirror of Print2: setting Show2 to false switches to print mode.
                    print = !(show = value);
                }
            }
            /// <summary>
            /// Example in print mode: an override with Print 0 gives false, Print 1 gives true, and
            /// Print 2 falls through to group.Print. Without an override the result is group.Print
            /// in print mode and group.Show otherwise.
            /// </summary>
            public bool this[Dalronia.Drawing.Document.Content.OptionalContentGroup group] {
                get {
                    Dalronia.Drawing.Document.VisibilityOptions.VisibilityOverride Pr = (overrides[group] as Dalronia.Drawing.Document.VisibilityOptions.VisibilityOverride);
                    if (Pr != null) {
                        switch (((print) 
                                    ? Pr.Print
                                    : Pr.Show)) {
                            case 1:
                                return true;
                            case 0:
                                return false;
                        }
                    }
                    if (!print) {
                        return group.Show;
                    }
                    return group.Print;
                }
            }
    
        /// <summary>
        /// Holds one code per mode, using the Enabled, Disabled and Inherited values.
        /// </summary>
        private class VisibilityOverride {
            public byte Print;
            public byte Show;
            public VisibilityOverride(byte print, byte show) {
                this.Print = print;
                this.Show = show;
            }
        }
    }
}
