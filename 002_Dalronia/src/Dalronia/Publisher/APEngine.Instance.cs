namespace Dalronia.Publisher
{
    using System.IO;
    using System.Xml;
    using Dalronia.IO;

    /// <summary>
    /// The Workstation's engine instance: the document publisher that opens and formats the
    /// inputs, and the formatter configuration the engine was loaded with. The input formats are
    /// registered on the publisher by the licence module, as for the static half.
    /// </summary>
    public sealed partial class APEngine
    {
        private static APEngine instance;
        private readonly DocumentPublisher processor;
        private PublisherSection configuration = new PublisherSection();

        /// <param name="concurrent">Passed to the document publisher: true when the engine may be
        /// used from several threads at once.</param>
        public APEngine(bool concurrent)
        {
            processor = new DocumentPublisher(concurrent, null, null);
            // The first engine the program creates is the one Instance gives.
            if (instance == null)
                instance = this;
        }

        /// <summary>
        /// The first engine created; one is created when there is none yet.
        /// </summary>
        public static APEngine Instance
        {
            get
            {
                if (instance == null)
                    new APEngine(false);
                return instance;
            }
        }

        internal DocumentPublisher Processor
        {
            get { return processor; }
        }

        /// <summary>
        /// Loads the formatter configuration from a file; an empty path keeps the defaults. (An
        /// input is opened by Load(path, format).)
        /// </summary>
        public void Load(string configurationPath)
        {
            configuration = string.IsNullOrEmpty(configurationPath)
                ? new PublisherSection()
                : GetConfiguration(configurationPath);
        }

        /// <summary>
        /// A copy of the engine's configuration: changes to it do not reach the engine.
        /// </summary>
        public PublisherSection GetConfiguration()
        {
            return new PublisherSection(configuration);
        }

        /// <summary>
        /// A configuration read from a file, on top of the defaults.
        /// </summary>
        public PublisherSection GetConfiguration(string fileName)
        {
            PublisherSection section = new PublisherSection();
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                section.Load(reader);
            }
            return section;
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
            return DataSource.Create(uri, null, null, null, processor.InputOptions);
        }

        internal DataSource OpenSource(Stream stream, string baseUri, bool ownsStream)
        {
            return DataSource.Create(stream, baseUri, null, null, null, ownsStream, processor.InputOptions);
        }
    }
}
