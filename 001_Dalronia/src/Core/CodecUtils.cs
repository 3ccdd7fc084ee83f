using System;

namespace Dalronia.Core
{
	/// <summary>
	/// Byte and string helpers for PDF strings, font tables and PostScript output. A string holds
	/// one byte a char: each char is cut to its low 8 bits, each byte becomes the char with the
	/// same code.
	/// </summary>
	internal sealed class CodecUtils
	{
		private CodecUtils() { }

		public static byte[] StringToBytes(string text)
		{
			byte[] buffer = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
				buffer[i] = (byte)text[i];
			return buffer;
		}

		public static byte[] GetBytes(string text)
		{
			return StringToBytes(text);
		}

		public static byte[] ToBytes(string text)
		{
			return StringToBytes(text);
		}

		public static string BytesToString(byte[] bytes)
		{
			return GetString(bytes, 0, bytes.Length);
		}

		public static string ToByteString(byte[] bytes)
		{
			return BytesToString(bytes);
		}

		public static string GetString(byte[] bytes, int offset, int count)
		{
			char[] chars = new char[count];
			for (int i = 0; i < count; i++)
				chars[i] = (char)bytes[offset + i];
			return new string(chars);
		}

		/// <summary>
		/// A four-byte font table tag: the first four chars, padded with spaces.
		/// </summary>
		public static byte[] TagFromString(string tag)
		{
			byte[] result = new byte[] { 0x20, 0x20, 0x20, 0x20 };
			for (int i = 0; tag != null && i < tag.Length && i < 4; i++)
				result[i] = (byte)tag[i];
			return result;
		}

		public static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			first.CopyTo(result, 0);
			second.CopyTo(result, first.Length);
			return result;
		}

		/// <summary>
		/// The key as the licence module receives it: its chars packed four a word, the first char
		/// in the most significant byte (the order Security.Load reads its words in).
		/// </summary>
		public static uint[] Encode(string key)
		{
			if (key == null) key = string.Empty;
			uint[] words = new uint[(key.Length + 3) / 4];
			for (int i = 0; i < key.Length; i++)
				words[i / 4] |= (uint)(key[i] & 0xFF) << (24 - 8 * (i % 4));
			return words;
		}

		/// <summary>
		/// Key material for decrypting the licence module. The project holds no such module, and
		/// no decoder for it is built.
		/// </summary>
		public static uint[] GetVector(string key)
		{
			throw new NotSupportedException("The licence module can not be decoded.");
		}
	}

	/// <summary>
	/// Block cipher of the licence module loader. The project holds no licence module, and no
	/// decoder for it is built: every member refuses.
	/// </summary>
	internal sealed class BlockCipher
	{
		public void DecryptOFB(uint key, uint count, uint vector, uint data)
		{
			throw new NotSupportedException("The licence module can not be decoded.");
		}

		public void DecryptBlocks(ref uint[] data)
		{
			throw new NotSupportedException("The licence module can not be decoded.");
		}
	}
}
