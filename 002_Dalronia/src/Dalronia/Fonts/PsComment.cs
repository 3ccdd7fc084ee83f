/*
 * Holds a comment's text as a read-only font object of type Comment; Clone makes a new object with
 * the same string.
 */
namespace Dalronia.Fonts
{
    internal class PsComment : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.Comment; }
        }

        public IFontObject Clone()
        {
            return new PsComment(_comment);
        }

        private string _comment;

        public PsComment(string Comment)
        {
            _comment = Comment;
        }

        public string Value
        {
            get { return _comment; }
        }
    }

}
