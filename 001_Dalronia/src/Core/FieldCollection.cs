/*
 * Exposes an array stored under the given key of the dictionary as a list of Field wrappers. Each
 * item is turned into a Field through Resources.Get, and the list operations defer to the
 * FieldCollectionBase helpers.
 */
namespace Dalronia.Core
{
    internal class FieldCollection : FieldCollectionBase
    {
        public FieldCollection(PdfDictionary dictionary, string key) : base(dictionary, key, false)
        {
        }

        internal override object WrapItem(PdfDirectObject dictionary)
        {
            return (Dalronia.Core.Resources.Get(dictionary, typeof(Field)) as Field);
        }

        public Field this[int index]
        {
            get
            {
                return (this.n3D9D(index) as Field);
            }
            set
            {
                this.n3D9F(index, value, value.n0318);
            }
        }

        public void Add(Field value)
        {
            // Appends by assigning at index Count, one past the last item.
            this[this.Count] = value;
        }

        public void Remove(Field value)
        {
            this.n3DA0(value);
        }

        public void RemoveAt(int index)
        {
            this.n3DA1(index);
        }
    }
}
