/*
 * Wraps one entry of a choice field's option list. An entry is either a plain string or a
 * two-element array that holds the export value and then the display text. Create builds the array
 * form, and each getter branches on which form is wrapped.
 */
namespace Dalronia.Core
{
    internal class ChoiceOption : PdfWrapper
    {
        public static PdfWrapper Factory(PdfDirectObject obj)
        {
            return new ChoiceOption(obj);
        }

        private ChoiceOption(PdfDirectObject obj) : base(obj)
        {
        }

        public static ChoiceOption Create(string text)
        {
            PdfArray array = PdfObjectFactory.n033D(2);
            // Both slots get the same text, so the export value and the display text start out
            // equal; for example, Create("Red") holds ["Red", "Red"].
            array[0] = PdfObjectFactory.n0358(text);
            array[1] = PdfObjectFactory.n0358(text);
            return new ChoiceOption(array);
        }

        public ChoiceOption(PdfArray array) : base(array)
        {
        }

        public string Value
        {
            get
            {
                // Value answers only for the plain-string form; an option in array form reads as
                // null here.
                if ((this.n02A4 as PdfString) != null)
                {
                    return (this.n02A4 as PdfString).Value;
                }
                return null;
            }
            set
            {
                this.n0760 = PdfObjectFactory.n0358(value);
            }
        }

        public string ExportValue
        {
            get
            {
                // A plain-string option is both the export value and the text.
                if ((this.n02A4 as PdfString) != null)
                {
                    return (this.n02A4 as PdfString).Value;
                }
                return (((this.n02A4 as PdfArray)[0] as PdfString).Value);
            }
            // Requires the array form, because slot 0 of n0760 is replaced. A plain-string option
            // has no slot to write.
            set
            {
                (this.n0760 as PdfArray)[0] = PdfObjectFactory.n0358(value);
            }
        }

        public string Text
        {
            get
            {
                if ((this.n02A4 as PdfString) != null)
                {
                    return (this.n02A4 as PdfString).Value;
                }
                return (((this.n02A4 as PdfArray)[1] as PdfString).Value);
            }
            // Writes slot 1, the display text, and likewise requires the array form.
            set
            {
                (this.n0760 as PdfArray)[1] = PdfObjectFactory.n0358(value);
            }
        }
    }
}
