/*
 * Reads the whole stream as unsigned 16-bit offsets and writes each back as a 16-bit value.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
  internal class IndexToLocationTable : IFontWriter
  {
    #region Fields and properties

    [CffMember]
    public List<int> Offsets { get { return offsets; } }

    public double Version { get { return 0; } }
    #endregion

    List<int> offsets = new List<int>();

    #region Constructors

    public IndexToLocationTable(Stream source)
    {
      // Length is in bytes, so 10 bytes give 5 offsets, and an odd trailing byte is ignored.
      int length = (int)source.Length / 2;
      byte[] buffer = new byte[2];

      for (int i = 0; i < length; i++)
      {
        source.Read(buffer, 0, 2);
        // Masking with 0xFFFF turns the signed read into a value from 0 to 65535.
        offsets.Add(BigEndianReader.ReadInt16(buffer) & 0xFFFF);
      }
    }
    #endregion

    #region Save
    public void Save(System.IO.Stream stream, IFontStamp font)
    {
      for (int i = 0; i < Offsets.Count; i++)
      {
        BigEndianWriter.WriteInt16(stream, (int)Offsets[i]);
      }
    }
    #endregion
  }
}
