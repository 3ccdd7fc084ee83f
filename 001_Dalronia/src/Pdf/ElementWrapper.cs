/*
 * Presents a keyed collection of name objects as plain strings.
 */
namespace Dalronia.Pdf
{
  class ElementWrapper : PdfKeyedCollection
  {
    public ElementWrapper(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfName));
    }

    public string this[int index]
    {
      // If the stored item is not a PdfName, the as-cast yields null and reading Value throws.
      get { return (GetItem(index) as PdfName).Value; }
      set { PdfName item = PdfFactory.CreateName(value); SetItem(index, item, item.Content); }
    }

    public void Add(string value) { this[Count] = value; }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
