using System.IO;
using Dalronia.Dom.Nodes;

namespace Dalronia.Pdf
{
	/// <summary>
	/// The decoded data of a stream object: decoded by the filters its dictionary names (Filter,
	/// with DecodeParms), through the decoders of Dalronia.Filters that NodeRegistry registers.
	/// </summary>
	internal static class StreamDecoding
	{
		public static Stream GetDecodedStream(this PdfStream stream)
		{
			NodeRegistry.Init();
			return stream.Decode();
		}
	}
}
