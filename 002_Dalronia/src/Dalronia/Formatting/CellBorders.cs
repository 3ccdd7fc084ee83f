/*
 * Resolves and paints the borders that meet at each grid point of a table. A CellBorders keeps the
 * segments of up to four sides at its origin. ResolveJoins prunes the losers by CompareTo, leaving
 * them out of resolved. It then links the winners' joints according to the shape that is left
 * (corner, straight, single end, T or cross), and gives each losing line a fixed stop at the
 * winners' outer edge. Paint resolves every cell before drawing, because PaintLine follows the
 * neighbour links that ResolveJoins sets across cells. It then walks each run of linked joints and
 * fills, strokes or delegates to the style.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Formatting
{
	using CellOffset = Dalronia.Vector;
	using SideFlags = Dalronia.Alignment2;
	using Measure = Dalronia.SideHelper;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using DashArray = Dalronia.Drawing.DashPattern;
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
	class CellBorders
	{
		CellOffset origin;
		/// <summary>
		/// resolved starts as a Clone of the input and is pruned to the winning sides, while
		/// borders keeps every input side for painting and for the stop offsets of losing lines.
		/// </summary>
		IMutableSideValues<BorderLines.BorderSegment> resolved;
		IMutableSideValues<BorderLines.BorderSegment> borders;

		public CellBorders(CellOffset position, IMutableSideValues<BorderLines.BorderSegment> sideBorders)
		{
			origin = position;
			borders = sideBorders;
			resolved = sideBorders.Clone(false);
		}
		
		public BorderLines.BorderSegment this[Side side]
		{
			get
			{
				return resolved[side];
			}
		}
		
		// процедура выбора цветов из 4х возможных в borders
		public void ResolveJoins(CellRange range)
		{
			// Seeded with Left and visited from there counterclockwise, so a null or repeated
			// first winner is replaced or skipped rather than compared.
			var winners = new List<Side>();
			{
				winners.Add(Side.Left);
				var current = Side.Left;
				var flags = SideFlags.None;
				for (int i = 0; i < 4; i++, current = Measure.NextCounterClockwise(current))
				{
					if (winners[0] == current || resolved[current] == null) 
						continue;
					if (resolved[winners[0]] == null)
					{
						winners[0] = current;
					}
					else
					{
						// Only the results -1, 0 and 1 are handled. A stronger current side
						// replaces the winners, a weaker one is dropped, and an equal one joins
						// them as a co-winner.
						switch (resolved[winners[0]].CompareTo(resolved[current]))
						{
							case -1:
								// A stronger current side clears the whole winner group only if
								// there is a single winner, or if current ties with its next
								// counterclockwise side; otherwise the current side itself is
								// dropped.
								if (winners.Count < 2 || resolved[current].CompareTo(resolved[Measure.NextCounterClockwise(current)]) == 0)
								{
									for (int j = 0; j < winners.Count; j++)
										resolved[winners[j]] = null;
									winners.Clear();
									winners.Add(current);
								}
								else
									resolved[current] = null;
								break;
							case 1:
								resolved[current] = null;
								break;
							case 0:
								winners.Add(current);
								break;
						}
					}
				}
				
				// The surviving sides form a flag set, and its shape picks the join routine; with
				// no survivors no case matches and nothing is linked.
				foreach (Side side in Measure.All)
					if (resolved[side] != null)
						flags |= (SideFlags)side;
				
				{
					switch (flags)
					{
						case SideFlags.Left | SideFlags.Bottom: JoinCorner(Side.Left); break;
						case SideFlags.Bottom | SideFlags.Right: JoinCorner(Side.Bottom); break;
						case SideFlags.Right | SideFlags.Top: JoinCorner(Side.Right); break;
						case SideFlags.Left | SideFlags.Top: JoinCorner(Side.Top); break;
						case SideFlags.Horizontal: JoinOpposite(Side.Left); break;
						case SideFlags.Vertical: JoinOpposite(Side.Top); break;
						case SideFlags.Left: JoinSingle(Side.Left); break;
						case SideFlags.Bottom: JoinSingle(Side.Bottom); break;
						case SideFlags.Right: JoinSingle(Side.Right); break;
						case SideFlags.Top: JoinSingle(Side.Top); break;
						case SideFlags.Left | SideFlags.Bottom | SideFlags.Right: JoinThree(Side.Left); break;
						case SideFlags.Bottom | SideFlags.Right | SideFlags.Top: JoinThree(Side.Bottom); break;
						case SideFlags.Left | SideFlags.Right | SideFlags.Top: JoinThree(Side.Right); break;
						case SideFlags.Left | SideFlags.Bottom | SideFlags.Top: JoinThree(Side.Top); break;
						case SideFlags.Fill: JoinAll(Side.Top); break;
					}
					
					// Each side that had a border but lost (and whose style's SortOrder is not 0)
					// is cut back so that it ends at the edge of the winners.
					foreach (Side side in Measure.All)
					{
						var opposite = Measure.Opposite(side);
						var next = Measure.NextCounterClockwise(side);
						var nextOpposite = Measure.Opposite(next);
						var border = borders[side];
						if (border != null && resolved[side] == null && border.style.SortOrder != 0)
						{
							var axis = side;
							// The stop is the furthest outer edge of the adjacent winners' last
							// joints. For example, offset 4 and width 2 give 5, offset 3 and width
							// 2 give 4, so the stop is 5.
							var limit = double.NegativeInfinity;
							{
								var neighbor = resolved[next];
								if (neighbor != null)
									limit = neighbor.joints.Last(axis).offset[axis] + neighbor.joints.Last(axis).width / 2;
							}
							{
								var neighbor = resolved[nextOpposite];
								if (neighbor != null)
									limit = Math.Max(limit, neighbor.joints.Last(axis).offset[axis] + neighbor.joints.Last(axis).width / 2);
							}
							// With no adjacent winner, the stop is taken from the fixed link that
							// the opposite winner's joint already carries on this side.
							if (double.IsNegativeInfinity(limit))
								limit = resolved[opposite].joints.Last(nextOpposite).neighbors[side].offset[axis];
							foreach (BorderLines.SegmentJoint joint in border.joints)
								joint.neighbors[opposite] = new BorderLines.JointLink(new BorderOffset(limit, axis));
						}
					}
					
				}
				
			}
		}
		//  конец процедуры выбора цветов

		private void JoinSingle(Side side)
		{
			// Only side survived the pruning. If the opposite input side is empty and exactly one
			// adjacent input side has the same non-zero line count, that side is restored and the
			// pair is joined as a corner.
			var opposite = Measure.Opposite(side);
			var next = Measure.NextCounterClockwise(side);
			var nextOpposite = Measure.Opposite(next);
			if (borders[opposite] == null)
			{
				if (borders[nextOpposite] == null && borders[next] != null && borders[next].style.GetLineCount() != 0 && borders[next].style.GetLineCount() == borders[side].style.GetLineCount())
				{
					resolved[next] = borders[next];
					JoinCorner(side);
					return;
				}
				if (borders[nextOpposite] != null && borders[next] == null && borders[nextOpposite].style.GetLineCount() != 0 && borders[nextOpposite].style.GetLineCount() == borders[side].style.GetLineCount())
				{
					resolved[nextOpposite] = borders[nextOpposite];
					JoinCorner(nextOpposite);
					return;
				}
			}
			var axis = side;
			// The stop starts at 0 and can only drop, to the inner edge of an adjacent input
			// border's first joint. For example, offset 1 and width 4 give -1.
			var limit = 0.0;
			{
				var neighbor = borders[next];
				if (neighbor != null)
					limit = neighbor.joints.First(axis).offset[axis] - neighbor.joints.First(axis).width / 2;
			}
			{
				var neighbor = borders[nextOpposite];
				if (neighbor != null)
					limit = Math.Min(limit, neighbor.joints.First(axis).offset[axis] - neighbor.joints.First(axis).width / 2);
			}
			foreach (BorderLines.SegmentJoint joint in resolved[side].joints)
				joint.neighbors[opposite] = new BorderLines.JointLink(new BorderOffset(limit, side));
		}

		private void JoinOpposite(Side side)
		{
			// Pairs joint i of side with joint i of the opposite side, so the opposite segment
			// needs at least as many joints.
			var next = Measure.NextCounterClockwise(side);
			var opposite = Measure.Opposite(side);
			for (int i = 0; i < resolved[side].joints.Count; i++)
				Link(resolved[side].joints[i, next], resolved[opposite].joints[i, next], side, opposite);
		}

		private void JoinCorner(Side side)
		{
			// Joint i of side, ordered along next, meets joint i of next, ordered along side.
			var next = Measure.NextCounterClockwise(side);
			for (int i = 0; i < resolved[side].joints.Count; i++)
				Link(resolved[side].joints[i, next], resolved[next].joints[i, side], side, next);
		}

		private void JoinThree(Side side)
		{
			// Side, next and opposite survive, and nextOpposite is the missing side of the T.
			var next = Measure.NextCounterClockwise(side);
			var opposite = Measure.Opposite(side);
			var nextOpposite = Measure.Opposite(next);
			var axis = next;
			var current = side;
			int count = resolved[side].joints.Count;
			// An odd count such as 3 uses the middle joint at index 1 (count 1 uses index 0). That
			// joint runs straight through, and next's middle joint stops at its outer edge. Count
			// 2 has no middle joint.
			if (count != 2)
			{
				resolved[next].joints[(count - 1) / 2, current].neighbors[nextOpposite] = new BorderLines.JointLink(new BorderOffset(resolved[side].joints[(count - 1) / 2, axis].offset[axis] + resolved[side].joints[(count - 1) / 2, axis].width / 2, axis));
				Link(resolved[side].joints[(count - 1) / 2, axis], resolved[opposite].joints[(count - 1) / 2, axis], side, opposite);
			}
			// The outermost joints close the T: side's first joint meets opposite's first, and the
			// two corners meet next's last and first joints.
			if (count > 1)
			{
				Link(resolved[side].joints.First(axis), resolved[opposite].joints.First(axis), side, opposite);
				Link(resolved[side].joints.Last(axis), resolved[next].joints.Last(current), side, next);
				Link(resolved[next].joints.First(current), resolved[opposite].joints.Last(axis), next, opposite);
			}
		}

		private void JoinAll(Side side)
		{
			// Uses the same middle-joint handling as JoinThree, with fixed stops on both crossing
			// segments. It then walks all four corners, linking each side's last joint to its
			// counterclockwise neighbour's last joint.
			var next = Measure.NextCounterClockwise(side);
			var opposite = Measure.Opposite(side);
			var nextOpposite = Measure.Opposite(next);
			var axis = next;
			var current = side;
			int count = resolved[side].joints.Count;
			if (count != 2)
			{
				resolved[next].joints[(count - 1) / 2, current].neighbors[nextOpposite] = new BorderLines.JointLink(new BorderOffset(resolved[side].joints[(count - 1) / 2, axis].offset[axis] + resolved[side].joints[(count - 1) / 2, axis].width / 2, axis));
				resolved[nextOpposite].joints[(count - 1) / 2, current].neighbors[next] = new BorderLines.JointLink(new BorderOffset(resolved[side].joints[(count - 1) / 2, nextOpposite].offset[nextOpposite] + resolved[side].joints[(count - 1) / 2, nextOpposite].width / 2, nextOpposite));
				Link(resolved[side].joints[(count - 1) / 2, axis], resolved[opposite].joints[(count - 1) / 2, axis], side, opposite);
			}
			if (count > 1)
				for (int i = 0; i < 4; i++)
				{
					axis = Measure.NextCounterClockwise(current);
					Link(resolved[current].joints.Last(axis), resolved[axis].joints.Last(current), current, axis);
					current = axis;
				}
		}

		private void Link(BorderLines.SegmentJoint first, BorderLines.SegmentJoint second, Side firstSide, Side secondSide)
		{
			// Links both ways: each joint's neighbour on the side facing away from its own side
			// now names the other joint and that joint's side.
			var firstOpposite = Measure.Opposite(firstSide);
			var secondOpposite = Measure.Opposite(secondSide);
			first.neighbors[firstOpposite] = new BorderLines.JointLink(second, secondSide, firstSide);
			second.neighbors[secondOpposite] = new BorderLines.JointLink(first, firstSide, secondSide);
		}

		public static void Paint(CellBorders[,] cells, CellRange range, StateTrackingCanvas canvas)
		{
			// The first pass must finish for every cell before any drawing, because a run crosses
			// cells and reads their links.
			var sides = CellRange.Create(0, range.WritingMode);
			for (int row = 0; row < cells.GetLength(0); row++)
				for (int column = 0; column < cells.GetLength(1); column++)
				{
					var cell = cells[row, column];
					if (cell != null)
						cell.ResolveJoins(range);
				}

			#region paint
			// The End borders are walked forward and the Center borders in reverse. Joints already
			// reached from an earlier cell are skipped inside PaintLine.
			for (int row = 0; row < cells.GetLength(0); row++)
				for (int column = 0; column < cells.GetLength(1); column++)
					if (cells[row, column] != null)
					{
						BorderLines.BorderSegment border;
						if ((border = cells[row, column].borders[range.End]) != null)
							for (int i = 0; i < border.joints.Count; i++)
								PaintLine(row, column, range.End, range.Center, sides.Start, i, cells, range, canvas, true);
						if ((border = cells[row, column].borders[range.Center]) != null)
							for (int i = 0; i < border.joints.Count; i++)
								PaintLine(row, column, range.Center, range.End, sides.Middle, i, cells, range, canvas, false);
					}
			#endregion
		}

		private static void PaintLine(int startRow, int startColumn, Side side, Side direction, Side axis, int index, CellBorders[,] cells, CellRange range, StateTrackingCanvas canvas, bool forward)
		{
			// Follows the run while the link on side meets a joint on the same side, moving a
			// column for End borders and a row otherwise. Every joint visited is marked painted.
			BorderLines.SegmentJoint lastJoint;
			var row = startRow;
			var column = startColumn;
			do
			{
				lastJoint = cells[row, column].borders[side].joints[index, direction];
				if (lastJoint.painted) return;
				lastJoint.painted = true;
				if (side == range.End) column++;
				else row++;
			} while (lastJoint.neighbors[side] != null && lastJoint.neighbors[side].target != null && lastJoint.neighbors[side].targetSide == side);
			
			// Sort orders of 0 or 100 draw nothing, but their joints are still marked painted.
			var sortOrder = cells[startRow, startColumn].borders[side].style.SortOrder;
			if (sortOrder == 0 || sortOrder == 100)
				return;
			var startJoint = cells[startRow, startColumn].borders[side].joints[index, direction];
			var endJoint = lastJoint;
			var startOrigin = cells[startRow, startColumn].origin;
			// row and column have already stepped past the last visited joint, so the far end
			// comes from the next cell. In DrawLine this is cell [0, 1].
			var endOrigin = cells[row, column].origin;
			var opposite = Measure.Opposite(side);
			var startLink = startJoint.neighbors[opposite];
			var endLink = endJoint.neighbors[side];
			// An end differs when the joint it meets has another colour. The run is then filled as
			// a polygon, so that the colour boundary can be cut at an angle.
			var startDiffers = startLink.target != null && !startLink.target.color.Equals(startJoint.color);
			var endDiffers = endLink.target != null && !endLink.target.color.Equals(endJoint.color);
			if (startDiffers || endDiffers)
			{
				canvas.SetFillColor(lastJoint.color);
				canvas.SetLineWidth(0);
				canvas.SetStrokeColor(lastJoint.color);
				canvas.SetLineJoin(LineCap2.Butt);
				// At a differing end, across follows along (0.5 with 0.5, -0.5 with -0.5), which
				// gives a diagonal edge; an end that does not differ keeps across fixed and ends
				// square.
				if (startDiffers)
				{
					canvas.MoveTo(startLink.ComputePoint(startJoint, 0.5, 0.5, direction, side, side, true) + startOrigin);
					canvas.LineTo(startLink.ComputePoint(startJoint, -0.5, -0.5, direction, side, side, true) + startOrigin);
				}
				else
				{
					canvas.MoveTo(startLink.ComputePoint(startJoint, 0.5, forward ? -0.5 : 0.5, direction, side, side, false) + startOrigin);
					canvas.LineTo(startLink.ComputePoint(startJoint, -0.5, forward ? -0.5 : 0.5, direction, side, side, false) + startOrigin);
				}
				if (endDiffers)
				{
					canvas.LineTo(endLink.ComputePoint(endJoint, -0.5, 0.5, direction, side, side, true) + endOrigin);
					canvas.LineTo(endLink.ComputePoint(endJoint, 0.5, -0.5, direction, side, side, true) + endOrigin);
				}
				else
				{
					canvas.LineTo(endLink.ComputePoint(endJoint, -0.5, forward ? 0.5 : -0.5, direction, side, side, false) + endOrigin);
					canvas.LineTo(endLink.ComputePoint(endJoint, 0.5, forward ? 0.5 : -0.5, direction, side, side, false) + endOrigin);
				}
				canvas.ClosePath();
				canvas.FillEvenOdd();
			}
			else if (cells[startRow, startColumn].borders[side].style.GetLineCount() > 0)
			{
				// A style that has lines becomes one undashed stroke as wide as the joint, placed
				// on the centre of the joint at both ends.
				canvas.SetLineWidth(lastJoint.width);
				canvas.SetLineJoin(LineCap2.Butt);
				canvas.SetStrokeColor(lastJoint.color);
				canvas.SetDash(new DashArray((double[])null));
				canvas.MoveTo(startLink.ComputePoint(startJoint, 0, forward ? -0.5 : 0.5, direction, axis, opposite, false) + startOrigin);
				canvas.LineTo(endLink.ComputePoint(endJoint, 0, forward ? 0.5 : -0.5, direction, axis, opposite, false) + endOrigin);
				canvas.StrokePath();
			}
			else
			{
				// Other styles paint themselves and are told whether each end is still a winner at
				// its grid point.
				var startResolved = !(cells[startRow, startColumn].resolved[side] == null);
				var endResolved = !(cells[row, column].resolved[opposite] == null);
				var startPoint = startLink.ComputePoint(startJoint, 0, forward ? -0.5 : 0.5, direction, axis, opposite, false) + startOrigin;
				var endPoint = endLink.ComputePoint(endJoint, 0, forward ? 0.5 : -0.5, direction, axis, opposite, false) + endOrigin;
				cells[startRow, startColumn].borders[side].style.Paint(startPoint, startResolved, endPoint, endResolved, cells[startRow, startColumn].borders[side], canvas);
			}
		}
	}
}
