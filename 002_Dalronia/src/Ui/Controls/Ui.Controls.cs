using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;

namespace Ui.Controls
{
	public class GroupNodeCollection : Ui.Rendering.NodeCollection
	{
		/// <summary>
		/// Node order follows Hashtable key enumeration, not insertion order.
		/// </summary>
		internal GroupNodeCollection(Hashtable nodes) 
		{
			foreach (TreeNode2 rec in nodes.Keys)
				this.List.Add(rec);
		}

		public bool Contains(TreeNode2 value) 
		{
			return List.Contains(value);
		}

		public TreeNode2 this[int index]
		{
			// Returns null for an item that is not a TreeNode2.
			get { return List[index] as TreeNode2; }
		}

		public int IndexOf(TreeNode2 value) 
		{
			return List.IndexOf(value);
		}
	}
	
	/// <summary>
	/// Passes the editing TextBox to handlers.
	/// </summary>
	public class EditorEventArgs : EventArgs
	{
		private TextBox textBox;
		
		public EditorEventArgs(TextBox textBox)
		{
			this.textBox = textBox;
		}
		
		public TextBox TextBox
		{
			get { return this.textBox; }
		}
	}
	
	public class NodeEventArgs : EventArgs
	{
		private TreeNode2 node;
		
		public NodeEventArgs(TreeNode2 node)
		{
			this.node = node;
		}
		
		public TreeNode2 Node
		{
			get { return this.node; }
		}
	}
	
	public class NodeCancelEventArgs : CancelEventArgs
	{
		private TreeNode2 node;
		
		public NodeCancelEventArgs(TreeNode2 node)
		{
			this.node = node;
		}
		
		public TreeNode2 Node
		{
			get { return this.node; }
		}
	}
	
	public class NodeLabelEventArgs : NodeCancelEventArgs
	{
		private string label;
		
		/// <summary>
		/// Label is writable so a handler can replace the text. Cancel comes from CancelEventArgs.
		/// </summary>
		public NodeLabelEventArgs(TreeNode2 node, string label) : base(node)
		{
			this.label = label;
		}
		
		public string Label
		{
			get { return this.label; }
			set { this.label = value; }
		}
	}

	public class NodeActionEventArgs : NodeCancelEventArgs
	{
		private object data;
		private DragDropEffects effect;
		
		/// <summary>
		/// Object starts as the node itself. Handlers may replace it and change Effect.
		/// </summary>
		public NodeActionEventArgs(TreeNode2 node, DragDropEffects effect) : base(node)
		{
			this.data = node;
			this.effect = effect;
		}
		
		public DragDropEffects Effect
		{
			get { return this.effect; }
			set { this.effect = value; }
		}

		public object Object
		{
			get { return this.data; }
			set { this.data = value; }
		}
	}
}
