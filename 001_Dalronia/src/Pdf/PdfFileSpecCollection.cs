/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfFileSpec objects, listed by
 * index with add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfFileSpecCollection : PdfKeyedCollection
  {
    public PdfFileSpecCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfFileSpec));
    }

    public PdfFileSpec this[int index]
    {
      get { return GetItem(index) as PdfFileSpec; }
      // Passes the file spec's Owner as the stored object, so a null value throws on that access.
      set { SetItem(index, value, value.Owner); }
    }

    public void Add(PdfFileSpec value) { this[Count] = value; }

    public void Remove(PdfFileSpec value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
