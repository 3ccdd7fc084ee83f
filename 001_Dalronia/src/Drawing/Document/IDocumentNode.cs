/*
 * Declares the document model node, with its DocumentContext, source, child lists and property
 * tables. It also declares a view that places a node with bounds, an affine layout, a z-order and
 * a visibility rule. Page flags and a named page position are declared alongside.
 */
using System;
using System.Collections;

namespace Dalronia.Drawing.Document {

    internal interface IDocumentNode {
        DocumentContext Document { get; }
        Dalronia.Core.Source Source { get; }
        string Name { get; set; }
        IList Items { get; }
        IDictionary Properties { get; }
        Hashtable Attributes { get; }
        ArrayList Children { get; }
        Bookmark Context { get; }
    }

    [Flags]
    internal enum PageFlags {
        None = 0,
        Left = 1,
        Right = 2,
        Center = 4,
        /// <summary>
        /// Horizontal is Right | Center (2 + 4), and All adds Left to make 7.
        /// </summary>
        Horizontal = 6,
        All = 7,
        Bordered = 8,
        Shaded = 16,
        /// <summary>
        /// Framed is Bordered | Shaded (8 + 16).
        /// </summary>
        Framed = 24,
        Hidden = 32,
        /// <summary>
        /// Mixed is 11, which is Left | Right | Bordered (1 + 2 + 8).
        /// </summary>
        Mixed = 11,
        /// <summary>
        /// Path painting names of bits above, as the PDF writer paints them: Stroke "S", Fill
        /// "f", Close "h".
        /// </summary>
        Stroke = Left,
        Fill = Right,
        /// <summary>
        /// NonZeroFill has the same value as Fill, so the two cannot be told apart at run time.
        /// </summary>
        NonZeroFill = Right,
        EvenOddFill = Center,
        Close = Hidden,
    }

    /// <summary>
    /// Pairs a position rectangle with its page and a name.
    /// </summary>
    internal struct PageLocation {
        public Dalronia.Core.Rectangle2 Position;
        public PageBase Page;
        public string Name;
    }

    internal interface IDocumentView {
        IDocumentNode Node { get; }
        Page2 Renderer { get; }
        Dalronia.Core.Rectangle2 Bounds { get; }
        AffineMatrix Layout { get; }
        OutlineLevel Style { get; }
        Dalronia.Drawing.Document.Content.IVisibilityRule Visibility { get; }
        IList Elements { get; }
        int ZOrder { get; }
        bool ApplyChange(bool force);
    }
}
