/*
 * Decodes LZW data in a native decoder that pulls compressed bytes through a callback. The
 * constructor passes ReadSource and the earlyChange flag to lzw_decoder_create_instance. Decode
 * lets the native side fill a pinned OutputBuffer with up to count bytes, calling ReadSource for
 * more input from BaseStream. A read that produces 0 bytes frees the native instance and zeroes
 * the handle, so every later Decode returns 0.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

namespace Dalronia.Filters
{
	/// <summary>
	/// Class wrapping native LZW decode filter 
	/// </summary>
	internal class LzwDecodeFilter : DecoderBaseStream
	{	
		/// <summary>
		/// Single unmanaged Read operation constants
		/// </summary>
		private const int BufferSize = 65536;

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
			public static extern int lzw_decoder_create_instance(
					[In, MarshalAs(UnmanagedType.FunctionPtr)] ReadCallback callback,
					[In, MarshalAs(UnmanagedType.Bool)] bool earlyChange);
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern void lzw_decoder_free(
					[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle);
	
	
		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int lzw_decoder_read( 
					[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle,
					[In, Out, MarshalAs(UnmanagedType.I4)] int bufferPointer,
					int count);
	

		public LzwDecodeFilter(Stream source, bool earlyChange):base(source, true)
		{

			// Kept in a field for the filter's lifetime so the delegate behind the native function
			// pointer is not collected.
			readCallback = new ReadCallback(this.ReadSource);

			// earlyChange is handed over once, at creation; the shown code has no way to change it
			// afterwards.
			decoderHandle = lzw_decoder_create_instance(readCallback, earlyChange);

		}

		/// <summary>
		/// Moves up to 65536 bytes per call from BaseStream to destination and returns the count, 0
		/// when BaseStream is exhausted. The native buffer must therefore have room for 65536
		/// bytes.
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
		/// Reads decoded LZW data from unmanaged code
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
				decoded = lzw_decoder_read(decoderHandle, (int)pointer, count);
			}
		
			if (decoded == 0)		
			{		
				// dispose decoding instance
				lzw_decoder_free(decoderHandle);
				// Zeroing the handle both ends decoding and keeps lzw_decoder_free from running
				// twice on the same instance.
				decoderHandle = 0;
			}

			return decoded;
		}
		#endregion
	}
}
