/*
 * Reads a fixed 54-byte big-endian header block from a stream into private fields, exposes each
 * field through a read-only property, and writes the fields back in Save in the same order and
 * widths. The constructor alone fills the state and nothing changes it afterwards, so a header
 * that is read and then saved goes out with the values it came in with. Numeric fields pass
 * through BigEndianReader and BigEndianWriter, the three text fields through Utils, and the last
 * two bytes are copied raw.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System.IO;

namespace Dalronia.Fonts
{
   internal class FontHeader : IFontWriter
   {
      /// <summary>
      /// Occupies bytes 0-3 of the block, since the next field starts at offset 4.
      /// </summary>
      private double version;
      /// <summary>
      /// Read as an unsigned 32-bit value but stored as int, so values above int.MaxValue turn
      /// negative; Save's (uint) cast restores them, e.g. 0xFFFFFFFF reads as -1 and is written
      /// back as 0xFFFFFFFF.
      /// </summary>
      private int size;
      private int width;
      private int pitch;
      private int flags;
      private int format;
      private int style;
      private int pitchAndFamily;
      private int characterSet;
      private string date;
      private int height;
      private string fileName;
      private int orientation;
      private int reserved;
      private string title;
      public FontHeader(System.IO.Stream stream)
      {
         byte[] data;

         // Layout: version at 0, size at 4, six 16-bit fields at 8-19, title 16 bytes at 20, date
         // 8 bytes at 36, file name 6 bytes at 44, two signed bytes at 50-51 and two raw bytes at
         // 52-53.
         data = new byte[54];
         stream.Read(data, 0, 54);

         version = BigEndianReader.ReadFixed(data);
         size = (int)BigEndianReader.ReadUInt32(data, 0x00000004);
         // The six 16-bit fields come out of the unsigned reader, so each holds 0 to 65535, and
         // Save writes them back with a (uint) cast.
         flags = (int)BigEndianReader.ReadUInt16(data, 0x00000008);
         format = (int)BigEndianReader.ReadUInt16(data, 0x0000000a);
         style = (int)BigEndianReader.ReadUInt16(data, 0x0000000c);
         width = (int)BigEndianReader.ReadUInt16(data, 0x0000000e);
         height = (int)BigEndianReader.ReadUInt16(data, 0x00000010);
         pitch = (int)BigEndianReader.ReadUInt16(data, 0x00000012);
         title = Utils.BytesRangeToString(data, 20, 16);
         date = Utils.BytesRangeToString(data, 36, 8);
         fileName = Utils.BytesRangeToString(data, 44, 6);
         // Read as signed bytes, so these two fields hold -128 to 127, while orientation and
         // reserved below keep the raw 0 to 255.
         pitchAndFamily = BigEndianReader.ReadSByte(data, 50);
         characterSet = BigEndianReader.ReadSByte(data, 51);
         orientation = data[52];
         reserved = data[53];
      }

      [SinceVersion]
      public double Version
      {
         get
         {
            return version;
         }
      }

      [SinceVersion]
      public int Size
      {
         get
         {
            return size;
         }
      }

      [SinceVersion]
      public int Flags
      {
         get
         {
            return flags;
         }
      }

      [SinceVersion]
      public int Format
      {
         get
         {
            return format;
         }
      }

      [SinceVersion]
      public int Style
      {
         get
         {
            return style;
         }
      }

      [SinceVersion]
      public int Width
      {
         get
         {
            return width;
         }
      }

      [SinceVersion]
      public int Height
      {
         get
         {
            return height;
         }
      }

      [SinceVersion]
      public int Pitch
      {
         get
         {
            return pitch;
         }
      }

      [SinceVersion]
      public string Title
      {
         get
         {
            return title;
         }
      }

      [SinceVersion]
      public string Date
      {
         get
         {
            return date;
         }
      }

      [SinceVersion]
      public string FileName
      {
         get
         {
            return fileName;
         }
      }

      [SinceVersion]
      public int PitchAndFamily
      {
         get
         {
            return pitchAndFamily;
         }
      }

      [SinceVersion]
      public int CharacterSet
      {
         get
         {
            return characterSet;
         }
      }

      [SinceVersion]
      public int Orientation
      {
         get
         {
            return orientation;
         }
      }

      [SinceVersion]
      public int Reserved
      {
         get
         {
            return reserved;
         }
      }

      /// <summary>
      /// Writes the fields in the constructor's order. The strings go out at whatever length
      /// Utils.StringToBytes returns, so the block keeps its 54 bytes only when those lengths come
      /// to 16, 8 and 6.
      /// </summary>
      public void Save( System.IO.Stream stream, IFontInfo info)
      {
         BigEndianWriter.WriteFixed(stream, version);
         BigEndianWriter.WriteUInt32(stream, (uint)size);
         BigEndianWriter.WriteUInt16(stream, (uint)flags);
         BigEndianWriter.WriteUInt16(stream, (uint)format);
         BigEndianWriter.WriteUInt16(stream, (uint)style);
         BigEndianWriter.WriteUInt16(stream, (uint)width);
         BigEndianWriter.WriteUInt16(stream, (uint)height);
         BigEndianWriter.WriteUInt16(stream, (uint)pitch);
         byte[] bytes = Utils.StringToBytes(title);
         stream.Write(bytes, 0, bytes.Length);
         bytes = Utils.StringToBytes(date);
         stream.Write(bytes, 0, bytes.Length);
         bytes = Utils.StringToBytes(fileName);
         stream.Write(bytes, 0, bytes.Length);

         BigEndianWriter.WriteSByte(stream, pitchAndFamily);
         BigEndianWriter.WriteSByte(stream, characterSet);

         stream.WriteByte((byte)orientation);
         stream.WriteByte((byte)reserved);
      }

   }
}
