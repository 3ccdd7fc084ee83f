/*
 * Decodes JBIG2 data in native code that works on whole buffers. Each constructor reads the entire
 * source stream, and any global segments stream, into managed arrays. It then pins both arrays and
 * passes their addresses and lengths to jbig2_decoder_create_instance. Decode asks the native
 * decoder for up to count bytes in a pinned OutputBuffer. The first time it returns 0, the native
 * instance is freed and every later call returns 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Resources;

namespace Dalronia.Filters
{
	/// <summary>
	/// Class wrapping native Jbig2Decode Filter 
	/// </summary>
	internal class Jbig2DecodeFilter : DecoderBaseStream
	{
		private const int BufferSize = 8192;

		private const string LibraryName = "FilterImplementation";

		/// <summary>
		/// decoder handle in native code
		/// </summary>
		private int decoderHandle;

		/// <summary>
		/// the memory where the encoded image data is stored
		/// </summary>
		private byte[] dataBuffer;

		/// <summary>
		/// the memory where the JBIG2 global segments are stored
		/// </summary>
		private byte[] globalsBuffer;

		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern int jbig2_decoder_create_instance(
				[In, Out, MarshalAs(UnmanagedType.I4)] int dataPointer,
				[In, Out, MarshalAs(UnmanagedType.I4)] int dataLength,
				[In, Out, MarshalAs(UnmanagedType.I4)] int globalsPointer,
				[In, Out, MarshalAs(UnmanagedType.I4)] int  globalsLength);



		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			public static extern void jbig2_decoder_free(
					[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle);

		[DllImport(LibraryName, CharSet = CharSet.Ansi, CallingConvention= CallingConvention.StdCall)]
			public static extern int jbig2_decoder_read( 
				[In, Out, MarshalAs(UnmanagedType.I4)] int decoderHandle, 
				[In, Out, MarshalAs(UnmanagedType.I4)] int bufferPointer, 
				int count);


		public unsafe Jbig2DecodeFilter(System.IO.Stream source, System.IO.Stream globals) : base(source, true)
		{		
			// Both streams are drained here, so all input is read at construction, before any
			// decoding. A null globals stream gives an empty globals block.
			int dataLength = ReadAll(source, out dataBuffer);
			int globalsLength = ReadAll(globals, out globalsBuffer);
			
			fixed(byte* dataPointer = dataBuffer)
			{
				fixed(byte* globalsPointer = globalsBuffer)
				{
					decoderHandle = jbig2_decoder_create_instance((int)(IntPtr)dataPointer, dataLength, (int)(IntPtr)globalsPointer, globalsLength);
				}
			}
		}

		public unsafe Jbig2DecodeFilter(System.IO.Stream source, Dalronia.Pdf.PdfDictionary decodeParms):  base(source, true)
		{
			Dalronia.Pdf.PdfObject  globalsObject = null;
			System.IO.Stream globals = null;

			// Globals come from the JBIG2Globals entry, which must be a PdfStream or the cast
			// throws. A missing dictionary or entry leaves globals null.
			if(decodeParms != null 
				&& (globalsObject = decodeParms["JBIG2Globals"])!=null)
			{
				globals = ((Dalronia.Pdf.PdfStream)globalsObject).Decode();
			}
			
			int dataLength = ReadAll(source, out dataBuffer);
			int globalsLength = ReadAll(globals, out globalsBuffer);

			fixed(byte* dataPointer = dataBuffer)
			{
				fixed(byte* globalsPointer = globalsBuffer)
				{
					decoderHandle = jbig2_decoder_create_instance((int)(IntPtr)dataPointer, dataLength, (int)(IntPtr)globalsPointer, globalsLength);
				}
			}
		}

		private int ReadAll(Stream source, out byte[] buffer)
		{
			// A null source yields a one-byte array with length 0. The fixed statements then still
			// get a non-null pointer, since fixed over an empty array gives null.
			if(source == null)
			{
				buffer = new Byte[1];
				return 0; 
			}

			int total = 0;
			int read;

			ArrayList chunks = new ArrayList();
			byte[] chunk = new byte[BufferSize];

			while((read = source.Read(chunk, 0, BufferSize)) != 0)
			{    
				chunks.Add(chunk);
				total += read;
				chunk = new byte[BufferSize];
			}

			// The buffer is rounded up to whole 8192-byte chunks plus one. For example, 10000
			// bytes gives (10000 / 8192 + 1) * 8192 = 16384, and each chunk is copied at index *
			// 8192.
			buffer = new Byte[((total / BufferSize) + 1) * BufferSize];
			for (int index = 0; index < chunks.Count; index++)
			{
				((byte[])(chunks[index])).CopyTo(buffer, index * BufferSize);
			}

			return total;
		}
	
		#region Stream Overrides
		/// <summary>
		/// Reads decoded JBIG2 data from unmanaged code
		/// </summary>
		public override unsafe int Decode(int count) 
		{
			// A zero handle means the native side has already reported no more data and its
			// instance was freed.
			if (decoderHandle == 0)
				return 0;
	
			OutputBuffer = new byte[count];
			int decoded;

			fixed(byte* pointer = OutputBuffer)
			{
				IntPtr address = (IntPtr)pointer;			
				decoded = jbig2_decoder_read(decoderHandle, (int)address, count);
			}
		
			// Zero decoded bytes counts as end of data. The native instance is freed and the
			// handle cleared so it is never freed twice.
			if (decoded == 0)
			{		
				jbig2_decoder_free(decoderHandle);
				decoderHandle = 0;
			}

			return decoded;
		}
		#endregion
	}
}
