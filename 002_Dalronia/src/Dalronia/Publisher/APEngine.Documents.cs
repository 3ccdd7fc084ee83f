namespace Dalronia.Publisher
{
    using System.IO;
    using Dalronia.IO;

    /// <summary>
    /// The Workstation's engine instance, its documents half: the document publisher that opens
    /// and formats the inputs, made on first use (it loads the fonts and the hyphenation data).
    /// The input formats are registered on the publisher by the licence module, as for the static
    /// half.
    /// </summary>
    public sealed partial class APEngine
    {
        private DocumentPublisher processor;

        internal DocumentPublisher Processor
        {
            get
            {
                if (processor == null)
                    processor = new DocumentPublisher(concurrent, null, null);
                return processor;
            }
        }

        /// <summary>
        /// A new output document formatted with the given configuration.
        /// </summary>
        public PublishDocument CreateDocument(PublisherSection sections)
        {
            return new PublishDocument(this, sections);
        }

        /// <summary>
        /// Opens an input that is read as the given format.
        /// </summary>
        public Document2 Load(string path, TransformSourceKind format)
        {
            return new Document2(this, OpenSource(path), format);
        }

        internal DataSource OpenSource(string uri)
        {
            return DataSource.Create(uri, null, null, null, Processor.InputOptions);
        }

        internal DataSource OpenSource(Stream stream, string baseUri, bool ownsStream)
        {
            return DataSource.Create(stream, baseUri, null, null, null, ownsStream, Processor.InputOptions);
        }
    }
}
