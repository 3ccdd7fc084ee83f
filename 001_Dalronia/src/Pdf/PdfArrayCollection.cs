namespace Dalronia.Pdf
{
	using System;

	/// <summary>
	/// Base of the typed collections over a PDF array: each element of the array is given as the
	/// typed object CreateItem makes of it. Without an array (and create false) the collection
	/// is empty.
	/// </summary>
	internal abstract class PdfArrayCollection
	{
		private PdfArray array;

		protected PdfArrayCollection(PdfDirectObject array, bool create)
		{
			this.array = array as PdfArray;
			if (this.array == null && create)
				this.array = PdfFactory.CreateArray();
		}

		internal abstract object CreateItem(PdfDirectObject obj);

		public int Count
		{
			get { return array == null ? 0 : array.Count; }
		}

		protected object GetItem(int index)
		{
			if (array == null || index < 0 || index >= array.Count)
				return null;
			return CreateItem(array[index] as PdfDirectObject);
		}

		/// <summary>
		/// Stores the item's object at the index; the index Count appends.
		/// </summary>
		protected void SetItem(int index, object item, PdfDirectObject content)
		{
			if (array == null)
				throw new InvalidOperationException("The collection has no array.");
			if (index == array.Count)
				array.Add(content);
			else
				array[index] = content;
		}

		protected void RemoveItem(object item)
		{
			for (int i = 0; i < Count; i++)
			{
				if (GetItem(i) == item)
				{
					RemoveItemAt(i);
					return;
				}
			}
		}

		protected void RemoveItemAt(int index)
		{
			array.RemoveAt(index);
		}
	}
}
