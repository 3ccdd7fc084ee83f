/*
 * Wraps an array object whose entries are themselves StructureElementList wrappers, giving a list
 * of lists built through Resources.Get.
 */
namespace Dalronia.Pdf
{
  class StructureElementListCollection : PdfArrayCollection
  {
    public StructureElementListCollection(PdfDirectObject array, bool create)
      : base(array, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(StructureElementList));
    }

    public StructureElementList this[int index]
    {
      get { return GetItem(index) as StructureElementList; }
      // Stores the inner list's ArrayObject, so setting a null list throws on that access.
      set { SetItem(index, value, value.ArrayObject); }
    }

    public void Add(StructureElementList value) { this[Count] = value; }

    public void Remove(StructureElementList value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
