using System;
using System.IO;
using Dalronia.Filters;
using Dalronia.Filters.n0261.n0757;

namespace Dalronia.Pdf
{
	/// <summary>
	/// Decodes the data of a stream object by the filters its dictionary names (Filter, with the
	/// parameters of DecodeParms), in the order named, through the stream filters of
	/// Dalronia.Filters: FlateDecode and LZWDecode (with their PNG and TIFF predictors),
	/// ASCII85Decode, ASCIIHexDecode and RunLengthDecode.
	/// </summary>
	internal static class StreamDecoding
	{
		/// <summary>
		/// The decoded data of the stream.
		/// </summary>
		public static Stream GetDecodedStream(this PdfStream stream)
		{
			return Decode(stream.GetEncodedStream(), stream.Dictionary["Filter", true], stream.Dictionary["DecodeParms", true]);
		}

		/// <summary>
		/// The data decoded by the filters (a name or an array of names; null for none) with their
		/// parameters (a dictionary, or an array with one entry a filter).
		/// </summary>
		public static Stream Decode(Stream encoded, PdfObject filter, PdfObject parameters)
		{
			filter = filter == null ? null : filter.Direct;
			parameters = parameters == null ? null : parameters.Direct;
			if (filter is PdfName)
				return Decode(encoded, ((PdfName)filter).Value, parameters as PdfDictionary);
			PdfArray names = filter as PdfArray;
			if (names == null)
				return encoded;
			PdfArray list = parameters as PdfArray;
			for (int i = 0; i < names.Count; i++)
			{
				PdfName name = names[i, true] as PdfName;
				if (name == null)
					throw new PdfException("A stream filter is no name.");
				PdfDictionary parameter = list != null && i < list.Count ? list[i, true] as PdfDictionary : (list == null ? parameters as PdfDictionary : null);
				encoded = Decode(encoded, name.Value, parameter);
			}
			return encoded;
		}

		private static Stream Decode(Stream encoded, string name, PdfDictionary parameters)
		{
			switch (name)
			{
				case "FlateDecode":
				case "Fl":
					if (HasPredictor(parameters))
						return new PredictorDecodeFilter(encoded, parameters);
					return new DeflateDecompressStream(encoded);
				case "LZWDecode":
				case "LZW":
					if (parameters != null)
						return new LzwPredictorFilter(encoded, parameters);
					return new LzwDecodeFilter(encoded, true);
				case "ASCII85Decode":
				case "A85":
					return new Ascii85Decoder(encoded);
				case "ASCIIHexDecode":
				case "AHx":
					return new AsciiHexDecoder(encoded);
				case "RunLengthDecode":
				case "RL":
					return new RunLengthDecodeFilter(encoded);
			}
			throw new NotSupportedException("The " + name + " filter is not decoded.");
		}

		private static bool HasPredictor(PdfDictionary parameters)
		{
			PdfNumber predictor = parameters == null ? null : parameters["Predictor", true] as PdfNumber;
			return predictor != null && predictor.AsInt > 1;
		}
	}
}
