/*
 * Copies a font stream to a destination after XOR-ing its first 32 bytes with bytes of a Guid,
 * picked through one of two index tables, and leaves the rest of the stream unchanged. The source
 * must be seekable: it is rewound to the start and then put back at its earlier position.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal static class FontFileEncoder 
    {

		/// <summary>
		/// Each table has 32 entries, one per header byte, and each entry indexes one of the Guid's
		/// 16 bytes; every index appears twice.
		/// </summary>
		private static int[] standardOrder = new int[]{
			15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3, 
			15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 };
		private static int[] fullOrder = new int[] { 
			15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 
			15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };
		
		private static void Encrypt(Stream source, Stream destination, System.Guid key, int[] keyOrder) 
        {
			byte[] header = new byte[32];
			byte[] keyBytes = key.ToByteArray();
			long position = source.Position;
			source.Seek(0L, SeekOrigin.Begin);
			// A single read shorter than 32 bytes makes the method restore the position and throw,
			// and nothing is written to the destination.
			int read = source.Read(header, 0, 32);
			if (read == 32) 
            {
				int i = 0;
				foreach (int index in keyOrder) 
                {
					// Header byte i is XOR-ed with keyBytes[keyOrder[i]], so byte 0 uses key byte
					// 15 in both tables. Running the method again with the same key and table
					// restores the original header.
					header[i] ^= keyBytes[index];
					i++;
				}
				destination.Write(header, 0, 32);
				byte[] buffer = new byte[2048];
				int count;
				while ((count = source.Read(buffer, 0, buffer.Length)) != 0) 
                {
					destination.Write(buffer, 0, count);
				}
				source.Seek(position, SeekOrigin.Begin);
				return;
			}
			source.Seek(position, SeekOrigin.Begin);
			throw new Exception("Incorrect Font File");
		}

		public static void EncryptStandard(Stream source, Stream destination, System.Guid key) 
        {
			Encrypt(source, destination, key, standardOrder);
		}

		public static void EncryptFull(Stream source, Stream destination, System.Guid key) 
        {
			Encrypt(source, destination, key, fullOrder);
		}
	}
}
