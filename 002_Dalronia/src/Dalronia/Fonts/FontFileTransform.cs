/*
 * Copies a font stream while XOR-ing its first 32 bytes with bytes of a GUID key chosen by one of
 * two index tables, then copies the rest unchanged in 2048-byte chunks.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.IO;

	public static class FontFileTransform
	{
		private static int[] transformTable = new int[] { 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3, 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 };

		private static int[] alternateTable = new int[] { 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };

		private static void Apply(Stream source, Stream destination, Guid key, int[] converttable)
		{
			byte[] header = new byte[32];
			byte[] k = key.ToByteArray();

			// If a single Read returns fewer than 32 bytes, including on an empty stream, it
			// throws before anything is written.
			if (source.Read(header, 0, 32) == 32)
			{
				// Xor Header with font key
				int n = 0;
				// Each table has 32 entries, one per header byte, and each entry is a key index
				// from 0 to 15. Because XOR undoes itself, applying the same table twice restores
				// the header.
				foreach (int i in converttable)
				{
					header[n] = (byte)(header[n] ^ k[i]);
					n += 1;
				}

				destination.Write(header, 0, 32);

				byte[] buffer = new byte[2048];
				int read;

				while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
					destination.Write(buffer, 0, read);
			}
			else
				throw new Exception("Incorrect Font File");
		}

		public static void Transform(Stream source, Stream destination, Guid key)
		{
			Apply(source, destination, key, transformTable);
		}

		public static void TransformAlternate(Stream source, Stream destination, Guid key)
		{
			Apply(source, destination, key, alternateTable);
		}
	}
}
