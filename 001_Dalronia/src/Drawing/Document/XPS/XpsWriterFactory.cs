using WriterContext = Dalronia.Drawing.FontProvider;
using WriterOptions = Dalronia.Drawing.Document.DocumentMerger;
namespace Dalronia.Drawing.Document.XPS
{
	/// <summary>
	/// Provides a document for XPS export.
	/// </summary>
	internal class XpsWriterFactory : Dalronia.Drawing.Document.Faces.IDocumentFactory
	{
		/// <summary>
		/// Creates a document object.
		/// </summary>
		public DocumentContext Create(Dalronia.Core.ProgressTracker progress, Dalronia.Core.ConfigNode config)
		{
			// Each XPS export uses a new document writer with default options.
			return new XpsDocumentWriter(new WriterContext(null, false, true, true, true, progress, config), new WriterOptions());
		}

		/// <summary>
		/// Configures export parameters; XPS export has none.
		/// </summary>
		public void Configure(Dalronia.Core.ConfigNode config, bool interactive, string target)
		{
		}

		/// <summary>
		/// Gets the export filter name.
		/// </summary>
		public string Name
		{
			get
			{
				return "XPS - XML Paper Specification";
			}
		}

		/// <summary>
		/// Gets file extensions for this export filter.
		/// </summary>
		public string[] Extensions
		{
			get
			{
				string[] result = new string[1];
				result[0] = ".xps";
				return result;
			}
		}
	}
}
