/*
 * Keeps a whole glyph data table as one opaque block of bytes and writes it back unchanged,
 * reporting version 0.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;

namespace Dalronia.Fonts
{
   internal class GlyphTable : IFontWriter
   {
      BinaryPayload data;
      public GlyphTable(System.IO.Stream stream)
      {
         // The buffer is sized to the stream's full length, and the bytes are read from the
         // stream's current position.
         int length = (int)stream.Length;
         byte[] buffer = new byte[length];
         stream.Read(buffer, 0, length);
         data = new BinaryPayload(buffer);
      }

      [SinceVersion]
      public BinaryPayload GlyphData
      {
         get { return data; }
      }
      public void Save(System.IO.Stream stream, IFontInfo fontInfo)
      {
         data.Save(stream);
      }
      public double Version
      {
         get { return 0; }
      }
   }
}
