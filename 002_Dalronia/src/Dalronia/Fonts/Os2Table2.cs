/*
 * Parses and writes a versioned big-endian table of font metrics and classification data whose
 * length grows with its version. Version 0 covers 68 bytes. Version 1 adds five 16-bit metrics and
 * two 32-bit code-page masks, for 86 bytes. Version 2 and up add five more 16-bit values, for 96
 * bytes. The constructor and Save walk the same field order and stop at the same version checks.
 * Getters for fields that the stored version lacks return -1, or null for the code-page array.
 * VendorTag turns the four-byte vendor tag into a display name through a static lookup table.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System.IO;

namespace Dalronia.Fonts
{
   internal class Os2Table2 : IFontWriter
   {
      /// <summary>
      /// Reads five blocks in sequence: 32 bytes of fixed fields, 10 classification bytes, 16 bytes
      /// of Unicode range masks, a 4-byte vendor tag and a 34-byte tail. The version then decides
      /// how much of the tail is decoded.
      /// </summary>
      public Os2Table2(System.IO.Stream stream)
      {
         // The first block spans offsets 0-31, from the version through the family class at offset
         // 30.
         byte[] data = new byte[34];
         stream.Read(data, 0, 32);

         version = (double)BigEndianReader.ReadUInt16(data, 0);
         avgCharWidth = BigEndianReader.ReadInt16(data, 2);
         weightClass = (int)BigEndianReader.ReadUInt16(data, 4);
         widthClass = (int)BigEndianReader.ReadUInt16(data, 6);

         // The 16-bit embedding field is read as signed and wrapped in FontEmbeddingPermissions;
         // Save writes it back from EmbeddingFlags.
         embeddingType = new FontEmbeddingPermissions((short)BigEndianReader.ReadInt16(data, 8));

         // Subscript, superscript and strikeout values are kept in ScriptMetrics, and the named
         // properties below map onto its fields in read order.
         metrics.ySubscriptXSize = BigEndianReader.ReadInt16(data, 10);
         metrics.ySubscriptYSize = BigEndianReader.ReadInt16(data, 12);
         metrics.ySubscriptXOffset = BigEndianReader.ReadInt16(data, 14);
         metrics.ySubscriptYOffset = BigEndianReader.ReadInt16(data, 16);
         metrics.ySuperscriptXSize = BigEndianReader.ReadInt16(data, 18);
         metrics.ySuperscriptYSize = BigEndianReader.ReadInt16(data, 20);
         metrics.ySuperscriptXOffset = BigEndianReader.ReadInt16(data, 22);
         metrics.ySuperscriptYOffset = BigEndianReader.ReadInt16(data, 24);
         metrics.yStrikeoutSize = BigEndianReader.ReadInt16(data, 26);
         metrics.yStrikeoutPosition = BigEndianReader.ReadInt16(data, 28);
        familyClass = BigEndianReader.ReadInt16(data, 30);

        // The ten classification bytes go whole to FontClassification, and Save writes back ten
        // bytes of its GetValue result.
        byte[] panoseBytes = new byte[10];
         stream.Read(panoseBytes, 0, 10);
         panose = new FontClassification(panoseBytes);
         // The buffer is reused here, and only its first 16 bytes are overwritten; those hold the
         // four 32-bit Unicode range masks.
         stream.Read(data, 0, 16);

        unicodeRanges[0] = (uint)BigEndianReader.ReadUInt32(data, 0);
        unicodeRanges[1] = (uint)BigEndianReader.ReadUInt32(data, 4);
        unicodeRanges[2] = (uint)BigEndianReader.ReadUInt32(data, 8);
        unicodeRanges[3] = (uint)BigEndianReader.ReadUInt32(data, 12);
         // VendorTag keeps a reference to the array it is given, so the tag gets its own 4-byte
         // array, and data is then pointed at a new array rather than overwritten.
         data = new byte[4];
         stream.Read(data, 0, 4);
         vendorId = new Os2Table2.VendorTag(data);
         // The whole tail is read whatever the version. Bytes 0-5 hold the selection flags and the
         // first and last character index, bytes 6-23 the version 1 fields, and bytes 24-33 the
         // version 2 fields.
         data = new byte[34];
         stream.Read(data, 0, 34);
         selectionFlags = (int)BigEndianReader.ReadUInt16(data, 0);
         firstCharIndex = (int)BigEndianReader.ReadUInt16(data, 2);
         lastCharIndex = (int)BigEndianReader.ReadUInt16(data, 4);

         // A version 0 table stops at the character indexes, so every later field keeps its
         // default of 0.
         if (version == 0)
         {

            return;
         }
        typoAscender = BigEndianReader.ReadInt16(data, 6);
        typoDescender = BigEndianReader.ReadInt16(data, 8);
        typoLineGap = BigEndianReader.ReadInt16(data, 10);
        winAscent = BigEndianReader.ReadInt16(data, 12);
        winDescent = BigEndianReader.ReadInt16(data, 14);
        codePageRanges[0] = (uint)BigEndianReader.ReadUInt32(data, 16);
        codePageRanges[1] = (uint)BigEndianReader.ReadUInt32(data, 20);
         // Version 1 stops after the code-page masks; a version of 2 or more also decodes the last
         // five values.
         if (version == 1)
         {

            return;
         }
        xHeight = BigEndianReader.ReadInt16(data, 24);
        capHeight = BigEndianReader.ReadInt16(data, 26);
        defaultChar = BigEndianReader.ReadInt16(data, 28);
        breakChar = BigEndianReader.ReadInt16(data, 30);
        maxContext = BigEndianReader.ReadInt16(data, 32);
      }
      
      /// <summary>
      /// Leaves every field at its default: version 0, zeroed range arrays and a null vendorId,
      /// which Save dereferences. A vendor tag must therefore be assigned before this table is
      /// saved.
      /// </summary>
      public Os2Table2()
      {
      }
      
      /// <summary>
      /// Gets or replaces all the ScriptMetrics at once; the ten Subscript, Superscript and
      /// Strikeout properties below read and write its fields one at a time.
      /// </summary>
      public ScriptMetrics Metrics
      {
         get
         {
            return this.metrics;
         }
         set
         {
            this.metrics = value;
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
      public int AvgCharWidth
      {
         get
         {
            return this.avgCharWidth;
         }
         set
         {
            this.avgCharWidth = value;
         }
      }
      
      [SinceVersion]
      public int WeightClass
      {
         get
         {
            return this.weightClass;
         }
         set
         {
            this.weightClass = value;
         }
      }
      
      [SinceVersion]
      public int WidthClass
      {
         get
         {
            return this.widthClass;
         }
         set
         {
            this.widthClass = value;
         }
      }
      
      [SinceVersion]
      public FontEmbeddingPermissions EmbeddingType
      {
         get
         {
            return this.embeddingType;
         }
         set
         {
            this.embeddingType = value;
         }
      }
      
      [SinceVersion]
      public int SubscriptXSize
      {
         get
         {
            return this.metrics.ySubscriptXSize;
         }
         set
         {
            this.metrics.ySubscriptXSize = value;
         }
      }
      
      [SinceVersion]
      public int SubscriptYSize
      {
         get
         {
            return this.metrics.ySubscriptYSize;
         }
         set
         {
            this.metrics.ySubscriptYSize = value;
         }
      }
      
      [SinceVersion]
      public int SubscriptXOffset
      {
         get
         {
            return this.metrics.ySubscriptXOffset;
         }
         set
         {
            this.metrics.ySubscriptXOffset = value;
         }
      }
      
      [SinceVersion]
      public int SubscriptYOffset
      {
         get
         {
            return this.metrics.ySubscriptYOffset;
         }
         set
         {
            this.metrics.ySubscriptYOffset = value;
         }
      }
      
      [SinceVersion]
      public int SuperscriptXSize
      {
         get
         {
            return this.metrics.ySuperscriptXSize;
         }
         set
         {
            this.metrics.ySuperscriptXSize = value;
         }
      }
      
      [SinceVersion]
      public int SuperscriptYSize
      {
         get
         {
            return this.metrics.ySuperscriptYSize;
         }
         set
         {
            this.metrics.ySuperscriptYSize = value;
         }
      }
      
      [SinceVersion]
      public int SuperscriptXOffset
      {
         get
         {
            return this.metrics.ySuperscriptXOffset;
         }
         set
         {
            this.metrics.ySuperscriptXOffset = value;
         }
      }
      
      [SinceVersion]
      public int SuperscriptYOffset
      {
         get
         {
            return this.metrics.ySuperscriptYOffset;
         }
         set
         {
            this.metrics.ySuperscriptYOffset = value;
         }
      }
      
      [SinceVersion]
      public int StrikeoutSize
      {
         get
         {
            return this.metrics.yStrikeoutSize;
         }
         set
         {
            this.metrics.yStrikeoutSize = value;
         }
      }
      
      [SinceVersion]
      public int StrikeoutPosition
      {
         get
         {
            return this.metrics.yStrikeoutPosition;
         }
         set
         {
            this.metrics.yStrikeoutPosition = value;
         }
      }
      
      [SinceVersion]
      public int FamilyClass
      {
         get
         {
            return this.familyClass;
         }
         set
         {
            this.familyClass = value;
         }
      }
      
      [SinceVersion]
      public FontClassification Panose
      {
         get
         {
            return this.panose;
         }
         set
         {
            this.panose = value;
         }
      }
      
      /// <summary>
      /// Returns the array itself, not a copy. Save writes elements 0 to 3, so a replacement must
      /// hold at least four entries.
      /// </summary>
      [SinceVersion]
      public uint[] UnicodeRanges
      {
         get
         {
            return this.unicodeRanges;
         }
         set
         {
            this.unicodeRanges = value;
         }
      }
      
      /// <summary>
      /// The tag's raw bytes are what Save writes; VendorName is derived from them only when the
      /// tag is constructed.
      /// </summary>
      [SinceVersion]
      public Os2Table2.VendorTag VendorId
      {
         get
         {
            return this.vendorId;
         }
         set
         {
            this.vendorId = value;
         }
      }
      
      [SinceVersion]
      public int SelectionFlags
      {
         get
         {
            return this.selectionFlags;
         }
         set
         {
            this.selectionFlags = value;
         }
      }
      
      [SinceVersion]
      public int FirstCharIndex
      {
         get
         {
            return this.firstCharIndex;
         }
         set
         {
            this.firstCharIndex = value;
         }
      }
      
      [SinceVersion]
      public int LastCharIndex
      {
         get
         {
            return this.lastCharIndex;
         }
         set
         {
            this.lastCharIndex = value;
         }
      }
      
      /// <summary>
      /// While version is 0 or less, the getters of the version 1 fields return -1, but the setters
      /// still store the value. Save writes these fields only when version is not 0, so changing
      /// Version decides whether they appear.
      /// </summary>
      [SinceVersion(1.0)]
      public int TypoAscender
      {
         get
         {
            if (this.version <= 0.0)
            {
               return -1;
            }
            return this.typoAscender;
         }
         set
         {
            this.typoAscender = value;
         }
      }
      
      [SinceVersion(1.0)]
      public int TypoDescender
      {
         get
         {
            if (this.version <= 0.0)
            {
               return -1;
            }
            return this.typoDescender;
         }
         set
         {
            this.typoDescender = value;
         }
      }

      [SinceVersion(1.0)]
      public int TypoLineGap
      {
         get
         {
            if (this.version <= 0.0)
            {
               return -1;
            }
            return this.typoLineGap;
         }
         set
         {
            this.typoLineGap = value;
         }
      }
      
      [SinceVersion(1.0)]
      public int WinAscent
      {
         get
         {
            if (this.version <= 0.0)
            {
               return -1;
            }
            return this.winAscent;
         }
         set
         {
            this.winAscent = value;
         }
      }
      
      [SinceVersion(1.0)]
      public int WinDescent
      {
         get
         {
            if (this.version <= 0.0)
            {
               return -1;
            }
            return this.winDescent;
         }
         set
         {
            this.winDescent = value;
         }
      }
      
      /// <summary>
      /// Returns null rather than -1 while version is 0 or less. Save writes elements 0 and 1
      /// whenever version is not 0, so a replacement array needs at least two entries.
      /// </summary>
      [SinceVersion(1.0)]
      public uint[] CodePageRanges
      {
         get
         {
            if (this.version <= 0.0)
            {
               return null;
            }
            return this.codePageRanges;
         }
         set
         {
            this.codePageRanges = value;
         }
      }
      
      /// <summary>
      /// The version 2 fields read as -1 below version 2.0. Save writes them for every version
      /// other than 0 and 1, so a version 3 table, for example, gets all 96 bytes.
      /// </summary>
      [SinceVersion(2.0)]
      public int XHeight
      {
         get
         {
            if (this.version < 2.0)
            {
               return -1;
            }
            return this.xHeight;
         }
         set
         {
            this.xHeight = value;
         }
      }
      
      [SinceVersion(2.0)]
      public int CapHeight
      {
         get
         {
            if (this.version < 2.0)
            {
               return -1;
            }
            return this.capHeight;
         }
         set
         {
            this.capHeight = value;
         }
      }
      
      [SinceVersion(2.0)]
      public int DefaultChar
      {
         get
         {
            if (this.version < 2.0)
            {
               return -1;
            }
            return this.defaultChar;
         }
         set
         {
            this.defaultChar = value;
         }
      }
      
      [SinceVersion(2.0)]
      public int BreakChar
      {
         get
         {
            if (this.version < 2.0)
            {
               return -1;
            }
            return this.breakChar;
         }
         set
         {
            this.breakChar = value;
         }
      }
      
      [SinceVersion(2.0)]
      public int MaxContext
      {
         get
         {
            if (this.version < 2.0)
            {
               return -1;
            }
            return this.maxContext;
         }
         set
         {
            this.maxContext = value;
         }
      }

      /// <summary>
      /// Writes the fields in the constructor's order, so a table read and saved unchanged keeps
      /// its layout. The version is cast to uint, dropping any fraction, e.g. 2.5 is written as 2.
      /// </summary>
      public void Save(System.IO.Stream stream, IFontInfo info)
      {
         BigEndianWriter.WriteUInt16(stream, (uint)this.version);
         BigEndianWriter.WriteInt16(stream, this.avgCharWidth);
         BigEndianWriter.WriteUInt16(stream, (uint)this.weightClass);
         BigEndianWriter.WriteUInt16(stream, (uint)this.widthClass);
         BigEndianWriter.WriteInt16(stream, this.embeddingType.EmbeddingFlags);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySubscriptXSize);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySubscriptYSize);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySubscriptXOffset);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySubscriptYOffset);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySuperscriptXSize);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySuperscriptYSize);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySuperscriptXOffset);
         BigEndianWriter.WriteInt16(stream, this.metrics.ySuperscriptYOffset);
         BigEndianWriter.WriteInt16(stream, this.metrics.yStrikeoutSize);
         BigEndianWriter.WriteInt16(stream, this.metrics.yStrikeoutPosition);
        BigEndianWriter.WriteInt16(stream, this.familyClass);
         // Exactly ten classification bytes and four vendor tag bytes are written, matching the
         // block sizes the constructor reads.
         stream.Write(this.panose.GetValue(), 0, 10);
         BigEndianWriter.WriteUInt32(stream, this.unicodeRanges[0]);
         BigEndianWriter.WriteUInt32(stream, this.unicodeRanges[1]);
         BigEndianWriter.WriteUInt32(stream, this.unicodeRanges[2]);
         BigEndianWriter.WriteUInt32(stream, this.unicodeRanges[3]);
         stream.Write(this.vendorId.Tag, 0, 4);
         BigEndianWriter.WriteUInt16(stream, (uint)this.selectionFlags);
         BigEndianWriter.WriteUInt16(stream, (uint)this.firstCharIndex);
         BigEndianWriter.WriteUInt16(stream, (uint)this.lastCharIndex);
         // Output ends after 68 bytes for version 0 and after 86 for version 1; every other
         // version writes all 96.
         if (this.version == 0)
         {
            return;
         }
        BigEndianWriter.WriteInt16(stream, this.typoAscender);
        BigEndianWriter.WriteInt16(stream, this.typoDescender);
        BigEndianWriter.WriteInt16(stream, this.typoLineGap);
        BigEndianWriter.WriteInt16(stream, this.winAscent);
        BigEndianWriter.WriteInt16(stream, this.winDescent);
        BigEndianWriter.WriteUInt32(stream, this.codePageRanges[0]);
         BigEndianWriter.WriteUInt32(stream, this.codePageRanges[1]);
         if (this.version == 1)
         {

            return;
         }
        BigEndianWriter.WriteInt16(stream, this.xHeight);
        BigEndianWriter.WriteInt16(stream, this.capHeight);
        BigEndianWriter.WriteInt16(stream, this.defaultChar);
        BigEndianWriter.WriteInt16(stream, this.breakChar);
        BigEndianWriter.WriteInt16(stream, this.maxContext);
      }

      private double version;
      private int avgCharWidth;
      private int weightClass;
      private int widthClass;
      private FontEmbeddingPermissions embeddingType;
      private int familyClass;
      private FontClassification panose;
      private Os2Table2.VendorTag vendorId;
      private int selectionFlags;
      private int firstCharIndex;
      private int lastCharIndex;
      private int typoAscender;
      private int typoDescender;
      private int typoLineGap;
      private int winAscent;
      private int winDescent;
      private int xHeight;
      private int capHeight;
      private int defaultChar;
      private int breakChar;
      private int maxContext;
      private ScriptMetrics metrics = default(ScriptMetrics);
      /// <summary>
      /// Preallocated so the constructor can fill them by index: four 32-bit Unicode range masks
      /// and two 32-bit code-page masks.
      /// </summary>
      private uint[] unicodeRanges = new uint[4];
      private uint[] codePageRanges = new uint[2];

      /// <summary>
      /// Pairs the raw four-byte tag with a display name looked up once, in the constructor; a tag
      /// that matches no key gets "[ unknown ]".
      /// </summary>
      public class VendorTag
      {
         public VendorTag(byte[] tag)
         {
            this.Tag = tag;
            this.VendorName = Os2Table2.VendorTag.FindVendor(tag);
            if (this.VendorName == null)
            {
               this.VendorName = "[ unknown ]";
            }
         }
         /// <summary>
         /// Tries the tag as four characters first, then as its first three, so a tag whose first
         /// three characters equal a three-character key still matches, e.g. two letters and two
         /// spaces match a key of those letters and one space. Returns null when neither lookup
         /// succeeds.
         /// </summary>
         private static string FindVendor(byte[] tag)
         {
            string result = null;
            string text = Utils.BytesRangeToString(tag, 0, 4);
            if (Os2Table2.VendorTag.vendors.TryGetValue(text, out result))
            {
               return result;
            }
            text = Utils.BytesRangeToString(tag, 0, 3);
            Os2Table2.VendorTag.vendors.TryGetValue(text, out result);
            return result;
         }
         /// <summary>
         /// Fills the lookup table once, before the first VendorTag is created or FindVendor runs.
         /// Keys are compared exactly, so case and trailing spaces matter.
         /// </summary>
         static VendorTag()
         {
            Os2Table2.VendorTag.vendors = new System.Collections.Generic.Dictionary<string, string>();
            Os2Table2.VendorTag.vendors["ACG "] = "AGFA Compugraphic";
            Os2Table2.VendorTag.vendors["Adbe"] = "Adobe";
            Os2Table2.VendorTag.vendors["Appl"] = "Apple";
            Os2Table2.VendorTag.vendors["Alts"] = "Altsys";
            Os2Table2.VendorTag.vendors["B? "] = "Bigelow & Holmes";
            Os2Table2.VendorTag.vendors["Bert"] = "Berthold";
            Os2Table2.VendorTag.vendors["Bits"] = "Bitstream";
            Os2Table2.VendorTag.vendors["DTC "] = "Digital Typeface Corp.";
            Os2Table2.VendorTag.vendors["HP "] = "Hewlett-Packard";
            Os2Table2.VendorTag.vendors["IBM "] = "IBM";
            Os2Table2.VendorTag.vendors["KATF"] = "Kingsley/ATF";
            Os2Table2.VendorTag.vendors["Lans"] = "Lanston Type Co., Ltd.";
            Os2Table2.VendorTag.vendors["LETR"] = "Letraset";
            Os2Table2.VendorTag.vendors["Lino"] = "Linotype";
            Os2Table2.VendorTag.vendors["Mono"] = "Monotype";
            Os2Table2.VendorTag.vendors["MS "] = "Microsoft";
            Os2Table2.VendorTag.vendors["QMSI"] = "QMS/Imagen";
            Os2Table2.VendorTag.vendors["URW "] = "URW";
            Os2Table2.VendorTag.vendors["ZSFT"] = "ZSoft";
         }
         /// <summary>
         /// Holds the array it was given, not a copy; Save writes its first four bytes.
         /// </summary>
         public byte[] Tag;
         
         public string VendorName;
         
         private static System.Collections.Generic.Dictionary<string, string> vendors;
      }
   }
}
