namespace Dalronia.Dom.Nodes
{
	using System;
	using System.Collections;
	using System.IO;
	using Dalronia.Filters;
	using PdfDictionary = Dalronia.Pdf.PdfDictionary;

	/// <summary>
	/// The stream filters the nodes decode with: a table from the filter names of a stream's
	/// Filter entry (full and abbreviated) to the decoder of Dalronia.Filters that reads the
	/// encoded data with the filter's DecodeParms. The document writers fill it (Init) before
	/// they build or read PDF objects; a stream whose filter has no decoder here cannot be
	/// decoded.
	/// </summary>
	internal class NodeRegistry
	{
		internal delegate Stream DecoderFactory(Stream encoded, PdfDictionary parameters);

		private static Hashtable decoders;

		private NodeRegistry() { }

		/// <summary>
		/// Registers the decoders of the standard PDF filters; a second call changes nothing.
		/// </summary>
		public static void Init()
		{
			lock (typeof(NodeRegistry))
			{
				if (decoders != null)
					return;
				Hashtable table = new Hashtable();
				Register(table, new DecoderFactory(Flate), "FlateDecode", "Fl");
				Register(table, new DecoderFactory(Lzw), "LZWDecode", "LZW");
				Register(table, new DecoderFactory(AsciiHex), "ASCIIHexDecode", "AHx");
				Register(table, new DecoderFactory(Ascii85), "ASCII85Decode", "A85");
				Register(table, new DecoderFactory(RunLength), "RunLengthDecode", "RL");
				Register(table, new DecoderFactory(CcittFax), "CCITTFaxDecode", "CCF");
				Register(table, new DecoderFactory(Dct), "DCTDecode", "DCT");
				Register(table, new DecoderFactory(Jbig2), "JBIG2Decode");
				Register(table, new DecoderFactory(Jpx), "JPXDecode");
				decoders = table;
			}
		}

		private static void Register(Hashtable table, DecoderFactory decoder, params string[] names)
		{
			foreach (string name in names)
				table[name] = decoder;
		}

		/// <summary>
		/// The decoder of the filter name, or null when none is registered (or Init has not run).
		/// </summary>
		internal static DecoderFactory GetDecoder(string name)
		{
			Hashtable table = decoders;
			return table == null ? null : table[name] as DecoderFactory;
		}

		private static Stream Flate(Stream encoded, PdfDictionary parameters)
		{
			return new PredictorDecodeFilter(encoded, parameters);
		}

		private static Stream Lzw(Stream encoded, PdfDictionary parameters)
		{
			return new LzwPredictorFilter(encoded, parameters);
		}

		private static Stream AsciiHex(Stream encoded, PdfDictionary parameters)
		{
			return new AsciiHexDecoder(encoded);
		}

		private static Stream Ascii85(Stream encoded, PdfDictionary parameters)
		{
			return new Ascii85Decoder(encoded);
		}

		private static Stream RunLength(Stream encoded, PdfDictionary parameters)
		{
			return new RunLengthDecodeFilter(encoded);
		}

		private static Stream CcittFax(Stream encoded, PdfDictionary parameters)
		{
			return new CcittFaxDecoder(encoded, parameters);
		}

		private static Stream Dct(Stream encoded, PdfDictionary parameters)
		{
			return new DctDecoder(encoded, parameters);
		}

		private static Stream Jbig2(Stream encoded, PdfDictionary parameters)
		{
			return new Jbig2DecodeFilter(encoded, parameters);
		}

		private static Stream Jpx(Stream encoded, PdfDictionary parameters)
		{
			return new JpxDecodeFilter(encoded, parameters);
		}
	}

	/// <summary>
	/// The name the PostScript writer registers the stream filters by (see NodeRegistry).
	/// </summary>
	internal class NodeTypes
	{
		private NodeTypes() { }

		public static void Init()
		{
			NodeRegistry.Init();
		}
	}
}
