/*
 * Lays out binary .doc files. The stream entry point converts the file into named part streams and
 * wraps them in an OPC package. A second overload finds the first part with the WordprocessingML
 * document type and hands it to a SectionFormatter, which prepares the content, lays out the pages
 * and is returned as the page set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dalronia.Charting;
using Dalronia.IO;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Layout.Formatting
{
    internal class Word2003DocPublisher : IStreamProcessor, INamedItem
    {
        #region private fields

        private readonly DocumentFormat options;
        private readonly PublisherContext context;
        private readonly string[] extensions = { ".doc" };
        private readonly string[] contentTypes = { "application/msword" };

        #endregion

        #region Constructor
        public Word2003DocPublisher(PublisherContext context, DocumentFormat options)
        {
            this.context = context;
            this.options = options;
        }
        #endregion

        #region IStreamProcessor Members

        public string[] Extensions
        {
            get { return extensions; }
        }

        public string[] Aliases
        {
            get { return contentTypes; }
        }

        public PageSet Process(Resource source, IRenderContext renderContext, Log log, BoundingBox bounds)
        {
            OpcPackage package;
            try
            {
                List<KeyValuePair<string, Stream>> parts = new List<KeyValuePair<string, Stream>>();
                // The converter fills the list passed by ref with name and stream pairs, which
                // then become the package's parts.
                Dalronia.Charting.Doc.Binary.DocReader.DocConverter.Convert(source.GetContentStream(), ref parts);
                package = OpcPackage.FromStreams(parts, options, context.TagTable, source.Owner, context);
            }
            catch (Exception)
            {
                // Any failure while converting or building the package gives null, and nothing is
                // logged.
                return null;
            }

            try
            {
                // Only archive errors are logged here, with code 0, before returning null; any
                // other exception thrown during layout reaches the caller.
                return Process(package, source, renderContext, log, bounds);
            }
            catch (Compression.Zip.Archive.ArchiveException ex)
            {
                log.Error(ex, 0);
                return null;
            }
        }

        public PageSet Process(OpcPackage package, Resource source, IRenderContext renderContext, Log log, BoundingBox bounds)
        {
            //find WordprocessingML content
            PackagePart part = null;
            ContentType type;
            // The package is enumerated as DictionaryEntry items whose values are PackagePart
            // objects; the loop stops at the first match, so later document parts are ignored.
            foreach (DictionaryEntry item in package)
            {
                type = ((PackagePart)item.Value).Type;
                if (type == ContentType.WordprocessingMLDocument)
                {
                    part = (PackagePart)item.Value;
                    break;
                }
            }
            // A package without a document part gives null rather than an empty page set.
            if (part == null)
                return null;

            {
                //Формирование результирующего документа
                var formatter = new SectionFormatter(source, context, renderContext, part, bounds);
                //Добавляем контент к документу
                formatter.Prepare();
                formatter.LayoutPages();
                return formatter;
            }
        }

        public string Name
        {
            get { return "Word2003Doc"; }
        }

        public bool IsEnabled
        {
            get { return false; }
        }

        #endregion
    }
}
