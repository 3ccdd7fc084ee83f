/*
 * Collects source documents as pages in a PublishingContext and exports them. A document built
 * with an output stream is a fast destination: its constructor attaches a PDF, XPS or ALT writer
 * as the context's CurrentPage, and Dispose or Close finishes that writer. For such a document,
 * Save, DrawPage, PrintToGdiPlus and AppendWithBackground refuse to run. Otherwise the pages stay
 * in the context: Save writes them in any format the license edition enables, and DrawPage and the
 * nested PrintJob render them through GDI+. Most operations first ask the engine whether a
 * numbered feature is enabled for the license key, and throw InvalidOperationException if it is
 * not. AppendOperation is the processing context AppendWithBackground uses to stamp rendered forms
 * onto existing pages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Dalronia.Drawing.Gradients;
using Dalronia.Fonts.Callbacks;
using Dalronia.Pdf;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Xml.Alt;
using Dalronia.Publisher.Rendering.Svg;
using Dalronia.Publisher.Rendering.Xaml;
using Dalronia.Publisher.Xps.Signing;

namespace Dalronia.Publisher
{
    using PageBounds = Dalronia.BoundingBox;
    using FontFilter = Dalronia.Fonts.Cache.FontFilter;
    /// <summary>
    /// Exposed to COM with an automatically generated dual class interface; the fixed Guid keeps
    /// the class identity the same from build to build.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("940DF1C9-22CE-452d-BDBC-808140CA8232")]
    public class PublishDocument : IDisposable
    {
        /// <summary>
        /// Engine that supplies the processor and the license key, and answers the feature checks
        /// made before each operation.
        /// </summary>
        readonly APEngine xml2Pdf;
        /// <summary>
        /// Holds the pages, resources, forms and styles that every operation reads or writes; it is
        /// disposed together with this object.
        /// </summary>
        readonly PublishingContext altDocument;
        /// <summary>
        /// Settings passed in by the caller. Load and the Type1 checks read its PDF options.
        /// </summary>
        readonly PublisherSection profileSet;
        /// <summary>
        /// Created on the first DrawPage call and reused for every later page.
        /// </summary>
        GdiPageRenderer drawingAdvanced;
        /// <summary>
        /// Non-null marks a fast destination: a writer sends output here, and Save, DrawPage,
        /// PrintToGdiPlus and AppendWithBackground refuse. Dispose clears it after the writer
        /// finishes.
        /// </summary>
        Stream outputStream;
        /// <summary>
        /// Whether Dispose closes outputStream; false leaves the stream open for the caller.
        /// </summary>
        readonly bool closeStream;
        bool disposed;
        /// <summary>
        /// Null when built by the first constructor; then Load sets no font filter and the Type1
        /// checks never run.
        /// </summary>
        readonly OutputFormatFlag? outputFormat = null;

        /// <summary>
        /// Creates a document without an output format or stream. Load is not called, so no font
        /// filter is applied.
        /// </summary>
        internal PublishDocument(APEngine xml2Pdf, PublisherSection profileSet)
        {
            this.xml2Pdf = xml2Pdf;
            this.profileSet = profileSet;
            Utils.ReleaseReference<PublishingContext>(altDocument = new PublishingContext(this.xml2Pdf.Processor, profileSet.sections));
        }

        /// <summary>
        /// Load runs right after the context is created, so its font filter is in place before any
        /// source is appended.
        /// </summary>
        internal PublishDocument(APEngine xml2Pdf, PublisherSection profileSet, OutputFormatFlag outFormat)
        {
            this.xml2Pdf = xml2Pdf;
            this.profileSet = profileSet;
            this.outputFormat = outFormat;

            Utils.ReleaseReference<PublishingContext>(altDocument = new PublishingContext(this.xml2Pdf.Processor, profileSet.sections));
            Load();
        }

        /// <summary>
        /// Creates a fast destination. After Load, a writer for the format becomes the context's
        /// CurrentPage and is initialised with the stream and log; Dispose later finishes it. Only
        /// PDF, XPS and ALT are accepted. Any other format, or a format the edition lacks, throws.
        /// </summary>
        internal PublishDocument(APEngine xml2Pdf, OutputFormatFlag outFormat, Stream outputStream, bool closeStream, Context log, PublisherSection profileSet)
        {
            this.xml2Pdf = xml2Pdf;
            this.profileSet = profileSet;
            this.outputFormat = outFormat;

            Utils.ReleaseReference<PublishingContext>(altDocument = new PublishingContext(this.xml2Pdf.Processor, profileSet.sections));
            this.outputStream = outputStream;
            this.closeStream = closeStream;
            Load();
            switch (outFormat)
            {
                case OutputFormatFlag.PDF:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 5))
                        throw new InvalidOperationException("PDF output is not available for the current product edition.");
                    // Writer options follow the edition: font subsetting follows
                    // SupportsCompression, while signing and conformance follow their own feature
                    // flags.
                    altDocument.CurrentPage = new PdfDocumentWriter(altDocument)
                    {
                        SubsetFonts = xml2Pdf.SupportsCompression(),
                        SignDocument = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 11),
                        ApplyConformance = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 6)
                    };
                    break;
                case OutputFormatFlag.XPS:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 7))
                        throw new InvalidOperationException("XPS output is not available for the current product edition.");
                    altDocument.CurrentPage = new XpsWriter(altDocument)
                    {
                        FlattenPages = xml2Pdf.SupportsCompression(),
                        SignDocument = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 11)
                    };
                    break;
                case OutputFormatFlag.ALT:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 14))
                        throw new InvalidOperationException("ALT output is not available for the current product edition.");
                    altDocument.CurrentPage = new AltWriter(altDocument)
                    {
                        EmitLabels = xml2Pdf.SupportsCompression()
                    };
                    break;
                default:
                    throw new InvalidOperationException("Can not create fast destination with given format");
            }
            altDocument.CurrentPage.Initialize(this.outputStream, log.OutputLog, 1.0);
        }
        #region Load Methodes

        /// <summary>
        /// For PDF with standard Type1 fonts, restricts the resolver: UseStandardType1OnlyFonts accepts only
        /// embeddable fonts, otherwise embeddable or preferred fonts. The filter must be set before
        /// any Append to affect font choice.
        /// </summary>
        void Load()
        {
            switch (outputFormat)
            {
                case OutputFormatFlag.PDF:
                    if (profileSet.Pdf.UseStandardType1Fonts)
                    {
                        if (profileSet.Pdf.UseStandardType1OnlyFonts)
                            altDocument.Resources.Resolver.Filter = new FontFilter(FontResolver.AcceptEmbedded);
                        else
                            altDocument.Resources.Resolver.Filter = new FontFilter(FontResolver.AcceptEmbeddedOrPreferred);
                    }
                    break;
            }
        }
        #endregion
        #region ImageFormat convertor

        /// <summary>
        /// Maps an output format to its GDI+ ImageFormat and returns null for formats that have
        /// none. Save sends TIFF to TiffRenderer, so only BMP, EMF, GIF, JPG and PNG reach this
        /// method from there.
        /// </summary>
        static ImageFormat ImageFormat(OutputFormatFlag Format)
        {
            switch (Format)
            {
                case OutputFormatFlag.BMP:
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case OutputFormatFlag.EMF:
                    return System.Drawing.Imaging.ImageFormat.Emf;
                case OutputFormatFlag.GIF:
                    return System.Drawing.Imaging.ImageFormat.Gif;
                case OutputFormatFlag.JPG:
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case OutputFormatFlag.PNG:
                    return System.Drawing.Imaging.ImageFormat.Png;
                case OutputFormatFlag.TIFF:
                    return System.Drawing.Imaging.ImageFormat.Tiff;
                default:
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// Adds the pages of a source document. The first append is always allowed; once pages
        /// exist, each further append needs the merge feature. Each source kind is passed on with
        /// its format name, and HTML and Xhtml share one name. An unlisted kind goes through the
        /// overload that takes no name or weight.
        /// </summary>
        public void Append(Document2 source, Context log, double weight)
        {
            ArgumentValidator.ValidateSource(source);
            ArgumentValidator.ValidateLog(log);
            ArgumentValidator.ValidateWeight(weight);

            if (altDocument.Pages.Count > 0 && !xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 9))
                throw new InvalidOperationException("Advanced Merge is not available for the current product edition.");

            switch (source.Format)
            {
                case TransformSourceKind.XSLFO:
                    altDocument.Append(source.XMLSource, "XSL-FO", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.SVG:
                    altDocument.Append(source.XMLSource, "SVG", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.SVGZ:
                    altDocument.Append(source.XMLSource, "SVGZ", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.Office2003Xml:
                    altDocument.Append(source.XMLSource, "Office2003Xml", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.Word2003Doc:
                    {
                        try
                        {
                            altDocument.Append(source.XMLSource, "Word2003Doc", log.OutputLog, weight, null);
                        }
                        catch (WordDocWriteException)
                        {
                            // A Word 2003 document that fails to load is retried as Office 2003
                            // XML, but only if its stream can seek. The stream is first rewound to
                            // position 0 so the second attempt reads from the start. A null or
                            // unseekable stream rethrows the original exception.
                            Stream stream = source.XMLSource.GetStream();
                            if (stream != null && stream.CanSeek)
                            {
                                stream.Position = 0;
                                altDocument.Append(source.XMLSource, "Office2003Xml", log.OutputLog, weight, null);
                                return;
                            }
                            throw;
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        break;
                    }

                case TransformSourceKind.Word2007DocX:
                    altDocument.Append(source.XMLSource, "Word2007DocX", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.Office2007Xml:
                    altDocument.Append(source.XMLSource, "Office2007Xml", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.HTML:
                case TransformSourceKind.Xhtml:
                    altDocument.Append(source.XMLSource, "HTML", log.OutputLog, weight, null);
                    break;
                case TransformSourceKind.ALT:
                    altDocument.Append(source.XMLSource, "ALT", log.OutputLog, weight, null);
                    break;
                default:
                    altDocument.Append(source.XMLSource, log.OutputLog, null);
                    break;
            }
        }

        /// <summary>
        /// Appends with a new log and weight 1, and returns that log.
        /// </summary>
        public Context Append(Document2 source)
        {
            Context outputLog = new Context();
            Append(source, outputLog, 1);
            return outputLog;
        }

        /// <summary>
        /// Renders a source into forms and stamps them onto pages already present, through
        /// AppendOperation, instead of adding pages. layoutId and flowId become its first and last
        /// page indexes, xmlBased its shareForm flag and zoom its resolution; no default bounding
        /// box is given. Unlike Append, this needs the merge feature even when the document is
        /// empty.
        /// </summary>
        public Context AppendWithBackground(Document2 source, int layoutId, int flowId, bool xmlBased, double zoom)
        {
            if (outputStream != null)
                throw new InvalidOperationException("Can not add background to fast destinations");
            if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 9))
                throw new InvalidOperationException("Advanced Merge is not available for the current product edition.");

            Context outputLog = new Context();
            AppendOperation processor = new AppendOperation(null, altDocument, outputLog.OutputLog, layoutId, flowId, xmlBased, zoom);
            xml2Pdf.Processor.Append(source.XMLSource, processor, processor.Log, null);
            return outputLog;
        }

        /// <summary>
        /// Prints every page, or the printer's page range, through a PrintDocument. The
        /// fast-destination, edition and Type1 checks throw, but failures during printing are
        /// logged in the returned Context instead.
        /// </summary>
        public Context PrintToGdiPlus(System.Drawing.Printing.PrintDocument printDocument)
        {
            if (outputStream != null)
                throw new InvalidOperationException("Can not print fast destinations");
            if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 10))
                throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");

            // Only a document created for PDF with standard Type1 fonts is scanned for standard Type1
            // fonts, which this path refuses.
            if (outputFormat == OutputFormatFlag.PDF)
            {
                if (profileSet.Pdf.UseStandardType1Fonts || profileSet.Pdf.UseStandardType1OnlyFonts)
                {
                    bool type1FontFound = false;
                    foreach (Dalronia.Fonts.Font font in altDocument.Resources.Resolver.CachedFonts)
                    {
                        if (font is Dalronia.Fonts.Type1StandardFont)
                        {
                            type1FontFound = true;
                            break;
                        }
                    }
                    if (type1FontFound)
                        throw new InvalidOperationException("Document contains PDF standard Type1 fonts and can not be printed to GDI+.");
                }
            }

            Context result = new Context();
            int workId = result.AppendEntry("Print to GDI+", 1);
            try
            {
                // PrintJob hooks the PrintDocument's events. Print runs the whole job before
                // returning, so the entry is ended only after the last page.
                PrintJob helper = new PrintJob(this, printDocument);
                helper.Attach();
                printDocument.Print();
                result.EndEntry(workId);
            }
            catch (Exception ex)
            {
                result.LogException(ex, workId);
            }
            return result;
        }

        public int PageCount
        {
            get
            {
                return altDocument.Pages.Count;
            }
        }

        /// <summary>
        /// pageNr is zero-based. The rectangle takes its Y from the box's Bottom, so it carries the
        /// bottom-left corner rather than the top.
        /// </summary>
        public RectangleF GetPageBounds(int pageNr)
        {
            if (pageNr < 0 || pageNr >= altDocument.Pages.Count)
                throw new ArgumentOutOfRangeException("pageNr");

            PageBounds bounds = altDocument.Pages[pageNr].Bounds;
            return new RectangleF((float)bounds.Left, (float)bounds.Bottom, (float)bounds.Width, (float)bounds.Height);
        }

        /// <summary>
        /// Renders the collected pages to a stream in the requested format. The checks run in this
        /// order: fast destinations are refused, the format must suit the edition, a PDF-built
        /// document with standard Type1 fonts may be saved only as PDF, and then the arguments are
        /// validated. Each format then has its own feature check before its writer or renderer
        /// runs.
        /// </summary>
        public void Save(OutputFormatFlag format, Stream stream, Context outputLog, double resolution)
        {
            if (outputStream != null)
                throw new InvalidOperationException("Can not save fast destinations - use Close instead.");

            ArgumentValidator.ValidateFormatEdition(format, xml2Pdf);

            if (outputFormat == OutputFormatFlag.PDF && format != OutputFormatFlag.PDF)
            {
                if (profileSet.Pdf.UseStandardType1Fonts || profileSet.Pdf.UseStandardType1OnlyFonts)
                {
                    bool type1FontFound = false;
                    foreach (Dalronia.Fonts.Font font in altDocument.Resources.Resolver.CachedFonts)
                    {
                        if (font is Dalronia.Fonts.Type1StandardFont)
                        {
                            type1FontFound = true;
                            break;
                        }
                    }
                    if (type1FontFound)
                        throw new InvalidOperationException(string.Format("Document contains PDF standard Type1 fonts and can not be saved to {0}.", format));
                }
            }

            ArgumentValidator.ValidateFormatValue(format);
            ArgumentValidator.ValidateStream(stream);
            ArgumentValidator.ValidateLog(outputLog);
            ArgumentValidator.ValidateWeight(resolution);

            if (xml2Pdf.SupportsCompression())
            {
                altDocument.Recalculate();
                // For PDF output every permission on the shared profileSet is switched off and a new
                // owner password is set; these changes persist for later saves.
                if (format == OutputFormatFlag.PDF)
                {
                    profileSet.Security.CanModifyContent = false;
                    profileSet.Security.CanPrint = false;
                    profileSet.Security.CanPrintHighQuality = false;
                    profileSet.Security.CanExtractContent = false;
                    byte[] randomBytes = new byte[4];
                    using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                    {
                        generator.GetBytes(randomBytes);
                    }
                    // Four random bytes become an Int32, the sign bit is masked off, and the
                    // result is written as eight hex digits: 0x9A3F00C1 becomes 0x1A3F00C1, giving
                    // "1A3F00C1".
                    profileSet.Security.OwnerPassword = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString("X8");
                }
            }

            switch (format)
            {
                case OutputFormatFlag.BMP:
                case OutputFormatFlag.EMF:
                case OutputFormatFlag.GIF:
                case OutputFormatFlag.JPG:
                case OutputFormatFlag.PNG:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 10))
                        throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");
                    // Raster and metafile formats share GdiPageRenderer and differ only in the
                    // ImageFormat passed.
                    new GdiPageRenderer(altDocument).Save(stream, ImageFormat(format), outputLog.OutputLog, resolution);
                    break;
                case OutputFormatFlag.TIFF:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 8))
                        throw new InvalidOperationException("TIFF output is not available for the current product edition.");
                    new TiffRenderer(altDocument).Save(stream, outputLog.OutputLog, resolution);
                    break;
                case OutputFormatFlag.ALT:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 14))
                        throw new InvalidOperationException("ALT output is not available for the current product edition.");
                    new AltWriter(altDocument).Save(stream, outputLog.OutputLog, resolution);
                    break;
                case OutputFormatFlag.PDF:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 5))
                        throw new InvalidOperationException("PDF output is not available for the current product edition.");
                    new PdfDocumentWriter(altDocument)
                    {
                        SignDocument = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 11),
                        ApplyConformance = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 6)
                    }.Save(stream, outputLog.OutputLog, resolution);
                    break;
                case OutputFormatFlag.SVG:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 13))
                        throw new InvalidOperationException("SVG output is not available for the current product edition.");
                    new SvgWriter(altDocument).Save(stream, outputLog.OutputLog, resolution);
                    break;
                case OutputFormatFlag.XAML:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 16))
                        throw new InvalidOperationException("XAML output is not available for the current product edition.");
                    new XamlRenderer(altDocument).Save(stream, outputLog.OutputLog, resolution);
                    break;

                case OutputFormatFlag.XPS:
                    if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 7))
                        throw new InvalidOperationException("XPS output is not available for the current product edition.");
                    new XpsWriter(altDocument)
                    {
                        SignDocument = xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 11)
                    }.Save(stream, outputLog.OutputLog, resolution);
                    break;
                // A format not listed above writes nothing and raises no error here.
                default:
                    break;
            }
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file before Save validates anything, so a save
        /// that throws still leaves the file behind. The stream is closed either way.
        /// </summary>
        public void Save(OutputFormatFlag format, string path, Context outputLog, double resolution)
        {
            ArgumentValidator.ValidatePath(path);
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Save(format, stream, outputLog, resolution);
            }
        }

        /// <summary>
        /// Does the same as the path overload of Save.
        /// </summary>
        public void SaveToFile(OutputFormatFlag format, string fileName, Context outputLog, double resolution)
        {
            ArgumentValidator.ValidatePath(fileName);
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Save(format, stream, outputLog, resolution);
            }
        }

        /// <summary>
        /// Saves at resolution 1 with a new log and returns that log.
        /// </summary>
        public Context Save(OutputFormatFlag format, string path)
        {
            Context outputLog = new Context();
            Save(format, path, outputLog, 1);
            return outputLog;
        }

        /// <summary>
        /// Draws one page into the given Graphics and bounds; pageIndex is zero-based. It runs the
        /// same fast-destination, edition and Type1 checks as printing. PrintJob calls this for
        /// each printed page, so the checks repeat for every page.
        /// </summary>
        public void DrawPage(int pageIndex, System.Drawing.Graphics graphics, RectangleF pageBounds)
        {
            if (outputStream != null)
                throw new InvalidOperationException("Can not save fast destinations - use Close instead.");
            if (!xml2Pdf.IsFeatureEnabled(EditionChecker.GetFeatures(xml2Pdf.License.Key), 10))
                throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");

            if (outputFormat == OutputFormatFlag.PDF)
            {
                if (profileSet.Pdf.UseStandardType1Fonts || profileSet.Pdf.UseStandardType1OnlyFonts)
                {
                    bool type1FontFound = false;
                    foreach (Dalronia.Fonts.Font font in altDocument.Resources.Resolver.CachedFonts)
                    {
                        if (font is Dalronia.Fonts.Type1StandardFont)
                        {
                            type1FontFound = true;
                            break;
                        }
                    }
                    if (type1FontFound)
                        throw new InvalidOperationException("Document contains PDF standard Type1 fonts and can not be saved to GDI+.");
                }
            }
            if (drawingAdvanced == null)
                drawingAdvanced = new GdiPageRenderer(altDocument);
            drawingAdvanced.RenderPage(graphics, pageBounds, pageIndex);
        }

        public ShapeCollection Sections
        {
            get
            {
                return altDocument.Sections;
            }
        }

        /// <summary>
        /// Elements exposes the context's Images, and Variables below exposes its Styles.
        /// </summary>
        public ElementCollection Elements
        {
            get
            {
                return altDocument.Images;
            }
        }

        public DrawingElementCollection Variables
        {
            get
            {
                return altDocument.Styles;
            }
        }

        public PublishingContext Document
        {
            get
            {
                return altDocument;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// For a fast destination, the writer is finished before the stream is closed, so its last
        /// output reaches the stream. The stream is closed only when closeStream was set. The
        /// disposed flag makes later calls do nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (disposed)
                return;
            if (outputStream != null)
            {
                altDocument.CurrentPage.Finish();
                if (closeStream)
                    outputStream.Close();
                outputStream = null;
            }
            altDocument.Dispose();
            disposed = true;
        }
        #endregion

        /// <summary>
        /// Finishes and releases the document through Dispose.
        /// </summary>
        public void Close()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Drives one PrintDocument job page by page through its events. currentPage is one-based
        /// and stays -1 until the first QueryPageSettings picks the start page.
        /// </summary>
        private class PrintJob
        {
            private readonly PublishDocument destination;
            private readonly System.Drawing.Printing.PrintDocument printDocument;
            private int currentPage = -1;

            public PrintJob(PublishDocument destination, System.Drawing.Printing.PrintDocument printDocument)
            {
                this.destination = destination;
                this.printDocument = printDocument;
            }

            /// <summary>
            /// Only BeginPrint is hooked here; the page handlers are added when printing starts.
            /// </summary>
            public void Attach()
            {
                printDocument.BeginPrint += printDocument_BeginPrint;
            }

            /// <summary>
            /// Sets the start page once per job: FromPage for a page range, otherwise page 1.
            /// </summary>
            void printDocument_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
            {
                if (currentPage < 0)
                {
                    if (e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages)
                        currentPage = e.PageSettings.PrinterSettings.FromPage;
                    else
                        currentPage = 1;
                }
            }

            /// <summary>
            /// Draws the page at currentPage - 1 and advances. Printing stops after the last page,
            /// or after ToPage in range mode, and the handlers are detached; otherwise HasMorePages
            /// asks for another page. Example: five pages with range 2 to 3 draw indexes 1 and 2,
            /// then stop when currentPage reaches 4.
            /// </summary>
            void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
            {
                destination.DrawPage(currentPage - 1, e.Graphics, e.PageBounds);
                currentPage++;
                if (currentPage > destination.PageCount ||
                    (e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages &&
                     currentPage > e.PageSettings.PrinterSettings.ToPage))
                {
                    printDocument.BeginPrint -= printDocument_BeginPrint;
                    printDocument.EndPrint -= printDocument_EndPrint;
                    printDocument.PrintPage -= printDocument_PrintPage;
                    printDocument.QueryPageSettings -= printDocument_QueryPageSettings;
                }
                else
                {
                    e.HasMorePages = true;
                }
            }

            /// <summary>
            /// Detaches every handler when the job ends, even if the page handler already did;
            /// removing a handler that is not attached has no effect.
            /// </summary>
            void printDocument_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
            {
                printDocument.BeginPrint -= printDocument_BeginPrint;
                printDocument.EndPrint -= printDocument_EndPrint;
                printDocument.PrintPage -= printDocument_PrintPage;
                printDocument.QueryPageSettings -= printDocument_QueryPageSettings;
            }

            /// <summary>
            /// With no pages the page handlers are never attached, so nothing is drawn. EndPrint is
            /// hooked in every case so the handlers are detached afterwards.
            /// </summary>
            void printDocument_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
            {
                if (destination.PageCount > 0)
                {
                    printDocument.PrintPage += printDocument_PrintPage;
                    printDocument.QueryPageSettings += printDocument_QueryPageSettings;
                }
                printDocument.EndPrint += printDocument_EndPrint;
            }
        }
    }

    /// <summary>
    /// The processing context of PublishDocument.AppendWithBackground: renders content into forms
    /// and stamps each form onto a range of the pages already present, one shared form or one form
    /// per page (the built generation of Rendering/PageRangeLayout).
    /// </summary>
    class AppendOperation : IProcessingContext
    {
        /// <summary>
        /// Bounding box used when Open receives none; AppendWithBackground passes null for it.
        /// </summary>
        private PageBounds pageContentBBox;
        private PublishingContext publisherDoc;
        /// <summary>
        /// Forms in creation order. The index is the form number that Source and Close use.
        /// </summary>
        private System.Collections.Generic.List<GraphicsContext> dests;
        private int formCount;
        private int firstPageNo;
        private int lastPageNo;
        private Log log;
        private Dalronia.Publisher.Layout.PageBuilder parent;
        /// <summary>
        /// Index of the form in use; -1 before the first Open.
        /// </summary>
        private int currentPageNo = -1;
        private double resolution;

        /// <summary>
        /// One form is shared by the whole range when shareForm is set; otherwise there is one form
        /// per page. Example: pages 2 to 5 give four forms. A last page before the first gives zero
        /// or fewer, and then no form is ever made.
        /// </summary>
        public AppendOperation(PageBounds pageContentBBox, PublishingContext publisherDoc, Log log, int firstPageNo, int lastPageNo, bool shareForm, double resolution)
        {
            if (shareForm)
            {
                formCount = 1;
            }
            else
            {
                formCount = lastPageNo - firstPageNo + 1;
            }
            this.firstPageNo = firstPageNo;
            this.resolution = resolution;
            this.lastPageNo = lastPageNo;
            this.pageContentBBox = pageContentBBox;
            this.publisherDoc = publisherDoc;
            this.log = log;
            dests = new System.Collections.Generic.List<GraphicsContext>();
        }

        int IProcessingContext.Open(PageBounds bbox, Dalronia.Publisher.Layout.IOwnable owner)
        {
            // New forms are made only until formCount is reached; later items get a null Source
            // and draw nothing.
            if (currentPageNo < formCount - 1)
            {
                if (bbox == null)
                {
                    bbox = pageContentBBox;
                }
                // The new form is kept in dests and handed to the owner as its Source.
                GraphicsContext form = publisherDoc.Forms.Add(bbox);
                form.SwapCurrent(resolution);
                dests.Add(form);
                if (owner != null)
                {
                    owner.Source = form;
                }
            }
            currentPageNo++;
            return currentPageNo;
        }

        /// <summary>
        /// Returns to an earlier level, so Source again yields that level's form.
        /// </summary>
        void IProcessingContext.Restore(int level, Dalronia.Publisher.Layout.IOwnable owner)
        {
            currentPageNo = level;
        }

        /// <summary>
        /// Stamps a form when its own level closes. Form n goes on page firstPageNo + n, then on
        /// every formCount-th page after it up to lastPageNo. Example: pages 2 to 5 with four forms
        /// put form 1 on page 3 only, while a shared form goes on pages 2, 3, 4 and 5.
        /// </summary>
        void IProcessingContext.Close(int level)
        {
            if (currentPageNo < formCount && currentPageNo == level)
            {
                int i = firstPageNo + currentPageNo;
                while (i <= lastPageNo)
                {
                    publisherDoc.Pages[i].DrawSubContext(dests[currentPageNo], publisherDoc.Pages[i].Bounds);
                    i += formCount;
                }
            }
        }

        /// <summary>
        /// Null before the first Open and for any level past the last form.
        /// </summary>
        GraphicsContext IProcessingContext.Source
        {
            get
            {
                if (currentPageNo >= 0 && currentPageNo < formCount)
                {
                    return dests[currentPageNo];
                }
                return null;
            }
        }

        public bool IsSingle
        {
            get
            {
                return true;
            }
        }

        public PublishingContext Factory
        {
            get
            {
                return publisherDoc;
            }
        }

        public Log Log
        {
            get
            {
                return log;
            }
        }

        public Dalronia.Publisher.Layout.PageBuilder Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
    }
}
