namespace Ui.Controls {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Ui.Rendering;
    
    

	/// <summary>
	/// Draws the group nodes of a tree as title bars.
	/// </summary>
	public class TitleBarRenderer : NodeRenderer2
	{
		// Shared resources
		private static Image imageUp;
		private static Image imageDown;
		private static int imageHeight;
		private static int imageWidth;
		private static int buttonHeight;
		private static int buttonWidth;
		private static ImageAttributes imageAttributes;
		/// <summary>
		/// These values are shared by every instance and are set once here. The button is the arrow
		/// image plus one pixel on each side, so a 16x16 image gives an 18x18 button.
		/// </summary>
		static TitleBarRenderer()
		{
			// Load resources for the arrow buttons
			imageUp = ResourceLoader.LoadBitmap(typeof(TitleBarRenderer), "Crownwood.DotNetMagic.Controls.TitleBar.ImageUp.bmp", Point.Empty);
			imageDown = ResourceLoader.LoadBitmap(typeof(TitleBarRenderer), "Crownwood.DotNetMagic.Controls.TitleBar.ImageDown.bmp", Point.Empty);

			// Cache size of image
			imageWidth = imageUp.Width;
			imageHeight = imageUp.Height;

			// Calculate total button width and height
			buttonWidth = imageWidth + 2;
			buttonHeight = imageHeight + 2;
			imageAttributes = new ImageAttributes();
		}

		/// <summary>
		/// One time initialization for the renderer.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		public override void Initialize(NodeTreeControl tree)
		{
			// Enforces the single-expanded rule again whenever the tree raises this event.
			tree.PropertyChanged14 += new System.EventHandler(OnGroupAppearanceChanged);
			// When CollapseOtherNodesOnGroupExpand is set, leaves at most one visible top-level group
			// expanded: the first one found in order stays open and every later one is collapsed.
			EnsureSingleExpandedGroup(tree);
		}

		/// <summary>
		/// Release the connection to the tree.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		public override void OnAttached(NodeTreeControl tree)
		{
			// A new delegate built from the same target and method compares equal, so this removes
			// the handler added in Initialize.
			tree.PropertyChanged14 -= new System.EventHandler(OnGroupAppearanceChanged);
		}

		/// <summary>
		/// Request the preferred size of the node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are asking for.</param>
		/// <param name="g">Reference to graphics context for drawing.</param>
		/// <returns></returns>
		public override Size GetNodeSize(NodeTreeControl tree, TreeNode2 node, Graphics g)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.GetNodeSize(tree, node, g);

			// Are we measuring a group?
			if (node.Context.IsInTreeView == true)
			{
				SizeF sizef; 

				// Text is measured with a bold font when either style option is on, so the width
				// reserved here does not depend on the current hot or selected state.
				if (tree.UseGroupHotFontStyle || tree.UseGroupSelectedFontStyle)
				{
					Font tabFont = node.GetBaseFont();
					Font newFont = (tabFont == null) ? tree.GetDefaultBoldGroupFont() : new Font(tabFont, FontStyle.Bold);

					// Measure the size of the text
					sizef = g.MeasureString(node.Text, newFont);

					// Only a font created here is disposed. The default bold font comes from the
					// tree and must stay alive.
					if (tabFont != null)
						newFont.Dispose();
				}
				else
				{
					Font currentFont = node.GetBaseFont();
					if (currentFont == null)
						currentFont = tree.GroupFont;

					// Measure the size of the text
					sizef = g.MeasureString(node.Text, currentFont);
				}

				// The extra pixel covers the fraction lost when the width is cut to an int. The
				// height is 1.25 times the minimum, so a minimum of 16 gives 20.
				Size tabSize = new Size((int)(sizef.Width + 1), (int)(node.GetMinimumHeight() * 1.25));

				// Add fixed amounts to allow for borders and padding
				tabSize.Width += tree.GroupPaddingLeft;
				tabSize.Height += tree.GroupExtraHeight;

				// Include the check box in the overall size
				Size imageSize = GetCheckBoxSize(tree, node);

				if (imageSize != Size.Empty)
				{			
					tabSize.Width += (tree.CheckIndent + imageSize.Width + tree.ImageGap);

					// The check box can only make the row taller, never shorter.
					if (tabSize.Height < imageSize.Height)
						tabSize.Height = imageSize.Height;
				}

				if (tree.ShowGroupArrows) 
				{
					tabSize.Width += buttonWidth;
				
					if (tabSize.Height < buttonHeight)
						tabSize.Height = buttonHeight;
				}

				// With the image box shown, its fixed width replaces the node's own image width,
				// so the node image size is not added.
				if (tree.ShowGroupImageBox)
				{
					tabSize.Width += tree.ImageBoxWidth + tree.ImageBoxTextGap;
				}
				else
				{
					Size customSize = GetImageSize(tree, node);
				
					if (customSize != Size.Empty)
					{
						tabSize.Width += (tree.ImageStartOffset + customSize.Width + tree.ImageTextGap);

						if (tabSize.Height < customSize.Height)
							tabSize.Height = customSize.Height;
					}
				}

				// The cached size is only recalculated for nodes in the tree view. Any other node
				// returns whatever size was stored before.
				node.Context.Size = tabSize;
			}

			// Return size of tab
			return node.Context.Size;
		}

		/// <summary>
		/// Determine if the node is located within the provided region.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are asking for.</param>
		/// <param name="bounds">Bounds to test against.</param>
		/// <param name="useItemBounds">Test against the item bounds instead of the full bounds.</param>
		public override bool IntersectsWith(NodeTreeControl tree, TreeNode2 node, Rectangle bounds, bool useItemBounds)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.IntersectsWith(tree, node, bounds, useItemBounds);

			// We only care if the vertical positions intersect
			Rectangle elementBounds;

			if (useItemBounds == true)
				elementBounds = node.Context.ItemBounds;
			else
				elementBounds = node.Context.Bounds;

			// Only vertical overlap counts. For example, a test range of 10..20 against an element
			// at 0..15 matches through its top edge, and a range that fully encloses the element
			// matches through the third case.
			if (((bounds.Top >= elementBounds.Top) && (bounds.Top <= elementBounds.Bottom)) || 
				((bounds.Bottom >= elementBounds.Top) && (bounds.Bottom <= elementBounds.Bottom)) || 
				((bounds.Top < elementBounds.Top) && (bounds.Bottom > elementBounds.Bottom)))
				return true;
			else
				return false;
		}
        
		/// <summary>
		/// Perform a draw of the node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are drawing.</param>
		/// <param name="g">Reference to graphics context for drawing.</param>
		/// <param name="bounds">Drawing rectangle for drawing the node.</param>
		/// <param name="indent">Indent applied before the content.</param>
		/// <param name="reserved">Space reserved at the right of the content.</param>
		public override void DrawNode(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle bounds, int indent, int reserved)
		{
			bool doBaseDrawing = true;

			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == true)
			{
				// Is this button selected?
				bool selected = ((tree.GroupHotTracking == true) && (tree.FocusedNode == node));

				// Should we draw as selected?
				bool onTop = (tree.HoverNode == node);

				// Do we show focus for selected?
				bool focusSelected = node.IsSelected;

				// Do we always show focus?
				if (tree.AllowGroupSelection == false)
					focusSelected = node.Expanded;

				// Calculate the drawing region
				Rectangle drawRect = node.Context.Bounds;
				// The bar is stretched to the right edge of the drawing area, converted by
				// OffsetPoint, so it spans the control even when the text is short. It is never
				// made narrower than the node bounds.
				Point pt = tree.OffsetPoint(new Point(tree.DrawRectangle.Right, 0));
				drawRect.X = 0;
				drawRect.Width = (pt.X > drawRect.Width ? pt.X : drawRect.Width);

				// Reserve space
				indent += tree.GroupPaddingLeft;
				// The reserved width is taken from the right, and the arrow button is later placed
				// against that reduced edge.
				drawRect.Width -= reserved;

				// Draw the background
				if ((drawRect.Width > 0) && (drawRect.Height > 0))
				{
					if (tree.GroupColorMode != ContextMenuKind.Plain)
					{
						// Grab the highlight color
						Color startColor = Color.Empty;
						Color endColor = Color.Empty;
				
						GetNodeColors(tree, focusSelected, selected, ref startColor, ref endColor);

						// Ensure we draw outside tab boundries to prevent borders
						Rectangle highlightRect = drawRect;
						// The gradient rectangle is one pixel larger than the fill, so the
						// gradient edges fall outside the painted area.
						highlightRect.Inflate(1, 1);

						// Default to gradient
						float gradientAngle = 0;

						// Side styles use a horizontal gradient
						switch(tree.GroupColorMode)
						{
							case ContextMenuKind.Office2007BlueSide:
							case ContextMenuKind.Office2007SilverSide:
							case ContextMenuKind.Office2007BlackSide:
								gradientAngle = 0;
								break;
							default:
								gradientAngle = 90;
								break;
						}

						LinearGradientBrush likeBrush = new LinearGradientBrush(highlightRect, startColor, endColor, gradientAngle);

						try
						{
							// A horizontal gradient gets a bell shape, so the end colour peaks in
							// the middle and fades back toward both sides.
							if (gradientAngle == 0)
								likeBrush.SetSigmaBellShape(0.5f);

							g.FillRectangle(likeBrush, drawRect);
						}
						finally
						{
							if (likeBrush != null)
								((IDisposable)likeBrush).Dispose();
						}
					}
					else
					{
						// Grab the selected color
						Color backColor = GetButtonColor(tree, node, selected, focusSelected || onTop);

						Brush backBrush;
						
						if (tree.DrawGroupWithGradient)
						{
							// Ensure we draw at least the complete tab
							Rectangle blendRect = drawRect;
							// The gradient is inflated by a quarter of each dimension, so only its
							// middle shows. For example, 200x24 becomes 300x36.
							blendRect.Inflate(drawRect.Width / 4, drawRect.Height / 4);

							// Create a gradient from back color to calculated color
							Color startColor = Color.Empty;
							Color endColor = Color.Empty;	
							tree.GetBevelColors(tree.GroupGradientColorMode, backColor, ref startColor, ref endColor);

							// Draw using a gradient color
							backBrush = new LinearGradientBrush(blendRect, startColor, endColor, (float)tree.GroupGradientDirection);
						}
						else
						{
							backBrush = new SolidBrush(backColor);
						}

						g.FillRectangle(backBrush, drawRect);
						backBrush.Dispose();
						backBrush = null;
					}

					// Calculate area available inside tab
					Rectangle contentRect = DrawBorders(tree, node, g, drawRect);

					// In image-box mode this method draws the text itself and skips the base
					// drawing. Otherwise the base class draws the content.
					if(tree.ShowGroupImageBox)
					{
						Rectangle imageRect = new Rectangle(drawRect.Left, drawRect.Top, tree.ImageBoxWidth, drawRect.Height);
						Rectangle textRect = new Rectangle(imageRect.Right + tree.ImageBoxTextGap, drawRect.Top, drawRect.Width - imageRect.Width - tree.ImageBoxTextGap, drawRect.Height);

						DrawNodeBackground(tree, node, g, imageRect);
						DrawCenteredImage(tree, node, g, imageRect);

						// Do we need to reserve space for the buttons
						if (tree.ShowGroupArrows)
						{
							// Calculate button rect
							Rectangle closeRect = new Rectangle(textRect.Right - buttonWidth, textRect.Top, buttonWidth, textRect.Height);

							// Draw the arrow button

							// Do we need to reverse colors?
							if (tree.GroupColorMode != ContextMenuKind.Plain)
							{
								// Coloured schemes draw the arrow without the hot state. Only the
								// focus or selection state changes its colour.
								selected = false;
								onTop = false;
							}

							DrawButtonImage(tree, node, g, closeRect, GetTextColor(tree, node, selected, focusSelected));
							textRect.Width -= buttonWidth;
						}

						DrawText(tree, node, g, textRect, textRect.Left);

						// Do not overlap the image with text
						int imageSpacing = imageRect.Right - contentRect.Left + 1;
						contentRect.X += imageSpacing;
						contentRect.Width -= imageSpacing;

						// Doing own base drawing
						doBaseDrawing = false;
					}
					else
					{
						if (tree.ShowGroupArrows)
						{
							// Calculate button rect
							Rectangle closeRect = new Rectangle(drawRect.Right - buttonWidth, drawRect.Top, buttonWidth, drawRect.Height);

							// Draw the arrow button
							DrawButtonImage(tree, node, g, closeRect, GetTextColor(tree, node, selected, focusSelected));

							// Make sure text not drawn into its space
							reserved += buttonWidth;
						}
					}

					// The focus cue is drawn only while the control holds keyboard focus.
					if (tree.ContainsFocus)
					{
						if (tree.FocusNode == node)
						{
							// Draw focus rectangles for the elements inside the tab
							base.DrawFocusCue(tree, node, g, contentRect);
						}
					}
				}
			}

			if(doBaseDrawing)
				base.DrawNode(tree, node, g, bounds, indent, reserved);
		}

		/// <summary>
		/// Returns a start and end colour pair. Office modes use the active colours only when the
		/// node is focused and the control has focus. The default branch swaps dark and light for a
		/// hot focused node.
		/// </summary>
		public virtual void GetNodeColors(NodeTreeControl tree, bool focused, bool hot, ref Color startColor, ref Color endColor)
		{
			switch(tree.GroupColorMode)
			{
				case ContextMenuKind.Office2007Blue:
				case ContextMenuKind.Office2007Silver:
				case ContextMenuKind.Office2007Black:
					if ((focused == true) && tree.ContainsFocus)
					{
						startColor = StyleColors.GetActiveStartColor(GetVisualStyle(tree.GroupColorMode));
						endColor = StyleColors.GetActiveEndColor(GetVisualStyle(tree.GroupColorMode));
					}
					else
					{
						startColor = StyleColors.GetVerticalStartColor(GetVisualStyle(tree.GroupColorMode));
						endColor = StyleColors.GetVerticalEndColor(GetVisualStyle(tree.GroupColorMode));
					}
					break;
				case ContextMenuKind.Office2007BlueSide:
				case ContextMenuKind.Office2007SilverSide:
				case ContextMenuKind.Office2007BlackSide:
					if ((focused == true) && tree.ContainsFocus)
					{
						startColor = StyleColors.GetActiveStartColor(GetVisualStyle(tree.GroupColorMode));
						endColor = StyleColors.GetActiveEndColor(GetVisualStyle(tree.GroupColorMode));
					}
					else
					{
						startColor = StyleColors.GetHorizontalStartColor(GetVisualStyle(tree.GroupColorMode));
						endColor = StyleColors.GetHorizontalEndColor(GetVisualStyle(tree.GroupColorMode));
					}
					break;
				default:
					if (focused == true)
					{
						if (hot == true)
						{
							// Draw in a highlighted state
							startColor = tree.ColorScheme.SelectedDarkColor;
							endColor = tree.ColorScheme.SelectedLightColor;
						}
						else
						{
							if (tree.ContainsFocus)
							{
								startColor = tree.ColorScheme.SelectedLightColor;
								endColor = tree.ColorScheme.SelectedDarkColor;
							}
							else
							{
								if (tree.GroupColorMode == ContextMenuKind.MenuItem)
								{
									startColor = tree.ColorScheme.MenuLightColor;
									endColor = tree.ColorScheme.MenuDarkColor;
								}
								else
								{
									startColor = tree.ColorScheme.BackLightColor;
									endColor = tree.ColorScheme.BackDarkColor;
								}
							}
						}
					}
					else 
					{
						if (hot == true)
						{
							// Draw in a highlighted state
							startColor = tree.ColorScheme.HotLightColor;
							endColor = tree.ColorScheme.HotDarkColor;
						}
						else
						{
							if (tree.GroupColorMode == ContextMenuKind.MenuItem)
							{
								startColor = tree.ColorScheme.MenuLightColor;
								endColor = tree.ColorScheme.MenuDarkColor;
							}
							else
							{
								startColor = tree.ColorScheme.BackLightColor;
								endColor = tree.ColorScheme.BackDarkColor;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Draw the focus rectangle for a node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are drawing the focus rectangle for.</param>
		/// <param name="g">Reference to graphics context for drawing.</param>
		/// <param name="rect">The rectangle for the node.</param>
		public override void DrawFocusCue(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Group nodes draw their focus rectangle inside DrawNode
		}
		
		/// <summary>
		/// Draws the enabled border lines and returns the area left inside them. Each line drawn
		/// shrinks the result by one pixel on that side.
		/// </summary>
		public virtual Rectangle DrawBorders(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Calculate area available inside borders
			Rectangle contentRect = rect;

			// Is the tab included inside the border?
			if (tree.GroupBorders != GroupBorderStyle.None)
			{
				bool selected = ((tree.GroupHotTracking == true) && (tree.FocusedNode == node));
				bool focusSelected = node.IsSelected;		
				bool noThemeBorder = (tree.BorderStyle == TreeBorderStyle.None);

				bool drawLeft = (tree.BorderIndentation.Left > 0) ? true : noThemeBorder;
				// Despite its name, this flag controls the right border further down.
				bool drawBottom = (tree.BorderIndentation.Right > 0) ? true : noThemeBorder;

				// Find group position so we can draw border rectangle
				Point groupPos = tree.OffsetPoint(new Point(tree.DrawRectangle.Right, tree.DrawRectangle.Top));

				// Are we drawing a top border line?
				if (tree.GroupBorders != GroupBorderStyle.DarkNoTop)
				{
					// If fixed height or the tab is visible then draw else we hide
					bool drawTop = (tree.IsFirstVisibleNode(node) && ((tree.BorderIndentation.Top > 0) ? true : noThemeBorder));

					if (drawTop == false)
					{
						// If drawing without theme border and the tab is selected then we draw
						if (noThemeBorder)
						{
							// Calculate the position of the rectangle being drawn in
							Rectangle bounds = node.Context.Bounds;
							// Without a theme border, a group whose top is at or above the top of
							// the visible area still gets a top line.
							drawTop = ((bounds.Top <= groupPos.Y) && !(bounds.Bottom < groupPos.Y));
						}
					}

					if (drawTop == false)
					{
						// Test if first visible tab and indicated that we draw the large expand first tab option.
						for (int index=node.Index - 1; index >= 0; index--)
						{
							TreeNode2 lookElement = node.Container[index];
					
							if (lookElement.Visible)
							{
								// A collapsed previous group keeps the normal test built above
								if (!lookElement.Expanded)
									break;
							
								// We also need to check if there is another row above us
								Rectangle rowTest = lookElement.Bounds;
					
								if (rowTest.Bottom >= node.Bounds.Top - 1)
									break;
				
								// This is the first visible tab and it is located in the first row.
								drawTop = true;
								break;
							}
						}
					}

					if (drawTop == true)
					{
						// Draw outline for tab using specific colors
						if (tree.GroupColorMode != ContextMenuKind.Plain)
						{
							// Grab the highlight color
							Color startColor = Color.Empty;
							Color endColor = Color.Empty;
				
							switch(tree.GroupColorMode)
							{
								case ContextMenuKind.Office2007BlueSide:
								case ContextMenuKind.Office2007Blue:
								case ContextMenuKind.Office2007SilverSide:
								case ContextMenuKind.Office2007Silver:
								case ContextMenuKind.Office2007BlackSide:
								case ContextMenuKind.Office2007Black:
									// Default to standard light border color
									endColor = StyleColors.GetLightBorderColor(GetVisualStyle(tree.GroupColorMode));
									break;
								default:
									// Show focus if selected and focus or its the current tab selected
									GetNodeColors(tree, focusSelected, selected, ref startColor, ref endColor);
									break;
							}

							Pen whitePen = new Pen(endColor);

							try
							{
								g.DrawLine(whitePen, rect.Left, rect.Top, rect.Right, rect.Top);
							}
							finally
							{
								if (whitePen != null)
									((IDisposable)whitePen).Dispose();
							}
						}
						else
						{
							g.DrawLine(tree.GetBorderPen(), rect.Left, rect.Top, rect.Right, rect.Top);
						}

						// The top line takes one pixel from the content.
						contentRect.Y += 1;
						contentRect.Height -= 1;
					}
				}

				// If we are using dark theme border then assume we are never going to hide left/right
				if ((tree.GroupBorders == GroupBorderStyle.Dark) || (tree.GroupBorders == GroupBorderStyle.DarkNoTop))
				{
					drawLeft = false;
					drawBottom = false;
				}

				// If we are drawing bottom borders then
				bool drawBottomBorders = (tree.IsLastVisibleNode(node) && 
											(tree.BorderIndentation.Bottom == 0) &&
											(noThemeBorder == false) &&
											((rect.Bottom - groupPos.Y) == (tree.DrawRectangle.Bottom - 1)));

				// Do we draw a solid color bottom border
				if (drawBottomBorders == false)
				{
					// Draw outline for tab using specific colors
					if (tree.GroupColorMode != ContextMenuKind.Plain)
					{
						Color blackColor;
						
						switch(tree.GroupColorMode)
						{
							case ContextMenuKind.Office2007BlueSide:
							case ContextMenuKind.Office2007Blue:
							case ContextMenuKind.Office2007SilverSide:
							case ContextMenuKind.Office2007Silver:
							case ContextMenuKind.Office2007BlackSide:
							case ContextMenuKind.Office2007Black:
								blackColor = StyleColors.GetDarkBorderColor(GetVisualStyle(tree.GroupColorMode));
								break;
							default:
								blackColor = tree.ColorScheme.BorderDarkColor;
								break;
						}
						
						Pen blackPen = new Pen(blackColor);

						try
						{
							g.DrawLine(blackPen, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
						}
						finally
						{
							if (blackPen != null)
								((IDisposable)blackPen).Dispose();
						}
					}
					else
					{
						g.DrawLine(tree.GetBorderPen(), rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
					}
				}

				// The bottom pixel is always removed, even when the line itself is left to the
				// theme border.
				contentRect.Height -= 1;

				if (tree.GroupBorders != GroupBorderStyle.Dark)
				{
					if (tree.GroupBorders != GroupBorderStyle.DarkNoTop)
					{				
						// Do we need to draw the right border?
						if (drawBottom || ((tree.DrawRectangle.Right != tree.VisibleBounds.Right)))
						{
							// Draw border around inside of tab
							g.DrawLine(tree.GetBorderPen(), rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
							contentRect.Width -= 1;
						}
					}

					// Are we drawing the left side of the border
					if (drawLeft)
					{
						// Draw border around inside of tab
						g.DrawLine(tree.GetBorderPen(), rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
						contentRect.X += 1;
						contentRect.Width -= 1;
					}
				}
			}
			
			// Return available space
			return contentRect;
		}

		/// <summary>
		/// Fills the image box with the selected or normal colour, then draws its optional border.
		/// Selection follows the expanded state when group selection is off.
		/// </summary>
		public virtual void DrawNodeBackground(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Grab the brush and pen we need to draw
			Color backColor;
			bool focusSelected = node.IsSelected;

			// Do we always show focus?
			if (tree.AllowGroupSelection == false)
				focusSelected = node.Expanded;

			if (focusSelected)
				backColor = tree.ImageBoxSelectedBackColor;
			else
				backColor = tree.ImageBoxBackColor;

			Brush backBrush;
						
			if (tree.UseImageBoxGradient)
			{
				Rectangle blendRect = rect;
				blendRect.Inflate(rect.Width / 4, rect.Height / 4);

				// Create a gradient from back color to calculated color
				Color startColor = Color.Empty;
				Color endColor = Color.Empty;	
				tree.GetBevelColors(tree.ImageBoxGradientColorMode, backColor, ref startColor, ref endColor);

				// Draw using a gradient color
				backBrush = new LinearGradientBrush(blendRect, startColor, endColor, (float)tree.ImageBoxGradientDirection);
			}
			else
			{
				backBrush = new SolidBrush(backColor);
			}
					
			g.FillRectangle(backBrush, rect);
			backBrush.Dispose();
			backBrush = null;
		
			// Draw tab border sides?
			if (tree.DrawImageBoxBorder)
			{
				Pen borderPen = tree.GetImageBoxPen();

				// Find group position we offset from so we can draw border rectangle
				Point groupPos = tree.OffsetPoint(new Point(tree.DrawRectangle.Right, tree.DrawRectangle.Top));

				bool noThemeBorder = (tree.BorderStyle == TreeBorderStyle.None);

				// If fixed height or the tab is visible then draw left, top and right
				bool drawTop = (tree.IsFirstVisibleNode(node) && ((tree.BorderIndentation.Top > 0) ? true : noThemeBorder));

				// If we are drawing bottom borders then we are not drawing the bottom border
				bool drawBottomBorders = (tree.IsLastVisibleNode(node) && 
											(tree.BorderIndentation.Bottom == 0) &&
											(noThemeBorder == false) &&
											((rect.Bottom - groupPos.Y) == (tree.VisibleBounds.Bottom - 1)));

				// Always draw the right border
				g.DrawLine(borderPen, rect.Right, rect.Bottom - 1, rect.Right, rect.Top);

				// Do we draw a bottom to the boundary rectangle we are using.
				if (drawBottomBorders == false)
				{
					// Draw the bottom border
					g.DrawLine(borderPen, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
				}
				
				if (noThemeBorder || (tree.BorderIndentation.Left > 0))
				{
					// Draw the left border without theme border or with a left inner border
					g.DrawLine(borderPen, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
				}

				if (drawTop == false)
				{
					// If drawing without theme border and the tab is selected then we draw
					if (noThemeBorder)
					{
						// Calculate the position of the rectangle being drawn in
						Rectangle bounds = node.Context.Bounds;
						drawTop = ((bounds.Top <= groupPos.Y) && !(bounds.Bottom < groupPos.Y));
					}
				}

				if (drawTop == false)
				{
					// Test if first visible tab and indicated that we draw the large expand first tab option.
					for (int index=node.Index - 1; index >= 0; index--)
					{
						TreeNode2 lookElement = node.Container[index];
					
						if (lookElement.Visible)
						{
							// A collapsed previous group keeps the normal test built above
							if (!lookElement.Expanded)
								break;
							
							// We also need to check if there is another row above us
							Rectangle rowTest = lookElement.Bounds;
					
							if (rowTest.Bottom >= node.Bounds.Top - 1)
								break;
				
							// This is the first visible tab and it is located in the first row.
							drawTop = true;
							break;
						}
					}
				}

				if (drawTop == true)
				{
					// Draw outline for tab using specific colors
					g.DrawLine(borderPen, rect.Left, rect.Top, rect.Right, rect.Top);
				}
			}
		}

		/// <summary>
		/// Centres the image in the rectangle and clips a larger image to it. For example, a 16
		/// pixel image in a 24 pixel box is drawn at an offset of 4.
		/// </summary>
		public virtual void DrawCenteredImage(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect)
		{
			// Does the node have a special image associated with it?
			Size imageSize = GetImageSize(tree, node);

			// Is there an image to draw?
			if (imageSize != Size.Empty)
			{
				// Calculate drawing point
				int imageOffsetY = 0;
				int imageOffsetX = 0;
				int drawY = imageSize.Height;
				int drawX = imageSize.Width;

				// Is the required height more than is actually available?
				if (imageSize.Height > rect.Height)
				{
					drawY = rect.Height;
				}
				else
				{
					// Calculates where on the Y plane the image should be drawn
					imageOffsetY = (rect.Height - imageSize.Height) / 2;
				}

				// Is the required width more than is actually available?
				if (imageSize.Width > rect.Width)
				{
					drawX = rect.Width;
				}
				else
				{
					// Calculates where on the X plane the image should be drawn
					imageOffsetX = (rect.Width - imageSize.Width) / 2;
				}

				// Draw the image
				DrawImage(tree, node, g, rect.X + imageOffsetX, rect.Y + imageOffsetY, drawX, drawY);
			}
		}

		/// <summary>
		/// Draw the text associated with the node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are drawing text for.</param>
		/// <param name="g">Reference to graphics context for drawing.</param>
		/// <param name="rect">The rectangle the text is to be drawn relative to.</param>
		/// <param name="textLeft">A real X position on the display.</param>
		public override void DrawText(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect, int textLeft)
		{
			// No text is drawn for a node that is being edited.
			if (tree.EditingNode != node)
			{
				if (BelongsToTree(tree, node) == false)
				{
					g.TextRenderingHint = tree.TextRenderingHint;
					base.DrawText(tree, node, g, rect, textLeft);
				}
				else
				{
					// Is this button selected?
					bool selected = ((tree.GroupHotTracking == true) && (tree.FocusedNode == node));

					// Should we draw as selected?
					bool onTop = (tree.HoverNode == node);

					// Do we show focus for selected?
					bool focusSelected = node.IsSelected;

					// Do we always show focus?
					if (tree.AllowGroupSelection == false)
						focusSelected = node.Expanded;
			
					// Grab the color to draw with
					Color fontColor = GetTextColor(tree, node, selected, focusSelected || onTop);
			
					// Find the font we use for drawing
					Font currentFont = node.GetBaseFont();
					if (currentFont == null)
						currentFont = tree.GroupFont;

					// The text rendering hint is set on the shared graphics object for each node,
					// so it must be set again before every draw.
					g.TextRenderingHint = tree.GroupTextRendering;

					// Draw the text using the correct brush
					using (SolidBrush fontBrush = new SolidBrush(fontColor))
					{
						bool fontSet = false;
					
						// The hot style takes precedence over the selected style. Fonts created
						// here are disposed right after drawing.
						if (selected && tree.UseGroupHotFontStyle)
						{
							using (Font boldFont = new Font(currentFont, tree.GroupHotFontStyle))
							{
								// Draw the text with hot style
								g.DrawString(node.Text, boldFont, fontBrush, (RectangleF)rect, NodeRenderer2.TextFormat);
							}

							fontSet = true;
						}
						else if (focusSelected && tree.UseGroupSelectedFontStyle)
						{
							using (Font boldFont = new Font(currentFont, tree.GroupSelectedFontStyle))
							{
								// Draw the text with selected style
								g.DrawString(node.Text, boldFont, fontBrush, (RectangleF)rect, NodeRenderer2.TextFormat);
							}

							fontSet = true;
						}

						if (fontSet == false)
						{
							// Draw the text
							g.DrawString(node.Text, currentFont, fontBrush, (RectangleF)rect, NodeRenderer2.TextFormat);
						}
					}
				}
			}
		}

		public virtual void DrawButtonImage(NodeTreeControl tree, TreeNode2 node, Graphics g, Rectangle rect, Color color)
		{
			// Only groups with children show an arrow
			if (node.Nodes.Count > 0)
			{
				// This centres the arrow vertically, and the offset goes negative when the row is
				// shorter than the button.
				int posY = (rect.Height - buttonHeight) / 2;
				Image image = node.Expanded ? imageUp : imageDown;

				// Create a color map between white and the color wanted
				ColorMap cm = new ColorMap();
				cm.OldColor = Color.White;
				cm.NewColor = color;

				// The remap table lives on the shared imageAttributes and is replaced on every
				// call. Each arrow therefore has to be drawn right after its own table is set.
				imageAttributes.SetRemapTable(new ColorMap[]{cm}, ColorAdjustType.Bitmap);
					
				// Draw image
				g.DrawImage(image, new Rectangle(rect.Left, rect.Top + posY, imageWidth, imageHeight), 0 , 0, imageWidth, imageHeight, GraphicsUnit.Pixel, imageAttributes);
			}
		}

		/// <summary>
		/// Gets the check shape used for the node.
		/// </summary>
		/// <param name="tree">Owning tree.</param>
		/// <param name="node">Reference to node we are testing.</param>
		public override CheckBoxStyle GetCheckShape(NodeTreeControl tree, TreeNode2 node)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.GetCheckShape(tree, node);

			switch(node.CheckStyle)
			{
				case CheckBoxStyle2.CheckBox:
					return CheckBoxStyle.CheckBox;
				case CheckBoxStyle2.RadioButton:
					return CheckBoxStyle.RadioButton;
				case CheckBoxStyle2.ThreeState:
					return CheckBoxStyle.ThreeState;
				default:
					return CheckBoxStyle.None;
			}
		}
            
		/// <summary>
		/// Returns whether a specified point lies within the specified rectangle.
		/// </summary>
		/// <param name="tree">Owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <param name="rect">Rectangle.</param>
		/// <param name="point">Point.</param>
		/// <returns>Whether point is inside rectangle.</returns>
		public override bool ContainsPoint(NodeTreeControl tree, TreeNode2 node, Rectangle rect, Point point)
		{
			// Top level groups accept the whole row
			if (node.Container == tree.Nodes)
				return true;
			else
				return rect.Contains(point);
		}

		/// <summary>
		/// Gets a value indicates whether the specified node is selectable or not.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <returns>true if selectable else false</returns>
		public override bool CanSelectNode(NodeTreeControl tree, TreeNode2 node)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.CanSelectNode(tree, node);

			return tree.AllowGroupSelection && node.Selectable;
		}

		/// <summary>
		/// Decide whether the expanded state of the node may be changed.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <param name="value">Requested state.</param>
		/// <param name="forced">Whether the change is forced.</param>
		/// <returns>true if the state may be changed; otherwise false.</returns>
		public override bool CanCollapse(NodeTreeControl tree, TreeNode2 node, bool value, bool forced)
		{
			bool changed = base.CanCollapse(tree, node, value, forced);
			
			if (BelongsToTree(tree, node))
			{
				// Forced changes are always allowed, others only when groups do not fill the space exclusively
				if (forced || (value && ((!tree.CollapseOtherNodesOnGroupExpand) || !tree.ExpandGroupToFillSpace)))
					changed = true;
				else
					changed = false;
			}

			return changed;
		}

		/// <summary>
		/// Gets the click action for the specified node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node we are asking for.</param>
		/// <returns>Click action.</returns>
		public override NodeExpandAction GetClickAction(NodeTreeControl tree, TreeNode2 node)
		{
			if (node.Container != tree.Nodes)
				return tree.NodeClickAction;
			else
				return tree.GroupClickAction;
		}

		/// <summary>
		/// Gets a value indicating whether a delayed click starts editing the specified node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <returns>true if a delayed click edits the node; otherwise false.</returns>
		public override bool AllowsSelection(NodeTreeControl tree, TreeNode2 node)
		{
			if (node.Container != tree.Nodes)
				return tree.EditOnDelayedClick;
			else
				return tree.EditGroupOnDelayedClick;
		}

		/// <summary>
		/// Gets the double click action for the specified node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <returns></returns>
		public override NodeExpandAction GetDoubleClickAction(NodeTreeControl tree, TreeNode2 node)
		{
			if (node.Container != tree.Nodes)
				return tree.NodeDoubleClickAction;
			else
				return tree.GroupDoubleClickAction;
		}

		/// <summary>
		/// Action a change in the expanded state of a node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		public override void OnCollapseChanged(NodeTreeControl tree, TreeNode2 node)
		{
			// Only top-level groups follow the group rules. Nested nodes keep the base behaviour.
			if (node.Container != tree.Nodes)
			{
				// Process base first
				base.OnCollapseChanged(tree, node);
			}
			else
			{
				// Do we need to collapse all other groups before expanding this one (single expansion only)
				if ((node.Expanded == true) && (tree.CollapseOtherNodesOnGroupExpand == true))
				{
					// Collapse all other groups
					foreach(TreeNode2 element in node.Container)
					{
						// Collapse all other groups in the tree
						if (element != node)
							element.Collapse();
					}

					// Update the currently expanded groups
					tree.RecalculateLayout();
				}

				// When a group closes and there are cached nodes, its visible children are
				// collapsed too.
				if ((node.Expanded == false) && (tree.CachedNodeCount > 0))
				{
					// Process the visible child nodes
					foreach(TreeNode2 element in node.Nodes)
					{
						if (element.Visible)
							tree.RemoveFromSelection(element, true);
					}
				}
			}
		}
        
		/// <summary>
		/// Translates a position in client coordinates into a node reference.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="point">Position to test.</param>
		/// <returns>Reference to node.</returns>
		public override TreeNode2 GetNodeAt(NodeTreeControl tree, Point point)
		{
			TreeNode2 element = tree.GetNodeAtY(point.Y);

			// If despatched to the correct renderer then return reference
			if (BelongsToTree(tree, element))
				return element;

			// Use base class logic
			return base.GetNodeAt(tree, point);
		}

		/// <summary>
		/// Process a drag enter event.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <param name="e">Event arguments.</param>
		public override void DragEnter(NodeTreeControl tree, TreeNode2 node, DragEventArgs e)
		{
			if (BelongsToTree(tree, node))
				tree.OnGroupDragEnter(node, e);
			else
				base.DragEnter(tree, node, e);
		}

		/// <summary>
		/// Process a drag over event.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <param name="e">Event arguments.</param>
		public override void DragOver(NodeTreeControl tree, TreeNode2 node, DragEventArgs e)
		{
			if (BelongsToTree(tree, node))
				tree.OnGroupDragOver(node, e);
			else
				base.DragOver(tree, node, e);
		}

		/// <summary>
		/// Process a drag leave event.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		public override void DragLeave(NodeTreeControl tree, TreeNode2 node)
		{
			if (BelongsToTree(tree, node))
				tree.OnGroupDragLeave(node);
			else
				base.DragLeave(tree, node);
		}

		/// <summary>
		/// Process a drag drop event.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		/// <param name="e">Event arguments.</param>
		public override void DragDrop(NodeTreeControl tree, TreeNode2 node, DragEventArgs e)
		{
			if (BelongsToTree(tree, node))
				tree.OnGroupDragDrop(node, e);
			else
				base.DragDrop(tree, node, e);
		}

		/// <summary>
		/// Expand the node when required while hovering during a drag.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Reference to node.</param>
		public override void ExpandIfNeeded(NodeTreeControl tree, TreeNode2 node)
		{
			if (BelongsToTree(tree, node))
			{
				// Expand a collapsed group that has children
				if (tree.ExpandGroupOnDragHover && node.Expanded == false && node.Nodes.Count > 0)
					node.Expand();
			}
			else
			{
				base.ExpandIfNeeded(tree, node);
			}
		}

		/// <summary>
		/// Make the specific font used for drawing and hit testing.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Node we are retrieving the font for.</param>
		/// <returns>A reference to required font.</returns>
		public override Font GetNodeFont(NodeTreeControl tree, TreeNode2 node)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.GetNodeFont(tree, node);
	
			Font currentFont = node.GetBaseFont();
			if (currentFont == null)
				currentFont = tree.GroupFont;
			
			return currentFont;
		}

		/// <summary>
		/// Calculate the available space for the text of the specified node.
		/// </summary>
		/// <param name="tree">Reference to owning tree.</param>
		/// <param name="node">Node we are retrieving the available space for.</param>
		public override Rectangle GetTextRectangle(NodeTreeControl tree, TreeNode2 node)
		{
			// If we are not using our custom appearance then use the base class 
			if (BelongsToTree(tree, node) == false)
				return base.GetTextRectangle(tree, node);

			Rectangle drawRect = node.Context.Bounds;
			Point groupPos = tree.OffsetPoint(new Point(tree.DrawRectangle.Right, 0));
			drawRect.X = 0;
			// This width calculation must match the one in DrawNode so that hit testing lines up
			// with the drawn text.
			drawRect.Width = (groupPos.X > drawRect.Width ? groupPos.X : drawRect.Width);
				
			// Calculate the size of the text element in the tab
			if (tree.ShowGroupImageBox)
			{
				// Using the alternate function for drawing the image
				int reservedSpace = tree.ImageBoxWidth + tree.ImageBoxTextGap;
				drawRect.X += reservedSpace;
				drawRect.Width -= reservedSpace;
			}
			else
			{
				Size imageSize = GetImageSize(tree, node);

				// Do we have an image?
				if (imageSize != Size.Empty)
				{
					int reservedSpace = tree.ImageStartOffset + imageSize.Width + tree.ImageTextGap;
					drawRect.X += reservedSpace;
					drawRect.Width -= reservedSpace;
				}
			}

			if (tree.ShowGroupArrows)
				drawRect.Width -= buttonWidth;
		
			// Return available space for the text and icon
			return drawRect;
		}

		public virtual Color GetTextColor(NodeTreeControl tree, TreeNode2 node, bool hot, bool focused)
		{
			Color tabColor;

			// Focus wins over hot. An empty hot colour means no hot colour is set, and the node's
			// own colour then falls back to the group colour.
			if (focused)
			{
				tabColor = tree.GroupSelectedForeColor;
			}
			else if ((hot == true) && (tree.GroupHotForeColor != Color.Empty))
			{
				tabColor = tree.GroupHotForeColor;
			}
			else
			{
				tabColor = node.GetForeColor();

				if (tabColor == Color.Empty)
					tabColor = tree.GroupForeColor;
			}

			return tabColor;
		}

		public virtual Color GetButtonColor(NodeTreeControl tree, TreeNode2 node, bool hot, bool focused)
		{
			Color tabColor;

			// The focused background also depends on whether the control holds focus.
			if (focused)
			{
				if (tree.ContainsFocus)
				{
					tabColor = tree.GroupSelectedBackColor;
				}
				else
				{
					tabColor = tree.GroupUnfocusedSelectedBackColor;
				}
			}
			else if ((hot == true) && (tree.GroupHotBackColor != Color.Empty))
			{
				tabColor = tree.GroupHotBackColor;
			}
			else
			{
				tabColor = tree.GroupBackColor;
			}

			return tabColor;
		}

		/// <summary>
		/// Ensure only one visible group is expanded when CollapseOtherNodesOnGroupExpand is set.
		/// </summary>
		private void EnsureSingleExpandedGroup(NodeTreeControl tree)
		{
			bool doneOne = false;

			foreach(TreeNode2 element in tree.Nodes)
			{
				// Must be visible to check
				if (tree.CollapseOtherNodesOnGroupExpand && element.Visible && element.Expanded)
				{
					if (doneOne == false)
						doneOne = true;
					else
						element.Collapse();
				}
			}
		}

		/// <summary>
		/// Side variants share the colours of their base style. Any unlisted mode maps to Button2.
		/// </summary>
		private VisualStyle GetVisualStyle(ContextMenuKind mode)
		{
			switch(mode)
			{
				case ContextMenuKind.Office2007BlueSide:
				case ContextMenuKind.Office2007Blue:
					return VisualStyle.Office2007Blue;
				case ContextMenuKind.Office2007SilverSide:
				case ContextMenuKind.Office2007Silver:
					return VisualStyle.Office2007Silver;
				case ContextMenuKind.Office2007BlackSide:
				case ContextMenuKind.Office2007Black:
					return VisualStyle.Office2007Black;
				case ContextMenuKind.MenuItem:
				case ContextMenuKind.MenuItemLight:
					return VisualStyle.MenuItem;
				default:
					return VisualStyle.Button2;
			}
		}

		private void OnGroupAppearanceChanged(object sender, System.EventArgs e)
		{
			// The sender is expected to be the tree that raised the event.
			EnsureSingleExpandedGroup(sender as NodeTreeControl);
		}
	}
}
