namespace Dalronia.Xml2PDF
{
    /// <summary>
    /// Reserved1 (-3904) is every bit except the lowest two and the eight named permission bits,
    /// whose sum is 3900; 3900 | 3 = 3903, and ~3903 = -3904. AllowAll (-4) is Reserved1 with all
    /// named bits added: -3904 + 3900 = -4. The lowest two bits stay clear in both, so ORing or
    /// ANDing named flags into either never sets them.
    /// </summary>
    [System.Flags]
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public enum AccessPermissions {
        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved1 = -3904,

        /// <summary>
        /// The reader can print the document?
        /// </summary>
        Print = 4,

        /// <summary>
        /// The reader can modify the content of the document?
        /// </summary>
        Modify = 8,

        /// <summary>
        /// The reader can extract text and graphics?
        /// </summary>
        CopyPaste = 16,

        /// <summary>
        /// The reader can add or modify the text annotations and fill in form fields?
        /// </summary>
        InteractiveAndModifyAnnots = 32,

        /// <summary>
        /// The reader can fill in the form fields (even if <see cref="AccessPermissions.InteractiveAndModifyAnnots"/> is not permitted)?
        /// </summary>
        Interactive = 256,

        /// <summary>
        /// The reader can extract text and graphics (even if <see cref="AccessPermissions.CopyPaste"/> is not permitted)?
        /// </summary>
        Extract = 512,

        /// <summary>
        /// The document can be asembled by the reader (even if <see cref="AccessPermissions.Modify"/> is not permitted)?
        /// </summary>
        Assemble = 1024,

        /// <summary>
        /// The reader can print the document in high quality (even if <see cref="AccessPermissions.Print"/> is not permitted)?
        /// </summary>
        PrintHQ = 2048, // 0x00000800

        /// <summary>
        /// The reader can perform all listed operations.
        /// </summary>
        AllowAll = -4
    }

    /// <summary>
    /// Defines the interface for the object that handles notifications from the <see cref="Publisher"/> objects and generates additional external messages.
    /// </summary>
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public interface IEventsReceiver {
        /// <summary>
        /// Called by the publisher when a new warning occured during the transforming process.
        /// </summary>
        /// <param name="message">Warning text.</param>
        /// <param name="type">Warning type.</param>
        /// <param name="source">Identification of the source object that generated a warning 
        /// (e.g. element of the input XSL-FO document or element of the output PDF-document).</param>
        void OnNewWarning(string message, string type, string source, double level);

        /// <summary>
        /// Called by the publisher to report the progress of a transforming process.
        /// </summary>
        /// <param name="current">Current progress value.</param>
        /// <param name="overall">Maximum progress value.</param>
        void OnProgress(double current, double overall);

        /// <summary>
        /// Called by the publisher when a new processing stage has been started.
        /// </summary>
        /// <param name="description">Stage description text.</param>
        /// <param name="stageWeight">Stage weight.</param>
        void OnBeginStage(string description, double stageWeight);

        /// <summary>
        /// Called by the publisher when a new processing stage has been finished.
        /// </summary>
        /// <param name="description">Stage name.</param>
        /// <param name="parentDescription">Parent stage description text (this parameter is always null).</param>
        void OnEndStage(string description, string parentDescription);
    }

    /// <summary>
    /// Defines the interface for receivers of resolving requests for the mergefield elements.
    /// </summary>
    [System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    public interface IMergeFieldResolver {
        /// <summary>
        /// Resolves the mergefield element.
        /// </summary>
        /// <param name="name">The name of the mergefield element.</param>
        /// <returns>The content of the mergefield element.</returns>
        string ResolveMergeField(
          string name);

        /// <summary>
        /// Gets the current record number.
        /// </summary>
        /// <returns>Current record number.</returns>
        int RecordNumber();

        /// <summary>
        /// Switches to the next record.
        /// </summary>
        bool NextRecord();
    }
}
