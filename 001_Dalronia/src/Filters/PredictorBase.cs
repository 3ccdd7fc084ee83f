/*
 * Turns hex-digit text into bytes, carrying an unpaired digit between Decode calls; the predictors
 * either return -1 or copy the source unchanged.
 */
namespace Dalronia.Filters {
	using System;
	using System.IO;

	/// <summary>
	/// ASCII hex decoder stream.
	/// </summary>
	internal class AsciiHexDecoder : DecoderBaseStream {
		public AsciiHexDecoder(System.IO.Stream stream) : base(stream) { }
		/// <summary>
		/// The pending high nibble
		/// </summary>
		private byte highNibble;
		/// <summary>
		/// Whether a high nibble is pending
		/// </summary>
		private bool hasHighNibble;
		public override int Decode(byte[] input, int length) {
			int inputPos = 0;
			// Sized at one byte per two input characters, rounded up, so 5 characters give 3
			// slots.
			OutputBuffer = new byte[(length + 1) / 2];
			int tout = 0;
			int c;
			for(int i = 0; i < length; i++) {
				c = (int)input[inputPos++];
				// A '>' ends decoding, and any later input is ignored.
				if(c == '>') break;
				if(c > '/' && c < ';') c -= '0';
				else if(c > '@' && c < 'G') c -= '7';
				else if(c > '`' && c < 'g') c -= 'W';
				else continue;
				if(hasHighNibble) {
					// The second digit fills the low half, so "4" then "1" yields 0x41.
					OutputBuffer[tout++] = ((byte)(highNibble | c));
					hasHighNibble = false;
				}
				else {
					highNibble = ((byte)(c << 4));
					hasHighNibble = true;
				}
			}
			return tout;
		}
	}
	internal class PredictorBase {
		public virtual int Predict(byte[] destination, byte[] source, int count) { return -1; }
		
		public PredictorBase(PredictorParameters parameters) {
		}
	}
	internal class NoPredictor : PredictorBase {
		public NoPredictor(PredictorParameters parameters) : base(parameters) {
		}
		public override int Predict(byte[] destination, byte[] source, int count) {
			// Copies all of source, not just count bytes, so destination must be at least as long
			// as source.
			source.CopyTo(destination, 0);
			return count;
		}
	}
}
