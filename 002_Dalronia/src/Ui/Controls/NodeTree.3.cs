/*
 * Exposes the tree control's public surface: events backed by delegate fields through custom
 * accessors, Reset, Enable and Disable methods that each set one appearance or behaviour property
 * to a fixed value, and methods that expand, collapse, repaint, scroll and look up nodes. The bulk
 * expand and collapse methods walk the top-level Nodes collection and then call FinishUpdate once.
 * FinishUpdate clears the isInitialized and isMultiline flags and invalidates the content.
 * ApplyNodeKind first calls ResetAllSettings and then sets the properties of the chosen preset.
 * The scrolling methods read a node's Layout.Bounds, convert them with ToContent, compare them
 * with closeBounds, move scrollOffset and then rebuild the scroll bars with isMultiline held
 * false.
 */
namespace Ui.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Crownwood.DotNetMagic.Painting;

    internal partial class NodeTree : System.Windows.Forms.Control {

        #region Public Events

        /// <summary>
        /// Subscribers are kept in the pageStateChangedHandler delegate field. Add combines the
        /// delegates and remove takes out one matching handler, so a handler added twice stays
        /// subscribed until it is removed twice.
        /// </summary>
        [System.ComponentModel.Category("Nodes")]
        public event System.EventHandler NodesChanged {
            add { pageStateChangedHandler += value; }
            remove { pageStateChangedHandler -= value; }
        }

        /// <summary>
        /// Handlers for NodeClicked are stored in the pageMeasurer field, so any code that raises
        /// this event has to invoke that field.
        /// </summary>
        [System.ComponentModel.Category("Nodes")]
        public event NodeClickHandler NodeClicked {
            add { pageMeasurer += value; }
            remove { pageMeasurer -= value; }
        }

        /// <summary>
        /// Handlers for NodeSelected are combined into the pageTextRenderer field.
        /// </summary>
        [System.ComponentModel.Category("Nodes")]
        public event NodeSelectHandler NodeSelected {
            add { pageTextRenderer += value; }
            remove { pageTextRenderer -= value; }
        }

        /// <summary>
        /// Occurs before a tree node is expanded.
        /// </summary>
        [System.ComponentModel.Category("Nodes")]
        public event System.ComponentModel.CancelEventHandler NodeExpanding {
            // Handlers are combined into pageClosingHandler. Because the delegate type is
            // CancelEventHandler, each handler gets a CancelEventArgs whose Cancel flag it can
            // set.
            add { pageClosingHandler += value; }
            remove { pageClosingHandler -= value; }
        }

        /// <summary>
        /// GroupClicked handlers live in pageBorderRenderer. GroupExpanded and GroupCollapsed use
        /// the same GroupHandler type but keep separate fields.
        /// </summary>
        [System.ComponentModel.Category("Group")]
        public event GroupHandler GroupClicked {
            add { pageBorderRenderer += value; }
            remove { pageBorderRenderer -= value; }
        }

        /// <summary>
        /// GroupSelected handlers are combined into the pageBorderPainter field.
        /// </summary>
        [System.ComponentModel.Category("Group")]
        public event GroupSelectHandler GroupSelected {
            add { pageBorderPainter += value; }
            remove { pageBorderPainter -= value; }
        }

        /// <summary>
        /// GroupExpanded handlers are stored in pageBackgroundRenderer, apart from the
        /// GroupCollapsed handlers in pageOverlayRenderer.
        /// </summary>
        [System.ComponentModel.Category("Group")]
        public event GroupHandler GroupExpanded {
            add { pageBackgroundRenderer += value; }
            remove { pageBackgroundRenderer -= value; }
        }

        [System.ComponentModel.Category("Group")]
        public event GroupHandler GroupCollapsed {
            add { pageOverlayRenderer += value; }
            remove { pageOverlayRenderer -= value; }
        }

        #endregion Public Events

        #region Reset Designer Methods

        public void ResetFontStyle() { SelectedFontStyle = System.Drawing.FontStyle.Regular; }

        /// <summary>
        /// Setting ItemPainterSet to null removes any custom painter set that was assigned.
        /// </summary>
        public void ResetCustomLabel() { ItemPainterSet = null; }

        public void ResetViewMode() { this.ViewControllers = DisplayMode.Default; }

        /// <summary>
        /// Raises a node click for each key in checkedNodes and then clears the selection. The
        /// click handlers therefore run while the selection is still in place.
        /// </summary>
        public void ClearAllNodes() {
            // RaiseNodeClick is called once per key, in the key collection's enumeration order. An
            // empty checkedNodes raises nothing and only clears the selection.
            foreach (TreeNode2 node in checkedNodes.Keys) {
                RaiseNodeClick(node);
            }
            // ClearSelection runs only after every click has been raised.
            ClearSelection();
        }

        public void ResetHoverNode() { NodeContextMenu = null; }

        public void ResetAnchorNode() { BlankContextMenu = null; }

        /// <summary>
        /// Resets the PathSeparator property to its default value.
        /// </summary>
        public void ResetPathSeparator() { PathDelimiter = "\\"; }

        /// <summary>
        /// This overrides the virtual Control.ResetBackColor, so resetting gives
        /// SystemColors.Window instead of the base control's default.
        /// </summary>
        public override void ResetBackColor() { BackColor = System.Drawing.SystemColors.Window; }

        /// <summary>
        /// The four sides of contentPadding are reset one at a time through their own reset
        /// methods, so no side keeps a custom value.
        /// </summary>
        public void ResetRenderers() {
            contentPadding.ResetTop();
            contentPadding.ResetBottom();
            contentPadding.ResetLeft();
            contentPadding.ResetRight();
        }
        public void ResetBorderStyle() { BorderStyle = BorderDrawStyle.Theme; }
        /// <summary>
        /// The value written here is BorderColor, and it is reset to the system window text color.
        /// </summary>
        public void ResetTextColor() { BorderColor = System.Drawing.SystemColors.WindowText; }
        public void ResetLineWidth() { LineWidth = 1; }
        public void ResetLineColor() { LineColor = System.Drawing.SystemColors.GrayText; }
        public void ResetDotStyle() { this.LineStyle = LineStyle.Dot; }
        /// <summary>
        /// BoxLength returns to 9.
        /// </summary>
        public void ResetIndentWidth() { BoxLength = 9; }
        public void ResetAlignment() { BoxDrawMode = ColorSource.Theme; }
        public void DisableIconDisplay() { ShowBoxWithoutChildren = false; }
        public void ResetHeaderTextColor() { BoxSignColor = System.Drawing.SystemColors.WindowText; }
        public void ResetSubtitleColor() { BoxBorderColor = System.Drawing.SystemColors.GrayText; }
        public void ResetNodeShape() { ShowBoxes = BoxVisibility.Always; }
        public void ResetPanelBackColor() { BoxBackColor = System.Drawing.SystemColors.Window; }
        public void ResetGridBackColor() { CheckHotFillColor = System.Drawing.SystemColors.Window; }
        public void ResetFrameShape() { ShowLines = BoxVisibility.Always; }
        public void ResetSizeMode() { this.CheckAppearance = CheckBoxStyle.None; }
        /// <summary>
        /// LinesColumnWidth returns to 19. ApplyNodeKind's List preset sets this width to 0
        /// instead.
        /// </summary>
        public void ResetRowHeight() { LinesColumnWidth = 19; }
        public void ResetSpacing() { CheckSize = 13; }
        public void ResetMaxDepth() { CheckGap = 1; }
        public void ResetMinDepth() { ImageGap = 3; }
        public void ResetScrollMode() { CheckDrawMode = ColorSource.Theme; }
        public void ResetZoomLevel() { CheckBorderWidth = 1; }
        public void ResetShadowColor() { CheckBorderColor = System.Drawing.SystemColors.ControlDarkDark; }
        public void ResetHighlightBackColor() { CheckFillColor = System.Drawing.SystemColors.Window; }
        public void ResetSeparatorColor() { CheckTickColor = System.Drawing.SystemColors.ControlText; }
        public void ResetCaptionColor() { CheckHotTickColor = System.Drawing.SystemColors.ControlText; }
        public void ResetFooterColor() { CheckMixedColor = System.Drawing.SystemColors.ControlText; }
        public void ResetBorderColor() { CheckHotMixedColor = System.Drawing.SystemColors.ControlText; }
        /// <summary>
        /// WheelScrollAmount and ScrollStep (on the next line) both reset to 10.
        /// </summary>
        public void ResetCornerRadius() { WheelScrollAmount = 10; }
        public void ResetShadowOffset() { ScrollStep = 10; }
        public void ResetLayoutMode() { this.ScrollMode = NodeViewMode.Node; }
        public void DisableAutoSize() { KeepHorizontalScroll = false; }
        public void DisableWrapping() { KeepVerticalScroll = false; }
        public void ResetStartAnchor() { VerticalScrollBar = ScrollBarVisibility.Auto; }
        public void ResetEndAnchor() { HorizontalScrollBar = ScrollBarVisibility.Auto; }
        public void EnableSnapping() { MouseWheelScrolls = true; }
        public void EnableDoubleBuffer() { GroupsSelectable = true; }
        public void ResetTextRenderingHint() { GroupTextRendering = System.Drawing.Text.TextRenderingHint.AntiAlias; }
        /// <summary>
        /// A new Font is built from SystemInformation.MenuFont on every call. The explicit Regular
        /// style replaces whatever style the menu font has.
        /// </summary>
        public void ResetTextFont() { GroupFont = new System.Drawing.Font(System.Windows.Forms.SystemInformation.MenuFont, System.Drawing.FontStyle.Regular); }
        public void DisableSelection() { GroupDelayedEdit = false; }
        public void DisableHover() { ShowGroupArrows = false; }
        public void ResetGapWidth() { GroupLeftIndent = 2; }
        public void ResetGapHeight() { GroupTopIndent = 5; }
        public void ResetGapDepth() { GroupBottomIndent = 5; }
        public void ResetLabelStyle() { this.GroupColoring = GroupColorScheme.Default; }
        public void ResetShadeColor() { GroupBackColor = System.Drawing.SystemColors.ControlDark; }
        public void ResetNodeTextColor() { GroupForeColor = System.Drawing.SystemColors.ControlText; }
        public void ResetNodeBorderColor() { GroupLineColor = System.Drawing.SystemColors.ControlText; }
        public void ResetHotTrackColor() { GroupHotBackColor = System.Drawing.SystemColors.HotTrack; }
        public void ResetSelectionColor() { GroupSelectedBackColor = System.Drawing.SystemColors.Highlight; }
        public void DisableCollapse() { UseSelectedFontStyle = false; }
        public void ResetSelectionBorder() { GroupUnfocusedSelectedBackColor = System.Drawing.SystemColors.Highlight; }
        public void ResetSelectionTextColor() { GroupSelectedForeColor = System.Drawing.SystemColors.HighlightText; }
        public void ResetHoverTextColor() { GroupHotForeColor = System.Drawing.SystemColors.HighlightText; }
        public void EnableExpandIcon() { GroupExpandOnDrag = true; }
        public void ResetInfoTextColor() { ImageBoxLineColor = System.Drawing.SystemColors.InfoText; }
        public void ResetInfoBackColor() { ImageBoxBackColor = System.Drawing.SystemColors.Info; }
        public void ResetInfoBorderColor() { ImageBoxSelectedBackColor = System.Drawing.SystemColors.Info; }
        public void ResetControlColor() { ImageColumnBackColor = System.Drawing.SystemColors.Control; }
        public void DisableCompactMode() { ImageBoxGradient = false; }
        public void ResetDefaultAlignment() { ImageBoxGradientDirection = RotationAngle.Angle90; }
        public void ResetDefaultFlow() { ImageBoxGradientMode = GradientColorMode.Standard; }
        public void ResetTreeStyle() { this.GroupBorders = BorderEdges.All; }
        public void ResetTitleFontStyle() { GroupHotFontStyle = System.Drawing.FontStyle.Regular; }
        public void DisableTitleWrap() { UseGroupHotFontStyle = false; }
        public void ResetSubtitleFontStyle() { GroupSelectedFontStyle = System.Drawing.FontStyle.Regular; }
        public void DisableSubtitleWrap() { UseGroupSelectedFontStyle = false; }
        public void ResetDefaultAnchor() { GroupGradientDirection = RotationAngle.Angle90; }
        public void ResetDefaultLayout() { GroupGradientColorMode = GradientColorMode.Standard; }
        public void EnableShadow() { DrawGroupGradient = true; }
        public void ResetBorderWidth() { GroupPaddingLeft = 3; }
        public void ResetPadFactor() { GroupExtraHeight = 5; }
        public void EnableRoundCorners() { GroupHotTrack = true; }
        public void ResetExpandMode() { GroupClickAction = ExpandAction.Toggle; }
        public void ResetExpandStyle() { GroupDoubleClickAction = ExpandAction.Expand; }
        public void DisableExpandAnimation() { GroupCollapseSiblings = false; }
        public void DisableAutoScroll() { SameLevelSelectionOnly = false; }
        public void DisableHorizontalScroll() { GroupFillSpace = false; }
        public void EnableVerticalScroll() { GroupDrawImageColumn = true; }
        public void DisableCentering() { GroupShowImageBox = false; }
        public void EnableLooping() { GroupDrawImageBorder = true; }
        public void ResetMaxWidth() { GroupImageBoxWidth = 20; }
        public void ResetMinWidth() { GroupImageGap = 6; }
        public void ResetCollapseMode() { NodeClickAction = ExpandAction.None; }
        public void ResetCollapseStyle() { NodeDoubleClickAction = ExpandAction.Toggle; }
        public void DisableStriping() { NodeCollapseSiblings = false; }
        public void DisableGridLines() { NodeFullWidth = false; }
        public void DisableLegend() { NodeImmediateUpdate = false; }
        public void EnableLegend() { NodeShowTooltips = true; }
        public void EnableTooltips() { HintTooltipEnabled = true; }
        public void EnableBadges() { NodesSelectable = true; }
        public void EnableHighlight() { EditOnSecondClick = true; }
        public void EnableDragDrop() { NodeLabelEditable = true; }
        public void EnableKeyboard() { NodeUserExpandable = true; }
        public void EnableAccessibility() { NodeExpandOnDragHover = true; }
        public void ResetSelectionMode() { this.NodeIndicatorMode = IndentStyle.None; }
        public void ResetFocusIndex() { ItemSpacing = 0; }
        /// <summary>
        /// CustomFontHeight takes Font.Height at the moment of the call. Changing Font later does
        /// not update it until this method runs again.
        /// </summary>
        public void ResetRowHeightFromFont() { CustomFontHeight = Font.Height; }
        public void ResetMaxHeight() { NodeMaxHeight = 9999; }
        public void ClearImageList() { ImageList = null; }
        public void ResetImageIndex() { DefaultImageIndex = -1; }
        public void ResetSelectedIndex() { DefaultSelectedImageIndex = -1; }
        public void ResetScrollX() { NodeImageOffset = 0; }
        public void ResetScrollY() { NodeTextOffset = 3; }
        public void ResetTextRendering() { TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault; }
        /// <summary>
        /// Color.Empty clears HotBackColor here and HotForeColor on the next line, instead of
        /// setting a concrete color.
        /// </summary>
        public void ClearHoverBackColor() { HotBackColor = System.Drawing.Color.Empty; }
        public void ClearHoverBorderColor() { HotForeColor = System.Drawing.Color.Empty; }
        public void ResetActiveColor() { NodeForeColor = System.Drawing.SystemColors.Highlight; }
        public void ResetFrameColor() { NodeLineColor = System.Drawing.SystemColors.Control; }
        public void ResetActiveTextColor() { SelectedForeColor = System.Drawing.SystemColors.HighlightText; }
        public void ResetActiveFontStyle() { HotFontStyle = System.Drawing.FontStyle.Regular; }
        public void DisableActiveBorder() { UseHotFontStyle = false; }
        /// <summary>
        /// SelectionMode returns to DropMode.Single. The Hyperlink preset sets DropMode.None
        /// instead.
        /// </summary>
        public void ResetGroupKind() { this.SelectionMode = DropMode.Single; }

        #endregion Reset Designer Methods

        #region Public Methods

        /// <summary>
        /// Expands the top level tree nodes.
        /// </summary>
        public void Expand() {
            // Only the top-level nodes are expanded here, through each node's own Expand.
            // FinishUpdate is called once after the loop instead of once per node.
            foreach (TreeNode2 node in Nodes) {
                node.Expand();
            }

            // Clears the cached layout flags and invalidates, so the expanded nodes are drawn on
            // the next paint.
            FinishUpdate();
        }

        /// <summary>
        /// Expands all the tree nodes.
        /// </summary>
        public void ExpandAll() {
            // ExpandAll on each top-level node handles the descent into children. This loop itself
            // only visits the roots.
            foreach (TreeNode2 node in Nodes) {
                node.ExpandAll();
            }

            FinishUpdate();
        }

        /// <summary>
        /// Collapses all the tree nodes.
        /// </summary>
        public void CollapseAll() {
            // Each root collapses its whole subtree through CollapseAll, followed by a single
            // FinishUpdate.
            foreach (TreeNode2 node in Nodes) {
                node.CollapseAll();
            }

            FinishUpdate();
        }

        /// <summary>
        /// Calls ReflowAll on each root and then one FinishUpdate, the same pattern as the expand
        /// and collapse methods.
        /// </summary>
        public void ReflowAll() {
            foreach (TreeNode2 node in Nodes) {
                node.ReflowAll();
            }

            FinishUpdate();
        }

        /// <summary>
        /// Applies a preset appearance to the control.
        /// </summary>
        /// <param name="kind">The preset to apply.</param>
        public void ApplyNodeKind(ItemKind kind) {
            // When the OS major version is 6 or higher, the GroupPlain and GroupBold presets are
            // replaced by Group before the main switch runs. On such systems their own cases are
            // never reached.
            if (System.Environment.OSVersion.Version.Major >= 6) {
                switch (kind) {
                    case ItemKind.GroupPlain:
                    case ItemKind.GroupBold:
                        kind = ItemKind.Group;
                        break;
                }
            }

            // Every listed case begins with ResetAllSettings, so presets do not stack on top of
            // each other. A kind that no case lists leaves every setting as it was.
            switch (kind) {
                case ItemKind.Standard:
                    // The Standard preset consists of the reset alone.
                    ResetAllSettings();
                    break;
                case ItemKind.Bordered:
                    ResetAllSettings();
                    // Both the box and the check-box colors switch to custom sources, and a solid
                    // border is drawn.
                    BoxDrawMode = ColorSource.Custom;
                    CheckDrawMode = ColorSource.Custom;
                    BorderStyle = BorderDrawStyle.Solid;
                    // A one-pixel inset on every side keeps the content clear of the solid border.
                    Inset.Top = 1;
                    Inset.Left = 1;
                    Inset.Bottom = 1;
                    Inset.Right = 1;
                    break;
                case ItemKind.Hyperlink:
                    ResetAllSettings();
                    // In the Hyperlink preset both a single click and a double click expand a
                    // node. Hot nodes are underlined in the HotTrack color, tree lines are hidden
                    // and selection is turned off.
                    NodeDoubleClickAction = ExpandAction.Expand;
                    HotFontStyle = System.Drawing.FontStyle.Underline;
                    UseHotFontStyle = true;
                    HotForeColor = System.Drawing.SystemColors.HotTrack;
                    NodeClickAction = ExpandAction.Expand;
                    ShowLines = BoxVisibility.Never;
                    this.SelectionMode = DropMode.None;
                    break;
                case ItemKind.CaptionGroup:
                    ResetAllSettings();
                    // In the CaptionGroup preset, groups fill the space, collapse their siblings
                    // on expand and cannot be selected. Their colors come from the active and
                    // inactive caption system colors.
                    this.ViewControllers = DisplayMode.Group;
                    BorderStyle = BorderDrawStyle.None;
                    BoxDrawMode = ColorSource.Custom;
                    this.ScrollMode = NodeViewMode.Pixel;
                    GroupClickAction = ExpandAction.Expand;
                    GroupCollapseSiblings = true;
                    GroupFillSpace = true;
                    GroupsSelectable = false;
                    // GroupFont is derived from the control's current Font: the same name, 3
                    // points larger and bold. For example, an 8.25 pt Font gives an 11.25 pt bold
                    // group font.
                    GroupFont = new System.Drawing.Font(Font.Name, Font.Size + 3f, System.Drawing.FontStyle.Bold);
                    GroupGradientColorMode = GradientColorMode.Standard;
                    GroupBackColor = System.Drawing.SystemColors.ActiveCaption;
                    GroupForeColor = System.Drawing.SystemColors.ActiveCaptionText;
                    GroupSelectedBackColor = System.Drawing.SystemColors.Info;
                    GroupUnfocusedSelectedBackColor = System.Drawing.SystemColors.Info;
                    GroupSelectedForeColor = System.Drawing.SystemColors.InfoText;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    GroupShowImageBox = true;
                    ImageBoxBackColor = System.Drawing.SystemColors.InactiveCaption;
                    ImageBoxSelectedBackColor = System.Drawing.SystemColors.InactiveCaption;
                    // This line must come after the GroupFont assignment above, because it reads
                    // GroupFont.Height. For example, a height of 19 gives (int)28.5 = 28 pixels.
                    GroupImageBoxWidth = (int)(GroupFont.Height * 1.5);
                    ImageBoxLineColor = System.Drawing.SystemColors.ControlText;
                    ImageBoxGradient = true;
                    break;
                case ItemKind.Group:
                    ResetAllSettings();
                    BorderStyle = BorderDrawStyle.Solid;
                    BoxDrawMode = ColorSource.Theme;
                    this.ViewControllers = DisplayMode.Group;
                    this.ScrollMode = NodeViewMode.Pixel;
                    // Font is replaced first with the menu font's family and point size in Regular
                    // style.
                    Font = new System.Drawing.Font(System.Windows.Forms.SystemInformation.MenuFont.FontFamily, System.Windows.Forms.SystemInformation.MenuFont.SizeInPoints, System.Drawing.FontStyle.Regular);
                    // GroupFont copies the name and size of the Font that was just assigned on the
                    // previous line. Swapping the two lines would copy the font left by
                    // ResetAllSettings instead.
                    GroupFont = new System.Drawing.Font(Font.Name, Font.Size, System.Drawing.FontStyle.Regular);
                    this.GroupBorders = BorderEdges.Bottom;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    ShowGroupArrows = true;
                    break;
                case ItemKind.Scheme1Light:
                case ItemKind.Scheme2Light:
                case ItemKind.Scheme3Light:
                    ResetAllSettings();
                    BorderStyle = BorderDrawStyle.Solid;
                    // The border color and the group text color are looked up from StyleColors
                    // with the key that GetTooltipKind returns for this preset.
                    BorderColor = StyleColors.GetBorderColor(GetTooltipKind(kind));
                    BoxDrawMode = ColorSource.Theme;
                    this.ViewControllers = DisplayMode.Group;
                    this.ScrollMode = NodeViewMode.Pixel;
                    Font = new System.Drawing.Font("Calibri", System.Windows.Forms.SystemInformation.MenuFont.SizeInPoints, System.Drawing.FontStyle.Regular);
                    GroupFont = new System.Drawing.Font("Calibri", System.Windows.Forms.SystemInformation.MenuFont.SizeInPoints, System.Drawing.FontStyle.Regular);
                    GroupForeColor = StyleColors.GetLightTextColor(GetTooltipKind(kind));
                    this.GroupBorders = BorderEdges.Outer;
                    GroupSelectedForeColor = System.Drawing.Color.Black;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    // The inner switch maps each light preset to the GroupColorScheme of the same
                    // name. The outer case only lets these three kinds reach it.
                    switch (kind) {
                        case ItemKind.Scheme1Light:
                            this.GroupColoring = GroupColorScheme.Scheme1Light;
                            break;
                        case ItemKind.Scheme2Light:
                            this.GroupColoring = GroupColorScheme.Scheme2Light;
                            break;
                        case ItemKind.Scheme3Light:
                            this.GroupColoring = GroupColorScheme.Scheme3Light;
                            break;
                    }
                    // Both the node text and the group text use ClearType grid fitting in this
                    // preset.
                    TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupHotTrack = false;
                    ShowGroupArrows = true;
                    break;
                case ItemKind.Scheme1Dark:
                case ItemKind.Scheme2Dark:
                case ItemKind.Scheme3Dark:
                    ResetAllSettings();
                    BorderStyle = BorderDrawStyle.Solid;
                    BorderColor = StyleColors.GetBorderColor(GetTooltipKind(kind));
                    BoxDrawMode = ColorSource.Theme;
                    this.ViewControllers = DisplayMode.Group;
                    this.ScrollMode = NodeViewMode.Pixel;
                    Font = new System.Drawing.Font("Calibri", System.Windows.Forms.SystemInformation.MenuFont.SizeInPoints, System.Drawing.FontStyle.Regular);
                    // Unlike the light presets, which size the group font from the menu font, the
                    // dark presets use a fixed 11 pt bold font.
                    GroupFont = new System.Drawing.Font("Calibri", 11f, System.Drawing.FontStyle.Bold);
                    GroupForeColor = StyleColors.GetDarkTextColor(GetTooltipKind(kind));
                    this.GroupBorders = BorderEdges.Outer;
                    GroupSelectedForeColor = System.Drawing.Color.Black;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    // Each dark preset is mapped to the dark GroupColorScheme of the same name.
                    switch (kind) {
                        case ItemKind.Scheme1Dark:
                            this.GroupColoring = GroupColorScheme.Scheme1Dark;
                            break;
                        case ItemKind.Scheme2Dark:
                            this.GroupColoring = GroupColorScheme.Scheme2Dark;
                            break;
                        case ItemKind.Scheme3Dark:
                            this.GroupColoring = GroupColorScheme.Scheme3Dark;
                            break;
                    }
                    TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    GroupHotTrack = false;
                    ShowGroupArrows = true;
                    break;
                case ItemKind.GroupPlain:
                    ResetAllSettings();
                    BorderStyle = BorderDrawStyle.Solid;
                    BoxDrawMode = ColorSource.Theme;
                    this.ViewControllers = DisplayMode.Group;
                    this.ScrollMode = NodeViewMode.Pixel;
                    // Only GroupFont changes in this preset; the control's Font keeps the value
                    // left by ResetAllSettings.
                    GroupFont = new System.Drawing.Font("Tahoma", System.Windows.Forms.SystemInformation.MenuFont.SizeInPoints, System.Drawing.FontStyle.Regular);
                    GroupForeColor = System.Drawing.Color.Black;
                    this.GroupBorders = BorderEdges.Outer;
                    GroupSelectedForeColor = System.Drawing.Color.Black;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    this.GroupColoring = GroupColorScheme.Plain;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    GroupHotTrack = false;
                    ShowGroupArrows = true;
                    break;
                case ItemKind.GroupBold:
                    ResetAllSettings();
                    BorderStyle = BorderDrawStyle.Solid;
                    BoxDrawMode = ColorSource.Theme;
                    this.ViewControllers = DisplayMode.Group;
                    this.ScrollMode = NodeViewMode.Pixel;
                    GroupFont = new System.Drawing.Font("Tahoma", 11f, System.Drawing.FontStyle.Bold);
                    // Group text is white when ThemeDrawer.IsAppThemed is true and the system
                    // control text color otherwise.
                    if (ThemeDrawer.IsAppThemed) {
                        GroupForeColor = System.Drawing.Color.White;
                    } else {
                        GroupForeColor = System.Drawing.SystemColors.ControlText;
                    }
                    GroupSelectedForeColor = System.Drawing.Color.Black;
                    this.GroupBorders = BorderEdges.Outer;
                    GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
                    GroupHotFontStyle = System.Drawing.FontStyle.Bold;
                    this.GroupColoring = GroupColorScheme.PlainBold;
                    GroupTextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    GroupHotTrack = false;
                    ShowGroupArrows = true;
                    break;
                case ItemKind.List:
                    ResetAllSettings();
                    // In the List preset, a zero lines column and a one-pixel inset give a flat
                    // list. Nodes span the full width, and clicking does not expand them.
                    // NodeUserExpandable is also turned off.
                    LinesColumnWidth = 0;
                    Inset.Top = 1;
                    Inset.Left = 1;
                    Inset.Bottom = 1;
                    Inset.Right = 1;
                    NodeClickAction = ExpandAction.None;
                    NodeFullWidth = true;
                    NodeUserExpandable = false;
                    break;
            }
        }

        /// <summary>
        /// Clears the isInitialized and isMultiline flags before repainting. The bulk expand,
        /// collapse and reflow methods call this once after their loops.
        /// </summary>
        public void FinishUpdate() {
            isInitialized = false;
            isMultiline = false;
            // An immediate Refresh happens only when NodeImmediateUpdate is set. InvalidateContent
            // runs in both cases.
            if (NodeImmediateUpdate) {
                Refresh();
            }
            InvalidateContent();
        }

        /// <summary>
        /// Redraws the area of the specified node.
        /// </summary>
        public void InvalidateNode(TreeNode2 node) {
            InvalidateNodeArea(node, false);
        }

        /// <summary>
        /// Redraws the area of the specified node.
        /// </summary>
        public void InvalidateNodeArea(TreeNode2 node, bool labelOnly) {
            // Nodes that are not Visible cause no invalidation at all.
            if (node.Visible) {
                System.Drawing.Rectangle region;
                // With labelOnly set, only the label's bounds are used as the starting rectangle;
                // otherwise the node's full layout bounds are used.
                if (labelOnly) {
                    region = node.Layout.LabelBounds;
                } else {
                    region = node.Layout.Bounds;
                }

                // The bounds are converted with ToContent and grown by 2 pixels on each side. For
                // example, (10,40,50,16) becomes (8,38,54,20).
                region = ToContent(region);
                region.Inflate(2, 2);

                // The width is stretched to the control's right edge. With Width 200 and Left 8
                // this gives 192, so anything drawn to the right of the node is repainted too.
                region.Width = Width - region.Left;

                // Redraw just that portion of the control that contains the node.
                Invalidate(region);
            }
        }

        /// <summary>
        /// Redraws the full-width row of the specified node.
        /// </summary>
        public void InvalidateNodeRow(TreeNode2 node, bool labelOnly) {
            if (node.Visible) {
                System.Drawing.Rectangle region;
                if (labelOnly) {
                    // ToContent is applied before the row is widened, so the rectangle keeps the
                    // converted top and height. This method does not inflate the rectangle.
                    region = ToContent(node.Layout.LabelBounds);
                } else {
                    region = ToContent(node.Layout.Bounds);
                }
                // The rectangle is forced to span the whole control width, starting at x = 0.
                region.X = 0;
                region.Width = Width;
                Invalidate(region);
            }
        }

        /// <summary>
        /// Invalidates the item's converted layout bounds. Unlike the node methods, it does not
        /// check visibility first.
        /// </summary>
        public void InvalidateItem(NodeCollection item) { Invalidate(ToContent(item.Layout.Bounds)); }

        /// <summary>
        /// TransformPoint and TransformRectangle are public wrappers over ToClient.
        /// </summary>
        public System.Drawing.Point TransformPoint(System.Drawing.Point point) {
            return ToClient(point);
        }

        public System.Drawing.Rectangle TransformRectangle(System.Drawing.Rectangle rectangle) {
            return ToClient(rectangle);
        }

        /// <summary>
        /// ToViewPoint and ToViewRectangle are public wrappers over ToContent.
        /// </summary>
        public System.Drawing.Point ToViewPoint(System.Drawing.Point point) {
            return ToContent(point);
        }

        public System.Drawing.Rectangle ToViewRectangle(System.Drawing.Rectangle rectangle) {
            return ToContent(rectangle);
        }

        /// <summary>
        /// Scrolls the specified node into view.
        /// </summary>
        /// <param name="node">The node to show.</param>
        /// <returns>True if the node can be shown, otherwise false.</returns>
        public bool ScrollIntoView(TreeNode2 node) {
            // Passes true for both flags to EnsureNodeVisible.
            return ScrollIntoView(node, true, true);
        }

        /// <summary>
        /// Scrolls the specified node into view.
        /// </summary>
        /// <param name="node">the node to show.</param>
        /// <param name="vertical">vertical flag passed to the visibility check</param>
        /// <param name="horizontal">horizontal flag passed to the visibility check</param>
        /// <returns>true if the node can be shown; otherwise, false</returns>
        public bool ScrollIntoView(TreeNode2 node, bool vertical, bool horizontal) {
            // When EnsureNodeVisible returns false, no scrolling happens and the method returns
            // false. The two flags are used only in that call.
            if (!EnsureNodeVisible(node, vertical, horizontal)) {
                return false;
            } else {
                // When IndexOfNode gives -1, PaintItems runs on a temporary Graphics before the
                // node's Layout.Bounds are read below. The using block disposes that Graphics.
                if (IndexOfNode(node) == -1) {
                    using (System.Drawing.Graphics graphics = CreateGraphics()) {
                        PaintItems(graphics);
                    }
                }

                System.Drawing.Rectangle region = ToContent(node.Layout.Bounds);

                bool changed = false;
                // Each flag records which edge of the converted node rectangle lies outside
                // closeBounds.
                bool leftOut = region.Left < closeBounds.Left;
                bool rightOut = region.Right > closeBounds.Right;
                bool topOut = region.Top < closeBounds.Top;
                bool bottomOut = region.Bottom > closeBounds.Bottom;

                // When KeepHorizontalScroll is set, the horizontal offset is never changed here.
                if (!this.KeepHorizontalScroll) {
                    if (leftOut || rightOut) {
                        // A node wider than the view is treated as cut off on the left, so its
                        // left edge gets priority over its right edge.
                        if (region.Width > closeBounds.Width) {
                            leftOut = true;
                        }

                        if (leftOut) {
                            System.Drawing.Rectangle bounds = node.Layout.Bounds;

                            // When the node's unscrolled right edge already fits within the view
                            // width, scrolling all the way left (X = 0) shows it.
                            if (bounds.Right < closeBounds.Width) {
                                this.scrollOffset.X = 0;
                            } else {
                                // Moves the offset left by the amount cut off. For example, with
                                // closeBounds.Left 0 and region.Left -30, X drops by 30.
                                this.scrollOffset.X -= closeBounds.Left - region.Left;
                            }

                            changed = true;
                        } else {
                            // Moves the offset right just enough to show the right edge. With
                            // region.Right 250 and closeBounds.Right 200, X grows by 50.
                            this.scrollOffset.X += region.Right - closeBounds.Right;
                            changed = true;
                        }
                    } else {
                        // Even when the node is fully in view, X snaps back to 0 if the node fits
                        // inside the view width unscrolled. This still counts as a change.
                        if (node.Layout.Bounds.Right < closeBounds.Width) {
                            this.scrollOffset.X = 0;
                            changed = true;
                        }
                    }
                }

                // When KeepVerticalScroll is set, the vertical offset is left unchanged.
                if (!this.KeepVerticalScroll) {
                    if (topOut || bottomOut) {
                        // A node taller than the view is aligned by its top.
                        if (region.Height > closeBounds.Height) {
                            topOut = true;
                        }

                        if (topOut) {
                            // In Pixel mode, Y is a pixel offset and is shifted by the gap above
                            // the view. In the other mode, Y holds a row index, and the node's row
                            // becomes the first row shown.
                            if (this.ScrollMode == NodeViewMode.Pixel) {
                                this.scrollOffset.Y -= closeBounds.Top - region.Top;
                            } else {
                                this.scrollOffset.Y = IndexOfNode(node);
                            }

                            changed = true;
                        } else {
                            if (this.ScrollMode == NodeViewMode.Pixel) {
                                this.scrollOffset.Y += region.Bottom - closeBounds.Bottom;
                            } else {
                                int row = IndexOfNode(node);
                                // When the node is cut off at the bottom in row mode, Y takes the
                                // row that PageUpRow computes from the node's row and closeBounds.
                                this.scrollOffset.Y = PageUpRow(row, closeBounds);
                            }

                            changed = true;
                        }
                    }
                }

                // The remaining work happens only when an offset moved.
                if (changed) {
                    // Clears the tooltip item before the scroll bars are rebuilt.
                    SetTooltipItem(null);
                    // isMultiline is held false only while UpdateScrollBars runs, and its previous
                    // value is restored afterwards.
                    bool oldMultiline = this.isMultiline;
                    this.isMultiline = false;
                    UpdateScrollBars();
                    this.isMultiline = oldMultiline;
                }

                // Returns true whenever EnsureNodeVisible succeeded, whether or not anything
                // scrolled.
                return true;
            }
        }

        /// <summary>
        /// Scrolls the specified node to the top of the view.
        /// </summary>
        /// <param name="node">the node to scroll into view.</param>
        /// <param name="vertical">vertical flag passed to the visibility check</param>
        /// <param name="horizontal">horizontal flag passed to the visibility check</param>
        public void ScrollNodeIntoView(TreeNode2 node, bool vertical, bool horizontal) {
            // Like ScrollIntoView, but the node is always aligned to the top of the view. Neither
            // KeepHorizontalScroll nor KeepVerticalScroll is consulted.
            if (!EnsureNodeVisible(node, vertical, horizontal)) {
                return;
            }

            if (IndexOfNode(node) == -1) {
                using (System.Drawing.Graphics graphics = CreateGraphics()) {
                    PaintItems(graphics);
                }
            }

            System.Drawing.Rectangle region = ToContent(node.Layout.Bounds);

            bool changed = false;
            bool leftOut = region.Left < closeBounds.Left;
            bool rightOut = region.Right > closeBounds.Right;

            // The horizontal handling matches ScrollIntoView: cut off on the left or wider than
            // the view aligns the left edge, cut off on the right aligns the right edge, and a
            // node that fits snaps X to 0.
            if (leftOut || rightOut) {
                if (region.Width > closeBounds.Width) {
                    leftOut = true;
                }

                if (leftOut) {
                    System.Drawing.Rectangle bounds = node.Layout.Bounds;

                    if (bounds.Right < closeBounds.Width) {
                        this.scrollOffset.X = 0;
                    } else {
                        this.scrollOffset.X -= closeBounds.Left - region.Left;
                    }

                    changed = true;
                } else {
                    this.scrollOffset.X += region.Right - closeBounds.Right;
                    changed = true;
                }
            } else if (node.Layout.Bounds.Right < closeBounds.Width) {
                this.scrollOffset.X = 0;
                changed = true;
            }

            {
                // In Pixel mode the offset is moved so the node's top meets closeBounds.Top. For
                // example, Y 100, region.Top 60 and closeBounds.Top 2 give 158.
                if (this.ScrollMode == NodeViewMode.Pixel) {
                    int top = this.scrollOffset.Y + region.Top - closeBounds.Top;
                    if (this.scrollOffset.Y != top) {
                        this.scrollOffset.Y = top;
                        changed = true;
                    }
                } else {
                    // In row mode the node's row index becomes the top row. The offset is written
                    // only when it differs, so an unchanged offset does not force a scroll bar
                    // update.
                    int row = IndexOfNode(node);
                    if (this.scrollOffset.Y != row) {
                        this.scrollOffset.Y = row;
                        changed = true;
                    }
                }

                // The same tooltip clearing and scroll bar rebuild as in ScrollIntoView, with
                // isMultiline false only during UpdateScrollBars.
                if (changed) {
                    SetTooltipItem(null);
                    bool oldMultiline = this.isMultiline;
                    this.isMultiline = false;
                    UpdateScrollBars();
                    this.isMultiline = oldMultiline;
                }
            }
        }

        /// <summary>
        /// Gets the node at the specified Y co-ordinate.
        /// </summary>
        public TreeNode2 NodeAt(int y) {
            // Forwards the Y coordinate to NodeAtRow.
            return NodeAtRow(y);
        }

        /// <summary>
        /// Gets the node at the specified point.
        /// </summary>
        public TreeNode2 NodeAt(int x, int y) {
            // Packs x and y into a Point and passes it through NodeAt2 to the Point overload of
            // NodeAt.
            return NodeAt2(new System.Drawing.Point(x, y));
        }

        /// <summary>
        /// Gets the node at the specified point.
        /// </summary>
        public TreeNode2 NodeAt2(System.Drawing.Point point) {
            return NodeAt(point);
        }

        /// <summary>
        /// FirstNode2, LastNode, NextNode and PreviousNode each forward to the method of the same
        /// name on the Nodes collection.
        /// </summary>
        public TreeNode2 FirstNode2() {
            return Nodes.FirstNode();
        }

        public TreeNode2 LastNode() {
            return Nodes.LastNode();
        }

        public TreeNode2 NextNode() {
            return Nodes.NextNode();
        }

        public TreeNode2 PreviousNode() {
            return Nodes.PreviousNode();
        }

        /// <summary>
        /// Gets the node for the specified key.
        /// </summary>
        /// <param name="key">The key of the node.</param>
        /// <returns>The node associated with the specified key. If a node with the
        /// specified key is not found, returns null.</returns>
        public TreeNode2 FindNode(object key) {
            // A null key returns null before the lookup is touched.
            if (key == null) {
                return null;
            }

            // The value stored under the key is returned only if it is a TreeNode2. The as cast
            // turns any other stored value into null.
            return this.viewControllerLookup[key] as TreeNode2;
        }
        #endregion Public Methods
    }
}
