/*
 * Turns a laid-out document's pages into a PDF byte stream. Save drives the run: RenderToStream
 * sets up the signature, conformance level, text renderer, encryption and writer, then ApplySource
 * writes each page's content stream and keeps its ResourceMap in pageResources, and Reset calls
 * FinishDocument to write the page tree, named trees, outlines, catalog, info, encryption and
 * trailer before closing the stream. While content is written, a stack of GraphicsState copies
 * follows the q/Q nesting, so colour, line, text and transparency operators are emitted only when
 * they change. Path geometry reaches the stream through the PathBuilder overrides, which path
 * effects call back into. RenderToStream must come first because the writer is created there, and
 * every page must pass ApplySource before Reset, because WritePage looks up each page's resource
 * map.
 */
namespace Dalronia.PDF
{
	using Dalronia.Drawing;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Graphics;
	using Dalronia.Drawing.OptionalContent;
	using Dalronia.Drawing.Text;
	using Dalronia.Drawing.Destinations;
	using Dalronia.Drawing.Destinations.Actions;
	using Dalronia.Publisher;
	using Dalronia.Publisher.Number;
	using Dalronia.Publisher.Rendering;
	using Dalronia.Publisher.Rendering.Collections;
	using Dalronia.Publisher.Rendering.Graphics;
	using Dalronia.Fonts;
	using Dalronia.Text;
	using Dalronia.PDF.Input;
	using Dalronia.PDF.Input.CosLevel;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Text;
	using Dalronia.Publisher.Configuration;
	using Dalronia.Configuration;

	/// <summary>
	/// Serves as the path sink for path effects through the PathBuilder overrides, as the link
	/// visitor that fills each page's /Annots array, and as the font stamp that supplies subset
	/// tags derived from the creation date.
	/// </summary>
	internal class PdfRenderer : PathBuilder, IRenderer, IFontStamp, PublishedPage.ILinkVisitor
	{
		#region Fields and constructors
		/// <summary>
		/// IsInvisible compares the first colour of each gradient stop against this value, but it
		/// uses the literal 0.05 for the other checks, so both must change together.
		/// </summary>
		private const double MinVisibleAlpha = 0.05;
		public Dalronia.Drawing.Text.ICharacterSupport TextFormat { set; get; }
		/// <summary>
		/// When true, ApplySource asks the page to build its content before the content stream is
		/// written.
		/// </summary>
		public bool RasterizeOutput;
		/// <summary>
		/// Written through FlattenTransparency. When true, ApplySource calls FitPageToView on each
		/// page.
		/// </summary>
		public bool flattenAnnotations;
		/// <summary>
		/// When false, SetupConformance returns at once, and the DefaultConformance created by the
		/// constructor stays in effect.
		/// </summary>
		public bool ApplyColorProfile = true;
		/// <summary>
		/// PrepareSignature loads a certificate only when this is true.
		/// </summary>
		public bool SecurityEnabled = true;
		private readonly Document2 document;
		private PdfWriter writer;
		/// <summary>
		/// Hash of the creation date. It is written twice as the trailer /ID and is passed to
		/// EncryptionInfo, so it must exist before encryption is set up.
		/// </summary>
		private byte[] documentId;
		internal Font currentFont;

		/// <summary>
		/// Maps a filter name to its encoder. RenderToStream fills it and FinishDocument clears it,
		/// and SetStreamFilter adds no filters while it is empty.
		/// </summary>
		private readonly Dictionary<string, IPdfEncoder> encoders = new Dictionary<string, IPdfEncoder>();
		/// <summary>
		/// The keys record which optional catalog entries exist. The dictionary object itself is
		/// the catalog's object key, referenced as /Root. Under /Pages it holds the page-tree kids
		/// array, and most other values are null.
		/// </summary>
		private readonly Dictionary<string, object> catalog = new Dictionary<string, object>();
		/// <summary>
		/// Follows the PDF q/Q nesting. The top entry holds the colours, line settings, text state
		/// and soft-mask state last emitted, so writers can compare against it and skip redundant
		/// operators. RenderToStream pushes the base entry.
		/// </summary>
		private readonly Stack<GraphicsState> stateStack = new Stack<GraphicsState>();
		/// <summary>
		/// Matrix last set inside the open text object. It is reset to identity whenever the text
		/// object ends, so DrawText can choose between a full Tm and a relative Td.
		/// </summary>
		private AffineMatrix textMatrix = new AffineMatrix();
		/// <summary>
		/// Set by EndPath while path effects run. ApplyPathEffects returns it, and callers use it
		/// to choose the even-odd fill or clip operators.
		/// </summary>
		private bool pathEnded;
		/// <summary>
		/// Created lazily by the first page that has annotations, and shared by all later pages.
		/// </summary>
		private AcroForm acroForm;
		private DigitalSignature signature;
		/// <summary>
		/// Task id from the progress log. It is used when errors are reported and when the task is
		/// finished.
		/// </summary>
		private int operationId;
		private PdfConformance conformance;
		/// <summary>
		/// True while a BT text object is open in the current content stream.
		/// </summary>
		private bool inTextObject;
		private Log log;
		/// <summary>
		/// Filled by ApplySource and read by WritePage, so a page that never went through
		/// ApplySource fails at lookup time.
		/// </summary>
		private readonly Dictionary<PublishedPage, ResourceMap> pageResources = new Dictionary<PublishedPage, ResourceMap>();
		/// <summary>
		/// Links queued by Visit while a page's /Annots array is open. They are written as separate
		/// objects after the page dictionary is closed.
		/// </summary>
		private readonly List<KeyValuePair<Link, AffineMatrix>> pendingLinks = new List<KeyValuePair<Link, AffineMatrix>>();
		private TextRenderer2 textRenderer;
		/// <summary>
		/// Resource map that receives every name requested through GetName. WritePage and the
		/// internal WriteContent overloads swap it, so it always refers to the stream being
		/// written.
		/// </summary>
		private ResourceMap resources;
		private readonly PdfOutputOptions options;
		private PdfStream pdfStream;
		/// <summary>
		/// Parsed from the output settings or taken from the clock. It feeds the document id, the
		/// Info dates and the subset-font tags.
		/// </summary>
		private DateTime creationDate;

		/// <summary>
		/// The options come from the settings entry keyed PageSetting.Padding. The explicit cast
		/// throws InvalidCastException if that entry holds another type.
		/// </summary>
		public PdfRenderer(Document2 source)
		{
			conformance = new DefaultConformance();
			document = source;
			options = ((PdfOutputOptions)source.settings[PageSetting.Padding]);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Write-only setter. The value goes to flattenAnnotations.
		/// </summary>
		public bool FlattenTransparency
		{
			set {
				this.flattenAnnotations = value;
			}
		}

		/// <summary>
		/// Used as the text renderer's FontEmbedding handler: fonts outside the standard set are
		/// reported as needing embedding.
		/// </summary>
		private static bool IsNonStandardFont(Font font)
		{
			return !Font.IsStandard(font);
		}

		/// <summary>
		/// A signature object is created only when security is enabled, both the certificate path
		/// and the password are non-empty, and LoadCertificate succeeds. In every other case
		/// signature stays null and nothing is signed. It runs before the PdfStream is created
		/// because the stream takes the signature.
		/// </summary>
		private void PrepareSignature()
		{
			DigitalSignature.SignerInfo signerInfo = new DigitalSignature.SignerInfo();
			if((this.SecurityEnabled && !string.IsNullOrEmpty(this.options.Security.CertificatePath)) && 
			   (!string.IsNullOrEmpty(this.options.Security.Password) && signerInfo.LoadCertificate(this.options.Security.CertificatePath, this.options.Security.Password))) {
				signerInfo.ContactInfo2 = this.options.Security.ContactInfo;
				signerInfo.Location2 = this.options.Security.Location;
				signerInfo.SignerName = this.options.Security.SignerName;
				signerInfo.Reason2 = this.options.Security.Reason;
				this.signature = new DigitalSignature { Signer = signerInfo };
			}
		}
		
		/// <summary>
		/// Picks one profile source. A non-empty IccProfile file path wins. Otherwise a registry
		/// entry is used unless the registry name is "custom", and if it is, the profile comes from
		/// the embedded sRGB resource. Any failure while loading is logged, and the conformance is
		/// left unchanged.
		/// </summary>
		private void SetupConformance()
		{
			IccProfile profile = null;
			PdfDocument.ColorProfile registryProfile = null;
			if(!this.ApplyColorProfile) {
				return;
			}
			try {
				if(this.options.IccProfile != "") {
					profile = new IccProfile(new FileStream(this.options.IccProfile, FileMode.Open));
				} else if(this.options.RegistryName != ("custom")) {
					// The dictionary indexer throws KeyNotFoundException for an unknown registry
					// name. The catch below turns that into a logged error.
					registryProfile = PdfDocument.ProfileRegistry.Profiles[this.options.RegistryName];
				} else {
					string resourceSuffix = "sRGB_IEC61966-2-1_no_black_scaling.icc";
					// If several manifest resources end with the suffix, the last match wins.
					foreach(string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
						if(resourceName.EndsWith(resourceSuffix)) {
							profile = new IccProfile(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));
						}
					}
				}
			} catch(Exception) {
				// log must already be assigned. RenderToStream sets it before it calls this
				// method.
				log.ReportError(new InvalidOperationException("Invalid ICC Profile"), this.operationId);
			}
			// Only a warning is logged here. Nothing is thrown, and conformance remains
			// DefaultConformance even though a stricter level was requested.
			if (this.options.RegistryName == "custom" && this.options.IccProfile == "" && this.options.ConformanceLevel != Publisher.Configuration.ConfigPreset.Default)
			{
				log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, "Both registriy name and profile are empty. Conformance hasn't been applied.", (object)options);
			}
			// At most one of registryProfile and profile is non-null after the try block, so at
			// most one of the two switches runs.
			if(registryProfile != null) {
				switch(this.options.ConformanceLevel) {
				case Dalronia.Publisher.Configuration.ConfigPreset.Default:
					this.conformance = new DefaultConformance();
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1A:
					this.conformance = new PdfA1AConformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1B:
					this.conformance = new PdfA1BConformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2A:
					this.conformance = new PdfA2AConformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2B:
					this.conformance = new PdfA2BConformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4:
					this.conformance = new PdfX4Conformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A:
					conformance = new PdfA3AConformance(registryProfile);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B:
					conformance = new PdfA3BConformance(registryProfile);
					break;
				default:
					// Levels without a case, such as Unspecified, throw here. Default only resets
					// to DefaultConformance.
					throw new ArgumentOutOfRangeException("settings.Conformance");
				}
			}
			if(profile != null) {
				switch (this.options.ConformanceLevel)
				{
					case Dalronia.Publisher.Configuration.ConfigPreset.Default:
						this.conformance = new DefaultConformance();
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1A:
						this.conformance = new PdfA1AConformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1B:
						this.conformance = new PdfA1BConformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2A:
						this.conformance = new PdfA2AConformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2B:
						this.conformance = new PdfA2BConformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4:
						this.conformance = new PdfX4Conformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A:
						conformance = new PdfA3AConformance(profile);
						break;
					case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B:
						conformance = new PdfA3BConformance(profile);
						break;
					default:
						throw new ArgumentOutOfRangeException("settings.Conformance");
				}
			}
		}
		
		/// <summary>
		/// The creation time comes from the settings entry keyed PageSetting.Resolution. If it is
		/// missing or unparsable, the current time is used. The id is the 16-byte MD5 hash of the
		/// date's ToString text in the current culture, so the same creation time in the same
		/// culture always gives the same id.
		/// </summary>
		private void InitializeDocumentId()
		{
			StringBuilder idSource = new StringBuilder();
			idSource.Append("");
			string creationTime = ((GeneralOutputOptions)document.settings[PageSetting.Resolution]).CreationTime;
			if(string.IsNullOrEmpty(creationTime) || !DateTime.TryParse(creationTime, out this.creationDate)) {
				this.creationDate = DateTime.Now;
			}
			idSource.Append(this.creationDate.ToString());
			using(MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) {
				documentId = md5.ComputeHash(Encoding.ASCII.GetBytes(idSource.ToString()));
			}
		}
		
		/// <summary>
		/// Image streams get an empty filter list. Every other kind, including any not named in the
		/// switch, gets /FlateDecode.
		/// </summary>
		internal static List<string> GetStreamFilters(ObjectKind kind, System.Drawing.Bitmap bitmap)
		{
			List<string> filters = new List<string>();
			ObjectKind objectKind = kind;
			switch (objectKind) {
				case ObjectKind.File:
					filters.Add("/FlateDecode");
					break;
				case ObjectKind.Content:
					filters.Add("/FlateDecode");
					break;
				case ObjectKind.Image:
					break;
				default:
					filters.Add("/FlateDecode");
					break;
			}
			return filters;
		}
		
		/// <summary>
		/// Signed angle from vector u to vector v: the sign of the 2D cross product times the
		/// arccosine of the normalised dot product. Example: u=(1,0) and v=(0,1) give cross 1 and
		/// dot 0, so the result is +π/2. A zero-length vector divides by zero and yields NaN.
		/// </summary>
		public double ComputeAngle(double ux, double uy, double vx, double vy)
		{
			return(Math.Sign(ux * vy - uy * vx) * Math.Acos((ux * vx + uy * vy) / (Math.Sqrt(ux * ux + uy * uy) * Math.Sqrt(vx * vx + vy * vy))));
		}
		
		/// <summary>
		/// The denominator is y1·(x1−x2), so equal x values or y1 = 0 divide by zero. Example:
		/// (1,1) and (2,2) give x = (2−4)/(1−2) = 2 and y = 1 − (2−1)·1/1 = 0.
		/// </summary>
		public void ComputeArcCenter(double x1, double y1, double x2, double y2, out double x, out double y)
		{
			x = (x1 * x1 * y2 - x2 * x2 * y1) / (x1 * y1 - x2 * y1);
			y = y1 - (x - x1) * x1 / y1;
		}
		#endregion
		#region Properties
		public PdfConformance Conformance { get {
				return this.conformance;
			}
		}
		/// <summary>
		/// Set only in RenderToStream, when the security options request encryption and the
		/// conformance is the default. It is null otherwise, and then neither an /Encrypt entry nor
		/// an encryption object is written.
		/// </summary>
		internal EncryptionInfo Encryption {
			get;
			private set;
		}
		public PdfWriter Writer { get {
				return this.writer;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Each override writes the PDF operator first and then lets the base class track the
		/// current and origin points.
		/// </summary>
		public override void MoveTo(double x, double y)
		{
			writer.Content.MoveTo(x, y);
			base.MoveTo(x, y);
		}

		public override void LineTo(double x, double y)
		{
			writer.Content.LineTo(x, y);
			base.LineTo(x, y);
		}

		/// <summary>
		/// Normalises the corners to lower-left plus positive size. For example, (10,20)-(4,5)
		/// becomes a rectangle at 4,5 with size 6×15. The base class is not called, and the tracked
		/// points are set to NaN.
		/// </summary>
		public override void Rect(double x1, double y1, double x2, double y2)
		{
			writer.Content.Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x1 - x2), Math.Abs(y1 - y2));
			originX = currentX = originY = currentY = double.NaN;
		}

		/// <summary>
		/// The assignment expressions store the end point as the new current point while passing it
		/// to the writer. The base class is not called.
		/// </summary>
		public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			writer.Content.CurveTo(x1, y1, x2, y2, this.currentX = x3, this.currentY = y3);
		}

		/// <summary>
		/// Closing a subpath returns the tracked current point to the subpath's origin.
		/// </summary>
		public override void ClosePath()
		{
			writer.Content.ClosePath();
			currentX = this.originX;
			currentY = this.originY;
		}

		/// <summary>
		/// Emits nothing. It only raises the flag that ApplyPathEffects returns, and callers read
		/// that flag as a request for even-odd filling or clipping.
		/// </summary>
		public override void EndPath()
		{
			this.pathEnded = true;
		}
		
		/// <summary>
		/// The order matters. The signature must exist before the PdfStream that takes it. log must
		/// be set before SetupConformance, which logs. The conformance must be known before
		/// signatures and encryption are checked against it. The document id must exist before
		/// EncryptionInfo uses it. The writer is created last and writes the header, so pages can
		/// follow. A signature or encryption combined with a non-default conformance throws.
		/// </summary>
		public void RenderToStream(Stream output, Log progressLog, double weight)
		{
			PrepareSignature();
			this.pdfStream = new PdfStream(output, 1024L, this.signature);
			this.log = progressLog;
			SetupConformance();
			if(!(this.conformance is DefaultConformance) && this.signature != null) {
				throw new InvalidOperationException("Signature is not allowed in " + this.conformance.Level);
			}
			// DrawText receives each positioned text run and emits the operators.
			// IsNonStandardFont decides which fonts are embedded.
			this.textRenderer = new TextRenderer2(this.options.RequiresSubsetFonts) {
				TextFormat = TextFormat
			};
			textRenderer.TextDrawing += DrawText;
			textRenderer.FontEmbedding += IsNonStandardFont;
			// Base state at the bottom of the stack. Every group pushes a clone on top of it and
			// pops that clone again.
			stateStack.Push(new GraphicsState());
			// Dictionary.Add throws if the key is already present. FinishDocument clears the map
			// at the end of a run.
			encoders.Add("/FlateDecode", FlateFilter.Instance);
			InitializeDocumentId();
			string ownerPassword, userPassword;
			uint permissions;
			bool encrypt;
			options.Security.GetEncryption(out ownerPassword, out userPassword, out permissions, out encrypt);
			if(encrypt) {
				if(conformance is DefaultConformance) {
					this.Encryption = new EncryptionInfo(ownerPassword, userPassword, permissions, this.documentId);
				} else {
					throw new InvalidOperationException("Encryption is not allowed in " + this.conformance.Level);
				}
			}
			this.writer = new PdfWriter(this, pdfStream, options);
			writer.WriteHeader();
		}

		/// <summary>
		/// Writes every document-level object and the trailer, then closes the output. It must run
		/// after every page has gone through ApplySource.
		/// </summary>
		public void Reset()
		{
			FinishDocument();
			pdfStream.Close();
		}
		
		/// <summary>
		/// Each page reports an equal share of the task. For example, 4 pages give 0.25 each.
		/// OutOfMemoryException is rethrown without being reported. Other exceptions are reported
		/// and rethrown, so FinishTask runs only on success.
		/// </summary>
		public void Save(Stream output, Log progressLog, double weight)
		{
			this.operationId = progressLog.StartTask("Saving", weight);
			try {
				RenderToStream(output, progressLog, weight);
				double progressStep = 1d / document.Pages.Count;
				foreach(PublishedPage page in document.Pages) {
					this.ApplySource(page);
					progressLog.ReportProgress(progressStep);
				}
				Reset();
			} catch(OutOfMemoryException) {
				throw;
			} catch(System.Exception ex) {
				progressLog.ReportError(ex, this.operationId);
				throw;
			}
			progressLog.FinishTask(operationId);
		}
		
		/// <summary>
		/// Builds form fields, prepares glyph indices, then writes the page's content stream into a
		/// fresh resource map and files that map under the page for WritePage.
		/// </summary>
		public void ApplySource(PublishedPage page)
		{
			// The first page that has annotations creates acroForm, and later pages add their
			// fields to it.
			if (page.Annotations.Count != 0) {
				if (acroForm == null) {
					acroForm = new AcroForm();
				}
				foreach (Shape annotation in page.Annotations) {
					// An annotation above the page's zero line is moved down by one page height.
					// For example, bottom −700 and top −650 on an 800-high page become 100 and
					// 150.
					if (annotation.Bounds.Bottom < 0) {
						annotation.Bounds = new BoundingBox(annotation.Bounds.Left, annotation.Bounds.Bottom + page.BBox.Height, annotation.Bounds.Right, annotation.Bounds.Top + page.BBox.Height);
					}
					acroForm.Add(new AcroForm.FormField(annotation, page));
				}
			}
			if(this.RasterizeOutput) {
				page.BuildContent();
			}
			if (this.flattenAnnotations) {
				page.FitPageToView();
			}
			// This must run before the content is written, so subset glyph indices exist when
			// WriteGlyphs emits hex codes.
			PrepareGlyphs(page);
			resources = new ResourceMap(this.writer);
			WriteContentStream(page.Layers, GetPageOffset(page.BBox));
			// Dictionary.Add throws if the same page is applied twice.
			pageResources.Add(page, resources);
		}
		
		/// <summary>
		/// The stream's /Length is an indirect reference to a placeholder object, because the byte
		/// count is known only after the data is written. That object is then written with the
		/// measured number. The layers collection is the object key that WritePage later references
		/// as /Contents. The resource dictionary is written afterwards, and only if something was
		/// registered.
		/// </summary>
		private void WriteContentStream(IEnumerable<GraphicsLayer> layers, AffineMatrix offset)
		{
			writer.BeginObject(layers);
			writer.OpenDictionary();
			SetStreamFilter(ObjectKind.Content);
			writer.WriteFilters();
			object lengthKey = new object();
			writer.Dictionary.AddReference("/Length", lengthKey);
			writer.Dictionary.Close();
			long length = WriteContent(layers, offset);
			writer.EndObject();
			writer.BeginObject(lengthKey);
			writer.WriteNumber(length);
			writer.Output.Append('\r');
			writer.EndObject();
			if (!resources.IsEmpty()) {
				resources.Write();
			}
		}
		
		/// <summary>
		/// The data length is measured as the flushed stream position plus the pending output
		/// buffer, taken before and after the data. The trailing '\r' is appended after the
		/// measurement, so it is not counted.
		/// </summary>
		private long WriteContent(IEnumerable<GraphicsLayer> layers, AffineMatrix offset)
		{
			writer.BeginStream();
			long start = pdfStream.Position + writer.Output.Length;
			writer.BeginStreamData(false);
			foreach (GraphicsLayer layer in layers) {
				WriteLayer(layer, offset);
			}
			writer.EndStreamData();
			int length = (int)(pdfStream.Position + writer.Output.Length - start);
			writer.Output.Append('\r');
			writer.EndStream();
			return length;
		}
		
		/// <summary>
		/// A non-identity page offset is wrapped in its own q/cm…Q. Any text object left open is
		/// closed, and the tracked text state is reset, so the next layer re-emits its font and
		/// spacing.
		/// </summary>
		private void WriteLayer(GraphicsLayer layer, AffineMatrix offset)
		{
			writer.Content.Comment("z-index = " + layer.ZIndex);
			if (!AffineMatrix.IsIdentity(offset)) {
				writer.Content.SaveState();
				writer.Content.ConcatMatrix(offset);
			}
			WriteGroup(layer.ResolvedGroup);
			if (!AffineMatrix.IsIdentity(offset)) {
				writer.Content.RestoreState();
			}
			if (inTextObject) {
				inTextObject = false;
				writer.Content.EndText();
				textMatrix = new AffineMatrix();
			}
			stateStack.Peek().TextState.Reset();
		}
		
		/// <summary>
		/// Pushes a clone of the tracked state, so everything changed inside the group is discarded
		/// on pop, just as the matching Q discards it in the PDF. The q operators nest as
		/// transform, then clip (which opens its own q only when there is no transform), then soft
		/// mask, and they are restored in reverse order at the end.
		/// </summary>
		private void WriteGroup(GraphicsGroup group)
		{
			stateStack.Push(stateStack.Peek().Clone());
			if (!AffineMatrix.IsNullOrIdentity(group.Transform)) {
				writer.Content.SaveState();
				writer.Content.ConcatMatrix(group.Transform);
				// The accumulated matrix is kept so CreateSoftMask can map gradients and the page
				// box back into current user space.
				stateStack.Peek().Stroke.Matrix = stateStack.Peek().Stroke.Matrix.Multiply(group.Transform);
			}
			if (group.Clip != null) {
				if (AffineMatrix.IsNullOrIdentity(group.Transform)) {
					writer.Content.SaveState();
				}
				bool evenOdd;
				foreach( ClipPath<double> clipPath in group.Clip.Items) {
					evenOdd = ApplyPathEffects(clipPath);
					if (evenOdd) {
						writer.Content.ClipEvenOdd();
					} else {
						writer.Content.W();
					}
				}
			}
			bool maskStateSaved = false;
			// Runs only when the group's mask differs from the tracked one and transparency is
			// allowed. A mask whose FlatnessTolerance is not −1 is applied as a constant fill
			// alpha instead of a mask, and either way the resulting ExtGState is set inside its
			// own q.
			if (!(object.ReferenceEquals(stateStack.Peek().SoftMask.Mask, group.Mask)) && conformance.AllowsTransparency) {
				stateStack.Peek().SoftMask.FillAlpha = 1;
				stateStack.Peek().SoftMask.StrokeAlpha = 1;
				if (group.Mask != null && group.Mask.FlatnessTolerance != -1) {
					stateStack.Peek().SoftMask.FillAlpha = group.Mask.FlatnessTolerance;
				} else {
					stateStack.Peek().SoftMask.Mask = group.Mask;
				}
				SoftMaskState maskState;
				maskState = new SoftMaskState(stateStack.Peek().SoftMask.FillAlpha, stateStack.Peek().SoftMask.StrokeAlpha, stateStack.Peek().SoftMask.Mask);
				writer.Content.SaveState();
				maskStateSaved = true;
				writer.Content.SetGraphicsState(resources.GetName(maskState));
			}
			if (group.OptionalContent != null && conformance.AllowsOptionalContent) {
				writer.Content.BeginOptionalContent(resources.GetName(group.OptionalContent));
			}
			// A group that has optional content is skipped entirely when the conformance disallows
			// optional content. Groups without it are always written.
			if (group.OptionalContent != null && conformance.AllowsOptionalContent || group.OptionalContent == null) {
				// A custom object group is painted as a single XObject instead of having its items
				// written.
				if (group is PDFGrCustomObj) {
					writer.Content.PaintXObject(resources.GetName((group as PDFGrCustomObj)));
				} else {
					foreach (IGraphicsGroup item in group.Items) {
						// A text object is opened lazily at the first text item and closed at the
						// first non-text item. On closing, the tracked font name and size are
						// cleared, so the next text run re-emits its font.
						if (item is TextElement && !inTextObject) {
							inTextObject = true;
							writer.Content.BeginText();
						}
						if (!(item is TextElement) && inTextObject) {
							inTextObject = false;
							textMatrix = new AffineMatrix();
							stateStack.Peek().TextState.FontName = "";
							stateStack.Peek().TextState.FontSize = 0;
							writer.Content.EndText();
						}
						switch (item.Kind) {
							// Nested groups get an extra q/Q around their own save and restore.
							case GraphicsKind.Group:
								writer.Content.SaveState();
								WriteGroup(item as GraphicsGroup);
								writer.Content.RestoreState();
								break;
							case GraphicsKind.Path:
								WritePath(item as PathElement);
								break;
							case GraphicsKind.Text:
								WriteText(item as TextElement);
								break;
							case GraphicsKind.Form:
								// Forms and bitmaps change the CTM with cm. The q/Q and the pushed
								// clone keep that change and any tracked-state changes out of
								// later siblings.
								writer.Content.SaveState();
								stateStack.Push(stateStack.Peek().Clone());
								WriteForm(item as FormElement);
								stateStack.Pop();
								writer.Content.RestoreState();
								break;
							case GraphicsKind.Bitmap:
								writer.Content.SaveState();
								stateStack.Push(stateStack.Peek().Clone());
								WriteBitmap(item as BitmapElement);
								stateStack.Pop();
								writer.Content.RestoreState();
								break;
							// Stream elements are not written inline. They are handed to the
							// resource map.
							case GraphicsKind.Stream:
								resources.Streams.Add(item as StreamGraphicsElement);
								break;
							default:
								throw new InvalidOperationException();
						}
					}
				}
			}
			if (group.OptionalContent != null && conformance.AllowsOptionalContent) {
				writer.Content.EndMarkedContent();
			}
			// A text object still open at the end of the group is closed before the group's saved
			// states are restored.
			if (inTextObject) {
				writer.Content.EndText();
			}
			if (group.Clip != null && AffineMatrix.IsNullOrIdentity(group.Transform)) {
				writer.Content.RestoreState();
			}
			if (maskStateSaved) {
				writer.Content.RestoreState();
			}
			if (!AffineMatrix.IsNullOrIdentity(group.Transform)) {
				writer.Content.RestoreState();
			}
			inTextObject = false;
			textMatrix = new AffineMatrix();
			stateStack.Pop();
		}
		
		/// <summary>
		/// Sets the paint state, then builds the path through its effects. The painting operator
		/// depends on what is visible: neither fill nor stroke gives n, stroke only gives S, fill
		/// only gives f or f*, and both give B or B*. The paint is applied first because state
		/// operators are not allowed between path construction and painting in PDF.
		/// </summary>
		private void WritePath(PathElement element)
		{
			ApplyPaint(element.Fill);
			ApplyPaint(element.Stroke);
			bool evenOdd = ApplyPathEffects(element.Path);
			var path = element.Path as ClipPath<double>;
			if (path != null && !string.IsNullOrEmpty(path.Description)) {
				writer.Content.Comment(path.Description);
			}
			bool hasFill;
			// A colour counts as invisible when IsInvisible reports alpha below 0.05, including
			// gradients whose stops are all below that value.
			if (element.Fill == null || IsInvisible(element.Fill.color)) {
				hasFill = false;
			} else {
				hasFill = true;
			}
			bool hasStroke;
			if (element.Stroke == null || IsInvisible(element.Stroke.color)) {
				hasStroke = false;
			} else {
				hasStroke = true;
			}
			if (!hasFill && !hasStroke) {
				writer.Content.EndPath();
			}
			if (!hasFill) {
				if (hasStroke) {
					writer.Content.StrokePath();
				}
			}
			if (hasFill && !hasStroke) {
				if (evenOdd) {
					writer.Content.FillEvenOdd();
				} else {
					writer.Content.FillPath();
				}
			}
			if (hasFill) {
				if (hasStroke) {
					if (evenOdd) {
						writer.Content.FillStrokeEvenOdd();
					} else {
						writer.Content.B();
					}
				}
			}
		}
		
		/// <summary>
		/// If either the fill or the stroke is present but invisible, the whole text element is
		/// skipped. The render mode is emitted only when it differs from the tracked one.
		/// </summary>
		private void WriteText(TextElement text)
		{
			if (text.Fill != null && IsInvisible(text.Fill.color) || text.Stroke != null && IsInvisible(text.Stroke.color)) {
				return;
			}
			ApplyPaint(text.Fill);
			ApplyPaint(text.Stroke);
			if (text.Flags != stateStack.Peek().TextState.RenderMode) {
				writer.Content.SetTextRenderMode(text.Flags);
				stateStack.Peek().TextState.RenderMode = text.Flags;
			}
			TextEnumerator enumerator = new TextEnumerator(text.Text.Source);
			int limit = 65535;
			// Nothing is drawn when the enumerator finds no text before the element's end.
			if (!enumerator.MoveNext(text.Text.End, limit)) {
				return;
			}
			limit = 234;
			textRenderer.DrawText(text, limit);
		}
		
		/// <summary>
		/// Maps the form's page box onto its position on this page, then paints the form XObject.
		/// </summary>
		private void WriteForm(FormElement form)
		{
			writer.Content.ConcatMatrix(AffineMatrix.MapRect(form.Form.page.BBox, form.Position));
			writer.Content.PaintXObject(resources.GetName(form));
		}
		
		/// <summary>
		/// Image XObjects are painted into the unit square, so the cm maps the unit box onto the
		/// bitmap's position.
		/// </summary>
		private void WriteBitmap(BitmapElement bitmap)
		{
			writer.Content.ConcatMatrix(AffineMatrix.MapRect(new BoundingBox(0, 0, 1, 1), bitmap.Position));
			writer.Content.PaintXObject(resources.GetName(bitmap));
		}
		
		/// <summary>
		/// Invisible or missing fills emit nothing. Any soft-mask ExtGState is set before the
		/// colour, even when the colour itself turns out unchanged. The colour goes through the
		/// conformance conversion, and gradients are flattened to device colours when
		/// OptimizePdfSize is on. Colour operators are emitted only when the result differs from
		/// the tracked fill colour.
		/// </summary>
		private void ApplyPaint(FillOptions fill)
		{
			if (fill == null || IsInvisible(fill.color)) {
				return;
			}
			ColorValue color = fill.Color;
			SoftMaskState softMask = CreateSoftMask(fill);
			if (softMask != null) {
				writer.Content.SetGraphicsState(resources.GetName(softMask));
			}
			color = conformance.ConvertColor(color);
			if (color.ColorSpace.Type == ColorSpace3.Gradient && options.OptimizePdfSize) {
				color = ToDeviceColor(color);
			}
			if (color.Equals(stateStack.Peek().Stroke.FillColor)) {
				return;
			}
			stateStack.Peek().Stroke.FillColor = color;
			ColorSpace3 kind = color.ColorSpace.Type;
			switch (kind) {
				// A bitmap colour space is selected by name with a single component of 1.
				case ColorSpace3.Bitmap:
					writer.Content.SetFillColorSpace(resources.GetName(color.ColorSpace));
					writer.Content.SetFillColor(new[] { 1d });
					break;
				case ColorSpace3.CalGray:
				case ColorSpace3.CalRGB:
				case ColorSpace3.Lab:
				case ColorSpace3.ICCBased:
				case ColorSpace3.Shading:
					writer.Content.SetFillColorSpace(resources.GetName(color.ColorSpace));
					writer.Content.SetFillColor(color.Components);
					break;
				case ColorSpace3.Gradient:
					writer.Content.SetFillColorSpace(resources.GetName(writer.DefaultColorSpace));
					writer.Content.SetFillColor(color.Components);
					break;
				// Indexed and Pattern colours both select the /Pattern space and pass the resource
				// name to scn.
				case ColorSpace3.Indexed:
				case ColorSpace3.Pattern:
					writer.Content.SetFillColorSpace("/Pattern");
					writer.Content.SetFillColor(resources.GetName(color.ColorSpace));
					break;
				case ColorSpace3.DeviceRGB:
				case ColorSpace3.Mask:
					writer.Content.SetFillRgb(color.Components);
					break;
				case ColorSpace3.DeviceCMYK:
					// With a CMYK output profile, the colour space is referenced by resource name
					// instead of the device CMYK operator.
					if (Conformance.OutputProfile != null && Conformance.OutputProfile.ColorSpace.Equals("CMYK")) {
						writer.Content.SetFillColorSpace(resources.GetName(color.ColorSpace));
						writer.Content.SetFillColor(color.Components);
					} else {
						writer.Content.SetFillCmyk(color.Components);
					}
					break;
				case ColorSpace3.DeviceGray:
					writer.Content.SetFillGray(color.Components);
					break;
			}
		}
		
		/// <summary>
		/// Each stroke property is compared with the tracked state and emitted only when it
		/// changed. Caps map Square to 2, Round to 1 and everything else to 0. Joins map Bevel to
		/// 2, Round to 1 and Miter to 0. Any other join, and a null dash style, update the tracked
		/// state without emitting anything.
		/// </summary>
		private void ApplyPaint(StrokeOptions stroke)
		{
			if (stroke == null || IsInvisible(stroke.color)) {
				return;
			}
			this.SetStrokeColor(stroke.Color);
			if (stateStack.Peek().Stroke.LineWidth != stroke.width) {
				stateStack.Peek().Stroke.LineWidth = stroke.width;
				writer.Content.SetLineWidth(stroke.Width);
			}
			if (stateStack.Peek().Stroke.LineCap != stroke.lineCap) {
				stateStack.Peek().Stroke.LineCap = stroke.lineCap;
				switch (stroke.lineCap) {
					case LineCap2.Square:
						writer.Content.SetLineCap(2);
						break;
					case LineCap2.Round:
						writer.Content.SetLineCap(1);
						break;
					default:
						writer.Content.SetLineCap(0);
						break;
				}
			}
			if (stateStack.Peek().Stroke.LineJoin != stroke.LineJoin) {
				stateStack.Peek().Stroke.LineJoin = stroke.lineJoin;
				switch (stroke.LineJoin) {
					case LineJoin2.Bevel:
						writer.Content.SetLineJoin(2);
						break;
					case LineJoin2.Round:
						writer.Content.SetLineJoin(1);
						break;
					case LineJoin2.Miter:
						writer.Content.SetLineJoin(0);
						break;
					default:
						break;
				}
			}
			if (stateStack.Peek().Stroke.MiterLimit != stroke.miterLimit) {
				stateStack.Peek().Stroke.MiterLimit = stroke.miterLimit;
				writer.Content.SetMiterLimit(stroke.miterLimit);
			}
			if (!object.Equals(stateStack.Peek().Stroke.DashPattern, stroke.dashStyle)) {
				stateStack.Peek().Stroke.DashPattern = stroke.dashStyle;
				if (stroke.DashStyle != null) {
					writer.Content.SetDash(stroke.dashStyle);
				}
			}
		}
		
		/// <summary>
		/// A null host draws nothing and reports non-even-odd. Each effect calls back into this
		/// renderer's path overrides, writing operators directly. The return value says whether any
		/// effect called EndPath.
		/// </summary>
		private bool ApplyPathEffects(IEffectHost<double> host)
		{
			if (host == null) {
				return false;
			}
			this.pathEnded = false;
			foreach (IPathEffect<double> effect in host.Effects) {
				effect.Apply(this);
			}
			return pathEnded;
		}
		
		/// <summary>
		/// CalGray becomes DeviceGray, Stencil becomes DeviceCMYK, and every other type becomes
		/// DeviceRGB. Components and alpha are kept. Both callers pass only Gradient colours, so
		/// they always get DeviceRGB.
		/// </summary>
		private ColorValue ToDeviceColor(ColorValue color)
		{
			ColorSpace2 deviceSpace = null;
			ColorSpace3 kind = color.ColorSpace.Type;
			if (kind != ColorSpace3.CalGray) {
				if (kind != ColorSpace3.Stencil)
				{
					deviceSpace = Dalronia.Drawing.Colors.DeviceRGB.Instance;
				} else {
					deviceSpace = Dalronia.Drawing.Colors.DeviceCMYK.Instance;
				}
			} else {
				deviceSpace = Dalronia.Drawing.Colors.DeviceGray.Instance;
			}
			return new ColorValue(deviceSpace, color.Components) {
				Alpha = color.Alpha
			};
		}
		
		/// <summary>
		/// Mirrors the fill path: the colour is converted, gradients are flattened under
		/// OptimizePdfSize, and operators are emitted only when the colour changed. A stroke alpha
		/// ExtGState is emitted only within that change, when the alpha differs from the tracked
		/// stroke alpha and transparency is allowed.
		/// </summary>
		private void SetStrokeColor(Dalronia.Drawing.Colors.ColorValue color)
		{
			color = this.conformance.ConvertColor(color);
			if (color.ColorSpace.Type == Dalronia.Drawing.Colors.ColorSpace3.Gradient && options.OptimizePdfSize) {
				color = this.ToDeviceColor(color);
			}
			if (!color.Equals(stateStack.Peek().Stroke.StrokeColor)) {
				stateStack.Peek().Stroke.StrokeColor = color;
				SoftMaskState softMask;
				ColorSpace3 kind = color.ColorSpace.Type;
				switch (kind) {
					case ColorSpace3.Indexed:
					case ColorSpace3.Pattern:
						writer.Content.SetStrokeColorSpace("/Pattern");
						writer.Content.SetStrokeColor(resources.GetName(color.ColorSpace));
						break;
					case ColorSpace3.Bitmap:
						writer.Content.SetStrokeColorSpace(resources.GetName(color.ColorSpace));
						writer.Content.SetStrokeColor(new[] { 1d });
						break;
					case ColorSpace3.CalGray:
					case ColorSpace3.CalRGB:
					case ColorSpace3.Lab:
					case ColorSpace3.Shading:
						writer.Content.SetStrokeColorSpace(resources.GetName(color.ColorSpace));
						writer.Content.SetStrokeColor(color.Components);
						break;
					case ColorSpace3.Gradient:
						writer.Content.SetStrokeColorSpace(resources.GetName(writer.DefaultColorSpace));
						writer.Content.SetStrokeColor(color.Components);
						break;
					case ColorSpace3.ICCBased:
						writer.Content.SetStrokeColorSpace(resources.GetName(color.ColorSpace));
						writer.Content.SetStrokeColor(color.Components);
						break;
					case ColorSpace3.DeviceRGB:
					case ColorSpace3.Mask:
						writer.Content.SetStrokeRgb(color.Components);
						break;
					case ColorSpace3.DeviceCMYK:
						writer.Content.SetStrokeCmyk(color.Components);
						break;
					case ColorSpace3.DeviceGray:
						writer.Content.SetStrokeGray(color.Components);
						break;
				}
				if (color.Alpha != stateStack.Peek().SoftMask.StrokeAlpha && conformance.AllowsTransparency) {
					softMask = new SoftMaskState(stateStack.Peek().SoftMask.FillAlpha, color.Alpha, stateStack.Peek().SoftMask.Mask);
					this.writer.Content.SetGraphicsState(resources.GetName(softMask));
					this.stateStack.Peek().SoftMask.StrokeAlpha = color.Alpha;
				}
			}
		}
		#endregion
		#region Helpers
		private bool IsInvisible(Dalronia.Drawing.Colors.ColorValue color)
		{
			// A gradient is invisible only when every stop's start and end colours are null or
			// below the threshold. For example, stops with alphas 0 and 0.5 count as visible.
			StitchingFunction function = color.ColorSpace as StitchingFunction;
			if (function != null) {
				bool invisible = true;
				foreach (ColorStop stop in function.Stops) {
					if (stop.StartColor != null && stop.StartColor.Alpha >= MinVisibleAlpha) {
						invisible = false;
					}
					if (stop.Out != null && stop.Out.Alpha >= 0.05d) {
						invisible = false;
					}
				}
				return invisible;
			} else {
				if (color.Alpha < 0.05d) {
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Returns the ExtGState to apply for a fill, or null. A gradient whose stops all share one
		/// alpha falls through to the constant-alpha path. Mixed alphas switch the sentinel to −1
		/// and build a luminosity mask. For example, stops with alpha 1 and 0.5 build a mask, while
		/// stops with alpha 0.5 and 0.5 give a constant fill alpha of 0.5.
		/// </summary>
		private SoftMaskState CreateSoftMask(FillOptions fill)
		{
			if (!conformance.AllowsTransparency) {
				return null;
			}
			if (fill == null) {
				return null;
			}
			StitchingFunction function = fill.color.ColorSpace as StitchingFunction;
			if (function != null) {
				// Reads the first stop without checking, so the gradient must have at least one
				// stop.
				double alpha = (function.Stops[0].StartColor ?? function.Stops[0].Out).Alpha;
				foreach (ColorStop stop in function.Stops) {
					if (stop.StartColor != null && stop.StartColor.Alpha != alpha) {
						alpha = -1;
					}
					if (stop.Out != null && stop.Out.Alpha != alpha) {
						alpha = -1;
					}
				}
				if (alpha == -1) {
					SoftMaskState softMask = new SoftMaskState(stateStack.Peek().SoftMask.FillAlpha, stateStack.Peek().SoftMask.StrokeAlpha, null);
					List<ColorStop> stops = new List<ColorStop>();
					for (int i = 0; i < function.Stops.Count; i++) {
						// The stops are copied, so the greyscale replacement below swaps colours
						// only on the copies and leaves the original gradient untouched.
						stops.Add(new ColorStop(function.Stops[i].Position, function.Stops[i].StartColor, function.Stops[i].Out));
					}
					// The inverse of the accumulated CTM times the gradient's own transform places
					// the mask gradient in the same space as the painted fill.
					AffineMatrix matrix = this.stateStack.Peek().Stroke.Matrix.Invert().Multiply(function.Transform);
					StitchingFunction maskFunction = new StitchingFunction(function.LowerBound, function.UpperBound, function.Function, stops, matrix);
					ColorValue2 maskColor = new ColorValue2(maskFunction, fill.color.Alpha);
					FillOptions maskFill = new FillOptions(maskColor);
					// Each stop colour becomes a DeviceGray value equal to its alpha, so the
					// mask's luminosity carries the original transparency.
					foreach (ColorStop maskStop in ((StitchingFunction)(maskFill.color.ColorSpace)).Stops) {
						if (maskStop.Out != null) {
							maskStop.Out = new ColorValue(DeviceGray.Instance, maskStop.Out.Alpha);
						}
						if (maskStop.StartColor != null) {
							maskStop.StartColor = new ColorValue(DeviceGray.Instance, maskStop.StartColor.Alpha);
						}
					}
					// The mask rectangle covers the first page's box mapped back into current user
					// space, so the mask spans the whole visible area whatever the group transform
					// is.
					IBoxGeometry area = stateStack.Peek().Stroke.Matrix.Invert().Transform((IBoxGeometry)(document.Pages[0].BBox));
					BoundingBox box = area.BBox;
					softMask.Mask = new StateTrackingCanvas(document, box, new Dalronia.Publisher.Rendering.Graphics.GraphicsState(maskFill, null));
					softMask.Mask.SetFillColor(maskFill.color);
					softMask.Mask.Rect(box);
					softMask.Mask.FillPath();
					stateStack.Peek().SoftMask.Mask = softMask.Mask;
					return softMask;
				}
			}
			// A constant alpha yields an ExtGState only when it differs from the tracked fill
			// alpha, and the tracked value is updated before the state is returned.
			if (fill.color.Alpha != stateStack.Peek().SoftMask.FillAlpha && conformance.AllowsTransparency) {
				stateStack.Peek().SoftMask.FillAlpha = fill.color.Alpha;
				return new SoftMaskState(fill.color.Alpha, stateStack.Peek().SoftMask.StrokeAlpha, null);
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// The writers run before WriteCatalog because they add the catalog keys it reads. The Info
		/// object is written for Default, Unspecified and PDF/A 1 and 2 levels, and is skipped for
		/// PDF/X-4 and PDF/A-3. Any other level throws. The trailer's switch must list the same
		/// levels, or /Info would reference a missing object.
		/// </summary>
		private void FinishDocument()
		{
			WritePageTree();
			WriteOptionalContent();
			WriteDestinations();
			WriteOutlines();
			WriteEmbeddedFiles();
			WriteOutputIntents();
			WriteCatalog();
			switch (conformance.Level) {
				case Dalronia.Publisher.Configuration.ConfigPreset.Default:
				case Dalronia.Publisher.Configuration.ConfigPreset.Unspecified:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1B:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2B:
					WriteInfo();
					WriteEncryption(this.Encryption);
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B:
					WriteEncryption(this.Encryption);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			writer.WriteTrailer(WriteTrailerEntries);
			writer.Finish();
			encoders.Clear();
		}

		/// <summary>
		/// Uses the pages themselves as leaf object keys. More than 10 pages are split into nested
		/// arrays, and the outermost array becomes the root node that /Pages points to.
		/// </summary>
		private void WritePageTree()
		{
			object[] kids = new object[this.document.Pages.Count];
			for (int i = 0; i < this.document.Pages.Count; i++) {
				kids[i] = this.document.Pages[i];
			}
			if (kids.Length > 10) {
				kids = SplitIntoChunks(kids);
			}
			catalog.Add("/Pages", kids);
			WritePageNode(kids, null);
		}
		
		/// <summary>
		/// Splits the items into ceil(n/10) chunks of near-equal size, with the first n mod count
		/// chunks one item longer. For example, 23 items give 3 chunks of 8, 8 and 7. If more than
		/// 10 chunks result, the chunks themselves are split again. For example, 250 pages give 25
		/// chunks of 10, which are then regrouped as 9, 8 and 8.
		/// </summary>
		private static object[] SplitIntoChunks(object[] items)
		{
			int chunkCount = (items.Length / 10 + 1);
			if (items.Length % 10 == 0) {
				chunkCount--;
			}
			int remainder = items.Length % chunkCount;
			object[][] chunks = new object[chunkCount][];
			int index = 0;
			for (int i = 0; i < chunkCount; i++) {
				int size = (items.Length / chunkCount);
				if (i < remainder) {
					size++;
				}
				chunks[i] = new object[size];
				for (int j = 0; j < size; j++) {
					chunks[i][j] = items[index];
					index++;
				}
			}
			if (chunkCount > 10) {
				return SplitIntoChunks(chunks);
			} else {
				return chunks;
			}
		}
		
		/// <summary>
		/// Depth first: children, either page objects or nested node arrays, are written before the
		/// node that lists them. /Count is the number of leaf pages beneath the node. Each array
		/// instance is its own object key, so a child refers to its parent by passing the array.
		/// The root has no /Parent.
		/// </summary>
		private int WritePageNode(object[] kids, object parent)
		{
			int count = 0;
			for (int i = 0; i < kids.Length; i++) {
				if (kids[i] is PublishedPage) {
					count++;
					WritePage(kids[i] as PublishedPage, kids);
				} else {
					count += WritePageNode(kids[i] as object[], kids);
				}
			}
			writer.BeginObject(kids);
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Type", "/Pages");
			if (parent != null) {
				writer.Dictionary.AddReference("/Parent", parent);
			}
			writer.Dictionary.BeginArray("/Kids");
			for (int j = 0; j < kids.Length; j++)
			{
				writer.Array.AddReference(kids[j]);
			}
			writer.Array.Close();
			writer.Dictionary.AddNumber("/Count", count);
			writer.Dictionary.Close();
			writer.EndObject();
			return count;
		}
		
		/// <summary>
		/// Switches resources to the page's own map so resource names resolve to the objects
		/// recorded during ApplySource. Annotations are listed in the open /Annots array: the
		/// signature widget goes on the page whose NumberValue is 0, form fields are matched by
		/// NumberValue, and links are added through Visit. The link objects themselves are written
		/// after this page object is closed.
		/// </summary>
		private void WritePage(PublishedPage page, object parent)
		{
			writer.BeginObject(page);
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Type", "/Page");
			writer.Dictionary.AddReference("/Parent", parent);
			BoundingBox mediaBox = GetMediaBox(page.BBox);
			writer.Dictionary.AddRectangle("/MediaBox", mediaBox);
			writer.Dictionary.AddRectangle("/ArtBox", mediaBox);
			resources = pageResources[page];
			if (!resources.IsEmpty()) {
				writer.Dictionary.AddReference("/Resources", resources);
			}
			if (conformance.AllowsTransparency) {
				writer.Dictionary.BeginDictionary("/Group");
				writer.Dictionary.AddName("/S", "/Transparency");
				// The transparency group uses plain /DeviceRGB only for default conformance with
				// OptimizePdfSize. Otherwise it references the writer's default colour space and
				// hooks its object writer.
				if (conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.Default && options.OptimizePdfSize) {
					writer.Dictionary.AddName("/CS", "/DeviceRGB");
				} else {
					writer.Dictionary.AddReference("/CS", writer.DefaultColorSpace);
					writer.Register(writer.DefaultColorSpace).Writing += ResourceMap.WriteColorSpace;
				}
				writer.Dictionary.Close();
			}
			writer.Dictionary.AddReference("/Contents", page.Layers);
			if (conformance.AllowsAnnotations()) {
				writer.Dictionary.BeginArray("/Annots");
				if (signature != null && signature.IsSigned && page.NumberValue == 0) {
					signature.Appearance = page;
					writer.Array.AddReference(signature.CreateSignatureObject(writer));
				}
				if (acroForm != null) {
					for (int i = 0; i < acroForm.FieldCount; i++) {
						if (acroForm.Forms[i].P.NumberValue == page.NumberValue) {
							writer.Array.AddReference(acroForm.Forms[i].CreateSignatureObject(writer));
						}
					}
				}
				pendingLinks.Clear();
				page.VisitLinks(this, GetPageOffset(page.BBox));
				writer.Array.Close();
			}
			writer.Dictionary.Close();
			writer.EndObject();
			WriteLinkAnnotations();
		}
		
		/// <summary>
		/// Uses the same shift rule as GetPageOffset and hands it to WithBounds with the page box.
		/// </summary>
		private BoundingBox GetMediaBox(BoundingBox box)
		{
			double dx = box.Left < 0 ? box.Width : 0.0;
			double dy = box.Bottom < 0 ? box.Height : 0.0;
			return box.WithBounds(1, 1, dx, dy);
		}
		
		/// <summary>
		/// Moves a box that lies left of or below zero back by one width or height. For example, a
		/// box from −595 to 0 with width 595 gets a translation of 595 and spans 0 to 595.
		/// </summary>
		private AffineMatrix GetPageOffset(BoundingBox box)
		{
			double dx = box.Left < 0 ? box.Width : 0.0;
			double dy = box.Bottom < 0 ? box.Height : 0.0;
			return AffineMatrix.Translation(dx, dy);
		}
		
		/// <summary>
		/// Writes the OCProperties object and the default configuration, but only when optional
		/// content is allowed and the document has groups. Groups are added to resources, which
		/// here is the map of the last page WritePage handled.
		/// </summary>
		private void WriteOptionalContent()
		{
			if (!conformance.AllowsOptionalContent) {
				return;
			}
			if (document.OptionalContent.Groups.Count == 0) {
				return;
			}
			catalog.Add("/OCGs", null);
			writer.BeginObject("/OCGs");
			writer.OpenDictionary();
			writer.Dictionary.BeginArray("/OCGs");
			foreach (OptionalContentGroup ocg in document.OptionalContent.Groups) {
				writer.Array.AddReference(ocg);
				resources.AddOptionalContent(ocg);
			}
			writer.Array.Close();
			writer.Dictionary.AddReference("/D", document.OptionalContent.Default);
			writer.Dictionary.Close();
			writer.EndObject();
			writer.BeginObject(document.OptionalContent.Default);
			writer.OpenDictionary();
			{
				ContentGroup config = document.OptionalContent.Default;
				if (!string.IsNullOrEmpty(config.Name)) {
					writer.Dictionary.AddString("/Name", config.Name);
				}
				if (!string.IsNullOrEmpty(config.Creator)) {
					writer.Dictionary.AddString("/Creator", config.Creator);
				}
				// BaseState: visible true writes nothing (ON is the PDF default), false writes
				// /OFF, and an unset value writes /Unchanged.
				if (config.visible.HasValue) {
					if (!(config.visible.Value)) {
						writer.Dictionary.AddName("/BaseState", "/OFF");
					}
				} else {
					writer.Dictionary.AddName("/BaseState", "/Unchanged");
				}
				// The lock states are listed as exceptions to the base state: groups that are on
				// when the base is off, and groups that are off when the base is on.
				if (config.visible == false && config.lockStates != null) {
					writer.Dictionary.BeginArray("/ON");
					foreach (KeyValuePair<OptionalContentGroup, bool> state in config.lockStates) {
						if (state.Value) {
							writer.Array.AddReference(state.Key);
						}
					}
					writer.Array.Close();
				}
				if (config.visible == true && config.lockStates != null) {
					writer.Dictionary.BeginArray("/OFF");
					foreach (KeyValuePair<OptionalContentGroup, bool> state in config.lockStates) {
						if (!(state.Value)) {
							writer.Array.AddReference(state.Key);
						}
					}
					writer.Array.Close();
				}
				if (config.Locked != null && config.Locked.Count != 0) {
					writer.Dictionary.BeginArray("/Locked");
					foreach (OptionalContentGroup lockedGroup in config.Locked) {
						writer.Array.AddReference(lockedGroup);
					}
					writer.Array.Close();
				}
				if (config.References != null && config.References.Count != 0) {
					writer.Dictionary.BeginArray("/RBGroups");
					foreach (OptionalContentMembership membership in config.References) {
						writer.Array.BeginArray();
						foreach (OptionalContentGroup member in membership.Items) {
							writer.Array.AddReference(member);
						}
						writer.Array.Close();
					}
					writer.Array.Close();
				}
				if (config.Members != null && config.Members.Count > 0) {
					writer.Dictionary.BeginArray("/AS");
					foreach (OptionalContentState usage in config.Members) {
						writer.Array.BeginDictionary();
						writer.Dictionary.AddName("/Event", "/" + usage.Event);
						writer.Dictionary.BeginArray("/OCGs");
						foreach (OptionalContentGroup usageGroup in usage.Groups) {
							writer.Array.AddReference(usageGroup);
						}
						writer.Array.Close();
						writer.Dictionary.BeginArray("/Category");
						// /Category lists the usages whose bits are not set in Filter. For
						// example, Filter = Print|View writes Export, Language, User and Zoom.
						if ((usage.Filter & ContentUsage.Export) == 0) {
							writer.Array.AddName("/Export");
						}
						if ((usage.Filter & ContentUsage.Language) == 0) {
							writer.Array.AddName("/Language");
						}
						if ((usage.Filter & ContentUsage.Print) == 0) {
							writer.Array.AddName("/Print");
						}
						if ((usage.Filter & ContentUsage.User) == 0) {
							writer.Array.AddName("/User");
						}
						if ((usage.Filter & ContentUsage.View) == 0) {
							writer.Array.AddName("/View");
						}
						if ((usage.Filter & ContentUsage.Zoom) == 0) {
							writer.Array.AddName("/Zoom");
						}
						writer.Array.Close();
						writer.Dictionary.Close();
					}
					writer.Array.Close();
				}
				if (config.Order != null && config.Order.Items != null) {
					WriteOrderNode(config.Order);
				}
				writer.Dictionary.Close();
				writer.EndObject();
			}
		}
		
		/// <summary>
		/// A node's group is added to the array currently open. A node with a name or children
		/// opens a nested array, or the /Order key itself when no array is open, puts its name
		/// first as a label, and then recurses into its children.
		/// </summary>
		private void WriteOrderNode(OCGroupNode node)
		{
			if (node.Group != null) {
				writer.Array.AddReference(node.Group);
			}
			if (!string.IsNullOrEmpty(node.NodeName) || node.Items != null && node.Items.Count != 0) {
				if (writer.Array != null) {
					writer.Array.BeginArray();
				} else {
					writer.Dictionary.BeginArray("/Order");
				}
				if (!string.IsNullOrEmpty(node.NodeName)) {
					writer.Array.AddString(node.NodeName);
				}
				foreach (OCGroupNode child in node.Items) {
					WriteOrderNode(child);
				}
				writer.Array.Close();
			}
		}
		
		/// <summary>
		/// Writes the named-destination tree as one flat /Names array of name and destination
		/// pairs. Pending destinations save their own target. Others become [page /XYZ null top
		/// null] from their first location, and entries without positions are left out.
		/// </summary>
		private void WriteDestinations()
		{
			if (document.LinkCollection.Destinations.Count == 0) {
				return;
			}
			if (!catalog.ContainsKey("/Names")) {
				catalog.Add("/Names", null);
			}
			writer.BeginObject("/Dests");
			writer.OpenDictionary();
			writer.Dictionary.BeginArray("/Names");
			foreach (DeferredAction action in document.LinkCollection.Destinations) {
				if (action is PDFProcessor.PendingDestination) {
					writer.Array.AddString(action.Key.Name);
					(action as PDFProcessor.PendingDestination).Target.Save(writer);
				} else if (action.Positions.Count > 0) {
					writer.Array.AddString(action.Key.Name);
					writer.Array.BeginArray();
					PublishedPage page;
					BoundingBox box;
					action.GetLocation(out page, out box);
					writer.Array.AddReference(page);
					writer.Array.AddName("/XYZ");
					writer.Array.AddName("null");
					writer.Array.AddNumber(box.Top);
					writer.Array.AddName("null");
					writer.Array.Close();
				}
			}
			writer.Array.Close();
			writer.Dictionary.Close();
			writer.EndObject();
		}
		
		/// <summary>
		/// The outline root is keyed by the string "/Outlines", and its /First and /Last reference
		/// the first and last top-level items. Nothing is written unless bookmarks are enabled and
		/// items exist.
		/// </summary>
		private void WriteOutlines()
		{
			if (!options.UseBookmarks) {
				return;
			}
			if (document.Styles.Items.Count == 0) {
				return;
			}
			writer.BeginObject("/Outlines");
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Type", "/Outlines");
			writer.Dictionary.AddReference("/First", document.Styles.Items[0]);
			writer.Dictionary.AddReference("/Last", document.Styles.Items[document.Styles.Items.Count - 1]);
			writer.Dictionary.Close();
			writer.EndObject();
			catalog.Add("/Outlines", "/Outlines");
			WriteOutlineItems(document.Styles, "/Outlines");
		}
		
		/// <summary>
		/// All siblings at one level are written first, and then each item's children are written
		/// recursively with that item as parent. Outline items read from an existing PDF get their
		/// parent and neighbour links set as registered references inside their own dictionaries
		/// and are saved as they are. Other items build a dictionary with title, destination or URI
		/// action, neighbours and children.
		/// </summary>
		private void WriteOutlineItems(StyleCollection items, object parent)
		{
			if (items.Items.Count == 0) {
				return;
			}
			for (int i = 0; i < items.Items.Count; i++) {
				ContentNode item = items.Items[i];
				if (item is PDFProcessor.OutlineItem) {
					PDFProcessor.OutlineItem outline = (PDFProcessor.OutlineItem)(item);
					PDFDict dict = new PDFDict(outline.OutlineDict.Context) {
						Value = parent
					};
					outline.OutlineDict[205] = outline.OutlineDict.Context.Register(dict);
					if (i != 0) {
						dict = new PDFDict(outline.OutlineDict.Context) {
							Value = items.Items[(i - 1)]
						};
						outline.OutlineDict[211] = outline.OutlineDict.Context.Register(dict);
					}
					if (i != (items.Items.Count - 1)) {
						dict = new PDFDict(outline.OutlineDict.Context) {
							Value = items.Items[(i + 1)]
						};
						outline.OutlineDict[175] = outline.OutlineDict.Context.Register(dict);
					}
					writer.BeginObject(outline);
					outline.OutlineDict.Save(writer);
					writer.EndObject();
				} else {
					writer.BeginObject(item);
					writer.OpenDictionary();
					writer.Dictionary.AddString("/Title", item.Title);
					if (item.Anchor is GoToAction) {
						writer.Dictionary.AddString("/Dest", ((DeferredAction)((GoToAction)(item.Anchor)).Destination).Key.Name);
					} else {
						writer.Dictionary.BeginDictionary("/A");
						writer.Dictionary.AddName("/S", "/URI");
						writer.Dictionary.AddString("/URI", ((NamedDestinationAction)(item.Anchor)).Uri);
						writer.Dictionary.Close();
					}
					writer.Dictionary.AddReference("/Parent", parent);
					if (i != 0) {
						writer.Dictionary.AddReference("/Prev", items.Items[(i - 1)]);
					}
					if (i != (items.Items.Count - 1)) {
						writer.Dictionary.AddReference("/Next", items.Items[(i + 1)]);
					}
					if (item.Items.Items.Count != 0) {
						writer.Dictionary.AddReference("/First", items.Items[i].Items.Items[0]);
						writer.Dictionary.AddReference("/Last", items.Items[i].Items.Items[(items.Items[i].Items.Items.Count - 1)]);
						// A collapsed item writes /Count 0. Otherwise it writes its number of
						// direct children.
						writer.Dictionary.AddNumber("/Count", items.Items[i].Collapsed ? 0 : items.Items[i].Items.Items.Count);
					}
					if (item.Color != null) {
						writer.Dictionary.BeginArray("/C");
						writer.Array.AddNumbers(items.Items[i].Color.Components);
						writer.Array.Close();
					}
					// Outline flags: italic is 1, bold is 2 and bold italic is 3. Other styles
					// write no /F.
					switch (item.Style) {
						case FontStyle2.Italic:
							writer.Dictionary.AddNumber("/F", 1);
							break;
						case FontStyle2.Bold:
							writer.Dictionary.AddNumber("/F", 2);
							break;
						case FontStyle2.BoldItalic:
							writer.Dictionary.AddNumber("/F", 3);
							break;
					}
					writer.Dictionary.Close();
					writer.EndObject();
				}
			}
			for (int j = 0; j < items.Items.Count; j++) {
				WriteOutlineItems(items.Items[j].Items, items.Items[j]);
			}
		}

		/// <summary>
		/// Called by the text renderer for each run. Slanted fonts add their skew, and a positive
		/// BoldLevel fakes bold by stroking in the fill colour at that width. Position, spacing,
		/// rise and font are emitted only when they differ from the tracked text state. The run is
		/// then written as a Tj string, or as a TJ array split at every non-zero kerning value.
		/// </summary>
		private void DrawText(AffineMatrix matrix, TextRenderer2.TextDrawStyle style) {
			SlantedFont slanted = style.Font as SlantedFont;
			if (slanted != null) {
				matrix = AffineMatrix.Multiply(matrix, slanted.GetSkewMatrix());
				if (slanted.BoldLevel > 0d) {
					if (stateStack.Peek().Stroke.LineWidth != slanted.BoldLevel) {
						writer.Content.SetLineWidth(slanted.BoldLevel);
						stateStack.Peek().Stroke.LineWidth = slanted.BoldLevel;
					}
					writer.Content.SetTextRenderMode(PaintMode.StrokeAndFill);
				}
				SetStrokeColor(stateStack.Peek().Stroke.FillColor);
			}
			// A changed linear part needs a full Tm. If only the translation differs, a relative
			// Td is enough. For example, identity matrices at (100,700) and then (100,686) give Td
			// 0 −14.
			if (!object.ReferenceEquals(matrix, textMatrix)) {
				if (matrix.M11 != textMatrix.M11 || (matrix.M12 != textMatrix.M12) || (matrix.M21 != textMatrix.M21) || (matrix.M22 != textMatrix.M22)) {
					writer.Content.SetTextMatrix(matrix);
				} else {
					AffineMatrix delta = textMatrix.Invert().Multiply(matrix);
					writer.Content.MoveText(delta.OffsetX, delta.OffsetY);
				}
				textMatrix = matrix;
			}
			if (stateStack.Peek().TextState.HorizontalScaling != style.HorizontalScaling[0]) {
				// Tz takes a percentage, so a scaling of 0.9 is written as 90.
				writer.Content.SetHorizontalScaling(style.HorizontalScaling[0] * 100);
				stateStack.Peek().TextState.HorizontalScaling = style.HorizontalScaling[0];
			}
			if (stateStack.Peek().TextState.CharSpacing != style.CharSpacing[0]) {
				writer.Content.SetCharSpacing(style.CharSpacing[0]);
				stateStack.Peek().TextState.CharSpacing = style.CharSpacing[0];
			}
			if (stateStack.Peek().TextState.WordSpacing != style.WordSpacing[0]) {
				writer.Content.SetWordSpacing(style.WordSpacing[0]);
				stateStack.Peek().TextState.WordSpacing = style.WordSpacing[0];
			}
			if (stateStack.Peek().TextState.Rise != style.Rise[0]) {
				writer.Content.SetTextRise(style.Rise[0]);
				stateStack.Peek().TextState.Rise = style.Rise[0];
			}
			if (stateStack.Peek().TextState.FontName != resources.GetName((IFontDescriptor)style.Font) || stateStack.Peek().TextState.FontSize != style.FontSize[0]) {
				writer.Content.SetFont(resources.GetName((IFontDescriptor)style.Font), style.FontSize[0]);
				stateStack.Peek().TextState.FontSize = style.FontSize[0];
				stateStack.Peek().TextState.FontName = resources.GetName((IFontDescriptor)style.Font);
			}
			textMatrix = matrix;
			// Each segment ends just after a glyph with non-zero kerning. Past the end of the
			// kerning list, the rest of the text joins the last segment. For example, "AV" with
			// kerning [−0.08, 0] becomes [(A)80(V)] TJ. A run with no kerning is written as one
			// Tj.
			for (int start = 0; start < style.Text.Length; ) {
				int end = start;
				for (; end < style.Text.Length; end++) {
					if (end < style.Kerning.Count) {
						if (style.Kerning[end] == 0) {
							continue;
						} else {
							end++;
							break;
						}
					} else {
						end = style.Text.Length - 1;
					}
				}
				if (start == 0) {
					if (end == style.Text.Length) {
						WriteGlyphs(style, start, end);
						writer.Output.Append(" Tj\r");
						break;
					} else {
						writer.Output.Append('[');
					}
				} else if (end == style.Text.Length) {
					WriteGlyphs(style, start, end);
					writer.Output.Append("] TJ\n");
					break;
				}
				WriteGlyphs(style, start, end);
				// The kerning value is negated and scaled by 1000, the unit TJ offsets use.
				writer.Output.Append((int)(-style.Kerning[end - 1] * 1000));
				start = end;
			}
			// Restores the tracked render mode that the faked bold temporarily replaced.
			if (slanted != null && slanted.BoldLevel > 0d) {
				writer.Content.SetTextRenderMode(stateStack.Peek().TextState.RenderMode);
			}
		}

		/// <summary>
		/// The encoding is chosen from the first glyph's font, or from the parent font for slanted
		/// fonts. Type1, Standard and Type3 fonts, and TrueType fonts with ANSI encoding, are
		/// written as literal strings. Everything else is written as hex glyph codes, using the
		/// subset index when one was assigned and the glyph id otherwise. An empty range writes
		/// nothing.
		/// </summary>
		private void WriteGlyphs(TextRenderer2.TextDrawStyle style, int start, int end)
		{
			FontKind kind = style.Glyphs[0].Font.Kind;
			if (kind == FontKind.Slanted) {
				kind = (style.Glyphs[0].Font as SlantedFont).Parent.Kind;
			}
			if (end > start) {
				bool literal;
				switch (kind) {
					case FontKind.Type1:
					case FontKind.Standard:
					case FontKind.Type3:
						literal = true;
						break;
					case FontKind.TrueType:
						literal = writer.Options.UseAnsiEncoding;
						break;
					default:
						literal = false;
						break;
				}
				if (!literal) {
					writer.Output.Append('<');
					for (int i = start; i < end; i++) {
						GlyphMetrics glyph = style.Glyphs[i];
						int code = glyph.UserIndex;
						if (code == -1) {
							code = glyph.GlyphId;
						}
						writer.Output.AppendHexWord(code);
					}
					writer.Output.Append('>');
					return;
				}
				writer.Output.Append('(');
				for (int i = start; i < end; i++) {
					char ch = style.Text.Buffer[i];
					// Parentheses and backslashes are escaped. Characters at or above 256 are
					// dropped, and a no-break space (160) is written as a plain space.
					switch (ch) {
						case '(':
						case ')':
						case '\\':
							writer.Output.Append('\\');
							break;
					}
					if (ch < 256) {
						if (ch == 160) {
							ch = ' ';
						}
						writer.Output.Append(ch);
					}
				}
				writer.Output.Append(')');
			}
		}

		/// <summary>
		/// Entries without a stream are skipped in both passes, so the name array and the written
		/// file specifications stay matched. Each entry gets a /Filespec object pointing through
		/// /EF to a compressed stream. That stream's /Size is written only for seekable data, and
		/// its /Length follows as a placeholder object.
		/// </summary>
		private void WriteEmbeddedFiles()
		{
			if (document.DefaultState == null || document.DefaultState.Items.Count == 0) {
				return;
			}
			if (!catalog.ContainsKey("/Names")) {
				catalog.Add("/Names", null);
			}
			writer.BeginObject("/EmbeddedFiles");
			writer.OpenDictionary();
			writer.Dictionary.BeginArray("/Names");
			foreach (Publisher.Rendering.Collections.EmbeddedFileEntry entry in document.DefaultState.Items) {
				Stream data = entry.Stream;
				if (data != null) {
					writer.Array.AddString(entry.EmbeddedFiles);
					writer.Array.AddReference(entry);
				}
			}
			writer.Array.Close();
			writer.Dictionary.Close();
			writer.EndObject();
			foreach (Publisher.Rendering.Collections.EmbeddedFileEntry entry in document.DefaultState.Items) {
				Stream data = entry.Stream;
				if (data != null) {
					writer.BeginObject(entry);
					writer.OpenDictionary();
					writer.Dictionary.AddName("/Type", "/Filespec");
					writer.Dictionary.AddString("/F", entry.EmbeddedFiles);
					writer.Dictionary.AddString("/Desc", entry.Description);
					writer.Dictionary.BeginDictionary("/EF");
					writer.Dictionary.AddReference("/F", entry.Stream);
					writer.Dictionary.Close();
					writer.Dictionary.Close();
					writer.EndObject();
					writer.BeginObject(entry.Stream);
					writer.OpenDictionary();
					writer.SetStreamFilter(ObjectKind.File);
					writer.WriteFilters();
					writer.Dictionary.BeginDictionary("/Params");
					if (data.CanSeek) {
						writer.Dictionary.AddNumber("/Size", data.Length);
					}
					writer.Dictionary.Close();
					object lengthKey = new object();
					writer.Dictionary.AddReference("/Length", lengthKey);
					writer.Dictionary.Close();
					long length = writer.WriteStream(data, false, true);
					writer.EndObject();
					writer.BeginObject(lengthKey);
					writer.WriteNumber(length);
					writer.EndObject();
				}
			}
		}

		/// <summary>
		/// Only non-default levels write output intents. The conformance object writes its own
		/// intent objects.
		/// </summary>
		private void WriteOutputIntents()
		{
			if(conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.Default) {
				return;
			}
			catalog.Add("/OutputIntents", null);
			conformance.Save(writer); 
		}

		/// <summary>
		/// The signature's reference data is set on the catalog before its dictionary opens.
		/// Entries are added according to the keys the earlier writers recorded. The metadata and
		/// structure-tree objects are written only after the catalog object is closed.
		/// </summary>
		private void WriteCatalog()
		{
			writer.BeginObject(catalog);
			if (signature != null) {
				signature.SetReferenceData(writer, catalog);
			}
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Type", "/Catalog");
			writer.Dictionary.AddReference("/Pages", catalog["/Pages"]);
			if (conformance.MarkInfo) {
				writer.Dictionary.BeginDictionary("/MarkInfo");
				writer.Dictionary.AddBoolean("/Marked", true);
				writer.Dictionary.Close();
			}
			if (catalog.ContainsKey("/Outlines")) {
				writer.Dictionary.AddReference("/Outlines", catalog["/Outlines"]);
				writer.Dictionary.AddName("/PageMode", "/UseOutlines");
			}
			if (catalog.ContainsKey("/OutputIntents")) {
				writer.Dictionary.BeginArray("/OutputIntents");
				writer.Array.AddReference("/OutputIntents");
				writer.Array.Close();
			}
			if(catalog.ContainsKey("/AcroForm")) {
				writer.Dictionary.AddReference("/AcroForm", "/AcroForm");
			}

			if (catalog.ContainsKey("/Names")) {
				writer.Dictionary.BeginDictionary("/Names");
				if (document.LinkCollection != null && document.LinkCollection.Destinations.Count != 0) {
					writer.Dictionary.AddReference("/Dests", "/Dests");
				}
				if (document.DefaultState != null && document.DefaultState.Items.Count != 0) {
					writer.Dictionary.AddReference("/EmbeddedFiles", "/EmbeddedFiles");
				}
				writer.Dictionary.Close();
			}
			if (catalog.ContainsKey("/OCGs")) {
				writer.Dictionary.AddReference("/OCProperties", "/OCGs");
			}
			WritePageLabels();
			if (conformance.HasMetadata()) {
				writer.Dictionary.AddReference("/Metadata", "/Metadata");
			}
			if ((conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A) || (conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B)) {
				writer.Dictionary.AddReference("/StructTreeRoot", "/StructTreeRoot");
			}
			if (signature != null && signature.IsSigned) {
				signature.WriteAcroForm(writer);
				if (signature.Signer.DocumentTransform == DigitalSignature.TransformKind.DocMDP) {
					signature.WritePermissions(writer);
				}
			}
			if (acroForm != null) {
				acroForm.WriteAcroForm(writer);
			}
			writer.Dictionary.Close();
			writer.EndObject();
			if (conformance.HasMetadata()) {
				WriteMetadata();
			}
			WriteStructTreeRoot();
		}
		
		/// <summary>
		/// /PageLabels is always written. A styled or restarting page opens a new range when its
		/// generator differs from the previous one or its restart flag changed. Style names are D,
		/// R/r or A/a, and /St = StartOffset + NumberValue is omitted when it equals 1. Unstyled
		/// pages each get their own entry, with the formatted number as a prefix. Range keys are
		/// the pages' NumberValue.
		/// </summary>
		private void WritePageLabels()
		{
			writer.Dictionary.BeginDictionary("/PageLabels");
			writer.Dictionary.BeginArray("/Nums");
			NumberGenerator previous = null;
			bool previousRestart = false;
			bool restart;
			foreach (PublishedPage page in document.Pages) {
				restart = page.NumberSequence.IsRestart(page.NumberValue);
				if (page.NumberSequence.HasStyle || restart) {
					if (previous == null || !previous.Equals(page.NumberSequence, 0) || restart != previousRestart) {
						writer.Array.AddNumber(page.NumberValue);
						writer.Array.BeginDictionary();
						if (page.NumberSequence is DecimalGenerator) {
							writer.Dictionary.AddName("/S", "/D");
						}
						if (page.NumberSequence is RomanGenerator) {
							writer.Dictionary.AddName("/S", ((RomanGenerator)(page.NumberSequence)).UpperCase ? "/R" : "/r");
						}
						if (page.NumberSequence is AlphabeticGenerator) {
							writer.Dictionary.AddName("/S", ((AlphabeticGenerator)(page.NumberSequence)).UpperCase ? "/A" : "/a");
						}
						if (page.NumberSequence.Prefix != null) {
							writer.Dictionary.AddString("/P", page.NumberSequence.Prefix);
						}
						if (page.NumberSequence.StartOffset + page.NumberValue != 1) {
							writer.Dictionary.AddNumber("/St", page.NumberSequence.StartOffset + page.NumberValue);
						}
						writer.Dictionary.Close();
						previous = page.NumberSequence;
						previousRestart = restart;
					}
				} else {
					previousRestart = false;
					writer.Array.AddNumber(page.NumberValue);
					writer.Array.BeginDictionary();
					writer.Dictionary.AddString("/P", page.NumberSequence.GetString(page.NumberValue));
					writer.Dictionary.Close();
					previous = page.NumberSequence;
				}
			}
			writer.Array.Close();
			writer.Dictionary.Close();
		}
		
		/// <summary>
		/// Looks for an embedded XMP template matching the level. PDF/A-3 fills three ISO
		/// timestamps plus part "3" and "A" or "B". PDF/X-4 fills three PDF/X timestamps plus a
		/// fixed name. Timestamps use the current clock, not creationDate. If no template matches,
		/// no metadata object is written.
		/// </summary>
		private void WriteMetadata()
		{
			MemoryStream metadata = null;
			foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
				if (resourceName.EndsWith("PDFA_metadata")) {
					if (conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A || conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B) {
						using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
							byte[] bytes = new byte[resource.Length];
							resource.Read(bytes, 0, bytes.Length);
							string text = Encoding.Default.GetString(bytes);
							if(conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A) {
								text = string.Format(text, PdfWriter.FormatIsoDate(DateTime.Now), PdfWriter.FormatIsoDate(DateTime.Now), PdfWriter.FormatIsoDate(DateTime.Now), "3", "A");
							} else if(conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B) {
								text = string.Format(text, PdfWriter.FormatIsoDate(DateTime.Now), PdfWriter.FormatIsoDate(DateTime.Now), PdfWriter.FormatIsoDate(DateTime.Now), "3", "B");
							} else {
								throw new ArgumentException("Conformance level is invalid.");
							}
							metadata = new MemoryStream(Encoding.Default.GetBytes(text));
						}
					}
				}
				if (resourceName.EndsWith("PDFX_metadata") && conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4) {
					using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
						byte[] bytes = new byte[resource.Length];
						resource.Read(bytes, 0, bytes.Length);
						string text = Encoding.Default.GetString(bytes);
						if(conformance.Level == Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4) {
							text = string.Format(text, PdfWriter.FormatPdfXDate(DateTime.Now), PdfWriter.FormatPdfXDate(DateTime.Now), PdfWriter.FormatPdfXDate(DateTime.Now), "name");
						}
						metadata = new MemoryStream(Encoding.Default.GetBytes(text));
					}
				}
			}
			if (metadata != null) {
				writer.BeginObject("/Metadata");
				writer.OpenDictionary();
				writer.SetStreamFilter(ObjectKind.File);
				writer.WriteFilters();
				writer.Dictionary.AddName("/Type", "/Metadata");
				writer.Dictionary.AddName("/Subtype", "/XML");
				object lengthKey = new object();
				writer.Dictionary.AddReference("/Length", lengthKey);
				writer.Dictionary.Close();
				long length = writer.WriteStream(metadata, false, true);
				writer.EndObject();
				writer.BeginObject(lengthKey);
				writer.WriteNumber(length);
				writer.EndObject();
			}
		}

		/// <summary>
		/// Document metadata takes precedence. The Word options found under PageSetting.Font are
		/// used only when the document has none and they enable document metadata. Spaces in custom
		/// keys become #20, the PDF name escape. Both dates use creationDate.
		/// </summary>
		private void WriteInfo()
		{
			writer.BeginObject("/Info");
			writer.OpenDictionary();
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			writer.Dictionary.AddString("/Producer", "Dalronia XML2PDF " + version);
			if (document.Metadata != null) {
				if (document.Metadata.Title != null) {
					writer.Dictionary.AddString("/Title", document.Metadata.Title);
				}
				if (document.Metadata.Author != null) {
					writer.Dictionary.AddString("/Author", document.Metadata.Author);
				}
				if (document.Metadata.Subject != null) {
					writer.Dictionary.AddString("/Subject", document.Metadata.Subject);
				}
				if (document.Metadata.Keywords != null) {
					writer.Dictionary.AddString("/Keywords", document.Metadata.Keywords);
				}
				if (document.Metadata.Custom != null) {
					foreach (var entry in document.Metadata.Custom) {
						writer.Dictionary.AddString("/" + entry.Key.Replace(" ", "#20"), entry.Value);
					}
				}
			} else {
				WordMetadataOptions wordOptions = document.Configuration[PageSetting.Font] as WordMetadataOptions;
				if (wordOptions != null && wordOptions.UseDocumentMetadata) {
					writer.Dictionary.AddString("/Title", wordOptions.TitleMetadata);
					writer.Dictionary.AddString("/Author", wordOptions.AuthorMetadata);
					writer.Dictionary.AddString("/Subject", wordOptions.SubjectMetadata);
					writer.Dictionary.AddString("/Keywords", wordOptions.KeywordsMetadata);
				}
			}
			writer.Dictionary.AddDate("/ModDate", creationDate);
			writer.Dictionary.AddDate("/CreationDate", creationDate);
			// WriteInfo runs only for Default, Unspecified and PDF/A 1 and 2, so /GTS_PDFXVersion
			// ends up written for all of those except Default.
			switch (conformance.Level) {
				case Dalronia.Publisher.Configuration.ConfigPreset.Default:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B:
					break;
				default:
					writer.Dictionary.AddString("/GTS_PDFXVersion", conformance.Version);
					break;
			}
			writer.Dictionary.AddName("/Trapped", "/False");
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// Standard security handler, version 2, revision 3, with a 128-bit key. /P is the unsigned
		/// permission mask reinterpreted as signed, so 0xFFFFF0C4 is written as −3900.
		/// </summary>
		private void WriteEncryption(EncryptionInfo encryption)
		{
			if (encryption == null) {
				return;
			}
			writer.BeginObject(encryption);
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Filter", "/Standard");
			writer.Dictionary.AddNumber("/V", 2);
			writer.Dictionary.AddNumber("/Length", 128);
			writer.Dictionary.AddNumber("/R", 3);
			writer.Dictionary.AddHexString("/O", encryption.OwnerKey, false);
			writer.Dictionary.AddHexString("/U", encryption.UserKey, false);
			writer.Dictionary.AddNumber("/P", (int)encryption.Flags);
			writer.Dictionary.Close();
			writer.EndObject();
		}

		/// <summary>
		/// /Size is one more than the object count, which accounts for the free object 0. /Info is
		/// referenced for exactly the levels FinishDocument writes it for. The id goes into both
		/// /ID slots.
		/// </summary>
		private void WriteTrailerEntries(PdfWriter trailer)
		{
			trailer.Dictionary.AddNumber("/Size", trailer.Objects.Count + 1);
			trailer.Dictionary.AddReference("/Root", catalog);
			if (Encryption != null) {
				trailer.Dictionary.AddReference("/Encrypt", Encryption);
			}
			switch (conformance.Level) {
				case Dalronia.Publisher.Configuration.ConfigPreset.Default:
				case Dalronia.Publisher.Configuration.ConfigPreset.Unspecified:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_1B:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_2B:
					trailer.Dictionary.AddReference("/Info", "/Info");
					break;
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFX_4:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A:
				case Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			trailer.Dictionary.BeginArray("/ID");
			trailer.Array.AddHexString(this.documentId);
			trailer.Array.AddHexString(this.documentId);
			trailer.Array.Close();
		}

		/// <summary>
		/// Only PDF/A-3 levels get the structure tree root, and it is an empty one.
		/// </summary>
		private void WriteStructTreeRoot()
		{
			if((conformance.Level != Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3A) && (conformance.Level != Dalronia.Publisher.Configuration.ConfigPreset.PDFA_3B)) {
				return;
			}
			writer.BeginObject("/StructTreeRoot");
			writer.OpenDictionary();
			writer.Dictionary.AddName("/Type", "/StructTreeRoot");
			writer.Dictionary.Close();
			writer.EndObject();
		}

		private void PrepareGlyphs(PublishedPage page)
		{
			foreach (GraphicsLayer layer in page.Layers) {
				PrepareGlyphs(layer.currentGroup);
			}
		}

		/// <summary>
		/// Walks groups and forms down to text. When subset fonts are required, each run in the
		/// element's range whose glyph has no index yet, and whose font is a subset, gets its
		/// subset glyph index. Paths and bitmaps are ignored.
		/// </summary>
		private void PrepareGlyphs(GraphicsElement element)
		{
			GraphicsKind kind = element.Kind;
			switch (kind) {
				case GraphicsKind.Group:
					foreach (GraphicsElement child in (element as GraphicsGroup).Items) {
						PrepareGlyphs(child);
					}
					break;
				case GraphicsKind.Form:
					PrepareGlyphs((element as FormElement).Form.currentGroup);
					break;
				case GraphicsKind.Text: {
					TextElement textElement = element as TextElement;
					TextLine line = textElement.Text.Start.Line;
					int startPosition = textElement.Text.Start.Position;
					int endPosition = textElement.Text.End.Position;
					int position = startPosition;
					while (position != endPosition) {
						position = line.Runs.Next(position);
						TextLine.TextRun run = line.Runs.Items[position];
						if (this.options.RequiresSubsetFonts && run.Glyph != null && run.Glyph.UserIndex == -1 && run.Glyph.Font.IsSubset) {
							run.Glyph.UserIndex = run.Glyph.font.GetGlyphIndex(run.Glyph.glyphId);
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Writes the queued links as /Link annotations. The area is moved by the page offset, /F 4
		/// sets the print flag, and /Border 0 0 0 hides the border. Named targets become /Dest
		/// strings and explicit targets become destination arrays. Anchors other than GoTo are read
		/// as URI actions, and a GoTo that is neither deferred nor explicit throws.
		/// </summary>
		private void WriteLinkAnnotations()
		{
			if (!conformance.AllowsAnnotations()) {
				return;
			}
			foreach (KeyValuePair<Link, AffineMatrix> entry in pendingLinks) {
				Link link = entry.Key;
				writer.BeginObject(link);
				writer.OpenDictionary();
				writer.Dictionary.AddName("/Type", "/Annot");
				writer.Dictionary.AddName("/Subtype", "/Link");
				IBoxGeometry area = link.Position;
				if (!AffineMatrix.IsNullOrIdentity(entry.Value)) {
					area = entry.Value.Transform(area);
				}
				writer.Dictionary.AddRectangle("/Rect", area.BBox);
				writer.Dictionary.AddNumber("/F", 4);
				writer.Dictionary.AddNumbers("/QuadPoints", new[] { area.InnerLeft, area.InnerTop, area.InnerRight, area.InnerBottom, area.OuterLeft, area.OuterTop, area.OuterRight, area.OuterBottom });
				if (link.Anchor != null) {
					if (link.Anchor is GoToAction) {
						DeferredAction deferred = ((GoToAction)(link.Anchor)).Destination as DeferredAction;
						if (deferred != null) {
							writer.Dictionary.AddString("/Dest", deferred.Key.Name);
						} else {
							ExplicitDestination destination = ((GoToAction)(link.Anchor)).Destination as ExplicitDestination;
							writer.Dictionary.BeginArray("/Dest");
							if (destination != null) {
								writer.Array.AddReference(destination.Page);
								switch (destination.PageMode) {
									case ExplicitDestination.DestinationKind.Fit:
										writer.Array.AddName("/Fit");
										break;
									case ExplicitDestination.DestinationKind.FitB:
										writer.Array.AddName("/FitB");
										break;
									case ExplicitDestination.DestinationKind.FitBH:
										writer.Array.AddName("/FitBH");
										writer.Array.AddNumber(destination.Top);
										break;
									case ExplicitDestination.DestinationKind.FitBV:
										writer.Array.AddName("/FitBV");
										writer.Array.AddNumber(destination.Left);
										break;
									case ExplicitDestination.DestinationKind.FitH:
										writer.Array.AddName("/FitH");
										writer.Array.AddNumber(destination.Top);
										break;
									case ExplicitDestination.DestinationKind.FitR:
										writer.Array.AddName("/FitR");
										writer.Array.AddNumber(destination.Left);
										writer.Array.AddNumber(destination.Bottom);
										writer.Array.AddNumber(destination.Right);
										writer.Array.AddNumber(destination.Top);
										break;
									case ExplicitDestination.DestinationKind.FitV:
										writer.Array.AddName("/FitV");
										writer.Array.AddNumber(destination.Left);
										break;
									case ExplicitDestination.DestinationKind.XYZ:
										writer.Array.AddName("/XYZ");
										writer.Array.AddNumber(destination.Left);
										writer.Array.AddNumber(destination.Top);
										writer.Array.AddNumber(destination.Zoom);
										break;
									default:
										break;
								}
								writer.Array.Close();
							} else {
								throw new InvalidOperationException("Invaild explicit destination");
							}
						}
					} else {
						writer.Dictionary.BeginDictionary("/A");
						writer.Dictionary.AddName("/S", "/URI");
						writer.Dictionary.AddString("/URI", ((NamedDestinationAction)(link.Anchor)).Uri);
						writer.Dictionary.Close();
					}
				}
				if (link.OptionalContent != null) {
					writer.Dictionary.AddReference("/OC", link.OptionalContent);
					resources.AddOptionalContent(link.OptionalContent);
				}
				writer.Dictionary.AddNumbers("/Border", new[] { 0d, 0d, 0d });
				writer.Dictionary.Close();
				writer.EndObject();
			}
		}

		/// <summary>
		/// Writes a single layer into a stream using the given map, restoring the previous map
		/// afterwards. No page offset is applied.
		/// </summary>
		internal long WriteContent(GraphicsLayer layer, ResourceMap map)
		{
			ResourceMap previous = this.resources;
			this.resources = map;
			writer.BeginStream();
			long start = pdfStream.Position + writer.Output.Length;
			writer.BeginStreamData(false);
			WriteLayer(layer, AffineMatrix.Identity);
			writer.EndStreamData();
			int length = (int)(pdfStream.Position + writer.Output.Length - start);
			writer.Output.Append('\r');
			writer.EndStream();
			this.resources = previous;
			return length;
		}

		/// <summary>
		/// Collection variant: swaps in the map, writes every layer with an identity offset, and
		/// restores the previous map.
		/// </summary>
		internal long WriteContent(LayerCollection layers, ResourceMap map)
		{
			ResourceMap previous = this.resources;
			this.resources = map;
			long length = WriteContent(layers, AffineMatrix.Identity);
			this.resources = previous;
			return length;
		}

		/// <summary>
		/// Adds one encoder to the writer for each filter name GetStreamFilters returns. Image
		/// streams add none, and nothing is added once the encoders have been cleared.
		/// </summary>
		internal void SetStreamFilter(ObjectKind kind)
		{
			if(encoders.Count == 0) {
				return;
			}
			foreach(string filter in GetStreamFilters(kind, null)) {
				if(encoders.ContainsKey(filter)) {
					writer.Filters.Add(encoders[filter]);
				} else {
					writer.Filters.Add(encoders["default"]);
				}
			}
		}
		#endregion
		#region IProcessor
		public bool IsBusy { get {
				return false;
			}
		}
		
		/// <summary>
		/// Called from page.VisitLinks while WritePage has /Annots open. The reference goes into
		/// that array now, and the link is queued so WriteLinkAnnotations can write its object
		/// after the page.
		/// </summary>
		public void Visit(Link link, AffineMatrix matrix)
		{
			pendingLinks.Add(new KeyValuePair<Link, AffineMatrix>(link, matrix));
			writer.Array.AddReference(link);
		}
		#endregion
		#region IProcessorAdditions
		/// <summary>
		/// Builds the six-uppercase-letter-plus-'+' subset tag. The random seed is the creation
		/// date's ticks plus the character codes of the current font's name, truncated to int, so
		/// the same date and font always give the same tag. Each letter is 65 + Next(26), one of
		/// 'A' to 'Z'.
		/// </summary>
		string IFontStamp.GetLabel()
		{
			long seed = creationDate.Ticks;
			if (currentFont != null)
			{
				string fontName = currentFont.FontName;
				for (int i = 0; i < fontName.Length; i++)
				{
					char ch = fontName[i];
					seed += ch;
				}
			}
			Random random = new Random((int)seed);
			string label = "";
			for(int i = 0; i < 6; i++) {
				label += (char)(65 + random.Next(26));
			}
			label += '+';
			return label;
		}

		DateTime IFontStamp.Created { get {
				return creationDate;
			}
		}
		#endregion
	}
}
