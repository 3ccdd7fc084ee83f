/*
 * Breaks a layout box's text runs into line segments and draws them. Dispatch picks one of three
 * passes by the context's mode: FormatText for real formatting, TrackLines for minimum width and
 * LimitWidth for maximum width. Each pass walks a BorderContext whose Anchor enumerator advances
 * toward Limit, calls PrintUnitData for every run and then acts on the run's line-break flags.
 * Pending extents are emitted to the solver as cells through FlushPending, or the pass ends in
 * FinishBreak, which records CurrentSegment. RenderLine later draws that segment with spacing
 * taken from TrailingBorder and LeadingBorder, and DistributeSpace measures its word and space
 * spans. The nested classes are state and plan holders that column, table and paragraph layout
 * share.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Fonts;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Text;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting.Layout
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using CellOffset = Dalronia.Vector;
	using SideFlags = Dalronia.Alignment2;
	using Measure = Dalronia.SideHelper;
	using Sentinels = Dalronia.TextData;
	using ArrangeRequest = Dalronia.Formatting.EdgeValues;
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using WidthMode = Dalronia.Formatting.FormatOption;
	using RangeItem = Dalronia.Interval;
	using SplitPoint = Dalronia.Formatting.Layout.SplitRequest;
	using Unicode = Dalronia.Text.Unicode;
	using GlyphMetrics = Dalronia.Fonts.GlyphLayout;
	using ContentFlow = Dalronia.Formatting.Contents.FlowDirection2;
	using PageContext = Dalronia.Publisher.Layout.PropertyBinding;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
    internal partial class LayoutBox : FormatNode.AreaBase
    {
        /// <summary>
        /// FormatText clears these flag bits on each run it turns into generated NoBreak text,
        /// before it inserts a label.
        /// </summary>
        private const TextOptions LabelResetMask = (TextOptions)0x78;

        private static readonly SpanOrderComparer defaultPadding = new SpanOrderComparer();
        private static readonly EndPositionComparer defaultSpacing = new EndPositionComparer();

        /// <summary>
        /// Emits the pending Extent as a cell from Origin to Label (or Origin) and the pending
        /// Offset as a cell from there to the anchor. It then stores CurrentSegment, spanning
        /// Origin to the anchor with both extents summed. It returns Stop|Handled only when the
        /// anchor sits exactly on a set Limit, the context is not visible and the anchor run has no
        /// MandatoryBreak. Otherwise it returns Overflow|Handled, and a mandatory break at the
        /// anchor also marks the solver Complete.
        /// </summary>
        protected internal ArrangeResult FinishBreak(BorderContext context)
        {
            // The current stage gets fresh metrics first, so the cells ended below are measured
            // from empty.
            context.Style.Solver.currentStage.Metrics = new MetricNode();
            if (context.Extent != null)
            {
                CellStyle leading = new CellStyle(context.Origin, context.Label ?? context.Origin);
                leading.Extent = new MetricNode(context.Extent, false);
                context.Style.Solver.Begin(leading, Edges.End);
                context.Style.Solver.Current.Add(context.Extent, false);
                context.Style.Solver.End(leading);
            }
            if (context.Offset != null)
            {
                // This cell ends at a clone of Anchor, so it does not hold the enumerator that
                // CurrentSegment's clone is taken from below.
                CellStyle trailing = new CellStyle(context.Label ?? context.Origin, context.Anchor.Clone());
                trailing.Extent = new MetricNode(context.Offset, false);
                context.Style.Solver.Begin(trailing, Edges.End);
                context.Style.Solver.Current.Add(context.Offset, false);
                context.Style.Solver.End(trailing);
            }
            // CurrentSegment covers the whole range the two cells above covered. Both extents are
            // added when both were pending.
            CellStyle segment = new CellStyle(context.Origin, context.Anchor.Clone());
            segment.Extent = new MetricNode();
            if (context.Extent != null)
            {
                segment.Extent.Add(context.Extent, false);
            }
            if (context.Offset != null)
            {
                segment.Extent.Add(context.Offset, false);
            }
            CurrentSegment = segment;
            // Example: the anchor stops on the limit run, nothing is visible and there is no
            // mandatory break, so the line is complete without overflowing and the caller gets
            // Stop rather than Overflow.
            if (context.Limit.Index != -2 && context.Limit.Index == context.Anchor.Index && !context.IsVisible2
                && (context.Anchor.Run.Flags & TextOptions.MandatoryBreak) == 0)
            {
                return ArrangeResult.Stop | ArrangeResult.Handled;
            }
            if (context.Anchor.Index != -2 && (context.Anchor.Run.Flags & TextOptions.MandatoryBreak) != 0)
            {
                context.Style.Solver.Complete = true;
            }
            return ArrangeResult.Overflow | ArrangeResult.Handled;
        }

        /// <summary>
        /// TrackLines sets HasLeft to true, so during that pass every HyphenBreak run counts as a
        /// break point. Elsewhere it keeps whatever BorderContext set.
        /// </summary>
        protected internal bool ShouldBreakAfter(BorderContext context)
        {
            return context.HasLeft;
        }

        /// <summary>
        /// Emits the pending Offset as a cell from Label (or Origin) to the current anchor. It then
        /// clears Offset, so calling this again before new text accumulates emits nothing.
        /// </summary>
        protected internal virtual void FlushPending(BorderContext context)
        {
            if (context.Offset != null)
            {
                CellStyle pending = new CellStyle(context.Label ?? context.Origin, context.Anchor);
                context.Style.Solver.Begin(pending, Edges.End);
                context.Style.Solver.Current.Add(context.Offset, false);
                context.Style.Solver.End(pending);
            }
            context.Offset = null;
        }

        /// <summary>
        /// FormatText stores the negation of this in HasRight, so an override that returns false
        /// turns HasRight on.
        /// </summary>
        protected virtual bool CanSplit()
        {
            return true;
        }

        /// <summary>
        /// Formats the runs between from and to into lines. A box on a different page from its
        /// pending line elements, whose content reports as empty, first gets a generated label. The
        /// main loop then hands each run to PrintFirst or PrintSecond according to its break flag.
        /// The pass ends in FinishBreak at a mandatory break that PrintFirst refuses, or when every
        /// end-of-range handler fails, or when the loop ends.
        /// </summary>
        protected internal virtual ArrangeResult FormatText(ArrangeContext context, TextContentPosition from, TextContentPosition to)
        {
            bool isEmpty;
            // All three conditions are needed: the line must have pending elements, its page must
            // differ from the current one, and TryIsEmpty must succeed. Only then is isEmpty read.
            if (from.start.Line.PendingElements != null && !object.ReferenceEquals(Options.CurrentPage, from.start.Line.Page)
                && Options.TryIsEmpty(Content2, out isEmpty))
            {
                if (isEmpty)
                {
                    // Existing runs in the range are kept but marked Generated, which makes the
                    // main loop below skip them, and NoBreak, so no line can break inside them.
                    TextEnumerator enumerator = new TextEnumerator(from.start);
                    while (enumerator.MoveNext(from.end, 0))
                    {
                        enumerator.Line.Runs.Items[enumerator.Index].Flags &= ~LabelResetMask;
                        enumerator.Line.Runs.Items[enumerator.Index].Flags |= TextOptions.NoBreak | TextOptions.Generated;
                    }
                    // One NoBreak run is inserted for each character of the display name, always
                    // at from.end.Index.
                    string label = Options.GetDisplayName(Content2);
                    foreach (char ch in label)
                    {
                        TextLine.TextRun run = new TextLine.TextRun((int)ch);
                        double size;
                        // The font is chosen for each character from Content2's family, weight,
                        // style and size, with normal width and quality. The glyph is then looked
                        // up through that font's encoding for the character's code.
                        Font font = Options.Renderer.Factory.Resources.Resolver.ChooseFont(new FontSpec(Content2.Layout.FontDescriptor.Families, Content2.Layout.FontDescriptor.Weight, Content2.Layout.FontDescriptor.Style, Content2.Layout.FontDescriptor.Size, FontWidth.Normal, FontQuality.Normal, false), ch, out size);
                        run.Glyph = font.GetGlyphCell(font.Encoding.GetCodeByUnicode((int)ch));
                        run.Flags |= TextOptions.NoBreak;
                        enumerator.Line.Runs.Insert(from.end.Index, run);
                    }
                }
            }
            // HasTop starts true, and the current solver stage is captured as the container for
            // the cells this pass emits.
            BorderContext state = new BorderContext(this, context, from, to)
            {
                HasTop = true,
                HasRight = !CanSplit(),
                Container = context.Solver.currentStage
            };
            while (state.Enabled && state.Anchor.MoveNext(state.Limit, 65535))
            {
                state.Direction = state.Anchor.Run;
                PrintUnitData(state);
                // At the limit, the three handlers are tried in order and the first success ends
                // the attempt. Only when all three return false does the line finish here.
                if (state.Anchor.Index == state.Limit.Index)
                {
                    if (!PrintFirst(state) && !PrintTempOperator(state) && !TryPrintTextResult(state))
                    {
                        return FinishBreak(state);
                    }
                }
                else if ((state.Direction.Flags & TextOptions.Generated) == 0)
                {
                    // BreakOpportunity and HyphenBreak fall back to PrintSecond when PrintFirst
                    // declines. HyphenBreak does so only if ShouldBreakAfter allows it. NoBreak
                    // acts only when HasBottom is set. A declined MandatoryBreak ends the line.
                    // Any other flag value throws ArgumentException.
                    switch (state.Direction.Flags & TextOptions.LineBreakMask)
                    {
                        case TextOptions.BreakOpportunity:
                            if (!PrintFirst(state))
                            {
                                PrintSecond(state);
                            }
                            break;
                        case TextOptions.NoBreak:
                            if (state.HasBottom && !PrintFirst(state))
                            {
                                PrintSecond(state);
                            }
                            break;
                        case TextOptions.MandatoryBreak:
                            if (!PrintFirst(state))
                            {
                                return FinishBreak(state);
                            }
                            break;
                        case TextOptions.HyphenBreak:
                            if (ShouldBreakAfter(state) && !PrintFirst(state))
                            {
                                PrintSecond(state);
                            }
                            break;
                        default:
                            throw new ArgumentException("Invalid line-break flag.");
                    }
                }
            }
            return FinishBreak(state);
        }

        /// <summary>
        /// Measures the minimum width. It emits a separate cell after every run whose flag allows a
        /// break, so each unbreakable piece is measured on its own. It always returns Stop.
        /// </summary>
        protected internal virtual ArrangeResult TrackLines(ArrangeContext context, TextContentPosition from, TextContentPosition to)
        {
            BorderContext state = new BorderContext(this, context, from, to);
            state.HasLeft = true;
            // Hyphenation points are added only when the range is not empty, so that HyphenBreak
            // flags exist before the loop reads them.
            if (from.start.Index != from.end.Index)
            {
                Unicode.HyphenateRun(new TextRange(from.start, from.end), GetTextLayout(), Content2.Context.lineBreaker, Publisher.Factory, Content2.Layout);
            }
            while (state.Enabled && state.Anchor.MoveNext(state.Limit, 65535))
            {
                state.Direction = state.Anchor.Run;
                PrintUnitData(state);
                if (state.Anchor.Index == state.Limit.Index)
                {
                    FlushPending(state);
                }
                bool flush;
                // None, MandatoryBreak and BreakOpportunity always flush. HyphenBreak flushes
                // through ShouldBreakAfter, which is true here because HasLeft was set. NoBreak
                // keeps accumulating. Any other value throws.
                switch (state.Direction.Flags & TextOptions.LineBreakMask)
                {
                    case TextOptions.None:
                    case TextOptions.MandatoryBreak:
                    case TextOptions.BreakOpportunity:
                        flush = true;
                        break;
                    case TextOptions.HyphenBreak:
                        flush = ShouldBreakAfter(state);
                        break;
                    case TextOptions.NoBreak:
                        flush = false;
                        break;
                    default:
                        throw new ArgumentException("Invalid line-break flag.");
                }
                if (flush)
                {
                    // The cell is flushed against a new enumerator built from the anchor, and that
                    // enumerator becomes Label so the next cell starts where this one ended.
                    // Restoring the saved anchor lets the loop continue from the same run.
                    TextEnumerator saved = state.Anchor;
                    state.Anchor = new TextEnumerator(state.Anchor);
                    FlushPending(state);
                    state.Label = state.Anchor;
                    state.Anchor = saved;
                }
            }
            // ScratchValueD and context.offset are raised to at least DefaultScratch. Example: a
            // ScratchValueD of 2 with a DefaultScratch of 5 leaves both at 5, while 7 leaves them
            // untouched.
            if (ScratchValueD < DefaultScratch)
            {
                context.offset = DefaultScratch;
                ScratchValueD = DefaultScratch;
            }
            return ArrangeResult.Stop;
        }

        /// <summary>
        /// Measures the maximum width. Offset is flushed only at the limit and after None or
        /// MandatoryBreak runs. Text across break opportunities, NoBreak runs and hyphen points
        /// therefore stays one cell. It always returns Stop.
        /// </summary>
        protected internal virtual ArrangeResult LimitWidth(ArrangeContext context, TextContentPosition from, TextContentPosition to)
        {
            BorderContext state = new BorderContext(this, context, from, to);
            while (state.Enabled && state.Anchor.MoveNext(state.Limit, 65535))
            {
                state.Direction = state.Anchor.Run;
                PrintUnitData(state);
                if (state.Anchor.Index == state.Limit.Index)
                {
                    FlushPending(state);
                }
                switch (state.Direction.Flags & TextOptions.LineBreakMask)
                {
                    case TextOptions.None:
                    case TextOptions.MandatoryBreak:
                        FlushPending(state);
                        break;
                    case TextOptions.BreakOpportunity:
                    case TextOptions.NoBreak:
                    case TextOptions.HyphenBreak:
                        break;
                    default:
                        throw new ArgumentException("Invalid line-break flag.");
                }
            }
            return ArrangeResult.Stop;
        }

        /// <summary>
        /// Format, MinWidth and MaxWidth each map to one pass. Any other mode throws
        /// ArgumentException.
        /// </summary>
        public virtual ArrangeResult Dispatch(ArrangeContext context, TextContentPosition from, TextContentPosition to)
        {
            switch (context.mode)
            {
                case WidthMode.Format:
                    return FormatText(context, from, to);
                case WidthMode.MinWidth:
                    return TrackLines(context, from, to);
                case WidthMode.MaxWidth:
                    return LimitWidth(context, from, to);
                default:
                    throw new ArgumentException("Invalid format action.");
            }
        }

        /// <summary>
        /// Splits this box at the split point. This box keeps the first part's end and extent, and
        /// the clone starts at the second part's start with the second part's extent. Both parts'
        /// Area must be a CellStyle, or the casts throw InvalidCastException.
        /// </summary>
        protected internal virtual LayoutBox Fork(SplitPoint split)
        {
            FormatNode first = split.First;
            FormatNode second = split.Second;
            LayoutBox clone = Clone();
            // The clone is no longer deferred and this box is no longer reversed. RenderLine reads
            // IsReversed to decide whether to count progress.
            clone.IsDeferred = false;
            IsReversed = false;
            CurrentSegment.End2 = ((CellStyle)first.Area).End2;
            CurrentSegment.Extent = ((CellStyle)first.Area).Extent;
            clone.CurrentSegment.Start3 = ((CellStyle)second.Area).Start3;
            clone.CurrentSegment.Extent = ((CellStyle)second.Area).Extent;
            return clone;
        }

        /// <summary>
        /// True when the End flag is set. Otherwise it climbs the parent chain and returns false as
        /// soon as a node is not the last child of its parent. It stops at the first parent whose
        /// kind is Inline. Example: a box that is the last child of a block which is itself the
        /// last child of an inline returns true. A missing parent before an Inline one makes
        /// parent.Children throw.
        /// </summary>
        private bool IsAtLineEnd()
        {
            if (Flags[Edges.End])
            {
                return true;
            }
            LayoutBox child;
            LayoutBox parent = this;
            do
            {
                child = parent;
                parent = parent.Parent;
                int index = parent.Children.Items.IndexOf(child);
                if (index < parent.Children.Items.Count - 1)
                {
                    return false;
                }
            } while (parent.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Inline);
            return true;
        }

        /// <summary>
        /// Advances progress once per reversed, non-whitespace content, then draws CurrentSegment
        /// unless the pass is preliminary, there is no segment, draw is false or the segment is
        /// empty. Drawing skips leading spaces, trims trailing spaces at the line end and shows a
        /// hyphen on a final hyphen-break run. Spacing is set from the borders, the text is drawn
        /// and the border is painted through Notify.
        /// </summary>
        private void RenderLine(bool draw)
        {
            if (IsReversed && !Content2.Context.IsWhiteSpace(Content2) && !Content2.Flagged)
            {
                // Preliminary passes still report progress but do not set Flagged, so the content
                // is counted again on the real pass.
                if (!Options.IsPreliminary)
                {
                    Content2.Flagged = true;
                }
                // Example: with a resolveDepth of 4, a resolving pass adds 0.125 and a final pass
                // adds 0.25.
                if (Options.IsResolving)
                {
                    Publisher.Log.AdvanceProgress(0.5 / Content2.Context.resolveDepth);
                }
                else
                {
                    Publisher.Log.AdvanceProgress(1d / Content2.Context.resolveDepth);
                }
            }
            if (Options.IsPreliminary)
            {
                return;
            }
            CellStyle segment = CurrentSegment;
            if (segment == null)
            {
                return;
            }
            if (!draw || segment.Start3.Index == segment.End2.Index)
            {
                return;
            }
            TextEnumerator first = new TextEnumerator(segment.Start3.Clone());
            TextEnumerator last = new TextEnumerator(segment.End2.Clone());
            Side side;
            // The justification mode picks the side whose offset places the text. Unknown modes
            // fall back to Left, as Unspecified and Justified do.
            switch (Edges.Mode)
            {
                case Justification.Unspecified:
                case Justification.Justified:
                    side = Side.Left;
                    break;
                case Justification.Centered:
                case Justification.Leading:
                    side = Side.Right;
                    break;
                case Justification.Trailing:
                case Justification.Scaled:
                    side = Side.Top;
                    break;
                case Justification.Distributed:
                case Justification.Stretched:
                    side = Side.Bottom;
                    break;
                default:
                    side = Side.Left;
                    break;
            }
            CellOffset position = Origin + Measure.FromSide(side, Offsets[Edges.Start]);
            double width = Offsets.content.GetSide(Edges.End);
            // The leading extent less the first glyph's own half of the letter spacing, which the
            // character spacing draws after each glyph.
            double leading = (segment.Extent[false, false].Leading ?? Sentinels.EmptyData).GetLength(Scale) - (TrailingBorder == null ? 0d : TrailingBorder.GetLength(false, false, Scale));
            // When the renderer source is already enabled, the leading extent is added to both the
            // position and the width straight away. Otherwise the spaces at the start are skipped
            // first.
            if (Options.Renderer.Source.enabled)
            {
                position += Measure.FromSide(side, leading);
                width += leading;
            }
            else
            {
                Sentinels spaceBorder = null;
                // Each space run is stepped over. At the first non-space run, the enumerator steps
                // back one so drawing starts with that run.
                while (first.MoveNext(last, 65535))
                {
                    TextLine.TextRun run = first.Line.Runs[first.Index];
                    if (!run.IsSpace && run.CharCode != 32)
                    {
                        first.MovePrevious(null, 65535);
                        break;
                    }
                    spaceBorder = spaceBorder ?? this.GetData<Sentinels>(DataKeys.SpaceBorder, null);
                    // If space-border data exists and its entry is not the shared empty value, the
                    // enumerator steps back and the leading extent is applied along the start side
                    // of the progression direction.
                    if (spaceBorder != null && !object.ReferenceEquals(spaceBorder[true, false], Sentinels.EmptyData))
                    {
                        first.MovePrevious(null, 65535);
                        position += Measure.FromSide(Direction.Create(0, Edges.Mode).Start, leading);
                        width += leading;
                        break;
                    }
                }
            }
            // At the end of a line, trailing spaces are dropped by moving last back toward first.
            // Elsewhere the segment's trailing extent is added to the width instead.
            if (IsAtLineEnd())
            {
                do
                {
                    if (last.Index != -2)
                    {
                        TextLine.TextRun run = last.Run;
                        if (!run.IsSpace && run.CharCode != 32)
                        {
                            break;
                        }
                    }
                } while (last.MovePrevious(first, 65535));
                // The last run kept decides the hyphen: a HyphenBreak flag there gets ShowHyphen,
                // which DistributeSpace also measures.
                if (last.Index != -2 && (last.Run.Flags & TextOptions.HyphenBreak) != 0)
                {
                    last.Line.Runs.Items[last.Index].Flags |= TextOptions.ShowHyphen;
                }
            }
            else
            {
                width += (segment.Extent[false, false].Trailing ?? Sentinels.EmptyData).GetLength(Scale);
            }
            // The segment is blank when every run after first up to last is a space. Blank
            // segments enable no renderer state and draw nothing.
            bool blank = true;
            int index = first.Index;
            while (index != last.Index)
            {
                index = first.Line.Runs.NextIndex(index);
                if (!first.Line.Runs[index].IsSpace)
                {
                    blank = false;
                    break;
                }
            }
            if (!blank)
            {
                Options.Renderer.Source.enabled = true;
                ApplyColorStyle();
                if (TrailingBorder != null)
                {
                    // The character spacing is set to twice the trailing border length, one for
                    // each side of the glyph.
                    TextCursor.SetCharSpacing(2d * TrailingBorder.GetLength(false, false, Scale), first, last);
                }
                else
                {
                    TextCursor.ClearCharSpacing(first, last);
                }
                if (LeadingBorder != null)
                {
                    // The word spacing is the leading border minus the space glyph's own width.
                    TextCursor.SetWordSpacing(LeadingBorder.GetLength(false, false, Scale) - ScratchValueC, first, last);
                }
                else
                {
                    TextCursor.ClearWordSpacing(first, last);
                }
                // The horizontal scale defaults to 1 when no value is stored under that key.
                TextCursor.SetHorizontalScale(this.GetData<double>(DataKeys.HorizontalScale, 1d), first, last);
                Dalronia.Publisher.Graphics.TextGraphic text = Options.Renderer.Source.DrawText(Dalronia.Text.TextLine.ToBufferRange(first, last), position.X, position.Y, Edges.Progression);
                // Math.Max keeps the recorded width at or above zero when the leading subtraction
                // makes it negative.
                text.Width = Math.Max(width, 0d);
                Notify();
            }
        }

        /// <summary>
        /// Walks the segment's runs, skipping collapsed and generated ones, while it sums their
        /// widths and spacing into metrics. At each change between word and space it calls
        /// callback(previous, length, isWordStart) with the previous and current running lengths.
        /// Example for "ab cd": callback(0, ab, false) at the space, callback(ab, ab+space, true)
        /// at c, and callback(ab+space, total, false) at the end.
        /// </summary>
        private void DistributeSpace(BorderSegmentCallback callback)
        {
            TextCursor start = CurrentSegment.Start3;
            TextCursor end = CurrentSegment.End2;
            TextEnumerator cursor = new TextEnumerator(start);
            // inSpace starts null, so the first run never triggers a callback, whether it is a
            // space or a word.
            bool? inSpace = null;
            Sentinels spacing = TrailingBorder;
            Sentinels spaceSpacing = null;
            MetricNode metrics = new MetricNode();
            double previous = 0d;
            bool leading = Flags[Edges.Start];
            while (cursor.MoveNext(end, 65535))
            {
                TextLine.TextRun run = cursor.Run;
                if ((run.Flags & (TextOptions.Collapsed | TextOptions.Generated)) != 0)
                {
                    continue;
                }
                if (run.CharCode == 32)
                {
                    if (!inSpace.GetValueOrDefault(true))
                    {
                        MetricNode.Data data = metrics[leading, false];
                        double length = data.GetLength(Scale);
                        callback(previous, length, false);
                        previous = length;
                    }
                    inSpace = true;
                    if (spaceSpacing == null)
                    {
                        // A space adds the letter spacing, the leading border and the letter
                        // spacing again. The combination is built once and reused for every space.
                        spaceSpacing = Sentinels.Combine(spacing, Sentinels.Combine(LeadingBorder, spacing));
                    }
                    metrics.Add(spaceSpacing, false);
                }
                else
                {
                    if (inSpace.GetValueOrDefault(false))
                    {
                        MetricNode.Data data = metrics[leading, false];
                        double length = data.GetLength(Scale);
                        callback(previous, length, true);
                        previous = length;
                    }
                    inSpace = false;
                    metrics.Add(spacing, false);
                    // Each glyph adds its advance plus the current character spacing, multiplied
                    // by font size and scale, with the letter spacing on either side.
                    metrics.Add((run.Glyph.Width(Direction.Create(0, Edges.Mode)) + cursor.CharSpacing) * cursor.FontSize * cursor.Scale, false);
                    metrics.Add(spacing, false);
                    if ((run.Flags & TextOptions.ShowHyphen) != 0)
                    {
                        // A shown hyphen is measured as the font's glyph for Unicode 45, the
                        // hyphen-minus, with its own letter spacing on both sides.
                        GlyphMetrics hyphen = run.Glyph.Font.GetGlyphCell(run.Glyph.Font.Encoding.GetCodeByUnicode(45));
                        metrics.Add(spacing, false);
                        metrics.Add(hyphen.Width(Direction.Create(0, Edges.Mode)) * cursor.FontSize * cursor.Scale, false);
                        metrics.Add(spacing, false);
                    }
                }
            }
            // A segment that ends in a word reports its last span as false. One that ends in
            // spaces reports a final true span only when the end margin has content. An empty
            // segment reports nothing.
            if (inSpace.HasValue)
            {
                if (inSpace.Value)
                {
                    if (!Offsets.Margins[Edges.End].Content.IsEmpty)
                    {
                        MetricNode.Data data = metrics[leading, false];
                        double length = data.GetLength(Scale);
                        callback(previous, length, true);
                        return;
                    }
                }
                else
                {
                    double length = metrics[leading, false].GetLength(Scale);
                    callback(previous, length, false);
                }
            }
        }

        /// <summary>
        /// Borders are painted only when the renderer settings exist and have some border, and then
        /// along the line of the segment's start.
        /// </summary>
        private void Notify()
        {
            BorderSettings settings = CreateRenderer();
            if (settings != null && settings.HasAnyBorder())
            {
                new BorderPainter(this, settings).Paint(CurrentSegment.Start3.Line);
            }
        }

        /// <summary>
        /// Area that contributes no extent. Constrained decides which step lifts the column and
        /// page lengths to positive infinity: ApplyFixedSize when it is false, Finish when it is
        /// true.
        /// </summary>
        private class ArrangePass : FormatNode.AreaBase
        {
            public bool Constrained;

            public MetricNode GetExtent(Side side, bool inner)
            {
                return new MetricNode();
            }

            public void Prepare(ref LengthSpec spec)
            {
            }

            public void ApplyFixedSize(ref LengthSpec spec)
            {
                if (!Constrained)
                {
                    spec.ComputedColumn = float.PositiveInfinity;
                    spec.ComputedPage = float.PositiveInfinity;
                }
            }

            public void Finish(ref LengthSpec spec)
            {
                if (Constrained)
                {
                    spec.ComputedColumn = float.PositiveInfinity;
                    spec.ComputedPage = float.PositiveInfinity;
                }
            }

            public void SetScaleHint(double scale)
            {
            }
        }

        /// <summary>
        /// Holder for one box's placement constraints: bounds, clip surface, solver, offset and
        /// context.
        /// </summary>
        public class BoxConstraint
        {
            public SideFlags ActiveLayer;
            public LayoutBox Owner;
            public ArrangeRequest Bounds;
            public ClipPath<double> Surface;
            public bool IsFloating;
            public Solver ActivePipeline;
            public double Offset;
            public ArrangeContext Context;
        }

        /// <summary>
        /// Pairs a content position with the content element it belongs to.
        /// </summary>
        public class CursorSnapshot
        {
            public ContentPosition Cursor;
            public ContentElement Item;
        }

        /// <summary>
        /// Column set of a region, with its total width, optional explicit height, fixed flag and
        /// start position.
        /// </summary>
        public class ColumnData
        {
            public List<Column> Columns;
            public double Width;
            public double? ExplicitHeight;
            public bool IsFixed;
            public PositionInfo Start2;
            // The extent under the name FormatElement sums it by (its twin ContentBlock reads LayoutPass.Extent there, as
            // LayoutBox.Paragraphs appends Width where CellLayout.Core appends LayoutPass.Extent).
            public double Height { get { return Width; } }
        }

        /// <summary>
        /// One column between Left and Right. Only the bounds are set by the constructor, so the
        /// stream and every extent map start null.
        /// </summary>
        public class Column
        {
            public double Left;
            public double Right;
            public Solver Stream;
            public BoundsMap<ArrangeRequest> Extents;
            public BoundsMap<BoundsMap<ArrangeRequest>> ExtentRows;
            public BoundsMap<ArrangeRequest> Cells;
            public BoundsMap<ArrangeRequest> Footers;

            public Column(double left, double right)
            {
                this.Left = left;
                this.Right = right;
            }
        }

        /// <summary>
        /// Layout state for a page outline: a reference request, per-side row plans and lock and
        /// collapse flags.
        /// </summary>
        protected internal class LayoutState
        {
            public PageContext Outline;
            public ArrangeRequest Reference;
            public IMutableSideValues<LayoutState.RowPlan> Segments;
            public bool IsLocked;
            public bool IsCollapsed;

            public class RowPlan
            {
                public double MinHeight;
                public RangeItem Rounding;
                public double[] Candidates;
                public bool IsStretchable;
                public LengthAttribute LengthRule;

                /// <summary>
                /// Without a length rule, returns reference[side] minus bounds[side], so a
                /// reference of 10 and bounds of 4 give 6. With a rule, the rule is evaluated
                /// against the GetSide difference and the same base is applied. A NaN result falls
                /// back to the ruleless value.
                /// </summary>
                public double ComputeOffset(ArrangeRequest reference, ArrangeRequest bounds, Side side)
                {
                    if (LengthRule == null)
                    {
                        return -bounds[side] + reference[side];
                    }
                    double offset = LengthRule.GetLength(AttributeKind.Scale, null, (object)(bounds.GetSide(side) - reference.GetSide(side))) - bounds[side] + reference[side];
                    if (!double.IsNaN(offset))
                    {
                        return offset;
                    }
                    return -bounds[side] + reference[side];
                }

                /// <summary>
                /// The loop does not stop at the first match, so the last candidate inside Rounding
                /// wins. Example: candidates 1, 5 and 9 against a range holding 1 and 5 give 5.
                /// With no match, or no candidates, Rounding.Value is returned.
                /// </summary>
                public double PickCandidate()
                {
                    double result = double.NaN;
                    if (Candidates != null)
                    {
                        foreach (double candidate in Candidates)
                        {
                            if (Rounding.IsWithinRange(candidate))
                            {
                                result = candidate;
                            }
                        }
                    }
                    if (double.IsNaN(result))
                    {
                        result = Rounding.Value;
                    }
                    return result;
                }
            }
        }

        public class BoxPlacement
        {
            public ArrangeRequest Bounds;
            public LayoutBox Host;
            public Solver Stream;
        }

        public class ParagraphState
        {
            public ArrangeContext Context;
            public bool IsOpen;
            public bool IsDirty;
            public LayoutBox Layout;
            public bool IsResolved;
            public ContentSource Padding;
            public ContentGroups Alignment;
            public ContentFlow FlowKind;
            public List<LayoutBox> Stages;
            /// <summary>
            /// Limit stays NaN until it is set.
            /// </summary>
            public double Limit = double.NaN;
            // The floats FormatElement records on a frame's state (it creates the list and adds them) and the
            // shift it records for them.
            public List<LayoutBox> Floats;
            public double FloatOffset;

            // The members under the names the page layout reads them by (ContentLayoutBase.LayoutFlow and
            // FormatElement, XslFoFormatter); their twin CellLayout.TableContext reads IsComplete/IsSuspended/Section/Page/Theme there.
            public bool IsFinished { get { return IsOpen; } }
            public bool IsBusy { get { return IsDirty; } }
            public ContentGroups Section { get { return Alignment; } set { Alignment = value; } }
            public ContentFlow Page { get { return FlowKind; } set { FlowKind = value; } }
            public ArrangeContext ContextState { get { return Context; } }
            public ContentSource Source { get { return Padding; } }
            // The page as the owner of the links FormatElement places (k1: ContentBlock's twin passes TableContext.Page there).
            public ContentFlow Layer { get { return FlowKind; } }
        }

        /// <summary>
        /// Anchor starts at -1 and both widow and orphan counts at 2.
        /// </summary>
        public class KeepOptions
        {
            public int Anchor = -1;
            public int WidowLines = 2;
            public int OrphanLines = 2;
        }

        /// <summary>
        /// Placement and decoration data for one aligned item. Ratio stays NaN until it is set.
        /// </summary>
        public class AlignmentInfo
        {
            public RangeItem Rounding;
            public Alignment2 Placement;
            public double Width;
            public double Height2;
            public bool IsPinned;
            public FormatNode Source;
            public ContentKind Decoration;
            public BorderStyle EdgeStyle;
            public double Offset;
            public ColorValue Tint;
            public Solver Stream;
            public LayoutBox Owner;
            public double Ratio = double.NaN;
        }

        /// <summary>
        /// Holder for a cell side's borders. The full constructor takes the start border, then
        /// inner, then outer, then the side.
        /// </summary>
        internal class BorderCell
        {
            private Border startBorder;
            private Border outerBorder;
            private Border innerBorder;
            private Side sideValue;

            public BorderCell()
            {
            }

            public BorderCell(Border startBorder, Border inner, Border outer, Side side)
            {
                this.startBorder = startBorder;
                outerBorder = outer;
                innerBorder = inner;
                this.sideValue = side;
            }

            public Border Border
            {
                get { return startBorder; }
                set { startBorder = value; }
            }

            public Border InnerBorder
            {
                get { return innerBorder; }
                set { innerBorder = value; }
            }

            public Border OuterBorder
            {
                get { return outerBorder; }
                set { outerBorder = value; }
            }

            public Side Side
            {
                get { return sideValue; }
                set { sideValue = value; }
            }
        }

        /// <summary>
        /// Immutable four-side extent. The constructor takes its values in the order left, top,
        /// right, bottom.
        /// </summary>
        internal class BorderExtent
        {
            private readonly double left;
            private readonly double top;
            private readonly double right;
            private readonly double bottom;

            public BorderExtent(double left, double top, double right, double bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public double Left
            {
                get { return left; }
            }

            public double Top
            {
                get { return top; }
            }

            public double Right
            {
                get { return right; }
            }

            public double Bottom
            {
                get { return bottom; }
            }
        }

        /// <summary>
        /// Column sizing bounds, with flags for percentage and star widths.
        /// </summary>
        private class ColumnState
        {
            public double Minimum;
            public double Maximum;
            public bool IsPercent;
            public bool IsStar;

            public ColumnState()
            {
            }

            private ColumnState(double minimum, double maximum, bool isPercent, bool isStar)
            {
                Minimum = minimum;
                Maximum = maximum;
                IsPercent = isPercent;
                IsStar = isStar;
            }

            /// <summary>
            /// The copy goes through the private constructor, so all four fields carry over.
            /// </summary>
            public ColumnState Clone()
            {
                return new ColumnState(Minimum, Maximum, IsPercent, IsStar);
            }

            /// <summary>
            /// Example: Minimum 1.5, Maximum 3 and IsPercent give "min:1.500; max:3.000%".
            /// </summary>
            public override string ToString()
            {
                return string.Format("min:{0:F3}; max:{1:F3}{2}{3}", Minimum, Maximum, IsPercent ? "%" : "", IsStar ? "*" : "");
            }
        }

        /// <summary>
        /// Working state for a column or table layout: sizes, border and padding grids, totals and
        /// insets. ColumnIndex starts at -1.
        /// </summary>
        internal class ColumnLayoutState
        {
            internal List<double> Sizes;
            internal BorderCell[,] BorderGrid;
            internal BorderCell[,] PaddingGrid;
            internal double TotalWidth;
            internal double TotalHeight;
            internal BorderExtent[] InsetList;
            internal double Spacing;
            internal double MaxHeight;
            internal ArrangeContext Context;
            internal int ColumnIndex = -1;
        }

        internal class CellPosition
        {
            public int RowIndex;
            public int ColumnNumber;
            public double OffsetTop;
            public double OffsetLeft;
        }

        /// <summary>
        /// Captures the solver and the box height once at construction. Later changes to the box
        /// are not reflected.
        /// </summary>
        internal class CellItem
        {
            private readonly double height;
            private readonly Solver stream;

            public CellItem(ArrangeContext context, LayoutBox box)
            {
                stream = context.Solver;
                // The height is the box's constraint along its parent's block edge, evaluated
                // against the padding box's side on that edge. The box must have a parent.
                height = box.Constraints[box.Parent.Edges.Block].GetLength(box.Offsets.PaddingBox.GetSide(box.Parent.Edges.Block));
            }

            public double Height
            {
                get { return height; }
            }

            public Solver Stream
            {
                get { return stream; }
            }
        }

        /// <summary>
        /// Holder for a stage waiting to be placed: its stream, column, offset, width, split cell,
        /// index and stages.
        /// </summary>
        internal class PendingStage2
        {
            internal Solver Stream;
            internal double ColumnNumber;
            internal double Offset;
            internal double Width;
            internal SplitPoint Cell;
            internal int Index;
            internal Dalronia.Formatting.Layout.CellItem<LayoutBox> Stages;
        }

        /// <summary>
        /// Plan for splitting one table stage across columns. The per-column arrays all have the
        /// column count as their length, and the properties hand out those same arrays for callers
        /// to fill. Length merging runs through Prepare, ApplyFixedSize and Finish, in the order
        /// the area interface calls them.
        /// </summary>
        internal class SplitPlan : FormatNode.AreaBase
        {
            private readonly LengthSpec startBound;
            private readonly LengthSpec endBound;
            private readonly LengthSpec trailingBound;
            private readonly int rowCount;
            private readonly SplitPoint[] cellBoxes;
            private readonly Solver[] streams;
            private readonly int[] indices;
            private double[] extents;
            private readonly bool isFloating;
            private readonly double width;
            private readonly int stageIndex;
            private readonly bool keepTogether;
            private readonly bool[] skipped;

            public SplitPlan(int rowCount, int columns, double width, int stageIndex, bool isFloating, bool keepTogether, LengthSpec startBound, LengthSpec endBound, LengthSpec trailingBound)
            {
                this.trailingBound = trailingBound;
                this.startBound = startBound;
                this.endBound = endBound;
                this.rowCount = rowCount;
                cellBoxes = new SplitPoint[columns];
                streams = new Solver[columns];
                skipped = new bool[columns];
                indices = new int[columns];
                this.isFloating = isFloating;
                this.width = width;
                this.stageIndex = stageIndex;
                this.keepTogether = keepTogether;
            }

            public MetricNode GetExtent(Side side, bool inner)
            {
                return new MetricNode();
            }

            public void Prepare(ref LengthSpec spec)
            {
                spec.Merge(trailingBound);
            }

            /// <summary>
            /// The start bound is merged first, then the spec of each cell box that is set and not
            /// marked skipped.
            /// </summary>
            public void ApplyFixedSize(ref LengthSpec spec)
            {
                spec.Merge(startBound);
                for (int i = 0; i < cellBoxes.Length; i++)
                {
                    if (!skipped[i] && cellBoxes[i] != null)
                    {
                        spec.Merge(cellBoxes[i].Spec);
                    }
                }
            }

            public void Finish(ref LengthSpec spec)
            {
                // IsRelative is always overwritten with the keep-together setting after the end
                // bound is merged.
                spec.Merge(endBound);
                spec.IsRelative = keepTogether;
            }

            public void SetScaleHint(double scale)
            {
            }

            public int RowCount
            {
                get { return rowCount; }
            }

            public SplitPoint[] CellBoxes
            {
                get { return cellBoxes; }
            }

            public Solver[] Streams
            {
                get { return streams; }
            }

            /// <summary>
            /// The extents array is created on first read, with one entry per cell box, and then
            /// reused.
            /// </summary>
            public double[] Extents
            {
                get { return extents ?? (extents = new double[cellBoxes.Length]); }
            }

            public bool IsFloating
            {
                get { return isFloating; }
            }

            public int[] Indices
            {
                get { return indices; }
            }

            public double Width
            {
                get { return width; }
            }

            public int StageIndex
            {
                get { return stageIndex; }
            }

            public bool[] Skipped
            {
                get { return skipped; }
            }

            public override string ToString()
            {
                return "TableSplitStage";
            }
        }
    }
}

