/*
 * Lays out an inline area that can carry its own writing direction. It picks a writing mode from
 * the element's direction, resolves its start borders and spacing against the running space
 * specifiers of the LayoutState, then formats its content into a single RotatedArea child inside a
 * cloned layout state. Format runs Begin first and records the area in the float chain; it stops
 * with a deferred result when the chain is stopped and holds more than two entries. Align resolves
 * the alignment that Process, Justify and the debug output later read. Process draws the area
 * shifted by its offset and alignment, inside an outline level and optional-content layer when a
 * z-index is set.
 */
using DebugBox = Dalronia.Xml.FO.Debug.Painting.DebugEntry;
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Fonts;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Debug.Painting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Flow.Rules
{
    using Alignment = Dalronia.Xml.FO.Flow.Iterators.Alignment;
    using AreaKind = Dalronia.Xml.PropertyName;
	#region + BidiInline
	internal class BidiInline : ContainerAreaBase, FormattingObject, AreaBase, AlignmentContext
	{
		/// <summary>
		/// Taken from layout.Breaker in Format and exposed through FormattingObject.Shaper; it
		/// stays null until Format has run.
		/// </summary>
		private TextShaper shaper;
		/// <summary>
		/// The only child, rebuilt by CreateInnerArea each time Format runs; its resolved
		/// dimensions supply inlineLength and blockLength.
		/// </summary>
		private RotatedArea innerArea;
		/// <summary>
		/// Backing store of Offset. Begin sets it from the running additive space, and Process and
		/// ApplyDecorations add it along the inline axis.
		/// </summary>
		private double position;
		/// <summary>
		/// Set by Align; Process, Justify, GetLines and SetIndents read it.
		/// </summary>
		private Alignment _positionSpaces;
		/// <summary>
		/// Optimum values of these two dimensions size the inner layout state and the final box in
		/// Format.
		/// </summary>
		private LengthSpec inlineLength;
		private LengthSpec blockLength;

        /// <summary>
        /// Starts from the parent's block progression. When the element's direction is below 5 and
        /// differs from the start direction, it replaces the start direction and the end direction
        /// is kept. A null mode is reported as an invalid bidi-direction warning, and the parent's
        /// mode is used instead.
        /// </summary>
        public BidiInline(AlignmentContext parentArea, FoElement foElement, FoDocumentRenderer renderer) : base(parentArea, foElement, renderer)
        {
            startSide = SideKind.Start;
            endSide = SideKind.End;
			writingMode = this.parent.BlockProgression;
            if ((byte)element.Direction < 5)
            {
                FlowDirection direction = (FlowDirection)element.Direction;
                if (direction != this.writingMode.StartDirection)
                    this.writingMode = Orientation.FromDirections(direction, this.writingMode.EndDirection);
                if (this.writingMode == null)
                {
                    renderer.Progress.Warnings.Add(new Dalronia.Core.Warning("Invalid bidi-direction.", "FO", ErrorLocation.Create(this.element)));
                    this.writingMode = this.parent.BlockProgression;
                }
            }
            borders = new BoxEdges(this, element);
            offsets = Placement.Create(this, element);
        }

        public static AlignmentContext Create(FoElement element, AlignmentContext parent, LayoutState layout)
        {
            return new BidiInline(parent, element, layout.State);
        }

        TextShaper FormattingObject.Shaper
        {
            get
            {
                return shaper;
            }
        }

        void FormattingObject.SetIndents(ScaledLength baseline, double before, double after)
        {
            _positionSpaces.AdjustShift(before, after);
        }

        /// <summary>
        /// When there are children, the first child's resolved outer cross extent is first
        /// stretched to at least this area's outer cross extent, and height is then distributed to
        /// it. After that the alignment is resolved and the caller's extents are widened.
        /// </summary>
        void FormattingObject.Align(Alignment parentAlignment, ref double before, ref double after, ref double topBefore, ref double bottomAfter, ref double extra, double fontSize, double shift, int mode)
		{
			if (children != null && children.Count > 0)
			{
				var first = children[0] as RotatedArea;

				// A child extent of 10 against an own extent of 14 moves the child's CrossEnd out
				// by 4.
				if (first.Placement.ResolvedOuterArea.CrossExtent < offsets.OuterArea.CrossExtent)
				{
					first.Placement.ResolvedOuterArea.CrossEnd += offsets.OuterArea.CrossExtent - first.Placement.ResolvedOuterArea.CrossExtent;
				}
                LayoutHelper.DistributeHeight(children[0] as AlignmentContext, element, null);

			}
            var totalHeight = LayoutHelper.FindLeadingOffset(this);
            // Resolves the alignment from the font size and the parent alignment, then adjusts it
            // against this area's final cross range, the minimum line height and the leading
            // offset.
            _positionSpaces = Alignment.ResolveInlineAlignment(this, fontSize, parentAlignment);
            _positionSpaces = Alignment.ApplyAlignmentAdjust(_positionSpaces, this, parentAlignment, offsets.FinalArea.CrossStart, offsets.FinalArea.CrossEnd, tracker.LineHeight.Minimum, totalHeight, false);

            // The shift combines the resolved font size and shift; mode 2 drops it, so the extents
            // are taken unshifted.
            shift = _positionSpaces.FontSize + _positionSpaces.Shift;
            if (mode == 2)
                shift = 0;
            // ItalicAngle and Underline baselines widen the top and bottom extents instead of
            // before and after, and each value only grows. With CrossStart 6 and shift 2, a before
            // of 5 becomes 8.
            switch (_positionSpaces.DominantBaseline)
            {
                case MetricKey.ItalicAngle:
                case MetricKey.Underline:
                    topBefore = Math.Max(topBefore, offsets.FinalArea.CrossStart + shift);
                    bottomAfter = Math.Max(bottomAfter, offsets.FinalArea.CrossEnd - shift);
                    break;
                default:
                    before = Math.Max(before, offsets.FinalArea.CrossStart + shift);
                    after = Math.Max(after, offsets.FinalArea.CrossEnd - shift);
                    break;
            }
        }

        void FormattingObject.Justify(ScaledLength baseline, ref double before, ref double after, int first, int last, double shift)
		{
			// Passes the alignment stored by Align to the shared helper, so it must have run
			// first.
			LayoutHelper.UpdateVerticalExtents(this, shift, _positionSpaces, first, last, ref before, ref after);
		}

        void FormattingObject.AddBreaks(BreakChain chain)
        {}

		/// <summary>
		/// Reports zero at every level; FillLevels adds this area's main extent to level 0 instead.
		/// </summary>
		public override double GetLevelHeight(double available, LevelTable table, Int32 level)
		{
			return 0;
		}
		
		/// <summary>
		/// One debug entry spanning the outer area at offset 0, with the alignment baseline as its
		/// length.
		/// </summary>
		ArrayList FormattingObject.GetLines(bool detailed)
		{
			var list = new ArrayList();
			var box = default(DebugBox);
			box.Box = offsets.OuterArea;
			box.Y = 0;
			box.Length = this._positionSpaces.Baseline;
			list.Add(box);
			return list;
		}

		/// <summary>
		/// Does nothing while the builder is idle. Otherwise it splits the decoration tracks at
		/// this area's two edges around baseline plus position, then closes the element. With a
		/// positive direction the start edge comes first. With any other direction the position is
		/// subtracted and the end edge comes first.
		/// </summary>
		void FormattingObject.ApplyDecorations(DecorationBuilder builder, double baseline, double direction, double extra)
		{
			if (!builder.IsIdle)
			{
				if (direction > 0)
				{
					// Baseline 100, position 20, start 3 and end 5 split the tracks at 117 and
					// 125.
					builder.SplitTracks(element, baseline + position - offsets.FinalArea.Start, borders.Start.Space, baseline + position + offsets.FinalArea.End, borders.End.Space);
				}
				else {
					builder.SplitTracks(element, baseline - position - offsets.FinalArea.End, borders.End.Space, baseline - position + offsets.FinalArea.Start, borders.Start.Space);
				}
				builder.EndElement(element);
			}
		}

		public override bool IsPositioned
		{
			get
			{
				return false;
			}
		}

		public override bool IsRelative
		{
			get
			{
				return true;
			}
		}

		public override AreaKind Display
		{
			get
			{
				return Dalronia.Xml.FO.Formatting.AreaClasses.InlineContainerViewport;
			}
		}

		/// <summary>
		/// The element's position offset is applied first. A numeric z-index opens a new outline
		/// level: the current level's values are copied except the last, and the z-index replaces
		/// the last, so (1, 2, 3) with z-index 5 becomes (1, 2, 5).
		/// </summary>
		public override void Process(AreaRenderer renderer, Point2D origin)
        {
            LayoutHelper.ApplyPositionOffset(ref origin, element, this);
            var layerLevel = tracker.ZIndex;
            if (!Double.IsNaN(layerLevel))
            {
                var doc = renderer.Output.CurrentDocument.Parent.Document;
                var outline = renderer.Output.CurrentDocument.Level;
                Double[] widths = new Double[outline.Depth];
                Int32 ik;
                for (ik = 0; ik < outline.Depth - 1; ik++)
                {
                    widths[ik] = outline.GetValue(ik);
                }
                widths[ik] = layerLevel;
                outline = new OutlineLevel(widths);
                
                // This Begin is paired with the End after rendering, and any optional-content
                // section is nested between them.
                renderer.Output.CurrentDocument.Parent[outline].Begin();
                #region Layers
                OptionalContentGroup group = null;
                // A layer defined for the z-index maps to an optional-content group. The group is
                // created by layer name on first use, with view and print both on when no show
                // state is given, and is reused by name afterwards.
                var layer = Properties.Context.GetLayer(layerLevel);
                if (layer != null)
                {
                    string layerName = (layer[ElementNames.LevelNameAttribute] as KeywordAttribute).Value;
                    ViewPrintAttribute showState = layer[ElementNames.ShowStateAttribute] as ViewPrintAttribute;
                    Boolean view = showState == null || showState.View;
                    Boolean print = showState == null || showState.Print;
                    if (doc.Layers.Entries[layerName] == null)
                    {
                        group = new OptionalContentGroup(layerName, view, print);
                        doc.Layers.Entries.Add(group);
                    }
                    else
                    {
                        group = doc.Layers.Entries[layerName].Layer;
                    }
                    renderer.Output.CurrentDocument.BeginOptionalContent(group);
                }
                #endregion
                // Moves the origin along the parent's block progression by the offset relative to
                // the parent's flow start, and back along this area's end vector by the resolved
                // shift plus font size.
                renderer.Render(this, origin + (position - parent.FlowRange.Start) * parent.BlockProgression.StartVector - (_positionSpaces.Shift + _positionSpaces.FontSize) * writingMode.EndVector);
                if (group != null)
                    renderer.Output.CurrentDocument.EndOptionalContent(group);
                renderer.Output.CurrentDocument.End();
                
            }
            else
            {
                // Same placement as the layered branch, without an outline level or
                // optional-content group.
                renderer.Render(this, origin + (position - parent.FlowRange.Start) * parent.BlockProgression.StartVector - (_positionSpaces.Shift + _positionSpaces.FontSize) * writingMode.EndVector);
            }
        }

        public override void FillLevels(LevelTable table)
		{
			var current = table[0];
            // Adds the final main extent to the level-0 entry as a fixed length.
            table[0] = current + new LengthSpec(offsets.FinalArea.MainExtent);
		}

		/// <summary>
		/// Builds a fresh RotatedArea with the tracker's context and resolves its dimensions;
		/// Format reads inlineLength and blockLength straight after this call.
		/// </summary>
		void CreateInnerArea(LayoutState layout, ContentCursor cursor)
		{
			innerArea = new RotatedArea(this, this.element, tracker.Context);
			innerArea.ResolveDimensions(false, false);
            inlineLength = innerArea.inlineDimension;
            blockLength = innerArea.blockDimension;
		}

		/// <summary>
		/// Arranges an empty box first so that resolved lengths and spacing exist. It then folds
		/// the start border and space into Offset and adds this area's start and end contributions
		/// to the Initial, Working and Final specifiers. It always returns null, so Format
		/// continues.
		/// </summary>
		protected override BreakFlag Begin(LayoutState layout)
		{
			var empty = FlowBox.Create(writingMode, 0, 0, 0, 0);
			offsets.Arrange(empty, this);

			startLength = this.borders[startSide].Space;
			endLength = this.borders[endSide].Space;

			BoxSpacing lengths = offsets.ResolvedLengths;
			SideSet spacings = offsets.ResolvedSpacing;
			// The combined space stays conditional when the area cannot break (same progression as
			// the parent) or cannot stretch (different progression).
			var conditional = (this.writingMode == this.parent.BlockProgression ? !CanBreak : !CanStretch);
			var startWidth = this.borders[startSide].Space;

			SpaceSpecifier current = new SpaceSpecifier(layout.Current);
			var border = lengths[startSide];
            var space = spacings[startSide];
			Offset = layout.Current.Add
							+ current.Combine(ref space, ref border, startWidth, conditional);
			lengths[startSide] = border;
			spacings[startSide] = space;

			// A non-empty start border or non-zero start space sets the layout pending and folds
			// the rest of the current space into Offset; otherwise pending is cleared.
			if (!BorderSpecification.IsEmpty(border) || !Spacing.IsZeroWidth(space))
			{
				layout.IsPending = true;
				Offset += current.ConsumeLength(-1);
			}
			else
			{
				layout.IsPending = false;
			}

			layout.Leading[startSide] = 0;

			// Each specifier is replaced by a new one built from the old before it is changed, and
			// Current loses its additive part once it is in Offset.
			current.Add = 0;
			layout.Current = current;
			layout.Initial = new SpaceSpecifier(layout.Initial);
			layout.Initial.Add += Offset - layout.Initial.Combine(spacings[startSide], lengths[startSide], startWidth, conditional);
			layout.Working = new SpaceSpecifier(layout.Working);
			// Working gets the same treatment as Initial, except that its start space is always
			// combined as conditional.
			layout.Working.Add += Offset - layout.Working.Combine(spacings[startSide], lengths[startSide], startWidth, true);
			// The last float entry's maximum length is Initial's additive part less its minimum
			// value; the entry is claimed for this area when it has no destination yet.
			layout.Floats.Last.MaximumLength = layout.Initial.Add - layout.Initial.Value.Minimum;
			if (layout.Floats.Last.Destination == null)
				layout.Floats.Last.Destination = this;

			layout.Final = new SpaceSpecifier(layout.Final);
            // Final carries Offset plus the combined end space, and the same end space is taken
            // off the leading box's end below.
            var endSpace = layout.Final.Combine(spacings[endSide], lengths[endSide], this.borders[endSide].Space, false);
			layout.Final.Add += Offset + endSpace;

			#region Clone border padding resolved
            FlowBox leading = layout.Leading.Clone(this.writingMode, -ChildCount);
			leading.End -= endSpace;
			// When the writing mode rotated by the child count differs from the parent's
			// progression, the leading box is re-cloned unrotated. Initial and Working then take
			// the old Final and Final takes the old Working, so start and end spacing trade
			// places. Current restarts from the new Final with no additive part.
			if (Orientation.Rotate(writingMode, ChildCount) != parent.BlockProgression)
			{
				leading = leading.Clone(this.writingMode, 0);

				var working = layout.Working;
				layout.Initial = layout.Working = layout.Final;
				layout.Final = working;

				layout.Current = new SpaceSpecifier(layout.Final);
				layout.Current.Add = 0;
			}
			offsets.Arrange(leading, this);
			#endregion
			return null;
		}

		/// <summary>
		/// The cursor must be a LayoutCursor, since it is cast without a check. A deferred return
		/// happens before the cursor is marked consumed, so that cursor can be offered again.
		/// </summary>
		public override BreakFlag Format(LayoutState layout, ContentCursor cursor)
		{
            BreakFlag result;
            result = Begin(layout);
            if (result != null)
                return result;
			this.shaper = layout.Breaker;
			this.CreateInnerArea(layout, cursor);
            layout.Floats.Add(layout.Run, this, null);
            // An inline minimum of 50, a Final additive part of 4 and a Final minimum of 2 give
            // 56.
            layout.Floats.Last.ResolvedLength = inlineLength.Minimum + layout.Final.Add + layout.Final.Value.Minimum;
            if (layout.Floats.Stop && layout.Floats.Count > 2)
                return BreakFlag.Create(false, FormatResultType.Deferred);

            ((LayoutCursor)cursor).Consumed = true;

            this.children = new ArrayList();
            this.children.Add(innerArea);

            // The inner state gets its own multi-width chain with one entry of negative-infinity
            // bounds, plus empty space specifiers, so the outer line's spacing and floats are not
            // used for the content.
            LayoutState inner = layout.Clone();
            inner.Floats = new BreakChain.MultiWidthChain(double.NaN);
            inner.Floats.Add(new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity), null, this);
            inner.Initial = inner.Working = inner.Final = new SpaceSpecifier();
            inner.Current = new SpaceSpecifier();
			// Sets the leading end so the span equals the optimum; a start of 2 and an inline
			// optimum of 100 give an end of 98.
			inner.Leading.End = this.inlineLength.Optimum - inner.Leading.Start;
            inner.Leading.CrossEnd = this.blockLength.Optimum - inner.Leading.CrossStart;
			innerArea.Format(inner, new ContentIterator(this.element));
			FlowBox box;
            // Without a block optimum (NaN), the height is the inner content's cross extent plus
            // the minimum of its before-edge space.
            if (!Double.IsNaN(this.blockLength.Optimum))
                box = FlowBox.Create(this.writingMode, this.blockLength.Optimum, 0, 0, this.inlineLength.Optimum);
            else
                box = FlowBox.Create(this.writingMode, ((AlignmentContext)this.innerArea).ContentArea.CrossExtent + ((AlignmentContext)this.innerArea).Edges.BeforeEdge.Space.Minimum, 0, 0, this.inlineLength.Optimum);

			offsets.Arrange(box, this);
			return BreakFlag.Create(true, FormatResultType.Completed);
		}
		public override bool Width(LayoutState layout, ContentCursor cursor, bool force)
		{
			// Delegates to Format, so the same float-chain and cursor changes happen here, and
			// returns the result's Enabled flag.
			BreakFlag result = Format(layout, cursor);
			return result.Enabled;
		}

		public override double Offset
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

        /// <summary>
        /// Works on a copy of the context. With direction true it measures the additive space up to
        /// this area's start; with direction false it measures to its end, adding the outer extent
        /// for the start side. When isH is set, a keep rule is applied to size. At the start this
        /// is keep-with-previous if the area can break, otherwise keep-together. At the end it is
        /// keep-with-next if it can stretch, otherwise keep-with-previous.
        /// </summary>
        public override void Layout(SpaceSpecifier context, ref FloatBounds size, bool isH, ref double result, bool direction, LayoutState layout)
        {
            var tmpContext = new SpaceSpecifier(context);

            Boolean conditional = false;

            if (direction)
            {
                tmpContext.Add += Offset - offsets.ResolvedOuterArea[startSide] - tmpContext.Combine(offsets.ResolvedSpacing[startSide], offsets.ResolvedLengths[startSide], startLength, conditional);
                result = tmpContext.Add - tmpContext.Value.Minimum;
                if (isH)
                {
                    if (CanBreak)
                        tracker.ApplyKeepWithPrevious(ref size);
                    else
                        tracker.ApplyKeepTogether(ref size);
                }
            }
            else
            {
                tmpContext.Add += Offset - offsets.ResolvedOuterArea[startSide] + tmpContext.Combine(offsets.ResolvedSpacing[endSide], offsets.ResolvedLengths[endSide], endLength, conditional);
                result = tmpContext.Add + offsets.OuterArea.GetExtent(startSide) + tmpContext.Value.Minimum;
                if (isH)
                {
                    if (CanStretch)
                        tracker.ApplyKeepWithNext(ref size);
                    else
                        tracker.ApplyKeepWithPrevious(ref size);
                }
            }
        }

		public override void OnPaintPass(SpaceSpecifier context, bool before, bool horizontal)
		{
		}

		#region inner class Position

		/// <summary>
		/// Cursor whose IsPositioned is true. A Factory call that follows one of these gets a
		/// BlockIterator over that cursor's element; in any other case it gets a new Position for
		/// the parent element.
		/// </summary>
		public class Position : LayoutCursor
		{
			public Position(FoElement element) : base(element)
			{
			}

			public static ContentCursor Factory(FoElement parent, ContentCursor lastLayoutManager, LayoutState layout)
			{
				if (lastLayoutManager != null && lastLayoutManager.IsPositioned)
					return new BlockIterator(lastLayoutManager.Element, lastLayoutManager as ContentIterator, layout);
				return new BidiInline.Position(parent);
			}

			public override bool IsPositioned
			{
				get
				{
					return true;
				}
			}
		}

		#endregion

        /// <summary>
        /// A ScaledLength that reads points from an area's content and outer cross edges instead of
        /// font metrics; it overrides only the indexer and keeps the key in direction.
        /// </summary>
        public class EdgeOffsets : ScaledLength
		{
			private AlignmentContext layout;

            public EdgeOffsets(AlignmentContext area, MetricKey key)
            : base()
            {
                this.layout = area;
                this.direction = key;
            }

            public override double this[MetricKey key]
            {
                get
                {
                    // Each key maps to a cross edge, a negated edge or a weighted mix of the
                    // content edges. For Ascender with CrossStart 10 and CrossEnd 4, the result is
                    // 0.3 * 10 - 0.7 * 4 = 0.2. Unlisted keys return the negated content end, as
                    // Underline does.
                    var k = key;
                    switch (k)
                    {
                        case MetricKey.ItalicAngle:
                            return this.layout.ContentArea.CrossStart;
                        case MetricKey.StemV:
                            return this.layout.Placement.ResolvedOuterArea.CrossStart;
                        case MetricKey.XHeight:
                            return 0.5 * this.layout.ContentArea.CrossStart - 0.5 * this.layout.ContentArea.CrossEnd;
                        case MetricKey.Underline:
                            return -this.layout.ContentArea.CrossEnd;
                        case MetricKey.StemH:
                            return -this.layout.Placement.ResolvedOuterArea.CrossEnd;
                        case MetricKey.Ascender:
                            return 0.3 * this.layout.ContentArea.CrossStart - 0.7 * this.layout.ContentArea.CrossEnd;
                        case MetricKey.None:
                            return 0.4 * this.layout.ContentArea.CrossStart - 0.6 * this.layout.ContentArea.CrossEnd;
                        case MetricKey.Descender:
                            return 0.8 * this.layout.ContentArea.CrossStart - 0.2 * this.layout.ContentArea.CrossEnd;
                        case MetricKey.LineGap:
                            return 0.5 * this.layout.ContentArea.CrossStart - 0.5 * this.layout.ContentArea.CrossEnd;
                        default:
                            return -this.layout.ContentArea.CrossEnd;
                    }
                }
            }

		}

	}

	#endregion + BidiInline
}
