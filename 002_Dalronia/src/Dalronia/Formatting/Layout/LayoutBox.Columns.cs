/*
 * Lays out boxes in a few ways. Arrange2 handles terminal content: deferred content has its bounds
 * recorded in maps stored on the owning box, and other content is arranged against a fresh Solver
 * that is then measured. LayoutAligned wraps DispatchLayout2 and pads the result along the flow
 * axis with spacer nodes. CreateLayoutInfo fills the columns returned by Options.GetLineBreaks and
 * repeats its passes while a column box reports changed bounds. Data keys such as DeferredBounds,
 * BoundsChanged and SpecialContentBounds carry results from child boxes back into ColumnData and
 * on into the next pass, and BalanceColumns reruns CreateLayoutInfo with a rising ExplicitHeight.
 */
namespace Dalronia.Formatting.Layout
{
	using Sides = Dalronia.SideHelper;
	using System;
	using System.Collections.Generic;

	using Dalronia.Collections;
	using Dalronia.Formatting.Contents;
	using Dalronia.Formatting.Contents.Positions;
	using Dalronia.Text;

	using Dalronia.Formatting;


	using WidthMode = Dalronia.Formatting.FormatOption;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
	internal partial class LayoutBox: FormatNode.AreaBase
	{
		/// <summary>
		/// Stores the options from CreateOptions as Constraint and clears context.text before
		/// branching on Style.IsDeferred. Both branches end by appending this box to the owner's
		/// Boxes list.
		/// </summary>
		public ArrangeResult Arrange2(ContextState context, ContentPosition start, ContentPosition end) {
			if(context.mode!=WidthMode.Format) {
				// Outside Format mode the content is consumed without any layout, so the caller
				// sees start already moved to end.
				start.MoveTo(end);
				return ArrangeResult.Stop;
			}

			Solver outerSolver = context.document;
			LayoutBox.BoxConstraint constraint = CreateOptions(context);
			Constraint = constraint;
			context.text = null;
			constraint.Context = context;
			ArrangeResult result;

			if(Style.IsDeferred) {
				ArrangeContent(context);
				ComputeBounds(constraint);
				// Bounds for this content are stored per owner under its Content2.Id, and the map
				// is created on first use.
				BoundsMap<EdgeValues> bounds = constraint.Owner.GetData<BoundsMap<EdgeValues>>(DataKeys.DeferredBounds, null);
				if(bounds==null) {
					bounds = new BoundsMap<EdgeValues>();
					constraint.Owner.SetData(DataKeys.DeferredBounds, bounds);
				}
				// Holds bounds from an earlier pass; CreateLayoutInfo sets this key on column
				// boxes from the previous pass's Extents.
				BoundsMap<EdgeValues> spanned = constraint.Owner.GetData<BoundsMap<EdgeValues>>(DataKeys.PreviousDeferredBounds, null);
				EdgeValues limits = constraint.Bounds;
				Side[] sides = new Side[] { constraint.Owner.Edges.Before, constraint.Owner.Edges.Start, constraint.Owner.Edges.End };
				// Each of the Before, Start and End sides is tested as a bit flag against
				// ActiveLayer, and a side whose bit is clear is given no limit (+infinity).
				foreach(Side side in sides) {
					if(((int)constraint.ActiveLayer & (int)side)==0) {
						limits[side] = double.PositiveInfinity;
					}
				}

				EdgeValues previous = null;
				if(spanned!=null) {
					spanned.TryGetValue(Content2.Id, out previous);
				}
				bool changed = false;
				// On a first pass a change is reported if the owner is an Ancestor box, or if the
				// document's path length is greater than the negated Before bound.
				if(previous==null) {
					if(constraint.Owner.Style.Kind==Dalronia.Formatting.Layout.ContentKind.Ancestor) {
						changed = true;
					}
					if(context.document.GetPathLength(-1d) > -constraint.Bounds[constraint.Owner.Edges.Before]) {
						changed = true;
					}
				} else if(!SameValue(constraint.Bounds[constraint.Owner.Edges.Start], previous[constraint.Owner.Edges.Start])
					|| !SameValue(constraint.Bounds[constraint.Owner.Edges.End], previous[constraint.Owner.Edges.End])
					|| constraint.Bounds[constraint.Owner.Edges.Before] > previous[constraint.Owner.Edges.Before]) {
					changed = true;
				}
				if(changed) {
					// CreateLayoutInfo reads BoundsChanged on its column boxes to decide whether
					// to run another pass.
					constraint.Owner.SetData(DataKeys.BoundsChanged, true);
				}
				bounds[Content2.Id] = constraint.Bounds;

				// Special content also records its bounds on the nearest Ancestor box. If that box
				// has no Shifts yet, which CreateLayoutInfo only sets from the second pass on, the
				// container is flagged for another pass.
				if(Options.IsSpecial(Content2)) {
					LayoutBox ancestor = GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor);
					BoundsMap<EdgeValues> cells = ancestor.GetData<BoundsMap<EdgeValues>>(DataKeys.Shifts, null);
					BoundsMap<EdgeValues> placed = ancestor.GetData<BoundsMap<EdgeValues>>(DataKeys.SpecialContentBounds, null);
					if(placed==null) {
						placed = new BoundsMap<EdgeValues>();
						ancestor.SetData(DataKeys.SpecialContentBounds, placed);
					}
					placed[Content2.Id] = constraint.Bounds;
					if(cells==null) {
						Container.SetData(DataKeys.BoundsChanged, true);
					}
				}
				result = ArrangeResult.Stop|ArrangeResult.Handled;
			} else {
				// The available area comes from the parent's content offsets when the parent
				// accepts children, and otherwise from the owner's.
				EdgeValues area = Parent.Style.AcceptsChildren ? Parent.Offsets.content.Clone() : constraint.Owner.Offsets.content.Clone();
				constraint.Offset = GetLeadingSpace(context);
				// A NaN End constraint is filled from the MaxWidth measurement, plus the content
				// size along End, minus the margin box size along End.
				if(double.IsNaN(Constraints[Edges.End].Value)) {
					Constraints[Edges.End].Value = MeasureExtent(WidthMode.MaxWidth, false, context.previousElement.GetSize(Edges.End)) + Offsets.content.GetSize(Edges.End) - Offsets.MarginBox.GetSize(Edges.End);
				}
				context = context.Clone(false);
				context.previousElement = context.Reference = area.Clone();
				context.currentElement = context.previousElement.Clone();
				// The cloned context gets a new Solver with unlimited extent, so the nested
				// Arrange never writes into the outer solver.
				constraint.ActivePipeline = context.document = new Solver(double.PositiveInfinity, false);
				result = Arrange(context, start, end);
				context.document.Settle(0d);
				// A NaN After offset is derived from the root stage's content length minus the
				// Before offset.
				if(double.IsNaN(Offsets[Edges.After])) {
					Offsets[Edges.After] = context.document.RootStage.Content[false, false].GetLength(-1d) - Offsets[Edges.Before];
				}
				Place(ExtraSpacing, Offsets[Edges.Before], Offsets[Edges.After], Edges.After, -1d);
				if(!IsDeferred) {
					Flags[Edges.Before] = true;
					ResolveSpans();
				}

				double lead;
				// When this box's After side matches the owner's, the lead is taken from the root
				// stage's Before length; otherwise it comes from the Before offset and margin
				// along the owner's Before side.
				if(Edges.After==constraint.Owner.Edges.After) {
					lead = context.document.RootStage.Get(Edges.Before, false).GetLength();
				} else {
					lead = -Offsets[constraint.Owner.Edges.Before] + Offsets.MarginBox[constraint.Owner.Edges.Before];
				}
				// Worked example: leading space 2, outer path length 10 and lead 3 give Offset 15,
				// so the Before bound below is 3 - 15 = -12.
				constraint.Offset += outerSolver.GetPathLength(0d) + lead;
				double extent = constraint.Offset + Offsets.ContentBox[constraint.Owner.Edges.Before] + Offsets.MarginBox[constraint.Owner.Edges.After];
				constraint.Bounds = EdgeValues.Create(
					constraint.Owner.Edges,
					-constraint.Offset + lead,
					extent,
					Offsets.MarginBox[constraint.Owner.Edges.Start],
					Offsets.MarginBox[constraint.Owner.Edges.End]);

				// The extent is raised on the nearest frame above the parent that is neither
				// positioned nor flagged IsHandled. It only ever grows because of Math.Max.
				LayoutBox frame = Parent.Parent;
				while(frame.Style.Positioned || frame.Content2!=null && frame.Content2.Style.IsHandled) {
					frame = frame.Parent;
				}
				frame.Extent = Math.Max(frame.Extent, extent);
			}

			// The list is created on first use. Each call appends this box again, so arranging the
			// same box twice lists it twice.
			if(constraint.Owner.Boxes==null) {
				constraint.Owner.Boxes = new List<LayoutBox>();
			}
			constraint.Owner.Boxes.Add(this);
			return result;
		}

		public virtual BorderSettings CreateRenderer() { return null; }


		/// <summary>
		/// Before is the margin box's Before minus the owner's Before offset, and After is the
		/// margin box's After plus that same offset. For example, margins 4 and 6 with an owner
		/// offset of 10 give -6 and 16.
		/// </summary>
		protected virtual void ComputeBounds(LayoutBox.BoxConstraint constraint) {
			LayoutBox c = constraint.Owner;
			constraint.Bounds=EdgeValues.Create(
				c.Edges, 
				Offsets.MarginBox[c.Edges.Before]-c.Offsets[c.Edges.Before],
				Offsets.MarginBox[c.Edges.After]+c.Offsets[c.Edges.Before],
				Offsets.MarginBox[c.Edges.Start],
				Offsets.MarginBox[c.Edges.End]);
		}

		/// <summary>
		/// Returns 0 unless the boxes overlap both ways along Start/End and the sum first.After +
		/// second.Before is positive, and unless second.After + first.Before plus the tolerance is
		/// positive. Otherwise it returns that sum; for example, first.After 5 and second.Before 3
		/// give 8.
		/// </summary>
		protected double OverlapWidth(EdgeValues first, EdgeValues second, Direction direction, double tolerance) {
			if(first[direction.Start]+second[direction.End]<=0d || second[direction.Start]+first[direction.End]<=0d) return 0d;
			double a = first[direction.After] + second[direction.Before];
			if(a<=0d) return 0d;
			if(second[direction.After] + first[direction.Before] + tolerance <= 0d) return 0d;
			return a;
		}

		[Dalronia.CodeMarkers.Untracked]
		protected virtual Alignment Align {
			get {
				return GetData<Alignment>(DataKeys.BoxAlignment, null);
			}
			set {
				this.SetData(DataKeys.BoxAlignment, value);
			}
		}

		/// <summary>
		/// Only Container boxes get their width limits applied to Constraints; every other
		/// positioned kind passes through unchanged.
		/// </summary>
		protected virtual void PrepareEdges([Dalronia.CodeMarkers.Tracked] ContextState context) {
			if(Style.Positioned==false) {
				throw new InvalidOperationException();
			}

			switch(Style.Kind) {
				case Dalronia.Formatting.Layout.ContentKind.Container:
					ApplyWidthLimits(Constraints);
					break;
			}
		}

		/// <summary>
		/// The default of -1 makes LayoutAligned skip all padding.
		/// </summary>
		protected virtual int GetDisplayAlign2() { return -1; }


		/// <summary>
		/// Records BaseOffset, and treats the box as deferred when start is not at the beginning.
		/// Points from index b onward belong to this layout.
		/// </summary>
		public ArrangeResult LayoutAligned([Dalronia.CodeMarkers.Tracked] ContextState context, [Dalronia.CodeMarkers.Tracked] ContentPosition start, [Dalronia.CodeMarkers.Untracked] ContentPosition end) {
			if(Style.Positioned==false) {
				throw new InvalidOperationException();
			}

			BaseOffset=start.Offset;
			IsDeferred=(start.IsAtStart==false);
			int b = context.document.Points.Count;
			Side axisRef = context.document.RootStage.FlowSide;
			// The node runs along Edges.End when End lies on the flow axis, either equal or
			// opposite; otherwise it runs along the flow side.
			FormatNode box = context.document.Begin(this, (Edges.End!=axisRef && Sides.IsOpposite(Edges.End, axisRef)==false) ? axisRef : Edges.End);
			PrepareEdges(context);

			bool last__ = context.document.Suspended;

			IMutableSideValues<Interval> tableMin = Constraints;
			int displayAlign = GetDisplayAlign2();
			// Padding is dropped when the axis constraint is NaN, when End is not on the flow
			// axis, or when no display alignment is given.
			if(tableMin[axisRef].IsNaN || (Edges.End!=axisRef && Sides.IsOpposite(Edges.End, axisRef)==false) || displayAlign==-1) {
				tableMin=null;
			}
			if(tableMin!=null) {
				context.document.Suspended=true;
				box.GetWritable(axisRef, true).Prepend(0d);
				box.GetWritable(axisRef, false).Prepend(0d);
				box.GetWritable(Sides.Opposite(axisRef), true).Prepend(0d);
				box.GetWritable(Sides.Opposite(axisRef), false).Prepend(0d);
			}

			ArrangeResult result = DispatchLayout2(context, start, end);
			IsReversed = start.IsAtEnd;

			if(tableMin!=null) {
				// The measured length is clamped to [min, max] minus BaseOffset, and an explicit
				// Value overrides the clamp. For example, actual 30, min 50, max 80 and BaseOffset
				// 10 give a goal of 40.
				double actual = context.document.currentStage.Content[false, false].GetLength();
				double goal = actual;
				if(goal<tableMin[axisRef].min-BaseOffset) goal=tableMin[axisRef].min-BaseOffset;
				if(goal>tableMin[axisRef].max-BaseOffset) goal=tableMin[axisRef].max-BaseOffset;
				if(!double.IsNaN(tableMin[axisRef].Value-BaseOffset)) goal=tableMin[axisRef].Value-BaseOffset;

				// max-width constraint
				if(actual>goal) for(int i=b; i<context.document.Points.Count; i++) context.document.Points[i].Extent.Disabled=true;

				// When the max clamp applies, needed is negative, so the spacers below shrink the
				// box.
				double needed = goal-actual;
				double margin1 = double.NaN;
				double margin2 = double.NaN;
				// 0 puts all the space after, 1 splits it in half on both sides, and 2 puts it all
				// before. For example, needed 10 with 1 gives 5 and 5; any other value throws.
				switch(displayAlign) {
				case 0:
					margin2=needed;
					break;
				case 1:
					margin1=margin2=needed/2d;
					break;
				case 2:
					margin1=needed;
					break;
				default:
					throw new InvalidOperationException("Invalid display align");
				}

				// The leading spacer is inserted at index 0, so the loop starts at 1 and shifts
				// the Preceding of each original child by margin1.
				if(!double.IsNaN(margin1)) {
					FormatNode spaceBox = new FormatNode(null, box, Edges.End);
					spaceBox.Content.Add(margin1);
					spaceBox.Total.Add(margin1);
					box.Children.Insert(0, spaceBox);
					box.Content.Prepend(margin1);
					for(int i=1; i<box.Children.Count; i++) box.Children[i].Preceding.Prepend(margin1);
				}
				if(!double.IsNaN(margin2)) {
					FormatNode spaceBox = new FormatNode(null, box, Edges.End);
					spaceBox.Content.Add(margin2);
					spaceBox.Total.Add(margin2);
					box.Add(spaceBox);
					box.Content.Add(margin2);
				}
				context.document.Suspended = last__;
				
				// A document that has stopped turns the result into Overflow, even when the
				// content itself finished.
				if(context.document.Stop) result = ArrangeResult.Overflow|ArrangeResult.Handled;
			}

			context.document.End(this);
			return result;
		}

		/// <summary>
		/// Casts the positions to the subtype that each kind expects, so a position of the wrong
		/// type throws InvalidCastException. Unlisted kinds throw InvalidOperationException.
		/// </summary>
		protected virtual ArrangeResult DispatchLayout2([Dalronia.CodeMarkers.Tracked] ContextState context, [Dalronia.CodeMarkers.Tracked] ContentPosition start, [Dalronia.CodeMarkers.Untracked] ContentPosition end) {
			if(Style.Positioned==false) {
				throw new InvalidOperationException();
			}

			switch(Style.Kind) {
			case Dalronia.Formatting.Layout.ContentKind.Container:
				return Arrange(context, (ContainerPosition)start, (ContainerPosition)end);
			case Dalronia.Formatting.Layout.ContentKind.Image:
				return LayoutBlock(context, (LeafContentPosition)start, (LeafContentPosition)end);
			case Dalronia.Formatting.Layout.ContentKind.Text:
				return Dispatch(context, (TextContentPosition)start, (TextContentPosition)end);
			case Dalronia.Formatting.Layout.ContentKind.Tab:
				return ArrangeAligned(context, (LeafContentPosition)start, (LeafContentPosition)end);
			case Dalronia.Formatting.Layout.ContentKind.Group:
				return LayoutChildren(context, (ContainerPosition)start, (ContainerPosition)end, true);
			default:
				throw new InvalidOperationException();
			}
		}

		[Dalronia.CodeMarkers.Tracked]
		protected internal virtual LayoutBox CreateSegmentFor([Dalronia.CodeMarkers.Tracked] SplitRequest request) {
			// Inline boxes are split before the Positioned check, so they don't have to be
			// positioned.
			if(Style.Kind==Dalronia.Formatting.Layout.ContentKind.Inline) return SplitAt(request);
			if(Style.Positioned==false) {
				throw new InvalidOperationException();
			}
			LayoutBox result;
			switch(Style.Kind) {
			case Dalronia.Formatting.Layout.ContentKind.Text:
				result = Fork(request);
				break;
			case Dalronia.Formatting.Layout.ContentKind.Group:
				result=SplitAt(request);
				break;
			default:
				throw new InvalidOperationException();
			}

			// The new segment starts after this one, so its base advances by this box's content
			// size along the parent's End.
			result.BaseOffset=this.BaseOffset+Offsets.content.GetSize(Parent.Edges.End);

			return result;
		}


		public virtual void OnBeginRender(Alignment alignment, Dalronia.Text.TextLine line) {
		}

		public virtual void OnEndRender(Alignment alignment, Dalronia.Text.TextLine line) {
		}

		/// <summary>
		/// Walks down through Inline and Group boxes and appends each box after its descendants
		/// when its content has a style node, giving a post-order list.
		/// </summary>
		protected void CollectContentBoxes(List<LayoutBox> boxes) {
			switch(Style.Kind) {
			case Dalronia.Formatting.Layout.ContentKind.Inline:
			case Dalronia.Formatting.Layout.ContentKind.Group:
				foreach(LayoutBox child in children) child.CollectContentBoxes(boxes);
				break;
			}

			if(Content2!=null && Content2.Style.Node!=null) {
				boxes.Add(this);
			}
		}

		/// <summary>
		/// Only terminal styles can be formatted here; every other style throws.
		/// </summary>
		public ArrangeResult Format(ContextState context, ContentPosition start, ContentPosition end) {
			if(Style.IsTerminal) {
				return Arrange2(context, start, end);
			}

			throw new InvalidOperationException();
		}

		private void AddPendingContent(ContextState context) {
			Contents.Fo.ContentElement header = (Contents.Fo.ContentElement)Content2.Style.Node;
			if(header==null) return;

			// A stored SourcePosition resumes earlier content; without one, layout starts at the
			// header's first position.
			ContentPosition areas = GetData<ContentPosition>(DataKeys.SourcePosition, null);
			if(areas==null) {
				areas = header.GetPosition(null, context);
			}

			LayoutBox childBox = areas.CreateBox(this, context);
			childBox.Format(context, areas, null);
			// Special headers attach to the nearest Ancestor box and record their Id in the
			// grandparent's ContainedIds list, which is created on first use.
			LayoutBox pc = Options.IsSpecial(header) ? GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor) : this;

			if(Options.IsSpecial(header)) {
				if(Parent.Parent.GetData<List<int>>(DataKeys.ContainedIds, null)==null) {
					Parent.Parent.SetData(DataKeys.ContainedIds, new List<int>());
				}
				Parent.Parent.GetData<List<int>>(DataKeys.ContainedIds, null).Add(header.Id);
			}
			pc.Children.Add(childBox);
		}

		/// <summary>
		/// Null until CreateLayoutInfo has run, and throws InvalidCastException if CachedData holds
		/// another type.
		/// </summary>
		public ColumnData ExtraColumnData { get { return (ColumnData)CachedData; } }

		protected virtual ArrangeResult CreateLayoutInfo([Dalronia.CodeMarkers.Tracked] PositionInfo start, [Dalronia.CodeMarkers.Untracked] PositionInfo end) 
		{ 
			// With a null solver, each column gets its own Solver.
			return CreateLayoutInfo(start, end, null); 
		}
		protected virtual ArrangeResult CreateLayoutInfo([Dalronia.CodeMarkers.Tracked] PositionInfo start, [Dalronia.CodeMarkers.Untracked] PositionInfo end, Solver solver) {
			if(Style.Kind!=Dalronia.Formatting.Layout.ContentKind.Cell) {
				throw new InvalidOperationException();
			}
			// The snapshot lets each later pass rewind start to the same place.
			PositionInfo restart = (PositionInfo)start.Clone();
			ColumnData data = (ColumnData)CachedData;

			// The first call creates ColumnData, copies the parent's content box and keeps Start2,
			// from which BalanceColumns restarts.
			if(data==null) {
				CachedData=data=new ColumnData();
				Offsets.ContentBox=Parent.Offsets.content.Clone();
				data.Start2=(PositionInfo)start.Clone();
			}
			// The columns are recomputed on every call, and an empty list throws.
			data.Columns=Options.GetLineBreaks(this, start);
			if(data.Columns.Count==0) throw new InvalidOperationException("0 columns!");

			int l = 0;
			bool fetch;
			ArrangeResult result = ArrangeResult.Stop|ArrangeResult.Handled;

			// Each pass lays out every column. Another pass runs only while fetch is set, and l <
			// 6 caps the passes at six.
			do {
				fetch=false;

				// Later passes rewind start and clear the children built by the previous pass.
				if(l>0) {
					start.MoveTo(restart);
					Children.Items.Clear();
				}
				result = ArrangeResult.Stop|ArrangeResult.Handled;
				for(int j=0; j<data.Columns.Count; j++) {
					if(start.HasContentAhead(end)==false) break;

					ContextState columnContext = new ContextState {mode=WidthMode.Format};

					EdgeValues reservation = Parent.Offsets.content.Clone();

					// The alias points at reservation itself, so subtracting the column's Left
					// shifts reservation's Start edge; End then becomes Right minus that shifted
					// Start.
					EdgeValues rightPositionBlockReservation=reservation;
					rightPositionBlockReservation[Edges.Start]=rightPositionBlockReservation[Edges.Start]-data.Columns[j].Left;

					reservation[Edges.End]=data.Columns[j].Right-reservation[Edges.Start];
					// The same aliasing applies: Before is reduced by the measure of the parent's
					// render document, and an explicit height then sets After to that height minus
					// Before.
					EdgeValues leftHeightBlockReservation=reservation;
					leftHeightBlockReservation[Edges.Before]=leftHeightBlockReservation[Edges.Before]-Parent.RenderContextOwner.Context.document.Measure(0d);	// space above base
					if(data.ExplicitHeight!=null) reservation[Edges.After]=data.ExplicitHeight.Value-reservation[Edges.Before];	// height limitation

					columnContext.Reference=columnContext.previousElement=reservation.Clone();

					columnContext.currentElement=reservation.Clone();

					// A passed solver is shared by all columns; otherwise each column gets one
					// sized to the reservation's After extent, suspended if start is locked.
					columnContext.document = solver ?? new Solver(reservation.GetSize(Edges.After), false) {Suspended=start.IsLocked, Locked=Container.CanBreak};
					
					data.Columns[j].Stream = columnContext.document;

					// From the second pass on, each column box is seeded with the bounds, cells
					// and extent rows recorded for the same column in the previous pass.
					LayoutBox childBox = Options.LayoutBox(Content2, this, columnContext, start, Dalronia.Formatting.Layout.ContentKind.Ancestor);
					if(l>0 && data.Columns[j].Extents!=null) childBox.SetData(DataKeys.PreviousDeferredBounds, data.Columns[j].Extents);
					if(l>0 && data.Columns[j].Cells!=null) childBox.SetData(DataKeys.Shifts, data.Columns[j].Cells);
					childBox.SetData(DataKeys.DeferredContent, start.Snapshots);
					if(l>0 && data.Columns[j].ExtentRows!=null) childBox.SetData(DataKeys.ExtentRows, data.Columns[j].ExtentRows);

					// From the second column on, the previous column's Footers are copied into
					// this column's Footers and into the box's PreviousDeferredBounds, and they
					// override entries with the same key.
					if(j>0) {
						var inheritedRowSpans = new Dalronia.Collections.BoundsMap<EdgeValues>();
						if(data.Columns[j-1].Footers!=null) foreach(int idx in data.Columns[j-1].Footers.Keys) inheritedRowSpans.Add(idx, data.Columns[j-1].Footers[idx]);
						if(inheritedRowSpans.Count!=0) {
							if(data.Columns[j].Footers!=null) {
								foreach(int key in inheritedRowSpans.Keys) data.Columns[j].Footers.Set(key, inheritedRowSpans[key]);
							} else {
								data.Columns[j].Footers = inheritedRowSpans;
							}

							var selfRows = childBox.GetData<Dalronia.Collections.BoundsMap<EdgeValues>>(DataKeys.PreviousDeferredBounds, null);
							if(selfRows!=null) {
								foreach(int key in inheritedRowSpans.Keys) selfRows.Set(key, inheritedRowSpans[key]);
								childBox.SetData(DataKeys.PreviousDeferredBounds, selfRows);
							} else {
								childBox.SetData(DataKeys.PreviousDeferredBounds, inheritedRowSpans);
							}
						}

					}

					childBox.Offsets.ContentBox = reservation;

					Children.Add(childBox);
					columnContext.document.Begin(childBox, Edges.After);
					childBox.ReplayDeferred(columnContext);

					ArrangeResult pageBreakInTable = childBox.LayoutChildren(columnContext, start, end, false);

					columnContext.document.End(childBox);

					// Any change in a column's deferred bounds marks the whole pass for a rerun.
					if(childBox.GetData<bool>(DataKeys.BoundsChanged, false)) {
						fetch=true;
					}

					data.Columns[j].Extents = childBox.GetData<Dalronia.Collections.BoundsMap<EdgeValues>>(DataKeys.DeferredBounds, null);
					if(j==0) data.Columns[j].Footers=data.Columns[j].Extents;

					data.Columns[j].Cells = childBox.GetData<Dalronia.Collections.BoundsMap<EdgeValues>>(DataKeys.SpecialContentBounds, null);

					data.Columns[j].ExtentRows = childBox.GetData<Dalronia.Collections.BoundsMap<Dalronia.Collections.BoundsMap<EdgeValues>>>(DataKeys.ExtentRows, null);

					// A previously spanning id with no bounds recorded in this pass also forces a
					// rerun.
					var rowSpanning = childBox.GetData<Dalronia.Collections.BoundsMap<EdgeValues>>(DataKeys.PreviousDeferredBounds, null);
					if(rowSpanning!=null) {
						foreach(int ind in rowSpanning.Keys) {
							if(data.Columns[j].Extents==null || !data.Columns[j].Extents.ContainsKey(ind)) {
								fetch=true;
							}
						}
					}

					// Overflow, Retry or a completed document means this column is full, so the
					// next lane is chosen as the point to continue from.
					if((pageBreakInTable&(ArrangeResult.Overflow|ArrangeResult.Retry))!=0 || (columnContext.document.Complete)) {
						LayoutBox spanningBlock = columnContext.document.SelectNextLane();
						if(spanningBlock!=null) {
							start.ChildPosition = spanningBlock.Children.Items[0].CreatePosition(columnContext);
							start.Index = start.Children.IndexOf(start.ChildPosition.Element);
							// A deferred first child leaves ChildPosition null, although Index
							// still points at its element.
							if(spanningBlock.Children.Items[0].IsDeferred) {
								start.ChildPosition=null;
							}
						}
						// Runs backwards so that RemoveAt does not shift children that have not
						// been visited yet; special children that are contained in the spanning
						// block are removed.
						for(int i=childBox.Children.Count-1; i>=0; --i) {
							if(childBox.Children[i].Options.IsSpecial(childBox.Children[i].Content2)) {
								var oc = spanningBlock!=null ? spanningBlock.FindContaining(childBox.Children[i]) : null;
								if(oc!=null) {
									childBox.Children.Items.RemoveAt(i);
								}
							}
						}

						double contentsLeft = columnContext.document.ApplyPlacements(start, columnContext.document.Target);
						// Width only grows through Max, so it keeps the widest column seen across
						// passes.
						data.Width = System.Math.Max(data.Width, contentsLeft);//closest value proposal.


						if(spanningBlock!=null || columnContext.document.Complete) {
							bool cont = false;
							// Flag values 7 and 8 force a page break when the container can break
							// or wrap respectively. Values 7, 8 and 6 all end the column loop with
							// Retry.
							switch(columnContext.document.activeExtent.Flags) {
							case 7:
								if(Container.CanBreak) {
									start.ForcePageBreak=true;
								}
								cont = true;
								break;
							case 8:
								if(Container.CanWrap) {
									start.ForcePageBreak=true;
								}
								cont = true;
								break;
							case 6:
								cont = true;
								break;
							}
							data.Width = System.Math.Max(data.Width, columnContext.document.RootStage.Total[true, true].GetLength(-1d));
							if(cont) {
								result = ArrangeResult.Retry|ArrangeResult.Handled;
								break;
							}
							// If the last column is still full, the content overflows this cell.
							if(j==data.Columns.Count-1) {
								result = ArrangeResult.Overflow|ArrangeResult.Handled;
								break;
							}
						} else {
							data.Width = System.Math.Max(data.Width, columnContext.document.RootStage.Total[true, true].GetLength(-1d));
						}
					} else {
						data.Width = System.Math.Max(data.Width, columnContext.document.ApplyPlacements(start, columnContext.document.Target));//closest value proposal.
						data.Width = System.Math.Max(data.Width, columnContext.document.RootStage.Total[true, true].GetLength(-1d));
					}

					// A Stop bit from the child ends the column loop early.
					if((pageBreakInTable&ArrangeResult.Stop)!=0) {
						break;
					}
				}
				++l;
			} while(fetch && l<6);


			return result;
		}

		/// <summary>
		/// Runs at most once per ColumnData because of IsFixed, and does nothing for a single
		/// column.
		/// </summary>
		private void BalanceColumns(ContextState context) {
			ColumnData data = (ColumnData)CachedData;
			if(data.IsFixed || data.Columns.Count==1) {
				return;
			}
			data.IsFixed=true;

			double r = 0d;
			double n = 0d;
			// r weights each column's stream height by its Right value, and n sums the Right
			// values, so ar is a weighted average height.
			foreach(Column column in data.Columns) {
				if(column.Stream!=null) r+=column.Right*column.Stream.Measure(-1d);
				n+=column.Right;
			}

			double ar = r / n;

			double al = 0.05*ar;
			PositionInfo restart = data.Start2;
			// Balancing only runs when the 5% step is positive and the averaged height plus that
			// step is still below the widest column; otherwise the first layout is kept (a zero
			// step would never raise the height, so the loop below would not end). Example:
			// columns Right 100 and 300 with stream heights 40 and 20 give r = 100*40 + 300*20 =
			// 10000, n = 400, ar = 25, al = 1.25, so balancing runs only if data.Width exceeds
			// 26.25.
			if(al>0d && ar+al<data.Width) {
				// Each attempt clears the children and sets ExplicitHeight to ar - al. The frame's
				// alignment is swapped in for the attempt and then restored. The height rises by
				// al until nothing overflows; with ar 25 and al 1.25 the attempts try 23.75, 25,
				// 26.25 and so on.
				while(true) {
					Children.Items.Clear();
					data.Width = 0d;
					data.ExplicitHeight=(ar-al);
					PositionInfo position = (PositionInfo)restart.Clone();
					ContentGroups g = GetParent(Dalronia.Formatting.Layout.ContentKind.Frame).RenderContextOwner.Alignment;
					GetParent(Dalronia.Formatting.Layout.ContentKind.Frame).RenderContextOwner.Alignment = position.Groups;

					ArrangeResult layoutResult = CreateLayoutInfo(position, null);

					GetParent(Dalronia.Formatting.Layout.ContentKind.Frame).RenderContextOwner.Alignment = g;
					
					if((layoutResult&ArrangeResult.Overflow)==0) break;
					ar+=al;//increase a bit when too large
				}
			}
		}


		/// <summary>
		/// The default is false, so spacing is kept unless a subclass overrides this.
		/// </summary>
		protected virtual bool ShouldSkipSpacing() { return false; }
	}
}
