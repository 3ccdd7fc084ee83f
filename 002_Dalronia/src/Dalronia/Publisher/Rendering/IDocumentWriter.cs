using System.IO;

namespace Dalronia.Publisher.Rendering
{
    /// <summary>
    /// An output writer the publishing context hands its pages to (PDF, XPS, SVG, XAML, ALT, TIFF):
    /// Initialize opens the output, WritePage writes each finished page, Finish closes the document.
    /// </summary>
    public interface IDocumentWriter
    {
        void Initialize(Stream stream, Log log, double weight);

        void WritePage(Page page);

        void Finish();
    }
}
