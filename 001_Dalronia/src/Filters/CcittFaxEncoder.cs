/*
 * Connects native CCITT fax and DCT codecs in a native library to the filters' stream bases. Each
 * class creates one native instance, either from parameters given directly or from a PDF
 * decode-parameter dictionary, and keeps its integer handle. Encoders receive encoded bytes
 * through a write callback that copies them into OutputStream. The decoder feeds the native side
 * through a read callback from BaseStream and gets decoded bytes in Decode, which frees the
 * instance once it returns 0.
 */
namespace Dalronia.Filters {
	using System.IO;
	using System.Security.Cryptography;
	using System.Runtime.InteropServices;
	using Pdf;
	internal class CcittFaxEncoder : EncoderBaseStream {
		private const int BufferSize = 8192;
		private const string LibraryName = "FilterImplementation";
		private int handle;
		/// <summary>
		/// Kept in a field so the delegate stays reachable while native code holds the function
		/// pointer made from it; a collected delegate would leave that pointer dangling.
		/// </summary>
		private WriteCallback writeCallback;
		public delegate void WriteCallback([MarshalAs(UnmanagedType.I4)]int buffer, int count);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int ccitt_encoder_create_instance([MarshalAs(UnmanagedType.FunctionPtr)] WriteCallback callback, [MarshalAs(UnmanagedType.I4)]int rows, [MarshalAs(UnmanagedType.I4)]int columns, [MarshalAs(UnmanagedType.Bool)]
		bool blackIs1, [MarshalAs(UnmanagedType.I4)]int k, [MarshalAs(UnmanagedType.Bool)]bool encodedByteAlign);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void ccitt_encoder_free([MarshalAs(UnmanagedType.I4)]int handle);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int ccitt_encoder_write([MarshalAs(UnmanagedType.I4)]int handle, [MarshalAs(UnmanagedType.I4)]int buffer, int count);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void ccitt_flush([MarshalAs(UnmanagedType.I4)]int handle);
		public CcittFaxEncoder(System.IO.Stream output, CcittFaxParams parameters) : base(output) {
			writeCallback = new WriteCallback(WriteFromNative);
			// Used when the parameters give no positive row count.
			int rows = 200000;
			if(parameters.Rows > 0) rows = parameters.Rows;
			handle = ccitt_encoder_create_instance(writeCallback, rows, parameters.Columns, parameters.BlackIs1, parameters.K, parameters.EncodedByteAlign);
		}
		public CcittFaxEncoder(System.IO.Stream output, PdfDictionary decodeParams)
			: base(output) {
			writeCallback = new WriteCallback(WriteFromNative);
			CcittFaxParams p;
			p = new CcittFaxParams();
			p.K = 0;
			p.EncodedByteAlign = false;
			p.BlackIs1 = false;
			p.Columns = 1728;
			p.Rows = 200000;
			// Keys missing from the dictionary keep the defaults set above; a present key of
			// another PDF type makes its cast throw.
			if(decodeParams != null) {
				PdfObject t;
				if((t = decodeParams["EncodedByteAlign"]) != null) p.EncodedByteAlign = ((PdfBoolean)t).Value;
				if((t = decodeParams["K"]) != null) p.K = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["BlackIs1"]) != null) p.BlackIs1 = ((PdfBoolean)t).Value;
				if((t = decodeParams["Columns"]) != null) p.Columns = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["Rows"]) != null) p.Rows = (int)((PdfNumber2)t).Value;
			}
			handle = ccitt_encoder_create_instance(writeCallback, p.Rows, p.Columns, p.BlackIs1, p.K, p.EncodedByteAlign);
		}
		/// <summary>
		/// Callback used by the native encoder to hand over encoded data
		/// </summary>
		unsafe public void WriteFromNative(int address, int count) {
			// Calls with no data are ignored.
			if(count < 1) return;
			byte[] temp = new byte[count];
			// Bytes are copied one by one from native memory into a managed array, which can then
			// be written to the stream.
			byte* source = (byte*)address;
			fixed(byte* ptr = temp) {
				byte* op = ptr;
				for(int i = 0; i < count; i++) {
					byte* t = op++;
					byte* t2 = source++;
					*t = *t2;
				}
			}
			OutputStream.Write(temp, 0, count);
		}
		public override void Flush() {
			// The native side is flushed first, so pending encoded bytes arrive through
			// WriteFromNative before the output stream is flushed.
			ccitt_flush(handle);
			OutputStream.Flush();
		}
		public override void Close() {
			// Releases only the native instance; the output stream stays open for its owner.
			ccitt_encoder_free(handle);
		}
		public override int Encode(byte[] buffer, int offset, int count) {
			// not supported patform independent implementation
			return -1;
		}
	}

	internal class DctDecoder : DecoderBaseStream {
		private const string LibraryName = "FilterImplementation";
		private const int BufferSize = 8192;
		private int handle;
		private DctDecoder.ReadCallback readCallback;
		public delegate int ReadCallback([MarshalAs(UnmanagedType.I4)]int buffer);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int dct_decoder_create_instance([MarshalAs(UnmanagedType.FunctionPtr)] ReadCallback callback, [MarshalAs(UnmanagedType.I4)]int options);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void dct_decoder_free([MarshalAs(UnmanagedType.I4)]int handle);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int dct_decoder_read([MarshalAs(UnmanagedType.I4)]int handle, [MarshalAs(UnmanagedType.I4)]int buffer, int count);
		public DctDecoder(System.IO.Stream stream, PdfDictionary decodeParams)
			: base(stream, true) {
			// As with the encoders, the field keeps the callback delegate alive while native code
			// can call it.
			readCallback = new ReadCallback(ReadIntoNative);
			handle = dct_decoder_create_instance(readCallback, 0);
		}
		public DctDecoder(System.IO.Stream stream, int options): base(stream, true) {
			readCallback = new ReadCallback(ReadIntoNative);
			handle = dct_decoder_create_instance(readCallback, options);
		}

		// The callback method for reading data for the native DLL
		unsafe public int ReadIntoNative(int address) {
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
		public override int Decode(int count) {
			// After the instance has been freed, further calls report 0, which the base Read takes
			// as end of data.
			if(handle == 0) return 0;
			// A new array of the requested size on each call; the base Read copies out of it.
			OutputBuffer = new byte[count];
			int read;
			unsafe {
				// Pointer to the buffer for the unmananged code
				fixed(byte* bptr = OutputBuffer) {
					// Call the native code
					read = dct_decoder_read(handle, (int)bptr, count);
				}
			}
			// A result of 0 ends decoding: the native instance is freed once and the handle
			// zeroed.
			if(read == 0) {
				dct_decoder_free(handle);
				handle = 0;
			}
			return read;
		}
	}

	internal class DctEncoder : EncoderBaseStream {
		private const int BufferSize = 8192;
		private const string LibraryName = "FilterImplementation";
		private int handle;
		private DctEncoder.WriteCallback writeCallback;
		public delegate void WriteCallback([MarshalAs(UnmanagedType.I4)]int buffer, int count);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int dct_encoder_create_instance([MarshalAs(UnmanagedType.FunctionPtr)] WriteCallback callback, [MarshalAs(UnmanagedType.I4)]int width, [MarshalAs(UnmanagedType.I4)]int height, [MarshalAs(UnmanagedType.I4)]int inputComponents, [MarshalAs(UnmanagedType.I4)]int quality, [MarshalAs(UnmanagedType.I4)]int colorTransform);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void dct_encoder_free([MarshalAs(UnmanagedType.I4)]int handle);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern int dct_encoder_write([MarshalAs(UnmanagedType.I4)]int handle, [MarshalAs(UnmanagedType.I4)]int buffer, int count);
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void dct_flush([MarshalAs(UnmanagedType.I4)]int handle);
		public DctEncoder(System.IO.Stream output, DctParameters parameters) : base(output) {
			writeCallback = new WriteCallback(WriteFromNative);
			handle = dct_encoder_create_instance(writeCallback, parameters.Width, parameters.Height, parameters.InputComponents, parameters.Quality, parameters.ColorTransform);
		}
		public DctEncoder(System.IO.Stream output, PdfDictionary decodeParams)
			: base(output) {
			DctParameters p;
			p = new DctParameters();
			// Keys missing from the dictionary keep the values DctParameters starts with.
			if(decodeParams != null) {
				PdfObject t;
				if((t = decodeParams["Height"]) != null) p.Height = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["InputComponents"]) != null) p.InputComponents = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["Quality"]) != null) p.Quality = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["Width"]) != null) p.Width = (int)((PdfNumber2)t).Value;
				if((t = decodeParams["ColorTransform"]) != null) p.ColorTransform = (int)((PdfNumber2)t).Value;
			}
			writeCallback = new WriteCallback(WriteFromNative);
			handle = dct_encoder_create_instance(writeCallback, p.Width, p.Height, p.InputComponents, p.Quality, p.ColorTransform);
		}
		/// <summary>
		/// Callback used by the native encoder to hand over encoded data
		/// </summary>
		unsafe public void WriteFromNative(int address, int count) {
			if(count < 1) return;
			byte[] temp = new byte[count];
			byte* source = (byte*)address;
			fixed(byte* ptr = temp) {
				byte* op = ptr;
				for(int i = 0; i < count; i++) {
					byte* t = op++;
					byte* t2 = source++;
					*t = *t2;
				}
			}
			OutputStream.Write(temp, 0, count);
		}
		public override void Flush() {
			// Native flush first, so pending output reaches WriteFromNative before the stream
			// flush.
			dct_flush(handle);
			OutputStream.Flush();
		}
		public override void Close() {
			dct_encoder_free(handle);
		}
		public override int Encode(byte[] buffer, int offset, int count) {
			// not supported patform independent implementation
			return -1;
		}
	}
}
