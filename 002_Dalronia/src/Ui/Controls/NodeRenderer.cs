/*
 * Draws and hit-tests the connector lines, expand boxes and indicator images for one node
 * collection of a tree, with every step virtual so a subclass can replace it. GetIndent reserves
 * the left margin, SetBounds stores the collection's bounds in its Context, and PaintConnectors
 * reads those bounds plus each node's Context.Bounds. It then walks the rows through PaintNode,
 * which calls PaintExpandGlyph and PaintNodeImage. MouseDown uses GetGlyphBounds, which repeats
 * the glyph geometry of the painting path, so both must be changed together or clicks will miss
 * the drawn boxes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ui.Controls
{
	public class NodeRenderer: IControlLayout
	{
		public virtual void Initialize(NodeTreeControl tree)
		{
		}
		
		public virtual void Uninitialize(NodeTreeControl tree)
		{
		}
		
		/// <summary>
		/// A collection is the root level only if it is the very same object as tree.Nodes; an
		/// equal but distinct collection does not count.
		/// </summary>
		public virtual bool IsRootLevel(NodeTreeControl tree, BookmarkNodeCollection nodes)
		{
			return ReferenceEquals(tree.Nodes, nodes);
		}
		
		/// <summary>
		/// With LinesColumnWidth 16 and IndicatorSize.Width 12, a root with connectors and
		/// indicators gets 28, a root without connectors but with indicators gets 12, a child level
		/// gets 28 with AllLevels and 16 otherwise.
		/// </summary>
		public virtual Ui.Rendering.ItemPadding GetIndent(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics graphics)
		{
			int width = tree.LinesColumnWidth;
			if (IsRootLevel(tree, nodes))
			{
				if (!ShowsLeftConnector(tree, nodes) && !ShowsRightConnector(tree, nodes))
					width = 0;
				if (tree.Indicators != ControlFlags.None)
					width += tree.IndicatorSize.Width;
			} 
			else 
			{
				if (tree.Indicators == ControlFlags.AllLevels)
					width += tree.IndicatorSize.Width;
			}
			
			return new Ui.Rendering.ItemPadding(width, 0, 0, 0);
		}
		
		public virtual void SetBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, Rectangle bounds)
		{
			nodes.Context.Bounds = bounds;
		}
		
		/// <summary>
		/// Uses the bounds stored by SetBounds, so it gives stale answers until SetBounds has run
		/// for this layout.
		/// </summary>
		public virtual bool IntersectsWith(NodeTreeControl tree, BookmarkNodeCollection nodes, Rectangle rect)
		{
			return nodes.Context.Bounds.IntersectsWith(rect);
		}
		
		public virtual void PaintConnectors(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics graphics, Rectangle clipRect, bool showLines)
		{
			if (!showLines || nodes.VisibleCount <= 0)
				return;
			
			bool paintRootLines = ShowsLeftConnector(tree, nodes);
			bool paintNodeLines = ShowsRightConnector(tree, nodes);
			// The same rule is repeated in GetGlyphBounds; both must agree or the glyph hit area
			// shifts away from the drawn box.
			bool paintBranchLines = IsRootLevel(tree, nodes) && tree.Indicators != ControlFlags.None || !IsRootLevel(tree, nodes) && tree.Indicators == ControlFlags.AllLevels;
			if (!paintRootLines && !paintNodeLines && !paintBranchLines)
				return;
			
			Pen dotPen = tree.GetLinePen();
			Rectangle BoundRectangle = nodes.Context.Bounds;
			Size imageSize = paintBranchLines ? tree.IndicatorSize : Size.Empty;
			AdjustBounds(tree, nodes, ref BoundRectangle);
			// Despite its name, yPos is the horizontal position of the vertical connector: with
			// Left 0, no indicator and LinesColumnWidth 16 it is 7, and xPos, where horizontal
			// lines end, is 16.
			int yPos = BoundRectangle.Left + imageSize.Width + tree.LinesColumnWidth / 2 - 1;
			int xPos = BoundRectangle.Left + imageSize.Width + tree.LinesColumnWidth;
			// With LineWidth 1, lx is 7 and rx is 8, so edge rows start their horizontal line one
			// pixel further left than middle rows.
			int lx = yPos - tree.LineWidth / 2;
			int rx = yPos + 1;
			int firstNode = nodes.FirstVisibleIndex;
			int lastNode = nodes.LastVisibleIndex;
			if (firstNode >= 0 && lastNode >= 0)
			{
				Rectangle rc = nodes[firstNode].Context.Bounds;
				
				int minY = rc.Top + nodes[firstNode].Context.Bounds.Height / 2;
				rc = nodes[lastNode].Context.Bounds;
				
				int maxF = rc.Top + nodes[lastNode].Context.Bounds.Height / 2;
				if (maxF > clipRect.Bottom)
					maxF = clipRect.Bottom;
				
				if (paintRootLines)
				{
					if (IsRootLevel(tree, nodes))
					{
						// Clamping to the clip top and rounding down to the pen pattern period
						// keeps dots and dashes at the same phase on partial repaints; with Top 38
						// and LineWidth 1, Dot keeps 38 and Dash rounds to 36.
						if (minY < clipRect.Top)
						{
							minY = clipRect.Top;
							switch (tree.LineStyle)
							{
								case LineStyle.Dot:
									minY -= (minY % (2 * tree.LineWidth));
									break;
								case LineStyle.Dash:
									minY -= (minY % (4 * tree.LineWidth));
									break;
							}
						}
						graphics.DrawLine(dotPen, yPos, minY, yPos, maxF);
					} 
					else 
					{
						// Below the root the vertical line starts at the collection's top edge
						// rather than the first row centre, so it joins the parent's line.
						graphics.DrawLine(dotPen, yPos, BoundRectangle.Top, yPos, maxF);
					}
				}
				
				// Painting starts at the row under the clip top and stops as soon as PaintNode
				// reports a row below the clip bottom; isEdge uses collection indices, not visible
				// positions.
				for (int i = nodes.IndexFromY(clipRect.Top); i < nodes.Count; i++)
				{
					if (PaintNode(tree, nodes[i], graphics, clipRect, paintRootLines, paintNodeLines, paintBranchLines, i == 0 || i == nodes.Count - 1, dotPen, lx, rx, yPos, xPos, BoundRectangle.Left))
						break;
				}
			}
		}
		
		/// <summary>
		/// Returns true only when a visible node starts below clipRect.Bottom, telling the caller
		/// to stop; hidden nodes and every other case return false.
		/// </summary>
		public virtual bool PaintNode(NodeTreeControl tree, TreeNode2 node, Graphics graphics, Rectangle clipRect, bool paintRootLines, bool paintNodeLines, bool paintBranchLines, bool isEdge, Pen pen, int leftX, int rightX, int glyphX, int lineEnd, int imageX)
		{
			if (node.Visible)
			{
				Rectangle rc = node.Context.Bounds;
				if (rc.Top > clipRect.Bottom)
					return true;
				
				int rowCenter = rc.Top + rc.Height / 2;
				if (paintRootLines)
				{
					if (isEdge)
					{
						graphics.DrawLine(pen, leftX, rowCenter, lineEnd, rowCenter);
					} 
					else 
					{
						graphics.DrawLine(pen, rightX, rowCenter, lineEnd, rowCenter);
					}
				}
				
				if (paintNodeLines)
				{
					PaintExpandGlyph(tree, node, graphics, glyphX, rowCenter);
				}
				
				if (paintBranchLines)
				{
					if (node.Indicator != MessageIcon.None)
					{
						PaintNodeImage(tree, node, graphics, imageX, rowCenter);
					}
					// In ExpandedChildren mode only indicator images of expanded children are
					// drawn, with root and node lines switched off; a child beyond the clip ends
					// just this inner loop.
					if (tree.Indicators == ControlFlags.ExpandedChildren && node.Expanded)
					{
						for (int i = 0; i < node.Nodes.Count; i++)
						{
							TreeNode2 child = node.Nodes[i];
							if (child.Visible)
							{
								if (PaintNode(tree, child, graphics, clipRect, false, false, paintBranchLines, i == 0 || i == node.Nodes.Count - 1, pen, leftX, rightX, glyphX, lineEnd, imageX))
									break;
							}
						}
					}
				}
			}
			return false;
		}
		
		public virtual void PaintNodeImage(NodeTreeControl tree, TreeNode2 node, Graphics graphics, int x, int y)
		{
			// The image is disposed right after drawing, so this method takes ownership of each
			// image GetIndicatorImage hands it.
			Image image = tree.GetIndicatorImage(node.Indicator);
			graphics.DrawImage(image, x, y - tree.IndicatorSize.Height / 2);
			image.Dispose();
		}
		
		public virtual void PaintExpandGlyph(NodeTreeControl tree, TreeNode2 node, Graphics graphics, int x, int y)
		{
			bool isBranch = node.Nodes.VisibleCount > 0;
			// Leaf nodes get a box only when ShowBoxWithoutChildren is set; themed style draws
			// branches only.
			if (!tree.ShowBoxWithoutChildren && !isBranch)
				return;
			
			Rectangle symbolRect = new Rectangle(x, y, 0, 0);
			if (tree.ThemesEnabled && tree.BoxRenderStyle == ScrollKind.Themed)
			{
				if (isBranch)
				{
					Size imageSize = tree.ThemePartSize;
					int halfHeight = imageSize.Height / 2;
					int halfWidth = tree.ThemePartSize.Width / 2;
					symbolRect.Y -= halfHeight;
					symbolRect.X -= halfWidth;
					symbolRect.Size = tree.ThemePartSize;
					tree.DrawExpander(graphics, symbolRect, node.IsExpanded);
				}
				return;
			}
			
			bool glyphStyle = tree.BoxRenderStyle == ScrollKind.Gradient;
			// With BoxSize 9, between is 4 and the box spans x-4 to x+4 with width 8, centred on
			// the row.
			int between = tree.BoxSize / 2;
			symbolRect.X -= between;
			symbolRect.Y -= between;
			symbolRect.Width = tree.BoxSize - 1;
			symbolRect.Height = tree.BoxSize - 1;
			if (glyphStyle)
			{
				Rectangle glyphRect = symbolRect;
				// The brush rectangle is one pixel larger on each side than the filled box, so the
				// gradient's ends fall outside the box.
				glyphRect.Inflate(1, 1);
				using (Brush lgbrush = new LinearGradientBrush(glyphRect, tree.BoxFillColor, tree.BackColor, 225f))
				{
					graphics.FillRectangle(lgbrush, symbolRect);
				}
				using (Pen p1 = new Pen(tree.BoxBorderColor, 1f))
				{
					using (Pen p2 = new Pen(ControlPaint.Light(tree.BoxBorderColor, 1f)))
					{
						// Right and bottom edges use the border colour and top and left a
						// lightened one, giving a raised look.
						graphics.DrawLine(p1, symbolRect.Left + 1, symbolRect.Bottom, symbolRect.Right - 1, symbolRect.Bottom);
						graphics.DrawLine(p1, symbolRect.Right, symbolRect.Top + 1, symbolRect.Right, symbolRect.Bottom - 1);
						graphics.DrawLine(p2, symbolRect.Left + 1, symbolRect.Top, symbolRect.Right - 1, symbolRect.Top);
						graphics.DrawLine(p2, symbolRect.Left, symbolRect.Top + 1, symbolRect.Left, symbolRect.Bottom - 1);
					}
				}
			} 
			else 
			{
				graphics.FillRectangle(tree.GetBoxFillBrush(), symbolRect);
				graphics.DrawRectangle(tree.GetBoxBorderPen(), symbolRect);
			}
			
			if (isBranch)
			{
				// Boxes smaller than 7 pixels leave no room for a sign, so only the box is drawn.
				if (tree.BoxSize < 7)
					return;
				
				Pen p = tree.GetGlyphPen();
				// With BoxSize 9, off is 2: the minus runs from centre-2 to centre+2, and a
				// collapsed node adds the vertical stroke to make a plus.
				int off = tree.BoxSize / 3 - 1;
				graphics.DrawLine(p, symbolRect.X + between, symbolRect.Y + between, symbolRect.X + between - off, symbolRect.Y + between);
				graphics.DrawLine(p, symbolRect.X + between, symbolRect.Y + between, symbolRect.X + between + off, symbolRect.Y + between);
				if (!node.IsExpanded)
				{
					graphics.DrawLine(p, symbolRect.X + between, symbolRect.Y + between, symbolRect.X + between, symbolRect.Y + between - off);
					graphics.DrawLine(p, symbolRect.X + between, symbolRect.Y + between, symbolRect.X + between, symbolRect.Y + between + off);
				}
			} 
			else 
			{
				graphics.DrawLine(tree.GetGlyphPen(), new PointF(symbolRect.X + between, symbolRect.Y + between), new PointF(symbolRect.X + between + 0.1f, symbolRect.Y + between));
			}
		}
		
		/// <summary>
		/// Empty hook; PaintConnectors and GetGlyphBounds both pass the collection bounds through
		/// it, so an override moves lines and hit area alike.
		/// </summary>
		public virtual void AdjustBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, ref Rectangle bounds)
		{
		}
		
		public virtual bool ShowsLeftConnector(NodeTreeControl tree, BookmarkNodeCollection nodes)
		{
			// A zero-width lines column turns off both connector kinds whatever the visibility
			// settings say.
			if (tree.LinesColumnWidth == 0)
				return false;

			switch (tree.LineVisibility)
			{
				case ButtonKind.None:
					return false;
				case ButtonKind.RootOnly:
					return IsRootLevel(tree, nodes);
				case ButtonKind.ChildrenOnly:
					return !IsRootLevel(tree, nodes);
				// Any ButtonKind other than the three listed shows the connector on all levels.
				default:
					return true;
			}
		}
		
		public virtual bool ShowsRightConnector(NodeTreeControl tree, BookmarkNodeCollection nodes)
		{
			if (tree.LinesColumnWidth == 0)
				return false;

			switch (tree.BoxVisibility)
			{
				case ButtonKind.None:
					return false;
				case ButtonKind.RootOnly:
					return IsRootLevel(tree, nodes);
				case ButtonKind.ChildrenOnly:
					return !IsRootLevel(tree, nodes);
				default:
					return true;
			}
		}
		
		public virtual bool MouseDown(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node, MouseButtons button, Point point)
		{
			// Only left clicks on nodes with visible children count, and only where boxes are
			// shown at this level.
			if (button == MouseButtons.Left && node != null && node.Nodes.VisibleCount > 0 && ShowsRightConnector(tree, nodes))
			{
				Rectangle active = GetGlyphBounds(tree, nodes, node);
				// Growing the box by 2 pixels on each side makes an 8×8 box a 12×12 target, so
				// near misses still toggle.
				active.Inflate(2, 2);
				if (active.Contains(point))
				{
					if (node.Expanded)
					{
						if (node.Observer.CanCollapse(tree, node, false, true))
							node.Collapse();
					} 
					else 
					{
						if (node.Observer.CanExpand(tree, node, false, true))
							node.Expand();
					}
					// Returns true even when the observer vetoes the change, so the click is
					// consumed either way.
					return true;
				}
			}
			return false;
		}
		
		public virtual bool MouseMove(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node, Point point)
		{
			return false;
		}
		
		/// <summary>
		/// Repeats the centre and size arithmetic of PaintConnectors and PaintExpandGlyph; in
		/// themed style it returns a box even for leaves, which MouseDown never asks for.
		/// </summary>
		public virtual Rectangle GetGlyphBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node)
		{
			Rectangle nodeRect = nodes.Context.Bounds;
			Rectangle nodeBounds = node.Context.Bounds;
			AdjustBounds(tree, nodes, ref nodeRect);
			bool paintBranchLines = IsRootLevel(tree, nodes) && tree.Indicators != ControlFlags.None || !IsRootLevel(tree, nodes) && tree.Indicators == ControlFlags.AllLevels;
			Size imageSize = paintBranchLines ? tree.IndicatorSize : Size.Empty;
			int yPos = nodeRect.Left + imageSize.Width + tree.LinesColumnWidth / 2 - 1;
			int xPos = nodeBounds.Top + nodeBounds.Height / 2;
			Rectangle symbolRect = new Rectangle(yPos, xPos, 0, 0);
			if (tree.ThemesEnabled && tree.BoxRenderStyle == ScrollKind.Themed)
			{
				Size imageSize2 = tree.ThemePartSize;
				int halfHeight = imageSize2.Height / 2;
				int halfWidth = tree.ThemePartSize.Width / 2;
				symbolRect.Y -= halfHeight;
				symbolRect.X -= halfWidth;
				symbolRect.Size = tree.ThemePartSize;
				
				return symbolRect;
			}
			
			int between = tree.BoxSize / 2;
			symbolRect.X -= between;
			symbolRect.Y -= between;
			symbolRect.Width = tree.BoxSize - 1;
			symbolRect.Height = tree.BoxSize - 1;
			return symbolRect;
		}

		public virtual void ResetSelection(NodeTreeControl tree, BookmarkNodeCollection nodes)
		{
			foreach (TreeNode2 node in nodes)
			{
				// Each node in the collection is removed from the selection before NodesHidden is
				// called once at the end.
				tree.RemoveFromSelection(node, true);
			}
			tree.NodesHidden(false);
		}
		
		public virtual void BeginPaint(NodeTreeControl tree)
		{
		}
		
		public virtual void PaintOverlay(NodeTreeControl tree, Graphics graphics, ArrayList items)
		{
		}
		
		public virtual void FillItems(NodeTreeControl tree, ArrayList items)
		{
		}

		// The tree calls these by the interface's names: a double click bubbling up to the collection,
		// the owner's resize (the group fill follows the view size) and the overlay painted after the nodes.
		bool IControlLayout.DoubleClick(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node, Point point)
		{
			// Returns whatever MouseMove returns, which is false in this class unless a subclass
			// overrides MouseMove.
			return MouseMove(tree, nodes, node, point);
		}

		void IControlLayout.OnOwnerResized(NodeTreeControl tree)
		{
			BeginPaint(tree);
		}

		void IControlLayout.Paint(NodeTreeControl tree, Graphics graphics, ArrayList items)
		{
			PaintOverlay(tree, graphics, items);
		}
	}
}
