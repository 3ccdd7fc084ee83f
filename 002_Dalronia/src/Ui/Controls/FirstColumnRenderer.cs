/*
 * Handles two levels of a NodeTreeControl in special ways: the tree's own root collection, and
 * group-level collections whose parent node sits directly in that root. Group-level items are
 * shifted by the group paddings and can reserve an image box column, which PaintConnectors draws
 * and PaintOverlay extends below the last content. When ExpandGroupToFillSpace is set, BeginPaint
 * recalculates the layout and FillItems stretches the last visible, expanded root node to fill the
 * spare height. FillItems edits the Context bounds in place, so it relies on the layout having
 * filled them in first.
 */
using System;
using System.Collections;

using System.Drawing;
using System.Windows.Forms;

using Ui.Rendering;
using BorderStyle = Ui.Controls.TreeBorderStyle;

namespace Ui.Controls {
	public class FirstColumnRenderer : NodeRenderer	{
		/// <summary>
		/// Compares by reference, so this is true only for the tree's top collection.
		/// </summary>
		public virtual bool IsRootItem(NodeTreeControl tree, BookmarkNodeCollection nodes) { return tree.Nodes == nodes;}

		#region subclass methods

		/// <summary>
		/// The root collection has no Parent, so this returns false for it.
		/// </summary>
		public override bool IsRootLevel(NodeTreeControl tree, BookmarkNodeCollection nodes) {
			return nodes.Parent != null && nodes.Parent.Container == tree.Nodes;
		}

		public override void SetBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, Rectangle bounds) {
			// Rectangle is a struct, so the shifted copy is what base receives. For example, a
			// GroupLeftPadding of 8 turns X 0, Width 200 into X 8, Width 192.
			if ( IsRootLevel(tree, nodes) ) {
				bounds.X		+= tree.GroupLeftPadding;
				bounds.Width	-= tree.GroupLeftPadding;
			}
			base.SetBounds(tree, nodes, bounds);
		}

		public override Ui.Rendering.ItemPadding GetIndent(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics g) {
			if ( IsRootItem(tree, nodes) ) { return Ui.Rendering.ItemPadding.Empty; }
			Ui.Rendering.ItemPadding r = base.GetIndent(tree, nodes, g);
			// When the image box column is both shown and drawn, Left also grows by ImageBoxWidth
			// so the content clears that column.
			if ( nodes.Level > 0 && IsRootLevel(tree, nodes) ) {
				r.Left		+= tree.GroupLeftPadding;
				r.Top		+= tree.GroupTopPadding;
				r.Bottom	+= tree.GroupBottomPadding;
				if ( tree.ShowGroupImageBox && tree.DrawImageBoxColumn ) {
					r.Left +=  tree.ImageBoxWidth;
				}
			}
			return r;
		}

		public override void PaintConnectors(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics g, Rectangle rect, bool flag) {
			if ( !IsRootItem(tree, nodes) ) {
				base.PaintConnectors(tree, nodes, g, rect, flag);

				if ( !flag && IsRootLevel(tree, nodes) ) {
					if ( tree.ShowGroupImageBox && tree.DrawImageBoxColumn ) {
						Rectangle owns = tree.ToClientRectangle(tree.DrawRectangle);
						Rectangle div = nodes.Context.Bounds;
						// True when the group straddles the top edge of the visible area. In that
						// case a closing line is drawn along that edge.
						bool teed = div.Top <= owns.Top && div.Bottom >= owns.Top;

						// This undoes the GroupLeftPadding shift that SetBounds applied, so the
						// strip starts at the column's origin.
						div.X -= tree.GroupLeftPadding;
						div.Width =  tree.ImageBoxWidth;
						g.FillRectangle(tree.GetImageBoxBrush(), div);
						g.DrawLine(tree.GetImageBoxPen(), div.Right, div.Top, div.Right, div.Bottom - 1);
						if ( tree.BorderStyle == BorderStyle.None ) {
							g.DrawLine(tree.GetImageBoxPen(), owns.Right - 1, div.Top, owns.Right - 1, div.Bottom - 1);
							if ( teed ) {
								g.DrawLine(tree.GetImageBoxPen(), div.Right, owns.Top, owns.Right - 1, owns.Top);
							}
							// last stays true only when no visible sibling follows the parent
							// node. In that case a bottom line closes the group.
							bool last = true;
							for ( int i = nodes.Parent.Index + 1; i < nodes.Parent.Container.Count; i++ ){
								TreeNode2 sum = nodes.Parent.Container[i];
								if ( sum.Visible ) {
									last = false;
									break;
								}
							}
							if ( last || div.Bottom > owns.Bottom ) {
								int h = div.Bottom - 1;
								// Keeps the line inside the view. For example, with div.Bottom 500
								// and owns.Bottom 400, h becomes 399.
								if ( h >= owns.Bottom ) {
									h = owns.Bottom - 1;
								}
								g.DrawLine(tree.GetImageBoxPen(), div.Right, h, owns.Right - 1, h);
							}
						}
					}
				}
			}
		}

		public override void AdjustBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, ref Rectangle bounds) {
			if ( IsRootLevel(tree, nodes) && tree.ShowGroupImageBox && tree.DrawImageBoxColumn ) {
				bounds.X			+= tree.ImageBoxWidth;
				bounds.Width		-= tree.ImageBoxWidth;
			}
		}

		public override void BeginPaint(NodeTreeControl tree) {
			if ( tree.ExpandGroupToFillSpace ) {
				tree.RecalculateLayout();
			}
		}

		/// <summary>
		/// Fills the gap below the root content. With a border, only the image box strip and its
		/// edge are drawn; without one, the full width is filled.
		/// </summary>
		public override void PaintOverlay(NodeTreeControl tree, Graphics g, ArrayList items) {
			if ( tree.ShowGroupImageBox ) {
				Rectangle rntd	= tree.Nodes.Context.Bounds;
				Rectangle owns	= tree.ToClientRectangle(tree.DrawRectangle);
				if ( rntd.Bottom < owns.Bottom ) {
					Rectangle div = new Rectangle(owns.Left, rntd.Bottom, owns.Width, owns.Bottom - rntd.Bottom);
					if ( tree.BorderStyle != BorderStyle.None ) {
						div.Width = tree.ImageBoxWidth;
						g.FillRectangle(tree.GetImageBoxBrush(), div);
						g.DrawLine(tree.GetImageBoxPen(), div.Right, div.Top, div.Right, div.Bottom);
					}
					else {
						g.FillRectangle(tree.GetImageBoxBrush(), div);
					}
				}
			}
		}

		public override void FillItems(NodeTreeControl tree, ArrayList items) {
			if ( tree.ExpandGroupToFillSpace ) {
				int ownsHeight	= tree.Nodes.Context.Bounds.Height;
				int drawHeight	= tree.DrawRectangle.Height;
				// For example, a draw height of 400 and a content height of 300 give a diff of
				// 100.
				if ( tree.ScrollGranularity == ScrollUnit.Pixel && ownsHeight < drawHeight ) {
					int diff					= drawHeight - ownsHeight;
					TreeNode2 last				= null;
					for ( int i = tree.Nodes.Count - 1; i >= 0; i-- ){
						TreeNode2 node				= tree.Nodes[i];
						if ( node.Visible && node.Expanded ){
							last						= node;
							break;
						}
					}

					if ( last != null ) {
						Rectangle owns					= tree.Nodes.Context.Bounds; 
						Rectangle bounds				= last.Context.ItemBounds;//Text Bounds
						Rectangle children				= last.Nodes.Context.Bounds;

						// These three rectangles are struct copies, so they must be assigned back
						// below for the growth to take effect.
						owns.Height						+= diff;
						bounds.Height					+= diff;
						children.Height					+= diff;

						tree.Nodes.Context.Bounds		= owns;
						last.Context.ItemBounds			= bounds;
						last.Nodes.Context.Bounds		= children;

						TreeNode2 next					= null;
						for ( int i = tree.Nodes.IndexOf(last) + 1; i <= tree.Nodes.Count - 1; i++){
							if ( tree.Nodes[i].Visible ){
								next						= tree.Nodes[i];
								break;
							}
						}
						if ( next != null ) {
							bool found					= false;
							// Once next is found, it and every later entry in items are moved down
							// by diff.
							foreach ( TreeNode2 ndx in items ) {
								if ( !found && ndx == next ) {
									found					= true;
								}
								if ( found ) {
									Rectangle at			= ndx.Context.Bounds;
									Rectangle text			= ndx.Context.ItemBounds;
									at.Offset(0, diff);
									text.Offset(0, diff);
			
									ndx.Context.Bounds		= at;
									ndx.Context.ItemBounds	= text;
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
