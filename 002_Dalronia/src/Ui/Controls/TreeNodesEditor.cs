/*
 * Design-time editor that edits a BookmarkNodeCollection in a modal dialog and, on OK, writes the
 * changes back into the original nodes. SyncAndUpdateNodes matches dialog nodes to originals
 * through ClonedFrom, copies their values back, removes originals with no match, inserts nodes
 * that are new, then recurses into each matched pair's children. Every node removed or added also
 * leaves or joins the design container together with all its descendants.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Ui.Controls
{
	public class TreeNodesEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
										 object value)
		{
			if (context != null && context.Instance != null && provider!=null)
			{
				// The original collection is changed in place and returned as the same object.
				BookmarkNodeCollection nodes = value as BookmarkNodeCollection;
				NodesEditorDialog dlg = new NodesEditorDialog(nodes);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					SyncAndUpdateNodes(nodes, dlg.Nodes, context);

					nodes.CollectionWrapper.UpdateSite();

					context.OnComponentChanged();
				}
			}
			return value;
		}

		private void SyncAndUpdateNodes(BookmarkNodeCollection oldNodes, BookmarkNodeCollection newNodes,
										ITypeDescriptorContext context)
		{
			Hashtable newNodesTable = new Hashtable();
			foreach (TreeNode2 node in newNodes)
			{
				if (node.ClonedFrom != null)
				{
					// A second dialog node cloned from the same original makes Hashtable.Add
					// throw.
					newNodesTable.Add(node.ClonedFrom, node.ClonedFrom);
					node.ClonedFrom.CopyFrom(node);
				}
			}

			int oldCount = oldNodes.Count;
			for (int i = 0; i < oldCount; i++)
			{
				TreeNode2 node = oldNodes[i];
				if (!newNodesTable.ContainsKey(node))
				{
					oldNodes.Remove(node);
					context.Container.Remove(node);
					RemoveComponent(node, context);
					// Stepping back after Remove keeps the next node, which has moved into slot i,
					// from being skipped.
					i--;
					oldCount--;
				}
			}

			int count = newNodes.Count;
			for (int i = 0; i < count; i++)
			{
				TreeNode2 node = newNodes[i];
				if (node.ClonedFrom == null)
				{
					// New nodes are inserted at their index in the dialog's list.
					oldNodes.Insert(i, node);
					context.Container.Add(node);
					AddComponent(node, context);
				}
			}

			foreach (TreeNode2 node in newNodes)
			{
				if (node.ClonedFrom != null)
				{
					SyncAndUpdateNodes(node.ClonedFrom.Nodes, node.Nodes, context);
				}
			}
		}

		private void AddComponent(TreeNode2 workspaceNode, ITypeDescriptorContext context)
		{
			foreach (TreeNode2 node in workspaceNode.Nodes)
			{
				context.Container.Add(node);
				AddComponent(node, context);
			}
		}

		private void RemoveComponent(TreeNode2 workspaceNode, ITypeDescriptorContext context)
		{
			foreach (TreeNode2 node in workspaceNode.Nodes)
			{
				context.Container.Remove(node);
				RemoveComponent(node, context);
			}
		}
	}
}
