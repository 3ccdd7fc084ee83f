/*
 * Lays out and draws the content of a line-level box. Layout picks a path by context.mode: Format
 * mode calls LayoutFormat, and MinWidth or MaxWidth calls LayoutWidth. LayoutFormat splits the
 * available width into intervals that avoid obstacle boxes, lays the children into one solver per
 * interval, then recomputes the line's offsets and margins through LayoutLines. It repeats this
 * until SplitIntervals returns the same list, then hands the per-interval steps to ArrangeSteps to
 * share out leftover space. LayoutWidth measures candidate break points and widens the current
 * element to fit. Per-box values live in the data store under DataKeys entries, and ArrangeImage
 * and RenderPage produce the drawing output.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.CodeMarkers;
using Dalronia.Publisher.Events;
using Dalronia.Text;

namespace Dalronia.Formatting.Layout
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Measure = Dalronia.SideHelper;
	using ArrangeRequest = Dalronia.Formatting.EdgeValues;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using WidthMode = Dalronia.Formatting.FormatOption;
	using Geometry = Dalronia.TextData;
	using Boundary = Dalronia.FlowNode;
	using AlignMode = Dalronia.Formatting.ContentAlignment2;
	using BorderMode = Dalronia.Formatting.ScaleMode;
	using AffineMatrix = Dalronia.Drawing.Matrix2;
	internal partial class LayoutBox : FormatNode.AreaBase
	{
		/// <summary>
		/// Maps the stored outline rectangle onto this box's content rectangle and draws the
		/// image's sub-context there. The whole method is skipped during preliminary passes.
		/// </summary>
		protected virtual void ArrangeImage()
		{
			if (Options.IsPreliminary)
			{
				return;
			}

			var data = GetData<LayoutState>(DataKeys.LayoutState, null);

			var rect = data.Reference;

			var pt = Origin;
			// The left content offset is added to X, while the top offset is subtracted from Y.
			pt.X += data.Segments[Edges.Left].ComputeOffset(rect, Offsets.content, Edges.Left);
			pt.Y -= data.Segments[Edges.Top].ComputeOffset(rect, Offsets.content, Edges.Top);
			// The matrix carries data.Outline.Value onto the target rectangle, which is placed at
			// the shifted origin.
			var bounds = AffineMatrix.FromRectangles(data.Outline.Value, rect.GetRect(pt, Edges));

			// The code and its warning treat a NaN matrix as a zero width or height, so the image
			// is skipped.
			if (AffineMatrix.IsNaN(bounds))
			{
				Publisher.Log.Warning(LogLevel.ImageZeroSize, "Image has zero width or height and will be ignored.", Content2);
				return;
			}

			// The outline's default geometry is transformed to get the image bounds. Bounds with
			// any infinite coordinate are not drawn, and no warning is logged.
			var imageBound = bounds.Transform((IBoxGeometry)data.Outline.DefaultValue).BBox;
			if (!BoundingBox.HasInfinity(imageBound))
			{
				Publisher.Source.DrawSubContext(data.Outline.Source, imageBound);
			}
		}

		/// <summary>
		/// Views the children store as a ChildCollection through an object cast. The cast throws
		/// InvalidCastException at runtime if the store holds any other type.
		/// </summary>
		[Buffer]
		protected ChildCollection ChildNodes
		{
			get
			{
				return (ChildCollection)(object)children;
			}
		}

		/// <summary>
		/// LayoutFormat writes this from the end extent of the last laid-out interval, but only
		/// when that extent has a value.
		/// </summary>
		[Include]
		protected LengthSpec? FixedSize
		{
			get
			{
				return GetNullableData<LengthSpec>(DataKeys.FixedSize);
			}
			set
			{
				SetNullableData<LengthSpec>(DataKeys.FixedSize, value);
			}
		}

		protected Alignment LineAlignment
		{
			get
			{
				return GetData<Alignment>(DataKeys.LineAlignment, null);
			}
			set
			{
				SetData(DataKeys.LineAlignment, value);
			}
		}

		/// <summary>
		/// Lazily creates the spacing and caches it on the parent, so every child of the same
		/// parent shares one instance. The default length is 1.147 times the parent's
		/// Content2.Length; for example, a length of 10 gives 11.47.
		/// </summary>
		protected virtual Geometry LineSpacing
		{
			get
			{
				var result = Parent.GetData<Geometry>(DataKeys.LineSpacing, null);
				if (result == null)
				{
					result = Geometry.Create(1.147*Parent.Content2.Length, int.MaxValue, false);
					Parent.SetData(DataKeys.LineSpacing, result);
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the free intervals along the start-end axis for the next line, cut around
		/// obstacle boxes. fillsPage is false only when obstacles were actually considered.
		/// </summary>
		[Buffer]
		protected virtual List<ArrangeRequest> SplitIntervals([Buffer] ContextState context, double extent, out bool fillsPage, ArrangeRequest limits)
		{
			var result = new List<ArrangeRequest>();
			// The owner of the document's root stage supplies the obstacles. If that owner is not
			// a LayoutBox, the single full-width interval at the end is returned.
			var parent = (object)context.document.RootStage.Owner as LayoutBox;
			if (parent != null)
			{
				// Pending bounds take priority over committed bounds.
				var bounds = parent.GetData<BoundsMap<ArrangeRequest>>(DataKeys.PendingBounds, null) ?? parent.GetData<BoundsMap<ArrangeRequest>>(DataKeys.Bounds, null);

				var boxes = parent.Boxes;
				if (boxes != null || bounds != null)
				{
					var hasTerminal = false;

					if (boxes != null)
					{
						foreach (var box in boxes)
						{
							if (box.Style.IsTerminal)
							{
								hasTerminal = true;
							}
						}
					}

					// Boxes are split around only when a terminal-style box or a bounds map
					// exists. Otherwise the method falls through to the single full-width
					// interval.
					if (hasTerminal || bounds != null)
					{
						var edges = parent.Edges;
						var pathLength = context.document.GetPathLength(0.0);
						// The first interval spans the start and end limits. In the block
						// direction it spans from the negated path length to the path length plus
						// extent, which gives the band tested against obstacles.
						var area = ArrangeRequest.Create(edges, -pathLength, pathLength + extent, limits[edges.Start], limits[edges.End]);
						result.Add(area);

						var obstacles = new List<ArrangeRequest>();
						if (bounds != null)
						{
							obstacles.AddRange(bounds.Values);
						}

						if (boxes != null)
						{
							foreach (var box in boxes)
							{
								if (box.Style.IsTerminal && !box.Constraint.IsFloating)
								{
									// A box's entry in the bounds map is replaced by a clone of
									// its current constraint bounds, so the same box is not
									// counted twice.
									if (bounds != null && bounds.ContainsKey(box.Content2.Id))
									{
										obstacles.Remove(bounds[box.Content2.Id]);
									}
									var constraint = box.Constraint;
									var obstacle = constraint.Bounds.Clone();

									var sides = new Side[] { edges.Before, edges.Start, edges.End };
									foreach (var side in sides)
									{
										// Each side outside the constraint's active layer is
										// pushed to positive infinity, so the obstacle reaches
										// without limit in that direction.
										if (((int)constraint.ActiveLayer & (int)side) == 0)
										{
											obstacle[side] = double.PositiveInfinity;
										}
									}
									// The active layer must include the after side; without it the
									// method throws.
									if (((int)constraint.ActiveLayer & (int)edges.After) == 0)
									{
										throw new InvalidOperationException();
									}
									obstacles.Add(obstacle);
								}
							}
						}

						foreach (var obstacle in obstacles)
						{
							// Near sides are stored negated, so two ranges overlap when each
							// range's far value exceeds the other range's negated near value.
							if (obstacle[edges.After] > -area[edges.Before] && area[edges.After] > -obstacle[edges.Before])
							{
								for (var i = 0; i < result.Count; i++)
								{
									var interval = result[i];
									var shift = 0;
									// When an interval overlaps the obstacle, it is removed and
									// replaced by up to two pieces: one after the obstacle and one
									// before it. A piece is kept only if it is more than 0.001
									// wide, which avoids slivers.
									if (interval[edges.End] > -obstacle[edges.Start] && obstacle[edges.End] > -interval[edges.Start])
									{
										result.RemoveAt(i);
										shift = -1;
										if (obstacle[edges.End] < interval[edges.End] - 0.001)
										{
											var after = interval.Clone();
											after[edges.Start] = -obstacle[edges.End];
											result.Insert(i, after);
											shift++;
										}
										if (obstacle[edges.Start] < interval[edges.Start] - 0.001)
										{
											var before = interval.Clone();
											before[edges.End] = -obstacle[edges.Start];
											result.Insert(i, before);
											shift++;
										}
									}
									// If every interval has been removed, the owner is an
									// Ancestor-kind element named body, and the obstacle covers
									// the current element's block extent, a zero-size full-width
									// interval is returned with fillsPage set.
									if (result.Count == 0 && parent.Style.Type == global::Dalronia.Formatting.Layout.ContentKind.Ancestor && obstacle[edges.Before] >= 0.0 && obstacle[edges.After] >= context.currentElement[edges.After] + context.currentElement[edges.Before] && parent.SourceElement.Name.LocalName.Name == "body")
									{
										result.Add(ArrangeRequest.Create(edges, 0.0, 0.0, limits[edges.Start], limits[edges.End]));
										fillsPage = true;
										return result;
									}
									// shift starts at -1 and gains one for each inserted piece.
									// With no piece, i is unchanged after the loop's increment, so
									// the element that moved into slot i is examined next. With
									// two pieces, i advances by two, which skips both new pieces.
									i += shift;
								}
							}
						}
						fillsPage = false;

						foreach (var interval in result)
						{
							// Block-direction sides are cleared, so callers receive intervals that
							// only carry start and end.
							interval[edges.Before] = interval[edges.After] = 0.0;
						}
						return result;
					}
				}
			}
			// Reached when there is no layout-box owner or nothing to avoid, and then the whole
			// width is one interval. Without a layout-box owner, this box's own edges are used.
			var fallbackEdges = parent != null ? parent.Edges : Edges;
			result.Add(ArrangeRequest.Create(fallbackEdges, 0.0, 0.0, limits[fallbackEdges.Start], limits[fallbackEdges.End]));
			fillsPage = true;
			return result;
		}

		/// <summary>
		/// Chooses the settle mode ArrangeSteps uses: 0 for natural width, 1 for half the free
		/// space, 2 for all of it, 3 for fitted. The base class always returns 0. ArrangeSteps
		/// calls it with first set to true for the last step and false for every other step.
		/// </summary>
		internal virtual int CountRows(bool finished, bool first, bool retry)
		{
			return 0;
		}

		/// <summary>
		/// Walks the node tree depth-first and stops at each Tab-kind box without descending into
		/// it. Tab boxes with Fill placement add their rounding min, value and max into size.
		/// </summary>
		private void AccumulateFillSize(FormatNode node, Interval size)
		{
			var box = (object)node.Owner as LayoutBox;
			if (box != null && box.Style.Kind == global::Dalronia.Formatting.Layout.ContentKind.Tab)
			{
				var alignment = box.Alignment;
				if (alignment.Placement == Alignment2.Fill)
				{
					size.min += alignment.Rounding.min;
					size.Value += alignment.Rounding.Value;
					size.max += alignment.Rounding.max;
				}
				return;
			}
			if (node.Nodes != null)
			{
				foreach (var child in node.Nodes)
				{
					AccumulateFillSize(child, size);
				}
			}
		}

		/// <summary>
		/// Uses the same traversal as AccumulateFillSize. Each Fill tab node is scaled by growth,
		/// then recalculated together with every ancestor up to the root, so the ancestors' extents
		/// include the new size.
		/// </summary>
		private void ApplyFillGrowth(FormatNode node, double growth)
		{
			var box = (object)node.Owner as LayoutBox;
			if (box != null && box.Style.Kind == global::Dalronia.Formatting.Layout.ContentKind.Tab)
			{
				var alignment = box.Alignment;
				if (alignment.Placement == Alignment2.Fill)
				{
					node.SetScale(growth, true, true);
					while (node != null)
					{
						node.Recalculate();
						node = node.Parent;
					}
				}
				return;
			}
			if (node.Nodes != null)
			{
				foreach (var child in node.Nodes)
				{
					ApplyFillGrowth(child, growth);
				}
			}
		}

		/// <summary>
		/// Shares the leftover space of each laid-out interval, walking the steps from last to
		/// first.
		/// </summary>
		protected internal virtual void ArrangeSteps(List<BoxPlacement> steps, bool finished, bool retry)
		{
			var mode = CountRows(finished, true, retry);
			for (var i = steps.Count - 1; i >= 0; i--)
			{
				var step = steps[i];
				// Fill amounts are shifted so their minimum is 0. For example, min 2, value 5 and
				// max 9 become 0, 3 and 7. The space still free beyond the stage's current extent
				// is then turned into a signed growth ratio against those amounts.
				if (step.Host != null && step.Host.Alignment.Placement == Alignment2.Fill)
				{
					var available = step.Bounds.GetSize(Edges.End);
					var fill = new Interval(0.0);
					AccumulateFillSize(step.Stream.RootStage, fill);
					fill.max -= fill.min;
					fill.Value -= fill.min;
					fill.min = 0.0;
					var remaining = available - step.Stream.RootStage.Extent[true, true].Value;
					var fillGrowth = Interval.ToSignedRatio(remaining, 0.0, fill.Value - fill.min, fill.max - fill.min);
					ApplyFillGrowth(step.Stream.RootStage, fillGrowth);
				}

				if (step.Host == null || mode != 3)
				{
					var size = step.Bounds.GetSize(Edges.End);
					var free = size - step.Stream.Measure(0.0);
					// An overflowing step is squeezed with a ratio fitted to the step's width
					// between the shrunk, natural and stretched lengths. This happens only when
					// Options.needsResolve is set.
					if (free < 0.0 && Options.needsResolve)
					{
						var extent = step.Stream.RootStage.Extent[true, true];
						step.Stream.Settle(Interval.ToSignedRatio(step.Bounds.GetSize(Edges.End), extent.GetLength(-1.0), extent.GetLength(0.0), extent.GetLength(1.0)));
					}
					else
					{
						switch (mode)
						{
						case 0:
							step.Stream.Settle(0.0);
							break;
						case 1:
							ExpandStep(step, free);
							break;
						case 2:
							step.Stream.Settle(0.0);
							step.Stream.Settle(0.0);
							if (step.Stream.RootStage.Nodes != null)
							{
								foreach (var node in step.Stream.RootStage.Nodes)
								{
									var box = (object)node.Owner as LayoutBox;
									if (box != null)
									{
										// Mode 2 adds the whole free space to each child box's
										// extra spacing, while mode 1 adds half of it through
										// ExpandStep.
										box.ExtraSpacing += free;
									}
								}
							}
							break;
						case 3:
							var stageExtent = step.Stream.RootStage.Extent[true, true];
							step.Stream.Settle(Interval.ToSignedRatio(step.Bounds.GetSize(Edges.End), stageExtent.GetLength(-1.0), stageExtent.GetLength(0.0), stageExtent.GetLength(1.0)));
							break;
						}
					}

					// Positioned child boxes are moved by the distance between this box's start
					// offset and the interval's start.
					var shift = Offsets[Edges.Start] - step.Bounds[Edges.Start];
					if (step.Stream.RootStage.Nodes != null)
					{
						foreach (var node in step.Stream.RootStage.Nodes)
						{
							var box = (object)node.Owner as LayoutBox;
							if (box != null && box.Style.Positioned)
							{
								box.ExtraSpacing += shift;
							}
						}
					}
				}
				else
				{
					// A hosted step in mode 3 measures the free space against the shrunk length,
					// then walks up from the host's alignment node. At each level it collects the
					// content that trails it: on End-side parents this is the later siblings,
					// elsewhere it is the node offset, and in both cases it adds the parent's end
					// part.
					var space = step.Bounds.GetSize(Edges.End) - step.Stream.Measure(-1.0);
					var origin = step.Host.Alignment.Source;
					var node = origin;
					var trailing = new MetricNode();
					for (; node.Parent != null; node = node.Parent)
					{
						if (node.Parent.Side == Edges.End && node.Parent.Nodes != null)
						{
							for (var j = node.Parent.Nodes.IndexOf(node) + 1; j < node.Parent.Nodes.Count; j++)
							{
								trailing.Add(node.Parent.Nodes[j].Extent, false);
							}
						}
						else
						{
							trailing.Add(node.Offset, true);
						}
						trailing.Add(node.Parent.Get(Edges.End, false), false);
					}

					var total = trailing[true, true];
					var growth = Interval.ToSignedRatio(space, 0.0, total.Value - total.min, total.max - total.min);
					// A second walk applies the ratio. On End-side parents, the next sibling that
					// has children is scaled on one side and all later siblings fully; elsewhere
					// the same is done mirrored toward earlier siblings. Each parent is
					// recalculated so the growth carries upward.
					node = origin;
					for (; node.Parent != null; node = node.Parent)
					{
						if (node.Parent.Nodes != null)
						{
							var index = node.Parent.Nodes.IndexOf(node);
							if (node.Parent.Side == Edges.End)
							{
								index++;
								while (index < node.Parent.Nodes.Count && node.Parent.Nodes[index].Nodes == null)
								{
									index++;
								}
								if (index < node.Parent.Nodes.Count)
								{
									node.Parent.Nodes[index].SetScale(growth, false, true);
								}
								for (var j = index + 1; j < node.Parent.Nodes.Count; j++)
								{
									node.Parent.Nodes[j].SetScale(growth, true, true);
								}
							}
							else
							{
								index--;
								while (index >= 0 && node.Parent.Nodes[index].Nodes == null)
								{
									index--;
								}
								if (index >= 0)
								{
									node.Parent.Nodes[index].SetScale(growth, true, false);
								}
								for (var j = 0; j < index; j++)
								{
									node.Parent.Nodes[j].SetScale(growth, true, true);
								}
							}
						}
						node.Parent.Recalculate();
					}
					step.Stream.Settle(-1.0);
				}

				// Only the step processed first, the last in the list, uses the first-row mode.
				if (i == steps.Count - 1)
				{
					mode = CountRows(finished, false, retry);
				}

				// Once a hosted step is reached, every earlier step is settled at natural width
				// and the walk ends.
				if (step.Host != null)
				{
					for (var j = i - 1; j >= 0; j--)
					{
						steps[j].Stream.Settle(0.0);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Settles the stream and gives each child box half of width as extra spacing; it returns
		/// that half. For example, 10 units free gives 5 to each box.
		/// </summary>
		protected virtual double ExpandStep(BoxPlacement step, double width)
		{
			step.Stream.Settle(0.0);
			width /= 2.0;
			step.Stream.Settle(0.0);
			if (step.Stream.RootStage.Nodes != null)
			{
				foreach (var node in step.Stream.RootStage.Nodes)
				{
					var box = (object)node.Owner as LayoutBox;
					if (box != null)
					{
						box.ExtraSpacing += width;
					}
				}
			}
			return width;
		}

		/// <summary>
		/// Builds a fuzzy length from frame with used subtracted and the result halved, copying
		/// rank and negation. For example, min 10, mode 14, max 20 with used 8 gives 1, 3 and 6.
		/// The builder comes from Options.Style and is overwritten by each call.
		/// </summary>
		protected virtual Geometry.SimpleFuzzy OffsetBorder(Geometry.SimpleFuzzy frame, double used)
		{
			var builder = Options.Style;
			builder.Data.UpdateLow((frame.Data.Min - used)/2.0, 1);
			builder.Data.UpdateMode((frame.Data.Mode - used)/2.0, 1);
			builder.Data.UpdateHigh((frame.Data.Max - used)/2.0, 1);
			builder.Data.UpdateRank(frame.Data.Rank, 1);
			builder.UpdateNegated(frame.IsNegated, 1);
			return builder.Create();
		}

		/// <summary>
		/// Same as OffsetBorder, but the whole remainder is kept instead of half of it.
		/// </summary>
		protected virtual Geometry.SimpleFuzzy OffsetBorderFull(Geometry.SimpleFuzzy frame, double used)
		{
			var builder = Options.Style;
			builder.Data.UpdateLow(frame.Data.Min - used, 1);
			builder.Data.UpdateMode(frame.Data.Mode - used, 1);
			builder.Data.UpdateHigh(frame.Data.Max - used, 1);
			builder.Data.UpdateRank(frame.Data.Rank, 1);
			builder.UpdateNegated(frame.IsNegated, 1);
			return builder.Create();
		}

		/// <summary>
		/// Hook called after the children's begin-render calls and before any offsets are computed.
		/// The base class does nothing.
		/// </summary>
		protected virtual void ApplyAlignment(Alignment alignment)
		{
		}

		/// <summary>
		/// The line's alignment, which LayoutLines fills from the children; boxes with their own
		/// font metrics (table cells, FO blocks) start it from them.
		/// </summary>
		protected internal virtual Alignment CreateAlignment(TextLine line)
		{
			return new Alignment();
		}

		/// <summary>
		/// Returns the border lines RenderPage stored; RenderPage stores them only outside
		/// preliminary passes.
		/// </summary>
		public BorderLines2 Line
		{
			get
			{
				return GetData<BorderLines2>(DataKeys.BorderLines, null);
			}
		}

		/// <summary>
		/// Signed leading shift for the box. LayoutFormat subtracts it from the start offset when a
		/// line does not begin at the start of the content, and LayoutWidth uses it when measuring
		/// segments. The base class returns 0.
		/// </summary>
		protected virtual double LeadingOffset()
		{
			return 0.0;
		}

		/// <summary>
		/// Builds the line alignment from the children, sets the before and after offsets, splits
		/// the remaining frame into margins, then stores the alignment in Align. width receives the
		/// frame's maximum.
		/// </summary>
		protected internal void LayoutLines(TextLine line, List<ArrangeRequest> intervals, out double width)
		{
			// The order matters: children end-render into the alignment, extents are merged, and
			// only then do children begin rendering against the merged result.
			var alignment = CreateAlignment(line);
			PrepareLayout(line, alignment);
			alignment.MergeExtents();
			foreach (LayoutBox box in ChildNodes)
			{
				box.OnBeginRender(alignment, line);
			}
			ApplyAlignment(alignment);
			var num = 0.0;
			switch (alignment.Placement)
			{
			case AlignMode.Proportional:
			{
				// Ascent and descent are scaled so together they equal the frame's mode. For
				// example, ascent 8, descent 2 and mode 12 give a ratio of 1.2, so 9.6 and 2.4.
				var ratio = alignment.Source.Data.Mode/(alignment.ScaledAscent + alignment.ScaledDescent);
				num += Offsets[Edges.Before] = alignment.ScaledAscent*ratio;
				num += Offsets[Edges.After] = alignment.ScaledDescent*ratio;
				break;
			}
			case AlignMode.Centered:
			{
				// Each side gets its own extent plus half of whatever the frame leaves after both
				// extents.
				var frame = OffsetBorder(alignment.Source, alignment.StartExtent + alignment.EndExtent);
				num += Offsets[Edges.Before] = alignment.StartExtent + frame.Data.Mode;
				num += Offsets[Edges.After] = alignment.EndExtent + frame.Data.Mode;
				break;
			}
			default:
				// When no child set either extent, the font ascent and descent are used and
				// written back into the alignment. This happens only if there are no intervals;
				// otherwise both offsets are zero.
				if (double.IsNegativeInfinity(alignment.StartExtent) && double.IsNegativeInfinity(alignment.EndExtent))
				{
					if (intervals.Count == 0)
					{
						num += Offsets[Edges.Before] = alignment.StartExtent = alignment.AboveMax = alignment.ScaledAscent;
						num += Offsets[Edges.After] = alignment.EndExtent = alignment.BelowMax = alignment.ScaledDescent;
					}
					else
					{
						num += Offsets[Edges.Before] = 0.0;
						num += Offsets[Edges.After] = 0.0;
					}
				}
				else
				{
					num += Offsets[Edges.Before] = alignment.StartExtent;
					num += Offsets[Edges.After] = alignment.EndExtent;
				}
				break;
			}
			switch (alignment.Sizing)
			{
			case BorderMode.None:
				Offsets.margins[Edges.Before].Content = Geometry.Empty;
				Offsets.margins[Edges.After].Content = Geometry.Empty;
				break;
			case BorderMode.Center:
			{
				var frame = OffsetBorder(alignment.Source, num);
				Offsets.margins[Edges.Before].Content = frame;
				Offsets.margins[Edges.After].Content = frame;
				break;
			}
			case BorderMode.Before:
			{
				var frame = OffsetBorderFull(alignment.Source, num);
				Offsets.margins[Edges.Before].Content = frame;
				Offsets.margins[Edges.After].Content = Geometry.Empty;
				break;
			}
			case BorderMode.After:
			{
				var frame = OffsetBorderFull(alignment.Source, num);
				Offsets.margins[Edges.Before].Content = Geometry.Empty;
				Offsets.margins[Edges.After].Content = frame;
				break;
			}
			case BorderMode.Distribute:
			{
				var builder = Options.Style;
				// A frame larger than the used height puts all of the rest after the line.
				// Otherwise the frame is split by each side's share; for example, before 6 and
				// after 4 give shares of 0.6 and 0.4. If num is 0 and the frame's mode is not
				// above it, both margins are left as they were.
				if (alignment.Source.Data.Mode > num)
				{
					builder.UpdateFrom(alignment.Source, 1, -num, 1.0);
					Offsets.margins[Edges.Before].Content = Geometry.Empty;
					Offsets.margins[Edges.After].Content = builder.Create();
				}
				else if (num > 0.0)
				{
					var share = Offsets[Edges.Before]/num;
					builder.UpdateFrom(alignment.Source, 1, -num*share, share);
					Offsets.margins[Edges.Before].Content = builder.Create();
					share = Offsets[Edges.After]/num;
					builder.UpdateFrom(alignment.Source, 1, -num*share, share);
					Offsets.margins[Edges.After].Content = builder.Create();
				}
				break;
			}
			case BorderMode.AfterClamped:
			{
				var builder = Options.Style;
				// Each component of the remainder is clamped at zero and placed entirely after the
				// line.
				builder.Data.UpdateLow(Math.Max(0.0, alignment.Source.Data.Min - num), 1);
				builder.Data.UpdateMode(Math.Max(0.0, alignment.Source.Data.Mode - num), 1);
				builder.Data.UpdateHigh(Math.Max(0.0, alignment.Source.Data.Max - num), 1);
				builder.Data.UpdateRank(alignment.Source.Data.Rank, 1);
				builder.UpdateNegated(alignment.Source.IsNegated, 1);
				Offsets.margins[Edges.Before].Content = Geometry.Empty;
				Offsets.margins[Edges.After].Content = builder.Create();
				break;
			}
			}
			width = alignment.Source.Data.Max;
			Align = alignment;
		}

		/// <summary>
		/// Calls the end-render step on every child so it can contribute to the alignment before
		/// extents are merged. Overrides can replace this contribution.
		/// </summary>
		protected virtual void PrepareLayout(TextLine line, Alignment alignment)
		{
			foreach (LayoutBox box in ChildNodes)
			{
				box.OnEndRender(alignment, line);
			}
		}

		/// <summary>
		/// Set during child layout. LayoutFormat reads it after each interval, records it as that
		/// step's host, and lets it adjust the state through ApplyAlignmentOffset.
		/// </summary>
		public LayoutBox PendingStage
		{
			get
			{
				return GetData<LayoutBox>(DataKeys.PendingStage, null);
			}
			set
			{
				SetData(DataKeys.PendingStage, value);
			}
		}

		/// <summary>
		/// Lays all content into one unbounded solver whose elements start as NaN. It then takes
		/// the widest run between accepted break points and widens the current element to at least
		/// that width. The method always returns Stop.
		/// </summary>
		public ArrangeResult LayoutWidth([Buffer] ContextState context, [Buffer] LineContentPosition position, [Include] LineContentPosition limit)
		{
			var state = new ContextState
			            	{
			            		mode = context.mode
			            	};
			state.Reference = state.previousElement = state.currentElement = new ArrangeRequest(double.NaN, double.NaN);
			state.document = Solver.Create(double.PositiveInfinity);
			state.text = context.text;
			state.document.Begin(this, Edges.End);

			while (position.IsBefore(limit))
			{
				LayoutChildren(state, position, limit, true);
			}

			state.document.End(this);

			// The outer context's offset only ever grows to the largest offset seen.
			if (state.offset > context.offset)
			{
				context.offset = state.offset;
			}

			var num = 0.0;
			var offset = 0;
			var leadingIndex = -1;
			// The sign turns LeadingOffset into a direction-independent value: +1 on axis 0, -1
			// otherwise.
			var leadingSign = ((int) Edges.Axis == 0) ? 1 : -1;

			int i;
			double valueOf;
			for (i = 1; i < state.document.Points.Count; i++)
			{
				var isLast = i == state.document.Points.Count - 1;
				// The last point is always a candidate. In MinWidth mode any point with a finite
				// computed length is also a candidate, and in MaxWidth mode any point that still
				// needs layout.
				if (isLast || (state.mode == WidthMode.MinWidth && state.document.Points[i].Extent.ComputedLength < float.MaxValue || state.mode == WidthMode.MaxWidth && state.document.Points[i].Extent.NeedsLayout(true, state.document, i == 0)))
				{
					if (num == 0.0 && isLast || (state.document.MeasureBetween(0, i) > -LeadingOffset()*leadingSign || state.mode != WidthMode.MinWidth))
					{
						valueOf = 0.0;
						// A positive signed leading offset is added to the first segment. A
						// negative one records the index of the first break, and later segments
						// add the measured prefix up to the point before that index.
						if (offset == 0 && LeadingOffset()*leadingSign > 0.0)
						{
							valueOf = LeadingOffset();
							leadingIndex = i;
						}
						if (leadingIndex > 1 && LeadingOffset()*leadingSign < 0.0)
						{
							valueOf = state.document.MeasureBetween(0, leadingIndex - 1);
						}
						if (offset == 0 && LeadingOffset()*leadingSign < 0.0)
						{
							leadingIndex = i;
						}
						num = Math.Max(num, state.document.MeasureBetween(offset, i) + valueOf);

						offset = i;
					}
				}
			}

			if (context.currentElement.GetSize(Edges.End) < num)
			{
				((Boundary)(object)context.currentElement).Expand(num - context.currentElement.GetSize(Edges.End), Edges.End);
			}

			return ArrangeResult.Stop;
		}

		/// <summary>
		/// Compares the two lists element by element. null equals only null, so the first call in
		/// LayoutFormat always reports a change.
		/// </summary>
		private static bool SameIntervals(List<ArrangeRequest> first, List<ArrangeRequest> second)
		{
			if (first == null || second == null)
			{
				return first == null && second == null;
			}
			if (first.Count != second.Count)
			{
				return false;
			}
			for (var i = 0; i < first.Count; i++)
			{
				if (!first[i].Equals(second[i]))
				{
					return false;
				}
			}
			return true;
		}

		public ArrangeResult LayoutFormat([Buffer] ContextState context, [Buffer] LineContentPosition position, [Include] LineContentPosition limit)
		{
			// A copy of the starting position, used to rewind on every repeated pass.
			var initialPosition = (LineContentPosition) position.Clone();

			Offsets[Edges.Start] = context.currentElement[Edges.Start];
			Offsets[Edges.End] = context.currentElement[Edges.End];

			if (!position.IsAtStart)
			{
				Offsets[Edges.Start] -= LeadingOffset();
			}

			var extent = 0.0;
			LengthSpec? startSpec = null;
			LengthSpec? endSpec = null;
			List<ArrangeRequest> intervals = null;
			var firstPass = true;
			var steps = new List<BoxPlacement>();
			var retry = false;
			bool fillsPage;

			// The left argument is evaluated before the assignment, so the previous list is
			// compared with a fresh one computed for the widest extent found so far. The loop ends
			// when the two lists match.
			while (!SameIntervals(intervals, intervals = SplitIntervals(context, extent, out fillsPage, Offsets.content)))
			{
				retry = false;
				var first = true;

				if (firstPass)
				{
					firstPass = false;
				}
				else
				{
					startSpec = null;
					endSpec = null;
					position.AssignFrom(initialPosition);
					steps.Clear();
					// A repeated pass discards everything the previous pass produced before laying
					// out again from the saved position.
					Children.Items.Clear();
				}

				for (var j = 0; j < intervals.Count; j++)
				{
					var interval = intervals[j];
					var step = new BoxPlacement { Bounds = interval.Clone() };
					var state = new ContextState
					            	{
					            		mode = context.mode,
					            		currentElement = interval,
					            		previousElement = interval,
					            		document = (step.Stream = Solver.Create(interval.GetSize(Edges.End)))
					            	};
					// When resolution is enabled and the target exceeds twice the parent's length,
					// the target grows by the smaller of that length and 5 percent of the target.
					// For example, a length of 10 and a target of 100 give 105.
					if (Options.needsResolve && step.Stream.Target > 2.0*Parent.Content2.Length)
					{
						step.Stream.Target += Math.Min(Parent.Content2.Length, 0.05*step.Stream.Target);
					}
					state.Clear = Offsets[Edges.Start] - interval[Edges.Start];
					state.nextElement = interval;
					state.text = context.text;
					state.document.Begin(this, Edges.End);

					var result = LayoutChildren(state, position, limit, true);

					state.document.End(this);

					if ((result & ArrangeResult.Overflow) != 0)
					{
						// On overflow, the position jumps to the solver's next lane, if there is
						// one.
						var lane = state.document.SelectNextLane();
						if (lane != null)
						{
							position.AssignFrom(lane.CreatePosition(context));
						}
					}
					// startSpec comes from the first interval that received content, and endSpec
					// from the last interval laid out.
					if (first && state.document.RootStage.Nodes != null && state.document.RootStage.Nodes.Count > 0)
					{
						startSpec = state.document.GetExtent(Edges.Start);
						first = false;
					}
					endSpec = state.document.GetExtent(Edges.End);
					step.Host = PendingStage;
					steps.Add(step);
					if (PendingStage != null)
					{
						PendingStage.ApplyAlignmentOffset(state);
					}
					if ((result & ArrangeResult.Retry) != 0)
					{
						// A retry stops laying out the remaining intervals. The flag is reset on
						// each pass, so only the final pass decides what ArrangeSteps receives.
						retry = true;
						break;
					}
				}

				double width;
				LayoutLines(context.text, intervals, out width);
				extent = Math.Max(extent, width);
			}

			if (endSpec.HasValue)
			{
				FixedSize = endSpec;
			}
			ArrangeSteps(steps, position.IsFinished, retry);
			if (startSpec.HasValue)
			{
				// The start extent of the first filled interval is merged into the outer
				// document's latest point.
				context.document.Points[context.document.Points.Count - 1].Extent.Merge(startSpec.Value);
			}

			var stage = context.document.currentStage;
			// Cross metrics for the stage begin with the before margin, then the Extent copy is
			// taken, and then the content's after size is added to Current.
			stage.crossInner = stage.crossOuter = new MetricNode();
			stage.crossInner.Add(Offsets.margins[Edges.Before].Content, true);
			stage.Extent = new MetricNode(stage.crossInner, false);
			stage.Current.Add(Offsets.content.GetSize(Edges.After), false);

			if (position.Items.Count == 0)
			{
				position.AssignFrom(limit);
			}

			// MarkOverflowPoints is always called, because it is evaluated first in the condition.
			if (Parent.MarkOverflowPoints(stage.Parent, context) || position.IsFinished)
			{
				if (context.document.Stop)
				{
					return ArrangeResult.Overflow | ArrangeResult.Handled;
				}
			}

			if (position.IsFinished)
			{
				return ArrangeResult.Stop | ArrangeResult.Handled;
			}

			return ArrangeResult.Completed | ArrangeResult.Handled;
		}

		/// <summary>
		/// Dispatches by mode. Any mode other than Format, MinWidth or MaxWidth throws
		/// ArgumentException.
		/// </summary>
		public virtual ArrangeResult Layout([Buffer] ContextState context, [Buffer] LineContentPosition position, [Include] LineContentPosition limit)
		{
			switch (context.mode)
			{
			case WidthMode.Format:
				return LayoutFormat(context, position, limit);
			case WidthMode.MinWidth:
			case WidthMode.MaxWidth:
				return LayoutWidth(context, position, limit);
			default:
				throw new ArgumentException("Unknown FormatAction");
			}
		}

		/// <summary>
		/// The value is passed to the BorderLines2 that RenderPage creates. The base class returns
		/// false.
		/// </summary>
		protected virtual bool IsPaintingEnabled()
		{
			return false;
		}

		/// <summary>
		/// Outside preliminary passes, creates and stores new border lines and disables the
		/// renderer source. It then processes each child at the origin along this box's axis, and
		/// finally paints the lines shifted by the start offset.
		/// </summary>
		private void RenderPage()
		{
			BorderLines2 lines = null;
			if (!Options.IsPreliminary)
			{
				lines = new BorderLines2(IsPaintingEnabled());

				SetData(DataKeys.BorderLines, lines);

				Options.Renderer.Source.enabled = false;
			}

			foreach (LayoutBox box in children)
			{
				box.Process(Origin, Direction.Create(0, Edges.Axis));
			}

			if (!Options.IsPreliminary)
			{
				lines.Paint(Publisher.Source, Origin + Measure.FromSide(Edges.Start, Offsets[Edges.Start]), Edges);
			}
		}

		/// <summary>
		/// Valid only for Page-kind boxes; any other kind throws before the children are cast.
		/// </summary>
		[Buffer]
		public PageLayout2 PageView
		{
			get
			{
				if (Style.Kind != global::Dalronia.Formatting.Layout.ContentKind.Page)
				{
					throw new InvalidOperationException("Current area is not page.");
				}
				return (PageLayout2)(object)children;
			}
		}
	}
}
