/*
 * Reuses the per-glyph value and bearing lists of HorizontalMetricsBase, returning the value the
 * base class looks up with AdvanceWidthOf as a glyph height and exposing both lists directly.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


namespace Dalronia.Fonts
{
   class DeviceMetricsTable:HorizontalMetricsBase
   {
      public DeviceMetricsTable(System.IO.Stream stream,int metricsCount,int glyphCount):base(stream,metricsCount,glyphCount)
      {
      }
      public int GetHeight(int glyphId)
      {
         return AdvanceWidthOf(glyphId);
      }
      [SinceVersion]
      public List<int> Advances
      {
         // Returns the base class's live list, so edits through it change the table itself.
         get{return advanceWidths;}
      }
      [SinceVersion]
      public List<int> Bearings
      {
         get{return leftSideBearings;}
      }
   }
}
