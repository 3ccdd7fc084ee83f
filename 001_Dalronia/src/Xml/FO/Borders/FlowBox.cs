/*
 * Describes a box by four edge distances from a reference point, readable in flow-relative terms
 * (CrossStart, CrossEnd, Start, End) and in physical terms (Left, Right, Top, Bottom); a writing
 * mode decides how the two sets map. StoredBox subclasses keep the four flow-relative values in
 * fields: DirectBox maps them straight onto physical sides for RightUp, and OrientedBox picks the
 * mapping from its orientation's start and end directions. AreaTracker stores no edges; it shows
 * another box turned by 90, 180 or 270 degrees, reading and writing through to it, and derives its
 * flow-relative edges from the turned physical ones. The Create factories pick DirectBox for
 * RightUp and OrientedBox otherwise, and the extents and GetBoundsAt use only the abstract
 * properties, so they serve every subclass.
 */
using Dalronia.Core;
using System;
using Dalronia.Xml.FO.Formatting;
namespace Dalronia.Xml.FO.Borders {
    /// <summary>
    /// Extents are sums of two opposite edges, so each edge is a distance from a shared reference
    /// point rather than a coordinate.
    /// </summary>
    internal abstract class FlowBox : System.ICloneable {
        public abstract double CrossStart { get; set; }
        public abstract double CrossEnd { get; set; }
        public abstract double Start { get; set; }
        public abstract double End { get; set; }
        public abstract double Left { get; set; }
        public abstract double Right { get; set; }
        public abstract double Top { get; set; }
        public abstract double Bottom { get; set; }
        public abstract Dalronia.Core.Orientation WritingMode { get; }
        public abstract FlowBox Clone();
        public abstract FlowBox Clone(Dalronia.Core.Orientation orientation);
        public abstract FlowBox Clone(Dalronia.Core.Orientation orientation, int angle);
        /// <summary>
        /// Maps a SideKind to a flow-relative edge: Backward to CrossStart, AfterEdge to CrossEnd,
        /// Start and End to themselves. Any other side reads as NaN, and a write to it is ignored.
        /// </summary>
        public double this[Dalronia.Core.SideKind side] {
            get {
                switch (side) {
                    case Dalronia.Core.SideKind.Backward: return CrossStart;
                    case Dalronia.Core.SideKind.AfterEdge: return CrossEnd;
                    case Dalronia.Core.SideKind.Start: return Start;
                    case Dalronia.Core.SideKind.End: return End;
                    default: return double.NaN;
                }
            }
            set {
                switch (side) {
                    case Dalronia.Core.SideKind.Backward: CrossStart = value; break;
                    case Dalronia.Core.SideKind.AfterEdge: CrossEnd = value; break;
                    case Dalronia.Core.SideKind.Start: Start = value; break;
                    case Dalronia.Core.SideKind.End: End = value; break;
                }
            }
        }
		/// <summary>
		/// Length along the main axis; ExpandableSpan.LimitedSpan compares it with its limit.
		/// </summary>
		public double MainExtent {
			get {
				return Start + End;
			}
		}
        /// <summary>
        /// Cross extent for AfterEdge or Backward, main extent for every other side, including
        /// sides the indexer reads as NaN.
        /// </summary>
        public double GetExtent(Dalronia.Core.SideKind side) {
            switch(side) {
                case Dalronia.Core.SideKind.AfterEdge:
                case Dalronia.Core.SideKind.Backward: return CrossStart + CrossEnd;
                default: return Start + End;
            }
        }
		public double CrossExtent
		{
			get
			{
				return CrossStart + CrossEnd;
			}
		}
        /// <summary>
        /// Physical width and height; they do not depend on writing mode because each subclass
        /// already maps Left, Right, Top and Bottom.
        /// </summary>
        public double Width {
            get {
                return Left + Right;
            }
        }
        public double Height {
            get {
                return Top + Bottom;
            }
        }
        /// <summary>
        /// RightUp gets a DirectBox, whose physical sides equal its flow sides; every other
        /// orientation gets an OrientedBox that maps them.
        /// </summary>
        public static FlowBox Create(Dalronia.Core.Orientation orientation) {
            if (orientation == Dalronia.Core.Orientation.RightUp)
                return new StoredBox.DirectBox();
            else
                return new StoredBox.OrientedBox(orientation);
        }
        /// <summary>
        /// Values are stored as given in flow-relative terms; which physical side each becomes
        /// depends on the orientation.
        /// </summary>
        public static FlowBox Create(Dalronia.Core.Orientation orientation, double crossStart, double crossEnd, double start, double end) {
            if (orientation == Dalronia.Core.Orientation.RightUp)
                return new StoredBox.DirectBox(crossStart, crossEnd, start, end);
            else
                return new StoredBox.OrientedBox(crossStart, crossEnd, start, end, orientation);
        }
        /// <summary>
        /// Argument order is bottom before top. Values go through the physical setters, so they
        /// land on whichever flow-relative fields the orientation maps them to.
        /// </summary>
        public static FlowBox Create(double left, double right, double bottom, double top, Dalronia.Core.Orientation orientation) {
            FlowBox box = Create(orientation); box.Left = left; box.Right = right; box.Top = top; box.Bottom = bottom; return box;
        }
        /// <summary>
        /// Places the box's reference point at point, subtracting Left and Bottom and adding Right
        /// and Top: e.g. point (10, 20) with Left 3, Right 7, Bottom 2, Top 5 gives X from 7 to 17
        /// and Y from 18 to 25.
        /// </summary>
        public virtual Dalronia.Core.Rectangle2 GetBoundsAt(Dalronia.Core.Point2D point) {
            return new Dalronia.Core.Rectangle2(point.X - this.Left, point.Y - this.Bottom, point.X + this.Right, point.Y + this.Top);
        }
        /// <summary>
        /// Explicit ICloneable implementation that forwards to the typed Clone, so callers through
        /// the interface get the same result.
        /// </summary>
        object System.ICloneable.Clone() {
            return this.Clone();
        }
        protected FlowBox() {
        }
        /// <summary>
        /// Holds the four flow-relative values in fields; subclasses supply WritingMode, the
        /// physical mapping and Clone().
        /// </summary>
        internal abstract class StoredBox : FlowBox {
            protected double storedCrossStart;
            protected double storedCrossEnd;
            protected double storedStart;
            protected double storedEnd;
            protected StoredBox() {
                
            }
            protected StoredBox(double crossStart, double crossEnd, double start, double end) {
                storedCrossStart = crossStart; storedCrossEnd = crossEnd; storedStart = start; storedEnd = end;
            }
            public override double CrossStart {
                get {
                    return storedCrossStart;
                }
                set {
                    storedCrossStart = value;
                }
            }
            public override double CrossEnd {
                get {
                    return storedCrossEnd;
                }
                set {
                    storedCrossEnd = value;
                }
            }
            public override double Start {
                get {
                    return storedStart;
                }
                set {
                    storedStart = value;
                }
            }
            public override double End {
                get {
                    return storedEnd;
                }
                set {
                    storedEnd = value;
                }
            }
            /// <summary>
            /// With the same writing mode this returns the instance itself, not a copy, so writes
            /// to the result change this box. Otherwise a box of the new orientation receives the
            /// physical sides, keeping the shape on the page while the new mapping reassigns the
            /// flow-relative values.
            /// </summary>
            public override FlowBox Clone(Dalronia.Core.Orientation orientation) {
                if (orientation == WritingMode) return this;
                FlowBox box = Create(orientation);
                box.Left = this.Left; box.Right = this.Right; box.Top = this.Top; box.Bottom = this.Bottom;
                return box;
            }
            /// <summary>
            /// Any multiple of 360 falls back to the orientation-only clone; negative multiples
            /// count too, since C# remainder keeps the sign and gives 0. Other angles are reduced
            /// by (angle + 360) % 360; only 90, 180 and 270 are handled, and anything else, such as
            /// 45 or -450, returns null.
            /// </summary>
            public override FlowBox Clone(Dalronia.Core.Orientation orientation, int angle) {
                if (angle % 360 == 0)
                    return Clone(orientation);

                FlowBox t = Create(orientation);
                switch ((angle + 360) % 360) {
                    // A quarter turn moves each side one step: the new Left takes the old Top, and
                    // so on. E.g. Left 1, Top 2, Right 3, Bottom 4 become Left 2, Top 3, Right 4,
                    // Bottom 1.
                    case 90:
                        t.Left = Top;
                        t.Top = Right;
                        t.Right = Bottom;
                        t.Bottom = Left;
                        break;
                    // A half turn swaps opposite sides.
                    case 180:
                        t.Left = Right;
                        t.Top = Bottom;
                        t.Right = Left;
                        t.Bottom = Top;
                        break;
                    case 270:
                        t.Left = Bottom;
                        t.Top = Left;
                        t.Right = Top;
                        t.Bottom = Right;
                        break;
                    default:
                        return null;
                }
                return t;
            }
            /// <summary>
            /// Box for the RightUp writing mode: Left and Right are Start and End, Top and Bottom
            /// are CrossStart and CrossEnd.
            /// </summary>
            internal class DirectBox : FlowBox.StoredBox {
                public DirectBox() {
                }
                public DirectBox(double crossStart, double crossEnd, double start, double end) : base(crossStart, crossEnd, start, end) {
                }
                #region FlowBox Members

                public override Dalronia.Core.Orientation WritingMode {
                    get {
                        return Orientation.RightUp;
                    }
                }
                
                public override double Left {
                    get {
                        return this.Start;
                    }
                    set {
                        this.Start = value;
                    }
                }
                public override double Right {
                    get {
                        return this.End;
                    }
                    set {
                        End = value;
                    }
                }
                public override double Top {
                    get {
                        return this.CrossStart;
                    }
                    set {
                        CrossStart = value;
                    }
                }
                public override double Bottom {
                    get {
                        return CrossEnd;
                    }
                    set {
                        CrossEnd = value;
                    }
                }
                #endregion
                #region ICloneable Members

                /// <summary>
                /// Returns a new DirectBox holding the four stored values, so later changes to
                /// either box do not affect the other.
                /// </summary>
                public override FlowBox Clone() {
                    return new DirectBox(CrossStart, CrossEnd, Start, End);
                }
                #endregion
            }
            /// <summary>
            /// Box for any writing mode; each physical side is resolved from the orientation on
            /// every access, while the stored fields stay flow-relative.
            /// </summary>
            internal class OrientedBox : FlowBox.StoredBox {
                private Dalronia.Core.Orientation orientation;
                public OrientedBox(Dalronia.Core.Orientation orientation) {
                    this.orientation = orientation;
                }
                public OrientedBox(double crossStart, double crossEnd, double start, double end, Dalronia.Core.Orientation orientation) : base(crossStart, crossEnd, start, end) {
                    this.orientation = orientation;
                }
                #region FlowBox Members

                public override Dalronia.Core.Orientation WritingMode {
                    get {
                        return orientation;
                    }
                }
                /// <summary>
                /// If EndDirection is Right2 or Left2, Left is a cross edge: CrossStart for Right2,
                /// CrossEnd for Left2. Otherwise Left lies on the main axis: Start when
                /// StartDirection is Right2, End for any other StartDirection. The setter follows
                /// the same branches.
                /// </summary>
                public override double Left {
                    get {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Right2) {
                            return CrossStart;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Left2) {
                            return CrossEnd;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Right2) {
                            return this.Start;
                        }
                        else {
                            return this.End;
                        }
                    }
                    set {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Right2) {
                            CrossStart = value;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Left2) {
                            CrossEnd = value;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Right2) {
                            this.Start = value;
                        }
                        else {
                            this.End = value;
                        }
                    }
                }
                /// <summary>
                /// Takes the field opposite to Left in each branch, so Width always adds two
                /// different stored values.
                /// </summary>
                public override double Right {
                    get {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Right2) {
                            return CrossEnd;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Left2) {
                            return CrossStart;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Right2) {
                            return this.End;
                        }
                        else {
                            return this.Start;
                        }
                    }
                    set {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Right2) {
                            CrossEnd = value;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Left2) {
                            CrossStart = value;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Right2) {
                            End = value;
                        }
                        else {
                            Start = value;
                        }
                    }
                }
                /// <summary>
                /// Same scheme on the vertical axis: an EndDirection of Up or Down makes Top a
                /// cross edge (CrossStart for Up, CrossEnd for Down). Otherwise Top is Start when
                /// StartDirection is Up and End for anything else.
                /// </summary>
                public override double Top {
                    get {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Up) {
                            return CrossStart;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Down) {
                            return CrossEnd;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Up) {
                            return this.Start;
                        }
                        else {
                            return this.End;
                        }
                    }
                    set {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Up) {
                            CrossStart = value;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Down) {
                            CrossEnd = value;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Up) {
                            this.Start = value;
                        }
                        else {
                            this.End = value;
                        }
                    }
                }
                /// <summary>
                /// Takes the field opposite to Top in each branch.
                /// </summary>
                public override double Bottom {
                    get {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Up) {
                            return CrossEnd;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Down) {
                            return CrossStart;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Up) {
                            return this.End;
                        }
                        else {
                            return this.Start;
                        }
                    }
                    set {
                        if (orientation.EndDirection == Dalronia.Core.FlowDirection.Up) {
                            CrossEnd = value;
                        }
                        else if (orientation.EndDirection == Dalronia.Core.FlowDirection.Down) {
                            CrossStart = value;
                        }
                        else if (orientation.StartDirection == Dalronia.Core.FlowDirection.Up) {
                            this.End = value;
                        }
                        else {
                            this.Start = value;
                        }
                    }
                }
                #endregion
                #region ICloneable Members
                /// <summary>
                /// Copies the four values and the orientation into a new OrientedBox.
                /// </summary>
                public override FlowBox Clone() {
                    return new OrientedBox(CrossStart, CrossEnd, Start, End, orientation);
                }
                #endregion
            }
        }
        /// <summary>
        /// Rotated view over another box: physical sides are read from and written to inner, turned
        /// by the angle in ChildCount. Flow-relative edges are derived from those turned sides
        /// using this tracker's own orientation. Only the orientation, the angle and the reference
        /// to inner are kept here.
        /// </summary>
        internal class AreaTracker : FlowBox {
            private Dalronia.Core.Orientation orientation;
            internal int ChildCount;
            /// <summary>
            /// Reduces angle to 0..359 and stores it in ChildCount: e.g. -90 becomes 270 and 450
            /// becomes 90. The box is kept by reference, not copied, so changes made through either
            /// object show in both.
            /// </summary>
            public AreaTracker(Dalronia.Core.Orientation orientation, int angle, FlowBox box) {
                for (; angle < 0; angle += 360) ;
                angle %= 360;
                this.orientation = orientation;
                ChildCount = angle;
                inner = box;
            }
            /// <summary>
            /// Replaces the wrapped box; every property reads the new one from then on.
            /// </summary>
            internal void SetInner(FlowBox box) {
                inner = box;
            }
            private FlowBox inner;
            #region FlowBox Members

            public override Dalronia.Core.Orientation WritingMode {
                get { return orientation; }
            }

            /// <summary>
            /// For 90 the view's Left is inner's Top, the same turn as the 90 case of
            /// StoredBox.Clone(orientation, angle). Any angle other than 90, 180 or 270, such as
            /// 45, reads the side unturned.
            /// </summary>
            public override double Left {
                get {
                    switch (ChildCount) {
                        case 90: return inner.Top;
                        case 180: return inner.Right;
                        case 270: return inner.Bottom;
                        default: return inner.Left;
                    }
                }
                set {
                    switch (ChildCount) {
                        case 90: inner.Top = value; return;
                        case 180: inner.Right = value; return;
                        case 270: inner.Bottom = value; return;
                        default: inner.Left = value; return;
                    }
                }
            }

            public override double Top {
                get {
                    switch (ChildCount) {
                        case 90: return inner.Right;
                        case 180: return inner.Bottom;
                        case 270: return inner.Left;
                        default: return inner.Top;
                    }
                }
                set {
                    switch (ChildCount) {
                        case 90: inner.Right = value; return;
                        case 180: inner.Bottom = value; return;
                        case 270: inner.Left = value; return;
                        default: inner.Top = value; return;
                    }
                }
            }

            public override double Right {
                get {
                    switch (ChildCount) {
                        case 90: return inner.Bottom;
                        case 180: return inner.Left;
                        case 270: return inner.Top;
                        default: return inner.Right;
                    }
                }
                set {
                    switch (ChildCount) {
                        case 90: inner.Bottom = value; return;
                        case 180: inner.Left = value; return;
                        case 270: inner.Top = value; return;
                        default: inner.Right = value; return;
                    }
                }
            }

            public override double Bottom {
                get {
                    switch (ChildCount) {
                        case 90: return inner.Left;
                        case 180: return inner.Top;
                        case 270: return inner.Right;
                        default: return inner.Bottom;
                    }
                }
                set {
                    switch (ChildCount) {
                        case 90: inner.Left = value; return;
                        case 180: inner.Top = value; return;
                        case 270: inner.Right = value; return;
                        default: inner.Bottom = value; return;
                    }
                }
            }
            /// <summary>
            /// Chooses a physical side of this view from the orientation's EndDirection: Up gives
            /// Top, Down gives Bottom, Right2 gives Left, and anything else gives Right. CrossEnd
            /// takes the opposite side in each case.
            /// </summary>
            public override double CrossStart {
                get {
                    switch (WritingMode.EndDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            return Top;
                        case Dalronia.Core.FlowDirection.Down:
                            return Bottom;
                        case Dalronia.Core.FlowDirection.Right2:
                            return Left;
                        default:
                            return Right;
                    }
                }
                set {
                    switch (WritingMode.EndDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            Top = value;
                            break;
                        case Dalronia.Core.FlowDirection.Down:
                            Bottom = value;
                            break;
                        case Dalronia.Core.FlowDirection.Right2:
                            Left = value;
                            break;
                        default:
                            Right = value;
                            break;
                    }
                }
            }
            public override double CrossEnd {
                get {
                    switch (WritingMode.EndDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            return Bottom;
                        case Dalronia.Core.FlowDirection.Down:
                            return Top;
                        case Dalronia.Core.FlowDirection.Right2:
                            return Right;
                        default:
                            return Left;
                    }
                }
                set {
                    switch (WritingMode.EndDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            Bottom = value;
                            break;
                        case Dalronia.Core.FlowDirection.Down:
                            Top = value;
                            break;
                        case Dalronia.Core.FlowDirection.Right2:
                            Right = value;
                            break;
                        default:
                            Left = value;
                            break;
                    }
                }
            }
            /// <summary>
            /// Same choice as CrossStart but keyed on StartDirection; End takes the opposite side.
            /// </summary>
            public override double Start {
                get {
                    switch (WritingMode.StartDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            return Top;
                        case Dalronia.Core.FlowDirection.Down:
                            return Bottom;
                        case Dalronia.Core.FlowDirection.Right2:
                            return Left;
                        default:
                            return Right;
                    }
                }
                set {
                    switch (WritingMode.StartDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            Top = value;
                            break;
                        case Dalronia.Core.FlowDirection.Down:
                            Bottom = value;
                            break;
                        case Dalronia.Core.FlowDirection.Right2:
                            Left = value;
                            break;
                        default:
                            Right = value;
                            break;
                    }
                }
            }
            public override double End {
                get {
                    switch (WritingMode.StartDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            return Bottom;
                        case Dalronia.Core.FlowDirection.Down:
                            return Top;
                        case Dalronia.Core.FlowDirection.Right2:
                            return Right;
                        default:
                            return Left;
                    }
                }
                set {
                    switch (WritingMode.StartDirection) {
                        case Dalronia.Core.FlowDirection.Up:
                            Bottom = value;
                            break;
                        case Dalronia.Core.FlowDirection.Down:
                            Top = value;
                            break;
                        case Dalronia.Core.FlowDirection.Right2:
                            Right = value;
                            break;
                        default:
                            Left = value;
                            break;
                    }
                }
            }
            /// <summary>
            /// The new tracker keeps this angle and shares the same inner box, so writes through
            /// either one change the same object.
            /// </summary>
            public override FlowBox Clone(Dalronia.Core.Orientation orientation) {
                return new AreaTracker(orientation, ChildCount, inner);
            }

            /// <summary>
            /// Adds the extra turn to the current one before reducing: e.g. ChildCount 270 plus
            /// angle 180 gives 90. Inner is shared, not copied.
            /// </summary>
            public override FlowBox Clone(Dalronia.Core.Orientation orientation, int angle) {
                angle += ChildCount;
                for (; angle < 0; angle += 360) ;
                angle %= 360;
                return new AreaTracker(orientation, angle, inner);
            }
            #endregion
            #region ICloneable Members

            /// <summary>
            /// The only clone that copies inner; the cast needs inner.Clone() to return a
            /// StoredBox, and otherwise throws InvalidCastException.
            /// </summary>
            public override FlowBox Clone() {
                return new AreaTracker(WritingMode, ChildCount, (FlowBox.StoredBox)inner.Clone());
            }
            #endregion
        }
    }
}
