using System.IO;

namespace Dalronia.Pdf
{
	/// <summary>
	/// What PdfSigner (the signature field, value and reference writers) needs of the writer
	/// beyond its own members.
	/// </summary>
	internal partial class PdfWriter
	{
		/// <summary>The output stream (the signer's PdfStream).</summary>
		public Stream OutputStream
		{
			get { return output; }
		}

		/// <summary>GetDeferred, with the entry suppressed or released.</summary>
		public DeferredWrite GetDeferred(object key, bool suppressed)
		{
			DeferredWrite entry = GetDeferred(key);
			entry.Suppressed = suppressed;
			return entry;
		}

		/// <summary>Drains Buffer into the output, so the output's position is the file offset.</summary>
		public void DrainBuffer()
		{
			Drain(buffer);
		}
	}
}
