/*
 * Abstract base for a container layout area that keeps its child areas in an untyped list and
 * serves as their AlignmentContext. Format drives one layout pass. Begin folds the leading spacing
 * and border into the LayoutState and sets Offset, then each child is created from the cursor,
 * formatted and placed, and End turns the remaining trailing space into this area's edges and
 * extents. Layout and OnPaintPass later walk the block children forward or backward, merging their
 * edge spaces into a SpaceSpecifier and stopping at the first child whose Adjust returns false.
 * FillLevels and GetLevelHeight make a further walk that collapses edge spaces and assigns child
 * offsets. The fields offsets, borders, startSide and endSide are read and written by all of these
 * passes.
 */
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;

namespace Dalronia.Xml.FO.Flow.Iterators
{
    using AreaKind = Dalronia.Xml.PropertyName;
	/// <summary>
	/// Subclasses supply Display and may override the virtual defaults below; here Offset and
	/// ChildCount return 0, IsDirty returns false, IsPositioned, CanBreak and CanStretch return
	/// true, and their setters ignore writes.
	/// </summary>
	internal abstract class ContainerAreaBase : AreaBase, AlignmentContext
	{
		/// <summary>
		/// Its BlockProgression decides in every pass whether children run along or across the
		/// parent's flow, and its FlowRange is the base for position shifts.
		/// </summary>
		protected AlignmentContext parent;
		/// <summary>
		/// Rotated by ChildCount to give the children's orientation, and returned as
		/// BlockProgression.
		/// </summary>
		protected Orientation writingMode;
		/// <summary>
		/// Per-side edge dimensions whose Space values collapse with neighbouring spaces; exposed
		/// as Edges.
		/// </summary>
		protected BoxEdges borders;
		protected BlockProperties tracker;
		/// <summary>
		/// Per-side extents of this area, plus the resolved spacing and lengths and the derived
		/// boxes (outer, padded, border, final).
		/// </summary>
		protected Placement offsets;
		protected FoElement element;
		/// <summary>
		/// Copies of the edge spaces taken in Begin, before End or OnPaintPass may rewrite borders.
		/// </summary>
		protected FuzzyNumber startLength;
		protected FuzzyNumber endLength;
		/// <summary>
		/// Indices used for the leading and trailing side in offsets, borders and every child's
		/// Edges.
		/// </summary>
		protected SideKind startSide;
		protected SideKind endSide;
		/// <summary>
		/// Backing value for Clear, which a parent's GetLevelHeight adds to this area's offset.
		/// </summary>
		protected double clearValue;

		public abstract AreaKind Display { get; }

		/// <summary>
		/// Holds arbitrary objects; the passes below skip any entry that is not an AreaBase or
		/// whose Behavior is not a block.
		/// </summary>
		protected ArrayList children = new ArrayList();

		public ContainerAreaBase(AlignmentContext parentArea, FoElement foElement, FoDocumentRenderer documentRenderer)
		{
			parent = parentArea;
			element = foElement;
			tracker = new BlockProperties(this, documentRenderer);
		}

		/// <summary>
		/// Extra distance added after the computed position when the parent places this area in
		/// GetLevelHeight.
		/// </summary>
		public virtual double Clear
		{
			get
			{
				return clearValue;
			}
			set
			{
				clearValue = value;
			}
		}


		/// <summary>
		/// Writes into value a position measured from where this area's spacing began. Leading
		/// (forward) or trailing (backward) spacing goes into a copy of space, keep rules are
		/// applied to bounds, and then block children are laid out in turn. If every child passes
		/// Adjust, value is rebuilt from the merged space; otherwise it comes from nextHeight,
		/// which the last child's Layout wrote.
		/// </summary>
		public virtual void Layout(SpaceSpecifier space, ref FloatBounds bounds, bool applyKeeps, ref double value, bool forward, LayoutState state)
		{
			// Working is replaced by a new specifier before its Add changes, so the adjustment
			// does not go into the one the caller passed in.
			state = state.Clone();
			state.Working = new SpaceSpecifier(state.Working);
			state.Working.Add += Offset -
				offsets.ResolvedOuterArea[startSide] - state.Working.Combine(
					offsets.ResolvedSpacing[startSide],
					offsets.ResolvedLengths[startSide],
					borders.Start.Space, !CanBreak);

			Orientation orientation = Orientation.Rotate(writingMode, ChildCount);
			space = new SpaceSpecifier(space);

			// Same orientation moving forward, or crossing orientation moving backward, uses
			// !CanBreak; the other two cases use !CanStretch.
			bool conditional = (orientation == parent.BlockProgression) ^ forward ? !CanStretch : !CanBreak;

			if (forward)
			{
				space.Add += Offset -
					offsets.ResolvedOuterArea[startSide] - space.Combine(
						offsets.ResolvedSpacing[startSide],
						offsets.ResolvedLengths[startSide],
						startLength, conditional);

				// Interim value, replaced once the children have been walked.
				value = space.Add - space.Value.Minimum;

				// Forward keeps: keep-with-previous if this area can break, otherwise
				// keep-together.
				if (applyKeeps)
				{
					if (CanBreak)
					{
						tracker.ApplyKeepWithPrevious(ref bounds);
					}
					else
					{
						tracker.ApplyKeepTogether(ref bounds);
					}
				}
			}
			else
			{
				// Backward uses the end-side spacing, lengths and endLength, and adds the
				// collapsed result instead of subtracting it.
				space.Add += Offset -
					offsets.ResolvedOuterArea[startSide] + space.Combine(
						offsets.ResolvedSpacing[endSide],
						offsets.ResolvedLengths[endSide],
						endLength, conditional);

				value = space.Add + offsets.OuterArea.GetExtent(startSide) +
					space.Value.Minimum;

				if (applyKeeps)
				{
					if (CanStretch)
					{
						tracker.ApplyKeepWithNext(ref bounds);
					}
					else
					{
						tracker.ApplyKeepWithPrevious(ref bounds);
					}
				}
			}

			SpaceSpecifier childSpace = null;

			double nextHeight = 0;

			// Along the same axis the children share this area's running space, so their edges
			// merge straight into it.
			if (orientation == parent.BlockProgression)
			{
				childSpace = space;
			}
			else
			{
				// Across the axis, each block child is first laid out from the same space only so
				// its keep rules reach bounds; the real walk below then starts from Add 0 with
				// space's conditionality and value.
				if (applyKeeps)
				{
					for (int i = forward ? 0 : children.Count - 1;
						forward ? i < children.Count : i > -1;
						i += forward ? 1 : -1)
					{
						AreaBase child = children[i] as AreaBase;
						if (child != null && child.Behavior.IsBlock)
						{
							child.Layout(space, ref bounds, true,
								ref nextHeight, forward, state);
						}
					}
				}
				childSpace = new SpaceSpecifier(0, space.IsConditional, space.Value);
			}

			// Order flips for crossing children: forward=true with a different orientation walks
			// from the last child to the first.
			bool ascending = forward ^ (orientation != parent.BlockProgression);
			bool fits = true;

			for (int i = ascending ? 0 : children.Count - 1;
				ascending ? i < children.Count : i > -1;
				i += ascending ? 1 : -1)
			{
				AreaBase child = children[i] as AreaBase;

				if (child != null && child.Behavior.IsBlock)
				{
					// Keeps reach only the first block child, because applyKeeps is cleared after
					// it, and none at all when writingMode differs from the parent's progression.
					child.Layout(childSpace, ref bounds,
						writingMode != parent.BlockProgression ? false : applyKeeps,
						ref nextHeight, ascending, state);
					applyKeeps = false;

					// A false Adjust ends the walk; the start and end spaces of each accepted
					// child are merged into space.
					if (child.Adjust(space.IsConditional, space.Value, ascending))
					{
						fits = true;
						space.MergeLengths(new FuzzyNumber[] {
							child.Edges[startSide].Space,
							child.Edges[endSide].Space });
					}
					else
					{
						fits = false;
						break;
					}
				}
			}

			if (fits)
			{
				if (forward)
				{
					value = space.Add - space.Value.Minimum +
						offsets.OuterArea.GetExtent(startSide);
				}
				else
				{
					value = space.Add + space.Value.Minimum;
				}
			}
			else
			{
				// Along the axis the failing child's nextHeight is the result; across the axis it
				// is subtracted from the distance to this area's outer end.
				if (orientation == parent.BlockProgression)
				{
					value = nextHeight;
				}
				else
				{
					value = space.Add + offsets.OuterArea.GetExtent(startSide) - nextHeight;
				}
			}
		}

		/// <summary>
		/// OnPaintPass uses this to decide whether a failing child's kept edge space may move into
		/// this area's own edge; it needs an empty border and zero-width spacing.
		/// </summary>
		protected virtual bool AcceptsBreak(BorderSpecification border, Spacing spacing)
		{
			return BorderSpecification.IsEmpty(border) && Spacing.IsZeroWidth(spacing);
		}

		/// <summary>
		/// Starts the paint pass with retry set, so an opposed direction can reverse once.
		/// </summary>
		public virtual void ApplySpace(SpaceSpecifier space, bool forward)
		{
			OnPaintPass(space, forward, true);
		}

		/// <summary>
		/// Returns at once when this area's axis and the parent's differ in verticality. If the
		/// directions are opposed and retry is set, it runs once more with an empty specifier, the
		/// direction reversed and retry cleared, which stops further recursion. Otherwise it
		/// spreads space over the block children like Layout, marking each accepted child dirty,
		/// and shifts extents where a child fails.
		/// </summary>
		public virtual void OnPaintPass(SpaceSpecifier space, bool forward, bool retry)
		{
			Orientation orientation = Orientation.Rotate(writingMode, ChildCount);

			// Positioned areas compare end directions and others compare start directions.
			bool sameDirection = IsPositioned ? orientation.EndDirection == parent.BlockProgression.EndDirection :
				orientation.StartDirection == parent.BlockProgression.StartDirection;

			if (orientation.IsVertical ^ parent.BlockProgression.IsVertical)
			{
				return;
			}
			else if (!sameDirection)
			{
				if (retry)
				{
					OnPaintPass(new SpaceSpecifier(), !forward, false);
					return;
				}
			}

			space = new SpaceSpecifier(space);

			bool conditional = sameDirection ^ forward ? !CanStretch : !CanBreak;
			SideKind nearSide = forward ? startSide : endSide;
			SideKind keepSide = nearSide;

			if (!sameDirection)
			{
				// Flips the low bit of the side value, so 0 pairs with 1 and 2 with 3; for example
				// side 2 keeps side 3.
				keepSide = (SideKind)((byte)(1 ^ (byte)nearSide));
			}

			BorderSpecification border = offsets.ResolvedLengths[nearSide];
			Spacing spacing = offsets.ResolvedSpacing[nearSide];

			// Combine takes spacing and border by ref; storing them back lets later reads of
			// ResolvedLengths and ResolvedSpacing, such as in Layout, see the resolved values.
			space.Add += space.Combine(ref spacing, ref border,
				forward ? startLength : endLength, conditional);

			offsets.ResolvedLengths[nearSide] = border;
			offsets.ResolvedSpacing[nearSide] = spacing;

			bool canBreak = AcceptsBreak(border, spacing);

			bool ascending = forward ^ !sameDirection;

			// Starts from conditional, so with no block children the trimming after the loop runs
			// only when conditional is true.
			bool fitted = conditional;

			for (int i = ascending ? 0 : children.Count - 1;
				ascending ? i < children.Count : i > -1;
				i += ascending ? 1 : -1)
			{
				AreaBase child = children[i] as AreaBase;
				if (child != null && child.Behavior.IsBlock)
				{
					child.ApplySpace(space, ascending);

					if (child.Adjust(space.IsConditional, space.Value, ascending))
					{
						space.MergeLengths(new FuzzyNumber[] {
							child.Edges[startSide].Space,
							child.Edges[endSide].Space });

						child.IsDirty = true;
						fitted = true;
					}
					else
					{
						// The failing child's kept-side space joins this area's near edge and is
						// cleared on the child; without a breakable edge the near edge goes back
						// to its saved length.
						if (canBreak)
						{
							borders[nearSide] = Dimension.Create(FuzzyNumber.Combine(
								child.Edges[keepSide].Space,
								forward ? startLength : endLength,
								space.IsConditional));
							child.Edges[keepSide] = Dimension.None;
						}
						else
						{
							borders[nearSide] = Dimension.Create(
								forward ? startLength : endLength);
						}

						if (ascending)
						{
							// Example: child Offset 30, content start 10 and minimum start space 5
							// give shift 15, which is taken off the end extent, every block
							// child's offset and RelativeOffset.Y.
							double shift = child.Offset -
								child.ContentArea[startSide] -
								child.Edges[startSide].Space.Minimum;

							offsets[endSide] -= shift;

							if (sameDirection)
							{
								Offset += shift;
							}

							foreach (AlignmentContext item in children)
							{
								child = item as AreaBase;
								if (child != null && child.Behavior.IsBlock)
								{
									child.Offset -= shift;
								}
							}

							if (RelativeOffset != null)
							{
								RelativeOffset.Y -= shift;
							}
						}
						else
						{
							// Going backward, the end extent is set so this area stops at the
							// failing child's content end plus its minimum end space.
							double end = child.Offset +
								child.ContentArea[endSide] +
								child.Edges[endSide].Space.Minimum;

							offsets[endSide] = end - offsets[startSide];
						}

						fitted = false;
						break;
					}
				}
			}

			// When every child was accepted, the outer start extent is removed: from the children
			// and the start side when ascending, otherwise from the end side.
			if (fitted)
			{
				double extent = offsets.OuterArea.GetExtent(startSide);

				if (ascending)
				{
					foreach (AlignmentContext item in children)
					{
						AreaBase nextChild = item as AreaBase;
						if (nextChild != null && nextChild.Behavior.IsBlock)
						{
							nextChild.Offset -= extent;
						}
					}

					if (RelativeOffset != null)
					{
						RelativeOffset.Y -= extent;
					}

					offsets[startSide] -= extent;
				}
				else
				{
					offsets[endSide] -= extent;
				}
			}

			// Block-level elements arrange the boxes forward and others in reverse, as in Begin
			// and End.
			if (element.IsBlockLevel)
			{
				offsets.Arrange(offsets.OuterArea, this);
			}
			else
			{
				offsets.ArrangeReversed(offsets.OuterArea, this);
			}
		}

		/// <summary>
		/// Format calls this only for children whose result is Enabled; the helper records the
		/// placed child in children.
		/// </summary>
		protected virtual void LayoutChildren(AlignmentContext childArea, LayoutState state,
			LayoutState childState, LayoutItem item, FloatBounds bounds)
		{
			LayoutHelper.PlaceSegment(this, childArea, state, item, bounds, children, startSide, endSide, false);
		}

		public virtual AreaBase Split(AlignmentContext first, AlignmentContext second, int index)
		{
			return null;
		}

		/// <summary>
		/// Adds padding minus outer extent to level 0. Spaces of dirty children collapse into one
		/// pending value. A non-dirty child adds pending merged with its start space, recurses, and
		/// leaves its end space pending; the final pending value is added last.
		/// </summary>
		public virtual void FillLevels(LevelTable levels)
		{
			levels[0] += new LengthSpec(offsets.PaddedArea.GetExtent(startSide) - offsets.OuterArea.GetExtent(startSide));

			FuzzyNumber pending = FuzzyNumber.None;

			foreach (AlignmentContext item in children)
			{
				if (item.Behavior.IsBlock)
				{
					AreaBase child = item as AreaBase;

					if (child.IsDirty)
					{
						pending = FuzzyNumber.Combine(false, new FuzzyNumber[] {
							pending,
							child.Edges[startSide].Space,
							child.Edges[endSide].Space });
					}
					else
					{
						levels[0] += FuzzyNumber.Combine(pending,
							child.Edges[startSide].Space, false);

						child.FillLevels(levels);

						pending = child.Edges[endSide].Space;
					}
				}
			}

			levels[0] += pending;
		}

		/// <summary>
		/// Repeats the FillLevels walk and sets each non-dirty child's Offset along the way.
		/// Collapsed spaces resolve against available at level 0 and with -1 at other levels.
		/// Stretch sums the distance above each space's minimum at level 0 plus each child's
		/// stretch. It is added to the end extent, or to the start extent when writingMode differs
		/// from the parent's, and is then returned.
		/// </summary>
		public virtual double GetLevelHeight(double available, LevelTable levels, int level)
		{
			double position = 0;
			FuzzyNumber pending = FuzzyNumber.None;
			double stretch = 0;

			for (int i = 0; i < children.Count; i++)
			{
				AreaBase child = children[i] as AreaBase;

				if (child != null && child.Behavior.IsBlock)
				{
					if (child.IsDirty)
					{
						pending = FuzzyNumber.Combine(false, new FuzzyNumber[] {
							pending,
							child.Edges[startSide].Space,
							child.Edges[endSide].Space });
					}
					else
					{
						FuzzyNumber before = FuzzyNumber.Combine(pending,
							child.Edges[startSide].Space, false);

						position += before.ToDouble(level == 0 ? available : -1);

						if (level == 0)
						{
							stretch += before.DistanceFromMinimum(available);
						}

						// Running position plus the child's content start plus its Clear.
						child.Offset = position + child.ContentArea[startSide] + child.Clear;
						stretch += child.GetLevelHeight(available, levels, level);
						position += child.ContentArea.GetExtent(startSide);
						pending = child.Edges[endSide].Space;
					}
				}
			}

			// Trailing space resolves with 0 rather than -1 at levels other than 0.
			position += pending.ToDouble(level == 0 ? available : 0);

			if (level == 0)
			{
				stretch += pending.DistanceFromMinimum(available);
			}

			if (writingMode == parent.BlockProgression)
			{
				offsets[endSide] += stretch;
			}
			else
			{
				offsets[startSide] += stretch;
			}

			return stretch;
		}

		public virtual bool Adjust(bool conditional, FuzzyNumber length, bool forward)
		{
			return LayoutHelper.CanPlaceSegment(this, children, conditional, length, forward, startSide, endSide);
		}

		public virtual bool IsDirty { get { return false; } set { } }
		public virtual double Offset { get { return 0; } set { } }

		public AlignmentContext Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public virtual IAreaBehavior Behavior { get { return BreakKind.Normal; } }

		public Orientation BlockProgression { get { return writingMode; } }

		public virtual bool IsFloating { get { return false; } }
		public virtual bool IsRelative { get { return false; } }

		/// <summary>
		/// True makes OnPaintPass compare end directions instead of start directions.
		/// </summary>
		public virtual bool IsPositioned { get { return true; } }

		public virtual bool CanBreak { get { return true; } set { } }
		public virtual bool CanStretch { get { return true; } set { } }

		public BoxEdges Edges { get { return borders; } }

		/// <summary>
		/// Children and ToInner/ToOuter see FinalArea as this area's content box and OuterArea as
		/// its flow range.
		/// </summary>
		FlowBox AlignmentContext.ContentArea { get { return offsets.FinalArea; } }
		FlowBox AlignmentContext.FlowRange { get { return offsets.OuterArea; } }

		public Placement Placement { get { return offsets; } }

		public FoElement Element { get { return element; } }

		public virtual FlowBox ClipRange { get { return null; } }
		public virtual BlockProperties Properties { get { return tracker; } }

		/// <summary>
		/// Returns null while CanBreak is true. Otherwise it builds an item cursor from the
		/// element; with children it attaches the first child's cursor and throws unless the item
		/// is a ContentIterator, and without children it skips while IsFinished reports true.
		/// </summary>
		public virtual ContentCursor CreateCursor(LayoutState state, ContentCursor cursor)
		{
			if (CanBreak) return null;
			ContentCursor position = element.CreateLayoutItem(state, cursor);
			ContentCursor childPosition = null;
			if (children.Count > 0)
			{
				childPosition = (children[0] as AlignmentContext).CreateCursor(state, position);
				if (position is ContentIterator)
				{
					((ContentIterator)position).SetChild(childPosition, (children[0] as AlignmentContext).Element);
				}
				else
				{
					throw new Exception("Invalid fo position");
				}
				return position;
			}
			while (position.IsFinished())
			{
				position.Skip();
			}
			return position;
		}

		/// <summary>
		/// Moves the leading side into the state. Offset becomes Current.Add plus the collapsed
		/// start spacing and border. Initial, Working and Final get copies adjusted by this area's
		/// start and end edges, and for crossing children Working and Final swap roles. Returning
		/// null lets Format go on.
		/// </summary>
		protected virtual BreakFlag Begin(LayoutState state)
		{
			FlowBox origin = FlowBox.Create(writingMode, 0, 0, 0, 0);

			offsets.Arrange(origin, this);

			startLength = borders[startSide].Space;
			endLength = borders[endSide].Space;

			BoxSpacing lengths = offsets.ResolvedLengths;
			SideSet spacings = offsets.ResolvedSpacing;

			bool conditional = (writingMode == parent.BlockProgression) ? !CanBreak : !CanStretch;

			FuzzyNumber startSpace = borders[startSide].Space;

			SpaceSpecifier space = new SpaceSpecifier(state.Current);

			BorderSpecification border = lengths[startSide];
			Spacing spacing = spacings[startSide];

			Offset = state.Current.Add + space.Combine(
				ref spacing, ref border, startSpace, conditional);

			lengths[startSide] = border;
			spacings[startSide] = spacing;

			// An edge that is not empty, or a change of progression, blocks collapse with later
			// content, so pending length is consumed into Offset now.
			if (!BorderSpecification.IsEmpty(border) || !Spacing.IsZeroWidth(spacing) ||
				BlockProgression != Parent.BlockProgression)
			{
				state.IsPending = true;
				Offset += space.ConsumeLength(-1);
			}
			else
			{
				state.IsPending = false;
			}

			state.Leading[startSide] = 0;

			space.Add = 0;
			state.Current = space;

			state.Initial = new SpaceSpecifier(state.Initial);
			state.Initial.Add += Offset - state.Initial.Combine(
				spacings[startSide], lengths[startSide], startSpace, conditional);

			state.Working = new SpaceSpecifier(state.Working);

			// Working always combines as conditional, while Initial uses the computed flag.
			state.Working.Add += Offset - state.Working.Combine(spacings[startSide], lengths[startSide],
				startSpace, true);

			state.Floats.Last.MaximumLength = state.Initial.Add -
				state.Initial.Value.Minimum;

			// Only the first container to reach an empty slot becomes its destination.
			if (state.Floats.Last.Destination == null)
			{
				state.Floats.Last.Destination = this;
			}

			state.Final = new SpaceSpecifier(state.Final);
			state.Final.Add += Offset + state.Final.Combine(spacings[endSide], lengths[endSide],
				borders[endSide].Space, true);

			FlowBox leading = state.Leading.Clone(writingMode, -ChildCount);

			if (Orientation.Rotate(writingMode, ChildCount) != parent.BlockProgression)
			{
				leading = leading.Clone(writingMode, 0);

				SpaceSpecifier working = state.Working;

				// Initial and Working both take the old Final, Final takes the old Working, and
				// Current restarts from it with Add 0.
				state.Initial = state.Working = state.Final;
				state.Final = working;

				state.Current = new SpaceSpecifier(state.Final);
				state.Current.Add = 0;
			}

			if (element.IsBlockLevel)
			{
				offsets.Arrange(leading, this);
			}
			else
			{
				offsets.ArrangeReversed(leading, this);
			}

			return null;
		}

		public virtual BreakFlag Format(LayoutState state, ContentCursor cursor)
		{
			// Content counts as present only once the cursor has advanced; Begin relies on this
			// to choose conditionality.
			CanBreak = !cursor.HasNext();
			BreakFlag result;

			if ((result = Begin(state)) != null)
			{
				return result;
			}

			// Keep-together is applied to the run before any child is formatted.
			tracker.ApplyKeepTogether(ref state.Run);

			bool placed = false;
			LayoutItem item = null;

			if (cursor.IsFinished())
			{
				// Each step gets a child cursor, makes its area (null areas are skipped), and
				// formats it on a cloned state; clearing results end the loop.
				while (cursor.IsFinished())
				{
					ContentCursor next = cursor.Next(state);
					AlignmentContext childArea = next.CreateBox(this, state);

					if (childArea == null)
					{
						cursor.Skip();
						continue;
					}

					LayoutState childState = state.Clone();

					item = state.Floats.Last;

					FloatBounds bounds = state.Floats.Last.Constraint;

					result = childArea.Format(childState, next);

					if (result.Enabled)
					{
						LayoutChildren(childArea, state, childState, item, bounds);
						placed = true;
					}

					if (result.IsClearing == true)
					{
						break;
					}
				}
			}
			else
			{
				cursor.Skip();
			}

			// End runs whether or not any child was placed.
			End(state);

			if (!cursor.IsFinished())
			{
				CanStretch = true;
			}

			// Stays null when no child was formatted, and then defaults to Completed.
			if (result == null)
			{
				result = BreakFlag.Create(true, FormatResultType.Completed);
			}

			result.Enabled = true;

			// With no placed child, this area itself is recorded with the run.
			if (!placed)
			{
				state.Floats.Add(state.Run, this, null);
			}

			LayoutHelper.AddEndChildren(state, this);

			return result;
		}


		/// <summary>
		/// With a plain end side and no floating, the pending trailing space moves into this area's
		/// own edge (the end edge along the axis, the start edge across it) and is cleared on the
		/// last non-dirty child; otherwise its minimum is added to Current.Add. The final Add then
		/// sets the extents.
		/// </summary>
		protected virtual void End(LayoutState state)
		{
			Orientation orientation = Orientation.Rotate(writingMode, ChildCount);

			if (BorderSpecification.IsEmpty(offsets.Lengths[endSide]) &&
				Spacing.IsZeroWidth(offsets.Spacing[endSide]) &&
				!IsFloating)
			{
				if (orientation == parent.BlockProgression)
				{
					state.Current.Value = FuzzyNumber.Combine(state.Current.Value,
							borders[endSide].Space, false);

					borders[endSide] = Dimension.Create(state.Current.Value);
				}
				else
				{
					state.Current.Value = FuzzyNumber.Combine(state.Current.Value,
						borders[startSide].Space, false);

					borders[startSide] = Dimension.Create(state.Current.Value);
				}

				if (children != null)
				{
					// Only the last non-dirty child loses its end edge: for children A and dirty
					// B, A's is cleared.
					for (int i = children.Count - 1; i > -1; i--)
					{
						AreaBase child = children[i] as AreaBase;
						if (child != null && !child.IsDirty)
						{
							child.Edges[endSide] = Dimension.None;
							break;
						}
					}
				}

				state.Current.Value = FuzzyNumber.None;
			}
			else
			{
				state.Current.Add += state.Current.Value.Minimum;
			}

			// Example: Current.Add of 120 along the axis gives start 0 and end 120.
			if (orientation == parent.BlockProgression)
			{
				offsets[startSide] = 0;
				offsets[endSide] = state.Current.Add;
			}
			else
			{
				offsets[endSide] = 0;
				offsets[startSide] = state.Current.Add;
			}

			if (element.IsBlockLevel)
			{
				offsets.Arrange(offsets.OuterArea, this);
			}
			else
			{
				offsets.ArrangeReversed(offsets.OuterArea, this);
			}
		}

		public virtual bool Complete(LayoutState state, bool force)
		{
			return LayoutHelper.RegisterIndexEntries(this, state, force);
		}


		public virtual bool Width(LayoutState state, ContentCursor cursor, bool retry)
		{
			return false;
		}


		/// <summary>
		/// Moves origin along the parent's end direction by Offset minus the parent's flow start:
		/// Offset 50 and start 20 move it 30 units.
		/// </summary>
		public virtual void Process(AreaRenderer renderer, Point2D origin)
		{
			LayoutHelper.ApplyPositionOffset(ref origin, element, this);
			Point2D position = origin + (Offset - parent.FlowRange[startSide]) * parent.BlockProgression[endSide];
			renderer.Render(this, position);
		}


		public virtual void PaintBackground(BackgroundPainter painter, Point2D origin)
		{
			painter.PaintBackground(origin, offsets.BorderArea, element);
		}


		public virtual void DrawCellBorder(BorderRenderer renderer, Point2D origin)
		{
			renderer.DrawCellBorder(origin, offsets.BorderArea, offsets.PaddedArea, offsets.Lengths);
		}

		public virtual System.Collections.ICollection Children
		{
			get
			{
				return children;
			}
		}

		public virtual double FontSize
		{
			get
			{
				// The element computes the size from the configured default font size.
				return element.ComputeFontSize(tracker.Configuration.Fonts.FontSize);
			}
		}

		public virtual IFont Font
		{
			get
			{
				return element.Font2;
			}
		}

		public virtual int ChildCount { get { return 0; } }
		public virtual Offset RelativeOffset { get { return null; } }

		/// <summary>
		/// Narrows by this area's offset within the parent: Offset 40 and parent start 10 give
		/// shift 30, so a range from 0 to 100 becomes 30 to 70. Floating areas are then rotated
		/// back by ChildCount.
		/// </summary>
		FlowBox AlignmentContext.ToOuter(FlowBox rect)
		{
			double shift = Offset - parent.FlowRange[startSide];

			rect = rect.Clone();
			rect[startSide] += shift;
			rect[endSide] -= shift;

			if (IsFloating)
			{
				rect = rect.Clone(writingMode, -ChildCount);
			}

			return rect;
		}

		/// <summary>
		/// Inverse of ToOuter: floating areas rotate first, then the shift is undone; a parent
		/// without a flow range counts as start 0.
		/// </summary>
		FlowBox AlignmentContext.ToInner(FlowBox rect)
		{
			if (IsFloating)
			{
				rect = rect.Clone(parent.BlockProgression, ChildCount);
			}

			double shift = Offset - (parent.FlowRange == null ? 0 : parent.FlowRange[startSide]);
			rect[startSide] -= shift;
			rect[endSide] += shift;

			return rect;
		}
	}
}
