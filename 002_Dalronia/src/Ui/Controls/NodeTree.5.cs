/*
 * Part of the NodeTree control. It exposes the control's designer-visible settings for groups,
 * nodes, images, fonts and colours, the helpers that raise its events, and its disposal, keyboard,
 * focus, size and mouse handling. Nearly every property setter has the same shape: it ignores an
 * unchanged value, stores the new one and raises the matching On...Changed notification. It then
 * calls InvalidateContent alone, or FinishUpdate (sometimes after MarkDirty), or nothing more.
 * Each Raise method builds its event arguments and calls its handler field only when that field is
 * non-null; for cancelable events it returns true when no handler set Cancel. Mouse and key input
 * goes to the Tree object of the node under the pointer or to the Navigate, Expand and Collapse
 * helpers, and falls back to the base Control behaviour when nothing handles it.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32; 

namespace Ui.Controls {
	internal partial class NodeTree: Control {

		#region "--- Properties ---"

		#region "--- Group Properties ---"

		/// <summary>
		/// In this group region, the gradient, colour-mode, hot-track, image-border and image-gap
		/// setters end with InvalidateContent only. The padding, height, sibling, fill-space and
		/// image-box settings go through FinishUpdate instead.
		/// </summary>
		[DefaultValue(typeof(RotationAngle), "TopToBottom")]
		[Category("Group"), Description("Direction of gradient when drawing group in gradient effect.")]
		public RotationAngle GroupGradientDirection {
			get { return closeRenderer; }
			set {
				if (closeRenderer != value) {
					closeRenderer = value;
					OnGroupGradientDirectionChanged();
					InvalidateContent();
				}
			}
		}

		[Description("Define how the gradient colour is calculated.")]
		[Category("Group"), DefaultValue(typeof(GradientColorMode), "VeryLightToColor")]
		public GradientColorMode GroupGradientColorMode {
			get { return scrollerRenderer; }
			set {
				if (scrollerRenderer != value) {
					scrollerRenderer = value;
					OnGroupGradientColorModeChanged();
					InvalidateContent();
				}
			}
		}

		[Description("Should group background be drawn with gradient.")]
		[Category("Group"), DefaultValue(true)]
		public bool DrawGroupGradient {
			get { return isShowingScrollers; }
			set {
				if (isShowingScrollers != value) {
					isShowingScrollers = value;
					OnDrawGroupGradientChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The inequality check runs before the clamp. Assigning -4 while the stored value is 0
		/// passes the check, is clamped back to 0, and still raises OnGroupPaddingLeftChanged and
		/// runs MarkDirty and FinishUpdate, even though the stored value ends up the same.
		/// </summary>
		[Category("Group"), Description("Extra padding on left of group."), DefaultValue(3)]
		public int GroupPaddingLeft {
			get { return bottomEdgeY; }
			set {
				if (bottomEdgeY != value) {
					if (value < 0) value = 0;
					bottomEdgeY = value;
					OnGroupPaddingLeftChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// Uses the same order as GroupPaddingLeft: negatives become 0 after the change check, and
		/// a change is followed by MarkDirty and then FinishUpdate.
		/// </summary>
		[Description("Extra padding added to height of group."), Category("Group"), DefaultValue(5)]
		public int GroupExtraHeight {
			get { return tabBarWidth; }
			set {
				if (tabBarWidth != value) {
					if (value < 0) value = 0;
					tabBarWidth = value;
					OnGroupExtraHeightChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Group"), Description("Determine if group should be hot tracked."), DefaultValue(true)]
		public bool GroupHotTrack {
			get { return isShowingClose; }
			set {
				if (isShowingClose != value) {
					isShowingClose = value;
					OnGroupHotTrackChanged();
					InvalidateContent();
				}
			}
		}

		/// <summary>
		/// The click and double-click actions are only stored and announced through their
		/// notification; no redraw or layout call follows.
		/// </summary>
		[Category("Group"), Description("Expand action to perform when clicking a group node."), DefaultValue(typeof(ExpandAction), "Toggle")]
		public ExpandAction GroupClickAction {
			get { return normalTextFormat; }
			set {
				if (normalTextFormat != value) {
					normalTextFormat = value;
					OnGroupClickActionChanged();
				}
			}
		}

		[Category("Group"), Description("Expand action to perform when double clicking a group node."), DefaultValue(typeof(ExpandAction), "Expand")]
		public ExpandAction GroupDoubleClickAction {
			get { return hoverTextFormat; }
			set {
				if (hoverTextFormat != value) {
					hoverTextFormat = value;
					OnGroupDoubleClickActionChanged();
				}
			}
		}

		[Category("Group"), Description("Should other nodes at same level collapse when group node is expanded."), DefaultValue(false)]
		public bool GroupCollapseSiblings {
			get { return isMouseDown; }
			set {

				if (isMouseDown != value) {
					isMouseDown = value;

					// Turning the setting on scans the top-level Nodes in order. If any visible
					// node is already expanded, the loop breaks early, i stays below Nodes.Count
					// and nothing is expanded. Otherwise the first visible node with at least one
					// visible child is remembered and expanded. Example: A is hidden, B is visible
					// and collapsed with two visible children, C is visible and collapsed with
					// children; nothing is expanded, so the loop runs to the end and B is
					// expanded. Turning the setting off changes no node.
					if (isMouseDown == true) {

						int i = 0;
						TreeNode2 node = null;

						for (i = 0; i < Nodes.Count; i++) {
							TreeNode2 item = Nodes[i];
							if (item.Visible == true) {
								if (item.Expanded == true) break;
								else if (item.Nodes.VisibleCount > 0) {
									if (node == null) node = item;
								}
							}
						}

						// Both conditions matter. i equal to Nodes.Count means no visible expanded
						// node was found, and node stays null when no visible node has visible
						// children, which includes an empty Nodes.
						if ((i == Nodes.Count) && (node != null)) {
							node.Expand();
						}
					}

					OnGroupCollapseSiblingsChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// Only FinishUpdate follows the notification here; MarkDirty is not called.
		/// </summary>
		[Category("Group"), Description("Allocate any spare space between last node and end of control to expanded group."), DefaultValue(false)]
		public bool GroupFillSpace {
			get { return isMouseOver; }
			set {

				if (isMouseOver != value) {

					isMouseOver = value;
					OnGroupFillSpaceChanged();
					FinishUpdate();
				}
			}
		}

		#endregion

		#region "--- Group: ImageBox Properties ---"

		[Category("Group - ImageBox"), Description("Show an image box at start of group nodes."), DefaultValue(false)]
		public bool GroupShowImageBox {
			get { return isHorizontalScrolling; }
			set {

				if (isHorizontalScrolling != value) {
					isHorizontalScrolling = value;
					OnGroupShowImageBoxChanged();
					FinishUpdate();
				}
			}
		}

		[Category("Group - ImageBox"), Description("Should the image box column be drawn."), DefaultValue(true)]
		public bool GroupDrawImageColumn {
			get { return isVerticalScrolling; }
			set {

				if (isVerticalScrolling != value) {
					isVerticalScrolling = value;
					OnGroupDrawImageColumnChanged();
					FinishUpdate();
				}
			}
		}

		[Category("Group - ImageBox"), Description("Should the image box border be drawn."), DefaultValue(true)]
		public bool GroupDrawImageBorder {
			get { return isOverflowing; }
			set {

				if (isOverflowing != value) {
					isOverflowing = value;
					OnGroupDrawImageBorderChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Group - ImageBox"), Description("Width of image box area."), DefaultValue(20)]
		public int GroupImageBoxWidth {
			get { return titleOffsetX; }
			set {

				// The clamp runs before the comparison, so 0 or any negative value becomes 1. If
				// the stored width is already 1, no notification or update happens.
				if (value < 1) value = 1;

				if (titleOffsetX != value) {
					titleOffsetX = value;
					OnGroupImageBoxWidthChanged();
					FinishUpdate();
				}
			}
		}

		[Category("Group - ImageBox"), Description("Spacing gap between the image box and group text."), DefaultValue(6)]
		public int GroupImageGap {
			get { return titleOffsetY; }
			set {

				// Uses the same clamp-before-compare as GroupImageBoxWidth, so the stored gap is
				// at least 1; a change ends with InvalidateContent only.
				if (value < 1) value = 1;

				if (titleOffsetY != value) {
					titleOffsetY = value;
					OnGroupImageGapChanged();
					InvalidateContent();
				}
			}
		}

		#endregion

		#region "--- Node Properties ---"

		/// <summary>
		/// NodeClickAction and NodeDoubleClickAction only store the action and raise their
		/// notification.
		/// </summary>
		[Category("Nodes"), Description("Expand action to take when node is clicked."), DefaultValue(typeof(ExpandAction), "None")]
		public ExpandAction NodeClickAction {
			get { return toolTipTextFormat; }
			set {
				if (toolTipTextFormat != value) {
					toolTipTextFormat = value;
					OnNodeClickActionChanged();
				}
			}
		}

		[Category("Nodes"), Description("Expand action to take when node is double clicked."), DefaultValue(typeof(ExpandAction), "Toggle")]
		public ExpandAction NodeDoubleClickAction {
			get { return toolTipTitleFormat; }
			set {
				if (toolTipTitleFormat != value) {
					toolTipTitleFormat = value;
					OnNodeDoubleClickActionChanged();
				}
			}
		}

		/// <summary>
		/// Unlike GroupCollapseSiblings, turning this on expands or collapses no node; it only
		/// calls FinishUpdate after the notification.
		/// </summary>
		[Category("Nodes"), Description("Should other nodes at same level collapse when node is expanded."), DefaultValue(false)]
		public bool NodeCollapseSiblings {
			get { return isCloseEnabled; }
			set {
				if (isCloseEnabled != value) {
					isCloseEnabled = value;
					OnNodeCollapseSiblingsChanged();
					FinishUpdate();
				}
			}
		}

		[Category("Nodes"), Description("Should a node be selectable and drawn to right extent."), DefaultValue(false)]
		public bool NodeFullWidth {
			get { return isDoubleClickPending; }
			set {
				if (isDoubleClickPending != value) {
					isDoubleClickPending = value;
					OnNodeFullWidthChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// NodeImmediateUpdate, NodeShowTooltips, HintTooltipEnabled, NodesSelectable,
		/// EditOnSecondClick, NodeLabelEditable, NodeUserExpandable and NodeExpandOnDragHover all
		/// just store their flag and raise their notification, with no redraw or layout call.
		/// </summary>
		[Category("Nodes"), Description("Should each change be shown immediately."), DefaultValue(false)]
		public bool NodeImmediateUpdate {
			get { return isDropAllowed; }
			set {
				if (isDropAllowed != value) {
					isDropAllowed = value;
					OnNodeImmediateUpdateChanged();
				}
			}
		}

		[Category("Nodes"), Description("Should tooltips be shown when node cannot be fully seen."), DefaultValue(true)]
		public bool NodeShowTooltips {
			get { return isTextEditing; }
			set {
				if (isTextEditing != value) {
					isTextEditing = value;
					OnNodeShowTooltipsChanged();
				}
			}
		}

		[Category("Nodes"), Description("Should node specific tooltips be used if defined for the individual node."), DefaultValue(true)]
		public bool HintTooltipEnabled {
			get { return isLabelEditable; }
			set {
				if (isLabelEditable != value) {
					isLabelEditable = value;
					OnHintTooltipEnabledChanged();
				}
			}
		}

		[Category("Nodes"), Description("Can nodes be selected."), DefaultValue(true)]
		public bool NodesSelectable {
			get { return isTabsReordering; }
			set {
				if (isTabsReordering != value) {
					isTabsReordering = value;
					OnNodesSelectableChanged();
				}
			}
		}

		[Category("Nodes"), Description("Do nodes enter editing after a delayed second click."), DefaultValue(true)]
		public bool EditOnSecondClick {
			get { return isDragScrolling; }
			set {
				if (isDragScrolling != value) {
					isDragScrolling = value;
					OnEditOnSecondClickChanged();
				}
			}
		}

		[Category("Nodes"), Description("Can nodes labels be edited."), DefaultValue(true)]
		public bool NodeLabelEditable {
			get { return isHoverScrolling; }
			set {
				if (isHoverScrolling != value) {
					isHoverScrolling = value;
					OnNodeLabelEditableChanged();
				}
			}
		}

		[Category("Nodes"), Description("Can user expand or collapse nodes."), DefaultValue(true)]
		public bool NodeUserExpandable {
			get { return isHotTrackEnabled; }
			set {
				if (isHotTrackEnabled != value) {
					isHotTrackEnabled = value;
					OnNodeUserExpandableChanged();
				}
			}
		}

		[Category("Nodes"), Description("Should nodes expand when dragging hovers over them."), DefaultValue(true)]
		public bool NodeExpandOnDragHover {
			get { return isSelectionVisible; }
			set {
				if (isSelectionVisible != value) {
					isSelectionVisible = value;
					OnNodeExpandOnDragHoverChanged();
				}
			}
		}

		[Category("Nodes"), Description("How should indicators be shown."), DefaultValue(typeof(IndentStyle), "None")]
		public IndentStyle NodeIndicatorMode {
			get { return toolTipProvider; }
			set {
				if (toolTipProvider != value) {
					toolTipProvider = value;
					OnNodeIndicatorModeChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// No clamp is applied, so any integer is stored. A change calls FinishUpdate without
		/// MarkDirty.
		/// </summary>
		[Category("Nodes"), Description("Defines the vertical pixel gap between nodes."), DefaultValue(0)]
		public int ItemSpacing {
			get { return hotTabIndex; }
			set {
				if (hotTabIndex != value) {
					hotTabIndex = value;
					OnItemSpacingChanged();
					FinishUpdate();
				}
			}
		}

		/// <summary>
		/// No clamp is applied. Like NodeMaxHeight, a change calls MarkDirty before FinishUpdate.
		/// </summary>
		[Category("Nodes"), Description("Defines the minimum height for a node.")]
		public int CustomFontHeight {
			get { return dragSourceIndex; }
			set {
				if (dragSourceIndex != value) {
					dragSourceIndex = value;
					OnCustomFontHeightChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Nodes"), Description("Defines the maximum height for a node."), DefaultValue(9999)]
		public int NodeMaxHeight {
			get { return dropTargetIndex; }
			set {
				if (dropTargetIndex != value) {
					dropTargetIndex = value;
					OnNodeMaxHeightChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}
		#endregion

		#region "--- Node: Images Properties ---"

		[Category("Images"), Description("The image list from which node images are taken."), DefaultValue(null)]
		public ImageList ImageList {
			get { return tabImages; }
			set {
				// For ImageList the comparison is by reference, so reassigning the same instance
				// does nothing. A different list, or null, triggers MarkDirty and FinishUpdate.
				if (tabImages != value) {
					tabImages = value;
					OnImageListChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Images"), Description("The default image index for nodes."), DefaultValue(-1)]
		public int DefaultImageIndex {
			get { return tabCount; }
			set {
				if (tabCount != value) {
					tabCount = value;
					// Values below -1 are stored as -1, so -5 becomes -1. Because the change check
					// ran first, assigning -5 when the index is already -1 still raises
					// OnImageIndexChanged and updates.
					if (tabCount < -1) tabCount = -1;
					OnImageIndexChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Images"), Description("The default selected image index for nodes."), DefaultValue(-1)]
		public int DefaultSelectedImageIndex {
			get { return dropIndex; }
			set {
				if (dropIndex != value) {
					dropIndex = value;
					// Uses the same -1 floor as DefaultImageIndex, applied after the change check.
					if (dropIndex < -1) dropIndex = -1;
					OnSelectedImageIndexChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Images"), Description("Pixel gap between start of node and start of image."), DefaultValue(0)]
		public int NodeImageOffset {
			get { return hoverIndex; }
			set {
				if (hoverIndex != value) {
					hoverIndex = value;
					// Negative offsets are stored as 0 after the change check, so the stored gap
					// is never below zero.
					if (hoverIndex < 0) hoverIndex = 0;
					OnNodeImageOffsetChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}

		[Category("Images"), Description("Pixel gap between end of image and start of text."), DefaultValue(3)]
		public int NodeTextOffset {
			get { return pressedIndex; }
			set {
				if (pressedIndex != value) {
					pressedIndex = value;
					// Uses the same 0 floor as NodeImageOffset, again applied after the change
					// check.
					if (pressedIndex < 0) pressedIndex = 0;
					OnNodeTextOffsetChanged();
					MarkDirty();
					FinishUpdate();
				}
			}
		}		
		#endregion

		#region "--- Node: Text Rendering Properties ---"
		
		[Category("Nodes"), Description("Control how text is rendered."), DefaultValue(System.Drawing.Text.TextRenderingHint.SystemDefault)]
		public System.Drawing.Text.TextRenderingHint TextRenderingHint {
			get { return toolTipRenderingHint; }
			set { 
				// A rendering-hint change only calls InvalidateContent; MarkDirty is not called.
				if(toolTipRenderingHint != value) {
					toolTipRenderingHint = value;
					OnTextRenderingHintChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node background color for hot tracking."), DefaultValue(typeof(Color), "Empty")]
		public Color HotBackColor
		{
			get { return menuTextColor; }
			set
			{
				if (menuTextColor != value) {
					menuTextColor = value;
					// HotBackColor, NodeForeColor and NodeLineColor call DisposeArrowGdi before
					// the notification. HotForeColor and SelectedForeColor skip that call and only
					// invalidate.
					DisposeArrowGdi();
					OnHotBackColorChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node foreground color for hot tracking."), DefaultValue(typeof(Color), "Empty")]
		public Color HotForeColor
		{
			get { return menuBackColor; }
			set
			{
				if (menuBackColor != value) {
					menuBackColor = value;
					OnHotForeColorChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node background color for selected nodes."), DefaultValue(typeof(Color), "Highlight")]
		public Color NodeForeColor
		{
			get { return menuBorderColor; }
			set
			{
				if (menuBorderColor != value) {
					menuBorderColor = value;
					DisposeArrowGdi();
					OnNodeForeColorChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node background color for selected nodes without focus."), DefaultValue(typeof(Color), "Color")]
		public Color NodeLineColor
		{
			get { return menuDisabledColor; }
			set {
				if (menuDisabledColor != value) {
					menuDisabledColor = value;
					DisposeArrowGdi();
					OnNodeLineColorChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node foreground color for selected nodes."), DefaultValue(typeof(Color), "HighlightText")]
		public Color SelectedForeColor
		{
			get { return menuHighlightColor; }
			set {
				if (menuHighlightColor != value) {
					menuHighlightColor = value;
					OnSelectedForeColorChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Node font style to apply when hot tracking."), DefaultValue(typeof(System.Drawing.FontStyle), "Regular")]
		public System.Drawing.FontStyle HotFontStyle
		{
			get { return menuFontStyle; }
			set
			{
				if (menuFontStyle != value) {
					menuFontStyle = value;
					OnHotFontStyleChanged();
					// Font-style settings call MarkDirty as well as InvalidateContent, unlike the
					// colour setters. UseHotFontStyle, SelectedFontStyle and UseSelectedFontStyle
					// do the same.
					MarkDirty();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Should the HotFontStyle be used."), DefaultValue(false)]
		public bool UseHotFontStyle
		{
			get { return isAutoHide; }
			set
			{
				if (isAutoHide != value) {
					isAutoHide = value;
					OnUseHotFontStyleChanged();
					MarkDirty();
					InvalidateContent();
				}
			}
		}
		
		[Category("Nodes"), Description("Specify how selection operates."), DefaultValue(typeof(DropMode), "Multiple")]
		public DropMode SelectionMode
		{
			get { return tabCollectionState; }
			set {

				if (tabCollectionState != value) {
					tabCollectionState = value;

					// Switching to None removes the selection from every node in NodeList.
					// Switching to Single, when checkedNodes holds more than one entry, removes it
					// from every NodeList entry after index 0, so only the first entry keeps it.
					// Multiple has no case, so changing to it leaves the current selection as it
					// is.
					switch (tabCollectionState) {

						case DropMode.None:
							foreach (TreeNode2 node in NodeList)
								RemoveSelection(node, false);
							break;

						case DropMode.Single:
							if (checkedNodes.Count > 1) {
								for (int i = 1; i < NodeList.Count; i++)
									RemoveSelection(NodeList[i], false);
							}
							break;
					}

					OnSelectionModeChanged();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Should only nodes at the same level be selected."), DefaultValue(false)]
		public bool SameLevelSelectionOnly {
			get { return isDesignMode; }
			// The setter writes isDesignMode directly: there is no change check, no notification
			// and no redraw.
			set { isDesignMode = value; }
		}

		[Category("Nodes"), Description("Node font style to apply for selected nodes."), DefaultValue(typeof(FontStyle), "Regular")]
		public System.Drawing.FontStyle SelectedFontStyle
		{
			get { return menuHoverFontStyle; }
			set
			{
				if (menuHoverFontStyle != value) {					
					menuHoverFontStyle = value;
					OnSelectedFontStyleChanged();
					MarkDirty();
					InvalidateContent();
				}
			}
		}

		[Category("Nodes"), Description("Should the SelectedFontStyle be used."), DefaultValue(false)]
		public bool UseSelectedFontStyle
		{
			get { return isResizing; }
			set
			{
				if (isResizing != value) {
					isResizing = value;
					OnUseSelectedFontStyleChanged();
					MarkDirty();
					InvalidateContent();
				}
			}
		}
		
		#endregion

		#endregion

		#region "--- Events ---"

		/// <summary>
		/// Invokes pageTextRenderer with a fresh NodeCancelEventArgs. It returns true when there is
		/// no handler or no handler set Cancel, so true means the expansion was not vetoed.
		/// </summary>
		public virtual bool RaiseBeforeExpand(TreeNode2 node) {
			NodeCancelEventArgs args = new NodeCancelEventArgs(node);
			if(pageTextRenderer != null) pageTextRenderer(this, args);
			return !args.Cancel;
		}

		/// <summary>
		/// The DragEventArgs is passed straight through, so anything a handler sets on it, such as
		/// Effect, is visible to the caller afterwards.
		/// </summary>
		public virtual void RaiseDragEnter(System.Windows.Forms.DragEventArgs e) {
			if(nodeDragBegunHandler != null) nodeDragBegunHandler(this, e);
		}
	
		public virtual void RaiseSelectionChanged(System.EventArgs e) {
			if(nodeLayoutUpdatedHandler != null) nodeLayoutUpdatedHandler(this, e);
		}

		public virtual void RaiseDragLeave(System.Windows.Forms.DragEventArgs e) {
			if(nodeDroppedHandler != null) nodeDroppedHandler(this, e);
		}

		public virtual void RaiseDragOver(System.Windows.Forms.DragEventArgs e) {
			if(nodeDragHoverHandler != null) nodeDragHoverHandler(this, e);
		}

		/// <summary>
		/// The node and group drag forwarders pass the node and the DragEventArgs as separate
		/// arguments to handlers that take three parameters.
		/// </summary>
		public virtual void RaiseNodeDragEnter(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(nodeBeforeExpandHandler != null) nodeBeforeExpandHandler(this, node, e);
		}

		public virtual void RaiseNodeExpanded(TreeNode2 node) {
			if(nodeAfterExpandHandler != null) nodeAfterExpandHandler(this, new NodeEventArgs(node));
		}

		public virtual void RaiseNodeDragOver(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(nodeBeforeCollapseHandler != null) nodeBeforeCollapseHandler(this, node, e);
		}

		public virtual void RaiseNodeDragDrop(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(nodeAfterCollapseHandler != null) nodeAfterCollapseHandler(this, node, e);
		}

		public virtual void RaiseNodeAction(NodeDragEventArgs e) {
			if(nodeBeforeSelectHandler != null) nodeBeforeSelectHandler(this, e);
		}

		public virtual void RaiseGroupDragEnter(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(pageBorderRenderer != null) pageBorderRenderer(this, node, e);
		}

		public virtual void RaiseGroupExpanded(TreeNode2 node) {
			if(pageBorderPainter != null) pageBorderPainter(this, new NodeEventArgs(node));
		}

		public virtual void RaiseGroupDragOver(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(pageBackgroundRenderer != null) pageBackgroundRenderer(this, node, e);
		}

		public virtual void RaiseGroupDragDrop(TreeNode2 node, System.Windows.Forms.DragEventArgs e) {
			if(pageOverlayRenderer != null) pageOverlayRenderer(this, node, e);
		}

		/// <summary>
		/// Uses the same cancel pattern as RaiseBeforeExpand. RaiseBeforeCollapse, RaiseBeforeEdit
		/// and RaiseBeforeRemove follow it too, each with its own handler field.
		/// </summary>
		public virtual bool RaiseBeforeSelect(TreeNode2 node) {
			NodeCancelEventArgs args = new NodeCancelEventArgs(node);
			if(nodeAfterSelectHandler != null) nodeAfterSelectHandler(this, args);
			return !args.Cancel;
		}

		public virtual void RaiseAfterSelect(TreeNode2 node) {
			NodeEventArgs args = new NodeEventArgs(node);
			if(nodeBeforeCheckHandler != null) nodeBeforeCheckHandler(this, args);
		}

		public virtual void RaiseNodeClick(TreeNode2 node) {
			NodeEventArgs args = new NodeEventArgs(node);
			if(nodeAfterCheckHandler != null) nodeAfterCheckHandler(this, args);
		}

		public virtual bool RaiseBeforeCollapse(TreeNode2 node) {
			NodeCancelEventArgs args = new NodeCancelEventArgs(node);			
			if(nodeBeforeLabelEditHandler != null) nodeBeforeLabelEditHandler(this, args);
			return !args.Cancel;
		}		

		public virtual void RaiseAfterCollapse(TreeNode2 node) {
			NodeEventArgs args = new NodeEventArgs(node);
			if(nodeAfterLabelEditHandler != null) nodeAfterLabelEditHandler(this, args);
		}

		public virtual bool RaiseBeforeEdit(TreeNode2 node) {
			NodeCancelEventArgs args = new NodeCancelEventArgs(node);			
			if(nodeBeforeDragHandler != null) nodeBeforeDragHandler(this, args);
			return !args.Cancel;
		}		

		public virtual void RaiseAfterEdit(TreeNode2 node) {
			NodeEventArgs args = new NodeEventArgs(node);
			if(nodeAfterDragHandler != null) nodeAfterDragHandler(this, args);
		}

		public virtual bool RaiseBeforeRemove(TreeNode2 node) {
			NodeCancelEventArgs args = new NodeCancelEventArgs(node);			
			if(nodeRenderingHandler != null) nodeRenderingHandler(this, args);
			return !args.Cancel;
		}

		public virtual void RaiseAfterRemove(TreeNode2 node) {
			NodeEventArgs args = new NodeEventArgs(node);
			if(nodeRenderedHandler != null) nodeRenderedHandler(this, args);
		}

		/// <summary>
		/// Before node label is changed.
		/// Return False to cancel.
		/// </summary>
		public virtual bool RaiseBeforeLabelChange(TreeNode2 node, ref string label) {
			// Whatever args.Label holds after the handler runs is copied back into the caller's
			// label, even when Cancel is set. Example: the caller passes "Item", the handler
			// leaves Label as "Item 2" and Cancel false, so label becomes "Item 2" and the method
			// returns true.
			NodeLabelEventArgs args = new NodeLabelEventArgs(node, label);
			if(nodeMeasuringHandler != null) nodeMeasuringHandler(this, args);
			label = args.Label;
			return !args.Cancel;
		}

		/// <summary>
		/// After node label has been changed.
		/// Return False to cancel.
		/// </summary>
		public virtual bool RaiseAfterLabelChange(TreeNode2 node, ref string label) {
			// Same copy-back and cancel result as RaiseBeforeLabelChange, but through
			// nodeMeasuredHandler.
			NodeLabelEventArgs args = new NodeLabelEventArgs(node, label);
			if(nodeMeasuredHandler != null) nodeMeasuredHandler(this, args);
			label = args.Label;
			return !args.Cancel;
		}

		public virtual void RaiseLayoutChanged() {
			if(pageStateChangedHandler != null) pageStateChangedHandler(this, EventArgs.Empty);
		}

		public virtual bool RaiseContextMenuOpening()
		{
			// Starts from a standard CancelEventArgs with Cancel false. OnMouseDown shows
			// BlankContextMenu only when this returns true.
			System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
			if(pageClosingHandler != null) pageClosingHandler(this, args);
			return !args.Cancel;
		}

		#endregion

		#region "--- New Methods ---"

		#region "--- Dispose ---"

		protected override void Dispose(bool disposing) {

			// Managed members are released only when disposing is true; base.Dispose runs in both
			// cases.
			if (disposing == true) {

				// GDI objects and the tooltip are released first. Each timer is then stopped
				// before any of them is disposed.
				DisposeBorderGdi();
				HideTooltip();

				// Stop all timers
				autoScrollTimer.Stop();
				expandTimer.Stop();
				collapseTimer.Stop();
				dragScrollTimer.Stop();

				// Dispose timers
				autoScrollTimer.Dispose();
				expandTimer.Dispose();
				collapseTimer.Dispose();
				dragScrollTimer.Dispose();

				// Unhook from scroll bars
				verticalScrollBar.ValueChanged -= new EventHandler(OnVScroll);
				horizontalScrollBar.ValueChanged -= new EventHandler(OnHScroll);

				// Unhook from theme events
				expandRenderer.ThemeOpened -= new EventHandler(OnLoadMetrics);
				expandRenderer.ThemeClosed -= new EventHandler(OnLoadMetrics);
				buttonTheme.ThemeOpened -= new EventHandler(OnLoadMetrics);
				buttonTheme.ThemeClosed -= new EventHandler(OnLoadMetrics);
				// Theme, padding and scroll handlers are detached here, along with
				// SystemEvents.UserPreferenceChanged below. That one is a static event that holds
				// references to its subscribers until they are removed.
				contentPadding.Changed -= new EventHandler(OnLayoutRequested);

				// Remove from control
				Controls.Remove(cornerPanel);
				Controls.Remove(horizontalScrollBar);
				Controls.Remove(verticalScrollBar);
				

				// Unhook from windows change
				SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

				// Dispose of framework controls
				itemStyle.Dispose();
				expandRenderer.Dispose();
				buttonTheme.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Allow processing of navigation keys by the tree.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			bool handled = false;
			
			Keys key = keyData;
			// Only Shift and Control are stripped, so a combination with Alt, such as Alt+Up,
			// keeps the Alt bit, matches none of the keys below and goes to base.ProcessDialogKey.
			// Example: Ctrl+Shift+Down gives key Down with shift and ctrl both true, so
			// NavigateNext(true, true) is called.
			key &= ~(Keys.Shift | Keys.Control);

			bool shift = ((keyData & Keys.Shift) == Keys.Shift);
			bool ctrl = ((keyData & Keys.Control) == Keys.Control);

			if(key == Keys.Up) {
				handled = NavigatePrevious(shift, ctrl);
			}
			else if(key == Keys.Down) {
				handled = NavigateNext(shift, ctrl);
			}
			else if(key == Keys.Left) {
				handled = NavigateLeft(shift, ctrl);
			}
			else if(key == Keys.Right) {
				handled = NavigateRight(shift, ctrl);
			}
			else if(key == Keys.Home) {
				handled = NavigateFirst(shift, ctrl);
			}
			else if(key == Keys.End) {
				handled = NavigateLast(shift, ctrl);
			}
			else if(key == Keys.PageUp) {
				handled = NavigatePageUp(shift, ctrl);
			}
			else if(key == Keys.PageDown) {
				handled = NavigatePageDown(shift, ctrl);
			}
			else if(key == Keys.Add) {
				// Keys.Add and Keys.Multiply both call ExpandFocused; neither does anything
				// different from the other here.
				handled = ExpandFocused();
			}
			else if(key == Keys.Multiply) {
				handled = ExpandFocused();
			}
			else if(key == Keys.Subtract) {
				handled = CollapseFocused();
			}

			// Keys that no helper handled, and keys not listed above, such as Tab, go to
			// base.ProcessDialogKey, so they keep their default dialog behaviour.
			if(handled == false) {
				handled = base.ProcessDialogKey(keyData);
			}

			return handled;
		}

		protected override void WndProc(ref Message m) {
			// Every message goes first to expandRenderer, then to buttonTheme, and then always to
			// base.WndProc. Both objects expose ThemeOpened and ThemeClosed, which this control
			// handles with OnLoadMetrics.
			expandRenderer.WndProc(ref m);
			buttonTheme.WndProc(ref m);
			base.WndProc(ref m);
		}

		#region "--- Events ---"

		/// <summary>
		/// Tree was sized.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			
			// The renderer sets are told about the resize and ResetLayout runs before
			// base.OnSizeChanged raises SizeChanged, so SizeChanged subscribers run after the
			// reset.
			ItemRenderer.OwnerResized(this);
			ItemPainterSet.OwnerResized(this);

			ResetLayout();

			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Font has been changed.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			// These resets and MarkDirty run before base.OnFontChanged, so FontChanged subscribers
			// are notified only after they are done.
			ResetFontHeight();
			DisposeBoldItalicFont();
			ResetRowHeightFromFont();
			MarkDirty();
			base.OnFontChanged(e);
		}

		protected override void OnGotFocus(EventArgs e) {
			// When no node has focus yet, the node from Nodes.LastNode() is used, and its Tree
			// decides through IsCheckNode whether it becomes the single checked node or the
			// selected node. With an empty Nodes nothing is selected. Selection and focus are
			// refreshed on every focus gain, as in OnLostFocus.
			if(focusedNode == null) {
				TreeNode2 node = Nodes.LastNode();
				if(node != null) {
					if(node.Tree.IsCheckNode(this, node) == true) {
						SetSingleChecked(node);
					}
					else {
						SetSelected(node);
					}
				}
			}
			RefreshSelection();
			RefreshFocus();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e) {
			RefreshSelection();
			RefreshFocus();
			base.OnLostFocus(e);
		}

		protected override void OnEnabledChanged(EventArgs e) {
			InvalidateContent();
			base.OnEnabledChanged(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			
			// Scrolling happens only when MouseWheelScrolls is on and the vertical bar is both
			// enabled and visible; base.OnMouseWheel runs in every case.
			if(MouseWheelScrolls == true && verticalScrollBar.Enabled == true && verticalScrollBar.Visible == true) {
		
				// Calculate how many pixels we need to scroll
				int i = e.Delta / MouseWheelDelta;

				// Calculate new scroll bar value
				int l = verticalScrollBar.Value - (i * WheelScrollAmount);

				// Correctly handle scrolling max., which is bigger that actual (koz of extra height allocated to last node)
				int oldMax = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
				// Example: Maximum 500 and LargeChange 101 give oldMax 400, the highest value a
				// WinForms scroll bar reaches through user scrolling. With Value 390, a Delta of
				// -120 over a MouseWheelDelta of 120 gives i = -1, and a WheelScrollAmount of 20
				// gives l = 410, which is cut back to 400. Because of integer division, a Delta
				// smaller than MouseWheelDelta gives i = 0 and no movement.
				if(l > oldMax) l = oldMax;

				// Keep within bounds
				if(l < verticalScrollBar.Minimum) l = verticalScrollBar.Minimum;

				// change it
				if(verticalScrollBar.Value != l) {
					// Value is assigned only when it differs, so no ValueChanged is raised for a
					// no-op; ValueChanged is wired to OnVScroll.
					verticalScrollBar.Value = l;
				}
			}

			base.OnMouseWheel(e);
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// All node handling depends on ContainsFocus after Focus(). If neither the control nor a
		/// child holds focus, no Tree sees the press and no context menu opens, but
		/// base.OnMouseDown still raises MouseDown.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			
			// Make sure we have focus keyboard etc.
			Focus();

			// If we don't have focus then don't bother doing anything mouse related
			if(ContainsFocus) {

				// Mouse click at this point
				Point point = new Point(e.X, e.Y);

				// Reset onward start state
				// If this is left button down on a group or node then setup state for possible drag
				dragTabState = null;
				// The drag candidate is cleared on every press, so a press that no Tree claims
				// never keeps the state from an earlier press.
				dragOffset = Point.Empty;

				// Store mouse position
				DragOrigin = ToClient(point);

				// Get row at y position
				TreeNode2 node = NodeAtRow(point.Y);

				bool handled = false;

				// Does node handle the event
				if(node != null && node.Tree != null) {

					// The node's own Tree gets the press first. If it declines, each sibling
					// collection that has a Tree is asked in turn, from the node's level upward.
					// The first level receives the node itself and every higher level receives
					// null. The walk stops at the first collection that returns true or at one
					// with no ParentNode. Example: a press on a grandchild whose Tree returns
					// false is offered to the grandchild's siblings, then to the child's siblings,
					// then to the top level.
					if(node.Tree.MouseDown(this, node, e.Button, DragOrigin) == false) {

						NodeCollection siblings = node.Siblings;
						while(true) {
							if(siblings.Tree != null) if(siblings.Tree.MouseDown(this, siblings, node, e.Button, DragOrigin) == true) {
								handled = true;
								break;
							}

							if(siblings.ParentNode == null) break;
							siblings = siblings.ParentNode.Siblings;
							node = null;
						}
					}
					else {
						// Only a left-button press accepted by the node's own Tree records a drag
						// candidate. dragOffset keeps the raw control point, while DragOrigin
						// holds the ToClient result.
						handled = true;
						if(e.Button == MouseButtons.Left) {
							dragTabState = node;
							dragOffset = point;
						}
					}
				}

				if(handled == false) {
					// A right-click that no Tree handled, including one where NodeAtRow found no
					// node, first asks RaiseContextMenuOpening and then shows BlankContextMenu at
					// the click point if one is set.
					if(e.Button == MouseButtons.Right) {
						if(RaiseContextMenuOpening() == true) {
							if(BlankContextMenu != null) {
								BlankContextMenu.Show(this, point);
							}
						}
					}
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			
			// Mouse click at this point
			Point point = new Point(e.X, e.Y);

			// Reset onward start state
			dragTabState = null;
			dragOffset = Point.Empty;
			
			// Check the node that the mouse went down on
			TreeNode2 node = NodeAtRow(point.Y);
			// The node is found from the release position, while its Tree receives DragOrigin from
			// the press. The result of MouseUp is ignored, sibling collections are not consulted,
			// and unlike OnMouseDown there is no focus check.
			if (node != null && node.Tree != null) {
				node.Tree.MouseUp(this, node, e.Button, DragOrigin);
			}
			base.OnMouseUp(e);
		}

		#endregion

		#endregion

	}
}
