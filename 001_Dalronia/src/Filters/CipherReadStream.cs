/*
 * Decrypts a wrapped stream as it is read. Read pulls bytes from innerStream and runs them through
 * an Rc4Transform in place, advancing position by the number of bytes read. The cipher state only
 * moves forward, so seeking is done by reading and discarding data, and backward moves throw.
 * Reset rebuilds the transform from the saved key so the keystream starts over; the constructor
 * calls it, so a new stream is ready to read.
 */
using System;
using System.Security.Cryptography;

namespace Dalronia.Filters
{
	internal class CipherReadStream : System.IO.Stream
	{
		protected System.IO.Stream innerStream;
		/// <summary>
		/// Counts bytes delivered by Read, including those consumed by forward seeks; it is kept
		/// here and never taken from innerStream.
		/// </summary>
		protected long   		   position;
	
		private byte[]         key;
		private ICryptoTransform cipher;

		#region Stream apis
		public override bool CanRead 
		{
			get 
			{
				return innerStream.CanRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return innerStream.CanWrite;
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
				{
					throw new Exception("Backwards seeking is not supported on Decoder Streams");
				}
				
				// Skips forward in reads of at most 4096 bytes into skipBuffer, and each read also
				// advances the keystream. Moving from 0 to 10000 reads 4096, 4096 and then 1808
				// bytes. A read that returns 0 before delta reaches zero throws.
				long delta = value - position;
				while (delta > 0)
				{
					int loop;
					int count = (int) (delta > 4096 ? 4096 : delta);

					loop = Read(skipBuffer, 0, count);

					if (loop  == 0)
					{
						throw new System.IO.IOException("Seek out of range");
					}

					delta -= loop;
				}

				position = value;
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin) 
		{
			long target = 0;

			switch(origin)
			{
				case System.IO.SeekOrigin.Begin:
					target = offset;
					break;

				case System.IO.SeekOrigin.Current:
					target = (position + offset);
					break;

				case System.IO.SeekOrigin.End:
					throw (new InvalidOperationException("Decoder streams don't support seeking from end since the stream length is unknown"));

				default:
					throw new ArgumentException("Unsupported seek origin");
			}

			if (target < position)
			{
				throw new Exception("Backwards seeking is not supported on Decoder Streams");
			}

			// Assigning through the Position setter gives Seek the same skip-by-reading and the
			// same backward check.
			return (Position = target);
		}
        
		public override long Length 
		{
			get 
			{
				return innerStream.Length;
			}
		}

		public override void Flush() 
		{
			innerStream.Flush();
		}

		public override void SetLength(long Length) 
		{
			innerStream.SetLength(Length);
		}

		public override void Write(byte[] buffer , int offset , int count) 
		{
			byte[] transformed = cipher.TransformFinalBlock(buffer, offset, count);
			innerStream.Write(transformed, 0, count);
		}
        
		public override System.Int32 Read(System.Byte[] buffer , System.Int32 offset , System.Int32 count) 
		{
			int read = innerStream.Read(buffer, offset, count);
			// Only the bytes actually read are decrypted, in place in the caller's buffer at
			// offset.
			cipher.TransformBlock(buffer, offset, read, buffer, offset);
			position += read;
			return read;
		}

		/// <summary>
		/// Reset the encoder
		/// </summary>
		public void Reset() 
		{
			cipher = new Dalronia.Core.Rc4Transform(key);
		}

		#endregion
		
		/// <summary>
		/// The CAPI-Style standard constructor
		/// </summary>
		/// <param name="stream">underlying stream</param>
		/// <param name="cipherKey">cipher key</param>
		public CipherReadStream(System.IO.Stream stream , byte[] cipherKey) 
		{

			innerStream = stream;
			// The key is cloned so later changes to the caller's array cannot alter what Reset
			// rebuilds from.
			key = (byte[])cipherKey.Clone();

			Reset();
		}

		private static System.Byte[] skipBuffer = new byte[4096];
	}
}
