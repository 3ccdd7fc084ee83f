/*
 * Walks the items by index. Position starts at -1, so MoveNext must return true before Current
 * reads a valid item.
 */
namespace Dalronia.Core
{
	using System.Collections;

	internal class ItemEnumerator : IEnumerator
	{
		private n41E6 items;
		private int position;

		internal ItemEnumerator(n41E6 items)
		{
			this.items = items;
			position = -1;
		}

		public void Reset()
		{
			position = -1;
		}

		public object Current => items[position];

		public bool MoveNext()
		{
			return ++position < items.Count;
		}
	}
}
