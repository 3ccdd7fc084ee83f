using System.Collections;

namespace Dalronia.Core
{
	/// <summary>
	/// Walks a tree depth first, a node before its children, from the root given. The children of
	/// a node are what the node enumerates, when it is enumerable. The filter decides for each
	/// node whether the walk yields it; the children are walked either way. A null root gives an
	/// empty walk.
	/// </summary>
	internal class TreeEnumerator : IEnumerator
	{
		public enum FilterResult
		{
			/// <summary>The node is yielded.</summary>
			Accept,
			/// <summary>The node is passed over; its children are still walked.</summary>
			Skip
		}

		public delegate FilterResult Filter(object node);

		private readonly object root;
		private readonly Filter filter;
		private Stack pending;
		private object current;

		public TreeEnumerator(object root, Filter filter)
		{
			this.root = root;
			this.filter = filter;
			Reset();
		}

		public object Current
		{
			get { return current; }
		}

		public bool MoveNext()
		{
			while (pending.Count > 0)
			{
				IEnumerator level = (IEnumerator)pending.Peek();
				if (!level.MoveNext())
				{
					pending.Pop();
					continue;
				}
				object node = level.Current;
				IEnumerable children = node as IEnumerable;
				if (children != null) pending.Push(children.GetEnumerator());
				if (filter == null || filter(node) == FilterResult.Accept)
				{
					current = node;
					return true;
				}
			}
			current = null;
			return false;
		}

		public void Reset()
		{
			pending = new Stack();
			current = null;
			if (root != null) pending.Push(new object[] { root }.GetEnumerator());
		}
	}
}
