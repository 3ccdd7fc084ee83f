/*
 * Opens a PowerPoint package from a resource stream and turns it into a PresentationDocument page
 * set. The first Process overload opens the stream as an OpcPackage and passes it to the second
 * overload. That overload scans every part, picks the parts typed Presentation and
 * PresentationProperties, builds the document from them and runs the document's Process step
 * before returning it. Null is returned when the archive or stream cannot be read, or when the
 * package has no Presentation part. The class also reports its extension, media type alias and
 * name, and reports itself as not enabled.
 */
using System;
using System.IO;
using Dalronia.Charting;
using Dalronia.Diagnostics;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Paging;
using Dalronia.Packaging;
using Dalronia.Xml;
using ZipException = Compression.Zip.Streams.ZipException;

namespace Dalronia.PresentationExport {
    internal class PptxExporter : IStreamProcessor, INamedItem {
        private readonly DocumentFormat docFormat;
        private readonly PublisherContext publisher;
        private readonly string[] extensions = new[] { ".pptx" };
        private readonly string[] aliases = new[] { "application/vnd.openxmlformats-officedocument.presentationml.presentation" };

        public PptxExporter(PublisherContext publisher, DocumentFormat docFormat) {
            this.publisher = publisher;
            this.docFormat = docFormat;
        }

        public string[] Extensions {
            get { return extensions; }
        }

        public string[] Aliases {
            get { return aliases; }
        }

        public PageSet Process(Resource source, IRenderContext renderContext, Log log, BoundingBox bounds) {
            try {
                // Only ZipException and IOException become a null result. Any other exception
                // thrown while opening or processing reaches the caller.
                return Process(OpcPackage.Open(source.GetContentStream(), false, docFormat, publisher.NameTable, source.Owner, publisher, docFormat.OpenOptions, SourceKind.Presentation), source, renderContext, log, bounds);
            } catch (ZipException) {
                return null;
            } catch (IOException) {
                return null;
            }
        }

        public PageSet Process(OpcPackage package, Resource source, IRenderContext renderContext, Log log, BoundingBox bounds) {
            PackagePart docProps = null;
            PackagePart presentation = null;
            ContentType type;
            // When several parts share a type, the one enumerated last fills that slot.
            foreach (System.Collections.DictionaryEntry entry in package) {
                type = ((PackagePart)entry.Value).Type;
                if (type == ContentType.Presentation) {
                    docProps = (PackagePart)entry.Value;
                }
                if (type == ContentType.PresentationProperties) {
                    presentation = (PackagePart)entry.Value;
                }
            }

            // The properties part may still be null here and is passed on as is. Only a missing
            // Presentation part stops the export.
            if (docProps == null) {
                return null;
            }

            var document = new PresentationDocument(source, docProps, presentation, renderContext, publisher, docFormat, log);
            // The constructor only loads and builds content. Layout and rendering happen in
            // Process, so it runs before the document is returned.
            document.Process();
            return document;
        }

        public string Name {
            get { return "PowerPointPptX"; }
        }

        /// <summary>
        /// Always false, whatever was passed to the constructor.
        /// </summary>
        public bool IsEnabled {
            get { return false; }
        }
    }
}
