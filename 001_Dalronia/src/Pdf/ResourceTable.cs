/*
 * Caches the resource objects of one document in a hashtable that is filled as objects are looked
 * up through the indexers. A lookup by indirect-object number goes through the document's
 * IndirectObjects table and then to the object-based indexer. That indexer gets the resource from
 * Resources.Get with the requested type and stores it. Count, CopyTo and enumeration therefore
 * report only what has been looked up so far. Add brings an object from another document in by
 * copying it. It then returns the resource looked up for the copy.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System;
	using System.Collections;
	using Dalronia.Core;

	/// <summary>
	/// Represents a collection of references to resource objects of
	/// a <b>Document</b>.
	/// </summary>
	internal class ResourceTable : ICollection
	{
		private Document _document;
		/// <summary>
		/// Keyed by the value the object indexer computes. Only the values are exposed through
		/// enumeration and CopyTo.
		/// </summary>
		private Hashtable _items = new Hashtable();

		internal ResourceTable(Document document)
		{
			_document = document;
		}

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="ResourceTable"/>
		/// is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// Synchronization is delegated to the value collection of the hashtable.
			get { return _items.Values.IsSynchronized; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to
		/// the <see cref="ResourceTable"/>.
		/// </summary>
		public object SyncRoot
		{
			get { return _items.Values.SyncRoot; }
		}

		/// <summary>
		/// Copies the entire <see cref="ResourceTable"/> to a compatible
		/// one-dimensional <see cref="Array"/>, starting at the specified
		/// index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is
		/// the destination of the elements copied from
		/// <see cref="ResourceTable"/>.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/>
		/// at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			_items.Values.CopyTo(array, index);
		}

		/// <summary>
		/// Walks the resources of all pages and returns the number of
		/// objects in the collection.
		/// </summary>
		public int CollectAllResources()
		{
			// Iterates the document writer as a sequence of pages. The returned value is the cache
			// size after the walk.
			foreach (Page _page_ in _document.Writer)
			{
				if (_page_.Resources == null)
					continue;
				foreach (var item in _page_.Resources)
				{
					// Only DictionaryEntry items are followed, and other items in the page
					// resources are skipped.
					if (item is DictionaryEntry)
					{
						DictionaryEntry de = (DictionaryEntry)item;
						CollectResources(de.Value as ActionBase);
					}
				}
			}
			return Count;
		}

		private void CollectResources(ActionBase item)
		{
			if (item.Resources == null)
				return;
			// Descends through nested resource dictionaries and stops at any object whose
			// Resources is null.
			foreach (DictionaryEntry de in item.Resources)
			{
				CollectResources(de.Value as ActionBase);
			}
		}

		/// <summary>
		/// Gets the resource object with the specified index.
		/// </summary>
		public ActionBase this[int index]
		{
			get { return this[index, typeof(ActionBase)]; }
		}

		/// <summary>
		/// Gets the resource object with the specified index. The type
		/// parameter defines the creation class of the object.
		/// </summary>
		public ActionBase this[int index, Type type]
		{
			get
			{
				PdfIndirectObject entry = _document.IndirectObjects[index];
				// An index with no indirect object gives null instead of an exception.
				if (entry == null)
					return null;
				return this[entry, type];
			}
		}

		/// <summary>
		/// Gets the resource object for the specified PDF object.
		/// </summary>
		public ActionBase this[PdfObject reference]
		{
			get { return this[reference, typeof(ActionBase)]; }
		}

		/// <summary>
		/// Gets the resource object for the specified PDF object. The type
		/// parameter defines the creation class of the object.
		/// </summary>
		public ActionBase this[PdfObject reference, Type type]
		{
			get
			{
				object key = reference.Direct.Size;
				ActionBase item = Resources.Get(reference, type) as ActionBase;
				// Every lookup stores its result, so a repeated lookup replaces the entry under
				// the same key.
				_items[key] = item;
				return item;
			}
		}

		/// <summary>
		/// Adds the specified resource object.
		/// </summary>
		public ActionBase Add(ActionBase obj)
		{
			// Already part of this document
			if (obj.Content.OwnerDocument == _document)
				return obj;

			PdfObject source;
			// A contained object is copied through its holding object, so the whole container
			// moves into this document.
			if (!obj.Content.IsContained)
				source = obj.Content;
			else
				source = obj.Content.HoldingObject;

			// Copy into this document
			PdfObject copy = _document.Copy(source);
			// A copy that is still contained needs no new indirect-object slot. Otherwise the copy
			// is first registered as a new indirect object.
			if (copy.IsContained)
				return this[copy, obj.GetType()];

			_document.IndirectObjects.Add().Direct = (PdfDirectObject)copy;
			// The runtime type of obj is passed, so the result is created as the same class as the
			// object added.
			return this[copy, obj.GetType()];
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _items.Values.GetEnumerator();
		}
	}
}
