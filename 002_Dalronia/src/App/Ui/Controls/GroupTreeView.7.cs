/*
 * Handles the tree control's keyboard paging and expand/collapse keys, its single, toggle and
 * range selection, its layout and scroll-bar pass, border and node painting, hover and tooltip
 * tracking, and the release of cached drawing resources. Selection lives in the selectedNodes
 * Hashtable (each node mapped to itself), with anchorNode as the range start and focusNode as the
 * active node. Each selection path raises its per-node callbacks after the table has been updated,
 * then calls OnLayoutChanged once if anything changed. Layout results are cached behind the flags
 * nodesArranged, clientAreaValid, scrollBarsValid and displayAreaValid; reset helpers clear them
 * and the step that recomputes each value sets it again. PerformLayoutPass must run those steps in
 * sequence, and paging and node-mode scrolling index into the displayNodes list that node layout
 * rebuilds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Ui.Win32;
using App.Ui.Styling;
using App.Ui.Controls;
namespace App.Ui.Controls
{
    partial class GroupTreeView : Control
    {
        /// <summary>
        /// Page Up first jumps to the top visible row of displayArea when the focused node is below
        /// it. Only when focus already sits on or above that row does it move a whole page up
        /// through GetPageAboveNode. With no focused node the target is Nodes.GetLastNode(). It
        /// returns true in every case, so the key counts as handled even when no target is found,
        /// for example when GetFirstVisibleIndex returns a negative index.
        /// </summary>
        private bool ProcessPageUp(bool shift, bool control)
        {
            TreeViewNode target = null;
            if (focusNode != null)
            {
                int index = GetFirstVisibleIndex(displayArea);
                if (index >= 0)
                {
                    // A focused node missing from displayNodes gives IndexOf -1, which is never
                    // greater than index, so it takes the page-above branch.
                    if (displayNodes.IndexOf(focusNode) > index)
                    {
                        target = (displayNodes[index] as TreeViewNode);
                    }
                    else
                    {
                        target = GetPageAboveNode(focusNode, displayArea);
                    }
                }
            }
            else
            {
                target = Nodes.GetLastNode();
            }
            if (target != null)
            {
                // With Ctrl held, or in single-click mode, the key only moves focus and the
                // selection is untouched. Because Ctrl returns here, ApplyNodeAction is only
                // reached with control false.
                if (control || SelectionMode == ClickMode.Single)
                {
                    SetActiveNode(target);
                }
                else
                {
                    ApplyNodeAction(target, shift, control);
                }
            }
            return true;
        }
        /// <summary>
        /// Mirror of ProcessPageUp toward the bottom: focus above the last visible row jumps to
        /// that row, and focus on or below it moves a page down through GetPageBelowNode. With no
        /// focused node the target comes from Nodes.GetPreviousNode(). The key is always reported
        /// as handled.
        /// </summary>
        private bool ProcessPageDown(bool shift, bool control)
        {
            TreeViewNode target = null;
            if (focusNode != null)
            {
                int index = GetLastVisibleIndex(displayArea);
                if (index >= 0)
                {
                    // A focused node not in displayNodes gives IndexOf -1, which is less than any
                    // valid index, so focus jumps straight to the last visible row.
                    if (displayNodes.IndexOf(focusNode) < index)
                    {
                        target = (displayNodes[index] as TreeViewNode);
                    }
                    else
                    {
                        target = GetPageBelowNode(focusNode, displayArea);
                    }
                }
            }
            else
            {
                target = Nodes.GetPreviousNode();
            }
            if (target != null)
            {
                if (control || SelectionMode == ClickMode.Single)
                {
                    SetActiveNode(target);
                }
                else
                {
                    ApplyNodeAction(target, shift, control);
                }
            }
            return true;
        }
        /// <summary>
        /// Expands the focused node only if it is collapsed and its observer's CanExpand agrees;
        /// returns true even when nothing changes.
        /// </summary>
        private bool ProcessExpandKey()
        {
            if (focusNode != null && !focusNode.Expanded && focusNode.Observer.CanExpand(this, focusNode, true, false))
            {
                focusNode.Expand();
            }
            return true;
        }
        /// <summary>
        /// Collapses the focused node only if it is expanded and CanCollapse agrees; also returns
        /// true when nothing changes.
        /// </summary>
        private bool ProcessCollapseKey()
        {
            if (focusNode != null && focusNode.Expanded && focusNode.Observer.CanCollapse(this, focusNode, true, false))
            {
                focusNode.Collapse();
            }
            return true;
        }
        /// <summary>
        /// The anchor anchorNode moves whenever CanSelect passes, even if OnNodeCollapsing refuses the
        /// add. SetActiveNode runs in every case.
        /// </summary>
        private void ToggleNodeSelection(TreeViewNode node)
        {
            // selected and deselected record the change so the callbacks can wait until after
            // SetActiveNode. Example: a selectable node not yet in the table is added if
            // OnNodeCollapsing accepts it, and after the focus move OnNodeCollapsed and then
            // OnLayoutChanged fire. Clicking it again removes it without asking OnNodeCollapsing,
            // and OnNodeExpanded fires instead.
            bool selected = false;
            bool deselected = false;
            // A node whose observer refuses selection changes neither the table nor the anchor.
            if (node.Observer.CanSelect(this, node))
            {
                if (!selectedNodes.ContainsKey(node))
                {
                    if (OnNodeCollapsing(node))
                    {
                        selectedNodes.Add(node, node);
                        selected = true;
                    }
                }
                else
                {
                    selectedNodes.Remove(node);
                    deselected = true;
                }
                anchorNode = node;
                InvalidateNode(node);
            }
            SetActiveNode(node);
            if (selected)
            {
                OnNodeCollapsed(node);
            }
            if (deselected)
            {
                OnNodeExpanded(node);
            }
            if (selected || deselected)
            {
                OnLayoutChanged();
            }
        }
        /// <summary>
        /// anchorNode is the range anchor. A range is only built while the anchor is fully visible;
        /// otherwise the anchor is dropped and the click falls back to a single toggle. The anchor
        /// itself is left unchanged, so repeated shift-clicks all extend from the same node.
        /// </summary>
        private void SelectRange(TreeViewNode node)
        {
            // With no anchor the method goes straight to the toggle at the end. Example with rows
            // A, B, C, D visible in that order: anchor B and a shift-click on D select B, C and D
            // and drop anything else that was selected; a later shift-click on A from the same
            // anchor selects A and B.
            if (anchorNode != null)
            {
                if (IsNodeFullyVisible(anchorNode))
                {
                    if (anchorNode == node)
                    {
                        // Clicking the anchor itself reduces the range to that one node.
                        SelectSingleNode(node);
                        SetActiveNode(node);
                    }
                    else
                    {
                        // previous keeps the old selection, so already selected nodes are re-added
                        // without asking OnNodeCollapsing again and dropped nodes can be reported
                        // afterwards. Hashtable.Add throws on a key already present, so the walk
                        // relies on ClearNodeStates leaving none of these nodes in selectedNodes.
                        Hashtable previous = (Hashtable)selectedNodes.Clone();
                        ClearNodeStates();
                        int[] anchorPath = GetNodePath(anchorNode);
                        int[] nodePath = GetNodePath(node);
                        TreeViewNode current = node;
                        TreeViewNode last = anchorNode;
                        // The walk always runs forward in display order, so it starts from
                        // whichever endpoint comes first by tree path. For example, an anchor at
                        // path [0, 2] and a click at [1] gives current = anchor and last = the
                        // clicked node.
                        if (IsPathBefore(anchorPath, nodePath))
                        {
                            current = anchorNode;
                            last = node;
                        }
                        // reachedLast is set when the step lands on last and is checked only after
                        // last has been handled, so both endpoints are included. If last is never
                        // met in the NextVisibleNode chain, the walk runs on until it returns
                        // null.
                        bool reachedLast = false;
                        ArrayList added = new ArrayList();
                        bool wasSelected;
                        do
                        {
                            wasSelected = previous.ContainsKey(current);
                            if (current.Observer.CanSelect(this, current))
                            {
                                // A node that is refused is skipped but the walk continues, so the
                                // resulting range can have gaps.
                                if (wasSelected || OnNodeCollapsing(current))
                                {
                                    selectedNodes.Add(current, current);
                                    InvalidateNode(current);
                                    if (!wasSelected)
                                    {
                                        added.Add(current);
                                    }
                                }
                            }
                            if (reachedLast)
                            {
                                break;
                            }
                            current = current.NextVisibleNode;
                            if (current == last)
                            {
                                reachedLast = true;
                            }
                        }
                        while (current != null);
                        // Focus goes to the clicked end, not the anchor, before any callbacks run.
                        SetActiveNode(node);
                        bool changed = false;
                        // Nodes that were selected before but are outside the new range get
                        // OnNodeExpanded, then each newly added node gets OnNodeCollapsed in walk
                        // order; OnLayoutChanged runs once if either group was non-empty.
                        foreach (TreeViewNode removedNode in previous.Keys)
                        {
                            if (!selectedNodes.Contains(removedNode))
                            {
                                OnNodeExpanded(removedNode);
                                changed = true;
                            }
                        }
                        foreach (TreeViewNode addedNode in added)
                        {
                            OnNodeCollapsed(addedNode);
                            changed = true;
                        }
                        if (changed)
                        {
                            OnLayoutChanged();
                        }
                    }
                }
                else
                {
                    // An anchor that is not fully visible is discarded here, which sends this
                    // click to the toggle below; that toggle sets a new anchor if the node can be
                    // selected.
                    anchorNode = null;
                }
            }
            if (anchorNode == null)
            {
                ToggleNodeSelection(node);
            }
        }
        /// <summary>
        /// Replaces the whole selection with one node. wasSelected and previous are taken before
        /// ClearNodeStates so the method can tell a fresh selection from a re-click and work out
        /// which nodes were dropped.
        /// </summary>
        private void SelectSingleNode(TreeViewNode node)
        {
            bool selected = false;
            bool deselected = false;
            bool wasSelected = selectedNodes.ContainsKey(node);
            Hashtable previous = (Hashtable)selectedNodes.Clone();
            ClearNodeStates();
            // If the node cannot be selected or OnNodeCollapsing refuses it, the selection is left
            // empty and the anchor keeps its old value.
            if (node.Observer.CanSelect(this, node))
            {
                if (wasSelected || OnNodeCollapsing(node))
                {
                    selectedNodes.Add(node, node);
                    anchorNode = node;
                    InvalidateNode(node);
                    // selected drives both the focus move and OnNodeCollapsed. It is true for a
                    // newly added node and also for an already selected node that is not focused,
                    // so that case moves focus and raises OnNodeCollapsed again. Re-clicking the
                    // focused, selected node leaves it false.
                    if (!wasSelected)
                    {
                        selected = true;
                    }
                    else if (focusNode != node)
                    {
                        selected = true;
                    }
                }
            }
            if (selected)
            {
                SetActiveNode(node);
            }
            // Removing the kept keys leaves previous holding only the dropped nodes. Example: with
            // A, B and C selected and B clicked, previous ends with A and C, each gets
            // OnNodeExpanded, and OnLayoutChanged runs once.
            foreach (TreeViewNode keptNode in selectedNodes.Keys)
            {
                previous.Remove(keptNode);
            }
            if (previous.Count > 0)
            {
                foreach (TreeViewNode removedNode in previous.Keys)
                {
                    OnNodeExpanded(removedNode);
                }
                deselected = true;
            }
            if (selected)
            {
                OnNodeCollapsed(node);
            }
            if (selected || deselected)
            {
                OnLayoutChanged();
            }
        }
        /// <summary>
        /// Builds the chain of Index values from the root down to the node by following Parent
        /// links and inserting each value at the front. For example, a top-level node with Index 1
        /// whose child has Index 2 gives [1, 2] for the child. A null node gives an empty array.
        /// </summary>
        private int[] GetNodePath(TreeViewNode node)
        {
            ArrayList indices = new ArrayList();
            while (node != null)
            {
                indices.Insert(0, node.Index);
                node = node.Parent;
            }
            int[] path = new int[indices.Count];
            for (int i = 0; i < indices.Count; i++)
            {
                path[i] = (int)indices[i];
            }
            return path;
        }
        /// <summary>
        /// Compares two paths element by element, and the first differing index decides. When one
        /// path is a prefix of the other, the shorter comes first, so a parent sorts before its
        /// children: [1] is before [1, 0], and [1, 0] is before [2]. Equal paths return false.
        /// </summary>
        private bool IsPathBefore(int[] first, int[] second)
        {
            int length = (first.Length < second.Length) ? first.Length : second.Length;
            for (int i = 0; i < length; i++)
            {
                if (first[i] < second[i])
                {
                    return true;
                }
                if (first[i] > second[i])
                {
                    return false;
                }
            }
            return first.Length < second.Length;
        }
        /// <summary>
        /// Repaints the focused node; with no focus it does nothing.
        /// </summary>
        private void InvalidateActiveNode()
        {
            if (focusNode != null)
            {
                InvalidateNode(focusNode);
            }
        }
        /// <summary>
        /// Disposes each of the four cached objects and sets its field to null, so a repeated call
        /// skips fields already released.
        /// </summary>
        private void DisposeFrameResources()
        {
            if (n13F8 != null)
            {
                n13F8.Dispose();
                n13F8 = null;
            }
            if (n13F9 != null)
            {
                n13F9.Dispose();
                n13F9 = null;
            }
            if (n13FA != null)
            {
                n13FA.Dispose();
                n13FA = null;
            }
            if (n13FB != null)
            {
                n13FB.Dispose();
                n13FB = null;
            }
        }
        /// <summary>
        /// Releases the nine fields of this group with the same check, dispose and clear pattern.
        /// </summary>
        private void DisposeGroupResources()
        {
            if (n13FC != null)
            {
                n13FC.Dispose();
                n13FC = null;
            }
            if (n13FD != null)
            {
                n13FD.Dispose();
                n13FD = null;
            }
            if (n13FE != null)
            {
                n13FE.Dispose();
                n13FE = null;
            }
            if (n13FF != null)
            {
                n13FF.Dispose();
                n13FF = null;
            }
            if (n1400 != null)
            {
                n1400.Dispose();
                n1400 = null;
            }
            if (n1403 != null)
            {
                n1403.Dispose();
                n1403 = null;
            }
            if (n1404 != null)
            {
                n1404.Dispose();
                n1404 = null;
            }
            if (n1401 != null)
            {
                n1401.Dispose();
                n1401 = null;
            }
            if (n1402 != null)
            {
                n1402.Dispose();
                n1402 = null;
            }
        }
        /// <summary>
        /// Same pattern for the three hover fields.
        /// </summary>
        private void DisposeHoverResources()
        {
            if (n1405 != null)
            {
                n1405.Dispose();
                n1405 = null;
            }
            if (n1406 != null)
            {
                n1406.Dispose();
                n1406 = null;
            }
            if (n1407 != null)
            {
                n1407.Dispose();
                n1407 = null;
            }
        }
        /// <summary>
        /// Same pattern for the three selection fields.
        /// </summary>
        private void DisposeSelectionResources()
        {
            if (n1408 != null)
            {
                n1408.Dispose();
                n1408 = null;
            }
            if (n1409 != null)
            {
                n1409.Dispose();
                n1409 = null;
            }
            if (n140A != null)
            {
                n140A.Dispose();
                n140A = null;
            }
        }
        /// <summary>
        /// Creates both scroll bars and the corner panel, wires each bar's ValueChanged to its
        /// scroll handler and adds all three as hidden child controls. UpdateScrollBars later sets
        /// their ranges, sizes, positions and visibility.
        /// </summary>
        private void CreateScrollBars()
        {
            verticalScrollBar = new VScrollBar();
            horizontalScrollBar = new HScrollBar();
            verticalScrollBar.ValueChanged += new EventHandler(OnVerticalScrollChanged);
            horizontalScrollBar.ValueChanged += new EventHandler(OnHorizontalScrollChanged);
            cornerPanel = new Panel();
            cornerPanel.BackColor = SystemColors.Control;
            verticalScrollBar.Visible = false;
            horizontalScrollBar.Visible = false;
            cornerPanel.Visible = false;
            Controls.AddRange(new Control[]
            {
                verticalScrollBar,
                horizontalScrollBar,
                cornerPanel
            });
        }
        /// <summary>
        /// This clears the cached client area, scroll bars and display area but not nodesArranged, so nodes
        /// are not laid out again.
        /// </summary>
        private void ResetLayout()
        {
            // Clearing scrollBarsValid makes UpdateScrollBars recompute, which also re-clamps
            // scrollOffset to the current content.
            clientAreaValid = false;
            scrollBarsValid = false;
            ResetDisplayArea();
        }
        /// <summary>
        /// Marks only displayArea stale and asks for a repaint; CalculateDisplayArea recomputes the
        /// area the next time it runs.
        /// </summary>
        private void ResetDisplayArea()
        {
            displayAreaValid = false;
            RequestRepaint();
        }
        /// <summary>
        /// Resets the cached layout of every node depth first, including hidden and collapsed ones,
        /// because it follows Nodes without checking Visible or Expanded.
        /// </summary>
        private void ResetNodeLayouts(NodeCollection collection)
        {
            foreach (TreeViewNode node in collection)
            {
                node.Layout.Reset();
                ResetNodeLayouts(node.Nodes);
            }
        }
        /// <summary>
        /// The steps run in this order because each one reads the previous one's output: node
        /// bounds, then clientArea, then bar visibility, then displayArea.
        /// </summary>
        private void PerformLayoutPass(Graphics graphics)
        {
            // UpdateControllers runs last so the controllers arrange the displayNodes list that
            // LayoutNodes has just rebuilt.
            LayoutNodes(graphics);
            CalculateClientArea();
            UpdateScrollBars();
            CalculateDisplayArea();
            UpdateControllers();
        }
        /// <summary>
        /// This is skipped while nodesArranged is true. UpdateControllers sets that flag, so node layout
        /// reruns only after nodesArranged is cleared elsewhere. nodeLayoutsStale causes a single recursive reset of
        /// the cached node layouts.
        /// </summary>
        private void LayoutNodes(Graphics graphics)
        {
            if (!nodesArranged)
            {
                // displayNodes is emptied first because LayoutCollection only appends to it;
                // without the clear, each pass would add the rows again.
                displayNodes.Clear();
                if (nodeLayoutsStale)
                {
                    ResetNodeLayouts(Nodes);
                    nodeLayoutsStale = false;
                }
                // The root collection is laid out from origin (0,0); the tooltip code passes these
                // positions through OffsetToClient before comparing them with client-area
                // rectangles.
                LayoutCollection(graphics, Nodes, Point.Empty);
            }
        }
        /// <summary>
        /// Stacks the visible nodes of one collection vertically from origin and returns the
        /// collection's bounds. Example: origin Y 0, top and bottom padding 2, NodeGap 1 and two 20
        /// px top-level nodes place the nodes at Y 2 and Y 23, end with location.Y at 44, and give
        /// a height of 46 with the trailing gap included.
        /// </summary>
        private Rectangle LayoutCollection(Graphics graphics, NodeCollection collection, Point origin)
        {
            IViewController controller = collection.Observer;
            var padding = controller.GetPadding(this, collection, graphics);
            Point location = new Point(origin.X, origin.Y);
            location.X += padding.Left;
            location.Y += padding.Top;
            // The extra gap is added only when rows already exist above and this collection has
            // something to show, so the root gets no leading gap while an expanded child list
            // starts one gap below its parent row.
            if (displayNodes.Count > 0 && collection.VisibleCount > 0)
            {
                location.Y += NodeGap;
            }
            int maxWidth = 0;
            foreach (TreeViewNode node in collection)
            {
                if (node.Visible)
                {
                    // Nodes are added before their children are laid out, so displayNodes holds the
                    // visible nodes in display order. Paging, page sizing and scroll values all
                    // index into it.
                    displayNodes.Add(node);
                    Size size = LayoutNode(graphics, node, location);
                    location.Y += size.Height;
                    location.Y += NodeGap;
                    if (size.Width > maxWidth)
                    {
                        maxWidth = size.Width;
                    }
                }
                else
                {
                    // A hidden node still gets a zero size and a position at the current Y, which
                    // does not advance, so its layout fields are refreshed in every pass.
                    node.Layout.Size = Size.Empty;
                    node.Observer.PlaceNode(this, node, location);
                    node.Layout.ExtendedBounds = node.Layout.Bounds;
                }
            }
            // Width is the widest visible node plus the side padding; height runs from origin to
            // the last Y advance plus the bottom padding.
            Rectangle bounds = new Rectangle(origin.X, origin.Y, maxWidth + padding.Left + padding.Right, location.Y - origin.Y + padding.Bottom);
            collection.Observer.SetBounds(this, collection, bounds);
            return bounds;
        }
        /// <summary>
        /// Measures, stores and places the node, then lays out its children from the node's
        /// bottom-left corner if it is expanded and grows the bounds to cover them. The returned
        /// size covers the whole expanded subtree, so the caller's Y step skips past all the
        /// children. Example: a 100x20 node whose children take 140x45 returns 140x65.
        /// </summary>
        private Size LayoutNode(Graphics graphics, TreeViewNode node, Point location)
        {
            NodeObserver observer = node.Observer;
            Size size = observer.MeasureNode(this, node, graphics);
            node.Layout.Size = size;
            Rectangle bounds = observer.PlaceNode(this, node, location);
            if (node.IsExpanded)
            {
                Rectangle childBounds = LayoutCollection(graphics, node.Nodes, new Point(bounds.Left, bounds.Bottom));
                bounds.Height += childBounds.Height;
                if (bounds.Width < childBounds.Width)
                {
                    bounds.Width = childBounds.Width;
                }
            }
            observer.SetNodeBounds(this, node, bounds);
            return bounds.Size;
        }
        /// <summary>
        /// The border is removed from each side, then the indentSettings margins. For example, a 200x100
        /// client with a 2x2 border and margins of 3 gives (5,5,190,90).
        /// </summary>
        private void CalculateClientArea()
        {
            // Cached until ResetLayout clears clientAreaValid; it reads borderSize as last set by
            // CalculateBorderSize.
            if (!clientAreaValid)
            {
                clientArea = ClientRectangle;
                clientArea.Inflate(-borderSize.Width, -borderSize.Height);
                clientArea.Y += indentSettings.Top;
                clientArea.X += indentSettings.Left;
                clientArea.Width -= indentSettings.Left + indentSettings.Right;
                clientArea.Height -= indentSettings.Top + indentSettings.Bottom;
                clientAreaValid = true;
            }
        }
        /// <summary>
        /// Decides which bars are needed, clamps scrollOffset, and configures, sizes and places the
        /// bars. Showing one bar shrinks the view, which can make the other bar necessary, so the
        /// vertical test is repeated after the horizontal one. Pixel example with a 17 px bar:
        /// content 300x500 in a 200x400 view needs a vertical bar, leaving width 183; 300 &gt; 183
        /// then needs a horizontal bar, leaving height 383, so the largest vertical offset is 500 -
        /// 383 = 117.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (!scrollBarsValid)
            {
                Size contentSize;
                Size viewSize;
                // In node mode the vertical axis counts rows, not pixels. The content is the
                // number of visible nodes and the page is fullPageRows rows, so the scroll value is a row
                // index into displayNodes.
                if (ScrollGranularity == IndentMode.Node)
                {
                    CalculatePageSizes();
                    Size size = Nodes.Layout.Bounds.Size;
                    contentSize = new Size(size.Width, displayNodes.Count);
                    viewSize = new Size(clientArea.Size.Width, fullPageRows);
                }
                else
                {
                    contentSize = Nodes.Layout.Bounds.Size;
                    viewSize = clientArea.Size;
                }
                bool showVertical = false;
                bool showHorizontal = false;
                bool enableVertical = false;
                bool enableHorizontal = false;
                bool verticalAlways = VerticalScrollBarMode == ConnectorKind.Always;
                bool verticalNever = VerticalScrollBarMode == ConnectorKind.Never;
                bool horizontalAlways = HorizontalScrollBarMode == ConnectorKind.Always;
                bool horizontalNever = HorizontalScrollBarMode == ConnectorKind.Never;
                // Always mode reserves room for the bar before any test, so the content is
                // measured against the smaller view. In node mode the horizontal reservation
                // switches the page to reducedPageRows.
                if (verticalAlways)
                {
                    viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                }
                if (horizontalAlways)
                {
                    if (ScrollGranularity == IndentMode.Node)
                    {
                        viewSize.Height = reducedPageRows;
                    }
                    else
                    {
                        viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
                    }
                }
                Point maxOffset = Point.Empty;
                // In auto mode the bar's width is taken from the view only when the bar is needed.
                // Never keeps the full width because that bar will not be shown, and Always has
                // already taken it.
                if (contentSize.Height > viewSize.Height)
                {
                    showVertical = true;
                    enableVertical = true;
                    if (!verticalAlways && !verticalNever)
                    {
                        viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                    }
                }
                if (contentSize.Width > viewSize.Width)
                {
                    showHorizontal = true;
                    enableHorizontal = true;
                    if (!horizontalAlways && !horizontalNever)
                    {
                        if (ScrollGranularity == IndentMode.Node)
                        {
                            // In node mode a horizontal bar shrinks the page to reducedPageRows, the rows
                            // that fit above the bar, instead of subtracting pixels.
                            viewSize.Height = reducedPageRows;
                        }
                        else
                        {
                            viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
                        }
                    }
                    if (!showVertical && contentSize.Height > viewSize.Height)
                    {
                        showVertical = true;
                        enableVertical = true;
                        if (!verticalAlways && !verticalNever)
                        {
                            viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                        }
                    }
                }
                // maxOffset is content minus view, and an offset beyond it is pulled back, so
                // shrinking content or a growing control cannot leave the view scrolled past the
                // end. Without a bar the offset resets to 0. Node example: 30 rows with a 10-row
                // page give a largest offset of 20.
                if (showVertical)
                {
                    maxOffset.Y = contentSize.Height - viewSize.Height;
                    if (scrollOffset.Y > maxOffset.Y)
                    {
                        scrollOffset.Y = maxOffset.Y;
                    }
                }
                else
                {
                    scrollOffset.Y = 0;
                    maxOffset.Y = 0;
                }
                if (showHorizontal)
                {
                    maxOffset.X = contentSize.Width - viewSize.Width;
                    if (scrollOffset.X > maxOffset.X)
                    {
                        scrollOffset.X = maxOffset.X;
                    }
                }
                else
                {
                    scrollOffset.X = 0;
                    maxOffset.X = 0;
                }
                Size verticalSize = Size.Empty;
                Size horizontalSize = Size.Empty;
                if (showVertical)
                {
                    // Maximum is content - 1 and LargeChange is the view, so the bar's highest
                    // reachable Value, Maximum - LargeChange + 1, equals content - view, the same
                    // as maxOffset. A content or view of 1 or less zeroes the range and hides the
                    // bar. In node mode one arrow click scrolls ButtonScrollAmount rows, capped at
                    // the page size.
                    if (contentSize.Height > 1 && viewSize.Height > 1)
                    {
                        int smallChange = 1;
                        if (ScrollGranularity == IndentMode.Node)
                        {
                            smallChange = ButtonScrollAmount;
                        }
                        smallChange = Math.Min(smallChange, viewSize.Height);
                        verticalScrollBar.Minimum = 0;
                        verticalScrollBar.Maximum = contentSize.Height - 1;
                        verticalScrollBar.SmallChange = smallChange;
                        verticalScrollBar.LargeChange = viewSize.Height;
                        verticalScrollBar.Value = scrollOffset.Y;
                    }
                    else
                    {
                        verticalScrollBar.Minimum = 0;
                        verticalScrollBar.Maximum = 0;
                        verticalScrollBar.Value = 0;
                        showVertical = false;
                    }
                }
                if (showHorizontal)
                {
                    if (contentSize.Width > 1 && viewSize.Width > 1)
                    {
                        int smallChange = 1;
                        if (ScrollGranularity == IndentMode.Node)
                        {
                            smallChange = ButtonScrollAmount;
                        }
                        smallChange = Math.Min(smallChange, viewSize.Width);
                        horizontalScrollBar.Minimum = 0;
                        horizontalScrollBar.Maximum = contentSize.Width - 1;
                        horizontalScrollBar.SmallChange = smallChange;
                        horizontalScrollBar.LargeChange = viewSize.Width;
                        horizontalScrollBar.Value = scrollOffset.X;
                    }
                    else
                    {
                        horizontalScrollBar.Minimum = 0;
                        horizontalScrollBar.Maximum = 0;
                        horizontalScrollBar.Value = 0;
                        showHorizontal = false;
                    }
                }
                // The modes override visibility only after the ranges are set. Never hides a
                // needed bar that still stays enabled, and Always shows an unneeded bar, which
                // stays disabled because the enable flags follow need alone.
                switch (VerticalScrollBarMode)
                {
                case ConnectorKind.Never:
                    showVertical = false;
                    break;
                case ConnectorKind.Always:
                    showVertical = true;
                    break;
                }
                switch (HorizontalScrollBarMode)
                {
                case ConnectorKind.Never:
                    showHorizontal = false;
                    break;
                case ConnectorKind.Always:
                    showHorizontal = true;
                    break;
                }
                // Each bar spans the inner height or width inside the border; when both show, each
                // is shortened by the other's thickness so they do not overlap.
                if (showVertical)
                {
                    verticalScrollBar.Location = new Point(Width - verticalScrollBar.Width - borderSize.Width, borderSize.Height);
                    verticalSize = new Size(verticalScrollBar.Width, Height - borderSize.Height * 2);
                }
                if (showHorizontal)
                {
                    horizontalScrollBar.Location = new Point(borderSize.Width, Height - horizontalScrollBar.Height - borderSize.Height);
                    horizontalSize = new Size(Width - borderSize.Width * 2, horizontalScrollBar.Height);
                    if (showVertical)
                    {
                        verticalSize.Height -= horizontalScrollBar.Height;
                        horizontalSize.Width -= verticalScrollBar.Width;
                    }
                }
                if (verticalSize != Size.Empty)
                {
                    verticalScrollBar.Size = verticalSize;
                }
                if (horizontalSize != Size.Empty)
                {
                    horizontalScrollBar.Size = horizontalSize;
                }
                if (verticalScrollBar.Enabled != enableVertical)
                {
                    verticalScrollBar.Enabled = enableVertical;
                }
                if (horizontalScrollBar.Enabled != enableHorizontal)
                {
                    horizontalScrollBar.Enabled = enableHorizontal;
                }
                if (showVertical)
                {
                    if (showHorizontal)
                    {
                        // cornerPanel fills the square corner where the two bars meet.
                        cornerPanel.Size = new Size(verticalScrollBar.Width, horizontalScrollBar.Height);
                        cornerPanel.Location = new Point(verticalScrollBar.Left, horizontalScrollBar.Top);
                    }
                }
                cornerPanel.Visible = (showVertical && showHorizontal);
                // A change in visibility changes the room left for nodes, so displayArea is marked
                // stale; CalculateDisplayArea, which runs next in PerformLayoutPass, then
                // subtracts the visible bars.
                if (verticalScrollBar.Visible != showVertical)
                {
                    verticalScrollBar.Visible = showVertical;
                    ResetDisplayArea();
                }
                if (horizontalScrollBar.Visible != showHorizontal)
                {
                    horizontalScrollBar.Visible = showHorizontal;
                    ResetDisplayArea();
                }
                scrollBarsValid = true;
            }
        }
        /// <summary>
        /// Starts from clientArea and removes the visible bars. Example: a 190x90 client area with
        /// both bars 17 px thick gives 173x73. It must follow UpdateScrollBars, whose Visible
        /// settings it reads.
        /// </summary>
        private void CalculateDisplayArea()
        {
            if (!displayAreaValid)
            {
                displayArea = clientArea;
                if (verticalScrollBar.Visible)
                {
                    displayArea.Width -= verticalScrollBar.Width;
                }
                if (horizontalScrollBar.Visible)
                {
                    displayArea.Height -= horizontalScrollBar.Height;
                }
                displayAreaValid = true;
            }
        }
        /// <summary>
        /// Hands the freshly built displayNodes list to both controllers once per node layout;
        /// setting nodesArranged here is what makes LayoutNodes skip its work on later passes.
        /// </summary>
        private void UpdateControllers()
        {
            if (!nodesArranged)
            {
                NodeController.Arrange(this, displayNodes);
                GroupController.Arrange(this, displayNodes);
                nodesArranged = true;
            }
        }
        /// <summary>
        /// Themed drawing with visual styles comes first; otherwise drawBorder chooses between a 3D
        /// border in border3DStyle and a flat border in BorderColor and buttonBorderStyle. A themed
        /// style without visual styles reaches the 3D branch as Sunken, because CalculateBorderSize
        /// sets it that way.
        /// </summary>
        private void DrawBorder(PaintEventArgs e)
        {
            if (BorderStyle != FrameStyle.None)
            {
                // The themed path does not read drawBorder, which CalculateBorderSize leaves untouched
                // for this style.
                if (BorderStyle == FrameStyle.Themed && VisualStylesEnabled)
                {
                    ThemeState state;
                    if (Enabled)
                    {
                        state = ThemeState.Normal;
                    }
                    else
                    {
                        state = ThemeState.Disabled;
                    }
                    treeViewTheme.DrawThemeBackground(e.Graphics, ClientRectangle, displayArea, 1, (int)state);
                    return;
                }
                if (drawBorder)
                {
                    ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, border3DStyle);
                    return;
                }
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, buttonBorderStyle);
            }
        }
        /// <summary>
        /// Painting starts at the root collection; DrawCollection and DrawNode then recurse into
        /// expanded children.
        /// </summary>
        private void DrawNodes(PaintEventArgs e)
        {
            DrawCollection(e.Graphics, Nodes);
        }
        /// <summary>
        /// The loop starts at the first row touching clipBounds.Top and stops at the first row whose top
        /// is below clipBounds.Bottom. This relies on layout giving tops that never decrease. The
        /// controller draws once before the nodes (true) and once after them (false).
        /// </summary>
        private void DrawCollection(Graphics graphics, NodeCollection collection)
        {
            IViewController controller = collection.Observer;
            // A collection that misses clipBounds is skipped entirely, including both controller
            // draws and all of its nodes.
            if (controller.IntersectsWith(this, collection, clipBounds))
            {
                controller.Draw(this, collection, graphics, clipBounds, true);
                for (int i = collection.IndexFromY(clipBounds.Top); i < collection.Count; i++)
                {
                    if (collection[i].Layout.ExtendedBounds.Top > clipBounds.Bottom)
                    {
                        break;
                    }
                    // Hidden nodes still take part in the stop test through their zero-size bounds
                    // but are never drawn.
                    if (collection[i].Visible)
                    {
                        DrawNode(graphics, collection[i]);
                    }
                }
                controller.Draw(this, collection, graphics, clipBounds, false);
            }
        }
        /// <summary>
        /// The node and its children are tested separately: the check with false gates drawing the
        /// node, and the check with true, together with IsExpanded, gates descending into its
        /// children.
        /// </summary>
        private void DrawNode(Graphics graphics, TreeViewNode node)
        {
            if (node.Visible)
            {
                NodeObserver observer = node.Observer;
                if (observer.IntersectsWith(this, node, clipBounds, false))
                {
                    observer.Draw(this, node, graphics, clipBounds, 0, 0);
                }
                if (observer.IntersectsWith(this, node, clipBounds, true) && node.IsExpanded)
                {
                    DrawCollection(graphics, node.Nodes);
                }
            }
        }
        /// <summary>
        /// Tracks the node under the pointer for tooltips. Any tooltip for the old node is hidden
        /// first, and a node whose observer refuses tooltips is stored as null, so moving onto it
        /// clears tipNode and shows nothing. Passing the current tipNode does nothing.
        /// </summary>
        private void SetHoverNode(TreeViewNode node)
        {
            if (node != tipNode)
            {
                if (tipNode != null)
                {
                    HideTooltip();
                }
                if (node != null && node.Observer != null && !node.Observer.CanShowTooltip(this, node))
                {
                    node = null;
                }
                tipNode = node;
                if (tipNode != null)
                {
                    ShowTooltip();
                    return;
                }
            }
        }
        /// <summary>
        /// Moves the hot highlight: the full rows of both the old and the new hot node are
        /// repainted and RaiseNodeEvent095 is called. When the node is unchanged, only the hot
        /// node's own bounds are repainted and no event is raised.
        /// </summary>
        private void SetHotNode(TreeViewNode node)
        {
            if (node != hotNode)
            {
                if (hotNode != null)
                {
                    InvalidateFullRow(hotNode, false);
                }
                hotNode = node;
                if (hotNode != null)
                {
                    InvalidateFullRow(hotNode, false);
                }
                RaiseNodeEvent095();
                return;
            }
            if (hotNode != null)
            {
                InvalidateNodeBounds(hotNode, false);
            }
        }
        /// <summary>
        /// tipNode is cleared only when a popup existed. The timer is stopped in either case.
        /// </summary>
        private void HideTooltip()
        {
            // Stopping tipTimer cancels a pending ToolTipText display that ShowTooltip started.
            if (tipTimer.Enabled)
            {
                tipTimer.Stop();
            }
            if (toolTip != null)
            {
                toolTip.Hide();
                toolTip.Dispose();
                toolTip = null;
                tipNode = null;
            }
        }
        /// <summary>
        /// Works only when one of the two tooltip options is on and the owning form, if there is
        /// one, holds focus, so a tree in an inactive form shows nothing. The node comes from
        /// ContextNode, not from tipNode.
        /// </summary>
        private void ShowTooltip()
        {
            if (ShowNodeTooltips || UseNodeTooltips)
            {
                Form form = FindForm();
                if (form == null || (form != null && form.ContainsFocus))
                {
                    TreeViewNode node = ContextNode;
                    if (node != null)
                    {
                        // A node's own ToolTipText takes precedence and is shown through the tipTimer
                        // timer.
                        if (UseNodeTooltips && node.ToolTipText != null && node.ToolTipText.Length > 0)
                        {
                            tipTimer.Start();
                            return;
                        }
                        if (ShowNodeTooltips && node.Layout != null && node.Observer != null)
                        {
                            // OffsetToClient converts the layout bounds so they can be compared
                            // with displayArea, which is derived from the client rectangle.
                            Rectangle bounds = OffsetToClient(node.Layout.Bounds);
                            // The inline popup appears only when the node's bounds extend past
                            // displayArea horizontally.
                            if (bounds.Left < displayArea.Left || bounds.Right > displayArea.Right)
                            {
                                VisualStyle style;
                                // The popup's style follows GroupColoring: each Office 2007 value
                                // and its Alternate variant share one style, and any other value
                                // gets Office2003.
                                switch (GroupColoring)
                                {
                                case IconAlignment.Office2007:
                                case IconAlignment.Office2007Alternate:
                                    style = VisualStyle.Office2007;
                                    break;
                                case IconAlignment.Office2007Blue:
                                case IconAlignment.Office2007BlueAlternate:
                                    style = VisualStyle.Office2007Blue;
                                    break;
                                case IconAlignment.Office2007Black:
                                case IconAlignment.Office2007BlackAlternate:
                                    style = VisualStyle.Office2007Black;
                                    break;
                                case IconAlignment.Office2007Black2:
                                case IconAlignment.Office2007Black2Alternate:
                                    style = VisualStyle.Office2007Black2;
                                    break;
                                default:
                                    style = VisualStyle.Office2003;
                                    break;
                                }
                                toolTip = new PopupMenu(style, node.GetOwnFont());
                                // The text bounds go from layout space to client space and then to
                                // screen space, since the popup is shown at a screen point 3 px
                                // left of the text's left edge, at its top.
                                Rectangle textBounds = node.Observer.GetTextBounds(this, node);
                                textBounds = OffsetToClient(textBounds);
                                textBounds = RectangleToScreen(textBounds);
                                toolTip.TextHeight = textBounds.Height;
                                toolTip.Caption = node.Text;
                                toolTip.ShowAt(new Point(textBounds.X - 3, textBounds.Y));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This walks the visible nodes from the last one upward and measures from the content
        /// bottom to each node's top. Because layout places nodes top-down, these distances only
        /// grow. reducedPageRows counts the nodes that fit above a horizontal bar and fullPageRows the nodes that
        /// fit in the full height. For example, with a height of 100, a bar of 17 and rows every 20
        /// px, the distances 20 to 80 fit in 83 (reducedPageRows = 4), 100 fits only the full height (fullPageRows =
        /// 5), and 120 stops the walk.
        /// </summary>
        private void CalculatePageSizes()
        {
            // Only node mode computes page counts; in pixel mode the previous values are left as
            // they are. reducedHeight is the full height minus one horizontal bar.
            if (ScrollGranularity == IndentMode.Node)
            {
                int fullHeight = clientArea.Size.Height;
                int reducedHeight = fullHeight - SystemInformation.HorizontalScrollBarHeight;
                fullPageRows = 0;
                reducedPageRows = 0;
                if (displayNodes.Count > 0)
                {
                    Rectangle bounds = Nodes.Layout.Bounds;
                    // bottom comes from the laid-out bounds of Nodes, so it includes the root's
                    // bottom padding and the last node's trailing gap.
                    int bottom = bounds.Bottom;
                    for (int i = displayNodes.Count - 1; i >= 0; i--)
                    {
                        int distance = bottom - (displayNodes[i] as TreeViewNode).Layout.Bounds.Top;
                        if (reducedHeight >= distance)
                        {
                            reducedPageRows++;
                            fullPageRows++;
                        }
                        else
                        {
                            if (fullHeight < distance)
                            {
                                break;
                            }
                            fullPageRows++;
                        }
                    }
                }
                // Both counts are at least 1, so the scroll page and LargeChange never become
                // zero, even with no nodes or with a last row taller than the client area.
                if (fullPageRows == 0)
                {
                    fullPageRows = 1;
                }
                if (reducedPageRows == 0)
                {
                    reducedPageRows = 1;
                }
            }
        }
        /// <summary>
        /// This must run before DrawBorder, which reads the drawBorder, border3DStyle and buttonBorderStyle values set here.
        /// </summary>
        private void CalculateBorderSize(Graphics graphics)
        {
            // None zeroes the border and returns before any drawing flag changes.
            if (BorderStyle == FrameStyle.None)
            {
                borderSize = Size.Empty;
                return;
            }
            bool useSystemSize = true;
            switch (BorderStyle)
            {
            case FrameStyle.Adjust2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Adjust;
                break;
            case FrameStyle.Bump2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Bump;
                break;
            case FrameStyle.Etched2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Etched;
                break;
            case FrameStyle.Flat2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Flat;
                break;
            case FrameStyle.Raised2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Raised;
                break;
            case FrameStyle.RaisedInner2:
                drawBorder = true;
                border3DStyle = Border3DStyle.RaisedInner;
                break;
            case FrameStyle.RaisedOuter2:
                drawBorder = true;
                border3DStyle = Border3DStyle.RaisedOuter;
                break;
            case FrameStyle.Sunken2:
                drawBorder = true;
                border3DStyle = Border3DStyle.Sunken;
                break;
            case FrameStyle.SunkenInner2:
                drawBorder = true;
                border3DStyle = Border3DStyle.SunkenInner;
                break;
            case FrameStyle.SunkenOuter2:
                drawBorder = true;
                border3DStyle = Border3DStyle.SunkenOuter;
                break;
            case FrameStyle.Dashed:
                drawBorder = false;
                buttonBorderStyle = ButtonBorderStyle.Dashed;
                break;
            case FrameStyle.Dotted:
                drawBorder = false;
                buttonBorderStyle = ButtonBorderStyle.Dotted;
                break;
            case FrameStyle.Solid:
                drawBorder = false;
                buttonBorderStyle = ButtonBorderStyle.Solid;
                break;
            case FrameStyle.Themed:
                if (VisualStylesEnabled)
                {
                    Size size = treeViewTheme.GetThemePartSize(graphics, 1, 1, ThemeClass.TrueSize);
                    // The themed border is half the theme part size plus one on each axis; a 4x4
                    // part gives 3x3. It returns before the system sizes below and leaves
                    // drawBorder and the style fields as they were.
                    borderSize = new Size(size.Width / 2 + 1, size.Height / 2 + 1);
                    useSystemSize = false;
                    return;
                }
                drawBorder = true;
                border3DStyle = Border3DStyle.Sunken;
                break;
            }
            if (useSystemSize)
            {
                // 3D borders use Border3DSize and flat ones BorderSize. A style not named in the
                // switch keeps whatever drawBorder value was last set.
                if (drawBorder)
                {
                    borderSize = SystemInformation.Border3DSize;
                    return;
                }
                borderSize = SystemInformation.BorderSize;
            }
        }
        /// <summary>
        /// repaintPending coalesces repaint requests. Only the first call invalidates, until that flag is
        /// cleared.
        /// </summary>
        private void RequestRepaint()
        {
            if (!repaintPending)
            {
                repaintPending = true;
                Invalidate();
            }
        }
        /// <summary>
        /// Maps node kinds to popup styles in pairs; any kind not listed gets Office2003.
        /// </summary>
        private VisualStyle GetStyleForKind(NodeKind kind)
        {
            NodeKind nodeKind = kind;
            switch (nodeKind)
            {
            case NodeKind.Warning:
            case NodeKind.Caution:
                return VisualStyle.Office2007Blue;
            case NodeKind.Information:
            case NodeKind.Notice:
                return VisualStyle.Office2007Black;
            case NodeKind.Question:
            case NodeKind.Query:
                return VisualStyle.Office2007Black2;
            case NodeKind.Failure:
            case NodeKind.Alarm:
                return VisualStyle.Office2007;
            }
            return VisualStyle.Office2003;
        }
        /// <summary>
        /// Follows the WinForms designer convention: MinNodeHeight is written only when it differs
        /// from the current font's height.
        /// </summary>
        private bool ShouldSerializeMinNodeHeight()
        {
            return MinNodeHeight != Font.Height;
        }
        /// <summary>
        /// GroupFont is written only when it differs from a Regular-style copy of the system menu
        /// font; Font.Equals compares the fonts' properties, not the instances.
        /// </summary>
        private bool ShouldSerializeGroupFont()
        {
            return !GroupFont.Equals(new Font(SystemInformation.MenuFont, FontStyle.Regular));
        }
    }
}
