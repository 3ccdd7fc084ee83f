/*
 * Reads and writes a list of glyph offsets in the encoding chosen by offsetFormat: 0 stores 16-bit
 * entries at half their value, and 1 stores plain 32-bit entries.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
	internal class LocaTable : IFontWriter
	{

		int offsetSize;
		List<int> offsets = new List<int>();

		public LocaTable()
		{ }

		public LocaTable(Stream stream, int glyphCount, int offsetFormat)
		{

			offsetSize = offsetFormat;
			// Allocates room for glyphCount + 1 entries, two bytes each for format 0 and four for
			// format 1, so glyphCount 3 in format 0 gives 8 bytes. Any other format reads nothing
			// and leaves the list empty.
			byte[] aBytes = new byte[(2 * offsetFormat + 2) * (glyphCount + 1)];
			int i;
			int j;
			switch (offsetFormat)
			{
				// offset format

				case 0:
					stream.Read(aBytes, 0, 2 * (glyphCount + 1));
					for (i = 0; i < glyphCount + 1; i++)
					{
						offsets.Add(FontReader.ReadUInt16(aBytes, i * 2) * 2);
					}
					break;

				case 1:
					stream.Read(aBytes, 0, 4 * (glyphCount + 1));
					for (j = 0; j < glyphCount + 1; j++)
					{
						offsets.Add((int)FontReader.ReadUInt32(aBytes, j * 4));
					}
					break;
			}

		}

		[CffMember]
		public int OffsetSize
		{
			get { return offsetSize; }
			set { offsetSize = value; }
		}

		[CffMember]
		public List<int> Offsets
		{
			get { return offsets; }
			set { offsets = value; }
		}

		public void Save(Stream stream, IFontStamp stamp)
		{
			switch (OffsetSize)
			{

				// offset format

				case 0:
					for (int i = 0; i < offsets.Count; i++)
					{
						// Halving undoes the doubling done on read, so an offset of 32 is written
						// as 16; an odd offset loses its low bit here.
						FontWriter.WriteUInt16(stream, (uint)(offsets[i] / 2));
					}
					break;

				case 1:
					for (int i = 0; i < offsets.Count; i++)
					{
						FontWriter.n4901(stream, (uint)offsets[i]);
					}
					break;

			}
		}

		public double Version
		{
			get
			{
				return 0;
			}
		}

	}

}
