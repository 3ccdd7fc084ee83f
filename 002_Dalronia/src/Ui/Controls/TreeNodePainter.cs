using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Crownwood.DotNetMagic.Painting;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Renders the root-level entries of a NodeTree as group headers and handles their layout, hit
	/// testing, expansion and drag events. Nodes at deeper levels are passed on to
	/// TreeNodeRenderer.
	/// </summary>
	internal class TreeNodePainter : TreeNodeRenderer
	{
		/// <summary>
		/// The arrow images are shared by every instance. Glyph sizes add a 1-pixel margin on each
		/// side of the image, so a 9x9 bitmap takes up an 11x11 glyph cell.
		/// </summary>
		static TreeNodePainter()
		{
			_imageUp = ImageLoader.LoadBitmap(typeof(TreeNodePainter), "Crownwood.DotNetMagic.Controls.TitleBar.ImageUp.bmp", Point.Empty);
			_imageDown = ImageLoader.LoadBitmap(typeof(TreeNodePainter), "Crownwood.DotNetMagic.Controls.TitleBar.ImageDown.bmp", Point.Empty);
			_imageWidth = _imageUp.Width;
			_imageHeight = _imageUp.Height;
			_glyphWidth = _imageWidth + 2;
			_glyphHeight = _imageHeight + 2;
			// One ImageAttributes object is shared and its remap table is reset on every glyph
			// draw, so drawing must stay on a single thread.
			_remapAttributes = new ImageAttributes();
		}

		// Implementation
		public override void Initialize(NodeTree tree)
		{
			// Initialize and Reset must be called in pairs. Each Initialize adds a handler, and
			// Reset removes only one.
			tree.PropertyChanged34 += new System.EventHandler(OnTreePropertyChanged);
			// Enforce the one-open-group rule right away, since the tree may already have several
			// groups expanded.
			CollapseExtraGroups(tree);
		}

		public override void Reset(NodeTree tree)
		{
			tree.PropertyChanged34 -= new System.EventHandler(OnTreePropertyChanged);
		}

		/// <summary>
		/// Results are cached per node and recalculated only while node.Cache.IsDirty is set. Nodes
		/// this renderer does not own go to the base renderer.
		/// </summary>
		public override Size GetNodeSize(NodeTree tree, TreeNode2 node, Graphics g)
		{
			// Only reevaluate if needed
			if (IsOwnedBy(tree, node))
			{
				if (node.Cache.IsDirty)
				{
					SizeF       size;

					// When hot or selected text can turn bold, measure in bold, so the entry does
					// not need more width once the style changes.
					if (tree.UseGroupHotFontStyle || tree.UseGroupSelectedFontStyle)
					{
						Font boldFont;
						Font normalFont = node.GetOwnFont();
						if (normalFont == null)
							boldFont = tree.GetGroupBoldFont();
						else
							boldFont = new Font(normalFont, FontStyle.Bold);

						// Measure the actual size of the text we are going to display
						size = g.MeasureString(node.Text, boldFont);
						// Only the font made here is disposed. The font from GetGroupBoldFont
						// belongs to the tree and must stay alive.
						if (normalFont != null) boldFont.Dispose();
					}
					else
					{
						Font normalFont = node.GetOwnFont();
						if (normalFont == null) normalFont = tree.GroupFont;

						// Measure the actual size of the text we are going to display
						size = g.MeasureString(node.Text, normalFont);
					}

					// Calculate the available space for display
					Size entrySize = new Size((int)(size.Width + 1),
						(int)(node.GetDefaultHeight() * 1.25));

					// Add the available border space from the display
					entrySize.Width += tree.GroupPaddingLeft;
					// The height is 1.25 times the default row height plus GroupExtraHeight. For a
					// default of 16 and extra of 4 that gives 24.
					entrySize.Height += tree.GroupExtraHeight;

					// Also add on image space
					Size imageSize = GetCheckBoxSize(tree, node);
					if (imageSize != Size.Empty)
					{
						entrySize.Width += tree.CheckGap + 
							imageSize.Width + 
							tree.ImageGap;

						if (entrySize.Height < imageSize.Height)
							entrySize.Height = imageSize.Height;
					}

					// Add on trailing image to width
					if (tree.ShowGroupArrows)
					{
						entrySize.Width += _glyphWidth;

						if (entrySize.Height < _glyphHeight)
							entrySize.Height = _glyphHeight;
					}

					// If using command buttons
					if (tree.GroupShowImageBox)
					{
						entrySize.Width += tree.GroupImageBoxWidth + tree.GroupImageGap;
					}
					else
					{
						// Include optional leading icon in height calculation
						Size optionalImageSize = GetImageSize(tree, node);
						if (optionalImageSize != Size.Empty)
						{
							entrySize.Width += tree.NodeImageOffset +
								optionalImageSize.Width +
								tree.NodeTextOffset;

							if (entrySize.Height < optionalImageSize.Height)
								entrySize.Height = optionalImageSize.Height;
						}
					}
					// The size is written to the cache, but IsDirty is not cleared here.
					node.Cache.Size = entrySize;
				}
			}
			else
				return base.GetNodeSize (tree, node, g);

			return node.Cache.Size;
		}

		public override bool IntersectsWith(NodeTree tree, TreeNode2 node, Rectangle rect, bool textOnly)
		{
			if (IsOwnedBy(tree, node) == false)
				return base.IntersectsWith (tree, node, rect, textOnly);

			Rectangle nodeRect;

			if (textOnly)
				nodeRect = node.Cache.LabelBounds;
			else
				nodeRect = node.Cache.Bounds;

			// Is the top coord within the range of the first node
		
			if ((((rect.Top >= nodeRect.Top) && (rect.Top <= nodeRect.Bottom)) ||
				((rect.Bottom >= nodeRect.Top) && (rect.Bottom <= nodeRect.Bottom)) ||
				((rect.Top < nodeRect.Top) && (rect.Bottom > nodeRect.Bottom))))
				return true;

			return false;
		}

		/// <summary>
		/// Paints the background, borders, optional image box and arrow for owned nodes. Text is
		/// left to the base class unless the image box path has already drawn it.
		/// </summary>
		public override void PaintNode(NodeTree tree, TreeNode2 node, Graphics g, Rectangle bounds, int indent, int trailing)
		{
			// Do we display the node or should the base class do it?
			bool baseDisplay = true;

			// Display using custom methods?
			if (IsOwnedBy(tree, node))
			{
				// Show this entry as being selected?
				bool bSelect = tree.GroupHotTrack && ((object)tree.FirstNode == (object)node);

				// Show this entry as being active?
				bool bActive = ((object)tree.PressedNode == (object)node);

				// Show this node as being expanded?
				bool bExpanded = node.IsSelected;

				// If not combining expand indicatior and description
				if (tree.GroupsSelectable == false)
					bExpanded = node.Expanded;

				// Decide drawing area
				Rectangle entryRect = node.Cache.Bounds;

				// Update to end of possible drawing area
				Point endPos = tree.ToClient(new Point(tree.DrawRectangle.Right, 0));
				entryRect.X = 0;
				// Stretch the row to the right edge of the visible drawing area, so the background
				// fills the full control width even when the measured entry is narrower.
				entryRect.Width = ((endPos.X > entryRect.Width) ? endPos.X : entryRect.Width);

				// Adjust rect to total drawing area
				indent += tree.GroupPaddingLeft;
				// Trailing space belongs to the base renderer, so it is cut from the fill width
				// here and not drawn over.
				entryRect.Width -= trailing;

				// We have some width and height to draw
				if ((entryRect.Width > 0) && (entryRect.Height > 0))
				{
					// Gradient fill?
					if (tree.GroupColoring != GroupColorScheme.Solid)
					{
						Color	color1 = Color.Empty;
						Color	color2 = Color.Empty;

						// Specified start and end color
						GetBackgroundColors(tree, bExpanded, bSelect, ref color1, ref color2);

						// Calculate a larger rectangle to work with
						Rectangle rect = entryRect;
						rect.Inflate(1, 1);

						float angle;

						switch (tree.GroupColoring)
						{
							case GroupColorScheme.PlumHorizontal:
							case GroupColorScheme.StandardHorizontal:
							case GroupColorScheme.SandstoneHorizontal:
								// Horizontal foreground to background
								angle = 0;
								break;
							default:
								// Vertical background to foreground
								angle = 90;
								break;
						}

						using (LinearGradientBrush brush = 
								   new LinearGradientBrush(rect, color1, color2, angle))
						{
							// A bell shape at 0.5 peaks the second color in the middle of
							// horizontal fills, so both ends show the first color.
							if (angle == 0) brush.SetSigmaBellShape(0.5f);

							// Fill the background
							g.FillRectangle(brush, entryRect);
						}
					}
					else
					{
						// bActive or bExpanded picks the selected background, so a pressed row
						// looks selected while the mouse is down.
						Color background = GetNodeBackColor(tree, node, bSelect, bActive || bExpanded);

						// Should we use a linear angle
						Brush fillBrush;

						if (tree.DrawGroupGradient)
						{
							Rectangle fillRect = entryRect;
							// The gradient rectangle is inflated by a quarter of the width and
							// height on each side, so only the middle part of the blend lands
							// inside the row. For a 200x24 row the brush spans 300x36 and the
							// colors at the edges are never fully reached.
							fillRect.Inflate(entryRect.Width / 4, entryRect.Height / 4);

							// Default to background1 and background2
							Color color1 = Color.Empty;
							Color color2 = Color.Empty;

							// Use background and background color for color1 and color2?
							tree.ComputeEdgeColors(tree.GroupGradientColorMode, background, ref color1, ref color2);
						
							fillBrush = new LinearGradientBrush(fillRect, color1, color2, (float)tree.GroupGradientDirection);
						}
						else
							fillBrush = new SolidBrush(background);

						// Fill the background
						g.FillRectangle(fillBrush, entryRect);
						// The brush is disposed by hand rather than with using, because it is
						// either a gradient or a solid brush picked at runtime.
						fillBrush.Dispose();
						fillBrush = null;
					}

					// Draw any border need
					Rectangle remainRect = DrawBorders(tree, node, g, entryRect);

					// If using command buttons, adjust area to compensate
					if (tree.GroupShowImageBox)
					{
						// Calculate rectangle used by buttons
						Rectangle buttonRegion = 
							new Rectangle(entryRect.Left, entryRect.Top, tree.GroupImageBoxWidth, entryRect.Height);

						// Calculate rectangle left for text/icon
						Rectangle [] cmdRect = new Rectangle [1];
						cmdRect[0] = 
							new Rectangle(buttonRegion.Right + tree.GroupImageGap, 
							entryRect.Top,
							entryRect.Width - buttonRegion.Width - tree.GroupImageGap, 
							entryRect.Height);

						// Draw the background region for buttons
						DrawBackgroundAndBorder(tree, node, g, buttonRegion);

						// Draw the buttons over the top
						DrawCenteredImage(tree, node, g, buttonRegion);

						if (tree.ShowGroupArrows)
						{
							Rectangle trailingRect = new Rectangle(cmdRect[0].Right - _glyphWidth,
								cmdRect[0].Top, _glyphWidth, cmdRect[0].Height);

							// In the gradient schemes the arrow is painted in the plain color, not
							// the hot or pressed one, so it stays readable on the gradient.
							if (tree.GroupColoring != GroupColorScheme.Solid)
								bActive = bSelect = false;

							// Draw the trailing image
							DrawExpandGlyph(tree, node, g, trailingRect, GetTextColor(tree, node, bSelect, bExpanded));

							// Update remaining rectangle
							cmdRect[0].Width -= _glyphWidth;
						}

						// Draw text description only, not icons
						DrawText(tree, node, g, cmdRect[0], cmdRect[0].Left);

						// Update the remaining space rectangle
						int decrease = buttonRegion.Right - remainRect.Left + 1;
						remainRect.X += decrease;
						remainRect.Width -= decrease;

						// Should not draw any text
						baseDisplay = false;
					}
					else
					{
						// Do we show a trailing image?
						if (tree.ShowGroupArrows)
						{
							Rectangle trailingRect = 
								new Rectangle(entryRect.Right - _glyphWidth,
								entryRect.Top, _glyphWidth, entryRect.Height);

							// Draw the trailing image
							DrawExpandGlyph(tree, node, g, trailingRect, GetTextColor(tree, node, bSelect, bExpanded));

							// Reduce space available
							trailing = _glyphWidth;
						}
					}

					// Are we showing focus rect?
					if (tree.ContainsFocus && ((object)tree.TopNode == (object)node))
						base.DrawFocus(tree, node, g, remainRect);
				}
			}

			// Display the text or not?
			if (baseDisplay)
				base.PaintNode(tree, node, g, bounds, indent, trailing);
		}

		/// <summary>
		/// Returns the two gradient colors for a group row. The named schemes use fixed style
		/// colors. Any other scheme uses theme colors chosen by the selected, hot and focus state.
		/// </summary>
		public virtual void GetBackgroundColors(NodeTree tree, bool selected, bool hot, ref Color color1, ref Color color2)
		{
			switch (tree.GroupColoring)
			{
				case GroupColorScheme.PlumVertical:
				case GroupColorScheme.StandardVertical:
				case GroupColorScheme.SandstoneVertical:
					if (selected && tree.ContainsFocus)
					{
						color1 = StyleColors.PressedBackColor1(StyleFor(tree.GroupColoring));
						color2 = StyleColors.PressedBackColor2(StyleFor(tree.GroupColoring));
					}
					else
					{
						color1 = StyleColors.VerticalBackColor1(StyleFor(tree.GroupColoring));
						color2 = StyleColors.VerticalBackColor2(StyleFor(tree.GroupColoring));
					}
					break;
				case GroupColorScheme.PlumHorizontal:
				case GroupColorScheme.StandardHorizontal:
				case GroupColorScheme.SandstoneHorizontal:
					if (selected && tree.ContainsFocus)
					{
						color1 = StyleColors.PressedBackColor1(StyleFor(tree.GroupColoring));
						color2 = StyleColors.PressedBackColor2(StyleFor(tree.GroupColoring));
					}
					else
					{
						color1 = StyleColors.HorizontalBackColor1(StyleFor(tree.GroupColoring));
						color2 = StyleColors.HorizontalBackColor2(StyleFor(tree.GroupColoring));
					}
					break;
				default:
					if (selected)
					{
						if (hot)
						{
							color1 = tree.ActiveTheme.PressedColorDark;
							color2 = tree.ActiveTheme.PressedColorLight;
						}
						else if (tree.ContainsFocus)
						{
							color1 = tree.ActiveTheme.PressedColorLight;
							color2 = tree.ActiveTheme.PressedColorDark;
						}
						else if (tree.GroupColoring == GroupColorScheme.Solid)
						{
							color1 = tree.ActiveTheme.BaseColorLight;
							color2 = tree.ActiveTheme.BaseColorDark;
						}
						else
						{
							color1 = tree.ActiveTheme.GroupColorLight;
							color2 = tree.ActiveTheme.GroupColorDark;
						}
					}
					else
					{
						if (hot)
						{
							color1 = tree.ActiveTheme.HotColorLight;
							color2 = tree.ActiveTheme.HotColorDark;
						}
						else if (tree.GroupColoring == GroupColorScheme.Solid)
						{
							color1 = tree.ActiveTheme.BaseColorLight;
							color2 = tree.ActiveTheme.BaseColorDark;
						}
						else
						{
							color1 = tree.ActiveTheme.GroupColorLight;
							color2 = tree.ActiveTheme.GroupColorDark;
						}
					}
					break;
			}
		}

		/// <summary>
		/// This is empty on purpose, so the base renderer draws no focus rectangle around group
		/// entries.
		/// </summary>
		public override void DrawFocus(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
		}

		/// <summary>
		/// Draws the group borders set by tree.GroupBorders. It returns the area inside them: one
		/// row less for a top line, and one row less again for the bottom line, which is reserved
		/// even when that line is skipped.
		/// </summary>
		public virtual Rectangle DrawBorders(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			Rectangle remainRect = rect;

			// Do we need to requesting drawing
			if (tree.GroupBorders != BorderEdges.None)
			{
				// Show this entry as being expanded?
				bool bExpanded = node.IsSelected;

				// Show this entry as being selected?
				bool bSelect = tree.GroupHotTrack && ((object)tree.FirstNode == (object)node);

				// Don't need top border if no other outlines
				bool bDrawTop = tree.BorderStyle == BorderDrawStyle.None;

				// Is the left side visible
				bool bDrawLeft = (tree.Inset.Left > 0) || bDrawTop;

				// Is the right side visible
				bool bDrawRight = (tree.Inset.Right > 0) || bDrawTop;

				// Find border around drawing rectangle
				Point borderPos = tree.ToClient(new Point(tree.DrawRectangle.Right, tree.DrawRectangle.Top));

				if (tree.GroupBorders != BorderEdges.BottomOnly)
				{
					// Decide if we need to output a top border
					bool bDrawOutline = (tree.IsFirstVisible(node) && ((tree.Inset.Top > 0) || bDrawTop));

					if (!bDrawOutline)
					{
						// Ensure last item outline gets drawn if client area big enough
						if (bDrawTop)
						{
							Rectangle bounds = node.Cache.Bounds;
							bDrawOutline = ((bounds.Top <= borderPos.Y) && (bounds.Bottom >= borderPos.Y));
						}
					}

					if (!bDrawOutline)
					{
						// Search for first visible entry above one being drawn
						for (int index=node.Index - 1; index >= 0; index--) 
						{
							TreeNode2 prevEntry = node.Siblings[index];
							if (prevEntry.Visible) 
							{
								if (prevEntry.Expanded == false) 
									break;

								Rectangle prevRect = prevEntry.Bounds;

								// An adjacent entry above covers the top outline
								if (prevRect.Bottom >= (node.Bounds.Top - 1))
									break;

								bDrawOutline = true;
								break;
							}
						}
					}
			
					// Is an outline/border needed
					if (bDrawOutline)
					{
						// Gradient fill?
						if (tree.GroupColoring != GroupColorScheme.Solid)
						{
							Color	color1 = Color.Empty;
							Color	color2 = Color.Empty;

							switch (tree.GroupColoring)
							{
								case GroupColorScheme.PlumHorizontal:
								case GroupColorScheme.PlumVertical:
								case GroupColorScheme.StandardHorizontal:
								case GroupColorScheme.StandardVertical:
								case GroupColorScheme.SandstoneHorizontal:
								case GroupColorScheme.SandstoneVertical:
									// Monotone color
									color2 = StyleColors.OutlineColor(StyleFor(tree.GroupColoring));
									break;
								default:
									GetBackgroundColors(tree, bExpanded, bSelect, ref color1, ref color2);
									break;
							}

							using(Pen pen = new Pen(color2))
							{
								g.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
							}
						}
						else
						{
							g.DrawLine(tree.GetGroupBorderPen(), 
								rect.Left, rect.Top, 
								rect.Right, rect.Top);
						}

						// Adjust area to exclude top border
						remainRect.Y += 1;
						remainRect.Height -= 1;
					}
				}

				// Locate the pen to use for borders
				if ((tree.GroupBorders == BorderEdges.Horizontal) ||
					(tree.GroupBorders == BorderEdges.BottomOnly))
				{
					// Shrink to single border for no borders
					bDrawLeft = false;
					bDrawRight = false;
				}

				// Decide if we need to draw the bottom border
				bool bBottomBorder = (tree.IsLastVisible(node) &&
					(tree.Inset.Bottom == 0) &&
					!bDrawTop &&
					((rect.Bottom - borderPos.Y) == (tree.DrawRectangle.Bottom - 1)));

				// Is an outline/border needed
				if (!bBottomBorder)
				{
					if (tree.GroupColoring != GroupColorScheme.Solid)
					{
						Color baseColor;
						switch (tree.GroupColoring)
						{
							case GroupColorScheme.PlumHorizontal:
							case GroupColorScheme.PlumVertical:
							case GroupColorScheme.StandardHorizontal:
							case GroupColorScheme.StandardVertical:
							case GroupColorScheme.SandstoneHorizontal:
							case GroupColorScheme.SandstoneVertical:
								// Monotone color
								baseColor = StyleColors.SeparatorColor(StyleFor(tree.GroupColoring));
								break;
							default:
								baseColor = tree.ActiveTheme.SeparatorColor;
								break;
						}

						using(Pen pen = new Pen(baseColor))
						{
							g.DrawLine(pen, 
								rect.Left, rect.Bottom - 1, 
								rect.Right, rect.Bottom - 1);
						}
					}
					else
					{
						g.DrawLine(tree.GetGroupBorderPen(), 
							rect.Left, rect.Bottom - 1, 
							rect.Right, rect.Bottom - 1);
					}
				}

				remainRect.Height -= 1;
	
				// Any borders at all?
				if ((tree.GroupBorders != BorderEdges.Horizontal) &&
					(tree.GroupBorders != BorderEdges.BottomOnly))
				{
					// The right line is also drawn when the drawing area stops short of the client
					// edge, for example when a scrollbar is showing.
					if (bDrawRight || (tree.DrawRectangle.Right != tree.ClientBounds.Right))
					{
						g.DrawLine(tree.GetGroupBorderPen(), 
							rect.Right - 1, rect.Top, 
							rect.Right - 1, rect.Bottom - 1);
						remainRect.Width -= 1;
					}

					// Left vertical line
					if (bDrawLeft)
					{
						g.DrawLine(tree.GetGroupBorderPen(), 
							rect.Left, rect.Top, 
							rect.Left, rect.Bottom - 1);
						remainRect.X += 1;
						remainRect.Width -= 1;
					}
				}
			}

			return remainRect;
		}

		/// <summary>
		/// Fills the image box area and draws its own outline. The top-border rules match those in
		/// DrawBorders, so both edges line up.
		/// </summary>
		public virtual void DrawBackgroundAndBorder(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Show this entry as being expanded?
			bool bExpanded = node.IsSelected;

			// If not combining expand indicatior and description
			if (tree.GroupsSelectable == false)
				bExpanded = node.Expanded;

			// Fill in button background area
			Color buttonBack;

			if (bExpanded)
				buttonBack = tree.ImageBoxSelectedBackColor;
			else
				buttonBack = tree.ImageBoxBackColor;

			Brush buttonBackBrush;

			// Using gradient colors
			if (tree.ImageBoxGradient)
			{
				Rectangle buttonRect = rect;
				buttonRect.Inflate(rect.Width/4, rect.Height/4);

				// Default to background and backgorund extra 
				Color buttonFrom = Color.Empty;
				Color buttonTo = Color.Empty;

				// Use background and background color for buttonFrom and buttonTo?
				tree.ComputeEdgeColors(tree.ImageBoxGradientMode, buttonBack, ref buttonFrom, ref buttonTo);

				buttonBackBrush = 
					new LinearGradientBrush(buttonRect, buttonFrom, buttonTo, (float)tree.ImageBoxGradientDirection);
			}
			else
				buttonBackBrush = new SolidBrush(buttonBack);
			
			// Draw the buttons background region
			g.FillRectangle(buttonBackBrush, rect);
			buttonBackBrush.Dispose();
			buttonBackBrush = null;

			// Need vertical border?
			if (tree.GroupDrawImageBorder)
			{
				Pen outlinePen = tree.GetImageBoxBorderPen();
				Point commandStackPoint = tree.ToClient(new Point(tree.DrawRectangle.Right, tree.DrawRectangle.Top));
				bool bDrawTop = tree.BorderStyle == BorderDrawStyle.None;
				bool bDrawTopBorder = (tree.IsFirstVisible(node) && ((tree.Inset.Top > 0) || bDrawTop));
				// Unlike DrawBorders, this compares against ClientBounds.Bottom, not
				// DrawRectangle.Bottom.
				bool bBottomBorder = tree.IsLastVisible(node) && (tree.Inset.Bottom == 0) && !bDrawTop && ((rect.Bottom - commandStackPoint.Y) == (tree.ClientBounds.Bottom - 1));

				// Draw right side border
				g.DrawLine(outlinePen, 
					rect.Right, rect.Bottom - 1, 
					rect.Right, rect.Top);

				if (!bBottomBorder)
				{
					g.DrawLine(outlinePen, 
						rect.Left, rect.Bottom - 1, 
						rect.Right, rect.Bottom - 1);
				}

				// Left side?
				if (bDrawTop || tree.Inset.Left > 0)
				{
					g.DrawLine(outlinePen, 
						rect.Left, rect.Top, 
						rect.Left, rect.Bottom - 1);
				}

				// Ensure last item outline gets drawn if client area big enough
				if (!bDrawTopBorder)
				{
					if (bDrawTop)
					{
						Rectangle bounds = node.Cache.Bounds;
						bDrawTopBorder = ((bounds.Top <= commandStackPoint.Y) && (bounds.Bottom >= commandStackPoint.Y));
					}
				}

				if (!bDrawTopBorder)
				{
					// Search for first visible entry above one being drawn
					for (int index=node.Index - 1; index >= 0; index--) 
					{
						TreeNode2 prevEntry = node.Siblings[index];
						if (prevEntry.Visible) 
						{
							if (prevEntry.Expanded == false) 
								break;

							Rectangle prevRect = prevEntry.Bounds;

							// An adjacent entry above covers the top outline
							if (prevRect.Bottom >= (node.Bounds.Top - 1))
								break;

							bDrawTopBorder = true;
							break;
						}
					}
				}
			
				// Show top if needed
				if (bDrawTopBorder)
				{
					g.DrawLine(outlinePen, 
						rect.Left, rect.Top, 
						rect.Right, rect.Top);
				}
			}
		}

		/// <summary>
		/// Centers the node image in rect. An image larger than rect in either direction is clipped
		/// to the top or left edge, with no centering on that axis.
		/// </summary>
		public virtual void DrawCenteredImage(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Decide on image for button
			Size imageSize = GetImageSize(tree, node);

			if (imageSize != Size.Empty)
			{
				int centerVert = 0;
				int centerHorz = 0;
				int imageHeight = imageSize.Height;
				int imageWidth = imageSize.Width;

				// If image larger than button height, will cause clipping
				if (imageSize.Height > rect.Height)
					imageHeight = rect.Height;
				else
					centerVert = (rect.Height - imageSize.Height) / 2;

				// If image larger than button width, will cause clipping
				if (imageSize.Width > rect.Width)
					imageWidth = rect.Width;
				else
					centerHorz = (rect.Width - imageSize.Width) / 2;

				DrawImage(tree, node, g, rect.X + centerHorz, rect.Y + centerVert, imageWidth, imageHeight);
			}
		}

		public override void DrawText(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect, int textLeft)
		{
			// The hot node gets no text from this method.
			if ((object) tree.HotNode != (object) node)
			{
				// If the cached sizes have been invalidated
				if (IsOwnedBy(tree, node) == false)
				{
					// Must set rendering hint here because the base
					// class draws outlines of nodes in 'monotype' mode
					// too and assumes they are always drawn antialiased
					g.TextRenderingHint = tree.TextRenderingHint;

					// Do default text output
					base.DrawText (tree, node, g, rect, textLeft);
				}
				else
				{
					// Show this entry as being selected?
					bool bSelect = tree.GroupHotTrack && ((object)tree.FirstNode == (object)node);

					// Show this entry as being active?
					bool bActive = (object)tree.PressedNode == (object) node;

					// Show this node as being expanded?
					bool bExpanded = node.IsSelected;

					// If not combining expand indicatior and description
					if (tree.GroupsSelectable == false)
						bExpanded = node.Expanded;

					// Decide on text color
					Color foreGround = GetTextColor(tree, node, bSelect, bExpanded || bActive);

					// Use font if set in entry
					Font text = node.GetOwnFont();

					// Use inherited if not set
					if (text == null)
						text = tree.GroupFont;

					// Update the rendering hint based on properties
					g.TextRenderingHint = tree.GroupTextRendering;

					using (SolidBrush solidBrush = new SolidBrush(foreGround))
					{
						// If output not done, do generic handling
						bool bDone = false;

						// Is this entry selected
						if (bSelect && tree.UseGroupHotFontStyle)
						{
							using (Font boldFont = new Font(text, tree.GroupHotFontStyle))
							{
								g.DrawString(
									node.Text, 
									boldFont, 
									solidBrush, 
									rect, 
									TextFormat);
							}

							bDone = true;
						}
						else if (bExpanded && tree.UseGroupSelectedFontStyle)
						{
							using (Font boldFont = new Font(text, tree.GroupSelectedFontStyle))
							{
								g.DrawString(
									node.Text, 
									boldFont, 
									solidBrush, 
									rect, 
									TextFormat);
							}

							bDone = true;
						}

						// Output not done, so do it here
						if (!bDone)
						{
							g.DrawString(
								node.Text, 
								text, 
								solidBrush, 
								rect, 
								TextFormat);
						}
					}
				}
			}
		}

		public virtual void DrawExpandGlyph(NodeTree tree, TreeNode2 node, Graphics g, Rectangle rect, Color color)
		{
			// The arrow appears only when the group has visible children.
			if (node.Nodes.VisibleCount > 0)
			{
				// Always draw the expand indicator from the saved images
				int centerVert = ((rect.Height - _glyphHeight) / 2);

				Image drawImage;

				if (node.Expanded)
					drawImage = _imageUp;
				else
					drawImage = _imageDown;

				// White pixels in the arrow bitmap are remapped to the given color, so one bitmap
				// pair can follow any text color.
				ColorMap[] remapTable = new ColorMap[1];
				remapTable[0] = new ColorMap();
				remapTable[0].OldColor = Color.White;
				remapTable[0].NewColor = color;
				_remapAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);

				g.DrawImage(drawImage, 
					new Rectangle(rect.Left, rect.Top + centerVert, _imageWidth, _imageHeight), 
					0, 0, _imageWidth, _imageHeight, 
					GraphicsUnit.Pixel, _remapAttributes);
			}
		}

		public override CheckBoxStyle GetCheckMode(NodeTree tree, TreeNode2 node)
		{
			if (IsOwnedBy(tree, node) == false)
				return base.GetCheckMode (tree, node);

			CheckBoxStyle icon;

			switch (node.CheckStyle)
			{
				case CheckBoxStyle2.CheckBox:
					icon = CheckBoxStyle.CheckBox;
					break;

				case CheckBoxStyle2.RadioButton:
					icon = CheckBoxStyle.RadioButton;
					break;

				case CheckBoxStyle2.Mixed:
					icon = CheckBoxStyle.Mixed;
					break;

				default:
					icon = CheckBoxStyle.None;
					break;
			}

			return icon;
		}

		/// <summary>
		/// A click anywhere on a root-level row counts as a hit, not only a click on its bounds.
		/// </summary>
		public override bool HitTest(NodeTree tree, TreeNode2 node, Rectangle rect, Point mousePos)
		{
			// Always try and send it our way if at root level
			if ((object)node.Siblings == (object)tree.Nodes)
				return true;

			return rect.Contains(mousePos);
		}

		public override bool IsDropAllowed(NodeTree tree, TreeNode2 node)
		{
			if (IsOwnedBy(tree, node) == false)
				return base.IsDropAllowed (tree, node);

			// Drops on a group are allowed only when groups can be selected and this node can be
			// selected.
			if (tree.GroupsSelectable == true)
				return tree.GroupsSelectable && node.Selectable;
			else
				return false;
		}

		public override bool CanCollapse(NodeTree tree, TreeNode2 node, bool doubleClick, bool iconClick)
		{
			bool result = base.CanCollapse (tree, node, doubleClick, iconClick);
		
			if (IsOwnedBy(tree, node))
			{
				// Change in expansion allowed if click on icon or doubt click and is allowed
				if (iconClick || (doubleClick && (!tree.GroupCollapseSiblings || !tree.GroupFillSpace)))
					result = true;
				else
					result = false;
			}

			return result;
		}

		public override ExpandAction GetExpandAction(NodeTree tree, TreeNode2 node)
		{
			// Special case the root entry
			if ((object)node.Siblings != (object)tree.Nodes)
				return tree.NodeClickAction;
			else
				return tree.GroupClickAction;
		}

		public override bool CanToggle(NodeTree tree, TreeNode2 node)
		{
			if ((object)node.Siblings != (object)tree.Nodes)
				return tree.EditOnSecondClick;
			else
				return tree.GroupDelayedEdit;
		}

		public override ExpandAction GetPendingAction(NodeTree tree, TreeNode2 node)
		{
			// Special case the root entry
			if ((object)node.Siblings != (object)tree.Nodes)
				return tree.NodeDoubleClickAction;
			else
				return tree.GroupDoubleClickAction;
		}

		/// <summary>
		/// For root-level groups, expanding one closes its siblings when GroupCollapseSiblings is
		/// set. Collapsing one clears the selection of its visible children.
		/// </summary>
		public override void CollapseNode(NodeTree tree, TreeNode2 node)
		{
			// Special case the root entry
			if ((object)node.Siblings != (object)tree.Nodes)
			{
				base.CollapseNode (tree, node);
				return;
			}

            // If auto-closing collapse other expanded entries
			if (node.Expanded && tree.GroupCollapseSiblings)
			{
				foreach(TreeNode2 child in node.Siblings)
				{
					// Don't do the one just expanded
					if ((object)child != (object)node)
						child.Collapse();
				}

				// The sibling collapses are completed as one update.
				tree.FinishUpdate();
			}

			if (!node.Expanded && tree.CheckedCount > 0)
			{
				foreach(TreeNode2 child in node.Nodes)
					if (child.Visible)
						tree.RemoveSelection(child, true);
			}
		}

		public override TreeNode2 NodeAt(NodeTree tree, Point mousePos)
		{
			// Find entry at current y position
			TreeNode2 node = tree.NodeAtRow(mousePos.Y);

			// If it is us that we can use it, else try and pass on up
			if (IsOwnedBy(tree, node))
				return node;
			else
				return base.NodeAt (tree, mousePos);
		}
		
		public override void DragEnter(NodeTree tree, TreeNode2 node, DragEventArgs e)
		{
			if (IsOwnedBy(tree, node))
				tree.RaiseGroupDragEnter(node, e);
			else 
				base.DragEnter (tree, node, e);
		}

		public override void DragOver(NodeTree tree, TreeNode2 node, DragEventArgs e)
		{
			if (IsOwnedBy(tree, node))
				tree.RaiseGroupDragOver(node, e);
			else 
				base.DragOver (tree, node, e);
		}

		public override void DragLeave(NodeTree tree, TreeNode2 node)
		{
			// Leaving a group during a drag raises the group expanded event, not a drag-leave
			// event.
			if (IsOwnedBy(tree, node))
				tree.RaiseGroupExpanded(node);
			else 
				base.DragLeave (tree, node);
		}

		public override void DragDrop(NodeTree tree, TreeNode2 node, DragEventArgs e)
		{
			if (IsOwnedBy(tree, node))
				tree.RaiseGroupDragDrop(node, e);
			else 
				base.DragDrop (tree, node, e);
		}

		public override void AutoExpand(NodeTree tree, TreeNode2 node)
		{
			if (IsOwnedBy(tree, node))
			{
				// Only collapsed groups with visible children expand on drag.
				if (tree.GroupExpandOnDrag && (node.Expanded == false))
				{
					if (node.Nodes.VisibleCount > 0)
						node.Expand();
				}
			}
			else 
				base.AutoExpand (tree, node);
		}

		public override Font GetFont(NodeTree tree, TreeNode2 node)
		{
			if (IsOwnedBy(tree, node) == false)
				return base.GetFont (tree, node);
		
			// Use font if set in entry
			Font text = node.GetOwnFont();

			// Use inherited if not set
			if (text == null)
				text = tree.GroupFont;

			return text;
		}

		/// <summary>
		/// Returns the text area of a group row. It runs from x=0 to the right edge of the drawing
		/// area, minus the image box or leading icon and the trailing arrow, the same layout that
		/// PaintNode uses.
		/// </summary>
		public override Rectangle GetTextBounds(NodeTree tree, TreeNode2 node)
		{
			if (IsOwnedBy(tree, node) == false)
				return base.GetTextBounds (tree, node);

			// Get area of node includes all space
			Rectangle bounds = node.Cache.Bounds;

			// Update to end of possible drawing area
			Point endPos = tree.ToClient(new Point(tree.DrawRectangle.Right, 0));
			bounds.X = 0;
			bounds.Width = ((endPos.X > bounds.Width) ? endPos.X : bounds.Width);

			// Decide if we need to display any additional images
			if (tree.GroupShowImageBox)
			{
				// Calculate used width
				int imageUsedWidth = (tree.GroupImageBoxWidth + tree.GroupImageGap);

				// Include width of buttons in drawing area
				bounds.X += imageUsedWidth;
				bounds.Width -= (imageUsedWidth);
			}
			else
			{
				// Include optional leading icon in height calculation
				Size imageSize = GetImageSize(tree, node);
				if (imageSize != Size.Empty)
				{
					int imageUsedWidth = (tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset);

					// Include width of button in drawing area
					bounds.X += imageUsedWidth;
					bounds.Width -= (imageUsedWidth);
				}
			}

			// If a trailing icon is to be drawn
			if (tree.ShowGroupArrows)
				bounds.Width -= _glyphWidth;

			return bounds;
		}

		public virtual Color GetTextColor(NodeTree tree, TreeNode2 node, bool hot, bool selected)
		{
			// Which text color to use
			Color foreGround;

			if (selected)
				foreGround = tree.GroupSelectedForeColor;
			else if (hot && (tree.GroupHotForeColor != Color.Empty))
				foreGround = tree.GroupHotForeColor;
			else 
			{
				// None specified in entry?
				foreGround = node.GetOwnForeColor();

				if (foreGround == Color.Empty)
					foreGround = tree.GroupForeColor;
			}

			return foreGround;
		}

		public virtual Color GetNodeBackColor(NodeTree tree, TreeNode2 node, bool hot, bool selected)
		{
			// Which background color to use
			Color background;

			if (selected)
			{
				if (tree.ContainsFocus)
					background = tree.GroupSelectedBackColor;
				else
					background = tree.GroupUnfocusedSelectedBackColor;
			}
			else if (hot && (tree.GroupHotBackColor != Color.Empty))
				background = tree.GroupHotBackColor;
			else 
				background = tree.GroupBackColor;

			return background;
		}

		/// <summary>
		/// When GroupCollapseSiblings is set, keeps the first visible expanded group in order and
		/// collapses every later visible expanded one. Hidden groups are left as they are.
		/// </summary>
		private void CollapseExtraGroups(NodeTree tree)
		{
			bool bExpanded = false;

			// Find all entries that are expanded
			foreach(TreeNode2 entry in tree.Nodes)
			{
				if (tree.GroupCollapseSiblings && entry.Visible && entry.Expanded)
				{
					if (bExpanded == false)
						bExpanded = true;
					else
						// Only allow one entry to be open
						entry.Collapse();
				}
			}
		}

		/// <summary>
		/// Maps each scheme to the visual style that StyleColors is queried with.
		/// </summary>
		private VisualStyle StyleFor(GroupColorScheme coloring)
		{
			switch (coloring)
			{
				case GroupColorScheme.PlumHorizontal:
				case GroupColorScheme.PlumVertical:
					return VisualStyle.Plum;
				case GroupColorScheme.StandardHorizontal:
				case GroupColorScheme.StandardVertical:
					return VisualStyle.Standard;
				case GroupColorScheme.SandstoneHorizontal:
				case GroupColorScheme.SandstoneVertical:
					return VisualStyle.Sandstone;
				case GroupColorScheme.Solid:
				case GroupColorScheme.ThemeGradient:
					return VisualStyle.Tiled;
				default:
					return VisualStyle.Plain;
			}
		}

		// Event handlers
		private void OnTreePropertyChanged(object sender, System.EventArgs e)
		{
			// Find all entries that are expanded
			CollapseExtraGroups(sender as NodeTree);
		}

        // Private instance data
        private static Image _imageUp;
		private static Image _imageDown;
		private static int _imageHeight;
		private static int _imageWidth;
		private static int _glyphHeight;
		private static int _glyphWidth;
		private static ImageAttributes _remapAttributes;
	}
}
