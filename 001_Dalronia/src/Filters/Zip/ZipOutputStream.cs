namespace Dalronia.Filters.Zip
{
	using System;
	using System.Collections;
	using System.IO;
	using System.IO.Compression;
	using System.Text;

	/// <summary>
	/// How the data of an entry is stored: as it is (0) or deflated (8), the ZIP method numbers.
	/// </summary>
	internal enum CompressionMethod
	{
		Stored = 0,
		Deflated = 8
	}

	/// <summary>
	/// One file of a ZIP package: its name (with forward slashes) and how its data is stored.
	/// </summary>
	internal class ZipEntry
	{
		private string name;
		private CompressionMethod method = CompressionMethod.Deflated;
		private DateTime time = DateTime.Now;

		public ZipEntry(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			this.name = name.Replace('\\', '/');
		}

		public string Name
		{
			get { return name; }
		}

		public CompressionMethod CompressionMethod
		{
			get { return method; }
			set { method = value; }
		}

		internal DateTime DateTime
		{
			get { return time; }
		}
	}

	/// <summary>
	/// Writes a ZIP package to a stream that needs not seek: each entry's sizes and CRC follow its
	/// data in a data descriptor, and Close (or Finish) writes the central directory.
	/// </summary>
	internal class ZipOutputStream : Stream
	{
		private class EntryRecord
		{
			public byte[] Name;
			public CompressionMethod Method;
			public uint DosTime;
			public uint Crc;
			public long CompressedSize;
			public long Size;
			public long Offset;
			public long DataStart;
		}

		/// <summary>
		/// Counts what goes to the package stream, which may not tell its position.
		/// </summary>
		private class CountingStream : Stream
		{
			private ZipOutputStream owner;

			public CountingStream(ZipOutputStream owner) { this.owner = owner; }

			public override void Write(byte[] buffer, int offset, int count)
			{
				owner.WriteRaw(buffer, offset, count);
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}

		private static uint[] crcTable;

		private Stream output;
		private bool isStreamOwner = true;
		private long written;
		private ArrayList entries = new ArrayList();
		private EntryRecord current;
		private Stream currentData;
		private uint crc;
		private bool finished;

		public ZipOutputStream(Stream output)
		{
			if (output == null)
				throw new ArgumentNullException("output");
			this.output = output;
		}

		/// <summary>
		/// Whether Close also closes the package stream; true unless set otherwise.
		/// </summary>
		public bool IsStreamOwner
		{
			get { return isStreamOwner; }
			set { isStreamOwner = value; }
		}

		/// <summary>
		/// Ends the entry still open and writes the local header of the next one; its data follows
		/// through Write.
		/// </summary>
		public void PutNextEntry(ZipEntry entry)
		{
			if (finished)
				throw new InvalidOperationException("The ZIP package is already finished.");
			if (current != null)
				CloseEntry();
			current = new EntryRecord();
			current.Name = Encoding.UTF8.GetBytes(entry.Name);
			current.Method = entry.CompressionMethod;
			current.DosTime = ToDosTime(entry.DateTime);
			current.Offset = written;
			crc = 0xFFFFFFFF;

			WriteInt(0x04034b50);
			WriteShort(20);
			// Bit 3: sizes and CRC follow the data; bit 11: the name is UTF-8.
			WriteShort(0x0808);
			WriteShort((int)current.Method);
			WriteInt((int)current.DosTime);
			WriteInt(0);
			WriteInt(0);
			WriteInt(0);
			WriteShort(current.Name.Length);
			WriteShort(0);
			WriteRaw(current.Name, 0, current.Name.Length);

			current.DataStart = written;
			if (current.Method == CompressionMethod.Deflated)
				currentData = new DeflateStream(new CountingStream(this), level, true);
			else
				currentData = new CountingStream(this);
		}

		/// <summary>
		/// Ends the data of the open entry with its data descriptor.
		/// </summary>
		public void CloseEntry()
		{
			if (current == null)
				throw new InvalidOperationException("No open ZIP entry.");
			currentData.Close();
			current.Crc = crc ^ 0xFFFFFFFF;
			current.CompressedSize = written - current.DataStart;
			WriteInt(0x08074b50);
			WriteInt((int)current.Crc);
			WriteInt((int)current.CompressedSize);
			WriteInt((int)current.Size);
			entries.Add(current);
			current = null;
			currentData = null;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (current == null)
				throw new InvalidOperationException("No open ZIP entry.");
			UpdateCrc(buffer, offset, count);
			current.Size += count;
			currentData.Write(buffer, offset, count);
		}

		/// <summary>
		/// Writes the central directory; the package stream stays open.
		/// </summary>
		private CompressionLevel level = CompressionLevel.Optimal;

		public void SetLevel(int level) { this.level = level == 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal; }

		public void Finish()
		{
			if (finished)
				return;
			if (current != null)
				CloseEntry();
			long start = written;
			foreach (EntryRecord entry in entries)
			{
				WriteInt(0x02014b50);
				WriteShort(20);
				WriteShort(20);
				WriteShort(0x0808);
				WriteShort((int)entry.Method);
				WriteInt((int)entry.DosTime);
				WriteInt((int)entry.Crc);
				WriteInt((int)entry.CompressedSize);
				WriteInt((int)entry.Size);
				WriteShort(entry.Name.Length);
				WriteShort(0);
				WriteShort(0);
				WriteShort(0);
				WriteShort(0);
				WriteInt(0);
				WriteInt((int)entry.Offset);
				WriteRaw(entry.Name, 0, entry.Name.Length);
			}
			long size = written - start;
			WriteInt(0x06054b50);
			WriteShort(0);
			WriteShort(0);
			WriteShort(entries.Count);
			WriteShort(entries.Count);
			WriteInt((int)size);
			WriteInt((int)start);
			WriteShort(0);
			output.Flush();
			finished = true;
		}

		public override void Close()
		{
			if (output == null)
				return;
			Finish();
			if (isStreamOwner)
				output.Close();
			output = null;
			base.Close();
		}

		private void WriteRaw(byte[] buffer, int offset, int count)
		{
			output.Write(buffer, offset, count);
			written += count;
		}

		private void WriteShort(int value)
		{
			byte[] data = new byte[] { (byte)value, (byte)(value >> 8) };
			WriteRaw(data, 0, 2);
		}

		private void WriteInt(int value)
		{
			byte[] data = new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
			WriteRaw(data, 0, 4);
		}

		/// <summary>
		/// MS-DOS date and time: seconds/2, minutes, hours; day, month, years since 1980.
		/// </summary>
		private static uint ToDosTime(DateTime time)
		{
			if (time.Year < 1980)
				time = new DateTime(1980, 1, 1);
			return (uint)((time.Year - 1980) << 25 | time.Month << 21 | time.Day << 16
				| time.Hour << 11 | time.Minute << 5 | time.Second >> 1);
		}

		private void UpdateCrc(byte[] buffer, int offset, int count)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			uint value = crc;
			for (int i = offset; i < offset + count; i++)
				value = crcTable[(value ^ buffer[i]) & 0xFF] ^ (value >> 8);
			crc = value;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return output != null; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { output.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
