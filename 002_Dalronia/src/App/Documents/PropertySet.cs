/*
 * Builds a property set from a RecordGroup by walking its records in order, copying selected
 * record payloads into fields by record id and keeping the records it sees as Chunks until a stop
 * record appears. It then classifies the set as Flagged, Regular, Partial or Empty from what it
 * saw. The parameterless constructor gives an empty set whose Type is the enum default, Regular.
 */
namespace App.Documents
{
    public class PropertySet
    {
        public Dalronia.Office.Records.Timestamp Identifier;
        public short Code;
        public PropertySet.PropertySetType Type;
        public System.Collections.Generic.List<Dalronia.Office.Records.CellRecord> Chunks;
        public int SequenceNumber;
        public int StartValue;
        public int EndValue;
        public enum PropertySetType
        {
            Regular,
            Empty,
            Flagged,
            Partial
        }
        public PropertySet()
        {
            Chunks = new System.Collections.Generic.List<Dalronia.Office.Records.CellRecord>();
        }
        public PropertySet(Dalronia.Office.Records.RecordGroup group)
        {
            // Once a stop record (2049 or 51849) is met, neither it nor any later record is added
            // to Chunks, though later records still update the fields.
            bool keepRecords = true;
            Chunks = new System.Collections.Generic.List<Dalronia.Office.Records.CellRecord>();
            byte[] timestampBytes;
            foreach (Dalronia.Office.Records.CellRecord record in group.Records)
            {
                int id = (int)record.RecordId;
                switch (id)
                {
                    case 2048:
                        this.Type = PropertySet.PropertySetType.Flagged;
                        break;
                    case 2049:
                        keepRecords = false;
                        break;
                    case 18436:
                        // The code is the first two bytes of the payload, read as a little-endian
                        // or big-endian Int16 according to the machine's byte order.
                        this.Code = System.BitConverter.ToInt16(record.Data, 0);
                        break;
                    case 26629:
                        this.Identifier = new Dalronia.Office.Records.Timestamp(record.Data);
                        break;
                    case 26645:
                        this.StartValue = System.BitConverter.ToInt32(record.Data, 0);
                        break;
                    case 26646:
                        this.EndValue = System.BitConverter.ToInt32(record.Data, 0);
                        break;
                    case 26647:
                        this.SequenceNumber = System.BitConverter.ToInt32(record.Data, 0);
                        break;
                    case 51849:
                        keepRecords = false;
                        // This record packs the code at bytes 1-2 and a four-byte timestamp at
                        // bytes 3-6, so its payload must be at least 7 bytes long or the reads
                        // throw.
                        this.Code = System.BitConverter.ToInt16(record.Data, 1);
                        timestampBytes = new byte[4];
                        System.Array.Copy(record.Data, 3, timestampBytes, 0, 4);
                        this.Identifier = new Dalronia.Office.Records.Timestamp(timestampBytes);
                        break;
                }
                if (keepRecords)
                {
                    this.Chunks.Add(record);
                }
            }
            // Record 2048 fixes the type as Flagged whatever else was seen; otherwise, for
            // example, records 26629 then 2049 leave one chunk and give Partial, a stop record
            // first gives Empty, and no stop record gives Regular.
            if (this.Type != PropertySet.PropertySetType.Flagged)
            {
                if (keepRecords)
                {
                    this.Type = PropertySet.PropertySetType.Regular;
                    return;
                }
                if (this.Chunks.Count > 0)
                {
                    this.Type = PropertySet.PropertySetType.Partial;
                    return;
                }
                this.Type = PropertySet.PropertySetType.Empty;
                this.Chunks.Clear();
            }
        }
    }
}
