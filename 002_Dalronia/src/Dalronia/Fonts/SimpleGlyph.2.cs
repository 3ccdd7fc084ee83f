/*
 * Parses and draws a glyph made of contours of points, each point being a flag byte plus x and y
 * deltas from the previous point. The base constructor has read the bounding box. Load later seeks
 * past it and reads the contour end indices, the instruction bytes, the run-length packed flags,
 * then all x deltas and all y deltas. Draw replays those deltas through a GlyphData path as
 * relative moves, lines and quadratic curves, applying only the linear part of the transform to
 * each delta and the translation once, at the first point. The parameterless constructor builds an
 * empty glyph that draws and saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Dalronia.Fonts
{
   internal class SimpleGlyph : Glyph
   {
      /// <summary>
      /// Per-point flag bits: a short-vector bit means a one-byte delta whose sign the matching
      /// is-same bit gives; without the short bit, the is-same bit means a zero delta.
      /// </summary>
      const int XShortVector = 2;
      const int YShortVector = 4;
      const int XIsSame = 16;
      const int YIsSame = 32;

      int contourCount;
      int[] endPoints;
      int instructionLength;
      BinaryPayload instructions;
      Matrix matrix;
      List<int> xCoords = new List<int>();
      List<int> yCoords = new List<int>();
      List<byte> flags = new List<byte>();

      /// <summary>
      /// Empty glyph: marked loaded with a null stream, which Draw, Save and IsEmpty all treat as
      /// nothing to do.
      /// </summary>
      public SimpleGlyph()
      {
         contourCount = 0;
         bounds.X = 0;
         bounds.Y = 0;
         bounds.Width = 0;
         bounds.Height = 0;
         stream=null;
         loaded=true;
      }

      public SimpleGlyph(System.IO.Stream stream, int contourCount):base(stream)
      {
         this.contourCount = contourCount;
      }

      public override void Save(System.IO.Stream stream)
      {
         // Copies the glyph's raw bytes from the start of its own stream, contour count and bounds
         // included, so it writes back exactly what was read. An empty glyph writes nothing.
         if (this.stream != null)
         {
            this.stream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] buffer = new byte[this.stream.Length];
            this.stream.Read(buffer, 0, buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
         }
      }
      public override void Load()
      {
         if (loaded) return;
         // Returns to the position just after the bounding box, since the stream may have moved
         // since construction.
         stream.Seek(dataOffset, System.IO.SeekOrigin.Begin);
         endPoints = new int[contourCount];
         int i;
         for (i = 0; i < contourCount; i++)
         {
            endPoints[i] = (int)BigEndianReader.ReadUInt16(stream);
         }
         instructionLength = (int)BigEndianReader.ReadUInt16(stream);
         byte[] buffer = new byte[instructionLength];
         stream.Read(buffer, 0, instructionLength);
         instructions = new BinaryPayload(buffer);

         if (contourCount == 0) return;

         // m counts the points covered so far. The last contour's end index is the last point, so
         // end indices 5 and 9 mean ten points, numbered 0 to 9.
         int m = 0;
         while (m <= endPoints[contourCount - 1])
         {
            int flag = stream.ReadByte();
            if (flag < 0) throw new System.IO.EndOfStreamException("Glyph data ends inside its flags.");
            flags.Add((byte)flag);
            m++;
            // Bit 3 means the next byte is a repeat count, so a flag of 0x09 followed by 3 stands
            // for four points with flag 0x09.
            if ((flags[m - 1] & 8) != 0)
            {
               int rep = stream.ReadByte();
               if (rep < 0) throw new System.IO.EndOfStreamException("Glyph data ends inside its flags.");
               for (int i1 = 0; i1 < rep; i1++)
               {
                  flags.Add(flags[m - 1]);
               }
               m += rep;
            }
         }
         int n;
         for (n = 0; n <= endPoints[contourCount - 1]; n++)
         {
            // Both bits set reads a positive byte, the short bit alone a byte taken as negative,
            // the is-same bit alone a zero delta, and neither a signed 16-bit delta. All y deltas
            // follow all x deltas, so this loop must finish before the next one starts.
            switch (flags[n] & (XShortVector | XIsSame))
            {
               case 0: xCoords.Add(BigEndianReader.ReadInt16(stream)); break; // short
               case XShortVector: xCoords.Add((-stream.ReadByte())); break; // negative byte
               case XIsSame: xCoords.Add(0); break; // same as previous point
               default: xCoords.Add(stream.ReadByte()); break; // positive byte
            }
         }

         for (n = 0; n <= endPoints[contourCount - 1]; n++)
         {
            switch (flags[n] & (YShortVector | YIsSame))
            {
               case 0: yCoords.Add(BigEndianReader.ReadInt16(stream)); break; // short
               case YShortVector: yCoords.Add(-stream.ReadByte()); break; // negative byte
               case YIsSame: yCoords.Add(0); break; // same as previous point
               default: yCoords.Add(stream.ReadByte()); break; // positive byte
            }
         }
         loaded=true;
      }
      public override void Draw(GlyphData path)
      {
         Draw(path, new Matrix(1, 0, 0, 1, 0, 0));
      }
      int TransformX(int x, int y)
      {
         // Applies only the scale, rotation and shear part of the matrix, since each coordinate is
         // a delta; the result is truncated to an integer.
         return (int)(matrix.Elements[0] * x + matrix.Elements[2] * y);
      }
      int TransformY(int x, int y)
      {
         return (int)(matrix.Elements[1] * x + matrix.Elements[3] * y);
      }
      internal override void Draw(GlyphData path, System.Drawing.Drawing2D.Matrix transform)
      {
         if (stream == null) return;
         Load();
         // Stored in a field for TransformX and TransformY to read.
         matrix = transform;

         int contour = 0;
         // The first delta is measured from the origin, so it also gets the translation and is
         // drawn with an absolute move; x and y keep this contour's start for closing curves.
         int x = TransformX(xCoords[0], yCoords[0]) + (int)matrix.Elements[4];
         int y = TransformY(xCoords[0], yCoords[0]) + (int)matrix.Elements[5];
         path.MoveTo(x, y);
         bool inpath = true;
         int i = 1;
         while (i <= endPoints[contourCount - 1])
         {
            if (endPoints[contour] >= i)
            {
               // Bit 0 marks an on-curve point, which is reached with a straight relative line.
               if ((flags[i] & 1) != 0)
               {
                  path.LineRelative(TransformX(xCoords[i], yCoords[i]), TransformY(xCoords[i], yCoords[i]));
                  i++;
               }else{
                  int controlX,controlY,closeX,closeY,firstX,firstY;
                  // An off-curve last point closes the contour with a curve back to its start. The
                  // end offset is the start minus the current point minus the control offset,
                  // because the curve's end is given relative to its control point.
                  if (i == endPoints[contour])
                  {
                     // After another off-curve point the pen already sits partway along this
                     // delta, so half of it is taken as the control offset; a delta of 10 gives a
                     // control 5 further on.
                     if ((flags[i-1] & 1)==0)
                     {
                        controlX = xCoords[i] / 2;
                        controlY = yCoords[i] / 2;
                     }else{
                        controlX=xCoords[i] ;
                        controlY=yCoords[i];
                     }
                     closeX = x - path.CurrentPoint.X - TransformX(controlX, controlY);
                     closeY = y - path.CurrentPoint.Y - TransformY(controlX, controlY);
                     path.AddQuadCurve(TransformX(controlX, controlY), TransformY(controlX, controlY), closeX, closeY);
                     path.ClosePath();
                     inpath = false;
                     // The curve ends at the contour start, so moving back by the closing offset
                     // returns the pen to this last point, from which the next contour's first
                     // delta is measured.
                     path.MoveRelative(-closeX, -closeY);
                     i++;
                  }else{
                     // Two off-curve points in a row imply an on-curve point halfway between them.
                     // If the previous point was off-curve, the pen has already covered half of
                     // this delta, so the control offset is the rest: a delta of 7 gives 7 - 3 =
                     // 4.
                     if ((flags[i - 1] & 1) == 0)
                     {
                        firstX = xCoords[i] - xCoords[i] / 2;
                        firstY= yCoords[i] - yCoords[i] / 2;
                     }else {
                        firstX = xCoords[i];
                        firstY = yCoords[i];
                     }

                     int secondX, secondY;
                     // If the next point is also off-curve, the curve ends at the implied
                     // midpoint, half of its delta; otherwise it ends on the next point itself,
                     // which is then used up as well.
                     if ((flags[i + 1] & 1) == 0)
                     {
                        secondX = xCoords[i + 1] / 2;
                        secondY = yCoords[i + 1] / 2;
                     }else{
                        secondX = xCoords[i + 1];
                        secondY = yCoords[i + 1];
                     }
                     path.AddQuadCurve(
                        TransformX(firstX, firstY),
                        TransformY(firstX, firstY),
                        TransformX(secondX, secondY),
                        TransformY(secondX, secondY));
                     if ((flags[i + 1] & 1) != 0) i++;
                     i++;
                  }
               }
            }
            // Once i passes this contour's end and more contours follow, the contour is closed and
            // the pen moves by the next contour's first delta, which becomes the new start for
            // closing curves.
            if (endPoints[contour] < i && contour < contourCount - 1)
            {
               if (inpath)
               {
                  path.ClosePath();
                  inpath = false;
               }
               path.MoveRelative(TransformX(xCoords[i], yCoords[i]), TransformY(xCoords[i], yCoords[i]));
               i++;
               contour++;
               inpath = true;
               x = path.CurrentPoint.X;
               y = path.CurrentPoint.Y;
            }
         }
         // The last contour is closed here because the loop ends before the step above can run for
         // it.
         if (inpath) path.ClosePath();
      }
      public int ContourCount
      {
         get { return contourCount; }
      }
      public int[] EndPoints
      {
         // These accessors load on demand and return the live arrays and lists.
         get { Load(); return endPoints; }
      }
      public int InstructionLength
      {
         get { Load(); return instructionLength; }
      }
      public BinaryPayload Instructions
      {
         get { Load(); return instructions; }
      }

      public List<byte> Flags
      {
         get { Load(); return flags; }
      }
      public List<int> XCoords
      {
         get { Load(); return xCoords; }
      }
      public List<int> YCoords
      {
         get { Load(); return yCoords; }
      }
      public override bool IsEmpty
      {
         // Only the parameterless constructor leaves the stream null.
         get { return stream==null; }
      }
   }
}
