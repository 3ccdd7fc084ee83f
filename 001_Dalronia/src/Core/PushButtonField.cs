/*
 * Wraps a button field. Create sets FT to Btn, T to the given name and Ff to 0x10000, which
 * replaces any flags the dictionary already held.
 */
namespace Dalronia.Core
{
    internal class PushButtonField : Field
    {
        public PushButtonField(PdfDirectObject obj) : base(obj)
        {
        }

        public static PushButtonField Create(PdfDictionary dictionary, string name)
        {
            dictionary["FT"] = PdfObjectFactory.n0336("Btn");
            dictionary["T"] = PdfObjectFactory.n0358(name);
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x10000L);
            return new PushButtonField(dictionary);
        }
    }
}
