/*
 * Holds the per-document collections that a publishing run builds and reads, and routes formatting
 * through the resource manager. Both Append overloads wrap resourceManager.Append in a log task,
 * report a failure and rethrow it. CacheAllFonts walks each page and form, descending into groups
 * and form graphics, so that text runs with an equal FontKey share the first Font instance met.
 * Dispose releases pages first and then forms.
 */
using System;
using System.Collections.Generic;
using Dalronia.Configuration;
using Dalronia.IO;
using Dalronia.Fonts;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Graphics;
using GraphicsState = Dalronia.Publisher.Graphics.GraphicsState;
using Dalronia.Text;
using Dalronia.Publisher.Layout;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Rendering;
using Dalronia.Collections;

namespace Dalronia.Publisher.Rendering {
	using ResourceSet = Dalronia.Publisher.ElementPublisher;
	using ProcessOptions = Dalronia.BoundingBox;
	using TreeSource = Dalronia.Drawing.OptionalContent.OptionalContentGroup;
	public class PublishingContext : IDisposable {
		readonly ColorCollection colors;
		readonly PageCollection pages;
		internal int FormattingDepth;
		readonly ElementCollection2 forms;
		readonly ShapeCollection sections;
		internal int SectionCount;
		readonly DrawingElementCollection styles;
		readonly ResourceRegistry fonts;
		readonly ConstraintBuilder selections;
		internal TagTable resourceCache;
		internal ResourceSet resourceManager;
		internal SettingsCollection configuration;
		IDocumentWriter currentWriter;
		/// <summary>
		/// distinguishes is <see cref="PublishingContext"/> disposed or not.
		/// </summary>
		bool disposed;
		readonly ElementCollection images = new ElementCollection();
		/// <summary>
		/// Maps a FontKey to the first Font that CacheFonts recorded for it. Being a field, it
		/// keeps its entries from one CacheAllFonts call to the next.
		/// </summary>
		Dictionary<FontKey, Font> fontCache = new Dictionary<FontKey, Font>();
		private Dalronia.Publisher.Rendering.Metadata.DocumentInfo metadata;
		internal Dalronia.Publisher.Rendering.Metadata.DocumentInfo Metadata { get { return metadata; } set { metadata = value; } }

		public PublishingContext(DocumentPublisher publisher, SettingsCollection configuration) {
			this.configuration = configuration;
			pages = new PageCollection(this);
			forms = new ElementCollection2(this);
			colors = new ColorCollection();
			sections = new ShapeCollection(this);
			styles = new DrawingElementCollection(this);
			resourceCache = new TagTable(100, true);
			fonts = new ResourceRegistry(this);
			resourceManager = new ResourceSet(this, publisher);
			selections = new ConstraintBuilder(this, new Set<TreeSource>());
		}

		/// <summary>
		/// The nested initializers set fields on the FillOptions and StrokeOptions objects that the
		/// parameterless constructor creates. The result has black fill and stroke, stroke width 1,
		/// miter limit 10, identity arrow matrices and null arrow regions.
		/// </summary>
		internal GraphicsState CreateDefaultState() {
			return new GraphicsState() {
				FillStyle = { FillColor = colors.Black },
				StrokeStyle = { color = colors.Black, width = 1, miterLimit = 10 },
				StartArrow = Matrix2.Identity,
				EndArrow = Matrix2.Identity,
				StartArrowShape = ClipRegion.NullRegion(),
				EndArrowShape = ClipRegion.NullRegion()
			};
		}

		public IDocumentWriter CurrentPage {
			get {
				return currentWriter;
			}
			set {
				currentWriter = value;
			}
		}

		/// <summary>
		/// When a run's key is already cached, the run's Font is replaced by the cached one;
		/// otherwise the run's own Font becomes the cached entry. Example: two runs with different
		/// Font objects but the same Glyphs2 key both end up using the first run's Font.
		/// </summary>
		private void CacheFonts(TextGraphic graphic) {
			Font font;
			Font cached;
			FontKey key;
			TextRange text = graphic.Text;
			foreach (CharacterRun item in text.Characters) {
				font = item.Format.Font;
				key = font.Glyphs2;
				if (fontCache.TryGetValue(key, out cached)) {
					item.Format.Font = cached;
				} else {
					fontCache[key] = font;
				}
			}
		}

		/// <summary>
		/// Recurses into nested groups and into a form graphic's current content, so text inside
		/// forms is reached too. Items of other kinds are skipped.
		/// </summary>
		private void CacheFonts(GraphicsGroup group) {
			foreach (IGraphicsItem item in group.Items) {
				if (item is GraphicsGroup) CacheFonts(item as GraphicsGroup);
				else if (item is TextGraphic) CacheFonts(item as TextGraphic);
				else if (item is FormGraphic) CacheFonts((item as FormGraphic).Form.current);
			}
		}

		/// <summary>
		/// A form context is scanned through the CurrentPage of each recorder in its Elements.
		/// </summary>
		private void CacheFonts(GraphicsContext context) {
			foreach (GraphicsRecorder recorder in context.Elements) {
				CacheFonts(recorder.CurrentPage);
			}
		}

		public void CacheAllFonts() {
			foreach (Page page in pages)
				CacheFonts(page);
			foreach (GraphicsContext form in forms)
				CacheFonts(form);
		}

		public void Recalculate() {
			foreach (Page page in pages)
				page.Layout();
		}

		/// <summary>
		/// Opens a log task of weight 1. Any exception marks the task as failed with that exception
		/// and then propagates unchanged, so EndTask runs only on success.
		/// </summary>
		public PageBuilder Append(DataSource source, Log log, ProcessOptions options) {
			PageBuilder result;
			var pos = log.BeginTask("Formatting", 1);
			try {
				PageSourceAdapter formatter = new PageSourceAdapter(options, this, log);
				result = resourceManager.Append(source, formatter, log, options);
			} catch (Exception e) {
				log.FailTask(e, pos);
				throw;
			}
			log.EndTask(pos);
			return result;
		}

		/// <summary>
		/// Unlike the overload above, the formatter is created before the task begins, so an
		/// exception from its constructor bypasses FailTask.
		/// </summary>
		public PageBuilder Append(DataSource source, string name, Log log, double weight, ProcessOptions options) {
			PageSourceAdapter formatter = new PageSourceAdapter(options, this, log);
			PageBuilder result;
			var pos = log.BeginTask("Formatting " + name, weight);
			try {
				result = resourceManager.Append(source, name, formatter, log, options);
			} catch (Exception e) {
				log.FailTask(e, pos);
				throw;
			}
			log.EndTask(pos);
			return result;
		}

		public ResourceRegistry Fonts {
			get { return fonts; }
		}
		public ColorCollection Colors {
			get { return colors; }
		}
		public PageCollection Pages {
			get { return pages; }
		}
		public ElementCollection2 Forms {
			get { return forms; }
		}
		public ShapeCollection Sections {
			get { return sections; }
		}
		public SettingsCollection Configuration {
			get { return configuration; }
		}
		/// <summary>
		/// The same settings as Configuration; the input formats read their sections under this name.
		/// </summary>
		public SettingsCollection Settings {
			get { return configuration; }
		}

		/// <summary>
		/// The flag is set before anything is released, so a repeated call, including one made
		/// during the release itself, returns at once.
		/// </summary>
		public void Dispose() {
			if (disposed) return;
			disposed = true;
			foreach (Page page in pages) page.Dispose();
			foreach (GraphicsContext form in forms) form.Dispose();
		}

		public DrawingElementCollection Styles {
			get { return styles; }
		}
		/// <summary>
		/// Gets the resource storage of the current context.
		/// </summary>
		public ResourceSet Resources {
			get {
				return resourceManager;
			}
		}
		public ElementCollection Images {
			get { return images; }
		}
		public ConstraintBuilder Selections {
			get {
				return selections;
			}
		}
	}
}
