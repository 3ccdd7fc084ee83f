/*
 * Keeps a whole program table as one opaque block of bytes and writes it back unchanged, reporting
 * version 0.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;

namespace Dalronia.Fonts
{
   internal class FontProgramTable : IFontWriter
   {
      BinaryPayload program;
      public FontProgramTable(System.IO.Stream stream)
      {
         // The buffer is sized to the stream's full length, and the bytes are read from the
         // stream's current position.
         int length = (int)stream.Length;
         byte[] buffer = new byte[length];
         stream.Read(buffer, 0, length);
         program = new BinaryPayload(buffer);
      }

      [SinceVersion]
      public BinaryPayload Program
      {
         get { return program; }
      }
      public void Save(System.IO.Stream stream, IFontInfo fontInfo)
      {
         program.Save(stream);
      }
      public double Version
      {
         get { return 0; }
      }
   }
}
