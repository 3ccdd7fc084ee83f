/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfNamedItem objects, offering
 * indexed access, appends and removal.
 */
namespace Dalronia.Pdf
{
  class PdfNamedItemCollection : PdfKeyedCollection
  {
    public PdfNamedItemCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfNamedItem));
    }

    public PdfNamedItem this[int index]
    {
      get { return GetItem(index) as PdfNamedItem; }
      // The stored object is the ParentList of the item's Content, not the Content itself.
      set { SetItem(index, value, value.Content.ParentList); }
    }

    public void Add(PdfNamedItem value) { this[Count] = value; }

    public void Remove(PdfNamedItem value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
