/*
 * Provides the tree control's scrolling helpers, node lookup and hit-test shortcuts, swapping of
 * its two controller objects, and a large set of designer-visible appearance and behavior
 * properties. Most setters follow one pattern: ignore an unchanged value, store it, call the
 * matching RaiseEvent method, then either RequestRepaint for purely visual values or
 * DoLayoutRequired/ResetLayout when sizes or geometry change. Color and line setters that feed
 * cached pens first call DisposeCorePens, DisposeNodePens or DisposeGuidePens so the next paint
 * builds pens from the new value. Both scroll methods need the node measured, so they force a
 * PaintContent pass when GetNodeIndex reports -1. They then adjust scrollOffset and push it to the
 * scroll bars through UpdateScrollBars.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;

namespace Ui.Controls
{
	public partial class NodeTreeControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Scrolls by the smallest amount that brings the node into the viewport, honoring
		/// PreserveHorizontalScroll and PreserveVerticalScroll. Returns false only when
		/// CheckEnsureVisiblePreConditions rejects the call, and returns true even when no
		/// scrolling was needed.
		/// </summary>
		public bool ScrollNodeIntoView(TreeNode2 node, 
								  bool fixedHorz, 
								  bool fixedVert)
		{
			// Check we are allowed to work
			if (!CheckEnsureVisiblePreConditions(node, fixedHorz, fixedVert))
				return false;

			// Make sure the node has been measured
			if (GetNodeIndex(node) == -1)
			{
				// A node with no index has no measured bounds yet, so a paint pass on a temporary
				// Graphics lays it out before node.Context.Bounds is read below. The using block
				// disposes that Graphics.
				using(Graphics g = this.CreateGraphics())
					PaintContent(g);
			}

			// bounds is in client coordinates for comparison with viewport, while
			// node.Context.Bounds stays in content coordinates and is compared with viewport.Width
			// further down.
			Rectangle bounds = ToClientRectangle(node.Context.Bounds);

			bool scroll = false;

			// Can we adjust the horizontal scroll position
			if (!PreserveHorizontalScroll)
			{
				bool needToMoveLeft = (bounds.Left < viewport.Left);
				bool needToMoveRight = (bounds.Right > viewport.Right);

				if (needToMoveLeft || needToMoveRight)
				{
					// A node wider than the viewport cannot fit, so its left edge is shown in
					// preference to its right edge, even if it was overflowing to the right.
					if (bounds.Width > viewport.Width)
						needToMoveLeft = true;

					if (needToMoveLeft)
					{
						Rectangle th = node.Context.Bounds;

						// If the node's content-space right edge lies within one viewport width,
						// scrolling fully left shows it. For example, th.Right 150 with viewport
						// width 200 gives X = 0. Otherwise X shrinks by the overhang, e.g.
						// viewport.Left 2 and bounds.Left -30 subtract 32.
						if (th.Right < viewport.Width)
							scrollOffset.X = 0;
						else
							scrollOffset.X -= viewport.Left - bounds.Left;

						scroll = true;
					}
					else if (needToMoveRight)
					{
						// Shifts right by the overhang: bounds.Right 260 against viewport.Right
						// 200 adds 60 to X.
						scrollOffset.X += bounds.Right - viewport.Right;
						scroll = true;
					}
				}
				else if (node.Context.Bounds.Right < viewport.Width)
				{
					// Even a fully visible node snaps X back to 0 when it fits in the first screen
					// width. Scroll is flagged here even if X was already 0, so the scroll bar
					// update below still runs.
					scrollOffset.X = 0;
					scroll = true;
				}
			}

			// Can we adjust the vertical scroll position
			if (!PreserveVerticalScroll)
			{
				// In Pixel granularity scrollOffset.Y is a pixel offset. Otherwise it is a node
				// index, which is why the two branches below compute it differently.
				bool needToMoveUp = (bounds.Top < viewport.Top);
				bool needToMoveDown = (bounds.Bottom > viewport.Bottom);

				if (needToMoveUp || needToMoveDown)
				{
					// A node taller than the viewport is aligned by its top edge rather than its
					// bottom.
					if (bounds.Height > viewport.Height)
						needToMoveUp = true;

					if (needToMoveUp)
					{
						// Pixel mode moves up by the exact gap. Node mode makes the node's own
						// index the first row shown.
						if (ScrollGranularity == ScrollUnit.Pixel)
							scrollOffset.Y -= viewport.Top - bounds.Top;
						else
							scrollOffset.Y = GetNodeIndex(node);

						scroll = true;
					}
					else if (needToMoveDown)
					{
						// Pixel mode moves down by the overhang. Node mode takes the new top index
						// from GetPageUpIndex for the node's index and the current viewport.
						if (ScrollGranularity == ScrollUnit.Pixel)
							scrollOffset.Y += bounds.Bottom - viewport.Bottom;
						else
							scrollOffset.Y = GetPageUpIndex(GetNodeIndex(node), viewport);

						scroll = true;
					}
				}
			}

			// Did we find a reason to scroll
			if (scroll)
			{
				// The tooltip node is cleared before the view moves. layoutValid is forced false
				// only while UpdateScrollBars runs and then restored, so the flag seen by later
				// code is the same as before the call.
				SetTooltipNode(null);
				bool valid = layoutValid;
				layoutValid = false;
				UpdateScrollBars();
				layoutValid = valid;
			}

			return true;
		}

		/// <summary>
		/// Like ScrollNodeIntoView, but the vertical position always puts the node's top at the
		/// viewport top. PreserveHorizontalScroll and PreserveVerticalScroll are not consulted.
		/// Nothing is returned, so a failed precondition is silent.
		/// </summary>
		public void ScrollNodeToTop(TreeNode2 node, bool fixedHorz, bool fixedVert)
		{
			if (!CheckEnsureVisiblePreConditions(node, fixedHorz, fixedVert))
				return;

			// Make sure the node has been measured
			if (GetNodeIndex(node) == -1)
			{
				using(Graphics g = this.CreateGraphics())
					PaintContent(g);
			}

			Rectangle bounds = ToClientRectangle(node.Context.Bounds);

			bool scroll = false;

			// The horizontal handling here repeats ScrollNodeIntoView step for step, including the
			// snap to X = 0 for nodes inside the first screen width.
			bool needToMoveLeft = (bounds.Left < viewport.Left);
			bool needToMoveRight = (bounds.Right > viewport.Right);

			// Do we need to adjust horizontal position to show child
			if (needToMoveLeft || needToMoveRight)
			{
				if (bounds.Width > viewport.Width)
					needToMoveLeft = true;

				// We want to move the child to be on left edge?
				if (needToMoveLeft)
				{
					Rectangle th = node.Context.Bounds;

					if (th.Right < viewport.Width)
						scrollOffset.X = 0;
					else
						scrollOffset.X -= viewport.Left - bounds.Left;

					scroll = true;
				}
				else if (needToMoveRight)
				{
					scrollOffset.X += bounds.Right - viewport.Right;
					scroll = true;
				}
			}
			else if (node.Context.Bounds.Right < viewport.Width)
			{
				scrollOffset.X = 0;
				scroll = true;
			}

			// Adjust the vertical scroll position
			if (ScrollGranularity == ScrollUnit.Pixel)
			{
				// Pixel mode aligns tops exactly: bounds.Top 340 with viewport.Top 2 adds 338 to
				// Y. A node above the viewport gives a negative difference and scrolls up.
				if (bounds.Top != viewport.Top)
				{
					scrollOffset.Y += bounds.Top - viewport.Top;
					scroll = true;
				}
			}
			else
			{
				// Node mode sets the node's index as the top row and flags a scroll only when that
				// index differs from the current offset.
				int newPos = GetNodeIndex(node);

				if (scrollOffset.Y != newPos)
				{
					scrollOffset.Y = newPos;
					scroll = true;
				}
			}

			if (scroll)
			{
				SetTooltipNode(null);
				bool valid = layoutValid;
				layoutValid = false;
				UpdateScrollBars();
				layoutValid = valid;
			}
		}

		/// <summary>
		/// Uses only a vertical position via GetNodeAtY. The point overloads below go through
		/// HitTestNode instead.
		/// </summary>
		public TreeNode2 GetNodeAt(int yPos)
		{
			return GetNodeAtY(yPos);
		}

		public TreeNode2 GetNodeAt(int x, int y)
		{
			return GetNodeAt(new Point(x, y));
		}
		
		public TreeNode2 GetNodeAt(Point point)
		{
			return HitTestNode(point);
		}
		
		public TreeNode2 GetFirstNode() 
		{
			// Delegates to the root collection, so the result comes from Nodes rather than from
			// any scroll or selection state.
			return Nodes.GetFirstNode();
		}
		
		public TreeNode2 GetLastNode() 
		{
			return Nodes.GetLastNode();
		}
		
		public TreeNode2 GetNextVisibleNode() 
		{
			return Nodes.GetFirstVisibleNode();
		}
		
		public TreeNode2 GetPreviousVisibleNode() 
		{
			return Nodes.GetLastVisibleNode();
		}
		
		/// <summary>
		/// A null tag returns null before the table is read. The as cast yields null for an entry
		/// that is not a TreeNode2.
		/// </summary>
		public TreeNode2 FindNodeByTag(object tag)
		{
			if (tag == null)
				return null;
			else
				return tagTable[tag] as TreeNode2;
		}
		
		/// <summary>
		/// Only acts while an inline editor is open, passing commit through to EndInlineEdit.
		/// Otherwise the call does nothing.
		/// </summary>
		public void ApplyEnabledState(bool commit)
		{
			if (inlineEditor != null)
				EndInlineEdit(commit);
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IViewController LayoutStyle
		{
			get {return primaryController;}

			// The outgoing controller is uninitialized before replacement. A null value selects
			// the built-in controller matching ViewControllerMode. The chosen controller is then
			// initialized and layout is redone.
			set
			{
				if (primaryController != null)
					primaryController.Uninitialize(this);
					
				// Was it reset?
				if (value == null)
				{
					switch(this.ViewControllerMode)
					{
						case ViewControllerStyle.Outlook:
							primaryController = outlookViewController;
							break;
						case ViewControllerStyle.Default:
							primaryController = defaultViewController;
							break;
					}
				}
				else
					primaryController = value;

				primaryController.Initialize(this);
				LayoutViewControllers();
				DoLayoutRequired();
			}
		}
		
		/// <summary>
		/// Goes through the LayoutStyle setter with null, so the controller matching
		/// ViewControllerMode is reinstalled and initialized.
		/// </summary>
		public void ResetPrimaryViewController()
		{
			LayoutStyle = null;
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IControlLayout RenderBehavior
		{
			get {return secondaryController;}

			// Mirrors LayoutStyle for the secondary controller: uninitialize the old one, pick the
			// mode default on null, initialize the new one, then redo layout.
			set
			{
				if (secondaryController != null)
					secondaryController.Uninitialize(this);

				// Was it reset?
				if (value == null)
				{
					switch(this.ViewControllerMode)
					{
						case ViewControllerStyle.Outlook:
							secondaryController = outlookLayoutController;
							break;
						case ViewControllerStyle.Default:
							secondaryController = defaultLayoutController;
							break;
					}
				}
				else
					secondaryController = value;
					
				secondaryController.Initialize(this);
				LayoutViewControllers();
				DoLayoutRequired();
			}
		}
		
		[Category("Nodes"),
		Description("Which view controllers should be used."),
		DefaultValue(typeof(ViewControllerStyle), "Default")]
		public ViewControllerStyle ViewControllerMode
		{
			get {return viewControllerMode;}

			// The mode is stored first, before both controller setters run. Each setter performs
			// its own Initialize and layout pass, then a final layout follows. There is no
			// equality check, so assigning the current mode still reinitializes both controllers.
			set
			{
				viewControllerMode = value;

				switch(viewControllerMode)
				{
					case ViewControllerStyle.Outlook:
						LayoutStyle = outlookViewController;
						RenderBehavior = outlookLayoutController;
						break;
					case ViewControllerStyle.Default:
						LayoutStyle = defaultViewController;
						RenderBehavior = defaultLayoutController;
						break;
				}

				// Let controllers know the change
				RaiseEvent001();

				LayoutViewControllers();
				DoLayoutRequired();
			}
		}
		
		[Browsable(false)]
		public GroupNodeCollection SelectedNodes
		{
			// Each read wraps selectedNodes in a new GroupNodeCollection.
			get {return new GroupNodeCollection(selectedNodes);}
		}
		
		[Browsable(false)]
		public TreeNode2 SelectedNode
		{
			// The focused node wins when it is selected. Otherwise the first key enumerated from
			// selectedNodes is returned, so which node that is depends on the dictionary's
			// enumeration order. The result is null when nothing is selected.
			get
			{
				if ((focusedNode != null) && focusedNode.IsSelected)
					return focusedNode;
				
				// Is there an easy way to access first element in dictionary
				foreach(TreeNode2 n in selectedNodes.Keys)
					return n;
				
				// Empty dictionary therefore no selected nodes
				return null;
			}

			set
			{
				// Null is ignored, so assigning null does not clear the selection. The value is
				// also ignored when SelectionBehavior is 0 or when the node's Observer refuses it.
				// Otherwise SelectSingleNode makes it the only selection.
				if ((value != null) && (SelectionBehavior != 0) && value.Observer.CanSelectNode(this, value))
					SelectSingleNode(value);
			}
		}

		[Browsable(false)]
		public TreeNode2 FocusNode
		{
			get {return focusedNode;}
			// Setting goes through SetFocusedNode rather than assigning the field directly.
			set {SetFocusedNode(value);}
		}

		[Category("Nodes"),
		Description("The collection of root nodes."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor("Crownwood.DotNetMagic.Controls.NodeCollectionEditor", typeof(UITypeEditor))]
		public BookmarkNodeCollection Nodes
		{
			get {return rootNodes;}
		}
		
		[Category("Nodes"),
		DefaultValue(null),
		Description("ContextMenuStrip to show on right clicking a Node.")]
		public System.Windows.Forms.ContextMenuStrip NodeContextMenu
		{
			get {return nodeContextMenu;}
			
			set 
			{
				// Only a different menu instance is stored and reported. The node and background
				// menus are kept separately.
				if (nodeContextMenu != value)
				{
					nodeContextMenu = value;
					RaiseEvent002();
				}
			}
		}
		
		[Category("Nodes"),
		DefaultValue(null),
		Description("ContextMenuStrip to show on right clicking outside of any Node.")]
		public System.Windows.Forms.ContextMenuStrip BackgroundContextMenu
		{
			get {return backgroundContextMenu;}
			
			set 
			{
				if (backgroundContextMenu != value)
				{
					backgroundContextMenu = value;
					RaiseEvent003();
				}
			}
		}
		
		[Category("Nodes"),
		DefaultValue(@"\"),
		Description("Delimiter string that the node path uses.")]
		public string PathDelimiter
		{
			get {return pathDelimiter;}

			set 
			{
				// String comparison is by value, so assigning an equal string raises nothing.
				if (pathDelimiter != value) 
				{
					pathDelimiter = value;
					RaiseEvent004();
				}
			}
		}
		
		[DefaultValue(typeof(Color), "Window")]
		public override Color BackColor 
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		
		[Category("Border"),
		Description("Specifies indentation between border and inside drawing"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EdgePadding BorderIndentation
		{
			// Read-only. It returns the padding object itself, and Content serialization makes the
			// designer persist its members rather than replace the object.
			get { return padding; }
		}
		
		[Category("Border"),
		Description("Indicates whether or not the tree control should have a border."),
		DefaultValue(typeof(TreeBorderStyle), "Theme")]
		public TreeBorderStyle BorderStyle 
		{
			get {return borderStyle;}
			
			set
			{
				// Border thickness is measured on a temporary Graphics before ResetLayout, because
				// the border size changes the area available to content.
				if (borderStyle != value)
				{
					borderStyle = value;

					// Measure border size
					using (Graphics g = this.CreateGraphics())
						ApplyBorderStyle(g);

					RaiseEvent006();
					ResetLayout();
				}
			}
		}

		[Category("Border"),
		DefaultValue(typeof(Color), "WindowText"),
		Description("The color used to draw the non-3D border styles.")]
		public Color BorderColor 
		{
			get {return borderColor;}
			
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					RaiseEvent007();
					RequestRepaint();
				}
			}
		}
		
		[Browsable(false)]
		public Panel ContentPanel
		{
			// Exposes the scrollCorner panel under this name.
			get {return scrollCorner;}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(1),
		Description("Defines the width of lines.")]
		public int LineWidth
		{
			get {return lineWidth;}
			
			set
			{
				if (lineWidth != value)
				{
					// Width, color and style all feed the cached core pens, so those pens are
					// disposed for rebuilding on the next paint. The same step appears in the
					// other line and box pen color setters.
					lineWidth = value;
					DisposeCorePens();
					RaiseEvent008();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(Color), "GrayText"),
		Description("Defines the color of lines.")]
		public Color LineColor
		{
			get {return lineColor;}
			
			set
			{
				if (lineColor != value)
				{
					lineColor = value;
					DisposeCorePens();
					RaiseEvent009();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(LineStyle), "Dot"),
		Description("Defines the style used for lines.")]
		public LineStyle LineStyle
		{
			get {return lineStyle;}
			
			set
			{
				if (lineStyle != value)
				{
					lineStyle = value;
					DisposeCorePens();
					RaiseEvent010();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(9),
		Description("Defines length used for drawing box.")]
		public int BoxSize
		{
			get {return boxSize;}
			
			set
			{
				if (boxSize != value)
				{
					// The clamp runs after the equality check. Setting 0 while BoxSize is 9 stores
					// 1 and raises the event. Setting 0 while it is already 1 also stores 1 and
					// raises again.
					boxSize = value;
					
					if (boxSize < 1)
						boxSize = 1;
					
					RaiseEvent011();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(ScrollKind), "Themed"),
		Description("Determines how Boxes are drawn.")]
		public ScrollKind BoxRenderStyle
		{
			get {return boxRenderStyle;}
			
			set
			{
				if (boxRenderStyle != value)
				{
					boxRenderStyle = value;
					RaiseEvent012();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(false),
		Description("Should box be drawn when node has no children.")]
		public bool ShowBoxWithoutChildren
		{
			get {return showBoxWithoutChildren;}
			
			set
			{
				if (showBoxWithoutChildren != value)
				{
					showBoxWithoutChildren = value;
					RaiseEvent013();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(Color), "WindowText"),
		Description("Defines the color of box signs.")]
		public Color BoxSignColor
		{
			get {return boxSignColor;}
			
			set
			{
				if (boxSignColor != value)
				{
					boxSignColor = value;
					DisposeCorePens();
					RaiseEvent014();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(Color), "GrayText"),
		Description("Defines the color of box borders.")]
		public Color BoxBorderColor
		{
			get {return boxBorderColor;}
			
			set
			{
				if (boxBorderColor != value)
				{
					boxBorderColor = value;
					DisposeCorePens();
					RaiseEvent015();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(Color), "Window"),
		Description("Defines the color of box borders.")]
		public Color BoxFillColor
		{
			get {return boxFillColor;}
			
			set
			{
				if (boxFillColor != value)
				{
					boxFillColor = value;
					DisposeCorePens();
					RaiseEvent016();
					RequestRepaint();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(ButtonKind), "Everywhere"),
		Description("Determine when Boxes are displayed.")]
		public ButtonKind BoxVisibility
		{
			get {return boxVisibility;}
			
			set
			{
				if (boxVisibility != value)
				{
					// Box and line visibility can change node geometry, so these setters request
					// layout rather than a repaint.
					boxVisibility = value;
					RaiseEvent017();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(typeof(ButtonKind), "Everywhere"),
		Description("Determine when Lines are displayed.")]
		public ButtonKind LineVisibility
		{
			get {return lineVisibility;}
			
			set
			{
				if (lineVisibility != value)
				{
					lineVisibility = value;
					RaiseEvent018();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Lines and Boxes"),
		DefaultValue(19),
		Description("Defines the width of the lines column.")]
		public int LinesColumnWidth
		{
			get {return linesColumnWidth;}
			
			set
			{
				if (linesColumnWidth != value)
				{
					linesColumnWidth = value;
					RaiseEvent019();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(CheckBoxStyle), "None"),
		Description("Define the style of checkboxes.")]
		public CheckBoxStyle CheckStyle
		{
			get {return checkStyle;}
			
			set
			{
				if (checkStyle != value)
				{
					// Check settings change node geometry inside the controllers, so
					// LayoutViewControllers runs before the full layout request.
					checkStyle = value;
					RaiseEvent020();
					LayoutViewControllers();
					DoLayoutRequired();
				}
			}
		}

		[Category("Check"),
		DefaultValue(13),
		Description("Define size for drawing a checkbox.")]
		public int CheckSize
		{
			get {return checkSize;}
			
			set
			{
				if (checkSize != value)
				{
					// The minimum is 9: assigning 5 stores 9.
					checkSize = value;
					
					if (checkSize < 9)
						checkSize = 9;
					
					RaiseEvent021();
					LayoutViewControllers();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(1),
		Description("Pixel gap between start of node and start of check.")]
		public int CheckIndent
		{
			get {return checkIndent;}
			
			set
			{
				if (checkIndent != value)
				{
					// Negative indents are stored as 0. ImageGap below uses the same clamp.
					checkIndent = value;
					
					if (checkIndent < 0)
						checkIndent = 0;
					
					RaiseEvent022();
					LayoutViewControllers();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(3),
		Description("Pixel gap between end of check and start of image.")]
		public int ImageGap
		{
			get {return imageGap;}
			
			set
			{
				if (imageGap != value)
				{
					imageGap = value;
					
					if (imageGap < 0)
						imageGap = 0;
					
					RaiseEvent023();
					LayoutViewControllers();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(ScrollKind), "Themed"),
		Description("Define how checkboxes are drawn.")]
		public ScrollKind CheckRenderStyle
		{
			get {return checkRenderStyle;}
			
			set
			{
				if (checkRenderStyle != value)
				{
					checkRenderStyle = value;
					RaiseEvent024();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(1),
		Description("Width of the check border.")]
		public int CheckBorderWidth
		{
			get {return checkBorderWidth;}
			
			set
			{
				if (checkBorderWidth != value)
				{
					// Border width causes only a repaint, with no pen disposal here.
					checkBorderWidth = value;
					RaiseEvent032();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "ControlDarkDark"),
		Description("Defines the color of check borders.")]
		public Color CheckBorderColor
		{
			get {return checkBorderColor;}
			
			set
			{
				if (checkBorderColor != value)
				{
					// Check colors invalidate the node pens, not the core pens used for lines and
					// boxes.
					checkBorderColor = value;
					DisposeNodePens();
					RaiseEvent025();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "Window"),
		Description("Defines the color inside the check box.")]
		public Color CheckFillColor
		{
			get {return checkFillColor;}
			
			set
			{
				if (checkFillColor != value)
				{
					checkFillColor = value;
					DisposeNodePens();
					RaiseEvent026();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "Window"),
		Description("Defines the color inside the check box when hot tracked.")]
		public Color CheckHotFillColor
		{
			get {return checkHotFillColor;}
			
			set
			{
				if (checkHotFillColor != value)
				{
					checkHotFillColor = value;
					DisposeNodePens();
					RaiseEvent027();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the ticked color inside the check box.")]
		public Color CheckTickColor
		{
			get {return checkTickColor;}
			
			set
			{
				if (checkTickColor != value)
				{
					checkTickColor = value;
					DisposeNodePens();
					RaiseEvent028();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the ticked color inside the check box when hot tracking.")]
		public Color CheckHotTickColor
		{
			get {return checkHotTickColor;}
			
			set
			{
				if (checkHotTickColor != value)
				{
					checkHotTickColor = value;
					DisposeNodePens();
					RaiseEvent029();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the mixed color inside the check box.")]
		public Color CheckMixedColor
		{
			get {return checkMixedColor;}
			
			set
			{
				if (checkMixedColor != value)
				{
					checkMixedColor = value;
					DisposeNodePens();
					RaiseEvent030();
					RequestRepaint();
				}
			}
		}
		
		[Category("Check"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the mixed color inside the check box when hot tracking.")]
		public Color CheckHotMixedColor
		{
			get {return checkHotMixedColor;}
			
			set
			{
				if (checkHotMixedColor != value)
				{
					checkHotMixedColor = value;
					DisposeNodePens();
					RaiseEvent031();
					RequestRepaint();
				}
			}
		}
		
		[Category("Scrolling"),
		DefaultValue(10),
		Description("Number of pixels to scroll when the mouse wheel is used.")]
		public int WheelScrollAmount
		{
			get {return wheelScrollAmount;}
			// No validation, event or repaint: the value is stored and used as it is.
			set {wheelScrollAmount = value;}
		}
		
		[Category("Scrolling"),
		DefaultValue(10),
		Description("Number of pixels to scroll when scrollbar button is used.")]
		public int ScrollButtonAmount
		{
			get {return scrollButtonAmount;}
			set {scrollButtonAmount = value;}
		}
		
		[Category("Scrolling"),
		DefaultValue(typeof(ScrollUnit), "Node"),
		Description("Defines the vertical scrolling granularity.")]
		public ScrollUnit ScrollGranularity
		{
			get {return scrollGranularity;}

			set
			{
				if (scrollGranularity != value)
				{
					// Do this before we clear scroll pos
					scrollGranularity = value;

					// Vertical granularity changing causes a return to top
					scrollOffset = Point.Empty;
					RaiseEvent035();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Scrolling"),
		DefaultValue(false),
		Description("Should horizontal scrolling be left unchanged when ensuring a node is displayed.")]
		public bool PreserveHorizontalScroll
		{
			get {return preserveHorizontalScroll;}
			// Read only by ScrollNodeIntoView. ScrollNodeToTop ignores this flag and
			// PreserveVerticalScroll.
			set {preserveHorizontalScroll = value;}
		}

		[Category("Scrolling"),
		DefaultValue(false),
		Description("Should vertical scrolling be left unchanged when ensuring a node is displayed.")]
		public bool PreserveVerticalScroll
		{
			get {return preserveVerticalScroll;}
			set {preserveVerticalScroll = value;}
		}
		
		[Category("Scrolling"),
		DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded"),
		Description("Decide when the vertical scrollbar is shown.")]
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get {return verticalScrollBarVisibility;}
			
			set
			{
				if (verticalScrollBarVisibility != value)
				{
					// Scroll bar visibility changes the client area left for content, hence the
					// layout request.
					verticalScrollBarVisibility = value;
					RaiseEvent033();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Scrolling"),
		DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded"),
		Description("Decide when the horizontal scrollbar is shown.")]
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get {return horizontalScrollBarVisibility;}
			
			set
			{
				if (horizontalScrollBarVisibility != value)
				{
					horizontalScrollBarVisibility = value;
					RaiseEvent034();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Scrolling"),
		DefaultValue(true),
		Description("Should mouse wheel be used to scroll vertically.")]
		public bool MouseWheelScrolling
		{
			get {return mouseWheelScrolling;}
			
			set
			{
				if (mouseWheelScrolling != value)
				{
					// Only the event is raised. The flag is stored for later use when wheel input
					// is handled.
					mouseWheelScrolling = value;
					RaiseEvent036();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(true),
		Description("Can group level nodes be selected.")]
		public bool AllowGroupSelection
		{
			get {return allowGroupSelection;}
			
			set
			{
				if (allowGroupSelection != value)
				{
					// Only the event is raised, with no repaint or layout.
					allowGroupSelection = value;
					RaiseEvent076();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(TextRenderingHint), "AntiAlias"),
		Description("Control how group text is rendered.")]
		public TextRenderingHint GroupTextRendering
		{
			get {return groupTextRendering;}

			set
			{
				if (groupTextRendering != value)
				{
					groupTextRendering = value;
					RaiseEvent081();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		Description("Defines the font for drawing group text.")]
		public Font GroupFont
		{
			get {return groupFont;}

			set
			{
				if (groupFont != value)
				{
					// Font is compared by reference, so an equal but distinct Font instance still
					// triggers the update. Both font change handlers run before the controllers
					// are laid out again.
					groupFont = value;
					RaiseEvent037();
					DoSoftFontChanged();
					DoNormalFontChanged();
					LayoutViewControllers();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(false),
		Description("Do group nodes enter editing after a delayed second click.")]
		public bool EditGroupOnDelayedClick
		{
			get {return editGroupOnDelayedClick;}
			
			set
			{
				if (editGroupOnDelayedClick != value)
				{
					// Only the event is raised, with no repaint or layout.
					editGroupOnDelayedClick = value;
					RaiseEvent075();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(false),
		Description("Should arrows be shown on the group nodes.")]
		public bool ShowGroupArrows
		{
			get {return showGroupArrows;}
			
			set
			{
				if (showGroupArrows != value)
				{
					// Arrows change group node layout in the controllers, but no full
					// DoLayoutRequired follows.
					showGroupArrows = value;
					RaiseEvent038();
					LayoutViewControllers();
				}
			}
		}

		[Category("Group"),
		DefaultValue(2),
		Description("Defines extra space on left of group children.")]
		public int GroupLeftPadding
		{
			get {return groupLeftPadding;}
			
			set
			{
				if (groupLeftPadding != value)
				{
					// Group padding changes child positions, so layout is requested. The top and
					// bottom paddings below do the same.
					groupLeftPadding = value;
					RaiseEvent047();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(5),
		Description("Defines extra space at top of group children.")]
		public int GroupTopPadding
		{
			get {return groupTopPadding;}
			
			set
			{
				if (groupTopPadding != value)
				{
					groupTopPadding = value;
					RaiseEvent048();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(5),
		Description("Defines extra space at bottom of group children.")]
		public int GroupBottomPadding
		{
			get {return groupBottomPadding;}
			
			set
			{
				if (groupBottomPadding != value)
				{
					groupBottomPadding = value;
					RaiseEvent049();
					DoLayoutRequired();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(ContextMenuKind), "ControlProperties"),
		Description("Defines how the groups are colored.")]
		public ContextMenuKind GroupColorMode
		{
			get {return groupColorMode;}

			set
			{
				if (groupColorMode != value)
				{
					// Only a repaint follows, because the color mode affects drawing and not
					// geometry.
					groupColorMode = value;
					RaiseEvent050();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "ControlDark"),
		Description("Defines the group background color.")]
		public Color GroupBackColor
		{
			get {return groupBackColor;}
			
			set
			{
				if (groupBackColor != value)
				{
					groupBackColor = value;
					RaiseEvent051();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the group foreground color.")]
		public Color GroupForeColor
		{
			get {return groupForeColor;}
			
			set
			{
				if (groupForeColor != value)
				{
					groupForeColor = value;
					RaiseEvent052();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "ControlText"),
		Description("Defines the group line color.")]
		public Color GroupLineColor
		{
			get {return groupLineColor;}
			
			set
			{
				if (groupLineColor != value)
				{
					// The group line color is held in the guide pens, which are disposed so they
					// are rebuilt. The other group colors need only a repaint.
					groupLineColor = value;
					DisposeGuidePens();
					RaiseEvent053();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "HotTrack"),
		Description("Defines the group background color when hot tracking.")]
		public Color GroupHotBackColor
		{
			get {return groupHotBackColor;}
			
			set
			{
				if (groupHotBackColor != value)
				{
					groupHotBackColor = value;
					RaiseEvent054();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "Highlight"),
		Description("Defines the group background color when selected.")]
		public Color GroupSelectedBackColor
		{
			get {return groupSelectedBackColor;}
			
			set
			{
				if (groupSelectedBackColor != value)
				{
					groupSelectedBackColor = value;
					RaiseEvent056();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "Highlight"),
		Description("Defines the group background color when selected but without focus.")]
		public Color GroupUnfocusedSelectedBackColor
		{
			get {return groupUnfocusedSelectedBackColor;}
			
			set
			{
				if (groupUnfocusedSelectedBackColor != value)
				{
					groupUnfocusedSelectedBackColor = value;
					RaiseEvent057();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "HighlightText"),
		Description("Defines the group foreground color when hot tracking.")]
		public Color GroupHotForeColor
		{
			get {return groupHotForeColor;}
			
			set
			{
				if (groupHotForeColor != value)
				{
					groupHotForeColor = value;
					RaiseEvent055();
					RequestRepaint();
				}
			}
		}
		
		[Category("Group"),
		DefaultValue(typeof(Color), "HighlightText"),
		Description("Defines the group foreground color when selected.")]
		public Color GroupSelectedForeColor
		{
			get {return groupSelectedForeColor;}
			
			set
			{
				if (groupSelectedForeColor != value)
				{
					groupSelectedForeColor = value;
					RaiseEvent058();
					RequestRepaint();
				}
			}
		}
	}
}
