namespace Dalronia.Formatting.Layout {
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using Coordinate = Dalronia.Formatting.LengthConstraint;
	using RangeUtil = Dalronia.TextData;
	using FillMode2 = Dalronia.Xml.Styles.BackgroundRepeatMode;
	using Highlight2 = Dalronia.Formatting.BorderLinePainter;
    using System;
    using System.Collections.Generic;
    using Dalronia.Publisher;
    using Dalronia.Formatting.Contents;
    using Dalronia.Collections;
    using Dalronia.Formatting.Contents.Positions;
    using Dalronia.Text;

    /// <summary>
    /// Typed key for layout data. Equality uses the exact runtime type and the token. The
    /// Inheritable and Transient flags play no part in it.
    /// </summary>
    public class DataKey : IEquatable<DataKey> {
        internal readonly ElementProperty Token;
        internal readonly bool Inheritable;
        internal readonly bool Transient;

        /// <summary>
        /// Private, so Key&lt;T&gt; is the only subclass and every instance is a Key&lt;T&gt;.
        /// </summary>
        private DataKey(ElementProperty token, bool inheritable, bool transient) {
            this.Token = token;
            this.Transient = transient;
            this.Inheritable = inheritable;
        }

        /// <summary>
        /// A copy of a layout element (CellLayout's copy constructor) takes the data of the
        /// inheritable keys; the value of the transient key is cloned, not shared.
        /// </summary>
        internal bool IsCopied { get { return Inheritable; } }
        internal bool IsCloneable { get { return Transient; } }

        /// <summary>
        /// ReferenceEquals on the types demands an exact match. Keys that share a token but differ
        /// in T never compare equal.
        /// </summary>
        public bool Equals(DataKey other) {
            return other != null && 
                   ReferenceEquals(other.GetType(), GetType()) &&
                   Token == other.Token; 
        }
        public override bool Equals(object obj) {
            return Equals(obj as DataKey);
        }
        /// <summary>
        /// The hash is the token alone. Keys that share a token share a hash and are told apart
        /// only by Equals.
        /// </summary>
        public override int GetHashCode() {
            return (int)Token;
        }
        /// <summary>
        /// Shares the TextAlignment token with the TextAlignment key below. The differing T keeps
        /// the two distinct.
        /// </summary>
        internal static readonly Key<SideMap<Interval>> ChildNodes = new Key<SideMap<Interval>>(ElementProperty.
            TextAlignment, true, false);
        internal static readonly Key<FillMode2> Mode = new Key<FillMode2>(ElementProperty.Mode,
            false, false);
        public static readonly Key<Dalronia.Text.TextBuffer> TextStyle = new Key<Dalronia.Text.TextBuffer>(ElementProperty.TextStyle,
            true, false);
        public static readonly Key<CellLayout.CellPlacement> Fill = new Key<CellLayout.CellPlacement>(ElementProperty.
            Fill, true, false);
        public static readonly Key<bool> AutoSize = new Key<bool>(ElementProperty.AutoSize, true,
            false);
        public static readonly Key<StageStack> Margin = new Key<StageStack>(ElementProperty.Margin, false,
            false);
        /// <summary>
        /// Overrides, Wrapping and LinesByRow all use the Wrapping token and differ only in T. A
        /// new key with the same token and the same T would equal one of them.
        /// </summary>
        public static readonly Key<Dictionary<int, LayoutContent>> Overrides =
            new Key<Dictionary<int, LayoutContent>>(ElementProperty.Wrapping, false, false);
        public static readonly Key<bool> Wrapping = new Key<bool>(ElementProperty.Wrapping, false,
            false);
        public static readonly Key<ChainedDictionary<int, List<CellLayout.ContentSlot>>> LinesByRow = new Key<ChainedDictionary<int,
            List<CellLayout.ContentSlot>>>(ElementProperty.Wrapping, false, false);
        public static readonly Key<Position> Position = new Key<Position>(ElementProperty.Position,
            true, false);
        public static readonly Key<List<CellLayout>> Children = new Key<List<CellLayout>>(ElementProperty.Children, false,
            false);
        public static readonly Key<Highlight2> Spacing = new Key<Highlight2>(ElementProperty.Spacing, false,
            false);
        public static readonly Key<Dalronia.Vector> Anchor = new Key<Dalronia.Vector>(ElementProperty.Anchor, false,
            false);
        internal static readonly Key<Alignment> TextAlignment = new Key<Alignment>(ElementProperty.
            TextAlignment, false, false);
        internal static readonly Key<CellLayout.AxisLayout> Direction = new Key<CellLayout.AxisLayout>(
            ElementProperty.Direction, true, false);
        public static readonly Key<bool> Visible = new Key<bool>(ElementProperty.Visible, false, false);
        public static readonly Key<RangeUtil> Padding = new Key<RangeUtil>(ElementProperty.Padding, true, false);
        public static readonly Key<RangeUtil> Border = new Key<RangeUtil>(ElementProperty.Border, true, false);
        public static readonly Key<Dalronia.Text.TextSpan> Font = new Key<Dalronia.Text.TextSpan>(ElementProperty.Font, true, false);
        /// <summary>
        /// This is the only key here marked transient.
        /// </summary>
        internal static readonly Key<CellLayout.TextSpan> Justification = new Key<CellLayout.TextSpan>(ElementProperty.Justification, true, true);
        internal static readonly Key<Coordinate> Extent = new Key<Coordinate>(ElementProperty.Extent, false, false);
        /// <summary>
        /// Uses the RenderState token, not a Metrics one.
        /// </summary>
        internal static readonly Key<CellLayout.LayoutPass> Metrics = new Key<CellLayout.LayoutPass>(ElementProperty.RenderState, false, false);
        internal static readonly Key<Position> Offset = new Key<Position>(ElementProperty.Offset, false, false);
        internal static readonly Key<Alignment> LineAlignment = new Key<Alignment>(ElementProperty.LineAlignment, false, false);
        internal static readonly Key<RangeUtil> Tabs = new Key<RangeUtil>(ElementProperty.Tabs, false, false);
        internal static readonly Key<int> Columns = new Key<int>(ElementProperty.Columns, false, false);
        /// <summary>
        /// The text block's horizontal scale (w:w / 100): the report formatter writes it as a double
        /// and the line formatter reads it under HorizontalScale (CellLayout.TextFlow), so it is one double
        /// key; the page number of a page cell is the PageNumber key below.
        /// </summary>
        internal static readonly Key<double> Scale = new Key<double>(ElementProperty.Scale, true, false);
        internal static readonly Key<CellLayout.Behavior2> Clip = new Key<CellLayout.Behavior2>(ElementProperty.Clip, false, false);
        internal static readonly Key<CellLayout> Owner = new Key<CellLayout>(ElementProperty.Owner, false, false);
        public static readonly Key<double> Height =
            new Key<double>(ElementProperty.Height, true, false);
        public static readonly Key<double> Leading =
            new Key<double>(ElementProperty.Leading, false, false);
        public static readonly Key<Dalronia.Formatting.Contents.Positions.Position> StartPosition =
            new Key<Dalronia.Formatting.Contents.Positions.Position>(ElementProperty.StartPosition, false, false);
        public static readonly Key<double> MaxExtentKey = new Key<double>(ElementProperty.MaxExtent, false, false);
        public static readonly Key<bool> Measured = new Key<bool>(ElementProperty.Measured, false, false);
        public static readonly Key<bool> OverflowFlag = new Key<bool>(ElementProperty.Overflow, false, false);
        public static readonly Key<double> ZoomFactor = new Key<double>(ElementProperty.Zoom, true, false);
        internal static readonly Key<RangeUtil> LineSpacing = new Key<RangeUtil>(ElementProperty.LineSpacing, false, false);
        internal static readonly Key<RangeUtil> SpaceSpacing = new Key<RangeUtil>(ElementProperty.SpaceSpacing, true, false);
        internal static readonly Key<RangeUtil> HyphenSpacing = new Key<RangeUtil>(ElementProperty.HyphenSpacing, true, false);
        internal static readonly Key<double> HorizontalScale = Scale;

        /// <summary>
        /// The names the layout reads some keys by (CellProperty is this table under another name):
        /// each is the one key above of the same value type, so data stored under one name is read
        /// under the other.
        /// </summary>
        internal static readonly Key<SideMap<Interval>> AxisValues = ChildNodes;
        public static readonly Key<StageStack> Constraint = Margin;
        internal static readonly Key<CellLayout.AxisLayout> AxisLayoutKey = Direction;
        internal static readonly Key<CellLayout.AxisLayout> Axes = Direction;
        public static readonly Key<CellLayout.CellPlacement> CellSpec = Fill;
        internal static readonly Key<CellLayout.TextSpan> CurrentLine = Justification;
        public static readonly Key<Dalronia.Text.TextSpan> HyphenCache = Font;
        public static readonly Key<Highlight2> BorderLinePainter = Spacing;
        public static readonly Key<Dictionary<int, LayoutContent>> LineOffsets = Overrides;
        public static readonly Key<ChainedDictionary<int, List<CellLayout.ContentSlot>>> PendingSlots = LinesByRow;
        public static readonly Key<ChainedDictionary<int, List<CellLayout.ContentSlot>>> ContentSlots = LinesByRow;
        internal static readonly Key<Alignment> AlignmentKey = TextAlignment;
        public static readonly Key<Dalronia.Text.TextBuffer> Buffer = TextStyle;
        internal static readonly Key<Dalronia.Publisher.PageNumber> PageNumber = new Key<Dalronia.Publisher.PageNumber>(ElementProperty.Scale, true, false);
        /// <summary>
        /// The region a Word block stands in (its content's kind: before, after or fill), as the
        /// report formatter sets it on the block it builds and the block sets and reads it again
        /// (ContentBlock.Placement reads it as Alignment); copies keep it, as gen A's twin
        /// DataKeys.DockProperty. It shares the Position token; the differing T keeps it apart from
        /// the Position key.
        /// </summary>
        internal static readonly Key<Dalronia.Edges> Alignment = new Key<Dalronia.Edges>(ElementProperty.Position, true, false);

        /// <summary>
        /// T gives the value type, and the closed generic type is part of the key's identity.
        /// </summary>
        public class Key<T> : DataKey {
            internal Key(ElementProperty token, bool inheritable, bool transient) : 
                base(token, inheritable, transient) {}
        }
    }
}
