/*
 * Reads a binary record tagged 61447 as a fixed sequence of little-endian fields, then optionally
 * reads one more record after it.
 */
using System;

namespace Imaging.Records
{
  /// <summary>
  /// Marks this class as the reader for block tag 61447.
  /// </summary>
  [BlockTag(new ushort[] { 61447 })]
  public class PictureHeader : BinaryRecord
  {
    public enum OrientationMode : int
    {
      Default = 0,

      Custom = 1,

      Maximum = 255
    }

    public enum PenStyle : int
    {
      Null = 0,

      Solid = 1,

      Dash = 2,

      Dot = 3,

      DashDot = 4,

      DashDotDot = 5,

      Double = 6,

      Thick = 7,

      Hatch = 17,

      Pattern = 18,

      Gradient = 32,

      CustomStyle = 255

    }

    public enum SizeClass : int
    {
      Empty = 0,

      Small = 534,

      Medium = 980,

      Large = 1346,

      XLarge = 1760,

      Wide = 1130,

      Tall = 1130,

      Huge = 1960,

      Jumbo = 1762,

      Giant = 1764,

      Maximum = 2048

    }

    public enum ExtendFlag : int
    {
      Off = 0,

      Semi = 254,

      Full = 255

    }

    public PenStyle StartStyle;

    public PenStyle EndStyle;

    public byte[] Guid; // MSOGUID (1 Byte * 16)

    public Int16 Version;

    public UInt32 Width;

    public UInt32 BoundsLeft;
    public UInt32 BoundsTop;
    public OrientationMode Orientation; 
    public byte Flag1;
    public byte Flag2;
    public byte Flag3;
    
    public byte[] Data;

    public byte[] Tail;
    public byte Marker;

    public Int16 Left;
    public Int16 Top;
    public byte Pad1;
    public byte Pad2;    
    public BinaryRecord NextRecord;
    

    // The fields are read in declaration order and take exactly 36 bytes: 1, 1, 16, 2, three times
    // 4, 1, and three times 1.
    public PictureHeader(System.IO.BinaryReader reader, uint Size, uint Type, uint version, uint Position)
      : base(reader, Size, Type, version, Position)
    {
      // A raw byte is cast to PenStyle, so values not named in the enum, such as 8, are kept
      // unchanged.
      StartStyle = (PenStyle)Reader.ReadByte();
      EndStyle = (PenStyle)Reader.ReadByte();
      Guid = Reader.ReadBytes(0x10);

      Version = Reader.ReadInt16();
      Width = Reader.ReadUInt32();
      BoundsLeft = Reader.ReadUInt32();
      BoundsTop = Reader.ReadUInt32();
      // A single byte is cast to OrientationMode, so its range is 0 to 255.
      Orientation = (OrientationMode)Reader.ReadByte();
      Flag1 = Reader.ReadByte();
      Flag2 = Reader.ReadByte();
      Flag3 = Reader.ReadByte();

      // The threshold 36 equals the number of bytes read above. When n6190 is larger, one further
      // record is read from the same reader into NextRecord.
      if (n6190 > 36)
      {
        NextRecord = BinaryRecord.ReadRecord(Reader, 0);
      }
    }
  }
}
