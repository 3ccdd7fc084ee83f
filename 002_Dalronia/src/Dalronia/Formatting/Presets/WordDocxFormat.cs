/*
 * Acts as the .docx import step. It opens the source stream as an OPC package and looks for the
 * part whose content type is the main wordprocessing document. It gives that part to a
 * ReportFormatter, which is prepared and then laid out before being returned as the page builder.
 * A null result means the package could not be opened or processed, or had no main document part.
 * CanExport is false, so this step only reads documents.
 */
using System;
using System.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Packaging;

namespace Dalronia.Formatting.Presets
{
	using PageBounds = Dalronia.BoundingBox;
	using DocumentSettings = Dalronia.Components.ComponentGroup;
    public class WordDocxFormat : IDataStep, INamed
    {
        private readonly DocumentSettings settings;
        private readonly DocumentPublisher publisher;
        private readonly string[] extensions = new string[] { ".docx" };
        private readonly string[] mimeTypes = new string[] { @"application/vnd.openxmlformats-officedocument.wordprocessingml.document" };

        public WordDocxFormat(DocumentPublisher publisher, DocumentSettings settings)
        {
            this.publisher = publisher;
            this.settings = settings;
        }

        public string[] Extensions { get { return extensions; } }
        public string[] MimeTypes { get { return mimeTypes; } }

        public PageBuilder Process(DataSource source, IProcessingContext context, Log log, PageBounds bounds)
        {
            try
            {
                // Any exception from opening the package, preparing it or laying it out is caught,
                // and null is returned. Callers must treat null as failure, because no error
                // reaches them.
                return this.Process(Dalronia.Packaging.OpcPackage.Open(source.GetStream(), false, settings, publisher.NodeCache, source.Cache, publisher, settings.ElementDefinitions), source, context, log, bounds);
            }
            catch
            {
                return null;
            }
        }

        internal PageBuilder Process(Dalronia.Packaging.OpcPackage package, DataSource source, IProcessingContext context, Log log, PageBounds bounds)
        {
            Dalronia.Packaging.PackagePart mainPart = null;

            // Uses the first part with the main document content type, in the order the package
            // enumerates them. Only the first such part is taken.
            foreach (DictionaryEntry entries in package)
            {
                var type = ((PackagePart)entries.Value).Type;
                if (type == Dalronia.Packaging.ContentType.WordprocessingContentTypes.DocumentMain)
                {
                    mainPart = (Dalronia.Packaging.PackagePart)entries.Value;
                    break;
                }
            }
            // A package without a main document part gives null, the same as a failure.
            if (mainPart == null) return null;

            var formatter = new ReportFormatter(source, publisher, context, mainPart, bounds);
            // Prepare is called before Layout. The formatter is returned only after both have run.
            formatter.Prepare();
            formatter.Layout();
            return formatter;
        }

        public string Name { get { return "Word2007DocX"; } }

        public bool CanExport { get { return false; } }
    }
}
