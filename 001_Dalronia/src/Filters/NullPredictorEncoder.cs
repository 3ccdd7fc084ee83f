/*
 * Passes data through unchanged, as the no-predictor case of PredictorEncoder.
 */
using System;
namespace Dalronia.Filters {
	// No predictor
	internal class NullPredictorEncoder : PredictorEncoder {
		public NullPredictorEncoder(PredictorParameters parameters) : base(parameters)
		{
		}
		public override int Encode(byte[] output, byte[] input, int count)
		{
			// Copies the whole input array rather than just count bytes, so output must be at
			// least input.Length long.
			input.CopyTo(output, 0);
			return count;
		}
	}
}
