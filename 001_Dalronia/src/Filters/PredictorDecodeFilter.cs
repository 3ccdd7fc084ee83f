/*
 * Reads Flate-compressed data and undoes a predictor on it by chaining a DeflateDecompressStream
 * over the source with a PredictorDecodeStream on top. The predictor settings come either from a
 * PredictorParameters value or from a PDF DecodeParms dictionary. Read passes through to the
 * predictor stream and adds the bytes returned to Offset.
 */
using Dalronia.Pdf;
using Dalronia.Filters.Zip.Streams;
using System.IO;
namespace Dalronia.Filters
{
	/// <exclude />
	internal class PredictorDecodeFilter : DecoderBaseStream
	{
		private PredictorDecodeStream predictorStream;
		private Stream inflateStream;
		public override int Decode(byte[] buffer, int count)
		{
			return -1;
		}
		public PredictorDecodeFilter(Stream source, PredictorParameters parameters) : base(source)
		{
			this.inflateStream = new DeflateDecompressStream(source);
			this.predictorStream = new PredictorDecodeStream(this.inflateStream, parameters);
		}
		public PredictorDecodeFilter(Stream source, PdfDictionary decodeParms) : base(source)
		{
			// Without a dictionary or a key, the defaults are 8 bits per component, 1 color, 1
			// column and PredictorType.None.
			PredictorParameters parameters = default(PredictorParameters);
			parameters.BitsPerComponent = 8;
			parameters.Colors = 1;
			parameters.Predictor = PredictorType.None;
			parameters.Columns = 1;
			PdfObject value = null;
			if (decodeParms != null)
			{
				if ((value = decodeParms["Predictor"]) != null)
				{
					// The PDF number is truncated to int and cast to PredictorType;
					// PredictorDecodeStream throws for values it does not handle.
					parameters.Predictor = (PredictorType)(int)((PdfNumber2)value).Value;
				}
				if ((value = decodeParms["BitsPerComponent"]) != null)
				{
					parameters.BitsPerComponent = (int)((PdfNumber2)value).Value;
				}
				if ((value = decodeParms["Columns"]) != null)
				{
					parameters.Columns = (int)((PdfNumber2)value).Value;
				}
				if ((value = decodeParms["Colors"]) != null)
				{
					parameters.Colors = (int)((PdfNumber2)value).Value;
				}
			}
			this.inflateStream = new DeflateDecompressStream(source);
			this.predictorStream = new PredictorDecodeStream(this.inflateStream, parameters);
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = this.predictorStream.Read(buffer, offset, count);
			// Offset counts decoded bytes delivered, not compressed bytes read from the source.
			this.Offset += read;
			return read;
		}
	}
}
