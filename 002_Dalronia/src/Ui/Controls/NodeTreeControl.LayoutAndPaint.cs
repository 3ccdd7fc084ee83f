/*
 * Handles keyboard focus and selection, the measure-and-arrange pass, scroll bar sizing, the paint
 * walk over the node tree, hover and tooltip popups, and the disposal of pens and brushes.
 * Selection methods keep two shared pieces of state: the selectedNodes hashtable, keyed and valued
 * by the node itself, and anchorNode. They raise their per-node events only after that state is
 * updated, then call OnSettingsChanged once. PaintContent drives layout through a fixed chain of
 * steps, each guarded by a validity flag (nodesLaidOut, clientRectValid, layoutValid,
 * viewportValid). ResetLayout and InvalidateScrollBars clear those flags and ask for a repaint, so
 * the work is redone lazily on the next paint.
 */
namespace Ui.Controls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using Ui.Rendering;
    using Ui.Win32;

    public partial class NodeTreeControl : Control
    {
        /// <summary>
        /// Acts as a page-up step rather than a one-row step. If the focused node is below the
        /// first row in the viewport, the target is that first row. If it is already at or above
        /// that row, GetPageUpNode supplies a target. With no focused node, the target is the last
        /// node of the tree. The method always returns true, whether or not anything moved.
        /// </summary>
        private bool SelectPreviousNode(bool shift, bool control)
        {
            TreeNode2 target = null;
            if (this.focusedNode != null)
            {
                // A negative index means no row lies in the viewport, and then the target stays
                // null and nothing changes.
                int index = this.GetFirstVisibleIndex(this.viewport);
                if (index >= 0)
                {
                    // IndexOf returns -1 for a focused node that is not in visibleNodes (for
                    // example one inside a collapsed branch), so that case falls through to
                    // GetPageUpNode.
                    if (this.visibleNodes.IndexOf(this.focusedNode) > index)
                    {
                        target = this.visibleNodes[index] as TreeNode2;
                    }
                    else
                    {
                        // Reached when the focused node is already the top visible row, or above
                        // it, so the move must go one page further up.
                        target = this.GetPageUpNode(this.focusedNode, this.viewport);
                    }
                }
            }
            else
            {
                // With nothing focused, the first key press lands on the end of the tree in the
                // direction of travel.
                target = this.Nodes.GetLastNode();
            }
            if (target != null)
            {
                // With Control held, or with selection turned off, only the focus moves and the
                // selection is left as it was. Otherwise ApplySelectionWithModifiers handles the
                // move, and in this branch control is always false.
                if (control || this.SelectionBehavior == SelectionMode.None)
                {
                    this.SetFocusedNode(target);
                }
                else
                {
                    this.ApplySelectionWithModifiers(target, shift, control);
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of SelectPreviousNode for page-down. The target is the last row in the viewport
        /// if focus is above it, otherwise the node GetPageDownNode returns. With no focused node
        /// it is the first node of the tree. The method always returns true.
        /// </summary>
        private bool SelectNextNode(bool shift, bool control)
        {
            TreeNode2 target = null;
            if (this.focusedNode != null)
            {
                // A negative index means no row lies in the viewport, and then the target stays
                // null.
                int index = this.GetLastVisibleIndex(this.viewport);
                if (index >= 0)
                {
                    // A focused node not found in visibleNodes gives -1 here, which is below any
                    // valid index, so it jumps to the last visible row.
                    if (this.visibleNodes.IndexOf(this.focusedNode) < index)
                    {
                        target = this.visibleNodes[index] as TreeNode2;
                    }
                    else
                    {
                        target = this.GetPageDownNode(this.focusedNode, this.viewport);
                    }
                }
            }
            else
            {
                // With nothing focused, moving down starts at the first node of the tree.
                target = this.Nodes.GetFirstNode();
            }
            if (target != null)
            {
                if (control || this.SelectionBehavior == SelectionMode.None)
                {
                    this.SetFocusedNode(target);
                }
                else
                {
                    this.ApplySelectionWithModifiers(target, shift, control);
                }
            }
            return true;
        }

        /// <summary>
        /// Expands only a focused node that is collapsed and whose controller allows it; otherwise
        /// it does nothing. The return value is always true.
        /// </summary>
        private bool ExpandFocusedNode()
        {
            if ((this.focusedNode != null) && (!this.focusedNode.Expanded))
            {
                IViewController controller = this.focusedNode.Observer;
                if (controller.CanExpand(this, this.focusedNode, true, false))
                {
                    this.focusedNode.Expand();
                }
            }
            return true;
        }

        /// <summary>
        /// Counterpart of ExpandFocusedNode: collapses only an expanded focused node the controller
        /// allows. The return value is always true.
        /// </summary>
        private bool CollapseFocusedNode()
        {
            if ((this.focusedNode != null) && this.focusedNode.Expanded)
            {
                IViewController controller = this.focusedNode.Observer;
                if (controller.CanCollapse(this, this.focusedNode, true, false))
                {
                    this.focusedNode.Collapse();
                }
            }
            return true;
        }

        /// <summary>
        /// Ctrl-click style toggle. An unselected node is added and a selected one removed, but
        /// only if its controller allows selection. Focus moves to the node in every case. The
        /// events are raised after the focus change, and OnSettingsChanged runs only when
        /// membership actually changed.
        /// </summary>
        private void ToggleNodeSelection(TreeNode2 node)
        {
            bool nodeAdded = false;
            bool nodeRemoved = false;
            // When selection is refused, the node still gets focus below, but the selection and
            // the anchor are left untouched.
            if (node.Observer.CanSelect(this, node))
            {
                if (!this.selectedNodes.ContainsKey(node))
                {
                    // Adding needs RaiseNodeExpanding to return true; a false result leaves the
                    // node unselected and raises no later event for it. Removal has no such check.
                    if (this.RaiseNodeExpanding(node))
                    {
                        this.selectedNodes.Add(node, node);
                        nodeAdded = true;
                    }
                }
                else
                {
                    this.selectedNodes.Remove(node);
                    nodeRemoved = true;
                }
                // The anchor moves to the toggled node even when it was just removed, so a later
                // Shift range starts from here.
                this.anchorNode = node;
                this.InvalidateNode(node);
            }
            this.SetFocusedNode(node);
            // Events are deferred until selectedNodes and focus are final, so handlers see the new
            // state.
            if (nodeAdded)
            {
                this.RaiseNodeExpanded(node);
            }
            if (nodeRemoved)
            {
                this.RaiseNodeCollapsed(node);
            }
            if (nodeAdded || nodeRemoved)
            {
                this.OnSettingsChanged();
            }
        }

        /// <summary>
        /// Shift-click style range selection from anchorNode to node, in visible order. The old
        /// selection is replaced by the range. Each node newly selected must pass CanSelect and
        /// RaiseNodeExpanding, while nodes already selected need only CanSelect. Events are then
        /// raised for the difference between the old and new sets. Without a usable anchor it falls
        /// back to ToggleNodeSelection.
        /// </summary>
        private void ExtendSelection(TreeNode2 node)
        {
            if (this.anchorNode != null)
            {
                // An anchor that is no longer tracked (per IsNodeTracked) is dropped here, and the
                // fallback at the end then toggles node.
                if (!this.IsNodeTracked(this.anchorNode))
                {
                    this.anchorNode = null;
                }
                else if (this.anchorNode == node)
                {
                    // A range of one node is a plain single selection.
                    this.SelectSingleNode(node);
                    this.SetFocusedNode(node);
                }
                else
                {
                    // The clone keeps the old selection, so after the rebuild the code can tell
                    // which nodes were newly added and which were dropped.
                    Hashtable hashtable = (Hashtable) this.selectedNodes.Clone();
                    this.ClearSelection();
                    int[] anchorPath = this.GetNodePath(this.anchorNode);
                    int[] nodePath = this.GetNodePath(node);
                    TreeNode2 current = node;
                    TreeNode2 last = this.anchorNode;
                    // Walking always goes downward via NextVisibleNode, so the start is whichever
                    // of the two comes first in tree order. For example, anchor path [0,1] and
                    // node path [0,3] start at the anchor; with the two swapped they start at
                    // node.
                    if (this.IsPathBefore(anchorPath, nodePath))
                    {
                        current = this.anchorNode;
                        last = node;
                    }
                    // flag is set once current reaches last; the next pass processes last and then
                    // breaks. This makes both ends inclusive. If last is never reached (a null
                    // NextVisibleNode), the loop ends at the tree's end.
                    bool flag = false;
                    ArrayList list = new ArrayList();
                    do
                    {
                        bool wasSelected = hashtable.ContainsKey(current);
                        if (current.Observer.CanSelect(this, current))
                        {
                            // A node that was already selected is kept without asking again; only
                            // newcomers are recorded in list for the added events.
                            if (wasSelected || this.RaiseNodeExpanding(current))
                            {
                                this.selectedNodes.Add(current, current);
                                this.InvalidateNode(current);
                                if (!wasSelected)
                                {
                                    list.Add(current);
                                }
                            }
                        }
                        if (flag)
                        {
                            break;
                        }
                        // The step to the next node comes after the flag check, so the end node is
                        // processed before the loop stops.
                        current = current.NextVisibleNode;
                        if (current == last)
                        {
                            flag = true;
                        }
                    }
                    while (current != null);
                    // Focus follows the clicked node, not the anchor, and the anchor itself is
                    // left unchanged so repeated Shift clicks pivot on it.
                    this.SetFocusedNode(node);
                    bool changed = false;
                    // Nodes that were in the old selection but are not in the rebuilt one raise
                    // the collapsed event.
                    foreach (TreeNode2 removedNode in hashtable.Keys)
                    {
                        if (!this.selectedNodes.Contains(removedNode))
                        {
                            this.RaiseNodeCollapsed(removedNode);
                            changed = true;
                        }
                    }
                    // Only nodes that were not selected before raise the expanded event.
                    foreach (TreeNode2 addedNode in list)
                    {
                        this.RaiseNodeExpanded(addedNode);
                        changed = true;
                    }
                    if (changed)
                    {
                        this.OnSettingsChanged();
                    }
                }
            }
            // Reached either with no anchor at all or after an untracked anchor was cleared above.
            if (this.anchorNode == null)
            {
                this.ToggleNodeSelection(node);
            }
        }

        /// <summary>
        /// Makes node the only selected node and the new anchor, if its controller allows
        /// selection. Events are raised only for real changes: the removed event for every other
        /// node that lost selection, and the added event when node was newly selected or was
        /// selected but not focused.
        /// </summary>
        private void SelectSingleNode(TreeNode2 node)
        {
            bool raiseAdded = false;
            bool othersRemoved = false;
            // Read before the clear below, so a node that was already selected skips the
            // RaiseNodeExpanding check.
            bool wasSelected = this.selectedNodes.ContainsKey(node);
            // Snapshot of the old set; after the rebuild, subtracting the new set leaves exactly
            // the nodes that lost selection.
            Hashtable previous = (Hashtable) this.selectedNodes.Clone();
            this.ClearSelection();
            if (node.Observer.CanSelect(this, node))
            {
                // If selection is refused, node is neither selected nor focused, and every old
                // node still gets its removed event below.
                if (wasSelected || this.RaiseNodeExpanding(node))
                {
                    this.selectedNodes.Add(node, node);
                    this.anchorNode = node;
                    this.InvalidateNode(node);
                    if (!wasSelected)
                    {
                        raiseAdded = true;
                    }
                    else if (this.focusedNode != node)
                    {
                        // A node that was already selected but not focused is treated as a change,
                        // so clicking it moves focus and raises the event again.
                        raiseAdded = true;
                    }
                }
            }
            // Focus moves only on a change; clicking the already focused, already selected node
            // leaves focus alone.
            if (raiseAdded)
            {
                this.SetFocusedNode(node);
            }
            // At this point selectedNodes holds at most node, so the subtraction leaves previous
            // holding every other node that was selected before.
            foreach (TreeNode2 selectedNode in this.selectedNodes.Keys)
            {
                previous.Remove(selectedNode);
            }
            if (previous.Count > 0)
            {
                foreach (TreeNode2 removedNode in previous.Keys)
                {
                    this.RaiseNodeCollapsed(removedNode);
                }
                othersRemoved = true;
            }
            if (raiseAdded)
            {
                this.RaiseNodeExpanded(node);
            }
            if (raiseAdded || othersRemoved)
            {
                this.OnSettingsChanged();
            }
        }

        /// <summary>
        /// Builds the chain of Index values from the root down to node. Each parent's index is
        /// inserted at the front while climbing, so element 0 belongs to the top-level ancestor. A
        /// node at index 1 whose parent is top-level node 0 gives [0, 1]. A null node gives an
        /// empty array.
        /// </summary>
        private int[] GetNodePath(TreeNode2 node)
        {
            ArrayList list = new ArrayList();
            while (node != null)
            {
                list.Insert(0, node.Index);
                node = node.Parent;
            }
            int[] numArray = new int[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                numArray[i] = (int) list[i];
            }
            return numArray;
        }

        /// <summary>
        /// Compares two paths from GetNodePath in tree (pre-order) order. The first differing
        /// element decides. If one path is a prefix of the other, the shorter one, the ancestor,
        /// comes first. Examples: [0,2] before [0,3] is true; [1] against [0,5] is false; [0]
        /// before [0,4] is true. Equal paths give false.
        /// </summary>
        private bool IsPathBefore(int[] first, int[] second)
        {
            int num = (first.Length < second.Length) ? first.Length : second.Length;
            for (int i = 0; i < num; i++)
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
            // All shared elements are equal here, so the shorter path is an ancestor of the longer
            // one and comes first in display order.
            if (first.Length < second.Length)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Repaints only the focused node's area; with no focused node it does nothing.
        /// </summary>
        private void RefreshFocusedNode()
        {
            if (this.focusedNode != null)
            {
                this.InvalidateNode(this.focusedNode);
            }
        }

        /// <summary>
        /// Each resource is disposed once and set to null, so calling this again only skips fields
        /// that are already null.
        /// </summary>
        private void DisposeCorePens()
        {
            if (this.lightPen != null)
            {
                this.lightPen.Dispose();
                this.lightPen = null;
            }
            if (this.darkPen != null)
            {
                this.darkPen.Dispose();
                this.darkPen = null;
            }
            if (this.hotPen != null)
            {
                this.hotPen.Dispose();
                this.hotPen = null;
            }
            if (this.hotBrush != null)
            {
                this.hotBrush.Dispose();
                this.hotBrush = null;
            }
        }

        /// <summary>
        /// Same dispose-and-null pattern as DisposeCorePens, applied to the selection, drop, text,
        /// background and state brushes.
        /// </summary>
        private void DisposeNodePens()
        {
            if (this.selectionPen != null)
            {
                this.selectionPen.Dispose();
                this.selectionPen = null;
            }
            if (this.selectionBrush != null)
            {
                this.selectionBrush.Dispose();
                this.selectionBrush = null;
            }
            if (this.dropPen != null)
            {
                this.dropPen.Dispose();
                this.dropPen = null;
            }
            if (this.lineBrush != null)
            {
                this.lineBrush.Dispose();
                this.lineBrush = null;
            }
            if (this.textBrush != null)
            {
                this.textBrush.Dispose();
                this.textBrush = null;
            }
            if (this.backgroundBrush != null)
            {
                this.backgroundBrush.Dispose();
                this.backgroundBrush = null;
            }
            if (this.highlightBrush != null)
            {
                this.highlightBrush.Dispose();
                this.highlightBrush = null;
            }
            if (this.hoverBrush != null)
            {
                this.hoverBrush.Dispose();
                this.hoverBrush = null;
            }
            if (this.disabledBrush != null)
            {
                this.disabledBrush.Dispose();
                this.disabledBrush = null;
            }
        }

        /// <summary>
        /// Disposes the guide and line drawing objects, each guarded by a null check and cleared
        /// afterwards.
        /// </summary>
        private void DisposeGuidePens()
        {
            if (this.guidePen != null)
            {
                this.guidePen.Dispose();
                this.guidePen = null;
            }
            if (this.linePen != null)
            {
                this.linePen.Dispose();
                this.linePen = null;
            }
            if (this.guideBrush != null)
            {
                this.guideBrush.Dispose();
                this.guideBrush = null;
            }
        }

        /// <summary>
        /// Disposes the three arrow brushes (normal, hover, pressed) with the same null-guarded
        /// pattern.
        /// </summary>
        private void DisposeArrowBrushes()
        {
            if (this.arrowBrush != null)
            {
                this.arrowBrush.Dispose();
                this.arrowBrush = null;
            }
            if (this.arrowHoverBrush != null)
            {
                this.arrowHoverBrush.Dispose();
                this.arrowHoverBrush = null;
            }
            if (this.arrowPressedBrush != null)
            {
                this.arrowPressedBrush.Dispose();
                this.arrowPressedBrush = null;
            }
        }

        /// <summary>
        /// Creates both scroll bars and the corner panel as hidden child controls. UpdateScrollBars
        /// later positions them and decides visibility. Their ValueChanged events route to
        /// OnVerticalScroll and OnHorizontalScroll.
        /// </summary>
        private void InitializeScrollBars()
        {
            this.verticalScrollBar = new VScrollBar();
            this.horizontalScrollBar = new HScrollBar();
            this.verticalScrollBar.ValueChanged += new EventHandler(this.OnVerticalScroll);
            this.horizontalScrollBar.ValueChanged += new EventHandler(this.OnHorizontalScroll);
            this.scrollCorner = new Panel();
            this.scrollCorner.BackColor = SystemColors.Control;
            // All three start hidden; UpdateScrollBars compares these Visible values against what
            // it computed, and that comparison decides whether the viewport is invalidated again.
            this.verticalScrollBar.Visible = false;
            this.horizontalScrollBar.Visible = false;
            this.scrollCorner.Visible = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.verticalScrollBar, this.horizontalScrollBar, this.scrollCorner });
        }

        /// <summary>
        /// Marks the client rectangle, the scroll bar layout and the viewport as stale, so the next
        /// PaintContent recomputes them. It does not clear nodesLaidOut, so node positions are
        /// kept.
        /// </summary>
        private void ResetLayout()
        {
            this.clientRectValid = false;
            this.layoutValid = false;
            this.InvalidateScrollBars();
        }

        /// <summary>
        /// Clearing viewportValid makes UpdateViewport subtract the current bar sizes again on the
        /// next paint.
        /// </summary>
        private void InvalidateScrollBars()
        {
            this.viewportValid = false;
            this.RequestRepaint();
        }

        /// <summary>
        /// The nodes of the collection (and below) changed their content: measure them again and
        /// lay the tree out on the next paint.
        /// </summary>
        public void RequestNodeLayout(BookmarkNodeCollection collection)
        {
            // Resets every node context in the subtree first, so the following layout pass
            // measures these nodes again rather than reusing stored sizes.
            this.ResetNodeLayouts(collection);
            this.RecalculateLayout();
        }

        /// <summary>
        /// Ends a run of changes to the nodes and shows them: the tree is laid out again.
        /// </summary>
        public void EndUpdate()
        {
            this.RecalculateLayout();
        }

        /// <summary>
        /// Depth-first walk that calls Context.Reset on every node of the collection and on all its
        /// descendants, whether expanded, collapsed or hidden.
        /// </summary>
        private void ResetNodeLayouts(BookmarkNodeCollection collection)
        {
            foreach (TreeNode2 n in collection)
            {
                n.Context.Reset();
                this.ResetNodeLayouts(n.Nodes);
            }
        }

        /// <summary>
        /// The order matters. Node bounds feed the scroll bar ranges, the client bounds set the
        /// view size for those ranges, the bars' final visibility shrinks the viewport, and only
        /// then are listeners told the layout is complete (which also sets nodesLaidOut).
        /// </summary>
        private void PaintContent(Graphics graphics)
        {
            this.LayoutNodes(graphics);
            this.UpdateClientBounds();
            this.UpdateScrollBars();
            this.UpdateViewport();
            this.NotifyLayoutComplete();
        }

        /// <summary>
        /// Skips everything while nodesLaidOut is true; that flag is set in NotifyLayoutComplete,
        /// so one measurement serves repeated paints until something clears it. visibleNodes is
        /// rebuilt from scratch in display order.
        /// </summary>
        private void LayoutNodes(Graphics graphics)
        {
            if (!this.nodesLaidOut)
            {
                this.visibleNodes.Clear();
                // indexDirty forces every node to be measured again, not just the ones reset
                // through RequestNodeLayout.
                if (this.indexDirty)
                {
                    this.ResetNodeLayouts(this.Nodes);
                    this.indexDirty = false;
                }
                // Root nodes are laid out from the tree origin (0,0); scroll offsets are applied
                // elsewhere when drawing.
                this.LayoutNodeCollection(graphics, this.Nodes, Point.Empty);
            }
        }

        /// <summary>
        /// Stacks the collection's visible nodes top to bottom below origin, shifted by the
        /// collection's indent, and returns the collection's bounds. Example: origin (0,0), indent
        /// left 16 and other sides 0, ItemSpacing 2, two visible nodes 20 high and 100 and 80 wide.
        /// The Y cursor goes 0, 22, 44, so the bounds are (0, 0, 116, 44). The trailing spacing is
        /// part of the height.
        /// </summary>
        private Rectangle LayoutNodeCollection(Graphics graphics, BookmarkNodeCollection collection, Point origin)
        {
            // The indent comes from the collection's own observer, so each nesting level can use
            // its own padding.
            ItemPadding indent = collection.Observer.GetIndent(this, collection, graphics);
            Point point = new Point(origin.X, origin.Y);
            point.X += indent.Left;
            point.Y += indent.Top;
            // A leading gap is added only when something is already laid out above, that is for
            // child collections. This separates children from their parent row. The first root
            // collection gets none because visibleNodes is still empty then.
            if ((this.visibleNodes.Count > 0) && (collection.VisibleCount > 0))
            {
                point.Y += this.ItemSpacing;
            }
            int num = 0;
            foreach (TreeNode2 node in collection)
            {
                if (node.Visible)
                {
                    // Nodes are appended in pre-order: a node goes in before LayoutNode recurses
                    // into its expanded children. This makes visibleNodes match top-to-bottom
                    // display order, and the paging and item-scrolling code indexes into it.
                    this.visibleNodes.Add(node);
                    Size size = this.LayoutNode(graphics, node, point);
                    point.Y += size.Height;
                    point.Y += this.ItemSpacing;
                    if (size.Width > num)
                    {
                        num = size.Width;
                    }
                }
                else
                {
                    // Hidden nodes get zero size and are arranged at the current cursor without
                    // moving it, so their stored bounds stay defined but take no room.
                    node.Context.Size = Size.Empty;
                    node.Observer.ArrangeNode(this, node, point);
                    node.Context.ItemBounds = node.Context.Bounds;
                }
            }
            // The width is the widest child plus both horizontal indents, and the height runs from
            // the origin to the cursor plus the bottom indent.
            Rectangle bounds = new Rectangle(origin.X, origin.Y, ((num + indent.Left) + indent.Right), (point.Y - origin.Y) + indent.Bottom);
            collection.Observer.SetBounds(this, collection, bounds);
            return bounds;
        }

        /// <summary>
        /// Measures the node, arranges it at location, and if it is expanded lays out its children
        /// directly beneath it. The children start at the node's left edge and bottom. The node's
        /// stored bounds are grown to include the whole subtree: taller by the child block's
        /// height, and as wide as the wider of the two. That total size is what the parent stacks.
        /// </summary>
        private Size LayoutNode(Graphics graphics, TreeNode2 node, Point location)
        {
            IViewController controller = node.Observer;
            Size size = controller.MeasureNode(this, node, graphics);
            node.Context.Size = size;
            Rectangle bounds = controller.ArrangeNode(this, node, location);
            // Collapsed nodes do not recurse, so their descendants are neither measured nor added
            // to visibleNodes.
            if (node.IsExpanded)
            {
                Rectangle childBounds = this.LayoutNodeCollection(graphics, node.Nodes, new Point(bounds.Left, bounds.Bottom));
                bounds.Height += childBounds.Height;
                if (bounds.Width < childBounds.Width)
                {
                    bounds.Width = childBounds.Width;
                }
            }
            // The bounds passed here cover the node plus its expanded subtree, not just its own
            // row.
            controller.SetNodeBounds(this, node, bounds);
            return bounds.Size;
        }

        /// <summary>
        /// Recomputes the drawable area only when clientRectValid is false. The border is removed
        /// from each side and then the padding. Example: a 200x100 client area, border 2x2 and
        /// padding 4 on every side gives (2,2,196,96) after Inflate and then (6,6,188,88).
        /// </summary>
        private void UpdateClientBounds()
        {
            if (!this.clientRectValid)
            {
                this.clientBounds = base.ClientRectangle;
                // Inflate with negative values shrinks each side by the border, so the total width
                // drops by twice the border width.
                this.clientBounds.Inflate(-this.borderSize.Width, -this.borderSize.Height);
                this.clientBounds.Y += this.padding.Top;
                this.clientBounds.X += this.padding.Left;
                this.clientBounds.Width -= this.padding.Left + this.padding.Right;
                this.clientBounds.Height -= this.padding.Top + this.padding.Bottom;
                this.clientRectValid = true;
            }
        }

        /// <summary>
        /// Decides whether each bar is needed, clamps the scroll offset, sets bar ranges, and
        /// positions and sizes the bars and the corner panel. In item mode, heights are counted in
        /// rows: the content is visibleNodes.Count and the view is the number of rows that fit.
        /// Widths are always pixels. In pixel mode both axes are pixels.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (!this.layoutValid)
            {
                Size contentSize;
                Size viewSize;
                // ComputeVisibleCounts must run before the view height is read, because it fills
                // visibleItemCount and fullyVisibleCount from the current clientBounds.
                if (this.ScrollGranularity == ScrollUnit.Item)
                {
                    this.ComputeVisibleCounts();
                    Rectangle bounds = this.Nodes.Context.Bounds;
                    Size boundsSize = bounds.Size;
                    contentSize = new Size(boundsSize.Width, this.visibleNodes.Count);
                    viewSize = new Size(this.clientBounds.Size.Width, this.visibleItemCount);
                }
                else
                {
                    contentSize = this.Nodes.Context.Bounds.Size;
                    viewSize = this.clientBounds.Size;
                }
                bool showVertical = false;
                bool showHorizontal = false;
                bool verticalEnabled = false;
                bool horizontalEnabled = false;
                bool verticalAlways = this.VerticalScrollBarVisibility == ScrollBarVisibility.Always;
                bool verticalNever = this.VerticalScrollBarVisibility == ScrollBarVisibility.Never;
                bool horizontalAlways = this.HorizontalScrollBarVisibility == ScrollBarVisibility.Always;
                bool horizontalNever = this.HorizontalScrollBarVisibility == ScrollBarVisibility.Never;
                // A bar forced on always takes its space first, before any overflow test.
                if (verticalAlways)
                {
                    viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                }
                // In item mode the horizontal bar is not subtracted in pixels; instead the view
                // height becomes the number of rows that fit entirely above such a bar.
                if (horizontalAlways)
                {
                    if (this.ScrollGranularity == ScrollUnit.Item)
                    {
                        viewSize.Height = this.fullyVisibleCount;
                    }
                    else
                    {
                        viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
                    }
                }
                Point location = Point.Empty;
                // Vertical first. Example in pixel mode with content 300x150, view 280x100 and a
                // 17-pixel bar: 150 > 100 shows the vertical bar, and the width becomes 263.
                if (contentSize.Height > viewSize.Height)
                {
                    showVertical = true;
                    verticalEnabled = true;
                    if (!verticalAlways && !verticalNever)
                    {
                        viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                    }
                }
                // Horizontal second, against a width that may already be narrowed. Continuing the
                // example, 300 > 263 shows the horizontal bar and the height drops to 83.
                if (contentSize.Width > viewSize.Width)
                {
                    showHorizontal = true;
                    horizontalEnabled = true;
                    if (!horizontalAlways && !horizontalNever)
                    {
                        if (this.ScrollGranularity == ScrollUnit.Item)
                        {
                            viewSize.Height = this.fullyVisibleCount;
                        }
                        else
                        {
                            viewSize.Height -= SystemInformation.HorizontalScrollBarHeight;
                        }
                    }
                    // A horizontal bar can take away enough height to make the vertical bar
                    // necessary after all. The vertical check is repeated once here, so the two
                    // bars settle in a single pass.
                    if (!showVertical && (contentSize.Height > viewSize.Height))
                    {
                        showVertical = true;
                        verticalEnabled = true;
                        if (!verticalAlways && !verticalNever)
                        {
                            viewSize.Width -= SystemInformation.VerticalScrollBarWidth;
                        }
                    }
                }
                // The largest offset is content minus view (150 - 83 = 67 in the example), and a
                // saved offset beyond it is pulled back. If no bar is needed the offset resets to
                // 0.
                if (showVertical)
                {
                    location.Y = contentSize.Height - viewSize.Height;
                    if (this.scrollOffset.Y > location.Y)
                    {
                        this.scrollOffset.Y = location.Y;
                    }
                }
                else
                {
                    this.scrollOffset.Y = 0;
                    location.Y = 0;
                }
                if (showHorizontal)
                {
                    location.X = contentSize.Width - viewSize.Width;
                    if (this.scrollOffset.X > location.X)
                    {
                        this.scrollOffset.X = location.X;
                    }
                }
                else
                {
                    this.scrollOffset.X = 0;
                    location.X = 0;
                }
                Size verticalBarSize = Size.Empty;
                Size horizontalBarSize = Size.Empty;
                if (showVertical)
                {
                    // With content or view of 1 or less, the bar gets an empty range and is marked
                    // not shown. A Visibility of Always can still turn it back on below.
                    if ((contentSize.Height > 1) && (viewSize.Height > 1))
                    {
                        // Arrow-button steps are one row in item mode and ScrollButtonAmount
                        // pixels in pixel mode, capped at the view size.
                        int verticalSmallChange = 1;
                        if (this.ScrollGranularity == ScrollUnit.Pixel)
                        {
                            verticalSmallChange = this.ScrollButtonAmount;
                        }
                        verticalSmallChange = Math.Min(verticalSmallChange, viewSize.Height);
                        this.verticalScrollBar.Minimum = 0;
                        // In Windows Forms the reachable Value is Maximum - LargeChange + 1. With
                        // Maximum = contentSize - 1 and LargeChange = view, the top offset ranges over 0
                        // to contentSize - view, which matches location.Y above.
                        this.verticalScrollBar.Maximum = contentSize.Height - 1;
                        this.verticalScrollBar.SmallChange = verticalSmallChange;
                        this.verticalScrollBar.LargeChange = viewSize.Height;
                        this.verticalScrollBar.Value = this.scrollOffset.Y;
                    }
                    else
                    {
                        this.verticalScrollBar.Minimum = 0;
                        this.verticalScrollBar.Maximum = 0;
                        this.verticalScrollBar.Value = 0;
                        showVertical = false;
                    }
                }
                // Same range setup as the vertical bar, in pixels for both modes.
                if (showHorizontal)
                {
                    if ((contentSize.Width > 1) && (viewSize.Width > 1))
                    {
                        int horizontalSmallChange = 1;
                        if (this.ScrollGranularity == ScrollUnit.Pixel)
                        {
                            horizontalSmallChange = this.ScrollButtonAmount;
                        }
                        horizontalSmallChange = Math.Min(horizontalSmallChange, viewSize.Width);
                        this.horizontalScrollBar.Minimum = 0;
                        this.horizontalScrollBar.Maximum = contentSize.Width - 1;
                        this.horizontalScrollBar.SmallChange = horizontalSmallChange;
                        this.horizontalScrollBar.LargeChange = viewSize.Width;
                        this.horizontalScrollBar.Value = this.scrollOffset.X;
                    }
                    else
                    {
                        this.horizontalScrollBar.Minimum = 0;
                        this.horizontalScrollBar.Maximum = 0;
                        this.horizontalScrollBar.Value = 0;
                        showHorizontal = false;
                    }
                }
                // Visibility overrides are applied after the ranges are set. A Never bar still
                // gets its range set, and an Always bar may show up disabled. verticalEnabled and horizontalEnabled keep
                // the real overflow state for Enabled.
                switch (this.VerticalScrollBarVisibility)
                {
                    case ScrollBarVisibility.Never:
                        showVertical = false;
                        break;

                    case ScrollBarVisibility.Always:
                        showVertical = true;
                        break;
                }
                switch (this.HorizontalScrollBarVisibility)
                {
                    case ScrollBarVisibility.Never:
                        showHorizontal = false;
                        break;

                    case ScrollBarVisibility.Always:
                        showHorizontal = true;
                        break;
                }
                // The bars sit just inside the border, on the right and bottom edges of the
                // control, and span its full inner length.
                if (showVertical)
                {
                    this.verticalScrollBar.Location = new Point((this.Width - this.verticalScrollBar.Width) - this.borderSize.Width, this.borderSize.Height);
                    verticalBarSize = new Size(this.verticalScrollBar.Width, this.Height - (this.borderSize.Height * 2));
                }
                if (showHorizontal)
                {
                    this.horizontalScrollBar.Location = new Point(this.borderSize.Width, (this.Height - this.horizontalScrollBar.Height) - this.borderSize.Height);
                    horizontalBarSize = new Size(this.Width - (this.borderSize.Width * 2), this.horizontalScrollBar.Height);
                    // With both bars shown, each is shortened by the other's thickness, so they
                    // meet at the corner square that the scrollCorner panel fills.
                    if (showVertical)
                    {
                        verticalBarSize.Height -= this.horizontalScrollBar.Height;
                        horizontalBarSize.Width -= this.verticalScrollBar.Width;
                    }
                }
                if (verticalBarSize != Size.Empty)
                {
                    this.verticalScrollBar.Size = verticalBarSize;
                }
                if (horizontalBarSize != Size.Empty)
                {
                    this.horizontalScrollBar.Size = horizontalBarSize;
                }
                // Enabled is written only when it differs, so an unchanged bar is not touched.
                if (this.verticalScrollBar.Enabled != verticalEnabled)
                {
                    this.verticalScrollBar.Enabled = verticalEnabled;
                }
                if (this.horizontalScrollBar.Enabled != horizontalEnabled)
                {
                    this.horizontalScrollBar.Enabled = horizontalEnabled;
                }
                if (showVertical && showHorizontal)
                {
                    this.scrollCorner.Size = new Size(this.verticalScrollBar.Width, this.horizontalScrollBar.Height);
                    this.scrollCorner.Location = new Point(this.verticalScrollBar.Left, this.horizontalScrollBar.Top);
                }
                this.scrollCorner.Visible = showVertical && showHorizontal;
                // A change in bar visibility changes the viewport, so InvalidateScrollBars marks
                // it stale; UpdateViewport runs right after this in PaintContent.
                if (this.verticalScrollBar.Visible != showVertical)
                {
                    this.verticalScrollBar.Visible = showVertical;
                    this.InvalidateScrollBars();
                }
                if (this.horizontalScrollBar.Visible != showHorizontal)
                {
                    this.horizontalScrollBar.Visible = showHorizontal;
                    this.InvalidateScrollBars();
                }
                this.layoutValid = true;
            }
        }

        /// <summary>
        /// The viewport is the client bounds minus whichever bars are actually visible. It is
        /// recomputed only while viewportValid is false.
        /// </summary>
        private void UpdateViewport()
        {
            if (!this.viewportValid)
            {
                this.viewport = this.clientBounds;
                if (this.verticalScrollBar.Visible)
                {
                    this.viewport.Width -= this.verticalScrollBar.Width;
                }
                if (this.horizontalScrollBar.Visible)
                {
                    this.viewport.Height -= this.horizontalScrollBar.Height;
                }
                this.viewportValid = true;
            }
        }

        private void NotifyLayoutComplete()
        {
            if (!this.nodesLaidOut)
            {
                // Both consumers receive visibleNodes in display order. Setting nodesLaidOut
                // afterwards is what makes LayoutNodes skip later paints.
                this.LayoutStyle.FillItems(this, this.visibleNodes);
                this.RenderBehavior.FillItems(this, this.visibleNodes);
                this.nodesLaidOut = true;
            }
        }

        /// <summary>
        /// Draws nothing for None. Themed draws through the theme renderer only when themes are
        /// enabled. Otherwise it uses the 3D or flat style that ApplyBorderStyle stored; for Themed
        /// with themes off that is a sunken 3D border.
        /// </summary>
        private void PaintBorder(PaintEventArgs e)
        {
            if (this.BorderStyle != TreeBorderStyle.None)
            {
                // The theme call receives both the full client rectangle and the viewport, with
                // part 1 and the state as an int.
                if ((this.BorderStyle == TreeBorderStyle.Themed) && this.ThemesEnabled)
                {
                    ThemeState state;
                    if (base.Enabled)
                    {
                        state = ThemeState.Normal;
                    }
                    else
                    {
                        state = ThemeState.Disabled;
                    }
                    this.themeRenderer.DrawThemeBackground(e.Graphics, base.ClientRectangle, this.viewport, 1, (int) state);
                }
                else if (this.useBorder3D)
                {
                    ControlPaint.DrawBorder3D(e.Graphics, base.ClientRectangle, this.border3DStyle);
                }
                else
                {
                    ControlPaint.DrawBorder(e.Graphics, base.ClientRectangle, this.BorderColor, this.buttonBorderStyle);
                }
            }
        }

        /// <summary>
        /// Entry to the recursive paint walk; all culling uses the clipBounds field, not the
        /// event's own clip rectangle.
        /// </summary>
        private void PaintNodes(PaintEventArgs e)
        {
            this.PaintNodeCollection(e.Graphics, this.Nodes);
        }

        /// <summary>
        /// Paints the collection only if its bounds meet the clip. Connectors are painted in two
        /// passes, with true before the nodes and false after them.
        /// </summary>
        private void PaintNodeCollection(Graphics graphics, BookmarkNodeCollection collection)
        {
            IControlLayout layout = collection.Observer;
            if (layout.IntersectsWith(this, collection, this.clipBounds))
            {
                layout.PaintConnectors(this, collection, graphics, this.clipBounds, true);
                // GetFirstIndexAt picks the first index relevant to the clip top, and the loop
                // stops at the first item whose top lies below the clip bottom. Stopping early
                // depends on items being stored top to bottom, which LayoutNodeCollection ensures.
                for (int i = collection.GetFirstIndexAt(this.clipBounds.Top); i < collection.Count; i++)
                {
                    if (collection[i].Context.ItemBounds.Top > this.clipBounds.Bottom)
                    {
                        break;
                    }
                    if (collection[i].Visible)
                    {
                        this.PaintNode(graphics, collection[i]);
                    }
                }
                layout.PaintConnectors(this, collection, graphics, this.clipBounds, false);
            }
        }

        /// <summary>
        /// Draws the node's own row if it meets the clip. The second IntersectsWith call, with
        /// true, decides whether to descend, and only expanded nodes descend into their children.
        /// </summary>
        private void PaintNode(Graphics graphics, TreeNode2 node)
        {
            if (node.Visible)
            {
                IViewController controller = node.Observer;
                if (controller.IntersectsWith(this, node, this.clipBounds, false))
                {
                    controller.Paint(this, node, graphics, this.clipBounds, 0, 0);
                }
                if (controller.IntersectsWith(this, node, this.clipBounds, true) && node.IsExpanded)
                {
                    this.PaintNodeCollection(graphics, node.Nodes);
                }
            }
        }

        /// <summary>
        /// Nothing happens when the node is unchanged. Otherwise any current popup is hidden, a
        /// node whose observer refuses a tooltip becomes null, and ShowTooltip runs for a non-null
        /// result.
        /// </summary>
        private void SetTooltipNode(TreeNode2 node)
        {
            if (node != this.tooltipNode)
            {
                if (this.tooltipNode != null)
                {
                    this.HideTooltip();
                }
                if (((node != null) && (node.Observer != null)) && !node.Observer.CanShowTooltip(this, node))
                {
                    node = null;
                }
                this.tooltipNode = node;
                if (this.tooltipNode != null)
                {
                    this.ShowTooltip();
                }
            }
        }

        /// <summary>
        /// On a change of hover node, both the old and the new node are redrawn and RaiseEvent095
        /// is raised. When the same node is set again, only InvalidateNode is called for it.
        /// </summary>
        private void SetHoverNode(TreeNode2 node)
        {
            if (node != this.hoverNode)
            {
                if (this.hoverNode != null)
                {
                    this.RedrawNode(this.hoverNode, false);
                }
                this.hoverNode = node;
                if (this.hoverNode != null)
                {
                    this.RedrawNode(this.hoverNode, false);
                }
                this.RaiseEvent095();
            }
            else if (this.hoverNode != null)
            {
                this.InvalidateNode(this.hoverNode, false);
            }
        }

        /// <summary>
        /// Stops the pending delay timer and disposes any popup. tooltipNode is cleared only when a
        /// popup existed, so a node waiting on the timer keeps its value.
        /// </summary>
        private void HideTooltip()
        {
            if (this.tooltipTimer.Enabled)
            {
                this.tooltipTimer.Stop();
            }
            // Only the popup created for hints is handled here; the timer-based tooltip path does
            // not create one.
            if (this.tooltip != null)
            {
                this.tooltip.Hide();
                this.tooltip.Dispose();
                this.tooltip = null;
                this.tooltipNode = null;
            }
        }

        /// <summary>
        /// Chooses between two displays for ContextNode. Explicit ToolTipText starts the delay
        /// timer. Otherwise a hint popup shows the full text when the node's display bounds extend
        /// past the viewport's left or right edge.
        /// </summary>
        private void ShowTooltip()
        {
            if (this.ShowNodeHints || this.ShowNodeTooltips)
            {
                Form form = base.FindForm();
                // A hint is shown only when the control has no form or its form contains the
                // focus.
                if ((form == null) || ((form != null) && form.ContainsFocus))
                {
                    TreeNode2 node = this.ContextNode;
                    if (node != null)
                    {
                        // A non-empty ToolTipText takes priority; the hint path is never used for
                        // such a node.
                        if ((this.ShowNodeTooltips && (node.ToolTipText != null)) && (node.ToolTipText.Length > 0))
                        {
                            this.tooltipTimer.Start();
                        }
                        else if ((this.ShowNodeHints && (node.Context != null)) && (node.Observer != null))
                        {
                            Rectangle rectangle = this.ToDisplayRectangle(node.Context.Bounds);
                            // Only horizontal overflow counts: a node cut off at the top or bottom
                            // gets no hint.
                            if ((rectangle.Left < this.viewport.Left) || (rectangle.Right > this.viewport.Right))
                            {
                                VisualStyle style;
                                // The popup's look follows GroupColorMode. Each plain and Flat
                                // pair shares one style, and any other mode falls back to Button2.
                                switch (this.GroupColorMode)
                                {
                                    case ContextMenuKind.MenuItem:
                                    case ContextMenuKind.MenuItemFlat:
                                        style = VisualStyle.MenuItem;
                                        break;

                                    case ContextMenuKind.Office2007Blue:
                                    case ContextMenuKind.Office2007BlueFlat:
                                        style = VisualStyle.Office2007Blue;
                                        break;

                                    case ContextMenuKind.Office2007Silver:
                                    case ContextMenuKind.Office2007SilverFlat:
                                        style = VisualStyle.Office2007Silver;
                                        break;

                                    case ContextMenuKind.Office2007Black:
                                    case ContextMenuKind.Office2007BlackFlat:
                                        style = VisualStyle.Office2007Black;
                                        break;

                                    default:
                                        style = VisualStyle.Button2;
                                        break;
                                }
                                this.tooltip = new ContextPopup(style, node.GetBaseFont());
                                Rectangle textBounds = node.Observer.GetTextBounds(this, node);
                                textBounds = this.ToDisplayRectangle(textBounds);
                                textBounds = this.RectangleToScreen(textBounds);
                                this.tooltip.ItemHeight = textBounds.Height;
                                this.tooltip.Caption = node.Text;
                                // The text bounds go through two conversions, first to display
                                // coordinates and then to screen coordinates. The popup is placed
                                // at the result, 3 pixels to the left, with its item height equal
                                // to the text height.
                                this.tooltip.ShowAt(new Point(textBounds.X - 3, textBounds.Y));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only in item mode: counts how many rows at the end of the tree fit in the client height.
        /// fullyVisibleCount uses the height that remains after a horizontal bar, and
        /// visibleItemCount uses the full height. Both are at least 1.
        /// </summary>
        private void ComputeVisibleCounts()
        {
            if (this.ScrollGranularity == ScrollUnit.Item)
            {
                int height = this.clientBounds.Size.Height;
                int heightWithHorizontalBar = height - SystemInformation.HorizontalScrollBarHeight;
                this.visibleItemCount = 0;
                this.fullyVisibleCount = 0;
                if (this.visibleNodes.Count > 0)
                {
                    Rectangle bounds = this.Nodes.Context.Bounds;
                    int bottom = bounds.Bottom;
                    // The walk runs backward from the last visible row and measures from each
                    // row's top to the bottom of the whole tree. Example: client height 100, a
                    // 17-pixel bar (83 left) and distances 22, 44, 66, 88, 110. Three rows fit
                    // both limits; 88 fits only the full height. The walk stops at 110, giving
                    // fullyVisibleCount 3 and visibleItemCount 4.
                    for (int i = this.visibleNodes.Count - 1; i >= 0; i--)
                    {
                        TreeNode2 node = this.visibleNodes[i] as TreeNode2;
                        int neededHeight = bottom - node.Context.Bounds.Top;
                        // The tree bottom includes the root indent and trailing spacing, so those
                        // count toward the needed height.
                        if (heightWithHorizontalBar >= neededHeight)
                        {
                            this.fullyVisibleCount++;
                            this.visibleItemCount++;
                        }
                        else
                        {
                            // The first row that does not fit even the full height ends the count;
                            // no row above it is considered.
                            if (height < neededHeight)
                            {
                                break;
                            }
                            this.visibleItemCount++;
                        }
                    }
                }
                // The floor of 1 keeps the scroll page size at one row even when no row fits.
                if (this.visibleItemCount == 0)
                {
                    this.visibleItemCount = 1;
                }
                if (this.fullyVisibleCount == 0)
                {
                    this.fullyVisibleCount = 1;
                }
            }
        }

        /// <summary>
        /// Turns BorderStyle into the drawing choice used by PaintBorder (useBorder3D with
        /// border3DStyle, or buttonBorderStyle) and into borderSize. UpdateClientBounds and the bar
        /// placement then use that size. None gives an empty border.
        /// </summary>
        private void ApplyBorderStyle(Graphics graphics)
        {
            if (this.BorderStyle == TreeBorderStyle.None)
            {
                this.borderSize = Size.Empty;
            }
            else
            {
                bool flag = true;
                switch (this.BorderStyle)
                {
                    case TreeBorderStyle.Adjust:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Adjust;
                        break;

                    case TreeBorderStyle.Bump:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Bump;
                        break;

                    case TreeBorderStyle.Etched:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Etched;
                        break;

                    case TreeBorderStyle.Flat:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Flat;
                        break;

                    case TreeBorderStyle.Raised:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Raised;
                        break;

                    case TreeBorderStyle.RaisedInner:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.RaisedInner;
                        break;

                    case TreeBorderStyle.RaisedOuter:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.RaisedOuter;
                        break;

                    case TreeBorderStyle.Sunken:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.Sunken;
                        break;

                    case TreeBorderStyle.SunkenInner:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.SunkenInner;
                        break;

                    case TreeBorderStyle.SunkenOuter:
                        this.useBorder3D = true;
                        this.border3DStyle = Border3DStyle.SunkenOuter;
                        break;

                    case TreeBorderStyle.Dashed:
                        this.useBorder3D = false;
                        this.buttonBorderStyle = ButtonBorderStyle.Dashed;
                        break;

                    case TreeBorderStyle.Dotted:
                        this.useBorder3D = false;
                        this.buttonBorderStyle = ButtonBorderStyle.Dotted;
                        break;

                    case TreeBorderStyle.Solid:
                        this.useBorder3D = false;
                        this.buttonBorderStyle = ButtonBorderStyle.Solid;
                        break;

                    // With themes on, the border thickness comes from the theme part: half its
                    // size plus one. A 4x4 part gives 3x3. flag is cleared so the system size
                    // below does not overwrite it. With themes off the border falls back to sunken
                    // 3D.
                    case TreeBorderStyle.Themed:
                        if (this.ThemesEnabled)
                        {
                            Size themePartSize = this.themeRenderer.GetThemePartSize(graphics, 1, 1, ThemeClass.TrueSize);
                            this.borderSize = new Size((themePartSize.Width / 2) + 1, (themePartSize.Height / 2) + 1);
                            flag = false;
                        }
                        else
                        {
                            this.useBorder3D = true;
                            this.border3DStyle = Border3DStyle.Sunken;
                        }
                        break;
                }
                // Every non-themed style takes its thickness from the system: the 3D border size
                // for 3D styles and the single-line size for dashed, dotted and solid.
                if (flag)
                {
                    if (this.useBorder3D)
                    {
                        this.borderSize = SystemInformation.Border3DSize;
                    }
                    else
                    {
                        this.borderSize = SystemInformation.BorderSize;
                    }
                }
            }
        }

        /// <summary>
        /// invalidatePending lets only the first of several requests call Invalidate while one is
        /// pending.
        /// </summary>
        private void RequestRepaint()
        {
            if (!this.invalidatePending)
            {
                this.invalidatePending = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Maps each NodeKind and its Pressed variant to the same VisualStyle; any other kind maps
        /// to Button2.
        /// </summary>
        private VisualStyle GetArrowKind(NodeKind kind)
        {
            switch (kind)
            {
                case NodeKind.Office2007Blue:
                case NodeKind.Office2007BluePressed:
                    return VisualStyle.Office2007Blue;

                case NodeKind.Office2007Silver:
                case NodeKind.Office2007SilverPressed:
                    return VisualStyle.Office2007Silver;

                case NodeKind.Office2007Black:
                case NodeKind.Office2007BlackPressed:
                    return VisualStyle.Office2007Black;

                case NodeKind.MenuItem:
                case NodeKind.MenuItemPressed:
                    return VisualStyle.MenuItem;
            }
            return VisualStyle.Button2;
        }

        /// <summary>
        /// Windows Forms designer hook for a property named RowHeight: the value is written out
        /// only when CustomFontHeight differs from the current Font's height.
        /// </summary>
        private bool ShouldSerializeRowHeight()
        {
            return (this.CustomFontHeight != this.Font.Height);
        }

        /// <summary>
        /// Designer hook for a property named TextFont: the value is written out unless GroupFont
        /// equals the menu font in regular style.
        /// </summary>
        private bool ShouldSerializeTextFont()
        {
            return !(this.GroupFont.Equals(new Font(SystemInformation.MenuFont, FontStyle.Regular)));
        }
    }
}
