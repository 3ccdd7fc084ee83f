namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// The colour space the PDF output gives a bitmap (PdfOutputOptions.GetColorSpace and its
    /// fallback); Default leaves the choice to the writer.
    /// </summary>
    public enum ConfigurationLevel
    {
        Default
    }
}
