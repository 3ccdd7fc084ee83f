/*
 * Two positions for the layout walk: a two-state leaf position for an element without children,
 * and a container position that also carries a text line and its index. A leaf moves from before
 * to after its element only through MoveTo(null), MarkAtEnd or copying another leaf's state, and
 * it accepts only leaves of its own element, throwing otherwise. Next and InsertBefore always
 * throw, since a leaf has no children to walk or skip. The line position reuses
 * ContainerPosition's child walk and copy rules and adds its own two fields.
 */
using Dalronia.Formatting.Layout;
using Dalronia.Text;
using Dalronia.Xml;
using System;
using System.Collections.Generic;
using Dalronia.Formatting;
namespace Dalronia.Formatting.Contents.Positions
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    /// <summary>
    /// Position inside a node without children. It has just two states, before and after the node.
    /// </summary>
    internal class LeafContentPosition : Fo.ContentPosition
    {
        /// <summary>
        /// False before the element is laid out and true after it; every query reads this one flag.
        /// </summary>
        private bool atEnd;
        public LeafContentPosition(ContentElement element)
            : base(element)
        {
        }
        /// <summary>
        /// True only when this position is before the other one, where a null or non-leaf other
        /// counts as "end". Comparing leaves of different elements throws.
        /// </summary>
        public override bool HasContentAhead(Fo.ContentPosition other)
        {
            var leaf = other as LeafContentPosition;
            if (leaf != null && !object.ReferenceEquals(leaf.Element, Element))
            {
                throw new ArgumentException("Invalid position.");
            }
            // Example: this leaf not at end against a leaf at end gives true; against a leaf also
            // not at end it gives false; against null it gives true.
            return !atEnd && (leaf == null || leaf.atEnd);
        }
        public override bool IsAtEnd
        {
            get
            {
                return atEnd;
            }
        }
        public override bool IsAtStart
        {
            get
            {
                // A leaf is laid out whole or not at all, so having started means having finished.
                return atEnd;
            }
        }
        public override void MoveTo(Fo.ContentPosition position)
        {
            // A null position means "at end".
            if (position == null)
            {
                atEnd = true;
            }
            else
            {
                var leaf = position as LeafContentPosition;
                if (leaf == null || !object.ReferenceEquals(leaf.Element, Element))
                {
                    throw new ArgumentException("Invalid position.");
                }
                // Only the flag is taken, because the element was checked above to be the same
                // one.
                atEnd = leaf.atEnd;
            }
        }
        public override Fo.ContentPosition Next(Fo.ContentPosition other, out Fo.ContentPosition child, ContextState state)
        {
            throw new InvalidOperationException("Leaf elements can not iterate children.");
        }
        public override Fo.ContentPosition Clone()
        {
            // The copy keeps the flag, so advancing it leaves this leaf as it is.
            return new LeafContentPosition(Element)
            {
                atEnd = atEnd,
            };
        }
        public override void InsertBefore(Fo.ContentPosition other)
        {
            throw new InvalidOperationException("Leaf elements can not skip chilren.");
        }
        /// <summary>
        /// Has the same effect as MoveTo(null).
        /// </summary>
        public void MarkAtEnd()
        {
            atEnd = true;
        }
        public override string ToString()
        {
            if (Element != null)
            {
                return string.Format("LeafCP: {0}", Element);
            }
            return string.Format("LeafContentPosition");
        }
    }

    /// <summary>
    /// Container position that also carries the built text line and its index.
    /// </summary>
    internal class LineContentPosition : ContainerPosition
    {
        internal int lineIndex;
        public readonly TextLine Line;
        protected LineContentPosition(LineContentPosition source)
            : base(source)
        {
            lineIndex = source.lineIndex;
            Line = source.Line;
        }
        public LineContentPosition(ContentElement element, List<ContentElement> children, int lineIndex, TextLine line)
            : base(element, children)
        {
            this.lineIndex = lineIndex;
            this.Line = line;
            // A single child of Unknown kind is treated as having no children.
            if (children != null && children.Count == 1 && children[0].Kind == ContentKind.Unknown)
            {
                // With the shared empty list, the inherited IsAtEnd and IsAtStart read the flag
                // set by MoveTo(null) rather than an index.
                this.Children = EmptyChildren;
            }
        }
        public override Fo.ContentPosition Clone()
        {
            return new LineContentPosition(this);
        }
        public int LineIndex
        {
            get
            {
                return lineIndex;
            }
        }
        public override string ToString()
        {
            return string.Format("LineCP:{0}:'{1}'", lineIndex, Line);
        }
    }
}
