/*
 * Keyboard, mouse, focus, resize, drag-and-drop and paint input for the tree control is routed to
 * per-node observers, node-collection observers and the node and group controllers, using state
 * shared across these handlers: the active node, the selection table, the hover point and the
 * pending drag node. Mouse-down records a drag candidate that mouse-move turns into a drag once
 * the pointer leaves the system drag rectangle, and mouse-up clears it. Drag-enter swaps the
 * selection for an empty table, which drag-leave or drop puts back. Inline label editing runs from
 * BeginNodeEdit to EndNodeEdit, and a key table maps node keys to nodes.
 */
using App.Ui.Controls;
using App.Ui.Styling;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace App.Ui.Controls
{
    internal partial class GroupTreeView : Control
    {
        /// <summary>
        /// Handles navigation keys for the tree and returns true when a key was used, so WinForms
        /// does not also run its own dialog navigation for it. Keys it does not use go to the base
        /// class, so Tab and other form keys still work.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool handled = false;
            // Only Shift and Control are stripped from the key. Alt stays in keyCode, so a chord
            // such as Alt+Up matches no branch below and goes to the base handler.
            Keys keyCode = keyData & ~(Keys.Shift | Keys.Control);
            bool shift = ((keyData & Keys.Shift) == Keys.Shift);
            bool control = ((keyData & Keys.Control) == Keys.Control);
            // Each navigation helper gets the Shift and Control flags so it can decide whether to
            // extend or toggle the selection. Its return value becomes the handled result.
            if (keyCode == Keys.Up)
            {
                handled = MoveToPreviousSibling(shift, control);
            }
            else if (keyCode == Keys.Down)
            {
                handled = MoveToNextSibling(shift, control);
            }
            else if (keyCode == Keys.Left)
            {
                handled = CollapseOrGoToParent(shift, control);
            }
            else if (keyCode == Keys.Right)
            {
                handled = ExpandOrGoToChild(shift, control);
            }
            else if (keyCode == Keys.Home)
            {
                handled = MoveToFirstNode(shift, control);
            }
            else if (keyCode == Keys.End)
            {
                handled = MoveToLastNode(shift, control);
            }
            else if (keyCode == Keys.PageUp)
            {
                handled = MovePageUp(shift, control);
            }
            else if (keyCode == Keys.PageDown)
            {
                handled = MovePageDown(shift, control);
            }
            else if (keyCode == Keys.Add)
            {
                // Numpad Add and Multiply both call the same expand helper. Subtract collapses the
                // current node.
                handled = ExpandCurrentNode();
            }
            else if (keyCode == Keys.Multiply)
            {
                handled = ExpandCurrentNode();
            }
            else if (keyCode == Keys.Subtract)
            {
                handled = CollapseCurrentNode();
            }
            // The base handler is only consulted when no branch above reported the key as handled.
            if (!handled)
            {
                handled = base.ProcessDialogKey(keyData);
            }
            return handled;
        }
        /// <summary>
        /// Each message goes through MessageFilterA, then MessageFilterB, then the base window
        /// procedure. The message is passed by ref, so an earlier filter can change what later ones
        /// and the base class see.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            MessageFilterA.WndProc(ref m);
            MessageFilterB.WndProc(ref m);
            base.WndProc(ref m);
        }
        /// <summary>
        /// Both controllers recompute their layout for the new size before the scroll bars are
        /// updated, because the scroll ranges depend on that layout.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            this.NodeController.HandleResize(this);
            this.GroupController.HandleResize(this);
            UpdateScrollBars();
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// Cached font height, the derived bold-italic font and the line height all depend on Font,
        /// so they are reset here. The layout is marked dirty so the next layout or paint pass
        /// measures again.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            ResetFontHeight();
            DisposeBoldItalicFont();
            ResetLineHeight();
            MarkLayoutDirty();
            base.OnFontChanged(e);
        }
        /// <summary>
        /// When no node is active yet, focus falls on the node returned by Nodes.GetLastNode. That
        /// node is selected if its observer allows selection, and otherwise it only becomes the
        /// active (focus-cursor) node. An empty tree leaves activeNode null.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (activeNode == null)
            {
                TreeViewNode node = this.Nodes.GetLastNode();
                if (node != null)
                {
                    if (node.Observer.IsSelectable(this, node))
                    {
                        SelectNode(node);
                    }
                    else
                    {
                        SetActiveNode(node);
                    }
                }
            }
            // Tracked nodes and focus visuals are refreshed on every focus gain, whether or not a
            // node was picked above.
            RefreshTrackedNodes();
            RefreshFocusState();
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus refreshes the same tracked-node and focus state as gaining it, so
            // focus-dependent drawing updates.
            RefreshTrackedNodes();
            RefreshFocusState();
            base.OnLostFocus(e);
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Nodes are drawn differently when the control is disabled, so all of them are
            // invalidated.
            this.InvalidateNodes();
            base.OnEnabledChanged(e);
        }
        /// <summary>
        /// Scrolls only when MouseWheelScrolls is set and the vertical scroll bar is both enabled
        /// and visible. Otherwise the wheel event only reaches the base class.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (MouseWheelScrolls && verticalScrollBar.Enabled && verticalScrollBar.Visible)
            {
                // Integer division truncates, so a wheel delta smaller in magnitude than
                // DefaultWidth gives zero notches and no scroll. A positive delta (wheel away from
                // the user) lowers Value, which scrolls up.
                int notches = (e.Delta / DefaultWidth);
                int value = (verticalScrollBar.Value - notches * WheelScrollAmount);
                // A WinForms scroll bar can only reach Maximum - LargeChange + 1 through user
                // interaction, so the value is clamped to that. For example, Maximum 100 and
                // LargeChange 10 give a highest value of 91.
                int maximum = (verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1);
                if (value > maximum)
                {
                    value = maximum;
                }
                if (value < verticalScrollBar.Minimum)
                {
                    value = verticalScrollBar.Minimum;
                }
                // Value is only assigned when it changes, so no redundant scroll event is raised.
                if (verticalScrollBar.Value != value)
                {
                    verticalScrollBar.Value = value;
                }
            }
            base.OnMouseWheel(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }
        /// <summary>
        /// Focus is taken first. The click is processed only if focus actually landed in this
        /// control or one of its children.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (ContainsFocus)
            {
                Point clientPoint = new Point(e.X, e.Y);
                // Any earlier drag candidate is discarded. A new one is recorded below only when a
                // node observer handles a left-button press.
                dragNode = null;
                dragStartPoint = Point.Empty;
                // HoverPoint holds the click in content coordinates (offset from the scrolled
                // client area). It is passed to the observers, and OnMouseUp reuses it.
                HoverPoint = OffsetFromClient(clientPoint);
                TreeViewNode node = GetNodeAtY(clientPoint.Y);
                bool handled = false;
                if (node != null && node.Observer != null)
                {
                    // The node's observer gets the press first. If it declines, the press bubbles
                    // to the observer of the node's owning collection, then to each ancestor
                    // collection in turn, until one handles it or the root collection is reached.
                    if (!node.Observer.MouseDown(this, node, e.Button, HoverPoint))
                    {
                        NodeCollection nodes = node.OwnerNodes;
                        while (true)
                        {
                            if (nodes.Observer != null && nodes.Observer.MouseDown(this, nodes, node, e.Button, HoverPoint))
                            {
                                handled = true;
                                break;
                            }
                            if (nodes.OwnerNode == null)
                            {
                                break;
                            }
                            nodes = nodes.OwnerNode.OwnerNodes;
                            // Only the first collection level receives the node that was hit.
                            // Ancestor collections receive null for the node argument.
                            node = null;
                        }
                    }
                    else
                    {
                        // A press handled by the node's own observer counts as handled. If it was
                        // a left-button press, it also becomes a drag candidate anchored at the
                        // click point.
                        handled = true;
                        if (e.Button == MouseButtons.Left)
                        {
                            dragNode = node;
                            dragStartPoint = clientPoint;
                        }
                    }
                }
                // A right click nobody handled shows the background context menu, but only when
                // OnNodesClearing returns true and a menu is assigned.
                if (!handled && e.Button == MouseButtons.Right && OnNodesClearing() && BackgroundContextMenu != null)
                {
                    BackgroundContextMenu.Show(this, clientPoint);
                }
            }
            base.OnMouseDown(e);
        }
        /// <summary>
        /// The drag candidate is always cleared on release, so a later move without a press cannot
        /// start a drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Point clientPoint = new Point(e.X, e.Y);
            dragNode = null;
            dragStartPoint = Point.Empty;
            TreeViewNode node = GetNodeAtY(clientPoint.Y);
            if (node != null && node.Observer != null)
            {
                // MouseUp gets the HoverPoint stored by the last down or move event. It is not
                // recomputed from this event's coordinates.
                node.Observer.MouseUp(this, node, e.Button, HoverPoint);
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Promotes a pending drag candidate to a real drag once the pointer moves far enough, then
        /// updates the hover row and the hover node.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point clientPoint = new Point(e.X, e.Y);
            bool dragStarted = false;
            if (dragNode != null)
            {
                // The rectangle starts with zero size at the press point and is inflated by
                // SystemInformation.DragSize on every side. For example, a DragSize of 4x4 and a
                // start of (100,50) give a rectangle from (96,46) of size 8x8. Contains excludes
                // the right and bottom edges, so moving to (104,50) starts the drag.
                Rectangle dragBounds = new Rectangle(dragStartPoint, Size.Empty);
                dragBounds.Inflate(SystemInformation.DragSize);
                if (!dragBounds.Contains(clientPoint))
                {
                    NodeDragArgs dragArgs = new NodeDragArgs(dragNode, DragDropEffects.All);
                    // The drag is announced through OnSelectionChanged with a NodeDragArgs. A
                    // handler can set Cancel to stop it, and DoDragDrop uses whatever Object and
                    // Effect the args hold after the call.
                    OnSelectionChanged(dragArgs);
                    if (!dragArgs.Cancel)
                    {
                        // Pending operations are ended before DoDragDrop, which runs a modal loop
                        // and returns only when the drag finishes.
                        EndPendingOperations();
                        dragStarted = true;
                        DoDragDrop(dragArgs.Object, dragArgs.Effect);
                    }
                    // The candidate is cleared whether the drag ran or was cancelled, so each
                    // press starts at most one drag.
                    dragNode = null;
                    dragStartPoint = Point.Empty;
                }
            }
            HoverPoint = OffsetFromClient(clientPoint);
            // Hover tracking runs only while the containing form has focus. Otherwise both hover
            // markers are cleared.
            Form form = FindForm();
            if (form != null && form.ContainsFocus)
            {
                SetHoverRow(GetNodeAtY(clientPoint.Y));
                // After a drag has just finished, the hover row is updated but the hover node is
                // not.
                if (!dragStarted)
                {
                    SetHoverNode(GetNodeAtPoint(clientPoint));
                }
            }
            else
            {
                SetHoverRow(null);
                SetHoverNode(null);
            }
            base.OnMouseMove(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control resets the hover point and clears both the hover row and the
            // hover node, so no stale hover highlight stays drawn.
            ResetHoverPoint();
            SetHoverRow(null);
            SetHoverNode(null);
            base.OnMouseLeave(e);
        }
        protected override void OnDoubleClick(EventArgs e)
        {
            // EventArgs carries no coordinates, so the cursor position is read from
            // Control.MousePosition and converted to client coordinates.
            Point clientPoint = PointToClient(Control.MousePosition);
            HoverPoint = OffsetFromClient(clientPoint);
            TreeViewNode node = GetNodeAtY(clientPoint.Y);
            if (node != null && node.Observer != null)
            {
                // Double-clicks use the same bubbling as OnMouseDown: the node observer first,
                // then each owning collection up to the root, with the node argument set to null
                // above the first level.
                if (!node.Observer.DoubleClick(this, node, HoverPoint))
                {
                    NodeCollection nodes = node.OwnerNodes;
                    while (true)
                    {
                        if (nodes.Observer != null && nodes.Observer.DoubleClick(this, nodes, node, HoverPoint) || nodes.OwnerNode == null)
                        {
                            break;
                        }
                        nodes = nodes.OwnerNode.OwnerNodes;
                        node = null;
                    }
                }
            }
            base.OnDoubleClick(e);
        }
        /// <summary>
        /// Entering a drag saves the current selection and replaces it with an empty table, so
        /// selection highlights are hidden while the drag is over the control. OnDragLeave or
        /// OnDragDrop restores it.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            this.savedSelection = this.selectedNodes;
            this.selectedNodes = new Hashtable();
            UpdateDragFeedback();
            Point clientPoint = PointToClient(new Point(drgevent.X, drgevent.Y));
            HoverPoint = this.OffsetFromClient(clientPoint);
            // Hits to the right of or below nodeArea are ignored, so the blank region outside the
            // node area counts as background.
            TreeViewNode node = NodeController.HitTest(this, clientPoint);
            if (clientPoint.X > nodeArea.Right)
            {
                node = null;
            }
            else if (clientPoint.Y > nodeArea.Bottom)
            {
                node = null;
            }
            // Effect is reset to None first, so a drop is refused unless the node observer or the
            // background handler sets an effect.
            drgevent.Effect = DragDropEffects.None;
            if (node != null && node.Observer != null)
            {
                node.Observer.DragEnter(this, node, drgevent);
                // The hover timer runs only while the drag is over a node with an observer.
                dragHoverTimer.Start();
            }
            else
            {
                OnBackgroundDragEnter(drgevent);
            }
            // dragTargetNode records which target, node or background, received DragEnter.
            // OnDragOver, OnDragLeave and OnDragDrop use it to send the matching leave, over or
            // drop call.
            this.dragTargetNode = node;
            // The effect chosen by the handler is kept in dragEffect for the drag feedback
            // drawing.
            dragEffect = drgevent.Effect;
            base.OnDragEnter(drgevent);
        }
        protected override void OnDragLeave(EventArgs e)
        {
            // The auto-scroll timer is stopped when the drag leaves. The hover timer only needs
            // stopping when a node was the target.
            dragScrollTimer.Stop();
            if (dragTargetNode != null)
            {
                dragHoverTimer.Stop();
                dragTargetNode.Observer.DragLeave(this, dragTargetNode);
                dragTargetNode = null;
            }
            else
            {
                OnBackgroundDragLeave(e);
            }
            // The selection saved in OnDragEnter is put back and the saved copy is released.
            this.selectedNodes = this.savedSelection;
            this.savedSelection = null;
            UpdateDragFeedback();
            base.OnDragLeave(e);
        }
        /// <summary>
        /// Re-hit-tests on every drag move. When the target is unchanged it forwards DragOver. When
        /// the target changes it sends DragLeave to the old target and DragEnter to the new one,
        /// where either side may be the background, and restarts the hover timer for a node target.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            Point clientPoint = PointToClient(new Point(drgevent.X, drgevent.Y));
            HoverPoint = this.OffsetFromClient(clientPoint);
            TreeViewNode node = NodeController.HitTest(this, clientPoint);
            if (clientPoint.X > nodeArea.Right)
            {
                node = null;
            }
            else if (clientPoint.Y > nodeArea.Bottom)
            {
                node = null;
            }
            drgevent.Effect = DragDropEffects.None;
            if (node == dragTargetNode)
            {
                if (dragTargetNode != null)
                {
                    dragTargetNode.Observer.DragOver(this, dragTargetNode, drgevent);
                }
                else
                {
                    OnBackgroundDragOver(drgevent);
                }
            }
            else
            {
                // Here the target changed and the old target was the background, so the new target
                // is a node: the background leaves and the node enters.
                if (dragTargetNode == null)
                {
                    OnBackgroundDragLeave(EventArgs.Empty);
                    node.Observer.DragEnter(this, node, drgevent);
                    dragHoverTimer.Start();
                }
                else if (node == null)
                {
                    dragHoverTimer.Stop();
                    dragTargetNode.Observer.DragLeave(this, dragTargetNode);
                    OnBackgroundDragEnter(drgevent);
                }
                else
                {
                    dragHoverTimer.Stop();
                    dragTargetNode.Observer.DragLeave(this, dragTargetNode);
                    node.Observer.DragEnter(this, node, drgevent);
                    dragHoverTimer.Start();
                }
                dragTargetNode = node;
            }
            // Auto-scroll zones are one DefaultItemHeight tall at the top and bottom of nodeArea.
            // For example, with Top 0, Bottom 200 and height 20, Y below 20 scrolls up, Y between
            // 181 and 199 scrolls down, and anything else stops the timer. The upward check has no
            // lower bound, but the downward one stops at nodeArea.Bottom.
            int scrollUpLimit = (nodeArea.Top + DefaultItemHeight);
            int scrollDownLimit = (nodeArea.Bottom - DefaultItemHeight);
            if (clientPoint.Y < scrollUpLimit)
            {
                // The direction flag is set before the timer is started.
                dragScrollUp = true;
                dragScrollTimer.Start();
            }
            else if (clientPoint.Y > scrollDownLimit && clientPoint.Y < nodeArea.Bottom)
            {
                dragScrollUp = false;
                dragScrollTimer.Start();
            }
            else
            {
                dragScrollTimer.Stop();
            }
            dragEffect = drgevent.Effect;
            UpdateDragFeedback();
            base.OnDragOver(drgevent);
        }
        /// <summary>
        /// The selection is restored before the drop handler runs, so the handler sees the
        /// selection from before the drag, not the empty table used during it.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            dragScrollTimer.Stop();
            this.selectedNodes = this.savedSelection;
            this.savedSelection = null;
            if (dragTargetNode != null)
            {
                dragHoverTimer.Stop();
                // The drop goes to whichever target OnDragEnter or OnDragOver last recorded, then
                // that target is cleared.
                dragTargetNode.Observer.DragDrop(this, dragTargetNode, drgevent);
                dragTargetNode = null;
            }
            else
            {
                OnBackgroundDragDrop(drgevent);
            }
            UpdateDragFeedback();
            base.OnDragDrop(drgevent);
        }
        /// <summary>
        /// Paints the control while holding the node collection's SyncRoot, so node changes made
        /// under the same lock cannot interleave with painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            lock (((ICollection)this.Nodes).SyncRoot)
            {
                e.Graphics.TextRenderingHint = TextRenderingHint;
                // Metrics are updated from this Graphics before anything is drawn, because layout
                // and hit-testing depend on them.
                UpdateMetrics(e.Graphics);
                PaintBackground(e);
                // Drawing is clipped to nodeArea, so nodes and groups never draw over the area
                // outside it.
                using (Region clip = new Region(nodeArea))
                {
                    e.Graphics.SetClip(clip, CombineMode.Intersect);
                    // The transform is shifted by the scroll offset, so the controllers draw in
                    // content coordinates. visibleArea is the node area in those same coordinates.
                    Point origin = OffsetToClient(Point.Empty);
                    visibleArea = OffsetFromClient(nodeArea);
                    e.Graphics.TranslateTransform(origin.X, origin.Y);
                    PaintContentBackground(e);
                    // Nodes are painted before groups, so group drawing lands on top of node
                    // drawing.
                    NodeController.Paint(this, e.Graphics, paintContext);
                    GroupController.Paint(this, e.Graphics, paintContext);
                    // The translation is undone before the clip region is disposed, leaving the
                    // Graphics transform as it was before the content drawing.
                    e.Graphics.TranslateTransform(-origin.X, -origin.Y);
                    // paintPending is cleared only after a full paint pass.
                    paintPending = false;
                }
            }
        }
        /// <summary>
        /// Each RaiseNodeEventNNN method raises its matching NodeEventNNN event with
        /// EventArgs.Empty when the event has subscribers, and does nothing when it has none. Being
        /// protected virtual, a derived control can override a raiser to add behavior or suppress
        /// the event.
        /// </summary>
        protected virtual void RaiseNodeEvent001()
        {
            if (NodeEvent001 != null)
            {
                NodeEvent001(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent002()
        {
            if (NodeEvent002 != null)
            {
                NodeEvent002(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent003()
        {
            if (NodeEvent003 != null)
            {
                NodeEvent003(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent004()
        {
            if (NodeEvent004 != null)
            {
                NodeEvent004(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent005()
        {
            if (NodeEvent005 != null)
            {
                NodeEvent005(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent006()
        {
            if (NodeEvent006 != null)
            {
                NodeEvent006(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent007()
        {
            if (NodeEvent007 != null)
            {
                NodeEvent007(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent008()
        {
            if (NodeEvent008 != null)
            {
                NodeEvent008(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent009()
        {
            if (NodeEvent009 != null)
            {
                NodeEvent009(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent010()
        {
            if (NodeEvent010 != null)
            {
                NodeEvent010(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent011()
        {
            if (NodeEvent011 != null)
            {
                NodeEvent011(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent012()
        {
            if (NodeEvent012 != null)
            {
                NodeEvent012(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent013()
        {
            if (NodeEvent013 != null)
            {
                NodeEvent013(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent014()
        {
            if (NodeEvent014 != null)
            {
                NodeEvent014(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent015()
        {
            if (NodeEvent015 != null)
            {
                NodeEvent015(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent016()
        {
            if (NodeEvent016 != null)
            {
                NodeEvent016(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent017()
        {
            if (NodeEvent017 != null)
            {
                NodeEvent017(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent018()
        {
            if (NodeEvent018 != null)
            {
                NodeEvent018(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent019()
        {
            if (NodeEvent019 != null)
            {
                NodeEvent019(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent020()
        {
            if (NodeEvent020 != null)
            {
                NodeEvent020(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent021()
        {
            if (NodeEvent021 != null)
            {
                NodeEvent021(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent022()
        {
            if (NodeEvent022 != null)
            {
                NodeEvent022(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent023()
        {
            if (NodeEvent023 != null)
            {
                NodeEvent023(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent024()
        {
            if (NodeEvent024 != null)
            {
                NodeEvent024(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent025()
        {
            if (NodeEvent025 != null)
            {
                NodeEvent025(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent026()
        {
            if (NodeEvent026 != null)
            {
                NodeEvent026(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent027()
        {
            if (NodeEvent027 != null)
            {
                NodeEvent027(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent028()
        {
            if (NodeEvent028 != null)
            {
                NodeEvent028(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent029()
        {
            if (NodeEvent029 != null)
            {
                NodeEvent029(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent030()
        {
            if (NodeEvent030 != null)
            {
                NodeEvent030(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent031()
        {
            if (NodeEvent031 != null)
            {
                NodeEvent031(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent032()
        {
            if (NodeEvent032 != null)
            {
                NodeEvent032(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent033()
        {
            if (NodeEvent033 != null)
            {
                NodeEvent033(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent034()
        {
            if (NodeEvent034 != null)
            {
                NodeEvent034(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent035()
        {
            if (NodeEvent035 != null)
            {
                NodeEvent035(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent036()
        {
            if (NodeEvent036 != null)
            {
                NodeEvent036(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent037()
        {
            if (NodeEvent037 != null)
            {
                NodeEvent037(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent038()
        {
            if (NodeEvent038 != null)
            {
                NodeEvent038(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent039()
        {
            if (NodeEvent039 != null)
            {
                NodeEvent039(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent040()
        {
            if (NodeEvent040 != null)
            {
                NodeEvent040(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent041()
        {
            if (NodeEvent041 != null)
            {
                NodeEvent041(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent042()
        {
            if (NodeEvent042 != null)
            {
                NodeEvent042(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent043()
        {
            if (NodeEvent043 != null)
            {
                NodeEvent043(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent044()
        {
            if (NodeEvent044 != null)
            {
                NodeEvent044(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent045()
        {
            if (NodeEvent045 != null)
            {
                NodeEvent045(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent046()
        {
            if (NodeEvent046 != null)
            {
                NodeEvent046(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent047()
        {
            if (NodeEvent047 != null)
            {
                NodeEvent047(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent048()
        {
            if (NodeEvent048 != null)
            {
                NodeEvent048(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent049()
        {
            if (NodeEvent049 != null)
            {
                NodeEvent049(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent050()
        {
            if (NodeEvent050 != null)
            {
                NodeEvent050(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent051()
        {
            if (NodeEvent051 != null)
            {
                NodeEvent051(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent052()
        {
            if (NodeEvent052 != null)
            {
                NodeEvent052(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent053()
        {
            if (NodeEvent053 != null)
            {
                NodeEvent053(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent054()
        {
            if (NodeEvent054 != null)
            {
                NodeEvent054(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent055()
        {
            if (NodeEvent055 != null)
            {
                NodeEvent055(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent056()
        {
            if (NodeEvent056 != null)
            {
                NodeEvent056(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent057()
        {
            if (NodeEvent057 != null)
            {
                NodeEvent057(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent058()
        {
            if (NodeEvent058 != null)
            {
                NodeEvent058(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent059()
        {
            if (NodeEvent059 != null)
            {
                NodeEvent059(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent060()
        {
            if (NodeEvent060 != null)
            {
                NodeEvent060(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent061()
        {
            if (NodeEvent061 != null)
            {
                NodeEvent061(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent062()
        {
            if (NodeEvent062 != null)
            {
                NodeEvent062(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent063()
        {
            if (NodeEvent063 != null)
            {
                NodeEvent063(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent064()
        {
            if (NodeEvent064 != null)
            {
                NodeEvent064(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent065()
        {
            if (NodeEvent065 != null)
            {
                NodeEvent065(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent066()
        {
            if (NodeEvent066 != null)
            {
                NodeEvent066(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent067()
        {
            if (NodeEvent067 != null)
            {
                NodeEvent067(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent068()
        {
            if (NodeEvent068 != null)
            {
                NodeEvent068(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent069()
        {
            if (NodeEvent069 != null)
            {
                NodeEvent069(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent070()
        {
            if (NodeEvent070 != null)
            {
                NodeEvent070(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent071()
        {
            if (NodeEvent071 != null)
            {
                NodeEvent071(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent072()
        {
            if (NodeEvent072 != null)
            {
                NodeEvent072(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent073()
        {
            if (NodeEvent073 != null)
            {
                NodeEvent073(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent074()
        {
            if (NodeEvent074 != null)
            {
                NodeEvent074(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent075()
        {
            if (NodeEvent075 != null)
            {
                NodeEvent075(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent076()
        {
            if (NodeEvent076 != null)
            {
                NodeEvent076(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent077()
        {
            if (NodeEvent077 != null)
            {
                NodeEvent077(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent078()
        {
            if (NodeEvent078 != null)
            {
                NodeEvent078(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent079()
        {
            if (NodeEvent079 != null)
            {
                NodeEvent079(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent080()
        {
            if (NodeEvent080 != null)
            {
                NodeEvent080(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent081()
        {
            if (NodeEvent081 != null)
            {
                NodeEvent081(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent082()
        {
            if (NodeEvent082 != null)
            {
                NodeEvent082(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent083()
        {
            if (NodeEvent083 != null)
            {
                NodeEvent083(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent084()
        {
            if (NodeEvent084 != null)
            {
                NodeEvent084(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent085()
        {
            if (NodeEvent085 != null)
            {
                NodeEvent085(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent086()
        {
            if (NodeEvent086 != null)
            {
                NodeEvent086(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent087()
        {
            if (NodeEvent087 != null)
            {
                NodeEvent087(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent088()
        {
            if (NodeEvent088 != null)
            {
                NodeEvent088(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent089()
        {
            if (NodeEvent089 != null)
            {
                NodeEvent089(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent090()
        {
            if (NodeEvent090 != null)
            {
                NodeEvent090(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent091()
        {
            if (NodeEvent091 != null)
            {
                NodeEvent091(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent092()
        {
            if (NodeEvent092 != null)
            {
                NodeEvent092(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent093()
        {
            if (NodeEvent093 != null)
            {
                NodeEvent093(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent094()
        {
            if (NodeEvent094 != null)
            {
                NodeEvent094(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent095()
        {
            if (NodeEvent095 != null)
            {
                NodeEvent095(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent096()
        {
            if (NodeEvent096 != null)
            {
                NodeEvent096(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent097()
        {
            if (NodeEvent097 != null)
            {
                NodeEvent097(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent098()
        {
            if (NodeEvent098 != null)
            {
                NodeEvent098(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent099()
        {
            if (NodeEvent099 != null)
            {
                NodeEvent099(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent100()
        {
            if (NodeEvent100 != null)
            {
                NodeEvent100(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent101()
        {
            if (NodeEvent101 != null)
            {
                NodeEvent101(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent102()
        {
            if (NodeEvent102 != null)
            {
                NodeEvent102(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent103()
        {
            if (NodeEvent103 != null)
            {
                NodeEvent103(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent104()
        {
            if (NodeEvent104 != null)
            {
                NodeEvent104(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent105()
        {
            if (NodeEvent105 != null)
            {
                NodeEvent105(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent106()
        {
            if (NodeEvent106 != null)
            {
                NodeEvent106(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent107()
        {
            if (NodeEvent107 != null)
            {
                NodeEvent107(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent108()
        {
            if (NodeEvent108 != null)
            {
                NodeEvent108(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent109()
        {
            if (NodeEvent109 != null)
            {
                NodeEvent109(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent110()
        {
            if (NodeEvent110 != null)
            {
                NodeEvent110(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent111()
        {
            if (NodeEvent111 != null)
            {
                NodeEvent111(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent112()
        {
            if (NodeEvent112 != null)
            {
                NodeEvent112(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent113()
        {
            if (NodeEvent113 != null)
            {
                NodeEvent113(this, EventArgs.Empty);
            }
        }
        protected virtual void RaiseNodeEvent114()
        {
            if (NodeEvent114 != null)
            {
                NodeEvent114(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Hands the newly created editor TextBox to TextEditing subscribers wrapped in a
        /// TextEditArgs. BeginNodeEdit calls this after the editor is added to Controls and before
        /// it takes focus, so subscribers can adjust the editor first.
        /// </summary>
        protected virtual void RaiseTextEditing(TextBox textBox)
        {
            if (TextEditing != null)
            {
                TextEditing(this, new TextEditArgs(textBox));
            }
        }
        /// <summary>
        /// Stopping the timer before starting it restarts the countdown, so only the most recently
        /// scheduled node remains pending.
        /// </summary>
        internal void ScheduleNodeHover(TreeViewNode node)
        {
            hoverTimer.Stop();
            pendingHoverNode = node;
            hoverTimer.Start();
        }
        /// <summary>
        /// Stops the hover countdown and forgets the pending node.
        /// </summary>
        internal void CancelNodeHover()
        {
            hoverTimer.Stop();
            pendingHoverNode = null;
        }
        /// <summary>
        /// Starts inline editing of a node's label. The call is ignored while another edit is
        /// active, and OnBeforeLabelEdit can veto the edit or change the starting text through the
        /// ref argument.
        /// </summary>
        internal void BeginNodeEdit(TreeViewNode node, Rectangle bounds)
        {
            if (this.editedNode == null)
            {
                string text = node.Text;
                if (OnBeforeLabelEdit(node, ref text))
                {
                    // Pending operations are ended before the editor is created, so they cannot
                    // run while the edit is in progress.
                    EndPendingOperations();
                    editedNode = node;
                    editor = new TextBox();
                    editor.BorderStyle = BorderStyle.FixedSingle;
                    // The editor uses the font the node's observer reports, so the edited text
                    // matches the drawn label.
                    editor.Font = this.editedNode.Observer.GetFont(this, node);
                    editor.Text = text;
                    // bounds arrives in content coordinates. It is converted to client
                    // coordinates, and its width is trimmed so the editor does not extend past
                    // contentBounds on the right.
                    bounds = OffsetToClient(bounds);
                    if (bounds.Right > this.contentBounds.Right)
                    {
                        bounds.Width -= (bounds.Right - this.contentBounds.Right);
                    }
                    editor.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    // A TextBox can settle on a height that differs from bounds.Height, so it is
                    // centred vertically on the row. For example, a 16-pixel row and a 22-pixel
                    // editor give an offset of 3, which moves the editor up by 3.
                    if (editor.Height != bounds.Height)
                    {
                        int offset = ((editor.Height - bounds.Height) / 2);
                        editor.Top -= offset;
                    }
                    // Key, focus-loss and text-change handlers are attached here and detached by
                    // EndNodeEdit.
                    editor.KeyDown += new KeyEventHandler(OnEditorKeyDown);
                    editor.LostFocus += new EventHandler(OnEditorLeave);
                    editor.TextChanged += new EventHandler(OnEditorTextChanged);
                    Controls.Add(editor);
                    RaiseTextEditing(editor);
                    editor.Focus();
                }
            }
        }
        /// <summary>
        /// Ends the active edit. The editor text is read before anything is torn down, and it is
        /// committed to the node only when cancel is false and OnAfterLabelEdit accepts it,
        /// possibly after changing it through the ref argument. Requires that an edit is active,
        /// because editor is dereferenced immediately.
        /// </summary>
        internal void EndNodeEdit(bool cancel)
        {
            string text = editor.Text;
            // Removing new delegate instances works because delegate equality compares target and
            // method, so these calls undo the subscriptions made in BeginNodeEdit.
            editor.TextChanged -= new EventHandler(OnEditorTextChanged);
            editor.LostFocus -= new EventHandler(OnEditorLeave);
            editor.KeyDown -= new KeyEventHandler(OnEditorKeyDown);
            Controls.Remove(editor);
            TreeViewNode node = editedNode;
            // editedNode is cleared before OnAfterLabelEdit runs, so the control no longer counts
            // as editing while that handler executes.
            editedNode = null;
            if (!cancel && OnAfterLabelEdit(node, ref text))
            {
                node.Text = text;
            }
        }
        /// <summary>
        /// Indexes a node by its Key. Null keys are not indexed, and when a key is already present
        /// the existing entry is kept and this node is not added.
        /// </summary>
        internal void RegisterNodeKey(TreeViewNode node)
        {
            if (node.Key != null && !nodesByKey.Contains(node.Key))
            {
                nodesByKey.Add(node.Key, node);
            }
        }
        /// <summary>
        /// The entry is removed by key alone, so it is removed whichever node the key currently
        /// maps to.
        /// </summary>
        internal void UnregisterNodeKey(TreeViewNode node)
        {
            if (node.Key != null && nodesByKey.Contains(node.Key))
            {
                nodesByKey.Remove(node.Key);
            }
        }
        /// <summary>
        /// Moves a node's index entry from oldKey to newKey. If newKey already belongs to another
        /// node, that entry is kept and this node ends up with no entry.
        /// </summary>
        internal void ChangeNodeKey(TreeViewNode node, object oldKey, object newKey)
        {
            if (oldKey != null && this.nodesByKey.Contains(oldKey))
            {
                this.nodesByKey.Remove(oldKey);
            }
            if (newKey != null && !this.nodesByKey.Contains(newKey))
            {
                this.nodesByKey.Add(newKey, node);
            }
        }
        /// <summary>
        /// Changing the active node invalidates both the old and the new node so each is repainted,
        /// and scrolls the new node into view. Setting the same node again does nothing, and null
        /// only clears the old one.
        /// </summary>
        internal void SetActiveNode(TreeViewNode node)
        {
            if (activeNode != node)
            {
                if (activeNode != null)
                {
                    InvalidateNode(activeNode);
                }
                activeNode = node;
                if (activeNode != null)
                {
                    InvalidateNode(node);
                    ScrollIntoView(node);
                }
            }
        }
        /// <summary>
        /// Checks membership in the current selection table. During a drag that table is the empty
        /// one set in OnDragEnter, so every node reports false until the drag leaves or drops.
        /// </summary>
        internal bool ContainsNode(TreeViewNode node)
        {
            return selectedNodes.ContainsKey(node);
        }
        /// <summary>
        /// Uses ClickDefaults to decide whether a plain action extends or toggles the selection.
        /// </summary>
        internal void ApplyNodeAction(TreeViewNode node)
        {
            this.ApplyNodeAction(node, ClickDefaults.ExtendSelection, ClickDefaults.ToggleSelection);
        }
        /// <summary>
        /// The selection mode decides what a click does. None only moves the active node, and
        /// Single always selects the node on its own.
        /// </summary>
        internal void ApplyNodeAction(TreeViewNode node, bool extend, bool toggle)
        {
            switch (SelectionMode)
            {
            // Modes other than the three listed leave the selection and the active node unchanged.
            default:
                return;

            case (App.Ui.Controls.ClickMode.None):
                SetActiveNode(node);
                return;

            case (App.Ui.Controls.ClickMode.Single):
                SelectNode(node);
                return;

            case (App.Ui.Controls.ClickMode.Multiple):
                // In Multiple mode, toggle wins over extend. For example, with both flags true the
                // node is toggled and the selection is not extended.
                if (toggle)
                {
                    ToggleNodeSelection(node);
                    return;
                }
                if (extend)
                {
                    ExtendSelectionTo(node);
                    return;
                }
                // With neither flag set in Multiple mode, the node is selected through SelectNode,
                // the same call Single mode uses.
                SelectNode(node);
                return;
            }
        }
    }
}
