/*
 * Wraps a keyed collection whose items become PdfAnnotation objects through Resources.Get, giving
 * indexed access, appends and removal.
 */
namespace Dalronia.Pdf
{
  class PdfAnnotationCollection : PdfKeyedCollection
  {
    public PdfAnnotationCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfAnnotation));
    }

    public PdfAnnotation this[int index]
    {
      get { return GetItem(index) as PdfAnnotation; }
      // Hands SetItem the annotation's Owner, not a Content object as several sibling collections
      // do.
      set { SetItem(index, value, value.Owner); }
    }

    public void Add(PdfAnnotation value) { this[Count] = value; }

    public void Remove(PdfAnnotation value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
