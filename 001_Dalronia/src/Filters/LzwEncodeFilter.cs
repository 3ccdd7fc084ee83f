/*
 * Encodes with a native LZW encoder that pushes its output back through a callback. The
 * constructor registers WriteOutput with lzw_encoder_create_instance. Whenever the native side has
 * encoded bytes, it calls WriteOutput with an address and a length, and those bytes are copied
 * into a managed array and written to OutputStream. Flush asks the native encoder for pending data
 * before flushing OutputStream. Close flushes, closes the base stream and only then frees the
 * native instance.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Resources;

namespace Dalronia.Filters
{
	/// <summary>
	/// Class wrapping native LZW encode filter 
	/// </summary>
	internal class LzwEncodeFilter : EncoderBaseStream
	{
		/// <summary>
		/// Single unmanaged Write operation constants
		/// </summary>
		private const int BufferSize = 8192;

		/// <summary>
		/// Integration dll in which the encode algorithm is placed. Name 
		/// is specified without platform-dependent prefixes or extentions
		/// </summary>
		private const string LibraryName = "FilterImplementation";
	
		public delegate void WriteCallback( [In,Out, MarshalAs(UnmanagedType.I4)] int bufferPointer, [In,Out, MarshalAs(UnmanagedType.I4)] int length);

		/// <summary>
		/// Reference to managed method for providing data in Write operation
		/// </summary>
		private WriteCallback writeCallback;

		/// <summary>
		/// encoder handle in native code
		/// </summary>
		private int encoderHandle;

		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int lzw_encoder_create_instance(
					[In, MarshalAs(UnmanagedType.FunctionPtr)] WriteCallback callback);

		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern void lzw_encoder_free(
					[In, Out, MarshalAs(UnmanagedType.I4)] int encoderHandle);
	
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int lzw_encoder_write( 
					[In, Out, MarshalAs(UnmanagedType.I4)] int encoderHandle,
					[In, Out, MarshalAs(UnmanagedType.I4)] int bufferPointer,
					int count);
	

		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern void lzw_flush(
					[In, Out, MarshalAs(UnmanagedType.I4)] int encoderHandle);


		public LzwEncodeFilter(Stream output, Dalronia.Pdf.PdfDictionary decodeParms) : base(output)
		{
			
			// Held in a field so the delegate is not collected while the native encoder can still
			// call it.
			writeCallback = new WriteCallback(this.WriteOutput);

			encoderHandle = lzw_encoder_create_instance(writeCallback);
		}

		public LzwEncodeFilter(	Stream output) : base(output)
		{
			
			writeCallback = new WriteCallback(this.WriteOutput);

			encoderHandle = lzw_encoder_create_instance(writeCallback);
		}

		public unsafe void WriteOutput(int sourceAddress, int length)
		{
			// A zero or negative length writes nothing.
			if(length < 1)
				return;
				
			// The native bytes are copied into a fresh managed array because OutputStream.Write
			// takes a managed buffer.
			byte[] chunk = new byte[length];

			byte * source = ((byte *) sourceAddress);

			fixed (byte * chunkPointer = chunk) 
			{
				byte * target = chunkPointer;
				for (int index = 0; index < length; index++)
					*target++ = *source++;
			}

			OutputStream.Write(chunk, 0, length);
		}

		#region Stream Overrides
		public override void Flush() 
		{
			// The native flush comes first so any bytes it hands to WriteOutput are on
			// OutputStream before that stream is flushed.
			lzw_flush(encoderHandle);
			OutputStream.Flush();
		}

		public override void Close() 
		{
			Flush();
			base.Close();
			// Freeing comes last, after Flush and base.Close, so the final flush still runs
			// against a live encoder.
			lzw_encoder_free(encoderHandle);
		}

		public override int Encode(byte[] buffer, int offset, int count) 
		{
			return -1;
		}
		#endregion
	}
}
