/*
 * Reads a 32-bit kind, skips 2 bytes, then reads a 16-bit count. Kind 0 is followed by one
 * ListRecord; any other kind is followed by count RecordHeader2 entries. So only one of list and
 * entries is set, and the other stays null.
 */
using System.Collections.Generic;

namespace Dalronia.Office.Records
{
    public class ListGroupRecord : RecordBase
    {
        public int kind;
        public short count;
        public ListRecord list;
        public List<RecordHeader2> entries;

        public ListGroupRecord(Dalronia.Office.Compound.Io.ReadCursor reader)
            : base(reader, int.MaxValue)
        {
            this.kind = reader.ReadInt32();
            reader.ReadBytes(2);
            this.count = reader.ReadInt16();

            if (this.kind == 0)
            {
                list = new ListRecord(reader);
            }
            else
            {
                entries = new List<RecordHeader2>();
                // A count of zero or less reads no entries and leaves an empty list.
                for (int i = 0; i < count; i++)
                {
                    entries.Add(new RecordHeader2(reader));
                }
            }
        }
    }
}
