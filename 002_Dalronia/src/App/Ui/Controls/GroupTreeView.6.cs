/*
 * Keeps the per-node tracking and focus state of a tree control, lazily builds and caches the
 * fonts, pens and brushes its painting uses, and converts points and rectangles between client
 * coordinates and layout coordinates, where the vertical scroll offset is either pixels or an
 * index into visibleNodes depending on ScrollGranularity. Hit testing, paging and scrolling all
 * read visibleNodes, which must hold the shown nodes in top-to-bottom order with Layout.Bounds
 * already calculated. Timer and editor handlers react to hover, auto-scroll, pending edits, tool
 * tips and scroll bars, and OnLayoutRequired recomputes metrics, layout and scroll ranges in a
 * fixed order. The keyboard helpers pick a target node and either only move focus or hand it to
 * ApplyNodeAction together with the shift and control flags.
 */
namespace App.Ui.Controls
{
    internal partial class GroupTreeView : System.Windows.Forms.Control
    {
        /// <summary>
        /// Clears the anchor if it is this node, and if the node is a key in trackedNodes removes
        /// it, raises OnNodeExpanded and repaints it. An untracked node gets only the anchor check
        /// and the recursion. With recursive set, every child in node.Nodes is handled the same way
        /// depth first, so a whole subtree leaves the tracked set in one call.
        /// </summary>
        internal void RemoveNode(TreeViewNode node, bool recursive)
        {
            if (anchorNode == node)
            {
                anchorNode = null;
            }
            // The ContainsKey test keeps the notification and the repaint limited to nodes that
            // really were tracked.
            if (trackedNodes.ContainsKey(node))
            {
                trackedNodes.Remove(node);
                OnNodeExpanded(node);
                InvalidateNode(node);
            }
            if (recursive)
            {
                foreach (TreeViewNode item in node.Nodes)
                {
                    RemoveNode(item, true);
                }
            }
        }

        /// <summary>
        /// Each tracked node is invalidated before Clear, because once the keys are gone there is
        /// no record of which rows still show tracked painting. With an empty set nothing is
        /// repainted or cleared.
        /// </summary>
        internal void ClearNodeStates()
        {
            if (trackedNodes.Count > 0)
            {
                foreach (TreeViewNode item in trackedNodes.Keys)
                {
                    InvalidateNode(item);
                }
                trackedNodes.Clear();
            }
        }

        /// <summary>
        /// Repaints every tracked node but, unlike ClearNodeStates, keeps the set as it is.
        /// </summary>
        internal void RefreshTrackedNodes()
        {
            if (trackedNodes.Count > 0)
            {
                foreach (TreeViewNode item in trackedNodes.Keys)
                {
                    InvalidateNode(item);
                }
            }
        }

        /// <summary>
        /// When the node is now collapsed the focused node may sit inside its hidden subtree, so
        /// ReselectVisibleNode moves focus to the deepest node on the focus path that can still be
        /// reached; the layout is refreshed in either case.
        /// </summary>
        internal void HandleNodeCollapse(TreeViewNode node)
        {
            if (!node.IsExpanded)
            {
                ReselectVisibleNode();
            }
            RefreshLayout();
        }

        /// <summary>
        /// A node that has just been hidden may hold the focus, so SelectNextVisible looks for a
        /// usable node near it, passing apply through; the layout is refreshed whether or not the
        /// node is hidden.
        /// </summary>
        internal void HandleNodeVisibility(TreeViewNode node, bool apply)
        {
            if (!node.Visible)
            {
                SelectNextVisible(apply);
            }
            RefreshLayout();
        }

        internal void SelectNextNode(bool apply)
        {
            SelectNextVisible(apply);
        }

        /// <summary>
        /// Unlike SelectNextNode, this also invalidates the whole control after the selection
        /// moves.
        /// </summary>
        internal void SelectPreviousNode(bool apply)
        {
            SelectPreviousVisible(apply);
            InvalidateAll();
        }

        /// <summary>
        /// The enum value is cast to int and used as an index into the image list, so each
        /// NodeIndicator value must be below the number of images it holds.
        /// </summary>
        internal System.Drawing.Image GetNodeImage(NodeIndicator indicator)
        {
            return indicatorImages.Images[(int)indicator];
        }

        /// <summary>
        /// The point (-1, -1) is the value this control stores when no hover position is set.
        /// </summary>
        internal void ResetHoverPoint()
        {
            HoverPoint = new System.Drawing.Point(-1, -1);
        }

        /// <summary>
        /// -1 is the sentinel for not measured yet: the first call reads Font.Height and stores it,
        /// later calls return the stored value until ResetFontHeight writes -1 again. For example,
        /// after a font change without that reset the old height keeps being returned.
        /// </summary>
        internal int GetCachedFontHeight()
        {
            if (cachedFontHeight == -1)
            {
                cachedFontHeight = Font.Height;
            }
            return cachedFontHeight;
        }

        /// <summary>
        /// Same caching as GetCachedFontHeight, but for GroupFont.Height in cachedMarkerHeight,
        /// cleared by ResetAltFontHeight.
        /// </summary>
        internal int GetCachedMarkerHeight()
        {
            if (cachedMarkerHeight == -1)
            {
                cachedMarkerHeight = GroupFont.Height;
            }
            return cachedMarkerHeight;
        }

        /// <summary>
        /// Builds a bold italic copy of Font on first use and returns that same object afterwards,
        /// so it reflects the Font at the moment it was built until DisposeBoldItalicFont releases
        /// it.
        /// </summary>
        internal System.Drawing.Font GetBoldItalicFont()
        {
            if (boldItalicFont == null)
            {
                boldItalicFont =
                    new System.Drawing.Font(Font, 
                        System.Drawing.FontStyle.Bold | 
                        System.Drawing.FontStyle.Italic);
            }
            return boldItalicFont;
        }

        /// <summary>
        /// Same as GetBoldItalicFont but derived from GroupFont and released by
        /// DisposeBoldItalicAltFont.
        /// </summary>
        internal System.Drawing.Font GetBoldItalicAltFont()
        {
            if (boldItalicAltFont == null)
            {
                boldItalicAltFont =
                    new System.Drawing.Font(GroupFont, 
                        System.Drawing.FontStyle.Bold | 
                        System.Drawing.FontStyle.Italic);
            }
            return boldItalicAltFont;
        }

        internal void ResetFontHeight()
        {
            cachedFontHeight = -1;
        }

        internal void ResetAltFontHeight()
        {
            cachedMarkerHeight = -1;
        }

        /// <summary>
        /// Disposing and nulling the field together makes the next GetBoldItalicFont build a fresh
        /// font instead of returning a disposed one; calling this twice is harmless because of the
        /// null check.
        /// </summary>
        internal void DisposeBoldItalicFont()
        {
            if (boldItalicFont != null)
            {
                boldItalicFont.Dispose();
                boldItalicFont = null;
            }
        }

        internal void DisposeBoldItalicAltFont()
        {
            if (boldItalicAltFont != null)
            {
                boldItalicAltFont.Dispose();
                boldItalicAltFont = null;
            }
        }

        /// <summary>
        /// Created once from LineColor and LineWidth cast to float. Only LineStyle.Dot and
        /// LineStyle.Dash change DashStyle; any other value leaves the pen with its default solid
        /// line. The pen is kept until the field is set back to null, so later changes to these
        /// three properties do not reach it before then.
        /// </summary>
        internal System.Drawing.Pen GetLinePen()
        {
            if (linePen == null)
            {
                linePen =
                    new System.Drawing.Pen(LineColor, (float)LineWidth);
                switch (LineStyle)
                {
                    case LineStyle.Dot:
                        linePen.DashStyle = 
                            System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    case LineStyle.Dash:
                        linePen.DashStyle =
                            System.Drawing.Drawing2D.DashStyle.Dash;
                        break;
                }
            }
            return linePen;
        }

        /// <summary>
        /// This and each getter below follow one pattern: build the pen or brush from the color
        /// property written in its constructor on the first call, store it in its own field and
        /// return that same object from then on.
        /// </summary>
        internal System.Drawing.Pen GetGridPen()
        {
            if (gridPen == null)
            {
                gridPen =
                    new System.Drawing.Pen(BoxSignColor);
            }
            return gridPen;
        }

        internal System.Drawing.Pen GetHighlightPen()
        {
            if (highlightPen == null)
            {
                highlightPen =
                    new System.Drawing.Pen(BoxBorderColor);
            }
            return highlightPen;
        }

        internal System.Drawing.Brush GetHighlightBrush()
        {
            if (highlightBrush == null)
            {
                highlightBrush =
                    new System.Drawing.SolidBrush(BoxOuterColor);
            }
            return highlightBrush;
        }

        internal System.Drawing.Pen GetHotPen()
        {
            if (hotPen == null)
            {
                hotPen =
                    new System.Drawing.Pen(CheckMarkColor);
            }
            return hotPen;
        }

        /// <summary>
        /// Uses the same CheckMarkColor as GetHotPen but is a separate object held in its own
        /// field.
        /// </summary>
        internal System.Drawing.Brush GetHotBrush()
        {
            if (hotBrush == null)
            {
                hotBrush =
                    new System.Drawing.SolidBrush(CheckMarkColor);
            }
            return hotBrush;
        }

        internal System.Drawing.Pen GetSelectedPen()
        {
            if (selectedPen == null)
            {
                selectedPen =
                    new System.Drawing.Pen(CheckMarkHotColor);
            }
            return selectedPen;
        }

        internal System.Drawing.Brush GetSelectedBrush()
        {
            if (selectedBrush == null)
            {
                selectedBrush =
                    new System.Drawing.SolidBrush(CheckMarkHotColor);
            }
            return selectedBrush;
        }

        internal System.Drawing.Brush GetTextBrush()
        {
            if (textBrush == null)
            {
                textBrush =
                    new System.Drawing.SolidBrush(CheckBorderColor);
            }
            return textBrush;
        }

        internal System.Drawing.Brush GetLineBrush()
        {
            if (lineBrush == null)
            {
                lineBrush =
                    new System.Drawing.SolidBrush(CheckFillColor);
            }
            return lineBrush;
        }

        internal System.Drawing.Brush GetDisabledBrush()
        {
            if (disabledBrush == null)
            {
                disabledBrush =
                    new System.Drawing.SolidBrush(CheckHotFillColor);
            }
            return disabledBrush;
        }

        internal System.Drawing.Brush GetWindowBrush()
        {
            if (windowBrush == null)
            {
                windowBrush =
                    new System.Drawing.SolidBrush(CheckMixedColor);
            }
            return windowBrush;
        }

        internal System.Drawing.Brush GetFocusBrush()
        {
            if (focusBrush == null)
            {
                focusBrush =
                    new System.Drawing.SolidBrush(CheckMixedHotColor);
            }
            return focusBrush;
        }

        internal System.Drawing.Pen GetAccentPen()
        {
            if (accentPen == null)
            {
                accentPen =
                    new System.Drawing.Pen(GroupLineColor);
            }
            return accentPen;
        }

        internal System.Drawing.Pen GetDisabledPen()
        {
            if (disabledPen == null)
            {
                disabledPen =
                    new System.Drawing.Pen(ImageBoxLineColor);
            }
            return disabledPen;
        }

        internal System.Drawing.Brush GetShadowBrush()
        {
            if (shadowBrush == null)
            {
                shadowBrush =
                    new System.Drawing.SolidBrush(ImageBoxColumnBackColor);
            }
            return shadowBrush;
        }

        /// <summary>
        /// From here the brush getters are public rather than internal, but they cache in the same
        /// way.
        /// </summary>
        public System.Drawing.Brush GetMarkerBrush()
        {
            if (markerBrush == null)
            {
                markerBrush =
                    new System.Drawing.SolidBrush(HotBackColor);
            }
            return markerBrush;
        }

        public System.Drawing.Brush GetInactiveBrush()
        {
            if (inactiveBrush == null)
            {
                inactiveBrush =
                    new System.Drawing.SolidBrush(SelectedBackColor);
            }
            return inactiveBrush;
        }

        public System.Drawing.Brush GetHoverBrush()
        {
            if (hoverBrush == null)
            {
                hoverBrush =
                    new System.Drawing.SolidBrush(UnfocusedSelectedBackColor);
            }
            return hoverBrush;
        }

        /// <summary>
        /// Chooses the light and dark edge colors for a 3D border from one base color: Light and
        /// Soft keep the base as dark, Raised darkens once, Deep and Strong darken twice, and Soft
        /// and Strong lighten twice instead of once. For a style value not listed, both ref
        /// arguments keep what the caller passed in, so the caller's initial values act as the
        /// result.
        /// </summary>
        internal void ComputeBorderColors(BorderStyle3D style, System.Drawing.Color baseColor, 
            ref System.Drawing.Color lightColor, ref System.Drawing.Color darkColor)
        {
            switch (style)
            {
                case BorderStyle3D.Light:
                    lightColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                    darkColor = baseColor;
                    break;
                case BorderStyle3D.Raised:
                    lightColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                    darkColor = System.Windows.Forms.ControlPaint.Dark(baseColor);
                    break;
                case BorderStyle3D.Deep:
                    lightColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                    darkColor = System.Windows.Forms.ControlPaint.DarkDark(baseColor);
                    break;
                case BorderStyle3D.Soft:
                    lightColor = System.Windows.Forms.ControlPaint.LightLight(baseColor);
                    darkColor = baseColor;
                    break;
                case BorderStyle3D.Strong:
                    lightColor = System.Windows.Forms.ControlPaint.LightLight(baseColor);
                    darkColor = System.Windows.Forms.ControlPaint.DarkDark(baseColor);
                    break;
            }
        }

        /// <summary>
        /// Draws nothing at all when visual styles are off. Otherwise the bounds, given in layout
        /// coordinates, are moved into client coordinates first, and expanded picks the open or
        /// closed glyph state for the themed draw.
        /// </summary>
        internal void DrawExpandGlyph(System.Drawing.Graphics graphics, 
            System.Drawing.Rectangle bounds, bool expanded)
        {
            if (VisualStylesEnabled)
            {
                bounds = OffsetToClient(bounds);
                Crownwood.DotNetMagic.Win32.GlyphState glyphState;
                if (expanded)
                {
                    glyphState = Crownwood.DotNetMagic.Win32.GlyphState.Open;
                }
                else
                {
                    glyphState = Crownwood.DotNetMagic.Win32.GlyphState.Closed;
                }
                treeTheme.DrawThemeBackground(graphics, bounds, 2, (int)glyphState);
            }
        }

        /// <summary>
        /// Only draws when visual styles are on. kind picks a radio button part for BoxKind.Radio
        /// and a check box part for anything else, while state and hot together pick one of six
        /// theme states.
        /// </summary>
        internal void DrawCheckBoxGlyph(System.Drawing.Graphics graphics, 
            System.Drawing.Rectangle bounds, CheckState state, BoxKind kind, bool hot)
        {
            if (VisualStylesEnabled)
            {
                bounds = OffsetToClient(bounds);
                System.Int32 iBaseState;
                Crownwood.DotNetMagic.Win32.BoxType boxType =
                    Crownwood.DotNetMagic.Win32.BoxType.CheckBox;
                if (kind == BoxKind.Radio)
                {
                    boxType = Crownwood.DotNetMagic.Win32.BoxType.RadioButton;
                }
                // For example, Indeterminate with hot true gives the mixed hot state, and Checked
                // with hot false gives the checked normal state.
                switch (state)
                {
                    case CheckState.Checked:
                        if (hot)
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.CheckedHot;
                        }
                        else
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.CheckedNormal;
                        }
                        break;
                    case CheckState.Indeterminate:
                        if (hot)
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.MixedHot;
                        }
                        else
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.MixedNormal;
                        }
                        break;
                    // Unchecked and any value not listed share this branch, so an unexpected state
                    // is drawn as unchecked.
                    case CheckState.Unchecked:
                    default:
                        if (hot)
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.UncheckedHot;
                        }
                        else
                        {
                            iBaseState = (System.Int32)Crownwood.DotNetMagic.Win32.CheckBoxState.UncheckedNormal;
                        }
                        break;
                }
                buttonTheme.DrawThemeBackground(graphics, bounds, (int)boxType, iBaseState);
            }
        }

        /// <summary>
        /// Compares with the first entry of visibleNodes; with an empty list the answer is false
        /// for any argument, null included.
        /// </summary>
        internal bool IsFirstVisibleNode(TreeViewNode node)
        {
            if (visibleNodes.Count == 0)
            {
                return false;
            }
            return (visibleNodes[0] as TreeViewNode) == node;
        }

        /// <summary>
        /// Same test against the last entry of visibleNodes.
        /// </summary>
        internal bool IsLastVisibleNode(TreeViewNode node)
        {
            if (visibleNodes.Count == 0)
            {
                return false;
            }
            return (visibleNodes[visibleNodes.Count - 1] as TreeViewNode) == node;
        }

        /// <summary>
        /// Returns true when every ancestor is both visible and expanded; the node's own Visible
        /// and IsExpanded are never checked, so a root-level node always passes. A null node
        /// returns false.
        /// </summary>
        internal bool IsNodeFullyVisible(TreeViewNode node)
        {
            if (node == null)
            {
                return false;
            }
            // The assignment inside the condition moves to the parent before each test, which is
            // why the starting node itself is skipped.
            while ((node = node.Parent) != null)
            {
                if (!(node.Visible && node.IsExpanded))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns a layout point into a client point: add the drawRectangle origin, then subtract
        /// the scroll offset. In pixel mode scrollPosition.Y is a pixel amount; otherwise it is an
        /// index into visibleNodes and the vertical shift is the top of that node. For example,
        /// drawRectangle at (2, 2), node mode, scrollPosition (0, 3) and node 3 with Top 60 turn
        /// (10, 70) into (12, 12). With no visible nodes in node mode only the drawRectangle offset
        /// applies.
        /// </summary>
        internal System.Drawing.Point OffsetToClient(System.Drawing.Point point)
        {
            point.Offset(drawRectangle.X, drawRectangle.Y);
            if (ScrollGranularity == IndentMode.Pixel)
            {
                point.Offset(-scrollPosition.X, -scrollPosition.Y);
            }
            else if (visibleNodes.Count > 0)
            {
                // In node mode scrollPosition.Y must be a valid index whenever visibleNodes is not
                // empty, or this lookup fails.
                TreeViewNode topNode = visibleNodes[scrollPosition.Y] as TreeViewNode;
                point.Offset(-scrollPosition.X, -topNode.Layout.Bounds.Top);
            }
            return point;
        }

        /// <summary>
        /// Inverse of OffsetToClient: add the scroll offset back, then remove the drawRectangle
        /// origin. With the numbers from OffsetToClient, (12, 12) becomes (12, 72) and then (10,
        /// 70).
        /// </summary>
        internal System.Drawing.Point OffsetFromClient(System.Drawing.Point point)
        {
            if (ScrollGranularity == IndentMode.Pixel)
            {
                point.Offset(scrollPosition.X, scrollPosition.Y);
            }
            else if (visibleNodes.Count > 0)
            {
                TreeViewNode topNode = visibleNodes[scrollPosition.Y] as TreeViewNode;
                point.Offset(scrollPosition.X, topNode.Layout.Bounds.Top);
            }
            point.Offset(-drawRectangle.X, -drawRectangle.Y);
            return point;
        }

        /// <summary>
        /// Rectangle form of OffsetToClient; only the location moves and the size stays as given.
        /// </summary>
        internal System.Drawing.Rectangle OffsetToClient(System.Drawing.Rectangle rect)
        {
            rect.Offset(drawRectangle.X, drawRectangle.Y);
            if (ScrollGranularity == IndentMode.Pixel)
            {
                rect.Offset(-scrollPosition.X, -scrollPosition.Y);
            }
            else if (visibleNodes.Count > 0)
            {
                TreeViewNode topNode = visibleNodes[scrollPosition.Y] as TreeViewNode;
                rect.Offset(-scrollPosition.X, -topNode.Layout.Bounds.Top);
            }
            return rect;
        }

        /// <summary>
        /// Rectangle form of OffsetFromClient with the same offsets; the size is unchanged.
        /// </summary>
        internal System.Drawing.Rectangle OffsetFromClient(System.Drawing.Rectangle rect)
        {
            if (ScrollGranularity == IndentMode.Pixel)
            {
                rect.Offset(scrollPosition.X, scrollPosition.Y);
            }
            else if (visibleNodes.Count > 0)
            {
                TreeViewNode topNode = visibleNodes[scrollPosition.Y] as TreeViewNode;
                rect.Offset(scrollPosition.X, topNode.Layout.Bounds.Top);
            }
            rect.Offset(-drawRectangle.X, -drawRectangle.Y);
            return rect;
        }

        /// <summary>
        /// Finds the row by Y alone through GetNodeAtY, then rejects the hit unless the layout X
        /// lies between the node's left and right bounds, both edges included. A point beside the
        /// node text or outside the client area gives null.
        /// </summary>
        internal TreeViewNode GetNodeAtPoint(System.Drawing.Point point)
        {
            TreeViewNode node = GetNodeAtY(point.Y);
            if (node != null)
            {
                System.Drawing.Point offsetPoint = OffsetFromClient(point);
                if (offsetPoint.X < node.Layout.Bounds.Left ||
                    offsetPoint.X > node.Layout.Bounds.Right)
                {
                    node = null;
                }
            }
            return node;
        }

        /// <summary>
        /// Binary search over visibleNodes, which must be ordered with increasing Bottom values. It
        /// returns the first index whose Bottom is at least y, -1 when y is above the first node's
        /// top or below the last node's bottom, and 0 for an empty list, which callers must check
        /// against Count. For example, bottoms 19, 39, 59 and y 45 give 2; y 70 gives -1.
        /// </summary>
        internal System.Int32 FindVisibleIndex(System.Int32 y)
        {
            if (visibleNodes.Count == 0)
            {
                return 0;
            }
            if (y < (visibleNodes[0] as TreeViewNode).Layout.Bounds.Top)
            {
                return -1;
            }
            System.Int32 iMin = 0;
            System.Int32 iMax = visibleNodes.Count - 1;
            while (true)
            {
                // Computing the midpoint as iMin plus half the distance keeps the sum from
                // overflowing, and with two entries it picks the lower one, so the range always
                // shrinks.
                System.Int32 iIndex = iMin + (iMax - iMin) / 2;
                System.Int32 bottom =
                    (visibleNodes[iIndex] as TreeViewNode).Layout.Bounds.Bottom;
                // Once the range is one entry, that entry is the answer only if its bottom reaches
                // y; otherwise y lies below every node.
                if (iMin == iMax)
                {
                    if (bottom < y)
                    {
                        return -1;
                    }
                    return iMax;
                }
                // A bottom above y means the target is later in the list; otherwise the current
                // entry stays a candidate, which is why iMax is not reduced by one.
                if (bottom < y)
                {
                    iMin = iIndex + 1;
                }
                else
                {
                    iMax = iIndex;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the node is not in visibleNodes, for example while it sits under a
        /// collapsed parent.
        /// </summary>
        internal System.Int32 GetVisibleIndex(TreeViewNode node)
        {
            return visibleNodes.IndexOf(node);
        }

        /// <summary>
        /// Y is in client coordinates; anything outside clientRect, edges included as inside, gives
        /// null at once. The Y is turned into layout coordinates, searched with FindVisibleIndex,
        /// and the node is returned only if the Y falls within its top and bottom, so a Y in a gap
        /// between rows gives null.
        /// </summary>
        internal TreeViewNode GetNodeAtY(System.Int32 Y)
        {
            if (Y < clientRect.Top || Y > clientRect.Bottom)
            {
                return null;
            }
            System.Drawing.Point offsetPoint = OffsetFromClient(new System.Drawing.Point(0, Y));
            System.Int32 index = FindVisibleIndex(offsetPoint.Y);
            // Catches both the -1 from FindVisibleIndex and the 0 it returns for an empty list.
            if (index < 0 || index >= visibleNodes.Count)
            {
                return null;
            }
            TreeViewNode node = visibleNodes[index] as TreeViewNode;
            if (offsetPoint.Y >= node.Layout.Bounds.Top &&
                offsetPoint.Y <= node.Layout.Bounds.Bottom)
            {
                return node;
            }
            return null;
        }

        /// <summary>
        /// The flag is set before RefreshLayout so that the refresh sees the layout as needing
        /// recalculation.
        /// </summary>
        public void MarkLayoutDirty()
        {
            layoutDirty = true;
            RefreshLayout();
        }

        /// <summary>
        /// The clickedNode field is only exposed while clickState is not None; at other times this
        /// returns null whatever the field holds.
        /// </summary>
        public TreeViewNode ClickedNode
        {
            get
            {
                if (clickState != ClickState.None)
                {
                    return clickedNode;
                }
                return null;
            }
        }

        /// <summary>
        /// OnEditTimerTick reads this and only goes ahead when exactly one node is tracked.
        /// </summary>
        internal System.Int32 TrackedNodeCount
        {
            get
            {
                return trackedNodes.Count;
            }
        }

        public TreeViewNode EditingNode
        {
            get
            {
                return editingNode;
            }
        }

        /// <summary>
        /// A new 13 by 13 size is returned on every read.
        /// </summary>
        internal System.Drawing.Size DefaultGlyphSize
        {
            get
            {
                return new System.Drawing.Size(13, 13);
            }
        }

        internal System.Drawing.Rectangle DrawRectangle
        {
            get
            {
                return drawRectangle;
            }
        }

        internal System.Drawing.Rectangle ClientRect
        {
            get
            {
                return clientRect;
            }
        }

        public TreeViewNode HotNode
        {
            get
            {
                return hotNode;
            }
        }

        internal TreeViewNode ContextNode
        {
            get
            {
                return contextNode;
            }
        }

        public System.Drawing.Point HoverPoint
        {
            get
            {
                return hoverPoint;
            }
            set
            {
                hoverPoint = value;
            }
        }

        /// <summary>
        /// True only when both the tree theme and the button theme report visual styles; the glyph
        /// drawing methods and OnLayoutRequired check this before using either theme.
        /// </summary>
        internal System.Boolean VisualStylesEnabled
        {
            get
            {
                return treeTheme.VisualStylesEnabled && buttonTheme.VisualStylesEnabled;
            }
        }

        internal App.Ui.Styling.BrushCache Registry
        {
            get
            {
                return brushCache;
            }
        }

        internal System.Drawing.Size CheckBoxSize
        {
            get
            {
                return checkBoxSize;
            }
        }

        /// <summary>
        /// The timer is stopped first so each start gives one tick. The node that was clicked is
        /// passed to its own observer; with no clicked node the tick does nothing more.
        /// </summary>
        private void OnHoverExpandTimerTick(System.Object sender, System.EventArgs e)
        {
            hoverExpandTimer.Stop();
            if (clickedNode != null)
            {
                clickedNode.Observer.OnHoverExpand(this, clickedNode);
            }
        }

        /// <summary>
        /// Each tick moves the vertical scroll one step, ButtonScrollAmount pixels in pixel mode or
        /// one node in node mode, then refreshes the layout. Scrolling up stops the timer once the
        /// position is already 0.
        /// </summary>
        private void OnScrollTimerTick(System.Object sender, System.EventArgs e)
        {
            if (scrollingUp)
            {
                if (scrollPosition.Y == 0)
                {
                    scrollTimer.Stop();
                    return;
                }
                if (ScrollGranularity == IndentMode.Pixel)
                {
                    scrollPosition.Y -= ButtonScrollAmount;
                }
                else
                {
                    scrollPosition.Y -= 1;
                }
                // A pixel step can pass zero: at Y 5 with a step of 16 the value becomes -11 and
                // is clamped to 0, and the next tick then stops the timer.
                scrollPosition.Y = System.Math.Max(0, scrollPosition.Y);
                RefreshLayout();
            }
            else
            {
                if (ScrollGranularity == IndentMode.Pixel)
                {
                    scrollPosition.Y += ButtonScrollAmount;
                }
                else
                {
                    scrollPosition.Y += 1;
                }
                RefreshLayout();
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped and pendingEditNode cleared on every tick, so a stale
        /// tick cannot act twice. NotifyObserverAttached runs only if exactly one node is tracked
        /// and the pending node is still selected when the timer fires.
        /// </summary>
        private void OnEditTimerTick(System.Object sender, System.EventArgs e)
        {
            editTimer.Stop();
            if (pendingEditNode != null)
            {
                if (TrackedNodeCount == 1 && pendingEditNode.IsSelected)
                {
                    pendingEditNode.NotifyObserverAttached();
                }
                pendingEditNode = null;
            }
        }

        /// <summary>
        /// Picks the popup style from GroupColoring: each Office2007 variant and its gradient form
        /// share one style, and any other value falls back to Office2003. A new popup is created on
        /// each tick and shown 24 pixels below the mouse pointer in screen coordinates. ContextNode
        /// must be set when the timer fires, since its ToolTipText is read without a null check.
        /// </summary>
        private void OnTipTimerTick(System.Object sender, System.EventArgs e)
        {
            tipTimer.Stop();
            App.Ui.Styling.VisualStyle ineToolTipIcon;
            switch (GroupColoring)
            {
                case IconAlignment.Office2007:
                case IconAlignment.Office2007Gradient:
                    ineToolTipIcon = App.Ui.Styling.VisualStyle.Office2007;
                    break;
                case IconAlignment.Office2007Blue:
                case IconAlignment.Office2007BlueGradient:
                    ineToolTipIcon = App.Ui.Styling.VisualStyle.Office2007Blue;
                    break;
                case IconAlignment.Office2007Black:
                case IconAlignment.Office2007BlackGradient:
                    ineToolTipIcon = App.Ui.Styling.VisualStyle.Office2007Black;
                    break;
                case IconAlignment.Office2007Black2:
                case IconAlignment.Office2007Black2Gradient:
                    ineToolTipIcon = App.Ui.Styling.VisualStyle.Office2007Black2;
                    break;
                default:
                    ineToolTipIcon = App.Ui.Styling.VisualStyle.Office2003;
                    break;
            }
            toolTipPopup = new PopupMenu(ineToolTipIcon);
            toolTipPopup.Text = ContextNode.ToolTipText;
            toolTipPopup.Show(new System.Drawing.Point(
                System.Windows.Forms.Control.MousePosition.X,
                System.Windows.Forms.Control.MousePosition.Y + 24));
        }

        /// <summary>
        /// Leaving the editor passes false to EndNodeEdit, the same value Return and the scroll bar
        /// handlers pass.
        /// </summary>
        private void OnEditorLeave(System.Object sender, System.EventArgs e)
        {
            EndNodeEdit(false);
        }

        /// <summary>
        /// Escape passes true and Return passes false; any other key is left to the editor.
        /// </summary>
        private void OnEditorKeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                EndNodeEdit(true);
            }
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                EndNodeEdit(false);
            }
        }

        /// <summary>
        /// Resizes the editor width to fit its text. The text is measured with one extra W, the
        /// width is never less than the measured width of the string 01234, and twice the system
        /// border width is added. For example, 80 pixels of text and a 1 pixel border give 82; with
        /// the box at X 100 and clientRect.Right at 150 the right edge 182 is cut back by 32,
        /// leaving 50. Position and height are kept.
        /// </summary>
        private void OnEditorTextChanged(System.Object sender, System.EventArgs e)
        {
            using (System.Drawing.Graphics graphics = editBox.CreateGraphics())
            {
                System.Drawing.SizeF textSize = 
                    graphics.MeasureString(editBox.Text + "W", editBox.Font);
                System.Drawing.SizeF minSize = 
                    graphics.MeasureString("01234", editBox.Font);
                if (minSize.Width > textSize.Width)
                {
                    textSize.Width = minSize.Width;
                }
                System.Drawing.Rectangle bounds = 
                    new System.Drawing.Rectangle(editBox.Location, editBox.Size);
                bounds.Width =
                    (System.Int32)textSize.Width +
                    System.Windows.Forms.SystemInformation.BorderSize.Width * 2;
                if (bounds.Right > clientRect.Right)
                {
                    bounds.Width -= bounds.Right - clientRect.Right;
                }
                editBox.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        /// <summary>
        /// The scroll bar value is copied straight into scrollPosition.Y, so it is read as pixels
        /// or as a visibleNodes index depending on ScrollGranularity. Any edit in progress is ended
        /// with false before the control repaints at once.
        /// </summary>
        private void OnVerticalScrollChanged(System.Object sender, System.EventArgs e)
        {
            scrollPosition.Y = verticalScrollBar.Value;
            if (EditingNode != null)
            {
                EndNodeEdit(false);
            }
            Refresh();
        }

        /// <summary>
        /// Same as the vertical handler but for scrollPosition.X, which is a pixel amount in both
        /// granularity modes.
        /// </summary>
        private void OnHorizontalScrollChanged(System.Object sender, System.EventArgs e)
        {
            scrollPosition.X = horizontalScrollBar.Value;
            if (EditingNode != null)
            {
                EndNodeEdit(false);
            }
            Refresh();
        }

        private void OnVisualStyleChanged(System.Object sender, System.EventArgs e)
        {
            UpdateVisualStyle();
        }

        /// <summary>
        /// A change of system user preferences resets the brush cache returned by Registry and
        /// repaints the whole control.
        /// </summary>
        private void OnUserPreferenceChanged(System.Object sender, 
            Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            brushCache.Reset();
            InvalidateAll();
        }

        /// <summary>
        /// The Graphics is created only for metric work and is disposed before the layout steps
        /// run. The check box size is taken from the theme only when visual styles are on;
        /// otherwise the previous checkBoxSize stays. Node layout and client area are calculated
        /// before the scroll ranges and scroll bar positions are updated, and RefreshLayout runs
        /// last.
        /// </summary>
        private void OnLayoutRequired(System.Object sender, System.EventArgs e)
        {
            using (System.Drawing.Graphics graphics = CreateGraphics())
            {
                CalculateMetrics(graphics);
                if (VisualStylesEnabled)
                {
                    checkBoxSize = treeTheme.GetThemePartSize(graphics, 2, 1, 
                        Crownwood.DotNetMagic.Win32.ThemeClass.Draw);
                }
            }
            CalculateNodeLayout();
            CalculateClientArea();
            UpdateScrollRanges();
            PositionScrollBars();
            UpdateVisualStyle();
            RefreshLayout();
        }

        /// <summary>
        /// Calls the individual Reset methods one after another in a fixed order, with ResetFont
        /// last.
        /// </summary>
        void ResetGraphicsCache()
        {
            ResetNodeController();
            ResetTag();
            ResetStyleKind();
            ResetBackColor();
            ResetBorderStyle();
            ResetTextColor();
            ResetScrollState();
            ResetLineColor();
            ResetLineWidth();
            ResetLineStyle();
            ResetIndent();
            ResetSizeMode();
            ResetSelectionColor();
            ResetDisabledColor();
            ResetInnerBackColor();
            ResetAlignment();
            ResetShowRoot();
            ResetAnchor();
            ResetItemHeight();
            ResetDropMode();
            ResetFontSize();
            ResetGridWidth();
            ResetGridSpacing();
            ResetDepth();
            ResetDockMode();
            ResetShadowColor();
            ResetSelectBackColor();
            ResetHoverBackColor();
            ResetGlyphColor();
            ResetButtonColor();
            ResetCheckColor();
            ResetBorderColor();
            ResetConnectorStyle();
            ResetArrowStyle();
            ResetUnitKind();
            ResetShowGrid();
            ResetStartIndex();
            ResetVisibleCount();
            ResetTitleFont();
            ResetSingleLine();
            ResetPadding();
            ResetSpacing();
            ResetMargin();
            ResetHeaderColor();
            ResetHeaderTextColor();
            ResetHeaderBorderColor();
            ResetIconAlignment();
            ResetHoverColor();
            ResetHoverTextColor();
            ResetBoldFontStyle();
            ResetUseMnemonic();
            ResetSelectedColor();
            ResetSelectedBackColor();
            ResetSelectedTextColor();
            ResetItalicFontStyle();
            ResetAutoSize();
            ResetContentSizing();
            ResetContentAlignment();
            ResetAutoEllipsis();
            ResetBorderWidth();
            ResetBorderRadius();
            ResetWrapText();
            ResetScrollMode();
            ResetExpandMode();
            ResetCollapseMode();
            ResetAllowCollapse();
            ResetAllowEdit();
            ResetShowDivider();
            ResetAllowResize();
            ResetRowHeight();
            ResetColumnSpacing();
            ResetShowHeader();
            ResetToolTipTextColor();
            ResetToolTipBackColor();
            ResetToolTipBorderColor();
            ResetGroupBackColor();
            ResetShowToolTips();
            ResetHeaderAlignment();
            ResetHeaderSizing();
            ResetTextRendering();
            ResetWordWrap();
            ResetAllowDrag();
            ResetSortMode();
            ResetScrollOffset();
            ResetLineHeight();
            ResetMaxWidth();
            ResetTextRenderingHint();
            ResetLineShade();
            ResetHotBackColor();
            ResetUnderlineStyle();
            ResetUnderlineLinks();
            ResetLinkStyle();
            ResetAccentColor();
            ResetBackgroundTone();
            ResetPressedTextColor();
            ResetHeaderFontStyle();
            ResetShowIcons();
            ResetHoverMode();
            ResetDragMode();
            ResetAllowDrop();
            ResetShowLines();
            ResetShowCheckBoxes();
            ResetHideSelection();
            ResetFullRowSelect();
            ResetMultiSelect();
            ResetFont();
        }

        /// <summary>
        /// GetNodePath gives one child index per level from the root. The walk goes down from Nodes
        /// and stops at a -1, at a hidden child, or just after a collapsed node, so the result is
        /// the deepest visible node on the focus path reached through expanded parents. For
        /// example, path [1, 0, 2] where root child 1 is expanded and its child 0 is collapsed ends
        /// at that child. With no focused node nothing happens.
        /// </summary>
        private void ReselectVisibleNode()
        {
            if (focusedNode != null)
            {
                System.Int32[] path = GetNodePath(focusedNode);
                TreeViewNode node = null;
                NodeCollection nodes = Nodes;
                foreach (System.Int32 index in path)
                {
                    if (index == -1) break;
                    TreeViewNode child = nodes[index];
                    if (!child.Visible) break;
                    node = child;
                    // The collapsed node is kept before the break, so a collapsed ancestor itself
                    // becomes the new active node.
                    if (!node.IsExpanded) break;
                    nodes = node.Nodes;
                }
                if (node != null)
                {
                    if (node != focusedNode)
                    {
                        SetActiveNode(node);
                    }
                }
                else
                {
                    // When even the first step of the path fails, focus falls back to the first
                    // root node, if any.
                    TreeViewNode firstNode = Nodes.GetFirstNode();
                    if (firstNode != null)
                    {
                        SetActiveNode(firstNode);
                    }
                }
            }
        }

        /// <summary>
        /// Like ReselectVisibleNode, but a child also fails when it is dirty, and an empty root
        /// collection clears the focus. When a step on the path fails, the siblings after it are
        /// searched first and then those before it; if neither has a visible, non-dirty node, the
        /// last good ancestor, possibly null, is used. With apply set, ApplyNodeAction runs before
        /// SetActiveNode.
        /// </summary>
        private void SelectNextVisible(System.Boolean apply)
        {
            if (focusedNode != null)
            {
                if (Nodes.Count == 0)
                {
                    focusedNode = null;
                    return;
                }
                System.Int32[] path = GetNodePath(focusedNode);
                TreeViewNode node = null;
                NodeCollection nodes = Nodes;
                foreach (System.Int32 index in path)
                {
                    if (index == -1) break;
                    TreeViewNode child = nodes[index];
                    if (child.Visible && !child.IsDirty)
                    {
                        node = child;
                        if (!node.IsExpanded) break;
                        nodes = node.Nodes;
                    }
                    else
                    {
                        System.Boolean found = false;
                        // For example, with path [2] and four root children where child 2 is
                        // hidden, child 3 is chosen if usable; if not, child 1 or then child 0 is
                        // tried.
                        for (System.Int32 i = index + 1; i < nodes.Count; i++)
                        {
                            if (nodes[i].Visible && !nodes[i].IsDirty)
                            {
                                node = nodes[i];
                                found = true;
                                break;
                            }
                        }
                        if (found) break;
                        for (System.Int32 i = index - 1; i >= 0; i--)
                        {
                            if (nodes[i].Visible && !nodes[i].IsDirty)
                            {
                                node = nodes[i];
                                break;
                            }
                        }
                        break;
                    }
                }
                if (node != null)
                {
                    if (node != focusedNode)
                    {
                        if (apply)
                        {
                            ApplyNodeAction(node);
                        }
                        SetActiveNode(node);
                    }
                }
                else
                {
                    TreeViewNode firstNode = Nodes.GetFirstNode();
                    if (firstNode != null)
                    {
                        // Only one step is taken past a dirty first node: its NextVisibleNode is
                        // used as it is, or nothing happens if that is null.
                        if (firstNode.IsDirty)
                        {
                            firstNode = firstNode.NextVisibleNode;
                        }
                        if (firstNode != null)
                        {
                            if (apply)
                            {
                                ApplyNodeAction(firstNode);
                            }
                            SetActiveNode(firstNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows SelectNextVisible, including the search order, which also tries later siblings
        /// before earlier ones. The forward search starts at index itself, whose child has already
        /// failed the test, so the first real candidate is index + 1.
        /// </summary>
        private void SelectPreviousVisible(System.Boolean apply)
        {
            if (focusedNode != null)
            {
                if (Nodes.Count == 0)
                {
                    focusedNode = null;
                    return;
                }
                System.Int32[] path = GetNodePath(focusedNode);
                TreeViewNode node = null;
                NodeCollection nodes = Nodes;
                foreach (System.Int32 index in path)
                {
                    // Unlike SelectNextVisible, a -1 in the path clears focusedNode and node, so
                    // the code below falls back to the first root node.
                    if (index == -1)
                    {
                        focusedNode = null;
                        node = null;
                        break;
                    }
                    TreeViewNode child = nodes[index];
                    if (child.Visible && !child.IsDirty)
                    {
                        node = child;
                        if (!node.IsExpanded) break;
                        nodes = node.Nodes;
                    }
                    else
                    {
                        System.Boolean found = false;
                        for (System.Int32 i = index; i < nodes.Count; i++)
                        {
                            if (nodes[i].Visible && !nodes[i].IsDirty)
                            {
                                node = nodes[i];
                                found = true;
                                break;
                            }
                        }
                        if (found) break;
                        for (System.Int32 i = index - 1; i >= 0; i--)
                        {
                            if (nodes[i].Visible && !nodes[i].IsDirty)
                            {
                                node = nodes[i];
                                break;
                            }
                        }
                        break;
                    }
                }
                if (node != null)
                {
                    if (node != focusedNode)
                    {
                        if (apply)
                        {
                            ApplyNodeAction(node);
                        }
                        SetActiveNode(node);
                    }
                }
                else
                {
                    TreeViewNode firstNode = Nodes.GetFirstNode();
                    if (firstNode != null)
                    {
                        if (firstNode.IsDirty)
                        {
                            firstNode = firstNode.NextVisibleNode;
                        }
                        if (firstNode != null)
                        {
                            if (apply)
                            {
                                ApplyNodeAction(firstNode);
                            }
                            SetActiveNode(firstNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the node up to the root. A hidden node on the way is shown if makeVisible is
        /// set, otherwise the method returns false; a collapsed ancestor, the node itself excluded,
        /// is expanded if expand is set, otherwise the method returns false. If anything changed,
        /// the layout is marked invalid, recalculated with a temporary Graphics and the control
        /// repainted. With both flags false the method returns true without looking at the tree.
        /// </summary>
        private System.Boolean EnsureNodeVisible(TreeViewNode node,
            System.Boolean expand, System.Boolean makeVisible)
        {
            if (expand || makeVisible)
            {
                TreeViewNode current = node;
                System.Boolean changed = false;
                while (true)
                {
                    if (!current.Visible)
                    {
                        // Changes already made lower on the path stay in place when this early
                        // return is taken, and the layout recalculation below is then not run.
                        if (!makeVisible)
                        {
                            return false;
                        }
                        current.Visible = true;
                        changed = true;
                    }
                    if (!current.IsExpanded && current != node)
                    {
                        if (!expand)
                        {
                            return false;
                        }
                        current.Expand();
                        changed = true;
                    }
                    if (current.Parent == null)
                    {
                        break;
                    }
                    else
                    {
                        current = current.Parent;
                    }
                }
                if (changed)
                {
                    layoutValid = false;
                    using (System.Drawing.Graphics graphics = CreateGraphics())
                    {
                        CalculateLayout(graphics);
                    }
                    InvalidateAll();
                }
            }
            return true;
        }

        /// <summary>
        /// In node mode scrollPosition.Y already is the index of the top row. In pixel mode the
        /// node at the scroll offset is found, and if it starts above that offset and is not the
        /// last node, the next index is returned. For example, tops 0, 20, 40 with bottoms 19, 39,
        /// 59 and a scroll of 25 give index 2; a scroll past all nodes gives -1.
        /// </summary>
        private System.Int32 GetFirstVisibleIndex(System.Drawing.Rectangle rect)
        {
            if (ScrollGranularity == IndentMode.Node)
            {
                return scrollPosition.Y;
            }
            else
            {
                System.Int32 index = FindVisibleIndex(scrollPosition.Y);
                if (index >= 0)
                {
                    TreeViewNode node = visibleNodes[index] as TreeViewNode;
                    if (node.Layout.Bounds.Top < scrollPosition.Y && index < visibleNodes.Count - 1)
                    {
                        return index + 1;
                    }
                    return index;
                }
                return -1;
            }
        }

        /// <summary>
        /// Finds the layout Y of the viewport bottom, rect.Height added to the top of the first
        /// shown node in node mode or to the pixel scroll offset, and looks up the node there. If
        /// that node reaches or crosses the bottom edge, the one above is returned. For example,
        /// height 50, scroll 0 and bottoms 19, 39, 59 give index 1. A bottom past every node gives
        /// the last index.
        /// </summary>
        private System.Int32 GetLastVisibleIndex(System.Drawing.Rectangle rect)
        {
            if (ScrollGranularity == IndentMode.Node)
            {
                // This lookup requires scrollPosition.Y to be a valid index into a non-empty
                // visibleNodes.
                TreeViewNode node = visibleNodes[scrollPosition.Y] as TreeViewNode;
                System.Int32 bottomY = rect.Height + node.Layout.Bounds.Top;
                System.Int32 index = FindVisibleIndex(bottomY);
                if (index >= 0)
                {
                    TreeViewNode lastNode = visibleNodes[index] as TreeViewNode;
                    System.Drawing.Rectangle lastBounds = lastNode.Layout.Bounds;
                    if (lastBounds.Bottom >= bottomY && index > 0)
                    {
                        return index - 1;
                    }
                    return index;
                }
                return visibleNodes.Count - 1;
            }
            else
            {
                System.Int32 bottomY = rect.Height + scrollPosition.Y;
                System.Int32 index = FindVisibleIndex(bottomY);
                if (index >= 0)
                {
                    TreeViewNode lastNode = visibleNodes[index] as TreeViewNode;
                    if (lastNode.Layout.Bounds.Bottom >= bottomY && index > 0)
                    {
                        return index - 1;
                    }
                    return index;
                }
                return visibleNodes.Count - 1;
            }
        }

        /// <summary>
        /// Counts back from index while the rows still fit into rect.Height, the starting row's
        /// height first, then each row above costing its height plus NodeGap. A row moves the index
        /// only if space remains after it. For example, height 100, rows of 20 and a gap of 2 leave
        /// 80, 58, 36, 14 and then -8, so the result is index minus 3. It never goes below 0.
        /// </summary>
        private System.Int32 GetPageTopIndex(System.Int32 index, System.Drawing.Rectangle rect)
        {
            System.Int32 remaining = rect.Height;
            TreeViewNode node = visibleNodes[index] as TreeViewNode;
            remaining -= node.Layout.Bounds.Height;
            while (remaining > 0 && index > 0)
            {
                node = visibleNodes[index - 1] as TreeViewNode;
                remaining -= node.Layout.Bounds.Height + NodeGap;
                if (remaining > 0)
                {
                    index--;
                }
            }
            return index;
        }

        /// <summary>
        /// Same counting as GetPageTopIndex except that the start node's own height is not
        /// subtracted first, so one more row can fit: with the same numbers the remainders are 78,
        /// 56, 34, 12 and -10, moving four rows up. Returns null when start is not in visibleNodes
        /// and start itself when it is already first.
        /// </summary>
        private TreeViewNode GetPageAboveNode(TreeViewNode start,
            System.Drawing.Rectangle rect)
        {
            System.Int32 index = visibleNodes.IndexOf(start);
            if (index == -1)
            {
                return null;
            }
            System.Int32 remaining = rect.Height;
            while (remaining > 0 && index > 0)
            {
                TreeViewNode node = visibleNodes[index - 1] as TreeViewNode;
                remaining -= node.Layout.Bounds.Height + NodeGap;
                if (remaining > 0)
                {
                    index--;
                }
            }
            return visibleNodes[index] as TreeViewNode;
        }

        /// <summary>
        /// Mirror of GetPageAboveNode going down the list; it stops at the last visible node.
        /// </summary>
        private TreeViewNode GetPageBelowNode(TreeViewNode start,
            System.Drawing.Rectangle rect)
        {
            System.Int32 index = visibleNodes.IndexOf(start);
            if (index == -1)
            {
                return null;
            }
            System.Int32 remaining = rect.Height;
            while (remaining > 0 && index < visibleNodes.Count - 1)
            {
                TreeViewNode node = visibleNodes[index + 1] as TreeViewNode;
                remaining -= node.Layout.Bounds.Height + NodeGap;
                if (remaining > 0)
                {
                    index++;
                }
            }
            return visibleNodes[index] as TreeViewNode;
        }

        /// <summary>
        /// The target is the focused node's PreviousVisibleNode, or the first root node when
        /// nothing has focus. Control only moves the active node; otherwise ApplyNodeAction gets
        /// the node with shift, and control there is always false. True is returned whether or not
        /// a node was found.
        /// </summary>
        private System.Boolean MoveToPreviousSibling(System.Boolean shift, System.Boolean control)
        {
            TreeViewNode node = null;
            if (focusedNode != null)
            {
                node = focusedNode.PreviousVisibleNode;
            }
            else
            {
                node = Nodes.GetFirstNode();
            }
            if (node != null)
            {
                if (control)
                {
                    SetActiveNode(node);
                }
                else
                {
                    ApplyNodeAction(node, shift, control);
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of MoveToPreviousSibling using NextVisibleNode.
        /// </summary>
        private System.Boolean MoveToNextSibling(System.Boolean shift, System.Boolean control)
        {
            TreeViewNode node = null;
            if (focusedNode != null)
            {
                node = focusedNode.NextVisibleNode;
            }
            else
            {
                node = Nodes.GetFirstNode();
            }
            if (node != null)
            {
                if (control)
                {
                    SetActiveNode(node);
                }
                else
                {
                    ApplyNodeAction(node, shift, control);
                }
            }
            return true;
        }

        /// <summary>
        /// Acts only without shift or control and with a focused node. An expanded node is
        /// collapsed if its observer's CanCollapse allows it; a collapsed node instead moves to its
        /// parent, as the active node in single selection and by focus alone otherwise. A collapsed
        /// root-level node does nothing. True is returned in every case.
        /// </summary>
        private System.Boolean CollapseOrGoToParent(System.Boolean shift, System.Boolean control)
        {
            if (!shift && !control && focusedNode != null)
            {
                if (focusedNode.IsExpanded)
                {
                    if (focusedNode.Observer.CanCollapse(this, focusedNode, true, false))
                    {
                        focusedNode.Collapse();
                    }
                }
                else
                {
                    TreeViewNode node = focusedNode.Parent;
                    if (node != null)
                    {
                        if (SelectionMode == SelectionMode.Single)
                        {
                            SetActiveNode(node);
                        }
                        else
                        {
                            FocusNode(node);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of CollapseOrGoToParent: a collapsed node is expanded if the observer allows it,
        /// and an expanded node moves to its first child. One call never does both, so reaching a
        /// child of a collapsed node takes two calls.
        /// </summary>
        private System.Boolean ExpandOrGoToChild(System.Boolean shift, System.Boolean control)
        {
            if (!shift && !control && focusedNode != null)
            {
                if (!focusedNode.IsExpanded)
                {
                    if (focusedNode.Observer.CanExpand(this, focusedNode, true, false))
                    {
                        focusedNode.Expand();
                    }
                }
                else
                {
                    TreeViewNode node = focusedNode.Nodes.GetFirstNode();
                    if (node != null)
                    {
                        if (SelectionMode == SelectionMode.Single)
                        {
                            SetActiveNode(node);
                        }
                        else
                        {
                            FocusNode(node);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// With control held or in single selection only the active node changes; otherwise
        /// ApplyNodeAction gets the first root node with shift, and control there is always false.
        /// An empty root collection does nothing, and true is returned either way.
        /// </summary>
        private System.Boolean MoveToFirstNode(System.Boolean shift, System.Boolean control)
        {
            TreeViewNode node = Nodes.GetFirstNode();
            if (node != null)
            {
                if (control || SelectionMode == SelectionMode.Single)
                {
                    SetActiveNode(node);
                }
                else
                {
                    ApplyNodeAction(node, shift, control);
                }
            }
            return true;
        }

        /// <summary>
        /// Same rules as MoveToFirstNode, using the last node of the root collection.
        /// </summary>
        private System.Boolean MoveToLastNode(System.Boolean shift, System.Boolean control)
        {
            TreeViewNode node = Nodes.GetLastNode();
            if (node != null)
            {
                if (control || SelectionMode == SelectionMode.Single)
                {
                    SetActiveNode(node);
                }
                else
                {
                    ApplyNodeAction(node, shift, control);
                }
            }
            return true;
        }
    }
}
