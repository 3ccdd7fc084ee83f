/*
 * Presents a keyed collection of PdfString items as plain strings, creating a new PdfString on
 * every write.
 */
namespace Dalronia.Pdf
{
  class PdfStringCollection : PdfKeyedCollection
  {
    public PdfStringCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfString));
    }

    public string this[int index]
    {
      // An entry that is not a PdfString makes the as-cast null, so reading Value throws.
      get { return (GetItem(index) as PdfString).Value; }
      set { PdfString item = PdfFactory.CreateString(value); SetItem(index, item, item.Content); }
    }

    public void Add(string value) { this[Count] = value; }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
