/*
 * Reads a font collection from a content source. Load checks the header signature and reads the
 * font count and a table of big-endian 32-bit offsets into static fields. GetFont then seeks the
 * same open stream to one offset to build a font. The public methods call Load every time, so the
 * static stream, source, count and offsets reflect the most recent call.
 */
using FontSource = Dalronia.ContentFile;
using System.Collections.Generic;
using System.IO;
namespace Dalronia.Fonts
{
	internal static class FontLoader
	{
		private static int fontCount;
		private static int[] offsets;
		private static Stream stream;
		private static FontSource source;
		private static bool Load(FontSource fontSource)
		{
			source = fontSource;
			if (!FontSource.IsValid(source))
			{
				return false;
			}
			byte[] array = new byte[12];
			stream = source.OpenRead();
			// The first 12 bytes hold the signature and, at offset 8, the big-endian font count.
			stream.Read(array, 0, array.Length);
			for (int i = 0; i < CffTables.CollectionSignature.Length; i++)
			{
				if (array[i] != CffTables.CollectionSignature[i])
				{
					return false;
				}
			}
			BigEndianReader.ReadUInt32(array, 4);
			long count = (long)BigEndianReader.ReadUInt32(array, 8);
			long length = stream.Length;
			// Each offset takes 4 bytes, so the count may not exceed the remaining bytes divided
			// by 4. A 100-byte stream read to position 12 allows at most 22 fonts.
			if (count < 0 || count > (length - stream.Position) / 4)
			{
				return false;
			}
			fontCount = (int)count;
			array = new byte[4 * fontCount];
			if (ReadFully(stream, array) != array.Length)
			{
				return false;
			}
			offsets = new int[fontCount];
			for (int j = 0; j < fontCount; j++)
			{
				long offset = (long)BigEndianReader.ReadUInt32(array, 4 * j);
				// Any offset at or past the end of the stream fails the whole load.
				if (offset < 0 || offset >= length)
				{
					return false;
				}
				offsets[j] = (int)offset;
			}
			return true;
		}
		private static int ReadFully(Stream input, byte[] buffer)
		{
			int total = 0;
			while (total < buffer.Length)
			{
				int read = input.Read(buffer, total, buffer.Length - total);
				if (read <= 0)
				{
					break;
				}
				total += read;
			}
			return total;
		}
		private static Font GetFont(Stream stream, int index)
		{
			stream.Seek((long)offsets[index], SeekOrigin.Begin);
			SfntFile fontFile = new SfntFile(stream);
			// A header that differs from EmbeddedSignature at any compared byte yields a FontProxy
			// instead of an EmbeddedFont.
			bool flag = true;
			for (int i = 0; i < CffTables.EmbeddedSignature.Length; i++)
			{
				if (fontFile.Header[i] != CffTables.EmbeddedSignature[i])
				{
					flag = false;
				}
			}
			Font font;
			if (flag)
			{
				font = new EmbeddedFont(fontFile, source);
			}
			else
			{
				font = new FontProxy(fontFile, source);
			}
			font.faceIndex = index;
			return font;
		}
		/// <summary>
		/// Returns null when the source fails to load or the index is negative or not below the
		/// font count.
		/// </summary>
		public static Font GetFont(FontSource source, int index)
		{
			if (!Load(source))
			{
				return null;
			}
			if (index < 0 || index >= fontCount)
			{
				return null;
			}
			return GetFont(stream, index);
		}
		/// <summary>
		/// A failed load gives an empty list rather than null.
		/// </summary>
		public static List<Font> LoadAll(FontSource source)
		{
			List<Font> list = new List<Font>();
			if (!Load(source))
			{
				return list;
			}
			for (int i = 0; i < fontCount; i++)
			{
				list.Add(GetFont(stream, i));
			}
			return list;
		}
	}
}
