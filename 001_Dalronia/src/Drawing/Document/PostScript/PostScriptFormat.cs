using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.PostScript
{
	/// <summary>
	/// Factory registered for the PostScript output format; each call to Create builds a fresh
	/// document with its own document merger.
	/// </summary>
	internal class PostScriptFormat : IDocumentFactory {
		public DocumentContext Create(ProgressTracker progress, ConfigNode config) {
			return new PostScriptDocument(progress, config, new DocumentMerger());
		}

		/// <summary>
		/// Intentionally empty: this format takes no configuration options.
		/// </summary>
		public void Configure(ConfigNode config, bool flag, string argument) {
		}

		public string Name { get { return "PS - Post Script Format"; } }

		public string[] Extensions { get { return new string[] { ".ps" }; } }
	}
}
