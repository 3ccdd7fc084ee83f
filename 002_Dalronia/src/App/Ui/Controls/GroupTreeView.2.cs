/*
 * Exposes the tree control's node and group events as wrappers over private delegate fields,
 * supplies a long run of Reset methods that each write one fixed default into one property, and
 * adds operations that change many settings at once or repaint parts of the view. ApplyNodeKind is
 * the bulk path: it first remaps some kinds when the OS major version is 6 or higher, then calls
 * ResetGraphicsCache and assigns a preset group of appearance and behavior properties. Expand,
 * ExpandAll, CollapseAll and RefreshNodes act on the top-level nodes and then call RefreshLayout,
 * which clears the layout and scroll validity flags, can repaint at once, and updates the scroll
 * bars. The Invalidate methods and the coordinate helpers convert geometry through OffsetToClient
 * or OffsetFromClient before handing rectangles to the caller or to Invalidate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Ui.Styling;

namespace App.Ui.Controls
{
    partial class GroupTreeView : Control
    {
        /// <summary>
        /// Each event in this file only forwards add and remove to a private delegate field with
        /// the same name in lower camel case, so subscribers are stored there and are called
        /// wherever that field is invoked. The Category attribute lists these under Nodes in a
        /// property grid.
        /// </summary>
        [Category("Nodes")]
        public event EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        [Category("Nodes")]
        public event DragEventHandler NodeDragEnter
        {
            add { nodeDragEnter += value; }
            remove { nodeDragEnter -= value; }
        }

        [Category("Nodes")]
        public event DragEventHandler NodeDragOver
        {
            add { nodeDragOver += value; }
            remove { nodeDragOver -= value; }
        }

        [Category("Nodes")]
        public event NodeMouseEventHandler NodeClicked
        {
            add { nodeClicked += value; }
            remove { nodeClicked -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeDoubleClicked
        {
            add { nodeDoubleClicked += value; }
            remove { nodeDoubleClicked -= value; }
        }

        [Category("Nodes")]
        public event NodeMouseEventHandler NodeMouseDown
        {
            add { nodeMouseDown += value; }
            remove { nodeMouseDown -= value; }
        }

        [Category("Nodes")]
        public event NodeMouseEventHandler NodeMouseUp
        {
            add { nodeMouseUp += value; }
            remove { nodeMouseUp -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyEventHandler NodeKeyDown
        {
            add { nodeKeyDown += value; }
            remove { nodeKeyDown -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyHandler NodeKeyPress
        {
            add { nodeKeyPress += value; }
            remove { nodeKeyPress -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeRemoved
        {
            add { nodeRemoved += value; }
            remove { nodeRemoved -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeAdded
        {
            add { nodeAdded += value; }
            remove { nodeAdded -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyHandler NodeMoved
        {
            add { nodeMoved += value; }
            remove { nodeMoved -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeTextChanged
        {
            add { nodeTextChanged += value; }
            remove { nodeTextChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyHandler NodeStateChanged
        {
            add { nodeStateChanged += value; }
            remove { nodeStateChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeImageChanged
        {
            add { nodeImageChanged += value; }
            remove { nodeImageChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyHandler NodeColorChanged
        {
            add { nodeColorChanged += value; }
            remove { nodeColorChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeEventHandler NodeFontChanged
        {
            add { nodeFontChanged += value; }
            remove { nodeFontChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeSizeHandler NodeLayoutChanged
        {
            add { nodeLayoutChanged += value; }
            remove { nodeLayoutChanged -= value; }
        }

        [Category("Nodes")]
        public event NodeSizeHandler NodeSizeChanged
        {
            add { nodeSizeChanged += value; }
            remove { nodeSizeChanged -= value; }
        }

        [Category("Nodes")]
        public event EventHandler ViewChanged
        {
            add { viewChanged += value; }
            remove { viewChanged -= value; }
        }

        /// <summary>
        /// NodeSelecting uses NodeCancelHandler, so a handler is given a chance to respond before a
        /// selection; the effect of its answer is decided where nodeSelecting is raised.
        /// </summary>
        [Category("Nodes")]
        public event NodeCancelHandler NodeSelecting
        {
            add { nodeSelecting += value; }
            remove { nodeSelecting -= value; }
        }

        [Category("Nodes")]
        public event NodeKeyHandler NodeDeselected
        {
            add { nodeDeselected += value; }
            remove { nodeDeselected -= value; }
        }

        /// <summary>
        /// CancelEventArgs carries a Cancel flag that a handler can set; what the control does with
        /// that flag is decided where nodeExpanding is raised.
        /// </summary>
        [Category("Nodes")]
        public event CancelEventHandler NodeExpanding
        {
            add { nodeExpanding += value; }
            remove { nodeExpanding -= value; }
        }

        /// <summary>
        /// The four Group events follow the same forwarding pattern but are listed under the Group
        /// category, apart from the per-node mouse events above.
        /// </summary>
        [Category("Group")]
        public event NodeMouseEventHandler GroupClicked
        {
            add { groupClicked += value; }
            remove { groupClicked -= value; }
        }

        [Category("Group")]
        public event NodeEventHandler GroupDoubleClicked
        {
            add { groupDoubleClicked += value; }
            remove { groupDoubleClicked -= value; }
        }

        [Category("Group")]
        public event NodeMouseEventHandler GroupMouseDown
        {
            add { groupMouseDown += value; }
            remove { groupMouseDown -= value; }
        }

        [Category("Group")]
        public event NodeMouseEventHandler GroupMouseUp
        {
            add { groupMouseUp += value; }
            remove { groupMouseUp -= value; }
        }

        /// <summary>
        /// Each Reset method from here down writes one fixed value through a property setter, so
        /// any work that setter does runs just as for a normal assignment; the property changed is
        /// the one assigned in the body.
        /// </summary>
        public void ResetHeaderFontStyle()
        {
            SelectedFontStyle = FontStyle.Regular;
        }

        /// <summary>
        /// Clears GroupController to null; no other group state is touched.
        /// </summary>
        public void ResetTag()
        {
            GroupController = null;
        }

        /// <summary>
        /// Puts ViewControllers back to StyleKind.Default, undoing the StyleKind.Group value that
        /// the Caption, Group, Warning, Caution, Failure and Alarm presets in ApplyNodeKind assign.
        /// </summary>
        public void ResetStyleKind()
        {
            ViewControllers = StyleKind.Default;
        }

        /// <summary>
        /// Calls OnNodeExpanded once for each node that has an entry in nodeStates, and only
        /// afterwards empties the states, so every recorded node is handed to OnNodeExpanded while
        /// its entry still exists.
        /// </summary>
        public void RemoveAllNodeStates()
        {
            foreach (TreeViewNode node in nodeStates.Keys)
            {
                OnNodeExpanded(node);
            }

            ClearNodeStates();
        }

        public void ResetCaption()
        {
            NodeContextMenu = null;
        }

        public void ResetTooltip()
        {
            BackgroundContextMenu = null;
        }

        /// <summary>
        /// The C# literal "\\" is a single backslash character, so the default separator is one
        /// character long.
        /// </summary>
        public void ResetPathSeparator()
        {
            PathSeparator = "\\";
        }

        public override void ResetBackColor()
        {
            BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Resets position and range on both the vertical and the horizontal axis of scrollBars;
        /// layoutValid and scrollValid are not changed here.
        /// </summary>
        public void ResetScrollState()
        {
            scrollBars.ResetVerticalPosition();
            scrollBars.ResetVerticalRange();
            scrollBars.ResetHorizontalPosition();
            scrollBars.ResetHorizontalRange();
        }

        /// <summary>
        /// Themed is the default frame; the Bordered preset and the grouped presets in
        /// ApplyNodeKind switch it to Solid, and Caption switches it to None.
        /// </summary>
        public void ResetBorderStyle()
        {
            BorderStyle = FrameStyle.Themed;
        }

        public void ResetTextColor()
        {
            BorderColor = SystemColors.WindowText;
        }

        public void ResetLineWidth()
        {
            LineWidth = 1;
        }

        public void ResetLineColor()
        {
            LineColor = SystemColors.GrayText;
        }

        public void ResetLineStyle()
        {
            LineStyle = LineStyle.Dot;
        }

        /// <summary>
        /// Sets BoxLength to 9; the box drawing mode is restored separately by ResetSizeMode below.
        /// </summary>
        public void ResetIndent()
        {
            BoxLength = 9;
        }

        /// <summary>
        /// SizeMode.Standard is the default box drawing; the Bordered and Caption presets in
        /// ApplyNodeKind set it to Flat.
        /// </summary>
        public void ResetSizeMode()
        {
            BoxDrawing = SizeMode.Standard;
        }

        public void ResetShowRoot()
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

        public void ResetAlignment()
        {
            BoxVisibility = Alignment.Visible;
        }

        public void ResetInnerBackColor()
        {
            BoxOuterColor = SystemColors.Window;
        }

        public void ResetHoverBackColor()
        {
            CheckHotFillColor = SystemColors.Window;
        }

        /// <summary>
        /// LineVisibility defaults to Visible; the HotTrack preset in ApplyNodeKind sets it to
        /// Hidden.
        /// </summary>
        public void ResetAnchor()
        {
            LineVisibility = Alignment.Visible;
        }

        public void ResetDropMode()
        {
            CheckStyle = BoxKind.None;
        }

        /// <summary>
        /// LineColumnWidth defaults to 19; the List preset in ApplyNodeKind sets it to 0.
        /// </summary>
        public void ResetItemHeight()
        {
            LineColumnWidth = 19;
        }

        /// <summary>
        /// Sets CheckSize to 13; the gaps beside it default to 1 on the left and 3 on the right in
        /// the next two methods.
        /// </summary>
        public void ResetFontSize()
        {
            CheckSize = 13;
        }

        public void ResetGridWidth()
        {
            CheckLeftGap = 1;
        }

        public void ResetGridSpacing()
        {
            CheckRightGap = 3;
        }

        /// <summary>
        /// CheckDrawMode defaults to Standard; the Bordered preset sets it to Flat.
        /// </summary>
        public void ResetDockMode()
        {
            CheckDrawMode = SizeMode.Standard;
        }

        public void ResetDepth()
        {
            CheckBorderWidth = 1;
        }

        public void ResetShadowColor()
        {
            CheckBorderColor = SystemColors.ControlDarkDark;
        }

        public void ResetSelectBackColor()
        {
            CheckFillColor = SystemColors.Window;
        }

        public void ResetGlyphColor()
        {
            CheckMarkColor = SystemColors.ControlText;
        }

        public void ResetButtonColor()
        {
            CheckMarkHotColor = SystemColors.ControlText;
        }

        public void ResetCheckColor()
        {
            CheckMixedColor = SystemColors.ControlText;
        }

        public void ResetBorderColor()
        {
            CheckMixedHotColor = SystemColors.ControlText;
        }

        /// <summary>
        /// WheelScrollAmount and, in the next method, ButtonScrollAmount both default to 10.
        /// </summary>
        public void ResetCornerSize()
        {
            WheelScrollAmount = 10;
        }

        public void ResetCornerRadius()
        {
            ButtonScrollAmount = 10;
        }

        /// <summary>
        /// The default granularity is IndentMode.Node; every preset in ApplyNodeKind from Caption
        /// through Alarm replaces it with IndentMode.Pixel.
        /// </summary>
        public void ResetUnitKind()
        {
            ScrollGranularity = IndentMode.Node;
        }

        public void ResetUseAnimation()
        {
            KeepHorizontalScroll = false;
        }

        public void ResetAutoScroll()
        {
            KeepVerticalScroll = false;
        }

        /// <summary>
        /// Both scroll bars default to ConnectorKind.Automatic, vertical here and horizontal in the
        /// next method.
        /// </summary>
        public void ResetConnectorStyle()
        {
            VerticalScrollBarMode = ConnectorKind.Automatic;
        }

        public void ResetArrowStyle()
        {
            HorizontalScrollBarMode = ConnectorKind.Automatic;
        }

        public void ResetShowGrid()
        {
            MouseWheelScrolls = true;
        }

        /// <summary>
        /// Group nodes are selectable by default; the Caption preset turns this off.
        /// </summary>
        public void ResetWordWrap()
        {
            GroupNodesSelectable = true;
        }

        /// <summary>
        /// The group default is AntiAlias, while ResetTextRenderingHint below gives nodes
        /// SystemDefault; the Warning through Query presets use ClearTypeGridFit for both, and
        /// Failure and Alarm set the group hint to SystemDefault.
        /// </summary>
        public void ResetTextRendering()
        {
            GroupTextRendering = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        /// <summary>
        /// Builds a new regular-style Font from the system menu font on each call, so repeated
        /// resets create separate Font instances.
        /// </summary>
        public void ResetTitleFont()
        {
            GroupFont = new Font(SystemInformation.MenuFont, FontStyle.Regular);
        }

        public void ResetTrimming()
        {
            DelayedGroupEdit = false;
        }

        public void ResetSingleLine()
        {
            ShowGroupArrows = false;
        }

        /// <summary>
        /// GroupIndent defaults to 2, and the spacing above and below a group defaults to 5 each in
        /// the next two methods.
        /// </summary>
        public void ResetPadding()
        {
            GroupIndent = 2;
        }

        public void ResetSpacing()
        {
            GroupTopSpacing = 5;
        }

        public void ResetMargin()
        {
            GroupBottomSpacing = 5;
        }

        /// <summary>
        /// IconAlignment.Standard is the neutral coloring; the message-style presets in
        /// ApplyNodeKind replace it with the matching IconAlignment value for their kind.
        /// </summary>
        public void ResetIconAlignment()
        {
            GroupColoring = IconAlignment.Standard;
        }

        public void ResetHeaderColor()
        {
            GroupBackColor = SystemColors.ControlDark;
        }

        public void ResetHeaderTextColor()
        {
            GroupForeColor = SystemColors.ControlText;
        }

        public void ResetHeaderBorderColor()
        {
            GroupLineColor = SystemColors.ControlText;
        }

        public void ResetHoverColor()
        {
            GroupHotBackColor = SystemColors.HotTrack;
        }

        public void ResetSelectedColor()
        {
            GroupSelectedBackColor = SystemColors.Highlight;
        }

        public void ResetShowIcons()
        {
            UseSelectedFontStyle = false;
        }

        public void ResetSelectedBackColor()
        {
            GroupSelectedInactiveBackColor = SystemColors.Highlight;
        }

        public void ResetSelectedTextColor()
        {
            GroupSelectedForeColor = SystemColors.HighlightText;
        }

        public void ResetHoverTextColor()
        {
            GroupHotForeColor = SystemColors.HighlightText;
        }

        public void ResetAllowDrag()
        {
            GroupDragExpand = true;
        }

        public void ResetToolTipTextColor()
        {
            ImageBoxLineColor = SystemColors.InfoText;
        }

        public void ResetToolTipBackColor()
        {
            ImageBoxBackColor = SystemColors.Info;
        }

        public void ResetToolTipBorderColor()
        {
            ImageBoxSelectedBackColor = SystemColors.Info;
        }

        public void ResetGroupBackColor()
        {
            ImageBoxColumnBackColor = SystemColors.Control;
        }

        public void ResetShowToolTips()
        {
            ImageBoxGradient = false;
        }

        public void ResetHeaderAlignment()
        {
            ImageBoxGradientDirection = BackgroundPolicy.Vertical;
        }

        public void ResetHeaderSizing()
        {
            ImageBoxGradientColorMode = BorderStyle3D.Linear;
        }

        /// <summary>
        /// ScrollMode.Full is the default group border; the Group preset uses Separator and the
        /// message-style presets use Outline.
        /// </summary>
        public void ResetScrollMode()
        {
            GroupBorders = ScrollMode.Full;
        }

        public void ResetBoldFontStyle()
        {
            GroupHotFontStyle = System.Drawing.FontStyle.Regular;
        }

        public void ResetUseMnemonic()
        {
            UseGroupHotFontStyle = false;
        }

        public void ResetItalicFontStyle()
        {
            GroupSelectedFontStyle = FontStyle.Regular;
        }

        public void ResetAutoSize()
        {
            UseGroupSelectedFontStyle = false;
        }

        public void ResetContentAlignment()
        {
            GroupGradientDirection = BackgroundPolicy.Vertical;
        }

        public void ResetContentSizing()
        {
            GroupGradientColorMode = BorderStyle3D.Linear;
        }

        /// <summary>
        /// The group gradient is on by default, whereas the image box gradient reset two methods
        /// above is off by default.
        /// </summary>
        public void ResetAutoEllipsis()
        {
            GroupGradient = true;
        }

        public void ResetBorderWidth()
        {
            GroupLeftPadding = 3;
        }

        public void ResetBorderRadius()
        {
            GroupHeightPadding = 5;
        }

        /// <summary>
        /// Group hot tracking defaults to on; every preset from Warning through Alarm turns it off.
        /// </summary>
        public void ResetWrapText()
        {
            GroupHotTracking = true;
        }

        /// <summary>
        /// A group click toggles by default and a double click expands (next method); the Caption
        /// preset changes the click action to Expand.
        /// </summary>
        public void ResetExpandMode()
        {
            GroupClickAction = ExpandMode.Toggle;
        }

        public void ResetCollapseMode()
        {
            GroupDoubleClickAction = ExpandMode.Expand;
        }

        /// <summary>
        /// Single-expand mode is off by default; the Caption preset turns it on together with
        /// GroupFillSpareSpace.
        /// </summary>
        public void ResetAllowCollapse()
        {
            GroupSingleExpand = false;
        }

        public void ResetAllowSelect()
        {
            SameLevelSelectionOnly = false;
        }

        public void ResetAllowEdit()
        {
            GroupFillSpareSpace = false;
        }

        public void ResetAllowResize()
        {
            ImageBoxColumnVisible = true;
        }

        /// <summary>
        /// The group image box is hidden by default; the Caption preset shows it and sizes it from
        /// the group font.
        /// </summary>
        public void ResetShowDivider()
        {
            GroupShowImageBox = false;
        }

        public void ResetShowHeader()
        {
            ImageBoxBorderVisible = true;
        }

        /// <summary>
        /// ImageBoxWidth defaults to 20 with a text gap of 6; the Caption preset overrides the
        /// width with one and a half times the group font height.
        /// </summary>
        public void ResetRowHeight()
        {
            ImageBoxWidth = 20;
        }

        public void ResetColumnSpacing()
        {
            ImageBoxTextGap = 6;
        }

        /// <summary>
        /// A node click does nothing by default and a double click toggles (next method); the
        /// HotTrack preset sets both to Expand.
        /// </summary>
        public void ResetHoverMode()
        {
            NodeClickAction = ExpandMode.None;
        }

        public void ResetDragMode()
        {
            NodeDoubleClickAction = ExpandMode.Toggle;
        }

        public void ResetAllowDrop()
        {
            CollapseSiblingsOnNodeExpand = false;
        }

        /// <summary>
        /// Nodes do not span the full width by default; the List preset turns this on.
        /// </summary>
        public void ResetShowLines()
        {
            NodeFullWidth = false;
        }

        /// <summary>
        /// With UpdateImmediately false, RefreshLayout marks the layout invalid and updates the
        /// scroll bars without calling Refresh.
        /// </summary>
        public void ResetAutoRefresh()
        {
            UpdateImmediately = false;
        }

        public void ResetAutoLayout()
        {
            ShowNodeTooltips = true;
        }

        public void ResetDoubleBuffer()
        {
            UseNodeTooltips = true;
        }

        public void ResetShowCheckBoxes()
        {
            NodesSelectable = true;
        }

        public void ResetTriStateCheck()
        {
            EditOnDelayedClick = true;
        }

        public void ResetMultiSelect()
        {
            NodeLabelEdit = true;
        }

        /// <summary>
        /// Users may expand and collapse nodes by default; the List preset turns this off.
        /// </summary>
        public void ResetHideSelection()
        {
            UserExpandCollapse = true;
        }

        public void ResetFullRowSelect()
        {
            NodeDragExpand = true;
        }

        public void ResetSortMode()
        {
            Indicators = SortMode.None;
        }

        public void ResetScrollOffset()
        {
            NodeGap = 0;
        }

        /// <summary>
        /// Reads Font.Height at the moment of the call, so a 15-pixel font height gives
        /// MinNodeHeight 15; a later Font change does not update it through this method.
        /// </summary>
        public void ResetLineHeight()
        {
            MinNodeHeight = Font.Height;
        }

        /// <summary>
        /// 9999 sets a large upper bound on node height.
        /// </summary>
        public void ResetMaxWidth()
        {
            MaxNodeHeight = 9999;
        }

        public void ResetImageList()
        {
            ImageList = null;
        }

        /// <summary>
        /// Both default image indexes are reset to -1, which lies outside any zero-based list
        /// index.
        /// </summary>
        public void ResetSelectedIndex()
        {
            DefaultImageIndex = -1;
        }

        public void ResetFocusedIndex()
        {
            DefaultSelectedImageIndex = -1;
        }

        public void ResetStartIndex()
        {
            ImageLeftGap = 0;
        }

        public void ResetVisibleCount()
        {
            ImageRightGap = 3;
        }

        public void ResetTextRenderingHint()
        {
            TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
        }

        /// <summary>
        /// Color.Empty clears HotBackColor here and HotForeColor in the next method; the HotTrack
        /// preset sets HotForeColor to SystemColors.HotTrack.
        /// </summary>
        public void ResetLineShade()
        {
            HotBackColor = Color.Empty;
        }

        public void ResetHotBackColor()
        {
            HotForeColor = Color.Empty;
        }

        public void ResetAccentColor()
        {
            SelectedBackColor = SystemColors.Highlight;
        }

        public void ResetBackgroundTone()
        {
            UnfocusedSelectedBackColor = SystemColors.Control;
        }

        public void ResetPressedTextColor()
        {
            SelectedForeColor = SystemColors.HighlightText;
        }

        /// <summary>
        /// The hot font style defaults to Regular and is not applied (next method); the HotTrack
        /// preset sets Underline and turns UseHotFontStyle on.
        /// </summary>
        public void ResetUnderlineStyle()
        {
            HotFontStyle = FontStyle.Regular;
        }

        public void ResetUnderlineLinks()
        {
            UseHotFontStyle = false;
        }

        /// <summary>
        /// Single selection is the default; the HotTrack preset switches to ClickMode.Multiple.
        /// </summary>
        public void ResetLinkStyle()
        {
            SelectionMode = ClickMode.Single;
        }

        /// <summary>
        /// Calls Expand on each top-level node in Nodes only, leaving deeper levels to what each
        /// node's Expand does, then runs one RefreshLayout after the loop instead of one per node.
        /// </summary>
        public void Expand()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.Expand();
            }

            RefreshLayout();
        }

        /// <summary>
        /// Calls ExpandAll on each top-level node, then refreshes the layout once.
        /// </summary>
        public void ExpandAll()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.ExpandAll();
            }

            RefreshLayout();
        }

        /// <summary>
        /// Calls Collapse, not CollapseAll, on each top-level node before refreshing the layout
        /// once.
        /// </summary>
        public void CollapseAll()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.Collapse();
            }

            RefreshLayout();
        }

        /// <summary>
        /// Calls CollapseAll on each top-level node, then refreshes the layout once.
        /// </summary>
        public void RefreshNodes()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.CollapseAll();
            }

            RefreshLayout();
        }

        /// <summary>
        /// Applies a preset for the given kind. Each case calls ResetGraphicsCache first and then
        /// assigns only the properties it lists; every other property keeps its previous value, so
        /// applying two kinds in a row can combine their settings, and a kind with no matching case
        /// changes nothing.
        /// </summary>
        public void ApplyNodeKind(NodeKind kind)
        {
            // When the OS major version is 6 or higher, Failure and Alarm are swapped for Group
            // before the main switch. Their own cases below therefore run only on earlier
            // versions; for example Alarm on version 6.1 applies the Group preset.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                switch (kind)
                {
                    case NodeKind.Failure:
                    case NodeKind.Alarm:
                        kind = NodeKind.Group;
                        break;
                }
            }

            switch (kind)
            {
                // Plain only resets the graphics cache and assigns nothing else.
                case NodeKind.Plain:
                    ResetGraphicsCache();
                    break;
                // Bordered switches box and check drawing to Flat, uses a solid frame, and sets a
                // 1-pixel BorderIndent on all four sides.
                case NodeKind.Bordered:
                    ResetGraphicsCache();
                    BoxDrawing = SizeMode.Flat;
                    CheckDrawMode = SizeMode.Flat;
                    BorderStyle = FrameStyle.Solid;
                    BorderIndent.Top = 1;
                    BorderIndent.Left = 1;
                    BorderIndent.Bottom = 1;
                    BorderIndent.Right = 1;
                    break;

                // HotTrack makes single clicks and double clicks expand, underlines hot nodes in
                // the system hot-track color, hides the lines and allows multiple selection.
                case NodeKind.HotTrack:
                    ResetGraphicsCache();
                    NodeDoubleClickAction = ExpandMode.Expand;
                    HotFontStyle = FontStyle.Underline;
                    UseHotFontStyle = true;
                    HotForeColor = SystemColors.HotTrack;
                    NodeClickAction = ExpandMode.Expand;
                    LineVisibility = Alignment.Hidden;
                    SelectionMode = ClickMode.Multiple;
                    break;
                // Caption builds a grouped view without a frame in which only one group is
                // expanded at a time, groups fill spare space and cannot be selected, and headers
                // use caption colors with an image box.
                case NodeKind.Caption:
                    ResetGraphicsCache();
                    ViewControllers = StyleKind.Group;
                    BorderStyle = FrameStyle.None;
                    BoxDrawing = SizeMode.Flat;
                    ScrollGranularity = IndentMode.Pixel;
                    GroupClickAction = ExpandMode.Expand;
                    GroupSingleExpand = true;
                    GroupFillSpareSpace = true;
                    GroupNodesSelectable = false;
                    // The group font takes the current Font's name, is 3 units larger and bold; a
                    // 9-point Font gives a 12-point bold group font.
                    GroupFont = new Font(Font.Name, Font.Size + 3, FontStyle.Bold);
                    GroupGradientColorMode = BorderStyle3D.Linear;
                    GroupBackColor = SystemColors.ActiveCaption;
                    GroupForeColor = SystemColors.ActiveCaptionText;
                    GroupSelectedBackColor = SystemColors.Info;
                    GroupSelectedInactiveBackColor = SystemColors.Info;
                    GroupSelectedForeColor = SystemColors.InfoText;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    GroupShowImageBox = true;
                    ImageBoxBackColor = SystemColors.InactiveCaption;
                    ImageBoxSelectedBackColor = SystemColors.InactiveCaption;
                    // Runs after GroupFont is assigned above, so it uses the new font's height;
                    // the product is truncated toward zero, so a height of 19 gives 28.5 and then
                    // 28.
                    ImageBoxWidth = (int)(GroupFont.Height * 1.5);
                    ImageBoxLineColor = SystemColors.ControlText;
                    ImageBoxGradient = true;
                    break;

                // Group uses a solid frame with standard boxes, the menu font for nodes and group
                // headers, separators between groups, bold hot and selected group text, and group
                // arrows.
                case NodeKind.Group:
                    ResetGraphicsCache();
                    BorderStyle = FrameStyle.Solid;
                    BoxDrawing = SizeMode.Standard;
                    ViewControllers = StyleKind.Group;
                    ScrollGranularity = IndentMode.Pixel;
                    // Font is built from the menu font's family and point size; GroupFont on the
                    // next line reads Font.Name and Font.Size, so it must follow this assignment
                    // to copy the new font.
                    Font = new Font(SystemInformation.MenuFont.FontFamily, SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
                    GroupFont = new Font(Font.Name, Font.Size, FontStyle.Regular);
                    GroupBorders = ScrollMode.Separator;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    ShowGroupArrows = true;
                    break;

                // Warning, Information and Question share one preset: Calibri at the menu font
                // size for nodes and groups, outlined groups, ClearType text, no group hot
                // tracking, and arrows shown.
                case NodeKind.Warning:
                case NodeKind.Information:
                case NodeKind.Question:
                    ResetGraphicsCache();
                    BorderStyle = FrameStyle.Solid;
                    // GetColorTheme receives the current kind, so each of the three kinds gets its
                    // own border color and, below, its own group text color from BorderPainter.
                    BorderColor = BorderPainter.GetBorderColor(GetColorTheme(kind));
                    BoxDrawing = SizeMode.Standard;
                    ViewControllers = StyleKind.Group;
                    ScrollGranularity = IndentMode.Pixel;
                    Font = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
                    GroupFont = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
                    GroupForeColor = BorderPainter.GetForeColor(GetColorTheme(kind));
                    GroupBorders = ScrollMode.Outline;
                    GroupSelectedForeColor = Color.Black;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    // The outer case admits only these three kinds, so exactly one branch here
                    // sets GroupColoring to match the kind.
                    switch (kind)
                        {
                        case NodeKind.Warning:
                            GroupColoring = IconAlignment.Warning;
                            break;
                        case NodeKind.Information:
                            GroupColoring = IconAlignment.Information;
                            break;
                        case NodeKind.Question:
                            GroupColoring = IconAlignment.Question;
                            break;
                    }
                    TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupHotTracking = false;
                    ShowGroupArrows = true;
                    break;

                // Caution, Notice and Query match the preset above except that the group font is a
                // fixed Calibri 11 bold and the group text color comes from GetCaptionColor
                // instead of GetForeColor.
                case NodeKind.Caution:
                case NodeKind.Notice:
                case NodeKind.Query:
                    ResetGraphicsCache();
                    BorderStyle = FrameStyle.Solid;
                    BorderColor = BorderPainter.GetBorderColor(GetColorTheme(kind));
                    BoxDrawing = SizeMode.Standard;
                    ViewControllers = StyleKind.Group;
                    ScrollGranularity = IndentMode.Pixel;
                    Font = new Font("Calibri", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
                    GroupFont = new Font("Calibri", 11f, FontStyle.Bold);
                    GroupForeColor = BorderPainter.GetCaptionColor(GetColorTheme(kind));
                    GroupBorders = ScrollMode.Outline;
                    GroupSelectedForeColor = Color.Black;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    switch (kind)
                        {
                        case NodeKind.Caution:
                            GroupColoring = IconAlignment.Caution;
                            break;
                        case NodeKind.Notice:
                            GroupColoring = IconAlignment.Notice;
                            break;
                        case NodeKind.Query:
                            GroupColoring = IconAlignment.Query;
                            break;
                    }
                    TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupHotTracking = false;
                    ShowGroupArrows = true;
                    break;

                // Failure is reached only when the OS major version is below 6; it leaves Font
                // unchanged and gives groups Tahoma at the menu font size with black text.
                case NodeKind.Failure:
                    ResetGraphicsCache();
                    BorderStyle = FrameStyle.Solid;
                    BoxDrawing = SizeMode.Standard;
                    ViewControllers = StyleKind.Group;
                    ScrollGranularity = IndentMode.Pixel;
                    GroupFont = new Font("Tahoma", SystemInformation.MenuFont.SizeInPoints, FontStyle.Regular);
                    GroupForeColor = Color.Black;
                    GroupBorders = ScrollMode.Outline;
                    GroupSelectedForeColor = Color.Black;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    GroupColoring = IconAlignment.Failure;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    GroupHotTracking = false;
                    ShowGroupArrows = true;
                    break;

                // Alarm is likewise reached only below major version 6 and uses a fixed Tahoma 11
                // bold group font.
                case NodeKind.Alarm:
                    ResetGraphicsCache();
                    BorderStyle = FrameStyle.Solid;
                    BoxDrawing = SizeMode.Standard;
                    ViewControllers = StyleKind.Group;
                    ScrollGranularity = IndentMode.Pixel;
                    GroupFont = new Font("Tahoma", 11f, FontStyle.Bold);

                    // Group text is white when ViewTabHost.IsAppThemed is true and the system
                    // control text color otherwise.
                    if (ViewTabHost.IsAppThemed)
                    {
                        GroupForeColor = Color.White;
                    }
                    else
                    {
                        GroupForeColor = SystemColors.ControlText;
                    }

                    GroupSelectedForeColor = Color.Black;
                    GroupBorders = ScrollMode.Outline;
                    GroupSelectedFontStyle = FontStyle.Bold;
                    GroupHotFontStyle = FontStyle.Bold;
                    GroupColoring = IconAlignment.Alarm;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    GroupHotTracking = false;
                    ShowGroupArrows = true;
                    break;

                // List removes the line column, adds a 1-pixel border indent, makes rows full
                // width, and turns off both click expansion and user expand and collapse.
                case NodeKind.List:
                    ResetGraphicsCache();
                    LineColumnWidth = 0;
                    BorderIndent.Top = 1;
                    BorderIndent.Left = 1;
                    BorderIndent.Bottom = 1;
                    BorderIndent.Right = 1;
                    NodeClickAction = ExpandMode.None;
                    NodeFullWidth = true;
                    UserExpandCollapse = false;
                    break;
            }
        }

        /// <summary>
        /// Clears layoutValid and scrollValid before Refresh and UpdateScrollBars run, so both run
        /// with the flags already false.
        /// </summary>
        public void RefreshLayout()
        {
            layoutValid = false;
            scrollValid = false;

            // When UpdateImmediately is false no repaint is forced here, but UpdateScrollBars
            // still runs either way.
            if (UpdateImmediately)
            {
                Refresh();
            }

            UpdateScrollBars();
        }

        /// <summary>
        /// Repaints only the node's own bounds, not its extended bounds.
        /// </summary>
        public void InvalidateNode(TreeViewNode node)
        {
            InvalidateNodeBounds(node, false);
        }

        /// <summary>
        /// Converts the chosen bounds with OffsetToClient, grows them by 2 pixels on every side and
        /// then stretches the width to the control's right edge. For bounds (10, 40, 50, 18) after
        /// the offset and a control 200 wide: inflating gives (8, 38, 54, 22), then the width
        /// becomes 200 - 8 = 192.
        /// </summary>
        public void InvalidateNodeBounds(TreeViewNode node, bool extended)
        {
            // Hidden nodes are skipped, so nothing is invalidated for them.
            if (node.Visible)
            {
                var bounds = extended ? node.Geometry.ExtendedBounds : node.Geometry.Bounds;

                bounds = OffsetToClient(bounds);

                bounds.Inflate(2, 2);
                bounds.Width = Width - bounds.Left;
                Invalidate(bounds);
            }
        }

        /// <summary>
        /// Invalidates the node's whole row: the vertical extent comes from its bounds or extended
        /// bounds, the horizontal extent is the full control width, and unlike InvalidateNodeBounds
        /// nothing is inflated.
        /// </summary>
        public void InvalidateFullRow(TreeViewNode node, bool extended)
        {
            if (node.Visible)
            {
                Rectangle bounds;

                if (extended)
                {
                    bounds = OffsetToClient(node.Geometry.ExtendedBounds);
                }
                else
                {
                    bounds = OffsetToClient(node.Geometry.Bounds);
                }

                bounds.X = 0;
                bounds.Width = Width;
                Invalidate(bounds);
            }
        }

        /// <summary>
        /// Invalidates the collection's bounds after converting them with OffsetToClient; there is
        /// no visibility check and no inflation here.
        /// </summary>
        public void InvalidateItem(NodeCollection collection)
        {
            Invalidate(OffsetToClient(collection.Geometry.Bounds));
        }

        /// <summary>
        /// Passes straight through to OffsetFromClient; the ToContent pair below uses
        /// OffsetToClient, the conversion the Invalidate methods apply to node geometry.
        /// </summary>
        public Point ToLocalPoint(Point point)
        {
            return OffsetFromClient(point);
        }

        public Rectangle ToLocalRectangle(Rectangle rectangle)
        {
            return OffsetFromClient(rectangle);
        }

        public Point ToContentPoint(Point point)
        {
            return OffsetToClient(point);
        }

        public Rectangle ToContentRectangle(Rectangle rectangle)
        {
            return OffsetToClient(rectangle);
        }

        /// <summary>
        /// Returns the result of TryScrollIntoView called with both flags set to true.
        /// </summary>
        public bool ScrollIntoView(TreeViewNode node)
        {
            return TryScrollIntoView(node, true, true);
        }
    }
}
