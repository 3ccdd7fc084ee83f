/*
 * A list of strings read from the RecordStream span whose start is header.Slot071 and whose length
 * is header.Slot072.
 */
using System.Collections.Generic;

namespace Dalronia.Office.Records
{
    public class StringTable : List<string>
    {
        public StringTable(RecordHeader header, Dalronia.Office.Compound.Io.RecordStream stream)
        {
            stream.Seek(header.Slot071, System.IO.SeekOrigin.Begin);
            // Reading continues until the position reaches start plus length, so a zero length
            // gives an empty table.
            while (stream.Position < header.Slot071 + header.Slot072)
            {
                this.Add(Toolkit.Core.Files.BitTests.ReadString(stream));
            }
        }
    }
}
