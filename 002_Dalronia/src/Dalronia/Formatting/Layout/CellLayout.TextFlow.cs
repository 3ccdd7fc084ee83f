/*
 * Lays out, measures and draws the text of one run area. Format picks one of three character loops
 * by the placement's mode. Each loop walks a cursor from the start position toward the limit and
 * hands every character to ProcessChar, which adds its width to Range objects held on a shared
 * CellRenderContext. In the line loop, Top holds the committed part of the line, Left the word
 * still being scanned, and Bottom and Label a copy of Top and a cursor taken before the last word
 * was committed, so one word can be taken back. FinishSegment stores the resulting span in
 * CurrentLine; FlushLine later reads it to draw the text and its decoration. Per-area values live
 * in the data store under DataKey entries.
 */
using System;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Fonts;
using Dalronia.Publisher;
using Dalronia.Text;

namespace Dalronia.Formatting.Layout
{
	using RangeUtil = Dalronia.TextData;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using SideFlags = Dalronia.Alignment2;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Axes = Dalronia.SideHelper;
	using Position = Dalronia.Vector;
	using Unicode = Dalronia.Text.Unicode;
	public partial class CellLayout : Track.ITrackOwner
	{
		/// <summary>
		/// Moves every child segment after the stage's from-owner into a clone of this area and
		/// returns the clone. For example, children [A, B, C, D] with B as the from-owner leave [A,
		/// B] here and move C and D under the tail. An InvalidOperationException is thrown when the
		/// from-owner is not a child of this area.
		/// </summary>
		protected internal virtual CellLayout SplitTail(StageRecord record)
		{
			CellLayout tail = this.Clone();
			tail.isDirty = false;
			this.hasTrailingSpace = false;
			ElementCollection segments = this.ChildSegments;
			int index = segments.items.IndexOf((CellLayout) record.FromStage.Owner);
			if (index == -1) throw new InvalidOperationException();
			// When the from-owner is the last child, or the to-owner is not the child that follows
			// it, the to-owner is attached first, so it becomes the tail's leading segment.
			if (index == segments.items.Count - 1 || segments.items[index + 1] != record.ToStage.Owner && record.ToStage.Owner is CellLayout) ((CellLayout) record.ToStage.Owner).AttachTo(tail);
			// The children are attached to the tail before the range is removed from this list.
			for (int i = index + 1; i < segments.items.Count; ++i) segments[i].AttachTo(tail);
			if (index + 1 < segments.items.Count) segments.items.RemoveRange(index + 1, segments.items.Count - index - 1);
			return tail;
		}

		/// <summary>
		/// Only an area whose definition kind is PageGroup may be read as a page; any other kind
		/// throws.
		/// </summary>
		[Dalronia.CodeMarkers.Tracked]
		public PageElement PageElement
		{
			get
			{
				if (this.Definition.Kind != ElementKind.PageGroup) throw new InvalidOperationException("Current area is not page.");
				return (PageElement) this.childGrid;
			}
		}

		/// <summary>
		/// Null until a page number is stored under the PageNumber key.
		/// </summary>
		public System.Nullable<PageNumber> Position
		{
			get
			{
				return this.GetNullableData<PageNumber>(DataKey.PageNumber);
			}
			set
			{
				this.SetNullableData<PageNumber>(DataKey.PageNumber, value);
			}
		}

		/// <summary>
		/// Both parity checks read Nullable.Value, so they throw while Position is null; page 3
		/// gives IsEven false and IsAdjustable true.
		/// </summary>
		public bool IsEven => this.Position.Value.Value % 2 == 0;

		public bool IsAdjustable => this.Position.Value.Value % 2 == 1;

		/// <summary>
		/// Set by FinishSegment and read by FlushLine, WalkSegments, MergeSegments and
		/// PaintDecoration; null until a line has been formatted.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		protected internal virtual CellLayout.TextSpan CurrentLine
		{
			get
			{
				return this.GetData<CellLayout.TextSpan>(DataKey.CurrentLine, null);
			}
			set
			{
				this.SetData<CellLayout.TextSpan>(DataKey.CurrentLine, value);
			}
		}

		/// <summary>
		/// Built on the first space ProcessChar meets and reused afterwards. FlushLine uses its
		/// length, minus lastWidth, as the extra word spacing.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		protected internal virtual RangeUtil SpaceSpacing
		{
			get
			{
				return this.GetData<RangeUtil>(DataKey.SpaceSpacing, null);
			}
			set
			{
				this.SetData<RangeUtil>(DataKey.SpaceSpacing, value);
			}
		}

		/// <summary>
		/// FlushLine doubles its length for the character spacing, and WalkSegments adds it on both
		/// sides of every glyph; when it is null, FlushLine resets the character spacing.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		protected internal virtual RangeUtil HyphenSpacing
		{
			get
			{
				return this.GetData<RangeUtil>(DataKey.HyphenSpacing, null);
			}
			set
			{
				this.SetData<RangeUtil>(DataKey.HyphenSpacing, value);
			}
		}

		/// <summary>
		/// Holds the object GetHyphenator builds, so that object is created once per area.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		protected internal virtual Dalronia.Text.TextSpan HyphenCache
		{
			get
			{
				return this.GetData<Dalronia.Text.TextSpan>(DataKey.HyphenCache, null);
			}
			set
			{
				this.SetData<Dalronia.Text.TextSpan>(DataKey.HyphenCache, value);
			}
		}

		[Dalronia.CodeMarkers.Tracked]
		protected internal virtual RangeUtil GetEmptySpacing()
		{
			return RangeUtil.Empty;
		}

		/// <summary>
		/// Both of the first two values take the measured size, so a space 3.2 wide gives 3.2 in
		/// each, together with the area's base extent on its end side.
		/// </summary>
		protected internal virtual RangeUtil.Data CreateSpacingData(double size)
		{
			return new RangeUtil.Data(size, size, this.Owner.Extents.baseValues.GetSize(this.Span.End), int.MaxValue);
		}

		/// <summary>
		/// ProcessChar keeps the result in SpaceSpacing, so this runs once per area while that
		/// value stays set.
		/// </summary>
		[Dalronia.CodeMarkers.Tracked]
		protected internal virtual RangeUtil CreateSpacing(double size)
		{
			// The run's white-space treatment decides at which line edge a word space drops out: a
			// preserved space and one ignored before a line feed only at the end, one ignored after a
			// line feed only at the start, any other at both. The flags are swapped when this area
			// does not end on the page's end edge.
			bool highDepth, lowDepth;
			switch (this.Content2.Run.Decoration)
			{
				case (LineBreakKind.Preserve):
				case (LineBreakKind.IgnoreBeforeSeparator): highDepth = false; lowDepth = true; break;

				case (LineBreakKind.IgnoreAfterSeparator): highDepth = true; lowDepth = false; break;
				default: highDepth = lowDepth = true; break;
			}
			// For example, a preserved space first gives high false and low true; in an area that
			// does not end where the page ends, this becomes high true and low false.
			if (this.Span.End != this.GetPage().Span.End)
			{
				bool swap = highDepth;
				highDepth = lowDepth;
				lowDepth = swap;
			}
			return RangeUtil.Create(this.CreateSpacingData(size), highDepth, lowDepth);
		}

		/// <summary>
		/// Built on the first call from the run's Paint value and kept in HyphenCache; each later
		/// call returns that same object.
		/// </summary>
		[Dalronia.CodeMarkers.Tracked]
		protected internal virtual Dalronia.Text.TextSpan GetHyphenator()
		{
			var hyphenator = this.HyphenCache;
			if (hyphenator == null)
			{
				var group = this.Content2.Run.Paint;
				this.HyphenCache = hyphenator = new Dalronia.Text.TextSpan(2, 2, group);
			}
			return hyphenator;
		}

		/// <summary>
		/// FlushLine calls this just before drawing, so each line starts in black.
		/// </summary>
		protected internal virtual void ResetColor()
		{
			this.Canvas.Source.SetFillColor(Dalronia.Drawing.Colors.Colors.Black);
		}

		/// <summary>
		/// Adds the width of the current character to Left. A space adds the space range between
		/// two fill ranges, built once per context as Anchor, or the same parts one by one plus
		/// FontSize times CharSpacing when character spacing is set. Any other glyph adds FontSize
		/// × Zoom × (glyph width + CharSpacing) between fills: size 10, zoom 1, width 0.5 and
		/// spacing 0.1 give 6.0.
		/// </summary>
		protected internal void ProcessChar([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.Style.Style != null)
			{
				if (context.Left == null) context.Left = new Range();
				if (context.Style.Character == ' ')
				{
					if (context.Anchor == null)
					{
						context.Outline = this.SpaceSpacing;
						if (context.Outline == null)
							this.SpaceSpacing = context.Outline = this.CreateSpacing(this.lastWidth = context.Position.FontSize * context.Zoom * context.Style.Style.Width(context.SpanInfo));
						context.Anchor = RangeUtil.Combine(context.Fill2, RangeUtil.Combine(context.Outline, context.Fill2));
					}
					if (context.Position.CharSpacing != 0d)
					{
						context.Left.Append(context.Fill2, false);
						context.Left.Append(context.Outline, false);
						context.Left.Append(context.Position.FontSize * context.Position.CharSpacing, context.Outline.IsNegated);
						context.Left.Append(context.Fill2, false);
					}
					else
					{
						context.Left.Append(context.Anchor, false);
					}
				}
				else
				{
					context.Left.Append(context.Fill2, false);
					context.Left.Append(context.Position.FontSize * context.Zoom * (context.Style.Style.Width(context.SpanInfo) + context.Position.CharSpacing), false);
					context.Left.Append(context.Fill2, false);
				}
			}
			// Once hyphenation has been prepared (ShowBottom), a character flagged as a soft
			// hyphen also counts the width of a hyphen glyph. Right caches that width and is kept
			// only across a run of soft hyphens; any other character clears it, so the next one
			// rebuilds it.
			if ((context.Style.Flags & TextFlags.SoftHyphen) != 0 && context.ShowBottom)
			{
				if (context.Right == null)
				{
					context.Right = new Range();
					context.Right.Append(context.Fill2, false);
					double size;
					Font font = this.Canvas.Factory.Resources.Resolver.ChooseFont(this.Content2.Run.Font, '-', out size);
					GlyphLayout glyph = font.GetGlyphCell(font.Encoding.GetCodeByUnicode('-'));
					context.Right.Append(context.Position.FontSize * context.Zoom * glyph.Width(context.SpanInfo), false);
					context.Right.Append(context.Fill2, false);
					context.Right.Seal();
				}
				context.Left.Append(context.Right, false);
				return;
			}
			context.Right = null;
		}

		/// <summary>
		/// Called at each break point. It first loads the owner track's content with the committed
		/// and pending widths. A false return tells the caller to commit the pending word or to
		/// finish the line. A true return means the cursor was rewound, or the line was marked
		/// placed and the loop was disabled.
		/// </summary>
		protected internal bool TryHandleBreak([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.Owner.EffectiveMode.IsLocked) return false;
			context.Owner.Content = new Range();
			if (context.Top != null) context.Owner.Content.Append(context.Top, false);
			if (context.Left != null) context.Owner.Content.Append(context.Left, false);
			if (!context.Placement.Kind.CanBreak) return false;
			// Hyphenation is tried before taking a word back, and each of the two succeeds at most
			// once per context.
			if (this.TryFlushSegment(context)) return true;
			if (this.TryAdvanceSegment(context)) return true;
			context.IsPlaced = true;
			context.Enabled = false;
			return true;
		}

		/// <summary>
		/// Runs once per context, guarded by ShowBottom. It prepares soft-hyphen points over the
		/// text from the last commit to the current position, rewinds the cursor there and drops
		/// the pending word. The word is then scanned again with hyphen widths counted.
		/// </summary>
		protected internal bool TryFlushSegment([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.ShowBottom) return false;
			if (!context.ShowLeft) return false;
			Unicode.Prepare(new TextRange(context.Text ?? context.Origin, context.Position), this.GetHyphenator(), this.Content2.Tree.Normalizer, this.Canvas.Factory, this.Content2.Run);
			context.Position.SetTo(context.Text ?? context.Origin);
			context.Left = null;
			context.ShowBottom = true;
			return true;
		}

		/// <summary>
		/// Runs at most once per context, guarded by ShowTop, and never when ShowRight is set. It
		/// needs exactly one of Top and Left to be present.
		/// </summary>
		protected internal bool TryAdvanceSegment([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.ShowTop || context.ShowRight) return false;
			if (context.Top == null && context.Left == null) return false;
			if (context.Top != null && context.Left != null) return false;
			if (context.Top == null)
			{
				// Nothing of this run is committed: the line breaks at a point before the run when
				// the stack holds one, and the run's first word is split between letters only when not.
				if (context.Placement.Kind.Stop) return false;
				// Rewinds to the last commit point and drops the pending word.
				context.Position.SetTo(context.Text ?? context.Origin);
				context.Left = null;
			}
			else
			{
				// A copy taken before the last commit exists: Top goes back to it and Text to
				// where that word began. The rest of the text up to the limit is then scanned
				// again into Left. The false return makes TryHandleBreak mark the line placed, and
				// FinishSegment emits the restored Top and the rescanned Left as separate spans.
				if (context.Bottom != null)
				{
					TextCursor.Set(ref context.Text, context.Label ?? context.Origin.Clone());
					context.Top = context.Bottom;
					context.Position.SetTo(context.Text);
					context.Bottom = null;
					context.Label = null;
					while (context.Position.MoveNext(context.Limit, 65535))
					{
						context.Style = context.Position.Element;
						this.ProcessChar(context);
					}
					return false;
				}
				// No word can be taken back, so the whole line restarts from its origin. With
				// ShowTop set, FormatLine then also tests for a break at NoBreak characters, which
				// lets a single long word be split between letters.
				context.Position.SetTo(context.Text = context.Origin.Clone());
				context.Top = null;
			}
			context.ShowTop = true;
			return true;
		}

		/// <summary>
		/// Commits the pending word into Top. For example, Top "the " and Left "cat " leave Bottom
		/// "the ", Label at the start of "cat" and Top "the cat ". That keeps just enough to undo
		/// one word, and Text always moves to the current position.
		/// </summary>
		protected internal void CloseSegment([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.Left != null)
			{
				if (context.Top != null)
				{
					context.Bottom = new Range(context.Top, false);
					TextCursor.Set(ref context.Label, context.Text ?? context.Origin.Clone());
					context.Top.Append(context.Left, false);
				}
				else
				{
					context.Top = new Range(context.Left, false);
				}
			}
			TextCursor.Set(ref context.Text, (TextCursor) context.Position);
			context.Left = null;
		}

		/// <summary>
		/// Emits the committed part (Origin to Text) and the pending part (Text to Position) as
		/// separate spans on the placement. The whole line, with both widths, is stored as
		/// CurrentLine.
		/// </summary>
		protected internal LayoutResult FinishSegment([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			context.Placement.Kind.ActiveTrack.Content = new Range();
			if (context.Top != null)
			{
				CellLayout.TextSpan head = new CellLayout.TextSpan(context.Origin, context.Text ?? context.Origin);
				head.Extent = new Range(context.Top, false);
				context.Placement.Kind.Begin(head, this.Span.End);
				context.Placement.Kind.Current.Append(context.Top, false);
				context.Placement.Kind.End(head);
			}
			if (context.Left != null)
			{
				CellLayout.TextSpan rest = new CellLayout.TextSpan(context.Text ?? context.Origin, context.Position.Clone());
				rest.Extent = new Range(context.Left, false);
				context.Placement.Kind.Begin(rest, this.Span.End);
				context.Placement.Kind.Current.Append(context.Left, false);
				context.Placement.Kind.End(rest);
			}
			CellLayout.TextSpan line = new CellLayout.TextSpan(context.Origin, context.Position.Clone());
			line.Extent = new Range();
			if (context.Top != null) line.Extent.Append(context.Top, false);
			if (context.Left != null) line.Extent.Append(context.Left, false);
			this.CurrentLine = line;
			// The run is done only when the cursor stopped exactly at the limit, the line was not
			// marked placed and the character there is not a forced break; any other case reports
			// Stopped, and a forced break also sets the placement's ForcedBreak flag.
			if (context.Limit.Index != -2 && context.Limit.Index == context.Position.Index && !context.IsPlaced && (context.Position.Element.Flags & TextFlags.ForcedBreak) == 0)
			{
				return LayoutResult.Done | LayoutResult.Handled;
			}
			if (context.Position.Index != -2 && (context.Position.Element.Flags & TextFlags.ForcedBreak) != 0)
			{
				context.Placement.Kind.ForcedBreak = true;
			}
			return LayoutResult.Stopped | LayoutResult.Handled;
		}

		/// <summary>
		/// True once soft-hyphen points have been prepared for this context.
		/// </summary>
		protected internal bool IsSegmentDone([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			return context.ShowBottom;
		}

		/// <summary>
		/// Emits any pending width as a span from the last boundary to the current position, then
		/// clears it.
		/// </summary>
		protected internal virtual void EndSegment([Dalronia.CodeMarkers.Tracked] CellRenderContext context)
		{
			if (context.Left != null)
			{
				CellLayout.TextSpan span = new CellLayout.TextSpan(context.Text ?? context.Origin, context.Position);
				context.Placement.Kind.Begin(span, this.Span.End);
				context.Placement.Kind.Current.Append(context.Left, false);
				context.Placement.Kind.End(span);
			}
			context.Left = null;
		}

		/// <summary>
		/// Returning false sets ShowRight in FormatLine, which stops TryAdvanceSegment from taking
		/// words back.
		/// </summary>
		protected virtual bool AllowsBreak()
		{
			return true;
		}

		/// <summary>
		/// Breaks the run into a line. A collapsible node shown away from its own page has its
		/// characters marked NoBreak and Replaced, and the node's text is inserted after them as
		/// new unbreakable glyphs. WalkSegments skips the Replaced characters.
		/// </summary>
		protected internal virtual LayoutResult FormatLine([Dalronia.CodeMarkers.Tracked] LayoutState placement,
			[Dalronia.CodeMarkers.Tracked] BoundedPosition position, [Dalronia.CodeMarkers.Untracked] BoundedPosition limit)
		{
			bool collapse;
			if (position.startPosition.Buffer.Extras != null && !object.ReferenceEquals(this.style.CurrentPage, position.startPosition.Buffer.UserData) && this.style.IsCollapsible(this.Content2, out collapse))
			{
				if (collapse)
				{
					FilteredCursor cursor = new FilteredCursor(position.startPosition);
					while (cursor.MoveNext(position.endPosition, 0))
					{
						cursor.Buffer.Elements.Items[cursor.Index].Flags &= ~TextFlags.BreakMask;
						cursor.Buffer.Elements.Items[cursor.Index].Flags |= TextFlags.NoBreak | TextFlags.Replaced;
					}
					string text = this.style.GetNodeText(this.Content2);
					int index = position.endPosition.Index;
					foreach (char character in text)
					{
						TextBuffer.TextElement element = new TextBuffer.TextElement(character);
						double size;
						Font font = this.style.Host.Factory.Resources.Resolver.ChooseFont(this.Content2.Run.Font, character, out size);
						element.Style = font.GetGlyphCell(font.Encoding.GetCodeByUnicode(character));
						element.Flags |= TextFlags.NoBreak;
						// Each character goes in after the one before it, so the inserted run keeps
						// the text's order; an index of -1 (past the end) appends each one.
						cursor.Buffer.Elements.Insert(index, element);
						if (index != -1) index++;
					}
				}
			}
			CellRenderContext context = new CellRenderContext(this, placement, position, limit);
			context.ShowLeft = true;
			context.ShowRight = !this.AllowsBreak();
			context.Owner = placement.Kind.ActiveTrack;
			// The loop ends when the limit is reached or when TryHandleBreak disables the context.
			while (context.Enabled && context.Position.MoveNext(context.Limit, 65535))
			{
				context.Style = context.Position.Element;
				this.ProcessChar(context);
				if (context.Position.Index == context.Limit.Index)
				{
					if (!this.TryHandleBreak(context)) return this.FinishSegment(context);
				}
				else
				{
					switch (context.Style.Flags & TextFlags.BreakMask)
					{
						case TextFlags.BreakAllowed:
							if (!this.TryHandleBreak(context)) this.CloseSegment(context);
							break;
						// NoBreak positions count as break points only after the line restarted
						// from its origin.
						case TextFlags.NoBreak:
							if (context.ShowTop && !this.TryHandleBreak(context)) this.CloseSegment(context);
							break;
						case TextFlags.ForcedBreak:
							if (!this.TryHandleBreak(context)) return this.FinishSegment(context);
							break;
						// Soft-hyphen positions count only after hyphenation was prepared.
						case TextFlags.SoftHyphen:
							if (this.IsSegmentDone(context) && !this.TryHandleBreak(context)) this.CloseSegment(context);
							break;
						default: throw new ArgumentException("Invalid line-break flag.");
					}
				}
			}
			return this.FinishSegment(context);
		}

		/// <summary>
		/// Measures the run with soft-hyphen points prepared for the whole range up front (skipped
		/// when the range is empty). Each break point emits the pending width as its own span and
		/// moves Text forward, so only NoBreak characters join the next one. The result is always
		/// Done.
		/// </summary>
		protected internal virtual LayoutResult FormatBlock([Dalronia.CodeMarkers.Tracked] LayoutState placement,
			[Dalronia.CodeMarkers.Tracked] BoundedPosition position, [Dalronia.CodeMarkers.Untracked] BoundedPosition limit)
		{
			CellRenderContext context = new CellRenderContext(this, placement, position, limit);
			context.ShowBottom = true;
			if (position.startPosition.Index != position.endPosition.Index) Unicode.Prepare(new TextRange(position.startPosition, position.endPosition), this.GetHyphenator(), this.Content2.Tree.Normalizer, this.Canvas.Factory, this.Content2.Run);

			while (context.Enabled && context.Position.MoveNext(context.Limit, 65535))
			{
				context.Style = context.Position.Element;
				this.ProcessChar(context);
				// At the limit the pending width is emitted once here; the EndSegment in the
				// switch below then finds Left empty.
				if (context.Position.Index == context.Limit.Index) this.EndSegment(context);
				switch (context.Style.Flags & TextFlags.BreakMask)
				{
					case TextFlags.None:
					case TextFlags.ForcedBreak:
					case TextFlags.BreakAllowed:
						this.EndSegment(context);
						context.Text = context.Position.Clone();
						break;
					case TextFlags.SoftHyphen:
						if (this.IsSegmentDone(context))
						{
							this.EndSegment(context);
							context.Text = context.Position.Clone();
						}
						break;
					default: throw new ArgumentException("Invalid line-break flag.");
					case TextFlags.NoBreak:
						break;
				}
			}
			return LayoutResult.Done;
		}

		/// <summary>
		/// Unlike FormatBlock, it does not prepare hyphenation, so soft-hyphen widths are not
		/// counted, and Text is not advanced. Spans end only at the limit and at characters whose
		/// break flags are None or ForcedBreak, so BreakAllowed points add to the pending width.
		/// </summary>
		protected internal virtual LayoutResult FormatSkip([Dalronia.CodeMarkers.Tracked] LayoutState placement,
			[Dalronia.CodeMarkers.Tracked] BoundedPosition position, [Dalronia.CodeMarkers.Untracked] BoundedPosition limit)
		{
			CellRenderContext context = new CellRenderContext(this, placement, position, limit);

			while (context.Enabled && context.Position.MoveNext(context.Limit, 65535))
			{
				context.Style = context.Position.Element;
				this.ProcessChar(context);
				if (context.Position.Index == context.Limit.Index) this.EndSegment(context);
				switch (context.Style.Flags & TextFlags.BreakMask)
				{
					case TextFlags.None:
					case TextFlags.ForcedBreak:
						this.EndSegment(context);
						break;
					case TextFlags.BreakAllowed:
						break;
					case TextFlags.NoBreak:
						break;
					case TextFlags.SoftHyphen:
						break;
					default: throw new ArgumentException("Invalid line-break flag.");
				}
			}
			return LayoutResult.Done;
		}

		/// <summary>
		/// Format lays out a line with breaking, Measure spans each breakable piece, and Arrange
		/// spans only at hard boundaries; any other mode throws.
		/// </summary>
		public virtual LayoutResult Format([Dalronia.CodeMarkers.Tracked] LayoutState placement, [Dalronia.CodeMarkers.Tracked] BoundedPosition position,
		[Dalronia.CodeMarkers.Untracked] BoundedPosition limit)
		{
			switch (placement.mode)
			{
				case LayoutAction.Format:
					return this.FormatLine(placement, position, limit);
				case LayoutAction.Measure:
					return this.FormatBlock(placement, position, limit);
				case LayoutAction.Arrange:
					return this.FormatSkip(placement, position, limit);
				default:
					throw new ArgumentException("Invalid format action.");
			}
		}

		/// <summary>
		/// Splits at a stage boundary. This area's line is made to end where the from-owner's span
		/// ends, with that span's extent. The returned clone's line starts where the to-owner's
		/// span starts, with its extent.
		/// </summary>
		protected internal virtual CellLayout MergeSegments(StageRecord record)
		{
			Track from = record.FromStage, to = record.ToStage;
			var difference = this.Clone();
			difference.isDirty = false;
			this.hasTrailingSpace = false;
			this.CurrentLine.End3 = ((CellLayout.TextSpan) from.Owner).End3;
			this.CurrentLine.Extent = ((CellLayout.TextSpan) from.Owner).Extent;
			difference.CurrentLine.Start4 = ((CellLayout.TextSpan) to.Owner).Start4;
			difference.CurrentLine.Extent = ((CellLayout.TextSpan) to.Owner).Extent;
			return difference;
		}

		/// <summary>
		/// True when the end side is flagged dirty, or when this area and each ancestor up to the
		/// enclosing Page is the last child of its parent. For example, a parent with children
		/// [this, X] gives false at once.
		/// </summary>
		private bool IsLastOnLine()
		{
			if (this.Dirty[this.Span.End]) return true;
			CellLayout current = this;
			do
			{
				CellLayout child = current;
				current = current.Parent;
				int count = current.ChildSegments.items.IndexOf(child);
				if (count < current.ChildSegments.items.Count - 1) return false;
			} while (current.Definition.Kind != ElementKind.Page);
			return true;
		}

		/// <summary>
		/// Counts progress once per non-whitespace node with a trailing space, at half weight while
		/// reflowing: with pageNumber 4 that is 0.25, or 0.125. Nothing is drawn on the first pass,
		/// without a current line, when draw is false or when the line is empty.
		/// </summary>
		private void FlushLine(bool draw)
		{
			if (this.hasTrailingSpace && !this.Content2.Tree.IsWhiteSpace(this.Content2) && !this.Content2.Flag)
			{
				// The node is flagged only after the first pass, so it can be counted again on the
				// first pass.
				if (!this.style.IsFirstPass) this.Content2.Flag = true;
				if (this.style.IsReflowing)
					this.Canvas.Log.AdvanceProgress(0.5 / this.Content2.Tree.pageNumber);
				else
					this.Canvas.Log.AdvanceProgress(1d / this.Content2.Tree.pageNumber);
			}
			if (this.style.IsFirstPass) return;
			CellLayout.TextSpan content = this.CurrentLine;
			if (content == null) return;
			if (!draw)
			{
				return;
			}

			if (content.Start4.Index == content.End3.Index) return;
			FilteredCursor position = new FilteredCursor(content.Start4.Clone());
			FilteredCursor leadingWhitespaces = new FilteredCursor(content.End3.Clone());
			Position point = this.Origin + Axes.ToPoint(this.Span.Start, this.Extents[this.Span.Start]);
			double width = this.Extents.baseValues.GetSize(this.Span.End);
			// The spaces before and after the text within the line, which its decoration lines run under.
			double leading = 0d, trailing = 0d;
			// After the first line has been drawn the flag is set, and the leading space comes
			// straight from the line's extent; before that, the loop below looks for it by
			// skipping leading spaces.
			if (this.style.Host.Source.enabled)
			{
				leading = (content.Extent[false, false].OppositeInner ?? RangeUtil.EmptyData).GetLength(this.offset);
				point += Axes.ToPoint(this.Span.Start, leading);
				width += leading;
			}
			else
			{
				RangeUtil compensationType = null;
				// Stops at the first visible non-space, stepping back onto its predecessor. The
				// leading offset is also applied when the space spacing has a non-empty leading
				// part.
				while (position.MoveNext(leadingWhitespaces, 65535))
				{
					var character = position.Buffer.Elements[position.Index];
					if (!character.IsHidden && character.Character != ' ')
					{
						position.MovePrevious(null, 65535);
						break;
					}
					compensationType = compensationType ?? this.GetData<RangeUtil>(DataKey.SpaceSpacing, null);
					if (compensationType != null && !ReferenceEquals(compensationType[true, false], RangeUtil.EmptyData))
					{
						position.MovePrevious(null, 65535);
						point += Axes.ToPoint(this.Span.Start, (content.Extent[false, false].OppositeInner ?? RangeUtil.EmptyData).GetLength(this.offset));
						width += (content.Extent[false, false].OppositeInner ?? RangeUtil.EmptyData).GetLength(this.offset);
						break;
					}
				}
			}
			// On the last line the end cursor backs off trailing spaces and hidden characters. A
			// soft hyphen left at the end is marked HyphenShown, so a hyphen is drawn and
			// WalkSegments measures it; on any other line the trailing space widens the drawn
			// width instead.
			if (this.IsLastOnLine())
			{
				do
				{
					if (leadingWhitespaces.Index != -2)
					{
						TextBuffer.TextElement characterType = leadingWhitespaces.Element;
						if (!characterType.IsHidden && characterType.Character != ' ')
						{
							break;
						}
					}
				} while (leadingWhitespaces.MovePrevious(position, 65535));
				if (leadingWhitespaces.Index != -2 && (leadingWhitespaces.Element.Flags & TextFlags.SoftHyphen) != 0)
				{
					leadingWhitespaces.Buffer.Elements.Items[leadingWhitespaces.Index].Flags |= TextFlags.HyphenShown;
				}
			}
			else
			{
				trailing = (content.Extent[false, false].OwnInner ?? RangeUtil.EmptyData).GetLength(this.offset);
				width += trailing;
			}
			// A line made only of hidden characters draws nothing.
			bool allHidden = true;
			var index = position.Index;
			while (index != leadingWhitespaces.Index)
			{
				index = position.Buffer.Elements.NextIndex(index);
				if (!position.Buffer.Elements[index].IsHidden) { allHidden = false; break; }
			}
			if (allHidden)
			{
				return;
			}
			// Set before drawing so the next line takes the extent-based leading branch.
			this.style.Host.Source.enabled = true;
			this.ResetColor();
			// The spacing applies on both sides of each glyph, hence the factor 2: 0.4 per side
			// gives 0.8 per character.
			if (this.HyphenSpacing != null)
				TextCursor.SetCharSpacing(2d * this.HyphenSpacing.GetLength(false, false, this.offset), position, leadingWhitespaces);
			else
				TextCursor.ResetCharSpacing(position, leadingWhitespaces);
			// Only the amount beyond the natural space width goes into word spacing: a space range
			// of 5.0 with lastWidth 3.2 gives 1.8.
			if (this.SpaceSpacing != null)
				TextCursor.SetWordSpacing(this.SpaceSpacing.GetLength(false, false, this.offset) - this.lastWidth, position, leadingWhitespaces);
			else
				TextCursor.ResetWordSpacing(position, leadingWhitespaces);
			TextCursor.SetHorizontalScale(this.GetData<double>(DataKey.HorizontalScale, 1d), position, leadingWhitespaces);
			var graphic = this.style.Host.Source.DrawText(new TextRange(position, leadingWhitespaces), point.X, point.Y, this.Span.Progression);
			// A negative width is clamped to zero.
			graphic.Width = Math.Max(width, 0d);
			this.PaintDecoration(leading, trailing);
		}

		/// <summary>
		/// Rebuilds the line's widths character by character and reports each run of text or of
		/// spaces to the handler as (start, end, isSpaceRun). For example, "ab  c" gives (0, x1,
		/// false), (x1, x2, true) and (x2, x3, false). Skipped and Replaced characters add nothing.
		/// </summary>
		private void WalkSegments(BorderDrawHandler handler)
		{
			var whitespaces = this.CurrentLine.Start4;
			var content = this.CurrentLine.End3;
			var characterPositions = new FilteredCursor(whitespaces);
			bool? spacing = null;
			RangeUtil spacing1 = this.HyphenSpacing, spacing2 = null;
			var line = new Range();
			double start = 0d;
			bool skip = this.Dirty[this.Span.Start];
			bool skip1 = false;
			while (characterPositions.MoveNext(content, 65535))
			{
				TextBuffer.TextElement characterType = characterPositions.Element;
				if ((characterType.Flags & (TextFlags.Skipped | TextFlags.Replaced)) != 0)
				{
					continue;
				}
				if (characterType.Character == ' ')
				{
					// A report happens only on a change from text to a space; the first character
					// of the line never triggers one.
					if (!(spacing ?? true))
					{
						Range.Data data = line[skip, skip1];
						var position = data.GetLength(this.offset);
						handler(start, position, false);
						start = position;
					}
					spacing = true;
					// The space range is built once, as hyphen spacing + (space spacing + hyphen
					// spacing), matching the layout of a glyph.
					spacing2 = spacing2 ?? RangeUtil.Combine(spacing1, RangeUtil.Combine(this.SpaceSpacing, spacing1));
					line.Append(spacing2, false);
				}
				else
				{
					if (spacing ?? false)
					{
						Range.Data data = line[skip, skip1];
						var position = data.GetLength(this.offset);
						handler(start, position, true);
						start = position;
					}
					spacing = false;
					line.Append(spacing1, false);
					line.Append((characterType.Style.Width(characterPositions.Offset) + characterPositions.CharSpacing) * characterPositions.FontSize * characterPositions.Scale, false);
					line.Append(spacing1, false);

					if ((characterType.Flags & TextFlags.HyphenShown) != 0)
					{
						var hyphen = characterType.Style.Font.GetGlyphCell(characterType.Style.Font.Encoding.GetCodeByUnicode('-'));
						line.Append(spacing1, false);
						line.Append(hyphen.Width(characterPositions.Offset) * characterPositions.FontSize * characterPositions.Scale, false);
						line.Append(spacing1, false);
					}
				}
			}
			// A trailing run of spaces is reported only when the end margin has content; a
			// trailing text run is always reported.
			if (spacing.HasValue)
			{
				if (spacing.Value)
				{
					if (!this.Extents.marginValues[this.Span.End].Content.IsEmpty)
					{
						Range.Data data = line[skip, skip1];
						var position = data.GetLength(this.offset);
						handler(start, position, true);
					}
				}
				else
				{
					var length = line[skip, skip1].GetLength(this.offset);
					handler(start, length, false);
				}
			}
		}

		/// <summary>
		/// Nothing is painted when the area has no border options or none of its borders is set.
		/// </summary>
		private void PaintDecoration(double leading, double trailing)
		{
			BorderOptions paint = this.GetBorder();
			if (paint == null) return;
			if (!paint.HasAnyBorder()) return;
			new BorderPainter(this, paint).PaintBorders(this.CurrentLine.Start4.Buffer, leading, trailing);
		}

		public CellPlacement CellSpec
		{
			get
			{
				return this.GetData<CellPlacement>(DataKey.CellSpec, null);
			}
			set
			{
				this.SetData<CellPlacement>(DataKey.CellSpec, value);
			}
		}

		/// <summary>
		/// The placement points to the nearest Wrapper ancestor, with Fill as its line setting.
		/// </summary>
		protected virtual CellPlacement CreateOptions(LayoutState placement)
		{
			return new CellPlacement {Cell = GetParent(ElementKind.Wrapper), Lines = SideFlags.Fill};
		}

		/// <summary>
		/// Two positive infinities compare equal; any other pair uses ==, so NaN is never equal.
		/// </summary>
		private static bool AreEqual(double value, double other) => double.IsPositiveInfinity(value) ? double.IsPositiveInfinity(other) : value == other;
	}
}
