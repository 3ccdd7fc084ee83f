/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfPage objects, accessed by index
 * with add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfPageCollection : PdfKeyedCollection
  {
    public PdfPageCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfPage));
    }

    public PdfPage this[int index]
    {
      get { return GetItem(index) as PdfPage; }
      // A null page throws on the Content access before SetItem runs.
      set { SetItem(index, value, value.Content); }
    }

    public void Add(PdfPage value) { this[Count] = value; }

    public void Remove(PdfPage value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
