/*
 * Wraps one rendered document and sends it to output. Content parts are appended into a Document2,
 * which is then saved in one of many formats, drawn page by page into GDI+ graphics, or printed
 * through a PrintDocument. Most output paths first check whether the current edition mask enables
 * the needed feature, and throw InvalidOperationException when it does not. A fast instance, built
 * with a stream, attaches a renderer as the document's Owner and renders to that stream at once.
 * Such an instance refuses Save, DrawPage, Print and AppendBackground, and is finished by Close.
 * Printing is driven by the nested PrintJob, which hooks PrintDocument events and calls back into
 * DrawPage for each page.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using Dalronia.Publisher.Configuration;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Printing;
namespace Dalronia.Publisher
{
    using PublisherConfigurationSection = Dalronia.Publisher.PublisherSection;
    using PageBounds = Dalronia.BoundingBox;
    /// <summary>
    /// COM clients see this class through an automatically generated dual interface under the fixed
    /// GUID below, so changing public members changes that interface's layout.
    /// </summary>
    [
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("940DF1C9-22CE-452d-BDBC-808140CA8232")
    ]	
	internal class Publication : IDisposable
    {
        readonly APEngine engine;
        /// <summary>
        /// Every constructor creates this document and registers it with Utils.TrackInstance; all
        /// appends, saves and draws operate on it, and Dispose disposes it.
        /// </summary>
        readonly Dalronia.Publisher.Rendering.Document2 document;
        readonly PublisherConfigurationSection configuration;
        /// <summary>
        /// Created on the first DrawPage call and reused for every later draw, including each page
        /// of a print job.
        /// </summary>
        Dalronia.Drawing.Fonts.GdiPageRenderer imageCreator;
        /// <summary>
        /// Created on the first SaveXamlPage call and reused for later pages.
        /// </summary>
        Dalronia.Publisher.Rendering.Xaml.XamlWriter xamlWriter;
        /// <summary>
        /// Set only by the fast constructor; Save, DrawPage, Print and AppendBackground test it for
        /// non-null to reject the call.
        /// </summary>
        System.IO.Stream stream;
        /// <summary>
        /// Read only in Dispose, where the stream is closed only when this is true.
        /// </summary>
        readonly bool keepStream;
        /// <summary>
        /// Makes Dispose run its body once; later calls do nothing.
        /// </summary>
        bool disposed;
        /// <summary>
        /// Set only by the second and third constructors; the first leaves it at the -1 cast. The
        /// PDF-only branches in Load, Print, Save and DrawPage compare against this value.
        /// </summary>
        readonly OutputFormat mode=(OutputFormat)(-1);
        /// <summary>
        /// Builds the document without calling Load, so no font filter is applied here and mode
        /// keeps its initial value.
        /// </summary>
        internal Publication(APEngine engine,PublisherConfigurationSection configuration)//save/print directly
        {
            this.engine = engine;
            this.configuration = configuration;
            Utils.TrackInstance(document = new Dalronia.Publisher.Rendering.Document2(this.engine.renderer, configuration.Items));
        }
        /// <summary>
        /// Records the intended output format and runs Load, so a PDF font policy is in place
        /// before any content is appended.
        /// </summary>
        internal Publication(APEngine engine,PublisherConfigurationSection configuration,OutputFormat mode)//normal
        {
            this.engine = engine;
            this.configuration = configuration;
            this.mode = mode;
            Utils.TrackInstance(document = new Dalronia.Publisher.Rendering.Document2(this.engine.renderer, configuration.Items));
            Load();
        }
		/// <summary>
		/// Fast path: after Load applies the font policy, picks a renderer for PDF, XPS or ALT,
		/// makes it the document's Owner and calls RenderToStream on the given stream with weight
		/// 1. Any other format, or a format the edition does not enable, throws before
		/// RenderToStream is reached. The stream is kept so that Dispose can reset the owner later.
		/// </summary>
		internal Publication(APEngine engine,OutputFormat mode,System.IO.Stream stream,bool keepStream,ConversionLog options,PublisherConfigurationSection configuration)//fast
        {
            this.engine = engine;
            this.configuration = configuration;
            this.mode = mode;
            Utils.TrackInstance(document = new Dalronia.Publisher.Rendering.Document2(this.engine.renderer, configuration.Items));
            this.stream=stream;
            this.keepStream=keepStream;
            Load();
            switch (mode)
            {
                case OutputFormat.PDF:
                    // Edition features are tested by index against a mask derived from the license
                    // key; the PDF renderer also reads indices 11 and 6 for its SecurityEnabled
                    // and ApplyColorProfile switches.
                    if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),5))
                        throw new InvalidOperationException("PDF output is not available for the current product edition.");
                    document.Owner = new Dalronia.PDF.PdfRenderer(document) { RasterizeOutput = (this.engine.SupportsOptionOne()), FlattenTransparency=(this.engine.IsLicenseActive()), SecurityEnabled = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 11), ApplyColorProfile = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 6) };
                    break;
                case OutputFormat.XPS:
                    if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),7))
                        throw new InvalidOperationException("XPS output is not available for the current product edition.");
                    document.Owner = new Dalronia.Publisher.Xps.Constants.XpsWriter(document) { RasterizeOutput = (this.engine.SupportsOptionOne()), SecurityEnabled = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 11) };
                    break;
                case OutputFormat.ALT:
                    if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),14))
                        throw new InvalidOperationException("ALT output is not available for the current product edition.");
                    document.Owner = new Dalronia.Publisher.Xml.Alt.AltXmlRenderer(document) { EnableLabels = (this.engine.SupportsOptionOne()) };
                    break;
                default:
                    throw new InvalidOperationException("Can not create fast destination with given format");
            }
            // Only reached with Owner set by one of the three cases above, because the default
            // case throws first.
            document.Owner.RenderToStream(this.stream,options.innerLog,1);
        }
        /// <summary>
        /// Only PDF mode gets a font policy here; other modes leave the resolver's filter
        /// untouched.
        /// </summary>
        void Load()
        {
            if (mode == OutputFormat.PDF)
            {
                ApplyFontPolicy();
            }
        }
        /// <summary>
        /// Maps the six raster formats to GDI+ image formats; any other format yields null.
        /// </summary>
        private static ImageFormat GetImageFormat(OutputFormat format)
        {
            switch (format)
            {
                case OutputFormat.BMP: return ImageFormat.Bmp;
                case OutputFormat.EMF: return ImageFormat.Emf;
                case OutputFormat.GIF: return ImageFormat.Gif;
                case OutputFormat.JPEG: return ImageFormat.Jpeg;
                case OutputFormat.PNG: return ImageFormat.Png;
                case OutputFormat.TIFF: return ImageFormat.Tiff;
            }
            return null;
        }
        /// <summary>
        /// Installs one FontFilter delegate that decides which fonts the resolver may use. PDF/A-1a
        /// or PDF/A-1b conformance overrides every other setting. Otherwise UseBase14Fonts selects
        /// among three filters, checking OnlyBase14Fonts first and PreferSystemFonts second.
        /// Example: UseBase14Fonts true, OnlyBase14Fonts false and PreferSystemFonts true give
        /// IsPreferredFont.
        /// </summary>
        public void ApplyFontPolicy()
        {
            if (configuration.PdfOutput.Conformance == ConfigPreset.PdfA1A || configuration.PdfOutput.Conformance == ConfigPreset.PdfA1B)
            {
                document.Resources.FontResolver.filter=new Dalronia.Fonts.Cache.FontFilter(Dalronia.Fonts.Cache.FontResolver.IsUsableOutlineFont);
            }
            else if (configuration.PdfOutput.UseBase14Fonts)
            {
                if (configuration.PdfOutput.OnlyBase14Fonts)
                {
                    document.Resources.FontResolver.filter = new Dalronia.Fonts.Cache.FontFilter(Dalronia.Fonts.Cache.FontResolver.IsOpenTypeFont);
                }
                else if (configuration.PdfOutput.PreferSystemFonts)
                {
                    document.Resources.FontResolver.filter = new Dalronia.Fonts.Cache.FontFilter(Dalronia.Fonts.Cache.FontResolver.IsPreferredFont);
                }
                else
                {
                    document.Resources.FontResolver.filter = new Dalronia.Fonts.Cache.FontFilter(Dalronia.Fonts.Cache.FontResolver.IsPreferredOrUsable);
                }
            }
            else
            {
                // When PreferSystemFonts is true in this branch, no filter is assigned, so
                // whatever filter the resolver already holds stays in effect.
                if (configuration.PdfOutput.PreferSystemFonts == false)
                {
                    document.Resources.FontResolver.filter = new Dalronia.Fonts.Cache.FontFilter(Dalronia.Fonts.Cache.FontResolver.AcceptAllFonts);
                }
            }
        }
        /// <summary>
        /// Validates the arguments, then appends one source to the document. The first part is
        /// always accepted; once the document has pages, any further append needs edition feature
        /// 9, as the message says.
        /// </summary>
        public void Append(ApSource documentPart, ConversionLog options, double progressMax)
        {
            ArgumentValidator.ValidateSource(documentPart);
            ArgumentValidator.ValidateLog(options);
            ArgumentValidator.ValidateWeight(progressMax);

            if (document.Pages.Count > 0 && !engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 9))
                throw new InvalidOperationException("Advanced Merge is not available for the current product edition.");
            // Runs after the merge check, so a document that already has pages reports the merge
            // restriction first.
            engine.ValidateInputFormat(documentPart.Format);
            // Each listed format passes its name as a string together with progressMax. Raw and
            // any unlisted format instead turn on AutoDetectFormat and use the overload that takes
            // neither a name nor progressMax.
            switch (documentPart.Format)
            {
                case LegacyFormat.XSLFO:
                    document.Append(documentPart.source, "XSL-FO", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.SVG:
                    document.Append(documentPart.source, "SVG", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.SVGZ:
                    document.Append(documentPart.source, "SVGZ", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.Office2003Xml:
                    document.Append(documentPart.source, "Office2003Xml", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.Raw:
                	{
                		documentPart.source.AutoDetectFormat = true;
                        document.Append(documentPart.source, options.innerLog, null);
                        break;
                	}
                case LegacyFormat.WordDocX:
                    document.Append(documentPart.source, "WordDocX", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.OfficeXml:
                    document.Append(documentPart.source, "OfficeXml", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.ExcelXlsX:
                    document.Append(documentPart.source, "ExcelXlsX", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.PowerPointPptX:
                    document.Append(documentPart.source, "PowerPointPptX", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.HTML:
                    document.Append(documentPart.source, "HTML", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.MHT:
                    document.Append(documentPart.source, "MHT", options.innerLog, progressMax, null);
                    break;
                case LegacyFormat.ALT:
                    document.Append(documentPart.source, "ALT", options.innerLog, progressMax, null);
                    break;
                default:
                    {
                        documentPart.source.AutoDetectFormat = true;
                        document.Append(documentPart.source,options.innerLog, null);
                        break;
                    }
            }
        }
        /// <summary>
        /// Convenience overload: uses a fresh ConversionLog and weight 1, and returns the log so
        /// the caller can inspect the results.
        /// </summary>
        public ConversionLog Append(ApSource documentPart)
        {
            ConversionLog options = new ConversionLog();
            Append(documentPart, options, 1);
            return options;
        }
        /// <summary>
        /// Lays a source over the existing pages as a background. A PageRangeLayout over the
        /// document, carrying offsets x and y and usePageSize, is passed to the engine's renderer
        /// as the render context instead of calling document.Append. The call is rejected for fast
        /// instances and when edition feature 9 is off.
        /// </summary>
        public ConversionLog AppendBackground(ApSource instance, int x, int y, bool usePageSize,double weight)
        {
            if (stream != null)
            {
                throw new InvalidOperationException("Can not add background to fast destinations");
            }
            if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 9))
                throw new InvalidOperationException("Advanced Merge is not available for the current product edition.");
            ConversionLog progress = new ConversionLog();
            Dalronia.Publisher.Rendering.PageRangeLayout processor = new Dalronia.Publisher.Rendering.PageRangeLayout(null, document, progress.innerLog, x, y, usePageSize,weight);
            engine.renderer.Append(instance.source, (Dalronia.Publisher.Rendering.IRenderContext)processor, processor.Log, null);
            return progress;
        }
        /// <summary>
        /// Checks made before the try throw to the caller. Once printing starts, any exception from
        /// PrintJob or PrintDocument.Print is caught and recorded in the returned log instead of
        /// propagating.
        /// </summary>
        public ConversionLog Print(System.Drawing.Printing.PrintDocument printDocument)
        {
            if (stream != null)
            {
                throw new InvalidOperationException("Can not print fast destinations");
            }
            if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),10))
                throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");
            switch (mode)
            {
                case OutputFormat.PDF:
                    // For a PDF-mode document with Base-14 font settings, the resolved fonts are
                    // scanned, and printing is refused if any one of them is an OpenTypeFont.
                    if (configuration.PdfOutput.UseBase14Fonts || configuration.PdfOutput.OnlyBase14Fonts)
                    {
                        bool found = false;
                        foreach (Dalronia.Fonts.Font font in document.Resources.FontResolver.ResolvedFonts)
                        {
                            if (font is Dalronia.Fonts.OpenTypeFont)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            throw new InvalidOperationException("Document contains PDF standard Type1 fonts and can not be printed to GDI+.");
                        }
                    }
                    break;
            }
            {
                ConversionLog progress = new ConversionLog();
                int total = progress.AddStage("Print to GDI+", 1);
                try
                {
                    // Each call makes a new PrintJob, so its page counter starts fresh. Subscribe
                    // hooks only BeginPrint, and the other handlers are attached from there.
                    PrintJob printingProcessor = new PrintJob(this, printDocument);
                    printingProcessor.Subscribe();                    
                    printDocument.Print();
                    progress.EndStage(total);
                }
                catch (Exception e)
                {
                    progress.LogException(e, total);
                }
                return progress;
            }
        }
        public int PageCount
        {
            get
            {
                return document.Pages.Count;
            }
        }
        /// <summary>
        /// Converts the page's BoundingBox to a RectangleF, using Bottom as the rectangle's Y;
        /// valid indices run from 0 to PageCount - 1. Example: Left 10, Bottom 20, Width 595 and
        /// Height 842 give RectangleF(10, 20, 595, 842).
        /// </summary>
        public System.Drawing.RectangleF GetPageBounds(int pageNr)
        {
            if (pageNr < 0 || pageNr >= document.Pages.Count)
                throw new ArgumentOutOfRangeException("pageNr");
            BoundingBox box = document.Pages[pageNr].BBox;

            return new RectangleF((float) box.Left,
                                  (float) box.Bottom,
                                  (float) box.Width,
                                  (float) box.Height
                );
        }
        /// <summary>
        /// Writes the whole document in the requested format, in this order: fast-instance and
        /// edition checks, the PDF font check, argument validation, page finishing, and finally the
        /// format-specific writer. A format that reaches the last switch without a matching case
        /// writes nothing.
        /// </summary>
        public void Save(OutputFormat mode, System.IO.Stream stream, ConversionLog options, double progressMax)
        {
            if (this.stream != null)
            {
                throw new InvalidOperationException("Can not save fast destinations - use Close instead.");
            }
            ArgumentValidator.ValidateFormatEdition(mode,engine);
            // Switches on the construction mode, not on the parameter. A PDF-built document with
            // Base-14 settings may be saved again as PDF, but saving it to any other format is
            // refused if a resolved font is an OpenTypeFont.
            switch (this.mode)
	        {
                case OutputFormat.PDF:
                    if (mode != OutputFormat.PDF && (configuration.PdfOutput.UseBase14Fonts || configuration.PdfOutput.OnlyBase14Fonts))
                    {
                        bool found = false;
                        foreach (Dalronia.Fonts.Font font in document.Resources.FontResolver.ResolvedFonts)
                        {
                            if (font is Dalronia.Fonts.OpenTypeFont)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            throw new InvalidOperationException(String.Format("Document contains PDF standard Type1 fonts and can not be saved to {0}.",mode));
                        }
                    }
                    break;
	        }
            ArgumentValidator.ValidateFormatValue(mode);
            ArgumentValidator.ValidateStream(stream);
            ArgumentValidator.ValidateLog(options);
            ArgumentValidator.ValidateWeight(progressMax);

            // FinishPages runs only while the engine reports an active license.
            if (engine.IsLicenseActive())
                document.FinishPages();
            
            // When SupportsOptionOne is true, pages are reset, and a PDF target gets every
            // permission turned off and a random owner password. These assignments change the
            // configuration object this instance holds, so they also apply to later saves through
            // it.
            if (engine.SupportsOptionOne())
            {
                document.ResetPages();
                if (mode == OutputFormat.PDF)
			    {
				    configuration.Security.AllowModifying = false;
				    configuration.Security.AllowPrinting = false;
				    configuration.Security.AllowAnnotating = false;
				    configuration.Security.AllowCopying = false;
				    // Four random bytes become a UInt32 formatted as eight uppercase hex digits;
				    // on a little-endian machine, bytes 4D 3C 2B 1A give 1A2B3C4D.
				    using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
				    {
				        byte[] bytes = new byte[4];
				        random.GetBytes(bytes);
				        configuration.Security.OwnerPassword = BitConverter.ToUInt32(bytes, 0).ToString("X8");
				    }
			    }
            }

            switch (mode)
            {
                case OutputFormat.PDF:
                    if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 5))
                        throw new InvalidOperationException("PDF output is not available for the current product edition.");
                    // Unlike the fast path, this writer also receives the engine's fontCollection
                    // as TextFormat.
                    Dalronia.PDF.PdfRenderer pdfWriter = new Dalronia.PDF.PdfRenderer(document);
                    pdfWriter.TextFormat = engine.fontCollection;
                    pdfWriter.SecurityEnabled = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 11);
                    pdfWriter.ApplyColorProfile = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 6);
                    pdfWriter.Save(stream, options.innerLog, progressMax);
                    break;
                case OutputFormat.XPS:
                    if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),7))
                        throw new InvalidOperationException("XPS output is not available for the current product edition.");                   
                    var xpsWriter = new Dalronia.Publisher.Xps.Constants.XpsWriter(document);
                    xpsWriter.SecurityEnabled = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 11);
                    xpsWriter.Save(stream, options.innerLog, progressMax);
                    break;
                case OutputFormat.PS:
                    {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),7))
                            throw new InvalidOperationException("XPS output is not available for the current product edition.");
                        Dalronia.Publisher.Rendering.PostScriptWriter psWriter = new Dalronia.Publisher.Rendering.PostScriptWriter(document);
                        psWriter.compressStreams = engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key), 11);
                        psWriter.Save(stream, options.innerLog, progressMax);
                        break;
                    }
                // All five raster formats share one GdiPageRenderer; GetImageFormat supplies the
                // GDI+ encoder for the chosen format.
                case OutputFormat.BMP:
                case OutputFormat.EMF:
                case OutputFormat.GIF:
                case OutputFormat.JPEG:
                case OutputFormat.PNG:
                    {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),10))
                            throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");
                        Dalronia.Drawing.Fonts.GdiPageRenderer creator = new Dalronia.Drawing.Fonts.GdiPageRenderer(document);
                        creator.Save(stream, GetImageFormat(mode),options.innerLog,progressMax);
                        break;
                    }
                case OutputFormat.TIFF:
                    {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),8))
                            throw new InvalidOperationException("TIFF output is not available for the current product edition.");
                        Dalronia.Drawing.Fonts.TiffWriter tiffCreator = new Dalronia.Drawing.Fonts.TiffWriter(document);
                        tiffCreator.Save(stream, options.innerLog, progressMax);
                        break;
                    }
                case OutputFormat.SVG:
                {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),13))
                            throw new InvalidOperationException("SVG output is not available for the current product edition.");
                        Dalronia.Publisher.Rendering.Svg.SvgWriter svgCreator = new Dalronia.Publisher.Rendering.Svg.SvgWriter(document);
                        svgCreator.Save(stream, options.innerLog, progressMax);
                        break;
                    }
                case OutputFormat.XAML:
                    {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),16))
                            throw new InvalidOperationException("XAML output is not available for the current product edition.");
                        Dalronia.Publisher.Rendering.Xaml.XamlWriter xamlCreator = new Dalronia.Publisher.Rendering.Xaml.XamlWriter(document);
                        xamlCreator.Save(stream, options.innerLog, progressMax);
                        break;
                    }
                case OutputFormat.ALT:
                    {
                        if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),14))
                            throw new InvalidOperationException("ALT output is not available for the current product edition.");
                            Dalronia.Publisher.Xml.Alt.AltXmlRenderer altCreator = new Dalronia.Publisher.Xml.Alt.AltXmlRenderer(document);
                            altCreator.Save(stream, options.innerLog, progressMax);
                         break;
                    }
	        }
        }
        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, and the using block
        /// disposes the FileStream whether the stream overload returns or throws.
        /// </summary>
        public void Save(OutputFormat mode, string path, ConversionLog options, double progressMax)
        {
            ArgumentValidator.ValidatePath(path);
            using (System.IO.Stream stream = new System.IO.FileStream(path,FileMode.Create,FileAccess.Write))
            {
                Save(mode, stream, options, progressMax);
            }
        }
        /// <summary>
        /// Creates or truncates the file at path and writes through the stream overload of Save.
        /// </summary>
        public void SaveAs(OutputFormat mode, string path, ConversionLog options, double progressMax)
        {
            ArgumentValidator.ValidatePath(path);
            using (System.IO.Stream stream = new System.IO.FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Save(mode, stream, options, progressMax);
            }
        }
        /// <summary>
        /// Writes one page, chosen by the zero-based pageNr, as XAML to the given stream. The
        /// writer is created once and reused for later pages.
        /// </summary>
        public void SaveXamlPage(System.IO.Stream stream, ConversionLog options, double progressMax,int pageNr)
        {
            if (xamlWriter == null)
            {
                xamlWriter = new Dalronia.Publisher.Rendering.Xaml.XamlWriter(document);
            }
            xamlWriter.WriteDocument(stream, options.Log, progressMax, document.Pages[pageNr]);
        }
        /// <summary>
        /// Convenience overload with a fresh log and weight 1; returns the log.
        /// </summary>
        public ConversionLog Save(OutputFormat mode, System.IO.Stream stream)
        {
            ConversionLog options = new ConversionLog();
            Save(mode, stream, options, 1);
            return options;
        }
        /// <summary>
        /// Convenience overload with a fresh log and weight 1; returns the log.
        /// </summary>
        public ConversionLog Save(OutputFormat mode, string path)
        {
            ConversionLog options = new ConversionLog();
            Save(mode, path, options, 1);
            return options;
        }
        /// <summary>
        /// Renders one zero-based page into the caller's Graphics within layout. PrintJob calls it
        /// once per page, so the fast-instance, edition and PDF font checks run again for every
        /// printed page. The GdiPageRenderer is created on first use and then kept.
        /// </summary>
        public void DrawPage(int pageNr,System.Drawing.Graphics graphics, System.Drawing.RectangleF layout)
        {
            if (stream != null)
            {
                throw new InvalidOperationException("Can not save fast destinations - use Close instead.");
            }
            if (!engine.IsEditionFeatureEnabled(Licensing2.GetEditionMask(engine.licenseManager.Key),10))
                throw new InvalidOperationException("GDI+ Draw & Print are not available for the current product edition.");
            switch (mode)
            {
                case OutputFormat.PDF:
                    if (configuration.PdfOutput.UseBase14Fonts || configuration.PdfOutput.OnlyBase14Fonts)
                    {
                        bool found = false;
                        foreach (Dalronia.Fonts.Font font in document.Resources.FontResolver.ResolvedFonts)
                        {
                            if (font is Dalronia.Fonts.OpenTypeFont)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            throw new InvalidOperationException("Document contains PDF standard Type1 fonts and can not be saved to GDI+.");
                        }
                    }
                    break;
            }
            if (imageCreator == null)
            {
                imageCreator = new Dalronia.Drawing.Fonts.GdiPageRenderer(document);
            }
            imageCreator.RenderContent(graphics, layout, pageNr);
        }
        public Dalronia.Publisher.Rendering.Collections.StyleCollection Annotations
        {
            get { return document.Styles; }
        }
        public Dalronia.Publisher.Rendering.Collections.EmbeddedFileCollection Layers
        {
            get { return document.DefaultState; }
        }
        public Dalronia.Publisher.Rendering.Collections.DestinationBuilder Sections
        {
            get { return document.LinkCollection; }
        }
        public Dalronia.Publisher.Rendering.Document2 Document
        {
            get { return document; }
        }
		/// <summary>
		/// For a fast instance, the owner renderer is reset and the stream reference is cleared
		/// before the document is disposed. The stream itself is closed only when keepStream is
		/// true.
		/// </summary>
		void System.IDisposable.Dispose()
		{
            if (!disposed)
            {
                disposed = true;
                if (this.stream != null)
                {
                    document.Owner.Reset();
                    if (keepStream)
                    {
                        this.stream.Close();
                    }
                    this.stream = null;
                }
                document.Dispose();
            }
		}
        /// <summary>
        /// Public way to finish an instance, including a fast one as the Save message directs; it
        /// does the same as disposing.
        /// </summary>
        public void Close()
        {
            ((IDisposable)this).Dispose();
        }
        #region Nested type: PrintJob
        /// <summary>
        /// Drives a PrintDocument through its events. BeginPrint attaches PrintPage and
        /// QueryPageSettings only when there are pages, and always attaches EndPrint. All four
        /// handlers are detached after the last page or at EndPrint, so the PrintDocument stops
        /// calling into this job.
        /// </summary>
        private class PrintJob
        {
            readonly Publication document;
            readonly PrintDocument printDocument;
            /// <summary>
            /// One-based number of the next page to print; it stays -1 until the first
            /// QueryPageSettings call sets it.
            /// </summary>
            int currentPage = -1;
            public PrintJob(Publication document,PrintDocument printDocument)
            {
                this.document = document;
                this.printDocument = printDocument;
            }
            public void Subscribe()
            {
                printDocument.BeginPrint += PrintDocumentBeginPrint;
            }
            /// <summary>
            /// Sets the start page once: FromPage when the user chose a page range, otherwise 1.
            /// Later calls leave the counter alone.
            /// </summary>
            private void printDocument_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
            {
                if (currentPage < 0)
                {
                    if (e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages)
                    {
                        currentPage = e.PageSettings.PrinterSettings.FromPage;
                    }
                    else
                    {
                        currentPage = 1;
                    }
                }
            }
            /// <summary>
            /// Draws the page at currentPage - 1, then advances the counter and decides whether
            /// more pages follow. Example: with 3 pages and a range of 2 to 3, the first call draws
            /// index 1 and moves the counter to 3; that is within both limits, so HasMorePages is
            /// set. The next call draws index 2 and moves the counter to 4, which exceeds
            /// PageCount, so the handlers are detached.
            /// </summary>
            private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
            {
                document.DrawPage(currentPage - 1, e.Graphics, e.PageBounds);
                currentPage++;
                if (currentPage > document.PageCount || (e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages && currentPage > e.PageSettings.PrinterSettings.ToPage))
                {
                    // Leaving HasMorePages false ends the job. Handlers are removed here and again
                    // in EndPrint, and removing a handler that is already gone does nothing.
                    printDocument.BeginPrint -= PrintDocumentBeginPrint;
                    printDocument.EndPrint -= PrintDocumentEndPrint;
                    printDocument.PrintPage -= printDocument_PrintPage;
                    printDocument.QueryPageSettings -= printDocument_QueryPageSettings;
                }
                else
                {
                    e.HasMorePages = true;
                }
            }
            private void PrintDocumentEndPrint(object sender, PrintEventArgs e)
            {
                printDocument.BeginPrint -= PrintDocumentBeginPrint;
                printDocument.EndPrint -= PrintDocumentEndPrint;
                printDocument.PrintPage -= printDocument_PrintPage;
                printDocument.QueryPageSettings -= printDocument_QueryPageSettings;
            }
            /// <summary>
            /// With zero pages only EndPrint is attached, so no page is drawn.
            /// </summary>
            private void PrintDocumentBeginPrint(object sender, PrintEventArgs e)
            {
                if (document.PageCount > 0)
                {
                    printDocument.PrintPage += printDocument_PrintPage;
                    printDocument.QueryPageSettings += printDocument_QueryPageSettings;
                    
                }
                printDocument.EndPrint += PrintDocumentEndPrint;
            }
        }
        #endregion
    }
}
