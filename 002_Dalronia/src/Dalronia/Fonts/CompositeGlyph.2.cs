/*
 * Reads, draws and writes a glyph built from other glyphs, each placed by its own affine matrix.
 * The base constructor has already read the bounding box and noted where the component records
 * start. Load seeks there on first use and turns each record into a Component holding a glyph
 * index and a Matrix whose six elements are m11, m12, m21, m22, dx, dy. Draw walks the components,
 * combines each matrix with the caller's transform and asks the glyph table for the referenced
 * glyph, which may itself be composite. Save rebuilds the records from the stored matrices, so a
 * loaded composite can be written back.
 */
using System.Drawing.Drawing2D;

namespace Dalronia.Fonts
{
   // Composite glyph description
   internal class CompositeGlyph : Glyph
   {
      /// <summary>
      /// Flag bits of each component record; each constant is a single bit tested with a bitwise
      /// and.
      /// </summary>
      const int ArgsAreWords = 1;
      const int ArgsAreXYValues = 2;
      const int WeHaveAScale = 8;
      const int MoreComponents = 32;
      const int WeHaveAnXAndYScale = 64;
      const int WeHaveATwoByTwo = 128;

      /// <summary>
      /// Component indices are looked up here at draw time, so they resolve against all of the
      /// font's glyphs.
      /// </summary>
      GlyphLocationTable glyphTable;
      System.Collections.ArrayList components = new System.Collections.ArrayList();
      /// <summary>
      /// True while Draw is running, so a chain of components that leads back to this glyph stops
      /// instead of recursing forever.
      /// </summary>
      bool drawing;

      public CompositeGlyph(System.IO.Stream stream, GlyphLocationTable glyphTable):base(stream)
      {
         this.glyphTable=glyphTable;
      }
      public override void Load()
      {
         if (loaded) return;
         // Load may run long after construction, and other readers may have moved the shared
         // stream, so the position is restored from dataOffset.
         stream.Seek(dataOffset, System.IO.SeekOrigin.Begin);
         float[] matrix = new float[6];
         ushort flags = 0;
         do
         {
            // Reset to identity with no offset for every record, so a record without scale flags
            // or offsets does not inherit values from the previous one.
            matrix[1] = matrix[2] = matrix[4] = matrix[5] = 0;
            matrix[0] = matrix[3] = 1;
            flags = (ushort)BigEndianReader.ReadUInt16(stream);
            int glyphIndex = (int)BigEndianReader.ReadUInt16(stream);
            int arg1, arg2;
            // The two low flag bits pick the argument width and sign: both set reads two signed
            // 16-bit values, ArgsAreWords alone two unsigned 16-bit values, ArgsAreXYValues alone
            // two signed bytes, and neither two unsigned bytes.
            switch (flags & (ArgsAreWords | ArgsAreXYValues))
            {
               case ArgsAreWords | ArgsAreXYValues: arg1 = BigEndianReader.ReadInt16(stream); arg2 = BigEndianReader.ReadInt16(stream); break; // short|short
               case ArgsAreWords: arg1 = (int)BigEndianReader.ReadUInt16(stream); arg2 = (int)BigEndianReader.ReadUInt16(stream); break; // ushort|ushort
               case ArgsAreXYValues: arg1 = (sbyte)stream.ReadByte(); arg2 = (sbyte)stream.ReadByte(); break; // sbyte|sbyte
               case 0: arg1 = stream.ReadByte(); arg2 = stream.ReadByte(); break; // byte|byte
               default: arg1 = 0; arg2 = 0; break;
            }
            // Without ArgsAreXYValues the arguments are still read to keep the stream aligned, but
            // they never reach the matrix, so the component stays at offset 0,0.
            if ((flags & ArgsAreXYValues) != 0)
            {// if ARGS_ARE_XY_VALUES set 
               matrix[4] = arg1;
               matrix[5] = arg2;
            }

            // Only the first matching scale flag is used, in the order single scale, separate x
            // and y, then full 2 by 2; each value is read through ReadCompactFloat.
            if ((flags & WeHaveAScale) != 0)
            {// Bit 3 WE_HAVE_A_SCALE If set there is a simple scale for this component.
               matrix[0] = matrix[3] = (float)BigEndianReader.ReadCompactFloat(stream);
            }
            else if ((flags & WeHaveAnXAndYScale) != 0)
            {// Bit 6 WE_HAVE_AN_X_AND_Y_SCALE  Formats x scale and y scale.
               matrix[0] = (float)BigEndianReader.ReadCompactFloat(stream);
               matrix[3] = (float)BigEndianReader.ReadCompactFloat(stream);
            }
            else if ((flags & WeHaveATwoByTwo) != 0)
            {// Bit 7 WE_HAVE_A_TWO_BY_TWO There is a 2 by 2 transformation .
               matrix[0] = (float)BigEndianReader.ReadCompactFloat(stream);
               matrix[1] = (float)BigEndianReader.ReadCompactFloat(stream);
               matrix[2] = (float)BigEndianReader.ReadCompactFloat(stream);
               matrix[3] = (float)BigEndianReader.ReadCompactFloat(stream);
            }
            // A new Matrix is built for each record because the next record reuses the array.
            components.Add(new Component(glyphIndex, new Matrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5])));
         } while ((flags & MoreComponents) != 0);//Bit 5 MORE_COMPONENTS Indicates more components
         loaded=true;
      }
      internal override void Draw(GlyphData path, System.Drawing.Drawing2D.Matrix transform)
      {
         // Loading first ensures components is filled before it is walked.
         Load();
         if (drawing) return;
         drawing = true;
         try
         {
            foreach (Component cc in components)
            {
               // Cloned so the caller's matrix is left unchanged for the next component. Multiply
               // prepends by default in System.Drawing, so the component's own matrix applies
               // before the caller's transform: a component offset of 100,0 under a caller scale
               // of 2 lands at 200,0.
               Matrix combined = transform.Clone();
               combined.Multiply(cc.Transform);
               glyphTable.Glyphs[cc.GlyphIndex].Draw(path, combined);
            }
         }
         finally
         {
            // Cleared in finally, so an exception from a nested glyph does not leave this glyph
            // refusing to draw from then on.
            drawing = false;
         }
      }
      public override void Draw(GlyphData path)
      {
         // Starts from the identity matrix with no offset.
         Draw(path, new Matrix(1, 0, 0, 1, 0, 0));
      }
      public System.Collections.ArrayList Components
      {
         // Loads on demand, so callers always see the parsed list. The list itself is returned, so
         // changes made through it are what Save writes.
         get { Load(); return components; }
      }
      public override bool IsEmpty
      {
         // Always reports content, without loading the components.
         get { return false; }
      }
      public override void Save(System.IO.Stream stream)
      {
         Load();
         // A contour count of -1 marks the record as composite, which matches the negative count
         // Glyph.Create checks for.
         BigEndianWriter.WriteInt16(stream, -1);
         // Bounds are written as left, top, right, bottom, the same min x, min y, max x, max y
         // order the base constructor reads.
         BigEndianWriter.WriteInt16(stream, bounds.Left);
         BigEndianWriter.WriteInt16(stream, bounds.Top);
         BigEndianWriter.WriteInt16(stream, bounds.Right);
         BigEndianWriter.WriteInt16(stream, bounds.Bottom);

         for (int i = 0; i < components.Count; i++)
         {
            Component component = (Component)components[i];
            // Every component is written with both argument bits set, so offsets always go out as
            // two signed 16-bit values, whatever form they had on input.
            ushort flags = ArgsAreWords | ArgsAreXYValues;
            float[] elements = component.Transform.Elements;
            // Picks the smallest scale form that keeps the matrix. Any shear needs the 2 by 2
            // form; otherwise unequal x and y scales need two values, equal non-unit scales need
            // one, and identity needs none. For example, elements 2,0,0,2 give WeHaveAScale and
            // write just 2.
            if (elements[1] != 0 || elements[2] != 0)
            {
               flags |= WeHaveATwoByTwo;
               // WE_HAVE_A_TWO_BY_TWO 
            }else
            if (elements[0]!=1 ||elements[3]!=1)
            {
               if (elements[0] != elements[3])
               {
                  flags |= WeHaveAnXAndYScale;
                  // WE_HAVE_AN_X_AND_Y_SCALE 
               }else{
                  flags |= WeHaveAScale;
                  // WE_HAVE_A_SCALE 
               }
            }

            // Every record but the last carries MoreComponents, which is what ends Load's loop on
            // reading.
            if (components.Count != i + 1)
            {
               flags|=MoreComponents;
               // MORE_COMPONENTS
            }
            BigEndianWriter.WriteUInt16(stream,flags);
            BigEndianWriter.WriteUInt16(stream, (uint)component.GlyphIndex);
            // With the flags set above, only the first case is taken; the casts truncate offsets
            // to integers.
            switch (flags & (ArgsAreWords | ArgsAreXYValues))
            {
               case ArgsAreWords | ArgsAreXYValues: BigEndianWriter.WriteInt16(stream, (int)(elements[4])); BigEndianWriter.WriteInt16(stream, (int)(elements[5])); break;
               case ArgsAreWords: BigEndianWriter.WriteUInt16(stream, (uint)(elements[4])); BigEndianWriter.WriteUInt16(stream, (uint)(elements[5])); break;
               case ArgsAreXYValues: stream.WriteByte((byte)(elements[4])); stream.WriteByte((byte)(elements[5])); break;
               case 0: stream.WriteByte((byte)(elements[4])); stream.WriteByte((byte)(elements[5])); break;
            }
            // Scale values are written in the same order Load reads them.
            if ((flags & WeHaveAScale) != 0)
            {// WE_HAVE_A_SCALE
               BigEndianWriter.WriteCompactFloat(stream,elements[0]);
            }else
            if ((flags & WeHaveAnXAndYScale) != 0)
            {// WE_HAVE_AN_X_AND_Y_SCALE 
               BigEndianWriter.WriteCompactFloat(stream,elements[0]);
               BigEndianWriter.WriteCompactFloat(stream,elements[3]);
            }else
            if ((flags & WeHaveATwoByTwo) != 0)
            {// WE_HAVE_A_TWO_BY_TWO 
               BigEndianWriter.WriteCompactFloat(stream,elements[0]);
               BigEndianWriter.WriteCompactFloat(stream,elements[1]);
               BigEndianWriter.WriteCompactFloat(stream,elements[2]);
               BigEndianWriter.WriteCompactFloat(stream,elements[3]);
            }
         }
      }
      public class Component
      {
         int glyphIndex;
         System.Drawing.Drawing2D.Matrix transform;
         public Component(int glyphIndex, System.Drawing.Drawing2D.Matrix transform)
         {
            this.glyphIndex = glyphIndex;
            this.transform = transform;
         }

         public int GlyphIndex
         {
            get { return glyphIndex; }
            set { glyphIndex = value; }
         }
         public System.Drawing.Drawing2D.Matrix Transform
         {
            get { return transform; }
         }
      }
   }
}
