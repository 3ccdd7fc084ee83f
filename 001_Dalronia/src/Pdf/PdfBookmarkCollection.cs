/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfBookmark objects, with indexed
 * get and set plus add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfBookmarkCollection : PdfKeyedCollection
  {
    public PdfBookmarkCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfBookmark));
    }

    public PdfBookmark this[int index]
    {
      get { return GetItem(index) as PdfBookmark; }
      set { SetItem(index, value, value.Owner); }
    }

    /// <summary>
    /// Add writes at index Count, the slot just past the current last item.
    /// </summary>
    public void Add(PdfBookmark value) { this[Count] = value; }

    public void Remove(PdfBookmark value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
