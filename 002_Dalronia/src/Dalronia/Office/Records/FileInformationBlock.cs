/*
 * Holds two record readers. FooterRecord reads a variable-length block: it skips 7 bytes, then
 * reads a kind, a group count and the byte length of a run of FormatRecords. It parses formats
 * until that length is used up and then reads groupCount ListGroupRecords. Finally it rereads its
 * whole span into RawData. TableCellRecord decodes an index, a width and a flag word that holds an
 * 8-bit kind and five flags.
 */
using System.Collections.Generic;
using System.IO;

using Toolkit.Core.Files;

namespace Dalronia.Office.Records
{
    public class FooterRecord : RecordBase
    {
        public short kind;
        public short groupCount;
        public int formatsLength;
        public List<FormatRecord> formats;
        public List<ListGroupRecord> groups;


        public FooterRecord(Dalronia.Office.Compound.Io.ReadCursor reader) : base(reader, int.MaxValue)
        {
            long start = reader.BaseStream.Position;

            reader.ReadBytes(0x07);

            kind = reader.ReadInt16();
            groupCount = reader.ReadInt16();
            formatsLength = reader.ReadInt32();

            formats = new List<FormatRecord>();

            // formatsEnd is fixed before parsing begins, and formats are read only while the
            // position is short of it.
            long formatsEnd = reader.BaseStream.Position + formatsLength;

            while (reader.BaseStream.Position < formatsEnd)
            {
                formats.Add(new FormatRecord(reader));
            }

            // Seeking to formatsEnd means a last FormatRecord that reads past or short of the
            // declared length does not shift where group parsing starts.
            reader.BaseStream.Seek(formatsEnd, SeekOrigin.Begin);
            groups = new List<ListGroupRecord>();
            for (int i = 0; i < this.groupCount; i++)
            {
                groups.Add(new ListGroupRecord(reader));
            }

            long end = reader.BaseStream.Position;
            // RawData starts one byte before the recorded start. With start 100 and end 160, it
            // rereads 61 bytes from 99, which leaves the stream back at 160.
            reader.BaseStream.Seek(start - 1, SeekOrigin.Begin);
            RawData = reader.ReadBytes((int)(end - start + 1));
        }
    }
    public class TableCellRecord : RecordBase
    {
        public short index;
        public short originalIndex;
        public short width;
        public ushort kind;
        public bool isFirst;
        public bool isLast;
        public bool isVertical;
        public bool isBackward;
        public bool isRotated;

        public TableCellRecord(Dalronia.Office.Compound.Io.ReadCursor reader, int length)
            : base(reader, length)
        {
            this.index = reader.ReadInt16();
            // originalIndex keeps a copy of index as it was read.
            originalIndex = index;
            this.width = reader.ReadInt16();
            int flags = reader.ReadInt16();
            // Mask 255 selects the low byte as kind; bits 0x100 through 0x1000 are the five flags.
            this.kind = (ushort)BitTests.GetValue(flags, 255);
            this.isFirst = BitTests.IsSet(flags, 256);
            this.isLast = BitTests.IsSet(flags, 512);
            this.isVertical = BitTests.IsSet(flags, 1024);
            this.isBackward = BitTests.IsSet(flags, 2048);
            this.isRotated = BitTests.IsSet(flags, 4096);
        }
    }
}
