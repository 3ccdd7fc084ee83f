/*
 * Lays out and paints a NodeTree's connector lines, expand boxes and indicator images for one node
 * collection at a time, and handles clicks on those boxes. GetPadding reserves the left column
 * that DrawConnectors later draws into. DrawConnectors reads the bounds that SetBounds stored in
 * LayoutInfo, so layout must run before painting. GetGlyphBounds repeats DrawConnectors' geometry,
 * so the click target in MouseDown lines up with the drawn box. The empty virtual hooks leave room
 * for subclasses to add behaviour.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace Ui.Controls
{
	internal class TreeRenderer : IControlLayout
	{
		#region Public Methods

		public virtual void Initialize(NodeTree tree)
		{
		}

		public virtual void Release(NodeTree tree)
		{
		}

		/// <summary>
		/// Uses reference equality, so only the tree's own top collection counts as the root level.
		/// </summary>
		public virtual bool IsRootLevel(NodeTree tree, NodeCollection nodes)
		{
			// Root nodes are top level nodes
			return (tree.Nodes == nodes);
		}

		/// <summary>
		/// Worked example with LinesColumnWidth 19 and a glyph width of 16: at root level with
		/// lines shown and an indicator mode other than None, the padding is 35. At root level with
		/// neither lines nor boxes and mode None, it is 0. For a child collection under
		/// RootAndChildren, it stays 19.
		/// </summary>
		public virtual Crownwood.DotNetMagic.Painting.Padding2 GetPadding(NodeTree tree, 
			NodeCollection nodes, Graphics g)
		{
			int left = tree.LinesColumnWidth;

			if (IsRootLevel(tree, nodes))
			{
				if (!ShowLeadingLine(tree, nodes) && !ShowTrailingLine(tree, nodes))
				{
					left = 0;
				}

				if (tree.NodeIndicatorMode != IndentStyle.None)
					left += tree.GlyphSize.Width;
			}
			else if (tree.NodeIndicatorMode == IndentStyle.AllLevels)
				left += tree.GlyphSize.Width;


			return new Crownwood.DotNetMagic.Painting.Padding2(left, 0, 0, 0);
		}


		public virtual void SetBounds(NodeTree tree, NodeCollection nodes, Rectangle bounds)
		{
			nodes.LayoutInfo.Bounds = bounds;
		}

		public virtual bool IntersectsWith(NodeTree tree, NodeCollection nodes,
			Rectangle rect)
		{
			return nodes.LayoutInfo.Bounds.IntersectsWith(rect);
		}

		public virtual void DrawConnectors(NodeTree tree, NodeCollection nodes,
			Graphics g, Rectangle clipRect, bool drawLines)
		{
			// Nothing is drawn when drawLines is false or the collection has no visible nodes.
			if (drawLines && nodes.VisibleCount > 0)
			{
				bool showLeading = ShowLeadingLine(tree, nodes);
				bool showTrailing = ShowTrailingLine(tree, nodes);
				// Because && binds tighter than ||, images show at root level for any mode except
				// None, and below root level only for AllLevels. This is the same rule GetPadding
				// uses.
				bool showImages = IsRootLevel(tree, nodes) && (tree.NodeIndicatorMode != IndentStyle.None)
					|| !IsRootLevel(tree, nodes) && tree.NodeIndicatorMode == IndentStyle.AllLevels;

				if (showLeading || showTrailing || showImages)
				{
					Pen linePen = tree.GetLinePen();

					Rectangle bounds = nodes.LayoutInfo.Bounds;
					Size glyphSize = showImages? tree.GlyphSize: Size.Empty;

					AdjustNodeBounds(tree, nodes, ref bounds);

					// Example with bounds.Left 0, glyph width 16, column 19 and LineWidth 1: lineX
					// = 0 + 16 + 9 - 1 = 24, lineEnd = 35, edgeLineStart = 24 and lineStart = 25.
					int lineX = bounds.Left + glyphSize.Width
						+ tree.LinesColumnWidth / 2 - 1;
					int lineEnd = bounds.Left + glyphSize.Width
						+ tree.LinesColumnWidth;
					int edgeLineStart = lineX - tree.LineWidth / 2;
					int lineStart = lineX + 1;

                    int first = nodes.FirstVisibleIndex;
					int last = nodes.LastVisibleIndex;

					if (first >= 0 && last >= 0)
					{
						Rectangle firstBounds = nodes[first].LayoutInfo.Bounds;
						// The vertical line runs between the centres of the first and last visible
						// nodes, with its bottom cut off at the clip rectangle.
						int top = firstBounds.Top + nodes[first]
							.LayoutInfo.Bounds.Height / 2;
						Rectangle lastBounds = nodes[last].LayoutInfo.Bounds;
						int bottom = lastBounds.Top + nodes[last]
							.LayoutInfo.Bounds.Height / 2;

						if (bottom > clipRect.Bottom)
							bottom = clipRect.Bottom;

						if (showLeading)
						{
							if (IsRootLevel(tree, nodes))
							{
								// At root level the top is clipped and then moved down to a
								// multiple of the dot or dash period, so the pattern keeps the
								// same phase whichever region is repainted. For example, with Dot,
								// LineWidth 1 and a top of 101, the top becomes 100.
								if (top < clipRect.Top)
								{
									top = clipRect.Top;

									switch (tree.LineStyle)
									{
										case LineStyle.Dot:
											top -= top % (2 * tree.LineWidth);
											break;
										
										case LineStyle.Dash:
											top -= top % (4 * tree.LineWidth);
											break;
									}
								}

								g.DrawLine(linePen, lineX, top, lineX, bottom);
							}
							else
							{
								// Below root level the line starts at the collection's top edge
								// instead of the first node's centre, and its top is not clipped.
								g.DrawLine(linePen, lineX, bounds.Top, lineX,
									bottom);
							}
						}

						// The loop starts from the node at the clip top and stops as soon as
						// DrawNode reports a node below the clip. Indexes 0 and Count-1 are passed
						// as edge nodes.
						for (int i = nodes.IndexFromTop(clipRect.Top);
							i < nodes.Count; i++)
						{
							// The arguments map as follows: showLeading becomes drawLines,
							// showTrailing becomes drawGlyphs, lineX becomes the glyph centre and
							// bounds.Left becomes the image x.
							if (DrawNode(tree, nodes[i], g, clipRect,
								showLeading, showTrailing,
								showImages, i == 0
								|| i == nodes.Count - 1,
								linePen, edgeLineStart, lineStart, lineX, 
								lineEnd, bounds.Left))
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true only for a visible node that starts below the clip bottom, which tells the
		/// caller to stop; hidden nodes return false and are skipped. Edge nodes start their
		/// horizontal stub at edgeLineStart, half a line width left of the vertical line.
		/// </summary>
		public virtual bool DrawNode(NodeTree tree, TreeNode2 node,
			Graphics g, Rectangle clipRect, bool drawLines, bool drawGlyphs,
			bool drawImages, bool isEdge, Pen linePen, int edgeLineStart, int lineStart,
			int glyphX, int lineEnd, int imageX)
		{
			if (node.Visible)
			{
				Rectangle nodeBounds = node.LayoutInfo.Bounds;

				if (nodeBounds.Top > clipRect.Bottom)
					return true;

				int middle = nodeBounds.Top + nodeBounds.Height / 2;

				if (drawLines)
				{
					if (isEdge)
						g.DrawLine(linePen, edgeLineStart, middle, lineEnd, middle);
					else
						g.DrawLine(linePen, lineStart, middle, lineEnd, middle);
				}

				if (drawGlyphs)
					DrawExpandGlyph(tree, node, g, glyphX, middle);

				if (drawImages)
				{
					if (node.Indicator != IconKind.None)
						DrawNodeImage(tree, node, g, imageX, middle);

					// Under RootAndChildren, the children of an expanded node get their images at
					// the same x, with lines and glyphs turned off. A child below the clip ends
					// only this child loop; the parent call still returns false.
					if (tree.NodeIndicatorMode == IndentStyle.RootAndChildren)
						if (node.Expanded)
							for (int i = 0; i < node.Nodes.Count; i++)
							{
								TreeNode2 child = node.Nodes[i];

								if (child.Visible)
									if (DrawNode(tree, child, g, clipRect,
										false, false, drawImages, i == 0
										|| i == node.Nodes.Count - 1,
										linePen, edgeLineStart,
										lineStart, glyphX, lineEnd, imageX))
										break;
							}
				}
			}
			return false;
		}

		public virtual void DrawNodeImage(NodeTree tree, TreeNode2 node, Graphics g,
			int x, int y)
		{
			Image image = tree.GetImage(node.Indicator);
			// The image is centred vertically on y using the glyph height, and it is disposed
			// right after drawing.
			g.DrawImage(image, x, y - tree.GlyphSize.Height / 2);
			image.Dispose();
		}

		public virtual void DrawExpandGlyph(NodeTree tree, TreeNode2 node, Graphics g,
			int x, int y)
		{
			bool hasChildren = node.Nodes.VisibleCount > 0;

			// A box appears when the node has visible children or ShowBoxWithoutChildren is set.
			// In themed mode, though, a box is drawn only when children exist.
			if (tree.ShowBoxWithoutChildren || hasChildren)
			{
				Rectangle box = new Rectangle(x, y, 0, 0);

				if (tree.IsThemed && tree.BoxDrawMode == ColorSource.Themed)
				{
					if (hasChildren)
					{
						int halfHeight = tree.ThemePartSize.Height / 2;
						int halfWidth = tree.ThemePartSize.Width / 2;

						box.Y -= halfHeight;
						box.X -= halfWidth;
						box.Size = tree.ThemePartSize;

						tree.DrawExpandButton(g, box, node.IsExpanded);
					}
				}
				else
				{
					bool gradient = tree.BoxDrawMode == ColorSource.Gradient;
					// With BoxLength 9, halfLength is 4 and the box runs from x-4, y-4 at a size
					// of 8 by 8. DrawRectangle renders it nine pixels wide, centred on (x, y).
					int halfLength = tree.BoxLength / 2;

					box.X -= halfLength;
					box.Y -= halfLength;
					box.Width = tree.BoxLength - 1;
					box.Height = tree.BoxLength - 1;

					if (gradient)
					{
						Rectangle brushRect = box;
						brushRect.Inflate(1, 1);
						using (System.Drawing.Drawing2D.
							LinearGradientBrush br = new System.Drawing.Drawing2D.
							LinearGradientBrush(brushRect, tree.BoxBackColor,
							tree.BackColor, 
							225f))
							g.FillRectangle(br, box);

						// The dark bottom and right edges and the light top and left edges give
						// the box a raised look.
						using (Pen darkPen = new Pen(tree.BoxBorderColor, 1), 
						lightPen = new Pen(ControlPaint.Light(tree.BoxBorderColor, 1.0f)))
						{
							g.DrawLine(darkPen, box.Left + 1, box.Bottom, 
								box.Right - 1, box.Bottom);
							g.DrawLine(darkPen, box.Right, box.Top + 1,
								box.Right, box.Bottom - 1);

							g.DrawLine(lightPen, box.Left + 1, box.Top,
								box.Right - 1, box.Top);
							g.DrawLine(lightPen, box.Left, box.Top + 1, 
								box.Left, box.Bottom - 1);
						}

					}
					else
					{
						g.FillRectangle(tree.GetSolidBrush(), box);
						g.DrawRectangle(tree.GetBoxBorderPen(), box);
					}

					if (hasChildren)
					{
						// The plus or minus sign is drawn only in boxes at least 7 pixels long.
						// The arm length is BoxLength/3 - 1, so 9 gives arms of 2 pixels either
						// side of the centre. A collapsed node adds the vertical arms, which makes
						// a plus.
						if (tree.BoxLength >= 7)
						{
							Pen glyphPen = tree.GetPen();
							int armLength = tree.BoxLength / 3 - 1;

							// Horizontal
							g.DrawLine(glyphPen, box.X + halfLength, 
								box.Y + halfLength, box.X + halfLength - armLength,
								box.Y + halfLength);
							g.DrawLine(glyphPen, box.X + halfLength,
								box.Y + halfLength, box.X + halfLength + armLength,
								box.Y + halfLength);

							// Vertical
							if (!node.IsExpanded)
							{
								g.DrawLine(glyphPen, box.X + halfLength, 
									box.Y + halfLength, box.X + halfLength,
									box.Y + halfLength - armLength);
								g.DrawLine(glyphPen, box.X + halfLength, 
									box.Y + halfLength, box.X + halfLength,
									box.Y + halfLength + armLength);
							}
						}
					}
					else
					{
						// A childless box gets a 0.1-pixel line, which shows as a single dot at
						// its centre.
						g.DrawLine(tree.GetPen(), new PointF(box.X +
							halfLength, box.Y + halfLength), new PointF(box.X + halfLength +
							0.1f, box.Y + halfLength));
					}
				}
			}
		}

		public virtual void AdjustNodeBounds(NodeTree tree, NodeCollection nodes, 
			ref Rectangle bounds)
		{
		}

		public virtual bool ShowLeadingLine(NodeTree tree, NodeCollection nodes)
		{
			// A zero-width line column turns off both lines and boxes.
			if (tree.LinesColumnWidth == 0)
				return false;

			switch (tree.ShowLines)
			{
				case BoxVisibility.Never:
					return false;
		        
				case BoxVisibility.RootOnly:
					return IsRootLevel(tree, nodes);

				case BoxVisibility.ChildrenOnly:
					return !IsRootLevel(tree, nodes);

				case BoxVisibility.Always:
					return true;
			}

			// Enum values outside the switch fall through to true.
			return true;
		}

        public virtual bool ShowTrailingLine(NodeTree tree, NodeCollection nodes)
		{
			if (tree.LinesColumnWidth == 0)
				return false;

			// Despite its name, this test reads ShowBoxes, and it decides both whether expand
			// boxes are drawn and whether they react to clicks.
			switch (tree.ShowBoxes)
			{
				case BoxVisibility.Never:
					return false;
		        
				case BoxVisibility.RootOnly:
					return IsRootLevel(tree, nodes);

				case BoxVisibility.ChildrenOnly:
					return !IsRootLevel(tree, nodes);

				case BoxVisibility.Always:
					return true;
			}

			return true;
		}


		public virtual bool MouseDown(NodeTree tree, NodeCollection nodes, TreeNode2 node,
			MouseButtons button,	System.Drawing.Point point)
		{
			// Only a left click on a node that has visible children, with boxes enabled, is
			// considered. The hit area is the glyph box grown by 2 pixels on each side. The Raise
			// calls can veto the change, and true means the click was handled.
			if (button == MouseButtons.Left && node != null && node.Nodes.
				VisibleCount > 0 && ShowTrailingLine(tree, nodes))
			{
				Rectangle bounds = GetGlyphBounds(tree, nodes, node);
				bounds.Inflate(2, 2);

				if (bounds.Contains(point))
				{
					if (node.Expanded)
					{
						if (node.Tree.RaiseBeforeCollapse(tree, node, false, true))
							node.Collapse();
					}
					else
						if (node.Tree.RaiseBeforeExpand(tree, node, false, true))
							node.Expand();

					return true;
				}
			}

			return false;
		}


		public virtual bool MouseMove(NodeTree tree, NodeCollection nodes, TreeNode2 node,
			Point point)
		{
			return false;
		}


		public virtual Rectangle GetGlyphBounds(NodeTree tree, NodeCollection nodes, TreeNode2 node)
		{
			Rectangle bounds = nodes.LayoutInfo.Bounds;
			Rectangle nodeBounds = node.LayoutInfo.Bounds;

			AdjustNodeBounds(tree, nodes, ref bounds);

			bool showImages = IsRootLevel(tree, nodes) && (tree.NodeIndicatorMode != IndentStyle.None)
				|| !IsRootLevel(tree, nodes) && tree.NodeIndicatorMode == IndentStyle.AllLevels;
            Size glyphSize = showImages? tree.GlyphSize: Size.Empty;
						
			int lineX = bounds.Left + glyphSize.Width
				+ tree.LinesColumnWidth / 2 - 1;
			int top = nodeBounds.Top + nodeBounds.Height / 2;

			Rectangle box = new Rectangle(lineX, top, 0, 0);

			// The themed box is returned whether or not the node has children, matching the drawn
			// box's position.
			if (tree.IsThemed && tree.BoxDrawMode == ColorSource.Themed)
			{
				Size partSize = tree.ThemePartSize;
				int halfHeight = partSize.Height / 2;
				int halfWidth = tree.ThemePartSize.Width / 2;

				box.Y -= halfHeight;
				box.X -= halfWidth;
				box.Size = tree.ThemePartSize;
			}
			else
			{
				int halfLength = tree.BoxLength / 2;

				box.X -= halfLength;
				box.Y -= halfLength;
				box.Width = tree.BoxLength - 1;
				box.Height = tree.BoxLength - 1;
			}

			return box;
		}

		/// <summary>
		/// Each node in the collection is deselected before the tree refreshes once.
		/// </summary>
		public virtual void ApplyToNodes(NodeTree tree, NodeCollection nodes)
		{
			foreach (TreeNode2 node in nodes)
				tree.RemoveSelection(node, true);

			tree.RefreshNodes(false);
		}

		public virtual void Reset(NodeTree tree)
		{
		}

		public virtual void DrawOverlay(NodeTree tree, Graphics g, 
			ArrayList items)
		{
		}

		public virtual void LoadItems(NodeTree tree, ArrayList items)
		{
		}

		#endregion
	}
}
