// Stand-in for the binary Word (.doc) converter that Word2003DocHandler calls, which stands in no source file
// (its gen-A twin Word2003DocPublisher calls Charting.Doc.Binary.DocReader.DocConverter, which stands nowhere either), and
// no binary Word reader is built. This stand-in converts nothing: it throws WordDocWriteException, so the handler returns
// null as its catch says and the append fails as an unsupported format (PublishDocument's retry as Office 2003 XML waits
// for a WordDocWriteException, which the handler's catch keeps).
using System.Collections.Generic;
using System.IO;
using Dalronia.Publisher;

namespace Dalronia.Formatting.Presets
{
	internal static class ConvertHelper
	{
		/// <summary>
		/// Would fill parts with the named OPC part streams of the binary document; the reader is not available.
		/// </summary>
		public static void Convert(Stream source, ref List<KeyValuePair<string, Stream>> parts)
		{
			throw new WordDocWriteException("The binary Word (.doc) reader is not available.");
		}
	}
}
