/*
 * Puts the document writers behind COM-visible classes. APConfig holds one Xml2PdfOptions object,
 * and its properties read and write that object directly. APDestination picks a writer for the
 * requested format, turns the config's event receiver into handlers on its own events, and hooks
 * those events to the writer's progress tracker only while Save runs. It also renders GDI+ pages
 * onto images, Graphics objects or files, and holds PDF passwords. APDestinationPermissions edits
 * access flags on the same DocumentEncryption object that Save later hands to the writer, so
 * passwords and permissions must be set before Save.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Dalronia.Xml2PDF;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Document.XPS;
using Dalronia.Drawing.Document.PostScript;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Core;
using DocumentMerger = Dalronia.Drawing.Document.DocumentMerger;

namespace Dalronia.Publisher {
	using Rectangle2 = Dalronia.Core.Rectangle2;
	[ClassInterface(ClassInterfaceType.AutoDual), GuidAttribute("8A862605-C16A-4603-BE24-20B37B03122E")]
	public class APConfig {
		/// <summary>
		/// The options object that all properties below read and write. Destinations built from
		/// this config pass it as is (config.config) to their writers and font providers.
		/// </summary>
		internal Xml2PdfOptions config;
		/// <summary>
		/// Set only by the Xml2PDFConfig constructor and null otherwise. APDestination subscribes
		/// it to its events only when it is non-null.
		/// </summary>
		internal IEventsReceiver eventsReceiver;
		internal APConfig(Xml2PDFConfig config) {
			this.config = config.config;
			eventsReceiver = config.EventsReceiver;
		}

        /// <summary>
        /// Leaves eventsReceiver null, so destinations built from such a config raise events only
        /// to handlers added on the destination itself.
        /// </summary>
        internal APConfig(Xml2PdfOptions config) {
            this.config = config;
        }

		/// <summary>
		/// Each public Create overload builds fresh options from nothing, a file path or a stream.
		/// None of them sets an event receiver.
		/// </summary>
		public static APConfig Create() {
			return new APConfig(new Xml2PdfOptions());
		}
		
		public static APConfig Create(string configPath) {
			return new APConfig(new Xml2PdfOptions(configPath));
		}

        /// <summary>
        /// Internal variant that loads the options from a Source object instead of a path or
        /// stream.
        /// </summary>
        internal static APConfig Create(Source source) {
            return new APConfig(new Xml2PdfOptions(source));
        }
		
		public static APConfig Create(Stream configStream) {
			return new APConfig(new Xml2PdfOptions(configStream));
		}

        internal void Save(string path) {
            config.Save(path);
        }
        
		internal Xml2PdfOptions GetSettings() {
			return config;
		}

		/// <summary>
		/// Page size and crop values go straight into config.Page. This class applies no unit
		/// conversion or range check.
		/// </summary>
		public double PageWidth 	{ get { return config.Page.Width;  } set { config.Page.Width = value;  } }
		public double PageHeight 	{ get { return config.Page.Height; } set { config.Page.Height = value; } }

		public double PageCropLeft		{ get { return config.Page.CropLeft;   } set { config.Page.CropLeft = value; } }
		public double PageCropRight 	{ get { return config.Page.CropRight;  } set { config.Page.CropRight = value; } }
		public double PageCropTop		{ get { return config.Page.CropTop;   } set { config.Page.CropTop = value; } }
		public double PageCropBottom	{ get { return config.Page.CropBottom;	} set { config.Page.CropBottom = value; } }
		
		/// <summary>
		/// The setter builds a family object from the string with FontFamily.Create, and the getter
		/// returns that object's ToString, so a round trip passes through that conversion.
		/// </summary>
		public string FontFamily 	{ get { return config.Fonts.FontFamily.ToString(); } set { config.Fonts.FontFamily = Dalronia.Drawing.Fonts.FontFamily.Create(value);  } }
		public double FontSize 		{ get { return config.Fonts.FontSize;            } set { config.Fonts.FontSize = value;            } }
		
		public bool ImageDownsampling	{ get { return config.Image.DownsampleImages;	} 	set { config.Image.DownsampleImages = value;   } }
		public int ImageMaxResolution 	{ get { return config.Image.MaxImageResolution; } 	set { config.Image.MaxImageResolution = value;   } }
		
		public bool PDFMakeEmbedding 		{ get { return config.PDF.EmbedSystemFonts; 		} set { config.PDF.EmbedSystemFonts = value;  		} }
		public bool PDFMakeSubsets 			{ get { return config.PDF.MakeSubsets; 		} set { config.PDF.MakeSubsets = value;  		} }
		public bool PDFEmbeddAlways 		{ get { return config.PDF.EmbedSystemFontsAlways;  		} set { config.PDF.EmbedSystemFontsAlways = value;   	} }
		
		public bool PDFUseType1Fonts 		{ get { return config.PDF.Type1Fonts;		} set { config.PDF.Type1Fonts = value;   	} }
		public bool PDFUseType1FontsOnly 	{ get { return config.PDF.OnlyType1Fonts;  		} set { config.PDF.OnlyType1Fonts = value;   	} }
		/// <summary>
		/// Conformance is stored as a parsed value. ConformanceHandler converts both ways, so how
		/// an unknown name is treated depends on ParseConformance.
		/// </summary>
		public string PDFConformance 		{ get { return ConformanceHandler.ToString(config.PDF.Conformance); } set { config.PDF.Conformance = ConformanceHandler.ParseConformance(value); } }

		public string PDFOutputCondition	{ get { return config.PDF.OutputCondition; } set { config.PDF.OutputCondition = value; } }
		public string PDFOutputProfile 		{ get { return config.PDF.OutputProfile; } set { config.PDF.OutputProfile = value; } }

		public bool PDFIgnoreImageOpacity {get { return config.PDF.IgnoreImageOpacity;}	set { config.PDF.IgnoreImageOpacity = value;}}

		public bool WordAddBookmarks { get { return config.WordML.Bookmarks;  } set { config.WordML.Bookmarks = value;   } }
		public bool WordAvoidBlankPages { get { return config.WordML.AvoidBlankPages;  } set { config.WordML.AvoidBlankPages = value;   } }
		public double WordOverlap { get { return config.WordML.Overlap;  } set { config.WordML.Overlap = value;   } }
		public bool WordUsePhysicalPageNumbers { get { return config.WordML.PhysicalPageNumbers;  } set { config.WordML.PhysicalPageNumbers = value;   } }

		public bool HtmlAddBookmarks 		{ get { return config.Xhtml.AddBookmarks;  } set { config.Xhtml.AddBookmarks = value;   } }

	}
	
	/// <summary>
	/// One output target of a single format. It owns the writer, an optional stream, the encryption
	/// settings and the progress events for that target.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), GuidAttribute("D400BD29-7A03-4b5a-9E44-EDEAF317B22D")]
	public class APDestination : IDisposable {
		/// <summary>
		/// Set to null once Save finishes, whether it succeeded or failed. A later Save then
		/// returns a failure log, and Dispose skips closing it.
		/// </summary>
		private Stream stream;
		/// <summary>
		/// True for the path factories, which open their own FileStream; only then is the stream
		/// closed here.
		/// </summary>
		private bool ownsStream;
        private APConfig config = null;
		/// <summary>
		/// Non-null only for path-based destinations. Save uses it to delete the partly written
		/// file when writing fails.
		/// </summary>
		private string outputPath;

		/// <summary>
		/// Fixed at construction. SetDPI, SaveGDIPage, the password setters and the permission
		/// setters all branch on it.
		/// </summary>
		internal APDestinationFormat outputFormat;
		internal DocumentContext document;

        /// <summary>
        /// Created per destination and shared with the permissions object. Save passes it to
        /// document.Save, so password and permission changes must come before Save.
        /// </summary>
        private DocumentEncryption encryption;
        private APDestinationPermissions permissions;

        /// <summary>
        /// Runs the security check for the format's integer value. Both constructors call it before
        /// building a writer.
        /// </summary>
        private static void CheckFormatLicense(int dest) {
            Security.Invoke("g", dest);
        }

		/// <summary>
		/// Order matters: the security check runs first, then encryption and permissions are set
		/// up, then the writer is chosen, and last the config's receiver is wired to this
		/// destination's events.
		/// </summary>
		internal APDestination(Stream stream, string outputPath, bool ownsStream, APDestinationFormat outputFormat, APConfig config) {
			this.stream = stream;
			this.ownsStream = ownsStream;
			this.outputFormat = outputFormat;
			this.config = config;
			this.outputPath = outputPath;

			CheckFormatLicense((int)outputFormat);

            encryption = new DocumentEncryption();
            permissions = new APDestinationPermissions(encryption, outputFormat);
			
			// Each case builds its writer with a new ProgressTracker and DocumentMerger. PDF and
			// PostScript take the options directly, while XPS, TIFF and ALT get them through a
			// FontProvider.
			switch(outputFormat) {
				case APDestinationFormat.PDF :
					document = new PdfDocumentWriter(new ProgressTracker(), config.config, new DocumentMerger());
					break;
				
				case APDestinationFormat.XPS :
					document = new XpsDocumentWriter(new FontProvider(null, new ProgressTracker(), config.config), new DocumentMerger());
					break;
				
				case APDestinationFormat.PS :
					document = new PostScriptDocument(new ProgressTracker(), config.config, new DocumentMerger());
					break;
				
				case APDestinationFormat.TIFF :
					document = new TiffDocument(new FontProvider(null, new ProgressTracker(), config.config), new DocumentMerger(), "TIFF - Tag Image File Format");
					break;
				
				case APDestinationFormat.ALT :
					document = new Dalronia.Drawing.Document.AltXml.AltDocument(new FontProvider(null, new ProgressTracker(), config.config), new DocumentMerger());
					((Dalronia.Drawing.Document.AltXml.AltDocument) document).SetOutput("alt");
					break;
				
				// The stream is closed before throwing only when this destination owns it. A path
				// factory's FileStream is thus not left open, and a caller's stream stays usable.
				default :
					if(ownsStream) {
						stream.Close();
					}
					throw new ArgumentException("Unknown destination format.");
			}

			// The receiver's methods become handlers of this destination's events. They reach the
			// writer's tracker only through AttachHandlers, while Save is running.
			if(config.eventsReceiver != null) {
				OnBeginStage 		+= new BeginStageHandler(config.eventsReceiver.OnBeginStage);
				OnEndStage 			+= new EndStageHandler(config.eventsReceiver.OnEndStage);
				OnProgress	 		+= new ProgressHandler(config.eventsReceiver.OnProgress);
				OnWarning			+= new WarningHandler(config.eventsReceiver.OnNewWarning);
			}
		}
		
		/// <summary>
		/// Builds a destination with no stream and accepts only GDIPlus. Its pages come out through
		/// SaveGDIPage, and Save on it returns the failure log because stream stays null.
		/// </summary>
		internal APDestination(APDestinationFormat outputFormat, APConfig config) {
			this.outputFormat = outputFormat;
			this.config = config;

            encryption = new DocumentEncryption();
            permissions = new APDestinationPermissions(encryption, outputFormat);

			CheckFormatLicense((int)outputFormat);
			switch(outputFormat) {
				case APDestinationFormat.GDIPlus :
					// A TiffDocument, built without a format name here, serves as the page
					// container for GDI+ rendering.
					document = new TiffDocument(new FontProvider(null, new ProgressTracker(), config.config), new DocumentMerger());
					break;
				
				default :
					if(ownsStream) {
						stream.Close();
					}
					throw new ArgumentException("Unknown destination format.");
			}

			if(config.eventsReceiver != null) {
				OnBeginStage 		+= new BeginStageHandler(config.eventsReceiver.OnBeginStage);
				OnEndStage 			+= new EndStageHandler(config.eventsReceiver.OnEndStage);
				OnProgress	 		+= new ProgressHandler(config.eventsReceiver.OnProgress);
				OnWarning			+= new WarningHandler(config.eventsReceiver.OnNewWarning);
			}
		}

		/// <summary>
		/// FileMode.Create truncates any existing file. The destination owns the stream and records
		/// the path, so a failed Save deletes the file.
		/// </summary>
		public static APDestination Create(string path, APDestinationFormat outputFormat, APConfig config) {
			return new APDestination(new FileStream(path, FileMode.Create, FileAccess.Write), path, true, outputFormat, config);
		}
		
		/// <summary>
		/// Caller-supplied stream with no path, so a failed Save deletes nothing. Closing depends
		/// on ownsStream.
		/// </summary>
		public static APDestination Create(Stream stream, bool ownsStream, APDestinationFormat outputFormat, APConfig config) {
			return new APDestination(stream, null, ownsStream, outputFormat, config);
		}
		
		public static APDestination Create(Stream stream, bool ownsStream, APDestinationFormat outputFormat) {
			return new APDestination(stream, null, ownsStream, outputFormat, APConfig.Create());
		}
		
		/// <summary>
		/// ownsStream is false, so the caller must close the stream after Save.
		/// </summary>
		public static APDestination Create(Stream stream, APDestinationFormat outputFormat) {
			return new APDestination(stream, null, false, outputFormat, APConfig.Create());
		}

		/// <summary>
		/// CreatePDF, CreateXPS, CreatePS and CreateTIFF only fix the format of the generic
		/// factories. Their path forms own the stream; their bare stream forms do not own it and
		/// use default options.
		/// </summary>
		public static APDestination CreatePDF(string pdfPath, APConfig config) {
			return new APDestination(new FileStream(pdfPath, FileMode.Create, FileAccess.Write), pdfPath, true, APDestinationFormat.PDF, config);
		}
		
		public static APDestination CreatePDF(string pdfPath) {
			return new APDestination(new FileStream(pdfPath, FileMode.Create, FileAccess.Write), pdfPath, true, APDestinationFormat.PDF, APConfig.Create());
		}
		
		public static APDestination CreatePDF(Stream stream, bool ownsStream, APConfig config) {
			return new APDestination(stream, null, ownsStream, APDestinationFormat.PDF, config);
		}
		
		public static APDestination CreatePDF(Stream stream) {
			return new APDestination(stream, null, false, APDestinationFormat.PDF, APConfig.Create());
		}
		
		public static APDestination CreateXPS(string xpsPath, APConfig config) {
			return new APDestination(new FileStream(xpsPath, FileMode.Create, FileAccess.Write), xpsPath, true, APDestinationFormat.XPS, config);
		}
		
		public static APDestination CreateXPS(string xpsPath) {
			return new APDestination(new FileStream(xpsPath, FileMode.Create, FileAccess.Write), xpsPath, true, APDestinationFormat.XPS, APConfig.Create());
		}
		
		public static APDestination CreateXPS(Stream stream, bool ownsStream, APConfig config) {
			return new APDestination(stream, null, ownsStream, APDestinationFormat.XPS, config);
		}
		
		public static APDestination CreateXPS(Stream stream) {
			return new APDestination(stream, null, false, APDestinationFormat.XPS, APConfig.Create());
		}
		
		public static APDestination CreatePS(string psPath, APConfig config) {
			return new APDestination(new FileStream(psPath, FileMode.Create, FileAccess.Write), psPath, true, APDestinationFormat.PS, config);
		}
		
		public static APDestination CreatePS(string psPath) {
			return new APDestination(new FileStream(psPath, FileMode.Create, FileAccess.Write), psPath, true, APDestinationFormat.PS, APConfig.Create());
		}
		
		public static APDestination CreatePS(Stream stream, bool ownsStream, APConfig config) {
			return new APDestination(stream, null, ownsStream, APDestinationFormat.PS, config);
		}
		
		public static APDestination CreatePS(Stream stream) {
			return new APDestination(stream, null, false, APDestinationFormat.PS, APConfig.Create());
		}
		
		public static APDestination CreateTIFF(string tiffPath, APConfig config) {
			return new APDestination(new FileStream(tiffPath, FileMode.Create, FileAccess.Write), tiffPath, true, APDestinationFormat.TIFF, config);
		}
		
		public static APDestination CreateTIFF(string tiffPath) {
			return new APDestination(new FileStream(tiffPath, FileMode.Create, FileAccess.Write), tiffPath, true, APDestinationFormat.TIFF, APConfig.Create());
		}
		
		public static APDestination CreateTIFF(Stream stream, bool ownsStream, APConfig config) {
			return new APDestination(stream, null, ownsStream, APDestinationFormat.TIFF, config);
		}
		
		public static APDestination CreateTIFF(Stream stream) {
			return new APDestination(stream, null, false, APDestinationFormat.TIFF, APConfig.Create());
		}

		/// <summary>
		/// The only way to get a GDIPlus destination, since the stream factories reach the other
		/// constructor, which rejects GDIPlus.
		/// </summary>
		public static APDestination CreateGDIPlus() {
			return new APDestination(APDestinationFormat.GDIPlus, APConfig.Create());
		}
		
		public static APDestination CreateGDIPlus(APConfig config) {
			return new APDestination(APDestinationFormat.GDIPlus, config);
		}
		
		/// <summary>
		/// Subscribes only the events that have handlers. Each wrapper delegate captures the
		/// event's handler list at this moment, so handlers added during Save are not forwarded.
		/// </summary>
		internal void AttachHandlers() {
			if(OnProgress != null) {
				document.Tracker.OnProgress += new ProgressTracker.ProgressHandler2(OnProgress);
			}
			if(OnWarning != null) {
                document.Tracker.Warnings.WarningRaised += new ProgressTracker.WarningCollection.WarningHandler2(OnWarning);
			}
			if(OnBeginStage != null) {
                document.Tracker.StageStarted += new ProgressTracker.StageStartedHandler(OnBeginStage);
			}
			if(OnEndStage != null) {
                document.Tracker.OnEndStage += new ProgressTracker.StageEndedHandler(OnEndStage);
			}
		}

		/// <summary>
		/// Mirrors AttachHandlers. Save calls it after writing, so the tracker stops calling this
		/// destination's handlers.
		/// </summary>
		internal void DetachHandlers() {
			if(OnProgress != null) {
                document.Tracker.OnProgress -= new ProgressTracker.ProgressHandler2(OnProgress);
			}
			if(OnWarning != null) {
                document.Tracker.Warnings.WarningRaised -= new ProgressTracker.WarningCollection.WarningHandler2(OnWarning);
			}
			if(OnBeginStage != null) {
                document.Tracker.StageStarted -= new ProgressTracker.StageStartedHandler(OnBeginStage);
			}
			if(OnEndStage != null) {
                document.Tracker.OnEndStage -= new ProgressTracker.StageEndedHandler(OnEndStage);
			}
		}

        /// <summary>
        /// Accepts dpi in (10, 600]: 10 is rejected and 600 is accepted. The range is checked
        /// before the format, so a bad value on a PDF destination throws
        /// ArgumentOutOfRangeException rather than InvalidOperationException.
        /// </summary>
        public void SetDPI(float dpi) {
            if (dpi <= 10f || dpi > 600f) throw new ArgumentOutOfRangeException("dpi");
            if (outputFormat == APDestinationFormat.TIFF) {
                ((TiffDocument) document).Dpi = dpi;
            }
            else throw new InvalidOperationException(string.Format("Can not set resolution for {0} documents.", outputFormat));
        }

        /// <summary>
        /// Draws one page onto an existing image, scaled into position, without clearing what the
        /// image already holds. The page index must lie in [0, PageCount).
        /// </summary>
        public void SaveGDIPage(int pageNr, System.Drawing.Image image, System.Drawing.RectangleF position) {
            if (outputFormat == APDestinationFormat.GDIPlus) {
                if (pageNr < 0 || pageNr >= document.Pages.Count) throw new ArgumentOutOfRangeException("pageNr");

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image)) {
                    PoweredByBadge page = (PoweredByBadge) document.Pages[pageNr];
                    // The target rectangle is built as left, top, right, bottom, as for the bitmap
                    // of the file overload: Render turns the bottom-up page into top-down pixels.
                    g.Transform = (System.Drawing.Drawing2D.Matrix) AffineMatrix.FromRectangles(page.Bounds, new Rectangle2(position.Left, position.Top, position.Right, position.Bottom));
                    // Antialiasing for shapes and grid-fitted antialiased text, applied the same
                    // way in all three SaveGDIPage overloads.
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    // Render receives the mapping as an AffineMatrix converted from a clone of the
                    // Graphics transform.
                    page.Render(g, (AffineMatrix)g.Transform.Clone(), new VisibilityOptions());
                }
            }
            else throw new InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", outputFormat));
        }

        /// <summary>
        /// Draws into the caller's Graphics and leaves its Transform, SmoothingMode and
        /// TextRenderingHint changed after returning.
        /// </summary>
        public void SaveGDIPage(int pageNr, System.Drawing.Graphics dest, System.Drawing.RectangleF position) {
            if (outputFormat == APDestinationFormat.GDIPlus) {
                if (pageNr < 0 || pageNr >= document.Pages.Count) throw new ArgumentOutOfRangeException("pageNr");

                PoweredByBadge page = (PoweredByBadge) document.Pages[pageNr];
                dest.Transform = (System.Drawing.Drawing2D.Matrix) AffineMatrix.FromRectangles(page.Bounds, new Rectangle2(position.Left, position.Top, position.Right, position.Bottom));
                dest.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                dest.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                page.Render(dest, (AffineMatrix)dest.Transform.Clone(), new VisibilityOptions());
            }
            else throw new InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", outputFormat));
        }

        /// <summary>
        /// Rasterizes one page to an image file. The path, dpi and format are checked in that order
        /// before the page index.
        /// </summary>
        public void SaveGDIPage(int pageNr, string path, ImageFormat imageFormat, float dpi) {
            if (path == null) throw new ArgumentNullException("path");
            if (path.Length == 0) throw new ArgumentException("Output path is empty.");
            if (dpi <= 10f || dpi > 600f) throw new ArgumentOutOfRangeException("dpi");

            if (outputFormat == APDestinationFormat.GDIPlus) {
                if (pageNr < 0 || pageNr >= document.Pages.Count) throw new ArgumentOutOfRangeException("pageNr");

                PoweredByBadge page = (PoweredByBadge) document.Pages[pageNr];

                // Size is bounds × dpi / 72, truncated. For example, a 595 × 842 box at 150 dpi
                // gives 595·150/72 = 1239.58 → 1239 and 842·150/72 = 1754.16 → 1754 pixels.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int) (page.Bounds.Width * dpi / 72), (int) (page.Bounds.Height * dpi / 72), System.Drawing.Imaging.PixelFormat.Format24bppRgb)) {
                    // Stores the dpi in the bitmap so the saved file carries the same resolution
                    // used for sizing.
                    bitmap.SetResolution(dpi, dpi);
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap)) {
                        // Paints white first so areas the page does not paint do not keep the new
                        // bitmap's initial pixels.
                        g.FillRectangle(System.Drawing.Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
                        // Maps the page box onto the whole bitmap, from (0,0) to (width,height).
                        g.Transform = (System.Drawing.Drawing2D.Matrix) AffineMatrix.FromRectangles(page.Bounds, new Rectangle2(0, 0, bitmap.Width, bitmap.Height));
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                        page.Render(g, (AffineMatrix)g.Transform.Clone(), new VisibilityOptions());
                    }

                    // Saved after the Graphics is disposed, so all drawing is finished before
                    // encoding.
                    bitmap.Save(path, imageFormat);
                }
            }
            else throw new InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", outputFormat));
        }

        /// <summary>
        /// The constructors add the config receiver's handlers here, and AttachHandlers forwards
        /// them to the writer's tracker during Save.
        /// </summary>
        public event BeginStageHandler OnBeginStage;
        public event EndStageHandler OnEndStage;
        public event WarningHandler OnWarning;
        public event ProgressHandler OnProgress;

        public int PageCount { get { return document.Pages.Count; } }

        /// <summary>
        /// Same index rule as SaveGDIPage. The page bounds are cast to a GDI+ RectangleF.
        /// </summary>
        public RectangleF GetPageBox(int pageNr) {
            if (pageNr < 0 || pageNr >= document.Pages.Count) throw new ArgumentOutOfRangeException("pageNr");
            return (RectangleF) document.Pages[pageNr].Bounds;
        }

        /// <summary>
        /// Writes the document once to the stream and reports the result in an APLog instead of
        /// throwing.
        /// </summary>
        public APLog Save() {
            if (stream != null) {
                AttachHandlers();

                // Runs APEngine.Init with the security token before the write starts.
                APEngine.Init(Security.Token);

                // The warning count before the write is handed to APLog together with the tracker.
                int warnings = document.Tracker.Warnings.Count;
                DateTime start = DateTime.Now;
                Exception e = null;
                try {
                    document.Save(stream, "", encryption, false);

                    // The stream is nulled on both paths, so a second Save falls through to the
                    // failure log.
                    if (ownsStream) stream.Close();
                    stream = null;
                }
                catch (Exception err) {
                    e = err;
                    if (ownsStream) stream.Close();
                    stream = null;

                    // Only path-based destinations delete their file. The attributes are reset to
                    // Normal first so a read-only flag does not block Delete, and cleanup errors
                    // are swallowed so the log keeps the original exception.
                    if (outputPath != null) {
                        try {
                            System.IO.File.SetAttributes(outputPath, System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(outputPath);
                        }
                        catch { }
                    }
                }

                // Runs on both outcomes, because the catch block does not rethrow.
                DetachHandlers();

                return new APLog(DateTime.Now - start, document.Tracker, warnings, e);
            }
            // Reached when the stream is null: on a GDIPlus destination, or on any destination
            // after its first Save.
            return new APLog(new InvalidOperationException("Can not save to destination stream."));
        }

        /// <summary>
        /// Only PDF stores the password. Other formats accept null or an empty string as a no-op
        /// and throw for anything else.
        /// </summary>
        public string UserPassword {
            get { return encryption.UserPassword; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        encryption.UserPassword = value;
                        break;
                    default:
                        if (value != null && value.Length > 0) throw new InvalidOperationException(string.Format("{0} destinations don't support encryption.", outputFormat));
                        break;
                }
            }
        }

        /// <summary>
        /// Same rule as UserPassword: only PDF destinations store it.
        /// </summary>
        public string OwnerPassword {
            get { return encryption.OwnerPassword; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        encryption.OwnerPassword = value;
                        break;
                    default:
                        if (value != null && value.Length > 0) throw new InvalidOperationException(string.Format("{0} destinations don't support encryption.", outputFormat));
                        break;
                }
            }
        }

        /// <summary>
        /// Shares this destination's encryption object, so its setters change what Save writes.
        /// </summary>
        public APDestinationPermissions Permissions { get { return permissions; } }

        /// <summary>
        /// Closes the stream only if it is owned and Save has not already closed it. The writer is
        /// disposed in every case.
        /// </summary>
        void IDisposable.Dispose() {
            if (stream != null && ownsStream) stream.Close();
            document.Dispose();
        }

        public void Close() { ((IDisposable) this).Dispose(); }
    }

    /// <summary>
    /// Getters read flags for any format, but each setter throws for formats other than PDF.
    /// </summary>
    public class APDestinationPermissions {
        private DocumentEncryption encryption;
        private APDestinationFormat outputFormat;
        internal APDestinationPermissions(DocumentEncryption encryption, APDestinationFormat outputFormat) {
            this.encryption = encryption;
            this.outputFormat = outputFormat;
        }

        /// <summary>
        /// Clearing Print also clears PrintHQ, and setting PrintHQ sets Print, so the setters keep
        /// PrintHQ only together with Print. The calls between the two setters do not loop, because
        /// each one calls the other only in the branch that adds or removes plain bits.
        /// </summary>
        public bool CanPrint {
            get { return (encryption.Permissions & AccessPermissions.Print) != 0; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        if (value) encryption.Permissions |= AccessPermissions.Print;
                        else {
                            // When Print is already clear, clearing it again leaves PrintHQ
                            // unchanged.
                            if (CanPrint) {
                                encryption.Permissions &= ~AccessPermissions.Print;
                                CanPrintHQ = false;
                            }
                        }
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("{0} destinations don't support access permissions.", outputFormat));
                }
            }
        }

        public bool CanModify {
            get { return (encryption.Permissions & AccessPermissions.Modify) != 0; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        if (value) encryption.Permissions |= AccessPermissions.Modify;
                        else encryption.Permissions &= ~AccessPermissions.Modify;
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("{0} destinations don't support access permissions.", outputFormat));
                }
            }
        }

        /// <summary>
        /// Setting it true also sets CanPrint. Clearing it leaves Print as it is.
        /// </summary>
        public bool CanPrintHQ {
            get { return (encryption.Permissions & AccessPermissions.PrintHQ) != 0; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        if (value) {
                            encryption.Permissions |= AccessPermissions.PrintHQ;
                            CanPrint = true;
                        }
                        else encryption.Permissions &= ~AccessPermissions.PrintHQ;
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("{0} destinations don't support access permissions.", outputFormat));
                }
            }
        }

        /// <summary>
        /// Setting or clearing changes both CopyPaste and Extract together, while the getter reads
        /// only the Extract bit.
        /// </summary>
        public bool CanExtract {
            get { return (encryption.Permissions & AccessPermissions.Extract) != 0; }
            set {
                switch (outputFormat) {
                    case APDestinationFormat.PDF:
                        if (value) encryption.Permissions |= AccessPermissions.CopyPaste | AccessPermissions.Extract;
                        else encryption.Permissions &= ~(AccessPermissions.CopyPaste | AccessPermissions.Extract);
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("{0} destinations don't support access permissions.", outputFormat));
                }
            }
        }
    }
}
