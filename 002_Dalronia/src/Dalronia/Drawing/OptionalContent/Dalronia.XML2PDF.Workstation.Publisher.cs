namespace Dalronia.Publisher
{
	internal enum OutputFormat
	{
		/// <summary>Acrobat Portable Document Format media-format.</summary>
		PDF,

		/// <summary>Source document instance (XML, XAML, etc.) will be outputted.</summary>
		Source,

		/// <summary>Text file.</summary>
		Text,

		/// <summary>Plain HTML.</summary>
		Html,

		/// <summary>SVG-as-image.</summary>
		Svg,

		Image,

		/// <summary>
		/// This format is used Xml2PDF 2007 application.
		/// </summary>
		[System.Obsolete("This element is obsolete. Only for compatibility with Xml2PDF 2007")]
		Xml2Pdf2007,

		/// <summary>Windows HTML Help source.</summary>
		HtmlHelp = 8,

		/// <summary>PHP Hypertext Preprocessor source.</summary>
		Php,

		/// <summary>Java Server Pages source.</summary>
		Jsp,

		/// <summary>Active Server Pages source.</summary>
		Asp,

		/// <summary>Fuji XEROX Document Handling format.</summary>
		DocuWorks,

		PostScript,
	}

	internal enum LegacyFormat
	{
		[System.Obsolete("XSLT sources are obsolete. Use APSource.ApplyXSLT methods instead.")]
		Xslt = 0,

		Pdf = 1,

		Html = 2,

		Text = 3,

		Xml = 4,

		Image = 6,

		/// <summary>
		/// Xaml is 5 and Image is 6 even though Image is declared first; persisted or exchanged
		/// numbers depend on these explicit values, not on the order of the lines.
		/// </summary>
		Xaml = 5,

		Gdi = 7,

		Compressed = 8,

		Bmp = 9,

		Png = 10,

		Svg = 11,

		MHT = 12,

		Unknown = 13,
	}

	internal interface ITextLookup
	{
		string LookupText(int id);
	}

	internal interface IResourceLocator
	{
		bool TryGetNames(string path, out string[] names);

		bool TryOpenStream(string name, out System.IO.Stream stream);
	}

	internal enum EngineState
	{
		/// <summary>Instance created but not initialized.</summary>
		Created = 0,

		/// <summary>Instance is loading.</summary>
		Loading = 1,

		/// <summary>Instance is ready for use.</summary>
		Ready = 2,

		/// <summary>Instance is destroying.</summary>
		Destroying = 3,

		/// <summary>Instance is still alive but shouldn't be used.</summary>
		Stale = 4,

		/// <summary>Instance completely shuted down and has to be released.</summary>
		Disposed = 5,
	}

	internal static class EngineMessages
	{
		public const string LoadingMessage = "APEngine loading";

		public const string UnloadingMessage = "APEngine unloading";
	}
}
