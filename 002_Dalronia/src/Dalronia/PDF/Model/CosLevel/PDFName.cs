/*
 * Wraps a Tag as a PDF name object, so that saving, cloning and both text accessors work through
 * the tag's Name string.
 */
namespace Dalronia.PDF.Model.CosLevel
{
    //Work with Pdf Names
    internal class PDFName : PDFDirect
    {
        public Tag Token;
        public PDFName(Tag token, PDFDocument document)
            :
            base(document)
        {
            this.Token = token;
        }
        /// <summary>
        /// Two names are equal only when their tags and their n1F24 values both match; null or any
        /// object that is not a PDFName gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PDFName))
            {
                return false;
            }
            if (Token.Equals(((PDFName)obj).Token) &&
                n1F24.Equals(((PDFName)obj).n1F24))
            {
                return true;
            }
            return false;
        }
        public override void Save(ObjectWriter writer)
        {
            writer.n53EC(Token.Name);
        }
        /// <summary>
        /// The clone reuses the same Tag, binds to the target document and leaves objectMap unused.
        /// </summary>
        public override PDFObject Clone(PDFDocument document, Dalronia.Collections.KeyValueMap<int, int> objectMap)
        {
            return new PDFName(Token, document);
        }
        public override ObjectType Type()
        {
            return ObjectType.Name;
        }
        public override string GetName()
        {
            return Token.Name;
        }
        public override string GetText()
        {
            return Token.Name;
        }
    }
}
