/*
 * Base for glyph records read from a stream on demand. The constructor reads only the bounding box
 * and remembers where the rest begins; subclasses parse the remainder in Load when it is first
 * needed. Create reads the contour count and picks the subclass by its sign.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalronia.Fonts
{
   internal abstract class Glyph
   {
      protected System.IO.Stream stream;
      protected Rectangle bounds = new Rectangle();
      protected bool loaded;
      protected int dataOffset;
      protected Glyph() { }

      protected Glyph(System.IO.Stream stream)
      {
         // Stored values are min x, min y, max x, max y; width and height are derived, so a box
         // from 10,20 to 110,70 gives width 100 and height 50.
         bounds.X = BigEndianReader.ReadInt16(stream);
         bounds.Y = BigEndianReader.ReadInt16(stream);
         bounds.Width = BigEndianReader.ReadInt16(stream) - bounds.X;
         bounds.Height = BigEndianReader.ReadInt16(stream) - bounds.Y;
         this.stream = stream;
         // Just past the 8-byte box; Load seeks back to here.
         dataOffset = (int)stream.Position;
      }

      /// <summary>
      /// Null, zero-length and zero-contour records all become the empty glyph; positive counts
      /// give a simple glyph and negative ones a composite. The stream is left just after the count
      /// for the chosen constructor.
      /// </summary>
      public static Glyph Create(System.IO.Stream stream, GlyphLocationTable glyphTable)
      {
         if (stream == null) return new SimpleGlyph();
         if (stream.Length <= 0) return new SimpleGlyph();
         int contourCount = BigEndianReader.ReadInt16(stream);
         if (contourCount == 0) return new SimpleGlyph();
         if (contourCount > 0) return new SimpleGlyph(stream, contourCount);
         return new CompositeGlyph(stream,glyphTable);
      }

      public abstract void Save(System.IO.Stream stream);
      public abstract void Load();
      public Rectangle Bounds
      {
         get { return bounds; }
      }
      public int Left
      {
         get { return bounds.Left; }
      }
      public int Top
      {
         get { return bounds.Top; }
      }
      public int Right
      {
         get { return bounds.Right; }
      }
      public int Bottom
      {
         get { return bounds.Bottom; }
      }
      public abstract bool IsEmpty
      {
         get;
      }
      public abstract void Draw(GlyphData path);
      internal abstract void Draw(GlyphData path, System.Drawing.Drawing2D.Matrix transform);
   }
}
