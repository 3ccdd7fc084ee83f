/*
 * Marks end of input as a font object of type EOF through one shared Instance; Clone returns a
 * separate object, which is not reference-equal to Instance.
 */
namespace Dalronia.Fonts
{
    internal class PsEof : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.EOF; }
        }

        public IFontObject Clone()
        {
            return new PsEof();
        }

        private PsEof() { }

        private static PsEof _instance = new PsEof();

        public static PsEof Instance
        {
            get { return _instance; }
        }

    }

}
