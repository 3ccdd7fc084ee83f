/*
 * Chains two decoders: source feeds an LzwDecodeFilter, whose output feeds a
 * PredictorDecodeStream. Read takes bytes from the predictor stage and adds them to Offset. The
 * dictionary constructor turns the EarlyChange, Predictor, BitsPerComponent, Columns and Colors
 * entries into these settings. It starts from 8 bits per component, 1 color, 1 column, no
 * predictor and early change on.
 */
namespace Dalronia.Filters
{
	internal class LzwPredictorFilter : DecoderBaseStream
	{
		private PredictorDecodeStream predictorStream;

		private LzwDecodeFilter lzwStream;

		public override int Decode(byte[] buffer, int count) 
		{
			return -1;
		}
		
		public LzwPredictorFilter(System.IO.Stream source, PredictorParameters parameters, bool  earlyChange):base(source)
		{
			
			this.lzwStream = new LzwDecodeFilter(source, earlyChange);

			predictorStream = new PredictorDecodeStream(this.lzwStream, parameters);
		}

		public LzwPredictorFilter(System.IO.Stream source, Dalronia.Pdf.PdfDictionary decodeParms): base(source)
		{
			bool                earlyChange = true;
			Dalronia.Pdf.PdfObject value     = null;
			PredictorParameters	    parameters = new PredictorParameters();

			parameters.BitsPerComponent = 8;
			parameters.Colors   = 1;
			parameters.Predictor = PredictorType.None;
			parameters.Columns  = 1;

			if(decodeParms != null)
			{
				if((value = decodeParms["EarlyChange"]) != null)
				{
					// EarlyChange may be a number, where any nonzero value means true, or a
					// boolean; any other type makes the cast throw.
					earlyChange = value is Dalronia.Pdf.PdfNumber2 ? ((Dalronia.Pdf.PdfNumber2) value).Value != 0 : ((Dalronia.Pdf.PdfBoolean) value).Value;
				}

				if((value = decodeParms["Predictor"]) != null)
				{
					// The number is truncated to int and cast straight to PredictorType. The other
					// entries below must also be PdfNumber2 values or their casts throw.
					parameters.Predictor = (PredictorType)(int)((Dalronia.Pdf.PdfNumber2)value).Value;
				}

				if((value = decodeParms["BitsPerComponent"]) != null)
				{
					parameters.BitsPerComponent = (int)((Dalronia.Pdf.PdfNumber2)value).Value;
				}

				if((value = decodeParms["Columns"]) != null)
				{
					parameters.Columns = (int)((Dalronia.Pdf.PdfNumber2)value).Value;
				}

				if((value = decodeParms["Colors"]) != null)
				{
					parameters.Colors   = (int)((Dalronia.Pdf.PdfNumber2)value).Value;
				}
			}

			lzwStream = new LzwDecodeFilter(source, earlyChange);
			
			predictorStream = new PredictorDecodeStream(this.lzwStream, parameters);
		}

		#region Stream Overrides
		public override int Read(byte[] buffer, int offset, int count) 
		{
			int read = predictorStream.Read(buffer, offset, count);
			// Offset counts bytes delivered after prediction, not the compressed bytes taken from
			// source.
			Offset += read;
			return read;
		}
		#endregion
	}
}
