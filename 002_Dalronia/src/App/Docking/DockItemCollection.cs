using System;
using Ui.Rendering;

namespace App.Docking
{
	/// <summary>
	/// Typed collection of <see cref="DropTargetBase"/> items.
	/// </summary>
	public class DockItemCollection : ItemListBase
	{
		/// <summary>
		/// Adds an object to the end of the collection.
		/// </summary>
		/// <param name="value">
		/// The object to be added to the end of the collection.
		/// The value can be null.
		/// </param>
		public DropTargetBase Add(DropTargetBase value)
		{
			List.Add(value);
			// Returns the same reference it was given, null included, so the call can be used
			// inline.
			return value;
		}

		/// <summary>
		/// Copies the elements of a <see cref="DropTargetBase"/> array to the end of the collection.
		/// </summary>
		/// <param name="c">
		/// The array whose elements are to be added to the end of the collection.
		/// The array itself can not be <see langword="null"/>, but it can contain elements that are <see langword="null"/>.
		/// </param>
		public void AddRange(DropTargetBase[] c)
		{
			// Each element goes through Add in array order. A null array throws before anything is
			// added, and elements added before a failing Add stay in the list.
			foreach (DropTargetBase content in c)
				Add(content);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="value">
		/// The object to remove from the collection.
		/// The value can be <see langword="null"/>.
		/// </param>
		public void Remove(DropTargetBase value)
		{
			List.Remove (value);
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">
		/// The <see cref="Object"/> to insert.
		/// The value can be <see langword="null"/>.
		/// </param>
		public void Insert (int index, DropTargetBase value)
		{
			List.Insert (index, value);
		}

		/// <summary>
		/// Determines whether the collection contains a specific element.
		/// </summary>
		/// <param name="value">
		/// The <see cref="Object"/> to locate in the collection.
		/// The value can be <see langword="null"/>.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the collection contains the specified value; otherwise, <see langword="false"/>.
		/// </returns>
		public bool Contains (DropTargetBase value)
		{
			return List.Contains (value);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a value in the collection.
		/// </summary>
		/// <param name="value">
		/// The <see cref="Object"/> to locate in the collection.
		/// The value can be <see langword="null"/>.
		/// </param>
		public int IndexOf (DropTargetBase value)
		{
			return List.IndexOf (value);
		}

		public DropTargetBase this[int index]
		{
			// The as cast returns null instead of throwing when an entry is not a DropTargetBase.
			// Stored nulls also come back as null, so a null result does not say which case
			// applies. There is no setter, so entries change only through the methods above.
			get { return List [index] as DropTargetBase; }
		}
	}
}
