/*
 * Indexes a PDF array of choice options. On read, each direct-object entry becomes a ChoiceOption
 * through the owning document's resource table. On write, the wrapped object is stored back into
 * the array.
 */
namespace Dalronia.Core
{
    using System;

    internal class ChoiceOptionCollection : PdfWrapper
    {
        private PdfArray items;

        public static PdfWrapper Factory(PdfDirectObject obj)
        {
            return new ChoiceOptionCollection(obj as PdfArray);
        }

        public ChoiceOptionCollection(PdfArray array) : base(array)
        {
            this.items = array;
        }

        public ChoiceOption this[int index]
        {
            get
            {
                // An index at or past Count reads as null, and so does an entry that is not a
                // direct object.
                if ((index < this.Count) && ((this.items[index] as PdfDirectObject) != null))
                {
                    return (this.n02A4.n02AB.Resources[(PdfBaseObject) (this.items[index] as PdfDirectObject), typeof(ChoiceOption)] as ChoiceOption);
                }
                return null;
            }
            set
            {
                // Only existing slots can be replaced; an index at or past Count is ignored, so
                // the list grows only through Add.
                if (index < this.Count)
                {
                    this.items[index] = this.n02A4.n02AB.Resources.Add(value).n02A4;
                }
            }
        }

        public void Add(ChoiceOption value)
        {
            // Add stores the option's own n02A4 object directly, while the indexer setter first
            // passes the option through Resources.Add.
            this.items.Add(value.n02A4);
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }
    }
}
