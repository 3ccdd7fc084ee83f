/*
 * Presents an array object as a list of ints, wrapping each entry as a PdfNumber2.
 */
namespace Dalronia.Pdf
{
  class PdfIntegerCollection : PdfArrayCollection
  {
    public PdfIntegerCollection(PdfDirectObject array, bool create)
      : base(array, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfNumber2));
    }

    public int this[int index]
    {
      // IntValue is read through an as-cast, so an entry that is not a PdfNumber2 throws.
      get { return (GetItem(index) as PdfNumber2).IntValue; }
      set { PdfNumber2 item = PdfFactory.CreateNumber(value); SetItem(index, item, item.Content); }
    }

    public void Add(int value) { this[Count] = value; }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
