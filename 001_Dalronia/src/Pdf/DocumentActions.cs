/*
 * Exposes the document-level open and close actions stored under the keys O and C of a wrapped
 * dictionary. Each is read lazily into a cached Action, and a set writes the cache and the entry
 * together.
 */
namespace Dalronia.Pdf
{
    internal class DocumentActions : ActionBase
    {
        internal static ActionBase Factory(PdfDirectObject dictionary)
        {
            return new DocumentActions(dictionary);
        }

        public DocumentActions(PdfDirectObject dictionary) : base(dictionary) { }

        public Action Open
        {
            get
            {
                // A missing or non-dictionary O entry leaves the cache null and is looked up again
                // on the next read. There is no parameterless constructor, so an instance always
                // starts from a given dictionary.
                if (open == null)
                {
                    PdfDictionary hashtable = this.Entries["O"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        open = new Action(hashtable);
                    }
                }
                return open;
            }
            set
            {
                open = value;
                this.Entries["O"] = open.Entries;
            }
        }
        private Action open = null;

        public Action Close
        {
            get
            {
                if (close == null)
                {
                    PdfDictionary hashtable = this.Entries["C"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        close = new Action(hashtable);
                    }
                }
                return close;
            }
            set
            {
                close = value;
                this.Entries["C"] = close.Entries;
            }
        }
        private Action close = null;
    }
}
