/*
 * Reads the FAT layout of a compound file through a SectorSource. The constructor gathers the FAT
 * sector numbers: first up to 109 listed in the header, then more from the chain of DIFAT sectors.
 * It checks both counts against the header and throws FatFormatException on a mismatch.
 * GetNextSector then follows a chain one step: it finds which FAT sector holds the entry for an
 * index and reads that 4-byte value.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Office.Compound.Io
{
    internal class SectorReader : SectorTable
    {
        internal override ushort SectorSize
        {
            get { return Header.SectorSize; }
        }

        private List<uint> fatSectors = new List<uint>();
        private List<uint> difatSectors = new List<uint>();

        internal SectorReader(CompoundHeader header, SectorSource source) : base(header, source)
        {

            Load();
        }
        internal override long Seek(long sector, long position)
        {
            return Source.Seek(sector, position);
        }
        protected override uint GetNextSector(uint index)
        {
            // Each FAT sector holds EntriesPerSector 4-byte entries. With 128 per sector, index
            // 300 lies in fatSectors[2] at byte offset 4 * (300 % 128) = 4 * 44 = 176.
            uint sector = fatSectors[(int)((long)index / EntriesPerSector)];
            Source.Seek(sector, 4 * ((long)index % EntriesPerSector));
            return Source.ReadUInt32();
        }
        private void Load() { 
            ReadHeaderFat();
            ReadDiFatChain();
            Validate();
        }
        private void ReadHeaderFat() {
            // Sector -1 with offset 76 addresses the first FAT slot in the header, following the
            // compound file layout. A uint.MaxValue slot ends the list early.
            Source.Seek(-1, 76);
            uint sector;
            for (int i = 0; i < 109; ++i) {
                sector = Source.ReadUInt32();
                if (sector == uint.MaxValue)
                    return;
                fatSectors.Add(sector);
            }
        }
        private void ReadDiFatChain() {
            // There is no DIFAT chain when the first DIFAT sector is end-of-chain (0xFFFFFFFE) or
            // the header count is 0.
            if (Header.FirstDiFatSector == 0xFFFFFFFEu || Header.DiFatSectorCount == 0)
            {
                return;
            }
            Source.SeekSector(Header.FirstDiFatSector);
            bool done = false;
            difatSectors.Add(Header.FirstDiFatSector);
            do
            {
                // All but the last 4-byte slot of a DIFAT sector hold FAT sector numbers. A
                // uint.MaxValue slot ends the whole read.
                for (int i = 0; i < EntriesPerSector - 1; ++i)
                {
                    uint sector = Source.ReadUInt32();
                    if (sector == uint.MaxValue)
                    {
                        done = true;
                        break;
                    }
                    fatSectors.Add(sector);
                }
                if (done)
                {
                    return;
                }
                // The last slot links to the next DIFAT sector. A link of uint.MaxValue or
                // 0xFFFFFFFE ends the chain.
                uint next = Source.ReadUInt32();
                if (next == uint.MaxValue)
                {
                    return;
                }
                if (next == 0xFFFFFFFEu)
                {
                    return;
                }
                difatSectors.Add(next);
                Source.SeekSector(next);
            } while (difatSectors.Count <= Header.DiFatSectorCount);
            // The loop exits once more DIFAT sectors have been visited than the header declares,
            // so a chain longer than the header count reaches this throw.
            throw new App.Drawing.Shapes.FatFormatException("DiFat");
        }
        private void Validate() {
            // The chain read can end normally with too few sectors, so both lists are compared
            // with the header counts here.
            if (difatSectors.Count != Header.DiFatSectorCount || fatSectors.Count != Header.FatSectorCount)
            {
                throw new App.Drawing.Shapes.FatFormatException("Fat/DiFat");
            }
        }
    }
}
