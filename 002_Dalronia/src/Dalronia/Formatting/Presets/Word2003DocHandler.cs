/*
 * Reads Word .doc input as a data step. The source stream is converted into named part streams,
 * those streams become an OPC package, and the package's main document part is laid out by a
 * ReportFormatter, which is returned as the PageBuilder. Errors during conversion or package
 * building return null without logging. A ProcessingException from the second stage is logged and
 * also yields null, as does a package with no main document part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.IO;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Collections;
using App.Drawing.Shapes;

namespace Dalronia.Formatting.Presets
{
	using PageBounds = Dalronia.BoundingBox;
	using DocumentSettings = Dalronia.Components.ComponentGroup;
	using PackageModel = Dalronia.Packaging.OpcPackage;
	using ProcessingException = global::Office.Binary.Parts.ProcessingException;
    public class Word2003DocHandler : IDataStep, INamed
    {
        private readonly DocumentSettings generator;
        private readonly DocumentPublisher parameters;

        public Word2003DocHandler(DocumentPublisher parameters, DocumentSettings generator)
        {
            this.parameters = parameters;
            this.generator = generator;
        }

        /// <summary>
        /// Extensions and MimeTypes return these arrays themselves, so writing into a returned
        /// array changes what the handler advertises.
        /// </summary>
        readonly string[] supportedext = new[] {".doc"};

        public string[] Extensions
        {
            get { return supportedext; }
        }

        readonly string[] supportedtypes = new[] {"application/msword"};

        public string[] MimeTypes
        {
            get { return supportedtypes; }
        }

        public PageBuilder Process(DataSource source, IProcessingContext detailSearch, Log log, PageBounds abortHandle)
        {
            PackageModel generatedDocument;

            try
            {
                // The list is passed by ref to Convert, which may fill or replace it, and
                // FromStreams reads whatever list results.
                List<KeyValuePair<string, Stream>> content=new List<KeyValuePair<string, Stream>>();
                ConvertHelper.Convert(source.GetStream(),ref content);

                generatedDocument=PackageModel.FromStreams(content, 
                    generator, parameters.NodeCache, source.Cache, this.parameters);
            }
            catch (WordDocWriteException)
            {
                // Conversion or package errors end with null and leave nothing in the log.
                return null;
            }
            catch (Exception)
            {
                return null;
            }

            // Only ProcessingException is caught here, so any other exception from finding the
            // part or laying it out reaches the caller.
            try
            {
                return Process(generatedDocument, source, detailSearch, log, abortHandle);
            }
            catch (ProcessingException ex)
            {
                log.FailTask(ex, 0);
                return null;
            }
        }

        internal PageBuilder Process(PackageModel container, DataSource source, 
            IProcessingContext detailSearch, Log log, PageBounds abortHandle)
        {
            PackagePart bodyEntry=null;
            // The loop takes the first entry whose part is the main document and stops; each Value
            // is cast to PackagePart.
            foreach (System.Collections.DictionaryEntry entry in container)
            {
                ContentType type=((PackagePart)entry.Value).Type;

                if(type!=ContentType.WordprocessingContentTypes.DocumentMain)
                {
                    continue;
                }

                bodyEntry=(PackagePart)entry.Value;
                break;
            }

            // A package without a main document part gives null, which the public Process returns
            // unchanged.
            if(bodyEntry == null)
            {
                return null;
            }

            var dst = new ReportFormatter(source, this.parameters,
                detailSearch,bodyEntry, abortHandle);

            // Prepare runs before Layout, and the formatter itself is returned as the
            // PageBuilder.
            dst.Prepare();
            dst.Layout();

            return dst;
        }

        public string Name
        {
            get { return "Word2003Doc"; }
        }

        public bool CanExport
        {
            get { return false; }
        }
    }
}
