using System;

namespace Dalronia.Publisher
{
    /// <summary>
    /// Output format from conversion.
    /// </summary>
    public enum APDestinationFormat
    {
        /// <summary>
        /// Portable document format.
        /// </summary>
        PDF,
        /// <summary>
        /// XML Paper specification.
        /// </summary>
        XPS,
        /// <summary>
        /// Adobe PostScript format.
        /// </summary>
        PS,
        /// <summary>
        /// Tagged image file format.
        /// </summary>
        TIFF,
        /// <summary>
        /// PDF format based on GDI+ drawning.
        /// </summary>
        GDIPlus,
        /// <summary>
        /// Alt XML output of the laid-out pages.
        /// </summary>
        ALT
    }

    /// <summary>
    /// Input file format.
    /// </summary>
    public enum APSourceFormat
    {
        /// <summary>
        /// Extensible Stylesheet Language Transformations.
        /// </summary>
        XSLT,
        /// <summary>
        /// Formatting Objects language.
        /// </summary>
        FO,
        /// <summary>
        /// Scalable Vector Graphics
        /// </summary>
        SVG,
        /// <summary>
        /// XHTML format
        /// </summary>
        XHTML,
        /// <summary>
        /// Word 2003 XML
        /// </summary>
        Word2003Xml,
        /// <summary>
        /// Word 2007 XML
        /// </summary>
        Word2007Xml,
        /// <summary>
        /// Word 2007 DOCX 
        /// </summary>
        Word2007DocX,
        /// <summary>
        /// Extension not found.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Notifies the start of the stage of processing.
    /// </summary>
    /// <param name="description">Stage description.</param>
    /// <param name="stageWeight">Stage weight: important stages have a larger weight.</param>
    public delegate void BeginStageHandler(
        string description,
        double stageWeight);

    /// <summary>
    /// Notifies on completion of the stage of processing.
    /// </summary>
    /// <param name="description">Stage description.</param>
    /// <param name="parentDescription">Parent stage description.</param>
    public delegate void EndStageHandler(
        string description,
        string parentDescription);

    /// <summary>
    /// Notifies on the processing progress.
    /// </summary>
    /// <param name="current">Current stage processing completion percentage.</param>
    /// <param name="overall">Overall processing completion percentage.</param>
    public delegate void ProgressHandler(
        double current,
        double overall);
    /// <summary>
    ///  Notifies on the processing warnings.
    /// </summary>
    /// <param name="message">Warning message.</param>
    /// <param name="type">Type of warning.</param>
    /// <param name="source">Context of warning.</param>
    /// <param name="level">Significance of warning.</param>
    public delegate void WarningHandler(
        string message,
        string type,
        string source,
        double level);
}
