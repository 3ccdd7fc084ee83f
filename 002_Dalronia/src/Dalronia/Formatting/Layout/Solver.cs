/*
 * Builds a tree of nested layout stages and decides where that tree may be split to fit a target
 * size. Begin and End must be called in matching pairs. Begin opens a FormatNode under the current
 * one and may record a SplitRequest break point; End closes it and adds a final point when the
 * root closes. The measuring members walk from the innermost open node up to the root through the
 * reused scratch MetricNode and compare the result with Target. SelectNextLane picks one break
 * point, and ResolveLane splits every enclosing node there and drops the later points.
 */
using System;
using System.Collections.Generic;
using Dalronia.Formatting.Contents.Positions;

namespace Dalronia.Formatting.Layout
{
	using Axes = Dalronia.SideHelper;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
	/// <summary>
	/// Стек-фрейм, содержит внутри себя несколько линий (FormatNode) - стек-трасс.
	/// </summary>
	class Solver
	{
		/// <summary>
		/// Holds the innermost stage opened by Begin and not yet closed. It becomes null once the
		/// root's End has run, and the measuring members then fall back to the root's EndPoint.
		/// </summary>
		public FormatNode currentStage;
		/// <summary>
		/// Holds the outermost node, created by the first Begin. Its Dir is the direction every
		/// later stage must equal or parallel, and all measuring is done along it.
		/// </summary>
		public FormatNode RootStage;
		/// <summary>
		/// When set, Stop reports false and SelectNextLane returns null, overriding Complete and
		/// any overflow.
		/// </summary>
		public bool Suspended;
		public bool Changed;
		/// <summary>
		/// Set whenever a break point's extent NeedsLayout. Stop then reports true, and
		/// SelectNextLane skips its height passes unless the content is also overfull.
		/// </summary>
		public bool Complete;
		public bool Locked;
		/// <summary>
		/// This is the size the measured extent is compared with. IsOverfull and the lane search
		/// allow a tolerance of 0.001 above it.
		/// </summary>
		public double Target;
		/// <summary>
		/// Chooses between the single ComputedLength and the ComputedColumn/ComputedPage pair, and
		/// between CreateSegmentFor and CreateChild when splitting. ApplyPlacements only works when
		/// it is false.
		/// </summary>
		private readonly bool useLength;
		/// <summary>
		/// Holds the extent of the break point most recently handed to ResolveLane.
		/// </summary>
		internal LengthSpec activeExtent;
		/// <summary>
		/// Lists break points in recording order. Index 0 is the root's first point, which has no
		/// Before, and the search loops stop above it.
		/// </summary>
		protected readonly List<SplitRequest> points = new List<SplitRequest>();
		/// <summary>
		/// Reused accumulator for every walk to the root; each walk calls Reset before adding to
		/// it. Measure() and GetProfile return it directly.
		/// </summary>
		private readonly MetricNode scratch = new MetricNode();

		#region =====   --=== МЕТОДЫ ===--   =====

		//конструктор
		public Solver(double target, bool useLength)
		{
			this.Target = target;
			this.useLength = useLength;
		}

		
		/// <summary>
		/// Поиск строки на стэке по ключу
		/// </summary>
		/// <param name="area">Ключ</param>
		/// <returns></returns>
		public FormatNode Find(FormatNode.AreaBase area)
		{
			// Searches the whole tree from the root, so Begin must have run first.
			return RootStage.Find(area);
		}

		
		/// <summary>
		/// Creates a solver in length mode, which compares single lengths rather than column and
		/// page pairs.
		/// </summary>
		public static Solver Create(double target)
		{
			return new Solver(target, true);
		}
		
		/// <summary>
		/// Вычисляет габарит внутренний
		/// </summary>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <returns></returns>
		public double MeasureBetween(int startIndex, int endIndex)
		{
			// Measures the content between two break points. The side after the start point and
			// the side before the end point are each accumulated while climbing to a common
			// parent. The siblings between them are then added, and the total is carried up to the
			// root.
			FormatNode a1 = points[startIndex].After;
			// The flag passed with each extent is true when that node's direction differs from the
			// root's.
			MetricNode first = new MetricNode(a1.EndPoint, !(a1.Dir == RootStage.Dir));

			FormatNode a2 = points[endIndex].Before;
			MetricNode second = new MetricNode(a2.EndPoint, !(a2.Dir == RootStage.Dir));

			// Recorded before climbing: if the two sides meet at one node, the side that started
			// deeper supplies the result.
			bool leftAbove = a1.Level > a2.Level;

			while (a1.Parent != a2.Parent)
			{
				// The deeper side climbs first, adding the siblings after it and its parent's own
				// extents. The other side climbs when it is at least one level below. Example:
				// levels 3 and 2 take the start side to level 2, then both climb each round.
				if (a1.Level >= a2.Level)
				{
					if (a1.Parent.Dir == RootStage.Dir)
					{
						for (int i = a1.Parent.Keys.IndexOf(a1) + 1; i < a1.Parent.Keys.Count; i++)
							first.Merge(a1.Parent.Keys[i].EndPoint, !(a1.Parent.Keys[i].Dir == RootStage.Dir));
					}
					else
					{
						for (int i = a1.Parent.Keys.IndexOf(a1) + 1; i < a1.Parent.Keys.Count; i++)
							first.Append(a1.Parent.Keys[i].EndPoint, !(a1.Parent.Keys[i].Dir == RootStage.Dir));
					}
					first.Append(a1.Parent.Get(Axes.Normal(RootStage.Dir), true), true);
					first.Merge(a1.Parent.Get(RootStage.Dir, false), false);
					a1 = a1.Parent;
				}

				if (a2.Level >= a1.Level + 1)
				{
					second.Append(a2.Tail, !(a2.Parent.Dir == RootStage.Dir));
					second.Append(a2.Parent.Get(Axes.Normal(RootStage.Dir), false), true);
					second.Merge(a2.Parent.Get(RootStage.Dir, false), false);
					a2 = a2.Parent;
				}
			}


			MetricNode result;
			FormatNode node;
			// When both sides meet at the same node, only one side's sums are used.
			if (a1 == a2)
			{
				if(leftAbove)
				{ result = first; node = a1; }
				else
				{ result = second; node = a2; }
			}
			else
			{

				// When the sides are different children of one parent, the start side, the
				// siblings strictly between the two indices and the end side are combined. The
				// parent's extents are then added.
				int i0 = a1.Parent.Keys.IndexOf(a1);
				int i1 = a2.Parent.Keys.IndexOf(a2);
		
				result = first;
					
				if (a1.Parent.Dir == RootStage.Dir)
				{
					for (int i = i0 + 1; i < i1; i++)
					{
						result.Merge(a1.Parent.Keys[i].EndPoint, !(a1.Parent.Keys[i].Dir == RootStage.Dir));
					}
					result.Merge(second, false);
				}
				else
				{
					for (int i = i0 + 1; i < i1; i++)
					{
						result.Append(a1.Parent.Keys[i].EndPoint, !(a1.Parent.Keys[i].Dir == RootStage.Dir));
					}
					result.Append(second, false);
				}

				result.Append(a1.Parent.Get(Axes.Normal(RootStage.Dir), true), true);
				result.Merge(a1.Parent.Get(RootStage.Dir, true), false);
	
				node = a1.Parent;
			}

			// Carries the result through every remaining ancestor to the root, adding each level's
			// extents.
			while (node.Parent != null)
			{
				node = node.Parent;
				result.Append(node.Get(Axes.Normal(RootStage.Dir), true), true);
				result.Merge(node.Get(RootStage.Dir, true), false);
			}

			return result[true, true].GetLength();
		}
		
		#endregion
		#region =====   --=== РЕКВИЗИТЫ ===--   =====
		
		/// <summary>
		/// Список всех пар точек заполнения
		/// </summary>
		public List<SplitRequest> Points
		{ get { return points; } }



		/// <summary>
		/// Проверка оконечной высоты. Если истина, то высота переполнена.
		/// </summary>
		public bool IsOverfull
		{
			get
			{
				// Measures with scale 0. For example, with Target 100, a measured 100.0005 is not
				// overfull, while 100.002 is.
				return Measure(0.0) > Target + 0.001;
			}
		}


		/// <summary>
		/// Выдает внутренний габарит - максимальная длина по направлению
		/// </summary>
		public double GetPathLength(double scale)
		{
			// Walks from the innermost open node to the root like Measure. It leaves out the
			// extents Measure also merges: the node's Get on the root direction for same-direction
			// nodes, and the EndPoint for cross-direction ones.
			if (currentStage != null)
			{
				Side dir = RootStage.Dir;
				FormatNode node = currentStage;
				MetricNode scratch = this.scratch;
				scratch.Reset();

				while (node != null)
				{
					if (node.Dir == dir)
					{
						scratch.Append(node.Current, false);
						scratch.Append(node.EndPoint, false);
					}
					else
					{
						scratch.Merge(node.Current, true);
						scratch.Append(node.Get(Axes.Normal(dir), true), true);
					}
					node = node.Parent;
				}

				return scratch.GetLength(scale);
			}
			// Once the root has closed, no stage is open, so the root's EndPoint alone gives the
			// length.
			return RootStage.EndPoint.GetLength(scale);
		}

		/// <summary>
		/// Выдает внутренний габарит - максимальная длина по направлению, пока не встретится с экземпляром box
		/// </summary>
		public double GetPathLength(double scale, LayoutBox box)
		{
			
			if (currentStage != null)
			{
				Side dir = RootStage.Dir;
				FormatNode node = currentStage;
				MetricNode scratch = this.scratch;
				// Open nodes are skipped upward until the first whose stage is box or box's
				// parent. If none is found, nothing is accumulated.
				scratch.Reset();

				//прыгаем до первой строки из box
				while (node != null && node.Stage != box && node.Stage != box.Parent) 
				{ node = node.Parent; }

				//собираем габарит
				while (node != null)
				{
					if (node.Dir == dir)
					{
						// The Current of box's own node is left out, so only its EndPoint and the
						// levels above it count.
						if (node.Stage != box) scratch.Append(node.Current, false);
						scratch.Append(node.EndPoint, false);
					}
					else
					{
						if (node.Stage != box) scratch.Merge(node.Current, true);
						scratch.Append(node.Get(Axes.Normal(dir), true), true);
					}
					node = node.Parent;
				}

				return scratch.GetLength(scale);
			}
			return RootStage.EndPoint.GetLength(scale);
		}

		public MetricNode GetProfile()
		{
			// Builds the same walk as GetPathLength but returns the accumulator itself rather than
			// reducing it to a length.
			MetricNode profile = scratch;
			profile.Reset();
			if (currentStage != null)
			{
				Side dir = RootStage.Dir;
				FormatNode node = currentStage;
				while (node != null)
				{
					if (node.Dir == dir)
					{
						profile.Append(node.Current, false);
						profile.Append(node.EndPoint, false);
					}
					else
					{
						profile.Merge(node.Current, true);
						profile.Append(node.Get(Axes.Normal(dir), true), true);
					}
					node = node.Parent;
				}
				return profile;
			}
			// With no open stage, the profile is set from the root's Current rather than from its
			// EndPoint, unlike the measuring members.
			profile.Set(RootStage.Current, false);
			return profile;
		}


		/// <summary>
		/// Выдает внутренний габарит - макимальная длина по направлению
		/// </summary>
		/// <returns></returns>
		public double Measure(double scale)		// глубина области
		{
			if (currentStage != null)
			{
				Side dir = RootStage.Dir;
				FormatNode node = currentStage;
				MetricNode scratch = this.scratch;
				scratch.Reset();

				while (node != null)
				{
					if (node.Dir == dir)
					{
						// Along the root direction, each level appends its Current and EndPoint
						// and merges its Get extent. Across it, both are merged and the
						// normal-direction extent is appended.
						scratch.Append(node.Current, false);
						scratch.Append(node.EndPoint, false);
						scratch.Merge(node.Get(dir, true), false);
					}
					else
					{
						scratch.Merge(node.Current, true);
						scratch.Merge(node.EndPoint, true);
						scratch.Append(node.Get(Axes.Normal(dir), true), true);
					}
					node = node.Parent;
				}

				return scratch.GetLength(scale);
			}
			return RootStage.EndPoint.GetLength(scale);
		}

		/// <summary>
		/// Выдает внутренний габарит - макимальная длина по направлению
		/// </summary>
		/// <returns></returns>
		public MetricNode Measure()		// глубина области
		{
			// Performs the same walk as Measure(double) but returns the accumulator instead of a
			// length. Once no stage is open, it returns the root's EndPoint.
			if (currentStage != null)
			{
				Side dir = RootStage.Dir;
				FormatNode node = currentStage;
				MetricNode scratch = this.scratch;
				scratch.Reset();

				while (node != null)
				{
					if (node.Dir == dir)
					{
						scratch.Append(node.Current, false);
						scratch.Append(node.EndPoint, false);
						scratch.Merge(node.Get(dir, true), false);
					}
					else
					{
						scratch.Merge(node.Current, true);
						scratch.Merge(node.EndPoint, true);
						scratch.Append(node.Get(Axes.Normal(dir), true), true);
					}
					node = node.Parent;
				}

				return scratch;
			}
			return RootStage.EndPoint;
		}
		#endregion
		#region =====   --=== МЕТОДЫ ДЛЯ ГЕНЕРАЦИИ ===--   =====
		/// <summary>
		/// Здесь начинаем создавать структуру для метода генератора
		/// </summary>
		public FormatNode Begin(FormatNode.AreaBase area, Side dir)
		{
			// The first call makes the root and its break point 0, which has no Before and an Auto
			// extent. Later calls nest under the current stage.
			if (RootStage == null)		//создание начальной "оболочки"
			{
				currentStage = RootStage = new FormatNode(area, null, dir);
				points.Add(new SplitRequest(null, null, RootStage, LengthSpec.Auto));
			}
			else
			{
				// A nested stage must run along the root direction or parallel to it; any other
				// direction throws.
				if ((dir != RootStage.Dir) && !(Axes.IsParallel(dir, RootStage.Dir)))
					throw new InvalidOperationException("Invalid stage direction");

				FormatNode previous = currentStage;
				currentStage = new FormatNode(area, previous, dir);

				// A break point between the previous stage and the new one is recorded only when
				// the previous stage has a Wrapper. Each wrapping stage up the chain narrows that
				// point's extent through ApplyFixedSize.
				FormatNode wrapper = previous.Wrapper;
				if (wrapper != null)
				{
					SplitRequest request = new SplitRequest(previous.Stage, wrapper, currentStage, previous.Intermediates);
					while (wrapper != null && wrapper.Stage != null)
					{
						wrapper.Stage.ApplyFixedSize(ref request.Extent);
						wrapper = wrapper.Wrapper;
					}

					if (request.Extent.NeedsLayout(useLength, this, points.Count == 0)) Complete = true;
					points.Add(request);
				}

				previous.Add(currentStage);
			}


			// The newest point, whichever call created it, is finished by the new area.
			// SplitRequest is a class, so last refers to the stored point and the change to its
			// Extent stays in the list.
			SplitRequest last = points[points.Count - 1];
			area.Finish(ref last.Extent);
			if (last.Extent.NeedsLayout(useLength, this, points.Count == 1)) Complete = true;

			return currentStage;
		}

		/// <summary>
		/// Вот здесь проходим фазу
		/// </summary>
		public void End(FormatNode.AreaBase area)
		{
			// End calls must mirror Begin calls: closing any area other than the innermost open
			// one throws.
			if (area != currentStage.Stage) throw new InvalidOperationException("Invalid end of stage");
			currentStage.Close();
			currentStage = currentStage.Parent;
			// Closing the root records a final point with the root as Before and no After. Its
			// extent is narrowed by the root and each Enclosing stage.
			if (currentStage == null)
			{
				SplitRequest request = new SplitRequest(null, RootStage, null, LengthSpec.Auto);
				FormatNode node = RootStage;
				while (node != null && node.Stage != null)
				{
					node.Stage.ApplyFixedSize(ref request.Extent);
					node = node.Enclosing;
				}
				if (request.Extent.NeedsLayout(useLength, this, points.Count == 0)) Complete = true;
				if (request.Extent.NeedsLayout(useLength, this, points.Count == 0)) Complete = true;
				points.Add(request);
			}
		}


		/// <summary>
		/// Valid only while a stage is open; after the root's End, currentStage is null.
		/// </summary>
		public MetricNode Current
		{ get { return currentStage.Current; } }			//координаты линии
		/// <summary>
		/// Следующий контейнер просит переход.
		/// </summary>
		public virtual bool Stop
		{
			get
			{					
				// Order matters here: Suspended wins over Complete. Overflow alone stops filling
				// only when some point above index 0 has a finite computed size.
				if (Suspended)
					return false;

				if (Complete)
					return true;

				if (useLength)
				{
					if (IsOverfull)
					{
						for (int i = points.Count - 1; i > 0; i--)
						{
							if (points[i].Extent.ComputedLength < float.PositiveInfinity)
								return true;
						}
					}
				}
				else
				{
					if (IsOverfull)
					{
						for (int i = points.Count - 1; i > 0; i--)
						{
							// Without length mode, both the column value and the page value must
							// be finite for the point to count.
							if ((points[i].Extent.ComputedColumn < float.PositiveInfinity) && (points[i].Extent.ComputedPage < float.PositiveInfinity))
								return true;
						}
					}
				}

				return false;
			}
		}

		public double ApplyPlacements(ContentPosition position, double offset)
		{
			// Only for column and page mode; a length-mode solver throws.
			if (useLength) throw new InvalidOperationException();

			LayoutBox xs;
			if ((xs = RootStage.Stage as LayoutBox) != null)
			{
				List<LayoutBox> els;
				if ((els = xs.Boxes) != null)
				{
					foreach (LayoutBox el in els)
					{
						// Considers only child boxes of the root that repeat, carry tail content
						// and are not fixed.
						if (el.Style.Repeats && el.Style.TailContent && !el.Style.IsFixed)
						{
							ContentPosition pos;
							pos = el.CreatePosition(null);

							LayoutBox.BoxConstraint constraint = el.Constraint;
							// When the offset passes the box's own offset by at least 0.01, the
							// box's pipeline is limited to the remainder; e.g. offset 80 over
							// constraint offset 50 gives a target of 30. The starting position is
							// then dropped, and a position survives only if that pipeline
							// overflows and yields a next lane.
							if (offset >= (constraint.Offset + 0.01))
							{
								constraint.ActivePipeline.Target = offset - constraint.Offset;
								pos = null;
								if (constraint.ActivePipeline.IsOverfull)
								{
									LayoutBox xsSplit;
									if ((xsSplit = constraint.ActivePipeline.SelectNextLane()) != null)
									{
										pos = xsSplit.CreatePosition(null);
										el.Flags[el.Edges.Center] = true;
										el.ResolveSpans();
										el.Offsets[el.Edges.Center] = constraint.ActivePipeline.RootStage.EndPoint[
										false, true].End - el.Offsets[el.Edges.Middle] + el.Offsets.Outer.GetValue(el.Edges.Middle) - el.Offsets.Inner.GetValue(el.Edges.Middle);
										constraint.ActivePipeline.Settle(0);
									}
								}
							}

							// The snapshot goes to the nearest owner, searching up from the
							// grandparent, that is not anonymous and has Content2. Snapshots are
							// grouped by that content's Id, with the list created on first use,
							// and only a PositionInfo collects them.
							if (pos != null)
							{
								LayoutBox owner;
								owner = el.Parent.Parent;
								while (owner.Style.IsAnonymous || owner.Content2 == null) owner = owner.Parent;

								PositionInfo ps;
								if ((ps = position as PositionInfo) != null)
								{
									List<LayoutBox.CursorSnapshot> sp;
									if (!ps.Snapshots.TryGetValue(owner.Content2.Id, out sp))
										ps.Snapshots.Add(owner.Content2.Id, sp = new List<LayoutBox.CursorSnapshot>());
									sp.Add(new LayoutBox.CursorSnapshot() { Cursor = pos, Item = owner.Content2 });
								}
							}
						}
					}
				}
			}


			// Always returns 0; the results are left in the recorded snapshots and the boxes'
			// offsets.
			return 0;
		}


		/// <summary>
		/// Получить следующий куcочек
		/// </summary>
		public LayoutBox SelectNextLane()
		{
			if (Suspended)
				return null;

			// This is the height threshold: points that need layout or are not taller than it are
			// candidates for the leader. It starts below every height and rises between passes.
			float lineCross = float.NegativeInfinity;

			int iLeader = points.Count - 1;
			SplitRequest request;
			if (!Complete || IsOverfull)
			{
				for (; ; )
				{
					float nextMinCross = float.PositiveInfinity;

					// Scans from the newest point down to index 1. A candidate ends the scan once
					// the content up to it fits within Target plus 0.001. At index 1 the scan also
					// ends if no taller point was seen in this pass. Other points only lower
					// nextMinCross, the smallest height above the threshold.
					for (; iLeader > 0; iLeader--)
					{
						LengthSpec size = points[iLeader].Extent;
						float height = useLength ? size.ComputedLength : Math.Max(size.ComputedColumn, size.ComputedPage);

						if ((size.NeedsLayout(useLength, this, iLeader == 0)) || (height <= lineCross))
						{
							if (MeasureToRoot(iLeader) < Target + 0.001) break;
							if (iLeader == 1 && float.IsPositiveInfinity(nextMinCross)) break;
							continue;
						}

						nextMinCross = Math.Min(height, nextMinCross);
					}

					// Reaching index 0 with more than one point starts another pass with the
					// threshold raised to that smallest height. Example: with heights 20, 40, 30
					// at points 1 to 3, the first pass admits none and sets 20. The second pass
					// admits point 1; if it does not fit, the next pass uses 30.
					if (iLeader > 0 || points.Count <= 1) break;

					iLeader = points.Count - 1;

					lineCross = nextMinCross;
				}

				// Either no point above index 0 was found or only the root's point exists, so
				// there is nothing to split.
				if (iLeader == 0)
					return null;

				request = points[iLeader];
				// From the leader downward, the choice moves to any point that needs layout or is
				// smaller than the current choice.
				for (int i = iLeader - 1; i > 0; i--)
				{
					LengthSpec size = points[i].Extent;

					if (size.NeedsLayout(useLength, this, i == 0))
						request = points[i];
					else if (useLength ? (size.ComputedLength < request.Extent.ComputedLength) : (Math.Max(size.ComputedColumn, size.ComputedPage) < Math.Max(request.Extent.ComputedColumn, request.Extent.ComputedPage)))
						request = points[i];
				}
			}
			else
			{
				// When complete and not overfull, the newest point is taken unless some point down
				// to index 0 needs layout. In that case the lowest-indexed such point wins.
				request = points[iLeader];
				for (int i = iLeader - 1; i >= 0; i--)
				{
					LengthSpec size = points[i].Extent;

					if (size.NeedsLayout(useLength, this, i == 0))
						request = points[i];
				}
			}

			return ResolveLane(request);
		}

		public LayoutBox ResolveLane(SplitRequest request)
		{
			// Splits the tree at the request level by level. At each level the request's stage
			// creates the new box, the node holding Before keeps its children up to Before, and a
			// new sibling node for that box takes the rest. The request then moves up until its
			// stage is null.
			activeExtent = request.Extent;

			LayoutBox x;
			x = null;
			while (request.Stage != null)
			{
				x = useLength ? ((LayoutBox)request.Stage).CreateSegmentFor(request) : ((LayoutBox)request.Stage).CreateChild(request);

				// The node being split is the parent of Before, or the parent of After when Before
				// is null.
				FormatNode parent = (request.Before ?? request.After).Parent;
				parent.EndPoint = new MetricNode(request.After.Tail, false);
				parent.EndPoint.Merge(parent.Get(parent.Dir, true), false);
				parent.Mode = parent.InitialMode;
				FormatNode sibling = new FormatNode(x, parent.Parent, parent.Dir);
				sibling.Attributes = parent.Attributes;

				// The parent's Current is rebuilt from the children it keeps, indices 0 through
				// that of Before.
				int index = parent.Keys.IndexOf(request.Before);
				parent.Current = new MetricNode();
				for (int i = 0; i <= index; i++)
				{ parent.Current.Merge(parent.Keys[i].EndPoint, !(parent.Keys[i].Dir == sibling.Dir)); }


				FormatNode moved;
				// After is moved explicitly when it is not the key right after Before. This
				// happens with the sibling made one level down, which this method does not add to
				// any Keys.
				if ((index == parent.Keys.Count - 1) || request.After != parent.Keys[index + 1])
				{
					moved = request.After;
					moved.Parent = sibling;
					sibling.EndPoint.Merge(moved.EndPoint, !(moved.Dir == sibling.Dir));
					moved.Tail = new MetricNode(sibling.EndPoint, false);
				}


				// Children after Before move to the sibling, which gathers their extents. Each
				// child gets the sibling's EndPoint at that moment as its Tail.
				for (int i = index + 1; i < parent.Keys.Count; i++)
				{
					parent.Keys[i].Parent = sibling;
					sibling.Add(parent.Keys[i]);
					sibling.Current.Merge(parent.Keys[i].EndPoint, !(parent.Keys[i].Dir == sibling.Dir));
					parent.Keys[i].Tail = new MetricNode(sibling.EndPoint, false);
				}

				sibling.EndPoint.Merge(sibling.Current, false);
				sibling.EndPoint.Merge(sibling.Get(sibling.Dir, false), false);

				// The moved children are cut from the parent only after the loop, because the loop
				// reads them by index.
				if (index < parent.Keys.Count - 1)
					parent.Keys.RemoveRange(index + 1, parent.Keys.Count - index - 1);

				sibling.Tail = new MetricNode(parent.Tail, false);
				sibling.Tail.Merge(parent.EndPoint, false);

				// At the next level the split falls between the parent and its new sibling. The
				// loop stops once the parent has no parent.
				request.Before = parent;
				request.After = sibling;
				request.Stage = parent.Parent == null ? null : parent.Parent.Stage;
			}

			//очистка
			{
				// Every break point recorded after this one is dropped and After is cleared, so
				// the request's own point stays last.
				int position = points.IndexOf(request);
				if (position < points.Count - 1)
					points.RemoveRange(position + 1, points.Count - position - 1);

				request.After = null;
			}

			// Returns the box created at the outermost level split, or null when the request had
			// no stage.
			return x;
		}


		private double MeasureToRoot(int index)
		{
			// A point with no After, such as the one End adds, measures as the whole root.
			// Otherwise, tails are summed from After up to the root.
			FormatNode node = points[index].After;
			if (node == null)
				return RootStage.EndPoint.GetLength();
			MetricNode scratch = this.scratch;

			scratch.Reset();
			for (; node.Parent != null; node = node.Parent)
			{
				if (node.Parent.Dir == RootStage.Dir)
				{
					scratch.Append(node.Tail, false);
					scratch.Merge(node.Parent.Get(RootStage.Dir, true), false);
				}
				else
				{
					scratch.Merge(node.Tail, true);
					scratch.Append(node.Parent.Get(Axes.Normal(RootStage.Dir), true), true);
				}
			}

			return scratch.GetLength();
		}

		public void Link(Solver other)
		{ }

		public LengthSpec GetExtent(Side side)
		{
			// A side equal or parallel to the root direction gets the newest point's extent; any
			// other side throws.
			if(side == RootStage.Dir)
				return points[points.Count - 1].Extent;
			if(Axes.IsParallel(side, RootStage.Dir))
				return points[points.Count - 1].Extent;
			throw new ArgumentException("Invalid side - is not parallel to stackDir", "getAt");
		}

		public void Settle(double scale)
		{
			// Places the whole tree from a fresh origin along the root direction; nothing happens
			// before the first Begin.
			if (RootStage != null)
				RootStage.Place(RootStage.Dir,
					new Dalronia.Arabic.ValueSidePair<bool>(true, true, RootStage.Dir),
					new MetricNode(),
					scale);
		}
		#endregion
	}

	/// <summary>
	/// A place where the solver may break a line or a block: between the node Before and the node
	/// After, inside the box Stage that would split there; Extent is the size the break leaves, which
	/// the enclosing boxes narrow (AreaBase.ApplyFixedSize) and the solver compares against its
	/// target. The box layout's twin of the cell layout's StageRecord.
	/// </summary>
	public class SplitRequest
	{
		internal FormatNode.AreaBase Stage;
		internal FormatNode Before;
		internal FormatNode After;
		internal LengthSpec Extent;

		internal SplitRequest(FormatNode.AreaBase stage, FormatNode before, FormatNode after, LengthSpec extent)
		{
			this.Stage = stage;
			this.Before = before;
			this.After = after;
			this.Extent = extent;
		}

		/// <summary>The nodes and the size under the names the box layout reads them by (Fork's twin reads the stage record's FromStage/ToStage there).</summary>
		internal FormatNode First { get { return this.Before; } }
		internal FormatNode Second { get { return this.After; } }
		internal LengthSpec Spec { get { return this.Extent; } }

		/// <summary>
		/// The x marks the break. A point with no Before, such as point 0, prints only its After.
		/// </summary>
		public override string ToString()
		{
			if (Before == null)
			{
				return string.Format("x[{0}]", After);
			}
			return string.Format("[{0}]x[{1}]", Before, After);
		}
	}
}
