/*
 * Wraps a CffFontReader built over the table's stream and passes subsetting and saving straight to
 * it. The fontInfo argument to Save is not used, and the version is always 0.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
   internal class EncodingTable : IFontWriter
   {
      CffFontReader reader;
      public EncodingTable(System.IO.Stream stream)
      {
         reader = new CffFontReader(stream);
      }

      public void RetainGlyphs(List<int> glyphIds, IFontInfo fontInfo)
      {
         // The subset is done inside the reader, so a later Save writes only what the reader kept.
         reader.Subset(glyphIds, fontInfo);
      }
      [SinceVersion]
      public CffFontReader Map
      {
         get { return reader; }
      }

      public void Save(System.IO.Stream stream, IFontInfo fontInfo)
      {
         reader.Save(stream);
      }
      public double Version
      {
         get { return 0; }
      }
   }
}
