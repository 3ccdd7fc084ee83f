using System.IO;
using System.IO.Compression;

namespace Dalronia.Compression.GZip
{
	/// <summary>
	/// Reads a gzip stream (the .svgz reader unpacks through it). IsStreamOwner says whether
	/// closing this stream closes the compressed input too; it may be set after construction.
	/// </summary>
	internal class GZipInputStream : GZipStream
	{
		private readonly Stream input;

		public GZipInputStream(Stream input)
			: base(input, CompressionMode.Decompress, true)
		{
			this.input = input;
			IsStreamOwner = true;
		}

		public bool IsStreamOwner { get; set; }

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && IsStreamOwner)
				input.Dispose();
		}
	}
}
