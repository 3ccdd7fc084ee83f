namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// The filter the PDF output gives a bitmap's samples (PdfOutputOptions.GetColorSpace and its
    /// fallback); Default leaves the choice to the writer.
    /// </summary>
    public enum ConfigurationLevel
    {
        Default,
        Flate,
        Dct
    }
}
