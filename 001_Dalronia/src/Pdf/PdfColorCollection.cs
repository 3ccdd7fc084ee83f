/*
 * Wraps an array object whose entries become PdfColor items via Resources.Get, exposing them by
 * index with add and remove.
 */
namespace Dalronia.Pdf
{
  class PdfColorCollection : PdfArrayCollection
  {
    public PdfColorCollection(PdfDirectObject array, bool create)
      : base(array, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfColor));
    }

    public PdfColor this[int index]
    {
      // An entry that does not resolve to a PdfColor comes back as null.
      get { return GetItem(index) as PdfColor; }
      set { SetItem(index, value, value.Content); }
    }

    public void Add(PdfColor value) { this[Count] = value; }

    public void Remove(PdfColor value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
