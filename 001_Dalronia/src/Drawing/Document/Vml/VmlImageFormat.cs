/*
 * Registers VML as a document format that recognises VML sources and builds preview images from
 * them. CanRead decides by MIME type, file extension or root XML name, depending on the source
 * kind. CreateThumbnail parses the stream with one shared parser, applies styles with one shared
 * resolver, and wraps the result in a VmlImage. Both objects live as long as the format object, so
 * they are reused across calls.
 */
using DocumentBase = Dalronia.Drawing.Document.DocumentContext;
using System;
using System.IO;
using System.Collections;
using Dalronia.Xml;
using Dalronia.XML;

namespace Dalronia.Drawing.Document.Vml {
internal class VmlImageFormat : Dalronia.Drawing.Document.Faces.IDocumentFormat {
		private Hashtable mimeTypes = new Hashtable();
		private string[] extensions = new string[] {".vml"};
		private Dalronia.XML.Shapes.VmlParser parser = new Dalronia.XML.Shapes.VmlParser();
		private Dalronia.XML.Css.StyleResolver styleResolver = new Dalronia.XML.Css.StyleResolver(null, null, new Dalronia.XML.Css.SelectorParser(new Dalronia.XML.Css.StyleSheetLoader()));

		public VmlImageFormat()
		 {
			// The parser is loaded here, before CreateThumbnail ever parses with it.
			parser.Load();
		}
		public string Name {
			get {
				return "VML";
			}
		}
		public string[] Extensions {
			get {
				return extensions;
			}
		}

		public void Configure(Dalronia.Core.ConfigNode config, bool overwrite, string name)
		 {
		 }

		public bool CanRead(Dalronia.Core.Source source, Dalronia.Drawing.Document.Faces.SourceKind kind, Dalronia.Core.ProgressTracker progress)
		 {
			bool result = false;
			switch (kind) {
				case Dalronia.Drawing.Document.Faces.SourceKind.Unknown:
					// For an unknown kind, a MIME type equal to a key or starting with one is
					// accepted; otherwise only file sources are checked, by extension.
					string mimeType = source.MimeType;
					if (mimeType != null) {
						if (mimeTypes.ContainsKey(mimeType)) {
							return true;
						} else {
							foreach (string known in mimeTypes.Keys) {
								if (mimeType.StartsWith(known)) {
									return true;
								}	
							}
						}
					}
					if (!(source is Dalronia.Core.Source.FileSource)) {
						return false;
					} else {
						// FileInfo.Extension keeps the dot, so a file named Shape.VML yields .VML,
						// which lower-cases to .vml and matches.
						string extension = new FileInfo(((Dalronia.Core.Source.FileSource) source).FileName).Extension;
						foreach (string known in extensions) {
							if (known.ToLower().Equals(extension.ToLower())) {
								return true;
							}
						}
					}
					break;
				case Dalronia.Drawing.Document.Faces.SourceKind.Xml:
					try {
						source.Resolve(new Dalronia.Xml.SvgXmlResolver(), new System.Security.Policy.Evidence(), progress);
						// Any one of the v prefix, the VML namespace URI or a root local name of
						// group is enough; an exception while resolving counts as not readable.
						if ("v".Equals(source.Prefix) || "urn:schemas-microsoft-com:vml".Equals(source.NamespaceURI) || "group".Equals(source.LocalName)) {
							result = true;
						}
					}
					catch {
						result = false;
					}
					break;
				// Every other source kind is accepted without looking at the source.
				default:
					result = true;
					break;
			}
			return result;
		}
		public bool SupportsStreaming {
			get {
				return false;
			}
		}
		public IDocumentNode Load2(Dalronia.Core.Source source, DocumentBase context, Dalronia.Core.ProgressTracker progress, Dalronia.Core.ConfigNode config, Dalronia.Drawing.Document.Faces.PageOutput output)
		 {
			throw new Exception("The method or operation is not implemented.");
		}
		public bool SupportsPreview {
			get {
				return true;
			}
		}
		public Image CreateThumbnail(Dalronia.Core.Source source, DocumentBase context)
		 {
			// Any failure, including a parsed element with no owner, returns null instead of
			// throwing.
			try {
				ElementInfo root = parser.Parse(source.OpenStream(context.Tracker));
				// The shared resolver is reset with a new empty rule collection and the VML style
				// schema before each apply.
				styleResolver.Reset(new Dalronia.XML.Css.RuleCollection(), Dalronia.XML.Shapes.VmlSchema.Style);
				styleResolver.Apply(root);

				if (root.Owner == null) {
					throw new System.Exception ("Vml root is empty.");
				} else {
					return new VmlImage(root, context, source);
				}
			}
			catch {
				return null;
			}
		}
		public IDictionary Metadata {
			get {
				return null;
			}
		}
	}
}
