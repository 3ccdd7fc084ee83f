/*
 * Copies data byte by byte between two streams: decompression wraps the source in an
 * LzmaInputStream, and compression wraps the destination in an LzmaOutputStream. In both cases the
 * wrapper is disposed in a finally block.
 */
using System;
using System.IO;

namespace Compression.Codec
{
	internal sealed class LzmaCoder
	{
		private LzmaCoder()
		{
		}

		public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream)
		{
			if (inStream == null)
			{
				throw new System.ArgumentNullException("inStream");
			}

			if (outStream == null)
			{
				throw new System.ArgumentNullException("outStream");
			}

			// The caller's output stream is closed when decompression returns or throws.
			using (outStream)
			{
				LzmaInputStream a;
				a = new LzmaInputStream(inStream);

				try
				{
					int r;

					r = a.ReadByte();

					while (r != -1)
					{
						outStream.WriteByte((byte)r);
						r = a.ReadByte();
					}
				}
				finally
				{
					((IDisposable)a).Dispose();
				}
			}
		}

		public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, int level)
		{
			if (inStream == null)
			{
				throw new System.ArgumentNullException("inStream");
			}

			if (outStream == null)
			{
				throw new System.ArgumentNullException("outStream");
			}

			// Here it is the input stream that is closed on exit; the output stream itself is not
			// put in a using block.
			using (inStream)
			{
				LzmaOutputStream a;
				a = new LzmaOutputStream(outStream, level);

				try
				{
					int r;
					r = inStream.ReadByte();

					while (r != -1)
					{
						a.WriteByte((byte)r);
						r = inStream.ReadByte();
					}
				}
				finally
				{
					((IDisposable)a).Dispose();
				}
			}
		}
	}
}
