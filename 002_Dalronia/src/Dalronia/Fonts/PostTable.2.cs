/*
 * Reads and writes a font's PostScript 'post' table: the constructor parses the 32-byte big-endian
 * header and then builds a per-glyph name list according to the table version, drawing on the
 * standard Macintosh names in CffTables. The list is indexed by glyph id, so GetName and
 * GetGlyphIndex translate between ids and names, and RetainGlyphs rebuilds the list in a
 * caller-chosen order. Save rewrites the header and picks its output format from the current names
 * alone, never from the stored version.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalronia.Fonts
{
   internal class PostTable:IFontWriter
   {
      /// <summary>
      /// Selects how the constructor decodes names; Save never writes it back.
      /// </summary>
      double version;
      double italicAngle;
      int underlinePosition;
      int underlineThickness;
      int isFixedPitch;
      int minMemType42;
      int maxMemType42;
      int minMemType1;
      int maxMemType1;
      /// <summary>
      /// One name per glyph id; stays empty for version 3.0 and for the parameterless constructor.
      /// </summary>
      List<string> glyphNames=new List<string>();
      public PostTable(System.IO.Stream stream)
      {
         // Header layout: two fixed-point values, two 16-bit values, then five 32-bit values, 32
         // bytes in all.
         byte[] buffer=new byte[8 *4];
         stream.Read(buffer,0,4*8);
         version=BigEndianReader.ReadFixed(buffer,0);
         italicAngle=BigEndianReader.ReadFixed(buffer,4);
         underlinePosition=BigEndianReader.ReadInt16(buffer,8);
         underlineThickness=BigEndianReader.ReadInt16(buffer,10);
         isFixedPitch=BigEndianReader.ReadInt32(buffer,12);
         minMemType42=BigEndianReader.ReadInt32(buffer,16);
         maxMemType42=BigEndianReader.ReadInt32(buffer,20);
         minMemType1=BigEndianReader.ReadInt32(buffer,24);
         maxMemType1=BigEndianReader.ReadInt32(buffer,28);
         // Version 1.0 stores no names: each glyph takes the standard name at its own index, so
         // the list is the whole standard set.
         if (version==1.0)// Standard macintosh table
         {
            int standardCount=CffTables.MacGlyphNames.Length;
            for (int i=0;i<standardCount;i++)
            {
               glyphNames.Add(CffTables.MacGlyphNames[i]);
            }
         }
         else
         if (version==2.0)
         {
            // Version 2.0: a 16-bit glyph count, one 16-bit name index per glyph, then the custom
            // names as strings.
            stream.Read(buffer,0,2);
            int glyphCount=(int)BigEndianReader.ReadUInt16(buffer,0);
            buffer=new byte[glyphCount*2];
            stream.Read(buffer,0,glyphCount*2);
            uint[] nameIndices=new uint[glyphCount];
            for (int i=0;i<glyphCount;i++)
            {
               nameIndices[i]=BigEndianReader.ReadUInt16(buffer,i*2);
            }

            // Indices 0 to 257 refer to standard names; each glyph with a higher index counts as
            // one custom string, so a repeated high index is counted once per glyph.
            uint newNameCount=0;
            for (uint i=0;i<glyphCount;i++)
            {
               if (nameIndices[i]>257) newNameCount++;
            }

            buffer=new byte[256];
            // One spare slot, and every slot starts as .notdef, so strings missing at the end of
            // the stream leave that placeholder.
            string []newNames=new string[newNameCount+1];
            for (int i=0;i<newNames.Length;i++)
            {
               newNames[i]=".notdef";
            }
            int nameLength=0;
            // Each custom name is a length byte followed by that many bytes; reading stops early
            // if the stream ends.
            for (int i=0;i<newNameCount && stream.Position!=stream.Length;i++)
            {
               nameLength=stream.ReadByte();
               stream.Read(buffer,0,nameLength);
               newNames[i]=Utils.BytesRangeToString(buffer,0,nameLength);
            }

            for (int i=0;i<glyphCount;i++)
            {
               if (nameIndices[i]>257)
               {
                  // A high index picks custom string index minus 258, e.g. 260 gives the third
                  // string; indices of 32768 or more, or past the array, become .notdef.
                  if (nameIndices[i]<32768 && nameIndices[i]-258<newNames.Length)
                  {
                     glyphNames.Add(newNames[nameIndices[i]-258]);
                  }else{
                     glyphNames.Add(".notdef");
                  }
               }else{
                  glyphNames.Add(CffTables.MacGlyphNames[nameIndices[i]]);
               }
            }
         }else
         if (version==2.5)
         {
            // Version 2.5: each glyph stores one byte added to its own id to pick a standard name,
            // e.g. glyph 3 with byte 5 gets standard name 8; results past the standard list become
            // .notdef.
            int glyphCount=(int)BigEndianReader.ReadUInt16(stream);
            buffer=new byte[glyphCount];
            stream.Read(buffer,0,glyphCount);
            for (int i=0;i<glyphCount;i++)
            {
               int nameIndex=buffer[i]+i;
               if (nameIndex<CffTables.MacGlyphNames.Length)
               {
                  glyphNames.Add(CffTables.MacGlyphNames[nameIndex]);
               }else{
                  glyphNames.Add(".notdef");
               }
            }
         }else
         if (version==3.0)
         {
         }else
         if (version==4.0)
         {
            // Version 4.0 has no count: every remaining 16-bit value is one glyph's entry, kept as
            // four uppercase hex digits, e.g. bytes 0x00 0x41 give "0041".
            int glyphCount=(int)((stream.Length-stream.Position)/2);
            buffer=new byte[glyphCount*2];
            stream.Read(buffer,0,glyphCount*2);
            for (int i=0;i<glyphCount;i++)
            {
               glyphNames.Add((buffer[i*2]*256+buffer[i*2+1]).ToString("X4"));
            }
         }
         else throw new Exception("Unknown POST table format");
      }
      /// <summary>
      /// Leaves the header at zero and the name list empty, so Save would write format 3.
      /// </summary>
      public PostTable()
      {
      }

      /// <summary>
      /// IndexOf gives -1 for an unknown name, which Math.Max turns into 0, so unknown names
      /// resolve to glyph 0; duplicate names resolve to their first glyph.
      /// </summary>
      internal int GetGlyphIndex(string name)
      {
         return Math.Max(glyphNames.IndexOf(name),0);
      }

      /// <summary>
      /// Ids past the end of the list, including every id when no names were read, answer .notdef.
      /// </summary>
      internal string GetName(int glyphId)
      {
         if (glyphId<glyphNames.Count)
         return glyphNames[glyphId];
         return ".notdef";
      }

      /// <summary>
      /// Rebuilds the list in the order of glyphIds, so a glyph's new id is its position among the
      /// kept entries; ids past the old list are dropped, shifting later ones down, and repeated
      /// ids appear twice. E.g. ids [5, 2] make old glyph 5 the new glyph 0.
      /// </summary>
      public void RetainGlyphs(List<int> glyphIds)
      {
         int count=glyphIds.Count;
         List<string> retained=new List<string>();
         for (int i=0;i<count;i++)
         {
            int glyphId=glyphIds[i];
            if (glyphId<glyphNames.Count)
            {
               retained.Add(GetName(glyphIds[i]));
            }
         }
         glyphNames=retained;
      }


      /// <summary>
      /// Changes only the stored value; Save derives the format it writes from the names.
      /// </summary>
      [SinceVersion]
      public double Version
      {
         get{return version;}
         set{version=value;}
      }
      [SinceVersion]
      public double ItalicAngle
      {
         get{return italicAngle;}
         set{italicAngle=value;}
      }

      [SinceVersion]
      public int UnderlinePosition
      {
         get{return underlinePosition;}
         set{underlinePosition=value;}
      }
      [SinceVersion]
      public int UnderlineThickness
      {
         get{return underlineThickness;}
         set{underlineThickness=value;}
      }
      [SinceVersion]
      public int MinMemType42
      {
         get{return minMemType42;}
         set{minMemType42=value;}
      }
      [SinceVersion]
      public int MaxMemType42
      {
         get{return maxMemType42;}
         set{maxMemType42=value;}
      }
      [SinceVersion]
      public int MinMemType1
      {
         get{return minMemType1;}
         set{minMemType1=value;}
      }
      [SinceVersion]
      public int MaxMemType1
      {
         get{return maxMemType1;}
         set{maxMemType1=value;}
      }
      [SinceVersion]
      public int IsFixedPitch
      {
         get{return isFixedPitch;}
         set{isFixedPitch=value;}
      }
      /// <summary>
      /// Returns the live list, so changes made through it are what Save writes.
      /// </summary>
      [SinceVersion]
      public List<string> GlyphNames
      {
         get{return glyphNames;}
      }
      /// <summary>
      /// Picks format 3 with no names, 1 when exactly 258 names equal the standard set in order,
      /// otherwise 2.5 or 2; writes the header with that format in place of the stored version and,
      /// for 2.5 and 2, the name data.
      /// </summary>
      public void Save(System.IO.Stream stream, IFontInfo fontInfo)
      {
         int count=glyphNames.Count;
         double format=0;
         if (count==0)
         {
            format=3;
         }
         if (count==258)
         {
            format=1;
            for (int i=0;i<258;i++)
            {
               if (glyphNames[i]!=CffTables.MacGlyphNames[i])
               {
                  format=0;
                  break;
               }
            }
         }

         List<string> standardNames=new List<string>();
         // 2.5 is tried only for at most 256 glyphs; any glyph whose standard position minus its
         // id is at most 255 resets the choice, and an unknown name always does, since IndexOf
         // gives -1.
         if (count<=256 &&format==0 )
         {
            format=2.5;
            for (int i=0;i<258;i++) standardNames.Add(CffTables.MacGlyphNames[i]);
            for (int i=0;i<count;i++)
            {
               if (standardNames.IndexOf(glyphNames[i])-i <=255) format=0;
            }
         }

         // Anything not settled above ends as format 2.
         if (format==0) format=2;

         BigEndianWriter.WriteFixed(stream,format);
         BigEndianWriter.WriteFixed(stream,italicAngle);
         BigEndianWriter.WriteInt16(stream,underlinePosition);
         BigEndianWriter.WriteInt16(stream,underlineThickness);
         BigEndianWriter.WriteUInt32(stream,(uint)isFixedPitch);
         BigEndianWriter.WriteUInt32(stream,(uint)minMemType42);
         BigEndianWriter.WriteUInt32(stream,(uint)maxMemType42);
         BigEndianWriter.WriteUInt32(stream,(uint)minMemType1);
         BigEndianWriter.WriteUInt32(stream,(uint)maxMemType1);
         // Formats 3 and 1 carry nothing after the header.
         if (format==3.0 || format==1.0) return;

         // Filled here when the 2.5 test was skipped, since format 2 also looks names up in it.
         if (standardNames.Count==0)
         {
            for (int i=0;i<258;i++) standardNames.Add(CffTables.MacGlyphNames[i]);
         }

         if (format==2.5)
         {
            BigEndianWriter.WriteUInt16(stream, (uint)count);
            for (int i=0;i<count;i++)
            {
               // The byte is the standard position minus the glyph id, the inverse of the reader's
               // buffer[i]+i.
               stream.WriteByte((byte)(standardNames.IndexOf(glyphNames[i]) - i));
            }
         }else
         if (format==2)
         {
            System.Collections.ArrayList pendingNames=new System.Collections.ArrayList();
            BigEndianWriter.WriteUInt16(stream, (uint)count);
            // Custom names get indices from 258 upward in glyph order, one per glyph even when a
            // name repeats, matching the reader, which counts each index above 257 as its own
            // string.
            int nextIndex = 258;
            for (int i = 0; i < count; i++)
            {
               if (standardNames.Contains(glyphNames[i]))
               {
                  BigEndianWriter.WriteUInt16(stream, (uint)standardNames.IndexOf(glyphNames[i]));
               }else{
                  BigEndianWriter.WriteUInt16(stream, (uint)nextIndex);
                  // Each name becomes a length byte followed by each character cast to a byte;
                  // strings are held back so that all indices precede them.
                  int l=glyphNames[i].Length;
                  byte[] buf=new byte[l+1];
                  buf[0]=(byte)l;
                  for (int j=0;j<l;j++)
                  {
                     buf[j + 1]=(byte)glyphNames[i][j];
                  }
                  pendingNames.Add(buf);
                  nextIndex++;
               }
            }
            // Strings go out in the order their indices were assigned, so index 258 plus k finds
            // the k-th string.
            for (int i=0;i<pendingNames.Count;i++)
            {
               stream.Write((byte[])pendingNames[i],0,((byte[])pendingNames[i]).Length);
            }

         }


      }
   }
}
