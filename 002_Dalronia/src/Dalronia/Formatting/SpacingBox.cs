/*
 * Computes a cell's box edges by stacking padding and border offsets over the base edge values.
 * The base values are wrapped once with per-side padding lengths, and that result is wrapped again
 * with per-side border lengths. BaseValues therefore exposes the outer, bordered layer and
 * EmptyValues the padded one. ShiftMargin, Trim and BuildRunInfo subtract or report margin, border
 * and padding lengths per side. Prepare rewrites the border and padding sets and their offsets in
 * place, which is why the copy constructor clones those sets.
 */
using System.Collections.Generic;
using Dalronia.Formatting.Layout;

namespace Dalronia.Formatting
{
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
	using BorderSide = Dalronia.Side;
	using Extent = Dalronia.Formatting.Layout.Range;
    public class SpacingBox : ContentMargins
    {
        /// <summary>
        /// Per-side border set. Prepare may replace entries with the alternate border or
        /// Border.Empty, so a copy needs its own clone.
        /// </summary>
        private readonly IMutableSideValues<Border> _Borders;

        private readonly IMutableSideValues<Padding> _Paddings;

        /// <summary>
        /// Base values offset by each side's padding length; Prepare lowers these offsets when a
        /// padding is swapped or removed.
        /// </summary>
        private readonly IColorSource _PaddedValues;

        /// <summary>
        /// Padded values offset again by border lengths, so each side stacks base, padding and
        /// border offsets; Prepare lowers these when a border changes.
        /// </summary>
        private readonly IColorSource _BorderedValues;

        /// <summary>
        /// Optional per-side borders that replace _Borders on sides that are neither continued nor
        /// dirty; null when the five-argument constructor is used.
        /// </summary>
        private readonly IMutableSideValues<Border> _AlternateBorders;

        private readonly IMutableSideValues<Padding> _AlternatePaddings;

        public SpacingBox(CellLayout owner, LayoutContent baseValues, IMutableSideValues<Margin> marginValues, IMutableSideValues<Border> borders, IMutableSideValues<Padding> paddings)
            : base(owner, baseValues, marginValues)
        {
            _Borders = borders;
            _Paddings = paddings;
            // Each side's entry is that side's padding length, e.g. a left padding of 4 gives a
            // left offset of 4.
            var paddingSizes = new LayoutContent();
            foreach (BorderSide d in BorderSides.All)
                paddingSizes[d] = _Paddings[d].Length;
            _PaddedValues = new OffsetCoordinates(baseValues, paddingSizes);

            // Border offsets wrap the padded layer rather than the base, so changing a border
            // offset leaves the padding offsets untouched.
            var borderSizes = new LayoutContent();
            foreach (BorderSide d in BorderSides.All)
                borderSizes[d] = _Borders[d].Length;
            _BorderedValues = new OffsetCoordinates(_PaddedValues, borderSizes);
        }

        public SpacingBox(CellLayout owner, LayoutContent baseValues, IMutableSideValues<Margin> marginValues, IMutableSideValues<Border> borders, IMutableSideValues<Padding> paddings, IMutableSideValues<Border> alternateBorders, IMutableSideValues<Padding> alternatePaddings)
            : this(owner, baseValues, marginValues, borders, paddings)
        {
            _AlternateBorders = alternateBorders;
            _AlternatePaddings = alternatePaddings;
        }

        /// <summary>
        /// Copy constructor used by Clone. Paddings, borders and margins are cloned so that Prepare
        /// on the copy cannot alter the source's arrays. The alternate sets, which Prepare only
        /// reads, are shared with the source.
        /// </summary>
        internal SpacingBox(SpacingBox source, CellLayout owner)
            : base(owner, source.baseValues.Clone(), source.marginValues.Clone(true))
        {
            _Paddings = source._Paddings.Clone(false);
            _Borders = source._Borders.Clone(false);
            _AlternateBorders = source._AlternateBorders;
            _AlternatePaddings = source._AlternatePaddings;
            // Keeps the source's layering: if its padded layer was the base object itself, the
            // copy reuses its own cloned base; otherwise the offsets are cloned onto a new layer.
            if (ReferenceEquals(source.baseValues, source._PaddedValues))
                _PaddedValues = baseValues;
            else
                _PaddedValues = new OffsetCoordinates(baseValues, ((OffsetCoordinates)source._PaddedValues).offsets.Clone());

            // Same rule one level out, so the copy's bordered layer wraps the copy's padded layer,
            // never the source's.
            if (ReferenceEquals(source._PaddedValues, source._BorderedValues))
                _BorderedValues = _PaddedValues;
            else
                _BorderedValues = new OffsetCoordinates(_PaddedValues, ((OffsetCoordinates)source._BorderedValues).offsets.Clone());
        }

        public IMutableSideValues<Padding> Paddings
        {
            get { return _Paddings; }
        }

        public override void ShiftMargin(LayoutState state, BorderSide side)
        {
            // A star margin shifts toward the right run by its own length only. Any other margin
            // also takes that side's border and padding against the left run, e.g. margin 5,
            // border 1, padding 2 shifts by -8.
            var margin = (LengthMargin)marginValues[side];
            if (margin.IsStar)
            {
                state.currentRun.ShiftValue(state.rightRun, -margin.Length, side);
                return;
            }
            state.currentRun.ShiftValue(state.leftRun, -margin.Length - _Borders[side].Length - _Paddings[side].Length, side);
        }

        public override IColorSource BaseValues
        {
            get { return _BorderedValues; }
        }

        public override Border GetInsets(BorderSide side)
        {
            return _Borders[side];
        }

        public override ContentMargins Clone(CellLayout owner)
        {
            return new SpacingBox(this, owner);
        }

        public override double this[BorderSide side]
        {
            // Reads and writes the unwrapped base values, not the bordered layer that BaseValues
            // returns.
            get { return baseValues[side]; }
            set { baseValues[side] = value; }
        }

        public override void ShiftValue(LayoutContent target, double delta, BorderSide side)
        {
            baseValues.ShiftValue(target, delta, side);
        }

        public override void Trim(LayoutContent size, LayoutContent rowSize, GridContext range, bool horizontal, bool vertical)
        {
            // Start and end are trimmed unless vertical, Before and After unless horizontal. A
            // star start or end margin comes off rowSize by its own length; every other case
            // removes margin, border and padding from size.
            var start = range.Start;
            var end = range.End;
            if (!vertical)
            {
                // Trim margins:

                var margin = (LengthMargin)marginValues[start];
                if (margin.IsStar)
                    ShiftValue(rowSize, -margin.Length, start);
                else
                    ShiftValue(size, -margin.Length - _Borders[start].Length - _Paddings[start].Length, start);

                margin = (LengthMargin)marginValues[end];
                if (margin.IsStar)
                    ShiftValue(rowSize, -margin.Length, end);
                else
                    ShiftValue(size, -margin.Length - _Borders[end].Length - _Paddings[end].Length, end);
            }

            if (!horizontal)
            {
                // Before and After margins get no star check, so their full length plus border and
                // padding always comes off size.
                ShiftValue(size, -((LengthMargin)marginValues[range.Before]).Length - _Borders[range.Before].Length - _Paddings[range.Before].Length, range.Before);
                ShiftValue(size, -((LengthMargin)marginValues[range.After]).Length - _Borders[range.After].Length - _Paddings[range.After].Length, range.After);
            }
        }

        public override IColorSource EmptyValues
        {
            get { return _PaddedValues; }
        }

        public override Padding GetPadding(BorderSide side)
        {
            return _Paddings[side];
        }

        public override Extent BuildRunInfo(BorderSide side, bool continued, bool last)
        {
            var info = new Extent();
            // A side counts as split if the caller marks the run continued or the owner is
            // continued at that side.
            bool split = continued || owner.IsContinuedAt(side);
            // On an unsplit side with an alternate padding, the regular padding is recorded for
            // the first run and the alternate for later runs. Otherwise a single entry is added,
            // flagged by ShouldApply.
            if (!split && _AlternatePaddings != null && _AlternatePaddings[side] != null)
            {
                var padding = _Paddings[side];
                if (!Padding.IsNullOrEmpty(padding))
                    info.AddFirst(padding.Length);
                var alternate = _AlternatePaddings[side];
                if (!Padding.IsNullOrEmpty(alternate))
                    info.AddRest(alternate.Length);
            }
            else
            {
                var padding = _Paddings[side];
                if (!Padding.IsNullOrEmpty(padding))
                    info.Add(padding.Length, padding.ShouldApply(split, true));
            }

            // Borders follow the same first/rest rule as paddings, with ResolveFlag supplying the
            // flag when no alternate applies.
            if (!split && _AlternateBorders != null && _AlternateBorders[side] != null)
            {
                var border = _Borders[side];
                if (!Border.IsNullOrEmpty(border))
                    info.AddFirst(border.Length);
                var alternate = _AlternateBorders[side];
                if (!Border.IsNullOrEmpty(alternate))
                    info.AddRest(alternate.Length);
            }
            else
            {
                var border = _Borders[side];
                if (!Border.IsNullOrEmpty(border))
                    info.Add(border.Length, border.ResolveFlag(split, true));
            }

            // Only stacked margins contribute, adding their content with the flag false.
            var margin = marginValues[side];
            if (margin is StackedMargin)
                info.Add(margin.Content, false);
            return info;
        }

        public override void Prepare(SideMap<bool> dirty)
        {
            foreach (BorderSide side in BorderSides.All)
            {
                bool split = owner.IsContinuedAt(side);
                // On an unsplit, clean side, an alternate border is swapped in and the bordered
                // offset drops by the length difference, e.g. border 3 replaced by alternate 1
                // lowers it by 2. Paddings swap the same way when an alternate padding exists.
                if (!split && _AlternateBorders != null && _AlternateBorders[side] != null && !dirty[side])
                {
                    ((OffsetCoordinates)_BorderedValues).offsets[side] -= _Borders[side].Length - _AlternateBorders[side].Length;
                    _Borders[side] = _AlternateBorders[side];
                    if (_AlternatePaddings != null && _AlternatePaddings[side] != null)
                    {
                        ((OffsetCoordinates)_PaddedValues).offsets[side] -= _Paddings[side].Length - _AlternatePaddings[side].Length;
                        _Paddings[side] = _AlternatePaddings[side];
                    }
                }
                else
                {
                    var border = _Borders[side];
                    // When ResolveFlag drops the border, its length comes off the bordered offset
                    // and it becomes Border.Empty. Padding is tested only in this branch, so a
                    // kept border also keeps its padding.
                    if (border.ResolveFlag(split, dirty[side]))
                    {
                        if (border.Length > 0d)
                            ((OffsetCoordinates)_BorderedValues).offsets[side] -= border.Length;
                        _Borders[side] = Border.Empty;
                        var padding = _Paddings[side];
                        if (padding.ShouldApply(split, dirty[side]))
                        {
                            if (padding.Length > 0d)
                                ((OffsetCoordinates)_PaddedValues).offsets[side] -= padding.Length;
                            _Paddings[side] = Padding.Empty;
                        }
                    }
                }
            }
        }

        public override bool IsFixed
        {
            get
            {
                // Shortcut for the shared EmptyInsets set; otherwise the box is fixed only if
                // every side's border is null or empty.
                if (ReferenceEquals(_Borders, EmptyInsets))
                    return true;
                foreach (BorderSide side in BorderSides.All)
                {
                    if (!Border.IsNullOrEmpty(_Borders[side]))
                        return false;
                }
                return true;
            }
        }
    }
}
