/*
 * Three object kinds, five rendering intents with None = 0, and the literal keywords of a PDF
 * file's structure, from the header to %%EOF.
 */
namespace Dalronia.PDF
{
	internal enum ObjectKind
	{
		/// <summary>Uncompressed content.</summary>
		Content,

		/// <summary>Uncompressed file.</summary>
		File,

		/// <summary>Image.</summary>
		Image,
	}

	public enum RenderingIntent
	{
		None,

		Perceptual,

		RelativeColorimetric,

		Saturation,

		AbsoluteColorimetric,
	}

	internal static class PdfTokens
	{
		public const string EofMarker = "%%EOF";

		public const string EndObjectToken = "endobj";

		public const string EndStreamToken = "endstream";

		public const string Padding = "          ";

		public const string Header = "%PDF-1.6";

		/// <summary>
		/// Holds only the generation number and keyword; the object number and a space go before
		/// it, as in 12 0 obj.
		/// </summary>
		public const string ObjectStartToken = "0 obj";

		public const string ReferenceToken = " 0 R ";

		public const string StartXrefToken = "startxref";

		public const string StreamToken = "stream";

		public const string TrailerToken = "trailer";

		public const string XrefToken = "xref";
	}
}
