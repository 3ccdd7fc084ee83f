/*
 * Base predictor encoder. Encode and GetRowLength return -1 unless overridden, and -1 from
 * GetRowLength makes PredictorEncodeStream use fixed-size chunks.
 */
namespace Dalronia.Filters {
	internal class PredictorEncoder {
		private PredictorType predictorType;
		public PredictorEncoder(PredictorParameters parameters)
		{
			this.predictorType = parameters.Predictor;
		}
		public virtual int Encode(byte[] output, byte[] input, int length)
		{
			return -1;
		}
		public PredictorType GetPredictorType()
		{
			return this.predictorType;
		}
		public virtual int GetRowLength()
		{
			return -1;
		}
	}
}
