using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dalronia.Fonts
{
   internal class NameTable2 : IFontWriter
   {
      public NameTable2(System.IO.Stream stream)
      {
         // Only version 0 is accepted; any other value throws before a single record is read.
         version = (double)BigEndianReader.ReadUInt16(stream);
         if (version != 0) 
            throw new System.Exception("Unknown NAME table format");

         int count = (int)BigEndianReader.ReadUInt16(stream);
         // The constructor adds this to each record's offset and uses the sum as an absolute
         // stream position, so the stream is expected to start at the table's first byte.
         storageOffset = (int)BigEndianReader.ReadUInt16(stream);

         int position;
         int length;
         int offset;
         // One 12-byte buffer is reused for every entry: six 16-bit fields, namely platform,
         // encoding, language, name ID, string length and string offset.
         byte[] entry = new byte[12];
         for (int i = 0; i < count; i++)
         {
            NameTable2.NameRecord record = new NameTable2.NameRecord();
            stream.Read(entry, 0, 12);
            record.PlatformId = (int)BigEndianReader.ReadUInt16(entry, 0);
            record.EncodingId = (int)BigEndianReader.ReadUInt16(entry, 2);
            record.LanguageId = (int)BigEndianReader.ReadUInt16(entry, 4);
            // A name ID that has no named enum member is still kept, as a plain number cast to
            // NameId.
            record.Kind = (NameTable2.NameId)((int)BigEndianReader.ReadUInt16(entry, 6));
            length = (int)BigEndianReader.ReadUInt16(entry, 8);
            offset = (int)BigEndianReader.ReadUInt16(entry, 10);
            // The position just past this entry is saved so that, after the jump into the storage
            // area, the loop can return to read the next 12-byte entry.
            position = (int)stream.Position;
            // Rejects a string whose end lies past the stream, e.g. storage offset 42, offset 10
            // and length 20 need a stream of at least 72 bytes.
            if ((long)(storageOffset + offset + length) > stream.Length)
            {
               throw new System.Exception("Incorrect Name Table");
            }
            stream.Position = (long)(storageOffset + offset);
            byte[] bytes = new byte[length];
            stream.Read(bytes, 0, length);
            if (record.PlatformId == 0 || record.PlatformId == 3)
            {
               System.Text.Encoding unicode = System.Text.Encoding.Unicode;
               // Platform 0 and 3 strings are big-endian UTF-16, while Encoding.Unicode decodes
               // little-endian, so each byte pair is swapped first; with an odd length the last
               // byte is left unswapped.
               for (int j = 0; j < length / 2; j++)
               {
                  byte swap = bytes[2 * j];
                  bytes[2 * j] = bytes[2 * j + 1];
                  bytes[2 * j + 1] = swap;
               }
               record.value = unicode.GetString(bytes);
            }
            else
            {
               record.value = Utils.BytesRangeToString(bytes, 0, length);
            }
            records.Add(record);
            if (record.LanguageId == 0 || record.LanguageId == 1033)
            {
               if (copyright == null && record.Kind == NameTable2.NameId.Copyright)
               {
                  copyright = record.value;
               }
               if (versionString == null && record.Kind == NameTable2.NameId.Version)
               {
                  versionString = record.value;
               }
            }
            stream.Position = (long)position;
         }
      }

      /// <summary>
      /// Creates an empty table with version 0, storage offset 0 and no records; names resolve to
      /// empty strings until records are added through Records.
      /// </summary>
      public NameTable2()
      {
      }

      /// <summary>
      /// The early return treats a non-empty fullName as already resolved; PrefixNames resets it to
      /// force a new scan. Only records that are platform 3 with language 1033, or platform 1 with
      /// encoding 0 and language 0, count, and when several match the same kind the last one in
      /// list order wins.
      /// </summary>
      private void ResolveNames()
      {
         if (fullName != "")
         {
            return;
         }

         foreach (NameTable2.NameRecord n in this.Records)
         {
            if (( n.PlatformId == 3 && n.LanguageId == 1033) || ( n.PlatformId == 1 && n.EncodingId == 0 && n.LanguageId == 0))
            {
               if (n.Kind == NameTable2.NameId.FontFamily)
               {
                  fontFamily = n.value;
               }
               if (n.Kind == NameTable2.NameId.FullName)
               {
                  fullName = n.value;
               }
               if (n.Kind == NameTable2.NameId.PostScriptName || n.Kind == NameTable2.NameId.PostScriptCidName)
               {
                  postScriptName = n.value;
               }
            }
         }
         // Each name falls back on the other, and a missing PostScript name becomes the full name
         // with its spaces removed, e.g. "Sample Sans Bold" gives "SampleSansBold".
         if (fontFamily == "")
         {
            fontFamily = fullName;
         }
         if (fullName == "")
         {
            fullName = fontFamily;
         }
         if (postScriptName == "")
         {
            postScriptName = fullName.Replace(" ", "");
         }
      }

      /// <summary>
      /// Prepends name to every full-name and PostScript-name record on all platforms, e.g. the
      /// prefix "ABCDEF+" turns "Sample" into "ABCDEF+Sample". It leaves family records unchanged,
      /// and it empties the cached names so the next property read resolves them from the changed
      /// records. Calling it twice prefixes twice.
      /// </summary>
      public void PrefixNames(string name)
      {
         fullName = "";
         postScriptName = "";
         fontFamily = "";
         foreach (NameTable2.NameRecord n in this.Records)
         {
            if (n.Kind == NameTable2.NameId.FullName || n.Kind == NameTable2.NameId.PostScriptName || n.Kind == NameTable2.NameId.PostScriptCidName)
            {
               n.value = name + n.value;
            }
         }
      }
      
      public string FullName2
      {
         get
         {
            this.ResolveNames();
            return this.fullName;
         }
      }
      
      public string FontFamily
      {
         get
         {
            this.ResolveNames();
            return this.fontFamily;
         }
      }
      
      public string PostScriptName
      {
         get
         {
            this.ResolveNames();
            return this.postScriptName;
         }
      }

      public string Copyright
      {
         get
         {
            return this.copyright;
         }
      }
      
      public string VersionString
      {
         get
         {
            return this.versionString;
         }
      }
      
      [SinceVersion]
      public double Version
      {
         get
         {
            return this.version;
         }
         set
         {
            this.version = value;
         }
      }
      
      [SinceVersion]
      public int RecordCount
      {
         get
         {
            return this.records.Count;
         }
      }
      
      [SinceVersion]
      public int StorageOffset
      {
         get
         {
            return this.storageOffset;
         }
      }

      /// <summary>
      /// Returns the live list, not a copy, so callers that add, edit or remove records change what
      /// Save writes and what ResolveNames finds once its cache is cleared.
      /// </summary>
      [SinceVersion]
      public System.Collections.Generic.List<NameTable2.NameRecord> Records
      {
         get
         {
            return this.records;
         }
      }

      /// <summary>
      /// Writes the 6-byte header, then one 12-byte entry per record, then the storage area right
      /// after the entries. The version written is always 0, whatever Version holds, and with no
      /// records only the header 0, 0, 6 goes out.
      /// </summary>
      public void Save(System.IO.Stream stream, IFontInfo info)
      {
         int count = this.Records.Count;
         BigEndianWriter.WriteInt16(stream, 0);
         BigEndianWriter.WriteUInt16(stream, (uint)count);
         // The storage area follows the header and the entries, e.g. 3 records give 6 + 12 × 3 =
         // 42.
         BigEndianWriter.WriteUInt16(stream, (uint)(6 + 12 * count));

         NameTable2.NameRecord swap;
         int pass;
         int index;

         // Bubble sort by platform, then encoding, then language, then name ID. Records are
         // written in this order, and the sort also reorders the Records list itself.
         for ( pass = 0; pass < count - 1; pass++)
         {
            for ( index = 0; index < count - 1 - pass; index++)
            {
               // Each pass carries the largest remaining record to the end, which is why the inner
               // range shrinks by one per pass.
               if  (this.Records[ index].PlatformId >  this.Records[ index + 1].PlatformId)
               {
                  swap = this.Records[ index];

                   this.Records[ index] = this.Records[ index + 1];

                   this.Records[ index + 1] = swap;

               }
               else if ( this.Records[ index].PlatformId ==  this.Records[ index + 1].PlatformId &&  this.Records[ index].EncodingId >  this.Records[ index + 1].EncodingId)
               {
                  swap =  this.Records[ index];

                   this.Records[ index] =  this.Records[ index + 1];

                   this.Records[ index + 1] = swap;

               }
               else if ( this.Records[ index].PlatformId ==  this.Records[ index + 1].PlatformId &&  this.Records[ index].EncodingId ==  this.Records[ index + 1].EncodingId &&  this.Records[ index].LanguageId >  this.Records[ index + 1].LanguageId)
               {
                  swap =  this.Records[ index];

                   this.Records[ index] =  this.Records[ index + 1];

                   this.Records[ index + 1] = swap;

               }
               else if ( this.Records[ index].PlatformId ==  this.Records[ index + 1].PlatformId &&  this.Records[ index].EncodingId ==  this.Records[ index + 1].EncodingId &&  this.Records[ index].LanguageId ==  this.Records[ index + 1].LanguageId && (int) this.Records[ index].Kind > (int) this.Records[ index + 1].Kind)
               {
                  swap =  this.Records[ index];

                   this.Records[ index] =  this.Records[ index + 1];

                   this.Records[ index + 1] = swap;

               }
            }
         }


         NameTable2.NameRecord record;
         System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
         // -1 marks a record whose string has not been placed yet; once a string is placed, its
         // offset is copied to the later duplicates so they point at the same bytes.
         int[] offsets = new int[count];
         for (int i = 0; i < count; i++)
         {
            offsets[i] = -1;
         }
         System.Text.Encoding unicode = System.Text.Encoding.Unicode;
         byte[] buffer = null;
         for (int i = 0; i < count; i++)
         {
            record = this.Records[i];
            BigEndianWriter.WriteInt16(stream, record.PlatformId);
            BigEndianWriter.WriteInt16(stream, record.EncodingId);
            BigEndianWriter.WriteInt16(stream, record.LanguageId);
            BigEndianWriter.WriteInt16(stream, (int)record.Kind);

            // Encodes the way the constructor decodes: Encoding.Unicode gives two bytes per
            // character, little-endian, so swapping each pair over value.Length characters yields
            // big-endian UTF-16.
            if (record.PlatformId == 3 || record.PlatformId == 0)
            {
               buffer = unicode.GetBytes(record.value);
               for (int k = 0; k < record.value.Length; k++)
               {
                  byte b = buffer[2 * k];
                  buffer[2 * k] = buffer[2 * k + 1];
                  buffer[2 * k + 1] = b;
               }
            }
            else
            {

               buffer = Utils.StringToBytes(record.value);
            }

            // Only a record that has no offset yet appends its bytes. A duplicate still builds its
            // own buffer for the length field, and that buffer is as long as the first copy
            // because value and platform match.
            if (offsets[i] < 0)
            {
               offsets[i] = (int)memoryStream.Length;
               memoryStream.Write(buffer, 0, buffer.Length);

                int j;
                for (j = i + 1; j < count; j++)
               {
                  // A later record is a duplicate when value, platform and language are equal; the
                  // encoding path depends only on platform, so the bytes are identical. E.g. two
                  // platform 3 records with the same text and language but different name IDs
                  // share one offset.
                  if (this.Records[i].value == this.Records[j].value && this.Records[i].PlatformId == this.Records[j].PlatformId && this.Records[i].LanguageId == this.Records[j].LanguageId)
                  {
                     offsets[j] = offsets[i];
                  }
               }
            }
            BigEndianWriter.WriteInt16(stream, buffer.Length);
            BigEndianWriter.WriteUInt16(stream, (uint)offsets[i]);
         }
         // The storage area is copied out after all entries, so each offset written above counts
         // from the start of the storage area, as the header's storage offset requires.
         int length = (int)memoryStream.Length;
         byte[] data = new byte[length];
         memoryStream.Position = 0L;
         memoryStream.Read(data, 0, length);
         stream.Write(data, 0, length);
      }
      
      private double version;
      
      private int storageOffset;
      
      private string copyright;
      private string versionString;
      private List<NameTable2.NameRecord> records = new List<NameTable2.NameRecord>();
      private string fullName = "";
      private string fontFamily = "";
      private string postScriptName = "";
      
      /// <summary>
      /// One name entry: the four IDs and the decoded string. Length and offset are not kept,
      /// because Save recomputes them from the value.
      /// </summary>
      public class NameRecord
      {
         public NameRecord()
         {
         }
         public NameRecord(int platformId, int encodingId, int languageId, NameTable2.NameId kind, string value)
         {
            this.PlatformId = platformId;
            this.EncodingId = encodingId;
            this.LanguageId = languageId;
            this.Kind = kind;
            this.value = value;
         }
         public int PlatformId;
         public int EncodingId;
         public int LanguageId;
         public NameTable2.NameId Kind;
         public string value;
      }
      
      /// <summary>
      /// Members up to LicenseUrl take 0 to 14 in order. The explicit 16 makes TypographicFamily 16
      /// and the rest 17 to 20, so 15 has no named member.
      /// </summary>
      public enum NameId
      {
         Copyright,
         FontFamily,
         Subfamily,
         UniqueId,
         FullName,
         Version,
         PostScriptName,
         Trademark,
         Manufacturer,
         Designer,
         Description,
         VendorUrl,
         DesignerUrl,
         LicenseDescription,
         LicenseUrl,
         TypographicFamily = 16,
         TypographicSubfamily,
         CompatibleFullName,
         SampleText,
         PostScriptCidName
      }
   }
}
