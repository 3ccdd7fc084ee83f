/*
 * Declares the internal partial FontTables class, with a public parameterless constructor whose
 * body is empty.
 */
namespace Dalronia.Drawing.Documents.PDF
{
    internal partial class FontTables
    {
        public FontTables()
        {
        }
    }
}
