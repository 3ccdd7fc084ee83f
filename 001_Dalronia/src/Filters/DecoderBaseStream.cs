/*
 * Supplies the filters' stream bases plus ASCII85, ASCII-hex and native CCITT coding.
 * DecoderBaseStream turns a decode step into a forward-only readable stream. In block mode Read
 * refills OutputBuffer by calling Decode(length), where the subclass pulls its own input.
 * Otherwise Read loads raw bytes into InputBuffer and passes them to Decode(buffer, length), then
 * copies out what the caller asked for. EncoderBaseStream is the write side: Write calls Encode,
 * which leaves its result in OutputBuffer, and sends that many bytes to OutputStream.
 */
namespace Dalronia.Filters {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using Pdf;

	internal abstract class DecoderBaseStream : Stream {
		/// <summary>
		/// True makes Read call Decode(int); false makes it read raw input and call Decode(byte[],
		/// int).
		/// </summary>
		public bool ReadsInBlocks;
		public override bool CanRead { get { return true; } }
		public override bool CanWrite { get { return false; } }
		/// <summary>
		/// Seeking works only forwards, by reading and discarding decoded bytes.
		/// </summary>
		public override bool CanSeek { get { return true; } }
		// Not supported:
		public override void Flush() { throw new Exception("Flush() is not supported on DecoderBaseStream"); }

		public override long Position {
			get { return Offset; }
			set {
				// Example: going from Offset 0 to 10000 reads 4096, 4096 and 1808 bytes; running
				// out of data first throws IOException.
				if(value < Offset)
					throw new Exception("Backwards seeking is not supported on Decoder Streams");
				long delta = value - Offset;
				while(delta > 0) {
					int count = Read(SkipBuffer, 0, (int)(delta > 4096 ? 4096 : delta));
					if(count == 0) throw new IOException("Seek out of range");
					delta -= count;
				}
				// Read has already advanced Offset by each chunk; this sets it to the target
				// explicitly.
				Offset = value;
			}
		}
		/// <summary>
		/// Only a discard target for forward seeks; its contents are never looked at.
		/// </summary>
		private static byte[] SkipBuffer = new byte[4096];
		public override long Seek(long offset, SeekOrigin origin) {
			long newpos = 0;
			switch(origin) {
				case SeekOrigin.Begin:
					newpos = offset;
					break;
				case SeekOrigin.Current:
					newpos = Offset + offset;
					break;
				case SeekOrigin.End:
					throw new InvalidOperationException("Decoder streams don't support seeking from end since the stream length is unknown");
				default:
					throw new ArgumentException("Unsupported seek origin");
			}
			// Both allowed origins end up in the Position setter, which does the skipping.
			if(newpos < Offset) throw new Exception("Backwards seeking is not supported on Decoder Streams");
			return Position = newpos;
		}
		public override void SetLength(long Length) { throw new Exception("SetLength() is not supported on DecoderBaseStream"); }
		/// <summary>
		/// The decoded length is not known in advance, so -1 is reported.
		/// </summary>
		public override long Length { get { return -1; } }
		public override void Write(byte[] buffer, int offset, int count) { throw new Exception("Write is not supported on DecoderBaseStream"); }
		public virtual int Decode(byte[] buffer, int length) { return -1; }
		public virtual int Decode(int length) { return -1; }
		protected int OutputOffset;
		protected int ReadLimit;
		protected byte[] OutputBuffer;
		protected int OutputAvailable;
		protected byte[] InputBuffer;
		public virtual int FillInputBuffer() { return BaseStream.Read(InputBuffer, 0, BufferSize); }
		private const int BufferSize = 65536;
		public override int Read(byte[] buffer, int offset, int count) {
			if(buffer.Length - offset < count) throw new Exception("Unsufficient buffer size");
			int read = 0;
			int remain;
			while(true) {
				// Buffered output is drained before new input is decoded. An empty buffer triggers
				// a refill, and the loop goes round again to copy.
				if(OutputAvailable == 0) {
					OutputOffset = 0;
					if(ReadsInBlocks) {
						OutputAvailable = Decode(BufferSize);
						// A decode result below 1 ends the read and returns whatever was copied so
						// far; 0 means end of stream.
						if(OutputAvailable < 1) break;
					}
					else {
						// Up to 65536 raw bytes are decoded in one call, so the decoder's output
						// array must be sized for the whole chunk.
						OutputAvailable = BaseStream.Read(InputBuffer, 0, BufferSize);
						if(OutputAvailable > 0) OutputAvailable = Decode(InputBuffer, OutputAvailable);
						if(OutputAvailable < 1) break;
					}
				}
				else {
					// Copies the smaller of what is buffered and what is still wanted, then moves
					// OutputOffset so the rest waits for the next call.
					remain = Math.Min(OutputAvailable, count);
					for(int i = 0; i < remain; i++)
						buffer[offset + read + i] = OutputBuffer[OutputOffset + i];
					OutputOffset += remain;
					count -= remain;
					read += remain;
					OutputAvailable -= remain;
					if(count == 0) break;
				}
			}
			// Offset counts decoded bytes handed out and backs Position.
			Offset += read;
			return read;
		}
		protected System.IO.Stream BaseStream;
		protected long Offset;
		public DecoderBaseStream(System.IO.Stream stream, bool readsInBlocks) {
			Offset = 0;
			ReadsInBlocks = readsInBlocks;
			BaseStream = stream;
			InputBuffer = new byte[BufferSize];
			OutputBuffer = new byte[BufferSize];
		}

		/// <summary>
		/// Leaves ReadsInBlocks false, so these streams decode from raw input chunks.
		/// </summary>
		public DecoderBaseStream(System.IO.Stream stream) {
			Offset = 0;
			BaseStream = stream;
			InputBuffer = new byte[BufferSize];
			OutputBuffer = new byte[BufferSize];
		}
	}

	internal abstract class EncoderBaseStream : Stream {
		protected System.IO.Stream OutputStream;
		private const int BufferSize = 8192;
		protected byte[] OutputBuffer;
		public abstract int Encode(byte[] buffer, int offset, int count);
		// Not supported:
		public override int Read(byte[] buffer, int offset, int count) { throw new Exception("Read is not supported on BaseEncoderStream"); }
		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		/// <summary>
		/// Does nothing, so the output stream is not closed by the encoder.
		/// </summary>
		public override void Close() {
		}
		public override void Flush() { OutputStream.Flush(); }
		public override long Length { get { return -1; } }
		public override long Position {
			get { return -1; }
			set { throw new Exception("Setting position is not supported on EncoderDataPredictor stream"); }
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new Exception("Seek is not supported on EncoderDataPredictor stream"); }
		public override void SetLength(long position) { throw new Exception("SetLength is not supported on EncoderDataPredictor stream"); }
		public override void Write(byte[] buffer, int offset, int count) {
			int len = Encode(buffer, offset, count);
			// Encode sets both the content of OutputBuffer and how many of its bytes are valid.
			OutputStream.Write(OutputBuffer, 0, len);
		}
		public EncoderBaseStream(System.IO.Stream output) {
			OutputStream = output;
		}
	}
	/// <summary>
	/// ASCII85 encoder stream.
	/// </summary>
	internal class Ascii85Encoder : EncoderBaseStream {
		/// <summary>
		/// The encoded characters of the current block
		/// </summary>
		private byte[] encoded;
		/// <summary>
		/// Current Ascii85 number
		/// </summary>
		private long tuple;
		/// <summary>
		/// No of packed bytes in the ascii85 number
		/// </summary>
		private byte tupleCount;
		/// <summary>
		/// The output position in the encoded block.
		/// </summary>
		private int encodedCount;
		/// <summary>
		/// No of bytes in a full ascii85 number
		/// </summary>
		private byte groupSize = 4;
		public Ascii85Encoder(System.IO.Stream output) : base(output) {
		}
		/// <summary>
		/// Writes any partial group, then the end marker "~&gt;". A partial group of n bytes gives
		/// n+1 digits, taken from the high end of the value. With no pending bytes only the marker
		/// is written.
		/// </summary>
		public override void Flush() {
			int n = tupleCount > 0 ? tupleCount + 1 : 0;
			OutputBuffer = new byte[n + 2];
			for(int i = 0; i < n; i++) {
				byte digit = (byte)(tuple / Pow85[i]);
				tuple -= (long)digit * Pow85[i];
				OutputBuffer[i] = (byte)(digit + 33);
			}
			OutputBuffer[n] = (byte)'~';
			OutputBuffer[n + 1] = (byte)'>';
			OutputStream.Write(OutputBuffer, 0, OutputBuffer.Length);
			OutputStream.Flush();
		}
		private void EncodeTuple() {
			int i;
			// A group whose four bytes are all zero is written as the single character 'z'.
			if(tuple == 0) {
				encoded[encodedCount++] = (byte)'z';
				tupleCount = 0;
				return;
			}
			// Four digits come from division by 85^4 down to 85, and the remainder is the fifth.
			// Each digit is offset by 33 into '!'..'u'. Example: bytes 0,0,0,1 give tuple 1 and
			// the characters "!!!!" followed by '"'.
			for(i = 0; i < tupleCount; i++) {
				byte digit = (byte)(tuple / Pow85[i]);
				tuple -= (long)digit * Pow85[i];
				encoded[encodedCount++] = (byte)(digit + 33);
			}
			encoded[encodedCount++] = (byte)((tuple) + 33);
			tuple = 0;
			tupleCount = 0;
		}
		/// <summary>
		/// Performs Ascii85 encoding on the data.
		/// </summary>
		/// <param name="buffer">The source byte array.</param>
		/// <param name="offset">The starting position in the byte array.</param>
		/// <param name="count">The number of bytes to encode.</param>
		/// <returns>The number of bytes of data in the encoded buffer.</returns>
		public override int Encode(byte[] buffer, int offset, int count) {
			encodedCount = 0;
			// At most five characters come from every four bytes, so twice the input length plus 4
			// is always enough.
			encoded = new byte[count * 2 + 4];
			for(int i = 0; i < count; i++) {
				// Bytes fill the group from the most significant end, the first one weighted by
				// 256^3. tuple and tupleCount persist across calls, so a group can span several
				// Write calls.
				tuple += (long)Pow256[tupleCount++] * buffer[offset + i];
				if(tupleCount == groupSize) {
					EncodeTuple();
				}
			}
			// The result is copied into OutputBuffer, the array the base Write sends out.
			OutputBuffer = new byte[count * 2 + 4];
			encoded.CopyTo(OutputBuffer, 0);
			return encodedCount;
		}
		private static int[] Pow85 = new int[] {
												   (int)Math.Pow(85, 4),
												   (int)Math.Pow(85, 3),
												   (int)Math.Pow(85, 2),
												   85,1};
		private static int[] Pow256 = new int[] {
												   (int)Math.Pow(256, 3),
												   (int)Math.Pow(256, 2),
												   256,1};
	}

	internal class Ascii85Decoder : DecoderBaseStream {
		private byte[] decoded;
		private int decodedCount;
		private long tuple;
		private int tupleCount;
		private byte groupSize = 5;

		public Ascii85Decoder(System.IO.Stream stream) : base(stream) {
		}

		private void DecodeTuple() {
			// Five digits give four bytes, taken from the high end by division by 256^3 down to 1,
			// which leaves tuple at 0 for the next group.
			for(int i = 0; i < tupleCount - 1; i++) {
				byte digit = (byte)(tuple / Pow256[i]);
				tuple -= (long)digit * Pow256[i];
				decoded[decodedCount++] = (digit);
			}
			tupleCount = 0;
		}
		private bool DecodeZeroGroup() {
			// Writes four zero bytes; a 'z' is accepted only between groups, and false here makes
			// Decode throw.
			for(int i = 0; i < 4; i++) decoded[decodedCount++] = 0;
			if(tupleCount != 0) return false;
			return true;
		}
		private void DecodeFinalTuple() {
			tuple += Pow85[tupleCount] - 1;
			// A partial group of n digits yields n-1 bytes.
			for(int i = 0; i < tupleCount - 1; i++) {
				byte digit = (byte)(tuple / Pow256[i]);
				tuple -= ((long)digit) * ((long)Pow256[i]);
				decoded[decodedCount++] = (digit);
			}
		}
		public override int Decode(byte[] input, int length) {
			int inputPos = 0;
			decodedCount = 0;
			// Five bytes of room per input character is more than the four a 'z' or a full group
			// can produce.
			decoded = new byte[length * 5];
			for(int i = 0; i < length; i++) {
				byte b = input[inputPos++];
				// Characters '!' through 'u' are digits; the first of a group is weighted by 85^4.
				if(b > 32 && b < 118) {
					tuple += ((long)b - 33) * Pow85[tupleCount++];
					if(tupleCount == groupSize) {
						DecodeTuple();
					}
				}
				else if(b == 'z') {
					if(!DecodeZeroGroup()) throw new Exception("Bad character sequence");
				}
				else if(b == '~') {
					DecodeFinalTuple();
					break;
				}
				else {
					// NUL, space, line feed and carriage return are skipped, and form feed and tab
					// pass without effect; any other byte throws.
					switch(b) {
						case 0x00:
							continue;
						case 0x20:
							continue;
					}
					switch(b) {
						case 0x0a:
							continue;
						case 0x0d:
							continue;
					}
					if(b != 0x0c && b != 0x09) throw new Exception("Bad character sequence");
				}
			}
			OutputBuffer = new byte[length * 5];
			decoded.CopyTo(OutputBuffer, 0);
			return decodedCount;
		}
		private static int[] Pow85 = new int[] {
												   (int)Math.Pow(85, 4),
												   (int)Math.Pow(85, 3),
												   (int)Math.Pow(85, 2),
												   85,1};
		private static int[] Pow256 = new int[] {
												   (int)Math.Pow(256, 3),
												   (int)Math.Pow(256, 2),
												   256,1};
	}

	internal class AsciiHexEncoder : EncoderBaseStream {
		public AsciiHexEncoder(System.IO.Stream output) : base(output) {
		}
		public override void Flush() {
			// Writes the '>' end marker.
			OutputStream.WriteByte((byte)'>');
			OutputStream.Flush();
		}
		public override int Encode(byte[] buffer, int offset, int count) {
			// Exactly two characters per input byte.
			OutputBuffer = new byte[count * 2];
			int written = 0;
			byte digit, cn;
			for(int i = 0; i < count; i++) {
				cn = buffer[offset + i];
				// High nibble first; values 10..15 map to 'A'..'F'. Example: 0x3C becomes "3C".
				digit = (byte)(cn >> 4);
				if(digit < 10) digit += (byte)'0';
				else digit += (byte)('A' - 10);
				OutputBuffer[written++] = (digit);
				digit = (byte)(cn & 0xf);
				if(digit < 10) digit += (byte)'0';
				else digit += (byte)('A' - 10);
				OutputBuffer[written++] = (digit);
			}
			return written;
		}
	}

	internal class CcittFaxDecoder : DecoderBaseStream {
		private const string LibraryName = "FilterImplementation";
		private const int BufferSize = 8192;
		private int handle;
		private CcittFaxDecoder.ReadCallback readCallback;
		public delegate int ReadCallback([MarshalAs(UnmanagedType.I4)]int buffer);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int ccitt_decoder_create_instance([MarshalAs(UnmanagedType.FunctionPtr)]  ReadCallback callback, [MarshalAs(UnmanagedType.Bool)]bool encodedByteAlign, [MarshalAs(UnmanagedType.Bool)]bool blackIs1, [MarshalAs(UnmanagedType.I4)]int columns, [MarshalAs(UnmanagedType.I4)]int k);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void ccitt_decoder_free([MarshalAs(UnmanagedType.I4)]int handle);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int ccitt_decoder_read([MarshalAs(UnmanagedType.I4)]int handle, [MarshalAs(UnmanagedType.I4)]int buffer, int count);
		/// <summary>
		/// Block mode: Read calls Decode(int), which pulls input through ReadIntoNative.
		/// </summary>
		public CcittFaxDecoder(System.IO.Stream stream, CcittFaxParams parameters): base(stream, true) {
			// Kept in a field so the delegate stays alive while native code can call it.
			readCallback = new ReadCallback(ReadIntoNative);
			handle = ccitt_decoder_create_instance(readCallback, parameters.EncodedByteAlign, parameters.BlackIs1, parameters.Columns, parameters.K);
		}
		public CcittFaxDecoder(System.IO.Stream stream, PdfDictionary decodeParams)
			: base(stream, true) {
			CcittFaxParams p;
			p = new CcittFaxParams();
			PdfObject t = null;
			p.EncodedByteAlign = false;
			p.Columns = 1728;
			p.BlackIs1 = false;
			p.K = 0;
			// Keys missing from the dictionary keep the defaults above.
			if(decodeParams != null) {
				if((t = decodeParams["EncodedByteAlign"]) != null) p.EncodedByteAlign = ((PdfBoolean)t).Value;
				if((t = decodeParams["K"]) != null) p.K = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["BlackIs1"]) != null) p.BlackIs1 = ((PdfBoolean)t).Value;
				if((t = decodeParams["Columns"]) != null) p.Columns = (int)((PdfNumber2)t).Value;
			}
			readCallback = new ReadCallback(ReadIntoNative);
			handle = ccitt_decoder_create_instance(readCallback, p.EncodedByteAlign, p.BlackIs1, p.Columns, p.K);
		}
		public override int Decode(int length) {
			// Once the instance has been freed, calls report 0, which ends the base Read.
			if(handle == 0) return 0;
			OutputBuffer = new byte[length];
			int read;
			unsafe {
				// Pointer to the buffer for the unmananged code
				fixed(byte* bptr = OutputBuffer) {
					// Call the native code
					read = ccitt_decoder_read(handle, (int)bptr, length);
				}
			}
			// A result of 0 ends decoding: the native instance is freed and the handle zeroed.
			if(read == 0) {
				ccitt_decoder_free(handle);
				handle = 0;
			}
			return read;
		}
		// The callback method for reading data for the native DLL
		unsafe public int ReadIntoNative(int address) {
			// Reads up to 8192 bytes into native memory at address, so the native buffer must hold
			// at least that many; returning 0 signals exhausted input.
			byte[] temp = new byte[BufferSize];
			int read = BaseStream.Read(temp, 0, BufferSize);
			fixed(byte* ptr = temp) {
				byte* destop = (byte*)address;
				byte* op = ptr;
				for(int i = 0; i < read; i++) {
					byte* t = destop++;
					byte* t2 = op++;
					*t = *t2;
				}
			}
			return read;
		}
	}
}
