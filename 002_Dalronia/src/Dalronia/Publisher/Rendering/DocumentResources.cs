using System;
using System.IO;
using Dalronia.Configuration;
using Dalronia.Publisher.Paging;

namespace Dalronia.Publisher.Rendering {
	using PublisherContext = Dalronia.Publisher.DocumentPublisher;
	using FontCache = Dalronia.Fonts.Cache.FontCache;
	using FontFolder = Dalronia.Fonts.Cache.FontFolder;
	using FontResolver = Dalronia.Fonts.Cache.FontResolver;
	using PublisherFontSettings = Dalronia.Publisher.Configuration.PublisherFontSettings;
	/// <summary>
	/// The resources of one Document2: the resolver its sources are opened with, the fonts its text
	/// is built with (the system fonts, chosen by the document's font settings), and the sources it
	/// formats into pages through the stream formats its publisher knows.
	/// </summary>
	internal class DocumentResources : IDisposable {
		private readonly Document2 document;
		private readonly PublisherContext publisher;
		private readonly Dalronia.IO.ResourceResolver resolver;
		private FontCache fontCache;
		private FontResolver fonts;

		public DocumentResources(Document2 document, PublisherContext publisher) {
			this.document = document;
			this.publisher = publisher;
			resolver = new Dalronia.IO.ResourceResolver(false);
		}

		/// <summary>The resolver the document's own sources are opened with.</summary>
		public Dalronia.IO.ResourceResolver Resolver {
			get { return resolver; }
		}

		/// <summary>
		/// The font resolver text of this document is built with; made on first use over the system
		/// fonts and the font settings of the document's configuration.
		/// </summary>
		public FontResolver Fonts {
			get {
				if (fonts == null) {
					fontCache = new FontCache();
					fontCache.AddFolder(FontFolder.FromSystemFonts(resolver, fontCache));
					fonts = new FontResolver((PublisherFontSettings)document.Configuration[PageSetting.FontSettings], fontCache);
				}
				return fonts;
			}
		}

		/// <summary>
		/// Formats a source into pages with the stream format of the publisher that lists the
		/// source's extension.
		/// </summary>
		/// <exception cref="InvalidOperationException">No format of the publisher takes the source.</exception>
		public PageSet Append(Dalronia.IO.Resource source, IRenderContext context, Log log, BoundingBox bounds) {
			IStreamProcessor processor = source.HasExtension ? FindByExtension(source.Extension) : null;
			if (processor == null)
				throw new InvalidOperationException("Unknown input format.");
			return processor.Process(source, context, log, bounds);
		}

		/// <summary>
		/// As Append(source, context, log, bounds), but the extension of the file name picks the
		/// format first.
		/// </summary>
		public PageSet Append(Dalronia.IO.Resource source, string fileName, IRenderContext context, Log log, BoundingBox bounds) {
			IStreamProcessor processor = string.IsNullOrEmpty(fileName) ? null : FindByExtension(Path.GetExtension(fileName));
			if (processor == null)
				return Append(source, context, log, bounds);
			return processor.Process(source, context, log, bounds);
		}

		/// <summary>The extension is compared without its dot and without case.</summary>
		private IStreamProcessor FindByExtension(string extension) {
			extension = extension.TrimStart('.');
			foreach (INamed format in publisher.formatsByName.Values) {
				IStreamProcessor processor = format as IStreamProcessor;
				if (processor == null || processor.Extensions == null)
					continue;
				foreach (string item in processor.Extensions)
					if (string.Equals(item.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase))
						return processor;
			}
			return null;
		}

		/// <summary>Drops the font resolver and its cache; a later use of Fonts builds them again.</summary>
		public void Dispose() {
			fonts = null;
			fontCache = null;
		}
	}
}
