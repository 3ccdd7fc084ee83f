/*
 * Turns a DOCX stream into a set of laid-out pages. The resource stream is opened as an OPC
 * package and passed through AltChunkFlattener. The main WordprocessingML part is then found
 * through the root relationships, and a SectionFormatter prepares the content, starts rendering
 * and lays out the pages. That formatter is the PageSet returned, and archive, IO and formatting
 * failures give null instead of an exception.
 */
using System;
using System.Collections.Generic;
using Dalronia.Charting;
using Dalronia.IO;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Layout.Formatting
{
    /// <summary>
    /// Extensions and Aliases return the same arrays on every call; Name is fixed and IsEnabled
    /// always gives false.
    /// </summary>
    internal class WordDocXPublisher : IStreamProcessor, INamedItem
    {
        #region private fields

        private readonly DocumentFormat options;
        private readonly PublisherContext context;
        private readonly string[] extensions = { ".docx" };
        private readonly string[] contentTypes = { "application/vnd.openxmlformats-officedocument.wordprocessingml.document" };

        #endregion

        #region Constructor
        public WordDocXPublisher(PublisherContext context, DocumentFormat options)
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

        /// <summary>
        /// Only ArchiveException and IOException are caught here; exceptions of other types from
        /// opening, and any the second overload raises outside its own try, reach the caller.
        /// </summary>
        public PageSet Process(Resource source, IRenderContext renderContext, Log log, BoundingBox bounds)
        {
            try
            {
                // Archive and IO failures while opening the package give null.
                return Process(OpcPackage.Open(
                    source.GetContentStream(), false, options, context.TagTable, source.Owner,
                    context, options.PackageSettings), source, renderContext, log, bounds);
            }
            catch (Compression.Zip.Archive.ArchiveException)
            {
                return null;
            }
            catch (global::System.IO.IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Can be called directly with an already opened package; the package passed in is replaced
        /// by the flattened one before the search.
        /// </summary>
        public PageSet Process(OpcPackage package, Resource source, IRenderContext renderContext, Log log, BoundingBox bounds)
        {
            package = Dalronia.Office.AltChunkFlattener.Process(package, options, log);

            // Sets a process-wide flag, so every later format lookup sees DOCX mode.
            FormatDefaults.DocxMode = true;
            PackagePart part = null;
            // The first root relationship of type OfficeDocument, in the dictionary's enumeration
            // order, gives the part, and the loop stops there.
            foreach (KeyValuePair<string, PackageRelationship> relationship in package.RootRelationships) //find WordprocessingML content
                if (relationship.Value.Type == RelationshipType.OfficeDocument)
                {
                    part = relationship.Value.GetTargetPart();
                    break;
                }
            // When no such relationship exists the result is null, with DocxMode already set.
            if (part == null)
                return null;

            {
                PageSet result;
                try
                {
                    //Формирование результирующего документа
                    var formatter = new SectionFormatter(source, context, renderContext, part, bounds);
                    //Добавляем контент к документу
                    formatter.Prepare();
                    // Rendering starts before layout so that pages can go to the target as they
                    // are made. Any failure gives null.
                    formatter.BeginRender(renderContext.Target, renderContext.Target.Settings);
                    formatter.LayoutPages();
                    // The formatter itself is the PageSet returned, so the caller gets the object
                    // that did the layout.
                    result = formatter;
                }
                catch (Exception)
                {
                    // Any exception from preparation, rendering or layout is swallowed and shows
                    // only as a null result.
                    result = null;
                }
                return result;
            }
        }

        public string Name
        {
            get { return "WordDocX"; }
        }

        public bool IsEnabled
        {
            get { return false; }
        }

        #endregion
    }
}
