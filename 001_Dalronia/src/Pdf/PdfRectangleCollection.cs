/*
 * Wraps a keyed collection whose items become PdfRectangle objects through Resources.Get, with
 * indexed get and set, add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfRectangleCollection : PdfKeyedCollection
  {
    public PdfRectangleCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfRectangle));
    }

    public PdfRectangle this[int index]
    {
      // Items that do not resolve to a PdfRectangle read back as null.
      get { return GetItem(index) as PdfRectangle; }
      set { SetItem(index, value, value.Content); }
    }

    public void Add(PdfRectangle value) { this[Count] = value; }

    public void Remove(PdfRectangle value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
