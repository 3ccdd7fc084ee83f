namespace Dalronia.Core
{
	using System;
	using System.Collections;
	using Dalronia.n0001;

	internal class PageLabelCollection : ICollection
	{
		private n414F entries;

		public bool IsSynchronized => false;
		public object SyncRoot => null;

		public void CopyTo(Array array, int index) { }
		public int Count => entries.Count;
		public IEnumerator GetEnumerator() => null;

		internal PageLabelCollection(PdfDictionary catalog)
		{
			// Entries are kept under the catalog's PageLabels key.
			entries = new n414F(catalog, "PageLabels", 20);
		}

		public PageLabel this[int index]
		{
			get
			{
				return Resources.Get(entries[index], typeof(PageLabel)) as PageLabel;
			}
			set
			{
				// Only the label's underlying object is stored. The getter wraps it again through
				// Resources.Get.
				entries[index] = value.n02A4;
			}
		}

		public void Clear()
		{
		}

		/// <summary> 
		/// <para> Adds new values to the PageLabels dictionary. </para>
		/// </summary>
		/// <param name="pageNr">The zero-based page number from the start of the document.</param>
		/// <param name="style">The numbering style of the labels in this range.</param>
		/// <param name="prefix">A label prefix for page labels in this range.</param>
		/// <param name="start">The value of the numeric portion for the first page label in the range.</param>
		public void Add(int pageNr, n0663 style, string prefix, int start)
		{
			// The page number is used as the entry index. The label is created with register set
			// to true.
			this[pageNr] = PageLabel.Create(prefix, start, style, true);
		}

		public void RemoveAt(int index)
		{
		}

		public void RemovePage(int pageNr)
		{
		}
	}
}
