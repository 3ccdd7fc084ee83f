using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Dalronia.Filters.Zip;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
	/// <summary>
	/// The sample data of one image XObject (pixels, mask bits or an indexed palette), written
	/// byte by byte and compressed as it fills (zlib-framed deflate, as the writer's FlateEncoder
	/// writes /FlateDecode); data handed over whole (the JPEG bytes of a Dct image) is kept as it is.
	/// </summary>
	internal sealed class FlateStream
	{
		private readonly MemoryStream output;
		private readonly MemoryStream preset;
		private DeflateCompressor compressor;
		private byte[] block;
		private byte[] buffer;
		private int length;
		private byte bits;
		private byte bitMask = 0x80;
		private Stream result;

		public FlateStream(ConfigurationLevel level, Bitmap bitmap, int bufferSize)
		{
			output = new MemoryStream();
			// At most the size of three bytes a pixel, and never below 100 bytes.
			buffer = new byte[Math.Max(Math.Min(bufferSize, bitmap.Width * bitmap.Height * 3), 100)];
		}

		public FlateStream(ConfigurationLevel level, Bitmap bitmap, MemoryStream data)
		{
			preset = data;
		}

		/// <summary>One palette entry of an indexed color space: its R, G and B bytes.</summary>
		public void AddPaletteEntry(Color color)
		{
			WriteByte(color.R);
			WriteByte(color.G);
			WriteByte(color.B);
		}

		public void WriteByte(byte data)
		{
			if (length == buffer.Length)
				Flush();
			buffer[length++] = data;
		}

		/// <summary>Bits fill a byte from its most significant end.</summary>
		public void WriteBit(bool bit)
		{
			if (bit)
				bits |= bitMask;
			bitMask >>= 1;
			if (bitMask == 0)
			{
				WriteByte(bits);
				bits = 0;
				bitMask = 0x80;
			}
		}

		/// <summary>A palette index: one bit for 1 bpp, four bits (high first) for 4 bpp, else a byte.</summary>
		public void WriteIndex(int index, PixelFormat format)
		{
			switch (format)
			{
				case PixelFormat.Format1bppIndexed:
					WriteBit(index != 0);
					break;
				case PixelFormat.Format4bppIndexed:
					WriteBit((index & 8) != 0);
					WriteBit((index & 4) != 0);
					WriteBit((index & 2) != 0);
					WriteBit((index & 1) != 0);
					break;
				default:
					WriteByte((byte)index);
					break;
			}
		}

		/// <summary>Rows start on a byte boundary: the bits of a partial byte are written, padded with zeros.</summary>
		public void EndRow()
		{
			if (bitMask == 0x80)
				return;
			WriteByte(bits);
			bits = 0;
			bitMask = 0x80;
		}

		/// <summary>Passes the buffered bytes on to the encoder.</summary>
		public void Flush()
		{
			if (preset != null || length == 0)
				return;
			OpenCompressor();
			compressor.SetInput(buffer, 0, length);
			Drain();
			length = 0;
		}

		private void OpenCompressor()
		{
			if (compressor == null)
			{
				compressor = new DeflateCompressor(DeflateCompressor.DefaultCompression, false);
				block = new byte[16384];
			}
		}

		private void Drain()
		{
			int count;
			while ((count = compressor.Deflate(block, 0, block.Length)) > 0)
				output.Write(block, 0, count);
		}

		/// <summary>
		/// The finished data, positioned at its start: the preset data, or everything written
		/// (a partial byte of bits included), encoded.
		/// </summary>
		public Stream GetOutput()
		{
			if (preset != null)
			{
				preset.Position = 0;
				return preset;
			}
			if (result == null)
			{
				EndRow();
				Flush();
				OpenCompressor();
				compressor.Finish();
				Drain();
				result = output;
			}
			result.Position = 0;
			return result;
		}
	}
}
