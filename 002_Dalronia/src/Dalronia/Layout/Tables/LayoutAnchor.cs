/*
 * Holds one anchored item for layout: a left and top position, a span from a starting column and
 * row to an ending column and row, and an XML content node, all fixed at construction. Width and
 * height can still be changed afterwards through the Width and Height setters.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.Layout.Tables {
    class LayoutAnchor {
        readonly Double left;
        readonly Double top;
        /// <summary>
        /// Width and height are the only fields that aren't readonly, so an anchor can be resized
        /// while its position, cell span and content stay as they were built.
        /// </summary>
        Double width;
        Double height;
        readonly Int32 fromColumn;
        readonly Int32 fromRow;
        readonly Int32 toColumn;
        readonly Int32 toRow;
        readonly XmlNode content;
        public LayoutAnchor(Double left, Double top, Double width, Double height, Int32 fromColumn, Int32 fromRow, Int32 toColumn, Int32 toRow, XmlNode content) {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
            this.fromColumn = fromColumn;
            this.fromRow = fromRow;
            this.toColumn = toColumn;
            this.toRow = toRow;
            this.content = content;
        }

        public Double Left { get { return left; } }
        public Double Top { get { return top; } }
        public Int32 FromColumn { get { return fromColumn; } }
        public Int32 FromRow { get { return fromRow; } }
        public Int32 ToColumn { get { return toColumn; } }
        public Int32 ToRow { get { return toRow; } }
        public XmlNode Content { get { return content; } }
        public Double Width { get { return width; } set { width = value; } }
        public Double Height { get { return height; } set { height = value; } }
    }
}
