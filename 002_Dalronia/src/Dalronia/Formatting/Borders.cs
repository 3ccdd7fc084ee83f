/*
 * Holds the geometry and ranking of table border lines. BorderOffset is a signed distance tied to
 * one side; reading it through the opposite side flips its sign. A BorderSegment holds a border's
 * width, colour, style and a grid of SegmentJoints that the style builds, and CompareTo ranks two
 * segments that meet at a point. Each joint keeps a JointLink per side. A link either points at
 * another joint or holds a fixed offset, and ComputePoint turns a joint plus its link into a
 * drawing point. DrawLine wraps one segment in a one-by-two CellBorders grid and hands it to
 * CellBorders.Paint.
 */
using System;
using Dalronia.Arabic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Formatting
{
	using CellOffset = Dalronia.Vector;
	using Measure = Dalronia.SideHelper;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
	struct BorderOffset
	{
		/// <summary>
		/// Signed distance that is always measured toward side; the sign flips whenever it is read
		/// or written through the opposite side.
		/// </summary>
		double amount;

		internal readonly Side side;
		
		public BorderOffset(double amount, Side side)
		{
			this.amount = amount;
			this.side = side;
		}
		
		/// <summary>
		/// With amount 3, reading through side gives 3 and reading through the side AreOpposite
		/// pairs with it gives -3; any other side throws, and the setter keeps the same rule.
		/// </summary>
		public double this[Side direction]
		{
			get
			{
				if (direction == side) return amount;
				if (Measure.AreOpposite(direction, side)) return -amount;
				throw new InvalidOperationException();
			}
			set
			{
				if (direction == side) amount = value;
				else if (Measure.AreOpposite(direction, side)) amount = -value;
				else throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Offsets on the same side add, while offsets on opposite sides subtract and keep the left
		/// side: (5, s) + (2, opposite of s) gives (2 subtracted) 3 on s. Perpendicular sides
		/// cannot be combined and throw.
		/// </summary>
		public static BorderOffset operator +(BorderOffset left, BorderOffset right)
		{
			if (left.side == right.side) return new BorderOffset(left.amount + right.amount, left.side);
			if (Measure.AreOpposite(left.side, right.side)) return new BorderOffset(left.amount - right.amount, left.side);
			throw new InvalidOperationException(); 
		}

		public static BorderOffset operator *(BorderOffset offset, double factor)
		{
			return new BorderOffset(offset.amount * factor, offset.side); 
		}
	}
	
	class BorderLines
	{
		/// <summary>
		/// One border line as it reaches a grid point: the style's segments are laid out in a
		/// NodeGrid ordered along direction, one joint per drawn line.
		/// </summary>
		public class BorderSegment : IComparable<BorderSegment>
		{
			internal double width;
			internal NodeGrid<SegmentJoint> joints;
			internal ColorValue color;
			internal BorderStyle style;
			
			public BorderSegment(Border border, double offset, Side direction, CellRange range, Side side)
			{
				joints = new NodeGrid<SegmentJoint>(border.Style.GetSegments(border, offset, direction, range, side), direction);
				width = border.Length;
				style = border.Style;
				color = border.Color;
			}
			
			public int CompareTo(BorderSegment other)
			{
				// An absent, colourless or hidden other side always loses, even when this side is
				// hidden too; a colourless or hidden side of this one loses to any other.
				if (other == null || other.color == null || other.style == BorderStyle.None || other.style == BorderStyle.Hidden) return 1;
				if (color == null || style == BorderStyle.None || style == BorderStyle.Hidden) return -1;
				Int32 result;
				// Ranks first by the style-deflated width scaled by the style's SortOrder, so a
				// wider line or a higher-order style wins.
				double weight = style.DeflateWidth(width) * style.SortOrder;
				if ((result = weight.CompareTo(other.style.DeflateWidth(other.width) * other.style.SortOrder)) != 0) return result;
				if ((result = style.SortOrder.CompareTo(other.style.SortOrder)) != 0) return result;
				// Ties on width and style fall back to blended colour channels, compared in a
				// fixed order with the same arguments on both sides.
				double firstChannel = Border.BlendedChannel(color, 1, 1);
				if ((result = firstChannel.CompareTo(Border.BlendedChannel(other.color, 1, 1))) != 0) return result;
				double secondChannel = Border.BlendedChannel(color, 0, 1);
				if ((result = secondChannel.CompareTo(Border.BlendedChannel(other.color, 0, 1))) != 0) return result;
				if ((result = Border.BlendedChannel(color, 0, 0).CompareTo(Border.BlendedChannel(other.color, 0, 0))) != 0) return result;
				// Fully equal segments count as a tie only when the style draws at least one line;
				// otherwise this side wins.
				return style.GetLineCount() != 0 ? 0 : 1;
			}
		}

		/// <summary>
		/// One line of a segment. PaintLine sets painted so that a run shared by several cells is
		/// drawn only once.
		/// </summary>
		internal class SegmentJoint
		{
			internal BorderOffset offset;
			internal double width;
			internal ColorValue color;
			internal ValueSidePair<JointLink> neighbors;
			internal bool painted;
			
			public SegmentJoint(ColorValue color, double width, BorderOffset offset)
			{
				this.color = color;
				this.width = width;
				this.offset = offset;
				painted = false;
				// Starts with no links on either side; the join methods in CellBorders fill it in.
				neighbors = new ValueSidePair<JointLink>(null, null, Measure.NextClockwise(offset.side));
			}
		}
		
		/// <summary>
		/// With a null target the link is a fixed stop at offset; otherwise it names the joint it
		/// meets and the side that joint belongs to.
		/// </summary>
		internal class JointLink
		{
			private readonly Side side;
			public BorderOffset offset;
			internal SegmentJoint target;
			internal Side targetSide;
			public JointLink(BorderOffset offset)
			{
				this.offset = offset;
			}
			
			public JointLink(SegmentJoint target, Side targetSide, Side side)
			{
				this.target = target;
				this.side = side;
				this.targetSide = targetSide;
			}
			
			/// <summary>
			/// The coordinate along direction is the joint's offset plus along times its width. For
			/// example, offset 10, width 2 and along 0.5 give 11. Across axis the point takes the
			/// fixed offset, or the target's offset plus across times the target's width. When
			/// reverse is set and the target lies on the opposite side, the sign of across flips.
			/// </summary>
			public CellOffset ComputePoint(SegmentJoint joint, double along, double across, Side direction, Side axis, Side measureSide, bool reverse)
			{
				CellOffset point = Measure.ToVector(direction, joint.offset[direction] + along * joint.width);
				if (target == null) point += Measure.ToVector(axis, offset[measureSide]);
				else if (targetSide == direction) point += Measure.ToVector(axis, target.offset[measureSide] + across * target.width);
				else if (Measure.AreOpposite(direction, targetSide)) point += Measure.ToVector(axis, target.offset[measureSide] + (reverse ? -across  * target.width : across * target.width));
				else throw new InvalidOperationException();
				return point;
			}
		}
		
		/// <summary>
		/// The same segment object goes into different slots of the two cells' side maps, so both
		/// cells share its joints. Paint then draws it as one run from start to end.
		/// </summary>
		public static void DrawLine(StateTrackingCanvas canvas, Double lineWidth, ColorValue color, BorderStyle style, CellOffset start, CellOffset end, CellRange range)
		{
			var cells = new CellBorders[1, 2];
			var segment = new BorderSegment(new Border(lineWidth, color, style, false), 0, range.Middle, range, range.Middle);
			cells[0, 0] = new CellBorders(start, SideMap<BorderSegment>.FromStartEnd(range, null, null, null, segment));
			cells[0, 1] = new CellBorders(end, SideMap<BorderSegment>.FromStartEnd(range, null, null, segment, null));
			CellBorders.Paint(cells, range, canvas);
		}
	}
}
