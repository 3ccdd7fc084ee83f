/*
 * Wraps an array object whose entries Resources.Get turns into PdfAnyObject items; Create starts
 * one over a new empty array.
 */
namespace Dalronia.Pdf
{
  class PdfAnyObjectCollection : PdfArrayCollection
  {
    public PdfAnyObjectCollection(PdfDirectObject array)
      : base(array, false) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfAnyObject));
    }

    public static PdfAnyObjectCollection Create()
    {
      return new PdfAnyObjectCollection(PdfFactory.CreateArray(0));
    }

    public PdfAnyObject this[int index]
    {
      get { return GetItem(index) as PdfAnyObject; }
      // Passes the ParentList of the value's Content to SetItem, so a null value or a null Content
      // throws first.
      set { SetItem(index, value, value.Content.ParentList); }
    }

    public void Add(PdfAnyObject value) { this[Count] = value; }

    public void Remove(PdfAnyObject value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
