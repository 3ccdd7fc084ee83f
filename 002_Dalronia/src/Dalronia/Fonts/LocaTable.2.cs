/*
 * Reads and writes the list of glyph data offsets. The list holds one more entry than the glyph
 * count, so glyph i occupies offsets[i] up to offsets[i+1]. Format 0 stores each offset halved in
 * 16 bits and format 1 stores it whole in 32 bits; in memory the offsets are always real byte
 * offsets.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
   // index to location
   // loca table
   internal class LocaTable : IFontWriter
   {
      int indexFormat;
      List<int> offsets = new List<int>();
      public LocaTable()
      {
      }
      public LocaTable(System.IO.Stream stream, int glyphCount, int indexFormat)
      {
         this.indexFormat = indexFormat;
         // Two bytes per entry for format 0 and four for format 1, so 3 glyphs in format 0 need 8
         // bytes. Any other format reads nothing and leaves offsets empty.
         byte[] buffer = new byte[(2 * indexFormat + 2) * (glyphCount + 1)];
         switch (indexFormat)
         {
            case 0:
               {
                  stream.Read(buffer, 0, 2 * (glyphCount + 1));
                  for (int i = 0; i < glyphCount + 1; i++)
                  {
                     // Doubled back into a byte offset, so a stored 50 means offset 100.
                     offsets.Add((int)BigEndianReader.ReadUInt16(buffer, i * 2) * 2);
                  }
               }
               break;
            case 1:
               {
                  stream.Read(buffer, 0, 4 * (glyphCount + 1));
                  for (int i = 0; i < glyphCount + 1; i++)
                  {
                     offsets.Add((int)BigEndianReader.ReadUInt32(buffer, i * 4));
                  }
               }
               break;
            default: break;
         }
      }

      [SinceVersion]
      public int IndexFormat
      {
         get { return indexFormat; }
         set { indexFormat = value; }
      }
      [SinceVersion]
      public List<int> Offsets
      {
         get { return offsets; }
         set { offsets = value; }
      }
      public void Save(System.IO.Stream stream, IFontInfo fontInfo)
      {
         // Writes whatever Offsets holds, without checking its count against any glyph count.
         switch (IndexFormat)
         {
            case 0:
               {
                  for (int i = 0; i < offsets.Count; i++)
                  {
                     // Halved for format 0, so offsets must be even to survive; an odd 101 would
                     // be written as 50 and read back as 100.
                     BigEndianWriter.WriteUInt16(stream, (uint)(offsets[i] / 2));
                  }
               }
               break;
            case 1:
               {
                  for (int i = 0; i < offsets.Count; i++)
                  {
                     BigEndianWriter.WriteUInt32(stream, (uint)offsets[i]);
                  }
               }
               break;
            default: break;
         }
      }
      public double Version
      {
         get { return 0; }
      }
   }
}
