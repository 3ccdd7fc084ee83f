/*
 * Wraps an array object whose entries Resources.Get turns into PdfNumberValue items; Create builds
 * such an array from doubles.
 */
namespace Dalronia.Pdf
{
  class PdfNumberValueCollection : PdfArrayCollection
  {
    public PdfNumberValueCollection(PdfDirectObject array)
      : base(array, false) { }

    internal override object CreateItem(PdfDirectObject array)
    {
      return Resources.Get(array, typeof(PdfNumberValue));
    }

    public static PdfNumberValueCollection Create(double[] values)
    {
      // Create nests the values: slot 0 of a one-slot outer array holds an inner array of reals,
      // so {1.5, 2} yields one outer entry that holds two reals, and the collection wraps the
      // outer array.
      PdfArray array = PdfFactory.CreateArray(1);
      array[0] = (PdfObject)PdfFactory.CreateArray(values.Length);
      for (int i = 0; i < values.Length; i++)
        ((PdfObject)array[0] as PdfArray)[i] = (PdfObject)PdfFactory.CreateReal(values[i]);
      return new PdfNumberValueCollection(array);
    }

    public PdfNumberValue this[int index]
    {
      get { return GetItem(index) as PdfNumberValue; }
      set { SetItem(index, value, value.Content); }
    }

    public void Add(PdfNumberValue value) { this[Count] = value; }

    public void Remove(PdfNumberValue value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
