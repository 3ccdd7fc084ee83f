/*
 * Resolves and paints table cell borders. Each BorderCell keeps its original edges per side and a
 * clone that ResolveBorders prunes. BorderEdge.CompareTo ranks competing edges, the losers are set
 * to null, and the surviving edges' BorderNodes are joined by BorderLinks through Link or given
 * fixed SideOffset ends. Paint resolves every cell before drawing, because PaintLine follows links
 * into neighbouring cells and marks nodes visited so that a run spanning several cells is drawn
 * once. BorderDrawing.DrawLine reuses the same path to draw a single line through a one-row,
 * two-cell grid.
 */
using System;
using System.Collections.Generic;

using Dalronia.Publisher;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

using Dalronia.Collections;

namespace Dalronia.Formatting
{
	using Offset = Dalronia.Vector;
	using SideFlags = Dalronia.Alignment2;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
	using BorderSide = Dalronia.Side;
#region class BorderCell
/// <summary>
/// Paints framing of the table.
/// </summary>
public class BorderCell
{
/// <summary>
/// Constructs an instance of the <see cref="BorderCell"></see> class.
/// </summary>
/// <param name="position">Position of the cell.</param>
/// <param name="borders">Styles which are described borders in four directions.</param>
public BorderCell(Offset position, IMutableSideValues<BorderDrawing.BorderEdge> borders)
{
this.position = position;
this.borders = borders;
// The clone is the working copy that ResolveBorders nulls out and relinks, while borders keeps
// every original edge so that losing edges can still be clipped and painted.
resolvedBorders = borders.Clone(false);
}
IMutableSideValues<BorderDrawing.BorderEdge> resolvedBorders;
IMutableSideValues<BorderDrawing.BorderEdge> borders;
Offset position;

/// <summary>
/// These read the resolved copy, so after ResolveBorders they return null for a side that lost its
/// conflict.
/// </summary>
internal BorderDrawing.BorderEdge RightBorder
{ get { return resolvedBorders[BorderSide.Right]; } }
internal BorderDrawing.BorderEdge BottomBorder
{ get { return resolvedBorders[BorderSide.Bottom]; } }

/// <summary>
/// Resolves conflicts between various border directions of table cell.
/// </summary>
/// <param name="context">Layout context of the table.</param>
public void ResolveBorders(GridContext context)
{
// winners holds the current leading side plus any sides that tied with it; Left starts as leader
// even when Left has no edge.
System.Collections.Generic.List<BorderSide> winners =
new System.Collections.Generic.List<BorderSide>();
winners.Add(BorderSide.Left);
BorderSide side = BorderSide.Left;
SideFlags present = SideFlags.None;

int i;
// Walks the four sides from Left in BorderSides.NextClockwise order, comparing each non-null edge with the
// current leader.
for (i = 0; i < 4; side = BorderSides.NextCounterClockwise(side), i++)
{
// The leader itself is skipped, and null sides never compete; a null leader is replaced outright
// by the first non-null side met.
if (winners[0] != side && resolvedBorders[side] != null)
{
if (resolvedBorders[winners[0]] == null)
{
winners[0] = side;
}
else
{
switch (resolvedBorders[winners[0]].CompareTo(resolvedBorders[side]))
{
// The leader is weaker here, so the new side takes over and every previous winner is nulled. If
// ties already exist and this side does not tie its NextCounterClockwise neighbour, the new side
// is dropped instead.
case -1:
if (winners.Count < 2
|| resolvedBorders[side].CompareTo(resolvedBorders[BorderSides.NextCounterClockwise(side)]) == 0)
{
for (int j = 0; j < winners.Count; j++)
{ resolvedBorders[winners[j]] = null; }
winners.Clear();
winners.Add(side);
}
else
resolvedBorders[side] = null;
break;
// The leader is stronger, so this side loses.
case 1:
resolvedBorders[side] = null;
break;
// A tie keeps both sides, and every later tie is added to winners as well.
case 0:
winners.Add(side);
break;
}
}
}
}

// Builds a flag set of the surviving sides by casting each side to its SideFlags value; the switch
// below picks the linking pattern from that set.
foreach (BorderSide presentSide
in BorderSides.All)
{ if (resolvedBorders[presentSide] != null) present |= (SideFlags)presentSide; }

switch (present)
{
// For two adjacent survivors the argument is the side whose NextCounterClockwise neighbour is the
// other survivor (Left then Bottom, Bottom then Right, and so on), because LinkCorner joins a side
// with that neighbour.
case SideFlags.Left | SideFlags.Bottom:
LinkCorner(BorderSide.Left);
break;
case SideFlags.Bottom | SideFlags.Right:
LinkCorner(BorderSide.Bottom);
break;
case SideFlags.Right | SideFlags.Top:
LinkCorner(BorderSide.Right);
break;
case SideFlags.Left | SideFlags.Top:
LinkCorner(BorderSide.Top);
break;
// Two opposite survivors are joined straight across.
case SideFlags.Horizontal:
LinkOpposite(BorderSide.Left);
break;
case SideFlags.Vertical:
LinkOpposite(BorderSide.Top);
break;
case SideFlags.Left:
ResolveSingle(BorderSide.Left);
break;
case SideFlags.Bottom:
ResolveSingle(BorderSide.Bottom);
break;
case SideFlags.Right:
ResolveSingle(BorderSide.Right);
break;
case SideFlags.Top:
ResolveSingle(BorderSide.Top);
break;

// For three survivors the argument is chosen so that, inside ResolveThree, previous is the missing
// side and next is the side lying between the two opposite ones.
case SideFlags.Left | SideFlags.Bottom | SideFlags.Right:
ResolveThree(BorderSide.Left);
break;
case SideFlags.Bottom | SideFlags.Right | SideFlags.Top:
ResolveThree(BorderSide.Bottom);
break;
case SideFlags.Left | SideFlags.Right | SideFlags.Top:
ResolveThree(BorderSide.Right);
break;

case SideFlags.Left | SideFlags.Bottom | SideFlags.Top:
ResolveThree(BorderSide.Top);
break;

// All four sides survived. An empty set matches no case and leaves nothing linked.
case SideFlags.Fill:
ResolveAll(BorderSide.Top);
break;
}

// Clips the edges that lost. An original edge with nonzero SortOrder whose resolved copy is null
// gets a fixed link at its end facing opposite, so it stops at the surviving crossing edges.
foreach (BorderSide edgeSide in
BorderSides.All)
{
BorderSide opposite = BorderSides.Opposite(edgeSide);
BorderSide next = BorderSides.NextCounterClockwise(edgeSide);
BorderSide nextOpposite = BorderSides.Opposite(next);
BorderDrawing.BorderEdge border = borders[edgeSide];
if (border != null && resolvedBorders[edgeSide] == null && border.style.SortOrder != 0.0)
{
BorderSide direction = edgeSide;
double limit = double.NegativeInfinity;
BorderDrawing.BorderEdge nextBorder = resolvedBorders[next];
if (nextBorder != null)
{
// The limit is the farthest outer edge, along this side's direction, of the last nodes of the
// surviving crossing edges: position plus half width. Example: a last node at 4 with width 2 gives
// 5, and a second crossing edge reaching 6 raises the limit to 6.
limit = nextBorder.nodes.Last(direction).position[direction]
+ nextBorder.nodes.Last(direction).width / 2;
}
BorderDrawing.BorderEdge oppositeBorder = resolvedBorders[nextOpposite];
if (oppositeBorder != null)
{
limit = Math.Max(limit, oppositeBorder.nodes.Last(direction).position[direction]
+ oppositeBorder.nodes.Last(direction).width / 2);
}
// With no surviving crossing edge, the limit is copied from the fixed offset already set on the
// last node of the surviving opposite edge.
if (Double.IsNegativeInfinity(limit))
{
limit = resolvedBorders[opposite].nodes.Last(nextOpposite).links[edgeSide].offset[direction];
}
foreach (BorderDrawing.BorderNode node
in border.nodes)
{ node.links[opposite] = new BorderDrawing.BorderLink(new SideOffset(limit, direction)); }
}
}
}

/// <summary>
/// Handles a cell where only side survived. If exactly one crossing original edge exists (next or
/// previous, with opposite also absent) and it has the same nonzero line count as side, it is
/// restored into the resolved set and joined to side as a corner. Otherwise every node of side gets
/// a fixed end link toward opposite.
/// </summary>
void ResolveSingle(BorderSide side)
{
BorderSide opposite = BorderSides.Opposite(side);
BorderSide next = BorderSides.NextCounterClockwise(side);
BorderSide previous = BorderSides.Opposite(next);

if (borders[opposite] == null
&& borders[previous] == null
&& borders[next] != null
&& borders[next].style.GetLineCount() != 0.0
&& borders[next].style.GetLineCount() == borders[side].style.GetLineCount()
)
{
resolvedBorders[next] = borders[next];
LinkCorner(side);
}
else
if (borders[opposite] == null
&& borders[previous] != null
&& borders[next] == null
&& borders[previous].style.GetLineCount() != 0.0
&& borders[previous].style.GetLineCount() == borders[side].style.GetLineCount()
)
{
resolvedBorders[previous] = borders[previous];
LinkCorner(previous);
}
else
{
// The limit is the nearer inner edge of the first nodes of the original crossing edges: position
// minus half width, taking the smaller. It starts at 0, so with only previous present it is capped
// at 0, and with neither present it stays 0. Example: next at 3 with width 2 gives 2, previous at
// 5 with width 1 gives 4.5, so the limit is 2.
BorderSide direction = side;
double limit = 0;
BorderDrawing.BorderEdge edge = borders[next];
if (edge != null)
limit = edge.nodes.First(direction).position[direction]
- edge.nodes.First(direction).width / 2;

edge = borders[previous];
if (edge != null)
limit = Math.Min(limit, edge.nodes.First(direction).position[direction]
- edge.nodes.First(direction).width / 2);

foreach (BorderDrawing.BorderNode node in
resolvedBorders[side].nodes)
node.links[opposite] = new BorderDrawing.BorderLink(new SideOffset(limit, side));
}
}
/// <summary>
/// Joins each node of side, indexed toward next, with the node at the same index on the opposite
/// edge, so the opposite edge must have at least as many nodes.
/// </summary>
void LinkOpposite(BorderSide side)
{
BorderSide next = BorderSides.NextCounterClockwise(side);
BorderSide opposite = BorderSides.Opposite(side);
int count = resolvedBorders[side].nodes.Count;

for (int i = 0; i < count; i++)
Link(resolvedBorders[side].nodes[i, next],
resolvedBorders[opposite].nodes[i, next], side, opposite);
}
/// <summary>
/// Joins node i of side, indexed toward next, with node i of next, indexed toward side, so next
/// must have at least as many nodes as side.
/// </summary>
void LinkCorner(BorderSide side)
{
BorderSide next = BorderSides.NextCounterClockwise(side);
int count = resolvedBorders[side].nodes.Count;

for (int i = 0; i < count; i++)
Link(resolvedBorders[side].nodes[i, next],
resolvedBorders[next].nodes[i, side], side, next);
}
/// <summary>
/// Handles three survivors, where previous is the missing side and next crosses between side and
/// opposite.
/// </summary>
void ResolveThree(BorderSide side)
{
BorderSide next = BorderSides.NextCounterClockwise(side);
BorderSide opposite = BorderSides.Opposite(side);
BorderSide previous = BorderSides.Opposite(next);
BorderSide crossSide = next;
BorderSide mainSide = side;
int count = resolvedBorders[side].nodes.Count;
// With one or three nodes the middle index is (count - 1) / 2, so a count of 1 gives 0 and a count
// of 3 gives 1. Two nodes have no middle and skip this step.
if (count != 2)
{
// next's middle node ends at the position of side's middle node plus half its width along
// crossSide, instead of running through it.
resolvedBorders[next].nodes[(count - 1) / 2, mainSide].links[previous] =
new BorderDrawing.BorderLink(new SideOffset(resolvedBorders[side].nodes[(count - 1) / 2, crossSide].position[crossSide] + resolvedBorders[side].nodes[(count - 1) / 2, crossSide].width / 2, crossSide));
Link(resolvedBorders[side].nodes[(count - 1) / 2, crossSide],
resolvedBorders[opposite].nodes[(count - 1) / 2, crossSide], side, opposite);
}

// With more than one node, the outer nodes are joined: side to opposite at the first node, then
// side to next and next to opposite at the two corners.
if (count > 1)
{
Link(resolvedBorders[side].nodes.First(crossSide), resolvedBorders[opposite].nodes.First(crossSide), side, opposite);
Link(resolvedBorders[side].nodes.Last(crossSide), resolvedBorders[next].nodes.Last(mainSide), side, next);
Link(resolvedBorders[next].nodes.First(mainSide), resolvedBorders[opposite].nodes.Last(crossSide), next, opposite);
}
}
/// <summary>
/// Uses the same middle handling as ResolveThree but stops both crossing edges, next and previous,
/// against side's middle node. Then, with more than one node, the loop walks the four corners from
/// side, joining the last node of each side with the last node of its NextCounterClockwise
/// neighbour.
/// </summary>
void ResolveAll(BorderSide side)
{
BorderSide next = BorderSides.NextCounterClockwise(side);
BorderSide opposite = BorderSides.Opposite(side);
BorderSide previous = BorderSides.Opposite(next);
BorderSide current = next;
BorderSide from = side;
int count = resolvedBorders[side].nodes.Count;
if (count != 2)
{
resolvedBorders[next].nodes[(count - 1) / 2, from].links[previous] =
new BorderDrawing.BorderLink(new SideOffset(resolvedBorders[side].nodes[(count - 1) / 2, current].position[current] + resolvedBorders[side].nodes[(count - 1) / 2, current].width / 2, current));
resolvedBorders[previous].nodes[(count - 1) / 2, from].links[next] =
new BorderDrawing.BorderLink(new SideOffset(resolvedBorders[side].nodes[(count - 1) / 2, previous].position[previous] + resolvedBorders[side].nodes[(count - 1) / 2, previous].width / 2, previous));
Link(resolvedBorders[side].nodes[(count - 1) / 2, current],
resolvedBorders[opposite].nodes[(count - 1) / 2, current], side, opposite);
}

if (count > 1)
{
for (int i = 0; i < 4; i++)
{
current = BorderSides.NextCounterClockwise(from);
Link(resolvedBorders[from].nodes.Last(current), resolvedBorders[current].nodes.Last(from), from, current);
from = current;
}
}
}
/// <summary>
/// Joins two nodes both ways. Each node's link at the end opposite its own side points at the other
/// node and records that node's side, which PaintLine and BorderLink.GetOffset read later.
/// </summary>
void Link(BorderDrawing.BorderNode first, BorderDrawing.BorderNode second, BorderSide firstSide, BorderSide secondSide)
{
BorderSide firstOpposite = BorderSides.Opposite(firstSide);
BorderSide secondOpposite = BorderSides.Opposite(secondSide);
first.links[firstOpposite] =
new BorderDrawing.BorderLink(second, secondSide, firstSide);
second.links[secondOpposite] =
new BorderDrawing.BorderLink(first, firstSide, secondSide);
}

/// <summary>
/// Resolution runs over the whole grid first because PaintLine follows links into other cells. Each
/// cell then paints its End and After edges node by node, and null cells are skipped.
/// </summary>
public static void Paint(BorderCell[,] cells, GridContext context, Dalronia.Publisher.Rendering.GraphicsContext graphics)
{
for (int row = 0; row < cells.GetLength(0); row++)
for (int column = 0; column < cells.GetLength(1); column++)
{
BorderCell cell = cells[row, column];
if (cell != null) cell.ResolveBorders(context);
}
for (int row = 0; row < cells.GetLength(0); row++)
for (int column = 0; column < cells.GetLength(1); column++)
if (cells[row, column] != null)
{
if (cells[row, column].borders[context.End] != null)
for (int index = 0; index < cells[row, column].borders[context.End].nodes.Count; index++)
{ PaintLine(row, column, context.End, context.After, index, cells, context, graphics, true); }
if (cells[row, column].borders[context.After] != null)
for (int index = 0; index < cells[row, column].borders[context.After].nodes.Count; index++)
{ PaintLine(row, column, context.After, context.End, index, cells, context, graphics, false); }
}
}

/// <summary>
/// Follows one node index through consecutive cells while the node's link at side points to a node
/// of the same side, so a straight run across several cells is drawn as one line. Nodes are marked
/// visited, and reaching one already drawn from an earlier cell returns at once. End edges advance
/// by column and After edges by row.
/// </summary>
static void PaintLine(int row, int column, BorderSide side, BorderSide direction, int index,
BorderCell[,] cells, GridContext context, Dalronia.Publisher.Rendering.GraphicsContext graphics, bool isEnd)
{
BorderDrawing.BorderNode node;
int endRow = row, endColumn = column;
do
{
node = cells[endRow, endColumn].borders[side].nodes[index, direction];
if (node.visited) return;
node.visited = true;
// The step comes after the read, so when the loop ends endRow or endColumn is one past the cell
// holding lastNode, and endOrigin below is taken from that next cell.
if (side == context.End) endColumn++;
else endRow++;
}
while (node.links[side] != null && node.links[side].target != null
&& node.links[side].targetSide == side);

int weight = cells[row, column].borders[side].style.SortOrder;
// SortOrder 0 and 100 draw nothing here, and the nodes stay marked visited.
if (weight == 0 || weight == 100) return;
BorderDrawing.BorderNode firstNode = cells[row, column].borders[side].nodes[index, direction];
BorderDrawing.BorderNode lastNode = node;
Offset startOrigin = cells[row, column].position;
Offset endOrigin = cells[endRow, endColumn].position;
BorderSide opposite = BorderSides.Opposite(side);
BorderSide crossSide = side;
// An end counts as joined when its link targets a node of a different colour. Joined ends are
// drawn as a filled four-point shape reaching into the crossing node, instead of as a stroked
// line.
bool startJoined = firstNode.links[opposite].target != null && !(firstNode.links[opposite].target.color == firstNode.color);
bool endJoined = lastNode.links[side].target != null && !(lastNode.links[side].target.color == lastNode.color);
if (startJoined || endJoined)
{
graphics.SetFillColor(node.color); graphics.SetLineWidth(0.0); graphics.SetStrokeColor(node.color);
graphics.SetLineJoin(Dalronia.Drawing.LineCap2.Butt);
if (startJoined)
{
graphics.MoveTo(firstNode.links[opposite].GetOffset(firstNode, 0.5, 0.5, direction, crossSide, true) + startOrigin);
graphics.LineTo(firstNode.links[opposite].GetOffset(firstNode, -0.5, -0.5, direction, crossSide, true) + startOrigin);
}
else
{
// isEnd flips which half of the crossing node an unjoined end reaches: End edges use -0.5 at the
// start and 0.5 at the end, and After edges use the reverse.
graphics.MoveTo(firstNode.links[opposite].GetOffset(firstNode, 0.5, isEnd ? -0.5 : 0.5, direction, crossSide, false) + startOrigin);
graphics.LineTo(firstNode.links[opposite].GetOffset(firstNode, -0.5, isEnd ? -0.5 : 0.5, direction, crossSide, false) + startOrigin);
}
if (endJoined)
{
graphics.LineTo(lastNode.links[side].GetOffset(lastNode, -0.5, 0.5, direction, crossSide, true) + endOrigin);
graphics.LineTo(lastNode.links[side].GetOffset(lastNode, 0.5, -0.5, direction, crossSide, true) + endOrigin);
}
else
{
graphics.LineTo(lastNode.links[side].GetOffset(lastNode, -0.5, isEnd ? 0.5 : -0.5, direction, crossSide, false) + endOrigin);
graphics.LineTo(lastNode.links[side].GetOffset(lastNode, 0.5, isEnd ? 0.5 : -0.5, direction, crossSide, false) + endOrigin);
}
graphics.ResetToOrigin(); graphics.FillEvenOdd();
}
else
if (cells[row, column].borders[side].style.GetLineCount() > 0)
{
graphics.SetLineWidth(node.width); graphics.SetLineJoin(Dalronia.Drawing.LineCap2.Butt); graphics.SetStrokeColor(node.color);
graphics.SetDash(new Dalronia.Drawing.DashPattern(null));
graphics.MoveTo(firstNode.links[opposite].GetOffset(firstNode, 0, isEnd ? -0.5 : 0.5, direction, crossSide, false) + startOrigin);
graphics.LineTo(lastNode.links[side].GetOffset(lastNode, 0, isEnd ? 0.5 : -0.5, direction, crossSide, false) + endOrigin);
graphics.StrokePath();
}
else
{
// Styles with no line count paint themselves. They are told whether the start cell's resolved edge
// on side and the end cell's resolved edge on the opposite side survived.
bool startResolved = cells[row, column].resolvedBorders[side] != null;
bool endResolved = cells[endRow, endColumn].resolvedBorders[opposite] != null;
Offset startPoint = firstNode.links[opposite].GetOffset(firstNode, 0, isEnd ? -0.5 : 0.5, direction, crossSide, false) + startOrigin;
Offset endPoint = lastNode.links[side].GetOffset(lastNode, 0, isEnd ? 0.5 : -0.5, direction, crossSide, false) + endOrigin;
cells[row, column].borders[side].style.Paint(startPoint, startResolved, endPoint, endResolved, cells[row, column].borders[side], graphics);
}
}
}
#endregion

#region BorderDrawing
/// <summary>
/// Represents styles of cell borders.
/// </summary>
public class BorderDrawing
{
/// <summary>
/// Draws one border line by building a one-row grid of two cells at start and end. The same edge
/// instance is passed in different positions of SideMap.FromStartEnd, and the normal Paint path
/// then runs.
/// </summary>
public static void DrawLine(Dalronia.Publisher.Rendering.GraphicsContext graphics,
double width, Dalronia.Drawing.Colors.ColorValue color,
BorderStyle style,
Offset start, Offset end, GridContext context)
{
BorderCell[,] cells = new BorderCell[1, 2];
BorderDrawing.BorderEdge edge = new BorderDrawing.BorderEdge(new Border(width, color, style, false), 0,
context.Before, context, context.Before);
cells[0, 0] = new BorderCell(start,
SideMap<BorderEdge>.FromStartEnd(context, null, null, null, edge));
cells[0, 1] = new BorderCell(end,
SideMap<BorderEdge>.FromStartEnd(context, null, null, edge, null));
BorderCell.Paint(cells, context, graphics);
}

#region BorderInfo
/// <summary>
/// One side of a cell's border: its nodes (built by the style's CreateNodes and ordered by
/// direction), plus its width, colour and style. CompareTo ranks edges when sides conflict.
/// </summary>
public class BorderEdge : IComparable<BorderEdge>
{
public BorderEdge(Border border, double position, BorderSide direction, GridContext context, BorderSide side)
{
nodes = new Dalronia.Collections.NodeGrid<BorderNode>(
border.Style.CreateNodes(border, position, direction, context, side), direction);
width = border.Length;
style = border.Style;
color = border.Color;
}
internal double width;
internal Dalronia.Collections.NodeGrid<BorderNode> nodes;
internal Dalronia.Drawing.Colors.ColorValue color;
internal BorderStyle style;

/// <summary>
/// Returns 1 when this edge beats other. Missing, colourless, None or Hidden edges lose, and other
/// is checked first, so two such edges give 1. Otherwise it compares DeflateWidth(width) times
/// SortOrder, then SortOrder alone, then three BlendedChannel values of the colours. A full tie
/// gives 1 if this style has zero lines, and 0 otherwise.
/// </summary>
public int CompareTo(BorderEdge other)
{
if (other == null
|| other.color == null
|| other.style == BorderStyle.None || other.style == BorderStyle.Hidden)
return 1;
if (color == null || style == BorderStyle.None || style == BorderStyle.Hidden)
return -1;
int result;
double weightedWidth = style.DeflateWidth(width) * style.SortOrder;
result = weightedWidth.CompareTo(other.style.DeflateWidth(other.width) * other.style.SortOrder);
if (result != 0) return result;
result = style.SortOrder.CompareTo(other.style.SortOrder);
if (result != 0) return result;
double full = Border.BlendedChannel(color, 1, 1);
result = full.CompareTo(
Border.BlendedChannel(other.color, 1, 1));
if (result != 0) return result;
double partial = Border.BlendedChannel(color, 0, 1);
result = partial.CompareTo(Border.BlendedChannel(other.color, 0, 1));
if (result != 0) return result;
result = Border.BlendedChannel(color, 0, 0).CompareTo(Border.BlendedChannel(other.color, 0, 0));
if (result != 0) return result;
if (style.GetLineCount() == 0.0) return 1;
return 0;
}
}
#endregion
#region BorderInfo2

/// <summary>
/// Inner class to work with border info
/// </summary>
internal class BorderNode
{
/// <summary>
/// A single line of an edge, with its own colour, width and position. links start empty and are
/// keyed by the side NextCounterClockwise of position.side, and visited is cleared here and set by
/// PaintLine.
/// </summary>
public BorderNode(Dalronia.Drawing.Colors.ColorValue color, double width, SideOffset position)
{
this.color = color;
this.width = width;
this.position = position;
this.visited = false;
this.links =
new Dalronia.Arabic.ValueSidePair<BorderLink>(null, null, BorderSides.NextCounterClockwise(position.side));
}
internal SideOffset position;
internal double width;
internal Dalronia.Drawing.Colors.ColorValue color;
internal Dalronia.Arabic.ValueSidePair<BorderLink> links;
internal bool visited;
}
#endregion

#region BorderVertex
/// <summary>
/// Describes what a node end meets: either a fixed SideOffset (target null) or another node
/// together with the side that node belongs to.
/// </summary>
internal class BorderLink
{
private readonly BorderSide side;
public SideOffset offset;
internal BorderNode target;
internal BorderSide targetSide;

public BorderLink(SideOffset offset)
{ this.offset = offset; }
public BorderLink(BorderNode target, BorderSide targetSide, BorderSide side)
{
this.target = target;
this.side = side;
this.targetSide = targetSide;
}
/// <summary>
/// Along direction, the point is the node position plus factor times its width; for example,
/// position 10, width 2 and factor -0.5 give 9. Across, it uses the fixed offset when there is no
/// target, or the target's position plus targetFactor times its width when the target lies on
/// direction. When the target lies opposite, mirror flips that sign, and a perpendicular target
/// throws.
/// </summary>
public Offset GetOffset(BorderNode node, double factor, double targetFactor,
BorderSide direction, BorderSide crossSide,
bool mirror)
{
Offset result =
BorderSides.ToPoint(direction, node.position[direction] + factor * node.width);
if (target == null)
result += BorderSides.ToPoint(crossSide, offset[crossSide]);
else
{
if (targetSide == direction)
result += BorderSides.ToPoint(crossSide, target.position[crossSide] + targetFactor * target.width);
else
if (BorderSides.IsOpposite(direction, targetSide))
result += BorderSides.ToPoint(crossSide, target.position[crossSide] + (mirror ? -targetFactor * target.width : targetFactor * target.width));
else
throw new InvalidOperationException();
}
return result;
}
}
#endregion
}
#endregion

#region SideOffset
/// <summary>
/// A signed distance tied to one side. Reading or writing through the opposite side negates it, so
/// new SideOffset(3, Left)[Right] is -3, and any perpendicular side throws.
/// </summary>
internal struct SideOffset
{
/// <summary>
/// Initializes a new instance of the <see cref="SideOffset"></see> structure.
/// </summary>
/// <param name="amount">A value to set an orthogonal component of an instance.</param>
/// <param name="side">
/// A <see cref="BorderSide"></see> value that sets a direction
/// for which the instance is constructed.
/// </param>
public SideOffset(double amount, BorderSide side)
{
this.amount = amount;
this.side = side;
}
private double amount;
internal readonly BorderSide side;
public double this[BorderSide direction]
{
get
{
if (direction == side)
return amount;
if (BorderSides.IsOpposite(direction, side))
return -amount;
else
throw new InvalidOperationException();
}
set
{
if (direction == side)
amount = value;
else
if (BorderSides.IsOpposite(direction, side))
amount = -value;
else
throw new InvalidOperationException();
}
}
/// <summary>
/// Adding an offset for the opposite side subtracts it, so (3, Left) + (1, Right) gives (2, Left);
/// perpendicular sides throw.
/// </summary>
public static SideOffset operator +(SideOffset left, SideOffset right)
{
if (left.side == right.side)
return new SideOffset(left.amount + right.amount, left.side);
if (BorderSides.IsOpposite(left.side, right.side))
return new SideOffset(left.amount - right.amount, left.side);
else
throw new InvalidOperationException();
}
/// <summary>
/// Scales the amount and keeps the side.
/// </summary>
public static SideOffset operator *(SideOffset offset, double factor)
{ return new SideOffset(offset.amount * factor, offset.side); }
}
#endregion

}
