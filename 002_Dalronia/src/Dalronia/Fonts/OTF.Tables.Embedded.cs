/*
 * Loads a table laid out as a 6-byte header, a 4-byte tag group per record, a 16-bit offset per
 * record and, at each offset, a block of glyph metric pairs. The constructor reads one offset,
 * seeks to its block, reads the block and seeks back, so the offsets are consumed in sequence.
 * Save rebuilds the same layout, recomputing the offsets from the pair counts instead of reusing
 * the ones that were read.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
  internal class EmbeddedTable : IFontWriter
  {
    #region Fields and properties

    int version;
    int unitCount;
    int recordCount;
    List<EmbeddedEntry> entries = new List<EmbeddedEntry>();

    [CffMember]
    public double Version { get { return version; } }
    [CffMember]
    public int UnitCount { get { return unitCount; } }
    [CffMember]
    public int RecordCount { get { return recordCount; } }
    [CffMember]
    public List<EmbeddedEntry> Entries { get { return entries; } }

    public struct MetricPair
    {
      public int Glyph;
      public int First;
      public int Second;
    }

    public struct EmbeddedEntry
    {
      public byte CharSet;
      public byte Tag1;
      public byte Tag2;
      public byte Tag3;
      public int PairCount;
      public byte Options1;
      public byte Options2;
      public MetricPair[] Pairs;
    }
    #endregion

    #region Constructors

    public EmbeddedTable(Stream source)
    {
      // A null or empty source leaves all counts at zero and the entry list empty, so Save then
      // writes only a 6-byte header of zeros.
      if (source == null || source.Length == 0)
        return;

      version = (int)BigEndianReader.ReadUInt16(source);
      unitCount = (int)BigEndianReader.ReadUInt16(source);
      recordCount = (int)BigEndianReader.ReadUInt16(source);

      // This check and the later ones multiply in long arithmetic, so a large count cannot
      // overflow before it is compared with the bytes left.
      if (4L * recordCount > source.Length - source.Position)
        throw new Exception("Invalid embedded table data");

      byte[] header = new byte[4 * recordCount];
      source.Read(header, 0, 4 * recordCount);

      for (int i = 0; i < recordCount; i++)
      {
        EmbeddedEntry entry = new EmbeddedEntry();
        entry.CharSet = header[i * 4];
        entry.Tag1 = header[i * 4 + 1];
        entry.Tag2 = header[i * 4 + 2];
        entry.Tag3 = header[i * 4 + 3];

        // The offset counts from the start of the stream, because the seek below uses
        // SeekOrigin.Begin.
        int offset = (int)BigEndianReader.ReadUInt16(source);
        long position = source.Position;
        if (offset + 4L > source.Length)
          throw new Exception("Invalid embedded table data");
        source.Seek(offset, SeekOrigin.Begin);

        entry.PairCount = (int)BigEndianReader.ReadUInt16(source);
        entry.Options1 = (byte)source.ReadByte();
        entry.Options2 = (byte)source.ReadByte();
        if (6L * entry.PairCount > source.Length - source.Position)
          throw new Exception("Invalid embedded table data");
        entry.Pairs = new MetricPair[entry.PairCount];
        for (int j = 0; j < entry.PairCount; j++)
        {
          entry.Pairs[j].Glyph = (int)BigEndianReader.ReadUInt16(source);
          entry.Pairs[j].First = BigEndianReader.ReadInt16(source);
          entry.Pairs[j].Second = BigEndianReader.ReadInt16(source);
        }

        // Restoring the saved position is what makes the next iteration read the following offset
        // rather than pair data.
        source.Seek(position, SeekOrigin.Begin);
        entries.Add(entry);
      }
    }
    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {
      BigEndianWriter.WriteUInt16(stream, (uint)version);
      BigEndianWriter.WriteUInt16(stream, (uint)unitCount);
      // recordCount is written as stored while the loops below walk entries, so the two must agree
      // for the written offsets to point at the written blocks.
      BigEndianWriter.WriteUInt16(stream, (uint)recordCount);

      foreach (EmbeddedEntry entry in entries)
      {
        stream.WriteByte(entry.CharSet);
        stream.WriteByte(entry.Tag1);
        stream.WriteByte(entry.Tag2);
        stream.WriteByte(entry.Tag3);
      }

      // Blocks start after the 6-byte header, plus 4 tag bytes and 2 offset bytes per record,
      // which is 6*(recordCount+1). With 2 records the first block is at 18; if it holds 3 pairs,
      // the next starts at 18+4+18 = 40.
      int offset = 6 * (recordCount + 1);
      foreach (EmbeddedEntry entry in entries)
      {
        BigEndianWriter.WriteUInt16(stream, (uint)offset);
        offset += 4 + 6 * entry.Pairs.Length;
      }

      foreach (EmbeddedEntry entry in entries)
      {
        BigEndianWriter.WriteUInt16(stream, (uint)entry.PairCount);
        stream.WriteByte(entry.Options1);
        stream.WriteByte(entry.Options2);
        for (int j = 0; j < entry.Pairs.Length; j++)
        {
          BigEndianWriter.WriteUInt16(stream, (uint)entry.Pairs[j].Glyph);
          BigEndianWriter.WriteInt16(stream, entry.Pairs[j].First);
          BigEndianWriter.WriteInt16(stream, entry.Pairs[j].Second);
        }
      }
    }
    #endregion
  }
}
