/*
 * Gives the node tree control its shared helpers: selection upkeep, cached drawing objects,
 * coordinate conversion, row hit-testing, timer and edit-box handlers, and keyboard focus moves.
 * Positions come from visibleNodes, the ordered list of shown nodes whose Context.Bounds are in
 * content coordinates. ToClient and ToContent map between that content space and the control by
 * way of viewport and scrollOffset. scrollOffset.Y is a pixel offset or an index into
 * visibleNodes, depending on ScrollGranularity. Pens, brushes, fonts and font heights are made on
 * first request and kept in fields until a Reset or Dispose method clears them, and OnThemeChanged
 * clears the pens and brushes so the getters rebuild them.
 */
namespace Ui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Microsoft.Win32;
	using Ui;
	using Ui.Rendering;
	using Ui.Win32;
	using CheckBoxState = System.Windows.Forms.VisualStyles.CheckBoxState;

	/// <summary>
	/// Custom tree view derived from Control class.
	/// </summary>
	public partial class NodeTreeControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Removes node from selectedNodes, raises RaiseNodeCollapsed for it and repaints its row,
		/// but only if it was selected. With recursive set, every descendant is deselected the same
		/// way. anchorNode is dropped when it is this node, so a later range selection cannot start
		/// from a deselected node.
		/// </summary>
		internal void DeselectNode(TreeNode2 node, bool recursive) {
			if (anchorNode == node) anchorNode = null;

			if (selectedNodes.ContainsKey(node)) {
				selectedNodes.Remove(node);
				RaiseNodeCollapsed(node);
				InvalidateNode(node);
			}
			if (recursive) {
				foreach (TreeNode2 child in node.Nodes) {
					DeselectNode(child, true);
				}
			}
		}

		/// <summary>
		/// Every selected row is invalidated before the dictionary is cleared, because once cleared
		/// the rows that need repainting are no longer known. anchorNode is not touched here.
		/// </summary>
		internal void ClearSelection() {
			if (selectedNodes.Count > 0) {
				foreach (TreeNode2 child in selectedNodes.Keys)
					InvalidateNode(child);
				selectedNodes.Clear();
			}
		}
		internal void InvalidateSelection() {
			if (selectedNodes.Count > 0) {
				foreach (TreeNode2 child in selectedNodes.Keys)
					InvalidateNode(child);
			}
		}
		/// <summary>
		/// Focus only needs moving on a collapse, because collapsing can hide the focused
		/// descendant; expanding never hides it.
		/// </summary>
		internal void NodeExpansionChanged(TreeNode2 node) {
			if (!node.Expanded) KeepFocusAfterCollapse();
			UpdateView();
		}

		/// <summary>
		/// Only a node that became hidden can take focus away with it; select is passed through so
		/// the node that takes the focus can also be selected.
		/// </summary>
		internal void NodeVisibilityChanged(TreeNode2 node, bool select) {
			if (!node.Visible) KeepFocusAfterHide(select); 
			UpdateView();
		}

		internal void NodesHidden(bool select) {
			KeepFocusAfterHide(select);
		}

		/// <summary>
		/// Unlike the visibility and expansion handlers, this requests a repaint instead of calling
		/// UpdateView.
		/// </summary>
		internal void NodeRemoved(bool select) {
			KeepFocusAfterRemove(select);
			RequestRepaint();
		}

		/// <summary>
		/// The MessageIcon value is used directly as the index into the indicatorImages list, so
		/// the enum order must match the image order.
		/// </summary>
		internal System.Drawing.Image GetIndicatorImage(MessageIcon indicator) {
			return indicatorImages.Images[(int)indicator];
		}

		/// <summary>
		/// (-1, -1) lies outside any client area and stands for "mouse not over the control".
		/// </summary>
		internal void ResetMouseLocation() {
			MouseLocation = new Point(-1, -1);
		}

		/// <summary>
		/// -1 marks the cache as empty; ResetFontHeight sets it back so the next call reads
		/// Font.Height again after a font change.
		/// </summary>
		internal int GetFontHeight() {
			if (fontHeight == -1) fontHeight = Font.Height;
			return fontHeight;
		}

		internal int GetGroupFontHeight() {
			if (groupFontHeight == -1) groupFontHeight = GroupFont.Height;
			return groupFontHeight;
		}

		/// <summary>
		/// Derived from the current Font with bold and italic styles. It is cached until
		/// DisposeEmphasisFont clears it, so a font change needs that call as well.
		/// </summary>
		internal System.Drawing.Font GetEmphasisFont() {
			if (emphasisFont == null) emphasisFont = new System.Drawing.Font(this.Font, FontStyle.Bold|FontStyle.Italic);
			return emphasisFont;
		}
		internal System.Drawing.Font GetGroupEmphasisFont() {
			if (groupEmphasisFont == null) groupEmphasisFont = new System.Drawing.Font(GroupFont, FontStyle.Bold|FontStyle.Italic);
			return groupEmphasisFont;
		}

		internal void ResetFontHeight() {
			fontHeight = -1;
		}

		internal void ResetGroupFontHeight() {
			groupFontHeight = -1;
		}

		/// <summary>
		/// Disposes the cached font and nulls the field, so the next GetEmphasisFont builds a fresh
		/// one from the current Font.
		/// </summary>
		internal void DisposeEmphasisFont() {
			if (emphasisFont != null) {
				emphasisFont.Dispose();
				emphasisFont = null;
			}
		}

		internal void DisposeGroupEmphasisFont() {
			if (groupEmphasisFont != null) {
				groupEmphasisFont.Dispose();
				groupEmphasisFont = null;
			}
		}

		/// <summary>
		/// Built once from LineColor and LineWidth; only Dot and Dash set a dash style, and every
		/// other LineStyle leaves the pen solid. Later changes to those properties do not reach the
		/// cached pen until the field is cleared.
		/// </summary>
		internal System.Drawing.Pen GetLinePen() {
			if (lightPen == null) {
				lightPen = new Pen(LineColor, (float)this.LineWidth);
				switch (this.LineStyle) {
					case LineStyle.Dot:  lightPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot; break;
					case LineStyle.Dash: lightPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash; break;
				}
			}
			return lightPen;
		}

		internal System.Drawing.Pen GetGlyphPen() {
			if (darkPen == null) darkPen = new Pen(BoxSignColor, 1);
			return darkPen;
		}

		internal System.Drawing.Pen GetBoxBorderPen() {
			if (hotPen == null) hotPen = new Pen(BoxBorderColor, 1);
			return hotPen;
		}

		internal System.Drawing.Brush GetBoxFillBrush() {
			if (hotBrush == null) hotBrush = new SolidBrush(BoxFillColor);
			return hotBrush;
		}
        
		internal System.Drawing.Pen GetCheckTickPen() {
			if (selectionPen == null) selectionPen = new Pen(CheckTickColor, 1);
			return selectionPen;
		}

		internal System.Drawing.Brush GetCheckTickBrush() {
			if (selectionBrush == null) selectionBrush = new SolidBrush(CheckTickColor);
			return selectionBrush;
		}

		internal System.Drawing.Pen GetCheckHotTickPen() {
			if (dropPen == null) dropPen = new Pen(CheckHotTickColor, 1);
			return dropPen;
		}

		internal System.Drawing.Brush GetCheckHotTickBrush() {
			if (lineBrush == null) lineBrush = new SolidBrush(CheckHotTickColor);
			return lineBrush;
		}

		internal System.Drawing.Brush GetCheckBorderBrush() {
			if (textBrush == null) textBrush = new SolidBrush(CheckBorderColor);
			return textBrush;
		}
        
		internal System.Drawing.Brush GetCheckFillBrush() {
			if (hoverBrush == null) hoverBrush = new SolidBrush(CheckFillColor);
			return hoverBrush;
		}

		internal System.Drawing.Brush GetCheckHotFillBrush() {
			if (disabledBrush == null) disabledBrush = new SolidBrush(CheckHotFillColor);
			return disabledBrush;
		}

		internal System.Drawing.Brush GetCheckMixedBrush() {
			if (backgroundBrush == null) backgroundBrush = new SolidBrush(CheckMixedColor);
			return backgroundBrush;
		}

		internal System.Drawing.Brush GetCheckHotMixedBrush() {
			if (highlightBrush == null) highlightBrush = new SolidBrush(CheckHotMixedColor);
			return highlightBrush;
		}

		internal System.Drawing.Pen GetBorderPen() {
			if (guidePen == null) guidePen = new Pen(GroupLineColor);
			return guidePen;
		}

		internal System.Drawing.Pen GetImageBoxPen() {
			if (linePen == null) linePen = new Pen(ImageBoxLineColor);
			return linePen;
		}

		internal System.Drawing.Brush GetImageBoxBrush() {
			if (guideBrush == null) guideBrush = new SolidBrush(ImageBoxColumnBackColor);
			return guideBrush;
		}

		public System.Drawing.Brush GetHotBackBrush() {
			if (arrowBrush == null) arrowBrush = new SolidBrush(HotBackColor);
			return arrowBrush;
		}

		public System.Drawing.Brush GetSelectedBackBrush() {
			if (arrowHoverBrush == null) arrowHoverBrush = new SolidBrush(SelectedBackColor);
			return arrowHoverBrush;
		}

		public System.Drawing.Brush GetInactiveSelectedBackBrush() {
			if (arrowPressedBrush == null) arrowPressedBrush = new SolidBrush(SelectedInactiveBackColor);
			return arrowPressedBrush;
		}


		/// <summary>
		/// Soft and Bright keep baseColor as the dark side, while Normal, Deep and Strong darken
		/// it. Light is used for Soft, Normal and Deep, and LightLight for Bright and Strong. Any
		/// other BevelStyle leaves both ref colors as the caller passed them.
		/// </summary>
		internal void GetBevelColors(BevelStyle style, Color baseColor, ref Color lightColor, ref Color darkColor) {
			switch (style) {
				case BevelStyle.Soft:
					lightColor = ControlPaint.Light(baseColor); 
					darkColor = baseColor;
					break;
				case BevelStyle.Normal:
					lightColor = ControlPaint.Light(baseColor);
					darkColor = ControlPaint.Dark(baseColor);
					break;
				case BevelStyle.Deep:
					lightColor = ControlPaint.Light(baseColor);
					darkColor = ControlPaint.DarkDark(baseColor);
					break;
				case BevelStyle.Bright:
					lightColor = ControlPaint.LightLight(baseColor); 
					darkColor = baseColor;
					break;
				case BevelStyle.Strong:
					lightColor = ControlPaint.LightLight(baseColor);
					darkColor = ControlPaint.DarkDark(baseColor);
					break;
			}
		}

		/// <summary>
		/// Nothing is drawn when themes are off. bounds arrive in content coordinates and are
		/// converted with ToClient, and part 2 of the theme renderer is drawn in the Open or Closed
		/// state.
		/// </summary>
		internal void DrawExpander(System.Drawing.Graphics g, Rectangle bounds, bool expanded) {
			if (ThemesEnabled) {
				bounds = ToClient(bounds);
				ExpanderState s = expanded? ExpanderState.Open: ExpanderState.Closed;
				themeRenderer.DrawThemeBackground(g, bounds, 2, (int)s);
			}
		}

		/// <summary>
		/// Any style other than CheckBox is drawn as a radio button. Checked and Indeterminate map
		/// to their hot or normal theme states, and every other CheckState falls to the unchecked
		/// states. Like DrawExpander, this draws nothing when themes are off.
		/// </summary>
		internal void DrawCheckBox(System.Drawing.Graphics g, Rectangle bounds, CheckState state, CheckBoxStyle style, bool hot) {
			if (ThemesEnabled) {
				bounds = ToClient(bounds);
				CheckBoxPart part;
				if (style == CheckBoxStyle.CheckBox) {
					part = CheckBoxPart.CheckBox;
				} else {
					part = CheckBoxPart.RadioButton;
				}
				CheckBoxState s;
				switch (state) {
					case CheckState.Checked:       s = hot? CheckBoxState.CheckedHot: CheckBoxState.CheckedNormal; break;
					case CheckState.Indeterminate: s = hot? CheckBoxState.MixedHot: CheckBoxState.MixedNormal; break;
					default:                       s = hot? CheckBoxState.UncheckedHot: CheckBoxState.UncheckedNormal; break;
				}
				checkBoxRenderer.DrawThemeBackground(g, bounds, (int)part, (int)s);
			}
		}

		/// <summary>
		/// Compares by reference against the first entry of visibleNodes; an empty list gives false
		/// rather than an error.
		/// </summary>
		internal bool IsFirstVisibleNode(TreeNode2 node) {
			if (visibleNodes.Count == 0) return false;
			return visibleNodes[0] as TreeNode2 == node;
		}

		internal bool IsLastVisibleNode(TreeNode2 node) {
			if (visibleNodes.Count == 0) return false;
			return visibleNodes[visibleNodes.Count-1] as TreeNode2 == node;
		}

		/// <summary>
		/// Walks only the ancestors: the node counts as shown when every parent is visible and
		/// expanded, and its own Visible flag is not checked. A root-level node is always shown,
		/// and null is not.
		/// </summary>
		internal bool IsNodeShown(TreeNode2 node) {
			if (node == null) return false;
			while (true) {
				node = node.Parent;
				if (node != null) {
					if (!node.Visible|| !node.Expanded) return false;
				} else {
					break;
				}
			}
			return true;
		}
        
		/// <summary>
		/// In Pixel mode scrollOffset holds pixels. In Node mode scrollOffset.Y is the index of the
		/// top node, and that node's Bounds.Top gives the pixel amount. Example in Pixel mode:
		/// viewport (2, 3), scrollOffset (10, 40), content point (5, 100) becomes (5+2-10,
		/// 100+3-40) = (-3, 63). With no visible nodes in Node mode, only the viewport shift
		/// applies.
		/// </summary>
		internal System.Drawing.Point ToClient(System.Drawing.Point point) {
			point.Offset(viewport.X, viewport.Y);
			if (this.ScrollGranularity == ScrollUnit.Pixel) {
				point.Offset(-scrollOffset.X, -scrollOffset.Y);
			} else if (visibleNodes.Count > 0) {
				TreeNode2 firstNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				point.Offset(-scrollOffset.X, -firstNode.Context.Bounds.Top);
			}
			return point;
		}

		/// <summary>
		/// Exact inverse of ToClient: the scroll shift is undone first, then the viewport shift. In
		/// the Pixel example, (-3, 63) becomes (7, 103) and then (5, 100).
		/// </summary>
		internal System.Drawing.Point ToContent(System.Drawing.Point point) {
			if (this.ScrollGranularity == ScrollUnit.Pixel) {
				point.Offset(scrollOffset.X, scrollOffset.Y);
			} else if (visibleNodes.Count > 0) {
				TreeNode2 firstNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				point.Offset(scrollOffset.X, firstNode.Context.Bounds.Top);
			}
			point.Offset(-viewport.X, -viewport.Y);
			return point;
		}

		internal System.Drawing.Rectangle ToClient(System.Drawing.Rectangle rect) {
			rect.Offset(viewport.X, viewport.Y);
			if (this.ScrollGranularity == ScrollUnit.Pixel) {
				rect.Offset(-scrollOffset.X, -scrollOffset.Y);
			} else if (visibleNodes.Count > 0) {
				TreeNode2 firstNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				rect.Offset(-scrollOffset.X, -firstNode.Context.Bounds.Top);
			}
			return rect;
		}

		internal System.Drawing.Rectangle ToContent(System.Drawing.Rectangle rect) {
			if (this.ScrollGranularity == ScrollUnit.Pixel) {
				rect.Offset(scrollOffset.X, scrollOffset.Y);
			} else if (visibleNodes.Count > 0) {
				TreeNode2 firstNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				rect.Offset(scrollOffset.X, firstNode.Context.Bounds.Top);
			}
			rect.Offset(-viewport.X, -viewport.Y);
			return rect;
		}

		/// <summary>
		/// GetNodeAtY finds the row, then the X test rejects points left or right of the node's own
		/// bounds. Both edges count as inside.
		/// </summary>
		internal TreeNode2 HitTestNode(System.Drawing.Point location) {
			TreeNode2 result = GetNodeAtY(location.Y);
			if (result != null) {
				Point contentPoint = ToContent(location);
				if (contentPoint.X < result.Context.Bounds.Left || contentPoint.X > result.Context.Bounds.Right) 
					result = null;
			}
			return result;
		}

		/// <summary>
		/// Binary search for the first visible node whose Bounds.Bottom is at or below y, which
		/// needs visibleNodes ordered by position. It returns 0 for an empty list and -1 above the
		/// first node or below the last. Example: bottoms 20, 40 and 60 with y = 35 narrow to index
		/// 1. A y inside the spacing between two nodes yields the lower node, which is why
		/// GetNodeAtY also checks Top.
		/// </summary>
		internal int FindNodeIndexAt(int y) {
			if (visibleNodes.Count == 0) return 0;
			if (y < (visibleNodes[0] as TreeNode2).Context.Bounds.Top) return -1;

			int low = 0;
			int high = visibleNodes.Count - 1;
			int mid, bottom;

			while (true) {
				mid = low+(high-low)/2;
				bottom = (visibleNodes[mid] as TreeNode2).Context.Bounds.Bottom;
				if (low == high) {
					if (bottom < y) return -1;
					return high;
				}
				if (bottom < y) {
					low = mid + 1;
				} else {
					high = mid;
				}
			}
		}

		/// <summary>
		/// -1 means the node is not currently in visibleNodes, for example because an ancestor is
		/// collapsed.
		/// </summary>
		internal int GetVisibleIndex(TreeNode2 node) {
			return visibleNodes.IndexOf(node);
		}

		internal int GetNodeIndex(TreeNode2 node) {
			return GetVisibleIndex(node);
		}

		/// <summary>
		/// ViewToClient, ToDisplayRectangle and ToClientRectangle forward to ToClient, and
		/// OffsetPoint and ClientToView forward to ToContent. A change to those two conversions
		/// therefore reaches every one of these callers.
		/// </summary>
		internal System.Drawing.Point ViewToClient(System.Drawing.Point point) {
			return ToClient(point);
		}

		internal System.Drawing.Rectangle ViewToClient(System.Drawing.Rectangle rect) {
			return ToClient(rect);
		}

		internal System.Drawing.Rectangle ToDisplayRectangle(System.Drawing.Rectangle rect) {
			return ToClient(rect);
		}

		internal System.Drawing.Rectangle ToClientRectangle(System.Drawing.Rectangle rect) {
			return ToClient(rect);
		}

		internal System.Drawing.Point OffsetPoint(System.Drawing.Point point) {
			return ToContent(point);
		}

		internal System.Drawing.Brush GetCheckBoxBrush() {
			return GetCheckFillBrush();
		}

		internal void RemoveFromSelection(TreeNode2 node, bool recursive) {
			DeselectNode(node, recursive);
		}

		internal void RedrawNode(TreeNode2 node, bool itemOnly) {
			InvalidateNode(node, itemOnly);
		}

		/// <summary>
		/// The size of one indicator image.
		/// </summary>
		internal Size IndicatorSize {
			get { return indicatorImages.ImageSize; }
		}

		internal System.Drawing.Point ClientToView(System.Drawing.Point point) {
			return ToContent(point);
		}

		internal System.Drawing.Rectangle ClientToView(System.Drawing.Rectangle rect) {
			return ToContent(rect);
		}

		/// <summary>
		/// Client Y values outside clientBounds give null before any search. Requiring the point to
		/// lie between the found node's Top and Bottom also gives null in the ItemSpacing gap
		/// between rows.
		/// </summary>
		internal TreeNode2 GetNodeAtY(int Y) {
			if (Y < clientBounds.Top || Y > clientBounds.Bottom) return null;

			Point contentPoint = ToContent(new Point(0,Y));
			int idx = FindNodeIndexAt(contentPoint.Y);
			if (idx < 0 || idx >= visibleNodes.Count) {
				return null;
			}

			TreeNode2 result = visibleNodes[idx] as TreeNode2;
			if (contentPoint.Y >= result.Context.Bounds.Top && contentPoint.Y <= result.Context.Bounds.Bottom)
			return result;
			return null;
		}
		/// <summary>
		/// Marks the index stale and lets UpdateView rebuild it.
		/// </summary>
		public void RebuildIndex() {
			indexDirty = true;
			UpdateView();
		}

		public TreeNode2 HoverNode {
			get {
				// A mouseOverArea of 0 means the pointer is over no part of a node, so
				// mouseOverNode is ignored then.
				if (mouseOverArea == 0) return null;
				return mouseOverNode;
			}
		}

		internal int CachedNodeCount {
			get { return selectedNodes.Count; }
		}

		public TreeNode2 EditingNode {
			get { return editingNode; }
		}

		/// <summary>
		/// A fixed 13 by 13 pixel box, independent of theme part sizes.
		/// </summary>
		internal System.Drawing.Size CheckBoxSize {
			get {return new System.Drawing.Size(13,13); }
		}

		internal Rectangle DrawRectangle {
			get { return viewport; }
		}
		internal System.Drawing.Rectangle VisibleBounds {
			get { return clientBounds; }
		}

		public TreeNode2 FocusedNode {
			get { return hoverNode; }
		}
		internal TreeNode2 ContextNode {
			get { return tooltipNode; }
		}
		public System.Drawing.Point MouseLocation {
			get { return mouseLocation; }
			set { mouseLocation = value; }
		}
		internal bool ThemesEnabled {
			// Both renderers must report themes on; otherwise the theme drawing methods draw
			// nothing.
			get { return themeRenderer.ThemesEnabled && checkBoxRenderer.ThemesEnabled; }
		}
		internal ColorScheme ColorScheme {
			get { return colorScheme; }
		}
		internal System.Drawing.Size ThemePartSize {
			get { return themePartSize; }
		}

#region	Event Processing
		/// <summary>
		/// The timer is stopped first, so each hover notifies the observer once.
		/// </summary>
		private void OnHoverTimerTick(object sender, EventArgs e) {
			hoverTimer.Stop();
			
			if (mouseOverNode != null) {
				mouseOverNode.Observer.OnNodeHover(this, mouseOverNode);
			}
		}

		/// <summary>
		/// Upward scrolling stops the timer at the top and clamps at 0. The step is
		/// ScrollButtonAmount pixels in Pixel mode or one node in Node mode. Downward scrolling has
		/// no limit in this handler.
		/// </summary>
		private void OnAutoScrollTimerTick(object sender, EventArgs e) {
			if (autoScrollUp) {
				if (scrollOffset.Y == 0) {
					autoScrollTimer.Stop();
					return;
				}
				if (this.ScrollGranularity == ScrollUnit.Pixel)
					scrollOffset.Y -= ScrollButtonAmount;
				else 
					scrollOffset.Y -= 1;

				scrollOffset.Y = Math.Max(0, scrollOffset.Y);
			} else {
				if (this.ScrollGranularity == ScrollUnit.Pixel)
					scrollOffset.Y += ScrollButtonAmount;
				else 
					scrollOffset.Y += 1;
			}
			UpdateView();
		}
		
		/// <summary>
		/// The delayed click reaches the observer only when exactly one node is selected and it is
		/// the clicked node. clickedNode is cleared in every case, so a tick never fires twice for
		/// one click.
		/// </summary>
		private void OnClickTimerTick(object sender, EventArgs e) {
			clickTimer.Stop();
			if (clickedNode != null) {
				if (CachedNodeCount == 1 && clickedNode.IsSelected) {
					clickedNode.NotifyObserverClick();
				}
				clickedNode = null;
			}
		}

		/// <summary>
		/// Each Office group color mode and its Group variant share one popup style, and every
		/// other mode uses Button2. A new popup is made each time and shown 24 pixels below the
		/// cursor in screen coordinates, with the text taken from ContextNode.
		/// </summary>
		private void OnTooltipTimerTick(object sender, EventArgs e) {
			tooltipTimer.Stop();

			VisualStyle style;
			switch (this.GroupColorMode) {
				case ContextMenuKind.Office2003:
				case ContextMenuKind.Office2003Group:
					style = VisualStyle.MenuItem;
					break;
				case ContextMenuKind.Office2007Blue:
				case ContextMenuKind.Office2007BlueGroup:
					style = VisualStyle.Office2007Blue;
					break;
				case ContextMenuKind.Office2007Silver:
				case ContextMenuKind.Office2007SilverGroup:
					style = VisualStyle.Office2007Silver;
					break;
				case ContextMenuKind.Office2007Black:
				case ContextMenuKind.Office2007BlackGroup:
					style = VisualStyle.Office2007Black;
					break;
				default:
					style = VisualStyle.Button2;
					break;
			}

			tooltip = new ContextPopup(style);
			tooltip.TipText = ContextNode.ToolTipText;
			tooltip.ShowAt(new Point(Control.MousePosition.X, Control.MousePosition.Y+24)); 
		}

		/// <summary>
		/// Leaving the box ends the edit with false, the same as Return; only Escape passes true.
		/// </summary>
		private void OnEditBoxLeave(object sender, EventArgs e) {
			EndInlineEdit(false);
		}

		private void OnEditBoxKeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Escape) {
				EndInlineEdit(true);
			}
			if (e.KeyCode == Keys.Return) {
				EndInlineEdit(false);
			}
		}
		/// <summary>
		/// The measured width includes one extra "W" as slack, is never less than the width of
		/// "01234", and adds two border widths. It is then trimmed so the box ends at
		/// clientBounds.Right. Example: text 30, minimum 40, border 1 gives 42; at X = 100 with
		/// Right = 130, the width becomes 30. Position and height stay unchanged.
		/// </summary>
		private void OnEditBoxTextChanged(object sender, EventArgs e) {
			using (Graphics g = editBox.CreateGraphics()) {
				SizeF textSize = g.MeasureString(editBox.Text + "W", editBox.Font);
				SizeF minSize = g.MeasureString("01234", editBox.Font);
				if (minSize.Width > textSize.Width) textSize.Width = minSize.Width;
				Rectangle bounds = new Rectangle(editBox.Location, editBox.Size);
				bounds.Width =(int) textSize.Width + SystemInformation.BorderSize.Width*2;
				if (bounds.Right > clientBounds.Right) bounds.Width -=(bounds.Right - clientBounds.Right);
				editBox.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}

		/// <summary>
		/// Any open inline edit is ended with false before repainting at the new vertical offset.
		/// </summary>
		private void OnVerticalScroll(object sender, EventArgs e) { 
			scrollOffset.Y = verticalScrollBar.Value;
			if (EditingNode != null)
				EndInlineEdit(false);
			Refresh();
		}
		private void OnHorizontalScroll(object sender, EventArgs e) { 
			scrollOffset.X = horizontalScrollBar.Value;
			if (EditingNode != null)
				EndInlineEdit(false);
			Refresh();
		}
		private void OnLayoutInvalidated(object sender, EventArgs e) { 
			ResetLayout();
		}
		/// <summary>
		/// A system preference change can alter system colors, so the color scheme is rebuilt
		/// before the repaint.
		/// </summary>
		private void OnUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e) {
			colorScheme.Reset();
			RequestRepaint(); 

		}

		/// <summary>
		/// The border is reapplied and the theme part size is refreshed while a Graphics is open;
		/// with themes off, the previous part size is kept. The cached pens and brushes are then
		/// disposed so the getters rebuild them with the new theme, and layout is reset before the
		/// view update.
		/// </summary>
		private void OnThemeChanged(object sender, EventArgs e) { 
			using (Graphics g = this.CreateGraphics()) {
				this.ApplyBorderStyle(g);
				if (ThemesEnabled)
					themePartSize = themeRenderer.GetThemePartSize(g, 2, 1, ThemeClass.TrueSize);
			}

			DisposeCorePens();
			DisposeNodePens();
			DisposeGuidePens();
			DisposeArrowBrushes();
			ResetLayout();
			UpdateView();
		}

#endregion

#region	Theme handling
		/// <summary>
		/// Returns each listed property to its default, resetting the font last.
		/// </summary>
		private void ResetStyle() {
			ResetPrimaryViewController();
			ResetCurrentNode();
			ResetPathSeparator();
			this.ResetBackColor();
			ResetLayoutParts();
			ResetBorderStyle();
			ResetForeColor();
			ResetIndent();
			ResetLineColor();
			ResetLineStyle();
			ResetItemSpacing();
			ResetAlignment();
			ResetAllowDrag();
			ResetSelectionColor();
			ResetDisabledColor();
			ResetHotAlignment();
			ResetGridBackColor();
			ResetDropBackColor();
			ResetHoverAlignment();
			ResetScrollBars();
			ResetTextPadding();
			ResetCornerRadius();
			ResetMaxLines();
			ResetRowCount();
			ResetButtonAlignment();
			ResetButtonStyle();
			ResetHeaderBackColor();
			ResetFooterBackColor();
			ResetTitleForeColor();
			ResetSubtitleForeColor();
			ResetCaptionForeColor();
			ResetBadgeForeColor();
			ResetTopMargin();
			ResetBottomMargin();
			ResetUnitKind();
			ResetAutoSize();
			ResetWordWrap();
			ResetStartMode();
			ResetEndMode();
			ResetDoubleBuffered();
			ResetShowLines();
			ResetTextQuality();
			ResetMenuFont();
			ResetShowIcons();
			ResetShowMarkers();
			ResetColumnSpacing();
			ResetRowSpacing();
			ResetPaddingWidth();
			ResetLayoutKind();
			ResetSeparatorColor();
			ResetSeparatorTextColor();
			ResetSecondaryTextColor();
			ResetHotTrackColor();
			ResetSelectedBackColor();
			ResetFocusRectangle();
			ResetSelectedBorderColor();
			ResetSelectedTextColor();
			ResetSelectedHoverTextColor();
			ResetAnimated();
			ResetInfoTextColor();
			ResetInfoBackColor();
			ResetTipBackColor();
			ResetControlBackColor();
			ResetSelectable();
			ResetDefaultAlignment();
			ResetDefaultMode();
			ResetImageLayout();
			ResetHeaderFontStyle();
			ResetHeaderVisible();
			ResetFooterFontStyle();
			ResetFooterVisible();
			ResetTitleAlignment();
			ResetTitleMode();
			ResetTitleVisible();
			ResetGutterWidth();
			ResetGutterHeight();
			ResetWrapContent();
			ResetPrimaryAction();
			ResetSecondaryAction();
			ResetBorderVisible();
			ResetEnabledState();
			ResetExpandable();
			ResetCollapsible();
			ResetSortable();
			ResetFilterable();
			ResetItemHeight();
			ResetMaxItems();
			ResetSelectionMode();
			ResetDefaultSelection();
			ResetMultiSelect();
			ResetAutoExpand();
			ResetHorizontalScroll();
			ResetVerticalScroll();
			ResetSmoothScroll();
			ResetLoop();
			ResetAutoRepeat();
			ResetTabStop();
			ResetHotKey();
			ResetReadOnly();
			ResetGroupMode();
			ResetDelay();
			ResetRowHeight();
			ResetMaxWidth();
			ResetImageList();
			ResetImageIndex();
			this.ResetFont();
		}

#endregion
#region	Selection

		/// <summary>
		/// GetNodePath gives child indexes from the root down, and -1 ends it early. The walk stops
		/// at the first hidden node or collapsed ancestor, leaving the deepest node still shown.
		/// Example: focus at path [1, 0, 2] with root node 1 collapsed moves focus to root node 1.
		/// If nothing qualifies, the first root node takes focus.
		/// </summary>
		private void KeepFocusAfterCollapse() {
			if (focusedNode != null) {
				int[] path = GetNodePath(focusedNode);
				TreeNode2 target = null;
				BookmarkNodeCollection nodes = Nodes;

				TreeNode2 current;
				foreach (int index in path) {
					if (index == -1) break;

					current = nodes[index];
					if (!current.Visible) break;

					target = current;
					if (!target.Expanded) break;
					nodes = target.Nodes;
				}
				if (target != null){
					if(target != focusedNode)
						SetFocusedNode(target);
				}
				else {
					TreeNode2 first = Nodes.FirstNode();
					if (first != null) SetFocusedNode(first);
				}
			}
		}

		/// <summary>
		/// At the first hidden or detached node on the path, the next usable sibling after it is
		/// taken, or failing that the nearest one before it. If neither exists, target stays at the
		/// parent found one level up. With no target at all, the first root node gets focus, or the
		/// next visible node if that one is detached. With select set, the new node is selected
		/// before it is focused.
		/// </summary>
		private void KeepFocusAfterHide(bool select) {
			if (focusedNode != null) {
				if (Nodes.Count == 0) {
					this.focusedNode = null;
					return;
				}

				int[] path = GetNodePath(focusedNode);
				TreeNode2 target = null;
				BookmarkNodeCollection nodes = Nodes;

				foreach (int index in path) {
					if (index == -1) break;
					TreeNode2 current = nodes[index];

					if (current.Visible && !current.IsDetached) {
						target = current;
						if (!target.Expanded) break;

						nodes = target.Nodes;
					} else {
						bool found = false;
						int i;
						for (i = index + 1; i < nodes.Count; i++) {
							if (nodes[i].Visible && !nodes[i].IsDetached) {
								target = nodes[i];
								found = true;
								break;
							}
						}
						if (found) break;

						for (i = index - 1; i >= 0; i--) {
							if (nodes[i].Visible && !nodes[i].IsDetached) {
								target = nodes[i];
								break;
							}
						}
						break;
					}
				}

				if (target != null){
					if(target != focusedNode) {
						if (select) ApplySelection(target);
						SetFocusedNode(target);
					}
				} else {
					TreeNode2 first = Nodes.FirstNode();
					if (first != null) {
						if (first.IsDetached)
							first = first.NextVisibleNode;
						if (first != null) {
							if (select) ApplySelection(first);
							SetFocusedNode(first);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches KeepFocusAfterHide except in two ways. The forward search starts at index
		/// itself, so a node now sitting in that slot is tried first. A -1 in the path clears the
		/// focus and falls back to the first root node.
		/// </summary>
		private void KeepFocusAfterRemove(bool select) {
			if (this.focusedNode != null) {
				if (Nodes.Count == 0) {
					this.focusedNode = null;
					return;
				}

				int[] path = GetNodePath(focusedNode);
				TreeNode2 target = null;
				BookmarkNodeCollection nodes = Nodes;

				foreach (int index in path) {
					if (index == -1) {
						focusedNode = null;
						target = null;
						break;
					}

					TreeNode2 current = nodes[index];
					if (current.Visible && !current.IsDetached) {
						target = current;
						if (!target.Expanded) break;

						nodes = target.Nodes;
					} else {
						bool found = false;
						int i;
						for (i = index; i < nodes.Count; i++) {
							if (nodes[i].Visible && !nodes[i].IsDetached) {
								target = nodes[i];
								found = true;
								break;
							}
						}
						if (found) break;

						for (i = index - 1; i >= 0; i--) {
							if (nodes[i].Visible && !nodes[i].IsDetached) {
								target = nodes[i];
								break;
							}
						}
						break;
					}
				}

				if (target != null){
					if(target != focusedNode) {
						if (select) ApplySelection(target);
						SetFocusedNode(target);
					}
				} else {
					TreeNode2 first = Nodes.FirstNode();
					if (first != null) {
						if (first.IsDetached)
							first = first.NextVisibleNode;
						if (first != null) {
							if (select) ApplySelection(first);
							SetFocusedNode(first);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks from node up to the root. A hidden node, including node itself, is shown only if
		/// makeVisible is set, and a collapsed ancestor is expanded only if expandParents is set;
		/// otherwise false is returned. Changes made before such a return are kept. With both flags
		/// off, true is returned without any check. After a change, layout is marked stale and
		/// PaintContent runs at once on a control Graphics before the repaint is requested.
		/// </summary>
		private bool CheckEnsureVisiblePreConditions(TreeNode2 node, bool expandParents, bool makeVisible) {
			if (expandParents || makeVisible) {
				TreeNode2 current = node;
				bool changed = false;
				while (true) {
					if (!current.Visible) {
						if (!makeVisible)	return false;
						current.Visible = true;
						changed = true;
					}
					if (!current.Expanded && current != node) {
						if (!expandParents) return false;
						current.Expand();
						changed = true;
					}
					if (current.Parent == null) {
						break;
					} else {
						current = current.Parent;
					}
				}
				if (changed) {
					nodesLaidOut = false;
					using (Graphics g = CreateGraphics()) {
						PaintContent(g);
					}
					RequestRepaint();
				}
			}
			return true;
		}
#endregion
#region Item positioning
		/// <summary>
		/// In Node mode scrollOffset.Y is already the index. In Pixel mode a node cut off by the
		/// top edge is skipped in favour of the next, unless it is the last one. -1 means the
		/// offset lies past every node.
		/// </summary>
		private int GetFirstVisibleIndex(Rectangle rect) {
			if (this.ScrollGranularity == ScrollUnit.Node) return scrollOffset.Y;
			int idx = FindNodeIndexAt(scrollOffset.Y);	
			if (idx >= 0) {
				TreeNode2 node = visibleNodes[idx] as TreeNode2;
				if (node.Context.Bounds.Top < scrollOffset.Y && idx < visibleNodes.Count-1)
					return idx + 1;
				return idx;
			}
			return -1;
		}

		/// <summary>
		/// The bottom edge is the viewport height added to the scroll top. A node that reaches or
		/// crosses that edge is stepped back from, except at index 0. Example: height 100 with the
		/// top at 50 gives an edge of 150; a node at index 7 with Bottom 160 yields 6. An edge past
		/// every node yields the last index.
		/// </summary>
		private int GetLastVisibleIndex(Rectangle rect) {
			if (this.ScrollGranularity == ScrollUnit.Node) {
				TreeNode2 firstNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				int bottomY = rect.Height + firstNode.Context.Bounds.Top;
				int index = FindNodeIndexAt(bottomY);
				if (index >= 0) {
					TreeNode2 node = visibleNodes[index] as TreeNode2;
					if (node.Context.Bounds.Bottom >=  bottomY && index > 0)
						return index-1;
					return index;
				}
				return visibleNodes.Count-1;
			} else {
				int y = rect.Height + scrollOffset.Y;
				int idy = FindNodeIndexAt(y);	
				if (idy >= 0) {
					TreeNode2 node = visibleNodes[idy] as TreeNode2;
					if (node.Context.Bounds.Bottom >= y && idy > 0)
						return idy-1;
					return idy;
				}
				return visibleNodes.Count-1;
			}
		}

		/// <summary>
		/// The start node's height is taken first without spacing, and each earlier node costs its
		/// height plus ItemSpacing. The index moves up only while space stays positive. Example:
		/// height 100, start 20, earlier rows 20 plus spacing 2: 80, then 58, 36, 14, -8, so the
		/// index moves up 3.
		/// </summary>
		private int GetPageUpIndex(int index, Rectangle rect) {
			int remaining = rect.Height;
			TreeNode2 node = visibleNodes[index] as TreeNode2;
			remaining -= node.Context.Bounds.Height;

			while (remaining > 0 && index > 0) {
				node = visibleNodes[index - 1] as TreeNode2;
				remaining -= node.Context.Bounds.Height + ItemSpacing;
				if (remaining > 0)	index--;
			}
			return index;
		}

		/// <summary>
		/// Unlike GetPageUpIndex, the start node's own height is not subtracted first. A start node
		/// not in visibleNodes gives null.
		/// </summary>
		private TreeNode2 GetPageUpNode(TreeNode2 start, Rectangle rect) {
			int idx = visibleNodes.IndexOf(start);			
			if(idx == -1) return null;
			int h = rect.Height;

			while (h > 0 && idx > 0) {
				TreeNode2 node = visibleNodes[idx - 1] as TreeNode2;
				h -= node.Context.Bounds.Height + ItemSpacing;
				if (h > 0) idx--;
			}
			return visibleNodes[idx] as TreeNode2;
		}

		/// <summary>
		/// Moves down while the running height stays positive and stops at the last visible node. A
		/// start node not in visibleNodes gives null.
		/// </summary>
		private TreeNode2 GetPageDownNode(TreeNode2 start, Rectangle rect) {
			int idx = visibleNodes.IndexOf(start);			
			if (idx == -1) return null;

			int h = rect.Height;
			while (h > 0 && idx < visibleNodes.Count-1) {
				TreeNode2 node = visibleNodes[idx + 1] as TreeNode2;
				h -= node.Context.Bounds.Height + ItemSpacing;
				if (h > 0) idx++;
			}
			return visibleNodes[idx] as TreeNode2;
		}
		/// <summary>
		/// With no focused node, the first root node is the target. With control held, only focus
		/// moves and the selection stays. Every key move returns true whether or not anything
		/// changed.
		/// </summary>
		private bool MoveFocusUp(bool shift, bool control) {
			//	Move selection by one item up
			TreeNode2 target = null;
			if (focusedNode != null) {
				target = focusedNode.PreviousVisibleNode;
			} else
				target = Nodes.FirstNode();

			if(target != null){
				if (control)
					SetFocusedNode(target);
				else {
					ApplySelectionWithModifiers(target, shift, control);
				}
			}
			return true;
		}
		
		private bool MoveFocusDown(bool shift, bool control) {
			//	Move selection by one item down
			TreeNode2 target = null;
			if (focusedNode != null) {
				target = focusedNode.NextVisibleNode;
			}
			else target = Nodes.FirstNode();
			if (target != null) {
				if (control)
					SetFocusedNode(target);
				else
					ApplySelectionWithModifiers(target, shift, control);
			}
			return true;
		}
		/// <summary>
		/// Only acts with no modifier keys. An expanded node collapses if its observer allows it;
		/// otherwise focus goes to the parent. In Browse mode only focus moves, and in other modes
		/// the parent becomes the single selection.
		/// </summary>
		private bool MoveFocusLeft(bool shift, bool control) {
			// Collapse current item or go to parent.
			if (!shift && !control && focusedNode != null) {
				if (focusedNode.Expanded) {
					if(focusedNode.Observer.OnBeforeCollapse(this, focusedNode, true, false))
					focusedNode.Collapse();
				} else {
					TreeNode2 target = focusedNode.Parent;
					if (target != null) {
						if (this.SelectionBehavior == SelectionMode.Browse)
							SetFocusedNode(target);
						else
							SelectSingleNode(target);
					}
				}
				
			}
			return true;
		}
		/// <summary>
		/// The mirror of MoveFocusLeft: a collapsed node expands if its observer allows it, and an
		/// expanded one passes focus to its first child.
		/// </summary>
		private bool MoveFocusRight(bool shift, bool control) {
			//	Expand current node or select the first child.
			if (!shift && !control && focusedNode != null) {
				if (!focusedNode.Expanded) {
					if(focusedNode.Observer.OnBeforeExpand(this, focusedNode, true, false))
					focusedNode.Expand();
				} else {
					TreeNode2 target = focusedNode.Nodes.FirstNode();
					if (target != null) {
						if (this.SelectionBehavior == SelectionMode.Browse)
							SetFocusedNode(target);
						else
							SelectSingleNode(target);
					}
				}
				
			}
			return true;
		}
		/// <summary>
		/// Control or Browse mode moves only the focus; otherwise shift decides how the selection
		/// extends to the first root node.
		/// </summary>
		private bool MoveFocusHome(bool shift, bool control) {
			// Select first item.
			{
				TreeNode2 target = Nodes.FirstNode();
				if(target != null){
					if (control || this.SelectionBehavior == SelectionMode.Browse)
						SetFocusedNode(target);
					else
						ApplySelectionWithModifiers(target, shift, control);
				}
			}
			return true;
		}
		/// <summary>
		/// Uses Nodes.LastNode() with the same focus and selection rules as MoveFocusHome.
		/// </summary>
		private bool MoveFocusEnd(bool shift, bool control) {
			// Select last item.
			{
				TreeNode2 target = Nodes.LastNode();
				if(target != null){
					if (control || this.SelectionBehavior == SelectionMode.Browse)
						SetFocusedNode(target);
					else
						ApplySelectionWithModifiers(target, shift, control);
				}
			}
			return true;
		}

#endregion
	}
}
