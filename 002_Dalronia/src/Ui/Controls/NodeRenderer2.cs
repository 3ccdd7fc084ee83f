/*
 * Measures, lays out, paints and handles mouse input for the nodes of a NodeTreeControl, reached
 * through the IViewController members at the bottom. GetNodeSize stores a node's size in
 * node.Context, ComputeBounds turns it into Context.Bounds, and drawing, hit testing and
 * GetTextRectangle then read those bounds, so measuring must come before arranging and arranging
 * before painting or clicking. Each row is laid out as an optional checkbox strip (CheckIndent +
 * check width + ImageGap), an optional image strip (ImageStartOffset + image width +
 * ImageTextGap), then text, and the same widths are used when sizing, drawing and locating the
 * text. Mouse handling shares two fields across calls: MouseDown records whether the node was
 * already selected, and a double click sets a flag that the next mouse up reads and clears.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using TreeToggleFocusMode = Ui.Controls.SelectionMode;

namespace Ui.Controls
{
	/// <summary>
	/// The default node renderer.
	/// </summary>
	public class NodeRenderer2 : IViewController
	{

		#region Fields 

		/// <summary>
		/// One StringFormat shared by every instance, used both to measure and to draw node text,
		/// so any change to it shows up in all trees at once.
		/// </summary>
		public static StringFormat TextFormat;
		internal static float TabStopDistance = 40f;// 40 pixels
        /// <summary>
        /// The static field initializers run in textual order, so TabStopDistance already holds 40
        /// when this array of ten equal spacings is built.
        /// </summary>
        internal static float[] TabStops = new float[] { TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, TabStopDistance, };
		/// <summary>
		/// Whether the node was already selected when the mouse went down; HandleMouseUp compares
		/// it with the selection after the click to decide on reselecting and on starting a label
		/// edit.
		/// </summary>
		private bool _WasSomething;
		/// <summary>
		/// Set by a double click so the mouse up that follows does not also start a label edit;
		/// every HandleMouseUp resets it.
		/// </summary>
		private bool _WasTwice = false;

		#endregion Fields 

		#region Constructors 


		/// <summary>
		/// Runs once before the class is first used, so TextFormat is ready before any measuring or
		/// drawing.
		/// </summary>
		static NodeRenderer2()
		{
			TextFormat = new StringFormat();
			TextFormat.Alignment = StringAlignment.Near;
			TextFormat.LineAlignment = StringAlignment.Center;
			TextFormat.SetTabStops(TabStopDistance, TabStops);
        }

		public NodeRenderer2()
		{
		}

		#endregion Constructors 

		#region Methods 

        #region Public Methods 

		/// <summary>
		/// Called when the renderer is assigned to the control.
		/// </summary>
		public virtual void Initialize(NodeTreeControl tree) {}

		/// <summary>
		/// Empty hook; the tree also reaches it through IViewController.Uninitialize.
		/// </summary>
		public virtual void OnAttached(NodeTreeControl tree) {}

		/// <summary>
		/// Determines whether the node belongs to the root nodes of the tree.
		/// </summary>
		public virtual bool BelongsToTree(NodeTreeControl tree, TreeNode2 node)
		{
			// Compares collection references: only a node whose Container is the tree's own Nodes
			// collection counts, and a null node gives false before the tree is touched.
			return node != null && node.Container == tree.Nodes;
		}

		/// <summary>
		/// Determines the size of the tree node depending on its content.
		/// </summary>
		public virtual Size GetNodeSize(NodeTreeControl tree, TreeNode2 node, Graphics gfx)
		{
			// Content is measured only while IsInTreeView holds; otherwise the size cached in
			// Context earlier is reused and only the height limits below are applied.
			if(node.Context.IsInTreeView)
			{
				Size s = MeasureContent(tree, node, gfx);
				Size checkBoxSize = GetCheckBoxSize(tree, node);
				if(checkBoxSize != Size.Empty)
				{
					// Example: CheckIndent 2, check size 13, ImageGap 3 and 60 px of text give 60
					// + 2 + 13 + 3 = 78 px; the row height grows to fit the checkbox.
					s.Width += tree.CheckIndent + checkBoxSize.Width + tree.ImageGap;
					if(s.Height < checkBoxSize.Height)
						s.Height = checkBoxSize.Height;
				}

				Size imageSize = GetImageSize(tree, node);
				if(imageSize != Size.Empty)
				{
					// The image strip is added after the checkbox strip, matching the
					// left-to-right order DrawNode paints in.
					s.Width += tree.ImageStartOffset + imageSize.Width + tree.ImageTextGap;
					if(s.Height < imageSize.Height)
						s.Height = imageSize.Height;
				}

				// Cached here so ComputeBounds can position the node without measuring again.
				node.Context.Size = s;
			}

			Size sz = node.Context.Size;
			// The height is first capped at NodeMaxHeight and then raised to CustomFontHeight, so
			// the font height wins when it is the larger one: max 20 and font 24 give 24.
			if(sz.Height > tree.NodeMaxHeight)
				node.Context.Size = new Size(node.Context.Size.Width, tree.NodeMaxHeight);

			Size limitedSize = node.Context.Size;
			if(limitedSize.Height < tree.CustomFontHeight)
				node.Context.Size = new Size(node.Context.Size.Width, tree.CustomFontHeight);

			return node.Context.Size;
		}

		/// <summary>
		/// Positions the tree node in the tree.
		/// </summary>
		public virtual Rectangle ComputeBounds(NodeTreeControl tree, TreeNode2 node, Point base_pt)
		{
			// Uses the size from the last GetNodeSize; a node that was never measured gets the
			// default empty size.
			node.Context.Bounds = new Rectangle(base_pt, node.Context.Size);
			return node.Context.Bounds;
		}

		/// <summary>
		/// Saves the information about the bounding rectangle item.
		/// </summary>
		public virtual void SetCachedBounds(NodeTreeControl tree, TreeNode2 node, Rectangle br)
		{
			// ItemBounds is kept apart from Bounds; IntersectsWith picks one of the two by its
			// flag.
			node.Context.ItemBounds = br;
		}

		/// <summary>
		/// Determines whether the specified rectangle overlaps the rectangle of the item.
		/// </summary>
		public virtual bool IntersectsWith(NodeTreeControl tree, TreeNode2 node, Rectangle r, bool useClientRect)
		{
			// useClientRect picks the rectangle stored by SetCachedBounds; otherwise the one from
			// ComputeBounds is used.
			if(useClientRect)
			{
				Rectangle itemBounds = node.Context.ItemBounds;

                return itemBounds.IntersectsWith(r);
			}
			else
			{
                return node.Context.Bounds.IntersectsWith(r);
			}
		}

		/// <summary>
		/// Drawing a tree node.
		/// </summary>
		public virtual void DrawNode(NodeTreeControl tree, TreeNode2 node, Graphics gfx, Rectangle clip, 
			int left_indent, int right_indent)
		{
            // Rectangle is a struct, so this is a copy and narrowing it leaves Context.Bounds
            // unchanged.
            Rectangle r = node.Context.Bounds;
			r.X += left_indent;
			r.Width -= (left_indent + right_indent);

			// Widens the row to the right edge of the draw area, converted into view coordinates;
			// it only grows, never shrinks.
			if(tree.DrawNodesToRightExtent)
			{
				Point p = tree.ClientToView(new Point(tree.DrawRectangle.Right, 0));
				if(p.X > r.Right)
				{
					r.Width += p.X - r.Right;
				}
			}

			// draw a checkbox
			Size checkBoxSize = GetCheckBoxSize(tree, node);
			if(checkBoxSize != Size.Empty)
			{
				// The checkbox is placed inside the indented rectangle and centred vertically by
				// GetCheckBoxRectangle.
				Rectangle checkBoxRect = GetCheckBoxRectangle(tree, checkBoxSize, r);
				DrawCheckBox(tree, node, gfx, checkBoxRect);

				// Same strip width as in GetNodeSize, so the text starts where it was measured.
				int n = tree.CheckIndent + checkBoxSize.Width + tree.ImageGap;
				r.X += n;
				r.Width -= n;
			}

			// Left edge of the image strip (after any checkbox), passed to DrawText so the
			// hot-tracking area takes in the image as well.
			int u = r.Left;
			Size imageSize = GetImageSize(tree, node);
			if(imageSize != Size.Empty)
			{
				// An image taller than the row is squeezed to the row height; a shorter one is
				// centred, e.g. row 20 and image 16 give an offset of 2. The width is never
				// clipped.
				int off = 0, draw_sz = imageSize.Height;
				if(imageSize.Height > r.Height)
					draw_sz = r.Height;
				else
                    // center vertical
					off = (r.Height - imageSize.Height) / 2;
				DrawImage(tree, node, gfx, r.X + tree.ImageStartOffset, r.Y + off, imageSize.Width, draw_sz);

				int n = tree.ImageStartOffset + imageSize.Width + tree.ImageTextGap;
				r.X += n;
				r.Width -= n;
			}

			// The text gets whatever remains of the row after the checkbox and image strips.
			DrawText(tree, node, gfx, r, u);

			// The focus rectangle goes around the text area only, and only while the control
			// contains focus.
			if(tree.ContainsFocus && tree.FocusNode == node)
			{
				DrawFocusCue(tree, node, gfx, r);
			}
		}

		/// <summary>
		/// Drawing a checkbox tree node.
		/// </summary>
		public virtual void DrawCheckBox(NodeTreeControl tree, TreeNode2 node, Graphics gfx, Rectangle r)
		{
			// Hot tracking compares the box with the tree's MouseLocation, so both have to be in
			// the same coordinate space.
			bool is_over = r.Contains(tree.MouseLocation);
			CheckBoxStyle ct = GetCheckShape(tree, node);
			// With themes on and the Metro style, the tree paints the whole checkbox and none of
			// the drawing below runs.
			if(tree.ThemesEnabled && tree.CheckRenderStyle == ScrollKind.Metro)
			{
				tree.DrawCheckBox(gfx, r, node.CheckState, ct, is_over);
				return;
			}

			// Square and rhombus shapes are both drawn as rectangles here; only the circle is
			// drawn differently.
			bool bCircle = ct == CheckBoxStyle.XPCircle;
			bool bXP = tree.CheckRenderStyle == ScrollKind.XP;
			
			// This first fill becomes the border: the shape is then shrunk by CheckBorderWidth and
			// the inner part painted over it.
			if(bCircle)
				gfx.FillEllipse(tree.GetCheckBoxBrush(), r);
			else
				gfx.FillRectangle(tree.GetCheckBoxBrush(), r);

			r.Inflate(-tree.CheckBorderWidth, -tree.CheckBorderWidth);
			if(bXP)
			{
				// The gradient rectangle reaches one pixel past the interior on each side; it is
				// skipped when empty because LinearGradientBrush rejects a rectangle with no width
				// or height.
				Rectangle gradientRect = r;
				gradientRect.Inflate(1, 1);
				if(gradientRect.Width > 0 && gradientRect.Height > 0)
				{
					using(Brush lgb = 
						new System.Drawing.Drawing2D.LinearGradientBrush(gradientRect, 
						is_over ? tree.CheckHotFillColor : tree.CheckFillColor,
						tree.BackColor, 45f))
					{
						if(bCircle)
						{
							gfx.FillEllipse(lgb, r);
						}
						else
						{
							gfx.FillRectangle(lgb, r);
						} // if
					}
				}
			}
			else
			{
				if(bCircle)
					gfx.FillEllipse(is_over ? tree.GetCheckHotFillBrush() : tree.GetCheckFillBrush(), r);
				else
					gfx.FillRectangle(is_over ? tree.GetCheckHotFillBrush() : tree.GetCheckFillBrush(), r);
			}

			// The mark is drawn inside the interior; Unchecked adds nothing.
			switch(node.CheckState)
			{
			case CheckState.Indeterminate:
                // A circle has no mixed state drawing; a square or rhombus gets a block inset by 2
                // px.
                if(!bCircle)
				{
					r.Inflate(-2, -2);
					gfx.FillRectangle(is_over ? tree.GetCheckHotMixedBrush() : tree.GetCheckMixedBrush(), r);
				}
				break;
			case CheckState.Checked:
				// A checked circle shows a filled dot inset by 2 px, like a radio button.
				if(bCircle)
				{
					Brush b = is_over ? tree.GetCheckHotTickBrush() : tree.GetCheckTickBrush();
					r.Inflate(-2, -2);
					gfx.FillEllipse(b, r);
					break;
				}
				// The tick runs on an 11-unit grid from (2,6) down to (4,8) and up to (8,4); an 11
				// px interior gives exactly those pixel offsets.
				int x1 =  r.Left + (int)((r.Width/11.0)*2.0);
				int x2 =  r.Left + (int)((r.Width/11.0)*4.0);
				int x3 =  r.Left + (int)((r.Width/11.0)*8.0);
				int y1 =  r.Top + (int)((r.Height/11.0)*6.0);
				int y2 =  r.Top + (int)((r.Height/11.0)*8.0);
				int y3 =  r.Top + (int)((r.Height/11.0)*4.0);
				Pen p = is_over ? tree.GetCheckHotTickPen() : tree.GetCheckTickPen();
				gfx.DrawLine(p, x1, y1, x2, y2);
				gfx.DrawLine(p, x2, y2, x3, y3);

				// The two strokes are repeated 1 and 2 px higher to give a tick three pixels
				// thick.
				gfx.DrawLine(p, x1, y1-1, x2, y2-1);
				gfx.DrawLine(p, x2, y2-1, x3, y3-1);

				gfx.DrawLine(p, x1, y1-2, x2, y2-2);
				gfx.DrawLine(p, x2, y2-2, x3, y3-2);
				break;
			}
		}

		/// <summary>
		/// Drawing a image tree node.
		/// </summary>
		public virtual void DrawImage(NodeTreeControl tree, TreeNode2 node, Graphics gfx, int x, int y, int w, int h)
		{
			// A selected node tries SelectedIcon, then SelectedImage, then the image list (its own
			// index or the tree default); if nothing is drawn, the unselected chain below runs.
			bool done = false;
			if(node.IsSelected)
			{
				// from class
				if(node.SelectedIcon != null)
				{
					gfx.DrawIcon(node.SelectedIcon, new Rectangle(x, y, w, h));
					done = true;
				}
				else if(node.SelectedImage != null)
				{
					gfx.DrawImage(node.SelectedImage, new Rectangle(x, y, w, h));
					done = true;
				}
				else
				{
					// from image list
					int i = -1;
                    if(node.SelectedImageIndex >= 0)
					{
						i = node.SelectedImageIndex;
					}
					else
					{
						i = tree.DefaultSelectedImageIndex;
					}

					// An index outside 0..Count-1 draws nothing, leaving done false so the normal
					// image is tried instead.
					if(i >= 0 && i <= tree.ImageList.Images.Count - 1)
					{
						Image img = tree.ImageList.Images[i];
						gfx.DrawImage(img, new Rectangle(x, y, w, h));
						// The ImageList.Images indexer returns a new Image on every call, so it is
						// disposed once drawn.
						img.Dispose();
						done = true;
					}
				}
			}

			// Unselected chain: Icon, then Image, then ImageIndex or DefaultImageIndex from the
			// image list.
			if(!done)
				if(node.Icon != null)
				{
					gfx.DrawIcon(node.Icon, new Rectangle(x, y, w, h));
				}
				else if(node.Image != null)
				{
					gfx.DrawImage(node.Image, new Rectangle(x, y, w, h));
				}
				else
				{
					int i = -1;
					if(node.ImageIndex >= 0)
					{
						i = node.ImageIndex;
					}
					else
					{
						i = tree.DefaultImageIndex;
					}
					
					if(i >= 0 && i <= tree.ImageList.Images.Count - 1)
					{
						Image img = tree.ImageList.Images[i];
						gfx.DrawImage(img, new Rectangle(x, y, w, h));
						img.Dispose();
					}
					
				}
		}

		/// <summary>
		/// Drawing a text tree node.
		/// </summary>
		public virtual void DrawText(NodeTreeControl tree, TreeNode2 node, Graphics gfx, Rectangle r, int icon_x)
		{
			// While the node's label is being edited, no text or background is drawn, so only the
			// inline editor shows.
			if(tree.EditingNode == node)
				return;

			// The names are used as they stand: is_focused tracks HoverNode, while is_last_hover
			// tracks FocusedNode and is then narrowed to the mouse position.
			bool is_focused = tree.HoverNode == node;
			bool is_selected = node.IsSelected;
			bool is_last_hover = tree.FocusedNode == node;
			bool tree_focused = tree.ContainsFocus;
			if(is_last_hover)
			{
				// The hot area runs from the image's left edge to the right end of the text, so
				// pointing at the image also counts as hovering.
				Rectangle hover_rect = new Rectangle(icon_x, r.Top, r.Right - icon_x, r.Height);
				is_last_hover = hover_rect.Contains(tree.MouseLocation);
			}

			// fill the back color

			if(is_selected || is_focused)
			{
				// The inactive selection brush is used only when the tree has no focus and the
				// node is not the HoverNode.
				if(tree_focused || is_focused)
				{
					gfx.FillRectangle(tree.GetSelectedBackBrush(), r);
				}
				else
				{
					gfx.FillRectangle(tree.GetInactiveSelectedBackBrush(), r);
				}
			}
			else if(is_last_hover && tree.HotBackColor != Color.Empty)
			{
				// by tree
				gfx.FillRectangle(tree.GetHotBackBrush(), r);
            }
			else if(node.BackColor != tree.BackColor)
			{
				// by node
				using(SolidBrush sb = new SolidBrush(node.BackColor))
				{
					gfx.FillRectangle(sb, r);
				}
			}

			{
				Color c;
				// Foreground follows the same order as the background, except that an inactive
				// selection keeps the node's own ForeColor.
				if(is_selected || is_focused)
				{
					if(tree_focused || is_focused)
					{
						c = tree.SelectedForeColor;
					}
					else
					{
						c = node.ForeColor;
					}
				}
				else if(is_last_hover && tree.HotForeColor != Color.Empty)
				{
					// by tree
					c = tree.HotForeColor;
				}
				else
				{
					c = node.ForeColor;
				}

				using(Brush b = new SolidBrush(c))
				{
					bool bHasDrawn = false;
					// The hot font style takes precedence over the selected one; using either
					// skips the tag-prefix path below.
					if(is_last_hover && tree.UseHotFontStyle)
					{
						using(Font f = new Font(node.NodeFont, tree.HotFontStyle))
							gfx.DrawString(node.Text, f, b, r, TextFormat);
						bHasDrawn = true;
					}
					else if(is_selected && tree.UseSelectedFontStyle)
					{
						using(Font f = new Font(node.NodeFont, tree.SelectedFontStyle))
							gfx.DrawString(node.Text, f, b, r, TextFormat);
						bHasDrawn = true;
					}
					
					if (!bHasDrawn)
					{
						// A string Tag is drawn as an underlined "tag:" prefix with the text
						// placed right after its measured width, both at the row's top-left via
						// TextRenderer in node.ForeColor rather than with brush b and TextFormat.
						string tag = node.Tag as string;
						if(tag != null)
						{
							using(Font fUnderLine = new Font(node.NodeFont, FontStyle.Underline))
							{
								TextRenderer.DrawText(gfx, tag + ":", fUnderLine, new Point(r.X, r.Top), node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
								TextRenderer.DrawText(gfx, node.Text, node.NodeFont, 
									new Point(r.X + TextRenderer.MeasureText(tag + ":", fUnderLine).Width , r.Top),
									node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);									 
							}
						}
						else
							gfx.DrawString(node.Text, node.NodeFont, b, r, TextFormat);
					} // if
				}
            }

          
        }

		/// <summary>
		/// Drawing a focus rect.
		/// </summary>
		public virtual void DrawFocusCue(NodeTreeControl tree, TreeNode2 node, Graphics gfx, Rectangle r)
		{
			// No focus rectangle while the node is being edited.
			if(tree.EditingNode != node)
				ControlPaint.DrawFocusRectangle(gfx, r);
		}

		/// <summary>
		/// Tells the tree node type of the checkbox.
		/// </summary>
		public virtual CheckBoxStyle GetCheckShape(NodeTreeControl tree, TreeNode2 node)
		{
			// DefaultCheckBox defers to the tree-wide style; a value not listed in the switch
			// stays None, which means no checkbox at all.
			CheckBoxStyle ct = CheckBoxStyle.None;
	
			if(node.CheckStyle == CheckBoxStyle2.DefaultCheckBox)
			{
				ct = tree.CheckStyle;
			}
			else
			{
				switch(node.CheckStyle)
				{
				case CheckBoxStyle2.XPSquare:
					ct = CheckBoxStyle.XPSquare;
					break;
				case CheckBoxStyle2.XPRhombus:
					ct = CheckBoxStyle.XPRhombus;
					break;
				case CheckBoxStyle2.XPCircle:
					ct = CheckBoxStyle.XPCircle;
					break;
				}
			}

			return ct;
		}

		/// <summary>
		/// Measures the text of the tree nodes.
		/// </summary>
		public virtual Size MeasureContent(NodeTreeControl tree, TreeNode2 node, Graphics gfx)
		{
			// correct width

			SizeF size;
			// If either styled font may be used, the text is measured in bold in all cases. When
			// GetBaseFont gives null, the tree's node font is used and is not disposed here,
			// because this method did not create it.
			if(tree.UseHotFontStyle || tree.UseSelectedFontStyle)
			{
				Font fn = node.GetBaseFont();
				Font f = (fn == null) ? tree.GetNodeFont() : new Font(fn, FontStyle.Bold);
				// int.MaxValue as the width means no wrapping, so the result is the single-line
				// width.
				size = gfx.MeasureString(node.Text, f, int.MaxValue, TextFormat);
				if(fn != null)
					f.Dispose();
			}
			else
			{
				size = gfx.MeasureString(node.Text, node.NodeFont, int.MaxValue, TextFormat);
			}
			
			string tag=node.Tag as string;
			if(tag!=null)
				size.Width += TextRenderer.MeasureText(tag+":", new Font(node.NodeFont, FontStyle.Bold)).Width;

            // Adding 1 before truncating rounds the width up in most cases (60.4 gives 61); the
            // height is not measured from the text but is 1.25 times GetHeight, e.g. 16 gives 20.
            return new Size((int)(size.Width + 1.0f), (int)(node.GetHeight() * 1.25));
		}

		/// <summary>
		/// Tells the checkbox of dimensions.
		/// </summary>
		public virtual Size GetCheckBoxSize(NodeTreeControl tree, TreeNode2 node)
		{
			// A square of CheckSize, or Size.Empty when there is no checkbox, which callers test
			// to skip the checkbox strip.
			CheckBoxStyle ct = GetCheckShape(tree, node);
			if(ct == CheckBoxStyle.None)
				return Size.Empty;

			return new Size(tree.CheckSize, tree.CheckSize);
		}

		/// <summary>
		/// Tells the image tree nodes of dimensions.
		/// </summary>
		public virtual Size GetImageSize(NodeTreeControl tree, TreeNode2 node)
		{
			// Same precedence as DrawImage, but a tree with an ImageList always reserves ImageSize
			// even when no index resolves, so the text keeps its place.
			if(node.IsSelected)
			{
				if(node.SelectedIcon != null)
				{
					return node.SelectedIcon.Size;
				}
				else if(node.SelectedImage != null)
				{
					return node.SelectedImage.Size;
				}
			}

			if(node.Icon != null)
			{
				return node.Icon.Size;
			}
			else if(node.Image != null)
			{
				return node.Image.Size;
			}

			if(tree.ImageList != null)
			{
				return tree.ImageList.ImageSize;
			}
			return Size.Empty;
		}

		/// <summary>
		/// Calculates the area of the checkbox in the item.
		/// </summary>
		public virtual Rectangle GetCheckBoxRectangle(NodeTreeControl tree, Size cb_sz, Rectangle node_rect)
		{
			// The box is clamped to the row height and centred vertically, then made square from
			// the smaller side: row 20 and box 13 give offset (20-13)/2 = 3 and side 13.
			int o = 0, s = cb_sz.Height;
			if(cb_sz.Height > node_rect.Height)
				s = node_rect.Height;
			else
				o = (node_rect.Height - cb_sz.Height)/2;

			int side = s < cb_sz.Width ? s : cb_sz.Width;
			return new Rectangle(node_rect.X + tree.CheckIndent, node_rect.Y + o, side, side);
		}

		/// <summary>
		/// Determines the reaction to a click on the item.
		/// </summary>
		public virtual NodeExpandAction GetClickAction(NodeTreeControl tree, TreeNode2 node)
		{
			return tree.NodeClickAction;
		}

		public virtual bool AllowsSelection(NodeTreeControl tree, TreeNode2 node)
		{
			// Gates the start of a label edit on mouse up, and returns the tree's
			// EditOnDelayedClick setting.
			return tree.EditOnDelayedClick;
		}

		public virtual bool IsEnabled(NodeTreeControl tree, TreeNode2 node)
		{
			// Always true; the tree reaches it through CanShowTooltip.
			return true;
		}

		/// <summary>
		/// Determines the reaction to a double click on the item.
		/// </summary>
		public virtual NodeExpandAction GetDoubleClickAction(NodeTreeControl tree, TreeNode2 node)
		{
			return tree.NodeDoubleClickAction;
		}

		/// <summary>
		/// Determines the sequential reaction to a click on the item.
		/// </summary>
		public virtual bool MouseDown(NodeTreeControl tree, TreeNode2 node, MouseButtons buttons, Point location)
		{
			// Hit testing starts from the full row, checkbox included.
			Rectangle hitBounds = node.Context.Bounds;

			// try to hit the checkbox
			Size checkBoxSize = GetCheckBoxSize(tree, node);
			if(checkBoxSize != Size.Empty)
			{
				// hit the checkbox
				Rectangle checkBoxRect = GetCheckBoxRectangle(tree, checkBoxSize, hitBounds);

				// A left click inside the checkbox only changes the check state and returns true,
				// so it neither expands nor selects the node.
				if(buttons == MouseButtons.Left && checkBoxRect.Contains(location))
				{
					CheckBoxStyle ct = GetCheckShape(tree, node);
					// A circle box can only be turned on by clicking it; clicking it again leaves
					// it checked.
					if (ct == CheckBoxStyle.XPCircle)
					{
						if(node.CheckState != CheckState.Checked)
						{// only make checked
							node.CheckState = CheckState.Checked;
						} // if
					}
					else
					{
						// Square cycles Unchecked→Checked→Unchecked; rhombus cycles
						// Unchecked→Checked→Indeterminate→Unchecked.
						switch(node.CheckState)
						{
							// state goes from unchecked, checked, indeterminate
						case CheckState.Checked:
							if (ct == CheckBoxStyle.XPRhombus)  // tri state
							{
								node.CheckState = CheckState.Indeterminate;
							}
							else
							{
								node.CheckState = CheckState.Unchecked;
							} 							
							break;
						case CheckState.Indeterminate:
							node.CheckState = CheckState.Unchecked;
							break;
						case CheckState.Unchecked:
							node.CheckState = CheckState.Checked;							
							break;
						}
					} // if

					return true;
				}

				// offset rectangle, further calculations
				int n = tree.CheckIndent + checkBoxSize.Width + tree.ImageGap;
				hitBounds.X += n;
				hitBounds.Width -= n;
			}

			// Expanding or collapsing happens before the selection changes.
			if(ContainsPoint(tree, node, hitBounds, location))
			{
				// try to open/close
				if(buttons == MouseButtons.Left)
				{
					NodeExpandAction expand_mode = GetClickAction(tree, node);
					switch(expand_mode)
					{
					case NodeExpandAction.Expand:
						// try to expand
						if(CanExpand(tree, node, false, true))
							node.Expand();
						break;
					case NodeExpandAction.ExpandOrCollapse:
							
						// expand/collapse
						if(node.Expanded)
						{
							if(CanCollapse(tree, node, false, true))
								node.Collapse();
						}
						else
						{
							if(CanExpand(tree, node, false, true))
								node.Expand();
						}
						break;
					}
				}

				// try to focus
				_WasSomething = node.IsSelected;
				// With selection on, an unselected node gets selected, while an already selected
				// one only receives focus, keeping a multi-selection until mouse up.
				if(tree.SelectionBehavior != TreeToggleFocusMode.None)
				{  
					if(!node.IsSelected)
						tree.ApplySelection(node);
					else
						tree.SetFocusedNode(node);
				}
				else
				{
					tree.SetFocusedNode(node);
				}

				return true;
			}
			
			// False tells the caller the point missed this node.
			return false;
		}

		/// <summary>
		/// Determines the sequential reaction to a release of the mouse button on the item.
		/// </summary>
		public virtual bool HandleMouseUp(NodeTreeControl tree, TreeNode2 node, MouseButtons buttons, Point location)
		{
			Rectangle hitBounds = node.Context.Bounds;

			// Mouse up tests the full row, checkbox strip included, unlike MouseDown.
			if(ContainsPoint(tree, node, hitBounds, location))
			{
					if(buttons == MouseButtons.Left && tree.SelectionBehavior != TreeToggleFocusMode.None)
					{
						bool changed = false;
						// A click with a modifier key that toggled the node's selection must not
						// be replaced by a plain single selection on release.
						if(node.IsSelected != _WasSomething && Ui.Rendering.InputState.ModifierKeyDown)
							changed = true;

						if(node.IsSelected && !changed)
							tree.ApplySelection(node);

						// A label edit starts only when the node was already selected before the
						// click, is the single cached node, editing on delayed click is allowed,
						// the release falls in the text area, and no double click came just
						// before.
						if(node.IsSelected && _WasSomething && AllowsSelection(tree, node) && tree.CachedNodeCount == 1)
						{
							if(GetTextRectangle(tree, node).Contains(location) && !_WasTwice)
							{
								tree.BeginHoverNode(node);
							}
						}
					}

					// The context menu opens only if RaiseNodeSelecting returns true, at the click
					// point translated from view coordinates into control coordinates.
					if(buttons == MouseButtons.Right && tree.RaiseNodeSelecting(node))
					{
						ContextMenuStrip ctx_menu = tree.NodeContextMenu;
						if(ctx_menu != null)
						{
							ctx_menu.Show(tree, tree.TranslatePointFromView(location));
						}
					}

					// Reset on both paths so a double-click flag lasts for one release only.
					_WasTwice = false;
				return true;
			}

			_WasTwice = false;
			return false;
		}

		/// <summary>
		/// Determines the sequential reaction to a double click on the item.
		/// </summary>
		public virtual bool HandleMouseDoubleClick(NodeTreeControl tree, TreeNode2 node, Point location)
		{
			// Set before the hit test, so even a double click outside the node stops the next
			// release from starting an edit.
			_WasTwice = true;
			Rectangle hitBounds = node.Context.Bounds;
			// offset rectangle, further calculations
			Size checkBoxSize = GetCheckBoxSize(tree, node);
			if(checkBoxSize != Size.Empty)
			{
				int n = tree.CheckIndent + checkBoxSize.Width + tree.ImageGap;
				hitBounds.X += n;
				hitBounds.Width -= n;
			}

			if(ContainsPoint(tree, node, hitBounds, location))
			{
				NodeExpandAction do_clk = GetDoubleClickAction(tree, node);
				switch(do_clk)
				{
                   case NodeExpandAction.Expand:
						// try to expand
						if(CanExpand(tree, node, false, true))
							node.Expand();
						break;
				   case NodeExpandAction.ExpandOrCollapse:
						// expand/collapse
						if(node.Expanded)
						{
							if(CanCollapse(tree, node, false, true))
								node.Collapse();
						}
						else
						{
							if(CanExpand(tree, node, false, true))
								node.Expand();
						}
						break;
				}

				// Clears the hover node after a handled double click.
				tree.ClearHoverNode();
                return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the point lies in the clickable area of the item.
		/// </summary>
		public virtual bool ContainsPoint(NodeTreeControl tree, TreeNode2 node, Rectangle r, Point location)
		{
			// When rows stretch to the right edge, any point at or right of the left edge within
			// the row's height hits; unlike Rectangle.Contains, this includes the bottom edge.
			if(tree.DrawNodesToRightExtent)
			{
				return location.X >= r.Left && location.Y >= r.Top && !(location.Y > r.Bottom);
			}
			return r.Contains(location);
		}

		public virtual void OnCollapseChanged(NodeTreeControl tree, TreeNode2 node)
		{
			// Expanding a node collapses each of its siblings when CollapseSiblingsOnExpand is on.
			if(node.Expanded && tree.CollapseSiblingsOnExpand)
			{
				foreach(TreeNode2 sibling in node.Container)
				{
					if(sibling != node)
						sibling.Collapse();
				}
			}

			// On collapse, the visible direct children leave the selection; deeper descendants are
			// not visited here.
			if(!node.Expanded && tree.CachedNodeCount > 0)
			{
				foreach(TreeNode2 child in node.Nodes)
				{
					if(child.Visible)
						tree.RemoveFromSelection(child, true);
				}
			}

			tree.NodeExpansionChanged(node);
		}

		public virtual void OnVisibilityChanged(NodeTreeControl tree, TreeNode2 node)
		{
			if(!node.Visible)
			{
				// Captured before the removal below changes the count.
				bool wasSingleSelected = tree.CachedNodeCount == 1 && node.IsSelected;
				if(tree.CachedNodeCount > 0)
					tree.RemoveFromSelection(node, true);
				tree.NodeVisibilityChanged(node, wasSingleSelected);
			}
		}

		public virtual void OnSelectableChanged(NodeTreeControl tree, TreeNode2 node)
		{
			// A node that has become unselectable is taken out of the selection.
			if(!node.Selectable)
				tree.RemoveFromSelection(node, false);
		}

		/// <summary>
		/// Unchecks the sibling circle checkboxes of a checked circle checkbox.
		/// </summary>
		public virtual void UncheckSiblings(NodeTreeControl tree, TreeNode2 node)
		{
			// Gives circle boxes radio behaviour: checking one unchecks each sibling whose
			// effective style is also circle, whether set on the node or inherited from the tree.
			if(node.CheckState == CheckState.Checked && GetCheckShape(tree, node) == CheckBoxStyle.XPCircle)
			{
				foreach(TreeNode2 sibling in node.Container)
				{
					if(sibling != node)
					{
						if(sibling.CheckStyle == CheckBoxStyle2.XPCircle
							|| sibling.CheckStyle == CheckBoxStyle2.DefaultCheckBox && tree.CheckStyle == CheckBoxStyle.XPCircle)
						{
							sibling.CheckState = CheckState.Unchecked;
						}
					}
				}
			}
		}

		public virtual void OnCheckStateChanged(NodeTreeControl tree, TreeNode2 node)
		{
			// A change in check state removes the node from the selection, and the tree is told
			// when it was the focus node.
			bool wasSingleSelected = tree.CachedNodeCount == 1 && node.IsSelected;
			tree.RemoveFromSelection(node, true);
			if(tree.FocusNode == node)
				tree.NodesHidden(wasSingleSelected);
		}

		/// <summary>
		/// Determines whether the node can be selected.
		/// </summary>
		public virtual bool CanSelectNode(NodeTreeControl tree, TreeNode2 node)
		{
			bool allowed = true;
			// With SelectSameLevelOnly and an existing selection, a node is allowed only if its
			// parent's FullPath matches that of the selected node's parent, or if both are root
			// nodes.
			if(tree.SelectSameLevelOnly && tree.SelectedNode != null)
			{
				allowed = false;
				if(node.Parent != null && node.OwnerTree.SelectedNode.Parent != null)
				{
					if(node.OwnerTree.SelectedNode.Parent.FullPath == node.Parent.FullPath)
						allowed = true;
				}
				else if(node.Parent == null && node.OwnerTree.SelectedNode.Parent == null)
				{
					allowed = true;
				}
			}

			// Both the tree-wide and the per-node flags must be true, otherwise the result is
			// false whatever the level check gave.
			if(tree.NodesSelectable && node.Selectable)
				return allowed;
			return false;
		}

		/// <summary>
		/// Try to collapse
		/// </summary>
		public virtual bool CanCollapse(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser)
		{
			// Ignores the node and both flags; only the tree setting decides.
			return tree.UserCanExpandCollapse;
		}

		/// <summary>
		/// Try to expand.
		/// </summary>
		public virtual bool CanExpand(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser)
		{
			// Ignores the node and both flags; only the tree setting decides.
			return tree.UserCanExpandCollapse;
		}

		/// <summary>
		/// Sizes the label editor to the text of the node and starts editing.
		/// </summary>
		public virtual void AutoSizeNode(NodeTreeControl tree, TreeNode2 node)
		{
			// Short-circuit order: editing must be enabled, the before-edit event must agree, and
			// the node must scroll into view.
			if(tree.NodeLabelsEditable && tree.RaiseNodeBeforeEdit(node) && tree.ScrollNodeIntoView(node))
			{
				Rectangle editBounds = GetTextRectangle(tree, node);
				Font font = GetNodeFont(tree, node);

				using(Graphics gfx = tree.CreateGraphics())
				{
					// correct width
					SizeF fontSize = gfx.MeasureString(node.Text + "W", font);
					SizeF lineSize = gfx.MeasureString("01234", font);
					if(lineSize.Width > fontSize.Width)
						fontSize.Width = lineSize.Width;

					// decrement height
					if(lineSize.Height < editBounds.Height)
					{
						int cy = editBounds.Height - (int)lineSize.Height;
						editBounds.Height -= cy;
						editBounds.Y += 1 + (cy/2);
					} // if

					// The text width plus a border on each side.
					editBounds.Width = (int)fontSize.Width + SystemInformation.BorderSize.Width * 2;

					tree.BeginInlineEdit(node, editBounds);
				}
			}
		}

		/// <summary>
		/// Calculates the text area of the item.
		/// </summary>
		public virtual Rectangle GetTextRectangle(NodeTreeControl tree, TreeNode2 node)
		{
			// size of text
			Rectangle textBounds = node.Context.Bounds;

			// offset rectangle, further calculations
			Size checkBoxSize = GetCheckBoxSize(tree, node);
			if(checkBoxSize != Size.Empty)
			{
				int n = tree.CheckIndent + checkBoxSize.Width + tree.ImageGap;
				textBounds.X += n;
				textBounds.Width -= n;
			}

			// offset rectangle, further calculations
			Size imageSize = GetImageSize(tree, node);
			if(imageSize != Size.Empty)
			{
				int n = tree.ImageStartOffset + imageSize.Width + tree.ImageTextGap;
				textBounds.X += n;
				textBounds.Width -= n;
			}

			return textBounds;
		}

		public virtual void OnLayoutChanged(NodeTreeControl tree)
		{
		}

		/// <summary>
		/// Determines the item at the specified point.
		/// </summary>
		public virtual TreeNode2 GetNodeAt(NodeTreeControl tree, Point client_pt)
		{
			// Rows that reach the right edge are found by Y alone; otherwise the tree's own hit
			// test is used.
			if(tree.DrawNodesToRightExtent)
			{
				return tree.GetNodeAtY(client_pt.Y);
			}
			else
			{
				return tree.HitTestNode(client_pt);
			}
		}

		/// <summary>
		/// Processing method DragEnter
		/// </summary>
		public virtual void DragEnter(NodeTreeControl tree, TreeNode2 node, 
			DragEventArgs e)
		{
			// Drag events are passed straight to the tree with the node under the pointer.
			tree.OnNodeDragEnter(node, e);
		}

		/// <summary>
		/// Processing method DragOver
		/// </summary>
		public virtual void DragOver(NodeTreeControl tree, TreeNode2 node,
			DragEventArgs e)
		{
			tree.OnNodeDragOver(node, e);
		}

		/// <summary>
		/// Processing method DragLeave
		/// </summary>
		public virtual void DragLeave(NodeTreeControl tree, TreeNode2 node)
		{
			tree.OnNodeDragLeave(node);
		}

		/// <summary>
		/// Processing method DragDrop
		/// </summary>
		public virtual void DragDrop(NodeTreeControl tree, TreeNode2 node,
			DragEventArgs e)
		{
			tree.OnNodeDragDrop(node, e);
		}

		/// <summary>
		/// Expands the node while dragging over it.
		/// </summary>
		public virtual void ExpandIfNeeded(NodeTreeControl tree, TreeNode2 node)
		{
			// Expands only a collapsed node that has children, and only when the tree allows
			// expanding on drag hover.
			if(tree.ExpandNodeOnDragHover && !node.Expanded && node.Nodes.Count > 0)
			{
				node.Expand();
			}
		}


		/// <summary>
		/// Empty hook; IViewController.Paint with an item list lands here.
		/// </summary>
		public virtual void DrawVisibleNodes(NodeTreeControl tree, Graphics gfx, System.Collections.ArrayList hitRects)
		{
		}


		/// <summary>
		/// Empty hook; IViewController.FillItems lands here.
		/// </summary>
		public virtual void RefreshVisibleNodes(NodeTreeControl tree, System.Collections.ArrayList hitRects)
		{
		}

		/// <summary>
		/// The font AutoSizeNode uses to size the inline editor.
		/// </summary>
		public virtual Font GetNodeFont(NodeTreeControl tree, TreeNode2 node)
		{
			return node.NodeFont;
		}

		#endregion Public Methods 

		#region IViewController
		// The tree calls its controller by the interface's names; each goes to the virtual member above
		// that does the work, so the renderers deriving from this one (TitleBarRenderer ...) take part.
		void IViewController.Uninitialize(NodeTreeControl tree) { OnAttached(tree); }
		void IViewController.OnOwnerResized(NodeTreeControl tree) { OnLayoutChanged(tree); }
		TreeNode2 IViewController.HitTest(NodeTreeControl tree, Point point) { return GetNodeAt(tree, point); }
		void IViewController.FillItems(NodeTreeControl tree, ArrayList items) { RefreshVisibleNodes(tree, items); }
		void IViewController.Paint(NodeTreeControl tree, Graphics graphics, ArrayList items) { DrawVisibleNodes(tree, graphics, items); }
		void IViewController.Paint(NodeTreeControl tree, TreeNode2 node, Graphics graphics, Rectangle clipRect, int leftIndent, int rightIndent) { DrawNode(tree, node, graphics, clipRect, leftIndent, rightIndent); }
		Size IViewController.MeasureNode(NodeTreeControl tree, TreeNode2 node, Graphics graphics) { return GetNodeSize(tree, node, graphics); }
		Rectangle IViewController.ArrangeNode(NodeTreeControl tree, TreeNode2 node, Point location) { return ComputeBounds(tree, node, location); }
		void IViewController.SetNodeBounds(NodeTreeControl tree, TreeNode2 node, Rectangle bounds) { SetCachedBounds(tree, node, bounds); }
		Rectangle IViewController.GetTextBounds(NodeTreeControl tree, TreeNode2 node) { return GetTextRectangle(tree, node); }
		Font IViewController.GetFont(NodeTreeControl tree, TreeNode2 node) { return GetNodeFont(tree, node); }
		bool IViewController.CanSelect(NodeTreeControl tree, TreeNode2 node) { return CanSelectNode(tree, node); }
		/// <summary>
		/// CanSelect and IsSelectable both answer with the same rule.
		/// </summary>
		bool IViewController.IsSelectable(NodeTreeControl tree, TreeNode2 node) { return CanSelectNode(tree, node); }
		bool IViewController.OnBeforeExpand(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser) { return CanExpand(tree, node, processing, byUser); }
		bool IViewController.OnBeforeCollapse(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser) { return CanCollapse(tree, node, processing, byUser); }
		/// <summary>
		/// Tooltips are allowed for every node unless IsEnabled is overridden.
		/// </summary>
		bool IViewController.CanShowTooltip(NodeTreeControl tree, TreeNode2 node) { return IsEnabled(tree, node); }
		bool IViewController.MouseUp(NodeTreeControl tree, TreeNode2 node, MouseButtons button, Point point) { return HandleMouseUp(tree, node, button, point); }
		bool IViewController.DoubleClick(NodeTreeControl tree, TreeNode2 node, Point point) { return HandleMouseDoubleClick(tree, node, point); }
		// The hover timer fires over a node while something is dragged across it.
		void IViewController.OnNodeHover(NodeTreeControl tree, TreeNode2 node) { ExpandIfNeeded(tree, node); }
		// A delayed second click on the selected node (OnClickTimerTick) starts editing its label.
		void IViewController.NodeClicked(NodeTreeControl tree, TreeNode2 node) { AutoSizeNode(tree, node); }
		void IViewController.NodeCheckStateChanged(NodeTreeControl tree, TreeNode2 node) { OnCheckStateChanged(tree, node); }
		void IViewController.NodeVisibleChanged(NodeTreeControl tree, TreeNode2 node) { OnVisibilityChanged(tree, node); }
		void IViewController.NodeExpandedChanged(NodeTreeControl tree, TreeNode2 node) { OnCollapseChanged(tree, node); }
		void IViewController.NodeSelectableChanged(NodeTreeControl tree, TreeNode2 node) { OnSelectableChanged(tree, node); }
		#endregion IViewController

		#endregion Methods 
	}
}
