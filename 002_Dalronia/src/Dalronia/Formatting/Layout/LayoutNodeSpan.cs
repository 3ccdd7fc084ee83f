using System;
using System.Collections.Generic;

namespace Dalronia.Formatting.Layout
{
    // Represents a pair of begin and end layout nodes.
    internal class LayoutNodeSpan
    {
        internal LayoutNode.ElementBase Element;
        internal LayoutNode Begin;
        internal LayoutNode End;
        internal Index Parent;
        /// <summary>
        /// Children is never set by the constructor and stays null until assigned.
        /// </summary>
        public List<LayoutNodeSpan> Children;

        // Initializes the element, the begin and end nodes and the parent index.
        public LayoutNodeSpan(LayoutNode.ElementBase element, LayoutNode begin, LayoutNode end, Index parent)
        {
            this.Element = element;
            End = end;
            Begin = begin;
            Parent = parent;
        }

        /// <summary>
        /// An x marks the span boundary; a missing begin or end node is printed without brackets,
        /// e.g. "x[e]" when Begin is null.
        /// </summary>
        public override string ToString()
        {
            if (Begin == null)
                return string.Format("x[{0}]", End);
            if (End == null)
                return string.Format("[{0}]x", Begin);
            return string.Format("[{0}]x[{1}]", Begin, End);
        }
    }
}
