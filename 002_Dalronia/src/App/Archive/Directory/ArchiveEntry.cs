/*
 * Reads an archive's directory into a list of fixed-size records, each giving a DOS date, a data
 * offset and a size. The list seeks the source to the directory offset and builds entries one
 * after another from a shared reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using n80FE.n80FF.n84C1.n1F18;

namespace App.Archive.Directory
{
	internal class ArchiveEntry : EntryBase
	{
		public DosDateTime Date;
		public int Offset;
		public int Size;

		public ArchiveEntry(ArchiveReader reader, int entrySize)
			: base(reader, entrySize)
		{
			// The 4+2+4+4+4 bytes read here total 18, matching EntrySize.
			Date = new DosDateTime(Reader.ReadBytes(4));
			Reader.ReadBytes(2);
			Offset = Reader.ReadInt32();
			Size = Reader.ReadInt32();
			Reader.ReadInt32();
		}
	}

	internal class ArchiveEntryList : List<ArchiveEntry>
	{
		private const int EntrySize = 18;

		public ArchiveEntryList(ArchiveHeader header, SeekableSource source)
		{
			// Versions below 257 leave the list empty.
			if ((int)header.Version >= 257)
			{
				source.Seek(header.DirectoryOffset, SeekOrigin.Begin);
				ArchiveReader reader = new ArchiveReader(source);

				// A remainder is dropped: a DirectorySize of 40 gives 2 entries.
				int entryCount = header.DirectorySize / EntrySize;
				for (int index = 0; index < entryCount; index++)
				{
					Add(new ArchiveEntry(reader, EntrySize));
				}
			}
		}
	}
}
