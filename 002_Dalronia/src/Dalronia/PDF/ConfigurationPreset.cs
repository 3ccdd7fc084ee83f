namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// The PDF standard a document is written to conform to; Default conforms to none.
    /// </summary>
    public enum ConfigurationPreset
    {
        Default,
        Standard,
        PdfX,
        PdfX1a2001,
        PdfX1a2003,
        PdfX3,
        PdfX32002,
        PdfX32003,
        PdfA1a,
        PdfA1b
    }
}
