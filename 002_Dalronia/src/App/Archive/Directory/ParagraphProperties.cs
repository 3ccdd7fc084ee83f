/*
 * Parses binary structures of a document archive from a SeekableSource: paragraph formatting,
 * property modifier lists, border and shading records, style definitions, the piece table that
 * maps character positions to byte positions, and generic position-indexed tables. PieceTable
 * reads a block region described by an ArchiveHeader, builds PieceDescriptor entries with
 * CP-to-byte maps, and later reads and decodes text through them. PlexTable reads an ascending
 * position array followed by fixed-size elements built by reflection. StyleDefinition finds its
 * record offset in a property item operand before seeking there. Fixed-size structs check their
 * exact byte length and throw ParseException on a mismatch. The visitable classes route Convert<T>
 * to IVisitor of their own type.
 */
namespace App.Archive.Directory
{
    using App.Files.Temporary;
    using n80FE.n80FF.n8100;
    using n80FE.n80FF.n8106;
    using n80FE.n80FF.n84C1.n1F18;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Mutable holder for paragraph, character, section and table formatting values, all public;
    /// defaults come only from Initialize, which both constructors call first.
    /// </summary>
    internal class ParagraphProperties : VisitableNode
    {
        public ushort StyleIndex;
        public bool KeepWithNext;
        public bool KeepTogether;
        public bool PageBreakBefore;
        public bool WidowControl;
        public byte OutlineLevel;
        public byte Alignment;
        public byte LineRule;
        public byte TextDirection;
        public bool SuppressLineNumbers;
        public uint LeftIndent;
        public uint RightIndent;
        public bool Hyphenate;
        public bool ContextualSpacing;
        public int FirstLineIndent;
        public int SpaceBefore;
        public int SpaceAfter;
        public bool Bold;
        public bool Italic;
        public byte Underline;
        public byte StrikeStyle;
        public byte Script;
        public bool Hidden;
        public ushort FontIndex;
        public uint Color;
        public bool Caps;
        public int Spacing;
        public int Kerning;
        public bool SmallCaps;
        public bool Visible;
        public bool NoProof;
        public bool Shadow;
        public bool Outline;
        public bool Emboss;
        public bool Imprint;
        public bool Vanish;
        public ushort HighlightIndex;
        public bool Underlined;
        public bool DoubleStrike;
        public bool Bidi;
        public short Baseline;
        public byte Level;
        public bool Locked;
        public bool Frame;
        public bool Tabs;
        public bool Border;
        public bool Keep;
        public int TabCount;
        public bool Shading2;
        public bool Numbering;
        public short LeftMargin;
        public short TopMargin;
        public short RightMargin;
        public short BottomMargin;
        public short Gutter;
        public bool Landscape;
        public bool Mirror;
        public int Width;
        public int Height;
        public int Position;
        public PropertyKind Mode;
        public bool Restart;
        public bool Continue;
        public bool Reverse;
        public int Start;
        public int Step;
        public int Rows;
        public short Columns;
        public List<short> Widths;
        public bool Wrap;
        public uint Flags;
        public uint Extra;
        public ushort Handle;
        public bool Bidirectional;
        public FileOffset StartOffset;
        public FileOffset EndOffset;
        public FileOffset DataOffset;
        public FileOffset ResultOffset;
        public FileOffset NextOffset;
        public FileOffset PreviousOffset;
        public LayoutOptions Options;
        public LookupTable Lookup;
        public ShadingDescriptor Shading;
        public CharacterStore Characters;
        public ParagraphStore Paragraphs;
        public DosDateTime Tables;
        public List<ListEntry> Lists;
        public ListFormatStore ListFormat;
        public bool Changed;
        public bool Dirty;

        public ParagraphProperties()
        {
            this.Initialize();
        }

        /// <summary>
        /// Searches every page for an entry whose n89E3 value equals position, takes StyleIndex
        /// from the matching n89ED entry and feeds each of its items to ApplyProperty. The break
        /// leaves only the inner loop, so later pages are still searched, and a later match
        /// overwrites StyleIndex and applies its items on top. With no match, the object keeps its
        /// Initialize defaults.
        /// </summary>
        public ParagraphProperties(int position, List<FormattedDiskPage> pages)
        {
            this.Initialize();
            foreach (FormattedDiskPage ea in pages)
            {
                // The bound comes from n89ED while n89E3 is indexed with the same i, so n89E3 must
                // hold at least as many entries as n89ED or an IndexOutOfRangeException follows.
                for (int i = 0; i < ea.n89ED.Length; i++)
                {
                    if (ea.n89E3[i] == position)
                    {
                        this.StyleIndex = ea.n89ED[i].n86D1;
                        foreach (PropertyItem n2 in ea.n89ED[i].Items)
                        {
                            this.ApplyProperty(n2);
                        }
                        break;
                    }
                }
            }
        }

        public void ApplyProperty(PropertyItem item)
        {
        }

        /// <summary>
        /// Sets every value to its default. The stores (Characters, Lookup, Tables, ListFormat,
        /// Paragraphs) are always created, so they are never null after construction. The offsets,
        /// Widths, Lists and Shading start null, and callers must check them before use.
        /// </summary>
        private void Initialize()
        {
            this.Keep = false;
            this.OutlineLevel = 0;
            this.Alignment = 0;
            this.FirstLineIndent = 0;
            this.Kerning = 0;
            this.Start = 0;
            this.Height = 0;
            this.Position = 0;
            this.Width = 0;
            this.TopMargin = 0;
            this.RightMargin = 0;
            this.LeftMargin = 0;
            this.SpaceAfter = 0;
            this.SpaceBefore = 0;
            this.RightIndent = 0;
            this.LeftIndent = 0;
            this.Spacing = 0;
            this.Step = 0;
            this.Color = 0;
            this.Gutter = 0;
            this.BottomMargin = 0;
            this.Baseline = 0;
            this.Imprint = false;
            this.Vanish = false;
            this.DoubleStrike = false;
            this.Locked = false;
            this.Bold = false;
            this.Italic = false;
            this.Continue = false;
            this.Tabs = false;
            this.Mirror = false;
            this.Landscape = false;
            this.Reverse = false;
            this.Bidirectional = false;
            this.Shading2 = false;
            this.Hyphenate = false;
            this.KeepTogether = false;
            this.PageBreakBefore = false;
            this.NoProof = false;
            this.SmallCaps = false;
            this.Caps = false;
            this.Wrap = false;
            this.Hidden = false;
            this.SuppressLineNumbers = false;
            this.Frame = false;
            this.Numbering = false;
            this.Outline = false;
            this.WidowControl = false;
            this.Restart = false;
            this.Bidi = false;
            this.KeepWithNext = false;
            this.Emboss = false;
            this.ContextualSpacing = false;
            this.Border = false;
            this.Underlined = false;
            this.Shadow = false;
            this.TextDirection = 0;
            this.LineRule = 0;
            this.Flags = 0;
            this.StyleIndex = 0;
            this.Handle = 0;
            this.TabCount = 0;
            this.Columns = 0;
            this.Mode = PropertyKind.Default;
            this.Rows = 0;
            this.StrikeStyle = 0;
            this.Underline = 0;
            this.HighlightIndex = 0;
            this.FontIndex = 0;
            this.Script = 0;
            this.Characters = new CharacterStore();
            this.PreviousOffset = null;
            this.NextOffset = null;
            this.DataOffset = null;
            this.EndOffset = null;
            this.ResultOffset = null;
            this.StartOffset = null;
            this.Lookup = new LookupTable();
            this.Tables = new DosDateTime();
            this.ListFormat = new ListFormatStore();
            this.Paragraphs = new ParagraphStore();
            this.Widths = null;
            this.Lists = null;
            this.Shading = null;
            // Visible is the only flag that starts true; every other bool starts false.
            this.Visible = true;
            // Level starts at 9, not 0, so code that tests for zero sees a set level.
            this.Level = 9;
            // Options is the one nested value with non-default members: n8B4D is set and n8B4C is
            // 240.
            LayoutOptions options = new LayoutOptions {
                n8B4D = true,
                n8B4C = 240
            };
            this.Options = options;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the visitor does not implement
        /// IVisitor&lt;ParagraphProperties&gt;; there is no fallback.
        /// </summary>
        public void Convert<T>(T visitor)
        {
            ((IVisitor<ParagraphProperties>)(object)visitor).Visit(this);
        }

        /// <summary>
        /// Default is 0, which is the value Initialize gives Mode.
        /// </summary>
        public enum PropertyKind
        {
            Default,
            Mode1,
            Mode2,
            Mode3,
            Mode4,
            Mode5,
            Mode6,
            Mode7,
            Mode8,
            Mode9
        }
    }

    /// <summary>
    /// Property list whose raw bytes start with a 16-bit little-endian style index, followed by the
    /// property items that the base class parses.
    /// </summary>
    internal class PropertyModifiers : PropertyList
    {
        public ushort StyleIndex;
        public bool Locked;

        public PropertyModifiers()
        {
        }

        /// <summary>
        /// The base class gets the bytes after the first two. For example, data {0x05, 0x00, ...}
        /// gives StyleIndex 5 and hands the remaining bytes to PropertyList. GetRange(2, Length -
        /// 2) throws for arrays shorter than two bytes, before the Length check below runs.
        /// </summary>
        public PropertyModifiers(byte[] data, SeekableSource source) : base(new List<byte>(data).GetRange(2, data.Length - 2).ToArray())
        {
            IEnumerator<PropertyItem> enumerator;
            if (data.Length != 0)
            {
                this.StyleIndex = BitConverter.ToUInt16(data, 0);
            }
            using (enumerator = this.Items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PropertyItem current = enumerator.Current;
                    // An item with code n8C03 or 0x66ce holds a 4-byte source offset in its
                    // operand instead of inline properties. The list stored at that offset
                    // replaces Items, and current is then removed from that new list.
                    if ((current.Code == PropertyItem.PropertyCode.n8C03) || (current.Code == (PropertyItem.PropertyCode) 0x66ce))
                    {
                        // The payload is read through this reader, so it starts wherever the
                        // source stands after the two-byte length read just below.
                        n8556 reader = new ArchiveReader(source);
                        uint num = BitConverter.ToUInt32(current.Operand, 0);
                        byte[] buffer = new byte[2];
                        // Reads the 16-bit payload length at the absolute position num. The length
                        // bytes are not part of the payload.
                        source.Read(buffer, 0, 2, (int) num);
                        ushort num2 = BitConverter.ToUInt16(buffer, 0);
                        byte[] buff = reader.ReadBytes((int) num2);
                        PropertyList n2 = new PropertyList(buff);
                        this.Items = n2.Items;
                        this.Items.Remove(current);
                    }
                }
            }
        }

        public override void Convert<T>(T visitor)
        {
            ((IVisitor<PropertyModifiers>)(object)visitor).Visit(this);
        }
    }

    /// <summary>
    /// Decodes a 6-byte border record: a 16-bit flag word in bytes 0–1 and a 32-bit color in bytes
    /// 2–5.
    /// </summary>
    internal class BorderFlags
    {
        public bool Top;
        public bool Bottom;
        public bool Left;
        public bool Right;
        public bool Inside;
        public int BorderColor;

        public BorderFlags(byte[] data)
        {
            if (data.Length == 6)
            {
                short num = BitConverter.ToInt16(data, 0);
                // The four sides use masks 1, 2, 4 and 8, and Inside uses 0x1000. For example, a
                // flag word of 0x1005 sets Top, Left and Inside and leaves Bottom and Right clear.
                this.Top = Utils.IsBitSet(num, 1);
                this.Bottom = Utils.IsBitSet(num, 2);
                this.Left = Utils.IsBitSet(num, 4);
                this.Right = Utils.IsBitSet(num, 8);
                this.Inside = Utils.IsBitSet(num, 0x1000);
                this.BorderColor = BitConverter.ToInt32(data, 2);
            }
            else
            {
                throw new ParseException("Cannot parse the struct PBI, the length of the struct doesn't match");
            }
        }
    }

    /// <summary>
    /// Style record read from the source at an offset stored in a property item. If no such item
    /// exists, nothing is read and every field keeps its default.
    /// </summary>
    internal class StyleDefinition : VisitableNode
    {
        public byte[] Reserved;
        public short BaseStyle;
        public short NextStyle;
        public ushort LinkStyle;
        public ushort Flags;
        public StyleType Type;
        public string Name;
        public StyleHeader Header;
        public short Identifier;
        public short LinkedIdentifier;
        public short Priority;
        public short Ranking;
        public FileOffset StartOffset;
        public FileOffset EndOffset;
        public FileOffset ParagraphOffset;
        public FileOffset CharacterOffset;
        public short Weight;
        public short Kind;
        public short Tag;
        public Record Primary;
        public ExtendedRecord Subrecord;

        /// <summary>
        /// A negative offset (the -1 that FindFileOffset returns when nothing matches) skips
        /// loading, so Header, Primary and the other fields stay at their default values.
        /// </summary>
        public StyleDefinition(n86FE properties, SeekableSource source)
        {
            int n = FindFileOffset(properties);
            if (n >= 0)
            {
                this.Load(source, n);
            }
        }

        /// <summary>
        /// Seeks to offset and reads a 32-bit total size num. A size of zero or less leaves the
        /// object unloaded. Otherwise it reads a 2-byte value it does not keep, then a four-short
        /// header.
        /// </summary>
        private void Load(SeekableSource source, int offset)
        {
            source.Seek((long) offset, SeekOrigin.Begin);
            ArchiveReader reader = new ArchiveReader(source);
            int num = reader.ReadInt32();
            if (num > 0)
            {
                // This value is read only to advance past it; skipping the read would shift every
                // later field by two bytes.
                reader.ReadUInt16();
                this.Header = new StyleHeader();
                this.Header.Size = reader.ReadInt16();
                this.Header.Rank = reader.ReadInt16();
                this.Header.Count = reader.ReadInt16();
                this.Header.Extra = reader.ReadInt16();
                // The rest of the record is read only when Header.Size is above 0x62. For smaller
                // sizes, Header is the only field filled.
                if (this.Header.Size > 0x62)
                {
                    this.Reserved = reader.ReadBytes(14);
                    this.BaseStyle = reader.ReadInt16();
                    this.NextStyle = reader.ReadInt16();
                    this.LinkStyle = reader.ReadUInt16();
                    this.Flags = reader.ReadUInt16();
                    this.Identifier = reader.ReadInt16();
                    this.LinkedIdentifier = reader.ReadInt16();
                    this.Priority = reader.ReadInt16();
                    this.Ranking = reader.ReadInt16();
                    // Another unkept short between Ranking and StartOffset. It has to be consumed
                    // so that the four 4-byte offsets line up.
                    reader.ReadInt16();
                    this.StartOffset = new FileOffset(reader.ReadBytes(4));
                    this.EndOffset = new FileOffset(reader.ReadBytes(4));
                    this.ParagraphOffset = new FileOffset(reader.ReadBytes(4));
                    this.CharacterOffset = new FileOffset(reader.ReadBytes(4));
                    this.Weight = reader.ReadInt16();
                    this.Kind = reader.ReadInt16();
                    this.Tag = reader.ReadInt16();
                    // The explicit cast throws InvalidCastException if ReadRecord returns a record
                    // that is not a Record.
                    this.Primary = (Record) RecordReader.ReadRecord(reader, 0);
                    long position = reader.BaseStream.Position;
                    // A second record is read only while the stream is still inside offset + num.
                    // For example, with offset 1000 and num 200, it is read only if the position
                    // after Primary is below 1200.
                    if (position < ((long) (offset + num)))
                    {
                        RecordReader next = RecordReader.ReadRecord(reader, 0);
                        // The exact type comparison keeps only a record whose runtime type is
                        // ExtendedRecord itself; subclasses and other record types are read but
                        // thrown away.
                        if (next.GetType() == typeof(ExtendedRecord))
                        {
                            this.Subrecord = (ExtendedRecord) next;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans all items and takes the first four operand bytes of any item coded n8BA2 or n8C21
        /// as a 32-bit offset. The last match wins, and -1 is returned when there is none.
        /// </summary>
        public static int FindFileOffset(n86FE properties)
        {
            int num = -1;
            using (IEnumerator<PropertyItem> enumerator = properties.Items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PropertyItem current = enumerator.Current;
                    switch (current.Code)
                    {
                        case PropertyItem.PropertyCode.n8BA2:
                            num = BitConverter.ToInt32(current.Operand, 0);
                            break;

                        case PropertyItem.PropertyCode.n8C21:
                            num = BitConverter.ToInt32(current.Operand, 0);
                            break;
                    }
                }
            }
            return num;
        }

        public virtual void Convert<T>(T visitor)
        {
            ((IVisitor<StyleDefinition>)(object)visitor).Visit(this);
        }

        public enum StyleType
        {
            Paragraph = 0,
            Character = 1,
            Table = 2
        }

        public struct StyleHeader
        {
            public short Size;
            public short Rank;
            public short Count;
            public short Extra;
        }
    }

    /// <summary>
    /// Decodes an 8-byte piece record. Only bytes 2–5 are used, as a 32-bit file position with a
    /// flag bit. StartCp and EndCp are not set here; PieceTable assigns them after construction.
    /// </summary>
    internal class PieceDescriptor
    {
        public uint FileCharPosition;
        public Encoding TextEncoding;
        public int StartCp;
        public int EndCp;

        public PieceDescriptor(byte[] data)
        {
            if (data.Length == 8)
            {
                uint num = BitConverter.ToUInt32(data, 2);
                // Bit 0x40000000 selects single-byte text. The mask on the next line clears only
                // that bit, so the remaining value is the position.
                bool compressed = Utils.IsBitSet((int) num, 0x40000000);
                num &= 0xBFFFFFFF;
                // For single-byte text the stored value is halved. For example, a raw 0x40000800
                // becomes 0x800 after masking and gives FileCharPosition 0x400. Without the flag
                // the value is used as is, with UTF-16 text.
                if (compressed)
                {
                    this.TextEncoding = Encoding.GetEncoding(0x4e4);
                    this.FileCharPosition = num / 2;
                }
                else
                {
                    this.TextEncoding = Encoding.Unicode;
                    this.FileCharPosition = num;
                }
            }
            else
            {
                throw new ParseException("Cannot parse the struct PCD, the length of the struct doesn't match");
            }
        }
    }

    /// <summary>
    /// Holds the pieces of the text stream, plus two maps between character positions (CPs) and
    /// byte positions built from those pieces.
    /// </summary>
    internal class PieceTable
    {
        public List<PieceDescriptor> Pieces;
        public Dictionary<int, int> CpToPosition;
        public Dictionary<int, int> PositionToCp;

        /// <summary>
        /// Reads header.n88AB bytes at position header.n88AA and walks them as tagged blocks. A
        /// type 1 block has a 16-bit length and is skipped; the first type 2 block is the piece
        /// table and ends the walk. Any other tag, a bad length or any exception also ends the walk
        /// and keeps what was parsed.
        /// </summary>
        public PieceTable(ArchiveHeader header, SeekableSource source)
        {
            byte[] buffer = new byte[header.n88AB];
            source.Read(buffer, 0, (int) header.n88AB, (int) header.n88AA);
            this.Pieces = new List<PieceDescriptor>();
            this.CpToPosition = new Dictionary<int, int>();
            this.PositionToCp = new Dictionary<int, int>();
            int ofs = 0;
            bool flag = true;
            while (flag)
            {
                try
                {
                    byte num2 = buffer[ofs];
                    if (num2 == 2)
                    {
                        int n = BitConverter.ToInt32(buffer, ofs + 1);
                        // The 32-bit length must fit in what follows the 1-byte tag and 4-byte
                        // length; otherwise the walk stops with no pieces added.
                        if ((n < 0) || (n > (buffer.Length - (ofs + 5))))
                        {
                            flag = false;
                            continue;
                        }
                        byte[] destinationArray = new byte[n];
                        Array.Copy(buffer, ofs + 5, destinationArray, 0, destinationArray.Length);
                        // The block holds count + 1 four-byte CPs followed by count eight-byte
                        // descriptors, so n = 12 × count + 4. For example, n = 28 gives 2 pieces,
                        // with CPs at bytes 0, 4 and 8 and descriptors at 12 and 20.
                        int num4 = (n - 4) / 12;
                        int lastCp = 0;
                        for (int i = 0; i < num4; i++)
                        {
                            int index = i * 4;
                            int num5 = BitConverter.ToInt32(destinationArray, index);
                            int num7 = (i + 1) * 4;
                            int num8 = BitConverter.ToInt32(destinationArray, num7);
                            // Parsing stops at the first negative start, a reversed pair, or a
                            // start below the previous end. Pieces already added stay in the
                            // table.
                            if ((num5 < 0) || (num8 < num5) || (num5 < lastCp))
                            {
                                break;
                            }
                            lastCp = num8;
                            int srcIndex = ((num4 + 1) * 4) + (i * 8);
                            byte[] entry = new byte[8];
                            Array.Copy(destinationArray, srcIndex, entry, 0, 8);
                            PieceDescriptor item = new PieceDescriptor(entry) {
                                StartCp = num5,
                                EndCp = num8
                            };
                            this.Pieces.Add(item);
                            int position = (int) item.FileCharPosition;
                            // Each CP advances the byte position by 2 for UTF-16 pieces and by 1
                            // otherwise. When maps collide, the first mapping wins, because
                            // existing keys are never overwritten.
                            int num11 = 1;
                            if (item.TextEncoding.Equals(Encoding.Unicode))
                            {
                                num11 = 2;
                            }
                            for (int j = item.StartCp; j < item.EndCp; j++)
                            {
                                if (!this.CpToPosition.ContainsKey(j))
                                {
                                    this.CpToPosition.Add(j, position);
                                }
                                if (!this.PositionToCp.ContainsKey(position))
                                {
                                    this.PositionToCp.Add(position, j);
                                }
                                position += num11;
                            }
                        }
                        // Adds a final entry mapping CP = number of mapped CPs to header.n8865, so
                        // the end of the text has a position. Dictionary.Add throws if either key
                        // already exists, and the catch then ends the walk.
                        int key = this.CpToPosition.Count;
                        this.CpToPosition.Add(key, (int) header.n8865);
                        this.PositionToCp.Add((int) header.n8865, key);
                        flag = false;
                    }
                    else if (num2 == 1)
                    {
                        short num12 = BitConverter.ToInt16(buffer, ofs + 1);
                        if (num12 < 0)
                        {
                            flag = false;
                        }
                        else
                        {
                            // Advances past the 1-byte tag, the 2-byte length and the payload. For
                            // example, at ofs 0 with a length of 10, the next block starts at 13.
                            ofs = (ofs + 1) + 2 + num12;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as reading past the buffer end inside BitConverter or
                    // Array.Copy, ends the walk quietly rather than failing construction.
                    flag = false;
                }
            }
        }

        /// <summary>
        /// Reads each piece in table order and appends its decoded characters. The byte count is
        /// the CP span times 2 for UTF-16, or times 1 otherwise. For example, CPs 10–15 in a UTF-16
        /// piece at 0x400 read 10 bytes from 0x400 and yield 5 characters.
        /// </summary>
        public List<char> ReadText(SeekableSource source)
        {
            List<char> list = new List<char>();
            foreach (PieceDescriptor item in this.Pieces)
            {
                int num = item.EndCp - item.StartCp;
                if (item.TextEncoding.Equals(Encoding.Unicode))
                {
                    num *= 2;
                }
                num = (int) (num + item.FileCharPosition);
                // Adding FileCharPosition and then subtracting it again leaves count equal to the
                // piece's byte length.
                int count = num - (int) item.FileCharPosition;
                byte[] bytes = new byte[count];
                source.Read(bytes, 0, count, (int) item.FileCharPosition);
                foreach (char ch in item.TextEncoding.GetString(bytes).ToCharArray())
                {
                    list.Add(ch);
                }
            }
            return list;
        }

        /// <summary>
        /// Here start and end are byte positions in the source, not CPs. Each piece's byte end
        /// (num2) is computed as in ReadText, and pieces ending before start are skipped. The
        /// branches read the overlap between the range and each piece, and stop after the piece
        /// that contains end.
        /// </summary>
        public List<char> GetChars(int start, int end, SeekableSource source)
        {
            List<char> list = new List<char>();
            for (int i = 0; i < this.Pieces.Count; i++)
            {
                PieceDescriptor item = this.Pieces[i];
                int num2 = item.EndCp - item.StartCp;
                if (item.TextEncoding.Equals(Encoding.Unicode))
                {
                    num2 *= 2;
                }
                num2 = (int) (num2 + item.FileCharPosition);
                if (num2 >= start)
                {
                    // The range starts inside this piece and runs past it, so only the bytes from
                    // start to the piece end are read. For example, with a piece spanning 100–200,
                    // start 150 and end 300, 50 bytes are read from 150.
                    if ((start >= item.FileCharPosition) && (end > num2))
                    {
                        int num3 = num2 - start;
                        byte[] buffer = new byte[num3];
                        source.Read(buffer, 0, num3, (long) start);
                        foreach (char ch in item.TextEncoding.GetString(buffer).ToCharArray())
                        {
                            list.Add(ch);
                        }
                    }
                    else if ((start <= item.FileCharPosition) && (end >= num2))
                    {
                        int num5 = num2 - ((int) item.FileCharPosition);
                        byte[] bytes = new byte[num5];
                        source.Read(bytes, 0, num5, (int) item.FileCharPosition);
                        foreach (char ch2 in item.TextEncoding.GetString(bytes).ToCharArray())
                        {
                            list.Add(ch2);
                        }
                    }
                    else
                    {
                        // The range began in an earlier piece and ends inside this one. Bytes from
                        // the piece start to end are read, and the loop stops.
                        if ((start < item.FileCharPosition) && ((end >= item.FileCharPosition) && (end <= num2)))
                        {
                            int num5 = end - ((int) item.FileCharPosition);
                            byte[] bytes = new byte[num5];
                            source.Read(bytes, 0, num5, (int) item.FileCharPosition);
                            foreach (char ch3 in item.TextEncoding.GetString(bytes).ToCharArray())
                            {
                                list.Add(ch3);
                            }
                            break;
                        }
                        // The whole range lies inside this piece. The list is replaced, not
                        // appended to, with the decoded slice, and the loop stops.
                        if ((start >= item.FileCharPosition) && (end <= num2))
                        {
                            int num5 = end - start;
                            byte[] bytes = new byte[num5];
                            source.Read(bytes, 0, num5, (long) start);
                            list = new List<char>(item.TextEncoding.GetString(bytes).ToCharArray());
                            break;
                        }
                        // The range ends before this piece, so no later piece can overlap and the
                        // loop stops.
                        if (end < item.FileCharPosition)
                        {
                            break;
                        }
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Reads a table of count + 1 ascending 32-bit positions followed by count fixed-size elements.
    /// </summary>
    internal class PlexTable
    {
        protected const int EntrySize = 4;
        public List<int> Positions;
        public List<EntryBase> Elements;

        /// <summary>
        /// The count comes from length = 4 × (count + 1) + elementSize × count. For example, length
        /// 40 and elementSize 8 give count 3: 16 bytes of positions and 24 of elements. With
        /// elementSize 0 or less, only positions are read and Elements stays null.
        /// </summary>
        public PlexTable(Type elementType, int elementSize, SeekableSource source, uint offset, uint length)
        {
            source.Seek((long) offset, SeekOrigin.Begin);
            ArchiveReader reader = new ArchiveReader(source);
            int num = 0;
            if (elementSize > 0)
            {
                num = ((int) (length - 4)) / (elementSize + 4);
            }
            else
            {
                num = ((int) (length - 4)) / 4;
            }
            this.Positions = new List<int>();
            for (int i = 0; i < (num + 1); i++)
            {
                this.Positions.Add(reader.ReadInt32());
            }
            if ((elementType != null) && (elementSize > 0))
            {
                this.Elements = new List<EntryBase>();
                for (int j = 0; j < num; j++)
                {
                    // Each element is built through a public (ArchiveReader, int) constructor of
                    // elementType, which must derive from EntryBase. Every constructor consumes
                    // its bytes from the shared reader in turn, so elements must be built in
                    // order.
                    EntryBase item = (EntryBase) elementType.GetConstructor(new Type[] { typeof(ArchiveReader), typeof(int) }).Invoke(new object[] { reader, elementSize });
                    this.Elements.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the element at the index of the first position equal to position. It returns
        /// null when there is no match or when the match is the final position, which has no
        /// element. Elements must have been built, or a match throws.
        /// </summary>
        public EntryBase FindElement(int position)
        {
            int num = -1;
            for (int i = 0; i < this.Positions.Count; i++)
            {
                if (this.Positions[i] == position)
                {
                    num = i;
                    break;
                }
            }
            if ((num >= 0) && (num < this.Elements.Count))
            {
                return this.Elements[num];
            }
            return null;
        }
    }

    /// <summary>
    /// Element that reads exactly RecordSize bytes: a short, an int, a short and an int, in that
    /// order.
    /// </summary>
    internal class FormattedElement : EntryBase
    {
        private const int RecordSize = 12;
        public short Index;
        public short Flags;
        public int Offset;
        public int Value;

        public FormattedElement(ArchiveReader reader, int size) : base(reader, size)
        {
            // The read order differs from the field declaration order (Value comes before Flags),
            // so reordering these lines would put the wrong bytes in each field.
            this.Index = this.Reader.ReadInt16();
            this.Value = this.Reader.ReadInt32();
            this.Flags = this.Reader.ReadInt16();
            this.Offset = this.Reader.ReadInt32();
        }
    }

    /// <summary>
    /// Adds nothing to PropertyList except routing visitors to IVisitor&lt;PropertyBlock&gt;.
    /// </summary>
    internal class PropertyBlock : PropertyList
    {
        public PropertyBlock(byte[] data) : base(data)
        {
        }

        public override void Convert<T>(T visitor)
        {
            ((IVisitor<PropertyBlock>)(object)visitor).Visit(this);
        }
    }

    /// <summary>
    /// Shading record in one of two encodings, chosen by byte length. In each encoding, the values
    /// it does not carry keep their defaults.
    /// </summary>
    internal class ShadingDescriptor : VisitableNode
    {
        public uint ForegroundColor;
        public ColorIndexes.n866A ForegroundIndex;
        public uint BackgroundColor;
        public ColorIndexes.n866A BackgroundIndex;
        public ShadingPattern Pattern;

        public ShadingDescriptor()
        {
            this.Reset();
        }

        /// <summary>
        /// In the 10-byte form, each color is built from three bytes in reversed order (2, 1, 0 and
        /// 6, 5, 4), passed as a BitArray to Utils.n85F9. Bytes 3 and 7 are not read, and the
        /// pattern is the ushort at byte 8. Any length other than 10 or 2 throws.
        /// </summary>
        public ShadingDescriptor(byte[] data)
        {
            if (data.Length == 10)
            {
                this.ForegroundColor = Utils.n85F9(new BitArray(new byte[] { data[2], data[1], data[0] }));
                this.BackgroundColor = Utils.n85F9(new BitArray(new byte[] { data[6], data[5], data[4] }));
                this.Pattern = (ShadingPattern) BitConverter.ToUInt16(data, 8);
            }
            else if (data.Length == 2)
            {
                // The 2-byte form packs three fields: bits 0–4 hold the foreground index, bits 5–9
                // the background index, and bits 10 and up the pattern. For example, 0x0421 gives
                // indexes 1 and 1 and pattern 1 (Solid). Because num is a short, a set top bit
                // gives a negative pattern value.
                short num = BitConverter.ToInt16(data, 0);
                this.ForegroundIndex = (ColorIndexes.n866A) (num & 0x1F);
                this.BackgroundIndex = (ColorIndexes.n866A) ((num >> 5) & 0x1F);
                this.Pattern = (ShadingPattern) (num >> 10);
            }
            else
            {
                throw new ParseException("SHD");
            }
        }

        /// <summary>
        /// Used only by the parameterless constructor: both colors become 0, both indexes n541E,
        /// and the pattern Clear.
        /// </summary>
        private void Reset()
        {
            this.BackgroundColor = 0;
            this.ForegroundColor = 0;
            this.BackgroundIndex = ColorIndexes.n866A.n541E;
            this.ForegroundIndex = ColorIndexes.n866A.n541E;
            this.Pattern = ShadingPattern.Clear;
        }

        public void Convert<T>(T visitor)
        {
            ((IVisitor<ShadingDescriptor>)(object)visitor).Visit(this);
        }

        /// <summary>
        /// The values run without gaps from 0 to 25 and then from 35 to 62; 26 to 34 have no name,
        /// so casts of those raw values produce unnamed enum values.
        /// </summary>
        public enum ShadingPattern
        {
            Clear = 0,
            Solid = 1,
            Percent5 = 2,
            Percent10 = 3,
            Percent20 = 4,
            Percent25 = 5,
            Percent30 = 6,
            Percent40 = 7,
            Percent50 = 8,
            Percent60 = 9,
            Percent70 = 10,
            Percent75 = 11,
            Percent80 = 12,
            Percent90 = 13,
            DarkHorizontal = 14,
            DarkVertical = 15,
            DarkForwardDiagonal = 0x10,
            DarkBackwardDiagonal = 0x11,
            DarkCross = 0x12,
            DarkDiagonalCross = 0x13,
            Horizontal = 20,
            Vertical = 21,
            ForwardDiagonal = 22,
            BackwardDiagonal = 0x17,
            Cross = 0x18,
            DiagonalCross = 0x19,
            Pattern35 = 0x23,
            Pattern36 = 0x24,
            Pattern37 = 0x25,
            Pattern38 = 0x26,
            Pattern39 = 0x27,
            Pattern40 = 40,
            Pattern41 = 0x29,
            Pattern42 = 0x2a,
            Pattern43 = 0x2b,
            Pattern44 = 0x2c,
            Pattern45 = 0x2d,
            Pattern46 = 0x2e,
            Pattern47 = 0x2f,
            Pattern48 = 0x30,
            Pattern49 = 0x31,
            Pattern50 = 50,
            Pattern51 = 0x33,
            Pattern52 = 0x34,
            Pattern53 = 0x35,
            Pattern54 = 0x36,
            Pattern55 = 0x37,
            Pattern56 = 0x38,
            Pattern57 = 0x39,
            Pattern58 = 0x3a,
            Pattern59 = 0x3b,
            Pattern60 = 60,
            Pattern61 = 0x3d,
            Pattern62 = 0x3e
        }
    }
}
