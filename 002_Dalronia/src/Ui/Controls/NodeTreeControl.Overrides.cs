/*
 * Handles keyboard, mouse, drag-and-drop, focus, size, font and paint input for the node tree.
 * Navigation keys turn into focus, selection, expand and collapse calls. A mouse down, up or
 * double-click is matched to the node in that row and goes first to that node's observer, then up
 * through the observers of the containing collections. A drag keeps one target node from enter
 * through over to leave or drop, and swaps the selection table for an empty one until the drag
 * ends. The same part raises plain events, runs inline label editing in a TextBox, keeps a
 * key-to-node table, and applies selection according to the selection mode.
 */
using System;
using System.ComponentModel;


using System.Drawing;

using System.Drawing.Design;

using System.Drawing.Drawing2D;

using System.Windows.Forms;

using System.Collections;


using System.Runtime;

namespace Ui.Controls
{
		public partial class
		NodeTreeControl :
		Control
	{
		/// <summary>
		/// Shift and Control are read from keyData, and the key code is matched without them. Alt
		/// is not masked out, so Alt+Up does not match Keys.Up and goes to the base class. Any key
		/// with no branch, or whose handler returns false, also goes to the base class, which
		/// handles dialog keys such as Tab.
		/// </summary>
		protected override bool
			ProcessDialogKey(
				Keys
				keyData)
		{

			bool
				handled;

			Keys
				keyCode;

			bool
				shift;

			bool
				control;

			handled = false;
			// For example, Shift+Down gives keyCode Down, shift true and control false.
			keyCode = ((keyData) & (~ ( Keys.Shift | Keys.Control )));
			shift  =  (Keys.Shift == (  ((keyData)&Keys.Shift) ));
			control  =  (Keys.Control == (((keyData)&Keys.Control)));
			if(  keyCode == Keys.Up )
			{
				{
					handled  =  MoveFocusUp( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.Down )
			{
				{
					handled  =  MoveFocusDown( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.Left )
			{
				{
					handled  =  MoveFocusLeft( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.Right )
			{
				{
					handled  =  MoveFocusRight( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.Home )
			{
				{
					handled  =  MoveFocusHome( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.End )
			{
				{
					handled  =  MoveFocusEnd( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.PageUp )
			{
				{
					// PageUp and PageDown call the select-previous and select-next helpers rather
					// than the MoveFocus family. They still pass on the modifier state.
					handled  =  SelectPreviousNode( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.PageDown )
			{
				{
					handled  =  SelectNextNode( shift,  control );
				}
			}
			else
			if(  keyCode == Keys.Add )
			{
				{
					// Keys.Add, Keys.Multiply and Keys.Subtract are the numeric keypad keys. Add
					// and Multiply both expand the focused node.
					handled  =  ExpandFocusedNode(  );
				}
			}
			else
			if(  keyCode == Keys.Multiply )
			{
				{
					handled  =  ExpandFocusedNode(  );
				}
			}
			else
			if(  keyCode == Keys.Subtract )
			{
				{
					handled  =  CollapseFocusedNode(  );
				}
			}

			if(!handled)
			{
				handled  =  base.ProcessDialogKey( keyData );
			}

			return handled;
		}

		/// <summary>
		/// themeRenderer and then imeFilter see each message before the base control does. Because
		/// m is passed by ref, either one can change it before the base class processes it.
		/// </summary>
		protected override void
			WndProc(
				ref
				Message
				m)
		{
			themeRenderer.
				WndProc(
					ref
					m );

			imeFilter.
				WndProc(
					ref
					m );

			base.
				WndProc(
					ref
					m );
		}

		/// <summary>
		/// The layout and render behaviours are told about the new size, and the layout is reset,
		/// before base.OnSizeChanged runs. This way SizeChanged subscribers see the layout that
		/// matches the new size.
		/// </summary>
		protected override void
			OnSizeChanged(
				EventArgs
				e)
		{
			LayoutStyle.
				OnOwnerResized(
					this );

			RenderBehavior.
				OnOwnerResized(
					this );

			ResetLayout(  );

			base.
				OnSizeChanged(
					e);
		}

		protected override void
			OnFontChanged(
				EventArgs
				e)
		{
			// Metrics, item height and scroll range are updated and the view is refreshed before
			// the base call. FontChanged subscribers therefore see sizes that match the new font.
			UpdateFontMetrics(  );
			UpdateItemHeight(  );
			UpdateScrollRange(  );
			RefreshView(  );

			base.
				OnFontChanged(
					e);
		}


		protected override void
			OnGotFocus(
				EventArgs
				e)
		{
			// If no node has focus yet, focus goes to the first node of Nodes. When that node's
			// observer allows selection, the node is also selected. If Nodes is empty, focus stays
			// null.
			if
				(
				null
				==
				focusedNode
				)
			{
				TreeNode2
					node;

				node  =  this.Nodes.GetFirstNode(  );

				if
					(  null !=  node )
				{
					if
						(
						node.Observer.IsSelectable(
						this,
						node)
						)
					{
						SelectSingleNode(
							node );
					}
					else
					{
						SetFocusedNode(  
							node );
					}
				}
			}

			// Both the selection and the focused node are invalidated, so they repaint for the new
			// focus state. OnLostFocus does the same.
			InvalidateSelection(  );
			
			RefreshFocusedNode(  );

			base.OnGotFocus( e );
		}

		protected override void
			OnLostFocus(
				EventArgs
				e)
		{
			InvalidateSelection(  );
			
			RefreshFocusedNode(  );
			
			base.OnLostFocus( e );
		}

		protected override void
			OnEnabledChanged(
				EventArgs
				e)
		{
			RequestRepaint(  );
	
			base.OnEnabledChanged( e);
		}

		protected override void
			OnMouseWheel(
				MouseEventArgs
				e)
		{
			// The wheel scrolls only when MouseWheelScrolling is on and the vertical scroll bar is
			// both enabled and visible. The base handler runs in every case.
			if
				(
				true == MouseWheelScrolling
				&&
				verticalScrollBar.Enabled
				&&
				verticalScrollBar.Visible
				)
			{
				int
					steps;
				int
					newValue;
				int
					maxValue;

				// This is integer division, so a Delta smaller than wheelDeltaUnit gives zero
				// steps and does not scroll. For example, with a unit of 120, a Delta of -240
				// gives -2 steps. That raises Value by 2*WheelScrollAmount, so turning the wheel
				// toward the user moves down.
				steps = e.Delta/wheelDeltaUnit;

				newValue  =  verticalScrollBar.Value - WheelScrollAmount*steps;

				// This is the highest Value the user can reach on a WinForms scroll bar. For
				// example, with Maximum 99 and LargeChange 10, the result is 90, and any larger
				// value is clamped to it before the Minimum check.
				maxValue  =  verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1 ;
				if(newValue > maxValue)
				{
					newValue = maxValue;
				}

				if(newValue < verticalScrollBar.Minimum)
				{
					newValue  =  verticalScrollBar.Minimum;
				}

				if(verticalScrollBar.Value!=newValue)
				{
					verticalScrollBar.Value = newValue;
				}
			}


			base.OnMouseWheel(e);
		}
		
		protected override void
				OnMouseEnter(
					EventArgs
					e)
		{
			base.OnMouseEnter( e );
		}

		protected override void
				OnMouseDown(
					MouseEventArgs
					e)
		{
			// Focus is requested first. Everything else runs only if focus actually moved into the
			// control, because a focus change can be refused.
			Focus(  );
			if(ContainsFocus)
			{
				Point
					point;
				point  =  
					new
						Point(
						e.X,
						e.Y);


				// Any drag armed by an earlier press is cleared before the new press is handled.
				dragCandidateNode  =  null;
				dragStartPoint  =  Point.Empty;

				MouseLocation  =  ClientToView( point );

				TreeNode2
					node;
				// The node is found by row (Y only), while MouseLocation keeps the view-space
				// point for the observers.
				node  =  GetNodeAtY( point.Y );

				bool
					handled;

				handled  =  false;
				if
					(
					null
					!=
					node
					&&
					null
					!=
					node.Observer
					)
				{
					// If the node's observer does not handle the press, the observer of each
					// containing collection is asked in turn, from the node's own collection up to
					// the root. Only the first collection is given the node itself. Collections
					// further up get null. The walk stops at the first observer that handles the
					// press, or at a collection with no ParentNode.
					if
						(
						!node.Observer.MouseDown(
						this,
						node,
						e.Button,
						MouseLocation)
						)
					{
						BookmarkNodeCollection
							collection;
						collection  =  node.Container;
						for
							(;;)
						{
							if
								(
								null
								!=
								collection.Observer
								&&
								collection.Observer.MouseDown(
								this,
								collection,
								node,
								e.Button,
								MouseLocation
								))
							{
								handled  =  true;
								break;
							}

							if
								(
								null
								==
								collection.ParentNode
								)
							{
								break;
							}

							collection  =  collection.ParentNode.Container;
							node  =  null;
						}
					}
					else
					{
						handled  =  true;

						// Only a left press on a node that its observer handled arms a drag.
						// OnMouseMove starts the drag once the pointer leaves the drag rectangle.
						if
							(
							MouseButtons.Left
							==
							e.Button
							)
						{
							dragCandidateNode  =  node;
							dragStartPoint  =  point;
						}
					}
				}

				// A right press that nothing handled shows BackgroundContextMenu at the click
				// point. The menu shows only if RaiseValidating returns true and the menu is set.
				if
					(
					!
					handled
					&&
					MouseButtons.Right
					==
					e.Button
					&&
					RaiseValidating(  )
					&&
					null
					!=
					BackgroundContextMenu
					)
				{
					BackgroundContextMenu.
						Show(
						this,
						point);
				}
			}

			base.
				OnMouseDown(
					e);
		}

		protected override void
				OnMouseUp(
					MouseEventArgs
					e)
		{
			Point
				point;

			point  =  
				new
					Point(
					e.X,
					e.Y);

			// Releasing the button always disarms a pending drag, whether or not a drag was
			// started.
			dragCandidateNode  =  null;
			dragStartPoint  =  Point.Empty;

			TreeNode2
				node;
			node  =  GetNodeAtY( point.Y );
			if
				(
				null
				!=
				node
				&&
				null
				!=
				node.Observer
				)
			{
				// The observer receives MouseLocation as last stored by a down or move, not a
				// point recomputed from this event. A left release then raises the node-click
				// event for whichever node is in the release row.
				node.Observer.MouseUp(
					this,
					node,
					e.Button,
					MouseLocation);
				if ( e.Button == MouseButtons.Left )
					RaiseNodeClick( node );
			}

			base.OnMouseUp(
				e);
		}

		protected override void
				OnMouseMove(
					MouseEventArgs
					e)
		{
			Point
				point;

			point  =  
				new
					Point(
					e.X,
					e.Y);

			bool
				dragStarted;
			dragStarted  =  false;
			if
				(
				null
				!=
				dragCandidateNode
				)
			{
				Rectangle
					dragBounds;
				// The rectangle starts as an empty one at the press point and grows on each side
				// by SystemInformation.DragSize. For example, with a press at (100,50) and a drag
				// size of 4x4, it becomes (96,46,8,8). Contains is true for 96<=x<104, so moving
				// to x=104 starts the drag.
				dragBounds  =  new Rectangle( dragStartPoint , Size.Empty );
				dragBounds.Inflate( SystemInformation.DragSize );
				if(!dragBounds.Contains( point ))
				{
					NodeActionEventArgs
						args;
					// OnNodeMouseAction can cancel the drag or change the object and effect that
					// are passed to DoDragDrop. The armed node is cleared either way, so each
					// press starts at most one drag.
					args  =  new NodeActionEventArgs( dragCandidateNode , DragDropEffects.All );

					OnNodeMouseAction( args );

					if(!args.Cancel)
					{
						HideTooltip(  );
						dragStarted  =  true;
						// DoDragDrop does not return until the drag ends. dragStarted then keeps
						// this same move from setting a tooltip.
						DoDragDrop( args.Object , args.Effect );
					}

					dragCandidateNode  =  null;
					dragStartPoint  =  Point.Empty;
				}
			}


			MouseLocation  =  ClientToView( point );

			Form
				form;
			form  =  FindForm(  );

			// Hover and tooltip are tracked only while the owning form has focus. Otherwise both
			// are cleared.
			if
				(
				null
				!=
				form
				&&
				form.ContainsFocus
				)
			{
				// Hover is found by row with GetNodeAtY, while the tooltip uses GetNodeAt with the
				// full point.
				SetHoverNode(
					GetNodeAtY(
						point.Y
						) );

				if
					(
					!
					dragStarted
					)
				{
					SetTooltipNode( 
						GetNodeAt( 
						point ) );
				}
			}
			else
			{
				SetHoverNode( null );

				SetTooltipNode(
					null );
			}

			base.OnMouseMove(
				e);
		}

		protected override void
				OnMouseLeave(
					EventArgs
					e)
		{
			ResetMouseLocation( );

			SetHoverNode( null );

			SetTooltipNode(
				null );

			base.OnMouseLeave(e);
		}

		protected override void
				OnDoubleClick(
					EventArgs
					e)
		{

			Point
				point;

			// EventArgs carries no coordinates, so the current cursor position is converted to
			// client and then to view space.
			point  =  PointToClient( MousePosition );
			MouseLocation  =  ClientToView( point );

			TreeNode2
				node;
			node  =  GetNodeAtY( point.Y );
			if
				(
				null
				!=
				node
				&&
				null
				!=
				node.Observer
				&&
				!
				node.Observer.DoubleClick(
				this,
				node,
				MouseLocation )
				)
			{
				BookmarkNodeCollection
					collection;
				collection  =  node.Container;
				for
					(;;)
				{
					// This walks the same way as in OnMouseDown. The node's own collection gets
					// the node, and the collections above it get null. The loop ends when a
					// collection observer handles the double-click or when the root collection is
					// reached.
					if
						(
						null
						!=
						collection.Observer
						&&
						collection.Observer.DoubleClick(
						this,
						collection,
						node,
						MouseLocation
						)
						||
						null
						==
						collection.ParentNode
						)
					{
						break;
					}

					collection  =  collection.ParentNode.Container;
					node  =  null;
				}
			}


			base.OnDoubleClick(e);
		}

		protected override void
				OnDragEnter(
					DragEventArgs
					e)
		{
			// The real selection is put aside and replaced by an empty table for the whole drag.
			// OnDragLeave or OnDragDrop puts it back, and IsNodeTracked returns false during the
			// drag.
			savedSelection  =  selectedNodes;
			selectedNodes = new Hashtable(  );

			InvalidateScrollBars(  );

			Point
				point;
			point  =
				PointToClient(
				new
				Point(
				e.X,
				e.Y));

			MouseLocation  =  ClientToView( point );

			TreeNode2
				node;
			// A point to the right of or below the viewport counts as no node, even if the
			// layout's hit test returns one.
			node  =  LayoutStyle.HitTest( this , point );
			if(point.X>viewport.Right)
			{
				node  =  null;
			}
			else
			if(point.Y>viewport.Bottom)
			{
				node  =  null;
			}

			// The effect starts as None, so a drop is refused unless the node observer or
			// OnControlDragEnter sets an effect.
			e.Effect  =  DragDropEffects.None;
			if
				(
				null
				!=
				node
				&&
				null
				!=
				node.Observer
				)
			{
				node.Observer.DragEnter(
					this,
					node,
					e);

				dragHoverTimer.Start(  );
			}
			else
			{
				OnControlDragEnter(
					e);
			}

			// dragTargetNode is the state shared by enter, over, leave and drop. A null value
			// means the pointer is over the control rather than over a node.
			dragTargetNode  =  node;
			dragEffect  =  e.Effect;

			base.OnDragEnter(e);
		}

		protected override void
				OnDragLeave(
					EventArgs
					e)
		{
			dragScrollTimer.Stop(  );

			if
				(
				null != dragTargetNode
				)
			{

				dragHoverTimer.Stop(  );

				// The target gets DragLeave before it is cleared. The auto-scroll and hover timers
				// are stopped so they do not fire after the drag has left.
				dragTargetNode.Observer.DragLeave(
					this,
					dragTargetNode);

				dragTargetNode  =  null;
			}
			else
			{
				OnLayoutUpdated(
					e);
			}

			// This restores the selection that OnDragEnter put aside and clears the saved
			// reference.
			selectedNodes  =  savedSelection;
			savedSelection  =  null;

			InvalidateScrollBars(  );

			base.OnDragLeave(
				e);
		}

		protected override void
				OnDragOver(
					DragEventArgs
					e)
		{
			Point
				point;
			point  =
				PointToClient(
				new
				Point(
				e.X,
				e.Y));

			MouseLocation  =  ClientToView( point );

			TreeNode2
				node;
			node  =  LayoutStyle.HitTest( this , point );
			if(point.X>viewport.Right)
			{
				node  =  null;
			}
			else
			if(point.Y>viewport.Bottom)
			{
				node  =  null;
			}

			e.Effect  =  DragDropEffects.None;

			// On the same target as the last event, the drag-over goes to that target's observer,
			// or to the control-level handler when there is no target. On a new target, the old
			// target gets DragLeave and the hover timer restarts for the new node. For a
			// null-to-node move, OnLayoutUpdated runs first. For a node-to-null move, the
			// control-level enter runs instead.
			if
				(
				(object)node
				==
				(object)dragTargetNode 
				)
			{
				if
					(
					null != dragTargetNode
					)
				{
					dragTargetNode.Observer.DragOver(
						this,
						dragTargetNode,
						e);
				}
				else
				{
					OnControlDragOver(
						e);
				}
			}
			else
			{
				if
					(
					null == dragTargetNode
					)
				{
					OnLayoutUpdated(
						EventArgs.Empty );

					node.Observer.DragEnter(
						this,
						node,
						e);

					dragHoverTimer.Start(  );
				}
				else
				if
					(
					null == node
					)
				{
					dragHoverTimer.Stop(  );

					dragTargetNode.Observer.DragLeave(
						this,
						dragTargetNode);

					OnControlDragEnter(
						e);
				}
				else
				{
					dragHoverTimer.Stop(  );

					dragTargetNode.Observer.DragLeave(
						this,
						dragTargetNode);

					node.Observer.DragEnter(
						this,
						node,
						e);

					dragHoverTimer.Start(  );
				}

				dragTargetNode  =  node;
			}

			int
				topLimit;
			int
				bottomLimit;
			// These are the auto-scroll zones. For example, with a viewport from 0 to 300 and a
			// margin of 20, a Y below 20 scrolls up, and a Y from 281 to 299 scrolls down. A Y of
			// 300 or more, or any point in between, stops the timer. The timer reads dragScrollUp
			// to know the direction.
			topLimit  = viewport.Top + dragScrollMargin;
			bottomLimit  = viewport.Bottom - dragScrollMargin;
			if
				(
				point.Y
				<
				topLimit
				)
			{
				dragScrollUp  =  true;
				dragScrollTimer.Start(  );
			}
			else
			if
				(
				point.Y
				>
				bottomLimit
				&&
				point.Y
				<
				viewport.Bottom
				)
			{
				dragScrollUp  =  false;
				dragScrollTimer.Start(  );
			}
			else
			{
				dragScrollTimer.Stop(  );
			}


			// dragEffect keeps the last effect that was decided, and the scroll bars are
			// invalidated so they repaint while the drag hovers.
			dragEffect  =  e.Effect;

			InvalidateScrollBars(  );

			base.OnDragOver(
				e);
		}

		protected override void
				OnDragDrop(
					DragEventArgs
					e)
		{
			// A drop ends the drag much as a leave does. The timers stop and the saved selection
			// is restored before the observer's DragDrop runs, so the drop handler sees the real
			// selection.
			dragScrollTimer.Stop(  );

			selectedNodes  =  savedSelection;
			savedSelection  =  null;

			if
				(
				null != dragTargetNode
				)
			{
				dragHoverTimer.Stop(  );

				dragTargetNode.Observer.DragDrop(
					this,
					dragTargetNode,
					e);

				dragTargetNode  =  null;
			}
			else
			{
				OnControlDragDrop(
					e);
			}

			InvalidateScrollBars(  );

			base.OnDragDrop(
				e);
		}

		protected override void
				OnPaint(
					PaintEventArgs
					e)
		{
			base.OnPaint(
				e);

			// Painting holds the lock on the node collection's SyncRoot. Code that takes the same
			// lock cannot change the nodes while they are drawn.
			lock(  ((ICollection)Nodes).SyncRoot )
			{

				e.Graphics.TextRenderingHint  =  TextRenderingHint;

				// Content and border are drawn in client coordinates. Node drawing follows,
				// clipped to the viewport.
				PaintContent(
					e.Graphics);

				PaintBorder(
					e);

				using
					(
					Region
						clipRegion  =
						new
						Region(
						viewport))
				{
					e.Graphics.SetClip(
						clipRegion,
						CombineMode.Intersect);

					Point
						offset;
					// offset is where the view origin falls in client space. Translating by it
					// lets the nodes, layout and behaviour draw in view coordinates. clipBounds
					// holds the viewport in those same coordinates.
					offset  =  ViewToClient( Point.Empty );
					clipBounds  =  ClientToView( viewport );

					e.Graphics.TranslateTransform(
						offset.X,
						offset.Y );

					PaintNodes(
						e);

					// The layout style and then the render behaviour draw over the nodes, using
					// the visibleNodes list.
					LayoutStyle.Paint(
						this,
						e.Graphics,
						visibleNodes);

					RenderBehavior.Paint(
						this,
						e.Graphics,
						visibleNodes);

					// The translation is undone after drawing, and invalidatePending is cleared so
					// a new invalidation can be requested.
					e.Graphics.TranslateTransform(
						-offset.X,
						-offset.Y );

					invalidatePending  =  false;
				}
			}
		}

		/// <summary>
		/// Raises Event001 with this control as sender and EventArgs.Empty. The RaiseEvent methods
		/// that follow repeat this pattern, each for its own event field.
		/// </summary>
		protected virtual void
			RaiseEvent001(
				)
		{
			// When no handler is attached, the field is null and nothing is raised.
			if
				(
				null
				!=
				Event001
				)
			{
				Event001(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent002(
				)
		{
			if
				(
				null
				!=
				Event002
				)
			{
				Event002(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent003(
				)
		{
			if
				(
				null
				!=
				Event003
				)
			{
				Event003(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent004(
				)
		{
			if
				(
				null
				!=
				Event004
				)
			{
				Event004(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent005(
				)
		{
			if
				(
				null
				!=
				Event005
				)
			{
				Event005(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent006(
				)
		{
			if
				(
				null
				!=
				Event006
				)
			{
				Event006(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent007(
				)
		{
			if
				(
				null
				!=
				Event007
				)
			{
				Event007(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent008(
				)
		{
			if
				(
				null
				!=
				Event008
				)
			{
				Event008(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent009(
				)
		{
			if
				(
				null
				!=
				Event009
				)
			{
				Event009(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent010(
				)
		{
			if
				(
				null
				!=
				Event010
				)
			{
				Event010(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent011(
				)
		{
			if
				(
				null
				!=
				Event011
				)
			{
				Event011(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent012(
				)
		{
			if
				(
				null
				!=
				Event012
				)
			{
				Event012(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent013(
				)
		{
			if
				(
				null
				!=
				Event013
				)
			{
				Event013(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent014(
				)
		{
			if
				(
				null
				!=
				Event014
				)
			{
				Event014(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent015(
				)
		{
			if
				(
				null
				!=
				Event015
				)
			{
				Event015(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent016(
				)
		{
			if
				(
				null
				!=
				Event016
				)
			{
				Event016(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent017(
				)
		{
			if
				(
				null
				!=
				Event017
				)
			{
				Event017(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent018(
				)
		{
			if
				(
				null
				!=
				Event018
				)
			{
				Event018(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent019(
				)
		{
			if
				(
				null
				!=
				Event019
				)
			{
				Event019(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent020(
				)
		{
			if
				(
				null
				!=
				Event020
				)
			{
				Event020(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent021(
				)
		{
			if
				(
				null
				!=
				Event021
				)
			{
				Event021(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent022(
				)
		{
			if
				(
				null
				!=
				Event022
				)
			{
				Event022(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent023(
				)
		{
			if
				(
				null
				!=
				Event023
				)
			{
				Event023(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent024(
				)
		{
			if
				(
				null
				!=
				Event024
				)
			{
				Event024(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent025(
				)
		{
			if
				(
				null
				!=
				Event025
				)
			{
				Event025(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent026(
				)
		{
			if
				(
				null
				!=
				Event026
				)
			{
				Event026(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent027(
				)
		{
			if
				(
				null
				!=
				Event027
				)
			{
				Event027(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent028(
				)
		{
			if
				(
				null
				!=
				Event028
				)
			{
				Event028(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent029(
				)
		{
			if
				(
				null
				!=
				Event029
				)
			{
				Event029(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent030(
				)
		{
			if
				(
				null
				!=
				Event030
				)
			{
				Event030(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent031(
				)
		{
			if
				(
				null
				!=
				Event031
				)
			{
				Event031(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent032(
				)
		{
			if
				(
				null
				!=
				Event032
				)
			{
				Event032(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent033(
				)
		{
			if
				(
				null
				!=
				Event033
				)
			{
				Event033(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent034(
				)
		{
			if
				(
				null
				!=
				Event034
				)
			{
				Event034(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent035(
				)
		{
			if
				(
				null
				!=
				Event035
				)
			{
				Event035(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent036(
				)
		{
			if
				(
				null
				!=
				Event036
				)
			{
				Event036(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent037(
				)
		{
			if
				(
				null
				!=
				Event037
				)
			{
				Event037(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent038(
				)
		{
			if
				(
				null
				!=
				Event038
				)
			{
				Event038(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent039(
				)
		{
			if
				(
				null
				!=
				Event039
				)
			{
				Event039(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent040(
				)
		{
			if
				(
				null
				!=
				Event040
				)
			{
				Event040(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent041(
				)
		{
			if
				(
				null
				!=
				Event041
				)
			{
				Event041(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent042(
				)
		{
			if
				(
				null
				!=
				Event042
				)
			{
				Event042(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent043(
				)
		{
			if
				(
				null
				!=
				Event043
				)
			{
				Event043(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent044(
				)
		{
			if
				(
				null
				!=
				Event044
				)
			{
				Event044(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent045(
				)
		{
			if
				(
				null
				!=
				Event045
				)
			{
				Event045(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent046(
				)
		{
			if
				(
				null
				!=
				Event046
				)
			{
				Event046(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent047(
				)
		{
			if
				(
				null
				!=
				Event047
				)
			{
				Event047(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent048(
				)
		{
			if
				(
				null
				!=
				Event048
				)
			{
				Event048(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent049(
				)
		{
			if
				(
				null
				!=
				Event049
				)
			{
				Event049(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent050(
				)
		{
			if
				(
				null
				!=
				Event050
				)
			{
				Event050(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent051(
				)
		{
			if
				(
				null
				!=
				Event051
				)
			{
				Event051(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent052(
				)
		{
			if
				(
				null
				!=
				Event052
				)
			{
				Event052(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent053(
				)
		{
			if
				(
				null
				!=
				Event053
				)
			{
				Event053(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent054(
				)
		{
			if
				(
				null
				!=
				Event054
				)
			{
				Event054(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent055(
				)
		{
			if
				(
				null
				!=
				Event055
				)
			{
				Event055(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent056(
				)
		{
			if
				(
				null
				!=
				Event056
				)
			{
				Event056(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent057(
				)
		{
			if
				(
				null
				!=
				Event057
				)
			{
				Event057(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent058(
				)
		{
			if
				(
				null
				!=
				Event058
				)
			{
				Event058(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent059(
				)
		{
			if
				(
				null
				!=
				Event059
				)
			{
				Event059(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent060(
				)
		{
			if
				(
				null
				!=
				Event060
				)
			{
				Event060(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent061(
				)
		{
			if
				(
				null
				!=
				Event061
				)
			{
				Event061(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent062(
				)
		{
			if
				(
				null
				!=
				Event062
				)
			{
				Event062(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent063(
				)
		{
			if
				(
				null
				!=
				Event063
				)
			{
				Event063(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent064(
				)
		{
			if
				(
				null
				!=
				Event064
				)
			{
				Event064(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent065(
				)
		{
			if
				(
				null
				!=
				Event065
				)
			{
				Event065(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent066(
				)
		{
			if
				(
				null
				!=
				Event066
				)
			{
				Event066(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent067(
				)
		{
			if
				(
				null
				!=
				Event067
				)
			{
				Event067(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent068(
				)
		{
			if
				(
				null
				!=
				Event068
				)
			{
				Event068(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent069(
				)
		{
			if
				(
				null
				!=
				Event069
				)
			{
				Event069(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent070(
				)
		{
			if
				(
				null
				!=
				Event070
				)
			{
				Event070(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent071(
				)
		{
			if
				(
				null
				!=
				Event071
				)
			{
				Event071(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent072(
				)
		{
			if
				(
				null
				!=
				Event072
				)
			{
				Event072(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent073(
				)
		{
			if
				(
				null
				!=
				Event073
				)
			{
				Event073(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent074(
				)
		{
			if
				(
				null
				!=
				Event074
				)
			{
				Event074(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent075(
				)
		{
			if
				(
				null
				!=
				Event075
				)
			{
				Event075(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent076(
				)
		{
			if
				(
				null
				!=
				Event076
				)
			{
				Event076(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent077(
				)
		{
			if
				(
				null
				!=
				Event077
				)
			{
				Event077(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent078(
				)
		{
			if
				(
				null
				!=
				Event078
				)
			{
				Event078(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent079(
				)
		{
			if
				(
				null
				!=
				Event079
				)
			{
				Event079(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent080(
				)
		{
			if
				(
				null
				!=
				Event080
				)
			{
				Event080(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent081(
				)
		{
			if
				(
				null
				!=
				Event081
				)
			{
				Event081(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent082(
				)
		{
			if
				(
				null
				!=
				Event082
				)
			{
				Event082(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent083(
				)
		{
			if
				(
				null
				!=
				Event083
				)
			{
				Event083(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent084(
				)
		{
			if
				(
				null
				!=
				Event084
				)
			{
				Event084(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent085(
				)
		{
			if
				(
				null
				!=
				Event085
				)
			{
				Event085(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent086(
				)
		{
			if
				(
				null
				!=
				Event086
				)
			{
				Event086(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent087(
				)
		{
			if
				(
				null
				!=
				Event087
				)
			{
				Event087(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent088(
				)
		{
			if
				(
				null
				!=
				Event088
				)
			{
				Event088(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent089(
				)
		{
			if
				(
				null
				!=
				Event089
				)
			{
				Event089(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent090(
				)
		{
			if
				(
				null
				!=
				Event090
				)
			{
				Event090(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent091(
				)
		{
			if
				(
				null
				!=
				Event091
				)
			{
				Event091(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent092(
				)
		{
			if
				(
				null
				!=
				Event092
				)
			{
				Event092(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent093(
				)
		{
			if
				(
				null
				!=
				Event093
				)
			{
				Event093(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent094(
				)
		{
			if
				(
				null
				!=
				Event094
				)
			{
				Event094(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent095(
				)
		{
			if
				(
				null
				!=
				Event095
				)
			{
				Event095(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent096(
				)
		{
			if
				(
				null
				!=
				Event096
				)
			{
				Event096(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent097(
				)
		{
			if
				(
				null
				!=
				Event097
				)
			{
				Event097(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent098(
				)
		{
			if
				(
				null
				!=
				Event098
				)
			{
				Event098(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent099(
				)
		{
			if
				(
				null
				!=
				Event099
				)
			{
				Event099(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent100(
				)
		{
			if
				(
				null
				!=
				Event100
				)
			{
				Event100(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent101(
				)
		{
			if
				(
				null
				!=
				Event101
				)
			{
				Event101(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent102(
				)
		{
			if
				(
				null
				!=
				Event102
				)
			{
				Event102(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent103(
				)
		{
			if
				(
				null
				!=
				Event103
				)
			{
				Event103(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent104(
				)
		{
			if
				(
				null
				!=
				Event104
				)
			{
				Event104(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent105(
				)
		{
			if
				(
				null
				!=
				Event105
				)
			{
				Event105(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent106(
				)
		{
			if
				(
				null
				!=
				Event106
				)
			{
				Event106(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent107(
				)
		{
			if
				(
				null
				!=
				Event107
				)
			{
				Event107(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent108(
				)
		{
			if
				(
				null
				!=
				Event108
				)
			{
				Event108(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent109(
				)
		{
			if
				(
				null
				!=
				Event109
				)
			{
				Event109(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent110(
				)
		{
			if
				(
				null
				!=
				Event110
				)
			{
				Event110(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent111(
				)
		{
			if
				(
				null
				!=
				Event111
				)
			{
				Event111(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent112(
				)
		{
			if
				(
				null
				!=
				Event112
				)
			{
				Event112(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent113(
				)
		{
			if
				(
				null
				!=
				Event113
				)
			{
				Event113(
					this,
					EventArgs.Empty);
			}
		}

		protected virtual void
			RaiseEvent114(
				)
		{
			if
				(
				null
				!=
				Event114
				)
			{
				Event114(
					this,
					EventArgs.Empty);
			}
		}


		/// <summary>
		/// Gives EditorOpened subscribers the new TextBox inside an EditorEventArgs.
		/// BeginInlineEdit calls this after the box is added but before it gets focus.
		/// </summary>
		protected virtual void
			RaiseEditorOpened(
				TextBox
				textBox)
		{
			if
				(
				null != EditorOpened
				)
			{
				EditorOpened(
					this,
					new EditorEventArgs(
					textBox)
					);
			}
		}

		/// <summary>
		/// NodeRenderer2 calls this on a second plain click on the only selected node: when the click
		/// timer runs out, OnClickTimerTick (.7) lets the node's controller start editing its label. The
		/// timer is restarted, so the delay counts from the most recent node and not the first one.
		/// </summary>
		internal void
			BeginHoverNode(
				TreeNode2
				node)
		{
			// The click timer is restarted and clickedNode is replaced on each call, so only the
			// latest node is kept.
			clickTimer.Stop( );

			clickedNode  =  node;

			clickTimer.Start( );
		}

		/// <summary>
		/// Stops the click timer and forgets clickedNode, so a pending tick has no node to act on.
		/// </summary>
		internal void
			ClearHoverNode(
				)
		{
			clickTimer.Stop( );

			clickedNode  =  null;
		}

		internal void
			BeginInlineEdit(
				TreeNode2
				node,
				Rectangle
				bounds)
		{
			// Only one edit can be open at a time, and a call made while editingNode is set does
			// nothing. RaiseBeforeLabelEdit can veto the edit or change the starting text through
			// the ref parameter.
			if
				(
				null == editingNode
				)
			{
				string
					text;
				text  =  node.Text;

				if
					(
					RaiseBeforeLabelEdit(
					node,
					ref
					text)
					)
				{
					HideTooltip(  );

					editingNode  =  node;

					{

						editBox  =  new TextBox(  );
						editBox.BorderStyle  =  System.Windows.Forms.BorderStyle.FixedSingle;

						editBox.Font  =  node.Observer.GetFont( this  , node  );
						editBox.Text  =  text;

						// bounds arrives in view coordinates and is trimmed to the client area.
						// For example, a right edge at 320 with a client right edge at 300 reduces
						// the width by 20.
						bounds  =  ViewToClient( bounds );
						if(bounds.Right>clientBounds.Right)
						{
							bounds.Width  -=  bounds.Right - clientBounds.Right;
						}

						editBox.SetBounds(
							bounds.X,
							bounds.Y,
							bounds.Width,
							bounds.Height);

						// A single-line TextBox picks its own height from its font, so the box is
						// centred on the row. For example, a box 24 high in an 18-high row gives
						// an offset of 3 and moves it up by 3. A shorter box gives a negative
						// offset and moves down.
						if(editBox.Height!=bounds.Height)
						{
							int
								offset;
							offset  =  
								(
								editBox.Height
								-
								bounds.Height
								)
								/2;
							editBox.Top -= offset;
						}

						editBox.KeyDown  +=  new KeyEventHandler( OnEditBoxKeyDown );
						editBox.LostFocus  +=  new EventHandler( OnEditBoxLeave );
						editBox.TextChanged  +=  new EventHandler( OnEditBoxTextChanged );

						Controls.Add( editBox );

						RaiseEditorOpened(
							editBox);

						editBox.Focus(  );
					}
				}
			}
		}

		internal void
			EndInlineEdit(
				bool
				cancel)
		{
			string
				text;

			{

				// The text is read before the box is removed from Controls. This method assumes an
				// edit is open, with editBox and editingNode set.
				text  =  editBox.Text;

				// The handlers are detached before Controls.Remove, so the focus loss caused by
				// removing the box does not reach OnEditBoxLeave. Delegates built from the same
				// method and target compare equal, so these new delegates remove the ones added in
				// BeginInlineEdit.
				editBox.TextChanged  -=  new EventHandler( OnEditBoxTextChanged );
				editBox.LostFocus  -=  new EventHandler( OnEditBoxLeave );
				editBox.KeyDown  -=  new KeyEventHandler( OnEditBoxKeyDown );

				Controls.Remove( editBox );
			}

			TreeNode2
				node;

			// editingNode is cleared before RaiseAfterLabelEdit, so a handler can open a new edit.
			// A cancelled edit, or one vetoed by the handler, leaves node.Text as it was.
			// Otherwise the handler's text, possibly changed, is stored.
			node  =  editingNode;
			editingNode  =  null;

			if
				(
				!
				cancel
				&&
				RaiseAfterLabelEdit(
				node,
				ref
				text)
				)
			{
				node.Text  =  text;
			}

		}




		/// <summary>
		/// Adds the node under its Key. Nodes with a null key are skipped, and when a key is
		/// already present the node registered first keeps it.
		/// </summary>
		internal void
			RegisterNodeKey(
				TreeNode2
				node)
		{
			if
				(
				null != node.Key
				&&
				!
				nodesByKey.Contains( node.Key )
				)
			{
				nodesByKey.Add(
					node.Key,
					node);
			}
		}

		/// <summary>
		/// Removes the entry for the node's key, whichever node that entry maps to. A null or
		/// unknown key does nothing.
		/// </summary>
		internal void
			UnregisterNodeKey(
				TreeNode2
				node)
		{
			if
				(
				null != node.Key
				&&
				nodesByKey.Contains( node.Key )
				)
			{
				nodesByKey.Remove( node.Key );
			}
		}

		/// <summary>
		/// Moves the node from oldKey to newKey. Either key may be null. newKey is not added if
		/// another entry already holds it, so the node then has no entry.
		/// </summary>
		internal void
			ReplaceNodeKey(
				TreeNode2
				node,
				object
				oldKey,
				object
				newKey)
		{			
			if
				(
				null != oldKey
				&&
				nodesByKey.Contains( oldKey )
				)
			{
				nodesByKey.Remove( oldKey );
			}

			if
				(
				null != newKey
				&&
				!
				nodesByKey.Contains( newKey )
				)
			{
				nodesByKey.Add(
					newKey,
					node);
			}
		}






		internal void
			SetFocusedNode(
				TreeNode2
				node)
		{
			// Setting the node that already has focus does nothing. Otherwise the old and new
			// focused nodes are both invalidated, so both repaint. Only a non-null new node is
			// scrolled into view, and passing null clears focus.
			if
				(
				focusedNode
				!=
				node
				)
			{
				if
					(
					null
					!=
					focusedNode
					)
				{
					InvalidateNode(
						focusedNode );
				}

				focusedNode  =  node;

				if
					(
					null
					!=
					focusedNode
					)
				{
					InvalidateNode(
						node);

					ScrollNodeIntoView(
						node);
				}
			}
		}

		internal bool
			IsNodeTracked(
				TreeNode2
				node)
		{
			return
				selectedNodes.ContainsKey( node );
		}



		internal void
			ApplySelection(
				TreeNode2
				node)
		{
			// The modifier state is read live from Ui.Rendering.KeyboardState. Shift means extend
			// and Control means toggle.
			ApplySelectionWithModifiers(
				node,
				Ui.Rendering.KeyboardState.ShiftPressed,
				Ui.Rendering.KeyboardState.ControlPressed);
		}

		internal void
			ApplySelectionWithModifiers(
				TreeNode2
				node,
				bool
				extend,
				bool
				toggle)
		{
			// With None, only focus moves. With Single, the node becomes the only selection. With
			// Multiple, toggle takes priority over extend when both keys are held, and neither key
			// gives a single selection. Any other mode value is ignored.
			switch
				(
				SelectionBehavior
				)
			{
			default:
				break;
			case	Ui.Controls.SelectionMode.None:
				SetFocusedNode(
					node );
				break;
			case	Ui.Controls.SelectionMode.Single:
				SelectSingleNode(
					node );
				break;
			case	Ui.Controls.SelectionMode.Multiple:
				if
					(
					toggle
					)
				{
					ToggleNodeSelection(
						node );
				}
				else
				if
					(
					extend
					)
				{
					ExtendSelection(
						node );
				}
				else
				{
					SelectSingleNode(
						node );
				}
				break;
			}
		}



	}
}
