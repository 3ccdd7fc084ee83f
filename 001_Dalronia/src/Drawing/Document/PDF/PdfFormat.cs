/*
 * Exposes PDF as an output format: Create returns a PdfDocumentWriter with a new DocumentMerger,
 * Configure does nothing, and the format claims the .pdf extension.
 */
namespace Dalronia.Drawing.Document.PDF
{
  class PdfFormat : Faces.IDocumentFactory
  {
    public DocumentContext Create( Core.ProgressTracker progress, Core.ConfigNode config )
    {
      return new PdfDocumentWriter( progress, config, new DocumentMerger() );
    }

    public void Configure( Core.ConfigNode config, bool design, string path ) {}

    public string Name
    {
            get { return "PDF - Portable Document Format"; }
    }

    public string[] Extensions
    {
            get { return new string[] { ".pdf" }; }
    }
  }
}
