/*
 * Holds per-size device records with one width byte per glyph. Records are read using the record
 * length given in the header and written back packed, at glyph count plus two bytes each.
 * RemapGlyphs rewrites every record's widths to a new glyph order before Save, and Save uses the
 * updated size as the written record length.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
  internal class DeviceMetricsTable : IFontWriter
  {
    int version, recordCount, recordLength, size;
    #region Fields and properties

    /// <summary>
    /// For each record, new position i takes the width of old glyph indexList[i]; for example,
    /// indexList [0, 3] keeps glyphs 0 and 3 as positions 0 and 1. Every index must be below the
    /// current width count. Because DeviceRecord is a class, the loop can replace Widths in place.
    /// </summary>
    public void RemapGlyphs(List<int> indexList) {
      size = indexList.Count;

      byte[] newRecord;

      foreach (DeviceRecord r in records) {
        newRecord = new byte[size];
        for (int i = 0; i < size; i++) {
          newRecord[i] = r.Widths[indexList[i]];
        }
        r.Widths = newRecord;
      }
    }

    public class DeviceRecord {
      private byte pixelSize;
      private byte maxWidth;
      private byte[] widths;

      public byte PixelSize {
        get { return pixelSize; }
        set { pixelSize = value; }
      }

      public byte MaximumWidth {
        get { return maxWidth; }
        set { maxWidth = value; }
      }

      public byte[] Widths {
        get { return widths; }
        set { widths = value; }
      }
    }

    [CffMember]
    public double Version { get { return version; } }
    [CffMember]
    public int RecordCount { get { return recordCount; } }
    public int SizeDeviceRecord { get { return recordLength; } }
    [CffMember]
    public List<DeviceRecord> Records { get { return records; } }
    #endregion

    List<DeviceRecord> records = new List<DeviceRecord>();

    #region Constructors
    public DeviceMetricsTable(Stream source, int glyphNum)
    {
      size = glyphNum;
      version = BigEndianReader.ReadInt16(source);

      if (version != 0) throw new Exception("Unknown HDMX table format");
      recordCount = (int)BigEndianReader.ReadUInt16(source);
      recordLength = (int)BigEndianReader.ReadUInt32(source);
      // The product is computed in long arithmetic, so recordCount*(size+2) cannot overflow.
      if (size < 0 || (long)recordCount * (size + 2) > source.Length - source.Position)
        throw new Exception("Invalid HDMX table data");
      for (int i = 0; i < recordCount; i++) {
        DeviceRecord r = new DeviceRecord();
        r.PixelSize = (byte)source.ReadByte();
        r.MaximumWidth = (byte)source.ReadByte();
        r.Widths = new byte[size];
        source.Read(r.Widths, 0, size);
        // Bytes beyond the pixel size, maximum width and widths are skipped. With 5 glyphs and a
        // record length of 8, 7 bytes are read and 1 is skipped.
        if (recordLength > size + 2) source.Seek(recordLength - (size + 2), SeekOrigin.Current);
        records.Add(r);
      }
    }

    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {

    BigEndianWriter.WriteInt16(stream, version);
    BigEndianWriter.WriteUInt16(stream, (uint)recordCount);
    // Records are written with no padding, so the length field is size+2 whatever length was read.
    BigEndianWriter.WriteUInt32(stream, (uint)(size + 2));
    foreach (DeviceRecord r in Records)
    {
      stream.WriteByte(r.PixelSize);
      stream.WriteByte(r.MaximumWidth);
      stream.Write(r.Widths, 0, size);
    }
    }
    #endregion

  }
}
