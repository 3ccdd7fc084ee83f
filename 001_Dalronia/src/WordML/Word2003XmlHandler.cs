namespace Dalronia.WordML {
    using System;
    using System.IO;
    using System.Collections;
    using Dalronia.Drawing.Document.Faces;
    using Dalronia.Drawing.Document;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Core;

	/// <summary>
	/// Document format handler for Word 2003 XML documents.
	/// </summary>
	internal class	Word2003XmlHandler : IDocumentFormat {
		private Hashtable formats;
		private string[] extensions = { ".xml" };

		public Word2003XmlHandler() {
			formats = new Hashtable();
			formats["xml/word-ml"] = true;
		}

		///<summary>
		/// Specify unique format name for presentation to the user.
		///</summary>
		public string Name {
			get { return "Word2003Xml"; }
		}

		/// <summary>
		/// Defines a list of file extentions for documents, supported by processor.
		/// </summary>
		public string[] Extensions {
			get { return extensions; }
		}

		/// <summary>
		/// Setup processor with config settings and base path.
		/// </summary>
		/// <param name="config"></param>
		/// <param name="useNamePath">Path from name will be used, otherwise sheets located in config folder.</param>
		/// <param name="sheetPath">Path to sheet folder.</param>
		public void Configure(ConfigNode config, bool useNamePath, string sheetPath) {}

		/// <summary>
		/// Checks, can processor process this document
		/// </summary>
		/// <param name="source">xml-document source.</param>
		/// <param name="kind">kind of the source.</param>
		/// <param name="progress">Progress tracker.</param>
		public bool CanRead(Source source, SourceKind kind, ProgressTracker progress) {
			if(kind == SourceKind.Xml) {
				try {
					// The header is read with a resolver that blocks DTDs, so recognising the
					// format does not fetch external content.
					source.ReadHeader(new DtdBlockingResolver(), new System.Security.Policy.Evidence(), new ProgressTracker());
					// Any one of the three tests is enough: the "w" prefix, the WordML 2003
					// namespace, or a "wordDocument" root, so other XML using the prefix "w" is
					// also accepted.
					if("w".Equals(source.RootPrefix) || "http://schemas.microsoft.com/office/word/2003/wordml".Equals(source.NamespaceURI) ||  "wordDocument".Equals(source.RootLocalName)) {
						return true;
					}
				} catch {
					return false;
				}
			}
			return false;
		}

        public bool SupportsStreaming {
            get { return true; }
        }


		/// <summary>
		/// Process document
		/// </summary>
		/// <param name="source">Document source.</param>
		/// <param name="context">Document context.</param>
		/// <param name="progress">Progress tracker.</param>
		/// <param name="config">Configuration to get settings.</param>
		/// <param name="output">Page output.</param>
		public IDocumentNode Load2(Source source, DocumentContext context, ProgressTracker progress, ConfigNode config, PageOutput output) {
            WordBootstrap.Init();
			// The "word" child must be a WordOptions; otherwise the cast yields null and the next
			// line throws.
			WordOptions wordMLcfg = config.GetChild("word") as WordOptions;
			// Only the last URI segment, the file name, is recorded as the source name.
			wordMLcfg.sourceName = source.Uri.Segments[source.Uri.Segments.Length - 1];
			WordMLConverter converter = new WordMLConverter();
			Stream FO = converter.ConvertToStream(source.OpenStream(progress), wordMLcfg, progress);
			FO.Position = 0;
			// The source is replaced by the in-memory FO stream, so the renderer reads FO and not
			// the original XML.
			source = new Source.StreamSource(FO, true, source, null);
            return new FoDocumentRenderer(source, context, output);
		}

        public bool SupportsPreview {get { return false; }}

        public Image CreateThumbnail(Source source, DocumentContext context) {
			throw new NotSupportedException();
		}

		public IDictionary Metadata {
			get { return null; }
		}
	}
}
