namespace Dalronia.Core.Modes.Zip
{
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Reads the data of a gzip stream.
	/// </summary>
	internal class GZipDecompressStream : GZipStream
	{
		public GZipDecompressStream(Stream input) : base(input, CompressionMode.Decompress) { }
	}
}
