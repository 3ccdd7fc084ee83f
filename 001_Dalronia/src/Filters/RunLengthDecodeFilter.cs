/*
 * Decodes run-length data in chunks of up to 524288 bytes. Each Decode call reads headers and data
 * from InputBuffer, refilling it through FillInputBuffer, and writes the expanded bytes into one
 * chunk that becomes OutputBuffer. A run cut off by a full chunk is saved in currentMode,
 * runRemaining and repeatByte and resumed on the next call. Reaching the end of input leaves
 * currentMode at Compression.Lzw, so later calls return 0.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace Dalronia.Filters
{
	/// <summary>
	/// Run-length decode filter 
	/// </summary>
	internal class RunLengthDecodeFilter : DecoderBaseStream 
	{	
		/// <summary>
		/// Size of a single decoded output chunk
		/// </summary>
		private const int BufferSize = 524288;

		/// <summary>
		/// Run-length end-of-data marker
		/// </summary>
		private const byte EndOfDataMarker = 128;

		/// <summary>
		/// Compression.None marks a literal copy run, Compression.Deflate a repeat run, and
		/// Compression.Lzw that input is exhausted.
		/// </summary>
		private Compression currentMode;

		private int		runRemaining;

		private byte	repeatByte;

		
		/// <summary>
		/// Count of unread bytes in InputBuffer starting at ReadLimit. It is kept across calls and
		/// starts at 0, so the first call refills.
		/// </summary>
		private int		inputAvailable;

		public RunLengthDecodeFilter(System.IO.Stream source): base(source, true) 
		{	
			currentMode = Compression.None;
			runRemaining = 0;
			repeatByte = 0;
		}


		private void BuildOutputBuffer(ArrayList chunks, int length)
		{
			// Sized in whole chunks plus one; for example, a total of 524288 bytes gives 1048576.
			OutputBuffer = new byte[(length / BufferSize + 1) * BufferSize];

			for(int i = 0; i < chunks.Count; i ++)
			{
				byte[] chunk = (byte[]) chunks[i];
				chunk.CopyTo(OutputBuffer,BufferSize * i);
				if(i * BufferSize > length)
				{
					break;
				}
			}
		}


		private unsafe void FillBytes(ref byte[] buffer, int start, byte value, int count) 
		{
			fixed(byte * dest = &buffer[start])
			{
				byte * target = dest;
				{
					while(count-- != 0) *target++ = value;
				}
			}
		}

		private unsafe void CopyBytes(ref byte[] dest, int destStart, byte[] source, int sourceStart, int count) 
		{
			fixed(byte * destination = &dest[destStart])
			{
				byte * target = destination;
				fixed(byte * sourcePointer = &source[sourceStart])
				{
					byte * origin = sourcePointer;
					{
						while (count-- != 0) *target++ = *origin++;
					}
				}
			}
		}

		#region Stream Overrides
		/// <summary>
		/// Decodes the next chunk of run-length encoded data
		/// </summary>
		public override int Decode(int count) 
		{
			ArrayList chunks = new ArrayList();	
			byte[] chunk = new byte[BufferSize];
			int written   = 0;
			int run       = runRemaining;
			Compression mode = currentMode;
			// Set before decoding so every end-of-data return leaves the filter finished; only a
			// full chunk restores the saved state.
			currentMode = Compression.Lzw;

			int total     = 0;
			int remaining = BufferSize;

			while(mode == Compression.None || mode == Compression.Deflate)
			{
				while(run != 0)
				{
					// Each step is bounded both by the run and by the space left in the chunk.
					int step = remaining;
					if(step > run)
						step = run;

					if(mode != Compression.None)
					{
						FillBytes(ref chunk, written, repeatByte, step);
						written += step;
					}
					else
					{
						int copied = 0;
						while(copied < step)
						{
							// A literal run may span several refills of InputBuffer.
							if(inputAvailable == 0)
							{
								inputAvailable = FillInputBuffer();
								if(inputAvailable == 0)
								{
									// end of data
									chunks.Add(chunk);
									BuildOutputBuffer(chunks, total);
									return total;
								}
							}

							int part = step - copied;
							if(part > inputAvailable)
								part = inputAvailable;

							CopyBytes(ref chunk, written, InputBuffer, ReadLimit, part);

							written += part;
							inputAvailable -= part;
							ReadLimit += part;
							copied += part;
						}	
					}

					run -= step;
					remaining -= step;
					total += step;

					// A full chunk returns BufferSize bytes and saves the unfinished run for the
					// next call.
					if(remaining == 0)
					{
						currentMode = mode;
						runRemaining = run;

						chunks.Add(chunk);
						BuildOutputBuffer(chunks, total);
						return total;
					}
				}

				if(inputAvailable != 0)
				{
					byte header = InputBuffer[ReadLimit ++];
					inputAvailable --;
					// Header 5 copies the next 6 bytes; header 254 repeats the next byte 257 - 254
					// = 3 times.
					if (header < 128)
					{
						// copy (l+1) bytes from input to output
						run = header + 1;
						mode = Compression.None;
					}
					else if(header > 128)
					{
						// The repeat byte may lie in the next refill, so input is refilled before
						// it is read.
						if(inputAvailable == 0)
						{
							inputAvailable = FillInputBuffer();
							if(inputAvailable == 0)
							{
								// end of data
								chunks.Add(chunk);
								BuildOutputBuffer(chunks, total);
								return total;
							}
						}
						repeatByte = InputBuffer[ReadLimit ++];
						inputAvailable --;
						// repeat next byte (257-l) times
						run  = 257 - header;
						mode = Compression.Deflate;
					}
				}
				else
				{
					inputAvailable = FillInputBuffer();
					if(inputAvailable == 0)
					{
						// end of data
						chunks.Add(chunk);
						BuildOutputBuffer(chunks, total);
						return total;
					}
				}
			}

			// Reached only when the loop never ran, that is when currentMode was already
			// Compression.Lzw, so it returns 0 with an empty chunk.
			currentMode = mode;
			runRemaining = run;

			chunks.Add(chunk);
			BuildOutputBuffer(chunks, total);
			return total;
		}
		#endregion
	}
}
