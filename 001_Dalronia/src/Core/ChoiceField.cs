namespace Dalronia.Core
{
    internal class ChoiceField : Field
    {
        /// <summary>
        /// Cached view for SelectedItems. It is filled on the first read that finds V, or by the
        /// setter.
        /// </summary>
        private ArrayView selectedItems;

        public static ChoiceField Create(PdfDictionary dictionary)
        {
            dictionary["FT"] = PdfObjectFactory.n0336("Ch");
            // 0x200000 is the multi-select bit in Ff. Existing flags are replaced.
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x200000L);
            return new ChoiceField(dictionary);
        }

        public ChoiceField(PdfDirectObject obj) : base(obj)
        {
        }

        public ChoiceOptionCollection Options
        {
            get
            {
                PdfArray n = this.n0318["Opt"] as PdfArray;
                // A missing Opt reads as null rather than as an empty collection, so callers must
                // test the result before they use it.
                if (n == null)
                {
                    return null;
                }
                return (Dalronia.Core.Resources.Get(n, typeof(ChoiceOptionCollection)) as ChoiceOptionCollection);
            }
            set
            {
                this.n0318["Opt"] = value.n02A4;
            }
        }

        public int TopIndex
        {
            get
            {
                // An absent or non-integer TI reads as 0; the setter always stores an integer.
                PdfInteger n = this.n0318["TI"] as PdfInteger;
                if (n == null)
                {
                    return 0;
                }
                return n.n02AF;
            }
            set
            {
                this.n0318["TI"] = PdfObjectFactory.n033B(value);
            }
        }

        public SelectedIndexCollection SelectedIndices
        {
            get
            {
                PdfArray n = this.n0318["I"] as PdfArray;
                if (n == null)
                {
                    return null;
                }
                return (Dalronia.Core.Resources.Get(n, typeof(SelectedIndexCollection)) as SelectedIndexCollection);
            }
            set
            {
                this.n0318["I"] = value.n02A4;
            }
        }

        public ArrayView SelectedItems
        {
            get
            {
                if (this.selectedItems != null)
                {
                    return this.selectedItems;
                }
                // The view is built over the field dictionary when V is present. A missing value
                // reads as null.
                if (this.n0318["V"] == null)
                {
                    return null;
                }
                this.selectedItems = new ArrayView(this.n0318, "V", true);
                return this.selectedItems;
            }
            set
            {
                // Assigning only swaps the cached view; this setter does not write V in the
                // dictionary. After a null assignment, the next read rebuilds the view from V if V
                // is present.
                this.selectedItems = value;
            }
        }
    }
}
