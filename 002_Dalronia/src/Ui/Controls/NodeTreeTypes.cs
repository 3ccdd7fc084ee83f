using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Drawing;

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
	/// <summary>
	/// Handles an event about one node of a NodeTreeControl.
	/// </summary>
	public delegate void NodeEventHandler(NodeTreeControl tree, NodeEventArgs e);

	/// <summary>
	/// Handles an event that may cancel what is about to happen to a node.
	/// </summary>
	public delegate void NodeCancelEventHandler(NodeTreeControl tree, NodeCancelEventArgs e);

	/// <summary>
	/// Handles the start or end of a node's label edit.
	/// </summary>
	public delegate void NodeLabelEventHandler(NodeTreeControl tree, NodeLabelEventArgs e);

	/// <summary>
	/// Handles a mouse action (a drag start) on a node.
	/// </summary>
	public delegate void NodeActionEventHandler(NodeTreeControl tree, NodeActionEventArgs e);

	/// <summary>
	/// Handles a drag over one node or group.
	/// </summary>
	public delegate void NodeDragEventHandler(NodeTreeControl tree, TreeNode2 node, DragEventArgs e);

	/// <summary>
	/// Handles NodeTreeControl.EditorOpened: the text box of the inline label editor.
	/// </summary>
	public delegate void EditorEventHandler(NodeTreeControl tree, EditorEventArgs e);

	/// <summary>
	/// Where a node or a node collection lies in the tree and the sizes the layout measured for it.
	/// </summary>
	public class NodeContext
	{
		private NodeTreeControl ownerTree;
		private TreeNode2 parentNode;
		private Rectangle bounds;
		private Rectangle itemBounds;
		private Size size;
		private bool invalid = true;

		public NodeTreeControl OwnerTree
		{
			get { return ownerTree; }
			set { ownerTree = value; }
		}

		public TreeNode2 ParentNode
		{
			get { return parentNode; }
			set { parentNode = value; }
		}

		/// <summary>
		/// The whole area of the node (or collection), children excluded.
		/// </summary>
		public Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		/// <summary>
		/// The area of the node's own content (text, image and check box).
		/// </summary>
		public Rectangle ItemBounds
		{
			get { return itemBounds; }
			set { itemBounds = value; }
		}

		/// <summary>
		/// The measured size of the node.
		/// </summary>
		public Size Size
		{
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// True while the node's content must be measured again.
		/// </summary>
		public bool IsInTreeView
		{
			get { return invalid; }
		}

		/// <summary>
		/// Marks the content as changed, so the next layout measures it again.
		/// </summary>
		public void Invalidate()
		{
			invalid = true;
		}

		/// <summary>
		/// Drops the layout results before a new layout pass.
		/// </summary>
		public void Reset()
		{
			bounds = Rectangle.Empty;
			itemBounds = Rectangle.Empty;
			invalid = true;
		}
	}

	/// <summary>
	/// The child nodes of a NodeTreeControl or of a TreeNode2.
	/// </summary>
	public class BookmarkNodeCollection : Ui.Rendering.NodeCollection
	{
		private TreeNode2 parent;
		private NodeTreeControl tree;
		private NodeContext context = new NodeContext();

		public BookmarkNodeCollection(NodeTreeControl tree)
		{
			this.tree = tree;
			context.OwnerTree = tree;
		}

		public BookmarkNodeCollection(TreeNode2 parent)
		{
			this.parent = parent;
			context.ParentNode = parent;
		}

		public NodeContext Context
		{
			get { return context; }
		}

		/// <summary>
		/// The node that owns the collection; null for the tree's top level.
		/// </summary>
		public TreeNode2 Parent
		{
			get { return parent; }
		}

		public TreeNode2 ParentNode
		{
			get { return parent; }
		}

		/// <summary>
		/// The owner tree's layout, which places and paints this collection.
		/// </summary>
		public IControlLayout Observer
		{
			get { return context.OwnerTree != null ? context.OwnerTree.RenderBehavior : null; }
		}

		/// <summary>
		/// 0 for the tree's top level, one more for each parent node.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				for (TreeNode2 node = parent; node != null; node = node.Parent)
					level++;
				return level;
			}
		}

		public TreeNode2 this[int index]
		{
			get { return (TreeNode2)List[index]; }
		}

		public int Add(TreeNode2 node)
		{
			return List.Add(node);
		}

		public void Insert(int index, TreeNode2 node)
		{
			List.Insert(index, node);
		}

		public void Remove(TreeNode2 node)
		{
			List.Remove(node);
		}

		public int IndexOf(TreeNode2 node)
		{
			return List.IndexOf(node);
		}

		public bool Contains(TreeNode2 node)
		{
			return List.Contains(node);
		}

		/// <summary>
		/// Sets the owner tree of the collection and of every node below it.
		/// </summary>
		internal void SetOwner(NodeTreeControl tree)
		{
			context.OwnerTree = tree;
			foreach (TreeNode2 node in InnerList)
				node.SetOwner(tree);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((TreeNode2)value).Attach(parent, this, context.OwnerTree);
			if (context.OwnerTree != null)
				context.OwnerTree.InvalidateLayout();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			TreeNode2 node = (TreeNode2)value;
			node.Attach(null, null, null);
			node.IsDetached = true;
			if (context.OwnerTree != null)
				context.OwnerTree.InvalidateLayout();
		}

		protected override void OnClear()
		{
			foreach (TreeNode2 node in InnerList)
			{
				node.Attach(null, null, null);
				node.IsDetached = true;
			}
		}

		protected override void OnClearComplete()
		{
			if (context.OwnerTree != null)
				context.OwnerTree.InvalidateLayout();
		}

		/// <summary>
		/// The number of nodes that are shown.
		/// </summary>
		public int VisibleCount
		{
			get
			{
				int count = 0;
				foreach (TreeNode2 node in InnerList)
					if (node.Visible)
						count++;
				return count;
			}
		}

		/// <summary>
		/// The index of the first shown node, or -1.
		/// </summary>
		public int FirstVisibleIndex
		{
			get
			{
				for (int i = 0; i < Count; i++)
					if (this[i].Visible)
						return i;
				return -1;
			}
		}

		/// <summary>
		/// The index of the last shown node, or -1.
		/// </summary>
		public int LastVisibleIndex
		{
			get
			{
				for (int i = Count - 1; i >= 0; i--)
					if (this[i].Visible)
						return i;
				return -1;
			}
		}

		/// <summary>
		/// The index of the first node whose laid-out area reaches down to y (Count when none does).
		/// </summary>
		public int IndexFromY(int y)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Context.Bounds.Bottom >= y)
					return i;
			return Count;
		}

		public int GetFirstIndexAt(int y)
		{
			return IndexFromY(y);
		}

		public TreeNode2 GetFirstNode()
		{
			return Count > 0 ? this[0] : null;
		}

		/// <summary>
		/// The last node below the collection in depth-first order.
		/// </summary>
		public TreeNode2 GetLastNode()
		{
			return Count > 0 ? this[Count - 1].LastNode : null;
		}

		public TreeNode2 GetFirstVisibleNode()
		{
			int index = FirstVisibleIndex;
			return index >= 0 ? this[index] : null;
		}

		/// <summary>
		/// The last shown node below the collection, expanded nodes opened.
		/// </summary>
		public TreeNode2 GetLastVisibleNode()
		{
			int index = LastVisibleIndex;
			return index >= 0 ? this[index].LastVisibleNode : null;
		}

		/// <summary>
		/// The first shown node (the Home key's target).
		/// </summary>
		public TreeNode2 FirstNode()
		{
			return GetFirstVisibleNode();
		}

		/// <summary>
		/// The last shown node (the End key's target).
		/// </summary>
		public TreeNode2 LastNode()
		{
			return GetLastVisibleNode();
		}
	}

	/// <summary>
	/// Measures, places, paints and answers for the nodes of a NodeTreeControl (node.Observer, LayoutStyle):
	/// the members its callers use (TreeNode2.2.cs, NodeTreeControl .4 to .8); NodeRenderer2 implements it.
	/// </summary>
	public interface IViewController
	{
		void Initialize(NodeTreeControl tree);
		void Uninitialize(NodeTreeControl tree);
		void OnOwnerResized(NodeTreeControl tree);
		TreeNode2 HitTest(NodeTreeControl tree, Point point);
		void FillItems(NodeTreeControl tree, ArrayList items);
		void Paint(NodeTreeControl tree, Graphics graphics, ArrayList items);
		void Paint(NodeTreeControl tree, TreeNode2 node, Graphics graphics, Rectangle clipRect, int leftIndent, int rightIndent);
		Size MeasureNode(NodeTreeControl tree, TreeNode2 node, Graphics graphics);
		Rectangle ArrangeNode(NodeTreeControl tree, TreeNode2 node, Point location);
		void SetNodeBounds(NodeTreeControl tree, TreeNode2 node, Rectangle bounds);
		bool IntersectsWith(NodeTreeControl tree, TreeNode2 node, Rectangle rect, bool useClientRect);
		Rectangle GetTextBounds(NodeTreeControl tree, TreeNode2 node);
		Font GetFont(NodeTreeControl tree, TreeNode2 node);
		bool CanSelectNode(NodeTreeControl tree, TreeNode2 node);
		bool CanSelect(NodeTreeControl tree, TreeNode2 node);
		bool IsSelectable(NodeTreeControl tree, TreeNode2 node);
		bool CanExpand(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser);
		bool CanCollapse(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser);
		bool OnBeforeExpand(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser);
		bool OnBeforeCollapse(NodeTreeControl tree, TreeNode2 node, bool processing, bool byUser);
		bool CanShowTooltip(NodeTreeControl tree, TreeNode2 node);
		bool MouseDown(NodeTreeControl tree, TreeNode2 node, MouseButtons button, Point point);
		bool MouseUp(NodeTreeControl tree, TreeNode2 node, MouseButtons button, Point point);
		bool DoubleClick(NodeTreeControl tree, TreeNode2 node, Point point);
		void OnNodeHover(NodeTreeControl tree, TreeNode2 node);
		void DragEnter(NodeTreeControl tree, TreeNode2 node, DragEventArgs e);
		void DragOver(NodeTreeControl tree, TreeNode2 node, DragEventArgs e);
		void DragLeave(NodeTreeControl tree, TreeNode2 node);
		void DragDrop(NodeTreeControl tree, TreeNode2 node, DragEventArgs e);
		void NodeClicked(NodeTreeControl tree, TreeNode2 node);
		void NodeCheckStateChanged(NodeTreeControl tree, TreeNode2 node);
		void NodeVisibleChanged(NodeTreeControl tree, TreeNode2 node);
		void NodeExpandedChanged(NodeTreeControl tree, TreeNode2 node);
		void NodeSelectableChanged(NodeTreeControl tree, TreeNode2 node);
	}

	/// <summary>
	/// Places the nodes of a collection and paints what connects them (NodeRenderer, FirstColumnRenderer).
	/// </summary>
	public interface IControlLayout
	{
		void Initialize(NodeTreeControl tree);
		void Uninitialize(NodeTreeControl tree);
		Ui.Rendering.ItemPadding GetIndent(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics graphics);
		void SetBounds(NodeTreeControl tree, BookmarkNodeCollection nodes, Rectangle bounds);
		bool IntersectsWith(NodeTreeControl tree, BookmarkNodeCollection nodes, Rectangle rect);
		void PaintConnectors(NodeTreeControl tree, BookmarkNodeCollection nodes, Graphics graphics, Rectangle clipRect, bool showLines);
		bool MouseDown(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node, MouseButtons button, Point point);
		bool DoubleClick(NodeTreeControl tree, BookmarkNodeCollection nodes, TreeNode2 node, Point point);
		void ResetSelection(NodeTreeControl tree, BookmarkNodeCollection nodes);
		void OnOwnerResized(NodeTreeControl tree);
		void Paint(NodeTreeControl tree, Graphics graphics, ArrayList items);
		void FillItems(NodeTreeControl tree, ArrayList items);
	}
}
