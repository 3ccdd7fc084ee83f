using System;
using System.Collections.Generic;
using Office.Storage.Errors;

namespace Office.Storage.Compound
{
    /// <summary>
    /// A FAT is a set of singly-linked sector chains. A chain starts at a given sector.
    /// Sectors of the FAT are filled with sector numbers. An index in the FAT corresponds to a sector
    /// (the first index is sector 0, the second is sector 1 and so on). The value at an index is
    /// the number of the next sector in the chain.
    /// Sector number 0xFFFFFFFE denotes the end of a chain.
    /// </summary>
    internal class FatStream : SectorChainStream
    {
        /// <summary>
        /// Both markers are compared against raw 32-bit entries, so they must stay unsigned to
        /// match the on-disk values.
        /// </summary>
        private const uint FreeSector = 0xFFFFFFFF;
        private const uint EndOfChain = 0xFFFFFFFE;

        internal override ushort SectorShift 
        {
            get { return Header.SectorShift; }
        }

        // List where to look for the number of the next FAT sector
        private List<uint> fatSectors = new List<uint>();
        
        // Helper list which stores the numbers of the DiFAT sectors.
        private List<uint> difatSectors = new List<uint>();

        internal FatStream(CompoundFileReader reader, SectorReader sectorReader)
            : base(reader, sectorReader)
        {
            Initialize();
        }

        internal override long Seek(long sector, long offset)
        {
            return Reader.Seek(sector, offset);
        }

        // Returns the next sector in the chain
        protected override uint GetNextSector(uint sector)
        {
            // Taking the number of the FAT sector that holds the entry
            uint fatSector = fatSectors[(int)(sector / EntriesPerSector)];
            Reader.Seek(fatSector, 4 * (sector % EntriesPerSector));
            return Reader.ReadUInt32();
        }

        private void Initialize()
        {
            ReadHeaderDifat();
            ReadDifatChain();
            Validate();
        }
        
        // Fills the first 109 items of the list of FAT sector numbers
        private void ReadHeaderDifat()
        {
            // Offset 0x4C of the header holds up to 109 FAT sector numbers; a free marker ends the
            // list early.
            Reader.Seek(-1, 0x4C);
            for (int i = 0; i < 109; i++)
            {
                uint entry = Reader.ReadUInt32();
                if (entry == FreeSector)
                {
                    return;
                }
                fatSectors.Add(entry);
            }
        }

        // If necessary, stores the numbers of the rest of the FAT sectors into fatSectors 
        // and fills the helper difatSectors with the numbers of the DiFAT sectors
        private void ReadDifatChain()
        {
            // Either marker means the 109 header entries list every FAT sector and no DiFAT chain
            // exists.
            if (Header.FirstDifatSector == EndOfChain || Header.DifatSectorCount == 0)
            {
                return;
            }
            Reader.SeekSector(Header.FirstDifatSector);
            bool endReached = false;
            difatSectors.Add(Header.FirstDifatSector);

            do
            {
                int i;
                // reads the FAT sector numbers stored in a DiFAT sector
                for (i = 0; i < EntriesPerSector - 1; i++)
                {
                    uint fatSector = Reader.ReadUInt32();
                    if (fatSector == FreeSector)
                    {
                        endReached = true;
                        break;
                    }
                    fatSectors.Add(fatSector);
                }

                if (endReached)
                {
                    return;
                }

                // A free or end-of-chain marker both end the chain; the counts are then checked in
                // Validate.
                uint nextSector = Reader.ReadUInt32();
                if (nextSector == FreeSector)
                {
                    return;
                }
                else if (nextSector == EndOfChain)
                {
                    return;
                }
                difatSectors.Add(nextSector);
                Reader.SeekSector(nextSector);
            }
            while ((ulong)difatSectors.Count <= (ulong)Header.DifatSectorCount);
            throw new InvalidFormatException("DiFat");
        }

        private void Validate()
        {
            // Both counts must equal the header exactly, so a chain that ends too early fails
            // here.
            if ((ulong)difatSectors.Count != (ulong)Header.DifatSectorCount ||
                (ulong)fatSectors.Count != (ulong)Header.FatSectorCount)
            {
                throw new InvalidFormatException("Fat/DiFat");
            }
        }
    }
}
