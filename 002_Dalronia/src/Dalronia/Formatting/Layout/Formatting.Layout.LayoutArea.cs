/*
 * Lays out and draws one area of formatted content, and measures it. ArrangeContent is the main
 * entry: it resolves the area's edges, restores deferred children, then hands off by content kind
 * to ArrangeByKind and ArrangeContainer, which may re-measure through MeasureSize. When the margin
 * mode is n65C0 it also opens and closes this area on the shared AreaCursor and pads the area for
 * alignment. DrawSegment, EnumerateSegments and ApplyDecoration act on the text between the two
 * frames in TextFrames. Sizes, offsets and stored values are kept in the area's data store under
 * AreaPropertyKeys keys.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Fonts;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Text;

namespace Dalronia.Formatting.Layout {
	using ContentNode = Dalronia.Formatting.Contents.Fo.ContentElement;
	using Edge = Dalronia.Side;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using EdgeHelper = Dalronia.SideHelper;
	using MarginStack = Dalronia.TextData;
	using LayoutFrame = Dalronia.Formatting.Layout.Direction;
	internal partial class LayoutArea : LayoutNode.ElementBase {

		void DrawSegment(bool draw) {
			// Runs only once per Content: n8490 works as a done-flag, so when n6492 is set the
			// value is logged again on each call. The logged amount is the reciprocal of n8491,
			// halved when n7D90 is set.
			if (endsWithSpace && !Content.n2268.IsWhiteSpace(Content) && !Content.n8490) {
				if (!Options.n6492)
					Content.n8490 = true;
				if (Options.n7D90)
					Canvas.Log.n1EA6(0.5d / Content.n2268.n8491);
				else
					Canvas.Log.n1EA6(1d / Content.n2268.n8491);
			}
			// With n6492 set, nothing is drawn; only the bookkeeping above runs.
			if (Options.n6492)
				return;
			FramePair frames = TextFrames;
			if (frames != null) {
				// Nothing is drawn when both frames share the same n2D01 position. The clones let
				// first and last move without changing TextFrames.
				if (draw && frames.n0623.n2D01 != frames.n0EB6.n2D01) {
					n2406 first = new n2406((n1F21)frames.n0623.Clone());
					n2406 last = new n2406((n1F21)frames.n0EB6.Clone());
					Location position = Origin + EdgeHelper.ToPoint(Bounds.Start, Edges[Bounds.Start]);
					double width = Edges.n618B.n24B1(Bounds.End);
					// When Dest.n3C88 is already set, the leading run is not scanned; the n13C4
					// length moves the start position and also widens the drawn width by the same
					// amount.
					if (Options.n60F5.Dest.n3C88) {
						position += EdgeHelper.ToPoint(Bounds.Start, (frames.n24E2[false, false].n13C4 ?? MarginStack.EmptyData).GetLength(Scale));
						width += (frames.n24E2[false, false].n13C4 ?? MarginStack.EmptyData).GetLength(Scale);
					} else {
						MarginStack leading = null;
						// Walks forward over glyphs that are n3DF0 or have n20BE equal to 32. It
						// stops at the first other glyph, or at the first step where n846A data
						// has a non-empty [true, false] entry. In the second case the n13C4 length
						// is added to both position and width. In both cases first is moved with
						// n3D5B before stopping.
						while (first.MoveNext(last, 65535)) {
							n2372.n2373 glyph = first.n2426.n2374[first.n2D01];
							if (!glyph.n3DF0 && glyph.n20BE != 32) {
								first.n3D5B(null, 65535);
								break;
							}
							// The n846A lookup is done at most once per call; later steps reuse
							// the cached value.
							leading = leading ?? GetData<MarginStack>(AreaPropertyKeys.n846A, null);
							if (leading != null && !ReferenceEquals(leading[true, false], MarginStack.EmptyData)) {
								first.n3D5B(null, 65535);
								position += EdgeHelper.ToPoint(LayoutFrame.Create(0, Bounds.n241D).Start, (frames.n24E2[false, false].n13C4 ?? MarginStack.EmptyData).GetLength(Scale));
								width += (frames.n24E2[false, false].n13C4 ?? MarginStack.EmptyData).GetLength(Scale);
								break;
							}
						}
					}

					if (n848F()) {
						// Walks last backward over the same kind of glyphs. Positions with n2D01
						// of -2 are skipped without a check, and the walk is limited by first.
						do {
                            if (last.n2D01 != -2) {
                                n2372.n2373 glyph = last.n2373;
                                if (!glyph.n3DF0 && glyph.n20BE != 32)
                                    break;
                            }
                        } while (last.n3D5B(first, 65535));
						// A glyph carrying n3D66 gets the n2CFD flag, which EnumerateSegments
						// reads to add a hyphen width. The ref local writes the flag into the
						// stored Items slot itself.
						if (last.n2D01 != -2 && (last.n2373.n0ACD & n2377.n3D66) != 0) {
                            ref n2372.n2373 entry = ref last.n2426.n2374.Items[last.n2D01];
                            entry.n0ACD = entry.n0ACD | n2377.n2CFD;
                        }
					} else
						width += (frames.n24E2[false, false].n1166 ?? MarginStack.EmptyData).GetLength(Scale);
					// Examines each position after first.n2D01 up to and including last.n2D01.
					// Drawing happens only if at least one of these glyphs is not n3DF0.
					bool allSpaces = true;
					int index = first.n2D01;
					while (index != last.n2D01) {
						index = first.n2426.n2374.n2481(index);
						if (!first.n2426.n2374[index].n3DF0) {
							allSpaces = false;
							break;
						}
					}
					if (!allSpaces) {
						// Setting n3C88 makes the next DrawSegment call on this Dest take the
						// short branch above instead of scanning for a leading run.
						Options.n60F5.Dest.n3C88 = true;
						n67E2();
						// The trailing extent is passed doubled. Without a trailing or leading
						// extent, the n3DE6 and n3DE3 variants are used instead.
						if (TrailingExtent != null)
							n1F21.n3DE8(2d * TrailingExtent.GetLength(false, false, Scale), first, last);
						else
							n1F21.n3DE6(first, last);
						if (LeadingExtent != null)
							n1F21.n3DE5(LeadingExtent.GetLength(false, false, Scale) - trailingInset, first, last);
						else
							n1F21.n3DE3(first, last);
						n1F21.n3DE0(GetData<double>(AreaPropertyKeys.n8474, 1d), first, last);
                        var drawing = Options.n60F5.Dest.DrawText(new TextContent(first, last), position.X, position.Y, Bounds.n241D);
                        // A negative width, for example from a negative n1166 length, is stored as
                        // 0.
                        drawing.Width = Math.Max(width, 0d);
                        ApplyDecoration();
					}
				}
			}

		}

		/// <summary>
		/// Reports runs of text and of spaces to callback as (offset, length, isSpace), where
		/// length is the measure of all segments so far and offset is where the previous run ended.
		/// A range with no counted glyphs leaves inSpace null and produces no callback.
		/// </summary>
		void EnumerateSegments(SegmentCallback callback) {
			n1F21 start = TextFrames.n0623;
			n1F21 end = TextFrames.n0EB6;
			n2406 iterator = new n2406(start);
			bool? inSpace = null;
			MarginStack spacing = TrailingExtent;
			MarginStack spaceExtent = null;
			SegmentList segments = new SegmentList();
			double offset = 0;
			// leading comes from the start edge's flag, and trailing stays false for every lookup
			// in this method.
			bool leading = EdgeFlags[Bounds.Start];
			bool trailing = false;
			while (iterator.MoveNext(end, 65535)) {
				n2372.n2373 glyph = iterator.n2373;
				// Glyphs flagged n3D60 or n2CF4 add no width and do not end a run.
				if ((glyph.n0ACD & (n2377.n3D60 | n2377.n2CF4)) != 0)
					continue;
				if (glyph.n20BE == 32) {
					// A space after text flushes the text run. The null default of inSpace keeps a
					// leading space from flushing an empty run.
					if (!inSpace.GetValueOrDefault(true)) {
						SegmentList.Data data = segments[leading, trailing];
						double length = data.GetLength(Scale);
						callback(offset, length, false);
						offset = length;
					}
					inSpace = true;
					// The space extent is built lazily, once per call, as spacing combined with
					// LeadingExtent plus spacing.
					if (spaceExtent == null)
						spaceExtent = MarginStack.Combine(spacing, MarginStack.Combine(LeadingExtent, spacing));
					segments.n24D1(spaceExtent, false);
				} else {
					if (inSpace.GetValueOrDefault(false)) {
						SegmentList.Data data = segments[leading, trailing];
						double length = data.GetLength(Scale);
						callback(offset, length, true);
						offset = length;
					}
					inSpace = false;
					segments.n24D1(spacing, false);
					// Each visible glyph is padded by spacing on both sides. Its width is the
					// glyph width plus n215E, scaled by n1F27 and n22BE.
					segments.n24D1((glyph.n140D.Width(iterator.n22C1) + iterator.n215E) * iterator.n1F27 * iterator.n22BE, false);
					segments.n24D1(spacing, false);
					// n2CFD marks a glyph after which a hyphen is drawn, so the hyphen's width and
					// spacing are counted as well.
					if ((glyph.n0ACD & n2377.n2CFD) != 0) {
						FontGlyphRun hyphen = glyph.n140D.Font.n2CFF(glyph.n140D.Font.Encoding.n20AB('-'));
						segments.n24D1(spacing, false);
						segments.n24D1(hyphen.Width(iterator.n22C1) * iterator.n1F27 * iterator.n22BE, false);
						segments.n24D1(spacing, false);
					}
				}
			}
			// At the end, a trailing text run is always reported. A trailing space run is reported
			// only when the end edge's n0B3E is not empty.
			if (inSpace != null) {
				if (inSpace.Value) {
					if (!Edges.n60AF[Bounds.End].n0B3E.IsEmpty) {
						SegmentList.Data data = segments[leading, trailing];
						double length = data.GetLength(Scale);
						callback(offset, length, true);
					}
				} else {
					SegmentList.Data data = segments[leading, trailing];
					double length = data.GetLength(Scale);
					callback(offset, length, false);
				}
			}

		}

		void ApplyDecoration() {
			DecorationSource source = CreateTracker();
			// Decoration runs only when CreateTracker returns a source whose n84AB is true. The
			// decorator works on the n2426 of the first text frame.
			if (source != null && source.n84AB())
				new Decorator(this, source).n84A5(TextFrames.n0623.n2426);
		}

		protected virtual bool ReversesEdges() {
			return false;
		}

		public LayoutResult ArrangeContainer([InputMark]LayoutOptions context, [InputMark]ContentBase start, [OutputMark]ContentBase end) {
			// In n65C0 mode, under an n3B58 parent, this area's fixed end-edge value is taken from
			// the current extents.
			if (context.n0C21 == MarginMode.n65C0 && Parent.Behavior.n011B == ContentKind.n3B58)
				BoundaryValues[Parent.Bounds.End].n1CF4 = context.n24B6.n24B1(Parent.Bounds.End);
			// The branches below cover every mode other than n65C0. Most of them skip the content
			// by calling start.n1F36(end) and report n2452 | n7D1A without laying anything out.
			if (context.n0C21 != MarginMode.n65C0) {
				if (Behavior.n61D5) {
					if (context.n67F1.n0BA3 != null && ((LayoutArea)context.n67F1.n0BA3.n0753).Behavior.n011B == ContentKind.n1CC7) {
						if (!double.IsNaN(BoundaryValues[context.n67F1.n0BA3.n7CA0].n1CF4))
							context.n67F1.n03A7.n03A7.n24D1(BoundaryValues[context.n67F1.n0BA3.n7CA0].n1CF4, false);
						start.n1F36(end);
						return LayoutResult.n2452 | LayoutResult.n7D1A;
					}
				} else if (Behavior.n6357 && context.n67F1.n0BA3 != null) {
					start.n1F36(end);
					return LayoutResult.n2452 | LayoutResult.n7D1A;
				} else {
					SideList<BoundaryEntry> limits = BoundaryValues;
					// If a fixed parent-end value exists, the extents are grown along the end
					// edge, or along n24C1 when no end entry exists, to at least that value. They
					// are never shrunk.
					if (!double.IsNaN(limits[Parent.Bounds.End].n1CF4)) {
						if (((ExpandableExtents)context.n24B6).n0A2C[Bounds.End] != null) {
							if (limits[Bounds.End].n1CF4 > context.n24B6.n24B1(Bounds.End))
								((ExpandableExtents)context.n24B6).Expand(limits[Bounds.End].n1CF4 - context.n24B6.n24B1(Bounds.End), Bounds.End);
						} else if (limits[Bounds.n24C1].n1CF4 > context.n24B6.n24B1(Bounds.n24C1))
							((ExpandableExtents)context.n24B6).Expand(limits[Bounds.n24C1].n1CF4 - context.n24B6.n24B1(Bounds.n24C1), Bounds.n24C1);
					}
					if (((ExpandableExtents)context.n24B6).n0A2C[Bounds.Start] != null)
						return n8235(context, start, end, false);
					else {
						start.n1F36(end);
						return LayoutResult.n2452 | LayoutResult.n7D1A;
					}
				}
			}
			// Areas whose flow direction differs from the parent's, or whose behavior is n61D5 or
			// n6357, are measured in a separate pass before sizing. Other areas go straight to
			// n8235.
			if (Behavior.n61D5 || Bounds.n24EC != Parent.Bounds.n24EC || Behavior.n6357) {
				SideList<BoundaryEntry> limits = BoundaryValues;
				System.Collections.Generic.IEnumerable<Edge> sequence = EdgeHelper.All;
                foreach (var item in sequence)
                {
                    Edges[item] = context.n24B6[item];
                }
				{
					Edge edge = Bounds.End; 
					// A fixed value wins; otherwise the max limit caps the end edge. For example,
					// a max of 120 with an opposite edge of 20 sets the edge to 100. In modes
					// other than n65C0 the context extents are expanded by the same amount.
					if (!double.IsNaN(limits[edge].n1CF4)) {
						if (context.n0C21 != MarginMode.n65C0)
							((ExpandableExtents)context.n24B6).Expand(limits[edge].n1CF4 - Edges[EdgeHelper.Opposite(edge)], Bounds.End);
						Edges[edge] = limits[edge].n1CF4 - Edges[EdgeHelper.Opposite(edge)];
					} else if (limits[edge].max < Edges.n618B.n24B1(edge)) {
						if (context.n0C21 != MarginMode.n65C0)
							((ExpandableExtents)context.n24B6).Expand(limits[edge].max - Edges[EdgeHelper.Opposite(edge)], Bounds.End);
						Edges[edge] = limits[edge].max - Edges[EdgeHelper.Opposite(edge)];
					}
					{
						LayoutOptions measure = new LayoutOptions();
						// The measuring context gets its own clone of the extents, so the
						// measuring pass does not change the caller's extents. The infinite cursor
						// means no break stops the pass.
						measure.n265A = measure.Reference = measure.n24B6 = context.n0C21 == MarginMode.n65C0 ? Edges.n618B.Clone() : context.n24B6.Clone();
						measure.n0C21 = context.n0C21;
						measure.n67F1 = new AreaCursor(double.PositiveInfinity, false);
						measure.n67F1.Begin(this, Bounds.n24EC);
						while (start.n826E(end)) {
							n8235(measure, start, end, false);
						}
						measure.n67F1.End(this);
						measure.n67F1.n67AA(0d);
						{
							// natural is the measured size along n24EC. A fixed value replaces it,
							// and then min and max clamp the result in that order, so max wins
							// when they conflict.
							double natural = measure.n67F1.n67F2(0d);
							{
								double size = natural;
								if (!double.IsNaN(limits[Bounds.n24EC].n1CF4))
									size = limits[Bounds.n24EC].n1CF4;
								if (size < limits[Bounds.n24EC].min)
									size = limits[Bounds.n24EC].min;
								if (size > limits[Bounds.n24EC].max)
									size = limits[Bounds.n24EC].max;
								{
									LayoutFrame parentBounds = Parent.Bounds;
									// Which of the two n24EC-axis edges absorbs the size depends
									// on the parent's direction and ReversesEdges.
									if (Bounds.n24EC == parentBounds.n24EC || Bounds.n24EC == parentBounds.End || ReversesEdges())
										Edges[Bounds.n24EC] = size - Edges[Bounds.n24C1];
									else
										Edges[Bounds.n24C1] = size - Edges[Bounds.n24EC];
									{
										double shift = 0d;
										// Children with n61DB are shifted to align content. For
										// example, size 100 and natural 60 give a shift of 20 for
										// alignment 1 and 40 for alignment 2. Alignment 0 does not
										// shift.
										switch (GetAlignment()) {
											case 1:
												shift = (size - natural) / 2d;
												break;
											case 2:
												shift = (size - natural);
												break;
										}
										if (shift != 0)
											foreach (LayoutArea child in children)
												if (child.Behavior.n61DB)
													child.Offset += shift;
										// In n65C0 mode the area's extent is added to the cursor.
										// If the cursor then reports Stop, the result carries
										// n8253 instead of n2452.
										if (context.n0C21 == MarginMode.n65C0) {
											context.n67F1.n03A7.n03A7.n24D1(Edges.n618B.n24B1(context.n67F1.n0BA3.n7CA0), false);
											if (context.n67F1.Stop)
												return LayoutResult.n8253 | LayoutResult.n7D1A;
										}
										return LayoutResult.n2452 | LayoutResult.n7D1A;
									}
								}
							}
						}
					}
				}
			}
			return n8235(context, start, end, false);
		}

		void ClampWidth(SideList<BoundaryEntry> limits) {
			// Only areas that ArrangeContainer measures separately get their end-edge range
			// narrowed. min becomes at least the n65C0 measure, and max at most the MaxWidth
			// measure. The MaxWidth measure is first raised to any existing min, so max never
			// drops below a min that was already set.
			if (Behavior.n61D5 || Bounds.n24EC != Parent.Bounds.n24EC || Behavior.n6357) {
				double minWidth = MeasureSize(MarginMode.n65C0, true, double.PositiveInfinity);
				double maxWidth = MeasureSize(MarginMode.MaxWidth, true, double.PositiveInfinity);
				if (!double.IsNaN(limits[Bounds.End].min))
					maxWidth = Math.Max(limits[Bounds.End].min, maxWidth);
				if (double.IsNaN(limits[Bounds.End].min) || limits[Bounds.End].min < minWidth)
					limits[Bounds.End].min = minWidth;
				if (double.IsNaN(limits[Bounds.End].max) || limits[Bounds.End].max > maxWidth)
					limits[Bounds.End].max = maxWidth;
			}
		}

		protected virtual void ResolveEdges([InputMark]LayoutOptions context) {
			// Only n61DB areas can be resolved here; any other area throws.
			if (!Behavior.n61DB)
				throw new System.InvalidOperationException();
			LayoutFrame parentBounds = this.Parent.Bounds;
			SideList<BoundaryEntry> limits = BoundaryValues;
			Edges.n822F(context, parentBounds.Start);
			Edges.n822F(context, parentBounds.End);
			// Each of these kinds may tighten limits before they are used below. Other kinds leave
			// limits unchanged.
			switch (Behavior.n011B) {
				case ContentKind.Container: {
						ClampWidth(limits);
						break;
					}
				case ContentKind.n3B58: {
						n8231(limits, context);
						break;
					}
				case ContentKind.Image: {
						n8232(limits, context);
						break;
					}
			}
			// Spacing is adjusted before the edges are copied from context.n24B6, because
			// AdjustSpacing rewrites those extents.
			if (context.n0C21 == MarginMode.n65C0)
				AdjustSpacing(context, limits);
			Edges[parentBounds.Start] = context.n24B6[parentBounds.Start];
			Edges[parentBounds.End] = context.n24B6[parentBounds.End];
			// The size starts from the current extent and is then overridden by a fixed value,
			// then clamped by min and max.
			double size = Edges.n618B.n24B1(parentBounds.Start);
			if (!double.IsNaN(limits[parentBounds.End].n1CF4))
				size = limits[parentBounds.End].n1CF4;
			if (size < limits[parentBounds.End].min)
				size = limits[parentBounds.End].min;
			if (size > limits[parentBounds.End].max)
				size = limits[parentBounds.End].max;
			// The n24EC edge is NaN unless a fixed value exists, so the edge stays unresolved
			// until layout sets it.
			if (double.IsNaN(limits[parentBounds.n24EC].n1CF4))
				Edges[parentBounds.n24EC] = double.NaN;
			else
				Edges[parentBounds.n24EC] = limits[parentBounds.n24EC].n1CF4;
			MoveEdge(context, size);
		}

		protected virtual void MoveEdge(LayoutOptions context, double size) {
			LayoutFrame parentBounds = Parent.Bounds;
			// Does nothing when the size already matches. Otherwise the end edge moves, or the
			// start edge when an anchored area's anchor lacks the end bit or when ReversesEdges
			// applies. For example, an extent of 80 and a size of 100 add 20 to that edge.
			if (size != Edges.n618B.n24B1(parentBounds.Start)) {
				Edge edge = parentBounds.End;
				if (Behavior.n64A0 && ((int)Anchor.n6821 & (int)edge) == 0)
					edge = parentBounds.Start;
				if (Bounds.n24EC == parentBounds.n24C1 && ReversesEdges())
					edge = parentBounds.Start;
				Edges[edge] += (size - Edges.n618B.n24B1(edge));
				// In n65C0 mode the extent is changed directly; in other modes it grows through
				// Expand.
				if (context.n0C21 == MarginMode.n65C0)
					context.n24B6[edge] += (size - context.n24B6.n24B1(edge));
				else
					((ExpandableExtents)context.n24B6).Expand(size - context.n24B6.n24B1(edge), edge);
			}
		}

		protected virtual LayoutResult ArrangeByKind([InputMark]LayoutOptions context, [InputMark]CellPlacer start, [OutputMark]CellPlacer end) {
			// Casts start and end to the position type each kind expects; a mismatched runtime
			// type throws InvalidCastException. Unlisted kinds throw InvalidOperationException.
			switch (Behavior.n011B) {
				case ContentKind.Group:
					return n8235(context, (ContentBase)start, (ContentBase)end, false);
				case ContentKind.Container:
					return ArrangeContainer(context, (ContentBase)start, (ContentBase)end);
				case ContentKind.Image:
					return n8237(context, (ImagePosition)start, (ImagePosition)end);
				case ContentKind.n1CC7:
					return n8239(context, (TextPosition)start, (TextPosition)end);
				case ContentKind.n5E18:
					return n823A(context, (TextPosition)start, (TextPosition)end);
				case ContentKind.n3B58:
					return Measure(context, (ArrangedPosition)start, (ArrangedPosition)end);
				default:
					throw new System.InvalidOperationException();
			}
		}

		protected virtual int GetAlignment() {
			return 0;
		}

		Edge ResolveEdgeFor(AreaCursor cursor, bool forInline) {
			Edge edge = forInline ? Bounds.n24EC : Bounds.End;
			// Keeps the preferred edge when there is no current cursor node, or when the edge is
			// on the node's axis. Otherwise the edge of the cursor's n03A7 is used.
			if (cursor.n0BA3 == null || edge == cursor.n0BA3.n7CA0 || EdgeHelper.IsOpposite(edge, cursor.n0BA3.n7CA0))
				return edge;
			else
				return cursor.n03A7.n7CA0;
		}

		protected virtual double MeasureLeading(LayoutOptions context) {
			return 0d;
		}

		protected virtual void AdjustSpacing(LayoutOptions context, SideList<BoundaryEntry> limits) {
			LayoutOptions anchorContext = context;
			// Without a current cursor node, only anchored areas go on, using the anchor's
			// context.
			if (context.n67F1.n0BA3 == null) {
				if (Behavior.n64A0)
					anchorContext = Anchor.n6817;
				else
					return;
			}
			// Image, Container and n3B58 always go on; other kinds only when anchored.
			switch (Behavior.n011B) {
				case ContentKind.Image:
				case ContentKind.Container:
				case ContentKind.n3B58:
					break;
				default:
					if (Behavior.n64A0)
						break;
					return;
			}
			// A fixed value on the cursor node's edge replaces the content position.
			double position = Content.n33E9;
			if (!double.IsNaN(limits[anchorContext.n67F1.n0BA3.n7CA0].n1CF4))
				position = limits[anchorContext.n67F1.n0BA3.n7CA0].n1CF4;
			bool adjusted;
			System.Collections.Generic.List<EdgeValues> offsets = n8243(anchorContext, position, out adjusted, context.n265A);
			// Only the first entry is used, and each side shifts n24B6 by the same amount n265A
			// moves. For example, an n265A start of 10 and an entry start of 4 reduce the n24B6
			// start by 6.
			if (offsets.Count > 0) {
				context.n24B6[Parent.Bounds.Start] -= (context.n265A[Parent.Bounds.Start] - offsets[0][Parent.Bounds.Start]);
				context.n265A[Parent.Bounds.Start] = offsets[0][Parent.Bounds.Start];
				context.n24B6[Parent.Bounds.End] -= (context.n265A[Parent.Bounds.End] - offsets[0][Parent.Bounds.End]);
				context.n265A[Parent.Bounds.End] = offsets[0][Parent.Bounds.End];
			}

		}

		public virtual LayoutResult ArrangeContent([InputMark]LayoutOptions context, [InputMark]CellPlacer start, [OutputMark]CellPlacer end) {
			if (!Behavior.n61DB)
				throw new System.InvalidOperationException();
			// The placer's n8245 becomes this area's offset. CreateChild adds to it for each
			// nested level.
			LeadingOffset = start.n8245;
			if (start.n8246 == false)
				this.ReservesSpace = true;
			else
				this.ReservesSpace = false;
			SideList<BoundaryEntry> limits = null;
			int firstPoint = -1;
			bool savedFlag = context.n67F1.n6870;
			Edge edge = (Edge)(-1);
			int alignment = -1;
			LayoutNode node = null;
			double leading = 0d;
			// leading must be measured before ResolveEdges changes the edges.
			if (context.n0C21 == MarginMode.n65C0)
				leading = MeasureLeading(context);
			ResolveEdges(context);
			if (context.n0C21 == MarginMode.n65C0) {
				// A positive leading amount becomes this area's Offset when this area is the
				// current cursor node. Otherwise a proxy element holding that amount is added to
				// the cursor.
				if (leading > 0) {
					if (context.n67F1.n0BA3.n0753 == this)
						Offset = leading;
					else {
						ProxyElement proxy = new ProxyElement();
						context.n67F1.Begin(proxy, Parent.Bounds.n24EC);
						context.n67F1.n03A7.n03A7.n24D1(leading, false);
						context.n67F1.End(proxy);
					}
				}
				// The cursor's point count is saved so that only the points this area adds can be
				// marked if it overflows.
				firstPoint = context.n67F1.Points.Count;
				node = context.n67F1.Begin(this, ResolveEdgeFor(context.n67F1, true));
				edge = context.n67F1.n0BA3.n7CA0;
				limits = BoundaryValues;
				alignment = GetAlignment();
				// Alignment padding is dropped when the edge limit is NaN, when the edge is off
				// this area's n24EC axis, or when the alignment is -1.
				if (limits[edge].IsNaN || (Bounds.n24EC != edge && !EdgeHelper.IsOpposite(Bounds.n24EC, edge) || alignment == -1))
					limits = null;
				if (limits != null) {
					// Zeroing all four node extents means only the padding below sets the area's
					// measured size.
					context.n67F1.n6870 = true;
					node.n824B(edge, true).n24D3(0d, false);
					node.n824B(edge, false).n24D3(0d, false);
					node.n824B(EdgeHelper.Opposite(edge), true).n24D3(0d, false);
					node.n824B(EdgeHelper.Opposite(edge), false).n24D3(0d, false);
				}
			} else if (context.n24B6.n24B1(Bounds.End) < 0d)
				((ExpandableExtents)context.n24B6).Expand(-context.n24B6.n24B1(Bounds.End), Bounds.End);
			// Deferred children are restored before this area's own content, so they come first in
			// the cursor.
			RestoreChildren(context);
			LayoutResult result = ArrangeByKind(context, start, end);
			endsWithSpace = start.n2528;
			if (context.n0C21 == MarginMode.n65C0) {
				double missing = 0d;
				// If a PreferredWidth has been stored and exceeds what the cursor reports, the gap
				// is filled with a proxy. The ContainsKey check keeps the default of 0 from being
				// mistaken for a stored value.
				if (Bounds.n24EC == context.n67F1.n0BA3.n7CA0 && dataStore.ContainsKey(AreaPropertyKeys.n824D))
					missing = PreferredWidth - context.n67F1.n681C(-1d);
				if (missing > 0d) {
					ProxyElement proxy = new ProxyElement() {
						n8240 = true
					};
					context.n67F1.Begin(proxy, Parent.Bounds.n24EC);
					context.n67F1.n03A7.n03A7.n24D1(missing, false);
					context.n67F1.End(proxy);
				}
				if (limits != null) {
					double used = context.n67F1.n03A7.n03A7[false, false].GetLength();
					double target = used;
					// target is clamped by min and max, both reduced by LeadingOffset, and a fixed
					// value then overrides both. For example, used 30, min 50 and LeadingOffset 10
					// give a target of 40 and a free space of 10.
					if (target < limits[edge].min - LeadingOffset)
						target = limits[edge].min - LeadingOffset;
					if (target > limits[edge].max - LeadingOffset)
						target = limits[edge].max - LeadingOffset;
					if (!double.IsNaN(limits[edge].n1CF4 - LeadingOffset))
						target = limits[edge].n1CF4 - LeadingOffset;
					// When the content exceeds the target, each point this area added gets n7CCE
					// set.
					if (used > target)
						for (int i = firstPoint; i < context.n67F1.Points.Count; i++)
							context.n67F1.Points[i].n67B0.n7CCE = true;
					double free = target - used;
					double before = double.NaN;
					double after = double.NaN;
					// Alignment 0 puts all free space after the content, 1 splits it in half, and
					// 2 puts it before. With a free space of 10, alignment 1 adds 5 on each side.
					switch (alignment) {
						case 0:
							after = free;
							break;
						case 1:
							before = after = free / 2d;
							break;
						case 2:
							before = free;
							break;
						default:
							throw new System.InvalidOperationException("Invalid display align");
					}
					if (!double.IsNaN(before)) {
						// The leading spacer is inserted at index 0. Every later child's n8251 is
						// then pushed by the same amount, so the children stay after it.
						LayoutNode spacer = new LayoutNode(null, node, Bounds.n24EC);
						spacer.n03A7.n24D1(before, false);
						spacer.n24E2.n24D1(before, false);
						if (node.n5419 == null)
							node.n5419 = new System.Collections.Generic.List<LayoutNode>();
						node.n5419.Insert(0, spacer);
						node.n03A7.n24D3(before, false);
						for (int j = 1; j < node.n5419.Count; j++)
							node.n5419[j].n8251.n24D3(before, false);
					}
					if (!double.IsNaN(after)) {
						LayoutNode trailer = new LayoutNode(null, node, Bounds.n24EC);
						trailer.n03A7.n24D1(after, false);
						trailer.n24E2.n24D1(after, false);
						node.Add(trailer);
						node.n03A7.n24D1(after, false);
					}
					// The cursor flag saved at the start is restored, and on Stop the area is
					// closed before returning n8253.
					context.n67F1.n6870 = savedFlag;
					if (context.n67F1.Stop) {
						context.n67F1.End(this);
						return LayoutResult.n8253 | LayoutResult.n7D1A;
					}
				}
				context.n67F1.End(this);
				if (Behavior.n011B == ContentKind.n1CC7) {
					// For n1CC7 areas, children first collect pending areas through n8255, and
					// then each of those runs n8256 with this context.
					System.Collections.Generic.List<LayoutArea> pending = new System.Collections.Generic.List<LayoutArea>();
					foreach (LayoutArea item in Children)
						item.n8255(pending);
					foreach (LayoutArea item in pending)
						item.n8256(context);
				}
				if (Content != null && Content.n61AD.source != null)
					n8256(context);
			}
			// For n5E18 content, the cursor offset and extent are stored on the n61D4 ancestor,
			// keyed by Content.n203D. GetStoredOffsets reads these values back.
			if (Behavior.Type == ContentKind.n5E18 && context.n67F1.n03A7 != null && Content != null) {
				LayoutArea parentArea = GetParent(ContentKind.n61D4);
				HashedStore<EdgeValues> stored = parentArea.GetData<HashedStore<EdgeValues>>(AreaPropertyKeys.n8258, null);
				if (stored == null)
					parentArea.n6361<HashedStore<EdgeValues>>(AreaPropertyKeys.n8258, stored = new HashedStore<EdgeValues>());
				double offset = context.n67F1.n681C(0d);
				EdgeValues values = EdgeValues.n24BF(parentArea.Bounds, -offset, offset + context.n67F1.Current.GetLength(0d), 0.0d, 0.0d);
				stored[Content.n203D] = values;
			}
			return result;
		}

		internal EdgeValues GetStoredOffsets(int id) {
			// Returns null when nothing has been stored for id.
			HashedStore<EdgeValues> offsets = GetParent(ContentKind.n61D4).GetData<HashedStore<EdgeValues>>(AreaPropertyKeys.n8258, null);
			EdgeValues values = null;
			if (offsets != null)
				offsets.TryGetValue(id, out values);
			return values;
		}

		internal void RestoreChildren(LayoutOptions context) {
			if (context.n0C21 == MarginMode.n65C0 && Content != null) {
				// Pending children are kept on the current cursor node's area, keyed by this
				// content's n203D. They are laid out only in n65C0 mode.
				KeyValueMap<int, System.Collections.Generic.List<PendingChild>> pendingMap = ((LayoutArea)context.n67F1.n0BA3.n0753).GetData<KeyValueMap<int, System.Collections.Generic.List<PendingChild>>>(AreaPropertyKeys.n825E, null);
				if (pendingMap != null && pendingMap.ContainsKey(Content.n203D)) {
					System.Collections.Generic.List<PendingChild> pending = pendingMap[Content.n203D];
					foreach (PendingChild child in pending) {
						ContentNode node = child.n220E.Element.n09C7;
						// A block element is wrapped in a new Group node built from its source, so
						// the wrapper, not the element, is what gets arranged.
						if (child.n220E.Element.n09C7.n61AD.isBlock)
							node = new ContentNode(node.n038B, Options, Content, new System.Collections.Generic.List<ContentNode>(), ContentKind.Group, new ContentState(node.n61AD.source, true, false, false));
						CellPlacer placer = node.n2378(null, null);
						bool cloneEdges = false;
						// Only Container and n6188 parents give each child a context with cloned
						// edges.
						switch (Behavior.n011B) {
							case ContentKind.Container:
							case ContentKind.n6188:
								cloneEdges = true;
								break;
						}
						LayoutOptions childContext = context.Clone(cloneEdges);
						LayoutArea area = placer.n61CE(this, childContext);
						area.n6361<CellPlacer>(AreaPropertyKeys.n8264, child.n220E);
						area.ArrangeContent(childContext, placer, null);
						// Each restored child is arranged at once and appended. The map entry is
						// removed afterwards, so these children are not restored again.
						ChildElements.Add(area);
					}
					pendingMap.Remove(Content.n203D);
				}
			}
		}

		[Dalronia.n24AE.InputMark]
		protected internal virtual LayoutArea CreateChild([Dalronia.n24AE.InputMark]n6805 definition) {
			LayoutArea child;
			switch (Behavior.n011B) {
				case ContentKind.n5E18:
				case ContentKind.Container:
				case ContentKind.Group:
				case ContentKind.n61D3:
					child = n8268(definition);
					break;
				case ContentKind.n3B58:
					child = n8269(definition);
					break;
				default:
					throw new System.InvalidOperationException();
			}
			// The child's offset adds up the parent chain. For example, a LeadingOffset of 10 and
			// a parent-axis extent of 25 give 35.
			child.LeadingOffset = LeadingOffset + Edges.n618B.n24B1(Parent.Bounds.n24EC);
			return child;
		}

		protected internal double MeasureSize(MarginMode mode, bool stepwise, double available) {
			// Only the n65C0 and MaxWidth modes can be measured; any other mode throws.
			if (mode != MarginMode.n65C0 && mode != MarginMode.MaxWidth)
				throw new System.InvalidOperationException();
			LayoutOptions context = new LayoutOptions();
			CellPlacer placer = Content.n2378(null, context);
			// reference starts with the available space and is handed to the new n24B6 extents.
			// The measured size is read back from reference's end edge once arrangement ends.
			ExpandableExtents reference = new ExpandableExtents(null, Bounds.Start, null, 0d, null, available);
			context.Reference = context.n265A = reference;
			context.n24B6 = new ExpandableExtents(reference, Bounds.Start, reference, 0d, reference, 0d);
			context.n0C21 = mode;
			context.n67F1 = new AreaCursor(double.PositiveInfinity, false);
			// stepwise arranges by kind directly while the placer's n826E returns true. This skips
			// the edge resolution and cursor work in ArrangeContent.
			if (stepwise) {
				while (placer.n826E(null))
					ArrangeByKind(context, placer, null);
			} else
				ArrangeContent(context, placer, null);
			return reference.n24B1(Bounds.End);
		}

		public List<LayoutArea> Siblings {
			get {
				// Returns null when no list has been stored.
				return GetData<List<LayoutArea>>(AreaPropertyKeys.n6861, null);
			}
			set {
				n6361<List<LayoutArea>>(AreaPropertyKeys.n6861, value);
			}
		}

		public double PreferredWidth {
			get {
				// Returns 0 when unset. ArrangeContent checks for the key itself before using this
				// value.
				return GetData<double>(AreaPropertyKeys.n824D, 0d);
			}
			set {
				n6361<double>(AreaPropertyKeys.n824D, value);
			}
		}

		[Dalronia.n24AE.InputMark]
		protected AreaBand PendingView {
			get {
				// Exposes the children field itself, so changes made through this property change
				// this area's children.
				return children;
			}
		}
	}
}
