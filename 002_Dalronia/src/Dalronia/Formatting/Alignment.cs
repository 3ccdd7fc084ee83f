/*
 * Works out where an inline box sits across its parent's line: a shift (Offset, with
 * TrailingOffset beside it), the baseline table it aligns by (Metrics) and the baseline or edge it
 * hangs from (Anchor). ForRow builds a child's alignment from its parent in three steps: the
 * baseline-shift, then the dominant-baseline, then the alignment-baseline. ForContainer and
 * ForImage swap in cell-based metrics, and Complete adds the alignment-adjust shift. A parent
 * gathers its children into running maxima through ExtendFromAnchor, Extend and ExtendStart, folds
 * its edge-anchored children in with MergeExtents, and each such child is then moved by the
 * parent's totals through ApplyAnchorShift.
 */
using System;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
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
	public partial class Alignment
	{
		/// <summary>
		/// ForRow often assigns the parent's instance here instead of building a new one, so a
		/// parent and its children can share one LineMetrics object.
		/// </summary>
		internal LineMetrics Metrics;
		/// <summary>
		/// Forward and Backward mark edge-anchored boxes, which ExtendFromAnchor, MergeExtents,
		/// ApplyAnchorShift and Complete handle apart from every other value.
		/// </summary>
		internal Fonts.FontLocale Anchor;
		public double ScaledDescent;
		public double ScaledAscent;

		internal void Fill(Fonts.Font font, CellRange area, GlyphCode code, double size)
		{
            // Picks the metric kind from the font's hints for this glyph code and writing
            // direction, and uses that kind's edge as the anchor.
            Metrics = new LineMetrics(font.Hints.MetricKindFor(code, area.IsHorizontal), size, area, font);
            Anchor = Metrics.Edge;
			// Font units are scaled to the size and the descent is negated; for example, with
			// Descent2 = -200, Ascent2 = 800, UnitsPerEm = 1000 and size 12, this gives 2.4 here
			// and 9.6 below.
			ScaledDescent = -font.Descent2 * size / font.UnitsPerEm;
			ScaledAscent = font.Ascent2 * size / font.UnitsPerEm;
		}

        /// <summary>
        /// Every maximum starts at negative infinity, so the first Math.Max takes any real value,
        /// and a field left at negative infinity means no child fed it; MergeExtents tests for
        /// exactly that.
        /// </summary>
        public double AboveMax = double.NegativeInfinity;
        public double LeftMax = double.NegativeInfinity;
        public double BelowMax = double.NegativeInfinity;
        public double RightMax = double.NegativeInfinity;
		public double StartExtent = double.NegativeInfinity;
		public double EndExtent = double.NegativeInfinity;

		/// <summary>
		/// Folds the edge-anchored extents into the two sides: a Forward span that reaches past
		/// AboveMax needs the rest below, and a Backward span that reaches past BelowMax needs the
		/// rest above.
		/// </summary>
		public void MergeExtents()
		{
            if (!double.IsNegativeInfinity(LeftMax))
            {
                // Runs when a Forward child was seen, and it also covers RightMax; for example,
                // AboveMax 10, LeftMax 25 and RightMax 18 raise BelowMax to at least 15.
                BelowMax = Math.Max(BelowMax, Math.Max(LeftMax, RightMax) - AboveMax);
            }
            else if (!double.IsNegativeInfinity(RightMax))
            {
                // Runs only when there were Backward children and no Forward ones; for example,
                // BelowMax 4 and RightMax 12 raise AboveMax to at least 8.
                AboveMax = Math.Max(AboveMax, RightMax - BelowMax);
            }
		}

		/// <summary>
		/// Grows the start and end extents by a child's measured sizes, moved by the child's
		/// TrailingOffset; a null child counts as not shifted.
		/// </summary>
		public void ExtendStart(Alignment child, double above, double below)
		{
			double offset = 0;

			if (child != null)
			{
				offset = child.TrailingOffset;
			}

			// In Disregard mode child shifts are ignored, so the child is measured as if it sat on
			// the line.
			if (Mode == ContentDirection.Disregard)
			{
				offset = 0;
			}

			// Raising the child by the offset adds to its start side and takes the same amount
			// from its end side; for example, above 10, below 3 and offset 2 give at least 12 and
			// 1.
			StartExtent = Math.Max(StartExtent, above + offset); //max between advances
			EndExtent = Math.Max(EndExtent, below - offset);
		}

		/// <summary>
		/// Sorts the child's extent by the child's anchor; child must not be null. This uses
		/// child.Offset, not TrailingOffset as ExtendStart does.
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
                    // A Backward-anchored child adds only its shifted below size, to RightMax, for
                    // MergeExtents to fold in later.
                    RightMax = Math.Max(RightMax, below - offset);
					break;
                case Fonts.FontLocale.Forward:
                    LeftMax = Math.Max(LeftMax, above + offset);
					break;
				default:
                    // Every anchor other than the two edges feeds the ordinary above and below
                    // maxima directly.
                    AboveMax = Math.Max(AboveMax, above + offset);
                    BelowMax = Math.Max(BelowMax, below - offset);
					break;
			}
		}

		/// <summary>
		/// Takes extents that need no anchor or offset handling; the Include(double, double) alias
		/// calls this.
		/// </summary>
		public virtual void Extend(double above, double below)
		{
			AboveMax = Math.Max(AboveMax, above);
			BelowMax = Math.Max(BelowMax, below);
		}

		/// <summary>
		/// Moves an edge-anchored box by its parent's totals, down by BelowMax for Backward and up
		/// by AboveMax for Forward. It reads the parent's fields as they stand, so it sees the
		/// merged values only if the parent's MergeExtents ran first; other anchors are left as
		/// they are.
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

		/// <summary>
		/// Both shifts start at 0; ForRow and Complete set Offset, and ApplyAnchorShift moves both
		/// by the same amount.
		/// </summary>
		public double Offset;
		public double TrailingOffset;

		internal ContentDirection Mode;
		internal ContentAlignment2 Placement;

		internal ScaleMode Sizing;
	    public Dalronia.TextData.SimpleFuzzy Source;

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
		/// <summary>
		/// The two Include overloads differ in routing: with a child, the extent is sorted by that
		/// child's anchor; without one, it goes straight to the above and below maxima.
		/// </summary>
		public void Include(Alignment child, double above, double below) { ExtendFromAnchor(child, above, below); }
		public void Include(double above, double below) { Extend(above, below); }
		public void Resolve() { MergeExtents(); }
		public void Attach(Alignment parent) { ApplyAnchorShift(parent); }
		public void Place(Alignment child, double above, double below) { ExtendStart(child, above, below); }
		/// <summary>
		/// ScaledSize reads and writes Anchor, not a size value.
		/// </summary>
		internal Fonts.FontLocale ScaledSize { get { return Anchor; } set { Anchor = value; } }
		internal ContentAlignment2 BaselineMode { get { return Placement; } set { Placement = value; } }
		internal ScaleMode Kind { get { return Sizing; } set { Sizing = value; } }
		internal ContentDirection Direction { get { return Mode; } set { Mode = value; } }

		/// <summary>
		/// The accumulated baseline offset under the name the cell layout's border painter reads it by
		/// (CellLayout.NestedTypes PaintBorders: `layout.Parent.Align.Baseline`; LayoutBox.NestedTypes Paint, its twin line, writes Baseline).
		/// </summary>
		public double Baseline { get { return TrailingOffset; } set { TrailingOffset = value; } }

		/// <summary>
		/// The cell layout's (gen B's) twins of CreateStacked and CreateAligned (Alignment.Fo.cs): both build
		/// from ForRow and then replace Metrics with the cell-based variant, keeping the anchor chosen for the
		/// content.
		/// </summary>
		internal static Alignment ForContainer(CellLayout cell, Alignment parent, AttributeNameTable names, TextBuffer buffer)
		{
			Alignment alignment = ForRow(cell, parent, names, buffer);
			// The new metrics take ForRow's Metrics.Edge, which the dominant-baseline step chose;
			// alignment.Anchor comes from the alignment-baseline step and can differ from that
			// edge.
			alignment.Metrics = new LineMetrics.DiagonalLineMetrics(cell, alignment.Metrics.Edge);
			return alignment;
		}

		internal static Alignment ForImage(CellLayout cell, Alignment parent, AttributeNameTable names, TextBuffer buffer)
		{
			Alignment alignment = ForRow(cell, parent, names, buffer);
			alignment.Metrics = new LineMetrics.VerticalLineMetrics(cell, alignment.Metrics.Edge);
			return alignment;
		}

		/// <summary>
		/// The cell layout's twin of ApplyAttributeOffset: adds the alignment-adjust keyword's shift to
		/// alignment.Offset after ForRow has set the base offset. A NaN baselineOffset makes type 2 fall back
		/// to the anchor rule; a length that resolves to NaN leaves Offset unchanged.
		/// </summary>
		internal static void Complete(CellLayout cell, Dalronia.Formatting.Contents.ContentElement content, Alignment alignment, Alignment parent, double startExtent, double endExtent, double baselineOffset, bool isFinal, AttributeNameTable names)
		{
			// Reads the alignment-adjust attribute through the content element's indexer; a Type
			// value with no case below (such as 0) leaves Offset unchanged.
			KeywordAttribute attribute = content[names.AlignmentAdjust];

			switch (attribute.Type)
			{
				case 1:
				case 2:
					// Type 1 always takes the anchor rule; type 2 takes the given baselineOffset
					// instead whenever that value is a number.
					if (attribute.Type == 2 && !double.IsNaN(baselineOffset))
					{
						alignment.Offset -= baselineOffset;
						break;
					}

					// Anchor rule: a Forward box moves up by its start extent, a Backward box
					// moves down by its end extent, and any other anchor subtracts the metric's
					// own value at that baseline; for example, Metrics[Alphabetic] = 3 takes an
					// Offset of 5 to 2.
					switch (alignment.Anchor)
					{
						case Fonts.FontLocale.Forward:
							alignment.Offset -= startExtent;
							break;
						case Fonts.FontLocale.Backward:
							alignment.Offset += endExtent;
							break;
						default:
							alignment.Offset -= alignment.Metrics[alignment.Anchor];
							break;
					}
					break;
				// These keywords name an edge or a baseline directly, apart from the box's anchor;
				// the edge pairs reuse the two extents and the baseline cases subtract that
				// baseline's metric.
				case 3:
				case 13:
					alignment.Offset -= startExtent;
					break;
				case 4:
				case 15:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.TextBeforeEdge];
					break;
				case 5:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Central];
					break;
				case 6:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Middle];
					break;
				case 7:
				case 14:
					alignment.Offset += endExtent;
					break;
				case 8:
				case 16:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.TextAfterEdge];
					break;
				case 9:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Alphabetic];
					break;
				case 10:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Ideographic];
					break;
				case 11:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Hanging];
					break;
				case 12:
					alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Mathematical];
					break;
				case -1:
					// The cast throws InvalidCastException if an attribute of type -1 is not a
					// LengthAttribute; the length is resolved against the cell.
					double value = ((LengthAttribute)(object)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, cell, Dalronia.Xml.Css.AttributeKind.Default);
					if (!double.IsNaN(value))
					{
						alignment.Offset += value;
					}
					break;
			}
		}

		/// <summary>
		/// The cell layout's twin of CreateFromContent: works out the box's shift, its metrics and its
		/// anchor in that order. The parent and its Source must not be null.
		/// </summary>
		internal static Alignment ForRow(CellLayout cell, Alignment parent, AttributeNameTable names, TextBuffer buffer)
		{
			// The area is built from the cell span's writing mode, and the child shares the
			// parent's Source reference rather than a copy.
			Dalronia.Formatting.Contents.ContentElement tag = cell.Content2;
			CellRange area = CellRange.Create(0, cell.Span.WritingMode);
			Alignment alignment = new Alignment();
			alignment.Source = parent.Source;
			// The first shift is scaled by the element's own size. Case 3 below recomputes it
			// against the parent's scale.
			alignment.Offset = ComputeShift(tag, area, parent.Source.Data.Optimum, tag.Width, names, buffer);
			// The anchor starts as the parent's edge; only DominantBaseline types 2 and 5 to 12
			// choose another one.
			Fonts.FontLocale anchor = parent.Metrics.Edge;
			int baseline = tag[names.DominantBaseline].Type;
			switch (baseline)
			{
				// New metrics are made only when there is a nonzero shift and the element's size
				// differs from the parent's scale; otherwise the parent's metrics are shared.
				case 1:
					if (alignment.Offset != 0 && tag.Width != parent.Metrics.Scale)
					{
						alignment.Metrics = new LineMetrics(parent.Metrics, tag.Width);
					}
					else
					{
						alignment.Metrics = parent.Metrics;
					}
					break;
				// This overwrites the first shift, using the parent's scale in place of tag.Width.
				case 3:
					alignment.Metrics = parent.Metrics;
					alignment.Offset = ComputeShift(tag, area, parent.Source.Data.Optimum, parent.Metrics.Scale, names, buffer);
					break;
				// Unlike case 1, this rescales whenever the size differs, even with no shift.
				case 4:
					if (tag.Width != parent.Metrics.Scale)
					{
						alignment.Metrics = new LineMetrics(parent.Metrics, tag.Width);
					}
					else
					{
						alignment.Metrics = parent.Metrics;
					}
					break;
				case 2:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
					// Case 13 leaves the anchor at the parent's edge, but it can still get new
					// metrics below if the font, size or orientation differ.
					Fonts.Font font = tag.FindFont(buffer);
					switch (baseline)
					{
						// The anchor comes from the font's hints for the style's glyph code; with
						// no font, or with Default2, it stays at the parent's edge.
						case 2:
							GlyphCode code = tag.Style.Kind;
							if (font != null && code != GlyphCode.Default2)
							{
								anchor = font.Hints.MetricKindFor(code, area.IsHorizontal);
							}
							break;
						case 5:
							anchor = Fonts.FontLocale.Alphabetic;
							break;
						case 6:
							anchor = Fonts.FontLocale.Ideographic;
							break;
						case 7:
							anchor = Fonts.FontLocale.Hanging;
							break;
						case 8:
							anchor = Fonts.FontLocale.Mathematical;
							break;
						case 9:
							anchor = Fonts.FontLocale.Central;
							break;
						case 10:
							anchor = Fonts.FontLocale.Middle;
							break;
						case 11:
							anchor = Fonts.FontLocale.TextAfterEdge;
							break;
						case 12:
							anchor = Fonts.FontLocale.TextBeforeEdge;
							break;
					}

					// The parent's metrics are reused only when the anchor, font, size and
					// orientation all match; a null font counts as a match.
					if (anchor == parent.Metrics.Edge
						&& (font == null || ReferenceEquals(font, parent.Metrics.Font))
						&& tag.Width == parent.Metrics.Scale && area.Orientation == parent.Metrics.Context.Orientation)
					{
						alignment.Metrics = parent.Metrics;
					}
					else
					{
						// A missing font falls back to the parent's metrics font.
						alignment.Metrics = new LineMetrics(anchor, tag.Width, area, font ?? parent.Metrics.Font);
					}
					break;
				default:
					alignment.Metrics = parent.Metrics;
					break;
			}

			alignment.Anchor = anchor;
			// Each baseline keyword moves the box by the parent's position for that baseline. Edge
			// anchors (Forward, Backward) add nothing here; ApplyAnchorShift handles them later.
			switch (tag[names.AlignmentBaseline].Type)
			{
				// For the glyph-code keyword, the anchor and the shift come from the font's hints,
				// for example, a parent Metrics value of 4 at that anchor raises an Offset of 0 to
				// 4. Without a font or a glyph code it falls back to the parent's edge, with no
				// shift added.
				case 1:
					Fonts.Font ffont = tag.FindFont(buffer);
					if (tag.Style.Kind != GlyphCode.Default2 && ffont != null)
					{
						alignment.Anchor = ffont.Hints.MetricKindFor(tag.Style.Kind, area.IsHorizontal);
						alignment.Offset += parent.Metrics[alignment.Anchor];
					}
					else
					{
						alignment.Anchor = parent.Metrics.Edge;
					}
					break;
				case 2:
					alignment.Anchor = parent.Metrics.Edge;
					break;
				case 3:
				case 13:
					alignment.Anchor = Fonts.FontLocale.Forward;
					break;
				case 4:
				case 15:
					alignment.Anchor = Fonts.FontLocale.TextBeforeEdge;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.TextBeforeEdge];
					break;
				case 5:
					alignment.Anchor = Fonts.FontLocale.Central;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Central];
					break;
				case 6:
					alignment.Anchor = Fonts.FontLocale.Middle;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Middle];
					break;
				case 7:
				case 14:
					alignment.Anchor = Fonts.FontLocale.Backward;
					break;
				case 8:
				case 16:
					alignment.Anchor = Fonts.FontLocale.TextAfterEdge;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.TextAfterEdge];
					break;
				case 9:
					alignment.Anchor = Fonts.FontLocale.Alphabetic;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Alphabetic];
					break;
				case 10:
					alignment.Anchor = Fonts.FontLocale.Ideographic;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Ideographic];
					break;
				case 11:
					alignment.Anchor = Fonts.FontLocale.Hanging;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Hanging];
					break;
				case 12:
					alignment.Anchor = Fonts.FontLocale.Mathematical;
					alignment.Offset += parent.Metrics[Fonts.FontLocale.Mathematical];
					break;
				default:
					alignment.Anchor = parent.Metrics.Edge;
					break;
			}

			return alignment;
		}

		/// <summary>
		/// The cell layout's twin of the gen-A ComputeShift: a null tag gives no shift. The sub- and
		/// superscript keywords use the font's OS/2 script offsets scaled by size / UnitsPerEm; without a
		/// font they fall back to 0.3 and 0.7 of fontSize. An unresolvable length gives 0.
		/// </summary>
		private static double ComputeShift(Dalronia.Formatting.Contents.ContentElement tag, CellRange area, double fontSize, double size, AttributeNameTable names, TextBuffer buffer)
		{
			// In ForRow, fontSize is the parent Source's Optimum and size is the element's own
			// width, or the parent's scale for dominant-baseline type 3. So script offsets read
			// from a font scale by size, while the fallbacks scale by fontSize.
			if (tag == null)
			{
				return 0;
			}

			KeywordAttribute attribute = names.BaselineShift.GetEffectiveValue(tag);
			switch (attribute.Type)
			{
				case 1:
					return 0;
				case 2:
					Fonts.Font ffont = tag.FindFont(buffer);
					if (ffont != null)
					{
						// The subscript offset is negated so the box moves down; for example, size
						// 12, UnitsPerEm 1000 and a SubscriptYOffset of 150 give -1.8. Without a
						// font, a fontSize of 10 gives -3.
						return -size / ffont.UnitsPerEm * ffont.ScriptMetrics.SubscriptYOffset;
					}
					else
					{
						return -fontSize * 0.3;
					}
				case 3:
					Fonts.Font font = tag.FindFont(buffer);
					if (font != null)
					{
						return size / font.UnitsPerEm * font.ScriptMetrics.SuperscriptYOffset;
					}
					else
					{
						return fontSize * 0.7;
					}
				default:
					// Any other type is taken as a length, resolved with no element context and
					// with fontSize passed as the third argument; the cast throws
					// InvalidCastException if the attribute is not a LengthAttribute.
					double shift = ((LengthAttribute)(object)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, null, fontSize);
					if (!double.IsNaN(shift))
					{
						return shift;
					}
					return 0;
			}
		}
	}
}
