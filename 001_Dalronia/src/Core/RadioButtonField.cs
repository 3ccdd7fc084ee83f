/*
 * Wraps a button-type field. Its Create overloads set FT to Btn and Ff to 0x8000, replacing
 * earlier flags. SelectedValue and Options read V and Opt directly, while Kids caches an
 * ItemCollection over the Kids array.
 */
namespace Dalronia.Core
{
    internal class RadioButtonField : Field
    {
        private ItemCollection kids;

        public RadioButtonField(PdfDirectObject obj) : base(obj)
        {
        }

        public static RadioButtonField Create()
        {
            PdfDictionary dictionary = PdfObjectFactory.n0333();
            dictionary["FT"] = PdfObjectFactory.n0336("Btn");
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x8000L);
            // The parameterless form sets no T entry, and it passes its new dictionary to
            // PdfObjectFactory.n0787, which the overload taking a caller's dictionary does not do.
            PdfObjectFactory.n0787(dictionary);
            return new RadioButtonField(dictionary);
        }

        public static RadioButtonField Create(PdfDictionary dictionary, string name)
        {
            dictionary["FT"] = PdfObjectFactory.n0336("Btn");
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x8000L);
            dictionary["T"] = PdfObjectFactory.n0358(name);
            return new RadioButtonField(dictionary);
        }

        public static RadioButtonField Create(ItemCollection kids)
        {
            // Kids is assigned after Create, so its setter writes the collection's n0760 into the
            // new dictionary.
            RadioButtonField n = Create();
            n.Kids = kids;
            return n;
        }

        public string SelectedValue
        {
            get
            {
                // Only a name V is read; a V of any other type reads as null.
                PdfName n = this.n0318["V"] as PdfName;
                if (n == null)
                {
                    return null;
                }
                return n.Value;
            }
            set
            {
                this.n0318["V"] = PdfObjectFactory.n0336(value);
            }
        }

        public FieldOption Options
        {
            get
            {
                PdfArray n = this.n0318["Opt"] as PdfArray;
                if (n == null)
                {
                    return null;
                }
                return (Dalronia.Core.Resources.Get(n, typeof(FieldOption)) as FieldOption);
            }
            set
            {
                this.n0318["Opt"] = value.n02A4;
            }
        }

        public ItemCollection Kids
        {
            get
            {
                if (this.kids != null)
                {
                    return this.kids;
                }
                PdfArray n = this.n0318["Kids"] as PdfArray;
                if (n != null)
                {
                    this.kids = new ItemCollection(n);
                }
                return this.kids;
            }
            set
            {
                // A null value clears the cache but leaves the Kids entry in place, so the next
                // read builds a fresh collection from that array.
                this.kids = value;
                if (this.kids != null)
                {
                    this.n0318["Kids"] = this.kids.n0760;
                }
            }
        }
    }
}
