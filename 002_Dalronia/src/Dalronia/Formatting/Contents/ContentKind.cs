using Dalronia.Xml;

namespace Dalronia.Formatting.Contents
{
    /// <summary>
    /// Role flags for a content node: root, leaf or placeholder. IsResolved and Node can change
    /// after creation.
    /// </summary>
    public sealed class ContentKind
    {
        internal readonly bool IsLeaf, IsRoot, IsPlaceholder;

        internal bool IsResolved;
        internal IXmlNode Node;

        public ContentKind( IXmlNode node, bool isRoot, bool isLeaf, bool isPlaceholder )
        {
            this.Node = node;
            this.IsRoot = isRoot;
            this.IsLeaf = isLeaf;
            this.IsPlaceholder = isPlaceholder;
        }

        public static ContentKind Create( bool isRoot, IXmlNode node )
        {
            // With no node, the shared Root or Leaf instance is returned. Changes to IsResolved or
            // Node on it are seen by every caller.
            if( node == null )
                return isRoot ? Root : Leaf;

            // With a node, the kind is exactly one of root or leaf, never a placeholder.
            return new ContentKind( node, isRoot, !isRoot, false );
        }

        public static readonly ContentKind Leaf = new ContentKind( null, false, true, false );
        public static readonly ContentKind Root = new ContentKind( null, true, false, false );

        /// <summary>
        /// Neither root nor leaf. Create never returns it.
        /// </summary>
        public static readonly ContentKind Placeholder = new ContentKind( null, false, false, true );

        // The names the formatters read the kind by (ContentFormatter, ReportFormatter, TableFormatter): a root is a
        // block, a leaf runs inline (Flow in the Word formatter), a placeholder stands for a float; the node is the
        // label or float source it carries, and IsResolved the flag they call Transparent.
        public static readonly ContentKind Block = Root;
        public static readonly ContentKind Inline = Leaf;
        public static readonly ContentKind Flow = Leaf;
        internal bool IsBlock { get { return IsRoot; } }
        internal bool IsBlockBreak { get { return IsRoot; } }
        internal bool IsInline { get { return IsLeaf; } }
        // The Word formatter's name for the inline flag: an inline run is laid out by an inline preset
        // (ReportFormatter.BuildLayout) and an empty paragraph has no such child (NormalizeParagraph).
        internal bool IsFloating { get { return IsLeaf; } }
        internal bool IsOutOfFlow { get { return IsPlaceholder; } }
        internal bool Transparent { get { return IsResolved; } set { IsResolved = value; } }
        internal IXmlNode Label { get { return Node; } set { Node = value; } }
        internal IXmlNode FloatSource { get { return Node; } }
        internal IXmlNode Anchor { get { return Node; } }
        internal IXmlNode Target { get { return Node; } }
        // ContentFormatter's names, the twins of gen A's ContentState (ContentLayoutBase): Default = Closed (a leaf),
        // Anonymous = Open (the wrapping paragraph), KeepChildren = IsSkipped (children attached as they are).
        public static readonly ContentKind Default = Leaf;
        public static readonly ContentKind Anonymous = Root;
        internal bool KeepChildren { get { return IsPlaceholder; } }
    }
}
