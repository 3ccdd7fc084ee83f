/*
 * Wraps a button field dictionary. Create either builds a fresh dictionary or stamps a caller's
 * dictionary with FT set to Btn and T set to the given name. The properties then read and write V
 * and Opt directly on the wrapped dictionary, with no cached state.
 */
namespace Dalronia.Core
{
    internal class CheckBoxField : Field
    {
        public static CheckBoxField Create(string name)
        {
            PdfDictionary dictionary = PdfObjectFactory.n0333();
            dictionary["FT"] = PdfObjectFactory.n0336("Btn");
            dictionary["T"] = PdfObjectFactory.n0358(name);
            // Only this overload passes its new dictionary to PdfObjectFactory.n0787; the overload
            // that takes a caller's dictionary skips that step.
            PdfObjectFactory.n0787(dictionary);
            return new CheckBoxField(dictionary);
        }

        public static CheckBoxField Create(PdfDictionary dictionary, string name)
        {
            dictionary["FT"] = PdfObjectFactory.n0336("Btn");
            dictionary["T"] = PdfObjectFactory.n0358(name);
            return new CheckBoxField(dictionary);
        }

        public CheckBoxField(PdfDirectObject obj) : base(obj)
        {
        }

        public string Value
        {
            get
            {
                // V counts only when it is stored as a name; a string or an absent V reads as
                // null.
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
                // The value must be non-null, because its n02A4 object is what gets stored as Opt.
                this.n0318["Opt"] = value.n02A4;
            }
        }
    }
}
