/*
 * Wraps a source stream as a record of kind Gamma. Before writing, it runs the stream through an
 * n65C1 writer and copies that writer's n653C and Length into ExtraFlags and Timestamp.
 */
using System;
using System.IO;

namespace Dalronia.Office.Compound.Allocation
{
  internal class StreamFragment : ShapeRecord
  {
    private Stream stream;    

    internal StreamFragment(string name, Stream source, ShapeContext context) : base(name, context)
    {      
      stream = source;
      Type = App.Drawing.Shapes.SegmentKind.Gamma;
    }

    internal override void OnBeforeWrite()
    {      
      n65C1 writer = null;
      // The stream's length, compared with Context.n2A0D.n6558, decides which pair of context
      // settings the writer is built with.
      if (stream.Length < Context.n2A0D.n6558)
      {
        writer = new n65C1(stream, Context.n65C2, Context.n2A0D.n654B, Context.n65C0.n6609);
      }
      else
      {
        writer = new n65C1(stream, Context.n659C, Context.n2A0D.n6547, Context.n65F7);
      }
      
      // ExtraFlags and Timestamp are read from the writer only after this call.
      writer.n2E08();

      ExtraFlags = writer.n653C;
      Timestamp = writer.Length;
    }
  }
}
