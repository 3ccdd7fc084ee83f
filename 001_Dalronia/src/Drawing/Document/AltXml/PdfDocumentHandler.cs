/*
 * Creates PDF output documents: Create builds an AltDocument from a new font provider and merger,
 * then gives it a PdfWriter built over that same document as its output, so the writer and the
 * document refer to each other.
 */
using Dalronia.Drawing.Document.AltXml.Resources;

namespace Dalronia.Drawing.Document.AltXml
{
    internal class PdfDocumentHandler : Dalronia.Drawing.Document.Faces.IDocumentFactory
    {
        #region Implementation of IDocumentFactory

        public DocumentContext Create(Dalronia.Core.ProgressTracker progressTracker, Dalronia.Core.ConfigNode config)
        {
            var fontProvider = new FontProvider(null, progressTracker, config);
            var pdfDocument = new AltDocument(fontProvider, new DocumentMerger());


            ResourceVisitor pdfPageSetupOptions =
                new PdfWriter(pdfDocument);

            pdfDocument.SetOutput(pdfPageSetupOptions);

            return pdfDocument;
        }

        public void Configure(Dalronia.Core.ConfigNode config, bool createDefault, string designFileName)
        {
        }

        public string Name
        {
            get { return "New PDF"; }
        }

        public string[] Extensions
        {
            // A new array is returned on each read, so a caller that changes it does not affect
            // later reads.
            get { return new[] { ".pdf" }; }
        }

        #endregion
    }
}
