/*
 * Holds the catalogue of border line styles as one shared instance per private nested subclass.
 * Each style answers how a border of a given overall width splits into parallel lines. Layout asks
 * a style for its segments through GetSegments, or CreateNodes for the table painter; each segment
 * has a color, a line width and an offset around the border's center x. Multi-line styles use
 * DeflateWidth to get their unit width from border.Length, and InflateWidth maps back the other
 * way. Pattern styles keep a single line and stroke it in Paint with a dash array, stretched so
 * whole periods fit the edge. Styles rank by SortOrder and match by exact type, with the ID
 * constant as hash code.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;


namespace Dalronia.Formatting
{
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using DashArray = Dalronia.Drawing.DashPattern;
	// The drawing canvas of the layout's painters (the engine's GraphicsContext; StateTrackingCanvas is its older name).
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
    /// <summary>
    /// Base of every border style. By default it gives one full-width line from GetSegments, leaves
    /// widths unchanged in InflateWidth and DeflateWidth, returns itself from Invert and reports
    /// zero lines. Paint throws unless a pattern style overrides it. The static fields below hold
    /// one instance per nested style.
    /// </summary>
    public abstract class BorderStyle
	{
		/// <summary>
		/// The nested classes are private, so code outside BorderStyle reaches styles only through
		/// these fields and through Invert, which returns them.
		/// </summary>
		public static readonly BorderStyle None = new NoneStyle();
		public static readonly BorderStyle Hidden = new HiddenStyle();
		public static readonly BorderStyle Solid = new SolidStyle();
		public static readonly BorderStyle Double = new DoubleStyle();
		public static readonly BorderStyle Dashed = new DashedStyle();
		/// <summary>
		/// Dotted is the round-dot pattern. SquareDotted and BoldDotted also print as "dotted", but
		/// they are different types, so Equals keeps all three apart.
		/// </summary>
		public static readonly BorderStyle Dotted = new RoundDottedStyle();
		public static readonly BorderStyle Groove = new GrooveStyle();
		public static readonly BorderStyle Ridge = new RidgeStyle();
		public static readonly BorderStyle Inset = new InsetStyle();
		public static readonly BorderStyle Outset = new OutsetStyle();
		public static readonly BorderStyle Single = new SingleStyle();
        public static readonly BorderStyle SquareDotted = new SquareDottedStyle();
        public static readonly BorderStyle DashSmallGap = new DashSmallGapStyle();
        public static readonly BorderStyle WideDashed = new WideDashedStyle();
        public static readonly BorderStyle DotDash = new DotDashStyle();
        public static readonly BorderStyle DotDotDash = new DotDotDashStyle();
        public static readonly BorderStyle ThinThickSmallGap = new ThinThickSmallGapStyle();
        public static readonly BorderStyle ThickThinSmallGap = new ThickThinSmallGapStyle();
        public static readonly BorderStyle ThinThickThinSmallGap = new ThinThickThinSmallGapStyle();
        public static readonly BorderStyle ThinThickMediumGap = new ThinThickMediumGapStyle();
        public static readonly BorderStyle ThickThinMediumGap = new ThickThinMediumGapStyle();
        public static readonly BorderStyle ThinThickThinMediumGap = new ThinThickThinMediumGapStyle();
        public static readonly BorderStyle ThinThickLargeGap = new ThinThickLargeGapStyle();
        public static readonly BorderStyle ThickThinLargeGap = new ThickThinLargeGapStyle();
        public static readonly BorderStyle ThinThickThinLargeGap = new ThinThickThinLargeGapStyle();
        public static readonly BorderStyle ThreeDEngrave = new ThreeDEngraveStyle();
        public static readonly BorderStyle ThreeDEmboss = new ThreeDEmbossStyle();
        public static readonly BorderStyle Triple = new TripleStyle();
        public static readonly BorderStyle ParallelDouble = new ParallelDoubleStyle();
        public static readonly BorderStyle Nil = new NilStyle();
        public static readonly BorderStyle Empty = new EmptyStyle();
        public static readonly BorderStyle BasicBlackDashes = new BasicBlackDashesStyle();
        public static readonly BorderStyle BasicBlackDots = new BasicBlackDotsStyle();
        public static readonly BorderStyle BasicBlackSquares = new BasicBlackSquaresStyle();
        public static readonly BorderStyle BasicThinLines = new BasicThinLinesStyle();
        public static readonly BorderStyle BoldDotted = new BoldDottedStyle();
        public static readonly BorderStyle HeavyDotted = new HeavyDottedStyle();
        public static readonly BorderStyle LongDash = new LongDashStyle();
        public static readonly BorderStyle HeavyLongDash = new HeavyLongDashStyle();
        /// <summary>
        /// Dash is backed by DashStyle2, a pattern with a fixed 6-unit period, and is a different
        /// style from Dashed (DashedStyle), whose period scales with width.
        /// </summary>
        public static readonly BorderStyle Dash = new DashStyle2();
        public static readonly BorderStyle HeavyDash = new HeavyDashStyle();
        public static readonly BorderStyle SpacedDotDash = new SpacedDotDashStyle();
        public static readonly BorderStyle HeavyDashDot = new HeavyDashDotStyle();
        public static readonly BorderStyle SpacedDotDotDash = new SpacedDotDotDashStyle();
        public static readonly BorderStyle HeavyDashDotDot = new HeavyDashDotDotStyle();
        public static readonly BorderStyle ScaledDouble = new ScaledDoubleStyle();
        /// <summary>
        /// Static field initializers run in textual order. The alias fields below must stay after
        /// the fields they copy, or they would read null.
        /// </summary>
        public static readonly BorderStyle Thick = new ThickStyle();
        // The Word border reader's names for styles that stand above under their own names.
        public static readonly BorderStyle Dot = Dotted;
        public static readonly BorderStyle DashDot = DotDash;
        public static readonly BorderStyle DashDotDot = DotDotDash;
        public static readonly BorderStyle Emboss = ThreeDEmboss;
        public static readonly BorderStyle Engrave = ThreeDEngrave;
        // The Word picture-border reader's (ReportFormatter) names for the type codes 6, 7, 8, 153, 154, 175
        // and 107, joined by its twin SectionFormatter.ReadBorder (and BorderLine.Style), which gives the same
        // codes these styles.
        public static readonly BorderStyle ThickThin = BasicBlackDashes;
        public static readonly BorderStyle ThinThick = BasicBlackDots;
        public static readonly BorderStyle ThickBetweenThin = BasicBlackSquares;
        public static readonly BorderStyle Wave = ThickThinLargeGap;
        public static readonly BorderStyle DoubleWave = ThickThinMediumGap;
        public static readonly BorderStyle Hairline = Triple;
        public static readonly BorderStyle Outline = Empty;

		/// <summary>
		/// These are numeric style codes. HiddenStyle's SortOrder reads Hidden from here. Triple
		/// and the codes 9 to 17, 20, 22 and 23 equal the SortOrder of the style of the same name,
		/// while others differ: Inset is 25 here but 1 as a SortOrder.
		/// </summary>
		protected internal class StyleCodes
		{
			public const int None = 0;
			public const int Hidden = 100;
			public const int Dotted = 4;
			public const int Dashed = 5;
			public const int DotDash = 6;
			public const int DotDotDash = 7;
			public const int Double = 3;
			public const int Groove = 26;
			public const int Ridge = 27;
			public const int Inset = 25;
			public const int Outset = 24;
			public const int Pattern = 30;
			public const int Single = 1;
			public const int Thick = 2;
			public const int Triple = 8;
			public const int ThinThickSmallGap = 9;
			public const int ThickThinSmallGap = 10;
			public const int ThinThickThinSmallGap = 11;
			public const int ThinThickMediumGap = 12;
			public const int ThickThinMediumGap = 13;
			public const int ThinThickThinMediumGap = 14;
			public const int ThinThickLargeGap = 15;
			public const int ThickThinLargeGap = 16;
			public const int ThinThickThinLargeGap = 17;
			public const int Wave = 18;
			public const int DoubleWave = 19;
			public const int DashSmallGap = 20;
			public const int DashDotStroked = 21;
			public const int ThreeDEmboss = 22;
			public const int ThreeDEngrave = 23;
		}

		/// <summary>
		/// Rank that CompareTo uses. The shown styles range from 0 to 30, except Hidden at 100, and
		/// many styles share 30 and therefore compare as equal.
		/// </summary>
		public abstract int SortOrder { get; }
		/// <summary>
		/// Returns the difference of the two ranks, so a negative result means this style ranks
		/// lower. A null other gives -1, which puts non-null styles before null. Example: Double
		/// (8) against Solid (7) returns 1.
		/// </summary>
		public virtual int CompareTo(BorderStyle other)
		{
			if (other == null)
			{
				return -1;
			}
			// The ranks lie between 0 and 100, so this subtraction cannot overflow for the shown
			// styles.
			return SortOrder - other.SortOrder;
		}

		/// <summary>
		/// Maps a unit width to the overall border width, and DeflateWidth is its inverse.
		/// Multi-line styles deflate border.Length back to their unit inside GetSegments. The base
		/// returns w unchanged, as single-line and most pattern styles need.
		/// </summary>
		public virtual double InflateWidth(double w)
		{
			return w;
		}

		/// <summary>
		/// Style to use when the border is mirrored. The thin/thick and thick/thin pairs and the
		/// engrave/emboss pair return each other; every other style returns itself.
		/// </summary>
		public virtual BorderStyle Invert
		{
			get { return this; }
		}

		/// <summary>
		/// Inverse of InflateWidth. The base leaves the width unchanged.
		/// </summary>
		public virtual double DeflateWidth(double w)
		{
			return w;
		}


		/// <summary>
		/// Splits a border into parallel lines. Each SegmentJoint carries a color, a line width and
		/// an offset built from x and pos. The base gives one line of the full Length at x in the
		/// border color. The direction and side arguments matter only to styles whose colors depend
		/// on the side, such as groove, ridge, inset and outset.
		/// </summary>
		internal virtual BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
		{
            return new BorderLines.SegmentJoint[] { new BorderLines.SegmentJoint(border.Color, border.Length, new BorderOffset(x, pos)) };
		}

		/// <summary>
		/// Number of parallel lines the style draws. The base's 0 is kept by None, Hidden and every
		/// pattern style, even though pattern styles stroke one line in Paint.
		/// </summary>
		public virtual int GetLineCount()
		{
			return 0;
		}

        /// <summary>
        /// Segment form of Paint. Only PatternBorderStyle overrides it, so a caller must not pass
        /// any other style here, or this throw is reached.
        /// </summary>
        internal virtual void Paint(Vector start, bool firstRow, Vector end, bool lastRow, BorderLines.BorderSegment brd, StateTrackingCanvas canvas)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// The table border painter's (BorderDrawing, BorderCell.cs) form of GetSegments: the
		/// same parallel lines as nodes of its grid.
		/// </summary>
		internal System.Collections.Generic.List<BorderDrawing.BorderNode> CreateNodes(Border border, double x, Side pos, LayoutContext direction, Side side)
		{
			BorderLines.SegmentJoint[] segments = GetSegments(border, x, pos, direction, side);
			// The list is sized to the segment count, and one node is added per segment in the
			// same order.
			System.Collections.Generic.List<BorderDrawing.BorderNode> nodes = new System.Collections.Generic.List<BorderDrawing.BorderNode>(segments.Length);
			for (int i = 0; i < segments.Length; i++)
			{
				// Each node copies the segment's color and width and rebuilds the position as a
				// SideOffset. The value comes from the BorderOffset's indexer at the offset's own
				// side.
				nodes.Add(new BorderDrawing.BorderNode(segments[i].color, segments[i].width, new SideOffset(segments[i].offset[segments[i].offset.side], segments[i].offset.side)));
			}
			return nodes;
		}

		/// <summary>
		/// The table border painter's form of Paint, for its edge. Only pattern styles override this.
		/// Any other style that reaches Paint throws.
		/// </summary>
		internal virtual void Paint(Vector start, bool firstRow, Vector end, bool lastRow, BorderDrawing.BorderEdge brd, StateTrackingCanvas canvas)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns three shades for the engrave and emboss styles, built by stepping the color with
		/// Forward and Reverse. Whether the given color lands first, in the middle or last depends
		/// on its HSL components.
		/// </summary>
		public ColorValue[] SplitColorShades(ColorValue color)
		{
			// ToHsl fills hsb[0..2]. The color must be in SRgbColorSpace, or the cast on the next
			// line throws InvalidCastException.
			double[] hsb = new double[3];
			((SRgbColorSpace)color.ColorSpace).ToHsl(color, out hsb[0], out hsb[1], out hsb[2]);
			// If any component is exactly 1.0, the color comes first and the next two shades step
			// by Reverse. Example: (0.2, 1.0, 0.3) gives {color, color.Reverse,
			// color.Reverse.Reverse}.
			if (hsb[0] == 1.0 || hsb[1] == 1.0 || hsb[2] == 1.0)
			{
				return new ColorValue[] { color, color.Reverse, color.Reverse.Reverse };
			}
			// Otherwise the color sits in the middle if hsb[0] >= 0.5, hsb[1] <= 0.5 or hsb[2] >=
			// 0.5. Example: (0.6, 0.8, 0.3) gives {Forward, color, Reverse}.
			if (hsb[0] >= 0.5 || hsb[1] <= 0.5 || hsb[2] >= 0.5)
			{
				return new ColorValue[] { color.Forward, color, color.Reverse };
			}
			// This branch is reached only when hsb[0] < 0.5, hsb[1] > 0.5 and hsb[2] < 0.5, for
			// example (0.2, 0.8, 0.3). The color then comes last, after two Forward steps.
			return new ColorValue[] { color.Forward.Forward, color.Forward, color };
		}

		/// <summary>
		/// Absent border. It ranks 0 and counts zero lines, but GetSegments still returns the
		/// base's single full-width line if asked.
		/// </summary>
		private class NoneStyle : BorderStyle
		{
			private const int ID = 0;

			public override int SortOrder
			{
				get { return ID; }
			}

			public override string ToString()
			{
				return "none";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				// Equality is by exact runtime type and GetHashCode returns ID, so equal styles
				// hash alike. Every style below follows this pattern, which means alias fields,
				// being the same instance, are equal.
				return (obj != null && obj.GetType() == typeof(BorderStyle.NoneStyle));
			}
		}

		private class HiddenStyle : BorderStyle
		{
			private const int ID = 1;

			public override int SortOrder
			{
				// Ranks at StyleCodes.Hidden (100), above every other style, so CompareTo finds
				// Hidden greater than any of them.
				get { return StyleCodes.Hidden; }
			}

			public override string ToString()
			{
				return "hidden";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HiddenStyle));
			}
		}

		/// <summary>
		/// Draws one full-width line through the base GetSegments. Its SortOrder of 7 ties with
		/// DotDotDash.
		/// </summary>
		private class SolidStyle : BorderStyle
		{
			private const int ID = 2;

			public override int SortOrder
			{
				get
				{
					return 7;
				}
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "solid";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.SolidStyle));
			}
		}

		private class DoubleStyle : BorderStyle
		{
			private const int ID = 3;

			public override int SortOrder
			{
				get { return 8; }
			}

			/// <summary>
			/// Splits the width into three equal thirds: two lines of Length/3 centred at x ±
			/// Length/3, with a third-width gap between them. With Length 3, the lines cover
			/// x−1.5..x−0.5 and x+0.5..x+1.5. There is no InflateWidth override, so Length is used
			/// directly.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, border.Length / 3d, new BorderOffset(x - border.Length / 3d, pos)),
					new BorderLines.SegmentJoint(border.Color, border.Length / 3d, new BorderOffset(x + border.Length / 3d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override string ToString()
			{
				return "double";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DoubleStyle));
			}
		}

		/// <summary>
		/// Base of the dashed and dotted styles. GetSegments stays the single full-width line, and
		/// Paint strokes that line with the dash array that SetStyle sets.
		/// </summary>
		private abstract class PatternBorderStyle : BorderStyle
		{
			/// <summary>
			/// Period as a multiple of brd.width, used when GapLength is null. For example, 4 in
			/// DashedStyle gives a 4-unit period at width 1 and an 8-unit period at width 2.
			/// </summary>
			protected readonly Nullable<double> DashLength;
			/// <summary>
			/// Absolute period that does not depend on line width. The two-argument constructor
			/// sets it for BoldDotted, LongDash, Dash and the like; when set, it takes precedence
			/// over DashLength.
			/// </summary>
			protected readonly Nullable<double> GapLength;

            /// <summary>
            /// Sets the dash array for one stroke. size is the line width times Paint's fitting
            /// scale. In most styles the last entry grows by size when firstRow is false; DotDash
            /// adds 3 × size instead.
            /// </summary>
            protected abstract void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas);

			protected PatternBorderStyle(double norm)
			{
				this.DashLength = norm;
			}

			/// <summary>
			/// norm may be null here, because GapLength is then set and Paint never reads
			/// DashLength.
			/// </summary>
			protected PatternBorderStyle(Nullable<double> norm, Nullable<double> periodInSegments)
			{
				this.DashLength = norm;
				this.GapLength = periodInSegments;
			}

            internal override void Paint(Vector start, bool firstRow, Vector end, bool lastRow, BorderLines.BorderSegment brd, StateTrackingCanvas canvas)
			{
                // Distance from start to end along the edge.
                double length = (end - start).Length();
                double size = brd.width;

                // A fixed GapLength wins. Otherwise the period is DashLength (or 1 if that is
                // null) times the line width.
                double period = GapLength.GetValueOrDefault(DashLength.GetValueOrDefault(1d) * brd.width);
                // Counts pattern periods along the line, less one width, then adds one width back
                // for each end that is not a first or last row. With width 1, length 50, period 4
                // and both flags true, this gives (50 − 1) / 4 = 12.25.
                double periodCount = (length - size + (firstRow ? 0 : size) + (lastRow ? 0 : size)) / period;
                double scale = 1;
                // Adding 0.2 and truncating rounds up only from a fraction of 0.8 or more: 12.25
                // gives 12, while 9.85 gives 10.
                int periodCountInt = (int)((periodCount + 1) - 0.8);
                // If this yields no whole period, scale stays 1 and the pattern is drawn unfitted.
                if (periodCountInt >= 1)
                {
                    // Stretches or shrinks the pattern so that a whole number of periods fits.
                    // With the numbers above, 50 / (50 + 4 × (12 − 12.25)) = 50/49 ≈ 1.02.
                    // Rounding up instead, such as 9.85 to 10, gives a scale below 1.
                    scale = length / (length + period * (periodCountInt - periodCount));
                }

                // Butt is set before SetStyle so that a style can replace it; RoundDottedStyle
                // switches to Round inside SetStyle.
                canvas.SetLineJoin(LineCap2.Butt);
                // Only the dash entries are scaled. The stroke width set on the next line stays
                // brd.width.
                SetStyle(brd.width * scale, firstRow, canvas);
                canvas.SetLineWidth(brd.width);
                canvas.SetStrokeColor(brd.color);
                canvas.MoveTo(start);
                canvas.LineTo(end);
                // The join, dash, width and color stay set on the canvas after this stroke.
                canvas.StrokePath();
			}

            // The same drawing for the table border painter's edge (BorderDrawing).
            internal override void Paint(Vector start, bool firstRow, Vector end, bool lastRow, BorderDrawing.BorderEdge brd, StateTrackingCanvas canvas)
			{
                // Repeats the segment overload step for step, so any change to the period fitting
                // or stroke setup has to be made in both.
                double length = (end - start).Length();
                double size = brd.width;

                double period = GapLength.GetValueOrDefault(DashLength.GetValueOrDefault(1d) * brd.width);
                double periodCount = (length - size + (firstRow ? 0 : size) + (lastRow ? 0 : size)) / period;
                double scale = 1;
                int periodCountInt = (int)((periodCount + 1) - 0.8);
                if (periodCountInt >= 1)
                {
                    scale = length / (length + period * (periodCountInt - periodCount));
                }

                canvas.SetLineJoin(LineCap2.Butt);
                SetStyle(brd.width * scale, firstRow, canvas);
                canvas.SetLineWidth(brd.width);
                canvas.SetStrokeColor(brd.color);
                canvas.MoveTo(start);
                canvas.LineTo(end);
                canvas.StrokePath();
			}
		}

		/// <summary>
		/// Uses 2-width dashes and 2-width gaps that fill exactly the 4-width period from
		/// DashLength, so the fitted scale ends each period on a whole dash.
		/// </summary>
		private class DashedStyle : PatternBorderStyle
		{
			private const int ID = 4;

			public DashedStyle()
				: base(4)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                // At width 1 and scale 1 this gives {2, 2, 0.5} on a first row and {2, 2, 1.5} on
                // any other row.
                canvas.SetDash(new double[] { 2 * size, 2 * size, 0.5 * size + (firstRow ? 0 : size) });
			}

			public override int SortOrder
			{
				get { return 6; }
			}

			public override string ToString()
			{
				return "dashed";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DashedStyle));
			}
		}

		/// <summary>
		/// A 0.001-width dash plus a 1.999-width gap fill the 2-width period. SetStyle also
		/// replaces Paint's Butt setting with Round for this stroke.
		/// </summary>
		private class RoundDottedStyle : PatternBorderStyle
		{
			private const int ID = 5;

			public RoundDottedStyle()
				: base(2)
			{
			}

			public override int SortOrder
			{
				get { return 5; }
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                // Overrides the Butt value that Paint set just before this call.
                canvas.SetLineJoin(LineCap2.Round);
                // Passes the array wrapped in a DashArray (DashPattern) rather than as a raw
                // double array.
                canvas.SetDash(
                    new DashArray(new double[]{ 
                        0.001 * size,
                        1.999 * size,
                        1.5 * size + (firstRow ? 0 : size)
                    }));
			}

			public override string ToString()
			{
				return "dotted";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.RoundDottedStyle));
			}
		}

		/// <summary>
		/// Two half-width lines whose color order depends on the side.
		/// </summary>
		private class GrooveStyle : BorderStyle
		{
			private const int ID = 6;

			public override int SortOrder
			{
				get { return 2; }
			}

			public override string ToString()
			{
				return "groove";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.GrooveStyle));
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				// On top and left sides, the line at x − Length/4 gets Forward and the line at x +
				// Length/4 gets Reverse; bottom and right sides swap them. With Length 4, the
				// lines are 2 wide at x−1 and x+1, covering x−2..x+2 with no gap.
				if (side == direction.Top || side == direction.Left)
				{
                    return new BorderLines.SegmentJoint[] {
						new BorderLines.SegmentJoint(border.Color.Forward, border.Length / 2d, new BorderOffset(x - 1 * border.Length / 4d, pos)),
						new BorderLines.SegmentJoint(border.Color.Reverse, border.Length / 2d, new BorderOffset(x + 1 * border.Length / 4d, pos)),
					};
				}
                return new BorderLines.SegmentJoint[] {
					new BorderLines.SegmentJoint(border.Color.Reverse, border.Length / 2d, new BorderOffset(x - 1 * border.Length / 4d, pos)),
					new BorderLines.SegmentJoint(border.Color.Forward, border.Length / 2d, new BorderOffset(x + 1 * border.Length / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}
		}

		/// <summary>
		/// Same geometry as GrooveStyle, with each side's color order reversed.
		/// </summary>
		private class RidgeStyle : BorderStyle
		{
			private const int ID = 7;

			public override int SortOrder
			{
				get { return 4; }
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				// Top and left sides put Reverse on the x − Length/4 line and Forward on the x +
				// Length/4 line; the other sides swap them.
				if (side == direction.Top || side == direction.Left)
				{
                    return new BorderLines.SegmentJoint[] {
						new BorderLines.SegmentJoint(border.Color.Reverse, border.Length / 2d, new BorderOffset(x - 1 * border.Length / 4d, pos)),
						new BorderLines.SegmentJoint(border.Color.Forward, border.Length / 2d, new BorderOffset(x + 1 * border.Length / 4d, pos)),
					};
				}
                return new BorderLines.SegmentJoint[] {
					new BorderLines.SegmentJoint(border.Color.Forward, border.Length / 2d, new BorderOffset(x - 1 * border.Length / 4d, pos)),
					new BorderLines.SegmentJoint(border.Color.Reverse, border.Length / 2d, new BorderOffset(x + 1 * border.Length / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override string ToString()
			{
				return "ridge";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.RidgeStyle));
			}
		}

		/// <summary>
		/// A single full-width line whose color depends on the side.
		/// </summary>
		private class InsetStyle : BorderStyle
		{
			private const int ID = 8;

			public override int SortOrder
			{
				get { return 1; }
			}

			public override string ToString()
			{
				return "inset";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.InsetStyle));
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				// Uses Reverse on top and left sides and Forward on the others. OutsetStyle uses
				// the opposite pairing.
				if (side == direction.Top || side == direction.Left)
				{
                    return new BorderLines.SegmentJoint[] { new BorderLines.SegmentJoint(border.Color.Reverse, border.Length, new BorderOffset(x, pos)) };
				}
				return new BorderLines.SegmentJoint[] { new BorderLines.SegmentJoint(border.Color.Forward, border.Length, new BorderOffset(x, pos)) };
			}

			public override int GetLineCount()
			{
				return 1;
			}
		}

		private class OutsetStyle : BorderStyle
		{
			private const int ID = 9;

			public override int SortOrder
			{
				get { return 3; }
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				// Uses Forward on top and left sides and Reverse on the others, the opposite of
				// InsetStyle.
				if (side == direction.Top || side == direction.Left)
				{
                    return new BorderLines.SegmentJoint[] { new BorderLines.SegmentJoint(border.Color.Forward, border.Length, new BorderOffset(x, pos)) };
				}
                return new BorderLines.SegmentJoint[] { new BorderLines.SegmentJoint(border.Color.Reverse, border.Length, new BorderOffset(x, pos)) };
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "outset";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.OutsetStyle));
			}
		}

		/// <summary>
		/// Draws the same one full-width line as SolidStyle. It differs in SortOrder (1, shared
		/// with Inset), in its name and in its ID.
		/// </summary>
		private class SingleStyle : BorderStyle
		{
			private const int ID = 10;

			public override int SortOrder
			{
				get
				{
                    return 1;
				}
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "single";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.SingleStyle));
			}
		}

		/// <summary>
		/// Equal dash and gap of one width each fill the 2-width period.
		/// </summary>
		private class SquareDottedStyle : PatternBorderStyle
		{
			private const int ID = 11;

			public SquareDottedStyle()
				: base(2)
			{
			}

			public override int SortOrder
			{
				get { return 4; }
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                // At width 1 on a first row this gives {1, 1, 0}; on other rows the last entry is
                // 1.
                canvas.SetDash(new double[] { size, size, 0 + (firstRow ? 0 : size) });
			}

			public override string ToString()
			{
				return "dotted";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.SquareDottedStyle));
			}
		}

		/// <summary>
		/// 4-width dashes with 1-width gaps fill its 5-width period. Its SortOrder is 20.
		/// </summary>
		private class DashSmallGapStyle : PatternBorderStyle
		{
			private const int ID = 12;

			public DashSmallGapStyle()
				: base(5)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    4 * size,
                    1 * size,
                    1.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 20; }
			}

			public override string ToString()
			{
				return "dashSmallGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DashSmallGapStyle));
			}
		}

		/// <summary>
		/// 4-width dashes and 4-width gaps fill its 8-width period. It prints "dashed" like
		/// DashedStyle, but the two are not equal.
		/// </summary>
		private class WideDashedStyle : PatternBorderStyle
		{
			private const int ID = 13;

			public WideDashedStyle()
				: base(8)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    size * 4,
                    size * 4,
                    size * 1.5 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 5; }
			}

			public override string ToString()
			{
				return "dashed";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.WideDashedStyle));
			}
		}

		/// <summary>
		/// A 3-width dash followed by 1-width dot and gap entries, with a period of 16 × width from
		/// DashLength. The last entry grows by 3 sizes, not 1, when firstRow is false.
		/// </summary>
		private class DotDashStyle : PatternBorderStyle
		{
			private const int ID = 14;

			public DotDashStyle()
				: base(16)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    3 * size,
                    1 * size,
                    1 * size,
                    1 * size,
                    1 * size + (firstRow ? 0 : 3 * size)
                });
			}

			public override int SortOrder
			{
				get { return 6; }
			}

			public override string ToString()
			{
				return "dotDash";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DotDashStyle));
			}
		}

		/// <summary>
		/// A 6-width dash and five 2-width entries sum to 16 widths, filling the 16-width period.
		/// </summary>
		private class DotDotDashStyle : PatternBorderStyle
		{
			private const int ID = 15;

			public DotDotDashStyle()
				: base(16)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    6 * size,
                    2 * size,
                    2 * size,
                    2 * size,
                    2 * size,
                    2 * size,
                    2.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 7; }
			}

			public override string ToString()
			{
				return "dotDotDash";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DotDotDashStyle));
			}
		}

		/// <summary>
		/// A 0.72-wide thin line, a 0.72 gap and a thick line taking the rest of the width.
		/// </summary>
		private class ThinThickSmallGapStyle : BorderStyle
		{
			private const int ID = 18;

			public override int SortOrder
			{
				get
				{
                    return 9;
				}
			}

			/// <summary>
			/// Overall width is the thick width plus 0.72 for the thin line plus 0.72 for the gap.
			/// </summary>
			public override double InflateWidth(double w)
			{
				return w + 0.72d + 0.72d;
			}

			public override double DeflateWidth(double w)
			{
				return w - 0.72d - 0.72d;
			}

			/// <summary>
			/// With Length 4, the thick line is 2.56 wide at x+0.72 and covers x−0.56..x+2, while
			/// the thin line at x−1.64 covers x−2..x−1.28, leaving a 0.72 gap. For Length below
			/// 1.44 the computed thick width comes out negative.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x - (DeflateWidth(border.Length) + 0.72d) / 2d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x + 0.72d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThickThinSmallGap;
				}
			}

			public override string ToString()
			{
				return "thinThickSmallGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickSmallGapStyle));
			}
		}

		/// <summary>
		/// Mirror image of ThinThickSmallGapStyle, with the thick line on the x− side. Invert maps
		/// each of the pair to the other.
		/// </summary>
		private class ThickThinSmallGapStyle : BorderStyle
		{
			private const int ID = 19;

			public override int SortOrder
			{
				get
				{
                    return 10;
				}
			}

			public override double InflateWidth(double w)
			{
				return w + 0.72d + 0.72d;
			}

			public override double DeflateWidth(double w)
			{
				return w - 0.72d - 0.72d;
			}

			/// <summary>
			/// With Length 4, the 2.56-wide thick line covers x−2..x+0.56 and the thin line covers
			/// x+1.28..x+2.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x - 0.72d, pos)),
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x + (DeflateWidth(border.Length) + 0.72d) / 2d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThinThickSmallGap;
				}
			}

			public override string ToString()
			{
				return "thickThinSmallGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThickThinSmallGapStyle));
			}
		}

		/// <summary>
		/// A thick line between two 0.72 thin lines, separated by 0.72 gaps. It is symmetric, so
		/// Invert keeps the base.
		/// </summary>
		private class ThinThickThinSmallGapStyle : BorderStyle
		{
			private const int ID = 19;

			public override int SortOrder
			{
				get
				{
                    return 11;
				}
			}

			/// <summary>
			/// The two thin lines and two gaps of 0.72 each add up to 2.88.
			/// </summary>
			public override double InflateWidth(double w)
			{
				return w + 2.88d;
			}

			public override double DeflateWidth(double w)
			{
				return w - 2.88d;
			}

			/// <summary>
			/// With Length 5, the 2.12-wide thick line covers x−1.06..x+1.06, and the thin lines
			/// centred at x ± 2.14 cover 1.78..2.5 on each side.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x - (DeflateWidth(border.Length) + 2.16d) / 2d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x + (DeflateWidth(border.Length) + 2.16d) / 2d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override string ToString()
			{
				return "thinThickThinSmallGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickThinSmallGapStyle));
			}
		}

		/// <summary>
		/// With unit D = Length/2, the thick line is D wide, the thin line D/2 and the gap D/2.
		/// </summary>
		private class ThinThickMediumGapStyle : BorderStyle
		{
			private const int ID = 20;

			public override int SortOrder
			{
				get { return 12; }
			}

			public override double InflateWidth(double w)
			{
				return 2d * w;
			}

			public override double DeflateWidth(double w)
			{
				return w / 2d;
			}

			/// <summary>
			/// With Length 4 and D 2, the thin line is 1 wide at x−1.5 (x−2..x−1) and the thick
			/// line is 2 wide at x+1 (x..x+2), with a gap of 1.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x - 3d * DeflateWidth(border.Length) / 4d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x + DeflateWidth(border.Length) / 2d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThickThinMediumGap;
				}
			}

			public override string ToString()
			{
				return "thinThickMediumGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickMediumGapStyle));
			}
		}

		/// <summary>
		/// Mirror image of ThinThickMediumGapStyle, with the same D = Length/2 proportions.
		/// </summary>
		private class ThickThinMediumGapStyle : BorderStyle
		{
			private const int ID = 21;

			public override int SortOrder
			{
				get { return 13; }
			}

			public override double InflateWidth(double w)
			{
				return 2d * w;
			}

			public override double DeflateWidth(double w)
			{
				return w / 2d;
			}

			/// <summary>
			/// With Length 4, the thick line covers x−2..x and the thin line covers x+1..x+2.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x - DeflateWidth(border.Length) / 2d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x + 3d * DeflateWidth(border.Length) / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThinThickMediumGap;
				}
			}

			public override string ToString()
			{
				return "thickThinMediumGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThickThinMediumGapStyle));
			}
		}

		/// <summary>
		/// With D = Length/3, a thick line of D sits between two thin lines of D/2, with gaps of
		/// D/2.
		/// </summary>
		private class ThinThickThinMediumGapStyle : BorderStyle
		{
			private const int ID = 22;

			public override int SortOrder
			{
				get
				{
                    return 14;
				}
			}

			public override double InflateWidth(double w)
			{
				return w * 3d;
			}

			public override double DeflateWidth(double w)
			{
				return w / 3d;
			}

			/// <summary>
			/// With Length 6 and D 2, the thick line covers x−1..x+1 and the thin lines centred at
			/// x ± 2.5 cover 2..3 on each side.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x - DeflateWidth(border.Length) * 5d / 4d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length), new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x + DeflateWidth(border.Length) * 5d / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override string ToString()
			{
				return "thinThickThinMediumGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickThinMediumGapStyle));
			}
		}

		private class ThinThickLargeGapStyle : BorderStyle
		{
			private const int ID = 23;

			public override int SortOrder
			{
				get
				{
                    return 15;
				}
			}

			public override double InflateWidth(double w)
			{
				return 3 * w / 2d + 0.72;
			}

			public override double DeflateWidth(double w)
			{
				return 2 * (w - 0.72) / 3d;
			}

			/// <summary>
			/// With Length 3.72 and D 2, the thin line at x−1.5 covers x−1.86..x−1.14 and the
			/// 1-wide thick line at x+1.36 covers x+0.86..x+1.86, with a gap of 2.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x - 3d * DeflateWidth(border.Length) / 4d, pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x + (DeflateWidth(border.Length) + 0.72d) / 2d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThickThinLargeGap;
				}
			}

			public override string ToString()
			{
				return "thinThickLargeGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickLargeGapStyle));
			}
		}

		/// <summary>
		/// Mirror image of ThinThickLargeGapStyle, with the same width mapping.
		/// </summary>
		private class ThickThinLargeGapStyle : BorderStyle
		{
			private const int ID = 24;

			public override int SortOrder
			{
				get
				{
                    return 16;
				}
			}

			public override double InflateWidth(double w)
			{
				return 3 * w / 2d + 0.72;
			}

			public override double DeflateWidth(double w)
			{
				return 2 * (w - 0.72) / 3d;
			}

			/// <summary>
			/// With Length 3.72, the thick line covers x−1.86..x−0.86 and the thin line covers
			/// x+1.14..x+1.86.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x - (DeflateWidth(border.Length) + 0.72d) / 2d, pos)),
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x + 3d * DeflateWidth(border.Length) / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThinThickLargeGap;
				}
			}

			public override string ToString()
			{
				return "thickThinLargeGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThickThinLargeGapStyle));
			}
		}

		/// <summary>
		/// D = 2(Length − 1.44)/5. The thick line is D/2, two thin lines are 0.72 each and two gaps
		/// are D each.
		/// </summary>
		private class ThinThickThinLargeGapStyle : BorderStyle
		{
			private const int ID = 25;

			public override int SortOrder
			{
				get
				{
                    return 17;
				}
			}

			public override double InflateWidth(double w)
			{
				return 5d * w / 2d + 1.44;
			}

			public override double DeflateWidth(double w)
			{
				return 2d * (w - 1.44) / 5d;
			}

			/// <summary>
			/// With Length 6.44 and D 2, the thick line covers x−0.5..x+0.5 and the thin lines
			/// centred at x ± 2.86 cover 2.5..3.22 on each side.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x - (5d * DeflateWidth(border.Length) / 4d + 0.36d), pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(border.Color, 0.72d, new BorderOffset(x + (5d * DeflateWidth(border.Length) / 4d + 0.36d), pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override string ToString()
			{
				return "thinThickThinLargeGap";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThinThickThinLargeGapStyle));
			}
		}

		/// <summary>
		/// Three adjacent lines in three shades from SplitColorShades, with no gaps.
		/// </summary>
		private class ThreeDEngraveStyle : BorderStyle
		{
			private const int ID = 27;

			public override int SortOrder
			{
				get
				{
                    return 23;
				}
			}

			public override double InflateWidth(double w)
			{
				return 2d * w;
			}

			public override double DeflateWidth(double w)
			{
				return w / 2d;
			}

			/// <summary>
			/// With D = Length/2, outer lines D/2 wide sit at x ± 3D/4 and a middle line D wide
			/// sits at x. Length 4 gives x−2..x−1, x−1..x+1 and x+1..x+2. The x− side line takes
			/// shade 0 and the x+ side line takes shade 2.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				ColorValue[] colors = SplitColorShades(border.Color);
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(colors[0], DeflateWidth(border.Length) / 2d, new BorderOffset(x - 3d * DeflateWidth(border.Length) / 4d, pos)),
					new BorderLines.SegmentJoint(colors[1], DeflateWidth(border.Length), new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(colors[2], DeflateWidth(border.Length) / 2d, new BorderOffset(x + 3d * DeflateWidth(border.Length) / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThreeDEmboss;
				}
			}

			public override string ToString()
			{
				return "threeDEngrave";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThreeDEngraveStyle));
			}
		}

		/// <summary>
		/// Same geometry as ThreeDEngraveStyle.
		/// </summary>
		private class ThreeDEmbossStyle : BorderStyle
		{
			private const int ID = 26;

			public override int SortOrder
			{
				get
				{
                    return 22;
				}
			}

			public override double InflateWidth(double w)
			{
				return 2d * w;
			}

			public override double DeflateWidth(double w)
			{
				return w / 2d;
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
				// Shades 0 and 2 are exchanged relative to engrave; the middle line keeps shade 1
				// in both styles.
				ColorValue[] colors = SplitColorShades(border.Color);
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(colors[2], DeflateWidth(border.Length) / 2d, new BorderOffset(x - 3d * DeflateWidth(border.Length) / 4d, pos)),
					new BorderLines.SegmentJoint(colors[1], DeflateWidth(border.Length), new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(colors[0], DeflateWidth(border.Length) / 2d, new BorderOffset(x + 3d * DeflateWidth(border.Length) / 4d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override BorderStyle Invert
			{
				get
				{
					return BorderStyle.ThreeDEngrave;
				}
			}

			public override string ToString()
			{
				return "threeDEmboss";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThreeDEmbossStyle));
			}
		}

		/// <summary>
		/// Three lines and two gaps of equal width, so the overall width is 5 × the line width.
		/// </summary>
		private class TripleStyle : BorderStyle
		{
			private const int ID = 17;

			public override int SortOrder
			{
				get
				{
                    return 8;
				}
			}

			public override double InflateWidth(double w)
			{
				return w * 5;
			}

			public override double DeflateWidth(double w)
			{
				return w / 5;
			}

			/// <summary>
			/// Reads Length directly. Length 5 gives 1-wide lines at x−2, x and x+2, covering
			/// x−2.5..x+2.5 with 1-wide gaps.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, border.Length / 5d, new BorderOffset(x - 2d * border.Length / 5d, pos)),
					new BorderLines.SegmentJoint(border.Color, border.Length / 5d, new BorderOffset(x, pos)),
					new BorderLines.SegmentJoint(border.Color, border.Length / 5d, new BorderOffset(x + 2d * border.Length / 5d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 3;
			}

			public override string ToString()
			{
				return "triple";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.TripleStyle));
			}
		}

		/// <summary>
		/// Draws the same segments as DoubleStyle, but adds a factor-3 InflateWidth/DeflateWidth
		/// and SortOrder 3. It prints "double" too, yet is not equal to Double.
		/// </summary>
		private class ParallelDoubleStyle : BorderStyle
		{
			private const int ID = 16;

			public override int SortOrder
			{
				get
				{
                    return 3;
				}
			}

			public override double InflateWidth(double w)
			{
				return w * 3;
			}

			public override double DeflateWidth(double w)
			{
				return w / 3;
			}

			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, border.Length / 3d, new BorderOffset(x - border.Length / 3d, pos)),
					new BorderLines.SegmentJoint(border.Color, border.Length / 3d, new BorderOffset(x + border.Length / 3d, pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override string ToString()
			{
				return "double";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ParallelDoubleStyle));
			}
		}

		/// <summary>
		/// Ranks 0 like None but reports one line, which is drawn through the base GetSegments.
		/// </summary>
		private class NilStyle : BorderStyle
		{
			private const int ID = 28;

			public override int SortOrder
			{
				get
				{
                    return 0;
				}
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "nil";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.NilStyle));
			}
		}

		/// <summary>
		/// Prints "none" and ranks 0, yet is a different type from NoneStyle and reports one line.
		/// </summary>
		private class EmptyStyle : BorderStyle
		{
			private const int ID = 29;

			public override int SortOrder
			{
				get
				{
                    return 0;
				}
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "none";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.EmptyStyle));
			}
		}

		/// <summary>
		/// A 3-width dash and a 2-width gap fill its 5-width period. Its SortOrder is the ID
		/// constant 30, the rank shared by the basic and fixed-period styles.
		/// </summary>
		private class BasicBlackDashesStyle : PatternBorderStyle
		{
			private const int ID = 30;

			public BasicBlackDashesStyle()
				: base(5)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    size * 3,
                    size * 2,
                    size * 1.5 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return ID; }
			}

			public override string ToString()
			{
				return "basicBlackDashes";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.BasicBlackDashesStyle));
			}
		}

		/// <summary>
		/// A 1-width dot and a 2-width gap fill its 3-width period. The last entry starts at 0.
		/// </summary>
		private class BasicBlackDotsStyle : PatternBorderStyle
		{
			private const int ID = 31;

			public BasicBlackDotsStyle()
				: base(3)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    size,
                    size * 2,
                    0 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "basicBlackDots";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.BasicBlackDotsStyle));
			}
		}

		/// <summary>
		/// Same dot and gap as BasicBlackDotsStyle, but the last entry starts at 1.5 sizes instead
		/// of 0.
		/// </summary>
		private class BasicBlackSquaresStyle : PatternBorderStyle
		{
			private const int ID = 32;

			public BasicBlackSquaresStyle()
				: base(3)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    size,
                    size * 2,
                    size * 1.5 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "basicBlackSquares";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.BasicBlackSquaresStyle));
			}
		}

		/// <summary>
		/// Two lines whose unit width is Length/8 according to DeflateWidth.
		/// </summary>
		private class BasicThinLinesStyle : BorderStyle
		{
			private const int ID = 33;

			public override int SortOrder
			{
				get { return 30; }
			}

			public override double InflateWidth(double w)
			{
				return 8d * w;
			}

			public override double DeflateWidth(double w)
			{
				return w / 8;
			}

			/// <summary>
			/// Uses Length, not DeflateWidth: two lines of Length/2 centred at x ± Length/2. For
			/// Length 2 they cover x−1.5..x−0.5 and x+0.5..x+1.5, a span of 3.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, 0.5d * border.Length, new BorderOffset(x - 0.5d * border.Length, pos)),
					new BorderLines.SegmentJoint(border.Color, 0.5d * border.Length, new BorderOffset(x + 0.5d * border.Length, pos))
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override string ToString()
			{
				return "basicThinLinesStyle";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.BasicThinLinesStyle));
			}
		}

		/// <summary>
		/// Has a fixed 3-unit period from GapLength. The 1.5 and 1.5 entries ignore size, so
		/// Paint's scale only reaches the last entry.
		/// </summary>
		private class BoldDottedStyle : PatternBorderStyle
		{
			private const int ID = 70;

			public BoldDottedStyle()
				: base(null, 3)
			{
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                // With width 2 on a row that is not first, this gives {1.5, 1.5, 2}.
                canvas.SetDash(new double[]{ 
                    1.5,
                    1.5,
                    0 + (firstRow ? 0 : size)
                });
			}

			public override string ToString()
			{
				return "dotted";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.BoldDottedStyle));
			}
		}

		/// <summary>
		/// Same fixed pattern as BoldDottedStyle. The width mapping adds 0.5 in InflateWidth and
		/// removes it in DeflateWidth.
		/// </summary>
		private class HeavyDottedStyle : PatternBorderStyle
		{
			private const int ID = 71;

			public HeavyDottedStyle()
				: base(null, 3)
			{
			}

            public override double InflateWidth(double w)
            {
                return w + 0.5d;
            }

            public override double DeflateWidth(double w)
            {
                return w - 0.5d;
            }

			public override int SortOrder
			{
				get { return 30; }
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    1.5,
                    1.5,
                    0 + (firstRow ? 0 : size)
                });
			}

			public override string ToString()
			{
				return "dottedHeavy";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HeavyDottedStyle));
			}
		}

		/// <summary>
		/// Fixed entries 8 and 4 fill the fixed 12-unit period, so changing the width alters only
		/// the last entry.
		/// </summary>
		private class LongDashStyle : PatternBorderStyle
		{
			private const int ID = 74;

			public LongDashStyle()
				: base(null, 12)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    8,
                    4,
                    1.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "dashLong";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.LongDashStyle));
			}
		}

		/// <summary>
		/// Same pattern as LongDashStyle, with the width mapping of ±0.5.
		/// </summary>
		private class HeavyLongDashStyle : PatternBorderStyle
		{
			private const int ID = 75;

			public HeavyLongDashStyle()
				: base(null, 12)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    8,
                    4,
                    1.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

            public override double InflateWidth(double w)
            {
                return w + 0.5d;
            }

            public override double DeflateWidth(double w)
            {
                return w - 0.5d;
            }
            
            public override string ToString()
			{
				return "dashLongHeavy";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HeavyLongDashStyle));
			}
		}

		/// <summary>
		/// Fixed entries 4 and 2 fill the fixed 6-unit period.
		/// </summary>
		private class DashStyle2 : PatternBorderStyle
		{
			private const int ID = 72;

			public DashStyle2()
				: base(null, 6)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    4,
                    2,
                    size * 1.5 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "dash";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.DashStyle2));
			}
		}

		/// <summary>
		/// Same pattern as DashStyle2, with the width mapping of ±0.5.
		/// </summary>
		private class HeavyDashStyle : PatternBorderStyle
		{
			private const int ID = 73;

			public HeavyDashStyle()
				: base(null, 6)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    4,
                    2,
                    size * 1.5 + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

            public override double InflateWidth(double w)
            {
                return w + 0.5d;
            }

            public override double DeflateWidth(double w)
            {
                return w - 0.5d;
            }

			public override string ToString()
			{
				return "dashHeavy";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HeavyDashStyle));
			}
		}

		/// <summary>
		/// The entries 0.96 + 0.96 + 3 + 0.96 sum to 5.88, the fixed period. It prints "dotDash"
		/// like DotDashStyle, but the two are not equal.
		/// </summary>
		private class SpacedDotDashStyle : PatternBorderStyle
		{
			private const int ID = 76;

			public SpacedDotDashStyle()
				: base(null, 5.88)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    0.96,
                    0.96,
                    3,
                    0.96,
                    3 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "dotDash";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.SpacedDotDashStyle));
			}
		}

		/// <summary>
		/// Same pattern as SpacedDotDashStyle, with the width mapping of ±0.5.
		/// </summary>
		private class HeavyDashDotStyle : PatternBorderStyle
		{
			private const int ID = 77;

			public HeavyDashDotStyle()
				: base(null, 5.88)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    0.96,
                    0.96,
                    3,
                    0.96,
                    3 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

            public override double InflateWidth(double w)
            {
                return w + 0.5d;
            }

            public override double DeflateWidth(double w)
            {
                return w - 0.5d;
            }

			public override string ToString()
			{
				return "dashDotHeavy";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HeavyDashDotStyle));
			}
		}

		/// <summary>
		/// Five 0.72 entries plus 2.2 sum to 5.8, the fixed period.
		/// </summary>
		private class SpacedDotDotDashStyle : PatternBorderStyle
		{
			private const int ID = 78;

			public SpacedDotDotDashStyle()
				: base(null, 5.8)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    0.72,
                    0.72,
                    0.72,
                    0.72,
                    2.2,
                    0.72,
                    2.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

			public override string ToString()
			{
				return "dotDotDash";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.SpacedDotDotDashStyle));
			}
		}

		/// <summary>
		/// Same pattern as SpacedDotDotDashStyle, with the width mapping of ±0.5.
		/// </summary>
		private class HeavyDashDotDotStyle : PatternBorderStyle
		{
			private const int ID = 79;

			public HeavyDashDotDotStyle()
				: base(null, 5.8)
			{
			}

			protected override void SetStyle(double size, bool firstRow, StateTrackingCanvas canvas)
			{
                canvas.SetDash(new double[]{ 
                    0.72,
                    0.72,
                    0.72,
                    0.72,
                    2.2,
                    0.72,
                    2.5 * size + (firstRow ? 0 : size)
                });
			}

			public override int SortOrder
			{
				get { return 30; }
			}

            public override double InflateWidth(double w)
            {
                return w + 0.5d;
            }

            public override double DeflateWidth(double w)
            {
                return w - 0.5d;
            }

			public override string ToString()
			{
				return "dashDotDotHeavy";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.HeavyDashDotDotStyle));
			}
		}

		/// <summary>
		/// Two lines with unit D = Length/1.9.
		/// </summary>
		private class ScaledDoubleStyle : BorderStyle
		{
			private const int ID = 80;

			public override int SortOrder
			{
				get { return 30; }
			}

			public override double InflateWidth(double w)
			{
				return w * 1.9;
			}

			public override double DeflateWidth(double w)
			{
				return w / 1.9;
			}

			/// <summary>
			/// Two D/2-wide lines sit at x ± 0.7D. With Length 3.8 and D 2, they cover x−1.9..x−0.9
			/// and x+0.9..x+1.9, a 1.8 gap; the outer edges at ±0.95D make the span equal Length.
			/// </summary>
			internal override BorderLines.SegmentJoint[] GetSegments(Border border, double x, Side pos, LayoutContext direction, Side side)
			{
                return new BorderLines.SegmentJoint[]{
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x - 0.7 * DeflateWidth(border.Length), pos)),
					new BorderLines.SegmentJoint(border.Color, DeflateWidth(border.Length) / 2d, new BorderOffset(x + 0.7 * DeflateWidth(border.Length), pos)),
				};
			}

			public override int GetLineCount()
			{
				return 2;
			}

			public override string ToString()
			{
				return "double";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ScaledDoubleStyle));
			}
		}

		/// <summary>
		/// One full-width line drawn through the base GetSegments at the full Length. Only the
		/// width mapping differs from SolidStyle.
		/// </summary>
		private class ThickStyle : BorderStyle
		{
			private const int ID = 81;

			public override int SortOrder
			{
				get { return 30; }
			}

			/// <summary>
			/// Adds 0.5 to a width, and DeflateWidth subtracts it again. For widths below 0.5,
			/// DeflateWidth returns a negative value.
			/// </summary>
			public override double InflateWidth(double w)
			{
				return w + 0.5d;
			}

			public override double DeflateWidth(double w)
			{
				return w - 0.5d;
			}

			public override int GetLineCount()
			{
				return 1;
			}

			public override string ToString()
			{
				return "thick";
			}

			public override int GetHashCode()
			{
				return ID;
			}

			public override bool Equals(object obj)
			{
				return (obj != null && obj.GetType() == typeof(BorderStyle.ThickStyle));
			}
		}
	}
}
