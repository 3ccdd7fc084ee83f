/*
 * Wraps a keyed collection whose items Resources.Get turns into PdfText objects, exposed by index
 * with add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfTextCollection : PdfKeyedCollection
  {
    public PdfTextCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfText));
    }

    public PdfText this[int index]
    {
      get { return GetItem(index) as PdfText; }
      set { SetItem(index, value, value.Content); }
    }

    /// <summary>
    /// Add goes through the setter at index Count, one past the last item.
    /// </summary>
    public void Add(PdfText value) { this[Count] = value; }

    public void Remove(PdfText value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
