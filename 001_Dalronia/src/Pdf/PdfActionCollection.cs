/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfAction objects, with list-style
 * indexing, appending and removal.
 */
namespace Dalronia.Pdf
{
  class PdfActionCollection : PdfKeyedCollection
  {
    public PdfActionCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfAction));
    }

    public PdfAction this[int index]
    {
      get { return GetItem(index) as PdfAction; }
      // A null action throws on the Content access before SetItem is reached.
      set { SetItem(index, value, value.Content); }
    }

    public void Add(PdfAction value) { this[Count] = value; }

    public void Remove(PdfAction value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
