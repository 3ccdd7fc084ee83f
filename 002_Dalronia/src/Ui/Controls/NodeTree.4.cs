/*
 * Exposes the configuration of the NodeTree control as designer-visible properties, each backed by
 * a private field of the partial class. Most setters compare the new value with the stored one and
 * do nothing when they are equal. Otherwise they store it, raise the matching On...Changed
 * notification, and refresh through one of three routes: InvalidateContent alone, FinishUpdate, or
 * MarkDirty followed by FinishUpdate or InvalidateContent. The two controller properties swap
 * objects by releasing the old one, choosing a replacement (given, or picked from the
 * ViewControllers mode), and initializing it with this control. Selection properties read
 * focusedNode and the keys of checkedNodes.
 */
namespace Ui.Controls
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Text;
	using System.Windows.Forms;
	using System.Security.Permissions;
	using System.Drawing.Drawing2D;

	internal partial class NodeTree : System.Windows.Forms.Control
	{
		/// <summary>
		/// Only ends an edit when an edit box exists, passing commit straight to EndEdit; with no
		/// edit in progress the call does nothing.
		/// </summary>
		public void RaiseViewChanged(bool commit)
        {
			if (editBox != null)
            { 
				EndEdit(commit);
			}
		}
		/// <summary>
		/// Hidden from the property grid and never written into designer code, so at runtime its
		/// value is set either directly or through ViewControllers.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IViewController ItemRenderer
		{
			get { return fontTheme; }

			set
			{
				// The current controller is released before any replacement is chosen, even when
				// the same instance is assigned again; that instance is then released and
				// initialized a second time.
				if (fontTheme != null)
					fontTheme.Release(this);

				// A null value restores the built-in controller for the current mode: metricTheme
				// for Group, colorTheme for Default.
				if (value == null)
				{
					switch (this.ViewControllers)
					{
					case DisplayMode.Group : 
						fontTheme = metricTheme;
						break;
					case DisplayMode.Default :
						fontTheme = colorTheme;
						break;
					}
				}
				else
				{
					fontTheme = value;
				}

				// Initialize runs only after the field holds the new controller, so the control
				// already reports it through the getter during initialization; the layout is then
				// marked dirty and the update finished.
				fontTheme.Initialize(this);
				MarkDirty();
				FinishUpdate();
			}
		}
		/// <summary>
		/// Assigns null so the setter falls back to the built-in controller that matches the
		/// current ViewControllers mode.
		/// </summary>
		public void ResetViewController()
        {
			ItemRenderer = null;
		}
		/// <summary>
		/// Mirrors ItemRenderer for normalTabPainter. The old painter is released first, null picks
		/// hotTabPainter for Group or selectedTabPainter for Default, and the chosen painter is
		/// initialized before the layout is marked dirty.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IControlLayout ItemPainterSet
		{
			get { return normalTabPainter; }

			set
			{
				if (normalTabPainter != null)
					normalTabPainter.Release(this);

				// As with ItemRenderer, null means the built-in painter for the current display
				// mode.
				if (value == null)
				{
					switch (this.ViewControllers)
					{
					case DisplayMode.Group : 
						normalTabPainter = hotTabPainter;
						break;
					case DisplayMode.Default :
						normalTabPainter = selectedTabPainter;
						break;
					}
				}
				else
				{
					normalTabPainter = value;
				}

				normalTabPainter.Initialize(this);
                MarkDirty();
                FinishUpdate();
			}
		}
		/// <summary>
		/// The default is given as a string, which the designer converts to DisplayMode.Default to
		/// decide whether the value needs serializing.
		/// </summary>
		[
		DefaultValue(typeof(DisplayMode), "Default"),
		Description("Which view controllers should be used."),
		Category("Nodes")
		]
		public DisplayMode ViewControllers
		{
			get { return tabStripLayout; }
			set
			{
				// The mode is stored before the switch, so the getter already returns the new mode
				// while the nested setters run and when the change notification fires.
				tabStripLayout = value;

				// Each branch assigns through the public setters, not the fields, so the previous
				// controller and painter are released and the new ones initialized. Those setters
				// also run their own MarkDirty and FinishUpdate before the steps below.
				switch (tabStripLayout)
				{
				case DisplayMode.Group : 
					ItemRenderer = metricTheme;
					ItemPainterSet = hotTabPainter;
					break;
				case DisplayMode.Default :
					ItemRenderer = colorTheme;
					ItemPainterSet = selectedTabPainter;
					break;
				}

				// Raised only after both the controller and the painter have been swapped, so
				// handlers see a consistent pair.
				OnViewControllersChanged();

				MarkDirty();
				FinishUpdate();
			}
        }
		/// <summary>
		/// Each read constructs a new NodeCollectionView around checkedNodes, so two reads do not
		/// return the same wrapper instance.
		/// </summary>
		[Browsable(false)]
		public NodeCollectionView NodeList
		{
			get { return new NodeCollectionView(checkedNodes); }
		}
		
		/// <summary>
		/// The getter prefers focusedNode while it reports IsSelected; otherwise it falls back to
		/// the selection dictionary. The setter never clears the selection.
		/// </summary>
		[
		Browsable(false)
		]
		public TreeNode2 SelectedNode
		{
			get
			{
				// Do we already have a selected node
				if ((focusedNode != null) && (focusedNode.IsSelected))
                { 
					// then return it!
					return focusedNode;
				}
				else
				{
					// Try and return the first node in the dictionary
					foreach(TreeNode2 node in checkedNodes.Keys)
					{
						// Returns whichever key the enumeration of checkedNodes yields first; the
						// loop never runs a second iteration.
						return node;
					}

					// Reached only when focusedNode is missing or unselected and checkedNodes has
					// no keys.
					return null;
				}
			}

			set
			{
				// Assigning null is ignored, so it leaves the current selection unchanged rather
				// than clearing it.
				if (value != null)
				{
					// With SelectionMode set to No, assignments are silently dropped before the
					// node's tree is asked anything.
					if (SelectionMode == SelectMode.No)
						return;

					// Can we actually select this node
					if (value.Tree.CanSelectNode(this, value))
						// Then invoke accessor
						SetSingleChecked(value);
				}
			}
		}

		/// <summary>
		/// Reads focusedNode whether or not that node is selected, unlike SelectedNode. Writes go
		/// through SetSelected rather than SetSingleChecked.
		/// </summary>
		[
		Browsable(false)
		]
		public TreeNode2 TopNode
		{
			get { return focusedNode; }
			set { SetSelected(value); }
		}

		/// <summary>
		/// Read-only; Content visibility makes the designer serialize the collection's items
		/// instead of assigning a new collection. The editor type is resolved by name at design
		/// time.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Category("Nodes"),
		Description("The collection of root nodes."),
		Editor("Crownwood.DotNetMagic.Controls.NodeCollectionEditor", typeof(UITypeEditor))
		]
		public NodeCollection Nodes
		{
			get { return tabLayoutManager; }
		}

		/// <summary>
		/// Compared by reference, so assigning the same menu again raises no change notification.
		/// </summary>
		[
		Category("Nodes"),
		Description("ContextMenuStrip to show on right clicking a Node."),
		DefaultValue(null)
		]
		public System.Windows.Forms.ContextMenuStrip NodeContextMenu
		{
			get { return tabContextMenu; }
			set
			{
				if (tabContextMenu != value)
				{
					tabContextMenu = value;
					OnNodeContextMenuChanged();
				}
			}
		}

		[
		Category("Nodes"),
		Description("ContextMenuStrip to show on right clicking outside of any Node."),
		DefaultValue(null)
		]
		public System.Windows.Forms.ContextMenuStrip BlankContextMenu
		{
			get { return emptyAreaContextMenu; }
			set
			{
				if (emptyAreaContextMenu != value)
				{
					emptyAreaContextMenu = value;
					OnBlankContextMenuChanged();
				}
			}
		}

		/// <summary>
		/// The string comparison is by value, so assigning an equal string raises no notification.
		/// The default is a single backslash.
		/// </summary>
		[
		Category("Nodes"),
		Description("Delimiter string that the node path uses."),
		DefaultValue("\\")
		]
		public string PathDelimiter
		{
			get { return viewControllerText; }
			set
			{
				if (viewControllerText != value)
				{
					viewControllerText = value;
					OnPathDelimiterChanged();
				}
			}
		}

		/// <summary>
		/// Overridden only to attach a DefaultValue of Window; reads and writes pass straight to
		/// the base control.
		/// </summary>
		[
		DefaultValue(typeof(System.Drawing.Color), "Window")
		]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// Read-only; Content visibility makes the designer serialize the padding object's own
		/// properties.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Category("Border"),
		Description("Specifies indentation between border and inside drawing")
		]
		public PaddingProperties Inset
		{
			get { return contentPadding; }
		}

		[
		DefaultValue(BorderDrawStyle.Theme),
		Category("Border"),
		Description("Indicates whether or not the tree control should have a border.")
		]
		public BorderDrawStyle BorderStyle
		{
			get { return tabBorderStyleValue; }
			set
			{
                // Unlike most setters here, a change is followed by ResetLayout rather than
                // MarkDirty or FinishUpdate.
                if (tabBorderStyleValue != value)
                {
                    tabBorderStyleValue = value;
                    // ApplyBorderStyle needs a Graphics, so a temporary one is created for the
                    // control and disposed straight after the call, before the notification.
                    using (Graphics g = CreateGraphics())
                        ApplyBorderStyle(g);
                    OnBorderStyleChanged();

                    // Action any change
                    ResetLayout();
                }
			}
		}

		/// <summary>
		/// Only triggers InvalidateContent; unlike the line colours, no GDI dispose call is made
		/// first.
		/// </summary>
		[
		DefaultValue(typeof(System.Drawing.Color), "WindowText"),
		Category("Border"),
		Description("The color used to draw the non-3D border styles.")
		]
		public Color BorderColor
		{
			get { return borderColor; }
			set
			{
				if (borderColor != value)
				{
                    borderColor = value;
                    OnBorderColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		Browsable(false)
		]
		public System.Windows.Forms.Panel ContentPanel
		{
			get { return cornerPanel; }
		}

		/// <summary>
		/// No range check is applied, so zero or negative widths are stored as given.
		/// </summary>
		[
		DefaultValue(1),
		Category("Lines and Boxes"),
		Description("Defines the width of lines.")
		]
		public int LineWidth
		{
			get { return tabSpacing; }

			set
			{
				if (tabSpacing != value)
				{
					tabSpacing = value;

					// The dispose call comes before the notification and the invalidate, so any
					// repaint either of them causes runs after it. LineColor, LineStyle and the
					// box colour setters follow the same order.
					DisposeBorderGdi();
					OnLineWidthChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "GrayText"),
		Category("Lines and Boxes"),
		Description("Defines the color of lines.")
		]
		public Color LineColor
		{
			get { return tabTextColor; }
			set
			{
				if (tabTextColor != value)
				{
					tabTextColor = value;

					DisposeBorderGdi();
					OnLineColorChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(LineStyle.Dot),
		Category("Lines and Boxes"),
		Description("Defines the style used for lines.")
		]
		public LineStyle LineStyle
		{
			get { return tabButtonStyle; }
			set
			{
				if (tabButtonStyle != value)
				{
					tabButtonStyle = value;

					DisposeBorderGdi();
					OnLineStyleChanged();

					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Stores a value of at least 1 pixel.
		/// </summary>
		[
		DefaultValue(9),
		Category("Lines and Boxes"),
		Description("Defines length used for drawing box.")
		]
		public int BoxLength
		{
			get { return tabPadding; }
			set
			{
				if (tabPadding != value)
				{
					tabPadding = value;

					// The clamp runs after the equality check. Setting 0 while the length is
					// already 1 therefore passes the check, stores 0, clamps back to 1 and still
					// raises the notification and repaint.
					if (tabPadding < 1)
						tabPadding = 1;

					OnBoxLengthChanged();

					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// An appearance-only change, so the control is invalidated without marking anything dirty.
		/// </summary>
		[
		DefaultValue(ColorSource.Themed),
		Category("Lines and Boxes"),
		Description("Determines how Boxes are drawn.")
		]
		public ColorSource BoxDrawMode
		{
			get { return tabFormat; }
			set
			{
				if (tabFormat != value)
				{
					tabFormat = value;
					OnBoxDrawModeChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Backed by showToolTips; a change raises its notification and repaints without touching
		/// layout.
		/// </summary>
		[
		DefaultValue(false),
		Category("Lines and Boxes"),
		Description("Should box be drawn when node has no children.")
		]
		public bool ShowBoxWithoutChildren
		{
			get { return showToolTips; }
			set
			{
				if (showToolTips != value)
				{
					showToolTips = value;

					OnShowBoxWithoutChildrenChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "WindowText"),
		Category("Lines and Boxes"),
		Description("Defines the color of box signs.")
		]
		public Color BoxSignColor
		{
			get { return tabSelectedColor; }
			set
			{
				if (tabSelectedColor != value)
				{
					tabSelectedColor = value;

					DisposeBorderGdi();
					OnBoxSignColorChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "GrayText"),
		Category("Lines and Boxes"),
		Description("Defines the color of box borders.")
		]
		public Color BoxBorderColor
		{
			get { return tabHotColor; }
			set
			{
				if (tabHotColor != value)
				{
					tabHotColor = value;

					DisposeBorderGdi();
					OnBoxBorderColorChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Window"),
		Category("Lines and Boxes"),
		Description("Defines the color of box borders.")
		]
		public Color BoxBackColor
		{
			get { return tabDisabledColor; }
			set
			{
				if (tabDisabledColor != value)
				{
					tabDisabledColor = value;

					DisposeBorderGdi();
					OnBoxBackColorChanged();

					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Refreshes through FinishUpdate without MarkDirty; ShowLines, LinesColumnWidth, the
		/// scrollbar visibility setters and the group indents use the same path.
		/// </summary>
		[
		DefaultValue(BoxVisibility.Everywhere),
		Category("Lines and Boxes"),
		Description("Determine when Boxes are displayed.")
		]
		public BoxVisibility ShowBoxes
		{
			get { return rightScrollFormat; }
			set
			{
				if (rightScrollFormat != value)
				{
					rightScrollFormat = value;
					OnShowBoxesChanged();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(BoxVisibility.Everywhere),
		Category("Lines and Boxes"),
		Description("Determine when Lines are displayed.")
		]
		public BoxVisibility ShowLines
		{
			get { return leftScrollFormat; }
			set
			{
				if (leftScrollFormat != value)
				{
					leftScrollFormat = value;
					OnShowLinesChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// No lower bound is enforced, so zero or negative widths are stored as given.
		/// </summary>
		[
		DefaultValue(19),
		Category("Lines and Boxes"),
		Description("Defines the width of the lines column.")
		]
		public int LinesColumnWidth
		{
			get { return tabHeight; }
			set
			{
				if (tabHeight != value)
				{
					tabHeight = value;
					OnLinesColumnWidthChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// The check style changes the node content, so the setter marks dirty before finishing the
		/// update, like the other size-related Check settings.
		/// </summary>
		[
		DefaultValue(CheckBoxStyle.None),
		Category("Check"),
		Description("Define the style of checkboxes.")
		]
		public CheckBoxStyle CheckAppearance
		{
			get { return tabPainter; }
			set
			{
				if (tabPainter != value)
				{
					tabPainter = value;
					OnCheckStyleChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// Stores a size of at least 9 pixels.
		/// </summary>
		[
		DefaultValue(13),
		Category("Check"),
		Description("Define size for drawing a checkbox.")
		]
		public int CheckSize
		{
			get { return leftMargin; }
			set
			{
				if (leftMargin != value)
				{
					leftMargin = value;

					// For example, setting 5 stores 9. Since the comparison happens before
					// clamping, the notification and refresh still run even when 9 was already
					// stored.
					if (leftMargin < 9)
						leftMargin = 9;

					OnCheckSizeChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(1),
		Category("Check"),
		Description("Pixel gap between start of node and start of check.")
		]
		public int CheckGap
		{
			get { return rightMargin; }
			set
			{
				if (rightMargin != value)
				{
					rightMargin = value;

					// Negative gaps are stored as 0; for example, -4 becomes 0.
					if (rightMargin < 0)
						rightMargin = 0;

					OnCheckGapChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(3),
		Category("Check"),
		Description("Pixel gap between end of check and start of image.")
		]
		public int ImageGap
		{
			get { return topMargin; }
			set
			{
				if (topMargin != value)
				{
					// Clamped at 0 like CheckGap, with the same compare-before-clamp order.
					topMargin = value;

					if (topMargin < 0)
						topMargin = 0;

					OnImageGapChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(ColorSource.Themed),
		Category("Check"),
		Description("Define how checkboxes are drawn.")
		]
		public ColorSource CheckDrawMode
		{
			get { return closeButtonFormat; }
			set
			{
				if (closeButtonFormat != value)
				{
					closeButtonFormat = value;
					OnCheckDrawModeChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Not clamped, and only invalidates, so no layout refresh is requested for a wider border.
		/// </summary>
		[
		DefaultValue(1),
		Category("Check"),
		Description("Width of the check border.")
		]
		public int CheckBorderWidth
		{
			get { return bottomMargin; }
			set
			{
				if (bottomMargin != value)
				{
					bottomMargin = value;

					OnCheckBorderWidthChanged();

					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlDarkDark"),
		Category("Check"),
		Description("Defines the color of check borders.")
		]
		public Color CheckBorderColor
		{
			get { return gradientStartColor; }
			set
			{
				if (gradientStartColor != value)
				{
					gradientStartColor = value;
					// The check colour setters call DisposeNodeGdi rather than DisposeBorderGdi,
					// each time before their notification and repaint.
					DisposeNodeGdi();
					OnCheckBorderColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Window"),
		Category("Check"),
		Description("Defines the color inside the check box.")
		]
		public Color CheckFillColor
		{
			get { return gradientEndColor; }
			set
			{
				if (gradientEndColor != value)
				{
					gradientEndColor = value;
					DisposeNodeGdi();
					OnCheckFillColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Window"),
		Category("Check"),
		Description("Defines the color inside the check box when hot tracked.")
		]
		public Color CheckHotFillColor
		{
			get { return shadowColor; }
			set
			{
				if (shadowColor != value)
				{
					shadowColor = value;
					DisposeNodeGdi();
					OnCheckHotFillColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Check"),
		Description("Defines the ticked color inside the check box.")
		]
		public Color CheckTickColor
		{
			get { return highlightColor; }
			set
			{
				if (highlightColor != value)
				{
					highlightColor = value;
					DisposeNodeGdi();
					OnCheckTickColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Check"),
		Description("Defines the ticked color inside the check box when hot tracking.")
		]
		public Color CheckHotTickColor
		{
			get { return separatorColor; }
			set
			{
				if (separatorColor != value)
				{
					separatorColor = value;
					DisposeNodeGdi();
					OnCheckHotTickColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Check"),
		Description("Defines the mixed color inside the check box.")
		]
		public Color CheckMixedColor
		{
			get { return activeBorderColor; }
			set
			{
				if (activeBorderColor != value)
				{
					activeBorderColor = value;
					DisposeNodeGdi();
					OnCheckMixedColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Check"),
		Description("Defines the mixed color inside the check box when hot tracking.")
		]
		public Color CheckHotMixedColor
		{
			get { return inactiveBorderColor; }
			set
			{
				if (inactiveBorderColor != value)
				{
					inactiveBorderColor = value;
					DisposeNodeGdi();
					OnCheckHotMixedColorChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// A plain field store: no validation, no notification and no repaint. ScrollStep,
		/// KeepHorizontalScroll and KeepVerticalScroll behave the same way.
		/// </summary>
		[
		DefaultValue(10),
		Category("Scrolling"),
		Description("Number of pixels to scroll when the mouse wheel is used.")
		]
		public int WheelScrollAmount
		{
			get { return firstVisibleIndex; }
			set { firstVisibleIndex = value; }
		}

		[
		DefaultValue(10),
		Category("Scrolling"),
		Description("Number of pixels to scroll when scrollbar button is used.")
		]
		public int ScrollStep
		{
			get { return lastVisibleIndex; }
			set { lastVisibleIndex = value; }
		}

		[
		DefaultValue(NodeViewMode.Node),
		Category("Scrolling"),
		Description("Defines the vertical scrolling granularity.")
		]
		public NodeViewMode ScrollMode
		{
			get { return closeButton; }
			set
			{
				if (closeButton != value)
				{
					closeButton = value;
					// The scroll offset is reset to the origin before the notification, so the
					// next update starts from the top-left in the new granularity.
					scrollOffset = Point.Empty;
					OnScrollModeChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// The backing field is isDragging; the property only reads and writes it directly.
		/// </summary>
		[
		DefaultValue(false),
		Category("Scrolling"),
		Description("Should horizontal scrolling be left unchanged when ensuring a node is displayed.")
		]
		public bool KeepHorizontalScroll
		{
			get { return isDragging; }
			set { isDragging = value; }
		}

		[
		DefaultValue(false),
		Category("Scrolling"),
		Description("Should vertical scrolling be left unchanged when ensuring a node is displayed.")
		]
		public bool KeepVerticalScroll
		{
			get { return isTabDragging; }
			set { isTabDragging = value; }
		}

		/// <summary>
		/// Visibility changes go through FinishUpdate so the scrollbar state can be recalculated;
		/// no MarkDirty is called.
		/// </summary>
		[
		DefaultValue(ScrollBarVisibility.WhenNeeded),
		Category("Scrolling"),
		Description("Decide when the vertical scrollbar is shown.")
		]
		public ScrollBarVisibility VerticalScrollBar
		{
			get { return leftScrollButton; }
			set
			{
				if (leftScrollButton != value)
				{
					leftScrollButton = value;
					OnVerticalScrollBarChanged();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(ScrollBarVisibility.WhenNeeded),
		Category("Scrolling"),
		Description("Decide when the horizontal scrollbar is shown.")
		]
		public ScrollBarVisibility HorizontalScrollBar
		{
			get { return rightScrollButton; }
			set
			{
				if (rightScrollButton != value)
				{
					rightScrollButton = value;
					OnHorizontalScrollBarChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// Only raises the notification; no refresh is requested because nothing drawn depends on
		/// it here.
		/// </summary>
		[
		DefaultValue(true),
		Category("Scrolling"),
		Description("Should mouse wheel be used to scroll vertically.")
		]
		public bool MouseWheelScrolls
		{
			get { return isAutoScrolling; }
			set
			{
				if (isAutoScrolling != value)
				{
					isAutoScrolling = value;
					OnMouseWheelScrollsChanged();
				}
			}
		}

		/// <summary>
		/// Raises the notification only; existing selections are not revisited by this setter.
		/// </summary>
		[
		DefaultValue(true),
		Category("Group"),
		Description("Can group level nodes be selected.")
		]
		public bool GroupsSelectable
		{
			get { return isFocused; }
			set
			{
				if (isFocused != value)
				{
					isFocused = value;
					OnGroupsSelectableChanged();
				}
			}
		}

		/// <summary>
		/// Text rendering affects only drawing, so the content is invalidated without marking
		/// layout dirty.
		/// </summary>
		[
		DefaultValue(TextRenderingHint.AntiAlias),
		Category("Group"),
		Description("Control how group text is rendered.")
		]
		public TextRenderingHint GroupTextRendering
		{
			get { return textRenderingHint; }
			set
			{
				if (textRenderingHint != value)
				{
					textRenderingHint = value;
					OnGroupTextRenderingChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// No DefaultValue is declared, so the designer always treats the value as set.
		/// </summary>
		[
		Category("Group"),
		Description("Defines the font for drawing group text.")
		]
		public System.Drawing.Font GroupFont
		{
			get { return tabFont; }

			set
			{
				// Font does not overload the equality operator, so this is a reference comparison;
				// a new Font with identical settings still counts as a change.
				if (tabFont != value)
				{
					tabFont = value;
					OnGroupFontChanged();

					// The group fonts are recreated before group sizes are reset, so the sizes are
					// measured against the new fonts; the layout is then marked dirty. No
					// FinishUpdate or InvalidateContent is called here.
					RecreateGroupFonts();
					ResetGroupSizes();
					MarkDirty();
				}
			}
		}

		[
		DefaultValue(false),
		Category("Group"),
		Description("Do group nodes enter editing after a delayed second click.")
		]
		public bool GroupDelayedEdit
		{
			get { return isItalicFont; }

			set
			{
				if (isItalicFont != value)
				{
					isItalicFont = value;
					OnGroupDelayedEditChanged();
				}
			}
		}

		/// <summary>
		/// Only MarkDirty follows the notification; no FinishUpdate or invalidate is requested.
		/// </summary>
		[
		DefaultValue(false),
		Category("Group"),
		Description("Should arrows be shown on the group nodes.")
		]
		public bool ShowGroupArrows
		{
			get { return isBoldFont; }

			set
			{
				if (isBoldFont != value)
				{
					isBoldFont = value;
					OnShowGroupArrowsChanged();

					MarkDirty();
				}
			}
		}

		/// <summary>
		/// One of three group spacing values (left, top, bottom), each stored without a range check
		/// and refreshed through FinishUpdate.
		/// </summary>
		[
		DefaultValue(2),
		Category("Group"),
		Description("Defines extra space on left of group children.")
		]
		public int GroupLeftIndent
		{
			get { return leftEdgeX; }
			set
			{
				if (leftEdgeX != value)
				{
					leftEdgeX = value;
					OnGroupLeftIndentChanged();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(5),
		Category("Group"),
		Description("Defines extra space at top of group children.")
		]
		public int GroupTopIndent
		{
			get { return rightEdgeX; }
			set
			{
				if (rightEdgeX != value)
				{
					rightEdgeX = value;
					OnGroupTopIndentChanged();
					FinishUpdate();
				}
			}
		}

		[
		DefaultValue(5),
		Category("Group"),
		Description("Defines extra space at bottom of group children.")
		]
		public int GroupBottomIndent
		{
			get { return topEdgeY; }
			set
			{
				if (topEdgeY != value)
				{
					topEdgeY = value;
					OnGroupBottomIndentChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// The default is converted from the string ControlProperties by the designer.
		/// </summary>
		[
		DefaultValue(typeof(GroupColorScheme), "ControlProperties"),
		Category("Group"),
		Description("Defines how the groups are colored.")
		]
		public GroupColorScheme GroupColoring
		{
			get { return tabRenderer; }
			set
			{
				if (tabRenderer != value)
				{
					tabRenderer = value;
					OnGroupColoringChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlDark"),
		Category("Group"),
		Description("Defines the group background color.")
		]
		public Color GroupBackColor
		{
			get { return outlineColor; }
			set
			{
				if (outlineColor != value)
				{
					outlineColor = value;
					OnGroupBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Group"),
		Description("Defines the group foreground color.")
		]
		public Color GroupForeColor
		{
			get { return fillColor; }
			set
			{
				if (fillColor != value)
				{
					fillColor = value;
					OnGroupForeColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "ControlText"),
		Category("Group"),
		Description("Defines the group line color.")
		]
		public Color GroupLineColor
		{
			get { return glowColor; }
			set
			{
				if (glowColor != value)
				{
					glowColor = value;
					// Group line colour and the image box colours call DisposeGuideGdi before
					// their notification and repaint.
					DisposeGuideGdi();
					OnGroupLineColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "HotTrack"),
		Category("Group"),
		Description("Defines the group background color when hot tracking.")
		]
		public Color GroupHotBackColor
		{
			get { return dividerColor; }
			set
			{
				if (dividerColor != value)
				{
					dividerColor = value;
					OnGroupHotBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Highlight"),
		Category("Group"),
		Description("Defines the group background color when selected.")
		]
		public Color GroupSelectedBackColor
		{
			get { return scrollIconColor; }
			set
			{
				if (scrollIconColor != value)
				{
					scrollIconColor = value;
					OnGroupSelectedBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Highlight"),
		Category("Group"),
		Description("Defines the group background color when selected but without focus.")
		]
		public Color GroupUnfocusedSelectedBackColor
		{
			get { return hoverIconColor; }
			set
			{
				if (hoverIconColor != value)
				{
					hoverIconColor = value;
					OnGroupUnfocusedSelectedBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "HighlightText"),
		Category("Group"),
		Description("Defines the group foreground color when hot tracking.")
		]
		public Color GroupHotForeColor
		{
			get { return closeIconColor; }
			set
			{
				if (closeIconColor != value)
				{
					closeIconColor = value;
					OnGroupHotForeColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "HighlightText"),
		Category("Group"),
		Description("Defines the group foreground color when selected.")
		]
		public Color GroupSelectedForeColor
		{
			get { return disabledIconColor; }
			set
			{
				if (disabledIconColor != value)
				{
					disabledIconColor = value;
					OnGroupSelectedForeColorChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Listed under Nodes despite its name; it only raises the notification.
		/// </summary>
		[
		DefaultValue(true),
		Category("Nodes"),
		Description("Should group nodes expand when dragging hovers over them.")
		]
		public bool GroupExpandOnDrag
		{
			get { return isEnabledTabs; }
			set
			{
				if (isEnabledTabs != value)
				{
					isEnabledTabs = value;
					OnGroupExpandOnDragChanged();
				}
			}
		}

		/// <summary>
		/// Image box colours share the DisposeGuideGdi, notify, invalidate sequence used by
		/// GroupLineColor.
		/// </summary>
		[
		DefaultValue(typeof(System.Drawing.Color), "InfoText"),
		Category("Group - ImageBox"),
		Description("Defines the image box line color.")
		]
		public Color ImageBoxLineColor
		{
			get { return gripColor; }
			set
			{
				if (gripColor != value)
				{
					gripColor = value;
					DisposeGuideGdi();
					OnImageBoxLineColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Info"),
		Category("Group - ImageBox"),
		Description("Defines the image box background color.")
		]
		public Color ImageBoxBackColor
		{
			get { return gripHighlightColor; }
			set
			{
				if (gripHighlightColor != value)
				{
					gripHighlightColor = value;
					DisposeGuideGdi();
					OnImageBoxBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Info"),
		Category("Group - ImageBox"),
		Description("Defines the image box background color when selected.")
		]
		public Color ImageBoxSelectedBackColor
		{
			get { return gripShadowColor; }
			set
			{
				if (gripShadowColor != value)
				{
					gripShadowColor = value;
					DisposeGuideGdi();
					OnImageBoxSelectedBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(typeof(System.Drawing.Color), "Control"),
		Category("Group - ImageBox"),
		Description("Defines the image box column background color.")
		]
		public Color ImageColumnBackColor
		{
			get { return backgroundColor; }
			set
			{
				if (backgroundColor != value)
				{
					backgroundColor = value;
					DisposeGuideGdi();
					OnImageColumnBackColorChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The gradient flag and its direction and mode settings only invalidate, without any
		/// dispose call.
		/// </summary>
		[
		DefaultValue(false),
		Category("Group - ImageBox"),
		Description("Should group image box background be drawn with gradient.")
		]
		public bool ImageBoxGradient
		{
			get { return isSelectedTabVisible; }
			set
			{
				if (isSelectedTabVisible != value)
				{
					isSelectedTabVisible = value;
					OnImageBoxGradientChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The default is TopToBottom; the backing field is contentPainter.
		/// </summary>
		[
		DefaultValue(RotationAngle.TopToBottom),
		Category("Group - ImageBox"),
		Description("Direction of image box gradient when drawing group in gradient effect.")
		]
		public RotationAngle ImageBoxGradientDirection
		{
			get { return contentPainter; }
			set
			{
				if (contentPainter != value)
				{
					contentPainter = value;
					OnImageBoxGradientDirectionChanged();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(GradientColorMode.VeryLightToColor),
		Category("Group - ImageBox"),
		Description("Define how the image box gradient colour is calculated.")
		]
		public GradientColorMode ImageBoxGradientMode
		{
			get { return contentRenderer; }
			set
			{
				if (contentRenderer != value)
				{
					contentRenderer = value;
					OnImageBoxGradientModeChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Border edges affect drawing only, so no layout refresh is requested.
		/// </summary>
		[
		DefaultValue(BorderEdges.AllEdges),
		Category("Group"),
		Description("Defines how group borders are drawn.")
		]
		public BorderEdges GroupBorders
		{
			get { return tabLayout; }
			set
			{
				if (tabLayout != value)
				{
					tabLayout = value;
					OnGroupBordersChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// Changing the hot-tracking style marks the layout dirty and repaints. The style takes
		/// effect only together with UseGroupHotFontStyle, which refreshes the same way.
		/// </summary>
		[
		DefaultValue(FontStyle.Regular),
		Category("Group"),
		Description("Group font style to apply when hot tracking.")
		]
		public FontStyle GroupHotFontStyle
		{
			get { return normalFontStyle; }
			set
			{
				if (normalFontStyle != value)
				{
					normalFontStyle = value;
					OnGroupHotFontStyleChanged();

					MarkDirty();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The flag is stored in isRightToLeft; toggling it marks dirty and invalidates like the
		/// style it enables.
		/// </summary>
		[
		DefaultValue(false),
		Category("Group"),
		Description("Should the GroupHotFontStyle be used.")
		]
		public bool UseGroupHotFontStyle
		{
			get { return isRightToLeft; }

			set
			{
				if (isRightToLeft != value)
				{
					isRightToLeft = value;
					OnUseGroupHotFontStyleChanged();

					MarkDirty();
					InvalidateContent();
				}
			}
		}

		[
		DefaultValue(FontStyle.Regular),
		Category("Group"),
		Description("Group font style to apply when selected.")
		]
		public FontStyle GroupSelectedFontStyle
		{
			get { return selectedFontStyle; }
			set
			{
				if (selectedFontStyle != value)
				{
					selectedFontStyle = value;
					OnGroupSelectedFontStyleChanged();

					MarkDirty();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The flag is stored in isVertical and refreshes the same way as UseGroupHotFontStyle.
		/// </summary>
		[
		DefaultValue(false),
		Category("Group"),
		Description("Should the GroupSelectedFontStyle be used.")
		]
		public bool UseGroupSelectedFontStyle
		{
			get { return isVertical; }

			set
			{
				if (isVertical != value)
				{
					isVertical = value;
					OnUseGroupSelectedFontStyleChanged();

					MarkDirty();
					InvalidateContent();
				}
			}
		}
	}
}
