/*
 * Lays out a cell as nested boxes: content, then a padding box offset from it by the padding
 * lengths, then a border box offset from the padding box by the border lengths. Margins come from
 * the base BoxModel. Trimming moves content sides by margin, border and padding sums. GetSpacing
 * reports each side's spacing and can split it into current and next values when the owner cannot
 * expand that side. ApplyMask then applies that split by swapping in the next borders and paddings
 * or clearing them, and keeps the offset boxes in step.
 */
using System.Xml;

namespace Dalronia.Formatting {
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using Measure = Dalronia.SideHelper;
	using ContentBuilder = Dalronia.Formatting.EdgeValues;
    using Dalronia.Formatting.Layout;

    internal class FramedCellLayout : BoxModel {

        private readonly IMutableSideValues<Border> borders;
        private readonly IMutableSideValues<Padding> paddings;
        private readonly IPositionTrack paddingBox;
        private readonly IPositionTrack borderBox;

        /// <summary>
        /// Alternate border and padding sets for the next view; they stay null unless the
        /// seven-argument constructor is used, so every read of them checks for null first.
        /// </summary>
        private readonly IMutableSideValues<Border> nextBorders;
        private readonly IMutableSideValues<Padding> nextPaddings;

        public FramedCellLayout(LayoutBox owner, ContentBuilder content, IMutableSideValues<Margin> margins, IMutableSideValues<Border> borders, IMutableSideValues<Padding> paddings)
            : base(owner, content, margins) {

            this.borders = borders;
            this.paddings = paddings;

            // Builds per-side padding lengths so the padding box wraps the content box by exactly
            // that much on each side.
            var paddingOffsets = new ContentBuilder();
            foreach (var side in Measure.All) {
                paddingOffsets[side] = paddings[side].Length;
            }
            paddingBox = new OffsetBox(content, paddingOffsets);

            var borderOffsets = new ContentBuilder();
            foreach (var side in Measure.All) {
                borderOffsets[side] = borders[side].Length;
            }
            // Wraps the padding box rather than the content, so border offsets stack on padding
            // offsets; left padding 2 and left border 1 put the border box 3 from the content.
            borderBox = new OffsetBox(paddingBox, borderOffsets);
        }

        public FramedCellLayout(LayoutBox owner, ContentBuilder content, IMutableSideValues<Margin> margins, IMutableSideValues<Border> borders, IMutableSideValues<Padding> paddings, IMutableSideValues<Border> nextBorders, IMutableSideValues<Padding> nextPaddings)
            : this(owner, content, margins, borders, paddings) {

            this.nextBorders = nextBorders;
            this.nextPaddings = nextPaddings;
        }

        /// <summary>
        /// Copy used by Clone: content, margins, paddings and borders are cloned, but the next sets
        /// are shared with the source by reference.
        /// </summary>
        internal FramedCellLayout(FramedCellLayout source, LayoutBox owner)
            : base(owner, source.content.Clone(), source.margins.Clone(true)) {

            paddings = source.paddings.Clone(false);
            borders = source.borders.Clone(false);
            nextBorders = source.nextBorders;
            nextPaddings = source.nextPaddings;

            // Keeps the source's box chain shape: if the source padding box was the content
            // itself, the copy reuses its own new content; otherwise it builds a fresh OffsetBox
            // over the new content with a cloned offset, so edits to the copy never move the
            // source.
            if (object.ReferenceEquals(source.content, source.paddingBox)) {
                paddingBox = content;
            } else {
                paddingBox = new OffsetBox(content, ((OffsetBox)source.paddingBox).offset.Clone());
            }

            // The same rule one level out, so the border box sits on the copy's own padding box.
            if (object.ReferenceEquals(source.paddingBox, source.borderBox)) {
                borderBox = paddingBox;
            } else {
                borderBox = new OffsetBox(paddingBox, ((OffsetBox)source.borderBox).offset.Clone());
            }
        }

        public IMutableSideValues<Padding> Paddings {
            get { return paddings; }
        }

        /// <summary>
        /// A star margin moves the side from state.Reference by the margin alone; any other margin
        /// moves it from the previous element by margin, border and padding, e.g. margin 4, border
        /// 1, padding 2 gives a delta of -7.
        /// </summary>
        public override void TrimBorder(ContextState state, Side side) {
            LengthMargin margin = (LengthMargin)margins[side];
            if (margin.IsStar) {
                state.currentElement.OffsetSide(state.Reference, -margin.Length, side);
            } else {
                state.currentElement.OffsetSide(state.previousElement, -margin.Length - borders[side].Length - paddings[side].Length, side);
            }
        }

        public override IPositionTrack BorderBox {
            get { return borderBox; }
        }

        public override Border GetBorder(Side side) {
            return borders[side];
        }

        public override BoxModel Clone(LayoutBox owner) {
            return new FramedCellLayout(this, owner);
        }

        /// <summary>
        /// Reads and writes the content box sides directly; the padding and border boxes follow
        /// because they are offsets over it.
        /// </summary>
        public override double this[Side side] {
            get { return content[side]; }
            set { content[side] = value; }
        }

        public override void OffsetSide(ContentBuilder reference, double delta, Side side) {
            content.OffsetSide(reference, delta, side);
        }

        /// <summary>
        /// Ends (start and end) use the same star-margin rule as TrimBorder; sides (leading and
        /// trailing) always subtract the full margin, border and padding sum from previous, with no
        /// star check.
        /// </summary>
        public override void Trim(ContentBuilder previous, ContentBuilder reference, CellRange range, bool preserveSides, bool preserveEnds) {
            if (!preserveEnds) {
                LengthMargin margin = (LengthMargin)margins[range.Start];
                if (margin.IsStar) {
                    OffsetSide(reference, -margin.Length, range.Start);
                } else {
                    OffsetSide(previous, -margin.Length - borders[range.Start].Length - paddings[range.Start].Length, range.Start);
                }

                margin = (LengthMargin)margins[range.End];
                if (margin.IsStar) {
                    OffsetSide(reference, -margin.Length, range.End);
                } else {
                    OffsetSide(previous, -margin.Length - borders[range.End].Length - paddings[range.End].Length, range.End);
                }
            }

            if (!preserveSides) {
                OffsetSide(previous, -((LengthMargin)margins[range.Leading]).Length - borders[range.Leading].Length - paddings[range.Leading].Length, range.Leading);
                OffsetSide(previous, -((LengthMargin)margins[range.Trailing]).Length - borders[range.Trailing].Length - paddings[range.Trailing].Length, range.Trailing);
            }
        }

        public override IPositionTrack PaddingBox {
            get { return paddingBox; }
        }

        public override Padding GetPadding(Side side) {
            return paddings[side];
        }

        public override MetricNode GetSpacing(Side side, bool force, bool flag) {
            MetricNode spacing = new MetricNode();

            // Does the paddings/borders/margins set apply to the current or next view?
            var applies = force || owner.CanExpand(side);

            // When the side cannot expand and a next padding exists, current and next lengths are
            // recorded separately so the caller can tell which value each view gets.
            if (!applies && nextPaddings != null && nextPaddings[side] != null) {
                var currentPadding = paddings[side];
                if (!Padding.IsNullOrEmpty(currentPadding)) {
                    spacing.AddCurrent(currentPadding.Length);
                }
                var nextPadding = nextPaddings[side];
                if (!Padding.IsNullOrEmpty(nextPadding)) {
                    spacing.AddNext(nextPadding.Length);
                }
            } else {
                var padding = paddings[side];
                if (!Padding.IsNullOrEmpty(padding)) {
                    // The single value carries the flag from ShouldApply, telling the node whether
                    // this length is applied.
                    spacing.Add(padding.Length, padding.ShouldApply(applies, true));
                }
            }

            if (!applies && nextBorders != null && nextBorders[side] != null) {
                var currentBorder = borders[side];
                if (!Border.IsNullOrEmpty(currentBorder)) {
                    spacing.AddCurrent(currentBorder.Length);
                }
                var nextBorder = nextBorders[side];
                if (!Border.IsNullOrEmpty(nextBorder)) {
                    spacing.AddNext(nextBorder.Length);
                }
            } else {
                var border = borders[side];

                if (!Border.IsNullOrEmpty(border)) {
                    spacing.Add(border.Length, border.ResolveFlag(applies, true));
                }
            }

            // Only a StackedMargin adds to spacing here, and it is always added with a false flag.
            Margin margin = margins[side];
            if (margin is StackedMargin) {
                spacing.Add(margin.Content, false);
            }

            return spacing;
        }

        /// <summary>
        /// Mirrors GetSpacing: sides that GetSpacing would split are swapped to their next values
        /// here, other sides may be cleared, and the offset boxes are adjusted so they stay equal
        /// to the new lengths.
        /// </summary>
        public override void ApplyMask(SideMap<bool> mask) {
            foreach (var side in Measure.All) {
                bool applies = owner.CanExpand(side);

                // Swaps only when the mask leaves the side unset; the offset moves by the length
                // difference, e.g. border 3 replaced by next border 1 lowers the offset by 2.
                if (!applies && nextBorders != null && nextBorders[side] != null && !mask[side]) {
                    ((OffsetBox)borderBox).offset[side] -= borders[side].Length - nextBorders[side].Length;
                    borders[side] = nextBorders[side];
                    if (nextPaddings != null && nextPaddings[side] != null) {
                        ((OffsetBox)paddingBox).offset[side] -= paddings[side].Length - nextPaddings[side].Length;
                        paddings[side] = nextPaddings[side];
                    }
                } else {
                    var border = borders[side];
                    // Padding is cleared only inside this branch, so a side whose border stays
                    // keeps its padding too.
                    if (border.ResolveFlag(applies, mask[side])) {
                        if (border.Length > 0) {
                            ((OffsetBox)borderBox).offset[side] -= border.Length;
                        }
                        borders[side] = Border.Empty;

                        var padding = paddings[side];
                        if (padding.ShouldApply(applies, mask[side])) {
                            if (padding.Length > 0) {
                                ((OffsetBox)paddingBox).offset[side] -= padding.Length;
                            }
                            paddings[side] = Padding.Empty;
                        }
                    }
                }
            }
        }

        public override bool CanSplit {
            get {
                // Reference equality with the shared EmptyBorders set skips the scan; otherwise
                // any side with a non-empty border blocks splitting.
                if (borders == BoxModel.EmptyBorders) {
                    return true;
                } else {
                    foreach (var side in Measure.All) {
                        if (!Border.IsNullOrEmpty(borders[side])) {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
    }
}
