/*
 * Decodes JPX data through a native decoder that pulls compressed input on demand. Construction
 * registers ReadSource as the callback for jpx_decoder_create_instance. Each Decode call has the
 * native side write up to count decoded bytes into a pinned OutputBuffer, calling ReadSource
 * whenever it needs more data from BaseStream. The first read that yields nothing frees the native
 * instance and zeroes the handle, after which Decode returns 0.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

namespace Dalronia.Filters
{
	/// <summary>
	/// Class wrapping native JPX decode filter 
	/// </summary>
	internal class JpxDecodeFilter : DecoderBaseStream
	{	
		/// <summary>
		/// Single unmanaged Read operation constants
		/// </summary>
		private const int BufferSize = 8192;

		/// <summary>
		/// Integration dll in which the decode algorithm is placed. Name 
		/// is specified without platform-dependent prefixes or extentions
		/// </summary>
		private const string LibraryName = "FilterImplementation";
	
		public delegate int ReadCallback([In, Out, MarshalAs(UnmanagedType.I4)] int bufferPointer);

		/// <summary>
		/// Reference to managed method for providing data in decode operation
		/// </summary>
		private ReadCallback readCallback;

		/// <summary>
		/// decoder handle in native code
		/// </summary>
		private int decoderHandle;
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int jpx_decoder_create_instance(
					[In, MarshalAs(UnmanagedType.FunctionPtr)] ReadCallback callback);
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern void jpx_decoder_free(
					[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle);
	
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int jpx_decoder_read( 
					[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle,
					[In, Out, MarshalAs(UnmanagedType.I4)] int bufferPointer,
					int count);
	
		public JpxDecodeFilter(Stream source, Dalronia.Pdf.PdfDictionary decodeParms):base(source, true)
		{
			
			// Stored in readCallback so the marshaled delegate stays reachable while native code
			// holds its function pointer.
			readCallback = new ReadCallback(this.ReadSource);

			decoderHandle = jpx_decoder_create_instance(readCallback);
		}

		public JpxDecodeFilter(	Stream source):base(source, true)
		{
			
			readCallback = new ReadCallback(this.ReadSource);

			decoderHandle = jpx_decoder_create_instance(readCallback);
		}

		/// <summary>
		/// Copies at most 8192 bytes from BaseStream to the native address destination, byte by
		/// byte. It returns how many were copied, 0 once BaseStream has no more data, so the native
		/// buffer needs room for 8192 bytes.
		/// </summary>
		public unsafe int ReadSource(int destination)
		{
			byte[] chunk = new byte[BufferSize];
				
			int read = BaseStream.Read(chunk, 0, BufferSize);

			fixed (byte * chunkPointer = chunk) 
			{
				byte * target = ((byte *) destination),
					    sourcePointer = chunkPointer;		
				
				for (int index = 0; index < read; index++)
					*target++ = *sourcePointer++;
			}

			return read;
		}

		#region Stream Overrides
		/// <summary>
		/// Reads decoded JPX data from unmanaged code
		/// </summary>
		public override unsafe int Decode(int count) 
		{
			if (decoderHandle == 0)
				return 0;
		
			OutputBuffer = new byte[count];
			int decoded;

			// pin the object pointer before sending it to native code
			fixed(byte* pinned = OutputBuffer)
			{
				byte* pointer = pinned;
				decoded = jpx_decoder_read(decoderHandle, (int)pointer, count);
			}
		
			if (decoded == 0)		
			{		
				// dispose decoding instance
				jpx_decoder_free(decoderHandle);
				// With the handle zeroed, the check at the top of Decode stops later calls from
				// reaching the freed instance.
				decoderHandle = 0;
			}

			return decoded;
		}
		#endregion
	}
}
