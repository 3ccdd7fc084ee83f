/*
 * Implements the RC4 stream cipher as an ICryptoTransform, plus a forward-only Stream that
 * decrypts data as it is read. Rc4Transform builds a 256-byte permutation from the key and
 * advances indices x and y with each byte, so each output byte depends on every byte processed
 * before it. DecryptStream keeps one transform and passes every Read and Write through it in
 * order. Seeking forward reads and discards bytes to keep the keystream aligned, and Reset
 * rebuilds the transform from the stored key copy.
 */
namespace Dalronia.Core {
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Text;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.EnterpriseServices;

internal class Rc4Transform: ICryptoTransform
	{
		/// <summary>
		/// A permutation of 0..255 that is swapped during key setup and again for every output
		/// byte. x and y carry over between calls.
		/// </summary>
		private byte[] box;
		private int x;
		private int y;

		public void Dispose() {
			box = null;
		}

		public Rc4Transform(byte[] key)
		{
			box = new byte[256];
			int i;
	
			for (i = 0; i < 256; i++)
			{
				box[i] = (byte)i;
			}

			x = 0;
			y = 0;

			int keyIndex = 0;
			int index2 = 0;

			for (i = 0; i < 256; i++)
			{
				// Only the first 256 key bytes can be used, because keyIndex wraps at 256 as well
				// as at key.Length. An empty key throws on key[0].
				index2 = (key[keyIndex] + box[i] + index2) % 256;
         
				byte temp = box[i];
				box[i] = box[index2];
				box[index2] = temp;

				keyIndex = (keyIndex + 1) % key.Length % 256;
			}

		}

		public int InputBlockSize
		{
			get
			{
				return 1024;
			}
		}

		public int OutputBlockSize
		{
			get
			{
				return 1024;
			}
		}

		/// <summary>
		/// False because the state after a call belongs to the current keystream position, not to a
		/// fresh start.
		/// </summary>
		public bool CanReuseTransform
		{
			get
			{
				return false;
			}
		}

		public bool CanTransformMultipleBlocks
		{
			get
			{
				return true;
			}
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// XOR with the keystream makes encryption and decryption the same operation. Each
			// input byte is read before its output slot is written, so one buffer and offset may
			// serve as both, as DecryptStream.Read uses it. Any count works, whatever the 1024
			// block sizes say.
			for (int i = 0; i < inputCount; i++)
			{
				x = (x + 1) % 256;
				int a = box[x];
				y = (y + a) % 256;
				int b = box[y];
				box[y] = (byte)a; 
				a = (a + b) % 256;
				box[x] = (byte)b;

				outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ box[a]);
			}

			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// Advances the same state as TransformBlock, so it can be called repeatedly.
			byte[] outputBuffer = new byte[inputCount];

			TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);

			return outputBuffer;
		}
	}

	internal class DecryptStream : System.IO.Stream
	{
		protected System.IO.Stream baseStream;
		protected long position;
		/// <summary>
		/// Static, so all instances share it as a scratch target for skipped bytes. Its contents
		/// are never used.
		/// </summary>
		private static byte[] skipBuffer = new byte[4096]; // shared empty buffer

		public override bool CanRead
		{
			get
			{
				return baseStream.CanRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return baseStream.CanWrite;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}
		public override long Position
		{
			get
			{
				return position;
			}
			set
			{
				if (value < position)
				{ // we need this because we don't know the decoded steam length
					throw new Exception("Backwards seeking is not supported on Decoder Streams");
				}
				// Skips forward in chunks of at most 4096 bytes. Example: at position 100, setting
				// 5100 reads 4096 bytes, then 904. Running out of data throws IOException.
				long r = value - position;
				while (r > 0)
				{
					int l = Read(skipBuffer, 0, r > 4096 ? 4096 : (int)r);
					if (l == 0) throw new System.IO.IOException("Seek out of range");
					r -= l;
				} // while r
				position = value;
			}
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{ 
			long x = 0;
			switch (origin)
			{
				case System.IO.SeekOrigin.Begin:
					x = offset;
					break;
				case System.IO.SeekOrigin.Current:
					x = position + offset;
					break;
				case System.IO.SeekOrigin.End:
					throw new System.InvalidOperationException("Decoder streams don't support seeking from end since the stream length is unknown");
				default:
					throw new System.ArgumentException("Unsupported seek origin");
			}
			if (x < position)
			{ 
				// we need this because we don't know the decoded steam length
				throw new Exception("Backwards seeking is not supported on Decoder Streams");
			}
			return Position = x;
		}

		public override long Length
		{
			get
			{
				// Each decrypted byte maps to one base byte, so the base stream's length is
				// reported.
				return baseStream.Length;
			}
		}
		public override void Flush()
		{
			baseStream.Flush();
		}
		public override void SetLength(long Length)
		{
			baseStream.SetLength(Length);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Uses the same transform as Read, so writes continue the shared keystream. Position
			// is not changed.
			baseStream.Write(transform.TransformFinalBlock(buffer, offset, count), 0, count);
		}

		private System.Security.Cryptography.ICryptoTransform transform;
		public override int Read(byte[] buffer, int offset, int count)
		{
			int l = baseStream.Read(buffer, offset, count);
			// Only the l bytes actually read are decrypted and counted.
			transform.TransformBlock(buffer, offset, l, buffer, offset);
			position += l;

			return l;
		}
		private byte[] key;
		public void Reset()
		{
			// Restarts the keystream from its first byte; position and the base stream are left
			// where they are.
			transform = new Rc4Transform(key);
		}

		public DecryptStream(System.IO.Stream stream, byte[] keyBytes)
		{
			baseStream = stream;
			// Cloned so that later changes to the caller's array do not alter what Reset uses.
			key = (byte[])keyBytes.Clone();
			Reset();
		}
	}
}
