using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Document.XPS;
using Dalronia.Core;
using DocumentMerger = Dalronia.Drawing.Document.DocumentMerger;

namespace Dalronia {
    /// <summary>Provides construction of renderers for specified languages.</summary>
	internal sealed class DocumentFactory {
		private DocumentFactory() {
		}

        /// <summary>Creates a renderer instance for the specified language.</summary>
        /// <param name="language">Required language.</param>
        /// <param name="notifier">Notifier of events related to rendering.</param>
        /// <param name="config">Configuration record.</param>
        /// <param name="stats">Statistical record.</param>
        /// <returns>
        /// An instance of the <see cref="DocumentContext"/> class if language was recognized,
        /// <see langword="null"/> otherwise.
        /// </returns>
        public static DocumentContext CreateDocument(string language, ProgressTracker notifier, ConfigNode config, DocumentMerger stats) {
			// Matching is case-insensitive through lower-casing with the current culture; unknown
			// names return null, and a null name throws.
			switch (language.ToLower()) {
				case "pdf": 
					return new PdfDocumentWriter(notifier, config, stats);
				case "xps":
                    // The XPS writer gets its own font provider and no notifier of its own; the
                    // flags are passed as given.
                    return new XpsDocumentWriter(new Drawing.FontProvider(null, false, true, true, true, notifier, config), stats);
				case "ps":
                    return new Drawing.Document.PostScript.PostScriptDocument(notifier, config, stats);
					default: return null;
			}
		}

        /// <summary>Creates a renderer instance for the specified language. The statistical
        /// record is created by default.</summary>
		public static DocumentContext CreateDocument(string language, ProgressTracker notifier, ConfigNode config) {
			// Each call gets a fresh statistics record, so nothing is shared between documents.
			return CreateDocument(language, notifier, config, new DocumentMerger());
		}

        /// <summary>Creates a renderer instance for the specified language. Event's notifier,
        /// configuration record and statistical record are created by default.</summary>
        public static DocumentContext CreateDocument(string language) {
			// Default options come from the legacy Xml2Pdf options type.
			return CreateDocument(language, new ProgressTracker(), new Dalronia.Xml2PDF.Xml2PdfOptions(), new DocumentMerger());
		}
	}
}
