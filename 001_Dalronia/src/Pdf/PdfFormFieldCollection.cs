/*
 * Wraps a keyed collection of form fields, turned into PdfFormField objects by Resources.Get and
 * accessed by index.
 */
namespace Dalronia.Pdf
{
  class PdfFormFieldCollection : PdfKeyedCollection
  {
    public PdfFormFieldCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(PdfFormField));
    }

    public PdfFormField this[int index]
    {
      get { return GetItem(index) as PdfFormField; }
      set { SetItem(index, value, value.Owner); }
    }

    /// <summary>
    /// Add assigns to index Count, the position after the last field, through the setter.
    /// </summary>
    public void Add(PdfFormField value) { this[Count] = value; }

    public void Remove(PdfFormField value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
