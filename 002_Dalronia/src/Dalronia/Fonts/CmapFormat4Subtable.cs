/*
 * Reads and writes a cmap subtable in the trimmed-table layout, which is a run of 16-bit glyph
 * indices for consecutive character codes. Load parses the header and array under a lock and adds
 * each nonzero glyph index for its code. Save calls Load first, then writes every code from
 * GetFirstCode (0) up to the highest loaded code, using whatever GetGlyphIndex returns for each
 * one, gaps included.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal class CmapFormat4Subtable: CmapSubtable
	{
		public CmapFormat4Subtable( Stream stream, int platformId, int encodingId, int Offset ) : base(stream, platformId, encodingId, Offset) {}

		private int GetFirstCode()
		{
			return 0;
		}

		private int GetLastCode()
		{
			int last = int.MinValue;
			foreach(int code in codeToGlyph.Keys)
				last = System.Math.Max(last, code);
			return last;
		}

		public override void Load()
		{
			lock(this)
			{
				if (isLoaded)
					return;
				// The seek skips the 16-bit format field, and the next read discards the length
				// field because entryCount alone sizes the array.
				stream.Seek( offset + 2, SeekOrigin.Begin );
				FontReader.ReadUInt16(stream);
				language = (int)FontReader.ReadUInt16(stream);
				int firstCode = (int)FontReader.ReadUInt16(stream);
				int entryCount = (int)FontReader.ReadUInt16(stream);
				byte[] glyphData = new byte[entryCount*2];
				stream.Read(glyphData, 0, entryCount*2);

				for (int i = 0; i < entryCount; i++)
				{
					uint value = FontReader.ReadUInt16(glyphData, i*2);
					int glyphIndex = (int)value;
					if (value != 0)
						Add(glyphIndex, firstCode+i);
				}
				// Code 0 is mapped to glyph 0 whatever the array held.
				Add(0, 0);
				isLoaded = true;
			}
		}

		public override CmapFormat Format
		{
			get { return CmapFormat.TrimmedTable; }
		}

		public override void Save(Stream output)
		{
			Load();
			FontWriter.WriteUInt16(output, 6);
			int firstCode = GetFirstCode();
			int entryCount = GetLastCode()-firstCode+1;
			// The cap keeps the written length within 16 bits: 32762 entries give 10 + 2*32762 =
			// 65534 bytes.
			if (entryCount > 65536/2-6)
				throw new System.Exception("Incorrect CMAP Subtable.");
			int length = 10+entryCount*2;
			FontWriter.WriteUInt16(output, (uint)length);

			FontWriter.WriteUInt16(output, (uint)language);
			FontWriter.WriteUInt16(output, (uint)firstCode);
			FontWriter.WriteUInt16(output, (uint)entryCount);
			for(int i = 0; i < entryCount; i++)
				FontWriter.WriteUInt16(output, (uint)GetGlyphIndex(firstCode+i));
		}
	}
}
