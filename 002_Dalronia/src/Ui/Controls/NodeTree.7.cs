/*
 * Lays out, scrolls and paints a tree of TreeNode2 items inside a bordered control, and releases
 * its GDI pens and brushes. PaintItems drives one pass in a fixed order: the node layout flattens
 * visible nodes into visibleNodes, then client area, scroll bars and content area are derived in
 * turn, and RenderItems sets isInitialized so later paints skip the layout. Cache flags
 * (clientRectCached, isMultiline, contentRectCached, isInitialized) hold results between paints,
 * and ResetLayout and MarkContentDirty clear them. Painting walks the same nested collections,
 * clipped to dirtyRegion, and hover changes drive the hot item and the tooltip popup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Forms2.Widgets.Win32;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal partial class NodeTree : Control 
	{
				#region Methods

				#region Resources

				/// <summary>
				/// Each Dispose method frees one group of GDI objects and sets each field to null,
				/// so a repeated call skips what is already released.
				/// </summary>
				private void DisposeBorderGdi()
				{	// Release resource
					if (borderPenLight != null) {borderPenLight.Dispose(); borderPenLight = null;}
					if (borderPenDark != null) {borderPenDark.Dispose(); borderPenDark = null;}
					if (borderPenFocus != null) {borderPenFocus.Dispose(); borderPenFocus = null;}
					if (backgroundBrush != null) {backgroundBrush.Dispose(); backgroundBrush = null;}
				}

				private void DisposeNodeGdi()
				{	// Release resource
					if (focusPen != null) {focusPen.Dispose(); focusPen = null;}
					if (selectBrush != null) {selectBrush.Dispose(); selectBrush = null;}
					if (dividerPen != null) {dividerPen.Dispose(); dividerPen = null;}
					if (hotTabBrush != null) {hotTabBrush.Dispose(); hotTabBrush = null;}
					if (disabledTabBrush != null) {disabledTabBrush.Dispose(); disabledTabBrush = null;}
					if (highlightBrush != null) {highlightBrush.Dispose(); highlightBrush = null;}
					if (shadowBrush != null) {shadowBrush.Dispose(); shadowBrush = null;}
					if (backBrush != null) {backBrush.Dispose(); backBrush = null;}
					if (disabledBrush != null) {disabledBrush.Dispose(); disabledBrush = null;}
				}

				private void DisposeGuideGdi()
				{	// Release resource
					if (dragPen != null) {dragPen.Dispose(); dragPen = null;}
					if (contentPen != null) {contentPen.Dispose(); contentPen = null;}
					if (contentBrush != null) {contentBrush.Dispose(); contentBrush = null;}
				}
        
				private void DisposeArrowGdi()
				{	// Release resource
					if (expandBrush != null) {expandBrush.Dispose(); expandBrush = null;}
					if (collapseBrush != null) {collapseBrush.Dispose(); collapseBrush = null;}
					if (markBrush != null) {markBrush.Dispose(); markBrush = null;}
				}

				#endregion 

				#region Initializing

				/// <summary>
				/// Both bars and the corner panel start hidden, and UpdateScrollBars later sizes,
				/// places and shows them. ValueChanged on each bar routes to OnVScroll or
				/// OnHScroll.
				/// </summary>
				private void InitializeScrollBars()
				{
					verticalScrollBar = new VScrollBar();
					horizontalScrollBar = new HScrollBar();
					verticalScrollBar.ValueChanged += new EventHandler( OnVScroll);
					horizontalScrollBar.ValueChanged += new EventHandler( OnHScroll);

					cornerPanel = new Panel();
					cornerPanel.BackColor = System.Drawing.SystemColors.Control;

					verticalScrollBar.Visible = false;
					horizontalScrollBar.Visible = false;
					cornerPanel.Visible = false;

					// As child controls the bars sit on top of the tree's own painted surface; the
					// corner panel fills the square left between them when both show.
					Controls.AddRange(new Control[] {verticalScrollBar,
													 horizontalScrollBar,
													 cornerPanel});
				}

				#endregion 

				#region Refreshing

				/// <summary>
				/// Clearing both flags makes the next PaintItems rebuild clientArea and rerun the
				/// whole scroll bar calculation, which isMultiline otherwise blocks.
				/// </summary>
				private void ResetLayout()
				{	// Force an update of the client area and the scroll bars
					clientRectCached = false;
					isMultiline = false;
					MarkContentDirty();
				}

				/// <summary>
				/// Forces UpdateContentArea to recompute closeBounds on the next paint, and
				/// requests that paint.
				/// </summary>
				private void MarkContentDirty()
				{
					contentRectCached = false;
					InvalidateContent();
				}

				/// <summary>
				/// Depth-first over every node, hidden or collapsed ones included, since it walks
				/// Nodes without checking Visible or IsExpanded.
				/// </summary>
				private void ResetItemLayouts(NodeCollection nodes)
				{
					foreach( TreeNode2 node in nodes)
					{	// Reset 
						node.LayoutInfo.Reset();
						ResetItemLayouts( node.Nodes);
					}
				}
		
				/// <summary>
				/// The order matters: the layout must exist before the scroll bars read the content
				/// bounds, UpdateScrollBars reads clientArea, and UpdateContentArea subtracts
				/// whichever bars ended up visible.
				/// </summary>
				private void PaintItems(Graphics g)
				{
					PaintItemTree( g);
					UpdateClientArea();
	
		  		UpdateScrollBars();
		  		UpdateContentArea();
          
		  		RenderItems();
				}

				/// <summary>
				/// Runs only while isInitialized is false; a pending refresh also wipes every
				/// node's cached layout before positions are recomputed.
				/// </summary>
				private void PaintItemTree(Graphics g)
				{
					if( !isInitialized)
					{	// Rebuild the list of visible items
						// LayoutItems appends each visible node before recursing into its
						// children, so visibleNodes ends up in top-to-bottom preorder, which
						// ComputeRowCounts relies on.
						visibleNodes.Clear();

						if( isRefreshPending)
						{
							ResetItemLayouts( Nodes);
							isRefreshPending = false;
						}

						LayoutItems( g, Nodes, Point.Empty);
					}
				}

				/// <summary>
				/// Stacks the visible nodes of one collection downward from origin, inside the
				/// controller's padding, adding ItemSpacing after each node (and before the first
				/// at nested levels). Example: top level, origin (0,0), padding 2 all round,
				/// spacing 1, nodes 50x16 and 80x20 give Y 2, then 19, then 40, so bounds are
				/// (0,0,84,42). The spacing after the last node counts in the height.
				/// </summary>
				private Rectangle LayoutItems(Graphics g, NodeCollection nodes, Point origin)
				{
					Padding2 padding = nodes.Tree.GetPadding( this, nodes, g);

					// Display element position
					Point position = new Point( origin.X, origin.Y);

					// Top and left inner margin
					position.X += padding.Left;
					position.Y += padding.Top;


					// Any element has already been placed, so add the interval first
					if( visibleNodes.Count > 0 && nodes.Level > 0)
                        position.Y += ItemSpacing; // Interval 

					// Greatest width of the elements
					int maxWidth = 0;

					Size itemSize;

					foreach ( TreeNode2 node in nodes) 
					{  
						if( node.Visible)
						{	// Add to the list of visible items
							// Added before LayoutItem runs so a parent precedes its expanded
							// children in the list.
							visibleNodes.Add( node);

							// Element of the display size, set a defined area 
							itemSize = LayoutItem( g, node, position);

							// Element lower left y-positions
							position.Y += itemSize.Height;
							
							position.Y += ItemSpacing; // Interval 

							// Width is the greatest so far
							if( itemSize.Width > maxWidth)
								maxWidth = itemSize.Width;
						}
						else
						{
							// A hidden node takes no space and does not advance position, but it
							// is still placed at the current point, so its bounds and LabelBounds
							// stay defined for the hit and paint loops.
							node.LayoutInfo.Size = Size.Empty;
							node.Tree.PlaceItem( this, node, position);
							node.LayoutInfo.LabelBounds = node.LayoutInfo.Bounds;
						}
					}

					// Width is the widest node plus horizontal padding; height runs from origin to
					// the last advance plus bottom padding.
					Rectangle bounds = new Rectangle( origin.X, origin.Y,
						maxWidth + padding.Left + padding.Right,
						position.Y - origin.Y + padding.Bottom);

					nodes.Tree.SetBounds( this, nodes, bounds);

					return bounds;
				}

				/// <summary>
				/// Measures the node and stores the size before PlaceItem runs. For an expanded
				/// node the children are laid out under its bottom-left corner and folded into the
				/// returned size, so the caller advances past the whole subtree. Example: a 60x16
				/// node with an 84x42 child block returns 84x58.
				/// </summary>
				private Size LayoutItem(Graphics g, TreeNode2 node, Point location)
				{
					IViewController controller = node.Tree;
					
					Size size = controller.MeasureItem( this, node, g);
					// Store the element size
					node.LayoutInfo.Size = size;

					Rectangle bounds = controller.PlaceItem( this, node, location);

					if( node.IsExpanded)
					{	// Lay out the child elements below
						Rectangle childBounds = LayoutItems( g, node.Nodes, new Point( bounds.Left, bounds.Bottom));

						// The size of the children, in addition 
						bounds.Height += childBounds.Height;
						// And if it is, the width becomes large, new 
						if( bounds.Width < childBounds.Width)
							bounds.Width = childBounds.Width;
					}

					controller.SetItemBounds( this, node, bounds);

					return bounds.Size;
				}

				/// <summary>
				/// Example: a 200x100 client rectangle, a 2x2 border and padding 4 on every side
				/// give (2,2,196,96) after Inflate and (6,6,188,88) after the padding.
				/// </summary>
				private void UpdateClientArea()
				{
					if( !clientRectCached)
					{	// Area excluding the border
						clientArea = ClientRectangle;
						clientArea.Inflate( -borderSize.Width, -borderSize.Height);

						// Remove the inner padding
						clientArea.Y += contentPadding.Top;
						clientArea.X += contentPadding.Left;
						clientArea.Width -= contentPadding.Left + contentPadding.Right;
						clientArea.Height -= contentPadding.Top + contentPadding.Bottom;

						clientRectCached = true;
					}
				}

				/// <summary>
				/// Runs once per ResetLayout, guarded by isMultiline. In Rows mode the vertical
				/// axis counts nodes instead of pixels: content height is the number of visible
				/// nodes, and view height is the number of rows that fit, from ComputeRowCounts.
				/// </summary>
				private void UpdateScrollBars()
				{
					if( !isMultiline)
					{	// Total size of the content and the available display size
						Size contentSize;
						Size viewSize;

						if( ScrollMode == NodeViewMode.Rows)
						{
							ComputeRowCounts();
							Rectangle bounds = Nodes.LayoutInfo.Bounds;
							Size size = bounds.Size;
							contentSize = new Size( size.Width, visibleNodes.Count);

							// Display the available area
							viewSize = new Size( clientArea.Size.Width, scrollTarget);
						}
						else
						{
							contentSize = Nodes.LayoutInfo.Bounds.Size;

							// Display the available area
							viewSize = clientArea.Size;
						}

						// Display flag that you need
						bool showVertical = false, showHorizontal = false;
						bool enableHorizontal = false, enableVertical = false;

						bool alwaysVertical = VerticalScrollBar == ScrollBarVisibility.Always;
						bool neverVertical = VerticalScrollBar == ScrollBarVisibility.Never;
						bool alwaysHorizontal = HorizontalScrollBar == ScrollBarVisibility.Always;
						bool neverHorizontal = HorizontalScrollBar == ScrollBarVisibility.Never;

                        // Bars forced to Always shrink the view up front. In Rows mode the
                        // horizontal bar's cost is taken by switching to scrollOffset2, the row
                        // count computed with the bar's height removed.
                        if (alwaysVertical) viewSize.Width -= System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
                        if (alwaysHorizontal)
                        {
                            if (ScrollMode == NodeViewMode.Rows)
                            {
                                viewSize.Height = scrollOffset2;
                            }
                            else
                            {
                                viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
                            }
                        }
						// Greatest starting offset of the display
						Point maxOffset = Point.Empty;

						// Each bar can make the other necessary. Example in pixel mode: view
						// 200x100, content 190x105 and a 17-pixel bar: the vertical bar cuts the
						// width to 183, and 190 > 183 then calls for a horizontal bar. The recheck
						// further down covers the reverse case.
						if( contentSize.Height > viewSize.Height)
						{	// Panel, you need a vertical scroll bar 
							showVertical = true;
							enableVertical = true;

							if( !alwaysVertical && !neverVertical)
								viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
						}

						if( contentSize.Width > viewSize.Width)
						{	// Panel in need horizontal scroll bar 

							showHorizontal = true;
							enableHorizontal = true;

							if( !alwaysHorizontal && !neverHorizontal)
							{
								if( ScrollMode == NodeViewMode.Rows)
								{
									viewSize.Height = scrollOffset2;
								}
								else
								{
									viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
								}
								
							}

							// Runs only when the vertical bar was not already shown, because the
							// horizontal bar just reduced the height.
							if( !showVertical && contentSize.Height > viewSize.Height)
							{	// Vertical scroll bar is now needed because the display area got smaller
								showVertical = true;
								enableVertical = true;

								if( !alwaysVertical && !neverVertical)
									viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
							}
						}

						// Depending on the display of the scroll bar, need to adjust the start position for each of the display 
						if( showVertical)
						{
							// Clamps the offset after a resize or content shrink. Example in Rows
							// mode: 30 visible nodes with 12 fitting rows allow an offset of at
							// most 18.
							maxOffset.Y = contentSize.Height - viewSize.Height;

							if( scrollOffset.Y > maxOffset.Y)
							{
								scrollOffset.Y = maxOffset.Y;
							}
						}
						else
						{	// No scrolling, so use the default position
							scrollOffset.Y = 0;
							maxOffset.Y = 0;
						}

						if( showHorizontal)
						{
							maxOffset.X = contentSize.Width - viewSize.Width;

							if (scrollOffset.X > maxOffset.X)
								scrollOffset.X = maxOffset.X;
						}
						else
						{	// No scrolling, so use the default position
							scrollOffset.X = 0;
							maxOffset.X = 0;
						}

						Size verticalSize = Size.Empty;
						Size horizontalSize = Size.Empty;
           
						// Put a vertical scroll bar 
						if( showVertical)
						{
							// With Maximum = content - 1 and LargeChange = view, a WinForms scroll
							// bar can reach Value = content - view, which matches maxOffset. Rows
							// mode scrolls one row per step; pixel mode uses ScrollStep, capped at
							// the view height.
							if( contentSize.Height > 1 && viewSize.Height > 1)
							{
								// Amount of scroll of various types 
								int step = 1;

								if( ScrollMode == NodeViewMode.Pixels)
									step = ScrollStep;

								step = Math.Min( step, viewSize.Height);

								verticalScrollBar.Minimum = 0;
								verticalScrollBar.Maximum = contentSize.Height - 1;
								verticalScrollBar.SmallChange = step; 

								// The track covers the visible area
								verticalScrollBar.LargeChange = viewSize.Height;
								verticalScrollBar.Value = scrollOffset.Y;
							}
							else
							{	// No content size
								verticalScrollBar.Minimum = 0;
								verticalScrollBar.Maximum = 0;
								verticalScrollBar.Value = 0;

								showVertical = false;
							}
						}

						// Horizontal put scroll bar
						if( showHorizontal)
						{
							if( contentSize.Width > 1 && viewSize.Width > 1)
							{
								// Amount of scroll of various types 
								int step = 1;

								if( ScrollMode == NodeViewMode.Pixels)
									step = ScrollStep;

								step = Math.Min( step, viewSize.Width);

								horizontalScrollBar.Minimum = 0;
								horizontalScrollBar.Maximum = contentSize.Width - 1;
								horizontalScrollBar.SmallChange = step;

								// The track covers the visible area
								horizontalScrollBar.LargeChange = viewSize.Width;

								horizontalScrollBar.Value = scrollOffset.X;
							}
							else
							{	// No content size
								horizontalScrollBar.Minimum = 0;
								horizontalScrollBar.Maximum = 0;
								horizontalScrollBar.Value = 0;

								showHorizontal = false;
							}
						}

						// Apply the visibility settings
						switch( VerticalScrollBar) 
						{
							case ScrollBarVisibility.Never:
								showVertical = false;
								break;
							case ScrollBarVisibility.Always:
								showVertical = true;
								break;
						}

						switch( HorizontalScrollBar) 
						{
							case ScrollBarVisibility.Never:
								showHorizontal = false;
								break;
							case ScrollBarVisibility.Always:
								showHorizontal = true;
								break;
						}

						// Each bar sits inside the border along its edge, and each is shortened by
						// the other's thickness when both show, leaving the corner square for
						// cornerPanel.
						if( showVertical)
						{
							verticalScrollBar.Location = new Point( Width - verticalScrollBar.Width - borderSize.Width, borderSize.Height);
							verticalSize = new Size( verticalScrollBar.Width, Height - borderSize.Height*2);
						}

						if( showHorizontal)
						{
							horizontalScrollBar.Location = new Point( borderSize.Width, Height - horizontalScrollBar.Height - borderSize.Height);
							horizontalSize = new Size( Width - borderSize.Width*2, horizontalScrollBar.Height);

							if( showVertical)
							{
								verticalSize.Height -= horizontalScrollBar.Height;
								horizontalSize.Width -= verticalScrollBar.Width;
							}
						}

						// An empty size means the bar is not shown in this pass, so its previous
						// size is kept.
						if( verticalSize != Size.Empty)  verticalScrollBar.Size = verticalSize;
						if( horizontalSize != Size.Empty)  horizontalScrollBar.Size = horizontalSize;

						if( verticalScrollBar.Enabled != enableVertical) verticalScrollBar.Enabled = enableVertical;
						if( horizontalScrollBar.Enabled != enableHorizontal) horizontalScrollBar.Enabled = enableHorizontal;

						if( showVertical && showHorizontal)
						{	// Fill the corner when both bars are visible 
							cornerPanel.Size = new Size( verticalScrollBar.Width, horizontalScrollBar.Height);
							cornerPanel.Location = new Point( verticalScrollBar.Left, horizontalScrollBar.Top);
						}
			
						cornerPanel.Visible = (showVertical && showHorizontal);
			
						// A change in visibility changes the usable area, so closeBounds is marked
						// for recomputation and another paint is requested.
						if( verticalScrollBar.Visible != showVertical)
						{
							verticalScrollBar.Visible = showVertical;
							MarkContentDirty();
						}

						if( horizontalScrollBar.Visible != showHorizontal)
						{
							horizontalScrollBar.Visible = showHorizontal;
							MarkContentDirty();
						}

						isMultiline = true;
					}
        }
            
				/// <summary>
				/// closeBounds is the client area minus any visible bar. The themed border draw and
				/// the tooltip overflow test both use it.
				/// </summary>
				private void UpdateContentArea()
				{	// Adjust the display area to consider the scroll bar 
					if( !contentRectCached)
					{
						closeBounds = clientArea;
						if( verticalScrollBar.Visible) closeBounds.Width -= verticalScrollBar.Width;
						if( horizontalScrollBar.Visible) closeBounds.Height -= horizontalScrollBar.Height;

						contentRectCached = true;
					}
				}

				/// <summary>
				/// Hands the flattened visible list to both renderers once; setting isInitialized
				/// also stops PaintItemTree from relaying out on later paints.
				/// </summary>
				private void RenderItems()
				{
					if( !isInitialized)
					{
						ItemRenderer.LoadItems( this, visibleNodes);
						ItemPainterSet.LoadItems( this, visibleNodes);

						isInitialized = true;
					}
				}

				#endregion 

				#region Drawing

				// Draws the border line before the elements are painted
				private void PaintBorder(PaintEventArgs e)
				{
					// The themed path draws through expandRenderer only when IsThemed holds.
					// Otherwise every style falls back to ControlPaint, using the 3D or button
					// style that ApplyBorderStyle picked.
					if( BorderStyle != BorderDrawStyle.None)
					{
						if( BorderStyle == BorderDrawStyle.Themed)
						{
							if( IsThemed)
							{
								expandRenderer.DrawThemeBackground( e.Graphics, ClientRectangle, closeBounds, 1, Enabled ? ((int)ThemeState.Normal) : ((int)ThemeState.Disabled));
							}
							else
							{
								if( border3DEnabled)
									ControlPaint.DrawBorder3D( e.Graphics, ClientRectangle, border3DStyle);
								else
									ControlPaint.DrawBorder( e.Graphics, ClientRectangle, BorderColor, borderButtonStyle);
							}
						}
						else
						{
							if( border3DEnabled)
								ControlPaint.DrawBorder3D( e.Graphics, ClientRectangle, border3DStyle);
							else
								ControlPaint.DrawBorder( e.Graphics, ClientRectangle, BorderColor, borderButtonStyle);
						}
					}
				}

				// Write the content to the panel
				private void PaintForeground(PaintEventArgs e)
				{
					PaintItemRange( e.Graphics, Nodes);
				}

				/// <summary>
				/// Skips a whole collection outside dirtyRegion. Connectors are drawn in two
				/// passes, flagged true before the nodes and false after them. The loop starts at
				/// the node found for dirtyRegion.Top and stops at the first label below
				/// dirtyRegion.Bottom, which holds because LayoutItems places nodes top to bottom.
				/// </summary>
				private void PaintItemRange(Graphics g, NodeCollection nodes)
				{
					IControlLayout layout = nodes.Tree;

					if( layout.IntersectsWith( this, nodes, dirtyRegion))
					{
						layout.DrawConnectors( this, nodes, g, dirtyRegion, true);

						for( int index = nodes.IndexAt( dirtyRegion.Top); index < nodes.Count; index++)
						{	// Draw from the first visible element 
							if( nodes[index].LayoutInfo.LabelBounds.Top > dirtyRegion.Bottom)
								break;

							if( nodes[index].Visible)
								PaintItem( g, nodes[index]);
						}

						layout.DrawConnectors( this, nodes, g, dirtyRegion, false);
					}
				}

				/// <summary>
				/// The first intersection test, with the flag false, gates drawing the node itself;
				/// the second, with the flag true, gates the recursion into its children, which
				/// happens only when the node is expanded.
				/// </summary>
				private void PaintItem(Graphics g, TreeNode2 node)
				{
					if( node.Visible)
					{	// Display element 
						IViewController controller = node.Tree;

						if( controller.IntersectsWith( this, node, dirtyRegion, false))
						{	// Display images and text 
							controller.DrawItem( this, node, g, dirtyRegion, 0, 0);
						}

						if( controller.IntersectsWith( this, node, dirtyRegion, true))
						{	// Draw the children of an expanded element
							if( node.IsExpanded)
								PaintItemRange( g, node.Nodes);
						}
					}
				}

				#endregion 

				#region Events

				/// <summary>
				/// Acts only when the node under the mouse changes. The old tooltip is hidden
				/// first, and the node's controller can refuse a tooltip, which leaves contextNode
				/// null.
				/// </summary>
				private void SetTooltipItem(TreeNode2 node)
				{
					if( node != contextNode)
					{
						if( contextNode != null)
						{	// Hide the current tooltip
							HideTooltip();
						}

						if( node != null && node.Tree != null && !node.Tree.CanShowTooltip( this, node))
							node = null;

						contextNode = node;

						if( contextNode != null)
							ShowTooltip();
					}
				}

				/// <summary>
				/// firstNode holds the hot node. A change repaints the old and new rows and raises
				/// OnHotItemChanged; the same non-null node only has its area invalidated again.
				/// </summary>
				private void SetHotItem(TreeNode2 node)
				{
					if( node != firstNode)
					{	// Selected different elements 
						if( firstNode != null)
						{	// Redraw the previous element
							InvalidateNodeRow( firstNode, false);
						}

						firstNode = node;

						if( firstNode != null)
						{
							InvalidateNodeRow( firstNode, false);
						}

						OnHotItemChanged();
					}
					else if( firstNode != null)
					{
						// Product of re-drawing 
						InvalidateNodeArea( firstNode, false);
					}
				}

				/// <summary>
				/// Stops the delay timer in every case, but clears contextNode only when a popup
				/// was actually open.
				/// </summary>
				private void HideTooltip()
				{
					if( dragScrollTimer.Enabled)          dragScrollTimer.Stop();

					if( dropPopup != null)
					{
						dropPopup.Hide();
						dropPopup.Dispose();
						dropPopup = null;

						contextNode = null;
					}
				}

				/// <summary>
				/// Shown only when there is no form or the form contains focus. A node with
				/// ToolTipText and hint tooltips enabled just starts the timer. Otherwise, with
				/// node tooltips on, a popup with the full text appears only when the node's
				/// content bounds run past the left or right edge of closeBounds.
				/// </summary>
				private void ShowTooltip()
				{
					if( NodeShowTooltips || HintTooltipEnabled)
					{	// Only show when the form has the focus
						System.Windows.Forms.Form form = FindForm();
						if( form == null || (form != null && form.ContainsFocus))
						{
							TreeNode2 node = ContextNode;

							if( node != null)
							{
								if( HintTooltipEnabled && node.ToolTipText != null && node.ToolTipText.Length > 0)
								{	// Clock starts 
									dragScrollTimer.Start();
								}
								else if( NodeShowTooltips && node.LayoutInfo != null && node.Tree != null)
								{
									Rectangle bounds = ToContent( node.LayoutInfo.Bounds);

									// Only when the element is not fully visible
									if( bounds.Left < closeBounds.Left || bounds.Right > closeBounds.Right)
									{	
										VisualStyle style;
										// Each light/dark pair of the group colour scheme maps to
										// one popup visual style; any other value gets Plain.
										switch( GroupColoring)
										{
											case GroupColorScheme.TiledLight:
											case GroupColorScheme.TiledDark:
												style = VisualStyle.Tiled;
												break;
											case GroupColorScheme.OfficeLight:
											case GroupColorScheme.OfficeDark:
												style = VisualStyle.Office;
												break;
											case GroupColorScheme.StandardLight:
											case GroupColorScheme.StandardDark:
												style = VisualStyle.Standard;
												break;
											case GroupColorScheme.IdeLight:
											case GroupColorScheme.IdeDark:
												style = VisualStyle.Ide;
												break;
											default:
												style = VisualStyle.Plain;
												break;
										}

										dropPopup = new HintPopup( style, node.GetOwnFont());

										// Acquisition of the label area 
										Rectangle labelBounds = node.Tree.GetLabelBounds( this, node);

										// Label bounds go from layout to content coordinates, then
										// to screen coordinates. The popup takes the label's
										// height and sits 3 pixels left of it, so it lies over the
										// clipped label.
										labelBounds = ToContent( labelBounds);

										// Convert to screen coordinates
										labelBounds = RectangleToScreen( labelBounds);

										dropPopup.FixedHeight = labelBounds.Height;

										dropPopup.Text = node.Text;

										dropPopup.ShowAt( new Point( labelBounds.X - 3, labelBounds.Y));
									}
								}
							}
						}
					}
				}

				#endregion

				#region Misc

				/// <summary>
				/// Walks visibleNodes from last to first, measuring from each node's top to the
				/// bottom of the whole content. scrollOffset2 counts the nodes whose tail fits
				/// above a horizontal bar; scrollTarget also counts those that fit only in the full
				/// height. Example: height 100, bar 17 (so 83), tails 16, 32, 48, 64, 80, 96 and
				/// 112 give scrollOffset2 = 5 and scrollTarget = 6, with 112 ending the loop.
				/// </summary>
				private void ComputeRowCounts()
				{
					if( ScrollMode == NodeViewMode.Rows)
					{
						// Total height of the display area 
						int totalHeight = clientArea.Size.Height;

						// Height left when the horizontal scroll bar is shown
						int availableHeight = totalHeight - SystemInformation.HorizontalScrollBarHeight;

						scrollTarget = 0;
						scrollOffset2 = 0;

						if( visibleNodes.Count > 0)
						{	// Bottom of the whole content
							int bottom = Nodes.LayoutInfo.Bounds.Bottom;

							for( int index = visibleNodes.Count - 1; index >= 0; index--)
							{
								// Height from the element position to the bottom
								int height = bottom - (visibleNodes[index] as TreeNode2).LayoutInfo.Bounds.Top;

								if( availableHeight >= height)
								{
									scrollOffset2++;
									scrollTarget++;
								}
								else 
								{
									if( totalHeight < height)
										break;
									else
										scrollTarget++;
								}
							}
						}

						// Serves as a safety 
						if( scrollTarget == 0) scrollTarget = 1;
						// Both counts are forced to at least 1 so the Rows view is never zero rows
						// high.
						if( scrollOffset2 == 0) scrollOffset2 = 1;
					}
				}

				/// <summary>
				/// Maps the border style to either a 3D style or a flat button style; the border
				/// thickness then comes from the matching system metric. With Themed and theming
				/// on, it is half the theme part size plus one in each direction: a 4x4 part gives
				/// 3x3. Themed without theming uses a sunken 3D border.
				/// </summary>
				private void ApplyBorderStyle(Graphics g)
				{
					if( BorderStyle == BorderDrawStyle.None)
					{	// Not have a border 
						borderSize = Size.Empty;
						return;
					}

					// Reset the default 
					bool useSystemSize = true;

					switch( BorderStyle)
					{
						case  BorderDrawStyle.Adjust:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Adjust;
							break;
						case  BorderDrawStyle.Bump:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Bump;
							break;
						case  BorderDrawStyle.Etched:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Etched;
							break;
						case  BorderDrawStyle.Flat:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Flat;
							break;
						case  BorderDrawStyle.Raised:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Raised;
							break;
						case  BorderDrawStyle.RaisedInner:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.RaisedInner;
							break;
						case  BorderDrawStyle.RaisedOuter:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.RaisedOuter;
							break;
						case  BorderDrawStyle.Sunken:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.Sunken;
							break;
						case  BorderDrawStyle.SunkenInner:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.SunkenInner;
							break;
						case  BorderDrawStyle.SunkenOuter:
							border3DEnabled = true;
							border3DStyle = Border3DStyle.SunkenOuter;
							break;

						case  BorderDrawStyle.Dashed:
							border3DEnabled = false;
							borderButtonStyle = ButtonBorderStyle.Dashed;
							break;

						case  BorderDrawStyle.Dotted:
							border3DEnabled = false;
							borderButtonStyle = ButtonBorderStyle.Dotted;
							break;

						case  BorderDrawStyle.Solid:
							border3DEnabled = false;
							borderButtonStyle = ButtonBorderStyle.Solid;
							break;

						case  BorderDrawStyle.Themed:
							if( IsThemed)
							{
								Size partSize = expandRenderer.GetThemePartSize( g, 1, 1, ThemePart.Border);

								borderSize = new Size( partSize.Width / 2 + 1, partSize.Height / 2 + 1);
								useSystemSize = false;
							}
							else
							{
								border3DEnabled = true;
								border3DStyle = Border3DStyle.Sunken;
							}
							break;
					}

					if( useSystemSize)
					{
						if( border3DEnabled) borderSize = SystemInformation.Border3DSize;
						else borderSize = SystemInformation.BorderSize;
					}
				}

				/// <summary>
				/// The invalidated flag turns repeated requests into a single Invalidate until that
				/// flag is cleared.
				/// </summary>
				private void InvalidateContent()
				{
					if( !invalidated)
					{
						invalidated = true;
						Invalidate();
					}
				}

        /// <summary>
        /// Each item and group pair of item kinds maps to one popup visual style; any other kind
        /// gets Plain.
        /// </summary>
        private VisualStyle GetTooltipKind( ItemKind kind)
        {
					switch( kind)
					{
						case ItemKind.OfficeItem:
						case ItemKind.OfficeGroup:
							return VisualStyle.Office;

						case ItemKind.StandardItem:
						case ItemKind.StandardGroup:
							return VisualStyle.Standard;

						case ItemKind.IdeItem:
						case ItemKind.IdeGroup:
							return VisualStyle.Ide;

						case ItemKind.TiledItem:
						case ItemKind.TiledGroup:
							return VisualStyle.Tiled;

						default:
							return VisualStyle.Plain;
					}
        }
        private bool HasCustomFontHeight()
        {
					// True when CustomFontHeight differs from the height of the control's current
					// Font.
					return ( CustomFontHeight != this.Font.Height);
        }
				private bool HasCustomFont()
				{
					// Compares GroupFont, by Font.Equals, with a regular-style copy of the system
					// menu font built on each call.
					return ( !GroupFont.Equals( new Font( SystemInformation.MenuFont, FontStyle.Regular)));
				}

				#endregion

				#endregion 
    }
}
