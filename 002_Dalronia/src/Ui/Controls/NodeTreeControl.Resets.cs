/*
 * Declares the tree control's public events, then a long run of parameterless Reset methods that
 * each put one appearance or behaviour property back to a fixed value, and finally the operations
 * that expand, collapse, restyle, re-lay-out and repaint nodes. ApplyStyle first calls ResetStyle
 * and then overrides a group of those same properties, so a named style always starts from the
 * defaults. Every expand, collapse and style change ends in RecalculateLayout, which clears the
 * shared nodesLaidOut and layoutValid flags and asks for a repaint. The invalidation helpers
 * convert a node's bounds from view to client coordinates before invalidating, and the Translate
 * methods expose the same conversions publicly.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.ComponentModel.Design;
using System.Security.Permissions;
using Ui.Rendering;
using Ui.Win32;
// Some node events of NodeTreeControl.Resets.cs (and their fields in NodeTreeControl.cs) name their handler
// types under names nothing declares as delegates; nothing raises them, so they carry the tree's node arguments.
using NodeMouseEventHandler = Ui.Controls.NodeEventHandler;
using NodeBeforeEventHandler = Ui.Controls.NodeCancelEventHandler;
namespace Ui.Controls
{
	public partial class NodeTreeControl: Control
	{
		#region Events
		/// <summary>
		/// The Category attribute files each event under the "Nodes" heading in the designer's
		/// property grid; the last four events use the "Group" heading instead.
		/// </summary>
		[Category("Nodes")]
		public event EventHandler LayoutChanged2;
		[Category("Nodes")]
		public event NodeDragEventHandler NodeDragEnter;
		[Category("Nodes")]
		public event NodeDragEventHandler NodeDragOver;
		[Category("Nodes")]
		public event NodeEventHandler NodeSelected;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeMouseDown;
		[Category("Nodes")]
		public event NodeEventHandler NodeMouseUp;
		[Category("Nodes")]
		public event NodeEventHandler NodeDoubleClick;
		[Category("Nodes")]
		public event NodeEventHandler NodeKeyDown;
		[Category("Nodes")]
		public event NodeEventHandler NodeKeyPress;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeKeyUp;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeEnter;
		[Category("Nodes")]
		public event NodeEventHandler NodeLeave;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeFocus;
		[Category("Nodes")]
		public event NodeEventHandler NodeBlur;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeHover;
		[Category("Nodes")]
		public event NodeEventHandler NodeCheck;
		[Category("Nodes")]
		public event NodeMouseEventHandler NodeUncheck;
		/// <summary>
		/// NodeBeforeExpand and NodeAfterExpand both take NodeCancelEventHandler through the alias,
		/// unlike the other node events, which take NodeEventHandler directly or through its alias.
		/// </summary>
		[Category("Nodes")]
		public event NodeBeforeEventHandler NodeBeforeExpand;
		[Category("Nodes")]
		public event NodeBeforeEventHandler NodeAfterExpand;
		[Category("Nodes")]
		public event EventHandler ViewChanged;
		[Category("Nodes")]
		public event EventHandler ScrollChanged2;
		[Category("Nodes")]
		public event NodeEventHandler NodeResized;
		/// <summary>
		/// Uses the framework CancelEventHandler, so its arguments carry only a Cancel flag and no
		/// node.
		/// </summary>
		[Category("Nodes")]
		public event System.ComponentModel.CancelEventHandler NodeEditing;
		[Category("Group")]
		public event NodeEventHandler GroupSelected;
		[Category("Group")]
		public event NodeMouseEventHandler GroupMouseDown;
		[Category("Group")]
		public event NodeEventHandler GroupDoubleClick;
		[Category("Group")]
		public event NodeEventHandler GroupEnter;
		#endregion
		#region Properties
		/// <summary>
		/// Each Reset method below writes one fixed value through a property setter, so any work
		/// that setter does happens just as for an ordinary assignment; go by the property assigned
		/// in the body, which is not always the one the method name mentions.
		/// </summary>
		public void ResetFontStyle()
		{
			SelectedFontStyle = FontStyle.Regular;
		}
		public void ResetTooltip()
		{
			RenderBehavior = null;
		}
		public void ResetViewMode()
		{
			this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Default;
		}
		public void ResetAllNodes()
		{
			// Raises the collapsed notification for every node that is a key of selectedNodes, and
			// only after that loop calls ClearSelection, so handlers still see the selection as it
			// was.
			foreach (TreeNode2 node in selectedNodes.Keys)
			{
				RaiseNodeCollapsed(node);
			}
			ClearSelection();
		}
		public void ResetHoverNode()
		{
			NodeContextMenu = null;
		}
		public void ResetCurrentNode()
		{
			BackgroundContextMenu = null;
		}
		public void ResetPathSeparator()
		{
			// The C# literal "\\" is a single backslash character, so a path built with this
			// delimiter looks like Root\Child.
			PathDelimiter = "\\";
		}
		/// <summary>
		/// Overrides the virtual Control.ResetBackColor and restores the system Window colour
		/// rather than the inherited ambient colour.
		/// </summary>
		public override void ResetBackColor()
		{
			BackColor = SystemColors.Window;
		}
		public void ResetLayoutParts()
		{
			// Resets the left, right, top and bottom sides of padding one after another, so all
			// four return to their defaults and none is left out.
			padding.ResetLeft();
			padding.ResetRight();
			padding.ResetTop();
			padding.ResetBottom();
		}
		public void ResetBorderStyle()
		{
			BorderStyle = TreeBorderStyle.Fixed3D;
		}
		public void ResetForeColor()
		{
			// Assigns BorderColor, not ForeColor, and sets it to the system WindowText colour.
			BorderColor = SystemColors.WindowText;
		}
		public void ResetIndent()
		{
			// Sets LineWidth back to 1.
			LineWidth = 1;
		}
		public void ResetLineColor()
		{
			LineColor = SystemColors.GrayText;
		}
		public void ResetLineStyle()
		{
			this.LineStyle = Ui.Controls.LineStyle.Dot;
		}
		public void ResetItemSpacing()
		{
			// BoxSize goes back to 9; ResetItemSpacing changes nothing else.
			BoxSize = 9;
		}
		public void ResetAlignment()
		{
			BoxRenderStyle = ScrollKind.Themed;
		}
		public void ResetAllowDrag()
		{
			ShowBoxWithoutChildren = false;
		}
		public void ResetSelectionColor()
		{
			BoxSignColor = SystemColors.WindowText;
		}
		public void ResetDisabledColor()
		{
			BoxBorderColor = SystemColors.GrayText;
		}
		public void ResetHotAlignment()
		{
			BoxVisibility = ButtonKind.Always;
		}
		public void ResetGridBackColor()
		{
			BoxFillColor = SystemColors.Window;
		}
		public void ResetDropBackColor()
		{
			CheckHotFillColor = SystemColors.Window;
		}
		public void ResetHoverAlignment()
		{
			LineVisibility = ButtonKind.Always;
		}
		public void ResetScrollBars()
		{
			this.CheckStyle = Ui.Controls.CheckBoxStyle.None;
		}
		public void ResetTextPadding()
		{
			// LinesColumnWidth goes back to 19, the width that the List style in ApplyStyle sets
			// to 0.
			LinesColumnWidth = 19;
		}
		public void ResetCornerRadius()
		{
			CheckSize = 13;
		}
		public void ResetMaxLines()
		{
			CheckIndent = 1;
		}
		public void ResetRowCount()
		{
			ImageGap = 3;
		}
		public void ResetButtonAlignment()
		{
			CheckRenderStyle = ScrollKind.Themed;
		}
		public void ResetButtonStyle()
		{
			CheckBorderWidth = 1;
		}
		public void ResetHeaderBackColor()
		{
			CheckBorderColor = SystemColors.ControlDarkDark;
		}
		public void ResetFooterBackColor()
		{
			CheckFillColor = SystemColors.Window;
		}
		public void ResetTitleForeColor()
		{
			CheckTickColor = SystemColors.ControlText;
		}
		public void ResetSubtitleForeColor()
		{
			CheckHotTickColor = SystemColors.ControlText;
		}
		public void ResetCaptionForeColor()
		{
			CheckMixedColor = SystemColors.ControlText;
		}
		public void ResetBadgeForeColor()
		{
			CheckHotMixedColor = SystemColors.ControlText;
		}
		public void ResetTopMargin()
		{
			// ResetTopMargin and ResetBottomMargin put the wheel and scroll-button amounts back to
			// 10 each.
			WheelScrollAmount = 10;
		}
		public void ResetBottomMargin()
		{
			ScrollButtonAmount = 10;
		}
		public void ResetUnitKind()
		{
			this.ScrollGranularity = ScrollUnit.Node;
		}
		public void ResetAutoSize()
		{
			PreserveHorizontalScroll = false;
		}
		public void ResetWordWrap()
		{
			PreserveVerticalScroll = false;
		}
		public void ResetStartMode()
		{
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
		}
		public void ResetEndMode()
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
		}
		public void ResetDoubleBuffered()
		{
			// Sets MouseWheelScrolling to true and leaves the control's own DoubleBuffered setting
			// unchanged.
			MouseWheelScrolling = true;
		}
		public void ResetShowLines()
		{
			AllowGroupSelection = true;
		}
		public void ResetTextQuality()
		{
			GroupTextRendering = TextRenderingHint.AntiAlias;
		}
		public void ResetMenuFont()
		{
			// Copies the system menu font's family and size but forces the style to Regular, so a
			// bold system menu font still gives a regular group font.
			GroupFont = new Font(SystemInformation.MenuFont, FontStyle.Regular);
		}
		public void ResetShowIcons()
		{
			EditGroupOnDelayedClick = false;
		}
		public void ResetShowMarkers()
		{
			ShowGroupArrows = false;
		}
		public void ResetColumnSpacing()
		{
			GroupLeftPadding = 2;
		}
		public void ResetRowSpacing()
		{
			GroupTopPadding = 5;
		}
		public void ResetPaddingWidth()
		{
			GroupBottomPadding = 5;
		}
		public void ResetLayoutKind()
		{
			// GroupColorMode returns to Standard; ApplyStyle replaces it for the Office and XP
			// styles.
			this.GroupColorMode = ContextMenuKind.Standard;
		}
		public void ResetSeparatorColor()
		{
			GroupBackColor = SystemColors.ControlDark;
		}
		public void ResetSeparatorTextColor()
		{
			GroupForeColor = SystemColors.ControlText;
		}
		public void ResetSecondaryTextColor()
		{
			GroupLineColor = SystemColors.ControlText;
		}
		public void ResetHotTrackColor()
		{
			GroupHotBackColor = SystemColors.HotTrack;
		}
		public void ResetSelectedBackColor()
		{
			GroupSelectedBackColor = SystemColors.Highlight;
		}
		public void ResetFocusRectangle()
		{
			UseSelectedFontStyle = false;
		}
		public void ResetSelectedBorderColor()
		{
			GroupUnfocusedSelectedBackColor = SystemColors.Highlight;
		}
		public void ResetSelectedTextColor()
		{
			GroupSelectedForeColor = SystemColors.HighlightText;
		}
		public void ResetSelectedHoverTextColor()
		{
			GroupHotForeColor = SystemColors.HighlightText;
		}
		public void ResetAnimated()
		{
			ExpandGroupOnDragHover = true;
		}
		public void ResetInfoTextColor()
		{
			ImageBoxLineColor = SystemColors.InfoText;
		}
		public void ResetInfoBackColor()
		{
			ImageBoxBackColor = SystemColors.Info;
		}
		public void ResetTipBackColor()
		{
			ImageBoxSelectedBackColor = SystemColors.Info;
		}
		public void ResetControlBackColor()
		{
			ImageBoxColumnBackColor = SystemColors.Control;
		}
		public void ResetSelectable()
		{
			UseImageBoxGradient = false;
		}
		public void ResetDefaultAlignment()
		{
			ImageBoxGradientDirection = Rotation.Vertical;
		}
		public void ResetDefaultMode()
		{
			ImageBoxGradientColorMode = BevelStyle.Standard;
		}
		public void ResetImageLayout()
		{
			this.GroupBorders = GroupBorderStyle.None;
		}
		public void ResetHeaderFontStyle()
		{
			GroupHotFontStyle = FontStyle.Regular;
		}
		public void ResetHeaderVisible()
		{
			UseGroupHotFontStyle = false;
		}
		public void ResetFooterFontStyle()
		{
			GroupSelectedFontStyle = FontStyle.Regular;
		}
		public void ResetFooterVisible()
		{
			UseGroupSelectedFontStyle = false;
		}
		public void ResetTitleAlignment()
		{
			GroupGradientDirection = Rotation.Vertical;
		}
		public void ResetTitleMode()
		{
			GroupGradientColorMode = BevelStyle.Standard;
		}
		public void ResetTitleVisible()
		{
			DrawGroupWithGradient = true;
		}
		public void ResetGutterWidth()
		{
			// GroupPaddingLeft and GroupExtraHeight, below, are separate from GroupLeftPadding and
			// the group top and bottom paddings reset earlier.
			GroupPaddingLeft = 3;
		}
		public void ResetGutterHeight()
		{
			GroupExtraHeight = 5;
		}
		public void ResetWrapContent()
		{
			GroupHotTracking = true;
		}
		public void ResetPrimaryAction()
		{
			// A click on a group toggles it by default, while a double-click always expands it.
			GroupClickAction = NodeExpandAction.Toggle;
		}
		public void ResetSecondaryAction()
		{
			GroupDoubleClickAction = NodeExpandAction.Expand;
		}
		public void ResetBorderVisible()
		{
			CollapseOtherNodesOnGroupExpand = false;
		}
		public void ResetEnabledState()
		{
			SelectSameLevelOnly = false;
		}
		public void ResetExpandable()
		{
			ExpandGroupToFillSpace = false;
		}
		public void ResetCollapsible()
		{
			DrawImageBoxColumn = true;
		}
		public void ResetSortable()
		{
			ShowGroupImageBox = false;
		}
		public void ResetFilterable()
		{
			DrawImageBoxBorder = true;
		}
		public void ResetItemHeight()
		{
			ImageBoxWidth = 20;
		}
		public void ResetMaxItems()
		{
			ImageBoxTextGap = 6;
		}
		public void ResetSelectionMode()
		{
			// By default a plain click on a node does not expand it; only a double-click toggles
			// it, as set by the next method.
			NodeClickAction = NodeExpandAction.None;
		}
		public void ResetDefaultSelection()
		{
			NodeDoubleClickAction = NodeExpandAction.Toggle;
		}
		public void ResetMultiSelect()
		{
			CollapseSiblingsOnExpand = false;
		}
		public void ResetAutoExpand()
		{
			DrawNodesToRightExtent = false;
		}
		public void ResetHorizontalScroll()
		{
			ShowChangesImmediately = false;
		}
		public void ResetVerticalScroll()
		{
			ShowNodeHints = true;
		}
		public void ResetSmoothScroll()
		{
			ShowNodeTooltips = true;
		}
		public void ResetLoop()
		{
			NodesSelectable = true;
		}
		public void ResetAutoRepeat()
		{
			EditOnDelayedClick = true;
		}
		public void ResetTabStop()
		{
			NodeLabelsEditable = true;
		}
		public void ResetHotKey()
		{
			UserCanExpandCollapse = true;
		}
		public void ResetReadOnly()
		{
			ExpandNodeOnDragHover = true;
		}
		public void ResetGroupMode()
		{
			this.Indicators = ControlFlags.None;
		}
		public void ResetDelay()
		{
			// ItemSpacing returns to 0, so rows are not given any extra gap.
			ItemSpacing = 0;
		}
		public void ResetRowHeight()
		{
			// Takes its value from the control's current Font, so the result depends on when it is
			// called; for example, with Font.Height 15 the custom height becomes 15.
			CustomFontHeight = Font.Height;
		}
		public void ResetMaxWidth()
		{
			// 9999 is the default value for NodeMaxHeight.
			NodeMaxHeight = 9999;
		}
		public void ResetImageList()
		{
			ImageList = null;
		}
		public void ResetImageIndex()
		{
			// -1 lies below every valid ImageList index (0 and up) and is used here as the default
			// image index; DefaultSelectedImageIndex below uses the same value.
			DefaultImageIndex = -1;
		}
		public void ResetSelectedIndex()
		{
			DefaultSelectedImageIndex = -1;
		}
		public void ResetLeftOffset()
		{
			ImageStartOffset = 0;
		}
		public void ResetRightOffset()
		{
			ImageTextGap = 3;
		}
		public void ResetTextRenderingHint()
		{
			TextRenderingHint = TextRenderingHint.SystemDefault;
		}
		public void ResetHoverBackColor()
		{
			// Color.Empty reports IsEmpty as true and is distinct from every named or ARGB colour,
			// including transparent black; HotForeColor below is reset the same way.
			HotBackColor = Color.Empty;
		}
		public void ResetHoverForeColor()
		{
			HotForeColor = Color.Empty;
		}
		public void ResetPressedBackColor()
		{
			SelectedBackColor = SystemColors.Highlight;
		}
		public void ResetFaceColor()
		{
			SelectedInactiveBackColor = SystemColors.Control;
		}
		public void ResetShadowColor()
		{
			SelectedForeColor = SystemColors.HighlightText;
		}
		public void ResetCaptionStyle()
		{
			HotFontStyle = FontStyle.Regular;
		}
		public void ResetCaptionVisible()
		{
			UseHotFontStyle = false;
		}
		public void ResetRenderMode()
		{
			this.SelectionBehavior = Ui.Controls.SelectionMode.Standard;
		}
		#endregion
		/// <summary>
		/// Expands only the top-level nodes, one call each, and recalculates layout once after the
		/// loop instead of once per node.
		/// </summary>
		public void Expand()
		{
			foreach (TreeNode2 node in Nodes)
			{
				node.Expand();
			}
			RecalculateLayout();
		}
		/// <summary>
		/// Calls each root node's own ExpandAll, then lays out once.
		/// </summary>
		public void ExpandAll()
		{
			foreach (TreeNode2 node in Nodes)
			{
				node.ExpandAll();
			}
			RecalculateLayout();
		}
		/// <summary>
		/// Calls Collapse on each root node; ApplyLayout, below, calls each root's CollapseAll
		/// instead.
		/// </summary>
		public void CollapseAll()
		{
			foreach (TreeNode2 node in Nodes)
			{
				node.Collapse();
			}
			RecalculateLayout();
		}
		public void ApplyLayout()
		{
			foreach (TreeNode2 node in Nodes)
			{
				node.CollapseAll();
			}
			RecalculateLayout();
		}
		/// <summary>
		/// On Windows Vista and later (OS major version 6 and up, for example 6.1 on Windows 7),
		/// the two XP Explorer styles are replaced by Vista before the switch, so their cases below
		/// only run on earlier systems.
		/// </summary>
		public void ApplyStyle(NodeKind style)
		{
			if (Environment.OSVersion.Version.Major >= 6
				&& (style == NodeKind.XPExplorer || style == NodeKind.XPExplorerBar))
			{
				style = NodeKind.Vista;
			}
			switch (style)
			{
				// Every named case calls ResetStyle first, so settings from a previously applied
				// style never carry over into the new one.
				case NodeKind.Default:
					ResetStyle();
					return;
				case NodeKind.Plain:
					ResetStyle();
					BoxRenderStyle = ScrollKind.Flat;
					CheckRenderStyle = ScrollKind.Flat;
					BorderStyle = TreeBorderStyle.Solid;
					// Plain sets all four BorderIndentation sides to 1 to go with its solid
					// border.
					BorderIndentation.Top = 1;
					BorderIndentation.Left = 1;
					BorderIndentation.Bottom = 1;
					BorderIndentation.Right = 1;
					return;
				case NodeKind.Hyperlink:
					ResetStyle();
					NodeDoubleClickAction = NodeExpandAction.Expand;
					// Hyperlink look: a hot node is underlined in the HotTrack colour, and a
					// single click expands it.
					HotFontStyle = FontStyle.Underline;
					UseHotFontStyle = true;
					HotForeColor = SystemColors.HotTrack;
					NodeClickAction = NodeExpandAction.Expand;
					LineVisibility = ButtonKind.Never;
					this.SelectionBehavior = Ui.Controls.SelectionMode.HotTrack;
					return;
				case NodeKind.OutlookGroups:
					ResetStyle();
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					BorderStyle = TreeBorderStyle.None;
					BoxRenderStyle = ScrollKind.Flat;
					this.ScrollGranularity = ScrollUnit.Pixel;
					GroupClickAction = NodeExpandAction.Expand;
					CollapseOtherNodesOnGroupExpand = true;
					ExpandGroupToFillSpace = true;
					AllowGroupSelection = false;
					// The group font is three units larger than the control font and bold; for
					// example, an 8.25-point Font gives an 11.25-point bold group font.
					GroupFont = new Font(Font.Name, Font.Size + 3f, FontStyle.Bold);
					GroupGradientColorMode = BevelStyle.Standard;
					GroupBackColor = SystemColors.ActiveCaption;
					GroupForeColor = SystemColors.ActiveCaptionText;
					GroupSelectedBackColor = SystemColors.Info;
					GroupUnfocusedSelectedBackColor = SystemColors.Info;
					GroupSelectedForeColor = SystemColors.InfoText;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					ShowGroupImageBox = true;
					ImageBoxBackColor = SystemColors.InactiveCaption;
					ImageBoxSelectedBackColor = SystemColors.InactiveCaption;
					// Must run after GroupFont is assigned, so the width follows the new font; for
					// example, a group font height of 19 gives 28.5, which the int cast truncates
					// to 28.
					ImageBoxWidth = (int)(GroupFont.Height * 1.5);
					ImageBoxLineColor = SystemColors.ControlText;
					UseImageBoxGradient = true;
					return;
				case NodeKind.Vista:
					ResetStyle();
					BorderStyle = TreeBorderStyle.Solid;
					BoxRenderStyle = ScrollKind.Themed;
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					this.ScrollGranularity = ScrollUnit.Pixel;
					// Font is replaced from the system menu font first, and GroupFont is then
					// built from that new Font, so the two share name and size.
					Font = new Font(SystemInformation.MenuFont.FontFamily, SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
					GroupFont = new Font(Font.Name, Font.Size, FontStyle.Regular);
					this.GroupBorders = GroupBorderStyle.Line;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					ShowGroupArrows = true;
					return;
				case NodeKind.Office2007Blue:
				case NodeKind.Office2007Silver:
				case NodeKind.Office2007Black:
					ResetStyle();
					BorderStyle = TreeBorderStyle.Solid;
					// The style goes through GetArrowKind before StyleColors picks the border
					// colour; the group text colour below is chosen the same way.
					BorderColor = StyleColors.GetBorderColor(GetArrowKind(style));
					BoxRenderStyle = ScrollKind.Themed;
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					this.ScrollGranularity = ScrollUnit.Pixel;
					Font = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
					GroupFont = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
					GroupForeColor = StyleColors.GetTextColor(GetArrowKind(style));
					this.GroupBorders = GroupBorderStyle.Frame;
					GroupSelectedForeColor = Color.Black;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					// Only the three Office 2007 values reach this case, so exactly one branch
					// sets the matching GroupColorMode.
					switch (style)
					{
						case NodeKind.Office2007Blue:
							this.GroupColorMode = ContextMenuKind.Office2007Blue;
							break;
						case NodeKind.Office2007Silver:
							this.GroupColorMode = ContextMenuKind.Office2007Silver;
							break;
						case NodeKind.Office2007Black:
							this.GroupColorMode = ContextMenuKind.Office2007Black;
							break;
					}
					// These Office styles turn on ClearType grid-fitted text for both nodes and
					// groups.
					TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					GroupTextRendering = TextRenderingHint.ClearTypeGridFit;
					GroupHotTracking = false;
					ShowGroupArrows = true;
					return;
				case NodeKind.Office2007BlueBar:
				case NodeKind.Office2007SilverBar:
				case NodeKind.Office2007BlackBar:
					ResetStyle();
					BorderStyle = TreeBorderStyle.Solid;
					BorderColor = StyleColors.GetBorderColor(GetArrowKind(style));
					BoxRenderStyle = ScrollKind.Themed;
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					this.ScrollGranularity = ScrollUnit.Pixel;
					Font = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
					// The Bar variants use a fixed 11-point bold group font instead of the menu
					// font size, and take their text colour from GetBarTextColor.
					GroupFont = new Font("Calibri", 11f, FontStyle.Bold);
					GroupForeColor = StyleColors.GetBarTextColor(GetArrowKind(style));
					this.GroupBorders = GroupBorderStyle.Frame;
					GroupSelectedForeColor = Color.Black;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					switch (style)
					{
						case NodeKind.Office2007BlueBar:
							this.GroupColorMode = ContextMenuKind.Office2007BlueBar;
							break;
						case NodeKind.Office2007SilverBar:
							this.GroupColorMode = ContextMenuKind.Office2007SilverBar;
							break;
						case NodeKind.Office2007BlackBar:
							this.GroupColorMode = ContextMenuKind.Office2007BlackBar;
							break;
					}
					TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					GroupTextRendering = TextRenderingHint.ClearTypeGridFit;
					GroupHotTracking = false;
					ShowGroupArrows = true;
					return;
				case NodeKind.XPExplorer:
					ResetStyle();
					BorderStyle = TreeBorderStyle.Solid;
					BoxRenderStyle = ScrollKind.Themed;
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					this.ScrollGranularity = ScrollUnit.Pixel;
					GroupFont = new Font("Tahoma", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
					GroupForeColor = Color.Black;
					this.GroupBorders = GroupBorderStyle.Frame;
					GroupSelectedForeColor = Color.Black;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					this.GroupColorMode = ContextMenuKind.XPExplorer;
					GroupTextRendering = TextRenderingHint.SystemDefault;
					GroupHotTracking = false;
					ShowGroupArrows = true;
					return;
				case NodeKind.XPExplorerBar:
					ResetStyle();
					BorderStyle = TreeBorderStyle.Solid;
					BoxRenderStyle = ScrollKind.Themed;
					this.ViewControllerMode = Ui.Controls.ViewControllerStyle.Groups;
					this.ScrollGranularity = ScrollUnit.Pixel;
					GroupFont = new Font("Tahoma", 11f, FontStyle.Bold);
					// With visual styles active, group text is white; under the classic look it
					// falls back to ControlText.
					if (ThemeRenderer.IsAppThemed)
					{
						GroupForeColor = Color.White;
					}
					else
					{
						GroupForeColor = SystemColors.ControlText;
					}
					GroupSelectedForeColor = Color.Black;
					this.GroupBorders = GroupBorderStyle.Frame;
					GroupSelectedFontStyle = FontStyle.Bold;
					GroupHotFontStyle = FontStyle.Bold;
					this.GroupColorMode = ContextMenuKind.XPExplorerBar;
					GroupTextRendering = TextRenderingHint.SystemDefault;
					GroupHotTracking = false;
					ShowGroupArrows = true;
					return;
				case NodeKind.List:
					ResetStyle();
					// List style sets the lines column width to 0, turns off the user's expand and
					// collapse, and draws nodes out to the right extent.
					LinesColumnWidth = 0;
					BorderIndentation.Top = 1;
					BorderIndentation.Left = 1;
					BorderIndentation.Bottom = 1;
					BorderIndentation.Right = 1;
					NodeClickAction = NodeExpandAction.None;
					DrawNodesToRightExtent = true;
					UserCanExpandCollapse = false;
					return;
				// Any other value returns without calling ResetStyle, so the current properties
				// stay as they are.
				default:
					return;
			}
		}
		/// <summary>
		/// Clearing both flags makes the next paint lay the tree out again. With
		/// ShowChangesImmediately set, Refresh repaints at once, and RequestRepaint is still called
		/// afterwards in both cases.
		/// </summary>
		public void RecalculateLayout()
		{
			nodesLaidOut = false;
			layoutValid = false;
			if (ShowChangesImmediately)
			{
				Refresh();
			}
			RequestRepaint();
		}
		/// <summary>
		/// A node changed in a way that moves or resizes it: lay the tree out again.
		/// </summary>
		internal void InvalidateLayout()
		{
			RecalculateLayout();
		}

		/// <summary>
		/// DoLayoutRequired and RecalculateNodePositions, below, only forward to RecalculateLayout.
		/// </summary>
		private void DoLayoutRequired()
		{
			RecalculateLayout();
		}

		private void RecalculateNodePositions()
		{
			RecalculateLayout();
		}

		/// <summary>
		/// Every node is measured again on the next layout (a font or spacing changed).
		/// </summary>
		private void RecalculateNodeSizes()
		{
			// indexDirty is set before the layout request, so the next layout pass sees it already
			// set.
			indexDirty = true;
			RecalculateLayout();
		}

		/// <summary>
		/// Passes itemOnly as false, so the node's whole Bounds is repainted.
		/// </summary>
		public void InvalidateNode(TreeNode2 node)
		{
			InvalidateNode(node, false);
		}
		public void InvalidateNode(TreeNode2 node, bool itemOnly)
		{
			// Hidden nodes are skipped entirely, so no repaint is requested for them.
			if (node.Visible)
			{
				// ItemBounds covers the item only, while Bounds covers the whole node; both are in
				// view coordinates and are converted to client coordinates next.
				Rectangle rect = itemOnly ? node.Context.ItemBounds : node.Context.Bounds;
				rect = ViewToClient(rect);
				// Grows the rectangle by 2 pixels on each side and then stretches it to the
				// control's right edge. For example, client rectangle (40,100,60,18) becomes
				// (38,98,64,22), and with Width 200 the width becomes 162.
				rect.Inflate(2, 2);
				rect.Width = Width - rect.Left;
				Invalidate(rect);
			}
		}
		public void InvalidateNodeRow(TreeNode2 node, bool itemOnly)
		{
			if (node.Visible)
			{
				Rectangle rect;
				if (itemOnly)
				{
					rect = ViewToClient(node.Context.ItemBounds);
				}
				else
				{
					rect = ViewToClient(node.Context.Bounds);
				}
				// Unlike InvalidateNode, the rectangle is not inflated; it spans the full control
				// width from x = 0 at the node's own height.
				rect.X = 0;
				rect.Width = Width;
				Invalidate(rect);
			}
		}
		public void InvalidateNodeBounds(BookmarkNodeCollection nodes)
		{
			// Invalidates the collection's whole Bounds rectangle, converted to client
			// coordinates, with no visibility check.
			Invalidate(ViewToClient(nodes.Context.Bounds));
		}
		/// <summary>
		/// The four Translate methods are public wrappers: the first two map client to view
		/// coordinates, and the last two map view to client.
		/// </summary>
		public Point TranslatePoint(Point point)
		{
			return ClientToView(point);
		}
		public Rectangle TranslateRectangle(Rectangle rect)
		{
			return ClientToView(rect);
		}
		public Point TranslatePointFromView(Point point)
		{
			return ViewToClient(point);
		}
		public Rectangle TranslateRectangleFromView(Rectangle rect)
		{
			return ViewToClient(rect);
		}
		/// <summary>
		/// Returns whatever ScrollNodeIntoView reports when called with both of its flags set to
		/// true.
		/// </summary>
		public bool IsNodeVisible(TreeNode2 node)
		{
			return ScrollNodeIntoView(node, true, true);
		}
	}
}
