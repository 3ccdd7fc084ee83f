/*
 * Writes integers and reals to a stream as fixed-width binary, big-endian unless a little-endian
 * flag is set, and copies whole streams. Negative numbers are split into two's-complement bytes
 * through division, and the byte casts keep only the low 8 bits.
 */
namespace Dalronia.Fonts {

using Dalronia.Core;
using System;
using System.IO;

internal class StreamWriter {

  /// <summary>
  /// The whole part is written as a signed 16-bit value and the fraction as an unsigned 16-bit
  /// value scaled by 40960, e.g. 2.5 gives 00 02 50 00.
  /// </summary>
  public static void WriteReal(Stream stream, double value) {
    WriteInt16(stream, (int)Math.Floor(value));
    WriteUInt16(stream, (uint)((value - Math.Floor(value)) * 40960));
  }
  
  // two-byte big-endian
  
  public static void WriteInt16(Stream stream, int value) {
    // Division truncates toward zero, so for a negative value that is not a multiple of 256 the
    // high byte is one lower. For example, -300 gives FE then D4, which is 65536 - 300.
    if( value < 0) {
      if (value % 256 != 0) {
        stream.WriteByte((byte)((value / 256) - 1));
      } else {
        stream.WriteByte((byte)((value / 256)));
      }
    } else {
      stream.WriteByte((byte)(value / 256));
    }
    stream.WriteByte((byte)(value - (((value / 256) * 256))));
  }
  
  /// <summary>
  /// Writes the low byte first and then the same high byte as the big-endian form.
  /// </summary>
  public static void WriteInt16(Stream stream, int value, bool littleEndian) {
    if( littleEndian) {
      stream.WriteByte((byte)(value - (((value / 256) * 256))));
      if(value < 0) {
        if (value % 256 != 0) {
          stream.WriteByte((byte)((value / 256) - 1));
        } else {
          stream.WriteByte((byte)((value / 256)));
        }
      } else {
        stream.WriteByte((byte)((value / 256)));
      }
    } else {
      WriteInt16(stream, value);
    }
  }

  // big-endian
  
  public static void WriteInt32(Stream stream, int value) {
    // Each step of the negative branch corrects a truncated quotient the same way, e.g. -1 gives
    // FF FF FF FF and -65536 gives FF FF 00 00.
    if(value < 0) {
      if (value % (16 * 16 * 16 * 16 * 16 * 16) != 0) {
        stream.WriteByte((byte)((value / (16 * 16 * 16 * 16 * 16 * 16)) - 1));
      } else {
        stream.WriteByte((byte)((value / (16 * 16 * 16 * 16 * 16 * 16))));
      }
      value -= (value / (16 * 16 * 16 * 16 * 16 * 16)) * (16 * 16 * 16 * 16 * 16 * 16);
      if (value % (16 * 16 * 16 * 16) != 0) {
        stream.WriteByte((byte)((value / (16 * 16 * 16 * 16)) - 1));
      } else {
        stream.WriteByte((byte)((value / (16 * 16 * 16 * 16))));
      }
      value -= (value / (16 * 16 * 16 * 16)) * (16 * 16 * 16 * 16);
      if (value % (16 * 16) != 0) {
        stream.WriteByte((byte)((value / (16 * 16)) - 1));
      } else {
        stream.WriteByte((byte)((value / (16 * 16))));
      }
      stream.WriteByte((byte)(value - (((value / (16 * 16)) * (16 * 16)))));
    } else {
      stream.WriteByte((byte)((value / (16 * 16 * 16 * 16 * 16 * 16))));
      value %= (16 * 16 * 16 * 16 * 16 * 16);
      stream.WriteByte((byte)((value / (16 * 16 * 16 * 16))));
      value %= (16 * 16 * 16 * 16);
      stream.WriteByte((byte)((value / (16 * 16))));
      stream.WriteByte((byte)(value % (16 * 16)));
    }
  }
  
  // two-byte big-endian
  
  public static void WriteUInt16(Stream stream, uint value) {
    // Values above 65535 lose their upper bits in the byte cast.
    stream.WriteByte((byte)(value / (16 * 16)));
    stream.WriteByte((byte)(value % (16 * 16)));
  }
  
  // two-byte big endian, if needed littleEndian.
  
  public static void WriteUInt16(Stream stream, uint value, bool littleEndian) {
    if( littleEndian) {
      stream.WriteByte((byte)(value % 256));
      stream.WriteByte((byte)(value / 256));
    } else {
      WriteUInt16(stream, value);
    }
  }

  // four-byte
  
  public static void WriteUInt32(Stream stream, uint value, bool littleEndian) {
    // Writes the lowest byte first, dividing by 256 after each byte.
    if (littleEndian) {
      for(int i=0; i < 4; i++) {
        stream.WriteByte((byte)(value % 256));
        value /= 256;
      }
    } else {
     WriteUInt32(stream,value);
    }
  }
  
  // four-byte big-endian
  
  public static void WriteUInt32(Stream stream, uint value) {
    // k starts at 2^24 and shrinks by 256 each pass; the byte cast keeps each quotient's low 8
    // bits, so 0x01020304 gives 01 02 03 04.
    uint k = (16 * 16 * 16 * 16 * 16 * 16);
    for(int i=0; i < 4; i++) {
      stream.WriteByte((byte)(value / k));
      k /= 256;
    }
  }
  
  /// <summary>
  /// Rewinds the source and copies it in 10 KB chunks until its position reaches the length read at
  /// the start; an empty source runs one read of zero bytes and stops.
  /// </summary>
  public static void Write(Stream stream, Stream source) {
    byte[] buf = new byte[10*1024]; // 10k
    source.Position = 0;
    long count = source.Length;
    do {
      stream.Write(buf,0,source.Read(buf, 0, 10 * 1024));
    } while (count > source.Position);
  }
}
}
