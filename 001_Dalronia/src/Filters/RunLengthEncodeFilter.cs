/*
 * Run-length encodes bytes as they are written. It keeps either a literal block or a repeat count
 * until the pattern changes or reaches 128 bytes, then emits it with WriteBlock. Flush writes any
 * pending block followed by the byte 128, so each Flush call adds one such byte.
 */
using System.IO;
using System.Resources;

namespace Dalronia.Filters
{
	internal class RunLengthEncodeFilter: EncoderBaseStream
	{
		/// <summary>
		/// Current RLE encoder state
		/// </summary>
		private Precision state;
		
		/// <summary>
		/// The actual length of the sequence or the data
		/// </summary>
		private int length;
		

		/// <summary>
		/// A byte buffer holding the next maximum 128 bytes, that 
		/// will fit a single block.
		/// </summary>
		private byte[] literalBuffer;

		/// <summary>
		/// The value of the byte in a repeated byte sequence.
		/// </summary>
		private byte repeatedByte;

		public RunLengthEncodeFilter(System.IO.Stream output) : base(output) 
		{
			this.state = Precision.Low;
			this.length = 0;
			this.literalBuffer = new byte[128];
		}

		#region Stream Method Overrides
		public override void Write(byte[] buffer, int offset, int count) 
		{
			for (int i = 0; i < count; ++i) 
			{
				// Precision.Low means nothing is pending, Medium that literalBuffer holds length
				// bytes, and High that repeatedByte has been seen length times.
				switch (state) 
				{
					case Precision.Low:
						state = Precision.Medium;
						length = 1;
						literalBuffer[0] = buffer[offset + i];
						break;
					case Precision.Medium:
						if (buffer[offset + i] != literalBuffer[length - 1]) 
						{
							literalBuffer[length++] = buffer[offset + i];
						}
						else 
						{
							// A byte equal to the last literal turns that pair into a repeat of 2,
							// and the earlier literals are written first. For example, A B B gives
							// a literal block holding A, then a repeat of B twice.
							length--;
							if (length != 0) 
								WriteBlock();
							state = Precision.High;
							repeatedByte = buffer[offset + i];
							length = 2;
						}
						break;
					case Precision.High:
						if (buffer[offset + i] == repeatedByte) 
						{
							length++;
						}
						else 
						{
							WriteBlock();
							state = Precision.Medium;
							length = 1;
							literalBuffer[0] = buffer[offset + i];
						}
						break;
				}
				// 128 is the largest block either header can describe, so the block is emitted at
				// once.
				if (length == 128)
					WriteBlock();
			}
		}

		public override void Flush() 
		{
			WriteBlock();
			OutputStream.WriteByte(128);
			OutputStream.Flush();
		}
		#endregion

		private void WriteBlock() 
		{
			switch (state) 
			{
				case Precision.Medium:
					OutputStream.WriteByte((byte)(length - 1));
					OutputStream.Write(literalBuffer, 0, length);
					break;
				case Precision.High:
					// The repeat header is 257 - length, so 2 copies give 255 and 128 copies give
					// 129.
					OutputStream.WriteByte((byte)(257 - length));
					OutputStream.WriteByte(repeatedByte);
					break;
			}

			state = Precision.Low;
			length = 0;
		}

		public override int Encode(byte[] buffer, int offset, int count) 
		{
			return -1;
		}
	}
}
