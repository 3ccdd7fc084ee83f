using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// «Naming» (name) TrueType/OpenType Table
    /// Original Name:  Naming
    /// Type :          «name»
    /// Description:    The naming table allows multilingual strings to be associated with the TrueType font file. These strings can represent copyright notices, font names, style names, and other human-readable identifiers.
    /// </summary>
    /// <remarks>
    /// The following is the breakdown of the format type 0 'name' table
    /// 'name' Table
    /// <table>
    /// Type                    Name                Description
    /// «uint16»                «format»            Format selector (always 0).
    /// «uint16»                «count»             Number of name records.
    /// «uint16»                «stringOffset»      Offset to start of string storage (from start of table).

    /// struct                  «nameRecord »[count]    The name records where count is the number of records.

    /// uint16                  «platformID»        Platform ID.
    /// uint16                  «specificID»        Platform-specific encoding ID.
    /// uint16                  «languageID»        Language ID.
    /// uint16                  «nameID»            Name ID.
    /// uint16                  «length»            String length (in bytes).
    /// uint16                  «offset»            String offset from start of storage area (in bytes).

    /// uint8                   «»                  String storage (some multiple of 2 bytes in length).
    /// </table>

    /// Name IDs.
    /// Name ID    Description
    /// 0        Copyright.
    /// 1        Font Family name.
    /// 2        Font Subfamily name.
    /// 3        Unique font identifier.
    /// 4        Full font name.
    /// 5        Version string.
    /// 6        Postscript name.
    /// 7        Trademark.
    /// 8        Manufacturer name.
    /// 9        Designer.
    /// 10        Description.
    /// 11        URL Vendor.
    /// 12        URL Designer.
    /// 13        License Description.
    /// 14        License info URL - (was previously Typographic SubFamily - see below)
    /// 15        Reserved
    /// 16        Typographic Family.
    /// 17        Typographic SubFamily.
    /// 18        Compatible Full.
    /// 19        Sample text.

    ///The following platform IDs are defined.
    ///Platform ID    Description
    ///0             a Apple Unicode
    ///1             Macintosh
    ///2             ISO [deprecated]
    ///3            a Microsoft

    ///Platform-specific encoding IDs.

    ///ID        Platform        Encoding            Description
    ///0         Unicode         Default             Mandatory for Unicode; do not use Default semantics for new fonts; issue with languageIDs
    ///1         Unicode         v1.1                Not recommended for use in new fonts
    ///2         Unicode         ISO/IEC 10646       Not recommended for use in new fonts

    ///Platform = 1 (Macintosh)

    ///ID        Encoding            Description
    ///0         Roman
    ///1         Japanese
    ///2         Chinese (Traditional)
    ///3         Korean
    ///4         Arabic
    ///5         Hebrew
    ///6         Greek
    ///7         Russian
    ///8         RSymbol
    ///9         Devanagari
    ///10         Gurmukhi
    ///11         Gujarati
    ///12         Oriya
    ///13         Bengali
    ///14         Tamil
    ///15         Telugu
    ///16         Kannada
    ///17         Malayalam
    ///18         Sinhalese
    ///19         Burmese
    ///20         Khmer
    ///21         Thai
    ///22         Laotian
    ///23         Georgian
    ///24         Armenian
    ///25         Simplified Chinese
    ///26         Tibetan
    ///27         Mongolian
    ///28         Geez
    ///29         Slavic
    ///30         Vietnamese
    ///31         Sindhi
    ///32         Uninterpreted

    ///Platform = 2 (ISO)

    ///ID        Encoding            Description
    ///0         ASCII
    ///1         ISO10646
    ///2         ISO8859-1

    ///Platform = 3 (Microsoft)

    ///ID        Encoding            Description
    ///0         Symbol
    ///1         Unicode BMP (UCS-2)

    ///Language IDs.
    ///If Platform is Apple Unicode, shall be set to 0xFFFF, which indicates that the Language ID is unspecified.

    ///If Platform is Microsoft, language ID takes values corresponding to the possible values of LANGID.

    ///If Platform is Macintosh, Language identifiers from 0-255 represent Macintosh language codes. Apple also allows language codes of 0x8001 through 0x8032 for compatibility with Windows. There is no assigned range for other compilers. Platform ISO does not make use of Language IDs.
    /// </remarks>
    internal class NameTable2 : IFontWriter
    {
        #region Nested types...

        /// <summary>
        /// One name entry with its ids; value holds the decoded text, and Save re-encodes it by the
        /// same platform, encoding and language rules.
        /// </summary>
        public class NameRecord
        {
            public int platformId;
            public int encodingId;
            public int languageId;
            public NameId nameId;
            public string value;

            public NameRecord()
            {

            }

            public NameRecord(int platformId, int encodingId, int languageId, NameId nameId, string value)
            {
                this.platformId = platformId;
                this.encodingId = encodingId;
                this.languageId = languageId;
                this.nameId = nameId;
                this.value = value;
            }
        }

        /// <summary>
        /// The values are the numeric name ids read and written; 15 has no member, and any other id
        /// read from a font is kept as an unnamed enum value.
        /// </summary>
        public enum NameId
        {
            Copyright = 0,
            FontFamily = 1,
            Subfamily = 2,
            UniqueId = 3,
            FullName = 4,
            Version = 5,
            PostScriptName = 6,
            Trademark = 7,
            Manufacturer = 8,
            Designer = 9,
            Description = 10,
            VendorUrl = 11,
            DesignerUrl = 12,
            License = 13,
            LicenseUrl = 14,
            TypographicFamily = 16,
            TypographicSubfamily = 17,
            CompatibleFull = 18,
            SampleText = 19,
            PostScriptCidName = 20,
        }
        #endregion

        #region variables...

        private double version;
        /// <summary>
        /// The string storage offset as read; Save does not use it and writes its own.
        /// </summary>
        private int stringOffset;

        /// <summary>
        /// Filled from the first matching record only; both stay null if no record in language 0 or
        /// 0x0409 has that id.
        /// </summary>
        private string copyright; // copyright
        private string versionText;// Version

        private List<NameRecord> records = new List<NameRecord>();

        /// <summary>
        /// An empty fontName doubles as the not-yet-derived flag for EnsureNames.
        /// </summary>
        private string fontName = "";
        private string fontFamily = "";
        private string postScriptName = "";
        #endregion
        #region constructors...

        public NameTable2(Stream stream)
        {
            // Only format 0 is accepted.
            version = FontReader.ReadUInt16(stream);
            if (version != 0)
                throw new System.Exception("Unknown NAME table format");
            int count = (int) FontReader.ReadUInt16(stream);
            stringOffset = (int) FontReader.ReadUInt16(stream);
            // One 12-byte buffer is reused for every record header.
            byte[] header = new byte[12];
            for (int i = 0; i < count; i++)
            {
                var nameRecord = new NameRecord();
                stream.Read(header, 0, 12);
                nameRecord.platformId = (int) FontReader.ReadUInt16(header);
                nameRecord.encodingId = (int) FontReader.ReadUInt16(header, 2);
                nameRecord.languageId = (int) FontReader.ReadUInt16(header, 4);
                nameRecord.nameId = (NameId) (int) FontReader.ReadUInt16(header, 6);

                int length = (int) FontReader.ReadUInt16(header, 8);
                int offset = (int)FontReader.ReadUInt16(header, 10);
                // Remembers where the next record header starts; it is restored once the string
                // has been read.
                int pos = (int)stream.Position;
                // The string range is checked against the stream length before seeking.
                if ((stringOffset + offset + length) > stream.Length)
                    throw new System.Exception("Incorrect Name Table");
                // Offsets are applied from the stream's beginning, so the stream has to start
                // where the table starts.
                stream.Position = stringOffset + offset;
                var data = new byte[length];
                stream.Read(data, 0, length);

                // For platform 3, encoding 4, language 0x404, each 16-bit unit carries one code
                // page 950 byte in its second half: the odd-indexed bytes are moved to the front
                // and the first length / 2 bytes are decoded.
                if (nameRecord.platformId == 3 && nameRecord.encodingId == 4 && nameRecord.languageId == 0x404)
                {
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(950);
                    for (int j = 0; j < length/2; j++)
                        data[j] = data[2*j + 1];
                    nameRecord.value = encoding.GetString(data, 0, length/2);
                }
                else if (nameRecord.platformId == 0 || nameRecord.platformId == 3)
                {
                    // Platforms 0 and 3 hold big-endian UTF-16; swapping each byte pair lets the
                    // little-endian Encoding.Unicode decode it.
                    System.Text.Encoding encoding = System.Text.Encoding.Unicode;
                    for (int j = 0; j < length/2; j++)
                    {
                        byte bb = data[2*j];
                        data[2*j] = data[2*j + 1];
                        data[2*j + 1] = bb;
                    }
                    nameRecord.value = encoding.GetString(data);
                }
                else
                {
                    // All other platforms are decoded by Utils.n43F7.
                    nameRecord.value = Utils.n43F7(data, 0, length);
                }
                records.Add(nameRecord);
                // Only language 0 or 0x0409 feeds the two caches, and the null checks keep the
                // first match.
                if ((nameRecord.languageId == 0 || nameRecord.languageId == 0x0409))
                {
                    if (copyright == null && (int) nameRecord.nameId == 0)
                    {
                        copyright = nameRecord.value;
                    }

                    if (versionText == null && nameRecord.nameId == NameId.Version)
                    {
                        versionText = nameRecord.value;
                    }
                }
                stream.Position = pos;
            }
        }

        public NameTable2()
        {
        }
        #endregion
        #region private methods...

        /// <summary>
        /// Returns at once when fontName is already set. Otherwise it scans every record from
        /// platform 3 with language 0x0404 or 0x0409, or from platform 1 with encoding 0 and
        /// language 0, and a later match overwrites an earlier one. Missing names are then filled
        /// from each other: a lone full name 'Sample Sans' gives family 'Sample Sans' and
        /// PostScript name 'SampleSans'. If nothing matches, all three stay empty and the scan
        /// repeats on every call.
        /// </summary>
        private void EnsureNames()
        {
            if (fontName != "")
                return;
            foreach (NameTable2.NameRecord record in this.Records)
            {
                // && binds tighter than ||, so this is three separate alternatives.
                if (record.platformId == 3 && record.languageId == 0x0404 || 
                    record.platformId == 3 && record.languageId == 0x0409 || 
                    record.platformId == 1 && record.encodingId == 0 && record.languageId == 0)
                {
                    if (record.nameId == NameId.FontFamily)
                        fontFamily = record.value;
                    if (record.nameId == NameId.FullName)
                        fontName = record.value;
                    if (record.nameId == NameId.PostScriptName || record.nameId == NameId.PostScriptCidName)
                        postScriptName = record.value;
                }
            }

            if (fontFamily == "")
                fontFamily = fontName;
            if (fontName == "")
                fontName = fontFamily;
            if (postScriptName == "")
                postScriptName = fontName.Replace(" ", "");
            // Spaces are stripped even from a PostScript name taken directly from a record.
            postScriptName = postScriptName.Replace(" ", "");
        }

        public void PrefixNames(string prefix)
        {
            fontName = "";
            postScriptName = "";
            fontFamily = "";
            foreach (NameTable2.NameRecord record in this.Records)
            {
                if (record.nameId == NameId.FullName || 
                    record.nameId == NameId.PostScriptName || 
                    record.nameId == NameId.PostScriptCidName)
                    record.value = prefix + record.value;
            }
        }
        #endregion
        #region Properties...

        /// <summary>
        /// Each of the three derived-name getters runs EnsureNames first.
        /// </summary>
        public string FontName
        {
            get
            {
                EnsureNames();
                return fontName;
            }
        }

        public string FontFamily
        {
            get
            {
                EnsureNames();
                return fontFamily;
            }
        }

        public string PostScriptName
        {
            get
            {
                EnsureNames();
                return postScriptName;
            }
        }

        public string Copyright
        {
            get { return copyright; }
        }

        public string VersionText
        {
            get { return versionText; }
        }

        [CffMember]
        public double Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Counts the current list, so the value changes as records are added or removed.
        /// </summary>
        [CffMember]
        public int RecordCount { get { return records.Count; } }

        [CffMember]
        public int StringOffset { get { return stringOffset; } }


        [CffMember]
        public List<NameRecord> Records { get { return records; } }
        #endregion

        #region public methods

        /// <summary>
        /// Writes format 0, the record count and a storage offset, then the sorted records with
        /// their lengths and offsets, and finally the string storage.
        /// </summary>
        public void Save(Stream stream, IFontStamp stamp)
        {
            int count = Records.Count;
            FontWriter.WriteInt16(stream, 0);
            FontWriter.WriteUInt16(stream, (uint)count);
            // The storage follows a 6-byte header and 12 bytes per record, so 3 records put it at
            // 42.
            FontWriter.WriteUInt16(stream, (uint)(6 + 12 * count));
            NameRecord record;

            // Bubble sort in place on the shared Records list, comparing platformId, then
            // encodingId, then nameId, then languageId; the list keeps this order after Save.
            for (int i = 0; i < count - 1; i++)
                for (int j = 0; j < count - 1 - i; j++)
                {
                    if (Records[j].platformId > Records[j + 1].platformId)
                    {
                        record = Records[j];
                        Records[j] = Records[j + 1];
                        Records[j + 1] = record;
                    }
                    else if (Records[j].platformId == Records[j + 1].platformId &&
                             Records[j].encodingId > Records[j + 1].encodingId)
                    {
                        record = Records[j];
                        Records[j] = Records[j + 1];
                        Records[j + 1] = record;
                    }
                    else if (Records[j].platformId == Records[j + 1].platformId &&
                             Records[j].encodingId == Records[j + 1].encodingId &&
                             Records[j].nameId > Records[j + 1].nameId)
                    {
                        record = Records[j];
                        Records[j] = Records[j + 1];
                        Records[j + 1] = record;
                    }
                    else if (Records[j].platformId == Records[j + 1].platformId &&
                             Records[j].encodingId == Records[j + 1].encodingId &&
                             Records[j].nameId == Records[j + 1].nameId &&
                             Records[j].languageId > Records[j + 1].languageId)
                    {
                        record = Records[j];
                        Records[j] = Records[j + 1];
                        Records[j + 1] = record;
                    }
                }

            NameRecord nameRecord;
            // Collects the string bytes while records are written, since each record needs its
            // string offset before the storage itself is written.
            MemoryStream memory = new MemoryStream();
            // -1 marks a record whose string has not been placed yet.
            int[] offsets = new int[count];

            for (int i = 0; i < count; i++)
            {
                offsets[i] = -1;
            }

            System.Text.Encoding encoding = System.Text.Encoding.Unicode;

            byte[] buffer = new byte[1];
            for (int i = 0; i < count; i++)
            {
                nameRecord = Records[i];
                FontWriter.WriteInt16(stream, nameRecord.platformId);
                FontWriter.WriteInt16(stream, nameRecord.encodingId);
                FontWriter.WriteInt16(stream, nameRecord.languageId);
                FontWriter.WriteInt16(stream, (int)nameRecord.nameId);
                // Mirrors the reader: each code page 950 byte goes into the second byte of a
                // 16-bit unit whose first byte is zero.
                if (nameRecord.platformId == 3 && nameRecord.encodingId == 4 && nameRecord.languageId == 0x404)
                {
                    byte[] big5 = System.Text.Encoding.GetEncoding(950).GetBytes(nameRecord.value);
                    buffer = new byte[big5.Length * 2];
                    for (int j = 0; j < big5.Length; j++)
                        buffer[2*j + 1] = big5[j];
                }
                else if (nameRecord.platformId == 3 || nameRecord.platformId == 0)
                {
                    // Encoding.Unicode gives little-endian UTF-16, two bytes per char; swapping
                    // each pair gives the big-endian form the reader expects.
                    buffer = encoding.GetBytes(nameRecord.value);
                    for (int j = 0; j < nameRecord.value.Length; j++)
                    {
                        byte bb = buffer[2*j];
                        buffer[2*j] = buffer[2*j + 1];
                        buffer[2*j + 1] = bb;
                    }
                }
                else
                {
                    // Other platforms are encoded by Utils.n2103.
                    buffer = Utils.n2103(nameRecord.value);
                }

                // The first record with a given string writes its bytes and hands the same offset
                // to every later record with an equal value, platform, encoding and language. Name
                // ids are not compared, so a family name and a full name that are both 'Sample'
                // share one copy.
                if (offsets[i] < 0)
                {
                    offsets[i] = (int)memory.Length;
                    memory.Write(buffer, 0, buffer.Length);
                    for (int j = i + 1; j < count; j++)
                    {
                        if (Records[i].value == Records[j].value &&
                            Records[i].platformId == Records[j].platformId &&
                            Records[i].encodingId == Records[j].encodingId &&
                            Records[i].languageId == Records[j].languageId)
                            offsets[j] = offsets[i];
                    }
                }

                // The length comes from this record's own bytes, which equal the shared copy's
                // because the value and the encoding rules match.
                FontWriter.WriteInt16(stream, buffer.Length);
                FontWriter.WriteUInt16(stream, (uint)offsets[i]);
            }
            // The storage is copied out only after every record, so it sits directly after the
            // records, where the header's storage offset points.
            int size = (int)memory.Length;
            byte[] buff = new byte[size];
            memory.Position = 0;
            memory.Read(buff, 0, size);
            stream.Write(buff, 0, size);

        }
        #endregion
    }
}
