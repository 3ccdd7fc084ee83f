using System;

namespace Dalronia.Collections
{
	/// <summary>
	/// A list that shows its backing array: Items[0 .. Count - 1] are the elements, so callers
	/// change a struct element in place (list.Items[i].Flags |= ...). The array doubles when full.
	/// </summary>
	public class GrowableList<T>
	{
		/// <summary>The backing array; only the first Count entries are elements.</summary>
		public T[] Items;

		private int count;

		public GrowableList()
			: this(4)
		{
		}

		public GrowableList(int capacity)
		{
			Items = new T[Math.Max(capacity, 1)];
		}

		public int Count
		{
			get { return count; }
		}

		public T this[int index]
		{
			get
			{
				if (index < 0 || index >= count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return Items[index];
			}
			set
			{
				if (index < 0 || index >= count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				Items[index] = value;
			}
		}

		/// <summary>Appends the item and returns its index.</summary>
		public int Add(T item)
		{
			if (count == Items.Length)
			{
				Array.Resize(ref Items, Items.Length * 2);
			}
			Items[count] = item;
			return count++;
		}

		/// <summary>
		/// Inserts the item before the element at index (later elements move up by one); -1, the position
		/// past the end as NextIndex gives it, appends.
		/// </summary>
		public void Insert(int index, T item)
		{
			if (index == -1)
			{
				index = count;
			}
			if (index < 0 || index > count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (count == Items.Length)
			{
				Array.Resize(ref Items, Items.Length * 2);
			}
			Array.Copy(Items, index, Items, index + 1, count - index);
			Items[index] = item;
			count++;
		}

		public void Clear()
		{
			Array.Clear(Items, 0, count);
			count = 0;
		}

		/// <summary>Index of the first element; -1 when the list is empty.</summary>
		public int FirstIndex()
		{
			return count > 0 ? 0 : -1;
		}

		/// <summary>Index of the last element; -1 when the list is empty.</summary>
		public int LastIndex()
		{
			return count - 1;
		}

		/// <summary>
		/// The index after <paramref name="index"/>, or -1 past the end; a negative index starts the
		/// walk at the first element.
		/// </summary>
		public int NextIndex(int index)
		{
			int next = index < 0 ? 0 : index + 1;
			return next < count ? next : -1;
		}
	}

	/// <summary>
	/// The name the text-line code gives the growable list.
	/// </summary>
	public class ItemList<T> : GrowableList<T>, IIndexedCollection
	{
		/// <summary>IIndexedCollection: the first index (-1 when empty), where a walk starts.</summary>
		public int GetCount()
		{
			return FirstIndex();
		}

		public int GetCapacity()
		{
			return Items.Length;
		}

		/// <summary>The next index, or -1 past the end.</summary>
		public int GetOffset(int index)
		{
			return NextIndex(index);
		}

		public int GetStart(int index)
		{
			return NextIndex(index);
		}

		public int Advance(int index)
		{
			return NextIndex(index);
		}

		/// <summary>The previous index, or -1 before the first.</summary>
		public int GetEnd(int index)
		{
			return index > 0 ? index - 1 : -1;
		}

		public int GetSpan(int index)
		{
			return GetEnd(index);
		}

		object IIndexedCollection.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (T)value; }
		}
	}
}
