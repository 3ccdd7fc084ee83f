/*
 * Parses 512-byte sector blocks. The last byte gives an entry count n, the block begins with n+1
 * 32-bit offsets followed by n one-byte codes, and each nonzero code locates a length-prefixed
 * entry at byte code times 2. LoadBlocks reads a table of sector numbers and builds one block per
 * number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Office.Binary.Records
{
    class SectorBlock : Block
    {
        public byte[] ValueCodes;
        public BlockEntry[] Entries;

        public SectorBlock(Office.Storage.Compound.CompoundStream stream, int offset)
        {
            Type = Block.BlockType.Sector;
            Source = stream;
            byte[] buf = new byte[512];
            stream.Read(buf, 0, 512, offset);
            EntryCount = buf[511];
            // The offsets and codes must end before the count byte: 5n+4 must not exceed 511, so n
            // can be at most 101 (509 bytes), while n = 102 needs 514 and throws.
            if (4 * (EntryCount + 1) + EntryCount > 511)
            {
                throw new InvalidStructException(
                    "Cannot parse the sector block, the entry count doesn't fit in the block");
            }
            Offsets = new int[EntryCount + 1];

            int i, j;
            j = 0;
            for (i = 0; i < Offsets.Length; i++)
            {
                Offsets[i] = BitConverter.ToInt32(buf, j);
                j += 4;
            }

            ValueCodes = new byte[EntryCount];
            Entries = new BlockEntry[EntryCount];
            j = 4 * (EntryCount + 1);
            for (i = 0; i < ValueCodes.Length; i++)
            {
                byte ch = buf[j];
                ValueCodes[i] = ch;
                j++;
                if (ch != 0)
                {
                    // A code gives half the entry's position: code 200 puts the length byte at 400
                    // and the data from 401, so that entry may be at most 111 bytes long.
                    byte length = buf[ch * 2];
                    if (ch * 2 + 1 + length > buf.Length)
                    {
                        throw new InvalidStructException(
                            "Cannot parse the sector block, an entry exceeds the block");
                    }
                    byte[] entryBytes = new byte[length];
                    Array.Copy(buf, ch * 2 + 1, entryBytes, 0, entryBytes.Length);
                    Entries[i] = new BlockEntry(entryBytes);
                }
                else
                {
                    // A zero code gets an empty BlockEntry, so Entries has no null slots.
                    Entries[i] = new BlockEntry();
                }
            }
        }

        public static List<SectorBlock> LoadBlocks(DocumentHeader hdr, Office.Storage.Compound.CompoundStream stream, Office.Storage.Compound.CompoundStream tableStream)
        {
            List<SectorBlock> blocks = new List<SectorBlock>();
            byte[] byte128arr = new byte[hdr.TableLength];
            tableStream.Read(byte128arr, 0, byte128arr.Length, (int)hdr.TableOffset);
            // The loop skips the first (L-4)/8+1 integers and reads the rest as sector numbers;
            // for example, L = 28 gives 4, so reading starts at byte 16 and yields three numbers.
            int firstIndex = (int)(hdr.TableLength - 4) / 4 / 2 + 1;
            for (int i = firstIndex * 4; i < byte128arr.Length; i += 4)
            {
                // Stops at a trailing fragment shorter than four bytes.
                if (i + 4 > byte128arr.Length)
                    break;
                int sectorIndex = BitConverter.ToInt32(byte128arr, i);
                // The upper bound keeps sectorIndex times 512 within int: 4194303 times 512 is
                // 2147483136.
                if (sectorIndex < 0 || sectorIndex > int.MaxValue / 512)
                {
                    throw new InvalidStructException(
                        "Cannot load the sector blocks, the sector index is out of range");
                }
                int sectorOffset = (sectorIndex * 512);
                blocks.Add(new SectorBlock(stream, sectorOffset));
            }
            return blocks;
        }
    }
}
