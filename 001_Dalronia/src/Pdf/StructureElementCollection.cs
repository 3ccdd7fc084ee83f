/*
 * Wraps a keyed collection whose items Resources.Get turns into StructureElement objects, with
 * indexed access, appends and removal.
 */
using Dalronia.Structure.Elements;

namespace Dalronia.Pdf
{
  class StructureElementCollection : PdfKeyedCollection
  {
    public StructureElementCollection(PdfDictionary owner, string key, bool create)
      : base(owner, key, create) { }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(StructureElement));
    }

    public StructureElement this[int index]
    {
      get { return GetItem(index) as StructureElement; }
      // SetItem receives the element's Owner, not a Content object, so a null element throws here.
      set { SetItem(index, value, value.Owner); }
    }

    public void Add(StructureElement value) { this[Count] = value; }

    public void Remove(StructureElement value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
