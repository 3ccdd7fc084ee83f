/*
 * Handles mouse, double-click and drag-and-drop input for a tree control, paints it, raises its
 * many change notifications, runs in-place label editing, keeps a key lookup and a selection
 * table, and lazily creates the pens, brushes and fonts used to draw. A mouse move turns a pending
 * drag node (dragTabState, with its start point dragOffset) into a real drag once the pointer
 * leaves the system drag rectangle. During an incoming drag, dropTabState holds the node under the
 * pointer, and enter, over, leave and drop are routed to that node's Tree object, or to
 * control-level Raise methods when no node is hit. OnDragEnter moves the checkedNodes table into
 * viewControllerMap and installs an empty one; OnDragLeave or OnDragDrop puts it back. Painting
 * runs under a lock on the Nodes collection's SyncRoot.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ui.Controls
{
	internal partial class NodeTree : System.Windows.Forms.Control
	{
		/// <summary>
		/// Called when the mouse moves over this control.
		/// </summary>
		protected override void OnMouseMove(
			System.Windows.Forms.MouseEventArgs e)
		{
			// Client coordinates of the pointer, taken straight from the event arguments.
			Point	mouseLocation =
				new Point(e.X, e.Y);
			// Set only when DoDragDrop is started in this call, so the tooltip is not re-shown for
			// the node under the pointer right after a drag.
			bool	dragStarting = false;

			// A non-null dragTabState means a node is waiting to be dragged; the drag starts only
			// once the pointer leaves the tolerance box around dragOffset.
			if (dragTabState != null)
			{
				// A zero-size rectangle at dragOffset, inflated by DragSize on every side. For
				// example, with a 4x4 DragSize and a dragOffset of (100,50) the box is (96,46)
				// with size 8x8; Contains excludes the right and bottom edges, so x = 104 already
				// starts the drag.
				Rectangle	dragRectangle = new Rectangle(
					dragOffset, Size.Empty);
				dragRectangle.Inflate(SystemInformation.DragSize);

				if (!dragRectangle.Contains(mouseLocation))
				{
					// The node action is raised with every effect allowed. Handlers can set
					// Cancel, or replace the Object and Effect that are then passed to DoDragDrop.
					NodeDragEventArgs	tvndea =
						new NodeDragEventArgs(
							dragTabState,
							System.Windows.Forms.DragDropEffects.All);
					RaiseNodeAction(tvndea);

					if (!tvndea.Cancel)
					{
						// DoDragDrop in Windows Forms blocks until the drag ends, so the tooltip
						// is hidden first rather than left showing for the whole drag.
						HideTooltip();
						dragStarting = true;
						DoDragDrop(
							tvndea.Object,
							tvndea.Effect);
					}

					// The pending drag is cleared whether the drag was cancelled or performed. A
					// cancelled drag is therefore not offered again on the next move; dragTabState
					// has to be set again first.
					dragTabState = null;
					dragOffset = Point.Empty;
				}
			}

			// DragOrigin follows the pointer on every move, converted with ToClient, whether or
			// not a drag is pending.
			DragOrigin =
				ToClient(mouseLocation);

			// Hot item and tooltip are tracked only while the owning form holds focus. With no
			// form (FindForm returns null) or an inactive form, both are cleared.
			Form	form = FindForm();
			if ((form != null) && form.ContainsFocus)
			{
				// The hot item is chosen by row (Y only), while the tooltip item is found with the
				// full point through NodeAt.
				SetHotItem(NodeAtRow(mouseLocation.Y));
				if (!dragStarting)
				{
					SetTooltipItem(NodeAt(mouseLocation));
				}
			}
			else
			{
				SetHotItem(null);
				SetTooltipItem(null);
			}


			base.OnMouseMove (e);
		}

		/// <summary>
		/// Called when the mouse is outside this control.
		/// </summary>
		protected override void OnMouseLeave(System.EventArgs e)
		{
			// ResetHoverPoint sets DragOrigin to (-1,-1), so no position inside the control is
			// kept after the pointer leaves.
			ResetHoverPoint();

			SetHotItem(null);
			SetTooltipItem(null);

			base.OnMouseLeave (e);
		}

		/// <summary>
		/// Call when we double click with the left mouse button.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			// Double-click arguments carry no position, so the cursor position is read from
			// Control.MousePosition and converted to client coordinates.
			Point	mouseLocation = PointToClient(Control.MousePosition);
			DragOrigin =
				ToClient(mouseLocation);

			TreeNode2	mouseDownNode = NodeAtRow(mouseLocation.Y);
			if (mouseDownNode != null)
			{
				// If the node's Tree is null, or its DefaultAction returns true, nothing more
				// happens. Otherwise the walk goes up the hierarchy and offers the action to each
				// sibling collection's Tree until one returns true or a collection with no
				// ParentNode is reached. The clicked node is passed only at the first level. For a
				// node two levels deep that nobody handles, the calls go to its own collection
				// with the node, then to the parent's collection with null, then to the root
				// collection with null.
				if ( (mouseDownNode.Tree != null) &&
					!mouseDownNode.Tree.DefaultAction(this, mouseDownNode, DragOrigin) )
				{
					NodeCollection	node = mouseDownNode.Siblings;
					while (true)
					{
						if ( (node.Tree != null) &&
							node.Tree.DefaultAction(this, node, mouseDownNode, DragOrigin) )
						{
							break;
						}

						if (node.ParentNode == null)
						{
							break;
						}

						node = node.ParentNode.Siblings;
						// From the second level up, the node argument is null, so ancestor
						// handlers see only the collection and DragOrigin.
						mouseDownNode = null;
					}
				}
			}

			base.OnDoubleClick (e);
		}

		/// <summary>
		/// Called when this control received a DragEnter notification.
		/// </summary>
		protected override void OnDragEnter(
			System.Windows.Forms.DragEventArgs drgevent)
		{
			// The current selection table is parked in viewControllerMap and replaced by an empty
			// one. While the drag is over the control, IsSelected reports no node as selected.
			// OnDragLeave and OnDragDrop put the parked table back.
			viewControllerMap = checkedNodes;
			checkedNodes = new Hashtable();
			MarkContentDirty();

			// Drag event coordinates are in screen space, so they are converted to client
			// coordinates before hit-testing.
			Point	controlLocation = PointToClient(
				new Point(drgevent.X, drgevent.Y));
			DragOrigin = ToClient(controlLocation);

			TreeNode2	currentNode = ItemRenderer.GetNodeAt(this, controlLocation);

			// A hit right of closeBounds.Right or below closeBounds.Bottom counts as no node; only
			// the right and bottom edges are checked here.
			if (controlLocation.X > closeBounds.Right)
			{
				currentNode = null;
			}
			else if (controlLocation.Y > closeBounds.Bottom)
			{
				currentNode = null;
			}

			// The effect starts as None, so the drop is refused unless the node's Tree or a
			// DragEnter handler sets another effect.
			drgevent.Effect = System.Windows.Forms.DragDropEffects.None;

			// A node with a Tree gets the DragEnter and the expand timer starts. Otherwise the
			// control-level RaiseDragEnter gets the event.
			if ( (currentNode != null) &&
				(currentNode.Tree != null) )
			{
				currentNode.Tree.DragEnter(
					this, currentNode, drgevent);
				expandTimer.Start();
			}
			else
			{
				RaiseDragEnter(drgevent);
			}

			// The hit node and the effect chosen are remembered for the later OnDragOver,
			// OnDragLeave and OnDragDrop calls.
			dropTabState = currentNode;
			dragEffect = drgevent.Effect;

			base.OnDragEnter (drgevent);
		}

		/// <summary>
		/// Called when this control received a DragLeave notification.
		/// </summary>
		protected override void OnDragLeave(
			System.EventArgs e)
		{
			// Auto-scroll is stopped first because the pointer is no longer over the scroll bands.
			autoScrollTimer.Stop();
			// With a node under the drag, its expand timer is stopped and its Tree is told the
			// drag left; otherwise RaiseSelectionChanged is called with the same arguments.
			if (dropTabState != null)
			{
				expandTimer.Stop();
				dropTabState.Tree.DragLeave(
					this, dropTabState);
				dropTabState = null;
			}
			else
			{
				RaiseSelectionChanged(e);
			}

			// Restores the selection table parked by OnDragEnter and drops the reference to it.
			checkedNodes = viewControllerMap;
			viewControllerMap = null;

			MarkContentDirty();

			base.OnDragLeave (e);
		}

		/// <summary>
		/// Called when the object dragged over this control changed.
		/// </summary>
		protected override void OnDragOver(
			System.Windows.Forms.DragEventArgs drgevent)
		{
			// Hit-testing is the same as in OnDragEnter: screen to client, then points right of or
			// below closeBounds count as no node.
			Point	controlLocation = PointToClient(
				new Point(drgevent.X, drgevent.Y));
			DragOrigin = ToClient(controlLocation);

			TreeNode2	currentNode = ItemRenderer.GetNodeAt(this, controlLocation);

			if (controlLocation.X > closeBounds.Right)
			{
				currentNode = null;
			}
			else if (controlLocation.Y > closeBounds.Bottom)
			{
				currentNode = null;
			}

			drgevent.Effect = System.Windows.Forms.DragDropEffects.None;

			// There are four cases. If the target is unchanged, DragOver goes to the node's Tree,
			// or RaiseDragLeave is called when there is no node. From no node to a node:
			// RaiseSelectionChanged, DragEnter on the new node and the expand timer starts. From a
			// node to no node: the timer stops, the old node gets DragLeave, then RaiseDragEnter.
			// From one node to another: leave the old, enter the new, and restart the timer.
			if (currentNode == dropTabState)
			{
				if (dropTabState != null)
				{
					dropTabState.Tree.DragOver(
						this, dropTabState, drgevent);
				}
				else
				{
					RaiseDragLeave(drgevent);
				}
			}
			else
			{
				// Here dropTabState is null and differs from currentNode, so currentNode is
				// non-null in this branch.
				if (dropTabState == null)
				{
					RaiseSelectionChanged(EventArgs.Empty);
					currentNode.Tree.DragEnter(
						this, currentNode, drgevent);
					expandTimer.Start();
				}
				else if (currentNode == null)
				{
					expandTimer.Stop();
					dropTabState.Tree.DragLeave(
						this, dropTabState);
					RaiseDragEnter(drgevent);
				}
				else
				{
					expandTimer.Stop();
					dropTabState.Tree.DragLeave(
						this, dropTabState);
					currentNode.Tree.DragEnter(
						this, currentNode, drgevent);
					// Stopping and then starting a Windows Forms timer restarts its interval, so
					// the expand countdown begins again for each new node.
					expandTimer.Start();
				}

				dropTabState = currentNode;
			}

			// Two auto-scroll bands of autoScrollRange pixels each. With Top 0, Bottom 200 and a
			// range of 10, y < 10 is the top band and 190 < y < 200 the bottom band. The top test
			// has no lower bound, so points above closeBounds.Top also count.
			int	topSelectIfLowerThan =
				closeBounds.Top + autoScrollRange;
			int	bottomSelectIfLowerThan =
				closeBounds.Bottom - autoScrollRange;

			if (controlLocation.Y < topSelectIfLowerThan)
			{
				// isDropIndicatorShown records which band was hit: true for the top band, false
				// for the bottom one.
				isDropIndicatorShown = true;
				autoScrollTimer.Start();
			}
			else if ( (controlLocation.Y > bottomSelectIfLowerThan) &&
				(controlLocation.Y < closeBounds.Bottom))
			{
				isDropIndicatorShown = false;
				autoScrollTimer.Start();
			}
			else
			{
				autoScrollTimer.Stop();
			}

			// The effect is recorded after the node's Tree or a handler has had a chance to change
			// it, then a repaint is requested.
			dragEffect = drgevent.Effect;

			MarkContentDirty();

			base.OnDragOver (drgevent);
		}

		/// <summary>
		/// Called when this control received a DragDrop notification.
		/// </summary>
		protected override void OnDragDrop(
			System.Windows.Forms.DragEventArgs drgevent)
		{
			// The drop ends the drag session, so auto-scroll stops and the selection table parked
			// at DragEnter is restored before the drop is delivered.
			autoScrollTimer.Stop();
			checkedNodes = viewControllerMap;
			viewControllerMap = null;

			// With a node under the pointer, the drop goes to its Tree's DragDrop; otherwise
			// RaiseDragOver is called with the drop arguments.
			if (dropTabState != null)
			{
				expandTimer.Stop();
				dropTabState.Tree.DragDrop(
					this, dropTabState, drgevent);
				dropTabState = null;
			}
			else
			{
				RaiseDragOver(drgevent);
			}

			MarkContentDirty();

			base.OnDragDrop (drgevent);
		}

		/// <summary>
		/// Called when the visual representation need to be rendered.
		/// </summary>
		protected override void OnPaint(
			System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaint (pe);

			// Painting runs under the same SyncRoot lock that other code can take on the node
			// collection, so the nodes cannot change through that lock during a paint.
			lock (((ICollection)this.Nodes).SyncRoot)
			{
				pe.Graphics.TextRenderingHint = TextRenderingHint;

				// Items and border are drawn before the clip is set, so they are not limited to
				// closeBounds.
				PaintItems(pe.Graphics);
				PaintBorder(pe);

				using (Region	viewPortRegion = new Region(closeBounds))
				{
					// Intersecting with closeBounds keeps the foreground and node rendering inside
					// the view area.
					pe.Graphics.SetClip(
						viewPortRegion, CombineMode.Intersect);

					// ToContent of the origin gives the offset between client and content space.
					// The graphics is translated by it so renderers draw in content coordinates,
					// then translated back by the same amount.
					Point	renderLocation =
						ToContent(Point.Empty);

					// dirtyRegion is reset to closeBounds converted with ToClient on each paint.
					dirtyRegion = ToClient(
						closeBounds);

					pe.Graphics.TranslateTransform(
						renderLocation.X, renderLocation.Y);
					PaintForeground(pe);
					// Both renderers receive the same visibleNodes list; ItemPainterSet runs
					// second, so it draws on top of ItemRenderer's output.
					ItemRenderer.RenderSubNodes(
						this, pe.Graphics, visibleNodes);
					ItemPainterSet.RenderSubNodes(
						this, pe.Graphics, visibleNodes);
					pe.Graphics.TranslateTransform(
						-renderLocation.X, -renderLocation.Y);

					// Cleared only after the whole paint has finished inside the lock.
					invalidated = false;
				}
			}
		}

		/// <summary>
		/// Each parameterless On method from here to OnPropertyNotify22 follows one pattern: if its
		/// delegate field has subscribers, it is invoked with this control and EventArgs.Empty;
		/// with no subscribers it does nothing. Derived classes can override these to react before
		/// or instead of the event.
		/// </summary>
		protected virtual void OnViewportChanged()
		{
			if (viewportChangedHandler != null)
			{
				viewportChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify24()
		{
			if (propertyChangedHandler24 != null)
			{
				propertyChangedHandler24(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify25()
		{
			if (propertyChangedHandler25 != null)
			{
				propertyChangedHandler25(this, EventArgs.Empty);
			}
		}

		protected virtual void OnAnimationChanged()
		{
			if (animationChangedHandler != null)
			{
				animationChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewAdded()
		{
			if (viewAddedHandler != null)
			{
				viewAddedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewRemoved()
		{
			if (viewRemovedHandler != null)
			{
				viewRemovedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewSelected()
		{
			if (viewSelectedHandler != null)
			{
				viewSelectedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewRenamed()
		{
			if (viewRenamedHandler != null)
			{
				viewRenamedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewMoved()
		{
			if (viewMovedHandler != null)
			{
				viewMovedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewClosing()
		{
			if (viewClosingHandler != null)
			{
				viewClosingHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabDropped()
		{
			if (tabDroppedHandler != null)
			{
				tabDroppedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabsScrolled()
		{
			if (tabsScrolledHandler != null)
			{
				tabsScrolledHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewClosed()
		{
			if (viewClosedHandler != null)
			{
				viewClosedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabClicked()
		{
			if (tabClickedHandler != null)
			{
				tabClickedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabDoubleClicked()
		{
			if (tabDoubleClickedHandler != null)
			{
				tabDoubleClickedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabDragged()
		{
			if (tabDraggedHandler != null)
			{
				tabDraggedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnThemeApplied()
		{
			if (themeAppliedHandler != null)
			{
				themeAppliedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnLayoutChanged()
		{
			if (layoutChangedHandler != null)
			{
				layoutChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnToolTipShown()
		{
			if (toolTipShownHandler != null)
			{
				toolTipShownHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSelectionChanged()
		{
			if (selectionChangedHandler != null)
			{
				selectionChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTreeFontChanged()
		{
			if (fontChangedHandler != null)
			{
				fontChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnColorsChanged()
		{
			if (colorsChangedHandler != null)
			{
				colorsChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnScrollPositionChanged()
		{
			if (scrollPositionChangedHandler != null)
			{
				scrollPositionChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnHeaderStyleChanged()
		{
			if (headerStyleChangedHandler != null)
			{
				headerStyleChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged01()
		{
			if (propertyChanged01 != null)
			{
				propertyChanged01(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged02()
		{
			if (propertyChanged02 != null)
			{
				propertyChanged02(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged03()
		{
			if (propertyChanged03 != null)
			{
				propertyChanged03(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged04()
		{
			if (propertyChanged04 != null)
			{
				propertyChanged04(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged05()
		{
			if (propertyChanged05 != null)
			{
				propertyChanged05(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged06()
		{
			if (propertyChanged06 != null)
			{
				propertyChanged06(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged07()
		{
			if (propertyChanged07 != null)
			{
				propertyChanged07(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDirtyStateChanged()
		{
			if (dirtyStateChangedHandler != null)
			{
				dirtyStateChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify15()
		{
			if (propertyChangedHandler15 != null)
			{
				propertyChangedHandler15(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify16()
		{
			if (propertyChangedHandler16 != null)
			{
				propertyChangedHandler16(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify17()
		{
			if (propertyChangedHandler17 != null)
			{
				propertyChangedHandler17(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify18()
		{
			if (propertyChangedHandler18 != null)
			{
				propertyChangedHandler18(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged09()
		{
			if (propertyChanged09 != null)
			{
				propertyChanged09(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged10()
		{
			if (propertyChanged10 != null)
			{
				propertyChanged10(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged24()
		{
			if (propertyChanged24 != null)
			{
				propertyChanged24(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged25()
		{
			if (propertyChanged25 != null)
			{
				propertyChanged25(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged26()
		{
			if (propertyChanged26 != null)
			{
				propertyChanged26(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged27()
		{
			if (propertyChanged27 != null)
			{
				propertyChanged27(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged23()
		{
			if (propertyChanged23 != null)
			{
				propertyChanged23(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged28()
		{
			if (propertyChanged28 != null)
			{
				propertyChanged28(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged29()
		{
			if (propertyChanged29 != null)
			{
				propertyChanged29(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged30()
		{
			if (propertyChanged30 != null)
			{
				propertyChanged30(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged11()
		{
			if (propertyChanged11 != null)
			{
				propertyChanged11(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged12()
		{
			if (propertyChanged12 != null)
			{
				propertyChanged12(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged13()
		{
			if (propertyChanged13 != null)
			{
				propertyChanged13(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged14()
		{
			if (propertyChanged14 != null)
			{
				propertyChanged14(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged15()
		{
			if (propertyChanged15 != null)
			{
				propertyChanged15(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged16()
		{
			if (propertyChanged16 != null)
			{
				propertyChanged16(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged17()
		{
			if (propertyChanged17 != null)
			{
				propertyChanged17(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged18()
		{
			if (propertyChanged18 != null)
			{
				propertyChanged18(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged19()
		{
			if (propertyChanged19 != null)
			{
				propertyChanged19(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged20()
		{
			if (propertyChanged20 != null)
			{
				propertyChanged20(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged21()
		{
			if (propertyChanged21 != null)
			{
				propertyChanged21(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged22()
		{
			if (propertyChanged22 != null)
			{
				propertyChanged22(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged31()
		{
			if (propertyChanged31 != null)
			{
				propertyChanged31(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged37()
		{
			if (propertyChanged37 != null)
			{
				propertyChanged37(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify01()
		{
			if (propertyChangedHandler01 != null)
			{
				propertyChangedHandler01(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify02()
		{
			if (propertyChangedHandler02 != null)
			{
				propertyChangedHandler02(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the same delegate, propertyChangedHandler02, as OnPropertyNotify02 does.
		/// </summary>
		protected virtual void OnPropertyNotify02Secondary()
		{
			if (propertyChangedHandler02 != null)
			{
				propertyChangedHandler02(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify04()
		{
			if (propertyChangedHandler04 != null)
			{
				propertyChangedHandler04(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify05()
		{
			if (propertyChangedHandler05 != null)
			{
				propertyChangedHandler05(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify03()
		{
			if (propertyChangedHandler03 != null)
			{
				propertyChangedHandler03(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify06()
		{
			if (propertyChangedHandler06 != null)
			{
				propertyChangedHandler06(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify07()
		{
			if (propertyChangedHandler07 != null)
			{
				propertyChangedHandler07(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify08()
		{
			if (propertyChangedHandler08 != null)
			{
				propertyChangedHandler08(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify09()
		{
			if (propertyChangedHandler09 != null)
			{
				propertyChangedHandler09(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify10()
		{
			if (propertyChangedHandler10 != null)
			{
				propertyChangedHandler10(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify12()
		{
			if (propertyChangedHandler12 != null)
			{
				propertyChangedHandler12(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify11()
		{
			if (propertyChangedHandler11 != null)
			{
				propertyChangedHandler11(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged32()
		{
			if (propertyChanged32 != null)
			{
				propertyChanged32(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged08()
		{
			if (propertyChanged08 != null)
			{
				propertyChanged08(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged35()
		{
			if (propertyChanged35 != null)
			{
				propertyChanged35(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged33()
		{
			if (propertyChanged33 != null)
			{
				propertyChanged33(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged34()
		{
			if (propertyChanged34 != null)
			{
				propertyChanged34(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyChanged36()
		{
			if (propertyChanged36 != null)
			{
				propertyChanged36(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify14()
		{
			if (propertyChangedHandler14 != null)
			{
				propertyChangedHandler14(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify13()
		{
			if (propertyChangedHandler13 != null)
			{
				propertyChangedHandler13(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify26()
		{
			if (propertyChangedHandler26 != null)
			{
				propertyChangedHandler26(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify27()
		{
			if (propertyChangedHandler27 != null)
			{
				propertyChangedHandler27(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify28()
		{
			if (propertyChangedHandler28 != null)
			{
				propertyChangedHandler28(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify29()
		{
			if (propertyChangedHandler29 != null)
			{
				propertyChangedHandler29(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify35()
		{
			if (propertyChangedHandler35 != null)
			{
				propertyChangedHandler35(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify36()
		{
			if (propertyChangedHandler36 != null)
			{
				propertyChangedHandler36(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify37()
		{
			if (propertyChangedHandler37 != null)
			{
				propertyChangedHandler37(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify32()
		{
			if (propertyChangedHandler32 != null)
			{
				propertyChangedHandler32(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify30()
		{
			if (propertyChangedHandler30 != null)
			{
				propertyChangedHandler30(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify31()
		{
			if (propertyChangedHandler31 != null)
			{
				propertyChangedHandler31(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify33()
		{
			if (propertyChangedHandler33 != null)
			{
				propertyChangedHandler33(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify34()
		{
			if (propertyChangedHandler34 != null)
			{
				propertyChangedHandler34(this, EventArgs.Empty);
			}
		}

		protected virtual void OnViewModeChanged()
		{
			if (viewModeChangedHandler != null)
			{
				viewModeChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnZoomChanged()
		{
			if (zoomChangedHandler != null)
			{
				zoomChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnScrollOffsetChanged()
		{
			if (scrollOffsetChangedHandler != null)
			{
				scrollOffsetChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSelectionModeChanged()
		{
			if (selectionModeChangedHandler != null)
			{
				selectionModeChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnHighlightChanged()
		{
			if (highlightChangedHandler != null)
			{
				highlightChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnFilterChanged()
		{
			if (filterChangedHandler != null)
			{
				filterChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSortOrderChanged()
		{
			if (sortOrderChangedHandler != null)
			{
				sortOrderChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnGroupingChanged()
		{
			if (groupingChangedHandler != null)
			{
				groupingChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnIndentChanged()
		{
			if (indentChangedHandler != null)
			{
				indentChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSpacingChanged()
		{
			if (spacingChangedHandler != null)
			{
				spacingChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnItemStyleChanged()
		{
			if (itemStyleChangedHandler != null)
			{
				itemStyleChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDensityChanged()
		{
			if (densityChangedHandler != null)
			{
				densityChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnThemeChanged()
		{
			if (themeChangedHandler != null)
			{
				themeChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnLabelFontChanged()
		{
			if (labelFontChangedHandler != null)
			{
				labelFontChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnIconSetChanged()
		{
			if (iconSetChangedHandler != null)
			{
				iconSetChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnColumnWidthChanged()
		{
			if (columnWidthChangedHandler != null)
			{
				columnWidthChangedHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify19()
		{
			if (propertyChangedHandler19 != null)
			{
				propertyChangedHandler19(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify20()
		{
			if (propertyChangedHandler20 != null)
			{
				propertyChangedHandler20(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify23()
		{
			if (propertyChangedHandler23 != null)
			{
				propertyChangedHandler23(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify21()
		{
			if (propertyChangedHandler21 != null)
			{
				propertyChangedHandler21(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPropertyNotify22()
		{
			if (propertyChangedHandler22 != null)
			{
				propertyChangedHandler22(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called by BeginEdit after the new TextBox has been sized, wired and added to Controls
		/// but before it takes focus. Subscribers to pageMeasurer therefore receive a box that is
		/// already in place and can still adjust it.
		/// </summary>
		protected virtual void OnEditorCreated(
			System.Windows.Forms.TextBox newTextBox)
		{
			if (pageMeasurer != null)
			{
				pageMeasurer(this, new TextBoxEventArgs(newTextBox));
			}
		}

		/// <summary>
		/// Stopping before starting restarts the timer's interval, so each call gives the new node
		/// a full interval. collapseNode records which node the timer is for; CancelHover clears
		/// both.
		/// </summary>
		internal void ScheduleHover(TreeNode2 node)
		{
			collapseTimer.Stop();
			collapseNode = node;
			collapseTimer.Start();
		}

		internal void CancelHover()
		{
			collapseTimer.Stop();
			collapseNode = null;
		}

		internal void BeginEdit(
			TreeNode2 node, System.Drawing.Rectangle cellRectangle)
		{
			// hotNode marks the node being edited, so a second BeginEdit while one edit is open
			// does nothing.
			if (hotNode == null)
			{
				string i_Text = node.Text;
				// RaiseBeforeLabelChange can change the starting text through the ref argument, or
				// return false to stop the edit.
				if (RaiseBeforeLabelChange(node, ref i_Text))
				{
					HideTooltip();
					hotNode = node;

					editBox = new TextBox();
					editBox.BorderStyle = BorderStyle.FixedSingle;
					// The edit box uses the same font the node's Tree reports for this node, so
					// the text lines up with the drawn label.
					editBox.Font = node.Tree.GetFont(
						this, node);
					editBox.Text = i_Text;

					// The cell is moved into content coordinates and its right edge is clipped to
					// clientArea. For example, a cell ending at 250 with clientArea.Right 200
					// loses 50 pixels of width.
					cellRectangle = ToContent(
						cellRectangle);
					if (cellRectangle.Right > clientArea.Right)
					{
						cellRectangle.Width -= cellRectangle.Right - clientArea.Right;
					}

					editBox.SetBounds(
						cellRectangle.X,
						cellRectangle.Y,
						cellRectangle.Width,
						cellRectangle.Height);
					// A single-line TextBox may choose its own height from its font. The box is
					// then moved by half the difference to centre it on the cell: a 20-pixel box
					// on a 16-pixel cell moves up 2, and a smaller box gets a negative offset and
					// moves down. Integer division truncates, so a difference of 3 moves it by 1.
					if (editBox.Height != cellRectangle.Height)
					{
						int	offset = (editBox.Height - cellRectangle.Height) / 2;

						editBox.Top -= offset;
					}

					// These three handlers are detached again in EndEdit. Delegates to the same
					// target and method compare equal, so the new instances there remove these.
					editBox.KeyDown += new KeyEventHandler(OnEditKeyDown);
					editBox.LostFocus += new EventHandler(OnEditLeave);
					editBox.TextChanged += new EventHandler(OnEditTextChanged);

					this.Controls.Add(editBox);
					OnEditorCreated(editBox);

					editBox.Focus();
				}
			}
		}

		internal void EndEdit(bool cancel)
		{
			// The text is read before the box is detached and removed.
			string	i_Text = editBox.Text;

			editBox.TextChanged -= new EventHandler(OnEditTextChanged);
			editBox.LostFocus -= new EventHandler(OnEditLeave);
			editBox.KeyDown -= new KeyEventHandler(OnEditKeyDown);

			this.Controls.Remove(editBox);

			TreeNode2	node = hotNode;
			// hotNode is cleared before the after-change event, so BeginEdit accepts a new edit
			// even from within that handler.
			hotNode = null;

			// The node's text changes only when the edit was not cancelled and
			// RaiseAfterLabelChange returns true. The value applied is the one it may have
			// replaced through ref.
			if ( (!cancel) && RaiseAfterLabelChange(node, ref i_Text) )
			{
				node.Text = i_Text;
			}
		}

		/// <summary>
		/// Null keys are never stored. If a key is already present, the first node keeps it and the
		/// new node is not added.
		/// </summary>
		internal void RegisterKey(TreeNode2 node)
		{
			if ( (node.Key != null) &&
				!viewControllerLookup.Contains(node.Key) )
			{
				viewControllerLookup.Add(node.Key, node);
			}
		}

		/// <summary>
		/// Removes the entry for the node's key, whichever node that entry points to.
		/// </summary>
		internal void UnregisterKey(TreeNode2 node)
		{
			if ( (node.Key != null) &&
				viewControllerLookup.Contains(node.Key) )
			{
				viewControllerLookup.Remove(node.Key);
			}
		}

		/// <summary>
		/// The old key is dropped first, then the new one is added only if it is free. When newKey
		/// is already taken, the node ends up under neither key.
		/// </summary>
		internal void ReplaceKey(TreeNode2 node, object oldKey, object newKey)
		{
			if ( (oldKey != null) &&
				viewControllerLookup.Contains(oldKey) )
			{
				viewControllerLookup.Remove(oldKey);
			}

			if ( (newKey != null) &&
				!viewControllerLookup.Contains(newKey) )
			{
				viewControllerLookup.Add(newKey, node);
			}
		}

		internal void SetSelected(TreeNode2 newDragNode)
		{
			// Setting the node already focused does nothing. Otherwise the old and new nodes are
			// both invalidated so each repaints, and the new one is scrolled into view; null just
			// clears the focus.
			if (newDragNode != focusedNode)
			{
				if (focusedNode != null)
				{
					InvalidateNode(focusedNode);
				}

				focusedNode = newDragNode;

				if (focusedNode != null)
				{
					InvalidateNode(newDragNode);
					ScrollIntoView(newDragNode);
				}
			}
		}

		internal bool IsSelected(TreeNode2 node)
		{
			// Reads checkedNodes, which during a drag is the empty table installed by OnDragEnter.
			return checkedNodes.ContainsKey(node);
		}

		internal void Select(TreeNode2 newSelectedNode)
		{
			// Modifier keys are sampled at the call: Shift asks to extend a range and Control asks
			// to toggle.
			Select(newSelectedNode, Crownwood.DotNetMagic.Painting.KeyboardState.IsShiftDown, Crownwood.DotNetMagic.Painting.KeyboardState.IsControlDown);
		}

		internal void Select(TreeNode2 newSelectedNode, bool extendRange, bool toggle)
		{
			// In mode None only the focus moves. Single always checks just one node. In Multi,
			// toggle wins over extendRange, so Control+Shift toggles; with neither key set it
			// checks just one node. Values not listed do nothing.
			switch (this.SelectionMode)
			{
				case DropMode.None:
				{
					SetSelected(newSelectedNode);
					return;
				}
				case DropMode.Single:
				{
					SetSingleChecked(newSelectedNode);
					return;
				}
				case DropMode.Multi:
				{
					if (toggle)
					{
						ToggleCheck(
							newSelectedNode);
					}
					else if (extendRange)
					{
						CheckRange(
							newSelectedNode);
					}
					else
					{
						SetSingleChecked(
							newSelectedNode);
					}
					return;
				}
			}
		}

		internal void RemoveSelection(TreeNode2 oldSelectedNode, bool removeChildren)
		{
			// The range anchor is dropped when its node leaves the selection, so a later range
			// cannot start from a removed node.
			if (anchorNode == oldSelectedNode)
			{
				anchorNode = null;
			}

			// The click event is raised and a repaint requested only when the node really was
			// selected, so calling this on an unselected node is silent.
			if (checkedNodes.ContainsKey(oldSelectedNode))
			{
				checkedNodes.Remove(oldSelectedNode);
				RaiseNodeClick(oldSelectedNode);
				InvalidateNode(oldSelectedNode);
			}

			if (removeChildren)
			{
				// Depth-first recursion through the node's children, each one removed in the same
				// way as the node itself.
				foreach (TreeNode2 childNode in oldSelectedNode.Nodes)
				{
					RemoveSelection(childNode, true);
				}
			}
		}

		internal void ClearSelection()
		{
			if (checkedNodes.Count > 0)
			{
				// Every selected node is invalidated before Clear, while the keys can still be
				// enumerated; the table is not changed during the loop.
				foreach (TreeNode2 node in checkedNodes.Keys)
				{
					InvalidateNode(node);
				}
				checkedNodes.Clear();
			}
		}

		internal void RefreshSelection()
		{
			if (checkedNodes.Count > 0)
			{
				foreach (TreeNode2 node in checkedNodes.Keys)
				{
					InvalidateNode(node);
				}
			}
		}

		/// <summary>
		/// This overload moves focus to the closest visible node when the node is collapsed; the
		/// two-argument one below moves it down when the node is not visible. Both then call
		/// FinishUpdate.
		/// </summary>
		internal void RefreshVerticalScrollBox(TreeNode2 node)
		{
			if (!node.Expanded)
			{
				FocusClosestVisible();
			}
			FinishUpdate();
		}

		internal void RefreshVerticalScrollBox(TreeNode2 node, bool refreshScrollBar)
		{
			if (!node.Visible)
			{
				MoveFocusDown(refreshScrollBar);
			}
			FinishUpdate();
		}

		internal void UpdateFocus(bool refreshScrollBar)
		{
			MoveFocusDown(refreshScrollBar);
		}

		internal void ResetAllNodesSize(bool refreshScrollBar)
		{
			MoveFocusDownFrom(refreshScrollBar);
			InvalidateContent();
		}

		/// <summary>
		/// The enum's integer value is used as the image index, so the order of IconKind must match
		/// the order of indicatorImages.
		/// </summary>
		internal System.Drawing.Image GetImage(IconKind kind)
		{
			return indicatorImages.Images[(int)kind];
		}

		internal void ResetHoverPoint()
		{
			DragOrigin = new Point(-1, -1);
		}

		/// <summary>
		/// The value -1 means not yet measured. The first call caches Font.Height, and
		/// ResetFontHeight sets -1 again so the next call re-reads it after a font change.
		/// GetItemHeight and ResetItemHeight work the same way with GroupFont.
		/// </summary>
		internal int GetFontHeight()
		{
			if (dragThresholdX == -1)
			{
				dragThresholdX = Font.Height;
			}

			return dragThresholdX;
		}

		internal int GetItemHeight()
		{
			if (dragThresholdY == -1)
			{
				dragThresholdY = GroupFont.Height;
			}

			return dragThresholdY;
		}

		/// <summary>
		/// The derived bold-italic font is created on first use and shared. Callers must not
		/// dispose it; DisposeBoldItalicFont frees it and sets the field to null so the next call
		/// builds a fresh one from the current Font.
		/// </summary>
		internal System.Drawing.Font GetBoldItalicFont()
		{
			if (selectedFont == null)
			{
				selectedFont = new Font(Font, FontStyle.Bold | FontStyle.Italic);
			}

			return selectedFont;
		}

		/// <summary>
		/// Same lazy pattern as above, but derived from GroupFont and freed by
		/// DisposeGroupBoldItalicFont.
		/// </summary>
		internal System.Drawing.Font GetGroupBoldItalicFont()
		{
			if (hoverFont == null)
			{
				hoverFont = new Font(GroupFont, FontStyle.Bold | FontStyle.Italic);
			}

			return hoverFont;
		}

		internal void ResetFontHeight()
		{
			dragThresholdX = -1;
		}

		internal void ResetItemHeight()
		{
			dragThresholdY = -1;
		}

		internal void DisposeBoldItalicFont()
		{
			if (selectedFont != null)
			{
				selectedFont.Dispose();
				selectedFont = null;
			}
		}

		internal void DisposeGroupBoldItalicFont()
		{
			if (hoverFont != null)
			{
				hoverFont.Dispose();
				hoverFont = null;
			}
		}

		/// <summary>
		/// Built once from LineColor and LineWidth, dotted or dashed according to LineStyle; other
		/// styles keep the pen's default solid dash. The cached pen keeps the values it was created
		/// with, so a later change takes effect only once borderPenLight is set back to null.
		/// </summary>
		internal System.Drawing.Pen GetLinePen()
		{
			if (borderPenLight == null)
			{
				borderPenLight = new Pen(
					LineColor, (float)LineWidth);
				switch (this.LineStyle)
				{
					case Ui.Controls.LineStyle.Dot:
					{
						borderPenLight.DashStyle = DashStyle.Dot;
						break;
					}

					case Ui.Controls.LineStyle.Dash:
					{
						borderPenLight.DashStyle = DashStyle.Dash;
						break;
					}

					default:
					{
						break;
					}
				}
			}
			return borderPenLight;
		}

		/// <summary>
		/// Each getter from here to the end follows the same pattern: on first use it creates a
		/// one-pixel pen or a solid brush from a colour property and keeps it in its field,
		/// returning the shared instance afterwards. Callers must not dispose what they receive,
		/// and a colour change shows only after the field is set back to null.
		/// </summary>
		internal System.Drawing.Pen GetPen()
		{
			if (borderPenDark == null)
			{
				borderPenDark = new Pen(
					BoxSignColor, 1.0f);
			}
			return borderPenDark;
		}

		internal System.Drawing.Pen GetBoxBorderPen()
		{
			if (borderPenFocus == null)
			{
				borderPenFocus = new Pen(
					BoxBorderColor, 1.0f);
			}
			return borderPenFocus;
		}

		internal System.Drawing.Brush GetSolidBrush()
		{
			if (backgroundBrush == null)
			{
				backgroundBrush = new SolidBrush(
					BoxBackColor);
			}
			return backgroundBrush;
		}

		internal System.Drawing.Pen GetCheckTickPen()
		{
			if (focusPen == null)
			{
				focusPen = new Pen(
					CheckTickColor, 1.0f);
			}
			return focusPen;
		}

		internal System.Drawing.Brush GetCheckTickBrush()
		{
			if (selectBrush == null)
			{
				selectBrush = new SolidBrush(
					CheckTickColor);
			}
			return selectBrush;
		}

		internal System.Drawing.Pen GetCheckHotTickPen()
		{
			if (dividerPen == null)
			{
				dividerPen = new Pen(
					CheckHotTickColor, 1.0f);
			}
			return dividerPen;
		}

		internal System.Drawing.Brush GetCheckHotTickBrush()
		{
			if (hotTabBrush == null)
			{
				hotTabBrush = new SolidBrush(
					CheckHotTickColor);
			}
			return hotTabBrush;
		}

		internal System.Drawing.Brush GetCheckBorderBrush()
		{
			if (disabledTabBrush == null)
			{
				disabledTabBrush = new SolidBrush(
					CheckBorderColor);
			}
			return disabledTabBrush;
		}

		internal System.Drawing.Brush GetCheckFillBrush()
		{
			if (backBrush == null)
			{
				backBrush = new SolidBrush(
					CheckFillColor);
			}
			return backBrush;
		}

		internal System.Drawing.Brush GetCheckHotFillBrush()
		{
			if (disabledBrush == null)
			{
				disabledBrush = new SolidBrush(
					CheckHotFillColor);
			}
			return disabledBrush;
		}

		internal System.Drawing.Brush GetCheckMixedBrush()
		{
			if (highlightBrush == null)
			{
				highlightBrush = new SolidBrush(
					CheckMixedColor);
			}
			return highlightBrush;
		}

		internal System.Drawing.Brush GetCheckHotMixedBrush()
		{
			if (shadowBrush == null)
			{
				shadowBrush = new SolidBrush(
					CheckHotMixedColor);
			}
			return shadowBrush;
		}

		/// <summary>
		/// The Pen(Color) constructor gives a width of 1, so this matches the explicit 1.0f pens
		/// above.
		/// </summary>
		internal System.Drawing.Pen GetGroupLinePen()
		{
			if (dragPen == null)
			{
				dragPen = new Pen(
					GroupLineColor);
			}
			return dragPen;
		}

		internal System.Drawing.Pen GetImageBoxLinePen()
		{
			if (contentPen == null)
			{
				contentPen = new Pen(
					ImageBoxLineColor);
			}
			return contentPen;
		}

		/// <summary>
		/// Fills the image column with ImageColumnBackColor, read once when the brush is first
		/// created.
		/// </summary>
		internal System.Drawing.Brush GetImageColumnBrush()
		{
			if (contentBrush == null)
			{
				contentBrush = new SolidBrush(
					ImageColumnBackColor);
			}
			return contentBrush;
		}
	}
}
