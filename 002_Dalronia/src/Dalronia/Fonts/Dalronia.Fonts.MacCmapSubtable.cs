/*
 * Reads and writes a 256-entry byte-encoded character map subtable, in which the byte at position
 * n is the glyph for character code n. Load parses it once from the shared data stream. Save calls
 * Load first, so an unloaded table is read before it is written in the fixed 262-byte layout.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal class MacCmapSubtable : CMapSubtable
	{
		public MacCmapSubtable(Stream stream, int platformId, int encodingId, int offset) : base(stream, platformId, encodingId, offset)
		{
		}

		public MacCmapSubtable(int platform, int encoding) : base(platform, encoding)
		{
		}

		public override void Load()
		{
			if (IsLoaded)
			{
				return;
			}
			// Skips the two-byte format field to reach the length.
			DataStream.Seek(TableOffset + 2, System.IO.SeekOrigin.Begin);
			int length = (int)BigEndianReader.ReadUInt16(DataStream);
			// A 6-byte header plus 256 glyph bytes gives 262; any other length throws.
			if (length != 262)
			{
				throw new Exception("Incorrect CMAP Subtable format");
			}
			LanguageId = (int)BigEndianReader.ReadUInt16(DataStream);
			byte[] glyphs = new byte[256];
			DataStream.Read(glyphs, 0, 256);
			for (int code = 0; code < 256; code++)
			{
				Add(glyphs[code], code);
			}
			// Both arguments zero are added after the 256 entries, as the segmented subtable also
			// does.
			Add(0, 0);
			IsLoaded = true;
		}

		public override FontObjectKind Format
		{
			get
			{
				return FontObjectKind.CmapFormat0;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			BigEndianWriter.WriteUInt16(stream, 0U);
			BigEndianWriter.WriteUInt16(stream, 262U);
			BigEndianWriter.WriteUInt16(stream, (uint)LanguageId);
			for (int code = 0; code < 256; code++)
			{
				stream.WriteByte((byte)GetGlyph(code));
			}
		}
	}
}
