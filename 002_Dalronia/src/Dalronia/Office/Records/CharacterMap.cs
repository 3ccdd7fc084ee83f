/*
 * Maps a document's characters to byte offsets in its text stream and reads text back through that
 * map. The constructor reads a block of header.Slot066 bytes at offset header.Slot065 and walks it
 * by marker byte: 1 introduces a block with a two-byte length that is skipped, 2 introduces the
 * table of text entries that is parsed, and anything else ends the walk. Each entry gives a
 * character range, a starting byte offset and an encoding; from these the constructor fills
 * Entries and two dictionaries mapping positions both ways. ReadAllText and GetChars then read and
 * decode byte runs of the stream entry by entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Dalronia.Office.Compound.Io;

namespace Dalronia.Office.Records
{
    public class CharacterMap
    {
        #region Constructor(s)

        public CharacterMap(RecordHeader header, Dalronia.Office.Compound.Io.RecordStream stream)
        {
            byte[] buffer = new byte[header.Slot066];
            stream.Read(buffer, 0, (int)header.Slot066, (int)header.Slot065);
            this.Entries = new List<TextEntry>();
            this.CharToOffset = new Dictionary<int, int>();
            this.OffsetToChar = new Dictionary<int, int>();
            int position = 0;
            bool reading = true;
            // The walk ends after the first table, on an unknown marker, on a negative or
            // oversized length, or on any exception such as reading past the buffer; the maps keep
            // whatever was built before that point.
            while (reading)
            {
                try
                {
                    byte marker = buffer[position];
                    if (marker == 2)
                    {
                        int tableLength = System.BitConverter.ToInt32(buffer, position + 1);
                        // The table must fit after the marker byte and its four length bytes.
                        if (tableLength < 0 || tableLength > buffer.Length - position - 5)
                        {
                            reading = false;
                            continue;
                        }
                        byte[] table = new byte[tableLength];
                        System.Array.Copy(buffer, position + 5, table, 0, table.Length);
                        // The table holds entryCount+1 Int32 character positions followed by
                        // entryCount 8-byte descriptors, so its size is 12n+4; for example 40
                        // bytes gives 3 entries, positions at bytes 0-15 and descriptors at 16, 24
                        // and 32.
                        int entryCount = (tableLength - 4) / 12;
                        for (int index = 0; index < entryCount; index++)
                        {
                            // Entry i covers the characters from position i up to, but not
                            // including, position i+1.
                            int offset = index * 4;
                            int start = System.BitConverter.ToInt32(table, offset);
                            offset = (index + 1) * 4;
                            int end = System.BitConverter.ToInt32(table, offset);
                            offset = (entryCount + 1) * 4 + index * 8;
                            byte[] descriptor = new byte[8];
                            System.Array.Copy(table, offset, descriptor, 0, 8);
                            TextEntry entry = new TextEntry(descriptor);
                            entry.Start = start;
                            entry.End = end;
                            this.Entries.Add(entry);
                            int byteOffset = (int)entry.DataOffset;
                            int charSize = 1;
                            // UTF-16 text uses two bytes a character; every other encoding
                            // advances one byte a character.
                            if (entry.TextEncoding == System.Text.Encoding.Unicode)
                            {
                                charSize = 2;
                            }
                            for (int character = entry.Start; character < entry.End; character++)
                            {
                                // When a character or an offset is reached by more than one entry,
                                // the first mapping is kept.
                                if (!this.CharToOffset.ContainsKey(character))
                                {
                                    this.CharToOffset.Add(character, byteOffset);
                                }
                                if (!this.OffsetToChar.ContainsKey(byteOffset))
                                {
                                    this.OffsetToChar.Add(byteOffset, character);
                                }
                                byteOffset += charSize;
                            }
                        }
                        // A closing pair maps the next free key, which equals the mapped character
                        // count when the characters run from 0 without gaps, to header.Cost; if
                        // either key already exists Add throws and the catch ends the walk without
                        // it.
                        int lastIndex = this.CharToOffset.Count;
                        this.CharToOffset.Add(lastIndex, header.Cost);
                        this.OffsetToChar.Add(header.Cost, lastIndex);
                        reading = false;
                        continue;
                    }
                    if (marker == 1)
                    {
                        short blockLength = System.BitConverter.ToInt16(buffer, position + 1);
                        if (blockLength < 0)
                        {
                            reading = false;
                            continue;
                        }
                        // The next marker sits after the marker byte, the two length bytes and the
                        // block itself.
                        position = position + 1 + 2 + (int)blockLength;
                        continue;
                    }
                    reading = false;
                    continue;
                }
                catch (System.Exception)
                {
                    reading = false;
                    continue;
                }
            }
        }

        #endregion Constructor(s)

        #region Public Methods

        /// <summary>
        /// Reads every entry's bytes from its DataOffset in entry order and concatenates the
        /// decoded characters; the byte length is the character count times the character size, for
        /// example Start 10, End 15 in UTF-16 reads 10 bytes.
        /// </summary>
        public List<char> ReadAllText(Dalronia.Office.Compound.Io.RecordStream stream)
        {
            List<char> characters = new List<char>();
            foreach (TextEntry n in this.Entries)
            {
                int x = n.End - n.Start;
                if (n.TextEncoding == Encoding.Unicode)
                    x *= 2;
                x += (int)n.DataOffset;
                int length = x - (int)n.DataOffset;
                byte[] bytes = new byte[length];
                stream.Read(bytes, 0, length, n.DataOffset);
                foreach (char character in n.TextEncoding.GetString(bytes).ToCharArray())
                {
                    characters.Add(character);
                }
            }
            return characters;
        }

        /// <summary>
        /// Returns the characters in the byte range from startOffset to endOffset, computing for
        /// each entry the byte offset just past its bytes and choosing how much of the entry to
        /// read. For example a UTF-16 entry at DataOffset 100 covering 5 characters ends at 110,
        /// and the range 104 to 108 reads 4 bytes at 104, giving 2 characters.
        /// </summary>
        public List<char> GetChars(int startOffset, int endOffset, Dalronia.Office.Compound.Io.RecordStream stream)
        {
            List<char> characters = new List<char>();
            for (int n = 0; n < this.Entries.Count; n++)
            {
                TextEntry n2 = this.Entries[n];
                int entryEnd = n2.End - n2.Start;
                if (n2.TextEncoding == Encoding.Unicode)
                    entryEnd *= 2;
                entryEnd += (int)n2.DataOffset;
                // Entries that end before the range begins contribute nothing.
                if (entryEnd < startOffset)
                {
                    continue;
                }
                // The range starts inside this entry and runs past it, so the tail from
                // startOffset to the entry's end is read and the scan goes on.
                if (startOffset >= (long)n2.DataOffset && endOffset > entryEnd)
                {
                    int x = entryEnd - startOffset;
                    byte[] bytes = new byte[x];
                    stream.Read(bytes, 0, x, startOffset);
                    foreach (char character in n2.TextEncoding.GetString(bytes).ToCharArray())
                    {
                        characters.Add(character);
                    }
                    continue;
                }
                // The whole entry lies inside the range, so all its bytes are read and the scan
                // goes on.
                if (startOffset <= (long)n2.DataOffset && endOffset >= entryEnd)
                {
                    int length = entryEnd - (int)n2.DataOffset;
                    byte[] bytes = new byte[length];
                    stream.Read(bytes, 0, length, n2.DataOffset);
                    foreach (char character in n2.TextEncoding.GetString(bytes).ToCharArray())
                    {
                        characters.Add(character);
                    }
                    continue;
                }
                // The range began before this entry and ends inside it, so the head up to
                // endOffset is read and the scan stops.
                if (startOffset < (long)n2.DataOffset && endOffset >= (long)n2.DataOffset && endOffset <= entryEnd)
                {
                    int x = endOffset - (int)n2.DataOffset;
                    byte[] bytes = new byte[x];
                    stream.Read(bytes, 0, x, n2.DataOffset);
                    foreach (char character in n2.TextEncoding.GetString(bytes).ToCharArray())
                    {
                        characters.Add(character);
                    }
                    break;
                }
                // The range lies within this one entry, so the result becomes a new list holding
                // only this slice.
                if (startOffset >= (long)n2.DataOffset && endOffset <= entryEnd)
                {
                    int length = endOffset - startOffset;
                    byte[] bytes = new byte[length];
                    stream.Read(bytes, 0, length, startOffset);
                    characters = new List<char>(n2.TextEncoding.GetString(bytes).ToCharArray());
                    break;
                }
                // The range ends before this entry starts, so the scan stops.
                if (endOffset < (long)n2.DataOffset)
                {
                    break;
                }
            }
            return characters;
        }

        #endregion Public Methods

        #region Public Fields

        public List<TextEntry> Entries;

        /// <summary>
        /// Keys are character positions and values are byte offsets in the stream, plus the closing
        /// pair added after the table.
        /// </summary>
        public Dictionary<int, int> CharToOffset;

        /// <summary>
        /// Keys are byte offsets and values are character positions, the reverse of CharToOffset.
        /// </summary>
        public Dictionary<int, int> OffsetToChar;

        #endregion Public Fields
    }
}
