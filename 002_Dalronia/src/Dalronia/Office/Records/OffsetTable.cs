/*
 * Builds a dictionary keyed by Int32 offsets read from a table whose position and byte size come
 * from a header slot pair chosen by kind: Slot075 and Slot076 for Secondary, Slot077 and Slot078
 * for Primary. The entry count is the size divided by 30 and rounded down, and count+1 offsets are
 * read, but only the first count become keys. For example a size of 95 gives 3 entries, reads 4
 * offsets and adds 3 keys. Every value is null, and a repeated offset makes Add throw.
 */
using System;
using System.Collections.Generic;

using Dalronia.Office.Compound.Io;


namespace Dalronia.Office.Records
{
    public class OffsetTable : Dictionary<int, PageEntry>
    {
        #region Nested Types

        public enum OffsetTableKind
        {
            Primary,
            Secondary
        }

        #endregion Nested Types

        #region Constructor(s)

        public OffsetTable(FileContext context, OffsetTableKind kind)
        {
            ReadCursor cursor = new ReadCursor(context.BaseStream);
            int count = 0;
            uint offset = 0u;
            if (kind == OffsetTableKind.Secondary)
            {
                offset = context.Header.Slot075;
                count = (int)System.Math.Floor(context.Header.Slot076 / 30.0);
            }
            else if (kind == OffsetTableKind.Primary)
            {
                offset = context.Header.Slot077;
                count = (int)System.Math.Floor(context.Header.Slot078 / 30.0);
            }
            context.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);
            int[] offsets = new int[count + 1];
            for (int i = 0; i < count + 1; i++)
            {
                offsets[i] = cursor.ReadInt32();
            }
            for (int index = 0; index < count; index++)
            {
                PageEntry entry = null;
                this.Add(offsets[index], entry);
            }
        }

        #endregion Constructor(s)

        #region Fields

        private const int EntrySize = 26;

        #endregion Fields
    }
}
