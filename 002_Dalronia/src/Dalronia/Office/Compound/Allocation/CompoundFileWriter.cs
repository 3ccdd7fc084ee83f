/*
 * Serializes a compound file to a stream from a ShapeContext, which holds the directory, header,
 * FAT, mini FAT and sector buffer. Write flattens the directory tree, sorts its entries by Id,
 * prepares them and writes them, then pads to whole sectors. It next writes the directory stream,
 * mini FAT and FAT into the sector buffer and copies their start sectors and counts into the
 * header. The header is filled last because those values depend on where the structures land; it
 * is then written to output ahead of the sectors.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Office.Compound.Allocation
{
    public class CompoundFileWriter
    {
        private ShapeContext context;

        public DirectoryTree Directory
        {
            get
            {
                return context.Directory;
            }
        }

        public CompoundFileWriter()
        {
            context = new ShapeContext();
        }

        public void Write(Stream output)
        {
            context.Directory.Flatten();

            List<ShapeRecord> entries = context.Directory.GetEntries();
            // The sort orders entries by Id, so they are written in Id order no matter how Flatten
            // or GetEntries returned them.
            entries.Sort(
                (left, right) =>
                {
                    return left.Id.CompareTo(right.Id);
                });

            foreach (ShapeRecord entry in entries)
            {

                // Entry 0 is not prepared in this loop; the directory's own OnBeforeWrite runs
                // after the other entries are prepared.
                if (entry.Id != 0)
                {
                    entry.OnBeforeWrite();
                }
            }
            context.Directory.OnBeforeWrite();

            foreach (ShapeRecord entry in entries)
            {
                entry.Write();
            }

            // Directory entries are 128 bytes each, so a 512-byte sector holds 4. With 6 entries,
            // padding is 4 - 6 % 4 = 2 empty entries. With 8 entries, 8 % 4 is 0, so padding is 4
            // and a whole sector of empty entries is added.
            uint entriesPerSector = context.Header.SectorSize / 128u;
            uint padding = entriesPerSector - (uint)entries.Count % entriesPerSector;

            DefaultShapeRecord emptyEntry = new DefaultShapeRecord(context);

            for (int i = 0; i < padding; ++i)
            {
                emptyEntry.Write();
            }

            Dalronia.Office.Compound.Io.RecordStream directoryStream = new Dalronia.Office.Compound.Io.RecordStream(context.Output.BaseStream, context.Fat, context.Header.SectorSize, context.Sectors);
            directoryStream.Write();
            context.Header.FirstDirectorySector = directoryStream.StartSector;
            // The directory sector count is set only for 4096-byte sectors; for any other size the
            // header keeps whatever value it already had.
            if (context.Header.SectorSize == 4096)
                context.Header.DirectorySectorCount = directoryStream.SectorCount;

            context.MiniFat.Write();
            context.Header.FirstMiniFatSector = context.MiniFat.FirstSector;
            context.Header.MiniFatSectorCount = context.MiniFat.SectorCount;

            context.Fat.Write();
            context.Header.DiFatSectorCount = context.Fat.DiFatSectorCount;
            context.Header.FatSectorCount = context.Fat.FatSectorCount;
            context.Header.FirstDiFatSector = context.Fat.FirstDiFatSector;

            // The header is serialized only after every field above is set, and it goes to output
            // before the sector data.
            context.Header.Write();
            context.Header.WriteTo(output);
            context.Sectors.WriteTo(output);
        }
    }
}
