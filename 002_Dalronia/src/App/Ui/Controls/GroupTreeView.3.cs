	/*
	 * Holds the node-positioning, lookup, controller and appearance members of a custom tree
	 * control. The two scroll methods share one path: prepare the node, compute the layout if the
	 * node's root offset is still -1, convert the node's cached bounds to view coordinates, and
	 * adjust `_offset` against `_viewRectangle`. They then refresh the scroll bars and apply the
	 * offset while `_scrollNotify` is held false. Most property setters follow one pattern: ignore
	 * an equal value, store it, raise the matching change hook, then invalidate at one of three
	 * depths. Colours and styles call RefreshDrawing alone, spacing and visibility call
	 * InvalidateLayout, and measurement-affecting values call InvalidateNodeSizes before
	 * InvalidateLayout.
	 */
	namespace App.Ui.Controls {
		using System.Drawing;
		using System.ComponentModel;
		using System.Windows.Forms;

		internal partial class GroupTreeView : Control {
			/// <summary>
			/// Scrolls only as far as needed to bring the node into view, and leaves an axis alone
			/// when KeepHorizontalScroll or KeepVerticalScroll is set. Returns false only when
			/// PrepareNodeForView refuses the node. Otherwise it returns true, whether or not
			/// anything moved.
			/// </summary>
			public bool TryScrollIntoView(TreeViewNode node, bool expandParents, bool forceVisible) {
				if (!PrepareNodeForView(node, expandParents, forceVisible)) return false;

				// A root offset of -1 is taken to mean the layout has not been computed for this
				// node yet. A temporary Graphics is created just for the measuring pass and
				// disposed right after it, so that node.Cache.Bounds holds usable values before
				// they are read below.
				if (GetRootOffset(node) == -1) {
					using (System.Drawing.Graphics g = base.CreateGraphics()) {
						CalculateLayout(g);
					}
				}

				// From here on, r holds the node's bounds in the same coordinates as
				// `_viewRectangle`, so each edge can be compared directly.
				Rectangle r = ToViewRectangle(node.Cache.Bounds);

				bool update = false;
				// Each flag records one edge of the node lying outside the visible area. Left and
				// right can both be true only when the node is wider than the view.
				bool do_Left = r.Left < _viewRectangle.Left;
				bool do_Right = r.Right > _viewRectangle.Right;
				bool do_Top = r.Top < _viewRectangle.Top;
				bool do_Bottom = r.Bottom > _viewRectangle.Bottom;

				if (KeepHorizontalScroll == false) {
					// Horizontal plane
					if (do_Left || do_Right) {
						// A node wider than the view cannot fit, so the left edge wins, which
						// keeps the start of the node's text visible rather than its end.
						if (r.Width > _viewRectangle.Width)
							do_Left = true;
						if (do_Left) {
							// Can any of the node text be seen
							Rectangle bounds = node.Cache.Bounds;
							// This test uses the unconverted bounds. If the node ends within the
							// first view-width of content, the scroll snaps fully left to 0
							// instead of moving by the overhang. Example: bounds.Right 80 with a
							// view width of 200 gives `_offset.X` = 0.
							if (bounds.Right < _viewRectangle.Width)
								_offset.X = 0;
							else
								_offset.X -= _viewRectangle.Left - r.Left;
							update = true;
						} else if (do_Right) {
							// Scrolls right by exactly the overhang. Example: r.Right 350 against
							// a view right of 300 raises `_offset.X` by 50.
							_offset.X += r.Right - _viewRectangle.Right;
							update = true;
						}
					} else {
						// Can any of the node text be seen
						if (node.Cache.Bounds.Right < _viewRectangle.Width) {
							// Even when the node is already horizontally visible, a node whose
							// right edge lies inside one view-width resets the horizontal scroll
							// to the far left.
							_offset.X = 0;
							update = true;
						}
					}
				}

				// Vertical plane
				if (KeepVerticalScroll == false) {
					if (do_Top || do_Bottom) {
						// A node taller than the view is aligned by its top edge, the same rule
						// the horizontal plane uses for its left edge.
						if (r.Height > _viewRectangle.Height)
							do_Top = true;

						if (do_Top) {
							// With node granularity the top edge is aligned exactly. Example:
							// r.Top -30 with a view top of 0 lowers `_offset.Y` by 30. Any other
							// granularity ignores the node's own position and jumps to the offset
							// of its root ancestor.
							if (ScrollGranularity == ScrollUnit.Node) {
								_offset.Y -= _viewRectangle.Top - r.Top;
								update = true;
							} else {
								// Forcefully scroll to this nodes root ancestor
								_offset.Y = GetRootOffset(node);
								update = true;
							}
						} else if (do_Bottom) {
							// Scrolling view granularity determines scroll rules
							if (ScrollGranularity == ScrollUnit.Node) {
								// Scrolls down by exactly the overhang. Example: r.Bottom 420 with
								// a view bottom of 400 adds 20 to `_offset.Y`.
								_offset.Y += r.Bottom - _viewRectangle.Bottom;
								update = true;
							} else {
								// Forcefully scroll to this nodes root ancestor
								int rootY = GetRootOffset(node);
								// Unlike the top case, the root's offset is not used directly. It
								// is passed through AlignToBottom together with the view rectangle
								// to get the new vertical offset.
								_offset.Y = AlignToBottom(rootY, _viewRectangle);
								update = true;
							}
						}
					}
				}

				if (update) {
					// The scroll bars are refreshed before the offset is applied. `_scrollNotify`
					// is cleared only for the ApplyScrollOffset call and is then restored to its
					// earlier value rather than forced to true, so a caller that had already
					// disabled it keeps it disabled.
					UpdateScrollBars(null);
					bool notify = _scrollNotify;
					_scrollNotify = false;
					ApplyScrollOffset();
					_scrollNotify = notify;
				}

				// True means the node was accepted, not that the view actually moved.
				return true;
			}

			/// <summary>
			/// Forces the node to a fixed position instead of scrolling minimally. It ignores
			/// KeepHorizontalScroll and KeepVerticalScroll and returns nothing when
			/// PrepareNodeForView fails. The horizontal rules match TryScrollIntoView. Vertically,
			/// the node's top is always placed at the view top, even when it is already fully
			/// visible.
			/// </summary>
			public void SnapNodeIntoView(TreeViewNode node, bool expandParents, bool forceVisible) {
				if (!PrepareNodeForView(node, expandParents, forceVisible)) return;

				// Same layout guard as in TryScrollIntoView: a root offset of -1 triggers a layout
				// pass before the cached bounds are read.
				if (GetRootOffset(node) == -1) {
					using (System.Drawing.Graphics g = base.CreateGraphics()) {
						CalculateLayout(g);
					}
				}

				Rectangle r = ToViewRectangle(node.Cache.Bounds);

				bool update = false;
				bool do_Left = r.Left < _viewRectangle.Left;
				bool do_Right = r.Right > _viewRectangle.Right;

				// Horizontal plane
				if (do_Left || do_Right) {
					// A node wider than the view is aligned by its left edge, as in
					// TryScrollIntoView.
					if (r.Width > _viewRectangle.Width)
						do_Left = true;
					if (do_Left) {
						// Can any of the node text be seen
						Rectangle bounds = node.Cache.Bounds;
						// Uses the unconverted bounds, as above. A node ending within one
						// view-width snaps the horizontal scroll to 0.
						if (bounds.Right < _viewRectangle.Width)
							_offset.X = 0;
						else
							_offset.X -= _viewRectangle.Left - r.Left;
						update = true;
					} else if (do_Right) {
						_offset.X += r.Right - _viewRectangle.Right;
						update = true;
					}
				} else {
					// Can any of the node text be seen
					if (node.Cache.Bounds.Right < _viewRectangle.Width) {
						_offset.X = 0;
						update = true;
					}
				}

				// Always at the top of node
				if (ScrollGranularity == ScrollUnit.Node) {
					// Example: r.Top 120 with a view top of 0 gives `_offset.Y` -= (0 - 120),
					// moving the offset down by 120 so the node sits at the top.
					if (r.Top != _viewRectangle.Top) {
						_offset.Y -= _viewRectangle.Top - r.Top;
						update = true;
					}
				} else {
					// Forcefully scroll to this nodes root ancestor
					int newY = GetRootOffset(node);
					// Only a real change to the root offset marks an update, so snapping a node
					// whose root is already at the top does no scroll-bar work.
					if (_offset.Y != newY) {
						_offset.Y = newY;
						update = true;
					}
				}

				if (update) {
					UpdateScrollBars(null);
					bool notify = _scrollNotify;
					_scrollNotify = false;
					ApplyScrollOffset();
					_scrollNotify = notify;
				}
			}

			/// <summary>
			/// Only the vertical coordinate is used here. The two-coordinate overloads go through
			/// FindNodeAtPoint instead.
			/// </summary>
			public TreeViewNode NodeAt(int y) {
				return FindNodeAtY(y);
			}

			/// <summary>
			/// Wraps the coordinates in a Point and forwards to the Point overload.
			/// </summary>
			public TreeViewNode NodeAt(int x, int y) {
				return NodeAt(new Point(x, y));
			}

			public TreeViewNode NodeAt(Point point) {
				return FindNodeAtPoint(point);
			}

			/// <summary>
			/// These four navigation helpers forward unchanged to the root Nodes collection.
			/// </summary>
			public TreeViewNode GetFirstNode() {
				return Nodes.GetFirstNode();
			}

			public TreeViewNode GetLastNode() {
				return Nodes.GetLastNode();
			}

			public TreeViewNode GetNextNode() {
				return Nodes.GetNextNode();
			}

			public TreeViewNode GetPreviousNode() {
				return Nodes.GetPreviousNode();
			}

			/// <summary>
			/// A null key returns null before the lookup is attempted. The `as` cast makes any
			/// stored value that is not a TreeViewNode come back as null as well.
			/// </summary>
			public TreeViewNode NodeByKey(object key) {
				if (key == null) return null;

				return _nodeKeys[key] as TreeViewNode;
			}

			/// <summary>
			/// When `_redrawHandle` is null the request is silently ignored and SetRedraw is never
			/// called.
			/// </summary>
			public void SetRedrawEnabled(bool enabled) {
				if (_redrawHandle != null)
					SetRedraw(enabled);
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public NodeObserver NodeController {
				get { return _nodeController; }

				set {
					if (_nodeController != null) _nodeController.Detach(this);

					if (value == null) {
						switch (ViewControllers) {
							case ControllerStyle.Group: _nodeController = _groupNodeController; break;
							case ControllerStyle.Default: _nodeController = _defaultNodeController; break;
						}
					} else
						_nodeController = value;

					_nodeController.Initialize(this);
					InvalidateNodeSizes();
					InvalidateLayout();
				}
			}

			public void ResetNodeController() {
				// Assigning null makes the setter fall back to the built-in controller for the
				// current ViewControllers style.
				NodeController = null;
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public IViewController GroupController {
				// Mirrors NodeController: detach the old controller, fall back on null according
				// to ViewControllers, initialize the new one, and invalidate sizes and layout.
				get { return _groupController; }

				set {
					if (_groupController != null) _groupController.Detach(this);

					if (value == null) {
						switch (ViewControllers) {
							case ControllerStyle.Group: _groupController = _groupViewController; break;
							case ControllerStyle.Default: _groupController = _defaultViewController; break;
						}
					} else
						_groupController = value;

					_groupController.Initialize(this);
					InvalidateNodeSizes();
					InvalidateLayout();
				}
			}

			[DefaultValue(typeof(ControllerStyle), "Default")]
			[Description("Which view controllers should be used.")]
			[Category("Nodes")]
			public ControllerStyle ViewControllers {
				get {return _viewControllers; }

				// This setter has no equality check, so assigning the current style still
				// reinitializes both controllers and raises the change hook. The value is stored
				// before the switch, and concrete controllers are assigned directly, so the null
				// fallback in the controller setters is not used from here.
				set {
					// Remember for next time
					_viewControllers = value;

					// Actually perform the requested change
					switch (_viewControllers) {
						case ControllerStyle.Group:
							NodeController = _groupNodeController;
							GroupController = _groupViewController;
							break;
						case ControllerStyle.Default:
							NodeController = _defaultNodeController;
							GroupController = _defaultViewController;
							break;
					}

					OnViewControllersChanged();
					InvalidateNodeSizes();
					InvalidateLayout();
				}
			}

			[Browsable(false)]
			public NodeSelection SelectedNodes {
				// A new NodeSelection wrapping the selection table is built on every read.
				get { return new NodeSelection(_selectedNodeTable); }
			}

			[Browsable(false)]
			public TreeViewNode SelectedNode {
				// The focused node is preferred when it is selected. Otherwise the first key the
				// table enumerates is returned, and that order comes from the table, not the tree.
				// With nothing selected the result is null.
				get {
					if ((_focusNode != null) && _focusNode.IsSelected)
						return _focusNode;

					foreach (TreeViewNode node in _selectedNodeTable.Keys)
						return node;

					return null;
				}

				set {
					// Assigning null does nothing, so it cannot be used to clear the selection. A
					// non-null node is selected only when SelectionMode is not None and the node's
					// observer allows it, and it then becomes the single selected node.
					if (value != null) {
						if (SelectionMode == NodeSelectMode.None) return;

						if (value.Observer.CanSelect(this, value))
							SelectSingleNode(value);
					}
				}
			}

			[Browsable(false)]
			public TreeViewNode FocusedNode {
				get { return _focusNode; }

				// All focus changes go through SetFocusNode rather than writing `_focusNode`
				// directly.
				set { SetFocusNode(value); }
			}

			[Editor("Crownwood.DotNetMagic.Controls.NodeCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[Description("The collection of root nodes.")]
			[Category("Nodes")]
			public NodeCollection Nodes {
				// Get-only. The Content serialization attribute makes the designer serialize the
				// nodes inside the collection rather than replacing the collection itself.
				get { return _nodes; }
			}

			[Category("Nodes")]
			[DefaultValue(null)]
			[Description("ContextMenuStrip to show on right clicking a Node.")]
			public ContextMenuStrip NodeContextMenu {
				get { return _nodeContextMenu; }

				set {
					// The change hook fires only when a different menu instance is assigned.
					if (_nodeContextMenu != value) {
						// Remember setting
						_nodeContextMenu = value;
						OnNodeContextMenuChanged();
					}
				}
			}

			[Description("ContextMenuStrip to show on right clicking outside of any Node.")]
			[Category("Nodes")]
			[DefaultValue(null)]
			public ContextMenuStrip BackgroundContextMenu {
				get { return _backgroundContextMenu; }

				set {
					if (_backgroundContextMenu != value) {
						// Remember setting
						_backgroundContextMenu = value;
						OnBackgroundContextMenuChanged();
					}
				}
			}

			[Category("Nodes")]
			[DefaultValue("\\")]
			[Description("Delimiter string that the node path uses.")]
			public string PathSeparator {
				get { return _pathSeparator; }

				set {
					// The change hook fires only when the string differs from the stored one.
					if (_pathSeparator != value) {
						// Store new value
						_pathSeparator = value;
						OnPathSeparatorChanged();
					}
				}
			}

			[DefaultValue(typeof(Color), "Window")]
			public override Color BackColor {
				get { return base.BackColor; }
				set { base.BackColor = value; }
			}

			[Description("Specifies indentation between border and inside drawing")]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[Category("Border")]
			public IndentSettings BorderIndent {
				get { return _borderIndent; }
			}

			[Category("Border")]
			[Description("Indicates whether or not the tree control should have a border.")]
			[DefaultValue(typeof(TreeBorderStyle), "Theme")]
			public TreeBorderStyle BorderStyle {
				get { return _borderStyle; }

				set {
					if (_borderStyle != value) {
						// A temporary Graphics measures the new border before RecalculateBorder
						// runs and only the border area is invalidated, instead of the whole
						// control.
						_borderStyle = value;

						// Adjust for size of new border style
						using (Graphics g = CreateGraphics()) {
							CalculateBorder(g);
						}

						// Schedule a redraw when style has changed
						RecalculateBorder();
						InvalidateBorderArea();
					}
				}
			}

			[Category("Border")]
			[DefaultValue(typeof(Color), "WindowText")]
			[Description("The color used to draw the non-3D border styles.")]
			public Color BorderColor {
				get { return _borderColor; }

				set {
					if (_borderColor != value) {
						// Store new values
						_borderColor = value;

						// Schedule a redraw when color has changed
						OnBorderColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Browsable(false)]
			public System.Windows.Forms.Panel ContentPanel {
				get { return _contentPanel; }
			}

			[Description("Defines the width of lines.")]
			[Category("Lines and Boxes")]
			[DefaultValue(1)]
			public int LineWidth {
				get { return _lineWidth; }

				set {
					if (_lineWidth != value) {
						// Line settings clear the drawing cache before the repaint, so nothing
						// built from the old value is reused.
						_lineWidth = value;

						ResetDrawingCache();
						OnLineWidthChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Lines and Boxes")]
			[Description("Defines the color of lines.")]
			[DefaultValue(typeof(Color), "GrayText")]
			public Color LineColor {
				get { return _lineColor; }

				set {
					if (_lineColor != value) {
						_lineColor = value;

						ResetDrawingCache();
						OnLineColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the style used for lines.")]
			[Category("Lines and Boxes")]
			[DefaultValue(typeof(LinePattern), "Dot")]
			public LinePattern LineStyle {
				get { return _lineStyle; }

				set {
					if (_lineStyle != value) {
						_lineStyle = value;

						ResetDrawingCache();
						OnLineStyleChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines length used for drawing box.")]
			[Category("Lines and Boxes")]
			[DefaultValue(9)]
			public int BoxLength {
				get { return _boxLength; }

				set {
					if (_boxLength != value) {
						_boxLength = value;

						// The clamp runs after the equality check. Setting 0 when the value is
						// already 1 therefore still stores 0, clamps it back to 1, and raises the
						// change hook.
						if (_boxLength < 1)
							_boxLength = 1;

						OnBoxLengthChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(ThemeMode), "Themed")]
			[Category("Lines and Boxes")]
			[Description("Determines how Boxes are drawn.")]
			public ThemeMode BoxDrawing {
				get { return _boxDrawing; }

				set {
					if (_boxDrawing != value) {
						// Changing how boxes are drawn only needs a repaint, since sizes and
						// positions stay the same.
						_boxDrawing = value;

						OnBoxDrawingChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Lines and Boxes")]
			[Description("Should box be drawn when node has no children.")]
			[DefaultValue(false)]
			public bool ShowBoxWithoutChildren {
				get { return _showBoxWithoutChildren; }

				set {
					if (_showBoxWithoutChildren != value) {
						_showBoxWithoutChildren = value;

						OnShowBoxWithoutChildrenChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Lines and Boxes")]
			[Description("Defines the color of box signs.")]
			[DefaultValue(typeof(Color), "WindowText")]
			public Color BoxSignColor {
				get { return _boxSignColor; }

				set {
					if (_boxSignColor != value) {
						_boxSignColor = value;

						ResetDrawingCache();
						OnBoxSignColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Lines and Boxes")]
			[Description("Defines the color of box borders.")]
			[DefaultValue(typeof(Color), "GrayText")]
			public Color BoxBorderColor {
				get { return _boxBorderColor; }

				set {
					if (_boxBorderColor != value) {
						_boxBorderColor = value;

						ResetDrawingCache();
						OnBoxBorderColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "Window")]
			[Category("Lines and Boxes")]
			[Description("Defines the color of box borders.")]
			public Color BoxOuterColor {
				get { return _boxOuterColor; }

				set {
					if (_boxOuterColor != value) {
						_boxOuterColor = value;

						ResetDrawingCache();
						OnBoxOuterColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Lines and Boxes")]
			[Description("Determine when Boxes are displayed.")]
			[DefaultValue(typeof(VisibilityMode), "Everywhere")]
			public VisibilityMode BoxVisibility {
				get { return _boxVisibility; }

				set {
					if (_boxVisibility != value) {
						// Box and line visibility can change the layout, so these setters
						// invalidate the layout rather than only repainting.
						_boxVisibility = value;

						OnBoxVisibilityChanged();
						InvalidateLayout();
					}
				}
			}

			[DefaultValue(typeof(VisibilityMode), "Everywhere")]
			[Category("Lines and Boxes")]
			[Description("Determine when Lines are displayed.")]
			public VisibilityMode LineVisibility {
				get { return _lineVisibility; }

				set {
					if (_lineVisibility != value) {
						_lineVisibility = value;

						OnLineVisibilityChanged();
						InvalidateLayout();
					}
				}
			}

			[DefaultValue(19)]
			[Description("Defines the width of the lines column.")]
			[Category("Lines and Boxes")]
			public int LineColumnWidth {
				get { return _lineColumnWidth; }

				set {
					if (_lineColumnWidth != value) {
						// The lines column width affects where nodes are placed, so the layout is
						// rebuilt.
						_lineColumnWidth = value;

						OnLineColumnWidthChanged();
						InvalidateLayout();
					}
				}
			}

			[DefaultValue(typeof(CheckBoxStyle), "None")]
			[Description("Define the style of checkboxes.")]
			[Category("Check")]
			public CheckBoxStyle CheckStyle {
				get { return _checkStyle; }

				set {
					if (_checkStyle != value) {
						// The check style can change node width, so node sizes are invalidated
						// before the layout.
						_checkStyle = value;

						OnCheckBoxStyleChanged();
						InvalidateNodeSizes();
						InvalidateLayout();
					}
				}
			}

			[Category("Check")]
			[Description("Define size for drawing a checkbox.")]
			[DefaultValue(13)]
			public int CheckSize {
				get { return _checkSize; }

				set {
					if (_checkSize != value) {
						_checkSize = value;

						// Any value below 9 is raised to 9. Example: setting 5 stores 9, and the
						// change hook still fires.
						if (_checkSize < 9)
							_checkSize = 9;

						OnCheckSizeChanged();
						InvalidateNodeSizes();
						InvalidateLayout();
					}
				}
			}

			[Description("Pixel gap between start of node and start of check.")]
			[DefaultValue(1)]
			[Category("Check")]
			public int CheckLeftGap {
				get { return _checkLeftGap; }

				set {
					if (_checkLeftGap != value) {
						_checkLeftGap = value;

						// Negative gaps are raised to 0 after the value is stored.
						if (_checkLeftGap < 0)
							_checkLeftGap = 0;

						OnCheckLeftGapChanged();
						InvalidateNodeSizes();
						InvalidateLayout();
					}
				}
			}

			[DefaultValue(3)]
			[Description("Pixel gap between end of check and start of image.")]
			[Category("Check")]
			public int CheckRightGap {
				get { return _checkRightGap; }

				set {
					if (_checkRightGap != value) {
						_checkRightGap = value;

						// Negative gaps are raised to 0 after the value is stored, as with
						// CheckLeftGap.
						if (_checkRightGap < 0)
							_checkRightGap = 0;

						OnCheckRightGapChanged();
						InvalidateNodeSizes();
						InvalidateLayout();
					}
				}
			}

			[Category("Check")]
			[Description("Define how checkboxes are drawn.")]
			[DefaultValue(typeof(ThemeMode), "Themed")]
			public ThemeMode CheckDrawMode {
				get { return _checkDrawMode; }

				set {
					if (_checkDrawMode != value) {
						_checkDrawMode = value;

						OnCheckDrawModeChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Width of the check border.")]
			[DefaultValue(1)]
			[Category("Check")]
			public int CheckBorderWidth {
				get { return _checkBorderWidth; }

				set {
					if (_checkBorderWidth != value) {
						// The border width only triggers a repaint and does not reset the check
						// cache, unlike the check colour setters below.
						_checkBorderWidth = value;

						OnCheckBorderWidthChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Check")]
			[Description("Defines the color of check borders.")]
			[DefaultValue(typeof(Color), "ControlDarkDark")]
			public Color CheckBorderColor {
				get { return _checkBorderColor; }

				set {
					if (_checkBorderColor != value) {
						_checkBorderColor = value;

						// The check colour setters reset the check cache before repainting, so
						// check images drawn in the old colours are rebuilt.
						ResetCheckCache();
						OnCheckBorderColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Check")]
			[Description("Defines the color inside the check box.")]
			[DefaultValue(typeof(Color), "Window")]
			public Color CheckFillColor {
				get { return _checkFillColor; }

				set {
					if (_checkFillColor != value) {
						_checkFillColor = value;

						ResetCheckCache();
						OnCheckFillColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "Window")]
			[Description("Defines the color inside the check box when hot tracked.")]
			[Category("Check")]
			public Color CheckHotFillColor {
				get { return _checkHotFillColor; }

				set {
					if (_checkHotFillColor != value) {
						_checkHotFillColor = value;

						ResetCheckCache();
						OnCheckHotFillColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "ControlText")]
			[Category("Check")]
			[Description("Defines the ticked color inside the check box.")]
			public Color CheckMarkColor {
				get { return _checkMarkColor; }

				set {
					if (_checkMarkColor != value) {
						_checkMarkColor = value;

						ResetCheckCache();
						OnCheckMarkColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the ticked color inside the check box when hot tracking.")]
			[DefaultValue(typeof(Color), "ControlText")]
			[Category("Check")]
			public Color CheckMarkHotColor {
				get { return _checkMarkHotColor; }

				set {
					if (_checkMarkHotColor != value) {
						_checkMarkHotColor = value;

						ResetCheckCache();
						OnCheckMarkHotColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the mixed color inside the check box.")]
			[DefaultValue(typeof(Color), "ControlText")]
			[Category("Check")]
			public Color CheckMixedColor {
				get { return _checkMixedColor; }

				set {
					if (_checkMixedColor != value) {
						_checkMixedColor = value;

						ResetCheckCache();
						OnCheckMixedColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Check")]
			[Description("Defines the mixed color inside the check box when hot tracking.")]
			[DefaultValue(typeof(Color), "ControlText")]
			public Color CheckMixedHotColor {
				get { return _checkMixedHotColor; }

				set {
					if (_checkMixedHotColor != value) {
						_checkMixedHotColor = value;

						ResetCheckCache();
						OnCheckMixedHotColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Number of pixels to scroll when the mouse wheel is used.")]
			[Category("Scrolling")]
			[DefaultValue(10)]
			public int WheelScrollAmount {
				get { return _wheelScrollAmount; }

				// Stored without validation, change hook or refresh. The new value simply takes
				// effect the next time it is read.
				set { _wheelScrollAmount = value; }
			}

			[Category("Scrolling")]
			[DefaultValue(10)]
			[Description("Number of pixels to scroll when scrollbar button is used.")]
			public int ButtonScrollAmount {
				get { return _buttonScrollAmount; }

				// Stored without validation, change hook or refresh, like WheelScrollAmount.
				set { _buttonScrollAmount = value; }
			}

			[Description("Defines the vertical scrolling granularity.")]
			[Category("Scrolling")]
			[DefaultValue(typeof(ScrollUnit), "Node")]
			public ScrollUnit ScrollGranularity {
				get { return _scrollGranularity; }

				set {
					if (_scrollGranularity != value) {
						_scrollGranularity = value;
						// Both scroll offsets are reset to zero, so the view jumps to the top-left
						// whenever the granularity changes.
						_offset = Point.Empty;

						OnScrollGranularityChanged();
						InvalidateLayout();
					}
				}
			}
			
			[Description("Should horizontal scrolling be left unchanged when ensuring a node is displayed.")]
			[Category("Scrolling")]
			[DefaultValue(false)]
			public bool KeepHorizontalScroll {
				get { return _keepHorizontalScroll; }

				// TryScrollIntoView reads this flag, while SnapNodeIntoView does not.
				set { _keepHorizontalScroll = value; }
			}

			[Category("Scrolling")]
			[Description("Should vertical scrolling be left unchanged when ensuring a node is displayed.")]
			[DefaultValue(false)]
			public bool KeepVerticalScroll {
				get { return _keepVerticalScroll; }

				// TryScrollIntoView reads this flag, while SnapNodeIntoView does not.
				set { _keepVerticalScroll = value; }
			}

			[Description("Decide when the vertical scrollbar is shown.")]
			[DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded")]
			[Category("Scrolling")]
			public ScrollBarVisibility VerticalScrollBarMode {
				get { return _verticalScrollBarMode; }

				set {
					if (_verticalScrollBarMode != value) {
						// Save new value
						_verticalScrollBarMode = value;

						OnVerticalScrollBarModeChanged();
						// A change in scroll-bar mode can change the space available to nodes, so
						// the layout is invalidated.
						InvalidateLayout();
					}
				}
			}

			[Category("Scrolling")]
			[Description("Decide when the horizontal scrollbar is shown.")]
			[DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded")]
			public ScrollBarVisibility HorizontalScrollBarMode {
				get { return _horizontalScrollBarMode; }

				set {
					if (_horizontalScrollBarMode != value) {
						// Save new value
						_horizontalScrollBarMode = value;

						OnHorizontalScrollBarModeChanged();
						InvalidateLayout();
					}
				}
			}

			[Description("Should mouse wheel be used to scroll vertically.")]
			[DefaultValue(true)]
			[Category("Scrolling")]
			public bool MouseWheelScrolls {
				get { return _mouseWheelScrolls; }

				set {
					if (_mouseWheelScrolls != value) {
						// Save new value
						_mouseWheelScrolls = value;

						// Only the change hook runs. Nothing is redrawn or laid out again.
						OnMouseWheelScrollsChanged();
					}
				}
			}

			[Description("Can group level nodes be selected.")]
			[DefaultValue(true)]
			[Category("Group")]
			public bool GroupNodesSelectable {
				get { return _groupNodesSelectable; }

				set {
					if (_groupNodesSelectable != value) {
						// Save new value
						_groupNodesSelectable = value;

						// Only the change hook runs. Nodes that are already selected are left as
						// they are here.
						OnGroupNodesSelectableChanged();
					}
				}
			}

			[Category("Group")]
			[Description("Control how group text is rendered.")]
			[DefaultValue(typeof(System.Drawing.Text.TextRenderingHint), "AntiAlias")]
			public System.Drawing.Text.TextRenderingHint GroupTextRendering {
				get { return _groupTextRendering; }

				set {
					if (_groupTextRendering != value) {
						// Save new value
						_groupTextRendering = value;

						OnGroupTextRenderingChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the font for drawing group text.")]
			[Category("Group")]
			public System.Drawing.Font GroupFont {
				get { return _groupFont; }

				set {
					// This property has no DefaultValue attribute. A new font invalidates group
					// sizes, group text and node sizes, but does not call InvalidateLayout
					// directly.
					if (_groupFont != value) {
						_groupFont = value;

						OnGroupFontChanged();
						InvalidateGroupSizes();
						InvalidateGroupText();
						InvalidateNodeSizes();
					}
				}
			}

			[Description("Do group nodes enter editing after a delayed second click.")]
			[DefaultValue(false)]
			[Category("Group")]
			public bool DelayedGroupEdit {
				get { return _delayedGroupEdit; }

				set {
					if (_delayedGroupEdit != value) {
						// Save new value
						_delayedGroupEdit = value;

						OnDelayedGroupEditChanged();
					}
				}
			}

			[Category("Group")]
			[DefaultValue(false)]
			[Description("Should arrows be shown on the group nodes.")]
			public bool ShowGroupArrows {
				get { return _showGroupArrows; }

				set {
					if (_showGroupArrows != value) {
						// Save new value
						_showGroupArrows = value;

						// Arrows change group node measurements, so only node sizes are
						// invalidated.
						OnShowGroupArrowsChanged();
						InvalidateNodeSizes();
					}
				}
			}

			[Category("Group")]
			[DefaultValue(2)]
			[Description("Defines extra space on left of group children.")]
			public int GroupIndent {
				get { return _groupIndent; }

				set {
					if (_groupIndent != value) {
						// Save new value
						_groupIndent = value;

						OnGroupIndentChanged();
						// Spacing around group children moves nodes, so the layout is invalidated
						// rather than only repainting.
						InvalidateLayout();
					}
				}
			}

			[Category("Group")]
			[Description("Defines extra space at top of group children.")]
			[DefaultValue(5)]
			public int GroupTopSpacing {
				get { return _groupTopSpacing; }

				set {
					if (_groupTopSpacing != value) {
						// Save new value
						_groupTopSpacing = value;

						OnGroupTopSpacingChanged();
						InvalidateLayout();
					}
				}
			}

			[Category("Group")]
			[Description("Defines extra space at bottom of group children.")]
			[DefaultValue(5)]
			public int GroupBottomSpacing {
				get { return _groupBottomSpacing; }

				set {
					if (_groupBottomSpacing != value) {
						// Save new value
						_groupBottomSpacing = value;

						OnGroupBottomSpacingChanged();
						InvalidateLayout();
					}
				}
			}

			[Description("Defines how the groups are colored.")]
			[DefaultValue(typeof(GroupColorMode), "ControlProperties")]
			[Category("Group")]
			public GroupColorMode GroupColoring {
				get { return _groupColoring; }

				set {
					if (_groupColoring != value) {
						// The colouring mode and the group colour setters only repaint.
						_groupColoring = value;

						OnGroupColoringChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the group background color.")]
			[DefaultValue(typeof(Color), "ControlDark")]
			[Category("Group")]
			public Color GroupBackColor {
				get { return _groupBackColor; }

				set {
					if (_groupBackColor != value) {
						_groupBackColor = value;

						OnGroupBackColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "ControlText")]
			[Category("Group")]
			[Description("Defines the group foreground color.")]
			public Color GroupForeColor {
				get { return _groupForeColor; }

				set {
					if (_groupForeColor != value) {
						_groupForeColor = value;

						OnGroupForeColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "ControlText")]
			[Description("Defines the group line color.")]
			[Category("Group")]
			public Color GroupLineColor {
				get { return _groupLineColor; }

				set {
					if (_groupLineColor != value) {
						_groupLineColor = value;

						// Unlike the other group colours, the line colour resets the group cache
						// before repainting.
						ResetGroupCache();
						OnGroupLineColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the group background color when hot tracking.")]
			[DefaultValue(typeof(Color), "HotTrack")]
			[Category("Group")]
			public Color GroupHotBackColor {
				get { return _groupHotBackColor; }

				set {
					if (_groupHotBackColor != value) {
						// The hot and selected group colours only repaint and never touch a cache.
						_groupHotBackColor = value;

						OnGroupHotBackColorChanged();
						RefreshDrawing();
					}
				}
			}

			[DefaultValue(typeof(Color), "Highlight")]
			[Category("Group")]
			[Description("Defines the group background color when selected.")]
			public Color GroupSelectedBackColor {
				get { return _groupSelectedBackColor; }

				set {
					if (_groupSelectedBackColor != value) {
						_groupSelectedBackColor = value;

						OnGroupSelectedBackColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Group")]
			[Description("Defines the group background color when selected but without focus.")]
			[DefaultValue(typeof(Color), "Highlight")]
			public Color GroupSelectedInactiveBackColor {
				get { return _groupSelectedInactiveBackColor; }

				set {
					if (_groupSelectedInactiveBackColor != value) {
						_groupSelectedInactiveBackColor = value;

						OnGroupSelectedInactiveBackColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Description("Defines the group foreground color when hot tracking.")]
			[DefaultValue(typeof(Color), "HighlightText")]
			[Category("Group")]
			public Color GroupHotForeColor {
				get { return _groupHotForeColor; }

				set {
					if (_groupHotForeColor != value) {
						_groupHotForeColor = value;

						OnGroupHotForeColorChanged();
						RefreshDrawing();
					}
				}
			}

			[Category("Group")]
			[DefaultValue(typeof(Color), "HighlightText")]
			[Description("Defines the group foreground color when selected.")]
			public Color GroupSelectedForeColor {
				get { return _groupSelectedForeColor; }

				set {
					if (_groupSelectedForeColor != value) {
						_groupSelectedForeColor = value;

						OnGroupSelectedForeColorChanged();
						RefreshDrawing();
					}
				}
			}
		}
	}
