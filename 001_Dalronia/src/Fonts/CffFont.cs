/*
 * Reads and writes Compact Font Format (CFF) data: a four-byte header, the Name, Top DICT, String
 * and Global Subr INDEXes, and the per-font blocks that Top DICT offsets point to (charset,
 * encoding, CharStrings, Private dictionaries with local Subrs, FDArray and FDSelect). Loading
 * turns the bytes into ArrayValue and DictionaryValue trees and replaces each offset operand with
 * the data it points to, held as SubStream2 views or parsed dictionaries. Save reverses this. It
 * first computes where every block will land, then writes each offset entry with fixed-width
 * integers so that sizes are known before values. ReadIndex, ReadDictionary and ReadNumber pair
 * with WriteIndex, WriteDictionary and WriteOperand as the low-level codecs, and every read goes
 * through the one seekable fontStream, whose position each helper moves.
 */
namespace Dalronia.Fonts
{
    using System;
    using System.Collections;
    using System.IO;

    internal class CffFont
    {
        /// <summary>
        /// Four header values held as IntegerValue; Load fills them from the first four bytes and
        /// Save writes each back as a single byte.
        /// </summary>
        private ArrayValue header;
        /// <summary>
        /// Name INDEX entries as returned by ReadIndex, one sub-stream per font name; Count reports
        /// their number.
        /// </summary>
        private ArrayValue names;
        /// <summary>
        /// After loading, one DictionaryValue per font whose offset operands have been replaced by
        /// the data they locate; Save casts every element to DictionaryValue and branches on which
        /// keys are present.
        /// </summary>
        private ArrayValue topDicts;
        private ArrayValue strings;
        private ArrayValue globalSubrs;
        /// <summary>
        /// The single source for all reads; helpers seek to absolute offsets and leave the position
        /// wherever they stop, so no code may rely on it being kept across calls.
        /// </summary>
        private Stream fontStream;

        /// <summary>
        /// Builds an empty font to be filled through the properties and written by Save; fontStream
        /// stays null, so GetStream returns null and GetGlyphStream cannot be used.
        /// </summary>
        public CffFont()
        {
            this.header = new ArrayValue();
            this.header.Add(new IntegerValue(1L));
            this.header.Add(new IntegerValue(0L));
            this.header.Add(new IntegerValue(4L));
            this.header.Add(new IntegerValue(2L));
            this.names = new ArrayValue();
            this.topDicts = new ArrayValue();
            this.strings = new ArrayValue();
            this.globalSubrs = new ArrayValue();
        }

        /// <summary>
        /// Opens the file read-only, allows other readers, keeps the handle as fontStream and
        /// parses it at once.
        /// </summary>
        public CffFont(string path)
        {
            this.fontStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            this.Load();
        }

        /// <summary>
        /// The stream must be seekable, because Load and every helper seek to absolute offsets;
        /// parsing starts at position 0 whatever the stream's current position.
        /// </summary>
        public CffFont(Stream stream)
        {
            this.fontStream = stream;
            this.Load();
        }

        /// <summary>
        /// Parses like Load but leaves glyph data unresolved: only the glyph count is read from the
        /// CharStrings INDEX and the CharStrings offset operand stays in place for GetGlyphStream,
        /// Encoding and Charset entries are removed, and FDArray, FDSelect, Private and Subrs are
        /// resolved with the same steps Load uses.
        /// </summary>
        public CffFont(Stream stream, bool rawCharStrings)
        {
            int index;
            int stringsOffset;
            this.fontStream = stream;
            byte[] buffer = new byte[4];
            this.fontStream.Seek(0L, System.IO.SeekOrigin.Begin);
            this.fontStream.Read(buffer, 0, 4);
            this.header = new ArrayValue();
            for (index = 0; index < 4; index++)
            {
                this.header.Add(new IntegerValue((byte) buffer[index]));
            }
            // The Name INDEX always starts right after the four header bytes, and ReadIndex leaves
            // the stream just past it, so Position is where the Top DICT INDEX begins.
            this.names = this.ReadIndex(this.fontStream, (long) 4L);
            stringsOffset = (int) this.fontStream.Position;
            // stringsOffset first marks the Top DICT INDEX and then the String INDEX that follows
            // it directly; it must be captured now, because the per-dict parsing below moves the
            // stream.
            this.topDicts = this.ReadIndex(this.fontStream, stringsOffset);
            stringsOffset = (int) this.fontStream.Position;
            // Each raw Top DICT sub-stream is parsed and swapped in place; inserting at index and
            // then removing the shifted original keeps both order and count unchanged.
            for (index = 0; index < this.topDicts.Count; index++)
            {
                CffValue element = (CffValue) this.topDicts[index];
                this.topDicts.Insert(index, this.ReadDictionary((SubStream2) element));
                this.topDicts.RemoveAt(index + 1);
            }
            for (index = 0; index < this.topDicts.Count; index++)
            {
                DictionaryValue topDict = (DictionaryValue) this.topDicts[index];
                int glyphCount = 0;
                CffValue value = topDict[PostScriptKeywords.CharStrings];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    // The first CharStrings operand is the INDEX offset, and its leading two bytes
                    // give glyphCount, e.g. 0x01 0x2c gives 300; the FDSelect sizing below depends
                    // on this value.
                    this.fontStream.Seek((long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, System.IO.SeekOrigin.Begin);
                    this.fontStream.Read(buffer, 0, 2);
                    glyphCount = this.ToInt(buffer, 2);
                }
                value = topDict[PostScriptKeywords.EncodingKey];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    // Encoding and Charset are removed instead of resolved, so a font read this
                    // way carries neither entry and Save writes neither.
                    topDict.Remove(PostScriptKeywords.EncodingKey);
                }
                value = topDict[PostScriptKeywords.Charset];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    topDict.Remove(PostScriptKeywords.Charset);
                }
                value = topDict[PostScriptKeywords.FDArray];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    // The FDArray operand locates an INDEX of Font DICTs; each is parsed in place,
                    // and its Private entry is replaced by the parsed private dictionary.
                    ArrayValue fdArray = this.ReadIndex(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt);
                    for (int j = 0; j < fdArray.Count; j++)
                    {
                        DictionaryValue fontDict = this.ReadDictionary((SubStream2) fdArray[j]);
                        CffValue privateValue = fontDict[PostScriptKeywords.PrivateKey];
                        if ((privateValue != null) && (privateValue.Type == CffValueType.Array))
                        {
                            int privateSize;
                            int privateOffset;
                            // Private operands come as size then offset, so index 1 is the offset
                            // and index 0 the size; operands [40, 1200] mean a 40-byte dictionary
                            // at byte 1200.
                            privateOffset = ((NumericBase) ((ArrayValue) privateValue)[1]).AsInt;
                            privateSize = ((NumericBase) ((ArrayValue) privateValue)[0]).AsInt;
                            this.fontStream.Seek((long) privateOffset, System.IO.SeekOrigin.Begin);
                            // The sub-stream limits ReadDictionary to this dictionary's bytes,
                            // because ReadDictionary reads from position 0 to the stream's Length.
                            System.IO.Stream inStream = new SubStream2(this.fontStream, (long) privateOffset, (long) privateSize);
                            DictionaryValue privateDict = this.ReadDictionary(inStream);
                            CffValue subrs = privateDict[PostScriptKeywords.Subrs];
                            if (subrs != null)
                            {
                                // The Subrs operand is relative to the start of the private
                                // dictionary, so a dictionary at 1200 with Subrs 40 has its local
                                // subroutine INDEX read at 1240.
                                privateDict[PostScriptKeywords.Subrs] = this.ReadIndex(this.fontStream, privateOffset + ((NumericBase) ((ArrayValue) subrs)[0]).AsInt);
                            }
                            fontDict[PostScriptKeywords.PrivateKey] = privateDict;
                        }
                        fdArray.Insert(j, fontDict);
                        fdArray.RemoveAt(j + 1);
                    }
                    topDict[PostScriptKeywords.FDArray] = fdArray;
                }
                value = topDict[PostScriptKeywords.FDSelect];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    this.fontStream.Seek((long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, System.IO.SeekOrigin.Begin);
                    this.fontStream.Read(buffer, 0, 1);
                    // FDSelect is kept as raw bytes whose length depends on the format byte just
                    // read: format 0 is that byte plus one byte per glyph, so 300 glyphs give 301
                    // bytes.
                    if (buffer[0] == 0)
                    {
                        topDict[PostScriptKeywords.FDSelect] = new SubStream2(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, (long) (glyphCount + 1));
                    }
                    else
                    {
                        // Other formats read a 2-byte range count next; the length is 3 bytes per
                        // range plus 5 for the format byte, the two count bytes and two further
                        // bytes, so 4 ranges give 17 bytes.
                        this.fontStream.Read(buffer, 0, 2);
                        topDict[PostScriptKeywords.FDSelect] = new SubStream2(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, (long) ((5 + (3 * this.ToInt(buffer, 2)))));
                    }
                }
                value = topDict[PostScriptKeywords.PrivateKey];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    int privateSize;
                    int privateOffset;
                    privateOffset = ((NumericBase) ((ArrayValue) value)[1]).AsInt;
                    privateSize = ((NumericBase) ((ArrayValue) value)[0]).AsInt;
                    this.fontStream.Seek((long) privateOffset, System.IO.SeekOrigin.Begin);
                    System.IO.Stream privateStream = new SubStream2(this.fontStream, (long) privateOffset, (long) privateSize);
                    DictionaryValue privateDict = this.ReadDictionary(privateStream);
                    CffValue subrs = privateDict[PostScriptKeywords.Subrs];
                    if (subrs != null)
                    {
                        privateDict[PostScriptKeywords.Subrs] = this.ReadIndex(this.fontStream, privateOffset + ((NumericBase) ((ArrayValue) subrs)[0]).AsInt);
                    }
                    topDict[PostScriptKeywords.PrivateKey] = privateDict;
                }
            }
            // Seeking back is needed because the dictionary parsing left the stream elsewhere; the
            // Global Subr INDEX is then read from wherever the String INDEX ends.
            this.fontStream.Seek((long) stringsOffset, System.IO.SeekOrigin.Begin);
            this.strings = this.ReadIndex(this.fontStream, stringsOffset);
            this.globalSubrs = this.ReadIndex(this.fontStream, (int) this.fontStream.Position);
        }

        /// <summary>
        /// Returns a view over one glyph's charstring bytes, read directly from the CharStrings
        /// INDEX in fontStream on each call. The top dict's CharStrings entry must still hold its
        /// offset operand, as the two-argument stream constructor leaves it; after Load that entry
        /// holds glyph sub-streams and the cast chain yields null. Only offSize is checked, so
        /// glyphIndex must be below the INDEX count.
        /// </summary>
        public Stream GetGlyphStream(int fontIndex, int glyphIndex)
        {
            int indexOffset = (((this.topDicts[fontIndex] as DictionaryValue)[PostScriptKeywords.CharStrings] as ArrayValue)[0] as NumericBase).AsInt;
            this.fontStream.Seek((long) indexOffset, SeekOrigin.Begin);
            byte[] buffer = new byte[8];
            // Reads the INDEX head: the 2-byte big-endian count, then the offSize byte.
            this.fontStream.Read(buffer, 0, 3);
            ushort count = (ushort) ((buffer[0] << 8) | buffer[1]);
            byte offSize = buffer[2];
            if (offSize > 4)
            {
                throw new InvalidDataException("Invalid offset size in CFF INDEX.");
            }
            // The offsets for glyphIndex and glyphIndex + 1 are adjacent, so one read of 2 *
            // offSize bytes, at most 8 and within the buffer, fetches both.
            this.fontStream.Seek((long) (indexOffset + 3 + (glyphIndex * offSize)), SeekOrigin.Begin);
            this.fontStream.Read(buffer, 0, 2 * offSize);
            int start = 0;
            for (int i = 0; i < offSize; i++)
            {
                start *= 0x100;
                start += buffer[i];
            }
            int end = 0;
            for (int j = 0; j < offSize; j++)
            {
                end *= 0x100;
                end += buffer[j + offSize];
            }
            // Offsets are 1-based and counted from the byte before the data, which starts at
            // indexOffset + 3 + (count + 1) * offSize; folding the -1 into the 3 gives the + 2
            // here. With indexOffset 500, count 2, offSize 1 and start 4, the glyph begins at 500
            // + 2 + 3 + 4 = 509.
            return new Dalronia.Core.SubStream(this.fontStream, (long) ((indexOffset + 2) + ((long) ((count + 1) * offSize)) + start), (long) (end - start));
        }

        public ArrayValue Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
            }
        }

        public ArrayValue Names
        {
            get
            {
                return this.names;
            }
            set
            {
                this.names = value;
            }
        }

        /// <summary>
        /// Save casts each element to DictionaryValue, so anything assigned here must hold only
        /// dictionaries.
        /// </summary>
        public ArrayValue TopDicts
        {
            get
            {
                return this.topDicts;
            }
            set
            {
                this.topDicts = value;
            }
        }

        /// <summary>
        /// Save writes these as an INDEX through WriteIndex, so each element must be usable as a
        /// Stream there.
        /// </summary>
        public ArrayValue Strings
        {
            get
            {
                return this.strings;
            }
            set
            {
                this.strings = value;
            }
        }

        // Other name of Strings: the font's own strings, after the standard ones.
        public ArrayValue CustomStrings
        {
            get { return Strings; }
            set { Strings = value; }
        }

        /// <summary>
        /// Written through WriteIndex like Strings, so the same element rule applies.
        /// </summary>
        public ArrayValue GlobalSubrs
        {
            get
            {
                return this.globalSubrs;
            }
            set
            {
                this.globalSubrs = value;
            }
        }

        /// <summary>
        /// Lays out the output in this order: header bytes, Name INDEX, Top DICT INDEX, String
        /// INDEX, Global Subr INDEX, then one data area holding, for each top dict in turn, its
        /// Charset, Encoding, CharStrings, Private (with Subrs), FDSelect and FDArray (with private
        /// dictionaries). Offsets come from output.Position, so they count from the start of
        /// output, which must be where the font begins. The three loops over topDicts must agree on
        /// per-key entry sizes and key order, or offsets point at the wrong bytes.
        /// </summary>
        public void Save(Stream output)
        {
            MemoryStream itemStream;
            MemoryStream dataStream;
            Dalronia.Core.StreamBuffer buffered;
            byte[] buffer = new byte[4];
            // Each header value is cast to a byte and written on its own.
            for (int i = 0; i < 4; i++)
            {
                buffer[0] = (byte) ((NumericBase) this.header[i]).AsInt;
                output.Write(buffer, 0, 1);
            }
            this.WriteIndex(output, this.names);
            // The String and Global Subr INDEXes are encoded now only so their lengths can enter
            // the address calculation; they are copied to output after the Top DICT data.
            Stream stringsStream = new MemoryStream();
            Stream globalSubrsStream = new MemoryStream();
            this.WriteIndex(stringsStream, this.strings);
            this.WriteIndex(globalSubrsStream, this.globalSubrs);
            ArrayList dictStreams = new ArrayList();
            long dictCount = this.topDicts.Count;
            long operatorsLength = 0L;
            // position starts where the Top DICT INDEX will begin and is advanced past everything
            // that comes before the data area.
            long position = output.Position;
            for (int j = 0; j < dictCount; j++)
            {
                itemStream = new MemoryStream();
                DictionaryValue topDict = (DictionaryValue) this.topDicts[j];
                this.WriteDictionary(itemStream, topDict);
                dictStreams.Add(itemStream);
                position += itemStream.Position;
                // These are the fixed entry sizes used when writing below: a 0x1d prefix, 4 offset
                // bytes and one operator byte make 6; Private adds a 0x1c-prefixed 2-byte size for
                // 9; FDSelect and FDArray use a two-byte operator for 7.
                if (topDict[PostScriptKeywords.Charset] != null)
                {
                    operatorsLength += 6L;
                }
                if (topDict[PostScriptKeywords.EncodingKey] != null)
                {
                    operatorsLength += 6L;
                }
                if (topDict[PostScriptKeywords.CharStrings] != null)
                {
                    operatorsLength += 6L;
                }
                if (topDict[PostScriptKeywords.PrivateKey] != null)
                {
                    operatorsLength += 9L;
                }
                if (topDict[PostScriptKeywords.FDSelect] != null)
                {
                    operatorsLength += 7L;
                }
                if (topDict[PostScriptKeywords.FDArray] != null)
                {
                    operatorsLength += 7L;
                }
            }
            // Adds the String and Global Subr sizes and the Top DICT INDEX head of 3 bytes plus
            // (dictCount + 1) 2-byte offsets. Example: a Name INDEX ending at 30, one 20-byte dict
            // with Charset, CharStrings and Private (21 bytes of entries), Strings 50 and Global
            // Subrs 2 gives 30 + 20 + 21 + 50 + 2 + 3 + 4 = 130, the first byte of the data area.
            position += ((operatorsLength + stringsStream.Position) + globalSubrsStream.Position) + 3L + ((dictCount + 1L) * 2L);
            // These lists work as queues, filled in writing order here and drained with
            // RemoveAt(0) in the last loop; an entry pushed out of order shifts every later offset
            // onto the wrong key.
            ArrayList dataStreams = new ArrayList();
            ArrayList offsets = new ArrayList();
            ArrayList privateSizes = new ArrayList();
            for (int j = 0; j < dictCount; j++)
            {
                DictionaryValue topDict = (DictionaryValue) this.topDicts[j];
                CffValue value = topDict[PostScriptKeywords.Charset];
                if (value != null)
                {
                    itemStream = new MemoryStream();
                    // A numeric value (Load keeps Charset as a number when its offset is 2 or
                    // less) is written back as that number with no data, so position does not
                    // advance; otherwise the stored bytes are copied and their future address is
                    // recorded.
                    if (!(value is NumericBase))
                    {
                        buffered = new Dalronia.Core.StreamBuffer((Stream) value);
                        itemStream.Write(buffered.Data, 0, (int) buffered.Length);
                    }
                    offsets.Add((value is NumericBase) ? (long) ((NumericBase) value).AsInt : position);
                    dataStreams.Add(itemStream);
                    position += itemStream.Position;
                }
                value = topDict[PostScriptKeywords.EncodingKey];
                if (value != null)
                {
                    itemStream = new MemoryStream();
                    if (!(value is NumericBase))
                    {
                        buffered = new Dalronia.Core.StreamBuffer((Stream) value);
                        itemStream.Write(buffered.Data, 0, (int) buffered.Length);
                    }
                    offsets.Add((value is NumericBase) ? (long) ((NumericBase) value).AsInt : position);
                    dataStreams.Add(itemStream);
                    position += itemStream.Position;
                }
                value = topDict[PostScriptKeywords.CharStrings];
                if (value != null)
                {
                    itemStream = new MemoryStream();
                    // CharStrings is re-encoded as an INDEX, so it must be an ArrayValue of glyph
                    // streams, as Load leaves it.
                    this.WriteIndex(itemStream, (ArrayValue) value);
                    offsets.Add(position);
                    dataStreams.Add(itemStream);
                    position += itemStream.Position;
                }
                value = topDict[PostScriptKeywords.PrivateKey];
                if (value != null)
                {
                    itemStream = new MemoryStream();
                    this.WriteDictionary(itemStream, (DictionaryValue) value);
                    long length = itemStream.Length;
                    CffValue subrs = ((DictionaryValue) value)[PostScriptKeywords.Subrs];
                    // With local Subrs, a Subrs entry is added to the dictionary bytes: 0x1c, a
                    // 2-byte value equal to the dictionary length plus these 4 bytes, then the
                    // Subrs operator byte, so the INDEX starts right after. A 40-byte dictionary
                    // gets Subrs offset 44 and a recorded size of 44.
                    if (subrs != null)
                    {
                        buffer[0] = 0x1c;
                        buffer[1] = (byte) ((length + 4L) / 0x100L);
                        buffer[2] = (byte) ((length + 4L) % 0x100L);
                        buffer[3] = 0x13;
                        itemStream.Write(buffer, 0, 4);
                        length += 4L;
                        this.WriteIndex(itemStream, (ArrayValue) subrs);
                    }
                    // The recorded size covers only the dictionary bytes, including the added
                    // Subrs entry but not the Subrs INDEX written after it in the same stream.
                    privateSizes.Add(length);
                    offsets.Add(position);
                    dataStreams.Add(itemStream);
                    position += itemStream.Position;
                }
                value = topDict[PostScriptKeywords.FDSelect];
                if (value != null)
                {
                    itemStream = new MemoryStream();
                    // FDSelect is copied from its stored bytes, so here it must be a Stream.
                    buffered = new Dalronia.Core.StreamBuffer((Stream) value);
                    itemStream.Write(buffered.Data, 0, (int) buffered.Length);
                    offsets.Add(position);
                    dataStreams.Add(itemStream);
                    position += itemStream.Position;
                }
                value = topDict[PostScriptKeywords.FDArray];
                if (value != null)
                {
                    int k;
                    ArrayValue fdArray = (ArrayValue) value;
                    long fdCount = fdArray.Count;
                    ArrayList fdStreams = new ArrayList();
                    ArrayList privateStreams = new ArrayList();
                    ArrayList fdPrivateSizes = new ArrayList();
                    long fdLength = 0L;
                    // First pass sizes the FDArray INDEX: each Font DICT body, 9 more bytes for
                    // every Private entry added later, and a head of 3 bytes plus (fdCount + 1)
                    // 2-byte offsets.
                    for (k = 0; k < fdCount; k++)
                    {
                        itemStream = new MemoryStream();
                        value = fdArray[k];
                        this.WriteDictionary(itemStream, (DictionaryValue) value);
                        fdLength += itemStream.Position;
                        fdStreams.Add(itemStream);
                        if (((DictionaryValue) value)[PostScriptKeywords.PrivateKey] != null)
                        {
                            fdLength += 9L;
                        }
                    }
                    fdLength += 3L + ((fdCount + 1L) * 2L);
                    // Second pass encodes each Font DICT's private dictionary; privateStreams and
                    // fdPrivateSizes get entries only for dicts with a Private key and are drained
                    // in that same order below.
                    for (k = 0; k < fdCount; k++)
                    {
                        DictionaryValue privateDict = (DictionaryValue) ((DictionaryValue) fdArray[k])[PostScriptKeywords.PrivateKey];
                        if (privateDict != null)
                        {
                            itemStream = new MemoryStream();
                            this.WriteDictionary(itemStream, privateDict);
                            long privateSize = itemStream.Position;
                            CffValue subrs = privateDict[PostScriptKeywords.Subrs];
                            if (subrs != null)
                            {
                                // The size is raised before writing, so both the recorded size and
                                // the Subrs offset include the 4-byte entry.
                                privateSize += 4L;
                                buffer[0] = 0x1c;
                                buffer[1] = (byte) (privateSize / 0x100L);
                                buffer[2] = (byte) (privateSize % 0x100L);
                                buffer[3] = 0x13;
                                itemStream.Write(buffer, 0, 4);
                                this.WriteIndex(itemStream, (ArrayValue) subrs);
                            }
                            privateStreams.Add(itemStream);
                            fdPrivateSizes.Add(privateSize);
                        }
                    }
                    MemoryStream privateData = new MemoryStream();
                    MemoryStream fdArrayStream = new MemoryStream();
                    // FDArray INDEX head with offSize fixed at 2, so its count and offsets must
                    // stay below 65536; offsets start at 1 as in every INDEX written here.
                    buffer[0] = (byte) (fdCount / 0x100L);
                    buffer[1] = (byte) (fdCount % 0x100L);
                    buffer[2] = 2;
                    fdArrayStream.Write(buffer, 0, 3);
                    long fdOffset = 1L;
                    int fdIndex = 0;
                    foreach (Stream fdStream in fdStreams)
                    {
                        buffer[0] = (byte) (fdOffset / 0x100L);
                        buffer[1] = (byte) (fdOffset % 0x100L);
                        fdArrayStream.Write(buffer, 0, 2);
                        fdOffset += fdStream.Position;
                        if (((DictionaryValue) fdArray[fdIndex])[PostScriptKeywords.PrivateKey] != null)
                        {
                            fdOffset += 9L;
                        }
                        fdIndex++;
                    }
                    buffer[0] = (byte) (fdOffset / 0x100L);
                    buffer[1] = (byte) (fdOffset % 0x100L);
                    fdArrayStream.Write(buffer, 0, 2);
                    // Each Font DICT body is followed by its Private entry: 0x1c and a 2-byte
                    // size, 0x1d and a 4-byte absolute offset, then the operator byte, nine bytes
                    // as counted in the first pass.
                    for (k = 0; k < fdCount; k++)
                    {
                        buffered = new Dalronia.Core.StreamBuffer((Stream) fdStreams[0]);
                        fdArrayStream.Write(buffered.Data, 0, (int) buffered.Length);
                        fdStreams.RemoveAt(0);
                        if (((DictionaryValue) fdArray[k])[PostScriptKeywords.PrivateKey] != null)
                        {
                            // Private dictionaries follow the FDArray INDEX in the order met, so
                            // each address is the INDEX end (position + fdLength) plus the private
                            // bytes already placed.
                            long privateOffset = (position + fdLength) + privateData.Position;
                            buffered = new Dalronia.Core.StreamBuffer((Stream) privateStreams[0]);
                            privateData.Write(buffered.Data, 0, (int) buffered.Length);
                            buffer[0] = 0x1c;
                            fdArrayStream.Write(buffer, 0, 1);
                            this.WriteInteger(fdArrayStream, (long) fdPrivateSizes[0], (byte) 2);
                            fdPrivateSizes.RemoveAt(0);
                            buffer[0] = 0x1d;
                            fdArrayStream.Write(buffer, 0, 1);
                            this.WriteInteger(fdArrayStream, privateOffset, (byte) 4);
                            buffer[0] = 0x12;
                            fdArrayStream.Write(buffer, 0, 1);
                            privateStreams.RemoveAt(0);
                        }
                    }
                    // The collected private dictionaries are appended after the INDEX in the same
                    // stream, so the whole FDArray block uses one entry in dataStreams and one in
                    // offsets.
                    buffered = new Dalronia.Core.StreamBuffer((Stream) privateData);
                    fdArrayStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.Add(fdArrayStream);
                    offsets.Add(position);
                    position += fdArrayStream.Position;
                }
            }
            // Top DICT INDEX head with offSize 2; the count takes two bytes, so at most 65535
            // dicts.
            buffer[0] = (byte) (dictCount / 0x100L);
            buffer[1] = (byte) (dictCount % 0x100L);
            buffer[2] = 2;
            output.Write(buffer, 0, 3);
            long dictOffset = 1L;
            int dictIndex = 0;
            // These offsets repeat the per-key sizes of the first loop; changing one loop alone
            // makes the INDEX offsets disagree with the bytes written below.
            foreach (Stream dictData in dictStreams)
            {
                DictionaryValue topDict = (DictionaryValue) this.topDicts[dictIndex];
                buffer[0] = (byte) (dictOffset / 0x100L);
                buffer[1] = (byte) (dictOffset % 0x100L);
                output.Write(buffer, 0, 2);
                dictOffset += dictData.Position;
                if (topDict[PostScriptKeywords.Charset] != null)
                {
                    dictOffset += 6L;
                }
                if (topDict[PostScriptKeywords.EncodingKey] != null)
                {
                    dictOffset += 6L;
                }
                if (topDict[PostScriptKeywords.CharStrings] != null)
                {
                    dictOffset += 6L;
                }
                if (topDict[PostScriptKeywords.PrivateKey] != null)
                {
                    dictOffset += 9L;
                }
                if (topDict[PostScriptKeywords.FDSelect] != null)
                {
                    dictOffset += 7L;
                }
                if (topDict[PostScriptKeywords.FDArray] != null)
                {
                    dictOffset += 7L;
                }
                dictIndex++;
            }
            buffer[0] = (byte) (dictOffset / 0x100L);
            buffer[1] = (byte) (dictOffset % 0x100L);
            output.Write(buffer, 0, 2);
            dataStream = new MemoryStream();
            // Each dict body is written and followed by its offset entries in fixed key order,
            // while the matching data blocks collect in dataStream, which goes out after the
            // Global Subrs.
            for (int j = 0; j < dictCount; j++)
            {
                buffered = new Dalronia.Core.StreamBuffer((Stream) dictStreams[0]);
                output.Write(buffered.Data, 0, (int) buffered.Length);
                dictStreams.RemoveAt(0);
                DictionaryValue topDict = (DictionaryValue) this.topDicts[j];
                if (topDict[PostScriptKeywords.Charset] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    // After each offset comes its key's operator byte, since DICT data puts
                    // operands before operators; every branch here writes its own.
                    buffer[0] = 15;
                    output.Write(buffer, 0, 1);
                }
                if (topDict[PostScriptKeywords.EncodingKey] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    buffer[0] = 0x10;
                    output.Write(buffer, 0, 1);
                }
                if (topDict[PostScriptKeywords.CharStrings] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    buffer[0] = 0x11;
                    output.Write(buffer, 0, 1);
                }
                if (topDict[PostScriptKeywords.PrivateKey] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1c;
                    output.Write(buffer, 0, 1);
                    // Size first and offset second, the order Load reads back as operand index 0
                    // and index 1.
                    this.WriteInteger(output, (long) privateSizes[0], (byte) 2);
                    privateSizes.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    buffer[0] = 0x12;
                    output.Write(buffer, 0, 1);
                }
                if (topDict[PostScriptKeywords.FDSelect] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    // A two-byte operator starting with 12, the form ReadOperator joins into one
                    // code.
                    buffer[0] = 12;
                    buffer[1] = 0x25;
                    output.Write(buffer, 0, 2);
                }
                if (topDict[PostScriptKeywords.FDArray] != null)
                {
                    buffered = new Dalronia.Core.StreamBuffer((Stream) dataStreams[0]);
                    dataStream.Write(buffered.Data, 0, (int) buffered.Length);
                    dataStreams.RemoveAt(0);
                    buffer[0] = 0x1d;
                    output.Write(buffer, 0, 1);
                    this.WriteInteger(output, (long) offsets[0], (byte) 4);
                    offsets.RemoveAt(0);
                    buffer[0] = 12;
                    buffer[1] = 0x24;
                    output.Write(buffer, 0, 2);
                }
            }
            // Written in the order the address calculation assumed: strings, global subrs, then
            // the data area.
            buffered = new Dalronia.Core.StreamBuffer(stringsStream);
            output.Write(buffered.Data, 0, (int) buffered.Length);
            buffered = new Dalronia.Core.StreamBuffer(globalSubrsStream);
            output.Write(buffered.Data, 0, (int) buffered.Length);
            buffered = new Dalronia.Core.StreamBuffer((Stream) dataStream);
            output.Write(buffered.Data, 0, (int) buffered.Length);
        }

        /// <summary>
        /// Number of fonts, taken from the Name INDEX size.
        /// </summary>
        public int Count
        {
            get
            {
                return this.names.Count;
            }
        }

        /// <summary>
        /// GetGlyphStream reads this stream on every call, so it must stay open and seekable while
        /// glyphs are fetched.
        /// </summary>
        public Stream GetStream()
        {
            return this.fontStream;
        }

        /// <summary>
        /// Parses the whole font from position 0: header, Name INDEX and Top DICT INDEX, then for
        /// each top dict resolves Encoding, CharStrings, Charset, FDArray, FDSelect and Private,
        /// and last the String and Global Subr INDEXes. CharStrings must come before Charset and
        /// FDSelect, because their lengths depend on glyphCount.
        /// </summary>
        private void Load()
        {
            int index;
            int stringsOffset;
            byte[] buffer = new byte[4];
            this.fontStream.Seek(0L, System.IO.SeekOrigin.Begin);
            this.fontStream.Read(buffer, 0, 4);
            this.header = new ArrayValue();
            for (index = 0; index < 4; index++)
            {
                this.header.Add(new IntegerValue((byte) buffer[index]));
            }
            this.names = this.ReadIndex(this.fontStream, (long) 4L);
            stringsOffset = (int) this.fontStream.Position;
            this.topDicts = this.ReadIndex(this.fontStream, stringsOffset);
            stringsOffset = (int) this.fontStream.Position;
            for (index = 0; index < this.topDicts.Count; index++)
            {
                CffValue element = (CffValue) this.topDicts[index];
                this.topDicts.Insert(index, this.ReadDictionary((SubStream2) element));
                this.topDicts.RemoveAt(index + 1);
            }
            for (index = 0; index < this.topDicts.Count; index++)
            {
                DictionaryValue topDict = (DictionaryValue) this.topDicts[index];
                CffValue value = topDict[PostScriptKeywords.EncodingKey];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    uint encodingOffset = (uint) ((NumericBase) ((ArrayValue) value)[0]).AsInt;
                    // Offsets 0 and 1 are kept as numbers, which Save writes back unchanged;
                    // larger ones point at encoding data whose length is found by walking it.
                    if (encodingOffset > 1u)
                    {
                        this.fontStream.Seek((long) encodingOffset, System.IO.SeekOrigin.Begin);
                        this.fontStream.Read(buffer, 0, 2);
                        // buffer[0] is the format byte and buffer[1] the entry count; (1 + format)
                        // & 15 gives the entry width, 1 for format 0 and 2 for format 1 even with
                        // the high bit set. Format 1 with 3 ranges skips 6 bytes.
                        this.fontStream.Seek((long) (buffer[1] * ((1 + buffer[0]) & 15)), System.IO.SeekOrigin.Current);
                        // A set high-nibble bit means a supplement block follows: one count byte
                        // and 3 bytes per supplement, so format 0x81 with 3 ranges and 2
                        // supplements spans 2 + 6 + 1 + 6 = 15 bytes.
                        if ((buffer[0] & 240) != 0)
                        {
                            buffer[0] = (byte) this.fontStream.ReadByte();
                            this.fontStream.Seek((long) (buffer[0] * 3), System.IO.SeekOrigin.Current);
                        }
                        topDict[PostScriptKeywords.EncodingKey] = new SubStream2(this.fontStream, (long) encodingOffset, this.fontStream.Position - encodingOffset);
                    }
                    else
                    {
                        topDict[PostScriptKeywords.EncodingKey] = new IntegerValue((long) encodingOffset);
                    }
                }
                int glyphCount = 0;
                value = topDict[PostScriptKeywords.CharStrings];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    // CharStrings becomes the INDEX of glyph sub-streams, and its count is the
                    // glyphCount used below.
                    ArrayValue charStrings = this.ReadIndex(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt);
                    glyphCount = (ushort) charStrings.Count;
                    topDict[PostScriptKeywords.CharStrings] = charStrings;
                }
                value = topDict[PostScriptKeywords.Charset];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    int charsetOffset;
                    charsetOffset = ((NumericBase) ((ArrayValue) value)[0]).AsInt;
                    // Offsets up to 2 are kept as numbers; above that the charset length has to be
                    // worked out from its format.
                    if (charsetOffset > 2)
                    {
                        this.fontStream.Seek((long) charsetOffset, System.IO.SeekOrigin.Begin);
                        int format = this.fontStream.ReadByte();
                        if (format != 0)
                        {
                            int covered = 0;
                            // Each range skips a 2-byte first identifier, then reads a count of
                            // `format` bytes and covers that count plus one glyph; glyph 0 is not
                            // listed, so the walk stops at glyphCount - 1. With glyphCount 10,
                            // format 1 and one range of count 8, 9 glyphs are covered and the view
                            // is 1 + 3 = 4 bytes.
                            while (covered < (glyphCount - 1))
                            {
                                this.fontStream.Seek((long) 2L, System.IO.SeekOrigin.Current);
                                this.fontStream.Read(buffer, 0, format);
                                covered += 1 + this.ToInt(buffer, format);
                            }
                            topDict[PostScriptKeywords.Charset] = new SubStream2(this.fontStream, (long) charsetOffset, this.fontStream.Position - charsetOffset);
                        }
                        else if (glyphCount > 0)
                        {
                            // Format 0 is the format byte plus 2 bytes for each glyph after the
                            // first, glyphCount * 2 - 1 in total; 5 glyphs give 9 bytes.
                            topDict[PostScriptKeywords.Charset] = new SubStream2(this.fontStream, (long) charsetOffset, (long) ((glyphCount * 2) - 1));
                        }
                        else
                        {
                            // Without CharStrings glyphCount is 0, so format 0 is stored as an
                            // empty view.
                            topDict[PostScriptKeywords.Charset] = new SubStream2(this.fontStream, (long) charsetOffset, 0L);
                        }
                    }
                    else
                    {
                        topDict[PostScriptKeywords.Charset] = new IntegerValue((long) charsetOffset);
                    }
                }
                value = topDict[PostScriptKeywords.FDArray];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    // Same FDArray resolution as the two-argument constructor: Font DICTs parsed
                    // in place, each Private replaced by its dictionary and local Subrs INDEX.
                    ArrayValue fdArray = this.ReadIndex(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt);
                    for (int j = 0; j < fdArray.Count; j++)
                    {
                        DictionaryValue fontDict = this.ReadDictionary((SubStream2) fdArray[j]);
                        CffValue privateValue = fontDict[PostScriptKeywords.PrivateKey];
                        if ((privateValue != null) && (privateValue.Type == CffValueType.Array))
                        {
                            int privateSize;
                            int privateOffset;
                            privateOffset = ((NumericBase) ((ArrayValue) privateValue)[1]).AsInt;
                            privateSize = ((NumericBase) ((ArrayValue) privateValue)[0]).AsInt;
                            this.fontStream.Seek((long) privateOffset, System.IO.SeekOrigin.Begin);
                            System.IO.Stream inStream = new SubStream2(this.fontStream, (long) privateOffset, (long) privateSize);
                            DictionaryValue privateDict = this.ReadDictionary(inStream);
                            CffValue subrs = privateDict[PostScriptKeywords.Subrs];
                            if (subrs != null)
                            {
                                privateDict[PostScriptKeywords.Subrs] = this.ReadIndex(this.fontStream, privateOffset + ((NumericBase) ((ArrayValue) subrs)[0]).AsInt);
                            }
                            fontDict[PostScriptKeywords.PrivateKey] = privateDict;
                        }
                        fdArray.Insert(j, fontDict);
                        fdArray.RemoveAt(j + 1);
                    }
                    topDict[PostScriptKeywords.FDArray] = fdArray;
                }
                value = topDict[PostScriptKeywords.FDSelect];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    this.fontStream.Seek((long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, System.IO.SeekOrigin.Begin);
                    this.fontStream.Read(buffer, 0, 1);
                    if (buffer[0] == 0)
                    {
                        topDict[PostScriptKeywords.FDSelect] = new SubStream2(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, (long) (glyphCount + 1));
                    }
                    else
                    {
                        this.fontStream.Read(buffer, 0, 2);
                        topDict[PostScriptKeywords.FDSelect] = new SubStream2(this.fontStream, (long) ((NumericBase) ((ArrayValue) value)[0]).AsInt, (long) ((5 + (3 * this.ToInt(buffer, 2)))));
                    }
                }
                value = topDict[PostScriptKeywords.PrivateKey];
                if ((value != null) && (value.Type == CffValueType.Array))
                {
                    int privateSize;
                    int privateOffset;
                    privateOffset = ((NumericBase) ((ArrayValue) value)[1]).AsInt;
                    privateSize = ((NumericBase) ((ArrayValue) value)[0]).AsInt;
                    this.fontStream.Seek((long) privateOffset, System.IO.SeekOrigin.Begin);
                    System.IO.Stream privateStream = new SubStream2(this.fontStream, (long) privateOffset, (long) privateSize);
                    DictionaryValue privateDict = this.ReadDictionary(privateStream);
                    CffValue subrs = privateDict[PostScriptKeywords.Subrs];
                    if (subrs != null)
                    {
                        privateDict[PostScriptKeywords.Subrs] = this.ReadIndex(this.fontStream, privateOffset + ((NumericBase) ((ArrayValue) subrs)[0]).AsInt);
                    }
                    topDict[PostScriptKeywords.PrivateKey] = privateDict;
                }
            }
            // The parsing above moved the stream, so it returns to just after the Top DICT INDEX,
            // where the String INDEX starts.
            this.fontStream.Seek((long) stringsOffset, System.IO.SeekOrigin.Begin);
            this.strings = this.ReadIndex(this.fontStream, stringsOffset);
            this.globalSubrs = this.ReadIndex(this.fontStream, (int) this.fontStream.Position);
        }

        /// <summary>
        /// Decodes one DICT operand at the current position and picks the form from its first byte;
        /// a first byte that matches no form gives NullValue.Instance after consuming only that
        /// byte.
        /// </summary>
        private CffValue ReadNumber(Stream input)
        {
            byte b1;
            byte b2;
            byte b3;
            byte b4;
            CffValue result = NullValue.Instance;
            byte b0 = (byte) input.ReadByte();
            if (b0 == 0x1f)
            {
                char ch;
                string dictOp = "";
                // Bytes are collected up to and including 0x0e, and the resulting string becomes a
                // Type1CharString operand.
                do
                {
                    ch = (char) input.ReadByte();
                    dictOp = dictOp + ch;
                }
                while (ch != '\x000e');
                result = new Type1CharString(dictOp);
            }
            if ((b0 >= 0x20) && (b0 <= 0xf6))
            {
                // One-byte form: 0x20 gives -107, 0x8b gives 0, 0xf6 gives 107.
                result = new IntegerValue(b0 - 0x8b);
            }
            if ((b0 >= 0xf7) && (b0 <= 250))
            {
                b1 = (byte) input.ReadByte();
                // Two-byte form for 108 to 1131: 0xfa 0x7c gives 3 * 256 + 124 + 108 = 1000.
                result = new IntegerValue(((b0 - 0xf7) * 0x100) + b1 + 0x6c);
            }
            if ((b0 >= 0xfb) && (b0 <= 0xfe))
            {
                b1 = (byte) input.ReadByte();
                // Mirror of the previous form for -108 to -1131: 0xfe 0x7c gives -1000.
                result = new IntegerValue(-((b0 - 0xfb) * 0x100) - b1 - 0x6c);
            }
            if (b0 == 0x1c)
            {
                b1 = (byte) input.ReadByte();
                b2 = (byte) input.ReadByte();
                // The short cast keeps the sign, so 0xff 0x38 gives -200.
                result = new IntegerValue((short) ((b1 << 8) | b2));
            }
            if (b0 == 0x1d)
            {
                b1 = (byte) input.ReadByte();
                b2 = (byte) input.ReadByte();
                b3 = (byte) input.ReadByte();
                b4 = (byte) input.ReadByte();
                // Four big-endian bytes form an int, and a top bit in b1 makes the value negative.
                result = new IntegerValue((b1 << 0x18) | (b2 << 0x10) | b3 << 8 | b4);
            }
            if (b0 == 30)
            {
                bool done = false;
                byte[] nibbles = new byte[2];
                int sign = 1;
                bool inFraction = false;
                bool inExponent = false;
                bool inNegativeExponent = false;
                double integerPart = 0.0;
                double fractionPart = 0.0;
                double exponent = 0.0;
                double negativeExponent = 0.0;
                double fractionDigits = 0.0;
                while (!done)
                {
                    b0 = (byte) input.ReadByte();
                    // Each byte holds two nibbles, high first: 0 to 9 are digits, 10 the decimal
                    // point, 11 a positive exponent, 12 a negative exponent, 14 a minus sign and
                    // 15 the end; 13 matches no case and is skipped. The bytes 0x1e 0xe2 0xa2 0x5f
                    // give -2.25.
                    nibbles[1] = (byte) (b0 & 15);
                    nibbles[0] = (byte) ((b0 & 240) / 0x10);
                    for (int i = 0; i < 2; i++)
                    {
                        if (nibbles[i] <= 9)
                        {
                            if (inExponent)
                            {
                                exponent *= 10.0;
                                exponent += nibbles[i];
                            }
                            else if (inNegativeExponent)
                            {
                                negativeExponent *= 10.0;
                                negativeExponent += nibbles[i];
                            }
                            else if (inFraction)
                            {
                                fractionPart *= 10.0;
                                fractionPart += nibbles[i];
                                fractionDigits++;
                            }
                            else
                            {
                                integerPart *= 10.0;
                                integerPart += nibbles[i];
                            }
                        }
                        else
                        {
                            switch (nibbles[i])
                            {
                                case 10:
                                    inFraction = true;
                                    break;

                                case 11:
                                    inExponent = true;
                                    break;

                                case 12:
                                    inNegativeExponent = true;
                                    break;

                                case 14:
                                    sign = -1;
                                    break;

                                case 15:
                                    done = true;
                                    break;
                            }
                        }
                    }
                }
                // value = sign * (integer + fraction / 10^digits) * 10^(exponent -
                // negativeExponent); for -2.25 the fraction 25 over 2 digits adds 0.25 to 2.
                result = new RealValue((double) (sign * ((integerPart + (fractionPart / Math.Pow(10.0, fractionDigits))) * Math.Pow(10.0, exponent - negativeExponent))));
            }
            return result;
        }

        /// <summary>
        /// Packs an operator into a ushort: a one-byte operator b becomes b * 256, and an escape
        /// byte 12 gets the next byte added, so 17 becomes 0x1100 and 12 36 becomes 0x0c24.
        /// WriteDictionary writes code / 256 and, only when that is 12, also code % 256.
        /// </summary>
        private ushort ReadOperator(Stream input)
        {
            ushort code = (ushort) (input.ReadByte() * 0x100);
            if (code == 0xc00)
            {
                code = (ushort) (code + input.ReadByte());
            }
            return code;
        }

        /// <summary>
        /// Peeks at one byte and steps back, so the stream must support seeking; bytes below 0x1c
        /// start an operator and all others an operand.
        /// </summary>
        private bool IsOperator(Stream input)
        {
            byte b0 = (byte) input.ReadByte();
            input.Seek(-1L, SeekOrigin.Current);
            if (b0 < 0x1c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Big-endian unsigned value of the first count bytes: [0x01, 0x2c] gives 300, and count 0
        /// gives 0. Four bytes with the top bit set wrap to a negative int in the default unchecked
        /// context.
        /// </summary>
        private int ToInt(byte[] Buffer, int count)
        {
            int result = 0;
            for (int i = 0; i < count; i++)
            {
                result *= 0x100;
                result += Buffer[i];
            }
            return result;
        }

        /// <summary>
        /// Reads the stream as one DICT from position 0 to its Length. Operands pile up until an
        /// operator, then the array is stored under that operator's name and a new one starts. So
        /// every entry is an ArrayValue of operands, a repeated operator keeps only its last
        /// operands, and operands after the final operator are dropped.
        /// </summary>
        private DictionaryValue ReadDictionary(Stream input)
        {
            DictionaryValue dictionary = new DictionaryValue();
            input.Seek(0L, SeekOrigin.Begin);
            uint length = (uint) input.Length;
            ArrayValue operands = new ArrayValue();
            while ((long) length > input.Position)
            {
                if (this.IsOperator(input))
                {
                    dictionary[DictOperatorMap.GetNameFromCode(this.ReadOperator(input))] = operands;
                    operands = new ArrayValue();
                    continue;
                }
                operands.Add(this.ReadNumber(input));
            }
            return dictionary;
        }

        /// <summary>
        /// Returns one SubStream2 per INDEX element and leaves the stream just past the INDEX, so
        /// the next structure can be read from Position. A null stream returns null; a zero count
        /// returns an empty array with the stream after the 2 count bytes, which is an empty
        /// INDEX's full size.
        /// </summary>
        private ArrayValue ReadIndex(Stream input, long offset)
        {
            byte offSize;
            if (input == null)
            {
                return null;
            }
            ArrayValue index = new ArrayValue();
            input.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[4];
            input.Read(buffer, 0, 2);
            // The count is an unsigned 2-byte big-endian value, so at most 65535 elements.
            long count = (ushort) ((buffer[0] << 8) | buffer[1]);
            if (count == 0L)
            {
                return index;
            }
            input.Read(buffer, 0, 1);
            offSize = buffer[0];
            if (offSize > 4)
            {
                throw new InvalidDataException("Invalid offset size in CFF INDEX.");
            }
            // There is one offset more than elements, so each length is the difference of
            // neighbouring offsets.
            long[] offsets = new long[count + 1L];
            for (long i = 0L; i < (count + 1L); i += 1L)
            {
                input.Read(buffer, 0, offSize);
                offsets[i] = this.ToInt(buffer, offSize);
            }
            for (long j = 0L; j < count; j += 1L)
            {
                // Offsets are 1-based from the byte before the data, so element j starts at offset
                // + 3 + (count + 1) * offSize + offsets[j] - 1. At offset 100 with count 2,
                // offSize 1 and offsets [1, 4, 6], elements start at 106 and 109 with lengths 3
                // and 2.
                index.Add(new SubStream2(input, ((offset + 2L) + ((count + 1L) * offSize)) + offsets[j], offsets[j + 1L] - offsets[j]));
            }
            // For that example the stream lands at 100 + 6 + 2 + 3 = 111, the first byte after the
            // data.
            input.Seek(((offset + offsets[count]) + 2L) + ((count + 1L) * offSize), SeekOrigin.Begin);
            return index;
        }

        /// <summary>
        /// Writes value big-endian in exactly size bytes, dividing by descending powers of 256; 300
        /// with size 2 becomes 0x01 0x2c, so callers must keep values within size bytes.
        /// </summary>
        private void WriteInteger(Stream output, long value, byte size)
        {
            uint remaining = (uint) value;
            byte[] buffer = new byte[1];
            for (long i = 0L; i < size; i += 1L)
            {
                buffer[0] = (byte) (remaining / Math.Pow(0x100, (double) ((size - 1L) - i)));
                output.Write(buffer, 0, 1);
                remaining %= (uint) Math.Pow(0x100, (double) ((size - 1L) - i));
            }
        }

        /// <summary>
        /// Writes items as an INDEX: the 2-byte count, then, only if there are items, offSize,
        /// count + 1 offsets starting at 1, and the item bytes. Lengths are summed through a Stream
        /// cast, so every item must be castable to Stream.
        /// </summary>
        private void WriteIndex(Stream output, ArrayValue items)
        {
            byte[] buffer = new byte[1];
            ushort count = (ushort) items.Count;
            long offset = 0L;
            for (int i = 0; i < count; i++)
            {
                offset += ((Stream) items[i]).Length;
            }
            byte offSize = 0;
            // The last offset is total + 1, so a total below 0xff still fits one byte; a total of
            // 254 uses offSize 1 and 300 uses 2.
            if (offset < 0xffL)
            {
                offSize = 1;
            }
            else if (offset < 0xffffL)
            {
                offSize = 2;
            }
            else if (offset < 0xffffffL)
            {
                offSize = 3;
            }
            else
            {
                offSize = 4;
            }
            this.WriteInteger(output, (long) count, (byte) 2);
            if (count != 0)
            {
                buffer[0] = offSize;
                output.Write(buffer, 0, 1);
                offset = 1L;
                for (ushort j = 0; j < count; j = (ushort) (j + 1))
                {
                    this.WriteInteger(output, offset, offSize);
                    offset += (uint) ((Stream) items[j]).Length;
                }
                this.WriteInteger(output, offset, offSize);
                for (ushort k = 0; k < count; k = (ushort) (k + 1))
                {
                    if (items[k].Type == CffValueType.Stream)
                    {
                        Stream stream = (Stream) items[k];
                        // Item streams are rewound before copying, so their positions change
                        // during Save.
                        stream.Seek(0L, SeekOrigin.Begin);
                        Dalronia.Core.StreamBuffer c = new Dalronia.Core.StreamBuffer(stream);
                        output.Write(c.Data, 0, (int) c.Length);
                    }
                    else
                    {
                        // Other items are written as the ASCII text of ToString; the string length
                        // equals the ASCII byte count.
                        output.Write(System.Text.Encoding.ASCII.GetBytes(items[k].ToString()), 0, items[k].ToString().Length);
                    }
                }
            }
        }

        /// <summary>
        /// Writes operands and then the operator for each entry, in dictionary.Keys order. Subrs,
        /// FDArray, FDSelect, Charset, Encoding, CharStrings and Private are skipped, because Save
        /// writes them itself with fixed widths. All other values must be ArrayValues of
        /// NumericBase.
        /// </summary>
        private void WriteDictionary(Stream output, DictionaryValue dictionary)
        {
            byte[] buffer = new byte[1];
            foreach (NameValue nKey in dictionary.Keys)
            {
                string str = nKey.ToString();
                if ((((!str.Equals(PostScriptKeywords.Subrs) && !str.Equals(PostScriptKeywords.FDArray)) && (!str.Equals(PostScriptKeywords.FDSelect) && !str.Equals(PostScriptKeywords.Charset))) && (!str.Equals(PostScriptKeywords.EncodingKey) && !str.Equals(PostScriptKeywords.CharStrings))) && !str.Equals(PostScriptKeywords.PrivateKey))
                {
                    ArrayValue operands = (ArrayValue) dictionary[nKey];
                    for (int i = 0; i < operands.Count; i++)
                    {
                        this.WriteOperand(output, (NumericBase) operands[i]);
                    }
                    // Relies on GetCodeFromName returning codes packed the way ReadOperator builds
                    // them, with the first byte in the high half.
                    buffer[0] = (byte) (DictOperatorMap.GetCodeFromName(str) / 0x100);
                    output.Write(buffer, 0, 1);
                    if ((DictOperatorMap.GetCodeFromName(str) / 0x100) == 12)
                    {
                        buffer[0] = (byte) (DictOperatorMap.GetCodeFromName(str) % 0x100);
                        output.Write(buffer, 0, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the shortest integer form ReadNumber accepts: 1000 becomes 0xfa 0x7c, -1000
        /// becomes 0xfe 0x7c, and 5000 becomes 0x1c 0x13 0x88.
        /// </summary>
        private void WriteOperand(Stream output, NumericBase operand)
        {
            byte[] buffer = new byte[4];
            if (operand.Type == CffValueType.Numeric)
            {
                int value = operand.AsInt;
                if ((value >= -107) && (value <= 0x6b))
                {
                    output.WriteByte((byte) (value + 0x8b));
                }
                else if ((value >= 0x6c) && (value <= 0x46b))
                {
                    buffer[0] = (byte) (((value - 0x6c) / 0x100) + 0xf7);
                    buffer[1] = (byte) ((value - 0x6c) % 0x100);
                    output.Write(buffer, 0, 2);
                }
                else if ((value >= -1131) && (value <= -108))
                {
                    // For -1000, -(value + 108) is 892, giving a first byte of 892 / 256 + 251 =
                    // 254 and a second byte of 892 % 256 = 124.
                    buffer[0] = (byte) (((-(value + 0x6c) / 0x100) + 0xfa) + 1);
                    buffer[1] = (byte) (-(value + 0x6c) % 0x100);
                    output.Write(buffer, 0, 2);
                }
                else if ((value >= -32768) && (value <= 0x7fff))
                {
                    // The ushort cast gives two's complement bytes, so -200 is written as 0x1c
                    // 0xff 0x38.
                    ushort word = (ushort) value;
                    buffer[0] = 0x1c;
                    output.Write(buffer, 0, 1);
                    buffer[0] = (byte) (word / 0x100);
                    buffer[1] = (byte) (word % 0x100);
                    output.Write(buffer, 0, 2);
                }
                else
                {
                    // Values beyond 16 bits use the 0x1d prefix followed by four more bytes.
                    buffer[0] = 0x1d;
                    buffer[1] = (byte) (value / (int) Math.Pow(2.0, 24.0));
                    output.Write(buffer, 0, 2);
                    value = Math.Abs(value);
                    value %= (int) Math.Pow(2.0, 24.0);
                    buffer[0] = (byte) (value / (int) Math.Pow(2.0, 16.0));
                    output.Write(buffer, 0, 1);
                    value %= (int) Math.Pow(2.0, 16.0);
                    buffer[0] = (byte) (value / 0x100);
                    buffer[1] = (byte) (value % 0x100);
                    output.Write(buffer, 0, 2);
                }
            }
            if (operand.Type == CffValueType.Real)
            {
                string str;
                buffer[0] = 30;
                output.Write(buffer, 0, 1);
                // Zero is written as prefix 30 and a single byte 0x0f, which is the digit 0 and
                // the end nibble.
                if (operand.AsDouble == 0.0)
                {
                    buffer[0] = 15;
                    output.Write(buffer, 0, 1);
                }
                else
                {
                    // ToString follows the current culture, which is why ',' is accepted as a
                    // decimal point as well as '.'.
                    str = operand.AsDouble.ToString();
                    byte[] nibbles = new byte[2];
                    int position = 0;
                    int length = str.Length;
                    // The end is rounded up so an end nibble always fits: odd lengths get one 15
                    // nibble to fill the last byte and even lengths a whole 0xff byte. "2.5" gives
                    // 0x2a 0x5f, and "-1.5" gives 0xe1 0xa5 0xff.
                    for (int end = (length + 2) - (length % 2); position < end; position++)
                    {
                        if (position >= length)
                        {
                            nibbles[position % 2] = 15;
                        }
                        else
                        {
                            switch (str[position])
                            {
                                case '-':
                                    nibbles[position % 2] = 14;
                                    break;

                                case '.':
                                case ',':
                                    nibbles[position % 2] = 10;
                                    break;

                                case 'E':
                                    position++;
                                    if (str[position] == '+')
                                    {
                                        nibbles[position % 2] = 11;
                                    }
                                    else
                                    {
                                        nibbles[position % 2] = 12;
                                    }
                                    break;

                                default:
                                    nibbles[position % 2] = (byte) (str[position] - '0');
                                    break;
                            }
                        }
                        // A byte is written after each odd position, so the earlier character
                        // takes the high nibble.
                        if ((position % 2) != 0)
                        {
                            buffer[0] = (byte) ((nibbles[0] << 4) | nibbles[1]);
                            output.Write(buffer, 0, 1);
                        }
                    }
                }
            }
            // String-valued operands are written as the 0x1f prefix and their ASCII text, the form
            // ReadNumber's 0x1f branch reads back.
            if ((operand.Type == CffValueType.Type2) || (operand.Type == CffValueType.Stream))
            {
                buffer[0] = 0x1f;
                output.Write(buffer, 0, 1);
                output.Write(System.Text.Encoding.ASCII.GetBytes(operand.ToString()), 0, operand.ToString().Length);
            }
        }
    }
}
