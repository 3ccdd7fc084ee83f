/*
 * Lays out and draws one run of shaped glyphs taken from a text element inside a line. The run
 * keeps a CharacterRange, a start/end window into a shared TextShaper. split fills that window by
 * walking glyphs from a Position, feeding a LineBuilder that adds up widths and letter/word
 * spacing, and adding a LayoutItem to context.Floats at each allowed break, tagged with a Cursor
 * snapshot. Format and Width drive split, and Split later cuts the run at a chosen Cursor into a
 * second Text for the remainder. Align and Justify set the run's before/after edges from glyph
 * metrics, GetLevelHeight stretches it to a new ratio, and PaintBackground draws shadows and then
 * the glyphs through DrawTextRun.
 */
using GlyphInfo = Dalronia.Xml.FO.Debug.Painting.DebugEntry;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
namespace Dalronia.Xml.FO.Flow.Rules
{
    using AreaKind = Dalronia.Xml.PropertyName;
	using System;
	using System.Collections;
	using Dalronia.Core;
	using Dalronia.Unicode;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Formatting.Elements;
	using Dalronia.Xml.FO.Attributes;
	using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
	using Dalronia.Xml.FO.Core.PageMasters;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Flow.Iterators;
	using Dalronia.Xml.FO.IndexRanges;
	using Dalronia.Xml.FO.Debug.Painting;

	/// <summary>
	/// Text.
	/// </summary>
	internal class Text : FormattingObject, AreaBase, AlignmentContext
	{
		#region Classes

		#region Class Position

		/// <summary>
		/// Content cursor over one element's glyph indices; pos is the next glyph index to lay out,
		/// and split writes back the index where it stopped.
		/// </summary>
		public class Position : ContentCursor
		{
			/// <summary>
			/// A positioned incoming cursor is continued by a BlockIterator over that cursor's
			/// element; any other case starts a fresh Position at the element's StartIndex.
			/// </summary>
			public static ContentCursor Factory(FoElement element, ContentCursor position, LayoutState context)
			{
				if(position != null && position.IsPositioned == true)
				{
					return new BlockIterator(position.Element, position as ContentIterator, context);
				}
				return new Text.Position(element);
			}

			/// <summary>
			/// Creates a new instance of this class.
			/// </summary>
			/// <param name="element"></param>
			public Position(FoElement element)
			{
				this.element = element;
				pos = element.StartIndex;
			}

			public Position(FoElement element, int pos)
			{
				this.element = element;
				this.pos = pos;
			}

			private int pos;

			public int Index
			{
				get { return pos; }
				set { pos = value; }
			}

			private FoElement element;

			public bool IsPositioned
			{
				get{return false;}
			}

			/// <summary>
			/// Returns true while pos has not passed EndIndex; Format and Width call split only in
			/// that state, and their skip loops repeat Skip until it turns false.
			/// </summary>
			public bool IsFinished()
			{
				return pos <= element.EndIndex;
			}

			#region ContentCursor Members

			/// <summary>
			/// Reset does nothing and Next throws, so this cursor is driven through Index, Skip and
			/// split rather than by stepping.
			/// </summary>
			void ContentCursor.Reset()
			{
			}

			ContentCursor ContentCursor.Next(LayoutState context)
			{
				throw new NotSupportedException();
			}

			public AlignmentContext CreateBox(AlignmentContext parent, LayoutState context)
			{
				// The new run uses the layout context's Breaker as its shaper and context.State as
				// its renderer.
				return new Text(parent, element, context.Breaker, context.State);
			}

			/// <summary>
			/// Clones this position.
			/// </summary>
			/// <returns>Returns a clone of this position.</returns>
			public ContentCursor Clone(ContentCursor parent)
			{
				return new Position(element, pos);
			}

			public bool HasNext()
			{
				// True once pos has moved beyond the element's first index.
				return pos > element.StartIndex;
			}

			public void Skip()
			{
				// EndIndex + 2 is one past the last index split scans, so IsFinished turns false
				// after a single call.
				pos = element.EndIndex + 2;
			}

			#endregion

			#region Properties

			public FoElement Element
			{
				get { return element; }
			}

			#endregion

			public void SetElement(FoElement element)
			{
				this.element = element;
			}
		}
		#endregion

		#endregion

		#region Private Fields

		/// <summary>
		/// Placement of the run: empty when the run's orientation matches the parent's block
		/// progression, otherwise created for this run; OuterArea and FinalArea give the extents
		/// used in layout, decoration and drawing.
		/// </summary>
		private Placement paddings;
		private FoElement element;
		/// <summary>
		/// Stretch ratio last applied by GetLevelHeight; drawing, decoration and Width pass it to
		/// LineBuilder and RowLayouter so glyphs are placed with the same spacing that was
		/// measured.
		/// </summary>
		private double pos;
		private AlignmentContext parent;
		/// <summary>
		/// Window of glyphs this run owns; it starts as 0..-1, which enumerates nothing, until
		/// split or Split sets its bounds.
		/// </summary>
		protected CharacterRange characters;
		/// <summary>
		/// Start/end space of the run, taken from lwordMax and rwordMax and set to Dimension.None
		/// by ApplySpace when a conditional space meets a normal extent.
		/// </summary>
		private BoxEdges boundingRectangle;
		private BlockProperties properties;
		/// <summary>
		/// Spacing left over before the first and after the last glyph, read from the LineBuilder
		/// extents; start and end are swapped when the run's orientation differs from the parent's.
		/// </summary>
		private FuzzyNumber lwordMax;
		private FuzzyNumber rwordMax;
		/// <summary>
		/// Orientation of the run: the parent's block progression unless the element's own
		/// direction replaces its start direction.
		/// </summary>
		private Orientation direction;

		/// <summary>
		/// Offset of the run along the line, set by split from the current line length and read by
		/// Layout, ApplyDecorations, Process, ToOuter and ToInner.
		/// </summary>
		private double length = 0d;
		private bool last = false;
		/// <summary>
		/// Letter spacing is read once in the constructor; word spacing stays null until the first
		/// space glyph is measured by GetLength or LineBuilder, which also store that space's width
		/// in swordLength for RowLayouter.
		/// </summary>
		private FuzzyNumber letterSpacing;
		private FuzzyNumber wordSpacing;
		private double swordLength = 0.0D;

		/// <summary>
		/// Baseline table stored by Align; DrawText, GetLines and DrawTextRun index it by each
		/// glyph's origin key, so Align has to run before any of them.
		/// </summary>
		private ScaledLength rectangleInfo;
		#endregion

		#region Constructors

		public Text(AlignmentContext parent, FoElement element, TextShaper chars, FoDocumentRenderer context)
		{
			this.parent = parent;
			this.element = element;

			this.characters = new CharacterRange(chars, 0, -1);
			properties = new BlockProperties(this, context);

			this.direction = this.parent.BlockProgression;

			this.letterSpacing = properties.LetterSpacing;
			
			// Only Direction values below 5 are cast to FlowDirection and applied; any other value
			// keeps the parent's orientation.
			if((byte) this.element.Direction < 5)
			{
				FlowDirection direction = (FlowDirection) this.element.Direction;

				// The element's direction replaces only the start direction; the parent's end
				// direction is kept.
				if(direction != this.direction.StartDirection)
				{
					this.direction = Orientation.FromDirections(direction, this.direction.EndDirection);
				}

				// FromDirections can return null for a combination it does not build; a warning is
				// recorded and the parent's orientation is used instead.
				if(this.direction == null)
				{
					context.Progress.Warnings.Add(new Warning("Invalid bidi-direction.", "FO", ErrorLocation.Create(this.element)));
					this.direction = this.parent.BlockProgression;
				}
			}

			if(this.direction == this.parent.BlockProgression)
			{
				paddings = Placement.CreateEmpty();
			}
			else
			{
				paddings = Placement.Create(this, null);
			}
			
			// The bounding edges are always measured in the parent's block progression, even when
			// the run's own orientation differs.
			boundingRectangle = new BoxEdges(this.parent.BlockProgression);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills the window from position.Index, adding one LayoutItem per allowed break until the
		/// chain reports Stop, then writes the stop index back to position and measures the run.
		/// level is the threshold passed to CanBreakAt, splitAtMarks allows mark breaks on the
		/// first pass, and allowOverflow lets a run place a break even when its first break already
		/// overflows.
		/// </summary>
		void split(LayoutState context, Position position, float level, bool splitAtMarks, bool allowOverflow)
		{
			if(position.IsFinished())
			{
				// i is both the scan index and the new start of the window.
				int i = characters.startIndex = position.Index;
				// The chain's last item is pointed at this run; when the chain is empty, a new
				// item built from context.Run takes that role.
				LayoutItem paddingItem = context.Floats.Last;
				
				if(paddingItem == null)
				{
					paddingItem = context.Floats.Add(context.Run, null, this);
				}
				else if(paddingItem.Destination == null)
				{
					paddingItem.Destination = this;
				}
								
				// Also stores the current line length in the length field. The initial space's
				// minimum is subtracted unless that space is conditional and normal, e.g. line
				// length 100, Add 5, minimum 3 gives 102, or 105 when conditional and normal.
				paddingItem.MaximumLength = (length = context.Current.GetLength(-1d)) + context.Initial.Add - (context.Initial.IsConditional && context.Initial.Value.IsNormal ? 0d : context.Initial.Value.Minimum);
				paddingItem.Constraint = context.Breaker[i].Metrics;

				// For a reversed run, the Current and Final space specifiers swap roles, so the
				// run is measured from the other end of the line.
				bool right = direction != this.parent.BlockProgression;

				SpaceSpecifier currentContext = new SpaceSpecifier(right ? context.Current : context.Final);
				SpaceSpecifier rightContext = new SpaceSpecifier(right ? context.Final : context.Current);
				LineBuilder cursor = new LineBuilder(this, right ? context.Final : context.Current, direction.IsVertical, -1d);
				// backPos and backCursor hold the last break that still fitted; every rollback
				// restores the builder from them.
				int backPos = i;
				LineBuilder backCursor = new LineBuilder(cursor);

				bool splitByMark = splitAtMarks;
				// The loop also reads the glyph at EndIndex + 1 so it can supply the closing
				// item's constraint, while the i < max - 1 guards keep that glyph out of the
				// builder.
				int max = element.EndIndex + 2;
				TextShaper.Glyph info;
				LayoutItem item;

				for(; i < max; i++)
				{
					info = context.Breaker.Get(i);

					// A break is considered only after the run's first glyph, so a run never
					// breaks in front of its own start.
					if(info.CanBreakAt(level, splitByMark) && i > position.Index)
					{
						item = context.Floats.Add(info.Metrics, null, null);

						// Each candidate break gets a Cursor snapshot as source and destination,
						// and ApplyTo sets the item's resolved length so the chain can judge
						// whether the line still fits.
						item.Source = item.Destination = new Cursor(i, this, cursor, rightContext);

						cursor.ApplyTo(item, currentContext);

						if(context.Floats.Stop == true)
						{
							// On the first overflow with mark breaks on, the candidate is removed,
							// the glyphs since the last fitting break are reshaped, and the scan
							// restarts from backPos with mark breaks off; info is replaced by the
							// empty glyph before the append that follows this block.
							if(splitByMark == true)
							{
								context.Floats.PopLast();

								context.Breaker.ShapeRange(backPos, i - 1);
								i = backPos - 1;

								cursor = backCursor.Clone();
								info = TextShaper.Glyph.Empty;
								
								splitByMark = false;
							}
							else
							{
								// When overflow is allowed and no break has fitted yet, the run is
								// rescanned with level raised to positive infinity. The first
								// break is always accepted, and later breaks are taken until Stop
								// is reported, so the run places at least one break even if it is
								// too long.
								if(allowOverflow == true && backPos == position.Index)
								{
									i = backPos;
									cursor = backCursor.Clone();

									level = float.PositiveInfinity;

									for(; i < max; i++)
									{
										info = context.Breaker.Get(i);

										if(info.CanBreakAt(level, splitAtMarks) && i > backPos)
										{
											cursor.ApplyTo(item, currentContext);

											if(context.Floats.Stop == true && backPos != position.Index)
											{
												break;
											}

											backPos = i;
											backCursor = cursor.Clone();
										}
										
										if(i < max - 1)
										{
											cursor.Append(info);
										}
									}

									// If a break was found, the run ends there; otherwise i stays
									// at max and the builder keeps every glyph.
									if (backPos != position.Index)
									{
										i = backPos;
										cursor = backCursor.Clone();
									}

									item.Source = item.Destination = new Cursor(i, this, cursor, rightContext);
									
									break;
								}

								// If the glyph at the last fitting break is joined, a trailing
								// glyph is attached to the window so the run is drawn and counted
								// with it.
								if(context.Breaker.Get(backPos).IsJoined)
								{
									characters.trailingCell = context.Breaker.CreateTrailingGlyph(backPos, properties.Context.Resources, element.Font);
								}
								
								i = backPos;
								cursor = backCursor.Clone();
								
								break;
							}
						}
						else
						{
							// Without Stop, a glyph whose metrics flag is 3 ends the scan early,
							// unless it is the run's first glyph or the layout is locked.
							if(info.Metrics.Flags == 3 && i != position.Index && !context.IsLocked)
							{
								break;
							}

							backPos = i;
							backCursor = cursor.Clone();
						}
					}

					if(i < max - 1)
					{
						cursor.Append(info);
					}
				}

				bool hasNext;
				
				// Running past the end means the whole element was scanned; stepping i back to
				// EndIndex + 1 leaves the window ending at EndIndex and the position past it.
				if(hasNext = i >= max) 
				{	
					i--;
				}

				// When the last fitting break was at EndIndex + 1, the flag is cleared so the
				// chain's last item can be reused instead of adding another.
				if(backPos >= max - 1)
				{
					hasNext = false;
				}

				// End fixes the builder's end spacing, which EndExtent and StartExtent read just
				// below.
				cursor.End();

				// The window ends just before the stop index, because the glyph at the stop index
				// begins the next run.
				position.Index = i;
				characters.endIndex = i - 1;

				// The measured width goes into a different FlowBox.Create argument for a reversed
				// run, and the start and end extents are swapped.
				if(right)
				{
					paddings.ArrangeReversed(FlowBox.Create(direction, 0d, 0d, cursor.MeasureFrom(rightContext, -1d), 0d), this);
					boundingRectangle.Start = Dimension.Create(lwordMax = cursor.EndExtent);
					boundingRectangle.End = Dimension.Create(rwordMax = cursor.StartExtent);
				}
				else
				{
					paddings.ArrangeReversed(FlowBox.Create(direction, 0d, 0d, 0d, cursor.MeasureFrom(rightContext, -1d)), this);
					boundingRectangle.Start = Dimension.Create(lwordMax = cursor.StartExtent);
					boundingRectangle.End = Dimension.Create(rwordMax = cursor.EndExtent);
				}
				
				// The offset becomes the current line length plus the run's start spacing merged
				// with the current pending space, taking its minimum.
				length = context.Current.Add + FuzzyNumber.Combine(context.Current.Value, lwordMax, context.Current.IsConditional).Minimum;

				LayoutItem empty;

				// A new closing item sourced from this run is added if the last item already
				// points here or the element was fully scanned; otherwise the last item is reused
				// with this run as source and no destination.
				if(context.Floats.Last.Destination == this || hasNext)
				{
					empty = context.Floats.Add(context.Run, this, null);
				}
				else
				{
					empty = context.Floats.Last;

					empty.Source = this;
					empty.Destination = null;
				}

				empty.Constraint = context.Breaker.Get(i).Metrics;
			}
		}

		#endregion

		#region FormattingObject Members

		/// <summary>
		/// Debug drawing that strokes one rectangle around each non-space glyph's metric box,
		/// placed along the line by a LineBuilder and across it by the baseline table.
		/// </summary>
		public void DrawText(Point2D absolute, PageOutput output, bool debug)
		{
			// Moves the origin back by the outer area's start, so offsets measured from zero fall
			// inside the run's box.
			absolute -= direction.StartVector * this.paddings.OuterArea.Start;

			SpaceSpecifier lword = new SpaceSpecifier(0d, false, FuzzyNumber.None);

			LineBuilder bounds = new LineBuilder(this, lword, this.direction.IsVertical, pos);

			foreach(TextShaper.Glyph info in this.characters)
			{
				bounds.Append(info);

				// Space glyphs (code point 32) still advance the builder but get no rectangle.
				if (info.CodePoint == 32) continue;

				GlyphBox metrics = info.Font.Metrics[info.GlyphIndex];

				// The box is scaled by font size and turned by -90 degrees for each bidi level,
				// e.g. level 1 turns it by -90.
				FlowBox charRect = FlowBox.Create(metrics.Left * info.FontSize, metrics.Right * info.FontSize, metrics.Bottom * info.FontSize, metrics.Top * info.FontSize, direction).Clone(direction, 90 * -info.BidiLevel);
				MetricKey style = info.GetOrigin(BaselineMode.Unknown, direction);

				// Baseline offset: the baseline table entry for the glyph's origin key, minus the
				// value MeasureAdvance returns.
				double baseLinePosition = rectangleInfo[style] - info.MeasureAdvance(rectangleInfo.Direction, BaselineMode.Unknown, direction);
				Point2D innerAbsolute = absolute + direction.StartVector * (- charRect.End + bounds.MeasureFrom(lword, pos)) - direction.EndVector * baseLinePosition;
				FlowBox xmlOriginal = FlowBox.Create(metrics.Left * info.FontSize, metrics.Right * info.FontSize, metrics.Bottom * info.FontSize, metrics.Top * info.FontSize, direction).Clone(direction, 90 * -info.BidiLevel);

				if (debug == true)
				{
					output.CurrentDocument.AddRectangle(charRect.GetBoundsAt(innerAbsolute)).PaintPath(PageFlags.Stroke);
				}
				else
				{
					output.CurrentDocument.AddRectangle(xmlOriginal.GetBoundsAt(innerAbsolute)).PaintPath(PageFlags.Stroke);
				}
			}
		}

		public TextShaper Shaper
		{
			get{return characters.Shaper;}
		}		
		
		/// <summary>
		/// Text runs ignore indents.
		/// </summary>
		public void SetIndents(ScaledLength rExtent, double size, double direction)
		{
		}

		/// <summary>
		/// Finds how far the glyphs rise above and fall below the baseline, widens the line's
		/// baselines to cover them, and stores the two values as the placement's before/after
		/// edges, which Justify reads.
		/// </summary>
		public void Align(Alignment alignment, ref double majorBaseline, ref double minorBaseline, ref double majorExtent, ref double minorExtent, ref double majorExtent1, double majorMargin, double minorMargin, int anchorBaseline)
		{
			rectangleInfo = alignment.Baseline;

			BaselineMode translicateScript = BaselineMode.Unknown;

			MetricKey baseKey = rectangleInfo.Direction;
			double majorShift = 0;
			double minorShift = 0;

			bool isHorizontal = direction.IsHorizontal;

			foreach(TextShaper.Glyph charInfo in characters)
			{
				MetricKey stype = charInfo.GetOrigin(translicateScript, direction);
				double baseLinePosition = rectangleInfo[stype] - charInfo.MeasureAdvance(baseKey, translicateScript, direction);
				GlyphBox fontMetrics = charInfo.Font.Metrics[charInfo.GlyphIndex];

				// Unrotated glyphs in a horizontal run use top and bottom metrics directly, e.g.
				// top 0.8 at size 10 with baseline offset 0 gives a rise of 8; other glyphs use
				// the cross extents of the rotated box, scaled afterwards.
				if(charInfo.BidiLevel == 0 && isHorizontal == true)
				{
					majorShift = Math.Max(majorShift, fontMetrics.Top * charInfo.FontSize + baseLinePosition);
					minorShift = Math.Max(minorShift, fontMetrics.Bottom * charInfo.FontSize - baseLinePosition);
				}
				else
				{
					FlowBox rect = FlowBox.Create(fontMetrics.Left, fontMetrics.Right, fontMetrics.Bottom, fontMetrics.Top, direction).Clone(direction, 90 * -charInfo.BidiLevel);
					majorShift = Math.Max(majorShift, rect.CrossStart * charInfo.FontSize + baseLinePosition);
					minorShift = Math.Max(minorShift, rect.CrossEnd * charInfo.FontSize - baseLinePosition);
				}
			}

			// With anchorBaseline 1, minorMargin is added to the rise and taken from the descent
			// before merging.
			if(anchorBaseline == 1)
			{
				majorBaseline = Math.Max(majorShift + minorMargin, majorBaseline);
				minorBaseline = Math.Max(minorShift - minorMargin, minorBaseline);
			}
			else
			{
				majorBaseline = Math.Max(majorShift, majorBaseline);
				minorBaseline = Math.Max(minorShift, minorBaseline);
			}

			paddings.BeforeEdge = majorShift;
			paddings.AfterEdge = minorShift;
		}

		/// <summary>
		/// Widens the line's extents to cover this run's edges; values of shiftWithdisplayAlign
		/// other than 1, 3 and 4 leave them unchanged, and anchorAlign 2 drops the margin.
		/// </summary>
		public void Justify(ScaledLength rExtent, ref double majorExtent, ref double minorExtent, int shiftWithdisplayAlign, int anchorAlign, double majorMargin)
		{
			double lxintermediate;

			switch (shiftWithdisplayAlign)
			{
				case 1:
				case 4:
					if(anchorAlign == 2) majorMargin = 0;
					majorExtent = Math.Max(majorExtent, paddings.BeforeEdge + majorMargin);
					minorExtent = Math.Max(minorExtent, paddings.AfterEdge - majorMargin);
					break;

				case 3:
					// Centres the run in the line height, e.g. line height 14 and outer cross
					// extent 10 add 2 to both edges.
					lxintermediate = (properties.LineHeight.ToDouble(-1d) - paddings.OuterArea.CrossExtent) / 2;

					if(anchorAlign == 2) majorMargin = 0;
					majorExtent = Math.Max(majorExtent, paddings.BeforeEdge + majorMargin + lxintermediate);
					minorExtent = Math.Max(minorExtent, paddings.AfterEdge - majorMargin + lxintermediate);
				break;
			}
		}

		public void AddBreaks(BreakChain context)
		{
		}

		/// <summary>
		/// Debug
		/// </summary>
		public ArrayList GetLines(bool perGlyph)
		{
			ArrayList debugInfo = new ArrayList();

			// The per-glyph mode returns one entry per non-space glyph with its box and baseline
			// position; the other mode returns a single entry for the whole outer area.
			if(perGlyph == true)
			{
				#region Text-to-glyphs

				SpaceSpecifier lword = new SpaceSpecifier(0d, false, FuzzyNumber.None);

				LineBuilder bounds = new LineBuilder(this, lword, this.direction.IsVertical, pos);

				BaselineMode styleType = BaselineMode.Unknown;

				MetricKey baseKey = rectangleInfo.Direction;

				foreach (TextShaper.Glyph item in this.characters)
				{
					bounds.Append(item);

					if (item.CodePoint == 32) continue;

					GlyphInfo info = new GlyphInfo();

					GlyphBox metrics = item.Font.Metrics[item.GlyphIndex];

					// The box is scaled by font size and turned by 90 degrees for each bidi level.
					info.Box = FlowBox.Create(metrics.Left * item.FontSize, metrics.Right * item.FontSize, metrics.Bottom * item.FontSize, metrics.Top * item.FontSize, direction).Clone(direction, 90 * item.BidiLevel);

					// Moves the box along the line by the builder's measure, less the outer start
					// and the box end.
					double shift = -paddings.OuterArea.Start - info.Box.End + bounds.MeasureFrom(lword, pos);

					info.Box.Start -= shift;
					info.Box.End += shift;

					MetricKey stype = item.GetOrigin(styleType, direction);

					info.Length = new ScaledLength(new TextDirection(90 * item.BidiLevel, direction), item.Font.Metrics, stype, item.FontSize);

					// Y is the baseline offset plus the length of the glyph's scaled metric.
					info.Y = rectangleInfo[stype] - item.MeasureAdvance(baseKey, styleType, direction) + info.Length.Length;

					debugInfo.Add(info);
				}
				
				#endregion
			}
			else
			{
				GlyphInfo info = new GlyphInfo();

				info.Box = this.paddings.OuterArea;
				info.Y = 0.0;
				info.Length = rectangleInfo;

				debugInfo.Add(info);
			}

			return debugInfo;
		}

		#endregion

		#region Additions

		/// <summary>
		/// Opens a decoration element spanning the run; a positive sign measures forward from
		/// absPos plus the offset, and a negative sign mirrors start and end.
		/// </summary>
		public void ApplyDecorations(DecorationBuilder context, double absPos, double sign, double position)
		{
			if(sign > 0)
			{
				context.BeginElement(element, absPos + this.length - this.paddings.FinalArea.Start, boundingRectangle.Start.Space,
					absPos + this.length + this.paddings.FinalArea.End, boundingRectangle.End.Space, position, true, direction.IsVertical);
			}
			else
			{
				context.BeginElement(element, absPos - this.length - this.paddings.FinalArea.End, boundingRectangle.End.Space,
					absPos - this.length + this.paddings.FinalArea.Start, boundingRectangle.Start.Space, position, true, direction.IsVertical);
			}
							
			// Moves absPos to the run's start; a reversed run also flips sign, so its segments are
			// laid back from the other end.
			if(this.direction == this.parent.BlockProgression)
			{
				absPos += sign * (length - paddings.Start);
			}
			else
			{
				absPos += sign * (length + paddings.Start);
				sign = -sign;
			}			
								
			// Only decorations that are neither solid nor idle are split into segments, one per
			// stretch of non-space glyphs, so spaces stay undecorated.
			if(!context.IsSolid && !context.IsIdle)
			{
				double segmentStart = -1;
				SpaceSpecifier lword = new SpaceSpecifier(0d, false, FuzzyNumber.None);
				LineBuilder charIterator = new LineBuilder(this, lword, direction.IsVertical, pos);

				foreach(TextShaper.Glyph item in this.characters)
				{
					if(item.CodePoint == 32)
					{
						// A space closes any open segment at the builder's current measure.
						if(segmentStart >= 0)
						{
							context.RecordSegments(segmentStart * sign + absPos, charIterator.MeasureFrom(lword, pos) * sign + absPos);
							segmentStart = -1;
						}

						charIterator.Append(item);
					}
					else
					{
						charIterator.Append(item);

						if(segmentStart < 0)
						{
							// A segment starts at the glyph's leading edge: the measure after
							// appending it, minus its width, e.g. 30 - 6 = 24.
							segmentStart = charIterator.MeasureFrom(lword, pos) - item.Width(direction.IsVertical);
						}
					}
				}

				// Closes the last segment when the run does not end with a space.
				if (segmentStart >= 0)
				{
					context.RecordSegments(segmentStart * sign + absPos, charIterator.MeasureFrom(lword, pos) * sign + absPos);
				}
			}

			context.EndElement(element);
		}
		
		#region AreaBase Members

		public virtual double Clear
		{
			get{ return 0; }
			set{}
		}

		/// <summary>
		/// Reports the run's length at its start or end edge, merging the neighbouring space with
		/// the run's extent spacing; at the end edge of a locked layout it also recomputes this
		/// run's break items.
		/// </summary>
		public void Layout(SpaceSpecifier space, ref FloatBounds lRectangle, bool include, ref double value, bool atStart, LayoutState context)
		{
			if(atStart == true)
			{
				if(include && !characters.IsEmpty)
				{
					// The first glyph's metrics at the start edge, and the glyph after the window
					// at the end edge, widen the caller's float bounds.
					lRectangle.Include(ref characters.Shaper.Get(characters.startIndex).Metrics);
				}

				space = new SpaceSpecifier(space);
				space.MergeLength(lwordMax);

				value = this.length + space.Add - space.ConsumeLength(-1d);
			}
			else
			{
				if(include && !this.characters.IsEmpty)
				{
					lRectangle.Include(ref characters.Shaper.Get(characters.endIndex + 1).Metrics);
				}

				SpaceSpecifier after = new SpaceSpecifier(space);
				after.MergeLength(rwordMax);

				// An empty window adds no width, so only the offset and spacing count.
				if(this.characters.IsEmpty)
				{
					value = this.length + after.Add + after.ConsumeLength(-1d);
				}
				else
				{
					value = this.length + this.paddings.OuterArea.MainExtent + after.Add + after.ConsumeLength(-1d);
				}
				
				// Walks the chain back to the latest group of items whose destination is a Cursor
				// of this run, then handles that group and returns.
				if(context.IsLocked)
				{				
					LineBuilder cursor = new LineBuilder(this, space, direction.IsVertical, -1d);
					int index = this.characters.LastIndex;
					int height = context.Floats.Count - 1;

					SpaceSpecifier append = new SpaceSpecifier(context.Working);
					append.Add += this.length;

					while (height >= 0)
					{
						if(context.Floats[height].Destination is Cursor)
						{
							if(((Cursor) context.Floats[height].Destination).Parent == this)
							{
								LayoutItem pointer;

								while((pointer = context.Floats[height]).Destination is Cursor)
								{
									// Glyphs are appended backward from the window's end down to
									// each break's index, so the builder measures from the run's
									// end back to that break.
									for(Cursor item = (Cursor) pointer.Source; index >= item.index; index--)
									{
										cursor.Append(characters.Shaper[index]);
									}

									// Each item's maximum length is the end value less the width
									// between the break and the run's end.
									pointer.MaximumLength = value - cursor.GetOffset(pointer, append);
									height--;
								}
								
								return;
							}
						}

						height--;
					}
				}
			}
		}
		
		/// <summary>
		/// A conditional space next to a normal extent drops that edge to Dimension.None; any other
		/// case sets the edge to the extent.
		/// </summary>
		public void ApplySpace(SpaceSpecifier space, bool atStart)
		{			
			if(atStart == true)
			{
				if (space.IsConditional && this.lwordMax.IsNormal)
				{
					boundingRectangle.Start = Dimension.None;
				}
				else
				{
					boundingRectangle.Start = Dimension.Create(lwordMax);
				}
			}
			else
			{
				if (space.IsConditional && this.rwordMax.IsNormal)
				{
					boundingRectangle.End = Dimension.None;
				}
				else
				{
					boundingRectangle.End = Dimension.Create(rwordMax);
				}
			}
		}
		
		/// <summary>
		/// Splits Content of Node - Text, and creating new block
		/// </summary>
		/// <param name="child"></param>
		/// <param name="position"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public AreaBase Split(AlignmentContext child, AlignmentContext position, int level)
		{
			// Only a Cursor child can split the run; anything else returns null.
			if (child is Cursor)
			{
				Cursor pos = (Cursor) child;

				// The remainder shares this run's parent, element, shaper and renderer, takes a
				// clone of the outer area, and owns the glyphs from the break to the old end.
				Text remainder = new Text(this.parent, element, characters.Shaper, properties.Context);

				remainder.Placement.ArrangeReversed(paddings.OuterArea.Clone(), remainder);
				remainder.characters.startIndex = pos.index;
				remainder.characters.endIndex = characters.endIndex;

				// The cursor's builder is ended so its extents include the trailing spacing, and
				// this run keeps only the glyphs before the break index.
				pos.lineBuilder.End();
				characters.endIndex = pos.index - 1;

				#region Reconstruction of PaddingRectangle and Boundaries

				// Both branches rebuild the placement from the width measured up to the break; a
				// reversed run swaps the start and end extents.
				if(direction != this.parent.BlockProgression)
				{
					paddings.ArrangeReversed(FlowBox.Create(direction, 0d, 0d, 0d, pos.lineBuilder.MeasureFrom(pos.current, -1d)), this);
					boundingRectangle.Start = Dimension.Create(lwordMax = pos.lineBuilder.EndExtent);
					boundingRectangle.End = Dimension.Create(rwordMax = pos.lineBuilder.StartExtent);
				}
				else
				{
					paddings.ArrangeReversed(FlowBox.Create(direction, 0d, 0d, 0d, pos.lineBuilder.MeasureFrom(pos.current, -1d)), this);
					boundingRectangle.Start = Dimension.Create(lwordMax = pos.lineBuilder.StartExtent);
					boundingRectangle.End = Dimension.Create(rwordMax = pos.lineBuilder.EndExtent);
				}

				#endregion

				return remainder;
			}

			return null;
		}

		/// <summary>
		/// Adds the run's min/peak/max length to the level-0 entry.
		/// </summary>
		public void FillLevels(LevelTable param)
		{
			LevelTable temporary = param;

			temporary[0] = temporary[0] + this.GetLength();
		}

		/// <summary>
		/// Restretches the run at level 0 from the ratio in pos to value and returns the change in
		/// width; the same ratio or another level returns 0.
		/// </summary>
		public double GetLevelHeight(double value, LevelTable param, int level)
		{
			if (pos != value && level == 0)
			{
				LengthSpec width = GetLength();
				// The change is the length at the new ratio minus the length at the old one; it
				// grows the End edge in the parent's orientation and the Start edge otherwise.
				double delta = width.ToDouble(value) - width.ToDouble(pos);
				
				if (direction == this.parent.BlockProgression)
				{
					paddings.End += delta;
				}
				else
				{
					paddings.Start += delta;
				}

				// Storing the ratio makes later measuring and drawing use the new spacing.
				pos = value;

				return delta;
			}

			return 0;
		}

		/// <summary>
		/// Natural length of the run: glyph widths, plus word spacing for each space between
		/// letters, plus letter spacing for each counted letter gap. For "ab c", the a-b gap counts
		/// 2 letter gaps and the b-space-c gap counts 4, so the result is widths + word + 6
		/// letters. Leading and trailing spaces and the outer edges are not counted.
		/// </summary>
		private LengthSpec GetLength()
		{
			bool isSpace = true;
			int leftCharsCount = 0;
			int leftSpaceCount = 0;
			int spaceCount = 0;
			int rightSpaceCount = 0;
			int charCount = 0;
			
			double size = 0;
			bool value = this.direction.IsVertical;

			foreach (TextShaper.Glyph item in this.characters)
			{
				// Spaces add two letter gaps each and are tallied in charCount; the first space
				// also fixes word spacing.
				if (item.CodePoint == 32)
				{
					rightSpaceCount += 2;
					charCount++;

					if(wordSpacing == null)
					{
						wordSpacing = properties.GetWordSpacing(swordLength = item.Width(value));
					}
				}
				else
				{
					rightSpaceCount++;

					// The first letter resets the counters, so spaces before it count for nothing.
					if (isSpace == true)
					{
						rightSpaceCount = 0;
						charCount = 0;
						isSpace = false;
					}
					else
					{
						// Gaps that contain spaces go to leftSpaceCount and plain letter gaps to
						// leftCharsCount; pending spaces move into spaceCount only when another
						// letter follows.
						if (charCount > 0)
						{
							leftSpaceCount += rightSpaceCount;
						}
						else
						{
							leftCharsCount += rightSpaceCount;
						}

						rightSpaceCount = 0;

						spaceCount += charCount;
						charCount = 0;
					}

					size += item.Width(value);
					
					rightSpaceCount++;
				}
			}

			// When word and letter spacing differ in level, the higher one wins: letter gaps
			// around spaces are dropped, or the spaces are.
			if(spaceCount > 0)
			{
				if(wordSpacing.Level > letterSpacing.Level)
				{
					leftSpaceCount = 0;
				}
				else if(wordSpacing.Level < letterSpacing.Level)
				{
					spaceCount = 0;
				}
			}

			leftCharsCount += leftSpaceCount;

			FuzzyNumber spacing = wordSpacing == null ? FuzzyNumber.None : wordSpacing;

			return new LengthSpec(
				size + spacing.Minimum * spaceCount + letterSpacing.Minimum * leftCharsCount,
				size + spacing.Peak * spaceCount + letterSpacing.Peak * leftCharsCount,
				size + spacing.Maximum * spaceCount + letterSpacing.Maximum * leftCharsCount);
		}

		/// <summary>
		/// True when every glyph in the window is a space, including an empty window.
		/// </summary>
		public bool Adjust(bool def, FuzzyNumber spacing, bool atStart)
		{
			foreach(TextShaper.Glyph item in characters)
			{
				if(item.CodePoint != 32) return false;
			}

			return true;
		}
		
		public bool IsDirty
		{
			get { return last; }
			set { last = value; }
		}

		/// <summary>
		/// Exposes the run's offset along the line.
		/// </summary>
		public double Offset
		{
			get { return length; }
			set { length = value; }
		}

		#endregion

		#region Properties

		public AlignmentContext Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public IAreaBehavior Behavior
		{
			get { return BreakKind.Normal; }
		}

		public AreaKind Display
		{
			get { return AreaClasses.Text; }
		}

		public Orientation BlockProgression
		{
			get {return this.direction;}
		}

		public bool IsFloating
		{
			get { return false; }
		}

		public bool IsRelative
		{
			get { return false; }
		}

		public bool IsPositioned
		{
			get { return false; }
		}

		/// <summary>
		/// True when the window starts at the element's first index.
		/// </summary>
		public bool CanBreak
		{
			get
			{
				return characters.FirstIndex == element.StartIndex;
			}
		}

		/// <summary>
		/// True when the window ends at the element's last index.
		/// </summary>
		public bool CanStretch
		{
			get
			{
				return characters.LastIndex == element.EndIndex;
			}
		}

		public BoxEdges Edges
		{
			get { return this.boundingRectangle; }
		}

		public FlowBox ContentArea
		{
			get { return this.paddings.FinalArea; }
		}

		public FlowBox FlowRange
		{
			get { return this.paddings.OuterArea; }
		}

		public Placement Placement
		{
			get { return this.paddings; }
		}

		public FoElement Element
		{
			get { return element; }
		}

		public FlowBox ClipRange
		{
			get { return this.paddings.OuterArea; }
		}

		public BlockProperties Properties
		{
			get { return this.properties; }
		}

		#endregion

		#region AlignmentContext Members
		
		/// <summary>
		/// A run that starts at the element's beginning gives no cursor; any other run resumes at
		/// its first glyph.
		/// </summary>
		public ContentCursor CreateCursor(LayoutState context0, ContentCursor position)
		{
			if(CanBreak) return null;
			return new Position(element, this.characters.FirstIndex);
		}

		/// <summary>
		/// Lays out as much of the run as fits through split; mark breaks follow
		/// context.HasOverflow, and overflow is allowed unless the context is splitting. The first
		/// BreakFlag argument says whether the window holds any glyph.
		/// </summary>
		public BreakFlag Format(LayoutState context, ContentCursor position)
		{
			Position textPosition = position as Position;

			if(textPosition != null && textPosition.IsFinished())
			{
				this.split(context, textPosition, float.MaxValue, context.HasOverflow, !context.IsSplitting);
				
				// Progress advances once the element's last glyph has been placed.
				if(CanStretch)
				{
					this.properties.Context.AdvanceProgress();
				}

				// Completed only when the element's end was reached and the line did not stop; a
				// stop glyph with flag 3 gives Fixed and Interrupted, and any other stop gives
				// Interrupted.
				if(CanStretch && context.Floats.Stop == false)
				{
					return BreakFlag.Create(!this.characters.IsEmpty, FormatResultType.Completed);
				}

				TextShaper.Glyph item = context.Breaker.Get(textPosition.Index);

				if (item.Metrics.Flags == 3)
				{
					return BreakFlag.Create(true, FormatResultType.Fixed | FormatResultType.Interrupted);
				}

				return BreakFlag.Create(!this.characters.IsEmpty, FormatResultType.Interrupted);
			}
			else
			{
				// A cursor that is not a Position, or has already passed the end, is skipped until
				// IsFinished turns false; the run then reports Completed with no content.
				do
				{
					position.Skip();
				}
				while(position.IsFinished());

				return BreakFlag.Create(false, FormatResultType.Completed);
			}
		}

		public bool Complete(LayoutState context0, bool override0)
		{
			return LayoutHelper.RegisterIndexEntries(this, context0, override0);
		}

		/// <summary>
		/// Measuring pass: split runs with threshold MaxValue when unlimited and NegativeInfinity
		/// otherwise, mark breaks on and overflow off, and each break item gets the width left from
		/// it to the run's end.
		/// </summary>
		public bool Width(LayoutState context, ContentCursor position, bool unlimited)
		{
			bool resultMask = true;
			Position textPosition = position as Position;

			if(textPosition != null && textPosition.IsFinished())
			{
				// The chain count before split marks which items split added, and the walk stops
				// before reaching them.
				int backUp = context.Floats.Count;

				this.split(context, textPosition, unlimited ? float.MaxValue : float.NegativeInfinity, true, false);

				BreakChain.SingleWidthChain chain = context.Floats as BreakChain.SingleWidthChain;

				// Starts from the item before the chain's last one.
				int i = context.Floats.Count - 2;

				SpaceSpecifier lword = new SpaceSpecifier(0d, false, FuzzyNumber.None);

				LineBuilder bounds = new LineBuilder(this, lword, this.direction.IsVertical, -1d);

				LayoutItem local = null;

				for(int index = this.characters.LastIndex; index >= this.characters.FirstIndex && i >= backUp; index--)
				{
					TextShaper.Glyph item = context.Breaker[index];

					bounds.Append(item);

					if(local == null)
					{
						local = chain[i];
					}

					if (index == ((Cursor) local.Source).index)
					{
						// Maximum length is the offset plus the outer main extent, less the width
						// from the break to the end, less the minimum of the end spacing merged
						// with the working space, plus the working Add.
						local.MaximumLength = this.length + this.paddings.OuterArea.MainExtent - bounds.MeasureFrom(lword, pos) - FuzzyNumber.Combine(this.direction == this.parent.BlockProgression ? bounds.EndExtent : bounds.StartExtent, context.Working.Value, context.Working.IsConditional).Minimum + context.Working.Add;

						i--;
						local = null;
					}
				}

				resultMask = !this.characters.IsEmpty;
			}
			else
			{
				resultMask = false;
			}

			// The position is always skipped, so this pass consumes the element whatever the
			// result.
			do
			{
				position.Skip();
			}
			while(position.IsFinished());

			return resultMask;
		}

		public void Process(AreaRenderer depth, Point2D absolute)
		{
			// Moves the origin along the parent's progression by the run's offset from the
			// parent's flow start.
			absolute += (length - this.parent.FlowRange.Start) * this.parent.BlockProgression.StartVector;

			depth.Render(this, absolute);
		}

		public void PaintBackground(BackgroundPainter print, Point2D absolute)
		{
			// Each text-shadow with resolvable offsets is drawn before the text, with its y offset
			// negated; offsets that come back as NaN skip that shadow.
			CompositeExpression val = element[ElementNames.TextShadowAttribute] as CompositeExpression;

			if(val != null)
			{
				foreach(object child in val.Items)
				{
					ShadowAttribute par = (ShadowAttribute) child;
										
					double x0 = par[ShadowAttribute.XOffset].ToLength(properties, double.NaN).GetPoints();
					double y0 = par[ShadowAttribute.YOffset].ToLength(properties, double.NaN).GetPoints();

					if(!double.IsNaN(x0) && !double.IsNaN(y0))
					{
						DrawTextRun(print.Output, absolute + new Point2D(x0, -y0), par[ShadowAttribute.Color] as ColorAttribute);
					}
				}
			}
			
			DrawTextRun(print.Output, absolute, element[ElementNames.Color].Resolve(properties) as ColorAttribute);
		}

		/// <summary>
		/// Writes the window's glyphs to the page through a RowLayouter; a null output draws
		/// nothing and a null color keeps the current fill.
		/// </summary>
		private void DrawTextRun(PageOutput output, Point2D absolute, ColorAttribute color)
		{
			if(output != null)
			{
				if(color != null)
				{
					output.CurrentDocument.SetFillColor(color.Create(output.CurrentDocument.Parent.Document.Resources));
				}

				absolute -= direction.StartVector * this.paddings.OuterArea.Start;
				RowLayouter lineWriteProducer = RowLayouter.Create(output.CurrentDocument, wordSpacing, letterSpacing, swordLength, pos);

				BaselineMode styleType = BaselineMode.Unknown;

				MetricKey baseKey = rectangleInfo.Direction;

				// Leading spaces are skipped, Begin is called at the first non-space glyph, and
				// Flush runs only if Begin did.
				bool first = true;

				for (int index = characters.startIndex; index <= characters.endIndex; index++)
				{
					TextShaper.Glyph chars = characters.Shaper[index];

					if (chars.HasGlyph())
					{
						if(chars.CodePoint == 32)
						{
							if(first == true)
							{
								continue;
							}
						}
						else if (first == true)
						{
							lineWriteProducer.Begin(direction, absolute);
							first = false;
						}

						double baselineShift = rectangleInfo[chars.GetOrigin(styleType, direction)] - chars.MeasureAdvance(baseKey, styleType, direction);
						lineWriteProducer.AddItem(chars.CodePoint, chars.GlyphIndex, chars.BidiLevel, chars.Font, chars.FontSize, chars.Kerning, baselineShift);
					}
				}
				
				// A joined glyph after the window adds a trailing glyph when ApplyFont allows it:
				// either the run stops before the element's end, or it is the last item up to its
				// line.
				if (characters.Shaper.Get(characters.LastIndex + 1).IsJoined && ApplyFont())
				{
					TextShaper.Glyph chars = characters.Shaper.CreateTrailingGlyph(characters.LastIndex, output.CurrentDocument.Parent.Document.Resources, element.Font);

					MetricKey stype = chars.GetOrigin(styleType, direction);

					double baselineShift = rectangleInfo[stype] - chars.MeasureAdvance(baseKey, styleType, direction);

					if (chars.HasGlyph())
					{
						lineWriteProducer.AddItem(chars.CodePoint, chars.GlyphIndex, chars.BidiLevel, chars.Font, chars.FontSize, chars.Kerning, baselineShift);
					}					
				}

				if (first == false)
				{
					lineWriteProducer.Flush();
				}
			}
		}

		/// <summary>
		/// Walks up the parents and checks that the path from this run is the last child at each
		/// level, including the last segment of a SegmentList; reaching a LineArea gives true, and
		/// a parent without children, a non-last path or running out of parents gives false.
		/// </summary>
		bool ApplyFont()
		{
			if (CanStretch == false) return true;

			AlignmentContext next = this;

			AlignmentContext current = parent;

			while(current != null)
			{
				ICollection childNodes = current.Children;

				if(childNodes == null || childNodes.Count == 0) return false;

				if(childNodes is IList)
				{
					if(((IList) childNodes)[childNodes.Count - 1] != next)
					{
						return false;
					}
				}

				LineArea.SegmentList phase = childNodes as LineArea.SegmentList;

				if(phase != null && phase.Items.Count > 0)
				{
					IList items = phase[phase.Items.Count - 1].Children as IList;
					return items != null && items.Count > 0 && items[items.Count - 1] == next;
				}

				if(current is LineArea)
				{
					return true;
				}

				next = current;
				current = current.Parent;
			}

			return false;
		}

		public void DrawCellBorder(BorderRenderer print, Point2D absolute)
		{
		}

		public ICollection Children
		{
			get { return null; }
		}
		
		public double FontSize
		{
			// The element computes the size against the configured default font size.
			get { return element.ComputeFontSize(properties.Configuration.Fonts.FontSize); }
		}

		public IFont Font
		{
			get { return element.Font2; }
		}

		public int ChildCount
		{
			get { return 0; }
		}

		public Dalronia.Core.Offset RelativeOffset
		{
			get { return null; }
		}

		/// <summary>
		/// Shifts Start up and End down by the run's offset from the parent's flow start, e.g.
		/// offset 40 and start 10 move both by 30, then gives a reversed run the box in its own
		/// orientation; ToInner undoes this in reverse order.
		/// </summary>
		public FlowBox ToOuter(FlowBox box)
		{
			box = box.Clone();

			double flag = length - parent.FlowRange.Start;

			box.Start	+= flag;
			box.End	-= flag;

			if(direction == parent.BlockProgression)
			{
				return box;
			}

			return box.Clone(direction);
		}

		public FlowBox ToInner(FlowBox inter)
		{
			inter = inter.Clone();

			if(direction != parent.BlockProgression)
			{
				inter = inter.Clone(parent.BlockProgression);
			}

			double value = length - parent.FlowRange.Start;

			inter.Start -= value;
			inter.End	+= value;

			return inter;
		}
		#endregion

		#endregion

		#region Cursor

		/// <summary>
		/// Snapshot of one break point: the glyph index, the owning run, a clone of the builder at
		/// that point and the right-side space; Split and Layout read them, and most other members
		/// throw NotSupportedException.
		/// </summary>
		protected struct Cursor : AreaBase, AlignmentContext
		{
			internal int index;
			internal AlignmentContext parent;
			internal LineBuilder lineBuilder;
			internal SpaceSpecifier current;

			public Cursor(int index, Text parent, LineBuilder bounds, SpaceSpecifier context)
			{
				this.index = index;
				this.parent = parent;
				// The builder is cloned so that split's later appends do not change the snapshot.
				this.lineBuilder = bounds.Clone();

				this.current = new SpaceSpecifier(context);
			}

			#region AreaBase Members

			public double Clear
			{
				get { return 0; }
				set {}
			}

			void AreaBase.Layout(SpaceSpecifier space, ref FloatBounds absPos, bool include, ref double value, bool atStart, LayoutState context)
			{
				throw new NotSupportedException();
			}

			void AreaBase.ApplySpace(SpaceSpecifier space, bool atStart)
			{
				throw new NotSupportedException();
			}

			AreaBase AreaBase.Split(AlignmentContext child, AlignmentContext position, int level)
			{
				throw new NotSupportedException();
			}

			void AreaBase.FillLevels(LevelTable param)
			{
				throw new NotSupportedException();
			}

			double AreaBase.GetLevelHeight(double value, LevelTable param, int level)
			{
				throw new NotSupportedException();
			}

			bool AreaBase.Adjust(bool def, FuzzyNumber spacing, bool atStart)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The getter throws and the setter ignores its value.
			/// </summary>
			bool AreaBase.IsDirty
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
				}
			}

			double AreaBase.Offset
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
				}
			}
			#endregion

			#region AlignmentContext Members

			public AlignmentContext Parent
			{
				get { return parent; }
				set { parent = value; }
			}

			public IAreaBehavior Behavior
			{
				get { return BreakKind.Normal; }
			}

			public AreaKind Display
			{
				get { return AreaClasses.Text; }
			}

			public Orientation BlockProgression
			{
				get { return this.parent.BlockProgression; }
			}

			public bool IsFloating
			{
				get { return false; }
			}

			public bool IsRelative
			{
				get { return false; }
			}

			public bool IsPositioned
			{
				get { return false; }
			}

			public bool CanBreak
			{
				get { return false; }
			}

			public bool CanStretch
			{
				get { return false; }
			}

			BoxEdges AlignmentContext.Edges
			{
				get { throw new NotSupportedException(); }
			}

			FlowBox AlignmentContext.ContentArea
			{
				get { throw new NotSupportedException(); }
			}

			FlowBox AlignmentContext.FlowRange
			{
				get { throw new NotSupportedException(); }
			}

			Placement AlignmentContext.Placement
			{
				get { throw new NotSupportedException(); }
			}

			public FoElement Element
			{
				get { return this.parent.Element; }
			}
		
			FlowBox AlignmentContext.ClipRange
			{
				get { throw new NotSupportedException(); }
			}

			public BlockProperties Properties
			{
				get { return this.parent.Properties; }
			}
			
			/// <summary>
			/// Layout resumes at the break glyph itself.
			/// </summary>
			public ContentCursor CreateCursor(LayoutState context0, ContentCursor position)
			{
				return new Position(Element, this.index);
			}

			BreakFlag AlignmentContext.Format(LayoutState context, ContentCursor position)
			{
				throw new NotSupportedException();
			}

			bool AlignmentContext.Complete(LayoutState context0, bool override0)
			{
				throw new NotSupportedException();
			}

			bool AlignmentContext.Width(LayoutState context, ContentCursor position, bool unlimited)
			{
				throw new NotSupportedException();
			}

			void AlignmentContext.Process(AreaRenderer depth, Point2D absolute)
			{
				throw new NotSupportedException();
			}

			void AlignmentContext.PaintBackground(BackgroundPainter print, Point2D absolute)
			{
				throw new NotSupportedException();
			}

			void AlignmentContext.DrawCellBorder(BorderRenderer print, Point2D absolute)
			{
				throw new NotSupportedException();
			}

			ICollection AlignmentContext.Children
			{
				get { return null; }
			}
			
			double AlignmentContext.FontSize
			{
				get { return parent.FontSize; }
			}

			IFont AlignmentContext.Font
			{
				get { return parent.Font; }
			}

			public int ChildCount
			{
				get { return 0; }
			}

			public Dalronia.Core.Offset RelativeOffset
			{
				get { return null; }
			}

			FlowBox AlignmentContext.ToOuter(FlowBox box)
			{
				throw new NotSupportedException();
			}

			FlowBox AlignmentContext.ToInner(FlowBox inter)
			{
				throw new NotSupportedException();
			}
			#endregion
		}
		#endregion

		#region Class LineBuilder

		/// <summary>
		/// Measures a glyph sequence along the line: stack.Add holds the settled length, and
		/// spacing merged into the stack is resolved by ConsumeLength(height) when the next glyph
		/// is added.
		/// </summary>
		protected class LineBuilder
		{
			#region Private Fields

			/// <summary>
			/// Ratio passed to ConsumeLength and to the extents: split measures with -1, and
			/// drawing passes the run's current ratio.
			/// </summary>
			private double height;
			private bool vertical;
			private SpaceSpecifier stack;
			private bool atStart;
			/// <summary>
			/// Number of spaces appended since the last non-space glyph.
			/// </summary>
			private int count;
			private FuzzyNumber letterSpacing;
			private FuzzyNumber wordSpacing;
			private Text parent;

			/// <summary>
			/// Last appended glyph that has one; ApplyTo checks it for IsJoined.
			/// </summary>
			private TextShaper.Glyph info;
			private FuzzyNumber endSpace = FuzzyNumber.None;
			private FuzzyNumber startSpace = FuzzyNumber.None;
			#endregion

			#region Constructors

			public LineBuilder(Text bounds, SpaceSpecifier current, bool vertical, double value)
			{
				this.parent = bounds;
				stack = new SpaceSpecifier(current);

				this.vertical = vertical;
				this.atStart = true;
				this.height = value;
				// Word spacing may still be null here; GetWordSpacing fills it at the first space.
				wordSpacing = bounds.wordSpacing;
				letterSpacing = bounds.letterSpacing;
			}

			public LineBuilder(LineBuilder value)
			{
				this.height = value.height;
				this.vertical = value.vertical;
				this.stack = new SpaceSpecifier(value.stack);
				this.atStart = value.atStart;
				this.count = value.count;
				this.letterSpacing = value.letterSpacing;
				this.wordSpacing = value.wordSpacing;
				this.startSpace = value.startSpace;
				this.endSpace = value.endSpace;
				this.info = value.info;
				this.parent = value.parent;
			}

			#endregion

			#region Methods

			private void ApplyLetterSpacing()
			{
				stack.MergeLength(letterSpacing);
			}

			private void AddGlyph(TextShaper.Glyph item)
			{
				if(item == null || stack == null)
				{
					throw new Exception("Invalid tree");
				}

				// The pending space is resolved and the glyph width added; after a glyph the stack
				// is no longer conditional.
				stack.Add += stack.ConsumeLength(height) + item.Width(vertical);
				stack.IsConditional = false;
			}

			private void AddSpace(TextShaper.Glyph item)
			{
				// A space is merged as a word gap between two letter gaps.
				stack.MergeLengths(new FuzzyNumber[] { letterSpacing, GetWordSpacing(item), letterSpacing });
			}

			private FuzzyNumber GetWordSpacing(TextShaper.Glyph item)
			{
				if(wordSpacing == null)
				{
					// The first measured space fixes word spacing for both the builder and the
					// run, and records its width in the run's swordLength.
					wordSpacing = parent.wordSpacing = parent.Properties.GetWordSpacing(parent.swordLength = item.Width(vertical));
				}
				return wordSpacing;
			}

			/// <summary>
			/// Combines value spaces and 2 * value + diff letter gaps into one spacing. When both
			/// kinds remain, the higher level wins and equal levels keep both, e.g. word minimum 3,
			/// letter minimum 1, value 2, diff 1 gives 3*2 + 1*5 = 11. Conditional space drops a
			/// kind whose spacing is normal.
			/// </summary>
			private FuzzyNumber ComputeSpace(int value, int diff, bool conditional)
			{
				if(value > 0)
				{
					if(conditional && wordSpacing.IsNormal)
					{
						value = 0;
					}
				}

				int letters = value * 2 + diff;

				if(conditional && letterSpacing.IsNormal)
				{
					letters = 0;
				}

				int level = int.MinValue;

				if(value > 0)
				{
					if(letters > 0)
					{
						if(letterSpacing.Level > wordSpacing.Level)
						{
							value = 0;
							level = this.letterSpacing.Level;
						}
						else if(letterSpacing.Level < this.wordSpacing.Level)
						{
							letters = 0;
							level = this.wordSpacing.Level;
						}
						else
						{
							level = this.wordSpacing.Level;
						}
					}
				}
				else
				{
					if(letters > 0)
					{
						level = this.letterSpacing.Level;
					}
				}

				if(value > 0)
				{
					return FuzzyNumber.Create(
						wordSpacing.Minimum * value + letterSpacing.Minimum * letters,
						wordSpacing.Peak * value + letterSpacing.Peak * letters,
						wordSpacing.Maximum * value + letterSpacing.Maximum * letters,
						level,
						wordSpacing.IsNormal && letterSpacing.IsNormal);
				}
				else if(letters > 0)
				{
					return FuzzyNumber.Create(
						letterSpacing.Minimum * letters,
						letterSpacing.Peak * letters,
						letterSpacing.Maximum * letters,
						level,
						letterSpacing.IsNormal);
				}

				return FuzzyNumber.None;
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Glyphs without a glyph are ignored. A non-space glyph fixes startSpace from the
			/// spaces before it plus one letter gap, gets letter spacing on both sides, and resets
			/// the space count.
			/// </summary>
			public void Append(TextShaper.Glyph item)
			{
				if(item.HasGlyph() == true)
				{
					if(item.CodePoint == 32)
					{
						AddSpace(item);
						this.count++;
					}
					else
					{
						if(this.atStart)
						{
							this.startSpace = ComputeSpace(this.count, 1, this.stack.IsConditional);
							this.atStart = false;
						}

						ApplyLetterSpacing();

						AddGlyph(item);

						ApplyLetterSpacing();

						count = 0;
					}

					this.info = item;
				}
			}

			/// <summary>
			/// With no letter appended, startSpace comes from the spaces alone and endSpace is
			/// None; otherwise endSpace is the spacing still pending after the last glyph.
			/// </summary>
			public void End()
			{
				if(atStart)
				{
					this.startSpace = ComputeSpace(count, 0, stack.IsConditional);
					this.endSpace = FuzzyNumber.None;
				}
				else
				{
					this.endSpace = stack.Value;
				}
			}
			
			/// <summary>
			/// Returns 0 before any letter; otherwise the settled length minus the origin's Add and
			/// the start spacing merged with the origin's pending value, e.g. 50 - 10 - 2 = 38.
			/// </summary>
			public double MeasureFrom(SpaceSpecifier position, double ratio)
			{
				if(atStart)
				{
					return 0;
				}

				return stack.Add - position.Add - FuzzyNumber.Combine(this.startSpace, position.Value, position.IsConditional).ToDouble(ratio);
			}

			public FuzzyNumber StartExtent
			{
				get
				{
					if(startSpace == null)
					{
						return ComputeSpace(count, 0, stack.IsConditional);
					}

					return startSpace;
				}
			}

			public FuzzyNumber EndExtent
			{
				get
				{
					if(this.endSpace == null)
					{			
						if(!this.atStart)
						{
							return ComputeSpace(this.count, 1, false);
						}
						else return FuzzyNumber.None;
					}
					return this.endSpace;
				}
			}

			public LineBuilder Clone()
			{
				return new LineBuilder(this);
			}
			
			/// <summary>
			/// Sets the length the line would have if it ended here: settled length plus pending
			/// spacing plus the offset space. A joined last glyph also adds the trailing glyph's
			/// width with letter spacing on each side.
			/// </summary>
			public void ApplyTo(LayoutItem node, SpaceSpecifier offset)
			{
				TextShaper.Glyph phontomChar = null;

				if (this.info != null && this.info.IsJoined == true)
				{
					phontomChar = parent.Shaper.CreateTrailingGlyph(this.info, parent.Properties.Context.Resources, parent.Element.Font);
				}

				if(phontomChar != null)
				{
					node.ResolvedLength = this.stack.Add + FuzzyNumber.Combine(this.stack.Value, letterSpacing, this.stack.IsConditional).Minimum + phontomChar.Width(vertical) + FuzzyNumber.Combine(offset.Value, letterSpacing, offset.IsConditional).Minimum + offset.Add;
				}
				else
				{
					node.ResolvedLength = this.stack.Add + FuzzyNumber.Combine(this.stack.Value, offset.Value, this.stack.IsConditional || offset.IsConditional).Minimum + offset.Add;
				}
			}

			public double GetOffset(LayoutItem item, SpaceSpecifier space)
			{
				// Length so far with the pending spacing merged against space's value, minus
				// space.Add.
				return stack.Add + FuzzyNumber.Combine(stack.Value, space.Value, stack.IsConditional || space.IsConditional).Minimum - space.Add;
			}

			#endregion
		}

		#endregion

		#region Class CharacterRange

		/// <summary>
		/// Inclusive window [startIndex, endIndex] into the shaper, plus an optional trailing glyph
		/// returned after the window when enumerated.
		/// </summary>
		protected class CharacterRange : ICollection
		{
			private TextShaper chars;
			internal int startIndex;
			internal int endIndex;
			internal TextShaper.Glyph trailingCell;

			public CharacterRange(TextShaper chars, int index, int index1)
			{
				this.chars = chars;
				this.startIndex = index;
				this.endIndex = index1;
			}

			public bool IsEmpty
			{
				// True when no index in the window has a glyph and there is no trailing glyph.
				get { return !GetEnumerator().MoveNext(); }
			}

			public TextShaper Shaper
			{
				get { return chars; }
			}

			public int FirstIndex
			{
				get { return startIndex; }
			}

			public int LastIndex
			{
				get { return endIndex; }
			}

			#region ICollection Members

			public void CopyTo(Array array, int index)
			{
				foreach(TextShaper.Glyph item in this)
				{
					array.SetValue(item, index++);
				}
			}

			/// <summary>
			/// Counts indexes whose GlyphIndex is not 65535, plus the trailing glyph under the same
			/// test.
			/// </summary>
			public int Count
			{
				get
				{
					int count = 0;

					for(int i = startIndex; i <= endIndex; i++)
					{
						if(chars[i].GlyphIndex != 65535)
						{
							count++;
						}
					}

					if(trailingCell != null && trailingCell.GlyphIndex != 65535)
					{
						count++;
					}

					return count;
				}
			}
			
			object ICollection.SyncRoot
			{
				get { return null; }
			}
			
			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			#endregion

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new CharacterRangeEnumerator(chars, startIndex, endIndex, trailingCell);
			}

			#endregion

			#region Enumerator

			private class CharacterRangeEnumerator : IEnumerator
			{
				private TextShaper chars;
				private int start;
				private int end;
				private int index;
				private TextShaper.Glyph trailingCell;

				public CharacterRangeEnumerator(TextShaper chars, int start, int end, TextShaper.Glyph info)
				{
					this.chars = chars;
					this.start = start;
					this.end = end;
					this.trailingCell = info;
					// Starts one before the window so the first MoveNext lands on start.
					this.index = start - 1;
				}

				public void Reset()
				{
					index = start - 1;
				}

				public object Current
				{
					get
					{
						// Past the window, Current returns the trailing glyph.
						if (index <= end)
						{
							return chars.GlyphList[index];
						}

						return trailingCell;
					}
				}

				/// <summary>
				/// Skips indexes without a glyph; once past the end it returns true a single time
				/// if a trailing glyph exists, then false.
				/// </summary>
				public bool MoveNext()
				{
					if(index <= end)
					{
						index++;

						while(index <= end && !chars[index].HasGlyph())
						{
							index++;
						}

						return index <= end || trailingCell != null;
					}

					return false;
				}
			}

			#endregion
		}
		#endregion
	}
}
