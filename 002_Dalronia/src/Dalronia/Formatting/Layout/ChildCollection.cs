/*
 * Holds a box's children in a list in the order they were added and, unlike its base collection,
 * enumerates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Formatting.Layout
{
	internal class ChildCollection : ChildCollection2
	{
		internal readonly List<LayoutBox> items = new List<LayoutBox> ();

		/// <summary>The list itself, under the names the box layout reads it by.</summary>
		internal List<LayoutBox> Items
		{
			get { return items; }
		}

		public void Add (LayoutBox item)
		{
			items.Add (item);
		}

		public int Count
		{
			get { return items.Count; }
		}

		public LayoutBox GetNext (LayoutBox item)
		{
			// Linear search for the first equal entry; an absent item or the last child gives
			// null.
			int i = items.IndexOf (item);

			if (i != -1 && i < items.Count - 1)
				return items[i + 1];

			return null;
		}

		public LayoutBox this[int index]
		{
			get { return items[index]; }
		}

		public override IEnumerator<LayoutBox> GetEnumerator ()
		{
			return (IEnumerator<LayoutBox>)items.GetEnumerator ();
		}
	}
}
