using System;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Layout.Nodes;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;


namespace Dalronia.Formatting
{
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	/// <summary>
	/// Holds one inline box's vertical alignment: its baseline anchor, its shift from the parent's
	/// baseline, and the extents gathered from its children. The extents begin at negative
	/// infinity, so the first Math.Max with any real value replaces them.
	/// </summary>
	public partial class Alignment
	{
		internal LineMetrics Metrics;
		internal Fonts.FontLocale Anchor;
		public double ScaledDescent;
		public double ScaledAscent;

		internal void Fill(Fonts.Font font, CellRange area, GlyphCode code, double size)
		{
            Metrics = new LineMetrics(font.Hints.MetricKindFor(code, area.IsHorizontal), size, area, font);
            Anchor = Metrics.Edge;
			// Font units become scaled units by size / UnitsPerEm. With UnitsPerEm 1000, size 12
			// and Descent -200, this gives 2.4. The sign flip makes the descent a positive
			// distance below the baseline.
			ScaledDescent = -font.Descent2 * size / font.UnitsPerEm;
			ScaledAscent = font.Ascent2 * size / font.UnitsPerEm;
		}

        public double AboveMax = double.NegativeInfinity;
        public double LeftMax = double.NegativeInfinity;
        public double BelowMax = double.NegativeInfinity;
        public double RightMax = double.NegativeInfinity;
		public double StartExtent = double.NegativeInfinity;
		public double EndExtent = double.NegativeInfinity;

		/// <summary>
		/// Folds the AfterEdge and Width2 extents into the plain above/below maxima. Call it after
		/// every child has been added and before ApplyAnchorShift reads AboveMax and BelowMax.
		/// </summary>
		public void MergeExtents()
		{
            // When LeftMax is set, the tallest box aligned at either edge is laid over the
            // existing above extent, and any excess goes below. For example, LeftMax 20 and
            // AboveMax 12 make BelowMax at least 8.
            if (!double.IsNegativeInfinity(LeftMax))
            {
                BelowMax = Math.Max(BelowMax, Math.Max(LeftMax, RightMax) - AboveMax);
            }
            else if (!double.IsNegativeInfinity(RightMax))
            {
                AboveMax = Math.Max(AboveMax, RightMax - BelowMax);
            }
		}

		/// <summary>
		/// A null child counts as offset 0. In Absolute mode the child's shift is ignored, so the
		/// child counts as if it sat on the baseline.
		/// </summary>
		public void ExtendStart(Alignment child, double above, double below)
		{
			double offset = 0;

			if (child != null)
			{
				offset = child.TrailingOffset;
			}

			if (Mode == ContentDirection.Disregard)
			{
				offset = 0;
			}

			StartExtent = Math.Max(StartExtent, above + offset); //max between advances
			EndExtent = Math.Max(EndExtent, below - offset);
		}

		/// <summary>
		/// The child must not be null here. Its anchor decides which extent it grows: edge-aligned
		/// children are kept apart until MergeExtents.
		/// </summary>
		public void ExtendFromAnchor(Alignment child, double above, double below)
		{
			double offset = child.Offset;

			if (Mode == ContentDirection.Disregard)
			{
				offset = 0;
			}

			switch (child.Anchor)
			{
                case Fonts.FontLocale.Backward:
                    RightMax = Math.Max(RightMax, below - offset);
					break;
                case Fonts.FontLocale.Forward:
                    LeftMax = Math.Max(LeftMax, above + offset);
					break;
				default:
                    AboveMax = Math.Max(AboveMax, above + offset);
                    BelowMax = Math.Max(BelowMax, below - offset);
					break;
			}
		}

		public virtual void Extend(double above, double below)
		{
			AboveMax = Math.Max(AboveMax, above);
			BelowMax = Math.Max(BelowMax, below);
		}

		/// <summary>
		/// Moves an edge-aligned box once the parent's final extents are known. Offset and
		/// TrailingOffset must be shifted together so that later ExtendStart calls stay in step.
		/// </summary>
		public void ApplyAnchorShift(Alignment parent)
		{
			switch (Anchor)
			{
                case Fonts.FontLocale.Backward:
					Offset -= parent.BelowMax;
					TrailingOffset -= parent.BelowMax;
					break;
                case Fonts.FontLocale.Forward:
					Offset += parent.AboveMax;
					TrailingOffset += parent.AboveMax;
					break;
			}
		}

		public double Offset;
		public double TrailingOffset;

		internal ContentDirection Mode;
		internal ContentAlignment2 Placement;

		internal ScaleMode Sizing;
	    public Dalronia.TextData.SimpleFuzzy Source;

		/// <summary>
		/// The fields under the names the cell layout's twin of LayoutBox.5's line placement reads
		/// them by (CellLayout.6: the same cases in the same order).
		/// </summary>
		public double n5FD5 { get { return ScaledAscent; } set { ScaledAscent = value; } }
		public double n5FD4 { get { return ScaledDescent; } set { ScaledDescent = value; } }
		public double n5FF9 { get { return StartExtent; } set { StartExtent = value; } }
		public double n5FFA { get { return EndExtent; } set { EndExtent = value; } }
		public double n6001 { get { return AboveMax; } set { AboveMax = value; } }
		public double n6002 { get { return BelowMax; } set { BelowMax = value; } }
		public Dalronia.TextData.SimpleFuzzy n3C8D { get { return Source; } set { Source = value; } }
		public double n5FFF { get { return Offset; } set { Offset = value; } }
		public double n6000 { get { return TrailingOffset; } set { TrailingOffset = value; } }
		public void n6003() { MergeExtents(); }
		public void n6004(Alignment child, double above, double below) { ExtendFromAnchor(child, above, below); }

		/// <summary>
		/// The same fields and steps under the names the XHTML block (FormattedBlock) calls them by;
		/// TableCellBox's OnEndRender/OnBeginRender is its twin step for step.
		/// </summary>
		public double Ascent { get { return StartExtent; } set { StartExtent = value; } }
		public double Descent { get { return EndExtent; } set { EndExtent = value; } }
		public double MaxAscent { get { return AboveMax; } set { AboveMax = value; } }
		public double MaxDescent { get { return BelowMax; } set { BelowMax = value; } }
		public double TextAscent { get { return ScaledAscent; } set { ScaledAscent = value; } }
		public double TextDescent { get { return ScaledDescent; } set { ScaledDescent = value; } }
		public double Shift { get { return Offset; } set { Offset = value; } }
		public double BaselineOffset { get { return TrailingOffset; } set { TrailingOffset = value; } }
		public Dalronia.TextData.SimpleFuzzy LineSpacing { get { return Source; } set { Source = value; } }
		public void Include(Alignment child, double above, double below) { ExtendFromAnchor(child, above, below); }
		public void Include(double above, double below) { Extend(above, below); }
		public void Resolve() { MergeExtents(); }
		public void Attach(Alignment parent) { ApplyAnchorShift(parent); }
		public void Place(Alignment child, double above, double below) { ExtendStart(child, above, below); }
		internal Fonts.FontLocale ScaledSize { get { return Anchor; } set { Anchor = value; } }
		internal ContentAlignment2 BaselineMode { get { return Placement; } set { Placement = value; } }
		internal ScaleMode Kind { get { return Sizing; } set { Sizing = value; } }
		internal ContentDirection Direction { get { return Mode; } set { Mode = value; } }

		/// <summary>
		/// The same fields and steps under the names the Word block (ContentBlock) and the cell
		/// layout (CellLayout.FinalizeLayout) read them by; the XHTML block's lines are their twins.
		/// </summary>
		internal Fonts.FontLocale n5FD1 { get { return Anchor; } set { Anchor = value; } }
		internal LineMetrics n5FD2 { get { return Metrics; } set { Metrics = value; } }
		internal ContentAlignment2 n5FDD { get { return Placement; } set { Placement = value; } }
		internal ScaleMode n5FD6 { get { return Sizing; } set { Sizing = value; } }
		internal ContentDirection n5FE0 { get { return Mode; } set { Mode = value; } }
		public void n6004(double above, double below) { Extend(above, below); }
		public void n600B(Alignment parent) { ApplyAnchorShift(parent); }
		public void n600C(Alignment child, double above, double below) { ExtendStart(child, above, below); }
	}
}
