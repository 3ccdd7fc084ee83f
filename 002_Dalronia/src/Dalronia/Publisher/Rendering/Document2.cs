/*
 * Owns one output document. The constructor creates every collection, each tied back to this
 * instance, along with the resource map, content cache, resource manager and optional-content
 * registry. Content arrives through the two Append overloads: each lays out a source through the
 * resource manager inside a logged task and returns the resulting page set. ResetPages and
 * FinishPages each run one pass over every page. Pages and forms take their starting graphics
 * state from CreateGraphicsState, and Dispose releases pages, forms and the resource manager once.
 */
using System;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Publisher.Paging;
using Dalronia.Configuration;
using Dalronia.Publisher.Rendering.Metadata;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.IO;

namespace Dalronia.Publisher.Rendering {
    using AffineMatrix = Dalronia.Drawing.Matrix2;
	using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
	using ColorPalette2 = Dalronia.Publisher.Collections.ColorCollection;
	using ConfigurationItems = Dalronia.Configuration.SettingsCollection;
	using PublisherContext = Dalronia.Publisher.DocumentPublisher;
	class Document2 : IDisposable {
		private ColorPalette2 colors;
		private Dalronia.Publisher.Rendering.Collections.PageCollection pages;
		internal int counter;
        private Dalronia.Publisher.Rendering.Collections.EmbeddedFileCollection verificationErrors = new Dalronia.Publisher.Rendering.Collections.EmbeddedFileCollection();
		private Dalronia.Publisher.Rendering.Collections.FormCollection forms;
		private Dalronia.Publisher.Rendering.Collections.StyleCollection styles;
		internal int serial;
		private Dalronia.Publisher.Rendering.Collections.DestinationBuilder linkCollection;
		private Dalronia.Publisher.Rendering.Collections.ContentCache contentCache;
		private Dalronia.Publisher.Rendering.Collections.OptionalContentRegistry optionalContent;
		internal TagTable resourceMap;
		internal PageSet workingContext;
		internal DocumentResources resourceManager;
		internal ConfigurationItems settings;
		/// <summary>
		/// Null until the Metadata setter is called.
		/// </summary>
		private DocumentInfo metadata;
		private IRenderer owner;
		private bool disposed;
		public Document2(PublisherContext context, ConfigurationItems config) {
			this.settings = config;
			pages = new Dalronia.Publisher.Rendering.Collections.PageCollection(this);
			forms = new Dalronia.Publisher.Rendering.Collections.FormCollection(this);
			colors = new ColorPalette2();
			styles = new Dalronia.Publisher.Rendering.Collections.StyleCollection(this);
			linkCollection = new Dalronia.Publisher.Rendering.Collections.DestinationBuilder(this);
			// The resource map starts with a capacity of 100 and gives each new name its own code.
			resourceMap = new TagTable(100, true) { AssignCodes = true };
			contentCache = new Dalronia.Publisher.Rendering.Collections.ContentCache(this);
			resourceManager = new DocumentResources(this, context);
			optionalContent = new Dalronia.Publisher.Rendering.Collections.OptionalContentRegistry(this, new Set<OptionalContentGroup>());
		}
		/// <summary>
		/// Each call builds a new state with black fill and stroke, stroke width 1, miter limit 10,
		/// identity matrix and inverse, and empty fill and stroke patterns, so each page or form
		/// starts from its own state object.
		/// </summary>
		internal Dalronia.Publisher.Rendering.Graphics.GraphicsState CreateGraphicsState() {
			Dalronia.Publisher.Rendering.Graphics.GraphicsState state = new Dalronia.Publisher.Rendering.Graphics.GraphicsState() {
				fill = { color = colors.Black },
				stroke = { color = colors.Black, width = 1.0d, miterLimit = 10.0d },
				matrix = AffineMatrix.Identity,
				inverseMatrix = AffineMatrix.Identity,
				fillPattern = Brush2.NullRegion(),
				strokePattern = Brush2.NullRegion()
			};
			return state;
		}
		public IRenderer Owner {
			get {
				return owner;
			}
			set {
				owner = value;
			}
		}
		public DocumentInfo Metadata {
			get {
				return metadata;
			}
			set {
				metadata = value;
			}
		}
		/// <summary>
		/// Calls BuildContent on every page in list order.
		/// </summary>
		public void ResetPages() {
			foreach (PublishedPage page in pages) {
                page.BuildContent();
			}
		}
		public void FinishPages() {
			foreach (PublishedPage page in pages) {
                page.FitPageToView();
			}
		}
		/// <summary>
		/// Lays out the source with a single-page layout over the bounds inside a task of weight
		/// 1.0. If anything throws, the task is failed and the exception rethrown; the task is
		/// ended only on success.
		/// </summary>
		public PageSet Append(IO.Resource source, Log log, BoundingBox bounds) {
			int phase = log.BeginTask("Formatting", 1.0d);
			PageSet result;
			try {
				SinglePageLayout layout = new SinglePageLayout(bounds, this, log);
				result = resourceManager.Append(source, (IRenderContext)layout, log, bounds);
			}
			catch (Exception e) {
				log.FailTask(e, phase);
				throw;
			}
			log.EndTask(phase);
			return result;
		}
		/// <summary>
		/// Unlike the other overload, the layout is built before the task opens. An
		/// OutOfMemoryException is rethrown without FailTask, so in that case the task is neither
		/// failed nor ended.
		/// </summary>
		public PageSet Append(IO.Resource source, string fileName, Log log, double duration, BoundingBox bounds) {
			SinglePageLayout layout = new SinglePageLayout(bounds, this, log);
			PageSet result;
			int phase = log.BeginTask("Formatting " + fileName, duration);
			try {
				result = resourceManager.Append(source, fileName, layout, log, bounds);
			}
			catch (OutOfMemoryException) {
				throw;
			}
			catch (Exception e) {
				log.FailTask(e, phase);
				throw;
			}
			log.EndTask(phase);
			return result;
		}
		public ContentCache ContentCache {
			get {
				return contentCache;
			}
		}
		public ColorPalette2 Colors {
			get {
				return colors;
			}
		}
		public PageCollection Pages {
			get {
				return pages;
			}
		}
		public FormCollection Forms {
			get {
				return forms;
			}
		}
		public StyleCollection Styles {
			get {
				return styles;
			}
		}
		public ConfigurationItems Configuration {
			get {
				return settings;
			}
		}
		/// <summary>
		/// The flag is set before anything is released, so a second call does nothing.
		/// </summary>
		public void Dispose() {
			if (!disposed) {
				disposed = true;
				foreach (PublishedPage page in pages) {
					page.Dispose();
				}
				foreach (StateTrackingCanvas form in forms) {
					form.Dispose();
				}
				resourceManager.Dispose();
			}
		}
		public Dalronia.Publisher.Rendering.Collections.DestinationBuilder LinkCollection {
			get {
				return linkCollection;
			}
		}
		public DocumentResources Resources {
			get {
				return resourceManager;
			}
		}
		public Dalronia.Publisher.Rendering.Collections.EmbeddedFileCollection DefaultState {
			get {
				return verificationErrors;
			}
		}
		public Dalronia.Publisher.Rendering.Collections.OptionalContentRegistry OptionalContent {
			get {
				return optionalContent;
			}
		}
	}
}
