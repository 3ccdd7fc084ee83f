/*
 * Wraps a rendition dictionary whose S entry is the name SR and whose R entry is taken from a
 * NamedItemCollection's owner at that collection's key.
 */
namespace Dalronia.Core
{
    internal class ScreenRefParams : MediaRendition {
        NamedItemCollection screenRef = null;

        public static ScreenRefParams Create(bool makeIndirect, NamedItemCollection screen) {
            PdfDictionary dict = PdfObjectFactory.CreateDictionary();
            dict["S"] = (PdfBaseObject)PdfObjectFactory.CreateName("SR");
            // Stores the value the collection's owner holds at its key, not the collection itself.
            dict["R"] = screen.Owner[screen.Key];
            if (makeIndirect) PdfObjectFactory.MakeIndirect(dict);
            return new ScreenRefParams(dict);
        }

        public static ScreenRefParams Create(NamedItemCollection screen) {
            return ScreenRefParams.Create(true, screen);
        }

        public ScreenRefParams(PdfDirectObject obj) : base(obj) { }

        public NamedItemCollection /* [/R] */ ScreenRef {
            get { 
                // Cached after the first read; the setter replaces both the cache and the R entry,
                // so the two stay in step.
                if (screenRef != null) return screenRef;
                screenRef = new NamedItemCollection(Dictionary, "R", false);
                return screenRef;
            }
            set {
                screenRef = value;
                Dictionary["R"] = value.Owner[value.Key];
            }
        }
    }
}
