namespace Dalronia.Publisher
{
    using System.Xml;

    /// <summary>
    /// The Workstation's engine instance, its configuration half: the formatter configuration the
    /// engine was loaded with. The documents half (APEngine.Documents.cs) opens and formats the
    /// inputs with a document publisher made on first use.
    /// </summary>
    public sealed partial class APEngine
    {
        private static APEngine instance;
        private readonly bool concurrent;
        private PublisherSection configuration = new PublisherSection();

        /// <param name="concurrent">Passed to the document publisher: true when the engine may be
        /// used from several threads at once.</param>
        public APEngine(bool concurrent)
        {
            this.concurrent = concurrent;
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
    }
}
