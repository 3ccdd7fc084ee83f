/*
 * Parses the 54-byte font header into typed fields and writes them back big-endian in the same
 * order. Each timestamp is kept both as raw seconds and as a DateTime counted from an epoch built
 * in code. Save writes the raw created seconds unchanged and recomputes the modified seconds from
 * the IFontStamp passed in, or from the current time when it is null. The parameterless
 * constructor leaves every field at its default, so a table can be built in memory. HeadFlags
 * wraps the 16-bit flag word and turns its set bits into readable labels.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

namespace Dalronia.Fonts {
  internal class HeadTable : IFontWriter {
    #region Fields and properties

    private double version;
    private double fontRevision;
    private long checkSumAdjustment;
    private long magicNumer;
    private HeadFlags   flags;
    private int unitsPerEm;
    private DateTime    created;
    private DateTime    modified;
    private long createdSeconds;
    private long modifiedSeconds;
    /// <summary>
    /// rightLimit backs XMax; together with the other three limits it gives FontBBox.
    /// </summary>
    private int xMin, yMin, rightLimit, yMax, macStyle, lowestRecPpem, fontDirectionHint, indexToLocFormat, glyphDataFormat;

    /// <summary>
    /// Width and height are differences of the limits, so an xMin of -50 and an XMax of 1000 give a
    /// width of 1050.
    /// </summary>
    public Rectangle FontBBox { get { return new Rectangle(xMin, yMin, rightLimit - xMin, yMax - yMin); } }

    [CffMember]
    public double Version { get { return version; } set { version = value; } }
    [CffMember]
    public double FontRevision { get { return fontRevision; } set { fontRevision = value; } }
    [CffMember]
    public long CheckSumAdjustment { get { return checkSumAdjustment; } set { checkSumAdjustment = value; } }
    [CffMember]
    public long MagicNumber { get { return magicNumer; } set { magicNumer = value; } }
    [CffMember]
    public HeadFlags Flags { get { return flags; } set { flags = value; } }
    [CffMember]
    public int UnitsPerEm { get { return unitsPerEm; } set { unitsPerEm = value; } }
    [CffMember]
    public DateTime Created { get { return created; } set { created = value; } }
    [CffMember]
    public DateTime Modified { get { return modified; } set { modified = value; } }
    [CffMember]
    public int XMin { get { return xMin; } set { xMin = value; } }
    [CffMember]
    public int YMin { get { return yMin; } set { yMin = value; } }
    [CffMember]
    public int XMax { get { return rightLimit; } set { rightLimit = value; } }
    [CffMember]
    public int YMax { get { return yMax; } set { yMax = value; } }
    [CffMember]
    public int MacStyle { get { return macStyle; } set { macStyle = value; } }
    [CffMember]
    public int LowestRecPpem { get { return lowestRecPpem; } set { lowestRecPpem = value; } }
    [CffMember]
    public int FontDirectionHint { get { return fontDirectionHint; } set { fontDirectionHint = value; } }
    [CffMember]
    public int IndexToLocFormat { get { return indexToLocFormat; } set { indexToLocFormat = value; } }
    [CffMember]
    public int GlyphDataFormat { get { return glyphDataFormat; } set { glyphDataFormat = value; } }

    public struct HeadFlags {
      public int Value;

      public HeadFlags(int value) {
        Value = value;
      }

      /// <summary>
      /// Each set bit from 0x0001 to 0x1000 adds its label in bit order, and higher bits add
      /// nothing. So a Value of 0x0003 yields two labels, while 0x2000 yields none.
      /// </summary>
      public List<string> Description() {
        List<string> res = new List<string>();
        if ((Value & 0x0001) != 0) res.Add("<baseline for font at y=0>"); 
        if ((Value & 0x0002) != 0) res.Add("<left sidebearing at x=0>");
        if ((Value & 0x0004) != 0) res.Add("<instructions may depend on point size>");
        if ((Value & 0x0008) != 0) res.Add("<force ppem to integer values for all internal scaler math>");
        if ((Value & 0x0010) != 0) res.Add("<instructions may alter advance width>");
        if ((Value & 0x0020) != 0) res.Add("<baseline for font at y=0>");
        if ((Value & 0x0040) != 0) res.Add("<baseline for font at y=0>");
        if ((Value & 0x0080) != 0) res.Add("<font requires layout for correct linguistic rendering>");
        if ((Value & 0x0100) != 0) res.Add("<GX font which has one or more metamorphosis effects designated as happening by default>");
        if ((Value & 0x0200) != 0) res.Add("<font contains any strong right-to-left glyphs>");
        if ((Value & 0x0400) != 0) res.Add("<font contains Indic-style rearrangement effects>");
        if ((Value & 0x0800) != 0) res.Add("<font data is 'lossless'>");
        if ((Value & 0x1000) != 0) res.Add("<font converted>");
        return res;
      }
    }

    #endregion

    #region Constructors

    public HeadTable(Stream source) {
      byte[] table = new byte[54];
      // Fields are read at fixed offsets from this buffer. The version at offset 0 must be 1, or
      // loading throws.
      source.Read(table, 0, 54);

      version = BigEndianReader.ReadFixed(table);
      if (version != 1) throw new Exception("Unknown HEAD table format");
      fontRevision = BigEndianReader.ReadFixed(table, 4);
      checkSumAdjustment = BigEndianReader.ReadUInt32(table, 8);
      magicNumer = BigEndianReader.ReadUInt32(table, 12);
      flags = new HeadFlags((int)BigEndianReader.ReadUInt16(table, 16));
      unitsPerEm = (int)BigEndianReader.ReadUInt16(table, 18);
      // The timestamps are signed 64-bit counts of seconds, at offsets 20 and 28.
      createdSeconds = BigEndianReader.ReadInt64(table, 20);
      modifiedSeconds = BigEndianReader.ReadInt64(table, 28);
      created = DateTime.MinValue;

      TimeSpan ts;
      if (createdSeconds >= 0) {
        // One second is 10,000,000 ticks, so 86,400 seconds make a TimeSpan of exactly 1 day.
        ts = new TimeSpan(10000000 * createdSeconds);
        // A created value is accepted only when it is more than 0 and fewer than 100,000 whole
        // days after the epoch; otherwise Created stays DateTime.MinValue.
        if (ts.Days > 0 && ts.Days < 100000)
          created = new DateTime(1904, 1, 1, 11, 0, 0) + ts;
      } else modified = DateTime.MinValue;

      if (modifiedSeconds >= 0) {
        ts = new TimeSpan(10000000 * modifiedSeconds);
        // The modified value has no lower day bound. When it is out of range, Modified keeps its
        // default, which equals DateTime.MinValue.
        if (ts.Days < 100000)
          modified = new DateTime(1904, 1, 1, 11, 0, 0) + ts;
      }

      // Bytes 36 to 53 hold the four bounding limits and the remaining header fields, each as a
      // 16-bit value.
      xMin = BigEndianReader.ReadInt16(table, 36);
      yMin = BigEndianReader.ReadInt16(table, 38);
      rightLimit = BigEndianReader.ReadInt16(table, 40);
      yMax = BigEndianReader.ReadInt16(table, 42);
      macStyle = (int)BigEndianReader.ReadUInt16(table, 44);
      lowestRecPpem = (int)BigEndianReader.ReadUInt16(table, 46);
      fontDirectionHint = BigEndianReader.ReadInt16(table, 48);
      indexToLocFormat = BigEndianReader.ReadInt16(table, 50);
      glyphDataFormat = BigEndianReader.ReadInt16(table, 52);

    }

    public HeadTable() {
    }

    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {
      BigEndianWriter.WriteFixed(stream, version);
      BigEndianWriter.WriteFixed(stream, fontRevision);
      BigEndianWriter.WriteUInt32(stream, (uint)checkSumAdjustment);
      stream.Write(new byte[] {95, 15, 60, 245}, 0, 4); // magic constant
      BigEndianWriter.WriteUInt16(stream, (uint)flags.Value);
      BigEndianWriter.WriteUInt16(stream, (uint)unitsPerEm);

      // The epoch's ticks are subtracted from the stamp's ticks, and the result is divided by
      // 10,000,000 to get whole seconds, truncating. A difference of 25,000,000 ticks is written
      // as 2.
      long c = new DateTime(1904, 1, 1, 11, 0, 0, 0).Ticks;
      long m;
      if (font != null) m = font.Created.Ticks; else m = DateTime.Now.Ticks;

      m -= c; m /= 10000000;

      // The created seconds are written as read, or as 0 for a table made with the parameterless
      // constructor.
      BigEndianWriter.WriteInt64(stream, createdSeconds);
      BigEndianWriter.WriteInt64(stream, m);

      BigEndianWriter.WriteInt16(stream, xMin);
      BigEndianWriter.WriteInt16(stream, yMin);
      BigEndianWriter.WriteInt16(stream, rightLimit);
      BigEndianWriter.WriteInt16(stream, yMax);
      BigEndianWriter.WriteUInt16(stream, (uint)macStyle);
      BigEndianWriter.WriteUInt16(stream, (uint)lowestRecPpem);
      BigEndianWriter.WriteInt16(stream, fontDirectionHint);
      BigEndianWriter.WriteInt16(stream, indexToLocFormat);
      BigEndianWriter.WriteInt16(stream, glyphDataFormat);
    }
    #endregion
  }
}
