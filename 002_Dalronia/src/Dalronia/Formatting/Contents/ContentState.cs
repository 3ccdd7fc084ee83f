using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Contents
{
    /// <summary>
    /// Open, closed or skipped state of a content node. States without a node use the shared
    /// instances.
    /// </summary>
    internal sealed class ContentState
    {
        public ContentState(IXmlNode node, bool isOpen, bool isClosed, bool isSkipped)
        {
            this.Node = node;
            this.IsOpen = isOpen;
            this.IsClosed = isClosed;
            this.IsSkipped = isSkipped;
        }

        internal readonly bool IsClosed;
        internal readonly bool IsOpen;
        internal readonly bool IsSkipped;
        /// <summary>
        /// The only flag that can change after construction.
        /// </summary>
        internal bool IsHandled;
        internal IXmlNode Node;

        public static ContentState Create(bool isOpen, IXmlNode node)
        {
            // A null node gives the shared Open or Closed instance, so its IsHandled and Node are
            // shared by every caller.
            if (node == null)
                return isOpen ? Open : Closed;
            return new ContentState(node, isOpen, !isOpen, false);
        }

        public static readonly ContentState Closed = new ContentState(null, false, true, false);
        public static readonly ContentState Open = new ContentState(null, true, false, false);
        public static readonly ContentState Skipped = new ContentState(null, false, false, true);

        // The names the Word layout reads the state by, as its gen B twin ContentKind(node, isRoot, isLeaf,
        // isPlaceholder) is read: the anchor is the node (ContentKind.Anchor), a positioned (floating)
        // element is the skipped one (ContentKind.IsOutOfFlow = IsPlaceholder).
        internal IXmlNode Anchor { get { return Node; } }
        internal bool Positioned { get { return IsSkipped; } }
        // The gen A Word layout's names (FormatElement.FinishProcessing/Prepare), twins of gen B ContentKind.IsFloating/Anchor that
        // ContentBlock reads at the same steps: a group that takes its children as they are (the skipped state) and its node.
        internal bool AcceptsChildren { get { return IsSkipped; } }
        internal IXmlNode Template { get { return Node; } }
        // The Word section formatter's name for the same floating flag (SectionFormatter.9 GetBorders/GetCellBorders,
        // twin ReportFormatter.GetBorder 3018/3413: `element.SourceNode == null && element.Options.IsFloating`).
        internal bool IsGenerated { get { return IsSkipped; } }
    }
}
