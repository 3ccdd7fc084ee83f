using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Ui.Rendering;

namespace Ui.Controls
{
	/// <summary>
	/// A sequence of the TabbedGroupsControl: its children (leaves or nested sequences) stand side by side
	/// in Direction (Horizontal left to right, Vertical top to bottom), with a splitter bar between two
	/// neighbours. Each child takes its Percent of the space left after the bars. The root sequence lays
	/// its children out on the control itself, a nested one on a panel of its own.
	/// </summary>
	public class TabGroup : TabNode, IControlStyle
	{
		private Control container;
		private bool ownsContainer;
		private Orientation2 direction;
		private ArrayList children;
		private ArrayList splitters;

		public TabGroup(TabbedGroupsControl owner) : base(owner)
		{
			Initialize(owner, Orientation2.Horizontal, false);
		}

		public TabGroup(TabbedGroupsControl owner, TabNode parent, Orientation2 direction) : base(owner, parent)
		{
			Initialize(new Panel(), direction, true);
		}

		private void Initialize(Control host, Orientation2 dir, bool owns)
		{
			container = host;
			ownsContainer = owns;
			direction = dir;
			children = new ArrayList();
			splitters = new ArrayList();
			container.Resize += new EventHandler(OnContainerResize);
		}

		public TabNode this[int index]
		{
			get { return (TabNode)children[index]; }
		}

		public override int Count
		{
			get { return children.Count; }
		}

		public override bool IsLeaf
		{
			get { return false; }
		}

		public override bool IsGroup
		{
			get { return true; }
		}

		public override Control Control
		{
			get { return container; }
		}

		public Orientation2 Direction
		{
			get { return direction; }
			set
			{
				if (direction != value)
				{
					direction = value;
					// The bars run across the direction, so they are made again
					foreach (SplitterBar bar in splitters)
					{
						container.Controls.Remove(bar);
						bar.Dispose();
					}
					splitters.Clear();
					for (int i = 1; i < children.Count; i++)
						AddSplitter();
					Reposition();
				}
			}
		}

		/// <summary>
		/// True when a child holds the active leaf (with recursive, also deeper down).
		/// </summary>
		public override bool IsActive(bool recursive)
		{
			foreach (TabNode child in children)
			{
				if ((recursive || child.IsLeaf) && child.IsActive(recursive))
					return true;
			}
			return false;
		}

		public int IndexOf(TabNode node)
		{
			return children.IndexOf(node);
		}

		public TabLeaf AddNewLeaf()
		{
			return InsertNewLeaf(children.Count);
		}

		public TabLeaf InsertNewLeaf(int index)
		{
			TabLeaf leaf = new TabLeaf(Context, this);
			Insert(index, leaf, true);
			return leaf;
		}

		public void Add(TabNode node, bool reposition)
		{
			Insert(children.Count, node, reposition);
		}

		/// <summary>
		/// Inserts a node; it takes an equal share (100 / the new count) and the others give up theirs in
		/// proportion.
		/// </summary>
		private void Insert(int index, TabNode node, bool reposition)
		{
			int count = children.Count;
			if (count == 0)
				node.PercentDecimal = 100m;
			else
			{
				decimal share = 100m / (count + 1);
				decimal scale = (100m - share) / 100m;
				foreach (TabNode child in children)
					child.PercentDecimal = child.PercentDecimal * scale;
				node.PercentDecimal = share;
			}
			AddChild(index, node);
			if (reposition)
				Reposition();
		}

		private void AddChild(int index, TabNode node)
		{
			node.SetParent(this);
			children.Insert(index, node);
			container.Controls.Add(node.Control);
			if (children.Count > 1)
				AddSplitter();
		}

		private void AddSplitter()
		{
			SplitterBar bar = new SplitterBar(direction, this);
			splitters.Add(bar);
			container.Controls.Add(bar);
		}

		/// <summary>
		/// Removes the child at index; its share goes to the others in proportion. With dispose the node
		/// leaves the control (RemoveElement) and is disposed.
		/// </summary>
		public void RemoveAt(int index, bool dispose, bool reposition)
		{
			TabNode node = (TabNode)children[index];
			children.RemoveAt(index);
			if (node.Control.Parent == container)
				container.Controls.Remove(node.Control);
			if (splitters.Count > children.Count - 1 && splitters.Count > 0)
			{
				SplitterBar bar = (SplitterBar)splitters[splitters.Count - 1];
				splitters.RemoveAt(splitters.Count - 1);
				container.Controls.Remove(bar);
				bar.Dispose();
			}

			decimal rest = 100m - node.PercentDecimal;
			foreach (TabNode child in children)
				child.PercentDecimal = (rest > 0m) ? child.PercentDecimal * 100m / rest : 100m / children.Count;

			if (dispose)
			{
				Context.RemoveElement(node, true);
				node.Dispose();
			}
			if (reposition)
				Reposition();
		}

		/// <summary>
		/// Puts a node in the place and the share of another; the old node is disposed.
		/// </summary>
		public void Replace(TabNode oldNode, TabNode newNode)
		{
			int index = children.IndexOf(oldNode);
			if (index < 0)
				return;
			newNode.PercentDecimal = oldNode.PercentDecimal;
			newNode.SetParent(this);
			children[index] = newNode;
			if (oldNode.Control.Parent == container)
				container.Controls.Remove(oldNode.Control);
			container.Controls.Add(newNode.Control);
			Reposition();
			oldNode.Dispose();
		}

		/// <summary>
		/// Changes the share of a child by ratio percent (positive grows, negative shrinks); the other
		/// children give or take the difference in proportion.
		/// </summary>
		public void ChangeSpace(TabNode node, int ratio)
		{
			int index = children.IndexOf(node);
			if (index < 0)
				return;
			decimal old = node.PercentDecimal;
			decimal value = Math.Max(0m, Math.Min(100m, old + ratio));
			decimal othersOld = 100m - old;
			decimal othersNew = 100m - value;
			foreach (TabNode child in children)
			{
				if (child != node)
					child.PercentDecimal = (othersOld > 0m) ? child.PercentDecimal * othersNew / othersOld : othersNew / (children.Count - 1);
			}
			node.PercentDecimal = value;
			Reposition();
		}

		public void Clear()
		{
			while (children.Count > 0)
				RemoveAt(0, true, false);
			Reposition();
		}

		/// <summary>
		/// Lays out this sequence and every nested one again (after settings changed while updates were held).
		/// </summary>
		public void UpdateChildren()
		{
			Reposition();
			foreach (TabNode child in children)
			{
				TabGroup group = child as TabGroup;
				if (group != null)
					group.UpdateChildren();
			}
		}

		/// <summary>
		/// Makes sure there is a first leaf to show: the first leaf down the first children, or a new one.
		/// </summary>
		public void MakeFirstVisible()
		{
			if (children.Count == 0)
				AddNewLeaf();
			else
			{
				TabNode first = (TabNode)children[0];
				first.Hidden = false;
				TabGroup group = first as TabGroup;
				if (group != null)
					group.MakeFirstVisible();
				Reposition();
			}
		}

		/// <summary>
		/// Shows every page of every leaf once (so each page's control is created), then brings back the
		/// page each leaf had selected.
		/// </summary>
		public void ActivateAll(bool updateSelection)
		{
			if (!updateSelection)
				Context.BeginSelectionUpdate();
			foreach (TabNode child in children)
			{
				TabGroup group = child as TabGroup;
				if (group != null)
				{
					group.ActivateAll(updateSelection);
					continue;
				}
				TabControl view = child.Control as TabControl;
				if (view == null)
					continue;
				TabPage selected = view.SelectedPage;
				foreach (TabPage page in view.Pages)
					view.SelectedPage = page;
				if (selected != null)
					view.SelectedPage = selected;
			}
			if (!updateSelection)
				Context.EndSelectionUpdate();
		}

		/// <summary>
		/// Rebalances the sequence (the older control's Rebalance(TabVisibility), whose body the control's
		/// RecoverAllVisible repeats): leaves left without pages and sequences left without children are
		/// removed, their share going to their neighbours.
		/// </summary>
		public void RecoverAllVisible(AnchorFlags scope)
		{
			for (int i = children.Count - 1; i >= 0; i--)
			{
				TabNode child = (TabNode)children[i];
				TabGroup group = child as TabGroup;
				if (group != null)
					group.RecoverAllVisible(scope);
				if (child.Count == 0)
					RemoveAt(i, true, false);
			}
			Reposition();
		}

		public override void OnNodeChanged(TabNodeChange change)
		{
			foreach (TabNode child in children)
				child.OnNodeChanged(change);
			switch (change)
			{
				case TabNodeChange.Style:
					foreach (SplitterBar bar in splitters)
						bar.Style = Context.Style;
					break;
				case TabNodeChange.Margins:
				case TabNodeChange.Resized:
				case TabNodeChange.ActiveLeaf:
					Reposition();
					break;
			}
		}

		private void OnContainerResize(object sender, EventArgs e)
		{
			Reposition();
		}

		/// <summary>
		/// Lays the visible children out by their Percent, a bar between two neighbours.
		/// </summary>
		public void Reposition()
		{
			Rectangle area = container.ClientRectangle;
			bool horizontal = (direction == Orientation2.Horizontal);
			int barLength = horizontal ? Context.HorizontalMargin : Context.VerticalMargin;

			ArrayList visible = new ArrayList();
			decimal total = 0m;
			foreach (TabNode child in children)
			{
				if (!child.Hidden)
				{
					visible.Add(child);
					total += child.Percent;
				}
			}
			for (int i = 0; i < splitters.Count; i++)
				((SplitterBar)splitters[i]).Visible = false;
			foreach (TabNode child in children)
				child.Control.Visible = !child.Hidden;

			int length = (horizontal ? area.Width : area.Height) - barLength * Math.Max(0, visible.Count - 1);
			int position = horizontal ? area.X : area.Y;
			int used = 0;
			for (int i = 0; i < visible.Count; i++)
			{
				TabNode child = (TabNode)visible[i];
				int size;
				if (i == visible.Count - 1)
					size = Math.Max(0, length - used);
				else
					size = (total > 0m) ? (int)(length * child.Percent / total) : 0;
				used += size;

				if (horizontal)
					child.Control.SetBounds(position, area.Y, size, area.Height);
				else
					child.Control.SetBounds(area.X, position, area.Width, size);
				position += size;

				if (i < visible.Count - 1)
				{
					SplitterBar bar = (SplitterBar)splitters[i];
					if (horizontal)
						bar.SetBounds(position, area.Y, barLength, area.Height);
					else
						bar.SetBounds(area.X, position, area.Width, barLength);
					bar.Visible = (child.Percent > 0m);
					position += barLength;
				}
			}
		}

		public override void WriteXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Sequence");
			writer.WriteAttributeString("Count", children.Count.ToString());
			writer.WriteAttributeString("Unique", Id.ToString());
			writer.WriteAttributeString("Space", TypeConversions.DecimalToString(PercentDecimal));
			writer.WriteAttributeString("Direction", direction.ToString());
			foreach (TabNode child in children)
				child.WriteXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads a Sequence element (the reader stands on it) and its children; ends on its end tag.
		/// </summary>
		public override void ReadXml(XmlTextReader reader)
		{
			int count = Convert.ToInt32(reader.GetAttribute("Count"));
			Id = Convert.ToInt32(reader.GetAttribute("Unique"));
			PercentDecimal = TypeConversions.StringToDecimal(reader.GetAttribute("Space"));
			string dir = reader.GetAttribute("Direction");
			if (dir != null)
				Direction = (Orientation2)Enum.Parse(typeof(Orientation2), dir);
			bool isEmpty = reader.IsEmptyElement;

			for (int i = 0; i < count; i++)
			{
				do
				{
					if (!reader.Read())
						throw new ArgumentException("An element was expected but could not be read in");
				}
				while (reader.NodeType != XmlNodeType.Element);

				TabNode node;
				if (reader.Name == "Sequence")
					node = new TabGroup(Context, this, Orientation2.Horizontal);
				else if (reader.Name == "Leaf")
					node = new TabLeaf(Context, this);
				else
					throw new ArgumentException("Unknown element was encountered");

				// The child's share is read from its Space attribute
				AddChild(children.Count, node);
				node.ReadXml(reader);
			}

			if (!isEmpty)
			{
				while (reader.NodeType != XmlNodeType.EndElement || reader.Name != "Sequence")
				{
					if (!reader.Read())
						throw new ArgumentException("End of 'Sequence' element expected but missing");
				}
			}
			Reposition();
		}

		public override void Dispose()
		{
			container.Resize -= new EventHandler(OnContainerResize);
			foreach (TabNode child in children)
				child.Dispose();
			children.Clear();
			foreach (SplitterBar bar in splitters)
				bar.Dispose();
			splitters.Clear();
			if (ownsContainer)
				container.Dispose();
		}

		#region IControlStyle (the splitter bars between the children)
		bool IControlStyle.HitTest(SplitterBar bar)
		{
			return splitters.Contains(bar);
		}

		/// <summary>
		/// A bar moves between the outer edges of its two neighbours, less their minimum sizes (screen coordinates).
		/// </summary>
		bool IControlStyle.TryGetBounds(SplitterBar bar, ref Rectangle bounds)
		{
			int index = splitters.IndexOf(bar);
			if (index < 0 || index + 1 >= children.Count)
				return false;
			TabNode before = (TabNode)children[index];
			TabNode after = (TabNode)children[index + 1];
			Rectangle first = before.Control.Bounds;
			Rectangle second = after.Control.Bounds;
			Rectangle area = Rectangle.Union(first, second);
			if (direction == Orientation2.Horizontal)
			{
				area.X += before.MinimumSize.Width;
				area.Width -= before.MinimumSize.Width + after.MinimumSize.Width;
			}
			else
			{
				area.Y += before.MinimumSize.Height;
				area.Height -= before.MinimumSize.Height + after.MinimumSize.Height;
			}
			bounds = container.RectangleToScreen(area);
			return true;
		}

		/// <summary>
		/// A bar dragged by offset pixels moves that much share from one neighbour to the other.
		/// </summary>
		void IControlStyle.SetHover(SplitterBar bar, int offset)
		{
			int index = splitters.IndexOf(bar);
			if (index < 0 || index + 1 >= children.Count || offset == 0)
				return;
			TabNode before = (TabNode)children[index];
			TabNode after = (TabNode)children[index + 1];
			int pixels = (direction == Orientation2.Horizontal)
				? before.Control.Width + after.Control.Width
				: before.Control.Height + after.Control.Height;
			if (pixels <= 0)
				return;
			decimal pair = before.PercentDecimal + after.PercentDecimal;
			decimal delta = pair * offset / pixels;
			delta = Math.Max(-before.PercentDecimal, Math.Min(after.PercentDecimal, delta));
			before.PercentDecimal += delta;
			after.PercentDecimal -= delta;
			Reposition();
		}

		Color IControlStyle.ForeColor
		{
			get { return container.BackColor; }
		}

		Color IControlStyle.BackColor
		{
			get { return container.BackColor; }
		}

		int IControlStyle.Opacity
		{
			get { return (direction == Orientation2.Horizontal) ? Context.HorizontalMargin : Context.VerticalMargin; }
		}

		VisualStyle IControlStyle.Style
		{
			get { return Context.Style; }
		}
		#endregion
	}
}
