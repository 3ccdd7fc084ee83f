/*
 * Wraps an array object as a list of StructureElement items created by Resources.Get;
 * StructureElementListCollection holds lists of this type.
 */
using Dalronia.Structure.Elements;

namespace Dalronia.Pdf
{
  class StructureElementList : PdfArrayCollection
  {
    public StructureElementList(PdfDirectObject array, bool create)
      : base(array, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(StructureElement));
    }

    public StructureElement this[int index]
    {
      get { return GetItem(index) as StructureElement; }
      // Passes the element's Owner to SetItem, so a null element throws before the write.
      set { SetItem(index, value, value.Owner); }
    }

    public void Add(StructureElement value) { this[Count] = value; }

    public void Remove(StructureElement value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
