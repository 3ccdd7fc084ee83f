/*
 * Wraps a PDF array of integer indices. Create copies the given indices in their given order,
 * while Add inserts at a sorted position, so the array stays ascending only if it started that
 * way.
 */
namespace Dalronia.Core
{
    internal class SelectedIndexCollection : PdfWrapper
    {
        private PdfArray items;

        public static PdfWrapper Factory(PdfDirectObject obj)
        {
            return new SelectedIndexCollection(obj as PdfArray);
        }

        public static SelectedIndexCollection Create(int[] indices)
        {
            PdfArray n = PdfObjectFactory.n033D(0);
            for (int i = 0; i < indices.Length; i++)
            {
                n.Add(PdfObjectFactory.n033B(indices[i]));
            }
            return new SelectedIndexCollection(n);
        }

        public SelectedIndexCollection(PdfArray array) : base(array)
        {
            this.items = array;
        }

        public int this[int index]
        {
            get
            {
                return ((this.items[index] as PdfInteger).n02AF);
            }
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public void Add(int value)
        {
            // The new value goes before the first entry that is greater than it, and equal entries
            // are passed over. With [1, 4, 7], Add(5) stops at 7 and gives [1, 4, 5, 7]. Add(4)
            // also lands before 7 and gives [1, 4, 4, 7], and Add(9) finds nothing larger and
            // appends.
            if (this.Count == 0)
            {
                this.items.Add(PdfObjectFactory.n033B(value));
            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (value < (this.items[i] as PdfInteger).n02AF)
                    {
                        this.items.Insert(i, PdfObjectFactory.n033B(value));
                        return;
                    }
                }
                this.items.Add(PdfObjectFactory.n033B(value));
            }
        }

        public void Remove(int value)
        {
            // Removes only the first entry equal to value; a value that is not present leaves the
            // array unchanged.
            for (int i = 0; i < this.Count; i++)
            {
                if ((this.items[i] as PdfInteger).n02AF == value)
                {
                    this.items.RemoveAt(i);
                    break;
                }
            }
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }
    }
}
